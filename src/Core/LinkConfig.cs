namespace RemoteEnet.Core;

public static class LinkConfig
{
    public static bool Verbose;             // the link's own verbose flag, kept in step with BetaLog's
}

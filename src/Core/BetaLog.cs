using System;
using System.Collections.Generic;

namespace RemoteEnet.Core;

public static class BetaLog
{
    public static bool Verbose;             // true = the log window shows verbose events

    // The list the log window shows; its Clear empties this same list.
    public static readonly List<string> Events = new();

    public static void Log(string text, bool verbose = false)
        => Events.Add((verbose ? "\u0001" : "") + DateTime.Now.ToString("HH:mm:ss") + " " + text);
}

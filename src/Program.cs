/*
 * Entry point that builds the Avalonia app with platform detection and trace logging, then runs
 * the desktop lifetime.
 */
using System;
using Avalonia;

namespace RemoteEnet.ClientMac;

internal static class Program
{
    [STAThread]
    public static void Main(string[] args)
        => BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>().UsePlatformDetect().LogToTrace();
}

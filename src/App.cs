using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using RemoteEnet.Core;

namespace RemoteEnet.ClientMac;

public sealed class App : Application
{
    public override void Initialize()
    {
        // Dark variant: the log window paints its own dark palette.
        Styles.Add(new FluentTheme());
        RequestedThemeVariant = ThemeVariant.Dark;
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            BetaLog.Log("Remote ENET client started");
            BetaLog.Log("OS: " + RuntimeInformation.OSDescription + ", language: " + Loc.Lang, verbose: true);
            // The program's only window, so its close button ends the program.
            desktop.MainWindow = new LogWindow(BetaLog.Events) { AllowClose = true };
        }
        base.OnFrameworkInitializationCompleted();
    }
}

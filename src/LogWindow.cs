/*
 * Shows a caller-supplied list of event strings in a read-only monospaced text box. A header bar
 * holds buttons that toggle verbose output and auto-scroll, clear the list, and save it to a file.
 * The list is shared by reference, so Clear and failed saves change the caller's data. Refresh
 * rebuilds the whole text on the UI thread, and other code must call it after adding entries.
 * Lines that start with a marker character count as verbose: they stay hidden unless
 * BetaLog.Verbose is set, and they are shown or saved without the marker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using RemoteEnet.Core;

namespace RemoteEnet.ClientMac;

public sealed class LogWindow : Window
{
    public bool AllowClose;                 // false = close button hides

    private static IBrush Br(string hex) => new SolidColorBrush(Color.Parse(hex));

    /// <summary>
    /// The same list instance the caller passed in; it is never copied, so edits here and elsewhere
    /// are visible to both sides.
    /// </summary>
    private readonly List<string> _events;
    private readonly TextBox _box;
    private readonly TextBlock _titleText;
    private readonly Button _tabEvents, _followBtn, _clearBtn, _dlBtn, _verboseBtn;
    private bool _follow = true;

    public LogWindow(List<string> events)
    {
        _events = events;
        Title = "Remote ENET, Log";
        Width = 1050; Height = 450;
        MinWidth = 520; MinHeight = 240;
        Background = Br("#0d0e10");

        var root = new DockPanel();

        // The left and right panels share the grid's single cell, and the right one's alignment
        // pins it to the opposite edge.
        var header = new Grid { Margin = new Thickness(12, 8, 12, 8) };
        var leftTabs = new StackPanel
        {
            Orientation = Orientation.Horizontal, Spacing = 10,
            VerticalAlignment = VerticalAlignment.Center
        };
        _titleText = new TextBlock
        {
            Text = Loc.T("log.title"), FontWeight = FontWeight.SemiBold,
            Foreground = Br("#f2f3f5"), VerticalAlignment = VerticalAlignment.Center
        };
        leftTabs.Children.Add(_titleText);
        _tabEvents = new Button { Content = Loc.T("log.events"), Padding = new Thickness(10, 4), FontSize = 12 };
        // Re-renders the text from the current list; there is no other tab to switch to.
        _tabEvents.Click += (_, _) => Refresh();
        leftTabs.Children.Add(_tabEvents);
        header.Children.Add(leftTabs);

        var rightActions = new StackPanel
        {
            Orientation = Orientation.Horizontal, Spacing = 6,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        _verboseBtn = new Button { Content = Loc.T(BetaLog.Verbose ? "log.verbose.on" : "log.verbose.off"), Padding = new Thickness(10, 4), FontSize = 12 };
        _verboseBtn.Click += (_, _) =>
        {
            // Both flags are flipped together so the core link settings and the log filter stay in
            // step; Refresh then shows or hides the verbose lines already collected.
            BetaLog.Verbose = !BetaLog.Verbose;
            LinkConfig.Verbose = BetaLog.Verbose;
            _verboseBtn.Content = Loc.T(BetaLog.Verbose ? "log.verbose.on" : "log.verbose.off");
            Refresh();
        };
        rightActions.Children.Add(_verboseBtn);
        _followBtn = new Button { Content = Loc.T("log.follow.on"), Padding = new Thickness(10, 4), FontSize = 12 };
        _followBtn.Click += (_, _) =>
        {
            _follow = !_follow;
            _followBtn.Content = Loc.T(_follow ? "log.follow.on" : "log.follow.off");
            // Turning follow back on jumps to the end at once instead of waiting for the next
            // refresh.
            if (_follow) ScrollEnd();
        };
        rightActions.Children.Add(_followBtn);
        _clearBtn = new Button { Content = Loc.T("log.clear"), Padding = new Thickness(10, 4), FontSize = 12 };
        // Empties the caller's list itself, not just the view.
        _clearBtn.Click += (_, _) => { _events.Clear(); Refresh(); };
        rightActions.Children.Add(_clearBtn);
        _dlBtn = new Button { Content = Loc.T("log.download"), Padding = new Thickness(10, 4), FontSize = 12 };
        _dlBtn.Click += async (_, _) => await Download();
        rightActions.Children.Add(_dlBtn);
        header.Children.Add(rightActions);

        var headerBar = new Border
        {
            Background = Br("#16171b"),
            BorderBrush = Br("#2a2c33"),
            BorderThickness = new Thickness(0, 0, 0, 1),
            Child = header
        };
        DockPanel.SetDock(headerBar, Dock.Top);
        root.Children.Add(headerBar);

        _box = new TextBox
        {
            IsReadOnly = true,
            AcceptsReturn = true,
            TextWrapping = TextWrapping.NoWrap,
            FontFamily = new FontFamily("Menlo"),
            FontSize = 12,
            Background = Br("#0d0e10"),
            Foreground = Br("#DFE1E4"),
            BorderThickness = new Thickness(0),
            Padding = new Thickness(10, 8, 10, 8)
        };
        // Scroll bars are set as attached properties on the text box, which scrolls its own
        // content; with wrapping off, long lines scroll horizontally.
        _box.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
        _box.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
        root.Children.Add(_box);

        Content = root;
        Loc.Changed += Relabel;
        Refresh();
    }

    private void Relabel()
    {
        // Posted to the UI thread so the handler can be raised from any thread.
        Dispatcher.UIThread.Post(() =>
        {
            _titleText.Text = Loc.T("log.title");
            _tabEvents.Content = Loc.T("log.events");
            _followBtn.Content = Loc.T(_follow ? "log.follow.on" : "log.follow.off");
            _verboseBtn.Content = Loc.T(BetaLog.Verbose ? "log.verbose.on" : "log.verbose.off");
            _clearBtn.Content = Loc.T("log.clear");
            _dlBtn.Content = Loc.T("log.download");
        });
    }

    public void Refresh()
    {
        // Posting makes Refresh callable from any thread, and every call rebuilds the full text
        // from the list.
        Dispatcher.UIThread.Post(() =>
        {
            const string verboseMarker = "\u0001";
            IEnumerable<string> lines = _events;
            if (!BetaLog.Verbose)
                lines = lines.Where(l => !l.StartsWith(verboseMarker, StringComparison.Ordinal));
            // For example, with Verbose on, the marker plus "rx 12 bytes" is shown as "rx 12
            // bytes"; with Verbose off, the previous step has already dropped it.
            lines = lines.Select(l => l.StartsWith(verboseMarker, StringComparison.Ordinal) ? l.Substring(verboseMarker.Length) : l);
            _box.Text = string.Join("\n", lines);
            if (_follow) ScrollEnd();
        });
    }

    private void ScrollEnd()
    {
        // Queued at Background priority so it runs after the new text is set. Moving the caret to
        // the text length scrolls the box to the end, and a null text gives 0.
        Dispatcher.UIThread.Post(() => _box.CaretIndex = _box.Text?.Length ?? 0,
            DispatcherPriority.Background);
    }

    private async Task Download()
    {
        // A picker or write failure is shown as an event in the window's list.
        try
        {
            var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = Loc.T("log.save"),
                SuggestedFileName = "remote-enet-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".txt",
                DefaultExtension = "txt"
            });
            // Path is null when the picker is cancelled or the chosen item has no local path, and
            // then nothing is written.
            var path = file?.TryGetLocalPath();
            if (path != null)
            {
                const string verboseMarker = "\u0001";
                // The file holds every entry, verbose ones included, whatever the Verbose setting,
                // with the marker stripped.
                File.WriteAllText(path, string.Join("\n",
                    _events.Select(l => l.StartsWith(verboseMarker, StringComparison.Ordinal) ? l.Substring(verboseMarker.Length) : l)));
            }
        }
        catch (Exception ex)
        {
            _events.Add(Loc.T("log.save") + ": " + ex.Message);
            Refresh();
        }
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        if (!AllowClose)
        {
            // Cancelling keeps the window object alive so it can be shown again later; it stays
            // subscribed to Loc.Changed while hidden.
            e.Cancel = true;
            Hide();
        }
        else
        {
            // Unsubscribes only on a real close, so a closed window is not relabeled.
            Loc.Changed -= Relabel;
        }
        base.OnClosing(e);
    }
}

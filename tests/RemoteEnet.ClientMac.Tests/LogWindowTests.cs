/*
 * Drives LogWindow on Avalonia's headless platform, building the real App through TestApp. Each
 * test opens a window over its own event list and finds buttons by their visible label, so a
 * successful lookup also checks the label's state text. Tests that change Loc or the verbose flags
 * put them back in finally blocks.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.LogicalTree;
using RemoteEnet.ClientMac;
using RemoteEnet.Core;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(RemoteEnet.ClientMac.Tests.TestApp))]
// The tests share BetaLog's and Loc's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RemoteEnet.ClientMac.Tests;

public static class TestApp
{
    /// <summary>
    /// Called through the AvaloniaTestApplication attribute to build the headless application used
    /// by every AvaloniaFact.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
}

public sealed class LogWindowTests
{
    /// <summary>
    /// xUnit makes a new instance per test, so each test starts in English, which the label lookups
    /// rely on.
    /// </summary>
    public LogWindowTests() => Loc.Lang = "en";

    private static LogWindow Open(List<string> events)
    {
        var window = new LogWindow(events);
        window.Show();
        // Runs queued dispatcher work so the text box's text and caret are set before a test reads
        // them.
        Dispatcher.UIThread.RunJobs();
        return window;
    }

    /// <summary>
    /// Single throws unless exactly one button has the label, so a missing or relabelled button
    /// fails the test.
    /// </summary>
    private static Button Btn(Window w, string label)
        => w.GetLogicalDescendants().OfType<Button>().Single(b => (string?)b.Content == label);

    private static void Press(Window w, string label)
    {
        // Raising ClickEvent runs the button's Click handlers without pointer input.
        Btn(w, label).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    private static TextBox Box(Window w) => w.GetLogicalDescendants().OfType<TextBox>().Single();

    [AvaloniaFact]
    public void Events_are_shown_one_a_line_with_verbose_ones_hidden()
    {
        var w = Open(new List<string> { "hello", "\u0001verbose line", "world" });
        Assert.Equal("hello\nworld", Box(w).Text);
    }

    [AvaloniaFact]
    public void Verbose_button_flips_both_flags_shows_verbose_events_and_relabels()
    {
        var w = Open(new List<string> { "hello", "\u0001verbose line" });
        try
        {
            // The label names the current state, so pressing "Verbose: off" turns verbose on.
            Press(w, "Verbose: off");
            Assert.True(BetaLog.Verbose);
            Assert.True(LinkConfig.Verbose);
            Assert.Equal("hello\nverbose line", Box(w).Text);
            Press(w, "Verbose: on");
            Assert.False(BetaLog.Verbose);
            Assert.False(LinkConfig.Verbose);
            Assert.Equal("hello", Box(w).Text);
        }
        finally { BetaLog.Verbose = LinkConfig.Verbose = false; }
    }

    [AvaloniaFact]
    public void Follow_scrolls_to_the_end_only_while_on()
    {
        var events = new List<string> { "a", "b" };
        var w = Open(events);
        // "a\nb" is three characters long, so caret 3 is the end of the text.
        Assert.Equal(3, Box(w).CaretIndex);
        Press(w, "Follow: on");
        Assert.NotNull(Btn(w, "Follow: off"));
        events.Add("c");
        // A List gives no change notice, so the window rereads it only on Refresh.
        w.Refresh();
        Dispatcher.UIThread.RunJobs();
        Assert.Equal("a\nb\nc", Box(w).Text);
        // Following is off here, so the caret stays at 3 after "c" arrives; turning it back on
        // moves it to 5, the length of "a\nb\nc".
        Assert.Equal(3, Box(w).CaretIndex);
        Press(w, "Follow: off");
        Assert.Equal(5, Box(w).CaretIndex);
    }

    [AvaloniaFact]
    public void Clear_empties_the_list_that_was_handed_in()
    {
        var events = new List<string> { "hello", "\u0001verbose line" };
        var w = Open(events);
        Press(w, "Clear");
        Assert.Empty(events);
        Assert.Equal("", Box(w).Text);
    }

    [AvaloniaFact]
    public void Close_hides_unless_AllowClose_and_a_closed_window_stops_relabelling()
    {
        // Without AllowClose, Close only hides the window and Show brings it back.
        var kept = Open(new List<string>());
        kept.Close();
        Dispatcher.UIThread.RunJobs();
        Assert.False(kept.IsVisible);
        kept.Show();
        Assert.True(kept.IsVisible);

        var closed = Open(new List<string>());
        closed.AllowClose = true;
        closed.Close();
        try
        {
            // The closed window's label staying "Clear" shows it no longer follows language
            // changes.
            Loc.Lang = "de";
            Dispatcher.UIThread.RunJobs();
            Assert.NotNull(Btn(closed, "Clear"));
        }
        finally { Loc.Lang = "en"; Dispatcher.UIThread.RunJobs(); }
    }

    [AvaloniaFact]
    public void A_language_change_relabels_an_open_window()
    {
        var w = Open(new List<string>());
        try
        {
            Loc.Lang = "de";
            Dispatcher.UIThread.RunJobs();
            Press(w, "Leeren");
            Assert.NotNull(Btn(w, "Mitlaufen: an"));
        }
        finally { Loc.Lang = "en"; Dispatcher.UIThread.RunJobs(); }
    }
}

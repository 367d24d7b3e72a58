/*
 * Runs the dump and invoke facades up to the point where they fail, then checks the ListLog lines
 * they wrote first. For dumping, that shows which locator was chosen. For invoking, it shows the
 * order of JSON parsing, invoker choice and locator choice.
 */
using System.Text.Json;
using MenuDigger.Invokers;
using Xunit;

namespace MenuDigger.Tests;

/// <summary>
/// UI Automation cannot be created here (plain net10.0 off Windows), so these runs end there,
/// after the facades logged which factory parts they joined.
/// </summary>
public class FacadeTests
{
    private const string NotRunning = "no-such-app-4d1c";

    [Fact]
    public void DumpAllMenusPicksTheLocatorByAppName()
    {
        var log = new ListLog();
        var error = Record.Exception(() => MenuEnumerator.DumpAllMenus(NotRunning, log));

        Assert.NotNull(error);
        // An app name with no special handling gets the basic locator, and that choice is the
        // first line logged.
        Assert.Equal($"Info: Using Basic Locator window locator(s) for application '{NotRunning}'.", log.Lines[0]);

        // The exception is discarded; only the last line, written for this second call, is
        // checked.
        Record.Exception(() => MenuEnumerator.DumpAllMenus("Outlook", log));
        Assert.Equal("Info: Using Outlook 365 Locator window locator(s) for application 'Outlook'.", log.Lines[^1]);
    }

    [Fact]
    public void ExecuteByNamesReadsTheAdditionalInfoBeforeInvoking()
    {
        var log = new ListLog();
        // Malformed additional info throws JsonException before anything is logged, which shows
        // the JSON is parsed before any invoker is chosen.
        Assert.ThrowsAny<JsonException>(() => MenuInvoker.ExecuteByNames(NotRunning, ["File", "Open"], "{not json", log));
        Assert.Empty(log.Lines);

        var error = Record.Exception(() =>
            MenuInvoker.ExecuteByNames("POWERPNT", ["Home", "Slides", "New Slide"], """{"TruePath":["Home"]}""", log));
        Assert.NotNull(error);
        // The invoker choice is logged first and the locator choice second.
        Assert.StartsWith("Info: Using MS Office 365 Invoker, UIA Invoker invoker(s) for application 'POWERPNT'.", log.Lines[0]);
        Assert.Equal("Info: Using Basic Locator window locator(s) for application 'POWERPNT'.", log.Lines[1]);
    }
}

using System.Text.Json;
using MenuDigger.Invokers;
using Xunit;

namespace MenuDigger.Tests;

/// <summary>
/// UI Automation cannot start off Windows, so on Linux these runs end when the automation is
/// created; on Windows they end with "window not found". What they log before shows how the
/// facades joined the factories.
/// </summary>
public class FacadeTests
{
    private const string NotRunning = "no-such-app-4d1c";

    [Fact]
    public void DumpAllMenusPicksTheLocatorAndFailsForAnAppThatIsNotRunning()
    {
        var log = new ListLog();
        var error = Record.Exception(() => MenuEnumerator.DumpAllMenus(NotRunning, log));

        Assert.NotNull(error);
        if (OperatingSystem.IsWindows())
        {
            Assert.Equal($"Application {NotRunning} window not found.", Assert.IsType<InvalidOperationException>(error).Message);
        }
        Assert.Equal($"Info: Using Basic Locator window locator(s) for application '{NotRunning}'.", log.Lines[0]);

        Record.Exception(() => MenuEnumerator.DumpAllMenus("Outlook", log));
        Assert.Equal("Info: Using Outlook 365 Locator window locator(s) for application 'Outlook'.", log.Lines[^1]);
    }

    [Fact]
    public void ExecuteByNamesReadsTheAdditionalInfoBeforeInvoking()
    {
        var log = new ListLog();
        Assert.ThrowsAny<JsonException>(() => MenuInvoker.ExecuteByNames(NotRunning, ["File", "Open"], "{not json", log));
        Assert.Empty(log.Lines);

        var error = Record.Exception(() =>
            MenuInvoker.ExecuteByNames("POWERPNT", ["Home", "Slides", "New Slide"], """{"TruePath":["Home"]}""", log));
        Assert.NotNull(error);
        Assert.StartsWith("Info: Using MS Office 365 Invoker, UIA Invoker invoker(s) for application 'POWERPNT'.", log.Lines[0]);
        Assert.Equal("Info: Using Basic Locator window locator(s) for application 'POWERPNT'.", log.Lines[1]);
    }
}

/*
 * Checks the three factories that map an app name, plus a mode for enumerators, to strategy
 * objects, and checks the process lookup of the basic locator. ListLog keeps log lines in memory
 * so the facade tests can compare exact text. xUnit creates a new FactoryTests instance for each
 * test method, so _log is never shared between tests.
 */
using System.Diagnostics;
using MenuDigger.Enumerators;
using MenuDigger.Enums;
using MenuDigger.Interfaces;
using MenuDigger.Invokers;
using MenuDigger.Locators;
using Xunit;

namespace MenuDigger.Tests;

internal class ListLog : ILogObject
{
    public readonly List<string> Lines = [];
    /// <summary>
    /// Each entry reads "Level: message", the exact text the facade tests compare against.
    /// </summary>
    public void log(ELogLevel aLevel, string aMessage) => Lines.Add($"{aLevel}: {aMessage}");
}

public class FactoryTests
{
    private readonly ListLog _log = new();

    [Theory]
    [InlineData("WINWORD")]
    [InlineData("excel")]
    [InlineData("PowerPnt")]
    public void OfficeAppsGetTheRibbonEnumeratorInEveryMode(string aApplicationName)
    {
        foreach (var mode in Enum.GetValues<EMenuEnumerationMode>())
        {
            // Assert.Single also proves that no mode adds a second enumerator for these names. The
            // names come in three letter cases, which shows matching ignores case.
            var enumerator = Assert.Single(EnumeratorFactory.GetEnumerators(mode, aApplicationName, _log));
            Assert.IsType<MsOffice365MenuEnumerator>(enumerator);
        }
    }

    [Fact]
    public void OtherAppsGetEnumeratorsByMode()
    {
        Assert.IsType<Win32MenuEnumerator>(Assert.Single(EnumeratorFactory.GetEnumerators(EMenuEnumerationMode.Win32, "notepad", _log)));
        Assert.IsType<UiaMenuEnumerator>(Assert.Single(EnumeratorFactory.GetEnumerators(EMenuEnumerationMode.Uia, "notepad", _log)));
        // Hybrid returns Win32 first, then UIA. A name with the ".EXE" suffix is not matched like
        // the bare name, so it gets this generic pair instead of the ribbon enumerator.
        var hybrid = EnumeratorFactory.GetEnumerators(EMenuEnumerationMode.Hybrid, "WINWORD.EXE", _log);
        Assert.Collection(hybrid,
            aFirst => Assert.IsType<Win32MenuEnumerator>(aFirst),
            aSecond => Assert.IsType<UiaMenuEnumerator>(aSecond));
        // A mode value outside the handled cases makes the factory throw instead of returning an
        // empty list.
        Assert.Throws<ArgumentOutOfRangeException>(() =>
            EnumeratorFactory.GetEnumerators((EMenuEnumerationMode)7, "notepad", _log));
    }

    [Fact]
    public void LocatorsAndInvokersFollowTheAppName()
    {
        Assert.IsType<Outlook365Locator>(Assert.Single(LocatorFactory.GetLocators("outlook", _log)));
        Assert.IsType<BasicLocator>(Assert.Single(LocatorFactory.GetLocators("notepad", _log)));

        Assert.Equal(["MS Office 365 Invoker", "UIA Invoker"],
            InvokerFactory.GetInvokers("Excel", _log).Select(aInvoker => aInvoker.Name).Order());
        Assert.IsType<UiaInvoker>(Assert.Single(InvokerFactory.GetInvokers("OUTLOOK", _log)));
        // An empty app name still gets the UIA invoker.
        Assert.IsType<UiaInvoker>(Assert.Single(InvokerFactory.GetInvokers("", _log)));
    }

    [Fact]
    public void BasicLocatorFindsRunningProcessesAndTheirPaths()
    {
        var locator = new BasicLocator(_log);
        using var self = Process.GetCurrentProcess();

        // Names match as a substring in any letter case.
        var partOfName = self.ProcessName[1..].ToUpperInvariant();
        Assert.Contains(locator.GetRunningProcesses(partOfName)!, aProcess => aProcess.Id == self.Id);
        Assert.Contains(Environment.ProcessPath, locator.GetProcessesPaths(self.ProcessName));

        // An empty name gives null from GetRunningProcesses but an empty collection from
        // GetProcessesPaths, so callers must handle both.
        Assert.Null(locator.GetRunningProcesses(""));
        Assert.Empty(locator.GetProcessesPaths(""));
        // The GUID makes the name unique, so no running process can match it.
        Assert.Empty(locator.GetProcessesPaths("no-such-process-" + Guid.NewGuid()));
    }
}

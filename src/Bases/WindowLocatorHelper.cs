/*
 * Finds an application's main window by trying each locator from the factory in turn with one
 * shared UIA3 automation instance. It logs the locator names first and throws
 * InvalidOperationException when the loop leaves no window.
 */
using System;
using System.Linq;
using FlaUI.Core.AutomationElements;
using MenuDigger.Interfaces;
using MenuDigger.Locators;
using FlaUI.UIA3;
using MenuDigger.Enumerators;

namespace MenuDigger.Bases;

public class WindowLocatorHelper
{
    protected Window GetWindow(string aApplicationName, ILogObject aLogger)
    {
        var lLocators = LocatorFactory.GetLocators(aApplicationName, aLogger);

        var lLocatorNames = string.Join(", ", lLocators.Select(aLocator => aLocator.Name));
        aLogger.log(ELogLevel.Info, $"Using {lLocatorNames} window locator(s) for application '{aApplicationName}'.");
        var lAutomation = new UIA3Automation();

        Window? lMainWindow = null;

        foreach (var lLocator in lLocators)
        {
            // The loop stops at the first locator that reports success, so the factory's order
            // decides priority.
            if (lLocator.TryGetAppWindow(lAutomation, aApplicationName, out lMainWindow))
                break;
        }

        return lMainWindow ?? throw new InvalidOperationException($"Application {aApplicationName} window not found.");
    }
}

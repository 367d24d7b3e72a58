/*
 * Finds the window for the application named OUTLOOK by searching processes named "olk" instead of
 * the requested name. It first tries the base attach-and-wait search. It then falls back to any
 * olk process whose main window title contains "Outlook", wrapping that handle directly as a
 * window.
 */
using System;
using FlaUI.Core;
using FlaUI.Core.AutomationElements;
using MenuDigger.Attributies;
using MenuDigger.Interfaces;

namespace MenuDigger.Locators;

[SupportedApplicationNames("OUTLOOK")]
public class Outlook365Locator: BasicLocator
{
    public Outlook365Locator(ILogObject aLogObject) : base(aLogObject)
    {
    }
    
    public override string Name => "Outlook 365 Locator";
    public override bool TryGetAppWindow(AutomationBase aAutomation, string aAppName, out Window? aMainWindow)
    {
        // Get Outlook window with "olk" process name (we need to call base method because Outlook can have another process)
        if (base.TryGetAppWindow(aAutomation, "olk", out aMainWindow))
        {
            return true;
        }
        
        var processes = GetRunningProcesses("olk");
        foreach (var process in processes)
        {
            try
            {
                // Skips processes without a main window handle; any exception while reading a
                // process also moves on to the next one.
                if (process.MainWindowHandle == IntPtr.Zero) continue;
                var title = WinApi.GetWindowTitle(process.MainWindowHandle);
                if (title == null || !title.Contains("Outlook")) continue;
                aMainWindow = aAutomation.FromHandle(process.MainWindowHandle).AsWindow();
                return true;    
            }
            catch
            {
                continue;
            }
        }
        aMainWindow =  null; 
        return false;
    }
}

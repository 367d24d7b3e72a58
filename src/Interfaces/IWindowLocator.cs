/*
 * Contract for finding an application's main window through a given automation instance, and for
 * listing its running processes and their executable paths.
 */
using System.Diagnostics;
using FlaUI.Core;
using FlaUI.Core.AutomationElements;

namespace MenuDigger.Interfaces;

public interface IWindowLocator
{
    string Name { get; }
    bool TryGetAppWindow(AutomationBase aAutomation, string aAppName, out Window aMainWindow);
    string[] GetProcessesPaths(string aApplicationName);
    string GetExecutablePath(Process aProcess);
    Process[] GetRunningProcesses(string aApplicationName);
}

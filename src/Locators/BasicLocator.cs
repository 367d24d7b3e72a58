/*
 * Default window locator. It finds running processes whose name contains the application name,
 * ignoring case, and attaches FlaUI to each readable one until a main window appears.
 * GetRunningProcesses is the shared process source for TryGetAppWindow, GetProcessesPaths and the
 * Outlook subclass, and it disposes each process it does not return. GetExecutablePath turns
 * access failures into null, and both of its callers here use that null to skip the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FlaUI.Core;
using FlaUI.Core.AutomationElements;
using MenuDigger.Attributies;
using MenuDigger.Enumerators;
using MenuDigger.Interfaces;

namespace MenuDigger.Locators;

public partial class BasicLocator: IWindowLocator
{
    /// <summary>
    /// The logger argument is accepted but not stored.
    /// </summary>
    public BasicLocator(ILogObject aLogObject)
    {
    }

    public virtual string Name => "Basic Locator";
    
    public virtual bool TryGetAppWindow(AutomationBase aAutomation, string aAppName, out Window? aMainWindow)
    {
    
        // Processes whose path cannot be read are skipped, as in GetProcessesPaths.
        foreach (var process in (GetRunningProcesses(aAppName) ?? []).Where(aProcess => GetExecutablePath(aProcess) != null))
        {
            try
            {
                var app = FlaUI.Core.Application.Attach(process);
                // Waits up to five seconds per process; a null window moves the search on to the
                // next candidate.
                var window = app.GetMainWindow(aAutomation, TimeSpan.FromSeconds(5));
                if (window != null)
                {
                    aMainWindow = window;
                    return true;
                }
            }
            catch (InvalidOperationException)
            {
                // The process exited before it could be attached; try the next one.
            }
        }
        aMainWindow = null;
        return false;
    }
    
    public string[] GetProcessesPaths(string aApplicationName)
    {
        var processes = GetRunningProcesses(aApplicationName);
        if (processes == null || processes.Length == 0)
        {
            return [];
        }

        return processes
            .Select(GetExecutablePath)
            .OfType<string>()
            .ToArray();
    }
    
    public string? GetExecutablePath(Process aProcess)
    {
        try
        {
            return aProcess.MainModule?.FileName;
        }
        catch (Exception)
        {
            // Processes of another user or bitness cannot be read
            return null;
        }
    }

    public Process[]? GetRunningProcesses(string aApplicationName)
    {
        var result = new List<Process>();
        // A null or empty name returns null rather than an empty array. The match is a substring
        // match, so "note" also selects "notepad".
        if (string.IsNullOrEmpty(aApplicationName))
        {
            return null;
        }

        var processes = Process.GetProcesses();
        foreach (var process in processes)
        {
            try
            {
                if (process.ProcessName.IndexOf(aApplicationName, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    result.Add(process);
                }
                else
                {
                    process.Dispose();
                }
            }
            catch (Exception)
            {
                // Ignore processes we can't access
                process.Dispose();
            }
        }

        return result.ToArray();
    }
}

/*
 * Thin user32 wrappers for window lookup. GetMainWindowHandle walks all top-level windows and
 * returns the first one that belongs to the process, is visible and has no owner, or IntPtr.Zero
 * if none qualifies. GetWindowTitle reads a window's caption.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;

namespace MenuDigger
{
public static class WinApi
{
    [DllImport("user32.dll")]
    [SuppressMessage("Interoperability", "SYSLIB1054:Použít LibraryImport.", Justification = "<Čeká se>")]
    private static extern bool EnumWindows(EnumWindowsProc aLpEnumFunc, IntPtr aLParam);

    [DllImport("user32.dll", SetLastError = true)]
    [SuppressMessage("Interoperability", "SYSLIB1054:Použít LibraryImport.", Justification = "<Čeká se>")]
    private static extern uint GetWindowThreadProcessId(IntPtr aHWnd, out uint aLpdwProcessId);

    [DllImport("user32.dll")]
    [SuppressMessage("Interoperability", "SYSLIB1054:Použít LibraryImport.", Justification = "<Čeká se>")]
    private static extern bool IsWindowVisible(IntPtr aHWnd);

    [DllImport("user32.dll")]
    [SuppressMessage("Interoperability", "SYSLIB1054:Použít LibraryImport.", Justification = "<Čeká se>")]
    private static extern IntPtr GetWindow(IntPtr aHWnd, uint aUCmd);

    private const uint GW_OWNER = 4;

    private delegate bool EnumWindowsProc(IntPtr aHWnd, IntPtr aLParam);

    [DllImport("user32.dll")]
    [SuppressMessage("Interoperability", "SYSLIB1054:Použít LibraryImport.", Justification = "<Čeká se>")]
    private static extern int GetWindowText(IntPtr aHWnd, StringBuilder aText, int aCount);

    public static IntPtr GetMainWindowHandle(uint aProcessId)
    {
        IntPtr best = IntPtr.Zero;
        
        // Returning true from the callback continues the enumeration, and returning false after a
        // match stops it, so the first qualifying window in enumeration order wins.
        EnumWindows((aHWnd, _) =>
        {
            GetWindowThreadProcessId(aHWnd, out var pid);
            
            if (pid != aProcessId) 
            {
                return true;
            }
                
            if (!IsWindowVisible(aHWnd))
            {
                return true;
            }
                
            // Windows that have an owner, such as dialogs, are not accepted as the main window.
            if (GetWindow(aHWnd, GW_OWNER) != IntPtr.Zero)
            {
                return true;
            }

            best = aHWnd;
            return false;
        }, IntPtr.Zero);
        
        return best;
    }

    public static string? GetWindowTitle(IntPtr aHWnd)
    {
        // The 256-character buffer, which includes the terminator, caps titles at 255 characters.
        // A zero length, from an empty title or a failed call, gives null.
        var sb = new StringBuilder(256);
        var len = GetWindowText(aHWnd, sb, sb.Capacity);
        return len <= 0 ? null : sb.ToString();
    }
}
    
}

/*
 * Reads a window's classic Win32 menu through user32 calls and builds a MenuItemTrack tree without
 * clicking anything. GetMenu on the native window handle gives the menu bar. The caption, command
 * id and submenu handle are then read at each position, and submenus are walked recursively.
 * Captions are stripped of shortcut text, mnemonic ampersands and trailing ellipses before they go
 * into paths.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using FlaUI.Core.AutomationElements;
using MenuDigger.Enums;
using MenuDigger.Interfaces;
using MenuDigger.Model;

namespace MenuDigger.Enumerators;

public class Win32MenuEnumerator : IMenuEnumerator
{
    private readonly ILogObject _logObject;

    public Win32MenuEnumerator(ILogObject aLogObject)
    {
        _logObject = aLogObject;
    }

    public EMenuItemType SupportedType => EMenuItemType.Win32;

    /// <summary>
    /// GetMenuItemID returns this value for entries that open a submenu, and such items are stored
    /// with id 0.
    /// </summary>
    private const uint INVALID_MENU_ID = 0xFFFFFFFF;
    /// <summary>
    /// Makes GetMenuStringW treat its item argument as a zero-based position instead of a command
    /// id.
    /// </summary>
    private const uint MF_BY_POSITION = 0x400;

    [DllImport("user32.dll")]
    private static extern IntPtr GetMenu(IntPtr aHWnd);

    [DllImport("user32.dll")]
    private static extern IntPtr GetSubMenu(IntPtr aHMenu, int aNPos);

    [DllImport("user32.dll")]
    private static extern int GetMenuItemCount(IntPtr aHMenu);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern int GetMenuStringW(IntPtr aHMenu, uint aUIdItem, StringBuilder? aLpString, int aCchMax,
        uint aUFlag);

    [DllImport("user32.dll")]
    private static extern uint GetMenuItemID(IntPtr aHMenu, int aNPos);


    public MenuItemTrack[]? BuildMenu(Window aMainWindow)
    {
        IntPtr lHWnd = aMainWindow.Properties.NativeWindowHandle.Value;

        // A window without a native handle, or one whose GetMenu returns no menu, yields null.
        if (lHWnd == IntPtr.Zero)
        {
            return null;
        }

        IntPtr lHMenu = GetMenu(lHWnd);
        return lHMenu != IntPtr.Zero ? BuildHMenuItems(lHMenu, []) : null;
    }


    public string Name => "Generic Win32 Menu Enumerator";

    private static MenuItemTrack[] BuildHMenuItems(IntPtr aHMenu, List<string> aParentPath)
    {
        int lItemCount = GetMenuItemCount(aHMenu);
        // GetMenuItemCount returns -1 on failure, and both that and zero give an empty array.
        if (lItemCount <= 0)
        {
            return [];
        }

        List<MenuItemTrack> lResult = new(lItemCount);
        for (int lPosition = 0; lPosition < lItemCount; lPosition++)
        {
            string lItemText = GetMenuItemText(aHMenu, (uint)lPosition);
            var lItemId = GetMenuItemID(aHMenu, lPosition);
            // The path is the parent path plus this caption; for example, Recent under File gets
            // [File, Recent].
            string[] lItemPath = [..aParentPath, lItemText];

            IntPtr lSubMenu = GetSubMenu(aHMenu, lPosition);
            bool hasSubItems = lSubMenu != IntPtr.Zero;
            var lPatternType = hasSubItems ? EPatternType.ExpandCollapse : EPatternType.None;

            MenuItemTrack lMenuItem = MenuItemTrack.CreateWin32Instance(lItemId == INVALID_MENU_ID ? 0 : (int)lItemId,
                lItemText,
                lPatternType,
                lItemPath);
            
            if (hasSubItems)
            {
                // Submenu items build their paths from this item's full path.
                List<string> subMenuPath = new(lItemPath);
                lMenuItem.Children = BuildHMenuItems(lSubMenu, subMenuPath);
            }

            lResult.Add(lMenuItem);
        }

        return lResult.ToArray();
    }

    private static string GetMenuItemText(IntPtr aHMenu, uint aPosition)
    {
        // With the buffer capacity as the limit, at most 511 characters of a caption are read.
        StringBuilder lBuffer = new(512);
        int lReadCount =
            GetMenuStringW(aHMenu, aPosition, lBuffer, lBuffer.Capacity, MF_BY_POSITION);
        // A zero-length or failed read, as for a separator, becomes "-".
        return lReadCount <= 0 ? "-" : SanitizeMenuCaption(lBuffer.ToString());
    }

    private static string SanitizeMenuCaption(string aRaw)
    {
        if (string.IsNullOrEmpty(aRaw))
        {
            return aRaw;
        }

        // The text after a tab is the shortcut label and is dropped, so "&Save\tCtrl+S" keeps
        // "&Save".
        int tabIndex = aRaw.IndexOf('\t');
        string lCaption = tabIndex >= 0 ? aRaw[..tabIndex] : aRaw;

        string text = lCaption.Replace("&&", "\u0001").Replace("&", string.Empty).Replace("\u0001", "&");
        
        // A trailing "..." or a single ellipsis character is removed, so "Save &As..." ends as
        // "Save As".
        if (text.EndsWith("...", StringComparison.Ordinal))
        {
            text = text[..^3];
        }
        else if (text.EndsWith("…", StringComparison.Ordinal))
        {
            text = text[..^1];
        }

        return text.Trim();
    }
}

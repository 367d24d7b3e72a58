/*
 * Builds a menu tree from standard UI Automation menu bars. MenuBar elements are searched for in
 * the main window first, then in the other top-level windows of the same process. Each bar not
 * taken as a system menu has its MenuItem children walked depth-first. Every expandable item is
 * expanded while its children are read and collapsed afterwards, so the walk drives the live UI.
 * Submenus that are not direct children are looked for in popup Menu elements under the process's
 * desktop windows. A pane list shared across one bar's walk lets each popup be claimed once, while
 * a runtime-id set per top-level item and a depth limit stop cycles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlaUI.Core;
using FlaUI.Core.AutomationElements;
using FlaUI.Core.Definitions;
using MenuDigger.Enums;
using MenuDigger.Extensions;
using MenuDigger.Interfaces;
using MenuDigger.Model;

namespace MenuDigger.Enumerators;

public class UiaMenuEnumerator : IMenuEnumerator
{
    private readonly ILogObject _logObject;
    /// <summary>
    /// Top-level items are depth 0, and anything deeper than 20 is rejected, so at most 21 levels
    /// are built.
    /// </summary>
    private const int MaxRecursionDepth = 20;

    public UiaMenuEnumerator(ILogObject aLogObject)
    {
        _logObject = aLogObject;
    }

    public EMenuItemType SupportedType => EMenuItemType.Uia;


    /// <summary>
    /// Returns null when no menu bar is found at all.
    /// </summary>
    public MenuItemTrack[]? BuildMenu(Window aMainWindow)
    {
        (AutomationElement[] lMenuBars, AutomationElement lMenuHolder) = searchForMainMenuBars(aMainWindow);
        if (lMenuBars.Length == 0)
        {
            return null;
        }

        // A focus failure is only traced at Trace level, and enumeration carries on.
        try
        {
            lMenuHolder.Focus();
        }
        catch (Exception)
        {
            _logObject.log(ELogLevel.Trace, $"Unable to focus on main window {aMainWindow.Title}");
        }

        return collectMenuItemsFromMenuBars(lMenuBars, aMainWindow);
    }


    public string Name => "Generic UIA Menu Enumerator";

    private MenuItemTrack[]? collectMenuItemsFromMenuBars(AutomationElement[] aMenuBars, Window aMainWindow)
    {
        List<MenuItemTrack> lResult = [];

        foreach (AutomationElement lMenuBar in aMenuBars)
        {
            // Bars with a blank name, with the name "System", or whose name cannot be read are
            // skipped.
            if (IsSystemMenu(lMenuBar))
            {
                continue;
            }

            AutomationElement[] lMenuBarChildren =
                lMenuBar.FindAllChildren(aChild => aChild.ByControlType(ControlType.MenuItem));

            // The pane list is new for each bar and shared by all its items, so a popup claimed
            // while walking one item is not handed to a later item of the same bar.
            List<AutomationElement> lProcessedPanes = [];

            // Each top-level item gets its own empty visited set and empty path; items that come
            // back null are dropped by OfType.
            lResult.AddRange(lMenuBarChildren
                .Select(aItem =>
                    BuildMenuItemRecursive(aItem.AsMenuItem(), aMainWindow, [], 0, [], lProcessedPanes)).OfType<MenuItemTrack>()
            );
        }

        // An empty result is reported as null, the same as when no bar exists.
        return lResult.Count > 0 ? lResult.ToArray() : null;
    }

    /// <summary>
    /// Returns the main window's bars if it has any. Otherwise it returns the first other process
    /// window that has bars, paired with that window. Failing both, it returns an empty array with
    /// the main window.
    /// </summary>
    private (AutomationElement[] MenuBars, AutomationElement MenuHolder) searchForMainMenuBars(Window aMainWindow)
    {
        AutomationElement[] lMenuBars =
            aMainWindow.FindAllDescendants(aChild => aChild.ByControlType(ControlType.MenuBar));

        if (lMenuBars.Length > 0)
        {
            return (lMenuBars, aMainWindow);
        }

        AutomationElement[] lWindows = GetAllProcessWindows(
            aMainWindow.Automation,
            aMainWindow.Properties.ProcessId.Value
        );

        foreach (AutomationElement lWindow in lWindows)
        {
            lMenuBars = lWindow.FindAllDescendants(aDescendant => aDescendant.ByControlType(ControlType.MenuBar));

            if (lMenuBars.Length > 0)
            {
                return (lMenuBars, lWindow);
            }
        }


        return (lMenuBars, aMainWindow);
    }

    private AutomationElement[] GetAllProcessWindows(AutomationBase aAutomation, int aProcessId)
    {
        // find all top-level windows of the process
        AutomationElement[] lWindows
            = aAutomation.GetDesktop().FindAllChildren(aChild => aChild.ByControlType(ControlType.Window));
        
        // Desktop children are filtered by process id, leaving only top-level windows of the
        // target process.
        return lWindows.Where(aWindow => aWindow.Properties.ProcessId.ValueOrDefault == aProcessId).ToArray();
    }

    private static bool IsSystemMenu(AutomationElement aMenuBar)
    {
        try
        {
            string lMenuName = aMenuBar.GetSafeName();
            return string.IsNullOrWhiteSpace(lMenuName) || lMenuName.Equals("System", StringComparison.OrdinalIgnoreCase);
        }
        catch
        {
            return true;
        }
    }

    private MenuItemTrack? BuildMenuItemRecursive(
        MenuItem aItem,
        Window aMainWindow,
        string[] aParentPath,
        int aDepth,
        HashSet<string> aVisited,
        List<AutomationElement> aProcessedPanes)
    {
        if (aDepth > MaxRecursionDepth)
        {
            return null;
        }

        string lRuntimeIdString = aItem.GetRuntimeIdString();
        // HashSet.Add returns false for a runtime id already seen in this top-level item's walk,
        // so a repeated element yields null and is dropped.
        if (!aVisited.Add(lRuntimeIdString))
        {
            return null;
        }

        bool lExpandable = aItem.Patterns.ExpandCollapse.IsSupported;
        MenuItemTrack track = aItem.ToMenuItemTrack(aParentPath);

        if (lExpandable)
        {
            aItem.TryExpand();
        }

        // Children are read while this item is expanded. Each recursive call expands and collapses
        // its own item, so nested submenus open and close in depth-first order.
        MenuItem[] lChildren = GetDirectChildren(aItem, aMainWindow.Properties.ProcessId.Value, aProcessedPanes);
        track.Children = lChildren.Select(aChild =>
                BuildMenuItemRecursive(aChild, aMainWindow, track.Path,
                    aDepth + 1, aVisited, aProcessedPanes))
            .OfType<MenuItemTrack>()
            .ToArray();

        if (lExpandable)
        {
            // Collapse happens only after the whole subtree has been built.
            aItem.TryCollapse();
        }

        return track;
    }

    /// <summary>
    /// Prefers MenuItem children found in the tree. Failing that, it takes the MenuItems of the
    /// first unclaimed popup Menu found in the process's top-level windows, and an empty array
    /// marks a leaf.
    /// </summary>
    private static MenuItem[] GetDirectChildren(MenuItem aMenuItem,
        int aProcessId,
        List<AutomationElement> aProcessedPanes)
    {
        AutomationElement[] lDirectChildren =
            aMenuItem.FindAllChildren(aChild => aChild.ByControlType(ControlType.MenuItem));

        if (lDirectChildren.Length > 0)
        {
            return lDirectChildren.Select(aE => aE.AsMenuItem()).ToArray();
        }

        AutomationElement[] lWindows = aMenuItem.Automation.GetDesktop().FindAllChildren(aChild =>
            aChild.ByControlType(ControlType.Window)
        );
        
        foreach (AutomationElement lWindow in lWindows)
        {
            if (lWindow.Properties.ProcessId.ValueOrDefault != aProcessId)
            {
                continue;
            }

            // A pane returned here is already marked as processed, even if it turns out to have no
            // MenuItem children, so it is never offered again.
            AutomationElement? lHost = findHostForSubItem(lWindow, aProcessedPanes);
            if (lHost == null)
            {
                continue;
            }

            AutomationElement[] menuPaneChildren = lHost.FindAllChildren(aCf =>
                aCf.ByControlType(ControlType.MenuItem)
            );

            if (menuPaneChildren.Length > 0)
            {
                return menuPaneChildren.Select(aE => aE.AsMenuItem()).ToArray();
            }
        }

        return [];
    }

    /// <summary>
    /// Search order is unclaimed Menu children of this element first, then child windows
    /// recursively, then child panes recursively. The first unclaimed Menu found is added to
    /// aProcessedPanes and returned.
    /// </summary>
    private static AutomationElement? findHostForSubItem(AutomationElement aElement,
        List<AutomationElement> aProcessedPanes)
    {
        AutomationElement[] lPanes = aElement.FindAllChildren(aChild => aChild.ByControlType(ControlType.Menu));
        foreach (AutomationElement lPane in lPanes)
        {
            if (!aProcessedPanes.Contains(lPane))
            {
                aProcessedPanes.Add(lPane);
                return lPane;
            }
        }

        AutomationElement[] lChildWindows = aElement.FindAllChildren(aChild => aChild.ByControlType(ControlType.Window));
        
        foreach (AutomationElement lChildWindow in lChildWindows)
        {
            AutomationElement? lResult = findHostForSubItem(lChildWindow, aProcessedPanes);
            if (lResult != null)
            {
                return lResult;
            }
        }

        // fallback to hosts inside child panes, take the first available
       return aElement.FindAllChildren(aChild => aChild.ByControlType(ControlType.Pane))
            .Select(aPane => findHostForSubItem(aPane, aProcessedPanes)).OfType<AutomationElement>()
           .FirstOrDefault();
    }
}

/*
 * Expand and collapse helpers for FlaUI menu items. They swallow any exception and return whether
 * they acted, and they act only when the ExpandCollapse pattern is supported and the item is not
 * already in the target state.
 */
using System.Threading;
using FlaUI.Core.AutomationElements;
using FlaUI.Core.Definitions;

namespace MenuDigger.Extensions;

public static class MenuItemExtensions
{
    private const int TryExpandDelayMilliseconds = 120;

    public static bool TryExpand(this MenuItem aItem)
    {
        try
        {
            if (aItem.Patterns.ExpandCollapse.IsSupported
                && aItem.Patterns.ExpandCollapse.Pattern.ExpandCollapseState != ExpandCollapseState.Expanded)
            {
                aItem.Expand();
                // Blocks for 120 ms after expanding, giving the submenu time to appear before
                // children are searched; collapsing has no such wait.
                Thread.Sleep(TryExpandDelayMilliseconds);
                return true;
            }
        }
        catch
        {
            // aItem might be dead or not loaded yet
        }
        
        // False covers three cases: the pattern is unsupported, the item is already expanded, or
        // an exception was thrown.
        return false;
    }

    public static bool TryCollapse(this MenuItem aItem)
    {
        try
        {
            if (aItem.Patterns.ExpandCollapse.IsSupported
                && aItem.Patterns.ExpandCollapse.Pattern.ExpandCollapseState != ExpandCollapseState.Collapsed)
            {
                aItem.Collapse();
                return true;
            }
        }
        catch
        {
            // aItem might be dead or not loaded yet
        }
        
        return false;
    }
}

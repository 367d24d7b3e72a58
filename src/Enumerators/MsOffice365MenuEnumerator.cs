/*
 * Walks the ribbon of Office applications through UI Automation and turns it into a MenuItemTrack
 * tree. Each ribbon tab is clicked, and the Group with the same name as the tab becomes a root
 * track. The groups under it become that root's children, and the controls inside each group are
 * gathered recursively. Containers named "-" are flattened into their parent's list instead of
 * being kept as nodes. The window is focused and the MsoDockTop element is clicked before any tab
 * is searched for.
 */
using System.Collections.Generic;
using System.Linq;
using FlaUI.Core.AutomationElements;
using FlaUI.Core.Definitions;

using MenuDigger.Attributies;
using MenuDigger.Enums;
using MenuDigger.Extensions;
using MenuDigger.Interfaces;
using MenuDigger.Model;

namespace MenuDigger.Enumerators;

[SupportedApplicationNames("WINWORD", "EXCEL", "POWERPNT")]
public class MsOffice365MenuEnumerator : IMenuEnumerator
{
    private ILogObject _logObject;
    public MsOffice365MenuEnumerator(ILogObject aLogObject)
    {
        _logObject = aLogObject;
    }

    public MenuItemTrack[] BuildMenu(Window aMainWindow) => collectFromRibbons(aMainWindow, _logObject);
    public EMenuItemType SupportedType => EMenuItemType.Uia;
    public string Name => "MS Office 365 Menu Enumerator";

    private static MenuItemTrack[] collectFromRibbons(Window aMainWindow, ILogObject aLogObject)
    {
        // Focus and the optional click on the element named MsoDockTop happen before tab
        // discovery; if no such element exists, only the focus happens.
        aMainWindow.Focus();
        AutomationElement? lDockTop 
            = aMainWindow.FindAllDescendants
            (
                a => a.ByName("MsoDockTop")
            )
            .FirstOrDefault();
        
        if (lDockTop != null)
        {
            lDockTop.SafeClick();
        }



        List<MenuItemTrack> lResult = [];

        // All TabItem descendants are gathered once, before any tab is clicked, so the loop visits
        // exactly this snapshot.
        AutomationElement[] lRibbonTabs 
            = aMainWindow.FindAllDescendants
            (
                a => a.ByControlType(ControlType.TabItem)
            );
        
        foreach (AutomationElement lRibbonTab in lRibbonTabs)
        {
            // activate the tab. It's not responsive if it's inactive
            lRibbonTab.SafeClick();
            
            // find ribbon element
            AutomationElement? lRibbonTabGroup 
                = aMainWindow.FindAllDescendants
                (
                    a => a.ByControlType(ControlType.Group)
                        .And(a.ByName(lRibbonTab.Name))
                )
                .FirstOrDefault();

            // Only the first Group whose name equals the tab's name is used; a tab without one is
            // logged at Debug level and skipped.
            if (lRibbonTabGroup == null)
            {
                aLogObject.log(ELogLevel.Debug, $"Ribbon group for tab '{lRibbonTab.Name}' not found.");
                continue;
            }
            
            // An empty parent path makes each tab group a root of the returned tree.
            MenuItemTrack lRibbonTabTrack = lRibbonTabGroup.ToMenuItemTrack
            (
                []
            );
            
            lResult.Add(lRibbonTabTrack);
            
            // The track is already in the result list, and its Children are filled in afterwards
            // on the same object.
            lRibbonTabTrack.Children 
                = collectRibbonTabItems
                (
                    lRibbonTabGroup, 
                    lRibbonTabTrack
                );
        }
        
        return lResult.ToArray();
    }

    private static MenuItemTrack[] collectRibbonTabItems
    (
        AutomationElement aRibbonTab,
        MenuItemTrack aRibbonTabTrack
    )
    {
        // FindAllDescendants returns groups at any depth below the tab group, not only its direct
        // children.
        AutomationElement[] lRibbonTabItems 
            = aRibbonTab.FindAllDescendants
            (
                a => a.ByControlType(ControlType.Group)
            );
        

        List<MenuItemTrack> lResult = [];

        foreach (AutomationElement lRibbonGroup in lRibbonTabItems)
        {
            MenuItemTrack lRibbonGroupTrack = lRibbonGroup.ToMenuItemTrack
            (
                aRibbonTabTrack.Path
            );
            
            lResult.Add(lRibbonGroupTrack);
            
            lRibbonGroupTrack.Children 
                = collectRibbonGroupItems
                (
                    lRibbonGroup, 
                    lRibbonGroupTrack
                );

        }
        

        return lResult.ToArray();
    }

    /// <summary>
    /// Builds the children of one group or control and recurses through ProcessElement for each
    /// child, with no depth limit.
    /// </summary>
    private static MenuItemTrack[] collectRibbonGroupItems
    (
        AutomationElement aRibbonGroup,
        MenuItemTrack aRibbonGroupTrack
    )
    {
        List<MenuItemTrack> lResult = [];

        // An element that supports ExpandCollapse is expanded before its children are read.
        if (aRibbonGroup.Patterns.ExpandCollapse.IsSupported)
        {
            aRibbonGroup.ExecuteElementByPattern(EPatternType.ExpandCollapse);
        }
        
        AutomationElement[] lChildren = aRibbonGroup.FindAllChildren();
        foreach (AutomationElement lRibbonGroupChild in lChildren)
        {
            ControlType lChildControlType = lRibbonGroupChild.GetSafeControlType();
            // Unknown-type controls and edit boxes are skipped along with everything beneath them.
            if (lChildControlType == ControlType.Unknown
                || lChildControlType == ControlType.Edit
            )
            {
                continue;
            }
            ProcessElement(lRibbonGroupChild, aRibbonGroupTrack, lResult);
        }

        return lResult.ToArray();
    }

    private static void ProcessElement
    (
        AutomationElement aRibbonGroupChild,
        MenuItemTrack aRibbonGroupTrack,
        List<MenuItemTrack> aResult
    )
    {
        // The child's own subtree is built before the code decides whether this node is kept,
        // dropped or flattened.
        MenuItemTrack lTrack = aRibbonGroupChild.ToMenuItemTrack(aRibbonGroupTrack.Path);
        
        lTrack.Children = collectRibbonGroupItems(aRibbonGroupChild, lTrack);
        // A "-" element with no children is dropped entirely.
        if (lTrack != null && lTrack.Name == "-" && lTrack.Children?.Length == 0)
        {
            return;
        }

        // A "-" element is replaced by its children. A child that repeats the group's name and
        // pattern type and has children contributes those children instead. For example, group
        // "Font" containing "-" containing "Font"[Bold, Italic] adds Bold and Italic directly.
        if (lTrack.Name == "-")
        {
            foreach (MenuItemTrack lTrackChild in lTrack.Children)
            {
                if (lTrackChild.Children.Length > 0
                    && lTrackChild.Name == aRibbonGroupTrack.Name
                    && lTrackChild.PatternType == aRibbonGroupTrack.PatternType
                )
                {
                    aResult.AddRange(lTrackChild.Children);
                }
                else
                {
                    aResult.Add(lTrackChild);
                }
            }
        }
        else
        {
            // Any other element is kept as a node carrying its subtree.
            aResult.Add(lTrack);
        }
    }
}

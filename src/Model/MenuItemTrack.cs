using System;
using MenuDigger.Enums;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MenuDigger.Model
{
    /// <summary>
    /// Represents a tracked menu item.
    /// </summary>
    public class MenuItemTrack
    {
        public MenuItemTrack[] Children;
        public string[] Path;
        public readonly int CommandId;
        public readonly string Name;
        public readonly EPatternType PatternType;
        public readonly string RuntimeId;
        public readonly EMenuItemType Type;

        /// <summary>
        /// UIA AutomationID used for direct element location (optional).
        /// </summary>
        public string? AutomationId;

        /// <summary>
        /// Constructor for tracking a menu item.
        /// </summary>
        /// <param name="aType">The menu item type used for mapping to the appropriate invoke method.</param>
        /// <param name="aRuntimeId">The runtime id of the menu item, returned only for UIA menu items.</param>
        /// <param name="aName">The menu item name, rendered with the & characters.</param>
        /// <param name="aPatternType">The menu item actual/supported pattern by its class type.</param>
        /// <param name="aPath">MenuItem path</param>
        /// <param name="aCommandId">Menu Item Id from Win32 (MenuItemInfo.wID)</param>
        /// <param name="aAutomationId">UIA AutomationID (optional, UIA-specific).</param>
        public MenuItemTrack(EMenuItemType aType, string aRuntimeId, string aName, EPatternType aPatternType,string[] aPath,int aCommandId,string? aAutomationId = null)
        {
            CommandId = aCommandId;
            Name = aName;
            PatternType = aPatternType;
            RuntimeId = aRuntimeId;
            Type = aType;
            AutomationId = aAutomationId;

            Children = [];
            Path = aPath;
        }

        public MnMenuItem ToMnMenuItem(string aParentMenuItemName, string aParentMenuBarItemName, int aParentMenuBarIndex,
            string aParentMenuApplicationName)
        {
            // The full, unfiltered path and the AutomationId go into AdditionalData, where
            // AdditionalInfo.FromJson can read them back.
            var itemInfo = new AdditionalInfo() { TruePath = Path, AutomationId = AutomationId};
            // This builds the parent path: the item's own last segment is dropped, then every "-"
            // entry. Example: ["File","-","Recent","Doc1"] becomes ["File","Recent"].
            List<string> parentPath = (Path.Length > 0 ? Path.Take(Path.Length - 1).ToList() : Path.ToList()).Where(aPart => aPart != "-").ToList();
            return new MnMenuItem()
            {
                Name = this.Name,
                IsSeparator = this.Name == "-",
                IsSubMenu = this.Children.Length > 0,
                ParentMenuItemName = aParentMenuItemName,
                ParentMenuBarItemName = aParentMenuBarItemName,
                ParentMenuBarIndex = aParentMenuBarIndex,
                ParentMenuApplicationName = aParentMenuApplicationName,
                Path = parentPath,
                Items = this.Children.Select(aChildItem => aChildItem.ToMnMenuItem(this.Name, aParentMenuBarItemName, aParentMenuBarIndex, aParentMenuApplicationName)).ToList(),
                AdditionalData = JsonSerializer.Serialize(itemInfo)
            };
        }

        public MNMenuBarItem ToMnMenuBarItem(int aParentMenuBarIndex, string aParentMenuApplicationName)
        {
            // All children are wrapped in one unnamed MnMenuItem, so the bar item always has
            // exactly one entry, even when there are no children.
            MnMenuItem[] collection = [
                new MnMenuItem()
                {
                    // For first-level children, the parent item and the bar item are both this
                    // item.
                    Items = this.Children.Select(aChildItem => aChildItem.ToMnMenuItem(this.Name, this.Name, aParentMenuBarIndex, aParentMenuApplicationName)).ToList()
                }
            ];
            
            return new MNMenuBarItem(this.Name, new List<MnMenuItem>(collection));
        }

        /// <summary>
        /// Constructor for tracking a UIA menu item.
        /// </summary>
        /// <param name="aRuntimeId">UIA RuntimeId</param>
        /// <param name="aName">Item name</param>
        /// <param name="aPatternType">Available/used pattern</param>
        /// <param name="aPath">Item path</param>
        /// <param name="aAutomationId">UIA AutomationID (optional)</param>
        public static MenuItemTrack CreateUiaInstance(string? aRuntimeId, string aName, EPatternType aPatternType, string[] aPath, string? aAutomationId = null)
        {
            // UIA items carry no Win32 command id, so it is 0.
            return new MenuItemTrack(EMenuItemType.Uia, aRuntimeId, aName, aPatternType, aPath, aCommandId: 0, aAutomationId: aAutomationId);
        }

        /// <summary>
        /// Constructor for tracking a Win32 menu item.
        /// </summary>
        /// <param name="aCommandId">Menu Item Id from Win32 (MenuItemInfo.wID)</param>
        /// <param name="aName">Item name</param>
        /// <param name="aPatternType">Available/used pattern</param>
        /// <param name="aPath">Item path</param>
        public static MenuItemTrack CreateWin32Instance(int aCommandId, string aName, EPatternType aPatternType, string[] aPath)
        {
            // Win32 items carry no runtime id (empty) and no AutomationId.
            return new MenuItemTrack(EMenuItemType.Win32, string.Empty, aName, aPatternType, aPath ,aCommandId,null);
        }
    }
}

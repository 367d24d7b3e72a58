using System;
using MenuDigger.Enums;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MenuDigger.Model
{
    /// <summary>
    /// List of all menus of the application.
    /// </summary>
    public class MenuTrack
    {
        /// <summary>
        /// All top-level items go into a single menu bar, and its index is 1.
        /// </summary>
        private const int FirstMenuBarIndex = 1;

        /// <summary>
        /// Name of application (without extension).
        /// </summary>
        public string ApplicationName = string.Empty;

        /// <summary>
        /// Path to the executable file of the traced application.
        /// </summary>
        public string ApplicationPath = string.Empty;

        /// <summary>
        /// Roots of the menu tree.
        /// </summary>
        public MenuItemTrack[] MenuItems = [];

        /// <summary>
        /// Single type for all items (UIA or Win32).
        /// </summary>
        public EMenuItemType Type;

        /// <summary>
        /// Prints the loaded menu tree to the console for diagnostic purposes.
        /// </summary>
        public void PrintToConsole()
        {
            Console.WriteLine("Application: " + ApplicationName);
            if (!String.IsNullOrWhiteSpace(ApplicationPath))
            {
                Console.WriteLine(ApplicationPath);
            }
            Console.WriteLine($"Menu type: {Type}");
            foreach (var item in MenuItems)
            {
                PrintItem(item, 0);
            }
        }
        /// <summary>
        /// Converts menu track to matrix-like structure: enumerating by MenuBarIndex
        /// </summary>
        public MNApplication ToMnApplication()
        {
            // Strips any extension, for example "app.exe" becomes "app". A null or empty name is
            // returned unchanged.
            var appNameWithoutExt = RemoveExtension(ApplicationName);
            var items = MenuItems.Select(aItem => aItem.ToMnMenuBarItem(FirstMenuBarIndex, appNameWithoutExt))
                .ToList();
            
            var menuBars = new List<MNMenuBar>(capacity: 1)
            {
                new MNMenuBar( FirstMenuBarIndex , items)
            };
            return new MNApplication(aName: appNameWithoutExt, aMenuBars: menuBars);
        }
        
        private string RemoveExtension(string aName)
        {
            if (string.IsNullOrEmpty(aName)) return aName;
            
            return Path.GetFileNameWithoutExtension(aName);
        }
        private static void PrintItem(MenuItemTrack aItem, int aDepth)
        {
            // Indent is two spaces per depth level.
            var indent = new string(' ', aDepth * 2);
            // For example, ["File","Open"] prints " path=File/Open". A null or empty path prints
            // nothing.
            string path=aItem.Path?.Length>0 ? " path="+string.Join("/",aItem.Path) : string.Empty;
            var automationIdText = aItem.AutomationId is null ? "" : " automationId=" + aItem.AutomationId;
            Console.WriteLine($"{indent}- {aItem.Name} [{aItem.PatternType}] {automationIdText} {path}");
            if (aItem.Children?.Length > 0)
            {
                foreach (var child in aItem.Children)
                {
                    PrintItem(child, aDepth + 1);
                }
            }
        }
    }
}

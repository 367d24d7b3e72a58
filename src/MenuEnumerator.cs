using FlaUI.Core.AutomationElements;
using FlaUI.UIA3;
using MenuDigger.Enums;
using MenuDigger.Interfaces;
using MenuDigger.Locators;
using MenuDigger.Model;
using MenuDigger.Enumerators;

namespace MenuDigger
{
    /// <summary>
    /// The main facade for retrieving all visible menus from the application.
    /// </summary>
    public static class MenuEnumerator
    {
        /// <summary>
        /// Locators are tried in factory order, and the loop stops at the first one that returns
        /// true. If none yields a window, InvalidOperationException is thrown.
        /// </summary>
        public static MenuTrack DumpAllMenus(string aApplicationName, ILogObject aLogger, EMenuEnumerationMode aMode = EMenuEnumerationMode.Hybrid)
        {
            //find main window
            var locators = LocatorFactory.GetLocators(aApplicationName, aLogger);
            var locatorsList = string.Join(", ", locators.Select(aLocator => aLocator.Name));
            aLogger.log(ELogLevel.Info, $"Using {locatorsList} window locator(s) for application '{aApplicationName}'.");

            // The automation object is disposed when this method returns, so the window found
            // through it is only used inside this call.
            using var automation = new UIA3Automation();
            Window? mainWindow = null;

            foreach (var locator in locators)
            {
                // Each attempt overwrites mainWindow through the out value, so the null check
                // below decides the outcome.
                if (locator.TryGetAppWindow(automation, aApplicationName, out mainWindow))
                {
                    break;
                }
            }

            if (mainWindow != null)
            {
                return DumpAllMenus(mainWindow, aApplicationName, aLogger, aMode);
            }

            throw new InvalidOperationException("Application " + aApplicationName + " window not found.");
        }

        /// <summary>
        /// Performs enumeration of menus for the specified window.
        /// </summary>
        /// <param name="aMainWindow">The main window of the app.</param>
        /// <param name="aApplicationName">The application name.</param>
        /// <param name="aLogger">Log object.</param>
        /// <param name="aMode">The mode according to which the menus will be enumerated.</param>
        /// <exception cref="ArgumentNullException"></exception>
        private static MenuTrack DumpAllMenus(Window aMainWindow, string aApplicationName, ILogObject aLogger, EMenuEnumerationMode aMode = EMenuEnumerationMode.Hybrid)
        {
            if(aMainWindow == null)
            {
                throw new ArgumentNullException(nameof(aMainWindow));
            }

            var track = new MenuTrack();
            // This runs before the assignment below, so ApplicationName ends up as the caller's
            // name and only ApplicationPath is kept from here.
            FillAppInfo(aMainWindow, track);
            var enumerators = EnumeratorFactory.GetEnumerators(aMode, aApplicationName, aLogger);
            var enumeratorsList = string.Join(", ", enumerators.Select(aEnumerator => aEnumerator.Name));
            aLogger.log(ELogLevel.Info, $"Using {enumeratorsList} menu enumerator(s) for application '{aApplicationName}'.");
            var menuItems = CollectMenu(aMainWindow, enumerators, out var menuItemType);
            track.Type = menuItemType;
            track.ApplicationName = aApplicationName;
            track.MenuItems = menuItems ?? Array.Empty<MenuItemTrack>();
            return track;
        }

        /// <summary>
        /// Performs possible menu enumerators in turn
        /// </summary>
        /// <param name="aMainWindow">The window from which the collection is made</param>
        /// <param name="aEnumerators">Prepared enumerators</param>
        /// <param name="aResultType">If the enumerator list is empty, the result is Win32</param>
        /// <returns>Returns a list of enumerated elements if successful. Otherwise, it returns null.</returns>
        private static MenuItemTrack[]? CollectMenu(Window aMainWindow, IMenuEnumerator[] aEnumerators, out EMenuItemType aResultType)
        {
            // Default fallback
            aResultType = EMenuItemType.Win32;
            foreach (var enumerator in aEnumerators)
            {
                aResultType = enumerator.SupportedType;
                var elements = enumerator.BuildMenu(aMainWindow);
                if (elements != null && elements.Length > 0)
                {
                    return elements;
                }
            }

            // None of the enumerators have returned results
            return null;
        }

        /// <summary>
        /// Retrieves the process path of the main window
        /// </summary>
        /// <param name="aMainWindow">Main window</param>
        /// <param name="aTrack">Info object</param>
        private static void FillAppInfo(Window aMainWindow, MenuTrack aTrack)
        {
            try
            {
                // Any exception from the process lookup or MainModule clears both fields instead
                // of propagating.
                var processId = aMainWindow.Properties.ProcessId.Value;
                //open process by ID
                using var process = System.Diagnostics.Process.GetProcessById(processId);
                // get the executable path
                var mainModuleFile = process.MainModule?.FileName ?? string.Empty;

                // app name
                aTrack.ApplicationPath = mainModuleFile;
                // Falls back to the process name when the module path is empty.
                aTrack.ApplicationName = string.IsNullOrEmpty(mainModuleFile) ? process.ProcessName : Path.GetFileName(mainModuleFile);

            }
            catch
            {
                aTrack.ApplicationPath = string.Empty;
                aTrack.ApplicationName = string.Empty;
            }
        }
    }
}

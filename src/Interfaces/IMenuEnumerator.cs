/*
 * Contract that turns a main window's menu into an array of tracks and reports the item type it
 * supports.
 */
using FlaUI.Core.AutomationElements;
using MenuDigger.Enums;
using MenuDigger.Model;

namespace MenuDigger.Interfaces;

public interface IMenuEnumerator
{
    EMenuItemType SupportedType { get; }
    string Name { get; }
    MenuItemTrack[] BuildMenu(Window aMainWindow);
}

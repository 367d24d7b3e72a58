/*
 * A top-level menu bar entry: its name and the menu items listed under it, for export.
 */
using System.Collections.Generic;

namespace MenuDigger.Model;



public class MNMenuBarItem
{
    public string Name { get; set; }
    public List<MnMenuItem> Items { get; set; }
    public MNMenuBarItem(string aName, List<MnMenuItem> aItems)
    {
        Name = aName;
        Items = aItems;
    }
}

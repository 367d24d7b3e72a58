/*
 * One numbered menu bar with its top-level items, held as plain data for JSON export.
 */
using System.Collections.Generic;

namespace MenuDigger.Model;

public class MNMenuBar
{
    public int Index { get; set; }
    public List<MNMenuBarItem> Items { get; set; }
    public MNMenuBar(int aIndex, List<MNMenuBarItem> aItems)
    {
        Index = aIndex;
        Items = aItems;
    }
}

/*
 * Builds small menu tracks by hand and checks how MenuTrack converts to the MnApplication model.
 * It also checks the model's JSON form, the AdditionalInfo payload carried by each item and the
 * console printout. Win32Track builds a fresh tree on every call, so the tests never share mutable
 * items.
 */
using System.Text.Json;
using MenuDigger.Enums;
using MenuDigger.Model;
using Xunit;

namespace MenuDigger.Tests;

public class ModelTests
{
    // File > Open, a separator, Recent > Doc1, as the Win32 enumerator records them.
    private static MenuTrack Win32Track()
    {
        // The first argument is the numeric id, 101 and 7 on the leaves and 0 elsewhere. The last
        // argument is the full path, which includes the item itself and any separator.
        var file = MenuItemTrack.CreateWin32Instance(0, "File", EPatternType.ExpandCollapse, ["File"]);
        var open = MenuItemTrack.CreateWin32Instance(101, "Open", EPatternType.None, ["File", "Open"]);
        var separator = MenuItemTrack.CreateWin32Instance(0, "-", EPatternType.None, ["File", "-"]);
        var recent = MenuItemTrack.CreateWin32Instance(0, "Recent", EPatternType.ExpandCollapse, ["File", "-", "Recent"]);
        recent.Children = [MenuItemTrack.CreateWin32Instance(7, "Doc1", EPatternType.None, ["File", "-", "Recent", "Doc1"])];
        file.Children = [open, separator, recent];
        return new MenuTrack { ApplicationName = "notepad.exe", Type = EMenuItemType.Win32, MenuItems = [file] };
    }

    [Fact]
    public void JsonCarriesTheTreeAndReadsBack()
    {
        using var document = JsonDocument.Parse(Win32Track().ToMnApplication().json());
        var application = document.RootElement;
        // The ".exe" suffix is stripped from the application name in the model.
        Assert.Equal("notepad", application.GetProperty("Name").GetString());

        var bar = application.GetProperty("MenuBars")[0];
        // The only menu bar is numbered 1, not 0.
        Assert.Equal(1, bar.GetProperty("Index").GetInt32());
        var barItem = bar.GetProperty("Items")[0];
        Assert.Equal("File", barItem.GetProperty("Name").GetString());

        // One unnamed wrapper holds the real first-level items.
        var wrapper = Assert.Single(barItem.GetProperty("Items").EnumerateArray());
        var items = wrapper.GetProperty("Items").EnumerateArray().ToArray();
        // Separators stay in the list under the name "-" with isSeparator set, and items with
        // children get isSubMenu.
        Assert.Equal(["Open", "-", "Recent"], items.Select(aItem => aItem.GetProperty("Name").GetString()));
        Assert.True(items[1].GetProperty("isSeparator").GetBoolean());
        Assert.True(items[2].GetProperty("isSubMenu").GetBoolean());

        // Reads one deep item back from its raw JSON to check the parent fields filled in during
        // conversion.
        var doc1 = MnMenuItem.fromJson(items[2].GetProperty("Items")[0].GetRawText())!;
        Assert.Equal("Doc1", doc1.Name);
        Assert.Equal("Recent", doc1.ParentMenuItemName);
        Assert.Equal("File", doc1.ParentMenuBarItemName);
        Assert.Equal(1, doc1.ParentMenuBarIndex);
        Assert.Equal("notepad", doc1.ParentMenuApplicationName);
        // The model path drops the item itself and the separators; the additional data keeps them.
        Assert.Equal(["File", "Recent"], doc1.Path);
        // AdditionalData is a JSON string of its own, parsed separately from the item.
        var info = AdditionalInfo.FromJson(doc1.AdditionalData)!;
        Assert.Equal(["File", "-", "Recent", "Doc1"], info.TruePath);
        // Win32 items carry no automation id.
        Assert.Null(info.AutomationId);
    }

    [Fact]
    public void AdditionalInfoKeepsTheAutomationIdOfUiaItems()
    {
        // UIA items take a string id instead of a number, and their optional last argument is the
        // automation id.
        var tab = MenuItemTrack.CreateUiaInstance("42-1", "Home", EPatternType.Invoke, ["Home"]);
        tab.Children = [MenuItemTrack.CreateUiaInstance("42-2", "Bold", EPatternType.Invoke, ["Home", "Bold"], "BoldButton")];
        var track = new MenuTrack { ApplicationName = "", Type = EMenuItemType.Uia, MenuItems = [tab] };

        var application = track.ToMnApplication();
        // An empty application name passes through unchanged rather than failing.
        Assert.Equal("", application.Name);
        // The index chain goes bar, then bar item "Home", then the unnamed wrapper, then its first
        // real child "Bold".
        var bold = application.MenuBars[0].Items[0].Items[0].Items[0];
        var info = AdditionalInfo.FromJson(bold.AdditionalData)!;
        Assert.Equal("BoldButton", info.AutomationId);

        // A round trip through toJson shows both fields survive serialization.
        var again = AdditionalInfo.FromJson(info.toJson())!;
        Assert.Equal(["Home", "Bold"], again.TruePath);
        Assert.Equal("BoldButton", again.AutomationId);
    }

    [Fact]
    public void PrintToConsoleIndentsChildrenAndShowsPaths()
    {
        var output = new StringWriter();
        // Console.Out is restored in finally, so a failed print cannot leave later tests writing
        // into this StringWriter.
        var previous = Console.Out;
        Console.SetOut(output);
        try
        {
            Win32Track().PrintToConsole();
        }
        finally
        {
            Console.SetOut(previous);
        }

        // Each nesting level adds two spaces before "- ". The separator and Recent lines fall
        // between the checked ones, and Doc1 sits two levels deep, so it has four spaces.
        var lines = output.ToString().Split(Environment.NewLine);
        Assert.Equal("Application: notepad.exe", lines[0]);
        Assert.Equal("Menu type: Win32", lines[1]);
        // Each line holds the name, the pattern in brackets, three spaces, then the full path
        // joined with '/'.
        Assert.Equal("- File [ExpandCollapse]   path=File", lines[2]);
        Assert.Equal("  - Open [None]   path=File/Open", lines[3]);
        Assert.Equal("    - Doc1 [None]   path=File/-/Recent/Doc1", lines[6]);
    }
}

/*
 * Serialisable node of the exported menu tree. Parent names, path and extra data are kept on each
 * item, so a single item can stand alone, and fromJson reads one back.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Text.Json;

namespace MenuDigger.Model;


public class MnMenuItem
{
    
    public string Name { get; set; } = "";
    public List<string> Path { get; set; } = new List<string>();
    public List<MnMenuItem> Items { get; set; } = new List<MnMenuItem>();
    /// <summary>
    /// These two flags are written in camelCase, while the other properties keep their C# names.
    /// </summary>
    [JsonPropertyName("isSeparator")]
    public bool IsSeparator { get; set; }
    [JsonPropertyName("isSubMenu")]
    public bool IsSubMenu { get; set; }
    public string ParentMenuItemName { get; set; }
    public string ParentMenuBarItemName { get; set; }
    public int? ParentMenuBarIndex { get; set; }
    public string ParentMenuApplicationName { get; set; }
    public string AdditionalData { get; set; }
    [JsonIgnore] public static string TransferPrefix = "$mnu.";
    
    public static MnMenuItem? fromJson(string aJson)
    {
        return JsonSerializer.Deserialize<MnMenuItem>(aJson);
    }
}

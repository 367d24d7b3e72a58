using System.Text.Json;

namespace MenuDigger.Model;

/// <summary>
/// Additional data stored with a menu item.
/// </summary>
public class AdditionalInfo
{
    /// <summary>
    /// The unfiltered item path, kept next to the trimmed MnMenuItem.Path.
    /// </summary>
    public string[] TruePath { get; set; }
    public string AutomationId { get; set; }

    public string toJson()
    {
        return JsonSerializer.Serialize(this);
    }

    public static AdditionalInfo? FromJson(string aJson)
    {
        return JsonSerializer.Deserialize<AdditionalInfo>(aJson);
    }
}

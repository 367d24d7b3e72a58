/*
 * Top of the exported menu model: an application name with its menu bars. json() writes indented
 * JSON, and the null naming policy keeps the C# property names.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace MenuDigger.Model;

public class MNApplication
{
    public string Name { get; set; }
    public List<MNMenuBar> MenuBars { get; set; }

    public MNApplication(string aName, List<MNMenuBar> aMenuBars)
    {
        Name = aName;
        MenuBars = aMenuBars;
    }

    public string json()
    {
        var options = new JsonSerializerOptions { WriteIndented = true, PropertyNamingPolicy = null };
        return JsonSerializer.Serialize(this, options);
    }
}

/// <summary>
/// Describes one setting with its type, default value and named constraints, which start empty.
/// </summary>
public class SettingItem
{
    public string? Name { get; set; }
    public string? Category { get; set; }
    public SettingType Type { get; set; }
    public object? DefaultValue { get; set; }
    public Dictionary<string, object?> Constraints { get; set; } = [];
}

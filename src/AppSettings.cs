/*
 * Keeps named settings as one flat JSON object in a file beside the program. Every Get reads and
 * parses the whole file, and every Set reads it, replaces one key and rewrites it, both under one
 * lock. Nothing is cached, so edits made to the file by hand show on the next read. A missing key
 * yields default, so the string properties give an empty string and the numbers give 0.
 */
using System.Text.Json;

namespace BRIROZA;

/// <summary>
/// Application settings, stored in the JSON file appsettings.json beside the program.
/// Every setter writes the file at once, so the values survive a restart.
/// </summary>
public static class AppSettings
{
    private static readonly string SettingsFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appsettings.json");
    /// <summary>
    /// Serializes reads and the read-modify-write of Set within this process, so two setters cannot
    /// drop each other's key.
    /// </summary>
    private static readonly object FileLock = new();

    public static string SendFolderPath
    {
        get => Get<string>(nameof(SendFolderPath)) ?? string.Empty;
        set => Set(nameof(SendFolderPath), value);
    }

    public static string ReceiveFolderPath
    {
        get => Get<string>(nameof(ReceiveFolderPath)) ?? string.Empty;
        set => Set(nameof(ReceiveFolderPath), value);
    }

    public static string SentFolderPath
    {
        get => Get<string>(nameof(SentFolderPath)) ?? string.Empty;
        set => Set(nameof(SentFolderPath), value);
    }

    public static long EldaSerialNumber
    {
        get => Get<long>(nameof(EldaSerialNumber));
        set => Set(nameof(EldaSerialNumber), value);
    }

    public static string EldaHost => Get<string>(nameof(EldaHost)) ?? string.Empty;

    public static int EldaPort => Get<int>(nameof(EldaPort));

    public static string? MappingJsonFileName => Get<string>(nameof(MappingJsonFileName));

    /// <summary>
    /// Base address of the LORDEREL licence and update server.
    /// </summary>
    public static string LorderelServerUrl => Get<string>(nameof(LorderelServerUrl)) ?? string.Empty;

    internal static T? Get<T>(string key)
    {
        lock (FileLock)
        {
            // A stored value whose JSON does not fit T makes Deserialize throw instead of giving
            // default.
            return Load().TryGetValue(key, out var value) ? value.Deserialize<T>() : default;
        }
    }

    internal static void Set<T>(string key, T value)
    {
        lock (FileLock)
        {
            var values = Load();
            values[key] = JsonSerializer.SerializeToElement(value);
            File.WriteAllText(SettingsFilePath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    private static Dictionary<string, JsonElement> Load()
    {
        // Without the file every key reads as default, and the first Set creates the file.
        if (!File.Exists(SettingsFilePath)) return new Dictionary<string, JsonElement>();
        return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(SettingsFilePath)) ?? new Dictionary<string, JsonElement>();
    }
}

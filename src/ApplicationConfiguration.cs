namespace BRIROZA;

/// <summary>
/// Application configuration for .NET Framework 4.8, where the .NET 6+ source generator is not available.
/// </summary>
internal static class ApplicationConfiguration
{
    /// <summary>
    /// Enables visual styles and sets the default text rendering, as the generated version does.
    /// </summary>
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}

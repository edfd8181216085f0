/*
 * Starts the program by setting up logging and configuration, then running authentication and an
 * update check synchronously, in that order. A failed authentication exits at once, and the main
 * window opens only if the update check returns false.
 */
namespace BRIROZA;

/// <summary>
/// The main entry point for the application.
/// </summary>
static class Program
{
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main()
    {
        BRIROZA.Services.AppLog.Initialize();
        ApplicationConfiguration.Initialize();

        BRIROZA.Services.AppLog.Write("Checking LORDEREL authentication.");
        if (!BRIROZA.Services.LORDERELAuthenticationService.AuthenticateAsync(AppSettings.EldaSerialNumber.ToString()).GetAwaiter().GetResult())
        {
            BRIROZA.Services.AppLog.Write("Authentication failed. Exiting application.");
            return;
        }

        BRIROZA.Services.AppLog.Write("Checking for application updates.");
        // When the update check returns true, Main ends without opening the window.
        if (!BRIROZA.Services.UpdateService.CheckAndPerformUpdateAsync().GetAwaiter().GetResult())
        {
            BRIROZA.Services.AppLog.Write("Starting main application window.");
            Application.Run(new MainForm());
        }

    }
}

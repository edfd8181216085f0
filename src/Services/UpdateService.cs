using System.Diagnostics;
using System.Net.Http;

namespace BRIROZA.Services;

/// <summary>
/// Looks for a newer version on the LORDEREL server and starts its installer.
/// </summary>
public static class UpdateService
{
    /// <summary>
    /// Compares update/version.txt on the LORDEREL server with the running version; when it is newer,
    /// downloads update/setup.exe into the temp folder and starts it.
    /// </summary>
    /// <returns>True when the installer was started (the application should then end), otherwise false.</returns>
    public static async Task<bool> CheckAndPerformUpdateAsync()
    {
        try
        {
            using var httpClient = new HttpClient();
            string updateUrl = AppSettings.LorderelServerUrl + "update/";

            var serverVersion = Version.Parse((await httpClient.GetStringAsync(updateUrl + "version.txt").ConfigureAwait(false)).Trim());
            var currentVersion = typeof(UpdateService).Assembly.GetName().Version;
            if (serverVersion <= currentVersion)
            {
                AppLog.Write($"No update available (installed {currentVersion}, server {serverVersion}).");
                return false;
            }

            AppLog.Write($"Update {serverVersion} available, downloading installer.");
            string setupPath = Path.Combine(Path.GetTempPath(), "setup.exe");
            File.WriteAllBytes(setupPath, await httpClient.GetByteArrayAsync(updateUrl + "setup.exe").ConfigureAwait(false));

            Process.Start(setupPath);
            AppLog.Write("Installer started: " + setupPath);
            return true;
        }
        catch (Exception ex)
        {
            AppLog.Write(ex, "Update check failed");
            return false;
        }
    }
}

using System.Net;
using System.Net.Http;

namespace BRIROZA.Services;

/// <summary>
/// Licence check against the LORDEREL server.
/// </summary>
public static class LORDERELAuthenticationService
{
    /// <summary>
    /// Asks the LORDEREL server whether the ELDA serial number holds a licence.
    /// </summary>
    /// <param name="serialNumber">The ELDA serial number.</param>
    /// <returns>True only when the server answers HTTP 200; a refusal, an error or an unreachable server gives false.</returns>
    public static async Task<bool> AuthenticateAsync(string serialNumber)
    {
        try
        {
            using var httpClient = new HttpClient();
            using var response = await httpClient.GetAsync(AppSettings.LorderelServerUrl + "license/" + Uri.EscapeDataString(serialNumber)).ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }

            AppLog.Write($"LORDEREL licence refused for serial number {serialNumber}: HTTP {(int)response.StatusCode}.");
            return false;
        }
        catch (Exception ex)
        {
            AppLog.Write(ex, "LORDEREL licence check failed");
            return false;
        }
    }
}

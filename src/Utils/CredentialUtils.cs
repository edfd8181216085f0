using EldaFtpClient.App.Services;

namespace BRIROZA.Utils;

/// <summary>
/// Stores the ELDA password as its SHA-512 hash in the settings file; the password itself is never stored.
/// </summary>
public static class CredentialUtils
{
    private const string PasswordHashKey = "EldaPasswordHash";

    /// <summary>
    /// Stores the SHA-512 hash of the given password.
    /// </summary>
    public static void SavePasswordHash(string password)
    {
        AppSettings.Set(PasswordHashKey, SecurityUtils.Sha512(password));
    }

    /// <summary>
    /// Returns the stored password hash, or an empty string when none is stored.
    /// </summary>
    public static string LoadPasswordHash()
    {
        return AppSettings.Get<string>(PasswordHashKey) ?? string.Empty;
    }
}

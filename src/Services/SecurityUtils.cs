using System.Security.Cryptography;
using System.Text;

namespace EldaFtpClient.App.Services;

/// <summary>
/// Provides cryptographic utility functions.
/// </summary>
public static class SecurityUtils
{
    /// <summary>
    /// Computes the SHA512 hash of the input string and returns its lowercase hexadecimal representation.
    /// </summary>
    /// <param name="input">The string to hash (typically the ELDA password).</param>
    /// <returns>Lowercase hexadecimal representation of the 128-character SHA512 hash.</returns>
    public static string Sha512(string input)
    {
        // The input is hashed as UTF-8 bytes. The 64-byte digest becomes 128 lowercase hex
        // characters, and that string is used as the FTP password.
        return Convert.ToHexStringLower(SHA512.HashData(Encoding.UTF8.GetBytes(input)));
    }
}

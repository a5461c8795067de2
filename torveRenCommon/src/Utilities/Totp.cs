using System.Globalization;
using System.Text;
using OtpNet;

namespace _torveRen.Common.Utilities;

/// <summary>
/// This class represents a Totp token
/// </summary>
public static class Totp
{
    # region Private Constants

    private static OtpHashMode optHashMode = OtpHashMode.Sha1;
    private static int size = 6;
    /// <summary>
    /// A 300-second step, so each code stays the same for a five-minute window.
    /// </summary>
    private static int step = 5 * 60;

    #endregion

    /// <summary>
    /// This function returns the TOTP
    /// </summary>
    /// <param name="secretKey"></param>
    /// <returns></returns>
    public static string Get(string secretKey)
    {
        // The key bytes are the ASCII bytes of the secret string, not a Base32 decoding.
        OtpNet.Totp totp = new OtpNet.Totp(GetHexArray(secretKey), step, mode: optHashMode, totpSize: size);
        return totp.ComputeTotp(DateTimeUtil.UtcNow);
    }

    /// <summary>
    /// This function converts a string to a byte array
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static byte[] GetHexArray(string input)
    {
        StringBuilder sb = new StringBuilder();
        // Characters outside ASCII become '?' before hex encoding.
        foreach (byte b in Encoding.ASCII.GetBytes(input))
        {
            sb.Append(b.ToString("X2"));
        }

        // Hex-encoding and then parsing each pair back returns the original ASCII bytes, one byte
        // per character.
        input = sb.ToString();
        byte[] result = new byte[input.Length / 2];
        for (var i = 0; i < result.Length; i++)
        {
            string byteValue = input.Substring(i * 2, 2);
            result[i] = byte.Parse(byteValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        return result;
    }
}

using System;
using System.Linq;

namespace _torveRen.Common.Utilities;

/// <summary>
/// This class holds the routine to create a Token
/// </summary>
public class Token
{
    /// <summary>
    /// This function creates a token with the current Date Time
    /// </summary>
    /// <returns></returns>
    public static string WithTimeStamp()
    {
        // The token is 8 bytes of DateTime binary followed by 16 GUID bytes, 24 bytes in all,
        // giving 32 Base64 characters.
        byte[] time = BitConverter.GetBytes(DateTimeUtil.UtcNow.ToBinary());
        byte[] key = Guid.NewGuid().ToByteArray();

        return System.Convert.ToBase64String(time.Concat(key).ToArray());
    }

    /// <summary>
    /// This function creates a token with an UTC Date Time that has
    /// an expiration date
    /// </summary>
    /// <param name="expirationTime"></param>
    /// <returns></returns>
    public static string WithExpirationTime(double expirationTime)
    {
        // The stored time is the moment of expiry, not the moment of creation. A negative value
        // gives a time in the past.
        byte[] time = BitConverter.GetBytes(DateTimeUtil.UtcNow.AddMinutes(expirationTime).ToBinary());
        byte[] key = Guid.NewGuid().ToByteArray();
        return System.Convert.ToBase64String(time.Concat(key).ToArray());
    }

    /// <summary>
    /// This function creates a normal token with no expiration date
    /// </summary>
    /// <returns></returns>
    public static string Normal()
    {
        // Has no time prefix, so GetTimeStamp on this token reads GUID bytes as a date.
        return System.Convert.ToBase64String(Guid.NewGuid().ToByteArray());
    }
    
    /// <summary>
    /// This method returns the time of the token
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public static DateTime GetTimeStamp(string token)
    {
        // Reads only the first 8 bytes, so it works for both timestamp and expiry tokens. Input
        // that is not valid Base64 throws FormatException.
        return DateTime.FromBinary(BitConverter.ToInt64(System.Convert.FromBase64String(token), 0));
    }
}

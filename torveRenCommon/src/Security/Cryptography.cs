/*
 * Encrypts and decrypts strings with DES, using a key read from configuration and a fixed IV.
 * Ciphertext becomes Base64 with three characters swapped. Strings are also hashed with MD5 into
 * Base64 for equality checks. Decrypt undoes Encrypt's steps in reverse order, so both must see
 * the same configured key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using _torveRen.Common.Configuration;

namespace _torveRen.Common.Security;

public static class Cryptography
{
    /// <summary>
    /// The 8-byte IV matches the DES block size and must stay identical for Encrypt and Decrypt, or
    /// existing ciphertext no longer decrypts.
    /// </summary>
    private static readonly byte[] rgbIv = { 1, 2, 3, 4, 5, 6, 7, 8 };
    /// <summary>
    /// The key is re-read on every access, and its UTF-8 bytes must be exactly 8 long for DES, else
    /// creating the transform throws.
    /// </summary>
    private static byte[] key => Encoding.UTF8.GetBytes(NorvelixCoreConfiguration.Require(NorvelixCoreConfiguration.Current.CryptographyKey, "CryptographyKey"));
    
    /// <summary>
    /// Encrypt strings
    /// </summary>
    /// <param name="text">Text</param>
    /// <returns>Encrypted text</returns>
    public static string Encrypt(string text)
    {
        var encryptByteArray = Encoding.UTF8.GetBytes(text);
        var mStream = new MemoryStream();
        ICryptoTransform encryptor = new DESCryptoServiceProvider().CreateEncryptor(key, rgbIv);
        var csEncrypt = new CryptoStream(mStream, encryptor, CryptoStreamMode.Write);

        csEncrypt.Write(encryptByteArray, 0, encryptByteArray.Length);
        // Writes the padded last block: a 5-byte input yields 8 bytes of ciphertext, and an 8-byte
        // input yields 16.
        csEncrypt.FlushFinalBlock();


        // Padding "==" becomes "--"; Decrypt can reverse this unambiguously because Base64 never
        // contains '(', ')' or '-'.
        return System.Convert.ToBase64String(mStream.ToArray())
            .Replace('+', '(')
            .Replace('/', ')')
            .Replace('=', '-');

    }

    /// <summary>
    /// Decrypt encrypted strings
    /// </summary>
    /// <param name="text">Encrypted text</param>
    /// <returns>Plain text</returns>
    public static string Decrypt(string text)
    {
        // The mapping must be undone before FromBase64String, which rejects these characters.
        text = text.Replace('(', '+');
        text = text.Replace(')', '/');
        text = text.Replace('-', '=');

        var decryptByteArray = System.Convert.FromBase64String(text);
        var ms = new MemoryStream();
        ICryptoTransform decryptor = new DESCryptoServiceProvider().CreateDecryptor(key, rgbIv);
        var csDecrypt = new CryptoStream(ms, decryptor, CryptoStreamMode.Write);

        csDecrypt.Write(decryptByteArray, 0, decryptByteArray.Length);
        // This step removes the padding and can throw CryptographicException when the padding is
        // invalid, e.g. under a different key.
        csDecrypt.FlushFinalBlock();

        return Encoding.UTF8.GetString(ms.ToArray());
    }
    
    /// <summary>
    /// Create string hash
    /// </summary>
    /// <param name="text">Text</param>
    /// <returns>Base64 hash</returns>
    public static string GetHash(string text)
    {
        MD5CryptoServiceProvider md5CryptoServiceProvider = new MD5CryptoServiceProvider();

         // An MD5 digest is 16 bytes, so the result is always 24 characters ending in "==".
         return Convert.ToBase64String(md5CryptoServiceProvider.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text)));
    }

    /// <summary>
    /// Verify is Text match Hash
    /// </summary>
    /// <param name="text">Text</param>
    /// <param name="hash">Base64 Hash</param>
    /// <returns></returns>
    public static bool IsHashCorrect(string text, string hash)
    {
        // The stored hash must be plain Base64 as GetHash produces it, without Encrypt's character
        // swaps.
        return hash == GetHash(text);
    }
}

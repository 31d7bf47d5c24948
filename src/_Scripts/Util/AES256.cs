/*
 * Encrypts and decrypts UTF-8 text with AES-256 in CBC mode with PKCS7 padding, and carries the
 * ciphertext as Base64 strings. The key and IV are hashed from fixed strings once, at type load.
 * Every call therefore uses the same pair, and equal plaintexts give equal ciphertexts.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class AES256
{
    static readonly byte[] _key = SHA256.HashData(Encoding.UTF8.GetBytes("ZombieShooter.AES256.Key"));
    static readonly byte[] _iv = MD5.HashData(Encoding.UTF8.GetBytes("ZombieShooter.AES256.IV"));
    const string _salt = "zS#2017!salt";

    public static string Salt()
    {
        return _salt;
    }

    static Aes Create()
    {
        Aes aes = Aes.Create();
        aes.KeySize = 256;
        aes.Key = _key;
        aes.IV = _iv;
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        return aes;
    }

    public static byte[] EncryptStringToByte(string plain)
    {
        using (Aes aes = Create())
        {
            byte[] data = Encoding.UTF8.GetBytes(plain);
            return aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
        }
    }

    public static byte[] Decrypt(byte[] encrypted)
    {
        using (Aes aes = Create())
        {
            return aes.CreateDecryptor().TransformFinalBlock(encrypted, 0, encrypted.Length);
        }
    }

    public static string Encrypt(string plain)
    {
        return Convert.ToBase64String(EncryptStringToByte(plain));
    }

    public static string Decrypt(string encrypted)
    {
        try
        {
            return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(encrypted)));
        }
        catch (FormatException)
        {
            // Invalid Base64 input yields an empty string rather than an exception.
            return string.Empty;
        }
        catch (CryptographicException)
        {
            // A wrong key or bad padding also yields an empty string, so callers cannot tell a
            // failure from an encrypted empty string.
            return string.Empty;
        }
    }
}

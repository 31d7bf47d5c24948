/*
 * Decrypts a byte array with AES-256 in CBC mode with PKCS7 padding, using the static key and IV,
 * and loads the decrypted bytes as an assembly into the running application.
 */
using System.Security.Cryptography;
using System.Reflection;
using UnityEngine;

public class SecurityDLLLoader {
    static byte[] _key = GHelper.HexStringToByteArray("YOUR_AES256_KEY_HEX");
    static byte[] _iv = GHelper.HexStringToByteArray("YOUR_AES_IV_HEX");

    public static Assembly LoadSecurityDLL(byte[] bytes) {
        using (RijndaelManaged rDel = new RijndaelManaged()) {
            rDel.KeySize = 256;
            rDel.BlockSize = 128;
            rDel.Key = _key;
            rDel.IV = _iv;
            rDel.Mode = CipherMode.CBC;
            rDel.Padding = PaddingMode.PKCS7;

            using (ICryptoTransform cTransform = rDel.CreateDecryptor()) {
                // The whole buffer is decrypted in one call; input that does not end in valid
                // padding throws CryptographicException before anything loads.
                byte[] decoded = cTransform.TransformFinalBlock(bytes, 0, bytes.Length);
                return Assembly.Load(decoded);
            }
        }
    }
}

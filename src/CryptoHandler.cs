/*
 * Singleton that encrypts and decrypts strings with TripleDES, keyed by the MD5 hash of a key
 * string. Both methods derive the same key, mode and padding, so each one undoes the other.
 * Ciphertext is carried as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class CryptoHandler : MonoBehaviour
{
    public static CryptoHandler Instance { get; private set; }
    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(this);
    }


    private string key = "YOUR_ENCRYPTION_KEY";

    public string Encrypt(string text)
    {
        using (MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider())
        using (TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider())
        {
            // MD5 yields 16 bytes, which is a valid two-key TripleDES key length.
            tdes.Key = hashMD5.ComputeHash(Encoding.UTF8.GetBytes(key));
            tdes.Mode = CipherMode.ECB;
            // PKCS7 pads the UTF-8 bytes to the 8-byte block size, so 5 bytes become one block and
            // exactly 8 bytes become two.
            tdes.Padding = PaddingMode.PKCS7;

            using (var transform = tdes.CreateEncryptor())
            {
                byte[] inBuffer = Encoding.UTF8.GetBytes(text);
                byte[] outBuffer = transform.TransformFinalBlock(inBuffer, 0, inBuffer.Length);
                return Convert.ToBase64String(outBuffer, 0, outBuffer.Length);
            }
        }
    }

    public string Decrypt(string cipher)
    {
        using (MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider())
        using (TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider())
        {
            tdes.Key = hashMD5.ComputeHash(Encoding.UTF8.GetBytes(key));
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            using (var transform = tdes.CreateDecryptor())
            {
                byte[] inBuffer = null;
                try
                {
                    inBuffer = Convert.FromBase64String(cipher);
                }
                catch
                {
                    // Malformed Base64 returns null instead of throwing. Well-formed input of the
                    // wrong length, or with bad padding, still throws from TransformFinalBlock.
                    return null;
                }
                byte[] outBuffer = transform.TransformFinalBlock(inBuffer, 0, inBuffer.Length);
                return Encoding.UTF8.GetString(outBuffer);
            }
        }
    }
}

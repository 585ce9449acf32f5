/*
 * Serializes through JsonWrapper and writes the text to a path built from the persistent data
 * path, an optional subfolder and the file name. An encrypted save is AES-CBC with a fresh IV
 * placed before the cipher text, and the whole is turned into base64. Loading tries decryption
 * first and falls back to the raw text, so both kinds of file load through the same call with no
 * flag. Save, load and delete catch their exceptions and report the outcome as a bool.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Saves and loads JSON files under the persistent data path, plain or AES-encrypted (base64 text).
/// Failures are logged when asked to, never thrown.
/// </summary>
public static class StorageManager
{
    /// <summary>
    /// The same 32 bytes serve Encrypt and TryDecrypt as a 256-bit AES key. A file encrypted under
    /// another key fails decryption and is then parsed as if it were plain text.
    /// </summary>
    private static readonly byte[] Key = {
        0x75, 0x0C, 0xB5, 0xE5, 0x06, 0xBA, 0x49, 0x84, 0x0F, 0xA0, 0x4E, 0x3E, 0xDF, 0x27, 0xA9, 0x45,
        0x53, 0xEB, 0x08, 0xE6, 0x63, 0x32, 0xF7, 0x7A, 0xA1, 0x0B, 0xEC, 0x87, 0x28, 0x7C, 0xF3, 0x29 };

    private static string GetPath(string fileName, string folder = null)
    {
        string Dir = Application.persistentDataPath;
        // With no folder, the file sits directly in the persistent data path.
        if (null != folder)
        {
            Dir = Path.Combine(Dir, folder);
        }
        return Path.Combine(Dir, fileName);
    }

    public static bool SaveJson(string fileName, object data, string folder = null, bool encrypt = false, bool logErrors = true)
    {
        try
        {
            string Text = JsonWrapper.Serialize(data);
            if (encrypt)
            {
                Text = Encrypt(Text);
            }
            string FilePath = GetPath(fileName, folder);
            // Creates the subfolder when it is missing; a folder that already exists is left as it
            // is.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, Text);
            return true;
        }
        catch (Exception e)
        {
            // Serialization, encryption and file errors all end here and give false.
            if (logErrors)
            {
                Debug.LogError("Failed to save " + fileName + ": " + e.Message);
            }
            return false;
        }
    }

    public static bool Exists(string fileName, string folder = null, bool logErrors = true)
    {
        return File.Exists(GetPath(fileName, folder));
    }

    public static bool TryLoadJson<T>(string fileName, out T data, string folder = null, bool logErrors = true)
    {
        // data stays default(T) on every false return; a missing file returns false without
        // logging.
        data = default(T);
        try
        {
            string FilePath = GetPath(fileName, folder);
            if (!File.Exists(FilePath))
            {
                return false;
            }
            string Text = File.ReadAllText(FilePath).Trim();
            string Json;
            // Plain JSON objects and arrays start with a brace or bracket, which is not a base64
            // character, so decoding fails and the text is parsed as written.
            if (!TryDecrypt(Text, out Json))
            {
                Json = Text;
            }
            // A parse error throws into the catch below, which returns false.
            data = JsonWrapper.Deserialize<T>(Json);
            return true;
        }
        catch (Exception e)
        {
            if (logErrors)
            {
                Debug.LogError("Failed to load " + fileName + ": " + e.Message);
            }
            return false;
        }
    }

    public static bool Delete(string fileName, string folder = null, bool logErrors = true)
    {
        try
        {
            // File.Delete does not throw for an absent file in an existing folder, so that case
            // also returns true.
            File.Delete(GetPath(fileName, folder));
            return true;
        }
        catch (Exception e)
        {
            if (logErrors)
            {
                Debug.LogError("Failed to delete " + fileName + ": " + e.Message);
            }
            return false;
        }
    }

    // The IV goes first, then the cipher text, all as base64
    private static string Encrypt(string text)
    {
        using (Aes Cipher = Aes.Create())
        {
            Cipher.Key = Key;
            // A random IV for each save makes two saves of the same text differ. The IV need not
            // be secret, so it is stored in front.
            Cipher.GenerateIV();
            // EncryptCbc pads with PKCS7 by default, so the cipher text is a whole number of
            // 16-byte blocks, one block at least.
            byte[] Encrypted = Cipher.EncryptCbc(Encoding.UTF8.GetBytes(text), Cipher.IV);
            // Example: 20 bytes of JSON give a 16-byte IV plus 32 cipher bytes, 48 in all, which
            // is 64 base64 characters.
            byte[] Result = new byte[Cipher.IV.Length + Encrypted.Length];
            Buffer.BlockCopy(Cipher.IV, 0, Result, 0, Cipher.IV.Length);
            Buffer.BlockCopy(Encrypted, 0, Result, Cipher.IV.Length, Encrypted.Length);
            return Convert.ToBase64String(Result);
        }
    }

    // False when the text is not base64 of what Encrypt writes, as plain JSON is not
    private static bool TryDecrypt(string text, out string result)
    {
        result = null;
        byte[] Bytes;
        try
        {
            Bytes = Convert.FromBase64String(text);
        }
        catch (FormatException)
        {
            return false;
        }
        // Requires the IV plus at least one block, in whole blocks, which is the shape Encrypt
        // produces. Text that decodes to, say, 20 bytes is rejected here.
        if (Bytes.Length < 32 || Bytes.Length % 16 != 0)
        {
            return false;
        }
        using (Aes Cipher = Aes.Create())
        {
            Cipher.Key = Key;
            byte[] IV = new byte[16];
            Buffer.BlockCopy(Bytes, 0, IV, 0, 16);
            try
            {
                // Skips the first 16 bytes, which hold the IV. A wrong key or damaged data usually
                // fails the padding check and throws CryptographicException.
                result = Encoding.UTF8.GetString(Cipher.DecryptCbc(new ReadOnlySpan<byte>(Bytes, 16, Bytes.Length - 16), IV));
            }
            catch (CryptographicException)
            {
                // The caller then parses the original text as JSON.
                return false;
            }
        }
        return true;
    }
}

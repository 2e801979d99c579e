/*
 * Encoding of the game's own save files and of their file and folder names: AES with a fixed key,
 * written as Base64. The same text always gives the same result, so a name encrypted again finds
 * the same file, and Decrypt(Encrypt(text)) gives the text back.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class DataEncryptor
{
    private static readonly byte[] Key = { 0x3A, 0x91, 0x5C, 0xE2, 0x47, 0x0B, 0xD8, 0x66, 0x1F, 0xA4, 0x72, 0xC9, 0x2E, 0x85, 0x13, 0xBD };
    private static readonly byte[] IV = { 0x6D, 0x02, 0xF7, 0x38, 0xAB, 0x54, 0x1E, 0xC0, 0x99, 0x4B, 0xE5, 0x27, 0x70, 0x8C, 0x3F, 0xD1 };

    private static Aes CreateAes()
    {
        Aes aes = Aes.Create();
        aes.Key = Key;
        aes.IV = IV;
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        return aes;
    }

    // Encrypts text into Base64 (which may hold '/', '+' and '=').
    public static string Encrypt(string plainText)
    {
        using (Aes aes = CreateAes())
        using (ICryptoTransform encryptor = aes.CreateEncryptor())
        {
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
        }
    }

    // Turns the output of Encrypt back into the text.
    public static string Decrypt(string encryptedText)
    {
        using (Aes aes = CreateAes())
        using (ICryptoTransform decryptor = aes.CreateDecryptor())
        {
            byte[] cipher = Convert.FromBase64String(encryptedText);
            return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
        }
    }

    // Encrypted file or folder name: '/' would act as a path separator, so it becomes '#'
    // the way the callers name their encrypted files.
    public static string GetEncryptedString(string name)
    {
        return Encrypt(name).Replace('/', '#');
    }
}

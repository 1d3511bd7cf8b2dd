/*
 * Encrypts and decrypts strings so that one Base64 value carries both the random IV and the cipher
 * text. Decrypt splits off the same first 16 bytes that Encrypt wrote, so only Encrypt output made
 * with the same key text decrypts. Each call reads the key text again through Key, and
 * AES256_Decrypt is the same operation under another name.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    /// <summary>
    /// AES-256 (CBC, random IV before the cipher text, Base64) with the key derived (SHA-256) from the EncryptionKey
    /// setting of Lorvavex.sys. Empty text stays empty.
    /// </summary>
    public static class CLS_Encryption
    {
        /// <summary>
        /// Prefers the loaded GLOBAL.CONFIG and falls back to reading a fresh CLS_Config99. SHA-256
        /// always yields 32 bytes, so key text of any length gives a 256-bit AES key.
        /// </summary>
        static byte[] Key()
        {
            string key = GLOBAL.CONFIG?.EncryptionKey;
            if (string.IsNullOrEmpty(key)) { var config = new CLS_Config99(); config.Read(); key = config.EncryptionKey; }
            if (string.IsNullOrEmpty(key)) throw new InvalidOperationException("No hay EncryptionKey en Lorvavex.sys.");
            using (var sha = SHA256.Create()) return sha.ComputeHash(Encoding.UTF8.GetBytes(key));
        }

        public static string Encrypt(string text)
        {
            // Null and "" come back unchanged in both directions, so an empty field survives a
            // round trip without needing a key.
            if (string.IsNullOrEmpty(text)) return text;
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                using (var ms = new MemoryStream())
                {
                    // The IV is written first and unencrypted so Decrypt can read it back. With
                    // 16-byte blocks and default padding, 5 bytes of text give 16 bytes of IV plus
                    // 16 of cipher text, which is 32 bytes or 44 Base64 characters.
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    // Disposing the CryptoStream writes the final padded block, which is why
                    // ms.ToArray is read only after this using ends.
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write)) cs.Write(plain, 0, plain.Length);
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public static string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            byte[] data = Convert.FromBase64String(text);
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                // The first 16 bytes are the IV that Encrypt wrote. Data shorter than that makes
                // Array.Copy throw, and text that is not Base64 has already thrown FormatException
                // above.
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                aes.IV = iv;
                using (var dec = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 16, data.Length - 16));
            }
        }

        public static string AES256_Decrypt(string text) => Decrypt(text);
    }
}

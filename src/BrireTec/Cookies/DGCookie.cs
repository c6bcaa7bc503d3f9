using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BrireTec.Cookies
{
    /// <summary>
    /// Saves a string to a file and reads it back exactly. The two flags say how the file is
    /// encoded, and a load must pass the same flags and key as the save:
    /// encrypt - AES-GCM with a 256-bit key made from the SHA-256 of key; the file holds a fresh
    ///           12-byte nonce, the 16-byte tag, then the ciphertext of the UTF-8 text;
    /// base64  - the bytes are stored as Base64 text instead of raw.
    /// With neither flag the file is the plain UTF-8 text.
    /// </summary>
    public static class DGCookie
    {
        private const int NONCE_SIZE = 12;
        private const int TAG_SIZE = 16;

        public static void SaveCookieToFile(string path, string data, bool encrypt, bool base64, string key)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(data ?? string.Empty);
            if (encrypt)
            {
                bytes = Encrypt(bytes, key);
            }
            if (base64)
            {
                File.WriteAllText(path, Convert.ToBase64String(bytes));
            }
            else
            {
                File.WriteAllBytes(path, bytes);
            }
        }

        /// <summary>
        /// Returns the saved string, or null when the file can't be decoded: not Base64, too
        /// short, written with another key, or changed since it was saved. A missing or unreadable
        /// file throws, as File does.
        /// </summary>
        public static string LoadCookieFromFile(string path, bool encrypt, bool base64, string key)
        {
            byte[] bytes;
            if (base64)
            {
                try
                {
                    bytes = Convert.FromBase64String(File.ReadAllText(path).Trim());
                }
                catch (FormatException)
                {
                    return null;
                }
            }
            else
            {
                bytes = File.ReadAllBytes(path);
            }
            if (encrypt)
            {
                bytes = Decrypt(bytes, key);
                if (bytes == null)
                {
                    return null;
                }
            }
            return Encoding.UTF8.GetString(bytes);
        }

        private static byte[] Encrypt(byte[] plain, string key)
        {
            byte[] result = new byte[NONCE_SIZE + TAG_SIZE + plain.Length];
            Span<byte> nonce = result.AsSpan(0, NONCE_SIZE);
            RandomNumberGenerator.Fill(nonce);
            using (AesGcm aes = new AesGcm(DeriveKey(key), TAG_SIZE))
            {
                aes.Encrypt(nonce, plain, result.AsSpan(NONCE_SIZE + TAG_SIZE), result.AsSpan(NONCE_SIZE, TAG_SIZE));
            }
            return result;
        }

        // Null when the bytes are too short or fail the tag check.
        private static byte[] Decrypt(byte[] data, string key)
        {
            if (data.Length < NONCE_SIZE + TAG_SIZE)
            {
                return null;
            }
            byte[] plain = new byte[data.Length - NONCE_SIZE - TAG_SIZE];
            try
            {
                using (AesGcm aes = new AesGcm(DeriveKey(key), TAG_SIZE))
                {
                    aes.Decrypt(data.AsSpan(0, NONCE_SIZE), data.AsSpan(NONCE_SIZE + TAG_SIZE), data.AsSpan(NONCE_SIZE, TAG_SIZE), plain);
                }
            }
            catch (CryptographicException)
            {
                return null;
            }
            return plain;
        }

        private static byte[] DeriveKey(string key)
        {
            return SHA256.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty));
        }
    }
}

using System;
using System.Security.Cryptography;
using System.Text;
using TradeClient.Utils;

namespace PELVONORCipher
{
    /// <summary>
    /// The password cipher of the servers: AES-128 in independent 16-byte blocks (ECB) under EncryptUtils.AesKey,
    /// the text in the system code page (Encoding.Default), zero-padded to whole blocks. EncryptWithString is
    /// EncryptUtils' own block routine; the other members run the same cipher through the framework's Aes, and
    /// decrypted text keeps the padding zeros (callers trim them).
    /// </summary>
    public static class INBAES
    {
        public static byte[] EncryptWithString(string plainText)
        {
            return EncryptUtils.EncryptWithString(plainText);
        }

        /// <summary>
        /// An empty or null text gives "" (no block).
        /// </summary>
        public static string EncryptToBase64String(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return "";
            }
            byte[] data = Encoding.Default.GetBytes(plainText);
            Array.Resize(ref data, (data.Length + 15) / 16 * 16);
            return Convert.ToBase64String(Transform(data, true));
        }

        public static string DecryptWithBase64String(string base64)
        {
            return Encoding.Default.GetString(DecryptWithByteArray(Convert.FromBase64String(base64)));
        }

        public static byte[] DecryptWithByteArray(byte[] data)
        {
            return Transform(data, false);
        }

        private static byte[] Transform(byte[] data, bool encrypt)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                aes.Key = EncryptUtils.AesKey;
                using (ICryptoTransform transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
                {
                    return transform.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }
    }
}

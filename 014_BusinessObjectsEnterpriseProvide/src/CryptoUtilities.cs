/*
 * Encrypts and decrypts strings with Triple DES using the static KEY and IV. Encryption turns the
 * text into UTF-8 bytes, encrypts them and returns the ciphertext as Base64 text, and decryption
 * reverses each of these steps. DecryptTripleDES therefore expects input produced by
 * EncryptTripleDES with the same key material.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace BusinessObjects.Enterprise.Providers
{
    internal class CryptoUtilities
    {
        #region Member Data

        // Placeholder key material; replace with deployment-specific values.
        private static byte[] KEY = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E,
                                        0x0F, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 };

        /// <summary>
        /// Both methods share KEY and IV, so changing either one makes values encrypted earlier,
        /// such as cookie names and values, impossible to decrypt.
        /// </summary>
        private static byte[] IV = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D,
                                        0x0E, 0x0F, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17 };



        #endregion

        // Constructor. Protect this guy...

        private CryptoUtilities()
        {
        }

        // Public methods

        internal static string EncryptTripleDES(string value)
        {
            // Null and empty strings come back unchanged instead of being encrypted, so null stays
            // null and an empty string stays empty.
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            MemoryStream stream = new MemoryStream();

            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            CryptoStream crStream = new CryptoStream(stream, des.CreateEncryptor(KEY, IV), CryptoStreamMode.Write);

            // Need to base-64 encode the inbound BSTR so we don't have embedded nulls in the string.
            byte[] bytesValue = System.Text.Encoding.UTF8.GetBytes(value);

            crStream.Write(bytesValue, 0, bytesValue.Length);
            // FlushFinalBlock pads and writes the last block, and reading the stream before it
            // would lose that block. With PKCS7 padding, 5 UTF-8 bytes become one 8-byte block and
            // 8 bytes become two, because at least one padding byte is always added.
            crStream.FlushFinalBlock();
            stream.Flush();

            // Base64 carries ciphertext bytes of any value as text, and every 3 bytes become 4
            // characters, so 8 bytes give 12 characters.
            string retString = Convert.ToBase64String(stream.ToArray());

            crStream.Close();
            stream.Close();

            return retString;
        }

        internal static string DecryptTripleDES(string value)
        {
            // This mirrors the encrypt side, so empty or null values round-trip without touching
            // the cipher.
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            MemoryStream stream = new MemoryStream();

            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            CryptoStream crStream = new CryptoStream(stream, des.CreateDecryptor(KEY, IV), CryptoStreamMode.Write);

            // Input that is not valid Base64 throws FormatException here, before any decryption.
            byte[] encryptedBytes = Convert.FromBase64String(value);

            crStream.Write(encryptedBytes, 0, encryptedBytes.Length);
            // FlushFinalBlock removes the padding and throws CryptographicException when the data
            // is not a whole number of blocks or the padding does not check out.
            crStream.FlushFinalBlock();
            stream.Flush();

            string retString = System.Text.Encoding.UTF8.GetString(stream.ToArray());

            crStream.Close();
            stream.Close();

            return retString;
        }
    }
}

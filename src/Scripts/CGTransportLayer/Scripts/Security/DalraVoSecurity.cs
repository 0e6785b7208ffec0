/*
 * Two static methods form a round trip: DecryptStringAES reads back what EncryptStringAES wrote,
 * given the same secret, and both get the key from the secret through DeriveKey. No state is kept
 * between calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DalraVo.Security
{
    /// <summary>
    /// AES encryption of the strings the TransportLayer saves or sends (purchases, remote settings, server payloads).
    /// AES-256-CBC with PKCS7 padding; the key is the SHA-256 hash of the secret; a random IV is put before the
    /// cipher text and the whole is returned as Base64.
    /// </summary>
    public static class DalraVoSecurity
    {
        /// <summary>
        /// The AES block size in bytes, which is also the IV length; DecryptStringAES reads this
        /// many leading bytes as the IV.
        /// </summary>
        const int IVSize = 16;

        public static string EncryptStringAES(string plainText, string sharedSecret)
        {
            // Only null is refused; an empty string encrypts to the IV plus one full padding
            // block, 32 bytes before Base64.
            if (plainText == null)
                throw new ArgumentNullException("plainText");
            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException("sharedSecret");

            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(sharedSecret);
                // A fresh IV on each call, so the same text and secret give a different result
                // each time.
                aes.GenerateIV();

                using (MemoryStream output = new MemoryStream())
                {
                    // Written before the cipher stream opens, so the IV sits ahead of the cipher
                    // text, unencrypted.
                    output.Write(aes.IV, 0, aes.IV.Length);

                    using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    using (CryptoStream cryptoStream = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
                    {
                        byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                        cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                    }

                    // Read only after the CryptoStream is disposed, which writes the final padded
                    // block; ToArray still works though that disposal also closes output.
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public static string DecryptStringAES(string cipherText, string sharedSecret)
        {
            // Unlike encryption, an empty string is refused here, since valid output is never
            // empty.
            if (string.IsNullOrEmpty(cipherText))
                throw new ArgumentNullException("cipherText");
            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException("sharedSecret");

            // Text that is not Base64 throws a FormatException here.
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            // Nothing is left to decrypt when the data holds only the IV; the 32 bytes from an
            // empty plain text pass this check.
            if (cipherBytes.Length <= IVSize)
                throw new CryptographicException("DalraVoSecurity - cipher text is too short");

            byte[] iv = new byte[IVSize];
            Array.Copy(cipherBytes, iv, IVSize);

            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(sharedSecret);
                aes.IV = iv;

                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    // Skips the IV and decrypts the rest in one call; a wrong secret or altered
                    // data usually ends here in a CryptographicException from the padding check.
                    byte[] plainBytes = decryptor.TransformFinalBlock(cipherBytes, IVSize, cipherBytes.Length - IVSize);
                    return Encoding.UTF8.GetString(plainBytes);
                }
            }
        }

        /// <summary>
        /// SHA-256 always gives 32 bytes, so a secret of any length yields an AES-256 key.
        /// </summary>
        static byte[] DeriveKey(string sharedSecret)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(Encoding.UTF8.GetBytes(sharedSecret));
            }
        }
    }
}

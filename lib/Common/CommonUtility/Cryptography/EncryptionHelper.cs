using System;
using System.Security.Cryptography;
using System.Text;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Cryptography
{
    /// <summary>
    /// Password hashing for the controller, and the key derived from the project's encryption
    /// password while a protected project is open.
    /// </summary>
    public static class EncryptionHelper
    {
        private const string Salt = "JaldeMex.Automation.Password";

        /// <summary>
        /// Gets the key of the open protected project (SHA-256 of its encryption password), or null.
        /// </summary>
        public static byte[] Key { get; private set; }

        /// <summary>
        /// Gets the lower-case hexadecimal SHA-256 hash of the salted password.
        /// </summary>
        /// <param name="password">The password.</param>
        public static string EncryptSha256Salted(string password)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Salt + (password ?? string.Empty)));
                var builder = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Sets the key from the project's encryption password.
        /// </summary>
        /// <param name="password">The encryption password.</param>
        public static void SetKey(string password)
        {
            using (var sha = SHA256.Create())
            {
                Key = sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty));
            }
        }

        /// <summary>
        /// Encrypts data with the key of the open protected project (AES-256, CBC); the random
        /// initialization vector leads the result.
        /// </summary>
        /// <param name="data">The clear data.</param>
        public static byte[] Encrypt(byte[] data)
        {
            using (var aes = CreateAes())
            {
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                    var result = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                    return result;
                }
            }
        }

        /// <summary>
        /// Decrypts data that <see cref="Encrypt"/> gave, with the key of the open protected project.
        /// </summary>
        /// <param name="data">The encrypted data.</param>
        /// <exception cref="CryptographicException">The key is not the one the data was encrypted with.</exception>
        public static byte[] Decrypt(byte[] data)
        {
            using (var aes = CreateAes())
            {
                int ivLength = aes.BlockSize / 8;
                if (data == null || data.Length < ivLength)
                {
                    throw new CryptographicException("The encrypted data is too short.");
                }
                var iv = new byte[ivLength];
                Buffer.BlockCopy(data, 0, iv, 0, ivLength);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, ivLength, data.Length - ivLength);
                }
            }
        }

        private static Aes CreateAes()
        {
            if (Key == null)
            {
                throw new InvalidOperationException("No encryption key is set.");
            }
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Key;
            return aes;
        }

        /// <summary>
        /// Forgets the key.
        /// </summary>
        public static void ResetKey()
        {
            if (Key != null)
            {
                Array.Clear(Key, 0, Key.Length);
            }
            Key = null;
        }
    }
}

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
            /// <summary>
        /// Encrypts <paramref name="data"/> with the key (AES-256, a random IV first, then the SHA-256 of the data
        /// inside the cipher text so that a wrong key is detected).
        /// </summary>
        /// <exception cref="CryptographicException">No key is set.</exception>
        public static byte[] Encrypt(byte[] data)
        {
            if (Key == null)
            {
                throw new CryptographicException("No encryption key is set.");
            }
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                byte[] hash = sha.ComputeHash(data);
                byte[] plain = new byte[hash.Length + data.Length];
                Buffer.BlockCopy(hash, 0, plain, 0, hash.Length);
                Buffer.BlockCopy(data, 0, plain, hash.Length, data.Length);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    byte[] result = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                    return result;
                }
            }
        }

        /// <summary>
        /// Decrypts what <see cref="Encrypt"/> produced.
        /// </summary>
        /// <exception cref="CryptographicException">No key is set, or the key is not the one the data was encrypted with.</exception>
        public static byte[] Decrypt(byte[] data)
        {
            if (Key == null)
            {
                throw new CryptographicException("No encryption key is set.");
            }
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            {
                int ivLength = aes.BlockSize / 8;
                if (data == null || data.Length <= ivLength)
                {
                    throw new CryptographicException("The encrypted data is too short.");
                }
                byte[] iv = new byte[ivLength];
                Buffer.BlockCopy(data, 0, iv, 0, ivLength);
                aes.Key = Key;
                aes.IV = iv;
                byte[] plain;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    plain = decryptor.TransformFinalBlock(data, ivLength, data.Length - ivLength);
                }
                int hashLength = sha.HashSize / 8;
                if (plain.Length < hashLength)
                {
                    throw new CryptographicException("The key does not match the encrypted data.");
                }
                byte[] result = new byte[plain.Length - hashLength];
                Buffer.BlockCopy(plain, hashLength, result, 0, result.Length);
                byte[] hash = sha.ComputeHash(result);
                for (int i = 0; i < hashLength; i++)
                {
                    if (hash[i] != plain[i])
                    {
                        throw new CryptographicException("The key does not match the encrypted data.");
                    }
                }
                return result;
            }
        }
    }
}

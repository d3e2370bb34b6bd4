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
    }
}

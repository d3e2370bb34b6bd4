using System;
using System.Linq;
using System.Text;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Stored form of the passwords a project keeps ("s-strings"): the password is never kept, nor
    /// shown in a password box, as typed. <see cref="Initialize"/> gives the stored form of a typed
    /// password, <see cref="Decode"/> the typed password of a stored form, <see cref="Display"/> and
    /// <see cref="Reverse"/> the two stand-in texts put in a password box and its confirmation box
    /// while the user has not typed a new password.
    /// </summary>
    public static class SStringHelper
    {
        /// <summary>
        /// Gets the stored form of a typed password; null or empty stays empty.
        /// </summary>
        /// <param name="value">The typed password.</param>
        public static string Initialize(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// Gets the typed password of a stored form; null or empty gives an empty string.
        /// </summary>
        /// <param name="value">The stored form.</param>
        public static string Decode(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }

        /// <summary>
        /// Gets the typed password of a stored form kept in a secure string.
        /// </summary>
        /// <param name="value">The stored form.</param>
        public static string Decode(System.Security.SecureString value)
        {
            return Decode(ToUnsecureString(value));
        }

        /// <summary>
        /// Puts a stored form into a read-only secure string, as the protection settings keep it.
        /// </summary>
        /// <param name="value">The stored form.</param>
        public static System.Security.SecureString ToSecureString(this string value)
        {
            System.Security.SecureString secure = new System.Security.SecureString();
            foreach (char c in value ?? string.Empty)
            {
                secure.AppendChar(c);
            }

            secure.MakeReadOnly();
            return secure;
        }

        /// <summary>
        /// Gets the text kept in a secure string; null gives an empty string.
        /// </summary>
        /// <param name="value">The secure string.</param>
        public static string ToUnsecureString(System.Security.SecureString value)
        {
            if (value == null || value.Length == 0)
            {
                return string.Empty;
            }

            System.IntPtr pointer = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return System.Runtime.InteropServices.Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        /// <summary>
        /// Gets a value indicating whether a stored form holds a password.
        /// </summary>
        /// <param name="value">The stored form.</param>
        public static bool IsSet(string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Gets a value indicating whether a typed password is the one of a stored form.
        /// </summary>
        /// <param name="value">The stored form.</param>
        /// <param name="password">The typed password.</param>
        /// <param name="checkCase">True to compare the case of the letters too.</param>
        public static bool IsSame(string value, string password, bool checkCase)
        {
            return string.Equals(Decode(value), password ?? string.Empty,
                checkCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the stand-in text shown in a password box for a stored password.
        /// </summary>
        /// <param name="value">The stored form.</param>
        public static string Display(string value)
        {
            return value ?? string.Empty;
        }

        /// <summary>
        /// Gets the stand-in text shown in the confirmation box for a stored password; it differs from
        /// <see cref="Display"/>, so that only a box the user typed in holds a typed password.
        /// </summary>
        /// <param name="value">The stored form.</param>
        public static string Reverse(string value)
        {
            return new string(Display(value).Reverse().ToArray());
        }
    }
}

using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Helpers on the passwords a project keeps as <see cref="SecureString"/> ("s-strings"):
    /// <see cref="Initialize"/> gives the secure string of a typed password, <see cref="Decode"/> the
    /// typed password of a secure string, <see cref="Display"/> and <see cref="Reverse"/> the two
    /// stand-in texts put in a password box and its confirmation box while the user has not typed a
    /// new password (so the password itself is never put in a box).
    /// </summary>
    public static class SStringHelper
    {
        /// <summary>
        /// Gets the read-only secure string holding a typed password; null gives an empty one.
        /// </summary>
        /// <param name="value">The typed password.</param>
        public static SecureString Initialize(this string value)
        {
            var secureString = new SecureString();
            foreach (char c in value ?? string.Empty)
            {
                secureString.AppendChar(c);
            }
            secureString.MakeReadOnly();
            return secureString;
        }

        /// <summary>
        /// Gets the typed password held by a secure string; null or empty gives an empty string.
        /// </summary>
        /// <param name="value">The secure string.</param>
        public static string Decode(this SecureString value)
        {
            if (value == null || value.Length == 0)
            {
                return string.Empty;
            }
            IntPtr pointer = IntPtr.Zero;
            try
            {
                pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(pointer, value.Length);
            }
            finally
            {
                if (pointer != IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(pointer);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether a secure string holds a password.
        /// </summary>
        /// <param name="value">The secure string, or null.</param>
        public static bool IsSet(this SecureString value)
        {
            return value != null && value.Length > 0;
        }

        /// <summary>
        /// Gets a value indicating whether a typed password is the one a secure string holds.
        /// </summary>
        /// <param name="value">The secure string.</param>
        /// <param name="password">The typed password.</param>
        /// <param name="checkCase">True to compare the case of the letters too.</param>
        public static bool IsSame(this SecureString value, string password, bool checkCase)
        {
            return string.Equals(Decode(value), password ?? string.Empty,
                checkCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the stand-in text shown in a password box for a stored password (an encoding of it,
        /// not the password); empty when no password is stored.
        /// </summary>
        /// <param name="value">The secure string, or null.</param>
        public static string Display(this SecureString value)
        {
            return IsSet(value) ? Convert.ToBase64String(Encoding.UTF8.GetBytes(Decode(value))) : string.Empty;
        }

        /// <summary>
        /// Gets the stand-in text shown in the confirmation box for a stored password; it differs from
        /// <see cref="Display"/>, so that only a box the user typed in holds a typed password.
        /// </summary>
        /// <param name="value">The secure string, or null.</param>
        public static string Reverse(this SecureString value)
        {
            return new string(Display(value).Reverse().ToArray());
        }
    }
}

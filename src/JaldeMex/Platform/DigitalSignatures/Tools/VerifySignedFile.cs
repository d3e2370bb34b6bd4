/*
 * Wraps Windows signature checks and file fingerprinting for a single file path. GetTrustResult
 * goes through a private overload that builds the file-info and trust-data structures. That
 * overload copies those structures and the action GUID into HGlobal blocks held by
 * UnmanagedPointer wrappers, which are disposed when the using block ends, and casts the native
 * status code to TrustResults. GetX509Certificate reads the signer certificate from the file's
 * embedded signature. ComputeSha256FileHash returns a lowercase hex SHA-256 digest of the file's
 * contents. Each method takes only a path, so callers can combine them in any order.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace JaldeMex.Platform.DigitalSignatures.Tools
{
    public static class VerifySignedFile
    {
        [DllImport("Wintrust.dll", PreserveSig = true, SetLastError = false)]
        private static extern uint WinVerifyTrust(IntPtr hWnd, IntPtr pgActionID, IntPtr pWinTrustData);

        /// <summary>
        /// When skipRevokeCheck is true, revocation checking is turned off and the provider is told
        /// to use only cached URL data. Otherwise the data keeps its constructor defaults.
        /// </summary>
        private static uint WinVerifyTrust(string fileName, bool skipRevokeCheck)
        {
            Guid wintrust_action_generic_verify_v2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");
            using (WINTRUST_FILE_INFO fileInfo = new WINTRUST_FILE_INFO(fileName, Guid.Empty))
            using (UnmanagedPointer guidPointer = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid))), AllocMethod.HGlobal))
            using (UnmanagedPointer wvtDataPointer = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA))), AllocMethod.HGlobal))
            {
                WINTRUST_DATA data = new WINTRUST_DATA(fileInfo);
                if (skipRevokeCheck)
                {
                    data.fdwRevocationChecks = RevocationCheckFlags.None;
                    data.dwProvFlags |= TrustProviderFlags.CacheOnlyUrlRetrieval;
                }
                // The UnmanagedPointer wrappers convert implicitly to IntPtr, so the native call
                // receives the raw addresses they own.
                IntPtr pGuid = guidPointer;
                IntPtr pData = wvtDataPointer;
                Marshal.StructureToPtr(wintrust_action_generic_verify_v2, pGuid, true);
                Marshal.StructureToPtr(data, pData, true);
                // The GUID and the trust data must both be copied into unmanaged memory before
                // this call, and the using blocks keep that memory alive until the call returns.
                return WinVerifyTrust(IntPtr.Zero, pGuid, pData);
            }
        }

        public static TrustResults GetTrustResult(string filename)
        {
            return GetTrustResult(filename, false);
        }

        public static TrustResults GetTrustResult(string filename, bool skipRevokeCheck)
        {
            // The raw uint status is cast straight to the enum, so a code with no named member
            // still comes back as an unnamed TrustResults value.
            return (TrustResults)WinVerifyTrust(filename, skipRevokeCheck);
        }

        public static X509Certificate2 GetX509Certificate(string filename)
        {
            // CreateFromSignedFile throws when the file has no embedded signature, so callers
            // check for an unsigned file before they get here.
            X509Certificate certx509 = X509Certificate.CreateFromSignedFile(filename);
            X509Certificate2 certificate = new X509Certificate2(certx509);
            return certificate;
        }

        public static string ComputeSha256FileHash(string filename)
        {
            using (SHA256 sha256 = SHA256.Create())
            using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                byte[] hashValue = sha256.ComputeHash(fileStream);
                // Each byte becomes two lowercase hex digits, so the 32-byte digest yields a
                // 64-character string. For example, byte 0x0A becomes "0a".
                return string.Concat(hashValue.Select(l => l.ToString("x2")));
            }
        }
    }
}

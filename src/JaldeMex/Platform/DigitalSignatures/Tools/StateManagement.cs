/*
 * Declares internal enumerations with fixed integer values for signature verification settings: UI
 * context, the kind of object checked, UI level, revocation scope, state action and allocation
 * method.
 */
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace JaldeMex.Platform.DigitalSignatures.Tools
{
    internal enum UIContext
    {
        Execute = 0,
        Install = 1
    }

    /// <summary>
    /// Numbering starts at 1 here and in UiChoice, so a zero or default value matches no named
    /// member.
    /// </summary>
    internal enum UnionChoice
    {
        File = 1,
        Catalog = 2,
        Blob = 3,
        Signer = 4,
        Cert = 5
    }

    internal enum UiChoice
    {
        All = 1,
        NoUI = 2,
        NoBad = 3,
        NoGood = 4
    }

    internal enum RevocationCheckFlags
    {
        None = 0,
        WholeChain = 1,
    }

    /// <summary>
    /// Ignore is zero, so a default StateAction reads as Ignore.
    /// </summary>
    internal enum StateAction
    {
        Ignore = (int)0x00000000,
        Verify = (int)0x00000001,
        Close = (int)0x00000002,
        AutoCache = (int)0x00000003,
        AutoCacheFlush = (int)0x00000004
    }

    internal enum AllocMethod
    {
        HGlobal,
        CoTaskMem
    }
}

namespace JaldeMex.Platform.DigitalSignatures.Tools
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// The data block passed to WinVerifyTrust to verify one file (layout of the Windows structure).
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct WINTRUST_DATA
  {
    /// <summary>The size, in bytes, of this structure.</summary>
    public uint cbStruct;

    /// <summary>Data passed to the policy provider (unused).</summary>
    public IntPtr pPolicyCallbackData;

    /// <summary>Data passed to the subject interface package (unused).</summary>
    public IntPtr pSIPClientData;

    /// <summary>The user interface to show.</summary>
    public UiChoice dwUIChoice;

    /// <summary>The revocation checks.</summary>
    public RevocationCheckFlags fdwRevocationChecks;

    /// <summary>The kind of subject pointed at by <see cref="pFile"/>.</summary>
    public UnionChoice dwUnionChoice;

    /// <summary>The file information (unmanaged copy of a <see cref="WINTRUST_FILE_INFO"/>).</summary>
    public IntPtr pFile;

    /// <summary>The state action.</summary>
    public StateAction dwStateAction;

    /// <summary>The state data handle.</summary>
    public IntPtr hWVTStateData;

    /// <summary>Reserved.</summary>
    public IntPtr pwszURLReference;

    /// <summary>The trust provider settings.</summary>
    public TrustProviderFlags dwProvFlags;

    /// <summary>The context of the call.</summary>
    public UIContext dwUIContext;

    /// <summary>
    /// Prepares the verification of one file, with no user interface and a check of the whole chain's revocation.
    /// </summary>
    /// <param name="fileInfo">The file to verify.</param>
    public WINTRUST_DATA(WINTRUST_FILE_INFO fileInfo)
    {
      cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));
      pPolicyCallbackData = IntPtr.Zero;
      pSIPClientData = IntPtr.Zero;
      dwUIChoice = UiChoice.NoUI;
      fdwRevocationChecks = RevocationCheckFlags.WholeChain;
      dwUnionChoice = UnionChoice.File;
      pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
      Marshal.StructureToPtr(fileInfo, pFile, false);
      dwStateAction = StateAction.Ignore;
      hWVTStateData = IntPtr.Zero;
      pwszURLReference = IntPtr.Zero;
      dwProvFlags = TrustProviderFlags.None;
      dwUIContext = UIContext.Execute;
    }
  }
}

namespace JaldeMex.Platform.DigitalSignatures.Tools
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Contains information the WinVerifyTrust function verifies with the Softpub trust provider.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct WINTRUST_FILE_INFO : IDisposable
  {
    /// <summary>
    /// The size, in bytes, of this structure.  The caller must set this to sizeof(WINTRUST_FILE_INFO).
    /// </summary>
    public uint cbStruct;

    /// <summary>
    /// The full path of the file to be verified.
    /// </summary>
    [MarshalAs(UnmanagedType.LPTStr)]
    public string pcwszFilePath;

    /// <summary>
    /// An optional handle to the open file.  The trust provider does not use this member.
    /// </summary>
    public IntPtr hFile;

    /// <summary>
    /// Contains the CLSID that represents the subject type. This member is optional.
    /// </summary>
    public IntPtr pgKnownSubject;

    /// <summary>
    /// For a non-empty subject this allocates unmanaged memory, so Dispose must run once after the
    /// native call. Copies of this struct share the pointer; disposing two copies frees it twice.
    /// </summary>
    public WINTRUST_FILE_INFO(string fileName, Guid subject)
    {
      // Marshal.SizeOf gives the unmanaged size, which changes with process bitness because the
      // struct holds pointers.
      cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));
      pcwszFilePath = fileName;

      if (subject != Guid.Empty)
      {
        pgKnownSubject = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
        Marshal.StructureToPtr(subject, pgKnownSubject, true);
      }
      else
      {
        pgKnownSubject = IntPtr.Zero;
      }

      hFile = IntPtr.Zero;
    }


    public void Dispose()
    {
      if (pgKnownSubject != IntPtr.Zero)
      {
        Marshal.DestroyStructure(pgKnownSubject, typeof(Guid));
        Marshal.FreeHGlobal(pgKnownSubject);
      }
    }
  }
}

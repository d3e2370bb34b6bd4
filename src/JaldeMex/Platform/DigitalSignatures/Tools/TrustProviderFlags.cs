namespace JaldeMex.Platform.DigitalSignatures.Tools
{
  using System;

  /// <summary>
  /// Trust provider settings of the WinVerifyTrust data (its dwProvFlags).
  /// </summary>
  [Flags]
  internal enum TrustProviderFlags : uint
  {
    /// <summary>No setting.</summary>
    None = 0,

    /// <summary>Revocation data is read from the local cache only (no network retrieval).</summary>
    CacheOnlyUrlRetrieval = 0x00001000
  }
}

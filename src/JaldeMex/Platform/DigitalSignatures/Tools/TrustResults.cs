namespace JaldeMex.Platform.DigitalSignatures.Tools
{
  /// <summary>
  /// Results of the Windows WinVerifyTrust call (its HRESULT codes).
  /// </summary>
  public enum TrustResults : uint
  {
    /// <summary>The signature is valid.</summary>
    Success = 0x00000000,

    /// <summary>The trust provider is not recognized.</summary>
    ProviderUnknown = 0x800B0001,

    /// <summary>The trust verification action is not supported by the provider.</summary>
    ActionUnknown = 0x800B0002,

    /// <summary>The form of the subject is not supported by the provider.</summary>
    SubjectFormUnknown = 0x800B0003,

    /// <summary>The subject is not trusted for the action.</summary>
    SubjectNotTrusted = 0x800B0004,

    /// <summary>The file is not signed.</summary>
    FileNotSigned = 0x800B0100,

    /// <summary>A certificate of the chain has expired.</summary>
    SubjectCertExpired = 0x800B0101,

    /// <summary>The chain ends in a root the system does not trust.</summary>
    UntrustedRoot = 0x800B0109,

    /// <summary>A certificate of the chain was revoked.</summary>
    SubjectCertificateRevoked = 0x800B010C,

    /// <summary>The signer or its certificate is explicitly distrusted.</summary>
    SubjectExplicitlyDistrusted = 0x800B0111,

    /// <summary>The digest does not match: the file or its signature is corrupt.</summary>
    SignatureOrFileCorrupt = 0x80096010
  }
}

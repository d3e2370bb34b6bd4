/*
 * Renders a list of signature verification results as a plain-text report. Build copies the
 * results once and splits them by Valid and SatelliteAssembly into four groups. It writes a
 * summary, then the four groups with the invalid ones first, then the allowed public keys with the
 * store's log, and finally the certificates seen in the results. AddHeadline gives every section
 * the same underlined title form, and sections with nothing to show are left out.
 */
namespace JaldeMex.Platform.DigitalSignatures
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Security.Cryptography.X509Certificates;
  using System.Text;

  /// <summary>
  /// Simple textual dump of the signature verification results.
  /// </summary>
  public sealed class TextualVerificationResultsBuilder
  {
    /// <summary>
    /// Enumerated once per Build call, so a lazy source is re-evaluated for each report.
    /// </summary>
    private readonly IEnumerable<VerificationResult> verifiedFiles;

    private readonly AllowedPublicKeysStore allowedPublicKeysStore;

    /// <summary>
    /// Initializes a new instance of the <see cref="TextualVerificationResultsBuilder"/> class.
    /// </summary>
    /// <param name="verifiedFiles">The verified files.</param>
    /// <param name="allowedPublicKeysStore">The allowed public keys store.</param>
    public TextualVerificationResultsBuilder(IEnumerable<VerificationResult> verifiedFiles, AllowedPublicKeysStore allowedPublicKeysStore)
    {
      if (verifiedFiles == null)
      {
        throw new ArgumentNullException("verifiedFiles");
      }

      if (allowedPublicKeysStore == null)
      {
        throw new ArgumentNullException("allowedPublicKeysStore");
      }

      this.verifiedFiles = verifiedFiles;

      this.allowedPublicKeysStore = allowedPublicKeysStore;
    }


    /// <summary>
    /// Builds the textual representation of the verification results.
    /// </summary>
    public string Build()
    {
      var sb = new StringBuilder();

      // Materializing once keeps the counts, groups and duration sum consistent with each other
      // even if the source is a lazy query.
      var list = verifiedFiles.ToList();

      // Verified counts finished checks, but the four groups below ignore it, so a pending result
      // still lands in a valid or invalid group according to its Valid flag.
      var verifiedFilesCounter = list.Count(l => l.Verified);
      var validVerifiedFiles = list.Where(l => l.Valid && !l.SatelliteAssembly).ToList();
      var invalidVerifiedFiles = list.Where(l => !l.Valid && !l.SatelliteAssembly).ToList();
      var validSatelliteFiles = list.Where(l => l.Valid && l.SatelliteAssembly).ToList();
      var invalidSatelliteFiles = list.Where(l => !l.Valid && l.SatelliteAssembly).ToList();

      // Results without a certificate are excluded, and a certificate object shared by several
      // results is listed only once.
      var publicKeyCandidates = list.Select(l => l.Certificate).Where(l => l != null).Distinct().ToList();

      // Adds up each result's own duration; for example, results of 120ms and 80ms give 200.
      var totalDuration = list.Sum(l => l.VerificationDuration.TotalMilliseconds);
      AddHeadline(sb, "Digital Signatures Verification Results", true);

      DumpSummary(sb, totalDuration, list, verifiedFilesCounter, validVerifiedFiles, invalidVerifiedFiles, validSatelliteFiles, invalidSatelliteFiles);

      DumpVerifiedFilesInformation(sb, invalidVerifiedFiles, "Invalid assemblies");
      DumpVerifiedFilesInformation(sb, invalidSatelliteFiles, "Invalid Satellite assemblies");
      DumpVerifiedFilesInformation(sb, validVerifiedFiles, "Valid assemblies");
      DumpVerifiedFilesInformation(sb, validSatelliteFiles, "Valid Satellite assemblies");

      DumpAllowedPublicKeys(sb);
      DumpVerifiedPublicKeys(sb, publicKeyCandidates);
      return sb.ToString();
    }

    private void AddHeadline(StringBuilder sb, string headline, bool addBlankLine = false)
    {
      sb.AppendLine(headline);
      // The underline matches the headline's length; for example, "Summary" gets seven '='
      // characters.
      sb.AppendLine(new string('=', headline.Length));
      if (addBlankLine)
      {
        sb.AppendLine();
      }
    }

    private void DumpSummary(StringBuilder sb, double totalDuration, List<VerificationResult> verifications, int totalVerifiedFiles, List<VerificationResult> validVerifiedFiles, List<VerificationResult> invalidVerifiedFiles, List<VerificationResult> validSatelliteFiles, List<VerificationResult> invalidSatelliteFiles)
    {
      AddHeadline(sb, "Summary");
      // The date is when the report is built, in round-trip format, not when any verification ran.
      sb.AppendLine("Date                           : " + DateTime.Now.ToString("O"));
      sb.AppendLine("Allowed PublicKeys             : " + this.allowedPublicKeysStore.GetAllowedPublicKeys().Count());
      sb.AppendLine("Total duration                 : " + totalDuration + "ms");
      // Pending is the total minus the verified count: 10 results with 7 verified print "10 (3
      // verifications pending)".
      sb.AppendLine("Total Assembly Verifications   : " + verifications.Count + " (" + (verifications.Count - totalVerifiedFiles) + " verifications pending)");
      sb.AppendLine("  Invalid Assemblies           : " + invalidVerifiedFiles.Count);
      sb.AppendLine("  Invalid Assemblies Satellite : " + invalidSatelliteFiles.Count);
      sb.AppendLine("  Valid Assemblies             : " + validVerifiedFiles.Count);
      sb.AppendLine("  Valid Assemblies Satellite   : " + validSatelliteFiles.Count);
      sb.AppendLine();
    }

    private void DumpAllowedPublicKeys(StringBuilder sb)
    {
      var allowedPublicKeys = allowedPublicKeysStore.GetAllowedPublicKeys().ToList();
      // With no allowed keys the whole section is omitted, including the store's verification log.
      if (allowedPublicKeys.Count == 0)
      {
        return;
      }

      AddHeadline(sb, "Allowed Public Keys (" + allowedPublicKeys.Count + ")");
      foreach (var pair in allowedPublicKeys)
      {
        sb.AppendLine("Subject     : " + pair.Subject);
        sb.AppendLine("PublicKey   : " + pair.PublicKey);
        sb.AppendLine();
      }

      if (allowedPublicKeysStore.VerificationLog.Count != 0)
      {
        sb.AppendLine("Allowed Public Key Store log:");
        foreach (var line in allowedPublicKeysStore.VerificationLog)
        {
          sb.AppendLine("  " + line);
        }
      }
    }

    private void DumpVerifiedPublicKeys(StringBuilder sb, List<X509Certificate2> certificates)
    {
      if (certificates.Count == 0)
      {
        return;
      }

      AddHeadline(sb, "Verified Public Keys (" + certificates.Count + ")");
      // Sorted by subject, so the listing doesn't depend on the order of the results.
      foreach (var certificate in certificates.OrderBy(l => l.Subject))
      {
        sb.AppendLine("Subject     : " + certificate.Subject);
        sb.AppendLine("Issuer      : " + certificate.Issuer);
        sb.AppendLine("Thumbprint  : " + certificate.Thumbprint);
        sb.AppendLine("PublicKey   : " + certificate.GetPublicKeyString());
        sb.AppendLine();
      }
    }

    private void DumpVerifiedFilesInformation(StringBuilder sb, List<VerificationResult> verifications, string headline)
    {
      if (verifications.Count == 0)
      {
        return;
      }

      AddHeadline(sb, headline + " (" + verifications.Count + ")");

      // Files within a section are sorted by full path.
      foreach (var verification in verifications.OrderBy(l => l.FileInfo.FullName))
      {
        sb.AppendLine(verification.FileInfo.FullName);
        sb.AppendLine("  Valid       : " + verification.Valid);
        sb.AppendLine("  Started     : " + verification.VerificationStarted.ToString("O") + " (Duration=" + verification.VerificationDuration.TotalMilliseconds + "ms)");

        var certificate = verification.Certificate;

        if (certificate != null)
        {
          sb.AppendLine("  Subject     : " + certificate.Subject);
          sb.AppendLine("  Issuer      : " + certificate.Issuer);
          sb.AppendLine("  Thumbprint  : " + certificate.Thumbprint);
          sb.AppendLine("  PublicKey   : " + certificate.GetPublicKeyString());
        }
        if (verification.Hash != null)
        {
          sb.AppendLine("  Hash        : " + verification.Hash);
        }

        // The per-file log is printed only for invalid results, so a valid file's log never
        // appears in the report.
        if (!verification.Valid)
        {
          sb.AppendLine("  Verification log:");
          foreach (var line in verification.VerificationLog)
          {
            sb.AppendLine("    " + line);
          }
        }

        sb.AppendLine();
      }
    }
  }
}

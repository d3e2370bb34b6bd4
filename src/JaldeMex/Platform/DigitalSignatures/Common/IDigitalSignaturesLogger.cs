namespace JaldeMex.Platform.DigitalSignatures.Common
{
  using System;

  /// <summary>
  /// The logger the signatures library writes to (set through <see cref="Logging.SetLogger"/>).
  /// </summary>
  public interface IDigitalSignaturesLogger
  {
    /// <summary>
    /// Logs a warning.
    /// </summary>
    void Warn(string message);

    /// <summary>
    /// Logs an error with its exception.
    /// </summary>
    void Error(string message, Exception exception);
  }
}

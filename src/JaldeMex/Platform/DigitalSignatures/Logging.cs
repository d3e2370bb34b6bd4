namespace JaldeMex.Platform.DigitalSignatures
{
  using JaldeMex.Platform.DigitalSignatures.Common;

  /// <summary>
  /// Log helper stuff.
  /// </summary>
  public static class Logging
  {
    /// <summary>
    /// Gets the logger.
    /// </summary>
    public static IDigitalSignaturesLogger Logger { get; private set; }

    /// <summary>
    /// Sets the new logger.
    /// </summary>
    /// <param name="logger">The logger.</param>
    public static void SetLogger(IDigitalSignaturesLogger logger)
    {
      // Stores the logger as given, null included; each call replaces the one shared by all
      // callers.
      Logger = logger;
    }
  }
}

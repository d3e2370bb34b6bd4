namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// The polarization of a serial line, as the catalogue values of the supported polarizations give it.
    /// </summary>
    public enum Polarization
    {
        /// <summary>The line is not polarized by the controller (catalogue value 0).</summary>
        TwoStar = 0,

        /// <summary>The controller polarizes the line (catalogue value 1).</summary>
        OneStar = 1
    }
}

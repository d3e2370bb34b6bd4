namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// To automate actions to perform on one or more tabs
    /// </summary>
    public enum ApplicationTab
    { 
        GetStarted,
        Configuration,
        Program,
        Commissioning,
        Display
    }

    /// <summary>
    /// Kinds of link used to reach the device.
    /// </summary>
    public enum ComConnectionTypes
    {
        Serial,
        BT,
        USB,
    }

    /// <summary>
    /// Outcome of importing a file.
    /// </summary>
    public enum ImportState
    {
        Ok,
        WrongType,
        CorruptedFile
    }
}

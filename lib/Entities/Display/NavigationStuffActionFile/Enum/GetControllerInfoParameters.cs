namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// Controller information read by the controller-info function; the values are part of the stored format.
    /// </summary>
    public enum GetControllerInfoParameters
    {
        PU_ControllerName = 0,
        PU_FirmwareVersion = 1,
        ApplicationType = 2,
        PU_TaskCycleTimeMin = 3,
        PU_TaskCycleTimeMax = 4,
        PU_TaskCycleTimeLast = 5,
        BackupAppState = 6,
        BusIOConfigurationState = 7,
        InsertedCartridgeState = 8
    }
}

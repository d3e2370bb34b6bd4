namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels
{
    /// <summary>
    /// The type of control which emit the validation request
    /// </summary>
    public enum UserLabelValidationContext
    {
        /// <summary>
        /// Numbering starts at one, so a default zero matches no context and signals an unset
        /// value.
        /// </summary>
        Alarm = 1,
        CtrlTable,
        Menu,
        Monitor,
        Title
    }
}

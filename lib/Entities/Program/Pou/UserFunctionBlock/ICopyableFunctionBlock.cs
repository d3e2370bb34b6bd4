namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock
{
    /// <summary>
    /// A block whose configuration can be copied from another block of its kind.
    /// </summary>
    public interface ICopyableFunctionBlock
    {
        /// <summary>
        /// Copies the configuration of <paramref name="source"/>, keeping this block's address and symbol.
        /// </summary>
        void LoadConfiguration(object source);
    }
}

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    /// <summary>
    /// Scope of a search for ladder elements, carried by the element filters of
    /// <see cref="ProgramValidationService"/> beside the row and column they match. No caller reads
    /// one of its values, so it declares none.
    /// </summary>
    public enum ElementSearchScope
    {
    }
}

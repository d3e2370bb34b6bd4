namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    /// <summary>
    /// Interface for grafcet's code generation
    /// </summary>
    public interface IGrafcetCodeGenerator
    {
        /// <summary>
        /// Generates all grafcet steps Il code
        /// </summary>
        void GenerateAllGrafcetStepsIlCode();
    }
}

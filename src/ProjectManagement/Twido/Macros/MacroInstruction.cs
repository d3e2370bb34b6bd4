/*
 * Holds one parsed macro call: its function type, instance number and first parameter, which start
 * as NotAMacro and int.MinValue until set.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Macros
{
    public class MacroInstruction
    {
        public MacroFunctionTypeEnum Type { get; set; }

        public int InstanceNumber { get; set; }

        public int Parameter1 { get; set; }

        public MacroInstruction()
        {
            Type = MacroFunctionTypeEnum.NotAMacro;
            InstanceNumber = int.MinValue;
            Parameter1 = int.MinValue;
        }
    }
}

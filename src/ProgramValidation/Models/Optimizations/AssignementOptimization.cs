namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Optimizations
{
    using Enums;

    /// <summary>
    /// Converts a literal value to the type of the assignment target: float, boolean, or integer.
    /// </summary>
    public class AssignementOptimization : Optimization
    {
        /// <inheritdoc />
        public override void Apply(BinaryInstruction instruction)
        {
            // At this time we institute that IL is : [OP operand] 
            // and we do not manage 
            // [ operand operator operand ]
            // because A + 2.0 will call the ASMD operator way before the LD.
            // So here we will manage the IL instruction HERE and that's all.
            if (instruction.IsValidBinaryInstruction && instruction.RightOperand.IsValue)
            {
                // The float check comes before the boolean check, so a target that counts as both
                // is handled as float.
                if (IsFloatOperand(instruction.LeftOperand))
                {
                    Integer2Float(instruction.RightOperand);
                }
                else if (IsBooleanOperand(instruction.LeftOperand))
                {
                    Number2Boolean(instruction.RightOperand);
                }
                else if (instruction.LeftOperand.OperandType != SimpleOperandType.Symbol)
                {
                    Float2Integer(instruction.RightOperand);
                }
            }
        }
    }
}

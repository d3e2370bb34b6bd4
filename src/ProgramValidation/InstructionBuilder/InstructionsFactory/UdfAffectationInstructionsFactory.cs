/*
 * Describes plain assignments of the form "target := source" in which both sides have the same
 * numeric object type. BuildRegex memorizes one pattern for each type in _objectTypes. No operator
 * entities are registered.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Udf instruction
    /// </summary>
    public sealed class UdfAffectationInstructionsFactory : InstructionsBaseFactory
    {
        /// <summary>
        /// Holds the types that get a pattern of their own: Word, Float and DoubleWord, in that
        /// order.
        /// </summary>
        private readonly IEnumerable<ObjectType> _objectTypes;

        /// <summary>
        /// Contructor
        /// </summary>
        public UdfAffectationInstructionsFactory()
        {
            _objectTypes = new List<ObjectType>() { ObjectType.Word, ObjectType.Float, ObjectType.DoubleWord };
            // _objectTypes is assigned before this call, so anything that call starts already sees
            // the list.
            InvalidateAll();
        }

        /// <summary>
        /// Construct regex
        /// </summary>
        protected override void BuildRegex()
        {
            // Each pass memorizes a separate pattern with the same type on both sides. A Word
            // target with a Float source therefore matches none of the three patterns.
            foreach (ObjectType ot in _objectTypes)
            {
                AddPart(UnaryOperator, "(OPER)?");
                AddOpenBrace();
                AddPart(Operand1, ot, ObjectAccessType.Write);
                AddPart(Operator1, ":=");
                AddPart(Operand2, ot, ObjectAccessType.ReadWrite);
                AddCloseBrace();
                MemorizeRegex();
            }
        }

        /// <summary>
        /// Construct operator entities models
        /// </summary>
        protected override void BuildOperatorEntities()
        {
        }
    }
}

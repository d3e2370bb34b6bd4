using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums; 
using System.Linq; 

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns
{
    /// <summary>
    /// Represents an abstract pattern
    /// </summary>
    public abstract class Pattern
    {
        /// <summary>
        /// Keyed by Read and Write only; ReadWrite is never a key and is served by joining the two
        /// lists.
        /// </summary>
        protected readonly Dictionary<ObjectAccessType, List<string>> AllowedInstructions;
        protected readonly Dictionary<ObjectAccessType, List<SimpleOperandType>> AllowedSimpleOperands;

        public ObjectType ObjectType { get; private set; }

        /// <summary>
        /// Constructor 
        /// </summary>
        protected Pattern(ObjectType objectType)
        {
            ObjectType = objectType;
            // Both access keys are created before InitializePattern runs, because derived classes
            // add to these lists without checking that the keys exist.
            AllowedInstructions = new Dictionary<ObjectAccessType, List<string>>() { { ObjectAccessType.Read, new List<string>() }, { ObjectAccessType.Write, new List<string>() } };
            AllowedSimpleOperands = new Dictionary<ObjectAccessType, List<SimpleOperandType>>() { { ObjectAccessType.Read, new List<SimpleOperandType>() }, { ObjectAccessType.Write, new List<SimpleOperandType>() } };

            // Virtual call from the base constructor: derived initializers run before the derived
            // constructor body, so they must rely only on constants and these base lists.
            InitializePattern();
        }

        /// <summary>
        /// Initialize instructions associated with the object type for read and write access
        /// </summary>
        protected abstract void InitializePattern();

        /// <summary>
        /// Reset instructions associated with the object type for read and write access
        /// </summary>
        public void ResetPattern()
        {
            // Lists are cleared instead of replaced because the dictionaries are readonly and the
            // lists are reused; skipping the clear would double every entry when InitializePattern
            // runs again.
            foreach (var instructionList in AllowedInstructions.Values)
            {
                instructionList.Clear();
            }

            foreach (var operandList in AllowedSimpleOperands.Values)
            {
                operandList.Clear();
            }

            InitializePattern();
        }

        /// <summary>
        /// Get the allowed instructions for a specific access right
        /// If the access right is ReadWrite, the instructions for both read and write are given
        /// </summary>
        /// <param name="accessRight">Access Right</param>
        /// <returns>Allowed instructions</returns>
        public IEnumerable<string> GetAllowedInstructions(ObjectAccessType accessRight)
        {
            // A bitwise test, so any flag value that includes both Read and Write gets both lists.
            // Read comes first in the result, then Write.
            if ((accessRight & ObjectAccessType.ReadWrite) == ObjectAccessType.ReadWrite)
            {
                return AllowedInstructions[ObjectAccessType.Read].Concat(AllowedInstructions[ObjectAccessType.Write]);
            }
            // Any other value that is neither Read nor Write, including None, has no key and
            // throws KeyNotFoundException.
            return AllowedInstructions[accessRight];
        }

        /// <summary>
        /// Get the allowed simple operands for a specific access right
        /// If the access right is ReadWrite, the simple operands for both read and write are given
        /// </summary>
        /// <param name="accessRight">Access Right</param>
        /// <returns>Allowed simple operands</returns>
        public IEnumerable<SimpleOperandType> GetAllowedSimpleOperands(ObjectAccessType accessRight)
        {
            // Same rule as GetAllowedInstructions: both Read and Write bits give the Read operands
            // followed by the Write operands.
            if ((accessRight & ObjectAccessType.ReadWrite) == ObjectAccessType.ReadWrite)
            {
                return AllowedSimpleOperands[ObjectAccessType.Read].Concat(AllowedSimpleOperands[ObjectAccessType.Write]);
            }
            return AllowedSimpleOperands[accessRight];
        }
    }
}

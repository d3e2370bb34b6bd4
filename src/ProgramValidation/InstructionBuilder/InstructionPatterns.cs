/*
 * Maps each ObjectType to one shared Pattern instance and forwards queries for allowed instruction
 * patterns and simple operand types to that instance. The instances are created once by the static
 * initializer and kept for the life of the process. InitializeAllPatterns therefore resets the
 * same objects that later calls to GetAllowedInstructions and GetAllowedSimpleOperands read from.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder
{
    public static class InstructionPatterns
    {
        #region Private Fields and Properties

        /// <summary>
        /// One entry per supported ObjectType. Word, WordWithAxis and WordWithoutLegacy share the
        /// WordPattern class with different isLegacy and isAxisIncluded flags. The indexer is used
        /// for lookups, so a type missing from this table throws KeyNotFoundException rather than
        /// returning an empty result.
        /// </summary>
        private static readonly Dictionary<ObjectType, Pattern> PatternsFactory = new Dictionary<ObjectType, Pattern>
                                                                                   {
                                                                                       {ObjectType.Bit, new BitPattern()},
                                                                                       {ObjectType.BitRisingFallingEdge, new BitRisingFallingEdgePattern()},
                                                                                       {ObjectType.Word, new WordPattern(isLegacy: true, isAxisIncluded: false)},
                                                                                       {ObjectType.WordWithAxis, new WordPattern(isLegacy: true, isAxisIncluded: true)},
                                                                                       {ObjectType.WordWithoutLegacy, new WordPattern(isLegacy: false, isAxisIncluded: false)},
                                                                                       {ObjectType.DoubleWord, new DoubleWordPattern()},
                                                                                       {ObjectType.Float, new FloatPattern()},
                                                                                       {ObjectType.IndexWord, new IndexWordPattern()},
                                                                                       {ObjectType.IndexDoubleWord, new IndexDoubleWordPattern()},
                                                                                       {ObjectType.IndexFloat, new IndexFloatPattern()},
                                                                                       {ObjectType.RangeBit, new RangeBitPattern()},
                                                                                       {ObjectType.RangeWord, new RangeWordPattern()},
                                                                                       {ObjectType.RangeDoubleWord, new RangeDoubleWordPattern()},
                                                                                       {ObjectType.RangeFloat, new RangeFloatPattern()}
                                                                                   };

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Calls ResetPattern on every registered instance, in the dictionary's enumeration order.
        /// Because the instances are static, every caller in the process sees the reset.
        /// </summary>
        public static void InitializeAllPatterns()
        {
            foreach (var pattern in PatternsFactory.Values)
            {
                pattern.ResetPattern();
            }
        }

        /// <summary>
        /// Looks up the pattern registered for objectType and returns the instruction patterns it
        /// allows for accessRight, with no filtering or copying here.
        /// </summary>
        public static IEnumerable<string> GetAllowedInstructions(ObjectType objectType, ObjectAccessType accessRight)
        {
            return PatternsFactory[objectType].GetAllowedInstructions(accessRight);
        }

        /// <summary>
        /// Uses the same lookup as GetAllowedInstructions, but returns operand kinds instead of
        /// regular-expression strings.
        /// </summary>
        public static IEnumerable<SimpleOperandType> GetAllowedSimpleOperands(ObjectType objectType, ObjectAccessType accessRight)
        {
            return PatternsFactory[objectType].GetAllowedSimpleOperands(accessRight);
        }

        #endregion
    }
}

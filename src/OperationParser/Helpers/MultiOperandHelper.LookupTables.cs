/*
 * Finds the user function block POU that owns a given IL line or ladder element, and holds static
 * tables used when parsing multi-operand expressions. These tables are a tokenizing regex, operand
 * bounds per management level and POU type, operator priority groups, one temporary address per
 * memory operand type, and a list of operand types for each memory type. The lookups scan the
 * project descriptor's UserFunctionBlockPous on every call and keep no cache. The tables are built
 * once, when the class is first used, and every caller shares them. MultiOperandBounds,
 * RandomTempValues and ConversionMap are public and not readonly, so a change to any of them is
 * seen everywhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers
{
    public static partial class MultiOperandHelper
    {
        /// <summary>
        /// Returns the first user function block POU in which some rung has an instruction line
        /// whose Id equals ilLineId. It returns null when none does, including when the collection
        /// is empty. FirstOrDefault and Any stop at the first hit, so an early match visits few
        /// rungs; a miss checks every POU, rung and line.
        /// </summary>
        private static UserFunctionBlockPou GetUserFunctionBlockPouByIl(ProjectDescriptor projectDescriptor, Guid ilLineId)
        {
            // Only the POUs in SoftwareConfiguration.UserFunctionBlockPous are searched, so an id
            // held anywhere else yields null.
            var pou = projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous
                .FirstOrDefault(u => u.RungEntities.Any(r => r.InstructionLines.Any(il => il.Id == ilLineId)));
            return pou;
        }

        /// <summary>
        /// Runs the same search as the IL variant, but checks each rung's LadderElements instead of
        /// its InstructionLines. It returns the first owning POU, or null.
        /// </summary>
        private static UserFunctionBlockPou GetUserFunctionBlockPouByLadder(ProjectDescriptor projectDescriptor, Guid ladderEntityId)
        {
            var pou = projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous
                .FirstOrDefault(u => u.RungEntities.Any(r => r.LadderElements.Any(ladder => ladder.Id == ladderEntityId)));
            return pou;
        }

        /// <summary>
        /// Looks the id up as an IL line first, and as a ladder element only when that fails, so an
        /// id present in both resolves to the IL owner. Null means neither search matched, and
        /// callers must handle it. A miss costs two full scans of all user function block POUs.
        /// </summary>
        public static UserFunctionBlockPou GetUserFunctionBlockPouByIlOrLadder(ProjectDescriptor projectDescriptor, Guid ilLadderId)
        {
            var pou = GetUserFunctionBlockPouByIl(projectDescriptor, ilLadderId);
            // This early return keeps an IL match. Without it, the ladder result, null included,
            // would always be returned and IL matches would be lost.
            if (pou != null) return pou;

            return GetUserFunctionBlockPouByLadder(projectDescriptor, ilLadderId);
        }

        /// <summary>
        /// Flattens the rungs of the given POUs into one new list, in POU order and then in each
        /// POU's rung order; no POUs gives an empty list. Because the list is new, adding to it or
        /// removing from it leaves every POU's RungEntities unchanged.
        /// </summary>
        private static IEnumerable<RungEntity> GetAllRungEntities(IEnumerable<IlLadderPou> pous)
        {
            // The list is filled at call time rather than yielded lazily, so each POU's rung
            // sequence is read exactly once, during this call.
            var allRungs = new List<RungEntity>();
            foreach (var pou in pous)
            {
                allRungs.AddRange(pou.RungEntities);
            }
            return allRungs;
        }

        /// <summary>
        /// Matches the delimiters in an expression string. Parentheses match anywhere. Minus and
        /// plus match unless the text just before them is digits followed by e or E, so the sign in
        /// 2e-3 stays inside the number while a-3 splits at the minus. Minus, plus, asterisk,
        /// slash, runs of whitespace and commas also need an even number of double quotes from
        /// there to the end of the string, so they match only outside a quoted literal. In "a b" c,
        /// only the space after the closing quote matches. With Regex.Split, the outer capture
        /// group keeps each delimiter in the result.
        /// </summary>
        public static readonly Regex TokenRegex = new Regex(@"(\(|\)|(?<!(\d+e)|(\d+E))-(?=(?:[^""]*""[^""]*"")*[^""]*$)|(?<!(\d+e)|(\d+E))\+(?=(?:[^""]*""[^""]*"")*[^""]*$)|\*(?=(?:[^""]*""[^""]*"")*[^""]*$)|/(?=(?:[^""]*""[^""]*"")*[^""]*$)|\s+(?=(?:[^""]*""[^""]*"")*[^""]*$)|,(?=(?:[^""]*""[^""]*"")*[^""]*$))");

        /// <summary>
        /// Holds three operand bound tables, which MultiOperandBounds selects per management level.
        /// Each maps a POU type to a pair whose Key is never above its Value. Table 0 has only Sfc
        /// and Program (0, 19) and Module (20, 39). Table 1 adds UserFunction (40, 49) and
        /// UserFunctionBlock (50, 59). Table 2 shifts every range up by 10, for example Program
        /// (10, 29) and UserFunctionBlock (60, 69). This field must stay above MultiOperandBounds:
        /// static initializers run in textual order, and indexing this array while it is still null
        /// would make the type initializer fail.
        /// </summary>
        private static Dictionary<IlLadderPouType, KeyValuePair<int, int>>[] OperandBoundsSteps = new[]
                                                                                                        {
                                                                                                            new Dictionary<IlLadderPouType, KeyValuePair<int, int>>
                                                                                                                {
                                                                                                                    { IlLadderPouType.Sfc, new KeyValuePair<int, int>(0, 19) },
                                                                                                                    { IlLadderPouType.Program, new KeyValuePair<int, int>(0, 19) },
                                                                                                                    { IlLadderPouType.Module, new KeyValuePair<int, int>(20, 39) },
                                                                                                                },

                                                                                                            new Dictionary<IlLadderPouType, KeyValuePair<int, int>>
                                                                                                                {
                                                                                                                    { IlLadderPouType.Sfc, new KeyValuePair<int, int>(0, 19) },
                                                                                                                    { IlLadderPouType.Program, new KeyValuePair<int, int>(0, 19) },
                                                                                                                    { IlLadderPouType.Module, new KeyValuePair<int, int>(20, 39) },
                                                                                                                    { IlLadderPouType.UserFunction, new KeyValuePair<int, int>(40, 49) },
                                                                                                                    { IlLadderPouType.UserFunctionBlock, new KeyValuePair<int, int>(50, 59) },
                                                                                                                },

                                                                                                            new Dictionary<IlLadderPouType, KeyValuePair<int, int>>
                                                                                                                {
                                                                                                                    { IlLadderPouType.Sfc, new KeyValuePair<int, int>(10, 29) },
                                                                                                                    { IlLadderPouType.Program, new KeyValuePair<int, int>(10, 29) },
                                                                                                                    { IlLadderPouType.Module, new KeyValuePair<int, int>(30, 49) },
                                                                                                                    { IlLadderPouType.UserFunction, new KeyValuePair<int, int>(50, 59) },
                                                                                                                    { IlLadderPouType.UserFunctionBlock, new KeyValuePair<int, int>(60, 69) },
                                                                                                                }
                                                                                                        };

        /// <summary>
        /// Picks a bounds table for each management level. Level2 and Level3 use table 0;
        /// Level3Plus, Level3Fbd and Level4 use table 1; the other twelve listed levels use table
        /// 2. Levels point to the same dictionary instance, not to copies, so a bound edited
        /// through one level changes for every level sharing that table. Example:
        /// [Level4][UserFunction] gives (40, 49) and Level5 gives (50, 59). Level2 has no
        /// UserFunction entry, so the indexer throws KeyNotFoundException; a level missing from
        /// this map throws the same way.
        /// </summary>
        public static Dictionary<ManagementLevel, Dictionary<IlLadderPouType, KeyValuePair<int, int>>> MultiOperandBounds = new Dictionary
            <ManagementLevel, Dictionary<IlLadderPouType, KeyValuePair<int, int>>>()
                                                                                                                                {
                                                                                                                                    {
                                                                                                                                        ManagementLevel.Level2, 
                                                                                                                                        OperandBoundsSteps[0]
                                                                                                                                    },
                                                                                                                                    {
                                                                                                                                        ManagementLevel.Level3,
                                                                                                                                        OperandBoundsSteps[0]
                                                                                                                                    },
                                                                                                                                    {
                                                                                                                                        ManagementLevel.Level3Plus,
                                                                                                                                        OperandBoundsSteps[1]
                                                                                                                                    },
                                                                                                                                    {
                                                                                                                                        ManagementLevel.Level3Fbd,
                                                                                                                                        OperandBoundsSteps[1]
                                                                                                                                    },
                                                                                                                                    {
                                                                                                                                        ManagementLevel.Level4,
                                                                                                                                        OperandBoundsSteps[1]
                                                                                                                                    },
                                                                                                                                    {
                                                                                                                                        ManagementLevel.Level4Plus1,
                                                                                                                                        OperandBoundsSteps[2]
                                                                                                                                    },
                                                                                                                                    {
                                                                                                                                        ManagementLevel.Level4Plus,
                                                                                                                                        OperandBoundsSteps[2]
                                                                                                                                    },
                                                                                                                                    {
                                                                                                                                        ManagementLevel.Level5,
                                                                                                                                        OperandBoundsSteps[2]
                                                                                                                                    },
                                                                                                                                    {
                                                                                                                                        ManagementLevel.Level5SC,
                                                                                                                                        OperandBoundsSteps[2]
                                                                                                                                    },
                                                                                                                                    {
                                                                                                                                        ManagementLevel.Level5SCFbd,
                                                                                                                                        OperandBoundsSteps[2]
                                                                                                                                    },
                                                                                                                                    {
                                                                                                                                        ManagementLevel.ManagementLevel61,
                                                                                                                                        OperandBoundsSteps[2]
                                                                                                                                    },
                                                                                                                                    {
                                                                                                                                        ManagementLevel.ManagementLevel62,
                                                                                                                                        OperandBoundsSteps[2]
                                                                                                                                    },
                                                                                                                                    {
                                                                                                                                        ManagementLevel.ManagementLevel100,
                                                                                                                                        OperandBoundsSteps[2]
                                                                                                                                    },
                                                                                                                                    {
                                                                                                                                        ManagementLevel.ManagementLevel101,
                                                                                                                                        OperandBoundsSteps[2]
                                                                                                                                    },
                                                                                                                                    {
                                                                                                                                        ManagementLevel.ManagementLevel102,
                                                                                                                                        OperandBoundsSteps[2]
                                                                                                                                    },
                                                                                                                                    {
                                                                                                                                        ManagementLevel.ManagementLevel110,
                                                                                                                                        OperandBoundsSteps[2]
                                                                                                                                    },
                                                                                                                                    {
                                                                                                                                        ManagementLevel.ManagementLevel120,
                                                                                                                                        OperandBoundsSteps[2]
                                                                                                                                    },
                                                                                                                                };

        /// <summary>
        /// Groups binary operators under priority keys 1 to 5: Divide, Times and Remainder under 1,
        /// Plus and Minus under 2, then And, Xor and Or alone under 3, 4 and 5. Lower keys hold the
        /// operators that bind tighter in the usual precedence, so multiplicative comes before
        /// additive, which comes before And, then Xor, then Or. Operators under the same key share
        /// a priority, and each listed operator appears under exactly one key. An operator that is
        /// not listed has no entry here.
        /// </summary>
        public static readonly Dictionary<int, List<BinaryExpressionOperator>> PriorityDictionary = new Dictionary<int, List<BinaryExpressionOperator>>()
                                                                                                   {
                                                                                                       {
                                                                                                           1,
                                                                                                           new List<BinaryExpressionOperator>()
                                                                                                               {
                                                                                                                    BinaryExpressionOperator.Divide,
                                                                                                                    BinaryExpressionOperator.Times,
                                                                                                                    BinaryExpressionOperator.Remainder
                                                                                                               }
                                                                                                       },
                                                                                                       {
                                                                                                           2,
                                                                                                           new List<BinaryExpressionOperator>()
                                                                                                               {
                                                                                                                   BinaryExpressionOperator.Plus,
                                                                                                                   BinaryExpressionOperator.Minus
                                                                                                               }
                                                                                                       },
                                                                                                       {
                                                                                                           3,
                                                                                                           new List<BinaryExpressionOperator>()
                                                                                                               {
                                                                                                                   BinaryExpressionOperator.And
                                                                                                               }
                                                                                                       },
                                                                                                       {
                                                                                                           4,
                                                                                                           new List<BinaryExpressionOperator>()
                                                                                                               {
                                                                                                                   BinaryExpressionOperator.Xor
                                                                                                               }
                                                                                                       },
                                                                                                       {
                                                                                                           5,
                                                                                                           new List<BinaryExpressionOperator>()
                                                                                                               {
                                                                                                                   BinaryExpressionOperator.Or
                                                                                                               }
                                                                                                       }
                                                                                                   };

        /// <summary>
        /// Gives one address per memory operand type, always index 0 of that type: %MD0 for
        /// MemoryDoubleWord, %MF0 for MemoryFloatWord and %MW0 for MemoryWord. Only these three
        /// types have entries, the same keys as ConversionMap, so the indexer throws for any other
        /// operand type.
        /// </summary>
        public static Dictionary<SimpleOperandType, string> RandomTempValues = new Dictionary<SimpleOperandType, string>()
          {
              { SimpleOperandType.MemoryDoubleWord, "%MD0" },
              { SimpleOperandType.MemoryFloatWord, "%MF0" },
              { SimpleOperandType.MemoryWord, "%MW0" },
          };

        /// <summary>
        /// For each of the three memory operand types, lists the simple operand types that
        /// InstructionPatterns.GetAllowedSimpleOperands returns for read-write access. It takes the
        /// plain object type first, then its indexed form: Word then IndexWord for MemoryWord,
        /// DoubleWord then IndexDoubleWord for MemoryDoubleWord, Float then IndexFloat for
        /// MemoryFloatWord. Concat keeps order and duplicates, so a type that both calls return
        /// appears twice. The lists are built during type initialization, so an exception from
        /// InstructionPatterns shows up as a TypeInitializationException on the first use of
        /// MultiOperandHelper.
        /// </summary>
        public static Dictionary<SimpleOperandType, List<SimpleOperandType>> ConversionMap = new Dictionary
            <SimpleOperandType, List<SimpleOperandType>>()
            {
                         { 
                            SimpleOperandType.MemoryWord, 
                            new List<SimpleOperandType>(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.ReadWrite)
                                .Concat(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.IndexWord, ObjectAccessType.ReadWrite)))
                         },
                         { 
                            SimpleOperandType.MemoryDoubleWord, 
                            new List<SimpleOperandType>(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.ReadWrite)
                                .Concat(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.IndexDoubleWord, ObjectAccessType.ReadWrite)))
                         },
                         {
                             SimpleOperandType.MemoryFloatWord,
                             new List<SimpleOperandType>(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.ReadWrite)
                                .Concat(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.IndexFloat, ObjectAccessType.ReadWrite)))
                         }
            };
    }
}

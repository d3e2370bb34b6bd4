/*
 * Turns a parsed operation tree into a flat list of instruction strings and works out which memory
 * addresses the program and the generated temporaries occupy. BuildInstructions walks the tree
 * children-first, writing a "temp := expression" line for each nested node and one final line for
 * the root, while GetVariable records each temporary's memory object in the parser's
 * AllTempAddressUsed. For automatic allocation the occupied addresses come from the usages service
 * when connected and not suspended, and otherwise from the highest %MW index the program uses;
 * manual allocation derives them from a forced count. AddAddressUsage and RemoveAddressUsage keep
 * per-type address lists in a dictionary that ManageTempMemoryUsageInOperation must seed first,
 * because both throw when a type has no entry.
 */
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using System.Collections.Generic;
using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser
{
    public partial class MultiOperandInstructionParser :InstructionParser, IMultiOperandInstructionParser
    {
        /// <summary>
        /// Passes this parser as the IInternalParser, so the temporaries met while building land in
        /// this instance's AllTempAddressUsed. Each built line is then parsed again as a
        /// BinaryInstruction, and its ToString(false) text is returned in place of the raw string.
        /// </summary>
        private List<string> GetAllBinaryInstructions(Node node)
        {
            var resultingInstructions = new List<string>();

            // Get and fill the ResultingInstructions list with all instructions that we will create.
            BuildInstructions(this, node, resultingInstructions);

            // For each Instruction, validate it and get it back coherently formated.
            return resultingInstructions.Select(expression => new BinaryInstruction(expression, false).ToString(false)).ToList();
        }

        /// <summary>
        /// Gathers the addresses already taken for automatic allocation. It starts with the
        /// addresses found in the tree itself, then adds program-wide usages, and returns the list
        /// with duplicates removed.
        /// </summary>
        private IEnumerable<string> GetAllUsedAndEqUsedMemoryObjectInAllocationAutomatic(Node node)
        {
            // The Distinct inside GetMultiOperandAddressUsed removes duplicates within the tree
            // only; the merged list is deduplicated again on return.
            var multiOperandAddressUsed = new List<string>(GetMultiOperandAddressUsed(node).ToList());

            // take also all descriptor Used and EquUsed in the program
            if (_instructionParserEngine.ApplicationContext.IsConnected && !_instructionParserEngine.IsServiceSuspended)
            {
                // Used and equ-used descriptors are both added. Overlaps between the two lists are
                // removed by the final Distinct.
                multiOperandAddressUsed.AddRange(ServiceLocator.Current.GetInstance<Services.Usages.IProgramUsagesService>().GetAllDescriptorUsedInProgram());
                multiOperandAddressUsed.AddRange(ServiceLocator.Current.GetInstance<Services.Usages.IProgramUsagesService>().GetAllDescriptorEquUsedInProgram());
            }
            else
            {
                // if we are not connected we take the maximum index % word, if we find it in the descriptor we also considere the MW located before (if the index is stronger than 0)
                var memoryWordMaxIndexUsed = FindLastMemoryIndexUsedInProgram(SimpleOperandType.MemoryWord);
                // FindLastMemoryIndexUsedInProgram returns null when the program uses no %MW, and
                // then nothing is added here.
                if (null != memoryWordMaxIndexUsed)
                {
                    multiOperandAddressUsed.AddRange(MultiOperandHelper.GetSimpleOperandAddressUsed(memoryWordMaxIndexUsed.Address, false));
                }

                // ToList takes a snapshot because the loop body appends to
                // multiOperandAddressUsed. Enumerating the live list while AddRange changes it
                // would throw InvalidOperationException. The expansion with the true flag is
                // applied to every address found so far, including those from the tree.
                foreach (var address in multiOperandAddressUsed.ToList().Distinct())
                {
                    multiOperandAddressUsed.AddRange(MultiOperandHelper.GetSimpleOperandAddressUsed(address, true));
                }
            }

            return multiOperandAddressUsed.Distinct().ToList();
        }

        /// <summary>
        /// Builds the occupied set for manual allocation from a single %MW address derived from
        /// forcedCount. For example, with forcedCount 10 it expands "%MW9" when the project's
        /// management level supports SupportsMultiOpComp, and "%MW10" otherwise. A zero or negative
        /// count expands "%MW0".
        /// </summary>
        private IEnumerable<string> GetAllUsedAndEqUsedMemoryObjectInAllocationManual(int forcedCount)
        {
            var multiOperandAddressUsed = new List<string>();
            if (forcedCount > 0)
            {
                // take the maximum choice and the used descriptor
                if (JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsMultiOpComp(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel))
                {
                    // take the previous word in last index for multioperand
                    multiOperandAddressUsed.AddRange(MultiOperandHelper.GetSimpleOperandAddressUsed(string.Format("%MW{0}", (forcedCount - 1)), true));
                }
                else
                {
                    // take all
                    multiOperandAddressUsed.AddRange(MultiOperandHelper.GetSimpleOperandAddressUsed(string.Format("%MW{0}", forcedCount), true));
                }
            }
            else
            {
                // in this case we always used a physical address
                multiOperandAddressUsed.AddRange(MultiOperandHelper.GetSimpleOperandAddressUsed(string.Format("%MW{0}", 0), true));
            }

            return multiOperandAddressUsed.Distinct().ToList();
        }

        /// <summary>
        /// Seeds the three memory types that AddAddressUsage and RemoveAddressUsage accept.
        /// Dictionary.Add throws ArgumentException if a key already exists, so this can run only
        /// once per dictionary.
        /// </summary>
        private static void ManageTempMemoryUsageInOperation(Dictionary<SimpleOperandType, List<string>> dictTempAddress)
        {
            dictTempAddress.Add(SimpleOperandType.MemoryWord, new List<string>());
            dictTempAddress.Add(SimpleOperandType.MemoryDoubleWord, new List<string>());
            dictTempAddress.Add(SimpleOperandType.MemoryFloatWord, new List<string>());
        }

        /// <summary>
        /// Records the highest-index memory object among the given addresses under the supplied
        /// operand type. When none of the addresses resolves to a memory object, the dictionary is
        /// left unchanged. Adding a type that is already present throws.
        /// </summary>
        private void InitializeMemoryUsed(IList<string> lastIndexUsedInPg, Dictionary<SimpleOperandType, MemoryObject> dictLastIndexUsedInPg, SimpleOperandType simpleOperandType)
        {
            var lastMemoryIndexUsed = FindLastMemoryIndexUsedInThisContext(lastIndexUsedInPg);

            if (null != lastMemoryIndexUsed)
            {
                dictLastIndexUsedInPg.Add(simpleOperandType, lastMemoryIndexUsed);
            }
        }

        /// <summary>
        /// Collects the addresses referenced anywhere under a node by recursing through unary
        /// arguments and both sides of binary expressions and instructions. Token types outside the
        /// four handled cases contribute nothing. A node whose class does not match its token type
        /// throws.
        /// </summary>
        private static IEnumerable<string> GetMultiOperandAddressUsed(Node node)
        {
            var result = new List<string>();
            switch (node.Token.TokenType)
            {
                case TokenType.Operand:
                    // The operand case accepts either node class, but the address always comes
                    // from the token's Expression, not from either cast.
                    var operandNode = node as OperandNode;
                    var tempNode = node as OperandNodeWithTemporaryVariable;
                    if (null == operandNode && null == tempNode)
                    {
                        throw new InvalidOperationException();
                    }

                    // Leaves are expanded with the false flag, unlike the true flag used by the
                    // temp-address helpers.
                    result.AddRange(MultiOperandHelper.GetSimpleOperandAddressUsed(node.Token.Expression, false));
                    break;
                case TokenType.UnaryOperator:
                    var unaryNode = node as UnaryNode;
                    if (null == unaryNode)
                    {
                        throw new InvalidOperationException();
                    }

                    foreach (var item in unaryNode.ArgumentNode)
                    {
                        result.AddRange(GetMultiOperandAddressUsed(item));
                    }
                    break;
                case TokenType.BinaryExpressionOperator:
                    var binnaryExpNode = node as BinaryExpressionNode;
                    if (null == binnaryExpNode)
                    {
                        throw new InvalidOperationException();
                    }

                    result.AddRange(GetMultiOperandAddressUsed(binnaryExpNode.LeftNode));
                    result.AddRange(GetMultiOperandAddressUsed(binnaryExpNode.RightNode));

                    break;
                case TokenType.BinaryInstructionOperator:
                    var binnaryInstNode = node as BinaryInstructionNode;
                    if (null == binnaryInstNode)
                    {
                        throw new InvalidOperationException();
                    }

                    result.AddRange(GetMultiOperandAddressUsed(binnaryInstNode.LeftNode));
                    result.AddRange(GetMultiOperandAddressUsed(binnaryInstNode.RightNode));

                    break;
            }

            // Each recursion level removes duplicates, so a subtree that uses the same address
            // twice reports it once.
            return result.Distinct();
        }

        /// <summary>
        /// Find the last index Used in the program
        /// </summary>
        /// <param name="simpleOperandType">operand type</param>
        /// <returns>the last force index</returns>
        private MemoryObject FindLastMemoryIndexUsedInProgram(SimpleOperandType simpleOperandType)
        {
            // A result of -1 means no object of this type is used in the program.
            var lastIndex = _instructionParserEngine.GetLastMemoryObjectUsedInProgram(simpleOperandType);

            if (-1 != lastIndex)
            {
                // Looks the index up in the full configuration collection, not the online-filtered
                // one. First throws if no object carries that index.
                return GetCollection(simpleOperandType, false).First(m => m.Index == lastIndex);
            }
            return null;
        }

        /// <summary>
        /// Returns the configured memory objects of the given type. In online mode only objects
        /// whose Index is below the memory-word allocation's TotalObjectNumber are kept, and all
        /// three types use that same limit. The filter is lazy, so it is evaluated whenever the
        /// caller enumerates the result.
        /// </summary>
        private static IEnumerable<MemoryObject> GetCollection(SimpleOperandType simpleOperandType, bool inOnlineMode)
        {
            var currentProject = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject;
            switch (simpleOperandType)
            {
                case SimpleOperandType.MemoryWord:
                    return inOnlineMode
                               ? currentProject.SoftwareConfiguration.MemoryWords.Where(
                                   mw =>
                                   mw.Index <
                                   currentProject.SoftwareConfiguration.MemoryWordsMemoryAllocation.TotalObjectNumber)
                               : (currentProject.SoftwareConfiguration.MemoryWords);
                case SimpleOperandType.MemoryDoubleWord:
                    return inOnlineMode
                               ? currentProject.SoftwareConfiguration.MemoryDoubleWords.Where(
                                   md =>
                                   md.Index <
                                   currentProject.SoftwareConfiguration.MemoryWordsMemoryAllocation.TotalObjectNumber)
                               : (currentProject.SoftwareConfiguration.MemoryDoubleWords);
                case SimpleOperandType.MemoryFloatWord:
                    return inOnlineMode
                               ? currentProject.SoftwareConfiguration.MemoryFloats.Where(
                                   mf =>
                                   mf.Index <
                                   currentProject.SoftwareConfiguration.MemoryWordsMemoryAllocation.TotalObjectNumber)
                               : (currentProject.SoftwareConfiguration.MemoryFloats);
                default:
                    // Any operand type other than word, double word and float throws.
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Resolves each address to a PLC object and keeps only the MemoryObject results. It
        /// returns the one with the highest Index, or null when the list is empty or nothing
        /// resolves.
        /// </summary>
        private static MemoryObject FindLastMemoryIndexUsedInThisContext(IList<string> addresses)
        {
            if (addresses.Any())
            {
                var memories = new List<MemoryObject>();
                foreach (string address in addresses)
                {
                    var memory = (ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(address, false, true) as MemoryObject);
                    if (null != memory)
                        memories.Add(memory);
                }
                if (memories.Any())
                {
                    // OrderBy is stable, so when several objects share the top index, the one
                    // resolved from the latest address wins.
                    return memories.OrderBy(m => m.Index).Last();
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the text a parent instruction uses for a child. A node carrying a temporary
        /// yields the temporary's name, and a plain operand yields its own text. The temporary
        /// check comes first, so any node with a temporary resolves to it rather than to its
        /// contents.
        /// </summary>
        public static string GetVariable(IInternalParser parser, Node node)
        {
            string variable;
            var tempNode = node as NodeWithTemporaryVariable;
            if (null != tempNode)
            {
                // Get TemoraryVariable associating to this sub expression
                variable = tempNode.TemporaryVariable;

                // Save the temporary address to verify afterwards that it don't conflict with authorized segment
                var memoryObject = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(variable, false, true) as MemoryObject;
                // Stores whatever the lookup and cast return. The final Sets folding in
                // BuildInstructions later removes one of these entries.
                parser.AllTempAddressUsed.Add(memoryObject);
            }

            // Get Variable for the leaf of the Binary Tree (Operand)
            else
            {
                var operandNode = node as OperandNode;
                if (null != operandNode)
                {
                    // Get Value of the Operand
                    variable = operandNode.ToString();
                }
                else
                {
                    // Nodes that neither carry a temporary nor are operands cannot appear as an
                    // argument.
                    throw new InvalidOperationException();
                }
            }

            return variable;
        }

        /// <summary>
        /// Like GetVariable, but it returns the operand type along with the name. For a node
        /// carrying a temporary, it also frees that temporary's addresses from
        /// parser.DictTempAddress. Plain operands are paired with SimpleOperandType.None.
        /// </summary>
        public static KeyValuePair<SimpleOperandType, string> GetTempVariable(IInternalParser parser, Node node)
        {
            KeyValuePair<SimpleOperandType, string> result;
            var tempNode = node as NodeWithTemporaryVariable;
            if (null != tempNode)
            {
                // this address is temporary used, remove it from disticnt temp
                RemoveAddressUsage(tempNode.TemporaryVariable, parser.DictTempAddress);
                result = new KeyValuePair<SimpleOperandType, string>(tempNode.OperandType, tempNode.TemporaryVariable);
            }
            // Get Variable for the leaf of the Binary Tree (Operand)
            else
            {
                var operandNode = node as OperandNode;
                if (null != operandNode)
                {
                    // Get Value of the Operand
                    result = new KeyValuePair<SimpleOperandType, string>(SimpleOperandType.None, operandNode.ToString());
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }

            return result;
        }

        /// <summary>
        /// Works children-first, so every temporary assignment is emitted before the line that
        /// reads it. Only the root call has isLastInstruction true, and all nested calls pass
        /// false. For a tree (a op1 b) op2 c, the inner node emits "T := a op1 b", and the root
        /// then formats op2 with T and c.
        /// </summary>
        private static void BuildInstructions(IInternalParser parser, Node node, IList<string> ResultingInstructions, bool isLastInstruction = true)
        {
            var binExp = node as BinaryExpressionNode;
            if (null != binExp)
            {
                // Get Sub-Instructions of Left member
                BuildInstructions(parser, binExp.LeftNode, ResultingInstructions, false);
                BuildInstructions(parser, binExp.RightNode, ResultingInstructions, false);

                // Get Variable of Left member
                var leftVariable = GetVariable(parser, binExp.LeftNode);

                // Get Variable of Right member
                var rightVariable = GetVariable(parser, binExp.RightNode);

                // Mise en forme de l'instruction
                var formatInstruction = string.Format(binExp.Token.Format(), binExp.Token, leftVariable, rightVariable);

                // A binary expression may end the operation only when its operator is a
                // FunctionWithParenthesis. Any other operator at the root throws.
                if (isLastInstruction)
                {
                    if (binExp.Token.BinaryExpressionOperatorEntityOperator.BaseOperatorType == BaseOperatorType.FunctionWithParenthesis)
                    {
                        ResultingInstructions.Add(formatInstruction);
                        return;
                    }

                    throw new InvalidOperationException();
                }

                // Nested expressions become an assignment into their own temporary, in the shape
                // "temporary := instruction".
                ResultingInstructions.Add(string.Format("{0} {1} {2}", binExp.TemporaryVariable, ":=", formatInstruction));
                return;
            }

            var binIns = node as BinaryInstructionNode;
            if (null != binIns)
            {
                var leftVariable = string.Empty;
                var rightVariable = string.Empty;
                var formatInstruction = string.Empty;

                // When IsSingleBinaryInstruction says true, the children are not expanded and the
                // three strings stay empty until the root branch below sets them.
                var isSingleInstruction = IsSingleBinaryInstruction(binIns, isLastInstruction);

                if (!isSingleInstruction)
                {
                    // Get Sub-Instructions of Left member
                    BuildInstructions(parser, binIns.LeftNode, ResultingInstructions, false);
                    BuildInstructions(parser, binIns.RightNode, ResultingInstructions, false);

                    // Get Variable of Left member
                    leftVariable = GetVariable(parser, binIns.LeftNode);

                    // Get Variable of Right member
                    rightVariable = GetVariable(parser, binIns.RightNode);

                    formatInstruction = string.Format(binIns.Token.Format(), binIns.Token, leftVariable, rightVariable);
                }

                if (isLastInstruction)
                {
                    // A root Sets instruction is given special handling. When both sides are
                    // alone, the node's own ToString is used as the whole instruction.
                    if (binIns.Token.BinaryInstructionOperatorEntityOperator.BinaryInstructionOperator == BinaryInstructionOperator.Sets)
                    {
                        if (binIns.LeftNode.IsAlone && binIns.RightNode.IsAlone)
                        {
                            formatInstruction = binIns.ToString();
                        }
                        else if (binIns.LeftNode.IsAlone)
                        {
                            // When only the left side is alone, the right subtree's last emitted
                            // line, "T := X", is taken back. X is then put directly into the final
                            // instruction in place of T. Last throws if nothing was emitted.
                            var lastInstruction = ResultingInstructions.Last();
                            ResultingInstructions.RemoveAt(ResultingInstructions.Count() - 1);

                            // The folded temporary no longer appears in the output, so its memory
                            // object is dropped from AllTempAddressUsed.
                            parser.AllTempAddressUsed.Remove(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(rightVariable, false, true) as MemoryObject);

                            formatInstruction = string.Format(
                                    binIns.Token.Format(),
                                    binIns.Token,
                                    leftVariable,
                                    new BinaryInstruction(lastInstruction, false).RightOperand.ToString(false));
                        }
                    }

                    ResultingInstructions.Add(formatInstruction);
                    return;
                }

                ResultingInstructions.Add(string.Format("{0} {1} {2}", binIns.TemporaryVariable, ":=", formatInstruction));
                return;
            }
            var unaryNode = node as UnaryNode;
            if (null != unaryNode)
            {
                // Arguments are expanded in order, so their temporaries are assigned left to right
                // before the unary line.
                foreach (var item in unaryNode.ArgumentNode)
                {
                    BuildInstructions(parser, item, ResultingInstructions, false);
                }

                var argfinal = new List<object> { unaryNode.Token.ToString() };
                foreach (var item in unaryNode.ArgumentNode)
                {
                    // Get Variable of argument's node
                    argfinal.Add(GetVariable(parser, item));
                }

                // Format placeholder {0} is the token text, and {1} onward are the argument
                // variables in order.
                var formatInstruction = string.Format(unaryNode.Token.Format(), argfinal.ToArray());

                if (isLastInstruction)
                {
                    ResultingInstructions.Add(formatInstruction);
                    return;
                }

                ResultingInstructions.Add(string.Format("{0} {1} {2}", unaryNode.TemporaryVariable, ":=", formatInstruction));
                return;
            }

            // An operand with a temporary copies itself into that temporary when nested, or stands
            // alone as the final line at the root.
            var operandNode = node as OperandNodeWithTemporaryVariable;
            if (null != operandNode)
            {
                var formatInstruction = operandNode.ToString();

                if (isLastInstruction)
                {
                    ResultingInstructions.Add(formatInstruction);
                    return;
                }

                ResultingInstructions.Add(string.Format("{0} {1} {2}", operandNode.TemporaryVariable, ":=", formatInstruction));
                return;
            }

            var operandNode2 = node as OperandNode;
            // A plain operand emits nothing, because its parent reads its text directly through
            // GetVariable.
            if (null != operandNode2)
            {
                return;
            }

            // Any other node type throws.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Expands the temporary into the simple addresses it covers, using the true flag. Each
        /// address is filed under its operand type, and addresses already listed are skipped. An
        /// address whose type was not seeded by ManageTempMemoryUsageInOperation throws.
        /// </summary>
        private static void AddAddressUsage(string temporaryVariable, Dictionary<SimpleOperandType, List<string>> dictTempAddress)
        {
            foreach (var item in MultiOperandHelper.GetSimpleOperandAddressUsed(temporaryVariable, true))
            {
                var type = OperandTypeHelpers.ItsOperandType(item);

                if (dictTempAddress.ContainsKey(type))
                {
                    if (!dictTempAddress[type].Contains(item))
                    {
                        dictTempAddress[type].Add(item);
                    }
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// The reverse of AddAddressUsage. Addresses not currently listed are ignored, and an
        /// unseeded type still throws.
        /// </summary>
        private static void RemoveAddressUsage(string temporaryVariable, Dictionary<SimpleOperandType, List<string>> dictTempAddress)
        {
            foreach (var item in MultiOperandHelper.GetSimpleOperandAddressUsed(temporaryVariable, true))
            {
                var type = OperandTypeHelpers.ItsOperandType(item);

                if (dictTempAddress.ContainsKey(type))
                {
                    if (dictTempAddress[type].Contains(item))
                    {
                        dictTempAddress[type].Remove(item);
                    }
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }
    }
}

/*
 * Converts the instruction child nodes of one XML section into RungEntity objects for the given
 * POU, using two passes over the same node list. The first pass builds no rungs. It records node
 * indexes to skip, stores rebuilt text for UDF call lines, and copies loop counter, start, step
 * and end values into ForLabelRelation objects found through the loop labels. The second pass
 * reads the surviving ListInstruction nodes, rewrites each line, collapses MULTIOP groups into one
 * expression and starts a new rung when an opening keyword appears, unless a label, step, block or
 * IF/ELSE/FOR context keeps the lines together. The finished rungs are then appended to an
 * IlLadderPou or handed with the parsed step to ManageRungsForGrafcetSteps, and each THEN line
 * turns an earlier LD 1 line into an IF line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Practices.Prism;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Upload;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using InstructionConstants = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionConstants;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    public partial class TwidoProjectHelper
    {
        /// <summary>
        /// Returns the rungs built from node. For an IlLadderPou they are also added to its
        /// RungEntities. For a GrafcetPou the step read from the section is added to its Elements.
        /// sectionNumber is used only by the first-rung check of the mast section and by the
        /// Grafcet step. multiOperandInstructionsUpload may be null, and then no rung or temp
        /// address is registered. plcObjects is only passed on to Builder.
        /// </summary>
        private static List<RungEntity> ExtractAllRungs(XmlNode node, ProjectDescriptor projectDescriptor, ProgramOrganizationUnits parentPou, int sectionNumber, IMultiOperandInstructionsUpload multiOperandInstructionsUpload, IInstructionValidatorManager instructionValidatorManager, PlcObjects plcObjects = null)
        {
            // The rung being filled. Each time a rung is closed it is added to rungEntities and
            // replaced by a new empty one. The last open rung is added after the loop.
            var rung = new RungEntity { Name = string.Empty };
            // Starts true when the second child node already opens a UDFB-type block. While this
            // flag is true, an LD line does not open a new rung. The check reads the raw
            // InnerText, not the formatted text.
            var hasFbBlkInLoop = node.ChildNodes.Count > 1 && node.ChildNodes[1].InnerText.StartsWith(InstructionConstants.UserFunctionBlockInstruction);
            // Stays true until the first rung opener or bracket line is seen, so that the first
            // opener does not close the still-empty initial rung.
            var firstRungKeyword = true;
            // Set by a label or Grafcet step line so that the opener that follows stays in the
            // same rung as the label. It is cleared by any other stored line that is not a
            // comment.
            var labelKeyWord = false;
            // Stays true while only END, comment or SR lines have been seen. When not uploading,
            // END closes the rung only after this flag has been cleared.
            var initBlockKeyWord = true;
            // Never reset inside this method. After the first transition line, every later line of
            // the section is stored as transition code instead of rung code.
            var rungHasSomeTransition = false;
            var hasNetworkInInstLib = false;
            var isPeriodicPou = parentPou is PeriodicPou;
            // True for Subroutine instances that are not PeriodicPou. During upload such POUs
            // store every line, including the final END, without the block-after-header placement
            // check.
            var isSubroutinePou = parentPou is Subroutine && (!isPeriodicPou);
            var isGrafcetPou = parentPou is GrafcetPou;
            // True while lines are being collected between an opening and a closing MULTIOP
            // marker.
            var isInMultiOperation = false;
            // Toggled by each MultiFb line. While it is true, rung openers never close the current
            // rung and hasFbBlkInLoop follows its value.
            var hasMultifunctionBlock = false;

            // The type is chosen by the exact runtime type, not by inheritance. The PeriodicPou
            // test is not part of the else-if chain, but a PeriodicPou matches none of the later
            // tests, so it keeps Fast. Any other type stays Other, which makes the temp-address
            // switch below throw NotImplementedException if a MULTIOP expression is added for it.
            var pouType = IlLadderPouType.Other;
            if (parentPou.GetType() == typeof(PeriodicPou))
            {
                pouType = IlLadderPouType.Fast;
            }
            if (parentPou.GetType() == typeof(EventPou))
            {
                pouType = IlLadderPouType.Event;
            }
            else if (parentPou.GetType() == typeof(FreePou))
            {
                pouType = IlLadderPouType.FreeIlLadderPou;
            }
            else if (parentPou.GetType() == typeof(UserFunctionPou))
            {
                pouType = IlLadderPouType.Udf;
            }
            else if (parentPou.GetType() == typeof(UserFunctionBlockPou))
            {
                pouType = IlLadderPouType.Udfb;
            }
            else if (parentPou.GetType() == typeof(IlLadderPou) || parentPou.GetType() == typeof(GrafcetPou))
            {
                // GrafcetPou shares the Mast category, so its MULTIOP temp addresses go to the
                // mast/free registration.
                pouType = IlLadderPouType.Mast;
            }

            // Buffer of the lines between MULTIOP markers. It survives across loop iterations and
            // is cleared once Builder has consumed it.
            var inPouMultiOperationLines = new List<string>();

            var rungEntities = new List<RungEntity>();

            // One step per call. It is filled from the step header line of a Grafcet section, and
            // its Id keys the transition code collected in _dictionaryStepIdTransitionCode.
            var grafcetStepStep = new GrafcetNodeStep(0, 0, 0);

            // Node indexes that the second pass skips completely, so they change no flag and add
            // no line. The same index may be added twice, which is harmless because only Contains
            // is used.
            var rungsToDelete = new List<int>();

            // Maps the node index of a UDF call line to the rebuilt call text that replaces that
            // line in the second pass.
            var labelCallerReplacementCache = new Dictionary<int, string>();

            // First pass. It only fills rungsToDelete and labelCallerReplacementCache and writes
            // ForLabelRelation values. No rung is touched here.
            for (var i = 0; i < node.ChildNodes.Count; i++) //loop begins from 0
            {
                var currentNode = node.ChildNodes[i];
                string newLineOfCode = currentNode.InnerText;
                // Formatted only for the prefix tests of this pass. The second pass reads
                // InnerText again.
                newLineOfCode = FormatInstruction(newLineOfCode);

                // Tracked here as well. The value left at the end of this pass is the starting
                // value for the second pass.
                if (newLineOfCode.StartsWith(InstructionConstants.UserFunctionBlockInstruction))
                {
                    hasNetworkInInstLib = true;
                }

                if (newLineOfCode.StartsWith(InstructionConstants.UserFunctionEndBlockInstruction))
                {
                    hasNetworkInInstLib = false;
                }

                //Manage UDFCALL parsing
                if (udfCallRegex.IsMatch(newLineOfCode))
                {
                    // The key comes from the udfIndex group of udfCallRegex, and int.Parse throws
                    // if that text is not an integer. Call lines whose key is not in
                    // _udfFunctionCall are left unchanged.
                    int udfCallKey = int.Parse(udfCallRegex.Match(newLineOfCode).Groups[udfIndex].Value);
                    if (_udfFunctionCall.ContainsKey(udfCallKey))
                    {
                        UserFunctionCall udfCall = _udfFunctionCall[udfCallKey];
                        var argsIndexes = new List<string>();
                        //get argument of UDF function in nodes
                        if (udfCall.ParametersCount > 0)
                        {
                            // The arguments are the ParametersCount nodes just before the call, in
                            // order. With ParametersCount 2 at i = 10, nodes 8 and 9 are converted
                            // with ConvertFromCompiloAddress and marked for deletion.
                            for (int j = i - udfCall.ParametersCount; j < i; j++)
                            {
                                argsIndexes.Add(UserFunctionCodeGenerator.ConvertFromCompiloAddress(udfCall.UserFunctionPou, node.ChildNodes[j].InnerText));
                                rungsToDelete.Add(j);
                            }
                        }
                        // argsIndexes ends up ordered as arguments, then the call line, then the
                        // return values. BuildFromUdfCallExpression receives them in that order.
                        argsIndexes.Add(newLineOfCode);

                        //get return value of UDF function in nodes
                        if (udfCall.ReturnValueCount > 0)
                        {
                            // Return values are the nodes right after the call. With
                            // ReturnValueCount 1 at i = 10, only node 11 is taken and deleted.
                            for (int j = i + 1; j < i + 1 + udfCall.ReturnValueCount; j++)
                            {
                                argsIndexes.Add(UserFunctionCodeGenerator.ConvertFromCompiloAddress(udfCall.UserFunctionPou, node.ChildNodes[j].InnerText));
                                rungsToDelete.Add(j);
                            }
                        }

                        var newUdfLd = BuildFromUdfCallExpression(instructionValidatorManager, projectDescriptor, argsIndexes);
                        // The call line itself is not deleted. Its index keeps the rebuilt text,
                        // which replaces the line in the second pass.
                        labelCallerReplacementCache.Add(i, newUdfLd);
                    }
                }
                else if (newLineOfCode.StartsWith(InstructionConstants.StartLabelText) || newLineOfCode.StartsWith(InstructionConstants.JumpInstruction) || newLineOfCode.StartsWith(InstructionConstants.JumpConditionalInstruction))
                {
                    // Label definitions, JMP and JMPC lines are all matched against the same
                    // regex. Lines without a "number" group match are ignored.
                    var labelMatch = InstructionConstants.LabelDefinitionRegex.Match(newLineOfCode);
                    if (labelMatch.Success)
                    {
                        var labelIndex = int.Parse(labelMatch.Groups["number"].Value);
                        // SingleOrDefault throws InvalidOperationException if two relations share
                        // this label number.
                        var currentLoopCondLabelRelation = projectDescriptor.SoftwareConfiguration.LoopCondLabelRelations.SingleOrDefault(x => x.Label == labelIndex);
                        if (currentLoopCondLabelRelation != null)
                        {
                            // Only loop relations are handled. Other relation types leave the
                            // surrounding nodes untouched.
                            if (currentLoopCondLabelRelation.Type == ProgramElementTypes.While || currentLoopCondLabelRelation.Type == ProgramElementTypes.RepeatUntil || currentLoopCondLabelRelation.Type == ProgramElementTypes.For || currentLoopCondLabelRelation.Type == ProgramElementTypes.EndFor)
                            {
                                // If the node after the label is a BLK or UDFB-type line, the LD 1
                                // check moves one node further. For example, at i = 5 with node 6
                                // "BLK ..." and node 7 "LD ... 1", node 7 is the one deleted.
                                // Count >= i + 2 makes sure node i + 1 exists.
                                var hasDeclarationOffset = node.ChildNodes.Count >= i + 1 + 1 &&
                                                           (node.ChildNodes[i + 1].InnerText.StartsWith(InstructionConstants.BlockInstruction, StringComparison.InvariantCultureIgnoreCase) ||
                                                            node.ChildNodes[i + 1].InnerText.StartsWith(InstructionConstants.UserFunctionBlockInstruction, StringComparison.InvariantCultureIgnoreCase));

                                var offsetTest = hasDeclarationOffset ? 1 : 0;

                                if (node.ChildNodes.Count > i + 1 + offsetTest)
                                {
                                    // A line is treated as a bare LD 1 when it starts with
                                    // LoadInstruction and ends with " 1", using a case-insensitive
                                    // comparison.
                                    if (node.ChildNodes[i + 1 + offsetTest].InnerText.StartsWith(InstructionConstants.LoadInstruction, StringComparison.InvariantCultureIgnoreCase) &&
                                        node.ChildNodes[i + 1 + offsetTest].InnerText.EndsWith(" 1", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        rungsToDelete.Add(i + 1 + offsetTest); //useless <LD 1>
                                    }
                                }
                                // A While label must have a RepeatUntil relation with the same
                                // Index, or InvalidOperationException is thrown. The node before
                                // the label is deleted only if it is a JMP whose text ends with
                                // that RepeatUntil label.
                                if (currentLoopCondLabelRelation.Type == ProgramElementTypes.While)
                                {
                                    var attachedRepeatUntilLoop = projectDescriptor.SoftwareConfiguration.LoopCondLabelRelations.SingleOrDefault(x => x.Index == currentLoopCondLabelRelation.Index && x.Type == ProgramElementTypes.RepeatUntil);
                                    if (attachedRepeatUntilLoop != null)
                                    {
                                        var jmpLabel = i > 0 ? node.ChildNodes[i - 1].InnerText : string.Empty;
                                        if (i > 0 && jmpLabel.StartsWith(InstructionConstants.JumpInstruction, StringComparison.InvariantCultureIgnoreCase) && jmpLabel.EndsWith(string.Format("{0}{1}", InstructionConstants.StartLabelText, attachedRepeatUntilLoop.Label), StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            rungsToDelete.Add(i - 1); //useless jump to repeat
                                        }
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException();
                                    }
                                }
                                else if (currentLoopCondLabelRelation.Type == ProgramElementTypes.RepeatUntil)
                                {
                                    // For a RepeatUntil label, node i + 2 is deleted when it is
                                    // exactly NopInstruction. Count >= i + 3 makes sure that node
                                    // exists.
                                    if (node.ChildNodes.Count >= i + 2 + 1 && (node.ChildNodes[i + 2].InnerText.Equals(InstructionConstants.NopInstruction, StringComparison.InvariantCultureIgnoreCase)))
                                    {
                                        rungsToDelete.Add(i + 2); //useless <NOP> inserted in twido after repeat
                                    }
                                }
                                else if (currentLoopCondLabelRelation.Type == ProgramElementTypes.For)
                                {
                                    // The For label relies on six helper lines at fixed positions
                                    // before it, i - 6 to i - 1. When i < 6 or the relation is not
                                    // a ForLabelRelation, nothing is deleted. A missing EndFor
                                    // relation with the same Index throws.
                                    var forLoop = currentLoopCondLabelRelation as ForLabelRelation;
                                    if (forLoop != null && i >= 6)
                                    {
                                        var attachedEndForLoop = projectDescriptor.SoftwareConfiguration.LoopCondLabelRelations.SingleOrDefault(x => x.Index == forLoop.Index && x.Type == ProgramElementTypes.EndFor);
                                        if (attachedEndForLoop != null)
                                        {
                                            // Each of the six positions is tested on its own, so
                                            // only the lines that match their expected shape are
                                            // deleted and the others stay in the program.
                                            if (node.ChildNodes[i - 6].InnerText.StartsWith(InstructionConstants.LoadInstruction, StringComparison.InvariantCultureIgnoreCase) && node.ChildNodes[i - 6].InnerText.EndsWith(" 1", StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                rungsToDelete.Add(i - 6); //useless <LD 1>
                                            }
                                            if (node.ChildNodes[i - 5].InnerText.Equals(InstructionConstants.MultiOp, StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                rungsToDelete.Add(i - 5); //useless <MULTIOP>
                                            }
                                            if (node.ChildNodes[i - 4].InnerText.StartsWith("AND", StringComparison.InvariantCultureIgnoreCase) &&
                                                node.ChildNodes[i - 4].InnerText.EndsWith(" 1", StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                rungsToDelete.Add(i - 4); //useless AND [1]
                                            }
                                            // Node i - 3 is expected to be the bracketed
                                            // assignment of the start value. The text on the left
                                            // of BinaryOperatorSets becomes LoopCounter and the
                                            // text on the right becomes StartValue. Both are read
                                            // by the EndFor branch.
                                            if (node.ChildNodes[i - 3].InnerText.Contains(InstructionConstants.BinaryOperatorSets))
                                            {   //Search for loopCounter and start value
                                                var loopCounterGroup = "loopCounter";
                                                var startValueGroup = "startValue";
                                                // ReSharper disable once UseStringInterpolation
                                                var pattern = string.Format(@"\[\s*(?<{0}>(.*))\s*{1}\s*(?<{2}>(.*))\s*\]", loopCounterGroup, InstructionConstants.BinaryOperatorSets, startValueGroup);
                                                var repeatRegex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                                                var match = repeatRegex.Match(node.ChildNodes[i - 3].InnerText);
                                                if (match.Success)
                                                {
                                                    // The EndFor branch builds its regexes from
                                                    // LoopCounter. Since i only grows, it sees this
                                                    // value only if the For label appears at a lower
                                                    // node index than its EndFor label.
                                                    forLoop.LoopCounter = match.Groups[loopCounterGroup].Value;
                                                    forLoop.StartValue = match.Groups[startValueGroup].Value;
                                                    rungsToDelete.Add(i - 3); //useless store instruction has been extracted      
                                                }
                                            }
                                            if (node.ChildNodes[i - 2].InnerText.Equals(InstructionConstants.MultiOp, StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                rungsToDelete.Add(i - 2); //useless <MULTIOP>
                                            }
                                            // Text of a jump target, StartLabelText followed by
                                            // the EndFor label number, checked against the end of
                                            // the JMP line at i - 1.
                                            var pattern2 = string.Format("{0}{1}", InstructionConstants.StartLabelText, attachedEndForLoop.Label);
                                            if (node.ChildNodes[i - 1].InnerText.StartsWith(InstructionConstants.JumpInstruction, StringComparison.InvariantCultureIgnoreCase) && node.ChildNodes[i - 1].InnerText.EndsWith(pattern2, StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                rungsToDelete.Add(i - 1); //useless jump to begin loop
                                            }
                                        }
                                        else
                                        {
                                            throw new InvalidOperationException();
                                        }
                                    }
                                }
                                else if (currentLoopCondLabelRelation.Type == ProgramElementTypes.EndFor)
                                {
                                    // EndFor needs four nodes before the label and two after it.
                                    // Otherwise, or when no ForLabelRelation shares its Index,
                                    // InvalidOperationException is thrown. More than one match
                                    // also throws, through SingleOrDefault.
                                    if (i >= 4 && node.ChildNodes.Count >= i + 2 + 1)
                                    {
                                        var forLoop = projectDescriptor.SoftwareConfiguration.LoopCondLabelRelations.OfType<ForLabelRelation>().SingleOrDefault(x => x.Index == currentLoopCondLabelRelation.Index);
                                        if (forLoop != null)
                                        {
                                            // Nodes i - 4 to i - 1 are expected to be MULTIOP, AND
                                            // 1, the counter update and MULTIOP. Each one is
                                            // deleted only if it has that shape.
                                            if (node.ChildNodes[i - 4].InnerText.Equals(InstructionConstants.MultiOp, StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                rungsToDelete.Add(i - 4); //useless <MULTIOP>
                                            }
                                            if (node.ChildNodes[i - 3].InnerText.StartsWith("AND", StringComparison.InvariantCultureIgnoreCase) && node.ChildNodes[i - 3].InnerText.EndsWith(" 1", StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                rungsToDelete.Add(i - 3); //useless AND [1]
                                            }
                                            if (node.ChildNodes[i - 2].InnerText.Contains(InstructionConstants.BinaryOperatorSets))
                                            {   //Search for incrementation parameters
                                                var incrementationSignGroup = "incrementationSign";
                                                var incrementationValueGroup = "incrementationValue";
                                                // ReSharper disable once UseStringInterpolation
                                                var pattern = string.Format(@"\[\s*" + forLoop.LoopCounter + @"\s*" + InstructionConstants.BinaryOperatorSets + @"\s*" + forLoop.LoopCounter + @"\s*(?<{0}>(\-|\+))\s*(?<{1}>(.*))\s*\]", incrementationSignGroup, incrementationValueGroup);
                                                var repeatRegex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                                                var match = repeatRegex.Match(node.ChildNodes[i - 2].InnerText);
                                                if (match.Success)
                                                {
                                                    var sign = match.Groups[incrementationSignGroup].Value;
                                                    var value = match.Groups[incrementationValueGroup].Value;
                                                    int result;
                                                    // The step is stored signed. With "- 2" the step
                                                    // becomes "-2" and with "- %MW5" it becomes "-%MW5";
                                                    // with "+ 2" the text is kept without its sign.
                                                    if (int.TryParse(value, out result) && sign.Equals(InstructionConstants.BinaryArithmeticMinus, StringComparison.InvariantCultureIgnoreCase))
                                                    {
                                                        forLoop.IncrementationStep = (result * -1).ToString();
                                                    }
                                                    else
                                                    {
                                                        forLoop.IncrementationStep = sign.Equals(InstructionConstants.BinaryArithmeticMinus, StringComparison.InvariantCultureIgnoreCase) ? sign + value : value;
                                                    }
                                                    rungsToDelete.Add(i - 2); //useless store instruction has been extracted      
                                                }
                                            }
                                            if (node.ChildNodes[i - 1].InnerText.Equals(InstructionConstants.MultiOp, StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                rungsToDelete.Add(i - 1); //useless <MULTIOP>
                                            }
                                            // Node i + 1 must be the loop test "LD [ counter cmp
                                            // end ]". Two-character comparators come first in the
                                            // alternation, so "<=" is captured whole rather than
                                            // as "<".
                                            if (node.ChildNodes[i + 1].InnerText.StartsWith(InstructionConstants.LoadInstruction, StringComparison.InvariantCultureIgnoreCase))
                                            {   //Search for end value parameters
                                                var signGroup = "sign";
                                                var endValueGroup = "endValue";
                                                // ReSharper disable once UseStringInterpolation
                                                var pattern = string.Format(@"LD\s*\[\s*" + forLoop.LoopCounter + @"\s*(?<{0}>(>=|<=|<>|>|<|=))\s*(?<{1}>(.*))\s*\]", signGroup, endValueGroup);
                                                var repeatRegex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                                                var match = repeatRegex.Match(node.ChildNodes[i + 1].InnerText);
                                                if (match.Success)
                                                {
                                                    // Sign receives the comparator and EndValue receives
                                                    // the text after it, up to the closing bracket.
                                                    forLoop.Sign = match.Groups[signGroup].Value;
                                                    forLoop.EndValue = match.Groups[endValueGroup].Value;
                                                    rungsToDelete.Add(i + 1); //useless <LD value>
                                                }
                                            }
                                            var pattern3 = string.Format("{0}{1}", InstructionConstants.StartLabelText, forLoop.Label);
                                            // Node i + 2 is the conditional jump back to the For
                                            // label. It is deleted only when its text ends with
                                            // that label.
                                            if (node.ChildNodes[i + 2].InnerText.StartsWith(InstructionConstants.JumpConditionalInstruction, StringComparison.InvariantCultureIgnoreCase) && node.ChildNodes[i + 2].InnerText.EndsWith(pattern3, StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                rungsToDelete.Add(i + 2); //useless conditional jump to label (forLoop management)
                                            }
                                        }
                                        else
                                        {
                                            throw new InvalidOperationException();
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
                }
            }

            // udfbParent is set when the POU is a UserFunctionBlockPou. Compilo address conversion
            // below runs only when the POU is a UserFunctionPou and is not also a
            // UserFunctionBlockPou.
            UserFunctionPou udfParent = parentPou as UserFunctionPou;
            UserFunctionBlockPou udfbParent = parentPou as UserFunctionBlockPou;

            //Management of real instructions
            for (int j = 0; j < node.ChildNodes.Count; j++)
            {
                var currentNode = node.ChildNodes[j];

                if (!rungsToDelete.Contains(j))
                {
                    // Only ListInstruction elements are processed. Any other child node is
                    // ignored.
                    if (currentNode.Name == "ListInstruction")
                    {
                        var isOneInstructionWithParenthesis = false;
                        var firstInstructionParenthesisClosed = false;
                        var inPouMultiOperationLinesTemp = new List<string>();
                        // newLineOfCode keeps the normalized text used for keyword tests.
                        // newLineOfCode2, set below, is the text actually stored in the rung.
                        var newLineOfCode = currentNode.InnerText;


                        // Pretreatment of instruction text
                        newLineOfCode = ConvertToLoopOrCond(projectDescriptor.SoftwareConfiguration.LoopCondLabelRelations, newLineOfCode);
                        if (labelCallerReplacementCache.ContainsKey(j))
                        {
                            newLineOfCode = labelCallerReplacementCache[j];
                        }
                        if (udfParent != null && udfbParent == null)
                        {
                            newLineOfCode = UserFunctionCodeGenerator.ConvertFromCompiloAddress(udfParent, newLineOfCode);
                        }

                        //Check and format instruction with parenthesis
                        if (newLineOfCode.StartsWith("[") &&
                            newLineOfCode.EndsWith("]"))
                        {
                            isOneInstructionWithParenthesis = true;
                            newLineOfCode = Utils.ReplaceFirstOccurrence(newLineOfCode, "[", "");
                            newLineOfCode = Utils.ReplaceLastOccurrence(newLineOfCode, "]", "");
                        }
                        // The text is formatted again, parsed by BinaryInstruction and written
                        // back through ToString(false), then trimmed. This gives the same spelling
                        // for the keyword tests that follow.
                        var binaryInstruction = new BinaryInstruction(instructionValidatorManager, FormatInstruction(newLineOfCode), false);
                        newLineOfCode = binaryInstruction.ToString(false).Trim();
                        if (isOneInstructionWithParenthesis)
                        {
                            newLineOfCode = string.Format("[ {0} ]", newLineOfCode);
                        }

                        var newLineOfCode2 = newLineOfCode;
                        // Each entry of instructionsConverted is applied in turn to the stored
                        // text, never to newLineOfCode.
                        foreach (var two in instructionsConverted)
                        {
                            newLineOfCode2 = Utils.ConvertBackTwoCharsIntoGuid(two.ConvertedExpression, newLineOfCode2);
                        }

                        // The Ordinal prefix test opens the transition mode. From then on every
                        // processed line is appended under the current step Id and skips all rung
                        // logic, including MULTIOP handling.
                        if (newLineOfCode2.StartsWith(InstructionConstants.TransitionInstruction, StringComparison.Ordinal) || rungHasSomeTransition)
                        {
                            // ReSharper disable once RedundantAssignment
                            rungHasSomeTransition = true;
                            if (_dictionaryStepIdTransitionCode.ContainsKey(grafcetStepStep.Id))
                            {
                                _dictionaryStepIdTransitionCode[grafcetStepStep.Id].Add(newLineOfCode2);
                            }
                            else
                            {
                                _dictionaryStepIdTransitionCode.Add(grafcetStepStep.Id, new List<string> { newLineOfCode2 });
                            }
                        }
                        else
                        {
                            // Example: MULTIOP, A, B, MULTIOP. The first marker sees an empty
                            // buffer, sets isInMultiOperation and is skipped. A and B are buffered
                            // and skipped. The second marker finds a count of 3, so it builds one
                            // expression from all four lines, stores it in newLineOfCode2 and
                            // continues as a normal line.
                            if (newLineOfCode.StartsWith(InstructionConstants.MultiOp, StringComparison.Ordinal))
                            {
                                isInMultiOperation = inPouMultiOperationLines.Count == 0;
                                inPouMultiOperationLines.Add(InstructionConstants.MultiOp);
                                if (isInMultiOperation)
                                {
                                    continue;
                                }
                                var operationInstructionBuilder = new Builder(instructionValidatorManager, false);
                                newLineOfCode2 = operationInstructionBuilder.BuildExpression(inPouMultiOperationLines, false, plcObjects);
                                inPouMultiOperationLines.Clear();

                                // The temporary addresses used by the built expression are kept,
                                // so they can be registered once the expression line is stored.
                                inPouMultiOperationLinesTemp.AddRange(operationInstructionBuilder.TempAddresses);
                                // Marks this line as a built MULTIOP expression, which allows the
                                // temp-address registration below.
                                firstInstructionParenthesisClosed = true;
                            }
                            else if (isInMultiOperation)
                            {
                                // Buffered lines are the converted text, not the raw node text.
                                inPouMultiOperationLines.Add(newLineOfCode2);
                                continue;
                            }

                            if (newLineOfCode.StartsWith(InstructionConstants.UserFunctionBlockInstruction))
                            {
                                hasNetworkInInstLib = true;
                            }

                            if (newLineOfCode.StartsWith(InstructionConstants.UserFunctionEndBlockInstruction))
                            {
                                hasNetworkInInstLib = false;
                            }

                            // Any line other than END, a comment or an SR-prefixed line ends the
                            // initial block.
                            if (!newLineOfCode.Equals("END", StringComparison.Ordinal) &&
                                !newLineOfCode.StartsWith(CommentStartString) &&
                                !newLineOfCode.StartsWith("SR"))
                            {
                                initBlockKeyWord = false;
                            }

                            // An opening MultiFb registers the current rung Id, which is the rung
                            // that the following block lines will join, because no split can
                            // happen while the flag is set.
                            if (newLineOfCode.Equals(InstructionConstants.MultiFb, StringComparison.Ordinal))
                            {
                                hasMultifunctionBlock = !hasMultifunctionBlock;
                                hasFbBlkInLoop = hasMultifunctionBlock;
                                if (hasMultifunctionBlock && multiOperandInstructionsUpload != null)
                                {
                                    multiOperandInstructionsUpload.RegisterRungWithMultiFunctionBlocks(rung.Id);
                                }
                            }

                            // Indexed block lines keep their opening prefix for the keyword tests,
                            // but the stored text becomes BlockInstruction plus an address built
                            // from the text inside the first pair of brackets. For "X[abc]", the
                            // group captures "abc".
                            if (newLineOfCode.StartsWith(InstructionConstants.BlockIndexedInstruction, StringComparison.Ordinal))
                            {
                                var match = Regex.Match(newLineOfCode, @"[^\[]*\[([^\]]*)\][^\]]*");
                                var builder = new Builder(instructionValidatorManager, false);
                                newLineOfCode2 = string.Format("{0} {1}", InstructionConstants.BlockInstruction, builder.BuildTemplateFunctionBlockAdress(match.Groups[1].Value, plcObjects));
                            }

                            // Rung openers. LD opens a rung only outside a block. THEN opens one
                            // only before the first opener or bracket line.
                            if ((!hasFbBlkInLoop && newLineOfCode.StartsWith(InstructionConstants.LoadInstruction, StringComparison.Ordinal)) ||
                                newLineOfCode.StartsWith(InstructionConstants.BlockInstruction, StringComparison.Ordinal) ||
                                newLineOfCode.StartsWith(InstructionConstants.UserFunctionBlockInstruction, StringComparison.Ordinal) ||
                                newLineOfCode.StartsWith(InstructionConstants.BlockIndexedInstruction, StringComparison.Ordinal) ||
                                newLineOfCode.StartsWith(InstructionConstants.StartLabelText, StringComparison.Ordinal) ||
                                newLineOfCode.StartsWith(InstructionConstants.JumpInstruction + " ", StringComparison.Ordinal) ||
                                newLineOfCode.StartsWith(InstructionConstants.GrafectStep, StringComparison.Ordinal) ||
                                newLineOfCode.StartsWith(InstructionConstants.GrafectInitStep, StringComparison.Ordinal) ||
                                InstructionConstants.IfRegex.IsMatch(newLineOfCode) ||
                                (firstRungKeyword && InstructionConstants.ThenRegex.IsMatch(newLineOfCode)) ||
                                InstructionConstants.ElseRegex.IsMatch(newLineOfCode) ||
                                InstructionConstants.ForRegex.IsMatch(newLineOfCode))
                            {
                                // Marks IF, ELSE and FOR openers. Inside a UDFB-type block these
                                // do not close the current rung.
                                var isNetworkInstructionInstLibLine = newLineOfCode.StartsWith(InstructionConstants.IfInstruction) ||
                                                                      newLineOfCode.StartsWith(InstructionConstants.ElseInstruction) ||
                                                                      newLineOfCode.StartsWith(InstructionConstants.ForInstruction);

                                // The first opener adds to the initial rung instead of closing it.
                                if (firstRungKeyword)
                                {
                                    firstRungKeyword = false;
                                }
                                else
                                {
                                    // True when the last stored line is an IF, ELSE or FOR header
                                    // that also matches its regex. The opener then joins the
                                    // header's rung instead of starting a new one.
                                    var mustSplitFirst = rung.InstructionLines.Any() && (
                                                                                        (rung.InstructionLines.Last().InstructionLine.StartsWith(InstructionConstants.IfInstruction) &&
                                                                                         InstructionConstants.IfRegex.IsMatch(rung.InstructionLines.Last().InstructionLine)) ||
                                                                                        (rung.InstructionLines.Last().InstructionLine.StartsWith(InstructionConstants.ElseInstruction) &&
                                                                                         InstructionConstants.ElseRegex.IsMatch(rung.InstructionLines.Last().InstructionLine)) ||
                                                                                        (rung.InstructionLines.Last().InstructionLine.StartsWith(InstructionConstants.ForInstruction) &&
                                                                                         InstructionConstants.ForRegex.IsMatch(rung.InstructionLines.Last().InstructionLine)));
                                    var isNetworkBlkInstruction = hasNetworkInInstLib && isNetworkInstructionInstLibLine;

                                    // A split is suppressed right after a label or step line,
                                    // inside a MultiFb group, for UDFB-type openers, after a loop
                                    // or condition header, and for IF, ELSE or FOR inside a
                                    // UDFB-type block. For example, the LD after "%L5:" stays in
                                    // the label's rung.
                                    if (!labelKeyWord && !hasMultifunctionBlock && (!newLineOfCode.StartsWith(InstructionConstants.UserFunctionBlockInstruction)) && !mustSplitFirst && !isNetworkBlkInstruction)
                                    {
                                        rungEntities.Add(rung);
                                        rung = new RungEntity
                                        {
                                            Name = string.Empty
                                        };
                                    }
                                }

                                if (newLineOfCode.StartsWith(InstructionConstants.StartLabelText))
                                {
                                    labelKeyWord = true;
                                    // The label is the text before the first colon.
                                    rung.Label = newLineOfCode.Split(':')[0];
                                }
                                else if (newLineOfCode.StartsWith(InstructionConstants.GrafectStep) || newLineOfCode.StartsWith(InstructionConstants.GrafectInitStep))
                                {
                                    labelKeyWord = true;
                                    if (isGrafcetPou)
                                    {
                                        // A step header must split on spaces into exactly four
                                        // tokens: marker, step number, row and column. A two-token
                                        // line ending in GrafectPostSuffix returns the rungs
                                        // closed so far at once, without the open rung, without
                                        // attaching anything to the POU and without the THEN
                                        // rewrite.
                                        var splittedLine = newLineOfCode.Split(' ');
                                        if (splittedLine.Count() != 4)
                                        {
                                            if (splittedLine.Count() == 2 && splittedLine[1].Equals(InstructionConstants.GrafectPostSuffix))
                                            {
                                                //bug in twido 3.2 need to ensure than code is 100% valid
                                                return rungEntities;
                                            }
                                            throw new InvalidOperationException(string.Format("The first line of grafcet step must have 4 parameters : {0}", newLineOfCode));
                                        }

                                        int stepNumber;
                                        int row;
                                        int column;

                                        // All three numbers are parsed with the invariant culture.
                                        // If any of them fails to parse, InvalidOperationException
                                        // is thrown.
                                        var numberRetreived = int.TryParse(splittedLine[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out stepNumber);
                                        var rowRetreived = int.TryParse(splittedLine[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out row);
                                        var columnRetreived = int.TryParse(splittedLine[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out column);

                                        if (numberRetreived && rowRetreived && columnRetreived)
                                        {
                                            // Only a first token equal to "=*=" marks the initial
                                            // step. The numbers go onto the single
                                            // grafcetStepStep.
                                            grafcetStepStep.IsInitialStep = splittedLine[0].Equals("=*=");
                                            grafcetStepStep.StepIlLadderPou.StepNumber = stepNumber;
                                            grafcetStepStep.Row = row;
                                            grafcetStepStep.Column = column;
                                        }
                                        else
                                        {
                                            throw new InvalidOperationException(string.Format("The first instruction has wrong parameters : {0}", newLineOfCode));
                                        }
                                        // Row and column are dropped from the stored line and from
                                        // the label. Only the marker and the step number remain.
                                        newLineOfCode = string.Format("{0} {1}", splittedLine[0], splittedLine[1]);
                                        newLineOfCode2 = newLineOfCode;
                                    }
                                    // Outside a Grafcet POU the full step line becomes the label.
                                    rung.Label = newLineOfCode;
                                }

                                // Outside a MultiFb group, each non-IF/ELSE/FOR opener decides
                                // afresh whether a block is open. It is true for BLK, UDFB-type
                                // and indexed block openers and false for all others.
                                if (!hasMultifunctionBlock && !newLineOfCode.StartsWith(InstructionConstants.IfInstruction) && !newLineOfCode.StartsWith(InstructionConstants.ElseInstruction) && !newLineOfCode.StartsWith(InstructionConstants.ForInstruction))
                                {
                                    hasFbBlkInLoop = newLineOfCode.StartsWith(InstructionConstants.BlockInstruction, StringComparison.Ordinal) || newLineOfCode.StartsWith(InstructionConstants.UserFunctionBlockInstruction, StringComparison.Ordinal) || newLineOfCode.StartsWith(InstructionConstants.BlockIndexedInstruction, StringComparison.Ordinal);
                                }
                            }
                            else if (newLineOfCode.StartsWith("[") && firstRungKeyword != false)
                            {
                                firstRungKeyword = false;
                            }
                            else if (newLineOfCode.StartsWith(InstructionConstants.EndBlockInstruction, StringComparison.Ordinal) ||
                                newLineOfCode.StartsWith(InstructionConstants.UserFunctionEndBlockInstruction, StringComparison.Ordinal) ||
                                newLineOfCode.StartsWith(InstructionConstants.BlockIndexedEndInstruction, StringComparison.Ordinal))
                            {
                                if (!hasMultifunctionBlock)
                                {
                                    hasFbBlkInLoop = false;
                                }
                            }
                            else if (newLineOfCode.Equals("END", StringComparison.Ordinal) && _fromUpload == false)
                            {
                                if (!initBlockKeyWord)
                                {
                                    rungEntities.Add(rung);
                                    rung = new RungEntity { Name = string.Empty };
                                }

                                if (firstRungKeyword)
                                {
                                    firstRungKeyword = false;
                                }
                            }
                            else if (newLineOfCode.Equals("END", StringComparison.Ordinal) && _fromUpload && currentNode.NextSibling != null)
                            {
                                if (rung.InstructionLines.Count != 0)
                                {
                                    rungEntities.Add(rung);
                                    rung = new RungEntity { Name = string.Empty };
                                }

                                if (firstRungKeyword)
                                {
                                    firstRungKeyword = false;
                                }
                            }

                            // Empty lines and any line containing "$" are never stored, although
                            // the flags above may already have been updated by them.
                            if (!string.IsNullOrEmpty(newLineOfCode) && !newLineOfCode.Contains("$"))
                            {
                                //bug in twido with ret lines after mcr
                                if (!newLineOfCode.StartsWith(InstructionConstants.ReturnInstruction, StringComparison.Ordinal) || _fromUpload)
                                {
                                    if (initBlockKeyWord && !newLineOfCode.StartsWith(CommentStartString))
                                    {
                                        initBlockKeyWord = false;
                                    }

                                    // Only the stored text is changed. The keyword tests keep
                                    // using newLineOfCode.
                                    if (newLineOfCode2.Contains("VFC"))
                                    {
                                        newLineOfCode2 = newLineOfCode2.Replace("VFC", "HSC");
                                    }

                                    // Only a label, step or comment keeps labelKeyWord set, so a
                                    // label joins a rung only with the opener that follows it
                                    // directly.
                                    if (!newLineOfCode.StartsWith(InstructionConstants.StartLabelText) && !newLineOfCode.StartsWith(InstructionConstants.GrafectStep) && !newLineOfCode.StartsWith(InstructionConstants.GrafectInitStep) && !newLineOfCode.StartsWith(CommentStartString))
                                    {
                                        labelKeyWord = false;
                                    }
                                    InstructionLineEntity addedInstLine = null;
                                    // Not uploading, or uploading a subroutine: every line is
                                    // appended. Uploading any other POU: the final END is not
                                    // stored.
                                    if (!_fromUpload)
                                    {
                                        addedInstLine = AddRungInstruction(rung, newLineOfCode2);
                                    }
                                    else if (_fromUpload && isSubroutinePou)
                                    {
                                        addedInstLine = AddRungInstruction(rung, newLineOfCode2);
                                    }
                                    else if (_fromUpload && !isSubroutinePou)
                                    {
                                        if (newLineOfCode != "END" || currentNode.NextSibling != null)
                                        {
                                            var isBlockInstruction = newLineOfCode2.StartsWith(InstructionConstants.BlockInstruction) || newLineOfCode2.StartsWith(InstructionConstants.UserFunctionBlockInstruction);
                                            // True when the last stored line is an IF, ELSE or FOR
                                            // header that matches its regex.
                                            var isNetworkNotInstLibLine = rung.InstructionLines.Any() && (rung.InstructionLines.Last().InstructionLine.StartsWith(InstructionConstants.IfInstruction) &&
                                                                                                            InstructionConstants.IfRegex.IsMatch(rung.InstructionLines.Last().InstructionLine) ||
                                                                                                            (rung.InstructionLines.Last().InstructionLine.StartsWith(InstructionConstants.ElseInstruction) &&
                                                                                                             InstructionConstants.ElseRegex.IsMatch(rung.InstructionLines.Last().InstructionLine)) ||
                                                                                                            (rung.InstructionLines.Last().InstructionLine.StartsWith(InstructionConstants.ForInstruction) &&
                                                                                                             InstructionConstants.ForRegex.IsMatch(rung.InstructionLines.Last().InstructionLine)));

                                            // A BLK or UDFB-type line that directly follows such a
                                            // header is passed Count - 1, the header's index, as
                                            // its position.
                                            if (isBlockInstruction && isNetworkNotInstLibLine)
                                            {
                                                addedInstLine = AddRungInstruction(rung, newLineOfCode2, rung.InstructionLines.Count - 1);
                                            }
                                            else
                                            {
                                                addedInstLine = AddRungInstruction(rung, newLineOfCode2);
                                            }
                                        }
                                    }

                                    // Registers temp addresses only when this line is a built
                                    // MULTIOP expression and it was actually added. Event POUs
                                    // register nothing. The Other category throws
                                    // NotImplementedException.
                                    if (firstInstructionParenthesisClosed && multiOperandInstructionsUpload != null && addedInstLine != null)
                                    {
                                        switch (pouType)
                                        {
                                            case IlLadderPouType.Event:
                                                break;
                                            case IlLadderPouType.Mast:
                                            case IlLadderPouType.FreeIlLadderPou:
                                                multiOperandInstructionsUpload.RegisterTempAddressForMastAndFreePou(inPouMultiOperationLinesTemp);
                                                break;
                                            case IlLadderPouType.Fast:
                                                multiOperandInstructionsUpload.RegisterTempAddressForFastPou(inPouMultiOperationLinesTemp);
                                                break;
                                            case IlLadderPouType.Udf:
                                                multiOperandInstructionsUpload.RegisterTempAddressForUdfPou(inPouMultiOperationLinesTemp);
                                                break;
                                            case IlLadderPouType.Udfb:
                                                multiOperandInstructionsUpload.RegisterTempAddressForUdfbPou(inPouMultiOperationLinesTemp);
                                                break;
                                            default:
                                                throw new NotImplementedException();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The open rung is added even when it is empty.
            rungEntities.Add(rung);

            var ilLadderPou = parentPou as IlLadderPou;
            if (ilLadderPou != null)
            {
                // This rewrite runs only for the first rung of section 1 of a mast POU. That rung
                // must have at least five lines, pass the five InstructionConstants checks in
                // order, and every remaining line must contain "%UDFRETURNW". With exactly five
                // lines the loop has nothing to check and the rung matches.
                if (ilLadderPou.IsMastPou() && sectionNumber == 1 && rungEntities.Count > 0)
                {
                    var firstRung = rungEntities[0];
                    var validation = true;
                    var index = 0;
                    if (firstRung.InstructionLines.Count < 5)
                    {
                        validation = false;
                    }
                    else if (!InstructionConstants.IsLD_1(firstRung.InstructionLines[index++].InstructionLine))
                    {
                        validation = false;
                    }
                    else if (!InstructionConstants.IsAND_Parenthesis_S13(firstRung.InstructionLines[index++].InstructionLine))
                    {
                        validation = false;
                    }
                    else if (!InstructionConstants.IsOR_S0(firstRung.InstructionLines[index++].InstructionLine))
                    {
                        validation = false;
                    }
                    else if (!InstructionConstants.IsOR_S1(firstRung.InstructionLines[index++].InstructionLine))
                    {
                        validation = false;
                    }
                    else if (!InstructionConstants.IsCloseParenthesis(firstRung.InstructionLines[index++].InstructionLine))
                    {
                        validation = false;
                    }
                    else
                    {
                        for (var i = index; i < firstRung.InstructionLines.Count; i++)
                        {
                            if (!firstRung.InstructionLines[i].InstructionLine.Contains("%UDFRETURNW"))
                            {
                                validation = false;
                                break;
                            }
                        }
                    }

                    if (validation)
                    {
                        // A matching rung is replaced at index 0 by a two-line rung:
                        // LoadInstruction followed by ShortInstruction, then
                        // InitIndexedUdfbInstance.
                        rungEntities.RemoveAt(0);
                        var newRung = new RungEntity();
                        newRung.InstructionLines.Add(new InstructionLineEntity
                        {
                            InstructionLine = InstructionConstants.LoadInstruction + InstructionConstants.ShortInstruction
                        });
                        newRung.InstructionLines.Add(new InstructionLineEntity
                        {
                            InstructionLine = InstructionConstants.InitIndexedUdfbInstance
                        });
                        rungEntities.Insert(0, newRung);
                    }
                }

                // Appended after any rungs the POU already holds, so calls for later sections add
                // to the same list.
                ilLadderPou.RungEntities.AddRange(rungEntities);
            }

            var grafcetPou = parentPou as GrafcetPou;
            if (grafcetPou != null)
            {
                // The step receives this section's number and is added to the POU's elements. The
                // rungs are still returned to the caller as well.
                grafcetStepStep.StepIlLadderPou.SectionNumber = sectionNumber;
                grafcetPou.Elements.Add(grafcetStepStep);
                ManageRungsForGrafcetSteps(rungEntities, grafcetStepStep);
            }

            foreach (var rungEntity in rungEntities)
            {
                // Only the first THEN line of each rung is considered. IndexOf returns -1 when
                // there is none, and then the rung is skipped.
                var thenInstr = rungEntity.InstructionLines.FirstOrDefault(i => i.InstructionLine.StartsWith(InstructionConstants.ThenInstruction));
                var thenInstrIndex = rungEntity.InstructionLines.IndexOf(thenInstr);
                if (thenInstr != null)
                {
                    var matchThen = InstructionConstants.ThenRegex.Match(thenInstr.InstructionLine);
                    if (matchThen.Success)
                    {
                        // The target is the first line starting with "LD" and ending with " 1"
                        // that comes before THEN. If there is no such line,
                        // InvalidOperationException is thrown.
                        var instrLine = rungEntity.InstructionLines.FirstOrDefault(i => i.InstructionLine.StartsWith("LD") && i.InstructionLine.EndsWith(" 1") && rungEntity.InstructionLines.IndexOf(i) < thenInstrIndex);
                        if (instrLine != null)
                        {
                            var index = rungEntity.InstructionLines.IndexOf(instrLine);

                            // If the rung contains a BLK or UDFB-type line, the target moves to
                            // the line right after the first such block line. That line must exist
                            // and be an LD ... 1 line, otherwise InvalidOperationException is
                            // thrown.
                            var blkInstrLine = rungEntity.InstructionLines.FirstOrDefault(i => i.InstructionLine.StartsWith(InstructionConstants.BlockInstruction) || i.InstructionLine.StartsWith(InstructionConstants.UserFunctionBlockInstruction));
                            if (blkInstrLine != null)
                            {
                                var indexBlk = rungEntity.InstructionLines.IndexOf(blkInstrLine);
                                if (rungEntity.InstructionLines.Count >= indexBlk + 1 + 1)
                                {
                                    if (rungEntity.InstructionLines[indexBlk + 1].InstructionLine.StartsWith(InstructionConstants.LoadInstruction) && rungEntity.InstructionLines[indexBlk + 1].InstructionLine.EndsWith(" 1"))
                                    {
                                        index = indexBlk + 1;
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException();
                                    }
                                }
                                else
                                {
                                    throw new InvalidOperationException();
                                }
                            }

                            // Instruction is <<IF x THEN>> => this is <<IF x>> or <<IF 1>>
                            var ifLine = matchThen.Groups["loopOrConditionIndex"].Value;
                            // The target line is overwritten with IfInstruction followed by the
                            // loopOrConditionIndex group of the THEN match. The THEN line itself
                            // is left as it is.
                            rungEntity.InstructionLines[index].InstructionLine = string.Format("{0}{1}", InstructionConstants.IfInstruction, ifLine);
                        }
                        else
                        {
                            throw new InvalidOperationException();
                        }
                    }
                }
            }

            // These are the same rung objects that were added to the IlLadderPou or passed to
            // ManageRungsForGrafcetSteps above.
            return rungEntities;
        }
    }
}

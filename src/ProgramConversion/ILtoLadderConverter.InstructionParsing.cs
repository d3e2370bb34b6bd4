/*
 * Parses Instruction List text into lists of ILOperation, either for a plain instruction string or
 * for the inputs and outputs of a function block. TreatInstructionString is the entry point. A
 * string whose first token is BLK, or which holds a token starting with BLK_UDFB, builds the
 * shared _functionBlock field instead of returning operations. Any other string goes to the static
 * tokenizer TreatInstructionStringStatic. For blocks, TreatAllFunctionBlockString splits the
 * tokens into chunks per input and per output and parses each chunk by calling
 * TreatInstructionString again. TreatFunctionBlockInputsStacking then rewrites the input lists of
 * _functionBlock with MPS, MRD and MPP stack operations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using System.Globalization;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public partial class ILtoLadderConverter
    {
        /// <summary>
        /// Builds _functionBlock for a standard block whose descriptor is the second token, then
        /// fills its input and output operation lists from the remaining tokens.
        /// </summary>
        private void TreatFunctionBlockString(string[] instructions)
        {

            var instructionString = ConcatInstructionList(instructions);

            // The whole token array is joined back into one string so that parenthesised groups
            // can be pulled out and kept on the block as ParenthesisArray.
            string[] parenthesisArray = ExtractParenthesis(instructionString);


            // The factory chooses the element kind from the descriptor token. The as cast leaves
            // LadderFunctionBlockProgramElement null when the factory returns a different element
            // type.
            _functionBlock = new FunctionBlock()
            {
                LadderFunctionBlockProgramElement = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>()
                .LadderProgramElementFactory(GetFunctionBlockTypeFromDescriptor(instructions[1]), instructions[1])
                            as Entities.Program.Pou.IlLadder.LadderProgram.LadderFunctionBlockProgramElement,
                Descriptor = instructions[1],
                ParenthesisArray = parenthesisArray
            };
            // Called before TreatAllFunctionBlockString, which matches tokens against the keys of
            // _functionBlock.Inputs and _functionBlock.Outputs.
            _functionBlock.LoadIODictionnary();
            // Standard blocks use OUT_BLK as the marker where output parsing begins and END_BLK as
            // the marker that flushes the last output.
            TreatAllFunctionBlockString(instructions, "OUT_BLK", "END_BLK");

        }

        /// <summary>
        /// Same flow as TreatFunctionBlockString, but the block is found in the current project's
        /// user-defined function blocks by a numeric index that follows the BLK_UDFB token.
        /// </summary>
        private void TreatUserFunctionBlockString(string[] instructions)
        {
            var instructionString = ConcatInstructionList(instructions);

            string[] parenthesisArray = ExtractParenthesis(instructionString);

            
            // Stops at the first token that contains BLK_UDFB. Index then points at it, or at
            // instructions.Length when no token matches.
            var index = 0;
            while (index < instructions.Length && !instructions[index].Contains("BLK_UDFB"))
            {
                index++;
            }

            // The token right after the marker must be an integer: int.Parse throws on anything
            // else, and ElementAt throws when there is no such token.
            var udfbId = int.Parse(instructions.ElementAt(++index));
            var udfbCollection = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration
                            .UserDefineFunctionBlocks;
            // Matches on UdfbIndex. SingleOrDefault throws when more than one block has the same
            // index.
            var udfb = udfbCollection.SingleOrDefault(fb => fb.UdfbIndex == udfbId);
            var pous = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration
                            .UserFunctionBlockPous;
            
            var pouUdfb = pous
                .SingleOrDefault(fb => fb.Id == udfb.UserDefineFunctionPouId);


            // Unlike the standard path, the descriptor here is the block's Address, and the
            // element is created from the UDFB POU name.
            _functionBlock = new FunctionBlock()
            {
                LadderFunctionBlockProgramElement = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>()
                    .LadderProgramElementFactory(ProgramElementTypes.FunctionBlockUdfb, udfb.UserDefineFunctionPouName)
                    as Entities.Program.Pou.IlLadder.LadderProgram.LadderFunctionBlockProgramElement,
                Descriptor = udfb.Address,
                ParenthesisArray = parenthesisArray
            }; 


            _functionBlock.LoadIODictionnary();

            // Both markers are matched with StartsWith, so the UDFB variants are passed here.
            TreatAllFunctionBlockString(instructions,
                "OUT_BLK_UDFB", "END_BLK_UDFB");

        }

        /// <summary>
        /// Walks the block tokens and assigns operation lists to _functionBlock inputs and outputs.
        /// Example: BLK %TM0 LD %I0.1 IN OUT_BLK LD Q ST %Q0.0 END_BLK. LD and %I0.1 are collected,
        /// then the token IN closes the chunk, so IN gets the operations of "LD %I0.1". After
        /// OUT_BLK, "LD Q" selects output Q, "ST %Q0.0" is collected, and END_BLK stores it as Q's
        /// list.
        /// </summary>
        private void TreatAllFunctionBlockString(string[] instructions, string outBlkInstruction, string enBlkInstruction)
        {
            // Tokens 0 and 1 are the block keyword and its descriptor, so parsing starts at token
            // 2.
            var currentInstructionLine = 2;
            // Becomes true at the output marker and stays true, so every later token is handled as
            // part of the output section.
            var writeOutput = false;
            string currentBlockOutput = string.Empty;
            string assignmentInstruction = string.Empty;

            while(currentInstructionLine < instructions.Length)
            {
                var currentInstruction = instructions[currentInstructionLine];
                // StartsWith, so with OUT_BLK as the marker a token such as OUT_BLK_UDFB also
                // switches to output mode.
                if(currentInstruction.StartsWith(outBlkInstruction))
                {
                    writeOutput = true;
                }
                else if(writeOutput == false)
                {

                    // In the input section, a token that is an input name ends the chunk gathered
                    // before it, and that chunk becomes the input's operations.
                    if (_functionBlock.Inputs.Keys.Contains(currentInstruction) )
                    {
                        // An input name with nothing before it gets a single placeholder stack
                        // operation, MPS_TO_ADD. TreatFunctionBlockInputsStacking later turns it
                        // into real stack instructions.
                        if (string.IsNullOrEmpty(assignmentInstruction))
                        {
                            _functionBlock.Inputs[currentInstruction].OperationList = new List<ILOperation> 
                        { 
                            new ILOperation 
                                {
                                    InstructionType = ILInstructions.Stack,
                                    IsComparison = false,
                                    Operand = string.Empty,
                                    Operator = "MPS_TO_ADD"
                                }
                            };
                        }
                        else
                        {
                            // The chunk may itself hold another BLK text. In that case
                            // TreatInstructionString rebuilds _functionBlock and returns an empty
                            // list.
                            _functionBlock.Inputs[currentInstruction].OperationList = TreatInstructionString(assignmentInstruction);
                        }
                        assignmentInstruction = string.Empty;
                    }
                    else
                    {
                        // Tokens are joined with a leading space. TreatInstructionString trims the
                        // chunk before splitting it.
                        assignmentInstruction = assignmentInstruction + " " + currentInstruction;
                    }
                }
                else
                {
                    // In the output section, LD starts a new output. The chunk gathered for the
                    // previous output is stored first, but only when that output is a known key
                    // and the chunk is not empty.
                    if(currentInstruction.Equals("LD"))
                    {
                        if(!string.IsNullOrEmpty(currentBlockOutput))
                        {
                            if (_functionBlock.Outputs.ContainsKey(currentBlockOutput) && !string.IsNullOrEmpty(assignmentInstruction))
                            {
                                _functionBlock.Outputs[currentBlockOutput].OperationList = TreatInstructionString(assignmentInstruction);

                                assignmentInstruction = string.Empty;
                            }
                            
                        }
                        // The token after LD is the output name. The extra increment, together
                        // with the one at the end of the loop, skips both LD and the name.
                        currentBlockOutput = instructions[currentInstructionLine + 1];
                        currentInstructionLine++;
                    }
                    else if(currentInstruction.StartsWith(enBlkInstruction))
                    {
                        // The end marker stores the pending chunk for the last selected output
                        // under the same conditions as an LD.
                        if(!string.IsNullOrEmpty(assignmentInstruction) && !string.IsNullOrEmpty(currentBlockOutput) && _functionBlock.Outputs.ContainsKey(currentBlockOutput))
                        {
                            _functionBlock.Outputs[currentBlockOutput].OperationList =
                                 TreatInstructionString(assignmentInstruction);
                        }
                    }
                    else
                    {
                        // Any other token in the output section, such as ST and its target, is
                        // appended to the current output's chunk.
                        assignmentInstruction = assignmentInstruction + " " + currentInstruction;

                    }

                    
                }
                currentInstructionLine++;
            }

        }

        /// <summary>
        /// Merges the input lists into one sequence so that inputs fed from the same result share
        /// it through stack instructions, then splits the sequence back per input. Example with
        /// inputs A=[LD x], B=placeholder, C=placeholder: the merged list becomes LD x, MPS,
        /// FB_INPUT A, MPP, MPS, FB_INPUT B, MPP, FB_INPUT C. If that list came back unchanged from
        /// TreatStackingWithoutStackInstructions, A would get [LD x, MPS], B [MPP, MPS], which is
        /// then replaced by MRD, and C [MPP].
        /// </summary>
        private void TreatFunctionBlockInputsStacking()
        {
            var stackingList = new List<ILOperation>();
            var stackingWithoutStackingInstruction = new List<ILOperation>();
            var newStackingList = new List<ILOperation>();
            
            // Inputs are visited in dictionary enumeration order, and that order fixes where the
            // stack instructions go. Inputs with an empty list add nothing.
            foreach (var kvp in _functionBlock.Inputs)
            {
                if (kvp.Value.OperationList.Any())
                {
                    // A placeholder input reuses the result of the most recent input. MPS is
                    // inserted before that input's FB_INPUT marker, and this input gets MPP
                    // followed by its own marker.
                    if (kvp.Value.OperationList.First().Operator == "MPS_TO_ADD")
                    {
                        // When no earlier input has been added, a placeholder input adds nothing
                        // and keeps its placeholder list, because the split below never reaches
                        // its key.
                        if (stackingList.LastOrDefault(ld => ld.Operator == "FB_INPUT") != null)
                        {
                            int functionblockInputAssignationIndex = stackingList.IndexOf(stackingList.Last(ld => ld.Operator == "FB_INPUT"));
                            stackingList.Insert(functionblockInputAssignationIndex, new ILOperation() { InstructionType = ILInstructions.Stack, Operator = "MPS" });
                            stackingList.Add(new ILOperation() { InstructionType = ILInstructions.Stack, Operator = "MPP" });
                            stackingList.Add(new ILOperation
                                {
                                    InstructionType = ILInstructions.Assignement,
                                    IsComparison = false,
                                    Operand = kvp.Key,
                                    Operator = "FB_INPUT"
                                });
                        }
                    }
                    else
                    {
                        // A normal input adds its own operations followed by an FB_INPUT
                        // assignment that carries the input name. The split below uses that
                        // assignment as a boundary.
                        stackingList.AddRange(kvp.Value.OperationList);
                        stackingList.Add(new ILOperation
                            {
                                InstructionType = ILInstructions.Assignement,
                                IsComparison = false,
                                Operand = kvp.Key,
                                Operator = "FB_INPUT"
                            });
                    }
                }
            }
            stackingWithoutStackingInstruction = TreatStackingWithoutStackInstructions(stackingList);

            // Operations gathered since the last boundary become the list of the input named by
            // the next assignment whose operand is an input name. Operations after the final
            // boundary are not stored.
            foreach (ILOperation ilOp in stackingWithoutStackingInstruction)
            {
                if (!string.IsNullOrEmpty(ilOp.Operand) && _functionBlock.Inputs.Keys.Contains(ilOp.Operand) && ilOp.InstructionType == ILInstructions.Assignement)
                {
                    _functionBlock.Inputs[ilOp.Operand].OperationList = newStackingList;
                    // A new list is started so that inputs never share a list instance.
                    newStackingList = new List<ILOperation>();
                }
                else
                {
                    newStackingList.Add(ilOp);
                }
            }


            // An input left holding only MPP then MPS sits between two other users of the same
            // result, so the pair becomes one MRD.
            foreach (var kvp in _functionBlock.Inputs)
            {
                if (kvp.Value.OperationList.Count == 2 
                    && kvp.Value.OperationList.First().Operator.Equals("MPP") 
                    && kvp.Value.OperationList.Last().Operator.Equals("MPS"))
                {
                    kvp.Value.OperationList.Clear();
                    kvp.Value.OperationList.Add(new ILOperation
                    {
                        InstructionType = ILInstructions.Stack,
                        Operator = "MRD"
                    });   
                }
            }
        }

        /// <summary>
        /// Entry point for one instruction chunk. Block text updates _functionBlock and yields an
        /// empty list; any other text is tokenised with parentheses kept.
        /// </summary>
        private List<ILOperation> TreatInstructionString(string instructionString)
        {
            var operationList = new List<ILOperation>();
            // Split on single spaces after trimming. The BLK check applies only to the first
            // token, while BLK_UDFB may appear at any position.
            var instructions = instructionString.Trim().Split(' ');


            if (instructions[0].Equals("BLK"))
            {
                TreatFunctionBlockString(instructions);


            }
            else if (instructions.Any(instr => instr.StartsWith("BLK_UDFB")))
            {
                TreatUserFunctionBlockString(instructions);
            }
            else
            {
                operationList = TreatInstructionStringStatic(instructionString, false);
            }
            return operationList;
        }


        /// <summary>
        /// Static tokenizer that turns IL text into ILOperation entries, consuming each operator
        /// together with the operand tokens it uses. Bracketed operands after LD, AND, OR and OPER
        /// forms are joined across tokens and marked IsComparison. A standalone bracketed
        /// expression becomes an OPE operation. Keyword tokens are kept only when their regex
        /// matches, and unknown tokens are dropped. Every operand is finally passed back through
        /// ConvertBackTwoCharsIntoGuid.
        /// </summary>
        public static List<ILOperation> TreatInstructionStringStatic(string instructionString, bool ignoreParenthesis)
        {
            // Parsing works on the text returned by ConvertTwoCharsIntoGuid. ConvertedExpression
            // is kept so that operands can be mapped back at the end.
            var twoCharsConversionObject = ProgramValidation.Utils.ConvertTwoCharsIntoGuid(instructionString, false);


            // Each [ gets spaces on both sides, so after splitting it stands as its own token. A
            // single Replace pass only collapses pairs of spaces, so empty tokens can remain; the
            // "" case skips them.
            var instructionWithoutParenthesis =
                twoCharsConversionObject.Instruction.Replace("[", " [ ").Replace("  ", " ").Trim();


            var instructionsArray = new string[1];
            // With ignoreParenthesis, every ( is removed and blank tokens are filtered out.
            // Otherwise ( stays attached, so a token such as AND( matches no case and is dropped
            // by the default branch.
            if (ignoreParenthesis)
            {
                instructionWithoutParenthesis = instructionWithoutParenthesis.Replace("(", string.Empty);
                var instructions = instructionWithoutParenthesis.Split(' ');
                instructionsArray = instructions.Where(inst => !string.IsNullOrWhiteSpace(inst)).ToArray();
            }
            else
            {
                instructionsArray = instructionWithoutParenthesis.Split(' ');
            }

            var operationList = new List<ILOperation>();
            var instructionIndex = 0;
            // instructionIndex always points at the operator token being read. Each branch
            // advances it past every token it consumed.
            while (instructionIndex < instructionsArray.Length)
            {
                // jndex tracks the last token used as operand. Cases that take an operand continue
                // at jndex + 1.
                var jndex = instructionIndex;

                var isComparison = false;
                string operand;
                // When there is no following token, the operand is empty. Otherwise the next token
                // is the default operand, even for operators that take none.
                if (instructionIndex + 1 < instructionsArray.Length)
                {
                    operand = instructionsArray[instructionIndex + 1];
                    jndex = instructionIndex + 1;
                    // Only these operators have a bracketed operand joined across tokens. Other
                    // operators use the single next token as their operand.
                    switch (instructionsArray[instructionIndex])
                    {
                        case "LD":
                        case "LDN":
                        case "LDR":
                        case "LDF":
                        case "AND":
                        case "ANDN":
                        case "ANDR":
                        case "ANDF":
                        case "OR":
                        case "ORN":
                        case "ORR":
                        case "ORF":
                        case "OPER":


                            var charToInspect = instructionsArray[instructionIndex + 1];
                            // Bracket counts decide whether the operand runs on into later tokens
                            // until the [ and ] counts match.
                            var operator1NbOfOpenBrackets = GetNbOfChar(charToInspect, '[');
                            if (operator1NbOfOpenBrackets > 0)
                            {
                                var operator1NbOfClosingBrackets = GetNbOfChar(charToInspect, ']');
                                if (operator1NbOfClosingBrackets < operator1NbOfOpenBrackets)
                                {
                                    do
                                    {
                                        jndex++;

                                        operator1NbOfOpenBrackets += GetNbOfChar(instructionsArray[jndex], '[');
                                        operator1NbOfClosingBrackets += GetNbOfChar(instructionsArray[jndex], ']');
                                        //Operator Bit
                                        if (operator1NbOfOpenBrackets > 1)
                                        {
                                            // Once a nested [ appears, tokens next to a [ are
                                            // joined without a space. Example: LD [ %MW0 [ 1]>5]
                                            // gives the operand "[ %MW0[1]>5]", which keeps the
                                            // index attached to its word.
                                            if (instructionsArray[jndex].Equals("[") ||
                                                instructionsArray[jndex - 1].Equals("["))
                                                operand += instructionsArray[jndex];
                                            else
                                                operand = operand + " " + instructionsArray[jndex];
                                        }
                                        else
                                        {
                                            operand = operand + " " + instructionsArray[jndex];
                                        }
                                        // A bracketed operand is recorded as a comparison. The
                                        // flag is applied to the operation added in this
                                        // iteration.
                                        if (operator1NbOfOpenBrackets == operator1NbOfClosingBrackets) isComparison=true;

                                    } while (operator1NbOfOpenBrackets != operator1NbOfClosingBrackets);
                                }
                                else
                                {
                                    isComparison = true;
                                }
                                // Only the outer brackets are removed. In the example above, "
                                // %MW0[1]>5" remains, leading space included.
                                operand = ProgramValidation.Utils.ReplaceFirstOccurrence(operand, "[", string.Empty);
                                operand = ProgramValidation.Utils.ReplaceLastOccurrence(operand, "]", string.Empty);
                            }
                            break;
                    }
                }
                else
                {
                    operand = string.Empty;
                }


                // The operator token itself opens a bracket, as in [ %MW0 := 5]. The bracketed
                // tokens are joined into that token.
                var operatorNbOfOpenBrackets = GetNbOfChar(instructionsArray[instructionIndex], '[');
                if (operatorNbOfOpenBrackets > 0)
                {
                    var caseIsTreated = false;
                    var operatorNbOfClosingBrackets = GetNbOfChar(instructionsArray[instructionIndex], ']');

                    if (operatorNbOfClosingBrackets < operatorNbOfOpenBrackets)
                    {
                        // The join scan restarts from the operator token. This overrides the jndex
                        // set by the operand step, so the loop continues after the closing
                        // bracket.
                        jndex = instructionIndex;

                        while ( !caseIsTreated)
                        {
                            jndex++;

                            operatorNbOfOpenBrackets += GetNbOfChar(instructionsArray[jndex], '[');
                            operatorNbOfClosingBrackets += GetNbOfChar(instructionsArray[jndex], ']');

                            //Operator Bit
                            if (operatorNbOfOpenBrackets > 1)
                            {
                                if (instructionsArray[jndex].Equals("[") ||
                                    instructionsArray[jndex - 1].Equals("["))
                                    instructionsArray[instructionIndex] += instructionsArray[jndex];
                                else
                                    instructionsArray[instructionIndex] = instructionsArray[instructionIndex] + " " + instructionsArray[jndex];
                            }
                            else
                            {
                                instructionsArray[instructionIndex] = instructionsArray[instructionIndex] + " " + instructionsArray[jndex];

                            }
                            if (operatorNbOfOpenBrackets == operatorNbOfClosingBrackets)
                            {
                                caseIsTreated = true;
                            }
                        }

                        // For "[ %MW0 := 5]" the text passed to BinaryInstruction is " %MW0 := 5".
                        var expressionToDecode = ProgramValidation.Utils.ReplaceLastOccurrence(
                ProgramValidation.Utils.ReplaceFirstOccurrence(instructionsArray[instructionIndex], "[", string.Empty), "]", string.Empty);

                        var instructionModel = new BinaryInstruction(expressionToDecode, false);

                        // When BinaryInstruction finds a binary or unary operator, the expression
                        // becomes its own OPE operation.
                        if ((instructionModel.BinaryInstructionOperator != ProgramValidation.Enums.BinaryInstructionOperator.None)
                            || (instructionModel.UnaryInstructionOperator != ProgramValidation.Enums.UnaryInstructionOperator.None))
                        {
                    instructionsArray[instructionIndex] = ProgramValidation.Utils.ReplaceFirstOccurrence(
                ProgramValidation.Utils.ReplaceLastOccurrence(instructionsArray[instructionIndex], "]", string.Empty), "[", string.Empty);
                    operationList.Add(new ILOperation
                    {
                        InstructionType = ILInstructions.Operation,
                        Operator = "OPE",
                        Operand = instructionsArray[instructionIndex]
                    });
                        }
                        else
                        {
                            // With no operator, the bracketed text is appended to the operand of
                            // the previous operation, spaces removed.
                            operationList.Last().Operand = operationList.Last().Operand + instructionsArray[instructionIndex].Replace(" ", string.Empty);
                        }




                        // Continues after the token that closed the bracket.
                        jndex++;
                        instructionIndex = jndex;
                    }
                    else
                    {
                        instructionsArray[instructionIndex] = ProgramValidation.Utils.ReplaceFirstOccurrence(instructionsArray[instructionIndex], "[", string.Empty);
                        instructionsArray[instructionIndex] = ProgramValidation.Utils.ReplaceLastOccurrence(instructionsArray[instructionIndex], "]", string.Empty);
                        operationList.Add(new ILOperation
                        {
                            InstructionType = ILInstructions.Operation,
                            Operator = "OPE",
                            Operand = instructionsArray[instructionIndex]
                        });
                        instructionIndex++;
                    }
                }
                else
                {
                    // These keyword tokens are added only when their regex matches. A token that
                    // does not match is dropped, as unrecognised tokens are below.
                    if (instructionsArray[instructionIndex].StartsWith("RISING"))
                    {
                        if(InstructionConstants.RisingInstructionRegex.IsMatch(instructionsArray[instructionIndex]))
                        {
                            operationList.Add(new ILOperation
                                {
                                    InstructionType = ILInstructions.Rising,
                                    Operator = instructionsArray[instructionIndex],
                                    Operand = string.Empty
                                });
                        }
                        instructionIndex++;
                    }
                    else if (instructionsArray[instructionIndex].StartsWith("FALLING"))
                    {
                        if(InstructionConstants.FallingInstructionRegex.IsMatch(instructionsArray[instructionIndex]))
                        {
                            operationList.Add(new ILOperation
                                {
                                    InstructionType = ILInstructions.Falling,
                                    Operator = instructionsArray[instructionIndex],
                                    Operand = string.Empty
                                });
                        }
                        instructionIndex++;
                    }
                    else if (instructionsArray[instructionIndex].StartsWith("IF"))
                    {
                        if(InstructionConstants.IfRegex.IsMatch(instructionsArray[instructionIndex]))
                        {
                            operationList.Add(new ILOperation
                                {
                                    InstructionType = ILInstructions.If,
                                    Operator = instructionsArray[instructionIndex],
                                    Operand = string.Empty
                                });
                        }
                        instructionIndex++;
                    }
                    else if (instructionsArray[instructionIndex].StartsWith("THEN"))
                    {
                        // THEN, ENDIF and ENDFOR are stored as assignments whose operand is the
                        // keyword token itself, while RISING, FALLING, IF, ELSE and FOR get an
                        // empty operand. ELSE is tested before ENDIF, and FOR before ENDFOR; the
                        // order has no effect because neither end keyword starts with the earlier
                        // one.
                        if(InstructionConstants.ThenRegex.IsMatch(instructionsArray[instructionIndex]))
                        {
                            operationList.Add(new ILOperation
                                {
                                    InstructionType = ILInstructions.Assignement,
                                    Operator = instructionsArray[instructionIndex],
                                    Operand = instructionsArray[instructionIndex]
                                });
                        }
                        instructionIndex++;
                    }
                    else if (instructionsArray[instructionIndex].StartsWith("ELSE"))
                    {
                        if(InstructionConstants.ElseRegex.IsMatch(instructionsArray[instructionIndex]))
                        {
                            operationList.Add(new ILOperation
                                {
                                    InstructionType = ILInstructions.Else,
                                    Operator = instructionsArray[instructionIndex],
                                    Operand = string.Empty
                                });
                        }
                        instructionIndex++;
                    }
                    else if (instructionsArray[instructionIndex].StartsWith("ENDIF"))
                    {
                        if(InstructionConstants.EndIfRegex.IsMatch(instructionsArray[instructionIndex]))
                        {
                            operationList.Add(new ILOperation
                                {
                                    InstructionType = ILInstructions.Assignement,
                                    Operator = instructionsArray[instructionIndex],
                                    Operand = instructionsArray[instructionIndex]
                                });
                        }
                        instructionIndex++;
                    }
                    else if (instructionsArray[instructionIndex].StartsWith("FOR"))
                    {
                        if(InstructionConstants.ForRegex.IsMatch(instructionsArray[instructionIndex]))
                        {
                            operationList.Add(new ILOperation
                                {
                                    InstructionType = ILInstructions.For,
                                    Operator = instructionsArray[instructionIndex],
                                    Operand = string.Empty
                                });
                        }
                        instructionIndex++;
                    }
                    else if (instructionsArray[instructionIndex].StartsWith("ENDFOR"))
                    {
                        if(InstructionConstants.EndForRegex.IsMatch(instructionsArray[instructionIndex]))
                        {
                            operationList.Add(new ILOperation
                                {
                                    InstructionType = ILInstructions.Assignement,
                                    Operator = instructionsArray[instructionIndex],
                                    Operand = instructionsArray[instructionIndex]
                                });
                        }
                        instructionIndex++;
                    }
                    else
                    {
                        // Exact matches for tokens that no bracket or keyword branch has taken.
                        switch (instructionsArray[instructionIndex])
                        {
                            // N takes no operand, so only its own token is consumed.
                            case "N":
                                operationList.Add(new ILOperation
                                    {
                                        InstructionType = ILInstructions.Not,
                                        Operator = instructionsArray[instructionIndex],
                                        Operand = string.Empty
                                    });
                                instructionIndex++;
                                break;
                            case "LD":
                            case "LDN":
                            case "LDR":
                            case "LDF":
                                // The Load carries the operand from the step above, possibly
                                // joined from several tokens. Parsing resumes after the last
                                // operand token.
                                operationList.Add(new ILOperation
                                    {
                                        InstructionType = ILInstructions.Load,
                                        Operator = instructionsArray[instructionIndex],
                                        Operand = operand
                                    });
                                instructionIndex = jndex + 1;
                                break;
                            // Ending and instance keywords take no operand. They are stored as
                            // assignments with an empty operand.
                            case "END":
                            case "ENDC":
                            case "ENDCN":
                            case "ENDT":
                            case "INIT_INSTANCES":
                                operationList.Add(new ILOperation
                                    {
                                        InstructionType = ILInstructions.Assignement,
                                        Operator = instructionsArray[instructionIndex],
                                        Operand = string.Empty
                                    });
                                instructionIndex++;
                                break;
                            // Jumps keep the next token, such as a label, as their operand.
                            case "JMP":
                            case "JMPC":
                            case "JMPCN":
                                operationList.Add(new ILOperation
                                    {
                                        InstructionType = ILInstructions.Assignement,
                                        Operator = instructionsArray[instructionIndex],
                                        Operand = operand
                                    });
                                instructionIndex = jndex + 1;
                                break;
                            case "AND":
                            case "ANDN":
                            case "ANDR":
                            case "ANDF":
                            // OPER is grouped with AND and is stored as an And operation.
                            case "OPER":
                                operationList.Add(new ILOperation
                                    {
                                        InstructionType = ILInstructions.And,
                                        Operator = instructionsArray[instructionIndex],
                                        Operand = operand
                                    });
                                instructionIndex = jndex + 1;
                                break;
                            // The XOR forms are not in the bracket-joining list above, so their
                            // operand is exactly the next token.
                            case "XOR":
                            case "XORR":
                            case "XORF":
                            case "XORN":
                                operationList.Add(new ILOperation
                                {
                                    InstructionType = ILInstructions.Xor,
                                    Operator = instructionsArray[instructionIndex],
                                    Operand = operand
                                });
                                instructionIndex = jndex + 1;
                                break;
                            case "OR":
                            case "ORN":
                            case "ORR":
                            case "ORF":
                                operationList.Add(new ILOperation
                                    {
                                        InstructionType = ILInstructions.Or,
                                        Operator = instructionsArray[instructionIndex],
                                        Operand = operand
                                    });
                                instructionIndex = jndex + 1;
                                break;
                            // Stores, sets and resets become assignments to the operand.
                            case "ST":
                            case "STN":
                            case "S":
                            case "R":
                                operationList.Add(new ILOperation
                                    {
                                        InstructionType = ILInstructions.Assignement,
                                        Operator = instructionsArray[instructionIndex],
                                        Operand = operand
                                    });
                                instructionIndex = jndex + 1;
                                break;
                            // The operand is kept only when it parses as an invariant-culture
                            // integer. For "# 3", both tokens are consumed; for "# LD %I0", only #
                            // is consumed and LD is parsed next.
                            case "#":
                            case "#D":
                                int stepNumber;
                                if (string.IsNullOrEmpty(operand) || !int.TryParse(operand, NumberStyles.Integer, CultureInfo.InvariantCulture, out stepNumber))
                                {
                                    operationList.Add(new ILOperation
                                        {
                                            InstructionType = ILInstructions.Assignement,
                                            Operator = instructionsArray[instructionIndex],
                                            Operand = string.Empty
                                        });
                                    instructionIndex++;
                                }
                                else
                                {
                                    operationList.Add(new ILOperation
                                        {
                                            InstructionType = ILInstructions.Assignement,
                                            Operator = instructionsArray[instructionIndex],
                                            Operand = operand
                                        });
                                    instructionIndex = jndex + 1;
                                }
                                break;
                            // Stack operators take no operand, so only their own token is
                            // consumed.
                            case "MPS":
                            case "MRD":
                            case "MPP":
                                operationList.Add(new ILOperation
                                {
                                    InstructionType = ILInstructions.Stack,
                                    Operator = instructionsArray[instructionIndex],
                                    Operand = string.Empty
                                });
                                instructionIndex++;
                                break;
                            // Empty tokens left by the space handling are skipped.
                            case "":
                                instructionIndex++;
                                break;
                            // An unmatched token that contains SR is kept as an assignment with an
                            // empty operator and the token as operand. Any other unmatched token
                            // is dropped.
                            default:
                                //variable non assignée ou non assignant
                                if (instructionsArray[instructionIndex].Contains("SR"))
                                {
                                    operationList.Add(new ILOperation
                                    {
                                        InstructionType = ILInstructions.Assignement,
                                        Operator = string.Empty,
                                        Operand = instructionsArray[instructionIndex]
                                    });
                                }
                                instructionIndex++;
                                break;
                        }
                    }

                }

                // Marks the operation added in this iteration when its operand was bracketed.
                if (isComparison)
                {
                    operationList.Last().IsComparison = true;
                }
            }

                // Each operation is copied with its operand mapped back through
                // ConvertBackTwoCharsIntoGuid. Operators, types and comparison flags carry over
                // unchanged.
                var newOperationList = new List<ILOperation>();
                foreach (var ilOperation in operationList)
                {
                    string newInstructionString =ProgramValidation.Utils.ConvertBackTwoCharsIntoGuid(twoCharsConversionObject.ConvertedExpression, ilOperation.Operand);
                    
                    newOperationList.Add(new ILOperation()
                        {
                            InstructionType = ilOperation.InstructionType,
                            Operator = ilOperation.Operator,
                            Operand =  newInstructionString,
                            IsComparison = ilOperation.IsComparison
                        });

                }

            return newOperationList;

        }
    }
}

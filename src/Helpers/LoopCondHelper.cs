/*
 * Extension helpers that classify an IL instruction line as a condition or loop element, read the
 * numeric index captured by a loop or condition regex match, and split a FOR expression into
 * counter, start value, comparison sign, end value and step. ExtractParametersFromForExpression
 * gets its pattern from the ConditionAndLoopInstructionsFactory registered with the instruction
 * validator manager, then resolves operands through the PLC objects of the application context.
 * The validators check those extracted pieces one at a time, and each returns a
 * LadderValidationStates value instead of throwing.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
   
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Controllers.ModuleProgramWorkspace.IL;
    using Entities;
    using Entities.Program;
    using Microsoft.Practices.ServiceLocation;
    using ProgramValidation;
    using ProgramValidation.Enums;
    using ProgramValidation.InstructionBuilder.InstructionsFactory;
    
    public static class LoopCondHelper
    {
        public static ProgramElementTypes ExtractTypeFromInstruction(this string instruction)
        {
            var type = ProgramElementTypes.Uninitialized;
            // Each test is a case-insensitive prefix match, so any text beginning with a keyword
            // is typed by it; a line matching none of the six keywords stays Uninitialized.
            if (instruction.StartsWith("IF", StringComparison.InvariantCultureIgnoreCase))
            {
                type = ProgramElementTypes.IfIlLineElement;
            }
            else if (instruction.StartsWith("THEN", StringComparison.InvariantCultureIgnoreCase))
            {
                type = ProgramElementTypes.ThenIlLineElement;
            }
            else if (instruction.StartsWith("ELSE", StringComparison.InvariantCultureIgnoreCase))
            {
                type = ProgramElementTypes.ElseIlLineElement;
            }
            else if (instruction.StartsWith("ENDIF", StringComparison.InvariantCultureIgnoreCase))
            {
                type = ProgramElementTypes.EndIfIlLineElement;
            }
            else if (instruction.StartsWith("FOR", StringComparison.InvariantCultureIgnoreCase))
            {
                type = ProgramElementTypes.ForIlLineElement;
            }
            else if (instruction.StartsWith("ENDFOR", StringComparison.InvariantCultureIgnoreCase))
            {
                type = ProgramElementTypes.EndForIlLineElement;
            }

            return type;
        }

        public static int ExtractIndexFromMatch(this Match match)
        {
            int index;
            // A missing group yields an empty Value, so a match without a loopOrConditionIndex
            // group, or with a non-integer capture such as "x", ends in the
            // InvalidOperationException below rather than a default index.
            if (int.TryParse(match.Groups["loopOrConditionIndex"].Value, out index))
            {
                return index;
            }

            throw new InvalidOperationException();
        }

        public static void ExtractParametersFromForExpression(
            this string forExpression,
            out string loopCounter,
            out string startValue,
            out string sign,
            out string endValue,
            out string incrementationStep)
        {
            // Every out value starts empty, so parts the regex does not capture, or a failed
            // match, give an empty string rather than null; the validators below treat empty as
            // InvalidTypeOperand.
            loopCounter = string.Empty;
            startValue = string.Empty;
            sign = string.Empty;
            endValue = string.Empty;
            incrementationStep = string.Empty;

            var forIlText = new ILText(forExpression);

            // SingleOrDefault yields null when no ConditionAndLoopInstructionsFactory is
            // registered, which leaves all outputs empty, and throws InvalidOperationException if
            // more than one is registered.
            var forFactory = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().AllRegisteredInstructions
                .OfType<ConditionAndLoopInstructionsFactory>()
                .SingleOrDefault();

            if (forFactory != null)
            {
                var match = forFactory.GetRegex().Match(forExpression);
                if (match.Success)
                {
                    // FormatName lists the regex group names; each non-blank, trimmed capture is
                    // stored in the ILText under its group name, so optional parts that were not
                    // captured are simply not added.
                    foreach (var operand in forFactory.FormatName)
                    {
                        var operandValue = match.Groups[operand].ToString().Trim();
                        if (!string.IsNullOrEmpty(operandValue))
                        {
                            forIlText.AddText(operand, string.Format("{0}", operandValue));
                        }
                    }
                    
                    // Group names map to outputs by position: s_Operand1 is the counter,
                    // s_Operand2 the start, s_Operator1 the sign, s_Operand3 the end and
                    // s_Operand4 the step; a key absent from the ILText leaves that output empty.
                    if (forIlText.Text.Any(kvp => kvp.Key.Equals("s_Operand" + 1)))
                    {
                        loopCounter = forIlText.Text.First(kvp => kvp.Key.Equals("s_Operand" + 1)).Value;
                    }

                    if (forIlText.Text.Any(kvp => kvp.Key.Equals("s_Operand" + 2)))
                    {
                        startValue = forIlText.Text.First(kvp => kvp.Key.Equals("s_Operand" + 2)).Value;
                    }

                    if (forIlText.Text.Any(kvp => kvp.Key.Equals("s_Operator1")))
                    {
                        sign = forIlText.Text.First(kvp => kvp.Key.Equals("s_Operator1")).Value;
                    }

                    if (forIlText.Text.Any(kvp => kvp.Key.Equals("s_Operand" + 3)))
                    {
                        endValue = forIlText.Text.First(kvp => kvp.Key.Equals("s_Operand" + 3)).Value;
                    }

                    if (forIlText.Text.Any(kvp => kvp.Key.Equals("s_Operand" + 4)))
                    {
                        incrementationStep = forIlText.Text.First(kvp => kvp.Key.Equals("s_Operand" + 4)).Value;
                    }
                }
            }

            // This runs whether or not the expression matched; each operand other than the sign
            // that is a known symbol in the PLC objects is replaced by what GetSymbol returns for
            // it, and the validators then receive that form.
            if (ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ContainsSymbol(loopCounter))
            {
                loopCounter = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetSymbol(loopCounter);
            }

            if (ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ContainsSymbol(startValue))
            {
                startValue = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetSymbol(startValue);
            }

            if (ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ContainsSymbol(endValue))
            {
                endValue = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetSymbol(endValue);
            }

            if (ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ContainsSymbol(incrementationStep))
            {
                incrementationStep = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetSymbol(incrementationStep);
            }
        }

        /// <summary>
        /// Accepts only a memory word operand that exists among the PLC objects and is allocated;
        /// empty input or any other operand type gives InvalidTypeOperand, an unknown address
        /// InexistantDescriptor, and a known but unallocated one NonAllocatedDescriptor.
        /// </summary>
        public static LadderValidationStates ValidateForLoopCounter(this string loopCounter)
        {
            if (string.IsNullOrEmpty(loopCounter))
            {
                return LadderValidationStates.InvalidTypeOperand;
            }

            if (OperandTypeHelpers.ItsOperandType(loopCounter) == SimpleOperandType.MemoryWord)
            {
                bool isAllocated;
                if (SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(loopCounter, out isAllocated))
                {
                    if (!isAllocated)
                    {
                        return LadderValidationStates.NonAllocatedDescriptor;
                    }
                }
                else
                {
                    return LadderValidationStates.InexistantDescriptor;
                }
            }
            else
            {
                return LadderValidationStates.InvalidTypeOperand;
            }

            return LadderValidationStates.Valid;
        }

        /// <summary>
        /// Start, end and step may each be either a memory word, checked exactly as the loop
        /// counter is, or an integer literal in the signed 16-bit range.
        /// </summary>
        public static LadderValidationStates ValidateForValuesAndIncrementation(this string valueOrIncrementation)
        {
            if (string.IsNullOrEmpty(valueOrIncrementation))
            {
                return LadderValidationStates.InvalidTypeOperand;
            }

            if (OperandTypeHelpers.ItsOperandType(valueOrIncrementation) == SimpleOperandType.MemoryWord)
            {
                bool isAllocated;
                if (SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(valueOrIncrementation, out isAllocated))
                {
                    if (!isAllocated)
                    {
                        return LadderValidationStates.NonAllocatedDescriptor;
                    }
                }
                else
                {
                    return LadderValidationStates.InexistantDescriptor;
                }
            }
            else
            {
                int intVal;
                // For example "40000" parses but returns ValueOutOfBounds, while "3000000000"
                // exceeds Int32, fails TryParse and returns InvalidTypeOperand; "-32768" and
                // "32767" are both Valid.
                if (!int.TryParse(valueOrIncrementation, out intVal))
                {
                    return LadderValidationStates.InvalidTypeOperand;
                }

                if (intVal < -32768 || intVal > 32767)
                {
                    return LadderValidationStates.ValueOutOfBounds;
                }
            }

            return LadderValidationStates.Valid;
        }

        /// <summary>
        /// Unlike the other validators this is not an extension method; the sign must equal one of
        /// the four comparison operators exactly, so "=" or "&lt;&gt;" return InvalidTypeOperand.
        /// </summary>
        public static LadderValidationStates ValidateForSign(string sign)
        {
            if (string.IsNullOrEmpty(sign))
            {
                return LadderValidationStates.InvalidTypeOperand;
            }

            if (!string.Equals(sign, ">") &&
                !string.Equals(sign, ">=") &&
                !string.Equals(sign, "<") &&
                !string.Equals(sign, "<="))
            {
                return LadderValidationStates.InvalidTypeOperand;
            }

            return LadderValidationStates.Valid;
        }
    }
}

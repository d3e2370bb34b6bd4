/*
 * Normalises IL instruction text and keeps fixed pin-name lists for function block inputs,
 * function block outputs and message outputs. FormatInstruction protects two-character sequences
 * with ConvertTwoCharsIntoGuid, runs SyntaxSymbolCheck, adds the missing space before % operands,
 * then restores the protected sequences in the result.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using Microsoft.Practices.ServiceLocation;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

    #endregion

    public static partial class InstructionValidator
    {
        #region Methods

        #region Instructions
        private static string CleanBlockExpression(string source)
        {
            // Drops everything before the first "[" and after the last "]", so "LD [%MW0:=1] x"
            // becomes "[%MW0:=1]". Without brackets the text comes back unchanged, and a missing
            // bracket leaves its side as it is.
            var start = source.IndexOf("[", StringComparison.Ordinal);
            if (start >= 0)
            {
                source = source.Remove(0, start);
            }

            var end = source.LastIndexOf("]", StringComparison.Ordinal);
            if (end >= 0 && end + 1 < source.Length)
            {
                source = source.Remove(end + 1, source.Length - (end + 1));
            }

            return source;
        }

        public static string FormatInstruction(string instruction)
        {
            var converted = instruction.ConvertTwoCharsIntoGuid(false);
            var syntaxCheckResult = SyntaxSymbolCheck(converted.Instruction);
            var formattedInstruction = syntaxCheckResult.InstructionText; // Missing space after LD

            // Spacing is all or nothing: if no % already follows a space or "[", every % gets a
            // space, so "LD%I0.1" becomes "LD %I0.1"; one spaced operand leaves all the others
            // untouched.
            if (formattedInstruction.Contains("%") && !formattedInstruction.Contains(" %") && !formattedInstruction.Contains("[%"))
            {
                formattedInstruction = formattedInstruction.Replace("%", " %").Trim();
            }
            else
            {
                formattedInstruction = formattedInstruction.Trim();
            }

            formattedInstruction = converted.ConvertedExpression.ConvertBackTwoCharsIntoGuid(formattedInstruction);            
            return formattedInstruction;
        }


        private static List<string> OrderedFbInputs = new List<string> { "IN", "R", "I", "O", "S", "CU", "CD", "U", "ENABLE", "SYNC" };
        /// <summary>
        /// Output entries carry the "LD " prefix, so they match whole load lines, while the input
        /// list holds bare pin names.
        /// </summary>
        private static List<string> OrderedFbOutputs = new List<string>
        {
            "LD Q", "LD E", "LD D", "LD F", "LD U",
            "LD TH0", "LD TH1", "LD INFREQ", "LD BUSY", "LD ERROR"
        };
        private static readonly List<string> OrderedMessageOutputs = new List<string>{"LD D","LD E"};

        #endregion

        #endregion Methods
    }
}

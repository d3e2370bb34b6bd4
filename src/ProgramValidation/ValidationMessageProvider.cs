/*
 * Turns the outcome of validating a ladder element into a user-facing message built from localized
 * resource templates. Two overloads read flag-style comparison or operation block states and
 * return one message, testing the descriptor flag before the expression flag. The third walks a
 * list of rule results, adds one formatted line for each non-valid result and joins them into a
 * multi-line text. When no error is reported, each overload returns the expression it was given,
 * unchanged. The class holds no state, so its methods can be called in any order.
 */
using System;
using System.Globalization;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    /// <summary>
    /// Static class to provide ladder elements validation message.
    /// </summary>
    public static class ValidationMessageProvider
    {
        /// <summary>
        ///  Build validation message for comparison expression
        /// </summary>
        /// <param name="validationState">Validation state</param>
        /// <param name="comparisonExpression">Comparison Expression</param>
        /// <returns>Validation message</returns>
        public static string BuildMessage(ComparisonBlockValidationStates validationState, string comparisonExpression)
        {

            // Tests the flag with a bitwise mask, so the branch fires whenever every bit of
            // InexistantDescriptor is set, whatever other flags the state carries. Because this
            // flag is checked first, a state holding both it and InvalidComparisonExpression
            // yields only the descriptor message.
            if ((validationState & ComparisonBlockValidationStates.InexistantDescriptor) == ComparisonBlockValidationStates.InexistantDescriptor)
            {
                // The comparison expression is inserted into the localized template using the
                // current culture. Returning here ends the method, so a second message is never
                // combined with this one.
                return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderComparisonInvalidDescriptor, comparisonExpression);
            }
            // Reached only when the descriptor flag is absent.
            if ((validationState & ComparisonBlockValidationStates.InvalidComparisonExpression) == ComparisonBlockValidationStates.InvalidComparisonExpression)
            {
                return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderComparatorInvalidComparisonExpression, comparisonExpression);
            }

            // No tested flag is set, for example a state with neither bit, so the expression comes
            // back unchanged instead of an error text.
            return comparisonExpression;

        }

        /// <summary>
        ///  Build validation message for operation expression
        /// </summary>
        /// <param name="validationState">Validation state</param>
        /// <param name="operationExpression">Operation Expression</param>
        /// <returns>Validation message</returns>
        public static string BuildMessage(OperationBlockValidationStates validationState, string operationExpression)
        {

            // Same precedence as the comparison overload: the descriptor flag is tested first with
            // a mask, so when both operation flags are present only the descriptor message is
            // returned.
            if ((validationState & OperationBlockValidationStates.InexistantDescriptor) == OperationBlockValidationStates.InexistantDescriptor)
            {
                return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderOperationInvalidDescriptor, operationExpression);
            }

            // Checked only after the descriptor test fails; the operator template receives the
            // operation expression as its single argument.
            if ((validationState & OperationBlockValidationStates.InvalidOperationExpression) == OperationBlockValidationStates.InvalidOperationExpression)
            {
                return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderOperatorInvalidOperationExpression, operationExpression);
            }

            // With neither flag set the expression itself is returned, the same fallback the
            // comparison overload uses.
            return operationExpression;

        }


        /// <summary>
        ///  Build validation message
        /// </summary>
        /// <param name="validationState">Validation state</param>
        /// <param name="expression">Expression</param>
        /// <returns>Validation message</returns>
        public static string BuildMessage(List<RuleResult> validationState, string expression)
        {
            // A null list is treated like a list with no errors. The expression is returned before
            // the loop, which would otherwise throw on a null list.
            if (validationState == null)
            {
                return expression;
            }
            
            // Collects one line for each reported problem. Whether it is empty after the loop
            // decides between returning the expression and returning the messages.
            StringBuilder resultMessage = new StringBuilder();                

            // Results are rendered in list order, so the user reads them in the order they were
            // added. Duplicate results produce duplicate lines.
            foreach (RuleResult currentResult in validationState)
            {
                // Each state maps to one localized template. A template gets the method's
                // expression, a fixed resource text, the result's Elements, the first of those
                // elements, or no argument at all. A new state needs a case here, otherwise the
                // default branch throws.
                switch (currentResult.State)
                {
                    case LadderValidationStates.InvalidComparisonExpression:
                        // Expression-level states format the expression passed to the method
                        // rather than the result's Elements, so every such result in the list
                        // inserts the same text.
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderComparatorInvalidComparisonExpression, expression));
                        break;

                    case LadderValidationStates.InvalidOperationExpression:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderOperatorInvalidOperationExpression, expression));
                        break;

                    // A syntax error in the whole expression also quotes the method's expression
                    // argument.
                    case LadderValidationStates.SyntaxExpressionError:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidSyntaxExpression, expression));
                        break;

                    // Element-level states hand currentResult.Elements to string.Format as its
                    // argument, so its declared type decides what fills the placeholders. If it is
                    // declared as an object array, each item fills its own placeholder. Otherwise
                    // the single value is shown through its ToString.
                    case LadderValidationStates.SyntaxElementError:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidSyntaxElement, currentResult.Elements));
                        break;

                    // InvalidFormat shows the reported elements in the generic invalid-format
                    // template.
                    case LadderValidationStates.InvalidFormat:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidFormat, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidComparisonFormat:
                        // Reuses the invalid-format template but fills it with the
                        // LadderComparisonFormats resource text instead of the elements, so the
                        // inserted text is fixed and does not depend on the result.
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidFormat, LocalizationResources.LadderComparisonFormats));
                        break;

                    case LadderValidationStates.InvalidOperationFormat:
                        // Same pattern for operation blocks, using the LadderOperationFormats
                        // resource text.
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidFormat, LocalizationResources.LadderOperationFormats));
                        break;

                    case LadderValidationStates.InvalidExchange:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidExchange, currentResult.Elements));
                        break;

                    // The missing-operand family passes no argument, so the template is used as
                    // written. string.Format still parses it, and a template containing a
                    // placeholder would raise FormatException here.
                    case LadderValidationStates.MissingOperand:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderMissingOperand));
                        break;

                    case LadderValidationStates.MissingLeftOperand:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderMissingLeftOperand));
                        break;

                    case LadderValidationStates.MissingOperator:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderMissingOperator));
                        break;

                    case LadderValidationStates.UnsupportedComparisonOperator:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.UnsupportedComparisonOperator, currentResult.Elements));
                        break;

                    case LadderValidationStates.MissingRightOperand:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderMissingRightOperand));
                        break;

                    case LadderValidationStates.MissingOp2RightOperand:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderMissingOp2RightOperand));
                        break;

                    case LadderValidationStates.MissingOp3RightOperand:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderMissingOp3RightOperand));
                        break;

                    // Symbol states quote the reported elements, not the full expression.
                    case LadderValidationStates.InexistantSymbol:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInexistantSymbol, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidSymbol:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidSymbol, currentResult.Elements));
                        break;

                    // InvalidDescriptor is paired with the LadderOperatorInexistantDescriptor
                    // template, and InexistantDescriptor below with LadderInvalidDescriptor. This
                    // pairing, not the state name, decides the text shown.
                    case LadderValidationStates.InvalidDescriptor:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderOperatorInexistantDescriptor, currentResult.Elements));
                        break;

                    case LadderValidationStates.InexistantDescriptor:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidOperandAddressOverBound:
                        // Only the first element is used. It is turned into text so that the same
                        // string feeds both the address lookup and the message.
                        string firstElement = currentResult.Elements.FirstOrDefault().ToString();
                        // The returned number selects which of the two messages below is built.
                        int limitation = AddressParser.GetLimitationFollowingAddress(firstElement);
                        // Zero means no bound is reported. For example, a result of 0 falls
                        // through to the descriptor template, while any other value, say 100, is
                        // shown with the address as the maximum bound.
                        if (limitation != 0)
                        {
                            resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.InvalidOperandAddressOverMaxBound, firstElement, limitation));
                        }
                        else
                        {
                            // Without a bound, the address is reported with the same template the
                            // InvalidDescriptor case uses.
                            resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderOperatorInexistantDescriptor, firstElement));
                        }
                        break;

                    case LadderValidationStates.InvalidInputOrOutputUsing:
                        // Only the first element reaches this template, unlike most cases, which
                        // pass all of Elements.
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.InvalidIOUsing, currentResult.Elements.FirstOrDefault()));
                        break;

                    case LadderValidationStates.UndefinedGrafcetStep:
                        // This template and the one for NonAllocatedDescriptor come from the
                        // CommonResources alias, not from the business-layer resources used
                        // elsewhere, so changing their text means editing that other resource set.
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, CommonResources.LocalizationResources.GrafcetStepUndefined, currentResult.Elements));
                        break;

                    case LadderValidationStates.NonAllocatedDescriptor:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, CommonResources.LocalizationResources.LadderOperatorNonAllocatedDescriptor, currentResult.Elements));
                        break;

                    case LadderValidationStates.InexistantSubDescriptor:
                        // InexistantSubDescriptor quotes Elements in the sub-descriptor template.
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidSubDescriptor, currentResult.Elements));
                        break;

                    // The operand and operand-type states each have a template for every position
                    // (the operand itself, left, right, and the second and third right operands),
                    // all filled from Elements.
                    case LadderValidationStates.InvalidOperand:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidOperand, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidLeftOperand:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidLeftOperand, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidRightOperand:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidRightOperand, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidOp2RightOperand:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidOp2RightOperand, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidOp3RightOperand:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidOp3RightOperand, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidTypeOperand:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidTypeOperand, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidTypeLeftOperand:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidTypeLeftOperand, currentResult.Elements));
                        break;

                    // Two states share one template about word table length, so the produced text
                    // does not tell them apart.
                    case LadderValidationStates.InvalidDintToAsciiIndex:
                    case LadderValidationStates.InvalidWordTableLength:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidWordTableLengthForInstruction, currentResult.Elements));
                        break;

                    // The two-char-string index state has its own template, placed between the
                    // type cases.
                    case LadderValidationStates.InvalidBitStringWithTwoCharStringsIndex:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidBitStringWithTwoCharStringsIndex, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidTypeRightOperand:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidTypeRightOperand, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidTypeOp2RightOperand:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidTypeOp2RightOperand, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidTypeOp3RightOperand:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidTypeOp3RightOperand, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidRange:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidRange, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidIndex:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidIndex, currentResult.Elements));
                        break;

                    // The two alignment states differ only in their template, one for a multiple
                    // of 8 and one for 16.
                    case LadderValidationStates.ObjectIndexNotMultipleOf8:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderObjectIndexNotMultipleOf8, currentResult.Elements));
                        break;

                    case LadderValidationStates.ObjectIndexNotMultipleOf16:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderObjectIndexNotMultipleOf16, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidBitStringRangeLength:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidBitStringRangeLength, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidTableLenForString:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidTableLenForString, currentResult.Elements));
                        break;

                    // Mismatch states each have their own template filled from Elements: left
                    // against right operands, right against right operands, bit string and range
                    // lengths, and type.
                    case LadderValidationStates.IncompatibleLeftRightOperands:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderIncompatibleLeftRightOperands, currentResult.Elements));
                        break;

                    case LadderValidationStates.DifferentBitStringLengths:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.DifferentBitStringLengths, currentResult.Elements));
                        break;

                    case LadderValidationStates.DifferentRangeLengths:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.DifferentRangeLengths, currentResult.Elements));
                        break;

                    case LadderValidationStates.IncompatibleRightRightOperands:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderIncompatibleRightRightOperands, currentResult.Elements));
                        break;

                    case LadderValidationStates.NotTheSameType:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderNotTheSameType, currentResult.Elements));
                        break;

                    case LadderValidationStates.MultiOperandOperationBlockIsNotAllowed:
                        // These three templates are appended as they are, without string.Format,
                        // so braces in the resource text appear literally and nothing from the
                        // result or the expression is inserted.
                        resultMessage.AppendLine(LocalizationResources.LadderMultiOperandOperationBlockNotAllowed);
                        break;

                    case LadderValidationStates.MultiOperandComparisonBlockIsNotAllowed:
                        resultMessage.AppendLine(LocalizationResources.LadderMultiOperandComparisonBlockNotAllowed);
                        break;

                    case LadderValidationStates.StringsNotAllowed:
                        resultMessage.AppendLine(LocalizationResources.LadderStringNotAllowed);
                        break;

                    case LadderValidationStates.MultiOperandCustomMessage:
                        // Here the first element is itself the message text. First throws
                        // InvalidOperationException on an empty sequence, so a result with this
                        // state must carry at least one element.
                        resultMessage.AppendLine(currentResult.Elements.First().ToString());
                        break;

                    // The value states (invalid number, bounds, bounds after conversion, not
                    // allowed, malformed, not even, minimum bound) each quote Elements in their
                    // own template.
                    case LadderValidationStates.InvalidNumber:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidNumber, currentResult.Elements));
                        break;

                    case LadderValidationStates.ValueOutOfBounds:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderValueOutOfBounds, currentResult.Elements));
                        break;

                    case LadderValidationStates.ValueOutOfBoundsAfterConversion:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderValueOutOfBoundsConversion, currentResult.Elements));
                        break;

                    case LadderValidationStates.ValueNotAllowed:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderValueNotAllowed, currentResult.Elements));
                        break;

                    case LadderValidationStates.MalformedValue:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderMalformedValue, currentResult.Elements));
                        break;

                    case LadderValidationStates.ValueNotEven:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderValueNotEven, currentResult.Elements));
                        break;
                    case LadderValidationStates.ValueOutOfMinBound:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderValueOutOfMinBound, currentResult.Elements));
                        break;
                    // Division or remainder by zero and an invalid boolean follow the same
                    // Elements pattern.
                    case LadderValidationStates.DivRemByZero:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderDivRemByZero, currentResult.Elements));
                        break;
                    case LadderValidationStates.InvalidBoolean:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidBoolean, currentResult.Elements));
                        break;

                    // The equal-length ranges state quotes Elements like the cases above.
                    case LadderValidationStates.InvalidEqualArrLengthRanges:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidEqualArrLengthRanges, currentResult.Elements));
                        break;

                    case LadderValidationStates.InvalidArrayLength:
                        // InvalidArrayLength formats its template with no argument, like the
                        // missing-operand cases, so no element appears in the text.
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.InvalidArrayLength));
                        break;
                    // The read-only and extension states for function blocks each quote Elements
                    // in their own template.
                    case LadderValidationStates.WriteIntoBlkReadonlyExtension:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderWriteIntoBlkReadonlyExtension, currentResult.Elements));
                        break;
                    case LadderValidationStates.WriteIntoBlkReadonly:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderWriteIntoBlkReadonly, currentResult.Elements));
                        break;
                    case LadderValidationStates.BlkExtensionNotFound:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderBlkExtensionNotFound, currentResult.Elements));
                        break;
                    case LadderValidationStates.BlkExtensionNotAllowed:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderBlkExtensioNotAllowed, currentResult.Elements));
                        break;
                    case LadderValidationStates.IncompatibleBlkExtensions:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderBlkIncompatibleExtensions, currentResult.Elements));
                        break;
                    // Single-word and double-word function block expressions have separate
                    // templates, and a function block that is not configured has a third.
                    case LadderValidationStates.InvalidFunctionBlockSingleWordExpression:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidSingleWordDescriptor, currentResult.Elements));
                        break;
                    case LadderValidationStates.InvalidFunctionBlockDoubleWordExpression:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDoubleWordDescriptor, currentResult.Elements));
                        break;
                    case LadderValidationStates.InvalidNotConfiguredFunctionBlock:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor_NotConfiguredFunctionBlock, currentResult.Elements));
                        break;
                    case LadderValidationStates.UnexpectedFbParameterEnumerationValue:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderUnexpectedEnumerationValue, currentResult.Elements));
                        break;
                    // The remaining states follow the Elements pattern. Cases written with
                    // String.Format call the same method as string.Format, under its type name.
                    case LadderValidationStates.TooLongArithmeticExpression:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderTooLongArithmeticExpression, currentResult.Elements));
                        break;
                    case LadderValidationStates.IncompatibleConfigurationForExchInstruction:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.IncompatibleConfigurationForExchInstruction, currentResult.Elements));
                        break;
                    case LadderValidationStates.SystemObjectReadOnly:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.SystemObjectReadOnly, currentResult.Elements));
                        break;
                    case LadderValidationStates.IoScannerAddressReadOnly:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.IoScannerAddressReadOnly, currentResult.Elements));
                        break;
                    case LadderValidationStates.TwoCharsInvalidUsing:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.TwoCharsInvalidUsing, currentResult.Elements));
                        break;
                    // Read-only use by the motion task table and invalid operation-everywhere use
                    // each have their own template.
                    case LadderValidationStates.ReadOnlyObjectUsedByMotionTaskTable:
                        resultMessage.AppendLine(String.Format(CultureInfo.CurrentCulture, LocalizationResources.FunctionBlockUsedByMotionTable, currentResult.Elements));
                        break;
                    case LadderValidationStates.OperationEverywhereInvalidUsing:
                        resultMessage.AppendLine(String.Format(CultureInfo.CurrentCulture, LocalizationResources.OperationEverywhereInvalidUsingMessage, currentResult.Elements));
                        break;
                    case LadderValidationStates.LadderMultiOperandOperationEverywhereNotAllowed:
                        resultMessage.AppendLine(String.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderMultiOperandOperationEverywhereNotAllowed, currentResult.Elements));
                        break;
                    case LadderValidationStates.MemoryWordWithUserDefineFunctionBlockIndexNotAllowed:
                        resultMessage.AppendLine(String.Format(CultureInfo.CurrentCulture, LocalizationResources.MemoryWordWithUserDefineFunctionBlockIndexNotAllowed, currentResult.Elements));
                        break;
                    // Both states, Detected and NotAllowed, share the not-allowed template, so the
                    // user sees the same text for either.
                    case LadderValidationStates.ExtentionWithIndexedFunctionBlockDetected:
                    case LadderValidationStates.ExtentionWithIndexedFunctionBlockNotAllowed:
                        resultMessage.AppendLine(String.Format(CultureInfo.CurrentCulture, LocalizationResources.ExtentionWithIndexedFunctionBlockNotAllowed, currentResult.Elements));
                        break;
                    // The functional-level states separate unsupported objects from unsupported
                    // instructions.
                    case LadderValidationStates.UnsupportedObjectWithActualFunctionalLevel:
                        resultMessage.AppendLine(String.Format(CultureInfo.CurrentCulture, LocalizationResources.UnsupportedObjectWithActualFunctionalLevel, currentResult.Elements));
                        break;
                    case LadderValidationStates.UnsupportedInstructionWithActualFunctionalLevel:
                        resultMessage.AppendLine(String.Format(CultureInfo.CurrentCulture, LocalizationResources.UnsupportedInstructionWithActualFunctionalLevel, currentResult.Elements));
                        break;
                    case LadderValidationStates.FunctionBlockUsedAsLocalFbInstance:
                        resultMessage.AppendLine(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderFunctionBlockUsedAsLocalFbInstance, currentResult.Elements));
                        break;
                    // A state with no case lands here and throws, naming the state. The exception
                    // leaves the method, so messages already built for earlier results are lost.
                    default:
                        throw new NotImplementedException(string.Format("No message found for {0}", currentResult.State));
                    // The order of case labels in a C# switch does not affect matching, so Valid
                    // is still handled here even though it comes after default. It adds no line.
                    case LadderValidationStates.Valid:
                        // Case valid, no error message for this elements after validation
                        break;
                }
            }

            // The builder is empty when the list was empty or held only Valid results. The
            // expression is then returned, as in the null case.
            if (string.IsNullOrEmpty(resultMessage.ToString()))
            {
                return expression;
            }

            // Trim removes the line terminator left by the last AppendLine. For example, two
            // errors A and B give A, a line break, then B, with no trailing break. Whitespace at
            // the start of the first message and at the end of the last one is removed too.
            return resultMessage.ToString().Trim();
        }
    }
}

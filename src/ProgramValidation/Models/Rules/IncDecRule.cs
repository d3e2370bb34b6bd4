/*
 * Validates unary Increment and Decrement instructions whose one operand must be a writable word
 * or double-word object. Apply checks that operand against the two type lists built in the
 * constructor. For a system word it then looks up the current CPU's catalogue entry, and for an IO
 * scanner output register it asks IoScannerHelper whether the address is read-only. Function-block
 * operands also get their extension checked against the size that matched. Results accumulate in
 * ResultsHelper after base.Apply runs.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
	public class IncDecRule : Rule
	{
		/// <summary>
		/// Holds writable word types, and OperandDWord holds writable double-word types. An operand
		/// is accepted if its type is in either list.
		/// </summary>
		protected List<SimpleOperandType> OperandWord;
		protected List<SimpleOperandType> OperandDWord;

		public IncDecRule()
		{
			IsRelevantFor = RuleAbout.Arithmetic;

			OperandWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.Write).ToList();
			OperandDWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.Write).ToList();
		}

		public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
		{
			base.Apply(binaryInstruction);

			// if the instruction kept its single operand
			if (binaryInstruction.IsValidUnaryInstruction && binaryInstruction.SingleOperand.IsExpression && !binaryInstruction.SingleOperand.Expression.IsBinary)
			{
				// if UnaryExpressionOperator is "Increment" or "Decrement" then Expression.SingleOperand = Operand
				if (binaryInstruction.SingleOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Increment ||
					 binaryInstruction.SingleOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Decrement)
				{
					// if the operand is not decomposed
					if (binaryInstruction.SingleOperand.Expression.SingleOperand.Count == 1)
					{
						// Exactly one composed operand is required. A decomposed operand, where
						// Count is not 1, gets no result from this rule at all.
						ComposedOperand operand = binaryInstruction.SingleOperand.Expression.SingleOperand.First();

						// Only variables and function-block operands are accepted, and any other
						// operand kind is reported as an invalid type.
						if (operand.IsVariable || operand.IsFunctionBlock)
						{
							// check if operand's object type is allowed or not
							if (!OperandWord.Contains(operand.OperandType) && !OperandDWord.Contains(operand.OperandType))
							{
								ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOperand, operand.ToString(UseSymbols));
							}
							else
							{
								// check if the system object is read-only
								if (operand.OperandType == SimpleOperandType.SystemWord)
								{
									// The read-only checks run only after the type is known to be
									// allowed, so an invalid-type operand never also gets a
									// read-only result. The project, the CPU reference and the
									// catalogue are resolved through the service locator on every
									// call. If the catalogue has no item for that reference, the
									// check is skipped.
									var context = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
									var catalogService = ServiceLocator.Current.GetInstance<ICatalogueService>();
									var currentDevice = catalogService.GetCatalogueItem(((DeviceObject)context.CurrentProject.HardwareConfiguration.Plc.Cpu).Reference);
									if (currentDevice != null)
									{
										IList<string> systemReadOnlyObjects = currentDevice.SystemObjectsReadOnly;
										// Matching is on the operand's base variable name, using
										// exact, case-sensitive string equality.
										if (systemReadOnlyObjects.Any(s => s.Equals(operand.Variable.BaseVariable)))
										{
											ResultsHelper.AddResult(LadderValidationStates.SystemObjectReadOnly, operand.Variable.BaseVariable);
										}
									}
								}

								// check if the ioscanner word is read-only
								else if (operand.OperandType == SimpleOperandType.RegisterOutputIoScanner && IoScannerHelper.IsAddressReadOnly(operand.Variable.BaseVariable))
								{
									ResultsHelper.AddResult(LadderValidationStates.IoScannerAddressReadOnly, operand.Variable.BaseVariable);
								}

								// check function block extension
								if (operand.IsFunctionBlock)
								{
									// The extension check is picked by the list that holds the
									// operand's type. A type present in both lists would be
									// checked for both extensions.
									if (OperandWord.Contains(operand.OperandType) && IfBlkWithWordExtension(operand))
									{
										CheckWordExtensionOnly(operand, null);
									}

									if (OperandDWord.Contains(operand.OperandType) && IfBlkWithDoubleExtension(operand))
									{
										CheckDoubleExtensionOnly(operand, null);
									}
								}
							}
						}
						else
						{
							// Values, expressions and any operand that is neither a variable nor a
							// function block land here.
							ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOperand, operand.ToString(UseSymbols));
						}
					}
				}
			}

			// Results are returned even when the instruction is not an increment or decrement, and
			// in that case this rule adds nothing.
			return ResultsHelper.Results;
		}
	}
}

/*
 * Holds one row of the data logging grid: its position, the address the user typed, and the symbol
 * and comment found for that address. Setting Address upper-cases it, refreshes Symbol and Comment
 * from the PLC object store, and asks the owning DataLoggingAdvancedViewModel to revalidate every
 * row. The "Address" indexer holds the validation rules and returns the first message that
 * applies, or an empty string. ValidateRecord caches that result in IsValid. Some rules read state
 * owned by the parent, such as the logging type and the addresses of later rows.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.UserFunctionObjectsRelations;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Monitoring;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;
using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.DataLogging
{
	public class DataLoggingRecordViewModel : DirtyViewModelBase, IDataErrorInfo, IReleaseEvent
	{
		private int _index;
		private string _address;
		private string _symbol;
		private string _comment;
		private bool _isValid;
		/// <summary>
		/// Owning grid; when null, the indexer reports no error and address changes skip grid
		/// revalidation.
		/// </summary>
		private DataLoggingAdvancedViewModel _dataLoggingAdvancedViewModel;

		public int Index
		{
			get { return _index; }
			set
			{
				if (_index != value)
				{
					_index = value;
					OnPropertyChanged("Index");
				}
			}
		}

		public string Address
		{
			get { return _address; }
			set
			{
				if (_address != value)
				{
					// Upper-casing lets the element-name match in the indexer compare against
					// upper-cased names; null and empty are stored unchanged.
					if (!String.IsNullOrEmpty(value))
						value = value.ToUpperInvariant();
					_address = value;
					OnPropertyChanged("Address");
					// The lookups also run when the address is cleared, so Symbol and Comment
					// follow the new value.
					Symbol = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetSymbol(_address);
					Comment = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetComment(_address);
					// The constructor sets the parent before Address, so building a row also
					// revalidates the parent's existing rows.
					if (_dataLoggingAdvancedViewModel != null)
					{
						_dataLoggingAdvancedViewModel.ValidateGrid();
					}
				}
			}
		}

		public string Symbol
		{
			get { return _symbol; }
			set
			{
				if (_symbol != value)
				{
					_symbol = value;
					OnPropertyChanged("Symbol");
				}
			}
		}

		public string Comment
		{
			get { return _comment; }
			set
			{
				if (_comment != value)
				{
					_comment = value;
					OnPropertyChanged("Comment");
				}
			}
		}

		public bool IsValid
		{
			get { return _isValid; }
			set
			{
				if (_isValid != value)
				{
					_isValid = value;
					OnCleanPropertyChanged("IsValid");
				}
			}
		}

		public DataLoggingRecordViewModel(DataLoggingAdvancedViewModel dataLoggingAdvancedViewModel, int index, string value)
		{
			_dataLoggingAdvancedViewModel = dataLoggingAdvancedViewModel;
			// A new row starts valid, so it shows no error until ValidateRecord runs.
			_isValid = true;
			Index = index;
			Address = value;
			// The Index and Address assignments above are not user edits, so the row starts clean.
			SetClean();
		}

		public string Error
		{
			get
			{
				// Only the Address rule contributes to the row's error.
				return this["Address"];
			}
		}

		public string this[string columnName]
		{
			get
			{
				switch (columnName)
				{
					case "Address":
						if (_dataLoggingAdvancedViewModel == null) return string.Empty;
						{
							if (!String.IsNullOrEmpty(_address))
							{
								// The address is converted to its internal form for typing and
								// lookup, while the typed _address is still used in messages and
								// in comparisons with block inputs and outputs.
								var userFunctionBlockPouRelations = ServiceLocator.Current.GetInstance<IUserFunctionObjectsRelation>().GetAllUserFunctionBlockPouRelations();
								var internalLdAddressAddress = InstructionValidator.UserToInternalUdfFormat(_address, userFunctionBlockPouRelations, true);
								SimpleOperandType operandType = OperandTypeHelpers.ItsOperandType(internalLdAddressAddress);
								// Rejected when the operand type is unknown, or when it names a
								// function block itself with no dotted member.
								if ((operandType == SimpleOperandType.None) || ((OperandTypeHelpers.IsFunctionBlock(internalLdAddressAddress)) && !internalLdAddressAddress.Contains(".")))
								{
									return String.Format(LocalizationResources.InvalidAddress, _address);
								}
								bool isAllocated;
								// The address must exist and must also be allocated.
								if (!ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ContainsAddress(internalLdAddressAddress, out isAllocated))
								{
									return String.Format(LocalizationResources.DoesNotExist, _address);
								}
								if (!isAllocated)
								{
									return String.Format(CommonLocalizationResources.LadderOperatorNonAllocatedDescriptor, _address);
								}
								// In EventLog mode, only the row with Index 0 may hold an address,
								// and it must be a memory word; a memory word on row 2 still gets
								// DatalogEventLogError.
								if (_dataLoggingAdvancedViewModel.DataLoggingType == DataLoggingType.EventLog)
								{
									if (Index != 0)
									{
										return LocalizationResources.DatalogEventLogError;
									}
									if (operandType != SimpleOperandType.MemoryWord)
									{
										return LocalizationResources.FieldShouldBeAMemoryWord;
									}
								}
								else if (_dataLoggingAdvancedViewModel.DataLoggingType == DataLoggingType.SingleFile)
								{
									// In SingleFile mode, range, indexed and bit-extraction
									// operands are rejected.
									if (OperandTypeHelpers.IsRange(operandType) || OperandTypeHelpers.IsIndex(operandType) || OperandTypeHelpers.IsBitExtraction(operandType))
									{
										return String.Format(LocalizationResources.LadderValueNotAllowed, _address);
									}
								}
								// The remaining checks run only when the address resolves to a PLC
								// object; otherwise the address passes.
								var basePlcObject = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(internalLdAddressAddress, false, true);
								if (basePlcObject != null)
								{
									if (!AllocationHelper.IsStrictlyAllocated(basePlcObject, operandType))
									{
										return String.Format(CommonLocalizationResources.LadderOperatorNonAllocatedDescriptor, _address);
									}
									var configurableObject = basePlcObject as IConfigurableObject;
									if (configurableObject != null && !configurableObject.IsConfigured)
									{
										return String.Format(LocalizationResources.LadderInvalidDescriptor_NotConfiguredFunctionBlock, _address);
									}
									var doubleWordObject = basePlcObject as IDoubleWordFunctionBlock;
									// When the member does not match the block's single or double
									// word setting, the message is chosen by that setting.
									if (doubleWordObject != null && !OperandTypeHelpers.IsFbExtensionCompatibleWithConfig(operandType, _address, doubleWordObject.UseDoubleWord))
									{
										if (doubleWordObject.UseDoubleWord)
										{
											return String.Format(LocalizationResources.LadderInvalidSingleWordDescriptor, _address);
										}
										return String.Format(LocalizationResources.LadderInvalidDoubleWordDescriptor, _address);
									}
									var functionBlock = basePlcObject as IOtherFunctionBlock;
									if (functionBlock != null)
									{
										// For user-defined blocks, any input or output is
										// rejected; for other blocks, inputs and outputs are
										// rejected and extensions only when typed BOOL.
										var udfNet = basePlcObject as UserDefineFunctionBlock;
										if (udfNet != null)
										{
											if (udfNet.GetFunctionBlockInputs.Contains(_address) || udfNet.GetFunctionBlockOutputs.Contains(_address))
											{
												return String.Format(LocalizationResources.InvalidAddress, _address);
											}
										}
										else if (functionBlock.GetFunctionBlockInputs.Contains(_address))
										{
											return String.Format(LocalizationResources.InvalidAddress, _address);
										}
										else if (functionBlock.GetFunctionBlockOutputs.Contains(_address))
										{
											return String.Format(LocalizationResources.InvalidAddress, _address);
										}
										else if (functionBlock.GetFunctionBlockExtensions.Contains(_address))
										{
											var monitorableAttribute = MonitorableValueHelper.GetMonitorableAttribute(basePlcObject, _address);

											if (monitorableAttribute != null)
											{
												switch (monitorableAttribute.TypeClass)
												{
													case TypeClass.BOOL:
														return String.Format(LocalizationResources.InvalidAddress, _address);
												}
											}
										}
									}
									var elementaryFunction = basePlcObject as IFunctionBlock;

									if (elementaryFunction != null)
									{
										var elements = elementaryFunction.AllElements;
										// Matches the address against "<block
										// address>.<upper-cased visible name>"; inputs, outputs
										// and BOOL parameters are rejected.
										var element = elements.FirstOrDefault(a => _address == string.Format("{0}.{1}", basePlcObject.Address, a.VisibleName.ToUpperInvariant()));
										if (element != null)
										{
											var fbInputElement = element as FbInputElement;
											if (fbInputElement != null)
											{
												return String.Format(LocalizationResources.InvalidAddress, _address);
											}
											var fbOutputElement = element as FbOutputElement;
											if (fbOutputElement != null)
											{
												return String.Format(LocalizationResources.InvalidAddress, _address);
											}
											var parameterElement = element as FbParameterElementBase;
											if (parameterElement != null)
											{
												var compiledType = parameterElement.CompiledType;
												switch (compiledType)
												{
													case TypeClass.BOOL:
														return String.Format(LocalizationResources.InvalidAddress, _address);
												}
											}
										}
									}
								}
							}
							else if (_dataLoggingAdvancedViewModel.DataLoggingType == DataLoggingType.SingleFile)
							{
								// An empty row in SingleFile mode is an error when any later row
								// has an address. With rows 0 and 2 filled, row 1 gets
								// RequiredFieldEmpty, and the message clears once row 2 is
								// emptied, because every address change revalidates the grid.
								if (_dataLoggingAdvancedViewModel.Records.Any(r => r.Index > Index && !String.IsNullOrEmpty(r.Address)))
								{
									return LocalizationResources.RequiredFieldEmpty;
								}
							}
							break;
						}
				}
				return string.Empty;
			}
		}

		internal void ValidateRecord()
		{
			// Raising Address makes bound views query the indexer again; Error then runs the same
			// rules to set IsValid.
			OnCleanPropertyChanged("Address");
			IsValid = string.IsNullOrEmpty(Error);
		}

			/// <summary>
			/// The row holds nothing to release.
			/// </summary>
			public void UnsubscribeEvent()
			{
			}
		}
}

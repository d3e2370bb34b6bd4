/*
 * Resizes a dragged device's I/O collections to match its catalogue entry and gives each new
 * channel an address and default settings. AddIoIfNecessary looks up the catalogue item and then
 * fills, in order: digital inputs and outputs (optionally with prenamed symbols and comments in
 * the current UI culture), analog inputs and outputs, high-speed counters with their reflex
 * outputs, pulse train outputs and, for devices that are not a CpuDeviceObject, analog status
 * entries. Status entries wrap analog channels by position, so the analog collections are updated
 * before them. UpdatePtoAddress renumbers a PLC's CPU pulse train outputs and rewrites each
 * address according to the output's type.
 */
using System;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
	/// <summary>
	/// Plc helper for adding io when device is dragged.
	/// </summary>
	public static partial class PlcHelper
	{
		#region Methods


		/// <summary>
		/// Add io if necessary.
		/// </summary>
		/// <param name="draggedDevice">The dragged device.</param>
		/// <param name="mainIndex">The main index.</param>
		/// <param name="index">Index.</param>
		/// <param name="slotNumberIfCartridge">Slot number if it is a cartridge.</param>
		public static void AddIoIfNecessary(DeviceObject draggedDevice, int mainIndex, int index, int slotNumberIfCartridge = 0, bool changeTmAnaConf = true, bool getPrenaming = false, string oldCpuReference = null)
		{
			// Without a device there is nothing to update. A reference that the catalogue does not
			// know ends the call in the same silent way just below.
			if (draggedDevice == null)
			{
				return;
			}

			var draggedDeviceCatalogItem = CatalogueService.GetCatalogueItem(draggedDevice.Reference);
			if (draggedDeviceCatalogItem == null)
			{
				return;
			}
			// The device index derived from mainIndex is used in every digital and analog address
			// below, together with index and the channel number.
			var deviceIndex = GetDeviceIndex(mainIndex);
			
			// UpdateCollection gets the catalogue count, the device's collection and a factory for
			// a channel at position i. The address channel is slotNumberIfCartridge + i, so for
			// slot 2 the channel at i = 0 gets channel number 2.
			PlcObjects.UpdateCollection(CatalogHelper.GetDigitalInputsNumber(draggedDeviceCatalogItem), draggedDevice.DigitalInputs, i => new DiscretInput() { Address=string.Format(AddressTemplate,"%I", deviceIndex, index, slotNumberIfCartridge + i), Index=i});

			// Prenaming runs only when requested and when the catalogue lists entries. Each
			// input's Index picks its entry, so the prenaming list needs one entry for every input
			// index.
			if (getPrenaming && draggedDeviceCatalogItem.DigitalInputPrenaming.Count > 0)
			{
				foreach (DiscretInput input in draggedDevice.DigitalInputs)
				{
					IoPrenaming prenaming = draggedDeviceCatalogItem.DigitalInputPrenaming[input.Index];
					if (prenaming.Symbol != null)
					{
						// The localized symbol is used when the current UI culture is available
						// and the default otherwise. It is upper-cased invariantly before any
						// prefix is added.
						string symbol = prenaming.Symbol.AvailableCultures.Contains(CultureInfo.CurrentUICulture) ? prenaming.Symbol[CultureInfo.CurrentUICulture].ToUpperInvariant() : prenaming.Symbol.Default.ToUpperInvariant();
						if (!string.IsNullOrEmpty(draggedDeviceCatalogItem.PrenamingSymbolPrefix))
						{
							symbol = draggedDeviceCatalogItem.PrenamingSymbolPrefix + symbol;
						}
						// A symbol already in the context's PLC objects is passed to GetNewSymbol,
						// and its result is used in its place.
						if (SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(symbol))
						{
							symbol = GetNewSymbol(SoMachineBasicContext.Instance.PlcObjects, symbol);
						}
						// Symbol is assigned only when the prenaming defines one, so an input
						// without one keeps its current symbol.
						input.Symbol = symbol;
					}
					if (prenaming.Comment != null)
					{
						// The comment uses the same culture fallback as the symbol but keeps its
						// original case.
						input.Comment = prenaming.Comment.AvailableCultures.Contains(CultureInfo.CurrentUICulture) ? prenaming.Comment[CultureInfo.CurrentUICulture] : prenaming.Comment.Default;
					}
				}
			}
			// Digital outputs follow the same steps as the inputs, with the %Q prefix and the
			// outputs' own prenaming list.
			PlcObjects.UpdateCollection(CatalogHelper.GetDigitalOutputsNumber(draggedDeviceCatalogItem), draggedDevice.DigitalOutputs, i => new DiscretOutput() { Address=string.Format(AddressTemplate,"%Q", deviceIndex, index, slotNumberIfCartridge + i), Index=i});
			if (getPrenaming && draggedDeviceCatalogItem.DigitalOutputPrenaming.Count > 0)
			{
				foreach (DiscretOutput output in draggedDevice.DigitalOutputs)
				{
					IoPrenaming prenaming = draggedDeviceCatalogItem.DigitalOutputPrenaming[output.Index];
					if (prenaming.Symbol != null)
					{
						string symbol = prenaming.Symbol.AvailableCultures.Contains(CultureInfo.CurrentUICulture) ? prenaming.Symbol[CultureInfo.CurrentUICulture].ToUpperInvariant() : prenaming.Symbol.Default.ToUpperInvariant();
						if (!string.IsNullOrEmpty(draggedDeviceCatalogItem.PrenamingSymbolPrefix))
						{
							symbol = draggedDeviceCatalogItem.PrenamingSymbolPrefix + symbol;
						}
						if (SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(symbol))
						{
							symbol = GetNewSymbol(SoMachineBasicContext.Instance.PlcObjects, symbol);
						}
						output.Symbol = symbol;
					}
					if (prenaming.Comment != null)
					{
						output.Comment = prenaming.Comment.AvailableCultures.Contains(CultureInfo.CurrentUICulture) ? prenaming.Comment[CultureInfo.CurrentUICulture] : prenaming.Comment.Default;
					}
				}
			}

			CatalogHelper.GetAnalogInputsNumber(draggedDeviceCatalogItem);

			// Update analog inputs type.
			ChannelType defaultInput = CatalogHelper.GetAnalogInputsDefaultType(draggedDeviceCatalogItem);
			// When the catalogue has no defaults, type, scope and sampling become null, and
			// minimum and maximum become 0.
			var defaultInputType = defaultInput == null ? null : defaultInput.ValueType;

			// Update analog inputs scope.
			Scope analogInputScope = CatalogHelper.GetAnalogInputsDefaultScope(draggedDeviceCatalogItem);
			var defaultInputScope = analogInputScope == null ? null : analogInputScope.ValueScope;
			var defaultInputMinimum = analogInputScope == null ? 0 : analogInputScope.DefaultMinimum;
			var defaultInputMaximum = analogInputScope == null ? 0 : analogInputScope.DefaultMaximum;

			// Update analog inputs sampling.
			Sampling defaultInputSamplingValue = CatalogHelper.GetAnalogInputsDefaultSampling(draggedDeviceCatalogItem);
			var defaultInputSampling = defaultInputSamplingValue == null ? null : defaultInputSamplingValue.ValueSampling;

			// New analog inputs start with the catalogue defaults and %IW addresses.
			PlcObjects.UpdateCollection(CatalogHelper.GetAnalogInputsNumber(draggedDeviceCatalogItem), draggedDevice.AnalogInputs, i => new AnalogIO()
																															{
																																Address = string.Format(AddressTemplate, "%IW", deviceIndex, index, slotNumberIfCartridge + i),
																																Index = i,
																																IsInput = true,
																																Type = defaultInputType,
																																Scope = defaultInputScope,
																																Sampling = defaultInputSampling,
																																Minimum = defaultInputMinimum,
																																Maximum = defaultInputMaximum
																															});
			// With changeTmAnaConf set, every analog input, including existing ones, is reset to
			// the catalogue defaults. Only Address, Index, Symbol and Comment are carried over,
			// through the temporary object passed to Load.
			if (changeTmAnaConf)
			{

				foreach (AnalogIO io in draggedDevice.AnalogInputs)
				{
					AnalogIO saveIo = new AnalogIO()
						{
							Address = io.Address, 
							Index = io.Index, 
							IsInput = true, 
							Type = defaultInputType, 
							Scope = defaultInputScope, 
							Sampling = defaultInputSampling, 
							Minimum = defaultInputMinimum, 
							Maximum = defaultInputMaximum, 
							Symbol = io.Symbol, 
							Comment = io.Comment
						};

					io.Load(saveIo);
				}
			}
			// Update analog outputs.
			ChannelType defaultOutput = CatalogHelper.GetAnalogOutputsDefaultType(draggedDeviceCatalogItem);
			var defaultOutputType = defaultOutput == null ? null : defaultOutput.ValueType;

			var analogOutputScope = CatalogHelper.GetAnalogOutputsDefaultScope(draggedDeviceCatalogItem);
			var defaultOutputScope = analogOutputScope == null ? null : analogOutputScope.ValueScope;
			var defaultOutputMinimum = analogOutputScope == null ? 0 : analogOutputScope.DefaultMinimum;
			var defaultOutputMaximum = analogOutputScope == null ? 0 : analogOutputScope.DefaultMaximum;
			// Analog outputs have no sampling setting. A new output's fallback value is the
			// default minimum when that is positive and 0 otherwise: a minimum of 4 gives 4, and a
			// minimum of -10 gives 0.
			PlcObjects.UpdateCollection(CatalogHelper.GetAnalogOutputsNumber(draggedDeviceCatalogItem), draggedDevice.AnalogOutputs, i => new AnalogIO()
																																{
																																	Address = string.Format(AddressTemplate, "%QW", deviceIndex, index, slotNumberIfCartridge + i),
																																	Index = i,
																																	IsInput = false,
																																	Type = defaultOutputType,
																																	Scope = defaultOutputScope,
																																	Minimum = defaultOutputMinimum,
																																	Maximum = defaultOutputMaximum,
																																	FallbackValue = (short)((defaultOutputMinimum > 0) ? defaultOutputMinimum : 0)
																																});

			// The output reset also keeps each output's current FallbackValue, along with its
			// address, index, symbol and comment.
			if (changeTmAnaConf)
			{

				foreach (AnalogIO io in draggedDevice.AnalogOutputs)
				{
					AnalogIO saveIo = new AnalogIO()
						{
							Address = io.Address, 
							Index = io.Index, 
							IsInput = false, 
							Type = defaultOutputType, 
							Scope = defaultOutputScope, 
							Minimum = defaultOutputMinimum, 
							Maximum = defaultOutputMaximum, 
							FallbackValue = io.FallbackValue, 
							Symbol = io.Symbol, 
							Comment = io.Comment
						};

					io.Load(saveIo);
				}

			}
			// The counters are snapshotted by Index before the resize, so counter 2's settings can
			// be restored afterwards. Duplicate Index values would make ToDictionary throw.
			var hscClone = draggedDevice.HighSpeedCounters.Select(highSpeedCounter => highSpeedCounter.Clone() as HighSpeedCounter).ToDictionary(clone => clone.Index);

			// Counter addresses are %HSC followed by the position. Each new counter is built with
			// the catalogue's reflex output count for that position.
			PlcObjects.UpdateCollection(CatalogHelper.GetHscChannelNumber(draggedDeviceCatalogItem), draggedDevice.HighSpeedCounters,
				i => new HighSpeedCounter(CatalogHelper.GetHscReflexOutputNumber(draggedDeviceCatalogItem, i)) { Address = string.Format("%HSC{0}", i), Index = i });

			// When a CPU whose reference ends in "RN" is replaced by one that does not, and the
			// device has more than two counters, the counter at position 2 reloads its settings
			// from the snapshot.
			if (!string.IsNullOrEmpty(oldCpuReference) && oldCpuReference.EndsWith("RN") && !draggedDevice.Reference.EndsWith("RN"))
			{
				if (draggedDevice.HighSpeedCounters.Count>2)
				{
					draggedDevice.HighSpeedCounters[2].Load(hscClone.First(h => h.Key == 2).Value);
				}
			}
			
			for (int z = 0; z < CatalogHelper.GetHscChannelNumber(draggedDeviceCatalogItem); z++)
			{
				var hscIndex = z;
				// On a device whose reference ends in "RN", position 1 reads catalogue data for
				// counter index 2, so positions 0, 1 and 2 map to indexes 0, 2 and 2. The resolved
				// index is used for the reflex output count, the mappings and the Index of new
				// reflex outputs.
				if (draggedDevice.Reference.EndsWith("RN") && hscIndex == 1)
				{
					hscIndex = 2;
				}
				// Indexing HighSpeedCounters[z] relies on the collection holding at least the
				// catalogue count of counters after the update above.
				PlcObjects.UpdateCollection(CatalogHelper.GetHscReflexOutputNumber(draggedDeviceCatalogItem, hscIndex), draggedDevice.HighSpeedCounters[z].ReflexOutputs,
					j => new ReflexOutput() { Index = (uint)hscIndex });

				for (int l = 0; l < CatalogHelper.GetHscReflexOutputNumber(draggedDeviceCatalogItem, hscIndex); l++)
				{
					int? mapping = CatalogHelper.GetHscReflexOutputMapping(draggedDeviceCatalogItem, hscIndex, l);
					// A reflex output with no catalogue mapping keeps its current MappingIndex.
					if (mapping != null)
					{
						draggedDevice.HighSpeedCounters[z].ReflexOutputs[l].MappingIndex = (uint)mapping;
					}
				}
			}

			// Update pulse train output.
			PlcObjects.UpdateCollection(
				Math.Max(draggedDevice.TechnicalConfiguration.PtoMax, draggedDevice.TechnicalConfiguration.PlsPwmMax),
				draggedDevice.PulseTrainOutputs,
				i => new PulseTrainOutput()
						 {
							 Address = string.Format("%PLS{0}/%PWM{0}/%PTO{0}/%FREQGEN{0}", i),
							 Index = i
						 });

			// Status entries are built only for non-CPU devices. Each one wraps the analog channel
			// at the same position, so the analog collections must already be sized.
			if (!(draggedDevice is CpuDeviceObject))
			{

				PlcObjects.UpdateCollection(CatalogHelper.GetAnalogInputsNumber(draggedDeviceCatalogItem), draggedDevice.AnalogInputsStatus,
					i => new AnalogIoStatus(draggedDevice.AnalogInputs[i]) { Index = i });
				PlcObjects.UpdateCollection(CatalogHelper.GetAnalogOutputsNumber(draggedDeviceCatalogItem), draggedDevice.AnalogOutputsStatus,
					i => new AnalogIoStatus(draggedDevice.AnalogOutputs[i]) { Index = i });
			}
		}



		/// <summary>
		/// Updates the address of the PTO.
		/// </summary>
		/// <param name="plcModel">Model of the plc.</param>
		public static void UpdatePtoAddress(PlcEntity plcModel)
		{
			if ( plcModel == null )
			{
				return;
			}

			// The global index counts CPU pulse train outputs in collection order starting at 0,
			// so three outputs get 0, 1 and 2.
			int ptoGlobalIndex = 0;
			foreach ( PulseTrainOutput outputTemp in plcModel.Cpu.PulseTrainOutputs )
			{
				outputTemp.GlobalIndex = ptoGlobalIndex;
				// The template is chosen from the output's type, the technical configuration and
				// the index, and is then formatted with that same index.
				outputTemp.Address = string.Format(GetAddressTemplateAccordingPtoType(outputTemp.Type, plcModel.Cpu.TechnicalConfiguration, ptoGlobalIndex), ptoGlobalIndex);
				ptoGlobalIndex++;
			}
		}

		#endregion
	}
}

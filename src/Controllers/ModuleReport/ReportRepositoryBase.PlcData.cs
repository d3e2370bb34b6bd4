/*
 * Builds the PLC sections of a project report by turning configuration entities from the current
 * project into report data objects. Separate public methods gather high speed counter, pulse
 * generator, I/O bus, memory, watch list, constant and network assembly data, and per-item helpers
 * do the mapping and formatting. Pulse generator entries use I/O providers to find which physical
 * addresses are assigned to each output or input. Memory figures come from blocking calls into the
 * code generator service. Several methods call GetShowUsed, which reads one sub-report setting to
 * decide whether only used items are printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources.Helpers;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    public partial class ReportRepositoryBase : IReportRepository
    {
      #region Plc

      /// <summary>
      /// Gets the high speed counter datas.
      /// </summary>
      /// <param name="deviceObject">The device object.</param>
      /// <returns></returns>
      public IEnumerable<ReportHighSpeedCounterData> GetHighSpeedCounterDatas(DeviceObject deviceObject)
      {
          // Results go into a HashSet, so items that the element type treats as equal collapse
          // into one. A null device gives an empty set, not null.
          var reportData = new HashSet<ReportHighSpeedCounterData>();
          if (deviceObject == null)
              return reportData;

          // The single-item overload builds one report entry for each configured high speed
          // counter.
          foreach (HighSpeedCounter hsc in deviceObject.HighSpeedCounters)
              reportData.Add(this.GetHighSpeedCounterData(hsc));

          return reportData;
      }

      /// <summary>
      /// Gets the pulse generator datas.
      /// </summary>
      /// <param name="deviceObject">The device object.</param>
      /// <returns></returns>
      public IEnumerable<ReportPulseGeneratorData> GetPulseGeneratorData(DeviceObject deviceObject)
      {
          // A null device gives an empty set. Each pulse train output is mapped against the PLC of
          // the current project's hardware configuration, not against a PLC passed in by the
          // caller.
          var reportData = new HashSet<ReportPulseGeneratorData>();
          if (deviceObject == null)
              return reportData;

          foreach (PulseTrainOutput pto in deviceObject.PulseTrainOutputs)
              reportData.Add(this.GetPulseGeneratorData(pto, CurrentProject.HardwareConfiguration.Plc));

          return reportData;
      }

      /// <summary>
      /// Gets the pulse generator data.
      /// </summary>
      /// <param name="pulse">The pulse.</param>
      /// <param name="plcEntity">The plc entity.</param>
      /// <returns></returns>
      public ReportPulseGeneratorData GetPulseGeneratorData(PulseTrainOutput pulse, PlcEntity plcEntity)
      {
          // Fields shared by every pulse type are filled first, and the switch below adds the
          // fields that belong to one type only. Output holds the assigned address text from
          // GetPulseOutputMode, and both flags go through BoolToXstring.
          ReportPulseGeneratorData reportData = new ReportPulseGeneratorData()
          {
              PtoType = pulse.Type,
              IsUsed = this.BoolToXstring(pulse.Used),
              Address = pulse.Address,
              Type = EnumLocalizationHelper.GetEnumMemberLocalization(pulse.Type),
              Output = this.GetPulseOutputMode(pulse),
              IsConfigured = this.BoolToXstring(pulse.IsConfigured)
          };

          // Types not listed here keep only the shared fields.
          switch (pulse.Type)
          {
              case PtoTypeEnum.FreqGen:
                  {
                      // Numbers are written with the invariant culture, so the report text does
                      // not change with the user's locale.
                      reportData.Frequence = pulse.SignalFrequency.ToString(CultureInfo.InvariantCulture);
                      break;
                  }

              case PtoTypeEnum.Pls:
                  {
                      // Only the Pls type reports the double-word option, as a localized yes or
                      // no.
                      reportData.DoubleWord = pulse.UseDoubleWord ? LocalizationResources.Yes : LocalizationResources.No;
                      reportData.TimeBase = EnumLocalizationHelper.GetEnumMemberLocalization(pulse.TimeBase);
                      reportData.Preset = pulse.Preset.ToString(CultureInfo.InvariantCulture);
                      break;
                  }

              // Pwm reports the same time base and preset as Pls but has no double-word flag.
              case PtoTypeEnum.Pwm:
                  {
                      reportData.TimeBase = EnumLocalizationHelper.GetEnumMemberLocalization(pulse.TimeBase);
                      reportData.Preset = pulse.Preset.ToString(CultureInfo.InvariantCulture);
                      break;
                  }

              case PtoTypeEnum.PulseDirection:
                  {
                      // The pulse/direction case builds its own provider for the given PLC, and
                      // the using block disposes it at the end. Every assigned-I/O lookup in this
                      // case goes through this provider.
                      using (PulseTrainOutputIoProvider ioPrivider = new PulseTrainOutputIoProvider(plcEntity))
                      {
                          // The provider unsubscribes from assignable I/O and rebuilds its mapping
                          // before any GetAssignedIo call. The lookups below therefore run against
                          // a freshly built mapping.
                          ioPrivider.UnSubscribeAssignableIo();
                          ioPrivider.UpdateIoMapping();

                          // Both outputs are looked up once and reused by the output-mode switch.
                          // Either one may be null when no I/O is assigned.
                          AssignedIo firstOutput = ioPrivider.GetAssignedIo(pulse, "PtoPulseDirectionFirstOutput");
                          AssignedIo secondOutput = ioPrivider.GetAssignedIo(pulse, "PtoPulseDirectionSecondOutput");
                          // Output modes other than the two below leave OutputMode and Outputs
                          // unchanged.
                          switch (pulse.PtoObject.OutputMode)
                          {
                              case PtoOutputMode.ClockWiseCounterClockWise:
                                  reportData.OutputMode = LocalizationResources.PtoOutputModeClockWiseCounterClockWise;
                                  // In clockwise/counter-clockwise mode, output rows are added
                                  // only when both outputs are assigned. If either is missing, no
                                  // output row is added at all.
                                  if (firstOutput != null && secondOutput != null)
                                  {
                                      reportData.Outputs.Add(new ReportPulseGeneratorData.PtoIo
                                          { Address = firstOutput.Address, Name = LocalizationResources.PtoFirstAssignedOutputClockWise });
                                      reportData.Outputs.Add(new ReportPulseGeneratorData.PtoIo
                                          { Address = secondOutput.Address, Name = LocalizationResources.PtoSecondAssignedOutputClockWise });
                                  }
                                  break;
                              case PtoOutputMode.PulseDirection:
                                  reportData.OutputMode = LocalizationResources.PtoOutputModePulseDirection;
                                  // The first output row is added only when that output is
                                  // assigned.
                                  if (firstOutput != null)
                                  {
                                      reportData.Outputs.Add(new ReportPulseGeneratorData.PtoIo
                                          { Address = firstOutput.Address, Name = LocalizationResources.PtoFirstAssignedOutputPulseDirection });
                                  }

                                  // The second output row appears in this mode whether or not it
                                  // is assigned. When unassigned, it shows the localized "not
                                  // used" text in place of an address.
                                  if (secondOutput != null)
                                  {
                                      reportData.Outputs.Add(new ReportPulseGeneratorData.PtoIo
                                          { Address = secondOutput.Address, Name = LocalizationResources.PtoSecondAssignedOutputPulseDirection });
                                  }
                                  else
                                  {
                                      reportData.Outputs.Add(new ReportPulseGeneratorData.PtoIo
                                          { Address = LocalizationResources.enumNotUsed, Name = LocalizationResources.PtoSecondAssignedOutputPulseDirection });
                                  }

                                  break;
                          }

                          // The limit range appears only when software limits are enabled, written
                          // as low and high joined by two dots. For example, low -500 and high
                          // 2000 give "-500..2000". Otherwise the field keeps its default.
                          if (pulse.PtoObject.SoftwareLimitsEnable)
                          {
                              reportData.SoftwareLimit = string.Format("{0}..{1}", pulse.PtoObject.SoftwareLowLimit,
                                                                     pulse.PtoObject.SoftwareHighLimit);
                          }

                          // The motion parameters are copied in every case, as invariant-culture
                          // strings.
                          reportData.BacklashCompensation =
                              pulse.PtoObject.BacklashCompensation.ToString(CultureInfo.InvariantCulture);
                          reportData.MaximumVelocity =
                              pulse.PtoObject.MaximumVelocity.ToString(CultureInfo.InvariantCulture);
                          reportData.MaximumAcceleration =
                              pulse.PtoObject.MaximumAcceleration.ToString(CultureInfo.InvariantCulture);
                          reportData.StartVelocity =
                              pulse.PtoObject.StartVelocity.ToString(CultureInfo.InvariantCulture);
                          reportData.StopVelocity =
                              pulse.PtoObject.StopVelocity.ToString(CultureInfo.InvariantCulture);
                          reportData.FastStopDeceleration =
                              pulse.PtoObject.FastStopDeceleration.ToString(CultureInfo.InvariantCulture);
                          reportData.MaximumDeceleration =
                              pulse.PtoObject.MaximumDeceleration.ToString(CultureInfo.InvariantCulture);

                          // Each optional input is listed only if its I/O is found and reserved.
                          // The same io variable is reused for all three lookups.
                          AssignedIo io = ioPrivider.GetAssignedIo(pulse, "PtoRefInput");
                          if (io != null && io.IsReserved)
                          {
                              // The type text stays empty when the configured input type matches
                              // neither case below.
                              string type = string.Empty;
                              switch (pulse.PtoObject.RefInputType)
                              {
                                  case PtoRefInputType.NormallyOpen:
                                      type = LocalizationResources.PtoRefInputNormallyOpen;
                                      break;
                                  case PtoRefInputType.NormallyClosed:
                                      type = LocalizationResources.PtoRefInputNormallyClosed;
                                      break;
                              }

                              // The row records the input's address, the localized reference-input
                              // label and the contact type text.
                              reportData.Inputs.Add(new ReportPulseGeneratorData.PtoIo
                              {
                                  Address = io.Address,
                                  Name = LocalizationResources.lblRefInput,
                                  Type = type
                              });
                          }

                          // The Z-phase input follows the same pattern as the reference input, but
                          // reads ZPhaseInputType.
                          io = ioPrivider.GetAssignedIo(pulse, "PtoZPhaseInput");
                          if (io != null && io.IsReserved)
                          {
                              string type = string.Empty;
                              switch (pulse.PtoObject.ZPhaseInputType)
                              {
                                  case PtoRefInputType.NormallyOpen:
                                      type = LocalizationResources.PtoRefInputNormallyOpen;
                                      break;
                                  case PtoRefInputType.NormallyClosed:
                                      type = LocalizationResources.PtoRefInputNormallyClosed;
                                      break;
                              }

                              reportData.Inputs.Add(new ReportPulseGeneratorData.PtoIo
                              {
                                  Address = io.Address,
                                  Name = LocalizationResources.lblZPHaseInput,
                                  Type = type
                              });
                          }

                          // The probe input row has no Type.
                          io = ioPrivider.GetAssignedIo(pulse, "PtoProbeInput");
                          if (io != null && io.IsReserved)
                          {
                              reportData.Inputs.Add(new ReportPulseGeneratorData.PtoIo
                              {
                                  Address = io.Address,
                                  Name = LocalizationResources.lblProbeInput
                              });
                          }
                      }

                      break;
                  }
          }

          return reportData;
      }

      /// <summary>
      /// Gets the io bus data.
      /// </summary>
      /// <param name="plcEntity">The plc entity.</param>
      /// <returns></returns>
      public ReportIoBusData GetIoBusData(PlcEntity plcEntity)
      {
          // A null PLC gives null. So does a configuration whose consumption exceeds capacity.
          if (plcEntity == null)
              return null;

          // A new consumption object is computed from the CPU and its extensions on each call, so
          // nothing is cached between calls.
          IoBusConsumption ioBusConsumption = new IoBusConsumption();
          ioBusConsumption.UpdateConsumption(plcEntity.Cpu, plcEntity.Extensions);

          ReportIoBusData reportData = null;
          // Report data is produced only when the 24 V capacity covers its total consumption and
          // the 5 V capacity covers its own; equal values pass. For example, a 24 V capacity of
          // 400 against 450 consumed makes the method return null, even if 5 V is within budget.
          // Expander figures are copied into the result but play no part in this test.
          if ((ioBusConsumption.Power24VCapacities >= ioBusConsumption.Power24VTotalConsumption) &&
              (ioBusConsumption.Power5VCapacities >= ioBusConsumption.Power5VTotalConsumption))
          {
              reportData = new ReportIoBusData();
              reportData.Power5VCapacities = ioBusConsumption.Power5VCapacities;
              reportData.Power24VCapacities = ioBusConsumption.Power24VCapacities;
              reportData.Power5VTotalConsumption = ioBusConsumption.Power5VTotalConsumption;
              reportData.Power24VTotalConsumption = ioBusConsumption.Power24VTotalConsumption;
              reportData.ExpanderPower5VCapacities = ioBusConsumption.ExpanderPower5VCapacities;
              reportData.ExpanderPower24VCapacities = ioBusConsumption.ExpanderPower24VCapacities;
              reportData.ExpanderPower5VTotalConsumption = ioBusConsumption.ExpanderPower5VTotalConsumption;
              reportData.ExpanderPower24VTotalConsumption = ioBusConsumption.ExpanderPower24VTotalConsumption;

          }

          return reportData;
      }

      /// <summary>
      /// Gets the io bus data.
      /// </summary>
      /// <param name="deviceEntity">The device entity.</param>
      /// <returns></returns>
      public ReportIoBusData GetIoBusData(SerialLineIoScannerDeviceEntity deviceEntity)
      {
          // A null device gives null.
          if (deviceEntity == null)
              return null;

          // A view model is built around the serial line I/O scanner device to get its local I/O
          // bus consumption. The listed properties are copied from the entity onto the view model.
          IoScannerDeviceViewModel deviceViewModel = new IoScannerDeviceViewModel(deviceEntity, deviceEntity.DeviceId, 1, Plc.Cpu.TechnicalConfiguration, true)
          {
              DeviceName = deviceEntity.Name,
              Address = deviceEntity.Address,
              DeviceGeneralType = deviceEntity.DeviceGeneralType,
              DeviceTypeName = deviceEntity.DeviceTypeName,
              DeviceTypeId = deviceEntity.DeviceTypeId,
              SlaveAddress = deviceEntity.SlaveAddress,
              ResponseTime = deviceEntity.ResponseTime,
              ResetVariable = deviceEntity.ResetVariable
          };
          ReportIoBusData reportData = null;
          // Same rule as the PLC overload: the result is null unless both the 24 V and 5 V
          // capacities cover their consumption. Here the figures come from the view model's local
          // consumption.
          if ((deviceViewModel.LocalIoBusConsumption.Power24VCapacities >= deviceViewModel.LocalIoBusConsumption.Power24VTotalConsumption) &&
              (deviceViewModel.LocalIoBusConsumption.Power5VCapacities >= deviceViewModel.LocalIoBusConsumption.Power5VTotalConsumption))
              {
                  reportData = new ReportIoBusData();
                  reportData.Power5VCapacities = deviceViewModel.LocalIoBusConsumption.Power5VCapacities;
                  reportData.Power24VCapacities = deviceViewModel.LocalIoBusConsumption.Power24VCapacities;
                  reportData.Power5VTotalConsumption = deviceViewModel.LocalIoBusConsumption.Power5VTotalConsumption;
                  reportData.Power24VTotalConsumption = deviceViewModel.LocalIoBusConsumption.Power24VTotalConsumption;
                  reportData.ExpanderPower5VCapacities = deviceViewModel.LocalIoBusConsumption.ExpanderPower5VCapacities;
                  reportData.ExpanderPower24VCapacities = deviceViewModel.LocalIoBusConsumption.ExpanderPower24VCapacities;
                  reportData.ExpanderPower5VTotalConsumption = deviceViewModel.LocalIoBusConsumption.ExpanderPower5VTotalConsumption;
                  reportData.ExpanderPower24VTotalConsumption = deviceViewModel.LocalIoBusConsumption.ExpanderPower24VTotalConsumption;
              }

          
          return reportData;
      }

      /// <summary>
      /// Gets the memory consumption.
      /// </summary>
      /// <returns></returns>
      public ReportMemoryConsumption GetMemoryConsumption()
      {
          // When a service call reports failure, its fields keep their defaults, so a partly
          // filled object can be returned.
          ReportMemoryConsumption reportData = new ReportMemoryConsumption();

          // The code generator service is resolved through the service locator on every call.
          IAsyncCodeGeneratorService asyncCodeGeneratorService = ServiceLocator.Current.GetInstance<IAsyncCodeGeneratorService>();

          // Each Begin call is followed by a wait on its handle and then the matching End call.
          // The method therefore blocks the calling thread until the service answers. The
          // callbacks do nothing.
          IAsyncResult result = asyncCodeGeneratorService.BeginGetProgramLineInfo((asyncResult) => { }, null);
          result.AsyncWaitHandle.WaitOne();
          ActionResult actionResult = asyncCodeGeneratorService.EndGetProgramLineInfo(result);

          if (actionResult.Success)
          {
              // The result is read as an array whose first element is the available line count and
              // whose second is the used line count. Any other result type leaves the line fields
              // unset.
              uint[] lines = actionResult.Result as uint[];
              if (lines != null)
              {
                  uint programLinesAvailable = lines[0];
                  uint programLinesUsed = lines[1];

                  // Used is capped at available, and Available becomes what remains. With 1000
                  // available and 1200 used, Used is 1000 and Available is 0. With 1000 available
                  // and 300 used, Used is 300 and Available is 700.
                  reportData.ProgramLinesUsed = (int)Math.Min(programLinesUsed, programLinesAvailable);
                  reportData.ProgramLinesAvailable = (int)(programLinesAvailable - reportData.ProgramLinesUsed);
              }
          }

          result = asyncCodeGeneratorService.BeginGetAppMemUsage((asyncResult) => { }, null);
          result.AsyncWaitHandle.WaitOne();
          actionResult = asyncCodeGeneratorService.EndGetAppMemUsage(result);
          if (actionResult.Success)
          {
              // Internal (fast) memory sizes are narrowed to int. External sizes are copied or
              // summed into report groups.
              ApplicationMemoryUsages mem = (ApplicationMemoryUsages)actionResult.Result;
              reportData.FastProgramData = (int)mem.SizeIntFastUserLogic;
              reportData.FastConfigurationSystemData = (int)mem.SizeIntConfigTable;
              reportData.FastDataMemoryAvailable = (int)mem.SizeIntModBuffer;

              reportData.ProgramData = mem.SizeExtMastUserLogic;
              // ObjectsConfiguration and SimpleObjects are each the sum of several external memory
              // areas.
              reportData.ObjectsConfiguration = mem.SizeExtLabels + mem.SizeExtSrTable + mem.SizeExtFbProcessing + mem.SizeExtGrafcetSteps + mem.SizeExtObjectsRtCfg + mem.SizeExtBackupTable;
              reportData.SimpleObjects = mem.SizeExtMemBits + mem.SizeExtMemBitsEdges + mem.SizeExtMemWords + mem.SizeExtConstantWords + mem.SizeExtUdfParams + mem.SizeExtUdfVars + mem.SizeExtUdfRets;
              reportData.Display = mem.SizeExtDisplay;
              // Mandatory metadata is the length of the light metadata built for the current
              // project. It is subtracted from both the used and the total metadata sizes.
              reportData.MetadataMandatory = (uint)Services.Metadatas.MetadatasHelper.BuildLightMetadatas(CurrentProject).Length;
              reportData.MetadataUsed = mem.SizeExtMetaDataUsed - reportData.MetadataMandatory;
              reportData.MetadataAvailable = mem.SizeExtMetaData - reportData.MetadataMandatory;
              // Available is reduced by Used only when Used does not exceed it. For example, a
              // total of 4000, used 1500 and mandatory 500 give Used 1000 and Available 3500;
              // there is no excess, so Available becomes 2500. If Used were 3600, MetadataExceeds
              // would be set and Available would stay at 3500.
              reportData.MetadataExceeds = reportData.MetadataAvailable < reportData.MetadataUsed;
              if (!reportData.MetadataExceeds)
                  reportData.MetadataAvailable -= reportData.MetadataUsed;

              // The data memory figure is the external Modbus buffer size, copied unchanged.
              reportData.DataMemoryAvailable = mem.SizeExtModBuffer;
          }

          return reportData;
      }

      /// <summary>
      /// Gets the pulse output mode.
      /// </summary>
      /// <param name="pulse">The pulse.</param>
      /// <returns></returns>
      private string GetPulseOutputMode(PulseTrainOutput pulse)
      {
          // This uses the shared provider registered for PulseTrainOutput and does not rebuild its
          // mapping, unlike the pulse/direction block above. A missing provider, a missing I/O or
          // an unlisted type gives an empty string.
          IIoProvider ioProvider = IoProviderManager.Instance.GetIoProvider(typeof(PulseTrainOutput));
          if (ioProvider != null)
          {
              switch (pulse.Type)
              {
                  case PtoTypeEnum.FreqGen:
                      {
                          AssignedIo io = ioProvider.GetAssignedIo(pulse, "FreqGenOutput");
                          return io == null ? string.Empty : io.Address;
                      }

                  case PtoTypeEnum.Pls:
                      {
                          AssignedIo io = ioProvider.GetAssignedIo(pulse, "PlsOutput");
                          return io == null ? string.Empty : io.Address;
                      }

                  case PtoTypeEnum.Pwm:
                      {
                          AssignedIo io = ioProvider.GetAssignedIo(pulse, "PwmOutput");
                          return io == null ? string.Empty : io.Address;
                      }

                  case PtoTypeEnum.PulseDirection:
                      {
                          // For pulse/direction, both addresses are joined with a comma and a
                          // space, for example "A, B". With only the first output assigned, that
                          // address is returned alone.
                          AssignedIo io0 = ioProvider.GetAssignedIo(pulse, "PtoPulseDirectionFirstOutput");
                          AssignedIo io1 = ioProvider.GetAssignedIo(pulse, "PtoPulseDirectionSecondOutput");
                          if (io0 != null)
                          {
                              if (io1 != null)
                                  return string.Format("{0}, {1}", io0.Address, io1.Address);
                              else
                                  return io0.Address;
                          }

                          // Reaching this break means no first output was assigned, so the method
                          // returns an empty string even if a second output exists.
                          break;
                      }
              }
          }

          return string.Empty;
      }

      #endregion

      #region Animation Table 

      /// <summary>
      /// Gets the animation table data.
      /// </summary>
      /// <returns></returns>
      public IEnumerable<ReportAnimationTableData> GetAnimationTableData()
      {
          // One report entry is made for each watch list in the current project, collected in a
          // HashSet.
          HashSet<ReportAnimationTableData> reportData = new HashSet<ReportAnimationTableData>();
          foreach (WatchListEntity watchList in CurrentProject.SoftwareConfiguration.WatchLists)
          {
              reportData.Add(new ReportAnimationTableData(watchList));
          }

          return reportData;
      }

      #endregion

      /// <summary>
      /// Gets the used only boolean.
      /// </summary>
      /// <returns></returns>
      protected bool GetShowUsed()
      {
          // The fixed id selects the sub-report configuration that holds the print-only-used
          // setting. When no such configuration is found, the method returns true, so only used
          // data is printed.
          Guid guid = new Guid("7B55F90C-731B-4864-9070-5B98F205D99E");
          SubReportConfiguration reportConfiguration = this.GetSubreportConfiguration(guid);
          return (reportConfiguration == null) ? true : reportConfiguration.PrintOnlyUsedData;
      }

      /// <summary>
      /// Gets the constant words data.
      /// </summary>
      /// <param name="id">The id.</param>
      /// <returns></returns>
      public IEnumerable<ReportConstantsCollection> GetConstantWordsData(Guid id)
      {
          // Returns a set of three collections: constant words, constant double words and constant
          // floats. Each is built by a private helper that reads the show-used setting on its own.
          return new HashSet<ReportConstantsCollection>
          {
              GetConstantWordsData(),
              GetConstantDoubleWordsData(),
              GetConstantFloatsData()
          }; 
      }

      /// <summary>
      /// Prints the constants word.
      /// </summary>
      /// <returns></returns>
      private ReportConstantsCollection GetConstantWordsData()
      {
          // The collection receives the memory allocation, the used-only flag and an array copy of
          // the project's constant words.
          MemoryAllocationEntity memory = CurrentProject.SoftwareConfiguration.ConstantWordsMemoryAllocation;

          bool usedOnly = GetShowUsed();

          ConstantWord[] constants = CurrentProject.SoftwareConfiguration.ConstantWords.ToArray();
          return new ReportConstantsCollection(usedOnly, memory, constants);
      }

      /// <summary>
      /// Prints the constants double word.
      /// </summary>
      /// <returns></returns>
      private ReportConstantsCollection GetConstantDoubleWordsData()
      {
          // Built the same way as GetConstantWordsData, but over the double-word constants.
          MemoryAllocationEntity memory = CurrentProject.SoftwareConfiguration.ConstantWordsMemoryAllocation;

          bool usedOnly = GetShowUsed();

          ConstantDoubleWord[] constants = CurrentProject.SoftwareConfiguration.ConstantDoubleWords.ToArray();
          return new ReportConstantsCollection(usedOnly, memory, constants);
      }

      /// <summary>
      /// Prints the constant floats.
      /// </summary>
      /// <returns></returns>
      private ReportConstantsCollection GetConstantFloatsData()
      {
          // Built the same way as GetConstantWordsData, but over the float constants.
          MemoryAllocationEntity memory = CurrentProject.SoftwareConfiguration.ConstantWordsMemoryAllocation;

          bool usedOnly = GetShowUsed();

          ConstantFloat[] constants = CurrentProject.SoftwareConfiguration.ConstantMemoryFloats.ToArray();
          return new ReportConstantsCollection(usedOnly, memory, constants);
      }

        /// <summary>
        /// Gets the input assembly.
        /// </summary>
        /// <returns></returns>
      public IEnumerable<ReportNetworkData> GetInputAssembly(Guid guid)
      {
          // With usedOnly true, only assemblies marked Used are reported; with false, every input
          // assembly is included. Each assembly becomes one report entry.
          HashSet<ReportNetworkData> reportData = new HashSet<ReportNetworkData>();
          bool usedOnly = GetShowUsed();

          foreach (var networkObject in
              CurrentProject.HardwareConfiguration.Plc.Cpu.InputAssemblys.Where(x => !usedOnly || x.Used))
          {
              reportData.Add(new ReportNetworkData(networkObject));
          }

          return reportData;
      }

      /// <summary>
      /// Gets the output assembly.
      /// </summary>
      /// <returns></returns>
      public IEnumerable<ReportNetworkData> GetOutputAssembly(Guid guid)
      {
          // Same filtering as GetInputAssembly, applied to the output assemblies.
          HashSet<ReportNetworkData> reportData = new HashSet<ReportNetworkData>();
          bool usedOnly = this.GetShowUsed();

          foreach (var networkObject in
              CurrentProject.HardwareConfiguration.Plc.Cpu.OutputAssemblys.Where(x => !usedOnly || x.Used))
          {
              reportData.Add(new ReportNetworkData(networkObject));
          }

          return reportData;
      }
    }
}

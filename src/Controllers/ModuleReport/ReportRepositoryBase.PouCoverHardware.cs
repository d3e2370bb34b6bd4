namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    using Automation.SoMachineBasic.Common.CommonResources.Helpers;
    using Automation.SoMachineBasic.Business.Controllers.ModuleReport.Resources;
    using Automation.SoMachineBasic.Business.Services.IoProvider;
    using Automation.SoMachineBasic.Common.CommonCore.UserNotification;
    using Automation.SoMachineBasic.Common.CommonResources;
    using Automation.SoMachineBasic.Entities;
    using Automation.SoMachineBasic.Entities.PLCObjects;
    using Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
    using Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
    using Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
    using Automation.SoMachineBasic.Entities.PLCObjects.Network;
    using Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
    using Automation.SoMachineBasic.Entities.Program;
    using Automation.SoMachineBasic.Entities.Program.Pou;
    using Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
    using Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
    using Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    #region ReportRepository Class
    
    /// <summary>
    /// ReportRepository Class
    /// </summary>
    public partial class ReportRepositoryBase : IReportRepository
    {
        #region Private Methods

        /// <summary>
        /// Adds one entry for every pulse I/O assigned to each pulse train output that differs from
        /// its default configuration. Nothing is added when the outputs list is null, when no
        /// provider is registered for PulseTrainOutput, or when every output is at its default.
        /// </summary>
        private void InPulseSearch(HashSet<ReportCrossReferenceData> results)
        {
            if (CurrentProject.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs != null)
            {
                IIoProvider ioProvider = IoProviderManager.Instance.GetIoProvider(typeof(PulseTrainOutput));
                if (null != ioProvider)
                {
                    foreach (var output in CurrentProject.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs.Where(p => !p.IsConfigurationByDefault()))
                    {
                        // Only the I/Os assigned to this output are passed, each with this
                        // output's type in its description.
                        foreach (var assignedIo in ioProvider.AllAssignedIos.Where(io => io == ioProvider.GetAssignedIo(output, io.Id)))
                        {
                            string description = LocalizableResourcesHelper.PulseIoDescription(output.Type, assignedIo.Id);
                            this.AddCrossReferenceData(results, assignedIo.Address, description, assignedIo.UsageDescription, string.Empty, 0, false, string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one entry for every I/O assigned to the controller's high speed counters when at least one of
        /// them is configured. Nothing is added when the counters list is null or no provider is registered
        /// for HighSpeedCounter.
        /// </summary>
        private void InHscSearch(HashSet<ReportCrossReferenceData> results)
        {
            var counters = CurrentProject.HardwareConfiguration.Plc.Cpu.HighSpeedCounters;
            if (counters != null && counters.Any(c => c.IsConfigured))
            {
                IIoProvider ioProvider = IoProviderManager.Instance.GetIoProvider(typeof(HighSpeedCounter));
                if (null != ioProvider)
                {
                    foreach (var assignedIo in ioProvider.AllAssignedIos)
                    {
                        this.AddCrossReferenceData(results, assignedIo.Address, assignedIo.Id, assignedIo.UsageDescription, string.Empty, 0, false, string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one entry per configured fast counter, keyed by its input, with the function shown
        /// and its address.
        /// </summary>
        private void InFastCounterSearch(HashSet<ReportCrossReferenceData> results)
        {
            if (CurrentProject.SoftwareConfiguration.FastCounters != null)
            {
                // This string is declared outside the loop and is only reassigned for the down and
                // up configurations. A configuration matching neither case keeps the text of the
                // previous counter, or the empty string if it is the first.
                string localizedFunction = string.Empty;
                foreach (var fastCounter in CurrentProject.SoftwareConfiguration.FastCounters.Where(fc => fc.IsConfigured))
                {
                    switch (fastCounter.Configured)
                    {
                        case FastCounterConfigurationEnum.DownCounter:
                            localizedFunction = LocalizationResources.enumDownCounter;
                            break;
                        case FastCounterConfigurationEnum.UpCounter:
                            localizedFunction = LocalizationResources.enumUpCounter;
                            break;
                    }
                    this.AddCrossReferenceData(results, fastCounter.Input, localizedFunction, fastCounter.Address, string.Empty, 0, false, string.Empty);
                }
            }
        }


        /// <summary>
        /// Collects variable usage from the display: the F1 and F2 keys, the alarms, then each
        /// page's buttons and elements. Nothing is added when no display configuration exists.
        /// </summary>
        private void InDisplaySearch(HashSet<ReportCrossReferenceData> results)
        {
            if (CurrentProject.DisplayConfiguration != null)
            {
                // The running index is shared by every display entry. It is passed by ref and then
                // advanced once after each analyzed field, so each field gets its own number even
                // when it yields no variable.
                int i = 1;

                
                //Search in DisplayGeneralProperties
                var displayGeneralProperties = this.GetDisplayGeneralProperties(Guid.Empty);
                if (displayGeneralProperties != null)
                {
                    AnalyzeInstructionLine(displayGeneralProperties.F1Key,
                    string.Empty, string.Format("{0} - {1}", LocalizationResources.taskDisplay, LocalizationResources.headerDisplayGeneralProperties),
                    LocalizationResources.Display_F1_Button, results, ref i);
                    i++;

                    AnalyzeInstructionLine(displayGeneralProperties.F2Key,
                    string.Empty, string.Format("{0} - {1}", LocalizationResources.taskDisplay, LocalizationResources.headerDisplayGeneralProperties),
                    LocalizationResources.Display_F2_Button, results, ref i);
                    i++;
                }

                //Search in Alarms
                var displayAlarm = this.GetDisplayAlarms();
                if (displayAlarm != null)
                {
                    foreach (var alarm in displayAlarm.Alarms)
                    {
                        AnalyzeInstructionLine(alarm.Variable,
                        LocalizationResources.ReadAccess, string.Format("{0} - {1}", LocalizationResources.taskDisplay, LocalizationResources.lblAlarms),
                        string.Empty, results, ref i, true);
                        i++;
                    }
                }

                //Search in Pages
                var displayPage = this.GetDisplayPages();
                if (displayPage != null)
                {
                    foreach (var page in displayPage.Pages)
                    {
                        foreach (var rButton in page.RButtons)
                        {
                            AnalyzeInstructionLine(rButton.Value,
                            string.Empty, string.Format("{0} - {1}", LocalizationResources.taskDisplay, page.Name),
                            rButton.Key.RemoveColon(), results, ref i, false);
                            i++;
                        }

                        foreach (var pageElement in page.Elements)
                        {
                            // Only table, monitor and bar graph elements are searched. Any other
                            // element type adds nothing and does not advance the index.
                            if (pageElement is CtrlTableItemData)
                            {
                                var ctrlTableItem = pageElement as CtrlTableItemData;
                                AnalyzeInstructionLine(ctrlTableItem.Variable,
                                ctrlTableItem.HasWriteAccess
                                    ? LocalizationResources.ReadWriteAccess
                                    : LocalizationResources.ReadAccess,
                                string.Format("{0} - {1}", LocalizationResources.taskDisplay, page.Name),
                                LocalizationResources.DisplayTreeElements, results, ref i, true);
                                i++;
                            }
                            else if (pageElement is MonitorItemData)
                            {
                                var monitorItemTable = pageElement as MonitorItemData;
                                AnalyzeInstructionLine(monitorItemTable.Variable,
                                    monitorItemTable.HasWriteAccess
                                    ? LocalizationResources.ReadWriteAccess
                                    : LocalizationResources.ReadAccess,
                                    string.Format("{0} - {1}", LocalizationResources.taskDisplay, page.Name),
                                    LocalizationResources.DisplayTreeElements, results, ref i, true);
                                i++;
                            }
                            else if (pageElement is BarGraphItemData)
                            {
                                var barGraphItem = pageElement as BarGraphItemData;
                                AnalyzeInstructionLine(barGraphItem.Variable,
                                barGraphItem.HasWriteAccess
                                    ? LocalizationResources.ReadWriteAccess
                                    : LocalizationResources.ReadAccess,
                                    string.Format("{0} - {1}", LocalizationResources.taskDisplay, page.Name),
                                    LocalizationResources.Variable, results, ref i, true);
                                i++;
                                // A bar graph produces three entries in order: the variable, then
                                // the minimum, then the maximum. The minimum and maximum are
                                // always reported with read access, whatever HasWriteAccess says.
                                AnalyzeInstructionLine(barGraphItem.Minimum,
                                    LocalizationResources.ReadAccess,
                                    string.Format("{0} - {1}", LocalizationResources.taskDisplay, page.Name),
                                    LocalizationResources.Min, results, ref i, true);
                                i++;
                                AnalyzeInstructionLine(barGraphItem.Maximum,
                                    LocalizationResources.ReadAccess,
                                    string.Format("{0} - {1}", LocalizationResources.taskDisplay, page.Name),
                                    LocalizationResources.Max, results, ref i, true); i++;
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Analyzes the instruction line.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="codePrefix">The code prefix.</param>
        /// <param name="objectDisplayedName">Display name of the object.</param>
        /// <param name="rungDisplayedName">Display name of the rung.</param>
        /// <param name="results">The results.</param>
        /// <param name="index">The index.</param>
        /// <param name="printOnlyCodePrefix">if set to <c>true</c> [print only code prefix].</param>
        private void AnalyzeInstructionLine(string line, string codePrefix, string objectDisplayedName,
            string rungDisplayedName, HashSet<ReportCrossReferenceData> results, ref int index, bool printOnlyCodePrefix = false)
        {
            if (!string.IsNullOrEmpty(line))
            {
                // Normalizes the line so that splitting yields bare "%" tokens. "!" is dropped,
                // and a space is put before every "%" so an operand glued to an operator still
                // splits off. ":=" becomes "=" so that assignments split on "=". The "# " and "#D
                // " forms are turned into "%X" tokens, so what follows them is recorded as a
                // variable.
                string code = line.Trim().Replace("!", string.Empty).Replace("%", " %").Replace(":=", "=").Replace("# ", "%X").Replace("#D ", "%X");
                // The "=*= " and "-*- " markers are turned into "%X" tokens only when the line has
                // no "POST". In a line containing "POST" they stay as they are and yield no "%X"
                // token.
                if(!code.Contains("POST"))
                {
                    if (code.Contains("=*= ") || code.Contains("-*- "))
                    {
                        code = code.Replace("=*= ", "%X").Replace("-*- ", "%X");
                    }
                }
                // These separators cover brackets, calls, comparisons and arithmetic, and
                // RemoveEmptyEntries drops the gaps left by runs of separators. A token such as
                // "%MW0[2]" splits into "%MW0" and "2", and only "%MW0" passes the "%" test below.
                List<string> variables = code.Split(new[] { " ", "[", "]", "(", ")", ",", "=", "<", ">", "+", "-" }, StringSplitOptions.RemoveEmptyEntries).ToList();

                // Each distinct variable is added once per line. "%M1 AND %M1" gives one entry.
                // Every entry from the same line shares the same index.
                HashSet<string> alreadyAnalysedVariables = new HashSet<string>();

                foreach (string variable in variables)
                {
                    // Only tokens beginning with "%" are recorded. Symbols, constants and keywords
                    // are skipped, so a line with no "%" token adds nothing.
                    if (variable.StartsWith("%") && !alreadyAnalysedVariables.Contains(variable))
                    {
                        alreadyAnalysedVariables.Add(variable);
                        this.AddCrossReferenceData(results, variable, line, objectDisplayedName, rungDisplayedName, index, printOnlyCodePrefix, codePrefix);
                    }
                }
            }
        }

        #endregion Private Methods

        #region PublicMethods

        #region Preview

        /// <summary>
        /// Gets the application structure data.
        /// </summary>
        /// <returns>A ReportApplicationStructureData instance</returns>
        public ReportApplicationStructureData GetApplicationStructureData()
        {
            return new ReportApplicationStructureData(CurrentProject.SoftwareConfiguration);
        }


        #region POU

        /// <summary>
        /// Gets the master pou data.
        /// </summary>
        /// <returns>A list of ProgramOrganizationUnits corresponding to the MasterPous</returns>
        public IEnumerable<ProgramOrganizationUnits> GetMasterPOUsData()
        {
            // Each unit is cloned and the result is materialized with ToList, so the report works
            // on copies taken at this moment and not on the project's live units.
            return CurrentProject.SoftwareConfiguration.MastPous.Select(pou => (ProgramOrganizationUnits)pou.Clone()).ToList();
        }

        /// <summary>
        /// Gets the periodic pous data.
        /// </summary>
        /// <returns>A list of PeriodicPou corresponding to the PeriodicPous</returns>
        public IEnumerable<PeriodicPou> GetPeriodicPOUsData()
        {
            return CurrentProject.SoftwareConfiguration.PeriodicPous.Select(pou => (PeriodicPou)pou.Clone()).ToList();
        }

        /// <summary>
        /// Gets the events pous data.
        /// </summary>
        /// <returns>A list of EventPou corresponding to the EventPous</returns>
        public IEnumerable<EventPou> GetEventsPOUsData()
        {
            return CurrentProject.SoftwareConfiguration.EventPous.Select(pou => (EventPou)pou.Clone()).ToList();
        }

        /// <summary>
        /// Gets the free POUs data.
        /// </summary>
        /// <returns>A list of FreePou corresponding to the FreePous</returns>
        public IEnumerable<FreePou> GetFreePOUsData()
        {
            return CurrentProject.SoftwareConfiguration.FreePous.Select(pou => (FreePou)pou.Clone()).ToList();
        }

        /// <summary>
        /// Gets the user function POUs data.
        /// </summary>
        /// <returns>A list of UserFunctionPou corresponding to the UserFunctionPous</returns>
        public IEnumerable<UserFunctionPou> GetUserFunctionPOUsData()
        {
            return CurrentProject.SoftwareConfiguration.UserFunctionPous.Select(pou => (UserFunctionPou)pou.Clone()).ToList();
        }

        /// <summary>
        /// Gets the user function block POUs data.
        /// </summary>
        /// <returns>A list of UserFunctionBlockPou corresponding to the UserFunctionBlockPous</returns>
        public IEnumerable<UserFunctionBlockPou> GetUserFunctionBlockPOUsData()
        {
            return CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Select(pou => (UserFunctionBlockPou)pou.Clone()).ToList();
        }
        #endregion
        #endregion

        #region Cover

        #region Behavior

        /// <summary>
        /// Boolean to X string.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        /// <returns>String representing the boolean value</returns>
        private string BoolToXstring(bool value)
        {
            // "X" marks a true value. False prints nothing.
            return value ? "X" : string.Empty;
        }

        /// <summary>
        /// Gets the behavior data.
        /// </summary>
        /// <returns>A ReportBehaviorData instance</returns>
        public ReportBehaviorData GetBehaviorData()
        {
            // The management level is read from the global context instance, while the CPU
            // behavior comes from this repository's current project.
            return new ReportBehaviorData(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel,CurrentProject.SoftwareConfiguration.CpuBehavior);
        }
        #endregion Behavior

        /// <summary>
        /// Gets the cover data.
        /// </summary>
        /// <returns>A ReportCoverData instance</returns>
        public ReportCoverData GetCoverData()
        {
            return new ReportCoverData(CurrentProject.GlobalProperties.ProjectInformations);
        }

        /// <summary>
        /// Gets the project description.
        /// </summary>
        /// <returns>A ReportProjectDescriptionData instance</returns>
        public ReportProjectDescriptionData GetProjectDescription()
        {
            return new ReportProjectDescriptionData(CurrentProject.GlobalProperties.ProjectInformations);
        }

        /// <summary>
        /// Gets the header data.
        /// </summary>
        /// <returns>A ReportHeaderData instance</returns>
        public ReportHeaderData GetHeaderData()
        {
            return new ReportHeaderData(CurrentProject.GlobalProperties.CompanyInformations);
        }

        /// <summary>
        /// Gets the footer data.
        /// </summary>
        /// <returns>A ReportFooterData instance</returns>
        public ReportFooterData GetFooterData()
        {
            var applicationContext = SoMachineBasicContext.Instance.ApplicationContext;

            bool hasHardwareError = (applicationContext.HardwareStatus == MessageLevel.Error);
            // A program warning counts as an error for the footer, while the hardware and display
            // statuses count only at error level.
            bool hasProgramError = ((applicationContext.ProgramStatus == MessageLevel.Error) ||
                (applicationContext.ProgramStatus == MessageLevel.Warning));
            bool hasDisplayError = (applicationContext.DisplayStatus == DeviceMessageLevel.DeviceError);

            bool hasError = ((hasDisplayError || hasProgramError) || hasHardwareError);
            // The footer is flagged when any one of the display, program or hardware statuses is
            // set.
            return new ReportFooterData(CurrentProject.GlobalProperties.ProjectInformations.Name, CurrentProject.GlobalProperties.UserInformations, hasError);
        }
        #endregion Cover

        #region [HARDWARE]

        /// <summary>
        /// Gets the digital input data.
        /// </summary>
        /// <param name="deviceObject">The device object.</param>
        /// <returns>A list of ReportDigitalInputData instances</returns>
        public IEnumerable<ReportDigitalInputData> GetDigitalInputFrom(DeviceObject deviceObject)
        {
            // The inputs are collected through a set, so any that compare equal are kept only
            // once. The array's order follows the set's enumeration.
            HashSet<ReportDigitalInputData> inputs = new HashSet<ReportDigitalInputData>();
            foreach (var digitalInput in deviceObject.DigitalInputs)
            {
                inputs.Add(new ReportDigitalInputData(digitalInput));
            }

            return inputs.ToArray();
        }

        /// <summary>
        /// Gets the digital output data.
        /// </summary>
        /// <param name="deviceObject">The device object.</param>
        /// <returns>A list of ReportDigitalOutputData instances</returns>
        public IEnumerable<ReportDigitalOutputData> GetDigitalOutputFrom(DeviceObject deviceObject)
        {
            // Equal entries are kept only once, as with the digital inputs.
            HashSet<ReportDigitalOutputData> inputs = new HashSet<ReportDigitalOutputData>();
            foreach (var digitalOutput in deviceObject.DigitalOutputs)
            {
                inputs.Add(new ReportDigitalOutputData(digitalOutput));
            }

            return inputs.ToArray();
        }

        /// <summary>
        /// Gets the analog input data.
        /// </summary>
        /// <param name="deviceObject">The device object.</param>
        /// <returns>A list of ReportAnalogInputData instances</returns>
        public IEnumerable<ReportAnalogInputData> GetAnalogInputFrom(DeviceObject deviceObject)
        {
            HashSet<ReportAnalogInputData> inputs = new HashSet<ReportAnalogInputData>();
            foreach (var analogInput in deviceObject.AnalogInputs)
            {
                inputs.Add(new ReportAnalogInputData(analogInput));
            }
            return inputs.ToArray();
        }


        /// <summary>
        /// Gets the analog output data.
        /// </summary>
        /// <param name="deviceObject">The device object.</param>
        /// <returns>A list of ReportAnalogOutputData instances</returns>
        public IEnumerable<ReportAnalogOutputData> GetAnalogOutputFrom(DeviceObject deviceObject)
        {
            HashSet<ReportAnalogOutputData> inputs = new HashSet<ReportAnalogOutputData>();
            foreach (var analogOutput in deviceObject.AnalogOutputs)
            {
                inputs.Add(new ReportAnalogOutputData(analogOutput));
            }
            return inputs.ToArray();
        }

        /// <summary>
        /// Gets the ethernet data.
        /// </summary>
        /// <param name="obj">The Object.</param>
        /// <returns>A ReportEthernetData instance</returns>
        public ReportEthernetData GetEthernetData(ControllerBaseObject obj)
        {
            return new ReportEthernetData(obj);
        }

        #endregion

        #region Network

        /// <summary>
        /// Gets the modbus TCP slave.
        /// </summary>
        /// <param name="entity">The communication entity.</param>
        /// <returns>A ReportModbusTcpSlaveData instance</returns>
        public ReportModbusTcpSlaveData GetModbusTcpSlave(ModbusEntity entity)
        {
            ReportModbusTcpSlaveData data = new ReportModbusTcpSlaveData(entity);

            return data;
        }

        /// <summary>
        /// Gets the ethernet ip protocol.
        /// </summary>
        /// <param name="entity">The communication entity.</param>
        /// <returns>A ReportEthernetIpProtocolData instance</returns>
        public ReportEthernetIpProtocolData GetEthernetIpProtocol(EthernetIpEntity entity)
        {
            return new ReportEthernetIpProtocolData(entity);
        }

        /// <summary>
        /// Gets the serial line data.
        /// </summary>
        /// <param name="entity">The communication entity.</param>
        /// <returns>A ReportSerialLineData instance</returns>
        public ReportSerialLineData GetSerialLineData(SerialLineEntity entity)
        {
            return new ReportSerialLineData(entity);
        }
        #endregion

        #region Function Blocks

        public IEnumerable<ReportFastCounterData> GetFastCounterData()
        {
            ReportFastCounterData data;
            HashSet<ReportFastCounterData> datas = new HashSet<ReportFastCounterData>();
            foreach (FastCounter fastCounter in CurrentProject.SoftwareConfiguration.FastCounters)
            {
                data = new ReportFastCounterData(fastCounter);

                // The type column is the localized name of the counter's configuration value.
                data.Type = EnumLocalizationHelper.GetEnumMemberLocalization<FastCounterConfigurationEnum>(data.Configured);

                datas.Add(data);
            }

            // The set itself is returned, so callers get counters deduplicated by equality and in
            // the set's enumeration order.
            return datas;
        }
        #endregion Function Blocks

        #endregion
    }
    #endregion

}

/*
 * Builds the data objects for report sections on communication function blocks, drive function
 * blocks and the display settings of a project. Most methods read the current project's function
 * blocks and keep those of one concrete type. They pass that array, with the flag from
 * GetShowUsed, to a report collection. Drive data instead comes from the IO scanner entity. The
 * display methods take either the current project or a given project descriptor, and they resolve
 * page names through NavigationViewModel.AvailableDestinations.
 */
using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using Convert = System.Convert;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    public partial class ReportRepositoryBase : IReportRepository
    {
        //
        // implementations - data
        //

        public ReportComReadVarBasicCollection GetComReadVarBasicData()
        {
            // The flag is read on every call, so a changed setting shows up in the next report
            // that is built.
            bool showUsed = GetShowUsed();

            // Only blocks whose concrete type matches are kept, so a project without such blocks
            // yields an empty array rather than null. Cast then throws InvalidCastException if a
            // matched block does not implement IComFunctionBlock.
            IComFunctionBlock[] comReadVarBasics =
                CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is ReadVarBasic).Cast<IComFunctionBlock>().
                    ToArray();

            return new ReportComReadVarBasicCollection(showUsed, comReadVarBasics);
        }

        public ReportComWriteVarBasicCollection GetComWriteVarBasicData()
        {
            bool showUsed = GetShowUsed();

            // The type name is written in full, though its namespace is already imported above.
            IComFunctionBlock[] comWriteVarBasics =
                CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com.WriteVarBasic).Cast<IComFunctionBlock>().
                    ToArray();

            return new ReportComWriteVarBasicCollection(showUsed, comWriteVarBasics);
        }

        public ReportComWriteReadVarBasicCollection GetComWriteReadVarBasicData()
        {
            bool showUsed = GetShowUsed();

            // Same filter-and-cast pattern as the read and write blocks, keeping only
            // WriteReadVarBasic instances.
            IComFunctionBlock[] comWriteReadVarBasic =
                CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is WriteReadVarBasic).Cast<IComFunctionBlock>().
                    ToArray();

            return new ReportComWriteReadVarBasicCollection(showUsed, comWriteReadVarBasic);
        }

        public ReportComSendRecvMsgBasicCollection GetComSendRecvMsgBasicData()
        {
            bool showUsed = GetShowUsed();

            IComFunctionBlock[] comSendRecvMsgBasic =
                CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is SendRecvMsgBasic).Cast<IComFunctionBlock>().
                    ToArray();

            return new ReportComSendRecvMsgBasicCollection(showUsed, comSendRecvMsgBasic);
        }

        public ReportComSendRecvSmsCollection GetComSendRecvSmsData()
        {
            bool showUsed = GetShowUsed();

            // Same pattern for SMS blocks; an empty array results when the project holds none.
            IComFunctionBlock[] comSendRecvSms =
                CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is SendRecvSMS).Cast<IComFunctionBlock>
                     ().ToArray();

            return new ReportComSendRecvSmsCollection(showUsed, comSendRecvSms);
        }

        public ReportObjectDriveDataCollection GetDriveData()
        {
            // idx only satisfies the out parameter and is not read afterwards.
            int idx;

            // A null result means the project has no IO scanner entity, which is handled below.
            IoScannerEntityBase ioScannerEntityBase = IoScannerHelper.GetIoScannerEntity(CurrentProject, out idx, false);

            // Unlike the other sections, the first argument is fixed to false instead of the
            // show-used setting. A missing scanner gives an empty drive array instead of a
            // NullReferenceException.
            return new ReportObjectDriveDataCollection(false,
                                                       ioScannerEntityBase == null
                                                           ? new Drive[0]
                                                           : ioScannerEntityBase.Drives.ToArray());
        }

        public ReportDriveDataCollection GetPowerAtvData()
        {
            bool showUsed = GetShowUsed();
            // Power, reset, read status, read motion state and stop blocks share
            // ReportDriveDataCollection, while jog and move velocity use their own collection
            // types.
            DriveFunctionBlockBase[] powerAtv =
                CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McPowerAtv).Cast<DriveFunctionBlockBase
                    >().ToArray();

            return new ReportDriveDataCollection(showUsed, powerAtv);
        }

        public ReportJogAtvCollection GetJogAtvData()
        {
            bool showUsed = GetShowUsed();
            DriveFunctionBlockBase[] jogAtv =
                CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McJogAtv).Cast<DriveFunctionBlockBase>
                    ().ToArray();

            return new ReportJogAtvCollection(showUsed, jogAtv);
        }

        public ReportDriveDataCollection GetResetAtvData()
        {
            bool showUsed = GetShowUsed();
            DriveFunctionBlockBase[] resetAtv =
                CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McResetAtv).Cast<DriveFunctionBlockBase
                    >().ToArray();

            return new ReportDriveDataCollection(showUsed, resetAtv);
        }

        public ReportDriveDataCollection GetReadStatusAtvData()
        {
            bool showUsed = GetShowUsed();
            DriveFunctionBlockBase[] readStatusAtv =
                CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McReadStatusAtv).Cast<
                    DriveFunctionBlockBase>().ToArray();

            return new ReportDriveDataCollection(showUsed, readStatusAtv);
        }

        public ReportDriveDataCollection GetReadMotionStateAtvData()
        {
            bool showUsed = GetShowUsed();
            DriveFunctionBlockBase[] readMotionStateAtv =
                CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McReadMotionStateAtv).Cast<
                    DriveFunctionBlockBase>().ToArray();

            return new ReportDriveDataCollection(showUsed, readMotionStateAtv);
        }

        public ReportMoveVelocityAtvCollection GetMoveVelocityAtvData()
        {
            bool showUsed = GetShowUsed();
            DriveFunctionBlockBase[] moveVelocityAtv =
                CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McMoveVelocityAtv).Cast<
                    DriveFunctionBlockBase>().ToArray();

            return new ReportMoveVelocityAtvCollection(showUsed, moveVelocityAtv);
        }

        public ReportDriveDataCollection GetStopAtv()
        {
            bool showUsed = GetShowUsed();
            DriveFunctionBlockBase[] stopAtv =
                CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McStopAtv).Cast<DriveFunctionBlockBase>
                    ().ToArray();

            return new ReportDriveDataCollection(showUsed, stopAtv);
        }

        public ReportDisplayGeneralPropertiesData GetDisplayGeneralProperties(Guid id)
        {
            // The id selects which sub-report configuration decides the used-items filter.
            return GetDisplayGeneralProperties(id, CurrentProject);
        }

        public ReportDisplayGeneralPropertiesData GetDisplayGeneralProperties(ProjectDescriptor projectDescriptor)
        {
            // No sub-report id exists for a bare descriptor, so Guid.Empty is passed to the
            // configuration lookup.
            return GetDisplayGeneralProperties(Guid.Empty, projectDescriptor);
        }

        private ReportDisplayGeneralPropertiesData GetDisplayGeneralProperties(Guid id,
                                                                               ProjectDescriptor projectDescriptor)
        {
            SubReportConfiguration config = GetSubreportConfiguration(id);
            // When no configuration is found, the report defaults to printing only used items.
            bool printOnlyUsedItems = config == null || config.PrintOnlyUsedData;

            ReportDisplayGeneralPropertiesData data = new ReportDisplayGeneralPropertiesData(
                projectDescriptor.DisplayConfiguration, printOnlyUsedItems);
            // The stored home page value is replaced with the matching destination's Item1 text,
            // or with an empty string when no destination matches.
            data.OperatorInterfaceHomePage = GetNavigationDestination(NavigationViewModel.AvailableDestinations,
                                                                      data.OperatorInterfaceHomePage);

            return data;
        }

        private static string GetNavigationDestination(
            System.Collections.ObjectModel.ObservableCollection<Tuple<object, object>> availableDestinations,
            string name)
        {
            // A name matches either item of a tuple. For destinations ("Home", "Page1") and name
            // "Page1", the match returns "Home". The string casts throw InvalidCastException if an
            // item is a non-string object.
            Tuple<object, object> result = availableDestinations.FirstOrDefault(t => ((string) t.Item2 == name || (string) t.Item1 == name));
            if(result == null)
            {
                // An unmatched name yields an empty string, so the report shows no home page
                // rather than a stale name.
                return string.Empty;
            }
            return result.Item1.ToString();
        }

        public ReportDisplayAlarmsData GetDisplayAlarms()
        {
            return GetDisplayAlarms(CurrentProject);
        }

        public ReportDisplayAlarmsData GetDisplayAlarms(ProjectDescriptor projectDescriptor)
        {
            // Only the first page with the alarms template is used; if there is none, page is null
            // and is still passed on.
            KP_Page page =
                projectDescriptor.DisplayConfiguration.Pages.FirstOrDefault(
                    p => p.TemplateId == Entities.Display.NavigationStuffActionFile.Enum.TemplateType.Alarms);
            ReportDisplayAlarmsData data = new ReportDisplayAlarmsData(page);
            // Footer events are resolved against the same destination list as the home page.
            data.Page.ReadPageFooterEvents(page, NavigationViewModel.AvailableDestinations);

            foreach(KP_Alarm alarm in projectDescriptor.DisplayConfiguration.AlarmBits)
            {
                // The bit's text serves both as the address for the PLC object lookup and as the
                // key for detecting duplicates.
                string path = alarm.Bit.ToString();
                BasePlcObject obj = CurrentContext.PlcObjects.GetPlcObject(path, false, true);
                // Each address is added once, so two alarms on the same bit give one report row,
                // taken from the first alarm.
                if(!data.Contains(path))
                {
                    data.Add(new ReportDisplayAlarmData(alarm, obj.Symbol, obj.Comment,
                                                        ReportDisplayAlarmData.EAlarmInfo.Nothing));
                }
            }

            return data;
        }

        public ReportDisplayLabelsData GetDisplayLabels()
        {
            return GetDisplayLabels(CurrentProject);
        }

        public ReportDisplayLabelsData GetDisplayLabels(ProjectDescriptor projectDescriptor)
        {
            // Returns null when there is no display configuration, multilingual support is off, or
            // no language is activated, so callers must handle null. The activated languages are
            // read from CurrentProject, not from the descriptor passed in.
            if(projectDescriptor.DisplayConfiguration == null || !Convert.ToBoolean(projectDescriptor.DisplayConfiguration.MultilingualSupport) ||
               CurrentProject.DisplayUserLabelsConfiguration.ActivatedLanguages.Length == 0)
            {
                return null;
            }

            // The labels data is built from the current project's user label configuration,
            // whichever descriptor was passed.
            return new ReportDisplayLabelsData(CurrentProject.DisplayUserLabelsConfiguration);
        }

        public ReportDisplayPagesData GetDisplayPages()
        {
            // Delegates to the descriptor overload with the current project, like the other
            // parameterless display methods.
            return GetDisplayPages(CurrentProject);
        }
    }
}

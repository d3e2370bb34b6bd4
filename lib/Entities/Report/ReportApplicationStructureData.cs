using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The structure of the application: its POUs by kind (master task, periodic task, events, free POUs,
    /// user functions and user function blocks).
    /// </summary>
    public class ReportApplicationStructureData
    {
        /// <summary>
        /// Creates the structure of the application of <paramref name="softwareConfiguration"/>.
        /// </summary>
        public ReportApplicationStructureData(SoftwareConfiguration softwareConfiguration)
        {
            MasterTask = new ReportPouListData(softwareConfiguration.MastPous);
            PeriodicTask = new ReportPouListData(softwareConfiguration.PeriodicPous.Cast<ProgramOrganizationUnits>());
            Events = new ReportPouListData(softwareConfiguration.EventPous.Cast<ProgramOrganizationUnits>());
            FreePous = new ReportPouListData(softwareConfiguration.FreePous.Cast<ProgramOrganizationUnits>());
            UserFunctionPous = new ReportPouListData(softwareConfiguration.UserFunctionPous.Cast<ProgramOrganizationUnits>());
            UserFunctionBlockPous = new ReportPouListData(softwareConfiguration.UserFunctionBlockPous.Cast<ProgramOrganizationUnits>());
        }

        /// <summary>Gets the POUs of the master task.</summary>
        public ReportPouListData MasterTask { get; private set; }

        /// <summary>Gets the POUs of the periodic task.</summary>
        public ReportPouListData PeriodicTask { get; private set; }

        /// <summary>Gets the event POUs.</summary>
        public ReportPouListData Events { get; private set; }

        /// <summary>Gets the free POUs.</summary>
        public ReportPouListData FreePous { get; private set; }

        /// <summary>Gets the user functions.</summary>
        public ReportPouListData UserFunctionPous { get; private set; }

        /// <summary>Gets the user function blocks.</summary>
        public ReportPouListData UserFunctionBlockPous { get; private set; }
    }
}

using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// One part of the application structure: the POUs of one kind, each with its comment.
    /// </summary>
    public class ReportPouListData
    {
        private readonly List<ProgramOrganizationUnits> _pous;

        /// <summary>
        /// Creates the part listing <paramref name="pous"/>.
        /// </summary>
        public ReportPouListData(IEnumerable<ProgramOrganizationUnits> pous)
        {
            _pous = pous == null ? new List<ProgramOrganizationUnits>() : pous.Where(p => p != null).ToList();
        }

        /// <summary>
        /// Gets whether the part lists no POU.
        /// </summary>
        public bool IsEmpty
        {
            get { return _pous.Count == 0; }
        }

        /// <summary>
        /// Returns one row per POU: its name and comment.
        /// </summary>
        public IEnumerable<TableListData> ToValues()
        {
            return _pous.Select(p => (TableListData)new KeyValueData(p.Name, p.Comment)).ToList();
        }
    }
}

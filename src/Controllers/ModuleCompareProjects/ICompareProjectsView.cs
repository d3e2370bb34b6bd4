using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCompareProjects
{
    /// <summary>
    /// Comparison view. It can ask where to save the result and turn compared items into display
    /// text.
    /// </summary>
    public interface ICompareProjectsView:ICommonView
    {
        /// <summary>
        /// Open the fileDialog that allow the user to select the location and the type of a saved file,
        /// and gets the selected file path string.
        /// </summary>
        String SaveToFilePath();

        /// <summary>
        /// Takes any Enum, so one call serves CompareProjectsType and other enumerations alike.
        /// </summary>
        String GetEnumStringValue(Enum enumeration);
    }
}

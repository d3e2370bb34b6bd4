using System;
using System.Collections.Generic;
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Common.CommonControls;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    /// <summary>
    /// Graph view available operations
    /// </summary>
    public interface IGrafcetView : ICommonView
    {
        /// <summary>
        /// Gets the last mouse point
        /// </summary>
        /// <returns>Last point recorded</returns>
        Point GetLastMousePoint();

        /// <summary>
        /// Get the IGrafcetElements selected in the view.
        /// </summary>
        /// <returns>A list of selected IGrafcetElements</returns>
        IList<IGrafcetElement> GetSelectedElements();

        /// <summary>
        /// Event encapsulating the mouse position changes
        /// </summary>
        event EventHandler<MousePointEventArgs> MouseMoved;
        
        /// <summary>
        /// Gets a value indicating whether model should be exported.
        /// </summary>
        bool DoExport { get; }
    }
}

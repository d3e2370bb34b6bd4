/*
 * Declares what a Grafcet editor view exposes to its controller: the last mouse position, the
 * currently selected elements, mouse-move notifications and a flag telling whether export applies.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Common.CommonControls;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    public interface IGrafcetView : ICommonView
    {
        Point GetLastMousePoint();

        IList<IGrafcetElement> GetSelectedElements();

        event EventHandler<MousePointEventArgs> MouseMoved;

        bool DoExport { get; }
    }
}

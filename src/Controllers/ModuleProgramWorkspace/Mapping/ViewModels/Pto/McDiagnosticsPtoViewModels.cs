/*
 * Five view models for reading blocks (actual velocity, actual position, status, motion state and
 * axis error). Each one only hands its function block to FbPtoViewModelBase. None adds fields,
 * validation, or save or clean logic, so binding, saving and reverting all behave as the base
 * defines them.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    /// <summary>
    /// Passes the block straight to the base constructor. This class does no null check, so a null
    /// argument reaches the base unchanged.
    /// </summary>
    public class McReadActualVelocityPtoViewModel : FbPtoViewModelBase
    {
        public McReadActualVelocityPtoViewModel(McReadActualVelocityPto mcReadActualVelocityPto)
            : base(mcReadActualVelocityPto)
        {
        }
    }

    public class McReadActualPositionPtoViewModel : FbPtoViewModelBase
    {
        public McReadActualPositionPtoViewModel(McReadActualPositionPto mcReadActualPositionPto)
            : base(mcReadActualPositionPto)
        {
        }
    }

    public class McReadStsPtoViewModel : FbPtoViewModelBase
    {
        public McReadStsPtoViewModel(McReadStsPto mcReadStsPto)
            : base(mcReadStsPto)
        {
        }
    }

    public class McReadMotionStatePtoViewModel : FbPtoViewModelBase
    {
        public McReadMotionStatePtoViewModel(McReadMotionStatePto mcReadMotionStatePto)
            : base(mcReadMotionStatePto)
        {
        }
    }

    /// <summary>
    /// Like the other four classes here, it leaves all behavior for the axis error block to the
    /// base class.
    /// </summary>
    public class McReadAxisErrorPtoViewModel : FbPtoViewModelBase
    {
        public McReadAxisErrorPtoViewModel(McReadAxisErrorPto mcReadAxisErrorPto)
            : base(mcReadAxisErrorPto)
        {
        }
    }
}

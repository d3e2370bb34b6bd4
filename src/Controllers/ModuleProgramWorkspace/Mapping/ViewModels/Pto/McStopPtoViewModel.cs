/*
 * Edits the Deceleration and JerkRatio of a McStopPto block, holding both in fields until they are
 * saved. Values move from block to fields in the constructor, in CleanCurrentViewModel and in
 * OnModelPropertyChanged. They move from fields to block in SaveCurrentViewModel, which runs only
 * when IsValid holds. VirtualizeCurrentFunctionBlock gives the base's block with the pending
 * values applied.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    public class McStopPtoViewModel : FbPtoViewModelBase
    {
        /// <summary>
        /// Pending values; until a save, they can differ from the block's own Deceleration and
        /// JerkRatio.
        /// </summary>
        private int deceleration;
        private int jerkRatio;

        public McStopPtoViewModel(McStopPto mcStopPto)
            : base(mcStopPto)
        {
            // Null input leaves both at 0 rather than reading from a block.
            if (mcStopPto != null)
            {
                this.deceleration = this.McStopPto.Deceleration.Value;
                this.jerkRatio = this.McStopPto.JerkRatio.Value;
            }
        }

        /// <summary>
        /// Public typed accessor; null when the associated block is not a McStopPto.
        /// </summary>
        public McStopPto McStopPto
        {
            get
            {
                return this.AssociatedFunctionBlock as McStopPto;
            }
        }

        public int Deceleration
        {
            get
            {
                return this.deceleration;
            }
            set
            {
                this.deceleration = value;
                // Uses the block parameter's ValuePropertyName as the change key, the same name
                // OnModelPropertyChanged matches. It raises the notification even for an unchanged
                // value.
                this.OnPropertyChanged(this.McStopPto.Deceleration.ValuePropertyName);
            }
        }

        public int JerkRatio
        {
            get
            {
                return this.jerkRatio;
            }
            set
            {
                this.jerkRatio = value;
                this.OnPropertyChanged(this.McStopPto.JerkRatio.ValuePropertyName);
            }
        }

        public override IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            // The as cast needs the base to return a McStopPto; the pending values are then set on
            // it.
            McStopPto mcStopPto = base.VirtualizeCurrentFunctionBlock() as McStopPto;
            mcStopPto.Deceleration.Value = this.Deceleration;
            mcStopPto.JerkRatio.Value = this.JerkRatio;
            return mcStopPto;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            // An event naming JerkRatio skips this branch, updates only JerkRatio below and
            // re-raises its notification before the base handler runs.
            if (e.PropertyName == this.McStopPto.Deceleration.ValuePropertyName)
            {
                this.Deceleration = this.McStopPto.Deceleration.Value;
            }
            if (e.PropertyName == this.McStopPto.JerkRatio.ValuePropertyName)
            {
                this.JerkRatio = this.McStopPto.JerkRatio.Value;
            }
            base.OnModelPropertyChanged(sender, e);
        }

        public override void SaveCurrentViewModel()
        {
            // When invalid, neither value reaches the block and the base save does not run.
            if (this.IsValid)
            {
                this.McStopPto.Deceleration.Value = this.deceleration;
                this.McStopPto.JerkRatio.Value = this.jerkRatio;
                base.SaveCurrentViewModel();
            }
        }

        public override void CleanCurrentViewModel()
        {
            // Resets both edits from the block; each setter raises its notification before the
            // base clean runs.
            this.Deceleration = this.McStopPto.Deceleration.Value;
            this.JerkRatio = this.McStopPto.JerkRatio.Value;
            base.CleanCurrentViewModel();
        }
    }
}

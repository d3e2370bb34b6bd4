/*
 * Holds view models for three blocks. Reset and abort trigger pass their block to
 * FbPtoViewModelBase and add nothing. Touch probe mirrors the block's FirstPosition and
 * LastPosition in fields. For touch probe, edits stay in the fields until SaveCurrentViewModel
 * writes them back in a valid state. CleanCurrentViewModel reloads them, and
 * OnModelPropertyChanged pulls in values the block itself changes.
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
    /// <summary>
    /// All reset behavior comes from the base; this class only fixes the block type its constructor
    /// accepts.
    /// </summary>
    public class McResetPtoViewModel : FbPtoViewModelBase
    {
        public McResetPtoViewModel(McResetPto mcResetPto)
            : base(mcResetPto)
        {
        }
    }

    public class McTouchProbePtoViewModel : FbPtoViewModelBase
    {
        /// <summary>
        /// Pending positions; they can differ from the block's values until saved or cleaned.
        /// </summary>
        private int firstPosition;
        private int lastPosition;

        public McTouchProbePtoViewModel(McTouchProbePto mcTouchProbePto)
            : base(mcTouchProbePto)
        {
            // A null block leaves both positions at 0.
            if (mcTouchProbePto != null)
            {
                this.firstPosition = this.McTouchProbePto.FirstPosition.Value;
                this.lastPosition = this.McTouchProbePto.LastPosition.Value;
            }
        }

        /// <summary>
        /// Public typed view of AssociatedFunctionBlock; returns null when the associated block is
        /// not a McTouchProbePto.
        /// </summary>
        public McTouchProbePto McTouchProbePto
        {
            get
            {
                return this.AssociatedFunctionBlock as McTouchProbePto;
            }
        }

        public int FirstPosition
        {
            get
            {
                return this.firstPosition;
            }
            set
            {
                this.firstPosition = value;
                // Notifies with the block parameter's ValuePropertyName on every set, matching the
                // key used in OnModelPropertyChanged.
                this.OnPropertyChanged(this.McTouchProbePto.FirstPosition.ValuePropertyName);
            }
        }

        public int LastPosition
        {
            get
            {
                return this.lastPosition;
            }
            set
            {
                this.lastPosition = value;
                this.OnPropertyChanged(this.McTouchProbePto.LastPosition.ValuePropertyName);
            }
        }

        public override IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            // Sets the pending field values onto the block returned by the base, which must be a
            // McTouchProbePto for the as cast to succeed.
            McTouchProbePto mcTouchProbePto = base.VirtualizeCurrentFunctionBlock() as McTouchProbePto;
            mcTouchProbePto.FirstPosition.Value = this.firstPosition;
            mcTouchProbePto.LastPosition.Value = this.lastPosition;
            return mcTouchProbePto;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            // If the block raises its LastPosition name, only LastPosition is refreshed and
            // re-announced, because the FirstPosition branch does not match.
            if (e.PropertyName == this.McTouchProbePto.FirstPosition.ValuePropertyName)
            {
                this.FirstPosition = this.McTouchProbePto.FirstPosition.Value;
            }
            if (e.PropertyName == this.McTouchProbePto.LastPosition.ValuePropertyName)
            {
                this.LastPosition = this.McTouchProbePto.LastPosition.Value;
            }
            base.OnModelPropertyChanged(sender, e);
        }

        public override void SaveCurrentViewModel()
        {
            // Writing happens only while IsValid holds, and then the base save runs. An invalid
            // state leaves the block as it was.
            if (this.IsValid)
            {
                this.McTouchProbePto.FirstPosition.Value = this.firstPosition;
                this.McTouchProbePto.LastPosition.Value = this.lastPosition;
                base.SaveCurrentViewModel();
            }
        }

        public override void CleanCurrentViewModel()
        {
            // Reverts edits to the block's current values; the setters raise notifications for
            // both positions.
            this.FirstPosition = this.McTouchProbePto.FirstPosition.Value;
            this.LastPosition = this.McTouchProbePto.LastPosition.Value;
            base.CleanCurrentViewModel();
        }
    }

    /// <summary>
    /// Like the reset view model, this adds nothing to the base beyond the block type.
    /// </summary>
    public class McAbortTriggerPtoViewModel : FbPtoViewModelBase
    {
        public McAbortTriggerPtoViewModel(McAbortTriggerPto mcAbortTriggerPto)
            : base(mcAbortTriggerPto)
        {
        }
    }
}

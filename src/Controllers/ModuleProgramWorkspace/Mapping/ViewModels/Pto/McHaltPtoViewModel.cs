/*
 * Edits the deceleration, jerk ratio and buffer mode of a McHaltPto block through a view model
 * that keeps its own copy of each value. Edits land in the private fields first.
 * SaveCurrentViewModel writes them to the block only when IsValid holds, and CleanCurrentViewModel
 * reloads them from the block. Changes raised by the block flow back through
 * OnModelPropertyChanged. VirtualizeCurrentFunctionBlock returns the base's block with the unsaved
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
    public class McHaltPtoViewModel : FbPtoViewModelBase
    {
        /// <summary>
        /// These are the pending values shown for editing. They can differ from the block's values
        /// until a save or clean brings the two together.
        /// </summary>
        private int deceleration;
        private int jerkRatio;
        private BufferMode bufferMode;

        public McHaltPtoViewModel(McHaltPto mcHaltPto)
            : base(mcHaltPto)
        {
            // With a null block, the fields keep their defaults (0 and the default BufferMode)
            // instead of being read.
            if (mcHaltPto != null)
            {
                this.deceleration = this.McHaltPto.Deceleration.Value;
                this.jerkRatio = this.McHaltPto.JerkRatio.Value;
                this.bufferMode = this.McHaltPto.BufferMode.Value;
            }
        }

        /// <summary>
        /// Typed view of the base's AssociatedFunctionBlock. The as cast yields null if the
        /// associated block is not a McHaltPto.
        /// </summary>
        private McHaltPto McHaltPto
        {
            get
            {
                return this.AssociatedFunctionBlock as McHaltPto;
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
                // Raises the block parameter's ValuePropertyName rather than the view-model
                // property name; that is the same key OnModelPropertyChanged matches on. It fires
                // on every set, even when the value is unchanged.
                this.OnPropertyChanged(this.McHaltPto.Deceleration.ValuePropertyName);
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
                this.OnPropertyChanged(this.McHaltPto.JerkRatio.ValuePropertyName);
            }
        }

        public BufferMode BufferMode
        {
            get
            {
                return this.bufferMode;
            }
            set
            {
                this.bufferMode = value;
                this.OnPropertyChanged(this.McHaltPto.BufferMode.ValuePropertyName);
            }
        }

        public override IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            // The base must return a McHaltPto, or as yields null and the next line throws. The
            // pending field values, not the block's saved ones, are written onto the result.
            McHaltPto mcHaltPto = base.VirtualizeCurrentFunctionBlock() as McHaltPto;
            mcHaltPto.Deceleration.Value = this.Deceleration;
            mcHaltPto.JerkRatio.Value = this.JerkRatio;
            mcHaltPto.BufferMode.Value = this.BufferMode;
            return mcHaltPto;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            // The three checks are independent, so an event updates only the property whose name
            // matches. Going through the setter re-raises the notification to the view.
            if (e.PropertyName == this.McHaltPto.Deceleration.ValuePropertyName)
            {
                this.Deceleration = this.McHaltPto.Deceleration.Value;
            }
            if (e.PropertyName == this.McHaltPto.JerkRatio.ValuePropertyName)
            {
                this.JerkRatio = this.McHaltPto.JerkRatio.Value;
            }
            if (e.PropertyName == this.McHaltPto.BufferMode.ValuePropertyName)
            {
                this.BufferMode = this.McHaltPto.BufferMode.Value;
            }
            // For a non-null event, the base handler runs after the local fields are refreshed.
            base.OnModelPropertyChanged(sender, e);
        }

        public override void SaveCurrentViewModel()
        {
            // When invalid, nothing is written and the base save is skipped, so the block keeps
            // its earlier values.
            if (this.IsValid)
            {
                this.McHaltPto.Deceleration.Value = this.deceleration;
                this.McHaltPto.JerkRatio.Value = this.jerkRatio;
                this.McHaltPto.BufferMode.Value = this.bufferMode;
                base.SaveCurrentViewModel();
            }
        }

        public override void CleanCurrentViewModel()
        {
            // Discards edits by reloading from the block through the setters, so each property
            // raises a change notification before the base clean.
            this.Deceleration = this.McHaltPto.Deceleration.Value;
            this.JerkRatio = this.McHaltPto.JerkRatio.Value;
            this.BufferMode = this.McHaltPto.BufferMode.Value;
            base.CleanCurrentViewModel();
        }
    }
}

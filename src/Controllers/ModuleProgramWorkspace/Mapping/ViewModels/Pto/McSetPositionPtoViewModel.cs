/*
 * Lets a user edit the Position value of a McSetPositionPto block through a pending field. The
 * setter announces changes with the block parameter's ValuePropertyName. OnModelPropertyChanged
 * copies values the block raises back into the field. SaveCurrentViewModel writes the field to the
 * block when IsValid holds, and CleanCurrentViewModel restores it from the block.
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
    public class McSetPositionPtoViewModel : FbPtoViewModelBase
    {
        private int position;

        public McSetPositionPtoViewModel(McSetPositionPto mcSetPositionPto)
            : base(mcSetPositionPto)
        {
            // A null block leaves the position at 0.
            if (mcSetPositionPto != null)
            {
                this.position = this.McSetPositionPto.Position.Value;
            }
        }

        /// <summary>
        /// Private typed view of AssociatedFunctionBlock; null if the block is of another type.
        /// </summary>
        private McSetPositionPto McSetPositionPto
        {
            get
            {
                return this.AssociatedFunctionBlock as McSetPositionPto;
            }
        }

        public int Position
        {
            get
            {
                return this.position;
            }
            set
            {
                this.position = value;
                // Fires on every set, including when OnModelPropertyChanged copies in the block's
                // own change.
                this.OnPropertyChanged(this.McSetPositionPto.Position.ValuePropertyName);
            }
        }

        public override IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            // The returned block carries the pending position, saved or not; the base must return
            // a McSetPositionPto.
            McSetPositionPto mcSetPositionPto = base.VirtualizeCurrentFunctionBlock() as McSetPositionPto;
            mcSetPositionPto.Position.Value = this.Position;
            return mcSetPositionPto;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            // Only an event naming the position parameter updates the field; every non-null event
            // still reaches the base handler.
            if (e.PropertyName == this.McSetPositionPto.Position.ValuePropertyName)
            {
                this.Position = this.McSetPositionPto.Position.Value;
            }
            base.OnModelPropertyChanged(sender, e);
        }

        public override void SaveCurrentViewModel()
        {
            // An invalid state skips both the write and the base save.
            if (this.IsValid)
            {
                this.McSetPositionPto.Position.Value = this.position;
                base.SaveCurrentViewModel();
            }
        }

        public override void CleanCurrentViewModel()
        {
            // Discards a pending position and announces the reloaded value before the base clean.
            this.Position = this.McSetPositionPto.Position.Value;
            base.CleanCurrentViewModel();
        }
    }
}

/*
 * Keeps an editable copy of the four integer parameters of a SendRecvMsgBasic function block, so
 * that edits stay apart from the block until they are saved. The constructor fills the fields from
 * the block's parameter values. The setters change only the fields and raise notifications named
 * by each parameter's ValuePropertyName. OnModelPropertyChanged pulls changes made on the block
 * back in, and CleanCurrentViewModel drops edits by reloading the fields.
 * VirtualizeCurrentFunctionBlock copies the edits onto the block the base returns, while
 * SaveCurrentViewModel writes them to the associated block only when IsValid holds.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Com
{
    using JaldeMex.Automation.SoMachineBasic.Business.Services;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
    using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
    
    public class SendRecvMsgBasicViewModel : FbComViewModelBase
    {
        /// <summary>
        /// Pending values that can differ from the block until SaveCurrentViewModel or
        /// CleanCurrentViewModel runs.
        /// </summary>
        private int quantityToSend;
        private int bufferToSend;
        private int sizeRecvBuffer;
        private int bufferToRecv;

        public SendRecvMsgBasicViewModel(SendRecvMsgBasic sendRecvMsgBasic)
            : base(sendRecvMsgBasic)
        {
            // With a null block all four fields stay at 0, though the null is still passed to the
            // base constructor first.
            if (sendRecvMsgBasic != null)
            {
                this.quantityToSend = this.SendRecvMsgBasic.QuantityToSend.Value;
                this.bufferToSend = this.SendRecvMsgBasic.BufferToSend.Value;
                this.sizeRecvBuffer = this.SendRecvMsgBasic.SizeRecvBuffer.Value;
                this.bufferToRecv = this.SendRecvMsgBasic.BufferToRecv.Value;
            }
        }

        /// <summary>
        /// The `as` cast yields null for any other block type, and every member below dereferences
        /// it unchecked.
        /// </summary>
        private SendRecvMsgBasic SendRecvMsgBasic
        {
            get { return this.AssociatedFunctionBlock as SendRecvMsgBasic; }
        }

        public int QuantityToSend
        {
            get { return this.quantityToSend; }
            set
            {
                // The notification uses the block parameter's ValuePropertyName, not this
                // property's name, and fires on every set even if the value is unchanged;
                // BufferToSend is also notified so bindings on it re-read after the quantity
                // changes.
                this.quantityToSend = value;
                OnPropertyChanged(this.SendRecvMsgBasic.QuantityToSend.ValuePropertyName);
                OnPropertyChanged(this.SendRecvMsgBasic.BufferToSend.ValuePropertyName);
            }
        }

        public int BufferToSend
        {
            get { return this.bufferToSend; }
            set
            {
                this.bufferToSend = value;
                OnPropertyChanged(this.SendRecvMsgBasic.BufferToSend.ValuePropertyName);
            }
        }

        public int SizeRecvBuffer
        {
            get { return this.sizeRecvBuffer; }
            set
            {
                // As with QuantityToSend, a size change also notifies BufferToRecv.
                this.sizeRecvBuffer = value;
                OnPropertyChanged(this.SendRecvMsgBasic.SizeRecvBuffer.ValuePropertyName);
                OnPropertyChanged(this.SendRecvMsgBasic.BufferToRecv.ValuePropertyName);
            }
        }

        public int BufferToRecv
        {
            get { return this.bufferToRecv; }
            set
            {
                this.bufferToRecv = value;
                OnPropertyChanged(this.SendRecvMsgBasic.BufferToRecv.ValuePropertyName);
            }
        }

        public override IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            // The edits go onto the block the base returns, not onto the associated block, so that
            // copy reflects unsaved values.
            var sendRecvMsgBasic = base.VirtualizeCurrentFunctionBlock() as SendRecvMsgBasic;

            sendRecvMsgBasic.QuantityToSend.Value = this.QuantityToSend;
            sendRecvMsgBasic.BufferToSend.Value = this.BufferToSend;
            sendRecvMsgBasic.SizeRecvBuffer.Value = this.SizeRecvBuffer;
            sendRecvMsgBasic.BufferToRecv.Value = this.BufferToRecv;

            return sendRecvMsgBasic;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null argument returns before the base handler runs.
            if (e == null)
            {
                return;
            }

            // Only the first matching parameter is copied; going through the setter re-raises its
            // notifications, so a QuantityToSend change on the block also notifies BufferToSend.
            if (e.PropertyName == this.SendRecvMsgBasic.QuantityToSend.ValuePropertyName)
            {
                this.QuantityToSend = this.SendRecvMsgBasic.QuantityToSend.Value;
            }
            else if (e.PropertyName == this.SendRecvMsgBasic.BufferToSend.ValuePropertyName)
            {
                this.BufferToSend = this.SendRecvMsgBasic.BufferToSend.Value;
            }
            else if (e.PropertyName == this.SendRecvMsgBasic.SizeRecvBuffer.ValuePropertyName)
            {
                this.SizeRecvBuffer = this.SendRecvMsgBasic.SizeRecvBuffer.Value;
            }
            else if (e.PropertyName == this.SendRecvMsgBasic.BufferToRecv.ValuePropertyName)
            {
                this.BufferToRecv = this.SendRecvMsgBasic.BufferToRecv.Value;
            }

            // Runs for every non-null event, whether or not a parameter matched.
            base.OnModelPropertyChanged(sender, e);
        }

        public override void SaveCurrentViewModel()
        {
            // When IsValid is false nothing is written and the pending values remain.
            if (this.IsValid)
            {
                // CleanMemoryObjectsUsage runs while the block still holds its old values, and
                // UpdateMemoryObjectsUsage runs only after the new values and the base save, so
                // the pair brackets the whole write.
                this.SendRecvMsgBasic.CleanMemoryObjectsUsage();
                this.SendRecvMsgBasic.QuantityToSend.Value = this.quantityToSend;
                this.SendRecvMsgBasic.BufferToSend.Value = this.bufferToSend;
                this.SendRecvMsgBasic.SizeRecvBuffer.Value = this.sizeRecvBuffer;
                this.SendRecvMsgBasic.BufferToRecv.Value = this.bufferToRecv;
                base.SaveCurrentViewModel();
                this.SendRecvMsgBasic.UpdateMemoryObjectsUsage();
            }
        }

        public override void CleanCurrentViewModel()
        {
            // Reloading through the setters makes bound views get notifications as edits are
            // discarded, before the base clean runs.
            this.QuantityToSend = this.SendRecvMsgBasic.QuantityToSend.Value;
            this.BufferToSend = this.SendRecvMsgBasic.BufferToSend.Value;
            this.SizeRecvBuffer = this.SendRecvMsgBasic.SizeRecvBuffer.Value;
            this.BufferToRecv = this.SendRecvMsgBasic.BufferToRecv.Value;

            base.CleanCurrentViewModel();
        }
    }

}

/*
 * Holds an editable copy of the seven parameters of a WriteReadVarBasic function block: an object
 * type from FBComObjTypeParameterEnums, plus a write group and a read group, each with a first
 * object, a quantity and a data index. The constructor seeds the fields from the block, and only
 * the setters change them, raising notifications under each block parameter's ValuePropertyName.
 * Changes made on the block come in through OnModelPropertyChanged. CleanCurrentViewModel reloads
 * the fields to drop edits, and VirtualizeCurrentFunctionBlock stamps the edits onto the block the
 * base returns. SaveCurrentViewModel commits them to the associated block only when IsValid holds.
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
    
    public class WriteReadVarBasicViewModel : FbComViewModelBase
    {
        /// <summary>
        /// Pending values that differ from the block until saved or cleaned; with a null block the
        /// integers stay 0 and objType keeps the enum's default value.
        /// </summary>
        private FBComObjTypeParameterEnums objType;
        private int firstWriteObj;
        private int writeQuantity;
        private int indexDataOut;
        private int firstReadObj;
        private int readQuantity;
        private int indexDataIn;

        public WriteReadVarBasicViewModel(WriteReadVarBasic writeReadVarBasic)
            : base(writeReadVarBasic)
        {
            // The null block is still handed to the base constructor before this check.
            if (writeReadVarBasic != null)
            {
                this.objType = this.WriteReadVarBasic.ObjType.Value;
                this.firstWriteObj = this.WriteReadVarBasic.FirstWriteObj.Value;
                this.writeQuantity = this.WriteReadVarBasic.WriteQuantity.Value;
                this.indexDataOut = this.WriteReadVarBasic.IndexDataOut.Value;
                this.firstReadObj = this.WriteReadVarBasic.FirstReadObj.Value;
                this.readQuantity = this.WriteReadVarBasic.ReadQuantity.Value;
                this.indexDataIn = this.WriteReadVarBasic.IndexDataIn.Value;
            }
        }

        /// <summary>
        /// The `as` cast yields null for any other block type, and each member below uses it
        /// without a check.
        /// </summary>
        private WriteReadVarBasic WriteReadVarBasic
        {
            get { return this.AssociatedFunctionBlock as WriteReadVarBasic; }
        }

        public FBComObjTypeParameterEnums ObjType
        {
            get { return this.objType; }
            set
            {
                // Fires on every set, even for an unchanged value, and notifies only its own
                // parameter because no other field depends on it.
                this.objType = value;
                OnPropertyChanged(this.WriteReadVarBasic.ObjType.ValuePropertyName);
            }
        }

        public int FirstWriteObj
        {
            get { return this.firstWriteObj; }
            set
            {
                this.firstWriteObj = value;
                OnPropertyChanged(this.WriteReadVarBasic.FirstWriteObj.ValuePropertyName);
            }
        }

        public int WriteQuantity
        {
            get { return this.writeQuantity; }
            set
            {
                // IndexDataOut is notified as well so that bindings on it re-read whenever the
                // write quantity changes.
                this.writeQuantity = value;
                OnPropertyChanged(this.WriteReadVarBasic.WriteQuantity.ValuePropertyName);
                OnPropertyChanged(this.WriteReadVarBasic.IndexDataOut.ValuePropertyName);
            }
        }

        public int IndexDataOut
        {
            get { return this.indexDataOut; }
            set
            {
                this.indexDataOut = value;
                OnPropertyChanged(this.WriteReadVarBasic.IndexDataOut.ValuePropertyName);
            }
        }

        public int FirstReadObj
        {
            get { return this.firstReadObj; }
            set
            {
                this.firstReadObj = value;
                OnPropertyChanged(this.WriteReadVarBasic.FirstReadObj.ValuePropertyName);
            }
        }

        public int ReadQuantity
        {
            get { return this.readQuantity; }
            set
            {
                // IndexDataIn is notified alongside; the two groups stay independent, so changing
                // WriteQuantity never notifies IndexDataIn and ReadQuantity never notifies
                // IndexDataOut.
                this.readQuantity = value;
                OnPropertyChanged(this.WriteReadVarBasic.ReadQuantity.ValuePropertyName);
                OnPropertyChanged(this.WriteReadVarBasic.IndexDataIn.ValuePropertyName);
            }
        }

        public int IndexDataIn
        {
            get { return this.indexDataIn; }
            set
            {
                this.indexDataIn = value;
                OnPropertyChanged(this.WriteReadVarBasic.IndexDataIn.ValuePropertyName);
            }
        }

        public override IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            // All seven pending values go onto the block the base returns, leaving the associated
            // block as it was saved.
            var writeReadVarBasic = base.VirtualizeCurrentFunctionBlock() as WriteReadVarBasic;

            writeReadVarBasic.ObjType.Value = this.ObjType;
            writeReadVarBasic.FirstWriteObj.Value = this.FirstWriteObj;
            writeReadVarBasic.WriteQuantity.Value = this.WriteQuantity;
            writeReadVarBasic.IndexDataOut.Value = this.IndexDataOut;
            writeReadVarBasic.FirstReadObj.Value = this.FirstReadObj;
            writeReadVarBasic.ReadQuantity.Value = this.ReadQuantity;
            writeReadVarBasic.IndexDataIn.Value = this.IndexDataIn;

            return writeReadVarBasic;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null argument skips the base handler as well.
            if (e == null)
            {
                return;
            }

            // The else-if chain copies at most one parameter per event, and the setter call
            // re-raises notifications, so a block-side WriteQuantity change also notifies
            // IndexDataOut.
            if (e.PropertyName == this.WriteReadVarBasic.ObjType.ValuePropertyName)
            {
                this.ObjType = this.WriteReadVarBasic.ObjType.Value;
            }
            else if (e.PropertyName == this.WriteReadVarBasic.FirstWriteObj.ValuePropertyName)
            {
                this.FirstWriteObj = this.WriteReadVarBasic.FirstWriteObj.Value;
            }
            else if (e.PropertyName == this.WriteReadVarBasic.WriteQuantity.ValuePropertyName)
            {
                this.WriteQuantity = this.WriteReadVarBasic.WriteQuantity.Value;
            }
            else if (e.PropertyName == this.WriteReadVarBasic.IndexDataOut.ValuePropertyName)
            {
                this.IndexDataOut = this.WriteReadVarBasic.IndexDataOut.Value;
            }
            else if (e.PropertyName == this.WriteReadVarBasic.FirstReadObj.ValuePropertyName)
            {
                this.FirstReadObj = this.WriteReadVarBasic.FirstReadObj.Value;
            }
            else if (e.PropertyName == this.WriteReadVarBasic.ReadQuantity.ValuePropertyName)
            {
                this.ReadQuantity = this.WriteReadVarBasic.ReadQuantity.Value;
            }
            else if (e.PropertyName == this.WriteReadVarBasic.IndexDataIn.ValuePropertyName)
            {
                this.IndexDataIn = this.WriteReadVarBasic.IndexDataIn.Value;
            }

            // Reached for every non-null event, matched or not.
            base.OnModelPropertyChanged(sender, e);
        }

        public override void SaveCurrentViewModel()
        {
            // An invalid state writes nothing and keeps the user's pending values.
            if (this.IsValid)
            {
                // This comes before the seven writes while the block still has its previous
                // values, and UpdateMemoryObjectsUsage comes after the base save, so the two calls
                // enclose the whole commit.
                this.WriteReadVarBasic.CleanMemoryObjectsUsage();
                this.WriteReadVarBasic.ObjType.Value = this.objType;
                this.WriteReadVarBasic.FirstWriteObj.Value = this.firstWriteObj;
                this.WriteReadVarBasic.WriteQuantity.Value = this.writeQuantity;
                this.WriteReadVarBasic.IndexDataOut.Value = this.indexDataOut;
                this.WriteReadVarBasic.FirstReadObj.Value = this.firstReadObj;
                this.WriteReadVarBasic.ReadQuantity.Value = this.readQuantity;
                this.WriteReadVarBasic.IndexDataIn.Value = this.indexDataIn;
                base.SaveCurrentViewModel();
                this.WriteReadVarBasic.UpdateMemoryObjectsUsage();
            }
        }

        public override void CleanCurrentViewModel()
        {
            // Going through the setters means the order matters for notifications: WriteQuantity
            // and then IndexDataOut each notify IndexDataOut, so during one clean it is notified
            // twice, and IndexDataIn likewise. The base clean then runs last.
            this.ObjType = this.WriteReadVarBasic.ObjType.Value;
            this.FirstWriteObj = this.WriteReadVarBasic.FirstWriteObj.Value;
            this.WriteQuantity = this.WriteReadVarBasic.WriteQuantity.Value;
            this.IndexDataOut = this.WriteReadVarBasic.IndexDataOut.Value;
            this.FirstReadObj = this.WriteReadVarBasic.FirstReadObj.Value;
            this.ReadQuantity = this.WriteReadVarBasic.ReadQuantity.Value;
            this.IndexDataIn = this.WriteReadVarBasic.IndexDataIn.Value;

            base.CleanCurrentViewModel();
        }
    }
}

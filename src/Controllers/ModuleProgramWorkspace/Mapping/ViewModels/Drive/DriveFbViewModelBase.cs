/*
 * Keeps an editable copy of a drive function block's axis apart from the block until it is saved.
 * The constructor loads the copy through CleanCurrentViewModel, and model change events refresh
 * it. SaveCurrentViewModel writes it back only when IsValid holds. VirtualizeCurrentFunctionBlock
 * returns a clone that carries the edit, while the stored block stays as it was. Subclass
 * overrides extend these methods and then call down to them.
 */
using System;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Drive
{
    public abstract class DriveFbViewModelBase: FbConfigurationViewModelBase
    {
        #region Party public


        #region Axis
        private DriveAxis _axis;
        public DriveAxis Axis
        {
            get { return _axis; }
            set
            {
                _axis = value;
                // The notice is raised under the name the block's axis reports. BaseDrive must
                // therefore be non-null, which means the constructor's block must be a
                // DriveFunctionBlockBase.
                OnPropertyChanged(BaseDrive.Axis.ValuePropertyName);

            }
        }
        #endregion
        /// <summary>
        /// Gets or Set specific Fb.
        /// /!\ Type can be treat locally in subclass
        /// </summary>
        protected DriveFunctionBlockBase BaseDrive
        {
            get { return AssociatedFunctionBlock as DriveFunctionBlockBase; }
        }

        protected DriveFbViewModelBase(DriveFunctionBlockBase driveFunctionBlock):
            base(driveFunctionBlock)
        {
            // This is a virtual call, so a subclass override such as the velocity one also runs
            // here and loads its field before the subclass constructor body.
            CleanCurrentViewModel();
        }

        public override IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            var driveFunctionBlockClone = (DriveFunctionBlockBase)BaseDrive.Clone();
            driveFunctionBlockClone.Axis.Value = Axis;
            return driveFunctionBlockClone;
        }


        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null) return;
            if (e.PropertyName == BaseDrive.Axis.ValuePropertyName)
                Axis = BaseDrive.Axis.Value;

            base.OnModelPropertyChanged(sender, e);
        }

        /// <summary>
        /// Selected if user control is valid
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            if (!IsValid) return;
            BaseDrive.Axis.Value = Axis;
            base.SaveCurrentViewModel();
        }

        public override void CleanCurrentViewModel()
        {
            Axis = BaseDrive.Axis.Value;
            base.CleanCurrentViewModel();
        }
        #endregion

    }
 }

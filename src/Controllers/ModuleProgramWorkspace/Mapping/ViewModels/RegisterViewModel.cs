/*
 * Edits a PLC Register's Type through a view model. The value is held in a local copy, written
 * back to the register only by SaveCurrentViewModel when IsValid, reverted by
 * CleanCurrentViewModel, and refreshed whenever the register reports a Type change.
 */
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class RegisterViewModel : DataConfigurationViewModelBase
    {
        #region Property name properties
        /// <summary>
        /// The same name is matched against the model's change events and raised for this view
        /// model's own Type.
        /// </summary>
        public const string TypePropertyName = "Type";
        #endregion

        private readonly Register _register;

        private RegisterTypeEnum _type;
        public RegisterTypeEnum Type 
        { 
            get { return _type; }
            set 
            {
                // The notification fires on every set, even when the value is unchanged.
                _type = value;
                OnPropertyChanged(TypePropertyName);
            }
        }
       
      

        public override bool IsEditableOnline
        {
            get
            {
                return true;
            }
        }

        

        public RegisterViewModel(Register register)
            : base(register, true)
        {
            _register = register;
            // A null register leaves Type at its enum default.
            if(register != null)
            {
                _type = _register.Type;
            }
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
                return;

            if (e.PropertyName == TypePropertyName)
                Type = _register.Type;

            base.OnModelPropertyChanged(sender, e);
        }

        public override void SaveCurrentViewModel()
        {
           //Handle validation rules
           if (IsValid)
           {
               // Invalid edits are not written back, and the base save is skipped as well.
               _register.Type = _type;
               base.SaveCurrentViewModel();
           }
        }

        public override void CleanCurrentViewModel()
        {
            // Reassigning through the property raises the Type notification, so bound views show
            // the register's value again.
            Type = _register.Type;
            base.CleanCurrentViewModel();
        }


    }
}

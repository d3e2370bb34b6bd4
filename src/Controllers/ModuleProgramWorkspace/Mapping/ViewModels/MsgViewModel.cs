/*
 * Wraps a message block model for the data-configuration view and adds nothing editable of its
 * own. It drops null change notifications and lets the base class save only when IsValid holds.
 */
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class MsgViewModel : DataConfigurationViewModelBase
    {
        private readonly MessageBlock _message;

        #region Constructor

        public MsgViewModel(MessageBlock message)
            : base(message, true)
        {
            // The model is also passed to the base constructor, together with a true flag.
            _message = message;
        }

        #endregion Constructor

        #region Overriden Methods

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                // A null argument returns here and is never passed to the base handler.
                return;
            }

            base.OnModelPropertyChanged(sender, e);
        }

        #endregion // Overriden Methods

        #region Implemented interface methods and properties

        #region IDataConfigurationViewModel

        public override void SaveCurrentViewModel()
        {
            // When IsValid is false the base save is skipped entirely.
            if (IsValid)
            {
                base.SaveCurrentViewModel();
            }
        }

        #endregion IDataConfigurationViewModel

        #endregion // Implemented interface methods and properties
    }
}

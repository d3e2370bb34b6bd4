/*
 * Holds an editable copy of a memory bit's nullable boolean Value on top of
 * DataConfigurationViewModelBase. The constructor copies the model value, and changes to the
 * model's "Value" are mirrored into the view. SaveCurrentViewModel writes the value back when
 * valid, and CleanCurrentViewModel reloads it, each before deferring to the base class.
 */
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class MemoryBitViewModel : DataConfigurationViewModelBase
    {
        #region Fields

        private readonly MemoryBit _memoryBit;

        #endregion

        #region Constructor

        public MemoryBitViewModel(BasePlcObject basePlcObject) : base(basePlcObject, true)
        {
            // If the object is not a MemoryBit, _memoryBit is null and _value keeps its default of
            // null.
            _memoryBit = basePlcObject as MemoryBit;

            if (_memoryBit != null)
            {
                _value = _memoryBit.Value;
            }
        }

        #endregion

        #region Specific Properties

        private bool? _value;

        public bool? Value
        {
            get
            {
                return _value;
            }

            set
            {
                // Nullable comparison treats null as different from false, so a change from null
                // to false still raises the notification.
                if (_value != value)
                {
                    _value = value;

                    OnPropertyChanged("Value");
                }
            }
        }

        #endregion

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Null arguments return early without calling the base handler.
            if (null == e)
            {
                return;
            }

            if (e.PropertyName == "Value")
            {
                Value = _memoryBit.Value;
            }

            base.OnModelPropertyChanged(sender, e);
        }

        public override void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                // The value is written to the model before the base save runs.
                _memoryBit.Value = _value;

                base.SaveCurrentViewModel();
            }
        }

        public override void CleanCurrentViewModel()
        {
            // Set through the property so the view is notified before the base cleanup.
            Value = _memoryBit.Value;

            base.CleanCurrentViewModel();
        }
    }
}

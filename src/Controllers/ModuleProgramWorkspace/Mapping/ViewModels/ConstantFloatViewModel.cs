/*
 * Keeps an editable text copy of a constant float's value in step with its model, and writes it
 * back on save. FloatValue is filled from the model's Value in invariant format by the
 * constructor, by CleanCurrentViewModel, and by OnModelPropertyChanged on a "Value" change.
 * SaveCurrentViewModel parses the text through NonNullableValue, stores it, then refreshes memory
 * for the constant's Index.
 */
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class ConstantFloatViewModel : ConstantObjectViewModel, IFloatViewModel
    {
        /// <summary>
        /// The model that is read to fill FloatValue and written on save; the base constructor
        /// receives the same instance.
        /// </summary>
        private readonly ConstantFloat _constantFloat;

        #region Public overriden property

        public override MemoryTypeEnum MemoryTypeEnum
        {
            get { return MemoryTypeEnum.ConstantFloats; }
        }

        #endregion // Public overriden property

        #region Constructor

        public ConstantFloatViewModel(ConstantFloat constantFloat)
            : base(constantFloat)
        {
            _constantFloat = constantFloat;
            // The invariant culture always writes '.' as the decimal separator, so 2.5 shows as
            // "2.5". SetClean then marks that text as the starting state.
            FloatValue = _constantFloat.Value.ToString(CultureInfo.InvariantCulture);
            SetClean();
        }

        #endregion // Constructor

        #region Overriden Methods

        protected override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                // A null argument returns here without calling the base handler.
                return;
            }
            if (e.PropertyName == "Value")
            {
                FloatValue = _constantFloat.Value.ToString(CultureInfo.InvariantCulture);
            }
            base.OnModelPropertyChanged(sender, e);
        }

        #endregion // Overriden Methods

        #region Implemented interface methods and properties

        #region IDataConfigurationViewModel

        public override void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                // Runs only when IsValid holds. The model is written before the memory refresh and
                // the base save.
                _constantFloat.Value = NonNullableValue;
                MemoryManagementHelper.RefreshMemoryAfterMemoryFloatEdition(Entities.SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration, _constantFloat.Index, true, true);

                base.SaveCurrentViewModel();
            }
        }

        public override void CleanCurrentViewModel()
        {
            FloatValue = _constantFloat.Value.ToString(CultureInfo.InvariantCulture);
            base.CleanCurrentViewModel();
        }

        #endregion IDataConfigurationViewModel

        #region IFloatViewModel

        public void SetFloatValue(float floatValue)
        {
            FloatValue = floatValue.ToString(CultureInfo.InvariantCulture);
        }

        public float NonNullableValue
        {
            // NumberStyles.Float with the invariant culture accepts a '.' point, an exponent, a
            // sign and surrounding whitespace, so "1.5e3" gives 1500. Empty or malformed text
            // makes float.Parse throw.
            get { return float.Parse(FloatValue, NumberStyles.Float, CultureInfo.InvariantCulture); }
        }

        #endregion // IFloatViewModel

        #endregion // Implemented interface methods and properties
    }
}

/*
 * Keeps an editable text copy of a constant double-word's integer value in step with its model,
 * and writes it back on save. The constructor, CleanCurrentViewModel and OnModelPropertyChanged
 * each fill DecimalValue from the model's Value in invariant format. SaveCurrentViewModel parses
 * that text through NonNullableValue, stores the result in the model, then asks
 * MemoryManagementHelper to refresh memory for the constant's Index.
 */
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class ConstantDoubleWordViewModel : ConstantObjectViewModel, IDoubleWordViewModel
    {
        /// <summary>
        /// The model that is read whenever the text is refreshed and written on save; the base
        /// constructor receives the same instance.
        /// </summary>
        private readonly ConstantDoubleWord _constantDoubleWord;

        #region Public overriden property

        public override MemoryTypeEnum MemoryTypeEnum
        {
            get { return MemoryTypeEnum.ConstantDoubleWords; }
        }

        #endregion // Public overriden property

        #region Constructor

        /// <summary>
        /// The text is formatted before SetClean runs, so a Value of -5 already shows as "-5" when
        /// the view model is marked clean.
        /// </summary>
        public ConstantDoubleWordViewModel(ConstantDoubleWord constantDoubleWord)
            : base(constantDoubleWord)
        {
            _constantDoubleWord = constantDoubleWord;
            DecimalValue = _constantDoubleWord.Value.ToString(CultureInfo.InvariantCulture);
            SetClean();
        }

        #endregion // Constructor

        #region Overriden Methods

        protected override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Null arguments stop here and never reach the base handler.
            if (e == null)
            {
                return;
            }
            if (e.PropertyName == "Value")
            {
                DecimalValue = _constantDoubleWord.Value.ToString(CultureInfo.InvariantCulture);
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
                // When IsValid is false nothing is saved. Otherwise the parsed value goes into the
                // model first, then memory is refreshed, then the base save runs.
                _constantDoubleWord.Value = NonNullableValue;

                MemoryManagementHelper.RefreshMemoryAfterDoubleWordEdition(Entities.SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration, _constantDoubleWord.Index, true, true);

                base.SaveCurrentViewModel();
            }
        }

        public override void CleanCurrentViewModel()
        {
            DecimalValue = _constantDoubleWord.Value.ToString(CultureInfo.InvariantCulture);
            base.CleanCurrentViewModel();
        }

        #endregion IDataConfigurationViewModel

        #region IDoubleWordViewModel

        public void SetDoubleValue(int doubleValue)
        {
            DecimalValue = doubleValue.ToString(CultureInfo.InvariantCulture);
        }

        public int NonNullableValue
        {
            // NumberStyles.Integer allows surrounding whitespace and a leading sign, so " -12 "
            // gives -12. Empty text, non-integer text or text outside the int range makes
            // int.Parse throw.
            get { return int.Parse(DecimalValue, NumberStyles.Integer, CultureInfo.InvariantCulture); }
        }

        #endregion // IDoubleWordViewModel

        #endregion // Implemented interface methods and properties
    }
}

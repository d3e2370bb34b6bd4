/*
 * Keeps an editable text copy of a constant word's value in step with its model, and writes it
 * back on save. DecimalValue is filled from the model's Value in invariant format at construction,
 * on CleanCurrentViewModel, and when the model reports a "Value" change. SaveCurrentViewModel
 * parses the text as a short, stores it, then refreshes memory for the constant's Index.
 */
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class ConstantWordViewModel : ConstantObjectViewModel, IWordViewModel
    {
        /// <summary>
        /// The model shared with the base class; it is read to fill DecimalValue and written on
        /// save.
        /// </summary>
        private readonly ConstantWord _constantWord;

        #region Public overriden property

        public override MemoryTypeEnum MemoryTypeEnum
        {
            get { return MemoryTypeEnum.ConstantWords; }
        }

        #endregion // Public overriden property

        #region Constructor

        public ConstantWordViewModel(ConstantWord constantWord)
            : base(constantWord)
        {
            _constantWord = constantWord;
            DecimalValue = _constantWord.Value.ToString(CultureInfo.InvariantCulture);
            // Marked clean only after DecimalValue holds the model's value.
            SetClean();
        }

        #endregion // Constructor

        #region Overriden Methods

        protected override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                // A null argument returns early and skips the base handler.
                return;
            }
            if (e.PropertyName == "Value")
            {
                DecimalValue = _constantWord.Value.ToString(CultureInfo.InvariantCulture);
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
                // Runs only when IsValid holds. The text must fit a short, -32768 to 32767; for
                // example, "40000" makes short.Parse throw.
                _constantWord.Value = short.Parse(DecimalValue, NumberStyles.Integer, CultureInfo.CurrentCulture);
                MemoryManagementHelper.RefreshMemoryAfterWordEdition(Entities.SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration, _constantWord.Index, true, true, true);

                base.SaveCurrentViewModel();
            }
        }

        public override void CleanCurrentViewModel()
        {
            // Throws away pending text edits by reformatting the stored value before the base
            // clean runs.
            DecimalValue = _constantWord.Value.ToString(CultureInfo.InvariantCulture);
            base.CleanCurrentViewModel();
        }

        #endregion IDataConfigurationViewModel

        #endregion // Implemented interface methods and properties
    }
}

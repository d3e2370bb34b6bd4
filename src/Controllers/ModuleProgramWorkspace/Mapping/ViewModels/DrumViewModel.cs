using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    /// <summary>
    /// Row of a drum (%DR) in the function block grid: symbol and comment here, steps and bits in
    /// the DrumAdvancedViewModel that edits the same drum.
    /// </summary>
    public class DrumViewModel : DataConfigurationViewModelBase
    {
        #region Fields

        private readonly DrumAdvancedViewModel _drumAdvancedViewModel;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the row of the given drum and its advanced view model.
        /// </summary>
        public DrumViewModel(Drum drum)
            : base(drum, true)
        {
            if (drum == null)
            {
                return;
            }

            _drumAdvancedViewModel = new DrumAdvancedViewModel(drum);
            _drumAdvancedViewModel.SetClean();
            SetClean();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the view model of the drum's steps and bits.
        /// </summary>
        public DrumAdvancedViewModel DrumAdvancedViewModel
        {
            get { return _drumAdvancedViewModel; }
        }

        /// <summary>
        /// Gets whether this row or its advanced view model has edits.
        /// </summary>
        public override bool DeepDirty
        {
            get { return base.DeepDirty || (_drumAdvancedViewModel != null && _drumAdvancedViewModel.DeepDirty); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Saves the advanced view model, then this row.
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            if (_drumAdvancedViewModel != null)
            {
                _drumAdvancedViewModel.SaveCurrentViewModel();
            }

            base.SaveCurrentViewModel();
        }

        /// <summary>
        /// Reverts the advanced view model and this row to the drum's values.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            if (_drumAdvancedViewModel != null)
            {
                _drumAdvancedViewModel.CleanCurrentViewModel();
            }

            base.CleanCurrentViewModel();
        }

        /// <summary>
        /// Releases the handlers of this row and of its advanced view model.
        /// </summary>
        public override void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            if (_drumAdvancedViewModel != null)
            {
                _drumAdvancedViewModel.UnsubscribeEvent();
            }
        }

        #endregion
    }
}

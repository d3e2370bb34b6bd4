/*
 * Wraps one ladder For element's view model for an assistant dialog, so the dialog edits that
 * element through this object. Dirty state, validity, save and discard all pass straight to the
 * wrapped model, and no state is kept here. The Apply and Cancel commands are enabled only while
 * the wrapped model has pending edits, and Apply also needs them to be valid. Whether editing is
 * allowed is read from the application context each time it is asked.
 */
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using System.Windows.Input;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// Ladder For viewmodel
    /// </summary>
    public class ForAssistantViewModel : DirtyViewModelBase, IDirtyViewModel
    {
        #region FIELDS

        private LadderForViewModel _forViewModel;
        private ICommand _applyForAssistantCommand;
        private ICommand _cancelForAssistantCommand;

        #endregion FIELDS

        #region PROPERTIES

        /// <summary>
        /// Ladder For viewmodel
        /// </summary>
        public LadderForViewModel ForViewModel
        {
            get
            {
                return _forViewModel;
            }
        }

        /// <summary>
        /// Resolved through the service locator on every read, so it follows the current
        /// CanEditConfiguration value instead of a copy taken at construction.
        /// </summary>
        public bool IsAssistantEditable
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext.CanEditConfiguration;
            }
        }

        /// <summary>
        /// Apply Ladder For assistant settings
        /// </summary>
        public ICommand ApplyForAssistantCommand
        {
            get
            {
                // Built on first access and cached, so every binding to this property gets the
                // same command object.
                return _applyForAssistantCommand ?? (_applyForAssistantCommand = new RelayCommand(ApplyForAssistantCommandExecute, ApplyForAssistantCommandCanExecute));
            }
        }

        /// <summary>
        /// Cancel Ladder For Assistant settings
        /// </summary>
        public ICommand CancelForAssistantCommand
        {
            get
            {
                return _cancelForAssistantCommand ?? (_cancelForAssistantCommand = new RelayCommand(CancelForAssistantCommandExecute, CancelForAssistantCommandCanExecute));
            }
        }

        #endregion PROPERTIES

        #region CONSTRUCTORS

        public ForAssistantViewModel(LadderForViewModel forViewModel)
        {
            _forViewModel = forViewModel;

            //Clean ViewModel, to avoid dirty analysis at build stage
            CleanCurrentViewModel();
        }

        #endregion CONSTRUCTORS

        #region METHODS

        private bool ApplyForAssistantCommandCanExecute()
        {
            // Apply needs both pending edits and valid ones; for example, an edited but invalid
            // loop setting leaves Apply disabled.
            return DeepDirty && IsValid;
        }

        private void ApplyForAssistantCommandExecute()
        {
            SaveCurrentViewModel();
        }

        private bool CancelForAssistantCommandCanExecute()
        {
            // Cancel needs only pending edits, so invalid edits can still be thrown away.
            return DeepDirty;
        }

        private void CancelForAssistantCommandExecute()
        {
            // Discarding happens in the wrapped model, which then reports no pending edits and
            // disables both commands.
            CleanCurrentViewModel();
        }

        #endregion METHODS

        #region IDirtyViewModel Membres

        /// <summary>
        /// The dirty state lives only in the wrapped model, so edits made to it from elsewhere also
        /// enable the commands.
        /// </summary>
        public bool DeepDirty
        {
            get
            {
                return _forViewModel.DeepDirty;
            }
        }

        public void SaveCurrentViewModel()
        {
            _forViewModel.SaveCurrentViewModel();
        }

        public void CleanCurrentViewModel()
        {
            _forViewModel.CleanCurrentViewModel();
        }

        #endregion IDirtyViewModel Membres

        #region Validation

        /// <summary>
        /// Validity comes from the wrapped model, so the rules Apply depends on are defined there.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return _forViewModel.IsValid;
            }
        }

        #endregion
    }
}

/*
 * Base for options which report that a function POU cannot be created. It stores the POU name and
 * a ready-made message, both fixed at construction and exposed read-only. Derived types choose and
 * format the message text.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program
{
    public abstract class CannotCreateGenericFunctionPouOptionViewModel : ViewModelBase
    {
        private readonly string _cannotCreateNewPouText;
        private readonly string _pouName;

        public string CannotCreateNewPouText
        {
            get
            {                          
                return _cannotCreateNewPouText;
            }
        }

        public string PouName
        {
            get
            {
                return _pouName;
            }
        }

        /// <summary>
        /// Both arguments are stored as given, with no check for null or empty values.
        /// </summary>
        public CannotCreateGenericFunctionPouOptionViewModel(string pouName, string cannotCreateNewPouText)
        {
            _pouName = pouName;
            _cannotCreateNewPouText = cannotCreateNewPouText;
        }
    }
}

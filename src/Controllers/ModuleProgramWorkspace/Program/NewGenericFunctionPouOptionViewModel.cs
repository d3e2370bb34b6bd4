/*
 * Base for ordered options offered for an imported function POU with no conflicting counterpart.
 * It stores the POU name, an initial name, two ready-made texts and a CreateNewPou flag the user
 * can toggle. Derived types format the texts, and OrderedOptionViewModel keeps the insertion
 * order.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program
{   
    public abstract class NewGenericFunctionPouOptionViewModel : OrderedOptionViewModel
    {
        private readonly string _createNewPouText;
        private readonly string _removeUdfbInstancesText;

        private bool _createNewPou;
        private readonly string _pouName;
        private readonly string _initialPouName;

        public string CreateNewPouText
        {
            get
            {                
                return _createNewPouText;
            }
        }

        public string RemoveUdfbInstancesText
        {
            get
            {                
                return _removeUdfbInstancesText;
            }
        }

        /// <summary>
        /// Selects between the two texts. The setter calls OnPropertyChanged("CreateNewPou") only
        /// on a real change, so setting the same value is silent.
        /// </summary>
        public bool CreateNewPou
        {
            get { return _createNewPou; }
            set
            {
                if (_createNewPou != value)
                {
                    _createNewPou = value;
                    OnPropertyChanged("CreateNewPou");
                }
            }
        }

        public string PouName
        {
            get
            {
                return _pouName;
            }
        }

        public string InitialPouName
        {
            get
            {
                return _initialPouName;
            }
        }

        
        /// <summary>
        /// PouName and InitialPouName are stored separately and never compared here, so they may
        /// match or differ. CreateNewPou starts true without a notification because the field is
        /// assigned directly.
        /// </summary>
        public NewGenericFunctionPouOptionViewModel(string pouName, string initialPouName, int insertionOrder, string createNewPouText, string removeUdfbInstancesText) : base (insertionOrder)
        {
            _createNewPou = true;
            _pouName = pouName;
            _initialPouName = initialPouName;
            _createNewPouText = createNewPouText;
            _removeUdfbInstancesText = removeUdfbInstancesText;
        }        
    }
}

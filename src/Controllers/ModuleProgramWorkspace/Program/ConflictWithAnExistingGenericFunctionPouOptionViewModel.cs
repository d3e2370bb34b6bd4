/*
 * Base for ordered options shown when an imported function POU clashes with an existing one. It
 * keeps the existing and new POU names, one ready-made text for each of the two choices, and a
 * CreateNewPou flag the user can toggle. Derived types build both texts, and
 * OrderedOptionViewModel keeps the insertion order.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program
{
    public abstract class ConflictWithAnExistingGenericFunctionPouOptionViewModel : OrderedOptionViewModel
    {
        private readonly string _createNewPouText;
        private readonly string _keepExistingPouText;

        private bool _createNewPou;
        private readonly string _existingPouName;
        private readonly string _newPouName;

        /// <summary>
        /// True picks the create-new choice and false picks keep-existing. The setter calls
        /// OnPropertyChanged only when the value really changes, so assigning the current value
        /// does nothing.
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

        public string ExistingPouName
        {
            get
            {
                return _existingPouName;
            }
        }

        public string NewPouName
        {
            get
            {
                return _newPouName;
            }
        }

        public string CreateNewPouText
        {
            get
            {                
                return _createNewPouText;
            }
        }

        public string KeepExistingPouText
        {
            get
            {                              
                return _keepExistingPouText;
            }
        }

        public ConflictWithAnExistingGenericFunctionPouOptionViewModel(string existingUdfbPouName, string newUdfbPouName, int insertionOrder, string createNewPouText, string keepExistingPouText)
            :base(insertionOrder)
        {
            // The option defaults to creating the new POU. The field is set directly, so
            // construction raises no change notification.
            _createNewPou = true;
            _existingPouName = existingUdfbPouName;
            _newPouName = newUdfbPouName;
            _createNewPouText = createNewPouText;
            _keepExistingPouText = keepExistingPouText;
        }
    }
}

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols
{
    /// <summary>
    /// One row of the symbol table: the symbol and comment of a PLC object, and the address the user
    /// may move the symbol to (the controller applies the move when the table is saved).
    /// </summary>
    public class SymbolListItemViewModel : DataConfigurationViewModelBase
    {
        #region Fields

        private string _address;
        private bool _hasAddressUnicityError;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Creates the row of the given object.
        /// </summary>
        public SymbolListItemViewModel(BasePlcObject basePlcObject)
            : base(basePlcObject)
        {
            _address = basePlcObject.Address;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets or sets the address shown in the row; it differs from BaseObject.Address while the
        /// symbol is being moved.
        /// </summary>
        public string Address
        {
            get { return _address; }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    OnPropertyChanged("Address");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether another row uses the same address.
        /// </summary>
        public bool HasAddressUnicityError
        {
            get { return _hasAddressUnicityError; }
            set
            {
                if (_hasAddressUnicityError != value)
                {
                    _hasAddressUnicityError = value;
                    OnCleanPropertyChanged("HasAddressUnicityError");
                    OnCleanPropertyChanged("Address");
                }
            }
        }

        #endregion Properties

        #region IDirtyViewModel

        /// <summary>
        /// Drops the unsaved entries, the address included.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            _hasAddressUnicityError = false;
            Address = BaseObject.Address;
            base.CleanCurrentViewModel();
        }

        #endregion IDirtyViewModel
    }
}

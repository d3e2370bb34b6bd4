/*
 * Provides an edit buffer for a template function block. It copies the entity's five fields into
 * change-notifying properties and writes them back only when the edits are saved. Reloading
 * discards edits, and both reloading and saving reset the dirty state through the base class.
 * Validation reports no errors, so the model always counts as valid.
 */
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock
{
    public class TemplateFunctionBlockViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo
    {
        #region Declarations
        /// <summary>
        /// These fields hold the edited values, which stay separate from the entity until
        /// SaveCurrentViewModel copies them over.
        /// </summary>
        private string _address;
        private int _index;
        private ProgramElementTypes _type;
        private string _rootAddress;
        private string _templateAddress;

        #endregion

        #region Properties

        public string Address
        {
            get { return _address; }
            set
            {
                // Change notification fires only when the value actually differs; every property
                // below follows the same pattern.
                if (_address != value)
                {
                    _address = value;
                    OnPropertyChanged(() => Address);
                }
            }
        }

        public int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged(() => Index);
                }
            }
        }

        public ProgramElementTypes Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged(() => Type);
                }
            }
        }

        public string RootAddress
        {
            get { return _rootAddress; }
            set
            {
                if (_rootAddress != value)
                {
                    _rootAddress = value;
                    OnPropertyChanged(() => RootAddress);
                }
            }
        }

        public string TemplateAddress
        {
            get { return _templateAddress; }
            set
            {
                if (_templateAddress != value)
                {
                    _templateAddress = value;
                    OnPropertyChanged(() => TemplateAddress);
                }
            }
        }

        /// <summary>
        /// The setter is private and is assigned only in the constructor, so each view model stays
        /// tied to one entity.
        /// </summary>
        public TemplateFunctionBlock TemplateFunctionBlock { get; private set; }

        #endregion

        #region Constructor

        public TemplateFunctionBlockViewModel(TemplateFunctionBlock templateFunctionBlock)
        {
            this.TemplateFunctionBlock = templateFunctionBlock;
            // Loading the properties raises change notifications, so SetClean inside
            // CleanCurrentViewModel makes a new instance start out clean.
            CleanCurrentViewModel();
        }

        #endregion

        #region IDirtyViewModel Members

        /// <summary>
        /// There are no child view models, so the deep state is just this model's own Dirty flag.
        /// </summary>
        public bool DeepDirty
        {
            get { return Dirty; }
        }

        /// <summary>
        /// Error always returns an empty string, so this is always true.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return string.IsNullOrEmpty(Error);
            }
        }

        public void SaveCurrentViewModel()
        {
            // The entity is modified only here; edits before this call live only in the fields.
            TemplateFunctionBlock.Address = this.Address;
            TemplateFunctionBlock.Index = this.Index;
            TemplateFunctionBlock.RootAddress = this.RootAddress;
            TemplateFunctionBlock.TemplateAddress = this.TemplateAddress;
            TemplateFunctionBlock.Type = this.Type;
            base.SetClean();
        }

        public void CleanCurrentViewModel()
        {
            // Overwrites unsaved edits with the entity's current values, reversing changes since
            // the last save.
            Address = TemplateFunctionBlock.Address;
            Index = TemplateFunctionBlock.Index;
            RootAddress = TemplateFunctionBlock.RootAddress;
            TemplateAddress = TemplateFunctionBlock.TemplateAddress;
            Type = TemplateFunctionBlock.Type;
            base.SetClean();
        }

        #endregion

        #region IDataErrorInfo implementation
        public string Error
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Per-property validation returns an empty string for every name, so no field is ever
        /// flagged.
        /// </summary>
        public string this[string columnName]
        {
            get
            {

                return string.Empty;
            }
        }

        #endregion
    }
}

/*
 * Holds the memory type chosen for a memory object in a bindable view model, and derives from it
 * whether that type is a constant one.
 */
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping
{
    public class MemoryObjectRepresentation : ViewModelBase
    {
        private MemoryTypeEnum _memoryType;

        private bool _constant;

        public MemoryTypeEnum MemoryType
        {
            get
            {
                return _memoryType;
            }
            set
            {
                if (_memoryType != value)
                {
                    // This is raised before the field changes, so listeners see the old type when
                    // it fires.
                    OnPropertyChanged("MemoryTypePropertyChanging");

                    _memoryType = value;

                    // Constant types give true and the three non-constant types give false; any
                    // other enum value leaves the flag as it was.
                    _constant = _memoryType == MemoryTypeEnum.Words ? false :
                                _memoryType == MemoryTypeEnum.DoubleWords ? false :
                                _memoryType == MemoryTypeEnum.Floats ? false :
                                _memoryType == MemoryTypeEnum.ConstantWords ? true :
                                _memoryType == MemoryTypeEnum.ConstantDoubleWords ? true :
                                _memoryType == MemoryTypeEnum.ConstantFloats ? true : _constant;
                    

                    OnPropertyChanged("Constant");
                    OnPropertyChanged("MemoryType");
                }
            }
        }

        public bool Constant
        {
            get
            {
                return _constant;
            }
        }

        public MemoryObjectRepresentation()
        {
            // The type is set on the field, so no notification is raised; Constant keeps its
            // default of false, which matches Words.
            _memoryType = MemoryTypeEnum.Words;
        }
    }
}

using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping
{
    /// <summary>
    /// How the values of the I/O grid are shown (signed, unsigned, hexadecimal ...), beside
    /// MemoryObjectRepresentation for the memory grid.
    /// </summary>
    public class IoObjectRepresentation : ViewModelBase
    {
        private ValueRepresentationTypeEnum _ioRepresentationType;

        /// <summary>
        /// Gets or sets the representation of the I/O values.
        /// </summary>
        public ValueRepresentationTypeEnum IoRepresentationType
        {
            get { return _ioRepresentationType; }
            set
            {
                if (_ioRepresentationType != value)
                {
                    _ioRepresentationType = value;
                    OnPropertyChanged("IoRepresentationType");
                }
            }
        }

        /// <summary>
        /// Creates a representation showing signed values.
        /// </summary>
        public IoObjectRepresentation()
        {
            _ioRepresentationType = ValueRepresentationTypeEnum.Signed;
        }
    }
}

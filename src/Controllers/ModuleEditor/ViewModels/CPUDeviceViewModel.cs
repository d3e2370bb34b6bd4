#region Using Directives

using System.ComponentModel;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// Passes DeviceType.Cpu to the base. T is DeviceObject, so the inherited DeviceObject property
    /// exposes the CPU only through its base type, and the typed reference is kept in
    /// _cpuDeviceObject.
    /// </summary>
    public class CpuDeviceViewModel : HardwareDeviceViewModel<DeviceObject>
    {
        /// <summary>
        /// Same instance that the base holds, kept with its CPU type so the CPU-only values can be
        /// read without a cast; readonly, so it is fixed for the view model's lifetime.
        /// </summary>
        private readonly CpuDeviceObject _cpuDeviceObject;
        private int _maxCartridge;
        private int _c1TranslationX;
        private int _c1TranslationY;
        private int _c2TranslationX;
        private int _c2TranslationY;
        private int _c1SizeX;
        private int _c1SizeY;
        private int _c2SizeX;
        private int _c2SizeY;
        private int _maxSerialLine;
        private int _sl2TranslationX;
        private int _sl2TranslationY;
        private int _sl2SizeX;
        private int _sl2SizeY;
        private bool _hasEthernet;
        private int _ethernetTranslationX;
        private int _ethernetTranslationY;
        private int _ethernetSizeX;
        private int _ethernetSizeY;

        public CpuDeviceObject CpuDeviceObject
        {
            get { return _cpuDeviceObject; }
        }

        public int MaxCartridge
        {
            get { return _maxCartridge; }
            // Like every setter in this class, it stores the value and raises PropertyChanged even
            // when the value is unchanged, so each LoadFromModel call notifies every bound
            // property once.
            set
            {
                _maxCartridge = value;
                OnPropertyChanged("MaxCartridge");
            }
        }

        public int C1TranslationX
        {
            get { return _c1TranslationX; }
            set
            {
                _c1TranslationX = value;
                OnPropertyChanged("C1TranslationX");
            }
        }

        public int C1TranslationY
        {
            get { return _c1TranslationY; }
            set
            {
                _c1TranslationY = value;
                OnPropertyChanged("C1TranslationY");
            }
        }

        public int C2TranslationX
        {
            get { return _c2TranslationX; }
            set
            {
                _c2TranslationX = value;
                OnPropertyChanged("C2TranslationX");
            }
        }

        public int C2TranslationY
        {
            get { return _c2TranslationY; }
            set
            {
                _c2TranslationY = value;
                OnPropertyChanged("C2TranslationY");
            }
        }

        public int C1SizeX
        {
            get { return _c1SizeX; }
            set
            {
                _c1SizeX = value;
                OnPropertyChanged("C1SizeX");
            }
        }

        public int C1SizeY
        {
            get { return _c1SizeY; }
            set
            {
                _c1SizeY = value;
                OnPropertyChanged("C1SizeY");
            }
        }

        public int C2SizeX
        {
            get { return _c2SizeX; }
            set
            {
                _c2SizeX = value;
                OnPropertyChanged("C2SizeX");
            }
        }

        public int C2SizeY
        {
            get { return _c2SizeY; }
            set
            {
                _c2SizeY = value;
                OnPropertyChanged("C2SizeY");
            }
        }

        public int MaxSerialLine
        {
            get { return _maxSerialLine; }
            set
            {
                _maxSerialLine = value;
                OnPropertyChanged("MaxSerialLine");
            }
        }

        public int Sl2TranslationX
        {
            get { return _sl2TranslationX; }
            set
            {
                _sl2TranslationX = value;
                OnPropertyChanged("Sl2TranslationX");
            }
        }

        public int Sl2TranslationY
        {
            get { return _sl2TranslationY; }
            set
            {
                _sl2TranslationY = value;
                OnPropertyChanged("Sl2TranslationY");
            }
        }

        public int Sl2SizeX
        {
            get { return _sl2SizeX; }
            set
            {
                _sl2SizeX = value;
                OnPropertyChanged("Sl2SizeX");
            }
        }

        public int Sl2SizeY
        {
            get { return _sl2SizeY; }
            set
            {
                _sl2SizeY = value;
                OnPropertyChanged("Sl2SizeY");
            }
        }

        public bool HasEthernet
        {
            get { return _hasEthernet; }
            set
            {
                _hasEthernet = value;
                OnPropertyChanged("HasEthernet");
            }
        }

        public int EthernetTranslationX
        {
            get { return _ethernetTranslationX; }
            set
            {
                _ethernetTranslationX = value;
                OnPropertyChanged("EthernetTranslationX");
            }
        }

        public int EthernetTranslationY
        {
            get { return _ethernetTranslationY; }
            set
            {
                _ethernetTranslationY = value;
                OnPropertyChanged("EthernetTranslationY");
            }
        }

        public int EthernetSizeX
        {
            get { return _ethernetSizeX; }
            set
            {
                _ethernetSizeX = value;
                OnPropertyChanged("EthernetSizeX");
            }
        }

        public int EthernetSizeY
        {
            get { return _ethernetSizeY; }
            set
            {
                _ethernetSizeY = value;
                OnPropertyChanged("EthernetSizeY");
            }
        }

        /// <summary>
        /// The base constructor runs first: it dereferences the object, so a null argument throws,
        /// then attaches its own handler and copies the shared slot geometry. Only then does this
        /// body attach the CPU handler and load the CPU-specific values.
        /// </summary>
        public CpuDeviceViewModel(CpuDeviceObject cpuDeviceObject)
            : base(DeviceType.Cpu, cpuDeviceObject)
        {
            _cpuDeviceObject = cpuDeviceObject;
            // Both this handler and the base's handler are now attached to the same object. They
            // react to disjoint sets of property names, so one change notification updates at most
            // one view model property.
            _cpuDeviceObject.PropertyChanged += OnCpuDeviceObjectPropertyChanged;

            // Reads CurrentProject from the context singleton now; UnsubscribeEvent removes the
            // handler from whatever CurrentProject is when it runs, so removal works only if it is
            // the same instance then.
            SoMachineBasicContext.Instance.CurrentProject.PropertyChanged += OnManagementLevelPropertyChanged;
            
            // Copies all nineteen CPU-specific values; the image path and slot values shared with
            // other devices were already copied by the base constructor.
            LoadFromModel();
        }

        /// <summary>
        /// Goes through the public setters rather than the fields, so each copied value raises its
        /// own PropertyChanged and any bindings already attached refresh.
        /// </summary>
        private void LoadFromModel()
        {
            MaxCartridge = _cpuDeviceObject.MaxCartridge;
            C1TranslationX = _cpuDeviceObject.C1TranslationX;
            C1TranslationY = _cpuDeviceObject.C1TranslationY;
            C2TranslationX = _cpuDeviceObject.C2TranslationX;
            C2TranslationY = _cpuDeviceObject.C2TranslationY;
            C1SizeX = _cpuDeviceObject.C1SizeX;
            C1SizeY = _cpuDeviceObject.C1SizeY;
            C2SizeX = _cpuDeviceObject.C2SizeX;
            C2SizeY = _cpuDeviceObject.C2SizeY;
            MaxSerialLine = _cpuDeviceObject.MaxSerialLine;
            Sl2TranslationX = _cpuDeviceObject.Sl2TranslationX;
            Sl2TranslationY = _cpuDeviceObject.Sl2TranslationY;
            Sl2SizeX = _cpuDeviceObject.Sl2SizeX;
            Sl2SizeY = _cpuDeviceObject.Sl2SizeY;
            HasEthernet = _cpuDeviceObject.HasEthernet;
            EthernetTranslationX = _cpuDeviceObject.EthernetTranslationX;
            EthernetTranslationY = _cpuDeviceObject.EthernetTranslationY;
            EthernetSizeX = _cpuDeviceObject.EthernetSizeX;
            EthernetSizeY = _cpuDeviceObject.EthernetSizeY;

        }

        /// <summary>
        /// Maps the changed property name to the view model property of the same name and re-reads
        /// only that value from the sender. Names outside the CPU set, including the slot names the
        /// base handles, fall through every branch and are ignored. Example: a notification named
        /// "C2SizeX" runs only the C2SizeX branch.
        /// </summary>
        private void OnCpuDeviceObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reads from the sender rather than _cpuDeviceObject, so a notification whose sender
            // is not a CpuDeviceObject is dropped entirely.
            var cpuDeviceObject = sender as CpuDeviceObject;
            if (cpuDeviceObject != null)
            {
                if (e.PropertyName.Equals("MaxCartridge"))
                {
                    MaxCartridge = cpuDeviceObject.MaxCartridge;
                }
                else if (e.PropertyName.Equals("C1TranslationX"))
                {
                    C1TranslationX = cpuDeviceObject.C1TranslationX;
                }
                else if (e.PropertyName.Equals("C1TranslationY"))
                {
                    C1TranslationY = cpuDeviceObject.C1TranslationY;
                }
                else if (e.PropertyName.Equals("C2TranslationX"))
                {
                    C2TranslationX = cpuDeviceObject.C2TranslationX;
                }
                else if (e.PropertyName.Equals("C2TranslationY"))
                {
                    C2TranslationY = cpuDeviceObject.C2TranslationY;
                }
                else if (e.PropertyName.Equals("C1SizeX"))
                {
                    C1SizeX = cpuDeviceObject.C1SizeX;
                }
                else if (e.PropertyName.Equals("C1SizeY"))
                {
                    C1SizeY = cpuDeviceObject.C1SizeY;
                }
                else if (e.PropertyName.Equals("C2SizeX"))
                {
                    C2SizeX = cpuDeviceObject.C2SizeX;
                }
                else if (e.PropertyName.Equals("C2SizeY"))
                {
                    C2SizeY = cpuDeviceObject.C2SizeY;
                }
                else if (e.PropertyName.Equals("MaxSerialLine"))
                {
                    MaxSerialLine = cpuDeviceObject.MaxSerialLine;
                }
                else if (e.PropertyName.Equals("Sl2TranslationX"))
                {
                    Sl2TranslationX = cpuDeviceObject.Sl2TranslationX;
                }
                else if (e.PropertyName.Equals("Sl2TranslationY"))
                {
                    Sl2TranslationY = cpuDeviceObject.Sl2TranslationY;
                }
                else if (e.PropertyName.Equals("Sl2SizeX"))
                {
                    Sl2SizeX = cpuDeviceObject.Sl2SizeX;
                }
                else if (e.PropertyName.Equals("Sl2SizeY"))
                {
                    Sl2SizeY = cpuDeviceObject.Sl2SizeY;
                }
                else if (e.PropertyName.Equals("HasEthernet"))
                {
                    HasEthernet = cpuDeviceObject.HasEthernet;
                }
                else if (e.PropertyName.Equals("EthernetTranslationX"))
                {
                    EthernetTranslationX = cpuDeviceObject.EthernetTranslationX;
                }
                else if (e.PropertyName.Equals("EthernetTranslationY"))
                {
                    EthernetTranslationY = cpuDeviceObject.EthernetTranslationY;
                }
                else if (e.PropertyName.Equals("EthernetSizeX"))
                {
                    EthernetSizeX = cpuDeviceObject.EthernetSizeX;
                }
                else if (e.PropertyName.Equals("EthernetSizeY"))
                {
                    EthernetSizeY = cpuDeviceObject.EthernetSizeY;
                }
            }
        }
        
        /// <summary>
        /// Declared with new, so it hides the base method instead of overriding it. This version
        /// runs only when called through a CpuDeviceViewModel reference; a call through
        /// HardwareDeviceViewModel or IReleaseEvent runs the base method alone.
        /// </summary>
        public new void UnsubscribeEvent()
        {
            // Base cleanup runs first, clearing the error list and detaching the base's device
            // handler; then the CPU handler and the project handler are removed.
            base.UnsubscribeEvent();
            if (_cpuDeviceObject != null)
            {
                _cpuDeviceObject.PropertyChanged -= OnCpuDeviceObjectPropertyChanged;
            }

            // Delegate removal matches by target and method, so only this instance's handler is
            // detached from the project that is current at this moment.
            SoMachineBasicContext.Instance.CurrentProject.PropertyChanged -= OnManagementLevelPropertyChanged;
            
        }

        private void OnManagementLevelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            e.PropertyName.Equals("ManagementLevel");
        }
    }
}

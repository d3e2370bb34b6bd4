#region Using Directives

using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// Abstract, so it is used only through derived types, each passing the DeviceType that names
    /// its device kind.
    /// </summary>
    public abstract class HardwareDeviceViewModel<T> : ViewModelBase, IReleaseEvent
        where T : DeviceObject
    {
        /// <summary>
        /// Null for view models built with the type-only constructor, so code that reads
        /// DeviceObject must allow for that.
        /// </summary>
        private readonly T _deviceObject;
        private readonly DeviceType _deviceType;
        private string _imagePath;
        /// <summary>
        /// Readonly and created in both constructors, so it is never null and bindings always see
        /// the same collection.
        /// </summary>
        private readonly ObservableCollection<ErrorMessage> _errors;

        /// <summary>
        /// All slot geometry fields stay zero when no device object is given.
        /// </summary>
        private int _anaInTranslationX;
        private int _anaInTranslationY;
        private int _anaInSizeX;
        private int _anaInSizeY;
        private int _anaOutTranslationX;
        private int _anaOutTranslationY;
        private int _anaOutSizeX;
        private int _anaOutSizeY;
        private int _digitalInTranslationX;
        private int _digitalInTranslationY;
        private int _digitalInSizeX;
        private int _digitalInSizeY;
        private int _digitalOutTranslationX;
        private int _digitalOutTranslationY;
        private int _digitalOutSizeX;
        private int _digitalOutSizeY;
        private int _sl1TranslationX;
        private int _sl1TranslationY;
        private int _sl1SizeX;
        private int _sl1SizeY;

        public T DeviceObject
        {
            get { return _deviceObject; }
        }

        public DeviceType DeviceType
        {
            get { return _deviceType; }
        }

        public string ImagePath
        {
            get { return _imagePath; }
            // Unlike the slot setters, this one raises PropertyChanged only when the path actually
            // changes.
            set { if (_imagePath != value) { _imagePath = value; OnPropertyChanged("ImagePath"); } }
        }

        public ObservableCollection<ErrorMessage> Errors
        {
            get { return _errors; }
        }

        public int AnaInTranslationX
        {
            get { return _anaInTranslationX; }
            // Slot setters store and notify unconditionally, so copying the same value again still
            // notifies bindings.
            set
            {
                _anaInTranslationX = value;
                OnPropertyChanged("AnaInTranslationX");
            }
        }

        public int AnaInTranslationY
        {
            get { return _anaInTranslationY; }
            set
            {
                _anaInTranslationY = value;
                OnPropertyChanged("AnaInTranslationY");
            }
        }

        public int AnaInSizeX
        {
            get { return _anaInSizeX; }
            set
            {
                _anaInSizeX = value;
                OnPropertyChanged("AnaInSizeX");
            }
        }

        public int AnaInSizeY
        {
            get { return _anaInSizeY; }
            set
            {
                _anaInSizeY = value;
                OnPropertyChanged("AnaInSizeY");
            }
        }

        public int AnaOutTranslationX
        {
            get { return _anaOutTranslationX; }
            set
            {
                _anaOutTranslationX = value;
                OnPropertyChanged("AnaOutTranslationX");
            }
        }

        public int AnaOutTranslationY
        {
            get { return _anaOutTranslationY; }
            set
            {
                _anaOutTranslationY = value;
                OnPropertyChanged("AnaOutTranslationY");
            }
        }

        public int AnaOutSizeX
        {
            get { return _anaOutSizeX; }
            set
            {
                _anaOutSizeX = value;
                OnPropertyChanged("AnaOutSizeX");
            }
        }

        public int AnaOutSizeY
        {
            get { return _anaOutSizeY; }
            set
            {
                _anaOutSizeY = value;
                OnPropertyChanged("AnaOutSizeY");
            }
        }

        public int DigitalInTranslationX
        {
            get { return _digitalInTranslationX; }
            set
            {
                _digitalInTranslationX = value;
                OnPropertyChanged("DigitalInTranslationX");
            }
        }

        public int DigitalInTranslationY
        {
            get { return _digitalInTranslationY; }
            set
            {
                _digitalInTranslationY = value;
                OnPropertyChanged("DigitalInTranslationY");
            }
        }

        public int DigitalInSizeX
        {
            get { return _digitalInSizeX; }
            set
            {
                _digitalInSizeX = value;
                OnPropertyChanged("DigitalInSizeX");
            }
        }

        public int DigitalInSizeY
        {
            get { return _digitalInSizeY; }
            set
            {
                _digitalInSizeY = value;
                OnPropertyChanged("DigitalInSizeY");
            }
        }

        public int DigitalOutTranslationX
        {
            get { return _digitalOutTranslationX; }
            set
            {
                _digitalOutTranslationX = value;
                OnPropertyChanged("DigitalOutTranslationX");
            }
        }

        public int DigitalOutTranslationY
        {
            get { return _digitalOutTranslationY; }
            set
            {
                _digitalOutTranslationY = value;
                OnPropertyChanged("DigitalOutTranslationY");
            }
        }

        public int DigitalOutSizeX
        {
            get { return _digitalOutSizeX; }
            set
            {
                _digitalOutSizeX = value;
                OnPropertyChanged("DigitalOutSizeX");
            }
        }

        public int DigitalOutSizeY
        {
            get { return _digitalOutSizeY; }
            set
            {
                _digitalOutSizeY = value;
                OnPropertyChanged("DigitalOutSizeY");
            }
        }

        public int Sl1TranslationX
        {
            get { return _sl1TranslationX; }
            set
            {
                _sl1TranslationX = value;
                OnPropertyChanged("Sl1TranslationX");
            }
        }

        public int Sl1TranslationY
        {
            get { return _sl1TranslationY; }
            set
            {
                _sl1TranslationY = value;
                OnPropertyChanged("Sl1TranslationY");
            }
        }

        public int Sl1SizeX
        {
            get { return _sl1SizeX; }
            set
            {
                _sl1SizeX = value;
                OnPropertyChanged("Sl1SizeX");
            }
        }

        public int Sl1SizeY
        {
            get { return _sl1SizeY; }
            set
            {
                _sl1SizeY = value;
                OnPropertyChanged("Sl1SizeY");
            }
        }

        /// <summary>
        /// Dereferences deviceObject at once, so a null object throws. The handler is attached
        /// before the values are copied, and derived constructor bodies run only after this one
        /// completes.
        /// </summary>
        protected HardwareDeviceViewModel(DeviceType deviceType, T deviceObject)
        {
            _deviceObject = deviceObject;
            _deviceObject.PropertyChanged += OnDeviceObjectPropertyChanged;
            _deviceType = deviceType;
            
            _imagePath = deviceObject.ImagePath;
            _errors = new ObservableCollection<ErrorMessage>();
            // Every add, remove, replace or clear on the list raises PropertyChanged for Errors,
            // so bindings to the property itself refresh too.
            _errors.CollectionChanged += OnErrorsCollectionChanged;
            
            //// Load IO
            LoadSlots(deviceObject);
        }

        /// <summary>
        /// Used for placeholders: it leaves the device object null and all slot geometry at zero,
        /// and never subscribes to a device.
        /// </summary>
        protected HardwareDeviceViewModel(DeviceType deviceType)
        {
            _deviceType = deviceType;

            // The image is chosen without a device; the second argument is true only for
            // ShadowCartridge, so any other type built this way gets whatever GetImagePath returns
            // for false.
            _imagePath = PlcHelper.GetImagePath(null,
                _deviceType == DeviceType.ShadowCartridge);

            _errors = new ObservableCollection<ErrorMessage>();
            _errors.CollectionChanged += OnErrorsCollectionChanged;
            
        }

        /// <summary>
        /// Goes through the setters so each copied value raises its own notification. ImagePath is
        /// not copied here, because the constructor assigns that field directly.
        /// </summary>
        private void LoadSlots(DeviceObject deviceObject)
        {
            AnaInTranslationX = deviceObject.AnaInTranslationX;
            AnaInTranslationY = deviceObject.AnaInTranslationY;
            AnaInSizeX = deviceObject.AnaInSizeX;
            AnaInSizeY = deviceObject.AnaInSizeY;
            AnaOutTranslationX = deviceObject.AnaOutTranslationX;
            AnaOutTranslationY = deviceObject.AnaOutTranslationY;
            AnaOutSizeX = deviceObject.AnaOutSizeX;
            AnaOutSizeY = deviceObject.AnaOutSizeY;
            DigitalInTranslationX = deviceObject.DigitalInTranslationX;
            DigitalInTranslationY = deviceObject.DigitalInTranslationY;
            DigitalInSizeX = deviceObject.DigitalInSizeX;
            DigitalInSizeY = deviceObject.DigitalInSizeY;
            DigitalOutTranslationX = deviceObject.DigitalOutTranslationX;
            DigitalOutTranslationY = deviceObject.DigitalOutTranslationY;
            DigitalOutSizeX = deviceObject.DigitalOutSizeX;
            DigitalOutSizeY = deviceObject.DigitalOutSizeY;
            Sl1TranslationX = deviceObject.Sl1TranslationX;
            Sl1TranslationY = deviceObject.Sl1TranslationY;
            Sl1SizeX = deviceObject.Sl1SizeX;
            Sl1SizeY = deviceObject.Sl1SizeY;
        }

        /// <summary>
        /// Re-reads only the named value from the sender. Names outside this set, such as those a
        /// derived class handles, pass through every branch untouched. Example: "Sl1SizeY" updates
        /// only Sl1SizeY.
        /// </summary>
        private void OnDeviceObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A sender that is not a DeviceObject is ignored.
            var deviceObject = sender as DeviceObject;

            if (deviceObject != null)
            {
                if (e.PropertyName.Equals("ImagePath"))
                {
                    // Goes through the ImagePath setter, so an unchanged path raises nothing.
                    ImagePath = deviceObject.ImagePath;
                }
                else if (e.PropertyName.Equals("AnaInTranslationX"))
                {
                    AnaInTranslationX = deviceObject.AnaInTranslationX;
                }
                else if (e.PropertyName.Equals("AnaInTranslationY"))
                {
                    AnaInTranslationY = deviceObject.AnaInTranslationY;
                }
                else if (e.PropertyName.Equals("AnaInSizeX"))
                {
                    AnaInSizeX = deviceObject.AnaInSizeX;
                }
                else if (e.PropertyName.Equals("AnaInSizeY"))
                {
                    AnaInSizeY = deviceObject.AnaInSizeY;
                }
                else if (e.PropertyName.Equals("AnaOutTranslationX"))
                {
                    AnaOutTranslationX = deviceObject.AnaOutTranslationX;
                }
                else if (e.PropertyName.Equals("AnaOutTranslationY"))
                {
                    AnaOutTranslationY = deviceObject.AnaOutTranslationY;
                }
                else if (e.PropertyName.Equals("AnaOutSizeX"))
                {
                    AnaOutSizeX = deviceObject.AnaOutSizeX;
                }
                else if (e.PropertyName.Equals("AnaOutSizeY"))
                {
                    AnaOutSizeY = deviceObject.AnaOutSizeY;
                }
                else if (e.PropertyName.Equals("DigitalInTranslationX"))
                {
                    DigitalInTranslationX = deviceObject.DigitalInTranslationX;
                }
                else if (e.PropertyName.Equals("DigitalInTranslationY"))
                {
                    DigitalInTranslationY = deviceObject.DigitalInTranslationY;
                }
                else if (e.PropertyName.Equals("DigitalInSizeX"))
                {
                    DigitalInSizeX = deviceObject.DigitalInSizeX;
                }
                else if (e.PropertyName.Equals("DigitalInSizeY"))
                {
                    DigitalInSizeY = deviceObject.DigitalInSizeY;
                }
                else if (e.PropertyName.Equals("DigitalOutTranslationX"))
                {
                    DigitalOutTranslationX = deviceObject.DigitalOutTranslationX;
                }
                else if (e.PropertyName.Equals("DigitalOutTranslationY"))
                {
                    DigitalOutTranslationY = deviceObject.DigitalOutTranslationY;
                }
                else if (e.PropertyName.Equals("DigitalOutSizeX"))
                {
                    DigitalOutSizeX = deviceObject.DigitalOutSizeX;
                }
                else if (e.PropertyName.Equals("DigitalOutSizeY"))
                {
                    DigitalOutSizeY = deviceObject.DigitalOutSizeY;
                }
                else if (e.PropertyName.Equals("Sl1TranslationX"))
                {
                    Sl1TranslationX = deviceObject.Sl1TranslationX;
                }
                else if (e.PropertyName.Equals("Sl1TranslationY"))
                {
                    Sl1TranslationY = deviceObject.Sl1TranslationY;
                }
                else if (e.PropertyName.Equals("Sl1SizeX"))
                {
                    Sl1SizeX = deviceObject.Sl1SizeX;
                }
                else if (e.PropertyName.Equals("Sl1SizeY"))
                {
                    Sl1SizeY = deviceObject.Sl1SizeY;
                }
            }
        }

        private void OnErrorsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Raised for the Errors property as a whole, since the collection instance itself
            // never changes.
            OnPropertyChanged("Errors");
        }

        /// <summary>
        /// Not virtual, so a derived class that hides it with new must call this version itself, as
        /// the CPU view model does.
        /// </summary>
        public void UnsubscribeEvent()
        {
            // Clearing before detaching lets the reset notification from Clear still raise
            // PropertyChanged for Errors, so bindings show the empty list.
            _errors.Clear();
            _errors.CollectionChanged -= OnErrorsCollectionChanged;
            // Null only for placeholder instances, which never subscribed to a device.
            if (_deviceObject != null)
            {
                _deviceObject.PropertyChanged -= OnDeviceObjectPropertyChanged;
            }
        }
    }
}

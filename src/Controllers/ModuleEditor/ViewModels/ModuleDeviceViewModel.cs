/*
 * Wraps a module extension object as a node of the module configuration tree. It exposes the
 * extension's Index, IsOptionnal and IsExpander as properties that raise change notifications. The
 * extension-based constructor copies the three values once and subscribes to the extension's
 * PropertyChanged, so later edits arrive through OnExtensionObjectPropertyChanged and pass through
 * the setters, which notify only on a real change. The index-only constructor builds a shadow
 * module with no extension object. UnsubscribeEvent detaches from the extension.
 */
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    public class ModuleDeviceViewModel : HardwareDeviceViewModel<DeviceObject>
    {
        /// <summary>
        /// Null for shadow modules, which is why UnsubscribeEvent checks it before detaching.
        /// </summary>
        private readonly ModuleExtensionObject _extensionObject;
        private int _index;
        private bool _isOptionnal;
        private bool _isExpander;
        private bool _moduleNotEvaluated;

        public int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                    // Position is computed from the index, so it is announced along with it.
                    OnPropertyChanged("Position");
                }
            }
        }

        public bool IsOptionnal
        {
            get { return _isOptionnal; }
            set
            {
                if (_isOptionnal != value)
                {
                    _isOptionnal = value;
                    OnPropertyChanged("IsOptionnal");
                }
            }
        }

        public bool IsExpander
        {
            get { return _isExpander; }
            set
            {
                if (_isExpander != value)
                {
                    _isExpander = value;
                    OnPropertyChanged("IsExpander");
                }
            }
        }

        public int Position
        {
            // One-based display position: index 0 shows as 1, index 3 as 4.
            get { return _index + 1; }
        }

        public bool ModuleNotEvaluated
        {
            get { return _moduleNotEvaluated; }
            set
            {
                if (_moduleNotEvaluated != value)
                {
                    _moduleNotEvaluated = value;
                    // Raises "Errors" rather than its own name, so listeners such as
                    // PlcViewModel.OnErrorsChanged treat this flag as part of the error state.
                    OnPropertyChanged("Errors");
                }
            }
        }

        /// <summary>
        ///     Constructor used fot creating module configuration tree
        /// </summary>
        /// <param name="extensionObject"></param>
        public ModuleDeviceViewModel(ModuleExtensionObject extensionObject) : base(DeviceType.Module, extensionObject)
        {
            _extensionObject = extensionObject;
            _extensionObject.PropertyChanged += OnExtensionObjectPropertyChanged;

            // Set properties
            _index = extensionObject.Index;
            // Fields are assigned directly so no notifications fire during construction.
            _isOptionnal = extensionObject.IsOptionnal;
            _isExpander = extensionObject.IsExpander;
        }

        /// <summary>
        ///     Constructor for creating shadow module, if module is used as expander, it should be placed after module
        ///     configuration in PLC configuration tree
        /// </summary>
        /// <param name="index"></param>
        public ModuleDeviceViewModel(int index)
            : base(DeviceType.ShadowModule)
        {
            // No extension is attached, so IsOptionnal and IsExpander stay false and nothing is
            // subscribed.
            _index = index;
        }

        private void OnExtensionObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var moduleExtension = sender as ModuleExtensionObject;
            if (moduleExtension != null)
            {
                // Going through the setters means notifications are raised only when the value
                // differs; any other property name falls through and is ignored.
                if (e.PropertyName.Equals("Index"))
                {
                    Index = moduleExtension.Index;
                }
                else if (e.PropertyName.Equals("IsOptionnal"))
                {
                    IsOptionnal = moduleExtension.IsOptionnal;
                }
                else if (e.PropertyName.Equals("IsExpander"))
                {
                    IsExpander = moduleExtension.IsExpander;
                }
            }
        }

        /// <summary>
        /// Declared with new, so it hides the base method: a call through a
        /// HardwareDeviceViewModel-typed reference runs only the base version and leaves the
        /// extension subscription in place.
        /// </summary>
        public new void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            if (_extensionObject != null)
            {
                _extensionObject.PropertyChanged -= OnExtensionObjectPropertyChanged;
            }
        }
    }
}

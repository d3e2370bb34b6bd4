/*
 * View model for a PLC I/O address built from an I/O type, a module number and a channel, shown as
 * text such as %I0.2 with an optional 0x prefix. It subscribes to changes in the current project's
 * CPU and extension list, and to the PLC object found at its address, and re-runs Check when any
 * of them changes. Setting IO, Module or Channel rebinds it to the PLC object of the new address.
 * Valid reports unknown or multiply used addresses, LoadFromModel and SaveToModel convert to and
 * from an IoValue entity, and Dispose drops the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    public class IOVariableViewModel : DisplayDataObjectViewModel, IComparable
    {
        protected ComboBoxProperty                      _io;
        protected IntProperty                           _module;
        protected IntProperty                           _channel;
        protected BoolProperty                          _hexFlag;
        /// <summary>
        /// The PLC object at the current address, kept so its handler can be detached when the
        /// address changes or on Dispose. It is null until a setter rebinds it, or when no object
        /// exists at the address.
        /// </summary>
        private BasePlcObject                           _basePlcObject;

        public IOVariableViewModel()
        {
            _io                         = new ComboBoxProperty("IOType", IOType.InputDiscrete) { IgnorePropertyChanged = true };
            AddAbstractProperty(_io);

            _module                     = new IntProperty("Module") {   IgnorePropertyChanged = true };

            _module.Min                 = 0;
            // Module and Channel accept any non-negative Int32.
            _module.Max                 = Int32.MaxValue;

            AddAbstractProperty(_module);

            _channel                    = new IntProperty("Channel") {  IgnorePropertyChanged = true };

            _channel.Min                = 0;
            _channel.Max                = Int32.MaxValue;

            AddAbstractProperty(_channel);

            _hexFlag                    = new BoolProperty("HexFlag", false) { IgnorePropertyChanged = true };

            AddAbstractProperty(_hexFlag);

            // Handlers on these shared project objects keep this view model reachable from the
            // hardware configuration until Dispose removes them.
            SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu.PropertyChanged += Cpu_PropertyChanged;
            SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Extensions.CollectionChanged += Extensions_CollectionChanged;
        }

        /// <summary>
        /// The copy gets its own property instances and its own project subscriptions. It does not
        /// bind a PLC object, because the properties are filled without going through the IO,
        /// Module and Channel setters.
        /// </summary>
        public IOVariableViewModel(IOVariableViewModel obj)
        {
            _io                         = new ComboBoxProperty(obj._io) { IgnorePropertyChanged = true };
            AddAbstractProperty(_io);

            _module                     = new IntProperty(obj._module) { IgnorePropertyChanged = true };

            AddAbstractProperty(_module);

            _channel                    = new IntProperty(obj._channel) { IgnorePropertyChanged = true };
            AddAbstractProperty(_channel);

            _hexFlag                    = new BoolProperty(obj._hexFlag) { IgnorePropertyChanged = true };

            AddAbstractProperty(_hexFlag);

            SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu.PropertyChanged += Cpu_PropertyChanged;
            SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Extensions.CollectionChanged += Extensions_CollectionChanged;
        }

        public virtual void SetAvailableIOType(List<IOType> ioTypes)
        {
            if (null == ioTypes)
            {
                return;
            }

            // One entry per listed type, labelled "IOType_" plus the enum name. The current value
            // is left as it is, and a null list changes nothing.
            ObservableCollection<System.Tuple<object, Object>> newAvailables = new ObservableCollection<System.Tuple<object, Object>>();
            
            foreach (var ioType in ioTypes)
            {
                newAvailables.Add(new System.Tuple<Object, Object>("IOType_" + ioType.ToString(), ioType));
            }

            _io.AvailableItems   = newAvailables;
        }

        private void UpdateBasePlcObject()
        {
            // Detaching comes first so the previous address's object stops triggering Check.
            if(null != _basePlcObject)
            {
                _basePlcObject.PropertyChanged -= HandleBasePlcObjectPropertyChanged;
            }

            // For example, IO OutputAnalog, Module 1 and Channel 3 give "%QW1.3". The address is
            // upper-cased before the lookup.
            string addr = String.Format(CultureInfo.InvariantCulture, "{0}{1}.{2}", DisplayedIOType, Module, Channel);
            _basePlcObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(addr.ToUpperInvariant(), false, true);

            if (null != _basePlcObject)
            {
                _basePlcObject.PropertyChanged += HandleBasePlcObjectPropertyChanged;
            }
        }

        private void Cpu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Check();
        }

        private void Extensions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Check();
        }

        private void HandleBasePlcObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the object's usages re-run Check, since Valid reports addresses used
            // more than once.
            if ("Usages" == e.PropertyName)
            {
                Check();
            }
        }

        // ----------
        // PROPERTIES
        // ----------

        public IOType                       IO
        {
            get
            {
                return (IOType)_io.Value;
            }

            set
            {
                // Each of the three setters rebinds, so setting them one after another looks up
                // intermediate addresses on the way. The final binding matches the final values.
                _io.Value = value;
                UpdateBasePlcObject();
            }
        }

        public Int32                        Module
        {
            get
            {
                return _module.Value;
            }

            set
            {
                _module.Value = value;
                UpdateBasePlcObject();
            }
        }

        public Int32                        Channel
        {
            get
            {
                return _channel.Value;
            }

            set
            {
                _channel.Value = value;
                UpdateBasePlcObject();
            }
        }

        public Boolean                      HexFlag
        {
            get
            {
                return _hexFlag.Value;
            }

            set
            {
                _hexFlag.Value              = value;
            }
        }

        protected String DisplayedIOType
        {
            get
            {
                // Maps the I/O type to its address prefix. Types not listed give an empty prefix,
                // so the address shrinks to something like "0.2".
                switch (IO)
                {
                    case IOType.InputDiscrete:
                        return "%I";

                    case IOType.InputAnalog:
                        return "%IW";

                    case IOType.InputStatus:
                        return "%IWS";

                    case IOType.OutputDiscrete:
                        return "%Q";

                    case IOType.OutputAnalog:
                        return "%QW";

                    case IOType.OutputStatus:
                        return "%QWS";

                    default:
                        return "";
                }
            }
        }

        // -------
        // METHODS
        // -------

        public override void Dispose()
        {
            SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu.PropertyChanged -= Cpu_PropertyChanged;
            SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Extensions.CollectionChanged -= Extensions_CollectionChanged;

            // Dispose must detach this handler as well, or the PLC object keeps calling back into
            // this view model.
            if (null != _basePlcObject)
            {
                _basePlcObject.PropertyChanged -= HandleBasePlcObjectPropertyChanged;
            }

            base.Dispose();
        }

        public override Boolean Equals(object obj)
        {
            IOVariableViewModel io            = obj as IOVariableViewModel;

            // Equality covers all four values, HexFlag included, so a hex-shown %I0.2 does not
            // equal a plain one.
            return ((io != null) && 
                    (IO         == io.IO) &&
                    (Module     == io.Module) &&
                    (Channel    == io.Channel) &&
                    (HexFlag    == io.HexFlag));
        }

        public override void Valid()
        {

            // The two checks are independent, so one address can raise both errors: one for being
            // unknown to the PLC object list, one for being a discrete I/O already used elsewhere.
            string addr = string.Format("{0}{1}.{2}", DisplayedIOType, Module, Channel);

            bool found;
            if (!SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(addr, out found))
            {
                AddError(string.Format(Resources.LocalizationResources.DisplayInvalidValue, addr));
            }

            if (ValidationService.IsAllowedInProgram(addr, null) == AddressErrorType.DiscretIoMultipleUsage)
            {
                BasePlcObject plcObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(addr, false, true);

                if (null != plcObject)
                {
                    // The message names the first usage that is not the user-logic usage, or the
                    // default value when every usage is the user-logic one.
                    AddError(String.Format(CultureInfo.CurrentCulture, Resources.LocalizationResources.LadderInvalidDescriptor_IoAlreadyUsed, addr, plcObject.Usages.FirstOrDefault(u => !u.Equals(CommonResources.LocalizationResources.UserLogicUsage))));
                }
            }
        }

        public override String DisplayedText
        {
            get
            {
                // For example, HexFlag true, IO InputAnalog, Module 2 and Channel 5 give
                // "0x%IW2.5".
                return (HexFlag ? "0x" : "") + DisplayedIOType + Module + "." + Channel;
            }
        }

        public override ContentType TypeContent
        {
            get
            {
                // The base reports IOAnalog, and the bit subclass overrides it with IOBit.
                return ContentType.IOAnalog;
            }
        }

        public override void CopyValue(DisplayDataObjectViewModel value)
        {
            IOVariableViewModel ioValue = value as IOVariableViewModel;
            if (ioValue != null)
            {
                // The setters run in this order and each rebinds the PLC object. The
                // displayed-text notification is raised once, after all four values are copied. A
                // value of any other type is ignored.
                IO                      = ioValue.IO;
                Module                  = ioValue.Module;
                Channel                 = ioValue.Channel;
                HexFlag                 = ioValue.HexFlag;

                OnDisplayedTextChanged();
            }
        }

        public override DisplayDataObjectViewModel GetCopy()
        {
            return new IOVariableViewModel(this);
        }

        public override void LoadFromModel(KP_DataObject kpDataObject)
        {
            IoValue ioValue = kpDataObject as IoValue;

            // An entity that is not an IoValue, including null, is ignored. Unlike CopyValue, this
            // raises no displayed-text notification.
            if (ioValue == null)
            {
                return;
            }

            IO                          = ioValue.TypeIO;
            Module                      = ioValue.Module;
            Channel                     = ioValue.Channel;
            HexFlag                     = ioValue.HexFlag;
        }

        public override IDataObject  SaveToModel()
        {
            // A new entity is built from the current four values on each call.
            return new IoValue() { TypeIO = IO, Module = Module, Channel = Channel, HexFlag = HexFlag };
        }

        /// <summary>
        /// Reports equality only: 0 when IO, Module, Channel and HexFlag all match, and -1
        /// otherwise, including for null or other types. It tells matches from non-matches but does
        /// not rank values.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj is IOVariableViewModel)
            {
                IOVariableViewModel io1  = obj as IOVariableViewModel;

                if ((IO         != io1.IO) || 
                    (Module     != io1.Module) ||
                    (Channel    != io1.Channel) ||
                    (HexFlag    != io1.HexFlag))
                {
                    return (-1);
                }

                return 0;
            }

            return (-1);
        }
    }
}

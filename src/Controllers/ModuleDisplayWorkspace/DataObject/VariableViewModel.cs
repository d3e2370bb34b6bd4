/*
 * Holds the editable view models behind display data objects: PLC memory operands, a bit-only
 * variant, a temporary string variable and date/time fields. Each one registers its editable
 * values with AddAbstractProperty, builds its DisplayedText from them, turns them into a model
 * object with SaveToModel and back with LoadFromModel, and clones itself through a copy
 * constructor (GetCopy) or CopyValue. The memory view models keep the address maximum in step with
 * the chosen memory type, and they check the operand against the project's PLC object table. All
 * DateSystemViewModel instances share a static date and time format that SetDateTimeFormat pushes
 * to each of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    public class MemoryVariableViewModel : DisplayDataObjectViewModel
    {
        /// <summary>
        /// Captured when the object is created and used for every address-limit lookup, so the
        /// limits come from the CPU configured at that moment.
        /// </summary>
        private DeviceObject _cpu = SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu;

        BasePlcObject _memoryVariable;
        protected ComboBoxProperty _memory;
        protected IntProperty _address;
        protected BoolProperty _hexFlag;
        protected Boolean _isBit;
        protected UInt16 _bitIndex;

        /// <summary>
        /// Defaults to memory words with hex display off. The address limit starts at
        /// MemoryWordsMax - 1, matching that default type.
        /// </summary>
        public MemoryVariableViewModel()
        {
            _isBit = false;
            _bitIndex = 0;
            _memory = new ComboBoxProperty("MemoryType", MemoryType.MEMORY_WORDS) { IgnorePropertyChanged = true };
            AddAbstractProperty(this._memory);
            _address = new IntProperty("Address") { IgnorePropertyChanged = true };
            _address.Min = 0;
            _address.Max = _cpu.TechnicalConfiguration.MemoryWordsMax - 1;
            AddAbstractProperty(this._address);
            _hexFlag = new BoolProperty("HexFlag", false) { IgnorePropertyChanged = true };
            AddAbstractProperty(this._hexFlag);

            // The properties must exist before this call, because the name is built from _memory
            // and _address, for example "%MW" + "0". The object is looked up once here; changing
            // Memory or Address later keeps the same subscription.
            _memoryVariable = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(this.DisplayedMemoryType.ToUpperInvariant() + this.Address.ToString(), false, true);
            _memoryVariable.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_memoryVariable_PropertyChanged);
        }

        /// <summary>
        /// Re-runs Check when the watched PLC object changes its use, force count or allocation,
        /// since any of these can change whether the operand is valid.
        /// </summary>
        void _memoryVariable_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Used") || e.PropertyName.Equals("ForcedCount") || e.PropertyName.Equals("Allocation"))
            {
                this.Check();
            }

        }



        /// <summary>
        /// Builds new properties from the source's properties and then subscribes to the PLC object
        /// named by the copied type and address. IsBit and BitIndex are copied last because they
        /// are plain fields, not registered properties.
        /// </summary>
        public MemoryVariableViewModel(MemoryVariableViewModel obj)
        {

            _memory = new ComboBoxProperty(obj._memory) { IgnorePropertyChanged = true };
            AddAbstractProperty(this._memory);
            _address = new IntProperty(obj._address) { IgnorePropertyChanged = true };
            AddAbstractProperty(this._address);
            _hexFlag = new BoolProperty(obj._hexFlag) { IgnorePropertyChanged = true };
            AddAbstractProperty(this._hexFlag);

            _memoryVariable = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(this.DisplayedMemoryType.ToUpperInvariant() + this.Address.ToString(), false, true);
            _memoryVariable.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_memoryVariable_PropertyChanged);
            

            this._isBit = obj.IsBit;
            this._bitIndex = obj.BitIndex;
        }

        public MemoryType Memory
        {
            // The getter also resets _address.Max for the current type, so reading Memory keeps
            // the limit in step even after _memory.Value was set directly. A type not listed here
            // leaves Max unchanged.
            get
            {
                switch ((MemoryType)_memory.Value)
                {
                    case MemoryType.MEMORY_CONSTANT_WORDS:
                        _address.Max = _cpu.TechnicalConfiguration.MemoryConstantWordsMax - 1;
                        break;
                    case MemoryType.MEMORY_BITS:
                        _address.Max = _cpu.TechnicalConfiguration.InternalBitsMax - 1;
                        break;
                    case MemoryType.MEMORY_WORDS:
                        _address.Max = _cpu.TechnicalConfiguration.MemoryWordsMax - 1;
                        break;
                    case MemoryType.SYS_BITS:
                        _address.Max = _cpu.TechnicalConfiguration.PlcNumberSysBits - 1;
                        break;
                    case MemoryType.SYS_WORDS:
                        _address.Max = _cpu.TechnicalConfiguration.PlcNumberSysWords - 1;
                        break;
                    case MemoryType.MEMORY_DOUBLE_WORDS:
                        // A double word leaves one more word of room than MEMORY_WORDS, so the
                        // last allowed address is MemoryWordsMax - 2.
                        _address.Max = _cpu.TechnicalConfiguration.MemoryWordsMax - 2;
                        break;
                }
                return (MemoryType)_memory.Value;
            }
            set
            {
                _memory.Value = value;

                switch ((MemoryType)_memory.Value)
                {
                    case MemoryType.MEMORY_CONSTANT_WORDS:
                        _address.Max = _cpu.TechnicalConfiguration.MemoryConstantWordsMax - 1;
                        break;
                    case MemoryType.MEMORY_BITS:
                        _address.Max = _cpu.TechnicalConfiguration.InternalBitsMax - 1;
                        break;
                    case MemoryType.MEMORY_WORDS:
                        _address.Max = _cpu.TechnicalConfiguration.MemoryWordsMax - 1;
                        break;
                    case MemoryType.SYS_BITS:
                        _address.Max = _cpu.TechnicalConfiguration.PlcNumberSysBits - 1;
                        break;
                    case MemoryType.SYS_WORDS:
                        _address.Max = _cpu.TechnicalConfiguration.PlcNumberSysWords - 1;
                        break;
                    case MemoryType.MEMORY_DOUBLE_WORDS:
                        _address.Max = _cpu.TechnicalConfiguration.MemoryWordsMax - 2;
                        break;
                }
            }
        }

        public Int32 Address
        {
            get
            {
                // Guards the case where the name is built before _address has been created.
                if (_address == null)
                {
                    return 0;
                }

                return this._address.Value;
            }
            set
            {
                this._address.Value = value;
            }
        }

        public bool HexFlag
        {
            get
            {
                return this._hexFlag.Value;
            }
            set
            {
                this._hexFlag.Value = value;
            }
        }

        /// <summary>
        /// Maps the memory type to its operand prefix. A type not in the switch gives an empty
        /// prefix, so names built from it contain only the address.
        /// </summary>
        protected string DisplayedMemoryType
        {
            get
            {
                switch (this.Memory)
                {
                    case MemoryType.MEMORY_CONSTANT_WORDS:  return "%KW";
                    case MemoryType.MEMORY_BITS:            return "%M";
                    case MemoryType.MEMORY_WORDS:           return "%MW";
                    case MemoryType.SYS_BITS:               return "%S";
                    case MemoryType.SYS_WORDS:              return "%SW";
                    case MemoryType.MEMORY_DOUBLE_WORDS:    return "%MD";
                    default:                                return "";
                }
            }
        }

        public override string DisplayedText
        {
            get
            {
                // Bit mode always uses the word prefix and ignores both Memory and HexFlag. For
                // example, Address 10 with BitIndex 3 gives "%MW10:X3".
                if (this.IsBit)
                {
                    return "%MW" + this.Address.ToString() + ":X" + this.BitIndex.ToString();
                }
                // For example, HexFlag true, memory words and Address 5 give "0x%MW5"; with
                // HexFlag false the result is "%MW5".
                return (this.HexFlag ? "0x" : "") + this.DisplayedMemoryType + this.Address.ToString();
            }
        }

        public override ContentType TypeContent
        {
            get { return ContentType.MEMORY; }
        }

        public override void CopyValue(DisplayDataObjectViewModel value)
        {
            MemoryVariableViewModel copiedValue = value as MemoryVariableViewModel;
            
            if (copiedValue != null)
            {
                // The type goes first, so the address is held to the copied type's maximum.
                this.Memory  = copiedValue.Memory;
                this.Address = copiedValue.Address;
                this.HexFlag = copiedValue.HexFlag;
                this.IsBit   = copiedValue.IsBit;
                this.BitIndex= copiedValue.BitIndex;

                // The IsBit and BitIndex setters raise no change notification, so this call is
                // what tells listeners the text has changed.
                this.OnDisplayedTextChanged();
            }
        }

        public Boolean IsBit
        {
            get { return _isBit; }
            set { _isBit = value; }
        }

        public UInt16 BitIndex
        {
            get { return _bitIndex; }
            set { _bitIndex = value; }
        }

        /// <summary>
        /// Update the memory type enable depending of configuration
        /// </summary>   
        public virtual void SetAvailableMemoryType(List<MemoryType> memoryTypes)
        {
            // A null list leaves the current choices unchanged. An empty list leaves no choices at
            // all.
            if (memoryTypes == null)
            {
                return;
            }

            ObservableCollection<Tuple<Object, Object>> memTypes = new ObservableCollection<Tuple<object, object>>();

            foreach (var memType in memoryTypes)
            {
                // Each key is "MemoryType_" followed by the enum name, for example
                // "MemoryType_MEMORY_WORDS", and the value is the enum itself.
                memTypes.Add(new Tuple<Object, Object>("MemoryType_" + memType, memType));
            }
            this._memory.AvailableItems = memTypes;
        }

        public override IDataObject SaveToModel()
        {
            return new MemoryValue()
            {
                TypeMemory = this.Memory,
                Address = this.Address,
                HexFlag = this.HexFlag,
                IsBit = this.IsBit,
                BitIndex = this.BitIndex
            };
        }

        /// <summary>
        /// Inputs that are not a MemoryValue are ignored. The type is set before the address, so
        /// the address is checked against the loaded type's maximum.
        /// </summary>
        public override void LoadFromModel(KP_DataObject kpDataObject)
        {
            if (kpDataObject is MemoryValue)
            {
                MemoryValue mem = kpDataObject as MemoryValue;
                this.Memory = mem.TypeMemory;
                this.Address = mem.Address;
                this.HexFlag = mem.HexFlag;
                this.IsBit = mem.IsBit;
                this.BitIndex = mem.BitIndex;
            }
        }

        public override DisplayDataObjectViewModel GetCopy()
        {
            return new MemoryVariableViewModel(this);
        }

        /// <summary>
        /// Builds the operand name, for example "%M12", without the bit suffix. A name the PLC
        /// object table does not know is an error, and so is a known but unallocated one; the
        /// unallocated case returns early with no warning. Otherwise it only warns when bits, words
        /// or double words use automatic allocation. Other memory types get no warning.
        /// </summary>
        public override void Valid()
        {
            string memoryname = string.Format("{0}{1}", DisplayedMemoryType, Address);

            Boolean memoryAllocated;
            if (!SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(memoryname, out memoryAllocated))
            {
                AddError(String.Format(LocalizationResources.DisplayInvalidValue, memoryname));
            }
            else
            {
                if (memoryAllocated == false)
                {
                    AddError(String.Format(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.LadderOperatorNonAllocatedDescriptor, memoryname));
                    return;
                }

                string warningMessage = LocalizationResources.ValidatorMemoryAutomaticAllocationMessage;

                switch (this.Memory)
                {
                    case MemoryType.MEMORY_BITS:
                        if (SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MemoryBitsMemoryAllocation.Allocation == AllocationModeEnum.DEVICE_OBJECT_ALLOCATION_MODE_AUTOMATIC)
                        {
                            AddWarning(warningMessage);
                        }
                        break;

                    case MemoryType.MEMORY_WORDS:
                    case MemoryType.MEMORY_DOUBLE_WORDS:
                        if (SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MemoryWordsMemoryAllocation.Allocation == AllocationModeEnum.DEVICE_OBJECT_ALLOCATION_MODE_AUTOMATIC)
                        {
                            AddWarning(warningMessage);
                        }
                        break;
                }
            }
        }

        public override void Dispose()
        {
            // A new delegate for the same method and target is equal to the one added in the
            // constructor, so this removes that subscription.
            _memoryVariable.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_memoryVariable_PropertyChanged);
            base.Dispose();
        }
    }

    /// <summary>
    /// Limits the memory view model to the internal and system bit types.
    /// </summary>
    public class MemoryBitVariableViewModel : MemoryVariableViewModel, IBitVariableViewModel
    {
        /// <summary>
        /// The base constructor has already filled the full type list and chosen memory words, so
        /// the list is cleared and replaced with the two bit types before the selection is moved to
        /// memory bits.
        /// </summary>
        public MemoryBitVariableViewModel()
        {
            this._memory.AvailableItems.Clear();
            this._memory.AddAvailableItem("%M", MemoryType.MEMORY_BITS);
            this._memory.AddAvailableItem("%S", MemoryType.SYS_BITS);

            this._memory.Value = MemoryType.MEMORY_BITS;

            // Bit operands have no hex display, so the flag is hidden and forced off.
            _hexFlag.IsVisible = false;
            _hexFlag.Value = false;
        }
        /// <summary>
        /// Runs the base default constructor first and then takes the source's values. Memory is
        /// set before Address, so the address is held to the maximum of the copied type.
        /// </summary>
        public MemoryBitVariableViewModel(MemoryVariableViewModel obj)
        {
            this._memory.AvailableItems.Clear();
            this._memory.AddAvailableItem("%M", MemoryType.MEMORY_BITS);
            this._memory.AddAvailableItem("%S", MemoryType.SYS_BITS);

            this.Memory = obj.Memory;
            this.Address = obj.Address;
            _hexFlag.IsVisible = false;
            _hexFlag.Value = false;

            this._isBit = obj.IsBit;
            this._bitIndex = obj.BitIndex;
        }

        public override ContentType TypeContent
        {
            get { return ContentType.NAMED_BIT_VAR; }
        }

        /// <summary>
        /// Update the memory type enable depending of configuration
        /// </summary> 
        public override void SetAvailableMemoryType(List<MemoryType> memoryTypes)
        {
            if (memoryTypes == null)
            {
                return;
            }

            ObservableCollection<Tuple<Object, Object>> memTypes = new ObservableCollection<Tuple<object, object>>();

            // Keeps only MEMORY_BITS and SYS_BITS from the supplied list, in the order they appear
            // there.
            var enableMemTypes = memoryTypes.Where(memType => memType == MemoryType.MEMORY_BITS || memType == MemoryType.SYS_BITS);
            
            foreach (var memType in enableMemTypes)
            {
                memTypes.Add(new Tuple<Object, Object>("MemoryType_" + memType, memType));
                // Selects each kept type in turn, so the last one stays selected. For example,
                // [MEMORY_WORDS, SYS_BITS, MEMORY_BITS] leaves SYS_BITS and MEMORY_BITS as
                // choices, with MEMORY_BITS selected. If none are kept, the selection stays as it
                // was and the list ends up empty.
                this._memory.Value = memType;
            }
            this._memory.AvailableItems = memTypes;
        }
    }

    public class TemporaryStrVariableViewModel : DisplayDataObjectViewModel
    {
        TextProperty _variableName;

        /// <summary>
        /// Chains to the named constructor with an empty name.
        /// </summary>
        public TemporaryStrVariableViewModel()
            : this("")
        {
        }

        public TemporaryStrVariableViewModel(String varName)
        {
            this._variableName = new TextProperty("TempVariableName", varName, 3 + 4);
            AddAbstractProperty(this._variableName);
        }
        public TemporaryStrVariableViewModel(TemporaryStrVariableViewModel obj)
        {
            this._variableName = new TextProperty(obj._variableName);
            AddAbstractProperty(this._variableName);
        }

        public string Name
        {
            get
            {
                return this._variableName.Value;
            }
            set
            {
                this._variableName.Value = value;
            }
        }

        public override string DisplayedText
        {
            // For example, the name "ab" gives "Temp_str_ab".
            get { return "Temp_str_" + this.Name; }
        }

        public override IDataObject SaveToModel()
        {
            return new TemporaryStrVariable() { Name = this.Name };
        }

        /// <summary>
        /// Inputs that are not a TemporaryStrVariable leave the name unchanged.
        /// </summary>
        public override void LoadFromModel(KP_DataObject kpDataObject)
        {
            TemporaryStrVariable variable = kpDataObject as TemporaryStrVariable;
            
            if (variable == null)
            {
                return;
            }
            this.Name = variable.Name;
        }

        public override void CopyValue(DisplayDataObjectViewModel value)
        {
            TemporaryStrVariableViewModel tempVarData = value as TemporaryStrVariableViewModel;
            if (tempVarData != null)
            {
                this.Name = tempVarData.Name;

                this.OnDisplayedTextChanged();
            }
        }

        public override DisplayDataObjectViewModel GetCopy()
        {
            return new TemporaryStrVariableViewModel(this);
        }

        public override ContentType TypeContent
        {
            get { return ContentType.TEMP_STR; }
        }

    }

    /// <summary>
    /// Base for the date/time display objects. It holds the date and time formats as hidden
    /// combo-box properties and shows the date and the time on two lines.
    /// </summary>
    public abstract class DateBaseViewModel : DisplayDataObjectViewModel
    {
        ComboBoxProperty _dateFormat;
        ComboBoxProperty _timeFormat;

        /// <summary>
        /// Defaults to YYYYMMDD and DDD_HMS. Both properties are hidden, so the formats are set
        /// from code, not edited by the user.
        /// </summary>
        public DateBaseViewModel()
        {
            _dateFormat = new ComboBoxProperty("DateFormat", DateFormat.YYYYMMDD);
            this._dateFormat.IsVisible = false;
            AddAbstractProperty(this._dateFormat);
            _timeFormat = new ComboBoxProperty("TimeFormat", TimeFormat.DDD_HMS);
            this._timeFormat.IsVisible = false;
            AddAbstractProperty(this._timeFormat);
        }

        public DateBaseViewModel(DateBaseViewModel obj)
        {
            _dateFormat = new ComboBoxProperty(obj._dateFormat);
            _timeFormat = new ComboBoxProperty(obj._timeFormat);
            AddAbstractProperty(this._dateFormat);
            AddAbstractProperty(this._timeFormat);

        }

        public DateFormat DateFormat
        {
            get { return (DateFormat)(_dateFormat.Value); }
            set { this._dateFormat.Value = value; }
        }
        public TimeFormat TimeFormat
        {
            get { return (TimeFormat)(_timeFormat.Value); }
            set { this._timeFormat.Value = value; }
        }

        /// <summary>
        /// Returns the text that GetStringValue gives for the current format. It is virtual so that
        /// subclasses can supply their own text.
        /// </summary>
        public virtual String GetDate()
        {
            return this.DateFormat.GetStringValue();
        }

        public virtual String GetTime()
        {
            return this.TimeFormat.GetStringValue();
        }

        public override string DisplayedText
        {
            get
            {
                // The date and the time are joined by a line break, so they show on two lines.
                return this.GetDate() + "\n" + this.GetTime();
            }
        }
    }

    public class DateSystemViewModel : DateBaseViewModel
    {
        /// <summary>
        /// Matches the signature of OnDateTimeChanged.
        /// </summary>
        private delegate void DateTimeChangedHandler(DateFormat dateFormat, TimeFormat timeFormat);

        /// <summary>
        /// Every instance made by either constructor is added here so SetDateTimeFormat can reach
        /// it. Entries leave the list only through Flush.
        /// </summary>
        private static List<DateSystemViewModel> _listOfAllDSVInstances = new List<DateSystemViewModel>();
        /// <summary>
        /// The format given to new instances. Until SetDateTimeFormat is first called, it holds the
        /// enum's default value.
        /// </summary>
        private static DateFormat _generalDateFormat;
        private static TimeFormat _generalTimeFormat;

        BoolProperty _displayDate;
        BoolProperty _displayTime;

        /// <summary>
        /// Both parts are shown by default. Each new instance takes the general formats, so it
        /// matches those already on screen.
        /// </summary>
        public DateSystemViewModel()
        {
            this._displayDate = new BoolProperty("ShowDate", true);
            AddAbstractProperty(this._displayDate);
            this._displayTime = new BoolProperty("ShowTime", true);
            AddAbstractProperty(this._displayTime);

            _listOfAllDSVInstances.Add(this);

            this.DateFormat = _generalDateFormat;
            this.TimeFormat = _generalTimeFormat;
        }

        public bool ShowDate
        {
            get { return this._displayDate.Value; }
            set { this._displayDate.Value = value; }
        }

        public bool ShowTime
        {
            get { return this._displayTime.Value; }
            set { this._displayTime.Value = value; }
        }

        /// <summary>
        /// The formats come from the source through the base copy constructor, not from the general
        /// formats, so a copy keeps the formats of its source.
        /// </summary>
        public DateSystemViewModel(DateSystemViewModel obj) :
            base(obj)
        {
            this._displayDate = new BoolProperty(obj._displayDate);
            AddAbstractProperty(this._displayDate);
            this._displayTime = new BoolProperty(obj._displayTime);
            AddAbstractProperty(this._displayTime);

            _listOfAllDSVInstances.Add(this);
        }

        public override string DisplayedText
        {
            get
            {
                // With both parts shown, the result is "date - time". With one part shown, only
                // that part appears. With neither shown, the result is an empty string.
                return (this.ShowDate ? this.GetDate() : "") +
                        ((this.ShowDate && this.ShowTime) ? " - " : "") +
                        (this.ShowTime ? this.GetTime() : "");
            }
        }

        public override ContentType TypeContent
        {
            get { return ContentType.DATE_SYSTEM; }
        }

        private static event DateTimeChangedHandler DateTimeChangedEvent;

        private void OnDateTimeChanged(DateFormat dateFormat, TimeFormat timeFormat)
        {
            this.DateFormat = dateFormat;
            this.TimeFormat = timeFormat;
        }
        
        /// <summary>
        /// Stores the new formats for instances made later and writes them into every instance
        /// still in the list, so all date displays change together.
        /// </summary>
        public static void SetDateTimeFormat(DateFormat dateFormat, TimeFormat timeFormat)
        {
            _generalDateFormat = dateFormat;
            _generalTimeFormat = timeFormat;


            foreach (var dateSys in _listOfAllDSVInstances)
            {
                dateSys.DateFormat = dateFormat;
                dateSys.TimeFormat = timeFormat;                
            }
        }

        public override DisplayDataObjectViewModel GetCopy()
        {
            return new DateSystemViewModel(this);
        }

        public override void Dispose()
        {
            DateSystemViewModel.DateTimeChangedEvent -= OnDateTimeChanged;
            base.Dispose();
        }

        public override IDataObject SaveToModel()
        {
            // A hidden part is saved as NONE, so the model records that it is not shown and does
            // not keep its format.
            return new DateSystem()
            {
                DateFormat = this.ShowDate ? this.DateFormat : DateFormat.NONE,
                TimeFormat = this.ShowTime ? this.TimeFormat : TimeFormat.NONE,
            };
        }

        public override void CopyValue(DisplayDataObjectViewModel value)
        {
            DateSystemViewModel copyValue = value as DateSystemViewModel;

            if (copyValue != null)
            {
                this.DateFormat = copyValue.DateFormat;
                this.TimeFormat = copyValue.TimeFormat;
                this.ShowDate = copyValue.ShowDate;
                this.ShowTime = copyValue.ShowTime;

                this.OnDisplayedTextChanged();
            }

        }

        public override void LoadFromModel(KP_DataObject kpDataObject)
        {
        }

        /// <summary>
        /// Clears the shared instance list, so later SetDateTimeFormat calls no longer update the
        /// instances that were in it.
        /// </summary>
        public static void Flush()
        {
            _listOfAllDSVInstances.Clear();
        }

    }


}

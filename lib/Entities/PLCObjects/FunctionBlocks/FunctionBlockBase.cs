using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Base of the function blocks described by their elements: holds inputs, outputs and
    /// parameters, raises the block's PropertyChanged under a parameter's
    /// <see cref="FbParameterElementBase.ValuePropertyName"/> when its value changes, and clones
    /// its elements with it.
    /// </summary>
    [Serializable]
    public abstract class FunctionBlockBase : BasePlcObject, IFunctionBlock, IFunctionBlockMonitorable, ICopyableFunctionBlock
    {
        #region Fields

        private List<FbElementBase> _elements = new List<FbElementBase>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public abstract ProgramElementTypes ProgramElementType { get; }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public abstract string FbTypeId { get; }

        /// <summary>
        /// Gets the address prefix of the block type without the percent sign.
        /// </summary>
        [XmlIgnore]
        public virtual string AddressId
        {
            get { return FbTypeId; }
        }

        /// <summary>
        /// Gets the address prefix of the block type (e.g. "%MC_POWER_PTO").
        /// </summary>
        [XmlIgnore]
        public string BaseAddress
        {
            get { return "%" + AddressId; }
        }

        /// <summary>
        /// Gets or sets the index; the address follows it.
        /// </summary>
        public override int Index
        {
            get { return base.Index; }
            set
            {
                base.Index = value;
                if (AddressFollowsIndex)
                {
                    Address = BaseAddress + value.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Gets whether setting the index gives the address (base address followed by the index).
        /// </summary>
        [XmlIgnore]
        protected virtual bool AddressFollowsIndex
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the configurable parameters.
        /// </summary>
        [XmlIgnore]
        public IList<IFunctionBlockElement> Parameters
        {
            get { return _elements.OfType<FbParameterElementBase>().Cast<IFunctionBlockElement>().ToList(); }
        }

        /// <summary>
        /// Gets the input pins.
        /// </summary>
        [XmlIgnore]
        public IList<IFunctionBlockElement> Inputs
        {
            get { return _elements.OfType<FbInputElement>().Cast<IFunctionBlockElement>().ToList(); }
        }

        /// <summary>
        /// Gets the output pins.
        /// </summary>
        [XmlIgnore]
        public IList<IFunctionBlockElement> Outputs
        {
            get { return _elements.OfType<FbOutputElement>().Cast<IFunctionBlockElement>().ToList(); }
        }

        /// <summary>
        /// Gets inputs, outputs and parameters.
        /// </summary>
        [XmlIgnore]
        public IList<IFunctionBlockElement> AllElements
        {
            get { return Inputs.Concat(Outputs).Concat(Parameters).ToList(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Takes the configuration of another block of the same type (address, index, symbol and
        /// comment stay).
        /// </summary>
        public void LoadConfiguration(object source)
        {
            FunctionBlockConfiguration.Copy(this, source);
        }

        /// <summary>
        /// Gets whether the configuration is that of a new block of the same type.
        /// </summary>
        public override bool IsConfigurationByDefault()
        {
            return FunctionBlockConfiguration.IsDefault(this);
        }

        /// <summary>
        /// Gets the name of the block type.
        /// </summary>
        public virtual string GetLocalizedName()
        {
            return FbTypeId;
        }

        /// <summary>
        /// Gets the parameter raised under the given property name, or null.
        /// </summary>
        public IFunctionBlockParameterElement GetParameterByValuePropertyName(string valuePropertyName)
        {
            return _elements.OfType<FbParameterElementBase>().FirstOrDefault(p => p.ValuePropertyName == valuePropertyName);
        }

        /// <summary>
        /// Gets every element that can be monitored.
        /// </summary>
        public IEnumerable<IFunctionBlockElement> GetMonitorableElements()
        {
            return AllElements;
        }

        /// <summary>
        /// Gets the elements that can be monitored; with <paramref name="onlyEditable"/> the
        /// outputs and the parameters a program may write.
        /// </summary>
        public IEnumerable<IFunctionBlockElement> GetMonitorableElements(bool onlyEditable)
        {
            if (!onlyEditable)
            {
                return GetMonitorableElements();
            }

            return AllElements.Where(e => e.KindOf == KindOfFunctionBlockElement.Output
                                          || (e is IFunctionBlockParameterElement && ((IFunctionBlockParameterElement)e).OfflineAccessRight >= AccessRight.Write)).ToList();
        }

        /// <summary>
        /// Adds an input pin.
        /// </summary>
        protected FbInputElement AddInput(string visibleName)
        {
            return Add(new FbInputElement(visibleName, visibleName));
        }

        /// <summary>
        /// Adds an output pin.
        /// </summary>
        protected FbOutputElement AddOutput(string visibleName)
        {
            return Add(new FbOutputElement(visibleName, visibleName));
        }

        /// <summary>
        /// Adds a parameter held by the property <paramref name="id"/>.
        /// </summary>
        protected FbParameterElementBase<T> AddParameter<T>(string id, string visibleName, TypeClass compiledType, AccessRight access, T defaultValue)
        {
            return Add(new FbParameterElementBase<T>(id, visibleName, compiledType, access, defaultValue));
        }

        /// <summary>
        /// Adds a parameter with a range of allowed values.
        /// </summary>
        protected FbParameterElementBase<T> AddParameter<T>(string id, string visibleName, TypeClass compiledType, AccessRight access, T defaultValue, T minValue, T maxValue)
        {
            return Add(new FbParameterElementBase<T>(id, visibleName, compiledType, access, defaultValue, minValue, maxValue));
        }

        /// <summary>
        /// Takes the value of a parameter read back (e.g. by the serializer) into the block's own
        /// parameter, which keeps its names and subscribers.
        /// </summary>
        protected static void SetParameter<T>(FbParameterElementBase<T> target, FbParameterElementBase<T> source)
        {
            if (target != null && source != null && !ReferenceEquals(target, source))
            {
                target.Value = source.Value;
            }
        }

        /// <summary>
        /// Copies the block with copies of its elements.
        /// </summary>
        public override object Clone()
        {
            var clone = (FunctionBlockBase)base.Clone();
            var copies = new Dictionary<FbElementBase, FbElementBase>();
            clone._elements = new List<FbElementBase>();
            foreach (var element in _elements)
            {
                var copy = element.Clone();
                copies[element] = copy;
                clone.Subscribe(copy);
            }

            foreach (var field in GetElementFields())
            {
                var element = (FbElementBase)field.GetValue(this);
                FbElementBase copy;
                if (element != null && copies.TryGetValue(element, out copy))
                {
                    field.SetValue(clone, copy);
                }
            }

            return clone;
        }

        private IEnumerable<System.Reflection.FieldInfo> GetElementFields()
        {
            for (Type type = GetType(); type != null && type != typeof(FunctionBlockBase); type = type.BaseType)
            {
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (typeof(FbElementBase).IsAssignableFrom(field.FieldType))
                    {
                        yield return field;
                    }
                }
            }
        }

        private TElement Add<TElement>(TElement element) where TElement : FbElementBase
        {
            Subscribe(element);
            return element;
        }

        private void Subscribe(FbElementBase element)
        {
            _elements.Add(element);
            element.PropertyChanged += OnElementPropertyChanged;
        }

        private void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var parameter = sender as FbParameterElementBase;
            if (parameter != null && e.PropertyName == "Value")
            {
                RaisePropertyChanged(parameter.ValuePropertyName);
            }
            else if (e.PropertyName == "RuntimeValue")
            {
                RaisePropertyChanged(((FbElementBase)sender).RuntimeValuePropertyName, false, true);
            }
        }

        #endregion
    }
}

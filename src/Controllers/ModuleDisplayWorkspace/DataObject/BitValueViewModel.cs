/*
 * View model for a fixed boolean display value. It keeps the bit in a single BoolProperty
 * registered with the base, shows it as "True" or "False", and converts it to and from a BitValue
 * entity. GetCopy and CopyValue duplicate the bit or move it between view models of this same
 * type.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    public class BitValueViewModel: DisplayDataObjectViewModel
    {
        private BoolProperty                        _bool;

        public BitValueViewModel()
        {
            _bool                                   = new BoolProperty("Bit",       false)              { IgnorePropertyChanged = true };
            
            AddAbstractProperty(_bool);
        }

        /// <summary>
        /// Builds a new BoolProperty from the source's property, so the copy has its own property
        /// instance instead of sharing the source's.
        /// </summary>
        public BitValueViewModel(BitValueViewModel obj)
        {
            _bool                                   = new BoolProperty(obj._bool)                       { IgnorePropertyChanged = true };
            
            AddAbstractProperty(_bool);
        }

        // ----------
        // PROPERTIES
        // ----------

        public Boolean                              Bit
        {
            get
            {
                return _bool.Value;
            }

            set
            {
                _bool.Value                         = value;
            }
         }

        public override String                      DisplayedText
        {
            get
            {
                // These are fixed English literals, independent of the current culture.
                return Bit ? "True" : "False";
            }
        }

        public override ContentType                 TypeContent
        {
            get
            {
                return ContentType.BitValue;
            }
        }

        // -------
        // METHODS
        // -------

        /// <summary>
        ///  Save current bit value to a new data object entity
        /// </summary>
        /// <returns></returns>
        public override IDataObject                 SaveToModel()
        {
            // A new entity is created on each call, so the returned object does not follow later
            // changes to Bit.
            BitValue bit                    = new BitValue();

            bit.Value                       = Bit;

            return bit;
        }

        public override void                        CopyValue(            DisplayDataObjectViewModel        value)
        {
            // A value of any other view model type, or null, is ignored without error. Only a
            // successful copy raises the displayed-text notification.
            BitValueViewModel bit           = value as BitValueViewModel;

            if (bit != null)
            {
                Bit                         = bit.Bit;

                OnDisplayedTextChanged();
            }
        }

        public override void                        LoadFromModel(        KP_DataObject                       kpDataObject)
        {
            // An entity that is not a BitValue, including null, leaves the current bit unchanged.
            // Unlike CopyValue, this raises no displayed-text notification.
            BitValue bit                    = kpDataObject as BitValue;

            if (bit == null)
            {
                return;
            }

            Bit                             = bit.Value;
        }

        public override DisplayDataObjectViewModel  GetCopy()
        {
            return new BitValueViewModel(this);
        }
    }
}

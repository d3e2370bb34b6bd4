/*
 * Narrows the I/O variable view model to discrete bits. The I/O type choice offers only discrete
 * input (%I) and discrete output (%Q), the hex display flag is hidden and forced off, and the
 * content type reports IOBit. Address binding, validation, display text and model conversion come
 * unchanged from IOVariableViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    public class IOBitVariableViewModel : IOVariableViewModel, IBitVariableViewModel
    {
        public IOBitVariableViewModel() : base()
        {
            // Replaces the base's choices with the two discrete types. The value is written
            // straight to the property, not through the IO setter, so no PLC object lookup happens
            // here.
            _io.AvailableItems.Clear();
            _io.AddAvailableItem("%I", IOType.InputDiscrete);
            _io.AddAvailableItem("%Q", IOType.OutputDiscrete);
            _io.Value               = IOType.InputDiscrete;

            _hexFlag.IsVisible      = false;
            _hexFlag.Value          = false;
        }

        /// <summary>
        /// base(obj) already copies all four properties. IO is reassigned directly on the property,
        /// while Module and Channel go through their setters, each of which rebinds the PLC object
        /// to the source's address. HexFlag is cleared whatever the source held.
        /// </summary>
        public IOBitVariableViewModel(IOVariableViewModel obj) : base(obj)
        {
            _io.AvailableItems.Clear();
            _io.AddAvailableItem("%I", IOType.InputDiscrete);
            _io.AddAvailableItem("%Q", IOType.OutputDiscrete);
            _io.Value               = obj.IO;
            Module                  = obj.Module;
            Channel                 = obj.Channel;

            _hexFlag.IsVisible      = false;
            _hexFlag.Value          = false;
        }

        // -------------------
        // EVENT FUNCTION HUBS
        // -------------------

        private void Cpu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Check();
        }

        private void Extensions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Check();
        }

        // ----------
        // PROPERTIES
        // ----------

        public override ContentType TypeContent
        {
            get
            {
                return ContentType.IOBit;
            }
        }

        // -------
        // METHODS
        // -------

        public override void SetAvailableIOType(List<IOType> ioTypes)
        {
            if (null == ioTypes)
            {
                return;
            }

            ObservableCollection<System.Tuple<object, Object>> newAvailables = new ObservableCollection<System.Tuple<object, Object>>();

            // Only InputDiscrete and OutputDiscrete pass the filter, and each one also becomes the
            // current value, so the selection ends on the last discrete type in the list. For
            // example, [OutputAnalog, InputDiscrete, OutputDiscrete] leaves OutputDiscrete
            // selected. A list with no discrete type empties the choices and keeps the old
            // selection.
            foreach (IOType ioType in ioTypes.Where(ioType => (ioType == IOType.InputDiscrete) || (ioType == IOType.OutputDiscrete)))
            {
                newAvailables.Add(new System.Tuple<Object, Object>("IOType_" + ioType.ToString(), ioType));
                _io.Value       = ioType;
            }

            _io.AvailableItems  = newAvailables;
        }

        public override void Dispose()
        {
            SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu.PropertyChanged -= Cpu_PropertyChanged;
            SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Extensions.CollectionChanged -= Extensions_CollectionChanged;

            base.Dispose();
        }
    }
}

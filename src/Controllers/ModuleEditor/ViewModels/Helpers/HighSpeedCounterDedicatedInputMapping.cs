/*
 * Holds a fixed record of a uint IO number together with its IoEditable and IoAvailability values
 * and an activation flag. All four values are set once by the constructor and can only be read
 * back through getters.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.Helpers
{
    internal class HighSpeedCounterDedicatedInputMapping
    {
        private readonly uint _io;
        private readonly IoEditable _editable;
        private readonly IoAvailability _available;
        private readonly bool _activated;

        public uint Io
        {
            get
            {
                return _io;
            }
        }
        public IoEditable Editable
        {
            get
            {
                return _editable;
            }
        }
        public bool Activated
        {
            get
            {
                return _activated;
            }
        }

        public IoAvailability Available
        {
            get
            {
                return _available;
            }
        }

        /// <summary>
        /// The arguments are stored exactly as passed, with no checks on the IO number or the enum
        /// values.
        /// </summary>
        public HighSpeedCounterDedicatedInputMapping(uint io, IoEditable editable, IoAvailability available, bool activated)
        {
            _io = io;
            _editable = editable;
            _available = available;
            _activated = activated;
        }
    }
}

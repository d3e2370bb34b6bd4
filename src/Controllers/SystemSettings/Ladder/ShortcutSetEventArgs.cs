/*
 * Carries the shortcut set in effect before and after LadderSettings.UpdateShortcutSet reloads it.
 */
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder
{
    public class ShortcutSetEventArgs : EventArgs
    {
        private readonly ShortcutSet _oldFormat;
        private readonly ShortcutSet _newFormat;

        public ShortcutSet OldFormat
        {
            get { return _oldFormat; }
        }

        public ShortcutSet NewFormat
        {
            get { return _newFormat; }
        }

        /// <summary>
        /// oldFormat is null if no set had been loaded before the reload.
        /// </summary>
        public ShortcutSetEventArgs(ShortcutSet oldFormat, ShortcutSet newFormat)
        {
            _oldFormat = oldFormat;
            _newFormat = newFormat;
        }
    }
}

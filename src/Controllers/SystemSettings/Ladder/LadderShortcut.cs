namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder
{
    using System.Collections.Generic;
    using System.Windows.Input;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Describes one ladder-editor command together with its key binding and the readable label
    /// shown for it. All fields are readonly, so a shortcut is fixed once it has been constructed.
    /// </summary>
    public class LadderShortcut
    {
        #region Variables
        private readonly LadderAction _action;
        private readonly string _actionName;
        private readonly Key _key;
        private readonly ModifierKeys _modifierKeys;
        private readonly string _shortcutKey;
        private readonly Key _alternativeKey;
        private readonly ModifierKeys _alternativeModifierKeys;
        private readonly string _alternativeShortcutKey;
        private readonly bool _hasAlternativeShortcut;
        private readonly bool _isEnabledOnline;
        #endregion

        #region Members

        /// <summary>
        /// Gets the action.
        /// </summary>
        /// <value>The action.</value>
        public LadderAction Action
        {
            get
            {
                return _action;
            }
        }

        /// <summary>
        /// Gets the name of the action.
        /// </summary>
        /// <value>The name of the action.</value>
        public string ActionName
        {
            get
            {
                return _actionName;
            }
        }

        /// <summary>
        /// Gets the shortcut key.
        /// </summary>
        /// <value>The shortcut key.</value>
        public string ShortcutKey
        {
            get
            {
                return _shortcutKey;
            }
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>The key.</value>
        public Key Key
        {
            get
            {
                return _key;
            }
        }

        /// <summary>
        /// Gets the modifier keys.
        /// </summary>
        /// <value>The modifier keys.</value>
        public ModifierKeys ModifierKeys
        {
            get
            {
                return _modifierKeys;
            }
        }

        /// <summary>
        /// Gets the alternative key.
        /// </summary>
        /// <value>The alternative key.</value>
        public Key AlternativeKey
        {
            get
            {
                return _alternativeKey;
            }
        }

        /// <summary>
        /// Gets the alternative modifier keys.
        /// </summary>
        /// <value>The alternative modifier keys.</value>
        public ModifierKeys AlternativeModifierKeys
        {
            get
            {
                return _alternativeModifierKeys;
            }
        }

        /// <summary>
        /// Gets the alternative shortcut key.
        /// </summary>
        /// <value>The alternative shortcut key.</value>
        public string AlternativeShortcutKey
        {
            get
            {
                return _alternativeShortcutKey;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has alternative shortcut.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has alternative shortcut; otherwise, <c>false</c>.
        /// </value>
        public bool HasAlternativeShortcut
        {
            get { return _hasAlternativeShortcut; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled online.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enabled online; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabledOnline
        {
            get
            {
                return _isEnabledOnline;
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="LadderShortcut"/> class.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="key">The key.</param>
        /// <param name="isEnabledOnline">if set to <c>true</c> [is enabled online].</param>
        public LadderShortcut(LadderAction action, string actionName, string key, bool isEnabledOnline = true)
        {
            // This overload takes a ready-made label instead of a Key, so Key and ModifierKeys
            // keep their defaults (Key.None and ModifierKeys.None) and no alternative is recorded.
            _action = action;
            _actionName = actionName;
            _shortcutKey = key;
            // IsEnabledOnline defaults to true when the caller does not say otherwise.
            _isEnabledOnline = isEnabledOnline;            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderShortcut"/> class.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="key">The key.</param>
        /// <param name="modifierKeys">The modifier keys.</param>
        /// <param name="isEnabledOnline">if set to <c>true</c> [is enabled online].</param>
        public LadderShortcut(LadderAction action, string actionName, Key key, ModifierKeys modifierKeys, bool isEnabledOnline = true)
        {
            _action = action;
            _actionName = actionName;
            _isEnabledOnline = isEnabledOnline;
            _key = key;
            _modifierKeys = modifierKeys;
            var keyName = key.ToString();

            // Key.ToString() gives enum names such as "Escape" or "D6", so these keys get shorter
            // display names. Any other key keeps its enum name unchanged.
            switch (key)
            {
                case Key.Escape:
                    keyName = "ESC";
                    break;
                case Key.D6:
                    keyName = "6";
                    break;
                case Key.D7:
                    keyName = "7";
                    break;
            }
            // The label is the modifier prefix followed by the key name. With Control and Shift on
            // key S it reads as the localized Control text, " + ", the localized Shift text, " +
            // ", then "S". With no modifiers it is just the key name.
            _shortcutKey = string.Format(CultureInfo.CurrentCulture, "{0}{1}", Format(modifierKeys), keyName);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderShortcut"/> class.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="key">The key.</param>
        /// <param name="modifierKeys">The modifier keys.</param>
        /// <param name="alternativeKey">The alternative key.</param>
        /// <param name="alternativeModifierKeys">The alternative modifier keys.</param>
        /// <param name="isEnabledOnline">if set to <c>true</c> [is enabled online].</param>
        public LadderShortcut(LadderAction action, string actionName, Key key, ModifierKeys modifierKeys, Key alternativeKey, ModifierKeys alternativeModifierKeys, bool isEnabledOnline = true)
            : this(action, actionName, key, modifierKeys, isEnabledOnline)
        {
            // Calling the two-key constructor first sets up the primary key and label. This body
            // then adds only the alternative binding.
            _alternativeKey = alternativeKey;
            _alternativeModifierKeys = alternativeModifierKeys;
            // Only this constructor sets the flag. Callers should check it before reading the
            // alternative members, which otherwise hold Key.None, ModifierKeys.None and a null
            // label.
            _hasAlternativeShortcut = true;
            var altKeyName = alternativeKey.ToString();

            // This uses the same display renaming as the primary key, so both labels are built the
            // same way. If one list of renamed keys changes, the other must change with it.
            switch (alternativeKey)
            {
                case Key.Escape:
                    altKeyName = "ESC";
                    break;
                case Key.D6:
                    altKeyName = "6";
                    break;
                case Key.D7:
                    altKeyName = "7";
                    break;
            }
            _alternativeShortcutKey = string.Format(CultureInfo.CurrentCulture, "{0}{1}", Format(alternativeModifierKeys), altKeyName);
        }
        #endregion

        #region Static methods

        /// <summary>
        /// Formats the specified modifier keys.
        /// </summary>
        /// <param name="modifierKeys">The modifier keys.</param>
        /// <returns></returns>
        private static string Format(ModifierKeys modifierKeys)
        {
            // No modifier keys, there will be no shortcut key displayed
            if (modifierKeys == ModifierKeys.None)
            {
                // An empty prefix lets the caller join it directly to the key name without adding
                // a separator.
                return string.Empty;
            }

            // Build up the string and check all the modifiers
            var modifiers = new List<string>();

            // These are flag tests, so any combination is accepted. The prefix order is always
            // Control, Alt, Shift, Windows, whatever order the flags were combined in.
            if ((modifierKeys & ModifierKeys.Control) == ModifierKeys.Control)
            {
                modifiers.Add(LocalizationResources.ControlKey);
            }

            if ((modifierKeys & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                modifiers.Add(LocalizationResources.AltKey);
            }

            if ((modifierKeys & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                modifiers.Add(LocalizationResources.ShiftKey);
            }

            if ((modifierKeys & ModifierKeys.Windows) == ModifierKeys.Windows)
            {
                modifiers.Add(LocalizationResources.WindowsKey);
            }

            var modifiersStringBuilder = new StringBuilder();
            foreach (var modifier in modifiers)
            {
                // Each modifier is followed by " + ", so the result always ends with the
                // separator, ready for the key name to be appended. The modifier text itself comes
                // from localized resources.
                modifiersStringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} + ", modifier);
            }

            return modifiersStringBuilder.ToString();
        }

        #endregion        
    }    
}

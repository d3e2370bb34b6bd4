namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder
{
    using System.Collections.Generic;

    /// <summary>
    /// A named group of ladder shortcuts, identified by a key string and carrying its own enabled
    /// flag.
    /// </summary>
    public class ShortcutSet
    {        
        private readonly IList<LadderShortcut> _shortcuts;
        private readonly string _name;
        private readonly string _key;
        private readonly bool _isEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShortcutSet"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="name">The name.</param>
        /// <param name="shortcuts">The shortcuts.</param>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        public ShortcutSet(string key, string name, IList<LadderShortcut> shortcuts, bool isEnabled = true)
        {
            _key = key;
            _name = name;
            // The list is stored as given rather than copied. Changes the caller later makes to it
            // show up through Shortcuts, and a null list stays null.
            _shortcuts = shortcuts;
            // This defaults to true. The flag applies to the set as a whole, separately from each
            // shortcut's own IsEnabledOnline.
            _isEnabled = isEnabled;
        }        

        /// <summary>
        /// Gets the shortcuts.
        /// </summary>
        /// <value>The shortcuts.</value>
        public IList<LadderShortcut> Shortcuts 
        {
            get
            {
                return _shortcuts;
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>The key.</value>
        public string Key
        {
            get { return _key; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get { return _isEnabled; }
        }
    }
}

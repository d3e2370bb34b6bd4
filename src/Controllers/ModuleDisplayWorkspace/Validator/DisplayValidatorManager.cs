using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator
{
    /// <summary>
    /// Keeps every display validator that has messages, so the messages of the whole display can be
    /// listed, and tells listeners when they change.
    /// </summary>
    public class DisplayValidatorManager
    {
        #region Fields

        private static readonly DisplayValidatorManager _instance = new DisplayValidatorManager();
        private readonly List<IDisplayValidator> _validators = new List<IDisplayValidator>();
        private readonly object _syncRoot = new object();

        #endregion

        #region Constructor

        private DisplayValidatorManager()
        {
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the messages of a validator change (unless IgnoreUpdateMessage is set).
        /// </summary>
        public event EventHandler MessagesChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the single instance.
        /// </summary>
        public static DisplayValidatorManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Gets or sets whether changes are kept without telling the listeners (while a property
        /// rebuilds its data object).
        /// </summary>
        public bool IgnoreUpdateMessage { get; set; }

        /// <summary>
        /// Gets the messages of every validator held.
        /// </summary>
        public List<DisplayMessage> Messages
        {
            get
            {
                lock (_syncRoot)
                {
                    return _validators.Where(validator => validator.Messages != null).SelectMany(validator => validator.Messages).ToList();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Holds a validator; with <paramref name="notify"/> the listeners are told.
        /// </summary>
        public void AddValidator(IDisplayValidator validator, bool notify)
        {
            if (validator == null)
            {
                return;
            }
            lock (_syncRoot)
            {
                if (!_validators.Contains(validator))
                {
                    _validators.Add(validator);
                }
            }
            if (notify)
            {
                OnMessagesChanged();
            }
        }

        /// <summary>
        /// Records that the messages of a validator changed: a validator with messages is held, one
        /// without is dropped; with <paramref name="notify"/> the listeners are told.
        /// </summary>
        public void UpdateValidator(IDisplayValidator validator, bool notify)
        {
            if (validator == null)
            {
                return;
            }
            lock (_syncRoot)
            {
                bool hasMessages = validator.Messages != null && validator.Messages.Count > 0;
                if (hasMessages && !_validators.Contains(validator))
                {
                    _validators.Add(validator);
                }
                else if (!hasMessages)
                {
                    _validators.Remove(validator);
                }
            }
            if (notify)
            {
                OnMessagesChanged();
            }
        }

        /// <summary>
        /// Drops a validator and tells the listeners.
        /// </summary>
        public void RemoveValidator(IDisplayValidator validator)
        {
            bool removed;
            lock (_syncRoot)
            {
                removed = _validators.Remove(validator);
            }
            if (removed)
            {
                OnMessagesChanged();
            }
        }

        /// <summary>
        /// Drops every validator.
        /// </summary>
        public void Clear()
        {
            lock (_syncRoot)
            {
                _validators.Clear();
            }
            OnMessagesChanged();
        }

        /// <summary>
        /// True when both lists hold the same messages in the same order.
        /// </summary>
        public static bool AreEquals(List<DisplayMessage> messages, List<DisplayMessage> otherMessages)
        {
            if (messages == null || otherMessages == null)
            {
                return messages == otherMessages;
            }
            if (messages.Count != otherMessages.Count)
            {
                return false;
            }
            for (int i = 0; i < messages.Count; i++)
            {
                if (!messages[i].Equals(otherMessages[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gives the first error message of a validator, or an empty string when it has none.
        /// </summary>
        public static string FindMessageLevelError(IDisplayValidator validator)
        {
            if (validator == null || validator.Messages == null)
            {
                return string.Empty;
            }
            DisplayMessage error = validator.Messages.FirstOrDefault(message => message.Level == DeviceMessageLevel.Error);
            return error == null ? string.Empty : error.MessageContent;
        }

        private void OnMessagesChanged()
        {
            if (IgnoreUpdateMessage)
            {
                return;
            }
            EventHandler handler = MessagesChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}

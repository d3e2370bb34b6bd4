using System.Collections.Generic;
using System.Collections.ObjectModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator
{
    /// <summary>
    /// Base of the display view models: the list of properties shown in the editor, and the
    /// validation messages of the element, tied to its page and parent.
    /// </summary>
    public abstract class DisplayValidatorViewModel : ObservableCollection<AbstractProperty>, IDisplayValidator
    {
        #region Fields

        private readonly List<DisplayMessage> _messages = new List<DisplayMessage>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets the page the element belongs to.
        /// </summary>
        public virtual DisplayPage Page { get; protected set; }

        /// <summary>
        /// Gets the validator that holds this one.
        /// </summary>
        public IDisplayValidator Parent { get; protected set; }

        /// <summary>
        /// Gets or sets the part of the application the messages are shown under.
        /// </summary>
        public ApplicationOwnerType OwnerType { get; set; }

        /// <summary>
        /// Gets the validation messages.
        /// </summary>
        public List<DisplayMessage> Messages
        {
            get { return _messages; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ties the element to its page and parent, then validates it.
        /// </summary>
        public virtual void SetValidatorOwner(DisplayPage page, IDisplayValidator parent)
        {
            Page = page;
            Parent = parent;
            Check();
        }

        /// <summary>
        /// Ties the element to its page and parent under the given part of the application without
        /// going through the overridable SetValidatorOwner, then validates it.
        /// </summary>
        public void SetCleanValidatorOwner(DisplayPage page, IDisplayValidator parent, ApplicationOwnerType ownerType)
        {
            OwnerType = ownerType;
            Page = page;
            Parent = parent;
            Check();
        }

        /// <summary>
        /// Validates the element; overridden by each element to add its messages.
        /// </summary>
        public virtual void Valid()
        {
        }

        /// <summary>
        /// Clears the messages, validates again and tells the manager when the messages changed.
        /// </summary>
        public void Check()
        {
            var messagesBefore = new List<DisplayMessage>(_messages);
            _messages.Clear();
            Valid();
            if (!DisplayValidatorManager.AreEquals(_messages, messagesBefore))
            {
                DisplayValidatorManager.Instance.UpdateValidator(this, true);
            }
        }

        /// <summary>
        /// Adds an information message.
        /// </summary>
        public void AddInformation(string message)
        {
            AddMessage(Page, message, DeviceMessageLevel.Information);
        }

        /// <summary>
        /// Adds a warning message; with <paramref name="usePage"/> false the message is tied to no page.
        /// </summary>
        public void AddWarning(string message, bool usePage = true)
        {
            AddMessage(usePage ? Page : null, message, DeviceMessageLevel.Warning);
        }

        /// <summary>
        /// Adds an error message.
        /// </summary>
        public void AddError(string message)
        {
            AddMessage(Page, message, DeviceMessageLevel.Error);
        }

        private void AddMessage(DisplayPage page, string message, DeviceMessageLevel level)
        {
            _messages.Add(new DisplayMessage(page, this, message, level) { OwnerType = OwnerType });
        }

        #endregion
    }
}

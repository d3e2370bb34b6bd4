using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    /// <summary>
    /// The caption of a soft key of the footer, named after the key (e.g. "R1ButtonText") and
    /// checked with the rules of button texts.
    /// </summary>
    public class ButtonTextProperty : TextProperty
    {
        private readonly ButtonId _buttonId;

        /// <summary>
        /// Creates the empty caption of a key.
        /// </summary>
        public ButtonTextProperty(ButtonId buttonId)
            : base(string.Format("{0}ButtonText", buttonId))
        {
            _buttonId = buttonId;
        }

        /// <summary>
        /// Creates a copy.
        /// </summary>
        public ButtonTextProperty(ButtonTextProperty property)
            : base(property)
        {
            _buttonId = property._buttonId;
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        public ButtonId ButtonId
        {
            get { return _buttonId; }
        }

        /// <summary>
        /// Adds the messages of the button text rules.
        /// </summary>
        public override void Valid()
        {
            List<Tuple<DeviceMessageLevel, string>> errors;
            if (DisplayValidationHelper.IsValidButtonText(Value, _buttonId, Page, out errors) || errors == null)
            {
                return;
            }
            foreach (Tuple<DeviceMessageLevel, string> error in errors)
            {
                if (error.Item1 == DeviceMessageLevel.Error)
                {
                    AddError(error.Item2);
                }
                else
                {
                    AddWarning(error.Item2);
                }
            }
        }

        /// <summary>
        /// Creates a copy.
        /// </summary>
        public override AbstractProperty GetCopy()
        {
            return new ButtonTextProperty(this);
        }
    }
}

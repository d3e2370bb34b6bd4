/*
 * Wraps a single length-limited free-text value for a display item, backed by one TextProperty
 * registered with the base class. The text goes out as a Text data object in SaveToModel and comes
 * back in LoadFromModel. GetCopy and CopyValue clone or transfer it. Valid adds a warning when
 * required text is blank, and an error naming the first character that the text's IsSerializable
 * check rejects.
 */
using System;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Tools;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    public class CustomTextViewModel : DisplayDataObjectViewModel
    {
         /// <summary>
         /// Holds both the text and its maximum length, so Text and MaxLength read and write it
         /// directly. It is registered with the base class in every constructor.
         /// </summary>
         protected TextProperty _text;

        #region Property

        public static string TextPropertyName
        {
            get
            {
                return "CustomText";
            }
        }

        public bool IsRequired { get; set; }
        public string ErrorMessageKey { get; set; }

        #endregion Property

        #region Ctor

        public CustomTextViewModel()
            : this("")
        { }

        public CustomTextViewModel(string text, int size = 40)
        {
            // The size argument becomes the property's maximum length, 40 unless the caller passes
            // another value. IsRequired is reset to false here, so a required field must be
            // flagged after construction.
            _text = new TextProperty(TextPropertyName, text, size) { IgnorePropertyChanged = true };
            AddAbstractProperty(_text);

            IsRequired = false;
        }

        public CustomTextViewModel(CustomTextViewModel obj)
        {
            // Copies only the text property. IsRequired, ErrorMessageKey and IsUnitTextField are
            // not taken from obj, so the copy keeps their default values.
            _text = new TextProperty(obj._text) { IgnorePropertyChanged = true };
            AddAbstractProperty(_text);
        }

        #endregion Ctor

        #region Text
        public String Text
        {
            get { return _text.Value; }
            set
            {
                _text.Value = value;
            }
        }

        public int MaxLength
        {
            get { return _text.MaxLength; }
            set
            {
                _text.MaxLength = value;
            }
        }

        #endregion Text

        public override string DisplayedText
        {
            get { return Text; }
        }

        /// <summary>
        /// Override from base class
        /// </summary>
        public override ContentType TypeContent
        {
            get { return ContentType.CustomString; }
        }

        /// <summary>
        /// Determine if it's a unit text field, in which case we have to use the ascii character limitation
        /// of the previous software version, as it was drafted on the technical specification.
        /// A few visitors fields do not have that limitation, are more open in terms of characters and
        /// therefore will only have the unicode limitation.
        /// </summary>
        public bool IsUnitTextField { get; set; }

        /// <summary>
        /// Writes only the text value to the Text data object; the maximum length is not part of
        /// the saved model.
        /// </summary>
        public override IDataObject SaveToModel()
        {
            Text dataObject = new Text()
            {
                TextValue = this.Text
            };

            return dataObject;
        }

        /// <summary>
        /// MaxLength is assigned before Text so that the new limit is already in place when the
        /// value arrives. The displayed-text notification is raised once both are copied. Arguments
        /// of any other type are ignored.
        /// </summary>
        public override void CopyValue(DisplayDataObjectViewModel value)
        {
            CustomTextViewModel pValue = value as CustomTextViewModel;
            if (pValue != null)
            {
                this.MaxLength = pValue.MaxLength;
                this.Text = pValue.Text;
                this.OnDisplayedTextChanged();
            }
        }

        /// <summary>
        /// Input that is not a Text object leaves the current value unchanged.
        /// </summary>
        public override void LoadFromModel(KP_DataObject kpDataObject)
        {
            Text kpText = kpDataObject as Text;
            if (kpText == null)
                return;

            this.Text = kpText.TextValue;
        }

        public override DisplayDataObjectViewModel GetCopy()
        {
            return new CustomTextViewModel(this);
        }

        public override void Valid()
        {
            // A warning is added only when all three conditions hold and the key also resolves to
            // a non-empty localized string. A missing resource therefore gives no warning at all.
            if (IsRequired && string.IsNullOrWhiteSpace(Text) && !string.IsNullOrEmpty(ErrorMessageKey))
            {
                var errorMessage = LocalizationResources.ResourceManager.GetString(ErrorMessageKey, CultureInfo.CurrentUICulture);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    AddWarning(errorMessage, true);
                }
            }

            // IsSerializable returns the index of the first rejected character, or -1 when the
            // text passes. The stricter check is requested for unit text fields, and for any field
            // when the current functional level does not support display step 3.
            var indexOfFirstName = this.Text.IsSerializable(
                this.IsUnitTextField || !JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsDisplayStep3(DisplayHelper.CurrentFunctionalLevel));
            if (indexOfFirstName != -1)
            {
                // Extracts the one rejected character so the error can quote it. For example, if
                // the check returned 3 for "Café", the message would quote "é".
                string character = this.Text.Substring(indexOfFirstName, 1);
                string errorString = String.Format(CommonLocalizationResources.TextWithNonAsciiChars, character);
                this.AddError(errorString);
            }

        }
    }
}

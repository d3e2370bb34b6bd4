using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    /// <summary>
    /// A parameter whose text could not be turned into a valid data object: the text typed is kept
    /// and shown, and the error named by ErrorKey (a key of LocalizationResources) is reported.
    /// It saves as no value.
    /// </summary>
    public class ErrorParameterViewModel : DisplayDataObjectViewModel
    {
        /// <summary>
        /// Creates an empty error parameter.
        /// </summary>
        public ErrorParameterViewModel()
        {
            Value = string.Empty;
        }

        /// <summary>
        /// Creates a copy.
        /// </summary>
        public ErrorParameterViewModel(ErrorParameterViewModel obj)
        {
            Value = obj.Value;
            ErrorKey = obj.ErrorKey;
            ParameterKey = obj.ParameterKey;
            IsRequired = obj.IsRequired;
        }

        /// <summary>
        /// Gets or sets the text typed.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the resource key of the error message.
        /// </summary>
        public string ErrorKey { get; set; }

        /// <summary>
        /// Gets or sets the name of the parameter, put into the message.
        /// </summary>
        public string ParameterKey { get; set; }

        /// <summary>
        /// Gets or sets whether an empty text is an error too.
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// Gets the text typed.
        /// </summary>
        public override string DisplayedText
        {
            get { return Value; }
        }

        /// <summary>
        /// Gets the kind of content.
        /// </summary>
        public override ContentType TypeContent
        {
            get { return ContentType.Error; }
        }

        /// <summary>
        /// Saves no value.
        /// </summary>
        public override IDataObject SaveToModel()
        {
            return new NullValue();
        }

        /// <summary>
        /// Creates a copy.
        /// </summary>
        public override DisplayDataObjectViewModel GetCopy()
        {
            return new ErrorParameterViewModel(this);
        }

        /// <summary>
        /// Takes the text and error of another error parameter.
        /// </summary>
        public override void CopyValue(DisplayDataObjectViewModel value)
        {
            var error = value as ErrorParameterViewModel;
            if (error != null)
            {
                Value = error.Value;
                ErrorKey = error.ErrorKey;
                ParameterKey = error.ParameterKey;
                IsRequired = error.IsRequired;
                OnDisplayedTextChanged();
            }
        }

        /// <summary>
        /// Reports the error: for a text typed, or for an empty required parameter.
        /// </summary>
        public override void Valid()
        {
            if (string.IsNullOrEmpty(ErrorKey) || (string.IsNullOrEmpty(Value) && !IsRequired))
            {
                return;
            }
            string message = LocalizationResources.ResourceManager.GetString(ErrorKey, CultureInfo.CurrentUICulture);
            if (string.IsNullOrEmpty(message))
            {
                message = ErrorKey;
            }
            AddError(string.Format(CultureInfo.CurrentCulture, message, string.IsNullOrEmpty(Value) ? ParameterKey : Value));
        }
    }
}

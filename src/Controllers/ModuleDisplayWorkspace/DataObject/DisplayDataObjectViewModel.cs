using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    /// <summary>
    /// Base of the view models of the data objects (constants, variables, texts, functions,
    /// navigations...): the text shown for the object, its kind, its saving to and loading from
    /// the navigation model, and its copies.
    /// </summary>
    public abstract class DisplayDataObjectViewModel : DisplayBaseViewModel
    {
        /// <summary>
        /// Name of the property raised when the text shown changes.
        /// </summary>
        public const string DisplayedTextPropertyName = "DisplayedText";

        #region Events

        /// <summary>
        /// Raised when the text shown for the object changes.
        /// </summary>
        public event PropertyChangedEventHandler DisplayedTextChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the text shown for the object.
        /// </summary>
        public virtual string DisplayedText
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the kind of content.
        /// </summary>
        public abstract ContentType TypeContent { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the data object of the navigation model.
        /// </summary>
        public abstract IDataObject SaveToModel();

        /// <summary>
        /// Reads a data object of the navigation model; objects of another kind are ignored.
        /// </summary>
        public virtual void LoadFromModel(KP_DataObject kpDataObject)
        {
        }

        /// <summary>
        /// Creates a copy of the same type.
        /// </summary>
        public abstract DisplayDataObjectViewModel GetCopy();

        /// <summary>
        /// Takes the value of another object of the same type.
        /// </summary>
        public virtual void CopyValue(DisplayDataObjectViewModel value)
        {
        }

        /// <summary>
        /// Ties the object to its page and parent under the given part of the application, then
        /// validates it.
        /// </summary>
        public void SetValidatorOwner(DisplayPage page, IDisplayValidator parent, ApplicationOwnerType ownerType)
        {
            OwnerType = ownerType;
            SetValidatorOwner(page, parent);
        }

        /// <summary>
        /// Raises DisplayedTextChanged and PropertyChanged for "DisplayedText".
        /// </summary>
        public void OnDisplayedTextChanged()
        {
            var e = new PropertyChangedEventArgs(DisplayedTextPropertyName);
            PropertyChangedEventHandler handler = DisplayedTextChanged;
            if (handler != null)
            {
                handler(this, e);
            }
            OnPropertyChanged(e);
        }

        #endregion
    }
}

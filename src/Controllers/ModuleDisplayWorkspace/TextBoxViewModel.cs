using System;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
    /// <summary>
    /// Display a text
    /// </summary>
    public class TextBoxViewModel : ContentBoxViewModel
    {

        #region constructor

        /// <summary>
        /// Initializes a new instance of the TextBoxViewModel class
        /// </summary>
        public TextBoxViewModel()
            : this("")
        {
        }

        /// <summary>
        /// Initializes a new instance of the TextBoxViewModel class
        /// </summary>
        /// <param name="text">Displayed text</param>
        public TextBoxViewModel(string text)
        {
            // The content type selector is hidden, so the box always shows text.
            _contentSelector.IsVisible = false;

            // TypeContent is set before Text because the Text property casts the data object to
            // CustomTextViewModel.
            base.TypeContent = ContentType.String;
            this.Text = text;
            // The text property is moved ahead of the add event entry, so it is listed before the
            // event controls.
            foreach (AbstractProperty customText in _contentSelector.DataObject.Where(property => property.Name == CustomTextViewModel.TextPropertyName))
            {
                InsertPropertyBefore(customText, _addEventSelector);
            }
        }
        #endregion


        #region properties

        /// <summary>
        /// Gets the type of Displayed content
        /// </summary>
        public ContentType TypeContent
        {
            // This is read only here; the type is fixed to String by the constructor.
            get { return base.TypeContent; }
        }

        /// <summary>
        /// Gets or sets the Displayed text
        /// </summary>
        public string Text
        {
            get { return ((CustomTextViewModel)_contentSelector.DataObject).Text; }
            set { ((CustomTextViewModel)_contentSelector.DataObject).Text = value;     }
        }
        #endregion

    }
}

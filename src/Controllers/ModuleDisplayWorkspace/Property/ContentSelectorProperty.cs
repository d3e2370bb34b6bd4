using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    /// <summary>
    /// A parameter selector whose default list offers custom text, variables, values and function
    /// results, with Text selected at first.
    /// </summary>
    public class ContentSelectorProperty : ParameterSelectorProperty
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ContentSelectorProperty()
            : this("ContentSelector")
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name</param>
        public ContentSelectorProperty(string name)
            : base(name)
        {
            // The display labels are fixed strings. Most follow the enum name, but CustomString
            // shows as "CustomText" and FunctionResult as "Function".
            AddAvailableItem("CustomText", ContentType.CustomString);
            AddAvailableItem("MemoryVariable", ContentType.MemoryVariable);
            AddAvailableItem("IOVariable", ContentType.IOVariable);
            AddAvailableItem("BitValue", ContentType.BitValue);
            AddAvailableItem("WordValue", ContentType.WordValue);
            AddAvailableItem("Function", ContentType.FunctionResult);
            // Text is selected even though it is not in the list, so no editor is created until
            // the user picks one. Error is not offered here.
            Value = ContentType.Text;
        }

        /// <summary>
        /// Constructor with available parameter content
        /// The first element of the list becomes the selected value by default
        /// </summary>
        /// <param name="name">name of the property</param>
        /// <param name="contents">contents available</param>
        public ContentSelectorProperty(string name, List<ContentType> contents)
            : base(name, contents)
        {

        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="contentSelector"></param>
        public ContentSelectorProperty(ContentSelectorProperty contentSelector)
            : base(contentSelector)
        {

        }
    }
}

/*
 * Builds a parameter selector for pages. It registers ten labelled content types, defaults to
 * AddParameter and starts hidden. The other constructors either load the selection from a model
 * object or copy another selector.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    /// <summary>
    /// This class customize the ParameterSelector to be used by pages.
    /// Pages can be used to display add parameter, but also memory variables.
    /// </summary>
    public class PageParameterSelectorProperty : ParameterSelectorProperty
    {
        public PageParameterSelectorProperty() : base("PageParameter")
        {
            AddAvailableItem("AddParameter", ContentType.AddParameter);
            AddAvailableItem("MemoryVariable", ContentType.MemoryVariable);
            AddAvailableItem("IOVariable", ContentType.IOVariable);
            AddAvailableItem("Symbol", ContentType.Symbol);
            AddAvailableItem("BitValue", ContentType.BitValue);
            AddAvailableItem("WordValue", ContentType.WordValue);
            // Labels need not match the enum names: TemporaryVariable and TemporaryStrVariable map
            // to the screen temporary content types.
            AddAvailableItem("TemporaryVariable", ContentType.ScreenTemporaryVariable);
            AddAvailableItem("TemporaryStrVariable", ContentType.ScreenTemporaryStrVariable);
            AddAvailableItem("PageParameter", ContentType.PageParameter);
            AddAvailableItem("Function", ContentType.Function);

            // The default is assigned only after every item is registered, so it names a choice
            // already in the list.
            Value = ContentType.AddParameter;
            IsVisible = false;
        }

        /// <summary>
        /// Chaining to the parameterless constructor fills the item list and defaults first, and
        /// LoadFromModel then runs against that populated selector.
        /// </summary>
        public PageParameterSelectorProperty(KP_DataObject kpDataObject) : this()
        {
            LoadFromModel(kpDataObject);
        }

        public PageParameterSelectorProperty(PageParameterSelectorProperty selector) : base(selector)
        {
        }
    }
}

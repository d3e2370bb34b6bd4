/*
 * Offers a combo-box choice of what a function parameter refers to: a memory or I/O variable, or a
 * bit or word value.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    public class FunctionParameterSelectorProperty : ParameterSelectorProperty
    {
        public FunctionParameterSelectorProperty(string name)
            : base(name)
        {
            AddAvailableItem("MemoryVariable", ContentType.MemoryVariable);
            AddAvailableItem("IOVariable", ContentType.IoVariable);
            AddAvailableItem("BitValue", ContentType.BitValue);
            AddAvailableItem("WordValue", ContentType.WordValue);
            // Starts on ContentNone, which is not one of the four items added above.
            Value = ContentType.ContentNone;
        }

        /// <summary>
        /// Leaves the item list to the base class, built from the given contents.
        /// </summary>
        public FunctionParameterSelectorProperty(string name, List<ContentType> contents)
            : base(name, contents)
        {
        }

        public FunctionParameterSelectorProperty(FunctionParameterSelectorProperty selector)
            : base(selector)
        {
        }

    }
}

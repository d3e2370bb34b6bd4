/*
 * Adds an element name to a copy of an existing search result, rebuilt from its rung data or from
 * its assistant data. A two-argument call binds to the rung constructor, because C# prefers the
 * overload that needs no omitted optional parameter.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.CrossReferences;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.ElementProperties
{

    public class ElementSearchResultViewModel : SearchResultViewModel
    {
        public string ElementName { get; private set; }

        /// <summary>
        /// Construct from rung
        /// </summary>
        public ElementSearchResultViewModel(string elementName, SearchResultViewModel searchViewModel)
            : base(searchViewModel.Rung, searchViewModel.IndexNumber, searchViewModel.About, searchViewModel.UseSymbols) 
        {
            // The copy keeps the source's index, search option and current symbol setting, but not
            // any event handlers.
            ElementName = elementName;
        }

        public ElementSearchResultViewModel(string elementName, SearchResultViewModel searchViewModel, bool forFunctionBlock = true)
            : base(searchViewModel.TreeItemType, searchViewModel.BaseObjectAddress, searchViewModel.PropertyPath)
        {
            // Rebuilds only the tree item type, base address and property path, so the copy has no
            // rung and IsValid is false.
            ElementName = elementName;
        }
    }
}

using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree
{
    /// <summary>
    /// Operations the program tree controller asks of its view: dialogs, focus and watch list
    /// windows.
    /// </summary>
    public interface IProgramTreeView
    {
        /// <summary>
        /// Show an error message when trying to delete a linked subroutine. 
        /// </summary>
        /// <param name="linkedElement">Subroutine using the deleted sr</param>
        void ShowSubroutineDeletionError(string linkedElement);

        /// <summary>
        /// Ask for user to select a free pou among a list
        /// </summary>
        /// <returns></returns>
        Subroutine AskFreePouSelection(IEnumerable<Subroutine> srList, Subroutine defaultItem);

        /// <summary>
        /// Sets the focus in the application tree view.
        /// </summary>
        void SetFocusInApplicationTreeView();

        /// <summary>
        /// Sets the focus in the tool tree view.
        /// </summary>
        void SetFocusInToolTreeView();

        /// <summary>
        /// Brings the tree item into view.
        /// </summary>
        /// <param name="selectedTreeNodeViewModel">The tree item to bring into view</param>
        void BringTreeItemIntoView(object selectedTreeNodeViewModel);

        /// <summary>
        /// Tells whether this view has focus for the given copy type, so copy and paste go to the
        /// focused view.
        /// </summary>
        bool HasFocus(CopyType copyType);

        /// <summary>
        /// Extracts the tree item node into its own view.
        /// </summary>
        void ExtractWatchListView(Guid watchListEntityId);

        /// <summary>
        /// Closes all watch list view.
        /// </summary>
        void CloseAllWatchListViews();

        /// <summary>
        /// Checks if all tracelist viewers can be closed
        /// </summary>
        /// <returns>
        /// true if all tracelist viewers can be closed ,false otherwise.
        /// </returns>
        bool CanCloseAllWatchListViews();

        /// <summary>
        /// Opens the trace tool window
        /// </summary>
        void OpenTraceView();
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using LocalizationResources = JaldeMex.Automation.SoMachineBasic.Business.Resources.LocalizationResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Class used to handle the transactions and undo/redo related to the ladder elements changes.
    /// </summary>
    public class ProgramWorkspaceControllerChanges : ControllerChanges
    {
        /// <summary>
        /// Current cut ladder elements transaction.
        /// </summary>
        private static UndoRedoTransaction _cutLadderElementsTransaction;

        /// <summary>
        /// Begins the transaction for ladder element cut.
        /// </summary>
        public static void BeginCutLadderElements()
        {
            // Opens a transaction that stays open until EndCutLadderElements, so the changes made
            // in between are grouped into one undoable step.
            _cutLadderElementsTransaction = TransactionManager.CreateTransaction(LocalizationResources.RungControllerChangesCutLadderElements);
        }

        /// <summary>
        /// Ends the transaction for ladder element cut.
        /// </summary>
        public static void EndCutLadderElements()
        {
            // Throws if BeginCutLadderElements was not called first, since the field is still
            // null.
            _cutLadderElementsTransaction.Commit();
        }

        /// <summary>
        /// Changes the number of ladder columns.
        /// </summary>
        /// <param name="columnCount">+n to add n columns, -n to remove n columns</param>
        /// <param name="pouName">Name of the POU</param>
        /// <param name="pou">POU that contains the rungs or networks to change</param>
        public static void ChangeColumnNumber(int columnCount, string pouName, ProgramOrganizationUnits pou)
        {
            // Zero counts as a decrease for the title.
            string title = columnCount > 0
                ? string.Format(LocalizationResources.ProgramWorkspaceControllerChangesIncreaseColumn, pouName)
                : string.Format(LocalizationResources.ProgramWorkspaceControllerChangesDecreaseColumn, pouName);

            using (UndoRedoTransaction ctx = TransactionManager.CreateTransaction(title))
            {
                // Only the change is recorded here; the column count is not changed by this call,
                // and the actions run on undo and redo.
                ctx.AddChange(UndoChangeColumnNumber, RedoChangeColumnNumber, new Dictionary<string, object>
                {
                    {"columnCount", columnCount},
                    {"pou", pou}
                });
            }
        }

        /// <summary>
        /// Undo changes on the column number
        /// </summary>
        /// <param name="action">Undo action</param>
        private static void UndoChangeColumnNumber(ReversibleChange action)
        {
            var columnCount = action.GetFromContext<int>("columnCount");
            var pou = action.GetFromContext<ProgramOrganizationUnits>("pou");
            ChangeColumnNumberAction(columnCount, pou, true);
        }

        /// <summary>
        /// Redo changes on the column number
        /// </summary>
        /// <param name="action">Redo action</param>
        private static void RedoChangeColumnNumber(ReversibleChange action)
        {
            var columnCount = action.GetFromContext<int>("columnCount");
            var pou = action.GetFromContext<ProgramOrganizationUnits>("pou");
            ChangeColumnNumberAction(columnCount, pou, false);
        }

        /// <summary>
        /// Change the IL Ladder column number
        /// </summary>
        /// <param name="columnCount">Number of columns added</param>
        /// <param name="pou">POU containing the rungs to change</param>
        /// <param name="isUndo">True if it is an Undo, false otherwise</param>
        private static void ChangeColumnNumberAction(int columnCount, ProgramOrganizationUnits pou, bool isUndo)
        {
            var programWorkspaceController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
            var pouController = programWorkspaceController.GetPouController(pou) as IlLadderController;
            if (pouController != null)
            {
                // Undo applies the negated count, so adding 3 columns is undone by removing 3;
                // false is passed through unchanged.
                pouController.UpdateColumnCount(columnCount * (isUndo ? -1 : 1), false);
            }
        }

        /// <summary>
        /// Method to create the transaction called when the drag and drop is released for mapping or identification number 
        /// </summary>
        /// <param name="title">name of transaction</param>
        /// <param name="rungId">Id of the rung to change</param>
        /// <param name="element">ladder entry/element to change</param>
        /// <param name="oldDescriptor">the descriptor of old mapping</param>
        /// <param name="newDescriptor">the descriptor of new mapping</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public static void DragConfigurationTransaction(string title, Guid rungId, LadderElementViewModel element, string oldDescriptor, string newDescriptor)
        {
            // Opens a named transaction so the descriptor change is grouped under this title as
            // one undoable step.
            using (TransactionManager.CreateTransaction(title))
            {
                RungControllerChanges.ChangeLadderDescriptor(rungId, element, oldDescriptor, newDescriptor);
            }
        }
    }
}

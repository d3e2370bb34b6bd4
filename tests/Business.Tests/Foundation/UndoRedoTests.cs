/*
 * Checks how transactions feed the undo manager. Changes recorded in a transaction that is
 * disposed form one undo step: undoing it runs every recorded undo action and redo replays them.
 * An aborted transaction leaves nothing to undo.
 */
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Foundation
{
    [Collection("Program")]
    public class UndoRedoTests
    {
        [Fact]
        public void CommittedTransactionIsOneUndoStepThatRedoReplays()
        {
            var transactions = TestStart.Container.GetInstance<ITransactionManager>();
            var undo = TestStart.Container.GetInstance<IUndoManager>();
            // Clearing first makes CurrentUndo the step built by this test.
            undo.Clear();
            int value = 1;

            // Leaving the using block disposes the transaction; with no Abort, the test expects
            // that to commit it as a single step.
            using (UndoRedoTransaction transaction = transactions.CreateTransaction("Set value"))
            {
                value = 2;
                // Each AddChange takes an undo action, then a redo action. The test sets the value
                // itself before recording each change.
                transaction.AddChange(c => value = 1, c => value = 2);
                value = 3;
                transaction.AddChange(c => value = 2, c => value = 3);
            }

            // Undo must run the actions last-first: value = 2 then value = 1 ends at 1, while
            // first-last order would end at 2. Redo runs first-last, setting 2 then 3.
            undo.CurrentUndo.Undo();
            Assert.Equal(1, value);
            undo.CurrentRedo.Redo();
            Assert.Equal(3, value);
        }

        [Fact]
        public void AbortedTransactionLeavesNoUndoStep()
        {
            var transactions = TestStart.Container.GetInstance<ITransactionManager>();
            var undo = TestStart.Container.GetInstance<IUndoManager>();
            undo.Clear();

            UndoRedoTransaction transaction = transactions.CreateTransaction("Nothing");
            transaction.AddChange(c => { }, c => { });
            transaction.Abort();

            // Either there is no current undo step or the one left cannot be undone.
            Assert.True(undo.CurrentUndo == null || !undo.CurrentUndo.CanUndo);
        }
    }
}

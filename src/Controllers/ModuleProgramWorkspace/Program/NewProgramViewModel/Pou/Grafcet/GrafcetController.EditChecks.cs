using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Commands.ProgramStructure;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Clipboard;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    public partial class GrafcetController : PouController
    {
        public override CopyType GetHighestCopyType 
        {
            get
            {
                // A chart copy is preferred over a function-block copy; None when neither is
                // possible.
                if (CanCopy(CopyType.Grafcet))
                    return CopyType.Grafcet;
               
                return CanCopy(CopyType.FunctionBlock) ? CopyType.FunctionBlock : CopyType.None;
            }
        }

        public override CopyType GetHighestCutType
        {
            get
            {
                // Cutting offers only the function-block level, never a whole chart.
                return CanCut(CopyType.FunctionBlock) ? CopyType.FunctionBlock : CopyType.None;
            }
        }

        public override CopyType GetHighestPasteType
        {
            get
            {
                if (CanPaste(CopyType.Grafcet))
                    return CopyType.Grafcet;

                return CanPaste(CopyType.FunctionBlock) ? CopyType.FunctionBlock : CopyType.None;
            }
        }

        #region Feature Checks

        /// <summary>
        /// Determines whether this instance can add a step at the specified row and column. 
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        /// true if this instance can add a step at the specified row and column; otherwise, false.
        public bool CanAddStep(int row, int column)
        {
            // The grid is 32×32, so rows and columns run 0 to 31; for example row 31 is allowed,
            // row 32 is not. A step also needs a free cell and a free step number.
            return row >= 0 && column >= 0 && row < 32 && column < 32 && IsCellFree(row, column) &&
                   GrafcetHelper.GetFirstAvailableStep().HasValue;
        }

        public bool CanLinkStep(GrafcetNodeStep source, IGrafcetElement destination)
        {
            switch (destination.ElementType)
            {
                // Already connected are forbidden
                case GrafcetElementType.Step:
                    return !AreConnected(source, destination);

                case GrafcetElementType.Transition:
                case GrafcetElementType.OrFork:
                    // A step has a single outgoing link, so it may reach a transition or fork only
                    // while that link is unused.
                    return source.To == null;

                case GrafcetElementType.AndFork:
                    return source.To == null;
            }

            // Any other element type cannot be a link target from a step.
            return false;
        }

        /// <summary>
        /// Determines whether this instance can link element to another element. 
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="destination">The destination.</param>
        /// true if this instance can link source to destination; otherwise, false.
        public bool CanLink(IGrafcetElement source, IGrafcetElement destination)
        {
            var sourceAsStep = source as GrafcetNodeStep;
            if (sourceAsStep != null)
                return CanLinkStep(sourceAsStep, destination);

            var sourceAsOrFork = source as GrafcetOrFork;
            if (sourceAsOrFork != null)
                return destination is GrafcetNodeStep && destination.From == null;

            var sourceAsAndFork = source as GrafcetAndFork;
            if (sourceAsAndFork != null)
                return destination is GrafcetNodeStep && destination.From == null;

            // Sources other than steps and forks cannot start a link.
            return false;
        }

        public bool CanLinkTransition(GrafcetTransition transition, GrafcetNodeStep step)
        {
            // The step must have no incoming link, and the transition must already have an
            // outgoing one.
            return step.From == null && transition.To != null;
        }

        public bool CanInsertStep(GrafcetNodeStep grafcetNodeStep, int row, int column)
        {
            // Inserting above the step (a smaller row) needs its incoming side free; inserting on
            // or below its row needs its outgoing side free.
            return grafcetNodeStep.Row > row ? grafcetNodeStep.From == null : grafcetNodeStep.To == null;
        }

        /// <summary>
        /// Determines whether this instance can move given step to new row and column. 
        /// </summary>
        /// <param name="step">The step.</param>
        /// <param name="newRow">The new row.</param>
        /// <param name="newColumn">The new column.</param>
        /// true if this instance [can move step to new row and column] the specified step; otherwise, false.
        public bool CanMoveStep(GrafcetNodeStep step, int newRow, int newColumn)
        {
            // A move to the step's own cell is refused, as is any target outside 0..31 or a cell
            // already taken.
            return ((step.Column != newColumn || step.Row != newRow) && 
                (newRow >= 0 && newColumn >= 0 && newRow < 32 && newColumn < 32) &&
                   IsCellFree(newRow, newColumn));
        }

        /// <summary>
        /// Determines whether this instance can move given step to new row and column. 
        /// </summary>
        /// <param name="grafcetTransition">The grafcetTransition.</param>
        /// <param name="newRow">The new row.</param>
        /// <param name="newColumn">The new column.</param>
        /// true if this instance [can move grafcetTransition to new row and column] the specified grafcetTransition; otherwise, false.
        private bool CanMoveTransition(GrafcetTransition grafcetTransition, int newRow, int newColumn)
        {
            return ((grafcetTransition.Column != newColumn || grafcetTransition.Row != newRow) &&
                (newRow >= 0 && newColumn >= 0 && newRow < 32 && newColumn < 32) &&
                   !Pou.Elements.OfType<GrafcetTransition>().Any(s => s.Row == newRow && s.Column == newColumn));
        }

        /// <summary>
        /// Determines the specified step can be removed.
        /// </summary>
        /// <param name="step">The step.</param>
        /// true if this instance [can remove step] the specified step; otherwise, false.
        public bool CanRemoveStep(IGrafcetElement step)
        {
            return step is GrafcetNodeStep && Pou.Elements.Contains(step);
        }

        public bool CanRemoveTransition(GrafcetTransition transition)
        {
            return Pou.Elements.Contains(transition);
        }

        public bool CanRemoveOperator(IGrafcetElement grafcetOperator)
        {
            return Pou.Elements.Contains(grafcetOperator);
        }

        public bool CanCopy(IGrafcetElement grafcetElement)
        {
            // Only steps can be copied.
            return grafcetElement.ElementType == GrafcetElementType.Step;
        }

        public bool CanPaste(int row, int column)
        {
            // Only the clipboard content and non-negative coordinates are checked; no upper grid
            // bound applies here.
            return ClipboardHelper<List<IGrafcetElement>>.GetXmlDataFromClipboard() != null && (row >= 0 && column >= 0);
        }

        #endregion

        #region Add/Remove/Move

        /// <summary>
        /// Adds a step to given row and column
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        /// <returns>The step added</returns>
        public GrafcetNodeStep AddStep(int row, int column)
        {
            // Returns null rather than throwing when the cell cannot take a step, so callers must
            // test the result.
            if (CanAddStep(row, column))
            {
                int? id = GrafcetHelper.GetFirstAvailableStep();
                // Safe to unwrap because CanAddStep required a free step number; both calls ask
                // the helper for the first available one.
                var step = new GrafcetNodeStep(row, column, id.Value);
                AddStep(step);
                return step;
            }
            return null;
        }

        /// <summary>
        /// Adds a step
        /// </summary>
        /// <param name="grafcetNodeStep">The grafcetNodeStep.</param>
        public void AddStep(GrafcetNodeStep grafcetNodeStep)
        {
            if (grafcetNodeStep == null)
            {
                throw new ArgumentNullException("grafcetNodeStep");
            }

            // Checked again here because a caller may pass a step built elsewhere; when the cell
            // is taken, out of range, or no step number is left, nothing happens and no exception
            // is raised.
            if (CanAddStep(grafcetNodeStep.Row, grafcetNodeStep.Column))
            {
                // The transaction snapshots the element list before any change and again after, so
                // the pair brackets the whole add as one undoable change; the end call must stay
                // after the list is mutated.
                GrafcetControllerChanges.BeginGrafcetTransaction(Pou.Elements.ToList(), Pou.Id, LocalizationResources.GrafcetControllerChangesAddStep);
                // Adding first element, so it's an initial step
                if (!Pou.Elements.Any())
                {
                    grafcetNodeStep.IsInitialStep = true;
                }
                // The step's controller is created before the step joins the list; each rung then
                // refreshes its position within the POU.
                StepPouController stepPouController = (StepPouController)CreateController(grafcetNodeStep, true, false);

                foreach (RungController rung in stepPouController.Rungs)
                {
                    rung.UpdatePositionInPou();
                }

                // Drawing is bracketed around the list change and validation, so the view sees the
                // step only once it is in the list and validated.
                CallStartDrawAction(grafcetNodeStep);
                Pou.Elements.Add(grafcetNodeStep);
                ValidateProgram();
                ValidateAllGrafcetController();
                CallEndDrawAction(grafcetNodeStep, true);
                GrafcetControllerChanges.EndGrafcetTransaction(Pou.Elements.ToList(), Pou.Id);
            }
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using GrafcetElementType = JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet.GrafcetElementType;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    /// <summary>
    /// GrafcetController.
    /// </summary>
    public partial class GrafcetController : PouController
    {
        #region Public Properties

        public bool CanAddStep(int row, int column)
        {
            // The grid holds 32 rows and 32 columns, indices 0 to 31; a step also needs a free
            // cell and a free step number.
            return row >= 0 && //Check position validation
                   column >= 0 &&
                   row < GrafcetConstants.MaxGrafcetRow &&
                   column < GrafcetConstants.MaxGrafcetColumn &&
                   IsCellFree(row, column) && //Check if the cell is free
                   GrafcetHelper.GetFirstAvailableStep(null) != null; //Check if there is an available step step
        }

        /// <summary>
        /// Check if we can link a step to a given destination
        /// </summary>
        /// <param name="source">The element</param>
        /// <param name="destination">The destination to check</param>
        /// <returns></returns>
        public bool CanLinkStep(GrafcetNodeStep source, IGrafcetElement destination)
        {
            switch (destination.ElementType)
            {
                // Two step nodes may be linked only when they are not already connected.
                case GrafcetElementType.Identity:      //Can only link together elements that are not already connected
                    return !AreConnected(source, destination);                    

                // A fork may follow a step only when that step has no outgoing link yet.
                case GrafcetElementType.OrFork:        //Destinations linked to OrFork and AndFork are root step so their
                case GrafcetElementType.AndFork:       // source must be empty
                    return source.To == null;

                case GrafcetElementType.Transition:    //A step can only linked to a transition if its destination is empty
                    return source.To == null;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Check if we can link a destination to a given source
        /// </summary>
        /// <param name="source">The element</param>
        /// <param name="destination">The destination to check</param>
        /// <returns></returns>
        public bool CanLink(IGrafcetElement source, IGrafcetElement destination)
        {
            if (source is GrafcetNodeStep)
            {
                return CanLinkStep(source as GrafcetNodeStep, destination);
            }

            if (source is GrafcetOrFork)
            {
                //Or fork can only be linked to steps and if destinations have not already a source
                return (destination is GrafcetNodeStep) && (destination.From == null);
            }

            if (source is GrafcetAndFork) 
            {
                //And fork can only be linked to steps and if destinations have not already a source
                return (destination is GrafcetNodeStep) && (destination.From == null);
            }
            return false;
        }

        /// <summary>
        /// Check if a transition can be linked to a step 
        /// </summary>
        /// <param name="transition">The source element</param>
        /// <param name="step">The destination</param>    
        /// <returns></returns>
        public bool CanLinkTransition(GrafcetTransition transition, GrafcetNodeStep step)
        {            
            // The transition must already have a destination, and the step must not yet have a
            // source.
            return step.From == null && transition.To != null;            
        }

        public bool CanInsertStep(GrafcetNodeStep grafcetNodeStep, int row, int column)
        {
            // A step below the insertion row needs a free incoming link, and a step on or above it
            // needs a free outgoing link. For example, a step at row 5 with an insertion at row 3
            // is checked on From.
            return grafcetNodeStep.Row > row
                ? grafcetNodeStep.From == null
                : grafcetNodeStep.To == null;
        }

        /// <summary>
        /// Check if we can move a step at given row and column index
        /// </summary>
        /// <param name="step">The step</param>
        /// <param name="newRow">The row index</param>
        /// <param name="newColumn">The column index</param>
        /// <returns></returns>
        public bool CanMoveStep(GrafcetNodeStep step, int newRow, int newColumn)
        {
            // Moving to the current cell is refused, so a move that would change nothing is never
            // started.
            return 
                (step.Column != newColumn || step.Row != newRow) && //Check if step must bu moved or not
                newRow >= 0 && //Check position validation
                newColumn >= 0 &&
                newRow < GrafcetConstants.MaxGrafcetRow &&
                newColumn < GrafcetConstants.MaxGrafcetColumn &&
                IsCellFree(newRow, newColumn); //Check if the cell is free
        }

          private bool CanMoveTransition(GrafcetTransition grafcetTransition, int newRow, int newColumn)
          {
              // Only other transitions are checked for the target cell, so a transition may share
              // a cell with a step.
              return 
                (grafcetTransition.Column != newColumn || grafcetTransition.Row != newRow) && //Check if step must bu moved or not
                newRow >= 0 && //Check position validation
                newColumn >= 0 &&
                newRow < GrafcetConstants.MaxGrafcetRow &&
                newColumn < GrafcetConstants.MaxGrafcetColumn && 
                !Pou.Elements.OfType<GrafcetTransition>().Any(s=>s.Row == newRow && s.Column == newColumn); //Check if the cell is free
          }

        /// <summary>
        /// Check if a step can be removed
        /// </summary>
        /// <param name="step">The step</param>
        /// <returns></returns>
        public bool CanRemoveStep(IGrafcetElement step)
        {
            // Only step nodes that belong to this chart can be removed; other element types return
            // false.
            return step is GrafcetNodeStep && Pou.Elements.Contains(step);
        }

        /// <summary>
        /// Check if a transition can be removed
        /// </summary>
        /// <param name="transition">The source transition</param>
        /// <returns></returns>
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
            // Only step nodes can be copied; transitions and forks return false.
            return grafcetElement.ElementType == GrafcetElementType.Identity;
        }

        public bool CanPaste(int row, int column)
        {
            // Pasting needs an element list on the clipboard and a position that is not negative.
            // The 32 limit is not applied here.
            return ClipboardHelper.GetXmlDataFromClipboard<List<IGrafcetElement>>() != null && row >= 0 && column >= 0;
        }

        #endregion

        #region Public Methods

        public GrafcetNodeStep AddStep(int row, int column)
        {
            if (CanAddStep(row, column)) 
            {
                // CanAddStep has just confirmed GetFirstAvailableStep(null) is not null, so
                // reading Value here does not throw unless the free numbers change between the two
                // calls.
                GrafcetNodeStep grafcetNodeStep = new GrafcetNodeStep(row, column, GrafcetHelper.GetFirstAvailableStep(null).Value);
                AddStep(grafcetNodeStep);
                return grafcetNodeStep;
            }

            // Returns null when the cell is invalid or taken or no step number is free, so callers
            // must check the result.
            return null;
        }

        public void AddStep(GrafcetNodeStep grafcetNodeStep)
        {
            if (grafcetNodeStep == null)
            {
                throw new ArgumentNullException("grafcetNodeStep");
            }
            
            // The check is repeated here because this overload can be called directly with a step
            // built elsewhere; if it fails, no transaction is opened and nothing changes.
            if (CanAddStep(grafcetNodeStep.Row, grafcetNodeStep.Column)) 
            {
                // The transaction snapshots the element list before any change, so undo restores
                // the state as it was before the step is added.
                GrafcetControllerChanges.BeginGrafcetTransaction(Pou.Elements.ToList(), Pou.Id, LocalizationResources.GrafcetControllerChangesAddStep);

                // The first step put into an empty chart becomes the initial step; later steps
                // keep whatever IsInitialStep value they already carry.
                if (!Pou.Elements.Any())
                {
                    grafcetNodeStep.IsInitialStep = true;
                }

                StepPouController stepController = CreateController(grafcetNodeStep, true, false, true);
                foreach (var rungController in stepController.Rungs)
                {
                    rungController.UpdatePositionInPou();
                }

                CallStartDrawAction(grafcetNodeStep);

                // The step joins Pou.Elements only after its controller and rungs are set up and
                // the start draw action has run, so validation that follows sees a complete step.
                Pou.Elements.Add(grafcetNodeStep);
                
                // Validation runs after the add so that errors in the program and in every chart
                // controller reflect the new step before the draw action ends.
                ValidateProgram();
                ValidateAllGrafcetController();

                CallEndDrawAction(grafcetNodeStep, true);

                // The closing snapshot is taken after validation, pairing with the opening one so
                // the whole add forms a single undoable change.
                GrafcetControllerChanges.EndGrafcetTransaction(Pou.Elements.ToList(), Pou.Id);
            }
        }

        #endregion
    }
}

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Linq;
    using ModuleProgramTree;
    using OperationParser.Engine;
    using Events;
    using Microsoft.Practices.ServiceLocation;
    using Services;
    using Program.Pou;
    using Program.Pou.IlLadder;
    using Entities;
    using Entities.Events;
    using Entities.Program.Pou;
    using Entities.Program.Pou.IlLadder;
    using Entities.Program.Pou.Grafcet;
    using Services.Program;
    using ProgramValidation;
    using Services.IndexedFunctionBlock;
    using Services.Usages;
    using ModuleProgramWorkspace.Program.Pou.UserFunction;
    using Entities.Program.Pou.UserFunction;
    using Entities.Program.Pou.UserFunctionBlock;
    using ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
    using ProgramValidation.UserFunctionObjectsRelations;

    /// <summary>
    /// Acts as the ProgramWorkspaceController class present in all other modules.
    /// Handles all the activities of Pous in Program workspace viz. add, delete, duplicate, rename, IL and Ladder language switch, organizing Pous.
    /// </summary>
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController, INotifyPropertyChanged
    {
        #region Private Methods

        /// <summary>
        /// Moves pous up or down by updating their index
        /// </summary>
        /// <param name="mastPous">Pous selected to move</param>
        /// <param name="delta">the incrementation constant </param>
        private void MoveMastPous(List<ProgramOrganizationUnits> mastPous, int delta)
        {
            //Unselected the pou to avoid referencing a deallocated one (in the case it is moved from 0 to 0 for instance)
            this.SelectedPouController = null;

            //Update ProgramTreeController
            ModuleProgramTree.ProgramTreeControllerChanges.MovePous(mastPous, delta);

            var mastPousToMove = new List<ProgramOrganizationUnits>();
            // Order by PouIndex so an earlier move in this loop never disturbs a unit still
            // waiting to move: when moving down (delta > 0) the lowest unit goes last, when moving
            // up the highest does. With indexes 2 and 3 and delta +1, unit 3 moves to 4 first,
            // then unit 2 moves to 3.
            mastPousToMove.AddRange(delta > 0 ? mastPous.OrderByDescending(p => p.PouIndex) : mastPous.OrderBy(p => p.PouIndex));

            foreach (var mastPou in mastPousToMove.Where(p => p != null))
            {
                var controllerToMove = this.GetPouController(mastPou);
                ProgramOrganizationUnits pouToSwitch = null;
                int copyCurrentIndex = controllerToMove.Pou.PouIndex;

                // PouIndex is one-based here, because the collection Move further down subtracts 1
                // from both indexes. The upper bound is clamped to the collection count, but
                // nothing here bounds the lower end.
                int newIndex = copyCurrentIndex + delta;
                if (newIndex > this.CurrentProject.SoftwareConfiguration.MastPous.Count)
                {
                    newIndex = this.CurrentProject.SoftwareConfiguration.MastPous.Count;
                }

                // A unit that would stay in place has nothing to swap with, so pouToSwitch stays
                // null.
                if (copyCurrentIndex != newIndex)
                {
                    //the pou to switch does exist
                    pouToSwitch = this.CurrentProject.SoftwareConfiguration.MastPous.FirstOrDefault(p => p.PouIndex == newIndex);
                }

                // The pou to move is an Il/Ladder pou
                if (controllerToMove.Pou is IlLadderPou)
                {
                    // An IL/Ladder unit that would land next to a Grafcet unit jumps over the
                    // whole Grafcet area instead of swapping with one Grafcet unit, which keeps
                    // the Grafcet units together in one block.
                    if (pouToSwitch is GrafcetPou)
                    {
                        // Ladder pou must not be contained by a Grafcet area
                        Point grafcetIndexRange = this.GetGrafcetPouIndexRange();

                        if (delta > 0) // moving down
                        {
                            // Moving down, the IL/Ladder unit takes the index of the last Grafcet
                            // unit. Every Grafcet unit then shifts up by one to fill the gap it
                            // leaves. With Grafcet at 3..5 and the unit at 2, the unit goes to 5
                            // and Grafcet becomes 2..4.
                            pouToSwitch = this.CurrentProject.SoftwareConfiguration.MastPous.First(p => p.PouIndex == grafcetIndexRange.Y);
                            newIndex = pouToSwitch.PouIndex;

                            // Grafcet index range top are changed with minus 1, because motion index of 'Il pou' increased with plus 1
                            foreach (var grafcet in this.CurrentProject.SoftwareConfiguration.MastPous.OfType<GrafcetPou>())
                            {
                                // This shift runs over every Grafcet unit in MastPous, including
                                // pouToSwitch itself, so the area stays contiguous.
                                grafcet.PouIndex = grafcet.PouIndex - 1;
                            }
                        }
                        else
                        {
                            // Moving up, pouToSwitch will the fist pou of grafcet area
                            pouToSwitch = this.CurrentProject.SoftwareConfiguration.MastPous.First(p => p.PouIndex == grafcetIndexRange.X);
                            // Moving up, the unit takes the index of the first Grafcet unit, and
                            // every Grafcet unit shifts down by one. With Grafcet at 3..5 and the
                            // unit at 6, the unit goes to 3 and Grafcet becomes 4..6.
                            newIndex = pouToSwitch.PouIndex;

                            // Grafcet index range top are changed with plus 1, because motion index of 'Il pou' increased with minus 1
                            foreach (var grafcet in this.CurrentProject.SoftwareConfiguration.MastPous.OfType<GrafcetPou>())
                            {
                                grafcet.PouIndex = grafcet.PouIndex + 1;
                            }
                        }
                    }
                    else
                    {
                        // On an ordinary swap the neighbour takes the old index. If newIndex was
                        // clamped past the end there is no neighbour, so only the moved unit's
                        // index changes.
                        if (pouToSwitch != null)
                        {
                            pouToSwitch.PouIndex = copyCurrentIndex;
                        }
                    }

                    // The moved unit is always given newIndex, whichever branch computed it.
                    controllerToMove.Pou.PouIndex = newIndex;
                }
                else
                {
                    // Le pou to move is GrafcetPou
                    // Ladder or Grafcet pou can be switched outside Grafcet area
                    if (pouToSwitch is IlLadderPou)
                    {
                        // Move out GrafcetPou
                        Point grafcetIndexRange = this.GetGrafcetPouIndexRange();

                        // A Grafcet unit does not cross its neighbour. Instead the neighbouring
                        // IL/Ladder unit is carried to the other end of the Grafcet area, and the
                        // whole area shifts by one. copyCurrentIndex and newIndex are rewritten to
                        // describe that neighbour's move, so the collection Move below relocates
                        // the neighbour, not the Grafcet unit.
                        if (delta > 0) // moving down
                        {
                            copyCurrentIndex = pouToSwitch.PouIndex;
                            // Moving down, the IL/Ladder neighbour below the area goes to the
                            // area's first index, and all Grafcet units shift down by one. With
                            // Grafcet at 3..5 and the Ladder at 6, the Ladder goes to 3 and
                            // Grafcet becomes 4..6.
                            newIndex = grafcetIndexRange.X;

                            pouToSwitch.PouIndex = grafcetIndexRange.X;
                            foreach (var grafcet in this.CurrentProject.SoftwareConfiguration.MastPous.OfType<GrafcetPou>())
                            {
                                grafcet.PouIndex = grafcet.PouIndex + 1;
                            }
                        }
                        else
                        {
                            // Moving up, pouToSwitch goes to the end of the grafcet area
                            copyCurrentIndex = pouToSwitch.PouIndex;
                            // Moving up, the IL/Ladder neighbour above the area goes to the area's
                            // last index, and all Grafcet units shift up by one. With the Ladder
                            // at 2 and Grafcet at 3..5, the Ladder goes to 5 and Grafcet becomes
                            // 2..4.
                            newIndex = grafcetIndexRange.Y;

                            pouToSwitch.PouIndex = grafcetIndexRange.Y;
                            foreach (var grafcet in this.CurrentProject.SoftwareConfiguration.MastPous.OfType<GrafcetPou>())
                            {
                                grafcet.PouIndex = grafcet.PouIndex - 1;
                            }
                        }
                    }
                    else
                    {
                        // Standard and monoline Pou swich
                        if (pouToSwitch != null)
                        {
                            // Between two Grafcet units this is a plain swap. If there is no
                            // neighbour, nothing changes, and the Move below is then a no-op or a
                            // move to itself.
                            pouToSwitch.PouIndex = copyCurrentIndex;
                            controllerToMove.Pou.PouIndex = newIndex;
                        }
                    }
                }

                // Switch observable collection element
                this.CurrentProject.SoftwareConfiguration.MastPous.Move(copyCurrentIndex - 1, newIndex - 1);
            }

            // Reselect every moved unit after the index changes, because the selection was cleared
            // at the start.
            foreach (var mastPou in mastPous)
            {
                this.SelectPou(this.GetPouController(mastPou.Id), true);
            }

            // Moving units can change the label and subroutine order and the rung relations, so
            // those checks run again.
            this.ProgramValidationService.ValidationProgram(ValidationTypes.LabelOrSubroutine | ValidationTypes.PouAndRung);
        }

        /// <summary>
        /// Gets the grafcet Pou index range.
        /// </summary>
        /// <returns>the starting and ending index of the grafcet area</returns>
        private Point GetGrafcetPouIndexRange()
        {
            // Grafcet area is area between first and the last GrafcetPou in MastPous collection
            // Only Grafcet Pous can be in this area
            // Standard Il or Ladder Pou must not be in
            var result = new Point(0, 0);

            // If there is no Grafcet unit the range stays (0, 0). Min and Max would throw on an
            // empty sequence, which is why they are guarded here.
            if (this.CurrentProject.SoftwareConfiguration.MastPous.OfType<GrafcetPou>().Any())
            {
                // Get the index of the first grafcet Pou
                result.X = this.CurrentProject.SoftwareConfiguration.MastPous.OfType<GrafcetPou>().Min(e => e.PouIndex);

                // Get the index of the last grafcet Pou
                result.Y = this.CurrentProject.SoftwareConfiguration.MastPous.OfType<GrafcetPou>().Max(e => e.PouIndex);
            }

            // X and Y are inclusive one-based PouIndex values of the first and last Grafcet unit.
            return result;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a rung to the specified Pou.
        /// </summary>
        /// <param name="pouId">The Pou identity.</param>
        /// <invariant>
        /// Parameters are NOT null.
        /// Pou is an instance of IlLadderPou.
        /// </invariant>
        public void AddRung(Guid pouId)
        {
            // An id of a unit that is missing or not IL/Ladder is silently ignored.
            var pouController = this.GetPouController(pouId) as IlLadderController;

            if (pouController != null)
            {
                // Passing the current rung count as the index appends the new rung at the end.
                var rungIndex = pouController.Rungs.Count;
                // The unit is selected before the rung is added, so the new rung appears in the
                // visible unit.
                this.SelectedPouController = pouController;
                pouController.AddNewRung(null, rungIndex, false, false);
            }
        }

        /// <summary>
        /// Adds a rung to the specified Pou.
        /// </summary>
        /// <param name="rungEntity">the rung entity</param>
        /// <param name="pouId">The Pou identity.</param>
        /// <param name="index">The rung index.</param>
        /// <invariant>
        /// Parameters are NOT null.
        /// Pou is an instance of IlLadderPou.
        /// </invariant>
        public void AddRung(RungEntity rungEntity, Guid pouId, int index)
        {
            var pouController = this.GetPouController(pouId) as IlLadderController;
            if (pouController != null)
            {
                pouController.AddNewRung(rungEntity, index, false, false);
            }
        }

        /// <summary>
        /// Removes a rung from the specified Pou.
        /// </summary>
        /// <param name="rungEntity">The rung controller.</param>
        /// <param name="pouId">The pou Id.</param>
        public void RemoveRung(RungEntity rungEntity, Guid pouId)
        {
            var pouController = this.GetPouController(pouId) as IlLadderController;
            if (pouController != null)
            {
                pouController.DeleteRung(rungEntity, true);
            }
        }

        /// <summary>
        /// Moves up a list of rungs with specified rung entities.
        /// </summary>
        /// <param name="rungEntities">Rungs to be moved.</param>
        /// <param name="pouId">Id of the Pou containing the rungs.</param>
        public void MoveUpRungs(List<RungEntity> rungEntities, Guid pouId)
        {
            var pouController = this.GetPouController(pouId) as IlLadderController;
            if (pouController != null)
            {
                pouController.MoveRungsUp(rungEntities);
            }
        }

        /// <summary>
        /// Moves down a list of rungs with specified rung entities.
        /// </summary>
        /// <param name="rungEntities">Rungs to be moved.</param>
        /// <param name="pouId">Id of the Pou containing the rungs.</param>
        public void MoveDownRungs(List<RungEntity> rungEntities, Guid pouId)
        {
            var pouController = this.GetPouController(pouId) as IlLadderController;
            if (pouController != null)
            {
                pouController.MoveRungsDown(rungEntities);
            }
        }

        /// <summary>
        /// Reloads the POUs after importing a project
        /// </summary>
        /// <param name="pousDictionary">the POUs to reload.</param>
        public void ReloadPous(Dictionary<ProgramOrganizationUnits, Tuple<int, int>> pousDictionary)
        {
            // The selection is kept by id, because the unit objects are recreated below and the
            // old references would be stale.
            Guid? selectedPouId = null;
            if (this.SelectedPouController != null)
            {
                selectedPouId = this.SelectedPouController.Pou.Id;
            }

            // Unsubscribe all user functions (UF/UFB) code generation handler before any update in POU collection to
            // avoid too many UFB generation.
            var iceMgr = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
            // Handlers are unsubscribed before the collections are cleared, so that removing and
            // adding units does not trigger user function generation for each change.
            iceMgr.PlcObjects.UnsubscribeAllUserFunctionHandlers();

            // ResetProject runs before the collections are cleared.
            this.ResetProject();
            this.CurrentProject.SoftwareConfiguration.MastPous.Clear();
            this.CurrentProject.SoftwareConfiguration.PeriodicPous.Clear();
            this.CurrentProject.SoftwareConfiguration.EventPous.Clear();
            this.CurrentProject.SoftwareConfiguration.FreePous.Clear();
            this.CurrentProject.SoftwareConfiguration.UserFunctionPous.Clear();
            this.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Clear();

            // Each Tuple holds the unit's index in Item1 and its column count in Item2. Item1 is
            // only used for IL/Ladder units that go to MastPous.
            foreach (var pouContent in pousDictionary)
            {
                int motIndex = pouContent.Value.Item1;
                int columnCount = pouContent.Value.Item2;

                var pou = pouContent.Key as IlLadderPou;
                var periodicPou = pouContent.Key as PeriodicPou;
                var eventPou = pouContent.Key as EventPou;
                var freePou = pouContent.Key as FreePou;
                var userFunctionPou = pouContent.Key as UserFunctionPou;
                var userFunctionBlockPou = pouContent.Key as UserFunctionBlockPou;
                // The more specific types are tested before IlLadderPou. A unit that matches none
                // of these types is dropped.
                if (periodicPou != null)
                {
                    // Each unit is rebuilt as a new instance that keeps its original Id, so
                    // lookups by id still work after the reload.
                    CurrentProject.SoftwareConfiguration.PeriodicPous.Add(new PeriodicPou(periodicPou, periodicPou.Id) { ColumnCount = columnCount });
                }
                else if (eventPou != null)
                {
                    CurrentProject.SoftwareConfiguration.EventPous.Add(new EventPou(eventPou, eventPou.Id) { ColumnCount = columnCount });
                }
                else if (freePou != null)
                {
                    CurrentProject.SoftwareConfiguration.FreePous.Add(new FreePou(freePou, freePou.Id) { ColumnCount = columnCount });
                }
                else if (userFunctionBlockPou != null)
                {
                    CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Add(new UserFunctionBlockPou(userFunctionBlockPou, userFunctionBlockPou.Id, CurrentProject.ManagementLevel) { ColumnCount = columnCount });
                }
                else if (userFunctionPou != null)
                {
                    CurrentProject.SoftwareConfiguration.UserFunctionPous.Add(new UserFunctionPou(userFunctionPou, userFunctionPou.Id) { ColumnCount = columnCount });
                }
                else if (pou != null)
                {
                    CurrentProject.SoftwareConfiguration.MastPous.Add(new IlLadderPou(pou, pou.Id, motIndex) { ColumnCount = columnCount });
                }
            }

            // Subscribe UF/UFB generation handlers again after UF/UFB fully updated.
            iceMgr.PlcObjects.SubscribeAllUserFunctionHandlers();

            // Controllers are rebuilt from the refilled collections.
            this.InitializeProject(false);
            this.DisplayIlAndLadderWithSymbols();

            // If the unit that was selected no longer exists, or nothing was selected, the
            // selection is left as InitializeProject set it.
            var mastController = this._pouControllers.FirstOrDefault(p => p.Pou.Id == selectedPouId);
            if (mastController != null)
            {
                this.SelectedPouController = mastController;
            }
        }

        /// <summary>
        /// Copies the rungs.
        /// </summary>
        /// <param name="rungControllers">Rungs to copy.</param>
        public void CopyRungs(ObservableCollection<RungController> rungControllers)
        {
            // The rungs go through the static CopyRungs of the IL/Ladder controller, so they can
            // later be pasted into any unit.
            IlLadderController.CopyRungs(this.CurrentProject, rungControllers.ToList());
        }

        /// <summary>
        /// Pastes the copied rungs into a POU.
        /// </summary>
        /// <param name="pouId">POU to paste into</param>
        /// <param name="index">index of the rung</param>
        public void PasteRungs(Guid pouId, int index = -1)
        {
            var ladderController = this.GetPouController(pouId) as IlLadderController;
            if (ladderController != null)
            {
                // An index of -1 is passed on unchanged to PasteRungs.
                ladderController.PasteRungs(index);
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when new project is loading.
        /// </summary>
        /// <param name="sender">The send.</param>
        /// <param name="e">The <see cref="ProjectLoadedEventArgs"/> instance containing the event data.</param>
        protected override void OnCurrentProjectLoading(object sender, ProjectLoadedEventArgs e)
        {
            base.OnCurrentProjectLoading(sender, e);

            //Reset RisingFalling handler
            var risingFallingHandler = ServiceLocator.Current.GetInstance<IRisingFallingHandler>() as RisingFallingHandler;
            // The as-cast assumes the registered handler is a RisingFallingHandler. Any other type
            // gives null, and this call then throws.
            risingFallingHandler.ProjectDescriptorOnNewProjectLoading(sender, e);

            //Disconnection needs to be done before resetting the current project
            if (this.AttachedView != null && this.AttachedView.ConnectionControllerInstance != null)
            {
                // The view's handlers are unsubscribed first, so that clearing units does not
                // reach the connection controller.
                this.AttachedView.ConnectionControllerInstance.UnsubscribeProgramWorkspaceHandlers();

                // An upload keeps the live connection. Other loads disconnect and also stop the
                // simulator process.
                if (!e.FromUpload && this.ApplicationContext.IsConnected)
                {
                    this.AttachedView.ConnectionControllerInstance.Disconnect(true, false, null);
                    this.AttachedView.ConnectionControllerInstance.KillSimulatorProcess();
                }
            }

            //keep this before importing xml data
            this.ResetProject();

            //Disable the validation
            ProgramValidationService.DisableValidation = true;

            // Suspend indexed <see cref="Business.Services.IndexedFunctionBlock.IIndexedFunctionBlockService"/> before clear pous
            // to avoid too many calls of indice update and undo push on pous exported from catalog as FBC
            // after reloading all pous.
            ServiceLocator.Current.GetInstance<IIndexedFunctionBlockService>().SuspendService();
            // Every dependent service is suspended while the units are cleared, so that removing
            // each unit does not trigger updates.
            ServiceLocator.Current.GetInstance<IProgramUsagesService>().SuspendService();
            ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().SuspendService();
            ServiceLocator.Current.GetInstance<IRisingFallingHandler>().SuspendService();

            // Collection change handlers are detached before ClearPous, so that clearing does not
            // cause per-unit reactions.
            this.UnsubcribePousCollectionChanged();
            this.ClearPous();

            // Services resume in the reverse order of suspension.
            ServiceLocator.Current.GetInstance<IRisingFallingHandler>().ResumeService();
            ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().ResumeService();
            ServiceLocator.Current.GetInstance<IProgramUsagesService>().ResumeService();
            ServiceLocator.Current.GetInstance<IIndexedFunctionBlockService>().ResumeService();

            //Enable the validation
            ProgramValidationService.DisableValidation = false;
            // The services are cleaned after validation is enabled again, so they start the new
            // project with no state from the old one.
            ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().CleanService();
            ServiceLocator.Current.GetInstance<IProgramUsagesService>().CleanService();

            ServiceLocator.Current.GetInstance<IUserFunctionObjectsRelation>().CleanService();
            ServiceLocator.Current.GetInstance<IIndexedFunctionBlockService>().CleanService();

            //Reset InstructionParserEngine (Instruction cache)
            InstructionParserEngine engine = ServiceLocator.Current.GetInstance<IInstructionParserEngine>() as InstructionParserEngine;
            // The as-cast assumes the registered engine is an InstructionParserEngine. A different
            // registration gives null here.
            engine.ProjectDescriptorOnNewProjectLoading(sender, e);
        }
        #endregion
    }
}

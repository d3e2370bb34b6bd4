namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
    using Microsoft.Practices.ServiceLocation;

    #endregion

    /// <summary>
    /// Program tree change controller
    /// </summary>
    public class ProgramTreeControllerChanges : ControllerChanges
    {
        /// <summary>
        /// Add user function pou transaction instance
        /// </summary>
        private static UndoRedoTransaction _addUserFunctionPouTransaction;

        #region Add a user function pou

        /// <summary>
        /// Begins the add user function pou.
        /// </summary>
        public static void BeginAddUserFunctionPou()
        {
            // The transaction is kept in a static field between Begin and End. Add calls made
            // before Begin, or after End, dereference null. Overlapping Begin calls replace the
            // pending transaction.
            _addUserFunctionPouTransaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesAddUserFunctionPou);
        }

        /// <summary>
        /// Adds the user function pou.
        /// </summary>
        /// <param name="userFunctionEntity">The user function pou instance.</param>
        /// <param name="index">The index.</param>
        public static void AddUserFunctionPou(UserFunctionPou userFunctionEntity, int index)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => userFunctionEntity);

            // Create action
            _addUserFunctionPouTransaction.AddChange(UndoAddUserFunctionPou, RedoAddUserFunctionPou, new Dictionary<string, object> { { "pouEntity", userFunctionEntity }, { "index", index } });
        }

        /// <summary>
        /// Ends the add user function pou.
        /// </summary>
        public static void EndAddUserFunctionPou()
        {
            // Commit records the collected changes as one undo step. Clearing the field afterwards
            // means a later Add without a new Begin fails instead of adding to a committed
            // transaction.
            _addUserFunctionPouTransaction.Commit();
            _addUserFunctionPouTransaction = null;
        }

        /// <summary>
        /// The undo action for add user function pou method.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoAddUserFunctionPou(ReversibleChange action)
        {
            UndoAddUserFunctionPouAction(action.GetFromContext<UserFunctionPou>("pouEntity"));
        }

        /// <summary>
        /// The redo action for add user function pou method.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoAddUserFunctionPou(ReversibleChange action)
        {
            // PouIndex is read from the stored entity, not from the "index" context value. Redo
            // therefore reinserts at the position the pou records about itself. The action
            // subtracts 1, so PouIndex 1 goes to position 0.
            RedoAddUserFunctionPouAction(action.GetFromContext<UserFunctionPou>("pouEntity"), false, action.GetFromContext<UserFunctionPou>("pouEntity").PouIndex);
        }

        /// <summary>
        /// Redo the add user function pou action.
        /// </summary>
        /// <param name="userFunctionPou"> The user function pou to re-add.</param>
        /// <param name="keepCopy">If true, copy is preserved</param>
        /// <param name="index">The index.</param>
        internal static void RedoAddUserFunctionPouAction(UserFunctionPou userFunctionPou, bool keepCopy, int index)
        {
            if (userFunctionPou != null)
            {
                // Prepare, Add and Finalize must bracket the insertion with the same index and
                // count (one pou here). The undo path uses its own Prepare and Finalize pair in
                // the same way.
                ControllerChanges.ProgramController.PrepareUserFunctionPouAdding(index - 1, 1);
                ControllerChanges.ProgramController.AddUserFunctionPou(userFunctionPou, userFunctionPou.LanguageType, index - 1);
                ControllerChanges.ProgramController.FinalizeUserFunctionPouAdding(index - 1, 1);
                ControllerChanges.SetCurrentPouFromId(userFunctionPou.Id);

                if (userFunctionPou.RungEntities.Any())
                {
                    ControllerChanges.SetCurrentRungFromId(userFunctionPou.RungEntities.First().Id);
                }

                ControllerChanges.ProgramValidationService.RunMainValidation();
            }
        }

        /// <summary>
        /// Undo the add user function pou action.
        /// </summary>
        /// <param name="userFunctionPou">The user function pou to remove.</param>
        /// <param name="needValidation">If true, the method launch a validation of programs</param>
        internal static void UndoAddUserFunctionPouAction(UserFunctionPou userFunctionPou, bool needValidation = true)
        {
            if (userFunctionPou != null)
            {
                // The index is captured before the delete, because afterwards the pou is no longer
                // in the list. IndexOf returns -1 if the pou is already absent, and -1 is then
                // passed to Prepare and Finalize.
                int index = ControllerChanges.CurrentProject.SoftwareConfiguration.UserFunctionPous.IndexOf(userFunctionPou);
                ControllerChanges.ProgramController.PrepareUserFunctionRemoving(index, 1);
                ControllerChanges.ProgramController.DeleteUserFunctionPou(userFunctionPou);
                ControllerChanges.ProgramController.FinalizeUserFunctionRemoving(index, 1);

                // When the list is empty after the removal, the current pou selection is left as
                // it was.
                if (ControllerChanges.CurrentProject.SoftwareConfiguration.UserFunctionPous.Any())
                {
                    ControllerChanges.SetCurrentPouFromId(ControllerChanges.CurrentProject.SoftwareConfiguration.UserFunctionPous.First().Id);
                }

                if (needValidation)
                {
                    ControllerChanges.ProgramValidationService.RunMainValidation();
                }
            }
        }
        #endregion

        /// <summary>
        /// Add user function block transaction instance
        /// </summary>
        private static UndoRedoTransaction _addUserFunctionBlockTransaction;

        #region Add a user function block

        /// <summary>
        /// Begins the add user function block.
        /// </summary>
        public static void BeginAddUserFunctionBlock()
        {
            _addUserFunctionBlockTransaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesAddUserFunctionBlock);
        }

        /// <summary>
        /// Adds the user function block.
        /// </summary>
        /// <param name="userFunctionEntity">The user function block entity.</param>
        /// <param name="index">The index.</param>
        public static void AddUserFunctionBlock(UserFunctionBlockPou userFunctionEntity, int index)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => userFunctionEntity);

            // Create action
            _addUserFunctionBlockTransaction.AddChange(UndoAddUserFunctionBlockPou, RedoAddUserFunctionBlockPou, new Dictionary<string, object> { { "pouEntity", userFunctionEntity }, { "index", index } });
        }

        /// <summary>
        /// Ends the add user function block.
        /// </summary>
        public static void EndAddUserFunctionBlock()
        {
            _addUserFunctionBlockTransaction.Commit();
            _addUserFunctionBlockTransaction = null;
        }

        /// <summary>
        /// The undo action for add user function block pou method.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoAddUserFunctionBlockPou(ReversibleChange action)
        {
            // Undo of an add deletes the stored instance and runs validation, because
            // needValidation defaults to true.
            UndoAddUserFunctionBlockAction(action.GetFromContext<UserFunctionBlockPou>("pouEntity"));
        }

        /// <summary>
        /// The redo action for add user function block pou method.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoAddUserFunctionBlockPou(ReversibleChange action)
        {
            // The same PouIndex-based reinsertion as for user functions, with the action
            // subtracting 1.
            RedoAddUserFunctionBlockAction(action.GetFromContext<UserFunctionBlockPou>("pouEntity"), false, action.GetFromContext<UserFunctionBlockPou>("pouEntity").PouIndex);
        }

        /// <summary>
        /// Redo the add user function block action.
        /// </summary>
        /// <param name="userFunctionPou"> The user function pou to re-add.</param>
        /// <param name="keepCopy">If true, copy is preserved</param>
        /// <param name="index">The index.</param>
        internal static void RedoAddUserFunctionBlockAction(UserFunctionBlockPou userFunctionPou, bool keepCopy, int index)
        {
            if (userFunctionPou != null)
            {
                ControllerChanges.ProgramController.PrepareUserFunctionBlockPouAdding(index - 1, 1);
                // Actions on user function block objects are delayed across the add and run in one
                // batch afterwards. Initialize must come before the add and Execute after it, both
                // inside the Prepare/Finalize bracket.
                ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.InitializeDelayedUserFunctionBlockActions();
                ControllerChanges.ProgramController.AddUserFunctionBlockPou(userFunctionPou, userFunctionPou.LanguageType, index - 1);
                ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ExecuteDelayedUserFunctionBlockActions();
                ControllerChanges.ProgramController.FinalizeUserFunctionBlockPouAdding(index - 1, 1);
                ControllerChanges.SetCurrentPouFromId(userFunctionPou.Id);

                if (userFunctionPou.RungEntities.Any())
                {
                    ControllerChanges.SetCurrentRungFromId(userFunctionPou.RungEntities.First().Id);
                }

                ControllerChanges.ProgramValidationService.RunMainValidation();
            }
        }

        /// <summary>
        /// Undoes the add user function block action.
        /// </summary>
        /// <param name="userFunctionPou">The user function pou to remove.</param>
        /// <param name="needValidation">If true, the method launch a validation of programs</param>
        internal static void UndoAddUserFunctionBlockAction(UserFunctionBlockPou userFunctionPou, bool needValidation = true)
        {
            if (userFunctionPou != null)
            {
                int index = ControllerChanges.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.IndexOf(userFunctionPou);
                ControllerChanges.ProgramController.PrepareUserFunctionBlockRemoving(index, 1);
                // The delete is wrapped in the same delayed-action bracket as the add path.
                // Otherwise block-related updates would run one by one in the middle of the
                // removal.
                ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.InitializeDelayedUserFunctionBlockActions();
                ControllerChanges.ProgramController.DeleteUserFunctionBlockPou(userFunctionPou);
                ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ExecuteDelayedUserFunctionBlockActions();
                ControllerChanges.ProgramController.FinalizeUserFunctionBlockRemoving(index, 1);

                if (ControllerChanges.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Any())
                {
                    ControllerChanges.SetCurrentPouFromId(ControllerChanges.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.First().Id);
                }

                if (needValidation)
                {
                    ControllerChanges.ProgramValidationService.RunMainValidation();
                }
            }
        }
        #endregion

        /// <summary>
        /// Add mast pou transaction instance
        /// </summary>
        private static UndoRedoTransaction _addMastPouTransaction;

        #region Add a mast pou

        /// <summary>
        /// Begins the add mast pou.
        /// </summary>
        public static void BeginAddMastPou()
        {
            _addMastPouTransaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesAddPou);
        }

        /// <summary>
        /// Adds the mast pou.
        /// </summary>
        /// <param name="mastPouEntity">The mast pou entity.</param>
        /// <param name="index">The index.</param>
        public static void AddMastPou(IlLadderPou mastPouEntity, int index)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => mastPouEntity);

            // Create action
            _addMastPouTransaction.AddChange(UndoAddMastPou, RedoAddMastPou, new Dictionary<string, object> { { "pouEntity", mastPouEntity }, { "index", index } });
        }

        /// <summary>
        /// Ends the add mast pou.
        /// </summary>
        public static void EndAddMastPou()
        {
            _addMastPouTransaction.Commit();
            _addMastPouTransaction = null;
        }

        /// <summary>
        /// The undo action for add mast pou method.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoAddMastPou(ReversibleChange action)
        {
            UndoAddMastPouAction(action.GetFromContext<IlLadderPou>("pouEntity"));
        }

        /// <summary>
        /// The redo action for add mast pou method.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoAddMastPou(ReversibleChange action)
        {
            // This caller subtracts 1 here, and RedoAddMastPouAction uses the index as given. The
            // other Redo*Pou callers pass PouIndex unchanged and subtract 1 inside the action.
            // Both routes end at the same position: PouIndex 3 gives position 2. When changing
            // either side, keep the subtraction on exactly one side.
            RedoAddMastPouAction(action.GetFromContext<IlLadderPou>("pouEntity"), false, action.GetFromContext<IlLadderPou>("pouEntity").PouIndex - 1);
        }

        /// <summary>
        /// Redo the add mast pou action.
        /// </summary>
        /// <param name="mastPouEntity"> The mast pou to re-add.</param>
        /// <param name="keepCopy">If true, copy is preserved</param>
        /// <param name="index"> The index.</param>
        internal static void RedoAddMastPouAction(IlLadderPou mastPouEntity, bool keepCopy, int index = -1)
        {
            if (mastPouEntity != null)
            {
                // The index is passed unchanged. The default of -1 comes from callers that supply
                // no position.
                ControllerChanges.ProgramController.AddIlLadderMastPou(mastPouEntity, mastPouEntity.LanguageType, index);
                ControllerChanges.SetCurrentPouFromId(mastPouEntity.Id);

                if (mastPouEntity.RungEntities.Any())
                {
                    ControllerChanges.SetCurrentRungFromId(mastPouEntity.RungEntities.First().Id);
                }

                ControllerChanges.ProgramValidationService.RunMainValidation();
            }
        }

        /// <summary>
        /// Undo the add mast pou action.
        /// </summary>
        /// <param name="mastPouEntity">The mast pou to remove.</param>
        /// <param name="needValidation">If true, the method launch a validation of programs</param>
        internal static void UndoAddMastPouAction(IlLadderPou mastPouEntity, bool needValidation = true)
        {
            if (mastPouEntity != null)
            {
                ControllerChanges.ProgramController.DeleteMastPou(mastPouEntity);

                if (ControllerChanges.CurrentProject.SoftwareConfiguration.MastPous.Any())
                {
                    // After a mast pou is removed, the first remaining mast pou becomes current.
                    ControllerChanges.SetCurrentPouFromId(ControllerChanges.CurrentProject.SoftwareConfiguration.MastPous.First().Id);
                }

                if (needValidation)
                {
                    ControllerChanges.ProgramValidationService.RunMainValidation();
                }
            }
        }
        #endregion

        /// <summary>
        /// Add free pou transaction instance
        /// </summary>
        private static UndoRedoTransaction _addFreePouTransaction;

        #region Add a free pou

        /// <summary>
        /// Begins the add free pou.
        /// </summary>
        public static void BeginAddFreePou()
        {
            _addFreePouTransaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesAddFreePou);
        }

        /// <summary>
        /// Adds the free pou.
        /// </summary>
        /// <param name="freePouEntity">The free pou entity.</param>
        /// <param name="index">The index.</param>
        public static void AddFreePou(FreePou freePouEntity, int index)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => freePouEntity);

            // Create action
            _addFreePouTransaction.AddChange(UndoAddFreePou, RedoAddFreePou, new Dictionary<string, object> { { "pouEntity", freePouEntity }, { "index", index } });
        }

        /// <summary>
        /// Ends the add free pou.
        /// </summary>
        public static void EndAddFreePou()
        {
            _addFreePouTransaction.Commit();
            _addFreePouTransaction = null;
        }

        /// <summary>
        /// The undo action for add free pou method.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoAddFreePou(ReversibleChange action)
        {
            UndoAddFreePouAction(action.GetFromContext<FreePou>("pouEntity"));
        }

        /// <summary>
        /// The redo action for add free pou method.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoAddFreePou(ReversibleChange action)
        {
            RedoAddFreePouAction(action.GetFromContext<FreePou>("pouEntity"), false, action.GetFromContext<FreePou>("pouEntity").PouIndex);
        }

        /// <summary>
        /// Redo the add free pou action.
        /// </summary>
        /// <param name="freePouEntity">The free pou to re-add.</param>
        /// <param name="keepCopy">If true, copy is preserved</param>
        /// <param name="index">The index.</param>
        internal static void RedoAddFreePouAction(FreePou freePouEntity, bool keepCopy, int index)
        {
            if (freePouEntity != null)
            {
                // A new FreePou is built with the same Id rather than inserting the stored entity.
                // The entity kept in the undo context is left unchanged for a later redo, and
                // selection by Id still finds the inserted copy.
                FreePou pou = new FreePou(freePouEntity, freePouEntity.Id);

                ControllerChanges.ProgramController.AddFreePou(pou, pou.LanguageType, index - 1);
                ControllerChanges.SetCurrentPouFromId(pou.Id);

                if (pou.RungEntities.Any())
                {
                    ControllerChanges.SetCurrentRungFromId(pou.RungEntities.First().Id);
                }

                ControllerChanges.ProgramValidationService.RunMainValidation();
            }
        }

        /// <summary>
        /// Undo the add free pou action.
        /// </summary>
        /// <param name="freePouEntity">The free pou to remove.</param>
        /// <param name="needValidation">If true, the method launch a validation of programs</param>
        internal static void UndoAddFreePouAction(FreePou freePouEntity, bool needValidation = true)
        {
            if (freePouEntity != null)
            {
                ControllerChanges.ProgramController.DeleteFreePou(freePouEntity);

                if (ControllerChanges.CurrentProject.SoftwareConfiguration.FreePous.Any())
                {
                    ControllerChanges.SetCurrentPouFromId(ControllerChanges.CurrentProject.SoftwareConfiguration.FreePous.First().Id);
                }

                if (needValidation)
                {
                    ControllerChanges.ProgramValidationService.RunMainValidation();
                }
            }
        }
        #endregion

        /// <summary>
        /// Add fast pou transaction instance
        /// </summary>
        private static UndoRedoTransaction _addFastPouTransaction;

        #region Add a fast pou

        /// <summary>
        /// Begins the add fast pou.
        /// </summary>
        public static void BeginAddFastPou()
        {
            _addFastPouTransaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesAddFreePouToFastTask);
        }

        /// <summary>
        /// Adds the fast pou.
        /// </summary>
        /// <param name="periodicPouEntity">The periodic pou entity.</param>
        public static void AddFastPou(PeriodicPou periodicPouEntity)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => periodicPouEntity);

            // Create action
            _addFastPouTransaction.AddChange(UndoAddFastPou, RedoAddFastPou, new Dictionary<string, object> { { "pouEntity", periodicPouEntity } });
        }

        /// <summary>
        /// Ends the add fast pou.
        /// </summary>
        public static void EndAddFastPou()
        {
            _addFastPouTransaction.Commit();
            _addFastPouTransaction = null;
        }

        /// <summary>
        /// The undo action for add fast pou method.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoAddFastPou(ReversibleChange action)
        {
            UndoAddFastPouAction(action.GetFromContext<PeriodicPou>("pouEntity"));
        }

        /// <summary>
        /// The redo action for add fast pou method.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoAddFastPou(ReversibleChange action)
        {
            RedoAddFastPouAction(action.GetFromContext<PeriodicPou>("pouEntity"), false);
        }

        /// <summary>
        /// Redo the add fast pou action.
        /// </summary>
        /// <param name="periodicPouEntity">The periodic pou to re-add.</param>
        /// <param name="keepCopy">If true, copy is preserved</param>
        internal static void RedoAddFastPouAction(PeriodicPou periodicPouEntity, bool keepCopy)
        {
            if (periodicPouEntity != null)
            {
                // A copy is inserted under the original Id, so the context entity can be replayed
                // on every redo.
                PeriodicPou pou = new PeriodicPou(periodicPouEntity, periodicPouEntity.Id);
                ControllerChanges.ProgramController.AddFastPou(pou, pou.LanguageType);
                ControllerChanges.SetCurrentPouFromId(pou.Id);

                if (pou.RungEntities.Any())
                {
                    ControllerChanges.SetCurrentRungFromId(pou.RungEntities.First().Id);
                }

                ControllerChanges.ProgramValidationService.RunMainValidation();
            }
        }

        /// <summary>
        /// Undo the add fast pou action.
        /// </summary>
        /// <param name="periodicPouEntity">The periodic pou to remove.</param>
        /// <param name="needValidation">If true, the method launch a validation of programs</param>
        internal static void UndoAddFastPouAction(PeriodicPou periodicPouEntity, bool needValidation = true)
        {
            if (periodicPouEntity != null)
            {
                ControllerChanges.ProgramController.DeleteFastPou(periodicPouEntity);

                // After removing a fast-task pou, selection falls back to the first free pou, not
                // the first periodic pou. With no free pous left, the selection is not changed.
                if (ControllerChanges.CurrentProject.SoftwareConfiguration.FreePous.Any())
                {
                    ControllerChanges.SetCurrentPouFromId(ControllerChanges.CurrentProject.SoftwareConfiguration.FreePous.First().Id);
                }

                if (needValidation)
                {
                    ControllerChanges.ProgramValidationService.RunMainValidation();
                }
            }
        }
        #endregion

        /// <summary>
        /// Add event pou transaction instance
        /// </summary>
        private static UndoRedoTransaction _addEventPouTransaction;

        #region Add an event pou

        /// <summary>
        /// Begins the add event pou.
        /// </summary>
        public static void BeginAddEventPou()
        {
            _addEventPouTransaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesAddFreePouToEvent);
        }

        /// <summary>
        /// Adds the event pou in transaction.
        /// </summary>
        /// <param name="eventPouEntity">The event pou entity.</param>
        /// <param name="address">The address.</param>
        public static void AddEventPou(EventPou eventPouEntity, string address)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => eventPouEntity);

            // Create action, 2 parameters to add
            _addEventPouTransaction.AddChange(UndoAddEventPou, RedoAddEventPou, new Dictionary<string, object> { { "pouEntity", eventPouEntity }, { "address", address } });
        }

        /// <summary>
        /// Ends the add event pou.
        /// </summary>
        public static void EndAddEventPou()
        {
            _addEventPouTransaction.Commit();
            _addEventPouTransaction = null;
        }

        /// <summary>
        /// The undo action for add event pou.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoAddEventPou(ReversibleChange action)
        {
            UndoAddEventPouAction(action.GetFromContext<EventPou>("pouEntity"), action.GetFromContext<string>("address"));
        }

        /// <summary>
        /// The redo action for add event pou.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoAddEventPou(ReversibleChange action)
        {
            RedoAddEventPouAction(action.GetFromContext<EventPou>("pouEntity"), action.GetFromContext<string>("address"), false);
        }

        /// <summary>
        /// Redo the add event pou action.
        /// </summary>
        /// <param name="eventPouEntity">The event pou entity.</param>
        /// <param name="address">The address of the event pou</param>
        /// <param name="keepCopy">If true, copy is preserved</param>
        internal static void RedoAddEventPouAction(EventPou eventPouEntity, string address, bool keepCopy)
        {
            if (eventPouEntity != null)
            {
                // A copy is inserted under the original Id. The address comes from the transaction
                // context, not from the pou.
                EventPou pou = new EventPou(eventPouEntity, eventPouEntity.Id);
                ControllerChanges.ProgramController.AddEventPou(pou, pou.LanguageType, address);
                ControllerChanges.SetCurrentPouFromId(pou.Id);

                if (pou.RungEntities.Any())
                {
                    ControllerChanges.SetCurrentRungFromId(pou.RungEntities.First().Id);
                }

                ControllerChanges.ProgramValidationService.RunMainValidation();
            }
        }

        /// <summary>
        /// Undo the add event pou action.
        /// </summary>
        /// <param name="eventPouEntity">The event pou to remove.</param>
        /// <param name="address">the address</param>
        /// <param name="needValidation">If true, the method launch a validation of programs</param>
        internal static void UndoAddEventPouAction(EventPou eventPouEntity, string address, bool needValidation = true)
        {
            if (eventPouEntity != null)
            {
                ControllerChanges.ProgramController.DeleteEventPou(eventPouEntity);

                // After removing an event pou, selection falls back to the first free pou in the
                // same way as for fast-task pous.
                if (ControllerChanges.CurrentProject.SoftwareConfiguration.FreePous.Any())
                {
                    ControllerChanges.SetCurrentPouFromId(ControllerChanges.CurrentProject.SoftwareConfiguration.FreePous.First().Id);
                }

                if (needValidation)
                {
                    ControllerChanges.ProgramValidationService.RunMainValidation();
                }
            }
        }
        #endregion

        /// <summary>
        /// Remove pou transaction instance
        /// </summary>
        private static UndoRedoTransaction _removePouTransaction;

        #region Remove a pou

        /// <summary>
        /// Begins the remove pou.
        /// </summary>
        public static void BeginRemovePous()
        {
            _removePouTransaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesRemovePou);
            // Main validation is encapsulated for the length of the grouped removal. Each action's
            // own validation call runs inside that scope, and EndRemovePous commits.
            ControllerChanges.EncapsulateMainValidation();
        }

        /// <summary>
        /// Ends the remove pou.
        /// </summary>
        public static void EndRemovePous()
        {
            _removePouTransaction.Commit();
            _removePouTransaction = null;
        }

        /// <summary>
        /// Removes the mast pou.
        /// </summary>
        /// <param name="mastPouEntity">The mast pou to remove.</param>
        public static void RemoveMastPou(IlLadderPou mastPouEntity)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => mastPouEntity);

            // Create transaction
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesRemovePou))
            {
                // Create action
                transaction.AddChange(RedoAddMastPou, UndoAddMastPou, new Dictionary<string, object> { { "pouEntity", mastPouEntity } });
            }
        }

        /// <summary>
        /// Removes the fast pou.
        /// </summary>
        /// <param name="periodicPouEntity">The periodic pou to remove.</param>
        public static void RemovePeriodicPou(PeriodicPou periodicPouEntity)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => periodicPouEntity);

            // Create transaction
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesRemoveFreePouToFastTask))
            {
                // Create action
                transaction.AddChange(RedoAddFastPou, UndoAddFastPou, new Dictionary<string, object> { { "pouEntity", periodicPouEntity } });
            }
        }

        /// <summary>
        /// Removes the event pou.
        /// </summary>
        /// <param name="eventPouEntity">The event pou to remove.</param>
        /// <param name="address">the address</param>
        public static void RemoveEventPou(EventPou eventPouEntity, string address = null)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => eventPouEntity);

            // Create transaction
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesRemoveFreePouToEvent))
            {
                // Create action, 2 parameters to remove
                transaction.AddChange(RedoAddEventPou, UndoAddEventPou, new Dictionary<string, object> { { "pouEntity", eventPouEntity }, { "address", address } });
            }
        }

        /// <summary>
        /// Removes the free pou.
        /// </summary>
        /// <param name="freePouEntity">The free pou to remove.</param>
        public static void RemoveFreePou(FreePou freePouEntity)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => freePouEntity);

            // Create transaction
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesRemoveFreePou))
            {
                // Create action
                transaction.AddChange(RedoAddFreePou, UndoAddFreePou, new Dictionary<string, object> { { "pouEntity", freePouEntity } });
            }
        }

        /// <summary>
        /// Removes the user function pou.
        /// </summary>
        /// <param name="userFunctionPou">The user function pou to remove.</param>
        public static void RemoveUserFunctionPou(UserFunctionPou userFunctionPou)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => userFunctionPou);

            // Create transaction
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesRemoveUserFunctionPou))
            {
                // Create action
                transaction.AddChange(RedoAddUserFunctionPou, UndoAddUserFunctionPou, new Dictionary<string, object> { { "pouEntity", userFunctionPou } });
            }
        }

        /// <summary>
        /// Removes the user function block.
        /// </summary>
        /// <param name="userFunctionBlockPou">The user function block to remove.</param>
        public static void RemoveUserFunctionBlock(UserFunctionBlockPou userFunctionBlockPou)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => userFunctionBlockPou);

            // Create transaction
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesRemoveUserFunctionBlock))
            {
                // Create action
                transaction.AddChange(RedoAddUserFunctionBlockPou, UndoAddUserFunctionBlockPou, new Dictionary<string, object> { { "pouEntity", userFunctionBlockPou } });
            }
        }

        /// <summary>
        /// Removes the pous.
        /// </summary>
        /// <param name="pouEntity">The pou entity.</param>
        /// <param name="indexes">The indexes.</param>
        public static void RemovePous<T>(IEnumerable<T> pouEntity, List<int> indexes)
           where T : ProgramOrganizationUnits
        {
            // Check argument
            MethodsHelper.CheckArgument(() => pouEntity);

            // Create transaction
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesRemovePou))
            {
                // Create action
                transaction.AddChange(UndoRemovePous<T>, RedoRemovePous<T>, new Dictionary<string, object> { { "pouEntity", pouEntity }, { "indexes", indexes } });
            }
        }

        /// <summary>
        /// Undoes the remove pous.
        /// </summary>
        /// <typeparam name="T">The pou type.</typeparam>
        /// <param name="action">The action.</param>
        private static void UndoRemovePous<T>(ReversibleChange action)
        {
            // Only user function blocks and user functions have a bulk-removal path. RemovePous
            // accepts any ProgramOrganizationUnits type, but undo and redo do nothing for other
            // types.
            if (typeof(T) == typeof(UserFunctionBlockPou))
            {
                UndoRemoveUserFunctionBlocks(action);
            }
            else if (typeof(T) == typeof(UserFunctionPou))
            {
                UndoRemoveUserFunctions(action);
            }
        }

        /// <summary>
        /// Redoes the remove pous.
        /// </summary>
        /// <typeparam name="T">The pou type.</typeparam>
        /// <param name="action">The action.</param>
        private static void RedoRemovePous<T>(ReversibleChange action)
        {
            if (typeof(T) == typeof(UserFunctionBlockPou))
            {
                RedoRemoveUserFunctionBlocks(action);
            }
            else if (typeof(T) == typeof(UserFunctionPou))
            {
                RedoRemoveUserFunctions(action);
            }
        }

        /// <summary>
        /// Undoes the remove user functions.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoRemoveUserFunctions(ReversibleChange action)
        {
            UndoRemoveUserFunctionsAction(action.GetFromContext<IEnumerable<UserFunctionPou>>("pouEntity"), action.GetFromContext<List<int>>("indexes"));
        }

        /// <summary>
        /// Redoes the remove user functions.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoRemoveUserFunctions(ReversibleChange action)
        {
            RedoRemoveUserFunctionsAction(action.GetFromContext<IEnumerable<UserFunctionPou>>("pouEntity"), action.GetFromContext<List<int>>("indexes"));
        }

        /// <summary>
        /// Undoes the remove user function action.
        /// </summary>
        /// <param name="pouEntity">The user function pous.</param>
        /// <param name="deletionIndexes">The deletion indexes.</param>
        private static void UndoRemoveUserFunctionsAction(IEnumerable<UserFunctionPou> pouEntity, List<int> deletionIndexes)
        {
            UserFunctionPou lastPou = null;

            // The whole list of recorded indexes is passed to the Prepare/Finalize pair, so every
            // gap is opened and closed at once around the loop.
            ControllerChanges.ProgramController.PrepareUserFunctionPouAdding(deletionIndexes);

            foreach (UserFunctionPou pou in pouEntity)
            {
                // Each pou goes back to its own PouIndex - 1, not to a stored index. Reinsert them
                // in list order so the earlier indexes stay correct as later ones are added.
                lastPou = ControllerChanges.ProgramController.AddUserFunctionPou(pou, pou.LanguageType, pou.PouIndex - 1);
            }

            ControllerChanges.ProgramController.FinalizeUserFunctionPouAdding(deletionIndexes);

            // The last pou re-added becomes current. An empty collection leaves lastPou null, and
            // the selection is then unchanged.
            if (lastPou != null)
            {
                ControllerChanges.SetCurrentPouFromId(lastPou.Id);

                if (lastPou.RungEntities.Any())
                {
                    ControllerChanges.SetCurrentRungFromId(lastPou.RungEntities.First().Id);
                }
            }

            ControllerChanges.ProgramValidationService.RunMainValidation();
        }

        /// <summary>
        /// Redoes the remove user function actions.
        /// </summary>
        /// <param name="pouEntity">The user function pous.</param>
        /// <param name="insertionIndexes">The insertion indexes.</param>
        private static void RedoRemoveUserFunctionsAction(IEnumerable<UserFunctionPou> pouEntity, List<int> insertionIndexes)
        {
            ControllerChanges.ProgramController.PrepareUserFunctionRemoving(insertionIndexes);

            foreach (UserFunctionPou pou in pouEntity)
            {
                ControllerChanges.ProgramController.DeleteUserFunctionPou(pou);
            }

            ControllerChanges.ProgramController.FinalizeUserFunctionRemoving(insertionIndexes);
            ControllerChanges.ProgramValidationService.RunMainValidation();

            if (ControllerChanges.CurrentProject.SoftwareConfiguration.UserFunctionPous.Any())
            {
                ControllerChanges.SetCurrentPouFromId(ControllerChanges.CurrentProject.SoftwareConfiguration.UserFunctionPous.First().Id);
            }
        }

        /// <summary>
        /// Undoes the remove user function blocks.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoRemoveUserFunctionBlocks(ReversibleChange action)
        {
            UndoRemoveUserFunctionBlocksAction(action.GetFromContext<IEnumerable<UserFunctionBlockPou>>("pouEntity"), action.GetFromContext<List<int>>("indexes"));
        }

        /// <summary>
        /// Redoes the remove user function blocks.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoRemoveUserFunctionBlocks(ReversibleChange action)
        {
            RedoRemoveUserFunctionBlocksAction(action.GetFromContext<IEnumerable<UserFunctionBlockPou>>("pouEntity"), action.GetFromContext<List<int>>("indexes"));
        }

        /// <summary>
        /// Undoes the remove user function block action.
        /// </summary>
        /// <param name="pouEntity">The user function blocks.</param>
        /// <param name="deletionIndexes">The deletion indexes.</param>
        private static void UndoRemoveUserFunctionBlocksAction(IEnumerable<UserFunctionBlockPou> pouEntity, List<int> deletionIndexes)
        {
            UserFunctionBlockPou lastPou = null;

            ControllerChanges.ProgramController.PrepareUserFunctionBlockPouAdding(deletionIndexes);
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.InitializeDelayedUserFunctionBlockActions();

            foreach (UserFunctionBlockPou func in pouEntity)
            {
                // Blocks are re-added inside the delayed-action bracket so block-related updates
                // run once after all inserts.
                lastPou = ControllerChanges.ProgramController.AddUserFunctionBlockPou(func, func.LanguageType, func.PouIndex - 1);
            }

            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ExecuteDelayedUserFunctionBlockActions();
            ControllerChanges.ProgramController.FinalizeUserFunctionBlockPouAdding(deletionIndexes);
            ControllerChanges.ProgramValidationService.RunMainValidation();

            if (lastPou != null)
            {
                ControllerChanges.SetCurrentPouFromId(lastPou.Id);

                if (lastPou.RungEntities.Any())
                {
                    ControllerChanges.SetCurrentRungFromId(lastPou.RungEntities.First().Id);
                }
            }
        }

        /// <summary>
        /// Redoes the remove user function block actions.
        /// </summary>
        /// <param name="pouEntity">The user function block.</param>
        /// <param name="insertionIndexes">The insertion indexes.</param>
        private static void RedoRemoveUserFunctionBlocksAction(IEnumerable<UserFunctionBlockPou> pouEntity, List<int> insertionIndexes)
        {
            ControllerChanges.ProgramController.PrepareUserFunctionBlockRemoving(insertionIndexes);
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.InitializeDelayedUserFunctionBlockActions();

            foreach (UserFunctionBlockPou pou in pouEntity)
            {
                // All blocks are deleted inside one delayed-action bracket, with the stored
                // indexes given to Prepare and Finalize.
                ControllerChanges.ProgramController.DeleteUserFunctionBlockPou(pou);
            }

            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ExecuteDelayedUserFunctionBlockActions();
            ControllerChanges.ProgramController.FinalizeUserFunctionBlockRemoving(insertionIndexes);

            if (ControllerChanges.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Any())
            {
                ControllerChanges.SetCurrentPouFromId(ControllerChanges.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.First().Id);
            }

            ControllerChanges.ProgramValidationService.RunMainValidation();
        }
        #endregion

        /// <summary>
        /// Paste pous transaction instance
        /// </summary>
        private static UndoRedoTransaction _pastePousTransaction;

        #region Paste pous

        /// <summary>
        /// Begins the paste pous.
        /// </summary>
        /// <param name="areFreePous">if set to <c>true</c> [are free pous].</param>
        public static void BeginPastePous(bool areFreePous)
        {
            // The title only labels the undo entry. Free and other pous follow the same recording
            // path.
            string title = areFreePous ? LocalizationResources.ProgramTreeControllerChangesPasteFreePous : LocalizationResources.ProgramTreeControllerChangesPastePous;
            _pastePousTransaction = TransactionManager.CreateTransaction(title);
            // Validation is encapsulated while pous are pasted.
            ControllerChanges.EncapsulateMainValidation();
        }

        /// <summary>
        /// Pastes the pous.
        /// </summary>
        /// <typeparam name="T">Type of pou</typeparam>
        /// <param name="pouEntity">The pou entity.</param>
        /// <param name="index">The index.</param>
        public static void PastePous<T>(IEnumerable<T> pouEntity, int index)
            where T : ProgramOrganizationUnits
        {
            // Check argument
            MethodsHelper.CheckArgument(() => pouEntity);

            // The collection is stored as given, so a lazy sequence is enumerated again on each
            // undo and redo.
            _pastePousTransaction.AddChange(UndoPastePous<T>, RedoPastePous<T>, new Dictionary<string, object> { { "pouEntity", pouEntity }, { "index", index } });
        }

        /// <summary>
        /// Pastes a grafcet pou.
        /// </summary>
        /// <param name="pouEntity">The grafcet pou.</param>
        /// <param name="address">The address.</param>
        public static void PasteGrafcetPou(GrafcetPou pouEntity, string address)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => pouEntity);

            // The "grafcetPou" key is shared with the add handlers, so a pasted grafcet pou is
            // undone and redone exactly like an added one.
            _pastePousTransaction.AddChange(UndoAddGrafcetPou, RedoAddGrafcetPou, new Dictionary<string, object> { { "grafcetPou", pouEntity }, { "address", address } });
        }

        /// <summary>
        /// Ends the paste pous.
        /// </summary>
        public static void EndPastePous()
        {
            _pastePousTransaction.Commit();
            _pastePousTransaction = null;
        }

        /// <summary>
        /// Undoes the paste pous.
        /// </summary>
        /// <typeparam name="T">Type of pou</typeparam>
        /// <param name="action">The action.</param>
        private static void UndoPastePous<T>(ReversibleChange action)
        {
            // Dispatch goes on the closed generic type, because the context keeps the collection
            // as an object. For any T not listed here, undo silently does nothing. ImportPous uses
            // this same dispatch, so imported pous are undone as if they were pasted.
            if (typeof(T) == typeof(UserFunctionBlockPou))
            {
                UndoPasteUserFunctionBlocks(action);
            }
            else if (typeof(T) == typeof(UserFunctionPou))
            {
                UndoPasteUserFunctions(action);
            }
            else if (typeof(T) == typeof(FreePou))
            {
                UndoPasteFreePous(action);
            }
            else if (typeof(T) == typeof(IlLadderPou))
            {
                UndoPasteMastPous(action);
            }
            else if (typeof(T) == typeof(GrafcetPou))
            {
                UndoPasteGrafcetPous(action);
            }
        }

        /// <summary>
        /// Redoes the paste pous.
        /// </summary>
        /// <typeparam name="T">Type of pou</typeparam>
        /// <param name="action">The action.</param>
        private static void RedoPastePous<T>(ReversibleChange action)
        {
            if (typeof(T) == typeof(UserFunctionBlockPou))
            {
                RedoPasteUserFunctionBlocks(action);
            }
            else if (typeof(T) == typeof(UserFunctionPou))
            {
                RedoPasteUserFunctions(action);
            }
            else if (typeof(T) == typeof(FreePou))
            {
                RedoPasteFreePous(action);
            }
            else if (typeof(T) == typeof(IlLadderPou))
            {
                RedoPasteMastPous(action);
            }
            else if (typeof(T) == typeof(GrafcetPou))
            {
                RedoPasteGrafcetPous(action);
            }
        }

        /// <summary>
        /// Undos the paste user functions.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoPasteUserFunctions(ReversibleChange action)
        {
            UndoPasteUserFunctionsAction(action.GetFromContext<IEnumerable<UserFunctionPou>>("pouEntity"), action.GetFromContext<int>("index"));
        }

        /// <summary>
        /// Redos the paste user functions.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoPasteUserFunctions(ReversibleChange action)
        {
            RedoPasteUserFunctionsAction(action.GetFromContext<IEnumerable<UserFunctionPou>>("pouEntity"), action.GetFromContext<int>("index"));
        }

        /// <summary>
        /// Undoes the paste user function action.
        /// </summary>
        /// <param name="pouEntity">The user function pou.</param>
        /// <param name="deletionIndex">The deletion indexes.</param>
        private static void UndoPasteUserFunctionsAction(IEnumerable<UserFunctionPou> pouEntity, int deletionIndex)
        {
            // The pasted pous are treated as one block of Count() entries starting at the paste
            // index. Example: 3 pous pasted at 5 are prepared as positions 5 to 7.
            ControllerChanges.ProgramController.PrepareUserFunctionRemoving(deletionIndex, pouEntity.Count());

            foreach (UserFunctionPou pou in pouEntity)
            {
                ControllerChanges.ProgramController.DeleteUserFunctionPou(pou);
            }

            // Selection is updated before Finalize in this path. In the block variant it is
            // updated after Finalize.
            if (ControllerChanges.CurrentProject.SoftwareConfiguration.UserFunctionPous.Any())
            {
                ControllerChanges.SetCurrentPouFromId(ControllerChanges.CurrentProject.SoftwareConfiguration.UserFunctionPous.First().Id);
            }

            ControllerChanges.ProgramController.FinalizeUserFunctionRemoving(deletionIndex, pouEntity.Count());
            ControllerChanges.ProgramValidationService.RunMainValidation();
        }

        /// <summary>
        /// Redoes the paste user function actions.
        /// </summary>
        /// <param name="pouEntity">The user function pou.</param>
        /// <param name="insertionIndex">The insertion indexes.</param>
        private static void RedoPasteUserFunctionsAction(IEnumerable<UserFunctionPou> pouEntity, int insertionIndex)
        {
            UserFunctionPou lastPou = null;

            ControllerChanges.ProgramController.PrepareUserFunctionPouAdding(insertionIndex, pouEntity.Count());

            foreach (UserFunctionPou pou in pouEntity)
            {
                lastPou = ControllerChanges.ProgramController.AddUserFunctionPou(pou, pou.LanguageType, pou.PouIndex - 1);
            }

            ControllerChanges.ProgramController.FinalizeUserFunctionPouAdding(insertionIndex, pouEntity.Count());

            if (lastPou != null)
            {
                ControllerChanges.SetCurrentPouFromId(lastPou.Id);

                if (lastPou.RungEntities.Any())
                {
                    ControllerChanges.SetCurrentRungFromId(lastPou.RungEntities.First().Id);
                }
            }

            ControllerChanges.ProgramValidationService.RunMainValidation();
        }

        /// <summary>
        /// Undos the paste user function blocks.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoPasteUserFunctionBlocks(ReversibleChange action)
        {
            UndoPasteUserFunctionBlocksAction(action.GetFromContext<IEnumerable<UserFunctionBlockPou>>("pouEntity"), action.GetFromContext<int>("index"));
        }

        /// <summary>
        /// Redos the paste user function blocks.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoPasteUserFunctionBlocks(ReversibleChange action)
        {
            RedoPasteUserFunctionBlocksAction(action.GetFromContext<IEnumerable<UserFunctionBlockPou>>("pouEntity"), action.GetFromContext<int>("index"));
        }

        /// <summary>
        /// Undoes the paste user function block action.
        /// </summary>
        /// <param name="pouEntity">The user function block.</param>
        /// <param name="deletionIndex">The deletion indexes.</param>
        private static void UndoPasteUserFunctionBlocksAction(IEnumerable<UserFunctionBlockPou> pouEntity, int deletionIndex)
        {
            // Count() is taken twice, for Prepare and Finalize. The sequence must yield the same
            // count both times, or the bracket will not match.
            ControllerChanges.ProgramController.PrepareUserFunctionBlockRemoving(deletionIndex, pouEntity.Count());
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.InitializeDelayedUserFunctionBlockActions();

            foreach (UserFunctionBlockPou pou in pouEntity)
            {
                ControllerChanges.ProgramController.DeleteUserFunctionBlockPou(pou);
            }

            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ExecuteDelayedUserFunctionBlockActions();
            ControllerChanges.ProgramController.FinalizeUserFunctionBlockRemoving(deletionIndex, pouEntity.Count());

            if (ControllerChanges.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Any())
            {
                ControllerChanges.SetCurrentPouFromId(ControllerChanges.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.First().Id);
            }

            ControllerChanges.ProgramValidationService.RunMainValidation();
        }

        /// <summary>
        /// Redoes the paste user function block action.
        /// </summary>
        /// <param name="pouEntity">The user function block.</param>
        /// <param name="insertionIndex">The insertion indexes.</param>
        private static void RedoPasteUserFunctionBlocksAction(IEnumerable<UserFunctionBlockPou> pouEntity, int insertionIndex)
        {
            // lastPou stays null for an empty sequence, so the selection is then left unchanged.
            UserFunctionBlockPou lastPou = null;
            ControllerChanges.ProgramController.PrepareUserFunctionBlockPouAdding(insertionIndex, pouEntity.Count());
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.InitializeDelayedUserFunctionBlockActions();

            foreach (UserFunctionBlockPou func in pouEntity)
            {
                lastPou = ControllerChanges.ProgramController.AddUserFunctionBlockPou(func, func.LanguageType, func.PouIndex - 1);
            }

            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ExecuteDelayedUserFunctionBlockActions();
            ControllerChanges.ProgramController.FinalizeUserFunctionBlockPouAdding(insertionIndex, pouEntity.Count());
            ControllerChanges.ProgramValidationService.RunMainValidation();

            if (lastPou != null)
            {
                ControllerChanges.SetCurrentPouFromId(lastPou.Id);

                if (lastPou.RungEntities.Any())
                {
                    ControllerChanges.SetCurrentRungFromId(lastPou.RungEntities.First().Id);
                }
            }
        }

        /// <summary>
        /// Undoes the paste free pous.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoPasteFreePous(ReversibleChange action)
        {
            UndoPasteFreePousAction(action.GetFromContext<IEnumerable<FreePou>>("pouEntity"), action.GetFromContext<int>("index"));
        }

        /// <summary>
        /// Redoes the paste free pous.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoPasteFreePous(ReversibleChange action)
        {
            RedoPasteFreePousAction(action.GetFromContext<IEnumerable<FreePou>>("pouEntity"), action.GetFromContext<int>("index"));
        }

        /// <summary>
        /// Undoes the paste free pou action.
        /// </summary>
        /// <param name="pouEntity">The free pou.</param>
        /// <param name="deletionIndex">The deletion indexes.</param>
        private static void UndoPasteFreePousAction(IEnumerable<FreePou> pouEntity, int deletionIndex)
        {
            // Free and mast pous have no Prepare/Finalize step, so the stored index is not used
            // when undoing or redoing their paste.
            foreach (FreePou pou in pouEntity)
            {
                ControllerChanges.ProgramController.DeleteFreePou(pou);
            }

            if (ControllerChanges.CurrentProject.SoftwareConfiguration.FreePous.Any())
            {
                ControllerChanges.SetCurrentPouFromId(ControllerChanges.CurrentProject.SoftwareConfiguration.FreePous.First().Id);
            }

            ControllerChanges.ProgramValidationService.RunMainValidation();
        }

        /// <summary>
        /// Redoes the paste free pous actions.
        /// </summary>
        /// <param name="pouEntity">The free pous to re-paste.</param>
        /// <param name="insertionIndex">The insertion indexes.</param>
        private static void RedoPasteFreePousAction(IEnumerable<FreePou> pouEntity, int insertionIndex)
        {
            FreePou lastPou = null;

            foreach (FreePou pou in pouEntity)
            {
                // Each pou is placed at its own PouIndex - 1. The insertionIndex argument is not
                // read here.
                lastPou = ControllerChanges.ProgramController.AddFreePou(pou, pou.LanguageType, pou.PouIndex - 1);
            }

            ControllerChanges.ProgramValidationService.RunMainValidation();

            if (lastPou != null)
            {
                ControllerChanges.SetCurrentPouFromId(lastPou.Id);

                if (lastPou.RungEntities.Any())
                {
                    ControllerChanges.SetCurrentRungFromId(lastPou.RungEntities.First().Id);
                }
            }
        }

        /// <summary>
        /// Undoes the paste mast pou.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoPasteMastPous(ReversibleChange action)
        {
            UndoPasteMastPousAction(action.GetFromContext<IEnumerable<IlLadderPou>>("pouEntity"), action.GetFromContext<int>("index"));
        }

        /// <summary>
        /// Redoes the paste mast pou.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoPasteMastPous(ReversibleChange action)
        {
            RedoPasteMastPousAction(action.GetFromContext<IEnumerable<IlLadderPou>>("pouEntity"), action.GetFromContext<int>("index"));
        }

        /// <summary>
        /// Undoes the paste mast pou action.
        /// </summary>
        /// <param name="pouEntity">The mast pou.</param>
        /// <param name="deletionIndex">The deletion indexes.</param>
        private static void UndoPasteMastPousAction(IEnumerable<IlLadderPou> pouEntity, int deletionIndex)
        {
            foreach (IlLadderPou pou in pouEntity)
            {
                ControllerChanges.ProgramController.DeleteMastPou(pou);
            }

            if (ControllerChanges.CurrentProject.SoftwareConfiguration.MastPous.Any())
            {
                ControllerChanges.SetCurrentPouFromId(ControllerChanges.CurrentProject.SoftwareConfiguration.MastPous.First().Id);
            }

            ControllerChanges.ProgramValidationService.RunMainValidation();
        }

        /// <summary>
        /// Redoes the paste mast pous actions.
        /// </summary>
        /// <param name="pouEntity">The mast pous to re-paste.</param>
        /// <param name="insertionIndex">The insertion indexes.</param>
        private static void RedoPasteMastPousAction(IEnumerable<IlLadderPou> pouEntity, int insertionIndex)
        {
            IlLadderPou lastPou = null;

            foreach (IlLadderPou pou in pouEntity)
            {
                lastPou = ControllerChanges.ProgramController.AddIlLadderMastPou(pou, pou.LanguageType, pou.PouIndex - 1);
            }

            ControllerChanges.ProgramValidationService.RunMainValidation();

            if (lastPou != null)
            {
                ControllerChanges.SetCurrentPouFromId(lastPou.Id);

                if (lastPou.RungEntities.Any())
                {
                    ControllerChanges.SetCurrentRungFromId(lastPou.RungEntities.First().Id);
                }
            }
        }

        /// <summary>
        /// Undoes the paste grafcet pous.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoPasteGrafcetPous(ReversibleChange action)
        {
            UndoPasteGrafcetPousAction(action.GetFromContext<IEnumerable<GrafcetPou>>("pouEntity"), action.GetFromContext<int>("index"));
        }

        /// <summary>
        /// Redoes the paste Grafcet pous.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoPasteGrafcetPous(ReversibleChange action)
        {
            RedoPasteGrafcetPousAction(action.GetFromContext<IEnumerable<GrafcetPou>>("pouEntity"), action.GetFromContext<int>("index"));
        }

        /// <summary>
        /// Undoes the paste Grafcet pous action.
        /// </summary>
        /// <param name="pouEntity">The Grafcet pou.</param>
        /// <param name="deletionIndex">The deletion index.</param>
        private static void UndoPasteGrafcetPousAction(IEnumerable<GrafcetPou> pouEntity, int deletionIndex)
        {
            foreach (GrafcetPou pou in pouEntity)
            {
                ControllerChanges.ProgramController.DeleteGrafcetPou(pou);
            }

            // After removing grafcet pous, selection falls back to the first mast pou.
            if (ControllerChanges.CurrentProject.SoftwareConfiguration.MastPous.Any())
            {
                ControllerChanges.SetCurrentPouFromId(ControllerChanges.CurrentProject.SoftwareConfiguration.MastPous.First().Id);
            }

            ControllerChanges.ProgramValidationService.RunMainValidation();
        }

        /// <summary>
        /// Redoes the paste Grafcet pous actions.
        /// </summary>
        /// <param name="pouEntity">The Grafcet pous to re-paste.</param>
        /// <param name="insertionIndex">The insertion indexes.</param>
        private static void RedoPasteGrafcetPousAction(IEnumerable<GrafcetPou> pouEntity, int insertionIndex)
        {
            GrafcetPou lastPou = null;

            foreach (GrafcetPou pou in pouEntity)
            {
                // Grafcet pous get no rung selection, unlike the other paste paths.
                lastPou = ControllerChanges.ProgramController.AddGrafcetPou(pou, pou.PouIndex - 1);
            }

            ControllerChanges.ProgramValidationService.RunMainValidation();

            if (lastPou != null)
            {
                ControllerChanges.SetCurrentPouFromId(lastPou.Id);
            }
        }
        #endregion

        #region Move pous

        /// <summary>
        /// Moves the pous.
        /// </summary>
        /// <param name="mastPouEntities">The mast pou entities.</param>
        /// <param name="deltaIndex">Index of the delta.</param>
        public static void MovePous(List<ProgramOrganizationUnits> mastPouEntities, int deltaIndex)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => mastPouEntities);
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramControllerChangesMovePou))
            {
                // Validation is encapsulated before the move change is recorded, so the move's
                // validation runs in that scope.
                ControllerChanges.EncapsulateMainValidation();

                // Create action
                transaction.AddChange(UndoMoveMastPous, RedoMoveMastPous, new Dictionary<string, object> { { "pouEntities", mastPouEntities }, { "deltaIndex", deltaIndex } });
            }
        }

        /// <summary>
        /// The undo action to move mast pous.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoMoveMastPous(ReversibleChange action)
        {
            // Get objects from action
            List<ProgramOrganizationUnits> mastPous = new List<ProgramOrganizationUnits>(
                action.GetFromContext<List<ProgramOrganizationUnits>>("pouEntities").Select(pc => ControllerChanges.CurrentProject.SoftwareConfiguration.MastPous.Single(p => p.Id == pc.Id)));

            // Undo negates the stored delta. A move of +2 is undone as -2, which takes the down/up
            // choice through the other branch. Only the sign matters to MoveMastPousAction.
            MoveMastPousAction(mastPous, -1 * action.GetFromContext<int>("deltaIndex"));
        }

        /// <summary>
        /// The redo action to move mast pous.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoMoveMastPous(ReversibleChange action)
        {
            // Get objects from action
            List<ProgramOrganizationUnits> mastPous = new List<ProgramOrganizationUnits>(
                action.GetFromContext<List<ProgramOrganizationUnits>>("pouEntities").Select(pc => ControllerChanges.CurrentProject.SoftwareConfiguration.MastPous.Single(p => p.Id == pc.Id)));

            MoveMastPousAction(mastPous, action.GetFromContext<int>("deltaIndex"));
        }

        /// <summary>
        /// Move mast task pous forward or backward.
        /// </summary>
        /// <param name="mastPous">The mast.</param>
        /// <param name="deltaIndex">The delta index.</param>
        private static void MoveMastPousAction(List<ProgramOrganizationUnits> mastPous, int deltaIndex)
        {
            // If increasing index
            if (deltaIndex > 0)
            {
                // Move mast pou down
                ControllerChanges.ProgramController.MoveDownMastPous(mastPous);
            }
            else
            {
                // Move mast pou up
                ControllerChanges.ProgramController.MoveUpMastPous(mastPous);
            }
        }
        #endregion

        #region Assign free pou on event

        /// <summary>
        /// Assigns the free pou.
        /// </summary>
        /// <param name="pouId">The pou id.</param>
        /// <param name="address">The address.</param>
        public static void AssignFreePou(Guid pouId, string address)
        {
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesAssignFreePou))
            {
                transaction.AddChange(UndoAssignFreePou, RedoAssignFreePou, new Dictionary<string, object> { { "pouId", pouId }, { "address", address } });
            }
        }

        /// <summary>
        /// The undo action for assign free pou method
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoAssignFreePou(ReversibleChange action)
        {
            UndoAssignFreePouAction(action.GetFromContext<Guid>("pouId"));
        }

        /// <summary>
        /// The redo action for assign free pou method
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoAssignFreePou(ReversibleChange action)
        {
            RedoAssignFreePouAction(action.GetFromContext<Guid>("pouId"), action.GetFromContext<string>("address"));
        }

        /// <summary>
        /// Undoes the assign free pou action.
        /// </summary>
        /// <param name="pouId">The pou id.</param>
        private static void UndoAssignFreePouAction(Guid pouId)
        {
            // Undo passes a null address, because the unassign branch never uses it.
            AssignFreePouAction(pouId, null, false);
        }

        /// <summary>
        /// Redoes the assign free pou action.
        /// </summary>
        /// <param name="pouId">The pou id.</param>
        /// <param name="address">The address.</param>
        private static void RedoAssignFreePouAction(Guid pouId, string address)
        {
            AssignFreePouAction(pouId, address, true);
        }

        /// <summary>
        /// To manage free pou and event pou in assign method.
        /// </summary>
        /// <param name="pouId">The pou id.</param>
        /// <param name="address">The address.</param>
        /// <param name="isAssign">Pou is assign or desassign.</param>
        private static void AssignFreePouAction(Guid pouId, string address, bool isAssign)
        {
            // Assigning looks the pou up among free pous only. With a null or empty address it
            // goes to the fast task, otherwise to the event at that address. If no free pou has
            // the Id, nothing is assigned, but validation still runs.
            if (isAssign)
            {
                //// free pou in periodic pou
                FreePou periodicPou = ControllerChanges.CurrentProject.SoftwareConfiguration.FreePous.FirstOrDefault(f => f.Id == pouId);
                if (periodicPou != null)
                {
                    if (string.IsNullOrEmpty(address))
                    {
                        ControllerChanges.ProgramController.AssignPouToFast(periodicPou);
                    }
                    else
                    {
                        ControllerChanges.ProgramController.AssignPouToEvent(periodicPou, address);
                    }
                }
            }
            else
            {
                //// free pou in event pou
                EventPou eventPou = ControllerChanges.CurrentProject.SoftwareConfiguration.EventPous.FirstOrDefault(f => f.Id == pouId);
                if (eventPou != null)
                {
                    ControllerChanges.ProgramController.UnassignPouToEvent(eventPou);
                }

                //// free pou in periodic pou
                PeriodicPou periodicPou = ControllerChanges.CurrentProject.SoftwareConfiguration.PeriodicPous.FirstOrDefault(f => f.Id == pouId);
                if (periodicPou != null)
                {
                    ControllerChanges.ProgramController.UnassignPouToFast(periodicPou);
                }
            }

            // Validation runs whether or not a matching pou was found.
            ControllerChanges.ProgramValidationService.RunMainValidation();
        }

        /// <summary>
        /// Unassigns the free pou.
        /// </summary>
        /// <param name="pouId">The pou id.</param>
        /// <param name="address">The address.</param>
        public static void UnassignFreePou(Guid pouId, string address)
        {
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesUnassignFreePou))
            {
                // Unassign reuses the assign handlers with undo and redo swapped. The stored
                // address lets undo reassign to the same event, or to the fast task when the
                // address is empty.
                transaction.AddChange(RedoAssignFreePou, UndoAssignFreePou, new Dictionary<string, object> { { "pouId", pouId }, { "address", address } });
            }
        }
        #endregion

        #region Grafcet pou section

        /// <summary>
        /// Add pou transaction instance
        /// </summary>
        private static UndoRedoTransaction _addGrafcetPouTransaction;

        /// <summary>
        /// Remove grafcet pou transaction instance
        /// </summary>
        private static UndoRedoTransaction _removeGrafcetPouTransaction;

        #region Add a grafcet pou

        /// <summary>
        /// Begins the add grafcet pou.
        /// </summary>
        public static void BeginAddGrafcetPou()
        {
            _addGrafcetPouTransaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesAddGrafcetPou);
            // Validation is encapsulated while grafcet pous are added.
            ControllerChanges.EncapsulateMainValidation();
        }

        /// <summary>
        /// Adds a Grafcet pou.
        /// </summary>
        /// <param name="grafcetPou">The Grafcet pou.</param>
        /// <param name="index">The index.</param>
        public static void AddGrafcetPou(GrafcetPou grafcetPou, int index)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => grafcetPou);

            // Create action
            _addGrafcetPouTransaction.AddChange(UndoAddGrafcetPou, RedoAddGrafcetPou, new Dictionary<string, object> { { "grafcetPou", grafcetPou }, { "index", index } });
        }

        /// <summary>
        /// Ends the add grafcet pou.
        /// </summary>
        public static void EndAddGrafcetPou()
        {
            _addGrafcetPouTransaction.Commit();
            _addGrafcetPouTransaction = null;
        }

        /// <summary>
        /// The undo action for add grafcet pou method.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoAddGrafcetPou(ReversibleChange action)
        {
            UndoAddGrafcetPouAction(action.GetFromContext<GrafcetPou>("grafcetPou"));
        }

        /// <summary>
        /// The redo action for add grafcet pou method.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoAddGrafcetPou(ReversibleChange action)
        {
            // The index comes from the entity's PouIndex, not from the "index" context value.
            // PasteGrafcetPou stores an address instead, which this path does not read.
            RedoAddGrafcetPouAction(action.GetFromContext<GrafcetPou>("grafcetPou"), false, action.GetFromContext<GrafcetPou>("grafcetPou").PouIndex);
        }

        /// <summary>
        /// Redo the add Grafcet pou action.
        /// </summary>
        /// <param name="grafcetPou"> The Grafcet pou to re-add.</param>
        /// <param name="keepCopy">If true, copy is preserved</param>
        /// <param name="index"> The index.</param>
        internal static void RedoAddGrafcetPouAction(GrafcetPou grafcetPou, bool keepCopy, int index = -1)
        {
            if (grafcetPou != null)
            {
                // Grafcet pous are inserted at index - 1. The default index of -1 would therefore
                // pass -2.
                ControllerChanges.ProgramController.AddGrafcetPou(grafcetPou, index - 1);
                ControllerChanges.SetCurrentPouFromId(grafcetPou.Id);
                ControllerChanges.ProgramValidationService.RunMainValidation();
            }
        }

        /// <summary>
        /// Undo the add Grafcet pou action.
        /// </summary>
        /// <param name="grafcetPou">The Grafcet pou to remove.</param>
        /// <param name="needValidation">If true, the method launch a validation of programs</param>
        internal static void UndoAddGrafcetPouAction(GrafcetPou grafcetPou, bool needValidation = true)
        {
            if (grafcetPou != null)
            {
                // The entity to delete comes from the pou controller with the same Id, not from
                // the argument. The instance the program controller holds is removed even when the
                // stored one is a different object. First throws if no controller has the Id.
                PouController grafcetPouController = ControllerChanges.ProgramController.PouControllers.First(p => p.Pou.Id == grafcetPou.Id);
                ControllerChanges.ProgramController.DeleteGrafcetPou((GrafcetPou)grafcetPouController.Pou);

                if (ControllerChanges.CurrentProject.SoftwareConfiguration.MastPous.Any())
                {
                    ControllerChanges.SetCurrentPouFromId(ControllerChanges.CurrentProject.SoftwareConfiguration.MastPous.First().Id);
                }

                if (needValidation)
                {
                    ControllerChanges.ProgramValidationService.RunMainValidation();
                }
            }
        }
        #endregion

        #region Remove a Grafcet pou

        /// <summary>
        /// Begins the remove Grafcet pou.
        /// </summary>
        public static void BeginRemoveGrafcetPou()
        {
            _removeGrafcetPouTransaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesRemoveGrafcetPou);
            // Validation is encapsulated while grafcet pous are removed.
            ControllerChanges.EncapsulateMainValidation();
        }

        /// <summary>
        /// Remove Grafcet pou
        /// </summary>
        /// <param name="grafcetPou">Grafcet pou.</param>
        public static void RemoveGrafcetPou(GrafcetPou grafcetPou)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => grafcetPou);

            // Create action
            _removeGrafcetPouTransaction.AddChange(RedoAddGrafcetPou, UndoAddGrafcetPou, new Dictionary<string, object> { { "grafcetPou", grafcetPou } });
        }

        /// <summary>
        /// Ends the remove Grafcet pou.
        /// </summary>
        public static void EndRemoveGrafcetPou()
        {
            _removeGrafcetPouTransaction.Commit();
            _removeGrafcetPouTransaction = null;
        }
        #endregion
        #endregion

        /// <summary>
        /// Import pous transaction instance
        /// </summary>
        private static UndoRedoTransaction _importPousTransaction;

        #region Import pous

        /// <summary>
        /// Begins the import pous.
        /// </summary>
        /// <param name="areFreePous">if set to <c>true</c> [are free pous].</param>
        public static void BeginImportPous(bool areFreePous)
        {
            string title = areFreePous ? LocalizationResources.ProgramTreeControllerChangesImportFreePous : LocalizationResources.ProgramTreeControllerChangesImportPous;
            _importPousTransaction = TransactionManager.CreateTransaction(title);
            // Validation is encapsulated while pous are imported.
            ControllerChanges.EncapsulateMainValidation();
        }

        /// <summary>
        /// Imports the pous.
        /// </summary>
        /// <typeparam name="T">Type of pou</typeparam>
        /// <param name="pouEntity">The pou entity.</param>
        /// <param name="index">The index.</param>
        public static void ImportPous<T>(IEnumerable<T> pouEntity, int index)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => pouEntity);

            // Imports reuse the paste handlers and the same "pouEntity" and "index" keys. Import
            // and paste behave the same way on undo and redo.
            _importPousTransaction.AddChange(UndoPastePous<T>, RedoPastePous<T>, new Dictionary<string, object> { { "pouEntity", pouEntity }, { "index", index } });
        }

        /// <summary>
        /// Ends the import pous.
        /// </summary>
        public static void EndImportPous()
        {
            _importPousTransaction.Commit();
            _importPousTransaction = null;
        }
        #endregion

        /// <summary>
        /// Remove rungs transaction instance
        /// </summary>
        private static UndoRedoTransaction _removeRungsTransaction;

        #region Rung management

        /// <summary>
        /// Add a rung on transaction.
        /// </summary>
        /// <param name="pouId">The pou identifier.</param>
        /// <param name="rungEntity">The rung entity.</param>
        /// <param name="index">The index.</param>
        public static void AddRung(Guid pouId, RungEntity rungEntity, int index)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => rungEntity);
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramControllerChangesAddRung))
            {
                transaction.AddChange(UndoAddRung, RedoAddRung, new Dictionary<string, object> { { "rungEntity", rungEntity }, { "index", index }, { "pouId", pouId } });
            }
        }

        /// <summary>
        /// The undo action to add rung.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoAddRung(ReversibleChange action)
        {
            RemoveRungAction(action.GetFromContext<Guid>("pouId"), action.GetFromContext<RungEntity>("rungEntity"));
        }

        /// <summary>
        /// The redo action to add rung.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoAddRung(ReversibleChange action)
        {
            AddRungAction(action.GetFromContext<Guid>("pouId"), action.GetFromContext<RungEntity>("rungEntity"), action.GetFromContext<int>("index"));
        }

        /// <summary>
        /// Remove a rung action.
        /// </summary>
        /// <param name="pouId">The pou identifier.</param>
        /// <param name="rungEntity">The rung entity.</param>
        public static void RemoveRungAction(Guid pouId, RungEntity rungEntity)
        {
            // The pou is made current before the rung is removed, so the selected-rung lookup
            // below refers to that pou.
            ControllerChanges.SetCurrentPouFromId(pouId);
            ControllerChanges.ProgramController.RemoveRung(rungEntity, pouId);
            // After the change the selection may be empty. The height update only runs when a rung
            // controller is selected.
            RungController selectedRungController = ControllerChanges.ProgramController.GetSelectedRungController();

            // Update the rung height after deletion if needed
            if (selectedRungController != null)
            {
                ControllerChanges.UpdateRungHeight(selectedRungController);
            }
        }

        /// <summary>
        /// Add a rung action.
        /// </summary>
        /// <param name="pouId">The pou identifier.</param>
        /// <param name="rungEntity">The rung entity.</param>
        /// <param name="index">The index.</param>
        public static void AddRungAction(Guid pouId, RungEntity rungEntity, int index = -1)
        {
            ControllerChanges.SetCurrentPouFromId(pouId);
            // An index of -1 is the default used when no position is given.
            ControllerChanges.ProgramController.AddRung(rungEntity, pouId, index);
            RungController selectedRungController = ControllerChanges.ProgramController.GetSelectedRungController();

            // Update the rung height after addition if needed
            if (selectedRungController != null)
            {
                ControllerChanges.UpdateRungHeight(selectedRungController);
            }
        }

        /// <summary>
        /// Insert a rung on transaction.
        /// </summary>
        /// <param name="pouId">The pou identifier.</param>
        /// <param name="rungEntity">The rung entity.</param>
        /// <param name="index">The index.</param>
        public static void InsertRung(Guid pouId, RungEntity rungEntity, int index)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => rungEntity);
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramControllerChangesInsertRung))
            {
                // Inserting shares the add handlers, so undo removes the rung and redo puts it
                // back at the recorded index.
                transaction.AddChange(UndoAddRung, RedoAddRung, new Dictionary<string, object> { { "rungEntity", rungEntity }, { "index", index }, { "pouId", pouId } });
            }
        }

        /// <summary>
        /// Begins the remove rungs.
        /// </summary>
        public static void BeginRemoveRungs()
        {
            // Validation is encapsulated while rungs are removed. Each RemoveRung call still opens
            // its own transaction.
            _removeRungsTransaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesRemoveRungs);
            ControllerChanges.EncapsulateMainValidation();
        }

        /// <summary>
        /// Removes the rung.
        /// </summary>
        /// <param name="pouId">The pou identifier.</param>
        /// <param name="rungEntity">The rung entity.</param>
        /// <param name="index">The index.</param>
        public static void RemoveRung(Guid pouId, RungEntity rungEntity, int index)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => rungEntity);
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramControllerChangesRemoveRung))
            {
                // A removal is recorded with the add handlers swapped. Undo re-adds the rung at
                // the stored index, and redo removes it again.
                transaction.AddChange(RedoAddRung, UndoAddRung, new Dictionary<string, object> { { "rungEntity", rungEntity }, { "index", index }, { "pouId", pouId } });
            }
        }

        /// <summary>
        /// Ends the remove rungs.
        /// </summary>
        public static void EndRemoveRungs()
        {
            _removeRungsTransaction.Commit();
            _removeRungsTransaction = null;
        }
        #endregion

        /// <summary>
        /// Paste rungs transaction instance
        /// </summary>
        private static UndoRedoTransaction _pasteRungsTransaction;

        #region Paste rungs

        /// <summary>
        /// Begins the paste rungs.
        /// </summary>
        public static void BeginPasteRungs()
        {
            // Validation is encapsulated while rungs are pasted.
            _pasteRungsTransaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesPasteRungs);
            ControllerChanges.EncapsulateMainValidation();
        }

        /// <summary>
        /// Pastes the rung.
        /// </summary>
        /// <param name="pouId">The pou id.</param>
        /// <param name="rungEntity">The rung entity.</param>
        public static void PasteRung(Guid pouId, RungEntity rungEntity)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => rungEntity);
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesPasteRung))
            {
                // Each pasted rung gets its own single-change transaction. The paste transaction
                // opened by BeginPasteRungs receives no changes here.
                transaction.AddChange(UndoPasteRung, RedoPasteRung, new Dictionary<string, object> { { "pouId", pouId }, { "rungEntity", rungEntity } });
            }
        }

        /// <summary>
        /// Ends the paste rungs.
        /// </summary>
        public static void EndPasteRungs()
        {
            _pasteRungsTransaction.Commit();
            _pasteRungsTransaction = null;
        }

        /// <summary>
        /// Undos the paste rung.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoPasteRung(ReversibleChange action)
        {
            RemoveRungAction(action.GetFromContext<Guid>("pouId"), action.GetFromContext<RungEntity>("rungEntity"));
        }

        /// <summary>
        /// Redoes the paste rung.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoPasteRung(ReversibleChange action)
        {
            // Redoing a paste uses the rung's own RungIndex, because no index is stored for
            // pastes.
            AddRungAction(action.GetFromContext<Guid>("pouId"), action.GetFromContext<RungEntity>("rungEntity"), action.GetFromContext<RungEntity>("rungEntity").RungIndex);
        }
        #endregion

        #region Move rung

        /// <summary>
        /// Moves the rungs.
        /// </summary>
        /// <param name="pouId">The pou identifier.</param>
        /// <param name="rungEntities">The rung entities.</param>
        /// <param name="deltaIndex">Index of the delta.</param>
        public static void MoveRungs(Guid pouId, List<RungEntity> rungEntities, int deltaIndex)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => rungEntities);
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramControllerChangesMoveRung))
            {
                // The same encapsulation as for pou moves, applied to the rung move.
                ControllerChanges.EncapsulateMainValidation();

                // Create action
                transaction.AddChange(UndoMoveRungs, RedoMoveRungs, new Dictionary<string, object> { { "rungEntities", rungEntities }, { "deltaIndex", deltaIndex }, { "pouId", pouId } });
            }
        }

        /// <summary>
        /// The undo action to move rung.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoMoveRungs(ReversibleChange action)
        {
            // The stored delta is negated for undo. The rung list is used as stored, without being
            // looked up again by Id.
            MoveRungsAction(action.GetFromContext<Guid>("pouId"), action.GetFromContext<List<RungEntity>>("rungEntities"), -1 * action.GetFromContext<int>("deltaIndex"));
        }

        /// <summary>
        /// The redo action to move rung.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoMoveRungs(ReversibleChange action)
        {
            MoveRungsAction(action.GetFromContext<Guid>("pouId"), action.GetFromContext<List<RungEntity>>("rungEntities"), action.GetFromContext<int>("deltaIndex"));
        }

        /// <summary>
        /// Move rung asset forward or backward.
        /// </summary>
        /// <param name="pouId">The pou identifier.</param>
        /// <param name="rungEntities">The rung entities.</param>
        /// <param name="deltaIndex">The delta index.</param>
        private static void MoveRungsAction(Guid pouId, List<RungEntity> rungEntities, int deltaIndex)
        {
            ControllerChanges.SetCurrentPouFromId(pouId);

            // If increasing index
            if (deltaIndex > 0)
            {
                // Move rung down
                ControllerChanges.ProgramController.MoveDownRungs(rungEntities, pouId);
            }
            else
            {
                // Move rung up
                ControllerChanges.ProgramController.MoveUpRungs(rungEntities, pouId);
            }
        }
        #endregion

        #region Watchlist management

        /// <summary>
        /// Add watch list transaction instance
        /// </summary>
        private static UndoRedoTransaction _addWatchListTransaction;

        /// <summary>
        /// Remove watch lists transaction instance
        /// </summary>
        private static UndoRedoTransaction _removeWatchListsTransaction;

        #region Add a watchlist

        /// <summary>
        /// Begins the add a watchlist.
        /// </summary>
        public static void BeginAddWatchList()
        {
            _addWatchListTransaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesAddWatchList);
        }

        /// <summary>
        /// Adds a watchlist.
        /// </summary>
        /// <param name="watchList">The watchlist.</param>
        /// <param name="index">The index.</param>
        public static void AddWatchList(WatchListEntity watchList, int index = -1)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => watchList);

            // Create action
            _addWatchListTransaction.AddChange(UndoAddWatchList, RedoAddWatchList, new Dictionary<string, object> { { "watchList", watchList }, { "index", index } });
        }

        /// <summary>
        /// Ends the add a watchlist.
        /// </summary>
        public static void EndAddWatchList()
        {
            _addWatchListTransaction.Commit();
            _addWatchListTransaction = null;
        }
        #endregion

        #region Remove a watchlist

        /// <summary>
        /// Begins the remove watch lists.
        /// </summary>
        public static void BeginRemoveWatchLists()
        {
            _removeWatchListsTransaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesRemoveWatchList);
            // Validation is encapsulated for the grouped removal of watch lists.
            ControllerChanges.EncapsulateMainValidation();
        }

        /// <summary>
        /// Removes a watchlist.
        /// </summary>
        /// <param name="watchList">The watchlist.</param>
        public static void RemoveWatchList(WatchListEntity watchList)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => watchList);

            // Create transaction
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramTreeControllerChangesRemoveWatchList))
            {
                // Create action
                transaction.AddChange(RedoAddWatchList, UndoAddWatchList, new Dictionary<string, object> { { "watchList", watchList } });
            }
        }

        /// <summary>
        /// Ends the remove watch lists.
        /// </summary>
        public static void EndRemoveWatchLists()
        {
            _removeWatchListsTransaction.Commit();
            _removeWatchListsTransaction = null;
        }
        #endregion
        #endregion

        /// <summary>
        /// Import watch lists transaction instance
        /// </summary>
        private static UndoRedoTransaction _importWatchListsTransaction;

        #region Import watch lists

        /// <summary>
        /// Begins the import watch lists.
        /// </summary>
        public static void BeginImportWatchLists()
        {
            string title = LocalizationResources.ProgramTreeControllerChangesImportWatchLists;
            _importWatchListsTransaction = TransactionManager.CreateTransaction(title);
            // Validation is encapsulated during the grouped import of watch lists.
            ControllerChanges.EncapsulateMainValidation();
        }

        /// <summary>
        /// Imports the watch list.
        /// </summary>
        /// <param name="watchList">The watch list.</param>
        /// <param name="address">The address.</param>
        public static void ImportWatchList(WatchListEntity watchList, string address)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => watchList);

            // Imported and pasted watch lists use the add handlers, so undo removes them and redo
            // appends them again.
            _importWatchListsTransaction.AddChange(UndoAddWatchList, RedoAddWatchList, new Dictionary<string, object> { { "watchList", watchList } });
        }

        /// <summary>
        /// Ends the import watch lists.
        /// </summary>
        public static void EndImportWatchLists()
        {
            _importWatchListsTransaction.Commit();
            _importWatchListsTransaction = null;
        }
        #endregion

        #region Paste watch lists

        /// <summary>
        /// Paste watch lists transaction instance
        /// </summary>
        private static UndoRedoTransaction _pasteWatchListsTransaction;

        /// <summary>
        /// Begins the paste watch lists.
        /// </summary>
        public static void BeginPasteWatchLists()
        {
            string title = LocalizationResources.ProgramTreeControllerChangesPasteWatchLists;
            _pasteWatchListsTransaction = TransactionManager.CreateTransaction(title);
            // Validation is encapsulated while watch lists are pasted.
            ControllerChanges.EncapsulateMainValidation();
        }

        /// <summary>
        /// Pastes the watch list.
        /// </summary>
        /// <param name="watchList">The watch list.</param>
        /// <param name="address">The address.</param>
        public static void PasteWatchList(WatchListEntity watchList, string address)
        {
            // Check argument
            MethodsHelper.CheckArgument(() => watchList);

            _pasteWatchListsTransaction.AddChange(UndoAddWatchList, RedoAddWatchList, new Dictionary<string, object> { { "watchList", watchList } });
        }

        /// <summary>
        /// Ends the paste watch lists.
        /// </summary>
        public static void EndPasteWatchLists()
        {
            _pasteWatchListsTransaction.Commit();
            _pasteWatchListsTransaction = null;
        }
        #endregion

        /// <summary>
        /// Undos the add watch list.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void UndoAddWatchList(ReversibleChange action)
        {
            WatchListEntity watchList = action.GetFromContext<WatchListEntity>("watchList");
            if (watchList != null)
            {
                // Removal is by Id. The first remaining watch list becomes current, and with none
                // left the selection is unchanged.
                ControllerChanges.ProgramController.RemoveWatchlistExecute(watchList.Id);
                if (ControllerChanges.CurrentProject.SoftwareConfiguration.WatchLists.Any())
                {
                    ControllerChanges.SetCurrentWatchListFromId(ControllerChanges.CurrentProject.SoftwareConfiguration.WatchLists.First().Id);
                }
            }
        }

        /// <summary>
        /// Redoes the add watch list.
        /// </summary>
        /// <param name="action">The action.</param>
        private static void RedoAddWatchList(ReversibleChange action)
        {
            WatchListEntity watchList = action.GetFromContext<WatchListEntity>("watchList");
            if (watchList != null)
            {
                // Redo always appends with index -1. The index stored by AddWatchList is not read,
                // so a restored watch list goes to the position -1 gives.
                ControllerChanges.ProgramController.WatchListController.AddWatchlist(watchList, -1);
                ControllerChanges.SetCurrentWatchListFromId(watchList.Id);
            }
        }
    }
}

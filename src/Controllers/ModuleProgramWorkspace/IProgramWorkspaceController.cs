using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.ElementProperties;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.MemoryObjects;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using QuestionResponses = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.QuestionResponses;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// This interface must be implemented by the controller dedicated
    /// to manage the code programming it must contain all the code required to
    /// set the view dedied to edit the program
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    /// </summary>
    public interface IProgramWorkspaceController : INotifyPropertyChanged
    {
        /// <summary>
        /// Each entry pairs a WorkspaceViewType with a string, so the same view type can appear
        /// more than once with different strings. The property is an array rather than an
        /// observable collection, so holding it does not report later changes. Callers should read
        /// it again when they need the current set.
        /// </summary>
        Tuple<WorkspaceViewType, string>[] DisplayedViews { get; }
        /// <summary>
        /// Holds every data-object view model, whatever its mapping type.
        /// GetViewModelsFromMappingType returns only the ones for one ProgramTreeItemType, and
        /// SelectedDataObjects holds the current selection.
        /// </summary>
        IList<IDataConfigurationViewModel> AllDataObjectsVm { get; }

        /// <summary>
        /// The controller asks the user and shows messages through this view: Ask, AskPassword,
        /// AskUserBeforePaste and the file-name prompts all belong to IProgramWorkspaceView.
        /// </summary>
        IProgramWorkspaceView AttachedView { get; }

        /// <summary>
        /// One flag covers two states, so a caller cannot tell a locked workspace from a connected
        /// one. Code that must behave differently for each case needs a separate check.
        /// </summary>
        bool IsLockedOrConnected { get; }

        /// <summary>
        /// Determines whether this instance [can send configuration modification online].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance [can send configuration modification online]; otherwise, <c>false</c>.
        /// </returns>
        bool CanSendConfigurationModificationOnline();

        /// <summary>
        /// Gets the type of the selected mapping.
        /// </summary>
        /// <value>The type of the selected mapping.</value>
        ProgramTreeItemType SelectedMappingType { get; }

        /// <summary>
        /// Gets the memory allocation view model.
        /// </summary>
        /// <value>The memory allocation view model.</value>
        MemoryAllocationViewModel MemoryAllocationViewModel { get; }

        /// <summary>
        /// Gets the memory object representation.
        /// </summary>
        /// <value>The memory object representation.</value>
        MemoryObjectRepresentation MemoryObjectRepresentation { get; }

        /// <summary>
        /// Gets the view models from mapping type.
        /// </summary>
        /// <param name="programTreeItemType">Type of the program tree item.</param>
        /// <returns>list of data objects view model corresponding to the specified programTreeItemType</returns>
        IEnumerable<IDataConfigurationViewModel> GetViewModelsFromMappingType(ProgramTreeItemType programTreeItemType);

        /// <summary>
        /// Gets the memory allocation view model.
        /// </summary>
        /// <param name="programTreeItemType">Type of the program tree item.</param>
        /// <param name="configurationViewModels">The configuration view models.</param>
        /// <returns></returns>
        MemoryAllocationViewModel GetMemoryAllocationViewModel(ProgramTreeItemType programTreeItemType, IList<IDataConfigurationViewModel> configurationViewModels);

        /// <summary>
        /// Gets the watch list controller.
        /// </summary>
        /// <value>The watch list controller.</value>
        WatchListController WatchListController { get; }

        /// <summary>
        /// Gets the constant import export controller.
        /// </summary>
        /// <value>The constant import export controller.</value>
        ConstantImportExportController ConstantImportExportController { get; }

        /// <summary>
        /// Gets the selected pou controller.
        /// </summary>
        /// <value>The selected pou controller.</value>
        PouController SelectedPouController { get; set; }

        /// <summary>
        /// Gets the selected pou controllers.
        /// </summary>
        /// <value>The selected pou controllers.</value>
        ObservableCollection<PouController> SelectedPouControllers { get; }

        /// <summary>
        /// Gets the selected rung controllers.
        /// </summary>
        /// <returns></returns>
        RungController GetSelectedRungController();

        /// <summary>
        /// Gets the selected rung controllers.
        /// </summary>
        /// <returns></returns>
        ObservableCollection<RungController> GetSelectedRungControllers();

        /// <summary>
        /// Gets the pou controller.
        /// </summary>
        /// <param name="pou">The pou.</param>
        /// <returns></returns>
        PouController GetPouController(ProgramOrganizationUnits pou);

        /// <summary>
        /// Gets the pou controller.
        /// </summary>
        /// <param name="pou">The pou.</param>
        /// <returns></returns>
        IlLadderController GetPouController(IlLadderPou pou);

        /// <summary>
        /// Gets the pou controller.
        /// </summary>
        /// <param name="pou">The pou.</param>
        /// <returns></returns>
        UserFunctionPouController GetPouController(UserFunctionPou pou);

        /// <summary>
        /// Gets the pou controller.
        /// </summary>
        /// <param name="pou">The pou.</param>
        /// <returns></returns>
        UserFunctionBlockPouController GetPouController(UserFunctionBlockPou pou);

        /// <summary>
        /// Gets the pou controller.
        /// </summary>
        /// <param name="pou">The pou.</param>
        /// <returns></returns>
        GrafcetController GetPouController(GrafcetPou pou);

        /// <summary>
        /// Gets the pou controller.
        /// </summary>
        /// <param name="pouId">The pou id.</param>
        /// <returns></returns>
        PouController GetPouController(Guid pouId);

        /// <summary>
        /// Gets the pou controllers.
        /// </summary>
        /// <value>The pou controllers.</value>
        ReadOnlyObservableCollection<PouController> PouControllers { get; }

        /// <summary>
        /// Gets the il-lardder pou controllers.
        /// </summary>
        /// <value>The il-lardder pou controllers.</value>
        IEnumerable<IlLadderController> IlLadderControllers { get; }

        /// <summary>
        /// Gets the grafcet pou controllers.
        /// </summary>
        /// <value>The grafcet pou controllers.</value>
        IEnumerable<GrafcetController> GrafcetControllers { get; }

        /// <summary>
        /// Gets the element properties controller.
        /// </summary>
        /// <value>The element properties controller.</value>
        ElementPropertiesController ElementPropertiesController { get; }

        /// <summary>
        /// Occurs when [full screen change].
        /// </summary>
        event EventHandler<JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo.OldValueNewValueChangingEventArgs<bool>> FullscreenModeChange;

        /// <summary>
        /// Gets or sets a value indicating whether [show rungs informations].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show rungs informations]; otherwise, <c>false</c>.
        /// </value>
        bool ShowRungsInformations { get; set; }

        /// <summary>
        /// Toggles selection on pou.
        /// </summary>
        /// <param name="pou">The pou.</param>
        void ToggleSelectionOnPou(PouController pou);

        /// <summary>
        /// Selects the pou.
        /// </summary>
        /// <param name="pou">The pou.</param>
        /// <param name="multiselect">if set to <c>true</c> [multiselect].</param>
        void SelectPou(PouController pou, bool multiselect = false);

        /// <summary>
        /// Adds the new mast pou.
        /// </summary>
        /// <param name="languageType">Type of the language.</param>
        /// <param name="index">The index.</param>
        void AddNewMastPou(LanguageType languageType, int index = -1);

        /// <summary>
        /// Adds the new IL ladder mast pou.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="index">The index.</param>
        void AddNewIlLadderMastPou(LanguageType language, int index = -1);

        /// <summary>
        /// Adds the il ladder mast pou.
        /// </summary>
        /// <param name="mastPou">The mast pou.</param>
        /// <param name="language">The language.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        IlLadderPou AddIlLadderMastPou(IlLadderPou mastPou, LanguageType language, int index = -1);

        /// <summary>
        /// Adds the new grafcet pou.
        /// </summary>
        /// <param name="index">The index.</param>
        void AddNewGrafcetPou(int index = -1);

        /// <summary>
        /// Adds the grafcet pou.
        /// </summary>
        /// <param name="grafcetPou">The grafcet pou.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        GrafcetPou AddGrafcetPou(GrafcetPou grafcetPou, int index = -1);

        /// <summary>
        /// Deletes the grafcet pou.
        /// </summary>
        /// <param name="grafcetPou">The grafcet pou to delete.</param>
        void DeleteGrafcetPou(GrafcetPou grafcetPou);

        /// <summary>
        /// Deletes the mast pou.
        /// </summary>
        /// <param name="mastPou">The mast pou to delete.</param>
        void DeleteMastPou(ProgramOrganizationUnits mastPou);

        /// <summary>
        /// Moves down mast pous.
        /// </summary>
        /// <param name="mastPous">The mast pous.</param>
        void MoveDownMastPous(List<ProgramOrganizationUnits> mastPous);

        /// <summary>
        /// Moves up mast pous.
        /// </summary>
        /// <param name="mastPous">The mast pous.</param>
        void MoveUpMastPous(List<ProgramOrganizationUnits> mastPous);

        /// <summary>
        /// Adds the new fast pou.
        /// </summary>
        /// <param name="languageType">Type of the language.</param>
        void AddNewFastPou(LanguageType languageType);

        /// <summary>
        /// Adds the fast pou.
        /// </summary>
        /// <param name="fastPou">The fast pou.</param>
        /// <param name="languageType">Type of the language.</param>
        /// <returns></returns>
        PeriodicPou AddFastPou(PeriodicPou fastPou, LanguageType languageType);

        /// <summary>
        /// Deletes the fast pou.
        /// </summary>
        /// <param name="fastPou">The fast pou.</param>
        void DeleteFastPou(PeriodicPou fastPou);

        /// <summary>
        /// Unassigns the pou from fast.
        /// </summary>
        /// <param name="periodicPou">The periodic pou.</param>
        void UnassignPouToFast(PeriodicPou periodicPou);

        /// <summary>
        /// Adds the new event pou.
        /// </summary>
        /// <param name="languageType">Type of the language.</param>
        /// <param name="eventAddress">The event address.</param>
        void AddNewEventPou(LanguageType languageType, string eventAddress);

        /// <summary>
        /// Adds the event pou.
        /// </summary>
        /// <param name="eventPou">The event pou.</param>
        /// <param name="languageType">Type of the language.</param>
        /// <param name="eventAddress">The event address.</param>
        /// <returns></returns>
        EventPou AddEventPou(EventPou eventPou, LanguageType languageType, string eventAddress);

        /// <summary>
        /// Deletes the event pou.
        /// </summary>
        /// <param name="eventPou">The event pou.</param>
        void DeleteEventPou(EventPou eventPou);

        /// <summary>
        /// Unassigns the pou to event.
        /// </summary>
        /// <param name="eventPou">The event pou.</param>
        void UnassignPouToEvent(EventPou eventPou);

        /// <summary>
        /// Adds the new free pou.
        /// </summary>
        /// <param name="languageType">Type of the language.</param>
        /// <param name="index">The index.</param>
        void AddNewFreePou(LanguageType languageType, int index = -1);

        /// <summary>
        /// Adds the free pou.
        /// </summary>
        /// <param name="freePou">The free pou.</param>
        /// <param name="languageType">Type of the language.</param>
        /// <returns></returns>
        FreePou AddFreePou(FreePou freePou, LanguageType languageType, int index = -1);

        /// <summary>
        /// Deletes the free pou.
        /// </summary>
        /// <param name="freePou">The free pou.</param>
        void DeleteFreePou(FreePou freePou);

        /// <summary>
        /// Assigns the pou to fast.
        /// </summary>
        /// <param name="freePou">The free pou.</param>
        void AssignPouToFast(FreePou freePou);

        /// <summary>
        /// Assigns the pou to event.
        /// </summary>
        /// <param name="freePou">The free pou.</param>
        /// <param name="eventAddress">The event address.</param>
        void AssignPouToEvent(FreePou freePou, string eventAddress);

        /// <summary>
        /// Adds the new user function pou.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="index">The index.</param>
        void AddNewUserFunctionPou(LanguageType language, int index = -1);

        /// <summary>
        /// Adds the user function pou.
        /// </summary>
        /// <param name="userFunctionPou">The user function pou.</param>
        /// <param name="language">The language.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        UserFunctionPou AddUserFunctionPou(UserFunctionPou userFunctionPou, LanguageType language, int index = -1);

        /// <summary>
        /// Prepares the user function pou adding.
        /// </summary>
        /// <param name="insertionIndex">Index of the insertion.</param>
        /// <param name="udfCount">The UDF count.</param>
        void PrepareUserFunctionPouAdding(int insertionIndex, int udfCount);

        /// <summary>
        /// Finalizes the user function pou adding.
        /// </summary>
        /// <param name="insertionIndex">Index of the insertion.</param>
        /// <param name="udfCount">The UDF count.</param>
        void FinalizeUserFunctionPouAdding(int insertionIndex, int udfCount);

        /// <summary>
        /// Prepares the user function pou adding.
        /// </summary>
        /// <param name="insertionIndexes">The insertion indexes.</param>
        void PrepareUserFunctionPouAdding(List<int> insertionIndexes);

        /// <summary>
        /// Finalizes the user function pou adding.
        /// </summary>
        /// <param name="insertionIndexes">The insertion indexes.</param>
        void FinalizeUserFunctionPouAdding(List<int> insertionIndexes);

        /// <summary>
        /// Deletes the user function pou.
        /// </summary>
        /// <param name="userFunctionPou">The user function pou.</param>
        void DeleteUserFunctionPou(UserFunctionPou userFunctionPou);

        /// <summary>
        /// Prepares the user function removing.
        /// </summary>
        /// <param name="deletionIndex">Index of the deletion.</param>
        /// <param name="udfCount">The UDF count.</param>
        void PrepareUserFunctionRemoving(int deletionIndex, int udfCount);

        /// <summary>
        /// Finalizes the user function removing.
        /// </summary>
        /// <param name="deletionIndex">Index of the deletion.</param>
        /// <param name="udfCount">The UDF count.</param>
        void FinalizeUserFunctionRemoving(int deletionIndex, int udfCount);

        /// <summary>
        /// Prepares the user function removing.
        /// </summary>
        /// <param name="deletionIndexes">The deletion indexes.</param>
        void PrepareUserFunctionRemoving(List<int> deletionIndexes);

        /// <summary>
        /// Finalizes the user function removing.
        /// </summary>
        /// <param name="deletionIndexes">The deletion indexes.</param>
        void FinalizeUserFunctionRemoving(List<int> deletionIndexes);

        /// <summary>
        /// Adds the new user function block pou.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="index">The index.</param>
        void AddNewUserFunctionBlockPou(LanguageType language, int index = -1);

        /// <summary>
        /// Adds the user function block pou.
        /// </summary>
        /// <param name="userFunctionBlock">The user function block.</param>
        /// <param name="language">The language.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        UserFunctionBlockPou AddUserFunctionBlockPou(UserFunctionBlockPou userFunctionBlock, LanguageType language, int index = -1);

        /// <summary>
        /// Adds the user function block pou.
        /// </summary>
        /// <param name="userFunctionBlock">The user function block.</param>
        /// <param name="language">The language.</param>
        /// <param name="udfsToBeCreated">The udfs to be created.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        UserFunctionBlockPou AddUserFunctionBlockPou(UserFunctionBlockPou userFunctionBlock, LanguageType language, IEnumerable<string> udfsToBeCreated, int index);

        /// <summary>
        /// Prepares the user function block pou adding.
        /// </summary>
        /// <param name="insertionIndex">Index of the insertion.</param>
        /// <param name="udfCount">The udf count.</param>
        void PrepareUserFunctionBlockPouAdding(int insertionIndex, int udfCount);

        /// <summary>
        /// Finalizes the user function block pou adding.
        /// </summary>
        /// <param name="insertionIndex">Index of the insertion.</param>
        /// <param name="udfCount">The udf count.</param>
        void FinalizeUserFunctionBlockPouAdding(int insertionIndex, int udfCount);

        /// <summary>
        /// Prepares the user function block pou adding.
        /// </summary>
        /// <param name="insertionIndexes">The insertion indexes.</param>
        void PrepareUserFunctionBlockPouAdding(List<int> insertionIndexes);

        /// <summary>
        /// Finalizes the user function block pou adding.
        /// </summary>
        /// <param name="insertionIndexes">The insertion indexes.</param>
        void FinalizeUserFunctionBlockPouAdding(List<int> insertionIndexes);

        /// <summary>
        /// Deletes the user function block.
        /// </summary>
        /// <param name="userFunctionBlock">The user function block.</param>
        void DeleteUserFunctionBlockPou(UserFunctionBlockPou userFunctionBlock);

        /// <summary>
        /// Prepares the user function block removing.
        /// </summary>
        /// <param name="deletionIndex">Index of the deletion.</param>
        /// <param name="udfCount">The udf count.</param>
        void PrepareUserFunctionBlockRemoving(int deletionIndex, int udfCount);

        /// <summary>
        /// Finalizes the user function block removing.
        /// </summary>
        /// <param name="deletionIndex">Index of the deletion.</param>
        /// <param name="udfCount">The udf count.</param>
        void FinalizeUserFunctionBlockRemoving(int deletionIndex, int udfCount);

        /// <summary>
        /// Prepares the user function block removing.
        /// </summary>
        /// <param name="deletionIndexes">The deletion indexes.</param>
        void PrepareUserFunctionBlockRemoving(List<int> deletionIndexes);

        /// <summary>
        /// Finalizes the user function block removing.
        /// </summary>
        /// <param name="deletionIndexes">The deletion indexes.</param>
        void FinalizeUserFunctionBlockRemoving(List<int> deletionIndexes);

        /// <summary>
        /// Deletes the pou.
        /// </summary>
        /// <param name="pou">The pou.</param>
        void DeletePou(ProgramOrganizationUnits pou);

        /// <summary>
        /// Reloads the pous.
        /// </summary>
        /// <param name="pousDictionary">The pous dictionary.</param>
        void ReloadPous(Dictionary<ProgramOrganizationUnits, Tuple<int, int>> pousDictionary);

        /// <summary>
        /// Copies the rungs.
        /// </summary>
        /// <param name="rungControllers">The rung controllers.</param>
        void CopyRungs(ObservableCollection<RungController> rungControllers);

        /// <summary>
        /// Pastes the rungs.
        /// </summary>
        /// <param name="pouId">The pou id.</param>
        /// <param name="index">The index.</param>
        void PasteRungs(Guid pouId, int index = -1);

        /// <summary>
        /// Copies the selected mast pous.
        /// </summary>
        void CopySelectedMastPous();

        /// <summary>
        /// Copies the selected periodic pous.
        /// </summary>
        void CopySelectedPeriodicPous();

        /// <summary>
        /// Copies the selected free pous.
        /// </summary>
        void CopySelectedFreePous();

        /// <summary>
        /// Copies the selected event pous.
        /// </summary>
        void CopySelectedEventPous();

        /// <summary>
        /// Copies the selected user function pous.
        /// </summary>
        void CopySelectedUserFunctionPous();

        /// <summary>
        /// Copies the selected user function block pous.
        /// </summary>
        void CopySelectedUserFunctionBlockPous();

        /// <summary>
        /// Pastes the pous to mast.
        /// </summary>
        /// <param name="index">The index.</param>
        void PastePousToMast(int index = -1);

        /// <summary>
        /// Pastes the pous to fast.
        /// </summary>
        /// <param name="index">The index.</param>
        void PastePousToFast(int index = -1);

        /// <summary>
        /// Pastes the pous to event.
        /// </summary>
        /// <param name="eventAddress">The event address.</param>
        /// <param name="index">The index.</param>
        void PastePousToEvent(string eventAddress, int index = -1);

        /// <summary>
        /// Pastes the pous to free.
        /// </summary>
        /// <param name="index">The index.</param>
        void PastePousToFree(int index = -1);

        /// <summary>
        /// Pastes the pous to user function.
        /// </summary>
        /// <param name="index">The index.</param>
        void PastePousToUserFunction(int index = -1);

        /// <summary>
        /// Pastes the pous to user function block pou.
        /// </summary>
        /// <param name="index">The index.</param>
        void PastePousToUserFunctionBlockPou(int index = -1);

        /// <summary>
        /// Exports all mast pous.
        /// </summary>
        void ExportAllMastPous();

        /// <summary>
        /// Exports the selected mast pous.
        /// </summary>
        void ExportSelectedMastPous();

        /// <summary>
        /// Exports all periodic pous.
        /// </summary>
        void ExportAllPeriodicPous();

        /// <summary>
        /// Exports the selected periodic pous.
        /// </summary>
        void ExportSelectedPeriodicPous();

        /// <summary>
        /// Exports all event pous.
        /// </summary>
        void ExportAllEventPous();

        /// <summary>
        /// Exports the selected event pous.
        /// </summary>
        void ExportSelectedEventPous();

        /// <summary>
        /// Exports all free pous.
        /// </summary>
        void ExportAllFreePous();

        /// <summary>
        /// Exports the selected free pous.
        /// </summary>
        void ExportSelectedFreePous();

        /// <summary>
        /// Exports all user function pous.
        /// </summary>
        void ExportAllUserFunctionPous();

        /// <summary>
        /// Exports all user function block pous.
        /// </summary>
        void ExportAllUserFunctionBlockPous();

        /// <summary>
        /// Exports the selected user function pous.
        /// </summary>
        void ExportSelectedUserFunctionPous();

        /// <summary>
        /// Exports the selected user function block pous.
        /// </summary>
        void ExportSelectedUserFunctionBlockPous();

        /// <summary>
        /// Imports all mast pous.
        /// </summary>
        void ImportAllMastPous();

        /// <summary>
        /// Imports the selected mast pous.
        /// </summary>
        /// <param name="index">The index.</param>
        void ImportSelectedMastPous(int index = -1);

        /// <summary>
        /// Imports all free pous.
        /// </summary>
        void ImportAllFreePous();

        /// <summary>
        /// Imports the selected free pous.
        /// </summary>
        /// <param name="index">The index.</param>
        void ImportSelectedFreePous(int index = -1);

        /// <summary>
        /// Imports all user function pous.
        /// </summary>
        void ImportAllUserFunctionPous();

        /// <summary>
        /// Imports all user function block pous.
        /// </summary>
        void ImportAllUserFunctionBlockPous();

        /// <summary>
        /// Imports the selected user function pous.
        /// </summary>
        /// <param name="index">The index.</param>
        void ImportSelectedUserFunctionPous(int index = -1);

        /// <summary>
        /// Imports the selected user function block pous.
        /// </summary>
        /// <param name="index">The index.</param>
        void ImportSelectedUserFunctionBlockPous(int index = -1);

        /// <summary>
        /// Adds the rung.
        /// </summary>
        /// <param name="pouId">The pou id.</param>
        void AddRung(Guid pouId);

        /// <summary>
        /// Adds the rung.
        /// </summary>
        /// <param name="rungEntity">The rung entity.</param>
        /// <param name="pouId">The pou id.</param>
        /// <param name="index">The index.</param>
        void AddRung(RungEntity rungEntity, Guid pouId, int index);

        /// <summary>
        /// Removes the rung.
        /// </summary>
        /// <param name="rungEntity">The rung entity.</param>
        /// <param name="pouId">The pou id.</param>
        void RemoveRung(RungEntity rungEntity, Guid pouId);

        /// <summary>
        /// Moves up rungs.
        /// </summary>
        /// <param name="rungEntities">The rung entities.</param>
        /// <param name="pouId">The pou id.</param>
        void MoveUpRungs(List<RungEntity> rungEntities, Guid pouId);

        /// <summary>
        /// Moves down rungs.
        /// </summary>
        /// <param name="rungEntities">The rung entities.</param>
        /// <param name="pouId">The pou id.</param>
        void MoveDownRungs(List<RungEntity> rungEntities, Guid pouId);

        /// <summary>
        /// Determines whether [add rung objects to watch list can execute].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [add rung objects to watch list can execute]; otherwise, <c>false</c>.
        /// </returns>
        bool AddRungObjectsToWatchListCanExecute();

        /// <summary>
        /// Adds the rung objects to watch list execute.
        /// </summary>
        void AddRungObjectsToWatchListExecute();

        /// <summary>
        /// Gets the il ladder controller descriptors.
        /// </summary>
        /// <param name="ilLadderController">The il ladder controller.</param>
        /// <param name="exludedRungIds">The exluded rung ids.</param>
        /// <returns></returns>
        IEnumerable<string> GetIlLadderControllerDescriptors(IlLadderController ilLadderController, IEnumerable<Guid> exludedRungIds);

        /// <summary>
        /// Gets all rung controller descriptors.
        /// </summary>
        /// <param name="rungController">The rung controller.</param>
        /// <param name="addNonMonitorableElement">if set to <c>true</c> [add non monitorable element].</param>
        /// <returns></returns>
        IEnumerable<string> GetAllRungControllerDescriptors(IRungController rungController, bool addNonMonitorableElement);

        /// <summary>
        /// Copies the watch lists.
        /// </summary>
        /// <param name="watchLists">The watch lists.</param>
        void CopyWatchLists(List<WatchListEntity> watchLists);

        /// <summary>
        /// Deletes the watch list.
        /// </summary>
        /// <param name="watchList">The watch list.</param>
        void DeleteWatchList(WatchListEntity watchList);

        /// <summary>
        /// Adds the watchlist execute.
        /// </summary>
        void AddWatchlistExecute();

        /// <summary>
        /// Adds the watchlist can execute.
        /// </summary>
        /// <returns></returns>
        bool AddWatchlistCanExecute();

        /// <summary>
        /// Removes the watchlist execute.
        /// </summary>
        /// <param name="wathlistId">The wathlist id.</param>
        void RemoveWatchlistExecute(Guid wathlistId);

        /// <summary>
        /// Removes the watchlist can execute.
        /// </summary>
        /// <param name="wathlistId">The wathlist id.</param>
        /// <returns></returns>
        bool RemoveWatchlistCanExecute(Guid wathlistId);

        /// <summary>
        /// Toggles selection on watch list.
        /// </summary>
        /// <param name="watchList">The watch list.</param>
        void ToggleSelectionOnWatchList(WatchListViewModel watchList);

        /// <summary>
        /// Selects the watch list.
        /// </summary>
        /// <param name="watchListViewModel">The watch list view model.</param>
        /// <param name="multiselect">if set to <c>true</c> [multiselect].</param>
        void SelectWatchList(WatchListViewModel watchListViewModel, bool multiselect = false);

        /// <summary>
        /// Copies the selected watch lists.
        /// </summary>
        void CopySelectedWatchLists();

        /// <summary>
        /// Pastes the watch lists.
        /// </summary>
        /// <param name="index">The index.</param>
        void PasteWatchLists(int index = -1);

        /// <summary>
        /// Exports all watch lists.
        /// </summary>
        void ExportAllWatchLists();

        /// <summary>
        /// Exports the selected watch lists.
        /// </summary>
        void ExportSelectedWatchLists();

        /// <summary>
        /// Imports all watch lists.
        /// </summary>
        void ImportAllWatchLists();

        /// <summary>
        /// Imports the selected watch lists.
        /// </summary>
        /// <param name="index">The index.</param>
        void ImportSelectedWatchLists(int index = -1);

        /// <summary>
        /// Validates the grafcet step pou controller.
        /// </summary>
        void ValidateGrafcetStepPouController();

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>The search text.</value>
        string SearchText { get; set; }

        /// <summary>
        /// Gets or sets the symbol text.
        /// </summary>
        /// <value>The symbol text.</value>
        string SymbolText { get; set; }

        /// <summary>
        /// Shows the cross reference from grids command execute.
        /// </summary>
        /// <param name="elt2Search">The elt2 search.</param>
        void ShowCrossRefFromGridsCommandExecute(string elt2Search);

        /// <summary>
        /// Shows the cross ref from grids command can execute.
        /// </summary>
        /// <param name="elt2Search">The elt2 search.</param>
        /// <returns></returns>
        bool ShowCrossRefFromGridsCommandCanExecute(string elt2Search);

        /// <summary>
        /// Gets a value indicating whether this instance is drag allowed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is drag allowed; otherwise, <c>false</c>.
        /// </value>
        bool IsDragAllowed { get; }

        /// <summary>
        /// Gets the selected data objects.
        /// </summary>
        /// <value>
        /// The selected data objects.
        /// </value>
        ObservableCollection<IDataConfigurationViewModel> SelectedDataObjects { get; }

        /// <summary>
        /// Copies the function block configuration can execute.
        /// </summary>
        /// <returns>true or false</returns>
        bool CopyFunctionBlockConfigurationCanExecute();

        /// <summary>
        /// Copies the function block configuration execute.
        /// </summary>
        void CopyFunctionBlockConfigurationExecute();

        /// <summary>
        /// Pastes the function block configuration can execute.
        /// </summary>
        /// <returns>true or false</returns>
        bool PasteFunctionBlockConfigurationCanExecute();

        /// <summary>
        /// Pastes the function block configuration execute.
        /// </summary>
        void PasteFunctionBlockConfigurationExecute();

        /// <summary>
        /// Copies the text from grid command can execute.
        /// </summary>
        /// <param name="txt2Copy">The TXT2 copy.</param>
        /// <returns>true or false</returns>
        bool CopyTextFromGridCommandCanExecute(string txt2Copy);

        /// <summary>
        /// Copies the text from grid command execute.
        /// </summary>
        /// <param name="txt2Copy">The TXT2 copy.</param>
        void CopyTextFromGridCommandExecute(string txt2Copy);

        /// <summary>
        /// Called when SmartCoding activated
        /// </summary>
        void SmartCodingAwaken();

        /// <summary>
        /// Updates the data objects view model.
        /// Called by undo redo
        /// </summary>
        void UpdateDataObjectsViewModel();

        /// <summary>
        /// Tests if rising and falling contacts can be add in current PLC.
        /// </summary>
        /// <param name="elementType"> The type of the contact to add</param>
        /// <param name="numberToAdd">How many to add</param>
        /// <returns></returns>
        bool CanAddRisingFalling(ProgramElementTypes elementType, int numberToAdd);

        /// <summary>
        /// Gets the rising falling paste error for the specified rung entities.
        /// </summary>
        /// <param name="rungEntities">The rung entities.</param>
        string GetRisingFallingPasteError(List<RungEntity> rungEntities);

        /// <summary>
        /// Sets the full screen execute.
        /// </summary>
        void SetFullScreenExecute();

        /// <summary>
        /// Shows the rungs informations.
        /// </summary>
        void ShowHideRungsInformations();

        /// <summary>
        /// Shows the watchlists export popup.
        /// </summary>
        void ShowWatchlistsExportPopup();

        /// <summary>
        /// Shows the watchlists import popup.
        /// </summary>
        /// <param name="index">The index.</param>
        void ShowWatchlistImportPopup(int index);

        /// <summary>
        /// Indicates if the name of a UDFB is correct regarding to naming rules (content and uniqueness).
        /// </summary>
        /// <param name="userFunctionBlockPou">The UDFB to check</param>
        /// <param name="newName">The new name to test</param>
        /// <returns>True if the name is correct, false otherwise</returns>
        bool IsCorrectUdfbName(UserFunctionBlockPou userFunctionBlockPou, string newName);

        /// <summary>
        /// Indicates if the name of a UDF is correct regarding to naming rules (content and uniqueness).
        /// </summary>
        /// <param name="userFunctionPou">The UDF to check</param>
        /// <param name="newName">The new name to test</param>
        /// <returns>True if the name is correct, false otherwise</returns>
        bool IsCorrectUdfName(UserFunctionPou userFunctionPou, string newName);

        /// <summary>
        /// Sets the toolbar focus.
        /// </summary>
        /// <param name="isToolbarFocused">if set to <c>true</c> [is toolbar focused].</param>
        void SetToolbarFocus(bool isToolbarFocused);

        /// <summary>
        /// Pastes the il ladder pou.
        /// </summary>
        /// <typeparam name="T">some kind of IL/Ladder pou</typeparam>
        /// <param name="pastedPou">The pasted pou.</param>
        /// <param name="udfsToBeCreated">The udfs to be created.</param>
        /// <param name="index">The index.</param>
        /// <returns>Some kind of IL/Ladder pou</returns>
        T PasteIlLadderPou<T>(T pastedPou, IEnumerable<string> udfsToBeCreated, int index = -1) where T : IlLadderPou;

        /// <summary>
        /// Pastes the il ladder pou.
        /// </summary>
        /// <typeparam name="T">some kind of IL/Ladder pou</typeparam>
        /// <param name="pastedPou">The pasted pou.</param>
        /// <param name="index">The index.</param>
        /// <returns>Some kind of IL/Ladder pou</returns>
        T PasteIlLadderPou<T>(T pastedPou, int index = -1) where T : IlLadderPou;

        /// <summary>
        /// Manages the temate function block initialization.
        /// </summary>
        void ManageTempateFunctionBlockInitialization();
    }
}

/*
 * Handles rung-level editing for an IL/ladder POU. This covers pasting rungs from the clipboard,
 * deleting one or several rungs offline or through the online connection, moving rungs up or down,
 * clearing IL and ladder selections, and gating ladder row and column edits. Paste and
 * multi-delete open a ProgramTreeControllerChanges batch and close it when done. They also switch
 * off the shared validation service's DisableValidation-guarded checks during the work, restore
 * the saved flag, and then run one validation. Single-rung deletion builds an offline delete
 * delegate. The delegate either runs at once or is passed, together with an undo-stack clear, to
 * the connection controller for an online delete. Moves swap RungIndex values with the
 * neighbouring rung and then move the entity inside Pou.RungEntities.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.Controls.Input;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder
{
	public partial class IlLadderController : PouController
	{
		/// <summary>
		/// An index of -1 means no explicit position is passed; any value of 0 or more makes the
		/// clipboard rungs be reversed before each one is pasted at that same index.
		/// </summary>
		public void PasteRungs(int index = -1)
		{
			ProgramTreeControllerChanges.BeginPasteRungs();
			AsyncHelper.LockOperation();
			RungCopyPaste rungCopyPaste = ClipboardHelper.GetCloneXmlDataFromClipboard<RungCopyPaste>();
			if (rungCopyPaste != null)
			{
				// The whole paste is silently refused if any clipboard rung has an IL line equal
				// to "ENDT" or a ladder EndSubroutine element; no message is shown.
				if (rungCopyPaste.Rungs.Any((RungEntity rung) => rung.InstructionLines.Any((InstructionLineEntity il) => il.InstructionLine.Equals("ENDT")) || rung.LadderElements.Any((LadderEntity l) => l.ElementType == ProgramElementTypes.EndSubroutine)))
				{
					// Every early return must unlock the operation and end the paste batch opened
					// by BeginPasteRungs.
					AsyncHelper.UnlockOperation();
					ProgramTreeControllerChanges.EndPasteRungs();
					return;
				}
				// A non-empty rising/falling error aborts the paste with a message, but this
				// happens only when a view is attached to display it.
				string risingFallingPasteError = _programController.GetRisingFallingPasteError(rungCopyPaste.Rungs);
				if (!string.IsNullOrEmpty(risingFallingPasteError) && AttachedView != null)
				{
					AsyncHelper.UnlockOperation();
					ProgramTreeControllerChanges.EndPasteRungs();
					AttachedView.Display(risingFallingPasteError, LocalizationResources.Error, InformationLevel.Error);
					return;
				}
				rungCopyPaste.SanitizeBeforePasting();
				ProgramOptionViewModel programOptionViewModel = new ProgramOptionViewModel(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>(), rungCopyPaste);
				// Only AcceptDialog applies the options chosen in the dialog to the clipboard
				// data; any other response still pastes the rungs as sanitized.
				QuestionResponses questionResponses = _programController.AttachedView.AskUserBeforePaste(programOptionViewModel);
				if (questionResponses == QuestionResponses.AcceptDialog)
				{
					CopyPasteHelper.RestoreProgramCopyPaste(rungCopyPaste, programOptionViewModel);
				}
				if (index >= 0)
				{
					rungCopyPaste.Rungs.Reverse();
				}
				// Validation is suspended for the whole loop so that each pasted rung does not
				// trigger its own run. The previous flag value is kept and restored afterwards,
				// and then one POU-and-rung validation covers everything pasted.
				bool disableValidation = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
				ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;
				// Starts as a fresh entity, so with an empty clipboard list it stays non-null and
				// its Id is still used for the selection lookup below.
				RungEntity rungEntity = new RungEntity();
				foreach (RungEntity clipboardRung in rungCopyPaste.Rungs)
				{
					rungEntity = PasteRung(clipboardRung, index);
					// A null result stops the loop. Rungs pasted before it stay in place, and no
					// rung is selected afterwards.
					if (rungEntity == null)
					{
						break;
					}
				}
				ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = disableValidation;
				_programValidationService.ValidationProgram(ValidationTypes.PouAndRung);
				if (rungEntity != null)
				{
					// Selects the controller of the last rung pasted in loop order.
					SelectedRung = GetRungController(rungEntity.Id);
				}
			}
			AsyncHelper.UnlockOperation();
			ProgramTreeControllerChanges.EndPasteRungs();
		}

		public bool CanAddRisingFalling(ProgramElementTypes elementType, int numberToAdd)
		{
			return _programController.CanAddRisingFalling(elementType, numberToAdd);
		}

		public virtual bool PasteRungsCommandCanExecute()
		{
			// Pasting needs configuration editing rights and exactly one selected POU controller.
			if (!ApplicationContext.CanEditConfiguration || _programController.SelectedPouController == null || _programController.SelectedPouControllers.Count > 1)
			{
				return false;
			}
			// A rung flagged IsInitTemplateFunctionBlocks blocks pasting while it is selected.
			if (SelectedRung != null && SelectedRung.IsInitTemplateFunctionBlocks)
			{
				return false;
			}
			return true;
		}

		public void DeleteRung(RungController rung, bool needValidation = true)
		{
			if (_pou != null)
			{
				// Only builds the delete delegate; nothing is removed until it is invoked here or
				// by the connection controller.
				Action action = DeleteRungOffline(rung, needValidation);
				// On the online path the offline delete runs first and the undo stack is cleared
				// after it; the direct offline call below does not clear the undo stack.
				List<Action> onCompletedActions = new List<Action>
				{
					action,
					delegate
					{
						ServiceLocator.Current.GetInstance<IUndoManager>().ClearStack();
					}
				};
				// The online route needs a connected and synchronized controller, a rung that
				// passes the delete check, and compiled body instructions. A rung without compiled
				// instructions is deleted offline even while connected.
				if (ApplicationContext.ConnectedAndSync && DeleteRungCommandCanExecute(rung) && rung.Entity.BodyCompiledInstructions.Any())
				{
					QuestionResponses questionResponses = rung.AttachedView.AskDeleteRungOnline(CommonLocalizationResources.DeleteRungOnlineConfirmationTitle, string.Format(CommonLocalizationResources.DeleteRungOnlineConfirmationMessage, rung.RungViewModel.DisplayedName));
					// Any answer other than Cancel goes ahead with the online delete.
					if (questionResponses != QuestionResponses.Cancel)
					{
						DeleteRungOnline(rung, onCompletedActions);
					}
				}
				else
				{
					action();
				}
			}
		}

		private Action DeleteRungOffline(RungController rung, bool needValidation)
		{
			return delegate
			{
				rung.Disposing();
				_debugMessageService.ClearRungMessages(rung);
				// The tree is notified with the rung's current position, which must be read before
				// the entity is removed from the collection.
				ProgramTreeControllerChanges.RemoveRung(_pou.Id, rung.Entity, Pou.RungEntities.IndexOf(rung.Entity));
				rung.Label = string.Empty;
				// The target is computed before removal and clamped at 0. For example, deleting
				// RungIndex 3 selects the controller at position 2, and deleting RungIndex 0
				// selects position 0.
				int value = Math.Max(0, rung.Entity.RungIndex - 1);
				Pou.RungEntities.Remove(rung.Entity);
				SelectedRung = (_rungControllers.Any() ? _rungControllers[value] : null);
				if (needValidation)
				{
					_programValidationService.RunMainValidation();
				}
				// Every remaining controller refreshes its position after the removal has shifted
				// the indices.
				foreach (RungController rungControlle in _rungControllers)
				{
					rungControlle.UpdatePositionInPou();
				}
			};
		}

		private void DeleteRungOnline(RungController rung, IEnumerable<Action> onCompletedActions)
		{
			_programController.AttachedView.ConnectionControllerInstance.DeleteRungOnlineExecute(rung, onCompletedActions);
		}

		public void DeleteRung(RungEntity rungEntity, bool needValidation = true)
		{
			RungController rungController = GetRungController(rungEntity);
			DeleteRung(rungController, needValidation);
		}

		public void DeleteRungCommandExecute(RungController rung, bool needValidation)
		{
			DeleteRung(rung, needValidation);
		}

		public virtual bool DeleteRungCommandCanExecute(RungController rung)
		{
			// The rung must belong to this POU, must have no floating ladder element, and edit
			// rights are required. Offline this is enough; while connected and synced, the online
			// rules below also apply.
			if (rung != null && !rung.IsInitTemplateFunctionBlocks && _rungControllers.Any((RungController r) => r.Entity.Id == rung.Entity.Id) && _programController.SelectedPouController != null && !rung.LadderElements.Any((LadderElementViewModel e) => e.IsFloating) && ApplicationContext.CanEditProgram)
			{
				return !ApplicationContext.ConnectedAndSync || (ApplicationContext.ConnectedAndSync && DeleteRungOnlineCanExecute(rung));
			}
			return false;
		}

		private bool DeleteRungOnlineCanExecute(RungController rungController)
		{
			bool secondRungBlocksDeletion = false;
			bool isRungDeletable = true;
			// POU-type rules apply only to the first rung (RungIndex 0); any other rung skips
			// straight to the common checks.
			if (rungController.Entity.RungIndex == 0)
			{
				switch (_pouType)
				{
				case PouType.Program:
				case PouType.Function:
				case PouType.ActionProgram:
				case PouType.TransitionProgram:
					// For these types the first rung cannot go online if the second rung defines a
					// label or takes part in a For relation.
					secondRungBlocksDeletion = DoesSecondRungDefineLabel(rungController);
					break;
				}
				switch (_pouType)
				{
				case PouType.Function:
					isRungDeletable = true;
					break;
				case PouType.FunctionBlock:
					// The first rung of a FunctionBlock is never deletable online. For Program,
					// Action and Transition POUs it is deletable only while more than one rung
					// exists; other types keep the default true.
					isRungDeletable = false;
					break;
				case PouType.Program:
				case PouType.ActionProgram:
				case PouType.TransitionProgram:
					isRungDeletable = (Rungs.Count > 1);
					break;
				}
			}
			// The management level must support online add/delete, and the rung must be editable,
			// unlabelled and shown in ladder view.
			if (Supports.SupportsAddDeleteRungOnline(CurrentProject.ManagementLevel) && isRungDeletable && !secondRungBlocksDeletion && rungController.CanEditRung && string.IsNullOrEmpty(rungController.Label))
			{
				return rungController.IsLadderSelected;
			}
			return false;
		}

		private bool DoesSecondRungDefineLabel(RungController rungController)
		{
			// The second rung is found by RungIndex 1, not by collection position.
			RungController secondRung = Rungs.FirstOrDefault((RungController r) => r.Entity.RungIndex == 1);
			if (secondRung != null)
			{
				if (!string.IsNullOrEmpty(secondRung.Label))
				{
					return true;
				}
				IEnumerable<IlLadderIndexRelations> relations = ServiceLocator.Current.GetInstance<ILoopsAndConditionsIndexService>().GetRelations(secondRung.Entity);
				return relations.Any((IlLadderIndexRelations l) => l.InstructionType == InstructionType.For);
			}
			return false;
		}

		public void DeleteSelectedRungCommandExecute()
		{
			SECursor.OverrideCursor = Cursors.Wait;
			// Works on a copy of the selection and deletes from the last entry back. Each delete
			// skips validation, and one main validation runs at the end instead.
			ObservableCollection<RungController> observableCollection = new ObservableCollection<RungController>(_selectedRungs);
			ProgramTreeControllerChanges.BeginRemoveRungs();
			bool disableValidation = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
			ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;
			for (int num = observableCollection.Count - 1; num >= 0; num--)
			{
				RungController rung = observableCollection[num];
				DeleteRungCommandExecute(rung, false);
			}
			ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = disableValidation;
			// Only Function POUs raise PouStatus after a batch delete.
			if (_pouType == PouType.Function)
			{
				RaisePropertyChanged("PouStatus");
			}
			ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
			ProgramTreeControllerChanges.EndRemoveRungs();
			SECursor.OverrideCursor = null;
		}

		public virtual bool DeleteSelectedRungCommandCanExecute()
		{
			if (_selectedRungs.Any() && _selectedRungs.All(DeleteRungCommandCanExecute) && !_selectedRungs.Any((RungController r) => r.AnyIlLineInEdition()) && ApplicationContext.CanEditProgram)
			{
				// While connected and synced, a multi-delete is allowed only for a single selected
				// rung that passes the online checks.
				return !ApplicationContext.ConnectedAndSync || (ApplicationContext.ConnectedAndSync && _selectedRungs.Count == 1 && DeleteRungOnlineCanExecute(SelectedRung));
			}
			return false;
		}

		public void UnselectAllIlItems()
		{
			foreach (RungController rungController in _rungControllers)
			{
				rungController.UnSelectAllInstructionsLines();
			}
		}

		public void UnselectAllLadderItems()
		{
			foreach (RungController rungController in _rungControllers)
			{
				// The current selection is remembered before it is cleared, and the loop walks a
				// list copied from SelectedElements.
				rungController.RememberSelectedItem();
				foreach (LadderElementViewModel item in rungController.SelectedElements.ToList())
				{
					item.IsSelected = false;
				}
			}
		}

		public void UnselectAllButOneLadderItems()
		{
			foreach (RungController rungController in _rungControllers)
			{
				rungController.RememberSelectedItem();
				List<LadderElementViewModel> list = rungController.SelectedElements.ToList();
				// In each rung only the last element of the selection list stays selected; a rung
				// with nothing selected is left unchanged.
				LadderElementViewModel ladderElementViewModel = list.LastOrDefault();
				foreach (LadderElementViewModel item in list)
				{
					if (item != ladderElementViewModel)
					{
						item.IsSelected = false;
					}
				}
			}
		}

		public void RestoreRung(RungController rung)
		{
			// A null rung just clears the selected rung, without making this POU the selected
			// controller.
			_rungControllerselectionCancelled = false;
			if (rung != null)
			{
				_programController.SelectedPouController = this;
			}
			SelectedRung = rung;
		}

		public virtual void MoveRungsUp(List<RungEntity> rungs)
		{
			MoveRungs(rungs, -1);
		}

		public virtual void MoveRungsDown(List<RungEntity> rungs)
		{
			MoveRungs(rungs, 1);
		}

		private void MoveRungs(List<RungEntity> rungs, int deltaIndex)
		{
			SelectedRung = null;
			ProgramTreeControllerChanges.MoveRungs(_pou.Id, rungs, deltaIndex);
			List<RungEntity> list = new List<RungEntity>();
			// Rungs are processed from the far end of the move so that a selected rung is never
			// swapped with another selected one. Moving rungs 2 and 3 down, rung 3 goes to 4 first
			// and then rung 2 goes to 3. In ascending order rung 2 would swap with rung 3, and
			// rung 3 would then swap back.
			list.AddRange(deltaIndex > 0 ? rungs.OrderByDescending((RungEntity r) => r.RungIndex) : rungs.OrderBy((RungEntity r) => r.RungIndex));
			foreach (RungEntity item in list.Where((RungEntity r) => r != null))
			{
				RungController rungController = GetRungController(item);
				int rungIndex = rungController.Entity.RungIndex;
				int newIndex = rungIndex + deltaIndex;
				// The neighbour occupying the target index is looked up before the moved rung's
				// index changes; it takes over the vacated index.
				RungEntity rungEntity = Pou.RungEntities.FirstOrDefault((RungEntity r) => r.RungIndex == newIndex);
				item.RungIndex = newIndex;
				if (rungEntity != null)
				{
					rungEntity.RungIndex = rungIndex;
				}
				// Move treats RungIndex values as collection positions, so the two must stay
				// equal.
				Pou.RungEntities.Move(rungIndex, newIndex);
			}
			foreach (RungEntity rung in rungs)
			{
				// Each moved rung is selected again after the move, since the selection was
				// cleared at the start.
				SelectRung(_rungControllers.FirstOrDefault((RungController r) => r.Entity.Id.Equals(rung.Id)), false, true);
			}
			foreach (RungController controller in _rungControllers)
			{
				controller.UpdatePositionInPou();
			}
			_programValidationService.ValidationProgram(ValidationTypes.LabelOrSubroutine | ValidationTypes.PouAndRung);
		}

		public void SendLadderChangesExecute()
		{
			SendLadderChangesExecute(SelectedRung);
		}

		public bool SendLadderChangesCanExecute()
		{
			return SendLadderChangesCanExecute(SelectedRung);
		}

		public bool InsertLadderLineCommandCanExecute()
		{
			if (CurrentProject != null && !ApplicationContext.IsConnected && SelectedRung != null && SelectedRung.IsLadderSelected && SelectedRung.CanEditRung && SelectedRung.SelectedElements.Count() == 1 && SelectedRung.LadderElements.Any((LadderElementViewModel e) => !e.IsEmpty))
			{
				// A new row is allowed only while the rung is shorter than 255 cell heights.
				return SelectedRung.RungHeight < 255.0 * LadderSettings.CellHeight;
			}
			return false;
		}

		public void InsertLadderLineCommandExecute()
		{
			if (!InsertLadderLineCommandCanExecute())
			{
				// Calling the command while its can-execute check fails throws an exception rather
				// than doing nothing.
				throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, new object[2]
				{
					"InsertLadderLineCommandExecute",
					"InsertLadderLineCommandCanExecute"
				}));
			}
			// The row is inserted relative to the ladder line of the single selected element.
			SelectedRung.AddRow(GetSelectedLadderLine());
		}

		public bool DeleteLadderLineCommandCanExecute()
		{
			if (CurrentProject != null && !ApplicationContext.IsConnected && SelectedRung != null && SelectedRung.IsLadderSelected && SelectedRung.CanEditRung && SelectedRung.SelectedElements.Count() == 1)
			{
				// Deleting a row needs exactly one selected element and at least one non-empty
				// ladder element in the rung.
				return SelectedRung.LadderElements.Any((LadderElementViewModel e) => !e.IsEmpty);
			}
			return false;
		}

		public void DeleteLadderLineCommandExecute()
		{
			if (!DeleteLadderLineCommandCanExecute())
			{
				throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, new object[2]
				{
					"DeleteLadderLineCommandExecute",
					"DeleteLadderLineCommandCanExecute"
				}));
			}
			SelectedRung.DeleteRow(GetSelectedLadderLine());
		}

		public bool InsertLadderColumnCommandCanExecute()
		{
			// Column insertion is allowed only while the POU has fewer than 30 columns and is not
			// connected.
			if (CurrentProject != null && !ApplicationContext.IsConnected && SelectedRung != null && SelectedRung.IsLadderSelected && SelectedRung.CanEditRung && SelectedRung.SelectedElements.Count() == 1 && ColumnCount < 30)
			{
				return true;
			}
			return false;
		}
	}
}

/*
 * Imports program units from a file into the master task list, pastes and copies periodic (fast)
 * units through the clipboard, moves master units, and adds, deletes, assigns or unassigns fast
 * units. Each operation changes CurrentProject.SoftwareConfiguration through helpers, reports the
 * change to ProgramTreeControllerChanges inside a Begin/End pair where one exists, runs
 * validation, and selects the resulting unit's controller. Bulk pastes turn the transaction
 * manager off for the loop and back on afterwards. Import, paste and add are bracketed by
 * AsyncHelper.LockOperation and UnlockOperation.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;
	using System.Linq;
	using System.Windows;
	using Microsoft.Practices.ServiceLocation;
	using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
	using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
	using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
	using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
	using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
	using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
	using JaldeMex.Automation.SoMachineBasic.Business.Resources;
	using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
	using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
	using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
	using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
	using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
	using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
	using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
	using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

	public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController, INotifyPropertyChanged
	{
		/// <summary>
		/// Import pous
		/// </summary>
		public void ImportSelectedMastPous(int index = -1)
		{
			var path = AttachedView.AskImportFilename();
			if (string.IsNullOrEmpty(path))
			{
				return; // Import operation is canceled
			}

			// This check runs before BeginImportPous and LockOperation, so a refusal returns
			// without anything to undo or unlock.
			if (!CanImportToMastPou(path))
			{
				return;
			}

			// BeginImportPous and LockOperation are paired with UnlockOperation and EndImportPous
			// at the end, also when an exception occurs.
			ProgramTreeControllerChanges.BeginImportPous(false);
			AsyncHelper.LockOperation();
			try
			{
			// The prepared result holds three lists: ladder units (Item1), grafcet units (Item2)
			// and subroutines (Item3), pasted below in that order.
			var result = this.PrepareImportMastPou(path);
			var ladderPouList = result.Item1;
			var grafcetPouList = result.Item2;
			var subroutineList = result.Item3;

			// The default of -1 means the insert position is the selected master unit's place in
			// MastPous.
			if (index == -1)
			{
				index = this.CurrentProject.SoftwareConfiguration.MastPous.IndexOf(this.SelectedPouController.Pou);
			}

			if (ladderPouList.Any())
			{
				// ladderIndex keeps the start position for the tree notification while index
				// advances once per pasted unit; starting at 3 with two units, they are pasted at
				// 3 and 4 and index ends at 5, where a later group continues.
				int ladderIndex = index;
				// The finally block also turns the transaction manager back on if a paste throws.
				ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
				List<IlLadderPou> pastedPous = new List<IlLadderPou>();
				IlLadderPou lastPastedPou = null;
				foreach (IlLadderPou pouCopy in ladderPouList)
				{
					lastPastedPou = PasteIlLadderPou(pouCopy, index);
					++index;
					pastedPous.Add(lastPastedPou);
				}

				ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = true;

				ProgramTreeControllerChanges.ImportPous(pastedPous, ladderIndex);
				// The controller of the last pasted unit becomes the selection, with symbols and
				// comments shown.
				IlLadderController pouController = GetPouController(lastPastedPou);
				pouController.DisplaySymbols = true;
				pouController.DisplayComments = true;
				this.SelectedPouController = pouController;

				ProgramValidationService.RunMainValidation();
			}

			if (grafcetPouList.Any())
			{
				// When grafcet units already exist, the insert position is replaced by the highest
				// PouIndex among them, whatever the selection or the ladder group left; existing
				// grafcet units at PouIndex 2 and 5 give index 5.
				if (this.CurrentProject.SoftwareConfiguration.MastPous.Any(p => p is GrafcetPou))
				{
					index = this.CurrentProject.SoftwareConfiguration.MastPous.Where(p => p is GrafcetPou).OrderBy(p => p.PouIndex).Last().PouIndex;
				}

				int grafcetIndex = index;
				ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
				List<GrafcetPou> pastedPous = new List<GrafcetPou>();
				GrafcetPou lastPastedPou = null;
				foreach (GrafcetPou pouCopy in grafcetPouList)
				{
					lastPastedPou = PasteGrafcetPou(pouCopy, index);
					++index;
					pastedPous.Add(lastPastedPou);
				}

				ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = true;

				ProgramTreeControllerChanges.ImportPous(pastedPous, grafcetIndex);
				GrafcetController pouController = GetPouController(lastPastedPou);
				// Display flags are set on each element controller of the chart, not on the
				// grafcet controller itself.
				foreach (IlLadderController ilLadderController in pouController.GrafcetElementControllers)
				{
					ilLadderController.DisplayComments = true;
					ilLadderController.DisplaySymbols = true;
				}

				this.SelectedPouController = pouController;

				ProgramValidationService.RunMainValidation();

				// After the project-wide validation, the grafcet controllers of the newly selected
				// chart are validated.
				pouController.ValidateAllGrafcetController();
			}

			if (subroutineList.Any())
			{
				// Subroutines start from the index left by the earlier groups, or from the
				// selection-based index when none were pasted.
				int subroutineIndex = index;
				ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
				List<IlLadderPou> pastedPous = new List<IlLadderPou>();
				IlLadderPou lastPastedPou = null;
				foreach (IlLadderPou pouCopy in subroutineList)
				{
					lastPastedPou = PasteIlLadderPou(pouCopy, index);
					++index;
					pastedPous.Add(lastPastedPou);
				}

				ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = true;

				ProgramTreeControllerChanges.ImportPous(pastedPous, subroutineIndex);
				IlLadderController pouController = GetPouController(lastPastedPou);
				pouController.DisplaySymbols = true;
				pouController.DisplayComments = true;
				this.SelectedPouController = pouController;

				ProgramValidationService.RunMainValidation();
			}

			// Validate all grafcet
			this._programValidationService.ValidateAllGrafcetController();

			// If the final selection is a grafcet chart, its chart is validated once more; a
			// pasted subroutine group leaves a ladder controller selected, so the cast gives null
			// and this step is skipped.
			var grafcetPouController = this.SelectedPouController as GrafcetController;
			if (grafcetPouController != null)
			{
				grafcetPouController.DoValidateChart();
			}
			}
			finally
			{
				// The transaction manager is set to true here rather than restored to an earlier
				// value, then the lock is released and the import ended, whether or not a paste
				// threw.
				ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = true;
				AsyncHelper.UnlockOperation();
				ProgramTreeControllerChanges.EndImportPous();
			}
		}
		#region Moving
		/// <summary>
		/// MoveMastPous receives +1 to move the units down, and -1 in MoveUpMastPous to move them
		/// up.
		/// </summary>
		public void MoveDownMastPous(List<ProgramOrganizationUnits> mastPous)
		{
			this.MoveMastPous(mastPous, 1);
		}

		/// <summary>
		/// Move Up MastPous
		/// </summary>
		public void MoveUpMastPous(List<ProgramOrganizationUnits> mastPous)
		{
			this.MoveMastPous(mastPous, -1);
		}
		#endregion

		#region Paste Periodic Pou

		/// <summary>
		/// Indicates if the clipboard can be paste to a selected fast pou
		/// </summary>
		/// <returns>true if the clipboard can be paste to a selected fast pou, otherwise false.</returns>
		private bool CanPasteToFastPou()
		{
			// An empty clipboard throws instead of returning false. The checks then run in order:
			// rising/falling elements, the subroutine limit, and the single-unit rule; the first
			// failure shows its message and returns false.
			var sourcePasteIlLadderPous = this.GetClipboardIlLadderPous();

			if (!sourcePasteIlLadderPous.Any())
			{
				throw new NotSupportedException("Unable to past FastPou");
			}

			// Check if rising/falling coils/contacts or rising/falling functions/FBs can be pasted
			var message = this.GetRisingFallingPasteError(sourcePasteIlLadderPous);
			if (!string.IsNullOrEmpty(message))
			{
				this.AttachedView.Display(message, LocalizationResources.Error, InformationLevel.Error);
				return false;
			}

			// With n subroutines in the project and k units on the clipboard, the paste is refused
			// when n + k exceeds SubroutineLimitation.
			if (CurrentProject.SoftwareConfiguration.AllSubroutines.Count() + sourcePasteIlLadderPous.Count() > PlcObjectLimitationConstants.SubroutineLimitation)
			{
				this.AttachedView.Display(string.Format(CultureInfo.CurrentCulture, LocalizationResources.PasteImpossibleTooMuchSubroutines, PlcObjectLimitationConstants.SubroutineLimitation), LocalizationResources.Error, InformationLevel.Error);
				return false;
			}

			// Only one unit may be pasted into the fast task at a time; more than one shows a
			// generic failure message.
			if (sourcePasteIlLadderPous.Count() > 1)
			{
				this.AttachedView.Display(LocalizationResources.PreviousOperationFailed, LocalizationResources.Error, InformationLevel.Error);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Past a periodic pous
		/// </summary>
		public void PastePousToFast(int index = -1)
		{
			// Check clipboard content is paste-able
			if (!this.CanPasteToFastPou())
			{
				return;
			}

			ProgramTreeControllerChanges.BeginPastePous(false);
			AsyncHelper.LockOperation();

			var pasteIlLadderPous = this.PreparePasteIlLadderPouAction<PeriodicPou>();

			// Every unit is pasted at the same index, which is never advanced, and a non-negative
			// index reverses the list first; since the check allows only one unit, the loop runs
			// once.
			if (index >= 0)
			{
				pasteIlLadderPous.Reverse();
			}

			PeriodicPou lastPastedPou = null;
			foreach (PeriodicPou pouCopy in pasteIlLadderPous)
			{
				lastPastedPou = this.PasteIlLadderPou(pouCopy, index);
			}

			// lastPastedPou is set because the check guarantees at least one clipboard unit.
			var illdController = this.GetPouController(lastPastedPou);
			illdController.DisplaySymbols = true;
			illdController.DisplayComments = true;
			this.SelectedPouController = illdController;

			this.ProgramValidationService.RunMainValidation();

			AsyncHelper.UnlockOperation();
			ProgramTreeControllerChanges.EndPastePous();
		}
		#endregion

		#region Copy/Paste Periodic Pou
		/// <summary>
		/// Copy Selected Periodic Pous
		/// </summary>
		public void CopySelectedPeriodicPous()
		{
			if (this.SelectedPouControllers != null && this.SelectedPouControllers.Any())
			{
				// Selected controllers with a unit are ordered by that unit's position in
				// PeriodicPous before OfType keeps the ladder controllers, so the clipboard XML
				// follows project order.
				PeriodicPouCopyPaste copyFreePou = CopyPasteHelper.ExtractPeriodicPouCopyPaste(
					this.CurrentProject,
					this.SelectedPouControllers.Where(p => p.Pou != null).OrderBy(p => CurrentProject.SoftwareConfiguration.PeriodicPous.IndexOf(p.Pou as PeriodicPou)).OfType<IlLadderController>().ToList());

				ClipboardHelper.SetXmlDataToClipboard(copyFreePou);
			}
		}
		#endregion

		#region Fast pous

		/// <summary>
		/// A null argument creates a free unit with the next default name, the first available SR
		/// number and the user's column count, adds it to FreePous, moves it to the fast task and
		/// gives it one rung. A non-null unit is added directly to PeriodicPous and its name is
		/// updated in linked objects.
		/// </summary>
		public PeriodicPou AddFastPou(PeriodicPou fastPou, LanguageType languageType)
		{
			ProgramTreeControllerChanges.BeginAddFastPou();

			if (fastPou == null)
			{
				string name = SubroutineHelper.GetNextFreePouDefaultName(this.CurrentProject);
				int nextFreePouSrNumber = SubroutineHelper.GetFirstAvailableSrNumber();

				FreePou freePou = new FreePou(nextFreePouSrNumber)
				{
					LanguageType = languageType,
					Name = name,
					ColumnCount = UserDataHelper.RetrieveLadderColumnCount()
				};

				this.CurrentProject.SoftwareConfiguration.FreePous.Add(freePou);

				// Create a fastPou
				fastPou = SubroutineHelper.AssignFreePouToFastTask(freePou);

				ProgramTreeControllerChanges.AddFastPou(fastPou);

				// Despite its name, this variable holds the DisableValidation flag; it is saved,
				// validation is disabled while the rung is added, and then it is restored.
				bool isValidationEnabled = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
				ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;
				////Add rung to the pous
				this.AddRung(fastPou.Id);
				ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = isValidationEnabled;
			}
			else
			{
				ProgramTreeControllerChanges.AddFastPou(fastPou);
				this.CurrentProject.SoftwareConfiguration.PeriodicPous.Add(fastPou);
				SubroutineHelper.UpdateSubroutineNameInLinkedObject(fastPou);
			}

			IlLadderController pouController = this.GetPouController(fastPou);

			// During project loading the symbol and comment display is left as it is.
			if (!this._isProjectLoading)
			{
				pouController.DisplaySymbols = true;
				pouController.DisplayComments = true;
			}

			// Each rung's position in the unit is refreshed after the unit is added.
			foreach (var rungController in pouController.Rungs)
			{
				rungController.UpdatePositionInPou();
			}

			ProgramTreeControllerChanges.EndAddFastPou();

			return fastPou;
		}

		public void AddNewFastPou(LanguageType languageType)
		{
			AsyncHelper.LockOperation();

			PeriodicPou freePou = this.AddFastPou(null, languageType);
			this.SelectedPouController = this.GetPouController(freePou);

			// AddFastPou does not validate the new unit, so label/subroutine and unit/rung
			// validation runs once here.
			this._programValidationService.ValidationProgram(ValidationTypes.LabelOrSubroutine | ValidationTypes.PouAndRung);

			AsyncHelper.UnlockOperation();
		}

		/// <summary>
		/// Nothing happens when the unit has no controller. Otherwise the tree is told first, all
		/// rungs are deleted with the transaction manager off and its previous state restored, and
		/// then the unit is removed from the fast task.
		/// </summary>
		public void DeleteFastPou(PeriodicPou fastPou)
		{
			IlLadderController pouController = this.GetPouController(fastPou);

			if (pouController != null)
			{
				ProgramTreeControllerChanges.RemovePeriodicPou(fastPou);

				bool transactionManager = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
				ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
				pouController.DeleteAllRungs(false);
				ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = transactionManager;

				// Removed from the task
				SubroutineHelper.RemoveFastPouToFastTask(fastPou);
			}
		}
		#endregion

		#region Assign/Unassign Periodic Pou

		/// <summary>
		/// Assign a free pou to periodic pou
		/// </summary>
		public void AssignPouToFast(FreePou freePou)
		{
			// The display flags are read before the unit moves to the fast task and copied to the
			// moved unit's controller, so the symbols and comments setting carries over.
			var pouController = GetPouController(freePou);
			bool displayComments = pouController.DisplayComments;
			bool displaySymbols = pouController.DisplaySymbols;

			var fastPou = SubroutineHelper.AssignFreePouToFastTask(freePou);

			// 1 - Validate
			ProgramValidationService.RunMainValidation();

			// 2 - Notify the treView
			ProgramTreeControllerChanges.AssignFreePou(fastPou.Id, null);

			// 3 - Set the new selected pou
			this.SelectedPouController = GetPouController(fastPou.Id);

			var illController = this.GetPouController(fastPou);
			illController.DisplayComments = displayComments;
			illController.DisplaySymbols = displaySymbols;
		}

		/// <summary>
		/// Unassign a fast pou to free pou
		/// </summary>
		public void UnassignPouToFast(PeriodicPou periodicPou)
		{
			// Same as assigning in reverse: the flags are captured from the periodic unit's
			// controller and copied to the freed unit's controller after the move.
			var pouController = GetPouController(periodicPou);
			bool displayComments = pouController.DisplayComments;
			bool displaySymbols = pouController.DisplaySymbols;

			var freePou = SubroutineHelper.UnassignFreePouToFastTask(periodicPou);

			// 1 - Validate
			ProgramValidationService.RunMainValidation();

			// 2 - Notify the treView
			ProgramTreeControllerChanges.UnassignFreePou(freePou.Id, null);

			// 3 - Set the new selected pou
			this.SelectedPouController = GetPouController(freePou.Id);

			var illController = this.GetPouController(freePou);
			illController.DisplayComments = displayComments;
			illController.DisplaySymbols = displaySymbols;
		}
		#endregion
	}
}

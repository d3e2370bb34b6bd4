/*
 * Restores a project uploaded from the controller and applies online rung modifications to the
 * running application. CompleteUploadedProjectRestoration runs its steps in a fixed order: restore
 * from the temporary file, set the protection passwords, rebuild sections and per-POU code, then
 * re-index, unlock and cancel the pending compilation. The two Apply methods use the same
 * BackgroundWorker pattern. Each change is applied in list order on the worker thread, and the
 * first failure triggers undo of the already-applied changes in reverse. Captured locals carry the
 * outcome from DoWork to RunWorkerCompleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Cryptography;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
	public partial class ConnectionController : BaseController<IModuleCommissioningView>
	{
		private void CompleteUploadedProjectRestoration()
		{
			// The same token instance must be handed back to ActivateDebugMessageOrdering at the
			// end, so the deactivate and activate calls stay paired.
			object orderingToken = new object();
			this._debugMessageService.DeactivateDebugMessagesOrdering(orderingToken);
			this.RestaureUploadedProject(this.tempFile, this.uploadTask, this._versioningController.LevelPlcApplication, false);
			// The temporary file is deleted only after RestaureUploadedProject has finished
			// reading it.
			this.tempFile.Delete();
			if (this._versioningController.HasReadPassword)
			{
				string password = this.UserPassword;
				// When the management level supports these rules, the stored application password
				// is a salted SHA-256 hash of the user password rather than the password itself.
				if (JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsCaliforniaRules(this.CurrentProject.ManagementLevel))
				{
					password = EncryptionHelper.EncryptSha256Salted(this.UserPassword);
				}
				this.CurrentProject.GlobalProperties.ApplicationProtection.Password = SStringHelper.Initialize(password);
			}
			if (this._versioningController.HasWritePassword)
			{
				IAsyncResult asyncResult;
				// The callback is empty on purpose. The call is made blocking by waiting on the
				// wait handle, so this thread stops until the service answers, and End is then
				// called with a completed result.
				asyncResult = this._codeGeneratorService.BeginGetPlcAppPassword(PasswordType.CodeGeneration, delegate (IAsyncResult callback)
				{
				}, null);
				asyncResult.AsyncWaitHandle.WaitOne();
				ActionResult actionResult = this._codeGeneratorService.EndGetPlcAppPassword(asyncResult);
				// If the service reports failure, DownloadPassword keeps its previous value.
				if (actionResult.Success)
				{
					this.CurrentProject.GlobalProperties.ApplicationProtection.DownloadPassword = SStringHelper.Initialize((string)actionResult.Result);
				}
			}
			this.CurrentProject.GlobalProperties.ApplicationProtection.SetDeepClean();
			CodeGeneratorHelper.BuildSections(CodeGeneratorHelper.GetAllSections(this.CurrentProject));
			this.AnalyseMetadataSynchronization();
			// Indexing stays suspended while every POU is refreshed and converted. It is resumed
			// before instance addresses are computed and indexes committed.
			this._indexService.SuspendService();
			// The query is lazy, so each of the three loops below enumerates the current
			// collections again. The order is mast, periodic, event, free, user function, then
			// user function block POUs.
			IEnumerable<ProgramOrganizationUnits> pous = ((IEnumerable<ProgramOrganizationUnits>)SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MastPous).Concat(((IEnumerable)SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.PeriodicPous).Cast<ProgramOrganizationUnits>()).Concat(((IEnumerable)SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.EventPous).Cast<ProgramOrganizationUnits>()).Concat(((IEnumerable)SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.FreePous).Cast<ProgramOrganizationUnits>()).Concat(((IEnumerable)SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.UserFunctionPous).Cast<ProgramOrganizationUnits>()).Concat(((IEnumerable)SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous).Cast<ProgramOrganizationUnits>());
			this.ResetLocalLists();
			foreach (ProgramOrganizationUnits pou in pous)
			{
				this.RefreshPouIlCode(pou);
			}
			foreach (ProgramOrganizationUnits pou in pous)
			{
				this.TryToConvertInLadder(pou);
			}
			foreach (UserFunctionBlockPouController pouController in this._programController.PouControllers.OfType<UserFunctionBlockPouController>())
			{
				pouController.UpdateUdfBlockUsedOnline();
			}
			// A second IL refresh runs after ladder conversion and the function block usage
			// update, so each POU's IL is regenerated from the state those steps leave.
			foreach (ProgramOrganizationUnits pou in pous)
			{
				this.RefreshPouIlCode(pou);
			}
			this._indexService.ResumeService();
			this._indexService.ComputeAllInstanceFunctionBlockAddress(null);
			this._indexService.CommitLastIndexes();
			this._debugMessageService.ActivateDebugMessageOrdering(orderingToken);
			this.CurrentProject.SetIsBuild(false);
			this._versioningController.IsSyncWithMetadata = true;
			this.ClearErrorsInHardwareView();
			this.UnlockOperation(true, true);
			this._compilationManager.CancelLastCompilation();
		}
		/// <summary>
		/// Applies changes to the rung on a background worker. On success it replaces the rung's
		/// compiled instruction list with newIlProgram and refreshes the rung. On failure it flags
		/// the rung as having invalid changes. Afterwards it either runs onCompletedAction on the
		/// main thread or unlocks the operation itself.
		/// </summary>
		private void ApplyRungOnlineModifications(RungController rung, ILConversionResult newIlProgram, RungController rungToSelect, Action onCompletedAction, List<InstructionModification> changes, int modifiedRungSize)
		{
			// These locals are captured by both delegates. DoWork writes them on the worker
			// thread, and RunWorkerCompleted reads them only after DoWork has ended.
			bool validChanges = true;
			bool errorAlreadyDisplayed = false;
			int lastChangeIndex = -1;
			BackgroundWorker worker = new BackgroundWorker();
			worker.WorkerReportsProgress = true;
			worker.DoWork += delegate (object s, DoWorkEventArgs e)
			{
				foreach (InstructionModification modification in changes)
				{
					bool applied = this.DoOnlineModification(modification, rung, modifiedRungSize, true, false);
					if (!applied)
					{
						validChanges = false;
						errorAlreadyDisplayed = true;
						break;
					}
					// Progress is computed before lastChangeIndex is incremented. With 4 changes
					// the reports are 0, 25, 50 and 75. On success lastChangeIndex ends at
					// Count-1; on failure it is the index of the last change that applied.
					float percentProgress = 100f / changes.Count * (lastChangeIndex + 1);
					worker.ReportProgress((int)percentProgress);
					lastChangeIndex++;
				}
				if (!validChanges)
				{
					worker.ReportProgress(0);
					// The change that failed is not undone, because the loop broke before
					// incrementing. Example: if the third change (index 2) fails, lastChangeIndex
					// is 1, so changes[1] and then changes[0] are undone, reporting 0 and then
					// 100.
					for (int index = lastChangeIndex; index >= 0; index--)
					{
						InstructionModification appliedModification = changes[index];
						worker.ReportProgress((int)(100.0 - index * 100.0 / lastChangeIndex));
						bool undone = this.UndoOnlineModification(appliedModification, rung, true);
						if (!undone)
						{
							// If an undo fails, earlier changes stay applied and the worker ends
							// with validChanges still false.
							return;
						}
					}
				}
			};
			// BackgroundWorker raises ProgressChanged and RunWorkerCompleted through the
			// synchronization context captured when RunWorkerAsync is called.
			worker.ProgressChanged += delegate (object s, ProgressChangedEventArgs e)
			{
				this.RefreshUpload(e.ProgressPercentage, false);
			};
			worker.RunWorkerCompleted += delegate (object s, RunWorkerCompletedEventArgs e)
			{
				if (validChanges)
				{
					rung.UpdateMonitoredDescriptors(null, null);
					// Each ladder instruction's Instruction string is stored in the compiled list.
					// The same strings are then passed to UpdateInstructions.
					rung.Entity.CompiledInstructionList.Clear();
					foreach (LadderInstruction instruction in newIlProgram.Instructions)
					{
						rung.Entity.CompiledInstructionList.Add(instruction.Instruction);
					}
					rung.UpdateInstructions(newIlProgram.Instructions.Select((LadderInstruction i) => i.Instruction).ToList<string>(), false, true);
					rung.PouController.GenerateBodyCode();
					rung.RungViewModel.HasInvalidChanges = false;
					rung.RungViewModel.HasPendingChanges = false;
					this.AnalyseMetadataSynchronization();
					// Selection goes to rungToSelect within its own POU controller; only when
					// there is none is this rung's height recomputed.
					if (rungToSelect != null)
					{
						rungToSelect.PouController.SelectedRung = rungToSelect;
					}
					else
					{
						rung.UpdateRungHeight(false, true, true);
					}
				}
				else
				{
					rung.RungViewModel.HasInvalidChanges = true;
					if (rung.AttachedView != null && !errorAlreadyDisplayed)
					{
						rung.AttachedView.DisplayOnlineModificationErrors(null, false);
					}
				}
				// With no completion action, the operation is unlocked here; when an action is
				// given, this method does not unlock.
				if (onCompletedAction == null)
				{
					this.UnlockOperation(true, true);
					return;
				}
				AsyncHelper.ExecuteActionInMainThread(onCompletedAction, true, 0);
			};
			worker.RunWorkerAsync();
		}
		/// <summary>
		/// Uses the same apply-and-rollback worker as ApplyRungOnlineModifications but leaves the
		/// rung's compiled instruction list untouched. On success it clears the change flags,
		/// regenerates the POU body and queues every completion action on the main thread. It
		/// always unlocks the operation at the end.
		/// </summary>
		private void ApplyPendingOnlineModifications(RungController rung, List<InstructionModification> changes, int modifiedRungSize, IEnumerable<Action> onCompletedActions)
		{
			bool validChanges = true;
			bool errorAlreadyDisplayed = false;
			int lastChangeIndex = -1;
			BackgroundWorker worker = new BackgroundWorker();
			worker.WorkerReportsProgress = true;
			worker.DoWork += delegate (object s, DoWorkEventArgs e)
			{
				foreach (InstructionModification modification in changes)
				{
					bool applied = this.DoOnlineModification(modification, rung, modifiedRungSize, true, false);
					if (!applied)
					{
						validChanges = false;
						errorAlreadyDisplayed = true;
						break;
					}
					float percentProgress = 100f / changes.Count * (lastChangeIndex + 1);
					worker.ReportProgress((int)percentProgress);
					lastChangeIndex++;
				}
				if (!validChanges)
				{
					worker.ReportProgress(0);
					for (int index = lastChangeIndex; index >= 0; index--)
					{
						InstructionModification appliedModification = changes[index];
						worker.ReportProgress((int)(100.0 - index * 100.0 / lastChangeIndex));
						bool undone = this.UndoOnlineModification(appliedModification, rung, true);
						if (!undone)
						{
							return;
						}
					}
				}
			};
			worker.ProgressChanged += delegate (object s, ProgressChangedEventArgs e)
			{
				this.RefreshUpload(e.ProgressPercentage, false);
			};
			worker.RunWorkerCompleted += delegate (object s, RunWorkerCompletedEventArgs e)
			{
				if (validChanges)
				{
					rung.RungViewModel.HasInvalidChanges = false;
					rung.RungViewModel.HasPendingChanges = false;
					rung.PouController.GenerateBodyCode();
					// Each action is queued on the main thread in enumeration order, before
					// metadata synchronization is analysed.
					foreach (Action action in onCompletedActions)
					{
						AsyncHelper.ExecuteActionInMainThread(action, true, 0);
					}
					this.AnalyseMetadataSynchronization();
				}
				else
				{
					rung.RungViewModel.HasInvalidChanges = true;
					if (rung.AttachedView != null && !errorAlreadyDisplayed)
					{
						rung.AttachedView.DisplayOnlineModificationErrors(null, false);
					}
				}
				this.UnlockOperation(true, true);
			};
			worker.RunWorkerAsync();
		}
	}
}

/*
 * Pastes, adds, deletes and renumbers user function POUs in the current project's software
 * configuration. Each add or remove is bracketed by a Prepare/Finalize pair taking the same count
 * or index list. For batches of more than one, Prepare turns off the instruction validator's
 * rebuild-all and Finalize turns it back on. For adding, Prepare shifts indexes before the POUs
 * enter the list; for removing, Finalize shifts them after the POUs have left it. Paste and add
 * take the AsyncHelper lock and may suspend program validation or undo/redo, restoring the saved
 * settings before unlocking. ProgramTreeControllerChanges gets begin/end notifications around each
 * change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.IntelliSense;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
   public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IProgramWorkspaceController
   {
      #region Methods

      /// <summary>
      /// Returns true only when the clipboard holds a UserFunctionPouCopyPaste with at least one
      /// POU, the rising/falling check reports no error, and the paste keeps the total within the
      /// user function limit. The last two failures also show a warning.
      /// </summary>
      private bool CanPasteToUserFunctionPou()
      {
         Type typeContent = ClipboardHelper.GetClipboardType();

         List<IlLadderPou> pousToPaste = new List<IlLadderPou>();

         if (typeContent == typeof(UserFunctionPouCopyPaste))
         {
            UserFunctionPouCopyPaste userFunctionPouCopyPaste = ClipboardHelper.GetXmlDataFromClipboard<UserFunctionPouCopyPaste>();
            pousToPaste.AddRange(userFunctionPouCopyPaste.UserFunctionPous);
         }

         // Any other clipboard type, or an empty copy, ends here with no message to the user.
         if (!pousToPaste.Any())
         {
            return false;
         }
         // Check Rising/Falling symbol
         string error = GetRisingFallingPasteError(pousToPaste);
         if (!string.IsNullOrEmpty(error))
         {
            AttachedView.Display(error, LocalizationResources.Error, InformationLevel.Warning);
            return false;
         }


         // test if pous available
         ObservableCollection<UserFunctionPou> userFunctionPous = CurrentProject.SoftwareConfiguration.UserFunctionPous;

         // Reaching the limit exactly is allowed; only exceeding it fails. For example, 3 existing
         // POUs plus 2 pasted gives 5, which is refused only if 5 is greater than the limit.
         if (userFunctionPous.Count() + pousToPaste.Count() >
             PlcObjectLimitationConstants.UserFunctionPouLimitation)
         {
            AttachedView.Display(
               string.Format(CultureInfo.CurrentCulture,
                             LocalizationResources.PasteImpossibleTooMuchUserFunctions,
                             PlcObjectLimitationConstants.UserFunctionPouLimitation), LocalizationResources.Error,
               InformationLevel.Warning);

            return false;
         }
         return true;
      }

      /// <summary>
      /// An index of -1 appends the pasted POUs; any other value inserts them starting at that list
      /// position. Validation and undo/redo are turned off while the list changes, then restored
      /// before the final full validation.
      /// </summary>
      public void PastePousToUserFunction(int index = -1)
      {
         if (!CanPasteToUserFunctionPou())
         {
            return;
         }

         // Notify begin paste pous
         ProgramTreeControllerChanges.BeginPastePous(false);

         // Lock controller
         AsyncHelper.LockOperation();

         // Prepare for paste
         List<UserFunctionPou> pousToPaste = PreparePasteIlLadderPouAction<UserFunctionPou>();



         // Disable re-validation of program after POU instructions update
         bool oldDisableValidation = _programValidationService.DisableValidation;
         // The previous setting is saved so that it can be restored afterwards rather than forced
         // back to false.
         _programValidationService.DisableValidation = true;

         // if index contains -1, the POU(s) will be added at the end of the list
         int originalIndex = index;

         // Disable undo/redo
         ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;

         // Prepare POUs adding
         PrepareUserFunctionPouAdding(originalIndex, pousToPaste.Count);

         // This is computed after indexes are shifted but before anything is pasted, so when
         // appending it equals the count before the paste. For example, with 4 existing POUs the
         // tree is told the paste starts at 4.
         int pastePouStartIndex = originalIndex == -1 ? CurrentProject.SoftwareConfiguration.UserFunctionPous.Count : originalIndex;
         List<UserFunctionPou> addedUserFunctionPous = new List<UserFunctionPou>();
         UserFunctionPou pouUserFunctionPou = null;

         // Paste POU(s)
         foreach (UserFunctionPou pouToPaste in pousToPaste)
         {
            // When inserting, the index advances after each POU so the pasted POUs keep their
            // clipboard order. When appending, the index stays -1 and each POU goes to the end.
            pouUserFunctionPou = PasteIlLadderPou(pouToPaste, index);
            if (index >= 0)
            {
               index++;
            }
            addedUserFunctionPous.Add(pouUserFunctionPou);
         }

         // Finalize POUs adding
         FinalizeUserFunctionPouAdding(originalIndex, pousToPaste.Count);

         // Enable undo/redo
         ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = true;

         // Notify paste pous
         ProgramTreeControllerChanges.PastePous(addedUserFunctionPous, pastePouStartIndex);


         // Restore program validation
         _programValidationService.DisableValidation = oldDisableValidation;

         // The controller of the last pasted POU becomes the selection, with symbols and comments
         // shown.
         UserFunctionPouController userFunctionPouController = GetPouController(pouUserFunctionPou);
         userFunctionPouController.DisplaySymbols = true;
         userFunctionPouController.DisplayComments = true;
         SelectedPouController = userFunctionPouController;

         // A main validation runs only after validation has been restored, so the whole pasted
         // batch is checked once.
         ProgramValidationService.RunMainValidation();

         AsyncHelper.UnlockOperation();
         ProgramTreeControllerChanges.EndPastePous();
      }


      /// <summary>
      /// Creates a single empty POU in the given language at the list position, or at the end when
      /// the index is -1. The new POU's controller becomes the selection.
      /// </summary>
      public void AddNewUserFunctionPou(LanguageType language, int index = -1)
      {
         // Lock controller
         AsyncHelper.LockOperation();

         // Prepare POU adding
         PrepareUserFunctionPouAdding(index, 1);

         // Add POU
         UserFunctionPou userFunctionPou = AddUserFunctionPou(null, language, index);

         // Finalize POU adding
         FinalizeUserFunctionPouAdding(index, 1);

         // Selection controller
         SelectedPouController = GetPouController(userFunctionPou);

         // Only label/subroutine and POU/rung validation run here, not the main validation that
         // paste uses.
         _programValidationService.ValidationProgram(ValidationTypes.LabelOrSubroutine | ValidationTypes.PouAndRung);

         AsyncHelper.UnlockOperation();
      }

      /// <summary>
      /// With a null POU, a new one is created with a default name and an initial rung; otherwise
      /// the given POU is added as it is. The POU index is one more than the list position when
      /// inserting, so inserting at position 2 gives PouIndex 3. When appending,
      /// GetNextUserFunctionPouIndex supplies it.
      /// </summary>
      public UserFunctionPou AddUserFunctionPou(UserFunctionPou userFunctionPou, LanguageType language,
                                                int index = -1)
      {
         bool addingNewUserFunctionPou = userFunctionPou == null;

         int userFunctionPouIndex =
            (index < 0) ? CurrentProject.SoftwareConfiguration.GetNextUserFunctionPouIndex() : index + 1;

         if (userFunctionPou == null)
         {
            string name = GetNextUserFunctionPouDefaultName();
            userFunctionPou = new UserFunctionPou(name);
            // This -1 is replaced by UpdatePouIndex below, before the POU enters the list.
            userFunctionPou.PouIndex = -1;
            userFunctionPou.LanguageType = language;
            userFunctionPou.ColumnCount = UserDataHelper.RetrieveLadderColumnCount();

            // A new function starts with one word object of type Outp at index 0.
            userFunctionPou.UserFunctionObjects.Add(new UserFunctionWordObject
            {
               Index = 0,
               Type = UserFunctionObjectType.Outp,
               DisplayedAddress = UserFunctionObject.GetDisplayedAddress(UserFunctionObjectType.Outp, 0)
            });
         }

         // Tree notifications are opened here and closed by EndAddUserFunctionPou at the end of
         // this method.
         ProgramTreeControllerChanges.BeginAddUserFunctionPou();
         if (index < 0)
         {
            userFunctionPou.UpdatePouIndex(userFunctionPouIndex);
            CurrentProject.SoftwareConfiguration.UserFunctionPous.Add(userFunctionPou);
         }
         else
         {
            userFunctionPou.UpdatePouIndex(userFunctionPouIndex);
            CurrentProject.SoftwareConfiguration.UserFunctionPous.Insert(index, userFunctionPou);
         }



         ProgramTreeControllerChanges.AddUserFunctionPou(userFunctionPou, index);
         // IntelliSense learns the function here; DeleteUserFunctionPou removes it again by name.
         FunctionIntelliSenseHelper.AddUserFunction(userFunctionPou);
         UserFunctionPouController userFunctionPouController = GetPouController(userFunctionPou);

         // Symbols and comments are switched on only outside project loading.
         if (!_isProjectLoading)
         {
            userFunctionPouController.DisplaySymbols = true;
            userFunctionPouController.DisplayComments = true;
         }

         // Only a freshly created POU gets its first rung. Validation is suppressed during AddRung
         // and then reset to its saved value.
         if (addingNewUserFunctionPou)
         {
            bool initialDisableValidation = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

            AddRung(userFunctionPou.Id);

            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = initialDisableValidation;
         }

         // Update Y position
         foreach (RungController rung in userFunctionPouController.Rungs)
         {
            // Rung positions are recomputed after the POU is in the list and any rung has been
            // added.
            rung.UpdatePositionInPou();
         }

         ProgramTreeControllerChanges.EndAddUserFunctionPou();
         return userFunctionPou;
      }

      /// <summary>
      /// Must run before the new POUs enter the list, because it reads the positions of existing
      /// POUs. Function block indexes always move up by udfCount. Existing function POU indexes
      /// move only when inserting. For example, with 5 functions and 2 inserted at position 1, the
      /// POUs at positions 1 to 4 each gain 2.
      /// </summary>
      public void PrepareUserFunctionPouAdding(int insertionIndex, int udfCount)
      {
         if (udfCount > 1)
         {
            // Rebuild-all is turned off only for batches; a matching Finalize call with the same
            // count turns it back on.
            ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().DeactivateRebuildAll();
         }

         // Update UDFs index
         if (insertionIndex < 0)
         {
            // The function block shifts are the same in both branches; only the insert branch also
            // renumbers function POUs.
            for (int i = CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Count - 1; i >= 0; i--)
            {
               CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UpdateUdfbIndex(
                  CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UdfbIndex + udfCount);
            }

            for (int i = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Count - 1; i >= 0; i--)
            {
               CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UpdateUdfbPouIndex(
                  CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UdfbPouIndex + udfCount);
            }
         }
         else
         {
            for (int i = CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Count - 1; i >= 0; i--)
            {
               CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UpdateUdfbIndex(
                  CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UdfbIndex + udfCount);
            }

            for (int i = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Count - 1; i >= 0; i--)
            {
               CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UpdateUdfbPouIndex(
                  CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UdfbPouIndex + udfCount);
            }

            for (int i = CurrentProject.SoftwareConfiguration.UserFunctionPous.Count - 1; i >= 0; i--)
            {
               // Positions before the insertion point keep their index.
               if (i >= insertionIndex)
               {
                  CurrentProject.SoftwareConfiguration.UserFunctionPous[i].UpdatePouIndex(
                     CurrentProject.SoftwareConfiguration.UserFunctionPous[i].PouIndex + udfCount);
               }
            }
         }
      }

      /// <summary>
      /// Turns rebuild-all back on under the same udfCount &gt; 1 condition that Prepare used to
      /// turn it off.
      /// </summary>
      public void FinalizeUserFunctionPouAdding(int insertionIndex, int udfCount)
      {
         if (udfCount > 1)
         {
            ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().ActivateRebuildAll();
         }
      }

      /// <summary>
      /// Renumbers using a list of insertion positions. Each function block index rises by the
      /// number of positions. Each function POU's new index is worked out in a Guid-keyed map and
      /// then applied.
      /// </summary>
      public void PrepareUserFunctionPouAdding(List<int> insertionIndexes)
      {
         // Prepare UDFs
         int udfToAddCount = insertionIndexes.Count;

         if (udfToAddCount > 1)
         {
            ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().DeactivateRebuildAll();
         }

         // Update UDFs indexes
         for (int i = CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Count - 1; i >= 0; i--)
         {
            CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UpdateUdfbIndex(
               CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UdfbIndex + udfToAddCount);
         }

         for (int i = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Count - 1; i >= 0; i--)
         {
            CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UpdateUdfbPouIndex(
               CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UdfbPouIndex + udfToAddCount);
         }

         // Update existing udf
         Dictionary<Guid, int> mapping = CurrentProject.SoftwareConfiguration.UserFunctionPous.Select(
            udf => new KeyValuePair<Guid, int>(udf.Id, udf.PouIndex)).ToDictionary(p => p.Key, p => p.Value);

         // The passes are cumulative, because each position is compared against values already
         // raised by earlier passes. For example, PouIndexes 1,2,3 with positions [0,1] become
         // 2,3,4 after the first pass and 3,4,5 after the second.
         foreach (int insertionIndex in insertionIndexes)
         {
            // Iterating over a copy of the keys lets the loop write to mapping while it runs.
            foreach (Guid guid in mapping.Keys.ToList())
            {
               // Positions are zero-based and PouIndex is one-based, hence the +1.
               if (mapping[guid] >= insertionIndex + 1)
               {
                  mapping[guid]++;
               }
            }
         }

         for (int i = CurrentProject.SoftwareConfiguration.UserFunctionPous.Count - 1; i >= 0; i--)
         {
            UserFunctionPou udf = CurrentProject.SoftwareConfiguration.UserFunctionPous[i];

            // Every POU has an entry here, because ToDictionary would already have thrown on a
            // duplicate Id.
            udf.UpdatePouIndex(mapping[udf.Id]);
         }
      }

      public void FinalizeUserFunctionPouAdding(List<int> insertionIndexes)
      {
         int udfToAddCount = insertionIndexes.Count;
         if (udfToAddCount > 1)
         {
            ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().ActivateRebuildAll();
         }
      }

      /// <summary>
      /// Does nothing when no controller exists for the POU. It does not renumber the remaining
      /// POUs; the Prepare/FinalizeUserFunctionRemoving pair does that.
      /// </summary>
      public void DeleteUserFunctionPou(UserFunctionPou userFunctionPou)
      {
         UserFunctionPouController pouController = GetPouController(userFunctionPou);
         if (pouController != null)
         {
            bool initialDisableValidation = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

            ProgramTreeControllerChanges.RemoveUserFunctionPou(userFunctionPou);
            FunctionIntelliSenseHelper.RemoveUserFunction(userFunctionPou.Name);

            // The transaction manager's state is saved and disabled while the rungs are deleted,
            // then restored to the saved value.
            bool initialIsActive = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;

            pouController.DeleteAllRungs(false);

            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = initialIsActive;

            // The POU leaves the list only after its rungs have been cleared through its
            // controller.
            CurrentProject.SoftwareConfiguration.UserFunctionPous.Remove(userFunctionPou);

            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = initialDisableValidation;
         }
      }

      /// <summary>
      /// Only turns off rebuild-all for batches; all index updates happen in
      /// FinalizeUserFunctionRemoving.
      /// </summary>
      public void PrepareUserFunctionRemoving(int deletionIndex, int udfCount)
      {
         if (udfCount > 1)
         {
            ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().DeactivateRebuildAll();
         }
      }

      /// <summary>
      /// Runs after the POUs have been removed, so positions refer to the shortened list. For
      /// example, deleting PouIndexes 2 and 3 from 1 to 5 leaves 1,4,5 at positions 0 to 2. With
      /// deletionIndex 1 and udfCount 2, these become 1,2,3.
      /// </summary>
      public void FinalizeUserFunctionRemoving(int deletionIndex, int udfCount)
      {
         // Update UDFs index
         for (int i = 0; i <= CurrentProject.SoftwareConfiguration.UserFunctionPous.Count - 1; i++)
         {
            if (i >= deletionIndex)
            {
               CurrentProject.SoftwareConfiguration.UserFunctionPous[i].UpdatePouIndex(
                  CurrentProject.SoftwareConfiguration.UserFunctionPous[i].PouIndex - udfCount);
            }
         }

         // Function block indexes move down by the full count, whatever the deletion position.
         for (int i = 0; i < CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Count; i++)
         {
            CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UpdateUdfbPouIndex(
               CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UdfbPouIndex - udfCount);
         }

         for (int i = 0; i < CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Count; i++)
         {
            CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UpdateUdfbIndex(
               CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UdfbIndex - udfCount);
         }

         // Turns rebuild-all back on under the same udfCount > 1 condition used by the matching
         // Prepare call.
         if (udfCount > 1)
         {
            ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().ActivateRebuildAll();
         }
      }

      public void PrepareUserFunctionRemoving(List<int> deletionIndexes)
      {
         int udfToDeleteCount = deletionIndexes.Count;
         if (udfToDeleteCount > 1)
         {
            ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().DeactivateRebuildAll();
         }
      }

      /// <summary>
      /// Each POU at or after the smallest deleted position drops by the number of deleted
      /// positions below its current PouIndex. For example, deleting positions [1,3] from
      /// PouIndexes 1 to 5 leaves 1,3,5. Index 3 has one position below it and becomes 2; index 5
      /// has two and becomes 3.
      /// </summary>
      public void FinalizeUserFunctionRemoving(List<int> deletionIndexes)
      {
         int udfToDeleteCount = deletionIndexes.Count;
         // Min throws InvalidOperationException on an empty list, so at least one deletion index
         // is required.
         int minimumIndex = deletionIndexes.Min();
         for (int i = 0; i <= CurrentProject.SoftwareConfiguration.UserFunctionPous.Count - 1; i++)
         {
            if (i >= minimumIndex)
            {
               CurrentProject.SoftwareConfiguration.UserFunctionPous[i].UpdatePouIndex(
                  CurrentProject.SoftwareConfiguration.UserFunctionPous[i].PouIndex - deletionIndexes.Count(x=> x<CurrentProject.SoftwareConfiguration.UserFunctionPous[i].PouIndex));
            }
         }

         // Function block indexes move down by the full number of deleted POUs.
         for (int i = 0; i < CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Count; i++)
         {
            CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UpdateUdfbPouIndex(
               CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UdfbPouIndex - udfToDeleteCount);
         }

         for (int i = 0; i < CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Count; i++)
         {
            CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UpdateUdfbIndex(
               CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UdfbIndex - udfToDeleteCount);
         }

         // Pairs with the DeactivateRebuildAll in the list overload of
         // PrepareUserFunctionRemoving.
         if (udfToDeleteCount > 1)
         {
            ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().ActivateRebuildAll();
         }
      }
      #endregion
   }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Entities;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using System.Diagnostics.Contracts;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine
{
   /// <summary>
   /// The RisingFallingHandler class
   /// </summary>
   public class RisingFallingHandler : IRisingFallingHandler, IDisposable
   {
      #region Attributes

      private readonly ProjectDescriptor _projectDescriptor;
      private readonly Dictionary<Guid, int> _risingIndexes;
      private readonly Dictionary<Guid, int> _fallingIndexes;
      private readonly List<InstructionLineViewModel> _overflowRisingIndexes;
      private readonly List<InstructionLineViewModel> _overflowFallingIndexes;

      private bool _isTranslatingFromIl;
      private bool _isConvertionFromLadder;
      private bool _isServiceSuspended;
      private bool _isDragAndDrop;
      private bool _isCompiling;
      private bool _isUndoRedo;

      #endregion

      #region Events      

      /// <summary>
      /// Occurs when event update instruction
      /// </summary>
      public event EventHandler<EntityIdEventArgs> UpdateInstruction;

      #endregion

      #region Constructors

      /// <summary>
      /// RisingFallingHandler constructor
      /// </summary>
      /// <param name="projectDescriptor">The project descriptor</param>
      public RisingFallingHandler(ProjectDescriptor projectDescriptor)
      {
         _risingIndexes = new Dictionary<Guid, int>();
         _fallingIndexes = new Dictionary<Guid, int>();

         _overflowRisingIndexes = new List<InstructionLineViewModel>();
         _overflowFallingIndexes = new List<InstructionLineViewModel>();

         _projectDescriptor = projectDescriptor;

         _isConvertionFromLadder = false;
         _isTranslatingFromIl = false;
         _isServiceSuspended = false;
         _isDragAndDrop = false;
      }

      #endregion

      #region Methods      

      /// <summary>
      /// On Il property changed
      /// </summary>
      /// <param name="sender">The message source</param>
      /// <param name="args">The event arguments</param>
      private void OnIlPropertyChanged(object sender, PropertyChangedEventArgs args)
      {
         var ilViewModel = sender as InstructionLineViewModel;
         if (ilViewModel != null && args.PropertyName == "InstText")
            SaveNewIlValue(ilViewModel);
      }

      /// <summary>
      /// Project Descriptor On New Project Loading
      /// </summary>
      /// <param name="sender">The message source</param>
      /// <param name="projectLoadedEventArgs">The project loaded event arguments</param>
      public void ProjectDescriptorOnNewProjectLoading(object sender, ProjectLoadedEventArgs projectLoadedEventArgs)
      {
         // Project loading suspends renumbering so loaded indexes are kept; the Loaded event lifts
         // it.
         _isServiceSuspended = true;
      }

      /// <summary>
      /// Project Descriptor On New Project Loaded
      /// </summary>
      /// <param name="sender">The message source</param>
      /// <param name="projectLoadedEventArgs">The project loaded event arguments</param>
      public void ProjectDescriptorOnNewProjectLoaded(object sender, ProjectLoadedEventArgs projectLoadedEventArgs)
      {
         _isServiceSuspended = false;
      }

      /// <summary>Gets the count of rising indexes</summary>
      public int RisingIndexesCount
      {
         get
         {
            return _risingIndexes.Count;
         }
      }

      /// <summary>Gets the count of falling indexes</summary>
      public int FallingIndexesCount
      {
         get
         {
            return _fallingIndexes.Count;
         }
      }

      /// <summary>
      /// Suspend all traitments for the model update
      /// </summary>
      public void SuspendService()
      {
      }

      /// <summary>
      /// Active all traitments for the update view
      /// </summary>
      public void ResumeService()
      {
      }

      /// <summary>
      /// Begins the translation from IL
      /// </summary>
      public void BeginTranslationFromIl()
      {
         _isTranslatingFromIl = true;
      }

      /// <summary>
      /// Ends the translation from IL
      /// </summary>
      public void EndTranslationFromIl()
      {
         _isTranslatingFromIl = false;
      }

      /// <summary>
      /// Begins the translation from ladder
      /// </summary>
      public void BeginTranslationFromLadder()
      {
         _isConvertionFromLadder = true;
      }

      /// <summary>
      /// Ends the translation from ladder
      /// </summary>
      public void EndTranslationFromLadder()
      {
         _isConvertionFromLadder = false;
      }

      /// <summary>
      /// Begins the project opening
      /// </summary>
      public void BeginProjectOpening()
      {
         _isServiceSuspended = true;
      }

      /// <summary>
      /// Ends the project opening
      /// </summary>
      public void EndProjectOpening()
      {
         _isServiceSuspended = false;
      }

      /// <summary>
      /// Begins the drag and drop
      /// </summary>
      public void BeginDragAndDrop()
      {
         _isDragAndDrop = true;
      }

      /// <summary>
      /// Ends the drag and drop
      /// </summary>
      public void EndDragAndDrop()
      {
         _isDragAndDrop = false;
      }

      /// <summary>
      /// Begins Compil
      /// </summary>
      public void BeginCompil()
      {
         _isCompiling = true;
      }

      /// <summary>
      /// Ends Compil
      /// </summary>
      public void EndCompil()
      {
         _isCompiling = false;
      }

      /// <summary>
      /// Begins the undo redo
      /// </summary>
      public void BeginUndoRedo()
      {
         _isUndoRedo = true;
      }

      /// <summary>
      /// Ends the undo redo
      /// </summary>
      public void EndUndoRedo()
      {
         _isUndoRedo = false;
      }

      /// <summary>Registers the ladder view model.</summary>
      /// <param name="ladderViewModel">The ladder description.</param>
      public void RegisterLadderViewModel(LadderRisingOrFallingViewModel ladderViewModel)
      {
         // Floating elements get no index.
         if (!ladderViewModel.IsFloating)
         {
            var isRising = ladderViewModel.Entity.ElementType == ProgramElementTypes.Rising;
            var isFalling = ladderViewModel.Entity.ElementType == ProgramElementTypes.Falling;
            if (isRising || isFalling)
            {
               // Re-registering the same element first clears its old entry in either table, so
               // the Add calls below cannot throw on a duplicate key.
               if (_risingIndexes.ContainsKey(ladderViewModel.Entity.Id))
                  _risingIndexes.Remove(ladderViewModel.Entity.Id);

               if (_fallingIndexes.ContainsKey(ladderViewModel.Entity.Id))
                  _fallingIndexes.Remove(ladderViewModel.Entity.Id);

               int myRisingFallingId = -1;
               // In loading, IL translation, drag and drop, compiling or undo/redo, the number
               // stored in the descriptor is kept; otherwise a fresh free index is taken.
               bool isProjectLoading = (_isTranslatingFromIl || _isServiceSuspended || _isDragAndDrop || _isCompiling || _isUndoRedo);
               bool isValidRisingFallingId = ladderViewModel.Entity.Descriptor != null && int.TryParse(ladderViewModel.Entity.Descriptor, out myRisingFallingId);

               // Falls back to a new free index when the descriptor is missing or not an integer,
               // even in those modes.
               var index = isProjectLoading && isValidRisingFallingId ? myRisingFallingId : GetNextFreeRisingFallingIndex(ladderViewModel.Entity.ElementType);
               // The chosen index is taken over, dropping whichever element of the same type held
               // it, so two elements never share one number.
               RemoveEntriesWithSameIndex(ladderViewModel.Entity.ElementType, index);

               ladderViewModel.Descriptor = index.ToString();

               if (isRising)
                  _risingIndexes.Add(ladderViewModel.Entity.Id, index);
               else
                  _fallingIndexes.Add(ladderViewModel.Entity.Id, index);
            }
         }
      }

      /// <summary>Un-registers an ladder view model.</summary>
      /// <param name="ladderViewModel">The ladder description.</param>
      public void UnregisterLadderViewModel(LadderRisingOrFallingViewModel ladderViewModel)
      {
         if (_risingIndexes.ContainsKey(ladderViewModel.Entity.Id))
            _risingIndexes.Remove(ladderViewModel.Entity.Id);

         if (_fallingIndexes.ContainsKey(ladderViewModel.Entity.Id))
            _fallingIndexes.Remove(ladderViewModel.Entity.Id);
      }

      /// <summary>Registers the IL view model.</summary>
      /// <param name="instructionLineViewModel">The intruction line view model.</param>
      public void RegisterInstructionLineViewModel(InstructionLineViewModel instructionLineViewModel)
      {
         instructionLineViewModel.PropertyChanged += OnIlPropertyChanged;
      }

      /// <summary>Un-registers an IL view model.</summary>
      /// <param name="instructionLineViewModel">The intruction line view model.</param>
      public void UnregisterInstructionLineViewModel(InstructionLineViewModel instructionLineViewModel)
      {
         instructionLineViewModel.PropertyChanged -= OnIlPropertyChanged;
         // The entry is read before anything is removed because its index is handed to the first
         // waiting overflow line before this line's own entry is dropped.
         var risingContainsInstr = _risingIndexes.ContainsKey(instructionLineViewModel.InstructionLineEntity.Id);
         var fallingContainsInstr = _fallingIndexes.ContainsKey(instructionLineViewModel.InstructionLineEntity.Id);

         if (risingContainsInstr)
         {
            // check if last view model with an overflowed index for this type is asking for a new free index
            if (_overflowRisingIndexes.Any())
            {
               var firstVmWithOverflowedIndex = _overflowRisingIndexes.First();
               // Reuses the freed slot: e.g. with a limit of 8, removing the line that held
               // RISING3 renumbers the first overflowed line (say RISING8) to RISING3, in the
               // order overflow lines were queued.
               _risingIndexes[firstVmWithOverflowedIndex.InstructionLineEntity.Id] =
                   _risingIndexes[instructionLineViewModel.InstructionLineEntity.Id];
               _overflowRisingIndexes.Remove(firstVmWithOverflowedIndex);
               // The new text is written through UpdateIlInstruction so the renumbering does not
               // re-enter OnIlPropertyChanged.
               UpdateIlInstruction(firstVmWithOverflowedIndex,
                   "RISING" +
                   _risingIndexes[firstVmWithOverflowedIndex.InstructionLineEntity.Id]);
            }
            _risingIndexes.Remove(instructionLineViewModel.InstructionLineEntity.Id);
         }
         else if (fallingContainsInstr)
         {
            // check if last view model with an overflowed index for this type is asking for a new free index
            if (_overflowFallingIndexes.Any())
            {
               var firstVmWithOverflowedIndex = _overflowFallingIndexes.First();
               _fallingIndexes[firstVmWithOverflowedIndex.InstructionLineEntity.Id] =
                   _fallingIndexes[instructionLineViewModel.InstructionLineEntity.Id];
               _overflowFallingIndexes.Remove(firstVmWithOverflowedIndex);
               UpdateIlInstruction(firstVmWithOverflowedIndex,
                   "FALLING" + _fallingIndexes[firstVmWithOverflowedIndex.InstructionLineEntity.Id]);
            }
            _fallingIndexes.Remove(instructionLineViewModel.InstructionLineEntity.Id);
         }

         // Purges this line from both overflow queues whether or not it held an index, so a
         // removed line is never later picked to receive a freed slot.
         _overflowRisingIndexes.RemoveAll(vm => vm.InstructionLineEntity.Id == instructionLineViewModel.InstructionLineEntity.Id);
         _overflowFallingIndexes.RemoveAll(vm => vm.InstructionLineEntity.Id == instructionLineViewModel.InstructionLineEntity.Id);
      }

      /// <summary>Gets the current instr form view model.</summary>
      /// <param name="ilViewModel">The intruction line view model.</param>
      /// <returns>The previous rising or falling instruction</returns>
      private string GetCurrentInstrFromViewModel(InstructionLineViewModel ilViewModel)
      {
         var risingContainsInstr = _risingIndexes.ContainsKey(ilViewModel.InstructionLineEntity.Id);
         var fallingContainsInstr = _fallingIndexes.ContainsKey(ilViewModel.InstructionLineEntity.Id);
         if (risingContainsInstr)
         {
            var index = _risingIndexes[ilViewModel.InstructionLineEntity.Id];
            return "RISING" + index;
         }
         if (fallingContainsInstr)
         {
            var index = _fallingIndexes[ilViewModel.InstructionLineEntity.Id];
            return "FALLING" + index;
         }
         return string.Empty;
      }

      /// <summary>Saves the new il value.</summary>
      /// <param name="ilViewModel">The intruction line view model.</param>
      private void SaveNewIlValue(InstructionLineViewModel ilViewModel)
      {

         // The line's current instruction is read before its entry is dropped, so the new text is
         // compared with the rising or falling instruction the line held.
         var currentInstr = GetCurrentInstrFromViewModel(ilViewModel);
         if (_risingIndexes.ContainsKey(ilViewModel.InstructionLineEntity.Id))
            _risingIndexes.Remove(ilViewModel.InstructionLineEntity.Id);
         else
            if (_fallingIndexes.ContainsKey(ilViewModel.InstructionLineEntity.Id))
               _fallingIndexes.Remove(ilViewModel.InstructionLineEntity.Id);

         string newInstr = ilViewModel.InstText;

         var type = GetTypeFromInstruction(newInstr);
         // Not a rising or falling instruction (any entry the line held is dropped above), so
         // there is nothing to track.
         if (type == ProgramElementTypes.None)
            return;

         // During undo/redo, or when the text is unchanged, the index written in the text is kept
         // rather than a fresh one being assigned.
         if (_isUndoRedo || newInstr.Equals(currentInstr, StringComparison.InvariantCultureIgnoreCase))
         {
            // in case of undo/redo instruction we must register index with new value (associated with coil for example)
            var index = ExtractIndexFromLine(type, newInstr);

            // An index at or above the limit is queued in the overflow list instead of the
            // dictionary, so it can take the next slot freed by
            // UnregisterInstructionLineViewModel.
            var overflow = index >= PlcObjectLimitationConstants.RisingFallingLimitation;

            if (type == ProgramElementTypes.Rising)
            {
               if (overflow)
                  _overflowRisingIndexes.Add(ilViewModel);
               else
                  _risingIndexes[ilViewModel.InstructionLineEntity.Id] = index;
            }
            else
            {
               if (overflow)
                  _overflowFallingIndexes.Add(ilViewModel);
               else
                  _fallingIndexes[ilViewModel.InstructionLineEntity.Id] = index;
            }
         }
         else
         {
            // Index tables are only rewritten when the edit comes from the IL view or from a
            // ladder conversion, otherwise just the text is set.
            var isIlSelected = !ilViewModel.ParentRung.IsLadderSelected;

            if (!String.IsNullOrEmpty(currentInstr))
            {
               var isRisingOrFallingChanged = UpdateExistingRisingFalling(ilViewModel, isIlSelected, newInstr, currentInstr);
               if (isRisingOrFallingChanged)
                  return;
            }

            AddNewRisingFalling(ilViewModel, isIlSelected, newInstr);
         }
      }

      /// <summary>Updates the existing rising falling.</summary>
      /// <param name="instructionLineViewModel">The instruction line view model.</param>
      /// <param name="isIlSelected">The is il selected.</param>
      /// <param name="newInstr">The new instruction.</param>
      /// <param name="oldInstr">The old instr.</param>
      /// <returns>True if update is possible, false if not</returns>
      private bool UpdateExistingRisingFalling(InstructionLineViewModel instructionLineViewModel, bool isIlSelected, string newInstr, string oldInstr)
      {
         var newInstrType = GetTypeFromInstruction(newInstr);
         var oldInstrType = GetTypeFromInstruction(oldInstr);

         if (oldInstrType != ProgramElementTypes.None)
         {
            // Switching between rising and falling moves the entry to the other table under the
            // index in the new text, evicting any other entry already holding that index.
            if (oldInstrType == ProgramElementTypes.Rising && newInstrType == ProgramElementTypes.Falling || oldInstrType == ProgramElementTypes.Falling && newInstrType == ProgramElementTypes.Rising)
            {
               if (isIlSelected || _isConvertionFromLadder)
               {
                  var index = ExtractIndexFromLine(newInstrType, newInstr);
                  RemoveEntriesWithSameIndex(newInstrType, index);

                  if (oldInstrType == ProgramElementTypes.Rising)
                  {
                     if (_risingIndexes.ContainsKey(instructionLineViewModel.InstructionLineEntity.Id))
                        _risingIndexes.Remove(instructionLineViewModel.InstructionLineEntity.Id);

                     _fallingIndexes[instructionLineViewModel.InstructionLineEntity.Id] = index;
                  }
                  else
                  {
                     if (_fallingIndexes.ContainsKey(instructionLineViewModel.InstructionLineEntity.Id))
                        _fallingIndexes.Remove(instructionLineViewModel.InstructionLineEntity.Id);

                     _risingIndexes[instructionLineViewModel.InstructionLineEntity.Id] = index;
                  }
               }

               UpdateIlInstruction(instructionLineViewModel, newInstr);

               return true;
            }

            // Changing one rising or falling text to another of the same kind keeps the old text
            // and index, so the number cannot be edited directly.
            if (newInstrType != ProgramElementTypes.None)
            {
               if (isIlSelected || _isConvertionFromLadder)
               {
                  var index = ExtractIndexFromLine(oldInstrType, oldInstr);
                  RemoveEntriesWithSameIndex(oldInstrType, index);

                  if (oldInstrType == ProgramElementTypes.Rising)
                     _risingIndexes[instructionLineViewModel.InstructionLineEntity.Id] = index;
                  else
                     _fallingIndexes[instructionLineViewModel.InstructionLineEntity.Id] = index;
               }

               // The old instruction is written back to the line, overriding the text just typed.
               UpdateIlInstruction(instructionLineViewModel, oldInstr);

               return true;
            }
         }

         // False lets the caller register the text as a new instruction.
         return false;
      }

      /// <summary>Adds the new rising falling.</summary>
      /// <param name="instructionLineViewModel">The instruction line view model.</param>
      /// <param name="isCompleteModelUpdate">The is il selected.</param>
      /// <param name="newInstr">The new instr.</param>
      private void AddNewRisingFalling(InstructionLineViewModel instructionLineViewModel, bool isCompleteModelUpdate, string newInstr)
      {
         var type = GetTypeFromInstruction(newInstr);
         var index = ExtractIndexFromLine(type, newInstr);

         if (isCompleteModelUpdate || _isConvertionFromLadder)
         {
            if (type == ProgramElementTypes.Rising)
            {
               // The dictionary entry is set even when the index overflows, so the line keeps a
               // key that a later freed slot can overwrite; the Any check prevents queuing the
               // same line twice.
               if (index >= PlcObjectLimitationConstants.RisingFallingLimitation &&
                   !_overflowRisingIndexes.Any(vm => vm.InstructionLineEntity.Id == instructionLineViewModel.InstructionLineEntity.Id))
               {
                  _overflowRisingIndexes.Add(instructionLineViewModel);
               }
               _risingIndexes[instructionLineViewModel.InstructionLineEntity.Id] = index;
            }
            else
            {
                  if (index >= PlcObjectLimitationConstants.RisingFallingLimitation && !_overflowFallingIndexes.Any(vm => vm.InstructionLineEntity.Id == instructionLineViewModel.InstructionLineEntity.Id))
                  {
                     _overflowFallingIndexes.Add(instructionLineViewModel);
                  }
                  _fallingIndexes[instructionLineViewModel.InstructionLineEntity.Id] = index;
            }
         }

         UpdateIlInstruction(instructionLineViewModel, newInstr);
      }

      /// <summary>Gets the type from instruction.</summary>
      /// <param name="instr">The instruction.</param>
      /// <returns>The rising or falling type</returns>
      private ProgramElementTypes GetTypeFromInstruction(string instr)
      {
         var isRising = instr.Equals("RISING", StringComparison.InvariantCultureIgnoreCase) || InstructionConstants.IsRising(instr);
         var isFalling = instr.Equals("FALLING", StringComparison.InvariantCultureIgnoreCase) || InstructionConstants.IsFalling(instr);

         return isRising ? ProgramElementTypes.Rising : (isFalling ? ProgramElementTypes.Falling : ProgramElementTypes.None);
      }

      /// <summary>Updates the il instruction.</summary>
      /// <param name="instructionLineViewModel">The instruction line view model.</param>
      /// <param name="newInstr">The new instr.</param>
      private void UpdateIlInstruction(InstructionLineViewModel instructionLineViewModel, string newInstr)
      {
         // Unhooking around the write stops the InstText change from re-entering SaveNewIlValue
         // and recursing.
         instructionLineViewModel.PropertyChanged -= OnIlPropertyChanged;
         instructionLineViewModel.InstText = newInstr;
         instructionLineViewModel.InstructionLineEntity.InstructionLine = newInstr;
         instructionLineViewModel.PropertyChanged += OnIlPropertyChanged;
      }

      /// <summary>Extracts the index from line.</summary>
      /// <param name="type">The type.</param>
      /// <param name="line">The line.</param>
      /// <returns>The index</returns>
      public int ExtractIndexFromLine(ProgramElementTypes type, string line)
      {
         var isRising = type == ProgramElementTypes.Rising;
         var isFalling = type == ProgramElementTypes.Falling;

         if (isRising || isFalling)
         {
            // Splitting on the keyword leaves the digits, e.g. "RISING12" gives "12" and returns
            // 12. Text without a number, or with anything after it, returns -1, and the split is
            // case-sensitive.
            string[] splittedLine = isRising ? line.Split(new[] { "RISING" }, StringSplitOptions.RemoveEmptyEntries) : line.Split(new[] { "FALLING" }, StringSplitOptions.RemoveEmptyEntries);
            int index;
            if (splittedLine.Any() && Int32.TryParse(splittedLine.First(), out index))
               return index;
         }
         return -1;
      }

      /// <summary>Removes the entries with same index.</summary>
      /// <param name="type">The type.</param>
      /// <param name="index">The index.</param>
      private void RemoveEntriesWithSameIndex(ProgramElementTypes type, int index)
      {
         var isRising = type == ProgramElementTypes.Rising;
         var isFalling = type == ProgramElementTypes.Falling;

         if (isRising || isFalling)
         {
            // ToList copies the keys before removal, since removing from a dictionary while
            // enumerating it throws.
            var guids = (isRising
                            ? _risingIndexes.Where(kvp => kvp.Value == index).Select(kvp => kvp.Key)
                            : _fallingIndexes.Where(kvp => kvp.Value == index).Select(kvp => kvp.Key)).ToList();

            foreach (Guid guid in guids)
            {
               if (isRising)
                  _risingIndexes.Remove(guid);
               else
                  _fallingIndexes.Remove(guid);
            }
         }
      }

      /// <summary>Gets the next free rising or falling index.</summary>
      /// <param name="elementType">The element type.</param>
      /// <returns>The next free index</returns>
      public int GetNextFreeRisingFallingIndex(ProgramElementTypes elementType)
      {
         // Returns the lowest index from 0 up to the limit minus one not held by the given type.
         // For a type other than rising or falling, no index matches and the limit is returned.
         for (int i = 0; i < PlcObjectLimitationConstants.RisingFallingLimitation; i++)
         {
            if (((elementType == ProgramElementTypes.Rising) && !_risingIndexes.Values.Contains(i)) ||
                ((elementType == ProgramElementTypes.Falling) && !_fallingIndexes.Values.Contains(i)))
            {
               return i;
            }
         }

         // if no free index then return a new index
         return PlcObjectLimitationConstants.RisingFallingLimitation;
      }

      /// <summary>Gets the rising falling instruction.</summary>
      /// <param name="ilViewModel">The il view model.</param>
      /// <returns>The rising or falling instruction</returns>
      public string GetRisingFallingInstruction(InstructionLineViewModel ilViewModel)
      {
         var newInstr = ilViewModel.InstText;
         var newInstrType = GetTypeFromInstruction(newInstr);

         var currentInstr = GetCurrentInstrFromViewModel(ilViewModel);
         var currentInstrType = GetTypeFromInstruction(currentInstr);

         // if currentInstrType is None then it is a new instruction, no exchange with rising or falling
         // if new instruction look like the last one then do nothing
         if (((String.IsNullOrEmpty(currentInstr) && newInstrType == ProgramElementTypes.None)) || (_isUndoRedo || newInstr.Equals(currentInstr, StringComparison.InvariantCultureIgnoreCase)))
            return ilViewModel.InstText;

         if (currentInstrType != ProgramElementTypes.None)
         {
            var isCurrentRising = InstructionConstants.IsRising(currentInstr);
            var isCurrentFalling = InstructionConstants.IsFalling(currentInstr);

            var isNewRising = InstructionConstants.IsRising(newInstr) || newInstr.Equals("RISING", StringComparison.InvariantCultureIgnoreCase);
            var isNewFalling = InstructionConstants.IsFalling(newInstr) || newInstr.Equals("FALLING", StringComparison.InvariantCultureIgnoreCase);

            if ((isCurrentRising || isCurrentFalling))
            {
               // Swapping rising for falling or the reverse takes a fresh free index of the new
               // type rather than carrying the old number across.
               if (((isCurrentRising && isNewFalling) != false) || ((isCurrentFalling && isNewRising) != false))
               {
                  var key = GetNextFreeRisingFallingIndex(newInstrType);
                  string type = isNewRising ? "RISING" : "FALLING";
                  return type + key;
               }

               // Same kind as before: the current text and number are kept.
               if (isNewRising || isNewFalling)
               {
                  return currentInstr;
               }
            }
         }

         if (newInstrType != ProgramElementTypes.None)
         {
            // During ladder conversion, project loading or compiling, the number in the text is
            // kept; otherwise the next free index replaces it.
            int index = _isConvertionFromLadder || _isServiceSuspended || _isCompiling ? ExtractIndexFromLine(newInstrType, newInstr) : GetNextFreeRisingFallingIndex(newInstrType);
            var type = newInstrType == ProgramElementTypes.Rising ? "RISING" : "FALLING";

            return type + index;
         }

         return ilViewModel.InstText;
      }

      #endregion

      #region Dispose Methods

      /// <summary>Implementation of the dispose function.</summary>
      public void Dispose()
      {
      }

      #endregion
   }
}

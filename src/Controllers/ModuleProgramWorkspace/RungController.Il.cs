using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// The IL part of the rung controller: the instruction line view models, their editing,
    /// selection, copy/cut/paste and deletion.
    /// </summary>
    public partial class RungController
    {
        #region Fields

        /// <summary>Separates an instruction from its comment in a copied or restored line.</summary>
        private const char CommentSeparator = '\t';

        private RelayCommand _copyCommand;
        private RelayCommand _cutCommand;
        private RelayCommand _pasteCommand;
        private RelayCommand _deleteInstructionsCommand;
        private RelayCommand<object> _insertNewLineCommand;

        /// <summary>A line whose change the controller refused: the line puts its old text back and tells it once more.</summary>
        private InstructionLineViewModel _lineBeingReverted;

        #endregion

        #region Commands

        /// <summary>Gets the command copying the selected IL lines.</summary>
        public ICommand CopyCommand
        {
            get { return _copyCommand ?? (_copyCommand = new RelayCommand(CopyInstructions, CanCopyInstructions)); }
        }

        /// <summary>Gets the command cutting the selected IL lines.</summary>
        public ICommand CutCommand
        {
            get { return _cutCommand ?? (_cutCommand = new RelayCommand(CutInstructions, CanDeleteInstructions)); }
        }

        /// <summary>Gets the command pasting IL lines from the clipboard.</summary>
        public ICommand PasteCommand
        {
            get { return _pasteCommand ?? (_pasteCommand = new RelayCommand(PasteInstructions, CanPasteInstructions)); }
        }

        /// <summary>Gets the command deleting the selected IL lines.</summary>
        public ICommand DeleteInstructionsCommand
        {
            get { return _deleteInstructionsCommand ?? (_deleteInstructionsCommand = new RelayCommand(DeleteInstructions, CanDeleteInstructions)); }
        }

        /// <summary>Gets the command inserting an empty IL line (parameter: the line and the index of the new line).</summary>
        public ICommand InsertNewLineCommand
        {
            get { return _insertNewLineCommand ?? (_insertNewLineCommand = new RelayCommand<object>(InsertNewLine, p => !IsLadderSelected && CanEditRung)); }
        }

        #endregion

        #region Building and updating lines

        private void BuildInstructionLines()
        {
            int serial = 0;
            foreach (InstructionLineEntity lineEntity in _entity.InstructionLines)
            {
                InstructionLineViewModel line = CreateInstructionLine(lineEntity, serial++);
                _instructionLines.Add(line);
            }
        }

        private InstructionLineViewModel CreateInstructionLine(InstructionLineEntity lineEntity, int serial)
        {
            var line = new InstructionLineViewModel(lineEntity, lineEntity.InstructionLine ?? string.Empty, this, !_isStaticController, serial);
            if (!string.IsNullOrEmpty(lineEntity.Comment))
            {
                line.Comment = lineEntity.Comment;
            }
            line.DisplaySymbols = _displaySymbols;
            line.DisplayComment = _displayComments;
            RegisterInstructionLine(line);
            return line;
        }

        /// <summary>
        /// Replaces the IL lines of the rung (conversion from ladder, online reload).
        /// </summary>
        /// <param name="instructions">The instructions, a comment after a tab.</param>
        /// <param name="raiseChanged">Whether <see cref="InstructionsChanged"/> is raised.</param>
        /// <param name="updateEntity">Whether the rung entity receives the new lines.</param>
        public void UpdateInstructions(IEnumerable<string> instructions, bool raiseChanged = false, bool updateEntity = true)
        {
            List<string> lines = (instructions ?? Enumerable.Empty<string>()).ToList();
            foreach (InstructionLineViewModel line in _instructionLines.ToList())
            {
                UnregisterInstructionLine(line);
                line.Dispose();
            }
            _instructionLines.Clear();

            if (updateEntity)
            {
                _entity.InstructionLines.Clear();
            }

            for (int i = 0; i < lines.Count; i++)
            {
                InstructionLineEntity lineEntity = NewLineEntity(lines[i]);
                if (updateEntity)
                {
                    _entity.InstructionLines.Add(lineEntity);
                }
                _instructionLines.Add(CreateInstructionLine(lineEntity, i));
            }

            RaiseLabelChanged();
            UpdateRungHeight(true, _isRungSelected, false);
            if (raiseChanged && InstructionsChanged != null)
            {
                InstructionsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the instructions held by the rung entity, a comment after a tab.
        /// </summary>
        public List<string> GetInstructionsForViewModel()
        {
            return _entity.InstructionLines.Select(l => string.IsNullOrEmpty(l.Comment) ? l.InstructionLine : l.InstructionLine + CommentSeparator + l.Comment).ToList();
        }

        /// <summary>
        /// Inserts lines before a line.
        /// </summary>
        /// <param name="index">Serial number of the first new line.</param>
        /// <param name="instructions">The instructions, a comment after a tab.</param>
        public void InsertInstructions(int index, IEnumerable<string> instructions)
        {
            int position = Math.Max(0, Math.Min(index, _instructionLines.Count));
            foreach (string instruction in instructions)
            {
                InstructionLineEntity lineEntity = NewLineEntity(instruction);
                _entity.InstructionLines.Insert(Math.Min(position, _entity.InstructionLines.Count), lineEntity);
                InstructionLineViewModel line = CreateInstructionLine(lineEntity, position);
                _instructionLines.Insert(position, line);
                position++;
            }
            ReArrange(0);
            UpdateRungHeight(true, _isRungSelected, false);
            if (InstructionsChanged != null)
            {
                InstructionsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Inserts an empty line.
        /// </summary>
        /// <param name="index">Serial number of the new line.</param>
        /// <returns>The new line.</returns>
        public InstructionLineViewModel InsertInstruction(int index)
        {
            int position = Math.Max(0, Math.Min(index, _instructionLines.Count));
            var lineEntity = new InstructionLineEntity { InstructionLine = string.Empty };
            _entity.InstructionLines.Insert(Math.Min(position, _entity.InstructionLines.Count), lineEntity);
            InstructionLineViewModel line = CreateInstructionLine(lineEntity, position);
            _instructionLines.Insert(position, line);
            ReArrange(0);
            UpdateRungHeight(true, _isRungSelected, false);
            return line;
        }

        /// <summary>
        /// Removes lines from the rung.
        /// </summary>
        /// <param name="lines">The lines.</param>
        public void RemoveInstructions(IEnumerable<InstructionLineViewModel> lines)
        {
            bool removedAny = false;
            foreach (InstructionLineViewModel line in lines.Where(l => l != null).ToList())
            {
                removedAny |= RemoveLine(line);
            }

            if (removedAny)
            {
                ReArrange(0);
                UpdateRungHeight(true, _isRungSelected, false);
                if (InstructionsChanged != null)
                {
                    InstructionsChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Removes every line of the rung.
        /// </summary>
        public void RemoveAllInstructions()
        {
            foreach (InstructionLineViewModel line in _instructionLines.ToList())
            {
                RemoveLine(line);
            }
            _entity.InstructionLines.Clear();
            UpdateRungHeight(true, _isRungSelected, false);
        }

        /// <summary>
        /// Removes the empty lines that are not being edited.
        /// </summary>
        /// <param name="lineToKeep">A line kept even when empty.</param>
        public void RemoveEmptyLines(InstructionLineViewModel lineToKeep = null)
        {
            foreach (InstructionLineViewModel line in _instructionLines.Where(l => l != lineToKeep && !l.IsEditing && string.IsNullOrWhiteSpace(l.InstText)).ToList())
            {
                int serial = line.SerialNumber;
                RemoveLine(line);
                if (EmptyLineRemoved != null)
                {
                    EmptyLineRemoved(this, new LineEventArgs(serial));
                }
            }
            ReArrange(0);
            UpdateRungHeight(true, _isRungSelected, false);
        }

        /// <summary>
        /// Numbers the lines again in their order from a line on.
        /// </summary>
        /// <param name="start">Index of the first line to number.</param>
        public void ReArrange(int start)
        {
            for (int i = Math.Max(0, start); i < _instructionLines.Count; i++)
            {
                _instructionLines[i].SerialNumber = i;
            }
        }

        /// <summary>
        /// Writes an instruction to the entity of a line without editing the view model text.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="serialNumber">Its serial number.</param>
        /// <param name="instruction">The instruction.</param>
        public void ModifyModelInstruction(InstructionLineViewModel line, int serialNumber, string instruction)
        {
            InstructionLineViewModel target = line ?? _instructionLines.FirstOrDefault(l => l.SerialNumber == serialNumber);
            if (target != null)
            {
                target.InstructionLineEntity.InstructionLine = instruction;
            }
        }

        private bool RemoveLine(InstructionLineViewModel line)
        {
            if (!_instructionLines.Contains(line))
            {
                return false;
            }

            UnregisterInstructionLine(line);
            line.IsBeingRemoved = true;
            _instructionLines.Remove(line);
            _entity.InstructionLines.Remove(line.InstructionLineEntity);
            line.Dispose();
            return true;
        }

        private static InstructionLineEntity NewLineEntity(string text)
        {
            string instruction = text ?? string.Empty;
            string comment = string.Empty;
            int separator = instruction.IndexOf(CommentSeparator);
            if (separator >= 0)
            {
                comment = instruction.Substring(separator + 1);
                instruction = instruction.Substring(0, separator);
            }
            return new InstructionLineEntity { InstructionLine = instruction.Trim(), Comment = comment };
        }

        #endregion

        #region Validation helpers

        /// <summary>
        /// Marks an instruction index as not to be validated (set by the conversion).
        /// </summary>
        /// <param name="index">The index.</param>
        public void AddInstructionIndexNotToBeValidated(int index)
        {
            _instructionIndexesNotToBeValidated.Add(index);
        }

        /// <summary>
        /// Clears the indexes not to be validated.
        /// </summary>
        public void ClearInstructionIndexesNotToBeValidated()
        {
            _instructionIndexesNotToBeValidated.Clear();
        }

        /// <summary>
        /// Tells whether an instruction index is not to be validated.
        /// </summary>
        /// <param name="index">The index.</param>
        public bool InstructionContainsIndexNotToBeValidated(int index)
        {
            return _instructionIndexesNotToBeValidated.Contains(index);
        }

        /// <summary>
        /// Updates the objects the lines use after a change of configuration.
        /// </summary>
        public void UpdateInstructionsConfiguration()
        {
            foreach (InstructionLineViewModel line in _instructionLines)
            {
                line.UpdateBaseObjects();
            }
        }

        /// <summary>
        /// Updates the monitored objects of the lines (IL) or of the elements (ladder) in a range of rows.
        /// </summary>
        /// <param name="firstRow">The first row (all rows when null).</param>
        /// <param name="rowsCount">The number of rows (up to the end when null).</param>
        public void UpdateMonitoredDescriptors(int? firstRow = null, int? rowsCount = null)
        {
            int first = firstRow ?? 0;
            int last = rowsCount.HasValue ? first + rowsCount.Value - 1 : int.MaxValue;
            if (IsLadderSelected)
            {
                foreach (DeviceBasedLadderElementViewModel element in _ladderElements.OfType<DeviceBasedLadderElementViewModel>().Where(e => e.Row >= first && e.Row <= last))
                {
                    element.ClearMonitoredObject();
                }
            }
            else
            {
                foreach (InstructionLineViewModel line in _instructionLines.Where(l => l.SerialNumber >= first && l.SerialNumber <= last))
                {
                    line.UpdateBaseObjects();
                }
            }
        }

        #endregion

        #region Selection and edition

        /// <summary>
        /// Tells whether a line or a comment of the rung is being edited.
        /// </summary>
        public bool AnyIlLineInEdition()
        {
            return _instructionLines.Any(l => l.IsEditing || l.IsEditingComment);
        }

        /// <summary>
        /// Unselects every line.
        /// </summary>
        public void UnSelectAllInstructionsLines()
        {
            foreach (InstructionLineViewModel line in _instructionLines)
            {
                line.IsSelected = false;
            }
        }

        /// <summary>
        /// Selects every line.
        /// </summary>
        public void SelectAllIlLine()
        {
            foreach (InstructionLineViewModel line in _instructionLines)
            {
                line.IsSelected = true;
            }
        }

        /// <summary>
        /// Selects a line.
        /// </summary>
        /// <param name="serialNumber">Its serial number.</param>
        /// <param name="unselectOthers">Whether the other lines are unselected.</param>
        public void SelectIlLine(int serialNumber, bool unselectOthers)
        {
            foreach (InstructionLineViewModel line in _instructionLines)
            {
                if (line.SerialNumber == serialNumber)
                {
                    line.IsSelected = true;
                }
                else if (unselectOthers)
                {
                    line.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Puts a line (or the last one) in edition.
        /// </summary>
        /// <param name="serialNumber">Its serial number.</param>
        public void SetFocusInInstructionLine(int serialNumber)
        {
            InstructionLineViewModel line = _instructionLines.FirstOrDefault(l => l.SerialNumber == serialNumber) ?? _instructionLines.LastOrDefault();
            if (line != null)
            {
                SelectIlLine(line.SerialNumber, true);
                line.IsEditing = true;
            }
        }

        /// <summary>
        /// Tells whether a line can be entered at a position.
        /// </summary>
        /// <param name="position">The serial number.</param>
        public bool CanBeEntered(int position)
        {
            return !IsLadderSelected && CanEditRung && position >= 0 && position <= _instructionLines.Count;
        }

        /// <summary>
        /// Leaves the edition of a line and edits another (arrow keys); moving below the last line adds one.
        /// </summary>
        /// <param name="previousLine">Serial number of the edited line.</param>
        /// <param name="futureLine">Serial number of the line to edit.</param>
        public void ChangeLine(int previousLine, int futureLine)
        {
            InstructionLineViewModel previous = _instructionLines.FirstOrDefault(l => l.SerialNumber == previousLine);
            if (previous != null)
            {
                previous.IsEditing = false;
            }

            if (futureLine < 0)
            {
                return;
            }

            InstructionLineViewModel future = _instructionLines.FirstOrDefault(l => l.SerialNumber == futureLine);
            if (future == null && futureLine >= _instructionLines.Count && previous != null && !string.IsNullOrWhiteSpace(previous.InstText))
            {
                future = InsertInstruction(_instructionLines.Count);
            }

            if (future != null)
            {
                SelectIlLine(future.SerialNumber, true);
                future.IsEditing = true;
            }
        }

        /// <summary>
        /// Switches the selected line between the edition of its instruction and of its comment.
        /// </summary>
        public void SwitchIlComment()
        {
            foreach (InstructionLineViewModel line in _instructionLines.Where(l => l.IsSelected || l.IsEditing || l.IsEditingComment).ToList())
            {
                bool toComment = !line.IsEditingComment;
                line.IsEditing = !toComment;
                line.IsEditingComment = toComment;
                if (toComment)
                {
                    line.DisplayComment = true;
                }
            }
        }

        #endregion

        #region Copy, cut, paste and delete

        private bool CanCopyInstructions()
        {
            return !IsLadderSelected && SelectedInstructions.Any();
        }

        private bool CanDeleteInstructions()
        {
            return !IsLadderSelected && CanEditRung && SelectedInstructions.Any();
        }

        private bool CanPasteInstructions()
        {
            return !IsLadderSelected && CanEditRung && ClipboardHelper.IlDatas();
        }

        private void CopyInstructions()
        {
            string text = string.Join(Environment.NewLine, SelectedInstructions.OrderBy(l => l.SerialNumber).Select(LineText));
            ClipboardHelper.SetTextFromClipboard(text);
        }

        private void CutInstructions()
        {
            RungControllerChanges.BeginCutIl();
            CopyInstructions();
            DeleteInstructions();
            RungControllerChanges.EndCutIl();
        }

        private void DeleteInstructions()
        {
            List<InstructionLineViewModel> selected = SelectedInstructions.OrderBy(l => l.SerialNumber).ToList();
            if (selected.Count == 0)
            {
                return;
            }

            IList<Tuple<int, string, string>> removed = selected.Select(l => Tuple.Create(l.SerialNumber, l.InstText, l.Comment)).ToList();
            RungControllerChanges.BeginRemoveInstructionLine(_entity.Id, removed);
            bool labelRemoved = selected.Any(l => IlHelper.NeedToValidateLabel(l.InstText));
            RemoveInstructions(selected);
            RungControllerChanges.EndRemoveInstructionLine(_entity.Id, removed);
            if (labelRemoved)
            {
                RaiseLabelChanged();
            }
        }

        private void PasteInstructions()
        {
            string text = ClipboardHelper.GetTextFromClipboard();
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            string[] lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).Where(l => !string.IsNullOrWhiteSpace(l)).ToArray();
            InstructionLineViewModel selected = SelectedInstructions.OrderBy(l => l.SerialNumber).FirstOrDefault();
            int index = selected != null ? selected.SerialNumber : _instructionLines.Count;

            RemoveEmptyLines();
            InsertInstructions(index, lines);
            RungControllerChanges.PasteInstructionLine(_entity.Id, index, lines);
            if (lines.Any(IlHelper.NeedToValidateLabel))
            {
                RaiseLabelChanged();
            }
        }

        private void InsertNewLine(object parameter)
        {
            var parameters = parameter as Tuple<InstructionLineViewModel, int>;
            int index = parameters != null ? parameters.Item2 : _instructionLines.Count;
            if (!CanBeEntered(index))
            {
                return;
            }

            UnSelectAllInstructionsLines();
            InstructionLineViewModel line = InsertInstruction(index);
            line.IsSelected = true;
            line.IsEditing = true;
        }

        private static string LineText(InstructionLineViewModel line)
        {
            return string.IsNullOrEmpty(line.Comment) ? line.InstText : line.InstText + CommentSeparator + line.Comment;
        }

        #endregion

        #region Line events

        private void RegisterInstructionLine(InstructionLineViewModel line)
        {
            UnregisterInstructionLine(line);
            line.InstructionLineChanged += OnInstructionLineChanged;
            line.InstructionCommentChanged += OnInstructionCommentChanged;
            line.RemoveLineRequested += OnRemoveLineRequested;
            line.ResetLabelRequested += OnResetLabelRequested;
            line.RungPrefixEditNeeded += OnRungPrefixEditNeeded;
        }

        private void UnregisterInstructionLine(InstructionLineViewModel line)
        {
            line.InstructionLineChanged -= OnInstructionLineChanged;
            line.InstructionCommentChanged -= OnInstructionCommentChanged;
            line.RemoveLineRequested -= OnRemoveLineRequested;
            line.ResetLabelRequested -= OnResetLabelRequested;
            line.RungPrefixEditNeeded -= OnRungPrefixEditNeeded;
        }

        private void OnInstructionLineChanged(object sender, InstructionLineEventArgs e)
        {
            var line = sender as InstructionLineViewModel;
            if (line == null)
            {
                return;
            }

            if (line == _lineBeingReverted)
            {
                _lineBeingReverted = null;
                return;
            }

            if (ApplicationContext != null && ApplicationContext.IsConnected)
            {
                var type = string.IsNullOrEmpty(e.OldText) ? ModificationType.Insert : string.IsNullOrEmpty(e.NewText) ? ModificationType.Delete : ModificationType.Replace;
                var online = new OnlineModificationEventArgs(line.SerialNumber, line.SerialNumber, e.NewText, type) { BackupInstruction = e.OldText };
                if (OnlineModificationRequested != null)
                {
                    OnlineModificationRequested(this, online);
                }
                if (online.Cancel)
                {
                    _lineBeingReverted = line;
                    e.Cancel = true;
                    return;
                }
            }

            line.InstructionLineEntity.InstructionLine = e.NewText ?? string.Empty;
            RungControllerChanges.ModifyInstructionLine(_entity.Id, line.SerialNumber, e.OldText, e.NewText);

            if (IlHelper.NeedToValidateLabel(e.OldText ?? string.Empty) || IlHelper.NeedToValidateLabel(e.NewText ?? string.Empty))
            {
                RaiseLabelChanged();
            }
            RequestApplyMappingChanges();
            if (InstructionsChanged != null)
            {
                InstructionsChanged(this, EventArgs.Empty);
            }
        }

        private void OnInstructionCommentChanged(object sender, InstructionLineEventArgs e)
        {
            var line = sender as InstructionLineViewModel;
            if (line != null)
            {
                line.InstructionLineEntity.Comment = e.NewText ?? string.Empty;
                RungControllerChanges.ModifyInstructionComment(_entity.Id, line.SerialNumber, e.OldText, e.NewText);
            }
        }

        private void OnRemoveLineRequested(object sender, EventArgs e)
        {
            var line = sender as InstructionLineViewModel;
            if (line != null)
            {
                RemoveInstructions(new[] { line });
            }
        }

        private void OnResetLabelRequested(object sender, EventArgs e)
        {
            RaiseLabelChanged();
        }

        private void OnRungPrefixEditNeeded(object sender, EventArgs e)
        {
            _rungViewModel.UpdateRungPrefix();
        }

        #endregion
    }
}

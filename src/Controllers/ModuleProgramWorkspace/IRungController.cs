using System;
using System.ComponentModel;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Represent a rung （but indepedent from the language)
    /// </summary>
    public interface IRungController : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the rung entity.
        /// </summary>
        /// <value>The rung entity.</value>
        RungEntity Entity { get; }

        /// <summary>
        /// Gets the index of the label.
        /// </summary>
        /// <value>The index of the label.</value>
        string LabelIndex { get; }

        /// <summary>
        /// Gets the type of the label.
        /// </summary>
        /// <value>The type of the label.</value>
        string LabelType { get; }

        /// <summary>
        /// Gets a value indicating whether [display symbols].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [display symbols]; otherwise, <c>false</c>.
        /// </value>
        bool DisplaySymbols { get; }

        /// <summary>
        /// Gets the pou controller.
        /// </summary>
        /// <value>The pou controller.</value>
        IlLadderController PouController { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IRungController"/> is editable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if editable; otherwise, <c>false</c>.
        /// </value>
        bool CanEditRung { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is ladder selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is ladder selected; otherwise, <c>false</c>.
        /// </value>
        bool IsLadderSelected { get; }
        
        /// <summary>
        /// Gets the type of the parent pou.
        /// </summary>
        /// <value>
        /// The type of the parent pou.
        /// </value>
        PouType ParentPouType { get; }

        /// <summary>
        /// Updates the rung status.
        /// </summary>
        /// <param name="newStatus">The new status.</param>
        void UpdateRungStatus(MessageLevel newStatus);

        /// <summary>
        /// Gets or sets a value indicating whether [can convert].
        /// </summary>
        bool CanConvert { get; set; }

        /// <summary>
        /// Occurs when an empty line is removed in ADI mode.
        /// </summary>
        event EventHandler<LineEventArgs> EmptyLineRemoved;

        /// <summary>
        /// Gets the rung status.
        /// </summary>
        MessageLevel RungStatus { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has recursion error.
        /// </summary>
        bool HasRecursionError { get; set; }

        /// <summary>
        /// Gets the instruction lines.
        /// </summary>
        /// <value>
        /// The instruction lines.
        /// </value>
        ObservableCollectionExtended<InstructionLineViewModel> InstructionLines { get; }

        /// <summary>
        /// Gets the ladder elements.
        /// </summary>
        /// <value>
        /// The ladder elements.
        /// </value>
        LadderElementsCollection LadderElements { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is first rung of pou.
        /// </summary>
        bool IsFirstRungOfPou { get; }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        string Label { get; set; }

        /// <summary>
        /// Indicates if this instance is the rung jump value at a transition (C, TC, R).
        /// </summary>
        bool IsTransitionRung { get; }

        /// <summary>
        /// Updates the entity label.
        /// </summary>
        /// <param name="newLabel">The new label.</param>
        /// <param name="notifyUser">if set to <c>true</c> [notify user]  if the symbol is already used.</param>
        /// <param name="alreadyUsed">if set to <c>true</c> [already used].</param>
        /// <param name="updateEntityLabel">if set to <c>true</c> [update entity label].</param>
        /// <returns></returns>
        bool UpdateEntityLabel(string newLabel, bool notifyUser, out bool alreadyUsed, bool updateEntityLabel = true);

        /// <summary>
        /// Adds the instruction index not to be validated during conversion.
        /// </summary>
        /// <param name="index">The index.</param>
        void AddInstructionIndexNotToBeValidated(int index);

        /// <summary>
        /// Clears the instruction indexes not to be validated.
        /// </summary>
        void ClearInstructionIndexesNotToBeValidated();

        /// <summary>
        /// Determines whether [contains index not to be validated] [the specified index].
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        bool InstructionContainsIndexNotToBeValidated(int index);

        /// <summary>
        /// Updates the instructions configuration.
        /// </summary>
        void UpdateInstructionsConfiguration();

        /// <summary>
        /// Updates the monitored descriptors.
        /// </summary>
        /// <param name="firstRow">The first row.</param>
        /// <param name="rowsCount">The rows count.</param>
        void UpdateMonitoredDescriptors(int? firstRow = null, int? rowsCount = null);
    }
}

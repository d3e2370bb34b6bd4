using System.Windows.Input;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.DragAndDrop
{
    /// <summary>
    /// Result of the current drag test, used to pick cursor feedback.
    /// </summary>
    public enum DragAndDropState
    {
        None,
        ValidMove,
        InvalidMove
    }

    /// <summary>
    /// Coordinates dragging of configurations and function blocks onto ladder rungs.
    /// </summary>
    public interface IDragAndDropService
    {
        /// <summary>
        /// Initialize drag also store the BasePlcObject used by the drop
        /// </summary>
        void InitializeDragObject(string address);

        /// <summary>
        /// Only one of this and IsDraggingFunctionBlock is expected to be true during a drag.
        /// </summary>
        bool IsDraggingConfiguration { get; }

        bool IsDraggingFunctionBlock { get; }

        /// <summary>
        /// Object stored by InitializeDragObject; read it only during a drag.
        /// </summary>
        BasePlcObject BasePlcObject { get; }

        /// <summary>
        /// Updated while dragging; None outside a drag.
        /// </summary>
        DragAndDropState DragAndDropState { get; }

        /// <summary>
        /// Drag and Drop finish
        /// </summary>
        void DragEnd();

        /// <summary>
        /// Preview the drop of a function block configuration on an existing configlad element.
        /// </summary>
        /// <param name="element">configlad element.</param>
        void BeginPreviewDropConfiguration(DeviceBasedLadderElementViewModel element);

        /// <summary>
        /// Cancel the drop of a function block.
        /// </summary>
        void EndPreviewDropConfiguration(bool commit = false);

        /// <summary>
        /// Drop a previewed configuration element.
        /// </summary>
        /// <param name="rungId">id of the target rung</param>
        void CommitDropConfiguration(System.Guid rungId);

        /// <summary>
        /// Preview the drop of a function block instruction on a rung.
        /// </summary>
        void BeginPreviewDropFunctionBlock();

        /// <summary>
        /// Cancel the preview of a function block instruction rung.
        /// </summary>
        void EndPreviewDropFunctionBlock();

        /// <summary>
        /// Function that contain the logic for the "DragOver" event of a ladder element
        /// </summary>
        /// <param name="ladderElement">The ladder element over wich we "dragged".</param>
        void DragOverFunctionBlock(LadderElementViewModel ladderElement);

        /// <summary>
        /// Update the mouse cursor to inform the user if the mouse is overing on a target that can accept this drag and drop.
        /// </summary>
        void UpdateMouseStatus(Cursor mouseCursor);

        /// <summary>
        /// Function that perform the FB drop in the program
        /// </summary>
        void CommitDropFunctionBlock();
    }
}

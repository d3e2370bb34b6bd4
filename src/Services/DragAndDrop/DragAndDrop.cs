/*
 * Tracks one drag-and-drop gesture in the ladder editor through a single shared instance and
 * decides whether the dragged address may land on a target. InitializeDragObject sorts the dragged
 * address into a function block move or a configuration drag that assigns the address to a ladder
 * element, and each later entry point does nothing unless its matching flag is set. For
 * configuration drags, the preview methods write the new descriptor into the target and then put
 * the old one back, and CommitDropConfiguration writes it for good and records it for undo.
 * DragAndDropState is the result callers read.
 */
using System;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using System.Windows.Input;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.DragAndDrop
{
    public class DragAndDrop : IDragAndDropService
    {
        #region attributes

        /// <summary>
        /// Static and shared by every use of the singleton; it is set when the instance is built
        /// and is what UpdateLadderElement switches off around descriptor writes.
        /// </summary>
        private static ITransactionManager _transactionManagerService;

        /// <summary>
        /// Object that InitializeDragObject looks up for the dragged address; it may be null, and
        /// every cast of it is checked before use.
        /// </summary>
        private BasePlcObject _plcObject;

        private bool _isDraggingFunctionBlock;

        private bool _isDraggingConfiguration;

        /// <summary>
        /// True between a configuration preview starting and being ended without commit or
        /// invalidated; it tells EndPreviewDropConfiguration that the target may need its old
        /// descriptor restored.
        /// </summary>
        private bool _isPreviewDraggingConfiguration;

        /// <summary>
        /// Element the current configuration preview is aimed at; InvalidateDrop does not clear it.
        /// </summary>
        private DeviceBasedLadderElementViewModel _targetElementViewModel;

        /// <summary>
        /// Descriptor the target held before the preview, kept so it can be restored and passed to
        /// the undo transaction as the previous value.
        /// </summary>
        private string _oldDescriptor;

        /// <summary>
        /// Dragged address that a configuration drop would write into the target. It is only
        /// assigned on the branches that turn on a configuration drag.
        /// </summary>
        private string _newDescriptor;

        private DragAndDropState _dragAndDropState;

        private IProgramWorkspaceController _programController;

        private static IDragAndDropService _dragAndDropService;

        #endregion

        /// <summary>
        /// Created lazily on first access. The constructor resolves both services from
        /// ServiceLocator, so the locator must already be configured by then.
        /// </summary>
        public static IDragAndDropService Instance
        {
            get
            {
                return _dragAndDropService ??
                       (_dragAndDropService = new DragAndDrop());
            }
        }

        private DragAndDrop()
        {
            _transactionManagerService =
                Microsoft.Practices.ServiceLocation.ServiceLocator.Current
                    .GetInstance<ITransactionManager>();

            _programController =
                Microsoft.Practices.ServiceLocation.ServiceLocator.Current
                    .GetInstance<IProgramWorkspaceController>();
        }

        /// <summary>
        /// initialize the drag object.
        /// </summary>
        /// <param name="address">The address.</param>
        public void InitializeDragObject(string address)
        {
            // Ends any preview left from an earlier drag while the old flags are still set, so an
            // element that still shows a previewed descriptor gets its old one back before the
            // flags are reset below.
            EndPreviewDropConfiguration();
            _dragAndDropState = DragAndDropState.InvalidMove;
            _plcObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(address, false, true);

            var operand = new SimpleOperand(address);
            // A function block without an extension is dragged as a block move. One with an
            // extension becomes a configuration drag only when the address is one of that block's
            // outputs.
            if (operand.IsFunctionBlock)
            {
                if (!operand.FunctionBlock.HasExtension)
                {
                    _isDraggingFunctionBlock = true;
                    _isDraggingConfiguration = false;
                }
                else
                {
                    _isDraggingFunctionBlock = false;
                    _isDraggingConfiguration = false;
                    var otherFunctionBlock = _plcObject as IOtherFunctionBlock;
                    if (otherFunctionBlock != null)
                    {
                        _newDescriptor = address;
                        // If the object is neither kind of block, _isDraggingConfiguration stays
                        // false.
                        _isDraggingConfiguration = otherFunctionBlock.GetFunctionBlockReadableOutputs.Contains(address);
                    }

                    var functionBlock = _plcObject as IFunctionBlock;
                    if (functionBlock != null)
                    {
                        _newDescriptor = address;
                        // Builds each output name as "Address.VisibleName" in upper case and looks
                        // for the dragged address among them. For example, object address "A" with
                        // output "Q" yields "A.Q". The comparison is exact and case-sensitive, so
                        // a lower-case dragged address never matches.
                        _isDraggingConfiguration =
                            functionBlock.Outputs.Select(
                                fbElement =>
                                    string.Format(CultureInfo.InvariantCulture, "{0}.{1}", _plcObject.Address,
                                        fbElement.VisibleName)
                                        .ToUpperInvariant()).Contains(address);
                    }
                }
            }
            else
            {
                // Plain bit operands always become configuration drags. Word-bit extractions count
                // only when the looked-up object lists this exact address, and any other operand
                // type turns both drag kinds off.
                switch (operand.OperandType)
                {
                    case SimpleOperandType.SystemBit:
                    case SimpleOperandType.MemoryBitIndex:
                    case SimpleOperandType.DiscretInput:
                    case SimpleOperandType.DiscretOutput:
                    case SimpleOperandType.MemoryBit:
                    case SimpleOperandType.DigitalInputIoScanner:
                    case SimpleOperandType.DigitalOutputIoScanner:
                        _newDescriptor = address;
                        _isDraggingConfiguration = true;
                        _isDraggingFunctionBlock = false;
                        break;
                    case SimpleOperandType.MemoryWordBitExtraction:
                    case SimpleOperandType.AnalogInputBitExtraction:
                    case SimpleOperandType.AnalogOutputBitExtraction:
                    case SimpleOperandType.AnalogIoStatusBitExtraction:
                    case SimpleOperandType.ConstantWordBitExtraction:
                    case SimpleOperandType.SystemWordBitExtraction:
                    case SimpleOperandType.InputAssemblyBitExtraction:
                    case SimpleOperandType.OutputAssemblyBitExtraction:
                    case SimpleOperandType.InputRegisterBitExtraction:
                    case SimpleOperandType.HoldingRegisterBitExtraction:
                        _isDraggingFunctionBlock = false;
                        _isDraggingConfiguration = false;

                        // Not device based elements
                        var wordBitExtrationDevice = _plcObject as IWordBitExtraction;
                        if (wordBitExtrationDevice != null && wordBitExtrationDevice.GetWordBitExtractionAddress.Contains(address))
                        {
                            _newDescriptor = address;
                            _isDraggingConfiguration = true;
                        }
                        break;
                    case SimpleOperandType.GrafcetStep:
                        _newDescriptor = address;
                        _isDraggingFunctionBlock = false;
                        _isDraggingConfiguration = true;
                        break;
                    default:
                        _isDraggingFunctionBlock = false;
                        _isDraggingConfiguration = false;
                        break;
                }
            }
        }
        public bool IsDraggingConfiguration
        {
            get { return _isDraggingConfiguration; }
        }

        public bool IsDraggingFunctionBlock
        {
            get { return _isDraggingFunctionBlock; }
        }

        public BasePlcObject BasePlcObject
        {
            get { return _plcObject; }
        }

        public DragAndDropState DragAndDropState
        {
            get { return _dragAndDropState; }
        }

        /// <summary>
        /// Puts the state back to None without touching the flags or the descriptors.
        /// </summary>
        public void DragEnd()
        {
            _dragAndDropState = DragAndDropState.None;
        }

        #region Drag Configuration

        /// <summary>
        /// Begins the preview drop configuration.
        /// </summary>
        /// <param name="element">The element.</param>
        public void BeginPreviewDropConfiguration(DeviceBasedLadderElementViewModel element)
        {
            // Restores the element from any earlier preview before a new target is taken. This
            // matters when the pointer moves straight from one element to another.
            EndPreviewDropConfiguration();

            if (_isDraggingConfiguration)
            {
                _targetElementViewModel = element;
                _oldDescriptor = _targetElementViewModel.Descriptor;

                // On success the new descriptor is shown in the target at once as a preview,
                // without undo history. On failure nothing is written, but the preview flag is
                // still set below, so the later restore just writes back the unchanged old
                // descriptor.
                if (CheckObjectsCompatibility(_targetElementViewModel))
                {
                    UpdateLadderElement(_targetElementViewModel, new DragableDatas(_newDescriptor));
                    _dragAndDropState = DragAndDropState.ValidMove;
                }
                else
                {
                    _dragAndDropState = DragAndDropState.InvalidMove;
                }

                _isPreviewDraggingConfiguration = true;
            }
        }

        /// <summary>
        /// Ends the preview drop configuration.
        /// </summary>
        public void EndPreviewDropConfiguration(bool commit = false)
        {
            // Writes the old descriptor back into the target. Without commit the drop is
            // invalidated and the state becomes ValidMove rather than None. With commit,
            // _oldDescriptor and the preview flag are left in place so the committed change can
            // still record the old value.
            if (_isDraggingConfiguration)
            {
                if (_isPreviewDraggingConfiguration)
                {
                    // Restore old descriptor if necessary
                    if (_targetElementViewModel != null)
                    {
                        UpdateLadderElement(_targetElementViewModel, new DragableDatas(_oldDescriptor));
                    }

                    if (!commit)
                    {
                        InvalidateDrop(endDrag: false);
                    }
                }
            }
        }

        /// <summary>
        /// Commits the drop configuration.
        /// </summary>
        public void CommitDropConfiguration(Guid rungId)
        {
            // The compatibility check requires the target's descriptor to differ from the new one.
            // If the element still shows the previewed descriptor, the check fails and only
            // InvalidateDrop runs, so the preview must be reverted first. A null target also
            // fails, because the casts in CheckObjectsCompatibility return null.
            if (_isDraggingConfiguration)
            {
                // Check the validity of the Drag and Drop.
                if (CheckObjectsCompatibility(_targetElementViewModel) && _targetElementViewModel != null)
                {
                    // Create the history comment according to the selected element type.
                    string historyComment = string.Empty;
                    var ladderContactOrCoilViewModel = _targetElementViewModel as LadderContactOrCoilViewModel;
                    if (ladderContactOrCoilViewModel != null)
                    {
                        historyComment = Resources.LocalizationResources.DragAndDropConfiguration;
                    }
                    var ladderFunctionBlockViewModel = _targetElementViewModel as LadderFunctionBlockViewModel;
                    if (ladderFunctionBlockViewModel != null)
                    {
                        historyComment = Resources.LocalizationResources.DragAndDropFunctionBlockConfiguration;
                    }

                    // Writes the descriptor with history switched off, then records one
                    // transaction holding both the old and the new descriptor, so undo and redo
                    // move between exactly these two values.
                    UpdateLadderElement(_targetElementViewModel, new DragableDatas(_newDescriptor));

                    // Create a transaction for undo redo only when we commit the drag
                    ProgramWorkspaceControllerChanges.DragConfigurationTransaction(historyComment, rungId,
                        _targetElementViewModel, _oldDescriptor, _newDescriptor);
                }

                // Runs whether or not the drop was applied, and with endDrag left at true the
                // state ends as None.
                InvalidateDrop();
            }
        }

        #endregion

        #region Drag FunctionBlock

        /// <summary>
        /// This and the other function block entry points only change _dragAndDropState. None of
        /// them edits the ladder itself.
        /// </summary>
        public void BeginPreviewDropFunctionBlock()
        {
            if (_isDraggingFunctionBlock)
            {
                // Due to the fact that dragging a FB can start only on a valid area we consider it's allways valid,
                // no matter the target.
                _dragAndDropState = DragAndDropState.ValidMove;
            }
        }

        public void EndPreviewDropFunctionBlock()
        {
            if (_isDraggingFunctionBlock)
            {
                _dragAndDropState = DragAndDropState.InvalidMove;
            }
        }

        public void DragOverFunctionBlock(LadderElementViewModel ladderElement)
        {
            if (_isDraggingFunctionBlock)
            {
                CheckFunctionBlockMoving(ladderElement);
            }
        }

        /// <summary>
        /// Maps the WPF drag cursor to a state: No gives InvalidMove, while ScrollE or no cursor at
        /// all gives ValidMove. Any other cursor leaves the state as it was.
        /// </summary>
        public void UpdateMouseStatus(Cursor mouseCursor)
        {
            if (_isDraggingFunctionBlock)
            {
                // NoDrop (de l'WPF) = InvalidMove.
                if (mouseCursor == Cursors.No)
                {
                    _dragAndDropState = DragAndDropState.InvalidMove;
                }
                else if (mouseCursor == Cursors.ScrollE)
                {
                    _dragAndDropState = DragAndDropState.ValidMove;
                }
                // Move => ValidMove (de l'WPF).
                else if (mouseCursor == null)
                {
                    _dragAndDropState = DragAndDropState.ValidMove;
                }
            }
        }

        public void CommitDropFunctionBlock()
        {
            if (_isDraggingFunctionBlock)
            {
                _dragAndDropState = DragAndDropState.None;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Checks the function block moving.
        /// </summary>
        /// <param name="draggedElement">The dragged element.</param>
        private void CheckFunctionBlockMoving(LadderElementViewModel draggedElement)
        {
            // Check that the block could be moved on the next function.
            if (draggedElement != null)
            {
                // The move is valid only when the dragged element sits at the same row and column
                // as the first function block in the selected rung, or when that rung holds no
                // function block. If no ladder rung is selected, or it has no element list, the
                // state is left unchanged.
                var rungController = _programController.GetSelectedRungController();
                if (rungController != null && rungController.IsLadderSelected)
                {
                    if (rungController.LadderElements != null)
                    {
                        var nextElement = rungController.LadderElements.FirstOrDefault(l => l.IsFunctionBlock);
                        if (nextElement != null)
                        {
                            if (nextElement.Row == draggedElement.Row && nextElement.Column == draggedElement.Column)
                            {
                                _dragAndDropState = DragAndDropState.ValidMove;
                            }
                            else
                            {
                                _dragAndDropState = DragAndDropState.InvalidMove;
                            }
                        }
                        else
                        {
                            _dragAndDropState = DragAndDropState.ValidMove;
                        }
                    }
                }
            }
            else
            {
                _dragAndDropState = DragAndDropState.InvalidMove;
            }
        }

        #endregion

        #region CheckObjectsCompatibility

        /// <summary>
        /// This method is used to know if you can use the drag and drop.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        private bool CheckObjectsCompatibility(DeviceBasedLadderElementViewModel element)
        {
            // Only contact or coil elements can pass. A function block target and any other
            // element type both return false.
            var contactCoilElement = element as LadderContactOrCoilViewModel;
            if (contactCoilElement != null)
            {
                return CheckElementCompatibility(contactCoilElement);
            }
            var functionBlockElement = element as LadderFunctionBlockViewModel;
            if (functionBlockElement != null)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Checks the element compatibility.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        private bool CheckElementCompatibility(LadderContactOrCoilViewModel element)
        {
            // The result is true only when both conditions hold: the target holds a different
            // descriptor and its element kind accepts the dragged operand type. For example,
            // dropping a memory bit onto a non-Grafcet coil that holds another address gives true
            // and true, so it is accepted.
            var isElementNeedToBeConfigured = element.Descriptor != _newDescriptor;

            // If the element is already configured the descriptor
            // Will not be the same, we need to check that the drag
            // event is valid or no
            bool isCompatible = false;

            var simpleOperand = new SimpleOperand(_newDescriptor);
            // Outputs of function blocks with an extension are treated like discrete inputs, so
            // they can only go on contacts or XOR contacts.
            if (simpleOperand.IsFunctionBlock && simpleOperand.FunctionBlock.HasExtension)
            {
                isCompatible = IsValidDiscretInput(element);
            }
            else
            {
                switch (_newDescriptor.ItsOperandType())
                {
                    case SimpleOperandType.DiscretInput:
                        isCompatible = IsValidDiscretInput(element);
                        break;
                    case SimpleOperandType.DigitalInputIoScanner:
                        isCompatible = IsValidIoScannerDiscretInput(element);
                        break;
                    case SimpleOperandType.MemoryBit:
                        isCompatible = IsValidMemoryBit(element);
                        break;
                    case SimpleOperandType.DiscretOutput:
                    case SimpleOperandType.DigitalOutputIoScanner:
                    case SimpleOperandType.AnalogOutputBitExtraction:
                        isCompatible = IsValidDiscretOutput(element);
                        break;
                    case SimpleOperandType.MemoryWordBitExtraction:
                    case SimpleOperandType.SystemWordBitExtraction:
                        isCompatible = IsValidMemoryBit(element);
                        break;
                    // These operand types, and any type not listed in this switch, leave
                    // isCompatible false, so they are never accepted.
                    case SimpleOperandType.MemoryDoubleBitExtraction:
                    case SimpleOperandType.MemoryFloatBitExtraction:
                    case SimpleOperandType.RegisterInputIoScannerExtraction:
                    case SimpleOperandType.RegisterOutputIoScannerExtraction:
                    case SimpleOperandType.ArithmeticExpression:
                    case SimpleOperandType.FastCounterFunctionBlockDoubleValue:
                    case SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue:
                    case SimpleOperandType.PulseFunctionBlockDoubleValue:
                        break;
                    case SimpleOperandType.SystemBit:
                        isCompatible = IsValidSystemBit(element);
                        break;
                    case SimpleOperandType.GrafcetStep:
                        isCompatible = IsValidGrafcetStep(element);
                        break;
                    case SimpleOperandType.AnalogInputBitExtraction:
                    case SimpleOperandType.AnalogIoStatusBitExtraction:
                        isCompatible = IsValidDiscretInput(element);
                        break;
                    case SimpleOperandType.ConstantWordBitExtraction:
                    case SimpleOperandType.InputAssemblyBitExtraction:
                    case SimpleOperandType.HoldingRegisterBitExtraction:
                        isCompatible = IsValidDiscretInput(element);
                        break;
                    case SimpleOperandType.OutputAssemblyBitExtraction:
                    case SimpleOperandType.InputRegisterBitExtraction:
                    case SimpleOperandType.UserFunctionParamWordBitExtraction:
                    case SimpleOperandType.UserFunctionVarWordBitExtraction:
                    case SimpleOperandType.UserFunctionRetWordBitExtraction:
                        isCompatible = IsValidDiscretOutput(element);
                        break;
                }
            }

            return isElementNeedToBeConfigured && isCompatible;
        }

        /// <summary>
        /// Determines whether [is valid discret input] [the specified element].
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>
        /// 	<c>true</c> if [is valid discret input] [the specified element]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsValidDiscretInput(LadderContactOrCoilViewModel element)
        {
            // Accepts every contact or XOR contact, edge-triggered kinds included, and never a
            // coil.
            return element.IsContact || element.IsXor;
        }

        /// <summary>
        /// Determines whether [is valid IO scanner discret input] [the specified element].
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>
        /// 	<c>true</c> if [is valid IO scanner discret input] [the specified element]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsValidIoScannerDiscretInput(LadderContactOrCoilViewModel element)
        {
            // Same as a discrete input, but the four rising and falling edge contact kinds are
            // excluded.
            return (element.IsContact || element.IsXor) &&
                   element.ElementType != ProgramElementTypes.RisingEdgeContact &&
                   element.ElementType != ProgramElementTypes.FallingEdgeContact &&
                   element.ElementType != ProgramElementTypes.FallingEdgeXorContact &&
                   element.ElementType != ProgramElementTypes.RisingEdgeXorContact;
        }

        /// <summary>
        /// Determines whether [is valid memory bit] [the specified element].
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>
        /// 	<c>true</c> if [is valid memory bit] [the specified element]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsValidMemoryBit(LadderContactOrCoilViewModel element)
        {
            // Accepts coils, contacts and XOR contacts, unless the element is a Grafcet one.
            return (element.IsCoil || element.IsContact || element.IsXor) &&
                   !element.IsGrafcet;
        }

        /// <summary>
        /// Determines whether [is valid discret output] [the specified element].
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>
        /// 	<c>true</c> if [is valid discret output] [the specified element]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsValidDiscretOutput(LadderContactOrCoilViewModel element)
        {
            // Relay and SetResetRelay are accepted even when the element is flagged Grafcet,
            // because this test is joined by OR rather than AND. Other coils must not be Grafcet
            // ones. Only plain and negated contacts or XOR contacts are accepted, so edge contacts
            // fail.
            var isCoil = element.ElementType == ProgramElementTypes.Relay ||
                         element.ElementType == ProgramElementTypes.SetResetRelay;

            var isCompatibleContact =
                element.ElementType == ProgramElementTypes.NegatedContact
                || element.ElementType == ProgramElementTypes.Contact
                || element.ElementType == ProgramElementTypes.NegatedXorContact
                || element.ElementType == ProgramElementTypes.XorContact;

            return (element.IsCoil && !element.IsGrafcet) || isCompatibleContact || isCoil;
        }

        /// <summary>
        /// Determines whether [is valid system bit] [the specified element].
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>
        /// 	<c>true</c> if [is valid system bit] [the specified element]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsValidSystemBit(LadderContactOrCoilViewModel element)
        {
            // System bits follow exactly the discrete output rules.
            return IsValidDiscretOutput(element);
        }

        /// <summary>
        /// Determines whether [is valid grafcet step] [the specified element].
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>
        /// 	<c>true</c> if [is valid grafcet step] [the specified element]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsValidGrafcetStep(LadderContactOrCoilViewModel element)
        {
            // Accepts any Grafcet element, relays and plain or negated contacts. XOR and edge
            // contacts are refused unless they are Grafcet elements.
            var isRelay = element.ElementType == ProgramElementTypes.Relay ||
                          element.ElementType == ProgramElementTypes.SetResetRelay;

            var isContact = element.ElementType == ProgramElementTypes.NegatedContact
                            || element.ElementType == ProgramElementTypes.Contact;

            return element.IsGrafcet || isRelay || isContact;
        }

        /// <summary>
        /// Checks the function block compatibility.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        private bool CheckFunctionBlockCompatibility(LadderFunctionBlockViewModel element)
        {
            // Accepts only when both descriptors parse to the same operand type and are not
            // already equal.
            var isElementNeedToBeConfigured = element.Descriptor != _newDescriptor;
            var itemOperand = element.Descriptor.ItsOperandType();
            var newItemOperand = _newDescriptor.ItsOperandType();
            return isElementNeedToBeConfigured && itemOperand == newItemOperand;
        }

        #endregion CheckObjectsCompatibility

        #region UpdateElement

        /// <summary>
        /// Updates the ladder element.
        /// </summary>
        private static void UpdateLadderElement(DeviceBasedLadderElementViewModel element, DragableDatas datas)
        {
            // History is off only around the setter, so preview writes and the final write leave
            // no undo entry of their own. The one undo entry is the transaction that
            // CommitDropConfiguration creates.
            _transactionManagerService.IsEnable = false;
            element.Descriptor = datas.Address;
            _transactionManagerService.IsEnable = true;
        }

        #endregion UpdateElement

        #region private Methods

        /// <summary>
        /// Clears the preview flag and the stored old descriptor but keeps the drag-kind flags and
        /// the target. With endDrag true the state becomes None, and with false it becomes
        /// ValidMove.
        /// </summary>
        private void InvalidateDrop(bool endDrag = true)
        {
            _isPreviewDraggingConfiguration = false;
            _oldDescriptor = null;

            _dragAndDropState = endDrag
                                    ? DragAndDropState.None
                                    : DragAndDropState.ValidMove;
        }

        #endregion private Methods

    }
}

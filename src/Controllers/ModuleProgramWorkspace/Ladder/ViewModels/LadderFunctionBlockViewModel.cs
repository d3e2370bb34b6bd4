/*
 * Presents a function block placed in a ladder rung and keeps its pin lists and its validation
 * records in step with the program element behind it. The constructor copies input and output
 * names from the element. When the view model is registered and the block is a user function
 * block, the constructor also records the call with the program validation service and registers
 * the instance with the instruction validator manager, and Dispose undoes both. Renaming or
 * resizing a user block rebuilds the element from the entity's type and name, refills the pin
 * lists and revalidates the rung's connections while undo history and validation are paused.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Practices.Prism;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    public class LadderFunctionBlockViewModel : DeviceBasedLadderElementViewModel
    {
        private readonly ObservableCollection<string> _inputs;
        private readonly ObservableCollection<string> _outputs;

        public override Connections Connections
        {
            get { return base.Connections; }
            set
            {
                // The block's first and second connection flags are always cleared, whatever the
                // caller passes; e.g. First|Third is stored as Third.
                var connection = value;
                connection &= ~Connections.FirstConnectionPresent;
                connection &= ~Connections.SecondConnectionPresent;
                base.Connections = connection;
            }
        }
        public ILadderFunctionBlockProgramElement LadderProgramElement
        {
            get { return (ILadderFunctionBlockProgramElement)base.LadderProgramElement; }
        }
        public override bool IsFunctionBlock
        {
            get { return true; }
        }
        public override bool IsFinal
        {
            // Reads the current output list, so the result can change after
            // UpdateLadderProgramElement refills it.
            get { return _outputs.Count == 0; }
        }
        public ObservableCollection<string> Inputs
        {
            get { return _inputs; }
        }
        public ObservableCollection<string> Outputs
        {
            get { return _outputs; }
        }
        public override string Descriptor
        {
            get { return base.Descriptor; }
            set
            {
                if (base.Descriptor != value)
                {
                    // For a registered user function block, the validation service's call record
                    // is dropped. Unless the new value is null or empty, the record is added again
                    // before the base value changes.
                    if (_register && ElementType == ProgramElementTypes.UserFunctionBlock)
                    {
                        ServiceLocator.Current.GetInstance<IProgramValidationService>().RemoveAllUdfCall(ParentRung.PouController.Pou, this);
                        if (!string.IsNullOrEmpty(value))
                        {
                            // The user function block is looked up by ElementName, not by the new
                            // value; SingleOrDefault gives null when none matches and throws when
                            // several share the name.
                            var udfbPou = ParentRung.PouController.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.SingleOrDefault(udfbPou2 => udfbPou2.Name.Equals(ElementName));
                            ServiceLocator.Current.GetInstance<IProgramValidationService>().AddUdfCall(ParentRung.PouController.Pou, this, udfbPou);
                        }
                    }
                    base.Descriptor = value;
                }
            }
        }

        public LadderFunctionBlockViewModel(LadderEntity entity, IRungController parentRung, bool register)
            : base(entity, parentRung, register)
        {
            // A block loaded without connections starts with only the third connection, and that
            // state is stored as the initial one.
            if (Connections == Connections.None)
            {
                Connections = Connections.ThirdConnectionPresent;
                StoreInitialConnection();
            }

            _inputs = new ObservableCollection<string>();
            _outputs = new ObservableCollection<string>();

            // Pin names are copied into these lists, so later element changes reach them only
            // through UpdateLadderProgramElement.
            _inputs.AddRange(LadderProgramElement.Inputs);
            _outputs.AddRange(LadderProgramElement.Outputs);

            // Clones pass register false, so only registered instances are tracked by the
            // validation services.
            if (_register && ElementType == ProgramElementTypes.UserFunctionBlock)
            {
                var udfbPou = parentRung.PouController.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.SingleOrDefault(udfbPou2 => udfbPou2.Name.Equals(ElementName));
                ServiceLocator.Current.GetInstance<IProgramValidationService>().AddUdfCall(parentRung.PouController.Pou, this, udfbPou);

                ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().RegisterUserFunctionBlockInstance(this);
            }
        }

        #region [M] Clone

        public override LadderElementViewModel Clone()
        {
            return Clone(Entity.Clone());
        }

        public override LadderElementViewModel CloneStrictly()
        {
            // Unlike Clone, the new entity is built with the original entity's Id.
            var newLadderEntity = new LadderEntity(Entity.Clone(), Entity.Id);
            return Clone(newLadderEntity);
        }

        protected override LadderElementViewModel Clone(LadderEntity ladderEntity)
        {
            // The clone has no parent rung and is not registered, so it adds no call record, and
            // Dispose on it skips the service cleanup.
            var clone = new LadderFunctionBlockViewModel(ladderEntity, null, false)
            {
                IsSelected = IsSelected,
                IsMultiSelected = IsMultiSelected,
                IsFloating = IsFloating,
                ReportFootnote = ReportFootnote
            };

            if (BaseObject != null)
            {
                // PLC objects are cloned too so the copy does not share them; a clone of another
                // type becomes null through the as cast.
                clone.BaseObject = BaseObject.Clone() as BasePlcObject;
            }

            if (AdditionalObject != null)
            {
                clone.AdditionalObject = AdditionalObject.Clone() as BasePlcObject;
            }

            return clone;
        }

        #endregion

        /// <summary>
        /// Gets a value indicating whether the block starts the rung (first column, fed by the left rail).
        /// </summary>
        public bool IsStartCell
        {
            get { return Column == 0; }
        }

        /// <summary>
        /// Gets the size of the block drawing, in cells (its width and height).
        /// </summary>
        public System.Windows.Size Viewbox
        {
            get { return new System.Windows.Size(Width, Height); }
        }

        #region [M] ToIL/Print

        public override string ToIL(bool useSymbols = false)
        {
            // With useSymbols and an empty Symbol, the Descriptor is used. Without symbols, an
            // empty or bare '%' Descriptor falls back to Symbol. So a Descriptor of '%FB3' gives
            // 'BLK %FB3'.
            var result = useSymbols ? Symbol : Descriptor;

            if (useSymbols && string.IsNullOrEmpty(Symbol))
            {
                result = Descriptor;
            }
            else if (string.IsNullOrEmpty(result) || string.Equals(result, "%"))
            {
                result = Symbol;
            }
                
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}", "BLK", result);
        }

        #endregion

        #region [M] Function blocks

        private void UpdateLadderProgramElement()
        {
            // The element is rebuilt from the entity's type and name, so a name written to the
            // entity takes effect here.
            base.LadderProgramElement = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().LadderProgramElementFactory(Entity.ElementType, Entity.ElementName);
            _inputs.Clear();
            _outputs.Clear();
            _inputs.AddRange(LadderProgramElement.Inputs);
            _outputs.AddRange(LadderProgramElement.Outputs);

            if (_parentRung != null)
            {
                // The previous undo and validation flags are saved and restored rather than forced
                // back to true, so an outer caller that had them off keeps them off.
                var historyState = ServiceLocator.Current.GetInstance<JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo.ITransactionManager>().IsEnable;
                ServiceLocator.Current.GetInstance<JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo.ITransactionManager>().IsEnable = false;
                var validationState = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;
                // Each non-empty element in the rung is revalidated because the block's pin count,
                // and so its connections, may have changed.
                foreach (var element in _parentRung.LadderElements.Where(e => !e.IsEmpty))
                {
                    _parentRung.LadderElements.ValidateConnections(element);
                }
                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = validationState;
                ServiceLocator.Current.GetInstance<JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo.ITransactionManager>().IsEnable = historyState;
            }
        }

        public void UpdateLadderFunctionBlockSize()
        {
            if (_register && ElementType == ProgramElementTypes.UserFunctionBlock)
            {
                UpdateLadderProgramElement();
                // Only registered user function blocks react; listeners are told the size may have
                // changed.
                OnCleanPropertyChanged("Size");
            }
        }

        public bool UpdateLadderFunctionBlock()
        {
            // Rebuilds only when the view model's ElementName differs from the entity's; returns
            // true when it rebuilt and raised a Descriptor change.
            if (_register && ElementType == ProgramElementTypes.UserFunctionBlock && ElementName != Entity.ElementName)
            {
                UpdateLadderProgramElement();
                OnCleanPropertyChanged("Descriptor");
                return true;
            }
            return false;
        }

        public void UpdateLadderFunctionBlockName(string oldName, string newName)
        {
            if (_register && ElementType == ProgramElementTypes.UserFunctionBlock && ElementName == oldName)
            {
                // The entity gets the new name first so the rebuild reads it; the bool result of
                // UpdateLadderFunctionBlock is ignored.
                Entity.ElementName = newName;
                UpdateLadderFunctionBlock();
            }
        }
        #endregion

        #region [M] Dispose
        public override void Dispose()
        {
            base.Dispose();

            // Undoes the constructor's call record and instance registration; ParentRung must be
            // set for registered blocks.
            if (_register && ElementType == ProgramElementTypes.UserFunctionBlock)
            {
                ServiceLocator.Current.GetInstance<IProgramValidationService>().RemoveAllUdfCall(ParentRung.PouController.Pou, this);
                ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().UnregisterUserFunctionBlockInstance(this);
            }
        }
        #endregion
    }
}

/*
 * Handles the program workspace's memory and pulse-generator configuration grids, cross-reference
 * lookups, clipboard copies, UDFB navigation and forced ladder conversion. Most command pairs
 * follow one pattern: Execute first calls its CanExecute and throws InvalidOperationException when
 * that returns false. The grid-refresh methods share one sequence: clear the current view models,
 * build a new list from the project's software configuration, recompute symbol uniqueness over
 * that list, then hand it to SetAllViewModel. The ladder-driven commands apply the same selection
 * test: the selected POU controller is an IlLadderController whose selected rung shows ladder with
 * exactly one element selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Controller of the program window
    /// </summary>
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController
    {
        #region Methods

        #region Memory

        /// <summary>
        /// Rebuilds the memory grid for the requested memory type. The guard throws when there is
        /// no memory representation or when the requested type is already shown, so callers must
        /// check SelectMemoryTypeCommandCanExecute first.
        /// </summary>
        public void SelectMemoryTypeCommandExecute(MemoryTypeEnum parameter)
        {
            if (!this.SelectMemoryTypeCommandCanExecute(parameter))
            {
                throw new InvalidOperationException(string.Format(
                    NonLocalized.InvalidOperationCannotExecuteCommand, "SelectMemoryTypeCommandExecute",
                    "SelectMemoryTypeCommandCanExecute"));
            }

            if (_memoryObjectRepresentation != null)
            {
                // Ask to apply changes
                if (ApplyAllCommandCanExecute() && this.AttachedView != null)
                {
                    // Any pending mapping edits are offered to the user before the grid is
                    // replaced. This happens only when ApplyAllCommandCanExecute is true and a
                    // view is attached, so a headless controller discards nothing silently here.
                    this.AttachedView.AskApplyMappingChanges();
                }

                // Pto memory:
                if (_ptoObjectsAllocationViewModel != null)
                {
                    // unsuscribe from event
                    _ptoObjectsAllocationViewModel.UnsubscribeEvent();
                }

                // Clear the current list declared in xaml for the field descriptor
                this.ClearAllViewModel();

                // Collects one view model per configured object of the chosen type, in the order
                // the project stores them.
                List<IDataConfigurationViewModel> allDataViewModel = new List<IDataConfigurationViewModel>();

                // Words, double words and floats all read MemoryWordsMemoryAllocation. The three
                // constant types all read ConstantWordsMemoryAllocation. Each case replaces
                // _memoryAllocationViewModel with a new instance bound to the filled list.
                switch (parameter)
                {
                    case MemoryTypeEnum.Words:
                        allDataViewModel.AddRange(CurrentProject.SoftwareConfiguration.MemoryWords.Select(memoryWord => new MemoryWordViewModel(memoryWord)));

                        _memoryAllocationViewModel = new MemoryAllocationViewModel(
                            ProgramTreeItemType.MemoryWord,
                            CurrentProject.SoftwareConfiguration.MemoryWordsMemoryAllocation,
                            allDataViewModel);
                        break;
                    case MemoryTypeEnum.DoubleWords:
                        allDataViewModel.AddRange(CurrentProject.SoftwareConfiguration.MemoryDoubleWords.Select(memoryDoubleWord => new MemoryDoubleWordViewModel(memoryDoubleWord)));

                        _memoryAllocationViewModel = new MemoryAllocationViewModel(
                            ProgramTreeItemType.MemoryDoubleWord,
                            CurrentProject.SoftwareConfiguration.MemoryWordsMemoryAllocation,
                            allDataViewModel);
                    break;
                    case MemoryTypeEnum.Floats:
                        allDataViewModel.AddRange(CurrentProject.SoftwareConfiguration.MemoryFloats.Select(memoryFloat => new MemoryFloatViewModel(memoryFloat)));

                        _memoryAllocationViewModel = new MemoryAllocationViewModel(
                            ProgramTreeItemType.MemoryFloat,
                            CurrentProject.SoftwareConfiguration.MemoryWordsMemoryAllocation,
                            allDataViewModel);
                        break;
                    case MemoryTypeEnum.ConstantWords:
                        allDataViewModel.AddRange(CurrentProject.SoftwareConfiguration.ConstantWords.Select(constantWord => new ConstantWordViewModel(constantWord)));

                        _memoryAllocationViewModel = new MemoryAllocationViewModel(
                            ProgramTreeItemType.ConstantWord,
                            CurrentProject.SoftwareConfiguration.ConstantWordsMemoryAllocation,
                            allDataViewModel);
                        break;
                    case MemoryTypeEnum.ConstantDoubleWords:
                        allDataViewModel.AddRange(CurrentProject.SoftwareConfiguration.ConstantDoubleWords.Select(constantDoubleWord => new ConstantDoubleWordViewModel(constantDoubleWord)));

                        _memoryAllocationViewModel = new MemoryAllocationViewModel(
                            ProgramTreeItemType.ConstantDoubleWord,
                            CurrentProject.SoftwareConfiguration.ConstantWordsMemoryAllocation,
                            allDataViewModel);
                        break;
                    case MemoryTypeEnum.ConstantFloats:
                        allDataViewModel.AddRange(CurrentProject.SoftwareConfiguration.ConstantMemoryFloats.Select(constantMemoryFloat => new ConstantFloatViewModel(constantMemoryFloat)));

                        _memoryAllocationViewModel = new MemoryAllocationViewModel(
                            ProgramTreeItemType.ConstantMemoryFloat,
                            CurrentProject.SoftwareConfiguration.ConstantWordsMemoryAllocation,
                            allDataViewModel);
                        break;
                    default:
                        // ClearAllViewModel has already run at this point, so an unknown enum
                        // value leaves the grid empty when the exception propagates.
                        throw new ArgumentOutOfRangeException("parameter");
                }

                // If forced memory zone... allDataViewModel is already configured !
                if (_memoryAllocationViewModel.Allocation == AllocationModeEnum.Forced)
                {
                    // In forced allocation only the first min(RealForcedCount, Max) objects are
                    // shown. For example, RealForcedCount 120 with Max 100 keeps items 0 to 99.
                    // GetRange throws if that minimum is negative or exceeds the number of objects
                    // built above.
                    allDataViewModel = allDataViewModel.GetRange(0, Math.Min(_memoryAllocationViewModel.RealForcedCount, _memoryAllocationViewModel.Max)).ToList();
                }

                // Uniqueness is recomputed over the displayed list only, after any forced
                // truncation, so objects cut off above take no part in the check.
                SymbolValidationHelper.RefreshSymbolUnicity<BasePlcObject>(allDataViewModel);

                SetAllViewModel(allDataViewModel);

                // Selects the first object, or null when the list is empty. The properties view
                // scrolls to it only when such a view has been attached.
                SelectedDataObjectVm = AllDataObjectsVm.FirstOrDefault();
                if (SelectedDataObjectVm != null && this._dataPropertiesView != null)
                {
                    this._dataPropertiesView.BringItemIntoView(SelectedDataObjectVm);
                }

                // The selected type is stored on the controller and pushed into the
                // representation. After that, SelectMemoryTypeCommandCanExecute returns false for
                // the same type until another one is chosen.
                this.SelectedMemoryObjectType = parameter;

                if (MemoryObjectRepresentation != null)
                {
                    MemoryObjectRepresentation.MemoryType = parameter;
                }
            }
        }

        /// <summary>
        /// False when no memory representation exists or when the parameter equals the type already
        /// shown. Re-selecting the current type is therefore a no-op for a command binding but
        /// throws if Execute is called directly.
        /// </summary>
        public bool SelectMemoryTypeCommandCanExecute(MemoryTypeEnum parameter)
        {
            return _memoryObjectRepresentation != null && (_memoryObjectRepresentation.MemoryType != parameter);
        }

        /// <summary>
        /// Occurs when SelectIoRepresentationCommand is executed.
        /// </summary>
        public void SelectIoRepresentationCommandExecute(ValueRepresentationTypeEnum parameter)
        {
            if (!this.SelectIoRepresentationCommandCanExecute(parameter))
            {
                throw new InvalidOperationException(string.Format(
                    NonLocalized.InvalidOperationCannotExecuteCommand, "SelectIoRepresentationCommandExecute",
                    "SelectIoRepresentationCommandCanExecute"));
            }

            // Changing the representation type is all this command does. No grid is rebuilt here.
            if (_objectRepresentation != null)
            {
                _objectRepresentation.IoRepresentationType = parameter;
            }
        }

        /// <summary>
        /// Occurs when SelectIoRepresentationCommand checks whether it can execute.
        /// </summary>
        /// <returns>true if SelectIoRepresentationCommand can be executed; otherwise, false.</returns>
        public bool SelectIoRepresentationCommandCanExecute(ValueRepresentationTypeEnum parameter)
        {
            // Mirrors the memory-type rule: it requires an object representation and a different
            // representation type.
            return _objectRepresentation != null && _objectRepresentation.IoRepresentationType != parameter;
        }

        /// <summary>
        /// Occurs when ApplyMemoryEdition Memory command is executed.
        /// </summary>
        public void ApplyMemoryEditionCommandExecute()
        {
            if (!this.ApplyMemoryEditionCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(
                    NonLocalized.InvalidOperationCannotExecuteCommand, "ApplyMemoryEditionCommandExecute",
                    "ApplyMemoryEditionCommandCanExecute"));
            }

            if (_memoryObjectRepresentation != null)
            {
                // Only constant double words and constant floats have an apply step here. Every
                // other memory type, including constant words, passes through without changes.
                switch (_memoryObjectRepresentation.MemoryType)
                {
                    case MemoryTypeEnum.ConstantDoubleWords:
                        UpdateDoubleWords();
                        break;
                    case MemoryTypeEnum.ConstantFloats:
                        UpdateFloats();
                        break;
                }

            }

        }

        /// <summary>
        /// Occurs when ApplyMemoryEdition Memory command checks whether it can execute.
        /// </summary>
        /// <returns>true if ApplyMemoryEdition  Memory can be executed; otherwise, false.</returns>
        public bool ApplyMemoryEditionCommandCanExecute()
        {
            // Always returns true, so the guard in ApplyMemoryEditionCommandExecute never throws.
            return true;
        }

        #endregion

        #region PulseGenerator

        /// <summary>
        /// Rebuilds the pulse-generator grid when the PTO type changes. When the previous type is
        /// None nothing is cleared or rebuilt, so the grid keeps its current contents.
        /// </summary>
        public void UpdatePulseGeneratorCollection(PtoTypeEnum oldParameter, PtoTypeEnum newParameter)
        {
            if (oldParameter != PtoTypeEnum.None)
            {
                this.ClearAllViewModel();

                var allDataViewModel = new List<IDataConfigurationViewModel>();

                // Only configured pulse train outputs whose Type equals the new type are shown.
                // Each is wrapped with the second constructor argument set to true.
                allDataViewModel.AddRange(ConfiguredPulseTrainOutputs.Where(pto => pto.Type == newParameter).Select(pto => new PulseGeneratorViewModel(pto, true)));

                SymbolValidationHelper.RefreshSymbolUnicity<BasePlcObject>(allDataViewModel);

                SetAllViewModel(allDataViewModel);

                // The selection is cleared rather than moved to the first item, and nothing is
                // scrolled into view, unlike the memory-type switch.
                SelectedDataObjectVm = null;
            }
        }
        
        #endregion

        #region ProgramCrossRef
        /// <summary>
        /// Shows the cross references of the given element
        /// </summary>
        /// <param name="elt2Search">text of the element to search.</param>
        public void ShowCrossRefFromGridsCommandExecute(string elt2Search)
        {
            // A null or empty search text throws here. The grids should bind through
            // ShowCrossRefFromGridsCommandCanExecute to avoid that.
            if (!ShowCrossRefFromGridsCommandCanExecute(elt2Search))
            {
                throw new InvalidOperationException(string.Format(
                    NonLocalized.InvalidOperationCannotExecuteCommand, "ShowCrossRefFromGridsCommandExecute",
                    "ShowCrossRefFromGridsCommandCanExecute"));
            }
            
            // The configuration area is expanded before the cross-reference search is shown. The
            // text is passed through unchanged.
            AttachedView.ExpandConfiguration();
            AttachedView.ShowCrossReferences(elt2Search);
        }

        /// <summary>
        /// Occurs when ShowCrossRefFromGrids command checks whether it can execute.
        /// </summary>
        /// <returns>true if the element to search is not empty; otherwise, false.</returns>
        public bool ShowCrossRefFromGridsCommandCanExecute(string elt2Search)
        {
            return !string.IsNullOrEmpty(elt2Search);
        }

        /// <summary>Handles the ShowCrossRefFromLadderCommand command.</summary>
        public void ShowCrossRefFromLadderCommandExecute()
        {
            // Throws unless exactly one element of a ladder-displayed rung is selected in an
            // IL/Ladder POU.
            if (!ShowCrossRefFromLadderCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(
                    NonLocalized.InvalidOperationCannotExecuteCommand, "ShowCrossRefFromLadderCommandExecute",
                    "ShowCrossRefFromLadderCommandCanExecute"));
            }

            // The configuration is expanded before the selection is re-tested, so it expands even
            // if the test below fails.
            AttachedView.ExpandConfiguration();

            IlLadderController controller = SelectedPouController as IlLadderController;

            // Same selection test as ShowCrossRefFromLadderCommandCanExecute.
            if (controller != null && controller.SelectedRung != null && controller.SelectedRung.IsLadderSelected && controller.SelectedRung.SelectedElements.Count() == 1)

            {
                // Select the first ladderElement of the rung
                LadderElementViewModel ladderElement = controller.SelectedRung.SelectedElements.First();

                // The search text depends on the element kind, tested in this order, so an element
                // with several flags takes the first match. FOR elements prefix "FOR" with no
                // separator, so descriptor "X" becomes "FORX". Rising/falling edges and loops or
                // conditions use their IL text. Comparators use their comparison expression,
                // operators their operation expression, and everything else its descriptor.
                if (ladderElement.IsFor)
                {
                    SearchText = "FOR" + ladderElement.Entity.Descriptor;
                }
                else if (ladderElement.IsRisingFalling || ladderElement.IsLoopOrCondition)
                {
                    SearchText = ladderElement.ToIL(false);
                }
                else if (ladderElement.IsComparator)
                {
                    SearchText = ladderElement.Entity.ComparisonExpression;
                }
                else if (ladderElement.IsOperator)
                {
                    SearchText = ladderElement.Entity.OperationExpression;
                }
                else
                {
                    SearchText = ladderElement.Entity.Descriptor;
                }

                // SearchText is set on the controller before the view is asked to search, so the
                // controller keeps the last text used.
                AttachedView.ShowCrossReferences(SearchText);
            }
        }

        /// <summary>
        /// Occurs when ShowCrossRefFromLadder command checks whether it can execute.
        /// </summary>
        /// <returns>true if ShowCrossRefFromLadder command can be executed; otherwise, false.</returns>
        public bool ShowCrossRefFromLadderCommandCanExecute()
        {
            IlLadderController controller = SelectedPouController as IlLadderController;

            if (controller != null && controller.SelectedRung != null && controller.SelectedRung.IsLadderSelected && controller.SelectedRung.SelectedElements.Count() == 1)

            {
                // Select the first ladderElement of the rung
                LadderElementViewModel ladderElement = controller.SelectedRung.SelectedElements.First();

                // String concatenation treats null parts as empty, so the result is non-empty if
                // any one of the three texts is non-empty. For example, a null descriptor with
                // comparison "A>B" yields "A>B" and enables the command. Execute may still choose
                // ToIL output, which this test does not examine.
                string connectedText = ladderElement.Entity.Descriptor + ladderElement.Entity.ComparisonExpression + ladderElement.Entity.OperationExpression;
                return !string.IsNullOrEmpty(connectedText);
            }

            return false;
        }

        /// <summary>Handles the ShowElementPropertiesFromLadder command.</summary>
        public void ShowElementPropertiesFromLadderCommandExecute()
        {
            // No CanExecute guard; it delegates straight to the attached view.
            AttachedView.ShowElementProperties();
        }
        #endregion
        #region Copy text into
        /// <summary>Handles the CopyTextFromGrid command.</summary>
        /// <param name="txt2Copy">string to copy into Clipboard.</param>
        public void CopyTextFromGridCommandExecute(string txt2Copy)
        {
            // Empty or null text is ignored silently rather than throwing, unlike the
            // cross-reference commands.
            if (CopyTextFromGridCommandCanExecute(txt2Copy))
                ClipboardHelper.SetTextFromClipboard(txt2Copy);
        }

        /// <summary>
        /// Occurs when CopyTextFromGrid command checks whether it can execute.
        /// </summary>
        /// <returns>true if CopyTextFromGrid command can be executed; otherwise, false.</returns>
        public bool CopyTextFromGridCommandCanExecute(string txt2Copy)
        {
            // Enabled only for non-empty text.
            return !String.IsNullOrEmpty(txt2Copy);
        }
        #endregion Copy text into
        #region Go to UDFB definition
        /// <summary>Handles the GoToUdfbDefinitionFromLadder command.</summary>
        public void GoToUdfbDefinitionFromLadderCommandExecute()
        {
            // An invalid selection returns without effect instead of throwing.
            if (!GoToUdfbDefinitionFromLadderCommandCanExecute())
                return;

            AttachedView.ExpandConfiguration();

            IlLadderController controller = SelectedPouController as IlLadderController;

            if (controller != null && controller.SelectedRung != null && controller.SelectedRung.IsLadderSelected && controller.SelectedRung.SelectedElements.Count() == 1)

            {
                // Select the first ladderElement of the rung
                LadderElementViewModel ladderElement = controller.SelectedRung.SelectedElements.First();

                // Navigates using the selected element's descriptor, with the second argument
                // fixed to true.
                AttachedView.ShowAddress(ladderElement.Entity.Descriptor, true);
            }
        }

        /// <summary>
        /// Occurs when GoToUdfbDefinitionFromLadder command checks whether it can execute.
        /// </summary>
        /// <returns>true if GoToUdfbDefinitionFromLadder command can be executed; otherwise, false.</returns>
        public bool GoToUdfbDefinitionFromLadderCommandCanExecute()
        {
            // Uses the same single-element ladder selection test as the cross-reference commands.
            IlLadderController controller = SelectedPouController as IlLadderController;

            if (controller != null && controller.SelectedRung != null && controller.SelectedRung.IsLadderSelected && controller.SelectedRung.SelectedElements.Count() == 1)
            {
                // Select the first ladderElement of the rung
                LadderElementViewModel ladderElement = controller.SelectedRung.SelectedElements.First();
                // Enabled only when the selected element is a user-defined function block class.
                return (ladderElement.ElementType == ProgramElementTypes.ClassUdfb);
            }

            return false;
        }
        #endregion
        /// <summary>  
        /// Converts to Ladder all not already converted rungs of the given IL/Ladder program
        /// and builds the program attached
        ///
        ///    Remark: only rungs right convertible (CanConvert is true) are converted 
        /// </summary>
        private void ForceConversionPouInLadder(IlLadderController ilLadderPouController)
        {
            // Walks every rung of the IL/Ladder POU. Rungs already shown as ladder, and rungs
            // whose CanConvert is false, are left untouched.
            foreach (var rungController in ilLadderPouController.Rungs)
            {
                // conversion only if Rung "right convertible"
                if (!rungController.IsLadderSelected && rungController.CanConvert)
                {
                    // BuildLadderProgram is called with false then true as its flag arguments.
                    // Only when it returns true is the rung switched to the ladder language entry,
                    // and then validated against ladder limits. A rung whose build fails keeps its
                    // current language and is not validated.
                    if (_programValidationService.BuildLadderProgram(rungController, false, true))
                    {
                        // The ladder language is selected for the rung after
                        // conversion.
                        rungController.UpdateSelectedLanguageAfterConversion(RungController.Languages[RungController.LadderIndex], false);

                        //Conversion success
                        _programValidationService.ValidateLadderRung(rungController); // To be sure that all ladder's limitations are respected
                    }
                }
            }
        }

        #endregion Methods
    }
}

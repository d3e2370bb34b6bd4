/*
 * Keeps an editable list of template function block view models for one POU, apart from the entity
 * collection it was given until a save. The constructor loads the allowed block types from the
 * instruction validator manager, leaving out a fixed list of types and any type named like the
 * POU, and then fills the view models from the entities. Adding builds a new entity with a free
 * index per type and an unused letter-suffixed template address, and deleting removes only the
 * view model. SaveCurrentViewModel writes the view models back into the entity collection, while
 * CleanCurrentViewModel rebuilds them from it and so drops edits; both mark everything clean. The
 * manager listens to both collections, so UnsubscribeEvent is needed when it is dropped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock
{

    /// <summary> ViewModel for local FBs. </summary>
    public class TemplateFunctionBlockViewModelManager : DirtyViewModelBase, IReleaseEvent, IDirtyViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Working copy shown in the editor: adds and deletes change only this list until
        /// SaveCurrentViewModel copies it into the entity collection.
        /// </summary>
        public ObservableCollection<TemplateFunctionBlockViewModel> TemplateFunctionBlockViewModels { get; private set; }

        /// <summary> Gets a list of valid types for a local FB. </summary>
        public IEnumerable<IFunctionBlockInstructionsBaseFactory> TemplateFunctionBlockTypes
        {
            get { return _templateFunctionBlockTypes; }
        }

        /// <summary> Gets or sets the currently selected datatype for a local FB. </summary>
        public IFunctionBlockInstructionsBaseFactory SelectedTemplateFunctionBlockType
        {
            get { return _selectedTemplateFunctionBlockType; }
            set
            {
                if (_selectedTemplateFunctionBlockType == value)
                    return;
                _selectedTemplateFunctionBlockType = value;
                // Raised through OnCleanPropertyChanged, the same call used when the view models
                // are rebuilt from the entities, while edits to the view-model list go through
                // OnPropertyChanged.
                OnCleanPropertyChanged("SelectedTemplateFunctionBlockType");
            }
        }
        public string CanAddLocalFbTooltip
        {
            get
            {
                // An empty result is what lets the add command run. The global limit is checked
                // first, so with 20 blocks the global message is shown even if 10 of them share
                // the selected type; with 12 blocks of which 10 share the selected type, the
                // same-type message is returned.
                if (TemplateFunctionBlockViewModels.Count >= TemplateFunctionBlockViewModelManager.MaxLocalFbGlobal)
                    return LocalizationResources.TooManyLocalFbGlobal;
                if (TemplateFunctionBlockViewModels.Count(x => x.Type == SelectedTemplateFunctionBlockType.ProgramElementType) >= MaxLocalFbSameType)
                    return LocalizationResources.TooManyLocalFbSameType;
                return string.Empty;
            }
        }
        /// <summary>
        /// Types matched by ProgramElementType and left out of TemplateFunctionBlockTypes in
        /// Update.
        /// </summary>
        private readonly List<ProgramElementTypes> TemplateFunctionBlockTypeBlacklist = new List<ProgramElementTypes>
        {
            ProgramElementTypes.FBD_ADD_REAL, // Add real
            ProgramElementTypes.FBD_DIVIDE_REAL, // Divide real
            ProgramElementTypes.FBD_MULTIPLY_REAL, // Multiply real
            ProgramElementTypes.FBD_SUBTRACT_REAL, // Subtract real
            ProgramElementTypes.UO_FBD_HIGH, // rSaturate
            ProgramElementTypes.FBD_LOW, // rSaturate
            ProgramElementTypes.FBD_RSAT, // rSaturate
            ProgramElementTypes.FBD_MOD, // MOD
            ProgramElementTypes.FBD_ADD, // Add
            ProgramElementTypes.FBD_DIVIDE, // Divide
            ProgramElementTypes.FBD_MULTIPLY, // multiply
            ProgramElementTypes.FBD_SUBTRACT, // subtract
            ProgramElementTypes.FBD_SAT, // Saturate
            ProgramElementTypes.FBD_MOVE, // move
            ProgramElementTypes.UO_NORM_X, // Normalize
            ProgramElementTypes.UO_SCALE_X // Scale
        };
        /// <summary>
        /// Limits read by CanAddLocalFbTooltip: at most 10 blocks of one type and 20 in total.
        /// </summary>
        private const int MaxLocalFbSameType = 10;
        private const int MaxLocalFbGlobal = 20;
        /// <summary> Pou name. </summary>
        private string _pouName;

        private readonly ObservableCollection<Entities.Program.Pou.UserFunctionBlock.TemplateFunctionBlock> _templateFunctionBlocks;

        /// <summary> List of global valid datatypes. </summary>
        private IList<IFunctionBlockInstructionsBaseFactory> _templateFunctionBlockTypes;

        private IFunctionBlockInstructionsBaseFactory _selectedTemplateFunctionBlockType;

        /// <summary> Index of the currently selected local FB. </summary>
        private int _selectedIndex;

        /// <summary> Action for adding a new local FB. </summary>
        private ICommand _addNewLocalFunctionBlockCommand;

        /// <summary> Action for deleting a  local FB. </summary>
        private ICommand _deleteLocalFunctionBlockCommand;

        public TemplateFunctionBlockViewModelManager(string pouName, ObservableCollection<Entities.Program.Pou.UserFunctionBlock.TemplateFunctionBlock> templateFunctionBlocks)
        {
            _pouName = pouName;
            _templateFunctionBlocks = templateFunctionBlocks;
            _selectedIndex = 0;

            // The selected type is still null here, so Update selects the first allowed type; it
            // is then set to the first type again below.
            Update();
            // The view-model list must exist before CleanCurrentViewModel fills it, and both
            // handlers are attached only after that fill, so the first load raises none of this
            // manager's collection notifications.
            TemplateFunctionBlockViewModels = new ObservableCollection<TemplateFunctionBlockViewModel>();

            // Reset to the list of local FBs
            CleanCurrentViewModel();
            TemplateFunctionBlockViewModels.CollectionChanged += FunctionBlocks_CollectionChanged;
            _templateFunctionBlocks.CollectionChanged += TemplateFunctionBlocksOnCollectionChanged;
            _selectedTemplateFunctionBlockType = _templateFunctionBlockTypes.FirstOrDefault();

        }
        /// <summary>
        /// Rebuilds the allowed type list and keeps the selection by matching the remembered
        /// localized type name. With no selection, the first allowed type is taken; otherwise First
        /// needs a type with that name to still be in the new list and throws if none is found.
        /// </summary>
        public void Update()
        { 
            var temp = "";
            if (_selectedTemplateFunctionBlockType != null)
                temp = _selectedTemplateFunctionBlockType.LocalizedTypeName;
            // Load list of valid datatypes for template FBs
            _templateFunctionBlockTypes =
                    ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().AllRegisteredFunctionBlockInstructions
                    .Where(fact => !TemplateFunctionBlockTypeBlacklist.Contains(fact.ProgramElementType) && fact.Name != _pouName)
                    .ToList();
            _selectedTemplateFunctionBlockType = temp == "" ? _templateFunctionBlockTypes.FirstOrDefault() : _templateFunctionBlockTypes.First(a => a.LocalizedTypeName == temp);
        }
        /// <summary>
        /// Renaming the POU changes the name Update excludes from the type list and rewrites
        /// addresses built from it. Update and CleanCurrentViewModel then rebuild the type list and
        /// the view models from the entities, which drops unsaved edits.
        /// </summary>
        public void UpdateUdfbPouName(string oldName, string newName)
        {
            _pouName = newName;

            // Update the templateAddress of all the inputs and outputs
            var oldS = "%" + oldName;
            var newS = "%" + newName;
            foreach (var templateFunctionBlock in _templateFunctionBlocks)
            {
                // Replace changes every occurrence, not just the prefix: with old name "P1" and
                // new name "P2", "%P1XA" becomes "%P2XA".
                templateFunctionBlock.Address = templateFunctionBlock.Address.Replace(oldS, newS);
            }
            Update();
            CleanCurrentViewModel();
        }


        /// <summary>
        /// Gets or sets the index of the currently selected local FB.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }

            set
            {
                if (_selectedIndex == value)
                    return;

                // No property change is raised for the new index.
                _selectedIndex = value;
            }
        }

        /// <summary>
        /// Gets the command for adding a new local fb.
        /// </summary>
        public ICommand AddNewLocalFunctionBlockCommand
        {
            // Created on first read and cached, so every binding shares one command.
            get { return _addNewLocalFunctionBlockCommand ?? (_addNewLocalFunctionBlockCommand = new RelayCommand(AddNewLocalFunctionBlockExecute, AddNewLocalFunctionBlockCanExecute)); }
        }

        /// <summary>
        /// Gets the command for deleting a local fb.
        /// </summary>
        public ICommand DeleteLocalFunctionBlockCommand
        {
            get { return _deleteLocalFunctionBlockCommand ?? (_deleteLocalFunctionBlockCommand = new RelayCommand<TemplateFunctionBlockViewModel>(DeleteLocalFunctionBlockExecute)); }
        }

        private bool AddNewLocalFunctionBlockCanExecute()
        {
            // Raising the tooltip change here refreshes the tooltip each time the command's
            // enabled state is queried.
            OnCleanPropertyChanged("CanAddLocalFbTooltip");
            return string.IsNullOrEmpty(CanAddLocalFbTooltip);
        }

        private void AddNewLocalFunctionBlockExecute()
        {
            // The new entity is wrapped in a view model only; it reaches the entity collection
            // only on SaveCurrentViewModel.
            var templateFunctionBlocks = BuildLocalFunctionBlock();

            TemplateFunctionBlockViewModels.Add(new TemplateFunctionBlockViewModel(templateFunctionBlocks));
        }

        private Entities.Program.Pou.UserFunctionBlock.TemplateFunctionBlock BuildLocalFunctionBlock()
        {
            // Index and template address are computed against the current view models, so unsaved
            // additions count as taken.
            var type = SelectedTemplateFunctionBlockType.ProgramElementType;
            var index = GetFirstAvailableIndexOfType(type);
            var templateAddress = BuildTemplateAddress(SelectedTemplateFunctionBlockType);

            var templateFunctionBlock = Entities.Program.Pou.UserFunctionBlock.TemplateFunctionBlock.BuildTemplateFunctionBlock(SelectedTemplateFunctionBlockType.Inputs, SelectedTemplateFunctionBlockType.Outputs, SelectedTemplateFunctionBlockType.ExtensionsWord, SelectedTemplateFunctionBlockType.ExtensionsDoubleWord);
            templateFunctionBlock.RootAddress = SelectedTemplateFunctionBlockType.BaseAddress;
            templateFunctionBlock.TemplateAddress = templateAddress;
            templateFunctionBlock.Type = type;
            // Drops the first character of the template address and puts "%" and the POU name in
            // front: POU "P1" and template address "%XA" give "%P1XA".
            templateFunctionBlock.Address = string.Format("%{0}{1}", _pouName, templateAddress.Remove(0, 1));
            templateFunctionBlock.Index = index;
            // Add associated entities
            templateFunctionBlock.IndexedUserFunctionObject = new UserFunctionWordObject
            {
                Type = UserFunctionObjectType.Normal,
                DisplayedAddress = string.Empty
            };
            return templateFunctionBlock;

        }

        private void DeleteLocalFunctionBlockExecute(TemplateFunctionBlockViewModel fb)
        {
            // Only the view model is removed; the entity stays in the entity collection until a
            // save replaces its contents.
            TemplateFunctionBlockViewModels.Remove(fb);
            SelectedIndex = 0;
        }

        /// <summary>
        /// Returns the index of the first available index of a given type.
        /// </summary>
        /// <returns>First available index of a given type.</returns>
        private int GetFirstAvailableIndexOfType(ProgramElementTypes type)
        {
            var alreadyUsedIndexes = TemplateFunctionBlockViewModels
                .Where(x => x.Type == type)
                .OrderBy(x => x.Index)
                .ToList();

            var nextIndexToTest = 0;
            foreach (var usedIndex in alreadyUsedIndexes)
            {
                if (usedIndex.Index != nextIndexToTest)
                {
                    return nextIndexToTest;
                }
                nextIndexToTest++;
            }
            return alreadyUsedIndexes.Count;
        }

        /// <summary>
        /// Appends a letter to the base address, starting at 'A' and moving up one character code
        /// until no view model, of any type, has that template address. If base+"A" and base+"B"
        /// are taken, base+"C" is returned.
        /// </summary>
        private string BuildTemplateAddress(IFunctionBlockInstructionsBaseFactory selectedBlockInstruction)
        {
            var type = 65; // 'A' in ASCII
            var letter = Convert.ToChar((Byte)type);
            var resultingAddress = selectedBlockInstruction.BaseAddress + letter;

            if (TemplateFunctionBlockViewModels.Any(fb => fb.TemplateAddress == resultingAddress))
            {
                bool isUnique = false;

                while (!isUnique)
                {
                    type++;
                    letter = Convert.ToChar((Byte)type);
                    resultingAddress = selectedBlockInstruction.BaseAddress + letter;
                    if (TemplateFunctionBlockViewModels.All(fb => fb.TemplateAddress != resultingAddress))
                        break;
                }
            }

            return resultingAddress;
        }

        // Just a wrapper to send an event when collection changed
        private void FunctionBlocks_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or clear of the view models reports the list property as changed
            // through OnPropertyChanged.
            OnPropertyChanged("TemplateFunctionBlockViewModels");
        }

        /// <summary>
        /// A change to the entity collection from elsewhere rebuilds the view models from it,
        /// dropping unsaved edits.
        /// </summary>
        private void TemplateFunctionBlocksOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Not dirty on Add TFB control !
            CleanCurrentViewModel();
            OnCleanPropertyChanged("TemplateFunctionBlockViewModels");
        }

        /// <summary>
        /// Deletes all local FBs from the FB list.
        /// </summary>
        private void ClearTemplateFunctionBlocks()
        {
            while (_templateFunctionBlocks.Any())
            {
                // Removes one item at a time from the end, and each removal raises
                // CollectionChanged; SaveCurrentViewModel detaches its handler around this call.
                _templateFunctionBlocks.RemoveAt(_templateFunctionBlocks.Count - 1);
            }
        }

        /// <summary>
        /// Without this, the entity collection keeps this manager reachable through its handler and
        /// keeps calling it.
        /// </summary>
        public void UnsubscribeEvent()
        {
            TemplateFunctionBlockViewModels.CollectionChanged -= FunctionBlocks_CollectionChanged;
            _templateFunctionBlocks.CollectionChanged -= TemplateFunctionBlocksOnCollectionChanged;
        }

        /// <summary>
        /// Each view model first writes its edits into its entity; the entity collection is then
        /// emptied and refilled with those entities in view-model order.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            foreach (var tfb in TemplateFunctionBlockViewModels)
            {
                tfb.SaveCurrentViewModel();
            }
            // Detached so the clear and refill do not run CleanCurrentViewModel and rebuild the
            // view models halfway through the save.
            _templateFunctionBlocks.CollectionChanged -= TemplateFunctionBlocksOnCollectionChanged;
            ClearTemplateFunctionBlocks();
            _templateFunctionBlocks.AddRange(TemplateFunctionBlockViewModels.Select(x => x.TemplateFunctionBlock));
            _templateFunctionBlocks.CollectionChanged += TemplateFunctionBlocksOnCollectionChanged;
            SetDeepClean();
        }

        /// <summary>
        /// Discards edits by rebuilding every view model around the entity objects now in the
        /// collection.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            TemplateFunctionBlockViewModels.Clear();
            foreach (var tfb in _templateFunctionBlocks)
            {
                TemplateFunctionBlockViewModels.Add(new TemplateFunctionBlockViewModel(tfb));
            }
            SetDeepClean();
        }

        public bool DeepDirty
        {
            // Reports only this manager's own Dirty flag, not those of the child view models.
            get { return Dirty; }
        }

        public bool IsValid
        {
            get { return string.IsNullOrEmpty(Error); }
        }

        private void SetDeepClean()
        {
            foreach (var tfb in TemplateFunctionBlockViewModels)
            {
                tfb.SetClean();
            }
            SetClean();
        }

        #region DataErrorInfo

        public string Error
        {
            get
            {
                // Joins the errors of all invalid view models with commas; empty when every one is
                // valid, which is what IsValid checks.
                var wrongFbs = TemplateFunctionBlockViewModels.Where(fb => !fb.IsValid);
                if (wrongFbs.Any())
                    return string.Join(",", wrongFbs.Select(fb => fb.Error));
                return string.Empty;
            }
        }

        public string this[string columnName]
        {
            // Per-property errors are always empty; validation is reported only through Error.
            get { return string.Empty; }
        }


        #endregion
    }
}

/*
 * Builds the paste options shown for a copied program: three yes/no options for symbols, constants
 * and function blocks, plus three lists that sort the copied user function and user function block
 * definitions by how they can be pasted. Everything is computed once in the constructor from the
 * ProgramCopyPaste and the current project. When the copy comes from the same project, all three
 * flags are built with false and the definition lists stay empty. Otherwise definitions are
 * processed in their combined insertion order, and each proposed name is checked against the
 * project, the other pasted definitions and every earlier proposal, so the processing order
 * decides which definition gets which numbered name. AtLeastOneOptionAvailable then reports
 * whether anything is left to ask.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program
{
    public class ProgramOptionViewModel : ViewModelBase
    {
        #region Private Fields

        readonly ISoMachineBasicContext _soMachineBasicContext;
        /// <summary>
        /// Source of everything analysed: its ProjectId picks the same-project or cross-project
        /// path, and its runtime type (user function or user function block copy-paste) enables the
        /// cut-and-paste case.
        /// </summary>
        readonly ProgramCopyPaste _programCopyPaste;

        readonly BooleanOptionViewModel _symbolsOptionViewModel;
        readonly BooleanOptionViewModel _constantsOptionViewModel;
        readonly BooleanOptionViewModel _functionBlocksOptionViewModel;

        /// <summary>
        /// These three lists fill up across both UDF and UDFB processing, and the naming loops read
        /// them back, so a name proposed for one kind is also avoided for the other.
        /// </summary>
        readonly ObservableCollection<ConflictWithAnExistingGenericFunctionPouOptionViewModel> _existingPousOptionViewModel;
        readonly ObservableCollection<NewGenericFunctionPouOptionViewModel> _newPousOptionViewModel;
        readonly ObservableCollection<CannotCreateGenericFunctionPouOptionViewModel> _cannotCreatePousOptionViewModel;

        /// <summary>
        /// Read only by the cut-and-paste checks: when true, a pasted POU whose name matches one in
        /// the copy-paste's own POU list is still treated as a possible clash with the project.
        /// </summary>
        bool _isUdfUdfbPastedToAnotherNode;

        #endregion

        #region Public Properties

        public BooleanOptionViewModel SymbolsOptionViewModel { get { return _symbolsOptionViewModel; } }
        public BooleanOptionViewModel ConstantsOptionViewModel { get { return _constantsOptionViewModel; } }
        public BooleanOptionViewModel FunctionBlocksOptionViewModel { get { return _functionBlocksOptionViewModel; } }

        public ObservableCollection<ConflictWithAnExistingGenericFunctionPouOptionViewModel> ExistingPousOptionViewModel { get { return _existingPousOptionViewModel; } }
        public ObservableCollection<NewGenericFunctionPouOptionViewModel> NewPousOptionViewModel { get { return _newPousOptionViewModel; } }
        public ObservableCollection<CannotCreateGenericFunctionPouOptionViewModel> CannotCreatePousOptionViewModel { get { return _cannotCreatePousOptionViewModel; } }

        /// <summary>
        /// True when any of the three flags reports IsEnabled or any of the three POU lists has an
        /// entry; on the same-project path the lists are always empty, so only the flags can make
        /// it true.
        /// </summary>
        public bool AtLeastOneOptionAvailable
        {
            get { return _symbolsOptionViewModel.IsEnabled || _functionBlocksOptionViewModel.IsEnabled || _constantsOptionViewModel.IsEnabled || _existingPousOptionViewModel.Any() || _newPousOptionViewModel.Any() || _cannotCreatePousOptionViewModel.Any(); }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Delegates with the flag set to false, which keeps the cut-and-paste exemption available
        /// for user function and user function block copies.
        /// </summary>
        public ProgramOptionViewModel(ISoMachineBasicContext soMachineBasicContext, ProgramCopyPaste programCopyPaste) :
            this(soMachineBasicContext, programCopyPaste, false)
        {
        }

        public ProgramOptionViewModel(ISoMachineBasicContext soMachineBasicContext, ProgramCopyPaste programCopyPaste, bool isUdfUdfbPastedToAnotherNode)
        {
            _soMachineBasicContext = soMachineBasicContext;
            _programCopyPaste = programCopyPaste;

            _isUdfUdfbPastedToAnotherNode = isUdfUdfbPastedToAnotherNode;

            _existingPousOptionViewModel = new ObservableCollection<ConflictWithAnExistingGenericFunctionPouOptionViewModel>();
            _newPousOptionViewModel = new ObservableCollection<NewGenericFunctionPouOptionViewModel>();
            _cannotCreatePousOptionViewModel = new ObservableCollection<CannotCreateGenericFunctionPouOptionViewModel>();

            // Same project: the flags are built with false and no POU analysis runs, so the three
            // lists stay empty.
            if (_programCopyPaste.ProjectId == _soMachineBasicContext.CurrentProject.ProjectId)
            {
                _symbolsOptionViewModel = new BooleanOptionViewModel(false);
                _constantsOptionViewModel = new BooleanOptionViewModel(false);
                _functionBlocksOptionViewModel = new BooleanOptionViewModel(false);
            }
            else
            {
                _symbolsOptionViewModel = new BooleanOptionViewModel(ShowSymbols());
                _constantsOptionViewModel = new BooleanOptionViewModel(ShowConstants());
                _functionBlocksOptionViewModel = new BooleanOptionViewModel(ShowFunctionBlocks());

                // Must run after the fields above are set, because the naming loops read the
                // copy-paste, the context and all three collections.
                GetConflictsWithExistingGenericFunctionPous();
            }
        }

        /// <summary>
        /// Builds options straight from caller flags; the context and copy-paste fields stay unset
        /// and none of the private analysis methods run.
        /// </summary>
        public ProgramOptionViewModel(bool showSymbol, bool showConstant, bool showFunctionBlock)
        {
            _symbolsOptionViewModel = new BooleanOptionViewModel(showSymbol);
            _constantsOptionViewModel = new BooleanOptionViewModel(showConstant);
            _functionBlocksOptionViewModel = new BooleanOptionViewModel(showFunctionBlock);

            _existingPousOptionViewModel = new ObservableCollection<ConflictWithAnExistingGenericFunctionPouOptionViewModel>();
            _newPousOptionViewModel = new ObservableCollection<NewGenericFunctionPouOptionViewModel>();
            _cannotCreatePousOptionViewModel = new ObservableCollection<CannotCreateGenericFunctionPouOptionViewModel>();
        }
        #endregion

        #region PasteOptions

        private bool ShowSymbols()
        {
            return _programCopyPaste.CustomSymbols.Count > 0;
        }

        /// <summary>
        /// Reports a conflict only when a copied constant's address already holds a constant in the
        /// project with a different value; copied constants at unused addresses are ignored.
        /// Example: a copied word with value 5 at an address whose existing word holds 7 returns
        /// true at once.
        /// </summary>
        private bool ShowConstants()
        {
            bool isConflict = false;

            // Words, double words and memory floats are merged into one list so a single loop
            // checks them; each is then compared using the value type that matches its class.
            List<ConstantObject> constants = new List<ConstantObject>(_programCopyPaste.ConstantWords) ;

            constants.AddRange(_programCopyPaste.ConstantDoubleWords);
            constants.AddRange(_programCopyPaste.ConstantMemoryFloats);

            foreach (ConstantObject constant in constants)
            {
                // A lookup result that is not a ConstantObject becomes null through the as cast
                // and is skipped.
                ConstantObject existingConstant = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(constant.Address, false, true) as ConstantObject;
                if (existingConstant != null)
                {
                    if (constant is ConstantWord)
                    {
                        if (existingConstant.GetPropertyValue<Int16>("Value") != constant.GetPropertyValue<Int16>("Value"))
                        {
                            isConflict = true;
                            // One mismatch is enough to show the option, so the loop stops at the
                            // first.
                            break;
                        }
                    }
                    else if (constant is ConstantDoubleWord)
                    {
                        if (existingConstant.GetPropertyValue<Int32>("Value") != constant.GetPropertyValue<Int32>("Value"))
                        {
                            isConflict = true;
                            break;
                        }
                    }
                    else if (constant is ConstantFloat)
                    {
                        if (existingConstant.GetPropertyValue<float>("Value") != constant.GetPropertyValue<float>("Value"))
                        {
                            isConflict = true;
                            break;
                        }
                    }
                }
            }

            return isConflict;
        }

        /// <summary>
        /// True when any built-in or generic function block collection in the copy is non-empty.
        /// </summary>
        private bool ShowFunctionBlocks()
        {
            return _programCopyPaste.GenericFunctionBlocks.Any() ||
                _programCopyPaste.Timers.Any() ||
                _programCopyPaste.MessageBlocks.Any() ||
                _programCopyPaste.Counters.Any() ||
                _programCopyPaste.Drums.Any() ||
                _programCopyPaste.ShiftBitRegisters.Any() ||
                _programCopyPaste.StepCounters.Any() ||
                _programCopyPaste.FastCounters.Any() ||
                _programCopyPaste.Pids.Any() ||
                _programCopyPaste.Registers.Any();
        }

        /// <summary>
        /// Merges the insertion orders of both definition lists and sorts them ascending, so UDFBs
        /// and UDFs are handled in one interleaved sequence. Example: UDFB orders 1 and 3 with UDF
        /// order 2 run UDFB 1, then UDF 2, then UDFB 3.
        /// </summary>
        private void GetConflictsWithExistingGenericFunctionPous()
        {
            IEnumerable<int> userFunctionBlockInsertionOrders = _programCopyPaste.UserFunctionBlockDefinitionPous.Select(nestedUdfb => nestedUdfb.InsertionOrder);
            IEnumerable<int> userFunctionInsertionOrders = _programCopyPaste.UserFunctionDefinitionPous.Select(nestedUdf => nestedUdf.InsertionOrder);

            IEnumerable<int> insertionOrders = userFunctionBlockInsertionOrders.Concat(userFunctionInsertionOrders).OrderBy(x => x);
            foreach (int insertionOrder in insertionOrders)
            {
                // SingleOrDefault throws if two entries of one list share an insertion order; an
                // order found in both lists raises the explicit exception below.
                NestedUdfb nestedUdfb = _programCopyPaste.UserFunctionBlockDefinitionPous.SingleOrDefault(nestedUdfb2 => nestedUdfb2.InsertionOrder == insertionOrder);
                NestedUdf nestedUdf = _programCopyPaste.UserFunctionDefinitionPous.SingleOrDefault(nestedUdf2 => nestedUdf2.InsertionOrder == insertionOrder);
                if (nestedUdfb != null && nestedUdf != null)
                {
                    throw new System.InvalidOperationException("Should not happen, insertion orders must be unique");
                }
                if (nestedUdfb != null)
                {
                    GetConflictsWithExistingUdfbPou(nestedUdfb);
                }
                else if (nestedUdf != null)
                {
                    GetConflictsWithExistingUdfPou(nestedUdf);
                }
            }
        }

        /// <summary>
        /// Classifies one pasted UDFB. A name clash with the project gives a conflict proposal with
        /// a numbered name, or a cannot-create entry when a controller built on a clone is not
        /// valid. No clash gives a new-POU proposal.
        /// </summary>
        private void GetConflictsWithExistingUdfbPou(NestedUdfb nestedUdfb)
        {
            UserFunctionBlockPou userFunctionBlockPou = nestedUdfb.UserFunctionBlockPou;
            UserFunctionBlockPouCopyPaste userFunctionBlockPouCopyPaste = _programCopyPaste as UserFunctionBlockPouCopyPaste;

            // Cut and paste within the same node: the copy is a UDFB copy-paste whose own POU list
            // holds this name, so the project POU of that name does not count as a clash.
            bool cutAndPastePou = userFunctionBlockPouCopyPaste != null && !_isUdfUdfbPastedToAnotherNode && userFunctionBlockPouCopyPaste.UserFunctionBlockPous.Any(u => u.Name == userFunctionBlockPou.Name);

            if (!cutAndPastePou && _soMachineBasicContext.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Any(u => u.Name == userFunctionBlockPou.Name))
            {
                // The controller works on a clone so the pasted POU itself is untouched;
                // UnsubscribeEvent below releases it whether it is valid or not.
                UserFunctionBlockPouController controller = new UserFunctionBlockPouController(userFunctionBlockPou.Clone() as UserFunctionBlockPou, true);
                if (controller.IsValid)
                {
                    ObservableCollection<UserFunctionBlockPou> currentUserFunctionBlockPous = _soMachineBasicContext.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous;

                    // Numbering starts after the project count. Example: with 3 UDFBs in the
                    // project the first candidate uses 4, then 5, and so on while the name is
                    // taken.
                    int count = currentUserFunctionBlockPous.Count + 1;

                    string userFunctionBlockName = string.Format(CultureInfo.CurrentCulture, NonLocalized.DefaultUserFunctionBlockName, count);

                    // A candidate is rejected if a project POU has it after trimming, another
                    // pasted definition uses it, or an earlier proposal in either list already
                    // claims it.
                    while (currentUserFunctionBlockPous.Any(p => p.Name.Trim().Equals(userFunctionBlockName)) ||
                        _programCopyPaste.UserFunctionBlockDefinitionPous.Any(nestedUdfbPou => nestedUdfbPou != nestedUdfb && nestedUdfbPou.UserFunctionBlockPou.Name.Equals(userFunctionBlockName)) ||
                        _existingPousOptionViewModel.Any(existingVm => existingVm.NewPouName.Equals(userFunctionBlockName)) ||
                        _newPousOptionViewModel.Any(newVm => newVm.PouName.Equals(userFunctionBlockName)))
                    {
                        count++;
                        userFunctionBlockName = string.Format(CultureInfo.CurrentCulture, NonLocalized.DefaultUserFunctionBlockName, count);
                    }

                    // Argument order is original name, then proposed name, then insertion order.
                    _existingPousOptionViewModel.Add(new ConflictWithAnExistingUdfbOptionViewModel(userFunctionBlockPou.Name, userFunctionBlockName, nestedUdfb.InsertionOrder));
                }
                else
                {
                    _cannotCreatePousOptionViewModel.Add(new CannotCreateUdfbOptionViewModel(userFunctionBlockPou.Name));
                }
                controller.UnsubscribeEvent();

            }
            else
            {
                // For a POU with no clash in the project, its own name is kept unless another
                // pasted definition or an earlier proposal already uses it. Only then does it fall
                // back to a numbered default name, starting after the project count. Numbered
                // names are also checked against the project list.
                int count = _soMachineBasicContext.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Count + 1;
                string userFunctionBlockName = userFunctionBlockPou.Name;
                // The first test lets the original name pass the project check, so a cut-and-paste
                // POU can keep a name the project still holds.
                while ((!userFunctionBlockName.Equals(userFunctionBlockPou.Name) && _soMachineBasicContext.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Any(p => p.Name.Trim().Equals(userFunctionBlockName))) ||
                    _programCopyPaste.UserFunctionBlockDefinitionPous.Any(nestedUdfbPou => nestedUdfbPou != nestedUdfb && nestedUdfbPou.UserFunctionBlockPou.Name.Equals(userFunctionBlockName)) ||
                    _existingPousOptionViewModel.Any(existingVm => existingVm.NewPouName.Equals(userFunctionBlockName)) ||
                    _newPousOptionViewModel.Any(newVm => newVm.PouName.Equals(userFunctionBlockName)))
                {
                    count++;
                    userFunctionBlockName = string.Format(CultureInfo.CurrentCulture, NonLocalized.DefaultUserFunctionBlockName, count);
                }

                // Argument order here is proposed name first, then original name, the reverse of
                // the conflict proposal.
                _newPousOptionViewModel.Add(new NewUdfbOptionViewModel(userFunctionBlockName, userFunctionBlockPou.Name, nestedUdfb.InsertionOrder));
            }
        }

        /// <summary>
        /// Same classification as the UDFB version, applied to a pasted user function against the
        /// project's user function list and the default user function name pattern.
        /// </summary>
        private void GetConflictsWithExistingUdfPou(NestedUdf nestedUdf)
        {
            UserFunctionPou userFunctionPou = nestedUdf.UserFunctionPou;
            UserFunctionPouCopyPaste userFunctionPouCopyPaste = _programCopyPaste as UserFunctionPouCopyPaste;

            // Cut-and-paste exemption for user functions, under the same conditions as for
            // function blocks.
            bool cutAndPastePou = userFunctionPouCopyPaste != null && !_isUdfUdfbPastedToAnotherNode && userFunctionPouCopyPaste.UserFunctionPous.Any(u => u.Name == userFunctionPou.Name);

            if (!cutAndPastePou && _soMachineBasicContext.CurrentProject.SoftwareConfiguration.UserFunctionPous.Any(u => u.Name == userFunctionPou.Name))
            {
                UserFunctionPouController controller = new UserFunctionPouController(userFunctionPou.Clone() as UserFunctionPou, true);
                if(controller.IsValid)
                {
                    ObservableCollection<UserFunctionPou> currentUserFunctionPous = _soMachineBasicContext.CurrentProject.SoftwareConfiguration.UserFunctionPous;

                    // Example: with 2 user functions in the project the first candidate is
                    // numbered 3.
                    int count = currentUserFunctionPous.Count + 1;

                    string userFunctionPouName = string.Format(CultureInfo.CurrentCulture, NonLocalized.DefaultUserFunctionName, count);

                    while (currentUserFunctionPous.Any(p => p.Name.Trim().Equals(userFunctionPouName)) ||
                        _programCopyPaste.UserFunctionDefinitionPous.Any(nestedUdfPou => nestedUdfPou != nestedUdf && nestedUdfPou.UserFunctionPou.Name.Equals(userFunctionPouName)) ||
                        _existingPousOptionViewModel.Any(existingVm => existingVm.NewPouName.Equals(userFunctionPouName)) ||
                        _newPousOptionViewModel.Any(newVm => newVm.PouName.Equals(userFunctionPouName)))
                    {
                        count++;
                        userFunctionPouName = string.Format(CultureInfo.CurrentCulture, NonLocalized.DefaultUserFunctionName, count);
                    }

                    _existingPousOptionViewModel.Add(new ConflictWithAnExistingUdfOptionViewModel(userFunctionPou.Name, userFunctionPouName, nestedUdf.InsertionOrder));
                }
                else
                {
                    _cannotCreatePousOptionViewModel.Add(new CannotCreateUdfOptionViewModel(userFunctionPou.Name));
                }

                // Released after either outcome, as in the UDFB path.
                controller.UnsubscribeEvent();
            }
            else
            {
                // Keeps the original name unless another pasted definition or an earlier proposal
                // takes it; numbered fallbacks start after the project count and are also checked
                // against the project.
                int count = _soMachineBasicContext.CurrentProject.SoftwareConfiguration.UserFunctionPous.Count + 1;
                string userFunctionPouName = userFunctionPou.Name;
                while ((!userFunctionPouName.Equals(userFunctionPou.Name) && _soMachineBasicContext.CurrentProject.SoftwareConfiguration.UserFunctionPous.Any(p => p.Name.Trim().Equals(userFunctionPouName))) ||
                    _programCopyPaste.UserFunctionDefinitionPous.Any(nestedUdfPou => nestedUdfPou != nestedUdf && nestedUdfPou.UserFunctionPou.Name.Equals(userFunctionPouName)) ||
                    _existingPousOptionViewModel.Any(existingVm => existingVm.NewPouName.Equals(userFunctionPouName)) ||
                    _newPousOptionViewModel.Any(newVm => newVm.PouName.Equals(userFunctionPouName)))
                {
                    count++;
                    userFunctionPouName = string.Format(CultureInfo.CurrentCulture, NonLocalized.DefaultUserFunctionName, count);
                }

                // Proposed name first, original second, matching NewUdfbOptionViewModel.
                _newPousOptionViewModel.Add(new NewUdfOptionViewModel(userFunctionPouName, userFunctionPou.Name, nestedUdf.InsertionOrder));
            }
        }
        #endregion
    }
}

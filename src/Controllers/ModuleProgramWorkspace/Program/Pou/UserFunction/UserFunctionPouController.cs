/*
 * Keeps an editable list of view models for a user function's inputs, locals and output in step
 * with the POU entity, and writes edits back to the entity on apply. The add, delete and move
 * commands change only the view-model list, and each ends with ComputeUserFunctionViewModels,
 * which renumbers the per-type indexes and addresses. Apply copies the list into the POU, raises
 * name changes in an order that avoids clashes, rewrites the addresses of removed objects in the
 * program, then rebuilds the view models from the POU; Cancel only rebuilds them. The _isInProcess
 * flag blocks the apply and cancel commands while either one runs, and UnsubscribeEvent must be
 * called to release the handlers attached at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.CrossReferences;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.IntelliSense;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IndexedFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction
{
    /// <summary>
    /// Controller for a user function POU. Subclasses built for function-block POUs enter through
    /// the protected constructor and reuse the object editing defined here.
    /// </summary>
    public class UserFunctionPouController : IlLadderController
    {
        private readonly UserFunctionCodeGenerator _userFunctionCodeGenerator;
        /// <summary>
        /// Working copy edited by the UI. It diverges from Pou.UserFunctionObjects until Apply
        /// writes it back or Cancel rebuilds it from the POU.
        /// </summary>
        protected readonly ObservableCollection<UserFunctionObjectViewModel> _userFunctionObjects;
        protected readonly UserFunctionPropertiesViewModel _userFunctionPropertiesViewModel;
        /// <summary>
        /// Set while Apply and Cancel run, so that both CanExecute checks return false in the
        /// meantime.
        /// </summary>
        protected bool _isInProcess;
        /// <summary>
        /// MoveUserFunctionObject adds these values to a list position: Up moves an object one slot
        /// earlier and Down one slot later.
        /// </summary>
        internal enum MoveDirection
        {
            Up = -1,
            Down = 1
        }
        /// <summary>
        /// Upper bound on local variables. Together with MaxParameters it caps the total count in
        /// AddNewUserFunctionObjectCanExecute, which is 32 + 5 = 37 by default. The property is
        /// virtual so subclasses can change the limits.
        /// </summary>
        public virtual int MaxVariables
        {
            get
            {
                return 32;
            }
        }
        public virtual int MaxParameters
        {
            get
            {
                return 5;
            }
        }
        public Entities.Program.Pou.UserFunction.UserFunctionPou Pou
        {
            get
            {
                return (Entities.Program.Pou.UserFunction.UserFunctionPou)_pou;
            }
        }
        public UserFunctionViewModel PouViewModel
        {
            get
            {
                return (UserFunctionViewModel)_pouViewModel;
            }
        }
        public UserFunctionPropertiesViewModel UserFunctionPropertiesViewModel
        {
            get
            {
                return _userFunctionPropertiesViewModel;
            }
        }
        /// <summary>
        /// Renaming also needs the editor to be offline, while the comment editing below does not.
        /// </summary>
        public bool CanRenameUserFunctionObjects
        {
            get
            {
                return JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsUdfObjectsRenaming(CurrentProject.ManagementLevel) && !ApplicationContext.IsConnected;
            }
        }

        public bool CanEditUserFunctionObjectsComment
        {
            get
            {
                return JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsUdfObjectsRenaming(CurrentProject.ManagementLevel);
            }
        }
        //gets all parameters and variables of the Udf
        public IEnumerable<UserFunctionObjectViewModel> ParametersAndVariables
        {
            get
            {
                // These queries are deferred, so each enumeration reads the current list.
                return _userFunctionObjects.Where(udf => udf.Type == UserFunctionObjectType.Input || udf.Type == UserFunctionObjectType.Local);
            }
        }
        //gets all parameters of the Udf
        public IEnumerable<UserFunctionObjectViewModel> Parameters
        {
            get
            {
                return _userFunctionObjects.Where(udf => udf.Type == UserFunctionObjectType.Input);
            }
        }
        //gets all variables of the Udf
        public IEnumerable<UserFunctionObjectViewModel> Variables
        {
            get
            {
                return _userFunctionObjects.Where(udf => udf.Type == UserFunctionObjectType.Local);
            }
        }
        //gets all Return values of the Udf
        public IEnumerable<UserFunctionObjectViewModel> ReturnValues
        {
            get
            {
                return _userFunctionObjects.Where(udf => udf.Type == UserFunctionObjectType.Output);
            }
        }


        /// <summary>
        /// Gets the Udf definition.
        /// The form is the following: (Param1Type) %Param1, (Param2Type) %Param2 := PouName((Param1Type) %Param1, (Param2Type) %Param2)
        /// </summary>
        public override string Definition
        {
            get
            {

                // Each parameter renders as "(CompiledType) DisplayedAddress" and the parts are
                // joined with ", ". With no parameters the parentheses stay empty.
                IEnumerable<string> parameters = Pou.Parameters.Select(p => (string.Format("({0}) {1}", p.CompiledType, p.DisplayedAddress)));
                var concatenatedParameters = string.Join(", ", parameters);
                // Without a return value the prefix is empty, so the result starts directly with
                // the POU name.
                var returnValue = Pou.ReturnValue != null
                    ? string.Format("({0}) {1} := ", Pou.ReturnValue.CompiledType, Pou.ReturnValue.DisplayedAddress)
                    : string.Empty;
                return string.Format("{0}{1}({2})", returnValue, Pou.Name, concatenatedParameters);
            }
        }

        public bool UdfProtectionAvailable
        {
            get
            {
                return JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsUdfProtection(CurrentProject.ManagementLevel) && IsUnlocked;
            }
        }

        /// <summary>
        /// True when the management level has no UDF protection, when the POU is not protected, or
        /// when a protected POU has been unlocked.
        /// </summary>
        public override bool IsUnlocked
        {
            get
            {
                return !JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsUdfProtection(CurrentProject.ManagementLevel) || !Pou.IsProtected || Pou.IsUnlocked;
            }
        }
        public bool CanEditDescription
        {
            get
            {
                return !ApplicationContext.IsConnected && IsUnlocked;
            }
        }

        /// <summary>
        /// Reads the edited protection flag from the properties view model rather than the one on
        /// the POU.
        /// </summary>
        public bool CanEditPassword
        {
            get
            {
                return !ApplicationContext.IsConnected && UserFunctionPropertiesViewModel.IsProtected;
            }
        }
        /// <summary>
        /// Runs after the private constructor has wrapped the objects. It then numbers the objects
        /// and marks them clean.
        /// </summary>
        public UserFunctionPouController(Entities.Program.Pou.UserFunction.UserFunctionPou pou, bool isStaticController = false)
            : this(pou, PouType.Udf, isStaticController)
        {
            ComputeUserFunctionViewModels(true);
        }

        /// <summary>
        /// Unlike the public constructor, this one does not call ComputeUserFunctionViewModels.
        /// </summary>
        protected UserFunctionPouController(UserFunctionBlockPou pou, bool isStaticController = false)
            : this(pou, PouType.Udfb, isStaticController)
        {
        }

        /// <summary>
        /// Wraps each POU object in a view model that has a property-changed handler, keeping the
        /// POU's order. The handlers on ApplicationContext, on the properties view model and on the
        /// collection stay attached until UnsubscribeEvent.
        /// </summary>
        private UserFunctionPouController(Entities.Program.Pou.UserFunction.UserFunctionPou pou, PouType pouType, bool isStaticController = false)
            : base(pou, pouType, isStaticController)
        {
            _userFunctionPropertiesViewModel = new UserFunctionPropertiesViewModel(Pou);
            _userFunctionObjects = new ObservableCollection<UserFunctionObjectViewModel>();
            _userFunctionCodeGenerator = new UserFunctionCodeGenerator(CurrentProject, Pou);
            UserFunctionObjectViewModel userFunctionObjectVm;
            foreach (UserFunctionObject userFunctionObject in Pou.UserFunctionObjects)
            {
                userFunctionObjectVm = new UserFunctionObjectViewModel(this, userFunctionObject, true);
                userFunctionObjectVm.PropertyChanged += OnUserFunctionObjectVmPropertyChanged;
                _userFunctionObjects.Add(userFunctionObjectVm);
            }
            ApplicationContext.PropertyChanged += OnApplicationContextPropertyChanged;
            UserFunctionPropertiesViewModel.PropertyChanged += OnPropertiesViewModelPropertyChanged;
            _userFunctionObjects.CollectionChanged += OnUserFunctionObjectsCollectionChanged;
        }

        /// <summary>
        /// Only ParametersAndVariables is refreshed here. Parameters, Variables and ReturnValues
        /// are raised by ComputeUserFunctionViewModels, which every list-changing command calls
        /// afterwards.
        /// </summary>
        private void OnUserFunctionObjectsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("ParametersAndVariables");
        }

        /// <summary>
        /// UnsubscribeEvent detaches both renaming handlers again.
        /// </summary>
        protected override void BuildPouViewModel()
        {
            _pouViewModel = new UserFunctionViewModel(Pou);
            PouViewModel.Renaming += PouViewModelOnRenaming;
            PouViewModel.RenamingComment += PouViewModelOnRenamingComment;
        }

        //update the udf objects (parameters/variables/ReturnValues) respecting to the programming conventions
        //make clean all the viewModels if the setDeepClean is set to true        
        public virtual void ComputeUserFunctionViewModels(bool setDeepClean)
        {
            // A UDFB controller uses the block's UdfbPouIndex instead of PouIndex, because the
            // addresses computed below are built from this index.
            var udfb = this as UserFunctionBlockPouController;
            int pouIndex = udfb == null ? Pou.PouIndex : udfb.Pou.UdfbPouIndex;
            // Starts one counter at 0 for each enum value. Distinct keeps ToDictionary from
            // throwing on duplicate keys if enum members share a value.
            var typesIndexes = Enum.GetValues(typeof(UserFunctionObjectType)).OfType<UserFunctionObjectType>().Distinct().ToDictionary(type => type, count => 0);
            // Indexes are assigned per type in list order, so moving or deleting an object
            // renumbers the rest. Example: the list [Output, Input, Local, Input] gets indexes 0,
            // 0, 0, 1. Each address comes from the POU index, the type, the compiled type and that
            // index.
            for (int i = 0; i < _userFunctionObjects.Count; i++)
            {
                UserFunctionObjectViewModel objectVm = _userFunctionObjects[i];
                objectVm.Index = typesIndexes[objectVm.Type];
                objectVm.Address = UserFunctionObject.GetUdfAddress(pouIndex, objectVm.Type, objectVm.CompiledType, typesIndexes[objectVm.Type]);
                typesIndexes[objectVm.Type]++;
            }
            // Construction, Apply, Cancel and a POU index change pass true. The editing commands
            // pass false, so their edits are not marked clean.
            if (setDeepClean)
            {
                foreach (UserFunctionObjectViewModel objectVm in _userFunctionObjects)
                {
                    objectVm.SetClean();
                }                
            }
            RaisePropertyChanged("Parameters");
            RaisePropertyChanged("Variables");
            RaisePropertyChanged("ReturnValues");
        }

        public override void GenerateBodyCode()
        {
            // Delegates to the generator bound in the constructor to CurrentProject and this POU.
            _userFunctionCodeGenerator.GenerateBodyCode();
        }

        public void EvaluateObjectDisplayedAddresses()
        {
            foreach (UserFunctionObjectViewModel objectVm in _userFunctionObjects)
            {
                objectVm.EvaluateDisplayedAddress();
            }
        }

        /// <summary>
        /// Search and replace is limited to this controller's program. It runs with the undo/redo
        /// transaction manager switched off, and the previous enabled state is put back afterwards.
        /// </summary>
        protected void ReplaceInProgram(Dictionary<string, string> substitutions)
        {
            bool isUndoRedoActiveState = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
            foreach (KeyValuePair<string, string> pair in substitutions)
            {
                // A pair whose key equals its value is not skipped: it is replaced in two passes
                // through "_toto_".
                if (pair.Key != pair.Value)
                {
                    BusinessSearchAndReplaceTools.SearchAndReplace(pair.Key, pair.Value, new List<IlLadderController>() { this });
                }
                else
                {
                    BusinessSearchAndReplaceTools.SearchAndReplace(pair.Key, "_toto_", new List<IlLadderController>() { this });
                    BusinessSearchAndReplaceTools.SearchAndReplace("_toto_", pair.Value, new List<IlLadderController>() { this });
                }   
            }
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = isUndoRedoActiveState;
        }

        private static void EditUserFunctionIntellisense(UserFunctionPou userFunctionPou)
        {
            FunctionIntelliSenseHelper.EditUserFunction(userFunctionPou);
        }

        /// <summary>
        /// Update the Definition of the UdfController
        /// </summary>
        private void UpdateDefinition()
        {
            RaisePropertyChanged("Definition");
        }

        public bool AddNewUserFunctionObjectCanExecute()
        {
            // Example with the default limits: once 37 objects exist, the return value included,
            // the command is disabled.
            return (!ApplicationContext.IsConnected && _userFunctionObjects.Count < (MaxVariables + MaxParameters));
        }

        /// <summary>
        /// The new object is an Input for a UDFB, or for a UDF while fewer than MaxParameters
        /// inputs exist; otherwise it is a Local. Example: with the default limit of 5 and five
        /// inputs present, a UDF gets a Local.
        /// </summary>
        public void AddNewUserFunctionObjectExecute()
        {
            //compute index for the name
            int indexForNameOffset = ComputeNameWithFreeIndexFromPattern(_userFunctionObjects, UserFunctionObject.GetTypeIdentifier(Pou is UserFunctionBlockPou || _userFunctionObjects.Count(udf => udf.Type == UserFunctionObjectType.Input) < MaxParameters ? UserFunctionObjectType.Input : UserFunctionObjectType.Local) + "{0}");

            //compute index for the address displayedAddress
            var defaultType = (Pou is UserFunctionBlockPou || _userFunctionObjects.Count(udf => udf.Type == UserFunctionObjectType.Input) < MaxParameters
                                   ? UserFunctionObjectType.Input
                                   : UserFunctionObjectType.Local);

            string displayedAddress = string.Empty;
            var found = false;
            int addressIndexOffset = 0;
            while (!found)
            {

                displayedAddress = UserFunctionObject.GetDisplayedAddress(defaultType, addressIndexOffset);
                if (_userFunctionObjects.All(u => u.DisplayedAddress != displayedAddress.Substring(1)))
                {
                    found = true;
                }
                addressIndexOffset++;
            }

            // Index counts the existing objects of the same type. The name uses the first offset
            // that ComputeNameWithFreeIndexFromPattern found unused.
            var userFunctionObject = new UserFunctionWordObject
            {
                Type = defaultType,
                Index = _userFunctionObjects.Count(u => u.Type == defaultType),
                DisplayedAddress = UserFunctionObject.GetDisplayedAddress(defaultType, indexForNameOffset)
            };
            var userFunctionObjectVm = new UserFunctionObjectViewModel(this, userFunctionObject, true);
            userFunctionObjectVm.PropertyChanged += OnUserFunctionObjectVmPropertyChanged;
            _userFunctionObjects.Add(userFunctionObjectVm);
            // Passing false renumbers all objects without marking them clean, so the new entry
            // stays pending until Apply.
            ComputeUserFunctionViewModels(false);
        }
        public bool AddNewReturnValueCanExecute()
        {
            return (!ApplicationContext.IsConnected && _userFunctionObjects.Count(u => u.Type == UserFunctionObjectType.Output) == 0);
        }
        /// <summary>
        /// The return value is inserted at the top so it comes before all inputs and locals.
        /// AddNewReturnValueCanExecute allows this only when no Output exists, which keeps its
        /// index at 0.
        /// </summary>
        public void AddNewReturnValueExecute()
        {
            var userFunctionObject = new UserFunctionWordObject
            {
                Type = UserFunctionObjectType.Output,
                Index = 0,
                DisplayedAddress = UserFunctionObject.GetDisplayedAddress(UserFunctionObjectType.Output, 0)
            };
            var udfObject = new UserFunctionObjectViewModel(this, userFunctionObject, true);
            _userFunctionObjects.Insert(0, udfObject);
            ComputeUserFunctionViewModels(false);
        }

        public bool DeleteUserFunctionObjectCanExecute(string address)
        {
            return (!ApplicationContext.IsConnected);
        }

        public void DeleteUserFunctionObjectExecute(string address)
        {
            // Matches on the computed Address, so the argument must come from the current
            // numbering. An unknown address leaves the list unchanged.
            UserFunctionObjectViewModel udfObject = _userFunctionObjects.FirstOrDefault(ufo => ufo.Address == address);
            if (udfObject != null)
            {
                // The handler is detached before removal so the removed view model no longer
                // triggers the renaming logic.
                udfObject.PropertyChanged -= OnUserFunctionObjectVmPropertyChanged;
                _userFunctionObjects.Remove(udfObject);
                ComputeUserFunctionViewModels(false);
            }
        }

        /// <summary>
        /// Returns false when the address belongs to the first non-Output object, which already
        /// sits directly below any return value. An empty list, or one holding only outputs, also
        /// returns false.
        /// </summary>
        public bool MoveUpUserFunctionObjectCanExecute(string address)
        {
            if (!ApplicationContext.IsConnected && JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsUdfObjectsRenaming(CurrentProject.ManagementLevel))
            {
                for (int i = 0; i < _userFunctionObjects.Count; i++)
                {
                    UserFunctionObjectViewModel udfObject = _userFunctionObjects[i];
                    if (udfObject.Type != UserFunctionObjectType.Output)
                    { return (udfObject.Address != address); }
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Down is refused only for the last object in the list.
        /// </summary>
        public bool MoveDoUserFunctionObjectCanExecute(string address)
        {
            return (!ApplicationContext.IsConnected
                && JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsUdfObjectsRenaming(CurrentProject.ManagementLevel)
                && _userFunctionObjects.Count > 0 && _userFunctionObjects[_userFunctionObjects.Count - 1].Address != address);
        }

        public void MoveUpUserFunctionObjectExecute(string address)
        {
            MoveUserFunctionObject(address, MoveDirection.Up);

        }
        public void MoveDoUserFunctionObjectExecute(string address)
        {
            MoveUserFunctionObject(address, MoveDirection.Down);
        }

        /// <summary>
        /// Relies on the CanExecute checks, because Move throws ArgumentOutOfRangeException when
        /// the target slot falls outside the list. Example: the object at position 2 moved Up lands
        /// at position 1, and then indexes and addresses are renumbered.
        /// </summary>
        private void MoveUserFunctionObject(string address, MoveDirection direction)
        {
            for (int i = 0; i < _userFunctionObjects.Count; i++)
            {
                UserFunctionObjectViewModel udfObject = _userFunctionObjects[i];
                if (udfObject.Address == address)
                {
                    _userFunctionObjects.Move(i, i + (int)direction);
                    ComputeUserFunctionViewModels(false);
                    return;
                }
            }
        }

        public bool DeleteReturnValueCanExecute(int index)
        {
            return (!ApplicationContext.IsConnected);
        }
        public void DeleteReturnValueExecute(int index)
        {
            // Expects an Output with this index to exist; otherwise First throws
            // InvalidOperationException.
            _userFunctionObjects.Remove(_userFunctionObjects.First(ufo => ufo.Type == UserFunctionObjectType.Output && ufo.Index == index));
            ComputeUserFunctionViewModels(false);
        }

        //update the user function properties when applied by the user
        public virtual void ApplyUserFunctionPropertiesExecute(bool doValidation)
        {
            // Blocks both CanExecute methods until this method finishes.
            _isInProcess = true;

            // Maps each POU object that no view model refers to anymore, that is each deleted one,
            // to the address for index -1 of its type. The program is rewritten with these pairs
            // near the end.
            var substitutions = new Dictionary<string, string>();
            foreach (UserFunctionObject udfObject in Pou.UserFunctionObjects)
            {
                if (_userFunctionObjects.Where(u => u.UserFunctionObject.DisplayedAddress != null).All(u => !u.UserFunctionObject.DisplayedAddress.Equals(udfObject.DisplayedAddress)))
                {
                    substitutions.Add(udfObject.DisplayedAddress, UserFunctionObject.GetDisplayedAddress(udfObject.Type, -1));
                }
            }

            var obsoleteUserFunctionObjects = new Dictionary<UserFunctionObject, Tuple<string, string>>();
            foreach (UserFunctionObject item in Pou.UserFunctionObjects)
            {
                string oldName = item.DisplayedAddress;
                // Looks up the view model still wrapping this POU object by its saved address. POU
                // objects without one were deleted and get no rename entry.
                UserFunctionObjectViewModel udfObjectsVm = _userFunctionObjects.SingleOrDefault(vm => vm.UserFunctionObject.DisplayedAddress.Equals(oldName));
                if (udfObjectsVm != null)
                {
                    string newName = udfObjectsVm.DisplayedAddress;
                    // Records the old name without its leading character next to the name now
                    // shown in the view model, for the rename pass below.
                    obsoleteUserFunctionObjects.Add(item, new Tuple<string, string>(oldName.Substring(1), newName));
                }
            }

            // Empties the POU list from the end before refilling it from the view models.
            while (Pou.UserFunctionObjects.Count > 0)
            {
                UserFunctionObject toRemove = Pou.UserFunctionObjects.ElementAt(Pou.UserFunctionObjects.Count - 1);
                Pou.UserFunctionObjects.Remove(toRemove);
            }

            // When renaming is supported, the POU keeps the user's order. Otherwise the objects
            // are regrouped by type in enum order.
            if (JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsUdfObjectsRenaming(CurrentProject.ManagementLevel))
            {
                foreach (UserFunctionObjectViewModel udfObjectVm in _userFunctionObjects)
                {
                    udfObjectVm.SaveCurrentViewModel();
                    // SaveCurrentViewModel runs first, so the POU receives the object with its
                    // edits written in.
                    Pou.UserFunctionObjects.Add(udfObjectVm.UserFunctionObject);
                    udfObjectVm.SetClean();
                }
            }
            else
            {
                foreach (UserFunctionObjectType type in Enum.GetValues(typeof(UserFunctionObjectType)).Cast<UserFunctionObjectType>().Distinct())
                {
                    foreach (UserFunctionObjectViewModel udfObjectVm in _userFunctionObjects.Where(o => o.Type == type))
                    {
                        udfObjectVm.SaveCurrentViewModel();
                        Pou.UserFunctionObjects.Add(udfObjectVm.UserFunctionObject);
                        udfObjectVm.SetClean();
                    }
                }
            }
            // Tracks which recorded renames have been raised, keyed by object address.
            Dictionary<string, bool> treatedObsoleteObjects = obsoleteUserFunctionObjects.ToDictionary(kvp => kvp.Key.Address, value => false);
            while (treatedObsoleteObjects.Values.Any(treated => !treated))
            {
                // Pick an entry whose new name is not still the old name of another untreated
                // entry, so a rename never lands on a name that is still in use. Example: for a
                // swap a->b and b->a, neither entry qualifies, so one of them is first moved to a
                // temporary name.
                var notTreated = obsoleteUserFunctionObjects.Where(eltKvp1 => (!(treatedObsoleteObjects[eltKvp1.Key.Address]) &&
                                                                              obsoleteUserFunctionObjects.Where(eltKvp2 => !(treatedObsoleteObjects[eltKvp2.Key.Address])).All(eltKvp2 => eltKvp2.Value.Item1 != eltKvp1.Value.Item2)));
                UserFunctionObject obj = notTreated.Select(eltKvp => eltKvp.Key).FirstOrDefault();
                // No eligible entry means the remaining renames form a cycle, or only unrenamed
                // entries are left; in a cycle one entry is moved to a temporary name so that the
                // others can proceed.
                if (obj == null)
                {
                    // Only entries whose name really changes are eligible here.
                    obj = obsoleteUserFunctionObjects.Keys.FirstOrDefault(k => !treatedObsoleteObjects[k.Address] && obsoleteUserFunctionObjects[k].Item1 != obsoleteUserFunctionObjects[k].Item2);
                    if (obj == null)
                    {
                        // Reached when the only untreated entries keep their names. No name change
                        // is ever raised for those.
                        break;
                    }
                    // The entry keeps its target name and now starts from "_toto_", so it can be
                    // picked normally once the rest of the cycle is done.
                    obj.RaiseNameChanged(Pou, obsoleteUserFunctionObjects[obj].Item1, "_toto_");
                    obsoleteUserFunctionObjects[obj] = new Tuple<string, string>("_toto_", obsoleteUserFunctionObjects[obj].Item2);
                    continue;
                }

                // Example for the chain a->b, b->c: a is held back because b is still an untreated
                // old name. So b->c is raised first and a->b next.
                string oldName = obsoleteUserFunctionObjects[obj].Item1;
                string newName = obsoleteUserFunctionObjects[obj].Item2;
                obj.RaiseNameChanged(Pou, oldName, newName);


                treatedObsoleteObjects[obj.Address] = true;
            }

            // The view models are rebuilt from the saved POU objects so the list matches exactly
            // what was stored. Old handlers are detached first.
            foreach (UserFunctionObjectViewModel udfObject in _userFunctionObjects)
            {
                udfObject.PropertyChanged -= OnUserFunctionObjectVmPropertyChanged;
            }
            _userFunctionObjects.Clear();
            foreach (UserFunctionObject item in Pou.UserFunctionObjects)
            {
                var udfObjectVm = new UserFunctionObjectViewModel(this, item, true);
                udfObjectVm.PropertyChanged += OnUserFunctionObjectVmPropertyChanged;
                _userFunctionObjects.Add(udfObjectVm);
            }
            // Passing true marks the rebuilt list clean, so the Apply and Cancel commands turn off
            // until the next edit.
            ComputeUserFunctionViewModels(true);

            // Runs after the POU and the view models are final, so the addresses of deleted
            // objects are replaced in this program only.
            ReplaceInProgram(substitutions);
            Pou.RaiseUserFunctionObjectsChanged();
            UserFunctionPropertiesViewModel.SaveCurrentViewModel();
            UpdateDefinition();
            EditUserFunctionIntellisense(Pou);

            // Callers pass false to skip both the main program validation and the UDF-specific
            // check.
            if (doValidation)
            {
                ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
                ServiceLocator.Current.GetInstance<IProgramValidationService>().ValidateUdfPouController(this);
                RaisePropertyChanged("Properties");
            }
            _isInProcess = false;
        }
        public virtual bool ApplyUserFunctionPropertiesCanExecute()
        {
            // Each of these flags is true when the number of objects of that type differs between
            // the working list and the POU, which counts as a pending change.
            var paramsAreOk = (_userFunctionObjects.Count(obj => obj.Type == UserFunctionObjectType.Input) != Pou.UserFunctionObjects.Count(obj => obj.Type == UserFunctionObjectType.Input));
            var varsAreOk = (_userFunctionObjects.Count(obj => obj.Type == UserFunctionObjectType.Local) != Pou.UserFunctionObjects.Count(obj => obj.Type == UserFunctionObjectType.Local));
            var returnValAreOk = (_userFunctionObjects.Count(obj => obj.Type == UserFunctionObjectType.Output) != Pou.UserFunctionObjects.Count(obj => obj.Type == UserFunctionObjectType.Output));
            // Apply also needs every view model to be valid, and the POU to be unprotected or
            // unlocked.
            return (!ApplicationContext.IsConnected
                    && (paramsAreOk || varsAreOk || returnValAreOk || _userFunctionObjects.Any(u => u.DeepDirty) || _userFunctionPropertiesViewModel.DeepDirty)
                    && IsValid
                    && (!Pou.IsProtected || Pou.IsUnlocked)
                    && !_isInProcess);
        }
        public virtual bool IsValid
        {
            get
            {
                return _userFunctionObjects.All(u => u.IsValid) && _userFunctionPropertiesViewModel.IsValid;
            }
        }
        public virtual void CancelUserFunctionPropertiesExecute()
        {
            _isInProcess = true;
            // Removes view models from the end, detaching both handlers of each one, before
            // rebuilding the list from the unchanged POU objects.
            while (_userFunctionObjects.Count > 0)
            {
                _userFunctionObjects[_userFunctionObjects.Count - 1].PropertyChanged -= OnUserFunctionObjectVmPropertyChanged;
                _userFunctionObjects[_userFunctionObjects.Count - 1].UnsubscribeEvent();
                _userFunctionObjects.RemoveAt(_userFunctionObjects.Count - 1);
            }
            UserFunctionObjectViewModel userFunctionObjectVm;
            foreach (UserFunctionObject userFunctionObject in Pou.UserFunctionObjects)
            {
                userFunctionObjectVm = new UserFunctionObjectViewModel(this, userFunctionObject, true);
                userFunctionObjectVm.PropertyChanged += OnUserFunctionObjectVmPropertyChanged;
                _userFunctionObjects.Add(userFunctionObjectVm);
            }
            ComputeUserFunctionViewModels(true);
            // Discards the pending edits in the properties view model as well.
            UserFunctionPropertiesViewModel.CleanCurrentViewModel();
            _isInProcess = false;
        }
        public virtual bool CancelUserFunctionPropertiesCanExecute()
        {
            var paramsAreOk = (_userFunctionObjects.Count(obj => obj.Type == UserFunctionObjectType.Input) != Pou.UserFunctionObjects.Count(obj => obj.Type == UserFunctionObjectType.Input));
            var varsAreOk = (_userFunctionObjects.Count(obj => obj.Type == UserFunctionObjectType.Local) != Pou.UserFunctionObjects.Count(obj => obj.Type == UserFunctionObjectType.Local));
            var returnValAreOk = (_userFunctionObjects.Count(obj => obj.Type == UserFunctionObjectType.Output) != Pou.UserFunctionObjects.Count(obj => obj.Type == UserFunctionObjectType.Output));
            // Uses the same change test as Apply but leaves out IsValid, so invalid edits can
            // still be discarded.
            return (!ApplicationContext.IsConnected
                    && (paramsAreOk || varsAreOk || returnValAreOk || _userFunctionObjects.Any(udf => udf.DeepDirty) || _userFunctionPropertiesViewModel.DeepDirty)
                    && (!Pou.IsProtected || Pou.IsUnlocked)
                    && !_isInProcess);
        }

        /// <summary>
        /// Returns the smallest non-negative n whose formatted pattern matches no existing name.
        /// Each name is the object's saved DisplayedAddress without its first character. Example:
        /// if 0 and 1 are taken and 2 is free, it returns 2, even when 3 is taken.
        /// </summary>
        public int ComputeNameWithFreeIndexFromPattern(ObservableCollection<UserFunctionObjectViewModel> list, string pattern)
        {
            var indexOffset = 0;
            var found = false;
            string name = string.Empty;
            while (!found)
            {
                name = string.Format(pattern, indexOffset);
                if (list.Any(i => i.UserFunctionObject.DisplayedAddress.Substring(1) == name))
                {
                    indexOffset++;
                }
                else
                {
                    found = true;
                }
            }
            return indexOffset;
        }

        protected override void PouOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.PouOnPropertyChanged(sender, e);
            if (sender is IlLadderPou)
            {
                // Addresses depend on the POU index, so a change renumbers all objects and marks
                // them clean.
                if (e.PropertyName.Equals("PouIndex"))
                {
                    ComputeUserFunctionViewModels(true);
                }
                else if (e.PropertyName.Equals("IsUnlocked"))
                {
                    // The protection state feeds IsUnlocked and the two properties derived from
                    // it.
                    RaisePropertyChanged("IsUnlocked");
                    RaisePropertyChanged("CanEditDescription");
                    RaisePropertyChanged("UdfProtectionAvailable");
                }
            }
        }

        private void OnApplicationContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Connecting or disconnecting changes both edit permissions.
            if (e.PropertyName.Equals("IsConnected"))
            {
                RaisePropertyChanged("CanEditDescription");
                RaisePropertyChanged("CanEditPassword");
            }
        }

        private void OnPropertiesViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Toggling IsProtected in the dialog changes CanEditPassword directly; the other two
            // are raised again for their bindings.
            if (e.PropertyName.Equals("IsProtected"))
            {
                RaisePropertyChanged("CanEditPassword");
                RaisePropertyChanged("IsUnlocked");
                RaisePropertyChanged("CanEditDescription");
            }
        }
        protected override void PouViewModelOnRenaming(object sender, PropertyChangingCancelEventArgs e)
        {
            base.PouViewModelOnRenaming(sender, e);
            // After a rename that was not cancelled, a UDFB updates its usages through the indexed
            // function block service. A UDF instead registers again under its new name in
            // IntelliSense and refreshes Definition, which contains the name.
            if (!e.Cancel)
            {
                if (Pou is UserFunctionBlockPou)
                {
                    ServiceLocator.Current.GetInstance<IIndexedFunctionBlockService>().RenameUsages(e.OldValue, e.NewValue);
                }
                else
                {
                    FunctionIntelliSenseHelper.RemoveUserFunction(e.OldValue);
                    FunctionIntelliSenseHelper.AddUserFunction(Pou);
                    FunctionIntelliSenseHelper.EditUserFunctionName(e.NewValue, Pou);
                    UpdateDefinition();
                }
            }
        }

        private void OnUserFunctionObjectVmPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var udfObject = sender as UserFunctionObjectViewModel;
            if (udfObject != null)
            {
                if (e.PropertyName == "Type")
                {
                    // Without renaming support, names follow position: every input and local gets
                    // its type's default name for its rank. Example: with three inputs, changing
                    // the second to Local renumbers the remaining inputs 0 and 1 and places the
                    // changed object among the locals in list order.
                    if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsUdfObjectsRenaming(CurrentProject.ManagementLevel))
                    {
                        for (int index = 0; index < Parameters.Count(); index++)
                        {
                            UserFunctionObjectViewModel objVm = Parameters.ElementAt(index);
                            objVm.DisplayedAddress = UserFunctionObject.GetDisplayedAddress(objVm.Type, index).Substring(1);
                        }
                        for (int index = 0; index < Variables.Count(); index++)
                        {
                            UserFunctionObjectViewModel objVm = Variables.ElementAt(index);
                            objVm.DisplayedAddress = UserFunctionObject.GetDisplayedAddress(objVm.Type, index).Substring(1);
                        }
                        return;
                    }
                }
                else if (e.PropertyName == "TypeChanged" && JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsUdfObjectsRenaming(CurrentProject.ManagementLevel))
                {
                    // With renaming support, only a name still in the default form of the previous
                    // type is replaced by the first free default name of the new type. Custom
                    // names are kept.
                    if (udfObject.Type == UserFunctionObjectType.Input || udfObject.Type == UserFunctionObjectType.Local)
                    {
                        var newType = udfObject.Type == UserFunctionObjectType.Input
                                          ? UserFunctionObjectType.Local
                                          : UserFunctionObjectType.Input;
                        // typePattern is the default address at index 0. Dropping its first and
                        // last characters leaves the prefix, so the regex matches that prefix
                        // followed by any digits.
                        var typePattern = UserFunctionObject.GetDisplayedAddress(newType, 0);
                        var regex = new System.Text.RegularExpressions.Regex("^" + typePattern.Substring(1, typePattern.Length - 2) + "[0-9]+$");
                        if (regex.IsMatch(udfObject.DisplayedAddress))
                        {
                            string displayedAddress = string.Empty;
                            var found = false;
                            int indexOffset = 0;
                            // Takes the lowest index of the current type whose name no view model
                            // uses.
                            while (!found)
                            {
                                displayedAddress = UserFunctionObject.GetDisplayedAddress(udfObject.Type, indexOffset).Substring(1);
                                if (_userFunctionObjects.All(u => u.DisplayedAddress != displayedAddress))
                                {
                                    found = true;
                                }
                                indexOffset++;
                            }
                            udfObject.DisplayedAddress = displayedAddress;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Releases every handler attached in the constructors and in BuildPouViewModel, and clears
        /// this POU's UDF consistency messages. Without this call, ApplicationContext keeps a
        /// reference to the controller through its handler.
        /// </summary>
        public override void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            PouViewModel.Renaming -= PouViewModelOnRenaming;
            PouViewModel.RenamingComment -= PouViewModelOnRenamingComment;
            PouViewModel.UnsubscribeEvent();
            _debugMessageService.RemovePouMessages(Pou, Debug.MessageSource.UdfPouConsistency);
            _userFunctionPropertiesViewModel.UnsubscribeEvent();
            ApplicationContext.PropertyChanged -= OnApplicationContextPropertyChanged;
            UserFunctionPropertiesViewModel.PropertyChanged -= OnPropertiesViewModelPropertyChanged;
            _userFunctionObjects.CollectionChanged -= OnUserFunctionObjectsCollectionChanged;
        }
    }
}

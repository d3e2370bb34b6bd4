/*
 * Edits the definition of a user function block POU: its inputs, its outputs, the word objects
 * behind them, its parameters and variables, and its template function blocks, by extending the
 * user function controller with extra view-model collections. The constructor builds these
 * collections from the POU, numbers them with ComputeUserFunctionViewModels, and subscribes to the
 * project's block instances of this POU to track which are Used.
 * ApplyUserFunctionPropertiesExecute writes the edited view models back into the POU, renames
 * references in instances and program, and refreshes usages and validation.
 * CancelUserFunctionPropertiesExecute rebuilds the view models from the stored POU.
 * UnsubscribeEvent detaches every handler the constructor and the collection handler attached.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Usages;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock
{
    /// <summary>
    /// Class in charge of controlling a UserFunctionBlockViewModel
    /// </summary>
    public class UserFunctionBlockPouController : UserFunctionPouController
    {
        #region Variables
        /// <summary>
        /// Minimum sizes kept by the delete CanExecute checks: deleting is allowed only while the
        /// count is above the minimum, so at least one input always remains while outputs may drop
        /// to zero.
        /// </summary>
        private const int MinInput = 1;
        private const int MinOutput = 0;

        /// <summary>
        /// Define a max count for variables and parameters
        /// The total of sum count must not be more than MaxParamVar
        /// </summary>
        public const int MaxParamVar = 48;

        /// <summary>
        /// Working copies of the POU inputs and outputs; edits stay here until SaveInputsAndOutputs
        /// copies them back into Pou.Inputs and Pou.Outputs.
        /// </summary>
        private readonly ObservableCollection<UserFunctionBlockInputViewModel> _userFunctionInputs;
        private readonly ObservableCollection<UserFunctionBlockOutputViewModel> _userFunctionOutputs;
        /// <summary>
        /// View models for the POU's InputObjects and OutputObjects; ComputeUserFunctionViewModels
        /// renumbers them after the parameter and variable objects.
        /// </summary>
        private ObservableCollection<UserFunctionObjectViewModel> _inputUserFunctionObjectViewModels;
        private ObservableCollection<UserFunctionObjectViewModel> _outputUserFunctionObjectViewModels;
        /// <summary>
        /// Block instances in the software configuration whose UserDefineFunctionPouId matches this
        /// POU, each with OnUdfblockInstancePropertyChanged attached; kept in sync by
        /// OnUserFunctionBlocksCollectionChanged.
        /// </summary>
        private readonly List<BasePlcObject> _udfblockInstances;
        /// <summary>
        /// Snapshot of the used-instance count, written only by UpdateUdfBlockUsedOnline and only
        /// while connected; the count getters return it instead of recomputing while online.
        /// </summary>
        private int udfbInstancesCountOnline;

        #endregion

        #region Constructor
        /// <summary>
        /// Construction order matters: the IO and object view models must exist before
        /// ComputeUserFunctionViewModels(true) numbers them and marks them clean, and the instance
        /// list must be filled before UpdateUdfBlockUsedOnline reads it.
        /// </summary>
        public UserFunctionBlockPouController(UserFunctionBlockPou pou, bool isStaticController = false)
            : base(pou, isStaticController)
        {
            //Create the templatefunctionblock view model manager
            this.TemplateFunctionBlockViewModelManager = new TemplateFunctionBlockViewModelManager(this.Pou.Name, this.Pou.TemplateFunctionBlocks);

            //Create input/output collections
            this._userFunctionInputs = new ObservableCollection<UserFunctionBlockInputViewModel>();
            this._userFunctionOutputs = new ObservableCollection<UserFunctionBlockOutputViewModel>();

            this._inputUserFunctionObjectViewModels = new ObservableCollection<UserFunctionObjectViewModel>();
            this._outputUserFunctionObjectViewModels = new ObservableCollection<UserFunctionObjectViewModel>();

            //Create input output
            foreach (UserDefineFunctionBlockInput input in pou.Inputs)
            {
                // Each input view model wraps the stored input and is given this controller, so
                // its later validation and saving go through this controller.
                this._userFunctionInputs.Add(new UserFunctionBlockInputViewModel(this, input));
            }

            foreach (UserDefineFunctionBlockOutput output in pou.Outputs)
            {
                this._userFunctionOutputs.Add(new UserFunctionBlockOutputViewModel(this, output));
            }


            int cpt = 0;
            foreach (UserFunctionWordObject obj in pou.InputObjects)
            {
                this._inputUserFunctionObjectViewModels.Add(new UserFunctionObjectViewModel(this, obj, false));
                cpt++;
            }

            int cpt2 = 0;
            foreach (UserFunctionWordObject obj in pou.OutputObjects)
            {
                this._outputUserFunctionObjectViewModels.Add(new UserFunctionObjectViewModel(this, obj, false));
                cpt2++;
            }

            // Passing true marks all freshly built view models clean, so the apply and cancel
            // commands start disabled until the user edits something.
            this.ComputeUserFunctionViewModels(true);

            //get all corresponding UserFunctionBlocks from the softwareConfiguration
            this._udfblockInstances = new List<BasePlcObject>();
            // Only instances built from this POU are tracked; each gets a Used change handler that
            // later refreshes the counters.
            foreach (var b in CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Where(b => b.UserDefineFunctionPouId == pou.Id))
            {
                this._udfblockInstances.Add(b);
                b.PropertyChanged += this.OnUdfblockInstancePropertyChanged;
            }


            // These three subscriptions are removed again in UnsubscribeEvent; the controller
            // should be unsubscribed before it is dropped so the project and context stop holding
            // it.
            ApplicationContext.PropertyChanged += this.ApplicationContextOnPropertyChanged;
            CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.CollectionChanged += this.OnUserFunctionBlocksCollectionChanged;
            CurrentProject.PropertyChanged += this.CurrentProjectOnPropertyChanged;
            this.UpdateUdfBlockUsedOnline();
        }

        #endregion

        #region Properties

        private int MaxInput
        {
            // Both limits come from the same method, so inputs and outputs share one cap of 8 or
            // 32 depending on the management level.
            get { return this.getMaxInputorOutputFunctionalLevel(); }
        }
        private int MaxOutput
        {
            get { return this.getMaxInputorOutputFunctionalLevel(); }
        }

        /// <summary>
        /// Max number of variables constant
        /// </summary>
        public override int MaxVariables
        {
            // Parameters and variables share a pool of MaxParamVar; e.g. with 10 parameters
            // defined, 48 - 10 = 38 variables remain allowed.
            get { return MaxParamVar - _userFunctionObjects.Count(udf => udf.Type == UserFunctionObjectType.Parameter);}
        }

        /// <summary>
        /// Max number of parameters constant
        /// </summary>
        public override int MaxParameters
        {
            // Mirror of MaxVariables: e.g. with 5 variables defined, 48 - 5 = 43 parameters remain
            // allowed.
            get { return MaxParamVar - _userFunctionObjects.Count(udf => udf.Type == UserFunctionObjectType.Variable);}
        }

        /// <summary>
        /// Return true if user can edit fields.
        /// </summary>
        public bool CanEditUserFunctionBlockPouProperties
        {
            get { return this.ApplicationContext.CanEditConfiguration; }
        }

        /// <summary>
        /// True is user function blocks are used by some user function block instances
        /// </summary>
        public bool UserFunctionBlocksUsed
        {
            // True when any tracked instance of this POU has Used set; false when none is tracked.
            get { return this._udfblockInstances.Any(b => b.Used); }
        }

        /// <summary>
        /// number of user function block instances used
        /// </summary>
        public int UdfbInstancesUsedCount
        {
            get
            {
                // While connected, the cached online snapshot is returned rather than the live
                // instance flags.
                if (this.ApplicationContext.IsConnected)
                {
                    return this.udfbInstancesCountOnline;
                }
                // Offline, the count is the highest Index among used instances plus one, not how
                // many are used; e.g. used instances at indices 0 and 4 give 5. The
                // UserFunctionBlocksUsed check keeps Last from running on an empty sequence, which
                // would throw.
                return this.UserFunctionBlocksUsed ? this._udfblockInstances.Where(u => u.Used).OrderBy(u => u.Index).Last().Index + 1 : 0;
            }
        }

        /// <summary>
        /// number of user function block instances the controller can have
        /// </summary>
        public int UdfbInstancesAllowedCount
        {
            get
            {
                // While connected this returns the same snapshot as UdfbInstancesUsedCount, so the
                // displayed pair reads as n/n online.
                if (this.ApplicationContext.IsConnected)
                {
                    return this.udfbInstancesCountOnline;
                }
                // Offline the limit comes from the CPU's technical configuration in the hardware
                // configuration.
                return this.CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.UdfbInstanceMax;
            }
        }

        /// <summary>
        /// string holding the number of user function block instances used/allowed
        /// </summary>
        public string UdfbInstancesUsed
        {
            // Formats used/allowed, e.g. 3 used of 16 allowed gives "3/16".
            get { return string.Format("{0}/{1}", this.UdfbInstancesUsedCount, this.UdfbInstancesAllowedCount); }
        }

        /// <summary>
        /// Collection of input.
        /// </summary>
        public ObservableCollection<UserFunctionBlockInputViewModel> UserFunctionInputs
        {
            get
            {
                return this._userFunctionInputs;
            }
        }

        /// <summary>
        /// Collection of output.
        /// </summary>
        public ObservableCollection<UserFunctionBlockOutputViewModel> UserFunctionOutputs
        {
            get
            {
                return this._userFunctionOutputs;
            }
        }

        /// <summary>
        /// Collection of input objects.
        /// </summary>
        public ObservableCollection<UserFunctionObjectViewModel> InputUserFunctionObjectViewModels
        {
            get
            {
                return this._inputUserFunctionObjectViewModels;
            }
        }

        /// <summary>
        /// Collection of output objects.
        /// </summary>
        public ObservableCollection<UserFunctionObjectViewModel> OutputUserFunctionObjectViewModels
        {
            get
            {
                return this._outputUserFunctionObjectViewModels;
            }
        }


        /// <summary>
        /// UserFunctionBlockPou
        /// </summary>
        public UserFunctionBlockPou Pou
        {
            // The constructor takes a UserFunctionBlockPou and passes it to the base, so this cast
            // relies on the base keeping that same object.
            get { return (UserFunctionBlockPou)base.Pou; }
        }

        /// <summary>
        /// Definition of the pou
        /// </summary>
        public override string Definition
        {
            // Returning null means callers get no definition text for this kind of POU.
            get { return null; } // UDFB has no definition
        }

        /// <summary>
        /// Template Function block view model manager
        /// </summary>
        public TemplateFunctionBlockViewModelManager TemplateFunctionBlockViewModelManager { get; private set; }
        
        /// <summary>
        /// Returns true in the case of the device supports it and it is not in online mode
        /// </summary>
        public bool CanSupportsIndexedFunctionBlocks
        {
            // Requires both management-level support and offline mode; the handlers for
            // IsConnected and ManagementLevel raise change notification for this property.
            get { return Supports.SupportsIndexedFunctionBlocks(this.CurrentProject.ManagementLevel) && !this.ApplicationContext.IsConnected; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Update the number of used user function block instances in online mode
        /// </summary>
        public void UpdateUdfBlockUsedOnline()
        {
            // Nothing happens offline, so the snapshot keeps its last online value until the next
            // connected call; the computation matches the offline branch of
            // UdfbInstancesUsedCount.
            if (this.ApplicationContext.IsConnected)
            {
                this.udfbInstancesCountOnline = this.UserFunctionBlocksUsed ? this._udfblockInstances.Where(u => u.Used).OrderBy(u => u.Index).Last().Index + 1 : 0;
                this.RaisePropertyChanged("UdfbInstancesUsed");
            }
        }

        /// <summary>
        /// Update the viewModel
        /// </summary>
        public void Update()
        {
            // Only refreshes the template function block manager; the IO and object view models
            // are left as they are.
            this.TemplateFunctionBlockViewModelManager.Update();
        }

        /// <summary>
        /// Evaluate the name of the input/output
        /// </summary>
        public void EvaluateIoNames()
        {
            // Inputs and outputs share one name space, as AddNew checks show, so both lists are
            // re-evaluated together.
            foreach (var s in _userFunctionInputs)
            {
                s.EvaluateName();
            }
            foreach (var s in _userFunctionOutputs)
            {
                s.EvaluateName();
            }
        }

        /// <summary>
        /// Add a new input
        /// </summary>
        public bool AddNewFunctionBlockInputCanExecute()
        {
            // Adding is blocked while connected and once the input count reaches MaxInput (8 or
            // 32).
            return !this.ApplicationContext.IsConnected && _userFunctionInputs.Count < this.MaxInput;
        }

        /// <summary>
        /// Add new input
        /// </summary>
        public void AddNewFunctionBlockInputExecute()
        {
            // Searches for the first free name I_0, I_1, … that is not used by any input or
            // output; e.g. with I_0, I_1 and an output renamed to I_2 present, the result is I_3.
            // The loop ends because the lists are finite.
            int cpt = 0;
            bool found = false;
            string candidate = string.Empty;
            while (!found)
            {
                candidate = string.Format("I_{0}", cpt);
                if (_userFunctionInputs.Any(i => i.Name == candidate) || _userFunctionOutputs.Any(i => i.Name == candidate))
                {
                    cpt++;
                }
                else
                {
                    found = true;
                }
            }

            // The new input goes at the end; its position picks the backing input word object and
            // its place within that word through InputOutputObjectHelper.
            int index = _userFunctionInputs.Count;
            UserDefineFunctionBlockInput input = new UserDefineFunctionBlockInput(InputOutputObjectHelper.GetInputObjectFromIndex(this.Pou.InputObjects, index), candidate, InputOutputObjectHelper.GetIndexInFunctionWord(index));
            var inp = new UserFunctionBlockInputViewModel(this, input);
            _userFunctionInputs.Insert(index, inp);
            
            // Renumbers all inputs and outputs without marking anything clean, so the count
            // difference makes apply and cancel available.
            this.ComputeUserFunctionViewModels(false);
        }

        /// <summary>
        /// Add a new output
        /// </summary>
        public bool AddNewFunctionBlockOutputCanExecute()
        {
            // Same rule as for inputs: offline and below MaxOutput.
            return (!this.ApplicationContext.IsConnected) && _userFunctionOutputs.Count < this.MaxOutput;
        }

        /// <summary>
        /// Add new output
        /// </summary>
        public void AddNewFunctionBlockOutputExecute()
        {
            // Same free-name search as for inputs, with the Q_ prefix, checked against both inputs
            // and outputs.
            int cpt = 0;
            bool found = false;
            string candidate = string.Empty;
            while (!found)
            {
                candidate = string.Format("Q_{0}", cpt);
                if (_userFunctionInputs.Any(i => i.Name == candidate) || _userFunctionOutputs.Any(i => i.Name == candidate))
                {
                    cpt++;
                }
                else
                {
                    found = true;
                }
            }

            // The new output is appended; its position selects the output word object and bit
            // place through InputOutputObjectHelper.
            int index = _userFunctionOutputs.Count;
            UserDefineFunctionBlockOutput output = new UserDefineFunctionBlockOutput(InputOutputObjectHelper.GetOutputObjectFromIndex(this.Pou.OutputObjects, index), candidate, InputOutputObjectHelper.GetIndexInFunctionWord(index));
            var outp = new UserFunctionBlockOutputViewModel(this, output);
            _userFunctionOutputs.Insert(index, outp);
            
            this.ComputeUserFunctionViewModels(false);
        }

        /// <summary>
        /// Delete a input
        /// </summary>
        /// <param name="index">index</param>
        public bool DeleteFunctionBlockInputCanExecute(int index)
        {
            // The index argument is not checked; only the connection state and the MinInput floor
            // decide.
            return (!this.ApplicationContext.IsConnected) && _userFunctionInputs.Count > UserFunctionBlockPouController.MinInput;
        }

        /// <summary>
        /// Delete a input
        /// </summary>
        /// <param name="index">index</param>
        public void DeleteFunctionBlockInputExecute(int index)
        {
            // The index must match an existing input's Index, otherwise First throws;
            // UnsubscribeEvent runs before removal so the view model stops reacting to events once
            // it is out of the list.
            UserFunctionBlockInputViewModel obj = _userFunctionInputs.First(i => i.Index == index);
            obj.UnsubscribeEvent();
            _userFunctionInputs.Remove(obj);
            
            // Renumbering after removal closes the gap, e.g. deleting index 1 of three inputs
            // leaves indices 0 and 1.
            this.ComputeUserFunctionViewModels(false);
        }

        /// <summary>
        /// Delete a output
        /// </summary>
        /// <param name="index">index</param>
        public bool DeleteFunctionBlockOutputCanExecute(int index)
        {
            // Outputs may be deleted down to zero, because MinOutput is 0.
            return (!this.ApplicationContext.IsConnected) && _userFunctionOutputs.Count > UserFunctionBlockPouController.MinOutput;
        }

        /// <summary>
        /// Delete a output
        /// </summary>
        /// <param name="index">index</param>
        public void DeleteFunctionBlockOutputExecute(int index)
        {
            // Like the input delete: the index must exist, or First throws, and the view model is
            // unsubscribed before removal.
            UserFunctionBlockOutputViewModel obj = _userFunctionOutputs.First(o => o.Index == index);
            obj.UnsubscribeEvent();
            _userFunctionOutputs.Remove(obj);
            
            this.ComputeUserFunctionViewModels(false);
        }

        #region Override

        /// <summary>
        /// Apply user function properties to the current Pou
        /// </summary>
        public override void ApplyUserFunctionPropertiesExecute(bool doValidation)
        {
            // Apply first renumbers the view models so their addresses match what will be stored.
            this.ComputeUserFunctionViewModels(false);
            // Maps each affected object inside block instances to its old and new displayed names,
            // used after saving to raise rename notifications.
            Dictionary<UserFunctionObject, Tuple<string, string>> oldNewAddressses = new Dictionary<UserFunctionObject, Tuple<string, string>>();
            foreach (UserFunctionObjectViewModel userFunctionObjectVm in this._userFunctionObjects)
            {
                // A view-model object is matched to the stored POU object with the same Address;
                // SingleOrDefault throws if two stored objects share an address.
                var obsoleteUserFunctionBlockPouObj = ((UserFunctionPou) this.Pou).UserFunctionObjects.SingleOrDefault(pouObj => pouObj.Address.Equals(userFunctionObjectVm.UserFunctionObject.Address));

                if (obsoleteUserFunctionBlockPouObj != null)
                {
                    // Every instance of this POU is searched for its copy of the stored object,
                    // matched by CompiledType, Type and Index together.
                    foreach (var blockInstance in CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Where(blockInstance => blockInstance.UserDefineFunctionPouId == this.Pou.Id))
                    {
                        var newBlockUserFunctionObject = blockInstance.UserFunctionObjects.SingleOrDefault(blockObj => blockObj.CompiledType == obsoleteUserFunctionBlockPouObj.CompiledType && blockObj.Type == obsoleteUserFunctionBlockPouObj.Type && blockObj.Index == obsoleteUserFunctionBlockPouObj.Index); 
                        
                        if (newBlockUserFunctionObject != null)
                        {
                            // The old name is the instance object's displayed address without its
                            // first character, the same trimming ComputeUserFunctionViewModels
                            // applies to view-model addresses; Add throws if one instance object
                            // is mapped twice.
                            string oldObjectName = newBlockUserFunctionObject.DisplayedAddress.Substring(1);
                            string newObjectName = userFunctionObjectVm.DisplayedAddress;
                            oldNewAddressses.Add(newBlockUserFunctionObject, new Tuple<string, string>(oldObjectName, newObjectName));
                        }
                    }
                }
            }

            // The save order depends on whether parameters were added: when the view holds more
            // parameters than the POU, inputs and outputs are saved first, as the inline comment
            // asks, otherwise parameters and variables go first.
            if (this.Parameters.Count() > ((UserFunctionPou)this.Pou).Parameters.Count())
            {
                // Save objects ( from ParameterVM to UserFuctionObject) before changing name
                this.SaveInputsAndOutputs();
                this.SaveParametersAndVariables();
            }
            else
            {
                this.SaveParametersAndVariables();
                this.SaveInputsAndOutputs();
            }
            // Validate user function block instance
            var udfblockInstances = CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Where(udf => udf.UserDefineFunctionPouId == this.Pou.Id).Select(u => u.Address);
            // Usages of every instance of this POU are updated with false before the rename events
            // and again with true after them.
            ServiceLocator.Current.GetInstance<IProgramUsagesService>().UpdateUserDefineFunctionBlocksUsages(udfblockInstances, false);

            // Template function block edits are stored before related blocks are told to update.
            this.TemplateFunctionBlockViewModelManager.SaveCurrentViewModel();

            // update corresponding udfblock
            this.Pou.RaiseUpdateRelatedUdfBlocks();

            // Rename notifications go out only after all saving is done, so receivers see the new
            // POU contents.
            foreach (var e in oldNewAddressses)
            {
                e.Key.RaiseNameChanged(this.Pou, e.Value.Item1, e.Value.Item2);
            }

            // The instance address list is queried again because the steps above may have changed
            // the instances.
            udfblockInstances = CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Where(udf => udf.UserDefineFunctionPouId == this.Pou.Id).Select(u => u.Address);
            ServiceLocator.Current.GetInstance<IProgramUsagesService>().UpdateUserDefineFunctionBlocksUsages(udfblockInstances, true);

            this.Pou.RaiseUserFunctionBlockObjectsChanged();
            ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().ManageTempateFunctionBlockInitialization();
            // Validation and the Properties refresh run only when asked, so callers batching
            // several applies can skip them.
            if (doValidation)
            {
                ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
                ServiceLocator.Current.GetInstance<IProgramValidationService>().ValidateUdfPouController(this);
                this.RaisePropertyChanged("Properties");
            }
        }

        /// <summary>
        /// Return true if we can apply user function properties
        /// </summary>
        public override bool ApplyUserFunctionPropertiesCanExecute()
        {
            // A structure change here is a change in how many parameters or variables exist
            // compared with the stored POU, not a rename.
            bool structureChanged = (_userFunctionObjects.Count(obj => obj.Type == UserFunctionObjectType.Parameter) != this.Pou.UserFunctionObjects.Count(obj => obj.Type == UserFunctionObjectType.Parameter)) ||
                (_userFunctionObjects.Count(obj => obj.Type == UserFunctionObjectType.Variable) != this.Pou.UserFunctionObjects.Count(obj => obj.Type == UserFunctionObjectType.Variable)) ;

            bool inputStructureChanged = (this._userFunctionInputs.Count != this.Pou.Inputs.Count);
            bool outputStructureChanged = (this._userFunctionOutputs.Count != this.Pou.Outputs.Count);

            // Apply is never possible while connected; offline it needs some change in objects,
            // properties, templates or IO, a valid state, an unprotected or unlocked POU, and no
            // apply already in process.
            if (!ApplicationContext.IsConnected)
            {
                if (structureChanged || (_userFunctionObjects.Any(u => u.DeepDirty)) || _userFunctionPropertiesViewModel.DeepDirty || this.TemplateFunctionBlockViewModelManager.DeepDirty || inputStructureChanged || outputStructureChanged || (_userFunctionInputs.Any(u => u.DeepDirty) || _userFunctionOutputs.Any(u => u.DeepDirty)))
                {
                    if (IsValid && (!Pou.IsProtected || Pou.IsUnlocked))
                    {
                        return !_isInProcess;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Return true if the controller is valid.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                // Valid only when the base is valid, every input and output is valid, and the
                // template function block manager is valid.
                if (base.IsValid && _userFunctionInputs.All(i => i.IsValid) && _userFunctionOutputs.All(i => i.IsValid))
                {
                    return this.TemplateFunctionBlockViewModelManager.IsValid;
                }
                return false;
            }
        }

        /// <summary>
        /// Cancel modifications made in the user function properties.
        /// </summary>
        public override void CancelUserFunctionPropertiesExecute()

        {
            // Template edits are discarded first; the IO view models are then thrown away and
            // rebuilt from the stored POU, not reverted one by one.
            this.TemplateFunctionBlockViewModelManager.CleanCurrentViewModel();
            // Clean input/output

            while (_userFunctionInputs.Count > 0)
            {
                // Each removed view model is unsubscribed; removal runs from the end of the list.
                _userFunctionInputs[_userFunctionInputs.Count - 1].UnsubscribeEvent(); 
                _userFunctionInputs.RemoveAt(_userFunctionInputs.Count - 1);
            }
            while (_userFunctionOutputs.Count > 0)
            {
                _userFunctionOutputs[_userFunctionOutputs.Count - 1].UnsubscribeEvent(); 
                _userFunctionOutputs.RemoveAt(_userFunctionOutputs.Count - 1);
            }
            // Rebuilding from the POU restores both the stored count and the names of inputs and
            // outputs.
            foreach (UserDefineFunctionBlockInput input in this.Pou.Inputs)
            {
                this._userFunctionInputs.Add(new UserFunctionBlockInputViewModel(this, input));
            }

            foreach (UserDefineFunctionBlockOutput output in this.Pou.Outputs)
            {
                this._userFunctionOutputs.Add(new UserFunctionBlockOutputViewModel(this, output));
            }


            // The word object view models are kept and only reverted, as their count does not
            // change through this controller.
            foreach (var obj in _inputUserFunctionObjectViewModels)
            {
                obj.CleanCurrentViewModel();
            }

            foreach (var obj in _outputUserFunctionObjectViewModels)
            {
                obj.CleanCurrentViewModel();
            }
            // The base call reverts parameters, variables and common properties after the
            // block-specific parts.
            base.CancelUserFunctionPropertiesExecute();
        }

        /// <summary>
        /// Return true if we can cancel modifications made in the user function properties.
        /// </summary>
        public override bool CancelUserFunctionPropertiesCanExecute()
        {
            // When the base finds nothing to cancel, a changed IO count still allows cancel; with
            // equal counts, cancel needs a deeply dirty input, output or template manager.
            if (!base.CancelUserFunctionPropertiesCanExecute())
            {
                // if user function structure has not changed ( nb inputs didn't change ), at least one item must be deeply dirty
                if (this._userFunctionInputs.Count == this.Pou.Inputs.Count && this._userFunctionOutputs.Count == this.Pou.Outputs.Count)
                {
                    if (_userFunctionInputs.Any(i => i.DeepDirty) ||
                        _userFunctionOutputs.Any(i => i.DeepDirty) ||
                        this.TemplateFunctionBlockViewModelManager.DeepDirty)
                    {
                        return true;
                    }
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Compute view objects which aren't on Parameters or Variables
        /// </summary>
        /// <param name="setDeepClean">improve perf, to call only in initialization mode</param>
        public override void ComputeUserFunctionViewModels(bool setDeepClean)
        {
            // Word objects are numbered after the parameter and variable objects. E.g. with 3 such
            // objects and 2 input objects, inputs get 3 and 4, index ends at 5, and outputs start
            // at 6, leaving one number unused between them.
            int index = _userFunctionObjects.Count();
            foreach (var obj in _inputUserFunctionObjectViewModels)
            {
                obj.Index = index;
                // The first character of the computed displayed address is dropped; the full
                // address is built from the POU's UdfbPouIndex, the object types and the new
                // index.
                obj.DisplayedAddress = UserFunctionObject.GetDisplayedAddress(obj.UserFunctionObject.Type,index).Substring(1);
                obj.Address = UserFunctionObject.GetUdfAddress(Pou.UdfbPouIndex, obj.UserFunctionObject.Type, obj.UserFunctionObject.CompiledType, index);
                index++;
            }

            int currentOutputIndex = index + 1;
            foreach (var obj in _outputUserFunctionObjectViewModels)
            {
                obj.Index = currentOutputIndex;
                obj.DisplayedAddress = UserFunctionObject.GetDisplayedAddress(obj.UserFunctionObject.Type, currentOutputIndex).Substring(1) ;
                obj.Address = UserFunctionObject.GetUdfAddress(Pou.UdfbPouIndex, obj.UserFunctionObject.Type, obj.UserFunctionObject.CompiledType, currentOutputIndex);
                currentOutputIndex++;
            }

            // Inputs and outputs are numbered by list position from 0, which the delete methods
            // rely on to find an item by Index.
            for (int i = 0; i < _userFunctionInputs.Count; i++)
            {
                _userFunctionInputs[i].Index = i;
            }

            for (int i = 0; i < _userFunctionOutputs.Count; i++)
            {
                _userFunctionOutputs[i].Index = i;
            }

            // Clean marking is done only on request, at construction, so later recomputes keep the
            // dirty state that enables apply and cancel.
            if (setDeepClean)
            {
                foreach (var obj in _inputUserFunctionObjectViewModels)
                {
                    obj.SetClean();
                }

                foreach (var obj in _outputUserFunctionObjectViewModels)
                {
                    obj.SetClean();
                }
                foreach (var obj in _userFunctionInputs)
                {
                    obj.SetClean();
                }

                foreach (var obj in _userFunctionOutputs)
                {
                    obj.SetClean();
                }
            }

            // refresh properties
            this.RaisePropertyChanged("UserFunctionInputs");
            this.RaisePropertyChanged("UserFunctionOutputs");

            // The base runs last, after the block-specific collections are renumbered.
            base.ComputeUserFunctionViewModels(setDeepClean);
        }

        /// <summary>
        /// Called when the name of the View Model Pou has changed.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event parameters for Renaming</param>
        protected override void PouViewModelOnRenaming(object sender, PropertyChangingCancelEventArgs e)
        {
            // Whether the new name is a valid name for this kind of POU is asked before the base
            // handler, which may cancel the rename.
            bool isCorrectUdfbName=false;
            PouViewModel pouViewModel = sender as PouViewModel;
            if (pouViewModel != null)
            {
                UserFunctionBlockPou udfbPou = pouViewModel.Pou as UserFunctionBlockPou;
                if (udfbPou != null)
                {
                    isCorrectUdfbName = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().IsCorrectUdfbName(udfbPou, e.NewValue);
                }
            }

            bool udfbPouRenamed = false;
            // If the rename is valid and not yet cancelled, template names are updated before the
            // base runs.
            if (!e.Cancel)
            {
                if (isCorrectUdfbName)
                {
                    this.TemplateFunctionBlockViewModelManager.UpdateUdfbPouName(e.OldValue, e.NewValue);
                    udfbPouRenamed = true;
                }
            }

            base.PouViewModelOnRenaming(sender, e); // to handle general process like display of error message (default)
            // If the name check failed but the base lets the rename through, templates are updated
            // afterwards, so each accepted rename updates them once.
            if (!e.Cancel && !udfbPouRenamed)
            {
                this.TemplateFunctionBlockViewModelManager.UpdateUdfbPouName(e.OldValue, e.NewValue);
            }
        }

        private int getMaxInputorOutputFunctionalLevel()
        {
            // Returns 8 when 32-bit support is missing at the project's management level,
            // otherwise 32.
            if (!Supports.SupportsUdfb32bits(this.CurrentProject.ManagementLevel))
            {
               return 8;
            }

            return 32;
        }

        /// <summary>
        /// Save user function block inputs and outputs from their ViewModels
        /// </summary>
        private void SaveInputsAndOutputs()
        {
            // structureChanged becomes true when a name at a given position differs from the
            // stored name at that position; only positions present in both lists count.
            bool structureChanged = false;

            Dictionary<string, string> inputOutputAddressToSave = new Dictionary<string, string>(); //replace old name by new in code
            for (int index = 0; index < _userFunctionInputs.Count; index++)
            {
                var inputViewModel = _userFunctionInputs[index];
                var oldName = inputViewModel.UserFunctionBlockIo.Name;
                var currentName = inputViewModel.Name;
                if (index < this.Pou.Inputs.Count && currentName != this.Pou.Inputs[index].Name)
                {
                    structureChanged = true;
                }
                // Renames are recorded as old name to new name only when the old name is still
                // stored in the POU; if two view models share an old name, the first one wins.
                if (oldName != currentName && this.Pou.Inputs.Any(inp => inp.Name == oldName) && !inputOutputAddressToSave.ContainsKey(oldName))
                {
                    inputOutputAddressToSave.Add(oldName, currentName);
                }
            }

            for (int index = 0; index < _userFunctionOutputs.Count; index++)
            {
                var outputViewModel = _userFunctionOutputs[index];
                var oldName = outputViewModel.UserFunctionBlockIo.Name;
                var currentName = outputViewModel.Name;
                if (index < this.Pou.Outputs.Count && currentName != this.Pou.Outputs[index].Name)
                {
                    structureChanged = true;
                }
                if (oldName != currentName && this.Pou.Outputs.Any(outp => outp.Name == oldName) && !inputOutputAddressToSave.ContainsKey(oldName))
                {
                    inputOutputAddressToSave.Add(oldName, currentName);
                }
            }

            // A position-level change while instances are in use shows a warning but does not stop
            // the save.
            if (structureChanged && UdfbInstancesUsedCount > 0 )
            {
                AttachedView.Display(LocalizationResources.WarningUdfbIoChanged, LocalizationResources.Warning, InformationLevel.FatalError);
            }

            // Stored inputs are removed from the end and then replaced by the saved view-model
            // objects in list order, so the stored order always follows the view.
            while (this.Pou.Inputs.Count > 0)
            {
                this.Pou.Inputs.RemoveAt(this.Pou.Inputs.Count - 1);
            }
            foreach (var inputViewModel in _userFunctionInputs)
            {
                inputViewModel.SaveCurrentViewModel();
                this.Pou.Inputs.Add(inputViewModel.UserFunctionBlockIo);
            }

            while (this.Pou.Outputs.Count > 0)
            {
                this.Pou.Outputs.RemoveAt(this.Pou.Outputs.Count - 1);
            }
            foreach (var outputViewModel in _userFunctionOutputs)
            {
                outputViewModel.SaveCurrentViewModel();
                this.Pou.Outputs.Add(outputViewModel.UserFunctionBlockIo);
            }

            // The word object view models are saved after the IO lists are rebuilt.
            foreach (var obj in _inputUserFunctionObjectViewModels)
            {
                obj.SaveCurrentViewModel();
            }
            foreach (var obj in _outputUserFunctionObjectViewModels)
            {
                obj.SaveCurrentViewModel();
            }

            // References in the program are renamed using the collected map, applied last so the
            // POU already holds the new names.
            this.ReplaceInProgram(inputOutputAddressToSave);
        }

        /// <summary>
        /// Save user function block objects from Parameters/Variables ViewModels
        /// </summary>
        private void SaveParametersAndVariables()
        {
            // Reuses the base apply with validation off; the caller runs validation once at the
            // end.
            base.ApplyUserFunctionPropertiesExecute(false);

        }

        /// <summary>
        /// Dispose event from external entities
        /// </summary>
        public override void UnsubscribeEvent()
        {
            // Undoes everything the constructor subscribed, plus the handlers on each child view
            // model and the template manager.
            base.UnsubscribeEvent();

            foreach (var viewModel in this._userFunctionInputs)
            {
                viewModel.UnsubscribeEvent();
            }

            foreach (var viewModel in this._userFunctionOutputs)
            {
                viewModel.UnsubscribeEvent();
            }
            foreach (var viewModel in this._inputUserFunctionObjectViewModels)
            {
                viewModel.UnsubscribeEvent();
            }

            foreach (var viewModel in this._outputUserFunctionObjectViewModels)
            {
                viewModel.UnsubscribeEvent();
            }
            // Handlers on tracked instances are detached before the list is cleared, so instances
            // no longer call back into this controller.
            foreach (var blockInstance in this._udfblockInstances)
            {
                blockInstance.PropertyChanged -= this.OnUdfblockInstancePropertyChanged;
            }
            this._udfblockInstances.Clear();
            this.ApplicationContext.PropertyChanged -= this.ApplicationContextOnPropertyChanged;
            CurrentProject.PropertyChanged -= this.CurrentProjectOnPropertyChanged;
            CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.CollectionChanged -= this.OnUserFunctionBlocksCollectionChanged;
            this.TemplateFunctionBlockViewModelManager.UnsubscribeEvent();
        }
        #endregion

        private void OnUdfblockInstancePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Used matter; offline, they trigger a recompute of the compiler
            // addresses for the whole project.
            if (e.PropertyName == "Used")
            {
                this.RaisePropertyChanged("UserFunctionBlocksUsed");
                this.RaisePropertyChanged("UdfbInstancesUsed");

                if (!this.ApplicationContext.IsConnected)
                {
                    this._programValidationService.ComputeUdfCompilatorAddress(CurrentProject, true);
                }
            }
        }
        private void ApplicationContextOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ApplicationContext applicationContext = sender as ApplicationContext;
            if (applicationContext != null)
            {
                // On a connection change the online snapshot is refreshed first, then the indexed
                // function block capability is re-raised.
                if (e.PropertyName.Equals("IsConnected"))
                {
                    this.UpdateUdfBlockUsedOnline();
                    this.RaisePropertyChanged("CanSupportsIndexedFunctionBlocks");
                }
                else if (e.PropertyName.Equals("CanEditConfiguration"))
                {
                    this.RaisePropertyChanged("CanEditUserFunctionBlockPouProperties");
                }
            }
        }

        private void CurrentProjectOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var project = sender as ProjectDescriptor;
            if (project != null)
            {
                // ManagementLevel decides CanSupportsIndexedFunctionBlocks, so its change is
                // forwarded.
                if (e.PropertyName.Equals("ManagementLevel"))
                {
                    this.RaisePropertyChanged("CanSupportsIndexedFunctionBlocks");
                }
            }
        }
        private void OnUserFunctionBlocksCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var modification = false;
            // On Reset all handlers are detached and the tracked list is emptied; the collection
            // is not scanned again here.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                modification = true;
                foreach (var blockInstance in this._udfblockInstances)
                {
                    blockInstance.PropertyChanged -= this.OnUdfblockInstancePropertyChanged;
                }
                this._udfblockInstances.Clear();
            }
            else
            {
                if (e.NewItems != null)
                {
                    // Only added instances of this POU are tracked and given the Used handler.
                    foreach (UserDefineFunctionBlock newItem in e.NewItems)
                    {
                        if (newItem.UserDefineFunctionPouId == this.Pou.Id)
                        {
                            modification = true;
                            newItem.PropertyChanged += this.OnUdfblockInstancePropertyChanged;
                            this._udfblockInstances.Add(newItem);
                        }
                    }
                }
                if (e.OldItems != null)
                {
                    foreach (UserDefineFunctionBlock oldItem in e.OldItems)
                    {
                        // Removed instances of this POU lose their handler and leave the list.
                        if (oldItem.UserDefineFunctionPouId == this.Pou.Id)
                        {
                            modification = true;
                            oldItem.PropertyChanged -= this.OnUdfblockInstancePropertyChanged;
                            this._udfblockInstances.Remove(oldItem);   
                        }
                    }
                }
            }

            if (modification)
            {
                this.RaisePropertyChanged("UserFunctionBlocksUsed");
                this.RaisePropertyChanged("UdfbInstancesUsed");

                // Offline, compiler addresses are recomputed only when the tracked count equals
                // the CPU's UdfbInstanceMax; e.g. with a limit of 16, adding the 16th instance
                // triggers it.
                if (!this.ApplicationContext.IsConnected && this._udfblockInstances.Count == this.CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.UdfbInstanceMax)
                {
                    this._programValidationService.ComputeUdfCompilatorAddress(CurrentProject, true);
                }
            }
        }
        #endregion
    }
}

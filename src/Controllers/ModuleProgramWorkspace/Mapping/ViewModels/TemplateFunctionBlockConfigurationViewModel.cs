/*
 * Wraps a template function block in a data configuration view model that also carries one
 * specific function block view model, chosen by which constructor overload is called. The base
 * class keeps the template block's symbol, comment and usages, while ConcreteViewModel hands the
 * wrapped inner view model to the mapping. Property changes raised by the inner view model are
 * raised again under the same name on this wrapper. Save and clean run on the inner view model
 * first and then on the wrapper's own fields.
 */
using System;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;


using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;

using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using System.Diagnostics.CodeAnalysis;



namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class TemplateFunctionBlockConfigurationViewModel : DataConfigurationViewModelBase
    {
        #region - members -
        /// <summary>
        /// Each constructor sets exactly one of these inner fields, and ConcreteViewModel returns
        /// whichever is non-null.
        /// </summary>
        private IFbConfigurationViewModel _IFbConfigurationViewModel;
        private TimerViewModel _TimerViewModel;
        private CounterViewModel _CounterViewModel;
        private RegisterViewModel _RegisterViewModel;
        private ScheduleBlockViewModel _ScheduleBlockViewModel;
        private PulseGeneratorViewModel _PulseGeneratorViewModel;
        private FastCounterViewModel _FastCounterViewModel;

        /// <summary>
        /// Records which kind of inner view model was supplied; it is None for the generic
        /// IFbConfigurationViewModel overload.
        /// </summary>
        private ProgramTreeItemType _ProgramTreeItemType;
        #endregion

        #region - Constructors -
        //many constructors depending of the specific FunctionBlockConfigurationViewModel type
        //each specific FunctionBlockConfigurationViewModel type have a unique constructor
        public TemplateFunctionBlockConfigurationViewModel(TemplateFunctionBlock tfb, IFbConfigurationViewModel fbConfigurationViewModel)
            : base(tfb)
        {
            // Overloads are chosen by the argument's compile-time type, so a TimerViewModel passed
            // through an IFbConfigurationViewModel variable lands here and ItemType stays None.
            _IFbConfigurationViewModel = fbConfigurationViewModel;
            _ProgramTreeItemType = ProgramTreeItemType.None;
            _IFbConfigurationViewModel.PropertyChanged += CurrentProjectOnPropertyChanged;
        }

        public TemplateFunctionBlockConfigurationViewModel(TemplateFunctionBlock tfb, TimerViewModel fbConfigurationViewModelBase)
            : base(tfb)
        {
            _TimerViewModel = fbConfigurationViewModelBase;
            _ProgramTreeItemType = ProgramTreeItemType.Timer;
            _TimerViewModel.PropertyChanged += CurrentProjectOnPropertyChanged;
        }

        public TemplateFunctionBlockConfigurationViewModel(TemplateFunctionBlock tfb, CounterViewModel fbConfigurationViewModelBase)
            : base(tfb)
        {
            _CounterViewModel = fbConfigurationViewModelBase;
            _ProgramTreeItemType = ProgramTreeItemType.Counter;
            _CounterViewModel.PropertyChanged += CurrentProjectOnPropertyChanged;;
        }
         
        public TemplateFunctionBlockConfigurationViewModel(TemplateFunctionBlock tfb, RegisterViewModel fbConfigurationViewModelBase)
            : base(tfb)
        {
            _RegisterViewModel = fbConfigurationViewModelBase;
            _ProgramTreeItemType = ProgramTreeItemType.Register;
            _RegisterViewModel.PropertyChanged += CurrentProjectOnPropertyChanged;
        }

        public TemplateFunctionBlockConfigurationViewModel(TemplateFunctionBlock tfb, ScheduleBlockViewModel fbConfigurationViewModelBase)
            : base(tfb)
        {
            _ScheduleBlockViewModel = fbConfigurationViewModelBase;
            _ProgramTreeItemType = ProgramTreeItemType.ScheduleBlock;
            _ScheduleBlockViewModel.PropertyChanged += CurrentProjectOnPropertyChanged;
        }

        public TemplateFunctionBlockConfigurationViewModel(TemplateFunctionBlock tfb, PulseGeneratorViewModel fbConfigurationViewModelBase)
            : base(tfb)
        {
            _PulseGeneratorViewModel = fbConfigurationViewModelBase;
            _ProgramTreeItemType = ProgramTreeItemType.PulseTrainOutput;
            _PulseGeneratorViewModel.PropertyChanged += CurrentProjectOnPropertyChanged;
        }
  
        public TemplateFunctionBlockConfigurationViewModel(TemplateFunctionBlock tfb, FastCounterViewModel fbConfigurationViewModelBase)
            : base(tfb)
        {
            _FastCounterViewModel = fbConfigurationViewModelBase;
            _ProgramTreeItemType = ProgramTreeItemType.FastCounter;
            _FastCounterViewModel.PropertyChanged += CurrentProjectOnPropertyChanged;
        }
        
        #endregion

        private void CurrentProjectOnPropertyChanged (object sender, PropertyChangedEventArgs args)
        {
            // Raises the inner view model's notification again under the same property name, so
            // bindings on the wrapper also refresh.
            OnPropertyChanged (args.PropertyName);
        }

        /// <summary>
        /// the specific IViewModel used in the mapping
        /// </summary>
        public override IDataConfigurationViewModel ConcreteViewModel
        {
            [SuppressMessage("Microsoft.Design", "CA1062:AvoidCallingOverridableMethodsInConstructors")]
            get
            {
                // Fields are checked in a fixed order and the first non-null one wins; because
                // each constructor sets exactly one, the order matters only if that changes.
                if (_IFbConfigurationViewModel != null)
                    return _IFbConfigurationViewModel ;

                if (_TimerViewModel != null)
                    return _TimerViewModel ;

                if (_CounterViewModel != null)
                    return _CounterViewModel ;

                if (_RegisterViewModel != null)
                    return _RegisterViewModel ;

                if (_ScheduleBlockViewModel != null)
                    return _ScheduleBlockViewModel;

                if (_PulseGeneratorViewModel != null)
                    return _PulseGeneratorViewModel; 

                if (_FastCounterViewModel != null)
                    return _FastCounterViewModel; 
                
                // Reached only when no inner view model is held.
                throw new Exception();
            }
        }

        /// <summary>
        /// The inner view model is saved before the template's own symbol, comment and usages. The
        /// cast requires it to implement IDirtyViewModel and throws InvalidCastException otherwise.
        /// The base step writes only when the wrapper's own symbol is valid, regardless of the
        /// inner save.
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            ((IDirtyViewModel)this.ConcreteViewModel).SaveCurrentViewModel();
            base.SaveCurrentViewModel();            
        }

        /// <summary>
        /// Inner edits are discarded first; then the wrapper reloads its own fields from the
        /// template block and marks itself clean.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            ((IDirtyViewModel)this.ConcreteViewModel).CleanCurrentViewModel();
            base.CleanCurrentViewModel();
        }

        public ProgramTreeItemType ItemType
        {
            // Timer, Counter, Register, ScheduleBlock, PulseTrainOutput or FastCounter according
            // to the constructor used, otherwise None.
            get { return _ProgramTreeItemType; }
        }

        /// <summary>
        /// can be extended in the derived class
        /// </summary>
        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null) 
            {
                return;
            }

            base.OnModelPropertyChanged(sender, e);
        }
    }
}

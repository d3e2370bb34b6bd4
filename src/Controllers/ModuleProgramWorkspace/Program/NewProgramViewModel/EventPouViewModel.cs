/*
 * Extends the subroutine view model with a LinkedEvent value kept in step both ways with the event
 * POU model. The class listens to its own PropertyChanged and pushes LinkedEvent into the model.
 * When the model reports a LinkedEvent change, the value is copied back and the view model is
 * marked clean. UnsubscribeEvent detaches these handlers and then those of the base classes.
 */
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel
{
    public class EventPouViewModel : SubroutineViewModel,IReleaseEvent
    {
        private readonly EventPou _eventPou;
        private string _linkedEvent;
        
        public EventPou EventPou
        {
            get
            {
                return _eventPou;
            }
        }

        public string LinkedEvent
        {
            get { return _linkedEvent; }
            set
            {
                if (_linkedEvent != value)
                {
                    _linkedEvent = value;
                    OnPropertyChanged("LinkedEvent");
                }
            }
        }

        public EventPouViewModel(EventPou eventPou)
            : base(eventPou)
        {
            _eventPou = eventPou;
            _eventPou.PropertyChanged += OnEventPouPropertyChanged;

            base.PropertyChanged += OnPropertyChanged;
            // Assigned directly, so no notification is raised and nothing is written back to the
            // model during construction.
            _linkedEvent = eventPou.LinkedEvent;
        }

        /// <summary>
        /// When the model echoes the new value back, the LinkedEvent setter finds it equal and
        /// raises nothing, which ends the round trip.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var viewmodel = sender as EventPouViewModel;

            if (viewmodel == null)
            {
                return;
            }

            if (e.PropertyName.Equals("LinkedEvent"))
            {
                EventPou.LinkedEvent = viewmodel.LinkedEvent;
            }
        }

        /// <summary>
        /// Other model properties return before SetClean, so only a LinkedEvent change marks the
        /// view model clean here.
        /// </summary>
        private void OnEventPouPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            EventPou model = sender as EventPou;
            if (model != null)
            {
                if (e.PropertyName.Equals("LinkedEvent"))
                {
                    LinkedEvent = model.LinkedEvent;
                }
                else
                {
                    return;
                }

                SetClean();
            }
        }

        /// <summary>
        /// Because IReleaseEvent is listed again on this class, calls through that interface reach
        /// this method. Calls through a base-typed reference run only the base version.
        /// </summary>
        public new void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            if(_eventPou != null)
            {
                _eventPou.PropertyChanged -= OnEventPouPropertyChanged;
            }

            base.PropertyChanged -= OnPropertyChanged;
        }
    }
}

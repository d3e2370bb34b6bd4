/*
 * View model for an event pou that keeps LinkedEvent in step with the EventPou entity in both
 * directions, on top of the Number syncing it inherits from SubroutineViewModel. Setting
 * LinkedEvent here raises a notification, and this object's own handler copies the value to the
 * entity. A LinkedEvent change reported by the entity is copied back and then marks the pou clean.
 * UnsubscribeEvent detaches both handlers and the base ones.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class EventPouViewModel : SubroutineViewModel, IReleaseEvent
    {
        private readonly EventPou _eventPou;
        private string _linkedEvent;

        public EventPou EventPou
        {
            get { return _eventPou; }
        }

        public string LinkedEvent
        {
            get
            {
                return _linkedEvent;
            }
            set
            {
                // The equality check stops the two-way sync from looping: if the entity reports
                // the same value back, the setter sees no change and raises nothing.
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

            PropertyChanged += OnPropertyChanged;

            // Assigned to the field rather than the property, so the initial copy raises no
            // notification and is not written back to the entity.
            _linkedEvent = eventPou.LinkedEvent;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            EventPouViewModel eventPouViewModel = sender as EventPouViewModel;
            if (eventPouViewModel != null)
            {
                if (e.PropertyName.Equals("LinkedEvent"))
                {
                    EventPou.LinkedEvent = eventPouViewModel.LinkedEvent;
                }


            }
        }

        private void OnEventPouPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            EventPou eventPou = sender as EventPou;

            if (eventPou == null)
            {
                return;
            }

            // Only a LinkedEvent change reaches SetClean; any other entity property returns early
            // and leaves the dirty state alone.
            if (e.PropertyName.Equals("LinkedEvent"))
            {
                LinkedEvent = eventPou.LinkedEvent;
            }
            else
            {
                return;
            }
            // Make the pou considered as not dirty
            SetClean();
        }

        #region IReleaseEventEntity

        public new void UnsubscribeEvent()
        {

            base.UnsubscribeEvent();
            if (_eventPou != null)
            {

                _eventPou.PropertyChanged -= OnEventPouPropertyChanged;
            }
            PropertyChanged -= OnPropertyChanged;
        }
        #endregion
    }
}

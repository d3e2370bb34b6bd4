/*
 * Base view model for subroutine-type pous that mirrors the Subroutine entity's Number in both
 * directions. A Number change on the view model is written to the entity by this object's own
 * PropertyChanged handler. A Number change raised by the entity is copied back and marks the pou
 * clean, and other properties are ignored. UnsubscribeEvent detaches both handlers after the base
 * cleanup.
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
    public abstract class SubroutineViewModel : PouViewModel, IReleaseEvent
    {
        #region Fields

        private readonly Subroutine _subroutine;

        #endregion

        #region Properties

        public Subroutine Subroutine
        {
            get { return _subroutine; }
        }
        #endregion

        #region Constructors

        protected SubroutineViewModel(Subroutine subroutine)
            : base(subroutine, PouType.LocalSection)
        {
            _subroutine = subroutine;
            _subroutine.PropertyChanged += SubroutineOnPropertyChanged;
            // Copied before OnPropertyChanged is attached to this object, so the initial value is
            // not written back to the entity.
            Number = subroutine.Number;
            PropertyChanged += OnPropertyChanged;
        }

        #endregion

        #region Events

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SubroutineViewModel subroutineViewModel = sender as SubroutineViewModel;
            if (subroutineViewModel != null)
            {
                if (e.PropertyName.Equals("Number"))
                {
                    Subroutine.Number = subroutineViewModel.Number;
                }

            }
        }


        private void SubroutineOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Subroutine subroutine = sender as Subroutine;

            if (subroutine == null)
            {
                return;
            }

            // Only a Number change reaches SetClean; any other entity property returns early.
            if (e.PropertyName.Equals("Number"))
            {
                Number = subroutine.Number;
            }
            else
            {
                return;
            }
            // Make the pou considered as not dirty
            SetClean();
        }
        #endregion

        public void UnsubscribeEvent()
        {

            // Base handlers are released first, then the entity and self subscriptions; the null
            // check guards only the entity handler.
            base.UnsubscribeEvent();
            if (_subroutine != null)
            {
                _subroutine.PropertyChanged -= SubroutineOnPropertyChanged;
            }
            PropertyChanged -= OnPropertyChanged;
        }
    }
}

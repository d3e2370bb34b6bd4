/*
 * Adds a second two-way link for the subroutine number on top of the one PouViewModel already
 * keeps. The constructor attaches a handler to the subroutine's PropertyChanged, sets Number and
 * then attaches a self-handler. Because PouViewModel also handles "Number" in both directions,
 * both handlers write a number change to the model, and both model handlers copy it back.
 * UnsubscribeEvent detaches the base handlers first, then these.
 */
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou
{
    public abstract class SubroutineViewModel:PouViewModel,IReleaseEvent
    {
        private readonly Subroutine _subroutine;

        public Subroutine Subroutine
        {
            get
            {
                return _subroutine;
            }
        }

        protected SubroutineViewModel(Subroutine subroutine)
            : base(subroutine, PouType.Subroutine)
        {
            _subroutine = subroutine;
            _subroutine.PropertyChanged += SubroutineOnPropertyChanged;
            // The base constructor has already set Number from the same subroutine. This
            // assignment finds the value equal and raises nothing.
            Number = subroutine.Number;

            // Attached after Number is set, so this handler sees no change made during
            // construction.
            base.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var viewmodel = sender as SubroutineViewModel;

            if (viewmodel == null)
            {
                return;
            }

            if (e.PropertyName.Equals("Number"))
            {
                Subroutine.Number = viewmodel.Number;
            }
        }

        /// <summary>
        /// Only a Number change marks the view model clean here; other properties return first.
        /// </summary>
        private void SubroutineOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Subroutine model = sender as Subroutine;
            if (model != null)
            {
                if (e.PropertyName.Equals("Number"))
                {
                    Number = model.Number;
                }
                else
                {
                    return;
                }

                SetClean();
            }
        }

        /// <summary>
        /// IReleaseEvent is listed again on this class, so interface calls reach this method.
        /// EventPouViewModel's version calls it through base.
        /// </summary>
        public new void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            if (_subroutine != null)
            {
                _subroutine.PropertyChanged -= SubroutineOnPropertyChanged;
            }

            base.PropertyChanged -= OnPropertyChanged;
        }
    }
}

/*
 * Controllers for Grafcet step and transition POUs, built on the IL/ladder controller. For a
 * non-static step controller, construction links the POU to its Grafcet step in the project's
 * software configuration as a definition and a usage, and UnsubscribeEvent undoes that link. Both
 * controllers watch their own PouStatus and ask the parent GrafcetController to revalidate
 * whenever it changes. The transition controller reuses that wiring but turns off every
 * rung-editing command and takes its status from the first rung alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    public class StepPouController : IlLadderController
    {
        private readonly GrafcetController _grafcetController;

        public GrafcetController GrafcetController
        {
            get { return _grafcetController; }
        }

        public bool IsTransitionPou { get; set; }

        /// <summary>
        /// Chains to the protected constructor with PouType.Step, so the status subscription is set
        /// up before the POU is registered with its step.
        /// </summary>
        public StepPouController(GrafcetController parentController, GrafcetStepPou pou, bool isStaticController = false)
            : this(parentController, pou, PouType.Step, isStaticController)
        {
            if (!_isStaticController)
            {
                // StepNumber counts from 1 and step Index from 0, so StepNumber 3 matches the step
                // with Index 2; if no step matches, nothing is registered.
                var step = CurrentProject.SoftwareConfiguration.GrafcetSteps.FirstOrDefault(g => g.Index == pou.StepNumber - 1);
                if (step != null)
                {
                    step.AddDefinition(pou);
                    step.AddUsage(CommonResources.LocalizationResources.UserLogicUsage);
                }
            }
        }

        /// <summary>
        /// Shared with TransitionPouController. Only non-static controllers subscribe, which
        /// matches UnsubscribeEvent removing the handler only under the same condition.
        /// </summary>
        protected StepPouController(GrafcetController parentController, IlLadderPou pou, PouType pouType, bool isStaticController = false)
            : base(pou, pouType, isStaticController)
        {
            _grafcetController = parentController;
            if (!_isStaticController)
            {
                PropertyChanged += OnPouControllerPropertyChanged;
            }
        }

        /// <summary>
        /// Error outranks Warning, and with no rungs the POU counts as successful.
        /// </summary>
        public override void UpdateStatus()
        {
            var hasWarningStatus = false;
            var hasErrorStatus = false;
            foreach (var rung in Rungs)
            {
                // Symbol is treated like Error and stops the scan, since nothing can raise the
                // result further. For rungs Warning then Symbol the result is Error.
                if (rung.RungStatus == MessageLevel.Error || rung.RungStatus == MessageLevel.Symbol)
                {
                    hasErrorStatus = true;
                    break;
                }
                // Input is treated like Warning; the scan keeps going because a later rung may
                // still be an error.
                if (rung.RungStatus == MessageLevel.Warning || rung.RungStatus == MessageLevel.Input)
                {
                    hasWarningStatus = true;
                }
            }
            if (hasErrorStatus)
            {
                PouStatus = MessageLevel.Error;
            }
            else if (hasWarningStatus)
            {
                PouStatus = MessageLevel.Warning;
            }
            else
            {
                PouStatus = MessageLevel.Succes;
            }
        }

        /// <summary>
        /// Because UpdateStatus sets PouStatus, each change of status here triggers revalidation of
        /// the whole Grafcet through the parent controller.
        /// </summary>
        private void OnPouControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("PouStatus"))
            {
                _grafcetController.ValidateGrafcetController();
            }
        }

        /// <summary>
        /// Reverses the constructor for non-static controllers: it drops the status handler,
        /// removes this POU as a definition of its step and updates the step's usage with false.
        /// </summary>
        public override void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            if (!_isStaticController)
            {
                PropertyChanged -= OnPouControllerPropertyChanged;
                var stepPou = Pou as GrafcetStepPou;
                if (stepPou != null)
                {
                    // Uses the same 1-based to 0-based step lookup as the constructor, so it finds
                    // the step that the POU was registered with.
                    var step = CurrentProject.SoftwareConfiguration.GrafcetSteps.FirstOrDefault(g => g.Index == stepPou.StepNumber - 1);
                    if (step != null)
                    {
                        step.RemoveDefinition(Pou);
                        DescriptorUsageHelper.UpdateGrafcetStepUsage(CurrentProject.SoftwareConfiguration.GetGrafcetNodeStep(Pou.Id), step.Address, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A transition's rungs cannot be added, inserted, copied, pasted, deleted or moved: every
    /// CanExecute override returns false and the move methods do nothing.
    /// </summary>
    public class TransitionPouController : StepPouController
    {
        public TransitionPouController(GrafcetController parentController, IlLadderPou pou, bool isStaticController = false)
            :
            base(parentController, pou, PouType.Transition, isStaticController)
        {
        }

        public override bool AddNewRungCommandCanExecute()
        {
            return false;
        }

        public override bool InsertRungCommandCanExecute()
        {
            return false;
        }

        public override bool InsertBelowOrAddRungCommandCanExecute(RungEntity rung)
        {
            return false;
        }

        public override bool CopySelectedRungsCommandCanExecute()
        {
            return false;
        }

        public override bool CopyRungsCommandCanExecute(ObservableCollection<RungController> rungControllers)
        {
            return false;
        }

        public override bool PasteRungsCommandCanExecute()
        {
            return false;
        }

        public override bool DeleteRungCommandCanExecute(RungController rung)
        {
            return false;
        }

        public override bool DeleteSelectedRungCommandCanExecute()
        {
            return false;
        }

        public override void MoveRungsUp(List<RungEntity> rungs)
        {
        }

        public override void MoveRungsDown(List<RungEntity> rung)
        {
        }

        /// <summary>
        /// Validation runs only when validate is true. Ladder rungs get a debug message for each
        /// ladder element and then ladder validation; other rungs get IL program validation.
        /// </summary>
        internal override RungController CreateRungController(RungEntity rungEntity, IlLadderController pouController, bool validate = true)
        {
            var rungController = new RungController(rungEntity, validate, pouController);
            if (validate)
            {
                if (rungController.IsLadderSelected)
                {
                    foreach (var ladderElement in rungController.LadderElements)
                    {
                        _debugMessageService.AddLadderMessage(rungController, ladderElement);
                    }
                    _programValidationService.ValidateLadderRung(rungController);
                }
                else
                {
                    _programValidationService.ValidateIlProgram(rungController, false);
                }
            }
            return rungController;
        }

        /// <summary>
        /// Only the first rung decides the status, with the same ranking as a step POU. With no
        /// rungs, PouStatus is left as it was, whereas the step version would set Succes.
        /// </summary>
        public override void UpdateStatus()
        {
            if (Rungs.Any())
            {
                RungController rung = Rungs.First();
                if (rung.RungStatus == MessageLevel.Error || rung.RungStatus == MessageLevel.Symbol)
                {
                    PouStatus = MessageLevel.Error;
                    return;
                }
                if (rung.RungStatus == MessageLevel.Warning || rung.RungStatus == MessageLevel.Input)
                {
                    PouStatus = MessageLevel.Warning;
                    return;
                }
                PouStatus = MessageLevel.Succes;
            }
        }
    }
}

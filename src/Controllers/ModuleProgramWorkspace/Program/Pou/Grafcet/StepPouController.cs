/*
 * Ties an IL/ladder program unit for a Grafcet step, or for transition logic, to its parent
 * grafcet controller. A non-static controller whose unit is a GrafcetStepPou registers that unit
 * as a definition of the matching Grafcet step. It also listens to its own PouStatus changes so
 * that the whole grafcet is revalidated. UnsubscribeEvent undoes both. Status is rolled up from
 * the rungs, and generating the body also regenerates IL for all Grafcet steps.
 */
using System;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    public class StepPouController : IlLadderController
    {
        private readonly GrafcetController _grafcetController;

        public GrafcetController GrafcetController
        {
            get { return _grafcetController; }
        }

        public bool IsTransitionPou { get; set; }

        #region Constructors
        /// <summary>
        /// Public entry for step units; it chains to the private constructor with
        /// PouType.GrafcetStep, so the event subscription is set up before the step lookup below
        /// runs.
        /// </summary>
        public StepPouController(GrafcetController parentController, GrafcetStepPou pou, bool isStaticController = false)
            : this(parentController, pou, PouType.GrafcetStep, isStaticController)
        {
            // Update step definitions
            if (!_isStaticController)
            {
                // Retrieve the step object and updates it usage
                var step = CurrentProject.SoftwareConfiguration.GrafcetSteps
                    .FirstOrDefault(g => g.Index == pou.StepNumber - 1);
                // StepNumber is 1-based and Index is 0-based, so StepNumber 3 matches Index 2; if
                // no step has that index, nothing is registered.
                if (step != null)
                {
                    step.AddDefinition(pou);
                    step.AddUsage(LocalizationResources.UserLogicUsage);
                }
            }
        }

        /// <summary>
        /// Used by subclasses whose unit is a plain IlLadderPou; they get PouType.TransitionLogic
        /// and skip the step registration done by the public constructor.
        /// </summary>
        protected StepPouController(GrafcetController parentController, IlLadderPou pou, bool isStaticController = false)
            : this(parentController, pou, PouType.TransitionLogic, isStaticController)
        {
        }

        private StepPouController(GrafcetController parentController, IlLadderPou pou, PouType pouType, bool isStaticController = false)
            : base(pou, pouType, isStaticController)
        {
            // Stored before anything else, because the status handler and GenerateBodyCode both
            // call into the parent.
            _grafcetController = parentController;

            if (!_isStaticController)
            {
                // Static controllers never subscribe, so their status changes never trigger
                // grafcet validation.
                this.PropertyChanged += OnPouControllerPropertyChanged;
            }
        }
        #endregion

        /// <summary>
        /// Scans rungs in order and stops at the first Error or CheckRequired rung, which makes the
        /// unit Error; Information and Warning both become Warning; with no rungs the result is OK.
        /// </summary>
        public override void UpdateStatus()
        {
            var hasInfo = false;
            var hasError = false;
            foreach (var rung in Rungs)
            {
                if (rung.RungStatus == MessageLevel.Error || rung.RungStatus == MessageLevel.CheckRequired)
                {
                    hasError = true;
                    break;
                }

                if (rung.RungStatus == MessageLevel.Information ||
                    rung.RungStatus == MessageLevel.Warning)
                {
                    hasInfo = true;
                }
            }

            if (hasError)
            {
                PouStatus = MessageLevel.Error;
            }
            else if (hasInfo)
            {
                PouStatus = MessageLevel.Warning;
            }
            else
            {
                PouStatus = MessageLevel.OK;
            }
        }

        public override void GenerateBodyCode()
        {
            base.GenerateBodyCode();
            // The body is generated first, then the parent regenerates IL for every Grafcet step.
            _grafcetController.GenerateAllGrafcetStepsIlCode();
        }

        void OnPouControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matches the property name as a string, so any PouStatus change, such as one set by
            // UpdateStatus, revalidates the parent grafcet.
            if (e.PropertyName.Equals("PouStatus"))
            {
                _grafcetController.ValidateGrafcetController();
            }
        }

        #region Overrides of PouController
        /// <summary>
        /// Mirrors the constructor: it detaches the handler, then, only for a GrafcetStepPou, drops
        /// its definition from the step found with the same StepNumber - 1 lookup.
        /// </summary>
        public override void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            if (!_isStaticController)
            {
                PropertyChanged -= OnPouControllerPropertyChanged;
                // Update the step usage
                if (this.Pou is GrafcetStepPou grafcetStepPou)
                {
                    var step = CurrentProject.SoftwareConfiguration.GrafcetSteps
                        .FirstOrDefault(g => g.Index == grafcetStepPou.StepNumber - 1);
                    if (step != null)
                    {
                        step.RemoveDefinition(this.Pou);
                        // Finds the grafcet node step by the unit's Id and updates the usage of
                        // the step's address, passing false.
                        DescriptorUsageHelper.UpdateGrafcetStepUsage(CurrentProject.SoftwareConfiguration.GetGrafcetNodeStep(
                            this.Pou.Id), step.Address, false);
                    }
                }
            }
        }
        #endregion
    }
}

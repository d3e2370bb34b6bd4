/*
 * Keeps a transition-logic unit fixed to its existing rungs: every add, insert, copy, paste and
 * delete check returns false, and moving rungs up or down does nothing. Rung controllers it
 * creates are validated right away when requested, through the ladder or IL path. Its status is
 * taken from the first rung alone.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    public class TransitionPouController : StepPouController
    {
        /// <summary>
        /// Goes through the protected base constructor, so the unit is typed TransitionLogic and no
        /// Grafcet step definition is registered.
        /// </summary>
        public TransitionPouController(GrafcetController parentController, IlLadderPou pou, bool isStaticController = false)
            : base(parentController, pou,isStaticController)
        {
        }

        #region Overrides of IlLadderController
        /// <summary>
        /// Returning false here and in the checks below disables every command that would change
        /// the set of rungs.
        /// </summary>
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

        /// <summary>
        /// Empty bodies leave the rung order as it is, in both directions.
        /// </summary>
        public override void MoveRungsUp(List<RungEntity> rungs)
        {
        }

        public override void MoveRungsDown(List<RungEntity> rung)
        {
        }

        /// <summary>
        /// Builds the rung controller and, only when validate is true, runs validation at once so
        /// that its messages exist before the status is computed.
        /// </summary>
        internal override RungController CreateRungController(RungEntity rungEntity, IlLadderController pouController,
            bool validate = true, bool isStaticController = false)
        {
            var rung = new RungController(rungEntity, validate, pouController,isStaticController);
            if (validate)
            {
                // Ladder rungs get one debug message per ladder element, followed by ladder rung
                // validation.
                if (rung.IsLadderSelected)
                {
                    // Validate ladder elements messages
                    // refresh user logic messages
                    foreach (var element in rung.LadderElements)
                    {
                        _debugMessageService.AddLadderMessage(rung, element);
                    }
                    _programValidationService.ValidateLadderRung(rung);
                }
                else
                {
                    // Non-ladder rungs are validated as IL, passing false.
                    _programValidationService.ValidateIlProgram(rung, false);
                }
            }
            return rung;
        }

        /// <summary>
        /// Looks only at the first rung. With no rungs, PouStatus is left unchanged, unlike the
        /// base override, which sets OK.
        /// </summary>
        public override void UpdateStatus()
        {
            if (Rungs.Any())
            {
                var rung = Rungs.First();
                // Error and CheckRequired map to Error, Information and Warning to Warning, and
                // anything else to OK.
                if (rung.RungStatus == MessageLevel.Error ||
                    rung.RungStatus == MessageLevel.CheckRequired)
                {
                    PouStatus = MessageLevel.Error;
                }
                else if (rung.RungStatus == MessageLevel.Information ||
                         rung.RungStatus == MessageLevel.Warning)
                {
                    PouStatus = MessageLevel.Warning;
                }
                else
                {
                    PouStatus = MessageLevel.OK;
                }
            }
        }
        #endregion
    }
}

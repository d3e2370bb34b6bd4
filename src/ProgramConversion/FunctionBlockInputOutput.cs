/*
 * Holds what a function block conversion produces: its IL operation list, its ladder entities and
 * two layout flags, which the constructor starts as empty lists and false.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public class FunctionBlockInputOutput
    {
        public List<ILOperation> OperationList { get; set; }
        public List<LadderEntity> LadderProgram { get; set; }
        public bool NeedMargin { get; set; }
        public bool HasSpaceUpstream { get; set; }

        public FunctionBlockInputOutput()
        {
            OperationList = new List<ILOperation>();
            LadderProgram = new List<LadderEntity>();
            NeedMargin = false;
            HasSpaceUpstream = false;
        }
    }
}

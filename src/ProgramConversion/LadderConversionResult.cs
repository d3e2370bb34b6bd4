/*
 * Holds the output of a ladder conversion: the produced ladder entities, whether an extra column
 * or a minimum column count is needed, and errors added on top of the base result.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public class LadderConversionResult : ConversionResult
    {
        private readonly IList<LadderEntity> _ladderEntities;

        public bool NeedExtraColumn { get; set; }

        public int MinColumnNeeded { get; set; }

        public IList<LadderEntity> LadderEntities
        {
            get { return _ladderEntities; }
        }

        public LadderConversionResult()
        {
            _ladderEntities = new List<LadderEntity>();
        }

        public void AddIlError(string errorMessage, int instructionLine = -1)
        {
            // Records the message in the inherited error list as an Error-level entry from the
            // Conversion source; the line number is -1 when the caller gives none.
            _errors.Add(new DebugMessageViewModelBase(errorMessage, instructionLine, MessageLevel.Error, MessageSource.Conversion, false));
        }
    }
}

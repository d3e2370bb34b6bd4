/*
 * Describes one changed program line as an instruction text, its line number, a modification type
 * and a progress value, for use as an online change entry.
 */
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff
{
    public class InstructionModification : IInstructionModification, Commissioning.OnlineProject.IEntityOnlineChange
    {
        private readonly int _line;
        private readonly ModificationProgress _progress;
        private ModificationType _modificationType;
        private string _instruction;

        public ModificationType Type
        {
            get { return _modificationType; }
            set { _modificationType = value; }
        }

        public int Line
        {
            get { return _line; }
        }

        public int LineOnPlc
        {
            // The PLC line is the same number as the program line.
            get { return Line; }
        }

        public string Instruction
        {
            get { return _instruction; }
            set { _instruction = value; }
        }

        public string BackupInstruction { get; set; }

        public ModificationProgress Progress
        {
            get { return _progress; }
        }

        public bool IsProgramValid
        {
            // Every instance reports its program as valid.
            get { return true; }
        }

        public InstructionModification(string instruction, int line, ModificationType modificationType, ModificationProgress modificationProgress = ModificationProgress.None)
        {
            _instruction = instruction;
            _modificationType = modificationType;
            _line = line;
            // Progress and line are fixed here, while the type and instruction can still be
            // changed afterwards; progress defaults to None.
            _progress = modificationProgress;
        }
    }
}

using System;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events
{
    /// <summary>
    /// Event arguments for the OnlineModification events from the controller :
    /// OnlineModificationProgression and OnlineModificationCompleted
    /// </summary>
    public class OnlineModificationEventArgs : EventArgs, IInstructionModification
    {
        /// <summary>
        /// Line number of the modification.
        /// </summary>
        private readonly int _line;

        /// <summary>
        /// Line number of the modification in the program on the PLC. (Generally ignored.)
        /// </summary>
        private readonly int _lineOnPlc;

        /// <summary>
        /// Code of the modification.
        /// </summary>
        private readonly string _instruction;

        /// <summary>
        /// Is the modification a create, update, or delete.
        /// </summary>
        private readonly ModificationType _type;

        /// <summary>
        /// Is the program valid.
        /// </summary>
        private readonly bool _isProgramValid;

        /// <summary>
        /// Encapsulates the information about a detected instruction modification.
        /// </summary>
        public OnlineModificationEventArgs(int line, int lineOnPlc, string instruction, ModificationType type, bool isProgramValid = true)
        {
            _line = line;
            _lineOnPlc = lineOnPlc;
            _type = type;
            _instruction = instruction;
            _isProgramValid = isProgramValid;
        }

        /// <summary>
        /// Line number of the modification.
        /// </summary>
        public int Line
        {
            get { return _line; }
        }

        /// <summary>
        /// Line number of the modification in the program on the PLC. (Generally ignored.)
        /// </summary>
        public int LineOnPlc
        {
            get { return _lineOnPlc; }
        }

        /// <summary>
        /// Code of the modification.
        /// </summary>
        public string Instruction
        {
            get { return _instruction; }
        }

        /// <summary>
        /// Code of the modification on the PLC. (Generally ignored.)
        /// </summary>
        public string BackupInstruction { get; set; }

        /// <summary>
        /// Progress state of the modification.
        /// </summary>
        public ModificationProgress Progress
        {
            // This always reports None regardless of the modification.
            get { return ModificationProgress.None; }
        }

        /// <summary>
        /// Is the modification a create, update, or delete.
        /// </summary>
        public ModificationType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Should the modification be cancelled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Is the program valid.
        /// </summary>
        public bool IsProgramValid
        {
            get { return _isProgramValid; }
        }
    }
}

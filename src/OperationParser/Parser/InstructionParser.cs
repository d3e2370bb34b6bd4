/*
 * Base class for instruction parsers. It holds the rung controller, the parser engine and the
 * project descriptor read from that engine. It also tracks the instruction type and POU type that
 * subclasses fill in. Callers use Run, which wraps the subclass's Run_ and returns its result
 * unchanged.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser
{
    /// <summary>
    /// Base class of all parser instruction.
    /// </summary>
    public abstract class InstructionParser : IInstructionParser, IDisposable
    {
        #region Readonly fields.
        /// <summary>
        /// Both fields are fixed at construction; the project descriptor is read from the engine
        /// once and reused for every run.
        /// </summary>
        protected readonly IInternalParserEngine _instructionParserEngine;
        protected readonly ProjectDescriptor _projectDescriptor;
        #endregion

        #region Abstract methods.
        protected abstract InstructionsParseResult Run_(bool useSymbol = false);

        public abstract void Dispose();
        #endregion

        #region Properties.
        public bool IsRunning
        {
            get;
            private set;
        }

        /// <summary>
        /// Derived parsers reset and combine InstructionType flags here during Run_.
        /// </summary>
        public InstructionType Type
        {
            get;
            protected set;
        }

        public IRungController RungController
        {
            get;
            private set;
        }

        /// <summary>
        /// Pou type.
        /// </summary>
        public IlLadderPouType PouType
        {
            get;
            protected set;
        }
        #endregion

        #region Constructor.
        protected InstructionParser(IRungController rungController, IInternalParserEngine instructionParserEngine)
        {
            RungController = rungController;
            _instructionParserEngine = instructionParserEngine;
            _projectDescriptor = _instructionParserEngine.ProjectDescriptor;
            // None marks the POU as unresolved; a derived parser can set it once and keep it
            // across runs.
            PouType = IlLadderPouType.None;
        }
        #endregion

        #region Public methods.
        public InstructionsParseResult Run(bool useSymbol = false)
        {
            // IsRunning is true only while Run_ executes, so reads made during Run_ see true.
            IsRunning = true;
            var result = Run_(useSymbol);
            IsRunning = false;

            return result;
        }
        #endregion
    }
}

/*
 * Parses the instruction that initializes indexed user-defined function block instances, and
 * expands it into compiled IL lines. Input comes from one of three sources chosen by the
 * constructor: an IL instruction line, a ladder view model rendered to IL, or a rung controller
 * with a raw expression string. Each run normalizes the expression and resolves the POU of the
 * owning rung. For INIT_INSTANCES, it then emits a guard followed by one assignment per instance
 * function block. When the source is an IL line, the compiled lines are stored back on its entity.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser
{
    public class InitIndexedUdfbInstructionParser : InstructionParser, IInitIndexedUdfbInstructionParser
    {
        #region Readonly fields.
        /// <summary>
        /// Only one of the view models or the rung controller is set, depending on the constructor
        /// used. The others stay null, and the methods test them in a fixed order.
        /// </summary>
        private readonly InstructionLineViewModel _instructionLineViewModel;
        private readonly LadderInitIndexedUdfbViewModel _ladderInitIndexedUdfbViewModel;

        private readonly IRungController _rungController;
        private readonly string _expression;
        #endregion

        #region Properties.
        /// <summary>
        /// Informs if the expression is handled or not
        /// </summary>
        public bool HasHandledExpression
        {
            get;
            private set;
        }
        #endregion

        #region Constructor.
        public InitIndexedUdfbInstructionParser(InstructionLineViewModel instructionLineViewModel,
            IInternalParserEngine instructionParserEngine)
            : base(instructionLineViewModel.ParentRung, instructionParserEngine)
        {
            _instructionLineViewModel = instructionLineViewModel;
        }

        public InitIndexedUdfbInstructionParser(LadderInitIndexedUdfbViewModel ladderInitIndexedUdfbViewModel,
            IInternalParserEngine instructionParserEngine)
            : base(ladderInitIndexedUdfbViewModel.ParentRung, instructionParserEngine)
        {
            _ladderInitIndexedUdfbViewModel = ladderInitIndexedUdfbViewModel;
        }

        /// <summary>
        /// The engine is fetched from the service locator here, because this path receives only the
        /// rung and the expression text.
        /// </summary>
        public InitIndexedUdfbInstructionParser(IRungController rungController,string expression)
            : base(rungController, ServiceLocator.Current.GetInstance<IInstructionParserEngine>() as IInternalParserEngine)
        {
            _rungController = rungController;
            _expression = expression;
        }
        #endregion

        #region Inherited methods.
        protected override InstructionsParseResult Run_(bool useSymbol = false)
        {
            // Any existing decomposition on the line entity is removed before parsing, since a
            // successful parse adds the new compiled lines to it.
            if (_instructionLineViewModel != null)
            {
                // Remove previous instructions if any
                _instructionLineViewModel.InstructionLineEntity.RemoveInitUdfbInstancesDecomposition();
            }
            return ParseInitUdfbInstances(useSymbol);
        }
        #endregion

        #region Private methods.

        private InstructionsParseResult ParseInitUdfbInstances(bool useSymbol)
        {
            // Type and HasHandledExpression are reset so that flags from an earlier run do not
            // carry into this one; Type is then built up with bitwise OR.
            Type = 0;
            HasHandledExpression = false;
            var result = new InstructionsParseResult();
            var expression = GetExpression(useSymbol);
            // Without a resolvable POU, the result is marked as an error, and the expression is
            // placed unchanged in all three instruction lists.
            if (false == AssignEntityToPou())
            {
                // invalid context of the instruction.
                Type |= InstructionType.Error;
                result.Success = false;
                result.RawInstructions.Add(expression);
                result.Instructions.Add(expression);
                result.CompiledInstructions.Add(expression);
                result.Type = Type;
                return result;
            }

            // Only text exactly equal to INIT_INSTANCES is recognized. Any other text still yields
            // a successful result, but with no compiled lines.
            if (expression == "INIT_INSTANCES")
            {
                Type |= InstructionType.InitUdfbInstances;
            }

            result.RawInstructions.Add(expression);
            result.Instructions.Add(expression);

            result.CompiledInstructions.AddRange(BuildCompiledInstructions(expression));

            result.Success = true;
            result.Type = Type;

            if (_instructionLineViewModel != null)
            {
                _instructionLineViewModel.InstructionLineEntity.AddInitUdfbInstancesDecompositionInstructions(result.CompiledInstructions);
            }

            // A ladder source always counts as handled; for the other sources this depends on
            // BuildCompiledInstructions having recognized the instruction.
            HasHandledExpression = HasHandledExpression || _ladderInitIndexedUdfbViewModel != null;
            return result;
        }

        private string GetExpression(bool useSymbol, bool replaceDisplayedAddress = true)
        {
            string expression;
            if (_instructionLineViewModel != null)
            {
                // Source precedence is the IL line first, then the ladder view model, then the raw
                // expression; a parser with none of them throws.
                expression = _instructionLineViewModel.InstructionLineEntity.InstructionLine.CleanInstruction();
            }
            else if (_ladderInitIndexedUdfbViewModel != null)
            {
                expression = _ladderInitIndexedUdfbViewModel.ToIL(false).CleanInstruction();
            }
            else if (_rungController != null)
            {
                expression = _expression.CleanInstruction();
            }
            else
            {
                throw new InvalidOperationException();
            }
            // The comparison with INIT_INSTANCES is made against this converted text.
            expression = expression.ApplyUpperCaseOnString(false);
            if (!replaceDisplayedAddress)
            {
                return expression;
            }
            return expression;
        }

        private bool AssignEntityToPou()
        {
            // PouType is kept on the parser, so the lookup runs only while no POU has been
            // resolved; later runs reuse the stored value.
            if (PouType == IlLadderPouType.None)
            {
                if (_ladderInitIndexedUdfbViewModel != null)
                {
                    // Each source gives the POU helper the id of the rung entity it belongs to.
                    PouType = MultiOperandHelper.AssignPou(_projectDescriptor, _ladderInitIndexedUdfbViewModel.ParentRung.Entity.Id);
                }
                else if (_instructionLineViewModel != null)
                {
                    PouType = MultiOperandHelper.AssignPou(_projectDescriptor, _instructionLineViewModel.ParentRung.Entity.Id);
                }
                else if (_rungController != null)
                {
                    PouType = MultiOperandHelper.AssignPou(_projectDescriptor, _rungController.Entity.Id);
                }
                else
                {
                    throw new InvalidOperationException();
                }
                // A lookup that still yields None means no POU was found for the rung, which the
                // caller reports as an error result.
                if (PouType == IlLadderPouType.None)
                {
                    // invalid context of the instruction.
                    return false;
                }
            }
            return true;
        }

        private IEnumerable<string> BuildCompiledInstructions(string expression)
        {
            List<string> instructions = new List<string>();

            // Compiled lines are produced only when the parse flagged the expression as
            // INIT_INSTANCES.
            if ((Type & InstructionType.InitUdfbInstances) == InstructionType.InitUdfbInstances)
            {
                int udfbPouCount = _projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.Count;
                int udfbMaxInstances = _projectDescriptor.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.UdfbInstanceMax;
                // The function block list must hold udfbMaxInstances entries for each UDFB POU,
                // read block by block. If the counts disagree, no lines are emitted, yet the
                // expression is still marked handled.
                if (_projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks.Count == udfbPouCount * udfbMaxInstances)
                {
                    // These first four lines form a guard condition on system bits %S13, %S0 and
                    // %S1, and they precede every assignment.
                    instructions.Add(string.Format("{0} {1}", "AND(", "%S13"));
                    instructions.Add(string.Format("{0} {1}", "OR", "%S0"));
                    instructions.Add(string.Format("{0} {1}", "OR", "%S1"));
                    instructions.Add(")");
                    // i steps by the block size. With 2 POUs and 3 instances each, the list has 6
                    // entries, and i takes 0 and 3, covering entries 0 to 2 and 3 to 5.
                    for (int i = 0; i < udfbPouCount * udfbMaxInstances; i += udfbMaxInstances)
                    {//For each UDFB
                        IEnumerable<UserDefineFunctionBlock> udfbs = _projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks
                                                                        .Skip(i)
                                                                        .Take(udfbMaxInstances);
                        // Only the last used instance in the block matters, because its Index sets
                        // how far the loop below goes.
                        UserDefineFunctionBlock udfb = udfbs
                            .Where(udf => udf.Used)
                            .LastOrDefault();

                        if (udfb != null)
                        {
                            // Index is used as a position inside the block, so every instance up
                            // to the last used one is initialized, whether used or not. For
                            // example, if the last used entry has Index 1, positions 0 and 1 are
                            // emitted.
                            for (int instance = 0; instance <= udfb.Index; instance++)
                            {
                                var instanceUfb = udfbs.ElementAt(instance);
                                // Each instance function block yields one line that assigns its
                                // InstanceIndex to the address of its indexed object, formatted
                                // with the invariant culture.
                                foreach (var instanceFb in instanceUfb.InstanceFunctionBlocks)
                                {
                                    //Generate instance initialization
                                    instructions.Add(string.Format(CultureInfo.InvariantCulture, "[ {0} := {1} ]",
                                                               instanceFb.IndexedUserFunctionObject.Address, instanceFb.InstanceIndex));
                                }
                            }
                        }
                    }
                }

                // Set whenever the expression was recognized, whether or not any lines were
                // emitted.
                HasHandledExpression = true;
            }
            return instructions;
        }
        #endregion

        public override void Dispose()
        {
        }
    }
}

/*
 * Turns ladder entities into graph nodes, building at most one node per grid cell and handing back
 * that same node on every later request for the cell. The cell's row and column form a string key
 * into a per-instance dictionary, and that dictionary is the only state the factory keeps. When a
 * cell has no node yet, the element type picks the node kind. Function block pins come from one of
 * three places: a block instance built by the function block manager, fixed static pin tables, or
 * the current project's user-defined block definitions. A node can be fetched with the read-only
 * lookup only after the create call has made it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph.Node;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph
{
    /// <summary>
    /// Each instance keeps its own cache, so two factories built over the same program give
    /// distinct node objects for the same cell.
    /// </summary>
    public class ProgramNodeFactory
    {
        /// <summary>
        /// Maps the "row_column" key to the node made for that cell. Entries are only added, never
        /// replaced or removed.
        /// </summary>
        private readonly Dictionary<string, ProgramNode> _registeredEntities;

        public ProgramNodeFactory()
        {
            _registeredEntities = new Dictionary<string, ProgramNode>();
        }

        /// <summary>
        /// Returns the cached node when the cell's key is already present; otherwise it builds a
        /// node, stores it, and returns it.
        /// </summary>
        public ProgramNode GetOrCreateNode(LadderEntity entity)
        {
            string id = GetId(entity);
            ProgramNode node;
            // The cache is keyed by position alone, so a later entity at the same row and column
            // gets the first node, whatever its element type or descriptor.
            if (_registeredEntities.ContainsKey(id))
            {
                node = _registeredEntities[id];
            }
            else
            {
                // The function block manager is asked first, so any type it claims is built here
                // and never reaches the switch below, even if the switch also lists that type.
                if (FunctionBlockFactoryManager.Instance.IsFunctionBlock(entity.ElementType))
                {
                    var fb = FunctionBlockFactoryManager.Instance.CreateSingle(entity.ElementType);
                    // Pin names are the visible names of a freshly created block instance, kept in
                    // the order its Inputs and Outputs collections give them.
                    node = new FunctionBlockNode(id, entity.Descriptor, entity.ElementType, fb.Inputs.Select(item => item.VisibleName).ToList(), fb.Outputs.Select(item => item.VisibleName).ToList());
                }
                else
                {
                    switch (entity.ElementType)
                    {
                        case ProgramElementTypes.ContactNO:
                        case ProgramElementTypes.ContactNC:
                        case ProgramElementTypes.BlockConnection:
                        case ProgramElementTypes.CoilNotConservedReset:
                        case ProgramElementTypes.CoilNOToCoilNC:
                        case ProgramElementTypes.CoilNotConservedSet:
                        case ProgramElementTypes.CoilNO:
                        case ProgramElementTypes.CoilNC:
                        case ProgramElementTypes.SetCoil:
                        case ProgramElementTypes.ResetCoil:
                        case ProgramElementTypes.CoilRE:
                        case ProgramElementTypes.CoilFE:
                        case ProgramElementTypes.ContactFE:
                        case ProgramElementTypes.ContactRE:
                        case ProgramElementTypes.ContactNOToContactNC:
                        case ProgramElementTypes.CoilPulseSet:
                        case ProgramElementTypes.CoilPulseReset:
                        case ProgramElementTypes.CoilPulseFe:
                        case ProgramElementTypes.CoilPulseRe:
                        case ProgramElementTypes.CoilRemove:
                        case ProgramElementTypes.CoilCreate:
                        case ProgramElementTypes.CoilInsert:
                        case ProgramElementTypes.CoilInvert:
                        case ProgramElementTypes.CoilNoToSet:
                        case ProgramElementTypes.CoilNoToReset:
                        case ProgramElementTypes.CoilNcToSet:
                        case ProgramElementTypes.CoilNcToReset:
                        case ProgramElementTypes.CoilNcToPosR:
                        case ProgramElementTypes.CoilNcToNegR:
                        case ProgramElementTypes.CoilNoToPosR:
                        case ProgramElementTypes.CoilNoToNegR:
                        case ProgramElementTypes.CoilToSetDominant:
                        case ProgramElementTypes.CoilToSetDominantNot:
                        case ProgramElementTypes.CoilToResetDominant:
                        case ProgramElementTypes.CoilToResetDominantNot:
                        case ProgramElementTypes.CoilNOTNoToSet:
                        case ProgramElementTypes.CoilNOTNoToReset:
                        case ProgramElementTypes.CoilNOTNcToSet:
                        case ProgramElementTypes.CoilNOTNcToReset:
                        case ProgramElementTypes.Source_JUMP:
                            // All contact and coil variants, the jump coil too, share one node
                            // kind; the element type passed in keeps them apart.
                            node = new ContactOrCoilNode(id, entity.Symbol, entity.Descriptor, entity.ElementType);
                            break;
                        // Comparison and operation blocks carry only their expression; unlike
                        // contacts and coils, no descriptor or element type is passed.
                        case ProgramElementTypes.ComparisonBlock:
                            node = new ComparisonNode(id, entity.ComparisonExpression);
                            break;
                        case ProgramElementTypes.OperationBlock:
                            node = new OperationNode(id, entity.OperationExpression);
                            break;
                        // For these built-in blocks the pin lists come from the two helpers below.
                        // Each helper throws for a type it does not list, so a type added here
                        // must also be added to both helpers.
                        case ProgramElementTypes.RegisterBlock:
                        case ProgramElementTypes.CounterBlock:
                        case ProgramElementTypes.FastCounterBlock:
                        case ProgramElementTypes.FrequencyGeneratorBlock:
                        case ProgramElementTypes.HighSpeedCounterBlock:
                        case ProgramElementTypes.MessageBlock:
                        case ProgramElementTypes.ShiftBitRegisterBlock:
                        case ProgramElementTypes.StepCounterBlock:
                        case ProgramElementTypes.TimerBlock:
                        case ProgramElementTypes.PulseBlock:
                        case ProgramElementTypes.PulseWidthModulationBlock:
                        case ProgramElementTypes.DrumBlock:
                            node = new FunctionBlockNode(id, entity.Descriptor, entity.ElementType, GetFunctionBlockInputs(entity.ElementType), GetFunctionBlockOutputs(entity.ElementType));
                            break;
                        case ProgramElementTypes.UserFunctionBlock:
                            // User-defined blocks are resolved against the project that the
                            // service locator's context holds at call time, not at factory
                            // construction.
                            var udfbs = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks;
                            // The match uses an exact string comparison of the POU name against
                            // the entity's element name. If several definitions share the name,
                            // the first one in the collection wins.
                            var udfb = udfbs.FirstOrDefault(udfb1 => udfb1.UserDefineFunctionPouName.Equals(entity.ElementName));
                            if (udfb != null)
                            {
                                // Pin names here are the definition's declared input and output
                                // names, not visible names as in the manager branch.
                                var inputs = udfb.Inputs.Select(input => input.Name).ToList();
                                var outputs = udfb.Outputs.Select(input => input.Name).ToList();
                                node = new FunctionBlockNode(id, entity.Descriptor, entity.ElementType, inputs, outputs);
                            }
                            else
                            {
                                // With no matching definition, the node still gets built, with a
                                // one-entry input list and no outputs, so graph construction can
                                // continue.
                                node = new FunctionBlockNode(id, entity.Descriptor, entity.ElementType, new List<string>
                                                                                                        {
                                                                                                            string.Empty
                                                                                                        }, new List<string>());
                            }
                            break;
                        default:
                            // Because this throws before registration, no entry is stored for the
                            // cell, and a repeat call for it throws again.
                            throw new NotSupportedException("This kind of element is not supported");
                    }
                }
                // Registration happens only after a node was built successfully. The ContainsKey
                // check above keeps Add from meeting a duplicate key.
                _registeredEntities.Add(id, node);
            }
            return node;
        }

        /// <summary>
        /// Joins row and column with an underscore. For example, row 12 and column 3 give "12_3",
        /// while row 1 and column 23 give "1_23"; without the separator both would read "123" and
        /// share one node.
        /// </summary>
        private static string GetId(LadderEntity entity)
        {
            return entity.Row + "_" + entity.Column;
        }

        /// <summary>
        /// Lookup only: this never creates a node and returns null for a cell that GetOrCreateNode
        /// has not yet handled.
        /// </summary>
        public ProgramNode GetProgramNode(LadderEntity entity)
        {
            string id = GetId(entity);
            if (_registeredEntities.ContainsKey(id))
            {
                return _registeredEntities[id];
            }
            return null;
        }

        /// <summary>
        /// Gives the input pin names for each built-in block type in the constructor switch. The
        /// twelve cases here match the twelve block types listed there.
        /// </summary>
        private static IList<string> GetFunctionBlockInputs(ProgramElementTypes fbType)
        {
            // Three pulse-train types share one owning class but each has its own input list.
            switch (fbType)
            {
                case ProgramElementTypes.PulseWidthModulationBlock:
                    return PulseTrainOutput.PulseWidthModulationInputs;
                case ProgramElementTypes.TimerBlock:
                    return TimerTM.TimerInputs;
                case ProgramElementTypes.DrumBlock:
                    return Drum.DrumInputs;
                case ProgramElementTypes.PulseBlock:
                    return PulseTrainOutput.PulseInputs;
                case ProgramElementTypes.MessageBlock:
                    return MessageBlock.MessageBlockInputs;
                case ProgramElementTypes.FastCounterBlock:
                    return FastCounter.FastCounterInputs;
                case ProgramElementTypes.RegisterBlock:
                    return Register.RegisterInputs;
                case ProgramElementTypes.ShiftBitRegisterBlock:
                    return ShiftBitRegister.ShiftBitRegisterInputs;
                case ProgramElementTypes.StepCounterBlock:
                    return StepCounter.StepCounterInputs;
                case ProgramElementTypes.CounterBlock:
                    return Counter.CounterInputs;
                case ProgramElementTypes.HighSpeedCounterBlock:
                    return HighSpeedCounter.HighSpeedCounterInputs;
                case ProgramElementTypes.FrequencyGeneratorBlock:
                    return PulseTrainOutput.FrequencyGeneratorInputs;
                default:
                    throw new NotSupportedException("This kind of FB is not supported");
            }
        }

        /// <summary>
        /// Mirrors the input helper case for case, giving output pin names. Any type added to one
        /// helper needs the same case here, or node creation throws.
        /// </summary>
        private static IList<string> GetFunctionBlockOutputs(ProgramElementTypes fbType)
        {
            // As with inputs, the pulse-train types return separate output lists from the same
            // class.
            switch (fbType)
            {
                case ProgramElementTypes.PulseWidthModulationBlock:
                    return PulseTrainOutput.PulseWidthModulationOutputs;
                case ProgramElementTypes.TimerBlock:
                    return TimerTM.TimerOutputs;
                case ProgramElementTypes.DrumBlock:
                    return Drum.DrumOutputs;
                case ProgramElementTypes.PulseBlock:
                    return PulseTrainOutput.PulseOutputs;
                case ProgramElementTypes.MessageBlock:
                    return MessageBlock.MessageBlockOutputs;
                case ProgramElementTypes.FastCounterBlock:
                    return FastCounter.FastCounterOutputs;
                case ProgramElementTypes.RegisterBlock:
                    return Register.RegisterOutputs;
                case ProgramElementTypes.ShiftBitRegisterBlock:
                    return ShiftBitRegister.ShiftBitRegisterOutputs;
                case ProgramElementTypes.StepCounterBlock:
                    return StepCounter.StepCounterOutputs;
                case ProgramElementTypes.CounterBlock:
                    return Counter.CounterOutputs;
                case ProgramElementTypes.HighSpeedCounterBlock:
                    return HighSpeedCounter.HighSpeedCounterOutputs;
                case ProgramElementTypes.FrequencyGeneratorBlock:
                    return PulseTrainOutput.FrequencyGeneratorOutputs;
                default:
                    throw new NotSupportedException("This kind of FB is not supported");
            }
        }
    }
}

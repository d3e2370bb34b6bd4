/*
 * Checks which operand types a ladder contact or coil may use, and searches the user-function call
 * graph held in _udfCalls for call cycles and over-deep nesting. The call graph is keyed by the
 * calling POU, then by the IL line or ladder element that makes the call, and lists the
 * user-function POUs called from there. LookForInfiniteLoops walks that graph depth-first through
 * LookForInfiniteLoopInNode and posts any cycle as a debug message on the offending rung. Only
 * when no cycle is found does it hand the graph to the parser engine to compute call depth.
 * ComputeUdfCompilatorAddress runs address allocation separately and reports a failure as a debug
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.LadderILViewModelBase;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program.AddressComputation;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    public partial class ProgramValidationService : IProgramValidationService
    {
        /// <summary>
        /// Returns whether an operand type may be read by a contact; isEdge marks a rising or
        /// falling edge contact. Discrete inputs and memory bits accept both plain and edge
        /// contacts. Outputs, system bits, indexed bits, Grafcet steps and word bit extractions
        /// accept only a plain contact. Double and float bit extractions, whole words, indexes and
        /// expressions are rejected, and so is any type not listed.
        /// </summary>
        private static bool IsValidForContact(SimpleOperandType descriptorType, bool isEdge)
        {
            switch (descriptorType)
            {
                case SimpleOperandType.DiscretInput:
                case SimpleOperandType.MemoryBit:
                    return true;

                case SimpleOperandType.DiscretOutput:
                case SimpleOperandType.DigitalInputIoScanner:
                case SimpleOperandType.DigitalOutputIoScanner:
                case SimpleOperandType.SystemBit:
                case SimpleOperandType.MemoryBitIndex:
                    return !isEdge;

                case SimpleOperandType.GrafcetStep:
                    return !isEdge;

                case SimpleOperandType.MemoryWordBitExtraction:
                case SimpleOperandType.AnalogInputBitExtraction:
                case SimpleOperandType.AnalogOutputBitExtraction:
                case SimpleOperandType.AnalogIoStatusBitExtraction:
                case SimpleOperandType.ConstantWordBitExtraction:
                case SimpleOperandType.SystemWordBitExtraction:
                case SimpleOperandType.InputAssemblyBitExtraction:
                case SimpleOperandType.OutputAssemblyBitExtraction:
                case SimpleOperandType.InputRegisterBitExtraction:
                case SimpleOperandType.HoldingRegisterBitExtraction:
                case SimpleOperandType.RegisterInputIoScannerExtraction:
                case SimpleOperandType.RegisterOutputIoScannerExtraction:
                case SimpleOperandType.UserFunctionParamWordBitExtraction:
                case SimpleOperandType.UserFunctionVarWordBitExtraction:
                case SimpleOperandType.UserFunctionRetWordBitExtraction:
                    return !isEdge;

                case SimpleOperandType.MemoryDoubleBitExtraction:
                case SimpleOperandType.MemoryFloatBitExtraction:
                    return false;

                case SimpleOperandType.MemoryWordIndex:
                case SimpleOperandType.MemoryDoubleWordIndex:
                case SimpleOperandType.MemoryFloatWordIndex:
                case SimpleOperandType.ConstantWordIndex:
                case SimpleOperandType.ConstantDoubleWordIndex:
                case SimpleOperandType.ConstantFloatWordIndex:
                case SimpleOperandType.ArithmeticExpression:
                case SimpleOperandType.FastCounterFunctionBlockDoubleValue:
                case SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue:
                case SimpleOperandType.PulseFunctionBlockDoubleValue:
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Returns whether an operand type may be written by a coil; isSet marks a set coil and
        /// item is the ladder element being checked. Branches that read item.IsGrafcet need a
        /// non-null item. Writable bits and extractions are allowed only outside Grafcet elements.
        /// A Grafcet step is allowed for a set coil or inside a Grafcet element. Read-only sources
        /// such as analog inputs, constants and input assemblies are rejected, and so is any
        /// unlisted type.
        /// </summary>
        private static bool IsValidForCoil(SimpleOperandType descriptorType, bool isSet, DeviceBasedLadderElementViewModel item)
        {
            switch (descriptorType)
            {
                case SimpleOperandType.DiscretOutput:
                case SimpleOperandType.MemoryBit:
                case SimpleOperandType.DigitalOutputIoScanner:
                    return !item.IsGrafcet;

                case SimpleOperandType.SystemBit:
                case SimpleOperandType.MemoryBitIndex:
                    return !item.IsGrafcet;

                case SimpleOperandType.GrafcetStep:
                    return isSet || item.IsGrafcet;

                case SimpleOperandType.MemoryWordBitExtraction:
                case SimpleOperandType.AnalogOutputBitExtraction:
                case SimpleOperandType.SystemWordBitExtraction:
                case SimpleOperandType.OutputAssemblyBitExtraction:
                case SimpleOperandType.InputRegisterBitExtraction:
                case SimpleOperandType.RegisterOutputIoScannerExtraction:
                case SimpleOperandType.UserFunctionParamWordBitExtraction:
                case SimpleOperandType.UserFunctionVarWordBitExtraction:
                case SimpleOperandType.UserFunctionRetWordBitExtraction:
                    return !item.IsGrafcet;

                case SimpleOperandType.AnalogInputBitExtraction:
                case SimpleOperandType.AnalogIoStatusBitExtraction:
                case SimpleOperandType.ConstantWordBitExtraction:
                case SimpleOperandType.InputAssemblyBitExtraction:
                case SimpleOperandType.HoldingRegisterBitExtraction:
                    return false;

                case SimpleOperandType.MemoryDoubleBitExtraction:
                case SimpleOperandType.MemoryFloatBitExtraction:
                    return false;

                case SimpleOperandType.MemoryWordIndex:
                case SimpleOperandType.MemoryDoubleWordIndex:
                case SimpleOperandType.MemoryFloatWordIndex:
                case SimpleOperandType.ConstantWordIndex:
                case SimpleOperandType.ConstantDoubleWordIndex:
                case SimpleOperandType.ConstantFloatWordIndex:
                case SimpleOperandType.RegisterInputIoScannerExtraction:
                case SimpleOperandType.ArithmeticExpression:
                case SimpleOperandType.FastCounterFunctionBlockDoubleValue:
                case SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue:
                case SimpleOperandType.PulseFunctionBlockDoubleValue:
                    return false;
            }

            return false;
        }

        public void LookForInfiniteLoops()
        {
            // Skips the whole check when validation is switched off or the parser engine reports
            // an upload, so messages are neither cleared nor posted.
            if (DisableLoopValidation || DisableValidation || ServiceLocator.Current.GetInstance<IInstructionParserEngine>().IsUpload)
            {
                return;
            }

            // Clears earlier loop messages first, so that each run reports only cycles present in
            // the current graph.
            _debugMessageService.ClearInfiniteLoopMessages();

            bool isValid = true;

            // Each entry is a caller POU; each call site inside it lists the user functions it
            // calls. A callee with no entry of its own calls nothing and cannot start a cycle, so
            // it is skipped.
            foreach (var udfCallPerParent in _udfCalls)
            {
                IlLadderPou parentPou = udfCallPerParent.Key;

                foreach (var udfCalls in udfCallPerParent.Value)
                {
                    ILadderIlViewModelBase ilOrLadderViewModel = udfCalls.Key;

                    foreach (var userFunctionPou in udfCalls.Value)
                    {
                        if (_udfCalls.ContainsKey(userFunctionPou))
                        {
                            foreach (var subUdfCalls in _udfCalls[userFunctionPou].Values)
                            {
                                // The walk starts with the callee as the only visited node. The
                                // break leaves only the current callee's lists, so other call
                                // sites are still checked and each cycle found gets its own
                                // message.
                                if (LookForInfiniteLoopInNode(parentPou, ilOrLadderViewModel, subUdfCalls, new List<UserFunctionPou> { userFunctionPou }, true))
                                {
                                    isValid = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (isValid)
            {
                // Depth computation runs only on a graph without cycles, since a cycle found here
                // makes isValid false.
                ServiceLocator.Current.GetInstance<IInstructionParserEngine>().ComputeMultiFbDepth(_udfCalls);
            }
        }

        /// <summary>
        /// Checks each callee in subUdfCalls against the chain in visitedUserFunctionPous and
        /// recurses into callees that call further functions. Returns true at the first problem
        /// found, after posting its message; returns false when every branch ends in a leaf.
        /// </summary>
        private bool LookForInfiniteLoopInNode(IlLadderPou parentPou, ILadderIlViewModelBase ilOrLadderViewModel,
                                               List<UserFunctionPou> subUdfCalls, List<UserFunctionPou> visitedUserFunctionPous,
                                               bool isFirstCall)
        {
            foreach (UserFunctionPou userFunctionPou in subUdfCalls)
            {
                // A direct loop is the first-level callee being the caller itself, matched by Id;
                // for example, parent P calls A and A calls P.
                bool isError = isFirstCall && parentPou.Id == userFunctionPou.Id;
                // An indirect loop is a callee already on the chain, such as A calling B and B
                // calling A.
                bool isError2 = visitedUserFunctionPous.Contains(userFunctionPou);
                bool isValid = !_udfCalls.ContainsKey(userFunctionPou);
                // Depth counts the chain. It starts at [A] on the first call, and each recursion
                // adds one POU. For P calling A, B, C, D, E and F, F is examined with chain
                // [A,B,C,D,E]; the count of 5 reports it whether or not F calls anything.
                bool isMaxDepthReached = !isFirstCall && visitedUserFunctionPous.Count() >= 5;

                if (isError || isError2 || isMaxDepthReached)
                {
                    string errorMesage;
                    if (isError)
                    {
                        errorMesage = LocalizationResources.DirectInfiniteLoopRisk;
                    }
                    else if (isError2)
                    {
                        // The message traces the cycle, such as "A => B => A" for chain [A,B] and
                        // callee A.
                        List<string> errorList = visitedUserFunctionPous.Select(visitedUdf => visitedUdf.Name).ToList();
                        errorList.Add(userFunctionPou.Name);
                        errorMesage = string.Format(LocalizationResources.IndirectInfiniteLoopRisk, string.Join(" => ", errorList));
                    }
                    else
                    {
                        errorMesage = string.Format(LocalizationResources.UdfCallMaxDepthReached, 5);
                    }

                    // The message is attached to the call site that started the walk, not to the
                    // function where the cycle closes. Nothing is posted when the call site has no
                    // rung.
                    if (ilOrLadderViewModel != null && ilOrLadderViewModel.ParentRung != null)
                    {
                        InstructionLineViewModel ilLineViewModle = ilOrLadderViewModel as InstructionLineViewModel;
                        // An IL line gets a message only while its rung is shown as IL, located by
                        // the line's serial number.
                        if (ilLineViewModle != null && !ilLineViewModle.ParentRung.IsLadderSelected)
                        {
                            _debugMessageService.AddInstructionMessages(ilLineViewModle.ParentRung, new List<DebugMessageViewModelBase>()
                            {
                                new DebugMessageViewModelBase(errorMesage, ilLineViewModle.SerialNumber, MessageLevel.Error, MessageSource.InfiniteLoop, true, false, true)
                            });
                        }

                        LadderElementViewModel ladderElementViewModel = ilOrLadderViewModel as LadderElementViewModel;
                        // A ladder element gets a message only while its rung is shown as ladder.
                        if (ladderElementViewModel != null && ladderElementViewModel.ParentRung.IsLadderSelected)
                        {
                            _debugMessageService.AddLadderMessage(ladderElementViewModel.ParentRung, new DebugMessageViewModelBase(errorMesage, ladderElementViewModel, MessageLevel.Error, MessageSource.InfiniteLoop, true, false, true));
                        }
                    }

                    return true;
                }

                // A callee absent from the graph is a leaf and needs no recursion.
                if (isValid)
                {
                    continue;
                }

                if (_udfCalls.ContainsKey(userFunctionPou))
                {
                    // A fresh list is built for each branch, so sibling branches do not see each
                    // other's visited nodes.
                    List<UserFunctionPou> subSubUdfCalls = new List<UserFunctionPou>(visitedUserFunctionPous) { userFunctionPou };
                    foreach (var subSubUdfCall in _udfCalls[userFunctionPou].Values)
                    {
                        if (LookForInfiniteLoopInNode(parentPou, ilOrLadderViewModel, subSubUdfCall, subSubUdfCalls, false))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public void ComputeUdfCompilatorAddress(ProjectDescriptor projectDescriptor, bool doValidation)
        {
            // Old address messages are cleared only when validation is requested; otherwise
            // messages from an earlier run stay.
            if (doValidation)
            {
                _debugMessageService.ClearUdfCompiledAddressesMessages();
            }

            // Runs the address allocation on the project descriptor; only its failure flag is used
            // here.
            AddressCompilationResult addressCompilationResult = UdfCompilatorAddressComputer.Execute(projectDescriptor);
            
            if (addressCompilationResult.IsFailed)
            {
                if (doValidation)
                {

                    // Without validation a failed allocation posts no message, and the method
                    // returns without signalling the failure.
                    DebugMessageViewModel debugMessageViewModel = new DebugMessageViewModel(
                       new DebugMessageViewModelBase(LocalizationResources.NotEnoughUdfUdfbMemory, "0", MessageLevel.Error, MessageSource.UdfCompiledAddresses, false));
                    _debugMessageService.AddMessage(debugMessageViewModel);
                }
            }
        }
    } 
}

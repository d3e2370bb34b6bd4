/*
 * Assigns compiled addresses to user function objects in the original way, without per-POU slicing
 * of blocks or trimming of unused ones. It addresses user function POU objects first, then each
 * function block POU's internal objects, templates, inputs and outputs, then each user defined
 * function block. Blocks past their POU's last allocated index have their addresses nulled in the
 * same pass that addresses the rest.
 */
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program.AddressComputation
{
    using Helpers;
    using System.Collections.Generic;

    internal class OriginalAddressComputer : UdfCompilatorAddressComputer
    {
        public override void ComputeProjectAddresses(ProjectDescriptor projectDescriptor)
        {
            foreach (var userFunctionPou in projectDescriptor.SoftwareConfiguration.UserFunctionPous)
            {
                foreach (var userFunctionObject in userFunctionPou.UserFunctionObjects)
                {
                    SetCompiledAddressAndCheckLimitation(userFunctionObject);
                }
            }

            // Each POU's four object groups are addressed together before moving to the next POU,
            // whereas the indexed computer runs each group across all POUs first; where groups
            // share a counter, the resulting indices differ.
            foreach (var userFunctionBlockPou in projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous)
            {
                foreach (var userFunctionObject in userFunctionBlockPou.UserFunctionObjects)
                {
                    SetCompiledAddressAndCheckLimitation(userFunctionObject);
                }

                foreach (var templateFunctionBlock in userFunctionBlockPou.TemplateFunctionBlocks)
                {
                    SetCompiledAddressAndCheckLimitation(templateFunctionBlock.IndexedUserFunctionObject);
                }

                foreach (var inputObject in userFunctionBlockPou.InputObjects)
                {
                    SetCompiledAddressAndCheckLimitation(inputObject);
                }

                foreach (var outputObject in userFunctionBlockPou.OutputObjects)
                {
                    SetCompiledAddressAndCheckLimitation(outputObject);
                }
            }

            {
                // Last allocated index per POU id, used to decide which blocks keep addresses.
                IDictionary<Guid, int> lastAllocatedIndexes = UserDefinedFunctionBlockHelper.LastAllocatedIndexes(
                projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks);

                foreach (var udfBlock in projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks)
                {
                    // With a last allocated index of 2, block 3 is cleared and blocks 0 to 2 are
                    // addressed; a POU id missing from the dictionary clears all its blocks.
                    if (!lastAllocatedIndexes.ContainsKey(udfBlock.UserDefineFunctionPouId)
                        || lastAllocatedIndexes[udfBlock.UserDefineFunctionPouId] < udfBlock.Index)
                    {
                        foreach (var userFunctionObject in udfBlock.UserFunctionObjects)
                            userFunctionObject.CompiledAddress = null;

                        foreach (var instanceFunctionBlock in udfBlock.InstanceFunctionBlocks)
                            instanceFunctionBlock.IndexedUserFunctionObject.CompiledAddress = null;

                        foreach (var inputObject in udfBlock.InputObjects)
                            inputObject.CompiledAddress = null;

                        foreach (var outputObject in udfBlock.OutputObjects)
                            outputObject.CompiledAddress = null;
                    }
                    else
                    {
                        // Kept blocks are addressed one at a time, each fully before the next, so
                        // their indices follow the list order of UserDefineFunctionBlocks.
                        foreach (var userFunctionObject in udfBlock.UserFunctionObjects)
                        {
                            SetCompiledAddressAndCheckLimitation(userFunctionObject);
                        }

                        foreach (var instanceFunctionBlock in udfBlock.InstanceFunctionBlocks)
                        {
                            SetCompiledAddressAndCheckLimitation(instanceFunctionBlock.IndexedUserFunctionObject);
                        }

                        foreach (var inputObject in udfBlock.InputObjects)
                        {
                            SetCompiledAddressAndCheckLimitation(inputObject);
                        }

                        foreach (var outputObject in udfBlock.OutputObjects)
                        {
                            SetCompiledAddressAndCheckLimitation(outputObject);
                        }
                    }
                }
            }
        }
    }
}

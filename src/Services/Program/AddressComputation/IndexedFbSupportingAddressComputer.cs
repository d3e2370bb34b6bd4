/*
 * Assigns compiled addresses to user function objects for projects that support indexed function
 * blocks. It addresses user function POU objects first, then clears blocks past their last
 * allocated index, then addresses inputs, outputs and internal objects across all function block
 * POUs and uncleared blocks, and finishes with template and instance objects. The base class hands
 * out consecutive indices per counter, so this pass order decides each object's address.
 */
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program.AddressComputation
{
    internal class IndexedFbSupportingAddressComputer : UdfCompilatorAddressComputer
    {
        #region Members

        /// <summary>
        /// Set by ComputeProjectAddresses and read by both properties below, so every other method
        /// must run after it is assigned.
        /// </summary>
        private ProjectDescriptor _projectDescriptor;

        /// <summary>
        /// Blocks whose addresses were nulled in ClearUnusedUdfb; every later pass filters them out
        /// so they stay unaddressed.
        /// </summary>
        private HashSet<UserDefineFunctionBlock> _clearedBlocks = new HashSet<UserDefineFunctionBlock>();

        private SoftwareConfiguration SoftwareConfiguration { get { return _projectDescriptor.SoftwareConfiguration; } }

        /// <summary>
        /// Maximum instances per function block POU, read from the CPU technical configuration on
        /// each access; it sizes the slice of blocks each POU owns in ComputeTemplateFunctionBlocs.
        /// </summary>
        private int UdfbInstanceMax
        {
            get
            {
                return
                    _projectDescriptor.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.UdfbInstanceMax;
            }
        }
        #endregion

        #region Methods

        public override void ComputeProjectAddresses(ProjectDescriptor projectDescriptor)
        {
            if (projectDescriptor == null)
            {
                throw new ArgumentNullException("projectDescriptor");
            }

            _projectDescriptor = projectDescriptor;

            // Clearing must finish before the block passes run, because those passes filter on
            // _clearedBlocks.
            ComputeUserDefineFunction();
            ClearUnusedUdfb();
            ComputeUserDefineFunctionBlocks();
        }

        private void ComputeUserDefineFunction()
        {
            foreach (var userFunctionPou in SoftwareConfiguration.UserFunctionPous)
            {
                foreach (var userFunctionObject in userFunctionPou.UserFunctionObjects)
                {
                    SetCompiledAddressAndCheckLimitation(userFunctionObject);
                }
            }
        }

        private void ClearUnusedUdfb()
        {
            IDictionary<Guid, int> lastAllocatedIndexes = UserDefinedFunctionBlockHelper.LastAllocatedIndexes(
                SoftwareConfiguration.UserDefineFunctionBlocks);
            // Reset so that blocks cleared by an earlier call on this instance are not skipped
            // again.
            _clearedBlocks = new HashSet<UserDefineFunctionBlock>();

            foreach (var udfBlock in SoftwareConfiguration.UserDefineFunctionBlocks)
            {
                // A block is kept when its POU id has a last allocated index at or above the
                // block's index. With a last allocated index of 2, blocks indexed 0 to 2 are kept
                // and block 3 is cleared; a POU id missing from the dictionary clears all its
                // blocks.
                if (lastAllocatedIndexes.ContainsKey(udfBlock.UserDefineFunctionPouId)
                && lastAllocatedIndexes[udfBlock.UserDefineFunctionPouId] >= udfBlock.Index)
                    continue;

                // Clearing nulls the address of every object in the block, including each
                // instance's indexed object, rather than leaving an earlier value in place.
                _clearedBlocks.Add(udfBlock);
                foreach (var userFunctionObject in udfBlock.UserFunctionObjects)
                    userFunctionObject.CompiledAddress = null;

                foreach (var instanceFunctionBlock in udfBlock.InstanceFunctionBlocks)
                    instanceFunctionBlock.IndexedUserFunctionObject.CompiledAddress = null;

                foreach (var inputObject in udfBlock.InputObjects)
                    inputObject.CompiledAddress = null;

                foreach (var outputObject in udfBlock.OutputObjects)
                    outputObject.CompiledAddress = null;
            }
        }

        private void ComputeUserDefineFunctionBlocks()
        {
            ComputeInputObjects();
            ComputeOutputObjects();
            ComputeUserFunctionObjects();
            ComputeTemplateFunctionBlocs();
        }
        private void ComputeInputObjects()
        {
            foreach (var userFunctionBlockPou in SoftwareConfiguration.UserFunctionBlockPous)
            {
                ComputeAllAndCheckLimitations(userFunctionBlockPou.InputObjects);
            }
            foreach (var udfBlock in SoftwareConfiguration.UserDefineFunctionBlocks.Where(b => !_clearedBlocks.Contains(b)))
            {
                ComputeAllAndCheckLimitations(udfBlock.InputObjects);
            }
        }
        private void ComputeOutputObjects()
        {
            foreach (var userFunctionBlockPou in SoftwareConfiguration.UserFunctionBlockPous)
            {
                ComputeAllAndCheckLimitations(userFunctionBlockPou.OutputObjects);
            }

            foreach (var udfBlock in SoftwareConfiguration.UserDefineFunctionBlocks.Where(b => !_clearedBlocks.Contains(b)))
            {
                ComputeAllAndCheckLimitations(udfBlock.OutputObjects);
            }
        }
        private void ComputeUserFunctionObjects()
        {
            foreach (var userFunctionBlockPou in SoftwareConfiguration.UserFunctionBlockPous)
            {
                ComputeAllAndCheckLimitations(userFunctionBlockPou.UserFunctionObjects);
            }

            foreach (var udfBlock in SoftwareConfiguration.UserDefineFunctionBlocks.Where(b => !_clearedBlocks.Contains(b)))
            {
                ComputeAllAndCheckLimitations(udfBlock.UserFunctionObjects);
            }
        }
        private void ComputeTemplateFunctionBlocs()
        {
            // Pairs each function block POU with its own run of blocks by position in the flat
            // block list, so that list must be grouped by POU in the same order as
            // UserFunctionBlockPous.
            for (int index = 0; index < SoftwareConfiguration.UserFunctionBlockPous.Count; ++index)
            {
                var userFunctionBlockPou = SoftwareConfiguration.UserFunctionBlockPous[index];
                // With UdfbInstanceMax 4, the POU at position 1 gets blocks 4 to 7; a shorter list
                // yields fewer blocks or none.
                IEnumerable<UserDefineFunctionBlock> udfBlocks =
                    SoftwareConfiguration.UserDefineFunctionBlocks.Skip(index * UdfbInstanceMax).Take(UdfbInstanceMax);
                var ordered = RemoveLastUnusedBlocks(udfBlocks);

                for (int i = 0; i < userFunctionBlockPou.TemplateFunctionBlocks.Count; ++i)
                {
                    // Template objects of the POU are addressed before the instance objects of its
                    // blocks, so they take earlier indices than those instances.
                    SetCompiledAddressAndCheckLimitation(userFunctionBlockPou.TemplateFunctionBlocks[i].IndexedUserFunctionObject);
                }

                // Blocks dropped as trailing unused or recorded as cleared get no instance
                // addresses.
                foreach (var udfBlock in ordered.Where(b => !_clearedBlocks.Contains(b)))
                {
                    for (int i = 0; i < udfBlock.InstanceFunctionBlocks.Count; ++i)
                    {
                        var indexedUserFunctionObject = udfBlock.InstanceFunctionBlocks[i].IndexedUserFunctionObject;
                        SetCompiledAddressAndCheckLimitation(indexedUserFunctionObject);
                    }
                }
            }
        }

        private IEnumerable<UserDefineFunctionBlock> RemoveLastUnusedBlocks(IEnumerable<UserDefineFunctionBlock> udfBlocks)
        {
            // Drops unused blocks only from the end: Used flags true, false, true, false keep the
            // first three, and all unused gives an empty list. ToList fixes the result before it
            // is filtered.
            return udfBlocks.Reverse().SkipWhile(x => !x.Used).Reverse().ToList();
        }

        private void ComputeAllAndCheckLimitations(IEnumerable<UserFunctionObject> ufoCollection)
        {
            foreach (var userFunctionObject in ufoCollection)
            {
                SetCompiledAddressAndCheckLimitation(userFunctionObject);
            }
        }

        #endregion
    }
}

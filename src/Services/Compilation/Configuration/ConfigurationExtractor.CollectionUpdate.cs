/*
 * Trims the machine configuration down to the objects the user actually configured.
 * UpdateSoftwareCollections prunes each software collection in place, and replaces FunctionBlocks
 * with a new collection that keeps, per program element type, only the blocks up to the last one
 * in use. UpdateHardwareCollections drops unconfigured high speed counters and pulse train outputs
 * and fills reflex output mapping indexes from the catalogue. Which objects count as in use
 * depends on _projectType: PC projects mostly go by the Used flag, other projects by the forced
 * allocation count or an assigned axis.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.Configuration
{
    /// <summary>
    /// Class containing methods to extract information for machine configuration from soft and hard configuration
    /// and if needed compile functions blocks instanciations.
    /// </summary>
    internal partial class ConfigurationExtractor : IConfigurationExtractor
    {
        #region Methods

        /// <summary>
        /// Update software collections, to return only objects configured by user
        /// </summary>
        private void UpdateSoftwareCollections(SoftwareConfiguration softwareConfiguration)
        {
            // Simple objects :
            RemoveNoAllocatedObjects(softwareConfiguration.ConstantWords, softwareConfiguration.ConstantWordsMemoryAllocation);
            // Each simple collection is paired with its own memory allocation entity, which
            // GetOlFbDelegate turns into the predicate that picks the last object to keep.
            RemoveNoAllocatedObjects(softwareConfiguration.Counters, softwareConfiguration.CountersMemoryAllocation);
            RemoveNoAllocatedObjects(softwareConfiguration.Drums, softwareConfiguration.DrumsMemoryAllocation);
            RemoveNoAllocatedObjects(softwareConfiguration.MemoryBits, softwareConfiguration.MemoryBitsMemoryAllocation);
            RemoveNoAllocatedObjects(softwareConfiguration.MemoryWords, softwareConfiguration.MemoryWordsMemoryAllocation);
            RemoveNoAllocatedObjects(softwareConfiguration.Registers, softwareConfiguration.RegistersMemoryAllocation);
            RemoveNoAllocatedObjects(softwareConfiguration.ScheduleBlocks, softwareConfiguration.SchsMemoryAllocation);
            RemoveNoAllocatedObjects(softwareConfiguration.ShiftBitRegisters, softwareConfiguration.SbrsMemoryAllocation);
            RemoveNoAllocatedObjects(softwareConfiguration.StepCounters, softwareConfiguration.ScsMemoryAllocation);
            RemoveNoAllocatedObjects(softwareConfiguration.Timers, softwareConfiguration.TimersMemoryAllocation);

            // Fast counters :
            foreach (var nonConfiguredFc in softwareConfiguration.FastCounters.Where(f => !f.IsConfigured).ToList())
            {
                // The query is copied with ToList first, so the collection is not changed while
                // the query is still enumerating it.
                softwareConfiguration.FastCounters.Remove(nonConfiguredFc);
            }

            // Pids :
            foreach (var loopPid in (from p in softwareConfiguration.Pids where p.Type == PidTypeEnum.Loop select p).ToList())
            {
                // Only PIDs of type Loop are removed; every other PID type stays.
                softwareConfiguration.Pids.Remove(loopPid);
            }

            // Pto :
            foreach (var motionTaskTableWithMoveTypeOnly in softwareConfiguration.MotionTaskTables.Where(m => m.MotionSteps.All(e => e.Type == MotionStepTypeEnum.Move)).ToList())
            {
                // All returns true for an empty step list, so a table with no steps is removed as
                // well.
                softwareConfiguration.MotionTaskTables.Remove(motionTaskTableWithMoveTypeOnly);
            }

            // Only tables with at least one non-Move step reach here. Their steps are put into
            // ascending Step order.
            foreach (var motionTaskTable in softwareConfiguration.MotionTaskTables)
            {
                motionTaskTable.MotionSteps.Sort((s1, s2) => s1.Step.CompareTo(s2.Step));
            }

            // FunctionBlock instantiation :
            // Lets take one fb per Program and sort by order instantiaition

            // Needed to copy list to apply modifiaction
            var fbGroups = softwareConfiguration.FunctionBlocks.GroupBy(item => item.ProgramElementType);
            // GroupBy is deferred but already holds the old collection, so iterating fbGroups
            // still reads the original blocks while Add below fills this new one.
            softwareConfiguration.FunctionBlocks = new FunctionBlockCollection();
            foreach (var fbGroup in fbGroups)
            {
                // Copying to a List of BasePlcObject makes Sort, RemoveAll and Index available for
                // the group.
                var fbList = fbGroup.ToList().Cast<BasePlcObject>().ToList();
                // Sorting by Index makes "last" below mean the highest index in the group.
                fbList.Sort((item1, item2) => item1.Index.CompareTo(item2.Index));

                // The lowest-index block decides which rule applies to the whole group. Groups
                // from GroupBy are never empty, so First does not throw here.
                var motionEngineFb = fbList.First() as PtoFunctionBlockBase;
                if (motionEngineFb != null)
                {
                    // The PTO rule comes from GetGenericFbDelagate, so outside PC projects a block
                    // with an assigned axis also counts as in use.
                    var lastUsedFb = fbList.OfType<PtoFunctionBlockBase>().LastOrDefault(GetGenericFbDelagate(_projectType));
                    if (lastUsedFb != null)
                    {
                        // Example: indices 0 to 4 with the last matching block at 2 keeps 0, 1 and
                        // 2 and drops 3 and 4. Unused blocks below the match are kept.
                        fbList.RemoveAll(item => item.Index > lastUsedFb.Index);
                    }
                    else
                    {
                        // When no block in the group matches, the whole group is dropped.
                        fbList.Clear();
                    }
                }
                else
                {
                    // Non-PTO groups use only the Used flag, whatever the project type.
                    var lastUsedFb = fbList.LastOrDefault(fb => fb.Used);
                    if (lastUsedFb != null)
                    {
                        fbList.RemoveAll(item => item.Index > lastUsedFb.Index);
                    }
                    else
                    {
                        fbList.Clear();
                    }
                }

                foreach (var bpo in fbList)
                {
                    // Blocks are added group by group, in ascending Index order within each group.
                    softwareConfiguration.FunctionBlocks.Add(bpo as IFunctionBlock);
                }
            }
        }

        /// <summary>
        /// For PC projects only Used counts. Otherwise a block also counts when its Axis has a
        /// value that differs from (PtoAxis)(-1).
        /// </summary>
        private static Func<PtoFunctionBlockBase, bool> GetGenericFbDelagate(ProjectType projectType)
        {
            if (projectType == ProjectType.PcProject)
            {
                return fb => fb.Used;
            }

            return fb => fb.Used || (fb.Axis != null && fb.Axis.Value != (PtoAxis)(-1));
        }

        /// <summary>
        /// Builds the predicate RemoveNoAllocatedObjects uses to find the last object to keep.
        /// </summary>
        private static Func<BasePlcObject, bool> GetOlFbDelegate(ProjectType projectType, MemoryAllocationEntity memoryAllocationEntity)
        {
            if (projectType == ProjectType.PcProject)
            {
                if (memoryAllocationEntity.Allocation == AllocationModeEnum.Forced)
                {
                    // In Forced mode the kept range ends at the last forced slot. For example,
                    // ForcedCount 10 targets Index 9.
                    return fb => fb.Index == memoryAllocationEntity.ForcedCount - 1;       
                }

                // In other allocation modes, a PC project keeps objects up to the last used one.
                return fb => fb.Used;
            }

            // Projects that are not PC projects always go by ForcedCount. ForcedCount 0 targets
            // Index -1.
            return fb => fb.Index == memoryAllocationEntity.ForcedCount - 1;
        }

        /// <summary>
        /// Update hardware collections, to return only objects configured by user
        /// </summary>
        private static void UpdateHardwareCollections(ProjectDescriptor projectDescriptor)
        {
            // Get infos about TM3BC :
            var tm3bc = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(projectDescriptor.HardwareConfiguration.Plc.Cpu.Reference);

            // HighSpeedCounters :
            var listIndexNonConfiguredHscToRemove = (from hsc in projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters where !hsc.IsConfigured select hsc.Index).ToList();
            // The indexes are collected first and each counter is then looked up by Index, so
            // removal does not happen while the collection is being enumerated.
            foreach (var indexNonConfiguredHscToRemove in listIndexNonConfiguredHscToRemove)
            {
                var hscToRemove = projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.First(hsc => hsc.Index == indexNonConfiguredHscToRemove);
                if (hscToRemove != null)
                {
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.Remove(hscToRemove);
                }
            }

            // Mapping runs after removal, so x is the position among the remaining counters and
            // the catalogue is queried with the counter's original Index, not that position.
            for (var x = 0; x < projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.Count; x++)
            {
                var hscIndex = (int)projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[x].Index;
                // The number of reflex outputs is read from the catalogue entry of the CPU
                // reference for this counter index.
                for (var reflexIndex = 0; reflexIndex < CatalogHelper.GetHscReflexOutputNumber(tm3bc, hscIndex); reflexIndex++)
                {
                    var mapping = CatalogHelper.GetHscReflexOutputMapping(tm3bc, hscIndex, reflexIndex);
                    if (mapping != null)
                    {
                        // Only reflex outputs for which the catalogue returns a mapping are
                        // written; the others keep their current MappingIndex.
                        projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[x].ReflexOutputs[reflexIndex].MappingIndex = (uint)mapping.Value;
                    }
                }
            }

            // PulseTrainOutputs :
            var listIndexNonConfiguredPtoToRemove = (from pto in projectDescriptor.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs where !pto.IsConfigured select pto.Index).ToList();
            // Pulse train outputs are pruned the same way as the counters, with no mapping step
            // afterwards.
            foreach (var indexNonConfiguredPtoToRemove in listIndexNonConfiguredPtoToRemove)
            {
                var ptoToRemove = projectDescriptor.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs.First(pto => pto.Index == indexNonConfiguredPtoToRemove);
                if (ptoToRemove != null)
                {
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs.Remove(ptoToRemove);
                }
            }
        }

        /// <summary>
        /// Remove instanciated objects that are not used.
        /// </summary>
        /// <param name="basePlcObjects">Collection containing objects</param>
        private void RemoveNoAllocatedObjects<T>(ICollection<T> basePlcObjects, MemoryAllocationEntity memoryAllocationEntity) where T : BasePlcObject
        {
            // Take the last instanciation
            var lastUsedFb = basePlcObjects.LastOrDefault(GetOlFbDelegate(_projectType, memoryAllocationEntity));

            // LastOrDefault follows the collection's enumeration order, not Index order, and
            // nothing here sorts the collection first.
            if (lastUsedFb != null)
            {
                // Objects with an Index above the match are removed through a ToList snapshot, so
                // lower-index objects stay even when they are unused.
                foreach (var bpo in basePlcObjects.Where(item => item.Index > lastUsedFb.Index).ToList())
                {
                    basePlcObjects.Remove(bpo);
                }
            }
            else
            {
                // With no matching object, for example ForcedCount 0 with nothing at Index -1, the
                // whole collection is emptied.
                basePlcObjects.Clear();
            }
        }
        #endregion
    }
}

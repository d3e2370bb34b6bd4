/*
 * Copies saved metadata back onto the matching objects of a ProjectDescriptor: names and comments,
 * rung text, subroutine numbers and device I/O settings. Program units are paired with their
 * metadata by section number, grafcet steps and transitions by Index, and rungs by the saved
 * RungIndex or by position. Metadata with no match is skipped without error. RestoreIlLadderPou
 * serves both the IL/ladder MAST path and the grafcet step and transition POUs, while subroutines
 * repeat the same rung loop inline. The project's management level, read through
 * IManagementLevelService, decides whether subroutine numbers are applied and whether HSC
 * thresholds are put back.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Microsoft.Practices.Prism;

	using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
	using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
	using JaldeMex.Automation.SoMachineBasic.Entities;
	using JaldeMex.Automation.SoMachineBasic.Entities.Metadatas;
	using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
	using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
	using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
	using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
	using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
	using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
	using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
	using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

	public partial class MetadatasHelper
	{
		#region Fields

		private static readonly ILogger Logger = LoggerManager.Get<MetadatasHelper>();

		#endregion

		#region Methods

		/// <summary>
		/// Each metadata entry goes to the first IL/ladder MAST POU with the same section number.
		/// If several POUs share that number, only the first is updated. POUs with no metadata are
		/// left untouched.
		/// </summary>
		private static void RestoreIlLadderMastPous(IEnumerable<PouMetadata> ilLadderPouMetadata, ProjectDescriptor dest)
		{
			foreach (PouMetadata pouMetadata in ilLadderPouMetadata)
			{
				IlLadderPou ilLadderPou =
					dest.SoftwareConfiguration.MastPous.OfType<IlLadderPou>().FirstOrDefault(
						p => p.SectionNumber == pouMetadata.SectionNumber);
				if (ilLadderPou != null)
				{
					RestoreIlLadderPou(ilLadderPou, pouMetadata);
				}
			}
		}

		/// <summary>
		/// Saved rungs are applied in order. The loop ends at the first saved rung whose position
		/// has no counterpart; for example, 5 saved rungs on a 3-rung POU restore only positions 0
		/// to 2.
		/// </summary>
		private static void RestoreIlLadderPou(IlLadderPou ilLadderPou, PouMetadata pouMetadata)
		{
			ilLadderPou.Name = pouMetadata.Name;
			ilLadderPou.Comment = pouMetadata.Comment;
			for (int i = 0; i < pouMetadata.Rungs.Count; i++)
			{
				RungMetadata rungMetadata = pouMetadata.Rungs[i];
				if (i >= ilLadderPou.RungEntities.Count)
				{
					return;
				}

				// A saved RungIndex other than -1 picks the target rung directly, but only when
				// the POU has more than one rung. For example, saved rung 0 with RungIndex 2 on a
				// 4-rung POU writes into RungEntities[2], while on a 1-rung POU it writes into
				// RungEntities[0].
				RungEntity rungEntity = rungMetadata.RungIndex != -1 && ilLadderPou.RungEntities.Count > 1
										? ilLadderPou.RungEntities[rungMetadata.RungIndex] : ilLadderPou.RungEntities[i];
				rungEntity.Name = rungMetadata.Name;
				rungEntity.MainComment = rungMetadata.MainComment;
				rungEntity.IsLadderSelected = false;
				foreach (ObjectMetadata comment in rungMetadata.Comments)
				{
					// Comments whose line index is past the rung's instruction lines are dropped;
					// index 4 on a rung with 3 lines is skipped.
					if (rungEntity.InstructionLines.Count > comment.Index)
					{
						rungEntity.InstructionLines[comment.Index].Comment = comment.Coment;
					}
				}
			}
		}

		/// <summary>
		/// For each grafcet MAST POU, any metadata with the same section number is applied first.
		/// Then Elements is rebuilt so that all transitions come last, ordered by the RungIndex of
		/// their first rung.
		/// </summary>
		private static void RestoreGrafcetMastPous(List<GrafcetPouMetadata> grafcetPouMetadatas, ProjectDescriptor dest)
		{
			var grafcetMastPous = dest.SoftwareConfiguration.MastPous.OfType<GrafcetPou>().ToList();
			for (var i = 0; i < grafcetMastPous.Count(); i++)
			{
				var pou = grafcetMastPous[i];
				// Steps and transitions are collected into lists once, before any restore, and the
				// lookups by Index below search these lists.
				var grafcetNodeSteps = new List<GrafcetNodeStep>(pou.GetElementsOfType<GrafcetNodeStep>());
				var grafcetTransitions = new List<GrafcetTransition>(pou.GetElementsOfType<GrafcetTransition>());
				var metadata = grafcetPouMetadatas.FirstOrDefault(m => m.SectionNumber == pou.SectionNumber);

				if (metadata != null)
				{
					pou.Name = metadata.Name;
					pou.Comment = metadata.Comment;
					foreach (var nodePouMetadata in metadata.GrafcetNodePouMetadatas)
					{
						if (nodePouMetadata.IsTransition)
						{
							var transition = grafcetTransitions.FirstOrDefault(t => t.Index == nodePouMetadata.Index);
							if (transition != null)
							{
								RestoreIlLadderPou(transition.TransitionPou, nodePouMetadata);
								// The node Index is stored as the first rung's RungIndex, and that
								// value is the sort key used at the end of the loop.
								transition.TransitionPou.RungEntities.First().RungIndex = nodePouMetadata.Index;
							}
						}
						else
						{
							var step = grafcetNodeSteps.FirstOrDefault(s => s.Index == nodePouMetadata.Index);
							if (step != null)
							{
								RestoreIlLadderPou(step.StepIlLadderPou, nodePouMetadata);
							}
						}
					}
				}

				// This reordering runs for every grafcet POU, even one without metadata. OrderBy
				// is stable, so transitions with equal RungIndex keep their relative order, and
				// ToList fixes the sorted set before Elements is modified.
				List<GrafcetTransition> grafcetTransitionsOrderToComparate =
					pou.GetElementsOfType<GrafcetTransition>().OrderBy(t => t.TransitionPou.RungEntities.First().RungIndex).ToList();
				foreach (var g in pou.Elements.OfType<GrafcetTransition>().ToList())
				{
					pou.Elements.Remove(pou.Elements.OfType<GrafcetTransition>().First(f => f.Index == g.Index));
				}

				// Appending the sorted transitions moves them behind all other elements. For
				// example, [S0, T1(RungIndex 5), S1, T2(RungIndex 3)] becomes [S0, S1, T2, T1].
				pou.Elements.AddRange(grafcetTransitionsOrderToComparate);
			}
		}
		
		/// <summary>
		/// Subroutines are matched by section number among AllSubroutines. The rung loop mirrors
		/// RestoreIlLadderPou, except that a saved RungIndex other than -1 is used even when the
		/// subroutine has only one rung.
		/// </summary>
		private static void RestoreSubroutines(IEnumerable<PouMetadata> subroutineMatadatas, ProjectDescriptor dest, IManagementLevelService managementLevelService)
		{
			var currentVersion = managementLevelService.GetProjectVersion(dest.ManagementLevel);
			var subroutines = dest.SoftwareConfiguration.AllSubroutines.ToList();
			foreach (var pouMetadata in subroutineMatadatas)
			{
				var subroutine = subroutines.FirstOrDefault(s => s.SectionNumber == pouMetadata.SectionNumber);
				if (subroutine != null)
				{
					subroutine.Name = pouMetadata.Name;
					subroutine.Comment = pouMetadata.Comment;
					// The saved subroutine number is applied from the ExecutionEvents level onward,
					// the levels whose metadata holds it.
					if (currentVersion >= managementLevelService.GetProjectVersion(ManagementLevel.ExecutionEvents))
					{
						subroutine.Number = pouMetadata.SrNumber;
					}

                    // The name of a periodic subroutine is written as the fast task's subroutine.
                    // If several periodic subroutines are restored, the last one processed wins.
                    var periodicSubroutine = subroutine as PeriodicPou;
				    if (periodicSubroutine != null)
				    {
				        dest.SoftwareConfiguration.FastTask.FastTaskSubroutine = pouMetadata.Name;
				    }

				    for (int i = 0; i < pouMetadata.Rungs.Count; i++)
					{
						RungMetadata rungMetadata = pouMetadata.Rungs[i];
						if (i >= subroutine.RungEntities.Count)
						{
							break;
						}
						RungEntity rungEntity = rungMetadata.RungIndex != -1 ? subroutine.RungEntities[rungMetadata.RungIndex] : subroutine.RungEntities[i];
						rungEntity.Name = rungMetadata.Name;
						rungEntity.MainComment = rungMetadata.MainComment;
						rungEntity.IsLadderSelected = false;
						foreach (ObjectMetadata comment in rungMetadata.Comments)
						{
							if (rungEntity.InstructionLines.Count > comment.Index)
							{
								rungEntity.InstructionLines[comment.Index].Comment = comment.Coment;
							}
						}
						
					}
				}
			}
		}

		/// <summary>
		/// Returns at once when either argument is null. The threshold snapshot is taken before any
		/// collection is restored, so the pre-restore values are still available afterwards.
		/// </summary>
		private static void RestaureDeviceMetadatas(DeviceMetadata deviceMetadata, DeviceObject device, ProjectDescriptor dest, IManagementLevelService managementLevelService)
		{
			if (deviceMetadata == null || device == null)
			{
				return;
			}
			var currentVersion = managementLevelService.GetProjectVersion(dest.ManagementLevel);
			// The snapshot reads thresholds 0 and 1 of each counter, keyed by Index. ToDictionary
			// throws if two counters share an Index.
			var originalHscThresholds = device.HighSpeedCounters.ToDictionary(h => h.Index,
                                                                              h => new Tuple<uint, uint>(h.Thresholds[0].ThresholdValue, h.Thresholds[1].ThresholdValue));
			
			device.InputModule = deviceMetadata.InputModule;
			device.OutputModule = deviceMetadata.OutputModule;
			device.Name = deviceMetadata.Name;
			BasePlcObjectHelper<AnalogIO>.RestaureBasePlcObjects(device.AnalogInputs, deviceMetadata.AnalogInput, managementLevelService, currentVersion);
			BasePlcObjectHelper<AnalogIoStatus>.RestaureBasePlcObjects(device.AnalogInputsStatus, deviceMetadata.AnalogInputStatus, managementLevelService, currentVersion); 
			BasePlcObjectHelper<AnalogIO>.RestaureBasePlcObjects(device.AnalogOutputs, deviceMetadata.AnalogOutput, managementLevelService, currentVersion);
			BasePlcObjectHelper<AnalogIoStatus>.RestaureBasePlcObjects(device.AnalogOutputsStatus, deviceMetadata.AnalogOutputStatus, managementLevelService, currentVersion);
			BasePlcObjectHelper<DiscretInput>.RestaureBasePlcObjects(device.DigitalInputs, deviceMetadata.DigitalInputs, managementLevelService, currentVersion);
			BasePlcObjectHelper<DiscretOutput>.RestaureBasePlcObjects(device.DigitalOutputs, deviceMetadata.DigitalOutputs, managementLevelService, currentVersion);
			BasePlcObjectHelper<HighSpeedCounter>.RestaureBasePlcObjects(device.HighSpeedCounters, deviceMetadata.HighSpeedCounters, managementLevelService, currentVersion);
			BasePlcObjectHelper<PulseTrainOutput>.RestaureBasePlcObjects(device.PulseTrainOutputs, deviceMetadata.PulseTrainOutputs, managementLevelService, currentVersion);

		    // From level v1_0_17 on, the pre-restore thresholds are written back over whatever the
		    // restore left, so saved metadata does not change them.
		    if (currentVersion >= managementLevelService.GetProjectVersion(ManagementLevel.v1_0_17))
		    {
                foreach (var hsc in device.HighSpeedCounters)
                {
                    // A counter whose Index is missing from the snapshot aborts with an exception.
                    // Changes made earlier in this method stay applied.
                    if (!originalHscThresholds.ContainsKey(hsc.Index))
                    {
                        throw new InvalidOperationException("Can not find hsc index");
                    }
                    hsc.Thresholds[0].ThresholdValue = originalHscThresholds[hsc.Index].Item1;
                    hsc.Thresholds[1].ThresholdValue = originalHscThresholds[hsc.Index].Item2;
                }
		    }

			// Only a CpuDeviceObject carries the network assembly and register collections, so
			// they are restored after the HSC step and only for CPU devices.
			var cpuDevice = device as CpuDeviceObject;
			if (cpuDevice != null)
			{
				BasePlcObjectHelper<NetworkObject>.RestaureBasePlcObjects(cpuDevice.InputAssemblys, deviceMetadata.InputAssemblys, managementLevelService, currentVersion);
				BasePlcObjectHelper<NetworkObject>.RestaureBasePlcObjects(cpuDevice.OutputAssemblys, deviceMetadata.OutputAssemblys, managementLevelService, currentVersion);
				BasePlcObjectHelper<NetworkObject>.RestaureBasePlcObjects(cpuDevice.InputRegisters, deviceMetadata.InputRegisters, managementLevelService, currentVersion);
				BasePlcObjectHelper<NetworkObject>.RestaureBasePlcObjects(cpuDevice.HoldingRegisters, deviceMetadata.HoldingRegisters, managementLevelService, currentVersion);
			}
		}

		#endregion
	}
}

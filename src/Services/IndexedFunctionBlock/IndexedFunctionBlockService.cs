/*
 * Keeps the PLC objects behind the internal function blocks of user-defined function block (UDFB)
 * instances in step with the project. For each function block type it builds a usages map. Each
 * UDFB's internal blocks are then assigned to consecutive PLC objects placed after the highest
 * index the program itself uses, and the UDFB address is recorded as a usage on each object. A
 * full recompute strips every assignment and reallocates. When a list of changed UDFB addresses is
 * given, it also copies configurations from old objects or from templates. Recomputes follow
 * project reload, a UDFB's Used flag changing, or a map reporting a change, and end by having the
 * instruction parser engine rebuild template init instructions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.IndexedFunctionBlock
{
	/// <summary>
	/// Owns only the list of usage maps and the suspend flag; every other piece of state lives in
	/// the project descriptor and the PLC object store passed in.
	/// </summary>
	public class IndexedFunctionBlockService : IIndexedFunctionBlockService
	{
		/// <summary>
		/// Project descriptor
		/// </summary>
		private readonly ProjectDescriptor _projectDescriptor;

		/// <summary>
		/// Plc objects
		/// </summary>
		private readonly PlcObjects _plcObjects;

		/// <summary>
		/// Service suspended
		/// </summary>
		private bool _isServiceSuspended;

		/// <summary>
		/// Native function block type usages map
		/// </summary>
		private readonly IList<IFunctionBlockUsagesMap> _functionBlockTypeUsagesMaps;

		/// <summary>
		/// Indexed function block service
		/// </summary>
		/// <param name="projectDescriptor"></param>
		/// <param name="plcObjects"></param>
		public IndexedFunctionBlockService(ProjectDescriptor projectDescriptor, PlcObjects plcObjects)
		{
			_projectDescriptor = projectDescriptor;
			_plcObjects = plcObjects;
			_isServiceSuspended = false;
			// The list stays empty until InitializeService fills it, so the index queries return
			// -1 and CommitLastIndexes does nothing before then.
			_functionBlockTypeUsagesMaps = new List<IFunctionBlockUsagesMap>();
		}

		/// <summary>
		/// <see cref="IIndexedFunctionBlockService.InitializeService"/>
		/// </summary>
		public void InitializeService()
		{
			// FillFunctionBlockTypeUsagesMap appends rather than replaces, so calling this again
			// without CleanService would give each type two maps and make the SingleOrDefault
			// lookup in AddAllInstancesUsage throw.
			InitializeFunctionBlockUsagesMap();
			SubscribeAllPropertyChanged();
			SubscribeEventHandlers();
		}

		/// <summary>
		/// <see cref="IIndexedFunctionBlockService.CleanService"/>
		/// </summary>
		public void CleanService()
		{
			// Tears down in the reverse order of InitializeService; afterwards the map list is
			// empty and none of this service's handlers stays attached to the project, its UDFBs
			// or the maps.
			UnsubscribeEventHandlers();
			UnsubscribeAllPropertyChanged();
			CleanFunctionBlockUsagesMap();
		}

		/// <summary>
		/// <see cref="IIndexedFunctionBlockService.SuspendService"/>
		/// </summary>
		public void SuspendService()
		{
			// The flag is set before cleaning so ComputeAllInstanceFunctionBlockAddress and
			// RenameUsages return at once while the service is down; assignments already made on
			// instance blocks are left as they are.
			_isServiceSuspended = true;
			CleanService();
		}

		/// <summary>
		/// <see cref="IIndexedFunctionBlockService.ResumeService"/>
		/// </summary>
		public void ResumeService()
		{
			// No recompute happens here, so assignments stay as they were until an event or an
			// explicit call triggers one.
			_isServiceSuspended = false;
			InitializeService();
		}

		/// <summary>
		/// <see cref="IIndexedFunctionBlockService.TemplateUpdated"/>
		/// </summary>
		public void TemplateUpdated(TemplateFunctionBlock templateObject)
		{
			if (templateObject == null)
				return;
			// Matches instance blocks across all UDFBs whose template equals the updated
			// template's internal block and which currently have a PLC address; the query is lazy,
			// so Any and the loop each evaluate it.
			var instances = _projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks
                                              .SelectMany(udfb => udfb.InstanceFunctionBlocks)
                                              .Where(instance => !string.IsNullOrEmpty(instance.InstanceAddress) && templateObject.InternalFunctionBlock == instance.InternalTemplateFunctionBlock);
			if (instances.Any())
			{
				 // The user is asked once for the whole set, and on Cancel nothing is changed.
				 var response = ServiceLocator.Current.GetInstance<INotifyUser>().Ask(LocalizationResources.ApplyConfigurationToAllInstances, QuestionResponses.OkCancel);
                 if (response == QuestionResponses.Ok)
                 {
					 foreach (var udfb in instances)
					 {
						 // Each match is resolved through its PLC address and takes the template's
						 // configuration through ICopyableFunctionBlock.
						 var plcObject = _plcObjects.GetPlcObject(udfb.InstanceAddress);
						 ((ICopyableFunctionBlock)plcObject).LoadConfiguration(templateObject.InternalFunctionBlock);
					 }
                 }
             }
		}

		/// <summary>
		/// <see cref="IIndexedFunctionBlockService.ComputeAllInstanceFunctionBlockAddress"/>
		/// </summary>
		/// <param name="modified"></param>
		public void ComputeAllInstanceFunctionBlockAddress(List<string> modified = null)
		{
			if (_isServiceSuspended)
				return;
			// Removal runs first because it resets each map's LastIndexUsedInInstance to the
			// program's last index, which AddAllInstancesUsage then counts up from.
			Dictionary<ProgramElementTypes, ObservableCollection<Tuple<BasePlcObject, string>>> removedFbUsages =
				RemoveAllInstancesUsage();

			Dictionary<ProgramElementTypes, ObservableCollection<Tuple<BasePlcObject, string, InstanceFunctionBlock>>> addedFbUsages =
				AddAllInstancesUsage();

			// Without a modified list, as on project reload, objects get their new usages but no
			// configuration is copied between them.
			if (modified != null)
				MoveAllConfigurations(addedFbUsages, removedFbUsages, modified);
		}

        /// <summary>
        /// <see cref="IIndexedFunctionBlockService.RenameUsages"/>
        /// </summary>
	    public void RenameUsages(string oldName, string newName)
	    {
            if (_isServiceSuspended)
                return;
	        var itemsCount = _projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.Count;
            var count = _projectDescriptor.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.UdfbInstanceMax;

            // Matches a usage made of %, the old name and a trailing number, and captures the
            // number; with oldName FB and newName PUMP, %FB3 becomes %PUMP3, while %FBA3 or %FB3X
            // stay unchanged.
            var regularExp = new Regex("^(?<baseDescriptor>%" + oldName + ")(?<Index>\\d+)$");
	        // UserDefineFunctionBlocks is read as consecutive groups of UdfbInstanceMax entries,
	        // one group per UDFB POU; with 2 POUs and a maximum of 4, i takes 0 and 4, covering
	        // entries 0-3 and 4-7. A maximum of 0 makes the loop run no times.
	        for (var i = 0; i < itemsCount * count; i += count)
	        {
                var udfbs = _projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks.Skip(i).Take(count);
                for (var j = 0; j < udfbs.Count(); j++)
	            {
	                var udfb = udfbs.ElementAt(j);
                    foreach (var fb in udfb.InstanceFunctionBlocks)
	                {
                        //Update usages of each instance 
	                    if (fb.InstanceIndex != -1)
	                    {
	                        // Only assigned instance blocks are visited, and a missing PLC object
	                        // for an assigned address is treated as an error.
	                        var plcObject = _plcObjects.GetPlcObject(fb.InstanceAddress);
	                        if (plcObject == null)
	                            throw new InvalidOperationException(string.Format("PlcObject with address {0} not found", fb.InstanceAddress));

                            // Matches are gathered first and applied afterwards so Usages is not
                            // changed while the foreach walks it; the two lists stay aligned by
                            // position.
                            var usagesToRemove = new List<string>();
                            var usagesToAdd = new List<string>();
                            foreach (var usage in plcObject.Usages)
	                        {
	                            var match = regularExp.Match(usage);
	                            if (match.Success)
	                            {
	                                usagesToRemove.Add(usage);
	                                usagesToAdd.Add("%" + newName + match.Groups["Index"]);
                                }
	                        }
                            //Remove usages
                            for (var k = 0; k < usagesToRemove.Count; k++)
                            {
                                plcObject.RemoveUsage(usagesToRemove[k]);
                                plcObject.AddUsage(usagesToAdd[k]);
                            }                            
	                    }
	                }
                }
            }
	    }
        
	    /// <summary>
        /// <see cref="IIndexedFunctionBlockService.CommitLastIndexes"/>
        /// </summary>
        public void CommitLastIndexes()
        {
            // Each map commits its own last indexes; with no maps, as after CleanService, nothing
            // happens.
            foreach (var functionBlocUsagesMap in _functionBlockTypeUsagesMaps)
            {
                functionBlocUsagesMap.CommitLastIndexes();
            }
        }

        /// <summary>
        /// <see cref="IIndexedFunctionBlockService.ProgramIndexModified"/>
        /// </summary>
        /// <returns></returns>
        public bool ProgramIndexModified()
        {
            // True when some map's instance index in the PLC differs from its program index in the
            // PLC and that program index also differs from the last index the program uses; with
            // no maps it is false.
            return _functionBlockTypeUsagesMaps.Any(fb => fb.LastInstanceIndexInPlc != fb.LastProgramIndexInPlc && fb.LastProgramIndexInPlc != fb.LastIndexUsedInProgram);
        }

        /// <summary>
        /// <see cref="IIndexedFunctionBlockService.InstanceIndexModified"/>
        /// </summary>
        /// <returns></returns>
        public bool InstanceIndexModified()
        {
            return _functionBlockTypeUsagesMaps.Any(fb => fb.InstanceIndexModified());
        }

        /// <summary>
        /// <see cref="IIndexedFunctionBlockService.LastIndexInProgramInPlc"/>
        /// </summary>
        /// <param name="fbType"></param>
        /// <returns></returns>
        public int LastIndexInProgramInPlc(ProgramElementTypes fbType)
        {
            // Returns -1 when no map has this type, which holds for every type while the service
            // is cleaned or suspended.
            var functionBlockType = _functionBlockTypeUsagesMaps.FirstOrDefault(m => m.FunctionBlockType == fbType);
            if (functionBlockType != null)
                return functionBlockType.LastProgramIndexInPlc;
            return -1;
        }

        /// <summary>
        /// <see cref="IIndexedFunctionBlockService.LastIndexInInstanceInPlc"/>
        /// </summary>
        /// <param name="fbType"></param>
        /// <returns></returns>
        public int LastIndexInInstanceInPlc(ProgramElementTypes fbType)
        {
            // Same lookup as LastIndexInProgramInPlc, reading the instance side of the map.
            var functionBlockType = _functionBlockTypeUsagesMaps.FirstOrDefault(m => m.FunctionBlockType == fbType);
            if (functionBlockType != null)
                return functionBlockType.LastInstanceIndexInPlc;
            return -1;
        }

        /// <summary>
        /// <see cref="IIndexedFunctionBlockService.ListUsedUdfbInstance"/>
        /// </summary>
        public IEnumerable<string> ListUsedUdfbInstance(Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder.IlLadderController pouController)
        {
            // Spaces are stripped and null lines treated as empty, so a line written as BLK_UDFB 2
            // still matches UdfbIndex 2.
            var lines = pouController.Pou.RungEntities.SelectMany(r => r.InstructionLines).Select(l => (l.InstructionLine ?? string.Empty).Replace(" ", string.Empty)).ToList();
            // A UDFB counts as used when a line is exactly BLK_UDFB plus its UdfbIndex or contains
            // its address followed by a dot; each UDFB's address is returned once however many
            // lines match.
            return _projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks
                .Where(u => lines.Any(l => l.Equals("BLK_UDFB" + u.UdfbIndex) || l.Contains(u.Address + ".")))
                .Select(u => u.Address)
                .ToList();
        }

        #region - Initialization -

        /// <summary>
		/// Fill Function Block Type Usages Map
		/// </summary>
		private void FillFunctionBlockTypeUsagesMap()
		{
			// Add Timers
			_functionBlockTypeUsagesMaps.Add(new FunctionBlockUsagesMap(ProgramElementTypes.Timer, _projectDescriptor.SoftwareConfiguration.Timers.Cast<BasePlcObject>()));
			// Add Counters
			_functionBlockTypeUsagesMaps.Add(new FunctionBlockUsagesMap(ProgramElementTypes.Counter, _projectDescriptor.SoftwareConfiguration.Counters.Cast<BasePlcObject>()));
			// Add others function blocks
			foreach (var functionBlockTypes in FunctionBlockFactoryManager.Instance.FunctionBlockTypes)
			{
				// Each factory type gets a map filtered from FunctionBlocks by ProgramElementType,
				// so a type with no blocks still gets an empty map.
				_functionBlockTypeUsagesMaps.Add(new FunctionBlockUsagesMap(functionBlockTypes, _projectDescriptor.SoftwareConfiguration.FunctionBlocks.Where(fb => fb.ProgramElementType == functionBlockTypes).Cast<BasePlcObject>()));
			}
		}

		/// <summary>
		/// Initialize Function Block Usages Map
		/// </summary>
		private void InitializeFunctionBlockUsagesMap()
		{
			FillFunctionBlockTypeUsagesMap();

			foreach (var functionBlockTypeUsagesMap in _functionBlockTypeUsagesMaps)
			{
				// Each map is subscribed before this service listens to its NeedToRecompute event,
				// which drives OnFunctionBlockTypeUsagesMapNeedToRecompute.
				functionBlockTypeUsagesMap.Subscribe();
				functionBlockTypeUsagesMap.NeedToRecompute +=
					OnFunctionBlockTypeUsagesMapNeedToRecompute;
			}
		}

		/// <summary>
		/// Clean Function Block Usages Map
		/// </summary>
		private void CleanFunctionBlockUsagesMap()
		{
			foreach (var functionBlockTypeUsagesMap in _functionBlockTypeUsagesMaps)
			{
				// The handler is detached before the map unsubscribes and the list is cleared, so
				// dropped maps no longer reach this service.
				functionBlockTypeUsagesMap.NeedToRecompute -=
					OnFunctionBlockTypeUsagesMapNeedToRecompute;
				functionBlockTypeUsagesMap.Unsubscribe();
			}
			_functionBlockTypeUsagesMaps.Clear();
		}

		/// <summary>
		/// Subscribe Event Handlers
		/// </summary>
		private void SubscribeEventHandlers()
		{
			_projectDescriptor.NewProjectReLoaded += OnNewProjectReLoaded;
			// Watching the collection lets the per-item PropertyChanged subscriptions follow UDFBs
			// as they are added and removed.
			_projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks.CollectionChanged += OnUserDefineFunctionBlocksCollectionChanged;
		}

		/// <summary>
		/// Unsubscribe Event Handlers
		/// </summary>
		private void UnsubscribeEventHandlers()
		{
			_projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks.CollectionChanged -= OnUserDefineFunctionBlocksCollectionChanged;
			_projectDescriptor.NewProjectReLoaded -= OnNewProjectReLoaded;
		}

		/// <summary>
		/// Subscribe all property changed
		/// </summary>
		private void SubscribeAllPropertyChanged()
		{
			// Covers the UDFBs present at initialization; later ones are picked up by
			// OnUserDefineFunctionBlocksCollectionChanged.
			foreach (var udfb in _projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks)
				udfb.PropertyChanged += OnUserDefineFunctionBlockPropertyChanged;
		}

		/// <summary>
		/// Unsubscribe all property changed
		/// </summary>
		private void UnsubscribeAllPropertyChanged()
		{
			foreach (var udfb in _projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks)
				udfb.PropertyChanged -= OnUserDefineFunctionBlockPropertyChanged;
		}

		#endregion

		#region - Compute -

		/// <summary>
		/// Get function block type
		/// </summary>
		/// <param name="fb"></param>
		/// <returns></returns>
		private ProgramElementTypes GetFbType(BasePlcObject fb)
		{
			// IOtherFunctionBlock is tested first, so its FunctionBlockType wins when an object
			// implements both interfaces; anything else is grouped under None.
			if (fb is IOtherFunctionBlock)
				return ((IOtherFunctionBlock)fb).FunctionBlockType;
			else if (fb is IFunctionBlock)
				return ((IFunctionBlock)fb).ProgramElementType;
			return ProgramElementTypes.None;
		}

		/// <summary>
		/// Remove All Instances Usage
		/// </summary>
		private Dictionary<ProgramElementTypes, ObservableCollection<Tuple<BasePlcObject, string>>> RemoveAllInstancesUsage()
		{
			var results = new Dictionary<ProgramElementTypes, ObservableCollection<Tuple<BasePlcObject, string>>>();

			//UDFB
			var itemsCount = _projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.Count;
			var count = _projectDescriptor.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.UdfbInstanceMax;
			for (var i = 0; i < itemsCount * count; i += count)
			{
				var udfbs = _projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks.Skip(i).Take(count);
				for (var j = 0; j < udfbs.Count(); j++)
				{
					var udfb = udfbs.ElementAt(j);
					foreach (var fb in udfb.InstanceFunctionBlocks)
					{
						// Only instance blocks with an assigned index are undone; each loses the
						// UDFB's usage on its object and is marked unassigned with an empty
						// address and index -1.
						if (fb.InstanceIndex != -1)
						{
							var plcObject = _plcObjects.GetPlcObject(fb.InstanceAddress);
							if (plcObject == null)
								throw new InvalidOperationException(string.Format("PlcObject with address {0} not found", fb.InstanceAddress));
							plcObject.RemoveUsage(udfb.Address);
							fb.InstanceAddress = string.Empty;
							fb.InstanceIndex = -1;

							// Set Result
							var fbType = GetFbType(plcObject);
							// Results are grouped by the object's type and keep the owning UDFB
							// address, which MoveAllConfigurations uses to pair old and new
							// objects.
							if (!results.ContainsKey(fbType))
								results.Add(fbType, new ObservableCollection<Tuple<BasePlcObject, string>>());
							results[fbType].Add(new Tuple<BasePlcObject, string>(plcObject, udfb.Address));
						}
					}
				}
			}

			// Update map last Index
			foreach (var functionBlockMap in _functionBlockTypeUsagesMaps)
			{
				// Resetting to the program's last index makes the next allocation start just above
				// it; if the program uses timers up to 3, the first instance timer asks for the
				// object at 4.
				functionBlockMap.LastIndexUsedInInstance =
					functionBlockMap.LastIndexUsedInProgram;
			}
			return results;
		}

		/// <summary>
		/// Add all instances usage
		/// </summary>
		private Dictionary<ProgramElementTypes, ObservableCollection<Tuple<BasePlcObject, string, InstanceFunctionBlock>>> AddAllInstancesUsage()
		{
			var results = new Dictionary<ProgramElementTypes, ObservableCollection<Tuple<BasePlcObject, string, InstanceFunctionBlock>>>();

			//UDFBs
			var itemsCount = _projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.Count;
			var count = _projectDescriptor.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.UdfbInstanceMax;
			for (var i = 0; i < itemsCount * count; i += count)
			{
				var udfbs = _projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks.Skip(i).Take(count);
				// Only UDFBs up to the last Used one in the group get instances, unused ones
				// before it included, and lastUdfb.Index serves as the position in the group for
				// ElementAt; a group with no Used UDFB is skipped.
				var lastUdfb = udfbs.Where(udf => udf.Used).LastOrDefault();
				if (lastUdfb != null)
				{
					for (var j = 0; j <= lastUdfb.Index; j++)
					{
						var udfb = udfbs.ElementAt(j);
						foreach (var fb in udfb.InstanceFunctionBlocks)
						{
							// SingleOrDefault expects at most one map per type and throws if there
							// are more; instance blocks whose type has no map stay unassigned.
							var functionBlockMap =
								_functionBlockTypeUsagesMaps.SingleOrDefault(
									fbMap => fbMap.FunctionBlockType == fb.Type);
							if (functionBlockMap != null)
							{
								// Objects are handed out in index order from the map's counter;
								// when the map returns null the block stays unassigned and the
								// counter does not move.
								var plcObject = functionBlockMap.GetPlcObject(functionBlockMap.LastIndexUsedInInstance + 1);
								if (plcObject != null)
								{
									plcObject.AddUsage(udfb.Address);
									fb.InstanceAddress = plcObject.Address;
									fb.InstanceIndex = plcObject.Index;
									// The counter follows the object's actual index, so the next
									// request asks for the object right after it.
									functionBlockMap.LastIndexUsedInInstance = plcObject.Index;

									// Set Result
									var fbType = GetFbType(plcObject);
									if (!results.ContainsKey(fbType))
										results.Add(fbType, new ObservableCollection<Tuple<BasePlcObject, string, InstanceFunctionBlock>>());
									results[fbType].Add(new Tuple<BasePlcObject, string, InstanceFunctionBlock>(plcObject, udfb.Address, fb));
								}
							}
						}
					}
				}
			}
			return results;
		}

		/// <summary>
		/// Move All Configurations
		/// </summary>
		/// <param name="added"></param>
		/// <param name="removed"></param>
		private void MoveAllConfigurations(Dictionary<ProgramElementTypes, ObservableCollection<Tuple<BasePlcObject, string, InstanceFunctionBlock>>> added,
									       Dictionary<ProgramElementTypes, ObservableCollection<Tuple<BasePlcObject, string>>> removed,
									       List<string> modified)
		{
			// Types that only lost objects are absent from added and get no copy; each remaining
			// type is handled by whether it gained objects.
			foreach (var fbType in added.Keys)
			{
				var removedObjects = removed.ContainsKey(fbType) ? removed[fbType] : new ObservableCollection<Tuple<BasePlcObject, string>>();
				if (added[fbType].Count > removedObjects.Count)
				{
					// Growth: both lists run from the highest index down, and while entries at the
					// same position share an owning UDFB address the new object copies the old
					// one.
					var newList = added[fbType].OrderByDescending(t => t.Item1.Index).ToArray();
					var oldList = removedObjects.OrderByDescending(t => t.Item1.Index).ToArray();

					int i = 0;
					// Configure new items coming from old ones (or not if the item is used as source for another)
					while (i < oldList.Length && newList[i].Item2 == oldList[i].Item2)
					{
						((ICopyableFunctionBlock)newList[i].Item1).LoadConfiguration(oldList[i].Item1);
						i++;
					}
					//Configure new items coming from the template 
					var j = i; 
					// j stays at the first unpaired old entry, so new objects take their template
					// configuration until one shares that entry's owner. Example with one timer
					// per UDFB: U0 and U1 held 4 and 5, then U2 becomes used. The new list is
					// U2@6, U1@5, U0@4 and the old list is U1@5, U0@4. The first loop stops at
					// once, U2@6 takes its template, and this loop stops at U1@5.
					while (i < newList.Length && (j >= oldList.Length || newList[i].Item2 != oldList[j].Item2))
					{
						((ICopyableFunctionBlock)newList[i].Item1).LoadConfiguration(newList[i].Item3.InternalTemplateFunctionBlock);
						i++;
					}
				}
				else
				{
					// Shrink or same size: both lists run up by index and leading entries with the
					// same owner are skipped; when nothing changed for a type every entry is
					// skipped and nothing is copied.
					var newList = added[fbType].OrderBy(t => t.Item1.Index).ToArray();
					var oldList = removedObjects.OrderBy(t => t.Item1.Index).ToArray();

					int i = 0;
					// Skip the instances before the first modified instance
					while (i < newList.Length && newList[i].Item2 == oldList[i].Item2)
					{
						i++;
					}
					// j starts one past the first mismatched old entry, then passes over old
					// entries owned by UDFBs listed in modified.
					int j = i + 1; // Index of the next udfb

					// Configure moved items coming from the another one 
					// Done by copying the config in the reversed order to by ensure fb which were template are correctly copied
					while (j < oldList.Length && modified.Contains(oldList[j].Item2))
						j++;
					// Remaining new objects copy the following old ones in order, shifting
					// configurations toward lower indexes; the loop ends when either list runs
					// out.
					while (i < newList.Length && j < oldList.Length)
					{
						((ICopyableFunctionBlock)newList[i++].Item1).LoadConfiguration(oldList[j++].Item1);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Remove Instances Usage
		/// </summary>
		/// <param name="functionBlockMap"></param>
		private ObservableCollection<BasePlcObject> RemoveInstancesUsage(IFunctionBlockUsagesMap functionBlockMap)
		{
			// Per-type counterpart of RemoveAllInstancesUsage: only blocks of the map's type are
			// undone, each object is found through the map by stored index instead of address, and
			// the map's counter is not reset.
			var results = new ObservableCollection<BasePlcObject>();
			//UDFB
			var itemsCount = _projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.Count;
			var count = _projectDescriptor.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.UdfbInstanceMax;
			for (var i = 0; i < itemsCount * count; i += count)
			{
				var udfbs = _projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks.Skip(i).Take(count);
				for (var j = 0; j < udfbs.Count(); j++)
				{
					var udfb = udfbs.ElementAt(j);
					var functionBlocks = udfb.InstanceFunctionBlocks;
					foreach (var fb in functionBlocks.Where(fb => fb.Type == functionBlockMap.FunctionBlockType))
					{
						if (fb.InstanceIndex != -1)
						{
							var plcObject = functionBlockMap.GetPlcObject(fb.InstanceIndex);
							if (plcObject == null)
								throw new InvalidOperationException(string.Format("PlcObject with address {0} not found", fb.InstanceAddress));
							plcObject.RemoveUsage(udfb.Address);
							fb.InstanceAddress = string.Empty;
							fb.InstanceIndex = -1;
							results.Add(plcObject);
						}
					}
				}
			}
			return results;
		}

		/// <summary>
		/// Add Instances Usage
		/// </summary>
		/// <param name="functionBlockMap"></param>
		private ObservableCollection<BasePlcObject> AddInstancesUsage(IFunctionBlockUsagesMap functionBlockMap)
		{
			// Per-type counterpart of AddAllInstancesUsage: allocation continues from the map's
			// current LastIndexUsedInInstance, which RemoveInstancesUsage leaves as it was, and
			// the result is a flat list without owners.
			var results = new ObservableCollection<BasePlcObject>();
			//UDFBs
			var itemsCount = _projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.Count;
			var count = _projectDescriptor.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.UdfbInstanceMax;
			for (var i = 0; i < itemsCount * count; i += count)
			{
				var udfbs = _projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks.Skip(i).Take(count);
				// Same group rule as AddAllInstancesUsage: UDFBs up to the last Used one in each
				// group are served, by position.
				var lastUdfb = udfbs.Where(udf => udf.Used).LastOrDefault();
				if (lastUdfb != null)
				{
					for (var j = 0; j <= lastUdfb.Index; j++)
					{
						var udfb = udfbs.ElementAt(j);
						var functionBlocks = udfb.InstanceFunctionBlocks;
						foreach (var fb in functionBlocks.Where(fb => fb.Type == functionBlockMap.FunctionBlockType))
						{
							// A null object leaves the block unassigned without moving the
							// counter.
							var plcObject =
								functionBlockMap.GetPlcObject(functionBlockMap.LastIndexUsedInInstance + 1);
							if (plcObject != null)
							{
								plcObject.AddUsage(udfb.Address);
								fb.InstanceAddress = plcObject.Address;
								fb.InstanceIndex = plcObject.Index;
								functionBlockMap.LastIndexUsedInInstance = plcObject.Index;
								results.Add(plcObject);
							}
						}
					}
				}
			}
			return results;
		}

		/// <summary>
		/// Move Configurations
		/// </summary>
		/// <param name="added"></param>
		/// <param name="removed"></param>
		/// <param name="isNew"></param>
		private void MoveConfigurations(ObservableCollection<BasePlcObject> added, ObservableCollection<BasePlcObject> removed, bool isNew)
		{
			// With nothing added, no configuration moves, even if objects were removed.
			if (added.Count > 0)
			{
				//Configure new blocks with the value of the previously configured blocket
				var newList = isNew ? added.OrderByDescending(fb => fb.Index).ToArray() : added.OrderBy(fb => fb.Index).ToArray();
				var oldList = isNew ? removed.OrderByDescending(fb => fb.Index).ToArray() : removed.OrderBy(fb => fb.Index).ToArray();
				var i = 0;
				// j skips the surplus at the start of the old list so the two lists line up at
				// their ends; with old objects at 4, 5, 6 sorted up and two new ones, j starts at
				// 1 and the new objects copy 5 and 6.
				var j = oldList.Length - newList.Length; //number of block added/removed should be the same 
				while (i < newList.Length && j < oldList.Length)
				{
					((ICopyableFunctionBlock)newList[i++]).LoadConfiguration(oldList[j++]);
				}
			}
		}

		#region - Event Handlers -
		/// <summary>
		/// On new project re loaded handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnNewProjectReLoaded(object sender, ProjectLoadedEventArgs e)
		{
				// No modified list is passed, so a reload reassigns objects without copying
				// configurations before the parser engine rebuilds template init instructions.
				ComputeAllInstanceFunctionBlockAddress();
				ServiceLocator.Current.GetInstance<IInstructionParserEngine>().RebuildInitTemplateFunctionBlockInstructions();
		}

		/// <summary>
		/// User define function blocks collection changed handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnUserDefineFunctionBlocksCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Moves the Used watcher off removed UDFBs and onto added ones so the subscriptions
			// follow the collection.
			if (e.OldItems != null)
			{
				foreach (UserDefineFunctionBlock oldItem in e.OldItems)
					oldItem.PropertyChanged -= OnUserDefineFunctionBlockPropertyChanged;
			}
			if (e.NewItems != null)
			{
				foreach (UserDefineFunctionBlock newItem in e.NewItems)
					newItem.PropertyChanged += OnUserDefineFunctionBlockPropertyChanged;
			}
		}

		/// <summary>
		/// User define function block property changed handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnUserDefineFunctionBlockPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var udfb = sender as UserDefineFunctionBlock;
			// Only changes of Used matter; the helper's last used instance sets lastinstanceIndex,
			// or -1 when it returns none.
			if (udfb != null && e.PropertyName == "Used")
			{
				var lastUsedInstance = UserDefinedFunctionBlockHelper.LastUsedInstance(_projectDescriptor, udfb);
				var lastinstanceIndex = lastUsedInstance == null ? -1 : lastUsedInstance.Index;
				if (udfb.Used)
				{
					// Becoming Used recomputes only when this UDFB is now the last used one, with
					// its address as the only modified entry; one set Used below the last used one
					// already has instances, since every UDFB up to the last used one is served.
					if (lastinstanceIndex == udfb.Index)
					{
						//Need to set use on corresponding instances fb
						var addresses = new List<string> { udfb.Address };
						//Set the address for the instances
						ComputeAllInstanceFunctionBlockAddress(addresses);
						ServiceLocator.Current.GetInstance<IInstructionParserEngine>().RebuildInitTemplateFunctionBlockInstructions();
					}
				}
				else if (lastinstanceIndex < udfb.Index)
				{ // In that case udfc is Unused, and if it was used some instances need to be removed
					var addresses = new List<string>();
					for (var i = lastinstanceIndex + 1; i <= udfb.Index; i++)
					{
						addresses.Add("%" + udfb.UserDefineFunctionPouName + i);
					}
					//Set the address for the instances
					ComputeAllInstanceFunctionBlockAddress(addresses);
					ServiceLocator.Current.GetInstance<IInstructionParserEngine>().RebuildInitTemplateFunctionBlockInstructions();
				}
			}
		}

		/// <summary>
		/// On function block type usages map need to recompute handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="direction"></param>
		private void OnFunctionBlockTypeUsagesMapNeedToRecompute(object sender, NeedToRecomputeEventArgs direction)
		{
			var functionBlockMap = sender as IFunctionBlockUsagesMap;
			// A Changed of 0 is ignored; its sign tells MoveConfigurations how to order the lists,
			// positive meaning growth.
			if (functionBlockMap != null && direction.Changed != 0)
			{
				// Only this map's type is stripped and reassigned; blocks of other types keep
				// their objects.
				var removedFbs = RemoveInstancesUsage(functionBlockMap);
				var addedFbs = AddInstancesUsage(functionBlockMap);
				MoveConfigurations(addedFbs, removedFbs, direction.Changed > 0);
				ServiceLocator.Current.GetInstance<IInstructionParserEngine>().RebuildInitTemplateFunctionBlockInstructions();
			}
		}
		#endregion
	}
}

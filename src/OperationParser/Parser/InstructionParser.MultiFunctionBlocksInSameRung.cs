using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Common;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;


namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser {
	#region MultiFunctionBlocksInSameRung
	/// <summary>
	/// Memory manager of multiFB in same rung
	/// </summary>
	public class MultiFunctionBlocksInSameRung : IMultiFunctionBlocksInSameRung, IDisposable {

		#region members

		/// <summary>
		/// Last memory object used in rung in pg
		/// </summary>
		private MemoryObject _lastMemoryWordUsedInPg;

		/// <summary>
		/// objects temps used
		/// </summary>
		private List<MemoryObject> _tempObjectsUsed;

		/// <summary>
		/// address used to extract values thanks to x extraction
		/// </summary>
		private IList<string> _bitExtractionAddressUsed;

		/// <summary>
		/// has multi fb in same rung(not in all ML can be computed but we need to trigger this to false)
		/// </summary>
		private bool _isMultiFbInSameRung;

		/// <summary>
		/// The rung controller
		/// </summary>
		private readonly JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IRungController _rungController;

		/// <summary>
		/// The parent POU of the instructions (can be null)
		/// </summary>
		private readonly IlLadderPou _parentPou;

		private readonly IInternalParserEngine _instructionParserEngine;

		/// <summary>
		/// Each entry is keyed by nesting depth 1 to 5, and only the pair's Value is read. With the
		/// last program word at %MW100, depth 1 (Value 9) reserves %MW110 and %MW109, and depth 5
		/// (Value 1) reserves %MW102 and %MW101. Deeper levels therefore sit closer to the
		/// program's own words.
		/// </summary>
		private static Dictionary<int, KeyValuePair<int, int>>[] MultiFbBoundsSteps = new[] {
			new Dictionary<int, KeyValuePair<int, int>> { 
				{ 1, new KeyValuePair<int, int>(8, 9) },  
				{ 2, new KeyValuePair<int, int>(6, 7) }, 
				{ 3, new KeyValuePair<int, int>(4, 5) }, 
				{ 4, new KeyValuePair<int, int>(2, 3) }, 
				{ 5, new KeyValuePair<int, int>(0, 1) }
			},
		};

		/// <summary>
		/// increment beans for multifb
		/// </summary>
		public static Dictionary<ManagementLevel, Dictionary<int, KeyValuePair<int, int>>> MultiFbBounds = new Dictionary<ManagementLevel, Dictionary<int, KeyValuePair<int, int>>>() {
			{ ManagementLevel.FL3, MultiFbBoundsSteps[0]},
			{ ManagementLevel.FL4, MultiFbBoundsSteps[0]},
			{ ManagementLevel.FL5, MultiFbBoundsSteps[0]},
			{ ManagementLevel.FL6, MultiFbBoundsSteps[0]},
			{ ManagementLevel.FL7, MultiFbBoundsSteps[0]},
			{ ManagementLevel.ManagementLevel33, MultiFbBoundsSteps[0]},
			{ ManagementLevel.ManagementLevel41, MultiFbBoundsSteps[0]},
			{ ManagementLevel.ManagementLevel51, MultiFbBoundsSteps[0]},
			{ ManagementLevel.ManagementLevel61, MultiFbBoundsSteps[0]},
			{ ManagementLevel.ManagementLevel62, MultiFbBoundsSteps[0]},
			{ ManagementLevel.ManagementLevel101, MultiFbBoundsSteps[0]},
			{ ManagementLevel.ManagementLevel102, MultiFbBoundsSteps[0]},
			{ ManagementLevel.ManagementLevel110, MultiFbBoundsSteps[0]},
			{ ManagementLevel.ManagementLevel120, MultiFbBoundsSteps[0]},
			
		};

		/// <summary>
		/// Gets the project descriptor
		/// </summary>
		private readonly ProjectDescriptor _projectDescriptor;

		#endregion

		#region property

		/// <summary>
		/// Gets the depth of the instruction
		/// </summary>
		public int Depth {
			get {
				Debug.Assert(_parentPou != null, "Check whether you called BindInstructionParserEngine or not since _instructionParserEngine.IsOnMainProgram works because _parentPou is not null OR because _instructionParserEngine is child of ILProcessor.Instruction");
				// Depends on the rung controller's POU being set in the constructor; a null POU
				// throws here.
				return _parentPou.Depth;
			}
		}
		#endregion

		public MultiFunctionBlocksInSameRung(IRungController rungController, IInternalParserEngine instructionParserEngine) {
			_rungController = rungController;
			_parentPou = _rungController.PouController.Pou;
			_instructionParserEngine = instructionParserEngine;
			_projectDescriptor = instructionParserEngine.ProjectDescriptor;
			_tempObjectsUsed = new List<MemoryObject>();
			_bitExtractionAddressUsed = new List<string>();
		}

		/// <summary>
		/// Evaluate the last used memory  and addresses used
		/// </summary>
		private void EvaluateNodeTempAddress() {
			if (_projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.Allocation == AllocationModeEnum.Automatic) {
				_lastMemoryWordUsedInPg = ManageAutomaticMemoryUsage();
				return;
			}
			_lastMemoryWordUsedInPg = ManageManualMemoryUsage(_projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount);
		}

		/// <summary>
		/// Manages the automatic memory usage of the memory word
		/// </summary>
		/// <returns>returns the memory word</returns>
		private MemoryObject ManageAutomaticMemoryUsage() {

			List<string> memoryWordsUsed = new List<string>();

			var memoryWordUsedInPg = FindLastMemoryIndexUsedInProgram(SimpleOperandType.MemoryWord);
			if (memoryWordUsedInPg != null) {
				memoryWordsUsed.AddRange(MultiOperandHelper.GetSimpleOperandAddressUsed(memoryWordUsedInPg.Address, true));
			}

			memoryWordsUsed = memoryWordsUsed.Distinct().ToList();
			// Only plain %MW addresses are kept. Other address kinds returned by the helper do not
			// move the starting point.
			var lastIndexUsedInPg = memoryWordsUsed.Where(a => a.StartsWith("%MW")).ToList();

			return InitializeMemoryUsed(lastIndexUsedInPg);
		}

		/// <summary>
		/// Manages the manual memory usage of the memory word
		/// </summary>
		/// <returns>returns the memory word</returns>
		private MemoryObject ManageManualMemoryUsage(int forcedCount) {
			// In manual mode, the last word of the forced allocation is the start. A ForcedCount
			// of 10 starts after %MW9.
			var memoryWordsUsed = MultiOperandHelper.GetSimpleOperandAddressUsed(string.Format("%MW{0}", forcedCount - 1), true).Distinct().ToList();
			var lastIndexUsedInPg = memoryWordsUsed.Where(a => a.StartsWith("%MW")).ToList();
			return InitializeMemoryUsed(lastIndexUsedInPg);
		}

		/// <summary>
		/// Initializes the memory used
		/// </summary>
		/// <param name="lastIndexUsedInPg">memoryWded addresses used</param>
		/// <returns>returns used memory</returns>
		private MemoryObject InitializeMemoryUsed(IList<string> lastIndexUsedInPg) {

			return FindLastMemoryIndexUsedInThisContext(lastIndexUsedInPg);
		}

		/// <summary>
		/// Finds the last memory index used in the current program
		/// </summary>
		/// <param name="simpleOperandType">The simple operand type</param>
		/// <returns>returns the last used memory</returns>
		private MemoryObject FindLastMemoryIndexUsedInProgram(SimpleOperandType simpleOperandType) {
			var lastIndex = _instructionParserEngine.GetLastMemoryObjectUsedInProgram(simpleOperandType);
			if (lastIndex != -1) {
				var collection = GetCollection(simpleOperandType, false);
				// First throws if the engine reports an index that is not in the collection.
				return collection.First(m => m.Index == lastIndex);
			}

			return null;
		}

		/// <summary>
		/// Gets the collection.
		/// </summary>
		/// <param name="simpleOperandType">Type of the simple operand.</param>
		/// <param name="inOnlineMode">if set to <c>true</c> [in online mode].</param>
		/// <returns>returns the collection</returns>
		private static IEnumerable<MemoryObject> GetCollection(SimpleOperandType simpleOperandType, bool inOnlineMode) {
			var projectDescriptor = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject;
			switch (simpleOperandType) {
				case SimpleOperandType.MemoryWord:
					// Online, only words below the allocated object count are candidates, so a
					// word past the allocation is treated as missing.
					return inOnlineMode ? projectDescriptor.SoftwareConfiguration.MemoryWords.Where(mw => mw.Index < projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.TotalObjectNumber) : projectDescriptor.SoftwareConfiguration.MemoryWords;
				case SimpleOperandType.MemoryDoubleWord:
					return inOnlineMode ? projectDescriptor.SoftwareConfiguration.MemoryDoubleWords.Where(md => md.Index < projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.TotalObjectNumber) : projectDescriptor.SoftwareConfiguration.MemoryDoubleWords;
				case SimpleOperandType.MemoryFloatWord:
					return inOnlineMode ? projectDescriptor.SoftwareConfiguration.MemoryFloats.Where(mf => mf.Index < projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.TotalObjectNumber) : projectDescriptor.SoftwareConfiguration.MemoryFloats;
				default:
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Find the last memory object used in this context
		/// </summary>
		/// <param name="addresses">The addresses</param>
		/// <returns>returns the last memory object used in this context</returns>
		private static MemoryObject FindLastMemoryIndexUsedInThisContext(IList<string> addresses) {
			if (addresses.Any()) {
				if (addresses.Count > 1) {
					// Addresses are ordered with AddressComparer rather than as strings, so the
					// numerically highest word is taken.
					return Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(addresses.OrderBy(a => a, AddressComparer.Instance).Last()) as MemoryObject;
				}
				else {
					return Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(addresses.First()) as MemoryObject;
				}
			}
			// With no memory word used, counting starts from %MW0.
			return Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject("%MW0") as MemoryObject;
		}

		/// <summary>
		/// Finds the next free temporary memory address
		/// </summary>
		/// <returns>returns the next free temp memory</returns>
		private MultiFbMemoryFinderResult FindFreeMemory() {
			var result = new MultiFbMemoryFinderResult();

			//on utilise pas la methode elementParser.IsOnline car l'element Ladder Node n'est pas créé dans la section Network b/c multiFB in same rung se fait avant le build de l'element LadderBody
			var isOnline = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext.IsConnected;
			// Online, the ladder node is not built yet, so the connection state is read from the
			// application context instead.
			if (isOnline && !_instructionParserEngine.MultiOperandRanges.MultiFbAllowedOnline)//avec PG droit => FL!=6 interdit, Si FL!=6 => offline not allowed
			{
				result.Error = new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { LocalizationResources.CannotMultiFbInSameRungOnline } };//multi fb in same rung not allowed in creator
				result.Success = false;
				return result;//return empty
			}
			//if already found don't find it again
			if (_rungController.PouController != null && _rungController.PouController.Pou != null) {
				TempMemoryRelation tempMemoryRelation = null;
				if (_rungController.PouController is TransitionPouController) {

					// Transitions take the first match. Elsewhere SingleOrDefault throws if two
					// relations share a section and rung.
					tempMemoryRelation = _projectDescriptor.SoftwareConfiguration.TempMemoriesRelations.FirstOrDefault(
						tmp => tmp.SectionNumber == _rungController.PouController.Pou.SectionNumber && tmp.RungIndex == _rungController.Entity.RungIndex);
				} else {
					//normaly here it is impossible for this to be null because we can have it null just after first creation of multifb or undo just add the multifb
					tempMemoryRelation = _projectDescriptor.SoftwareConfiguration.TempMemoriesRelations.SingleOrDefault(
						tmp => tmp.SectionNumber == _rungController.PouController.Pou.SectionNumber && tmp.RungIndex == _rungController.Entity.RungIndex);
				}
				
				// A relation already stored for this section and rung is reused as it stands,
				// without checking memory bounds again.
				if (tempMemoryRelation != null) {
					result.Success = true;
					result.Addresses.AddRange(tempMemoryRelation.TempMemoryAddresses);
					return result;
				}
			}


			var memoryWordsOnline = GetCollection(SimpleOperandType.MemoryWord, isOnline);

			int incWord;
			int incDouble;
			var LadderPouType = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel;
			var hasValidAddress = true;

			if (Supports.SupportsMultiOpComp(LadderPouType)) {
				if (!Supports.SupportsMultiOpRanges(LadderPouType)) {
					if (MultiOperandHelper.MultiOperandBounds[ManagementLevel.FL6].ContainsKey(IlLadderPouType.Program)) {
						// The FL6 table is used for every level taking this branch. The single
						// reserved word is the last used word plus the smallest bound key plus
						// one; for example, last %MW50 with a minimum key of 6 gives %MW57.
						incWord = _lastMemoryWordUsedInPg.Index + MultiOperandHelper.MultiOperandBounds[ManagementLevel.FL6].Values.Min(v => v.Key); //il faut ajouter le nb de MW dans le FB ex: FB1 => 6
						incDouble = _lastMemoryWordUsedInPg.Index + MultiOperandHelper.MultiOperandBounds[ManagementLevel.FL6].Values.Max(v => v.Value); //il faut ajouter le nb de MW dans le FB ex: FB2 = 9

						int freeIndex = incWord + 1;
						// Addresses the engine already holds for multi-FB rungs win over a fresh
						// computation.
						if (_instructionParserEngine.GetAddressesTempOfRungWithMultipleFb().Any()) {
							result.Success = true;
							result.Addresses.AddRange(_instructionParserEngine.GetAddressesTempOfRungWithMultipleFb());

							return result;
						}

						var memory = memoryWordsOnline.FirstOrDefault(b => b.Index == freeIndex);
						if (memory != null) {
							result.Success = true;
							result.Addresses.Add(memory.Address);
							return result;
						}
					} else {
						throw new InvalidOperationException();//.FL6 is fl with multi op with range and in TM2 and le with only multi op comp
					}
				} else if (Supports.SupportsMultiOpRanges(LadderPouType)) {
					if (MultiFbBounds[LadderPouType].ContainsKey(Depth)) {
						// Two consecutive words just past the last used word plus the depth
						// offset. Depth 3 (Value 5) with last word %MW20 gives incWord 24 and
						// incDouble 25, so the words reserved are %MW26 then %MW25.
						incWord = _lastMemoryWordUsedInPg.Index + MultiFbBounds[LadderPouType][Depth].Value - 1;
						incDouble = _lastMemoryWordUsedInPg.Index + MultiFbBounds[LadderPouType][Depth].Value;

						int freeIndex = incWord + 1;
						int freeIndexDouble = incDouble + 1;
						int index = freeIndexDouble;
						// Walks downward, so the higher index is added first. The first word
						// missing from the collection stops the walk, and control falls through to
						// the not-enough-memory error below.
						while (index >= freeIndex) {
							var memory = memoryWordsOnline.FirstOrDefault(b => b.Index == index);
							if (memory != null) {
								result.Addresses.Add(memory.Address);
							} else {
								hasValidAddress = false;

								break;
							}
							index--;
						}


						if (hasValidAddress) {
							result.Success = true;
							return result;
						}
					} else if (Depth > 5) {//if depth to hight don't allow cause might encounter some bugs
						result.IsInfiniteLoop = true;

						result.Error = new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { string.Format(JaldeMex.Automation.SoMachineBasic.Business.Resources.LocalizationResources.UdfCallMaxDepthReached, 5) } };
						return result;
					}
				} else {
					throw new InvalidOperationException();
				}
			}

			// The error text depends on which multi-operand feature the level supports. Every path
			// that does not succeed ends here, including a search that added some addresses before
			// stopping.
			if (Supports.SupportsMultiOpComp(LadderPouType)) {
				result.Error = new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { LocalizationResources.MultiOperandNotEnoughMemoryWordFL6 } };
			} else if (Supports.SupportsMultiOpOper(LadderPouType)) {
				result.Error = new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { LocalizationResources.MultiOperandNotEnoughMemoryWordFL5 } };
			} else {
				result.Error = new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { LocalizationResources.MultiopFunctionnalLevelError } };
			}

			return result;
		}

		public void ForceTreatment() {
			// Releases the previous words and bits first, so the same rung is never registered
			// twice.
			InvalidatePreviousEvaluation();
			var multiFbMemoryFinderResult = HasAfreeAddress();
			foreach (var addr in multiFbMemoryFinderResult.Addresses)
				for (int i = 0; i < 16; i++) {
					GetFreeDescriptor();
				}
			PushTempAddressUsed();
		}

		/// <summary>
		/// The address of all physical address used
		/// </summary>
		public IEnumerable<string> AddressesUsed {
			get { return _tempObjectsUsed.Select(t => t.Address); }
		}

		public IList<string> BitExtractionAddressUsed {
			get {
				var addressesUsed = new List<string>();
				if (_tempObjectsUsed.Any()) {
					foreach (var addr in _tempObjectsUsed) {
						for (int i = 0; i < 16; i++) {
							// Lists all 16 bits of each reserved word, whether or not
							// GetFreeDescriptor handed them out.
							addressesUsed.Add(string.Format(@"{0}:X{1}", addr.Address, i));
						}
					}
				}
				return addressesUsed;
			}
		}

		/// <summary>
		/// Gets a value indicating whether MultiFb depth is valid
		/// </summary>
		public bool IsMultiFbInSameRung {
			get {
				return _isMultiFbInSameRung;
			}
		}

		/// <summary>
		/// before recalculating free adress desalloc all previously allocated temp mem
		/// </summary>
		public void InvalidatePreviousEvaluation() {
			// Words are unregistered from the engine before the local list is cleared, so no
			// registration is left behind for this rung.
			if (_tempObjectsUsed.Any()) {
				_bitExtractionAddressUsed.Clear();
				foreach (var memoryObject in _tempObjectsUsed) {
					_instructionParserEngine.UnregisterTempObjectForMultiFb(memoryObject, _rungController.Entity.Id);
				}
			}

			_isMultiFbInSameRung = false;
			_tempObjectsUsed.Clear();
			// A null value here forces the next HasAfreeAddress call to evaluate the starting word
			// again.
			_lastMemoryWordUsedInPg = null;
		}

		public MultiFbMemoryFinderResult HasAfreeAddress() {
			// Set before evaluating, so the flag stays true even when no memory is found. Only
			// InvalidatePreviousEvaluation clears it.
			_isMultiFbInSameRung = true;

			EvaluateNodeTempAddress();
			var multiFbMemoryFinderResult = FindFreeMemory();
			// Only a successful search is recorded as used. Registration with the engine happens
			// later, in PushTempAddressUsed.
			if (multiFbMemoryFinderResult.Success) {
				foreach (var address in multiFbMemoryFinderResult.Addresses) {
					_tempObjectsUsed.Add(Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(address) as MemoryObject);
				}
				return multiFbMemoryFinderResult;
			} else {
				return multiFbMemoryFinderResult;
			}

		}

		public string GetFreeDescriptor() {
			if (_tempObjectsUsed.Any()) {
				var index = _bitExtractionAddressUsed.Count;
				// Bits are handed out in order, 16 per reserved word. A 17th call (count 16) gives
				// bit 0 of the second word. Once every bit of every word is taken, the result is
				// null.
				var firstPart = index / 16;
				var secondPart = index % 16;

				if (firstPart < _tempObjectsUsed.Count) {
					var freeAddress = String.Format("{0}:X{1}", _tempObjectsUsed.ElementAt(firstPart).Address, secondPart);
					_bitExtractionAddressUsed.Add(freeAddress); //adding the address that we just "reserved"
					return freeAddress;
				} else {
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Pushs the multi fb.
		/// </summary>
		public void PushTempAddressUsed() {
			if (_tempObjectsUsed.Any()) {
				foreach (MemoryObject memoryObject in _tempObjectsUsed) {
					_instructionParserEngine.RegisterTempObjectForMultiFb(memoryObject, _rungController.Entity.Id);
				}
			}
		}

		/// <summary>
		/// Disposing releases this rung's temporary words from the engine.
		/// </summary>
		public void Dispose() {
			InvalidatePreviousEvaluation();
		}
	}
	#endregion
}

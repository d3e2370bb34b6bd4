/*
 * Keeps one shared list of controller addresses to poll while the editor is connected. It hands
 * that list to a scan-list service and writes the values that come back into the matching
 * in-memory PLC objects. Addresses come from three sources: fixed objects polled on every tab,
 * fixed lists for the configuration and commissioning tabs, and program or watch-list expressions,
 * which are expanded into the concrete words and function-block fields to read. Polled values
 * arrive through the service event in UpdateValues, which also keeps the invalid-address set on
 * the main thread. User edits to subscribed objects go the other way as online writes or force
 * requests, and blocking bulk %M/%MW reads and writes are offered as well.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Services;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    using CodeGeneratorService;
    using Entities.Helpers;

    /// <summary>
    /// Instance gives a lazily created shared object, but the constructor is public, so separate
    /// instances with their own lists and service subscriptions can also exist. Only the creation
    /// of Instance is guarded by a lock; the lists and dictionaries below are changed without
    /// locking, and the value and validity updates are dispatched through AsyncHelper's main-thread
    /// helper.
    /// </summary>
    public class WatchListHelper
    {
        /// <summary>
        /// Resolved in the constructor and left null if the locator cannot supply it. In that case
        /// GetMemories returns null and SetMemories returns an empty dictionary without contacting
        /// the controller.
        /// </summary>
        private readonly IAsyncCodeGeneratorService _codeGeneratorService;
        /// <summary>
        /// Subscribing to its ScanListValuesUpdated event in the constructor is the only route by
        /// which polled values reach UpdateValues. If resolution fails, no values ever arrive.
        /// </summary>
        private readonly IScanListService _scanListService;
        /// <summary>
        /// Addresses whose last poll brought no value. ResetInvalidValues adds each one at most
        /// once, UpdateValidValues removes them, and InvalidAddress exposes this same list object
        /// to callers.
        /// </summary>
        private readonly List<string> _invalidValues;
        /// <summary>
        /// The addresses actually sent for polling. Entries are changed through
        /// _monitoredObjectsAccessor. Duplicates can build up here, for example when the anytime
        /// list and a program expression expand to the same word, and SetScanList drops them before
        /// sending.
        /// </summary>
        private readonly List<string> _monitoredObjects;
        private readonly List<string> _anytimeObjects; // this list is for objects not attached to an UI control. They are therefore specific to the tab.
        /// <summary>
        /// Wraps _monitoredObjects with a 400 ms setting. The dynamic add and remove paths use its
        /// *Delayed methods. Tab rebuilds and teardown use AddRange, ClearCollection and
        /// RemoveRange. Its ReferencedCollectionUpdated event drives SetScanList.
        /// </summary>
        private readonly DelayedCollectionChanger<string> _monitoredObjectsAccessor;
        /// <summary>
        /// True between StartWatchList and StopWatchList. While false, the dynamic add and remove
        /// methods still update their storage lists but leave the polled list and the subscriptions
        /// alone, and property-change and scan-list updates are ignored.
        /// </summary>
        private bool _running;
        /// <summary>
        /// Used only as a set of expanded program-tab addresses; every value stored is
        /// string.Empty. ResetInvalidValues walks its keys to find addresses that a poll result
        /// failed to cover.
        /// </summary>
        private readonly Dictionary<string, string> _monitorableObjects = new Dictionary<string, string>();
        /// <summary>
        /// Maps each subscribed PLC object to the expanded addresses that caused its subscription.
        /// An object stays attached to OnBaseObjectPropertyChanged while its list is non-empty.
        /// Adding the same address twice stores it twice, so two removals are needed before the
        /// object is detached.
        /// </summary>
        private readonly Dictionary<BasePlcObject, List<string>> _monitorableObjectsExpressions;
        /// <summary>
        /// Watch-list expressions kept per controller. The HashSet stops duplicates within one
        /// controller, but two controllers holding the same expression both contribute it to
        /// WatchListStorage.
        /// </summary>
        private readonly Dictionary<WatchListController, HashSet<string>> _watchListControllerStorage;
        /// <summary>
        /// Raw program-screen elements, stored before expansion, that MonitorTab replays into the
        /// scan list on each Program-tab rebuild. It is a List, so storing an element twice keeps
        /// two copies and each removal drops only one.
        /// </summary>
        private readonly List<string> _programStorage;
        private static readonly object InstanceLocker = new object();
        private static WatchListHelper _instance;
        /// <summary>
        /// Last tab passed to MonitorTab, and the enum default until the first call. Program
        /// expressions reach the polled list only while this is ApplicationTab.Program.
        /// </summary>
        private ApplicationTab _currentTab;

        /// <summary>
        /// Flattens every controller's expressions into one lazy sequence. The sequence is
        /// evaluated again on each enumeration, so MonitorTab's Any() check and the replay that
        /// follows both walk the dictionary.
        /// </summary>
        private IEnumerable<string> WatchListStorage
        {
            get
            {
                return _watchListControllerStorage == null
                           ? new List<string>()
                           : _watchListControllerStorage.SelectMany(m => m.Value);
            }
        }

        public static WatchListHelper Instance
        {
            get
            {
                // The outer check avoids taking the lock once the instance exists. The inner
                // check, inside the lock, stops two threads that both saw null from creating two
                // instances.
                if (_instance == null)
                {
                    lock (InstanceLocker)
                    {
                        if (_instance == null)
                        {
                            _instance = new WatchListHelper();
                        }
                    }
                }

                return _instance;
            }
        }

        public bool InstructionsChanged
        {
            get;
            set;
        }

        /// <summary>
        /// The order matters: _monitoredObjects must exist before the accessor wraps it. The update
        /// handler is attached before the anytime objects are seeded, and because _running is still
        /// false at that point, any update raised by the seeding sends nothing.
        /// </summary>
        public WatchListHelper()
        {
            this.LogInfo("WatchListHelper created");
            _monitoredObjects = new List<string>();
            _watchListControllerStorage = new Dictionary<WatchListController, HashSet<string>>();
            _monitoredObjectsAccessor = new DelayedCollectionChanger<string>(_monitoredObjects, TimeSpan.FromMilliseconds(400));
            _monitoredObjectsAccessor.ReferencedCollectionUpdated += MonitoredObjectsCollectionUpdated;

            // Polled on every tab. MonitorTab copies this list into the polled list on each
            // rebuild, and DynamicallyAddAnytimeObjects and DynamicallyRemoveAnytimeObjects change
            // it at run time.
            _anytimeObjects = new List<string>
                                  {
                                      "%SW30", //Type of designed target :
                                      "%SW70",
                                      "%SW58",
                                      "%SW7", // Target state
                                      "%S14", // Simulated mode activ
                                      "%SW118", // Remote access statue high
                                      "%SW120", //ref address
                                      "%SW128", //device use
                                      "%SW129",
                                      "%SW0" //HMI use
                                  };
            // Immediate AddRange, so the anytime objects are already in the polled list before any
            // tab is monitored.
            _monitoredObjectsAccessor.AddRange(_anytimeObjects);
            _invalidValues = new List<string>();
            _running = false;
            _monitorableObjectsExpressions = new Dictionary<BasePlcObject, List<string>>();
            _programStorage = new List<string>();

            // ActivationException from the locator is swallowed. Whichever service was not yet
            // resolved stays null, and without the scan-list subscription no polled values reach
            // this class.
            try
            {
                if (ServiceLocator.Current != null)
                {
                    _codeGeneratorService = ServiceLocator.Current.GetInstance<IAsyncCodeGeneratorService>();

                    _scanListService = ServiceLocator.Current.GetInstance<IScanListService>();
                    _scanListService.ScanListValuesUpdated += ScanListServiceOnScanListValuesUpdated;
                }
            }
            catch (ActivationException)
            {
                // compilation isn't loaded
            }
        }

        /// <summary>
        /// The as-cast returns null when the language model's converter does not implement
        /// ITypeConverter2. UpdateValues calls it only for numeric function-block parameters.
        /// </summary>
        public static ITypeConverter2 TypeConverterForUmas
        {
            get
            {
                return LanguageModelManager.Instance.TypeConverter as ITypeConverter2;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers see later changes. Enumerating it while
        /// UpdateValidValues or ResetInvalidValues changes it throws InvalidOperationException.
        /// </summary>
        public IEnumerable<string> InvalidAddress
        {
            get
            {
                return _invalidValues;
            }
        }

        /// <summary>
        /// Raised by the accessor after it changes _monitoredObjects. The new list is pushed only
        /// while monitoring runs; otherwise the change waits for the next MonitorTab.
        /// </summary>
        private void MonitoredObjectsCollectionUpdated(object sender, EventArgs e)
        {
            if (_running)
            {
                SetScanList();
            }
        }

        /// <summary>
        /// A new list on each call, so callers can add to it freely. MonitorTab adds it after the
        /// anytime objects when the Commissioning tab is monitored; SetScanList later drops the
        /// entries that both lists share, such as %SW7 and %S14.
        /// </summary>
        private static IEnumerable<string> GetCommissioningObjectsToMonitor()
        {
            var monitorableObjects = new List<string>
                                         { "%S50",   //Machine on
                                           "%SW49",  //state machine (in connected state)
                                           "%SW50",  //communication low
                                           "%SW51",  //communication high
                                           "%SW52",  //battery low
                                           "%SW53",  //battery high
                                           "%SW54",  //power low
                                           "%SW55",  //power high
                                           "%SW56",  //user application low
                                           "%SW57",  //user application high
                                           "%SW14",  // EIP Run
                                           "%SW15",  // IOScan Run
                                           "%SW16",  // modbus running
                                           "%SW33",  // Dhcp state
                                           "%SW34",  // Dhcp renewaltimer
                                           "%SW35",  // Dhcp count
                                           "%SW36",  // Dhcp lease time
                                           "%SW37",  // reset IP for Dhcp
                                           "%SW38",  // Dhcp state bis
                                           "%SW62",  //OFS available
                                           "%SW7",   //Target state
                                           "%S14",   //Simulated mode active
                                           "%SW31",  //IP adress (ETH0)
                                           "%SW71",  //IP adress (ETH1)
                                           "%SW32",  //Subnet mask (ETH0)
                                           "%SW72",  //Subnet mask (ETH1)
                                           "%SW98",  //Default gateway
                                           "%SW99",  //Default gateway
                                           "%SW100" /*Default gateway*/ };
            return monitorableObjects;
        }

        /// <summary>
        /// A new list on each call, added by MonitorTab on top of the anytime objects for the
        /// Configuration tab. Overlaps with the anytime list are removed when SetScanList builds
        /// its key set.
        /// </summary>
        private static IEnumerable<string> GetConfigurationObjectsToMonitor()
        {
            var monitorableObjects = new List<string>
                                                      {"%SW7", // Target state
                                                       "%SW118", // Remote Access Status High
                                                       "%SW119", // NRT link state 
                                                       "%SW120", //ref address
                                                       "%SW128", //use device
                                                       "%SW129", //use application
                                                       };
            return monitorableObjects;
        }

        /// <summary>
        /// Each batch of polled address/value pairs is forwarded unchanged to UpdateValues.
        /// </summary>
        private void ScanListServiceOnScanListValuesUpdated(object sender, ScanListValuesEventArgs scanListValuesEventArgs)
        {
            UpdateValues(scanListValuesEventArgs.ScanListValues);
        }

        /// <summary>
        /// Elements are expanded by TreatElements before they are stored, so _anytimeObjects holds
        /// concrete addresses: a timer element becomes its .V, .P and .Q fields, and elements with
        /// no matching object are dropped. While stopped, the additions are only remembered, and
        /// the next MonitorTab copies them into the polled list.
        /// </summary>
        public void DynamicallyAddAnytimeObjects(IEnumerable<string> elementsToScan)
        {
            // that method allow to add item to the scanlist when in any screen (system objects).
            List<string> newObjectsTemp = TreatElements(elementsToScan);
            _anytimeObjects.AddRange(newObjectsTemp);
            if (_running)
            {
                _monitoredObjectsAccessor.AddRangeDelayed(newObjectsTemp);
            }
        }

        /// <summary>
        /// Each expanded address is removed once from _anytimeObjects; List.Remove drops only the
        /// first copy. The whole expanded set is also removed from polling while running, including
        /// addresses that were polled only because of a program expression.
        /// </summary>
        public void DynamicallyRemoveAnytimeObjects(IEnumerable<string> elementsToRemove)
        {
            // that method allow to remove item to the scanlist when in any screen (system objects).
            List<string> removeObjectsTemp = TreatElements(elementsToRemove);
            foreach (string removeObjectTmp in removeObjectsTemp)
            {
                if (_anytimeObjects.Contains(removeObjectTmp))
                {
                    _anytimeObjects.Remove(removeObjectTmp);
                }
            }

            if (_running)
            {
                _monitoredObjectsAccessor.RemoveRangeDelayed(removeObjectsTemp);
            }
        }

        /// <summary>
        /// Returns the controller's stored HashSet itself when present, so changes made through
        /// that reference alter the stored expressions.
        /// </summary>
        public IEnumerable<string> GetMonitoredExpressionsInWatchList(WatchListController watchListController)
        {
            return _watchListControllerStorage.ContainsKey(watchListController) ?
                                                               _watchListControllerStorage[watchListController] :
                                                               new List<string>();
        }

        /// <summary>
        /// Replaces the controller's stored set with the given expressions. An empty argument
        /// leaves any existing set untouched rather than clearing it. Only storage changes here;
        /// polling picks the expressions up on the next Program-tab MonitorTab.
        /// </summary>
        public void StoreWatchlistExpressions(WatchListController watchListController, IEnumerable<string> animationTableObjects)
        {
            if (animationTableObjects.Any())
            {
                if (!_watchListControllerStorage.ContainsKey(watchListController))
                {
                    _watchListControllerStorage.Add(watchListController, new HashSet<string>());
                }
                else
                {
                    _watchListControllerStorage[watchListController].Clear();
                }

                foreach (string monitoredObject in animationTableObjects)
                {
                    if (!_watchListControllerStorage[watchListController].Contains(monitoredObject))
                    {
                        _watchListControllerStorage[watchListController].Add(monitoredObject);
                    }
                }
            }
        }

        /// <summary>
        /// Forgetting a controller does not stop polling its expressions; they leave the polled
        /// list at the next MonitorTab rebuild.
        /// </summary>
        public void CleanWatchlistExpressions(WatchListController watchListController)
        {
            if (!_watchListControllerStorage.ContainsKey(watchListController))
            {
                return;
            }
            _watchListControllerStorage.Remove(watchListController);
        }

        /// <summary>
        /// Adds to the controller's set without clearing it, unlike StoreWatchlistExpressions. It
        /// then always calls the private overload, which does nothing for an empty sequence or when
        /// not running on the Program tab.
        /// </summary>
        public void DynamicallyAddAnimationTableObjects(WatchListController watchListController, IEnumerable<string> animationTableObjects)
        {
            //For exemple if the animation table has a rung containing "%QX3.0" expression animationTableObjects = "%QX3.0"
            if (animationTableObjects.Any())
            {
                if (!_watchListControllerStorage.ContainsKey(watchListController))
                {
                    _watchListControllerStorage.Add(watchListController, new HashSet<string>());
                }
                foreach (string monitoredObject in animationTableObjects)
                {
                    if (!_watchListControllerStorage[watchListController].Contains(monitoredObject))
                    {
                        _watchListControllerStorage[watchListController].Add(monitoredObject);
                    }
                }
            }
            DynamicallyAddAnimationTableObjects(animationTableObjects);
        }

        /// <summary>
        /// Each expression is expanded by TreatSpecificAddress, so "%QX3.0" stays one address and
        /// "%MW306:X4" becomes "%MW306". Each result is queued for polling and recorded in
        /// _monitorableObjects. Every PLC object behind it is then subscribed so that user edits
        /// become online writes.
        /// </summary>
        private void DynamicallyAddAnimationTableObjects(IEnumerable<string> animationTableObjects)
        {
            //For exemple if the animation table has a rung containing "%QX3.0" expression animationTableObjects = "%QX3.0"
            if (_running && _currentTab == ApplicationTab.Program)
            {
                foreach (string animationTableObject in animationTableObjects)
                {
                    foreach (string tmpCom in TreatSpecificAddress(animationTableObject))
                    {
                        // Duplicates are allowed at this step; SetScanList removes them before the
                        // list reaches the service.
                        _monitoredObjectsAccessor.AddDelayed(tmpCom);

                        if (!_monitorableObjects.ContainsKey(tmpCom))
                        {
                            _monitorableObjects.Add(tmpCom, string.Empty);
                        }

                        foreach (BasePlcObject pool in GetPlcObjectAndBitExtractions(tmpCom))
                        {
                            if (!_monitorableObjectsExpressions.ContainsKey(pool))
                            {
                                // obj gets added to the list, containing BasePlcObject's objects
                                _monitorableObjectsExpressions.Add(pool, new List<string> { tmpCom });
                                // Detaching first keeps exactly one handler on the object even if
                                // ResetInvalidValues or UpdateValidValues attached it earlier.
                                pool.PropertyChanged -= OnBaseObjectPropertyChanged;
                                pool.PropertyChanged += OnBaseObjectPropertyChanged;
                            }
                            else
                            {
                                // The address is appended even if already present, which matches
                                // the one-at-a-time removal in the remove paths.
                                _monitorableObjectsExpressions[pool].Add(tmpCom);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The controller entry is dropped once its set becomes empty, so it no longer contributes
        /// to WatchListStorage. The private overload then removes the expressions from polling,
        /// with no check on whether another controller still lists the same expression.
        /// </summary>
        public void DynamicallyRemoveAnimationTableObjects(WatchListController watchListController, IEnumerable<string> animationTableObjects)
        {
            //For exemple if the animation table has a rung containing "%QX3.0" expression animationTableObjects = "%QX3.0"
            if (animationTableObjects.Any() && _watchListControllerStorage.ContainsKey(watchListController))
            {
                foreach (string animationTableObject in animationTableObjects)
                {
                    if (_watchListControllerStorage[watchListController].Contains(animationTableObject))
                    {
                        _watchListControllerStorage[watchListController].Remove(animationTableObject);
                    }
                }
                if (!_watchListControllerStorage[watchListController].Any())
                {
                    _watchListControllerStorage.Remove(watchListController);
                }
            }
            DynamicallyRemoveAnimationTableObjects(animationTableObjects);
        }

        /// <summary>
        /// Mirrors the add overload: every expanded address is queued for removal and taken out of
        /// each backing object's address list. Objects already detached, or addresses already gone,
        /// are logged and skipped, so repeated removals are harmless.
        /// </summary>
        private void DynamicallyRemoveAnimationTableObjects(IEnumerable<string> animationTableObjects)
        {
            //For exemple if the animation table has a rung containing "%QX3.0" expression animationTableObjects = "%QX3.0"
            if (_running && _currentTab == ApplicationTab.Program)
            {
                foreach (string animationTableObject in animationTableObjects)
                {
                    foreach (string tmpCom in TreatSpecificAddress(animationTableObject))
                    {
                        // obj gets removed from the keylist
                        _monitoredObjectsAccessor.RemoveDelayed(tmpCom);

                        foreach (BasePlcObject pool in GetPlcObjectAndBitExtractions(tmpCom))
                        {
                            if (!_monitorableObjectsExpressions.ContainsKey(pool))
                            {
                                this.LogInfo(string.Format("{0} has already been removed from dictionary", pool.Address));
                                continue;
                            }

                            if (!_monitorableObjectsExpressions[pool].Contains(tmpCom))
                            {
                                this.LogInfo(string.Format("{0} has already been removed from dictionary", tmpCom));
                                continue;
                            }

                            // Only one copy of the address is removed. The object is detached from
                            // OnBaseObjectPropertyChanged only when its last address goes.
                            _monitorableObjectsExpressions[pool].Remove(tmpCom);
                            if (_monitorableObjectsExpressions[pool].Count == 0)
                            {
                                _monitorableObjectsExpressions.Remove(pool);
                                pool.PropertyChanged -= OnBaseObjectPropertyChanged;
                            }

                            // The set entry is removed as soon as any backing object drops the
                            // address.
                            if (_monitorableObjects.ContainsKey(tmpCom))
                            {
                                _monitorableObjects.Remove(tmpCom);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes one stored copy per element and leaves polling untouched; the effect shows at
        /// the next Program-tab rebuild.
        /// </summary>
        public void RemoveItemsFromProgramStorage(IEnumerable<string> elementsToRemove)
        {
            foreach (string elementToRemove in elementsToRemove)
            {
                if (_programStorage.Contains(elementToRemove))
                {
                    _programStorage.Remove(elementToRemove);
                }
            }
            this.LogDebug("program storage " + _programStorage.Count);
        }

        /// <summary>
        /// Elements are stored raw, without expansion, and do not reach polling until MonitorTab
        /// replays _programStorage through DynamicallyAddItemsToScanList.
        /// </summary>
        public void StoreProgramItems(IEnumerable<string> elementsToStore)
        {
            _programStorage.AddRange(elementsToStore);
            this.LogDebug("program storage " + _programStorage.Count);
        }

        /// <summary>
        /// Elements are expanded with TreatElements; a counter element, for example, becomes seven
        /// field addresses. The raw elements are stored when addToProgramStorage is true. The
        /// expansions are polled and subscribed only when running on the Program tab.
        /// </summary>
        public void DynamicallyAddItemsToScanList(IEnumerable<string> elementsToAdd, bool addToProgramStorage)
        {
            // that method allow to add item to the scan list when in "program" screen.
            List<string> newObjectsTemp = TreatElements(elementsToAdd);
            if (addToProgramStorage)
            {
                // The raw elementsToAdd are stored, not the expansions, so each replay expands
                // them again. MonitorTab passes false so that replaying _programStorage neither
                // appends to it nor changes it while it is being enumerated.
                _programStorage.AddRange(elementsToAdd);
                this.LogDebug("program storage " + _programStorage.Count);
            }

            if (_running && _currentTab == ApplicationTab.Program)
            {
                foreach (string tmpCom in newObjectsTemp)
                {
                    _monitoredObjectsAccessor.AddDelayed(tmpCom);

                    if (!_monitorableObjects.ContainsKey(tmpCom))
                    {
                        _monitorableObjects.Add(tmpCom, string.Empty);
                    }

                    foreach (BasePlcObject obj in GetPlcObjectAndBitExtractions(tmpCom))
                    {
                        if (!_monitorableObjectsExpressions.ContainsKey(obj))
                        {
                            // obj gets added to the list, containing BasePlcObject's objects
                            _monitorableObjectsExpressions.Add(obj, new List<string> { tmpCom });
                            obj.PropertyChanged -= OnBaseObjectPropertyChanged;
                            obj.PropertyChanged += OnBaseObjectPropertyChanged;
                        }
                        else
                        {
                            _monitorableObjectsExpressions[obj].Add(tmpCom);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Program storage is trimmed whether or not monitoring runs; polling and subscriptions
        /// change only when running on the Program tab. Raw elements are matched against storage,
        /// while the expanded forms are removed from polling.
        /// </summary>
        public void DynamicallyRemoveItemsToScanList(IEnumerable<string> elementsToRemove)
        {
            // that method allow to remove item to the scanlist when in "program" screen.
            List<string> removeObjectsTemp = TreatElements(elementsToRemove);

            foreach (string elementToRemove in elementsToRemove)
            {
                if (_programStorage.Contains(elementToRemove))
                {
                    _programStorage.Remove(elementToRemove);
                }
            }
            this.LogDebug("program storage " + _programStorage.Count);

            if (_running && _currentTab == ApplicationTab.Program)
            {
                foreach (string tmpCom in removeObjectsTemp)
                {
                    // obj gets removed from the keylist
                    _monitoredObjectsAccessor.RemoveDelayed(tmpCom);

                    foreach (BasePlcObject obj in GetPlcObjectAndBitExtractions(tmpCom))
                    {
                        if (!_monitorableObjectsExpressions.ContainsKey(obj))
                        {
                            this.LogInfo(string.Format("{0} has already been removed from dictionary", obj.Address));
                            continue;
                        }

                        if (!_monitorableObjectsExpressions[obj].Contains(tmpCom))
                        {
                            this.LogInfo(string.Format("{0} has already been removed from dictionary", tmpCom));
                            continue;
                        }

                        _monitorableObjectsExpressions[obj].Remove(tmpCom);
                        if (_monitorableObjectsExpressions[obj].Count == 0)
                        {
                            _monitorableObjectsExpressions.Remove(obj);
                            obj.PropertyChanged -= OnBaseObjectPropertyChanged;
                        }

                        if (_monitorableObjects.ContainsKey(tmpCom))
                        {
                            _monitorableObjects.Remove(tmpCom);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The tab is always recorded. When running, the polled list is rebuilt from scratch: clear
        /// it, detach every subscribed object, re-add the anytime objects, add the tab's own
        /// objects, then push. When stopped, StartWatchList later calls this again with the
        /// recorded tab.
        /// </summary>
        public void MonitorTab(ApplicationTab tab, bool monitorProgram)
        {
            _currentTab = tab;
            if (_running)
            {
                // Clearing first keeps addresses from the previous tab out of the new scan list.
                // The RemoveRange calls inside UnsubscribeAndClearAnimationTableObjects then find
                // nothing left to remove.
                _monitoredObjectsAccessor.ClearCollection();

                UnsubscribeAndClearAnimationTableObjects();
                _monitoredObjectsAccessor.AddRange(_anytimeObjects); // Objects that will be scanned in any tab
                switch (_currentTab)
                {
                    // select obj tabs
                    case ApplicationTab.Program:
                        // With monitorProgram false, the Program tab polls only the anytime
                        // objects, and no program or watch-list object is subscribed.
                        if (monitorProgram)
                        {
                            // The replay passes the running and Program-tab checks in the private
                            // overloads because _currentTab was set to Program above.
                            if (WatchListStorage.Any())
                            {
                                DynamicallyAddAnimationTableObjects(WatchListStorage);
                            }

                            if (_programStorage.Any())
                            {
                                DynamicallyAddItemsToScanList(_programStorage, false);
                            }
                        }
                        break;

                    case ApplicationTab.Configuration:
                        _monitoredObjectsAccessor.AddRange(GetConfigurationObjectsToMonitor());
                        break;

                    case ApplicationTab.Commissioning:
                        _monitoredObjectsAccessor.AddRange(GetCommissioningObjectsToMonitor());
                        break;
                }

                // The new list is pushed directly, so it does not wait for the accessor's update
                // event.
                SetScanList();
            }
        }

        /// <summary>
        /// Sent asynchronously. The callback only logs whether the controller accepted the request;
        /// the object's own Force value is left as it was set.
        /// </summary>
        public void ForceOnlineIo(ForceIoEnum forceType, string address)
        {
            _codeGeneratorService.BeginForceOnlineIo(forceType, address, t2 =>
                {
                    ActionResult actionResult = _codeGeneratorService.EndForceOnlineIo(t2);
                    if (actionResult.Success)
                    {
                        this.LogInfo("ForceOnlineIo OK");
                    }
                    else
                    {
                        this.LogWarn("ForceOnlineIo failed");
                    }
                }, null);
        }

        /// <summary>
        /// Turns user edits on subscribed objects into online writes while monitoring runs.
        /// Function blocks exposing IFunctionBlock write the parameter whose runtime property
        /// changed. A Force change sends a force request instead. Single objects and monitorable
        /// function blocks write the runtime value they report. Nothing is sent when no valid value
        /// was found.
        /// </summary>
        private void OnBaseObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // These properties change without any runtime value being edited, so they must not
            // cause writes.
            if (e.PropertyName == "Usages" || e.PropertyName == "Used" || e.PropertyName == "EqUsed" || e.PropertyName == "IsAllocated" ||
                e.PropertyName == "Symbol" || e.PropertyName == "Comment")
            {
                return;
            }

            if (!_running)
            {
                return;
            }

            var strValue = string.Empty;
            var strBitExtractionOrFbParameter = string.Empty;
            var valueIsValid = false;

            var plcObj = sender as BasePlcObject;

            //For UserFunctionObject only: get style at index zero
            var userFunctionObject = plcObj as UserFunctionObject;
            // User function objects are written at their compiled address rather than their
            // displayed one.
            var monitoredAddress = userFunctionObject != null ? userFunctionObject.CompiledAddress : plcObj.Address;

            var fb = sender as IFunctionBlock;
            if (fb != null)
            {
                var fbParams = fb.Parameters.Cast<IFunctionBlockParameterElement>();
                // Matches the parameter by its runtime-value property name. SingleOrDefault throws
                // if two parameters share that name, and gives null when none does, in which case
                // nothing is written.
                var fbParam = fbParams.Where(p => p.RuntimeValuePropertyName == e.PropertyName).SingleOrDefault();
                if (fbParam != null)
                {
                    valueIsValid = true;
                    // The suffix is the parameter's visible name in upper case, so a parameter
                    // shown as "p" is written at "<address>.P".
                    strBitExtractionOrFbParameter = string.Format(".{0}", fbParam.VisibleName.ToUpperInvariant());
                    var paramValue = fbParam.RuntimeValue ?? fbParam.Value;
                    // The runtime value is preferred over the configured value. Enumeration values
                    // are sent as their integer form.
                    strValue = (fbParam.IsEnumeration ? (int)paramValue : paramValue).ToString();
                }
            }
            else if (e.PropertyName == "Force")
            {
                // A force request replaces the write, so the method returns before reaching the
                // write below.
                this.ForceOnlineIo(((IForcableValue)sender).Force, monitoredAddress);
                return;
            }
            else
            {
                IMonitorableSingleObject monitoredObject = sender as IMonitorableSingleObject;
                if (monitoredObject != null)
                {
                    // Only a change to the property named by MonitorableObjectPropertyName
                    // triggers a write; other property changes on the object are ignored. An empty
                    // runtime value also suppresses the write.
                    if (monitoredObject.MonitorableObjectPropertyName == e.PropertyName)
                    {
                        strValue = monitoredObject.GetRuntimeValue();
                        valueIsValid = !string.IsNullOrEmpty(strValue);
                    }
                }

                // This check is not an else branch. For an object that is both a monitorable
                // single object and a monitorable function block, this result and its parameter
                // suffix replace the one above.
                var monitoredFunctionBlock = sender as IMonitorableFunctionBlock;
                if (monitoredFunctionBlock != null)
                {
                    strValue = monitoredFunctionBlock.GetRuntimeValue(e.PropertyName, out var fbParameterName);
                    valueIsValid = !string.IsNullOrEmpty(strValue);
                    strBitExtractionOrFbParameter = string.Format(".{0}", fbParameterName.ToUpperInvariant());
                }
            }

            // The target is the monitored address plus any suffix: "%MW5" for a plain word, or
            // "<block>.P" for a block field. The call is asynchronous, and its outcome is only
            // logged.
            if (valueIsValid)
            {
                _codeGeneratorService.BeginWriteObjectOnline(
                    monitoredAddress + strBitExtractionOrFbParameter,
                    strValue,
                    t2 =>
                        {
                            ActionResult actionResult = _codeGeneratorService.EndWriteObjectOnline(t2);
                            if (actionResult.Success)
                            {
                                this.LogInfo("WriteObjectOnline OK (" + plcObj.Address + ")");
                            }
                            else
                            {
                                this.LogWarn("WriteObjectOnline failed (" + plcObj.Address + ")");
                            }
                        },
                    null);
            }
        }

        /// <summary>
        /// The first call sets the running flag and rebuilds polling for the current tab. While
        /// already running, a true argument rebuilds only when on the Program tab, through
        /// UpdateMonitorProgram; a false argument does nothing.
        /// </summary>
        public void StartWatchList(bool monitorProgram)
        {
            if (!_running)
            {
                _running = true;

                MonitorTab(_currentTab, monitorProgram);
            }
            else
            {
                if (monitorProgram)
                {
                    UpdateMonitorProgram(true);
                }
            }
        }

        /// <summary>
        /// Runs only while monitoring and while the application context reports a connection.
        /// Errors are logged rather than thrown, so the caller's flow continues.
        /// </summary>
        public void SetScanList()
        {
            try
            {
                if (_running && JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.ApplicationContext.IsConnected)
                {
                    var monitoredObjects = new Dictionary<string, string>();
                    // because to keep the same order between _monitoredObjects and _allObjects, _allObjects can not be a hashset.
                    // but to remove duplicates, __monitoredObjects which is a List<string> must be transformed into a dictionary with unique keys 
                    // if you want to avoid discrepancies between dictionary Lists (ScanListValues, MonitorableObjects, MonitorableObjectsExpressions). 
                    // As dictionary doesn't force order in addition to LIST, It is necessary to recreate a tempo dictionary which will contain all discrepan
                    // te objects. Because all called methods like obj.getPlcObjectAndBitExtractions(), OnBaseObjectPropertyChanged methods use __monitoredObjects list as 
                    // first paramter(monitoredObjectsKeys), it is why it cannot be a dictionary.
                    foreach (string obj in _monitoredObjects.ToArray())
                    {
                        if (!monitoredObjects.ContainsKey(obj))
                        {
                            monitoredObjects.Add(obj, string.Empty);
                        }
                    }

                    // An empty list is never sent, so in that case the service keeps whatever list
                    // it had before.
                    if (monitoredObjects.Count > 0)
                    {
                        _scanListService.SetScanList(monitoredObjects.Keys.ToList());
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError(string.Format(CultureInfo.InvariantCulture, "Failed to update scan list: {0} ", ex));
            }
        }

        /// <summary>
        /// The order matters. The flag is cleared first, so events still in flight skip their work.
        /// Polling is then stopped, every subscription is detached, and queued delayed changes are
        /// dropped. _monitoredObjects itself keeps its entries until the next MonitorTab clears and
        /// rebuilds it.
        /// </summary>
        public void StopWatchList()
        {
            _running = false;
            _scanListService.Stop(true);
            UnsubscribeAndClearAnimationTableObjects();
            _monitoredObjectsAccessor.ClearPending();
        }

        /// <summary>
        /// Each subscribed object is detached and its recorded addresses are removed from the
        /// polled list right away. Both tracking dictionaries are then emptied, so later removals
        /// of the same addresses only log.
        /// </summary>
        private void UnsubscribeAndClearAnimationTableObjects()
        {
            foreach (KeyValuePair<BasePlcObject, List<string>> pool in _monitorableObjectsExpressions)
            {
                BasePlcObject obj = pool.Key;
                obj.PropertyChanged -= OnBaseObjectPropertyChanged;
                List<string> objs = pool.Value;
                _monitoredObjectsAccessor.RemoveRange(objs);
            }
            _monitorableObjectsExpressions.Clear();
            _monitorableObjects.Clear();
        }

        /// <summary>
        /// A user function object resolves to itself alone. Any other address gets the list the
        /// project's object table returns for it, which the callers treat as every object needing a
        /// subscription.
        /// </summary>
        private IList<BasePlcObject> GetPlcObjectAndBitExtractions(string monitoredAddress)
        {
            var selectedUfo = MonitoringHelper.GetMonitoredObject(monitoredAddress, false) as UserFunctionObject;
            return selectedUfo != null ? new List<BasePlcObject> { selectedUfo } : JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.PlcObjects.GetPlcObjectAndBitExtractions(monitoredAddress);
        }

        /// <summary>
        /// method used by the Watchlist to apply new read values to objects
        /// </summary>
        /// <param name="result"></param>
        private void UpdateValues(IDictionary<string, string> result)
        {
            // remove all notified address (outside of devices)
            ResetInvalidValues(result);

            // Each polled pair is matched to its object and applied according to the operand type
            // of the converted descriptor. A failure on one pair is logged and the loop goes on
            // with the next. Double and float words are only marked as changed here; their values
            // are built from the two word values after the loop.
            foreach (var item in result)
            {
                var descriptor = item.Key;
                var valueStr = item.Value;

                var plcObj = MonitoringHelper.GetMonitoredObject(descriptor, false);

                bool hasChanged = false;
                if (plcObj != null)
                {
                    try
                    {
                        SimpleOperandType operandType =
                            JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.PlcObjects.ConvertInstructionFromBusCoupler(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject, descriptor).ItsOperandType(); // plcObj could not be used here, since for the Bitextraction we have a constant instead of a MemoryWordBitExtraction!

                        if (operandType == SimpleOperandType.GenericFunctionBlock)
                        {
                            //we need fbParameterExpression because system.StepQN/QP/QD/QT are not instance of TimerFunctionBlock. So can not apply normal use case.
                            var expressionStrings = descriptor.Split('.');
                            var stFbParameter = expressionStrings.Length == 2 ? expressionStrings[1] : string.Empty;
                            IFunctionBlockMonitorable functionBlock = plcObj as IFunctionBlockMonitorable;
                            IFunctionBlockElement fbParameterElement = functionBlock.GetMonitorableElements()
                                .SingleOrDefault(item2 => stFbParameter.Equals(item2.VisibleName.ToUpperInvariant()));

                            if (fbParameterElement != null)
                            {
                                if (fbParameterElement.KindOf == KindOfFunctionBlockElement.Bool)
                                {
                                    // Boolean elements become true only for the string "1"; any
                                    // other text sets false.
                                    hasChanged = fbParameterElement.SetRuntimeValue(valueStr == "1");
                                }
                                else
                                {
                                    var parameter = fbParameterElement as IFunctionBlockParameterElement;
                                    // Only numeric compiled types are converted and applied; other
                                    // non-boolean parameters keep their previous runtime value.
                                    if (LanguageModelManager.Instance.TypeInfo.IsNumber(parameter.CompiledType))
                                    {
                                        object intOut = null;
                                        TypeConverterForUmas.GetIntegerForUmasUsage(valueStr, parameter.CompiledType, out intOut, false);
                                        hasChanged = fbParameterElement.SetRuntimeValue(intOut);
                                    }
                                }
                            }
                        }
                        else
                        {
                            var valueWithoutMask = valueStr;
                            //valueWithoutMask: force value is automatically added by Ctrl when force dialog is opened, we must filter it out
                            if (valueStr.Contains(";"))
                            {
                                // For example, "12;1" is applied as "12", while the full string is
                                // still read below for the force state.
                                valueWithoutMask = valueStr.Split(';')[0];
                            }

                            if (operandType == SimpleOperandType.MemoryDoubleWord ||
                                operandType == SimpleOperandType.MemoryFloatWord)
                            {
                                /* The DoubleWord and FloatWord value are not notify to the object. Instead
                                 * the 2 Word value are notified. They are merged in this method, below the foreach.
                                 */
                                hasChanged = true;
                            }
                            else if (plcObj is IMonitorableSingleObject)
                            {
                                //If this is a double or float word we remove the convertion of the value
                                if (plcObj is UserFunctionDoubleObject ||
                                    plcObj is UserFunctionFloatObject)
                                {
                                    // The polled text is parsed as long and then cast to int. In
                                    // an unchecked context, 4294967295 becomes -1. Text that does
                                    // not parse ends in the catch handlers below.
                                    long valueTemp = long.Parse(valueWithoutMask);
                                    valueWithoutMask = ((int)valueTemp).ToString(CultureInfo.InvariantCulture);
                                }

                                hasChanged = MonitorableValueHelper.SetMonitorablePropertyValue(plcObj, valueWithoutMask);
                            }
                            else if (plcObj is IMonitorableFunctionBlock)
                            {
                                // The descriptor is passed along so that the helper can choose
                                // which block field receives the value.
                                hasChanged = MonitorableValueHelper.SetMonitorablePropertyValue(plcObj, descriptor, valueWithoutMask);
                            }

                            //Force detecting & treating
                            if (plcObj is IForcableValue monitoredObject)
                            {
                                //0 bit = Force value
                                //1 bit = Force lock
                                //2 bit = Not forced
                                var forceIoEnum = ForceIoEnum.NotForced;
                                // The force state comes from the second field after ';'. A "1"
                                // there means the input is forced, and the first field tells
                                // whether it is forced to false or to true. A value with no ';'
                                // counts as not forced.
                                if (valueStr.Contains(";") && valueStr.Split(';')[1] == "1")
                                {
                                    // For example, "0;1" gives ForceFalse, "5;1" gives ForceTrue,
                                    // and "5;0" or "5" stays NotForced.
                                    forceIoEnum = (valueStr.Split(';')[0] == "0") ? ForceIoEnum.ForceFalse : ForceIoEnum.ForceTrue;
                                }
                                // The OR keeps hasChanged true when the value changed but the
                                // force state did not.
                                hasChanged |= monitoredObject.SetForce(forceIoEnum);
                            }
                        }

                        // Called for every resolved object, even when nothing changed, so that an
                        // address listed as invalid can be cleared once it answers again.
                        UpdateValidValues(descriptor, plcObj, hasChanged);
                    }
                    catch (FormatException)
                    {
                        this.LogWarn(string.Format(CultureInfo.InvariantCulture, "GetObjectsValues parse exception (key : {0} || value : {1})", descriptor, valueStr));
                    }
                    catch (Exception ex)
                    {
                        this.LogWarn(string.Format(CultureInfo.InvariantCulture,
                                                   "GetObjectsValues unknown exception (key : {0} || value : {1}) : {2}", descriptor, valueStr, ex.Message));
                    }
                }
                else
                {
                    //Cannot find the plc object to apply the value.
                    this.LogWarn(string.Format(CultureInfo.InvariantCulture, "UpdateValues plcObj is null (key : {0} || value : {1})", descriptor, valueStr));
                }
            }

            // Runs once per batch, after every word value has been applied, so that each double or
            // float word is built from the two words of the same poll.
            ComputeDoublesAndFloats();
        }

        // removes from invalid addresses all valid item element <= all valid item address
        private void ResetInvalidValues(IDictionary<string, string> result)
        {
            // Runs through the main-thread helper. A monitored address counts as answered when
            // some result key equals its converted form with any ":X…" suffix removed;
            // "%MW306:X4", for example, is matched by "%MW306". Unanswered addresses that resolve
            // to an object are then judged, flagged, notified and have their runtime values reset.
            AsyncHelper.ExecuteActionInMainThread(() =>
            {
                // The loop works over a copy of the keys. For each address, the lambda converts
                // the address again for every result pair.
                var keys = new List<string>(_monitorableObjects.Keys);
                foreach (string monitoredAddress in keys)
                {
                    if (result.Any(kvp =>
                    {
                        var tempAddress = JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.PlcObjects.ConvertInstructionFromBusCoupler(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject, monitoredAddress);
                        if (tempAddress.Contains(":X"))
                        {
                            tempAddress = tempAddress.Substring(0, tempAddress.IndexOf(":X"));
                        }

                        return tempAddress == kvp.Key;
                    }))
                    {
                        continue;
                    }

                    var objectInErrorsTemp = JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(monitoredAddress, true, true);

                    // Avoid to log the below error because it is normal that seDo.B3 is not valid.
                    // The first item of the array is a channel address which means that the item is supposed to be valid, whereas the second one in an object
                    // extraction which means that it is not supposed to be valid.
                    if (objectInErrorsTemp == null)
                    {
                        continue;
                    }

                    bool invalidObject = true;
                    if (objectInErrorsTemp is ShiftBitRegister || objectInErrorsTemp is JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.StepCounter)
                    {
                        // Shift-bit registers and step counters are polled only through their
                        // fields, so block "X" counts as valid when any result key starts with
                        // "X", such as "X.3".
                        invalidObject = !result.Keys.Any(k => k.StartsWith(monitoredAddress));
                    }

                    if (objectInErrorsTemp is UserDefineFunctionBlock udfblock)
                    {
                        invalidObject = udfblock.Parameters.All(param => monitoredAddress != string.Format("{0}.{1}", ((BasePlcObject)udfblock).Address, param.DisplayedAddress.Substring(1))) &&
                                        udfblock.Outputs.All(output => monitoredAddress != string.Format("{0}.{1}", ((BasePlcObject)udfblock).Address, ((UserDefineFunctionBlockIo)output).Name));
                    }

                    if (invalidObject)
                    {
                        if (!_invalidValues.Contains(monitoredAddress))
                        {
                            _invalidValues.Add(monitoredAddress);
                        }

                        objectInErrorsTemp.NotifyInvalidValue(monitoredAddress);

                        //Setting to null any properties found in error (like .P0, .R,...)
                        string strBitExtractionOrFbParameter = null;
                        // The field part is passed to the reset, so "X.P0" resets ".P0". An
                        // address without a dot passes null.
                        if (monitoredAddress.Contains('.'))
                        {
                            strBitExtractionOrFbParameter = "." + monitoredAddress.Split('.')[1];
                        }

                        // The handler is detached during the reset so that the property changes it
                        // raises are not sent back to the controller as writes. It is reattached
                        // only if the object is still tracked.
                        objectInErrorsTemp.PropertyChanged -= OnBaseObjectPropertyChanged;
                        if (objectInErrorsTemp is IMonitorableObject monitorableObjectInErrorTemp)
                        {
                            monitorableObjectInErrorTemp.ResetRuntimeValues(strBitExtractionOrFbParameter);
                        }

                        //If not, then it means that the address has been deleted from the watchlist and we don't need to subscribe to the event
                        if (_monitorableObjectsExpressions.ContainsKey(objectInErrorsTemp))
                        {
                            objectInErrorsTemp.PropertyChanged += OnBaseObjectPropertyChanged;
                        }
                    }
                }
            }, false, 1);
        }

        private void UpdateValidValues(string descriptor, BasePlcObject plcObj, bool hasChanged)
        {
            // Runs through the main-thread helper. An exact match clears the descriptor.
            // Otherwise, invalid entries whose converted form without the ":X…" suffix equals the
            // descriptor are all cleared; "%MW306:X4" is cleared by "%MW306". A shift-bit register
            // field clears its base block, and a bare block clears every entry containing its
            // name.
            AsyncHelper.ExecuteActionInMainThread(() =>
            {
                // this two values may not be at same index in the array.
                // if a be is known and c is unknown and that c length is greater than b, The index of b will be smalle than those of c
                if (_invalidValues.Contains(descriptor))
                {
                    // RemoveAll also drops any repeated copies of the descriptor.
                    _invalidValues.RemoveAll(s => s == descriptor);
                    plcObj.NotifyValidValue(descriptor);
                }
                else if (_invalidValues.Any(p =>
                    {
                        var tempAddress = JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.PlcObjects.ConvertInstructionFromBusCoupler(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject, p);
                        if (tempAddress.Contains(":X"))
                        {
                            tempAddress = tempAddress.Substring(0, tempAddress.IndexOf(":X"));
                        }

                        return tempAddress == descriptor;
                    }))
                {
                    var toRemove = _invalidValues.Where(p =>
                    {
                        var tempAddress = JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.PlcObjects.ConvertInstructionFromBusCoupler(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject, p);
                        if (tempAddress.Contains(":X"))
                        {
                            tempAddress = tempAddress.Substring(0, tempAddress.IndexOf(":X"));
                        }

                        return tempAddress == descriptor;
                    }).ToList();

                    _invalidValues.RemoveAll(s => toRemove.Contains(s));
                    foreach (string s in toRemove)
                    {
                        plcObj.NotifyValidValue(s);
                    }
                }
                else if (descriptor.ItsOperandType() == SimpleOperandType.ShiftBitRegisterFunctionBlock)
                {
                    if (descriptor.Contains('.'))
                    {
                        // "X.3" is reduced to "X", so the block's own invalid flag clears when any
                        // of its fields answers.
                        descriptor = descriptor.Split(new[] { '.' })[0];
                        if (_invalidValues.Contains(descriptor))
                        {
                            _invalidValues.RemoveAll(s => s == descriptor);
                            plcObj.NotifyValidValue(descriptor);
                        }
                    }
                    else
                    {
                        var toRemove = _invalidValues.Where(i => i.Contains(descriptor)).ToList();
                        foreach (string s in toRemove)
                        {
                            _invalidValues.Remove(s);
                            plcObj.NotifyValidValue(s);
                        }
                    }
                }

                if (hasChanged)
                {
                    // The handler is detached before the forced refresh so that the refresh is not
                    // taken for a user edit and written back. It is reattached only while the
                    // object is still tracked.
                    plcObj.PropertyChanged -= OnBaseObjectPropertyChanged;
                    plcObj.RaisePropertyChanged(string.Empty, false, true); //Forcing object to refresh its displayed value
                    if (_monitorableObjectsExpressions.ContainsKey(plcObj))
                    {
                        plcObj.PropertyChanged += OnBaseObjectPropertyChanged;
                    }
                }
            }, false, 1);
        }

        /// <summary>
        /// Each polled %MF or %MD address is rebuilt from its two words. For "%MF10", the low word
        /// is "%MW10" and the high word is "%MW11". A word with no value counts as 0, and the pair
        /// is skipped unless both resolve to MemoryWord objects.
        /// </summary>
        private void ComputeDoublesAndFloats()
        {
            //MF value is a combination of 2 MW objects values

            IEnumerable<string> doubleAndFloatObjects = _monitoredObjects.ToArray().Where(ld => ld.Contains("%MF") || ld.Contains("%MD"));
            foreach (string doubleOrFloat in doubleAndFloatObjects)
            {
                // Replacing both 'F' and 'D' turns either prefix into "%MW". Substring(0, 3) takes
                // that prefix, and the number after it plus one names the high word.
                string wordLsb = doubleOrFloat.Replace('F', 'W').Replace('D', 'W');
                string wordMsb = wordLsb.Substring(0, 3) + (int.Parse(wordLsb.Substring(3)) + 1);
                BasePlcObject lsb = JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(wordLsb, true, true);
                BasePlcObject msb = JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(wordMsb, true, true);
                if ((lsb is MemoryWord lsbWord) && (msb is MemoryWord msbWord))
                {
                    int lsbValue = lsbWord.Value ?? 0;
                    int msbValue = msbWord.Value ?? 0;
                    BasePlcObject obj = JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(doubleOrFloat, true, true);

                    // Casting the low word to ushort keeps it unsigned, so it cannot subtract. For
                    // example, low -1 and high 1 give 65535 + 65536 = 131071. The shifted high
                    // word wraps in an unchecked context.
                    int convertedValue = (ushort)lsbValue + (msbValue << 16);
                    switch (doubleOrFloat.ItsOperandType())
                    {
                        case SimpleOperandType.MemoryDoubleWord:
                            // Both word kinds receive the same combined integer text; the target
                            // object handles any further conversion.
                            obj.SetMonitorablePropertyValue(convertedValue.ToString(CultureInfo.InvariantCulture));
                            break;
                        case SimpleOperandType.MemoryFloatWord:
                            obj.SetMonitorablePropertyValue(convertedValue.ToString(CultureInfo.InvariantCulture));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// True only for the eleven I/O and I/O-scanner operand types listed; every other type,
        /// including memories and system objects, gives false.
        /// </summary>
        public static bool IsIo(string address)
        {
            SimpleOperandType operandType = address.ItsOperandType();
            return (operandType == SimpleOperandType.AnalogInput ||
                operandType == SimpleOperandType.AnalogOutput ||
                operandType == SimpleOperandType.DiscretInput ||
                operandType == SimpleOperandType.DiscretOutput ||
                operandType == SimpleOperandType.AnalogIoStatus ||
                operandType == SimpleOperandType.DigitalInputIoScanner ||
                operandType == SimpleOperandType.DigitalOutputIoScanner ||
                operandType == SimpleOperandType.RegisterInputIoScanner ||
                operandType == SimpleOperandType.RegisterOutputIoScanner ||
                operandType == SimpleOperandType.RegisterDeviceIoScannerStatus || operandType == SimpleOperandType.RegisterInputIoScannerStatus);
        }

        /// <summary>
        /// Expands user-visible elements into the concrete addresses to poll. Elements with no
        /// monitored object are dropped, and dotted elements go to TreatSpecificAddress. Function
        /// blocks become fixed field lists, such as a timer "X" giving "X.V", "X.P" and "X.Q". Step
        /// counters give nothing, and everything else goes to TreatSpecificAddress.
        /// </summary>
        private static List<string> TreatElements(IEnumerable<string> elementsToTreat)
        {
            var elementsToReturn = new List<string>();
            foreach (string element in elementsToTreat)
            {
                BasePlcObject plcObject = MonitoringHelper.GetMonitoredObject(element, true);
                if (plcObject != null)
                {
                    if (element.Contains("."))
                    {
                        // generate only for hmi variable
                        elementsToReturn.AddRange(TreatSpecificAddress(element));
                    }
                    else
                    {
                        switch (element.ItsOperandType())
                        {
                            case SimpleOperandType.StepCounterFunctionBlock:
                                // Step counters contribute no addresses; continue moves straight
                                // on to the next element.
                                continue;

                            case SimpleOperandType.TimerFunctionBlock:
                                elementsToReturn.Add(element + ".V");
                                elementsToReturn.Add(element + ".P");
                                elementsToReturn.Add(element + ".Q");
                                continue;

                            case SimpleOperandType.ShiftBitRegisterFunctionBlock:
                                // A shift-bit register expands to sixteen addresses, "X.0" through
                                // "X.15".
                                for (var i = 0; i < 16; i++)
                                {
                                    elementsToReturn.Add(element + "." + i);
                                }
                                continue;

                            case SimpleOperandType.CounterFunctionBlock:
                                elementsToReturn.Add(element + ".V");
                                elementsToReturn.Add(element + ".P");
                                elementsToReturn.Add(element + ".VD");
                                elementsToReturn.Add(element + ".PD");
                                elementsToReturn.Add(element + ".D");
                                elementsToReturn.Add(element + ".E");
                                elementsToReturn.Add(element + ".F");
                                continue;

                            case SimpleOperandType.FastCounterFunctionBlock:
                                elementsToReturn.Add(element + ".V");
                                elementsToReturn.Add(element + ".VD");
                                elementsToReturn.Add(element + ".P");
                                elementsToReturn.Add(element + ".PD");
                                elementsToReturn.Add(element + ".D");
                                continue;

                            case SimpleOperandType.HighSpeedCounterFunctionBlock:
                                elementsToReturn.Add(element + ".V");
                                elementsToReturn.Add(element + ".P");
                                elementsToReturn.Add(element + ".VD");
                                elementsToReturn.Add(element + ".PD");
                                elementsToReturn.Add(element + ".U");
                                elementsToReturn.Add(element + ".C");
                                elementsToReturn.Add(element + ".S0");
                                elementsToReturn.Add(element + ".S1");
                                elementsToReturn.Add(element + ".CD");
                                elementsToReturn.Add(element + ".S0D");
                                elementsToReturn.Add(element + ".S1D");
                                elementsToReturn.Add(element + ".F");
                                elementsToReturn.Add(element + ".T");
                                elementsToReturn.Add(element + ".R");
                                elementsToReturn.Add(element + ".S");
                                continue;

                            case SimpleOperandType.DrumControllerFunctionBlock:
                                elementsToReturn.Add(element + ".S");
                                elementsToReturn.Add(element + ".F");
                                continue;

                            case SimpleOperandType.LifoFifoRegisterFunctionBlock:
                                elementsToReturn.Add(element + ".I");
                                elementsToReturn.Add(element + ".O");
                                elementsToReturn.Add(element + ".E");
                                elementsToReturn.Add(element + ".F");
                                continue;

                            case SimpleOperandType.MessageFunctionBlock:
                                elementsToReturn.Add(element + ".V");
                                elementsToReturn.Add(element + ".D");
                                elementsToReturn.Add(element + ".E");
                                continue;

                            case SimpleOperandType.PulseFunctionBlock:
                                elementsToReturn.Add(element + ".N");
                                elementsToReturn.Add(element + ".ND");
                                elementsToReturn.Add(element + ".P");
                                elementsToReturn.Add(element + ".D");
                                elementsToReturn.Add(element + ".Q");
                                continue;

                            case SimpleOperandType.PulseWidthModulationFunctionBlock:
                                elementsToReturn.Add(element + ".R");
                                elementsToReturn.Add(element + ".P");
                                continue;

                            default:
                                // TreatSpecificAddress sends bare shift-bit registers back here.
                                // They take the case above and not this default, so the recursion
                                // ends after one step.
                                elementsToReturn.AddRange(TreatSpecificAddress(element)); //%QW5
                                continue;
                        }
                    }
                }
            }

            return elementsToReturn;
        }

        /// <summary>
        /// Maps one address to what must be polled for it. User function objects use their compiled
        /// address. A bit extraction such as "%MW306:X4" gives "%MW306", and other ":" forms go to
        /// TreatMultiples. Bare shift-bit registers expand through TreatElements. "%MD4" gives
        /// "%MW4", "%MW5" and "%MD4", and anything else is returned in upper case.
        /// </summary>
        private static IEnumerable<string> TreatSpecificAddress(string objectToTreatTmp)
        {
            var userFunctionObject = MonitoringHelper.GetMonitoredObject(objectToTreatTmp, false) as UserFunctionObject;
            var objectToTreat = userFunctionObject != null ? userFunctionObject.CompiledAddress : objectToTreatTmp;

            var monitoredObjects = new List<string>();
            // A user function object with no compiled address gives null here, and the method then
            // returns an empty list.
            if (objectToTreat != null)
            {
                if (objectToTreat.Contains(":X"))
                {
                    // %MW306:X4
                    if (!monitoredObjects.Contains(objectToTreat.Split(':')[0]))
                    {
                        monitoredObjects.Add(objectToTreat.ToUpperInvariant().Split(':')[0]);
                    }
                }
                else if (objectToTreat.Contains(":"))
                {
                    monitoredObjects.AddRange(TreatMultiples(objectToTreat.ToUpperInvariant()));
                }
                else if (!objectToTreat.Contains(".") && objectToTreat.ItsOperandType() == SimpleOperandType.ShiftBitRegisterFunctionBlock)
                {
                    monitoredObjects.AddRange(TreatElements(new List<string> { objectToTreat.ToUpperInvariant() }));
                }
                else if (objectToTreat.ItsOperandType() == SimpleOperandType.MemoryFloatWord ||
                        objectToTreat.ItsOperandType() == SimpleOperandType.MemoryDoubleWord)
                {
                    // The two words come first so that they are already polled when
                    // ComputeDoublesAndFloats combines them.
                    var wordLsb = objectToTreat.Replace('F', 'W').Replace('D', 'W');
                    var wordMsb = wordLsb.Substring(0, 3) + (int.Parse(wordLsb.Substring(3)) + 1);
                    monitoredObjects.Add(wordLsb);
                    monitoredObjects.Add(wordMsb);
                    monitoredObjects.Add(objectToTreat.ToUpperInvariant());
                }
                else
                {
                    monitoredObjects.Add(objectToTreat.ToUpperInvariant());
                }
            }
            return monitoredObjects;
        }

        /// <summary>
        /// Expands "start:count" into count consecutive addresses. The start is the resolved
        /// object's Index, raised by 100, 200 or 300 when the listed regexes match. For "%M5:3"
        /// with Index 5, the base becomes "%M" and the result is "%M5", "%M6" and "%M7". The count
        /// must parse as an integer, and the address must pass the bit or range check.
        /// </summary>
        public static IEnumerable<string> TreatMultiples(string address, bool allowOnlyBit = true)
        {
            var monitoredObjects = new List<string>();
            var instructionParts = address.Split(':');
            if (instructionParts.Length > 0)
            {
                BasePlcObject monitoredObject = MonitoringHelper.GetMonitoredObject(instructionParts[0], false);
                if (monitoredObject != null)
                {
                    var currentIndex = monitoredObject.Index;
                    if (JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.PlcObjects.Cartridge1AnalogIoRegex.IsMatch(instructionParts[0]) ||
                            JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.PlcObjects.Cartridge1DigitalIoRegex.IsMatch(instructionParts[0]) ||
                            JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.PlcObjects.IoScanSL1StatusRegex.IsMatch(instructionParts[0]))
                    {
                        // The offset is applied before the base text is built below, so for these
                        // addresses the digits removed by Replace are the raised index.
                        currentIndex += 100;
                    }
                    else if (JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.PlcObjects.Cartridge2AnalogIoRegex.IsMatch(instructionParts[0]) ||
                        JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.PlcObjects.Cartridge2DigitalIoRegex.IsMatch(instructionParts[0]) ||
                        JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.PlcObjects.IoScanSL2StatusRegex.IsMatch(instructionParts[0]))
                    {
                        currentIndex += 200;
                    }
                    else if (JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.PlcObjects.IoScanETHStatusRegex.IsMatch(instructionParts[0]))
                    {
                        currentIndex += 300;
                    }

                    string tmpAdress;
                    // For dotted addresses, the base runs up to the latest end of ".", ".PARAM" or
                    // ".VAR". A numeric last segment becomes the start, so "A.B.3:2" gives "A.B.3"
                    // and "A.B.4".
                    if (instructionParts[0].Contains('.')) // HMI.STATE.Q:8
                    {
                        var VarString = ".";
                        var varParamString = VarString + "PARAM";
                        var varVarString = VarString + "VAR";

                        int varIndex = instructionParts[0].LastIndexOf(VarString) + VarString.Length;
                        int paramIndex = instructionParts[0].LastIndexOf(varParamString) != -1
                                                                        ? instructionParts[0].LastIndexOf(varParamString) + varParamString.Length
                                                                        : -1;

                        int varVarIndex = instructionParts[0].LastIndexOf(varVarString) != -1
                                                                        ? instructionParts[0].LastIndexOf(varVarString) + varVarString.Length
                                                                        : -1;

                        var maxIndex = (new List<int> { varIndex, varVarIndex, paramIndex }).Max();

                        tmpAdress = instructionParts[0].Substring(0, maxIndex);

                        var strings = instructionParts[0].Split('.');
                        if (int.TryParse(strings.Last(), out var finalIdx))
                        {
                            currentIndex = finalIdx;
                        }
                    }
                    else if (instructionParts[0].Contains("%X"))
                    {
                        // For "%X" addresses the stored index is one below the number written in
                        // the address, so that number is the one removed to get the base text.
                        tmpAdress = instructionParts[0].Replace((currentIndex + 1).ToString(CultureInfo.InvariantCulture), string.Empty);
                    }
                    else
                    {
                        tmpAdress = instructionParts[0].Replace(currentIndex.ToString(CultureInfo.InvariantCulture), string.Empty);
                    }

                    if (instructionParts.Length > 1)
                    {
                        // allowOnlyBit chooses the check: bit-string syntax by default, or any
                        // valid range variable when false. When the check fails, nothing is
                        // generated unless the object is a word-bit or status-bit user function
                        // object.
                        bool isArray = allowOnlyBit
                                           ? address.IsValidBitString()
                                           : address.IsValidRangeVariable();
                        if (!isArray)
                        {
                            if (monitoredObject is UserFunctionObject ufo)
                            {
                                if (ufo.Type == UserFunctionObjectType.WordBit || ufo.Type == UserFunctionObjectType.AnalogIoStatusBit)
                                {
                                    // %MW0.P0:X4 is an array of bit
                                    isArray = true;
                                }
                            }
                        }

                        if (int.TryParse(instructionParts[1], out var numbers))
                        {
                            if (isArray)
                            {
                                int currentBit = currentIndex;
                                if (instructionParts[0].Contains("%X"))
                                {
                                    currentBit++; // The bit number is zero based
                                }

                                var step = 1;
                                // Double and float words take two word slots each, so "%MD4:2"
                                // gives "%MD4" and "%MD6".
                                if (instructionParts[0].Contains("%MD") || instructionParts[0].Contains("%MF")) step = 2;

                                for (int i = 0; i < numbers; i++)
                                {
                                    monitoredObjects.Add(tmpAdress + currentBit.ToString(CultureInfo.InvariantCulture));
                                    currentBit += step;
                                }
                            }
                        }
                    }
                }
            }
            return monitoredObjects;
        }

        #region Memories actions

        /// <summary>
        /// Reads a block of %M and %MW memories in two blocking steps: register the names, then
        /// read them. A bound of -1 means that range is not requested, other negatives become 0,
        /// and a minimum above the maximum is set equal to it. Returns null when the service is
        /// missing or any step fails.
        /// </summary>
        public IDictionary<string, string> GetMemories(int minBit, int maxBit, int minWord, int maxWord, EventHandler<ProgressChangeEventArgs> progressHandlerParam)
        {
            var memories = new List<string>();
            SortedDictionary<string, string> memoriesResult = null;

            if (_codeGeneratorService != null)
            {
                if (minBit != -1)
                {
                    minBit = minBit < 0 ? 0 : minBit;
                }
                if (minWord != -1)
                {
                    minWord = minWord < 0 ? 0 : minWord;
                }
                if (maxBit != -1)
                {
                    maxBit = maxBit < 0 ? 0 : maxBit;
                }
                if (maxWord != -1)
                {
                    maxWord = maxWord < 0 ? 0 : maxWord;
                }
                //Switch min max when necessary
                if (minBit != -1 && maxBit != -1)
                {
                    // Only the minimum moves, so minBit 8 with maxBit 3 requests "%M3" alone.
                    minBit = minBit > maxBit ? maxBit : minBit;
                }
                if (minWord != -1 && maxWord != -1)
                {
                    minWord = minWord > maxWord ? maxWord : minWord;
                }

                if (minBit != -1 && maxBit != -1)
                {
                    for (var i = minBit; i <= maxBit; i++)
                    {
                        memories.Add("%M" + i);
                    }
                }

                if (minWord != -1 && maxWord != -1)
                {
                    for (var i = minWord; i <= maxWord; i++)
                    {
                        memories.Add("%MW" + i);
                    }
                }

                IAsyncResult result = _codeGeneratorService.BeginSetReadMemories(memories, progressHandlerParam, t =>
                {
                    //The setReadMemories works in in cache: when it is finished we get the real values
                }, null);

                //in order to keep the same behavior as before, we block the calling thread until the memories are set on PLC.
                result.AsyncWaitHandle.WaitOne();

                ActionResult aResult = _codeGeneratorService.EndSetReadMemories(result);
                AsyncHelper.TestActionResult(aResult, false);
                if (aResult.Success)
                {
                    IAsyncResult res = _codeGeneratorService.BeginReadMemories(progressHandlerParam, t =>
                    {
                        //the read memories works in cache until you call WriteObjects. When it is finished the values are available, whatever is the BeginEnd
                    }, null);

                    //in order to keep the same behavior as before, we block the calling thread until the memories are set on PLC.
                    res.AsyncWaitHandle.WaitOne();
                    ActionResult actionResult = _codeGeneratorService.EndReadMemories(res);
                    AsyncHelper.TestActionResult(actionResult, false);
                    if (actionResult.Success)
                    {
                        if (actionResult.Result != null && actionResult.Result is Dictionary<string, string>)
                        {
                            // The result is kept only when it is exactly a Dictionary<string,
                            // string>. It is sorted with MemoryComparator, and the flag passed to
                            // it comes from the shown call.
                            memoriesResult = new SortedDictionary<string, string>(actionResult.Result as Dictionary<string, string>, new MemoryComparator(true));

                            KeyValuePair<string, string> lastBit = memoriesResult.LastOrDefault(elt => Regex.IsMatch(elt.Key, @"^%M\d+$", RegexOptions.IgnoreCase) && Regex.IsMatch(elt.Value, @"^\d+$"));
                            if (!lastBit.Equals(default(KeyValuePair<string, string>)))
                            {
                                // From the last bit with a numeric value up to "%M{maxBit}",
                                // requested names missing from the result are added as "invalid".
                                // With %M0..%M9 requested and %M6 the last numeric one, %M7..%M9
                                // are added if absent; missing entries before %M6 stay absent.
                                for (int i = memories.IndexOf(lastBit.Key); i <= memories.IndexOf("%M" + maxBit); i++)
                                {
                                    if (!memoriesResult.ContainsKey(memories[i]))
                                    {
                                        memoriesResult.Add(memories[i], "invalid");
                                    }
                                }
                            }

                            KeyValuePair<string, string> lastWord = memoriesResult.LastOrDefault(elt => Regex.IsMatch(elt.Key, @"^%MW\d+$", RegexOptions.IgnoreCase) && Regex.IsMatch(elt.Value, @"^\d+$"));
                            if (!lastWord.Equals(default(KeyValuePair<string, string>)))
                            {
                                // Same fill for words, from the last numeric %MW up to
                                // "%MW{maxWord}". The IndexOf calls look positions up in the
                                // request list, so they depend on the key appearing there with the
                                // same spelling.
                                for (int i = memories.IndexOf(lastWord.Key); i <= memories.IndexOf("%MW" + maxWord); i++)
                                {
                                    if (!memoriesResult.ContainsKey(memories[i]))
                                    {
                                        memoriesResult.Add(memories[i], "invalid");
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Copied into a plain Dictionary. Whether that copy keeps the sorted order depends on
            // Dictionary's enumeration, which is not guaranteed.
            return memoriesResult == null
                       ? null
                       : new Dictionary<string, string>(memoriesResult);
        }

        /// <summary>
        /// Writes the given memories and returns the per-address outcome from the service. Only
        /// values made of digits with an optional leading minus are sent; the rest are dropped and
        /// do not appear in the result. The result is null if the service's Result is not a
        /// Dictionary&lt;string, bool&gt;, and empty when no service was resolved.
        /// </summary>
        public IDictionary<string, bool> SetMemories(IDictionary<string, string> memories, EventHandler<ProgressChangeEventArgs> progressHandlerParam)
        {
            var result = new Dictionary<string, bool>();
            if (_codeGeneratorService != null)
            {
                // Stop communication and wait for the watchlist to stop.
                AsyncHelper.LockOperation();

                var memoriesWithOnlyDigits = memories.Where(pair => Regex.IsMatch(pair.Value, @"^[\-]?\d+$")).ToDictionary(i => i.Key, i => i.Value);
                IAsyncResult res = _codeGeneratorService.BeginWriteObjectsOnline(memoriesWithOnlyDigits, progressHandlerParam, t =>
                {
                    //the setReadMemories works in cache: when it is finished the values are available in monitorable object, whatever is the BeginEnd
                }, null);

                //in order to keep the same behavior as before, we block the calling thread until the memories are set on PLC.
                res.AsyncWaitHandle.WaitOne();

                ActionResult reselt = _codeGeneratorService.EndWriteObjectsOnline(res);
                result = reselt.Result as Dictionary<string, bool>;

                // Start the watchlist and restart communication.
                AsyncHelper.UnlockOperation();
            }
            return result;
        }

        #endregion

        /// <summary>
        /// starts or stops the program closed inputs update
        /// </summary>
        /// <param name="monitor">update true or false</param>
        public void UpdateMonitorProgram(bool monitor)
        {
            // Outside the Program tab nothing happens. On it, the whole polled list is rebuilt
            // with or without the program and watch-list expressions. While not running, only the
            // tab is recorded again.
            if (_currentTab == ApplicationTab.Program)
            {
                MonitorTab(_currentTab, monitor);
            }
        }

        public static bool IsValueEditableInWatchList(string expression)
        {
            // HMI variable and I/O Modules are editable
            SimpleOperandType operandType = expression.ItsOperandType();
            // A function-block expression is editable only if MonitoringHelper allows that field
            // and the application is in sync with the controller.
            if (operandType.IsFunctionBlock())
            {
                return MonitoringHelper.IsFunctionBlockExpressionEditable(expression) && JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.ApplicationContext.IsSyncWithPlc;
            }

            switch (operandType)
            {
                case SimpleOperandType.SystemBit:
                case SimpleOperandType.SystemWord:
                case SimpleOperandType.SystemWordBitExtraction:
                    // System objects are looked up in the catalogue entry for the project's CPU
                    // reference. An object listed in SystemObjectsReadOnly, compared without
                    // regard to case, is never editable.
                    ISoMachineBasicContext context = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
                    ICatalogueService catalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();
                    Device device = catalogueService.GetCatalogueItem(((DeviceObject)context.CurrentProject.HardwareConfiguration.Plc.Cpu).Reference);

                    if (device != null)
                    {
                        var address = expression;
                        if (operandType == SimpleOperandType.SystemWordBitExtraction)
                        {
                            // For a bit extraction, only the part before the first ":" is
                            // compared, so "<word>:X2" is read-only whenever "<word>" is.
                            address = address.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        }

                        //Every system objects that are not in SystemObjectsReadOnly list are editable
                        if (device.SystemObjectsReadOnly.Any(s => s.Equals(address, StringComparison.OrdinalIgnoreCase)))
                        {
                            return false;
                        }

                        return JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.ApplicationContext.IsSyncWithPlc;
                    }
                    // With no catalogue entry for the CPU, system objects follow the sync state
                    // alone.
                    return JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.ApplicationContext.IsSyncWithPlc;
                case SimpleOperandType.MemoryBit:
                case SimpleOperandType.MemoryWord:
                case SimpleOperandType.MemoryDoubleWord:
                case SimpleOperandType.MemoryFloatWord:
                case SimpleOperandType.OutputAssembly:
                case SimpleOperandType.InputRegister:
                case SimpleOperandType.DiscretOutput:
                case SimpleOperandType.AnalogOutput:
                case SimpleOperandType.MemoryBitRange:
                case SimpleOperandType.MemoryWordRange:
                case SimpleOperandType.MemoryDoubleWordRange:
                case SimpleOperandType.MemoryFloatWordRange:
                case SimpleOperandType.MemoryWordBitExtraction:
                case SimpleOperandType.MemoryDoubleBitExtraction:
                case SimpleOperandType.AnalogOutputBitExtraction:
                case SimpleOperandType.OutputAssemblyBitExtraction:
                case SimpleOperandType.InputRegisterBitExtraction:
                case SimpleOperandType.UserFunctionParamWordBitExtraction:
                    return JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.ApplicationContext.IsSyncWithPlc;
                case SimpleOperandType.DigitalOutputIoScanner:
                case SimpleOperandType.RegisterOutputIoScanner:
                case SimpleOperandType.RegisterOutputIoScannerExtraction:
                    // I/O-scanner outputs are editable when IoScannerHelper does not mark the
                    // address read-only and the application is in sync.
                    if (!IoScannerHelper.IsAddressReadOnly(expression))
                    {
                        return JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.ApplicationContext.IsSyncWithPlc;
                    }

                    return false;
                case SimpleOperandType.AnalogInput:
                case SimpleOperandType.AnalogIoStatus:
                case SimpleOperandType.DigitalInputIoScanner:
                case SimpleOperandType.RegisterInputIoScanner:
                case SimpleOperandType.InputAssembly:
                case SimpleOperandType.HoldingRegister:
                case SimpleOperandType.SystemBitRange:
                case SimpleOperandType.GraphcetRange:
                case SimpleOperandType.MemoryFloatBitExtraction:
                case SimpleOperandType.AnalogInputBitExtraction:
                case SimpleOperandType.AnalogIoStatusBitExtraction:
                case SimpleOperandType.ConstantWordBitExtraction:
                case SimpleOperandType.InputAssemblyBitExtraction:
                    // Inputs, status values, ranges and input-side bit extractions are never
                    // editable; neither is any operand type not listed, through the default
                    // branch.
                    return false;
                default:
                    return false;
            }
        }
    }
}

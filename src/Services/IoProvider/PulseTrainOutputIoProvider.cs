/*
 * Works out, for every pulse generator on the CPU, which digital outputs (%Q0.n) and inputs
 * (%I0.n) it may be mapped to, using the mask positions in the CPU's technical configuration, and
 * keeps reservations of those I/O consistent across generators. The constructor builds a candidate
 * dictionary and subscribes to change notifications. Reserving one entry marks every other entry
 * with the same address as temporarily reserved, and a handler keeps _allAssignedIos in step.
 * CheckModelConsistency checks generator counts, then runs a reserving pass and a repairing pass;
 * the repairing pass can rewrite model addresses and fills the shared report that BuildReport
 * returns sorted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider
{
    /// <summary>
    /// Implements IIoProvider for PulseTrainOutput objects. Each instance attaches handlers to
    /// every candidate entry it builds, so Dispose or UnSubscribeAssignableIo must run before the
    /// instance is dropped to detach them.
    /// </summary>
    public class PulseTrainOutputIoProvider : IIoProvider, IDisposable
    {
        /// <summary>
        /// Project model whose Cpu supplies the generators, the digital I/O and the technical
        /// configuration. Every lookup casts Cpu to DeviceObject, which throws InvalidCastException
        /// if Cpu is of another type.
        /// </summary>
        private readonly PlcEntity _plcEntity;
        /// <summary>
        /// Generator collection read once in the constructor. ClearExixstingUsages, UpdateIoUsage
        /// and CheckConsistency iterate it, while ComputeIoAssignable and ValidModelObjectCount
        /// read Cpu.PulseTrainOutputs again on each call.
        /// </summary>
        private readonly IEnumerable<PulseTrainOutput> _pulseTrainOutputs;
        /// <summary>
        /// Maps each generator to its full candidate list for the PTO, PLS, PWM and FreqGen roles.
        /// Only ComputeIoAssignable fills it and only UnSubscribeAssignableIo empties it. Several
        /// lookups compare keys by reference through (object) casts.
        /// </summary>
        private readonly Dictionary<BasePlcObject, IEnumerable<AssignedIo>> _assignableIos;
        /// <summary>
        /// Reserved entries, maintained only by OnAssignedIoPropertyChanged as IsReserved
        /// notifications arrive, not by the methods that change reservations.
        /// </summary>
        private readonly List<AssignedIo> _allAssignedIos;

        /// <summary>
        /// Static, so all instances share one message list. Each constructor replaces it,
        /// BuildReport clears it, and ValidModelObjectCount and AddMessageToReport append to it.
        /// </summary>
        private static List<ReportMessage> _conversionReport;

        /// <summary>
        /// Names the model type this provider handles, the same type used as key in AssignableIos.
        /// </summary>
        public Type GetProviderType
        {
            get { return typeof(PulseTrainOutput); }
        }

        /// <summary>
        /// Returns the live dictionary itself, not a copy, so changes made through it are seen by
        /// every method here.
        /// </summary>
        public Dictionary<BasePlcObject, IEnumerable<AssignedIo>> AssignableIos
        {
            get { return _assignableIos; }
        }

        /// <summary>
        /// Returns the live list that OnAssignedIoPropertyChanged updates.
        /// </summary>
        public List<AssignedIo> AllAssignedIos
        {
            get { return _allAssignedIos; }
        }

        /// <summary>
        /// Order matters here: the fields and the report list must exist before
        /// ComputeIoAssignable, which fills _assignableIos and subscribes to every entry. Replacing
        /// the static report discards any messages an earlier instance gathered.
        /// </summary>
        public PulseTrainOutputIoProvider(PlcEntity plcEntity)
        {
            _plcEntity = plcEntity;
            _pulseTrainOutputs = ((DeviceObject)_plcEntity.Cpu).PulseTrainOutputs;
            _assignableIos = new Dictionary<BasePlcObject, IEnumerable<AssignedIo>>();
            _allAssignedIos = new List<AssignedIo>();
            _conversionReport = new List<ReportMessage>();

            ComputeIoAssignable();
        }

        /// <summary>
        /// Reacts only to IsReserved changes. A released entry is first removed from
        /// _allAssignedIos. Then every unreserved entry sharing its address, in any generator, gets
        /// IsAddressTemporaryReserved set to the new IsReserved value, and a newly reserved entry
        /// is appended last. Example: two generators both list %Q0.2. Reserving one sets the
        /// other's temporary flag to true. Releasing it sets both flags to false, because the
        /// released entry itself now passes the unreserved filter.
        /// </summary>
        private void OnAssignedIoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AssignedIo assignedIo = sender as AssignedIo;

            if (assignedIo != null)
            {
                if (e.PropertyName.Equals("IsReserved"))
                {
                    if (assignedIo.IsReserved == false)
                    {
                        _allAssignedIos.Remove(assignedIo);
                    }

                    foreach (KeyValuePair<BasePlcObject, IEnumerable<AssignedIo>> dict in _assignableIos)
                    {
                        foreach (AssignedIo io in dict.Value.Where(io => io.Address.Equals(assignedIo.Address) && io.IsReserved == false))
                        {
                            io.IsAddressTemporaryReserved = assignedIo.IsReserved;
                        }
                    }

                    if (assignedIo.IsReserved)
                    {
                        _allAssignedIos.Add(assignedIo);
                    }
                }
            }
        }

        private void OnBaseObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var baseObject = sender as BasePlcObject;

            if (baseObject != null)
            {
                if (e.PropertyName.Equals("Usages"))
                {
                }
            }
        }

        /// <summary>
        /// Passes removeReservation true, so for every candidate it releases the reservation and
        /// clears the temporary flag on entries sharing that address, and also removes the
        /// candidate's usage from the matching digital input or output.
        /// </summary>
        public void ClearExixstingUsages()
        {
            foreach (PulseTrainOutput pulseTrainOutput in _pulseTrainOutputs)
            {
                RemoveExistingIoUsage(pulseTrainOutput, true);
            }
        }

        /// <summary>
        /// Detaching must come before Clear. AssignableIoSuscription walks the dictionary to find
        /// the handlers to remove, so clearing first would leave them attached. Once the dictionary
        /// is empty, UpdateIoMapping can rebuild it.
        /// </summary>
        public void UnSubscribeAssignableIo()
        {
            UnsuscribeAssignableIo();
            _assignableIos.Clear();
        }

        /// <summary>
        /// Rebuilds the candidates, then runs the count check and both mapping passes.
        /// ComputeIoAssignable uses Dictionary.Add, which throws ArgumentException for a generator
        /// that is already a key, so UnSubscribeAssignableIo must have emptied the dictionary
        /// first. Messages are appended to the shared report without clearing it.
        /// </summary>
        public void UpdateIoMapping()
        {
            ComputeIoAssignable();
            CheckModelConsistency();
        }

        /// <summary>
        /// For each generator, first removes its usages from the digital I/O while keeping
        /// reservations. Then it re-associates every generator's entries with the device and has
        /// each reserved one apply its usage again. The inner loops cover the whole dictionary, so
        /// this pass repeats once per generator.
        /// </summary>
        public void UpdateIoUsage()
        {
            foreach (PulseTrainOutput pulseTrainOutput in _pulseTrainOutputs)
            {
                RemoveExistingIoUsage(pulseTrainOutput, false);

                foreach (KeyValuePair<BasePlcObject, IEnumerable<AssignedIo>> dict in _assignableIos)
                {
                    foreach (AssignedIo assignedIo in dict.Value)
                    {
                        assignedIo.AssociateDevice(_plcEntity);

                        if (assignedIo.IsReserved)
                        {
                            assignedIo.ApplyUsage();

                            // A reserved entry whose usage description equals this generator's
                            // address, on a Pulse or FreqGen generator, gets FallbackValue false
                            // on its discrete output. When GetDiscretIo returns an input or null,
                            // the as-cast gives null and nothing changes.
                            if (((BasePlcObject)pulseTrainOutput).Address == assignedIo.UsageDescription && (pulseTrainOutput.Type == PtoTypeEnum.Pulse || pulseTrainOutput.Type == PtoTypeEnum.FreqGen))
                            {
                                DiscretOutput discretOutput = assignedIo.GetDiscretIo() as DiscretOutput;
                                if (discretOutput != null)
                                {
                                    discretOutput.FallbackValue = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each generator, finds the Pulse mapping with the same Index and reflects over its
        /// properties tagged with PropertyIdentifierAttribute. When a tagged identifier appears in
        /// the mapping's Properties list and its PropertyMapping has Mask 0, the mask offers no
        /// candidate positions, so the matching input enable flag on the generator is switched off.
        /// </summary>
        public void CheckConsistency()
        {
            foreach (PulseTrainOutput pulseTrainOutput in _pulseTrainOutputs)
            {
                PtoIoMappingCollection ptoIoMapping = ((DeviceObject)_plcEntity.Cpu).TechnicalConfiguration.PtoIoMappingCollection;
                // The match uses Index and Pulse type for every generator, whatever the
                // generator's own Type.
                PtoMapping ptoMapping = ptoIoMapping.PtoMappings.OfType<PtoMapping>().FirstOrDefault(
                    pto => ((PulseTrainOutputMapping)pto).Type == PtoTypeEnum.Pulse && ((PulseTrainOutputMapping)pto).Index == pulseTrainOutput.Index);

                if (ptoMapping != null)
                {
                    foreach (var propertyInfo in ptoMapping.GetType().GetProperties())
                    {
                        var propertyIdentifier = Attribute.GetCustomAttribute(propertyInfo, typeof(PropertyIdentifierAttribute)) as PropertyIdentifierAttribute;

                        if (propertyIdentifier != null)
                        {
                            // Only the first matching identifier is processed: the break after the
                            // Mask check leaves this loop whether or not a flag was changed.
                            foreach (string property in ((PulseTrainOutputMapping)ptoMapping).Properties)
                            {
                                if (property.Equals(propertyIdentifier.Identifier))
                                {
                                    PropertyMapping propertyMapping = propertyInfo.GetValue(ptoMapping, null) as PropertyMapping;

                                    if (propertyMapping != null && propertyMapping.Mask == 0)
                                    {
                                        // Identifiers are matched by substring using the
                                        // generator's GlobalIndex. For example, GlobalIndex 1
                                        // looks for PTO1RefInputMask, PTO1ProbeInputMask and
                                        // PTO1ZPhaseInputMask, although the mapping itself was
                                        // found by Index.
                                        if (property.Contains(string.Format("PTO{0}RefInputMask", pulseTrainOutput.GlobalIndex)))
                                        {
                                            pulseTrainOutput.PtoObject.RefInputEnable = false;
                                            break;
                                        }
                                        if (property.Contains(string.Format("PTO{0}ProbeInputMask", pulseTrainOutput.GlobalIndex)))
                                        {
                                            pulseTrainOutput.PtoObject.ProbeInputEnable = false;
                                            break;
                                        }
                                        if (property.Contains(string.Format("PTO{0}ZPhaseInputMask", pulseTrainOutput.GlobalIndex)))
                                        {
                                            pulseTrainOutput.PtoObject.ZPhaseInputEnable = false;
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first reserved entry with the given Id among this generator's candidates.
        /// Returns null when the object is not a PulseTrainOutput, is not a key, or has no reserved
        /// entry with that Id. Unreserved candidates are never returned.
        /// </summary>
        public AssignedIo GetAssignedIo(BasePlcObject basePlcObject, string assignedIoId)
        {
            var pulseTrainOutput = basePlcObject as PulseTrainOutput;
            if (pulseTrainOutput != null && _assignableIos.ContainsKey(pulseTrainOutput))
            {
                IEnumerable<AssignedIo> assignedIos = _assignableIos[pulseTrainOutput];
                return assignedIos.FirstOrDefault(io => io.IsReserved && io.Id.Equals(assignedIoId));
            }

            return null;
        }

        /// <summary>
        /// Sets PtoAvailability and ShowCwCcw on the generator paired with the modified one.
        /// ptoIndexModified is matched against view models' GlobalIndex and also against the Pulse
        /// mapping's Index. Cast&lt;PulseGeneratorViewModel&gt; throws InvalidCastException if any
        /// view model is of another type. Nothing changes when the modified view model, the mapping
        /// or the paired view model is missing.
        /// </summary>
        public void UpdatePtoVsCwCcwAvailability(IEnumerable<ConfigurationViewModelBase<PulseTrainOutput>> allPulseGeneratorViewModels, List<HighSpeedCounter> hscObjects, int ptoIndexModified)
        {
            PulseGeneratorViewModel ptoViewModelModified = allPulseGeneratorViewModels.Cast<PulseGeneratorViewModel>().FirstOrDefault(vm => vm.BaseObject.GlobalIndex == ptoIndexModified);

            if (ptoViewModelModified != null)
            {
                PtoMapping ptoModifiedMapping = ((DeviceObject)_plcEntity.Cpu).TechnicalConfiguration.PtoIoMappingCollection.PtoMappings.OfType<PtoMapping>().FirstOrDefault(
                    pto => ((PulseTrainOutputMapping)pto).Type == PtoTypeEnum.Pulse && ((PulseTrainOutputMapping)pto).Index == ptoIndexModified);

                if (ptoModifiedMapping != null)
                {
                    // The modified generator's mapping names its partner through SharedIndex,
                    // which is compared with each view model's GlobalIndex.
                    PulseGeneratorViewModel ptoViewModelAssociated = allPulseGeneratorViewModels.Cast<PulseGeneratorViewModel>().FirstOrDefault(vm => vm.BaseObject.GlobalIndex == ((PulseTrainOutputMapping)ptoModifiedMapping).SharedIndex);

                    if (ptoViewModelAssociated != null)
                    {
                        // case of Pto 0/1 HSC available or not
                        if (hscObjects != null && ptoViewModelAssociated.BaseObject.GlobalIndex == 3)
                        {
                            // Either counter check returns early when it matches, so ShowCwCcw is
                            // then not updated and the output-mode rules below do not run. A
                            // QuadregEven counter at Index 1 takes precedence over any configured
                            // counter at Index 3. If neither matches, control falls through to the
                            // rules below.
                            HighSpeedCounter hscConfigurationForCw = hscObjects.FirstOrDefault(hsc => ((BasePlcObject)hsc).Index == 1);
                            if (hscConfigurationForCw != null && hscConfigurationForCw.Type == HscTypeEnum.QuadregEven)
                            {
                                ptoViewModelAssociated.AdvancedViewModel.PtoAvailability = PtoAvailability.AvailableWithCw;
                                return;
                            }
                            HighSpeedCounter hscConfigurationForCcw = hscObjects.FirstOrDefault(hsc => ((BasePlcObject)hsc).Index == 3);
                            if (hscConfigurationForCcw != null && hscConfigurationForCcw.Type != HscTypeEnum.Unconfigured)
                            {
                                ptoViewModelAssociated.AdvancedViewModel.PtoAvailability = PtoAvailability.AvailableWithCwCcw;
                                return;
                            }
                        }

                        // disable cw/ccw availability if not pulse + direction
                        if (ptoViewModelModified.AdvancedViewModel.PtoViewModel.OutputMode == PtoOutputMode.Cwccw)
                        {
                            // Only Cwccw and Default change availability; any other output mode
                            // leaves the paired generator's PtoAvailability as it was.
                            ptoViewModelAssociated.AdvancedViewModel.PtoAvailability = PtoAvailability.AvailableWithoutCw;
                        }
                        else if (ptoViewModelModified.AdvancedViewModel.PtoViewModel.OutputMode == PtoOutputMode.Default)
                        {
                            ptoViewModelAssociated.AdvancedViewModel.PtoAvailability = PtoAvailability.Unavailable;
                        }

                        // ShowCwCcw depends only on the modified generator's type, independent of
                        // the availability set above: false for Pulse, true for every other type.
                        if (ptoViewModelModified.AdvancedViewModel.Type == PtoTypeEnum.Pulse)
                        {
                            ptoViewModelAssociated.AdvancedViewModel.PtoViewModel.ShowCwCcw = false;
                        }
                        else
                        {
                            ptoViewModelAssociated.AdvancedViewModel.PtoViewModel.ShowCwCcw = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the shared report before the check so only this run's messages are returned.
        /// Running the check also reserves entries and may rewrite generator addresses, so this is
        /// not read-only. The result is a new list ordered by Level, highest first;
        /// OrderByDescending is stable, so equal levels keep the order they were added in.
        /// </summary>
        public List<ReportMessage> BuildReport()
        {
            _conversionReport.Clear();

            CheckModelConsistency();

            return _conversionReport.OrderByDescending(cr => cr.Level).ToList();
        }

        /// <summary>
        /// Applies a reservation change to one address across all generators. The passed entry
        /// itself gets IsReserved, and every other entry at the same address gets
        /// IsAddressTemporaryReserved, which the selection code in UpdatePtoModelMapping treats as
        /// taken. "NotUsed" placeholders are skipped, so passing one changes nothing. Example:
        /// reserving %Q0.3 for the PTO role marks %Q0.3 temporarily reserved in any PLS, PWM or
        /// FreqGen list, of any generator, that contains it.
        /// </summary>
        public void ManageAssignedAndSharedIoReservation(AssignedIo assignedIo, bool isReserved)
        {
            foreach (KeyValuePair<BasePlcObject, IEnumerable<AssignedIo>> dict in _assignableIos)
            {
                foreach (AssignedIo io in dict.Value)
                {
                    if (io.Address.Equals(assignedIo.Address) && !io.Address.Equals("NotUsed"))
                    {
                        if (io == assignedIo)
                        {
                            io.IsReserved = isReserved;
                        }
                        else
                        {
                            io.IsAddressTemporaryReserved = isReserved;
                        }
                    }
                }
            }
        }

        private void SuscribeAssignableIo()
        {
            AssignableIoSuscription(true);
        }

        private void UnsuscribeAssignableIo()
        {
            AssignableIoSuscription(false);
        }

        /// <summary>
        /// Attaches or detaches both handlers for every entry: OnAssignedIoPropertyChanged on the
        /// entry, and OnBaseObjectPropertyChanged on its discrete I/O object when GetDiscretIo
        /// returns one. If several entries return the same discrete object, it gets one handler per
        /// entry. Each call adds or removes exactly one per entry, so matching subscribe and
        /// unsubscribe calls stay balanced.
        /// </summary>
        private void AssignableIoSuscription(bool suscribe)
        {
            foreach (KeyValuePair<BasePlcObject, IEnumerable<AssignedIo>> dict in _assignableIos)
            {
                foreach (AssignedIo assignedIo in dict.Value)
                {
                    if (suscribe)
                    {
                        assignedIo.PropertyChanged += OnAssignedIoPropertyChanged;
                    }
                    else
                    {
                        assignedIo.PropertyChanged -= OnAssignedIoPropertyChanged;
                    }

                    BasePlcObject discretIoObject = assignedIo.GetDiscretIo();
                    if (discretIoObject != null)
                    {
                        if (suscribe)
                        {
                            discretIoObject.PropertyChanged += OnBaseObjectPropertyChanged;
                        }
                        else
                        {
                            discretIoObject.PropertyChanged -= OnBaseObjectPropertyChanged;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the generators from the CPU again rather than from _pulseTrainOutputs. It builds
        /// each generator's candidate list, associates every entry with the device, and stores the
        /// list under that generator. Subscription happens once, at the end, over the whole
        /// dictionary. Dictionary.Add throws if a generator is already a key.
        /// </summary>
        private void ComputeIoAssignable()
        {
            foreach (PulseTrainOutput pulseGenerator in ((DeviceObject)_plcEntity.Cpu).PulseTrainOutputs)
            {
                IEnumerable<AssignedIo> allAssignableIos = GetAllAssignableIos(pulseGenerator);

                foreach (AssignedIo assignableIo in allAssignableIos)
                {
                    assignableIo.AssociateDevice(_plcEntity);
                }

                _assignableIos.Add(pulseGenerator, allAssignableIos);
            }

            SuscribeAssignableIo();
        }

        #region Model Consistency Tests

        /// <summary>
        /// The reserving pass (manageConflicts false) runs before the repairing pass. This way
        /// every address already configured in any generator is reserved, and its duplicates marked
        /// temporarily reserved, before any generator is given a new address. The repairing pass
        /// then skips those taken entries when it picks replacements. In the reverse order, an
        /// early generator could take an address that a later one already uses.
        /// </summary>
        private void CheckModelConsistency()
        {
            ValidModelObjectCount();

            ValidModelLinkedObject();

            ValidModelMapping(false);

            ValidModelMapping(true);
        }

        /// <summary>
        /// Indexes are checked as zero-based against each limit, so an index equal to or above the
        /// maximum is invalid. For example, PtoMax 2 with Pulse generators at global indexes 0, 1
        /// and 2 flags only %PTO2. Invalid names from all four types are joined into one Error
        /// message. Nothing is added when every index is in range.
        /// </summary>
        private void ValidModelObjectCount()
        {
            string helpMessage = string.Empty;

            int ptoMaxAllowed = ((DeviceObject)_plcEntity.Cpu).TechnicalConfiguration.PtoMax;
            int plsMaxAllowed = ((DeviceObject)_plcEntity.Cpu).TechnicalConfiguration.PlsPwmMax;
            // PLS and PWM generators are both checked against the same PlsPwmMax value.
            int pwmMaxAllowed = ((DeviceObject)_plcEntity.Cpu).TechnicalConfiguration.PlsPwmMax;
            int freqGenMaxAllowed = ((DeviceObject)_plcEntity.Cpu).TechnicalConfiguration.FreqGenMax;

            List<int> indexes = ((DeviceObject)_plcEntity.Cpu).PulseTrainOutputs.Where(p => p.Type == PtoTypeEnum.Pulse).Select(p => p.GlobalIndex).ToList();

            List<int> invalidIndexes = indexes.Where(i => i >= ptoMaxAllowed).ToList();
            if (invalidIndexes.Any())
            {
                // Aggregate puts a space before each name. For example, invalid indexes 2 and 3
                // append " %PTO2 %PTO3" to the text gathered so far.
                helpMessage = invalidIndexes.Aggregate(helpMessage, (current, index) => current + string.Format(" {0}", string.Format("%PTO{0}", index)));
            }

            indexes = ((DeviceObject)_plcEntity.Cpu).PulseTrainOutputs.Where(p => p.Type == PtoTypeEnum.Pls).Select(p => p.GlobalIndex).ToList();

            invalidIndexes = indexes.Where(i => i >= plsMaxAllowed).ToList();
            if (invalidIndexes.Any())
            {
                helpMessage = invalidIndexes.Aggregate(helpMessage, (current, index) => current + string.Format(" {0}", string.Format("%PLS{0}", index)));
            }

            indexes = ((DeviceObject)_plcEntity.Cpu).PulseTrainOutputs.Where(p => p.Type == PtoTypeEnum.Pwm).Select(p => p.GlobalIndex).ToList();

            invalidIndexes = indexes.Where(i => i >= pwmMaxAllowed).ToList();
            if (invalidIndexes.Any())
            {
                helpMessage = invalidIndexes.Aggregate(helpMessage, (current, index) => current + string.Format(" {0}", string.Format("%PWM{0}", index)));
            }

            indexes = ((DeviceObject)_plcEntity.Cpu).PulseTrainOutputs.Where(p => p.Type == PtoTypeEnum.FreqGen).Select(p => p.GlobalIndex).ToList();

            invalidIndexes = indexes.Where(i => i >= freqGenMaxAllowed).ToList();
            if (invalidIndexes.Any())
            {
                helpMessage = invalidIndexes.Aggregate(helpMessage, (current, index) => current + string.Format(" {0}", string.Format("%FREQGEN{0}", index)));
            }

            if (!string.IsNullOrEmpty(helpMessage))
            {
                _conversionReport.Add(
                    new ReportMessage(DeviceMessageLevel.Error,
                                      string.Format(LocalizationResources.PulseTrainOutputMustBeUnconfigured, helpMessage),
                                      true
                        )
                    );
            }
        }

        private void ValidModelLinkedObject()
        {
        }

        /// <summary>
        /// Dispatches each generator by its current Type; a generator of any other type gets no
        /// mapping work. Only the Pulse handler uses manageConflicts. The PLS, PWM and FreqGen
        /// handlers reserve the same way in both passes.
        /// </summary>
        private void ValidModelMapping(bool manageConflicts)
        {
            foreach (KeyValuePair<BasePlcObject, IEnumerable<AssignedIo>> dict in _assignableIos)
            {
                PulseTrainOutput pulseGenerator = dict.Key as PulseTrainOutput;

                if (pulseGenerator != null)
                {
                    if (pulseGenerator.Type == PtoTypeEnum.Pulse)
                    {
                        UpdatePtoModelMapping(pulseGenerator, manageConflicts);
                    }
                    else if (pulseGenerator.Type == PtoTypeEnum.Pls)
                    {
                        UpdatePlsModelMapping(pulseGenerator, manageConflicts);
                    }
                    else if (pulseGenerator.Type == PtoTypeEnum.Pwm)
                    {
                        UpdatePwmModelMapping(pulseGenerator, manageConflicts);
                    }
                    else if (pulseGenerator.Type == PtoTypeEnum.FreqGen)
                    {
                        UpdateFrequencyGeneratorModelMapping(pulseGenerator, manageConflicts);
                    }
                }
            }
        }

        #endregion

        #region private method

        /// <summary>
        /// Collects candidates for all four roles in the order PTO, PLS, PWM, FreqGen, whatever the
        /// generator's current Type. A role whose mapping is absent contributes nothing. Each entry
        /// carries its own role's name for the same global index, such as %PTO1 or %PLS1, and
        /// ValidModelMapping later picks, by Id, the entries for the current type.
        /// </summary>
        private IEnumerable<AssignedIo> GetAllAssignableIos(PulseTrainOutput pulseGenerator)
        {
            var allAssignableIos = new List<AssignedIo>();

            allAssignableIos.AddRange(GetAllAssignableIosForPto(pulseGenerator));
            allAssignableIos.AddRange(GetAllAssignableIosForPls(pulseGenerator));
            allAssignableIos.AddRange(GetAllAssignableIosForPwm(pulseGenerator));
            allAssignableIos.AddRange(GetAllAssignableIosForFreqGen(pulseGenerator));

            return allAssignableIos;
        }

        /// <summary>
        /// Looks up the Pulse mapping by the generator's Index, but every name built here uses its
        /// GlobalIndex. For each sub-mapping present, each position p that GetTrueBitsPosition
        /// returns for the mask gives one candidate: %Q0.p for outputs, %I0.p for inputs. The
        /// candidate is flagged default only when p equals the sub-mapping's DefaultValue. For
        /// example, positions 2 and 5 with DefaultValue 5 give %Q0.2 and a default %Q0.5. Returns
        /// an empty list when no such mapping exists.
        /// </summary>
        private IEnumerable<AssignedIo> GetAllAssignableIosForPto(PulseTrainOutput pulseGenerator)
        {
            var allAssignableIos = new List<AssignedIo>();

            var ptoMapping = ((DeviceObject)_plcEntity.Cpu).TechnicalConfiguration.PtoIoMappingCollection.PtoMappings.OfType<PtoMapping>().FirstOrDefault(
                                    pto => ((PulseTrainOutputMapping)pto).Type == PtoTypeEnum.Pulse && ((PulseTrainOutputMapping)pto).Index == pulseGenerator.Index);
            if (ptoMapping != null)
            {
                // Names of the other three roles with this generator's global index; GlobalIndex 1
                // gives %PLS1, %PWM1 and %FREQGEN1. The PLS, PWM and FreqGen builders likewise
                // list the three roles other than their own.
                string[] usage = new string[] { string.Format("%PLS{0}", pulseGenerator.GlobalIndex), string.Format("%PWM{0}", pulseGenerator.GlobalIndex), string.Format("%FREQGEN{0}", pulseGenerator.GlobalIndex) };

                // base address mapping
                if (ptoMapping.PulseDirectionFirstOutputMapping != null)
                {
                    // A "NotUsed" placeholder is offered only when the sub-mapping is not
                    // Required. It is added ahead of this sub-mapping's pin entries.
                    if (!ptoMapping.PulseDirectionFirstOutputMapping.Required)
                    {
                        allAssignableIos.Add(new AssignedOutput("PtoPulseDirectionFirstOutput", "NotUsed", string.Format("%PTO{0}", pulseGenerator.GlobalIndex), usage, false));
                    }

                    // The mask int is wrapped in a one-element array so BitArray holds its 32
                    // bits, position 0 being the lowest bit.
                    var bitsMask = new BitArray(new[] { ptoMapping.PulseDirectionFirstOutputMapping.Mask });
                    int[] trueBitsPosition = bitsMask.GetTrueBitsPosition();
                    foreach (int i in trueBitsPosition)
                    {
                        allAssignableIos.Add(
                            new AssignedOutput("PtoPulseDirectionFirstOutput",
                            string.Format("%Q{0}.{1}", 0, i),
                            string.Format("%PTO{0}", pulseGenerator.GlobalIndex),
                            usage,
                            i == ptoMapping.PulseDirectionFirstOutputMapping.DefaultValue)
                            );
                    }
                }

                if (ptoMapping.PulseDirectionSecondOutputMapping != null)
                {
                    var bitsMask = new BitArray(new[] { ptoMapping.PulseDirectionSecondOutputMapping.Mask });
                    int[] trueBitsPosition = bitsMask.GetTrueBitsPosition();

                    foreach (int i in trueBitsPosition)
                    {
                        allAssignableIos.Add(
                            new AssignedOutput("PtoPulseDirectionSecondOutput",
                            string.Format("%Q{0}.{1}", 0, i),
                            string.Format("%PTO{0}", pulseGenerator.GlobalIndex),
                            usage,
                            i == ptoMapping.PulseDirectionSecondOutputMapping.DefaultValue)
                            );
                    }

                    // Unlike the other sub-mappings, this placeholder is added after the pins,
                    // inserted at the front of the whole list, and built with the four-argument
                    // constructor. It is added when the output is optional or when the mask gives
                    // more than one position, so a required output with a single position gets
                    // none.
                    if (!ptoMapping.PulseDirectionSecondOutputMapping.Required || trueBitsPosition.Count() > 1)
                    {
                        allAssignableIos.Insert(0, new AssignedOutput("PtoPulseDirectionSecondOutput", "NotUsed", !ptoMapping.PulseDirectionSecondOutputMapping.Required, false));
                    }
                }

                if (ptoMapping.CwCcwFirstOutputMapping != null)
                {
                    if (!ptoMapping.CwCcwFirstOutputMapping.Required)
                    {
                        allAssignableIos.Add(new AssignedOutput("PtoCwCcwFirstOutput", "NotUsed", string.Format("%PTO{0}", pulseGenerator.GlobalIndex), usage, false));
                    }

                    var bitsMask = new BitArray(new[] { ptoMapping.CwCcwFirstOutputMapping.Mask });
                    int[] trueBitsPosition = bitsMask.GetTrueBitsPosition();

                    foreach (int i in trueBitsPosition)
                    {
                        allAssignableIos.Add(
                            new AssignedOutput("PtoCwCcwFirstOutput",
                            string.Format("%Q{0}.{1}", 0, i),
                            string.Format("%PTO{0}", pulseGenerator.GlobalIndex),
                            usage,
                            i == ptoMapping.CwCcwFirstOutputMapping.DefaultValue)
                            );
                    }
                }

                if (ptoMapping.CwCcwSecondOutputMapping != null)
                {
                    if (!ptoMapping.CwCcwSecondOutputMapping.Required)
                    {
                        allAssignableIos.Add(new AssignedOutput("PtoCwCcwSecondOutput", "NotUsed", string.Format("%PTO{0}", pulseGenerator.GlobalIndex), usage, false));
                    }

                    var bitsMask = new BitArray(new[] { ptoMapping.CwCcwSecondOutputMapping.Mask });
                    int[] trueBitsPosition = bitsMask.GetTrueBitsPosition();
                    foreach (int i in trueBitsPosition)
                    {
                        allAssignableIos.Add(
                            new AssignedOutput("PtoCwCcwSecondOutput",
                            string.Format("%Q{0}.{1}", 0, i),
                            string.Format("%PTO{0}", pulseGenerator.GlobalIndex),
                            usage,
                            i == ptoMapping.CwCcwSecondOutputMapping.DefaultValue)
                            );
                    }
                }

                // Inputs are built as AssignedInput at %I0.p and, unlike outputs, take no usage
                // array.
                if (ptoMapping.RefInputMapping != null)
                {
                    // add not used value for selection list
                    if (!ptoMapping.RefInputMapping.Required)
                    {
                        allAssignableIos.Add(new AssignedInput("PtoRefInput", "NotUsed", string.Format("%PTO{0}", pulseGenerator.GlobalIndex), false));
                    }

                    var bitsMask = new BitArray(new[] { ptoMapping.RefInputMapping.Mask });
                    int[] trueBitsPosition = bitsMask.GetTrueBitsPosition();

                    foreach (int i in trueBitsPosition)
                    {
                        allAssignableIos.Add(
                            new AssignedInput("PtoRefInput",
                            string.Format("%I{0}.{1}", 0, i),
                            string.Format("%PTO{0}", pulseGenerator.GlobalIndex),
                            i == ptoMapping.RefInputMapping.DefaultValue)
                            );
                    }
                }

                if (ptoMapping.ZPhaseInputMapping != null)
                {
                    // add not used value for selection list
                    if (!ptoMapping.ZPhaseInputMapping.Required)
                    {
                        allAssignableIos.Add(new AssignedInput("PtoZPhaseInput", "NotUsed", string.Format("%PTO{0}", pulseGenerator.GlobalIndex), false));
                    }

                    var bitsMask = new BitArray(new[] { ptoMapping.ZPhaseInputMapping.Mask });
                    int[] trueBitsPosition = bitsMask.GetTrueBitsPosition();

                    foreach (int i in trueBitsPosition)
                    {
                        allAssignableIos.Add(
                            new AssignedInput("PtoZPhaseInput",
                            string.Format("%I{0}.{1}", 0, i),
                            string.Format("%PTO{0}", pulseGenerator.GlobalIndex),
                            i == ptoMapping.ZPhaseInputMapping.DefaultValue)
                            );
                    }
                }

                if (ptoMapping.ProbeInputMapping != null)
                {
                    // add not used value for selection list
                    if (!ptoMapping.ProbeInputMapping.Required)
                    {
                        allAssignableIos.Add(new AssignedInput("PtoProbeInput", "NotUsed", string.Format("%PTO{0}", pulseGenerator.GlobalIndex), false));
                    }

                    var bitsMask = new BitArray(new[] { ptoMapping.ProbeInputMapping.Mask });
                    int[] trueBitsPosition = bitsMask.GetTrueBitsPosition();

                    foreach (int i in trueBitsPosition)
                    {
                        allAssignableIos.Add(
                            new AssignedInput("PtoProbeInput",
                            string.Format("%I{0}.{1}", 0, i),
                            string.Format("%PTO{0}", pulseGenerator.GlobalIndex),
                            i == ptoMapping.ProbeInputMapping.DefaultValue)
                            );
                    }
                }
            }

            return allAssignableIos;
        }

        /// <summary>
        /// Same pattern for the single PLS output: an optional placeholder first, then one %Q0.p
        /// entry per mask position, all named %PLS with the global index. Returns an empty list
        /// when no PLS mapping has this Index or it has no output mapping. Placing the placeholder
        /// first decides what UpdatePlsPwmModelMapping picks.
        /// </summary>
        private IEnumerable<AssignedIo> GetAllAssignableIosForPls(PulseTrainOutput pulseGenerator)
        {
            var allAssignableIos = new List<AssignedIo>();

            var plsMapping = ((DeviceObject)_plcEntity.Cpu).TechnicalConfiguration.PtoIoMappingCollection.PtoMappings.OfType<PlsMapping>().FirstOrDefault(
                                    pto => ((PulseTrainOutputMapping)pto).Type == PtoTypeEnum.Pls && ((PulseTrainOutputMapping)pto).Index == pulseGenerator.Index);
            string[] usage = new string[] { string.Format("%PWM{0}", pulseGenerator.GlobalIndex), string.Format("%PTO{0}", pulseGenerator.GlobalIndex), string.Format("%FREQGEN{0}", pulseGenerator.GlobalIndex) };

            if (plsMapping != null && plsMapping.PlsOutputMapping != null)
            {
                if (!plsMapping.PlsOutputMapping.Required)
                {
                    allAssignableIos.Add(new AssignedOutput("PlsOutput", "NotUsed", string.Format("%PLS{0}", pulseGenerator.GlobalIndex), usage, false));
                }

                var bitsMask = new BitArray(new[] { plsMapping.PlsOutputMapping.Mask });
                int[] trueBitsPosition = bitsMask.GetTrueBitsPosition();
                foreach (int i in trueBitsPosition)
                {
                    allAssignableIos.Add(
                        new AssignedOutput("PlsOutput",
                        string.Format("%Q{0}.{1}", 0, i),
                        string.Format("%PLS{0}", pulseGenerator.GlobalIndex),
                        usage,
                        i == plsMapping.PlsOutputMapping.DefaultValue)
                        );
                }
            }

            return allAssignableIos;
        }

        /// <summary>
        /// PWM counterpart of the PLS builder: same ordering, with entries named %PWM and the
        /// mapping found by Pwm type and Index.
        /// </summary>
        private IEnumerable<AssignedIo> GetAllAssignableIosForPwm(PulseTrainOutput pulseGenerator)
        {
            var allAssignableIos = new List<AssignedIo>();

            var pwmMapping = ((DeviceObject)_plcEntity.Cpu).TechnicalConfiguration.PtoIoMappingCollection.PtoMappings.OfType<PwmMapping>().FirstOrDefault(
                                    pto => ((PulseTrainOutputMapping)pto).Type == PtoTypeEnum.Pwm && ((PulseTrainOutputMapping)pto).Index == pulseGenerator.Index);
            string[] usage = new string[] { string.Format("%PLS{0}", pulseGenerator.GlobalIndex), string.Format("%PTO{0}", pulseGenerator.GlobalIndex), string.Format("%FREQGEN{0}", pulseGenerator.GlobalIndex) };

            if (pwmMapping != null && pwmMapping.PwmOutputMapping != null)
            {
                if (!pwmMapping.PwmOutputMapping.Required)
                {
                    allAssignableIos.Add(new AssignedOutput("PwmOutput", "NotUsed", string.Format("%PWM{0}", pulseGenerator.GlobalIndex), usage, false));
                }

                var bitsMask = new BitArray(new[] { pwmMapping.PwmOutputMapping.Mask });
                int[] trueBitsPosition = bitsMask.GetTrueBitsPosition();
                foreach (int i in trueBitsPosition)
                {
                    allAssignableIos.Add(
                        new AssignedOutput("PwmOutput",
                        string.Format("%Q{0}.{1}", 0, i),
                        string.Format("%PWM{0}", pulseGenerator.GlobalIndex),
                        usage,
                        i == pwmMapping.PwmOutputMapping.DefaultValue)
                        );
                }
            }

            return allAssignableIos;
        }

        /// <summary>
        /// FreqGen counterpart of the PLS builder: same ordering, with entries named %FREQGEN and
        /// the mapping found by FreqGen type and Index.
        /// </summary>
        private IEnumerable<AssignedIo> GetAllAssignableIosForFreqGen(PulseTrainOutput pulseGenerator)
        {
            var allAssignableIos = new List<AssignedIo>();

            var freqGenMapping = ((DeviceObject)_plcEntity.Cpu).TechnicalConfiguration.PtoIoMappingCollection.PtoMappings.OfType<FreqGenMapping>().FirstOrDefault(
                                    pto => ((PulseTrainOutputMapping)pto).Type == PtoTypeEnum.FreqGen && ((PulseTrainOutputMapping)pto).Index == pulseGenerator.Index);
            string[] usage = new string[] { string.Format("%PLS{0}", pulseGenerator.GlobalIndex), string.Format("%PTO{0}", pulseGenerator.GlobalIndex), string.Format("%PWM{0}", pulseGenerator.GlobalIndex) };

            if (freqGenMapping != null && freqGenMapping.FreqGenOutputMapping != null)
            {
                if (!freqGenMapping.FreqGenOutputMapping.Required)
                {
                    allAssignableIos.Add(new AssignedOutput("FreqGenOutput", "NotUsed", string.Format("%FREQGEN{0}", pulseGenerator.GlobalIndex), usage, false));
                }

                var bitsMask = new BitArray(new[] { freqGenMapping.FreqGenOutputMapping.Mask });
                int[] trueBitsPosition = bitsMask.GetTrueBitsPosition();
                foreach (int i in trueBitsPosition)
                {
                    allAssignableIos.Add(
                        new AssignedOutput("FreqGenOutput",
                        string.Format("%Q{0}.{1}", 0, i),
                        string.Format("%FREQGEN{0}", pulseGenerator.GlobalIndex),
                        usage,
                        i == freqGenMapping.FreqGenOutputMapping.DefaultValue)
                        );
                }
            }

            return allAssignableIos;
        }

        /// <summary>
        /// Does nothing for a generator that is not a key; the (object) cast makes the key test
        /// compare references. For each candidate, it optionally releases the reservation across
        /// all generators. It then finds the CPU digital input (for AssignedInput) or digital
        /// output (otherwise) with the same address and removes the candidate's usage description
        /// from it. Candidates whose address matches no digital I/O are skipped.
        /// </summary>
        private void RemoveExistingIoUsage(PulseTrainOutput pulseTrainOutput, bool removeReservation)
        {
            if (_assignableIos.Any(io => (object)io.Key == pulseTrainOutput))
            {
                foreach (AssignedIo assignedIo in _assignableIos[pulseTrainOutput])
                {
                    if (removeReservation)
                    {
                        ManageAssignedAndSharedIoReservation(assignedIo, false);
                    }

                    BasePlcObject targetUsageManagementObject;
                    if (assignedIo is AssignedInput)
                    {
                        targetUsageManagementObject = ((DeviceObject)_plcEntity.Cpu).DigitalInputs.FirstOrDefault(
                            item => ((BasePlcObject)item).Address == assignedIo.Address);
                    }
                    else
                    {
                        targetUsageManagementObject = ((DeviceObject)_plcEntity.Cpu).DigitalOutputs.FirstOrDefault(
                            item => ((BasePlcObject)item).Address == assignedIo.Address);
                    }

                    if (targetUsageManagementObject != null)
                    {
                        targetUsageManagementObject.RemoveUsage(assignedIo.UsageDescription);
                    }
                }
            }
        }
        #endregion

        #region HmiViewModels

        #region PTO model mapping management
        /// <summary>
        /// Reconciles a Pulse generator's configured addresses with its candidates: the output pair
        /// first, then the Ref, ZPhase and Probe inputs. With manageConflicts false it only
        /// reserves entries that match the model. With true it also replaces addresses that match
        /// no candidate and reports each change. Does nothing when no Pulse mapping has this Index.
        /// </summary>
        private void UpdatePtoModelMapping(PulseTrainOutput pulseGenerator, bool manageConflicts)
        {
            // Index from which replacement outputs are preferred: twice PtoMax, read from the
            // current project's CPU through the service locator rather than from _plcEntity. For
            // example, PtoMax 2 makes %Q0.4 the first preferred output and the last-resort target.
            int outputAddressStart = ((DeviceObject)ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.HardwareConfiguration.Plc.Cpu).TechnicalConfiguration.PtoMax * 2;

            // Find PTO maping
            KeyValuePair<BasePlcObject, IEnumerable<AssignedIo>> pulseTrainOutputDico = _assignableIos.FirstOrDefault(dict => (object)dict.Key == pulseGenerator);

            // ValidModelMapping passes only dictionary keys, so the pair above is always found. A
            // default pair would have a null Value, and the queries on it below would throw.
            var ptoMapping = ((DeviceObject)_plcEntity.Cpu).TechnicalConfiguration.PtoIoMappingCollection.PtoMappings.OfType<PtoMapping>().FirstOrDefault(
                                    pto => ((PulseTrainOutputMapping)pto).Type == PtoTypeEnum.Pulse && ((PulseTrainOutputMapping)pto).Index == pulseGenerator.Index);
            if (ptoMapping != null)
            {
                // Cwccw mode is served by the PulseDirection sub-mappings and entries, and Default
                // mode by the CwCcw ones. Any other output mode leaves both outputs untouched,
                // while the inputs below are still processed.
                if (pulseGenerator.PtoObject.OutputMode == PtoOutputMode.Cwccw)
                {
                    #region First Output
                    if (ptoMapping.PulseDirectionFirstOutputMapping != null)
                    {
                        // A read-only sub-mapping fixes the pin: the candidate whose AddressIndex
                        // equals GetFirstBitWithValue(true) of the mask is reserved in both
                        // passes. In the repairing pass, a different model address is overwritten
                        // and reported as Error. When no candidate matches, nothing changes.
                        if (ptoMapping.PulseDirectionFirstOutputMapping.Access == AccessRight.Read)
                        {
                            AssignedIo directionFirstOutput = pulseTrainOutputDico.Value.FirstOrDefault(
                                                    io => io.Id.Equals("PtoPulseDirectionFirstOutput") && new BitArray(new[] { ptoMapping.PulseDirectionFirstOutputMapping.Mask }).GetFirstBitWithValue(true) == io.AddressIndex);

                            if (directionFirstOutput != null)
                            {
                                ManageAssignedAndSharedIoReservation(directionFirstOutput, true);

                                if (manageConflicts && pulseGenerator.PtoObject.OutputModeFirstOutput != directionFirstOutput.Address)
                                {
                                    // when Pulse + dir first output is mapped : update first output address
                                    AddMessageToReport(DeviceMessageLevel.Error, pulseGenerator.Address, LocalizationResources.PtoFirstAssignedOutputPulseDirection, pulseGenerator.PtoObject.OutputModeFirstOutput, directionFirstOutput.Address);
                                    pulseGenerator.PtoObject.OutputModeFirstOutput = directionFirstOutput.Address;
                                }
                            }
                        }
                        else
                        {
                            // Candidates are the pin entries plus the placeholder when the output
                            // is optional, ordered by AddressIndex so that the First and Last
                            // picks below follow pin order.
                            var pulseDirectionFirstOutputsWithoutInterval = pulseTrainOutputDico.Value.Where(io => io.Id.Equals("PtoPulseDirectionFirstOutput") && !io.Address.Equals("NotUsed")).ToList();
                            if (!ptoMapping.PulseDirectionFirstOutputMapping.Required)
                            {
                                // add not used value
                                pulseDirectionFirstOutputsWithoutInterval.AddRange(pulseTrainOutputDico.Value.Where(io => io.Id.Equals("PtoPulseDirectionFirstOutput") && io.Address.Equals("NotUsed")));
                            }

                            // sort io by ascending index
                            pulseDirectionFirstOutputsWithoutInterval = pulseDirectionFirstOutputsWithoutInterval.OrderBy(io => io.AddressIndex).ToList();

                            if (pulseDirectionFirstOutputsWithoutInterval.Any())
                            {
                                // A model address found among the candidates is simply reserved,
                                // in either pass. Only the repairing pass goes on to pick a
                                // replacement when the address is not found.
                                AssignedIo directionFirstOutput = pulseDirectionFirstOutputsWithoutInterval.FirstOrDefault(a => a.Address == pulseGenerator.PtoObject.OutputModeFirstOutput);
                                if (directionFirstOutput != null)
                                {
                                    ManageAssignedAndSharedIoReservation(directionFirstOutput, true);
                                }
                                else if (manageConflicts)
                                {
                                    DeviceMessageLevel pulseGeneratorReport = DeviceMessageLevel.Error;

                                    // Replacement order: the first free default entry; else the
                                    // first free entry at or above outputAddressStart; else the
                                    // first free entry with a non-negative index. Free means not
                                    // reserved, not temporarily reserved, and available. Example
                                    // with outputAddressStart 4, no free default, and %Q0.1 and
                                    // %Q0.4 free: %Q0.4 is chosen and reported as Error.
                                    if (pulseDirectionFirstOutputsWithoutInterval.Any(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.IsDefault))
                                    {
                                        // First Default io available
                                        directionFirstOutput = pulseDirectionFirstOutputsWithoutInterval.First(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.IsDefault);
                                    }
                                    else
                                    {
                                        if (pulseDirectionFirstOutputsWithoutInterval.Any(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.AddressIndex >= outputAddressStart))
                                        {
                                            directionFirstOutput = pulseDirectionFirstOutputsWithoutInterval.First(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.AddressIndex >= outputAddressStart);
                                        }
                                        else if (pulseDirectionFirstOutputsWithoutInterval.Any(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.AddressIndex >= 0))
                                        {
                                            directionFirstOutput = pulseDirectionFirstOutputsWithoutInterval.First(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.AddressIndex >= 0);
                                        }
                                        else
                                        {
                                            // When nothing is free, the entry at
                                            // %Q0.{outputAddressStart} is taken anyway, or the
                                            // last candidate if that entry does not exist,
                                            // whatever its reservation or availability, and the
                                            // change is reported only as a Warning.
                                            pulseGeneratorReport = DeviceMessageLevel.Warning;

                                            // not found..
                                            AssignedIo ioAssignedToTarget = pulseDirectionFirstOutputsWithoutInterval.FirstOrDefault(a => a.Address.Equals(string.Format("%Q{0}.{1}", 0, outputAddressStart)));

                                            directionFirstOutput = ioAssignedToTarget ?? pulseDirectionFirstOutputsWithoutInterval.Last();
                                        }
                                    }

                                    if (directionFirstOutput != null)
                                    {
                                        // The report is written before the model changes, so it
                                        // can quote the old address. The reservation then marks
                                        // the new address temporarily reserved in other lists.
                                        AddMessageToReport(pulseGeneratorReport, pulseGenerator.Address, LocalizationResources.PtoFirstAssignedOutputPulseDirection, pulseGenerator.PtoObject.OutputModeFirstOutput, directionFirstOutput.Address);
                                        ManageAssignedAndSharedIoReservation(directionFirstOutput, true);
                                        pulseGenerator.PtoObject.OutputModeFirstOutput = directionFirstOutput.Address;
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    #region Second Output
                    if (ptoMapping.PulseDirectionSecondOutputMapping != null)
                    {
                        // The second output follows the same read-only and selection rules as the
                        // first, applied to OutputModeSecondOutput and the second sub-mapping.
                        if (ptoMapping.PulseDirectionSecondOutputMapping.Access == AccessRight.Read)
                        {
                            AssignedIo directionSecondOutput = pulseTrainOutputDico.Value.FirstOrDefault(
                                                    io => io.Id.Equals("PtoPulseDirectionSecondOutput") && new BitArray(new[] { ptoMapping.PulseDirectionSecondOutputMapping.Mask }).GetFirstBitWithValue(true) == io.AddressIndex);

                            if (directionSecondOutput != null)
                            {
                                ManageAssignedAndSharedIoReservation(directionSecondOutput, true);

                                if (manageConflicts && pulseGenerator.PtoObject.OutputModeSecondOutput != directionSecondOutput.Address)
                                {
                                    // when Pulse + dir second output is mapped : update second output address
                                    AddMessageToReport(DeviceMessageLevel.Error, pulseGenerator.Address, LocalizationResources.PtoSecondAssignedOutputPulseDirection, pulseGenerator.PtoObject.OutputModeSecondOutput, directionSecondOutput.Address);
                                    pulseGenerator.PtoObject.OutputModeSecondOutput = directionSecondOutput.Address;
                                }
                            }
                        }
                        else
                        {
                            // Same candidate list as for the first output, built from
                            // PtoPulseDirectionSecondOutput entries. Because that placeholder was
                            // inserted at the list front, it appears here only when the output is
                            // optional, even though it may also exist for a required
                            // multi-position output.
                            var pulseDirectionSecondOutputsWithoutInterval = pulseTrainOutputDico.Value.Where(io => io.Id.Equals("PtoPulseDirectionSecondOutput") && !io.Address.Equals("NotUsed")).ToList();
                            if (!ptoMapping.PulseDirectionSecondOutputMapping.Required)
                            {
                                // add not used value
                                pulseDirectionSecondOutputsWithoutInterval.AddRange(pulseTrainOutputDico.Value.Where(io => io.Id.Equals("PtoPulseDirectionSecondOutput") && io.Address.Equals("NotUsed")));
                            }

                            // sort io by ascending index
                            pulseDirectionSecondOutputsWithoutInterval = pulseDirectionSecondOutputsWithoutInterval.OrderBy(io => io.AddressIndex).ToList();

                            if (pulseDirectionSecondOutputsWithoutInterval.Any())
                            {
                                AssignedIo directionSecondOutput = pulseDirectionSecondOutputsWithoutInterval.FirstOrDefault(a => a.Address == pulseGenerator.PtoObject.OutputModeSecondOutput);
                                if (directionSecondOutput != null)
                                {
                                    ManageAssignedAndSharedIoReservation(directionSecondOutput, true);
                                }
                                else if (manageConflicts)
                                {
                                    DeviceMessageLevel pulseGeneratorReport = DeviceMessageLevel.Error;

                                    if (pulseDirectionSecondOutputsWithoutInterval.Any(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.IsDefault))
                                    {
                                        // First Default io available
                                        directionSecondOutput = pulseDirectionSecondOutputsWithoutInterval.First(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.IsDefault);
                                    }
                                    else
                                    {
                                        if (pulseDirectionSecondOutputsWithoutInterval.Any(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.AddressIndex >= outputAddressStart))
                                        {
                                            directionSecondOutput = pulseDirectionSecondOutputsWithoutInterval.First(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.AddressIndex >= outputAddressStart);
                                        }
                                        else if (pulseDirectionSecondOutputsWithoutInterval.Any(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.AddressIndex >= 0))
                                        {
                                            directionSecondOutput = pulseDirectionSecondOutputsWithoutInterval.First(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.AddressIndex >= 0);
                                        }
                                        else
                                        {
                                            pulseGeneratorReport = DeviceMessageLevel.Warning;

                                            // not found..
                                            AssignedIo ioAssignedToTarget = pulseDirectionSecondOutputsWithoutInterval.FirstOrDefault(a => a.Address.Equals(string.Format("%Q{0}.{1}", 0, outputAddressStart)));

                                            // Same last-resort choice as for the first output: the
                                            // entry at %Q0.{outputAddressStart}, else the last
                                            // candidate, at Warning level.
                                            directionSecondOutput = ioAssignedToTarget ?? pulseDirectionSecondOutputsWithoutInterval.Last();
                                        }
                                    }

                                    if (directionSecondOutput != null)
                                    {
                                        AddMessageToReport(pulseGeneratorReport, pulseGenerator.Address, LocalizationResources.PtoSecondAssignedOutputPulseDirection, pulseGenerator.PtoObject.OutputModeSecondOutput, directionSecondOutput.Address);
                                        ManageAssignedAndSharedIoReservation(directionSecondOutput, true);
                                        pulseGenerator.PtoObject.OutputModeSecondOutput = directionSecondOutput.Address;
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }
                else if (pulseGenerator.PtoObject.OutputMode == PtoOutputMode.Default)
                {
                    #region First Output
                    // Default mode repeats the first-output rules using the CwCcw first
                    // sub-mapping and PtoCwCcwFirstOutput entries, with the clockwise message
                    // label.
                    if (ptoMapping.CwCcwFirstOutputMapping != null)
                    {
                        if (ptoMapping.CwCcwFirstOutputMapping.Access == AccessRight.Read)
                        {
                            AssignedIo cwCcwFirstOutput = pulseTrainOutputDico.Value.FirstOrDefault(
                                                    io => io.Id.Equals("PtoCwCcwFirstOutput") && new BitArray(new[] { ptoMapping.CwCcwFirstOutputMapping.Mask }).GetFirstBitWithValue(true) == io.AddressIndex);

                            if (cwCcwFirstOutput != null)
                            {
                                ManageAssignedAndSharedIoReservation(cwCcwFirstOutput, true);

                                if (manageConflicts && pulseGenerator.PtoObject.OutputModeFirstOutput != cwCcwFirstOutput.Address)
                                {
                                    // when CwCcw first output is mapped : update first output address
                                    AddMessageToReport(DeviceMessageLevel.Error, pulseGenerator.Address, LocalizationResources.PtoFirstAssignedOutputClockWise, pulseGenerator.PtoObject.OutputModeFirstOutput, cwCcwFirstOutput.Address);
                                    pulseGenerator.PtoObject.OutputModeFirstOutput = cwCcwFirstOutput.Address;
                                }
                            }
                        }
                        else
                        {
                            var cwCcwFirstOutputsWithoutInterval = pulseTrainOutputDico.Value.Where(io => io.Id.Equals("PtoCwCcwFirstOutput") && !io.Address.Equals("NotUsed")).ToList();
                            if (!ptoMapping.CwCcwFirstOutputMapping.Required)
                            {
                                // add CwCcwFirstOutput not used value
                                cwCcwFirstOutputsWithoutInterval.AddRange(pulseTrainOutputDico.Value.Where(io => io.Id.Equals("PtoCwCcwFirstOutput") && io.Address.Equals("NotUsed")));
                            }

                            // sort io by ascending index
                            cwCcwFirstOutputsWithoutInterval = cwCcwFirstOutputsWithoutInterval.OrderBy(io => io.AddressIndex).ToList();

                            if (cwCcwFirstOutputsWithoutInterval.Any())
                            {
                                AssignedIo cwCcwFirstOutput = cwCcwFirstOutputsWithoutInterval.FirstOrDefault(a => a.Address == pulseGenerator.PtoObject.OutputModeFirstOutput);
                                if (cwCcwFirstOutput != null)
                                {
                                    ManageAssignedAndSharedIoReservation(cwCcwFirstOutput, true);
                                }
                                else if (manageConflicts)
                                {
                                    DeviceMessageLevel pulseGeneratorReport = DeviceMessageLevel.Error;

                                    // Same replacement order as in Cwccw mode: a free default,
                                    // then a free entry at or above outputAddressStart, then any
                                    // free entry.
                                    if (cwCcwFirstOutputsWithoutInterval.Any(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.IsDefault))
                                    {
                                        // First Default io available
                                        cwCcwFirstOutput = cwCcwFirstOutputsWithoutInterval.First(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.IsDefault);
                                    }
                                    else
                                    {
                                        if (cwCcwFirstOutputsWithoutInterval.Any(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.AddressIndex >= outputAddressStart))
                                        {
                                            cwCcwFirstOutput = cwCcwFirstOutputsWithoutInterval.First(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.AddressIndex >= outputAddressStart);
                                        }
                                        else if (cwCcwFirstOutputsWithoutInterval.Any(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.AddressIndex >= 0))
                                        {
                                            cwCcwFirstOutput = cwCcwFirstOutputsWithoutInterval.First(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.AddressIndex >= 0);
                                        }
                                        else
                                        {
                                            pulseGeneratorReport = DeviceMessageLevel.Warning;

                                            // not found..
                                            AssignedIo ioAssignedToTarget = cwCcwFirstOutputsWithoutInterval.FirstOrDefault(a => a.Address.Equals(string.Format("%Q{0}.{1}", 0, outputAddressStart)));

                                            cwCcwFirstOutput = ioAssignedToTarget ?? cwCcwFirstOutputsWithoutInterval.Last();
                                        }
                                    }

                                    if (cwCcwFirstOutput != null)
                                    {
                                        AddMessageToReport(pulseGeneratorReport, pulseGenerator.Address, LocalizationResources.PtoFirstAssignedOutputClockWise, pulseGenerator.PtoObject.OutputModeFirstOutput, cwCcwFirstOutput.Address);
                                        ManageAssignedAndSharedIoReservation(cwCcwFirstOutput, true);
                                        pulseGenerator.PtoObject.OutputModeFirstOutput = cwCcwFirstOutput.Address;
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    #region Second Output
                    // Second CwCcw output: the same rules again, writing OutputModeSecondOutput
                    // from PtoCwCcwSecondOutput entries.
                    if (ptoMapping.CwCcwSecondOutputMapping != null)
                    {
                        if (ptoMapping.CwCcwSecondOutputMapping.Access == AccessRight.Read)
                        {
                            AssignedIo cwCcwSecondOutput = pulseTrainOutputDico.Value.FirstOrDefault(
                                                    io => io.Id.Equals("PtoCwCcwSecondOutput") && new BitArray(new[] { ptoMapping.CwCcwSecondOutputMapping.Mask }).GetFirstBitWithValue(true) == io.AddressIndex);

                            if (cwCcwSecondOutput != null)
                            {
                                ManageAssignedAndSharedIoReservation(cwCcwSecondOutput, true);

                                if (manageConflicts && pulseGenerator.PtoObject.OutputModeSecondOutput != cwCcwSecondOutput.Address)
                                {
                                    // when CwCcw second output is mapped : update second output address
                                    AddMessageToReport(DeviceMessageLevel.Error, pulseGenerator.Address, LocalizationResources.PtoSecondAssignedOutputClockWise, pulseGenerator.PtoObject.OutputModeSecondOutput, cwCcwSecondOutput.Address);
                                    pulseGenerator.PtoObject.OutputModeSecondOutput = cwCcwSecondOutput.Address;
                                }
                            }
                        }
                        else
                        {
                            var cwCcwSecondOutputsWithoutInterval = pulseTrainOutputDico.Value.Where(io => io.Id.Equals("PtoCwCcwSecondOutput") && !io.Address.Equals("NotUsed")).ToList();
                            if (!ptoMapping.CwCcwSecondOutputMapping.Required)
                            {
                                // add CwCcwSecondOutput not used value
                                cwCcwSecondOutputsWithoutInterval.AddRange(pulseTrainOutputDico.Value.Where(io => io.Id.Equals("PtoCwCcwSecondOutput") && io.Address.Equals("NotUsed")));
                            }

                            // sort io by ascending index
                            cwCcwSecondOutputsWithoutInterval = cwCcwSecondOutputsWithoutInterval.OrderBy(io => io.AddressIndex).ToList();

                            if (cwCcwSecondOutputsWithoutInterval.Any())
                            {
                                AssignedIo cwCcwSecondOutput = cwCcwSecondOutputsWithoutInterval.FirstOrDefault(a => a.Address == pulseGenerator.PtoObject.OutputModeSecondOutput);
                                if (cwCcwSecondOutput != null)
                                {
                                    ManageAssignedAndSharedIoReservation(cwCcwSecondOutput, true);
                                }
                                else if (manageConflicts)
                                {
                                    DeviceMessageLevel pulseGeneratorReport = DeviceMessageLevel.Error;

                                    if (cwCcwSecondOutputsWithoutInterval.Any(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.IsDefault))
                                    {
                                        // First Default io available
                                        cwCcwSecondOutput = cwCcwSecondOutputsWithoutInterval.First(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.IsDefault);
                                    }
                                    else
                                    {
                                        if (cwCcwSecondOutputsWithoutInterval.Any(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.AddressIndex >= outputAddressStart))
                                        {
                                            cwCcwSecondOutput = cwCcwSecondOutputsWithoutInterval.First(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.AddressIndex >= outputAddressStart);
                                        }
                                        else if (cwCcwSecondOutputsWithoutInterval.Any(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.AddressIndex >= 0))
                                        {
                                            cwCcwSecondOutput = cwCcwSecondOutputsWithoutInterval.First(a => !a.IsReserved && !a.IsAddressTemporaryReserved && a.IsAvailable && a.AddressIndex >= 0);
                                        }
                                        else
                                        {
                                            pulseGeneratorReport = DeviceMessageLevel.Warning;

                                            // not found..
                                            AssignedIo ioAssignedToTarget = cwCcwSecondOutputsWithoutInterval.FirstOrDefault(a => a.Address.Equals(string.Format("%Q{0}.{1}", 0, outputAddressStart)));

                                            // Last resort again: the entry at
                                            // %Q0.{outputAddressStart} or the last candidate,
                                            // reported as Warning.
                                            cwCcwSecondOutput = ioAssignedToTarget ?? cwCcwSecondOutputsWithoutInterval.Last();
                                        }
                                    }

                                    if (cwCcwSecondOutput != null)
                                    {
                                        AddMessageToReport(pulseGeneratorReport, pulseGenerator.Address, LocalizationResources.PtoSecondAssignedOutputClockWise, pulseGenerator.PtoObject.OutputModeSecondOutput, cwCcwSecondOutput.Address);
                                        ManageAssignedAndSharedIoReservation(cwCcwSecondOutput, true);
                                        pulseGenerator.PtoObject.OutputModeSecondOutput = cwCcwSecondOutput.Address;
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }

                #region Ref Input
                if (ptoMapping.RefInputMapping != null)
                {
                    // Shortcut when the input is enabled and exactly one pin candidate exists:
                    // that pin is reserved in both passes, and in the repairing pass it is written
                    // into the model, with an Error message, if it differs. Enabled inputs with
                    // zero or several pins, and disabled inputs, take the general path below.
                    if (pulseGenerator.PtoObject.RefInputEnable && pulseTrainOutputDico.Value.Count(io => io.Id.Equals("PtoRefInput") && !io.Address.Equals("NotUsed")) == 1)  // protection
                    {
                        // in case of one io not default, reserve it
                        AssignedIo refInput = pulseTrainOutputDico.Value.FirstOrDefault(io => io.Id.Equals("PtoRefInput") && !io.Address.Equals("NotUsed"));

                        if (refInput != null)
                        {
                            ManageAssignedAndSharedIoReservation(refInput, true);

                            if (manageConflicts && pulseGenerator.PtoObject.RefInput != refInput.Address)
                            {
                                AddMessageToReport(DeviceMessageLevel.Error, pulseGenerator.Address, LocalizationResources.lblRefInput, pulseGenerator.PtoObject.RefInput, refInput.Address);
                                pulseGenerator.PtoObject.RefInput = refInput.Address;
                            }
                        }
                    }
                    else
                    {
                        // possible case  : Disabled but with value
                        var refInputWithoutInterval = pulseTrainOutputDico.Value.Where(io => io.Id.Equals("PtoRefInput") && !io.Address.Equals("NotUsed")).ToList();
                        if (!ptoMapping.RefInputMapping.Required)
                        {
                            refInputWithoutInterval.AddRange(pulseTrainOutputDico.Value.Where(io => io.Id.Equals("PtoRefInput") && io.Address.Equals("NotUsed")));
                        }

                        // sort io by ascending index
                        refInputWithoutInterval = refInputWithoutInterval.OrderBy(io => io.AddressIndex).ToList();

                        // In the repairing pass, an unmatched address is replaced by the first
                        // free candidate at Error level. If none is free, the first candidate in
                        // AddressIndex order is taken anyway at Warning level. Example: %I0.0
                        // reserved by another generator, %I0.1 free and a model address of %I0.5
                        // gives %I0.1.
                        if (refInputWithoutInterval.Any())
                        {
                            AssignedIo refInput = refInputWithoutInterval.FirstOrDefault(a => a.Address == pulseGenerator.PtoObject.RefInput);
                            if (refInput != null)
                            {
                                ManageAssignedAndSharedIoReservation(refInput, true);
                            }
                            else if (manageConflicts)
                            {
                                DeviceMessageLevel pulseGeneratorReport = DeviceMessageLevel.Error;

                                if (refInputWithoutInterval.All(io => io.IsReserved || io.IsAddressTemporaryReserved || !io.IsAvailable))
                                {
                                    pulseGeneratorReport = DeviceMessageLevel.Warning;
                                    refInput = refInputWithoutInterval.First();
                                }
                                else
                                {
                                    refInput = refInputWithoutInterval.FirstOrDefault(
                                        io => !io.IsReserved && !io.IsAddressTemporaryReserved && io.IsAvailable);
                                }

                                if (refInput != null)
                                {
                                    AddMessageToReport(pulseGeneratorReport, pulseGenerator.Address, LocalizationResources.lblRefInput, pulseGenerator.PtoObject.RefInput, refInput.Address);
                                    ManageAssignedAndSharedIoReservation(refInput, true);
                                    pulseGenerator.PtoObject.RefInput = refInput.Address;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // set to default
                    pulseGenerator.PtoObject.RefInput = (string)pulseGenerator.PtoObject.GetDefaultValue("RefInput");
                    // With no Ref sub-mapping, the address, enable flag and type are all reset
                    // from GetDefaultValue. Each cast throws InvalidCastException if the stored
                    // default has another type.
                    pulseGenerator.PtoObject.RefInputEnable = (bool)pulseGenerator.PtoObject.GetDefaultValue("RefInputEnable");
                    pulseGenerator.PtoObject.RefInputType = (PtoRefInputType)pulseGenerator.PtoObject.GetDefaultValue("RefInputType");
                }
                #endregion

                #region ZPhase Input
                // ZPhase input uses the same two paths as the Ref input, applied to ZPhaseInput
                // and ZPhaseInputEnable.
                if (ptoMapping.ZPhaseInputMapping != null)
                {
                    if (pulseGenerator.PtoObject.ZPhaseInputEnable && pulseTrainOutputDico.Value.Count(io => io.Id.Equals("PtoZPhaseInput") && !io.Address.Equals("NotUsed")) == 1) // protection
                    {
                        // in case of one io not default, reserve it
                        AssignedIo zPhaseInput = pulseTrainOutputDico.Value.FirstOrDefault(io =>
                                                io.Id.Equals("PtoZPhaseInput") && !io.Address.Equals("NotUsed"));
                        if (zPhaseInput != null)
                        {
                            ManageAssignedAndSharedIoReservation(zPhaseInput, true);

                            if (manageConflicts && pulseGenerator.PtoObject.ZPhaseInput != zPhaseInput.Address)
                            {
                                AddMessageToReport(DeviceMessageLevel.Error, pulseGenerator.Address, LocalizationResources.lblZPHaseInput, pulseGenerator.PtoObject.ZPhaseInput, zPhaseInput.Address);
                                pulseGenerator.PtoObject.ZPhaseInput = zPhaseInput.Address;
                            }
                        }
                    }
                    else
                    {
                        // possible case  : Disabled but with value
                        var zPhaseInputWithoutInterval = pulseTrainOutputDico.Value.Where(io => io.Id.Equals("PtoZPhaseInput") && !io.Address.Equals("NotUsed")).ToList();
                        if (!ptoMapping.ZPhaseInputMapping.Required)
                        {
                            zPhaseInputWithoutInterval.AddRange(pulseTrainOutputDico.Value.Where(io => io.Id.Equals("PtoZPhaseInput") && io.Address.Equals("NotUsed")));
                        }

                        // sort io by ascending index
                        zPhaseInputWithoutInterval = zPhaseInputWithoutInterval.OrderBy(io => io.AddressIndex).ToList();

                        if (zPhaseInputWithoutInterval.Any())
                        {
                            AssignedIo zPhaseInput = zPhaseInputWithoutInterval.FirstOrDefault(a => a.Address == pulseGenerator.PtoObject.ZPhaseInput);
                            if (zPhaseInput != null)
                            {
                                ManageAssignedAndSharedIoReservation(zPhaseInput, true);
                            }
                            else if (manageConflicts)
                            {
                                DeviceMessageLevel pulseGeneratorReport = DeviceMessageLevel.Error;

                                if (zPhaseInputWithoutInterval.All(io => io.IsReserved || io.IsAddressTemporaryReserved || !io.IsAvailable))
                                {
                                    pulseGeneratorReport = DeviceMessageLevel.Warning;
                                    // If every candidate is taken or unavailable, the first one is
                                    // chosen anyway and the change is reported as a Warning.
                                    zPhaseInput = zPhaseInputWithoutInterval.First();
                                }
                                else
                                {
                                    zPhaseInput = zPhaseInputWithoutInterval.FirstOrDefault(
                                        io => !io.IsReserved && !io.IsAddressTemporaryReserved && io.IsAvailable);
                                }

                                if (zPhaseInput != null)
                                {
                                    AddMessageToReport(pulseGeneratorReport, pulseGenerator.Address, LocalizationResources.lblZPhase, pulseGenerator.PtoObject.ZPhaseInput, zPhaseInput.Address);
                                    ManageAssignedAndSharedIoReservation(zPhaseInput, true);
                                    pulseGenerator.PtoObject.ZPhaseInput = zPhaseInput.Address;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // set to default
                    pulseGenerator.PtoObject.ZPhaseInput = (string)pulseGenerator.PtoObject.GetDefaultValue("ZPhaseInput");
                    // Address, enable flag and type are reset together, as for the Ref input.
                    pulseGenerator.PtoObject.ZPhaseInputEnable = (bool)pulseGenerator.PtoObject.GetDefaultValue("ZPhaseInputEnable");
                    pulseGenerator.PtoObject.ZPhaseInputType = (PtoRefInputType)pulseGenerator.PtoObject.GetDefaultValue("ZPhaseInputType");
                }
                #endregion

                #region Probe Input
                if (ptoMapping.ProbeInputMapping != null)
                {
                    // Probe input uses the same two paths as the Ref input, applied to ProbeInput
                    // and ProbeInputEnable.
                    if (pulseGenerator.PtoObject.ProbeInputEnable && pulseTrainOutputDico.Value.Count(io => io.Id.Equals("PtoProbeInput") && !io.Address.Equals("NotUsed")) == 1) // protection
                    {
                        // in case of one io not default, reserve it
                        AssignedIo probeInput = pulseTrainOutputDico.Value.FirstOrDefault(io => io.Id.Equals("PtoProbeInput") && !io.Address.Equals("NotUsed"));

                        if (probeInput != null)
                        {
                            ManageAssignedAndSharedIoReservation(probeInput, true);

                            if (manageConflicts && pulseGenerator.PtoObject.ProbeInput != probeInput.Address)
                            {
                                AddMessageToReport(DeviceMessageLevel.Error, pulseGenerator.Address, LocalizationResources.lblProbeInput, pulseGenerator.PtoObject.ProbeInput, probeInput.Address);
                                pulseGenerator.PtoObject.ProbeInput = probeInput.Address;
                            }
                        }
                    }
                    else
                    {
                        // possible case  : Disabled but with value
                        var probeInputWithoutInterval = pulseTrainOutputDico.Value.Where(io => io.Id.Equals("PtoProbeInput") && !io.Address.Equals("NotUsed")).ToList();
                        if (!ptoMapping.ProbeInputMapping.Required)
                        {
                            probeInputWithoutInterval.AddRange(pulseTrainOutputDico.Value.Where(io => io.Id.Equals("PtoProbeInput") && io.Address.Equals("NotUsed")));
                        }

                        // sort io by ascending index
                        probeInputWithoutInterval = probeInputWithoutInterval.OrderBy(io => io.AddressIndex).ToList();

                        if (probeInputWithoutInterval.Any())
                        {
                            AssignedIo probeInput = probeInputWithoutInterval.FirstOrDefault(a => a.Address == pulseGenerator.PtoObject.ProbeInput);
                            if (probeInput != null)
                            {
                                ManageAssignedAndSharedIoReservation(probeInput, true);
                            }
                            else if (manageConflicts)
                            {
                                DeviceMessageLevel pulseGeneratorReport = DeviceMessageLevel.Error;

                                if (probeInputWithoutInterval.All(io => io.IsReserved || io.IsAddressTemporaryReserved || !io.IsAvailable))
                                {
                                    pulseGeneratorReport = DeviceMessageLevel.Warning;
                                    // Same fallback as the other inputs: the first candidate, at
                                    // Warning level.
                                    probeInput = probeInputWithoutInterval.First();
                                }
                                else
                                {
                                    probeInput = probeInputWithoutInterval.FirstOrDefault(
                                        io => !io.IsReserved && !io.IsAddressTemporaryReserved && io.IsAvailable);
                                }

                                if (probeInput != null)
                                {
                                    AddMessageToReport(pulseGeneratorReport, pulseGenerator.Address, LocalizationResources.lblProbeInput, pulseGenerator.PtoObject.ProbeInput, probeInput.Address);
                                    ManageAssignedAndSharedIoReservation(probeInput, true);
                                    pulseGenerator.PtoObject.ProbeInput = probeInput.Address;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // set to default
                    pulseGenerator.PtoObject.ProbeInput = (string)pulseGenerator.PtoObject.GetDefaultValue("ProbeInput");
                    // Only the address and enable flag are reset for Probe; no input type is
                    // touched.
                    pulseGenerator.PtoObject.ProbeInputEnable = (bool)pulseGenerator.PtoObject.GetDefaultValue("ProbeInputEnable");
                }
                #endregion
            }
        }

        #endregion

        #region PLS model mapping management

        /// <summary>
        /// Delegates with the PLS output Id. manageConflicts is not passed on, so both passes
        /// reserve the same way and no report message comes from here.
        /// </summary>
        private void UpdatePlsModelMapping(PulseTrainOutput pulseGenerator, bool manageConflicts)
        {
            UpdatePlsPwmModelMapping(pulseGenerator, "PlsOutput");
        }
        #endregion

        #region PWM model mapping management
        /// <summary>
        /// Same delegation with the PWM output Id.
        /// </summary>
        private void UpdatePwmModelMapping(PulseTrainOutput pulseGenerator, bool manageConflicts)
        {
            UpdatePlsPwmModelMapping(pulseGenerator, "PwmOutput");
        }
        #endregion

        #region FreqGen model mapping management
        /// <summary>
        /// Same delegation with the FreqGen output Id.
        /// </summary>
        private void UpdateFrequencyGeneratorModelMapping(PulseTrainOutput pulseGenerator, bool manageConflicts)
        {
            UpdatePlsPwmModelMapping(pulseGenerator, "FreqGenOutput");
        }
        #endregion
        #region PLS & PWM generic model mapping management
        /// <summary>
        /// Reserves the first candidate with the given Id, without comparing it to any address in
        /// the model. The optional placeholder is added before the pins, so a non-Required mapping
        /// yields the "NotUsed" entry here. ManageAssignedAndSharedIoReservation skips that entry,
        /// so nothing is reserved. Otherwise the first listed pin is reserved. Nothing happens when
        /// the role's mapping is absent.
        /// </summary>
        private void UpdatePlsPwmModelMapping(PulseTrainOutput pulseGenerator, string id)
        {
            // Find mapping
            KeyValuePair<BasePlcObject, IEnumerable<AssignedIo>> pulseTrainOutputsDico = _assignableIos.FirstOrDefault(dict => (object)dict.Key == pulseGenerator);
            AssignedIo pulseOutput = pulseTrainOutputsDico.Value.FirstOrDefault(io => io.Id == id);

            if (pulseOutput != null)
            {
                ManageAssignedAndSharedIoReservation(pulseOutput, true);
            }
        }
        #endregion

        /// <summary>
        /// Warning messages use the conversion-error text with generator, I/O name and new address
        /// only. Every other level uses the conversion text that also quotes the old address. All
        /// go to the static report shared by every instance.
        /// </summary>
        private void AddMessageToReport(DeviceMessageLevel deviceMessageLevel, string ptoAddress, string ioName, string oldAddress, string newAddress)
        {
            _conversionReport.Add(deviceMessageLevel == DeviceMessageLevel.Warning
                ? new ReportMessage(deviceMessageLevel, string.Format(LocalizationResources.PtoMappingErrorConversionMessage, ptoAddress, ioName, newAddress), true)
                : new ReportMessage(deviceMessageLevel, string.Format(LocalizationResources.PtoMappingConversionMessage, ptoAddress, ioName, oldAddress, newAddress), true));
        }
        #endregion

        /// <summary>
        /// Detaches the handlers but leaves the dictionary filled; UnSubscribeAssignableIo both
        /// detaches and clears.
        /// </summary>
        public void Dispose()
        {
            UnsuscribeAssignableIo();
        }
    }
}

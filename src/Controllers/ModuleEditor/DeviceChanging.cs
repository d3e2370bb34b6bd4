/*
 * Compares an old device's channels with the channels of the device replacing it and then carries
 * chosen settings over to the new device. Analyze sorts each old channel by its index: if it fits
 * within the new device's channel count it is recorded as kept, otherwise as lost. Symbols and
 * comments go into two dictionaries keyed by address. Channel settings go into two sets of clones.
 * The flag properties report what can be converted and what would be lost. ApplyConversion then
 * copies the kept data onto the new device's channels with matching addresses, so Analyze must run
 * before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.EntityViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor {
    /// <summary>
    /// Shared state is filled by Analyze and read by ApplyConversion and the flag properties.
    /// Derived classes decide ConversionAllowed and may extend the Analyze and
    /// KeepAllConfigurations steps.
    /// </summary>
    public abstract class DeviceChanging {
        /// <summary>
        /// An analog channel whose type name equals this value is treated as unconfigured and is
        /// left out of the configuration sets.
        /// </summary>
        protected const string NotUsedType = "Type_NotUsed";

        private readonly DeviceObject _oldDevice;
        private readonly DeviceObject _newDevice;

        /// <summary>
        /// Keyed by channel address; holds the symbol and comment of old channels whose index still
        /// exists on the new device. Add throws on a repeated key, so each analyzed address must be
        /// unique across every channel group.
        /// </summary>
        protected readonly Dictionary<string, SymbolObject> DictSymbolKeepAccordingAddress;
        protected readonly Dictionary<string, SymbolObject> DictSymbolLostAccordingAddress;

        /// <summary>
        /// Clones of old channels, held as object so analog, digital and status channels share one
        /// set; the Keep methods pick them out again with OfType.
        /// </summary>
        protected readonly HashSet<object> ClonedConfigurationKept;
        protected readonly HashSet<object> ClonedConfigurationLost;

        /// <summary>
        /// Catalog entry for the new device's reference, resolved once in the constructor; it
        /// supplies the supported analog types and the module configuration mapping.
        /// </summary>
        protected readonly Device NewCatalogDevice;

        #region Properties

        /// <summary>
        /// True only when conversion is allowed and at least one of the two flags is available. For
        /// example, kept symbols with no kept configuration still give true.
        /// </summary>
        public bool AtLeastOneConversion { get { return ConversionAllowed && ((ConversionAvailable & ConversionType.Configuration) == ConversionType.Configuration || (ConversionAvailable & ConversionType.SymbolAndComment) == ConversionType.SymbolAndComment); } }
        /// <summary>
        /// Builds the flags from what Analyze recorded. A kept clone sets Configuration and a kept
        /// symbol entry sets SymbolAndComment; before Analyze both sets are empty, so the result is
        /// None.
        /// </summary>
        public ConversionType ConversionAvailable {
            get {
                var conversionAvailable = ConversionType.None;
                if (ClonedConfigurationKept.Any()) {
                    conversionAvailable = conversionAvailable | ConversionType.Configuration;
                }
                if (DictSymbolKeepAccordingAddress.Any()) {
                    conversionAvailable = conversionAvailable | ConversionType.SymbolAndComment;
                }
                return conversionAvailable;
            }
        }
        /// <summary>
        /// When conversion is not allowed, even the symbols that could have been kept count as
        /// lost, so the kept dictionary decides the answer instead of the lost one.
        /// </summary>
        public bool SymbolOrCommentLost { get { return (ConversionAllowed && DictSymbolLostAccordingAddress.Any()) || (!ConversionAllowed && DictSymbolKeepAccordingAddress.Any()); } }
        /// <summary>
        /// Mirrors SymbolOrCommentLost for channel settings: without permission to convert, every
        /// kept clone would be lost as well.
        /// </summary>
        public bool ConfigurationLost { get { return (ConversionAllowed && ClonedConfigurationLost.Any()) || (!ConversionAllowed && ClonedConfigurationKept.Any()); } }

        /// <summary>
        /// Never assigned here, so it stays false until a derived class sets it; while false,
        /// AtLeastOneConversion is false and the loss flags follow the kept collections.
        /// </summary>
        public bool ConversionAllowed { get; protected set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The catalog service comes from the service locator, so a locator must be configured
        /// before any derived instance is built.
        /// </summary>
        protected DeviceChanging(DeviceObject oldDevice, DeviceObject newDevice) {
            _oldDevice = oldDevice;
            _newDevice = newDevice;

            var catalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();
            NewCatalogDevice = catalogueService.GetCatalogueItem(newDevice.Reference);

            DictSymbolKeepAccordingAddress = new Dictionary<string, SymbolObject>();
            DictSymbolLostAccordingAddress = new Dictionary<string, SymbolObject>();

            ClonedConfigurationKept = new HashSet<object>();
            ClonedConfigurationLost = new HashSet<object>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Each call adds to the dictionaries with Add, so running it twice on the same instance
        /// throws on the repeated addresses.
        /// </summary>
        public virtual void Analyze() {
            AnalyzeAnalogInput();
            AnalyzeAnalogOutput();
            AnalyzeAnalogInputStatus();
            AnalyzeAnalogOutputStatus();
            AnalyzeDigitalInput();
            AnalyzeDigitalOutput();
        }

        /// <summary>
        /// Each flag is tested on its own, so passing both flags copies configuration first and
        /// then symbols; passing None does nothing.
        /// </summary>
        public void ApplyConversion(ConversionType conversionType) {

            if ((conversionType & ConversionType.Configuration) == ConversionType.Configuration) {
                KeepAllConfigurations();
            }

            if ((conversionType & ConversionType.SymbolAndComment) == ConversionType.SymbolAndComment) {
                KeepSymbolAndComment();
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Only clones recorded as kept are applied; the lost set is used just for reporting
        /// through ConfigurationLost.
        /// </summary>
        protected virtual void KeepAllConfigurations() {
            KeepAnalogInput();
            KeepAnalogOutput();
            KeepAnalogInputStatus();
            KeepAnalogOutputStatus();
            KeepDigitalInput();
            KeepDigitalOutput();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Symbols and configuration are analyzed separately: a channel may be kept for its symbol
        /// while its type makes its configuration lost.
        /// </summary>
        private void AnalyzeAnalogInput() {
            BasePlcObjectHasSymbolOrComment(_oldDevice.AnalogInputs.OfType<BasePlcObject>().ToList(), _newDevice.AnalogInputs.Count, BasePlcObjectPredicate());
            AnalogIoConfigured(_oldDevice.AnalogInputs.ToList(), _newDevice.AnalogInputs.ToList(), AnalogInputPredicate());
        }

        private void AnalyzeAnalogOutput() {
            BasePlcObjectHasSymbolOrComment(_oldDevice.AnalogOutputs.OfType<BasePlcObject>().ToList(), _newDevice.AnalogOutputs.Count, BasePlcObjectPredicate());
            AnalogIoConfigured(_oldDevice.AnalogOutputs.ToList(), _newDevice.AnalogOutputs.ToList(), AnalogOutputPredicate());
        }

        /// <summary>
        /// Status channels only have their symbols analyzed here; no configuration clones are made
        /// for them in this class.
        /// </summary>
        private void AnalyzeAnalogInputStatus() {
            BasePlcObjectHasSymbolOrComment(_oldDevice.AnalogInputsStatus.OfType<BasePlcObject>().ToList(), _newDevice.AnalogInputsStatus.Count, BasePlcObjectPredicate());
        }

        private void AnalyzeAnalogOutputStatus() {
            BasePlcObjectHasSymbolOrComment(_oldDevice.AnalogOutputsStatus.OfType<BasePlcObject>().ToList(), _newDevice.AnalogOutputsStatus.Count, BasePlcObjectPredicate());
        }

        private void AnalyzeDigitalInput() {
            BasePlcObjectHasSymbolOrComment(_oldDevice.DigitalInputs.OfType<BasePlcObject>().ToList(), _newDevice.DigitalInputs.Count, BasePlcObjectPredicate());
            DigitalIoConfigured(_oldDevice.DigitalInputs.ToList(), _newDevice.DigitalInputs.ToList(), DiscreteInputPredicate());
        }

        /// <summary>
        /// Digital outputs are passed by count rather than as a list, because only the index is
        /// compared with the new device.
        /// </summary>
        private void AnalyzeDigitalOutput() {
            BasePlcObjectHasSymbolOrComment(_oldDevice.DigitalOutputs.OfType<BasePlcObject>().ToList(), _newDevice.DigitalOutputs.Count, BasePlcObjectPredicate());
            DiscretOutputFallbackActivated(_oldDevice.DigitalOutputs.ToList(), _newDevice.DigitalOutputs.Count, DiscretOutputPredicate());
        }

        /// <summary>
        /// Chooses the input or output type list of the new catalog entry by the channel direction
        /// and matches the old type with Equals.
        /// </summary>
        private bool ContainsCurrentAnalogIoType(AnalogIO oldAnalogIo) {
            return oldAnalogIo.IsInput ? NewCatalogDevice.SupportedInputTypes.Any(t => t.Equals(oldAnalogIo.Type)) : NewCatalogDevice.SupportedOutputTypes.Any(t => t.Equals(oldAnalogIo.Type));
        }

        private void KeepAnalogInput() {
            // Clones are matched to new channels by address rather than by index; a clone whose
            // address is absent on the new device is skipped.
            foreach (var analogInput in ClonedConfigurationKept.OfType<AnalogIO>().Where(a => a.IsInput)) {
                var newObject = _newDevice.AnalogInputs.FirstOrDefault(i => i.Address == analogInput.Address);
                if (newObject == null) {
                    continue;
                }
                // The loaded settings are then adjusted to the new device's module, because a
                // copied scope, sampling or range may not fit it.
                newObject.Load(analogInput);
                CheckScopeAndMinMaxValues(newObject);
                newObject.SetDeepClean();
            }
        }

        private void KeepAnalogOutput() {
            foreach (var analogOutput in ClonedConfigurationKept.OfType<AnalogIO>().Where(a => !a.IsInput)) {
                var newObject = _newDevice.AnalogOutputs.FirstOrDefault(o => o.Address == analogOutput.Address);
                if (newObject == null) {
                    continue;
                }
                newObject.Load(analogOutput);
                CheckScopeAndMinMaxValues(newObject);
                newObject.SetDeepClean();
            }
        }

        /// <summary>
        /// Puts the copied type, scope and sampling into line with the new device's module
        /// definition and keeps Minimum and Maximum within the scope's bounds when that scope is
        /// fixed.
        /// </summary>
        private void CheckScopeAndMinMaxValues(AnalogIO newObject) {
            // Retrieve Current ModuleType.
            var defaultModuleName = newObject.IsInput ? NewCatalogDevice.ConfigurationMapping.DefaultInputModuleName : NewCatalogDevice.ConfigurationMapping.DefaultOutputModuleName;
            // The module currently set on the new device is used if the mapping knows its name;
            // otherwise the catalog default for the channel direction is used.
            var currentModule = newObject.IsInput ? _newDevice.InputModule : _newDevice.OutputModule;
            ModuleType currentModuleType;
            if (currentModule != null && NewCatalogDevice.ConfigurationMapping.Modules.ContainsKey(currentModule.Name)) {
                currentModuleType = NewCatalogDevice.ConfigurationMapping.Modules[currentModule.Name];
            }
            else {
                currentModuleType = NewCatalogDevice.ConfigurationMapping.Modules[defaultModuleName];
            }
            // The view model is built only to read its selected scope and sampling. It is released
            // with UnsubscribeEvent at the end of the method.
            var viewModel = new AnalogIOViewModel(newObject, _newDevice.Reference, currentModuleType);

            // For this one device reference, the scope and sampling are taken from the view model,
            // and the temperature values are converted from Kelvin to Celsius. Chart mode converts
            // T1 and T2; otherwise T is scaled by 0.01 before conversion and rounded back to an
            // int.
            if (_newDevice.Reference.Equals("TM3TI8T/G")) {
                newObject.Scope = viewModel.SelectedScope.ValueScope;
                newObject.Sampling = viewModel.SelectedSampling.ValueSampling;
                if (newObject.ChartCalculation) {
                    newObject.T1 = TemperatureConversionHelper.ConvertKelvinToCelcius(newObject.T1);
                    newObject.T2 = TemperatureConversionHelper.ConvertKelvinToCelcius(newObject.T2);
                }
                else {
                    newObject.T = (int)Math.Round(TemperatureConversionHelper.ConvertKelvinToCelcius(newObject.T * 0.01));
                }
            }

            var dictTypes = currentModuleType.Types;
            var scopeToCheck = viewModel.SelectedScope;
            var typeFind = false;
            // Finds the first module type equal to the channel's type. When Equals matches but
            // IsSame does not, the catalog's instance replaces the channel's value.
            foreach (var pairType in dictTypes) {
                var typeValue = pairType.Value;
                if (typeValue.ValueType.Equals(newObject.Type)) {
                    typeFind = true;
                    if (!typeValue.ValueType.IsSame(newObject.Type)) {
                        newObject.Type = typeValue.ValueType;
                    }
                    //Search for the right scope associate with the Range
                    var scopeFind = false;
                    var dictScopes = typeValue.Scopes;
                    // The scope search stops at the first match. If the type lists scopes and none
                    // matches, its default scope is applied. With no scopes listed, the scope
                    // stays as loaded and the view model's selection is used for the range check.
                    foreach (var pairScope in dictScopes) {
                        var scopeValue = pairScope.Value;
                        if (scopeValue.ValueScope.Equals(newObject.Scope)) {
                            scopeFind = true;
                            if (!scopeValue.ValueScope.IsSame(newObject.Scope)) {
                                scopeToCheck = scopeValue;
                                newObject.Scope = scopeToCheck.ValueScope;
                            }
                        }
                        if (scopeFind) {
                            break;
                        }
                    }
                    //If the Scope is not find then set the default Scope on current Type
                    if (dictScopes.Any() && !scopeFind) { 
                        scopeToCheck = dictScopes[typeValue.DefaultScopeName];
                        newObject.Scope = scopeToCheck.ValueScope;
                    }
                    //Search for the right sampling associate with the Range
                    var samplingFind = false;
                    var samplingScopes = typeValue.Samplings;
                    // Sampling follows the same rule as scope: the first match wins, else the
                    // type's default sampling applies, and an empty list leaves the sampling
                    // unchanged.
                    foreach (var pairSampling in samplingScopes) {
                        var samplingValue = pairSampling.Value;
                        if (samplingValue.ValueSampling.Equals(newObject.Sampling)) {
                            samplingFind = true;
                            if (!samplingValue.ValueSampling.IsSame(newObject.Sampling)) {
                                newObject.Sampling = samplingValue.ValueSampling;
                            }
                        }
                        if (samplingFind) {
                            break;
                        }
                    }
                    if (samplingScopes.Any() && !samplingFind) {
                        newObject.Sampling = samplingScopes[typeValue.DefaultSamplingName].ValueSampling;
                    }
                }
                if (typeFind) {
                    break;
                }
            }

            // Check Min/Max
            if (!scopeToCheck.Changeable) {
                if (newObject.Maximum > scopeToCheck.DefaultMaximum || newObject.Maximum < scopeToCheck.DefaultMinimum) {
                    newObject.Maximum = scopeToCheck.DefaultMaximum;
                }
                if (newObject.Minimum < scopeToCheck.DefaultMinimum || newObject.Minimum > scopeToCheck.DefaultMaximum) {
                    newObject.Minimum = scopeToCheck.DefaultMinimum;
                }
            }

            viewModel.UnsubscribeEvent();
        }

        private void KeepAnalogInputStatus() {
            // Every AnalogIoStatus clone in the kept set is tried against the new device's input
            // status channels by address; clones with no matching address are skipped.
            foreach (var analogInput in ClonedConfigurationKept.OfType<AnalogIoStatus>()) {
                var newObject = _newDevice.AnalogInputsStatus.FirstOrDefault(i => i.Address == analogInput.Address);
                if (newObject == null) {
                    continue;
                }
                newObject.Load(analogInput);
                newObject.SetDeepClean();
            }
        }

        private void KeepAnalogOutputStatus() {
            // Uses the same AnalogIoStatus clones as KeepAnalogInputStatus, matched here against
            // the output status channels by address.
            foreach (var analogInput in ClonedConfigurationKept.OfType<AnalogIoStatus>()) {
                var newObject = _newDevice.AnalogOutputsStatus.FirstOrDefault(i => i.Address == analogInput.Address);
                if (newObject == null) {
                    continue;
                }
                newObject.Load(analogInput);
                newObject.SetDeepClean();
            }
        }

        private void KeepDigitalInput() {
            foreach (var discretInput in ClonedConfigurationKept.OfType<DiscretInput>()) {
                var newObject = _newDevice.DigitalInputs.FirstOrDefault(i => i.Address == discretInput.Address);
                if (newObject == null) {
                    continue;
                }
                newObject.Load(discretInput);
                newObject.SetDeepClean();
            }
        }

        private void KeepDigitalOutput() {
            foreach (var discretOutput in ClonedConfigurationKept.OfType<DiscretOutput>()) {
                var newObject = _newDevice.DigitalOutputs.FirstOrDefault(i => i.Address == discretOutput.Address);
                if (newObject == null) {
                    continue;
                }
                newObject.Load(discretOutput);
                newObject.SetDeepClean();
            }
        }

        /// <summary>
        /// Clears the symbol and comment on every channel of the new device first, then restores
        /// the kept ones by address. After this step, only channels whose address appeared in the
        /// kept dictionary carry a symbol or comment.
        /// </summary>
        private void KeepSymbolAndComment() {
            var plcs = _newDevice.AnalogInputs.OfType<BasePlcObject>().Concat(_newDevice.AnalogOutputs)
                .Concat(_newDevice.AnalogInputsStatus)
                .Concat(_newDevice.AnalogOutputsStatus)
                .Concat(_newDevice.DigitalInputs)
                .Concat(_newDevice.DigitalOutputs).ToList();
            foreach (var basePlcObject in plcs) {
                ResetSymbolAndComment(basePlcObject);
            }
            foreach (var symbolObject in DictSymbolKeepAccordingAddress) {
                // Kept addresses with no matching channel on the new device are skipped.
                var plc = plcs.FirstOrDefault(o => o.Address == symbolObject.Key);
                if (plc == null) {
                    continue;
                }
                SetSymbolAndComment(plc, symbolObject.Value);
            }
        }

        /// <summary>
        /// Selects channels whose symbol and comment are not both at their default, so only
        /// channels with user-entered text are recorded.
        /// </summary>
        private static Func<BasePlcObject, bool> BasePlcObjectPredicate() {
            return basePlcObject => !basePlcObject.AreSymbolAndCommentByDefault();
        }

        /// <summary>
        /// Splits the old channels at the new device's channel count. For example, with 8 old
        /// inputs and 6 new ones, a named channel at index 0 to 5 goes to the kept dictionary and
        /// one at index 6 or 7 goes to the lost dictionary.
        /// </summary>
        private void BasePlcObjectHasSymbolOrComment(List<BasePlcObject> oldPlcObjects, int newObjectCount, Func<BasePlcObject, bool> predicate) {
            var plcObjectsFound = oldPlcObjects.Where(d => d.Index < newObjectCount).Where(predicate).ToList();
            if (plcObjectsFound.Any()) {
                foreach (var otherPlcObject in plcObjectsFound) {
                    DictSymbolKeepAccordingAddress.Add(otherPlcObject.Address, new SymbolObject { Comment = otherPlcObject.Comment, Symbol = otherPlcObject.Symbol });
                }
            }
            var plcObjectsLost = oldPlcObjects.Where(d => d.Index >= newObjectCount).Where(predicate).ToList();
            if (plcObjectsLost.Any()) {
                foreach (var otherPlcObject in plcObjectsLost) {
                    DictSymbolLostAccordingAddress.Add(otherPlcObject.Address, new SymbolObject { Comment = otherPlcObject.Comment, Symbol = otherPlcObject.Symbol });
                }
            }
        }



        /// <summary>
        /// A digital input counts as configured when its filtering differs from Filter4ms or its
        /// latch differs from None.
        /// </summary>
        private static Func<DiscretInput, bool> DiscreteInputPredicate() {
            return discreteInput => discreteInput.DIFiltering != DIFilterings.Filter4ms || discreteInput.DILatch != DILatch.None;
        }

        /// <summary>
        /// Uses the same index split as the symbol analysis, storing cloned inputs in the kept or
        /// lost set.
        /// </summary>
        private void DigitalIoConfigured(List<DiscretInput> oldPlcObjects, List<DiscretInput> newPlcObjects, Func<DiscretInput, bool> predicate) {
            if (!oldPlcObjects.Any()) {
                return;
            }
            var discretPrepare = oldPlcObjects.Where(predicate).Where(dIo => dIo.Index < newPlcObjects.Count);
            foreach (var discretInput in discretPrepare) {
                var clone = discretInput.Clone() as DiscretInput;
                // The clone's symbol and comment are cleared so that configuration data carries no
                // text; symbols are carried separately through the dictionaries.
                ResetSymbolAndComment(clone);
                ClonedConfigurationKept.Add(clone);
            }
            var discretInputsLost = oldPlcObjects.Where(predicate).Where(dIo => dIo.Index >= newPlcObjects.Count);
            foreach (var discretInput in discretInputsLost) {
                var clone = discretInput.Clone() as DiscretInput;
                ResetSymbolAndComment(clone);
                ClonedConfigurationLost.Add(clone);
            }
        }

        /// <summary>
        /// A digital output counts as configured only when its fallback value is set.
        /// </summary>
        private static Func<DiscretOutput, bool> DiscretOutputPredicate() {
            return discretOutput => discretOutput.FallbackValue;
        }




        /// <summary>
        /// Uses the same index split as the other analyzers, cloning outputs with a fallback value
        /// set into the kept or lost set.
        /// </summary>
        private void DiscretOutputFallbackActivated(List<DiscretOutput> oldPlcObjects, int newObjectCount, Func<DiscretOutput, bool> predicate) {
            if (!oldPlcObjects.Any()) {
                return;
            }
            var discretOutputsPrepare = oldPlcObjects.Where(d => d.Index < newObjectCount).Where(predicate).ToList();
            if (discretOutputsPrepare.Any()) {
                foreach (var discretOutput in discretOutputsPrepare) {
                    var clone = discretOutput.Clone() as DiscretOutput;
                    ResetSymbolAndComment(clone);
                    ClonedConfigurationKept.Add(clone);
                }
            }
            var discretOutputsLost = oldPlcObjects.Where(d => d.Index >= newObjectCount).Where(predicate).ToList();
            if (discretOutputsLost.Any()) {
                foreach (var discretOutput in discretOutputsLost) {
                    var clone = discretOutput.Clone() as DiscretOutput;
                    ResetSymbolAndComment(clone);
                    ClonedConfigurationLost.Add(clone);
                }
            }
        }

        /// <summary>
        /// Both analog predicates select channels whose type name is not the NotUsedType value.
        /// </summary>
        private static Func<AnalogIO, bool> AnalogInputPredicate() {
            return analogInput => analogInput.Type.Name != NotUsedType;
        }

        private static Func<AnalogIO, bool> AnalogOutputPredicate() {
            return analogOutput => analogOutput.Type.Name != NotUsedType;
        }

        /// <summary>
        /// A configured channel is kept only if its index fits the new module and the new catalog
        /// supports its type. Channels that do fit but have an unsupported type are recorded as
        /// lost.
        /// </summary>
        private void AnalogIoConfigured(List<AnalogIO> oldPlcObjects, List<AnalogIO> newPlcObjects, Func<AnalogIO, bool> predicate) {
            if (!oldPlcObjects.Any()) {
                return;
            }
            var analogIoPrepare = oldPlcObjects.Where(predicate).Where(analogIo => analogIo.Index < newPlcObjects.Count && ContainsCurrentAnalogIoType(analogIo));
            foreach (var analogIo in analogIoPrepare) {
                var clone = analogIo.Clone() as AnalogIO;
                ResetSymbolAndComment(clone);
                ClonedConfigurationKept.Add(clone);
            }
            // This filter is the exact negation of the kept filter, so each configured channel
            // lands in exactly one of the two sets.
            var analogInputsLost = oldPlcObjects.Where(predicate).Where(analogIo => analogIo.Index >= newPlcObjects.Count || !ContainsCurrentAnalogIoType(analogIo));
            foreach (var analogIo in analogInputsLost) {
                var clone = analogIo.Clone() as AnalogIO;
                ResetSymbolAndComment(clone);
                ClonedConfigurationLost.Add(clone);
            }
        }

        #endregion

        /// <summary>
        /// Sets both texts to empty and then calls SetDeepClean. It is used both on clones and on
        /// the new device's channels before symbols are restored.
        /// </summary>
        private static void ResetSymbolAndComment(BasePlcObject basePlcObject) {
            basePlcObject.Symbol = string.Empty;
            basePlcObject.Comment = string.Empty;
            basePlcObject.SetDeepClean();
        }

        /// <summary>
        /// Copies the saved symbol and comment onto a new channel and then calls SetDeepClean on
        /// it, as ResetSymbolAndComment does.
        /// </summary>
        private static void SetSymbolAndComment(BasePlcObject basePlcObject, SymbolObject symbolObject) {
            basePlcObject.Symbol = symbolObject.Symbol;
            basePlcObject.Comment = symbolObject.Comment;
            basePlcObject.SetDeepClean();
        }
    }
}

/*
 * Answers catalogue questions about which counter features a CPU supports, and converts between a
 * single counter type and the three-part form (view model type, mode, dual type) used by the
 * module editor. Each feature check gets the catalogue service from the service locator, looks up
 * the device by CPU reference, reads one detail field and parses it as a boolean. A missing device
 * counts as not allowed. GetViemModelType splits a counter type into its three parts, and
 * ViewModelTypeToModelType rebuilds the type from them. Every counter type named in the first
 * switch maps back to itself through the second, and any combination not listed comes back as
 * None.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.Helpers
{
    public static class HscHelper
    {
        /// <summary>
        /// Returns true if the CPU's catalogue entry allows CW and CCW for the counter, else false.
        /// </summary>
        public static bool IsCwCcwAllowed(string cpuReference)
        {
            // Starts as false so that a CPU reference with no catalogue entry reports the feature
            // as unavailable instead of failing.
            bool result = false;
            // The service locator must already be set up when this runs; the catalogue service is
            // resolved again on every call, not cached.
            Device cpuDevice = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(cpuReference);
            if (cpuDevice != null)
            {
                // The detail field holds text, so it is turned into a bool by TryParseHelper
                // rather than read as a typed value.
                string valueStr = CatalogHelper.GetDetailFieldValue(cpuDevice, DetailFields.CwCcw);
                result = TryParseHelper.TryParseBool(valueStr);
            }
            return result;
        }

        /// <summary>
        /// Returns true if the CPU's catalogue entry allows one shot for the counter, else false.
        /// </summary>
        public static bool IsOneShotAllowed(string cpuReference)
        {
            bool result = false;
            // Same lookup as IsCwCcwAllowed; only the detail field read differs.
            Device cpuDevice = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(cpuReference);
            if (cpuDevice != null)
            {
                string valueStr = CatalogHelper.GetDetailFieldValue(cpuDevice, DetailFields.OneShot);
                result = TryParseHelper.TryParseBool(valueStr);
            }
            return result;
        }

        /// <summary>
        /// Returns true if the CPU's catalogue entry allows the modulo loop mode for the counter, else false.
        /// </summary>
        public static bool IsModuloLoopAllowed(string cpuReference)
        {
            bool result = false;
            // Same lookup pattern again, reading the modulo loop field.
            Device cpuDevice = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(cpuReference);
            if (cpuDevice != null)
            {
                string valueStr = CatalogHelper.GetDetailFieldValue(cpuDevice, DetailFields.ModuloLoopMode);
                result = TryParseHelper.TryParseBool(valueStr);
            }
            return result;
        }

        /// <summary>
        ///  Get the HSC's viewModelType, the Mode and the dualType.
        /// </summary>
        public static void GetViemModelType(HscTypeEnum type, out HscViewModelTypeEnum viewModelType, out HscModeEnum mode, out HscDualTypeEnum dualType)
        {
            // Each case assigns all three out parameters, as C# requires before the method
            // returns.
            switch (type)
            {
                // None and the default case give the same all-None result, so an unrecognised
                // value looks exactly like an unset counter.
                case HscTypeEnum.None:
                    viewModelType = HscViewModelTypeEnum.None;
                    mode = HscModeEnum.None;
                    dualType = HscDualTypeEnum.None;
                    break;
                // The three pulse-edge types differ only in mode (up, down or both), and none of
                // them uses a dual type.
                case HscTypeEnum.PulseEdgeUp:
                    viewModelType = HscViewModelTypeEnum.PulseEdge;
                    mode = HscModeEnum.PulseUp;
                    dualType = HscDualTypeEnum.None;
                    break;
                case HscTypeEnum.PulseEdgeDown:
                    viewModelType = HscViewModelTypeEnum.PulseEdge;
                    mode = HscModeEnum.PulseDown;
                    dualType = HscDualTypeEnum.None;
                    break;
                case HscTypeEnum.PulseEdgeBoth:
                    viewModelType = HscViewModelTypeEnum.PulseEdge;
                    mode = HscModeEnum.PulseBoth;
                    dualType = HscDualTypeEnum.None;
                    break;
                // The first five frequency types all pair PulseDown with one of five dual types.
                // The five at 109 to 129 pair PulseBoth with the same five dual types, so mode
                // alone separates the two sets. For example, FreqSpecialGateMode gives (Freq,
                // PulseDown, FreqSG) and FreqSpecialGateMode2 gives (Freq, PulseBoth, FreqSG).
                case HscTypeEnum.FreqStandardGateMode:
                    viewModelType = HscViewModelTypeEnum.Freq;
                    mode = HscModeEnum.PulseDown;
                    dualType = HscDualTypeEnum.Freq;
                    break;
                case HscTypeEnum.FreqSpecialGateMode:
                    viewModelType = HscViewModelTypeEnum.Freq;
                    mode = HscModeEnum.PulseDown;
                    dualType = HscDualTypeEnum.FreqSG;
                    break;
                case HscTypeEnum.Freq1ShotGateMode:
                    viewModelType = HscViewModelTypeEnum.Freq;
                    mode = HscModeEnum.PulseDown;
                    dualType = HscDualTypeEnum.Freq1ShotGate;
                    break;
                case HscTypeEnum.FreqSG1ShotGateMode:
                    viewModelType = HscViewModelTypeEnum.Freq;
                    mode = HscModeEnum.PulseDown;
                    dualType = HscDualTypeEnum.FreqSG1ShotGate;
                    break;
                case HscTypeEnum.FreqMeasureRatioMode:
                    viewModelType = HscViewModelTypeEnum.Freq;
                    mode = HscModeEnum.PulseDown;
                    dualType = HscDualTypeEnum.FreqMeasureRatio;
                    break;
                case HscTypeEnum.FreqStandardGateMode2:
                    viewModelType = HscViewModelTypeEnum.Freq;
                    mode = HscModeEnum.PulseBoth;
                    dualType = HscDualTypeEnum.Freq;
                    break;
                case HscTypeEnum.FreqSpecialGateMode2:
                    viewModelType = HscViewModelTypeEnum.Freq;
                    mode = HscModeEnum.PulseBoth;
                    dualType = HscDualTypeEnum.FreqSG;
                    break;
                // Freq1MotorGateMode takes the Freq1ShotGate dual type, so it is the PulseBoth
                // partner of Freq1ShotGateMode; FreqSG1MotorGateMode pairs with
                // FreqSG1ShotGateMode the same way.
                case HscTypeEnum.Freq1MotorGateMode:
                    viewModelType = HscViewModelTypeEnum.Freq;
                    mode = HscModeEnum.PulseBoth;
                    dualType = HscDualTypeEnum.Freq1ShotGate;
                    break;
                case HscTypeEnum.FreqSG1MotorGateMode:
                    viewModelType = HscViewModelTypeEnum.Freq;
                    mode = HscModeEnum.PulseBoth;
                    dualType = HscDualTypeEnum.FreqSG1ShotGate;
                    break;
                case HscTypeEnum.FreqMeasureRatioMode2:
                    viewModelType = HscViewModelTypeEnum.Freq;
                    mode = HscModeEnum.PulseBoth;
                    dualType = HscDualTypeEnum.FreqMeasureRatio;
                    break;
                // Pulse has no mode or dual type, so both are None, and the reverse mapping
                // ignores them for this view model type.
                case HscTypeEnum.Pulse:
                    viewModelType = HscViewModelTypeEnum.Pulse;
                    mode = HscModeEnum.None;
                    dualType = HscDualTypeEnum.None;
                    break;
                // Catches any enum value not listed above, including values cast from integers,
                // and gives the all-None result.
                default:
                    viewModelType = HscViewModelTypeEnum.None;
                    mode = HscModeEnum.None;
                    dualType = HscDualTypeEnum.None;
                    break;
            }
        }

        /// <summary>
        /// Get the HscTypeEnum by the ViewModelType and the Mode and DualType.
        /// </summary>
        public static HscTypeEnum ViewModelTypeToModelType(HscViewModelTypeEnum viewModelType, HscModeEnum mode, HscDualTypeEnum dualType)
        {
            // Reverses GetViemModelType. The outer switch picks the family, then mode and dual
            // type narrow it down, and any unmatched combination returns None.
            switch (viewModelType)
            {
                case HscViewModelTypeEnum.PulseEdge:
                    // For pulse edges only mode matters and dualType is ignored, so (PulseEdge,
                    // PulseDown, FreqSG) still gives PulseEdgeDown.
                    switch (mode)
                    {
                        case HscModeEnum.PulseUp:
                            return HscTypeEnum.PulseEdgeUp;
                        case HscModeEnum.PulseDown:
                            return HscTypeEnum.PulseEdgeDown;
                        case HscModeEnum.PulseBoth:
                            return HscTypeEnum.PulseEdgeBoth;
                        default:
                            return HscTypeEnum.None;
                    }
                // Frequency types need mode PulseDown or PulseBoth. PulseUp or None gives None
                // whatever the dual type is. For example, (Freq, PulseBoth, FreqMeasureRatio)
                // gives FreqMeasureRatioMode2.
                case HscViewModelTypeEnum.Freq:
                    switch (mode)
                    {
                        case HscModeEnum.PulseDown:
                            // A dual type of None under a frequency view model has no matching
                            // type, so it falls to the default and returns None.
                            switch (dualType)
                            {
                                case HscDualTypeEnum.Freq:
                                    return HscTypeEnum.FreqStandardGateMode;
                                case HscDualTypeEnum.FreqSG:
                                    return HscTypeEnum.FreqSpecialGateMode;
                                case HscDualTypeEnum.Freq1ShotGate:
                                    return HscTypeEnum.Freq1ShotGateMode;
                                case HscDualTypeEnum.FreqSG1ShotGate:
                                    return HscTypeEnum.FreqSG1ShotGateMode;
                                case HscDualTypeEnum.FreqMeasureRatio:
                                    return HscTypeEnum.FreqMeasureRatioMode;
                                default:
                                    return HscTypeEnum.None;
                            }
                        case HscModeEnum.PulseBoth:
                            switch (dualType)
                            {
                                case HscDualTypeEnum.Freq:
                                    return HscTypeEnum.FreqStandardGateMode2;
                                case HscDualTypeEnum.FreqSG:
                                    return HscTypeEnum.FreqSpecialGateMode2;
                                case HscDualTypeEnum.Freq1ShotGate:
                                    return HscTypeEnum.Freq1MotorGateMode;
                                case HscDualTypeEnum.FreqSG1ShotGate:
                                    return HscTypeEnum.FreqSG1MotorGateMode;
                                case HscDualTypeEnum.FreqMeasureRatio:
                                    return HscTypeEnum.FreqMeasureRatioMode2;
                                default:
                                    return HscTypeEnum.None;
                            }
                        default:
                            return HscTypeEnum.None;
                    }
                // Mode and dual type are not checked here, so any combination with the Pulse view
                // model type returns Pulse.
                case HscViewModelTypeEnum.Pulse:
                    return HscTypeEnum.Pulse;
            }

            // Reached for the None view model type or any value without a case in the outer
            // switch, because that switch has no default branch.
            return HscTypeEnum.None;
        }
    }
}

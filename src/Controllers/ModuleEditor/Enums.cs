/*
 * Declares the configuration view kinds, an interface for view models that can apply or cancel all
 * changes at once, and a flags enum of conversion types.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    public enum ConfigurationViewType
    {
        CpuDevice,
        Module,
        ShadowModule,
        IoBus,
        AnalogInputs, 
        AnalogOutputs, 
        DiscretInputs, 
        DiscretCpuInputs, 
        DiscretCpuOutputs, 
        DiscretOutputs,
        SerialLine,
        SerialLineCpu2,
        SerialLineProtocolModbus,
        SerialLineProtocolAscii,
        SerialLineProtocolDisplay,
        SerialLineProtocolIoScanner,
        HighSpeedCounter,
        PulseGenerator,
        EthernetBase,
        EthernetIp,
        Modbus,
        TM2ARI8HTAnalogInputs,
        TM3TI8TAnalogInputs,
        Cartridge1,
        Cartridge2,
        ShadowCartridge1,
        ShadowCartridge2,
        Errors, 
        CartridgeAnalogInput
    }
    /// <summary>
    /// Extends IDirtyViewModel with commands that apply or cancel every pending change.
    /// </summary>
    public interface IConfigurationViewModel: IDirtyViewModel
    {
        System.Windows.Input.ICommand ApplyAllCommand { get; }
        System.Windows.Input.ICommand CancelAllCommand { get; }
    }
    
    /// <summary>
    /// The different conversion types.
    /// </summary>
    [Flags]
    public enum ConversionType
    {
        /// <summary>
        /// None is zero and carries no bit, so HasFlag(None) returns true for any value.
        /// </summary>
        None = 0,
        SymbolAndComment = 1,
        Configuration = 2,
        /// <summary>
        /// All combines both bits to give 3, so HasFlag(SymbolAndComment) or HasFlag(Configuration)
        /// is also true for All.
        /// </summary>
        All = SymbolAndComment | Configuration,
    }
}

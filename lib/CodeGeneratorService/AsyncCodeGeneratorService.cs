using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService
{
    /// <summary>
    /// The code generator's callbacks that other parts call directly.
    /// </summary>
    public static class AsyncCodeGeneratorService
    {
        /// <summary>
        /// Builds the configuration of a special (analog) expansion module: for each analog channel, inputs
        /// first, its type, scope, sampling, minimum, maximum, filter and fallback value as little-endian
        /// 16-bit words. <paramref name="size"/> receives the length of the buffer.
        /// </summary>
        public static void CompilerDelegate_OnGetConfForSpecialModule(ModuleExtensionObject module, ref byte[] configuration, ref int size)
        {
            var words = new List<short>();
            foreach (var channel in module.AnalogInputs.Concat(module.AnalogOutputs))
            {
                words.Add((short)(channel.Type?.Value ?? 0));
                words.Add((short)(channel.Scope?.Value ?? 0));
                words.Add((short)(channel.Sampling?.Value ?? 0));
                words.Add((short)channel.Minimum);
                words.Add((short)channel.Maximum);
                words.Add((short)channel.InputFilter);
                words.Add(channel.FallbackValue);
            }

            configuration = words.SelectMany(BitConverter.GetBytes).ToArray();
            size = configuration.Length;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService
{
    /// <summary>
    /// Reads the configuration buffers of an extension module, as the controller returns them on upload,
    /// back into the module. Values are 16-bit words in the machine's byte order; a value is set only
    /// when all of its bytes are present.
    /// </summary>
    public static class AnalogBufferHelper
    {
        private const int WordSize = 2;

        /// <summary>
        /// Sets the digital functional mode of the module; the special configuration buffer (mode 1)
        /// holds the holdup time in its first word.
        /// </summary>
        public static void ComputeDigitalIos(ModuleExtensionObject module, byte[] buffer, int mode)
        {
            if (module.SupportDioFunctionalMode)
            {
                module.DIOFunctionalMode = (DIOFunctionalMode)mode;
            }

            if (buffer != null && buffer.Length >= WordSize)
            {
                module.HoldupTime = BitConverter.ToUInt16(buffer, 0);
            }
        }

        /// <summary>
        /// Sets type, scope and range of each analog channel (inputs, then outputs) from three words a
        /// channel: the packed type (low four bits) and scope (next four bits), the minimum, the maximum.
        /// </summary>
        public static void ComputeAnalogIos(ModuleExtensionObject module, byte[] buffer)
        {
            if (buffer == null)
            {
                return;
            }

            List<AnalogIO> channels = module.AnalogInputs.Concat(module.AnalogOutputs).ToList();
            for (int index = 0; index < channels.Count && buffer.Length >= (index + 1) * 3 * WordSize; index++)
            {
                int offset = index * 3 * WordSize;
                int value = BitConverter.ToInt16(buffer, offset);
                int min = BitConverter.ToInt16(buffer, offset + WordSize);
                int max = BitConverter.ToInt16(buffer, offset + 2 * WordSize);
                AnalogIO channel = channels[index];
                AnalogHelper.SetAnalogIoConfigurationFromTwido(channel, module.Reference, channel.IsInput,
                    value & 0xF, value & 0xF0, min, max);
            }
        }

        /// <summary>
        /// Sets the fallback value of each analog output from one word an output.
        /// </summary>
        public static void RestoreQFallback(ModuleExtensionObject module, byte[] buffer)
        {
            if (buffer == null)
            {
                return;
            }

            int index = 0;
            foreach (AnalogIO output in module.AnalogOutputs)
            {
                if (buffer.Length > WordSize * index + 1)
                {
                    output.FallbackValue = BitConverter.ToInt16(buffer, WordSize * index);
                }
                index++;
            }
        }
    }
}

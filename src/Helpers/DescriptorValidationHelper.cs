/*
 * Decides whether a raw address descriptor may be given a symbol, by checking it against the PLC
 * objects held by the shared application context.
 */
using System;
using System.Linq;
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public class DescriptorValidationHelper
    {
        /// <summary>
        /// Returns false for empty input, unknown addresses, descriptors with no operand type,
        /// ranges and UDF operands, function block inputs that are not among that block's
        /// parameters, and addresses that already carry a symbol; only a descriptor that passes
        /// every check returns true.
        /// </summary>
        public static bool CanDescriptorBeSymbolized(string descriptor)
        {
            if (string.IsNullOrEmpty(descriptor))
            {
                return false;
            }

            bool found;
            if (SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(descriptor, out found))
            {
                var operandType = OperandTypeHelpers.ItsOperandType(descriptor);

                if (operandType == SimpleOperandType.None)
                {
                    return false;
                }
                if (OperandTypeHelpers.IsRange(operandType))
                {
                    return false;
                }
                if (OperandTypeHelpers.IsUdf(operandType))
                {
                    return false;
                }
                if (OperandTypeHelpers.IsFunctionBlock(operandType))
                {
                    if (OperandTypeHelpers.IsFunctionBlockInput(descriptor, operandType))
                    {
                        // The block name is the text before the first dot, so "ABC.IN" gives
                        // "ABC", and that block's parameter list must contain the full descriptor.
                        var functionBlockName = descriptor.Split(new[] { '.' })[0];
                        var parameters = MonitoringHelper.GetFunctionBlockParameters(functionBlockName, false);
                        if(!parameters.Contains(descriptor))
                        {
                            return false;
                        }
                    }
                }
                if(IsAlreadySymbolized(descriptor))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when some object at this descriptor has an exactly equal address and a
        /// non-empty symbol; a null result from the lookup counts as not symbolized.
        /// </summary>
        public static bool IsAlreadySymbolized(string descriptor)
        {
            var plcObjects = SoMachineBasicContext.Instance.PlcObjects.GetPlcObjects(descriptor);
            return plcObjects != null && plcObjects.Any(plcObject => plcObject.Address.Equals(descriptor) && !string.IsNullOrEmpty(plcObject.Symbol));
        }
    }
}

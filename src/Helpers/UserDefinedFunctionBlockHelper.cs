using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    internal static class UserDefinedFunctionBlockHelper
    {
        /// <summary>
        ///     For each user-defined FB POU, get the index of the used instance that has the highest index
        /// </summary>
        public static IDictionary<System.Guid, int> LastAllocatedIndexes(IEnumerable<UserDefineFunctionBlock> userFunctionBlocks)
        {
            var dictionary = new Dictionary<System.Guid, int>();
            foreach (var item in userFunctionBlocks.Where(u => u.Used))
            {
                // The key check keeps the first instance of a POU from being compared against the
                // default zero.
                if (!dictionary.ContainsKey(item.UserDefineFunctionPouId) || dictionary[item.UserDefineFunctionPouId] < item.Index)
                {
                    dictionary[item.UserDefineFunctionPouId] = item.Index;
                }
            }
            
           return dictionary;
        }

        /// <summary>
        ///     Given a UDFB instance, return the last used instance of the same POU in a project.
        /// </summary>
        public static UserDefineFunctionBlock LastUsedInstance(ProjectDescriptor projectDescriptor, UserDefineFunctionBlock userDefineFunctionBlock)
        {
            // Returns null for null input and also when no used instance of that POU exists.
            if (projectDescriptor == null || userDefineFunctionBlock == null) return null;
            var userDefineFunctionBlocks = projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks;
            var sameUdfbPouUsed = userDefineFunctionBlocks.Where(
                udfb => udfb.Used && udfb.UserDefineFunctionPouId == userDefineFunctionBlock.UserDefineFunctionPouId);
            // Max is re-evaluated for each candidate, so cost grows with the square of the count;
            // with equal top indexes the first in sequence wins.
            return sameUdfbPouUsed.FirstOrDefault(s => s.Index == sameUdfbPouUsed.Max(u=>u.Index));
        }
    }
}

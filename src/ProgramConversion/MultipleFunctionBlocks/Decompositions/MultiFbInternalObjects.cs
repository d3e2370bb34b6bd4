/*
 * Groups three string collections, two sequences and a dictionary of string lists, fixed after
 * construction because the setters are private.
 */
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Decompositions
{
    public class MultiFbInternalObjects
    {
        public IEnumerable<string> TempAddresses { get; private set; }

        public IEnumerable<string> FacticeFunctionBlocks { get; private set; }

        public Dictionary<string, List<string>> InternalConnectionAddresses { get; private set; }

        /// <summary>
        /// Chains with new empty collections, so no property is null by default.
        /// </summary>
        public MultiFbInternalObjects()
            : this(new List<string>(), new List<string>(), new Dictionary<string, List<string>>())
        {
        }

        /// <summary>
        /// Keeps the given references uncopied and unchecked, so later changes to them show
        /// through.
        /// </summary>
        public MultiFbInternalObjects(IEnumerable<string> tempAddresses, IEnumerable<string> facticeFunctionBlocks, Dictionary<string, List<string>> internalConnectionAddresses)
        {
            TempAddresses = tempAddresses;
            FacticeFunctionBlocks = facticeFunctionBlocks;
            InternalConnectionAddresses = internalConnectionAddresses;
        }
    }
}

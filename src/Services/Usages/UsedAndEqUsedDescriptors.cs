using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Usages
{
    /// <summary>
    /// Holds the distinct descriptors a project uses and the union of their equivalents, so lookups
    /// by either set are constant time.
    /// </summary>
    public class UsedAndEqUsedDescriptors
    {
        public HashSet<string> Descriptors { get; private set; }

        public HashSet<string> EquivalentDescriptors { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UsedAndEqUsedDescriptors"/> class.
        /// </summary>
        /// <param name="descriptors">The descriptors.</param>
        public UsedAndEqUsedDescriptors(IEnumerable<string> descriptors)
        {
            // Distinct is redundant with the HashSet but harmless; duplicates in the input
            // collapse to one entry, and a null sequence throws.
            Descriptors = new HashSet<string>(descriptors.Distinct());
            var equivalentDescriptors = new List<string>();
            foreach (var descriptor in Descriptors)
            {
                equivalentDescriptors.AddRange(Helpers.DescriptorUsageHelper.GetEquivalentDescriptors(descriptor));
            }
            // An equivalent reached from several descriptors appears once; EquivalentDescriptors
            // may also contain entries that are in Descriptors.
            EquivalentDescriptors = new HashSet<string>(equivalentDescriptors.Distinct());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UsedAndEqUsedDescriptors"/> class.
        /// </summary>
        public UsedAndEqUsedDescriptors() : this(new HashSet<string>())
        {
        }

        /// <summary>
        /// Clears the collections.
        /// </summary>
        public void ClearCollections()
        {
            // Both sets are cleared in place, so the instances handed out by the getters stay
            // shared and see the empty state.
            Descriptors.Clear();
            EquivalentDescriptors.Clear();
        }
    }
}

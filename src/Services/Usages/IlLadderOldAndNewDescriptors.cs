namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Usages
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The descriptors an IL line or ladder element used before and after an edit, and the
    /// difference between the two.
    /// </summary>
    public class IlLadderOldAndNewDescriptors
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IlLadderOldAndNewDescriptors"/> class.
        /// </summary>
        public IlLadderOldAndNewDescriptors(UsedAndEqUsedDescriptors oldUsedAndEqUsedDescriptors, UsedAndEqUsedDescriptors newUsedAndEqUsedDescriptors)
        {
            OldUsedAndEqUsedDescriptors = oldUsedAndEqUsedDescriptors ?? new UsedAndEqUsedDescriptors();
            NewUsedAndEqUsedDescriptors = newUsedAndEqUsedDescriptors ?? new UsedAndEqUsedDescriptors();
            DescriptorsAdded = NewUsedAndEqUsedDescriptors.Descriptors.Except(OldUsedAndEqUsedDescriptors.Descriptors).ToList();
            DescriptorsRemoved = OldUsedAndEqUsedDescriptors.Descriptors.Except(NewUsedAndEqUsedDescriptors.Descriptors).ToList();
        }

        /// <summary>
        /// Gets the descriptors used before the edit.
        /// </summary>
        public UsedAndEqUsedDescriptors OldUsedAndEqUsedDescriptors { get; private set; }

        /// <summary>
        /// Gets the descriptors used after the edit.
        /// </summary>
        public UsedAndEqUsedDescriptors NewUsedAndEqUsedDescriptors { get; private set; }

        /// <summary>
        /// Gets the descriptors used after the edit and not before.
        /// </summary>
        public IList<string> DescriptorsAdded { get; private set; }

        /// <summary>
        /// Gets the descriptors used before the edit and not after.
        /// </summary>
        public IList<string> DescriptorsRemoved { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the edit changed the descriptors used.
        /// </summary>
        public bool HasChanged
        {
            get { return DescriptorsAdded.Any() || DescriptorsRemoved.Any(); }
        }
    }
}

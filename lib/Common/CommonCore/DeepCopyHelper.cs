using System.Collections.ObjectModel;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore
{
    /// <summary>
    /// Copies of collections that share nothing with their source.
    /// </summary>
    public static class DeepCopyHelper
    {
        /// <summary>
        /// Gets a new collection holding the same texts; null gives null.
        /// </summary>
        /// <param name="source">The collection to copy.</param>
        public static ObservableCollection<string> DeepCopy(this ObservableCollection<string> source)
        {
            return source == null ? null : new ObservableCollection<string>(source);
        }
    }
}

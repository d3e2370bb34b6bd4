using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com
{
    /// <summary>
    /// Table of strings of the SMS block, one slot per index: adding a string whose index already
    /// has a slot replaces that slot, so a table read back from a file keeps its size.
    /// </summary>
    [Serializable]
    public class SmsStringTable : ObservableCollection<SendRecvSmsString>
    {
        /// <summary>
        /// Creates an empty table.
        /// </summary>
        public SmsStringTable()
        {
        }

        /// <summary>
        /// Creates a table of <paramref name="size"/> empty strings of the given type.
        /// </summary>
        public SmsStringTable(int size, SmsStringType type)
        {
            for (int i = 0; i < size; i++)
            {
                Add(new SendRecvSmsString { Index = i, Type = type });
            }
        }

        /// <summary>
        /// Puts the string in the slot of its index when there is one, else inserts it.
        /// </summary>
        protected override void InsertItem(int index, SendRecvSmsString item)
        {
            var slot = item == null ? null : this.FirstOrDefault(s => s.Index == item.Index);
            if (slot != null)
            {
                SetItem(IndexOf(slot), item);
                return;
            }

            base.InsertItem(index, item);
        }
    }
}

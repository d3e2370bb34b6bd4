using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// Turns the settings of a configuration entity (its text, number, flag and choice properties) into
    /// label/value rows, and its lists into table rows.
    /// </summary>
    internal static class ReportSettings
    {
        private static readonly string[] Hidden = { "Dirty", "IsDirty", "Id" };

        /// <summary>
        /// The settings of <paramref name="entity"/> named in <paramref name="names"/> (all when none is named), as label/value rows.
        /// </summary>
        internal static List<KeyValueData> ToKeyValues(object entity, params string[] names)
        {
            var rows = new List<KeyValueData>();
            if (entity == null)
            {
                return rows;
            }
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(entity))
            {
                if (Hidden.Contains(property.Name) || (names.Length > 0 && !names.Contains(property.Name)))
                {
                    continue;
                }
                object value = property.GetValue(entity);
                if (value is bool)
                {
                    rows.Add(new KeyValueData(property.DisplayName, (bool)value ? LocalizationResources.Yes : LocalizationResources.No));
                }
                else if (value != null && (value is string || value.GetType().IsPrimitive || value.GetType().IsEnum))
                {
                    rows.Add(new KeyValueData(property.DisplayName, System.Convert.ToString(value, CultureInfo.CurrentCulture)));
                }
            }
            return rows;
        }

        /// <summary>
        /// The items of the list property <paramref name="listName"/> of <paramref name="entity"/>, one row each.
        /// </summary>
        internal static List<TableListData> Rows(object entity, string listName)
        {
            PropertyDescriptor property = entity == null ? null : TypeDescriptor.GetProperties(entity).Find(listName, false);
            var items = property == null ? null : property.GetValue(entity) as IEnumerable;
            return items == null ? new List<TableListData>() : items.Cast<object>().Select(i => (TableListData)new ReportPlcObjectData(i)).ToList();
        }

        /// <summary>
        /// The init requests of the scanned device <paramref name="device"/>, one row each.
        /// </summary>
        internal static List<IoScannerInitRequestData> InitRequestRows(object device)
        {
            var entity = device as SerialLineIoScannerDeviceEntity;
            return entity == null || entity.InitRequests == null
                ? new List<IoScannerInitRequestData>()
                : entity.InitRequests.Select(r => new IoScannerInitRequestData(r)).ToList();
        }

        /// <summary>
        /// The channels of the scanned device <paramref name="device"/>, one row each.
        /// </summary>
        internal static List<IoScannerChannelData> ChannelRows(object device)
        {
            var entity = device as SerialLineIoScannerDeviceEntity;
            return entity == null || entity.Channels == null
                ? new List<IoScannerChannelData>()
                : entity.Channels.Select(c => new IoScannerChannelData(c)).ToList();
        }
    }
}

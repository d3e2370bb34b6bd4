using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// One page of the project's display: its name, picture, properties, the destinations of its buttons and its
    /// elements. The kind of page is the class (<see cref="ReportDisplayPageMonitorData"/> …).
    /// </summary>
    public class ReportDisplayPageData
    {
        private readonly KP_Page _page;

        /// <summary>
        /// Creates the data of <paramref name="page"/>.
        /// </summary>
        public ReportDisplayPageData(KP_Page page)
        {
            _page = page;
            Name = page == null ? null : page.Name;
            RButtons = new Dictionary<string, string>();
            Elements = new List<object>();
        }

        /// <summary>Gets the page's name.</summary>
        public string Name { get; private set; }

        /// <summary>Gets or sets the path of the page's picture (none when empty).</summary>
        public string ImagePath { get; set; }

        /// <summary>Gets the page's buttons: each button's label and what it does.</summary>
        public Dictionary<string, string> RButtons { get; private set; }

        /// <summary>Gets the page's elements.</summary>
        public List<object> Elements { get; private set; }

        /// <summary>
        /// Reads what the buttons of <paramref name="page"/> do, naming each destination page through
        /// <paramref name="destinations"/> (key, displayed name).
        /// </summary>
        public void ReadPageFooterEvents(KP_Page page, ObservableCollection<Tuple<object, object>> destinations)
        {
            if (page == null || page.Actions == null)
            {
                return;
            }
            foreach (KP_Action action in page.Actions.Where(a => a != null && a.DoAction != null))
            {
                string target = action.DoAction.ToString();
                Tuple<object, object> destination = destinations == null ? null
                    : destinations.FirstOrDefault(d => d.Item1 != null && d.Item1.ToString() == target);
                RButtons[action.Event + ":"] = destination == null || destination.Item2 == null ? target : destination.Item2.ToString();
            }
        }

        /// <summary>
        /// Returns the page's properties as label/value rows: its name, help text, protection and buttons.
        /// </summary>
        public IEnumerable<KeyValueData> ToPageInfos()
        {
            var values = new List<KeyValueData>();
            if (_page != null)
            {
                values.Add(new KeyValueData("Name", _page.Name));
                values.Add(new KeyValueData("Help", _page.HelpText));
                values.Add(new KeyValueData("Password", _page.IsPasswordProtected ? LocalizationResources.Yes : LocalizationResources.No));
            }
            values.AddRange(RButtons.Select(b => new KeyValueData(b.Key, b.Value)));
            return values;
        }

        /// <summary>
        /// Returns one row per element of the page.
        /// </summary>
        public IEnumerable<TableListData> ToElements()
        {
            return Elements.Select(e => e as TableListData ?? new ReportPlcObjectData(e)).ToList();
        }
    }
}

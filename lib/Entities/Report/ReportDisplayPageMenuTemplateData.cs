using System;
using System.Collections.ObjectModel;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A display page of the menu template: its entries lead to other pages.
    /// </summary>
    public class ReportDisplayPageMenuTemplateData : ReportDisplayPageData
    {
        /// <summary>
        /// Creates the data of <paramref name="page"/>, naming its destinations through <paramref name="destinations"/>.
        /// </summary>
        public ReportDisplayPageMenuTemplateData(KP_Page page, ObservableCollection<Tuple<object, object>> destinations)
            : base(page)
        {
            Destinations = destinations;
        }

        /// <summary>Gets the destinations a menu entry may lead to (key, displayed name).</summary>
        public ObservableCollection<Tuple<object, object>> Destinations { get; private set; }
    }
}

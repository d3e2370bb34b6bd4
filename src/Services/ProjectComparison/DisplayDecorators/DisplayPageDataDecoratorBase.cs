using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison.DisplayDecorators
{
    /// <summary>
    /// Turns a display page into the key and value pairs two projects are compared on: the page's properties,
    /// then one list of pairs per element of the page.
    /// </summary>
    internal class DisplayPageDataDecoratorBase
    {
        /// <summary>
        /// Creates the decorator of <paramref name="pageData"/>.
        /// </summary>
        public DisplayPageDataDecoratorBase(ReportDisplayPageData pageData)
        {
            PageData = pageData;
        }

        /// <summary>
        /// Gets the page decorated.
        /// </summary>
        protected ReportDisplayPageData PageData { get; private set; }

        /// <summary>
        /// Returns the page's properties (name, help, protection, buttons) as key and value pairs.
        /// </summary>
        public virtual IEnumerable<KeyValueData> PreparePageInfoForProjectCompare()
        {
            return PageData.ToPageInfos();
        }

        /// <summary>
        /// Returns, for each element of the page in order, its key and value pairs.
        /// </summary>
        public virtual IEnumerable<IEnumerable<KeyValueData>> PreparePageItemsForProjectCompare()
        {
            return PageData.Elements.Select(element => CreateItemDecorator(element).ConvertToKeyValues()).ToList();
        }

        /// <summary>
        /// Gives the decorator of one element of the page.
        /// </summary>
        protected virtual IDisplayPageItemDataDecorator CreateItemDecorator(object element)
        {
            return element as IDisplayPageItemDataDecorator ?? new DisplayPageItemDataDecorator(element);
        }
    }
}

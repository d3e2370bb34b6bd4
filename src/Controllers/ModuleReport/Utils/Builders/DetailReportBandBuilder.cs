/*
 * Builds a DevExpress detail-report band tree from child builders collected through the
 * constructors or AddBandBuilder. CreateBand walks the children in insertion order. It turns
 * detail builders into detail bands and nested report builders into sub-report bands by recursion,
 * so the builder tree becomes a matching band tree.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal class DetailReportBandBuilder : AbstractBandBuilder
    {
        /// <summary>
        /// Level given to the created band; it stays 0 when the parameterless constructor is used.
        /// </summary>
        private readonly int _level;
        private readonly List<AbstractBandBuilder> _innerBuilders = new List<AbstractBandBuilder>();

        internal DetailReportBandBuilder()
        {
        }

        internal DetailReportBandBuilder(int level)
        {
            this._level = level;
        }

        internal DetailReportBandBuilder(int level, params AbstractBandBuilder[] builders)
            : this(level)
        {
            this._innerBuilders.AddRange(builders);
        }

        internal void AddBandBuilder(AbstractBandBuilder builder)
        {
            if (null == builder)
            {
                throw new ArgumentNullException("builder");
            }
            this._innerBuilders.Add(builder);
        }

        internal override Band CreateBand()
        {
            SombDetailReportBand detailReportBand = new SombDetailReportBand() { Level = this._level };

            if (null != this._innerBuilders && this._innerBuilders.Count > 0)
            {
                foreach (AbstractBandBuilder builder in this._innerBuilders)
                {
                    // Children of any other builder type are passed over and add no band.
                    if (builder is DetailBandBuilder)
                    {
                        var detailBand = (builder as DetailBandBuilder).CreateDetailBand();
                        detailReportBand.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] { detailBand });
                    }
                    else if (builder is DetailReportBandBuilder)
                    {
                        // Recursive call: the nested builder builds all of its own children before
                        // its band is added here.
                        var detailReportBand2 = (builder as DetailReportBandBuilder).CreateDetailReportBand();
                        detailReportBand.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] { detailReportBand2 });
                    }
                }
            }

            return detailReportBand;
        }

        internal SombDetailReportBand CreateDetailReportBand()
        {
            // The cast relies on CreateBand returning the SombDetailReportBand created above.
            return (SombDetailReportBand)this.CreateBand();
        }
    }
}

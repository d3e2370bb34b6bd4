/*
 * Builds the title band: a title control at the top and, optionally, a subtitle placed directly
 * below it. The band's height is the sum of the two control heights.
 */
using System;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal class TitleBandBuilder : DetailBandBuilder
    {
        private readonly TitleBuilder _titleBuilder;
        private readonly AbstractXrControlBuilder _subtitleControl;

        public TitleBandBuilder(TitleBuilder titleBuilder)
          : base()
        {
          if (titleBuilder == null)
          {
            throw new ArgumentNullException("titleBuilder");
          }

          _titleBuilder = titleBuilder;
        }

        public TitleBandBuilder(TitleBuilder titleBuilder, AbstractXrControlBuilder subtitleBuilder) : this(titleBuilder)
        {
          if (subtitleBuilder == null)
          {
            throw new ArgumentNullException("subtitleBuilder");
          }

          _subtitleControl = subtitleBuilder;
        }

        /// <summary>
        /// The sum of the builders' heights before any band is created. For example, a title of 25
        /// and a subtitle of 18 give 43.
        /// </summary>
        internal float Height
        {
          get
          {
            float height = _titleBuilder.Height;
            float subtitleHeight = _subtitleControl != null ? _subtitleControl.Height : 0; 
            return height + subtitleHeight;
          }
        }

        internal XRLabel TableOfContent
        {
          get
          {
            return _titleBuilder.GetTableOfContent();
          }
        }

        internal override Band CreateBand()
        {
            float height = 0;
            // The initial height of 31 is replaced once the controls are created.
            var detailBand = new SombDetailBand { Name = "TitleBand", HeightF = 31, Padding = new PaddingInfo(0, 0, 0, 0, 100), KeepTogetherWithDetailReports = true };
            if (_titleBuilder != null)
            {
                var titleControl = _titleBuilder.Create();
                height += titleControl.HeightF;

                detailBand.Controls.AddRange(new[] { titleControl });

                if (_subtitleControl != null)
                {
                    // Set before Create so the subtitle builder is placed below the title.
                    _subtitleControl.TopF = _titleBuilder.Height;
                    var subtitleControl = _subtitleControl.Create();
                    height += subtitleControl.HeightF;

                    detailBand.Controls.AddRange(new[] { subtitleControl });
                }
            }

            detailBand.HeightF = height;
            return detailBand;
        }
    }
}

/*
 * Builds one SombDetailBand either from a LayoutBuilder or from a list of control builders. When
 * both are present, the layout wins, and when neither is present no band is produced. Subclasses
 * and decorators use the protected constructor and supply their own CreateBand.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal class DetailBandBuilder : AbstractBandBuilder
    {
        private readonly LayoutBuilder _layout;
        private readonly List<AbstractXrControlBuilder> _innerControls = new List<AbstractXrControlBuilder>();


        /// <summary>
        /// Leaves both sources empty, so subclasses must override CreateBand to produce anything.
        /// </summary>
        protected DetailBandBuilder()
        {
        }


        internal DetailBandBuilder(IEnumerable<AbstractXrControlBuilder> builders)
        {
            _innerControls.AddRange(builders);
        }

        internal DetailBandBuilder(LayoutBuilder layoutBuilder)
        {
            _layout = layoutBuilder;
        }

        internal override Band CreateBand()
        {
            // With no layout and no builders, the result is null rather than an empty band.
            if(!HasAnyControlBuilder() && !HasLayout())
            {
                return null;
            }

            XRControl[] controls = null;
            // This stays the band height only when no control height replaces it.
            float height = 1;

            if(HasLayout())
            {
                // UpdateControlsLayout must run before TotalHeight, because the layouts compute
                // their height while creating controls.
                controls = _layout.UpdateControlsLayout().ToArray();
                height = _layout.TotalHeight();
            }
            else if(HasAnyControlBuilder())
            {
                // Builders are created in list order and keep their own positions. The band height
                // is the plain sum of their heights, as if they were stacked, so two controls of
                // height 20 give 40.
                controls = (from builder in _innerControls
                            select builder.Create()).ToArray();
                if (controls.Length > 0)
                {
                    height = controls.Sum(ctrl => ctrl.HeightF);
                }
            }

            var detailBand = new SombDetailBand { Name = "DetailBand", HeightF = height };
            detailBand.Controls.AddRange(controls);

            return detailBand;
        }

        private bool HasLayout()
        {
            return (_layout != null);
        }

        private bool HasAnyControlBuilder()
        {
            return (_innerControls != null && _innerControls.Count > 0);
        }

        internal SombDetailBand CreateDetailBand()
        {
            // The cast passes a null band through unchanged.
            return (SombDetailBand) CreateBand();
        }
    }
}

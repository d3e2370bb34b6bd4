/*
 * Lays control builders out left to right within a maximum width, then creates the controls and
 * reports the tallest as the total height. Positions are written to the builders before Create, so
 * only builders whose properties reach the control are moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.UI;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal class HorizontalFlowLayoutBuilder : FlowLayoutBuilder
    {
        private readonly float _widthMax;
        private float _totalHeight;

        public HorizontalFlowLayoutBuilder(IEnumerable<AbstractXrControlBuilder> builders, float widthMax) : base(builders)
        {
            _widthMax = widthMax;
        }

        internal override IEnumerable<XRControl> UpdateControlsLayout()
        {
            var controls = new HashSet<XRControl>();
            var left = 0f;

            // For example, with a maximum of 100 and widths 40, 40 and 40, the lefts are 0, 40 and
            // 80, and the third width is clipped to 20. Any later builder gets width 0.
            foreach (var builder in ControlBuilders)
            {
                builder.Left = left;
                if(left + builder.Width > _widthMax)
                {
                    // This permanently changes the builder's Width.
                    builder.Width = _widthMax - left;
                }
                left += builder.Width;
            }
            
            foreach(var builder in ControlBuilders)
            {
                // Null results are skipped, and the set keeps a repeated control instance only
                // once.
                var control = builder.Create();

                if(control != null)
                {
                    controls.Add(control);
                }
            }

            // _totalHeight is not reset, so it holds the largest height seen over every call.
            foreach(var control in controls)
            {
                _totalHeight = Math.Max(control.HeightF, _totalHeight);
            }

            return controls.ToArray();
        }

        internal override float TotalHeight()
        {
            return _totalHeight;
        }
    }
}

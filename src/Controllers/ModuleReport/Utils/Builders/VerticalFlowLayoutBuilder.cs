/*
 * Stacks control builders vertically, creating each control and placing it 1 unit below the
 * previous one. Nulls are skipped. It records the next free top, a height that uses line heights
 * for multiline labels, and a total height that is the plain sum of control heights.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.UI;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal class VerticalFlowLayoutBuilder : FlowLayoutBuilder
    {
        private float _top;
        private float _height;
        private float _totalHeight;

        public VerticalFlowLayoutBuilder(IEnumerable<AbstractXrControlBuilder> builders) : base(builders)
        {            
        }

        internal override IEnumerable<XRControl> UpdateControlsLayout()
        {
            var controls = new HashSet<XRControl>();            
            _top = 0;
            _height = 0;

            // For example, heights of 20 and 30 give tops of 0 and 21. The final _top is 52,
            // TotalHeight is 50 and HeightF is 51.
            foreach(var builder in ControlBuilders)
            {
                var control = builder.Create();
                if(control == null)
                {
                    continue;
                }
                control.TopF = _top;
                controls.Add(control);

                // For multiline label we need to explicitly manage the height.
                var xRLabel = (control as XRLabel);
                if(xRLabel != null && xRLabel.Multiline)
                {
                    // A multiline XRLabel must come from a LabelBuilder, otherwise this cast
                    // throws.
                    _height += ((LabelBuilder) builder).LinesHeight;
                }
                else
                {
                    _height += control.HeightF;
                }
                // The gap of 1 goes into _top but not into _height or the total height.
                _top += control.HeightF + 1;
            }

            _totalHeight = controls.Sum(ctrl => ctrl.HeightF);
            return controls.ToArray();
        }

        internal override float TotalHeight()
        {
            return _totalHeight;
        }

        /// <summary>
        /// The top just below the last control, including its gap.
        /// </summary>
        internal float TopF
        {
            get { return _top; }
        }

        internal float HeightF
        {
            get { return _height + 1; }
        }
    }
}

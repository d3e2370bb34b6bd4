using System;
using System.Windows.Controls;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonControls
{
    /// <summary>
    /// The block diagram of a PID as the report prints it, in its plainest form: one line per part
    /// of the block that its settings switch on.
    /// </summary>
    public class PidSummary : UserControl, IDisposable
    {
        public bool AlarmsAuthorized { get; set; }

        public bool AtModeAuthorized { get; set; }

        public bool ConversionAuthorized { get; set; }

        public bool FilterAuthorized { get; set; }

        public bool IsLimitEnabled { get; set; }

        public bool IsManualModeEnabled { get; set; }

        public bool PwmOutputEnabled { get; set; }

        /// <summary>
        /// Builds the diagram from the settings before the control is measured.
        /// </summary>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            var parts = new StackPanel();
            parts.Children.Add(new TextBlock { Text = "PID" });
            Add(parts, ConversionAuthorized, "Conversion");
            Add(parts, FilterAuthorized, "Filter");
            Add(parts, AlarmsAuthorized, "Alarms");
            Add(parts, IsLimitEnabled, "Limits");
            Add(parts, IsManualModeEnabled, "Manual");
            Add(parts, PwmOutputEnabled, "PWM");
            Add(parts, AtModeAuthorized, "Auto-tuning");
            Content = parts;
            return base.MeasureOverride(constraint);
        }

        public void Dispose()
        {
            Content = null;
        }

        private static void Add(Panel parts, bool shown, string text)
        {
            if (shown)
            {
                parts.Children.Add(new TextBlock { Text = text });
            }
        }
    }
}

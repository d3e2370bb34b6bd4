using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A row of a motion task table: one step, its kind, what follows it, and its motion values.
    /// </summary>
    public class ReportPtoMotionTaskStep : TableListData
    {
        private readonly MotionStep _step;

        /// <summary>
        /// Creates the row of <paramref name="step"/>.
        /// </summary>
        public ReportPtoMotionTaskStep(MotionStep step)
        {
            _step = step;
        }

        /// <summary>Gets the step's number.</summary>
        public string Step
        {
            get { return _step.Step.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>Gets the step's kind.</summary>
        public string Type
        {
            get { return _step.Type.ToString(); }
        }

        /// <summary>Gets the step's kind as shown.</summary>
        public string LocalizedType
        {
            get { return _step.Type.ToString(); }
        }

        /// <summary>Gets what ends the step.</summary>
        public string Next
        {
            get { return _step.Next.ToString(); }
        }

        /// <summary>Gets what ends the step as shown.</summary>
        public string LocalizedNext
        {
            get { return _step.Next.ToString(); }
        }

        /// <summary>Gets the event ending the step.</summary>
        public string Event
        {
            get { return _step.Event; }
        }

        /// <summary>Gets the delay ending the step.</summary>
        public string Delay
        {
            get { return _step.Delay; }
        }

        /// <summary>Gets the pulse train output moved.</summary>
        public string Pto
        {
            get { return _step.Pto; }
        }

        /// <summary>Gets the target position.</summary>
        public string Pos
        {
            get { return _step.Pos; }
        }

        /// <summary>Gets the distance moved.</summary>
        public string Distance
        {
            get { return _step.Distance; }
        }

        /// <summary>Gets the velocity.</summary>
        public string Vel
        {
            get { return _step.Vel; }
        }

        /// <summary>Gets the acceleration.</summary>
        public string Acc
        {
            get { return _step.Acc; }
        }

        /// <summary>Gets the deceleration.</summary>
        public string Dec
        {
            get { return _step.Dec; }
        }

        /// <summary>Gets the jerk ratio.</summary>
        public string JerkRatio
        {
            get { return _step.JerkRatio; }
        }
    }
}

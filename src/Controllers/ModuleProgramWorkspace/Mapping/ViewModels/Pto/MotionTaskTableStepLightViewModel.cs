namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    using System;
    using System.Globalization;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;

    /// <summary>
    /// A view model to map the MotionTaskTableStep entity.
    /// </summary>
    [Serializable]
    public class MotionTaskTableStepLightViewModel
    {
        #region " Properties "

        /// <summary>
        /// Gets or sets the number.
        /// </summary>
        public int Step { get; set; }

        /// <summary>
        /// Gets or sets the instruction.
        /// </summary>
        public MotionStepTypeEnum PtoType { get; set; }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        public string Pos { get; set; }

        /// <summary>
        /// Gets or sets the distance consigned value.
        /// </summary>
        public string Distance { get; set; }

        /// <summary>
        /// Gets or sets the speed value.
        /// </summary>
        public string Vel { get; set; }

        /// <summary>
        /// Gets or sets the acceleration value.
        /// </summary>
        public string Acc { get; set; }

        /// <summary>
        /// Gets or sets the deceleration value.
        /// </summary>
        public string Dec { get; set; }

        /// <summary>
        /// Gets or sets the jerk percent value.
        /// </summary>
        public string JerkRatio { get; set; }

        /// <summary>
        /// Gets or sets the next step.
        /// </summary>
        public MotionStepNextEnum NextStep { get; set; }

        /// <summary>
        /// Gets or sets the next event.
        /// </summary>
        public string Event { get; set; }

        /// <summary>
        /// Gets or sets the delay.
        /// </summary>
        public string Delay { get; set; }

        /// <summary>
        /// Gets or sets the symbol value.
        /// </summary>
        public string Symbol { get; set; }

        #endregion " Properties "

        /// <summary>
        /// Initializes a new instance of the MotionTaskTableStepLightViewModel class.
        /// </summary>
        public MotionTaskTableStepLightViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MotionTaskTableStepLightViewModel class.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <param name="ptoType">The Step instruction.</param>
        /// <param name="pos">Position value.</param>
        /// <param name="distance">The distance.</param>
        /// <param name="vel">Velocity value.</param>
        /// <param name="acc">Acceleration value.</param>
        /// <param name="dec">Deceleration value.</param>
        /// <param name="jerkRatio">The jerk ratio.</param>
        /// <param name="nextStep">the Type of the next Step.</param>
        /// <param name="nextEvent">The next event.</param>
        /// <param name="delay">The delay if an event is waiting to run next step or an event is waiting to stop the last motion.</param>
        /// <param name="symbol">The symbol of the step.</param>
        public MotionTaskTableStepLightViewModel(
             int step,
             MotionStepTypeEnum ptoType,
             string pos,
             string distance,
             string vel,
             string acc,
             string dec,
             string jerkRatio,
             MotionStepNextEnum nextStep,
             string nextEvent,
             string delay,
             string symbol)
        {
            this.Step = step;
            this.PtoType = ptoType;
            this.Pos = pos;
            this.Distance = distance;
            this.Vel = vel;
            this.Acc = acc;
            this.Dec = dec;
            this.JerkRatio = jerkRatio;
            this.NextStep = nextStep;
            this.Event = nextEvent;
            this.Delay = delay;
            this.Symbol = symbol;
        }


        /// <summary>
        /// Get integer type Position property.
        /// </summary>
        public int GetPos()
        {
            int numericValue;

            // An unparsable position reads as 0.
            if (!int.TryParse(Pos, out numericValue))
            {
                return Convert.ToInt32("0", CultureInfo.InvariantCulture);
            }

            return numericValue;
        }

        /// <summary>
        /// Get integer type Distance property.
        /// </summary>
        public int GetDistance()
        {
            int numericValue;

            // An unparsable distance reads as 0, so the move covers no distance.
            if (!int.TryParse(Distance, out numericValue))
            {
                return Convert.ToInt32("0", CultureInfo.InvariantCulture);
            }

            return numericValue;
        }

        /// <summary>
        /// Get integer type Velocity property.
        /// </summary>
        public int GetVel()
        {
            int numericValue;

            // An unparsable velocity reads as 0. SimulateStep treats 0 as a stop, and a velocity
            // of 0 is never a direction change from a positive value.
            if (!int.TryParse(Vel, out numericValue))
            {
                return Convert.ToInt32("0", CultureInfo.InvariantCulture);
            }

            return numericValue;
        }

        /// <summary>
        /// Get integer type Acceleration property.
        /// </summary>
        public int GetAcc()
        {
            int numericValue;

            // An unparsable acceleration reads as 1 rather than 0, because GetJerk divides by it
            // and the trapezoid formulas divide by twice it. A parsed 0 is still passed through
            // unchanged.
            if (!int.TryParse(Acc, out numericValue))
            {
                return Convert.ToInt32("1", CultureInfo.InvariantCulture);
            }

            return numericValue;
        }

        /// <summary>
        /// Get integer type Deceleration property.
        /// </summary>
        public int GetDec()
        {
            int numericValue;

            // An unparsable deceleration reads as 1 rather than 0, for the same division reason as
            // acceleration; a parsed 0 is passed through unchanged.
            if (!int.TryParse(Dec, out numericValue))
            {
                return Convert.ToInt32("1", CultureInfo.InvariantCulture);
            }

            return numericValue;
        }

        /// <summary>
        /// Get integer type JerkRatio property.
        /// </summary>
        public int GetJerkRatio()
        {
            int numericValue;

            // An unparsable ratio reads as 0, which turns jerk off and gives straight-line ramps.
            if (!int.TryParse(JerkRatio, out numericValue))
            {
                return Convert.ToInt32("0", CultureInfo.InvariantCulture);
            }

            return numericValue;
        }
    }
}

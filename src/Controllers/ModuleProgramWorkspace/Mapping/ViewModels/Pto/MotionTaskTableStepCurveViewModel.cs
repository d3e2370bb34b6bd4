namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using Abt.Controls.SciChart;
    using Abt.Controls.SciChart.Model.DataSeries;
    using Abt.Controls.SciChart.Visuals.RenderableSeries;

    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
    
    using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

    /// <summary>
    /// View model needed for curve controle.
    /// </summary>
    public class MotionTaskTableStepCurveViewModel : ViewModelBase, IChartSeriesViewModel
    {
        private const double ZeroVelocity = 0;
        private const int DefaultDelay = 100;
        private const int FastStop = 5000;

        private XyDataSeries<long, double> _dataSeries;
        private IRenderableSeries _renderableSeries;
        private readonly MotionTaskTableStepLightViewModel _step;
        private readonly LastStep _lastStep;
        private readonly bool _isFinalStep;

        /// <summary>
        /// Represents the position in user unit where the curve currently finishes.
        /// </summary>
        private double _currentPosition;

        /// <summary>
        /// Save the time of a wheelstop if one.
        /// </summary>
        private long _timeOut;
        
        /// <summary>
        /// Gets the position in user unit where the curve currently finishes.
        /// </summary>
        public double CurrentPosition
        {
            get
            {
                return _currentPosition;
            }
        }
        
        /// <summary>
        /// Gets or sets the maximum abscissa where to display an arrow for a wheelstop. In ms.
        /// </summary>
        public double MaxAbscissa { get; set; }

        /// <summary>
        /// Gets the step number.
        /// </summary>
        public int StepNumber
        {
            get
            {
                return _step.Step;
            }
        }

        #region IChartSeriesViewModel
        /// <summary>
        /// Gets or sets the data series being drawn.
        /// </summary>
        public IDataSeries DataSeries
        {
            get
            {
                return _dataSeries;
            }

            set
            {
                _dataSeries = (XyDataSeries<long, double>)value;

                OnPropertyChanged("DataSeries");
            }
        }

        /// <summary>
        /// Gets or sets the render series for the chart.
        /// </summary>
        public IRenderableSeries RenderSeries
        {
            get
            {
                return _renderableSeries;
            }

            set
            {
                _renderableSeries = value;

                OnPropertyChanged("RenderSeries");
            }
        }
        #endregion IChartSeriesViewModel

        /// <summary>
        /// Builds the whole curve for one step at construction, so the series is complete once the
        /// constructor returns; lastStep supplies the time, velocity and position where the
        /// previous step's curve ended.
        /// </summary>
        public MotionTaskTableStepCurveViewModel(MotionTaskTableStepLightViewModel step, 
                                                 System.Windows.Media.Color lineColor, 
                                                 LastStep lastStep, 
                                                 bool isFinalStep)
        {
            if (step == null)
            {
                throw new ArgumentNullException("step");
            }

            _step = step;
            _lastStep = lastStep;
            _dataSeries = new XyDataSeries<long, double>();
            _currentPosition = 0;
            // -1 means no timeout applies; SimulateStep may set a parsed value and ComputeTimeOut
            // counts it down to -2 once a move outlasts it.
            _timeOut = -1;
            _isFinalStep = isFinalStep;

            _renderableSeries = new FastLineRenderableSeries()
            {
                SeriesColor = lineColor
            };

            SimulateStep();
        }

        /// <summary>
        /// Display line and calculate empty fields and timeout properties of the step.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed")]
        private void SimulateStep()
        {
            // The step starts from the previous step's velocity and position, so consecutive steps
            // join without a jump on the chart.
            double velocityStart = _lastStep.Velocity;
            _currentPosition = _lastStep.Position;

            int delay = 0;
            if (_step.NextStep == MotionStepNextEnum.Delay)
            {
                if (!int.TryParse(_step.Delay, out delay))
                {
                   delay = DefaultDelay;
                }
            }
            else if (_step.NextStep == MotionStepNextEnum.EvtTimeOut || _step.NextStep == MotionStepNextEnum.EvtTimeOutInside)
            {
                // A parsed timeout is kept in _timeOut, and delay stays 0 unless Delay fails to
                // parse; the branch below then always leaves delay at DefaultDelay.
                if (!long.TryParse(_step.Delay, out _timeOut))
                {
                    delay = DefaultDelay; 
                }

                // A timeout of 0 is treated as no timeout, because the check below skips drawing
                // only when _timeOut is less than -1 or exactly 0 after parsing.
                if (_timeOut == 0)
                {
                    _timeOut = -1;
                }

                if (delay != 0)
                {
                    delay = Math.Min(delay, DefaultDelay);
                }
                else
                {
                    delay = DefaultDelay;
                }
            }
            else if (_step.NextStep == MotionStepNextEnum.WheelStop)
            {
                // An unparsable wheel-stop delay falls back to a 100 ms timeout.
                if (!long.TryParse(_step.Delay, out _timeOut))
                {
                    _timeOut = 100;   
                }
            }

            // Negative parsed timeouts other than -1 skip the simulation, leaving the curve empty
            // and the position at the previous step's value.
            if (_timeOut == -1 || _timeOut > 0)
            {
                // For each moving moves, process step type.
                switch (_step.PtoType)
                {
                    // GoToZero
                    case MotionStepTypeEnum.GoToZero:
                        // GoToZero uses FastStop as its deceleration rather than the step's own
                        // Dec value.
                        _currentPosition = _currentPosition + SimulateGoToZero(velocityStart, DefaultDelay, FastStop);
                        break;

                    // MoveVelocity
                    case MotionStepTypeEnum.MoveVelocity :
                        if (delay > 0)
                        {
                            // The start and target velocity are the same, so this draws only a
                            // flat segment of length delay with no acceleration phase.
                            DrawAccelerationDecelerationCurve(velocityStart, velocityStart, delay, _step.GetAcc(), new JerkParameter(), 0, true);
                        }

                        // position = current position
                        _currentPosition = _step.GetPos();
                        break;

                    // Velocity change or GoToZero
                    case MotionStepTypeEnum.MoveVelocityToZero :
                        // A reverse is detected by sign only, so 0 counts as positive: going from
                        // 0 to a negative velocity is a reverse, while going from a negative
                        // velocity to 0 is also a reverse.
                        bool isReverseDirection = IsReverseDirection(_lastStep.Velocity, _step.GetVel());

                        if (_step.GetVel() == 0 || isReverseDirection)
                        {
                            // Current position decreases until zero speed
                            _currentPosition = _currentPosition + SimulateGoToZero(velocityStart, 0, _step.GetDec(), false);

                            if (isReverseDirection)
                            {
                                // Current position moves to destination position
                                int nbMs;

                                // The reverse is drawn in two phases: a stop to zero without its
                                // trailing delay, then an acceleration from 0 that carries the
                                // step's delay.
                                JerkParameter jerkParameter = GetJerk(0, _step.GetVel(), true, out nbMs);

                                _currentPosition = _currentPosition + DrawAccelerationDecelerationCurve(0, _step.GetVel(), nbMs, _step.GetAcc(), jerkParameter, delay, 0 <= _step.GetVel());
                            }
                        }
                        else
                        {
                            // If target velocity >= actual speed then accDecTime = acc else if dec
                            int nbMs;

                            // Growing absolute speed uses Acc, shrinking uses Dec; both the
                            // duration and the drawn slope must use the same choice.
                            JerkParameter jerkParameter = GetJerk(velocityStart, _step.GetVel(), Math.Abs(velocityStart) <= Math.Abs(_step.GetVel()), out nbMs);
                            _currentPosition = _currentPosition + DrawAccelerationDecelerationCurve(
                                velocityStart,
                                _step.GetVel(),
                                nbMs,
                                Math.Abs(_step.GetVel()) >= Math.Abs(_lastStep.Velocity) ?
                                    _step.GetAcc() : _step.GetDec(),
                                jerkParameter,
                                delay,
                                _step.GetVel() >= velocityStart);
                        }

                        break;

                    // GoToVelocity
                    case MotionStepTypeEnum.GoToVelocity:
                        // Current position decreases until zero speed
                        int nbMsDec;

                        JerkParameter jerkParameterDec = GetJerk(velocityStart, 0, false, out nbMsDec);
                        // GoToVelocity only brakes from the previous velocity to zero using Dec;
                        // the step's own Vel is not used here.
                        _currentPosition = _currentPosition + DrawAccelerationDecelerationCurve(velocityStart, 0, nbMsDec, _step.GetDec(), jerkParameterDec, delay, velocityStart <= 0);

                        break;
                    // MoveAbsolute
                    case MotionStepTypeEnum.MoveAbsolute :
                        // For MoveAbsolute the distance is the target position minus the previous
                        // position, e.g. Pos 500 from position 200 gives 300.
                        _currentPosition = _currentPosition + SimulateMoveRelativeOrAbsolute(
                            _step.GetPos() - _lastStep.Position,
                            velocityStart,
                            delay,
                            IsReverseDirection(_lastStep.Velocity, _step.GetPos() - _lastStep.Position));

                        break;
                    // MoveRelative
                    case MotionStepTypeEnum.MoveRelative :
                        _currentPosition = _currentPosition + SimulateMoveRelativeOrAbsolute(
                            _step.GetDistance(),
                            velocityStart,
                            delay,
                            IsReverseDirection(_lastStep.Velocity, _step.GetDistance()));

                        break;
                }
            }
        }

        /// <summary>
        /// Compute generic deceleration.
        /// </summary>
        /// <param name="velocityStart">The velocity when the deceleration starts.</param>
        /// <param name="delay">The time desired for which the speed remains constant.</param>
        /// <param name="dec">Deceleration in unit by seconds.</param>
        /// <param name="isLastMove">Is deceleration the last move of the step.</param>
        private double SimulateGoToZero(double velocityStart, int delay, int dec, bool isLastMove = true)
        {
            int nbMs;
            JerkParameter jerkParameter = GetJerk(velocityStart, 0, false, out nbMs, dec);
            // The last argument decides whether ComputeTimeOut may stretch this braking move to
            // fill the remaining timeout.
            return DrawAccelerationDecelerationCurve(velocityStart, 0, nbMs, dec, jerkParameter, delay, velocityStart <= 0, -1, isLastMove);
        }

        /// <summary>
        /// Simulate like if PTO was executing moveRelative or moveAbsolute so that there is a line to display and draw last position.
        /// </summary>
        /// <param name="distance">Instruction consigned distance value.</param>
        /// <param name="vstart">Value of the speed of the previous step.</param>
        /// <param name="delay">Time between Movement Stop and Next Command or Event.</param>
        /// <param name="reverseDir">Is movement in the opposite direction of the preceding movement.</param>
        private double SimulateMoveRelativeOrAbsolute(double distance, double vstart, int delay, bool reverseDir)
        {
            long timeBeforeCurve = 0;
            double decDistance;
            double stepTargetVelocity;
            double accDistance;
            double currentPosition = 0;
            double startVelocity = vstart;
            double distanceToMake = distance;

            // Plans a trapezoid with the step's Vel as cruise speed and a full stop at the end; it
            // returns false when the profile cannot fit in the distance.
            bool distanceIsPossibleToReach = GetMoveAbsoluteOrRelativeParameters(
                                                    distanceToMake,
                                                    vstart,
                                                    0,
                                                    out accDistance,
                                                    out decDistance,
                                                    out stepTargetVelocity);

            // When the distance cannot be reached or the direction flips, the axis first stops,
            // then the plan is redone from rest over the distance that remains.
            if (!distanceIsPossibleToReach || reverseDir)
            {
                // Reverse direction, go to zero in one step
                currentPosition += SimulateGoToZero(vstart, 0, _step.GetDec(), false);
                startVelocity = 0;
                distanceToMake = distanceToMake - currentPosition;

                GetMoveAbsoluteOrRelativeParameters(distanceToMake, 0, 0, out accDistance, out decDistance, out stepTargetVelocity);
            }
            
            // The planner works on magnitudes, so a negative distance flips the sign of the cruise
            // velocity.
            if (distanceToMake < 0)
            {
                stepTargetVelocity *= -1;
            }

            // Calculate time for moveAtVel at target velocity
            if (Math.Abs(stepTargetVelocity) == Math.Abs(_step.GetVel()))
            {
                // The cruise time is the distance left after acceleration and deceleration,
                // divided by the speed, in ms; e.g. (1000 - 200 - 300) / 100 * 1000 = 5000 ms. It
                // is only computed when the full Vel is reached, and it is clamped at 0.
                timeBeforeCurve = (long)Math.Round((Math.Abs(distanceToMake) - Math.Abs(accDistance) - Math.Abs(decDistance)) / Math.Abs(stepTargetVelocity) * 1000);
                
                if (timeBeforeCurve < 0)
                {
                    timeBeforeCurve = 0;
                }
            }

            if (reverseDir && distanceIsPossibleToReach != false)
            {
                int nbMs;
                JerkParameter jerkParameter = GetJerk(startVelocity, stepTargetVelocity, true, out nbMs);
                // The cruise time is passed as the delay, so it becomes a constant-speed stretch
                // appended after the acceleration.
                currentPosition += DrawAccelerationDecelerationCurve(startVelocity, stepTargetVelocity, nbMs, _step.GetAcc(), jerkParameter, timeBeforeCurve, distanceToMake >= 0, accDistance, false);
            }
            else
            {
                int nbMs;
                JerkParameter jerkParameter = GetJerk(startVelocity, stepTargetVelocity, distanceToMake >= 0 && startVelocity <= stepTargetVelocity, out nbMs);
                currentPosition += DrawAccelerationDecelerationCurve(
                    startVelocity, 
                    stepTargetVelocity, 
                    nbMs, 
                    startVelocity <= stepTargetVelocity ? _step.GetAcc() : _step.GetDec(), 
                    jerkParameter, 
                    timeBeforeCurve, 
                    distanceToMake >= 0 && startVelocity <= stepTargetVelocity,
                    accDistance,
                    false);
            }

            // If the phase of acceleration or deceleration is missing there is no movement and the position is always the previous position.
            if (currentPosition == 0)
            {
                stepTargetVelocity = startVelocity;
            }

            // Otherwise add one move at constant velocity over the deceleration distance, with a fixed Nb ms.
            if (_step.NextStep != MotionStepNextEnum.Blending || _isFinalStep)
            {
                // Calculate and display the deceleration.
                if ((_timeOut > 0 || _timeOut == -1) &&
                    (_step.NextStep == MotionStepNextEnum.EvtTimeOut || 
                     _step.NextStep == MotionStepNextEnum.EvtTimeOutInside || 
                     _step.NextStep == MotionStepNextEnum.WheelStop) || 
                    (_step.NextStep == MotionStepNextEnum.Delay || _isFinalStep))
                {
                    int nbMs;
                    JerkParameter jerkParameter = GetJerk(stepTargetVelocity, 0, Math.Abs(stepTargetVelocity) <= 0, out nbMs);
                    currentPosition += DrawAccelerationDecelerationCurve(stepTargetVelocity, 0,nbMs , Math.Abs(stepTargetVelocity) < 0 ? _step.GetAcc() : _step.GetDec(), jerkParameter, delay, stepTargetVelocity < 0, decDistance);
                }
            }
            else
            {
                // Create a constant velocity line over the deceleration distance.
                int fixedMs = (int)Math.Round(decDistance / stepTargetVelocity * 1000);
                currentPosition += DrawAccelerationDecelerationCurve(stepTargetVelocity, stepTargetVelocity, fixedMs, _step.GetAcc(), new JerkParameter(), 0, true, decDistance);
            }
            
            // Unless a timeout cut the move short, the final position is forced to the commanded
            // distance, which discards any integration error.
            if (_timeOut == -1 || _timeOut >= 0)
            {
                currentPosition = distance;
            }

            return currentPosition;
        }

        /// <summary>
        /// Add points to the drawing area to display acceleration or deceleration line.
        /// </summary>
        /// <param name="startVelocity">Velocity when deceleration started or velocity of the previous move step.</param>
        /// <param name="targetVelocity">Value of the final speed of the step.</param>
        /// <param name="accDecTime">Value in ms of the time for accelerate or brake.</param>
        /// <param name="acceleration">Value in unit by second of the acceleration.</param>
        /// <param name="jerkParameter">Jerk parameters representing how to calculate jerk.</param>
        /// <param name="delay">Time between Movement Stop and Next Command or Event.</param>
        /// <param name="isAcceleration">True if the arguments are for an acceleration.</param>
        /// <param name="accOrDecDistance">Acceleration or deceleration distance.</param>
        /// <param name="isLastMove">Is it the last movement of the step.</param>
        /// <returns>Current position at the end of this acceleration.</returns>
        private double DrawAccelerationDecelerationCurve(
                            double startVelocity, 
                            double targetVelocity, 
                            int accDecTime, 
                            double acceleration, 
                            JerkParameter jerkParameter, 
                            long delay, 
                            bool isAcceleration, 
                            double accOrDecDistance = -1,
                            bool isLastMove = true)
        {
            // New points continue from the current end of the series, or from the previous step's
            // end time when the series is still empty.
            long abscissa = GetXMax();
            
            double tMs = 0;

            // effective jerk
            double jerkHz = 0;
            
            // Effective acceleration.
            double robustAcceleration = startVelocity != targetVelocity ? acceleration : 0;

            // Deceleration must be negative
            if (!isAcceleration)
            {
                robustAcceleration *= -1;
            }

            // Speed at a time (t) called V(t) = v0 + at + ct2 / 2 with v0 the current velocity.
            double velocity = startVelocity;

            // Distance at time t.
            double distance = 0;

            // Position during step.
            double currentPosition = 0;
            
            // The total drawn time is the ramp plus the trailing constant-speed delay;
            // ComputeTimeOut may shorten it, and may also use up the step's remaining timeout.
            long timeOut = accDecTime + delay;

            // delay can become negative to adapt total time of move if timeout exist. 
            timeOut = ComputeTimeOut(timeOut, isLastMove);
            
            // A zero-length move adds no points and moves the position by nothing.
            if (timeOut == 0)
            {
                return 0;
            }

            // The maximum duration of the jerk period.
            long maxStartJerkTime = jerkParameter.JerkTimeMs;
            // The S-curve has three phases: a jerk ramp over [0, JerkTimeMs], constant
            // acceleration, then a jerk ramp-down over [accDecTime - JerkTimeMs, accDecTime].
            long maxEndJerkTime = accDecTime - jerkParameter.JerkTimeMs;
            
            // Check for jerk collision. if accDecTime < MaxJerkTimeSeconds * 2 max acceleration time will be reduced to MaxJerkTimeSeconds.
            // Min accDecTime is 12 acceptable for a speed = 100 and an acceleration = 1 and a ratio = 100 but not accurate.
            if (maxEndJerkTime < maxStartJerkTime)
            {
                maxEndJerkTime = jerkParameter.JerkTimeMs;
                maxStartJerkTime = accDecTime - jerkParameter.JerkTimeMs;
            }

            List<long> abscissaList = new List<long>();
            List<double> ordinateList = new List<double>();
            
            // A loop integrative equation.
            long nbMs = 0;
            // The sampling step grows with the duration to bound how many loop iterations run,
            // e.g. a duration above 10^10 ms samples every 1000 ms.
            int deltaTps = ComputeLoopStep(timeOut);

            // Each phase boundary is a new origin: tMs resets, and velocity and distance take the
            // values at the boundary, so the polynomial below restarts from that point.
            while (nbMs <= timeOut)
            {
                if (isAcceleration)
                {
                    if (nbMs == 0 && jerkParameter.JerkRatio > 0)
                    {
                        robustAcceleration = 0;
                        jerkHz = jerkParameter.JerkHzMs;
                        velocity = startVelocity;
                        distance = currentPosition;
                    }

                    if (nbMs == maxStartJerkTime && jerkParameter.JerkRatio > 0)
                    {
                        tMs = 0;

                        // Velocity at time jerk's end + onlyAcceleration part.
                        robustAcceleration = jerkHz * jerkParameter.JerkTimeMs;
                        velocity += robustAcceleration * jerkParameter.JerkTimeMs / 2;

                        // Velocity during the acceleration phase.
                        jerkHz = 0;

                        // Memorized position.
                        distance = currentPosition;
                    }

                    if (nbMs == maxEndJerkTime && jerkParameter.JerkRatio > 0)
                    {
                        // Initialize the phase jerk.
                        tMs = 0;

                        // Orient the deceleration.
                        jerkHz = jerkParameter.JerkHzMs * -1;

                        // Calculate the deceleration.
                        robustAcceleration = jerkParameter.JerkTimeMs * jerkParameter.JerkHzMs;
                        
                        // This adds the velocity gained during the constant-acceleration middle
                        // phase before the closing jerk ramp starts.
                        velocity += robustAcceleration * (accDecTime - 2 * jerkParameter.JerkTimeMs);

                        // Memorize the position.
                        distance = currentPosition;
                    }

                    if (nbMs == accDecTime)
                    {
                        tMs = 0;
                        jerkHz = 0;
                        robustAcceleration = 0;
                        velocity = targetVelocity;
                        // At the ramp's end the velocity snaps to the target, and the distance
                        // snaps to the planned acc/dec distance when one is given (-1 means none).
                        distance = accOrDecDistance == -1 ? currentPosition : accOrDecDistance;
                    }
                }
                else
                {
                    if (nbMs == 0 && jerkParameter.JerkRatio > 0)
                    {
                        jerkHz = -jerkParameter.JerkHzMs;
                        robustAcceleration = 0;
                        velocity = startVelocity;
                        distance = currentPosition;
                    }

                    if (nbMs == maxStartJerkTime && jerkParameter.JerkRatio > 0)
                    {
                        // Init the phase jerk.
                        tMs = 0;

                        // Velocity at time (middle of the triangle for jerk).
                        robustAcceleration = jerkHz * jerkParameter.JerkTimeMs;
                        velocity += robustAcceleration * jerkParameter.JerkTimeMs / 2;

                        // Position during the acceleration phase.
                        jerkHz = 0;

                        // Memorized position.
                        distance = currentPosition;
                    }

                    if (nbMs == maxEndJerkTime && jerkParameter.JerkRatio > 0)
                    {
                        // Init the phase jerk.
                        tMs = 0;

                        // orient the deceleration.
                        jerkHz = jerkParameter.JerkHzMs;

                        // calculate the deceleration.
                        robustAcceleration = jerkParameter.JerkTimeMs * jerkParameter.JerkHzMs * -1;
                        velocity += robustAcceleration * (accDecTime - 2 * jerkParameter.JerkTimeMs);

                        // Memorize the position.
                        distance = currentPosition;
                    }

                    if (nbMs == accDecTime)
                    {
                        tMs = 0;
                        jerkHz = 0;
                        robustAcceleration = 0;
                        velocity = targetVelocity;
                        distance = accOrDecDistance == -1 ? currentPosition : accOrDecDistance;
                    }
                }

                // The position is integrated as a cubic in tMs: s0 + v*t + a*t^2/2 + j*t^3/6.
                // Velocity is per second and t is in ms, hence the /1000.
                currentPosition = distance + ((velocity / 1000) * tMs) + ((robustAcceleration / 1000) * (Math.Pow(tMs, 2) / 2)) + ((jerkHz / 1000) * (Math.Pow(tMs, 3) / 6));

                // Without jerk the line is straight, so only the endpoints are emitted: the start,
                // the end of the ramp, and the end of the delay.
                if (jerkParameter.JerkRatio == 0)
                {
                    if (nbMs == 0 || nbMs == accDecTime || nbMs == timeOut)
                    {
                        // A zero-length ramp adds two points at the same abscissa, giving a
                        // vertical step between the start and the target velocity.
                        if (nbMs == 0 && accDecTime == 0)
                        {
                            if (isAcceleration)
                            {
                                abscissaList.Add(abscissa + nbMs);
                                ordinateList.Add(startVelocity);
                            }
                        }

                        // Y value.
                        double velo = (float)(velocity + (robustAcceleration * tMs) + (jerkHz * Math.Pow(tMs, 2) / 2));

                        abscissaList.Add(abscissa + nbMs);
                        ordinateList.Add(velo);

                        if (nbMs == 0 && accDecTime == 0 && !isAcceleration)
                        {
                            abscissaList.Add(abscissa + nbMs);
                            ordinateList.Add(targetVelocity);
                        }
                    }
                }
                else if (nbMs <= accDecTime ||
                    nbMs == timeOut)
                {
                    // Y value.
                    double velo = (float)(velocity + (robustAcceleration * tMs) + (jerkHz * Math.Pow(tMs, 2) / 2));
                    abscissaList.Add(abscissa + nbMs);
                    ordinateList.Add(velo);
                }

                // "Run" the integral.
                tMs = tMs + deltaTps;
                nbMs = nbMs + deltaTps;

                // The loop index is clamped onto each phase boundary it would skip over, so that
                // the boundary tests above, which use ==, still fire when deltaTps > 1.
                if (nbMs - deltaTps < maxStartJerkTime && maxStartJerkTime < nbMs)
                {
                    nbMs = maxStartJerkTime;
                }
                else if (nbMs - deltaTps < maxEndJerkTime && maxEndJerkTime < nbMs)
                {
                    nbMs = maxEndJerkTime;
                }
                else if (nbMs - deltaTps < accDecTime && accDecTime < nbMs)
                {
                    nbMs = accDecTime;
                }
                else if (nbMs - deltaTps < timeOut && timeOut < nbMs)
                {
                    nbMs = timeOut;
                }
            }

            // For "bug" display.
            _dataSeries.Append(abscissaList, ordinateList);

            if (abscissaList.Any())
            {
                // The last x value drawn is kept as the right limit for a wheel-stop arrow.
                MaxAbscissa = abscissaList.Last();
            }

            return currentPosition;
        }

        /// <summary>
        /// The computed loop step.
        /// </summary>
        /// <param name="timeTotal">The time total.</param>
        /// <returns>Return an integer value.</returns>
        private int ComputeLoopStep(long timeTotal)
        {
            int deltaTps;
            if (timeTotal > 100000000000)
            {
                deltaTps = 10000;
            }
            else if (timeTotal > 10000000000)
            {
                deltaTps = 1000;
            }
            else if (timeTotal > 1000000000)
            {
                deltaTps = 100;
            }
            else if (timeTotal > 10000000)
            {
                deltaTps = 10;
            }
            else
            {
                deltaTps = 1;
            }

            return deltaTps;
        }

        /// <summary>
        /// Change time according to next step and time out, also set timeout to -2 if less than 1.
        /// </summary>
        /// <param name="time">Time of move, can be negative.</param>
        /// <param name="isLastMove">Is the move the last of the step.</param>
        /// <returns>Return the adjusted time.</returns>
        private long ComputeTimeOut(long time, bool isLastMove)
        {
            // Only active while a timeout is set: it clips the move to the time left, or extends
            // the last move of the step to fill it.
            long newTime = time;

            if (_timeOut != -1)
            {
                if (_step.NextStep == MotionStepNextEnum.EvtTimeOut || _step.NextStep == MotionStepNextEnum.EvtTimeOutInside)
                {
                    if (isLastMove && _timeOut > time)
                    {
                        // When the event's timeout is longer than the move, only DefaultDelay is
                        // added after the move, not the full timeout.
                        newTime += DefaultDelay;
                    }
                    else
                    {
                        newTime = Math.Min(_timeOut, time);
                    }
                }
                else if(_step.NextStep == MotionStepNextEnum.WheelStop)
                {
                    if (isLastMove && _timeOut > time)
                    {
                        // A wheel stop on the last move holds the curve until the full remaining
                        // timeout has elapsed.
                        newTime = _timeOut;
                    }
                    else
                    {
                        newTime = Math.Min(_timeOut, time);
                    }
                }

                // When the move is longer than the remaining timeout, -2 marks the timeout as
                // expired; otherwise the time used is subtracted.
                if (time > _timeOut)
                {
                    _timeOut = -2;
                }
                else
                {
                    _timeOut -= newTime;
                }
            }

            return newTime;
        }

        /// <summary>
        /// Get the parameters to calculate the integrating equation of the jerk.
        /// If startVelocity = stop velocity accDecTime will be 0,
        /// If we accelerate with accOrDec = -1 accOrDec become the model acceleration,
        /// or if we decelerate with accOrDec = -1 accOrDec become the model deceleration.
        /// </summary>
        /// <param name="startVelocity">Start velocity of the deceleration.</param>
        /// <param name="stopVelocity">Velocity at the end of deceleration.</param>
        /// <param name="isAcceleration">Indicate if we accelerate or decelerate.</param>
        /// <param name="accDecTime">Duration of the acceleration or deceleration in ms.</param>
        /// <param name="accOrDec">Value of the acceleration or deceleration in unit per second.</param>
        /// <returns>Instance of jerk parameter.</returns>
        private JerkParameter GetJerk(double startVelocity, double stopVelocity, bool isAcceleration, out int accDecTime, int accOrDec = -1)
        {
            // Jerk struct to return.
            JerkParameter jerkParameter = new JerkParameter();
            // This is the absolute velocity change, e.g. 100 to -50 gives 150.
            double velocityDifference = Math.Max(startVelocity, stopVelocity) - Math.Min(startVelocity, stopVelocity);

            int step;
            int acc;

            if (startVelocity == stopVelocity)
            {
                accDecTime = 0;
            }
            else if (isAcceleration)
            {
                acc = accOrDec != -1 ? accOrDec : _step.GetAcc();
                // Velocity per second divided by acceleration per second squared gives seconds,
                // but the result is used as ms: velocity 1000 with Acc 10 gives 100 ms.
                accDecTime = (int)Math.Round(Math.Round(velocityDifference / acc));
            }
            else
            {
                step = accOrDec != -1 ? accOrDec : _step.GetDec();
                accDecTime = (int)Math.Round(Math.Round(velocityDifference / step));
            }

            // Ramps shorter than 12 ms are drawn without jerk.
            if (accDecTime < 12)
            {
                jerkParameter.JerkTimeMs = 0;
                jerkParameter.JerkHzMs = 0;
                jerkParameter.JerkRatio = 0;
                return jerkParameter;
            }
            
            jerkParameter.JerkRatio = _step.GetJerkRatio();

            // Jerk ratio must never exceed 2 * (1 - (speed / (Acc_Dec_Time * 100000)))
            double jerkMaximum = 100 * (2 * (1 - velocityDifference / (accDecTime * 100000)));
            if (jerkMaximum < 0)
            {
                jerkMaximum = 0;
            }

            // Change value of jerk and force move jerk ratio inside allowed range.
            if (jerkMaximum < jerkParameter.JerkRatio)
            {
                jerkParameter.JerkRatio = jerkMaximum;
            }

            if (jerkParameter.JerkRatio != 0)
            {
                // Max acceleration time connected to the desired speed.
                jerkParameter.JerkTimeMs = Math.Max(1, (int)(accDecTime * jerkParameter.JerkRatio) / 200);

                // Height of the jerk triangle.
                jerkParameter.JerkHzMs = velocityDifference / (jerkParameter.JerkTimeMs * (accDecTime - jerkParameter.JerkTimeMs));
            }
            else
            {
                jerkParameter.JerkTimeMs = 0;
                jerkParameter.JerkHzMs = 0;
            }

            return jerkParameter;
        }

        /// <summary>
        /// Calculates the moveAbsolute or moveRelative parameters distances.
        /// </summary>
        /// <param name="distance">Instruction consigned distance value.</param>
        /// <param name="startVelocity">Value in unit/second of the speed of the previous step.</param>
        /// <param name="stopVelocity">velocity when the distance is travelled.</param>
        /// <param name="accDistance">Step instruction acceleration distance.</param>
        /// <param name="decDistance">Step instruction deceleration distance.</param>
        /// <param name="stepTargetVelocity">Value of the final speed of the step.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Mandatory for correct ATV simulation")]
        private bool GetMoveAbsoluteOrRelativeParameters(
            double distance,
            double startVelocity,
            double stopVelocity,
            out double accDistance,
            out double decDistance,
            out double stepTargetVelocity)
        {
            bool distanceIsPossibleToReach = true;

            //Convert step acceleration and deceleration to UU/s
            int acc = _step.GetAcc() * 1000;
            int dec = _step.GetDec() * 1000;

            // Compute the high the MV trapeze.
            if (Math.Abs(_step.GetVel()) > Math.Abs(startVelocity))
            {
                // If speed increase
                accDistance = (Math.Pow(_step.GetVel(), 2) - Math.Pow(startVelocity, 2)) / (2 * acc);
            }
            else
            {
                // If speed decrease
                accDistance = (Math.Pow(startVelocity, 2) - Math.Pow(_step.GetVel(), 2)) / (2 * dec);
            }

            if (Math.Abs(_step.GetVel()) > Math.Abs(stopVelocity))
            {
                decDistance = (Math.Pow(_step.GetVel(), 2) - Math.Pow(stopVelocity, 2)) / (2 * dec);
            }
            else
            {
                decDistance = (Math.Pow(stopVelocity, 2) - Math.Pow(_step.GetVel(), 2)) / (2 * acc);
            }

            // If acc + dec is possible then set target velocity to param speed.
            if (accDistance + decDistance <= Math.Abs(distance))
            {
                stepTargetVelocity = _step.GetVel();
            }
            else
            {
                // Compute the new mvt according to the constraint to reach the targeted velocity.
                stepTargetVelocity = (float)Math.Sqrt((2.0 * acc * dec * Math.Abs(distance) + dec * Math.Pow(startVelocity, 2) + acc * Math.Pow(stopVelocity, 2)) / (acc + dec));
                
                // Compute the deceleration distance.
                if (stepTargetVelocity > stopVelocity)
                {
                    decDistance = (Math.Pow(stepTargetVelocity, 2) - Math.Pow(stopVelocity, 2)) / (2 * dec);
                }
                else
                {
                    if (_lastStep.Velocity == 0)
                    {
                        // Starting from rest with no room to brake, the whole distance is spent
                        // accelerating.
                        stepTargetVelocity = (float)Math.Sqrt(Math.Pow(startVelocity, 2) + 2 * distance * acc);
                        accDistance = Math.Abs(distance);
                        decDistance = 0;
                        return distanceIsPossibleToReach;
                    }
                    else
                    {
                        distanceIsPossibleToReach = false;
                        decDistance = 0;
                        accDistance = 0;
                    }
                }

                // When doing a wheelstop in movevelocity or movevtz, if the wheelstop needs to stop the movement do a fast stop. 
                if (_lastStep.Velocity == 0 && stepTargetVelocity < startVelocity)
                {
                    distanceIsPossibleToReach = true;
                    accDistance = 0;
                    decDistance = distance;
                    return distanceIsPossibleToReach;
                }

                // Compute the acceleration distance.
                if (stepTargetVelocity > Math.Abs(_lastStep.Velocity))
                {
                    accDistance = (Math.Pow(stepTargetVelocity, 2) - Math.Pow(startVelocity, 2)) / (2 * acc);
                }
                else
                {
                    accDistance = (Math.Pow(startVelocity, 2) - Math.Pow(stepTargetVelocity, 2)) / (2 * dec);
                }

                // Check new new distance to ensure we are doing the right distance.
                if (Math.Round(accDistance + decDistance) > Math.Abs(distance))
                {
                    distanceIsPossibleToReach = false;
                    decDistance = 0;
                    accDistance = 0;
                }
            }

            return distanceIsPossibleToReach;
        }

        /// <summary>
        /// Check if last step is moving reverse direction.
        /// </summary>
        private bool IsReverseDirection(double value1, double value2)
        {
            // Zero counts as positive here, so a change between 0 and a negative value counts as a
            // reverse.
            return (value1 >= 0 && value2 < 0) || (value1 < 0 && value2 >= 0);
        }

        /// <summary>
        /// Get the last time.
        /// </summary>
        public long GetXMax()
        {
            // XMax is read only when points exist; an empty series falls back to the previous
            // step's end time.
            if(_dataSeries.Count > 0)
            {
                return (long)_dataSeries.XMax;
            }
            
            return _lastStep.Time;
        }
    }

    /// <summary>
    /// Struct needed to memorize parameter calculated by GetJerk.
    /// </summary>
    public struct JerkParameter
    {
        /// <summary>
        /// The time in ms of the jerk portion of move.
        /// </summary>
        public long JerkTimeMs;

        /// <summary>
        /// The height of the jerk triangle (acceleration because given in second).
        /// </summary>
        public double JerkHzMs;
        
        /// <summary>
        /// * The ratio of time in ms of the jerk portion of move.
        /// </summary>
        public double JerkRatio;

        public JerkParameter(long jerkTimeMs, double jerkHzMs, double jerkRatio)
        {
            this.JerkTimeMs = jerkTimeMs;
            this.JerkHzMs = jerkHzMs;
            this.JerkRatio = jerkRatio;
        }
    }

    /// <summary>
    /// Struct needed to memorize parameter of the last step like previous curve, for computing current curve.
    /// </summary>
    public struct LastStep
    {
        /// <summary>
        /// The time in ms.
        /// </summary>
        public long Time;

        /// <summary>
        /// The velocity in UU/s.
        /// </summary>
        public double Velocity;

        /// <summary>
        /// The position in UU.
        /// </summary>
        public double Position;

        public LastStep(long time, double velocity, double position)
        {
            this.Time = time;
            this.Velocity = velocity;
            this.Position = position;
        }
    }
}

/*
 * Keeps an integer property value inside a lower and upper bound. The Min and Max setters keep the
 * bounds in order and re-clamp the current value. The Value setter clamps every assignment into
 * the range, and copies carry the bounds across.
 */
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    public class IntProperty : AbstractProperty
    {

        #region Private Member Variables

        private int _min;
        private int _max;

        #endregion

        #region Constructors

        public IntProperty(string name) : this(name, 0)
        {
        }

        public IntProperty(string name, int value) : base(name)
        {
            // Bounds are set before Value, so the Value setter's clamp sees the full int range and
            // stores the given value unchanged.
            _min = Int32.MinValue;
            _max = Int32.MaxValue;
            Value = value;
        }

        public IntProperty(IntProperty property) : base(property)
        {
            _min = property.Min;
            _max = property.Max;
        }

        #endregion


        #region Public Methods

        public int Min
        {
            get { return _min; }
            set
            {
                // If the new Min is above Max, Max is raised to match first, so the range never
                // inverts. For example, with Min 0, Max 10 and Value 10, setting Min to 20 makes
                // Max 20 and then clamps Value up to 20.
                if (value > _max)
                {
                    Max = value;
                }

                _min = value;
                if (Value < _min)
                {
                    Value = _min;
                }
            }
        }

        public int Max
        {
            get { return _max; }
            set
            {
                if (value < _min)
                {
                    Min = value;
                }
                _max = value;

                if (Value > _max)
                {
                    Value = _max;
                }
            }
        }

        public int Value
        {
            get { return (int)base.Value; }
            set
            {
                // Out-of-range values are clamped rather than rejected: with Min 0 and Max 10,
                // assigning 15 stores 10 and assigning -3 stores 0.
                if (Min > value)
                {
                    base.Value = Min;
                }
                else if (Max < value)
                {
                    base.Value = Max;
                }
                else
                {
                    base.Value = value;
                }
            }
        }

        #endregion

        #region Inherited Methods

        /// <inheritdoc />
        public override AbstractProperty GetCopy()
        {
            return new IntProperty(this);
        }

        /// <inheritdoc />
        public override void Valid()
        {
        }

        #endregion
    }

}

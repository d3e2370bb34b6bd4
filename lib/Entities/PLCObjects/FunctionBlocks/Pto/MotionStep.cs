/*
 * Holds one row of a motion task table as a bindable entity: each property keeps its value in a
 * private field and, on assignment, raises a property-changed notification with its own name only
 * when the new value differs from the stored one. Positions, speeds, ramps, delay and event are
 * kept as the entered text, with no parsing or range check here. MotionTaskTable.Clone copies a
 * step by setting each of these twelve properties by hand, so a property added here is lost on
 * cloning unless it is added there too.
 */
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto
{
    /// <summary>
    /// Step of a motion task table.
    /// </summary>
    [Serializable]
    public class MotionStep : BaseEntity
    {
        #region Fields

        /// <summary>
        /// Step number; nothing here keeps it unique or in sequence within a table.
        /// </summary>
        private int _step;
        private MotionStepTypeEnum _type;
        /// <summary>
        /// The axis is held as text, not as a PtoAxis value, so any string is accepted.
        /// </summary>
        private string _pto;
        /// <summary>
        /// Both a position and a distance are stored; nothing here checks which one the step type
        /// uses.
        /// </summary>
        private string _pos;
        private string _distance;
        private string _vel;
        private string _acc;
        private string _dec;
        private string _jerkRatio;
        private MotionStepNextEnum _next;
        private string _delay;
        private string _event;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the step.
        /// </summary>
        public int Step
        {
            get { return _step; }
            set
            {
                // Comparing first means assigning the value already held raises no notification:
                // setting Step to 3 twice raises one notification, not two.
                if (!Equals(_step, value))
                {
                    _step = value;
                    RaisePropertyChanged("Step");
                }
            }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public MotionStepTypeEnum Type
        {
            get { return _type; }
            set
            {
                // Enum values compare by member, so assigning the current member again is not a
                // change.
                if (!Equals(_type, value))
                {
                    _type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// Gets or sets the pto.
        /// </summary>
        public string Pto
        {
            get { return _pto; }
            set
            {
                // Strings compare by content, so an equal string raises no notification, while
                // null and an empty string count as different values.
                if (!Equals(_pto, value))
                {
                    _pto = value;
                    RaisePropertyChanged("Pto");
                }
            }
        }

        /// <summary>
        /// Gets or sets the pos.
        /// </summary>
        public string Pos
        {
            get { return _pos; }
            set
            {
                if (!Equals(_pos, value))
                {
                    _pos = value;
                    RaisePropertyChanged("Pos");
                }
            }
        }

        /// <summary>
        /// Gets or sets the distance.
        /// </summary>
        public string Distance
        {
            get { return _distance; }
            set
            {
                if (!Equals(_distance, value))
                {
                    _distance = value;
                    RaisePropertyChanged("Distance");
                }
            }
        }

        /// <summary>
        /// Gets or sets the vel.
        /// </summary>
        public string Vel
        {
            get { return _vel; }
            set
            {
                if (!Equals(_vel, value))
                {
                    _vel = value;
                    RaisePropertyChanged("Vel");
                }
            }
        }

        /// <summary>
        /// Gets or sets the acc.
        /// </summary>
        public string Acc
        {
            get { return _acc; }
            set
            {
                if (!Equals(_acc, value))
                {
                    _acc = value;
                    RaisePropertyChanged("Acc");
                }
            }
        }

        /// <summary>
        /// Gets or sets the dec.
        /// </summary>
        public string Dec
        {
            get { return _dec; }
            set
            {
                if (!Equals(_dec, value))
                {
                    _dec = value;
                    RaisePropertyChanged("Dec");
                }
            }
        }

        /// <summary>
        /// Gets or sets the jerk ratio.
        /// </summary>
        public string JerkRatio
        {
            get { return _jerkRatio; }
            set
            {
                if (!Equals(_jerkRatio, value))
                {
                    _jerkRatio = value;
                    RaisePropertyChanged("JerkRatio");
                }
            }
        }

        /// <summary>
        /// Gets or sets the next.
        /// </summary>
        public MotionStepNextEnum Next
        {
            get { return _next; }
            set
            {
                if (!Equals(_next, value))
                {
                    _next = value;
                    RaisePropertyChanged("Next");
                }
            }
        }

        /// <summary>
        /// Gets or sets the delay.
        /// </summary>
        public string Delay
        {
            get { return _delay; }
            set
            {
                if (!Equals(_delay, value))
                {
                    _delay = value;
                    // The delay stays text; its unit and range are not checked here.
                    RaisePropertyChanged("Delay");
                }
            }
        }

        /// <summary>
        /// Gets or sets the event.
        /// </summary>
        public string Event
        {
            get { return _event; }
            set
            {
                if (!Equals(_event, value))
                {
                    _event = value;
                    // The name passed must match the property name exactly, since listeners find
                    // the changed property by this string.
                    RaisePropertyChanged("Event");
                }
            }
        }

        #endregion
    }
}

/*
 * Exposes the I/O bus power budget of a main controller and its expander for display. It reads
 * every figure live from the IoBusConsumption object given at construction, so a view sees current
 * values whenever it rereads them. Each supply, 24 V and 5 V, gets a used and a remaining
 * percentage as text for a graph, plus raw consumption, capacity and available values and flags
 * for exceeded capacity. Main controller percentages fall back to "0%" when capacity is zero,
 * while expander percentages fall back to "not used". Only subclasses can create it.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    public class ConsumptionController : BaseController<ICommonView>, IReleaseEvent
    {
        #region Fields

        /// <summary>
        /// Every property below reads this object on each access. The percentage getters store its
        /// totals and capacities in int arithmetic, so their divisions truncate.
        /// </summary>
        protected readonly IoBusConsumption _ioBusConsumption;

        #endregion
        #region Properties

        public string Consumption24VCapaciteForGraphPercentage
        {
            get
            {
                // Stays 0 when capacity is zero or negative, which also avoids a division by zero;
                // the result is then "0%".
                int percent = 0;
                if (_ioBusConsumption.Power24VCapacities > 0)
                {
                    // Remaining share with integer division: total 150 and capacity 400 give
                    // 150*100/400 = 37 (37.5 truncated), so 100 - 37 = "63%". A total above
                    // capacity gives a negative value, e.g. 500 of 400 gives "-25%".
                    percent = 100 - (_ioBusConsumption.Power24VTotalConsumption*100)/_ioBusConsumption.Power24VCapacities;
                }
                return percent + "%";
            }
        }

        public string Consumption5VCapaciteForGraphPercentage
        {
            get
            {
                int percent = 0;
                if (_ioBusConsumption.Power5VCapacities > 0)
                {
                    percent = 100 - (_ioBusConsumption.Power5VTotalConsumption*100)/_ioBusConsumption.Power5VCapacities;
                }
                return percent + "%";
            }
        }

        public string Consumption24VUsedForGraphPercentage
        {
            get
            {
                int percent = 0;
                if (_ioBusConsumption.Power24VCapacities > 0)
                {
                    // Used share, truncated the same way: 150 of 400 gives "37%", which sums with
                    // the remaining getter to 100. Over capacity it passes 100, e.g. 500 of 400
                    // gives "125%".
                    percent = (_ioBusConsumption.Power24VTotalConsumption*100)/
                              _ioBusConsumption.Power24VCapacities;
                }
                return percent + "%";
            }
        }

        public string Consumption5VusedForGraphPercentage
        {
            get
            {
                int percent = 0;
                if (_ioBusConsumption.Power5VCapacities > 0)
                {
                    percent = (_ioBusConsumption.Power5VTotalConsumption * 100 / _ioBusConsumption.Power5VCapacities);
                }
                return percent + "%";
            }
        }

        public double Power5VTotalConsumption
        {
            get { return _ioBusConsumption.Power5VTotalConsumption; }
        }

        public double Power5VAvailable
        {
            get
            {
                // Negative when consumption exceeds capacity, the case
                // MainControllerNotEnoughtCapacity reports.
                return _ioBusConsumption.Power5VCapacities - _ioBusConsumption.Power5VTotalConsumption;
            }

        }

        public double Power5VCapacities
        {
            get { return _ioBusConsumption.Power5VCapacities; }
        }

        public double Power24VTotalConsumption
        {
            get { return _ioBusConsumption.Power24VTotalConsumption; }
        }

        public double Power24VAvailable
        {
            get
            {
                return _ioBusConsumption.Power24VCapacities - _ioBusConsumption.Power24VTotalConsumption;
            }

        }

        public double Power24VCapacities
        {
            get { return _ioBusConsumption.Power24VCapacities; }
        }

        public bool MainControllerNotEnoughtCapacity
        {
            get
            {
                // True if either supply is overdrawn; consumption equal to capacity still counts
                // as enough.
                return (Power24VCapacities < Power24VTotalConsumption || Power5VCapacities < Power5VTotalConsumption);
            }
        }

        public string ConsumptionExpander5VusedForGraphPercentage
        {
            get
            {
                // Unlike the main controller getters, zero capacity here gives the text "not used"
                // instead of a percentage.
                if (_ioBusConsumption.ExpanderPower5VCapacities > 0)
                {
                    int percent = (_ioBusConsumption.ExpanderPower5VTotalConsumption*100)/
                                  _ioBusConsumption.ExpanderPower5VCapacities;
                    return percent + "%";
                }
                return "not used";
            }
        }

        public string ConsumptionExpander24VCapaciteForGraphPercentage
        {
            get
            {
                if (_ioBusConsumption.ExpanderPower24VCapacities > 0)
                {
                    // Same truncating formula as the main 24 V remaining share: 90 of 200 gives
                    // 45, so "55%".
                    int percent = 100 - (_ioBusConsumption.ExpanderPower24VTotalConsumption*100)/
                                  _ioBusConsumption.ExpanderPower24VCapacities;
                    return percent + "%";
                }
                return "not used";
            }
        }

        public string ConsumptionExpander5VCapaciteForGraphPercentage
        {
            get
            {
                if (_ioBusConsumption.ExpanderPower5VCapacities > 0)
                {
                    int percent = 100 - ((_ioBusConsumption.ExpanderPower5VTotalConsumption * 100) /
                                  _ioBusConsumption.ExpanderPower5VCapacities);
                    return percent + "%";
                }
                return "not used";
            }
        }

        public string ConsumptionExpander24VUsedForGraphpercentage
        {
            get
            {
                if (_ioBusConsumption.ExpanderPower24VCapacities > 0)
                {
                    int percent = _ioBusConsumption.ExpanderPower24VTotalConsumption*100/
                                  _ioBusConsumption.ExpanderPower24VCapacities;
                    return percent + "%";
                }
                return "not used";
            }
        }

        public double ExpanderPower5VTotalConsumption
        {
            get { return _ioBusConsumption.ExpanderPower5VTotalConsumption; }
        }

        public double ExpanderPower5VAvailable
        {
            get
            {
                return _ioBusConsumption.ExpanderPower5VCapacities - _ioBusConsumption.ExpanderPower5VTotalConsumption;
            }

        }

        public double ExpanderPower5VCapacities
        {
            get { return _ioBusConsumption.ExpanderPower5VCapacities; }
        }

        public double ExpanderPower24VTotalConsumption
        {
            get { return _ioBusConsumption.ExpanderPower24VTotalConsumption; }
        }

        public double ExpanderPower24VAvailable
        {
            get
            {
                return _ioBusConsumption.ExpanderPower24VCapacities - _ioBusConsumption.ExpanderPower24VTotalConsumption;
            }

        }

        public double ExpanderPower24VCapacities
        {
            get { return _ioBusConsumption.ExpanderPower24VCapacities; }
        }

        public bool ExpanderNotEnoughtCapacity
        {
            get
            {
                // Mirrors MainControllerNotEnoughtCapacity for the expander; with both expander
                // capacities zero it is true as soon as any expander consumption is positive.
                return (ExpanderPower24VCapacities < ExpanderPower24VTotalConsumption || ExpanderPower5VCapacities < ExpanderPower5VTotalConsumption);
            }
        }

        public bool IsExtenderVisible
        {
            get
            {

                // Shows the expander section when it has capacity on either supply, the same zero
                // test that selects the "not used" text above.
                return (_ioBusConsumption.ExpanderPower24VCapacities != 0 || _ioBusConsumption.ExpanderPower5VCapacities != 0);
            }
        }

        #endregion
        #region Constructor

        protected ConsumptionController(IoBusConsumption ioBusConsumption)
        {
            _ioBusConsumption = ioBusConsumption;
        }
        #endregion
        #region Methods

        #region IReleaseEvent Members

        /// <summary>
        /// Releases the controller through the base class Dispose(true); nothing else is
        /// unsubscribed here.
        /// </summary>
        public void UnsubscribeEvent()
        {
            Dispose(true);
        }

        #endregion

        #endregion
    }
}

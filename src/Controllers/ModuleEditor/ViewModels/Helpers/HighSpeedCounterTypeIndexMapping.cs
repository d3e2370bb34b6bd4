/*
 * Holds a fixed pairing of an HscTypeEnum value with an int index. Both are set by the constructor
 * and read back through getters.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.Helpers
{
    internal class HighSpeedCounterTypeIndexMapping
    {
        private readonly HscTypeEnum _hscType;
        private readonly int _hscIndex;

        public HscTypeEnum HscType
        {
            get
            {
                return _hscType;
            }
        }
        public int HscIndex
        {
            get
            {
                return _hscIndex;
            }
        }

        /// <summary>
        /// The index is stored without any range check, so zero or negative values are kept
        /// unchanged.
        /// </summary>
        public HighSpeedCounterTypeIndexMapping(HscTypeEnum hscType, int hscIndex)
        {
            _hscType = hscType;
            _hscIndex = hscIndex;
        }
    }
}

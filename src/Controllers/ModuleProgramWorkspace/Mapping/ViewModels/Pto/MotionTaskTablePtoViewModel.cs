/*
 * Holds one row describing a motion step of a PTO motion task table: its address, index, symbol
 * and step type. It is a plain bindable data holder with no validation and no link back to a
 * model, so values reach it only when outside code assigns them.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    public class MotionTaskTablePtoViewModel : ViewModelBase
    {
        #region Fields

        string _address;
        int _index;
        string _symbol;
        MotionStepTypeEnum _ptoType;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the address
        /// </summary>
        public string Address
        {
            get
            {
                return _address;
            }

            set
            {
                // Unlike the other view models here, these setters raise a notification on every
                // assignment, even when the value is unchanged.
                _address = value;
                OnPropertyChanged(nameof(Address));
            }
        }

        /// <summary>
        /// Gets or sets the Index
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }

            set
            {
                _index = value;
                OnPropertyChanged(nameof(Index));
            }
        }

        /// <summary>
        /// Gets or sets the symbol
        /// </summary>
        public string Symbol
        {
            get
            {
                return _symbol;
            }

            set
            {
                _symbol = value;
                OnPropertyChanged(nameof(Symbol));
            }
        }

        /// <summary>
        /// Gets or sets the pto type
        /// </summary>
        public MotionStepTypeEnum PtoType
        {
            get
            {
                return _ptoType;
            }

            set
            {
                _ptoType = value;
                OnPropertyChanged(nameof(PtoType));
            }
        }

        #endregion Properties
    }
}

using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// Configuration of the periodic (fast) task: its period in ms and the subroutine it runs.
    /// </summary>
    [Serializable]
    public class FastTaskConfiguration : EntityId
    {
        private int _period;
        private string _fastTaskSubroutine;

        /// <summary>Period of the task in milliseconds.</summary>
        public int Period
        {
            get { return _period; }
            set { SetProperty(ref _period, value, "Period"); }
        }

        /// <summary>Name of the subroutine the task runs.</summary>
        public string FastTaskSubroutine
        {
            get { return _fastTaskSubroutine; }
            set { SetProperty(ref _fastTaskSubroutine, value, "FastTaskSubroutine"); }
        }
    }
}

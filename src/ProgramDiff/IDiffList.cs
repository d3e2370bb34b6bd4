namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff
{
    using System;

    /// <summary>
    /// Compairison operator for difflist class
    /// </summary>
    public interface IDiffList
    {
        /// <summary>
        /// Gets the lengh of display view
        /// </summary>
        /// <returns>the string lenght</returns>
        int Count();

        /// <summary>
        /// Get the element by index
        /// </summary>
        /// <param name="index">element index</param>
        /// <returns>the icomparable element referenced in index</returns>
        IComparable GetByIndex(int index);
    }
}

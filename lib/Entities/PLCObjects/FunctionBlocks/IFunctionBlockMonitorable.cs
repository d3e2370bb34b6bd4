using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// A function block whose elements can be monitored and changed online.
    /// </summary>
    public interface IFunctionBlockMonitorable
    {
        /// <summary>
        /// Gets every element that can be monitored.
        /// </summary>
        IEnumerable<IFunctionBlockElement> GetMonitorableElements();

        /// <summary>
        /// Gets the elements that can be monitored; with <paramref name="onlyEditable"/> only
        /// those a program may write.
        /// </summary>
        IEnumerable<IFunctionBlockElement> GetMonitorableElements(bool onlyEditable);
    }
}

using System;
using System.Collections.ObjectModel;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// The function blocks of a project.
    /// </summary>
    [Serializable]
    public class FunctionBlockCollection : ObservableCollection<IFunctionBlock>
    {
    }
}

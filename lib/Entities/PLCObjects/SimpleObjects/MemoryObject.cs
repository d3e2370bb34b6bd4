using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects
{
    /// <summary>
    /// Base of the memory objects (%M, %MW, %MD, %MF), whose use also counts through the
    /// objects overlapping them.
    /// </summary>
    [Serializable]
    public abstract class MemoryObject : EqUsedSupportObject
    {
    }
}

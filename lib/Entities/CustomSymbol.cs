using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// A symbol and comment given to an address that no configured object carries (kept in the
    /// project's custom symbol list).
    /// </summary>
    [Serializable]
    public class CustomSymbol : BasePlcObject
    {
    }
}

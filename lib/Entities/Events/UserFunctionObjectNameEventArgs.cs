using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Events
{
    /// <summary>
    /// Data of the renaming of a user function object.
    /// </summary>
    public class UserFunctionObjectNameEventArgs : EventArgs
    {
        /// <summary>Creates the data of a renaming.</summary>
        public UserFunctionObjectNameEventArgs(ProgramOrganizationUnits pou, string oldUdfObj, string newUdfObj)
        {
            Pou = pou;
            OldUdfObj = oldUdfObj;
            NewUdfObj = newUdfObj;
        }

        /// <summary>POU owning the object.</summary>
        public ProgramOrganizationUnits Pou { get; private set; }

        /// <summary>Name (without %) before the renaming.</summary>
        public string OldUdfObj { get; private set; }

        /// <summary>Name (without %) after the renaming.</summary>
        public string NewUdfObj { get; private set; }
    }
}

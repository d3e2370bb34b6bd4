using System;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification
{
    /// <summary>
    /// Answers to a question; a question offers a combination of them.
    /// </summary>
    [Flags]
    public enum QuestionResponses
    {
        /// <summary>No answer.</summary>
        None = 0,

        /// <summary>Ok.</summary>
        Ok = 1,

        /// <summary>Ok (other name).</summary>
        OK = Ok,

        /// <summary>The dialog was accepted.</summary>
        AcceptDialog = Ok,

        /// <summary>Cancel.</summary>
        Cancel = 2,

        /// <summary>Yes.</summary>
        Yes = 4,

        /// <summary>No.</summary>
        No = 8,

        /// <summary>Yes for this and every following item.</summary>
        YesToAll = 16,

        /// <summary>Ok or Cancel.</summary>
        OkCancel = Ok | Cancel,

        /// <summary>Yes or No.</summary>
        YesNo = Yes | No,

        /// <summary>Yes, No or Cancel.</summary>
        YesNoCancel = Yes | No | Cancel,
    }
}

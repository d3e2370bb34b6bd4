/*
 * Lists the kinds of owner a display application entry can have, from messages and pages to
 * per-button events and user labels.
 */
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum
{
    public enum ApplicationOwnerType
    {
        Message = 0,
        GeneralPropertie = 1,
        SetupApplication = 2,
        OperatingApplication = 3,
        Items = 4,
        R1Events = 5,
        R2Events = 6,
        R3Events = 7,
        R4Events = 8,
        F1Events = 9,
        F2Events = 10,
        Page = 11,
        Imported = 12,
        UserLabelsLanguages = 13,
        UserLabelsLanguageItem = 14,
    }
}

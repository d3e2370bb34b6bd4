/*
 * Lists the kinds of result a symbol operation can report, and tags each kind with a
 * LocalizableDescription key that is resolved against LocalizationResources to produce its display
 * text.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Attributes;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// enum for setting symbol result display
    /// </summary>
public enum MsgResultType
    {
        /// <summary>
        /// None is declared first, so it has the value 0 and is the default for an uninitialized
        /// field.
        /// </summary>
        [LocalizableDescription("None", typeof(LocalizationResources))]
        None,
        [LocalizableDescription("Creation", typeof(LocalizationResources))]
        Creation,
        [LocalizableDescription("Replacement", typeof(LocalizationResources))]
        Replacement,
        [LocalizableDescription("Deletion", typeof(LocalizationResources))]
        Deletion,
        [LocalizableDescription("Information", typeof(LocalizationResources))]
        Information,
        [LocalizableDescription("Warning", typeof(LocalizationResources))]
        Warning,
        /// <summary>
        /// The members take consecutive values from 0, so Error is 6; reordering them changes every
        /// stored value.
        /// </summary>
        [LocalizableDescription("Error", typeof(LocalizationResources))]
        Error
    }
}

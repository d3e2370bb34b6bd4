namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.UserFunctionObjectsRelations
{
    using System.Collections.Generic;

    /// <summary>
    /// Relations of one POU: each user-facing address of a user function (block) object, such as
    /// "%PARAM0" or "UDFB0.IN1", mapped to the internal address the program uses for it.
    /// </summary>
    public class UserFunctionPouRelation : Dictionary<string, string>
    {
    }
}

/*
 * Exception type with only a parameterless constructor, so it carries no custom message.
 */
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.NetManage
{
    public class NetManageFolderNotFoundException : Exception
    {
        public NetManageFolderNotFoundException()
        {
        }
    }
}

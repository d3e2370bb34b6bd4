using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    /// <summary>
    /// Describes replacing one expansion module by another: the I/O configuration, symbols and
    /// comments the new module can take over are kept on request.
    /// </summary>
    public sealed class ModuleExtensionChanging : DeviceChanging
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleExtensionChanging"/> class.
        /// </summary>
        public ModuleExtensionChanging(ModuleExtensionObject oldModule, ModuleExtensionObject newModule)
            : base(oldModule, newModule)
        {
            ConversionAllowed = true;
        }
    }
}

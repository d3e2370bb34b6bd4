using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive
{
    /// <summary>
    /// A function block that controls a drive axis.
    /// </summary>
    public interface IDriveFunctionBlock
    {
        /// <summary>
        /// Gets or sets the axis the block controls.
        /// </summary>
        FbParameterElementBase<DriveAxis> Axis { get; set; }
    }
}

using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto
{
    /// <summary>
    /// A function block that drives a pulse output axis.
    /// </summary>
    public interface IPtoFunctionBlock
    {
        /// <summary>
        /// Gets or sets the axis the block drives.
        /// </summary>
        FbParameterElementBase<PtoAxis> Axis { get; set; }
    }
}

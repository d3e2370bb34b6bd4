namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// An element (input, output or parameter) of a function block.
    /// </summary>
    public interface IFunctionBlockElement
    {
        /// <summary>
        /// Gets the identifier of the element: the name of the block's property that holds it.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the name the element has in programs (e.g. "Q", "Axis").
        /// </summary>
        string VisibleName { get; }

        /// <summary>
        /// Gets the kind of element.
        /// </summary>
        KindOfFunctionBlockElement KindOf { get; }

        /// <summary>
        /// Gets the value the controller reports for the element while monitoring.
        /// </summary>
        object RuntimeValue { get; }

        /// <summary>
        /// Gets the name of the property path that binds to <see cref="RuntimeValue"/>.
        /// </summary>
        string RuntimeValuePropertyName { get; }

        /// <summary>
        /// Sets the monitored value; returns whether it changed.
        /// </summary>
        bool SetRuntimeValue(object value);
    }
}

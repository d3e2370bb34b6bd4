namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects
{
    /// <summary>
    /// Sizes of the buffers the generated application needs.
    /// </summary>
    public class BuffersSizes
    {
        /// <summary>
        /// Gets or sets the size of the instruction list buffer.
        /// </summary>
        public int InstListBufferSize { get; set; }

        /// <summary>
        /// Gets or sets the size of the program buffer.
        /// </summary>
        public int ProgramBufferSize { get; set; }
    }
}

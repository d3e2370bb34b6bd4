namespace JaldeMex.Automation.SoMachineBasic.KeypadUmsGenerator
{
    /// <summary>
    /// Result of a UMS generation: the bytes written, or a failure.
    /// </summary>
    public class UmsFileGenerationResult : IUmsFileGenerationResult
    {
        private readonly byte[] _data;

        /// <summary>
        /// Creates a result; a null content means the generation failed.
        /// </summary>
        public UmsFileGenerationResult(byte[] data)
        {
            _data = data;
        }

        /// <summary>
        /// Gets whether the file was generated.
        /// </summary>
        public bool IsSucceeded
        {
            get { return _data != null; }
        }

        /// <summary>
        /// Gets the content of the file (empty when the generation failed).
        /// </summary>
        public byte[] GetUmsData()
        {
            return _data ?? new byte[0];
        }
    }
}

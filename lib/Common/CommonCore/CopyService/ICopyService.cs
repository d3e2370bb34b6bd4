namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService
{
    /// <summary>
    /// Copy, cut and paste of an editor.
    /// </summary>
    public interface ICopyService
    {
        /// <summary>
        /// Gets the largest kind of content that can be copied.
        /// </summary>
        CopyType GetHighestCopyType { get; }

        /// <summary>
        /// Gets the largest kind of content that can be cut.
        /// </summary>
        CopyType GetHighestCutType { get; }

        /// <summary>
        /// Gets the largest kind of content that can be pasted.
        /// </summary>
        CopyType GetHighestPasteType { get; }

        /// <summary>
        /// Copies the selection.
        /// </summary>
        void Copy();

        /// <summary>
        /// Gets a value indicating whether the selection can be copied.
        /// </summary>
        bool CanCopy();

        /// <summary>
        /// Cuts the selection.
        /// </summary>
        void Cut();

        /// <summary>
        /// Gets a value indicating whether the selection can be cut.
        /// </summary>
        bool CanCut();

        /// <summary>
        /// Pastes the clipboard content.
        /// </summary>
        void Paste();

        /// <summary>
        /// Gets a value indicating whether the clipboard content can be pasted.
        /// </summary>
        bool CanPaste();
    }
}

using System;

namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService
{
    /// <summary>
    /// One message of the code generator: its id, level, text and where it applies.
    /// </summary>
    public class CompilationError
    {
        /// <summary>
        /// Creates an empty message (line -1: no position).
        /// </summary>
        public CompilationError()
        {
            Line = -1;
        }

        /// <summary>
        /// Creates a message without position.
        /// </summary>
        public CompilationError(int errorId, ErrorLevel level, string message)
            : this()
        {
            ErrorId = errorId;
            Level = level;
            Message = message;
        }

        /// <summary>
        /// Gets or sets the message id.
        /// </summary>
        public int ErrorId { get; set; }

        /// <summary>
        /// Gets or sets the level of the message.
        /// </summary>
        public ErrorLevel Level { get; set; }

        /// <summary>
        /// Gets or sets the message text.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the id of the POU the message is about.
        /// </summary>
        public Guid PouId { get; set; }

        /// <summary>
        /// Gets or sets the index of the POU section the message is about.
        /// </summary>
        public int PouIndex { get; set; }

        /// <summary>
        /// Gets or sets the line in the generated code, -1 when the message has no position.
        /// </summary>
        public int Line { get; set; }

        /// <summary>
        /// Returns the message text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}: {2}", Level, ErrorId, Message);
        }
    }
}

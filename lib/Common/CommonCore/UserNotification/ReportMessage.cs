namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification
{
    /// <summary>
    /// One message of a report shown to the user after an operation.
    /// </summary>
    public class ReportMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportMessage"/> class.
        /// </summary>
        /// <param name="level">The level of the message.</param>
        /// <param name="message">The text of the message.</param>
        public ReportMessage(DeviceMessageLevel level, string message)
            : this(level, message, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportMessage"/> class.
        /// </summary>
        /// <param name="level">The level of the message.</param>
        /// <param name="message">The text of the message.</param>
        /// <param name="isLocalized">True when the text is already in the user's language.</param>
        public ReportMessage(DeviceMessageLevel level, string message, bool isLocalized)
        {
            Level = level;
            Message = message;
            IsLocalized = isLocalized;
        }

        /// <summary>
        /// Gets the level of the message.
        /// </summary>
        public DeviceMessageLevel Level { get; }

        /// <summary>
        /// Gets the text of the message.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Gets a value indicating whether the text is already in the user's language.
        /// </summary>
        public bool IsLocalized { get; }

        /// <summary>
        /// Gets or sets the identifier of the error the message reports, 0 when none.
        /// </summary>
        public int ErrorId { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            return Level + ": " + Message;
        }
    }
}

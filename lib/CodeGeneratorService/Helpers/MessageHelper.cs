using System.Collections.Generic;
using System.Globalization;

namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Helpers
{
    /// <summary>
    /// Texts of the code generator messages, by message id.
    /// </summary>
    public static class MessageHelper
    {
        /// <summary>Id of the message for a jump to a label that is not defined ({0}: label number).</summary>
        public const int UndefinedLabel = 42000493;

        /// <summary>Id of the question asked when the metadata doesn't fit the controller.</summary>
        public const int MetadataTooLarge = 42001410;

        private static readonly Dictionary<int, string> Messages = new Dictionary<int, string>
        {
            { UndefinedLabel, "Label %L{0} is not defined" },
            { MetadataTooLarge, "The project information does not fit in the controller. Do you want to download it without comments, watch lists and project properties?" }
        };

        /// <summary>
        /// Gets the format of a message, with its placeholders; the id itself when unknown.
        /// </summary>
        public static string GetFormatMessage(int messageId)
        {
            string format;
            return Messages.TryGetValue(messageId, out format) ? format : messageId.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the text of a message filled with its arguments.
        /// </summary>
        public static string GetMessage(int messageId, params object[] arguments)
        {
            string format = GetFormatMessage(messageId);
            return arguments == null || arguments.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, arguments);
        }
    }
}

using System.Collections.Generic;

using DisplayPage = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.DisplayPage;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator
{
    /// <summary>
    /// Define the common behaviour for display validator
    /// </summary>
    public interface IDisplayValidator
    {
        /// <summary>
        /// Gets the page
        /// </summary>
        DisplayPage Page { get; }

        /// <summary>
        /// Gets the parent
        /// </summary>
        IDisplayValidator Parent { get; }

        /// <summary>
        /// Gets the validation message list.
        /// </summary>
        List<DisplayMessage> Messages { get; }

        /// <summary>
        /// Method in order to add message
        /// </summary>
        /// <param name="message">
        /// The message string in order to explain why status message must be set to validation_status_message_information
        /// </param>
        void AddInformation(string message);

        /// <summary>
        /// Method in order to add message
        /// </summary>
        /// <param name="message">
        /// The message string in order to explain why status message must be set to validation_status_message_warning
        /// </param>
        /// <param name="usePage">optional arg, set to false if object is not linked to page</param>
        void AddWarning(string message, bool usePage = true);

        /// <summary>
        /// Method in order to add message
        /// </summary>
        /// <param name="message">
        /// The message string in order to explain why status message must be set to validation_status_message_error
        /// </param>
        void AddError(string message);
    }
}

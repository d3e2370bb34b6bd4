using System;
using System.Linq;

using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;

using DisplayPage = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.DisplayPage;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator
{
    /// <summary>
    /// A display message is contextualized and is used to show a message at the correct place in the view.
    /// </summary>
    public class DisplayMessage : JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities.ErrorMessage, IComparable, IEquatable<DisplayMessage>
    {
        /// <summary>
        /// OwnerType is not a constructor argument and stays at its default until it is set.
        /// </summary>
        public DisplayMessage(DisplayPage page, IDisplayValidator parent, string message, DeviceMessageLevel level)
        {
            Level = level;
            MessageContent = message;
            Page = page;
            Parent = parent;
        }

        public DisplayPage Page { get; private set; }

        public ApplicationOwnerType OwnerType { get; set; }

        public IDisplayValidator Parent { get; private set; }

        /// <summary>
        /// A title for the page in which the message specified.
        /// </summary>
        public string PageTitle
        {
            get
            {
                // Owner types with no case here, and Items or footer-button messages without a
                // page, fall through to the plain page name, or an empty string when there is no
                // page.
                switch (OwnerType)
                {
                    case ApplicationOwnerType.Items:
                        if (Page != null)
                            return string.Format("{0} - {1}", Page.LocalizedPageName, JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.DisplayTreeElements);
                        break;
                    case ApplicationOwnerType.F1Events:
                        return Resources.LocalizationResources.Display_F1_Button;
                    case ApplicationOwnerType.F2Events:
                        return Resources.LocalizationResources.Display_F2_Button;
                    case ApplicationOwnerType.R2Events:
                        if (Page != null)
                        {
                            FooterViewModel footer = Page.Elements.FirstOrDefault(e => e is FooterViewModel) as FooterViewModel;
                            // Uses the footer's custom R2 label when it is present and not empty,
                            // otherwise the default resource text.
                            string r2Name = footer != null && footer.R2TextProperty != null && !String.IsNullOrEmpty(footer.R2TextProperty.Value) ? footer.R2TextProperty.Value : JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.Display_R2_Button;
                            return string.Format("{0} - {1}", Page.LocalizedPageName, r2Name);
                        }
                        break;
                    case ApplicationOwnerType.R3Events:
                        if (Page != null)
                        {
                            FooterViewModel footer = Page.Elements.FirstOrDefault(e => e is FooterViewModel) as FooterViewModel;
                            // Same rule as R2, using the R3 label and default.
                            string r2Name = footer != null && footer.R3TextProperty != null && !String.IsNullOrEmpty(footer.R3TextProperty.Value) ? footer.R3TextProperty.Value : JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.Display_R3_Button;
                            return string.Format("{0} - {1}", Page.LocalizedPageName, r2Name);
                        }
                        break;
                    case ApplicationOwnerType.R4Events:
                        if (Page != null)
                        {
                            FooterViewModel footer = Page.Elements.FirstOrDefault(e => e is FooterViewModel) as FooterViewModel;
                            // Same rule as R2, using the R4 label and default.
                            string r2Name = footer != null && footer.R4TextProperty != null && !String.IsNullOrEmpty(footer.R4TextProperty.Value) ? footer.R4TextProperty.Value : JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.Display_R4_Button;
                            return string.Format("{0} - {1}", Page.LocalizedPageName, r2Name);
                        }
                        break;
                    case ApplicationOwnerType.UserLabelsLanguages:
                        return "UserLabelsLanguages";

                }


                if (Page == null)
                    return string.Empty;
                return Page.LocalizedPageName;
            }
        }

        

        /// <summary>
        /// Tests whether this message has the same target as an other one.
        /// </summary>
        /// <param name="other">Other message to compare with. </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown in <paramref name="other" /> is <c>null</c>.
        /// </exception>
        private bool IsSameOwnerType(DisplayMessage other)
        {
            if (other == null)
                throw new ArgumentNullException("other");

            return this.OwnerType == other.OwnerType;
        }

        /// <summary>
        /// Tests whether this message has the same content than an other one.
        /// </summary>
        /// <param name="other">Other message to compare with. </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown in <paramref name="other" /> is <c>null</c>.
        /// </exception>
        private bool IsSameMessageContent(DisplayMessage other)
        {
            if (other == null)
                throw new ArgumentNullException("other");

            // Ordinal comparison, so matching is case- and culture-sensitive; two null contents
            // count as equal.
            return string.CompareOrdinal(MessageContent, other.MessageContent) == 0;
        }

        /// <summary>
        /// Tests whether this message has the same page than an other one.
        /// </summary>
        /// <param name="other">Other message to compare with. </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown in <paramref name="other" /> is <c>null</c>.
        /// </exception>
        private bool IsSamePage(DisplayMessage other)
        {
            if (other == null)
                throw new ArgumentNullException("other");

            // Two messages without a page count as the same page.
            if (Page == null && other.Page == null)
                return true;

            if (Page == null && other.Page != null)
                return false;

            if (Page != null && other.Page == null)
                return false;

            // Pages are matched by PageName, not by reference.
            return string.CompareOrdinal(Page.PageName, other.Page.PageName) == 0;
        }

        public override int GetHashCode()
        {
            var targetHash = this.OwnerType.GetHashCode();
            // The page hash comes from the page object itself while IsSamePage compares PageName,
            // so two equal messages with different page objects of the same name can hash
            // differently.
            var pageHash = this.Page == null ? 0 : this.Page.GetHashCode();
            // Null and empty content both hash to 0.
            var contentHash = string.IsNullOrEmpty(this.MessageContent) ? 0 : this.MessageContent.GetHashCode();

            // XOR of the three parts; equal parts cancel out, so 0 is a possible result.
            return targetHash ^ pageHash ^ contentHash;
        }

        #region IComparable Members

        /// <summary>
        /// Compares two display messages.
        /// </summary>
        /// <param name="obj">The second display message.</param>
        /// <returns>
        /// Returns "0" if the two messages are the same, "-1"
        /// if they are different.
        /// </returns>
        public int CompareTo(object obj)
        {
            DisplayMessage other = obj as DisplayMessage;
            // A null or non-DisplayMessage argument counts as different rather than throwing.
            if (other == null)
                return -1;

            // Null content and page are handled inside these checks; other has already been
            // checked for null.
            bool isSame = this.IsSameOwnerType(other) &&
                          this.IsSameMessageContent(other) &&
                          this.IsSamePage(other);

            if (!isSame)
                return -1;

            return 0;
        }

        /// <summary>
        /// Equals(object) is not overridden here, so this overload is used only when the argument's
        /// static type is DisplayMessage.
        /// </summary>
        public bool Equals(DisplayMessage obj)
        {
            return CompareTo(obj) == 0;
        }
        #endregion
    }
}

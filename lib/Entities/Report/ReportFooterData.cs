using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The report's page footer: the author's details, the project's name and whether the project is in error.
    /// </summary>
    public class ReportFooterData
    {
        /// <summary>
        /// Creates the footer of the project <paramref name="projectName"/> written by <paramref name="userInformations"/>.
        /// </summary>
        /// <param name="projectName">The project's name.</param>
        /// <param name="userInformations">The author's details.</param>
        /// <param name="showErrorMessage">Whether the project is in error.</param>
        public ReportFooterData(string projectName, UserInformations userInformations, bool showErrorMessage)
        {
            ProjectName = projectName;
            ShowErrorMessage = showErrorMessage;
            if (userInformations != null)
            {
                FirstName = userInformations.FirstName;
                LastName = userInformations.LastName;
                Street = userInformations.Street;
                ZipCode = userInformations.ZipCode;
                City = userInformations.City;
                State = userInformations.State;
                Country = userInformations.Country;
                PhoneNumber = userInformations.PhoneNumber;
                CellNumber = userInformations.CellNumber;
                Email = userInformations.Email;
            }
        }

        /// <summary>Gets the project's name.</summary>
        public string ProjectName { get; private set; }

        /// <summary>Gets whether the footer says the project is in error.</summary>
        public bool ShowErrorMessage { get; private set; }

        /// <summary>Gets the author's first name.</summary>
        public string FirstName { get; private set; }

        /// <summary>Gets the author's last name.</summary>
        public string LastName { get; private set; }

        /// <summary>Gets the author's street.</summary>
        public string Street { get; private set; }

        /// <summary>Gets the author's zip code.</summary>
        public string ZipCode { get; private set; }

        /// <summary>Gets the author's city.</summary>
        public string City { get; private set; }

        /// <summary>Gets the author's state.</summary>
        public string State { get; private set; }

        /// <summary>Gets the author's country.</summary>
        public string Country { get; private set; }

        /// <summary>Gets the author's phone number.</summary>
        public string PhoneNumber { get; private set; }

        /// <summary>Gets the author's cell number.</summary>
        public string CellNumber { get; private set; }

        /// <summary>Gets the author's e-mail address.</summary>
        public string Email { get; private set; }
    }
}

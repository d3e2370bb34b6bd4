using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The report's page header: the company's logo, name and address.
    /// </summary>
    public class ReportHeaderData
    {
        /// <summary>
        /// Creates the header of the company described by <paramref name="companyInformations"/>.
        /// </summary>
        public ReportHeaderData(CompanyInformations companyInformations)
        {
            if (companyInformations != null)
            {
                Logo = companyInformations.Logo;
                Name = companyInformations.Name;
                Street = companyInformations.Street;
                ZipCode = companyInformations.ZipCode;
                City = companyInformations.City;
                State = companyInformations.State;
                Country = companyInformations.Country;
                PhoneNumber = companyInformations.PhoneNumber;
                WebSite = companyInformations.WebSite;
            }
        }

        /// <summary>Gets the path of the company's logo.</summary>
        public string Logo { get; private set; }

        /// <summary>Gets the company's name.</summary>
        public string Name { get; private set; }

        /// <summary>Gets the company's street.</summary>
        public string Street { get; private set; }

        /// <summary>Gets the company's zip code.</summary>
        public string ZipCode { get; private set; }

        /// <summary>Gets the company's city.</summary>
        public string City { get; private set; }

        /// <summary>Gets the company's state.</summary>
        public string State { get; private set; }

        /// <summary>Gets the company's country.</summary>
        public string Country { get; private set; }

        /// <summary>Gets the company's phone number.</summary>
        public string PhoneNumber { get; private set; }

        /// <summary>Gets the company's web site.</summary>
        public string WebSite { get; private set; }

        /// <summary>
        /// Gets whether the header has nothing to show.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(Logo) && string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(Street)
                    && string.IsNullOrEmpty(ZipCode) && string.IsNullOrEmpty(City) && string.IsNullOrEmpty(State)
                    && string.IsNullOrEmpty(Country) && string.IsNullOrEmpty(PhoneNumber) && string.IsNullOrEmpty(WebSite);
            }
        }
    }
}

using System;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

namespace JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties
{
    /// <summary>
    /// The project properties: protections, informations on project, author and company, download settings, modems and remote addresses.
    /// </summary>
    [Serializable]
    public class GlobalProperties : BaseEntity
    {
        private ProjectProtection _projectProtection = new ProjectProtection();
        private ApplicationProtection _applicationProtection = new ApplicationProtection();
        private ProjectInformations _projectInformations = new ProjectInformations();
        private UserInformations _userInformations = new UserInformations();
        private CompanyInformations _companyInformations = new CompanyInformations();
        private DownloadSettings _downloadSettings = new DownloadSettings();
        private ModemConfigurations _modemConfigurations = new ModemConfigurations();
        private RemoteAddresses _remoteIpAddresses = new RemoteAddresses();
        private bool _keepModbusParameters;
        private string _unitId;

        /// <summary>
        /// Creates the global properties of a new project.
        /// </summary>
        public GlobalProperties()
        {
        }

        /// <summary>
        /// Creates global properties that start dirty or clean, as <paramref name="isDirty"/> says.
        /// </summary>
        public GlobalProperties(bool isDirty)
        {
            IsDirty = isDirty;
        }

        /// <summary>
        /// Gets or sets the protection of the project file.
        /// </summary>
        public ProjectProtection ProjectProtection
        {
            get { return _projectProtection; }
            set
            {
                if (!Equals(_projectProtection, value))
                {
                    _projectProtection = value;
                    RaisePropertyChanged("ProjectProtection");
                }
            }
        }

        /// <summary>
        /// Gets or sets the protection of the application in the controller.
        /// </summary>
        public ApplicationProtection ApplicationProtection
        {
            get { return _applicationProtection; }
            set
            {
                if (!Equals(_applicationProtection, value))
                {
                    _applicationProtection = value;
                    RaisePropertyChanged("ApplicationProtection");
                }
            }
        }

        /// <summary>
        /// Gets or sets the informations on the project.
        /// </summary>
        public ProjectInformations ProjectInformations
        {
            get { return _projectInformations; }
            set
            {
                if (!Equals(_projectInformations, value))
                {
                    _projectInformations = value;
                    RaisePropertyChanged("ProjectInformations");
                }
            }
        }

        /// <summary>
        /// Gets or sets the informations on the author.
        /// </summary>
        public UserInformations UserInformations
        {
            get { return _userInformations; }
            set
            {
                if (!Equals(_userInformations, value))
                {
                    _userInformations = value;
                    RaisePropertyChanged("UserInformations");
                }
            }
        }

        /// <summary>
        /// Gets or sets the informations on the company.
        /// </summary>
        public CompanyInformations CompanyInformations
        {
            get { return _companyInformations; }
            set
            {
                if (!Equals(_companyInformations, value))
                {
                    _companyInformations = value;
                    RaisePropertyChanged("CompanyInformations");
                }
            }
        }

        /// <summary>
        /// Gets or sets what a download sends to the controller.
        /// </summary>
        public DownloadSettings DownloadSettings
        {
            get { return _downloadSettings; }
            set
            {
                if (!Equals(_downloadSettings, value))
                {
                    _downloadSettings = value;
                    RaisePropertyChanged("DownloadSettings");
                }
            }
        }

        /// <summary>
        /// Gets or sets the modems known by the project.
        /// </summary>
        public ModemConfigurations ModemConfigurations
        {
            get { return _modemConfigurations; }
            set
            {
                if (!Equals(_modemConfigurations, value))
                {
                    _modemConfigurations = value;
                    RaisePropertyChanged("ModemConfigurations");
                }
            }
        }

        /// <summary>
        /// Gets or sets the addresses of remote controllers.
        /// </summary>
        public RemoteAddresses RemoteIpAddresses
        {
            get { return _remoteIpAddresses; }
            set
            {
                if (!Equals(_remoteIpAddresses, value))
                {
                    _remoteIpAddresses = value;
                    RaisePropertyChanged("RemoteIpAddresses");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the Modbus parameters are kept when the controller changes.
        /// </summary>
        public bool KeepModbusParameters
        {
            get { return _keepModbusParameters; }
            set
            {
                if (_keepModbusParameters != value)
                {
                    _keepModbusParameters = value;
                    RaisePropertyChanged("KeepModbusParameters");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Modbus unit id the controller is reached under (empty: none).
        /// </summary>
        public string UnitId
        {
            get { return _unitId; }
            set
            {
                if (_unitId != value)
                {
                    _unitId = value;
                    RaisePropertyChanged("UnitId");
                }
            }
        }
    }
}

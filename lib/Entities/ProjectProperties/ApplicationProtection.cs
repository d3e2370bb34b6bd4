using System;
using System.Security;

namespace JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties
{
    /// <summary>
    /// Password protection of the application in the controller (reading and writing).
    /// </summary>
    [Serializable]
    public class ApplicationProtection : BaseEntity
    {
        private bool _active;
        private SecureString _password = new SecureString();
        private bool _downloadActive;
        private SecureString _downloadPassword = new SecureString();
        private bool _readHasBeenSet;
        private bool _writeHasBeenSet;

        /// <summary>
        /// Gets or sets whether reading the application from the controller is protected.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set
            {
                if (_active != value)
                {
                    _active = value;
                    RaisePropertyChanged("Active");
                }
            }
        }

        /// <summary>
        /// Gets or sets the password that protects reading.
        /// </summary>
        public SecureString Password
        {
            get { return _password; }
            set
            {
                if (!Equals(_password, value))
                {
                    _password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether writing the application to the controller is protected.
        /// </summary>
        public bool DownloadActive
        {
            get { return _downloadActive; }
            set
            {
                if (_downloadActive != value)
                {
                    _downloadActive = value;
                    RaisePropertyChanged("DownloadActive");
                }
            }
        }

        /// <summary>
        /// Gets or sets the password that protects writing.
        /// </summary>
        public SecureString DownloadPassword
        {
            get { return _downloadPassword; }
            set
            {
                if (!Equals(_downloadPassword, value))
                {
                    _downloadPassword = value;
                    RaisePropertyChanged("DownloadPassword");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the read password was set by the user.
        /// </summary>
        public bool ReadHasBeenSet
        {
            get { return _readHasBeenSet; }
            set
            {
                if (_readHasBeenSet != value)
                {
                    _readHasBeenSet = value;
                    RaisePropertyChanged("ReadHasBeenSet");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the write password was set by the user.
        /// </summary>
        public bool WriteHasBeenSet
        {
            get { return _writeHasBeenSet; }
            set
            {
                if (_writeHasBeenSet != value)
                {
                    _writeHasBeenSet = value;
                    RaisePropertyChanged("WriteHasBeenSet");
                }
            }
        }

        /// <summary>
        /// Gets whether both the read and the write protection were decided by the user.
        /// </summary>
        public bool HasBeenSet
        {
            get { return ReadHasBeenSet && WriteHasBeenSet; }
        }

        /// <summary>
        /// Gets whether both the read and the download protection are on.
        /// </summary>
        public bool IsWellProtected
        {
            get { return Active && DownloadActive; }
        }

        /// <summary>
        /// Pattern an application password must match: up to 32 printable ASCII characters.
        /// </summary>
        public const string PasswordApplicationRegex = "^[\\x20-\\x7E]{0,32}$";

    }
}

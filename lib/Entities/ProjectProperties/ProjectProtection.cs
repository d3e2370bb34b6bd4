using System;
using System.Security;

namespace JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties
{
    /// <summary>
    /// Password protection of the project file.
    /// </summary>
    [Serializable]
    public class ProjectProtection : BaseEntity
    {
        private bool _active;
        private SecureString _password = new SecureString();
        private SecureString _encryptionPassword = new SecureString();
        private bool _canView = true;
        private bool _checkCase = true;

        /// <summary>
        /// Gets or sets whether the project file is protected.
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
        /// Gets or sets the password of the project file.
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
        /// Gets or sets the password the project file is encrypted with.
        /// </summary>
        public SecureString EncryptionPassword
        {
            get { return _encryptionPassword; }
            set
            {
                if (!Equals(_encryptionPassword, value))
                {
                    _encryptionPassword = value;
                    RaisePropertyChanged("EncryptionPassword");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the protected project may be viewed without the password.
        /// </summary>
        public bool CanView
        {
            get { return _canView; }
            set
            {
                if (_canView != value)
                {
                    _canView = value;
                    RaisePropertyChanged("CanView");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the password is case sensitive.
        /// </summary>
        public bool CheckCase
        {
            get { return _checkCase; }
            set
            {
                if (_checkCase != value)
                {
                    _checkCase = value;
                    RaisePropertyChanged("CheckCase");
                }
            }
        }

        /// <summary>
        /// Takes the protection settings and copies of the passwords of another project.
        /// </summary>
        public void Load(ProjectProtection source)
        {
            if (source == null)
            {
                return;
            }

            Active = source.Active;
            Password = source.Password == null ? null : source.Password.Copy();
            EncryptionPassword = source.EncryptionPassword == null ? null : source.EncryptionPassword.Copy();
            CanView = source.CanView;
            CheckCase = source.CheckCase;
        }

        /// <summary>
        /// Pattern a project password must match: 1 to 32 printable ASCII characters.
        /// </summary>
        public const string PasswordRegex = "^[\\x20-\\x7E]{1,32}$";
    }
}

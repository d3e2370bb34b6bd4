/*
 * Edits the name, description and photo of a ProjectInformations entity through working copies for
 * a view to bind to. Entity changes flow in through ModelPropertyChanged, SaveCurrentViewModel
 * writes the copies back when the IDataErrorInfo checks pass, and CleanCurrentViewModel reloads
 * them and marks the view model clean. Only Name and Description have rules.
 */
using System;
using System.ComponentModel;
using System.Text;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProperties.ViewModels
{
    public class ProjectInformationsViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo
    {
        private readonly ProjectInformations _projectInformations;

        #region Fields
        private string _name;
        private string _description;
        private string _photo;

        #endregion Fields

        #region Properties

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        public string Photo
        {
            get
            {
                return _photo;
            }
            set
            {
                _photo = value;
                OnPropertyChanged("Photo");
            }
        }
        #endregion Properties

        #region Constructors

        /// <summary>
        /// With a null argument no handler is attached and the fields stay null; otherwise it
        /// subscribes, then loads and marks clean.
        /// </summary>
        public ProjectInformationsViewModel(ProjectInformations projectInformations)
        {
            if (projectInformations != null)
            {
                _projectInformations = projectInformations;

                _projectInformations.PropertyChanged += ModelPropertyChanged;
                CleanCurrentViewModel();
            }
        }

        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Copies only the changed property, then calls SetClean for every property name.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                Name = _projectInformations.Name;
            }
            else if (e.PropertyName == "Description")
            {
                Description = _projectInformations.Description;
            }
            else if (e.PropertyName == "Photo")
            {
                Photo = _projectInformations.Photo;
            }

            SetClean();
        }
        #endregion Private Methods

        public bool DeepDirty
        {
            get
            {
                return Dirty;
            }
        }

        #region Public Methods

        /// <summary>
        /// Skipped entirely while Name or Description has a message; otherwise writes the three
        /// fields and marks clean without reloading.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                _projectInformations.Name = _name;
                _projectInformations.Description = _description;
                _projectInformations.Photo = _photo;
                SetClean();
            }
        }

        public void CleanCurrentViewModel()
        {
            Name = _projectInformations.Name;
            Description = _projectInformations.Description;
            Photo = _projectInformations.Photo;
            SetClean();
        }
        #endregion

        #region Validation
        /// <summary>
        /// Valid when Error is null, empty or whitespace; any concatenated message makes it
        /// invalid.
        /// </summary>
        public bool IsValid
        {
            get { return String.IsNullOrWhiteSpace(Error); }
        }
        
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Name":
                        // UTF-8 byte count equals the char count only when every character is
                        // ASCII: "Cafe" has 4 chars and 4 bytes and passes, while "Café" has 4
                        // chars and 5 bytes and gets the alphanumeric message. Null or empty
                        // passes.
                        if ((!string.IsNullOrEmpty(_name)) && (Encoding.UTF8.GetByteCount(_name) != _name.Length))
                        {
                            return LocalizationResources.lblOnlyAlphaNumericCharacter;
                        }
                        break;
                    case "Description":
                        // Length counts UTF-16 chars: 32000 passes, 32001 fails, and the message
                        // is formatted with 32000.
                        if ((!string.IsNullOrEmpty(_description)) && (_description.Length > 32000))
                        {
                            return String.Format(LocalizationResources.FieldCannotExceedMaxValue, 32000);
                        }
                        break;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Only Name and Description are checked; Photo is never validated.
        /// </summary>
        public string Error
        {
            get { return this["Name"] + this["Description"]; }
        }
        #endregion

    }
}

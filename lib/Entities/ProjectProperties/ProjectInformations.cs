using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties
{
    /// <summary>
    /// Descriptive informations of the project.
    /// </summary>
    [Serializable]
    public class ProjectInformations : BaseEntity
    {
        private string _name;
        private string _description;
        private string _photo;

        /// <summary>
        /// Gets or sets the project title.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (!Equals(_name, value))
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets the project description.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                if (!Equals(_description, value))
                {
                    _description = value;
                    RaisePropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Gets or sets the picture of the project (path or encoded image).
        /// </summary>
        public string Photo
        {
            get { return _photo; }
            set
            {
                if (!Equals(_photo, value))
                {
                    _photo = value;
                    RaisePropertyChanged("Photo");
                }
            }
        }

        /// <summary>
        /// Takes the project information of another project, photo included.
        /// </summary>
        public void Load(ProjectInformations source)
        {
            if (source == null)
            {
                return;
            }

            Name = source.Name;
            Description = source.Description;
            Photo = source.Photo;
        }

        /// <summary>
        /// Takes the project information of another project, except its photo.
        /// </summary>
        public void LoadWithoutImage(ProjectInformations source)
        {
            if (source == null)
            {
                return;
            }

            Name = source.Name;
            Description = source.Description;
        }
    }
}

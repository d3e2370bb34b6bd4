using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// A project: its software configuration (program, tasks, memory objects), hardware
    /// configuration (controller and modules), global properties and display configuration, with
    /// its file, build and dirty state. The context keeps one instance; opening another project
    /// loads the other descriptor's content into it (<see cref="Load"/>), so subscribers stay.
    /// </summary>
    [Serializable]
    [XmlRoot("Project")]
    public class ProjectDescriptor : BaseEntity
    {
        #region Fields

        private string _name;
        private string _fullName;
        private Guid _projectId = Guid.NewGuid();
        private ManagementLevel _managementLevel;
        private SoftwareConfiguration _softwareConfiguration = new SoftwareConfiguration();
        private HardwareConfiguration _hardwareConfiguration = new HardwareConfiguration();
        private GlobalProperties _globalProperties = new GlobalProperties();
        private KP_Application _displayConfiguration;
        private DisplayUserLabelsConfiguration _displayUserLabelsConfiguration = new DisplayUserLabelsConfiguration();
        private ReportConfiguration _reportConfiguration = new ReportConfiguration();
        private uint _signature;
        private long _metadataChecksum;
        private long _metadataProgramChecksum;
        private bool _isBuilt;
        private DateTime _lastBuildDateTime;
        private bool _isPasswordLocked;
        private bool _isDefaultProject;
        private bool _isTemplateProject;
        private bool _isReadOnly;
        private bool _hasOnlineChange;
        private bool _onlineChangeSentNotBackup;
        private bool _includeMetadata;
        private bool _fromTwidoFile;
        private string _hardwareNameError;
        private FileStream _reservedFile;
        private bool _isReservationFailed;

        #endregion

        #region Events

        /// <summary>Raised before another project is loaded into this descriptor.</summary>
        public event EventHandler<ProjectLoadedEventArgs> NewProjectLoading;

        /// <summary>Raised after another project was loaded into this descriptor.</summary>
        public event EventHandler<ProjectLoadedEventArgs> NewProjectLoaded;

        /// <summary>Raised before the current project is reloaded (its configuration replaced in place).</summary>
        public event EventHandler<ProjectLoadedEventArgs> NewProjectReLoading;

        /// <summary>Raised after the current project was reloaded.</summary>
        public event EventHandler<ProjectLoadedEventArgs> NewProjectReLoaded;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty project (used by the serializer).
        /// </summary>
        public ProjectDescriptor()
            : this(false)
        {
        }

        /// <summary>
        /// Creates an empty project; <paramref name="isDefaultProject"/> marks the untouched
        /// project the application starts with.
        /// </summary>
        public ProjectDescriptor(bool isDefaultProject)
        {
            _isDefaultProject = isDefaultProject;
        }

        /// <summary>
        /// Creates an empty project with the given name.
        /// </summary>
        public ProjectDescriptor(string name, bool isDefaultProject)
            : this(isDefaultProject)
        {
            _name = name;
        }

        #endregion

        #region Persisted properties

        /// <summary>Gets or sets the project name.</summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>Gets or sets the identity of the project (copy/paste between projects checks it).</summary>
        public Guid ProjectId
        {
            get { return _projectId; }
            set { _projectId = value; }
        }

        /// <summary>Gets or sets the functional level of the project.</summary>
        public ManagementLevel ManagementLevel
        {
            get { return _managementLevel; }
            set
            {
                if (_managementLevel != value)
                {
                    _managementLevel = value;
                    RaisePropertyChanged("ManagementLevel");
                }
            }
        }

        /// <summary>Gets or sets the program, tasks and memory objects.</summary>
        public SoftwareConfiguration SoftwareConfiguration
        {
            get { return _softwareConfiguration; }
            set
            {
                if (_softwareConfiguration != value)
                {
                    _softwareConfiguration = value;
                    RaisePropertyChanged("SoftwareConfiguration");
                }
            }
        }

        /// <summary>Gets or sets the controller and its modules.</summary>
        public HardwareConfiguration HardwareConfiguration
        {
            get { return _hardwareConfiguration; }
            set
            {
                if (_hardwareConfiguration != value)
                {
                    _hardwareConfiguration = value;
                    RaisePropertyChanged("HardwareConfiguration");
                }
            }
        }

        /// <summary>Gets or sets the project properties (protection, informations, download settings).</summary>
        public GlobalProperties GlobalProperties
        {
            get { return _globalProperties; }
            set
            {
                if (_globalProperties != value)
                {
                    _globalProperties = value;
                    RaisePropertyChanged("GlobalProperties");
                }
            }
        }

        /// <summary>Gets or sets the configuration of the remote display.</summary>
        public KP_Application DisplayConfiguration
        {
            get { return _displayConfiguration; }
            set
            {
                if (_displayConfiguration != value)
                {
                    _displayConfiguration = value;
                    RaisePropertyChanged("DisplayConfiguration");
                }
            }
        }

        /// <summary>Gets or sets the user labels of the display.</summary>
        public DisplayUserLabelsConfiguration DisplayUserLabelsConfiguration
        {
            get { return _displayUserLabelsConfiguration; }
            set
            {
                if (_displayUserLabelsConfiguration != value)
                {
                    _displayUserLabelsConfiguration = value;
                    RaisePropertyChanged("DisplayUserLabelsConfiguration");
                }
            }
        }

        /// <summary>Gets or sets the report configuration.</summary>
        public ReportConfiguration ReportConfiguration
        {
            get { return _reportConfiguration; }
            set
            {
                if (_reportConfiguration != value)
                {
                    _reportConfiguration = value;
                    RaisePropertyChanged("ReportConfiguration");
                }
            }
        }

        /// <summary>Gets or sets the application signature read from the controller or the file.</summary>
        public uint Signature
        {
            get { return _signature; }
            set { _signature = value; }
        }

        /// <summary>Gets or sets the checksum of the metadata last sent to the controller.</summary>
        public long MetadataChecksum
        {
            get { return _metadataChecksum; }
            set { _metadataChecksum = value; }
        }

        /// <summary>Gets or sets the checksum of the program metadata last sent to the controller.</summary>
        public long MetadataProgramChecksum
        {
            get { return _metadataProgramChecksum; }
            set { _metadataProgramChecksum = value; }
        }

        /// <summary>Gets or sets when the project was last built.</summary>
        public DateTime LastBuildDateTime
        {
            get { return _lastBuildDateTime; }
            set { _lastBuildDateTime = value; }
        }

        #endregion

        #region State (not persisted)

        /// <summary>Gets or sets the full path of the project file.</summary>
        [XmlIgnore]
        public string FullName
        {
            get { return _fullName; }
            set
            {
                if (_fullName != value)
                {
                    _fullName = value;
                    RaisePropertyChanged("FullName", false, true);
                }
            }
        }

        /// <summary>Gets or sets whether the project changed since it was saved (the dirty service keeps it).</summary>
        [XmlIgnore]
        public override bool IsDirty
        {
            get { return base.IsDirty; }
            set { base.IsDirty = value; }
        }

        /// <summary>Gets whether the project is built.</summary>
        [XmlIgnore]
        public bool IsBuilt
        {
            get { return _isBuilt; }
            private set
            {
                if (_isBuilt != value)
                {
                    _isBuilt = value;
                    RaisePropertyChanged("IsBuilt", false, true);
                }
            }
        }

        /// <summary>Gets or sets whether the project is protected by a password not yet given.</summary>
        [XmlIgnore]
        public bool IsPasswordLocked
        {
            get { return _isPasswordLocked; }
            set
            {
                if (_isPasswordLocked != value)
                {
                    _isPasswordLocked = value;
                    RaisePropertyChanged("IsPasswordLocked", false, true);
                }
            }
        }

        /// <summary>Gets or sets whether this is the untouched project the application starts with.</summary>
        [XmlIgnore]
        public bool IsDefaultProject
        {
            get { return _isDefaultProject; }
            set { _isDefaultProject = value; }
        }

        /// <summary>Gets or sets whether the project was opened from a template.</summary>
        [XmlIgnore]
        public bool IsTemplateProject
        {
            get { return _isTemplateProject; }
            set { _isTemplateProject = value; }
        }

        /// <summary>Gets or sets whether the project file is read-only.</summary>
        [XmlIgnore]
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { _isReadOnly = value; }
        }

        /// <summary>Gets or sets whether online changes were made since the last download.</summary>
        [XmlIgnore]
        public bool HasOnlineChange
        {
            get { return _hasOnlineChange; }
            set
            {
                if (_hasOnlineChange != value)
                {
                    _hasOnlineChange = value;
                    RaisePropertyChanged("HasOnlineChange", false, true);
                }
            }
        }

        /// <summary>Gets or sets whether online changes were sent and not yet backed up in the controller.</summary>
        [XmlIgnore]
        public bool OnlineChangeSentNotBackup
        {
            get { return _onlineChangeSentNotBackup; }
            set { _onlineChangeSentNotBackup = value; }
        }

        /// <summary>Gets or sets whether the next download includes the metadata.</summary>
        [XmlIgnore]
        public bool IncludeMetadata
        {
            get { return _includeMetadata; }
            set { _includeMetadata = value; }
        }

        /// <summary>Gets or sets whether the project was converted from a Twido file.</summary>
        [XmlIgnore]
        public bool FromTwidoFile
        {
            get { return _fromTwidoFile; }
            set { _fromTwidoFile = value; }
        }

        /// <summary>Gets or sets the error met on the hardware reference when the project was opened.</summary>
        [XmlIgnore]
        public string HardwareNameError
        {
            get { return _hardwareNameError; }
            set { _hardwareNameError = value; }
        }

        /// <summary>Gets the stream that holds the project file reserved, or null.</summary>
        [XmlIgnore]
        public FileStream ReservedFile
        {
            get { return _reservedFile; }
        }

        /// <summary>Gets whether the last reservation of the project file failed.</summary>
        [XmlIgnore]
        public bool IsReservationFailed
        {
            get { return _isReservationFailed; }
        }

        #endregion

        #region Dirty state

        /// <summary>
        /// Marks the project changed whatever its entities say.
        /// </summary>
        public void ForceDirty()
        {
            MarkDirty();
            IsDirty = true;
        }

        /// <summary>
        /// Clears the dirty flags of the whole project.
        /// </summary>
        public override void SetDeepClean()
        {
            base.SetDeepClean();
            IsDirty = false;
        }

        /// <summary>
        /// Clears the local dirty flags of the whole project.
        /// </summary>
        public override void SetLocalDeepClean()
        {
            base.SetLocalDeepClean();
            IsLocalDirty = false;
        }

        #endregion

        #region Build state

        /// <summary>
        /// Sets whether the project is built; a build records its time.
        /// </summary>
        public void SetIsBuild(bool isBuilt)
        {
            if (isBuilt)
            {
                _lastBuildDateTime = DateTime.Now;
            }

            IsBuilt = isBuilt;
        }

        /// <summary>
        /// Marks the project as not built.
        /// </summary>
        public void UnSetIsBuild()
        {
            IsBuilt = false;
        }

        #endregion

        #region File reservation

        /// <summary>
        /// Keeps the project file open so no other instance writes it; records a failure.
        /// </summary>
        public void ReserveProject(string fullName)
        {
            ReleaseProject();
            _isReservationFailed = false;
            if (string.IsNullOrEmpty(fullName) || !File.Exists(fullName))
            {
                return;
            }

            try
            {
                _reservedFile = new FileStream(fullName, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (IOException)
            {
                _isReservationFailed = true;
            }
            catch (UnauthorizedAccessException)
            {
                _isReservationFailed = true;
            }
        }

        /// <summary>
        /// Lets the project file go.
        /// </summary>
        public void ReleaseProject()
        {
            if (_reservedFile != null)
            {
                _reservedFile.Dispose();
                _reservedFile = null;
            }
        }

        #endregion

        #region Loading

        /// <summary>
        /// Loads the content of <paramref name="project"/> into this project (its software and hardware
        /// configuration objects stay, see <see cref="LoadInPlace"/>), raising NewProjectLoading before
        /// and NewProjectLoaded after.
        /// </summary>
        public void Load(ProjectDescriptor project)
        {
            var args = new ProjectLoadedEventArgs { FromTwidoFile = project != null && project.FromTwidoFile };
            RaiseEvent(NewProjectLoading, args);
            CopyFrom(project);
            RaiseEvent(NewProjectLoaded, args);
        }

        /// <summary>
        /// Loads a project read back from the controller; <paramref name="postLoad"/> completes it
        /// (motion task tables) once loaded.
        /// </summary>
        public void LoadAfterUpload(ProjectDescriptor project, Action<ProjectDescriptor> postLoad, bool fromReadImage)
        {
            var args = new ProjectLoadedEventArgs { FromUpload = true };
            RaiseEvent(NewProjectLoading, args);
            CopyFrom(project);
            if (postLoad != null)
            {
                postLoad(this);
            }

            RaiseEvent(NewProjectLoaded, args);
        }

        /// <summary>
        /// Tells the subscribers that the configuration is about to be replaced in place.
        /// </summary>
        public void RaiseNewProjectReLoading()
        {
            RaiseEvent(NewProjectReLoading, new ProjectLoadedEventArgs());
        }

        /// <summary>
        /// Tells the subscribers that the configuration was replaced in place.
        /// </summary>
        public void RaiseNewProjectReLoaded()
        {
            RaiseNewProjectReLoaded(false);
        }

        /// <summary>
        /// Tells the subscribers that the configuration was replaced in place;
        /// <paramref name="fromUpload"/> tells whether it came from the controller.
        /// </summary>
        public void RaiseNewProjectReLoaded(bool fromUpload)
        {
            RaiseEvent(NewProjectReLoaded, new ProjectLoadedEventArgs { FromUpload = fromUpload });
        }

        private void RaiseEvent(EventHandler<ProjectLoadedEventArgs> handler, ProjectLoadedEventArgs args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void CopyFrom(ProjectDescriptor project)
        {
            if (project == null || ReferenceEquals(project, this))
            {
                return;
            }

            _name = project._name;
            _fullName = project._fullName;
            _projectId = project._projectId;
            _managementLevel = project._managementLevel;
            // Hardware first: what reacts to a controller change (schedule blocks without RTC) then
            // acts on the outgoing software, not on the one loaded.
            LoadInPlace(_hardwareConfiguration, project._hardwareConfiguration ?? new HardwareConfiguration());
            LoadInPlace(_softwareConfiguration, project._softwareConfiguration ?? new SoftwareConfiguration());
            LoadInPlace(_globalProperties, project._globalProperties ?? new GlobalProperties());
            _displayConfiguration = project._displayConfiguration;
            _displayUserLabelsConfiguration = project._displayUserLabelsConfiguration;
            _reportConfiguration = project._reportConfiguration;
            _signature = project._signature;
            _metadataChecksum = project._metadataChecksum;
            _metadataProgramChecksum = project._metadataProgramChecksum;
            _lastBuildDateTime = project._lastBuildDateTime;
            _isBuilt = project._isBuilt;
            _isPasswordLocked = project._isPasswordLocked;
            _isDefaultProject = project._isDefaultProject;
            _isTemplateProject = project._isTemplateProject;
            _isReadOnly = project._isReadOnly;
            _hasOnlineChange = project._hasOnlineChange;
            _onlineChangeSentNotBackup = project._onlineChangeSentNotBackup;
            _includeMetadata = project._includeMetadata;
            _fromTwidoFile = project._fromTwidoFile;
            _hardwareNameError = project._hardwareNameError;

            foreach (string name in new[] { "Name", "FullName", "ManagementLevel", "SoftwareConfiguration", "HardwareConfiguration", "GlobalProperties", "DisplayConfiguration", "IsBuilt", "IsPasswordLocked" })
            {
                OnPropertyChanged(name);
            }
        }

        /// <summary>
        /// Loads the serialized properties of <paramref name="source"/> into <paramref name="target"/>:
        /// its lists are refilled and its child entities of the same type loaded in turn, so what
        /// subscribed to them once (task settings, watch lists, controller, pulse outputs) sees the
        /// loaded project.
        /// </summary>
        private static void LoadInPlace(object target, object source)
        {
            foreach (PropertyInfo property in BaseEntity.SerializedProperties(target.GetType()))
            {
                object current = property.GetValue(target, null);
                object value = property.GetValue(source, null);
                if (ReferenceEquals(current, value))
                {
                    continue;
                }

                var list = current as IList;
                if (list != null && !list.IsFixedSize && value is IEnumerable)
                {
                    var items = ((IEnumerable)value).Cast<object>().ToList();
                    list.Clear();
                    items.ForEach(item => list.Add(item));
                }
                else if (value != null && current != null && current.GetType() == value.GetType() && (current is BaseEntity || current is EntityId))
                {
                    LoadInPlace(current, value);
                }
                else
                {
                    property.SetValue(target, value, null);
                }
            }
        }

        #endregion

        #region Program helpers

        /// <summary>
        /// Gets the index a user function block POU coming from another project takes here: its
        /// own index when free, else the next free one.
        /// </summary>
        public int GetNewUserFunctionBlockPouIndex(UserFunctionBlockPou pou)
        {
            var used = SoftwareConfiguration.UserFunctionBlockPous.Where(p => !ReferenceEquals(p, pou)).Select(p => p.UdfbPouIndex).ToList();
            if (pou != null && !used.Contains(pou.UdfbPouIndex))
            {
                return pou.UdfbPouIndex;
            }

            return used.Count == 0 ? 0 : used.Max() + 1;
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// The display application of a project: its pages and their screens, the general settings
    /// (formats, password, function keys, home page) and the application-level actions.
    /// </summary>
    [Serializable]
    public class KP_Application : BaseEntity
    {
        private ObservableCollection<KP_Page> _pages = new ObservableCollection<KP_Page>();
        private List<KP_Action> _actions = new List<KP_Action>();
        private ObservableCollection<KP_Alarm> _alarmBits = new ObservableCollection<KP_Alarm>();
        private ScreenDefinition _screenDefinitionFile = new ScreenDefinition();

        /// <summary>
        /// Gets or sets the pages.
        /// </summary>
        public ObservableCollection<KP_Page> Pages
        {
            get { return _pages; }
            set { _pages = value ?? new ObservableCollection<KP_Page>(); }
        }

        /// <summary>
        /// Gets or sets the application-level actions.
        /// </summary>
        public List<KP_Action> Actions
        {
            get { return _actions; }
            set { _actions = value ?? new List<KP_Action>(); }
        }

        /// <summary>
        /// Gets or sets the alarms.
        /// </summary>
        public ObservableCollection<KP_Alarm> AlarmBits
        {
            get { return _alarmBits; }
            set { _alarmBits = value ?? new ObservableCollection<KP_Alarm>(); }
        }

        /// <summary>
        /// Gets or sets the screens drawn behind the pages.
        /// </summary>
        public ScreenDefinition ScreenDefinitionFile
        {
            get { return _screenDefinitionFile; }
            set { _screenDefinitionFile = value ?? new ScreenDefinition(); }
        }

        /// <summary>
        /// Gets or sets the date format.
        /// </summary>
        public DateFormat DateFormat { get; set; }

        /// <summary>
        /// Gets or sets the time format.
        /// </summary>
        public TimeFormat TimeFormat { get; set; }

        /// <summary>
        /// Gets or sets the password of the setup application.
        /// </summary>
        public ushort Password { get; set; }

        /// <summary>
        /// Gets or sets whether the setup application asks the password.
        /// </summary>
        public bool IsSetupAppProtected { get; set; }

        /// <summary>
        /// Gets or sets the page opened by the F1 key.
        /// </summary>
        public string F1Key { get; set; }

        /// <summary>
        /// Gets or sets the page opened by the F2 key.
        /// </summary>
        public string F2Key { get; set; }

        /// <summary>
        /// Gets or sets the index of the home page in Pages.
        /// </summary>
        public byte HomePageIndex { get; set; }

        /// <summary>
        /// Gets or sets whether the user labels are multilingual (1) or not (0).
        /// </summary>
        public byte MultilingualSupport { get; set; }

        /// <summary>
        /// Gets or sets the two-letter language of the application.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Gets or sets the version of the labels file.
        /// </summary>
        public int LabelVersion { get; set; }

        /// <summary>
        /// Marks the application, and so the project, as changed.
        /// </summary>
        public void ForceDirtyIfNeeded()
        {
            RaisePropertyChanged("DisplayConfiguration");
        }

        /// <summary>
        /// Loads the application from the three display buffers read from the controller (each with its length).
        /// The layout of these buffers is written by the controller's code generator and is described in none
        /// of the project's files, so it can't be read here: the call fails instead of loading a guess.
        /// </summary>
        public void LoadFromBuffer(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.ManagementLevel managementLevel,
            byte[] firstBuffer, uint firstLength, byte[] secondBuffer, uint secondLength, byte[] thirdBuffer, uint thirdLength)
        {
            throw new NotSupportedException("The layout of the controller's display buffers is not known.");
        }
    }
}

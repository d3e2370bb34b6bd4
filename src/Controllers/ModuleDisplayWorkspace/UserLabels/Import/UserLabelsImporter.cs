/*
 * Shared base for user label importers, mirroring the exporter: it owns an open-file dialog for
 * subclasses to show, holds the configuration to import into, and offers an Import overload that
 * covers every language.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;
using Microsoft.Win32;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Import
{
    internal abstract class UserLabelsImporter
    {
        #region Constructors

        private UserLabelsImporter()
        {
            // Importing reads an existing file, so the dialog accepts a choice only when both the
            // file and its folder exist.
            OpenFileDialog = new OpenFileDialog
                      {
                          CheckFileExists = true,
                          CheckPathExists = true,
                      };
        }

        public UserLabelsImporter(DisplayUserLabelsConfiguration userLabelsConfiguration)
            : this()
        {
            CurrentUserLabelsConfiguration = userLabelsConfiguration;
        }

        #endregion

        #region Protected properties

        protected DisplayUserLabelsConfiguration CurrentUserLabelsConfiguration { get; private set; }
        protected OpenFileDialog OpenFileDialog { get; private set; }

        #endregion

        #region Protected methods

        protected bool? ShowFileDialog()
        {
            return OpenFileDialog.ShowDialog();
        }

        #endregion

        #region Public methods

        public virtual bool Import()
        {
            // Enum.GetValues returns the enum's own array type, so this passes every defined
            // language code to the abstract overload.
            var languageCodes = System.Enum.GetValues(typeof(UserLabelLanguageCode)) as UserLabelLanguageCode[];
            return Import(languageCodes);
        }

        public abstract bool Import(UserLabelLanguageCode[] languageCodes);

        #endregion
    }
}

/*
 * Shared base for user label exporters: it owns a save-file dialog that subclasses configure and
 * show, holds the configuration to export, and offers an Export overload that covers every
 * language.
 */
using System;
using System.Linq.Expressions;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;
using Microsoft.Win32;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Export
{
    internal abstract class UserLabelsExporter
    {
        #region Constructors

        private UserLabelsExporter()
        {
            // Saving may create a new file, so only the target folder has to exist.
            SaveFileDialog = new SaveFileDialog
            {
                CheckFileExists = false,
                CheckPathExists = true,
            };
        }

        /// <summary>
        /// Every instance runs the private constructor first, so SaveFileDialog is never null in
        /// subclasses.
        /// </summary>
        public UserLabelsExporter(DisplayUserLabelsConfiguration userLabelsConfiguration)
            : this()
        {
            UserLabelsConfiguration = userLabelsConfiguration;
        }

        #endregion

        #region Protected properties

        protected DisplayUserLabelsConfiguration UserLabelsConfiguration { get; private set; }
        protected SaveFileDialog SaveFileDialog { get; private set; }

        #endregion

        #region Protected methods

        protected bool? ShowFileDialog()
        {
            return SaveFileDialog.ShowDialog();
        }

        #endregion

        #region Public methods

        public virtual bool Export()
        {
            // Enum.GetValues returns an array of the enum's own type, so the cast yields every
            // defined language code.
            var languageCodes = System.Enum.GetValues(typeof(UserLabelLanguageCode)) as UserLabelLanguageCode[];
            return Export(languageCodes);
        }

        public abstract bool Export(UserLabelLanguageCode[] languageCodes);

        #endregion
    }
}

using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;
using Microsoft.Practices.Prism.Events;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events
{
    /// <summary>
    /// An event used to notify of changes in the UserLabelsTransations (XML import or export)
    /// </summary>
    public class TranslationsImportExportRequested : CompositePresentationEvent<TranslationsImportExportRequestedEventArgs>
    {
    }

    /// <summary>
    /// The arguments of the TranslationsImportExportRequested event
    /// </summary>
    public class TranslationsImportExportRequestedEventArgs
    {
        public TranslationsImportExportRequestedEventArgs(bool isImport, ImportExportFormat format, UserLabelLanguageCode[] languageCodes)
        {
            IsImport = isImport;
            Format = format;
            LanguageCodes = languageCodes;
        }

        public bool IsImport { get; private set; }
        /// <summary>
        /// Because it is derived from IsImport, a request can never be both an import and an
        /// export.
        /// </summary>
        public bool IsExport { get { return !IsImport; } }
        public ImportExportFormat Format { get; private set; }
        /// <summary>
        /// The array is kept as passed and not copied, so later changes by the sender show up here.
        /// </summary>
        public UserLabelLanguageCode[] LanguageCodes { get; private set; }
    }
}

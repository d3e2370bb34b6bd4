/*
 * Names the shared commands for pages, general properties and translation import or export, which
 * are split by all languages or a single language and by Xml or Xsl.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum
{
    public enum SharedCommandType
    {
        AddPage,
        DeletePage,
        AskPageList,
        GeneralProperties,
        ExportPage,
        ImportPage,
        ExportAllTranslationsToXml,
        ExportAllTranslationsToXsl,
        ExportSingleLanguageTranslationsToXml,
        ExportSingleLanguageTranslationsToXsl,
        ImportAllTranslationsToXml,
        ImportAllTranslationsToXsl,
        ImportSingleLanguageTranslationsToXml,
        ImportSingleLanguageTranslationsToXsl,
        ImportExportTranslations,
    }
}

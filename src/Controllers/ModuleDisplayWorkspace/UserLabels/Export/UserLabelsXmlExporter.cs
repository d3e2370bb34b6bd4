/*
 * Exports the user label translations to an XML file. After the user confirms a target, it builds
 * a data set for the requested languages and writes its data there. It returns false on cancel, on
 * an empty file name or on any exception.
 */
using System.Linq.Expressions;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;
using System.Data;
using Microsoft.Win32;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Export
{
    internal class UserLabelsXmlExporter : UserLabelsExporter
    {
        #region Constructors

        public UserLabelsXmlExporter(DisplayUserLabelsConfiguration userLabelsConfiguration)
            : base(userLabelsConfiguration)
        {
            
            SaveFileDialog.FileName = string.Format("{0}_DisplayTranslations", SoMachineBasicContext.Instance.CurrentProject.Name);
            // The default file name is the project name followed by "_DisplayTranslations", the
            // same as the Excel exporter.
            SaveFileDialog.Filter = "XML |*.xml";
        }

        #endregion
        
        #region Overrides of UserLabelsExporter

        public override bool Export(UserLabelLanguageCode[] languageCodes)
        {
            var showFileResult = ShowFileDialog();
            if (!showFileResult.HasValue || !showFileResult.Value) 
                return false;
            
            if (string.IsNullOrEmpty(SaveFileDialog.FileName))
                return false;

            try
            {
                using (var dataSet = UserLabelsDataSet.CreateFromConfiguration(UserLabelsConfiguration, languageCodes))
                {
                    // IgnoreSchema writes only the data rows, without an inline XSD schema.
                    dataSet.WriteXml(SaveFileDialog.FileName, XmlWriteMode.IgnoreSchema);
                }   
            }
            catch
            {
                // Any failure, such as a write error, is reported only as false, and the exception
                // is dropped.
                return false;
            }

            return true;
        }

        #endregion

    }
}

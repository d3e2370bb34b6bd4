/*
 * Exports the user label translations to an Excel workbook through Office interop. After the user
 * confirms a file name, it builds a data set for the requested languages and pivots its
 * translation table so each language becomes a column and each key a row. It then writes that grid
 * into a new worksheet, saves the workbook and quits Excel. Any exception during the export makes
 * it return false.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using System.Reflection;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Export
{
    internal class UserLabelsXlsExporter : UserLabelsExporter
    {
        #region Constructors

        public UserLabelsXlsExporter(DisplayUserLabelsConfiguration userLabelsConfiguration)
            : base(userLabelsConfiguration)
        {
            
            // The default file name is the current project name followed by
            // "_DisplayTranslations".
            SaveFileDialog.FileName = string.Format("{0}_DisplayTranslations", SoMachineBasicContext.Instance.CurrentProject.Name);
            SaveFileDialog.Filter = "Excel |*.xls;*.xlsx";
        }

        #endregion
        #region Overrides of UserLabelsExporter

        public override bool Export(UserLabelLanguageCode[] languageCodes)
        {
            var showFileResult = ShowFileDialog();
            // Cancelling or closing the dialog yields false or null; both abort before Excel is
            // started.
            if (!showFileResult.HasValue || !showFileResult.Value) 
                return false;
            
            if (string.IsNullOrEmpty(SaveFileDialog.FileName))
                return false;

            try
            {
                // Do a pivot table
                using (var dataSet = UserLabelsDataSet.CreateFromConfiguration(UserLabelsConfiguration, languageCodes))
                {
                    var pivotDataTable = dataSet.Translation.ToPivotTable(
                        item => item.LanguageName,  // pivot column names
                        item => item.Key,           // pivot row keys
                        items =>                    // pivot item values
                        {
                            // A key with no entry for a language leaves that cell null; otherwise
                            // the first matching value is used.
                            if (!items.Any())
                                return null;
                            return items.First().Value;
                        });

                    // to Excel
                    var xlApp = new Microsoft.Office.Interop.Excel.Application();
                    Microsoft.Office.Interop.Excel.Workbook xlWorkBook = xlApp.Workbooks.Add(Missing.Value);



                    var e = xlWorkBook.Sheets.GetEnumerator();
                    // Deletes sheets of the new workbook while more than one remains, since a
                    // workbook must keep at least one; a fresh sheet is then added to receive the
                    // data.
                    while (e.MoveNext() && xlApp.Worksheets.Count > 1)
                    {
                        var xlWorkSheet = e.Current as Worksheet;
                        xlWorkSheet.Delete();
                    }

                    // 1 based array indexing
                    var workSheet = xlWorkBook.Sheets.Add(Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                    workSheet.Name = "Display Translations";
                    // Header row: Excel cells are 1-based, so pivot column i-1 lands in column i
                    // of row 1; for three columns that fills A1 to C1.
                    for (var i = 1; i < pivotDataTable.Columns.Count + 1; i++)
                    {
                        workSheet.Cells[1, i] = pivotDataTable.Columns[i - 1].ColumnName;
                    }
                    for (var j = 0; j < pivotDataTable.Rows.Count; j++)
                    {
                        for (var k = 0; k < pivotDataTable.Columns.Count; k++)
                        {
                            // Data starts on row 2 under the header, so pivot row 0, column 0 goes
                            // to cell [2, 1].
                            workSheet.Cells[j + 2, k + 1] = pivotDataTable.Rows[j].ItemArray[k].ToString();
                        }
                    }

                    xlWorkBook.SaveAs(SaveFileDialog.FileName, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                                      XlSaveAsAccessMode.xlNoChange, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                                      Missing.Value);
                    xlWorkBook.Close(Missing.Value, Missing.Value, Missing.Value);
                    xlApp.Quit();
                }   
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion

    }
}

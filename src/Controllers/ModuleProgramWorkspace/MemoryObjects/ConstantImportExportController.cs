/*
 * Imports and exports PLC constant words (%KW), double words (%KD) and floats (%KF) as CSV files,
 * and applies imported values, comments and symbols to the current project. The popup commands
 * reset the dialog options and open the view. The Execute commands check their CanExecute twin
 * first and throw InvalidOperationException when it returns false. Import reads the file, filters
 * its records through CheckCsvFile and CheckCsvRecord, writes each accepted value into its
 * ConstantObject, and collects the changed words for an optional online configuration push. Export
 * picks a list through GetViewModelsFromMappingType and writes it with ExportSymbolToCsv. Both
 * paths share the memory allocation view model, which is re-read whenever the workspace controller
 * replaces it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Readers;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Readers.CsvGrammar;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Writers;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.Controls.Input;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.MemoryObjects
{
    /// <summary>
    /// Implements IDataErrorInfo, but both members return empty strings, so this controller never
    /// reports a validation error to bound views.
    /// </summary>
    public class ConstantImportExportController : BaseController<IProgramWorkspaceView>, IDataErrorInfo
    {
        #region Private field(s)

        private readonly ConstantExportViewModel                 _constantExportViewModel;
        private readonly ConstantImportViewModel                 _constantImportViewModel;
        /// <summary>
        /// Not readonly: ProgramWorkspaceControllerOnPropertyChanged swaps it when the workspace
        /// publishes a new instance, so export filtering and forced-count checks use the current
        /// one.
        /// </summary>
        private MemoryAllocationViewModel                        _memoryAllocationViewModel;
        private readonly IProgramValidationService               _programValidationService;
        private readonly ProgramWorkspaceController              _programWorkspaceController;

        #endregion

        #region Public properties

        public MemoryAllocationViewModel MemoryAllocationViewModel
        {
            get { return _memoryAllocationViewModel; }
        }

        public ConstantExportViewModel ConstantExportViewModel
        {
            get { return _constantExportViewModel; }
        }

        public ConstantImportViewModel ConstantImportViewModel
        {
            get { return _constantImportViewModel; }
        }

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Takes the initial memory allocation view model from the workspace and subscribes to both
        /// the workspace's PropertyChanged and the validation service's RefreshSymbol events, so
        /// both publishers keep a reference to this instance.
        /// </summary>
        public ConstantImportExportController(ProgramWorkspaceController programWorkspaceController)
        {
            _programWorkspaceController = programWorkspaceController;
            _programWorkspaceController.PropertyChanged += ProgramWorkspaceControllerOnPropertyChanged;

            _constantExportViewModel  = new ConstantExportViewModel();
            _constantImportViewModel  = new ConstantImportViewModel();

            _memoryAllocationViewModel = _programWorkspaceController.MemoryAllocationViewModel;
            _programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
            _programValidationService.RefreshSymbol += OnProgramValidationServiceRefreshSymbol;
        }

        private void ProgramWorkspaceControllerOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "MemoryAllocationViewModel")
            {
                // The sender is cast to ProgramWorkspaceController, so the handler assumes only
                // that controller raises this event.
                _memoryAllocationViewModel = ((ProgramWorkspaceController)sender).MemoryAllocationViewModel;
            }
        }

        #endregion

        #region Public methods

        public string this[string property]
        {
            get
            {
                return string.Empty;
            }
        }

        public string Error
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Resets the import separator to semicolon every time the popup opens, so a separator
        /// chosen in an earlier session does not carry over.
        /// </summary>
        public void ImportConstantPopupCommandExecute()
        {
            if (!ImportConstantPopupCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ImportConstantPopupCommandExecute", "ImportConstantPopupCommandCanExecute"));
            }
            _constantImportViewModel.Separator = CsvSeparator.Semicolon;
            if (AttachedView != null)
            {
                AttachedView.ShowImportConstantsPopup();
            }
        }

        public bool ImportConstantPopupCommandCanExecute()
        {
            return ApplicationContext.CanEditProgram;
        }

        /// <summary>
        /// Reads the chosen file, filters the valid records, and writes each value into its
        /// constant. It records which words need an online update, optionally rebinds symbols, and
        /// then refreshes metadata, symbols and validation. Problems are collected as warnings and
        /// shown in one message, and the CSV view is closed afterwards.
        /// </summary>
        public void ImportConstantCommandExecute()
        {
            if (!ImportConstantCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ImportConstantCommandExecute", "ImportConstantCommandCanExecute"));
            }
            // Stays null when the reader is not ready, in which case nothing is imported and no
            // warning is added, but the view is still closed at the end.
            var csvFile = (CsvFile)null;
            var warningErrors = new List<string>();

            using (var csvFileReader = new CsvFileReader(_constantImportViewModel.ImportFilePath))
            {
                if (csvFileReader.IsReady)
                {
                    // The separator must be set before Read, because it decides how each line is
                    // split into fields.
                    csvFileReader.Separator = SymbolListController.CsvSeparatorToChar(_constantImportViewModel.Separator);
                    csvFile = (CsvFile)csvFileReader.Read();
                }
            }

            if (csvFile != null)
            {
                var recordsOk = new List<CsvRecord>();
                // Fills recordsOk with records that have exactly four fields and pass the address
                // and symbol checks; empty records are also accepted here and skipped later in the
                // loop.
                CheckCsvFile(csvFile, recordsOk);

                if (recordsOk.Count > 0)
                {
                    var programOptionViewModel = new ProgramOptionViewModel(true, false, false);
                    // The user's choices come back in programOptionViewModel;
                    // SymbolsOptionViewModel.IsActive later decides whether comments and symbols
                    // from the file are applied.
                    AttachedView.AskUserBeforePaste(programOptionViewModel);
                    SECursor.OverrideCursor = null;

                    // Paired with ActivateSymbolsInRungIl after the loop, so the symbol edits
                    // happen while rung IL symbol handling is switched off.
                    _programValidationService.DeactivateSymbolsInRungIl();

                    var listOfModifiedPlcObjects = new List<BasePlcObject>();
                    var containsValueError = false;
                    var containsDuplicatedSymbol = false;

                    foreach (var record in recordsOk)
                    {
                        // CheckCsvFile guaranteed four fields, so indexes 0 to 2 are address,
                        // symbol and value, and the last field is the comment.
                        var address = record.Fields[0].Value;
                        var symbol = record.Fields[1].Value;
                        var value = record.Fields[2].Value;
                        var intIndex = -1;
                        bool addressFlag;

                        // Skips empty and header rows, addresses the project does not contain, and
                        // symbols longer than 32 characters.
                        if (!SymbolListController.IsAnEmptyRecord(record) && !SymbolListController.IsAnHeader(record) && SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(address, out addressFlag) && symbol.Length <= 32)
                        {
                            // The address prefix is compared case-insensitively, and quoting picks
                            // the word format. For example, %KW3 with "AB" is an ASCII import,
                            // while %KW3 with 123 is a decimal import.
                            var wordImport = address.StartsWith("%KW", StringComparison.InvariantCultureIgnoreCase) && value.StartsWith("\"") && value.EndsWith("\"");
                            var wordDecimalImport = address.StartsWith("%KW", StringComparison.InvariantCultureIgnoreCase) && !wordImport;
                            var doubleImport = address.StartsWith("%KD", StringComparison.InvariantCultureIgnoreCase);
                            var floatImport = address.StartsWith("%KF", StringComparison.InvariantCultureIgnoreCase);

                            var plcObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(address, true, true) as ConstantObject;
                            if (plcObject != null)
                            {
                                // Captures the digits after the prefix as the constant index, so
                                // %KD10 gives 10; if nothing matches, intIndex stays -1 and that
                                // is what the memory refresh receives.
                                var constantIndexRegex = new Regex(string.Format(@"(%KW|%KF|%KD)(?<{0}>(\d+))", "constantIndex"));
                                var match = constantIndexRegex.Matches(address);
                                if (match.Count > 0)
                                {
                                    intIndex = int.Parse(match[0].Groups["constantIndex"].Value);
                                }

                                var word = plcObject as ConstantWord;
                                if (word != null)
                                {
                                    if (wordDecimalImport || wordImport)
                                    {
                                        if (wordDecimalImport)
                                        {
                                            short shortValue;
                                            // Decimal words are parsed with the current culture
                                            // and must fit a signed 16-bit value (-32768 to
                                            // 32767); anything else sets the value-error flag and
                                            // leaves the word unchanged.
                                            if (short.TryParse(value, NumberStyles.Integer, CultureInfo.CurrentCulture, out shortValue))
                                            {
                                                word.Value = shortValue;
                                                MemoryManagementHelper.RefreshMemoryAfterWordEdition(CurrentProject.SoftwareConfiguration, intIndex, true, true, true);
                                            }
                                            else
                                            {
                                                containsValueError = true;
                                            }
                                        }
                                        else
                                        {
                                            short shortValue;
                                            // Quoted values go through TryParseAsciiToDecimal,
                                            // which packs up to two characters into the 16-bit
                                            // word.
                                            if (TryParseAsciiToDecimal(value, out shortValue))
                                            {
                                                word.Value = shortValue;
                                                MemoryManagementHelper.RefreshMemoryAfterWordEdition(CurrentProject.SoftwareConfiguration, intIndex, true, true, true);
                                            }
                                            else
                                            {
                                                containsValueError = true;
                                            }
                                        }
                                    }
                                }

                                var intWord = plcObject as ConstantDoubleWord;
                                if (intWord != null && doubleImport)
                                {
                                    int intValue;
                                    // Double words use the invariant culture and must fit a signed
                                    // 32-bit int.
                                    if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
                                    {
                                        intWord.Value = intValue;
                                        MemoryManagementHelper.RefreshMemoryAfterDoubleWordEdition(CurrentProject.SoftwareConfiguration, intIndex, true, true);
                                    }
                                    else
                                    {
                                        containsValueError = true;
                                    }
                                }
                                else
                                {
                                    var floatWord = plcObject as ConstantFloat;
                                    if (floatWord != null && floatImport)
                                    {
                                        if (floatImport)
                                        {
                                            float floatValue;
                                            // Floats use invariant-culture float parsing, so 1.5
                                            // is accepted but 1,5 is not.
                                            if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
                                            {
                                                floatWord.Value = floatValue;
                                                MemoryManagementHelper.RefreshMemoryAfterMemoryFloatEdition(CurrentProject.SoftwareConfiguration, intIndex, true, true);
                                            }
                                            else
                                            {
                                                containsValueError = true;
                                                // This skips the rest of the record, so for a bad
                                                // float neither the forced-memory tracking nor the
                                                // comment and symbol below are applied.
                                                continue;
                                            }
                                        }
                                    }
                                }

                                // Collects only objects whose index is below the allocation's
                                // ForcedCount; this list is what the online configuration push
                                // receives.
                                if (MemoryAllocationViewModel.MemoryAllocationEntity != null)
                                {
                                    var modifiedObject = plcObject;
                                    var forcedCount = MemoryAllocationViewModel.MemoryAllocationEntity.ForcedCount;
                                    if (modifiedObject is ConstantDoubleWord || modifiedObject is ConstantFloat)
                                    {
                                        // A double word or float is tracked as the constant words
                                        // it covers: the word at the same index plus the next word
                                        // if it is dirty. For example, %KD4 maps to %KW4 and
                                        // possibly %KW5. First throws if the configuration has no
                                        // word at either index.
                                        modifiedObject = CurrentProject.SoftwareConfiguration.ConstantWords.First(c => c.Index == modifiedObject.Index);
                                        var nextConstantWord = CurrentProject.SoftwareConfiguration.ConstantWords.First(c => c.Index == modifiedObject.Index + 1);
                                        if (nextConstantWord.Dirty && nextConstantWord.Index < forcedCount)
                                        {
                                            listOfModifiedPlcObjects.Add(nextConstantWord);
                                        }
                                    }

                                    if (modifiedObject.Index < forcedCount)
                                    {
                                        listOfModifiedPlcObjects.Add(modifiedObject);
                                    }
                                }

                                if (programOptionViewModel.SymbolsOptionViewModel.IsActive)
                                {
                                    // With four fields this is index 3, the comment column; it
                                    // overwrites the object's comment even when the file leaves
                                    // the field empty.
                                    var commentFieldIndex = record.Fields.Count - 1;
                                    plcObject.Comment = record.Fields[commentFieldIndex].Value;

                                    // A symbol already bound to another address is moved here: it
                                    // is dissociated from the old address and associated with this
                                    // one, and the duplicate warning is raised.
                                    if (SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(symbol))
                                    {
                                        var originalAddress = SoMachineBasicContext.Instance.PlcObjects.GetAddress(symbol);
                                        if (!originalAddress.Equals(address))
                                        {
                                            containsDuplicatedSymbol = true;
                                            SoMachineBasicContext.Instance.PlcObjects.Dissociate(originalAddress, symbol);
                                            SoMachineBasicContext.Instance.PlcObjects.Associate(address, symbol, plcObject.Comment);
                                        }
                                    }
                                    else
                                    {
                                        // Both branches make the same association, so any symbol
                                        // already on this address is replaced by the file's
                                        // symbol.
                                        var plcObjectSymbol = SoMachineBasicContext.Instance.PlcObjects.GetSymbol(address);
                                        if (!string.IsNullOrEmpty(plcObjectSymbol))
                                        {
                                            SoMachineBasicContext.Instance.PlcObjects.Associate(address, symbol, plcObject.Comment);
                                        }
                                        else
                                        {
                                            SoMachineBasicContext.Instance.PlcObjects.Associate(address, symbol, plcObject.Comment);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    {
                        // Runs only when the workspace allows sending configuration changes
                        // online. The asynchronous call is made blocking by waiting on its handle
                        // before EndSetConfigurationOnline reads the result.
                        if (_programWorkspaceController.CanSendConfigurationModificationOnline())
                        {
                            var codeGeneratorService = ServiceLocator.Current.GetInstance<IAsyncCodeGeneratorService>();
                            var asyncResult = codeGeneratorService.BeginSetOnlineConfiguration(CurrentProject, listOfModifiedPlcObjects, ar => { }, null) as AsyncResultWithProgress<object>;
                            asyncResult.AsyncWaitHandle.WaitOne();
                            AsyncHelper.TestActionResult(codeGeneratorService.EndSetConfigurationOnline(asyncResult), false);
                        }
                        // These refreshes run even when no value changed, as long as at least one
                        // record passed the file check.
                        _programWorkspaceController.RaiseAnalyzeMetadatas();
                        UpdateSymbolsList();
                        _programValidationService.UpdateProgramValidation();
                        _programValidationService.ActivateSymbolsInRungIl();

                        if (containsDuplicatedSymbol)
                        {
                            warningErrors.Add(LocalizationResources.ConstantImportDuplicatedSymbolWarning);
                        }
                        if (containsValueError)
                        {
                            warningErrors.Add(LocalizationResources.ConstantImportInvalidValuesWarning);
                        }
                    }
                }
                else
                {
                    // Reached when no record passes CheckCsvFile; the warning names the file that
                    // was read.
                    warningErrors.Add(string.Format(LocalizationResources.ConstantImportNoCorrectEntry, _constantImportViewModel.ImportFilePath));
                }
            }
            if (warningErrors.Any() && AttachedView != null)
            {
                AttachedView.Display(string.Join("\n", warningErrors), LocalizationResources.Warning, InformationLevel.Warning);
            }
            AttachedView.CloseCsvView();
        }
        /// <summary>
        /// Converts a quoted ASCII string into a 16-bit value. It strips the outer characters,
        /// encodes the rest with the UI culture's ANSI code page, and combines the first byte as
        /// the high byte with the second byte as the low byte. Any further characters are ignored.
        /// </summary>
        private bool TryParseAsciiToDecimal(string asciiValue, out short decimalValue)
        {
            decimalValue = 0;
            if (asciiValue.Length >= 2)
            {
                // Strings shorter than two characters are left as they are, so no stripping
                // happens for them.
                asciiValue = asciiValue.Substring(1, asciiValue.Length - 2);
            }

            if (string.IsNullOrEmpty(asciiValue))
            {
                // An empty pair of quotes is a successful import of the value 0.
                return true;
            }

            var codedAscii = Encoding.GetEncoding(CultureInfo.CurrentUICulture.TextInfo.ANSICodePage).GetBytes(asciiValue);
            var value = 0;
            if (codedAscii.Length == 1)
            {
                // A single character becomes just its byte, so "A" gives 65.
                value += codedAscii[0];
            }
            else if (codedAscii.Length > 1)
            {
                // For example, "AB" gives 0x41 shifted left by 8, plus 0x42, which is 16706.
                value += codedAscii[0] << 8;
                value += codedAscii[1];
            }

            // The value is at most 0xFFFF, so the binary string has at most 16 digits.
            // Convert.ToInt16 with base 2 reads a 16-digit string as two's complement, so a first
            // byte of 0x80 or more gives a negative short, for example 0x8000 gives -32768.
            var result = Convert.ToString(value, 2);
            try
            {
                decimalValue = Convert.ToInt16(result, 2);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool ImportConstantCommandCanExecute()
        {
            // Also requires the import view model to report itself valid, so an unusable path or
            // option disables the command.
            return ApplicationContext.CanEditProgram && _constantImportViewModel.IsValid;
        }

        public void ChooseImportFilePathCommandExecute()
        {
            if (!ChooseImportFilePathCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ChooseImportFilePathCommandExecute", "ChooseImportFilePathCommandCanExecute"));
            }
            // A null or empty result means the dialog was cancelled, and the previous path is
            // kept.
            var filePath = AttachedView.GetFilePath(false);
            if (!string.IsNullOrEmpty(filePath))
            {
                _constantImportViewModel.ImportFilePath = filePath;
            }
        }

        public bool ChooseImportFilePathCommandCanExecute()
        {
            return (true);
        }

        /// <summary>
        /// Each opening resets the separator to semicolon and turns headers back on before the
        /// popup is shown.
        /// </summary>
        public void ExportConstantPopupCommandExecute()
        {
            if (!ExportConstantPopupCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ExportConstantPopupCommandExecute", "ExportConstantPopupCommandCanExecute"));
            }
            _constantExportViewModel.Separator = CsvSeparator.Semicolon;
            _constantExportViewModel.Headers = true;
            if (AttachedView != null)
            {
                AttachedView.ShowExportConstantsPopup();
            }
        }

        public bool ExportConstantPopupCommandCanExecute()
        {
            return ApplicationContext.CanEditProgram;
        }

        public void ExportConstantCommandExecute()
        {
            if (!ExportConstantCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ExportConstantCommandExecute", "ExportConstantCommandCanExecute"));
            }
            // Any extension the user typed is replaced with .csv, so data.txt in C:\out becomes
            // C:\out\data.csv.
            var filePath = Path.Combine(_constantExportViewModel.ExportDirectory, (Path.GetFileNameWithoutExtension(_constantExportViewModel.ExportFile) + ".csv"));
            if (FileHelper.IsFileExists(filePath))
            {
                // Overwriting needs an explicit Yes; on No nothing is written and the view stays
                // open.
                var result = AttachedView.ExecuteAndReturn(m => m.Ask("FileAlreadyExistsReplaceQuestion", "WarningPopupTitle", InformationLevel.Warning, QuestionResponses.YesNo), true);
                if (result == QuestionResponses.Yes)
                {
                    // An existing file that cannot be written is reported through the workspace
                    // view and is not exported.
                    if ((FileHelper.IsWritable(filePath)))
                    {
                        ExportSymbolToCsv(filePath);
                    }
                    else
                    {
                        _programWorkspaceController.AttachedView.Display(CommonLocalizationResources.ImpossibleSaveFileMessage, CommonLocalizationResources.ImpossibleSaveFileTitle, InformationLevel.Information);
                    }
                }
            }
            else
            {
                ExportSymbolToCsv(filePath);
            }
        }

        public bool ExportConstantCommandCanExecute()
        {
            return ApplicationContext.CanEditProgram && _constantExportViewModel.IsValid;
        }

        public void ChooseExportDirectoryCommandExecute()
        {
            if (!ChooseExportDirectoryCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ChooseExportDirectoryCommandExecute", "ChooseExportDirectoryCommandCanExecute"));
            }
            // An empty result keeps the current export directory.
            var directoryPath = AttachedView.GetDirectoryPath();
            if (!string.IsNullOrEmpty(directoryPath))
            {
                this.ConstantExportViewModel.ExportDirectory = directoryPath;
            }
        }

        public bool ChooseExportDirectoryCommandCanExecute()
        {
            return (true);
        }

        public void CloseConstantCommandExecute()
        {
            if (!CloseConstantCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "CloseConstantCommandExecute", "CloseConstantCommandCanExecute"));
            }
            AttachedView.CloseCsvView();
        }

        public bool CloseConstantCommandCanExecute()
        {
            return (true);
        }

        /// <summary>
        /// Writes the selected constants as Unicode-encoded rows of address, symbol, value and
        /// comment, with an optional localized header row, and then closes the CSV view.
        /// </summary>
        private void ExportSymbolToCsv(string filePath)
        {
            using (var writer = new CsvFileWriter(filePath, SymbolListController.CodepageToEncoding(CsvCodepage.Unicode), true))
            {
                if (writer.IsReady)
                {
                    writer.Separator = SymbolListController.CsvSeparatorToChar(_constantExportViewModel.Separator);
                    if (_constantExportViewModel.Headers)
                    {
                        writer.WriteLine(LocalizationResources.CsvAddressLabel, LocalizationResources.CsvSymbolLabel, LocalizationResources.CsvValueLabel, LocalizationResources.CsvCommentLabel);
                    }
                    // The returned sequence is filtered lazily, so each Count and ElementAt call
                    // in the loop runs the index filter again over the list.
                    var viewModels = GetViewModelsFromMappingType(_constantExportViewModel.SelectedConstObjType);
                    for (var i = 0; i < viewModels.Count(); i++)
                    {
                        var iVariable = viewModels.ElementAt(i);
                        switch (_constantExportViewModel.SelectedConstObjType)
                        {
                            case ConstantExportType.DecimalWord:
                                writer.WriteLine(iVariable.BaseObject.Address, iVariable.Symbol, iVariable.DecimalValue, iVariable.BaseObject.Comment);
                                break;
                            case ConstantExportType.AsciiWord:
                                // ASCII values are always written in double quotes, the form the
                                // import treats as ASCII. The placeholder for a value with no
                                // printable meaning becomes "", which imports back as 0.
                                writer.WriteLine(iVariable.BaseObject.Address, iVariable.Symbol, string.Format("\"{0}\"", iVariable.AsciiValue.Equals(LocalizationResources.AsciiNoMeaningString) ? string.Empty : iVariable.AsciiValue), iVariable.BaseObject.Comment);
                                break;
                            case ConstantExportType.Double:
                                writer.WriteLine(iVariable.BaseObject.Address, iVariable.Symbol, iVariable.DecimalValue, iVariable.BaseObject.Comment);
                                //associated comment variable (force a step)
                                i += 1;
                                break;
                            case ConstantExportType.Float:
                                writer.WriteLine(iVariable.BaseObject.Address, iVariable.Symbol, iVariable.FloatValue, iVariable.BaseObject.Comment);
                                //associated comment variable (force a step)
                                i += 1;
                                break;
                        }
                    }
                }
            }
            AttachedView.CloseCsvView();
        }

        /// <summary>
        /// Builds view models for one constant kind, keeping only entries below the allocation's
        /// Max. It then narrows them to the inclusive FirstIndex to LastIndex range typed in the
        /// export dialog; for example, 10 and 12 keep indexes 10, 11 and 12.
        /// </summary>
        public IEnumerable<ConstantObjectViewModel> GetViewModelsFromMappingType(ConstantExportType programTreeItemType)
        {
            var viewModels = new List<ConstantObjectViewModel>();
            switch (programTreeItemType)
            {
                case ConstantExportType.DecimalWord:
                // Decimal and ASCII exports share the same word list; only the value column
                // differs when the rows are written.
                case ConstantExportType.AsciiWord:
                    viewModels = CurrentProject.SoftwareConfiguration.ConstantWords.Where(c => c.Index < _memoryAllocationViewModel.Max)
                        .Select(constant => new ConstantWordViewModel(constant))
                        .Cast<ConstantObjectViewModel>().ToList();
                    break;
                case ConstantExportType.Double:
                    viewModels = CurrentProject.SoftwareConfiguration.ConstantDoubleWords.Where(c => c.Index < _memoryAllocationViewModel.Max)
                        .Select(constant => new ConstantDoubleWordViewModel(constant))
                        .Cast<ConstantObjectViewModel>().ToList();
                    break;
                case ConstantExportType.Float:
                    viewModels = CurrentProject.SoftwareConfiguration.ConstantMemoryFloats.Where(c => c.Index < _memoryAllocationViewModel.Max)
                        .Select(constant => new ConstantFloatViewModel(constant))
                        .Cast<ConstantObjectViewModel>().ToList();
                    break;
            }

            int firstIndex;
            int lastIndex;
            // If either bound is not an integer, the result is empty, and the export writes at
            // most the header row.
            if (!int.TryParse(_constantExportViewModel.FirstIndex, out firstIndex) || !int.TryParse(_constantExportViewModel.LastIndex, out lastIndex))
            {
                return (new List<ConstantObjectViewModel>());
            }

            return viewModels.Where(c => ((c.BaseObject.Index >= firstIndex) && (c.BaseObject.Index <= lastIndex)));
        }

        /// <summary>
        /// Rejects the first record if it is a header and validates the others individually.
        /// Headers after the first row are still checked here, and the import loop skips them.
        /// </summary>
        private void CheckCsvFile(CsvFile file, List<CsvRecord> recordsOk)
        {
            var isFirst = true;
            foreach (var record in file.Records)
            {
                if (isFirst)
                {
                    if (!SymbolListController.IsAnHeader(record) && (CheckCsvRecord(record)))
                    {
                        recordsOk.Add(record);
                    }
                    isFirst = false;
                }
                else
                {
                    if (CheckCsvRecord(record))
                    {
                        recordsOk.Add(record);
                    }
                }
            }
        }

        /// <summary>
        /// A null record counts as valid; a record without exactly four fields does not. Empty
        /// records pass without further checks. Otherwise the first field must be a constant
        /// operand, and the symbol must pass the symbol, syntax and keyword checks in that order.
        /// </summary>
        private bool CheckCsvRecord(CsvRecord record)
        {
            var result = true;
            if (record != null)
            {
                if (record.Fields.Count != 4)
                {
                    result = false;
                }
                else if (!SymbolListController.IsAnEmptyRecord(record))
                {
                    if (!OperandTypeHelpers.IsConstant(record.Fields[0].Value))
                    {
                        result = false;
                    }
                    var symbol = record.Fields[1].Value;
                    // An empty symbol skips the IsSymbol test but still goes through the syntax
                    // and keyword checks below.
                    if (!string.IsNullOrEmpty(symbol) && (!OperandTypeHelpers.IsSymbol(symbol)))
                    {
                        result = false;
                    }
                    else if (!SymbolValidationHelper.IsValidSyntaxForSymbol(symbol))
                    {
                        result = false;
                    }
                    else if (ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().IsKeyWord(symbol))
                    {
                        // is a keyword
                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Updates the symbol list.
        /// </summary>
        public void UpdateSymbolsList()
        {
            // A temporary SymbolListController with no view does the refresh and is disposed
            // straight away.
            using (var controller = new SymbolListController(null))
            {
                controller.UpdateSymbolsList();
            }
        }

        /// <summary>
        /// Raised by the validation service; besides refreshing the symbols, it notifies bindings
        /// on AnalyseMetadataSynchronization.
        /// </summary>
        private void OnProgramValidationServiceRefreshSymbol(object sender, EventArgs eventArgs)
        {
            UpdateSymbolsList();
            RaisePropertyChanged("AnalyseMetadataSynchronization");
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Writers
{
    /// <summary>
    /// Writes a text file line by line in a given encoding; what goes wrong is kept in
    /// <see cref="Results"/> instead of being thrown.
    /// </summary>
    public abstract class FileWriter : IDisposable
    {
        private readonly List<FileResult> _results = new List<FileResult>();
        private StreamWriter _writer;
        private int _line;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileWriter"/> class and opens the file.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        /// <param name="encoding">The encoding (code page) the file is written in.</param>
        /// <param name="overwrite">Whether an existing file is replaced; when false, an existing file is left alone and nothing is written.</param>
        protected FileWriter(string filePath, Encoding encoding, bool overwrite)
        {
            if (string.IsNullOrEmpty(filePath) || !FileHelper.IsValidFilePath(filePath))
            {
                AddResult(FileResultType.InvalidFilePath, LocalizationResources.CsvInvalidFilepath);
            }
            else if (filePath.Length >= FileHelper.MaxFilepath)
            {
                AddResult(FileResultType.TooLongFilePath, string.Format(LocalizationResources.CsvTooLongFilepath, FileHelper.MaxFilepath));
            }
            else if (!FileHelper.IsDirectoryExists(Path.GetDirectoryName(filePath)))
            {
                AddResult(FileResultType.DoesNotExist, LocalizationResources.CsvUnknownPath);
            }
            else if (FileHelper.IsFileExists(filePath) && !overwrite)
            {
                AddResult(FileResultType.OverwrittenFile, filePath);
            }
            else if (FileHelper.IsReadOnly(filePath))
            {
                AddResult(FileResultType.ReadOnlyFile, filePath);
            }
            else
            {
                try
                {
                    _writer = new StreamWriter(new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read), encoding ?? Encoding.Default);
                }
                catch (UnauthorizedAccessException exception)
                {
                    AddResult(FileResultType.AccessDenied, exception.Message);
                }
                catch (IOException exception)
                {
                    AddResult(FileResultType.HandleByAnotherResource, exception.Message);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the file is open and can be written.
        /// </summary>
        public bool IsReady
        {
            get { return _writer != null; }
        }

        /// <summary>
        /// Gets a value indicating whether opening or writing gave any finding.
        /// </summary>
        public bool HasResults
        {
            get { return _results.Count > 0; }
        }

        /// <summary>
        /// Gets the findings of opening and writing the file.
        /// </summary>
        public IEnumerable<FileResult> Results
        {
            get { return _results; }
        }

        /// <summary>
        /// Writes one line made of the fields.
        /// </summary>
        /// <param name="fields">The fields of the line.</param>
        public void WriteLine(params string[] fields)
        {
            if (!IsReady)
            {
                return;
            }
            _line++;
            try
            {
                _writer.WriteLine(FormatLine(fields ?? new string[0]));
            }
            catch (IOException exception)
            {
                AddResult(FileResultType.Error, exception.Message, _line);
            }
        }

        /// <summary>
        /// Closes the file.
        /// </summary>
        public void Dispose()
        {
            if (_writer != null)
            {
                try
                {
                    _writer.Dispose();
                }
                catch (IOException exception)
                {
                    AddResult(FileResultType.Error, exception.Message);
                }
                _writer = null;
            }
        }

        /// <summary>
        /// Makes the text of one line from its fields.
        /// </summary>
        /// <param name="fields">The fields of the line.</param>
        protected abstract string FormatLine(string[] fields);

        private void AddResult(FileResultType type, string message, int line = 0)
        {
            _results.Add(new FileResult(type, message, line));
        }
    }
}

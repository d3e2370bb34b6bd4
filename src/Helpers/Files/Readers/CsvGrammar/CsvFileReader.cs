using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Readers.CsvGrammar
{
    /// <summary>
    /// Reads a CSV file: records end at a line break, fields are cut at <see cref="Separator"/>, a field
    /// in double quotes may hold separators, line breaks and doubled quotes. The encoding is found from
    /// the file's byte order mark. What goes wrong is kept in <see cref="Results"/>.
    /// </summary>
    public class CsvFileReader : IDisposable
    {
        private const char Quote = '"';
        private readonly List<FileResult> _results = new List<FileResult>();
        private StringStreamReader _reader;
        private int _line = 1;
        private int _column = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvFileReader"/> class and opens the file.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        public CsvFileReader(string filePath)
        {
            Separator = ';';
            if (string.IsNullOrEmpty(filePath) || !FileHelper.IsValidFilePath(filePath))
            {
                _results.Add(new FileResult(FileResultType.InvalidFilePath, LocalizationResources.CsvInvalidFilepath));
            }
            else if (filePath.Length >= FileHelper.MaxFilepath)
            {
                _results.Add(new FileResult(FileResultType.TooLongFilePath, string.Format(LocalizationResources.CsvTooLongFilepath, FileHelper.MaxFilepath)));
            }
            else if (!FileHelper.IsFileExists(filePath))
            {
                _results.Add(new FileResult(FileResultType.DoesNotExist, LocalizationResources.CsvUnknownFilepath));
            }
            else
            {
                try
                {
                    _reader = new StringStreamReader(filePath);
                }
                catch (UnauthorizedAccessException exception)
                {
                    _results.Add(new FileResult(FileResultType.AccessDenied, exception.Message));
                }
                catch (IOException exception)
                {
                    _results.Add(new FileResult(FileResultType.HandleByAnotherResource, exception.Message));
                }
            }
        }

        /// <summary>
        /// Gets or sets the character between two fields.
        /// </summary>
        public char Separator { get; set; }

        /// <summary>
        /// Gets a value indicating whether the file is open and can be read.
        /// </summary>
        public bool IsReady
        {
            get { return _reader != null; }
        }

        /// <summary>
        /// Gets a value indicating whether opening or reading gave any finding.
        /// </summary>
        public bool HasResults
        {
            get { return _results.Count > 0; }
        }

        /// <summary>
        /// Gets the findings of opening and reading the file.
        /// </summary>
        public IEnumerable<FileResult> Results
        {
            get { return _results; }
        }

        /// <summary>
        /// Reads the whole file and returns it as a <see cref="CsvFile"/> (null when the file isn't open).
        /// </summary>
        public object Read()
        {
            if (!IsReady)
            {
                return null;
            }
            var file = new CsvFile();
            while (_reader.Peek() != -1)
            {
                if (IsLineBreak(_reader.Peek()))
                {
                    // A blank line holds no record.
                    ReadLineBreak();
                    continue;
                }
                file.Records.Add(ReadRecord());
            }
            return file;
        }

        /// <summary>
        /// Closes the file.
        /// </summary>
        public void Dispose()
        {
            if (_reader != null)
            {
                _reader.Dispose();
                _reader = null;
            }
        }

        private CsvRecord ReadRecord()
        {
            var record = new CsvRecord(_line);
            while (true)
            {
                record.Fields.Add(ReadField());
                var next = _reader.Peek();
                if (next == Separator)
                {
                    ReadChar();
                    continue;
                }
                if (IsLineBreak(next))
                {
                    ReadLineBreak();
                }
                return record;
            }
        }

        private CsvField ReadField()
        {
            var position = _column;
            var value = new StringBuilder();
            if (_reader.Peek() == Quote)
            {
                var line = _line;
                ReadChar();
                while (true)
                {
                    var next = _reader.Peek();
                    if (next == -1)
                    {
                        _results.Add(new FileResult(FileResultType.Error, "The closing double quote of the field is missing.", line, position));
                        break;
                    }
                    if (next == Quote)
                    {
                        ReadChar();
                        if (_reader.Peek() != Quote)
                        {
                            break;
                        }
                        ReadChar();
                        value.Append(Quote);
                    }
                    else if (IsLineBreak(next))
                    {
                        value.Append(ReadLineBreak());
                    }
                    else
                    {
                        value.Append((char)ReadChar());
                    }
                }
                if (_reader.Peek() != -1 && _reader.Peek() != Separator && !IsLineBreak(_reader.Peek()))
                {
                    _results.Add(new FileResult(FileResultType.Error, "A separator or a line break must follow the closing double quote.", _line, _column));
                }
            }
            // Text after a closing quote is kept, as is any unquoted text.
            while (_reader.Peek() != -1 && _reader.Peek() != Separator && !IsLineBreak(_reader.Peek()))
            {
                value.Append((char)ReadChar());
            }
            return new CsvField(value.ToString(), position);
        }

        private static bool IsLineBreak(int character)
        {
            return character == '\r' || character == '\n';
        }

        private int ReadChar()
        {
            _column++;
            return _reader.Read();
        }

        private string ReadLineBreak()
        {
            var first = _reader.Read();
            if (first == '\r' && _reader.Peek() == '\n')
            {
                _reader.Read();
            }
            _line++;
            _column = 1;
            return Environment.NewLine;
        }
    }
}

/*
 * Wraps a help file path and a display title: the constructor resolves the path once through
 * FileInfo and keeps only the bare file name and the absolute path, exposing them read-only.
 */
using System.IO;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main
{
    public class HelpInformation
    {
        private readonly string _title;
        private readonly string _fileName;
        private readonly string _fileFullName;

        public string Title
        {
            get { return _title; }
        }
        public string FileName
        {
            get { return _fileName; }
        }

        public string FileFullName
        {
            get { return _fileFullName; }
        }

        public HelpInformation(string fileName, string title)
        {
            // Get file info
            var fileInfo = new FileInfo(fileName);
            _fileName = fileInfo.Name;
            _fileFullName = fileInfo.FullName;
            // A null or empty title falls back to the bare file name.
            _title = string.IsNullOrEmpty(title) ? _fileName : title;
        }
    }
}

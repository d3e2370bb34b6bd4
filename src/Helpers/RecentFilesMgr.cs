using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// The list of recently opened project files (most recent first), kept in RecentFiles.txt in the application data folder.
    /// </summary>
    public sealed class RecentFilesMgr
    {
        /// <summary>
        /// Number of files kept in the list.
        /// </summary>
        private const int MaxFiles = 10;

        private static readonly RecentFilesMgr _instance = new RecentFilesMgr();

        private readonly List<FileInfo> _files = new List<FileInfo>();

        private RecentFilesMgr()
        {
        }

        /// <summary>
        /// Gets the manager.
        /// </summary>
        public static RecentFilesMgr Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Gets the recent files, most recent first.
        /// </summary>
        public IList<FileInfo> Files
        {
            get { return _files.ToList(); }
        }

        /// <summary>
        /// Gets the path of the list's file.
        /// </summary>
        private static string FilePath
        {
            get { return Path.Combine(ApplicationPathHelper.GetApplicationDataPath(), "RecentFiles.txt"); }
        }

        /// <summary>
        /// Reloads the list from its file, dropping the files that no longer exist.
        /// </summary>
        public void Load()
        {
            _files.Clear();
            if (!File.Exists(FilePath))
            {
                return;
            }

            foreach (string line in File.ReadAllLines(FilePath).Where(l => !string.IsNullOrWhiteSpace(l)))
            {
                var file = new FileInfo(line.Trim());
                if (file.Exists && !_files.Any(f => f.FullName.Equals(file.FullName, StringComparison.OrdinalIgnoreCase)))
                {
                    _files.Add(file);
                }
            }

            Save();
        }

        /// <summary>
        /// Puts a file at the top of the list.
        /// </summary>
        public void Add(FileInfo file)
        {
            if (file == null)
            {
                return;
            }

            _files.RemoveAll(f => f.FullName.Equals(file.FullName, StringComparison.OrdinalIgnoreCase));
            _files.Insert(0, file);
            if (_files.Count > MaxFiles)
            {
                _files.RemoveRange(MaxFiles, _files.Count - MaxFiles);
            }

            Save();
        }

        /// <summary>
        /// Removes a file from the list.
        /// </summary>
        public void Remove(FileInfo file)
        {
            if (file != null && _files.RemoveAll(f => f.FullName == file.FullName) > 0)
            {
                Save();
            }
        }

        private void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllLines(FilePath, _files.Select(f => f.FullName).ToArray());
            }
            catch (IOException)
            {
                // the list stays in memory when its file can't be written
            }
            catch (UnauthorizedAccessException)
            {
                // idem
            }
        }
    }
}

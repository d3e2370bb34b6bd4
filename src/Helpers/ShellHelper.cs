namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    using System.Runtime.InteropServices;

    // ReSharper disable once InconsistentNaming
    public static class ShellHelper
    {
        // This codeSnippet has been found here : 
        // http://stackoverflow.com/questions/14183939/using-shaddtorecentdocs-to-add-files-to-the-recent-documents-list
        // http://msdn.microsoft.com/en-us/library/windows/desktop/bb762229(v=vs.85).aspx
        [DllImport("shell32.dll", CharSet = CharSet.Ansi)]
        private static extern void SHAddToRecentDocs(ShellAddToRecentDocsFlags flag, string path);

        /// <summary>
        /// Registers the file path with the Windows shell recent documents list.
        /// </summary>
        public static void AddToRecentlyUsedDocs(string path)
        {
            // The Path flag makes the shell read the argument as a file path rather than an item
            // ID list.
            SHAddToRecentDocs(ShellAddToRecentDocsFlags.Path, path);
        }

        private enum ShellAddToRecentDocsFlags
        {
            // ReSharper disable once InconsistentNaming
            Pidl = 0x00000001,
            // ReSharper disable once InconsistentNaming
            Path = 0x00000002
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.ViewModels.TemplateViewModels
{
    /// <summary>
    /// A project template (or example) offered on the start page: its project file and the files shipped beside it.
    /// </summary>
    public class TemplateInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateInformation"/> class.
        /// </summary>
        /// <param name="infos">The template's project file.</param>
        public TemplateInformation(FileInfo infos)
        {
            Infos = infos;
        }

        /// <summary>
        /// Gets the template's project file.
        /// </summary>
        public FileInfo Infos { get; private set; }

        /// <summary>
        /// Gets the other files of the template's folder (documentation, pictures …).
        /// </summary>
        public IEnumerable<FileInfo> AssociatedFiles
        {
            get
            {
                if (Infos == null || Infos.Directory == null || !Infos.Directory.Exists)
                {
                    return Enumerable.Empty<FileInfo>();
                }

                return Infos.Directory.GetFiles().Where(f => f.FullName != Infos.FullName);
            }
        }
    }
}

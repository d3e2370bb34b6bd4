using JaldeMex.Automation.SoMachineBasic.KeypadUmsGenerator.Fonts;
using JaldeMex.Automation.SoMachineBasic.KeypadUmsGenerator.Labels;

namespace JaldeMex.Automation.SoMachineBasic.KeypadUmsGenerator
{
    /// <summary>
    /// Gives the generators of the UMS files sent to the remote graphic terminal.
    /// </summary>
    public sealed class KeypadUmsFileManager
    {
        private static readonly KeypadUmsFileManager _instance = new KeypadUmsFileManager();

        private KeypadUmsFileManager()
        {
        }

        /// <summary>
        /// Gets the single instance.
        /// </summary>
        public static KeypadUmsFileManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Creates a generator of the labels file.
        /// </summary>
        public IUmsLabelsFileGenerator CreateLabelsUmsFileGenerator()
        {
            return new UmsLabelsFileGenerator();
        }

        /// <summary>
        /// Creates a generator of the fonts file.
        /// </summary>
        public IUmsFontsFileGenerator CreateFontsUmsFileGenerator()
        {
            return new UmsFontsFileGenerator();
        }
    }
}

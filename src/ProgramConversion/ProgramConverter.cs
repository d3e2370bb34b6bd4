/*
 * Declares one part of the static partial ProgramConverter class, adding a single private string
 * constant that every other part of the class can use.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    #region [Using Directories]
    using System.Windows;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using MessageBoxButton = System.Windows.MessageBoxButton;
    using MessageBoxImage = System.Windows.MessageBoxImage;
    using MessageBoxResult = System.Windows.MessageBoxResult;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using System.Windows.Controls;
    #endregion

    public static partial class ProgramConverter
    {
        /// <summary>
        /// The value is identical to the constant's own name, so any comparison or output that uses
        /// it works with exactly that text.
        /// </summary>
        private const string FbInputParallal = "FbInputParallal";
    }
}

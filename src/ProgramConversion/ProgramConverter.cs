namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    #region [Using Directories]
    using System.Windows;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug.Services;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.ViewModel;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Utils;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.CommentsAndIndexes;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.CommentsAndIndexes.Interface;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.CommonHelpers;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.CommonHelpers.LibraryElement.ElementInfo;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Fbd;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Fbd.Converter;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.IL_Lad.ConversionAndDisplay;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.IL_Lad.DetailHelpers;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.IL_Lad.Parser;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.PouHelpers;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.PouHelpers.VariableInfo;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.PouUtils;
    using MessageBoxButton = System.Windows.MessageBoxButton;
    using MessageBoxImage = System.Windows.MessageBoxImage;
    using MessageBoxResult = System.Windows.MessageBoxResult;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.Networks.Instruction;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Fbd;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.AtModif;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Diffs;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.IL_Lad.Converter;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Comments.Interface;
    using System.Windows.Controls;
    #endregion

    public static partial class ProgramConverter
    {
        /// <summary>
        /// Shared key used across the parts of this partial class; being private, only those parts
        /// can reach it. It is a const, so its text is fixed when compiled and is the exact value
        /// any lookup or comparison must use. Any marker written with this key and later read back
        /// must use the same text. If stored data or other code already holds the current text,
        /// changing it stops those markers from matching. Keep the spelling as it stands even when
        /// renaming the field, because the string value and the field name are separate.
        /// </summary>
        private const string FbInputParallal = "FbInputParallal";
    }
}

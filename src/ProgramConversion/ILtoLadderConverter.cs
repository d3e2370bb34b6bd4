/*
 * Declares the private state the converter carries: a fixed string name, a function block
 * reference, an integer column count and a Ladder conversion result object.
 */
#region using

using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    /// <summary>
    ///     Class to manage the Conversion between IL and Ladder
    /// </summary>
    public partial class ILtoLadderConverter
    {
        /// <summary>
        /// The constant's value is the same text as its own name.
        /// </summary>
        private const string MainIoName = "MainIoName";
        /// <summary>
        /// Null until assigned, as reference fields default to null.
        /// </summary>
        private FunctionBlock _functionBlock;
        /// <summary>
        /// Starts at 0 until assigned.
        /// </summary>
        private int _columnCount;
        /// <summary>
        /// Also null until assigned.
        /// </summary>
        private LadderConversionResult _conversionResult;
    }
    }

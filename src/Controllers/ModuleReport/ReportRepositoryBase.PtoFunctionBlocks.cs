namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using System.Linq;

    /// <summary>
    /// Class ReportRepositoryBase
    /// </summary>
    public partial class ReportRepositoryBase : IReportRepository
    {
        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoPowerCollection GetPtoPowerData()
        {
            // The show-used setting is read once per call, before the blocks are gathered, so the
            // flag and the block list handed to the section come from the same call.
            var showUsed = GetShowUsed();
            // Each selected block must derive from PtoFunctionBlockBase, or Cast throws
            // InvalidCastException when the array is built; the type test itself does not check
            // that.
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McPowerPto).Cast<PtoFunctionBlockBase>().ToArray();
            // The section gets every power block in the project; whether unused blocks are left
            // out is decided from showUsed, not here.
            return new ReportPtoPowerCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoMoveVelocityCollection GetPtoMoveVelocityData()
        {
            var showUsed = GetShowUsed();
            // The "is" test also matches subclasses of McMoveVelocityPto, so a type derived from
            // it lands in this section as well as in any section for its own type.
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McMoveVelocityPto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoMoveVelocityCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoMoveRelativeCollection GetPtoMoveRelativeData()
        {
            var showUsed = GetShowUsed();
            // Order follows the project's FunctionBlocks sequence, because Where keeps the source
            // order and no sort is applied.
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McMoveRelativePto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoMoveRelativeCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoMoveAbsoluteCollection GetPtoMoveAbsoluteData()
        {
            var showUsed = GetShowUsed();
            // The type test is exact per call, so absolute and relative moves fall into separate
            // sections even though both reach the section as PtoFunctionBlockBase.
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McMoveAbsolutePto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoMoveAbsoluteCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoHomeCollection GetPtoHomeData()
        {
            var showUsed = GetShowUsed();
            // A null entry in FunctionBlocks fails the "is" test and is dropped rather than passed
            // on.
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McHomePto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoHomeCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoSetPositionCollection GetPtoSetPositionData()
        {
            var showUsed = GetShowUsed();
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McSetPositionPto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoSetPositionCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoStopCollection GetPtoStopData()
        {
            var showUsed = GetShowUsed();
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McStopPto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoStopCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoHaltCollection GetPtoHaltData()
        {
            var showUsed = GetShowUsed();
            // Halt and stop blocks are gathered by separate calls; each type is matched only by
            // its own section.
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McHaltPto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoHaltCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoReadActualVelocityCollection GetPtoReadActualVelocityData()
        {
            var showUsed = GetShowUsed();
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McReadActualVelocityPto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoReadActualVelocityCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoReadActualPositionCollection GetPtoReadActualPositionData()
        {
            var showUsed = GetShowUsed();
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McReadActualPositionPto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoReadActualPositionCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoReadStsCollection GetPtoReadStsData()
        {
            var showUsed = GetShowUsed();
            // The status read blocks use the same filter, cast and snapshot as the other kinds;
            // only the matched type and the section class differ.
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McReadStsPto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoReadStsCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoReadMotionStateCollection GetPtoReadMotionStateData()
        {
            var showUsed = GetShowUsed();
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McReadMotionStatePto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoReadMotionStateCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoReadAxisErrorCollection GetPtoReadAxisErrorData()
        {
            var showUsed = GetShowUsed();
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McReadAxisErrorPto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoReadAxisErrorCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoResetCollection GetPtoResetData()
        {
            var showUsed = GetShowUsed();
            // An added block kind needs its own method here, since each section is fed by exactly
            // one type test.
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McResetPto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoResetCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoTouchProbeCollection GetPtoTouchProbeData()
        {
            var showUsed = GetShowUsed();
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McTouchProbePto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoTouchProbeCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoAbortTriggerCollection GetPtoAbortTriggerData()
        {
            var showUsed = GetShowUsed();
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McAbortTriggerPto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoAbortTriggerCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoReadParameterCollection GetPtoReadParameterData()
        {
            var showUsed = GetShowUsed();
            // Read and write parameter blocks go to separate sections, each matched by its own
            // type.
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McReadParameterPto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoReadParameterCollection(showUsed, pouCollection);
        }

        /// <summary>
        /// Method to get the PtoList Report data
        /// </summary>
        /// <returns>Report collection of the PTO function blocks</returns>
        public ReportPtoWriteParameterCollection GetPtoWriteParameterData()
        {
            var showUsed = GetShowUsed();
            var pouCollection = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McWriteParameterPto).Cast<PtoFunctionBlockBase>().ToArray();
            return new ReportPtoWriteParameterCollection(showUsed, pouCollection);
        }
    }
}

using System;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel
{
    /// <summary>
    /// Tells which features a functional level supports. A feature is supported from the level it came
    /// with on; the unknown level supports none.
    /// </summary>
    public static class Supports
    {
        /// <summary>
        /// The highest level this program knows.
        /// </summary>
        public const ManagementLevel HighestKnownLevel = ManagementLevel.ManagementLevel120;

        /// <summary>
        /// Gets a value indicating whether the level is one this program knows.
        /// </summary>
        public static bool IsSupported(this ManagementLevel level)
        {
            return level != ManagementLevel.ManagementLevelUnkwown && Enum.IsDefined(typeof(ManagementLevel), level);
        }

        /// <summary>
        /// Gets a value indicating whether the level is newer than every level this program knows.
        /// </summary>
        public static bool IsFromTheFuture(this ManagementLevel level)
        {
            return level > HighestKnownLevel;
        }

        /// <summary>
        /// Gets a value indicating whether the level is not defined.
        /// </summary>
        public static bool IsNotDefined(this ManagementLevel level)
        {
            return !IsSupported(level);
        }

        /// <summary>
        /// Gets a value indicating whether the allocation of forced memory objects is fixed (from level 3.1).
        /// </summary>
        public static bool FixesMemoryAllocationForcedBug(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel31;
        }

        /// <summary>
        /// Gets a value indicating whether 255 rising and falling edge instructions are supported (from level 6.0).
        /// </summary>
        public static bool Supports255RisingFalling(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel60;
        }

        /// <summary>
        /// Gets a value indicating whether rungs can be added and deleted online (from level 6.1).
        /// </summary>
        public static bool SupportsAddDeleteRungOnline(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel61;
        }

        /// <summary>
        /// Gets a value indicating whether ladder with several function blocks is always converted (from level 5.0).
        /// </summary>
        public static bool SupportsAlwaysMultiFbConversion(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel50;
        }

        /// <summary>
        /// Gets a value indicating whether the pulse train outputs support backlash compensation (from level 4.1).
        /// </summary>
        public static bool SupportsBacklashCompensation(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel41;
        }

        /// <summary>
        /// Gets a value indicating whether bus couplers are supported (from level 6.0).
        /// </summary>
        public static bool SupportsBusCoupler(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel60;
        }

        /// <summary>
        /// Gets a value indicating whether passwords follow the stricter password rules (from level 10.0).
        /// </summary>
        public static bool SupportsCaliforniaRules(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel100;
        }

        /// <summary>
        /// Gets a value indicating whether constants are accepted as PID parameters (from level 4.1).
        /// </summary>
        public static bool SupportsConstantInPid(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel41;
        }

        /// <summary>
        /// Gets a value indicating whether the cyber-security changes apply (from level 10.0).
        /// </summary>
        public static bool SupportsCyberSecurityModif(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel100;
        }

        /// <summary>
        /// Gets a value indicating whether digital I/O buffers are supported (from level 5.0).
        /// </summary>
        public static bool SupportsDIOBuffer(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel50;
        }

        /// <summary>
        /// Gets a value indicating whether the data logging function block is supported (from level 3.2).
        /// </summary>
        public static bool SupportsDataloggingFb(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel32;
        }

        /// <summary>
        /// Gets a value indicating whether the first step of the display editor is supported (from level 5.0).
        /// </summary>
        public static bool SupportsDisplayStep1(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel50;
        }

        /// <summary>
        /// Gets a value indicating whether the second step of the display editor is supported (from level 6.0).
        /// </summary>
        public static bool SupportsDisplayStep2(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel60;
        }

        /// <summary>
        /// Gets a value indicating whether the third step of the display editor is supported (from level 10.0).
        /// </summary>
        public static bool SupportsDisplayStep3(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel100;
        }

        /// <summary>
        /// Gets a value indicating whether memory is kept on download (from level 5.1).
        /// </summary>
        public static bool SupportsDontResetMemOnDownld(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel51;
        }

        /// <summary>
        /// Gets a value indicating whether metadata are downloaded with the application (from level 2.0).
        /// </summary>
        public static bool SupportsDownloadMetadata(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel20;
        }

        /// <summary>
        /// Gets a value indicating whether download is protected by a password (from level 6.0).
        /// </summary>
        public static bool SupportsDownloadProtection(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel60;
        }

        /// <summary>
        /// Gets a value indicating whether the pulse train output direction can be enabled (from level 5.1).
        /// </summary>
        public static bool SupportsEnableDirPosNegPto(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel51;
        }

        /// <summary>
        /// Gets a value indicating whether the EtherNet/IP Modbus mapping is supported (from level 4.0).
        /// </summary>
        public static bool SupportsEthIpModbusMapping(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel40;
        }

        /// <summary>
        /// Gets a value indicating whether outputs can maintain their value on fallback (from level 4.0).
        /// </summary>
        public static bool SupportsFallbackOnMaintain(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel40;
        }

        /// <summary>
        /// Gets a value indicating whether the fast task period can be below 5 ms, down to 2 ms (from level 3.3).
        /// </summary>
        public static bool SupportsFastLower2Milli(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel33;
        }

        /// <summary>
        /// Gets a value indicating whether the fast task period can be below 10 ms, down to 5 ms (from level 3.0).
        /// </summary>
        public static bool SupportsFastLower5Milli(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel30;
        }

        /// <summary>
        /// Gets a value indicating whether function block inputs can be in parallel (from level 4.1).
        /// </summary>
        public static bool SupportsFbInputInParallal(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel41;
        }

        /// <summary>
        /// Gets a value indicating whether the first communication function blocks are supported (from level 2.0).
        /// </summary>
        public static bool SupportsFirstCommFb(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel20;
        }

        /// <summary>
        /// Gets a value indicating whether frequency generators are supported (from level 3.1).
        /// </summary>
        public static bool SupportsFrequencyGenerator(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel31;
        }

        /// <summary>
        /// Gets a value indicating whether Grafcet POUs are supported (from level 5.1).
        /// </summary>
        public static bool SupportsGrafcetPous(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel51;
        }

        /// <summary>
        /// Gets a value indicating whether the high-speed counter modes are supported (from level 3.2).
        /// </summary>
        public static bool SupportsHscModes(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel32;
        }

        /// <summary>
        /// Gets a value indicating whether indexed function blocks are supported (from level 4.1).
        /// </summary>
        public static bool SupportsIndexedFunctionBlocks(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel41;
        }

        /// <summary>
        /// Gets a value indicating whether loops and conditions are supported (from level 4.0).
        /// </summary>
        public static bool SupportsLoopsConditions(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel40;
        }

        /// <summary>
        /// Gets a value indicating whether the master task period can be 1 ms (from level 3.1).
        /// </summary>
        public static bool SupportsMastOneMilli(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel31;
        }

        /// <summary>
        /// Gets a value indicating whether memory bits can be indexed (from level 3.3).
        /// </summary>
        public static bool SupportsMemoryBitIndex(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel33;
        }

        /// <summary>
        /// Gets a value indicating whether memory words can index user function parameters (from level 10.2).
        /// </summary>
        public static bool SupportsMemoryWordUdfParamIndex(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel102;
        }

        /// <summary>
        /// Gets a value indicating whether modems are supported (from level 3.0).
        /// </summary>
        public static bool SupportsModem(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel30;
        }

        /// <summary>
        /// Gets a value indicating whether a modem can be on serial line 2 (from level 5.1).
        /// </summary>
        public static bool SupportsModemOnSL2(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel51;
        }

        /// <summary>
        /// Gets a value indicating whether function block configurations can be changed online (from level 6.0).
        /// </summary>
        public static bool SupportsModifConfigFbOnline(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel60;
        }

        /// <summary>
        /// Gets a value indicating whether every object type is accepted in operations (from level 11.0).
        /// </summary>
        public static bool SupportsMoreObjectsInOperations(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel110;
        }

        /// <summary>
        /// Gets a value indicating whether more than 96 Grafcet steps are supported (from level 10.2).
        /// </summary>
        public static bool SupportsMoreThan96GrafcetSteps(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel102;
        }

        /// <summary>
        /// Gets a value indicating whether motion task tables are supported (from level 5.0).
        /// </summary>
        public static bool SupportsMotionTaskTable(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel50;
        }

        /// <summary>
        /// Gets a value indicating whether several function blocks can be in parallel (from level 4.1).
        /// </summary>
        public static bool SupportsMultiFbInParallal(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel41;
        }

        /// <summary>
        /// Gets a value indicating whether several function blocks can be in series (from level 4.0).
        /// </summary>
        public static bool SupportsMultiFbInSerial(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel40;
        }

        /// <summary>
        /// Gets a value indicating whether comparisons can have several operands (from level 3.1).
        /// </summary>
        public static bool SupportsMultiOpComp(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel31;
        }

        /// <summary>
        /// Gets a value indicating whether operations can have several operands (from level 3.1).
        /// </summary>
        public static bool SupportsMultiOpOper(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel31;
        }

        /// <summary>
        /// Gets a value indicating whether multi-operand expressions accept ranges (from level 3.3).
        /// </summary>
        public static bool SupportsMultiOpRanges(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel33;
        }

        /// <summary>
        /// Gets a value indicating whether NTC inputs accept negative temperatures (from level 4.1).
        /// </summary>
        public static bool SupportsNegTempNtc(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel41;
        }

        /// <summary>
        /// Gets a value indicating whether the new timer preset mode is supported (from level 3.0).
        /// </summary>
        public static bool SupportsNewPresetTimerMode(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel30;
        }

        /// <summary>
        /// Gets a value indicating whether operations are accepted everywhere (from level 11.0).
        /// </summary>
        public static bool SupportsOperEverywhere(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel110;
        }

        /// <summary>
        /// Gets a value indicating whether the optimized compilation is supported (from level 6.1).
        /// </summary>
        public static bool SupportsOptimizedCompilation(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel61;
        }

        /// <summary>
        /// Gets a value indicating whether parentheses are optimized (from level 6.1).
        /// </summary>
        public static bool SupportsParenthesisOptimization(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel61;
        }

        /// <summary>
        /// Gets a value indicating whether the partially synchronized state is supported (from level 5.0).
        /// </summary>
        public static bool SupportsPartiallySync(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel50;
        }

        /// <summary>
        /// Gets a value indicating whether I/O prenaming is supported (from level 4.1).
        /// </summary>
        public static bool SupportsPrenaming(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel41;
        }

        /// <summary>
        /// Gets a value indicating whether pulse train outputs are supported (from level 3.1).
        /// </summary>
        public static bool SupportsPto(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel31;
        }

        /// <summary>
        /// Gets a value indicating whether pulse train outputs can share allocations (from level 4.0).
        /// </summary>
        public static bool SupportsPtoMultiAllocation(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel40;
        }

        /// <summary>
        /// Gets a value indicating whether rising and falling edge instructions are supported (from level 3.0).
        /// </summary>
        public static bool SupportsRisingFalling(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel30;
        }

        /// <summary>
        /// Gets a value indicating whether the real-time clock function block is supported (from level 2.0).
        /// </summary>
        public static bool SupportsRtcFB(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel20;
        }

        /// <summary>
        /// Gets a value indicating whether the runtime schedule is supported (from level 6.2).
        /// </summary>
        public static bool SupportsRuntimeSchedule(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel62;
        }

        /// <summary>
        /// Gets a value indicating whether passwords are stored salted (from level 10.0).
        /// </summary>
        public static bool SupportsSaltedPassword(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel100;
        }

        /// <summary>
        /// Gets a value indicating whether the serial I/O scanner is supported (from level 4.0).
        /// </summary>
        public static bool SupportsSerialIoScanner(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel40;
        }

        /// <summary>
        /// Gets a value indicating whether the SMS function block is supported (from level 4.1).
        /// </summary>
        public static bool SupportsSmsFB(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel41;
        }

        /// <summary>
        /// Gets a value indicating whether the fields of SMS messages are validated (from level 5.0).
        /// </summary>
        public static bool SupportsSmsFieldsValidation(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel50;
        }

        /// <summary>
        /// Gets a value indicating whether strings can have end characters (from level 4.0).
        /// </summary>
        public static bool SupportsStringEndChars(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel40;
        }

        /// <summary>
        /// Gets a value indicating whether strings are supported (from level 3.3).
        /// </summary>
        public static bool SupportsStrings(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel33;
        }

        /// <summary>
        /// Gets a value indicating whether the swap instruction is supported (from level 4.0).
        /// </summary>
        public static bool SupportsSwapInstruction(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel40;
        }

        /// <summary>
        /// Gets a value indicating whether the TCP I/O scanner is supported (from level 5.0).
        /// </summary>
        public static bool SupportsTcpIoScanner(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel50;
        }

        /// <summary>
        /// Gets a value indicating whether retentive timers are supported (from level 2.0).
        /// </summary>
        public static bool SupportsTimerRetentive(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel20;
        }

        /// <summary>
        /// Gets a value indicating whether user function objects can be renamed (from level 10.2).
        /// </summary>
        public static bool SupportsUdfObjectsRenaming(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel102;
        }

        /// <summary>
        /// Gets a value indicating whether user function POUs are supported (from level 6.0).
        /// </summary>
        public static bool SupportsUdfPous(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel60;
        }

        /// <summary>
        /// Gets a value indicating whether user functions can be protected (from level 10.1).
        /// </summary>
        public static bool SupportsUdfProtection(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel101;
        }

        /// <summary>
        /// Gets a value indicating whether user function blocks accept 32-bit objects (from level 10.1).
        /// </summary>
        public static bool SupportsUdfb32bits(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel101;
        }

        /// <summary>
        /// Gets a value indicating whether user function block POUs are supported (from level 10.0).
        /// </summary>
        public static bool SupportsUdfbPous(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel100;
        }

        /// <summary>
        /// Gets a value indicating whether the controller can start in run unconditionally (from level 6.0).
        /// </summary>
        public static bool SupportsUnconditionalStartRun(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel60;
        }

        /// <summary>
        /// Gets a value indicating whether the high-speed counters support the Z phase (from level 3.3).
        /// </summary>
        public static bool SupportsZPhase(this ManagementLevel level)
        {
            return IsSupported(level) && level >= ManagementLevel.ManagementLevel33;
        }
    }
}

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Type of a high speed counter.
    /// </summary>
    public enum HscTypeEnum
    {
        /// <summary>None.</summary>
        None = 0,
        /// <summary>None.</summary>
        NONE = None,
        /// <summary>None.</summary>
        NotUsed = None,
        /// <summary>None.</summary>
        Disabled = None,
        /// <summary>None.</summary>
        Empty = None,
        /// <summary>None.</summary>
        Unconfigured = None,
        /// <summary>FrequencyMeter.</summary>
        FrequencyMeter = 1,
        /// <summary>FrequencyMeter.</summary>
        Frequencymeter = FrequencyMeter,
        /// <summary>Advanced.</summary>
        Advanced = 2,
        /// <summary>CW_CCW.</summary>
        CW_CCW = 3,
        /// <summary>Encoder.</summary>
        Encoder = 4,
        /// <summary>FAST.</summary>
        FAST = 5,
        /// <summary>Freq1MotorGateMode.</summary>
        Freq1MotorGateMode = 6,
        /// <summary>Freq1ShotGateMode.</summary>
        Freq1ShotGateMode = 7,
        /// <summary>FreqMeasureRatioMode.</summary>
        FreqMeasureRatioMode = 8,
        /// <summary>FreqMeasureRatioMode2.</summary>
        FreqMeasureRatioMode2 = 9,
        /// <summary>FreqSG1MotorGateMode.</summary>
        FreqSG1MotorGateMode = 10,
        /// <summary>FreqSG1ShotGateMode.</summary>
        FreqSG1ShotGateMode = 11,
        /// <summary>FreqSpecialGateMode.</summary>
        FreqSpecialGateMode = 12,
        /// <summary>FreqSpecialGateMode2.</summary>
        FreqSpecialGateMode2 = 13,
        /// <summary>FreqStandardGateMode.</summary>
        FreqStandardGateMode = 14,
        /// <summary>FreqStandardGateMode2.</summary>
        FreqStandardGateMode2 = 15,
        /// <summary>Frequency.</summary>
        Frequency = 16,
        /// <summary>FuncFastio.</summary>
        FuncFastio = 17,
        /// <summary>FuncFastioHmxx.</summary>
        FuncFastioHmxx = 18,
        /// <summary>FuncFastioQuad.</summary>
        FuncFastioQuad = 19,
        /// <summary>FuncFastioQuadChannel2.</summary>
        FuncFastioQuadChannel2 = 20,
        /// <summary>FuncFastioQuadHmxx.</summary>
        FuncFastioQuadHmxx = 21,
        /// <summary>FuncHssDa0.</summary>
        FuncHssDa0 = 22,
        /// <summary>FuncHssDa1.</summary>
        FuncHssDa1 = 23,
        /// <summary>FuncHssDa2.</summary>
        FuncHssDa2 = 24,
        /// <summary>FuncHssDaA.</summary>
        FuncHssDaA = 25,
        /// <summary>FuncHssDaB.</summary>
        FuncHssDaB = 26,
        /// <summary>FuncHssDaC.</summary>
        FuncHssDaC = 27,
        /// <summary>FuncHssDaD.</summary>
        FuncHssDaD = 28,
        /// <summary>FuncHssDaE.</summary>
        FuncHssDaE = 29,
        /// <summary>FuncInputHsc.</summary>
        FuncInputHsc = 30,
        /// <summary>FuncInputHscHmxx.</summary>
        FuncInputHscHmxx = 31,
        /// <summary>HscPeriodFrequency.</summary>
        HscPeriodFrequency = 32,
        /// <summary>HscPhaseImpulsionModeA4X.</summary>
        HscPhaseImpulsionModeA4X = 33,
        /// <summary>HscPhaseImpulsionModeB4X.</summary>
        HscPhaseImpulsionModeB4X = 34,
        /// <summary>HscPhaseImpulsionModeGeneral1X.</summary>
        HscPhaseImpulsionModeGeneral1X = 35,
        /// <summary>HscPhaseImpulsionModeGeneral2X.</summary>
        HscPhaseImpulsionModeGeneral2X = 36,
        /// <summary>HscPhaseImpulsionModeGeneral4X.</summary>
        HscPhaseImpulsionModeGeneral4X = 37,
        /// <summary>PHASE_A.</summary>
        PHASE_A = 38,
        /// <summary>PHASE_A_B.</summary>
        PHASE_A_B = 39,
        /// <summary>PHASE_A_B_I.</summary>
        PHASE_A_B_I = 40,
        /// <summary>PHASE_CTRL_A_B.</summary>
        PHASE_CTRL_A_B = 41,
        /// <summary>PRELATCH.</summary>
        PRELATCH = 42,
        /// <summary>PhaseABBidirectionalCyclic.</summary>
        PhaseABBidirectionalCyclic = 43,
        /// <summary>PhaseABBidirectionalNonCyclic.</summary>
        PhaseABBidirectionalNonCyclic = 44,
        /// <summary>PhaseABBidirectionalNonCyclic16.</summary>
        PhaseABBidirectionalNonCyclic16 = 45,
        /// <summary>PhaseAForwardDecreasingCounter.</summary>
        PhaseAForwardDecreasingCounter = 46,
        /// <summary>PhaseAForwardDecreasingCounterCyclic.</summary>
        PhaseAForwardDecreasingCounterCyclic = 47,
        /// <summary>PhaseAForwardIncreasingCounter.</summary>
        PhaseAForwardIncreasingCounter = 48,
        /// <summary>PhaseAForwardIncreasingCounterCyclic.</summary>
        PhaseAForwardIncreasingCounterCyclic = 49,
        /// <summary>Pto.</summary>
        Pto = 50,
        /// <summary>PtoFiveWire.</summary>
        PtoFiveWire = 51,
        /// <summary>PtoFourWire.</summary>
        PtoFourWire = 52,
        /// <summary>PtoFourteenWire.</summary>
        PtoFourteenWire = 53,
        /// <summary>PtoFourteenWirePulseAB.</summary>
        PtoFourteenWirePulseAB = 54,
        /// <summary>PtoOutCwCcw.</summary>
        PtoOutCwCcw = 55,
        /// <summary>PtoPulse.</summary>
        PtoPulse = 56,
        /// <summary>Pulse.</summary>
        Pulse = 57,
        /// <summary>PulseEdgeBoth.</summary>
        PulseEdgeBoth = 58,
        /// <summary>PulseEdgeDown.</summary>
        PulseEdgeDown = 59,
        /// <summary>PulseEdgeUp.</summary>
        PulseEdgeUp = 60,
        /// <summary>QuadAX4Mul.</summary>
        QuadAX4Mul = 61,
        /// <summary>QuadCW24ABC.</summary>
        QuadCW24ABC = 62,
        /// <summary>QuadCW24AX4.</summary>
        QuadCW24AX4 = 63,
        /// <summary>QuadCW24BC1X4.</summary>
        QuadCW24BC1X4 = 64,
        /// <summary>QuadCW24BC2X4.</summary>
        QuadCW24BC2X4 = 65,
        /// <summary>QuadCW24FastX4.</summary>
        QuadCW24FastX4 = 66,
        /// <summary>QuadCW24X4.</summary>
        QuadCW24X4 = 67,
        /// <summary>QuadPulse.</summary>
        QuadPulse = 68,
        /// <summary>QuadratureBinary1.</summary>
        QuadratureBinary1 = 69,
        /// <summary>QuadratureBinary2.</summary>
        QuadratureBinary2 = 70,
        /// <summary>QuadratureBinary4.</summary>
        QuadratureBinary4 = 71,
        /// <summary>QuadratureEncoder.</summary>
        QuadratureEncoder = 72,
        /// <summary>QuadraturePosition1.</summary>
        QuadraturePosition1 = 73,
        /// <summary>QuadraturePosition2.</summary>
        QuadraturePosition2 = 74,
        /// <summary>QuadraturePosition4.</summary>
        QuadraturePosition4 = 75,
        /// <summary>QuadregEven.</summary>
        QuadregEven = 76,
        /// <summary>SO_CONNECTED.</summary>
        SO_CONNECTED = 77,
        /// <summary>UnitCounter.</summary>
        UnitCounter = 78,
        /// <summary>UpCounterDirectional.</summary>
        UpCounterDirectional = 79,
        /// <summary>UpCounterSegmented.</summary>
        UpCounterSegmented = 80,
        /// <summary>X10Pulse.</summary>
        X10Pulse = 81
    }
}

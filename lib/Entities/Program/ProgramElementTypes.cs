namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// Kind of a program element (ladder cell, IL structure, function block, grafcet item). The
    /// files that use it speak several vocabularies: names that mean one element share its value.
    /// </summary>
    public enum ProgramElementTypes
    {
        /// <summary>None.</summary>
        None = 0,
        /// <summary>NormallyOpenContact.</summary>
        NormallyOpenContact = 1,
        /// <summary>NormallyClosedContact.</summary>
        NormallyClosedContact = 2,
        /// <summary>RisingEdgeContact.</summary>
        RisingEdgeContact = 3,
        /// <summary>FallingEdgeContact.</summary>
        FallingEdgeContact = 4,
        /// <summary>Coil.</summary>
        Coil = 5,
        /// <summary>NegatedCoil.</summary>
        NegatedCoil = 6,
        /// <summary>SetCoil.</summary>
        SetCoil = 7,
        /// <summary>ResetCoil.</summary>
        ResetCoil = 8,
        /// <summary>CompareBlock.</summary>
        CompareBlock = 9,
        /// <summary>OperateBlock.</summary>
        OperateBlock = 10,
        /// <summary>For.</summary>
        For = 11,
        /// <summary>EndFor.</summary>
        EndFor = 12,
        /// <summary>If.</summary>
        If = 13,
        /// <summary>Else.</summary>
        Else = 14,
        /// <summary>EndIf.</summary>
        EndIf = 15,
        /// <summary>Xor.</summary>
        Xor = 16,
        /// <summary>Xorr.</summary>
        Xorr = 17,
        /// <summary>Xorf.</summary>
        Xorf = 18,
        /// <summary>Xorn.</summary>
        Xorn = 19,
        /// <summary>TimerBlock.</summary>
        TimerBlock = 20,
        /// <summary>CounterBlock.</summary>
        CounterBlock = 21,
        /// <summary>DrumBlock.</summary>
        DrumBlock = 22,
        /// <summary>RegisterBlock.</summary>
        RegisterBlock = 23,
        /// <summary>FastCounterBlock.</summary>
        FastCounterBlock = 24,
        /// <summary>HighSpeedCounterBlock.</summary>
        HighSpeedCounterBlock = 25,
        /// <summary>MessageBlock.</summary>
        MessageBlock = 26,
        /// <summary>ShiftBitRegisterBlock.</summary>
        ShiftBitRegisterBlock = 27,
        /// <summary>PulseWidthModulationBlock.</summary>
        PulseWidthModulationBlock = 28,
        /// <summary>FrequencyGeneratorBlock.</summary>
        FrequencyGeneratorBlock = 29,
        /// <summary>PulseBlock.</summary>
        PulseBlock = 30,
        /// <summary>UserFunctionBlock.</summary>
        UserFunctionBlock = 31,
        /// <summary>Div.</summary>
        Div = 32,
        /// <summary>Mul.</summary>
        Mul = 33,
        /// <summary>Mod.</summary>
        Mod = 34,
        /// <summary>Sqrt.</summary>
        Sqrt = 35,
        /// <summary>Add.</summary>
        Add = 36,
        /// <summary>Sub.</summary>
        Sub = 37,
        /// <summary>McAbortTriggerPto.</summary>
        McAbortTriggerPto = 38,
        /// <summary>McMotionTaskPto.</summary>
        McMotionTaskPto = 39,
        /// <summary>Jump.</summary>
        Jump = 40,
        /// <summary>Label.</summary>
        Label = 41,
        /// <summary>Return.</summary>
        Return = 42,
        /// <summary>HorizontalConnector.</summary>
        HorizontalConnector = 43,
        /// <summary>VerticalConnector.</summary>
        VerticalConnector = 44,
        /// <summary>Not.</summary>
        Not = 45,
        /// <summary>ACOS.</summary>
        ACOS = 46,
        /// <summary>ASIN.</summary>
        ASIN = 47,
        /// <summary>ATAN.</summary>
        ATAN = 48,
        /// <summary>Abs.</summary>
        Abs = 49,
        /// <summary>Action.</summary>
        Action = 50,
        /// <summary>And.</summary>
        And = 51,
        /// <summary>Assertion.</summary>
        Assertion = 52,
        /// <summary>Assign.</summary>
        Assign = 53,
        /// <summary>BeginOfFBD.</summary>
        BeginOfFBD = 54,
        /// <summary>BlockConnection.</summary>
        BlockConnection = 55,
        /// <summary>BlockEnd.</summary>
        BlockEnd = 56,
        /// <summary>BlockPou.</summary>
        BlockPou = 57,
        /// <summary>Branch.</summary>
        Branch = 58,
        /// <summary>BranchClose.</summary>
        BranchClose = 59,
        /// <summary>BranchEnd.</summary>
        BranchEnd = 60,
        /// <summary>BranchMode.</summary>
        BranchMode = 61,
        /// <summary>BranchNormallyOpenContact.</summary>
        BranchNormallyOpenContact = 62,
        /// <summary>BranchOR.</summary>
        BranchOR = 63,
        /// <summary>BranchOpen.</summary>
        BranchOpen = 64,
        /// <summary>BranchSimulatedCoil.</summary>
        BranchSimulatedCoil = 65,
        /// <summary>COIL_F_TRIG.</summary>
        COIL_F_TRIG = 66,
        /// <summary>COIL_R_TRIG.</summary>
        COIL_R_TRIG = 67,
        /// <summary>CONCAT.</summary>
        CONCAT = 68,
        /// <summary>CONNECTION_LINK_END.</summary>
        CONNECTION_LINK_END = 69,
        /// <summary>CONNECTION_LINK_ENDCHILD.</summary>
        CONNECTION_LINK_ENDCHILD = 70,
        /// <summary>CONNECTION_LINK_START.</summary>
        CONNECTION_LINK_START = 71,
        /// <summary>CONNECTION_LINK_STARTCHILD.</summary>
        CONNECTION_LINK_STARTCHILD = 72,
        /// <summary>COS.</summary>
        COS = 73,
        /// <summary>CalEnd.</summary>
        CalEnd = 74,
        /// <summary>Call.</summary>
        Call = 75,
        /// <summary>Cell.</summary>
        Cell = 76,
        /// <summary>ClassUdfb.</summary>
        ClassUdfb = 77,
        /// <summary>CoilCreate.</summary>
        CoilCreate = 78,
        /// <summary>CoilFE.</summary>
        CoilFE = 79,
        /// <summary>CoilInsert.</summary>
        CoilInsert = 80,
        /// <summary>CoilInvert.</summary>
        CoilInvert = 81,
        /// <summary>CoilNOTNcToReset.</summary>
        CoilNOTNcToReset = 82,
        /// <summary>CoilNOTNcToSet.</summary>
        CoilNOTNcToSet = 83,
        /// <summary>CoilNOTNoToReset.</summary>
        CoilNOTNoToReset = 84,
        /// <summary>CoilNOTNoToSet.</summary>
        CoilNOTNoToSet = 85,
        /// <summary>CoilNOToCoilNC.</summary>
        CoilNOToCoilNC = 86,
        /// <summary>CoilNReset.</summary>
        CoilNReset = 87,
        /// <summary>CoilNSet.</summary>
        CoilNSet = 88,
        /// <summary>CoilNcToNegR.</summary>
        CoilNcToNegR = 89,
        /// <summary>CoilNcToPosR.</summary>
        CoilNcToPosR = 90,
        /// <summary>CoilNcToReset.</summary>
        CoilNcToReset = 91,
        /// <summary>CoilNcToSet.</summary>
        CoilNcToSet = 92,
        /// <summary>CoilNoToNegR.</summary>
        CoilNoToNegR = 93,
        /// <summary>CoilNoToPosR.</summary>
        CoilNoToPosR = 94,
        /// <summary>CoilNoToReset.</summary>
        CoilNoToReset = 95,
        /// <summary>CoilNoToSet.</summary>
        CoilNoToSet = 96,
        /// <summary>CoilNotConservedReset.</summary>
        CoilNotConservedReset = 97,
        /// <summary>CoilNotConservedSet.</summary>
        CoilNotConservedSet = 98,
        /// <summary>CoilOperation.</summary>
        CoilOperation = 99,
        /// <summary>CoilOperationD.</summary>
        CoilOperationD = 100,
        /// <summary>CoilPulseFe.</summary>
        CoilPulseFe = 101,
        /// <summary>CoilPulseRe.</summary>
        CoilPulseRe = 102,
        /// <summary>CoilPulseReset.</summary>
        CoilPulseReset = 103,
        /// <summary>CoilPulseSet.</summary>
        CoilPulseSet = 104,
        /// <summary>CoilRE.</summary>
        CoilRE = 105,
        /// <summary>CoilRemove.</summary>
        CoilRemove = 106,
        /// <summary>CoilToResetDominant.</summary>
        CoilToResetDominant = 107,
        /// <summary>CoilToResetDominantNot.</summary>
        CoilToResetDominantNot = 108,
        /// <summary>CoilToSetDominant.</summary>
        CoilToSetDominant = 109,
        /// <summary>CoilToSetDominantNot.</summary>
        CoilToSetDominantNot = 110,
        /// <summary>Coil_FallingEdgeDetection.</summary>
        Coil_FallingEdgeDetection = 111,
        /// <summary>Comment.</summary>
        Comment = 112,
        /// <summary>ConditionBegin.</summary>
        ConditionBegin = 113,
        /// <summary>ConditionEnd.</summary>
        ConditionEnd = 114,
        /// <summary>ConditionalJump.</summary>
        ConditionalJump = 115,
        /// <summary>ConnAddiction.</summary>
        ConnAddiction = 116,
        /// <summary>Connection.</summary>
        Connection = 117,
        /// <summary>Connector.</summary>
        Connector = 118,
        /// <summary>ConnectorEmpty.</summary>
        ConnectorEmpty = 119,
        /// <summary>ContactEdge.</summary>
        ContactEdge = 120,
        /// <summary>ContactNOToContactNC.</summary>
        ContactNOToContactNC = 121,
        /// <summary>ContactOrCoil.</summary>
        ContactOrCoil = 122,
        /// <summary>CounterDown.</summary>
        CounterDown = 123,
        /// <summary>CounterLoop.</summary>
        CounterLoop = 124,
        /// <summary>CounterUpDown.</summary>
        CounterUpDown = 125,
        /// <summary>DELETE.</summary>
        DELETE = 126,
        /// <summary>DataLogging.</summary>
        DataLogging = 127,
        /// <summary>DataLoggingFunctionBlock.</summary>
        DataLoggingFunctionBlock = 128,
        /// <summary>Different.</summary>
        Different = 129,
        /// <summary>ET_CONV.</summary>
        ET_CONV = 130,
        /// <summary>ET_VAR_OUT.</summary>
        ET_VAR_OUT = 131,
        /// <summary>EXP.</summary>
        EXP = 132,
        /// <summary>EdgeFalling.</summary>
        EdgeFalling = 133,
        /// <summary>EdgeRising.</summary>
        EdgeRising = 134,
        /// <summary>ElementComparator.</summary>
        ElementComparator = 135,
        /// <summary>ElseCondition.</summary>
        ElseCondition = 136,
        /// <summary>ElseIfLabel.</summary>
        ElseIfLabel = 137,
        /// <summary>ElseIlLineElement.</summary>
        ElseIlLineElement = 138,
        /// <summary>ElseLabel.</summary>
        ElseLabel = 139,
        /// <summary>Empty.</summary>
        Empty = 140,
        /// <summary>EnEndHeader.</summary>
        EnEndHeader = 141,
        /// <summary>End.</summary>
        End = 142,
        /// <summary>EndCn.</summary>
        EndCn = 143,
        /// <summary>EndElse.</summary>
        EndElse = 144,
        /// <summary>EndForIlLineElement.</summary>
        EndForIlLineElement = 145,
        /// <summary>EndIfCondition.</summary>
        EndIfCondition = 146,
        /// <summary>EndIfIlLineElement.</summary>
        EndIfIlLineElement = 147,
        /// <summary>EndIfLabel.</summary>
        EndIfLabel = 148,
        /// <summary>EndOfFBD.</summary>
        EndOfFBD = 149,
        /// <summary>EndOfSubRoutine.</summary>
        EndOfSubRoutine = 150,
        /// <summary>EndSubroutine.</summary>
        EndSubroutine = 151,
        /// <summary>EndT.</summary>
        EndT = 152,
        /// <summary>EndTransition.</summary>
        EndTransition = 153,
        /// <summary>EndWhileLabel.</summary>
        EndWhileLabel = 154,
        /// <summary>Equal.</summary>
        Equal = 155,
        /// <summary>ErrorNode.</summary>
        ErrorNode = 156,
        /// <summary>ExclusifOrEdgeDetectionBoth.</summary>
        ExclusifOrEdgeDetectionBoth = 157,
        /// <summary>ExtendedComparator.</summary>
        ExtendedComparator = 158,
        /// <summary>FBD_ADD.</summary>
        FBD_ADD = 159,
        /// <summary>FBD_ADD_REAL.</summary>
        FBD_ADD_REAL = 160,
        /// <summary>FBD_DIVIDE.</summary>
        FBD_DIVIDE = 161,
        /// <summary>FBD_DIVIDE_REAL.</summary>
        FBD_DIVIDE_REAL = 162,
        /// <summary>FBD_LOW.</summary>
        FBD_LOW = 163,
        /// <summary>FBD_MOD.</summary>
        FBD_MOD = 164,
        /// <summary>FBD_MOVE.</summary>
        FBD_MOVE = 165,
        /// <summary>FBD_MULTIPLY.</summary>
        FBD_MULTIPLY = 166,
        /// <summary>FBD_MULTIPLY_REAL.</summary>
        FBD_MULTIPLY_REAL = 167,
        /// <summary>FBD_RSAT.</summary>
        FBD_RSAT = 168,
        /// <summary>FBD_SAT.</summary>
        FBD_SAT = 169,
        /// <summary>FBD_SUBTRACT.</summary>
        FBD_SUBTRACT = 170,
        /// <summary>FBD_SUBTRACT_REAL.</summary>
        FBD_SUBTRACT_REAL = 171,
        /// <summary>FCNComparison.</summary>
        FCNComparison = 172,
        /// <summary>FCNOperation.</summary>
        FCNOperation = 173,
        /// <summary>Falling.</summary>
        Falling = 174,
        /// <summary>FallingEdge.</summary>
        FallingEdge = 175,
        /// <summary>FallingEdgeComparator.</summary>
        FallingEdgeComparator = 176,
        /// <summary>FallingEdgeDetection.</summary>
        FallingEdgeDetection = 177,
        /// <summary>FallingEdgeDetectionV.</summary>
        FallingEdgeDetectionV = 178,
        /// <summary>FallingEdgeDetectionZ.</summary>
        FallingEdgeDetectionZ = 179,
        /// <summary>FallingEdgeXorContact.</summary>
        FallingEdgeXorContact = 180,
        /// <summary>FallingOperator.</summary>
        FallingOperator = 181,
        /// <summary>FallingTrigger.</summary>
        FallingTrigger = 182,
        /// <summary>False.</summary>
        False = 183,
        /// <summary>FbContact.</summary>
        FbContact = 184,
        /// <summary>FbDecomposition.</summary>
        FbDecomposition = 185,
        /// <summary>FbUsedInProgram.</summary>
        FbUsedInProgram = 186,
        /// <summary>Fb_McHaltPto.</summary>
        Fb_McHaltPto = 187,
        /// <summary>Fb_McHomePto.</summary>
        Fb_McHomePto = 188,
        /// <summary>Fb_McMoveAbsolutePto.</summary>
        Fb_McMoveAbsolutePto = 189,
        /// <summary>Fb_McMoveRelativePto.</summary>
        Fb_McMoveRelativePto = 190,
        /// <summary>Fb_McMoveVelocityPto.</summary>
        Fb_McMoveVelocityPto = 191,
        /// <summary>Fb_McPowerPto.</summary>
        Fb_McPowerPto = 192,
        /// <summary>Fb_McReadActualPositionPto.</summary>
        Fb_McReadActualPositionPto = 193,
        /// <summary>Fb_McReadActualVelocityPto.</summary>
        Fb_McReadActualVelocityPto = 194,
        /// <summary>Fb_McReadAxisErrorPto.</summary>
        Fb_McReadAxisErrorPto = 195,
        /// <summary>Fb_McReadMotionStatePto.</summary>
        Fb_McReadMotionStatePto = 196,
        /// <summary>Fb_McReadParameterPto.</summary>
        Fb_McReadParameterPto = 197,
        /// <summary>Fb_McReadStsPto.</summary>
        Fb_McReadStsPto = 198,
        /// <summary>Fb_McResetPto.</summary>
        Fb_McResetPto = 199,
        /// <summary>Fb_McSetPositionPto.</summary>
        Fb_McSetPositionPto = 200,
        /// <summary>Fb_McStopPto.</summary>
        Fb_McStopPto = 201,
        /// <summary>Fb_McTouchProbePto.</summary>
        Fb_McTouchProbePto = 202,
        /// <summary>Fb_McWriteParameterPto.</summary>
        Fb_McWriteParameterPto = 203,
        /// <summary>Fbkend.</summary>
        Fbkend = 204,
        /// <summary>ForCondition.</summary>
        ForCondition = 205,
        /// <summary>ForEndIteration.</summary>
        ForEndIteration = 206,
        /// <summary>ForIlLineElement.</summary>
        ForIlLineElement = 207,
        /// <summary>ForIteration.</summary>
        ForIteration = 208,
        /// <summary>Function.</summary>
        Function = 209,
        /// <summary>FunctionBlock.</summary>
        FunctionBlock = 210,
        /// <summary>FunctionBlockJunctionOrConnectorVertical.</summary>
        FunctionBlockJunctionOrConnectorVertical = 211,
        /// <summary>FunctionBlockNegatedOutput.</summary>
        FunctionBlockNegatedOutput = 212,
        /// <summary>FunctionBlockOutput.</summary>
        FunctionBlockOutput = 213,
        /// <summary>GrafcetDiagnosisTransitionCoil.</summary>
        GrafcetDiagnosisTransitionCoil = 214,
        /// <summary>GrafcetTransitionCoil.</summary>
        GrafcetTransitionCoil = 215,
        /// <summary>GreaterOrEqual.</summary>
        GreaterOrEqual = 216,
        /// <summary>GreaterThan.</summary>
        GreaterThan = 217,
        /// <summary>HidingVariable.</summary>
        HidingVariable = 218,
        /// <summary>HorizontalConnectorClosed.</summary>
        HorizontalConnectorClosed = 219,
        /// <summary>HorizontalSelector.</summary>
        HorizontalSelector = 220,
        /// <summary>HybridNodeEmptyFilled.</summary>
        HybridNodeEmptyFilled = 221,
        /// <summary>IL_AND_AR.</summary>
        IL_AND_AR = 222,
        /// <summary>IL_AND_AR_NOT.</summary>
        IL_AND_AR_NOT = 223,
        /// <summary>IL_LD_AR.</summary>
        IL_LD_AR = 224,
        /// <summary>IL_LD_AR_NOT.</summary>
        IL_LD_AR_NOT = 225,
        /// <summary>IL_LD_FB_OUTPUT.</summary>
        IL_LD_FB_OUTPUT = 226,
        /// <summary>IL_OR_AR.</summary>
        IL_OR_AR = 227,
        /// <summary>IL_OR_AR_NOT.</summary>
        IL_OR_AR_NOT = 228,
        /// <summary>IL_ST_AR.</summary>
        IL_ST_AR = 229,
        /// <summary>IL_ST_AR_NOT.</summary>
        IL_ST_AR_NOT = 230,
        /// <summary>IL_XOR_AR.</summary>
        IL_XOR_AR = 231,
        /// <summary>IL_XOR_AR_NOT.</summary>
        IL_XOR_AR_NOT = 232,
        /// <summary>INSERT.</summary>
        INSERT = 233,
        /// <summary>INSTRUCTION_COIL.</summary>
        INSTRUCTION_COIL = 234,
        /// <summary>INSTRUCTION_LABEL.</summary>
        INSTRUCTION_LABEL = 235,
        /// <summary>INVERSE_FALLING_CONTACT.</summary>
        INVERSE_FALLING_CONTACT = 236,
        /// <summary>INVERSE_RISING_CONTACT.</summary>
        INVERSE_RISING_CONTACT = 237,
        /// <summary>IfCondition.</summary>
        IfCondition = 238,
        /// <summary>IfElseCondition.</summary>
        IfElseCondition = 239,
        /// <summary>IfIlLineElement.</summary>
        IfIlLineElement = 240,
        /// <summary>IfLabel.</summary>
        IfLabel = 241,
        /// <summary>IlLadderEndBranchElement.</summary>
        IlLadderEndBranchElement = 242,
        /// <summary>IlLadderEndRungElement.</summary>
        IlLadderEndRungElement = 243,
        /// <summary>InitInstances.</summary>
        InitInstances = 244,
        /// <summary>Input.</summary>
        Input = 245,
        /// <summary>InstanceUserDefineFunctionBlock.</summary>
        InstanceUserDefineFunctionBlock = 246,
        /// <summary>InvertedPower.</summary>
        InvertedPower = 247,
        /// <summary>JUMPCN.</summary>
        JUMPCN = 248,
        /// <summary>JUMP_TARGET.</summary>
        JUMP_TARGET = 249,
        /// <summary>Jmpend.</summary>
        Jmpend = 250,
        /// <summary>JumpBackward.</summary>
        JumpBackward = 251,
        /// <summary>JumpCNC.</summary>
        JumpCNC = 252,
        /// <summary>KEYWORD_OUTPUT.</summary>
        KEYWORD_OUTPUT = 253,
        /// <summary>LClosedHorizontalButton.</summary>
        LClosedHorizontalButton = 254,
        /// <summary>LEFT.</summary>
        LEFT = 255,
        /// <summary>LN.</summary>
        LN = 256,
        /// <summary>LOG.</summary>
        LOG = 257,
        /// <summary>LadderFalling.</summary>
        LadderFalling = 258,
        /// <summary>LadderRising.</summary>
        LadderRising = 259,
        /// <summary>Lbend.</summary>
        Lbend = 260,
        /// <summary>LdNegativeLong.</summary>
        LdNegativeLong = 261,
        /// <summary>LdNegativeReal.</summary>
        LdNegativeReal = 262,
        /// <summary>LdNegativeSmallestLong.</summary>
        LdNegativeSmallestLong = 263,
        /// <summary>LdNegativeSmallestReal.</summary>
        LdNegativeSmallestReal = 264,
        /// <summary>LdNonNegativeLong.</summary>
        LdNonNegativeLong = 265,
        /// <summary>LdNonNegativeReal.</summary>
        LdNonNegativeReal = 266,
        /// <summary>LdNonNegativeSmallestLong.</summary>
        LdNonNegativeSmallestLong = 267,
        /// <summary>LdNonNegativeSmallestReal.</summary>
        LdNonNegativeSmallestReal = 268,
        /// <summary>LdNonPositiveLong.</summary>
        LdNonPositiveLong = 269,
        /// <summary>LdNonPositiveReal.</summary>
        LdNonPositiveReal = 270,
        /// <summary>LdNonPositiveSmallestLong.</summary>
        LdNonPositiveSmallestLong = 271,
        /// <summary>LdNonPositiveSmallestReal.</summary>
        LdNonPositiveSmallestReal = 272,
        /// <summary>LdPositiveLong.</summary>
        LdPositiveLong = 273,
        /// <summary>LdPositiveReal.</summary>
        LdPositiveReal = 274,
        /// <summary>LdPositiveSmallestLong.</summary>
        LdPositiveSmallestLong = 275,
        /// <summary>LdPositiveSmallestReal.</summary>
        LdPositiveSmallestReal = 276,
        /// <summary>LdSingleDoubleInteger.</summary>
        LdSingleDoubleInteger = 277,
        /// <summary>LdSingleInteger.</summary>
        LdSingleInteger = 278,
        /// <summary>LdSingleLong.</summary>
        LdSingleLong = 279,
        /// <summary>LdSingleReal.</summary>
        LdSingleReal = 280,
        /// <summary>LeftRightVerticalConnector.</summary>
        LeftRightVerticalConnector = 281,
        /// <summary>LeftVerticalConnection.</summary>
        LeftVerticalConnection = 282,
        /// <summary>LimitTest.</summary>
        LimitTest = 283,
        /// <summary>Line.</summary>
        Line = 284,
        /// <summary>Link.</summary>
        Link = 285,
        /// <summary>LinkedNode.</summary>
        LinkedNode = 286,
        /// <summary>LoopBegin.</summary>
        LoopBegin = 287,
        /// <summary>LoopEnd.</summary>
        LoopEnd = 288,
        /// <summary>LosDesigner.</summary>
        LosDesigner = 289,
        /// <summary>LowerOrEqual.</summary>
        LowerOrEqual = 290,
        /// <summary>LowerThan.</summary>
        LowerThan = 291,
        /// <summary>MC_HALT_PTO.</summary>
        MC_HALT_PTO = 292,
        /// <summary>MC_MOVEABS_PTO.</summary>
        MC_MOVEABS_PTO = 293,
        /// <summary>MC_MOVEREL_PTO.</summary>
        MC_MOVEREL_PTO = 294,
        /// <summary>MC_MOVEVEL_PTO.</summary>
        MC_MOVEVEL_PTO = 295,
        /// <summary>MC_SETPOS_PTO.</summary>
        MC_SETPOS_PTO = 296,
        /// <summary>MID.</summary>
        MID = 297,
        /// <summary>MOVE.</summary>
        MOVE = 298,
        /// <summary>MaskEq.</summary>
        MaskEq = 299,
        /// <summary>MaskNotEq.</summary>
        MaskNotEq = 300,
        /// <summary>McHomePTO.</summary>
        McHomePTO = 301,
        /// <summary>McJogATV.</summary>
        McJogATV = 302,
        /// <summary>McJogAtvFunctionBlock.</summary>
        McJogAtvFunctionBlock = 303,
        /// <summary>McMoveAbsolutePTO.</summary>
        McMoveAbsolutePTO = 304,
        /// <summary>McMoveRelativePTO.</summary>
        McMoveRelativePTO = 305,
        /// <summary>McMoveVelATV.</summary>
        McMoveVelATV = 306,
        /// <summary>McMoveVelAtvFunctionBlock.</summary>
        McMoveVelAtvFunctionBlock = 307,
        /// <summary>McMoveVelocityPTO.</summary>
        McMoveVelocityPTO = 308,
        /// <summary>McPowerATV.</summary>
        McPowerATV = 309,
        /// <summary>McPowerAtvFunctionBlock.</summary>
        McPowerAtvFunctionBlock = 310,
        /// <summary>McPowerPTO.</summary>
        McPowerPTO = 311,
        /// <summary>McReadActualPositionPTO.</summary>
        McReadActualPositionPTO = 312,
        /// <summary>McReadActualVelocityPTO.</summary>
        McReadActualVelocityPTO = 313,
        /// <summary>McReadAxisErrorPTO.</summary>
        McReadAxisErrorPTO = 314,
        /// <summary>McReadMotionStateATV.</summary>
        McReadMotionStateATV = 315,
        /// <summary>McReadMotionStateAtvFunctionBlock.</summary>
        McReadMotionStateAtvFunctionBlock = 316,
        /// <summary>McReadMotionStatePTO.</summary>
        McReadMotionStatePTO = 317,
        /// <summary>McReadParameterPTO.</summary>
        McReadParameterPTO = 318,
        /// <summary>McReadStatusATV.</summary>
        McReadStatusATV = 319,
        /// <summary>McReadStatusAtvFunctionBlock.</summary>
        McReadStatusAtvFunctionBlock = 320,
        /// <summary>McReadStatusPTO.</summary>
        McReadStatusPTO = 321,
        /// <summary>McResetATV.</summary>
        McResetATV = 322,
        /// <summary>McResetAtvFunctionBlock.</summary>
        McResetAtvFunctionBlock = 323,
        /// <summary>McResetPTO.</summary>
        McResetPTO = 324,
        /// <summary>McSetPositionPTO.</summary>
        McSetPositionPTO = 325,
        /// <summary>McStopATV.</summary>
        McStopATV = 326,
        /// <summary>McStopAtvFunctionBlock.</summary>
        McStopAtvFunctionBlock = 327,
        /// <summary>McStopPTO.</summary>
        McStopPTO = 328,
        /// <summary>McTouchProbePTO.</summary>
        McTouchProbePTO = 329,
        /// <summary>McWriteParameterPTO.</summary>
        McWriteParameterPTO = 330,
        /// <summary>MotionTaskTableWait.</summary>
        MotionTaskTableWait = 331,
        /// <summary>MoveAbsoluteConf.</summary>
        MoveAbsoluteConf = 332,
        /// <summary>MoveAdditiveConf.</summary>
        MoveAdditiveConf = 333,
        /// <summary>MoveRelativeConf.</summary>
        MoveRelativeConf = 334,
        /// <summary>MoveVelocityConf.</summary>
        MoveVelocityConf = 335,
        /// <summary>NExpression.</summary>
        NExpression = 336,
        /// <summary>NOP.</summary>
        NOP = 337,
        /// <summary>NcNegativeBranchEnd.</summary>
        NcNegativeBranchEnd = 338,
        /// <summary>NcNegativeBranchStart.</summary>
        NcNegativeBranchStart = 339,
        /// <summary>NcPositiveBranchEnd.</summary>
        NcPositiveBranchEnd = 340,
        /// <summary>NcPositiveBranchStart.</summary>
        NcPositiveBranchStart = 341,
        /// <summary>Ncm.</summary>
        Ncm = 342,
        /// <summary>NegatedXorContact.</summary>
        NegatedXorContact = 343,
        /// <summary>NegativeDetectionHorizontalPowerRail.</summary>
        NegativeDetectionHorizontalPowerRail = 344,
        /// <summary>NegativeInput.</summary>
        NegativeInput = 345,
        /// <summary>NegativeOutput.</summary>
        NegativeOutput = 346,
        /// <summary>NegativeTransition.</summary>
        NegativeTransition = 347,
        /// <summary>Network.</summary>
        Network = 348,
        /// <summary>NetworkView.</summary>
        NetworkView = 349,
        /// <summary>NoNegativeBranchEnd.</summary>
        NoNegativeBranchEnd = 350,
        /// <summary>NoNegativeBranchStart.</summary>
        NoNegativeBranchStart = 351,
        /// <summary>NoPositiveBranchEnd.</summary>
        NoPositiveBranchEnd = 352,
        /// <summary>NoPositiveBranchStart.</summary>
        NoPositiveBranchStart = 353,
        /// <summary>NoRepresentation.</summary>
        NoRepresentation = 354,
        /// <summary>Node.</summary>
        Node = 355,
        /// <summary>Nom.</summary>
        Nom = 356,
        /// <summary>Nomp.</summary>
        Nomp = 357,
        /// <summary>NormallyClosedBitContact.</summary>
        NormallyClosedBitContact = 358,
        /// <summary>NormallyClosedContactV.</summary>
        NormallyClosedContactV = 359,
        /// <summary>NormallyClosedContactZ.</summary>
        NormallyClosedContactZ = 360,
        /// <summary>NormallyClosedSystemContact.</summary>
        NormallyClosedSystemContact = 361,
        /// <summary>NormallyOpenBitContact.</summary>
        NormallyOpenBitContact = 362,
        /// <summary>NormallyOpenContactV.</summary>
        NormallyOpenContactV = 363,
        /// <summary>NormallyOpenContactZ.</summary>
        NormallyOpenContactZ = 364,
        /// <summary>NormallyOpenSystemContact.</summary>
        NormallyOpenSystemContact = 365,
        /// <summary>Open.</summary>
        Open = 366,
        /// <summary>OpenPath.</summary>
        OpenPath = 367,
        /// <summary>OpenSubRoutine.</summary>
        OpenSubRoutine = 368,
        /// <summary>Or.</summary>
        Or = 369,
        /// <summary>OrBranchMerge.</summary>
        OrBranchMerge = 370,
        /// <summary>Output.</summary>
        Output = 371,
        /// <summary>ParallelBlockConnection.</summary>
        ParallelBlockConnection = 372,
        /// <summary>Paste.</summary>
        Paste = 373,
        /// <summary>PositiveInput.</summary>
        PositiveInput = 374,
        /// <summary>PositiveTransition.</summary>
        PositiveTransition = 375,
        /// <summary>Power.</summary>
        Power = 376,
        /// <summary>PulseTrain.</summary>
        PulseTrain = 377,
        /// <summary>REPLACE.</summary>
        REPLACE = 378,
        /// <summary>RIGHT.</summary>
        RIGHT = 379,
        /// <summary>RSFlipFlop.</summary>
        RSFlipFlop = 380,
        /// <summary>ReadVarBasic.</summary>
        ReadVarBasic = 381,
        /// <summary>Relay.</summary>
        Relay = 382,
        /// <summary>RepeatUntil.</summary>
        RepeatUntil = 383,
        /// <summary>RightHorizontalPowerRail.</summary>
        RightHorizontalPowerRail = 384,
        /// <summary>RightPowerRail.</summary>
        RightPowerRail = 385,
        /// <summary>RightVerticalConnection.</summary>
        RightVerticalConnection = 386,
        /// <summary>RightVerticalConnector.</summary>
        RightVerticalConnector = 387,
        /// <summary>RightVerticalPowerRail.</summary>
        RightVerticalPowerRail = 388,
        /// <summary>Rising.</summary>
        Rising = 389,
        /// <summary>RisingEdge.</summary>
        RisingEdge = 390,
        /// <summary>RisingEdgeDetection.</summary>
        RisingEdgeDetection = 391,
        /// <summary>RisingEdgeDetectionV.</summary>
        RisingEdgeDetectionV = 392,
        /// <summary>RisingEdgeDetectionZ.</summary>
        RisingEdgeDetectionZ = 393,
        /// <summary>RisingEdgeXorContact.</summary>
        RisingEdgeXorContact = 394,
        /// <summary>RisingOperator.</summary>
        RisingOperator = 395,
        /// <summary>RisingTrigger.</summary>
        RisingTrigger = 396,
        /// <summary>Rotate.</summary>
        Rotate = 397,
        /// <summary>RtcFunctionBlock.</summary>
        RtcFunctionBlock = 398,
        /// <summary>RungBreakpoint.</summary>
        RungBreakpoint = 399,
        /// <summary>RungComment.</summary>
        RungComment = 400,
        /// <summary>RungLabel.</summary>
        RungLabel = 401,
        /// <summary>SIN.</summary>
        SIN = 402,
        /// <summary>SR.</summary>
        SR = 403,
        /// <summary>SRFlipFlop.</summary>
        SRFlipFlop = 404,
        /// <summary>SaveExpression.</summary>
        SaveExpression = 405,
        /// <summary>SaveNExpression.</summary>
        SaveNExpression = 406,
        /// <summary>Sc.</summary>
        Sc = 407,
        /// <summary>Select.</summary>
        Select = 408,
        /// <summary>SendRecvMsgBasic.</summary>
        SendRecvMsgBasic = 409,
        /// <summary>SendRecvSMS.</summary>
        SendRecvSMS = 410,
        /// <summary>SerialMessage.</summary>
        SerialMessage = 411,
        /// <summary>SetBit.</summary>
        SetBit = 412,
        /// <summary>SetOutPut.</summary>
        SetOutPut = 413,
        /// <summary>SetResetRelay.</summary>
        SetResetRelay = 414,
        /// <summary>SharpEIEP.</summary>
        SharpEIEP = 415,
        /// <summary>SharpRCPR.</summary>
        SharpRCPR = 416,
        /// <summary>ShiftLeft.</summary>
        ShiftLeft = 417,
        /// <summary>ShiftRegister.</summary>
        ShiftRegister = 418,
        /// <summary>ShiftRight.</summary>
        ShiftRight = 419,
        /// <summary>Short.</summary>
        Short = 420,
        /// <summary>ShortPath.</summary>
        ShortPath = 421,
        /// <summary>SimpleComparator.</summary>
        SimpleComparator = 422,
        /// <summary>SimulatedCoil.</summary>
        SimulatedCoil = 423,
        /// <summary>SourceStep.</summary>
        SourceStep = 424,
        /// <summary>StartBlockFallingXor.</summary>
        StartBlockFallingXor = 425,
        /// <summary>StartBlockNXor.</summary>
        StartBlockNXor = 426,
        /// <summary>StartBlockRisingXor.</summary>
        StartBlockRisingXor = 427,
        /// <summary>StartBlockXor.</summary>
        StartBlockXor = 428,
        /// <summary>StartComparison.</summary>
        StartComparison = 429,
        /// <summary>StartEnd.</summary>
        StartEnd = 430,
        /// <summary>StartEndC.</summary>
        StartEndC = 431,
        /// <summary>StartEndFor.</summary>
        StartEndFor = 432,
        /// <summary>StartEndST.</summary>
        StartEndST = 433,
        /// <summary>StartFalling.</summary>
        StartFalling = 434,
        /// <summary>StartInitInstance.</summary>
        StartInitInstance = 435,
        /// <summary>StartInput.</summary>
        StartInput = 436,
        /// <summary>StartInputFalling.</summary>
        StartInputFalling = 437,
        /// <summary>StartInputNegated.</summary>
        StartInputNegated = 438,
        /// <summary>StartInputRising.</summary>
        StartInputRising = 439,
        /// <summary>StartIo.</summary>
        StartIo = 440,
        /// <summary>StartIoD.</summary>
        StartIoD = 441,
        /// <summary>StartIsEqual.</summary>
        StartIsEqual = 442,
        /// <summary>StartJump.</summary>
        StartJump = 443,
        /// <summary>StartJumpN.</summary>
        StartJumpN = 444,
        /// <summary>StartOperation.</summary>
        StartOperation = 445,
        /// <summary>StartOutput.</summary>
        StartOutput = 446,
        /// <summary>StartOutputNegated.</summary>
        StartOutputNegated = 447,
        /// <summary>StartOutputReset.</summary>
        StartOutputReset = 448,
        /// <summary>StartOutputSet.</summary>
        StartOutputSet = 449,
        /// <summary>StartRising.</summary>
        StartRising = 450,
        /// <summary>StartThen.</summary>
        StartThen = 451,
        /// <summary>StartVerticalDashDot.</summary>
        StartVerticalDashDot = 452,
        /// <summary>StartVerticalLineDotted.</summary>
        StartVerticalLineDotted = 453,
        /// <summary>StateContact.</summary>
        StateContact = 454,
        /// <summary>StateFallingEdgeContact.</summary>
        StateFallingEdgeContact = 455,
        /// <summary>StateRisingEdgeContact.</summary>
        StateRisingEdgeContact = 456,
        /// <summary>StepCounterBlock.</summary>
        StepCounterBlock = 457,
        /// <summary>Stop.</summary>
        Stop = 458,
        /// <summary>Stor.</summary>
        Stor = 459,
        /// <summary>SubRoutine.</summary>
        SubRoutine = 460,
        /// <summary>SubString.</summary>
        SubString = 461,
        /// <summary>TAN.</summary>
        TAN = 462,
        /// <summary>TargetStep.</summary>
        TargetStep = 463,
        /// <summary>TestEquality.</summary>
        TestEquality = 464,
        /// <summary>TestInequality.</summary>
        TestInequality = 465,
        /// <summary>TestInferiority.</summary>
        TestInferiority = 466,
        /// <summary>TestInferiorityOrEq.</summary>
        TestInferiorityOrEq = 467,
        /// <summary>TestSuperiority.</summary>
        TestSuperiority = 468,
        /// <summary>TestSuperiorityOrEq.</summary>
        TestSuperiorityOrEq = 469,
        /// <summary>Then.</summary>
        Then = 470,
        /// <summary>ThenClause.</summary>
        ThenClause = 471,
        /// <summary>ThenIlLineElement.</summary>
        ThenIlLineElement = 472,
        /// <summary>TransitionFallingEdge.</summary>
        TransitionFallingEdge = 473,
        /// <summary>TransitionRisingEdge.</summary>
        TransitionRisingEdge = 474,
        /// <summary>True.</summary>
        True = 475,
        /// <summary>UO_FBD_HIGH.</summary>
        UO_FBD_HIGH = 476,
        /// <summary>UO_NORM_X.</summary>
        UO_NORM_X = 477,
        /// <summary>UO_SCALE_X.</summary>
        UO_SCALE_X = 478,
        /// <summary>UdfCounter.</summary>
        UdfCounter = 479,
        /// <summary>UdfDrum.</summary>
        UdfDrum = 480,
        /// <summary>UdfFastCounter.</summary>
        UdfFastCounter = 481,
        /// <summary>UdfFrequencyGenerator.</summary>
        UdfFrequencyGenerator = 482,
        /// <summary>UdfHighSpeedCounter.</summary>
        UdfHighSpeedCounter = 483,
        /// <summary>UdfMessage.</summary>
        UdfMessage = 484,
        /// <summary>UdfPlsFunctionBlock.</summary>
        UdfPlsFunctionBlock = 485,
        /// <summary>UdfPwmFunctionBlock.</summary>
        UdfPwmFunctionBlock = 486,
        /// <summary>UdfRegister.</summary>
        UdfRegister = 487,
        /// <summary>UdfShiftRegister.</summary>
        UdfShiftRegister = 488,
        /// <summary>UdfStepCounter.</summary>
        UdfStepCounter = 489,
        /// <summary>UdfTemplateFunctionBlock.</summary>
        UdfTemplateFunctionBlock = 490,
        /// <summary>UdfTimerFunctionBlock.</summary>
        UdfTimerFunctionBlock = 491,
        /// <summary>UdfUserDefineFunctionBlock.</summary>
        UdfUserDefineFunctionBlock = 492,
        /// <summary>UnusedFunctionBlock.</summary>
        UnusedFunctionBlock = 493,
        /// <summary>UserFunction.</summary>
        UserFunction = 494,
        /// <summary>VerticalBottomLeft.</summary>
        VerticalBottomLeft = 495,
        /// <summary>VerticalBottomRight.</summary>
        VerticalBottomRight = 496,
        /// <summary>VerticalBottomRightLeft.</summary>
        VerticalBottomRightLeft = 497,
        /// <summary>VerticalConnectorClosed.</summary>
        VerticalConnectorClosed = 498,
        /// <summary>VerticalDown.</summary>
        VerticalDown = 499,
        /// <summary>VerticalDownLeft.</summary>
        VerticalDownLeft = 500,
        /// <summary>VerticalDownRight.</summary>
        VerticalDownRight = 501,
        /// <summary>VerticalDownRightLeft.</summary>
        VerticalDownRightLeft = 502,
        /// <summary>VerticalDownUp.</summary>
        VerticalDownUp = 503,
        /// <summary>VerticalDownUpCenter.</summary>
        VerticalDownUpCenter = 504,
        /// <summary>VerticalDownUpLeft.</summary>
        VerticalDownUpLeft = 505,
        /// <summary>VerticalDownUpRight.</summary>
        VerticalDownUpRight = 506,
        /// <summary>VerticalDownUpRightLeft.</summary>
        VerticalDownUpRightLeft = 507,
        /// <summary>VerticalSelector.</summary>
        VerticalSelector = 508,
        /// <summary>VerticalTopLeft.</summary>
        VerticalTopLeft = 509,
        /// <summary>VerticalTopRight.</summary>
        VerticalTopRight = 510,
        /// <summary>VerticalTopRightLeft.</summary>
        VerticalTopRightLeft = 511,
        /// <summary>VerticalUp.</summary>
        VerticalUp = 512,
        /// <summary>VerticalUpLeft.</summary>
        VerticalUpLeft = 513,
        /// <summary>VerticalUpRight.</summary>
        VerticalUpRight = 514,
        /// <summary>Virtual.</summary>
        Virtual = 515,
        /// <summary>WIRE_AFTER.</summary>
        WIRE_AFTER = 516,
        /// <summary>While.</summary>
        While = 517,
        /// <summary>WhileLabel.</summary>
        WhileLabel = 518,
        /// <summary>Wire.</summary>
        Wire = 519,
        /// <summary>WriteReadVarBasic.</summary>
        WriteReadVarBasic = 520,
        /// <summary>WriteVarBasic.</summary>
        WriteVarBasic = 521,
        /// <summary>XorContact.</summary>
        XorContact = 522,
        /// <summary>Zoom.</summary>
        Zoom = 523,
        /// <summary>forLblelment.</summary>
        forLblelment = 524,
        /// <summary>lad_Discrete.</summary>
        lad_Discrete = 525,
        /// <summary>Same as Add.</summary>
        ADD = Add,
        /// <summary>Same as RisingEdgeContact.</summary>
        AscendingEdgeDetectionContact = RisingEdgeContact,
        /// <summary>Same as UserFunctionBlock.</summary>
        BLK_UDFB = UserFunctionBlock,
        /// <summary>Same as Else.</summary>
        BaseElse = Else,
        /// <summary>Same as EndIf.</summary>
        BaseEndif = EndIf,
        /// <summary>Same as For.</summary>
        BaseFor = For,
        /// <summary>Same as EndFor.</summary>
        BaseNext = EndFor,
        /// <summary>Same as Coil.</summary>
        COIL = Coil,
        /// <summary>Same as NegatedCoil.</summary>
        COIL_NEGATED = NegatedCoil,
        /// <summary>Same as ResetCoil.</summary>
        COIL_R = ResetCoil,
        /// <summary>Same as ResetCoil.</summary>
        COIL_RESET = ResetCoil,
        /// <summary>Same as SetCoil.</summary>
        COIL_S = SetCoil,
        /// <summary>Same as SetCoil.</summary>
        COIL_SET = SetCoil,
        /// <summary>Same as CompareBlock.</summary>
        COMPARISON = CompareBlock,
        /// <summary>Same as NormallyOpenContact.</summary>
        CONTACT = NormallyOpenContact,
        /// <summary>Same as FallingEdgeContact.</summary>
        CONTACT_F_TRIG = FallingEdgeContact,
        /// <summary>Same as NormallyClosedContact.</summary>
        CONTACT_NEGATED = NormallyClosedContact,
        /// <summary>Same as RisingEdgeContact.</summary>
        CONTACT_R_TRIG = RisingEdgeContact,
        /// <summary>Same as NegatedCoil.</summary>
        CoilNC = NegatedCoil,
        /// <summary>Same as Coil.</summary>
        CoilNO = Coil,
        /// <summary>Same as NegatedCoil.</summary>
        CoilNegated = NegatedCoil,
        /// <summary>Same as ResetCoil.</summary>
        CoilReset = ResetCoil,
        /// <summary>Same as NegatedCoil.</summary>
        CoilReverse = NegatedCoil,
        /// <summary>Same as SetCoil.</summary>
        CoilSet = SetCoil,
        /// <summary>Same as CompareBlock.</summary>
        Comparator = CompareBlock,
        /// <summary>Same as CompareBlock.</summary>
        Comparison = CompareBlock,
        /// <summary>Same as CompareBlock.</summary>
        ComparisonBlock = CompareBlock,
        /// <summary>Same as CONCAT.</summary>
        Concat = CONCAT,
        /// <summary>Same as VerticalConnector.</summary>
        ConnectorVertical = VerticalConnector,
        /// <summary>Same as NormallyOpenContact.</summary>
        Contact = NormallyOpenContact,
        /// <summary>Same as FallingEdgeContact.</summary>
        ContactFE = FallingEdgeContact,
        /// <summary>Same as NormallyClosedContact.</summary>
        ContactNC = NormallyClosedContact,
        /// <summary>Same as NormallyOpenContact.</summary>
        ContactNO = NormallyOpenContact,
        /// <summary>Same as NormallyOpenContact.</summary>
        ContactNo = NormallyOpenContact,
        /// <summary>Same as RisingEdgeContact.</summary>
        ContactRE = RisingEdgeContact,
        /// <summary>Same as COS.</summary>
        Cos = COS,
        /// <summary>Same as CounterBlock.</summary>
        Counter = CounterBlock,
        /// <summary>Same as Div.</summary>
        DIV = Div,
        /// <summary>Same as FallingEdgeContact.</summary>
        DescendingEdgeDetectionContact = FallingEdgeContact,
        /// <summary>Same as NormallyOpenContact.</summary>
        DirectContact = NormallyOpenContact,
        /// <summary>Same as Div.</summary>
        Divide = Div,
        /// <summary>Same as DrumBlock.</summary>
        Drum = DrumBlock,
        /// <summary>Same as EndFor.</summary>
        Endfor = EndFor,
        /// <summary>Same as EndIf.</summary>
        Endif = EndIf,
        /// <summary>Same as Xor.</summary>
        ExclusifOr = Xor,
        /// <summary>Same as Xorf.</summary>
        ExclusifOrEdgeDetectionFalling = Xorf,
        /// <summary>Same as Xorr.</summary>
        ExclusifOrEdgeDetectionRising = Xorr,
        /// <summary>Same as EXP.</summary>
        Exp = EXP,
        /// <summary>Same as FallingEdgeContact.</summary>
        FALLING_CONTACT = FallingEdgeContact,
        /// <summary>Same as For.</summary>
        FOR = For,
        /// <summary>Same as FastCounterBlock.</summary>
        FastCounter = FastCounterBlock,
        /// <summary>Same as For.</summary>
        ForLoop = For,
        /// <summary>Same as For.</summary>
        ForStart = For,
        /// <summary>Same as FrequencyGeneratorBlock.</summary>
        FreqencyGeneration = FrequencyGeneratorBlock,
        /// <summary>Same as FrequencyGeneratorBlock.</summary>
        FrequencyGenerator = FrequencyGeneratorBlock,
        /// <summary>Same as UserFunctionBlock.</summary>
        FunctionBlockUdfb = UserFunctionBlock,
        /// <summary>Same as HighSpeedCounterBlock.</summary>
        HighSpeedCounter = HighSpeedCounterBlock,
        /// <summary>Same as HorizontalConnector.</summary>
        Horizontal = HorizontalConnector,
        /// <summary>Same as HorizontalConnector.</summary>
        HorizontalConnection = HorizontalConnector,
        /// <summary>Same as If.</summary>
        IfStart = If,
        /// <summary>Same as JUMPCN.</summary>
        JumpCN = JUMPCN,
        /// <summary>Same as Jump.</summary>
        JumpLabel = Jump,
        /// <summary>Same as Return.</summary>
        LD_RETURN = Return,
        /// <summary>Same as NormallyOpenContact.</summary>
        LadderContact = NormallyOpenContact,
        /// <summary>Same as FallingEdgeContact.</summary>
        LadderFallingEdgeContact = FallingEdgeContact,
        /// <summary>Same as For.</summary>
        LadderFor = For,
        /// <summary>Same as RisingEdgeContact.</summary>
        LadderRisingEdgeContact = RisingEdgeContact,
        /// <summary>Same as LN.</summary>
        Ln = LN,
        /// <summary>Same as LOG.</summary>
        Log = LOG,
        /// <summary>Same as Mul.</summary>
        MUL = Mul,
        /// <summary>Same as McAbortTriggerPto.</summary>
        McAbortTriggerPTO = McAbortTriggerPto,
        /// <summary>Same as MC_HALT_PTO.</summary>
        McHaltPTO = MC_HALT_PTO,
        /// <summary>Same as McMotionTaskPto.</summary>
        McMotionTaskPTO = McMotionTaskPto,
        /// <summary>Same as MessageBlock.</summary>
        Message = MessageBlock,
        /// <summary>Same as Sub.</summary>
        Minus = Sub,
        /// <summary>Same as Mod.</summary>
        Modulo = Mod,
        /// <summary>Same as MOVE.</summary>
        Move = MOVE,
        /// <summary>Same as Mul.</summary>
        Multiply = Mul,
        /// <summary>Same as NormallyClosedContact.</summary>
        NCContact = NormallyClosedContact,
        /// <summary>Same as NormallyOpenContact.</summary>
        NOContact = NormallyOpenContact,
        /// <summary>Same as None.</summary>
        NONE = None,
        /// <summary>Same as None.</summary>
        NOPROGRAMELEMENT = None,
        /// <summary>Same as NormallyClosedContact.</summary>
        Nc = NormallyClosedContact,
        /// <summary>Same as NormallyClosedContact.</summary>
        NegatedContact = NormallyClosedContact,
        /// <summary>Same as Not.</summary>
        Negation = Not,
        /// <summary>Same as NormallyOpenContact.</summary>
        No = NormallyOpenContact,
        /// <summary>Same as None.</summary>
        NoType = None,
        /// <summary>Same as NormallyOpenContact.</summary>
        NormalContact = NormallyOpenContact,
        /// <summary>Same as NormallyClosedContact.</summary>
        NormallyClosed = NormallyClosedContact,
        /// <summary>Same as Coil.</summary>
        NormallyOpenCoil = Coil,
        /// <summary>Same as NormallyOpenContact.</summary>
        NormallyOpened = NormallyOpenContact,
        /// <summary>Same as NormallyOpenContact.</summary>
        NormallyOpenedContact = NormallyOpenContact,
        /// <summary>Same as NegatedCoil.</summary>
        NormallyReverseCoil = NegatedCoil,
        /// <summary>Same as Not.</summary>
        NotOperator = Not,
        /// <summary>Same as None.</summary>
        Null = None,
        /// <summary>Same as OperateBlock.</summary>
        OPERATION = OperateBlock,
        /// <summary>Same as OperateBlock.</summary>
        OperationBlock = OperateBlock,
        /// <summary>Same as PulseBlock.</summary>
        Pls = PulseBlock,
        /// <summary>Same as Add.</summary>
        Plus = Add,
        /// <summary>Same as PulseWidthModulationBlock.</summary>
        PulseWidthModulation = PulseWidthModulationBlock,
        /// <summary>Same as PulseWidthModulationBlock.</summary>
        Pwm = PulseWidthModulationBlock,
        /// <summary>Same as Return.</summary>
        RETURN = Return,
        /// <summary>Same as RisingEdgeContact.</summary>
        RISING_CONTACT = RisingEdgeContact,
        /// <summary>Same as Label.</summary>
        Receiver_LABEL = Label,
        /// <summary>Same as RegisterBlock.</summary>
        Register = RegisterBlock,
        /// <summary>Same as ResetCoil.</summary>
        Reset = ResetCoil,
        /// <summary>Same as Return.</summary>
        ReturnPou = Return,
        /// <summary>Same as Sqrt.</summary>
        SQRT = Sqrt,
        /// <summary>Same as Sub.</summary>
        SUB = Sub,
        /// <summary>Same as SetCoil.</summary>
        Set = SetCoil,
        /// <summary>Same as ShiftBitRegisterBlock.</summary>
        ShiftBitRegister = ShiftBitRegisterBlock,
        /// <summary>Same as Coil.</summary>
        SimpleCoil = Coil,
        /// <summary>Same as SIN.</summary>
        Sin = SIN,
        /// <summary>Same as Jump.</summary>
        Source_JUMP = Jump,
        /// <summary>Same as Sqrt.</summary>
        SquareRoot = Sqrt,
        /// <summary>Same as Else.</summary>
        StartElse = Else,
        /// <summary>Same as EndIf.</summary>
        StartEndIf = EndIf,
        /// <summary>Same as For.</summary>
        StartFor = For,
        /// <summary>Same as If.</summary>
        StartIf = If,
        /// <summary>Same as Coil.</summary>
        StraightCoil = Coil,
        /// <summary>Same as TAN.</summary>
        Tan = TAN,
        /// <summary>Same as TimerBlock.</summary>
        Timer = TimerBlock,
        /// <summary>Same as None.</summary>
        Uninitialized = None,
        /// <summary>Same as UserFunctionBlock.</summary>
        UserDefineFunctionBlock = UserFunctionBlock,
        /// <summary>Same as VerticalConnector.</summary>
        V_LINE_CONNECTION = VerticalConnector,
        /// <summary>Same as VerticalConnector.</summary>
        VerticalConnection = VerticalConnector,
        /// <summary>Same as HorizontalConnector.</summary>
        WIRE_RIGHT = HorizontalConnector,
        /// <summary>Same as Xor.</summary>
        XOR = Xor,
        /// <summary>Same as Xorf.</summary>
        XORF = Xorf,
        /// <summary>Same as Xorn.</summary>
        XORN = Xorn,
        /// <summary>Same as Xorr.</summary>
        XORR = Xorr,
        /// <summary>Same as Xor.</summary>
        XorOperator = Xor,
        /// <summary>Same as CompareBlock.</summary>
        lad_Compare = CompareBlock,
        /// <summary>Same as OperateBlock.</summary>
        lad_Operate = OperateBlock,
        /// <summary>Same as UserFunctionBlock.</summary>
        lad_UserFunctionBlock = UserFunctionBlock
    }
}

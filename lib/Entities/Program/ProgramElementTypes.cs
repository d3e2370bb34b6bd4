namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// Kind of a program element (ladder cell, IL structure, function block, grafcet item). The files that use it speak several vocabularies: names that mean one element share its value, unless one switch needs them apart.
    /// </summary>
    public enum ProgramElementTypes
    {
        /// <summary>None.</summary>
        None = 0,
        /// <summary>Same as None.</summary>
        NONE = None,
        /// <summary>Same as None.</summary>
        Null = None,
        /// <summary>Same as None.</summary>
        NoType = None,
        /// <summary>Same as None.</summary>
        NOPROGRAMELEMENT = None,
        /// <summary>Same as None.</summary>
        Uninitialized = None,
        /// <summary>NormallyOpenContact.</summary>
        NormallyOpenContact = 1,
        /// <summary>Same as NormallyOpenContact.</summary>
        ContactNO = NormallyOpenContact,
        /// <summary>Same as NormallyOpenContact.</summary>
        ContactNo = NormallyOpenContact,
        /// <summary>Same as NormallyOpenContact.</summary>
        NOContact = NormallyOpenContact,
        /// <summary>Same as NormallyOpenContact.</summary>
        No = NormallyOpenContact,
        /// <summary>Same as NormallyOpenContact.</summary>
        NormallyOpened = NormallyOpenContact,
        /// <summary>Same as NormallyOpenContact.</summary>
        NormalContact = NormallyOpenContact,
        /// <summary>Same as NormallyOpenContact.</summary>
        DirectContact = NormallyOpenContact,
        /// <summary>Same as NormallyOpenContact.</summary>
        CONTACT = NormallyOpenContact,
        /// <summary>Same as NormallyOpenContact.</summary>
        Contact = NormallyOpenContact,
        /// <summary>Same as NormallyOpenContact.</summary>
        LadderContact = NormallyOpenContact,
        /// <summary>NormallyOpenedContact.</summary>
        NormallyOpenedContact = 2,
        /// <summary>NormallyClosedContact.</summary>
        NormallyClosedContact = 3,
        /// <summary>Same as NormallyClosedContact.</summary>
        ContactNC = NormallyClosedContact,
        /// <summary>Same as NormallyClosedContact.</summary>
        NCContact = NormallyClosedContact,
        /// <summary>Same as NormallyClosedContact.</summary>
        Nc = NormallyClosedContact,
        /// <summary>Same as NormallyClosedContact.</summary>
        NormallyClosed = NormallyClosedContact,
        /// <summary>Same as NormallyClosedContact.</summary>
        CONTACT_NEGATED = NormallyClosedContact,
        /// <summary>NegatedContact.</summary>
        NegatedContact = 4,
        /// <summary>RisingEdgeContact.</summary>
        RisingEdgeContact = 5,
        /// <summary>Same as RisingEdgeContact.</summary>
        ContactRE = RisingEdgeContact,
        /// <summary>Same as RisingEdgeContact.</summary>
        LadderRisingEdgeContact = RisingEdgeContact,
        /// <summary>Same as RisingEdgeContact.</summary>
        RISING_CONTACT = RisingEdgeContact,
        /// <summary>Same as RisingEdgeContact.</summary>
        CONTACT_R_TRIG = RisingEdgeContact,
        /// <summary>AscendingEdgeDetectionContact.</summary>
        AscendingEdgeDetectionContact = 6,
        /// <summary>FallingEdgeContact.</summary>
        FallingEdgeContact = 7,
        /// <summary>Same as FallingEdgeContact.</summary>
        ContactFE = FallingEdgeContact,
        /// <summary>Same as FallingEdgeContact.</summary>
        LadderFallingEdgeContact = FallingEdgeContact,
        /// <summary>Same as FallingEdgeContact.</summary>
        FALLING_CONTACT = FallingEdgeContact,
        /// <summary>Same as FallingEdgeContact.</summary>
        CONTACT_F_TRIG = FallingEdgeContact,
        /// <summary>DescendingEdgeDetectionContact.</summary>
        DescendingEdgeDetectionContact = 8,
        /// <summary>Coil.</summary>
        Coil = 9,
        /// <summary>Same as Coil.</summary>
        COIL = Coil,
        /// <summary>Same as Coil.</summary>
        NormallyOpenCoil = Coil,
        /// <summary>Same as Coil.</summary>
        StraightCoil = Coil,
        /// <summary>Same as Coil.</summary>
        CoilNO = Coil,
        /// <summary>SimpleCoil.</summary>
        SimpleCoil = 10,
        /// <summary>NegatedCoil.</summary>
        NegatedCoil = 11,
        /// <summary>Same as NegatedCoil.</summary>
        CoilNC = NegatedCoil,
        /// <summary>Same as NegatedCoil.</summary>
        CoilNegated = NegatedCoil,
        /// <summary>Same as NegatedCoil.</summary>
        COIL_NEGATED = NegatedCoil,
        /// <summary>Same as NegatedCoil.</summary>
        NormallyReverseCoil = NegatedCoil,
        /// <summary>CoilReverse.</summary>
        CoilReverse = 12,
        /// <summary>SetCoil.</summary>
        SetCoil = 13,
        /// <summary>Same as SetCoil.</summary>
        Set = SetCoil,
        /// <summary>Same as SetCoil.</summary>
        CoilSet = SetCoil,
        /// <summary>Same as SetCoil.</summary>
        COIL_SET = SetCoil,
        /// <summary>Same as SetCoil.</summary>
        COIL_S = SetCoil,
        /// <summary>ResetCoil.</summary>
        ResetCoil = 14,
        /// <summary>Same as ResetCoil.</summary>
        Reset = ResetCoil,
        /// <summary>Same as ResetCoil.</summary>
        CoilReset = ResetCoil,
        /// <summary>Same as ResetCoil.</summary>
        COIL_RESET = ResetCoil,
        /// <summary>Same as ResetCoil.</summary>
        COIL_R = ResetCoil,
        /// <summary>CompareBlock.</summary>
        CompareBlock = 15,
        /// <summary>Same as CompareBlock.</summary>
        ComparisonBlock = CompareBlock,
        /// <summary>Same as CompareBlock.</summary>
        Comparison = CompareBlock,
        /// <summary>Same as CompareBlock.</summary>
        COMPARISON = CompareBlock,
        /// <summary>Same as CompareBlock.</summary>
        Comparator = CompareBlock,
        /// <summary>Same as CompareBlock.</summary>
        lad_Compare = CompareBlock,
        /// <summary>OperateBlock.</summary>
        OperateBlock = 16,
        /// <summary>Same as OperateBlock.</summary>
        OperationBlock = OperateBlock,
        /// <summary>Same as OperateBlock.</summary>
        OPERATION = OperateBlock,
        /// <summary>Same as OperateBlock.</summary>
        lad_Operate = OperateBlock,
        /// <summary>For.</summary>
        For = 17,
        /// <summary>Same as For.</summary>
        FOR = For,
        /// <summary>Same as For.</summary>
        LadderFor = For,
        /// <summary>Same as For.</summary>
        BaseFor = For,
        /// <summary>Same as For.</summary>
        ForLoop = For,
        /// <summary>Same as For.</summary>
        ForStart = For,
        /// <summary>Same as For.</summary>
        StartFor = For,
        /// <summary>EndFor.</summary>
        EndFor = 18,
        /// <summary>Same as EndFor.</summary>
        Endfor = EndFor,
        /// <summary>Same as EndFor.</summary>
        BaseNext = EndFor,
        /// <summary>If.</summary>
        If = 19,
        /// <summary>Same as If.</summary>
        IfStart = If,
        /// <summary>Same as If.</summary>
        StartIf = If,
        /// <summary>Else.</summary>
        Else = 20,
        /// <summary>Same as Else.</summary>
        BaseElse = Else,
        /// <summary>Same as Else.</summary>
        StartElse = Else,
        /// <summary>EndIf.</summary>
        EndIf = 21,
        /// <summary>Same as EndIf.</summary>
        Endif = EndIf,
        /// <summary>Same as EndIf.</summary>
        BaseEndif = EndIf,
        /// <summary>Same as EndIf.</summary>
        StartEndIf = EndIf,
        /// <summary>Xor.</summary>
        Xor = 22,
        /// <summary>Same as Xor.</summary>
        XOR = Xor,
        /// <summary>Same as Xor.</summary>
        XorOperator = Xor,
        /// <summary>Same as Xor.</summary>
        ExclusifOr = Xor,
        /// <summary>Xorr.</summary>
        Xorr = 23,
        /// <summary>Same as Xorr.</summary>
        XORR = Xorr,
        /// <summary>Same as Xorr.</summary>
        ExclusifOrEdgeDetectionRising = Xorr,
        /// <summary>Xorf.</summary>
        Xorf = 24,
        /// <summary>Same as Xorf.</summary>
        XORF = Xorf,
        /// <summary>Same as Xorf.</summary>
        ExclusifOrEdgeDetectionFalling = Xorf,
        /// <summary>Xorn.</summary>
        Xorn = 25,
        /// <summary>Same as Xorn.</summary>
        XORN = Xorn,
        /// <summary>TimerBlock.</summary>
        TimerBlock = 26,
        /// <summary>Same as TimerBlock.</summary>
        Timer = TimerBlock,
        /// <summary>CounterBlock.</summary>
        CounterBlock = 27,
        /// <summary>Same as CounterBlock.</summary>
        Counter = CounterBlock,
        /// <summary>DrumBlock.</summary>
        DrumBlock = 28,
        /// <summary>Same as DrumBlock.</summary>
        Drum = DrumBlock,
        /// <summary>RegisterBlock.</summary>
        RegisterBlock = 29,
        /// <summary>Same as RegisterBlock.</summary>
        Register = RegisterBlock,
        /// <summary>FastCounterBlock.</summary>
        FastCounterBlock = 30,
        /// <summary>Same as FastCounterBlock.</summary>
        FastCounter = FastCounterBlock,
        /// <summary>HighSpeedCounterBlock.</summary>
        HighSpeedCounterBlock = 31,
        /// <summary>Same as HighSpeedCounterBlock.</summary>
        HighSpeedCounter = HighSpeedCounterBlock,
        /// <summary>MessageBlock.</summary>
        MessageBlock = 32,
        /// <summary>Same as MessageBlock.</summary>
        Message = MessageBlock,
        /// <summary>ShiftBitRegisterBlock.</summary>
        ShiftBitRegisterBlock = 33,
        /// <summary>Same as ShiftBitRegisterBlock.</summary>
        ShiftBitRegister = ShiftBitRegisterBlock,
        /// <summary>PulseWidthModulationBlock.</summary>
        PulseWidthModulationBlock = 34,
        /// <summary>Same as PulseWidthModulationBlock.</summary>
        PulseWidthModulation = PulseWidthModulationBlock,
        /// <summary>Same as PulseWidthModulationBlock.</summary>
        Pwm = PulseWidthModulationBlock,
        /// <summary>FrequencyGeneratorBlock.</summary>
        FrequencyGeneratorBlock = 35,
        /// <summary>Same as FrequencyGeneratorBlock.</summary>
        FrequencyGenerator = FrequencyGeneratorBlock,
        /// <summary>Same as FrequencyGeneratorBlock.</summary>
        FreqencyGeneration = FrequencyGeneratorBlock,
        /// <summary>PulseBlock.</summary>
        PulseBlock = 36,
        /// <summary>Same as PulseBlock.</summary>
        Pls = PulseBlock,
        /// <summary>UserFunctionBlock.</summary>
        UserFunctionBlock = 37,
        /// <summary>Same as UserFunctionBlock.</summary>
        UserDefineFunctionBlock = UserFunctionBlock,
        /// <summary>Same as UserFunctionBlock.</summary>
        FunctionBlockUdfb = UserFunctionBlock,
        /// <summary>Same as UserFunctionBlock.</summary>
        lad_UserFunctionBlock = UserFunctionBlock,
        /// <summary>Same as UserFunctionBlock.</summary>
        BLK_UDFB = UserFunctionBlock,
        /// <summary>Div.</summary>
        Div = 38,
        /// <summary>Same as Div.</summary>
        DIV = Div,
        /// <summary>Same as Div.</summary>
        Divide = Div,
        /// <summary>Mul.</summary>
        Mul = 39,
        /// <summary>Same as Mul.</summary>
        MUL = Mul,
        /// <summary>Same as Mul.</summary>
        Multiply = Mul,
        /// <summary>Mod.</summary>
        Mod = 40,
        /// <summary>Same as Mod.</summary>
        Modulo = Mod,
        /// <summary>Sqrt.</summary>
        Sqrt = 41,
        /// <summary>Same as Sqrt.</summary>
        SQRT = Sqrt,
        /// <summary>Same as Sqrt.</summary>
        SquareRoot = Sqrt,
        /// <summary>Add.</summary>
        Add = 42,
        /// <summary>Same as Add.</summary>
        ADD = Add,
        /// <summary>Same as Add.</summary>
        Plus = Add,
        /// <summary>Sub.</summary>
        Sub = 43,
        /// <summary>Same as Sub.</summary>
        SUB = Sub,
        /// <summary>Same as Sub.</summary>
        Minus = Sub,
        /// <summary>McAbortTriggerPto.</summary>
        McAbortTriggerPto = 44,
        /// <summary>Same as McAbortTriggerPto.</summary>
        McAbortTriggerPTO = McAbortTriggerPto,
        /// <summary>McMotionTaskPto.</summary>
        McMotionTaskPto = 45,
        /// <summary>Same as McMotionTaskPto.</summary>
        McMotionTaskPTO = McMotionTaskPto,
        /// <summary>Jump.</summary>
        Jump = 46,
        /// <summary>Same as Jump.</summary>
        JumpLabel = Jump,
        /// <summary>Same as Jump.</summary>
        Source_JUMP = Jump,
        /// <summary>Label.</summary>
        Label = 47,
        /// <summary>Same as Label.</summary>
        Receiver_LABEL = Label,
        /// <summary>Return.</summary>
        Return = 48,
        /// <summary>Same as Return.</summary>
        RETURN = Return,
        /// <summary>Same as Return.</summary>
        LD_RETURN = Return,
        /// <summary>Same as Return.</summary>
        ReturnPou = Return,
        /// <summary>HorizontalConnector.</summary>
        HorizontalConnector = 49,
        /// <summary>Same as HorizontalConnector.</summary>
        Horizontal = HorizontalConnector,
        /// <summary>Same as HorizontalConnector.</summary>
        HorizontalConnection = HorizontalConnector,
        /// <summary>Same as HorizontalConnector.</summary>
        WIRE_RIGHT = HorizontalConnector,
        /// <summary>VerticalConnector.</summary>
        VerticalConnector = 50,
        /// <summary>Same as VerticalConnector.</summary>
        VerticalConnection = VerticalConnector,
        /// <summary>Same as VerticalConnector.</summary>
        ConnectorVertical = VerticalConnector,
        /// <summary>Same as VerticalConnector.</summary>
        V_LINE_CONNECTION = VerticalConnector,
        /// <summary>Not.</summary>
        Not = 51,
        /// <summary>Same as Not.</summary>
        NotOperator = Not,
        /// <summary>Negation.</summary>
        Negation = 52,
        /// <summary>ACOS.</summary>
        ACOS = 53,
        /// <summary>ASIN.</summary>
        ASIN = 54,
        /// <summary>ATAN.</summary>
        ATAN = 55,
        /// <summary>Abs.</summary>
        Abs = 56,
        /// <summary>Action.</summary>
        Action = 57,
        /// <summary>And.</summary>
        And = 58,
        /// <summary>Assertion.</summary>
        Assertion = 59,
        /// <summary>Assign.</summary>
        Assign = 60,
        /// <summary>BeginOfFBD.</summary>
        BeginOfFBD = 61,
        /// <summary>BlockConnection.</summary>
        BlockConnection = 62,
        /// <summary>BlockEnd.</summary>
        BlockEnd = 63,
        /// <summary>BlockPou.</summary>
        BlockPou = 64,
        /// <summary>Branch.</summary>
        Branch = 65,
        /// <summary>BranchClose.</summary>
        BranchClose = 66,
        /// <summary>BranchEnd.</summary>
        BranchEnd = 67,
        /// <summary>BranchMode.</summary>
        BranchMode = 68,
        /// <summary>BranchNormallyOpenContact.</summary>
        BranchNormallyOpenContact = 69,
        /// <summary>BranchOR.</summary>
        BranchOR = 70,
        /// <summary>BranchOpen.</summary>
        BranchOpen = 71,
        /// <summary>BranchSimulatedCoil.</summary>
        BranchSimulatedCoil = 72,
        /// <summary>COIL_F_TRIG.</summary>
        COIL_F_TRIG = 73,
        /// <summary>COIL_R_TRIG.</summary>
        COIL_R_TRIG = 74,
        /// <summary>CONCAT.</summary>
        CONCAT = 75,
        /// <summary>Same as CONCAT.</summary>
        Concat = CONCAT,
        /// <summary>CONNECTION_LINK_END.</summary>
        CONNECTION_LINK_END = 76,
        /// <summary>CONNECTION_LINK_ENDCHILD.</summary>
        CONNECTION_LINK_ENDCHILD = 77,
        /// <summary>CONNECTION_LINK_START.</summary>
        CONNECTION_LINK_START = 78,
        /// <summary>CONNECTION_LINK_STARTCHILD.</summary>
        CONNECTION_LINK_STARTCHILD = 79,
        /// <summary>COS.</summary>
        COS = 80,
        /// <summary>Same as COS.</summary>
        Cos = COS,
        /// <summary>CalEnd.</summary>
        CalEnd = 81,
        /// <summary>Call.</summary>
        Call = 82,
        /// <summary>Cell.</summary>
        Cell = 83,
        /// <summary>ClassUdfb.</summary>
        ClassUdfb = 84,
        /// <summary>CoilCreate.</summary>
        CoilCreate = 85,
        /// <summary>CoilFE.</summary>
        CoilFE = 86,
        /// <summary>CoilInsert.</summary>
        CoilInsert = 87,
        /// <summary>CoilInvert.</summary>
        CoilInvert = 88,
        /// <summary>CoilNOTNcToReset.</summary>
        CoilNOTNcToReset = 89,
        /// <summary>CoilNOTNcToSet.</summary>
        CoilNOTNcToSet = 90,
        /// <summary>CoilNOTNoToReset.</summary>
        CoilNOTNoToReset = 91,
        /// <summary>CoilNOTNoToSet.</summary>
        CoilNOTNoToSet = 92,
        /// <summary>CoilNOToCoilNC.</summary>
        CoilNOToCoilNC = 93,
        /// <summary>CoilNReset.</summary>
        CoilNReset = 94,
        /// <summary>CoilNSet.</summary>
        CoilNSet = 95,
        /// <summary>CoilNcToNegR.</summary>
        CoilNcToNegR = 96,
        /// <summary>CoilNcToPosR.</summary>
        CoilNcToPosR = 97,
        /// <summary>CoilNcToReset.</summary>
        CoilNcToReset = 98,
        /// <summary>CoilNcToSet.</summary>
        CoilNcToSet = 99,
        /// <summary>CoilNoToNegR.</summary>
        CoilNoToNegR = 100,
        /// <summary>CoilNoToPosR.</summary>
        CoilNoToPosR = 101,
        /// <summary>CoilNoToReset.</summary>
        CoilNoToReset = 102,
        /// <summary>CoilNoToSet.</summary>
        CoilNoToSet = 103,
        /// <summary>CoilNotConservedReset.</summary>
        CoilNotConservedReset = 104,
        /// <summary>CoilNotConservedSet.</summary>
        CoilNotConservedSet = 105,
        /// <summary>CoilOperation.</summary>
        CoilOperation = 106,
        /// <summary>CoilOperationD.</summary>
        CoilOperationD = 107,
        /// <summary>CoilPulseFe.</summary>
        CoilPulseFe = 108,
        /// <summary>CoilPulseRe.</summary>
        CoilPulseRe = 109,
        /// <summary>CoilPulseReset.</summary>
        CoilPulseReset = 110,
        /// <summary>CoilPulseSet.</summary>
        CoilPulseSet = 111,
        /// <summary>CoilRE.</summary>
        CoilRE = 112,
        /// <summary>CoilRemove.</summary>
        CoilRemove = 113,
        /// <summary>CoilToResetDominant.</summary>
        CoilToResetDominant = 114,
        /// <summary>CoilToResetDominantNot.</summary>
        CoilToResetDominantNot = 115,
        /// <summary>CoilToSetDominant.</summary>
        CoilToSetDominant = 116,
        /// <summary>CoilToSetDominantNot.</summary>
        CoilToSetDominantNot = 117,
        /// <summary>Coil_FallingEdgeDetection.</summary>
        Coil_FallingEdgeDetection = 118,
        /// <summary>Comment.</summary>
        Comment = 119,
        /// <summary>ConditionBegin.</summary>
        ConditionBegin = 120,
        /// <summary>ConditionEnd.</summary>
        ConditionEnd = 121,
        /// <summary>ConditionalJump.</summary>
        ConditionalJump = 122,
        /// <summary>ConnAddiction.</summary>
        ConnAddiction = 123,
        /// <summary>Connection.</summary>
        Connection = 124,
        /// <summary>Connector.</summary>
        Connector = 125,
        /// <summary>ConnectorEmpty.</summary>
        ConnectorEmpty = 126,
        /// <summary>ContactEdge.</summary>
        ContactEdge = 127,
        /// <summary>ContactNOToContactNC.</summary>
        ContactNOToContactNC = 128,
        /// <summary>ContactOrCoil.</summary>
        ContactOrCoil = 129,
        /// <summary>CounterDown.</summary>
        CounterDown = 130,
        /// <summary>CounterLoop.</summary>
        CounterLoop = 131,
        /// <summary>CounterUpDown.</summary>
        CounterUpDown = 132,
        /// <summary>DELETE.</summary>
        DELETE = 133,
        /// <summary>DataLogging.</summary>
        DataLogging = 134,
        /// <summary>DataLoggingFunctionBlock.</summary>
        DataLoggingFunctionBlock = 135,
        /// <summary>Different.</summary>
        Different = 136,
        /// <summary>ET_CONV.</summary>
        ET_CONV = 137,
        /// <summary>ET_VAR_OUT.</summary>
        ET_VAR_OUT = 138,
        /// <summary>EXP.</summary>
        EXP = 139,
        /// <summary>Same as EXP.</summary>
        Exp = EXP,
        /// <summary>EdgeFalling.</summary>
        EdgeFalling = 140,
        /// <summary>EdgeRising.</summary>
        EdgeRising = 141,
        /// <summary>ElementComparator.</summary>
        ElementComparator = 142,
        /// <summary>ElseCondition.</summary>
        ElseCondition = 143,
        /// <summary>ElseIfLabel.</summary>
        ElseIfLabel = 144,
        /// <summary>ElseIlLineElement.</summary>
        ElseIlLineElement = 145,
        /// <summary>ElseLabel.</summary>
        ElseLabel = 146,
        /// <summary>Empty.</summary>
        Empty = 147,
        /// <summary>EnEndHeader.</summary>
        EnEndHeader = 148,
        /// <summary>End.</summary>
        End = 149,
        /// <summary>EndCn.</summary>
        EndCn = 150,
        /// <summary>EndElse.</summary>
        EndElse = 151,
        /// <summary>EndForIlLineElement.</summary>
        EndForIlLineElement = 152,
        /// <summary>EndIfCondition.</summary>
        EndIfCondition = 153,
        /// <summary>EndIfIlLineElement.</summary>
        EndIfIlLineElement = 154,
        /// <summary>EndIfLabel.</summary>
        EndIfLabel = 155,
        /// <summary>EndOfFBD.</summary>
        EndOfFBD = 156,
        /// <summary>EndOfSubRoutine.</summary>
        EndOfSubRoutine = 157,
        /// <summary>EndSubroutine.</summary>
        EndSubroutine = 158,
        /// <summary>EndT.</summary>
        EndT = 159,
        /// <summary>EndTransition.</summary>
        EndTransition = 160,
        /// <summary>EndWhileLabel.</summary>
        EndWhileLabel = 161,
        /// <summary>Equal.</summary>
        Equal = 162,
        /// <summary>ErrorNode.</summary>
        ErrorNode = 163,
        /// <summary>ExclusifOrEdgeDetectionBoth.</summary>
        ExclusifOrEdgeDetectionBoth = 164,
        /// <summary>ExtendedComparator.</summary>
        ExtendedComparator = 165,
        /// <summary>FBD_ADD.</summary>
        FBD_ADD = 166,
        /// <summary>FBD_ADD_REAL.</summary>
        FBD_ADD_REAL = 167,
        /// <summary>FBD_DIVIDE.</summary>
        FBD_DIVIDE = 168,
        /// <summary>FBD_DIVIDE_REAL.</summary>
        FBD_DIVIDE_REAL = 169,
        /// <summary>FBD_LOW.</summary>
        FBD_LOW = 170,
        /// <summary>FBD_MOD.</summary>
        FBD_MOD = 171,
        /// <summary>FBD_MOVE.</summary>
        FBD_MOVE = 172,
        /// <summary>FBD_MULTIPLY.</summary>
        FBD_MULTIPLY = 173,
        /// <summary>FBD_MULTIPLY_REAL.</summary>
        FBD_MULTIPLY_REAL = 174,
        /// <summary>FBD_RSAT.</summary>
        FBD_RSAT = 175,
        /// <summary>FBD_SAT.</summary>
        FBD_SAT = 176,
        /// <summary>FBD_SUBTRACT.</summary>
        FBD_SUBTRACT = 177,
        /// <summary>FBD_SUBTRACT_REAL.</summary>
        FBD_SUBTRACT_REAL = 178,
        /// <summary>FCNComparison.</summary>
        FCNComparison = 179,
        /// <summary>FCNOperation.</summary>
        FCNOperation = 180,
        /// <summary>Falling.</summary>
        Falling = 181,
        /// <summary>FallingEdge.</summary>
        FallingEdge = 182,
        /// <summary>FallingEdgeComparator.</summary>
        FallingEdgeComparator = 183,
        /// <summary>FallingEdgeDetection.</summary>
        FallingEdgeDetection = 184,
        /// <summary>FallingEdgeDetectionV.</summary>
        FallingEdgeDetectionV = 185,
        /// <summary>FallingEdgeDetectionZ.</summary>
        FallingEdgeDetectionZ = 186,
        /// <summary>FallingEdgeXorContact.</summary>
        FallingEdgeXorContact = 187,
        /// <summary>FallingOperator.</summary>
        FallingOperator = 188,
        /// <summary>FallingTrigger.</summary>
        FallingTrigger = 189,
        /// <summary>False.</summary>
        False = 190,
        /// <summary>FbContact.</summary>
        FbContact = 191,
        /// <summary>FbDecomposition.</summary>
        FbDecomposition = 192,
        /// <summary>FbUsedInProgram.</summary>
        FbUsedInProgram = 193,
        /// <summary>Fb_McHaltPto.</summary>
        Fb_McHaltPto = 194,
        /// <summary>Fb_McHomePto.</summary>
        Fb_McHomePto = 195,
        /// <summary>Fb_McMoveAbsolutePto.</summary>
        Fb_McMoveAbsolutePto = 196,
        /// <summary>Fb_McMoveRelativePto.</summary>
        Fb_McMoveRelativePto = 197,
        /// <summary>Fb_McMoveVelocityPto.</summary>
        Fb_McMoveVelocityPto = 198,
        /// <summary>Fb_McPowerPto.</summary>
        Fb_McPowerPto = 199,
        /// <summary>Fb_McReadActualPositionPto.</summary>
        Fb_McReadActualPositionPto = 200,
        /// <summary>Fb_McReadActualVelocityPto.</summary>
        Fb_McReadActualVelocityPto = 201,
        /// <summary>Fb_McReadAxisErrorPto.</summary>
        Fb_McReadAxisErrorPto = 202,
        /// <summary>Fb_McReadMotionStatePto.</summary>
        Fb_McReadMotionStatePto = 203,
        /// <summary>Fb_McReadParameterPto.</summary>
        Fb_McReadParameterPto = 204,
        /// <summary>Fb_McReadStsPto.</summary>
        Fb_McReadStsPto = 205,
        /// <summary>Fb_McResetPto.</summary>
        Fb_McResetPto = 206,
        /// <summary>Fb_McSetPositionPto.</summary>
        Fb_McSetPositionPto = 207,
        /// <summary>Fb_McStopPto.</summary>
        Fb_McStopPto = 208,
        /// <summary>Fb_McTouchProbePto.</summary>
        Fb_McTouchProbePto = 209,
        /// <summary>Fb_McWriteParameterPto.</summary>
        Fb_McWriteParameterPto = 210,
        /// <summary>Fbkend.</summary>
        Fbkend = 211,
        /// <summary>ForCondition.</summary>
        ForCondition = 212,
        /// <summary>ForEndIteration.</summary>
        ForEndIteration = 213,
        /// <summary>ForIlLineElement.</summary>
        ForIlLineElement = 214,
        /// <summary>ForIteration.</summary>
        ForIteration = 215,
        /// <summary>Function.</summary>
        Function = 216,
        /// <summary>FunctionBlock.</summary>
        FunctionBlock = 217,
        /// <summary>FunctionBlockJunctionOrConnectorVertical.</summary>
        FunctionBlockJunctionOrConnectorVertical = 218,
        /// <summary>FunctionBlockNegatedOutput.</summary>
        FunctionBlockNegatedOutput = 219,
        /// <summary>FunctionBlockOutput.</summary>
        FunctionBlockOutput = 220,
        /// <summary>GrafcetDiagnosisTransitionCoil.</summary>
        GrafcetDiagnosisTransitionCoil = 221,
        /// <summary>GrafcetTransitionCoil.</summary>
        GrafcetTransitionCoil = 222,
        /// <summary>GreaterOrEqual.</summary>
        GreaterOrEqual = 223,
        /// <summary>GreaterThan.</summary>
        GreaterThan = 224,
        /// <summary>HidingVariable.</summary>
        HidingVariable = 225,
        /// <summary>HorizontalConnectorClosed.</summary>
        HorizontalConnectorClosed = 226,
        /// <summary>HorizontalSelector.</summary>
        HorizontalSelector = 227,
        /// <summary>HybridNodeEmptyFilled.</summary>
        HybridNodeEmptyFilled = 228,
        /// <summary>IL_AND_AR.</summary>
        IL_AND_AR = 229,
        /// <summary>IL_AND_AR_NOT.</summary>
        IL_AND_AR_NOT = 230,
        /// <summary>IL_LD_AR.</summary>
        IL_LD_AR = 231,
        /// <summary>IL_LD_AR_NOT.</summary>
        IL_LD_AR_NOT = 232,
        /// <summary>IL_LD_FB_OUTPUT.</summary>
        IL_LD_FB_OUTPUT = 233,
        /// <summary>IL_OR_AR.</summary>
        IL_OR_AR = 234,
        /// <summary>IL_OR_AR_NOT.</summary>
        IL_OR_AR_NOT = 235,
        /// <summary>IL_ST_AR.</summary>
        IL_ST_AR = 236,
        /// <summary>IL_ST_AR_NOT.</summary>
        IL_ST_AR_NOT = 237,
        /// <summary>IL_XOR_AR.</summary>
        IL_XOR_AR = 238,
        /// <summary>IL_XOR_AR_NOT.</summary>
        IL_XOR_AR_NOT = 239,
        /// <summary>INSERT.</summary>
        INSERT = 240,
        /// <summary>INSTRUCTION_COIL.</summary>
        INSTRUCTION_COIL = 241,
        /// <summary>INSTRUCTION_LABEL.</summary>
        INSTRUCTION_LABEL = 242,
        /// <summary>INVERSE_FALLING_CONTACT.</summary>
        INVERSE_FALLING_CONTACT = 243,
        /// <summary>INVERSE_RISING_CONTACT.</summary>
        INVERSE_RISING_CONTACT = 244,
        /// <summary>IfCondition.</summary>
        IfCondition = 245,
        /// <summary>IfElseCondition.</summary>
        IfElseCondition = 246,
        /// <summary>IfIlLineElement.</summary>
        IfIlLineElement = 247,
        /// <summary>IfLabel.</summary>
        IfLabel = 248,
        /// <summary>IlLadderEndBranchElement.</summary>
        IlLadderEndBranchElement = 249,
        /// <summary>IlLadderEndRungElement.</summary>
        IlLadderEndRungElement = 250,
        /// <summary>InitInstances.</summary>
        InitInstances = 251,
        /// <summary>Input.</summary>
        Input = 252,
        /// <summary>InstanceUserDefineFunctionBlock.</summary>
        InstanceUserDefineFunctionBlock = 253,
        /// <summary>InvertedPower.</summary>
        InvertedPower = 254,
        /// <summary>JUMPCN.</summary>
        JUMPCN = 255,
        /// <summary>Same as JUMPCN.</summary>
        JumpCN = JUMPCN,
        /// <summary>JUMP_TARGET.</summary>
        JUMP_TARGET = 256,
        /// <summary>Jmpend.</summary>
        Jmpend = 257,
        /// <summary>JumpBackward.</summary>
        JumpBackward = 258,
        /// <summary>JumpCNC.</summary>
        JumpCNC = 259,
        /// <summary>KEYWORD_OUTPUT.</summary>
        KEYWORD_OUTPUT = 260,
        /// <summary>LClosedHorizontalButton.</summary>
        LClosedHorizontalButton = 261,
        /// <summary>LEFT.</summary>
        LEFT = 262,
        /// <summary>LN.</summary>
        LN = 263,
        /// <summary>Same as LN.</summary>
        Ln = LN,
        /// <summary>LOG.</summary>
        LOG = 264,
        /// <summary>Same as LOG.</summary>
        Log = LOG,
        /// <summary>LadderFalling.</summary>
        LadderFalling = 265,
        /// <summary>LadderRising.</summary>
        LadderRising = 266,
        /// <summary>Lbend.</summary>
        Lbend = 267,
        /// <summary>LdNegativeLong.</summary>
        LdNegativeLong = 268,
        /// <summary>LdNegativeReal.</summary>
        LdNegativeReal = 269,
        /// <summary>LdNegativeSmallestLong.</summary>
        LdNegativeSmallestLong = 270,
        /// <summary>LdNegativeSmallestReal.</summary>
        LdNegativeSmallestReal = 271,
        /// <summary>LdNonNegativeLong.</summary>
        LdNonNegativeLong = 272,
        /// <summary>LdNonNegativeReal.</summary>
        LdNonNegativeReal = 273,
        /// <summary>LdNonNegativeSmallestLong.</summary>
        LdNonNegativeSmallestLong = 274,
        /// <summary>LdNonNegativeSmallestReal.</summary>
        LdNonNegativeSmallestReal = 275,
        /// <summary>LdNonPositiveLong.</summary>
        LdNonPositiveLong = 276,
        /// <summary>LdNonPositiveReal.</summary>
        LdNonPositiveReal = 277,
        /// <summary>LdNonPositiveSmallestLong.</summary>
        LdNonPositiveSmallestLong = 278,
        /// <summary>LdNonPositiveSmallestReal.</summary>
        LdNonPositiveSmallestReal = 279,
        /// <summary>LdPositiveLong.</summary>
        LdPositiveLong = 280,
        /// <summary>LdPositiveReal.</summary>
        LdPositiveReal = 281,
        /// <summary>LdPositiveSmallestLong.</summary>
        LdPositiveSmallestLong = 282,
        /// <summary>LdPositiveSmallestReal.</summary>
        LdPositiveSmallestReal = 283,
        /// <summary>LdSingleDoubleInteger.</summary>
        LdSingleDoubleInteger = 284,
        /// <summary>LdSingleInteger.</summary>
        LdSingleInteger = 285,
        /// <summary>LdSingleLong.</summary>
        LdSingleLong = 286,
        /// <summary>LdSingleReal.</summary>
        LdSingleReal = 287,
        /// <summary>LeftRightVerticalConnector.</summary>
        LeftRightVerticalConnector = 288,
        /// <summary>LeftVerticalConnection.</summary>
        LeftVerticalConnection = 289,
        /// <summary>LimitTest.</summary>
        LimitTest = 290,
        /// <summary>Line.</summary>
        Line = 291,
        /// <summary>Link.</summary>
        Link = 292,
        /// <summary>LinkedNode.</summary>
        LinkedNode = 293,
        /// <summary>LoopBegin.</summary>
        LoopBegin = 294,
        /// <summary>LoopEnd.</summary>
        LoopEnd = 295,
        /// <summary>LosDesigner.</summary>
        LosDesigner = 296,
        /// <summary>LowerOrEqual.</summary>
        LowerOrEqual = 297,
        /// <summary>LowerThan.</summary>
        LowerThan = 298,
        /// <summary>MC_HALT_PTO.</summary>
        MC_HALT_PTO = 299,
        /// <summary>Same as MC_HALT_PTO.</summary>
        McHaltPTO = MC_HALT_PTO,
        /// <summary>MC_MOVEABS_PTO.</summary>
        MC_MOVEABS_PTO = 300,
        /// <summary>MC_MOVEREL_PTO.</summary>
        MC_MOVEREL_PTO = 301,
        /// <summary>MC_MOVEVEL_PTO.</summary>
        MC_MOVEVEL_PTO = 302,
        /// <summary>MC_SETPOS_PTO.</summary>
        MC_SETPOS_PTO = 303,
        /// <summary>MID.</summary>
        MID = 304,
        /// <summary>MOVE.</summary>
        MOVE = 305,
        /// <summary>Same as MOVE.</summary>
        Move = MOVE,
        /// <summary>MaskEq.</summary>
        MaskEq = 306,
        /// <summary>MaskNotEq.</summary>
        MaskNotEq = 307,
        /// <summary>McHomePTO.</summary>
        McHomePTO = 308,
        /// <summary>McJogATV.</summary>
        McJogATV = 309,
        /// <summary>McJogAtvFunctionBlock.</summary>
        McJogAtvFunctionBlock = 310,
        /// <summary>McMoveAbsolutePTO.</summary>
        McMoveAbsolutePTO = 311,
        /// <summary>McMoveRelativePTO.</summary>
        McMoveRelativePTO = 312,
        /// <summary>McMoveVelATV.</summary>
        McMoveVelATV = 313,
        /// <summary>McMoveVelAtvFunctionBlock.</summary>
        McMoveVelAtvFunctionBlock = 314,
        /// <summary>McMoveVelocityPTO.</summary>
        McMoveVelocityPTO = 315,
        /// <summary>McPowerATV.</summary>
        McPowerATV = 316,
        /// <summary>McPowerAtvFunctionBlock.</summary>
        McPowerAtvFunctionBlock = 317,
        /// <summary>McPowerPTO.</summary>
        McPowerPTO = 318,
        /// <summary>McReadActualPositionPTO.</summary>
        McReadActualPositionPTO = 319,
        /// <summary>McReadActualVelocityPTO.</summary>
        McReadActualVelocityPTO = 320,
        /// <summary>McReadAxisErrorPTO.</summary>
        McReadAxisErrorPTO = 321,
        /// <summary>McReadMotionStateATV.</summary>
        McReadMotionStateATV = 322,
        /// <summary>McReadMotionStateAtvFunctionBlock.</summary>
        McReadMotionStateAtvFunctionBlock = 323,
        /// <summary>McReadMotionStatePTO.</summary>
        McReadMotionStatePTO = 324,
        /// <summary>McReadParameterPTO.</summary>
        McReadParameterPTO = 325,
        /// <summary>McReadStatusATV.</summary>
        McReadStatusATV = 326,
        /// <summary>McReadStatusAtvFunctionBlock.</summary>
        McReadStatusAtvFunctionBlock = 327,
        /// <summary>McReadStatusPTO.</summary>
        McReadStatusPTO = 328,
        /// <summary>McResetATV.</summary>
        McResetATV = 329,
        /// <summary>McResetAtvFunctionBlock.</summary>
        McResetAtvFunctionBlock = 330,
        /// <summary>McResetPTO.</summary>
        McResetPTO = 331,
        /// <summary>McSetPositionPTO.</summary>
        McSetPositionPTO = 332,
        /// <summary>McStopATV.</summary>
        McStopATV = 333,
        /// <summary>McStopAtvFunctionBlock.</summary>
        McStopAtvFunctionBlock = 334,
        /// <summary>McStopPTO.</summary>
        McStopPTO = 335,
        /// <summary>McTouchProbePTO.</summary>
        McTouchProbePTO = 336,
        /// <summary>McWriteParameterPTO.</summary>
        McWriteParameterPTO = 337,
        /// <summary>MotionTaskTableWait.</summary>
        MotionTaskTableWait = 338,
        /// <summary>MoveAbsoluteConf.</summary>
        MoveAbsoluteConf = 339,
        /// <summary>MoveAdditiveConf.</summary>
        MoveAdditiveConf = 340,
        /// <summary>MoveRelativeConf.</summary>
        MoveRelativeConf = 341,
        /// <summary>MoveVelocityConf.</summary>
        MoveVelocityConf = 342,
        /// <summary>NExpression.</summary>
        NExpression = 343,
        /// <summary>NOP.</summary>
        NOP = 344,
        /// <summary>NcNegativeBranchEnd.</summary>
        NcNegativeBranchEnd = 345,
        /// <summary>NcNegativeBranchStart.</summary>
        NcNegativeBranchStart = 346,
        /// <summary>NcPositiveBranchEnd.</summary>
        NcPositiveBranchEnd = 347,
        /// <summary>NcPositiveBranchStart.</summary>
        NcPositiveBranchStart = 348,
        /// <summary>Ncm.</summary>
        Ncm = 349,
        /// <summary>NegatedXorContact.</summary>
        NegatedXorContact = 350,
        /// <summary>NegativeDetectionHorizontalPowerRail.</summary>
        NegativeDetectionHorizontalPowerRail = 351,
        /// <summary>NegativeInput.</summary>
        NegativeInput = 352,
        /// <summary>NegativeOutput.</summary>
        NegativeOutput = 353,
        /// <summary>NegativeTransition.</summary>
        NegativeTransition = 354,
        /// <summary>Network.</summary>
        Network = 355,
        /// <summary>NetworkView.</summary>
        NetworkView = 356,
        /// <summary>NoNegativeBranchEnd.</summary>
        NoNegativeBranchEnd = 357,
        /// <summary>NoNegativeBranchStart.</summary>
        NoNegativeBranchStart = 358,
        /// <summary>NoPositiveBranchEnd.</summary>
        NoPositiveBranchEnd = 359,
        /// <summary>NoPositiveBranchStart.</summary>
        NoPositiveBranchStart = 360,
        /// <summary>NoRepresentation.</summary>
        NoRepresentation = 361,
        /// <summary>Node.</summary>
        Node = 362,
        /// <summary>Nom.</summary>
        Nom = 363,
        /// <summary>Nomp.</summary>
        Nomp = 364,
        /// <summary>NormallyClosedBitContact.</summary>
        NormallyClosedBitContact = 365,
        /// <summary>NormallyClosedContactV.</summary>
        NormallyClosedContactV = 366,
        /// <summary>NormallyClosedContactZ.</summary>
        NormallyClosedContactZ = 367,
        /// <summary>NormallyClosedSystemContact.</summary>
        NormallyClosedSystemContact = 368,
        /// <summary>NormallyOpenBitContact.</summary>
        NormallyOpenBitContact = 369,
        /// <summary>NormallyOpenContactV.</summary>
        NormallyOpenContactV = 370,
        /// <summary>NormallyOpenContactZ.</summary>
        NormallyOpenContactZ = 371,
        /// <summary>NormallyOpenSystemContact.</summary>
        NormallyOpenSystemContact = 372,
        /// <summary>Open.</summary>
        Open = 373,
        /// <summary>OpenPath.</summary>
        OpenPath = 374,
        /// <summary>OpenSubRoutine.</summary>
        OpenSubRoutine = 375,
        /// <summary>Or.</summary>
        Or = 376,
        /// <summary>OrBranchMerge.</summary>
        OrBranchMerge = 377,
        /// <summary>Output.</summary>
        Output = 378,
        /// <summary>ParallelBlockConnection.</summary>
        ParallelBlockConnection = 379,
        /// <summary>Paste.</summary>
        Paste = 380,
        /// <summary>PositiveInput.</summary>
        PositiveInput = 381,
        /// <summary>PositiveTransition.</summary>
        PositiveTransition = 382,
        /// <summary>Power.</summary>
        Power = 383,
        /// <summary>PulseTrain.</summary>
        PulseTrain = 384,
        /// <summary>REPLACE.</summary>
        REPLACE = 385,
        /// <summary>RIGHT.</summary>
        RIGHT = 386,
        /// <summary>RSFlipFlop.</summary>
        RSFlipFlop = 387,
        /// <summary>ReadVarBasic.</summary>
        ReadVarBasic = 388,
        /// <summary>Relay.</summary>
        Relay = 389,
        /// <summary>RepeatUntil.</summary>
        RepeatUntil = 390,
        /// <summary>RightHorizontalPowerRail.</summary>
        RightHorizontalPowerRail = 391,
        /// <summary>RightPowerRail.</summary>
        RightPowerRail = 392,
        /// <summary>RightVerticalConnection.</summary>
        RightVerticalConnection = 393,
        /// <summary>RightVerticalConnector.</summary>
        RightVerticalConnector = 394,
        /// <summary>RightVerticalPowerRail.</summary>
        RightVerticalPowerRail = 395,
        /// <summary>Rising.</summary>
        Rising = 396,
        /// <summary>RisingEdge.</summary>
        RisingEdge = 397,
        /// <summary>RisingEdgeDetection.</summary>
        RisingEdgeDetection = 398,
        /// <summary>RisingEdgeDetectionV.</summary>
        RisingEdgeDetectionV = 399,
        /// <summary>RisingEdgeDetectionZ.</summary>
        RisingEdgeDetectionZ = 400,
        /// <summary>RisingEdgeXorContact.</summary>
        RisingEdgeXorContact = 401,
        /// <summary>RisingOperator.</summary>
        RisingOperator = 402,
        /// <summary>RisingTrigger.</summary>
        RisingTrigger = 403,
        /// <summary>Rotate.</summary>
        Rotate = 404,
        /// <summary>RtcFunctionBlock.</summary>
        RtcFunctionBlock = 405,
        /// <summary>RungBreakpoint.</summary>
        RungBreakpoint = 406,
        /// <summary>RungComment.</summary>
        RungComment = 407,
        /// <summary>RungLabel.</summary>
        RungLabel = 408,
        /// <summary>SIN.</summary>
        SIN = 409,
        /// <summary>Same as SIN.</summary>
        Sin = SIN,
        /// <summary>SR.</summary>
        SR = 410,
        /// <summary>SRFlipFlop.</summary>
        SRFlipFlop = 411,
        /// <summary>SaveExpression.</summary>
        SaveExpression = 412,
        /// <summary>SaveNExpression.</summary>
        SaveNExpression = 413,
        /// <summary>Sc.</summary>
        Sc = 414,
        /// <summary>Select.</summary>
        Select = 415,
        /// <summary>SendRecvMsgBasic.</summary>
        SendRecvMsgBasic = 416,
        /// <summary>SendRecvSMS.</summary>
        SendRecvSMS = 417,
        /// <summary>SerialMessage.</summary>
        SerialMessage = 418,
        /// <summary>SetBit.</summary>
        SetBit = 419,
        /// <summary>SetOutPut.</summary>
        SetOutPut = 420,
        /// <summary>SetResetRelay.</summary>
        SetResetRelay = 421,
        /// <summary>SharpEIEP.</summary>
        SharpEIEP = 422,
        /// <summary>SharpRCPR.</summary>
        SharpRCPR = 423,
        /// <summary>ShiftLeft.</summary>
        ShiftLeft = 424,
        /// <summary>ShiftRegister.</summary>
        ShiftRegister = 425,
        /// <summary>ShiftRight.</summary>
        ShiftRight = 426,
        /// <summary>Short.</summary>
        Short = 427,
        /// <summary>ShortPath.</summary>
        ShortPath = 428,
        /// <summary>SimpleComparator.</summary>
        SimpleComparator = 429,
        /// <summary>SimulatedCoil.</summary>
        SimulatedCoil = 430,
        /// <summary>SourceStep.</summary>
        SourceStep = 431,
        /// <summary>StartBlockFallingXor.</summary>
        StartBlockFallingXor = 432,
        /// <summary>StartBlockNXor.</summary>
        StartBlockNXor = 433,
        /// <summary>StartBlockRisingXor.</summary>
        StartBlockRisingXor = 434,
        /// <summary>StartBlockXor.</summary>
        StartBlockXor = 435,
        /// <summary>StartComparison.</summary>
        StartComparison = 436,
        /// <summary>StartEnd.</summary>
        StartEnd = 437,
        /// <summary>StartEndC.</summary>
        StartEndC = 438,
        /// <summary>StartEndFor.</summary>
        StartEndFor = 439,
        /// <summary>StartEndST.</summary>
        StartEndST = 440,
        /// <summary>StartFalling.</summary>
        StartFalling = 441,
        /// <summary>StartInitInstance.</summary>
        StartInitInstance = 442,
        /// <summary>StartInput.</summary>
        StartInput = 443,
        /// <summary>StartInputFalling.</summary>
        StartInputFalling = 444,
        /// <summary>StartInputNegated.</summary>
        StartInputNegated = 445,
        /// <summary>StartInputRising.</summary>
        StartInputRising = 446,
        /// <summary>StartIo.</summary>
        StartIo = 447,
        /// <summary>StartIoD.</summary>
        StartIoD = 448,
        /// <summary>StartIsEqual.</summary>
        StartIsEqual = 449,
        /// <summary>StartJump.</summary>
        StartJump = 450,
        /// <summary>StartJumpN.</summary>
        StartJumpN = 451,
        /// <summary>StartOperation.</summary>
        StartOperation = 452,
        /// <summary>StartOutput.</summary>
        StartOutput = 453,
        /// <summary>StartOutputNegated.</summary>
        StartOutputNegated = 454,
        /// <summary>StartOutputReset.</summary>
        StartOutputReset = 455,
        /// <summary>StartOutputSet.</summary>
        StartOutputSet = 456,
        /// <summary>StartRising.</summary>
        StartRising = 457,
        /// <summary>StartThen.</summary>
        StartThen = 458,
        /// <summary>StartVerticalDashDot.</summary>
        StartVerticalDashDot = 459,
        /// <summary>StartVerticalLineDotted.</summary>
        StartVerticalLineDotted = 460,
        /// <summary>StateContact.</summary>
        StateContact = 461,
        /// <summary>StateFallingEdgeContact.</summary>
        StateFallingEdgeContact = 462,
        /// <summary>StateRisingEdgeContact.</summary>
        StateRisingEdgeContact = 463,
        /// <summary>StepCounterBlock.</summary>
        StepCounterBlock = 464,
        /// <summary>Stop.</summary>
        Stop = 465,
        /// <summary>Stor.</summary>
        Stor = 466,
        /// <summary>SubRoutine.</summary>
        SubRoutine = 467,
        /// <summary>SubString.</summary>
        SubString = 468,
        /// <summary>TAN.</summary>
        TAN = 469,
        /// <summary>Same as TAN.</summary>
        Tan = TAN,
        /// <summary>TargetStep.</summary>
        TargetStep = 470,
        /// <summary>TestEquality.</summary>
        TestEquality = 471,
        /// <summary>TestInequality.</summary>
        TestInequality = 472,
        /// <summary>TestInferiority.</summary>
        TestInferiority = 473,
        /// <summary>TestInferiorityOrEq.</summary>
        TestInferiorityOrEq = 474,
        /// <summary>TestSuperiority.</summary>
        TestSuperiority = 475,
        /// <summary>TestSuperiorityOrEq.</summary>
        TestSuperiorityOrEq = 476,
        /// <summary>Then.</summary>
        Then = 477,
        /// <summary>ThenClause.</summary>
        ThenClause = 478,
        /// <summary>ThenIlLineElement.</summary>
        ThenIlLineElement = 479,
        /// <summary>TransitionFallingEdge.</summary>
        TransitionFallingEdge = 480,
        /// <summary>TransitionRisingEdge.</summary>
        TransitionRisingEdge = 481,
        /// <summary>True.</summary>
        True = 482,
        /// <summary>UO_FBD_HIGH.</summary>
        UO_FBD_HIGH = 483,
        /// <summary>UO_NORM_X.</summary>
        UO_NORM_X = 484,
        /// <summary>UO_SCALE_X.</summary>
        UO_SCALE_X = 485,
        /// <summary>UdfCounter.</summary>
        UdfCounter = 486,
        /// <summary>UdfDrum.</summary>
        UdfDrum = 487,
        /// <summary>UdfFastCounter.</summary>
        UdfFastCounter = 488,
        /// <summary>UdfFrequencyGenerator.</summary>
        UdfFrequencyGenerator = 489,
        /// <summary>UdfHighSpeedCounter.</summary>
        UdfHighSpeedCounter = 490,
        /// <summary>UdfMessage.</summary>
        UdfMessage = 491,
        /// <summary>UdfPlsFunctionBlock.</summary>
        UdfPlsFunctionBlock = 492,
        /// <summary>UdfPwmFunctionBlock.</summary>
        UdfPwmFunctionBlock = 493,
        /// <summary>UdfRegister.</summary>
        UdfRegister = 494,
        /// <summary>UdfShiftRegister.</summary>
        UdfShiftRegister = 495,
        /// <summary>UdfStepCounter.</summary>
        UdfStepCounter = 496,
        /// <summary>UdfTemplateFunctionBlock.</summary>
        UdfTemplateFunctionBlock = 497,
        /// <summary>UdfTimerFunctionBlock.</summary>
        UdfTimerFunctionBlock = 498,
        /// <summary>UdfUserDefineFunctionBlock.</summary>
        UdfUserDefineFunctionBlock = 499,
        /// <summary>UnusedFunctionBlock.</summary>
        UnusedFunctionBlock = 500,
        /// <summary>UserFunction.</summary>
        UserFunction = 501,
        /// <summary>VerticalBottomLeft.</summary>
        VerticalBottomLeft = 502,
        /// <summary>VerticalBottomRight.</summary>
        VerticalBottomRight = 503,
        /// <summary>VerticalBottomRightLeft.</summary>
        VerticalBottomRightLeft = 504,
        /// <summary>VerticalConnectorClosed.</summary>
        VerticalConnectorClosed = 505,
        /// <summary>VerticalDown.</summary>
        VerticalDown = 506,
        /// <summary>VerticalDownLeft.</summary>
        VerticalDownLeft = 507,
        /// <summary>VerticalDownRight.</summary>
        VerticalDownRight = 508,
        /// <summary>VerticalDownRightLeft.</summary>
        VerticalDownRightLeft = 509,
        /// <summary>VerticalDownUp.</summary>
        VerticalDownUp = 510,
        /// <summary>VerticalDownUpCenter.</summary>
        VerticalDownUpCenter = 511,
        /// <summary>VerticalDownUpLeft.</summary>
        VerticalDownUpLeft = 512,
        /// <summary>VerticalDownUpRight.</summary>
        VerticalDownUpRight = 513,
        /// <summary>VerticalDownUpRightLeft.</summary>
        VerticalDownUpRightLeft = 514,
        /// <summary>VerticalSelector.</summary>
        VerticalSelector = 515,
        /// <summary>VerticalTopLeft.</summary>
        VerticalTopLeft = 516,
        /// <summary>VerticalTopRight.</summary>
        VerticalTopRight = 517,
        /// <summary>VerticalTopRightLeft.</summary>
        VerticalTopRightLeft = 518,
        /// <summary>VerticalUp.</summary>
        VerticalUp = 519,
        /// <summary>VerticalUpLeft.</summary>
        VerticalUpLeft = 520,
        /// <summary>VerticalUpRight.</summary>
        VerticalUpRight = 521,
        /// <summary>Virtual.</summary>
        Virtual = 522,
        /// <summary>WIRE_AFTER.</summary>
        WIRE_AFTER = 523,
        /// <summary>While.</summary>
        While = 524,
        /// <summary>WhileLabel.</summary>
        WhileLabel = 525,
        /// <summary>Wire.</summary>
        Wire = 526,
        /// <summary>WriteReadVarBasic.</summary>
        WriteReadVarBasic = 527,
        /// <summary>WriteVarBasic.</summary>
        WriteVarBasic = 528,
        /// <summary>XorContact.</summary>
        XorContact = 529,
        /// <summary>Zoom.</summary>
        Zoom = 530,
        /// <summary>forLblelment.</summary>
        forLblelment = 531,
        /// <summary>lad_Discrete.</summary>
        lad_Discrete = 532
    }
}

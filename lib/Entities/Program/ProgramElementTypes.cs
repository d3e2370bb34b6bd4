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
        LadderContact = NormallyOpenContact,
        /// <summary>NormallyOpenedContact.</summary>
        NormallyOpenedContact = 2,
        /// <summary>Same as NormallyOpenContact: the plain contact the converter and drag-and-drop name.</summary>
        Contact = NormallyOpenContact,
        /// <summary>NormallyClosedContact.</summary>
        NormallyClosedContact = 4,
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
        NegatedContact = 5,
        /// <summary>RisingEdgeContact.</summary>
        RisingEdgeContact = 6,
        /// <summary>Same as RisingEdgeContact.</summary>
        ContactRE = RisingEdgeContact,
        /// <summary>Same as RisingEdgeContact.</summary>
        LadderRisingEdgeContact = RisingEdgeContact,
        /// <summary>Same as RisingEdgeContact.</summary>
        RISING_CONTACT = RisingEdgeContact,
        /// <summary>Same as RisingEdgeContact.</summary>
        CONTACT_R_TRIG = RisingEdgeContact,
        /// <summary>AscendingEdgeDetectionContact.</summary>
        AscendingEdgeDetectionContact = 7,
        /// <summary>FallingEdgeContact.</summary>
        FallingEdgeContact = 8,
        /// <summary>Same as FallingEdgeContact.</summary>
        ContactFE = FallingEdgeContact,
        /// <summary>Same as FallingEdgeContact.</summary>
        LadderFallingEdgeContact = FallingEdgeContact,
        /// <summary>Same as FallingEdgeContact.</summary>
        FALLING_CONTACT = FallingEdgeContact,
        /// <summary>Same as FallingEdgeContact.</summary>
        CONTACT_F_TRIG = FallingEdgeContact,
        /// <summary>DescendingEdgeDetectionContact.</summary>
        DescendingEdgeDetectionContact = 9,
        /// <summary>Coil.</summary>
        Coil = 10,
        /// <summary>Same as Coil.</summary>
        COIL = Coil,
        /// <summary>SimpleCoil.</summary>
        SimpleCoil = 11,
        /// <summary>Same as COIL.</summary>
        NormallyOpenCoil = COIL,
        /// <summary>Same as Coil: the straight coil the ladder factory and the converter create.</summary>
        StraightCoil = Coil,
        /// <summary>Same as COIL.</summary>
        CoilNO = COIL,
        /// <summary>NegatedCoil.</summary>
        NegatedCoil = 12,
        /// <summary>Same as NegatedCoil.</summary>
        CoilNC = NegatedCoil,
        /// <summary>Same as NegatedCoil.</summary>
        CoilNegated = NegatedCoil,
        /// <summary>Same as NegatedCoil.</summary>
        COIL_NEGATED = NegatedCoil,
        /// <summary>Same as NegatedCoil.</summary>
        NormallyReverseCoil = NegatedCoil,
        /// <summary>CoilReverse.</summary>
        CoilReverse = 13,
        /// <summary>SetCoil.</summary>
        SetCoil = 14,
        /// <summary>Same as SetCoil.</summary>
        Set = SetCoil,
        /// <summary>Same as SetCoil.</summary>
        CoilSet = SetCoil,
        /// <summary>Same as SetCoil.</summary>
        COIL_SET = SetCoil,
        /// <summary>Same as SetCoil.</summary>
        COIL_S = SetCoil,
        /// <summary>ResetCoil.</summary>
        ResetCoil = 15,
        /// <summary>Same as ResetCoil.</summary>
        Reset = ResetCoil,
        /// <summary>Same as ResetCoil.</summary>
        CoilReset = ResetCoil,
        /// <summary>Same as ResetCoil.</summary>
        COIL_RESET = ResetCoil,
        /// <summary>Same as ResetCoil.</summary>
        COIL_R = ResetCoil,
        /// <summary>CompareBlock.</summary>
        CompareBlock = 16,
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
        OperateBlock = 17,
        /// <summary>Same as OperateBlock.</summary>
        OperationBlock = OperateBlock,
        /// <summary>Same as OperateBlock.</summary>
        OPERATION = OperateBlock,
        /// <summary>Same as OperateBlock.</summary>
        lad_Operate = OperateBlock,
        /// <summary>For.</summary>
        For = 18,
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
        EndFor = 19,
        /// <summary>Same as EndFor.</summary>
        Endfor = EndFor,
        /// <summary>Same as EndFor.</summary>
        BaseNext = EndFor,
        /// <summary>If.</summary>
        If = 20,
        /// <summary>Same as If.</summary>
        IfStart = If,
        /// <summary>Same as If.</summary>
        StartIf = If,
        /// <summary>Else.</summary>
        Else = 21,
        /// <summary>Same as Else.</summary>
        BaseElse = Else,
        /// <summary>Same as Else.</summary>
        StartElse = Else,
        /// <summary>EndIf.</summary>
        EndIf = 22,
        /// <summary>Same as EndIf.</summary>
        Endif = EndIf,
        /// <summary>Same as EndIf.</summary>
        BaseEndif = EndIf,
        /// <summary>Same as EndIf.</summary>
        StartEndIf = EndIf,
        /// <summary>Xor.</summary>
        Xor = 23,
        /// <summary>Same as Xor.</summary>
        XOR = Xor,
        /// <summary>Same as Xor.</summary>
        XorOperator = Xor,
        /// <summary>Same as Xor.</summary>
        ExclusifOr = Xor,
        /// <summary>Xorr.</summary>
        Xorr = 24,
        /// <summary>Same as Xorr.</summary>
        XORR = Xorr,
        /// <summary>Same as Xorr.</summary>
        ExclusifOrEdgeDetectionRising = Xorr,
        /// <summary>Xorf.</summary>
        Xorf = 25,
        /// <summary>Same as Xorf.</summary>
        XORF = Xorf,
        /// <summary>Same as Xorf.</summary>
        ExclusifOrEdgeDetectionFalling = Xorf,
        /// <summary>Xorn.</summary>
        Xorn = 26,
        /// <summary>Same as Xorn.</summary>
        XORN = Xorn,
        /// <summary>TimerBlock.</summary>
        TimerBlock = 27,
        /// <summary>Same as TimerBlock.</summary>
        Timer = TimerBlock,
        /// <summary>CounterBlock.</summary>
        CounterBlock = 28,
        /// <summary>Same as CounterBlock.</summary>
        Counter = CounterBlock,
        /// <summary>DrumBlock.</summary>
        DrumBlock = 29,
        /// <summary>Same as DrumBlock.</summary>
        Drum = DrumBlock,
        /// <summary>RegisterBlock.</summary>
        RegisterBlock = 30,
        /// <summary>Same as RegisterBlock.</summary>
        Register = RegisterBlock,
        /// <summary>FastCounterBlock.</summary>
        FastCounterBlock = 31,
        /// <summary>Same as FastCounterBlock.</summary>
        FastCounter = FastCounterBlock,
        /// <summary>HighSpeedCounterBlock.</summary>
        HighSpeedCounterBlock = 32,
        /// <summary>Same as HighSpeedCounterBlock.</summary>
        HighSpeedCounter = HighSpeedCounterBlock,
        /// <summary>MessageBlock.</summary>
        MessageBlock = 33,
        /// <summary>Same as MessageBlock.</summary>
        Message = MessageBlock,
        /// <summary>ShiftBitRegisterBlock.</summary>
        ShiftBitRegisterBlock = 34,
        /// <summary>Same as ShiftBitRegisterBlock.</summary>
        ShiftBitRegister = ShiftBitRegisterBlock,
        /// <summary>PulseWidthModulationBlock.</summary>
        PulseWidthModulationBlock = 35,
        /// <summary>Same as PulseWidthModulationBlock.</summary>
        PulseWidthModulation = PulseWidthModulationBlock,
        /// <summary>Same as PulseWidthModulationBlock.</summary>
        Pwm = PulseWidthModulationBlock,
        /// <summary>FrequencyGeneratorBlock.</summary>
        FrequencyGeneratorBlock = 36,
        /// <summary>Same as FrequencyGeneratorBlock.</summary>
        FrequencyGenerator = FrequencyGeneratorBlock,
        /// <summary>Same as FrequencyGeneratorBlock.</summary>
        FreqencyGeneration = FrequencyGeneratorBlock,
        /// <summary>PulseBlock.</summary>
        PulseBlock = 37,
        /// <summary>Same as PulseBlock.</summary>
        Pls = PulseBlock,
        /// <summary>UserFunctionBlock.</summary>
        UserFunctionBlock = 38,
        /// <summary>Same as UserFunctionBlock.</summary>
        UserDefineFunctionBlock = UserFunctionBlock,
        /// <summary>Same as UserFunctionBlock.</summary>
        FunctionBlockUdfb = UserFunctionBlock,
        /// <summary>Same as UserFunctionBlock.</summary>
        lad_UserFunctionBlock = UserFunctionBlock,
        /// <summary>Same as UserFunctionBlock.</summary>
        BLK_UDFB = UserFunctionBlock,
        /// <summary>Div.</summary>
        Div = 39,
        /// <summary>Same as Div.</summary>
        DIV = Div,
        /// <summary>Same as Div.</summary>
        Divide = Div,
        /// <summary>Mul.</summary>
        Mul = 40,
        /// <summary>Same as Mul.</summary>
        MUL = Mul,
        /// <summary>Same as Mul.</summary>
        Multiply = Mul,
        /// <summary>Mod.</summary>
        Mod = 41,
        /// <summary>Same as Mod.</summary>
        Modulo = Mod,
        /// <summary>Sqrt.</summary>
        Sqrt = 42,
        /// <summary>Same as Sqrt.</summary>
        SQRT = Sqrt,
        /// <summary>Same as Sqrt.</summary>
        SquareRoot = Sqrt,
        /// <summary>Add.</summary>
        Add = 43,
        /// <summary>Same as Add.</summary>
        ADD = Add,
        /// <summary>Same as Add.</summary>
        Plus = Add,
        /// <summary>Sub.</summary>
        Sub = 44,
        /// <summary>Same as Sub.</summary>
        SUB = Sub,
        /// <summary>Same as Sub.</summary>
        Minus = Sub,
        /// <summary>McAbortTriggerPto.</summary>
        McAbortTriggerPto = 45,
        /// <summary>Same as McAbortTriggerPto.</summary>
        McAbortTriggerPTO = McAbortTriggerPto,
        /// <summary>McMotionTaskPto.</summary>
        McMotionTaskPto = 46,
        /// <summary>Same as McMotionTaskPto.</summary>
        McMotionTaskPTO = McMotionTaskPto,
        /// <summary>Same as JumpCN: the jump coil the ladder editor places (its view model writes it JMPC).</summary>
        Jump = JumpCN,
        /// <summary>Same as Jump.</summary>
        JumpLabel = Jump,
        /// <summary>Same as Jump.</summary>
        Source_JUMP = Jump,
        /// <summary>Label.</summary>
        Label = 48,
        /// <summary>Same as Label.</summary>
        Receiver_LABEL = Label,
        /// <summary>Return.</summary>
        Return = 49,
        /// <summary>Same as Return.</summary>
        RETURN = Return,
        /// <summary>Same as Return.</summary>
        LD_RETURN = Return,
        /// <summary>Same as Return.</summary>
        ReturnPou = Return,
        /// <summary>HorizontalConnector.</summary>
        HorizontalConnector = 50,
        /// <summary>Same as HorizontalConnector.</summary>
        Horizontal = HorizontalConnector,
        /// <summary>Same as Horizontal.</summary>
        HorizontalConnection = Horizontal,
        /// <summary>Same as HorizontalConnector.</summary>
        WIRE_RIGHT = HorizontalConnector,
        /// <summary>VerticalConnector.</summary>
        VerticalConnector = 53,
        /// <summary>Same as VerticalConnector.</summary>
        VerticalConnection = VerticalConnector,
        /// <summary>Same as VerticalConnector.</summary>
        ConnectorVertical = VerticalConnector,
        /// <summary>V_LINE_CONNECTION.</summary>
        V_LINE_CONNECTION = 54,
        /// <summary>Not.</summary>
        Not = 55,
        /// <summary>Same as Nomp.</summary>
        NotOperator = Nomp,
        /// <summary>Negation.</summary>
        Negation = 56,
        /// <summary>ACOS.</summary>
        ACOS = 57,
        /// <summary>ASIN.</summary>
        ASIN = 58,
        /// <summary>ATAN.</summary>
        ATAN = 59,
        /// <summary>Abs.</summary>
        Abs = 60,
        /// <summary>Action.</summary>
        Action = 61,
        /// <summary>And.</summary>
        And = 62,
        /// <summary>Assertion.</summary>
        Assertion = 63,
        /// <summary>Assign.</summary>
        Assign = 64,
        /// <summary>BeginOfFBD.</summary>
        BeginOfFBD = 65,
        /// <summary>BlockConnection.</summary>
        BlockConnection = 66,
        /// <summary>BlockEnd.</summary>
        BlockEnd = 67,
        /// <summary>BlockPou.</summary>
        BlockPou = 68,
        /// <summary>Branch.</summary>
        Branch = 69,
        /// <summary>BranchClose.</summary>
        BranchClose = 70,
        /// <summary>BranchEnd.</summary>
        BranchEnd = 71,
        /// <summary>BranchMode.</summary>
        BranchMode = 72,
        /// <summary>BranchNormallyOpenContact.</summary>
        BranchNormallyOpenContact = 73,
        /// <summary>BranchOR.</summary>
        BranchOR = 74,
        /// <summary>BranchOpen.</summary>
        BranchOpen = 75,
        /// <summary>BranchSimulatedCoil.</summary>
        BranchSimulatedCoil = 76,
        /// <summary>COIL_F_TRIG.</summary>
        COIL_F_TRIG = 77,
        /// <summary>COIL_R_TRIG.</summary>
        COIL_R_TRIG = 78,
        /// <summary>CONCAT.</summary>
        CONCAT = 79,
        /// <summary>Same as CONCAT.</summary>
        Concat = CONCAT,
        /// <summary>CONNECTION_LINK_END.</summary>
        CONNECTION_LINK_END = 80,
        /// <summary>CONNECTION_LINK_ENDCHILD.</summary>
        CONNECTION_LINK_ENDCHILD = 81,
        /// <summary>CONNECTION_LINK_START.</summary>
        CONNECTION_LINK_START = 82,
        /// <summary>CONNECTION_LINK_STARTCHILD.</summary>
        CONNECTION_LINK_STARTCHILD = 83,
        /// <summary>COS.</summary>
        COS = 84,
        /// <summary>Same as COS.</summary>
        Cos = COS,
        /// <summary>CalEnd.</summary>
        CalEnd = 85,
        /// <summary>Call.</summary>
        Call = 86,
        /// <summary>Cell.</summary>
        Cell = 87,
        /// <summary>ClassUdfb.</summary>
        ClassUdfb = 88,
        /// <summary>CoilCreate.</summary>
        CoilCreate = 89,
        /// <summary>CoilFE.</summary>
        CoilFE = 90,
        /// <summary>CoilInsert.</summary>
        CoilInsert = 91,
        /// <summary>CoilInvert.</summary>
        CoilInvert = 92,
        /// <summary>CoilNOTNcToReset.</summary>
        CoilNOTNcToReset = 93,
        /// <summary>CoilNOTNcToSet.</summary>
        CoilNOTNcToSet = 94,
        /// <summary>CoilNOTNoToReset.</summary>
        CoilNOTNoToReset = 95,
        /// <summary>CoilNOTNoToSet.</summary>
        CoilNOTNoToSet = 96,
        /// <summary>CoilNOToCoilNC.</summary>
        CoilNOToCoilNC = 97,
        /// <summary>CoilNReset.</summary>
        CoilNReset = 98,
        /// <summary>CoilNSet.</summary>
        CoilNSet = 99,
        /// <summary>CoilNcToNegR.</summary>
        CoilNcToNegR = 100,
        /// <summary>CoilNcToPosR.</summary>
        CoilNcToPosR = 101,
        /// <summary>CoilNcToReset.</summary>
        CoilNcToReset = 102,
        /// <summary>CoilNcToSet.</summary>
        CoilNcToSet = 103,
        /// <summary>CoilNoToNegR.</summary>
        CoilNoToNegR = 104,
        /// <summary>CoilNoToPosR.</summary>
        CoilNoToPosR = 105,
        /// <summary>CoilNoToReset.</summary>
        CoilNoToReset = 106,
        /// <summary>CoilNoToSet.</summary>
        CoilNoToSet = 107,
        /// <summary>CoilNotConservedReset.</summary>
        CoilNotConservedReset = 108,
        /// <summary>CoilNotConservedSet.</summary>
        CoilNotConservedSet = 109,
        /// <summary>CoilOperation.</summary>
        CoilOperation = 110,
        /// <summary>CoilOperationD.</summary>
        CoilOperationD = 111,
        /// <summary>CoilPulseFe.</summary>
        CoilPulseFe = 112,
        /// <summary>CoilPulseRe.</summary>
        CoilPulseRe = 113,
        /// <summary>CoilPulseReset.</summary>
        CoilPulseReset = 114,
        /// <summary>CoilPulseSet.</summary>
        CoilPulseSet = 115,
        /// <summary>CoilRE.</summary>
        CoilRE = 116,
        /// <summary>CoilRemove.</summary>
        CoilRemove = 117,
        /// <summary>CoilToResetDominant.</summary>
        CoilToResetDominant = 118,
        /// <summary>CoilToResetDominantNot.</summary>
        CoilToResetDominantNot = 119,
        /// <summary>CoilToSetDominant.</summary>
        CoilToSetDominant = 120,
        /// <summary>CoilToSetDominantNot.</summary>
        CoilToSetDominantNot = 121,
        /// <summary>Coil_FallingEdgeDetection.</summary>
        Coil_FallingEdgeDetection = 122,
        /// <summary>Comment.</summary>
        Comment = 123,
        /// <summary>ConditionBegin.</summary>
        ConditionBegin = 124,
        /// <summary>ConditionEnd.</summary>
        ConditionEnd = 125,
        /// <summary>ConditionalJump.</summary>
        ConditionalJump = 126,
        /// <summary>ConnAddiction.</summary>
        ConnAddiction = 127,
        /// <summary>Same as HorizontalConnector.</summary>
        Connection = HorizontalConnector,
        /// <summary>Same as HorizontalConnector.</summary>
        Connector = HorizontalConnector,
        /// <summary>Same as VerticalConnector: the editor's wire cell with no left link (only the right bar), as the converter and the neighbourhood check read it.</summary>
        ConnectorEmpty = VerticalConnector,
        /// <summary>Same as NormallyOpenContact: the plain contact closing a branch on its right.</summary>
        ContactEdge = NormallyOpenContact,
        /// <summary>ContactNOToContactNC.</summary>
        ContactNOToContactNC = 132,
        /// <summary>Same as Coil: the store the converter closes a block input rung with.</summary>
        ContactOrCoil = Coil,
        /// <summary>CounterDown.</summary>
        CounterDown = 134,
        /// <summary>CounterLoop.</summary>
        CounterLoop = 135,
        /// <summary>CounterUpDown.</summary>
        CounterUpDown = 136,
        /// <summary>DELETE.</summary>
        DELETE = 137,
        /// <summary>DataLogging.</summary>
        DataLogging = 138,
        /// <summary>DataLoggingFunctionBlock.</summary>
        DataLoggingFunctionBlock = DataLogging,
        /// <summary>Different.</summary>
        Different = 140,
        /// <summary>ET_CONV.</summary>
        ET_CONV = 141,
        /// <summary>ET_VAR_OUT.</summary>
        ET_VAR_OUT = 142,
        /// <summary>EXP.</summary>
        EXP = 143,
        /// <summary>Same as EXP.</summary>
        Exp = EXP,
        /// <summary>EdgeFalling.</summary>
        EdgeFalling = 144,
        /// <summary>EdgeRising.</summary>
        EdgeRising = 145,
        /// <summary>ElementComparator.</summary>
        ElementComparator = 146,
        /// <summary>Same as Else (the ladder-to-IL converter's name).</summary>
        ElseCondition = Else,
        /// <summary>ElseIfLabel.</summary>
        ElseIfLabel = 148,
        /// <summary>ElseIlLineElement.</summary>
        ElseIlLineElement = 149,
        /// <summary>ElseLabel.</summary>
        ElseLabel = 150,
        /// <summary>Empty.</summary>
        Empty = 151,
        /// <summary>EnEndHeader.</summary>
        EnEndHeader = 152,
        /// <summary>End.</summary>
        End = 153,
        /// <summary>EndCn.</summary>
        EndCn = 154,
        /// <summary>EndElse.</summary>
        EndElse = 155,
        /// <summary>EndForIlLineElement.</summary>
        EndForIlLineElement = 156,
        /// <summary>Same as EndIf.</summary>
        EndIfCondition = EndIf,
        /// <summary>EndIfIlLineElement.</summary>
        EndIfIlLineElement = 158,
        /// <summary>EndIfLabel.</summary>
        EndIfLabel = 159,
        /// <summary>EndOfFBD.</summary>
        EndOfFBD = 160,
        /// <summary>EndOfSubRoutine.</summary>
        EndOfSubRoutine = 161,
        /// <summary>EndSubroutine.</summary>
        EndSubroutine = 162,
        /// <summary>Same as EndTransition.</summary>
        EndT = EndTransition,
        /// <summary>EndTransition.</summary>
        EndTransition = 164,
        /// <summary>EndWhileLabel.</summary>
        EndWhileLabel = 165,
        /// <summary>Equal.</summary>
        Equal = 166,
        /// <summary>ErrorNode.</summary>
        ErrorNode = 167,
        /// <summary>Same as Xorn.</summary>
        ExclusifOrEdgeDetectionBoth = Xorn,
        /// <summary>ExtendedComparator.</summary>
        ExtendedComparator = 169,
        /// <summary>FBD_ADD.</summary>
        FBD_ADD = 170,
        /// <summary>FBD_ADD_REAL.</summary>
        FBD_ADD_REAL = 171,
        /// <summary>FBD_DIVIDE.</summary>
        FBD_DIVIDE = 172,
        /// <summary>FBD_DIVIDE_REAL.</summary>
        FBD_DIVIDE_REAL = 173,
        /// <summary>FBD_LOW.</summary>
        FBD_LOW = 174,
        /// <summary>FBD_MOD.</summary>
        FBD_MOD = 175,
        /// <summary>FBD_MOVE.</summary>
        FBD_MOVE = 176,
        /// <summary>FBD_MULTIPLY.</summary>
        FBD_MULTIPLY = 177,
        /// <summary>FBD_MULTIPLY_REAL.</summary>
        FBD_MULTIPLY_REAL = 178,
        /// <summary>FBD_RSAT.</summary>
        FBD_RSAT = 179,
        /// <summary>FBD_SAT.</summary>
        FBD_SAT = 180,
        /// <summary>FBD_SUBTRACT.</summary>
        FBD_SUBTRACT = 181,
        /// <summary>FBD_SUBTRACT_REAL.</summary>
        FBD_SUBTRACT_REAL = 182,
        /// <summary>FCNComparison.</summary>
        FCNComparison = 183,
        /// <summary>FCNOperation.</summary>
        FCNOperation = 184,
        /// <summary>Falling.</summary>
        Falling = 185,
        /// <summary>Same as FallingEdgeContact.</summary>
        FallingEdge = FallingEdgeContact,
        /// <summary>FallingEdgeComparator.</summary>
        FallingEdgeComparator = 187,
        /// <summary>FallingEdgeDetection.</summary>
        FallingEdgeDetection = 188,
        /// <summary>FallingEdgeDetectionV.</summary>
        FallingEdgeDetectionV = 189,
        /// <summary>FallingEdgeDetectionZ.</summary>
        FallingEdgeDetectionZ = 190,
        /// <summary>FallingEdgeXorContact.</summary>
        FallingEdgeXorContact = 191,
        /// <summary>Same as Falling.</summary>
        FallingOperator = Falling,
        /// <summary>Same as Falling.</summary>
        FallingTrigger = Falling,
        /// <summary>Same as Open.</summary>
        False = Open,
        /// <summary>FbContact.</summary>
        FbContact = 195,
        /// <summary>FbDecomposition.</summary>
        FbDecomposition = 196,
        /// <summary>FbUsedInProgram.</summary>
        FbUsedInProgram = 197,
        /// <summary>Fb_McHaltPto.</summary>
        Fb_McHaltPto = 198,
        /// <summary>Fb_McHomePto.</summary>
        Fb_McHomePto = 199,
        /// <summary>Fb_McMoveAbsolutePto.</summary>
        Fb_McMoveAbsolutePto = 200,
        /// <summary>Fb_McMoveRelativePto.</summary>
        Fb_McMoveRelativePto = 201,
        /// <summary>Fb_McMoveVelocityPto.</summary>
        Fb_McMoveVelocityPto = 202,
        /// <summary>Fb_McPowerPto.</summary>
        Fb_McPowerPto = 203,
        /// <summary>Fb_McReadActualPositionPto.</summary>
        Fb_McReadActualPositionPto = 204,
        /// <summary>Fb_McReadActualVelocityPto.</summary>
        Fb_McReadActualVelocityPto = 205,
        /// <summary>Fb_McReadAxisErrorPto.</summary>
        Fb_McReadAxisErrorPto = 206,
        /// <summary>Fb_McReadMotionStatePto.</summary>
        Fb_McReadMotionStatePto = 207,
        /// <summary>Fb_McReadParameterPto.</summary>
        Fb_McReadParameterPto = 208,
        /// <summary>Fb_McReadStsPto.</summary>
        Fb_McReadStsPto = 209,
        /// <summary>Fb_McResetPto.</summary>
        Fb_McResetPto = 210,
        /// <summary>Fb_McSetPositionPto.</summary>
        Fb_McSetPositionPto = 211,
        /// <summary>Fb_McStopPto.</summary>
        Fb_McStopPto = 212,
        /// <summary>Fb_McTouchProbePto.</summary>
        Fb_McTouchProbePto = 213,
        /// <summary>Fb_McWriteParameterPto.</summary>
        Fb_McWriteParameterPto = 214,
        /// <summary>Fbkend.</summary>
        Fbkend = 215,
        /// <summary>Same as For (the ladder-to-IL converter's name).</summary>
        ForCondition = For,
        /// <summary>Same as EndFor.</summary>
        ForEndIteration = EndFor,
        /// <summary>ForIlLineElement.</summary>
        ForIlLineElement = 218,
        /// <summary>Same as For.</summary>
        ForIteration = For,
        /// <summary>Function.</summary>
        Function = 220,
        /// <summary>FunctionBlock.</summary>
        FunctionBlock = 221,
        /// <summary>FunctionBlockJunctionOrConnectorVertical.</summary>
        FunctionBlockJunctionOrConnectorVertical = 222,
        /// <summary>FunctionBlockNegatedOutput.</summary>
        FunctionBlockNegatedOutput = 223,
        /// <summary>FunctionBlockOutput.</summary>
        FunctionBlockOutput = 224,
        /// <summary>GrafcetDiagnosisTransitionCoil.</summary>
        GrafcetDiagnosisTransitionCoil = 225,
        /// <summary>GrafcetTransitionCoil.</summary>
        GrafcetTransitionCoil = 226,
        /// <summary>GreaterOrEqual.</summary>
        GreaterOrEqual = 227,
        /// <summary>GreaterThan.</summary>
        GreaterThan = 228,
        /// <summary>Same as NormallyOpenContact: the contact that reads a multi-function-block temp variable.</summary>
        HidingVariable = NormallyOpenContact,
        /// <summary>HorizontalConnectorClosed.</summary>
        HorizontalConnectorClosed = 230,
        /// <summary>HorizontalSelector.</summary>
        HorizontalSelector = 231,
        /// <summary>HybridNodeEmptyFilled.</summary>
        HybridNodeEmptyFilled = 232,
        /// <summary>IL_AND_AR.</summary>
        IL_AND_AR = 233,
        /// <summary>IL_AND_AR_NOT.</summary>
        IL_AND_AR_NOT = 234,
        /// <summary>IL_LD_AR.</summary>
        IL_LD_AR = 235,
        /// <summary>IL_LD_AR_NOT.</summary>
        IL_LD_AR_NOT = 236,
        /// <summary>IL_LD_FB_OUTPUT.</summary>
        IL_LD_FB_OUTPUT = 237,
        /// <summary>IL_OR_AR.</summary>
        IL_OR_AR = 238,
        /// <summary>IL_OR_AR_NOT.</summary>
        IL_OR_AR_NOT = 239,
        /// <summary>IL_ST_AR.</summary>
        IL_ST_AR = 240,
        /// <summary>IL_ST_AR_NOT.</summary>
        IL_ST_AR_NOT = 241,
        /// <summary>IL_XOR_AR.</summary>
        IL_XOR_AR = 242,
        /// <summary>IL_XOR_AR_NOT.</summary>
        IL_XOR_AR_NOT = 243,
        /// <summary>INSERT.</summary>
        INSERT = 244,
        /// <summary>INSTRUCTION_COIL.</summary>
        INSTRUCTION_COIL = 245,
        /// <summary>INSTRUCTION_LABEL.</summary>
        INSTRUCTION_LABEL = 246,
        /// <summary>INVERSE_FALLING_CONTACT.</summary>
        INVERSE_FALLING_CONTACT = 247,
        /// <summary>INVERSE_RISING_CONTACT.</summary>
        INVERSE_RISING_CONTACT = 248,
        /// <summary>Same as If (the ladder-to-IL converter's name).</summary>
        IfCondition = If,
        /// <summary>Same as Else.</summary>
        IfElseCondition = Else,
        /// <summary>IfIlLineElement.</summary>
        IfIlLineElement = 251,
        /// <summary>IfLabel.</summary>
        IfLabel = 252,
        /// <summary>IlLadderEndBranchElement.</summary>
        IlLadderEndBranchElement = 253,
        /// <summary>IlLadderEndRungElement.</summary>
        IlLadderEndRungElement = 254,
        /// <summary>InitInstances.</summary>
        InitInstances = 255,
        /// <summary>Input.</summary>
        Input = 256,
        /// <summary>InstanceUserDefineFunctionBlock.</summary>
        InstanceUserDefineFunctionBlock = 257,
        /// <summary>InvertedPower.</summary>
        InvertedPower = 258,
        /// <summary>JumpCN: the conditional jump, written JMPC.</summary>
        JumpCN = 259,
        /// <summary>JUMP_TARGET.</summary>
        JUMP_TARGET = 260,
        /// <summary>Jmpend.</summary>
        Jmpend = 261,
        /// <summary>JumpBackward.</summary>
        JumpBackward = 262,
        /// <summary>JumpCNC: the negated conditional jump, written JMPCN.</summary>
        JumpCNC = 263,
        /// <summary>Same as JumpCNC.</summary>
        JUMPCN = JumpCNC,
        /// <summary>KEYWORD_OUTPUT.</summary>
        KEYWORD_OUTPUT = 264,
        /// <summary>LClosedHorizontalButton.</summary>
        LClosedHorizontalButton = 265,
        /// <summary>LEFT.</summary>
        LEFT = 266,
        /// <summary>LN.</summary>
        LN = 267,
        /// <summary>Same as LN.</summary>
        Ln = LN,
        /// <summary>LOG.</summary>
        LOG = 268,
        /// <summary>Same as LOG.</summary>
        Log = LOG,
        /// <summary>LadderFalling.</summary>
        LadderFalling = 269,
        /// <summary>LadderRising.</summary>
        LadderRising = 270,
        /// <summary>Lbend.</summary>
        Lbend = 271,
        /// <summary>LdNegativeLong.</summary>
        LdNegativeLong = 272,
        /// <summary>LdNegativeReal.</summary>
        LdNegativeReal = 273,
        /// <summary>LdNegativeSmallestLong.</summary>
        LdNegativeSmallestLong = 274,
        /// <summary>LdNegativeSmallestReal.</summary>
        LdNegativeSmallestReal = 275,
        /// <summary>LdNonNegativeLong.</summary>
        LdNonNegativeLong = 276,
        /// <summary>LdNonNegativeReal.</summary>
        LdNonNegativeReal = 277,
        /// <summary>LdNonNegativeSmallestLong.</summary>
        LdNonNegativeSmallestLong = 278,
        /// <summary>LdNonNegativeSmallestReal.</summary>
        LdNonNegativeSmallestReal = 279,
        /// <summary>LdNonPositiveLong.</summary>
        LdNonPositiveLong = 280,
        /// <summary>LdNonPositiveReal.</summary>
        LdNonPositiveReal = 281,
        /// <summary>LdNonPositiveSmallestLong.</summary>
        LdNonPositiveSmallestLong = 282,
        /// <summary>LdNonPositiveSmallestReal.</summary>
        LdNonPositiveSmallestReal = 283,
        /// <summary>LdPositiveLong.</summary>
        LdPositiveLong = 284,
        /// <summary>LdPositiveReal.</summary>
        LdPositiveReal = 285,
        /// <summary>LdPositiveSmallestLong.</summary>
        LdPositiveSmallestLong = 286,
        /// <summary>LdPositiveSmallestReal.</summary>
        LdPositiveSmallestReal = 287,
        /// <summary>LdSingleDoubleInteger.</summary>
        LdSingleDoubleInteger = 288,
        /// <summary>LdSingleInteger.</summary>
        LdSingleInteger = 289,
        /// <summary>LdSingleLong.</summary>
        LdSingleLong = 290,
        /// <summary>LdSingleReal.</summary>
        LdSingleReal = 291,
        /// <summary>LeftRightVerticalConnector.</summary>
        LeftRightVerticalConnector = 292,
        /// <summary>LeftVerticalConnection.</summary>
        LeftVerticalConnection = 293,
        /// <summary>LimitTest.</summary>
        LimitTest = 294,
        /// <summary>Line.</summary>
        Line = 295,
        /// <summary>Same as HorizontalConnector.</summary>
        Link = HorizontalConnector,
        /// <summary>LinkedNode.</summary>
        LinkedNode = 297,
        /// <summary>LoopBegin.</summary>
        LoopBegin = 298,
        /// <summary>LoopEnd.</summary>
        LoopEnd = 299,
        /// <summary>LosDesigner.</summary>
        LosDesigner = 300,
        /// <summary>LowerOrEqual.</summary>
        LowerOrEqual = 301,
        /// <summary>LowerThan.</summary>
        LowerThan = 302,
        /// <summary>MC_HALT_PTO.</summary>
        MC_HALT_PTO = 303,
        /// <summary>Same as MC_HALT_PTO.</summary>
        McHaltPTO = MC_HALT_PTO,
        /// <summary>MC_MOVEABS_PTO.</summary>
        MC_MOVEABS_PTO = 304,
        /// <summary>MC_MOVEREL_PTO.</summary>
        MC_MOVEREL_PTO = 305,
        /// <summary>MC_MOVEVEL_PTO.</summary>
        MC_MOVEVEL_PTO = 306,
        /// <summary>MC_SETPOS_PTO.</summary>
        MC_SETPOS_PTO = 307,
        /// <summary>MID.</summary>
        MID = 308,
        /// <summary>MOVE.</summary>
        MOVE = 309,
        /// <summary>MaskEq.</summary>
        MaskEq = 310,
        /// <summary>MaskNotEq.</summary>
        MaskNotEq = 311,
        /// <summary>McHomePTO.</summary>
        McHomePTO = 312,
        /// <summary>McJogATV.</summary>
        McJogATV = 313,
        /// <summary>McJogAtvFunctionBlock.</summary>
        McJogAtvFunctionBlock = 314,
        /// <summary>McMoveAbsolutePTO.</summary>
        McMoveAbsolutePTO = 315,
        /// <summary>McMoveRelativePTO.</summary>
        McMoveRelativePTO = 316,
        /// <summary>McMoveVelATV.</summary>
        McMoveVelATV = 317,
        /// <summary>McMoveVelAtvFunctionBlock.</summary>
        McMoveVelAtvFunctionBlock = 318,
        /// <summary>McMoveVelocityPTO.</summary>
        McMoveVelocityPTO = 319,
        /// <summary>McPowerATV.</summary>
        McPowerATV = 320,
        /// <summary>McPowerAtvFunctionBlock.</summary>
        McPowerAtvFunctionBlock = 321,
        /// <summary>McPowerPTO.</summary>
        McPowerPTO = 322,
        /// <summary>McReadActualPositionPTO.</summary>
        McReadActualPositionPTO = 323,
        /// <summary>McReadActualVelocityPTO.</summary>
        McReadActualVelocityPTO = 324,
        /// <summary>McReadAxisErrorPTO.</summary>
        McReadAxisErrorPTO = 325,
        /// <summary>McReadMotionStateATV.</summary>
        McReadMotionStateATV = 326,
        /// <summary>McReadMotionStateAtvFunctionBlock.</summary>
        McReadMotionStateAtvFunctionBlock = 327,
        /// <summary>McReadMotionStatePTO.</summary>
        McReadMotionStatePTO = 328,
        /// <summary>McReadParameterPTO.</summary>
        McReadParameterPTO = 329,
        /// <summary>McReadStatusATV.</summary>
        McReadStatusATV = 330,
        /// <summary>McReadStatusAtvFunctionBlock.</summary>
        McReadStatusAtvFunctionBlock = 331,
        /// <summary>McReadStatusPTO.</summary>
        McReadStatusPTO = 332,
        /// <summary>McResetATV.</summary>
        McResetATV = 333,
        /// <summary>McResetAtvFunctionBlock.</summary>
        McResetAtvFunctionBlock = 334,
        /// <summary>McResetPTO.</summary>
        McResetPTO = 335,
        /// <summary>McSetPositionPTO.</summary>
        McSetPositionPTO = 336,
        /// <summary>McStopATV.</summary>
        McStopATV = 337,
        /// <summary>McStopAtvFunctionBlock.</summary>
        McStopAtvFunctionBlock = 338,
        /// <summary>McStopPTO.</summary>
        McStopPTO = 339,
        /// <summary>McTouchProbePTO.</summary>
        McTouchProbePTO = 340,
        /// <summary>McWriteParameterPTO.</summary>
        McWriteParameterPTO = 341,
        /// <summary>MotionTaskTableWait.</summary>
        MotionTaskTableWait = 342,
        /// <summary>Same as HorizontalConnector: the wire the multi-function-block merge moves or adds (its line follows its connections).</summary>
        Move = HorizontalConnector,
        /// <summary>MoveAbsoluteConf.</summary>
        MoveAbsoluteConf = 344,
        /// <summary>MoveAdditiveConf.</summary>
        MoveAdditiveConf = 345,
        /// <summary>MoveRelativeConf.</summary>
        MoveRelativeConf = 346,
        /// <summary>MoveVelocityConf.</summary>
        MoveVelocityConf = 347,
        /// <summary>NExpression.</summary>
        NExpression = 348,
        /// <summary>NOP.</summary>
        NOP = 349,
        /// <summary>NcNegativeBranchEnd.</summary>
        NcNegativeBranchEnd = 350,
        /// <summary>NcNegativeBranchStart.</summary>
        NcNegativeBranchStart = 351,
        /// <summary>NcPositiveBranchEnd.</summary>
        NcPositiveBranchEnd = 352,
        /// <summary>NcPositiveBranchStart.</summary>
        NcPositiveBranchStart = 353,
        /// <summary>Ncm.</summary>
        Ncm = 354,
        /// <summary>NegatedXorContact.</summary>
        NegatedXorContact = 355,
        /// <summary>NegativeDetectionHorizontalPowerRail.</summary>
        NegativeDetectionHorizontalPowerRail = 356,
        /// <summary>NegativeInput.</summary>
        NegativeInput = 357,
        /// <summary>NegativeOutput.</summary>
        NegativeOutput = 358,
        /// <summary>NegativeTransition.</summary>
        NegativeTransition = 359,
        /// <summary>Network.</summary>
        Network = 360,
        /// <summary>NetworkView.</summary>
        NetworkView = 361,
        /// <summary>NoNegativeBranchEnd.</summary>
        NoNegativeBranchEnd = 362,
        /// <summary>NoNegativeBranchStart.</summary>
        NoNegativeBranchStart = 363,
        /// <summary>NoPositiveBranchEnd.</summary>
        NoPositiveBranchEnd = 364,
        /// <summary>NoPositiveBranchStart.</summary>
        NoPositiveBranchStart = 365,
        /// <summary>NoRepresentation.</summary>
        NoRepresentation = 366,
        /// <summary>Node.</summary>
        Node = 367,
        /// <summary>Nom.</summary>
        Nom = 368,
        /// <summary>Nomp.</summary>
        Nomp = 369,
        /// <summary>NormallyClosedBitContact.</summary>
        NormallyClosedBitContact = 370,
        /// <summary>NormallyClosedContactV.</summary>
        NormallyClosedContactV = 371,
        /// <summary>NormallyClosedContactZ.</summary>
        NormallyClosedContactZ = 372,
        /// <summary>NormallyClosedSystemContact.</summary>
        NormallyClosedSystemContact = 373,
        /// <summary>NormallyOpenBitContact.</summary>
        NormallyOpenBitContact = 374,
        /// <summary>NormallyOpenContactV.</summary>
        NormallyOpenContactV = 375,
        /// <summary>NormallyOpenContactZ.</summary>
        NormallyOpenContactZ = 376,
        /// <summary>NormallyOpenSystemContact.</summary>
        NormallyOpenSystemContact = 377,
        /// <summary>Open.</summary>
        Open = 378,
        /// <summary>Same as Open.</summary>
        OpenPath = Open,
        /// <summary>OpenSubRoutine.</summary>
        OpenSubRoutine = 380,
        /// <summary>Or.</summary>
        Or = 381,
        /// <summary>OrBranchMerge.</summary>
        OrBranchMerge = 382,
        /// <summary>Same as EndTransition: the end coil of a grafcet transition's rung.</summary>
        Output = EndTransition,
        /// <summary>ParallelBlockConnection.</summary>
        ParallelBlockConnection = 384,
        /// <summary>Paste.</summary>
        Paste = 385,
        /// <summary>PositiveInput.</summary>
        PositiveInput = 386,
        /// <summary>PositiveTransition.</summary>
        PositiveTransition = 387,
        /// <summary>Power.</summary>
        Power = 388,
        /// <summary>PulseTrain.</summary>
        PulseTrain = 389,
        /// <summary>REPLACE.</summary>
        REPLACE = 390,
        /// <summary>RIGHT.</summary>
        RIGHT = 391,
        /// <summary>RSFlipFlop.</summary>
        RSFlipFlop = 392,
        /// <summary>ReadVarBasic.</summary>
        ReadVarBasic = 393,
        /// <summary>Relay.</summary>
        Relay = 394,
        /// <summary>RepeatUntil.</summary>
        RepeatUntil = 395,
        /// <summary>Same as HorizontalConnector: the link the IL to ladder converter draws.</summary>
        RightHorizontalPowerRail = HorizontalConnector,
        /// <summary>RightPowerRail.</summary>
        RightPowerRail = 397,
        /// <summary>RightVerticalConnection.</summary>
        RightVerticalConnection = 398,
        /// <summary>RightVerticalConnector.</summary>
        RightVerticalConnector = 399,
        /// <summary>RightVerticalPowerRail.</summary>
        RightVerticalPowerRail = 400,
        /// <summary>Rising.</summary>
        Rising = 401,
        /// <summary>Same as RisingEdgeContact.</summary>
        RisingEdge = RisingEdgeContact,
        /// <summary>RisingEdgeDetection.</summary>
        RisingEdgeDetection = 403,
        /// <summary>RisingEdgeDetectionV.</summary>
        RisingEdgeDetectionV = 404,
        /// <summary>RisingEdgeDetectionZ.</summary>
        RisingEdgeDetectionZ = 405,
        /// <summary>RisingEdgeXorContact.</summary>
        RisingEdgeXorContact = 406,
        /// <summary>Same as Rising.</summary>
        RisingOperator = Rising,
        /// <summary>Same as Rising.</summary>
        RisingTrigger = Rising,
        /// <summary>Rotate.</summary>
        Rotate = 409,
        /// <summary>RtcFunctionBlock.</summary>
        RtcFunctionBlock = 410,
        /// <summary>RungBreakpoint.</summary>
        RungBreakpoint = 411,
        /// <summary>RungComment.</summary>
        RungComment = 412,
        /// <summary>RungLabel.</summary>
        RungLabel = 413,
        /// <summary>SIN.</summary>
        SIN = 414,
        /// <summary>Same as SIN.</summary>
        Sin = SIN,
        /// <summary>SR.</summary>
        SR = 415,
        /// <summary>SRFlipFlop.</summary>
        SRFlipFlop = 416,
        /// <summary>SaveExpression.</summary>
        SaveExpression = 417,
        /// <summary>SaveNExpression.</summary>
        SaveNExpression = 418,
        /// <summary>Same as StepCounterBlock.</summary>
        Sc = StepCounterBlock,
        /// <summary>Select.</summary>
        Select = 420,
        /// <summary>SendRecvMsgBasic.</summary>
        SendRecvMsgBasic = 421,
        /// <summary>SendRecvSMS.</summary>
        SendRecvSMS = 422,
        /// <summary>SerialMessage.</summary>
        SerialMessage = 423,
        /// <summary>SetBit.</summary>
        SetBit = 424,
        /// <summary>SetOutPut.</summary>
        SetOutPut = 425,
        /// <summary>SetResetRelay.</summary>
        SetResetRelay = 426,
        /// <summary>SharpEIEP.</summary>
        SharpEIEP = 427,
        /// <summary>SharpRCPR.</summary>
        SharpRCPR = 428,
        /// <summary>ShiftLeft.</summary>
        ShiftLeft = 429,
        /// <summary>Same as ShiftBitRegisterBlock.</summary>
        ShiftRegister = ShiftBitRegisterBlock,
        /// <summary>ShiftRight.</summary>
        ShiftRight = 431,
        /// <summary>Short.</summary>
        Short = 432,
        /// <summary>Same as Short.</summary>
        ShortPath = Short,
        /// <summary>SimpleComparator.</summary>
        SimpleComparator = 434,
        /// <summary>SimulatedCoil.</summary>
        SimulatedCoil = 435,
        /// <summary>SourceStep.</summary>
        SourceStep = 436,
        /// <summary>Same as Xorf.</summary>
        StartBlockFallingXor = Xorf,
        /// <summary>Same as Xorn.</summary>
        StartBlockNXor = Xorn,
        /// <summary>Same as Xorr.</summary>
        StartBlockRisingXor = Xorr,
        /// <summary>Same as Xor.</summary>
        StartBlockXor = Xor,
        /// <summary>Same as CompareBlock.</summary>
        StartComparison = CompareBlock,
        /// <summary>Same as End.</summary>
        StartEnd = End,
        /// <summary>Same as EndCn.</summary>
        StartEndC = EndCn,
        /// <summary>Same as EndFor.</summary>
        StartEndFor = EndFor,
        /// <summary>Same as EndTransition.</summary>
        StartEndST = EndTransition,
        /// <summary>Same as Falling.</summary>
        StartFalling = Falling,
        /// <summary>Same as InitInstances.</summary>
        StartInitInstance = InitInstances,
        /// <summary>Same as NormallyOpenContact.</summary>
        StartInput = NormallyOpenContact,
        /// <summary>Same as FallingEdgeContact.</summary>
        StartInputFalling = FallingEdgeContact,
        /// <summary>Same as NormallyClosedContact.</summary>
        StartInputNegated = NormallyClosedContact,
        /// <summary>Same as RisingEdgeContact.</summary>
        StartInputRising = RisingEdgeContact,
        /// <summary>Same as GrafcetTransitionCoil.</summary>
        StartIo = GrafcetTransitionCoil,
        /// <summary>Same as GrafcetDiagnosisTransitionCoil.</summary>
        StartIoD = GrafcetDiagnosisTransitionCoil,
        /// <summary>Same as Nomp.</summary>
        StartIsEqual = Nomp,
        /// <summary>Same as JumpCN.</summary>
        StartJump = JumpCN,
        /// <summary>Same as JumpCNC.</summary>
        StartJumpN = JumpCNC,
        /// <summary>Same as OperateBlock.</summary>
        StartOperation = OperateBlock,
        /// <summary>Same as Coil.</summary>
        StartOutput = Coil,
        /// <summary>Same as NegatedCoil.</summary>
        StartOutputNegated = NegatedCoil,
        /// <summary>Same as ResetCoil.</summary>
        StartOutputReset = ResetCoil,
        /// <summary>Same as SetCoil.</summary>
        StartOutputSet = SetCoil,
        /// <summary>Same as Rising.</summary>
        StartRising = Rising,
        /// <summary>Same as Then.</summary>
        StartThen = Then,
        /// <summary>Same as Open.</summary>
        StartVerticalDashDot = Open,
        /// <summary>Same as Short.</summary>
        StartVerticalLineDotted = Short,
        /// <summary>StateContact.</summary>
        StateContact = 466,
        /// <summary>StateFallingEdgeContact.</summary>
        StateFallingEdgeContact = 467,
        /// <summary>StateRisingEdgeContact.</summary>
        StateRisingEdgeContact = 468,
        /// <summary>StepCounterBlock.</summary>
        StepCounterBlock = 469,
        /// <summary>Stop.</summary>
        Stop = 470,
        /// <summary>Stor.</summary>
        Stor = 471,
        /// <summary>SubRoutine.</summary>
        SubRoutine = 472,
        /// <summary>SubString.</summary>
        SubString = 473,
        /// <summary>TAN.</summary>
        TAN = 474,
        /// <summary>Same as TAN.</summary>
        Tan = TAN,
        /// <summary>TargetStep.</summary>
        TargetStep = 475,
        /// <summary>TestEquality.</summary>
        TestEquality = 476,
        /// <summary>TestInequality.</summary>
        TestInequality = 477,
        /// <summary>TestInferiority.</summary>
        TestInferiority = 478,
        /// <summary>TestInferiorityOrEq.</summary>
        TestInferiorityOrEq = 479,
        /// <summary>TestSuperiority.</summary>
        TestSuperiority = 480,
        /// <summary>TestSuperiorityOrEq.</summary>
        TestSuperiorityOrEq = 481,
        /// <summary>Then.</summary>
        Then = 482,
        /// <summary>Same as Then.</summary>
        ThenClause = Then,
        /// <summary>ThenIlLineElement.</summary>
        ThenIlLineElement = 484,
        /// <summary>TransitionFallingEdge.</summary>
        TransitionFallingEdge = 485,
        /// <summary>TransitionRisingEdge.</summary>
        TransitionRisingEdge = 486,
        /// <summary>Same as Short.</summary>
        True = Short,
        /// <summary>UO_FBD_HIGH.</summary>
        UO_FBD_HIGH = 488,
        /// <summary>UO_NORM_X.</summary>
        UO_NORM_X = 489,
        /// <summary>UO_SCALE_X.</summary>
        UO_SCALE_X = 490,
        /// <summary>Same as CounterBlock.</summary>
        UdfCounter = CounterBlock,
        /// <summary>Same as DrumBlock.</summary>
        UdfDrum = DrumBlock,
        /// <summary>Same as FastCounterBlock.</summary>
        UdfFastCounter = FastCounterBlock,
        /// <summary>Same as FrequencyGeneratorBlock.</summary>
        UdfFrequencyGenerator = FrequencyGeneratorBlock,
        /// <summary>Same as HighSpeedCounterBlock.</summary>
        UdfHighSpeedCounter = HighSpeedCounterBlock,
        /// <summary>Same as MessageBlock.</summary>
        UdfMessage = MessageBlock,
        /// <summary>Same as PulseBlock.</summary>
        UdfPlsFunctionBlock = PulseBlock,
        /// <summary>Same as PulseWidthModulationBlock.</summary>
        UdfPwmFunctionBlock = PulseWidthModulationBlock,
        /// <summary>Same as RegisterBlock.</summary>
        UdfRegister = RegisterBlock,
        /// <summary>Same as ShiftBitRegisterBlock.</summary>
        UdfShiftRegister = ShiftBitRegisterBlock,
        /// <summary>Same as StepCounterBlock.</summary>
        UdfStepCounter = StepCounterBlock,
        /// <summary>UdfTemplateFunctionBlock.</summary>
        UdfTemplateFunctionBlock = 502,
        /// <summary>Same as TimerBlock.</summary>
        UdfTimerFunctionBlock = TimerBlock,
        /// <summary>Same as UserFunctionBlock.</summary>
        UdfUserDefineFunctionBlock = UserFunctionBlock,
        /// <summary>UnusedFunctionBlock.</summary>
        UnusedFunctionBlock = 505,
        /// <summary>UserFunction.</summary>
        UserFunction = 506,
        /// <summary>VerticalBottomLeft.</summary>
        VerticalBottomLeft = 507,
        /// <summary>VerticalBottomRight.</summary>
        VerticalBottomRight = 508,
        /// <summary>VerticalBottomRightLeft.</summary>
        VerticalBottomRightLeft = 509,
        /// <summary>VerticalConnectorClosed.</summary>
        VerticalConnectorClosed = 510,
        /// <summary>VerticalDown.</summary>
        VerticalDown = 511,
        /// <summary>VerticalDownLeft.</summary>
        VerticalDownLeft = 512,
        /// <summary>VerticalDownRight.</summary>
        VerticalDownRight = 513,
        /// <summary>VerticalDownRightLeft.</summary>
        VerticalDownRightLeft = 514,
        /// <summary>VerticalDownUp.</summary>
        VerticalDownUp = 515,
        /// <summary>VerticalDownUpCenter.</summary>
        VerticalDownUpCenter = 516,
        /// <summary>VerticalDownUpLeft.</summary>
        VerticalDownUpLeft = 517,
        /// <summary>VerticalDownUpRight.</summary>
        VerticalDownUpRight = 518,
        /// <summary>VerticalDownUpRightLeft.</summary>
        VerticalDownUpRightLeft = 519,
        /// <summary>VerticalSelector.</summary>
        VerticalSelector = 520,
        /// <summary>VerticalTopLeft.</summary>
        VerticalTopLeft = 521,
        /// <summary>VerticalTopRight.</summary>
        VerticalTopRight = 522,
        /// <summary>VerticalTopRightLeft.</summary>
        VerticalTopRightLeft = 523,
        /// <summary>VerticalUp.</summary>
        VerticalUp = 524,
        /// <summary>VerticalUpLeft.</summary>
        VerticalUpLeft = 525,
        /// <summary>VerticalUpRight.</summary>
        VerticalUpRight = 526,
        /// <summary>Virtual.</summary>
        Virtual = 527,
        /// <summary>Same as HorizontalConnector.</summary>
        WIRE_AFTER = HorizontalConnector,
        /// <summary>While.</summary>
        While = 529,
        /// <summary>WhileLabel.</summary>
        WhileLabel = 530,
        /// <summary>Wire.</summary>
        Wire = 531,
        /// <summary>WriteReadVarBasic.</summary>
        WriteReadVarBasic = 532,
        /// <summary>WriteVarBasic.</summary>
        WriteVarBasic = 533,
        /// <summary>XorContact.</summary>
        XorContact = 534,
        /// <summary>Zoom.</summary>
        Zoom = 535,
        /// <summary>forLblelment.</summary>
        forLblelment = 536,
        /// <summary>lad_Discrete.</summary>
        lad_Discrete = 537,
        /// <summary>McPowerPto (name of the mapping tree).</summary>
        McPowerPto = Fb_McPowerPto,
        /// <summary>McMoveVelocityPto (name of the mapping tree).</summary>
        McMoveVelocityPto = Fb_McMoveVelocityPto,
        /// <summary>McMoveRelativePto (name of the mapping tree).</summary>
        McMoveRelativePto = Fb_McMoveRelativePto,
        /// <summary>McMoveAbsolutePto (name of the mapping tree).</summary>
        McMoveAbsolutePto = Fb_McMoveAbsolutePto,
        /// <summary>McHomePto (name of the mapping tree).</summary>
        McHomePto = Fb_McHomePto,
        /// <summary>McSetPositionPto (name of the mapping tree).</summary>
        McSetPositionPto = Fb_McSetPositionPto,
        /// <summary>McStopPto (name of the mapping tree).</summary>
        McStopPto = Fb_McStopPto,
        /// <summary>McHaltPto (name of the mapping tree).</summary>
        McHaltPto = Fb_McHaltPto,
        /// <summary>McReadActualPositionPto (name of the mapping tree).</summary>
        McReadActualPositionPto = Fb_McReadActualPositionPto,
        /// <summary>McReadActualVelocityPto (name of the mapping tree).</summary>
        McReadActualVelocityPto = Fb_McReadActualVelocityPto,
        /// <summary>McReadStsPto (name of the mapping tree).</summary>
        McReadStsPto = Fb_McReadStsPto,
        /// <summary>McReadMotionStatePto (name of the mapping tree).</summary>
        McReadMotionStatePto = Fb_McReadMotionStatePto,
        /// <summary>McReadAxisErrorPto (name of the mapping tree).</summary>
        McReadAxisErrorPto = Fb_McReadAxisErrorPto,
        /// <summary>McResetPto (name of the mapping tree).</summary>
        McResetPto = Fb_McResetPto,
        /// <summary>McTouchProbePto (name of the mapping tree).</summary>
        McTouchProbePto = Fb_McTouchProbePto,
        /// <summary>McReadParameterPto (name of the mapping tree).</summary>
        McReadParameterPto = Fb_McReadParameterPto,
        /// <summary>McWriteParameterPto (name of the mapping tree).</summary>
        McWriteParameterPto = Fb_McWriteParameterPto,
        /// <summary>McJogAtv (name of the mapping tree).</summary>
        McJogAtv = McJogAtvFunctionBlock,
        /// <summary>McMoveVelAtv (name of the mapping tree).</summary>
        McMoveVelAtv = McMoveVelAtvFunctionBlock,
        /// <summary>McPowerAtv (name of the mapping tree).</summary>
        McPowerAtv = McPowerAtvFunctionBlock,
        /// <summary>McStopAtv (name of the mapping tree).</summary>
        McStopAtv = McStopAtvFunctionBlock,
        /// <summary>McResetAtv (name of the mapping tree).</summary>
        McResetAtv = McResetAtvFunctionBlock,
        /// <summary>McReadStatusAtv (name of the mapping tree).</summary>
        McReadStatusAtv = McReadStatusAtvFunctionBlock,
        /// <summary>McReadMotionStateAtv (name of the mapping tree).</summary>
        McReadMotionStateAtv = McReadMotionStateAtvFunctionBlock,
        /// <summary>DataLoggingBlock (name of the mapping tree).</summary>
        DataLoggingBlock = DataLoggingFunctionBlock
    }
}

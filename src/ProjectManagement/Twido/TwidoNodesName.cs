/*
 * String constants that name the elements of an XML form of a Twido application, grouped by
 * configuration area, plus two macro file names, network names and function names. The class holds
 * no state and has no methods, so callers read the constants directly. Because each member is
 * const, its text is copied into calling code when that code is compiled. Several constants share
 * one value, for example SectionNum, Index and EthernetDefaultIP. A few values are composite
 * format templates that produce a family of numbered element names once an index is filled in.
 */
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    /// <summary>
    /// Static, so it cannot be instantiated. Since every member is const, a changed value reaches
    /// only code compiled against the new build; code in other assemblies keeps the old text until
    /// it is rebuilt.
    /// </summary>
    public static class TwidoNodesName
    {
        /// <summary>
        /// Name of the Tag RunStatus in the XMl rep of .tla File
        /// </summary>
        public const string AppReadyToRun = "AppReadyToRun";
        /// <summary>
        /// Same text as SectionNumTag below. If only one of the two were edited, code using one
        /// name and code using the other would stop matching the same element.
        /// </summary>
        public const string SectionNum = "SectionNum";
        /////////////////////////////////////////////
        /// Application Tags
        ////////////////////////////////////////////
        public const string ExpModuleFallbackTag = "ExpModuleFallback";
        public const string SectionNumTag = "SectionNum";
        public const string GlobalFlagsTag = "GlobalFlags";
        public const string BDOFallbackMaskTag = "BDOFallbackMask";
        /// <summary>
        /// Identifier casing does not follow value casing here: kampaiApplicationTag holds
        /// KampaiApplication. Match documents against the value text, not against a name derived
        /// from the identifier.
        /// </summary>
        public const string kampaiApplicationTag = "KampaiApplication";
        public const string TwidoApplicationTag = "TwidoApplication";
        public const string FileVersionTag = "FileVersion";
        public const string CodePageTag = "CodePage";
        public const string ResourcesTag = "Resources";
        /// <summary>
        /// The value is upper snake case and longer than the identifier, unlike its camel-case
        /// neighbours, so the identifier cannot be used to guess the element text.
        /// </summary>
        public const string HayesTag = "HAYES_INIT_COMMAND";
        public const string ModemIDTag = "ModemID";
        public const string ModemLinkTag = "modemLink";
        public const string AppTableTag = "AppTable";
        public const string ObjectMemoryAllocationConfigTag = "ObjectMemoryAllocationConfig";
        /////////////////////////////////////
        /// General Tags
        ////////////////////////////////////        
        public const string appCompatibilityFlagsTag = "CompatibilityFlags";
        public const string autoloadTag = "Autoload";
        public const string appLevelChosenTag = "LevelChosen";
        public const string appMaxCycleTimeTag = "AppMaxCycleTime";
        public const string appMinCycleTimeTag = "AppMinCycleTime";
        public const string appNameTag = "AppName";
        public const string twidoDisconnectionTag = "TwidoDisconnection";
        public const string automatedBackupTag = "AutomatedBackup";
        /////////////////////////////////////////////////
        /// HSC
        /////////////////////////////////////////////////
        public const string HighSpeedCounterTag = "HighSpeedCounter";
        public const string HscIndexTag = "HSCIndex";
        public const string HscThOutputStates0Tag = "HSCThOutputStates0";
        public const string HscPresetInputTag = "HSCPresetInput";
        public const string HscThresholdOut0Tag = "HSCThresholdOut0";
        public const string HscThresholdOut1Tag = "HSCThresholdOut1";
        public const string HscThOutputStates1Tag = "HSCThOutputStates1";
        public const string HscStaticTh0Tag = "HSCStaticTh0";
        public const string HscStaticTh1Tag = "HSCStaticTh1";
        public const string HscThOutputStates2Tag = "HSCThOutputStates2";
        public const string HscTypeTag = "HSCType";
        public const string HscDoubleTag = "HSCDouble";
        public const string HscReadCtInputTag = "HSCReadCtInput";
        public const string HscTimeWindowTag = "HSCTimeWindow";
        /// <summary>
        /// These four values have no HSC prefix even though they sit under the HSC heading; group
        /// them by value, not by their place in the file.
        /// </summary>
        public const string AppSignatureTag = "AppSignature";
        public const string HardwarePartNumberTag = "HardwarePartNumber";
        public const string passwordTag = "Password";
        public const string protectionTag = "Protection";
        /////////////////////////////////////////////////
        /// Symboltable
        /////////////////////////////////////////////////
        public const string SymbolTableTag = "SymbolTable";
        public const string SymbolTag = "Symbol";
        public const string AddressTag = "Address";
        public const string AttributeTag = "Attribute";
        public const string CommentTag = "Comment";
        public const string SymbolNameTag = "SymbolName";
        /// <summary>
        /// X, Y and Z address names differ only in their first letter, so they can be built as a
        /// letter plus Address.
        /// </summary>
        public const string XAddressTag = "XAddress";
        public const string YAddressTag = "YAddress";
        public const string ZAddressTag = "ZAddress";
        /// <summary>
        /// Identifier and value both start lowercase-then-capital differently: the value is
        /// SymbCreatedBy, shortened from Symbol, so it does not share the Symbol prefix rule above.
        /// </summary>
        public const string symbCreatedByTag = "SymbCreatedBy";
        /////////////////////////////////////////////////
        /// SWOBJ
        /////////////////////////////////////////////////
        public const string SwObjListTag = "SwObjList";
        public const string FastPeriodScanTimeTag = "FastPeriodScanTime";
        public const string ModifyFlagTag = "ModifyFlag";
        public const string PresetValueTag = "PresetValue";
        public const string FcTypeTag = "FcType";
        /////////////////////////////////////////////////
        /// Base digital inputs and outputs
        /////////////////////////////////////////////////
        public const string BaseDigInputTag = "BaseDigInput";
        public const string bdiNumInputsTag = "BDINumInputs";
        public const string Bdi12FilterTag = "BDI12Filter";
        public const string Bdi3FilterTag = "BDI3Filter";
        public const string BdiCaptureTag = "BDICapture";
        public const string BdiRunStopTag = "BDIRunStop";
        public const string bdiIsDedicatedTag = "BDIIsDedicated";
        public const string BaseDigOutputTag = "BaseDigOutput";
        public const string bdoNumOutputsTag = "BDONumOutputs";
        public const string BdoOutputStatTag = "BDOOutputStat";
        public const string bdoIsDedicatedTag = "BDOIsDedicated";
        /////////////////////////////////////////////////
        /// Base analog inputs and outputs
        /////////////////////////////////////////////////
        public const string baseAnalogInputTag = "BaseAnalogInput";
        public const string baiNumInputsTag = "BAINumInputs";
        public const string baiPrecisionTag = "BAIPrecision";
        public const string baseAnalogOutputTag = "BaseAnalogOutput";
        public const string baoNumOutputsTag = "BAONumOutputs";
        public const string baoPrecisionTag = "BAOPrecision";
        /////////////////////////////////////////////////
        /// Counters
        /////////////////////////////////////////////////
        public const string CounterTag = "Counter";
        public const string FastCounterTag = "FastCounter";
        /// <summary>
        /// CIndex and FCIndex differ only by the F, and CIndex is a suffix of FCIndex, so EndsWith
        /// CIndex would match both.
        /// </summary>
        public const string CIndexTag = "CIndex";
        public const string FCIndexTag = "FCIndex";
        /////////////////////////////////////////////////
        /// Communication objects and cartridges
        /////////////////////////////////////////////////
        public const string commObjTag = "CommObj";
        public const string cartridgeTag = "Cartridge";
        public const string CartridgeIndexTag = "CartridgeIndex";
        public const string CartridgeNameTag = "CartridgeName";
        public const string CartridgeIdTag = "CartridgeId";
        public const string NumIWTag = "NumIW";
        public const string NumQWTag = "NumQW";
        public const string cmIndexTag = "CmIndex";
        /// <summary>
        /// Each CA constant has a CB twin whose value differs only in the second letter, for
        /// example CAOpRange and CBOpRange, so a pair can be built as CA or CB plus a shared
        /// suffix. The lowercase tag ending appears only in the identifiers.
        /// </summary>
        public const string CAOpRangetag = "CAOpRange";
        public const string CBOpRangetag = "CBOpRange";
        public const string CAOpSettingtag = "CAOpSetting";
        public const string CBOpSettingtag = "CBOpSetting";
        public const string CALowLimittag = "CALowLimit";
        public const string CBLowLimittag = "CBLowLimit";
        public const string CAUpLimittag = "CAUpLimit";
        public const string CBUpLimittag = "CBUpLimit";
        public const string CAInputFiltertag = "CAInputFilter";
        public const string CBInputFiltertag = "CBInputFilter";
        public const string CAQFallbacktag = "CAQFallback";
        public const string CBQFallbacktag = "CBQFallback";
        /// <summary>
        /// Port 1 and port 2 constants mirror each other and differ only in the digit after CmPort.
        /// The serial settings region further down adds more members to both families, so a new
        /// port setting belongs in both places.
        /// </summary>
        public const string cmPort1AddressTag = "CmPort1Address";
        public const string cmPort1LnCfgTag = "CmPort1LnCfg";
        public const string cmPort1MbTimeoutTag = "CmPort1MbTimeout";
        public const string cmPort1ProtocolTag = "CmPort1Protocol";
        public const string cmPort1RespTimeoutTag = "CmPort1RespTimeout";
        public const string cmPort1EndOfFrameTag = "CmPort1EndOfFrame";
        public const string cmPort2AddressTag = "CmPort2Address";
        public const string cmPort2LnCfgTag = "CmPort2LnCfg";
        public const string cmPort2MbTimeoutTag = "CmPort2MbTimeout";
        public const string cmPort2ProtocolTag = "CmPort2Protocol";
        public const string cmPort2RespTimeoutTag = "CmPort2RespTimeout";
        public const string cmPort2EndOfFrameTag = "CmPort2EndOfFrame";
        /// <summary>
        /// The Punit family has only LnCfg and MbTimeout, with no Address, Protocol or frame names
        /// like those of ports 1 and 2.
        /// </summary>
        public const string cmPunitLnCfgTag = "CmPunitLnCfg";
        public const string cmPunitMbTimeoutTag = "CmPunitMbTimeout";
        /////////////////////////////////////////////////
        /// KWTABLE
        /////////////////////////////////////////////////
        public const string KwTableTag = "KWTable";
        public const string ModemTag = "MODEM";
        public const string ConstantWordTag = "ConstantWord";
        public const string KwIndexTag = "KWIndex";
        public const string KwValueTag = "KWValue";
        /////////////////////////////////////////////////
        /// Drum
        /////////////////////////////////////////////////
        public const string DrumTag = "Drum";
        public const string DrIndexTag = "DRIndex";
        public const string DrNumStepTag = "DrNumStep";
        public const string DrBitjTag = "DrBitj";
        public const string DrStepTag = "DrStep";
        /////////////////////////////////////////////////
        /// Expansion module
        /////////////////////////////////////////////////
        public const string ExpansionModuleTag = "ExpansionModule";
        public const string ExpModuleIndexTag = "ExpModuleIndex";
        public const string ExpModuleKindTag = "ExpModuleKind";
        public const string ExpModuleOptionalTag = "ExpModuleOptional";
        public const string ExpModuleNumInputsTag = "ExpModuleNumInputs";
        public const string ExpModuleNumOutputsTag = "ExpModuleNumOutputs";
        public const string ExpModulePartNumberTag = "ExpModulePartNumber";
        public const string ExpModuleTypeTag = "ExpModuleType";
        /// <summary>
        /// Unlike its neighbours, this value itself ends in Tag, so the element text is
        /// ExpModulePtrConfiDataTag with the suffix included.
        /// </summary>
        public const string ExpModulePtrConfiDataTag = "ExpModulePtrConfiDataTag";
        public const string ExpModuleExtraTag = "ExpModuleExtra";
        public const string ExpModuleQfallBackTag = "ExpModuleQfallBack";
        /////////////////////////////////////////////////
        /// Analog Channel
        /////////////////////////////////////////////////
        public const string analogChannelTag = "AnalogChannel";
        public const string analogChannelTypeTag = "AnalogChannelType";
        public const string analogChannelNumberTag = "AnalogChannelNumber";
        public const string analogChannelModeTag = "AnalogChannelMode";
        public const string analogChannelMinTag = "AnalogChannelMin";
        public const string analogChannelMaxTag = "AnalogChannelMax";
        public const string analog8InputCfgTag = "analog8InputCfgTag";
        public const string analog4I2OCfgTag = "analog4I2OCfgTag";
        public const string analogModuleComboPosTag = "analogModuleComboPosTag";

        /// <summary>
        /// Thermal or reference settings of a channel, stored with values equal to their
        /// identifiers, including the lowercase start and the Tag ending.
        /// </summary>
        public const string analogChannelRrefTag = "analogChannelRrefTag";
        public const string analogChannelTrefTag = "analogChannelTrefTag";
        public const string analogChannelBTag = "analogChannelBTag";
        public const string analogChannelR2Tag = "analogChannelR2Tag";
        public const string analogChannelT1Tag = "analogChannelT1Tag";
        public const string analogChannelT2Tag = "analogChannelT2Tag";
        public const string analogChannelisGraphTag = "analogChannelisGraphTag";
        public const string analogChannelUnitTag = "analogChannelUnitTag";

        /// <summary>
        /// The value Context is generic and carries no group prefix, so on its own it does not show
        /// which part of the document it belongs to.
        /// </summary>
        public const string savCtxContextTag = "Context";
        /////////////////////////////////////////////////
        /// Part Number
        /////////////////////////////////////////////////
        public const string HwOptionsPartNumberTag = "HWOptionsPartNumber";
        public const string HwncLeftModulePartNumberTag = "HWNCLeftModulePartNumber";
        public const string HWNCOptionPartNumberTag = "HWNCOptionPartNumber";
        /////////////////////////////////////////////////
        /// Lifo fifo
        /////////////////////////////////////////////////
        public const string LifoFifoTag = "LifoFifo";
        public const string LfIndexTag = "LFIndex";
        public const string LfTypeTag = "LFType";
        /////////////////////////////////////////////////
        /// PLS Function
        /////////////////////////////////////////////////
        public const string PlsTag = "PLS";
        public const string PlsIndexTag = "PLSIndex";
        public const string PlsPwmTypeTag = "PlsPwmType";
        public const string plsLoopTag = "PlsLoop";
        public const string plsNumberTag = "PlsNumber";
        public const string plsCommandTag = "PlsCommand";
        public const string plsSlowSlideTag = "PlsSlowSlide";
        public const string plsFastSlideTag = "PlsFastSlide";
        public const string plsSlowRisingTag = "PlsSlowRising";
        public const string plsFastRisingTag = "PlsFastRising";
        public const string plsSlowFallingTag = "PlsSlowFalling";
        public const string plsFastFallingTag = "PlsFastFalling";
        public const string plsCurrentRatioTag = "PlsCurrentRatio";
        public const string plsCurrentOrderTag = "PlsCurrentOrder";

        /////////////////////////////////////////////////
        /// PWM Function
        /////////////////////////////////////////////////
        /*      
         * <PWM>
                  <PWMIndexxsi:type="xsd:int">0</PWMIndex>
                  <PwmRatio xsi:type="xsd:int">25</PwmRatio>
              </PWM>
         */
        public const string pwmTag = "PWM";
        /// <summary>
        /// Matches the sample above: PWMIndex is uppercase and PwmRatio is mixed case, and these
        /// two spellings have to stay as written because XML names are case-sensitive.
        /// </summary>
        public const string pwmIndexTag = "PWMIndex";
        public const string pwmRatioTag = "PwmRatio";


        /////////////////////////////////////////////////
        /// Frequency Generator
        /////////////////////////////////////////////////
        public const string FreqGenTag = "FrequencyGenerator";
        /// <summary>
        /// Same text, Index, as prnIndex, ModbusIoScanManagerIndexTag, ModbusMappingIndexTag and
        /// DataLogIndexTag. The value alone does not tell which object an Index element belongs to;
        /// only the element that encloses it does.
        /// </summary>
        public const string FreqGenIndexTag = "Index";
        public const string FreqGenFrequencyTag = "Frequency";
        /////////////////////////////////////////////////
        /// Schedule BLk
        /////////////////////////////////////////////////
        public const string ScheduleBlkTag = "ScheduleBlk";
        public const string SchIndexTag = "SchIndex";
        public const string schBitNumberTag = "SchBitNumber";
        public const string SchDaysOfWeekTag = "SchDaysOfWeek";
        public const string SchEndDayTag = "SchEndDay";
        public const string SchEndMonthTag = "SchEndMonth";
        public const string SchEndTimeHrTag = "SchEndTimeHr";
        public const string SchEndTimeMnTag = "SchEndTimeMn";
        public const string SchOutBitTypeTag = "SchOutBitType";
        public const string SchStartDayTag = "SchStartDay";
        public const string SchStartMonthTag = "SchStartMonth";
        public const string SchStartTimeHrTag = "SchStartTimeHr";
        public const string SchStartTimeMnTag = "SchStartTimeMn";

        /////////////////////////////////////////////////
        /// TImer
        /////////////////////////////////////////////////
        public const string TimerTag = "Timer";
        /// <summary>
        /// TMIndex uses uppercase TM while the other timer values begin with Time or Timer.
        /// </summary>
        public const string TmIndexTag = "TMIndex";
        public const string TimeTypeTag = "TimeType";
        public const string TimeBaseTag = "TimeBase";
        public const string TimerRetentiveTag = "TimerRetentive";
        public const string TimerDynamicPresetTag = "TimerDynamicPreset";
        /////////////////////////////////////////////////
        /// Very Fast Counter
        /////////////////////////////////////////////////
        /*
         For Very Fast Counter :
         * 
         * <VFastCounter>
              <VFCIndex xsi:type="xsd:int">2</VFCIndex>
              <VFCType xsi:type="xsd:int">1</VFCType>
              <VFCPresetInput xsi:type="xsd:boolean">true</VFCPresetInput>
              <VFCReadCtInput xsi:type="xsd:boolean">false</VFCReadCtInput>
              <VFCStaticTh0 xsi:type="xsd:unsignedShort">0</VFCStaticTh0>
              <VFCStaticTh1 xsi:type="xsd:unsignedShort">0</VFCStaticTh1>
              <VFCThOutputStates0 xsi:type="xsd:unsignedByte">1</VFCThOutputStates0>
              <VFCThOutputStates1 xsi:type="xsd:unsignedByte">2</VFCThOutputStates1>
              <VFCThOutputStates2 xsi:type="xsd:unsignedByte">4</VFCThOutputStates2>
              <VFCThresholdOut0 xsi:type="xsd:boolean">false</VFCThresholdOut0>
              <VFCThresholdOut1 xsi:type="xsd:boolean">false</VFCThresholdOut1>
              <VFCTimeWindow xsi:type="xsd:unsignedByte">10</VFCTimeWindow>
            </VFastCounter>
            */
        public const string VFastCounterTag = "VFastCounter";
        /// <summary>
        /// Every value here is the matching HSC name with VFC in place of HSC, and the sample above
        /// gives each element's XSD type; for example, StaticTh is unsignedShort and TimeWindow is
        /// unsignedByte.
        /// </summary>
        public const string VfcIndexTag = "VFCIndex";
        public const string VfcTypeTag = "VFCType";
        public const string VfcPresetInputTag = "VFCPresetInput";
        public const string VfcReadCtInputTag = "VFCReadCtInput";
        public const string VfcStaticTh0Tag = "VFCStaticTh0";
        public const string VfcStaticTh1Tag = "VFCStaticTh1";
        public const string VfcThOutputStates0Tag = "VFCThOutputStates0";
        public const string VfcThOutputStates1Tag = "VFCThOutputStates1";
        public const string VfcThOutputStates2Tag = "VFCThOutputStates2";
        public const string VfcThresholdOut0Tag = "VFCThresholdOut0";
        public const string VfcThresholdOut1Tag = "VFCThresholdOut1";
        public const string VfcTimeWindowTag = "VFCTimeWindow";
        /////////////////////////////////////////////////
        /// Events
        /////////////////////////////////////////////////
        /*
                     <Events>
                      <HighPriorityEvent xsi:type="xsd:unsignedInt">0</HighPriorityEvent>
                      <HighPrioritySubRtnNumber xsi:type="xsd:unsignedShort">0</HighPrioritySubRtnNumber>
                      <TimerTrigger xsi:type="xsd:unsignedInt">0</TimerTrigger>
                      <TimerSubRtnNumber xsi:type="xsd:unsignedShort">0</TimerSubRtnNumber>
                      <Input2Trigger xsi:type="xsd:unsignedInt">0</Input2Trigger>
                      <Input2SubRtnNumber xsi:type="xsd:unsignedShort">0</Input2SubRtnNumber>
                      <Input3Trigger xsi:type="xsd:unsignedInt">0</Input3Trigger>
                      <Input3SubRtnNumber xsi:type="xsd:unsignedShort">0</Input3SubRtnNumber>
                      <Input4Trigger xsi:type="xsd:unsignedInt">0</Input4Trigger>
                      <Input4SubRtnNumber xsi:type="xsd:unsignedShort">0</Input4SubRtnNumber>
                      <Input5Trigger xsi:type="xsd:unsignedInt">0</Input5Trigger>
                      <Input5SubRtnNumber xsi:type="xsd:unsignedShort">0</Input5SubRtnNumber>
                      <VFC0TH0Trigger xsi:type="xsd:unsignedInt">0</VFC0TH0Trigger>
                      <VFC0TH0SubRtnNumber xsi:type="xsd:unsignedShort">0</VFC0TH0SubRtnNumber>
                      <VFC0TH1Trigger xsi:type="xsd:unsignedInt">0</VFC0TH1Trigger>
                      <VFC0TH1SubRtnNumber xsi:type="xsd:unsignedShort">0</VFC0TH1SubRtnNumber>
                      <VFC1TH0Trigger xsi:type="xsd:unsignedInt">0</VFC1TH0Trigger>
                      <VFC1TH0SubRtnNumber xsi:type="xsd:unsignedShort">0</VFC1TH0SubRtnNumber>
                      <VFC1TH1Trigger xsi:type="xsd:unsignedInt">0</VFC1TH1Trigger>
                      <VFC1TH1SubRtnNumber xsi:type="xsd:unsignedShort">0</VFC1TH1SubRtnNumber>
                    </Events>
         */
        public const string EventsCfgTag = "Events";

        /// <summary>
        /// Event names come in Trigger and SubRtnNumber pairs, one pair per source, in the order of
        /// the sample above: high priority, timer, inputs 2 to 5, then VFC0 and VFC1 thresholds 0
        /// and 1.
        /// </summary>
        public const string EvtsHpEvtTag = "HighPriorityEvent";
        public const string EvtsHpNumSrTag = "HighPrioritySubRtnNumber";

        public const string EvtsTimerTriggerTag = "TimerTrigger";
        public const string EvtsTimerSubRtnTag = "TimerSubRtnNumber";

        public const string EvtsIn2TrgTag = "Input2Trigger";
        public const string EvtsIn2NumsrTag = "Input2SubRtnNumber";

        /// <summary>
        /// Composite format template: formatting it with 3 gives Input3SubRtnNumber, the same text
        /// as EvtsIn3NumsrTag. This class has no matching template for the Trigger names, which
        /// exist only as fixed constants.
        /// </summary>
        public const string EvtsInNumsrTagTemplate = "Input{0}SubRtnNumber";

        public const string EvtsIn3TrgTag = "Input3Trigger";
        public const string EvtsIn3NumsrTag = "Input3SubRtnNumber";

        public const string EvtsIn4TrgTag = "Input4Trigger";
        public const string EvtsIn4NumsrTag = "Input4SubRtnNumber";

        public const string EvtsIn5TrgTag = "Input5Trigger";
        public const string EvtsIn5NumsrTag = "Input5SubRtnNumber";

        /// <summary>
        /// Two placeholders, counter then threshold: formatting with 1 and 0 gives
        /// VFC1TH0SubRtnNumber. The Trigger names below have no template, so they exist only for
        /// counters 0 and 1 with thresholds 0 and 1.
        /// </summary>
        public const string EvtsVfcNumSrTag = "VFC{0}TH{1}SubRtnNumber";

        public const string EvtsVfc0Th0TrgTag = "VFC0TH0Trigger";

        public const string EvtsVfc0Th1TrgTag = "VFC0TH1Trigger";

        public const string EvtsVfc1Th0TrgTag = "VFC1TH0Trigger";

        public const string EvtsVfc1Th1TrgTag = "VFC1TH1Trigger";

        
        ///////////HSC Events
        
        /*
         *  <HSC0TH0Trigger xsi:type="xsd:unsignedInt">0</HSC0TH0Trigger>
          <HSC0TH0Priority xsi:type="xsd:byte">0</HSC0TH0Priority>
          <HSC0TH0SubRtnNumber xsi:type="xsd:unsignedShort">0</HSC0TH0SubRtnNumber>
         */
        public const string Input2TriggerTag = "Input2Trigger";
        /// <summary>
        /// Priority names appear only in this group and in its sample; the Events sample above has
        /// no Priority elements.
        /// </summary>
        public const string Input2PriorityTag = "Input2Priority";
        public const string Input2SubRtnNumberTag = "Input2SubRtnNumber";
        public const string Input3TriggerTag = "Input3Trigger";
        public const string Input3PriorityTag = "Input3Priority";
        public const string Input3SubRtnNumberTag = "Input3SubRtnNumber";
        public const string Input4TriggerTag = "Input4Trigger";
        public const string Input4PriorityTag = "Input4Priority";
        public const string Input4SubRtnNumberTag = "Input4SubRtnNumber";
        public const string Input5TriggerTag = "Input5Trigger";
        public const string Input5PriorityTag = "Input5Priority";
        public const string Input5SubRtnNumberTag = "Input5SubRtnNumber";
        public const string HSC0TH0TriggerTag = "HSC0TH0Trigger";
        public const string HSC0TH0PriorityTag = "HSC0TH0Priority";
        public const string HSC0TH0SubRtnNumberTag = "HSC0TH0SubRtnNumber";
        /// <summary>
        /// Template like EvtsVfcNumSrTag but with an HSC prefix: formatting with 0 and 1 gives
        /// HSC0TH1SubRtnNumber, the same text as HSC0TH1SubRtnNumberTag.
        /// </summary>
        public const string HSCTHSubRtnNumberTemplateTag = "HSC{0}TH{1}SubRtnNumber";
        public const string HSC0TH1TriggerTag = "HSC0TH1Trigger";
        public const string HSC0TH1PriorityTag = "HSC0TH1Priority";
        public const string HSC0TH1SubRtnNumberTag = "HSC0TH1SubRtnNumber";
        public const string HSC1TH0TriggerTag = "HSC1TH0Trigger";
        public const string HSC1TH0PriorityTag = "HSC1TH0Priority";
        public const string HSC1TH0SubRtnNumberTag = "HSC1TH0SubRtnNumber";
        public const string HSC1TH1TriggerTag = "HSC1TH1Trigger";
        public const string HSC1TH1PriorityTag = "HSC1TH1Priority";
        public const string HSC1TH1SubRtnNumberTag = "HSC1TH1SubRtnNumber";
        /////////////////////////////////////////////////
        /// PID
        /////////////////////////////////////////////////
        public const string PidCfgTag = "PID";
        public const string PidIndexTag = "PIDIndex";
        /// <summary>
        /// OperationMode, FilterTime and the ProcessVariableRange names carry no PID prefix in
        /// their values, so they are only tied to PID by the element around them.
        /// </summary>
        public const string PidOperationModeTag = "OperationMode";
        public const string PidStateWord = "PidStateWord";
        public const string FilterTimeTag = "FilterTime";
        public const string ProcessVariableRangeMinTag = "ProcessVariableRangeMin";
        public const string ProcessVariableRangeMaxTag = "ProcessVariableRangeMax";
        public const string PidConversionEnableTag = "ConversionEnable";
        public const string PidAlarmsEnableTag = "AlarmsEnable";
        public const string PidMinConversionTag = "MinConversion";
        public const string PidMaxConversionTag = "MaxConversion";
        public const string PidLowAlarmTag = "LowAlarm";
        public const string PidHighAlarmTag = "HighAlarm";
        public const string PidLowAlarmOutputTag = "LowAlarmOutput";
        public const string PidHighAlarmOutputTag = "HighAlarmOutput";
        public const string PidProcessVariableTag = "ProcessVariable";
        public const string PidSetPointTag = "SetPoint";
        public const string PidKpTag = "Kp";
        public const string PidTiTag = "Ti";
        public const string PidTdTag = "Td";
        public const string PidSamplingPeriodTag = "SamplingPeriod";
        /// <summary>
        /// Auto-tune names begin with uppercase AT, but their casing differs: ATenable and AToutput
        /// are lowercase after AT, while ATTrigger and ATCorrectorDynamic are capitalised.
        /// </summary>
        public const string PidAtEnableTag = "ATenable";
        public const string PidAtOutputTag = "AToutput";
        public const string PidAtSetpointTag = "ATsetpoint";
        public const string PidAtTriggerTag = "ATTrigger";
        public const string PidAtCorrectorDynamicTag = "ATCorrectorDynamic";
        public const string PidActionTag = "Action";
        public const string PidLimitsEnableTag = "LimitsEnable";
        public const string PidManualModeEnableTag = "ManualModeEnable";
        public const string PidPwmOutputEnableTag = "PWMOutputEnable";
        public const string PidLimitsMinTag = "LimitsMin";
        public const string PidLimitsMaxTag = "LimitsMax";
        public const string PidManualModeOutputTag = "ManualModeOutput";
        public const string PidpwmPeriodTag = "PWMPeriod";
        public const string PidPwmOutputTag = "PWMOutput";
        public const string PidNumericalOutputTag = "NumericalOutput";
        public const string PidValTag = "Val";
        public const string PidFlagTag = "Flag";
        /// <summary>
        /// These four are operation mode values, not element names; they use the same PID and AT
        /// spellings that appear as name prefixes above.
        /// </summary>
        public const string PidOperationModePid="PID";
        public const string PidOperationModePi="PI";
        public const string PidOperationModeAt="AT";
        public const string PidOperationModeAtPid="ATPID";
        /////////////////////////////////////////////////
        /// ethernet
        /////////////////////////////////////////////////
        /*  <Ethernet>
          <EthernetIP xsi:type="xsd:unsignedInt">3232235777</EthernetIP>
          <EthernetSubMask xsi:type="xsd:unsignedInt">4294967040</EthernetSubMask>
          <EthernetGateway xsi:type="xsd:unsignedInt">0</EthernetGateway>
          <EthernetWantMarkedIP xsi:type="xsd:boolean">false</EthernetWantMarkedIP>
          <EthernetMarkedIP xsi:type="xsd:unsignedInt">3232235777</EthernetMarkedIP>
          <EthernetIdleTime xsi:type="xsd:unsignedByte">120</EthernetIdleTime>
          <EthernetNumSlave xsi:type="xsd:byte">3</EthernetNumSlave>
          <EthernetSlaveIP xsi:type="xsd:unsignedInt">4294967295</EthernetSlaveIP>
          <EthernetSlaveUnitID xsi:type="xsd:unsignedInt">0</EthernetSlaveUnitID>
        <EthernetSlaveTimeoutIP xsi:type="xsd:unsignedShort">200</EthernetSlaveTimeoutIP>
         */
        public const string ethernetCfgTag = "Ethernet";
        /// <summary>
        /// Same value as ethernetDefaultIPTag in the EtherPort group; the two identifiers differ
        /// only in casing, and they resolve to one element text.
        /// </summary>
        public const string ethernetdefaultipTag = "EthernetDefaultIP";
        /// <summary>
        /// The sample above stores addresses and masks as xsd:unsignedInt numbers, not dotted text,
        /// so they are read and written as 32-bit unsigned values.
        /// </summary>
        public const string ethernetIPTag = "EthernetIP";
        public const string ethernetSubmaskTag = "EthernetSubMask";
        public const string ethernetGatewayTag = "EthernetGateway";
        public const string ethernetWantMarkedIPTag = "EthernetWantMarkedIP";
        public const string ethernetMarkedIPTag = "EthernetMarkedIP";
        public const string ethernetIdleTimeTag = "EthernetIdleTime";
        public const string ethernetNumSlaveTag = "EthernetNumSlave";
        public const string ethernetSlaveIPTag = "EthernetSlaveIP";
        public const string ethernetSlaveUnitIDTag = "EthernetSlaveUnitID";
        public const string ethernetSlaveTimeoutIPTag = "EthernetSlaveTimeoutIP";
        public const string EthernetDeviceNameTag = "EthernetDeviceName";
        /// <summary>
        /// Cybersecurity and IO scanner flags that the sample above does not show; their values
        /// start with uppercase Ethernet like the others in this group.
        /// </summary>
        public const string EthernetCybersecuProgrammingProtocolTag = "EthernetCybersecuProgrammingProtocol";
        public const string EthernetCybersecuEthIPAdapterTag = "EthernetCybersecuEthIPAdapter";
        public const string EthernetCybersecuModbusServerTag = "EthernetCybersecuModbusServer";
        public const string EthernetCybersecuNetManageTag = "EthernetCybersecuNetManage";
        public const string EthernetModbusIOScannerActivatedTag = "EthernetModbusIOScannerActivated";
        /////////////////////////////////////////////////
        /// Program
        /////////////////////////////////////////////////
        public const string ProgramTag = "Program";
        public const string programValidatedTag = "ProgramValidated";
        public const string programForceValidationTag = "ProgramForceValidation";
        /////////////////////////////////////////////////
        /// Section
        /////////////////////////////////////////////////
        public const string ListInstructionTag = "ListInstruction";
        /// <summary>
        /// Section elements sit inside ListInstruction, as the inline note says, and a section's
        /// Header carries the names in the region below.
        /// </summary>
        public const string SectionTag = "Section"; // sub node of List Instruction tag
        public const string DisplayAppTag = "DisplayApp";
        public const string HeaderTag = "Header";

        #region Section Header Tags
        /// <summary>
        /// The section type element is named SType, which is shorter than its identifier and has no
        /// Section prefix.
        /// </summary>
        public const string SectionTypeTag = "SType";
        public const string SectionDisplayTag = "Display";
        public const string GrafcetGraphicNumberTag = "GrafcetGraphicNumber";

        #endregion Section Header Tags

        #region Prints and Info Tags
        /// <summary>
        /// Print and project info names carry no Tag suffix in their identifiers, and prnIndex
        /// shares the text Index with several other groups.
        /// </summary>
        public const string prnComments = "Comments";
        public const string prnAuthor = "Author";
        public const string prnIndex = "Index";
        public const string prnService = "Service";
        public const string prnOwner = "Owner";
        public const string prnPicture = "Picture";
        public const string prnProjectInfo = "ProjectInfo";
        #endregion Prints and Info Tags

        #region Advanced editor dialog tags
        /// <summary>
        /// Data editor names are plain words such as DataObject and DisplayFormat, with no group
        /// prefix in the values.
        /// </summary>
        public const string tatDataEditor = "DataEditor";
        public const string tatDataObject = "DataObject";
        public const string tatDataAddress = "DataAddress";
        public const string tatRetainedValue = "RetainedValue";
        public const string tatDisplayFormat = "DisplayFormat";
        /// <summary>
        /// regenerate for, advance editor page view model ,data structures required for display of configuration 
        /// </summary>
        public const string meConstantConfiguredTag = "ConstantConfiguredTag";
        /// <summary>
        /// schConfigured is the only value in this list that is lowercase and has no Tag ending;
        /// the others end in ConfiguredTag inside the value.
        /// </summary>
        public const string schConfiguredTag = "schConfigured";
        public const string meCounterConfiguredTag = "CounterConfiguredTag";
        public const string meDrumConfiguredTag = "DrumConfiguredTag";
        public const string meFCounterConfiguredTag = "FCounterConfiguredTag";
        public const string meLifoFifoConfiguredTag = "LifoFifoConfiguredTag";
        public const string meWordConfiguredTag = "WordConfiguredTag";
        public const string mePlsConfiguredTag = "PlsConfiguredTag";
        public const string meShiftBitRegConfiguredTag = "ShiftBitRegConfiguredTag";
        public const string meScheduleBlockConfiguredTag = "ScheduleBlockConfiguredTag";
        public const string meStepCounterConfiguredTag = "StepCounterConfiguredTag";
        public const string meTimerConfiguredTag = "TimerConfiguredTag";
        public const string meVFastCounterConfiguredTag = "VFastCounterConfiguredTag";
        public const string meBitConfiguredTag = "BitConfiguredTag";
     
        #endregion Advanced editor dialog tags
     
        /////////////////////////////////////////////////
        /// Ethernet Port
        /////////////////////////////////////////////////
        public const string etherportCfgTag = "EtherPort";
        /// <summary>
        /// Same text as ethernetdefaultipTag in the Ethernet group, even though it sits under the
        /// EtherPort heading; the other EtherPort values use the EtherPort prefix instead.
        /// </summary>
        public const string ethernetDefaultIPTag = "EthernetDefaultIP";
        public const string etherportIPTag = "EtherPortIP";
        public const string etherportSubmaskTag = "EtherPortSubMask";
        public const string etherportGatewayTag = "EtherPortGateway";
        /////////////////////////////////////////////////
        /// MAC Configuration
        /////////////////////////////////////////////////
        public const string MacCfgListTag = "MacCfgList";
        /// <summary>
        /// MacCfg is a prefix of MacCfgList, so a StartsWith or Contains test on MacCfg would also
        /// match the list element.
        /// </summary>
        public const string MacCfgTag = "MacCfg";
        public const string MacFileNameTag = "MacFileName";
        public const string macFileVersionTag = "MacFileVersion";
        public const string MacInstanceTag = "MacInstance";
        public const string MacNumberTag = "MacNumber";
        public const string MacNetworkTag = "MacNetwork";
        public const string MacNetworkAddressTag = "MacNetworkAddress";
        public const string MacFunctionTag = "MacFunction";
        public const string MacFunctionNameTag = "MacFunctionName";
        public const string MacFunctionAddressTag = "MacFunctionAddress";

        // file name
        public const string CommMdfFileName = "Comm.mdf";
        public const string DriveMdfFileName = "Drive.mdf";
        // MDF functions
        public const string MacFunctionNetworkEthernet = "ETHERNET";
        public const string MacFunctionNetworkModbus = "MODBUS";
        public const string MacFunctionNetworkCanOpen="CANOPEN";
        /// <summary>
        /// Communication function names use the C_ prefix and drive function names use D_; RD and
        /// WR name reads and writes, and 1B, 1W and NW label the variants.
        /// </summary>
        public const string MacFunctionNameCRd1B = "C_RD1B";
        public const string MacFunctionNameCRd1W = "C_RD1W";
        public const string MacFunctionNameCWr1B = "C_WR1B";
        public const string MacFunctionNameCWr1W = "C_WR1W";
        public const string MacFunctionNameCRdnW = "C_RDNW";
        public const string MacFunctionNameCWrnW = "C_WRNW";
        public const string MacFunctionNameDManager = "D_MANAGER";
        public const string MacFunctionNameDRunFwd = "D_RUN_FWD";
        public const string MacFunctionNameDRunRev = "D_RUN_REV";
        public const string MacFunctionNameDStop = "D_STOP";
        public const string MacFunctionNameDSelectSpeed = "D_SELECT_SPEED";
        public const string MacFunctionNameDClearErr = "D_CLEAR_ERR";

        /////////////////////////////////////////////////
        /// Canopen device tags
        /////////////////////////////////////////////////
        public const string CanMasterCfgTag = "CanMasterCfg";
        public const string AsiMasterCfgTag = "AsiMasterCfg";
        /////////////////////////////////////////////////
        /// MDF
        /////////////////////////////////////////////////
        public const string MdfTwidoTag = "TWIDO_MDF";
        public const string mdfStructVersionTag = "MDF_STRUCT_VERSION";
        public const string mdfFileVersionTag = "MDF_FILE_VERSION";
        public const string mdfHelpFileTag = "MDF_HELP_FILE";
        public const string mdfCompatibilityTag = "MDF_COMPATIBILITY";
        public const string MdfFunctionListTag = "MDF_FUNCTION_LIST";
        public const string MdfFunctionTag = "MDF_FUNCTION";
        public const string MdfFunctionNameTag = "MDF_FUNCTION_NAME";
        /// <summary>
        /// The five NB_MW_USED names share one stem and differ only in the suffix after it, so
        /// exact comparison is needed to tell them apart.
        /// </summary>
        public const string mdfNbMWUsedTag = "MDF_NB_MW_USED";
        public const string mdfNbMWUsedTextTag = "MDF_NB_MW_USED_TEXT";
        public const string mdfNbMWUsedParamTag = "MDF_NB_MW_USED_PARAM";
        public const string mdfNbMWUsedDeltaTag = "MDF_NB_MW_USED_DELTA";
        public const string mdfNbMWUsedLinkTag = "MDF_NB_MW_USED_LINK";
        public const string mdfParamListTag = "MDF_PARAM_LIST";
        public const string mdfParamTag = "MDF_PARAM";
        public const string mdfParamNumberTag = "MDF_PARAM_NUMBER";
        public const string mdfParamMinTag = "MDF_PARAM_MIN";
        public const string mdfParamMaxTag = "MDF_PARAM_MAX";
        public const string MdfSymbolsListTag = "MDF_SYMBOLS_LIST";
        public const string mdfSymbolTag = "MDF_SYMBOL";
        public const string mdfSymbolNameTag = "MDF_SYMBOL_NAME";
        public const string MdfSymbolAddressTag = "MDF_SYMBOL_ADDRESS";
        public const string mdfSymbolCommentTag = "MDF_SYMBOL_COMMENT";
        public const string MdfProfileListTag = "MDF_PROFILE_LIST";
        public const string mdfProfileTag = "MDF_PROFILE";
        public const string MdfNetworkTag = "MDF_NETWORK";
        /// <summary>
        /// The identifier mentions Upload, but the value is just MDF_ID.
        /// </summary>
        public const string mdfIdUploadTag = "MDF_ID";
        public const string mdfProfileNameTag = "MDF_PROFILE_NAME";
        public const string mdfProfileLanguageTag = "MDF_PROFILE_LANGUAGE";
        public const string MdfProfileSourceCodeTag = "MDF_PROFILE_SOURCECODE";
        public const string MdfInstructionTag = "MDF_INSTRUCTION";

      

        #region Serial settings tags
        /// <summary>
        /// These extend the port 1 and port 2 families above. The value for
        /// CmPort1SizeAsciiFrameTag is CmPort1SizeASCIIFrame, so identifier casing is not a guide
        /// to the element text.
        /// </summary>
        public const string cmPort1StartOfFrameTag = "CmPort1StartOfFrame";
        public const string cmPort1SecondEndOfFrameTag = "CmPort1SecondEndOfFrame";
        public const string CmPort1SizeAsciiFrameTag = "CmPort1SizeASCIIFrame";
        public const string CmPort1PhysicalTag = "CmPort1Physical";
        /// <summary>
        /// The polarization constants have no Tag suffix in their identifiers, but their values
        /// follow the same CmPort pattern as the rest.
        /// </summary>
        public const string CmPort1Polarization = "CmPort1Polarization";
        public const string cmPort2StartOfFrameTag = "CmPort2StartOfFrame";
        public const string cmPort2SecondEndOfFrameTag = "CmPort2SecondEndOfFrame";
        public const string cmPort2SizeASCIIFrameTag = "CmPort2SizeASCIIFrame";
        public const string CmPort2Polarization = "CmPort2Polarization";
        public const string CmPort2PhysicalTag = "CmPort2Physical";

        /// <summary>
        /// These two names have no port number, unlike the rest of the serial region.
        /// </summary>
        public const string cmFlagSilenceUsedTag = "CmFlagSilenceUsed";
        public const string cmAsciiEofTxEnablerTag = "CmAsciiEofTxEnabler";

        #endregion Serial settings tags

        /////////////////////////////////////////////////
        /// HSC Operation service
        /////////////////////////////////////////////////
        public const string HSCThreshold0EnableTag = "HSCThreshold0Enable";
        public const string HSCThreshold1EnableTag = "HSCThreshold1Enable";
        /////////////////////////////////////////////////
        /// GSM Operations
        /////////////////////////////////////////////////
        public const string SendRecvSmsTag = "SendRecvSms";
        /// <summary>
        /// The values use the Sms prefix instead of SendRecvSms. SmsTimeOut has an uppercase O that
        /// the identifier does not have.
        /// </summary>
        public const string SendRecvSmsIndexTag = "SmsIndex";
        public const string SendRecvSmsValueATag = "SmsValueA";
        public const string SendRecvSmsValueBTag = "SmsValueB";
        public const string SendRecvSmsPhoneMaskTag = "SmsPhoneMask";
        public const string SendRecvSmsStringIndexTag = "SmsStringIndex";
        public const string SendRecvSmsTimeoutTag = "SmsTimeOut";
        public const string SendRecvSmsLinkTag = "SmsLink";

        /////////////////////////////////////////////////
        /// 
        /// Tag which comes under instruction node
        /// 
        /////////////////////////////////////////////////

        #region Motion task table tags
        public const string MotionTaskTableTag = "MotionTaskTable";
        /// <summary>
        /// Every value here starts with MotionTaskTable, and ProbeEventFirst, ProbeEventLast and
        /// ProbeEventWindowOnly are the probe options.
        /// </summary>
        public const string MotionTaskTableIndexTag = "MotionTaskTableIndex";
        public const string MotionTaskTableProbeEventFirstTag = "MotionTaskTableProbeEventFirst";
        public const string MotionTaskTableProbeEventLastTag = "MotionTaskTableProbeEventLast";
        public const string MotionTaskTableProbeEventWindowOnlyTag = "MotionTaskTableProbeEventWindowOnly";
        public const string MotionTaskTableLineNumberTag = "MotionTaskTableLineNumber";
        #endregion Motion task table tags

        #region Modbus IO Scan manager
        public const string ModbusIoScanManagerTag = "ModbusIoScanManager";
        /// <summary>
        /// Index is shared with other groups, while the device count and link index keep the full
        /// ModbusIoScanManager prefix.
        /// </summary>
        public const string ModbusIoScanManagerIndexTag = "Index";
        public const string ModbusIoScanManagerNbDevices = "ModbusIoScanManagerNbDevices";
        public const string ModbusIoScanManagerLinkIndex = "ModbusIoScanManagerLinkIndex";
        #endregion Modbus IO Scan manager

        #region RTC
        /// <summary>
        /// The value is Rtc in mixed case, not RTC as the region name is written.
        /// </summary>
        public const string RtcTag = "Rtc";
        #endregion RTC

        #region PTO
        /// <summary>
        /// The container value is PtoObject, not PTO. Several values drop the Pto prefix, and some
        /// do not follow their identifiers: PtoSecondOutputIndexTag holds IoMuxBOutputIndex and
        /// PtoZPhaseInputEnableTag holds EnableZPhaseInput.
        /// </summary>
        public const string PtoTag = "PtoObject";
        public const string PtoOutputModeTag = "OutputMode";
        public const string PtoBacklashCompensationTag = "Backlash";
        public const string PtoSoftwareLimitsEnableTag = "SoftwareLimitsEnable";
        public const string PtoSoftwareLowLimitTag = "SoftwareLowLimit";
        public const string PtoSoftwareHighLimitTag = "SoftwareHighLimit";
        public const string PtoMaximumVelocityTag = "MaximumVelocity";
        public const string PtoStartVelocityTag = "StartVelocity";
        public const string PtoStopVelocityTag = "StopVelocity";
        public const string PtoMaximumAccelerationTag = "MaximumAcceleration";
        public const string PtoMaximumDecelerationTag = "MaximumDeceleration";
        public const string PtoFastStopDecelerationTag = "FastStopDeceleration";
        public const string PtoRefInputEnableTag = "RefInputEnable";
        public const string PtoRefInputTypeTag = "RefInputType";
        public const string PtoZPhaseInputEnableTag = "EnableZPhaseInput";
        public const string PtoZPhaseInputTypeTag = "ZPhaseInputType";
        public const string PtoProbeInputEnableTag = "ProbeInputEnable";
        public const string PtoSecondOutputIndexTag = "IoMuxBOutputIndex";
        public const string PtoRefInputIndexTag = "IoMuxRefInputIndex";
        public const string PtoProbeInputIndexTag = "IoMuxProbeInputIndex";
        public const string PtoZPhaseInputIndexTag = "IoMuxZPhaseInputIndex";
        #endregion PTO

        #region OSE

        #region Ethernet Ip
        /// <summary>
        /// The values use the short form EthIp, and IWE and QWE stay uppercase inside them.
        /// </summary>
        public const string EthernetIpTag = "EthIp";
        public const string EthernetIpIndexTag = "EthIpIndex";
        public const string EthernetIpIweInstanceTag = "EthIpIWEInstance";
        public const string EthernetIpQweInstanceTag = "EthIpQWEInstance";
        public const string EthernetIpNumberOfIweTag = "EthIpNumberOfIWE";
        public const string EthernetIpNumberOfQweTag = "EthIpNumberOfQWE";
        #endregion Ethernet Ip

        #region Modbus mapping tags
        public const string ModbusMappingTag = "ModbusMapping";
        /// <summary>
        /// Index is shared with other groups; UnitId and the IWM and QWM counts keep the
        /// ModbusMapping prefix.
        /// </summary>
        public const string ModbusMappingIndexTag = "Index";
        public const string ModbusMappingUnitIdTag = "ModbusMappingUnitId";
        public const string ModbusMappingNumberOfIwmTag = "ModbusMappingNumberOfIWM";
        public const string ModbusMappingNumberOfQwmTag = "ModbusMappingNumberOfQWM";
        #endregion Modbus mapping tags

        #region Data Log tags
        /// <summary>
        /// The last OSE group: Index is shared, and the type, time stamp, maximum file size and
        /// element count names keep the DataLog prefix.
        /// </summary>
        public const string DataLogTag = "DataLog";
        public const string DataLogIndexTag = "Index";
        public const string DataLogTypeTag = "DataLogType";
        public const string DataLogTimeStampTag = "DataLogTimeStamp";
        public const string DataLogMaxFileSizeTag = "DataLogMaxFileSize";
        public const string DataLogNbElemTag = "DataLogNbElem";
        #endregion Data Log tags

        #endregion OSE

    }
}

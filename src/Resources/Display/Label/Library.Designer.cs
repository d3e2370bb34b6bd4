namespace JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   Each entry is the identifier of a label of the remote graphic terminal's built-in library; the text shown for it is looked up by that identifier.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Library {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Library() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library", typeof(Library).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add.
        /// </summary>
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Address.
        /// </summary>
        public static string Address {
            get {
                return ResourceManager.GetString("Address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlarmActive.
        /// </summary>
        public static string AlarmActive {
            get {
                return ResourceManager.GetString("AlarmActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlarmHistory.
        /// </summary>
        public static string AlarmHistory {
            get {
                return ResourceManager.GetString("AlarmHistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlarmHistoryButton.
        /// </summary>
        public static string AlarmHistoryButton {
            get {
                return ResourceManager.GetString("AlarmHistoryButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlarmHistoryTitle.
        /// </summary>
        public static string AlarmHistoryTitle {
            get {
                return ResourceManager.GetString("AlarmHistoryTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlarmMenu.
        /// </summary>
        public static string AlarmMenu {
            get {
                return ResourceManager.GetString("AlarmMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlarmMenuTitle.
        /// </summary>
        public static string AlarmMenuTitle {
            get {
                return ResourceManager.GetString("AlarmMenuTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlarmReset.
        /// </summary>
        public static string AlarmReset {
            get {
                return ResourceManager.GetString("AlarmReset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlarmResetButon.
        /// </summary>
        public static string AlarmResetButon {
            get {
                return ResourceManager.GetString("AlarmResetButon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlarmResetLine1.
        /// </summary>
        public static string AlarmResetLine1 {
            get {
                return ResourceManager.GetString("AlarmResetLine1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlarmResetLine2.
        /// </summary>
        public static string AlarmResetLine2 {
            get {
                return ResourceManager.GetString("AlarmResetLine2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlarmResetTitle.
        /// </summary>
        public static string AlarmResetTitle {
            get {
                return ResourceManager.GetString("AlarmResetTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlarmVisu.
        /// </summary>
        public static string AlarmVisu {
            get {
                return ResourceManager.GetString("AlarmVisu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlarmVisuButton.
        /// </summary>
        public static string AlarmVisuButton {
            get {
                return ResourceManager.GetString("AlarmVisuButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AlarmVisuTitle.
        /// </summary>
        public static string AlarmVisuTitle {
            get {
                return ResourceManager.GetString("AlarmVisuTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Am.
        /// </summary>
        public static string Am {
            get {
                return ResourceManager.GetString("Am", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Application.
        /// </summary>
        public static string Application {
            get {
                return ResourceManager.GetString("Application", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Apply.
        /// </summary>
        public static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Back.
        /// </summary>
        public static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BackupAppli.
        /// </summary>
        public static string BackupAppli {
            get {
                return ResourceManager.GetString("BackupAppli", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Baudrate.
        /// </summary>
        public static string Baudrate {
            get {
                return ResourceManager.GetString("Baudrate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BusIoConf.
        /// </summary>
        public static string BusIoConf {
            get {
                return ResourceManager.GetString("BusIoConf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CartridgeConf.
        /// </summary>
        public static string CartridgeConf {
            get {
                return ResourceManager.GetString("CartridgeConf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Channel.
        /// </summary>
        public static string Channel {
            get {
                return ResourceManager.GetString("Channel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ConfirmationPageTitle.
        /// </summary>
        public static string ConfirmationPageTitle {
            get {
                return ResourceManager.GetString("ConfirmationPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ConfirmationTextL1.
        /// </summary>
        public static string ConfirmationTextL1 {
            get {
                return ResourceManager.GetString("ConfirmationTextL1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ConfirmationTextL2.
        /// </summary>
        public static string ConfirmationTextL2 {
            get {
                return ResourceManager.GetString("ConfirmationTextL2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ConstantWord.
        /// </summary>
        public static string ConstantWord {
            get {
                return ResourceManager.GetString("ConstantWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Contrast.
        /// </summary>
        public static string Contrast {
            get {
                return ResourceManager.GetString("Contrast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ContrastTitle.
        /// </summary>
        public static string ContrastTitle {
            get {
                return ResourceManager.GetString("ContrastTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ControllerInformation.
        /// </summary>
        public static string ControllerInformation {
            get {
                return ResourceManager.GetString("ControllerInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ControllerInformationTitle.
        /// </summary>
        public static string ControllerInformationTitle {
            get {
                return ResourceManager.GetString("ControllerInformationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ControllerName.
        /// </summary>
        public static string ControllerName {
            get {
                return ResourceManager.GetString("ControllerName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ControllerSetup.
        /// </summary>
        public static string ControllerSetup {
            get {
                return ResourceManager.GetString("ControllerSetup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ControllerSetupTitle.
        /// </summary>
        public static string ControllerSetupTitle {
            get {
                return ResourceManager.GetString("ControllerSetupTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ControllerState.
        /// </summary>
        public static string ControllerState {
            get {
                return ResourceManager.GetString("ControllerState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ControllerStateTitle.
        /// </summary>
        public static string ControllerStateTitle {
            get {
                return ResourceManager.GetString("ControllerStateTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ControllerStatus.
        /// </summary>
        public static string ControllerStatus {
            get {
                return ResourceManager.GetString("ControllerStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ControllerStatusHelpL1.
        /// </summary>
        public static string ControllerStatusHelpL1 {
            get {
                return ResourceManager.GetString("ControllerStatusHelpL1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ControllerStatusHelpL2.
        /// </summary>
        public static string ControllerStatusHelpL2 {
            get {
                return ResourceManager.GetString("ControllerStatusHelpL2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ControllerStatusHelpL3.
        /// </summary>
        public static string ControllerStatusHelpL3 {
            get {
                return ResourceManager.GetString("ControllerStatusHelpL3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ControllerStatusHelpL4.
        /// </summary>
        public static string ControllerStatusHelpL4 {
            get {
                return ResourceManager.GetString("ControllerStatusHelpL4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ControllerStatusTitle.
        /// </summary>
        public static string ControllerStatusTitle {
            get {
                return ResourceManager.GetString("ControllerStatusTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DataFormat.
        /// </summary>
        public static string DataFormat {
            get {
                return ResourceManager.GetString("DataFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DateTime.
        /// </summary>
        public static string DateTime {
            get {
                return ResourceManager.GetString("DateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DateTimeTitle.
        /// </summary>
        public static string DateTimeTitle {
            get {
                return ResourceManager.GetString("DateTimeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Decimal.
        /// </summary>
        public static string Decimal {
            get {
                return ResourceManager.GetString("Decimal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DisplaySetup.
        /// </summary>
        public static string DisplaySetup {
            get {
                return ResourceManager.GetString("DisplaySetup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DisplaySetupTitle.
        /// </summary>
        public static string DisplaySetupTitle {
            get {
                return ResourceManager.GetString("DisplaySetupTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit.
        /// </summary>
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit1.
        /// </summary>
        public static string Edit1 {
            get {
                return ResourceManager.GetString("Edit1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit2.
        /// </summary>
        public static string Edit2 {
            get {
                return ResourceManager.GetString("Edit2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EditDWordDec.
        /// </summary>
        public static string EditDWordDec {
            get {
                return ResourceManager.GetString("EditDWordDec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EditDWordHex.
        /// </summary>
        public static string EditDWordHex {
            get {
                return ResourceManager.GetString("EditDWordHex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EditIoBit.
        /// </summary>
        public static string EditIoBit {
            get {
                return ResourceManager.GetString("EditIoBit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EditIp.
        /// </summary>
        public static string EditIp {
            get {
                return ResourceManager.GetString("EditIp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EditMemoryBit.
        /// </summary>
        public static string EditMemoryBit {
            get {
                return ResourceManager.GetString("EditMemoryBit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EditParameter.
        /// </summary>
        public static string EditParameter {
            get {
                return ResourceManager.GetString("EditParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EditString.
        /// </summary>
        public static string EditString {
            get {
                return ResourceManager.GetString("EditString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EditWordDec.
        /// </summary>
        public static string EditWordDec {
            get {
                return ResourceManager.GetString("EditWordDec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EditWordHex.
        /// </summary>
        public static string EditWordHex {
            get {
                return ResourceManager.GetString("EditWordHex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ethernet.
        /// </summary>
        public static string Ethernet {
            get {
                return ResourceManager.GetString("Ethernet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EthernetConfiguration.
        /// </summary>
        public static string EthernetConfiguration {
            get {
                return ResourceManager.GetString("EthernetConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EthernetConfigurationL3.
        /// </summary>
        public static string EthernetConfigurationL3 {
            get {
                return ResourceManager.GetString("EthernetConfigurationL3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EthernetConfigurationL5.
        /// </summary>
        public static string EthernetConfigurationL5 {
            get {
                return ResourceManager.GetString("EthernetConfigurationL5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EthernetConfigurationL6.
        /// </summary>
        public static string EthernetConfigurationL6 {
            get {
                return ResourceManager.GetString("EthernetConfigurationL6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EthernetConfigurationL7.
        /// </summary>
        public static string EthernetConfigurationL7 {
            get {
                return ResourceManager.GetString("EthernetConfigurationL7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EthernetConfigurationL8.
        /// </summary>
        public static string EthernetConfigurationL8 {
            get {
                return ResourceManager.GetString("EthernetConfigurationL8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EthernetTitle.
        /// </summary>
        public static string EthernetTitle {
            get {
                return ResourceManager.GetString("EthernetTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Force.
        /// </summary>
        public static string Force {
            get {
                return ResourceManager.GetString("Force", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FwVersion.
        /// </summary>
        public static string FwVersion {
            get {
                return ResourceManager.GetString("FwVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gateway.
        /// </summary>
        public static string Gateway {
            get {
                return ResourceManager.GetString("Gateway", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HW.
        /// </summary>
        public static string HW {
            get {
                return ResourceManager.GetString("HW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hexadecimal.
        /// </summary>
        public static string Hexadecimal {
            get {
                return ResourceManager.GetString("Hexadecimal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Home.
        /// </summary>
        public static string Home {
            get {
                return ResourceManager.GetString("Home", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Init.
        /// </summary>
        public static string Init {
            get {
                return ResourceManager.GetString("Init", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to InitController.
        /// </summary>
        public static string InitController {
            get {
                return ResourceManager.GetString("InitController", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to InputBit.
        /// </summary>
        public static string InputBit {
            get {
                return ResourceManager.GetString("InputBit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to InputStatusWord.
        /// </summary>
        public static string InputStatusWord {
            get {
                return ResourceManager.GetString("InputStatusWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to InputWord.
        /// </summary>
        public static string InputWord {
            get {
                return ResourceManager.GetString("InputWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IpAddress.
        /// </summary>
        public static string IpAddress {
            get {
                return ResourceManager.GetString("IpAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IpMode.
        /// </summary>
        public static string IpMode {
            get {
                return ResourceManager.GetString("IpMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Languages.
        /// </summary>
        public static string Languages {
            get {
                return ResourceManager.GetString("Languages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LanguagesTitle.
        /// </summary>
        public static string LanguagesTitle {
            get {
                return ResourceManager.GetString("LanguagesTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LastMastCycleTime.
        /// </summary>
        public static string LastMastCycleTime {
            get {
                return ResourceManager.GetString("LastMastCycleTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mask.
        /// </summary>
        public static string Mask {
            get {
                return ResourceManager.GetString("Mask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MaxMastCycleTime.
        /// </summary>
        public static string MaxMastCycleTime {
            get {
                return ResourceManager.GetString("MaxMastCycleTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemoryBit.
        /// </summary>
        public static string MemoryBit {
            get {
                return ResourceManager.GetString("MemoryBit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemoryDWord.
        /// </summary>
        public static string MemoryDWord {
            get {
                return ResourceManager.GetString("MemoryDWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemoryWord.
        /// </summary>
        public static string MemoryWord {
            get {
                return ResourceManager.GetString("MemoryWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MinMastCycleTime.
        /// </summary>
        public static string MinMastCycleTime {
            get {
                return ResourceManager.GetString("MinMastCycleTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ModbusAddress.
        /// </summary>
        public static string ModbusAddress {
            get {
                return ResourceManager.GetString("ModbusAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Module.
        /// </summary>
        public static string Module {
            get {
                return ResourceManager.GetString("Module", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Monitoring.
        /// </summary>
        public static string Monitoring {
            get {
                return ResourceManager.GetString("Monitoring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MonitoringTitle.
        /// </summary>
        public static string MonitoringTitle {
            get {
                return ResourceManager.GetString("MonitoringTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NetworkName.
        /// </summary>
        public static string NetworkName {
            get {
                return ResourceManager.GetString("NetworkName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next.
        /// </summary>
        public static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Off.
        /// </summary>
        public static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to On.
        /// </summary>
        public static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OperatingApplication.
        /// </summary>
        public static string OperatingApplication {
            get {
                return ResourceManager.GetString("OperatingApplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OperationParser.
        /// </summary>
        public static string OperationParser {
            get {
                return ResourceManager.GetString("OperationParser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OutputBit.
        /// </summary>
        public static string OutputBit {
            get {
                return ResourceManager.GetString("OutputBit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OutputStatusWord.
        /// </summary>
        public static string OutputStatusWord {
            get {
                return ResourceManager.GetString("OutputStatusWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OutputWord.
        /// </summary>
        public static string OutputWord {
            get {
                return ResourceManager.GetString("OutputWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PLCtoSD.
        /// </summary>
        public static string PLCtoSD {
            get {
                return ResourceManager.GetString("PLCtoSD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PLCtoSD_Line1.
        /// </summary>
        public static string PLCtoSD_Line1 {
            get {
                return ResourceManager.GetString("PLCtoSD_Line1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PLCtoSD_Line2.
        /// </summary>
        public static string PLCtoSD_Line2 {
            get {
                return ResourceManager.GetString("PLCtoSD_Line2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PLCtoSD_Line3.
        /// </summary>
        public static string PLCtoSD_Line3 {
            get {
                return ResourceManager.GetString("PLCtoSD_Line3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PLCtoSD_Line4.
        /// </summary>
        public static string PLCtoSD_Line4 {
            get {
                return ResourceManager.GetString("PLCtoSD_Line4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PLCtoSD_Line5.
        /// </summary>
        public static string PLCtoSD_Line5 {
            get {
                return ResourceManager.GetString("PLCtoSD_Line5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PLCtoSD_Line6.
        /// </summary>
        public static string PLCtoSD_Line6 {
            get {
                return ResourceManager.GetString("PLCtoSD_Line6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PLCtoSD_Line7.
        /// </summary>
        public static string PLCtoSD_Line7 {
            get {
                return ResourceManager.GetString("PLCtoSD_Line7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PLCtoSD_Line8.
        /// </summary>
        public static string PLCtoSD_Line8 {
            get {
                return ResourceManager.GetString("PLCtoSD_Line8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PLCtoSD_Line9.
        /// </summary>
        public static string PLCtoSD_Line9 {
            get {
                return ResourceManager.GetString("PLCtoSD_Line9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parity.
        /// </summary>
        public static string Parity {
            get {
                return ResourceManager.GetString("Parity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PasswordTitle.
        /// </summary>
        public static string PasswordTitle {
            get {
                return ResourceManager.GetString("PasswordTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pm.
        /// </summary>
        public static string Pm {
            get {
                return ResourceManager.GetString("Pm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Polarization.
        /// </summary>
        public static string Polarization {
            get {
                return ResourceManager.GetString("Polarization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous.
        /// </summary>
        public static string Previous {
            get {
                return ResourceManager.GetString("Previous", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh.
        /// </summary>
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SDtoPLC.
        /// </summary>
        public static string SDtoPLC {
            get {
                return ResourceManager.GetString("SDtoPLC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SDtoPLC_Line1.
        /// </summary>
        public static string SDtoPLC_Line1 {
            get {
                return ResourceManager.GetString("SDtoPLC_Line1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SDtoPLC_Line2.
        /// </summary>
        public static string SDtoPLC_Line2 {
            get {
                return ResourceManager.GetString("SDtoPLC_Line2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SDtoPLC_Line3.
        /// </summary>
        public static string SDtoPLC_Line3 {
            get {
                return ResourceManager.GetString("SDtoPLC_Line3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SDtoPLC_Line4.
        /// </summary>
        public static string SDtoPLC_Line4 {
            get {
                return ResourceManager.GetString("SDtoPLC_Line4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SDtoPLC_Line5.
        /// </summary>
        public static string SDtoPLC_Line5 {
            get {
                return ResourceManager.GetString("SDtoPLC_Line5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SDtoPLC_Line6.
        /// </summary>
        public static string SDtoPLC_Line6 {
            get {
                return ResourceManager.GetString("SDtoPLC_Line6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select.
        /// </summary>
        public static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SelectIO.
        /// </summary>
        public static string SelectIO {
            get {
                return ResourceManager.GetString("SelectIO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SelectMemory.
        /// </summary>
        public static string SelectMemory {
            get {
                return ResourceManager.GetString("SelectMemory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SelectObjectType.
        /// </summary>
        public static string SelectObjectType {
            get {
                return ResourceManager.GetString("SelectObjectType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SerialLine2.
        /// </summary>
        public static string SerialLine2 {
            get {
                return ResourceManager.GetString("SerialLine2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SerialLine2Title.
        /// </summary>
        public static string SerialLine2Title {
            get {
                return ResourceManager.GetString("SerialLine2Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SerialLineConf.
        /// </summary>
        public static string SerialLineConf {
            get {
                return ResourceManager.GetString("SerialLineConf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SerialLineConfigurationL1.
        /// </summary>
        public static string SerialLineConfigurationL1 {
            get {
                return ResourceManager.GetString("SerialLineConfigurationL1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SerialLineConfigurationL10.
        /// </summary>
        public static string SerialLineConfigurationL10 {
            get {
                return ResourceManager.GetString("SerialLineConfigurationL10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SerialLineConfigurationL11.
        /// </summary>
        public static string SerialLineConfigurationL11 {
            get {
                return ResourceManager.GetString("SerialLineConfigurationL11", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SerialLineConfigurationL12.
        /// </summary>
        public static string SerialLineConfigurationL12 {
            get {
                return ResourceManager.GetString("SerialLineConfigurationL12", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SerialLineConfigurationL2.
        /// </summary>
        public static string SerialLineConfigurationL2 {
            get {
                return ResourceManager.GetString("SerialLineConfigurationL2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SerialLineConfigurationL3.
        /// </summary>
        public static string SerialLineConfigurationL3 {
            get {
                return ResourceManager.GetString("SerialLineConfigurationL3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SerialLineConfigurationL4.
        /// </summary>
        public static string SerialLineConfigurationL4 {
            get {
                return ResourceManager.GetString("SerialLineConfigurationL4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SerialLineConfigurationL5.
        /// </summary>
        public static string SerialLineConfigurationL5 {
            get {
                return ResourceManager.GetString("SerialLineConfigurationL5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SerialLineConfigurationL6.
        /// </summary>
        public static string SerialLineConfigurationL6 {
            get {
                return ResourceManager.GetString("SerialLineConfigurationL6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SerialLineConfigurationL7.
        /// </summary>
        public static string SerialLineConfigurationL7 {
            get {
                return ResourceManager.GetString("SerialLineConfigurationL7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SerialLineConfigurationL8.
        /// </summary>
        public static string SerialLineConfigurationL8 {
            get {
                return ResourceManager.GetString("SerialLineConfigurationL8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SerialLineConfigurationL9.
        /// </summary>
        public static string SerialLineConfigurationL9 {
            get {
                return ResourceManager.GetString("SerialLineConfigurationL9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SetupApplication.
        /// </summary>
        public static string SetupApplication {
            get {
                return ResourceManager.GetString("SetupApplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SetupMenu.
        /// </summary>
        public static string SetupMenu {
            get {
                return ResourceManager.GetString("SetupMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StandBySettings.
        /// </summary>
        public static string StandBySettings {
            get {
                return ResourceManager.GetString("StandBySettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StandBySettingsTitle.
        /// </summary>
        public static string StandBySettingsTitle {
            get {
                return ResourceManager.GetString("StandBySettingsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start.
        /// </summary>
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StartController.
        /// </summary>
        public static string StartController {
            get {
                return ResourceManager.GetString("StartController", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stop.
        /// </summary>
        public static string Stop {
            get {
                return ResourceManager.GetString("Stop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StopBit.
        /// </summary>
        public static string StopBit {
            get {
                return ResourceManager.GetString("StopBit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StopController.
        /// </summary>
        public static string StopController {
            get {
                return ResourceManager.GetString("StopController", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SystemBit.
        /// </summary>
        public static string SystemBit {
            get {
                return ResourceManager.GetString("SystemBit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SystemWord.
        /// </summary>
        public static string SystemWord {
            get {
                return ResourceManager.GetString("SystemWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ToggleButton.
        /// </summary>
        public static string ToggleButton {
            get {
                return ResourceManager.GetString("ToggleButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TranfertInfoLine1.
        /// </summary>
        public static string TranfertInfoLine1 {
            get {
                return ResourceManager.GetString("TranfertInfoLine1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TranfertInfoLine2.
        /// </summary>
        public static string TranfertInfoLine2 {
            get {
                return ResourceManager.GetString("TranfertInfoLine2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TransfertInformation.
        /// </summary>
        public static string TransfertInformation {
            get {
                return ResourceManager.GetString("TransfertInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TransfertInformationTitle.
        /// </summary>
        public static string TransfertInformationTitle {
            get {
                return ResourceManager.GetString("TransfertInformationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unforce.
        /// </summary>
        public static string Unforce {
            get {
                return ResourceManager.GetString("Unforce", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Valid.
        /// </summary>
        public static string Valid {
            get {
                return ResourceManager.GetString("Valid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}

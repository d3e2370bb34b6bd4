namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCompareProjects
{
    /// <summary>
    /// Items compared between two projects. The values run without gaps from 0 to 26, so keep that
    /// order if values are used as positions or stored.
    /// </summary>
    public enum CompareProjectsType
    {
        /// <summary>
        /// Cartridge 1 and cartridge 2 entries carry the same labels. Only the enum value tells
        /// them apart.
        /// </summary>
        BusCouplerCartridge1ModBusSerial1 = 0,    //"Serial_M1_MASTER"
        BusCouplerCartridge1ModBusSerial2 = 1,    //"Simple_M1_SlaveP2"
        BusCouplerCartridge2ModBusSerial1 = 2,    //"Serial_M1_MASTER"
        BusCouplerCartridge2ModBusSerial2 = 3,    //"Simple_M1_SlaveP2"
        BusCouplerModBusTcp1 = 4,                 //"module ModBusTcp_Client (NetworkPort 1)"
        BusCouplerModBusTcp2 = 5,                 //"module ModBusTcp_Client (NetworkPort 2)"
        BusCouplerModBusSerial1 = 6,              //"module ModBus_SerialLine(SerialPort 1)"
        BusCouplerModBusSerial2 = 7,              //"module ModBus_SerialLine(SerialPort 2)"
        BusCouplerModBusAdditionalSerial1 = 8,    //"module AdditionalSerialLine,(GuestApp + Port 1)"
        BusCouplerModBusAdditionalSerial2 = 9,    //"module AdditionalSerialLine,(GuestApp + Port 2)"
        BusCoupler = 10,                          //"module BusCoupler"
        /// <summary>
        /// Module1 to Module16 are values 11 to 26, so ModuleN equals N + 10. For example, Module5
        /// is 15.
        /// </summary>
        Module1 = 11,                             //"module 1"
        Module2 = 12,                             //"module 2"
        Module3 = 13,                             //"module 3"
        Module4 = 14,                             //"module 4"
        Module5 = 15,                             //"module 5"
        Module6 = 16,                             //"module 6"
        Module7 = 17,                             //"module 7"
        Module8 = 18,                             //"module 8"
        Module9 = 19,                             //"module 9"
        Module10 = 20,                            //"module 10"
        Module11 = 21,                            //"module 11"
        Module12 = 22,                            //"module 12"
        Module13 = 23,                            //"module 13"
        Module14 = 24,                            //"module 14"
        Module15 = 25,                            //"module 15"
        Module16 = 26                             //"module 16"
    }
}

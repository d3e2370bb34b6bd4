using System;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.MemoryObjects
{
    /// <summary>
    /// Enumeration for constant export formats
    /// </summary>
    public enum ConstantExportType
    {
        /// <summary>
        /// KWDecimal export type
        /// </summary>
        [StringEnumValue("KW Dec")]
        DecimalWord = 0x00,

        /// <summary>
        /// KWASCII export type
        /// </summary>
        [StringEnumValue("KW ASCII")]
        AsciiWord = 0x01,

        /// <summary>
        /// KDDecimal export type
        /// </summary>
        [StringEnumValue("KD Dec")]
        Double = 0x02,

        /// <summary>
        /// KFFLoat export type
        /// </summary>
        [StringEnumValue("KF Float")]
        Float = 0x03,
    }
}

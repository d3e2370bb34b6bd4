/*
 * Defines a private seven-value enum nested in ProgramConverter, pairing Blk, OutBlk and EndBlk
 * with Udfb variants.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public static partial class ProgramConverter
    {
        private enum FbInIlCheck
        {
            /// <summary>
            /// As the first member, NotStarted equals zero and is the enum's default value.
            /// </summary>
            NotStarted,
            Blk,
            OutBlk,
            EndBlk,
            BlkUdfb,
            OutBlkUdfb,
            EndBlkUdfb,
        }
    }
}

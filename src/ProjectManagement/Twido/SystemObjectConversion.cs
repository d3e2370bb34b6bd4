/*
 * Records how one system object address carries over from a source address to a target address,
 * and builds a localized message for it. The constructor picks the resource text by conversion
 * type. Removed and Modified format only the source address, Moved formats both addresses, and any
 * other type throws NotImplementedException.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    public class SystemObjectConversion
    {
        private readonly string _twidoAddress;
        public string TwidoAddress
        {
            get { return _twidoAddress; }
        }

        private readonly string _soMachineBasicAddress;
        public string SoMachineBasicAddress
        {
            get { return _soMachineBasicAddress; }
        }

        private readonly string _conversionMessage;
        public string ConversionMessage
        {
            get { return _conversionMessage; }
        }

        public SystemObjectConversion(ConversionType conversionType, string twidoAddress, string soMachineAddress)
        {
            _twidoAddress = twidoAddress;
            _soMachineBasicAddress = soMachineAddress;

            switch (conversionType)
            {
                case ConversionType.Removed:
                    _conversionMessage = string.Format(Resources.LocalizationResources.SystemObjectRemoved, _twidoAddress);
                    break;
                case ConversionType.Modified:
                    _conversionMessage = string.Format(Resources.LocalizationResources.SystemObjectModified, _twidoAddress);
                    break;
                case ConversionType.Moved:
                    // Passes the source address first and the target address second into the
                    // resource format.
                    _conversionMessage = string.Format(Resources.LocalizationResources.SystemObjectMoved, _twidoAddress, _soMachineBasicAddress);
                    break;
                default:
                    throw new System.NotImplementedException(string.Format("This converted type {0} does not exist", conversionType));
            }    
        }

        /// <summary>
        /// Supplies an empty target address; with Moved, the message would then show an empty
        /// target.
        /// </summary>
        public SystemObjectConversion(ConversionType conversionType, string twidoAddress)
            : this(conversionType, twidoAddress, string.Empty)
        {
        }
    }
}

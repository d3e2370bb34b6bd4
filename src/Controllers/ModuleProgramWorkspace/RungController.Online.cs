using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// The last ladder-to-IL conversion made while online, kept with the ladder elements it was
    /// made from, so that an unchanged rung is not converted again.
    /// </summary>
    public partial class RungController
    {
        #region Online conversion cache

        private KeyValuePair<IEnumerable<LadderEntityPosition>, ILConversionResult> _onlineLadderToIlConversion =
            new KeyValuePair<IEnumerable<LadderEntityPosition>, ILConversionResult>(Enumerable.Empty<LadderEntityPosition>(), null);

        /// <summary>
        /// Gets the last stored online conversion: the element positions it was made from (empty
        /// when none was stored) and its result.
        /// </summary>
        /// <returns>The element positions and the conversion result.</returns>
        public KeyValuePair<IEnumerable<LadderEntityPosition>, ILConversionResult> RetrieveOnlineLadderToILConversion()
        {
            return _onlineLadderToIlConversion;
        }

        /// <summary>
        /// Stores an online conversion with the element positions it was made from.
        /// </summary>
        /// <param name="ladderEntityPositions">The ladder elements converted, with their positions.</param>
        /// <param name="conversionResult">The result of the conversion.</param>
        public void StoreOnlineLadderToILConversion(IEnumerable<LadderEntityPosition> ladderEntityPositions, ILConversionResult conversionResult)
        {
            _onlineLadderToIlConversion = new KeyValuePair<IEnumerable<LadderEntityPosition>, ILConversionResult>(
                (ladderEntityPositions ?? Enumerable.Empty<LadderEntityPosition>()).ToList(), conversionResult);
        }

        #endregion
    }
}

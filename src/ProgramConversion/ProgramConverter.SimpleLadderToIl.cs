using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    /// <summary>
    ///     Static class for the program conversion (IL->LD and LD->IL).
    /// </summary>
    public static partial class ProgramConverter
    {
        #region Statics

        /// <summary>
        /// Creates a view model <see cref="LadderConnectorViewModel"/> from the entity <see cref="LadderEntity"/> return also the view model.
        /// </summary>
        /// <param name="entity">The LadderEntity from which the view model will be created</param>
        /// <param name="items">List of LadderElementViewModel in which the new view model will be added (if it does not overlapp any element)</param>
        private static LadderConnectorViewModel CreateAndAddConnectorViewModel(LadderEntity entity, List<LadderElementViewModel> items)
        {
            // Entities with a negative column are never placed; the caller gets null, the same as
            // for an occupied cell.
            if (entity.Column < 0)
            {
                return null;
            }

            // A cell counts as occupied when it lies inside any item's rectangle: row offset in
            // [0, Height) and column offset in [0, Width). Example: an item at row 2, column 3
            // with Width 2 covers columns 3 and 4, so a connector at column 4 is skipped.
            bool isAlreadyPresent = items.Any(i => (entity.Row - i.Row >= 0) && (entity.Row - i.Row < i.Height) && (entity.Column - i.Column >= 0) && (entity.Column - i.Column < i.Width));
            if (isAlreadyPresent)
            {
                return null;
            }

            // The connector is added as non-floating, so it stays anchored at the entity's cell.
            var result = new LadderConnectorViewModel(entity, null, false) {IsFloating = false};
            items.Add(result);
            return result;
        }

        /// <summary>
        ///     This method converts a simple ladder to an IL program
        /// </summary>
        private static SimpleILConversionResult ConvertSimpleLadderToIL(IEnumerable<LadderElementViewModel> items, int columnCount, bool useGraph)
        {
            // A null result means the network could not be made compliant; that case is reported
            // as an invalid network before any reversibility check.
            IEnumerable<LadderElementViewModel> result = FinalizeIecCompliancy(items, true, useGraph);

            if (result == null)
            {
                var errorResult = new SimpleILConversionResult();
                errorResult.AddLadderError(LocalizationResources.LadderNetworkInvalid, null, true);
                return errorResult;
            }

            // Only the first element that cannot be converted back is reported, and conversion
            // stops there.
            LadderElementViewModel invalidReversibilityElement = CheckReversibility(result.ToList());

            if (invalidReversibilityElement != null)
            {
                var errorResult = new SimpleILConversionResult();
                errorResult.AddLadderError(LocalizationResources.LadderToIlConversionError_NotReversible, invalidReversibilityElement, true);
                return errorResult;
            }

            // Conversion runs only on the finalized elements, never on the original items.
            return LadderToIlConverter.Convert(result, columnCount, true, false);
        }

        #endregion
    }
}

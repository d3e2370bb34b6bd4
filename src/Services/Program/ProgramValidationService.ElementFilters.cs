/*
 * Holds two small predicate objects nested in the validation service. Each carries its search
 * values in public fields and exposes one test over ladder elements, so the fields must be set
 * before the method is handed to a search.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using System.Runtime.CompilerServices;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    #region Using Directives

    #endregion

    #region Classes

    #region Public Classes

    #region ProgramValidationService

    /// <summary>
    ///     The ProgramValidationService class contains the business logic for the program validation service.
    /// </summary>
    public partial class ProgramValidationService : IProgramValidationService
    {
        private sealed partial class UpConnectedRowFilter
        {
            public int rowIndex;

            public bool IsUpConnectedInRow(LadderElementViewModel i)
            {
                // Floating elements are rejected even when they sit in the row and report an up
                // connection.
                return i.Row == rowIndex && i.IsUpConnected && !i.IsFloating;
            }
        }

        private sealed class ElementEndingAtColumnFilter
        {
            public ElementSearchScope searchScope;

            public int column;

            public int row;

            public ElementEndingAtColumnFilter()
            {
            }

            public bool EndsAtColumn(LadderElementViewModel e)
            {
                // Matches on the element's right edge. For example, Column 3 with Width 2 matches
                // column 5.
                return e.Row == row && e.Column + e.Width == column;
            }
        }
    }
    #endregion ProgramValidationService

    #endregion Public Classes

    #endregion Classes Region
}

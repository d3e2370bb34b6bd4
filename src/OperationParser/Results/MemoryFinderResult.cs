/*
 * Results of searching for free memory addresses; both types start out failed until a search fills
 * in an address or an error.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results
{
    public class MultiOperandMemoryFinderResult : ParseResult
    {
        public string Address { get; set; }

        public RuleResult Error { get; set; }

        public MultiOperandMemoryFinderResult()
        {
            Success = false;
        }
    }

    public class MultiFbMemoryFinderResult : ParseResult
    {
        public List<string> Addresses { get; set; }

        public RuleResult Error { get; set; }

        /// <summary>
        /// Starts false, and nothing shown here sets it.
        /// </summary>
        public bool IsInfiniteLoop { get; set; }

        public MultiFbMemoryFinderResult()
        {
            Success = false;
            IsInfiniteLoop = false;
            Addresses = new List<string>();
        }
    }
}

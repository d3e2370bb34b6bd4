namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.Events
{
    using System;
    using System.Collections.Generic;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

    /// <summary>
    /// Provides information about events that happen with Ladder elements 
    /// </summary>
    public class LadderElementEventArgs : EventArgs
    {
        /// <summary>
        /// Gets all the Ladder elements the event is happening with
        /// </summary>
        public IEnumerable<LadderElementViewModel> LadderElements { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderElementEventArgs"/> class with the passed Ladder element
        /// </summary>
        public LadderElementEventArgs(LadderElementViewModel ladderElement) :
            this(new List<LadderElementViewModel>() { ladderElement })
        {   
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderElementEventArgs"/> class with the passed Ladder elements
        /// </summary>
        public LadderElementEventArgs(IEnumerable<LadderElementViewModel> ladderElements)
        {
            // The sequence is kept as given, not copied, so later changes by the caller show up to
            // handlers.
            LadderElements = ladderElements;
        }
    }
}

/*
 * Turns per-step lists of transition code lines into GrafcetTransitionRung objects. Each
 * dictionary key is looked up as a step Id across every grafcet POU. For a match, rungs are built
 * one after another from the front of that step's line list, each tied to the POU's Id and the
 * step. The caller's lists are worked on in place, and those of matched steps are empty once the
 * method returns.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;

    /// <summary>
    /// An object holding miscelanneous methods to extract program information from a project.
    /// </summary>
    public partial class TwidoProjectHelper
    {
        /// <summary>
        /// Extract the transition code
        /// </summary>
        /// <param name="grafcetPou">grafcet.</param>
        /// <param name="dict">dictionary.</param>
        /// <returns>list of transitions</returns>
        private static IEnumerable<GrafcetTransitionRung> ExtractGrafcetTransitionRungs(
            List<GrafcetPou> grafcetPou,
            Dictionary<Guid, List<string>> dict)
        {
            List<GrafcetTransitionRung> grafcetTransitionRung = new List<GrafcetTransitionRung>();
            // Keys with no matching step in any POU add no rungs and leave their lines untouched.
            foreach (KeyValuePair<Guid, List<string>> stepTransitionCode in dict)
            {
                IEnumerable<GrafcetNodeStep> grafcetNodeSteps;
                GrafcetNodeStep step;
                foreach (var pou in grafcetPou)
                {
                    grafcetNodeSteps = pou.GetElementsOfType<GrafcetNodeStep>();
                    step = grafcetNodeSteps.FirstOrDefault(gs => gs.Id == stepTransitionCode.Key);
                    if (step != null)
                    {
                        // The list is passed to the parse calls, and the loop only ends once those
                        // calls have emptied it, so a later POU with the same step Id finds no
                        // lines left.
                        while (stepTransitionCode.Value.Count != 0)
                        {
                            GrafcetTransitionRung currentParseTransition = new GrafcetTransitionRung(pou.Id, step);
                            currentParseTransition.ParseTransitionPosition(stepTransitionCode.Value.First());
                            // When ContinueParsing is false the rung is dropped, but the loop goes
                            // on with whatever lines remain.
                            if (currentParseTransition.ContinueParsing(stepTransitionCode.Value))
                            {
                                currentParseTransition.ParseTransitionUserCode(stepTransitionCode.Value);
                                currentParseTransition.ParseTransitionAutomaticCode(stepTransitionCode.Value);
                                grafcetTransitionRung.Add(currentParseTransition);
                            }
                        }
                    }
                }
            }

            return grafcetTransitionRung;
        }
    }
}

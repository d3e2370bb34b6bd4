/*
 * Static helpers that move a subroutine between the project's FreePous, EventPous and PeriodicPous
 * lists and keep its links in PLC objects in step. A discrete input or a high-speed counter
 * threshold stores the linked subroutine's name in SubroutineNumber, and the fast task stores it
 * in FastTaskSubroutine. Event addresses are either a plain input address or a "%HSC" address
 * whose part after the dot gives the threshold index. Every method except
 * UpdateSubroutineNameInLinkedObject takes an optional project and falls back to
 * ProjectContext.CurrentProject. The number helpers compare the range 0..63 against the Number of
 * every subroutine in the three lists.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou;
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel
{
    /// <summary>
    /// Contains utility functions for manipulating subroutines.
    /// </summary>
    public static class SubroutineHelper
    {
        #region Class fields

        /// <summary>
        /// Resolved through the service locator once, when the class is first used.
        /// UpdateSubroutineNameInLinkedObject always works on this context's CurrentProject and
        /// PlcObjects.
        /// </summary>
        private static readonly ISoMachineBasicContext ProjectContext = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();

        #endregion

        #region Public methods

        /// <summary>
        /// Updates the subroutine name and event in the linked objects.
        /// </summary>
        /// <param name="subroutine">The <see cref="Subroutine"/> object.</param>
        public static void UpdateSubroutineNameInLinkedObject(Subroutine subroutine)
        {
            // Only an event pou with a linked event updates an input or a threshold. Every
            // subroutine still goes on to the periodic check further down.
            var eventPou = subroutine as EventPou;
            if (eventPou != null && eventPou.LinkedEvent != null)
            {
                // An address without the "%HSC" prefix is looked up as a discrete input. If the
                // lookup returns any other type, nothing is written.
                if (!eventPou.LinkedEvent.StartsWith("%HSC"))
                {
                    var input = ProjectContext.PlcObjects.GetPlcObject(eventPou.LinkedEvent, false) as DiscretInput;
                    if (input != null)
                    {
                        input.SubroutineNumber = subroutine.Name;
                    }
                }
                else
                {
                    // For example, "%HSC0.TH1" splits into "%HSC0" and "TH1", and removing "TH"
                    // leaves "1". An address with no dot, or with more than one, splits into some
                    // other number of parts and is skipped.
                    var hscConditions = eventPou.LinkedEvent.Split('.');
                    if (hscConditions.Count() == 2)
                    {
                        var hsc = ProjectContext.PlcObjects.GetPlcObject(hscConditions[0], false);
                        var thresholdIndex = hscConditions[1].Replace("TH", string.Empty);

                        int thresholdIndexValue;
                        // A suffix that does not parse as a number leaves the counter untouched.
                        // The Count check below skips an index past the end of Thresholds.
                        if (int.TryParse(thresholdIndex, out thresholdIndexValue))
                        {
                            if (hsc != null)
                            {
                                var highSpeedCounter = hsc as HighSpeedCounter;
                                if (highSpeedCounter != null && highSpeedCounter.Thresholds.Count > thresholdIndexValue)
                                {
                                    highSpeedCounter.Thresholds[thresholdIndexValue].SubroutineNumber = subroutine.Name;
                                }
                            }
                        }
                    }
                }
            }

            // A periodic pou is the fast task's subroutine, so renaming one rewrites
            // FastTaskSubroutine in the current project.
            var subRoutine0 = subroutine as PeriodicPou;
            if (subRoutine0 != null )
            {
                // Update FastTask subroutine link
                ProjectContext.CurrentProject.SoftwareConfiguration.FastTask.FastTaskSubroutine = subroutine.Name;
            }
        }

        /// <summary>
        /// Transforms a <see cref="FreePou"/> into a <see cref="EventPou"/>.
        /// </summary>
        /// <param name="freePou">A free pou object.</param>
        /// <param name="eventAddress">The event address.</param>
        /// <param name="projectDescriptor">A <see cref="ProjectDescriptor"/> object.</param>
        /// <returns>The new <see cref="EventPou"/> object.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static EventPou SetSubroutineLinkedEvent(FreePou freePou, string eventAddress, ProjectDescriptor projectDescriptor = null)            
        {
            if (freePou == null)
            {
                throw new ArgumentNullException("freePou");
            }

            if (eventAddress == null)
            {
                throw new ArgumentNullException("eventAddress");
            }

            ProjectDescriptor project = projectDescriptor ?? ProjectContext.CurrentProject;

            // The new event pou copies the free pou and takes its place in EventPous before the
            // links are updated. FindSubroutineByName below therefore finds the new pou, not the
            // removed free one.
            var eventPou = new EventPou(freePou) { LinkedEvent = eventAddress };
            project.SoftwareConfiguration.FreePous.Remove(freePou);
            project.SoftwareConfiguration.EventPous.Add(eventPou);
            
          
            // Update event object link
            var plcObjects = new PlcObjects(project);
            // A separate PlcObjects is built over the chosen project. For a "%HSC" address only
            // the part before the first dot is looked up. It is disposed once the links are
            // updated.
            var plcObject = plcObjects.GetPlcObject(eventAddress.StartsWith("%HSC") ? eventAddress.Split('.')[0] : eventAddress, false);
            EventPou oldAssociatedEvent = null;
            if (plcObject != null)
            {
                var input = plcObject as DiscretInput;
                var hsc = plcObject as HighSpeedCounter;
                if (input != null)
                {
                    // The subroutine this input pointed to is captured before the name is
                    // overwritten, so it can be turned back into a free pou below.
                    oldAssociatedEvent = FindSubroutineByName(input.SubroutineNumber, project) as EventPou;
                    input.SubroutineNumber = eventPou.Name;
                }

                if (hsc != null)
                {
                    // As in the rename path, the counter is found from the part before the dot, and
                    // its threshold index comes from the part after the dot.
                    var hscConditions = eventPou.LinkedEvent.Split('.');
                    // Same split as in the rename path. For example, "%HSC0.TH2" updates
                    // Thresholds[2] only if the counter has at least three thresholds.
                    if (hscConditions.Count() == 2)
                    {
                        var thresholdIndex = hscConditions[1].Replace("TH", string.Empty);
                        int thresholdIndexValue;
                        if (int.TryParse(thresholdIndex, out thresholdIndexValue))
                        {
                            if (hsc.Thresholds.Count > thresholdIndexValue)
                            {
                                // As with the input, the earlier subroutine is found by name
                                // before this threshold is pointed at the new event pou.
                                oldAssociatedEvent = FindSubroutineByName(hsc.Thresholds[thresholdIndexValue].SubroutineNumber, project) as EventPou;
                                hsc.Thresholds[thresholdIndexValue].SubroutineNumber = eventPou.Name; 
                            }
                        }
                    }
                }

                // The event pou that was linked here before is demoted to a free pou. If the input
                // already named this subroutine, the lookup returns the new eventPou itself, and
                // the Equals check keeps it in EventPous.
                if (oldAssociatedEvent != null && !Equals(oldAssociatedEvent, eventPou))
                {
                    project.SoftwareConfiguration.EventPous.Remove(oldAssociatedEvent);
                    project.SoftwareConfiguration.FreePous.Add(new FreePou(oldAssociatedEvent));
                }
            }

            // Disposed after all links are written.
            plcObjects.Dispose();
            // Callers should use this returned object; the FreePou that was passed in is no longer
            // in the project lists.
            return eventPou;
        }

        /// <summary>
        /// Transforms a <see cref="EventPou"/> into a <see cref="FreePou"/>.
        /// </summary>
        /// <param name="eventPou">An event pou object.</param>
        /// <param name="projectDescriptor">A <see cref="ProjectDescriptor"/> object.</param>
        /// <returns>The new <see cref="FreePou"/> object.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static FreePou RemoveSubroutineLinkedEvent(EventPou eventPou, ProjectDescriptor projectDescriptor = null)            
        {
            if (eventPou == null)
            {
                throw new ArgumentNullException("eventPou");
            }
            ProjectDescriptor project = projectDescriptor ?? ProjectContext.CurrentProject;

            // A null or empty LinkedEvent skips the PLC object cleanup, but the pou is still moved
            // to FreePous below.
            string address = eventPou.LinkedEvent;
            if (!string.IsNullOrEmpty(address))
            {
                // Disposed at the end of the block, whichever branch runs.
                using (var plcObjects = new PlcObjects(project))
                {
                    if (!address.StartsWith("%HSC"))
                    {
                        var plcObject = plcObjects.GetPlcObject(address, false);
                        var input = plcObject as DiscretInput;
                        if (input != null)
                        {
                            // Clears the input's link so it no longer names this subroutine.
                            input.SubroutineNumber = null;
                        }
                    }
                    else
                    {
                        // Same address split as in the other two paths. A malformed counter
                        // address or threshold index leaves that counter untouched.
                        var hscConditions = address.Split('.');
                        if (hscConditions.Count() == 2)
                        {
                            var plcObject = plcObjects.GetPlcObject(hscConditions[0], false);
                            var thresholdIndex = hscConditions[1].Replace("TH", string.Empty);

                            int thresholdIndexValue;
                            if (int.TryParse(thresholdIndex, out thresholdIndexValue))
                            {
                                if (plcObject != null)
                                {
                                    var highSpeedCounter = plcObject as HighSpeedCounter;
                                    if (highSpeedCounter != null && highSpeedCounter.Thresholds.Count > thresholdIndexValue)
                                    {
                                        highSpeedCounter.Thresholds[thresholdIndexValue].SubroutineNumber = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The free pou is built from the event pou before the lists are swapped. The result is
            // returned so the caller can replace its reference.
            var freePou = new FreePou(eventPou);
            project.SoftwareConfiguration.EventPous.Remove(eventPou);
            project.SoftwareConfiguration.FreePous.Add(freePou);

            return freePou;
        }

        /// <summary>
        /// Transforms a <see cref="FreePou"/> into a <see cref="PeriodicPou"/>.
        /// </summary>
        /// <param name="freePou">A free pou object.</param>
        /// <param name="projectDescriptor">A <see cref="ProjectDescriptor"/> object.</param>
        /// <returns>The new <see cref="PeriodicPou"/> object.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static PeriodicPou SetSubroutineLinkedFastTask(FreePou freePou, ProjectDescriptor projectDescriptor = null)            
        {
            if (freePou == null)
            {
                throw new ArgumentNullException("freePou");
            }
           
            ProjectDescriptor project = projectDescriptor ?? ProjectContext.CurrentProject;

            // Link the FastTask to this subroutine
            project.SoftwareConfiguration.FastTask.FastTaskSubroutine =  freePou.Name;

            var periodicPou = new PeriodicPou(freePou);
            project.SoftwareConfiguration.FreePous.Remove(freePou);
            project.SoftwareConfiguration.PeriodicPous.Add(periodicPou);

            return periodicPou;
        }

        /// <summary>
        /// Transforms a <see cref="PeriodicPou"/> into a <see cref="FreePou"/>.
        /// </summary>
        /// <param name="fastPou">The fast pou object.</param>
        /// <param name="projectDescriptor">A <see cref="ProjectDescriptor"/> object.</param>
        /// <returns>The new <see cref="FreePou"/> object.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static FreePou RemoveSubroutineLinkedFastTask(PeriodicPou fastPou, ProjectDescriptor projectDescriptor = null)            
        {
            if (fastPou == null)
            {
                throw new ArgumentNullException("fastPou");
            }
            ProjectDescriptor project = projectDescriptor ?? ProjectContext.CurrentProject;

            // Remove FastTask link
            project.SoftwareConfiguration.FastTask.FastTaskSubroutine = null;
            var freePou = new FreePou(fastPou);
            project.SoftwareConfiguration.PeriodicPous.Remove(fastPou);
            project.SoftwareConfiguration.FreePous.Add(freePou);

            return freePou;
        }

        /// <summary>
        /// Finds the subroutine by subroutineNumber
        /// </summary>
        /// <param name="subroutineNumber">The subroutine number.</param>
        /// <param name="projectDescriptor">A <see cref="ProjectDescriptor"/> object.</param>
        /// <returns>A <see cref="Subroutine"/> object.</returns>
        public static Subroutine FindSubroutineByName(string subroutineNumber, ProjectDescriptor projectDescriptor = null)            
        {
            ProjectDescriptor project = projectDescriptor ?? ProjectContext.CurrentProject;
            
            // Searches periodic, then event, then free pous and returns the first name match, or
            // null if none matches.
            return GetAllSubroutines(project).FirstOrDefault(s => s.Name == subroutineNumber);
        }

        /// <summary>
        /// Gets the first available sr number.
        /// </summary>
        /// <param name="projectDescriptor">A <see cref="ProjectDescriptor"/> object.</param>
        public static int GetFirstAvailableSrNumber(ProjectDescriptor projectDescriptor = null)            
        {
            // When all 64 numbers are in use, the list is empty and this returns 0, the same value
            // as when 0 is free.
            return GetAvailableSrNumbers(projectDescriptor).FirstOrDefault();
        }

        /// <summary>
        /// Gets the available sr numbers.
        /// </summary>
        /// <param name="projectDescriptor">A <see cref="ProjectDescriptor"/> object.</param>
        /// <returns>An enumeration of free Sr numbers.</returns>
        public static IEnumerable<int> GetAvailableSrNumbers(ProjectDescriptor projectDescriptor = null)            
        {
            ProjectDescriptor project = projectDescriptor ?? ProjectContext.CurrentProject;

            var availableNumbers = new List<int>();
            // Numbers are taken from all three lists at once, so a duplicate number counts as used
            // only once.
            var usedNumbers = GetAllSubroutines(project).Select(s => s.Number).ToList();
            // Candidates are 0 to 63. For example, subroutines numbered 0, 1 and 3 leave 2, 4, 5
            // and so on up to 63.
            for (int i = 0; i < 64; i++)
            {
                if (!usedNumbers.Contains(i))
                {
                    availableNumbers.Add(i);
                }
            }

            availableNumbers = availableNumbers.OrderBy(i => i).ToList();

            // Ascending, at most 64 entries, and empty when every number is taken.
            return availableNumbers;
        }

        /// <summary>
        /// Gets all subroutines.
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor.</param>
        private static IEnumerable<Subroutine> GetAllSubroutines(ProjectDescriptor projectDescriptor)
        {
            // Built lazily in the order periodic, event, free, which sets the order
            // FindSubroutineByName searches in.
            return
                projectDescriptor.SoftwareConfiguration.PeriodicPous.Cast<Subroutine>()
                    .Concat(projectDescriptor.SoftwareConfiguration.EventPous.Cast<Subroutine>())
                    .Concat(projectDescriptor.SoftwareConfiguration.FreePous.Cast<Subroutine>());
        }
        #endregion
    }
}

/*
 * Keeps a project's subroutines and the hardware objects that point at them in step. A subroutine
 * moves between the free, event and periodic collections of the software configuration. Each move
 * wraps it in a new EventPou, PeriodicPou or FreePou and swaps it from one collection to the
 * other. At the same time, the linked discrete input, HSC threshold or fast task gets the
 * subroutine's name written or cleared. Methods with an optional descriptor fall back to the
 * current project of a context resolved once through the service locator. Lookup helpers find a
 * subroutine by name and compute free numbers and default names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program
{
    public static class SubroutineHelper
    {
        // ------------------------------------------------------------------------------
        // MEMBERS ----------------------------------------------------------------------
        // ------------------------------------------------------------------------------
        private static readonly ISoMachineBasicContext ProjectContext = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();

        /// <summary>
        /// Re-publishes a subroutine's current name to whatever points at it, so it must be called
        /// after a rename. Event POUs update their input or HSC threshold, and periodic POUs update
        /// the fast task. Other subroutine kinds change nothing.
        /// </summary>
        public static void UpdateSubroutineNameInLinkedObject(Subroutine subroutine)
        {
            var eventPou = subroutine as EventPou;

            if (eventPou != null)
            {
                if (eventPou.LinkedEvent != null)
                {
                    // Update the corresponding %I i.x object.
                    if (!eventPou.LinkedEvent.StartsWith("%HSC"))
                    {
                        var discretInput = ProjectContext.PlcObjects.GetPlcObject(eventPou.LinkedEvent, false, true) as DiscretInput;
                        if (discretInput != null)
                        {
                            discretInput.SubroutineNumber = subroutine.Name;
                        }
                    }
                    // Update the corresponding HSC threshold.
                    else
                    {
                        // An HSC event is addressed as counter and threshold, e.g. "%HSC0.TH1"
                        // splits into "%HSC0" and "TH1", and removing "TH" leaves threshold 1. Any
                        // other shape is ignored.
                        var eventArray = eventPou.LinkedEvent.Split('.');
                        if (eventArray.Count() == 2)
                        {
                            var discretPlcObject = ProjectContext.PlcObjects.GetPlcObject(eventArray[0], false, true);
                            var thresholdString = eventArray[1].Replace("TH", String.Empty);
                            int thresholdNumber;
                            if (Int32.TryParse(thresholdString, out thresholdNumber))
                            {
                                if (discretPlcObject != null)
                                {
                                    var hsc = discretPlcObject as HighSpeedCounter;
                                    if (hsc != null)
                                    {
                                        // The count check keeps the index inside the threshold
                                        // list, so with two thresholds only 0 and 1 are written.
                                        if (hsc.Thresholds.Count > thresholdNumber)
                                        {
                                            hsc.Thresholds[thresholdNumber].SubroutineNumber = subroutine.Name;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            var periodicPou = subroutine as PeriodicPou;

            if (periodicPou != null)
            {
                ProjectContext.CurrentProject.SoftwareConfiguration.FastTask.FastTaskSubroutine = subroutine.Name;
            }
        }

        /// <summary>
        /// Turns a free POU into an event POU bound to eventAddress and returns the new object,
        /// which callers must use from then on because the free POU is dropped from the project.
        /// The event POU is added even when no PLC object matches the address. If the input or
        /// threshold already pointed at a different event POU, that one is demoted back to a free
        /// POU, so each event keeps a single subroutine.
        /// </summary>
        public static EventPou SetSubroutineLinkedEvent(FreePou freePou, String eventAddress, ProjectDescriptor projectDescriptor = null)
        {
            if (freePou == null)
            {
                throw new ArgumentNullException("freePou");
            }
            if (eventAddress == null)
            {
                throw new ArgumentNullException("eventAddress");
            }

            // Without a descriptor the current project is used; the PLC object lookup below goes
            // through an object set built over that project.
            ProjectDescriptor project = projectDescriptor ?? ProjectContext.CurrentProject;

            var eventPou = new EventPou(freePou)
            {
                LinkedEvent = eventAddress
            };

            // Whatever the individual case is, we remove the freePou from the collection.
            project.SoftwareConfiguration.FreePous.Remove(freePou);
            // We add the event pou always, since we are going to re-set the linked-event.
            project.SoftwareConfiguration.EventPous.Add(eventPou);

            // Set the name of subroutine on the linked PLC object.
            // Update the corresponding %I i.x object.
            var plcObjects = new PlcObjects(project, null);
            // HSC addresses are looked up by the counter part before the dot, while discrete
            // inputs use the full address.
            var discretPlcObject = plcObjects.GetPlcObject(eventAddress.StartsWith("%HSC") ? eventAddress.Split('.')[0] : eventAddress, false, true);
            plcObjects.Dispose();
            EventPou previousEventPou = null;

            if (discretPlcObject != null)
            {
                var discretInput = discretPlcObject as DiscretInput;
                var highSpeedCounter = discretPlcObject as HighSpeedCounter;
                if (discretInput != null)
                {
                    // The previous owner must be read before its name is overwritten on the next
                    // line, or it could no longer be found.
                    previousEventPou = FindSubroutineByName(discretInput.SubroutineNumber, project) as EventPou;
                    discretInput.SubroutineNumber = eventPou.Name;
                }

                // We have a PLC object. If it is a %HSC.th
                // update the corresponding HSC threshold.
                if (highSpeedCounter != null)
                {
                    var eventArray = eventPou.LinkedEvent.Split('.');

                    if (eventArray.Count() == 2)
                    {
                        var thresholdString = eventArray[1].Replace("TH", String.Empty);
                        int thresholdNumber;
                        if (Int32.TryParse(thresholdString, out thresholdNumber))
                        {
                            if (highSpeedCounter.Thresholds.Count > thresholdNumber)
                            {
                                previousEventPou = FindSubroutineByName(highSpeedCounter.Thresholds[thresholdNumber].SubroutineNumber, project) as EventPou;
                                highSpeedCounter.Thresholds[thresholdNumber].SubroutineNumber = eventPou.Name;
                            }
                        }
                    }
                }
                // We remove the previous linked event only in the case where
                // the linked-object is a PLC Object (i.e. we found one linked object).
                if (previousEventPou != null)
                {
                    // This guard keeps the POU just added from being removed again when the object
                    // already named it.
                    if (previousEventPou.Equals(eventPou) == false)
                    {
                        project.SoftwareConfiguration.EventPous.Remove(previousEventPou);
                        project.SoftwareConfiguration.FreePous.Add(new FreePou(previousEventPou));
                    }
                }
            }

            return eventPou;
        }

        /// <summary>
        /// Clears the PLC object's subroutine reference for the event, then converts the event POU
        /// back to a free POU and returns it. The conversion happens even when the linked event is
        /// null or empty.
        /// </summary>
        public static FreePou RemoveSubroutineLinkedEvent(EventPou eventPou, ProjectDescriptor projectDescriptor = null)
        {
            if (eventPou == null)
            {
                throw new ArgumentNullException("eventPou");
            }

            ProjectDescriptor project = projectDescriptor ?? ProjectContext.CurrentProject;
            var linkedEvent = eventPou.LinkedEvent;

            if (!String.IsNullOrEmpty(linkedEvent))
            {
                using (var plcObjects = new PlcObjects(project, null))
                {
                    if (!linkedEvent.StartsWith("%HSC"))
                    {
                        // Remove the SR number from the PLC object.
                        var plcObject = plcObjects.GetPlcObject(linkedEvent, false, true);
                        var discretInput = plcObject as DiscretInput;

                        if (discretInput != null)
                        {
                            discretInput.SubroutineNumber = null;
                        }
                    }
                    else
                    {
                        // The same "%HSCn.THm" split as above; only a two-part address with a
                        // numeric threshold inside the list is cleared.
                        var eventArray = linkedEvent.Split('.');
                        if (eventArray.Count() == 2)
                        {
                            // Get the HSC, and the corresponding threshold.
                            var plcObject = plcObjects.GetPlcObject(eventArray[0], false, true);
                            var thresholdString = eventArray[1].Replace("TH", String.Empty);
                            int thresholdNumber;
                            if (Int32.TryParse(thresholdString, out thresholdNumber))
                            {
                                // Update the corresponding HSC threshold.
                                if (plcObject != null)
                                {
                                    var hsc = plcObject as HighSpeedCounter;
                                    if (hsc != null)
                                    {
                                        if (hsc.Thresholds.Count > thresholdNumber)
                                        {
                                            hsc.Thresholds[thresholdNumber].SubroutineNumber = null;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Remove the event pou, from software configuration.
            // And add it in free pous.
            var freePou = new FreePou(eventPou);
            project.SoftwareConfiguration.EventPous.Remove(eventPou);
            project.SoftwareConfiguration.FreePous.Add(freePou);

            return freePou;
        }

        // Assign the given FreePou to the device fast task.
        public static PeriodicPou AssignFreePouToFastTask(FreePou freePou, ProjectDescriptor projectDescriptor = null)
        {
            if (freePou == null)
            {
                throw new ArgumentNullException("freePou");
            }

            ProjectDescriptor project = projectDescriptor ?? ProjectContext.CurrentProject;

            // Set the number of the subroutine in the FastTaskSubroutine.
            project.SoftwareConfiguration.FastTask.FastTaskSubroutine = freePou.Name;
            var fastPou = new PeriodicPou(freePou);
            project.SoftwareConfiguration.FreePous.Remove(freePou);
            project.SoftwareConfiguration.PeriodicPous.Add(fastPou);

            return fastPou;
        }

        /// <summary>
        /// This is the inverse of AssignFreePouToFastTask: the fast task link is cleared and the
        /// periodic POU returns to the free collection as a new FreePou.
        /// </summary>
        public static FreePou UnassignFreePouToFastTask(PeriodicPou fastPou, ProjectDescriptor projectDescriptor = null)
        {
            if (fastPou == null) { throw new ArgumentNullException("fastPou"); }

            ProjectDescriptor project = projectDescriptor ?? ProjectContext.CurrentProject;

            // Clear the FastTaskSubroutine.
            project.SoftwareConfiguration.FastTask.FastTaskSubroutine = null;
            var freePou = new FreePou(fastPou);
            project.SoftwareConfiguration.PeriodicPous.Remove(fastPou);
            project.SoftwareConfiguration.FreePous.Add(freePou);

            return freePou;
        }

        /// <summary>
        /// Unlike UnassignFreePouToFastTask, the periodic POU is dropped entirely and not added
        /// back as a free POU.
        /// </summary>
        public static void RemoveFastPouToFastTask(PeriodicPou fastPou, ProjectDescriptor projectDescriptor = null)
        {
            if (fastPou == null)
            {
                throw new ArgumentNullException("fastPou");
            }

            ProjectDescriptor project = projectDescriptor ?? ProjectContext.CurrentProject;

            // Clear the FastTaskSubroutine.
            project.SoftwareConfiguration.FastTask.FastTaskSubroutine = null;
            project.SoftwareConfiguration.PeriodicPous.Remove(fastPou);
        }

        /// <summary>
        /// Despite the parameter name, matching is done on Name, across every subroutine kind. Null
        /// is returned when none matches.
        /// </summary>
        public static Subroutine FindSubroutineByName(String subroutineNumber, ProjectDescriptor projectDescriptor = null)
        {
            ProjectDescriptor project = projectDescriptor ?? ProjectContext.CurrentProject;

            return project.SoftwareConfiguration.AllSubroutines.FirstOrDefault(s => s.Name == subroutineNumber);
        }

        public static int GetFirstAvailableSrNumber(ProjectDescriptor projectDescriptor = null)
        {
            // If no number is free, FirstOrDefault yields 0.
            return GetAvailableSrNumbers(projectDescriptor).FirstOrDefault();
        }

        /// <summary>
        /// Returns the numbers from 0 to SubroutinesMax - 1 that no subroutine uses. For example,
        /// with a maximum of 4 and numbers 0 and 2 in use, the result is [1, 3].
        /// </summary>
        public static IEnumerable<int> GetAvailableSrNumbers(ProjectDescriptor projectDescriptor = null)
        {
            ProjectDescriptor project = projectDescriptor ?? ProjectContext.CurrentProject;

            var availableList = new List<int>();

            var srNumberUsed = project.SoftwareConfiguration.AllSubroutines.Select(s => s.Number).ToList();

            for (var iCompteur = 0; iCompteur < project.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.SubroutinesMax; iCompteur++)
            {
                if (srNumberUsed.Contains(iCompteur) == false)
                {
                    availableList.Add(iCompteur);
                }
            }

            availableList = availableList.OrderBy(i => i).ToList();

            return availableList;
        }

        /// <summary>
        /// Unlike the other members, this does not fall back to the current project, so a
        /// descriptor must be passed.
        /// </summary>
        public static string GetNextFreePouDefaultName(ProjectDescriptor projectDescriptor, string seed = null)
        {
            if (string.IsNullOrEmpty(seed))
            {
                // The localized default name is a format pattern, and dropping its "_{0}" part
                // leaves the bare prefix.
                seed = LocalizationResources.DefaultSubroutineName.Replace("_{0}", "");
            }

            int idx = 0;

            var pous = projectDescriptor.SoftwareConfiguration.AllSubroutines.OrderBy(subroutine => subroutine.Number);

            // This tries suffixes 0, 1, 2 and so on until a name is unused. For example, if seed_0
            // and seed_1 exist, it returns seed_2. The ordering by number does not affect which
            // name is picked.
            while (pous.Any(r => r.Name == seed + "_" + idx))
            {
                idx++;
            }

            return seed + "_" + idx;
        }
    }
}

/*
 * Assigns and checks event priorities in the range 0 to 7, which discrete inputs and high speed
 * counter thresholds share, so that no two active event sources hold the same number. Each kind of
 * source has a pair of public entry points: GetNextPriorityNumberAvailable proposes the highest
 * free number, and a ValidateAll method writes a localized message into the PriorityError of every
 * view model. Priorities come from the editor view models that are passed in and from the stored
 * project, which is reached through CurrentProject. A source counts only while its Deactivation or
 * ThresholdType is not NotUsed. For counters, validation also switches IsEnableThreshold on a
 * paired counter's matching threshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.Prism;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.EntityViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.HighSpeedCounterViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using IBE = JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// Holds no state except CurrentProject; every method reads the view models it is given
    /// together with that shared project.
    /// </summary>
    public static class HighPriorityHelper
    {
        /// <summary>
        /// Inclusive lower bound. The free-number searches stop here, and the range checks reject
        /// any value below it.
        /// </summary>
        public const int MinPriority = 0;
        /// <summary>
        /// Inclusive upper bound. The free-number searches start here, so a new source gets the
        /// highest free number.
        /// </summary>
        public const int MaxPriority = 7;

        /// <summary>
        /// Read once, when the class is first used. Because it is a plain static field, later
        /// changes to SoMachineBasicContext.Instance.CurrentProject are not seen unless this field
        /// is assigned again. Every project read below goes through it, so it must already hold a
        /// project with a hardware configuration.
        /// </summary>
        public static ProjectDescriptor CurrentProject = SoMachineBasicContext.Instance.CurrentProject;

        /// <summary>
        /// Gets the next priority number available.
        /// </summary>
        /// <param name="discretInputViewModels">All discret input view models.</param>
        /// <param name="indexDiscretInput">Index of the discret input.</param>
        /// <returns>The next priority number available</returns>
        public static int GetNextPriorityNumberAvailable(
                                                IEnumerable<DiscretInputViewModel> discretInputViewModels, 
                                                int indexDiscretInput)
        {
            // Only null is rejected. An empty sequence is allowed and simply adds no priorities.
            if (discretInputViewModels == null)
            {
                throw new InvalidOperationException("The discretInputViewModels can not be null");
            }

            // The input at indexDiscretInput is left out, so its own current number counts as free
            // and it can keep it. Inputs whose Deactivation is NotUsed hold no priority.
            List<int> existingPriorityNumbers = discretInputViewModels
                                                               .Where(d => d.Deactivation != TriggerEventTypeEnum.NotUsed && 
                                                                     d.BaseObject.Index != indexDiscretInput)
                                                               .Select(d => d.Priority)
                                                               .ToList();

            //// Add more priority from HighSpeedCounters
            var allHighSpeedCounters = new List<HighSpeedCounter>(CurrentProject.HardwareConfiguration.Plc.Cpu.HighSpeedCounters);
            // Counters are read from the stored project model, first the CPU's and then each
            // extension's, not from view models.
            foreach (var ext in CurrentProject.HardwareConfiguration.Plc.Extensions)
            {
                allHighSpeedCounters.AddRange(ext.HighSpeedCounters);
            }

            foreach (var highSpeedCounter in allHighSpeedCounters)
            {
                // Only thresholds whose ThresholdType is not NotUsed reserve a number.
                existingPriorityNumbers.AddRange(highSpeedCounter.Thresholds
                                                                 .Where(t => t.ThresholdType != TriggerEventTypeEnum.NotUsed)
                                                                 .Select(d => d.Priority));
            }

            // Distinct and descending order do not change the result of the Contains test below;
            // they only shrink the list it scans.
            existingPriorityNumbers = existingPriorityNumbers.Distinct()
                                                             .OrderByDescending(i => i)
                                                             .ToList();

            // Counts down from 7, so the highest unused number wins. For example, used numbers {7,
            // 6, 4} give 5, and no used numbers give 7.
            for (int i = MaxPriority; i >= MinPriority; i--)
            {
                if (!existingPriorityNumbers.Contains(i))
                {
                    return i;
                }
            }

            // Reached only when all eight numbers are taken. It returns 0 although 0 is already in
            // use, so validation will then report the duplicate.
            return 0;
        }

        /// <summary>
        /// Validates all discret input priority.
        /// </summary>
        /// <param name="allDiscretInputViewModels">All discret input view models.</param>
        /// <param name="discretInputToCheckFirst">The discret input to check first.</param>
        public static void ValidateAllDiscretInputPriority(
                                                IEnumerable<DiscretInputViewModel> allDiscretInputViewModels, 
                                                int discretInputToCheckFirst)
        {
            // First throws InvalidOperationException when no input has this index, before any
            // error is changed.
            ValidateDiscretInputPriority(
                                    allDiscretInputViewModels,
                                    allDiscretInputViewModels.First(d => d.BaseObject.Index == discretInputToCheckFirst));

            // Every input is checked again, including the one above, so a conflict that the edit
            // created or removed also updates the error shown on the other inputs that share the
            // number.
            foreach (var discretInputViewModel in allDiscretInputViewModels)
            {
                ValidateDiscretInputPriority(allDiscretInputViewModels, discretInputViewModel);
            }
        }

        private static void ValidateDiscretInputPriority(
                                                IEnumerable<DiscretInputViewModel> allDiscretInputViewModels, 
                                                DiscretInputViewModel discretInputViewModel)
        {
            // Cleared first, so inactive inputs and inputs without a conflict end with an empty
            // error.
            discretInputViewModel.PriorityError = string.Empty;
            if (discretInputViewModel.Deactivation != TriggerEventTypeEnum.NotUsed)
            {
                // An out-of-range value gets only the range message, and conflicts are not looked
                // up for it.
                if (discretInputViewModel.Priority < MinPriority || discretInputViewModel.Priority > MaxPriority)
                {
                    discretInputViewModel.PriorityError = string.Format(
                                                                        LocalizationResources.InvalidPriorityRange,
                                                                        MinPriority,
                                                                        MaxPriority);
                    return;
                }

                // The result is an empty string when no other active source shares this input's
                // priority.
                string error = DiscretInputPriorityConflicts(
                                                                allDiscretInputViewModels,
                                                                discretInputViewModel.BaseObject.Index);
                if (!string.IsNullOrEmpty(error))
                {
                    discretInputViewModel.PriorityError = error;
                }
            }
        }

        /// <summary>
        /// Builds one text line for each other active source that holds the same priority as the
        /// input at indexDiscretInput. Thresholds come from the project, and other inputs come from
        /// the given view models.
        /// </summary>
        private static string DiscretInputPriorityConflicts(
                                                    IEnumerable<DiscretInputViewModel> allDiscretInputViewModels, 
                                                    int indexDiscretInput)
        {
            if (allDiscretInputViewModels == null)
            {
                throw new InvalidOperationException("The allDiscretInputViewModels can not be null");
            }

            var priorityConflicts = new StringBuilder();
            var messages = new List<string>();
            // First throws InvalidOperationException if no input has this index.
            DiscretInputViewModel discretInputViewModelToFind = allDiscretInputViewModels
                                                                    .First(d => d.BaseObject.Index == indexDiscretInput);
            int priorityToFind = discretInputViewModelToFind.Priority;

            //// Add more priority from HighSpeedCounters
            var allHighSpeedCounters = new List<HighSpeedCounter>(CurrentProject.HardwareConfiguration.Plc.Cpu.HighSpeedCounters);
            // As in GetNextPriorityNumberAvailable, the CPU counters are taken first and then
            // those of each extension, all from the project model.
            foreach (var ext in CurrentProject.HardwareConfiguration.Plc.Extensions)
            {
                allHighSpeedCounters.AddRange(ext.HighSpeedCounters);
            }

            foreach (var highSpeedCounter in allHighSpeedCounters)
            {
                foreach (var threshold in highSpeedCounter.Thresholds)
                {
                    if (threshold.ThresholdType != TriggerEventTypeEnum.NotUsed 
                        && threshold.Priority == priorityToFind)
                    {
                        // A conflicting threshold is named as its counter's Address, then ".TH",
                        // then its Index.
                        messages.Add(string.Format("{0}.TH{1}", highSpeedCounter.Address,threshold.Index));
                    }
                }
            }

            foreach (var discretInputViewModel in allDiscretInputViewModels)
            {
                // The input itself is excluded by index, and inactive inputs never conflict.
                if (discretInputViewModel.Deactivation != TriggerEventTypeEnum.NotUsed 
                    && discretInputViewModel.BaseObject.Index != indexDiscretInput 
                    && discretInputViewModel.Priority == priorityToFind)
                {
                    // BaseObject is cast to BasePlcObject to read its Address; the cast throws
                    // InvalidCastException if the object is of another type.
                    messages.Add(((IBE.PLCObjects.BasePlcObject)discretInputViewModel.BaseObject).Address);
                }
            }

            foreach (string message in messages)
            {
                // Each line pairs this input's address with the conflicting name through the
                // localized MessagePriorityAlreadyUsed format. AppendLine ends every line with a
                // newline, the last one included.
                priorityConflicts.AppendLine(
                                        string.Format(
                                                    LocalizationResources.MessagePriorityAlreadyUsed, 
                                                    ((IBE.PLCObjects.BasePlcObject)discretInputViewModelToFind.BaseObject).Address, 
                                                    message));
            }

            return priorityConflicts.ToString();
        }

        /// <summary>
        /// Gets the next priority number available.
        /// </summary>
        /// <param name="highSpeedCounterViewModels">The high speed counter view models.</param>
        /// <param name="indexHighSpeedCounter">Index of the high speed counter.</param>
        /// <param name="indexThresholdToFind">The index threshold to find.</param>
        /// <returns>The next priority number available</returns>
        public static int GetNextPriorityNumberAvailable(
                                                    IEnumerable<HighSpeedCounterViewModel> highSpeedCounterViewModels,
                                                    int indexHighSpeedCounter, 
                                                    int indexThresholdToFind)
        {
            // Only null is rejected; an empty sequence adds no view-model priorities.
            if (highSpeedCounterViewModels == null)
            {
                throw new InvalidOperationException("The highSpeedCounterViewModels can not be null");
            }

            var existingPriorityNumbers = new List<int>();
            foreach (var hscVm in highSpeedCounterViewModels)
            {
                // Only the threshold being edited is skipped, found by matching both the counter
                // index and the threshold index. Every other active threshold counts, including
                // the other thresholds on the same counter.
                if (hscVm.BaseObject.Index == indexHighSpeedCounter)
                {
                    existingPriorityNumbers.AddRange(
                                            hscVm.HscAdvancedViewModel.HscMainTypeViewModel.Thresholds
                                            .Where(t => t.Index != indexThresholdToFind 
                                                && t.ThresholdType != TriggerEventTypeEnum.NotUsed)
                                            .Select(t => t.Priority));
                }
                else
                {
                    existingPriorityNumbers
                            .AddRange(hscVm.HscAdvancedViewModel.HscMainTypeViewModel.Thresholds
                            .Where(t => t.ThresholdType != TriggerEventTypeEnum.NotUsed)
                            .Select(t => t.Priority));
                }
            }

            //// Add more priority from HighSpeedCounters
            var allHighSpeedCounters = new List<HighSpeedCounter>();
            // In this method, counters are not read from the CPU in the project; only the view
            // models above and the extension counters supply threshold priorities.
            foreach (var ext in CurrentProject.HardwareConfiguration.Plc.Extensions)
            {
                allHighSpeedCounters.AddRange(ext.HighSpeedCounters);
            }

            foreach (var highSpeedCounter in allHighSpeedCounters)
            {
                existingPriorityNumbers.AddRange(highSpeedCounter.Thresholds
                                                                 .Where(t => t.ThresholdType 
                                                                    != TriggerEventTypeEnum.NotUsed)
                                                                 .Select(d => d.Priority));
            }

            //// Add more priority from Discret inputs
            existingPriorityNumbers
                .AddRange(
                    CurrentProject.HardwareConfiguration.Plc.Cpu.DigitalInputs
                                                            .Where(d => d.Deactivation != TriggerEventTypeEnum.NotUsed)
                                                            .Select(d => d.Priority));

            // Distinct and ordering only shrink the list; the Contains test below gives the same
            // answer without them.
            existingPriorityNumbers = existingPriorityNumbers
                                            .Distinct()
                                            .OrderByDescending(i => i)
                                            .ToList();

            // Same countdown as for discrete inputs. For example, thresholds holding 7 and 5, plus
            // an input holding 6, give 4.
            for (int i = MaxPriority; i >= MinPriority; i--)
            {
                if (!existingPriorityNumbers.Contains(i))
                {
                    return i;
                }
            }

            // Reached only when 0 to 7 are all taken; the duplicate 0 is then reported by
            // validation.
            return 0;
        }

        /// <summary>
        /// Uses the same two steps as the discrete inputs: first the edited threshold, then every
        /// threshold of every counter.
        /// </summary>
        public static void ValidateAllHighSpeedCounterPriority(
                                                    IEnumerable<HighSpeedCounterViewModel> allhighSpeedCounterViewModels,
            int highSpeedCounterIndex,
            int thresholdIndex)
        {
            // First throws InvalidOperationException if no counter view model has this index.
            var highSpeedCounterViewModelToFind = allhighSpeedCounterViewModels
                                     .First(hsc => hsc.BaseObject.Index == highSpeedCounterIndex);

            // First throws InvalidOperationException if the counter has no threshold with this
            // index.
            var thresholdViewModelToFind = highSpeedCounterViewModelToFind
                                                        .HscAdvancedViewModel.HscMainTypeViewModel
                                                        .Thresholds.First(t => t.Index == thresholdIndex);

            ValidateHighSpeedCounterPriority(
                                                allhighSpeedCounterViewModels,
                                                highSpeedCounterIndex,
                                                thresholdViewModelToFind);

            // Recalculates priority errors and partner availability for every threshold, so the
            // effects of the edited one reach all the others.
            foreach (var hsc in allhighSpeedCounterViewModels)
            {
                foreach (var thv in hsc.HscAdvancedViewModel.HscMainTypeViewModel.Thresholds)
                {
                    ValidateHighSpeedCounterPriority(allhighSpeedCounterViewModels, hsc.BaseObject.Index, thv);
                    // Each threshold sets the enabled state of the threshold with the same index
                    // on its partner counter, if there is one.
                    ValidateThresholdAvailability(allhighSpeedCounterViewModels, hsc.BaseObject.Index, thv);
                }
            }
        }

        /// <summary>
        /// Validate Priority of a threshold
        /// </summary>
        /// <param name="allhighSpeedCounterViewModels">All high speed counter view models</param>
        /// <param name="indexHighSpeedCounter">Index of an hsc</param>
        /// <param name="thresholdViewModel">A threshold view model</param>
        private static void ValidateHighSpeedCounterPriority(
                                                    IEnumerable<HighSpeedCounterViewModel> allhighSpeedCounterViewModels,
                                                    int indexHighSpeedCounter,
                                                    ThresholdViewModel thresholdViewModel)
        {
            // Cleared first, so unused thresholds and thresholds without a conflict end with no
            // error.
            thresholdViewModel.PriorityError = string.Empty;
            if (thresholdViewModel.ThresholdType != TriggerEventTypeEnum.NotUsed)
            {
                // An out-of-range value gets only the range message; conflicts are not searched.
                if (thresholdViewModel.Priority < MinPriority || thresholdViewModel.Priority > MaxPriority)
                {
                    thresholdViewModel.PriorityError = string.Format(
                                                                        LocalizationResources.InvalidPriorityRange,
                                                                        MinPriority,
                                                                        MaxPriority);
                    return;
                }

                // The counter index and the threshold index together identify which threshold to
                // leave out of the conflict search.
                string error = HighSpeedCounterPriorityConflicts(
                                                                    allhighSpeedCounterViewModels,
                                                                    indexHighSpeedCounter,
                                                                    thresholdViewModel.Index);
                // An empty result means no conflict, so the error stays cleared.
                if (!string.IsNullOrEmpty(error))
                {
                    thresholdViewModel.PriorityError = error;
                }
            }
        }

        /// <summary>
        /// Builds one text line for each active source that holds the same priority as the given
        /// threshold. Extension thresholds and CPU digital inputs come from the project, and
        /// counter thresholds come from the view models.
        /// </summary>
        private static string HighSpeedCounterPriorityConflicts(
                                                        IEnumerable<HighSpeedCounterViewModel> allHighSpeedCounterViewModels,
                                                        int indexHighSpeedCounter, 
                                                        uint indexThresholdToCheck)
        {
            var priorityConflicts = new StringBuilder();
            var messages = new List<string>();
            // First throws InvalidOperationException if the counter index or, below, the threshold
            // index is not found.
            HighSpeedCounterViewModel highSpeedCounterViewModelToFind = allHighSpeedCounterViewModels
                                                             .First(d => d.BaseObject.Index == indexHighSpeedCounter);

            ThresholdViewModel thresholdViewModelToFind =
                highSpeedCounterViewModelToFind.HscAdvancedViewModel.HscMainTypeViewModel.Thresholds
                                               .First(t => t.Index == indexThresholdToCheck);

            int priorityToFind = thresholdViewModelToFind.Priority;

            ////Add more from hsc
            var allHighSpeedCounters = CurrentProject.HardwareConfiguration.Plc.Extensions
                                             .SelectMany(ext => ext.HighSpeedCounters);

            // Only extension counters are enumerated here; CPU counters are checked through the
            // view models further down.
            foreach (var highSpeedCounter in allHighSpeedCounters)
            {
                foreach (var threshold in highSpeedCounter.Thresholds)
                {
                    if (threshold.ThresholdType != TriggerEventTypeEnum.NotUsed
                        && threshold.Priority == priorityToFind)
                    {
                        messages.Add(string.Format("{0}.TH{1}", highSpeedCounter.Address, threshold.Index));
                    }
                }
            }

            ////Add from Discret inputs
            foreach (var discretInput in CurrentProject.HardwareConfiguration.Plc.Cpu.DigitalInputs)
            {
                // Digital inputs are read from the project's CPU, not from view models. None is
                // excluded, because the item being checked is a threshold.
                if (discretInput.Deactivation != TriggerEventTypeEnum.NotUsed && discretInput.Priority == priorityToFind)
                {
                    messages.Add(discretInput.Address);
                }
            }

            foreach (var hscVm in allHighSpeedCounterViewModels)
            {
                foreach (var thresholdVm in hscVm.HscAdvancedViewModel.HscMainTypeViewModel.Thresholds)
                {
                    // The checked threshold is skipped only when both the counter index and the
                    // threshold index match. The same threshold index on another counter still
                    // counts as a conflict.
                    if (thresholdVm.ThresholdType != TriggerEventTypeEnum.NotUsed
                        && thresholdVm.Priority == priorityToFind 
                        && !(hscVm.BaseObject.Index == indexHighSpeedCounter 
                            && thresholdVm.Index == indexThresholdToCheck))
                    {
                        messages.Add(string.Format("{0}.TH{1}", hscVm.BaseObject.Address, thresholdVm.Index));
                    }
                }
            }

            foreach (string message in messages)
            {
                // The checked threshold is named in the same "Address.THIndex" form that is used
                // for the conflicting thresholds.
                priorityConflicts.AppendLine(
                            string.Format(
                                        LocalizationResources.MessagePriorityAlreadyUsed,
                                        string.Format(
                                                "{0}.TH{1}",
                                                highSpeedCounterViewModelToFind.BaseObject.Address,
                                                indexThresholdToCheck),
                                        message));
            }

            return priorityConflicts.ToString();
        }

        /// <summary>
        /// Validates the threshold availability in 
        /// HighSpeedCounterViewModel
        /// and change the IsEnableThreshold property accordingly
        /// </summary>
        /// <param name="allHighSpeedCounterViewModels">All high speed counter viewmodels</param>
        /// <param name="indexHighSpeedCounter">Index of a high speed counter</param>
        /// <param name="thresholdViewModel">A threshold view model to check</param>
        private static void ValidateThresholdAvailability(
                                                    IEnumerable<HighSpeedCounterViewModel> allHighSpeedCounterViewModels,
                                                    int indexHighSpeedCounter,
                                                    ThresholdViewModel thresholdViewModel)
        {
            // Example: for counter 1 the partner is counter 3. While threshold 2 of counter 1 is
            // active, threshold 2 of counter 3 gets IsEnableThreshold false, and it becomes true
            // again once counter 1's threshold 2 is NotUsed.
            var otherHighSpeedCounterViewModel = FindRelatedHighSpeedCounterViewModel(
                                                                            allHighSpeedCounterViewModels,
                                                                            indexHighSpeedCounter);
            // A counter without a partner leaves every other counter's thresholds untouched.
            if (otherHighSpeedCounterViewModel != null)
            {
                // The threshold's Index is used as the position in the partner's Thresholds
                // collection, so the two counters' thresholds must line up by index.
                otherHighSpeedCounterViewModel
                .HscAdvancedViewModel.HscMainTypeViewModel.Thresholds[(int)thresholdViewModel.Index]
                .IsEnableThreshold = thresholdViewModel.ThresholdType == TriggerEventTypeEnum.NotUsed;
            }
        }

        /// <summary>
        /// Pairs counter 0 with counter 2 and counter 1 with counter 3, in both directions. Any
        /// other index gives null, and so does a partner missing from the view models, because
        /// FirstOrDefault returns null for a missing match.
        /// </summary>
        private static HighSpeedCounterViewModel FindRelatedHighSpeedCounterViewModel(
                                                IEnumerable<HighSpeedCounterViewModel> allHighSpeedCounterViewModels, 
                                                int indexHighSpeedCounter)
        {
            switch (indexHighSpeedCounter)
            {
                case 0:
                    return allHighSpeedCounterViewModels
                            .FirstOrDefault(h => h.BaseObject.Index == 2);
                case 1:
                    return allHighSpeedCounterViewModels
                            .FirstOrDefault(h => h.BaseObject.Index == 3);
                case 2:
                    return allHighSpeedCounterViewModels
                            .FirstOrDefault(h => h.BaseObject.Index == 0);
                case 3:
                    return allHighSpeedCounterViewModels
                            .FirstOrDefault(h => h.BaseObject.Index == 1);
                default:
                    return null;
            }
        }
    }
}

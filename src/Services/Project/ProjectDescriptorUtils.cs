namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Project
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Microsoft.Practices.ServiceLocation;

    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

    /// <summary>
    /// Questions on the labels, subroutines, grafcet steps and descriptors of a project.
    /// </summary>
    public static class ProjectDescriptorUtils
    {
        private const string LabelPrefix = "%L";

        private const string SubroutinePrefix = "SR";

        #region Labels and subroutines

        /// <summary>
        /// Tells whether a rung of the project, other than the excluded one, carries the label (%Li).
        /// </summary>
        public static bool IsExistingLabel(ProjectDescriptor project, string label, EntityId excluded = null)
        {
            return !string.IsNullOrWhiteSpace(label)
                   && AllRungs(project).Any(r => r != excluded && string.Equals((r.Label ?? string.Empty).Trim(), label.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Tells whether the project has the subroutine (SRi).
        /// </summary>
        public static bool IsExistingSubroutine(ProjectDescriptor project, string subroutine)
        {
            int number;
            return subroutine != null
                   && subroutine.StartsWith(SubroutinePrefix, StringComparison.OrdinalIgnoreCase)
                   && int.TryParse(subroutine.Substring(SubroutinePrefix.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out number)
                   && Project(project).SoftwareConfiguration.AllSubroutines.Any(s => s.Number == number);
        }

        /// <summary>
        /// Returns the highest label index the rungs and the loops and conditions use, or -1.
        /// </summary>
        public static int GetMaxLabelUsed(ProjectDescriptor project)
        {
            var used = UsedLabelIndexes(project).ToList();
            return used.Any() ? used.Max() : -1;
        }

        /// <summary>
        /// Returns the first label index nothing uses, for the label of a grafcet transition.
        /// </summary>
        public static int GetFirstAvailableLabelIndexForGrafcet(ProjectDescriptor project)
        {
            var used = new HashSet<int>(UsedLabelIndexes(project));
            int index = 0;
            while (used.Contains(index))
            {
                index++;
            }

            return index;
        }

        #endregion

        #region Grafcet steps

        /// <summary>
        /// Tells whether the step number is within the grafcet bits of the controller.
        /// </summary>
        public static bool IsValidGrafcetStep(ProjectDescriptor project, int stepNumber)
        {
            return stepNumber >= 0 && stepNumber < Project(project).HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.GrafcetBitsMax;
        }

        /// <summary>
        /// Tells whether the step is defined by a grafcet step or a step rung (=*= i) of the project,
        /// other than the excluded one. A null project means the current project.
        /// </summary>
        public static bool IsExistingGrafcetStep(ProjectDescriptor project, int stepNumber, EntityId excluded = null)
        {
            var current = Project(project);
            bool inGrafcet = current.SoftwareConfiguration.MastPous.OfType<GrafcetPou>()
                                    .SelectMany(p => p.Elements.OfType<GrafcetNodeStep>())
                                    .Any(s => s.StepIlLadderPou != null && s.StepIlLadderPou != excluded && s.StepIlLadderPou.StepNumber == stepNumber);
            return inGrafcet || AllRungs(current).Any(r => r != excluded && StepOfLabel(r.Label) == stepNumber);
        }

        #endregion

        #region Descriptors

        /// <summary>
        /// Tells whether an object of the current project has the address; isAllocated tells
        /// whether that object is used in the project.
        /// </summary>
        public static bool IsValidDescriptor(string descriptor, out bool isAllocated)
        {
            isAllocated = false;
            return !string.IsNullOrWhiteSpace(descriptor)
                   && ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ContainsAddress(descriptor, out isAllocated);
        }

        #endregion

        #region Private Methods

        private static ProjectDescriptor Project(ProjectDescriptor project)
        {
            return project ?? ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject;
        }

        private static IEnumerable<RungEntity> AllRungs(ProjectDescriptor project)
        {
            return Project(project).SoftwareConfiguration.GetAllIlLadderPous().SelectMany(p => p.RungEntities);
        }

        private static IEnumerable<int> UsedLabelIndexes(ProjectDescriptor project)
        {
            foreach (var rung in AllRungs(project))
            {
                int index;
                var label = (rung.Label ?? string.Empty).Trim();
                if (label.StartsWith(LabelPrefix, StringComparison.OrdinalIgnoreCase)
                    && int.TryParse(label.Substring(LabelPrefix.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                {
                    yield return index;
                }
            }

            foreach (var relation in Project(project).SoftwareConfiguration.LoopCondLabelRelations)
            {
                yield return relation.Label;
            }
        }

        /// <summary>
        /// Returns the step a step rung label ("=*= 3", "-*- 3", "3") defines, or -1.
        /// </summary>
        private static int StepOfLabel(string label)
        {
            int step;
            return !string.IsNullOrEmpty(label) && int.TryParse(label.Replace("=*=", string.Empty).Replace("-*-", string.Empty).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out step) ? step : -1;
        }

        #endregion
    }
}

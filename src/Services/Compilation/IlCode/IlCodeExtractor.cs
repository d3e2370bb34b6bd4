#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode.CodeBuilder;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Helpers;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.IlInstructionTranslators;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode
{
    /// <summary>
    /// Provides methods to extract the IL lines of compiled Grafcet sections and IL+LD sections.
    /// </summary>
    internal class IlCodeExtractor : IIlCodeExtractor
    {
        #region Constants

        /// <summary>
        /// Definition of the last IL instruction of each IL and LD section.
        /// </summary>
        private const string LastInstructionBeforeFastTask = "END";

        /// <summary>
        /// Definition of the default IL instruction of each IL and LD rung.
        /// </summary>
        private const string EmptyRungDefaultInstruction = "LD";

        #endregion

        #region Fields (6)

        /// <summary>
        /// The project type (ie LMC058, TMC200, etc)
        /// </summary>
        private readonly ProjectType _projectType;

        /// <summary>
        /// The ordering of each IL+LD Section and Grafcet step with respect to the global ordering of the Program Panel.
        /// </summary>
        private readonly List<ProgramOrganizationUnits> _pouSectionsOrdering;

        /// <summary>
        /// Mapping between a Grafcet step and the list of IL lines and catchers of the respective step.
        /// </summary>
        private readonly Dictionary<Guid, GrafcetNodeStep> _grafcetStepSections;

        /// <summary>
        /// Mapping between a Guid and its IL+LD section.
        /// </summary>
        private readonly Dictionary<Guid, IlLadderPou> _ilLadderSections;

        /// <summary>
        /// IL lines of the current compilation.
        /// </summary>
        private readonly List<string> _ilLines;

        /// <summary>
        /// IL lines which were compiled after the last modification made on a POU.
        /// </summary>
        private readonly List<string> _lastCompiledIlLines;

        /// <summary>
        /// The number of IL lines which were compiled after the last modification made on a POU.
        /// </summary>
        private uint _lastIlLinesCount;

        /// <summary>
        /// The number of IL lines to add.
        /// </summary>
        private uint _ilLinesToAdd;

        /// <summary>
        /// The code builder that holds the code representation with hyperlink information for IL source code.
        /// </summary>
        private readonly IlCodeBuilder _codeBuilder;

        #endregion

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="IlCodeExtractor"/> class.
        /// </summary>
        /// <param name="projectType">The project type (ie LMC058, TMC200, etc) </param>
        public IlCodeExtractor(ProjectType projectType)
        {
            _projectType = projectType;
            _pouSectionsOrdering = new List<ProgramOrganizationUnits>();
            _grafcetStepSections = new Dictionary<Guid, GrafcetNodeStep>();
            _ilLadderSections = new Dictionary<Guid, IlLadderPou>();
            _codeBuilder = new IlCodeBuilder();

            _ilLines = new List<string>();
            _ilLinesToAdd = 0;

            _lastCompiledIlLines = new List<string>();
            _lastIlLinesCount = 0;
        }

        #endregion

        #region Methods (19)

        // Public Methods (11) 

        /// <summary>
        /// Builds the IL lines of the project.
        /// </summary>
        /// <param name="projectDescriptor">The descriptor of the project.</param>
        public void BuildIlLines(ProjectDescriptor projectDescriptor)
        {
            // The resulting lines are discarded. The call is made for its side effects on section
            // numbering and the code builder.
            GetIlLines(projectDescriptor);
        }

        /// <summary>
        /// Gets the IL lines list structure for Mast MAW POUs only
        /// </summary>
        public IEnumerable<IEnumerable<IlLineFormat>> GetFirstMastPouIlLineFormats()
        {
            return _codeBuilder.GetFirstMastPousIlLines();
        }

        /// <summary>
        /// Gets the IL lines list structure for Grafcet Mast POUs only
        /// </summary>
        public IEnumerable<IEnumerable<IlLineFormat>> GetGrafcetMastPouIlLineFormats()
        {
            return _codeBuilder.GetGrafcetMastPousIlLines();
        }

        /// <summary>
        /// Gets the IL lines list structure for Mast MAW POUs only
        /// </summary>
        public IEnumerable<IEnumerable<IlLineFormat>> GetLastMastPouIlLineFormats()
        {
            return _codeBuilder.GetLastMastPousIlLines();
        }

        /// <summary>
        /// Gets the IL lines list structure for fast POU only
        /// </summary>
        public IEnumerable<IlLineFormat> GetFastPouIlLineFormats()
        {
            return _codeBuilder.GetFastPouIlLines();
        }

        /// <summary>
        /// Gets the IL lines list structure for Event POUs only
        /// </summary>
        public IEnumerable<IEnumerable<IlLineFormat>> GetEventPouIlLineFormats()
        {
            return _codeBuilder.GetEventPousIlLines();
        }

        /// <summary>
        /// Gets the IL lines list structure for user Function POUs only
        /// </summary>
        public IEnumerable<IEnumerable<IlLineFormat>> GetUserFunctionPouIlLineFormats()
        {
            return _codeBuilder.GetUserFunctionPousIlLines();
        }

        /// <summary>
        /// Gets the IL lines list structure for user function block POUs only
        /// </summary>
        public IEnumerable<IEnumerable<IlLineFormat>> GetUserFunctionBlockPouIlLineFormats()
        {
            return _codeBuilder.GetUserFunctionBlockPousIlLines();
        }

        /// <summary>
        /// Gets the IL lines list structure for Free POUs only
        /// </summary>
        public IEnumerable<IEnumerable<IlLineFormat>> GetFreePouIlLineFormats()
        {
            return _codeBuilder.GetFreePousIlLines();
        }

        /// <summary>
        /// Determines whether a compilation of the IL lines is really needed.
        /// A compilation is not needed if the section numbers and the IL lines were not changed since the last (successful) compilation.
        /// </summary>
        /// <param name="projectDescriptor">The descriptor of the project.</param>
        /// <returns>
        ///   <c>true</c> if compilation is needed; otherwise, <c>false</c>.
        /// </returns>
        public bool IsCompilationRequired(ProjectDescriptor projectDescriptor)
        {
            _ilLines.Clear();
            _ilLines.AddRange(GetIlLines(projectDescriptor));
            _ilLinesToAdd = GetIlLinesCountToAdd();

            // Two checks decide whether a recompile is needed. The raw instruction count summed
            // over all sections, blank and "LD" lines included, must match the last committed
            // count. The translated lines must also match the committed ones, compared ignoring
            // white space. Either difference forces a compilation.
            return _lastIlLinesCount != _ilLinesToAdd || !_ilLines.SequenceEqual(_lastCompiledIlLines, IgnoreWhiteSpaceComparer.Instance);
        }

        /// <summary>
        /// Commits the compilation of IL lines as the last compilation.
        /// </summary>
        public void CommitAsLastCompilation()
        {
            _lastCompiledIlLines.Clear();
            // Commits whatever the last IsCompilationRequired call computed. Calling this before
            // that check records an empty result.
            _lastCompiledIlLines.AddRange(_ilLines);

            _lastIlLinesCount = _ilLinesToAdd;
        }

        /// <summary>
        /// Updates the records of last compilation IL lines using the specified project descriptor.
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor.</param>
        public void UpdateAfterDisconnection(ProjectDescriptor projectDescriptor)
        {
            // This records the current program as compiled only when it differs from the last
            // record, so the next check reports no change.
            if (IsCompilationRequired(projectDescriptor))
            {
                CommitAsLastCompilation();
            }
        }

        /// <summary>
        /// Updates the section number.
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor.</param>
        public void UpdateSectionNumber(ProjectDescriptor projectDescriptor)
        {
            // Numbers sections and rebuilds the maps without translating or logging any IL. The
            // last-compilation record is left as it is.
            var allSections = GetAllSections(projectDescriptor).ToList();
            BuildSections(allSections);
        }

        /// <summary>
        /// Cancels the recording of the last compilation IL lines and attributed section numbers.
        /// </summary>
        public void CancelLastCompilation()
        {
            // Clearing the record means the next IsCompilationRequired returns true, unless the
            // current program produces no lines and a count of zero.
            _lastCompiledIlLines.Clear();
            _lastIlLinesCount = 0;
        }

        // Private Methods (8) 

        /// <summary>
        /// Gets the il lines of the compiled project.
        /// </summary>
        /// <param name="projectDescriptor">The descriptor of the project.</param>
        /// <returns>
        /// Returns the il lines of the compiled project.
        /// </returns>
        /// <exception cref="System.NotImplementedException">Thrown if the pou type hasn't been recognized.</exception>
        private IEnumerable<string> GetIlLines(ProjectDescriptor projectDescriptor)
        {
            List<ProgramOrganizationUnits> allSections = GetAllSections(projectDescriptor).ToList();

            BuildSections(allSections);

            IEnumerable<string> ilLines = SetSections(projectDescriptor, allSections);

            return ReplaceSpecialInstructions(projectDescriptor, ilLines);
        }

        /// <summary>
        /// Gets all the sections of the IL program in order.
        /// </summary>
        /// <param name="project">The descriptor of the project.</param>
        /// <returns>
        /// Returns all sections of the IL program in order.
        /// </returns>
        private static IEnumerable<ProgramOrganizationUnits> GetAllSections(ProjectDescriptor project)
        {
            // System FAST POU used when the project has no periodic POU.
            var fastPou = new PeriodicPou("FAST");
            fastPou.RungEntities.Add(new RungEntity());

            var freePous = project.SoftwareConfiguration.FreePous;
            // Only the first periodic POU is compiled. When there is none, a system FAST POU
            // holding one empty rung is used.
            PeriodicPou periodicPou = project.SoftwareConfiguration.PeriodicPous.FirstOrDefault() ?? fastPou;
            var eventPous = project.SoftwareConfiguration.EventPous;
            var ucfPous = project.SoftwareConfiguration.UserFunctionPous;
            var ucfbPous = project.SoftwareConfiguration.UserFunctionBlockPous;
            
            List<ProgramOrganizationUnits> allSections = new List<ProgramOrganizationUnits>(project.SoftwareConfiguration.MastPous);
            // The MAST task always holds at least one POU, so an empty IL+LD section takes its
            // place when there are none.
            if (allSections.Count == 0) // ordered list of Mast POUs (having the Catchers steps)
            {
                // If no POU is there in MAST, IEC compiler fails. So add an empty dummy IL POU
                allSections.Add(new IlLadderPou());
            }

            // Free POUs management.
            if (freePous.Any())
            {
                allSections.AddRange(freePous);
            }

            // Add the UCF pous sections.
            allSections.AddRange(ucfPous);

            // Add the UCFB pous sections.
            allSections.AddRange(ucfbPous);

            // Add the fast POU after the UCF and UCFB.
            allSections.Add(periodicPou);

            // Event POUs management.
            if (eventPous.Any())
            {
                allSections.AddRange(eventPous);
            }

            return allSections;
        }

        /// <summary>
        /// Builds the IL lines model of all the sections (Grafcet step and IL+LD).
        /// </summary>
        /// <param name="pous">Le tri des sections.</param>
        private void BuildSections(IEnumerable<ProgramOrganizationUnits> pous)
        {
            _pouSectionsOrdering.Clear();
            _grafcetStepSections.Clear();
            _ilLadderSections.Clear();
            // All maps and the code builder are rebuilt on every pass, so numbering always
            // reflects the latest POU order.
            _codeBuilder.Clear();

            // Indicates whether at least one Grafcet POU is built since the last MAST IL+LD POU.
            bool isPreviousPouGrafcetPou = false;

            int sectionNumber = 1;
            var pousToIterate = pous.ToList();
            foreach (ProgramOrganizationUnits pou in pousToIterate)
            {
                var ilLadderPou = pou as IlLadderPou;
                if (ilLadderPou != null)
                {
                    // When an IL+LD POU comes after one or more Grafcet POUs, a synthetic closing
                    // step ("=*= POST" then "LD 1") is inserted ahead of it. That step takes the
                    // next section number, so the following IL+LD section is shifted by one.
                    if (isPreviousPouGrafcetPou)
                    {
                        isPreviousPouGrafcetPou = false;

                        GrafcetNodeStep lastStep = BuildLastSectionOfGrafcet();
                        _grafcetStepSections.Add(lastStep.StepIlLadderPou.Id, lastStep);
                        _pouSectionsOrdering.Add(lastStep.StepIlLadderPou);

                        lastStep.StepIlLadderPou.SectionNumber = sectionNumber;
                        sectionNumber++;
                    }

                    // The Add throws if the same POU Id appears twice in the ordering.
                    _ilLadderSections.Add(ilLadderPou.Id, ilLadderPou);
                    _pouSectionsOrdering.Add(ilLadderPou);

                    ilLadderPou.SectionNumber = sectionNumber;
                    sectionNumber++;
                }
                else
                {
                    var grafcetPou = pou as GrafcetPou;
                    if (grafcetPou != null)
                    {
                        // Steps are numbered in ascending StepNumber order, not in element order.
                        // A duplicate step Id would make the dictionary Add throw.
                        var steps = grafcetPou.Elements.OfType<GrafcetNodeStep>().OrderBy(step => step.StepIlLadderPou.StepNumber);
                        foreach (GrafcetNodeStep step in steps)
                        {
                            isPreviousPouGrafcetPou = true;

                            _grafcetStepSections.Add(step.StepIlLadderPou.Id, step);
                            _pouSectionsOrdering.Add(step.StepIlLadderPou);

                            step.StepIlLadderPou.SectionNumber = sectionNumber;
                            sectionNumber++;
                        }
                    }
                    else
                    {
                        // Only IL+LD and Grafcet POUs can be numbered. Any other kind stops the
                        // build here.
                        throw new NotImplementedException(string.Format("The pou of type {0} is not managed", pou.GetType()));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the last section for MAST POUs which had at least one grafcet step previously.
        /// </summary>
        /// <returns>Returns the last grafcet section.</returns>
        private static GrafcetNodeStep BuildLastSectionOfGrafcet()
        {
            // The -1 values mark this as a step that has no place in any Grafcet chart. Its single
            // rung uses key -1, and it keeps the default Id given by the constructor.
            var step = new GrafcetNodeStep(-1, -1, -1);
            step.CompiledInstructions.Add(-1, new List<string>());

            step.CompiledInstructions[-1].Add("=*= POST");
            step.CompiledInstructions[-1].Add("LD 1");

            return step;
        }

        /// <summary>
        /// Files the unique identifier to il sections.
        /// </summary>
        /// <param name="projectDescriptor">The descriptor of the project.</param>
        /// <param name="pous">The sorted list of pous.</param>
        /// <returns>
        /// Returns the ordered list of IL code lines.
        /// </returns>
        private IEnumerable<string> SetSections(ProjectDescriptor projectDescriptor, List<ProgramOrganizationUnits> pous)
        {
            int stepIndex = 0;
            bool isFirstInstruction = true;
            // The last MAST POU by PouIndex decides where END is placed. When the project has no
            // MAST POU, the placeholder that GetAllSections puts first in the list is used instead.
            ProgramOrganizationUnits mastPou = projectDescriptor.SoftwareConfiguration.MastPous.OrderBy(pou => pou.PouIndex).LastOrDefault() ?? pous[0];

            GrafcetNodeStep lastGrafcetStep = null;
            var grafcetPou = mastPou as GrafcetPou;

            if (grafcetPou != null)
            {
                // A Grafcet POU last in the MAST order means the final registered step is the one
                // to close with END. This relies on the dictionary returning entries in insertion
                // order, so the last entry added by BuildSections is taken as last.
                var lastSectionOfLastPou = _grafcetStepSections.Last();
                lastGrafcetStep = lastSectionOfLastPou.Value;
            }

            var fakeStepNumber = 0;
            var previousGrafcetPouIds = new List<Guid>();

            ushort correctIndex = 0;

            using (var ilLogger = new IlCodeLogger(false))
            {
                using (var instructionTranslator = new IlInstructionTranslatorManager(projectDescriptor))
                {
                    for (int i = 0; i < _pouSectionsOrdering.Count; i++)
                    {
                        var section = _pouSectionsOrdering[i];
                        var codeBuilder = IlCodeBuilderFactory(section);
                        var autoCodeLines = new List<string>();
                        int? autoCodeStepNumber = null;

                        if (_grafcetStepSections.ContainsKey(section.Id))
                        {
                            var relatedGrafcetPou = pous.OfType<GrafcetPou>()
                                .FirstOrDefault(g => g.Elements.OfType<GrafcetNodeStep>().Any(s => s.StepIlLadderPou.Id == section.Id));

                            if (relatedGrafcetPou != null)
                            {
                                correctIndex = (ushort)relatedGrafcetPou.PouIndex;
                                if (!previousGrafcetPouIds.Contains(relatedGrafcetPou.Id))
                                {
                                    previousGrafcetPouIds.Add(relatedGrafcetPou.Id);
                                    // Each Grafcet POU after the first reduces the offset by one.
                                    // Every Grafcet block then adds exactly one to the displayed
                                    // section numbers, whatever its step count. For example, with
                                    // two POUs of three steps each, the offset reaches 2 after the
                                    // first block and 1 when the second starts.
                                    if (fakeStepNumber != 0)
                                    {
                                        fakeStepNumber--;
                                    }
                                }
                            }
                            else
                            {
                                // This branch handles a step with no owning Grafcet POU, which is
                                // the closing step built by BuildLastSectionOfGrafcet. Its log
                                // index is taken from the last Grafcet POU in the list.
                                correctIndex = (ushort)pous.OfType<GrafcetPou>().Last().PouIndex;
                                fakeStepNumber--;
                            }

                            ilLogger.OpenGrafcetSection(section.SectionNumber, correctIndex);
                            // Code-builder section numbers subtract fakeStepNumber, so the display
                            // counts a Grafcet block as one section rather than one per step. The
                            // logger still receives the raw number.
                            codeBuilder.UpdateSectionNumber(section.SectionNumber - fakeStepNumber);
                            // Counting a step here is what shifts every later section's displayed
                            // number down.
                            fakeStepNumber++;
                        }
                        else
                        {
                            ilLogger.OpenIlSection(section.SectionNumber);
                            codeBuilder.UpdateSectionNumber(section.SectionNumber - fakeStepNumber);
                        }

                        var isLastSection = lastGrafcetStep != null
                                ? section.Id == lastGrafcetStep.StepIlLadderPou.Id
                                : section.Id == mastPou.Id;

                        if (_ilLadderSections.ContainsKey(section.Id))
                        {
                            IlLadderPou ilLadderSection = _ilLadderSections[section.Id];

                            foreach (RungEntity rungEntity in ilLadderSection.RungEntities)
                            {
                                // IndexOf gives the first match, so a rung entity stored twice
                                // would report the index of its first occurrence.
                                int rungIndex = ilLadderSection.RungEntities.IndexOf(rungEntity);

                                codeBuilder.AddOpenRung(rungIndex);

                                foreach (var instructionLine in rungEntity.InstructionLines)
                                {
                                    // Empty lines and bare default "LD" lines from empty rungs are
                                    // skipped and never translated. They still count in
                                    // GetIlLinesCountToAdd.
                                    if (string.IsNullOrEmpty(instructionLine.InstructionLine)
                                        || instructionLine.InstructionLine.Trim() == EmptyRungDefaultInstruction)
                                    {
                                        continue;
                                    }

                                    var translation = instructionTranslator.Translate(ilLadderSection, instructionLine.InstructionLine);
                                    // The first translated line of a section goes to the logger at
                                    // once. Any later lines are collected in autoCodeLines and
                                    // added as a batch when the section is closed.
                                    if (isFirstInstruction)
                                    {
                                        ilLogger.AddIlLine(translation);
                                        isFirstInstruction = false;
                                    }
                                    else
                                    {
                                        if (!autoCodeStepNumber.HasValue)
                                        {
                                            autoCodeStepNumber = stepIndex;
                                        }

                                        autoCodeLines.Add(translation);
                                    }

                                    stepIndex++;

                                    var ilCode = translation;

                                    codeBuilder.AddIlLadderIlLine(ilCode);
                                }

                                // Only the last rung of the last MAST IL+LD section gets the END
                                // line. Every other rung, and a last rung with no instruction
                                // lines, is simply closed. The cast to IlLadderPou is reached only
                                // when mastPou is not a Grafcet POU, because otherwise
                                // isLastSection compares against the Grafcet closing step.
                                if ((!isLastSection) || rungEntity.Id != ((IlLadderPou)mastPou).RungEntities.Last().Id || rungEntity.InstructionLines.LastOrDefault() == null)
                                {
                                    codeBuilder.AddCloseRung();
                                    continue;
                                }

                                if (isFirstInstruction)
                                {
                                    ilLogger.AddIlLine(LastInstructionBeforeFastTask);
                                    isFirstInstruction = false;
                                }
                                else
                                {
                                    if (!autoCodeStepNumber.HasValue)
                                    {
                                        autoCodeStepNumber = stepIndex;
                                    }

                                    autoCodeLines.Add(LastInstructionBeforeFastTask);
                                }

                                stepIndex++;

                                codeBuilder.AddIlLadderIlLine(LastInstructionBeforeFastTask);

                                codeBuilder.AddCloseRung();
                            }
                        }
                        else if (_grafcetStepSections.ContainsKey(section.Id))
                        {
                            var isLastGrafcetStep = _grafcetStepSections.Last().Key == section.Id;

                            GrafcetNodeStep grafcetStepSection = _grafcetStepSections[section.Id];

                            foreach (var rung in grafcetStepSection.CompiledInstructions)
                            {
                                codeBuilder.AddOpenRung(rung.Key);

                                foreach (var instructionLine in rung.Value)
                                {
                                    if (string.IsNullOrEmpty(instructionLine)
                                        || instructionLine.Trim() == EmptyRungDefaultInstruction)
                                    {
                                        continue;
                                    }

                                    var translation = instructionTranslator.Translate(grafcetStepSection.StepIlLadderPou, instructionLine);
                                    if (isFirstInstruction)
                                    {
                                        ilLogger.AddIlLine(translation);
                                        isFirstInstruction = false;
                                    }
                                    else
                                    {
                                        if (!autoCodeStepNumber.HasValue)
                                        {
                                            autoCodeStepNumber = stepIndex;
                                        }

                                        autoCodeLines.Add(translation);
                                    }

                                    stepIndex++;
                                    // The closing step, the last entry in _grafcetStepSections, is
                                    // not written line by line to the code builder. Generated
                                    // Grafcet automatic code stands in for it below, while the
                                    // translated lines still reach the logger.
                                    if (!isLastGrafcetStep)
                                    {
                                        codeBuilder.AddGrafcetStepIlLine(translation);
                                    }
                                }

                                codeBuilder.AddCloseRung();
                            }

                            if (isLastGrafcetStep)
                            {
                                codeBuilder.AddGrafcetAutomaticCode();
                            }

                            // END follows the last Grafcet step only when it actually has compiled
                            // instructions. Without this, an empty closing step would produce an
                            // END with nothing before it.
                            if ((isLastSection)
                                 && lastGrafcetStep != null
                                 && lastGrafcetStep.Id == grafcetStepSection.Id
                                 && grafcetStepSection.CompiledInstructions.Any())
                            {
                                // it's the last grafcet step, so add the last instruction before switching to the next pou
                                if (isFirstInstruction)
                                {
                                    ilLogger.AddIlLine(LastInstructionBeforeFastTask);
                                }
                                else
                                {
                                    if (!autoCodeStepNumber.HasValue)
                                    {
                                        autoCodeStepNumber = stepIndex;
                                    }

                                    autoCodeLines.Add(LastInstructionBeforeFastTask);
                                }

                                codeBuilder.AddGrafcetStepIlLine(LastInstructionBeforeFastTask);
                            }
                        }
                        else
                        {
                            throw new InvalidOperationException("The pou is not registered");
                        }

                        // Pending lines are flushed before the section is closed, so they stay
                        // inside their own section.
                        if (autoCodeStepNumber.HasValue && autoCodeLines.Count > 0)
                        {
                            ilLogger.AddIlLines(autoCodeLines);
                        }

                        ilLogger.CloseSection();
                        _codeBuilder.AddBuilder(codeBuilder);

                        // The step index restarts at 1, not 0, after each section. Only the first
                        // section starts at 0.
                        stepIndex = 1;
                        isFirstInstruction = true;
                    }
                }

                return ilLogger.IlLines;
            }
        }

        /// <summary>
        /// Utility method to get the corresponding IL code builder from the given POU type.
        /// </summary>
        /// <param name="pou">The pou which will be used to determine the correct IL code builder.</param>
        /// <returns>
        /// The corresponding PouILCodeBuilder.
        /// </returns>
        private static PouCodeBuilder IlCodeBuilderFactory(ProgramOrganizationUnits pou)
        {
            var periodicPou = pou as PeriodicPou;
            if (periodicPou != null)
            {
                // Formatting with the invariant culture keeps the POU number's text independent of
                // the current locale.
                return new FastPouIlCodeBuilder(pou.SectionNumber, periodicPou.Number.ToString(CultureInfo.InvariantCulture));
            }

            var freePou = pou as FreePou;
            if (freePou != null)
            {
                return new FreePouIlCodeBuilder(pou.SectionNumber, freePou.Number.ToString(CultureInfo.InvariantCulture));
            }

            var eventPou = pou as EventPou;
            if (eventPou != null)
            {
                return new EventPouIlCodeBuilder(pou.SectionNumber, eventPou.Number.ToString(CultureInfo.InvariantCulture), eventPou.LinkedEvent);
            }

            var grafcetStepPou = pou as GrafcetStepPou;
            if (grafcetStepPou != null)
            {
                return new StepPouIlCodeBuilder(pou.SectionNumber, grafcetStepPou.StepNumber);
            }

            var ucfbPou = pou as UserFunctionBlockPou;
            if (ucfbPou != null)
            {
                return new UserFunctionBlockPouIlCodeBuilder(ucfbPou.Name, ucfbPou.IsProtected);
            }

            var ucfPou = pou as UserFunctionPou;
            if (ucfPou != null)
            {
                return new UserFunctionPouIlCodeBuilder(ucfPou.Name, ucfPou.IsProtected);
            }

            // Used for MAST IL+LD sections and for the closing Grafcet step.
            return new PouIlCodeBuilder(pou.SectionNumber);
        }

        /// <summary>
        /// Gets the number of IL lines which will added.
        /// </summary>
        /// <returns>
        /// Returns the count of the IL lines which will added.
        /// </returns>
        private uint GetIlLinesCountToAdd()
        {
            Func<ProgramOrganizationUnits, int> selector =
                section =>
                    {
                        if (_grafcetStepSections.ContainsKey(section.Id))
                        {
                            // Raw instruction counts, blank and "LD" lines included, so any edit
                            // that changes the line count forces a recompile even when the
                            // translated output is unchanged.
                            return _grafcetStepSections[section.Id].CompiledInstructions.Sum(d => d.Value.Count);
                        }

                        if (_ilLadderSections.ContainsKey(section.Id))
                        {
                            return _ilLadderSections[section.Id].RungEntities.Sum(rung => rung.InstructionLines.Count);
                        }

                        return 0;
                    };

            // The cast assumes the total is never negative and fits in a uint.
            return (uint)_pouSectionsOrdering.Sum(selector);
        }

        /// <summary>
        /// Replaces the special instructions.
        /// </summary>
        /// <param name="projectDescriptor">The descriptor of the project.</param>
        /// <param name="allIlLines">All IL lines.</param>
        /// <returns>
        /// Returns the sanitized IL lines.
        /// </returns>
        private IEnumerable<string> ReplaceSpecialInstructions(ProjectDescriptor projectDescriptor, IEnumerable<string> allIlLines)
        {
            bool openIlMacro = false;
            List<string> ilLinesToConvert = new List<string>();
            List<string> rootIlLines = new List<string>();

            using (var validatorManager = new InstructionValidatorManager(projectDescriptor))
            {
                foreach (var code in allIlLines)
                {
                    string executionText = code;
                    if (code.StartsWith("MULTIOP", StringComparison.Ordinal))
                    {
                        // The first MULTIOP opens a macro, and lines up to the next MULTIOP are
                        // buffered instead of emitted. The second MULTIOP closes it, and the
                        // buffer is turned into a single expression line. For example, MULTIOP, A,
                        // B, MULTIOP becomes one line built from [MULTIOP, A, B, MULTIOP].
                        openIlMacro = ilLinesToConvert.Count == 0;
                        ilLinesToConvert.Add("MULTIOP");
                        if (openIlMacro)
                        {
                            continue;
                        }

                        var macro = new Builder(validatorManager, false);
                        executionText = macro.BuildExpression(ilLinesToConvert, false, null);
                        ilLinesToConvert.Clear();
                    }
                    else if (openIlMacro)
                    {
                        ilLinesToConvert.Add(code);
                        continue;
                    }

                    // A macro that builds to an empty string adds nothing to the output.
                    if (!string.IsNullOrEmpty(executionText))
                    {
                        rootIlLines.Add(executionText);
                    }
                }
            }

            return rootIlLines;
        }

        #endregion
    }
}

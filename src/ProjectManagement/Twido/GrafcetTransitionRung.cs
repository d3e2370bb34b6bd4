/*
 * Turns the text lines of one Grafcet transition into rung data: its row and column, the
 * instructions to keep, and the step numbers it activates or deactivates. The parse methods take a
 * list owned by the caller and remove lines from its front as they consume them. They stop at the
 * next line starting with TRANSITION or at the end of the list, which leaves the list positioned
 * for the next transition. ParseTransitionUserCode keeps every line and closes with ENDT.
 * ParseTransitionAutomaticCode sorts step jumps into activation and deactivation lists and keeps
 * only the other lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    public class GrafcetTransitionRung
    {
        /// <summary>
        /// Not anchored, so any line containing '#' matches; an optional D marks deactivation, and
        /// the digits give the step number.
        /// </summary>
        private static readonly Regex GrafcetStepActivationRegex =
            new Regex(@"\s*(#)(?<deactivate>D?)\s*(?<number>[0-9]*)\s*", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches lines holding AND followed by whitespace and a %X step reference; these are
        /// skipped at the start of automatic code.
        /// </summary>
        private static readonly Regex GrafcetAndJonctionRegex =
            new Regex(@"\s*(AND)\s+(%X[0-9]*)\s*", RegexOptions.IgnoreCase);

        private readonly Guid _grafcetPouId;
        private readonly GrafcetNodeStep _grafcetNodeStep;
        private readonly int _stepNumberCode;
        private int _row;
        private int _column;
        private readonly List<string> _rungInstructions;
        private readonly List<int> _stepsActivation;
        private readonly List<int> _stepsDeactivation;

        public Guid GrafcetPouId
        {
            get { return _grafcetPouId; }
        }
        public GrafcetNodeStep GrafcetNodeStep
        {
            get { return _grafcetNodeStep; }
        }
        public int StepNumberCode
        {
            get { return _stepNumberCode; }
        }
        public int Row
        {
            get { return _row; }
        }
        public int Column
        {
            get { return _column; }
        }
        public List<string> RungInstructions
        {
            get { return _rungInstructions; }
        }
        public List<int> StepsActivation
        {
            get { return _stepsActivation; }
        }
        public List<int> StepsDeactivation
        {
            get { return _stepsDeactivation; }
        }

        public bool AndForkOrAndJunctionManagement
        {
            // True with any deactivation or more than one activation; e.g. activations {4} alone
            // give false, while {4, 5} or a deactivation {3} give true.
            get { return _stepsDeactivation.Any() || _stepsActivation.Count > 1; }
        }

        public GrafcetTransitionRung(Guid grafcetPouId, GrafcetNodeStep grafcetNodeStep)
        {
            _grafcetPouId = grafcetPouId;
            _grafcetNodeStep = grafcetNodeStep;
            _stepNumberCode = grafcetNodeStep.StepIlLadderPou.StepNumber;
            _rungInstructions = new List<string>();
            _stepsActivation = new List<int>();
            _stepsDeactivation = new List<int>();
        }

        public void ParseTransitionPosition(string instruction)
        {
            // Expects exactly three space-separated tokens, with the row and column as the second
            // and third; e.g. tokens A, 2, 7 give row 2, column 7, and anything else throws.
            var splittedInstruction = instruction.Trim().Split(new []{" "}, StringSplitOptions.RemoveEmptyEntries);
            if (splittedInstruction.Count() != 3 ||
                !int.TryParse(splittedInstruction[1], out _row) ||
                !int.TryParse(splittedInstruction[2], out _column))
            {
                throw new InvalidOperationException("Impossible to parse transition row or column");
            }
        }

        /// <summary>
        /// Drops the current line. If the next line is a JMP to a %L label, that jump and the label
        /// line after it are dropped too, and false is returned when no label line follows the
        /// jump. Any other next line, or an empty list, gives true with nothing more removed.
        /// </summary>
        public bool ContinueParsing(List<string> instructions)
        {
            instructions.RemoveAt(0);
            if (instructions.Any())
            {
                var splittedInstruction = instructions.First().Trim().Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                if (splittedInstruction.Count() == 2 && splittedInstruction[0].Equals("JMP") && splittedInstruction[1].StartsWith("%L"))
                {
                    instructions.RemoveAt(0);
                    if (instructions.Any() && instructions.First().StartsWith("%L"))
                    {
                        instructions.RemoveAt(0);
                        return true;
                    }

                    return false;
                }
            }

            return true;
        }

        public void ParseTransitionUserCode(List<string> instructions)
        {
            var endTransition = false;
            while (!endTransition)
            {
                if (!instructions.Any() || instructions[0].StartsWith("TRANSITION"))
                {
                    endTransition = true;
                }
                else
                {
                    _rungInstructions.Add(instructions[0]);
                    instructions.RemoveAt(0);
                }
            }

            // ENDT is appended even when no user lines were copied.
            _rungInstructions.Add("ENDT");
        }

        public void ParseTransitionAutomaticCode(List<string> instructions)
        {
            // The first line is dropped unchecked, so the list must not be empty here or RemoveAt
            // throws.
            instructions.RemoveAt(0);

            while (instructions.Any() && GrafcetAndJonctionRegex.IsMatch(instructions[0]))
            {
                instructions.RemoveAt(0);
            }

            var endTransition = false;
            while (!endTransition)
            {
                if (!instructions.Any() || instructions[0].StartsWith("TRANSITION"))
                {
                    endTransition = true;
                }
                else
                {
                    CheckGrafcetStepActivationOrDeactivation(instructions[0]);
                    instructions.RemoveAt(0);
                }
            }
        }

        private void CheckGrafcetStepActivationOrDeactivation(string instruction)
        {
            var grafcetMatcher = GrafcetStepActivationRegex.Match(instruction);
            if (grafcetMatcher.Success)
            {
                int stepNumber;
                // A '#' with no digits fails TryParse, and the line is then neither recorded as a
                // step nor kept as an instruction.
                if (int.TryParse(grafcetMatcher.Groups["number"].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out stepNumber))
                {
                    // '#4' adds 4 to the activation list; '#D3' or '#d3' adds 3 to the
                    // deactivation list.
                    if (string.IsNullOrEmpty(grafcetMatcher.Groups["deactivate"].Value))
                    {
                        _stepsActivation.Add(stepNumber);
                    }
                    else
                    {
                        _stepsDeactivation.Add(stepNumber);
                    }
                }
            }
            else
            {
                _rungInstructions.Add(instruction);
            }
        }
    }
}

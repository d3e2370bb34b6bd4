// Stand-in for the compiler of the code generator (outside code that can't be had): it does not produce
// the controller's binary code, whose format no caller shows. It checks the IL the program hands it
// (known mnemonics, balanced brackets and parentheses, jump labels that exist) and returns the messages,
// each with its POU and line, plus the figures (lines, sizes, objects used) the program asks for later.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Helpers;

namespace Stubs.CodeGenerator
{
    /// <summary>
    /// One POU section of the IL handed to the compiler.
    /// </summary>
    public class IlSection
    {
        /// <summary>Creates the section.</summary>
        public IlSection(Guid pouId, int pouIndex, string name, bool isFast, IList<string> lines)
        {
            PouId = pouId;
            PouIndex = pouIndex;
            Name = name;
            IsFast = isFast;
            Lines = new List<string>(lines);
        }

        /// <summary>Gets the id of the POU.</summary>
        public Guid PouId { get; private set; }

        /// <summary>Gets the index of the section.</summary>
        public int PouIndex { get; private set; }

        /// <summary>Gets the name of the POU.</summary>
        public string Name { get; private set; }

        /// <summary>Gets whether the section belongs to the fast task.</summary>
        public bool IsFast { get; private set; }

        /// <summary>Gets the IL lines of the section.</summary>
        public List<string> Lines { get; private set; }
    }

    /// <summary>
    /// Checks IL code and measures it.
    /// </summary>
    public class IlCompiler
    {
        /// <summary>Lines the generated code puts ahead of each section (the program removes them from line numbers).</summary>
        public const int HeaderLines = 2;

        /// <summary>Id of the message for an unknown instruction.</summary>
        public const int UnknownInstructionId = 42000100;

        /// <summary>Id of the message for unbalanced parentheses or brackets.</summary>
        public const int UnbalancedId = 42000101;

        /// <summary>Id of the message for a jump to a label that doesn't exist.</summary>
        public const int UnknownLabelId = MessageHelper.UndefinedLabel;

        /// <summary>Id of the message for a call to a subroutine that doesn't exist.</summary>
        public const int UnknownSubroutineId = 42000102;

        /// <summary>Id of the message for a label defined twice.</summary>
        public const int DuplicateLabelId = 42000103;

        private static readonly HashSet<string> Mnemonics = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "LD", "LDN", "LDR", "LDF", "ST", "STN", "S", "R", "AND", "ANDN", "ANDR", "ANDF", "OR", "ORN", "ORR", "ORF",
            "XOR", "XORN", "XORR", "XORF", "NOT", "N", "MPS", "MRD", "MPP", "AND(", "ANDN(", "ANDR(", "ANDF(", "OR(",
            "ORN(", "ORR(", "ORF(", "XOR(", "XORN(", "XORR(", "XORF(", ")", "JMP", "JMPC", "JMPCN", "RET", "RETC",
            "RETCN", "END", "ENDC", "ENDCN", "CAL", "BLK", "END_BLK", "OUT_BLK", "IN", "CU", "CD", "U", "D", "NOP",
            "FOR", "ENDFOR", "IF", "ELSE", "ENDIF", "WHILE", "ENDWHILE", "REPEAT", "UNTIL", "BREAK", "CONTINUE"
        };

        private static readonly Regex LabelDefinition = new Regex(@"^\s*(%L\d+|SR\d+)\s*:", RegexOptions.IgnoreCase);
        private static readonly Regex JumpTarget = new Regex(@"^\s*JMPC?N?\s+(%L(\d+))", RegexOptions.IgnoreCase);
        private static readonly Regex SubroutineCall = new Regex(@"^\s*(SR\d+)\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex Address = new Regex(@"%(?<kind>[A-Z]+)(?<index>\d+)(\.\d+)*", RegexOptions.IgnoreCase);

        /// <summary>
        /// Checks the sections and returns their messages; an empty list means the code compiles.
        /// </summary>
        public List<CompilationError> Check(IList<IlSection> sections)
        {
            var errors = new List<CompilationError>();
            var labels = new Dictionary<string, IlSection>(StringComparer.OrdinalIgnoreCase);

            foreach (var section in sections)
            {
                for (int i = 0; i < section.Lines.Count; i++)
                {
                    var match = LabelDefinition.Match(section.Lines[i]);
                    if (match.Success)
                    {
                        string label = match.Groups[1].Value;
                        if (labels.ContainsKey(label))
                        {
                            errors.Add(Error(section, i, DuplicateLabelId, string.Format("Label {0} is defined more than once", label)));
                        }
                        else
                        {
                            labels.Add(label, section);
                        }
                    }
                }
            }

            foreach (var section in sections)
            {
                int depth = 0;
                for (int i = 0; i < section.Lines.Count; i++)
                {
                    string line = StripComment(section.Lines[i]);
                    line = LabelDefinition.Replace(line, string.Empty).Trim();
                    if (line.Length == 0 || IsGrafcetMarker(line))
                    {
                        continue;
                    }

                    if (Count(line, '[') != Count(line, ']'))
                    {
                        errors.Add(Error(section, i, UnbalancedId, string.Format("Unbalanced brackets in '{0}'", line)));
                        continue;
                    }

                    string mnemonic = line.StartsWith("[", StringComparison.Ordinal) ? "[" : line.Split(new[] { ' ', '\t' }, 2)[0];
                    if (mnemonic == "[")
                    {
                        continue;
                    }

                    var call = SubroutineCall.Match(line);
                    if (call.Success)
                    {
                        if (!labels.ContainsKey(call.Groups[1].Value))
                        {
                            errors.Add(Error(section, i, UnknownSubroutineId, string.Format("Subroutine {0} does not exist", call.Groups[1].Value)));
                        }

                        continue;
                    }

                    if (!Mnemonics.Contains(mnemonic))
                    {
                        errors.Add(Error(section, i, UnknownInstructionId, string.Format("Unknown instruction '{0}'", mnemonic)));
                        continue;
                    }

                    if (mnemonic.EndsWith("(", StringComparison.Ordinal))
                    {
                        depth++;
                    }
                    else if (mnemonic == ")")
                    {
                        depth--;
                        if (depth < 0)
                        {
                            errors.Add(Error(section, i, UnbalancedId, "')' without an opening parenthesis"));
                            depth = 0;
                        }
                    }

                    var jump = JumpTarget.Match(line);
                    if (jump.Success && !labels.ContainsKey(jump.Groups[1].Value))
                    {
                        errors.Add(Error(section, i, UnknownLabelId, MessageHelper.GetMessage(MessageHelper.UndefinedLabel, jump.Groups[2].Value)));
                    }
                }

                if (depth > 0)
                {
                    errors.Add(Error(section, section.Lines.Count - 1, UnbalancedId, string.Format("{0} parenthesis not closed in {1}", depth, section.Name)));
                }
            }

            return errors;
        }

        /// <summary>
        /// Counts the IL lines that hold an instruction.
        /// </summary>
        public static int CountInstructions(IEnumerable<IlSection> sections)
        {
            return sections.SelectMany(s => s.Lines).Count(l => StripComment(l).Trim().Length > 0);
        }

        /// <summary>
        /// Gets the size in bytes of the code of the sections.
        /// </summary>
        public static int CodeSize(IEnumerable<IlSection> sections)
        {
            return sections.SelectMany(s => s.Lines).Sum(l => Encoding.UTF8.GetByteCount(StripComment(l).Trim()));
        }

        /// <summary>
        /// Gets the distinct addresses of a kind (M, MW, KW, ...) the sections use.
        /// </summary>
        public static HashSet<string> UsedAddresses(IEnumerable<IlSection> sections, string kind)
        {
            var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in sections.SelectMany(s => s.Lines))
            {
                foreach (Match match in Address.Matches(StripComment(line)))
                {
                    if (string.Equals(match.Groups["kind"].Value, kind, StringComparison.OrdinalIgnoreCase))
                    {
                        used.Add(match.Value);
                    }
                }
            }

            return used;
        }

        /// <summary>
        /// Tells whether a single instruction line is valid on its own (used by online changes).
        /// </summary>
        public bool CheckLine(string line, out string message)
        {
            var section = new IlSection(Guid.Empty, 0, string.Empty, false, new[] { line });
            var errors = Check(new[] { section }).Where(e => e.ErrorId != UnknownLabelId && e.ErrorId != UnknownSubroutineId).ToList();
            message = errors.Count > 0 ? errors[0].Message : null;
            return errors.Count == 0;
        }

        private static CompilationError Error(IlSection section, int lineIndex, int id, string message)
        {
            return new CompilationError(id, ErrorLevel.Error, message)
            {
                PouId = section.PouId,
                PouIndex = section.PouIndex,
                Line = lineIndex + HeaderLines
            };
        }

        private static bool IsGrafcetMarker(string line)
        {
            return line.StartsWith("-*-", StringComparison.Ordinal) || line.StartsWith("=*=", StringComparison.Ordinal) || line.StartsWith("#", StringComparison.Ordinal);
        }

        private static string StripComment(string line)
        {
            if (line == null)
            {
                return string.Empty;
            }

            int start = line.IndexOf("(*", StringComparison.Ordinal);
            while (start >= 0)
            {
                int end = line.IndexOf("*)", start + 2, StringComparison.Ordinal);
                line = end < 0 ? line.Substring(0, start) : line.Remove(start, end + 2 - start);
                start = line.IndexOf("(*", StringComparison.Ordinal);
            }

            return line;
        }

        private static int Count(string text, char c)
        {
            return text.Count(x => x == c);
        }
    }
}

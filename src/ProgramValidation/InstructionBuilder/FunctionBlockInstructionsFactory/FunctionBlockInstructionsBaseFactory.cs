/*
 * Turns a function block's input and output names into two anchored regexes, plus one operator
 * entity per input and output. Subclasses assign Inputs, Outputs and the extension lists, then
 * call InvalidateAll to rebuild both regexes and add the entities. AddPart collects named
 * alternatives in _dictionary, MemorizeRegex moves them into _regexes, and GetRegexStr turns the
 * memorized sets into a pattern while recording group names in FormatName. The output pattern is
 * finished and _regexes cleared before the input pattern starts, so the two never mix.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;

    public abstract class FunctionBlockInstructionsBaseFactory : IFunctionBlockInstructionsBaseFactory
    {
        /// <summary>
        /// Passes baseAddress and loc through unchanged and fills Name with the upper-cased enum
        /// name. For example, "%C" with type Counter gives BaseAddress "%C" and Name "COUNTER".
        /// </summary>
        protected FunctionBlockInstructionsBaseFactory(ProgramElementTypes programElementType, string baseAddress, string loc)
            : this(programElementType, programElementType.ToString().ToUpperInvariant(), baseAddress, loc)
        {
        }

        protected FunctionBlockInstructionsBaseFactory(ProgramElementTypes programElementType, string name, string baseAddress, string loc)
        {
            this.ProgramElementType = programElementType;
            this.Name = name;
            this.BaseAddress = baseAddress;
            this.LocalizedTypeName = loc;
            this.FormatName = new List<string>();
            this.OperatorEntities = new List<IBaseOperatorEntity>();

            this._dictionary = new Dictionary<string, List<string>>();
            this._regexes = new List<Dictionary<string, List<string>>>();
        }

        public ProgramElementTypes ProgramElementType
        {
            get; private set;
        }

        public string Name
        {
            get; protected set;
        }

        public string LocalizedTypeName
        {
            get; private set;
        }

        public IList<string> FormatName
        {
            get; private set;
        }

        public List<IBaseOperatorEntity> OperatorEntities
        {
            get; private set;
        }

        public IList<string> Inputs
        {
            get; protected set;
        }

        public IList<string> Outputs
        {
            get; protected set;
        }

        public IList<string> ExtensionsWord
        {
            get; protected set;
        }

        public IList<string> ExtensionsDoubleWord
        {
            get; protected set;
        }

        public string BaseAddress
        {
            get; protected set;
        }

        /// <summary>
        /// Drops the leading character of BaseAddress, so "%HSC" gives "HSC"; null or empty gives
        /// an empty string.
        /// </summary>
        public string BaseAddressSuffix
        {
            get
            {
                if (string.IsNullOrEmpty(this.BaseAddress))
                {
                    return string.Empty;
                }

                return this.BaseAddress.Substring(1);
            }
        }

        /// <summary>
        /// Returns null when the block has no inputs; the output getter likewise returns null when
        /// there are no outputs.
        /// </summary>
        public Regex GetFunctionBlockInputRegex()
        {
            return this._functionBlockInputRegex;
        }

        public Regex GetFunctionBlockOutputRegex()
        {
            return this._functionBlockOutputRegex;
        }

        /// <summary>
        /// Subclasses call this after assigning Inputs and Outputs. Entities are appended to
        /// OperatorEntities, inputs before outputs.
        /// </summary>
        protected void InvalidateAll()
        {
            this.RebuildRegex();

            foreach (string input in this.Inputs)
            {
                this.OperatorEntities.Add(new FunctionBlockInputOperatorEntity(this.BaseAddress, input));
            }

            foreach (string output in this.Outputs)
            {
                this.OperatorEntities.Add(new FunctionBlockOutputOperatorEntity(this.BaseAddress, output));
            }
        }

        private void BuildRegexes()
        {
            // The Any checks matter, because AddPart given no names would call
            // StringBuilder.Remove at index -1 and throw.
            if (this.Outputs.Any())
            {
                this.BuildFunctionBlockOutputRegex();
                // Anchored so the whole text must match. For example, outputs D and E give
                // ^((?<v_Operator1>\s*LD\s\s*)(?<n_Operand1>\s*(?<IoName>D|E)\s*))$.
                this._functionBlockOutputRegex = new Regex(string.Format("^{0}$", this.GetRegexStr()));
            }
            else
            {
                this._functionBlockOutputRegex = null;
            }

            // Clears the memorized output parts so they are not joined into the input pattern.
            this._regexes.Clear();
            
            if (this.Inputs.Any())
            {
                this.BuildFunctionBlockInputRegex();
                this._functionBlockInputRegex = new Regex(string.Format("^{0}$", this.GetRegexStr()));
            }
            else
            {
                this._functionBlockInputRegex = null;
            }

            this._regexes.Clear();
        }

        private void BuildFunctionBlockInputRegex()
        {
            // Inputs match as a bare name with no operator. Longest names come first in the
            // alternation, so a name that begins another is tried after it.
            this.AddPart(UnaryOperand, this.Inputs.OrderByDescending(i => i.Length));

            this.MemorizeRegex();
        }

        private void BuildFunctionBlockOutputRegex()
        {
            // Outputs must be preceded by LD and whitespace, and AllowSpace also permits spaces
            // around it.
            this.AddPart(UnaryOperator, "LD\\s");
            this.AddPart(UnaryOperand, this.Outputs.OrderByDescending(i => i.Length));

            this.MemorizeRegex();
        }

        private void AddPart(string formatName, string rawText)
        {
           if (!this._dictionary.ContainsKey(formatName))
           {
              this._dictionary.Add(formatName, new List<string>());
           }

           this._dictionary[formatName].Add(AllowSpace(rawText));
        }

        private void AddPart(string formatName, IEnumerable<string> possibilities)
        {
           if (!this._dictionary.ContainsKey(formatName))
           {
              this._dictionary.Add(formatName, new List<string>());
           }

           StringBuilder sb = new StringBuilder();
           foreach (var p in possibilities)
           {
              sb.AppendFormat("{0}|", p);  
           }

           // Removes the trailing "|" left by the loop, so D|E| becomes D|E, then wraps the
           // alternation in an IoName capture group.
           sb.Remove(sb.Length - 1, 1);
           this._dictionary[formatName].Add(AllowSpace(string.Format("(?<{0}>{1})", IoName, sb.ToString())));
        }

        private void MemorizeRegex()
        {
            // Copies the dictionary before clearing it; the copy keeps the part lists, which Clear
            // does not empty.
            var dict = new Dictionary<string, List<string>>(this._dictionary);
            this._regexes.Add(dict);
            this._dictionary.Clear();
        }

        private string GetRegexStr()
        {
            // Each memorized part set becomes one alternative, joined with "|" inside one outer
            // group.
            var collection = this._regexes.Select(this.GetSubRegex);
            return $@"({string.Join("|", collection.Select(r => r.ToString(CultureInfo.InvariantCulture)))})";
        }

        private string GetSubRegex(Dictionary<string, List<string>> regex)
        {
           string result = string.Empty;
           foreach (var group in regex)
           {
              string formatName = group.Key;
              var possibilities = group.Value;

              // Records each group name once, so FormatName lists v_Operator1 and n_Operand1.
              // IoName sits inside the operand text and is not recorded.
              if (!this.FormatName.Contains(formatName))
              {
                 this.FormatName.Add(formatName);
              }

              // Each key becomes a named group of its alternatives joined by "|", and the groups
              // are concatenated in the dictionary's enumeration order.
              result += string.Format("(?<{0}>{1})", formatName, possibilities.Aggregate((i, j) => i + "|" + j));
           }

           return $@"{result}";
        }

        private void RebuildRegex()
        {
            this._regexes.Clear();
            this.BuildRegexes();
        }

        private static string AllowSpace(string rawInstruction)
        {
            return $@"\s*{rawInstruction}\s*";
        }

        public const string UnaryOperator = "v_Operator1";
        public const string UnaryOperand = "n_Operand1";
        public const string Delimiter = "|";

        public const string IoName = "IoName";

        /// <summary>
        /// Parts of the pattern currently being built, keyed by group name.
        /// </summary>
        private readonly Dictionary<string, List<string>> _dictionary;
        private readonly List<Dictionary<string, List<string>>> _regexes;

        private Regex _functionBlockInputRegex;
        private Regex _functionBlockOutputRegex;
    }
}

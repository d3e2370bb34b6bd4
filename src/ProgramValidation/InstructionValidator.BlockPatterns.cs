/*
 * Builds the lookup table that maps a function-block key such as "%TM_IN" or "%TM_OUT" to the
 * regular-expression syntaxes a block input or output reference must match. A fixed set of entries
 * is added first. Further entries are then generated from every block type the function-block
 * factory reports, using the visible pin names of a sample instance. Input keys accept a bare pin
 * name. Output keys accept "LD" followed by one whitespace character and a pin name. Each
 * pattern's named groups are registered on its syntax in the order they appear.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    public static partial class InstructionValidator
    {
        /// <summary>
        ///     Initializes the block patterns.
        /// </summary>
        private static Dictionary<string, List<RegularExpressionSyntax>> InitializeBlockPatterns()
        {
            // Keys must be unique because Dictionary.Add throws ArgumentException on a repeated
            // key; this includes a generated "{BaseAddress}_IN" or "_OUT" key that equals one of
            // the fixed keys below.
            var m_SyntaxDictionary = new Dictionary<string, List<RegularExpressionSyntax>>();

            // A new syntax object and a new list are created for every entry. The dictionary
            // stores references, so reusing one object would make earlier entries change along
            // with the later ones.
            RegularExpressionSyntax tmpSyntax = new RegularExpressionSyntax();
            List<RegularExpressionSyntax> tmpSyntaxArray = new List<RegularExpressionSyntax>();

            // Anchored at both ends, so the whole operand must be one listed pin; for "%FC_IN",
            // "R" matches with n_Operand1 = "R", while "RX" does not.
            tmpSyntax.SetSyntax("^(?<n_Operand1>(IN|R))$");
            // The group names passed to FormatNameListAdd are the named groups of the pattern just
            // set, added in the order they occur in it.
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%FC_IN", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            // "LD\\s" in C# source becomes the regex LD\s, which allows exactly one whitespace
            // character. "LD D" matches with v_Operator1 = "LD " and n_Operand1 = "D"; "LD  D"
            // with two spaces fails.
            tmpSyntax.SetSyntax("^(?<v_Operator1>LD\\s)(?<n_Operand1>(D))$");
            tmpSyntax.FormatNameListAdd("v_Operator1");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%FC_OUT", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            tmpSyntax.SetSyntax("^(?<n_Operand1>(IN|S))$");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%HSC_IN", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            // The pin alternatives here include multi-character names, so "LD TH1" matches with
            // n_Operand1 = "TH1".
            tmpSyntax.SetSyntax("^(?<v_Operator1>LD\\s)(?<n_Operand1>(F|U|TH0|TH1))$");
            tmpSyntax.FormatNameListAdd("v_Operator1");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%HSC_OUT", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            tmpSyntax.SetSyntax("^(?<n_Operand1>(IN|R))$");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%PLS_IN", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            tmpSyntax.SetSyntax("^(?<v_Operator1>LD\\s)(?<n_Operand1>(Q|D))$");
            tmpSyntax.FormatNameListAdd("v_Operator1");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%PLS_OUT", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            // Pin names can be whole words; "ENABLE" matches, and any prefix or longer string is
            // rejected by the anchors.
            tmpSyntax.SetSyntax("^(?<n_Operand1>(ENABLE|SYNC))$");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%FREQGEN_IN", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            tmpSyntax.SetSyntax("^(?<v_Operator1>LD\\s)(?<n_Operand1>(INFREQ|BUSY|ERROR))$");
            tmpSyntax.FormatNameListAdd("v_Operator1");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%FREQGEN_OUT", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            tmpSyntax.SetSyntax("^(?<n_Operand1>(IN))$");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%PWM_IN", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            // A single-alternative group still uses the same n_Operand1 name, so callers read
            // every input entry the same way.
            tmpSyntax.SetSyntax("^(?<n_Operand1>(R))$");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%MSG_IN", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            tmpSyntax.SetSyntax("^(?<v_Operator1>LD\\s)(?<n_Operand1>(D|E))$");
            tmpSyntax.FormatNameListAdd("v_Operator1");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%MSG_OUT", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            // Each key maps to a list that holds exactly one syntax, for the fixed entries and the
            // generated ones alike.
            tmpSyntax.SetSyntax("^(?<n_Operand1>(R|I|O))$");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%R_IN", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            tmpSyntax.SetSyntax("^(?<v_Operator1>LD\\s)(?<n_Operand1>(E|F))$");
            tmpSyntax.FormatNameListAdd("v_Operator1");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%R_OUT", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            // This is the same pattern as the "%SC_IN" entry further down, but the two entries are
            // separate objects.
            tmpSyntax.SetSyntax("^(?<n_Operand1>(R|CU|CD))$");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%SBR_IN", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            tmpSyntax.SetSyntax("^(?<n_Operand1>(R|U))$");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%DR_IN", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            tmpSyntax.SetSyntax("^(?<v_Operator1>LD\\s)(?<n_Operand1>(F))$");
            tmpSyntax.FormatNameListAdd("v_Operator1");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%DR_OUT", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            tmpSyntax.SetSyntax("^(?<n_Operand1>(R|CU|CD))$");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%SC_IN", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            tmpSyntax.SetSyntax("^(?<n_Operand1>(IN))$");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%TM_IN", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            tmpSyntax.SetSyntax("^(?<v_Operator1>LD\\s)(?<n_Operand1>(Q))$");
            tmpSyntax.FormatNameListAdd("v_Operator1");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%TM_OUT", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            // Four alternatives; "CU" and "CD" are whole two-letter names, so "C" alone does not
            // match.
            tmpSyntax.SetSyntax("^(?<n_Operand1>(R|S|CU|CD))$");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%C_IN", tmpSyntaxArray);

            tmpSyntax = new RegularExpressionSyntax();
            tmpSyntaxArray = new List<RegularExpressionSyntax>();
            // Every fixed output entry in this method uses the same two groups: v_Operator1 and
            // then n_Operand1.
            tmpSyntax.SetSyntax("^(?<v_Operator1>LD\\s)(?<n_Operand1>(E|D|F))$");
            tmpSyntax.FormatNameListAdd("v_Operator1");
            tmpSyntax.FormatNameListAdd("n_Operand1");
            tmpSyntaxArray.Add(tmpSyntax);
            m_SyntaxDictionary.Add("%C_OUT", tmpSyntaxArray);
            // A single variable is reused for the sample block of each factory type in turn; only
            // its Inputs, Outputs and BaseAddress are read.
            IFunctionBlock tmpFB;
            foreach (ProgramElementTypes item in FunctionBlockFactoryManager.Instance.FunctionBlockTypes)
            {
                // A sample instance is created for every type listed by the factory, because the
                // pin lists and the base address come from that instance.
                tmpFB = FunctionBlockFactoryManager.Instance.CreateSingle(item);
                // A block with no inputs gets no "_IN" entry. This guard also ensures that at
                // least one "|" has been appended before the Remove call below.
                if (tmpFB.Inputs.Count > 0)
                {
                    tmpSyntax = new RegularExpressionSyntax();
                    tmpSyntaxArray = new List<RegularExpressionSyntax>();
                    StringBuilder variables = new StringBuilder();
                    variables.Append("^(?<n_Operand1>(");
                    foreach (IFunctionBlockElement i in tmpFB.Inputs)
                        variables.AppendFormat("{0}|{1}|", i.VisibleName, i.VisibleName.ToUpperInvariant());
                    // This drops the trailing "|". For example, "^(?<n_Operand1>(Enable|ENABLE|"
                    // becomes "^(?<n_Operand1>(Enable|ENABLE", and the next line closes it to
                    // "^(?<n_Operand1>(Enable|ENABLE))$". If a name is already upper case, the
                    // same alternative simply appears twice.
                    variables.Remove(variables.Length - 1, 1);
                    variables.Append("))$");
                    tmpSyntax.SetSyntax(variables.ToString());
                    tmpSyntax.FormatNameListAdd("n_Operand1");
                    tmpSyntaxArray.Add(tmpSyntax);
                    // The key is the block's BaseAddress plus "_IN". A base address of "%X" would
                    // give the key "%X_IN".
                    m_SyntaxDictionary.Add(String.Format("{0}_IN", tmpFB.BaseAddress), tmpSyntaxArray);
                }

                // Output entries are handled independently of input entries, so a block can get an
                // "_OUT" entry without an "_IN" entry, or the reverse.
                if (tmpFB.Outputs.Count > 0)
                {
                    tmpSyntax = new RegularExpressionSyntax();
                    tmpSyntaxArray = new List<RegularExpressionSyntax>();
                    StringBuilder variables = new StringBuilder();
                    // The generated output pattern begins with the same "LD" plus one whitespace
                    // prefix as the fixed output entries, so both kinds yield the same group
                    // names.
                    variables.Append("^(?<v_Operator1>LD\\s)(?<n_Operand1>(");
                    foreach (IFunctionBlockElement o in tmpFB.Outputs)
                        variables.AppendFormat("{0}|{1}|", o.VisibleName, o.VisibleName.ToUpperInvariant());
                    // This is safe because the Outputs.Count > 0 guard above ensures at least one
                    // "name|NAME|" pair was appended.
                    variables.Remove(variables.Length - 1, 1);
                    variables.Append("))$");
                    tmpSyntax.SetSyntax(variables.ToString());
                    tmpSyntax.FormatNameListAdd("v_Operator1");
                    tmpSyntax.FormatNameListAdd("n_Operand1");
                    tmpSyntaxArray.Add(tmpSyntax);
                    // If this generated key equals a fixed key or another type's key, Add throws
                    // and the table is not returned.
                    m_SyntaxDictionary.Add(String.Format("{0}_OUT", tmpFB.BaseAddress), tmpSyntaxArray);
                }
            }
            // A new dictionary is built on every call. Each key holds one syntax: fixed entries
            // first, then the generated entries in the order the factory lists its types.
            return m_SyntaxDictionary;
        }
    }
}

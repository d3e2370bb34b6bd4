/*
 * Builds an ordered list of regular-expression rules, each recognising one whole instruction-list
 * line whose operands may be addresses such as %MW10 or symbols such as Motor_1.Q. For each
 * instruction shape a new RegularExpressionSyntax is created, given an anchored pattern through
 * SetSyntax, told its named capture groups through FormatNameListAdd, and appended to a local list
 * that is returned at the end. Most rules splice in the shared symbol pattern and operand lists
 * from InstructionConstants. Nothing outlives a call: each invocation builds new rule objects and
 * a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    public static partial class InstructionValidator
    {
        /// <summary>
        /// Returns the rules in exactly the order they are added below, with no sorting or
        /// de-duplication. Several shapes overlap: a purely symbolic line such as [A:=B] fits many
        /// of the assignment rules, because a symbol is allowed on both sides of most of them.
        /// Which rule applies to such a line therefore depends on how the caller walks the returned
        /// sequence. Each call allocates fresh objects, so two calls share nothing.
        /// </summary>
        private static IEnumerable<RegularExpressionSyntax> InitializeSymbolPatterns()
        {
            // Insertion order into this list is the order callers see; moving an Add call changes
            // which rule comes first for lines that several rules accept.
            List<RegularExpressionSyntax> syntaxList = new List<RegularExpressionSyntax>();

            //Symbol name, optionally followed by a member or an index
            const string symbol = "([\\p{L}]{1}([\\p{L}0-9_]*)?([\\.:][\\p{L}0-9_]+|[\\[][\\p{L}0-9_]+[\\]])?)?";
            // The symbol pattern takes one Unicode letter (\p{L}), then letters, digits or
            // underscores, then at most one suffix: a member after '.' or ':', as in Timer1.Q, or
            // a bracketed index, as in Tbl[3]. Its outer group ends in '?', so it can also match
            // zero characters. Because the first character must be a letter, a %-address or a
            // number never fits it, which keeps symbols apart from the address alternatives.
            // symbolGroup wraps the same text in one more capturing group so it sits as a single
            // alternative inside the operand lists.
            const string symbolGroup = "(" + symbol + ")";

            #region AND( and OR(

            // The eight AND(/OR( rules that follow differ only in their literal opening text. Each
            // needs exactly one whitespace character after that text and then a symbol, so 'AND(
            // Start' fits this rule while 'AND(Start' does not. The bracketed comparison form
            // 'AND([...]' is handled by the and2ReSyntax rule further down.
            RegularExpressionSyntax andFirstReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for AND( Symbol
            //Group 1 -> AND( , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            andFirstReSyntax.SetSyntax("^(?<v_Operator1_Symbol>AND\\(\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            // The two names are registered in the same left-to-right order in which their groups
            // appear in the pattern.
            andFirstReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            andFirstReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(andFirstReSyntax);

            // The modifier letter must sit directly after the parenthesis. 'AND( N' with the space
            // first is read by the previous rule instead: 'AND\(\s' consumes 'AND( ' and N alone
            // is a valid symbol.
            RegularExpressionSyntax andN1ReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for AND(N Symbol
            //Group 1 -> AND(N, which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            andN1ReSyntax.SetSyntax("^(?<v_Operator1_Symbol>AND\\(N\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            andN1ReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            andN1ReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(andN1ReSyntax);

            // Keeping each modifier as its own rule gives each one its own operator text in
            // v_Operator1_Symbol. For 'AND(R Edge', that group holds 'AND(R ' and the symbol group
            // holds 'Edge'.
            RegularExpressionSyntax andR1ReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for AND(R Symbol
            //Group 1 -> AND(R, which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            andR1ReSyntax.SetSyntax("^(?<v_Operator1_Symbol>AND\\(R\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            andR1ReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            andR1ReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(andR1ReSyntax);

            // The \s sits inside the operator group, so the captured operator includes its
            // trailing space. For 'AND(F Pulse' the two groups are 'AND(F ' and 'Pulse'.
            RegularExpressionSyntax andF1ReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for AND(F Symbol
            //Group 1 -> AND(F, which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            andF1ReSyntax.SetSyntax("^(?<v_Operator1_Symbol>AND\\(F\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            andF1ReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            andF1ReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(andF1ReSyntax);

            // The OR( rules mirror the AND( ones. 'OR (X' fits neither this rule nor the plain OR
            // rule. Here the parenthesis must follow OR immediately. The plain OR rule, after its
            // whitespace, needs a symbol, and '(' cannot start one.
            RegularExpressionSyntax orFirstReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for OR( Symbol
            //Group 1 -> OR( , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            orFirstReSyntax.SetSyntax("^(?<v_Operator1_Symbol>OR\\(\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            orFirstReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            orFirstReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(orFirstReSyntax);

            // 'OR(N X' traces as OR, '(', 'N', one whitespace character, then the symbol X. A tab
            // in place of the space is accepted as well, because \s matches any single whitespace
            // character.
            RegularExpressionSyntax orN1ReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for OR(N Symbol
            //Group 1 -> OR(N, which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            orN1ReSyntax.SetSyntax("^(?<v_Operator1_Symbol>OR\\(N\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            orN1ReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            orN1ReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(orN1ReSyntax);

            // The symbol after these openers may carry one member or one index, so 'OR(R
            // Valve.Open' and 'OR(R Tbl[2]' both match. Two suffixes, as in 'A.B.C', do not.
            RegularExpressionSyntax orR1ReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for OR(R Symbol
            //Group 1 -> OR(R, which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            orR1ReSyntax.SetSyntax("^(?<v_Operator1_Symbol>OR\\(R\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            orR1ReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            orR1ReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(orR1ReSyntax);

            RegularExpressionSyntax orF1ReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for OR(F Symbol
            //Group 1 -> OR(F, which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            orF1ReSyntax.SetSyntax("^(?<v_Operator1_Symbol>OR\\(F\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            orF1ReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            orF1ReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(orF1ReSyntax);

            // Compares two word operands in brackets that follow 'AND(' or 'OR(' directly, with no
            // whitespace anywhere. The left side takes direct word addresses, the
            // FunctionBlockWords list or a symbol. The right side also accepts indexed words such
            // as %MW2[%MW3], signed integers, and hex written #FF or 16#FF. Trace 'OR([%MW1>=10]':
            // the operator alternation first takes '>'. The right operand then faces '=10' and no
            // alternative leads on to the closing bracket, so the engine backtracks and takes
            // '>='.
            RegularExpressionSyntax and2ReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for AND( or OR( [Operand <Compare Operators> Operand ]
            //Group 1 -> AND( or OR(, which should be highlighted
            //Group 2 -> `[`, which should be highlighted
            //Group 3 -> Operand, which should be highlighted if key word
            //Group 4 -> Operator, which should be highlighted
            //Group 5 -> Operand, which should be highlighted if key word
            //Group 6 -> `]`, which should be highlighted
            and2ReSyntax.SetSyntax("^(?<v_Operator1>(AND|OR)\\()(?<s_OpenBrace>\\[)(?<s_Operand1>(%MW(\\d+)|%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%SW(\\d+)|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<s_Operator2>(>|>=|<|<=|=|<>))(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%SW(\\d+)|%MW(\\d+)\\[%MW(\\d+)]|%KW(\\d+)\\[%MW(\\d+)]|-?\\d+|(16)?#[0-9a-fA-F]+|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<n_CloseBrace>])$");
            // Six names, one for each named group, in pattern order; the unnamed inner groups such
            // as (\d+) are not registered.
            and2ReSyntax.FormatNameListAdd("v_Operator1");
            and2ReSyntax.FormatNameListAdd("s_OpenBrace");
            and2ReSyntax.FormatNameListAdd("s_Operand1");
            and2ReSyntax.FormatNameListAdd("s_Operator2");
            and2ReSyntax.FormatNameListAdd("s_Operand2");
            and2ReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(and2ReSyntax);

            #endregion            

            #region LD

            // An operand that starts with % or a digit can never satisfy this rule, because a
            // symbol must begin with a letter. 'LD %I0.1' and 'LD 1' therefore fall through to the
            // address rule added next.
            RegularExpressionSyntax ldSymbolReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for LD symbol
            //Group 1 -> LD , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            ldSymbolReSyntax.SetSyntax("^(?<v_Operator1_Symbol>LD\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            ldSymbolReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            ldSymbolReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(ldSymbolReSyntax);

            // One pattern made of many ^...$ branches, all reusing the names v_Operator1 and
            // n_Operand1. .NET allows one group name in several alternatives, and whichever branch
            // matches fills it. Each branch carries its own anchors because alternation binds
            // loosest: without them, '^A|B$' would tie A only to the start and B only to the end.
            RegularExpressionSyntax ldReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for LD
            //Group 1 -> LD, which should be highlighted
            //Group 2 -> Operand value, which should be highlighted            
            ldReSyntax.SetSyntax("^(?<v_Operator1>LD\\s)(?<n_Operand1>[01])$|^(?<v_Operator1>LD\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|^(?<v_Operator1>LD\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|^(?<v_Operator1>LD\\s)(?<n_Operand1>%(QN(\\d+\\.\\d+\\.\\d+)))$|^(?<v_Operator1>LD\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))$|^(?<v_Operator1>LD\\s)(?<n_Operand1>%([M](\\d+)))$|^(?<v_Operator1>LD\\s)(?<n_Operand1>%([S](\\d+)))$|^(?<v_Operator1>LD\\s)(?<n_Operand1>%([X]\\d+))$|^(?<v_Operator1>LD\\s)(?<n_Operand1>" + InstructionConstants.FunctionBlockOutputs + ")$|^(?<v_Operator1>LD\\s)(?<n_Operand1>(%MW(\\d+):X(\\d+)|%SW(\\d+):X(\\d+)|%KW(\\d+):X(\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IWE(\\d+):X(\\d+)|%QWE(\\d+):X(\\d+)|%QWM(\\d+):X(\\d+)|%IWM(\\d+):X(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IWNS(\\d+):X(\\d+)))$");
            ldReSyntax.FormatNameListAdd("v_Operator1");
            ldReSyntax.FormatNameListAdd("n_Operand1");
            syntaxList.Add(ldReSyntax);

            #endregion

            #region LDN

            // Within this list LDN, LDR and LDF appear only with a symbol operand. No other rule
            // begins with these mnemonics followed by a direct address.
            RegularExpressionSyntax ldNReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for LDN symbol
            //Group 1 -> LDN , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            ldNReSyntax.SetSyntax("^(?<v_Operator1_Symbol>LDN\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            ldNReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            ldNReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(ldNReSyntax);

            #endregion

            #region LDR

            // 'LDR X' and 'LD RX' differ only in where the whitespace sits. The LD symbol rule
            // reads 'LD RX' with the symbol RX. 'LDR X' fails there because the character after LD
            // is 'R', not whitespace, so it fits only here.
            RegularExpressionSyntax ldRReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for LDR symbol
            //Group 1 -> LDR , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            ldRReSyntax.SetSyntax("^(?<v_Operator1_Symbol>LDR\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            ldRReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            ldRReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(ldRReSyntax);

            #endregion

            #region LDF

            // \s matches exactly one character and a symbol cannot begin with whitespace, so 'LDF
            // X' with two spaces is rejected.
            RegularExpressionSyntax ldFReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for LDF symbol
            //Group 1 -> LDF , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            ldFReSyntax.SetSyntax("^(?<v_Operator1_Symbol>LDF\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            ldFReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            ldFReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(ldFReSyntax);

            #endregion

            #region ANDN

            // ANDN, ANDR, ANDF and AND are separate rules. 'ANDN X' cannot be taken by the plain
            // AND rule, because that rule needs whitespace right after the three letters AND.
            RegularExpressionSyntax ndNReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for ANDN symbol
            //Group 1 -> ANDN , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            ndNReSyntax.SetSyntax("^(?<v_Operator1_Symbol>ANDN\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            ndNReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            ndNReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(ndNReSyntax);

            #endregion

            #region ANDR

            // For 'ANDR Sensor' the operator group holds 'ANDR ' and the operand group holds
            // 'Sensor'. The single-letter modifier is part of the fixed text, not a captured group
            // of its own.
            RegularExpressionSyntax andRReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for ANDR symbol
            //Group 1 -> ANDR , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            andRReSyntax.SetSyntax("^(?<v_Operator1_Symbol>ANDR\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            andRReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            andRReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(andRReSyntax);

            #endregion

            #region ANDF

            // After the first letter a symbol may contain digits and underscores, so 'ANDF
            // Input_2' matches. 'ANDF 2Input' does not, because its first character is a digit.
            RegularExpressionSyntax andFReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for ANDF symbol
            //Group 1 -> ANDF , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            andFReSyntax.SetSyntax("^(?<v_Operator1_Symbol>ANDF\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            andFReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            andFReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(andFReSyntax);


            #endregion

            #region AND

            // 'AND [%MW1>5]' with a space does not fit here, since '[' cannot start a symbol. The
            // bracketed comparison rule further down needs '[' directly after AND, so that
            // spelling fits neither.
            RegularExpressionSyntax andReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for AND symbol
            //Group 1 -> AND , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            andReSyntax.SetSyntax("^(?<v_Operator1_Symbol>AND\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            andReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            andReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(andReSyntax);

            #endregion

            #region ORN

            // The OR family repeats the AND family with ORN, ORR, ORF and OR. As with AND, the
            // plain OR rule cannot absorb the modified forms, because it needs whitespace right
            // after the two letters.
            RegularExpressionSyntax ornReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for ORN symbol
            //Group 1 -> ORN , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            ornReSyntax.SetSyntax("^(?<v_Operator1_Symbol>ORN\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            ornReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            ornReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(ornReSyntax);


            #endregion

            #region ORR

            // 'ORR X' and 'OR RX' are told apart by the position of the whitespace, exactly as
            // with LDR and LD.
            RegularExpressionSyntax orrReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for ORR symbol
            //Group 1 -> ORR , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            orrReSyntax.SetSyntax("^(?<v_Operator1_Symbol>ORR\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            orrReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            orrReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(orrReSyntax);

            #endregion

            #region ORF

            RegularExpressionSyntax orfReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for ORF symbol
            //Group 1 -> ORF , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            orfReSyntax.SetSyntax("^(?<v_Operator1_Symbol>ORF\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            orfReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            orfReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(orfReSyntax);

            #endregion

            #region OR

            // 'OR Flag' is accepted, but 'OR' followed by a bracketed comparison is not taken
            // here; that form needs the LD/AND/OR comparison rule, with no space before '['.
            RegularExpressionSyntax orReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for OR symbol
            //Group 1 -> OR , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            orReSyntax.SetSyntax("^(?<v_Operator1_Symbol>OR\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            orReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            orReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(orReSyntax);


            #endregion

            #region XORR

            // XORR, XORN, XORF and XOR share one template in which only the literal before \s
            // changes. For 'XORN Flag', 'XORN\s' takes 'XORN ' and Flag is the symbol. 'XOR NFlag'
            // instead fits the plain XOR rule, with NFlag as the symbol.
            RegularExpressionSyntax xorrReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for XORR symbol
            //Group 1 -> XORR , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            xorrReSyntax.SetSyntax("^(?<v_Operator1_Symbol>XORR\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            xorrReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            xorrReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(xorrReSyntax);

            #endregion

            #region XORN

            RegularExpressionSyntax xornReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for XORN symbol
            //Group 1 -> XORN , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            xornReSyntax.SetSyntax("^(?<v_Operator1_Symbol>XORN\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            xornReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            xornReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(xornReSyntax);

            #endregion

            #region XORF

            RegularExpressionSyntax xorfReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for XORF symbol
            //Group 1 -> XORF , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            xorfReSyntax.SetSyntax("^(?<v_Operator1_Symbol>XORF\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            xorfReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            xorfReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(xorfReSyntax);

            #endregion

            #region XOR

            RegularExpressionSyntax xorReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for XOR symbol
            //Group 1 -> XOR , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            xorReSyntax.SetSyntax("^(?<v_Operator1_Symbol>XOR\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            xorReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            xorReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(xorReSyntax);

            #endregion

            #region ST

            // The symbol may be a member, such as Out.Q, because the '.' suffix belongs to the
            // symbol pattern itself. Within this list ST and STN appear only with a symbol
            // operand.
            RegularExpressionSyntax stReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for ST symbol
            //Group 1 -> ST , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            stReSyntax.SetSyntax("^(?<v_Operator1_Symbol>ST\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            stReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            stReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(stReSyntax);

            #endregion

            #region STN

            RegularExpressionSyntax stnReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for STN symbol
            //Group 1 -> STN , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            stnReSyntax.SetSyntax("^(?<v_Operator1_Symbol>STN\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            stnReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            stnReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(stnReSyntax);

            #endregion

            #region S

            // S and R are single letters followed by whitespace, so 'S Lamp' and 'R Lamp' match.
            // 'ST Lamp' cannot fit the S rule: after 'S' comes 'T', which is not whitespace.
            RegularExpressionSyntax sReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for S symbol
            //Group 1 -> S , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            sReSyntax.SetSyntax("^(?<v_Operator1_Symbol>S\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            sReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            sReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(sReSyntax);

            #endregion

            #region R

            RegularExpressionSyntax rReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for R symbol
            //Group 1 -> R , which should be highlighted
            //Group 2 -> Symbol, which should be highlighted
            rReSyntax.SetSyntax("^(?<v_Operator1_Symbol>R\\s)(?<n_Operand1_Symbol>" + symbol + ")$");
            rReSyntax.FormatNameListAdd("v_Operator1_Symbol");
            rReSyntax.FormatNameListAdd("n_Operand1_Symbol");
            syntaxList.Add(rReSyntax);

            #endregion

            #region Logical Word Operations

            // The destination is one of %MW, %QW, %QWE, %QWM, %SW or a symbol. Both right-hand
            // operands share one list that adds signed integers, hex and a two-character string in
            // double quotes. Example '[%MW0:=%MW1AND16#00FF]': %MW1 is the first operand, AND the
            // operator, 16#00FF the hex constant. No spaces are allowed between the parts.
            RegularExpressionSyntax logicalWordReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [operand := operand AND,OR,XOR operand]
            logicalWordReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%SW(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%MW(\\d+)|%SW(\\d+)|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"|-?\\d+|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<s_Operator2>(AND|OR|XOR))(?<s_Operand3>(%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%MW(\\d+)|%SW(\\d+)|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"|-?\\d+|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<n_CloseBrace>])$");
            // Backtracking splits glued symbols. In '[X:=AANDB]' the symbol first grabs 'AANDB'.
            // The operator then finds nothing, so the symbol is shortened step by step until it is
            // 'A'. At that point 'AND' matches the operator and 'B' becomes the third operand.
            logicalWordReSyntax.FormatNameListAdd("s_OpenBrace");
            logicalWordReSyntax.FormatNameListAdd("s_Operand1");
            logicalWordReSyntax.FormatNameListAdd("s_Operator1");
            logicalWordReSyntax.FormatNameListAdd("s_Operand2");
            logicalWordReSyntax.FormatNameListAdd("s_Operator2");
            logicalWordReSyntax.FormatNameListAdd("s_Operand3");
            logicalWordReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(logicalWordReSyntax);

            #endregion

            #region Negation Second Expression

            // The destination list here also admits FunctionBlockWords, unlike the SQRT word rule
            // further down. NOT must be followed directly by '(' with no space. In
            // '[%MW5:=NOT(%MW6)]', s_Operand1 holds %MW5 and s_Operand2 holds %MW6. The argument
            // list offers no numeric or string constants.
            RegularExpressionSyntax negationSecondReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [symbol := NOT(symbol)]
            negationSecondReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%SW(\\d+)|" + symbolGroup + "|" + InstructionConstants.FunctionBlockWords + "))(?<s_Operator1>:=)(?<s_Operator2>NOT)(?<s_OpenBrace2>\\()(?<s_Operand2>(%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%MW(\\d+)|%SW(\\d+)|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            negationSecondReSyntax.FormatNameListAdd("s_OpenBrace1");
            negationSecondReSyntax.FormatNameListAdd("s_Operand1");
            negationSecondReSyntax.FormatNameListAdd("s_Operator1");
            negationSecondReSyntax.FormatNameListAdd("s_Operator2");
            negationSecondReSyntax.FormatNameListAdd("s_OpenBrace2");
            negationSecondReSyntax.FormatNameListAdd("s_Operand2");
            negationSecondReSyntax.FormatNameListAdd("s_CloseBrace2");
            negationSecondReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(negationSecondReSyntax);

            #endregion

            #region Arithmetic Third Expresiion

            // The operators are +, -, *, / and REM, with + and * escaped because the regex engine
            // treats them as quantifiers. A '-' can serve as both operator and sign:
            // '[%MW0:=%MW1--5]' takes the first '-' as the operator and '-5' as the signed
            // integer. '[%MW0:=5-3]' reads 5, '-', 3.
            RegularExpressionSyntax arithmeticThirdReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [symbol := symbol +,-,*,/,REM symbol]
            arithmeticThirdReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%SW(\\d+)|" + symbolGroup + "|" + InstructionConstants.FunctionBlockWords + "))(?<s_Operator1>:=)(?<s_Operand2>(%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%MW(\\d+)|%SW(\\d+)|-?\\d+|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<s_Operator2>(\\+|-|\\*|/|REM))(?<s_Operand3>(%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%MW(\\d+)|%SW(\\d+)|-?\\d+|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<n_CloseBrace>])$");
            arithmeticThirdReSyntax.FormatNameListAdd("s_OpenBrace");
            arithmeticThirdReSyntax.FormatNameListAdd("s_Operand1");
            arithmeticThirdReSyntax.FormatNameListAdd("s_Operator1");
            arithmeticThirdReSyntax.FormatNameListAdd("s_Operand2");
            arithmeticThirdReSyntax.FormatNameListAdd("s_Operator2");
            arithmeticThirdReSyntax.FormatNameListAdd("s_Operand3");
            arithmeticThirdReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(arithmeticThirdReSyntax);

            #endregion

            #region Double Integer MD ,KD arithmetic

            // Double-word arithmetic draws on %MD, %KD (right side only), integers, hex, symbols
            // and FunctionBlockDoubleWords. No %MW-style word address appears in any of its three
            // operand lists. '[%MD0:=%KD2*16#10]' traces as %MD0, %KD2, '*' and the hex constant.
            RegularExpressionSyntax doubleIntegerReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MD := MD or KD +,-,*,/,REM MD or KD]
            doubleIntegerReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MD(\\d+)|" + symbolGroup + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<s_Operator1>:=)(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)|(16)?#[0-9a-fA-F]+|-?\\d+|" + symbolGroup + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<s_Operator2>(\\+|-|\\*|/|REM))(?<s_Operand3>(%MD(\\d+)|%KD(\\d+)|(16)?#[0-9a-fA-F]+|-?\\d+|" + symbolGroup + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<n_CloseBrace>])$");
            doubleIntegerReSyntax.FormatNameListAdd("s_OpenBrace");
            doubleIntegerReSyntax.FormatNameListAdd("s_Operand1");
            doubleIntegerReSyntax.FormatNameListAdd("s_Operator1");
            doubleIntegerReSyntax.FormatNameListAdd("s_Operand2");
            doubleIntegerReSyntax.FormatNameListAdd("s_Operator2");
            doubleIntegerReSyntax.FormatNameListAdd("s_Operand3");
            doubleIntegerReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(doubleIntegerReSyntax);

            #endregion

            #region Arithmetic Second Set

            // INC and DEC are followed directly by their single operand: '[INC%MW3]' matches,
            // while '[INC %MW3]' does not. Word and double-word targets are both accepted here,
            // including %MD and both function-block lists.
            RegularExpressionSyntax arithmeticSecondReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [INC or DEC Symbol]          
            //Group 1 -> `[`, which should be highlighted
            //Group 2 -> INC or DEC, which should be highlighted
            //Group 3 -> Symbol, which should be highlighted if key word
            //Group 4 -> `]`, which should be highlighted            
            arithmeticSecondReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operator1>(INC|DEC))(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%SW(\\d+)|%MD(\\d+)|" + symbolGroup + "|" + InstructionConstants.FunctionBlockWords + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<n_CloseBrace>])$");
            arithmeticSecondReSyntax.FormatNameListAdd("s_OpenBrace");
            arithmeticSecondReSyntax.FormatNameListAdd("s_Operator1");
            arithmeticSecondReSyntax.FormatNameListAdd("s_Operand1");            
            arithmeticSecondReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(arithmeticSecondReSyntax);

            #endregion

            #region Root

            // Word square root. The destination is a writable word address or a symbol, with no
            // function-block words on the left. The argument uses the same wide list as the word
            // arithmetic rule, including literals and two-character strings, e.g.
            // '[%MW0:=SQRT(%KW1)]'.
            RegularExpressionSyntax rootReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [operand := SQRT( operand ) ]
            rootReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%SW(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>SQRT)(?<s_OpenBrace2>\\()(?<s_Operand2>(%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%MW(\\d+)|%SW(\\d+)|-?\\d+|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            rootReSyntax.FormatNameListAdd("s_OpenBrace1");
            rootReSyntax.FormatNameListAdd("s_Operand1");
            rootReSyntax.FormatNameListAdd("s_Operator1");
            rootReSyntax.FormatNameListAdd("s_Operator2");
            rootReSyntax.FormatNameListAdd("s_OpenBrace2");
            rootReSyntax.FormatNameListAdd("s_Operand2");
            rootReSyntax.FormatNameListAdd("s_CloseBrace2");
            rootReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(rootReSyntax);

            #endregion

            #region Double Integer MD with functions

            // SQRT and ABS on double words. The destination is only %MD or a symbol. The argument
            // also takes %KD, hex, integers and FunctionBlockDoubleWords. Within this list ABS
            // appears only here and in the real-number function rule.
            RegularExpressionSyntax doubleIntegerSignedReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MD := SQRT( MD or KD ) or ABS( MD or KD )]   
            doubleIntegerSignedReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MD(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>(SQRT|ABS))(?<s_OpenBrace2>\\()(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)|(16)?#[0-9a-fA-F]+|-?\\d+|" + InstructionConstants.FunctionBlockDoubleWords + "|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            doubleIntegerSignedReSyntax.FormatNameListAdd("s_OpenBrace1");
            doubleIntegerSignedReSyntax.FormatNameListAdd("s_Operand1");
            doubleIntegerSignedReSyntax.FormatNameListAdd("s_Operator1");
            doubleIntegerSignedReSyntax.FormatNameListAdd("s_Operator2");
            doubleIntegerSignedReSyntax.FormatNameListAdd("s_OpenBrace2");
            doubleIntegerSignedReSyntax.FormatNameListAdd("s_Operand2");
            doubleIntegerSignedReSyntax.FormatNameListAdd("s_CloseBrace2");
            doubleIntegerSignedReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(doubleIntegerSignedReSyntax);

            #endregion

            #region Real Number MF, KF with multiple expressions

            // Real operands are %MF, %KF (right side only), symbols, or literals matched by
            // -?\d+(\.|,)?\d*([eE][-+]?\d+)?. That literal pattern accepts '3', '3.', '2,5' and
            // '-1.5e-3', but not '.5', because at least one digit must come before the separator.
            // REM is not among the real operators.
            RegularExpressionSyntax realNumberWithMultiReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MF := MF or KF +,-,*,/ MF or KF]
            realNumberWithMultiReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MF(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|-?\\d+(\\.|,)?\\d*([eE][\\-\\+]?\\d+)?|" + symbolGroup + "))(?<s_Operator2>(\\+|-|\\*|/))(?<s_Operand3>(%MF(\\d+)|%KF(\\d+)|-?\\d+(\\.|,)?\\d*([eE][\\-\\+]?\\d+)?|" + symbolGroup + "))(?<n_CloseBrace>])$");
            realNumberWithMultiReSyntax.FormatNameListAdd("s_OpenBrace");
            realNumberWithMultiReSyntax.FormatNameListAdd("s_Operand1");
            realNumberWithMultiReSyntax.FormatNameListAdd("s_Operator1");
            realNumberWithMultiReSyntax.FormatNameListAdd("s_Operand2");
            realNumberWithMultiReSyntax.FormatNameListAdd(" ");
            realNumberWithMultiReSyntax.FormatNameListAdd("s_Operator2");
            realNumberWithMultiReSyntax.FormatNameListAdd(" ");
            realNumberWithMultiReSyntax.FormatNameListAdd("s_Operand3");            
            realNumberWithMultiReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(realNumberWithMultiReSyntax);

            #endregion

            #region Real Number MF, KF with functions

            // SQRT, ABS, LOG, EXP and LN on reals. The argument has no literal alternative, so
            // '[%MF0:=LN(2.0)]' does not fit, while '[%MF0:=LN(%KF1)]' does. An EXPT line is kept
            // out: after EXP the pattern needs '(' but finds 'T'.
            RegularExpressionSyntax realNumberFunNegReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MF := SQRT( MF or KF ) or ABS( MF or KF) or LOG( MF or KF ) or EXP( MF or KF ) or LN( MF or KF )]   
            realNumberFunNegReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>(SQRT|ABS|LOG|EXP|LN))(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            realNumberFunNegReSyntax.FormatNameListAdd("s_OpenBrace1");
            realNumberFunNegReSyntax.FormatNameListAdd("s_Operand1");
            realNumberFunNegReSyntax.FormatNameListAdd("s_Operator1");
            realNumberFunNegReSyntax.FormatNameListAdd("s_Operator2");
            realNumberFunNegReSyntax.FormatNameListAdd("s_OpenBrace2");
            realNumberFunNegReSyntax.FormatNameListAdd("s_Operand2");
            realNumberFunNegReSyntax.FormatNameListAdd("s_CloseBrace2");
            realNumberFunNegReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(realNumberFunNegReSyntax);

            #endregion

            #region Trunc With Expressions

            // Unlike the other single-argument real rules above it, TRUNC also accepts an %MD
            // destination, e.g. '[%MD2:=TRUNC(%MF4)]'.
            RegularExpressionSyntax realNumberTruncReSyntax = new RegularExpressionSyntax();
            
            //Syntax Matching for [MF or MD := TRUNC( MF or KF ) ]
            realNumberTruncReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)|%MD(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>TRUNC)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            realNumberTruncReSyntax.FormatNameListAdd("s_OpenBrace1");
            realNumberTruncReSyntax.FormatNameListAdd("s_Operand1");
            realNumberTruncReSyntax.FormatNameListAdd("s_Operator1");
            realNumberTruncReSyntax.FormatNameListAdd("s_Operator2");
            realNumberTruncReSyntax.FormatNameListAdd("s_OpenBrace2");
            realNumberTruncReSyntax.FormatNameListAdd("s_Operand2");
            realNumberTruncReSyntax.FormatNameListAdd("s_CloseBrace2");
            realNumberTruncReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(realNumberTruncReSyntax);

            #endregion

            #region Exputiating With Expressions

            // Two arguments separated by a comma with no spaces. Only the second one may also be a
            // word (%MW, %KW) or a numeric literal, e.g. '[%MF0:=EXPT(%MF2,3)]' or
            // '[%MF0:=EXPT(%KF1,-0.5)]'. The first argument stays real-only or symbolic.
            RegularExpressionSyntax exputiatingReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [symbol := EXPT( symbol, symbol ) ]
            exputiatingReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>EXPT)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|" + symbolGroup + "))(?<s_Comma>,)(?<s_Operand3>(%MF(\\d+)|%KF(\\d+)|%MW(\\d+)|%KW(\\d+)|-?\\d+(\\.|,)?\\d*([eE][\\-\\+]?\\d+)?|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            exputiatingReSyntax.FormatNameListAdd("s_OpenBrace1");
            exputiatingReSyntax.FormatNameListAdd("s_Operand1");
            exputiatingReSyntax.FormatNameListAdd("s_Operator1");
            exputiatingReSyntax.FormatNameListAdd("s_Operator2");
            exputiatingReSyntax.FormatNameListAdd("s_OpenBrace2");
            exputiatingReSyntax.FormatNameListAdd("s_Operand2");
            exputiatingReSyntax.FormatNameListAdd("s_Comma");
            exputiatingReSyntax.FormatNameListAdd("s_Operand3");
            exputiatingReSyntax.FormatNameListAdd("s_CloseBrace2");
            exputiatingReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(exputiatingReSyntax);

            #endregion

            #region Trigonometric With Expressions

            // Six function names share one rule. For '[%MF0:=ASIN(%MF1)]' the match starts right
            // after ':='. SIN cannot begin at the 'A', so the alternation goes on to ASIN. The
            // same holds for ACOS and ATAN.
            RegularExpressionSyntax trigonometricReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MF := SIN,COS,TAN,ASIN,ACOS,ATAN( MF or KF ) ]
            trigonometricReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>(SIN|COS|TAN|ASIN|ACOS|ATAN))(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            trigonometricReSyntax.FormatNameListAdd("s_OpenBrace1");
            trigonometricReSyntax.FormatNameListAdd("s_Operand1");
            trigonometricReSyntax.FormatNameListAdd("s_Operator1");
            trigonometricReSyntax.FormatNameListAdd("s_Operator2");
            trigonometricReSyntax.FormatNameListAdd("s_OpenBrace2");
            trigonometricReSyntax.FormatNameListAdd("s_Operand2");
            trigonometricReSyntax.FormatNameListAdd("s_CloseBrace2");
            trigonometricReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(trigonometricReSyntax);

            #endregion

            #region Sum, Max , Min of arry with Expressions

            // The operator is (SUM|MAX|MIN)_ARR, and table arguments are an address, ':' and a
            // number, e.g. %MD10:5. The first branch pairs an %MD or symbol destination with an
            // %MD/%KD table or a symbol. The second branch takes only direct %MF destinations and
            // %MF/%KF tables, with no symbol alternative. Both branches reuse the same group
            // names, which .NET allows across alternatives.
            RegularExpressionSyntax sumMaxMinReSyntax = new RegularExpressionSyntax();
                        
            //Syntax Matching for [MD := SUM_ARR or MAX_ARR or MIN_ARR ( MD or KD table ) ]
            //or [MF := SUM_ARR or MAX_ARR or MIN_ARR ( MF or KF table ) ]
            sumMaxMinReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MD(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>(SUM|MAX|MIN)_ARR)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MD(\\d+):(\\d+)|%KD(\\d+):(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$|^(?<s_OpenBrace1>\\[)(?<s_Operand1>%MF(\\d+))(?<s_Operator1>:=)(?<s_Operator2>(SUM|MAX|MIN)_ARR)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+):(\\d+)|%KF(\\d+):(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            sumMaxMinReSyntax.FormatNameListAdd("s_OpenBrace1");
            sumMaxMinReSyntax.FormatNameListAdd("s_Operand1");
            sumMaxMinReSyntax.FormatNameListAdd("s_Operator1");
            sumMaxMinReSyntax.FormatNameListAdd("s_Operator2");
            sumMaxMinReSyntax.FormatNameListAdd("s_OpenBrace2");
            sumMaxMinReSyntax.FormatNameListAdd("s_Operand2");
            sumMaxMinReSyntax.FormatNameListAdd("s_CloseBrace2");
            sumMaxMinReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(sumMaxMinReSyntax);

            #endregion

            #region find with Operands

            // FIND_EQR, FIND_GTR and FIND_LTR write to %MW or, in the first branch only, to a
            // symbol. The table argument carries the ':' suffix; the searched value does not.
            // '[%MW0:=FIND_GTR(%MD10:5,%KD2)]' fits the first branch. The same line with %MF/%KF
            // operands fits the second.
            RegularExpressionSyntax findGTRWithOperandsReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MW := FIND_EQR or FIND_GTR or FIND_LTR( MD or KD table , MD or KD ) ]
            //or [MW := FIND_EQR or FIND_GTR or FIND_LTR( MF or KF table , MF or KF ) ]
            findGTRWithOperandsReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>FIND_(EQR|GTR|LTR))(?<s_OpenBrace2>\\()(?<s_Operand2>(%MD(\\d+):(\\d+)|%KD(\\d+):(\\d+)|" + symbolGroup + "))(?<s_Comma>,)(?<s_Operand3>(%MD(\\d+)|%KD(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$|^(?<s_OpenBrace1>\\[)(?<s_Operand1>%MW(\\d+))(?<s_Operator1>:=)(?<s_Operator2>FIND_(EQR|GTR|LTR))(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+):(\\d+)|%KF(\\d+):(\\d+)))(?<s_Comma>,)(?<s_Operand3>(%MF(\\d+)|%KF(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            findGTRWithOperandsReSyntax.FormatNameListAdd("s_OpenBrace1");
            findGTRWithOperandsReSyntax.FormatNameListAdd("s_Operand1");
            findGTRWithOperandsReSyntax.FormatNameListAdd("s_Operator1");
            findGTRWithOperandsReSyntax.FormatNameListAdd("s_Operator2");
            findGTRWithOperandsReSyntax.FormatNameListAdd("s_OpenBrace2");
            findGTRWithOperandsReSyntax.FormatNameListAdd("s_Operand2");
            findGTRWithOperandsReSyntax.FormatNameListAdd("s_Comma");
            findGTRWithOperandsReSyntax.FormatNameListAdd("s_Operand3");
            findGTRWithOperandsReSyntax.FormatNameListAdd("s_CloseBrace2");
            findGTRWithOperandsReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(findGTRWithOperandsReSyntax);

            #endregion

            #region Equal with Operands

            // Both arguments are tables, each with its own ':' suffix, e.g.
            // '[%MW0:=EQUAL_ARR(%MD0:4,%KD0:4)]'. The pattern checks only the shape; the two
            // counts are not compared with each other.
            RegularExpressionSyntax equalWithOperandsReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MW := EQUAL_ARR( MD or KD table , MD or KD table ) ]
            //or [MW := EQUAL_ARR( MF or KF table , MF or KF table ) ]
            equalWithOperandsReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>EQUAL_ARR)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MD(\\d+):(\\d+)|%KD(\\d+):(\\d+)|" + symbolGroup + "))(?<s_Comma>,)(?<s_Operand3>(%MD(\\d+):(\\d+)|%KD(\\d+):(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$|^(?<s_OpenBrace1>\\[)(?<s_Operand1>%MW(\\d+))(?<s_Operator1>:=)(?<s_Operator2>EQUAL_ARR)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+):(\\d+)|%KF(\\d+):(\\d+)))(?<s_Comma>,)(?<s_Operand3>(%MF(\\d+):(\\d+)|%KF(\\d+):(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            equalWithOperandsReSyntax.FormatNameListAdd("s_OpenBrace1");
            equalWithOperandsReSyntax.FormatNameListAdd("s_Operand1");
            equalWithOperandsReSyntax.FormatNameListAdd("s_Operator1");
            equalWithOperandsReSyntax.FormatNameListAdd("s_Operator2");
            equalWithOperandsReSyntax.FormatNameListAdd("s_OpenBrace2");
            equalWithOperandsReSyntax.FormatNameListAdd("s_Operand2");
            equalWithOperandsReSyntax.FormatNameListAdd("s_Comma");
            equalWithOperandsReSyntax.FormatNameListAdd("s_Operand3");
            equalWithOperandsReSyntax.FormatNameListAdd("s_CloseBrace2");
            equalWithOperandsReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(equalWithOperandsReSyntax);

            #endregion

            #region Repetition with Operands

            // Same argument layout as the FIND rule: a table, then a single value. As elsewhere,
            // the float branch admits only direct %MF/%KF addresses, e.g.
            // '[%MW1:=OCCUR_ARR(%MF0:8,%KF3)]'.
            RegularExpressionSyntax repetitionWithOperandsReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MW := OCCUR_ARR( MD or KD table , MD or KD ) ]
            //or [MW := OCCUR_ARR( MF or KF table , MF or KF ) ]
            repetitionWithOperandsReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>OCCUR_ARR)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MD(\\d+):(\\d+)|%KD(\\d+):(\\d+)|" + symbolGroup + "))(?<s_Comma>,)(?<s_Operand3>(%MD(\\d+)|%KD(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$|^(?<s_OpenBrace1>\\[)(?<s_Operand1>%MW(\\d+))(?<s_Operator1>:=)(?<s_Operator2>OCCUR_ARR)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+):(\\d+)|%KF(\\d+):(\\d+)))(?<s_Comma>,)(?<s_Operand3>(%MF(\\d+)|%KF(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            repetitionWithOperandsReSyntax.FormatNameListAdd("s_OpenBrace1");
            repetitionWithOperandsReSyntax.FormatNameListAdd("s_Operand1");
            repetitionWithOperandsReSyntax.FormatNameListAdd("s_Operator1");
            repetitionWithOperandsReSyntax.FormatNameListAdd("s_Operator2");
            repetitionWithOperandsReSyntax.FormatNameListAdd("s_OpenBrace2");
            repetitionWithOperandsReSyntax.FormatNameListAdd("s_Operand2");
            repetitionWithOperandsReSyntax.FormatNameListAdd("s_Comma");
            repetitionWithOperandsReSyntax.FormatNameListAdd("s_Operand3");
            repetitionWithOperandsReSyntax.FormatNameListAdd("s_CloseBrace2");
            repetitionWithOperandsReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(repetitionWithOperandsReSyntax);

            #endregion

            #region sort arrangement rotation with expression

            // There is no destination and no ':=' here: the operator follows '[' directly. The
            // first argument is %MW, %KW, hex, an integer, or (first branch only) a symbol. The
            // second is an %MD table, or an %MF table in the second branch, e.g.
            // '[ROL_ARR(2,%MD0:8)]'. The literal '_ARR' keeps these apart from the ROL/ROR shift
            // rules, which also require a destination.
            RegularExpressionSyntax sortRotationReSyntax = new RegularExpressionSyntax();
                        
            //Syntax Matching for [SORT_ARR or ROL_ARR or ROR_ARR ( MW or KW or INT or HEX , MD table )]
            //or [SORT_ARR or ROL_ARR or ROR_ARR ( MW or KW or INT or HEX , MF table )]
            sortRotationReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operator1>(SORT|ROL|ROR)_ARR)(?<s_OpenBrace2>\\()(?<s_Operand1>(%MW(\\d+)|%KW(\\d+)|(16)?#[0-9a-fA-F]+|-?\\d+|" + symbolGroup + "))(?<s_Comma>,)(?<s_Operand2>(%MD(\\d+):(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$|^(?<s_OpenBrace1>\\[)(?<s_Operator1>(SORT|ROL|ROR)_ARR)(?<s_OpenBrace2>\\()(?<s_Operand1>(%MW(\\d+)|%KW(\\d+)|(16)?#[0-9a-fA-F]+|-?\\d+))(?<s_Comma>,)(?<s_Operand2>%MF(\\d+):(\\d+))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            sortRotationReSyntax.FormatNameListAdd("s_OpenBrace1");
            sortRotationReSyntax.FormatNameListAdd("s_Operator1");
            sortRotationReSyntax.FormatNameListAdd("s_OpenBrace2");
            sortRotationReSyntax.FormatNameListAdd("s_Operand1");
            sortRotationReSyntax.FormatNameListAdd("s_Comma");
            sortRotationReSyntax.FormatNameListAdd("s_Operand2");
            sortRotationReSyntax.FormatNameListAdd("s_CloseBrace2");
            sortRotationReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(sortRotationReSyntax);

            #endregion

            #region lookup table with operands

            // A word or symbol destination, a first argument that is %MF or a symbol, and a second
            // that is %MW, %KW, a signed integer or a symbol, e.g. '[%MW0:=LKUP(%MF10,%MW2)]'.
            RegularExpressionSyntax lookupReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MW or VAR := LKUP ( MF or VAR , MW or KW or INT or VAR ) ]
            lookupReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>LKUP)(?<s_OpenBrace2>\\()(?<s_Operand2>%MF(\\d+)|" + symbolGroup + ")(?<s_Comma>,)(?<s_Operand3>(%MW(\\d+)|%KW(\\d+)|-?\\d+|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            lookupReSyntax.FormatNameListAdd("s_OpenBrace1");
            lookupReSyntax.FormatNameListAdd("s_Operand1");
            lookupReSyntax.FormatNameListAdd("s_Operator1");
            lookupReSyntax.FormatNameListAdd("s_Operator2");
            lookupReSyntax.FormatNameListAdd("s_OpenBrace2");
            lookupReSyntax.FormatNameListAdd("s_Operand2");
            lookupReSyntax.FormatNameListAdd("s_Comma");
            lookupReSyntax.FormatNameListAdd("s_Operand3");
            lookupReSyntax.FormatNameListAdd("s_CloseBrace2");
            lookupReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(lookupReSyntax);

            #endregion

            #region Mean with operands

            // A real or symbol destination and a single table or symbol argument, e.g.
            // '[%MF0:=MEAN(%KF2:10)]'. A single %MF without ':' is not offered.
            RegularExpressionSyntax meanReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MF or VAR := MEAN ( MF or KF table ) ]
            meanReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>MEAN)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+):(\\d+)|%KF(\\d+):(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            meanReSyntax.FormatNameListAdd("s_OpenBrace1");
            meanReSyntax.FormatNameListAdd("s_Operand1");
            meanReSyntax.FormatNameListAdd("s_Operator1");
            meanReSyntax.FormatNameListAdd("s_Operator2");
            meanReSyntax.FormatNameListAdd("s_OpenBrace2");
            meanReSyntax.FormatNameListAdd("s_Operand2");
            meanReSyntax.FormatNameListAdd("s_CloseBrace2");
            meanReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(meanReSyntax);

            #endregion

            #region LD, AND, OR Comparision

            // Unlike the and2 rule, LD is allowed here and no '(' follows the mnemonic:
            // 'LD[%MW1<>%KW2]'. The right side also accepts a quoted two-character string, which
            // the and2 rule's right side lacks. '<>' is reached only after '<' has failed: with
            // '<' taken, the right operand would start at '>', which cannot lead to the closing
            // bracket.
            RegularExpressionSyntax aLDCWLWComparisionReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for LD,AND,OR [word operand <Comparator> word operand ]
            //Group 1 -> LD, AND or OR, which should be highlighted
            //Group 2 -> '[', which should be highlighted
            //Group 3 -> operand, should be highlighted by key word
            //Group 4 -> Operator, which should be highlighted
            //Group 5 -> Operand, should be highlighted by key word
            //Group 6 -> ']', which should be highlighted
            aLDCWLWComparisionReSyntax.SetSyntax("^(?<v_Operator1>(LD|AND|OR))(?<s_OpenBrace>\\[)(?<s_Operand1>(%MW(\\d+)|%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%SW(\\d+)|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<s_Operator2>(>|>=|<|<=|=|<>))(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%SW(\\d+)|%MW(\\d+)\\[%MW(\\d+)]|%KW(\\d+)\\[%MW(\\d+)]|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"|-?\\d+|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<n_CloseBrace>])$");
            aLDCWLWComparisionReSyntax.FormatNameListAdd("v_Operator1");
            aLDCWLWComparisionReSyntax.FormatNameListAdd("s_OpenBrace");
            aLDCWLWComparisionReSyntax.FormatNameListAdd("s_Operand1");
            aLDCWLWComparisionReSyntax.FormatNameListAdd("s_Operator2");
            aLDCWLWComparisionReSyntax.FormatNameListAdd("s_Operand2");
            aLDCWLWComparisionReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(aLDCWLWComparisionReSyntax);

            // Double-word comparison. Indexed forms such as %MD0[%MW1] appear only on the right.
            // 'LD[%MD0>100]' traces as %MD(\d+) on the left, '>' as the operator and -?\d+ on the
            // right. Hex such as 16#FFFF also fits the right side.
            RegularExpressionSyntax aLDCWLWComparisionReSyntaxTwo = new RegularExpressionSyntax();

            //Syntax Matching for LD,AND,OR [double word operand <Comparator> double word operand ]
            aLDCWLWComparisionReSyntaxTwo.SetSyntax("^(?<v_Operator1>(LD|AND|OR))(?<s_OpenBrace>\\[)(?<s_Operand1>(%MD(\\d+)|%KD(\\d+)|" + symbolGroup + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<s_Operator2>(>|>=|<|<=|=|<>))(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)|%MD(\\d+)\\[%MW(\\d+)]|%KD(\\d+)\\[%MW(\\d+)]|(16)?#[0-9a-fA-F]+|-?\\d+|" + symbolGroup + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<n_CloseBrace>])$");
            aLDCWLWComparisionReSyntaxTwo.FormatNameListAdd("v_Operator1");
            aLDCWLWComparisionReSyntaxTwo.FormatNameListAdd("s_OpenBrace");
            aLDCWLWComparisionReSyntaxTwo.FormatNameListAdd("s_Operand1");
            aLDCWLWComparisionReSyntaxTwo.FormatNameListAdd("s_Operator2");
            aLDCWLWComparisionReSyntaxTwo.FormatNameListAdd("s_Operand2");
            aLDCWLWComparisionReSyntaxTwo.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(aLDCWLWComparisionReSyntaxTwo);

            #endregion

            #region AXIS COMPARE TABLE

            // The left side is either one of the alternatives in
            // InstructionConstants.PtoAxisParameters or a symbol, and only '=' or '<>' are
            // allowed. The right side is %PTO followed by exactly one digit, so %PTO0 to %PTO9
            // pass. %PTO10 fails when the closing bracket is expected but '0' is found.
            RegularExpressionSyntax axisPrameterete = new RegularExpressionSyntax();

            //Syntax Matching for LD,AND,OR [Pto Axis paramerete = or <> Pto]
            axisPrameterete.SetSyntax("^(?<v_Operator1>(LD|AND|OR))(?<s_OpenBrace>\\[)(?<s_Operand1>(" + InstructionConstants.PtoAxisParameters + ")|" + symbolGroup + ")(?<s_Operator2>(=|<>))(?<s_Operand2>%PTO[0-9])(?<n_CloseBrace>])$");
            axisPrameterete.FormatNameListAdd("v_Operator1");
            axisPrameterete.FormatNameListAdd("s_OpenBrace");
            axisPrameterete.FormatNameListAdd("s_Operand1");
            axisPrameterete.FormatNameListAdd("s_Operator2");
            axisPrameterete.FormatNameListAdd("s_Operand2");
            axisPrameterete.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(axisPrameterete);

            // Same shape as the axis rule, with the PtoMotionTableParameters list on the left and
            // %MT plus one digit on the right.
            RegularExpressionSyntax motionTablePrameterete = new RegularExpressionSyntax();

            //Syntax Matching for LD,AND,OR [Motion table paramerete = or <> motion table]
            motionTablePrameterete.SetSyntax("^(?<v_Operator1>(LD|AND|OR))(?<s_OpenBrace>\\[)(?<s_Operand1>(" + InstructionConstants.PtoMotionTableParameters + ")|" + symbolGroup + ")(?<s_Operator2>(=|<>))(?<s_Operand2>%MT[0-9])(?<n_CloseBrace>])$");
            motionTablePrameterete.FormatNameListAdd("v_Operator1");
            motionTablePrameterete.FormatNameListAdd("s_OpenBrace");
            motionTablePrameterete.FormatNameListAdd("s_Operand1");
            motionTablePrameterete.FormatNameListAdd("s_Operator2");
            motionTablePrameterete.FormatNameListAdd("s_Operand2");
            motionTablePrameterete.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(motionTablePrameterete);

            // Same shape again, with the DriveAxisParameters list on the left and %DRV plus one
            // digit on the right.
            RegularExpressionSyntax driveAxisParamete = new RegularExpressionSyntax();

            //Syntax Matching for LD,AND,OR [Drive axis paramerete = or <> drive]
            driveAxisParamete.SetSyntax("^(?<v_Operator1>(LD|AND|OR))(?<s_OpenBrace>\\[)(?<s_Operand1>(" + InstructionConstants.DriveAxisParameters + ")|" + symbolGroup + ")(?<s_Operator2>(=|<>))(?<s_Operand2>%DRV[0-9])(?<n_CloseBrace>])$");
            driveAxisParamete.FormatNameListAdd("v_Operator1");
            driveAxisParamete.FormatNameListAdd("s_OpenBrace");
            driveAxisParamete.FormatNameListAdd("s_Operand1");
            driveAxisParamete.FormatNameListAdd("s_Operator2");
            driveAxisParamete.FormatNameListAdd("s_Operand2");
            driveAxisParamete.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(driveAxisParamete);

            #endregion

            #region MF, KF Comparision

            // Real comparison. The right side adds indexed forms such as %MF0[%MW2] and real
            // literals, so 'OR[%MF1<=1.5E3]' matches. 'LD[%MF1>0]' also fits, since the fraction
            // and exponent of the literal are optional.
            RegularExpressionSyntax mfKFReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for LD,AND,OR [MF or KF <Comparator> MF or KF or real ]
            mfKFReSyntax.SetSyntax("^(?<v_Operator1>(LD|AND|OR))(?<s_OpenBrace>\\[)(?<s_Operand1>(%MF(\\d+)|%KF(\\d+)|" + symbolGroup + "))(?<s_Operator2>(>|>=|<|<=|=|<>))(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|%MF(\\d+)\\[%MW(\\d+)]|%KF(\\d+)\\[%MW(\\d+)]|-?\\d+(\\.|,)?\\d*([eE][\\-\\+]?\\d+)?|" + symbolGroup + "))(?<n_CloseBrace>])$");
            mfKFReSyntax.FormatNameListAdd("v_Operator1");
            mfKFReSyntax.FormatNameListAdd("s_OpenBrace");
            mfKFReSyntax.FormatNameListAdd("s_Operand1");
            mfKFReSyntax.FormatNameListAdd("s_Operator2");
            mfKFReSyntax.FormatNameListAdd("s_Operand2");
            mfKFReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(mfKFReSyntax);
            
            #endregion

            #region Round With Expression

            // The destination is written with the literal suffix ':7', or is a symbol, and the
            // last argument is one digit from 1 to 8. '[%MW0:7:=ROUND(%MW10,3)]' matches. ',9'
            // fails, and so does ',10': the '1' is taken, then ')' is expected but '0' follows.
            RegularExpressionSyntax roundReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MW:7 or VAR := ROUND ( MW or VAR , 1-8 ) ]
            roundReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+):7|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>ROUND)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MW(\\d+)|" + symbolGroup + "))(?<s_Comma>,)(?<s_Operand3>[1-8])(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            roundReSyntax.FormatNameListAdd("s_OpenBrace1");
            roundReSyntax.FormatNameListAdd("s_Operand1");
            roundReSyntax.FormatNameListAdd("s_Operator1");
            roundReSyntax.FormatNameListAdd("s_Operator2");
            roundReSyntax.FormatNameListAdd("s_OpenBrace2");
            roundReSyntax.FormatNameListAdd("s_Operand2");
            roundReSyntax.FormatNameListAdd("s_Comma");
            roundReSyntax.FormatNameListAdd("s_Operand3");
            roundReSyntax.FormatNameListAdd("s_CloseBrace2");
            roundReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(roundReSyntax);

            #endregion

            #region Ascii Parts With Expression

            // A real or symbol destination from a word or symbol source, e.g.
            // '[%MF0:=ASCII_TO_FLOAT(%MW10)]'. The source takes no ':' suffix.
            RegularExpressionSyntax asciiExpressionReSyntax = new RegularExpressionSyntax();
            
            //Syntax Matching for [MF or VAR := ASCII_TO_FLOAT ( MW or KW or VAR ) ]
            asciiExpressionReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>ASCII_TO_FLOAT)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            asciiExpressionReSyntax.FormatNameListAdd("s_OpenBrace1");
            asciiExpressionReSyntax.FormatNameListAdd("s_Operand1");
            asciiExpressionReSyntax.FormatNameListAdd("s_Operator1");
            asciiExpressionReSyntax.FormatNameListAdd("s_Operator2");
            asciiExpressionReSyntax.FormatNameListAdd("s_OpenBrace2");
            asciiExpressionReSyntax.FormatNameListAdd("s_Operand2");
            asciiExpressionReSyntax.FormatNameListAdd("s_CloseBrace2");
            asciiExpressionReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(asciiExpressionReSyntax);

            #endregion

            #region Float Parts With Expression

            // The destination must carry the literal ':7' suffix, e.g.
            // '[%MW20:7:=FLOAT_TO_ASCII(%MF0)]'. Any other count, such as %MW20:6, fails. A symbol
            // is the only other option on the left.
            RegularExpressionSyntax floatPartExpressionReSyntax = new RegularExpressionSyntax();
            
            //Syntax Matching for [MW:7 or VAR := FLOAT_TO_ASCII ( MF or KF or VAR ) ]
            floatPartExpressionReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+):7|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>FLOAT_TO_ASCII)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            floatPartExpressionReSyntax.FormatNameListAdd("s_OpenBrace1");
            floatPartExpressionReSyntax.FormatNameListAdd("s_Operand1");
            floatPartExpressionReSyntax.FormatNameListAdd("s_Operator1");
            floatPartExpressionReSyntax.FormatNameListAdd("s_Operator2");
            floatPartExpressionReSyntax.FormatNameListAdd("s_OpenBrace2");
            floatPartExpressionReSyntax.FormatNameListAdd("s_Operand2");
            floatPartExpressionReSyntax.FormatNameListAdd("s_CloseBrace2");
            floatPartExpressionReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(floatPartExpressionReSyntax);

            #endregion

            #region Ascii To Int Parts With Expression

            //Syntax Matching for [MW or VAR := ASCII_TO_INT ( MW or KW or VAR ) ]
            RegularExpressionSyntax asciiIntPartExpressionReSyntax = new RegularExpressionSyntax();

            // A word result from a word source, e.g. '[%MW0:=ASCII_TO_INT(%KW3)]'. Unlike the
            // INT_TO_ASCII rule next, the destination takes no ':' suffix.
            asciiIntPartExpressionReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>ASCII_TO_INT)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            asciiIntPartExpressionReSyntax.FormatNameListAdd("s_OpenBrace1");
            asciiIntPartExpressionReSyntax.FormatNameListAdd("s_Operand1");
            asciiIntPartExpressionReSyntax.FormatNameListAdd("s_Operator1");
            asciiIntPartExpressionReSyntax.FormatNameListAdd("s_Operator2");
            asciiIntPartExpressionReSyntax.FormatNameListAdd("s_OpenBrace2");
            asciiIntPartExpressionReSyntax.FormatNameListAdd("s_Operand2");
            asciiIntPartExpressionReSyntax.FormatNameListAdd("s_CloseBrace2");
            asciiIntPartExpressionReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(asciiIntPartExpressionReSyntax);

            #endregion

            #region int to ascii Parts With Expression

            // The destination uses the literal ':4' suffix, e.g. '[%MW0:4:=INT_TO_ASCII(%IW0.2)]'.
            // The source is the broad word list, including input, network and system words, but it
            // offers no constants.
            RegularExpressionSyntax intTOAsciiExpressionReSyntax = new RegularExpressionSyntax();
            //Syntax Matching for [MW:4 or VAR := INT_TO_ASCII ( MW or KW or IW or QW or IWS or QWS or IWE or QWE or QWM or IWM or IWN or QWN or IWNS or SW or VAR ) ]
            intTOAsciiExpressionReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+):4|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>INT_TO_ASCII)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%SW(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            intTOAsciiExpressionReSyntax.FormatNameListAdd("s_OpenBrace1");
            intTOAsciiExpressionReSyntax.FormatNameListAdd("s_Operand1");
            intTOAsciiExpressionReSyntax.FormatNameListAdd("s_Operator1");
            intTOAsciiExpressionReSyntax.FormatNameListAdd("s_Operator2");
            intTOAsciiExpressionReSyntax.FormatNameListAdd("s_OpenBrace2");
            intTOAsciiExpressionReSyntax.FormatNameListAdd("s_Operand2");
            intTOAsciiExpressionReSyntax.FormatNameListAdd("s_CloseBrace2");
            intTOAsciiExpressionReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(intTOAsciiExpressionReSyntax);

            #endregion

            #region Part Variables With Expression

            // Four conversion rules follow, each fixing the width of both sides. INT_TO_REAL goes
            // from a word to %MF. DINT_TO_REAL goes from a double word to %MF. REAL_TO_INT goes
            // from %MF/%KF to a word, and REAL_TO_DINT from %MF/%KF to %MD. A symbol is allowed on
            // either side of all four.
            RegularExpressionSyntax variableExpressionReSyntax1 = new RegularExpressionSyntax();
            
            //Syntax Matching for [MF or VAR := INT_TO_REAL ( MW or KW or VAR ) ]
            variableExpressionReSyntax1.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>INT_TO_REAL)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            variableExpressionReSyntax1.FormatNameListAdd("s_OpenBrace1");
            variableExpressionReSyntax1.FormatNameListAdd("s_Operand1");
            variableExpressionReSyntax1.FormatNameListAdd("s_Operator1");
            variableExpressionReSyntax1.FormatNameListAdd("s_Operator2");
            variableExpressionReSyntax1.FormatNameListAdd("s_OpenBrace2");
            variableExpressionReSyntax1.FormatNameListAdd("s_Operand2");
            variableExpressionReSyntax1.FormatNameListAdd("s_CloseBrace2");
            variableExpressionReSyntax1.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(variableExpressionReSyntax1);

            // '[%MF2:=DINT_TO_REAL(%KD0)]' matches here. A word source such as %MW0 does not; it
            // fits the INT_TO_REAL rule above.
            RegularExpressionSyntax variableExpressionReSyntax2 = new RegularExpressionSyntax();
            
            //Syntax Matching for [MF or VAR := DINT_TO_REAL ( MD or KD or VAR ) ]
            variableExpressionReSyntax2.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>DINT_TO_REAL)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            variableExpressionReSyntax2.FormatNameListAdd("s_OpenBrace1");
            variableExpressionReSyntax2.FormatNameListAdd("s_Operand1");
            variableExpressionReSyntax2.FormatNameListAdd("s_Operator1");
            variableExpressionReSyntax2.FormatNameListAdd("s_Operator2");
            variableExpressionReSyntax2.FormatNameListAdd("s_OpenBrace2");
            variableExpressionReSyntax2.FormatNameListAdd("s_Operand2");
            variableExpressionReSyntax2.FormatNameListAdd("s_CloseBrace2");
            variableExpressionReSyntax2.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(variableExpressionReSyntax2);

            // Apart from the name, REAL_TO_INT differs from REAL_TO_DINT only in its destination
            // list: %MW here, %MD in the next rule.
            RegularExpressionSyntax realToIntReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MW or VAR := REAL_TO_INT ( MF or KF or VAR ) ]
            realToIntReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>REAL_TO_INT)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            realToIntReSyntax.FormatNameListAdd("s_OpenBrace1");
            realToIntReSyntax.FormatNameListAdd("s_Operand1");
            realToIntReSyntax.FormatNameListAdd("s_Operator1");
            realToIntReSyntax.FormatNameListAdd("s_Operator2");
            realToIntReSyntax.FormatNameListAdd("s_OpenBrace2");
            realToIntReSyntax.FormatNameListAdd("s_Operand2");
            realToIntReSyntax.FormatNameListAdd("s_CloseBrace2");
            realToIntReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(realToIntReSyntax);

            RegularExpressionSyntax realToDintReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MD or VAR := REAL_TO_DINT ( MF or KF or VAR ) ]
            realToDintReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MD(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>REAL_TO_DINT)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            realToDintReSyntax.FormatNameListAdd("s_OpenBrace1");
            realToDintReSyntax.FormatNameListAdd("s_Operand1");
            realToDintReSyntax.FormatNameListAdd("s_Operator1");
            realToDintReSyntax.FormatNameListAdd("s_Operator2");
            realToDintReSyntax.FormatNameListAdd("s_OpenBrace2");
            realToDintReSyntax.FormatNameListAdd("s_Operand2");
            realToDintReSyntax.FormatNameListAdd("s_CloseBrace2");
            realToDintReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(realToDintReSyntax);

            #endregion

            #region Part Variables LW HW With Expression

            // LW and HW both take a double-word source (%MD, %KD, a symbol or
            // FunctionBlockDoubleWords) and a word or symbol destination, e.g. '[%MW0:=LW(%MD4)]'.
            // The literal name after ':=' is the only thing that separates the two rules.
            RegularExpressionSyntax lwExpressionReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MW or VAR := LW ( MD or KD or VAR ) ]
            lwExpressionReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>LW)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)|" + symbolGroup + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            lwExpressionReSyntax.FormatNameListAdd("s_OpenBrace1");
            lwExpressionReSyntax.FormatNameListAdd("s_Operand1");
            lwExpressionReSyntax.FormatNameListAdd("s_Operator1");
            lwExpressionReSyntax.FormatNameListAdd("s_Operator2");
            lwExpressionReSyntax.FormatNameListAdd("s_OpenBrace2");
            lwExpressionReSyntax.FormatNameListAdd("s_Operand2");
            lwExpressionReSyntax.FormatNameListAdd("s_CloseBrace2");
            lwExpressionReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(lwExpressionReSyntax);

            RegularExpressionSyntax hwExpressionReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MW or VAR := HW ( MD or KD or VAR ) ]
            hwExpressionReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>HW)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)|" + symbolGroup + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            hwExpressionReSyntax.FormatNameListAdd("s_OpenBrace1");
            hwExpressionReSyntax.FormatNameListAdd("s_Operand1");
            hwExpressionReSyntax.FormatNameListAdd("s_Operator1");
            hwExpressionReSyntax.FormatNameListAdd("s_Operator2");
            hwExpressionReSyntax.FormatNameListAdd("s_OpenBrace2");
            hwExpressionReSyntax.FormatNameListAdd("s_Operand2");
            hwExpressionReSyntax.FormatNameListAdd("s_CloseBrace2");
            hwExpressionReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(hwExpressionReSyntax);

            #endregion

            #region Part Concatenation with expression

            // Two arguments separated by a bare comma, each one %MW, %KW, hex, a quoted
            // two-character string, an integer or a symbol, e.g. '[%MD0:=CONCATW(%MW1,16#FF)]'.
            // The destination is %MD, a symbol or FunctionBlockDoubleWords.
            RegularExpressionSyntax concatReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MD or VAR := CONCATW ( MW or KW or value , MW or KW or value ) ]
            concatReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MD(\\d+)|" + symbolGroup + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<s_Operator1>:=)(?<s_Operator2>CONCATW)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"|-?\\d+|" + symbolGroup + "))(?<s_Comma>,)(?<s_Operand3>(%MW(\\d+)|%KW(\\d+)|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"|-?\\d+|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            concatReSyntax.FormatNameListAdd("s_OpenBrace1");
            concatReSyntax.FormatNameListAdd("s_Operand1");
            concatReSyntax.FormatNameListAdd("s_Operator1");
            concatReSyntax.FormatNameListAdd("s_Operator2");
            concatReSyntax.FormatNameListAdd("s_OpenBrace2");
            concatReSyntax.FormatNameListAdd("s_Operand2");
            concatReSyntax.FormatNameListAdd("s_Comma");
            concatReSyntax.FormatNameListAdd("s_Operand3");
            concatReSyntax.FormatNameListAdd("s_CloseBrace2");
            concatReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(concatReSyntax);

            #endregion

            #region Part Dword with expression

            // One word-level argument (%MW, %KW or a symbol) and no constants, e.g.
            // '[%MD0:=DWORD(%KW4)]'. The destination list matches the CONCATW rule.
            RegularExpressionSyntax dwordExpressionReSyntax = new RegularExpressionSyntax();
            
            //Syntax Matching for [MD or VAR := DWORD ( MW or KW or VAR ) ]
            dwordExpressionReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MD(\\d+)|" + symbolGroup + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<s_Operator1>:=)(?<s_Operator2>DWORD)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            dwordExpressionReSyntax.FormatNameListAdd("s_OpenBrace1");
            dwordExpressionReSyntax.FormatNameListAdd("s_Operand1");
            dwordExpressionReSyntax.FormatNameListAdd("s_Operator1");
            dwordExpressionReSyntax.FormatNameListAdd("s_Operator2");
            dwordExpressionReSyntax.FormatNameListAdd("s_OpenBrace2");
            dwordExpressionReSyntax.FormatNameListAdd("s_Operand2");
            dwordExpressionReSyntax.FormatNameListAdd("s_CloseBrace2");
            dwordExpressionReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(dwordExpressionReSyntax);
            #endregion

            #region Part Deg Rad with expression

            // DEG_TO_RAD and RAD_TO_DEG are separate rules with identical operand lists: a real or
            // symbol destination and an %MF, %KF or symbol argument, with no literals.
            RegularExpressionSyntax degRad = new RegularExpressionSyntax();

            //Syntax Matching for [MF or VAR := DEG_TO_RAD ( MF or KF or VAR ) ]
            degRad.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>DEG_TO_RAD)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            degRad.FormatNameListAdd("s_OpenBrace1");
            degRad.FormatNameListAdd("s_Operand1");
            degRad.FormatNameListAdd("s_Operator1");
            degRad.FormatNameListAdd("s_Operator2");
            degRad.FormatNameListAdd("s_OpenBrace2");
            degRad.FormatNameListAdd("s_Operand2");
            degRad.FormatNameListAdd("s_CloseBrace2");
            degRad.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(degRad);

            // The only difference from the previous rule is the literal name RAD_TO_DEG.
            RegularExpressionSyntax radDeg = new RegularExpressionSyntax();

            //Syntax Matching for [MF or VAR := RAD_TO_DEG ( MF or KF or VAR ) ]
            radDeg.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>RAD_TO_DEG)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            radDeg.FormatNameListAdd("s_OpenBrace1");
            radDeg.FormatNameListAdd("s_Operand1");
            radDeg.FormatNameListAdd("s_Operator1");
            radDeg.FormatNameListAdd("s_Operator2");
            radDeg.FormatNameListAdd("s_OpenBrace2");
            radDeg.FormatNameListAdd("s_Operand2");
            radDeg.FormatNameListAdd("s_CloseBrace2");
            radDeg.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(radDeg);

            #endregion

            #region Part BCD conversion with expression

            // BTI and ITB share one rule for each width; this one covers words. The destination
            // comes from the writable word list, and the source from the full word list including
            // %KW and input words, e.g. '[%MW0:=BTI(%IW0.1)]'.
            RegularExpressionSyntax bitToIntWordReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [word := BTI or ITB ( word ) ]
            bitToIntWordReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%SW(\\d+)|" + symbolGroup + "|" + InstructionConstants.FunctionBlockWords + "))(?<s_Operator1>:=)(?<s_Operator2>(BTI|ITB))(?<s_OpenBrace2>\\()(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%SW(\\d+)|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            bitToIntWordReSyntax.FormatNameListAdd("s_OpenBrace1");
            bitToIntWordReSyntax.FormatNameListAdd("s_Operand1");
            bitToIntWordReSyntax.FormatNameListAdd("s_Operator1");
            bitToIntWordReSyntax.FormatNameListAdd("s_Operator2");
            bitToIntWordReSyntax.FormatNameListAdd("s_OpenBrace2");
            bitToIntWordReSyntax.FormatNameListAdd("s_Operand2");
            bitToIntWordReSyntax.FormatNameListAdd("s_CloseBrace2");
            bitToIntWordReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(bitToIntWordReSyntax);

            // The double-word counterpart: %MD or FunctionBlockDoubleWords on both sides, with %KD
            // also allowed in the argument.
            RegularExpressionSyntax bitToIntDoubleWordReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MD or VAR := BTI or ITB ( MD or KD or VAR ) ]
            bitToIntDoubleWordReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MD(\\d+)|" + symbolGroup + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<s_Operator1>:=)(?<s_Operator2>(BTI|ITB))(?<s_OpenBrace2>\\()(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)|" + symbolGroup + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            bitToIntDoubleWordReSyntax.FormatNameListAdd("s_OpenBrace1");
            bitToIntDoubleWordReSyntax.FormatNameListAdd("s_Operand1");
            bitToIntDoubleWordReSyntax.FormatNameListAdd("s_Operator1");
            bitToIntDoubleWordReSyntax.FormatNameListAdd("s_Operator2");
            bitToIntDoubleWordReSyntax.FormatNameListAdd("s_OpenBrace2");
            bitToIntDoubleWordReSyntax.FormatNameListAdd("s_Operand2");
            bitToIntDoubleWordReSyntax.FormatNameListAdd("s_CloseBrace2");
            bitToIntDoubleWordReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(bitToIntDoubleWordReSyntax);

            #endregion

            #region Jumps, Labels and Subroutines

            // Label numbers are limited to 0-63 by ([0-5]?[0-9]|6[0-3]). '%L63' uses the second
            // branch and '%L07' the first. '%L64' fails, because neither branch can take both
            // digits before the end anchor. JMP is listed first, but 'JMPC %L1' still matches:
            // after 'JMP' the \s fails on 'C', so the next alternative is tried.
            RegularExpressionSyntax jumpReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for JMP, JMPC or JMPCN label
            jumpReSyntax.SetSyntax("^(?<v_Operator1>(JMP|JMPC|JMPCN)\\s)(?<n_Label>%L([0-5]?[0-9]|6[0-3]))$");
            jumpReSyntax.FormatNameListAdd("v_Operator1");
            jumpReSyntax.FormatNameListAdd("n_Label");
            syntaxList.Add(jumpReSyntax);

            // A declaration is the label alone with a trailing colon, e.g. '%L12:', in the same
            // 0-63 range as jump targets.
            RegularExpressionSyntax labelReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for label declaration
            labelReSyntax.SetSyntax("^(?<n_Label>%L([0-5]?[0-9]|6[0-3]):)$");
            labelReSyntax.FormatNameListAdd("n_Label");
            syntaxList.Add(labelReSyntax);

            // Subroutine numbers use the same 0-63 range. 'SR5' fits this rule and 'SR5:' fits the
            // next one. Each pattern anchors the end right after its final character, so neither
            // accepts the other's form.
            RegularExpressionSyntax subRoutineCallReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for subroutine call
            subRoutineCallReSyntax.SetSyntax("^(?<n_Operator1>SR([0-5]?[0-9]|6[0-3]))$");
            subRoutineCallReSyntax.FormatNameListAdd("n_Operator1");
            syntaxList.Add(subRoutineCallReSyntax);

            RegularExpressionSyntax subRoutineLabelReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for subroutine declaration
            subRoutineLabelReSyntax.SetSyntax("^(?<n_Operator1>SR([0-5]?[0-9]|6[0-3]):)$");
            subRoutineLabelReSyntax.FormatNameListAdd("n_Operator1");
            syntaxList.Add(subRoutineLabelReSyntax);

            // RET takes no operand, and the whole line must be exactly the mnemonic, so 'RET X'
            // does not fit this rule.
            RegularExpressionSyntax returnReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for RET
            returnReSyntax.SetSyntax("^(?<n_Operator1>RET)$");
            returnReSyntax.FormatNameListAdd("n_Operator1");
            syntaxList.Add(returnReSyntax);

            // MPS, MRD and MPP likewise stand alone on a line, with nothing before or after them.
            RegularExpressionSyntax stackReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for MPS, MRD or MPP
            stackReSyntax.SetSyntax("^(?<n_Operator1>(MPS|MRD|MPP))$");
            stackReSyntax.FormatNameListAdd("n_Operator1");
            syntaxList.Add(stackReSyntax);

            #endregion

            #region Part Shift With Expressions

            // The shift count is 0-16 via ([0-9]|1[0-6]). For ',16)' the first branch takes '1'
            // and then fails when ')' meets '6', so the engine backtracks to 1[0-6]. ',17)' fails
            // both ways. The count must be a digit literal, never an address.
            RegularExpressionSyntax shiftWithExpressionReSyntax1 = new RegularExpressionSyntax();
            
            //Syntax Matching for [word := SHL or SHR or ROL or ROR ( word , 0-16 ) ]
            shiftWithExpressionReSyntax1.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%SW(\\d+)|" + symbolGroup + "|" + InstructionConstants.FunctionBlockWords + "))(?<s_Operator1>:=)(?<s_Operator2>(SHL|SHR|ROL|ROR))(?<s_OpenBrace2>\\()(?<s_Operand2>(%MW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%SW(\\d+)|%KW(\\d+)|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<s_Comma>,)(?<s_Operand3>([0-9]|1[0-6]))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            shiftWithExpressionReSyntax1.FormatNameListAdd("s_OpenBrace1");
            shiftWithExpressionReSyntax1.FormatNameListAdd("s_Operand1");
            shiftWithExpressionReSyntax1.FormatNameListAdd("s_Operator1");
            shiftWithExpressionReSyntax1.FormatNameListAdd("s_Operator2");
            shiftWithExpressionReSyntax1.FormatNameListAdd("s_OpenBrace2");
            shiftWithExpressionReSyntax1.FormatNameListAdd("s_Operand2");
            shiftWithExpressionReSyntax1.FormatNameListAdd("s_Comma");
            shiftWithExpressionReSyntax1.FormatNameListAdd("s_Operand3");
            shiftWithExpressionReSyntax1.FormatNameListAdd("s_CloseBrace2");
            shiftWithExpressionReSyntax1.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(shiftWithExpressionReSyntax1);
          
            // Double-word shifts allow 0-32 with ([0-2]?[0-9]|3[0-2]). Two-digit forms with a
            // leading zero, such as '05', also pass through the first branch. '33' fails.
            RegularExpressionSyntax shiftWithExpressionReSyntax2 = new RegularExpressionSyntax();
            
            //Syntax Matching for [MD or Var := SHL or SHR or ROL or ROR ( MD or KD or VAR , 0-32 ) ]
            shiftWithExpressionReSyntax2.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MD(\\d+)|" + symbolGroup + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<s_Operator1>:=)(?<s_Operator2>(SHL|SHR|ROL|ROR))(?<s_OpenBrace2>\\()(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)|" + symbolGroup + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<s_Comma>,)(?<s_Operand3>([0-2]?[0-9]|3[0-2]))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            shiftWithExpressionReSyntax2.FormatNameListAdd("s_OpenBrace1");
            shiftWithExpressionReSyntax2.FormatNameListAdd("s_Operand1");
            shiftWithExpressionReSyntax2.FormatNameListAdd("s_Operator1");
            shiftWithExpressionReSyntax2.FormatNameListAdd("s_Operator2");
            shiftWithExpressionReSyntax2.FormatNameListAdd("s_OpenBrace2");
            shiftWithExpressionReSyntax2.FormatNameListAdd("s_Operand2");
            shiftWithExpressionReSyntax2.FormatNameListAdd("s_Comma");
            shiftWithExpressionReSyntax2.FormatNameListAdd("s_Operand3");
            shiftWithExpressionReSyntax2.FormatNameListAdd("s_CloseBrace2");
            shiftWithExpressionReSyntax2.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(shiftWithExpressionReSyntax2);
            
            #endregion

            #region BLK with Operand

            // BLK, one whitespace character and a symbol, e.g. 'BLK Block1'. An address operand
            // starting with % does not fit.
            RegularExpressionSyntax blkFirstReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for BLK Operand
            //Group 1 -> BLK, which should be highlighted
            //Group 2 -> Operand, which should be highlighted if key word
            blkFirstReSyntax.SetSyntax("^(?<v_Operator1>(BLK)\\s)(?<n_Operand1>" + symbol + ")$");
            blkFirstReSyntax.FormatNameListAdd("v_Operator1");
            blkFirstReSyntax.FormatNameListAdd("n_Operand1");
            syntaxList.Add(blkFirstReSyntax);
            
            #endregion

            #region OUT_BLK or END_BLK

            // The two mnemonics stand alone on the line; anything after them fails the end anchor.
            RegularExpressionSyntax OutBlkBlkSecondReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for OUT_BLK or END_BLK
            //Group 1 -> Operator, which should be highlighted by keywords
            OutBlkBlkSecondReSyntax.SetSyntax("^(?<n_Operator1>(OUT_BLK|END_BLK))$");
            OutBlkBlkSecondReSyntax.FormatNameListAdd("n_Operator1");
            syntaxList.Add(OutBlkBlkSecondReSyntax);
            #endregion

            #region Square Brackets

            // This is the only rule that tolerates whitespace inside brackets. '\[\s*' and '\s*]'
            // absorb any number of spaces, so '[ Flag ]' matches with Flag as the operand.
            RegularExpressionSyntax squareBrackReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [Symbol]
            //Group 1 -> '[', which should be highlighted
            //Group 2 -> symbol, which should be highlighted if key word
            //Group 3 -> ']', which should be highlighted
            squareBrackReSyntax.SetSyntax("^(?<s_OpenBrace>(\\[\\s*))(?<n_Operand1>" + symbolGroup + ")(?<n_CloseBrace>(\\s*]))$");
            squareBrackReSyntax.FormatNameListAdd("s_OpenBrace");
            squareBrackReSyntax.FormatNameListAdd("n_Operator1");
            squareBrackReSyntax.FormatNameListAdd("n_Operand1");
            squareBrackReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(squareBrackReSyntax);              
            
            #endregion

            #region Markers

            // Numbers 1-200 via ([1-9]\d?|1\d\d|200). For '150', [1-9]\d? first takes '15' and
            // fails at the end anchor, then 1\d\d takes all three digits. '0', '201' and '007' are
            // rejected.
            RegularExpressionSyntax equalStarNumberReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for =*= followed by a number from 1 to 200
            equalStarNumberReSyntax.SetSyntax("^(?<v_Operator1>=\\*=\\s)(?<n_Operand1>([1-9]\\d?|1\\d\\d|200))$");
            equalStarNumberReSyntax.FormatNameListAdd("v_Operator1");
            equalStarNumberReSyntax.FormatNameListAdd("n_Operand1");
            syntaxList.Add(equalStarNumberReSyntax);

            // The word POST takes the place of the number, and the marker with its single
            // whitespace character lands in v_Operator1.
            RegularExpressionSyntax equalStarPostReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for =*= POST
            equalStarPostReSyntax.SetSyntax("^(?<v_Operator1>=\\*=\\s)(?<n_Operand1>POST)$");
            equalStarPostReSyntax.FormatNameListAdd("v_Operator1");
            equalStarPostReSyntax.FormatNameListAdd("n_Operand1");
            syntaxList.Add(equalStarPostReSyntax);

            // Same 1-200 range as the =*= rule; only the marker text differs.
            RegularExpressionSyntax underscoreStarNumberReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for _*_ followed by a number from 1 to 200
            underscoreStarNumberReSyntax.SetSyntax("^(?<v_Operator1>_\\*_\\s)(?<n_Operand1>([1-9]\\d?|1\\d\\d|200))$");
            underscoreStarNumberReSyntax.FormatNameListAdd("v_Operator1");
            underscoreStarNumberReSyntax.FormatNameListAdd("n_Operand1");
            syntaxList.Add(underscoreStarNumberReSyntax);

            // A bare '#' line. .NET treats \# as a literal '#'.
            RegularExpressionSyntax hashReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for #
            hashReSyntax.SetSyntax("^(?<n_Operator1>\\#)$");
            hashReSyntax.FormatNameListAdd("n_Operator1");
            syntaxList.Add(hashReSyntax);

            // '# 5' differs from the bare '#' rule by its required whitespace and number. '#5'
            // without the space fits neither rule.
            RegularExpressionSyntax hashNumberReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for # followed by a number from 1 to 200
            hashNumberReSyntax.SetSyntax("^(?<v_Operator1>\\#\\s)(?<n_Operand1>([1-9]\\d?|1\\d\\d|200))$");
            hashNumberReSyntax.FormatNameListAdd("v_Operator1");
            hashNumberReSyntax.FormatNameListAdd("n_Operand1");
            syntaxList.Add(hashNumberReSyntax);

            // The '#D' variant with the same 1-200 range; '#D 200' is the largest value accepted.
            RegularExpressionSyntax hashDNumberReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for #D followed by a number from 1 to 200
            hashDNumberReSyntax.SetSyntax("^(?<v_Operator1>\\#D\\s)(?<n_Operand1>([1-9]\\d?|1\\d\\d|200))$");
            hashDNumberReSyntax.FormatNameListAdd("v_Operator1");
            hashDNumberReSyntax.FormatNameListAdd("n_Operand1");
            syntaxList.Add(hashDNumberReSyntax);

            // END is tried first. For 'ENDC' it fails at the end anchor, so the alternation moves
            // on to ENDC, and for 'ENDCN' on to ENDCN.
            RegularExpressionSyntax endReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for END, ENDC or ENDCN
            endReSyntax.SetSyntax("^(?<n_Operator1>(END|ENDC|ENDCN))$");
            endReSyntax.FormatNameListAdd("n_Operator1");
            syntaxList.Add(endReSyntax);

            #endregion

            #region exchange Sub Programs

            // EXCH1 to EXCH3, followed with no space by either an %MW table with its ':' suffix or
            // a symbol, e.g. '[EXCH2%MW10:4]'.
            RegularExpressionSyntax exchangeSubReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [EXCH1,EXCH2,EXCH3 operand]
            //Group 1 -> '[', which should be highlighted
            //Group 2 -> symbol, which should be highlighted
            //Group 3 -> operand, should be highlighted by key word
            //Group 4 -> ']', which should be highlighted
            exchangeSubReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<v_Operator1>EXCH[1-3])(?<s_Operand1>(%MW(\\d+):(\\d+)|" + symbolGroup + "))(?<n_CloseBrace>])$");
            exchangeSubReSyntax.FormatNameListAdd("s_OpenBrace");
            exchangeSubReSyntax.FormatNameListAdd("v_Operator1");
            exchangeSubReSyntax.FormatNameListAdd("s_Operand1");
            exchangeSubReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(exchangeSubReSyntax);
            
            #endregion

            #region Special Messages like %MSG1.D, %MSG1.E

            // Only %MSG1 to %MSG3 with the suffix .D or .E pass; '%MSG4.D' and '%MSG1.X' fail.
            RegularExpressionSyntax specialMessageReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for %MSG1.D to %MSG3.E
            //Group 1 -> symbol, which should be highlighted
            specialMessageReSyntax.SetSyntax("^(?<v_Operator1>%MSG[1-3]\\.[DE])$");
            specialMessageReSyntax.FormatNameListAdd("v_Operator1");
            syntaxList.Add(specialMessageReSyntax);
            
            #endregion

            #region Assignments

            RegularExpressionSyntax bitStringAssignReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [bit string := bit string]
            bitStringAssignReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%M(\\d+):(\\d+)|%S(\\d+):(\\d+)|%Q(\\d+)(\\.\\d+):(\\d+)|%QN(\\d+\\.\\d+\\.\\d+):(\\d+)|%X(\\d+):(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(%M(\\d+):(\\d+)|%S(\\d+):(\\d+)|%Q(\\d+)(\\.\\d+):(\\d+)|%I(\\d+)(\\.\\d+):(\\d+)|%QN(\\d+\\.\\d+\\.\\d+):(\\d+)|%IN(\\d+\\.\\d+\\.\\d+):(\\d+)|%X(\\d+):(\\d+)|" + symbolGroup + "))(?<n_CloseBrace>])$");
            bitStringAssignReSyntax.FormatNameListAdd("s_OpenBrace");
            bitStringAssignReSyntax.FormatNameListAdd("s_Operand1");
            bitStringAssignReSyntax.FormatNameListAdd("s_Operator1");
            bitStringAssignReSyntax.FormatNameListAdd("s_Operand2");
            bitStringAssignReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(bitStringAssignReSyntax);

            // The right side adds %TMn.V/.P and %Cn.V/.P, with n limited to 0-127 by
            // ([0-9]?[0-9]|1[01][0-9]|12[0-7]), plus %R0 to %R3 with .I or .O. '%TM127.P' passes;
            // '%C128.V' fails every branch. The left side also accepts an indexed %MW0[%MW1].
            RegularExpressionSyntax wordFromBitStringReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [word := bit string or timer, counter or register value]
            wordFromBitStringReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%SW(\\d+)|%MW(\\d+)\\[%MW(\\d+)]|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(%M(\\d+):(\\d+)|%S(\\d+):(\\d+)|%Q(\\d+)(\\.\\d+):(\\d+)|%I(\\d+)(\\.\\d+):(\\d+)|%QN(\\d+\\.\\d+\\.\\d+):(\\d+)|%IN(\\d+\\.\\d+\\.\\d+):(\\d+)|%X(\\d+):(\\d+)|%(TM|C)([0-9]?[0-9]|1[01][0-9]|12[0-7])\\.[VP]|%R[0-3]\\.[IO]|" + symbolGroup + "))(?<n_CloseBrace>])$");
            wordFromBitStringReSyntax.FormatNameListAdd("s_OpenBrace");
            wordFromBitStringReSyntax.FormatNameListAdd("s_Operand1");
            wordFromBitStringReSyntax.FormatNameListAdd("s_Operator1");
            wordFromBitStringReSyntax.FormatNameListAdd("s_Operand2");
            wordFromBitStringReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(wordFromBitStringReSyntax);

            // A double-word destination, plain or indexed such as %MD0[%MW1], filled from the same
            // bit-string list, e.g. '[%MD0:=%M0:32]'.
            RegularExpressionSyntax doubleWordFromBitStringReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MD := bit string]
            doubleWordFromBitStringReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MD(\\d+)|%MD(\\d+)\\[%MW(\\d+)]|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(%M(\\d+):(\\d+)|%S(\\d+):(\\d+)|%Q(\\d+)(\\.\\d+):(\\d+)|%I(\\d+)(\\.\\d+):(\\d+)|%QN(\\d+\\.\\d+\\.\\d+):(\\d+)|%IN(\\d+\\.\\d+\\.\\d+):(\\d+)|%X(\\d+):(\\d+)|" + symbolGroup + "))(?<n_CloseBrace>])$");
            doubleWordFromBitStringReSyntax.FormatNameListAdd("s_OpenBrace");
            doubleWordFromBitStringReSyntax.FormatNameListAdd("s_Operand1");
            doubleWordFromBitStringReSyntax.FormatNameListAdd("s_Operator1");
            doubleWordFromBitStringReSyntax.FormatNameListAdd("s_Operand2");
            doubleWordFromBitStringReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(doubleWordFromBitStringReSyntax);

            // The reverse direction: a bit string on the left receives any word or double word,
            // including indexed forms, e.g. '[%M0:16:=%MW5]'. Literal values are matched by the
            // next rule instead.
            RegularExpressionSyntax bitStringFromWordReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [bit string := word or double word]
            bitStringFromWordReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%M(\\d+):(\\d+)|%S(\\d+):(\\d+)|%Q(\\d+)(\\.\\d+):(\\d+)|%QN(\\d+\\.\\d+\\.\\d+):(\\d+)|%X(\\d+):(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%SW(\\d+)|%MW(\\d+)\\[%MW(\\d+)]|%KW(\\d+)\\[%MW(\\d+)]|%MD(\\d+)|%KD(\\d+)|%MD(\\d+)\\[%MW(\\d+)]|%KD(\\d+)\\[%MW(\\d+)]|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<n_CloseBrace>])$");
            bitStringFromWordReSyntax.FormatNameListAdd("s_OpenBrace");
            bitStringFromWordReSyntax.FormatNameListAdd("s_Operand1");
            bitStringFromWordReSyntax.FormatNameListAdd("s_Operator1");
            bitStringFromWordReSyntax.FormatNameListAdd("s_Operand2");
            bitStringFromWordReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(bitStringFromWordReSyntax);

            // Integer or hex values into a bit string, e.g. '[%M0:16:=16#00FF]' or
            // '[%Q0.0:8:=-1]'.
            RegularExpressionSyntax bitStringFromValueReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [bit string := integer or hex value]
            bitStringFromValueReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%M(\\d+):(\\d+)|%S(\\d+):(\\d+)|%Q(\\d+)(\\.\\d+):(\\d+)|%QN(\\d+\\.\\d+\\.\\d+):(\\d+)|%X(\\d+):(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(-?\\d+|(16)?#[0-9a-fA-F]+))(?<n_CloseBrace>])$");
            bitStringFromValueReSyntax.FormatNameListAdd("s_OpenBrace");
            bitStringFromValueReSyntax.FormatNameListAdd("s_Operand1");
            bitStringFromValueReSyntax.FormatNameListAdd("s_Operator1");
            bitStringFromValueReSyntax.FormatNameListAdd("s_Operand2");
            bitStringFromValueReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(bitStringFromValueReSyntax);

            // Word copy. In '[%MW0[%MW1]:=%KW2]' the left side first matches %MW0 through
            // %MW(\d+). ':=' then fails against '[', so the engine backtracks to the indexed
            // alternative %MW(\d+)\[%MW(\d+)].
            RegularExpressionSyntax wordAssignReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [word := word]
            wordAssignReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%SW(\\d+)|%MW(\\d+)\\[%MW(\\d+)]|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%SW(\\d+)|%MW(\\d+)\\[%MW(\\d+)]|%KW(\\d+)\\[%MW(\\d+)]|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<n_CloseBrace>])$");
            wordAssignReSyntax.FormatNameListAdd("s_OpenBrace");
            wordAssignReSyntax.FormatNameListAdd("s_Operand1");
            wordAssignReSyntax.FormatNameListAdd("s_Operator1");
            wordAssignReSyntax.FormatNameListAdd("s_Operand2");
            wordAssignReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(wordAssignReSyntax);

            // Double-word copy, e.g. '[%MD0:=%KD4]'. Indexed %MD or %KD forms are accepted on the
            // right, and indexed %MD on the left.
            RegularExpressionSyntax doubleWordAssignReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MD := MD or KD]
            doubleWordAssignReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MD(\\d+)|%MD(\\d+)\\[%MW(\\d+)]|" + symbolGroup + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<s_Operator1>:=)(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)|%MD(\\d+)\\[%MW(\\d+)]|%KD(\\d+)\\[%MW(\\d+)]|" + symbolGroup + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<n_CloseBrace>])$");
            doubleWordAssignReSyntax.FormatNameListAdd("s_OpenBrace");
            doubleWordAssignReSyntax.FormatNameListAdd("s_Operand1");
            doubleWordAssignReSyntax.FormatNameListAdd("s_Operator1");
            doubleWordAssignReSyntax.FormatNameListAdd("s_Operand2");
            doubleWordAssignReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(doubleWordAssignReSyntax);

            // Accepts '[%MW3:=-20]', '[%MW3:=#1F]' and the quoted form. The quotes must enclose
            // exactly two characters from the 7-bit range \x00-\x7F.
            RegularExpressionSyntax wordValueReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [word := integer, hex or two character value]
            wordValueReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%SW(\\d+)|%MW(\\d+)\\[%MW(\\d+)]|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(-?\\d+|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"))(?<n_CloseBrace>])$");
            wordValueReSyntax.FormatNameListAdd("s_OpenBrace");
            wordValueReSyntax.FormatNameListAdd("s_Operand1");
            wordValueReSyntax.FormatNameListAdd("s_Operator1");
            wordValueReSyntax.FormatNameListAdd("s_Operand2");
            wordValueReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(wordValueReSyntax);

            // Bit targets are word bits with ':X', or %M, %S, dotted %Q and %QN; no symbol is
            // offered on the left. The value must be true, false, 1 or 0, e.g. '[%MW2:X5:=true]'.
            RegularExpressionSyntax bitValueReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [bit := true, false, 1 or 0]
            bitValueReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MW(\\d+):X(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QWE(\\d+):X(\\d+)|%QWM(\\d+):X(\\d+)|%SW(\\d+):X(\\d+)|%M(\\d+)|%S(\\d+)|%Q(\\d+)(\\.\\d+)|%QN(\\d+\\.\\d+\\.\\d+)))(?<s_Operator1>:=)(?<s_Operand2>((true|false|1|0)))(?<n_CloseBrace>])$");
            bitValueReSyntax.FormatNameListAdd("s_OpenBrace");
            bitValueReSyntax.FormatNameListAdd("s_Operand1");
            bitValueReSyntax.FormatNameListAdd("s_Operator1");
            bitValueReSyntax.FormatNameListAdd("s_Operand2");
            bitValueReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(bitValueReSyntax);

            // An integer or hex value into a double word or symbol, e.g. '[%MD4:=16#FFFF0000]'.
            RegularExpressionSyntax doubleWordValueReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MD := integer or hex value]
            doubleWordValueReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MD(\\d+)|%MD(\\d+)\\[%MW(\\d+)]|" + symbolGroup + "|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<s_Operator1>:=)(?<s_Operand2>(-?\\d+|(16)?#[0-9a-fA-F]+))(?<n_CloseBrace>])$");
            doubleWordValueReSyntax.FormatNameListAdd("s_OpenBrace");
            doubleWordValueReSyntax.FormatNameListAdd("s_Operand1");
            doubleWordValueReSyntax.FormatNameListAdd("s_Operator1");
            doubleWordValueReSyntax.FormatNameListAdd("s_Operand2");
            doubleWordValueReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(doubleWordValueReSyntax);

            // Real copy between %MF, %KF and indexed forms, e.g. '[%MF0:=%KF2[%MW1]]'. Here the
            // backtracking works as in the word copy rule.
            RegularExpressionSyntax floatAssignReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MF := MF or KF]
            floatAssignReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MF(\\d+)|%MF(\\d+)\\[%MW(\\d+)]|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|%MF(\\d+)\\[%MW(\\d+)]|%KF(\\d+)\\[%MW(\\d+)]|" + symbolGroup + "))(?<n_CloseBrace>])$");
            floatAssignReSyntax.FormatNameListAdd("s_OpenBrace");
            floatAssignReSyntax.FormatNameListAdd("s_Operand1");
            floatAssignReSyntax.FormatNameListAdd("s_Operator1");
            floatAssignReSyntax.FormatNameListAdd("s_Operand2");
            floatAssignReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(floatAssignReSyntax);

            // Both separators are allowed, so '[%MF0:=2,5]' matches just as '[%MF0:=2.5]' does.
            RegularExpressionSyntax floatValueReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MF := real value]
            floatValueReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MF(\\d+)|%MF(\\d+)\\[%MW(\\d+)]|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>-?\\d+(\\.|,)?\\d*([eE][\\-\\+]?\\d+)?)(?<n_CloseBrace>])$");
            floatValueReSyntax.FormatNameListAdd("s_OpenBrace");
            floatValueReSyntax.FormatNameListAdd("s_Operand1");
            floatValueReSyntax.FormatNameListAdd("s_Operator1");
            floatValueReSyntax.FormatNameListAdd("s_Operand2");
            floatValueReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(floatValueReSyntax);

            #endregion

            #region Table Assignments

            // Table destinations are %MW or %SW tables and %QWN address tables, each with its ':'
            // count, e.g. '[%MW0:10:=0]' or '[%QWN0.1.2:4:=#FF]'.
            RegularExpressionSyntax wordTableValueReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [word table := integer, hex or two character value]
            wordTableValueReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MW(\\d+):(\\d+)|%SW(\\d+):(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(-?\\d+|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"))(?<n_CloseBrace>])$");
            wordTableValueReSyntax.FormatNameListAdd("s_OpenBrace");
            wordTableValueReSyntax.FormatNameListAdd("s_Operand1");
            wordTableValueReSyntax.FormatNameListAdd("s_Operator1");
            wordTableValueReSyntax.FormatNameListAdd("s_Operand2");
            wordTableValueReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(wordTableValueReSyntax);

            // An integer or hex value into an %MD table, e.g. '[%MD0:4:=-1]'.
            RegularExpressionSyntax doubleWordTableValueReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MD table := integer or hex value]
            doubleWordTableValueReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MD(\\d+):(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(-?\\d+|(16)?#[0-9a-fA-F]+))(?<n_CloseBrace>])$");
            doubleWordTableValueReSyntax.FormatNameListAdd("s_OpenBrace");
            doubleWordTableValueReSyntax.FormatNameListAdd("s_Operand1");
            doubleWordTableValueReSyntax.FormatNameListAdd("s_Operator1");
            doubleWordTableValueReSyntax.FormatNameListAdd("s_Operand2");
            doubleWordTableValueReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(doubleWordTableValueReSyntax);

            // A single word on the right. The mixed rule that follows adds tables and literals to
            // the right-hand list.
            RegularExpressionSyntax wordTableAssignReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [word table := word]
            wordTableAssignReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MW(\\d+):(\\d+)|%SW(\\d+):(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%SW(\\d+)|" + InstructionConstants.FunctionBlockWords + "|" + symbolGroup + "))(?<n_CloseBrace>])$");
            wordTableAssignReSyntax.FormatNameListAdd("s_OpenBrace");
            wordTableAssignReSyntax.FormatNameListAdd("s_Operand1");
            wordTableAssignReSyntax.FormatNameListAdd("s_Operator1");
            wordTableAssignReSyntax.FormatNameListAdd("s_Operand2");
            wordTableAssignReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(wordTableAssignReSyntax);

            // '[%MW0:4:=%MW10:4]' copies a table into a table. The plain %MW(\d+) alternative
            // comes first: it takes %MW10, fails when ']' meets ':', and the engine backtracks to
            // the %MW(\d+):(\d+) table form. %IWN and %QWN tables with ':' also appear here.
            RegularExpressionSyntax wordTableMixedReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [word table := word, word table or value]
            wordTableMixedReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MW(\\d+):(\\d+)|%SW(\\d+):(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWN(\\d+\\.\\d+\\.\\d+):(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):(\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%SW(\\d+)|%MW(\\d+):(\\d+)|%SW(\\d+):(\\d+)|-?\\d+|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"|" + symbolGroup + "))(?<n_CloseBrace>])$");
            wordTableMixedReSyntax.FormatNameListAdd("s_OpenBrace");
            wordTableMixedReSyntax.FormatNameListAdd("s_Operand1");
            wordTableMixedReSyntax.FormatNameListAdd("s_Operator1");
            wordTableMixedReSyntax.FormatNameListAdd("s_Operand2");
            wordTableMixedReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(wordTableMixedReSyntax);

            // A single %MD, %KD or symbol into an %MD table, e.g. '[%MD0:8:=%KD1]'.
            RegularExpressionSyntax doubleWordTableAssignReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MD table := MD or KD]
            doubleWordTableAssignReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MD(\\d+):(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)|" + symbolGroup + "))(?<n_CloseBrace>])$");
            doubleWordTableAssignReSyntax.FormatNameListAdd("s_OpenBrace");
            doubleWordTableAssignReSyntax.FormatNameListAdd("s_Operand1");
            doubleWordTableAssignReSyntax.FormatNameListAdd("s_Operator1");
            doubleWordTableAssignReSyntax.FormatNameListAdd("s_Operand2");
            doubleWordTableAssignReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(doubleWordTableAssignReSyntax);

            // Table to table for double words: both sides carry ':' counts, e.g.
            // '[%MD0:8:=%KD0:8]'.
            RegularExpressionSyntax doubleWordTableCopyReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MD table := MD or KD table]
            doubleWordTableCopyReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MD(\\d+):(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(%MD(\\d+):(\\d+)|%KD(\\d+):(\\d+)|" + symbolGroup + "))(?<n_CloseBrace>])$");
            doubleWordTableCopyReSyntax.FormatNameListAdd("s_OpenBrace");
            doubleWordTableCopyReSyntax.FormatNameListAdd("s_Operand1");
            doubleWordTableCopyReSyntax.FormatNameListAdd("s_Operator1");
            doubleWordTableCopyReSyntax.FormatNameListAdd("s_Operand2");
            doubleWordTableCopyReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(doubleWordTableCopyReSyntax);

            // The same real literal pattern as the scalar rules, so '[%MF0:5:=1,5]' matches.
            RegularExpressionSyntax floatTableValueReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MF table := real value]
            floatTableValueReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MF(\\d+):(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>-?\\d+(\\.|,)?\\d*([eE][\\-\\+]?\\d+)?)(?<n_CloseBrace>])$");
            floatTableValueReSyntax.FormatNameListAdd("s_OpenBrace");
            floatTableValueReSyntax.FormatNameListAdd("s_Operand1");
            floatTableValueReSyntax.FormatNameListAdd("s_Operator1");
            floatTableValueReSyntax.FormatNameListAdd("s_Operand2");
            floatTableValueReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(floatTableValueReSyntax);

            // A single %MF, %KF or symbol into an %MF table.
            RegularExpressionSyntax floatTableAssignReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MF table := MF or KF]
            floatTableAssignReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MF(\\d+):(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|" + symbolGroup + "))(?<n_CloseBrace>])$");
            floatTableAssignReSyntax.FormatNameListAdd("s_OpenBrace");
            floatTableAssignReSyntax.FormatNameListAdd("s_Operand1");
            floatTableAssignReSyntax.FormatNameListAdd("s_Operator1");
            floatTableAssignReSyntax.FormatNameListAdd("s_Operand2");
            floatTableAssignReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(floatTableAssignReSyntax);

            // Combines the two previous shapes: a single real address, a real table, a literal or
            // a symbol on the right, e.g. '[%MF0:4:=%KF0:4]'.
            RegularExpressionSyntax floatTableMixedReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [MF table := MF, KF, MF or KF table or real value]
            floatTableMixedReSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MF(\\d+):(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|%MF(\\d+):(\\d+)|%KF(\\d+):(\\d+)|-?\\d+(\\.|,)?\\d*([eE][\\-\\+]?\\d+)?|" + symbolGroup + "))(?<n_CloseBrace>])$");
            floatTableMixedReSyntax.FormatNameListAdd("s_OpenBrace");
            floatTableMixedReSyntax.FormatNameListAdd("s_Operand1");
            floatTableMixedReSyntax.FormatNameListAdd("s_Operator1");
            floatTableMixedReSyntax.FormatNameListAdd("s_Operand2");
            floatTableMixedReSyntax.FormatNameListAdd("n_CloseBrace");
            syntaxList.Add(floatTableMixedReSyntax);

            #endregion

            #region Read IMM In write IMM OUT Set

            // READ_IMM_IN and WRITE_IMM_OUT share one shape, e.g. '[%MW0:=READ_IMM_IN(2)]': a word
            // or symbol destination and one argument that is %MW, %KW, a signed integer or a
            // symbol.
            RegularExpressionSyntax readIMMInReSyntax = new RegularExpressionSyntax();

            //Syntax Matching for [Variable := READ_IMM_IN or WRITE_IMM_OUT(MW or KW or INT)]
            //Group 1   -> [
            //Group 2   -> Operand
            //Group 3   -> Operator
            //Group 4   -> Operator
            //Group 5   -> (
            //Group 6   -> Operand
            //Group 7   -> )
            //Group 8   -> ]
            readIMMInReSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)|" + symbolGroup + "))(?<s_Operator1>:=)(?<s_Operator2>(READ_IMM_IN|WRITE_IMM_OUT))(?<s_OpenBrace2>\\()(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|-?\\d+|" + symbolGroup + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            readIMMInReSyntax.FormatNameListAdd("s_OpenBrace1");
            readIMMInReSyntax.FormatNameListAdd("s_Operand1");
            readIMMInReSyntax.FormatNameListAdd("s_Operator1");
            readIMMInReSyntax.FormatNameListAdd("s_Operator2");
            readIMMInReSyntax.FormatNameListAdd("s_OpenBrace2");
            readIMMInReSyntax.FormatNameListAdd("s_Operand2");
            readIMMInReSyntax.FormatNameListAdd("s_CloseBrace2");
            readIMMInReSyntax.FormatNameListAdd("n_CloseBrace1");
            syntaxList.Add(readIMMInReSyntax);
            

            #endregion

            // The list is returned as built, in insertion order.
            return syntaxList;
        }
    }
}

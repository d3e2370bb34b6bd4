/*
 * Builds the reference table the instruction validator uses to recognise each accepted line of
 * instruction-list code, with one RegularExpressionSyntax entry per instruction form.
 * InitializePatterns is the only member here: it creates a fresh list on each call, fills it in a
 * fixed order and returns it, sharing no state with other code. Each entry is set up the same way:
 * SetSyntax receives an anchored pattern whose named groups split the line into operator, operand
 * and bracket parts, then FormatNameListAdd records group names in left-to-right order. Operand
 * alternatives that many patterns share are spliced in from InstructionConstants fields instead of
 * being repeated inline.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    #region using

    using System.Collections.Generic;

    #endregion

    /// <summary>
    /// InsructionsChecker  return a default list containing all instructions with their corresponding syntax and a sample.
    /// </summary>
    public static partial class InstructionValidator
    {
        /// <summary>
        /// Initializes reference data structure for the checker, as a List of RegularExpressionSyntax elements.
        /// Each RegularExpressionSyntax element corresponds to a regular expression used to test a line of Ladder code.
        /// Each regular expression has a list of mapping items. Each item contains a regularexpression group name and the instruction value associated with it.
        /// This association is used to generate the instruction list.
        /// </summary>
        /// <returns>List of RegularExpressionSyntax elements</returns>
        private static IEnumerable<RegularExpressionSyntax> InitializePatterns()
        {
            // Entries are appended in the order written below and the list is returned whole, so
            // anything walking it sees exactly this source order. One line can fit more than one
            // entry: '[%MW1:=5]' is accepted by the word := constant pattern and again by the
            // broad assignment pattern near the end of the method. Reordering or removing entries
            // can therefore change which entry a caller meets first.
            List<RegularExpressionSyntax> reList = new List<RegularExpressionSyntax>();
            // Reused for every entry; each block assigns a new instance before calling SetSyntax,
            // so successive entries are configured on separate objects.
            RegularExpressionSyntax reSyntax;

            #region N Close Brace

            // A lone closing parenthesis is its own line. Forms such as 'AND( %I0.1' or
            // 'OR([%MW1>5]' open a parenthesis that none of their own patterns close, and this
            // entry accepts the separate ')' line.
            reSyntax = new RegularExpressionSyntax();
            // Only the exact text ')' matches; ' )' or ')x' are rejected because the anchors sit
            // directly around the group, apart from .NET letting $ match before a single trailing
            // newline.
            reSyntax.SetSyntax("^(?<n_CloseBrace>\\))$");
            // The recorded name must equal a group name defined inside the pattern just set.
            reSyntax.FormatNameListAdd("n_CloseBrace");
            reList.Add(reSyntax);
            #endregion

            #region Logical instructions

            #region Contact based logical instructions

            #region AND

            // Parenthesised AND: the operator text is 'AND(' followed by exactly one whitespace
            // character, e.g. 'AND( %I0.3' or 'AND( 1'; 'AND(  %I0.3' with two spaces does not
            // match.
            reSyntax = new RegularExpressionSyntax();
            // Each alternative carries its own ^ and $, so it must span the whole line, and .NET
            // lets every alternative reuse the same group names, so one name list serves them all.
            // Operand kinds are the constants 0 and 1, %VFCn.M or %HSCn.M, %Id.r, %Qd.r, %Mn, %Sn,
            // function-block outputs from InstructionConstants.FunctionBlockOutputs, %Xn,
            // %INa.b.c, %QNa.b.c and %QNSn. The %VFC/%HSC alternative is written after a plain
            // 'AND ' with no parenthesis.
            reSyntax.SetSyntax("^(?<v_Operator1>AND\\(\\s)(?<n_Operand1>[01])$|" + 
                                    "^(?<v_Operator1>AND\\s)(?<n_Operand1>%(VFC|HSC)(\\d+)\\.(M))$|" + 
                                    "^(?<v_Operator1>AND\\(\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\(\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))|" +
                                    "^(?<v_Operator1>AND\\(\\s)(?<n_Operand1>%([M](\\d+))$)|" +
                                    "^(?<v_Operator1>AND\\(\\s)(?<n_Operand1>%([S](\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\(\\s)(?<n_Operand1>" + InstructionConstants.FunctionBlockOutputs + ")$|" +
                                    "^(?<v_Operator1>AND\\(\\s)(?<n_Operand1>%([X]\\d+))$|" + 
                                    "^(?<v_Operator1>AND\\(\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" + 
                                    "^(?<v_Operator1>AND\\(\\s)(?<n_Operand1>%(QN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\(\\s)(?<n_Operand1>%(QNS(\\d+)))$");
            // Names go in the order the groups appear in the line: operator first, then operand.
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region AND NEG
            // Negated parenthesised AND, 'AND(N ' plus the operand. Unlike 'AND( ' it has no
            // constant 0/1 alternative, so 'AND(N 1' is rejected.
            reSyntax = new RegularExpressionSyntax();
            // The trailing empty string concatenated at the end adds nothing to the pattern; the
            // last alternative is closed by its own $.
            reSyntax.SetSyntax("^(?<v_Operator1>AND\\(N\\s)(?<n_Operand1>%(VFC|HSC)(\\d+)\\.(M))$|" + 
                                    "^(?<v_Operator1>AND\\(N\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" + 
                                    "^(?<v_Operator1>AND\\(N\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\(N\\s)(?<n_Operand1>%([M](\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\(N\\s)(?<n_Operand1>%([S](\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\(N\\s)(?<n_Operand1>" + InstructionConstants.FunctionBlockOutputs + ")$|" +
                                    "^(?<v_Operator1>AND\\(N\\s)(?<n_Operand1>%([X]\\d+))$|" +
                                    "^(?<v_Operator1>AND\\(N\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\(N\\s)(?<n_Operand1>%(QN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\(N\\s)(?<n_Operand1>%(QNS(\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region AND FALLING
            // Falling-edge 'AND(F ' accepts only %Id.r, %INa.b.c and %Mn, e.g. 'AND(F %M7';
            // outputs, %S bits and word bits have no edge form here.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>AND\\(F\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\(F\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\(F\\s)(?<n_Operand1>%([M](\\d+)))$"+
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region AND RAISING
            reSyntax = new RegularExpressionSyntax();
            // Rising-edge 'AND(R ' with the same three operand kinds as the falling form; 'AND(R
            // %I0.2' matches and 'AND(R %Q0.2' does not.
            reSyntax.SetSyntax("^(?<v_Operator1>AND\\(R\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\(R\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\(R\\s)(?<n_Operand1>%([M](\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region OR
            // Parenthesised OR, 'OR( ' plus one operand, with the operand kinds of 'AND( ', e.g.
            // 'OR( %S6'. Here the %VFCn.M/%HSCn.M form also follows 'OR( ', whereas the AND block
            // takes it after a plain 'AND '. Since every alternative is anchored, the different
            // order of alternatives does not change which lines match.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>OR\\(\\s)(?<n_Operand1>%(VFC|HSC)(\\d+)\\.(M))$|" +
                                    "^(?<v_Operator1>OR\\(\\s)(?<n_Operand1>[01])$|" +
                                    "^(?<v_Operator1>OR\\(\\s)(?<n_Operand1>" + InstructionConstants.FunctionBlockOutputs + ")$|" +
                                    "^(?<v_Operator1>OR\\(\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\(\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))|" +
                                    "^(?<v_Operator1>OR\\(\\s)(?<n_Operand1>%([M](\\d+))$)|" +
                                    "^(?<v_Operator1>OR\\(\\s)(?<n_Operand1>%([S](\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\(\\s)(?<n_Operand1>%([X]\\d+))$|" +
                                    "^(?<v_Operator1>OR\\(\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\(\\s)(?<n_Operand1>%(QN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\(\\s)(?<n_Operand1>%(QNS(\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region OR NEG
            // Negated parenthesised OR, 'OR(N ', with the same operand kinds as 'AND(N ', e.g.
            // 'OR(N %X3'; the 0/1 constants are again absent.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>OR\\(N\\s)(?<n_Operand1>%(VFC|HSC)(\\d+)\\.(M))$|" +
                                    "^(?<v_Operator1>OR\\(N\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\(N\\s)(?<n_Operand1>" + InstructionConstants.FunctionBlockOutputs + ")$|" +
                                    "^(?<v_Operator1>OR\\(N\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\(N\\s)(?<n_Operand1>%([M](\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\(N\\s)(?<n_Operand1>%([S](\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\(N\\s)(?<n_Operand1>%([X]\\d+))$|" +
                                    "^(?<v_Operator1>OR\\(N\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\(N\\s)(?<n_Operand1>%(QN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\(N\\s)(?<n_Operand1>%(QNS(\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region OR FALLING
            reSyntax = new RegularExpressionSyntax();
            // Falling-edge 'OR(F ' over %Id.r, %INa.b.c or %Mn only.
            reSyntax.SetSyntax("^(?<v_Operator1>OR\\(F\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\(F\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\(F\\s)(?<n_Operand1>%([M](\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region OR RAISING
            reSyntax = new RegularExpressionSyntax();
            // Rising-edge 'OR(R ' over the same three kinds, e.g. 'OR(R %IN1.2.3'; all three
            // dot-separated numbers are required for the %IN form.
            reSyntax.SetSyntax("^(?<v_Operator1>OR\\(R\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\(R\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\(R\\s)(?<n_Operand1>%([M](\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

			#region AND compare words
            // Compare block opened by a parenthesised AND or OR: 'AND(' or 'OR(' is followed
            // directly by '[' with no space, then a word operand, a comparison and a second
            // operand, and ']' ends the line, e.g. 'AND([%MW4>=%KW2]'. The operator alternation
            // lists '>' before '>=': for that example the engine first takes '>', fails to read
            // '=%KW2' as an operand, and backtracks to '>='.
            reSyntax = new RegularExpressionSyntax();

			// %KWx | %MWx | %IWd.r.m | %QWd.r.m
			reSyntax.SetSyntax("^(?<v_Operator1>(AND|OR)\\()(?<s_OpenBrace>\\[)"+
					"(?<s_Operand1>(%MW(\\d+)|%KW(\\d+)|" +
                        "%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|" +
                        "%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|" +
                        "%IWE(\\d+)|" +
                        "%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%SW(\\d+)|" +
                        InstructionConstants.FunctionBlockWords + "|" +
                        "%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|" +
                        "%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)))" +
                    "(?<s_Operator2>(>|>=|<|<=|=|<>))(?<s_Operand2>(" +
                    "%MW(\\d+)|%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|" +
					"%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%SW(\\d+)|%MW(\\d+)\\[%MW(\\d+)]|%KW(\\d+)\\[%MW(\\d+)]|" +
					"-?\\d+|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"|" +
					InstructionConstants.FunctionBlockWords + "|" +
					"%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|" +
					"%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)))" +
					"(?<n_CloseBrace>])$"
					);

			// Word forms written as %IW((?:\d+\.)?\d+\.\d+) take two or three dot-separated
			// numbers, so '%IW0.1' and '%IW1.0.2' both match. The second operand may also be an
			// indexed word such as '%MW10[%MW2]', a signed decimal like '-5', a hex constant
			// written '#1F' or '16#1F', or a double-quoted string of exactly two ASCII characters
			// such as "AB".
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);
			
			// %KDx | %MDx
			reSyntax = new RegularExpressionSyntax();
			// Double-word variant of the parenthesised compare: both sides use %MDn, %KDn or
			// double-word function-block values, and only the second side may be indexed, e.g.
			// 'OR([%MD2<%KD0[%MW1]]'. Signed decimal and hex constants are allowed on the right;
			// quoted strings are not.
			reSyntax.SetSyntax("^(?<v_Operator1>(AND|OR)\\()(?<s_OpenBrace>\\[)"+
					"(?<s_Operand1>(%MD(\\d+)|%KD(\\d+)|" +
						InstructionConstants.FunctionBlockDoubleWords + "))" +
					"(?<s_Operator2>(>|>=|<|<=|=|<>))(?<s_Operand2>(" +
					"%MD(\\d+)|%KD(\\d+)|%MD(\\d+)\\[%MW(\\d+)]|%KD(\\d+)\\[%MW(\\d+)]|" +
					"-?\\d+|(16)?#[0-9a-fA-F]+|" +
					InstructionConstants.FunctionBlockDoubleWords + "))" +
					"(?<n_CloseBrace>])$"
					);

			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// %KF | %MF
			reSyntax = new RegularExpressionSyntax();
			// Float compare inside 'AND(' or 'OR(': operands are %MFn or %KFn, the second
			// optionally indexed, or a decimal literal that may use a point or a comma plus an
			// exponent, e.g. 'AND([%MF0>1,5e3]'. A literal needs a leading digit, so '.5' is
			// rejected while '5.' is accepted.
			reSyntax.SetSyntax("^(?<v_Operator1>(AND|OR)\\()(?<s_OpenBrace>\\[)"+
					"(?<s_Operand1>(%MF(\\d+)|%KF(\\d+)))" +
					"(?<s_Operator2>(>|>=|<|<=|=|<>))(?<s_Operand2>(" +
					"%MF(\\d+)|%KF(\\d+)|%MF(\\d+)\\[%MW(\\d+)]|%KF(\\d+)\\[%MW(\\d+)]|" +
					"-?\\d+(\\.|,)?\\d*([eE][\\-\\+]?\\d+)?))" +
					"(?<n_CloseBrace>])$"
					);

			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// PTO
			reSyntax = new RegularExpressionSyntax();
            // Axis-parameter compare: the left side is one of the names spliced from
            // InstructionConstants.PtoAxisParameters, the only operators are '=' and '<>', and the
            // right side is %PTO with exactly one digit, so '%PTO10' is rejected here.
            reSyntax.SetSyntax("^(?<v_Operator1>(AND|OR)" +
                               "\\()(?<s_OpenBrace>\\[)" +
                               "(?<s_Operand1>" + InstructionConstants.PtoAxisParameters + ")" +
								"(?<s_Operator2>(=|<>))" +
                                "(?<s_Operand2>%PTO[0-9])(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// PTO Motion Table
			reSyntax = new RegularExpressionSyntax();
			// Same shape for motion tables: a name from
			// InstructionConstants.PtoMotionTableParameters compared with '=' or '<>' against a
			// single-digit %MTn.
			reSyntax.SetSyntax("^(?<v_Operator1>(AND|OR)" +
			                   "\\()(?<s_OpenBrace>\\[)" +
			                   "(?<s_Operand1>" + InstructionConstants.PtoMotionTableParameters + ")" +
			                   "(?<s_Operator2>(=|<>))" +
			                   "(?<s_Operand2>%MT[0-9])(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Drive
			reSyntax = new RegularExpressionSyntax();
			// Same shape for drives: a name from InstructionConstants.DriveAxisParameters compared
			// against a single-digit %DRVn.
			reSyntax.SetSyntax("^(?<v_Operator1>(AND|OR)" +
			                   "\\()(?<s_OpenBrace>\\[)" +
			                   "(?<s_Operand1>" + InstructionConstants.DriveAxisParameters + ")" +
			                   "(?<s_Operator2>(=|<>))" +
			                   "(?<s_Operand2>%DRV[0-9])(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);
			#endregion


			#region LD

            // Load: 'LD' followed by one whitespace character and a boolean operand, e.g. 'LD
            // %I0.1' or 'LD 1'. The %SCn.b bit runs from 0 to 255: '%SC1.255' matches through
            // 25[0-5], while '%SC1.256' fails because 2[0-4][0-9] and 25[0-5] stop at the second
            // or third digit and [01]?[0-9]?[0-9] covers only two digits before the anchor.
            // Leading zeros such as '%SC1.007' pass.
            reSyntax = new RegularExpressionSyntax();
            // Beyond the contact forms shared with 'AND( ', LD also accepts %IWNa.b.c:Xk and
            // %QWNa.b.c:Xk, outputs from InstructionConstants.FunctionBlockOutputsForContact,
            // %SBRn.b with b from 0 to 15, %SCn.b, and single word bits such as '%MW3:X7'. For
            // '%SBR2.16' the branch [0-9] takes '1', the anchor then fails on '6', and 1[0-5]
            // fails too, so the line is rejected.
            reSyntax.SetSyntax("^(?<v_Operator1>LD\\s)(?<n_Operand1>%(VFC|HSC)(\\d+)\\.(M))$|" + 
                                    "^(?<v_Operator1>LD\\s)(?<n_Operand1>[01])$|" + 
                                    "^(?<v_Operator1>LD\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>LD\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))$|" + 
                                    "^(?<v_Operator1>LD\\s)(?<n_Operand1>%([M](\\d+)))$|" +
                                    "^(?<v_Operator1>LD\\s)(?<n_Operand1>%([S](\\d+)))$|" +
                                    "^(?<v_Operator1>LD\\s)(?<n_Operand1>%([X]\\d+))$|" +
                                    "^(?<v_Operator1>LD\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>LD\\s)(?<n_Operand1>%(QN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>LD\\s)(?<n_Operand1>%(IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)))$|" +
                                    "^(?<v_Operator1>LD\\s)(?<n_Operand1>%(QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)))$|" +
                                    "^(?<v_Operator1>LD\\s)(?<n_Operand1>%(QNS(\\d+)))$|" + 
                                    "^(?<v_Operator1>LD\\s)(?<n_Operand1>" + InstructionConstants.FunctionBlockOutputsForContact + ")$|" +
                                    "^(?<v_Operator1>LD\\s)(?<n_Operand1>(%SBR(\\d+)\\.([0-9]|1[0-5])))$|" +
                                    "^(?<v_Operator1>LD\\s)(?<n_Operand1>(%SC(\\d+)\\.([01]?[0-9]?[0-9]|2[0-4][0-9]|25[0-5])))$|" +
                                    "^(?<v_Operator1>LD\\s)(?<n_Operand1>" +
                                        "(%MW(\\d+):X(\\d+)|%SW(\\d+):X(\\d+)|%KW(\\d+):X(\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWE(\\d+):X(\\d+)|" +
                                        "%QWE(\\d+):X(\\d+)|%QWM(\\d+):X(\\d+)|%IWM(\\d+):X(\\d+)|" +
                                        "%IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWNS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IWNS(\\d+):X(\\d+)))$" +
                                    "");
            // Every LD alternative defines these same two names, so one pair of calls covers all
            // of them.
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region LDN

            // Inverted load 'LDN ': the LD operand kinds except the constants 0 and 1 and the
            // %SCn.b form, e.g. 'LDN %MW3:X7'.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>LDN\\s)(?<n_Operand1>%(VFC|HSC)(\\d+)\\.(M))$|" +
                                    "^(?<v_Operator1>LDN\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>LDN\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>LDN\\s)(?<n_Operand1>%([M](\\d+)))$|" +
                                    "^(?<v_Operator1>LDN\\s)(?<n_Operand1>%([S](\\d+)))$|" +
                                    "^(?<v_Operator1>LDN\\s)(?<n_Operand1>%([X]\\d+))$|" +
                                    "^(?<v_Operator1>LDN\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>LDN\\s)(?<n_Operand1>%(QN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>LDN\\s)(?<n_Operand1>%(IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)))$|" +
                                    "^(?<v_Operator1>LDN\\s)(?<n_Operand1>%(QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)))$|" +
                                    "^(?<v_Operator1>LDN\\s)(?<n_Operand1>%(QNS(\\d+)))$|" +
                                    "^(?<v_Operator1>LDN\\s)(?<n_Operand1>" + InstructionConstants.FunctionBlockOutputsForContact + ")$|" +
                                    "^(?<v_Operator1>LDN\\s)(?<n_Operand1>(%SBR(\\d+)\\.([0-9]|1[0-5])))$|" +
                                    "^(?<v_Operator1>LDN\\s)(?<n_Operand1>" +
                                        "(%MW(\\d+):X(\\d+)|%SW(\\d+):X(\\d+)|%KW(\\d+):X(\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWE(\\d+):X(\\d+)|" +
                                        "%QWE(\\d+):X(\\d+)|%QWM(\\d+):X(\\d+)|%IWM(\\d+):X(\\d+)|" +
                                        "%IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWNS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IWNS(\\d+):X(\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region LDR


            // Rising-edge 'LDR ' over %Id.r, %INa.b.c and %Mn only, e.g. 'LDR %I0.0'.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>LDR\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>LDR\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>LDR\\s)(?<n_Operand1>%([M](\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region LDF


            // Falling-edge 'LDF ' with the same three operand kinds, e.g. 'LDF %M12'.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>LDF\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>LDF\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>LDF\\s)(?<n_Operand1>%([M](\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region AND Memory

            // Unparenthesised AND, e.g. 'AND %M3', accepting the LD operand kinds except %SCn.b.
            reSyntax = new RegularExpressionSyntax();
            // The word-bit alternative writes the operator as 'AND\(?\s', so both 'AND %MW3:X7'
            // and 'AND( %MW3:X7' match this entry; the 'AND( ' entry above has no word-bit
            // alternative, so this is where the parenthesised word-bit form is accepted.
            reSyntax.SetSyntax("^(?<v_Operator1>AND\\s)(?<n_Operand1>%(VFC|HSC)(\\d+)\\.(M))$|" +
                                    "^(?<v_Operator1>AND\\s)(?<n_Operand1>[01])$|" +
                                    "^(?<v_Operator1>AND\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\s)(?<n_Operand1>%([M](\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\s)(?<n_Operand1>%([S](\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\s)(?<n_Operand1>%([X]\\d+))$|" +
                                    "^(?<v_Operator1>AND\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\s)(?<n_Operand1>%(QN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\s)(?<n_Operand1>%(QNS(\\d+)))$|" +
                                    "^(?<v_Operator1>AND\\s)(?<n_Operand1>" + InstructionConstants.FunctionBlockOutputsForContact + ")$|" +
                                    "^(?<v_Operator1>AND\\s)(?<n_Operand1>(%SBR(\\d+)\\.([0-9]|1[0-5])))$|" +
                                    "^(?<v_Operator1>AND\\(?\\s)(?<n_Operand1>" +
                                        "(%MW(\\d+):X(\\d+)|%SW(\\d+):X(\\d+)|%KW(\\d+):X(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|" +
                                        "%QW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWE(\\d+):X(\\d+)|" +
                                        "%QWE(\\d+):X(\\d+)|%QWM(\\d+):X(\\d+)|%IWM(\\d+):X(\\d+)|" +
                                        "%IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWNS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IWNS(\\d+):X(\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region ANDN Memory

            // Negated AND 'ANDN ' with the operand kinds of the unparenthesised AND minus the 0/1
            // constants. Its word-bit alternative is written 'AND\(?N\s', so 'ANDN %MW3:X7' and
            // 'AND(N %MW3:X7' both match here.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>ANDN\\s)(?<n_Operand1>%(VFC|HSC)(\\d+)\\.(M))$|" +
                                    "^(?<v_Operator1>ANDN\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>ANDN\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>ANDN\\s)(?<n_Operand1>%([M](\\d+)))$|" +
                                    "^(?<v_Operator1>ANDN\\s)(?<n_Operand1>%([S](\\d+)))$|" +
                                    "^(?<v_Operator1>ANDN\\s)(?<n_Operand1>%([X]\\d+))$|" +
                                    "^(?<v_Operator1>ANDN\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>ANDN\\s)(?<n_Operand1>%(QN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>ANDN\\s)(?<n_Operand1>%(QNS(\\d+)))$|" +
                                    "^(?<v_Operator1>ANDN\\s)(?<n_Operand1>" + InstructionConstants.FunctionBlockOutputsForContact + ")$|" +
                                    "^(?<v_Operator1>ANDN\\s)(?<n_Operand1>(%SBR(\\d+)\\.([0-9]|1[0-5])))$|" +
                                    "^(?<v_Operator1>AND\\(?N\\s)(?<n_Operand1>" +
                                        "(%MW(\\d+):X(\\d+)|%SW(\\d+):X(\\d+)|%KW(\\d+):X(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|" +
                                        "%QW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWE(\\d+):X(\\d+)|" +
                                        "%QWE(\\d+):X(\\d+)|%QWM(\\d+):X(\\d+)|%IWM(\\d+):X(\\d+)|" +
                                        "%IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWNS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IWNS(\\d+):X(\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region ANDR Memory

            // Rising-edge 'ANDR ' over %Id.r, %INa.b.c and %Mn.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>ANDR\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>ANDR\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>ANDR\\s)(?<n_Operand1>%([M](\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region ANDF Memory

            // Falling-edge 'ANDF ' with identical operands; only the mnemonic letter differs from
            // the entry above.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>ANDF\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>ANDF\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>ANDF\\s)(?<n_Operand1>%([M](\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion


            #region OR Memory



            // Unparenthesised OR, e.g. 'OR %Q0.4' or 'OR 0'. As with AND, the word-bit alternative
            // takes an optional '(', so 'OR( %SW5:X2' also matches this entry.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>OR\\s)(?<n_Operand1>%(VFC|HSC)(\\d+)\\.(M))$|" +
                                    "^(?<v_Operator1>OR\\s)(?<n_Operand1>[01])$|" +
                                    "^(?<v_Operator1>OR\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\s)(?<n_Operand1>%([M](\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\s)(?<n_Operand1>%([S](\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\s)(?<n_Operand1>%([X]\\d+))$|" +
                                    "^(?<v_Operator1>OR\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\s)(?<n_Operand1>%(QN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\s)(?<n_Operand1>%(QNS(\\d+)))$|" +
                                    "^(?<v_Operator1>OR\\s)(?<n_Operand1>" + InstructionConstants.FunctionBlockOutputsForContact + ")$|" +
                                    "^(?<v_Operator1>OR\\s)(?<n_Operand1>(%SBR(\\d+)\\.([0-9]|1[0-5])))$|" +
                                    "^(?<v_Operator1>OR\\(?\\s)(?<n_Operand1>" +
                                        "(%MW(\\d+):X(\\d+)|%SW(\\d+):X(\\d+)|%KW(\\d+):X(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|" +
                                        "%QW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWE(\\d+):X(\\d+)|" +
                                        "%QWE(\\d+):X(\\d+)|%QWM(\\d+):X(\\d+)|%IWM(\\d+):X(\\d+)|" +
                                        "%IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWNS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IWNS(\\d+):X(\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region ORN Memory

            // Negated OR 'ORN '. Both the %SBRn.b and the word-bit alternatives use 'OR\(?N\s', so
            // 'ORN %SBR1.3', 'OR(N %SBR1.3' and 'OR(N %MW0:X1' all match this entry.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>ORN\\s)(?<n_Operand1>%(VFC|HSC)(\\d+)\\.(M))$|" +
                                    "^(?<v_Operator1>ORN\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>ORN\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>ORN\\s)(?<n_Operand1>%([M](\\d+)))$|" +
                                    "^(?<v_Operator1>ORN\\s)(?<n_Operand1>%([S](\\d+)))$|" +
                                    "^(?<v_Operator1>ORN\\s)(?<n_Operand1>%([X]\\d+))$|" +
                                    "^(?<v_Operator1>ORN\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>ORN\\s)(?<n_Operand1>%(QN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>ORN\\s)(?<n_Operand1>%(QNS(\\d+)))$|" +
                                    "^(?<v_Operator1>ORN\\s)(?<n_Operand1>" + InstructionConstants.FunctionBlockOutputsForContact + ")$|" +
                                    "^(?<v_Operator1>OR\\(?N\\s)(?<n_Operand1>(%SBR(\\d+)\\.([0-9]|1[0-5])))$|" +
                                    "^(?<v_Operator1>OR\\(?N\\s)(?<n_Operand1>" +
                                        "(%MW(\\d+):X(\\d+)|%SW(\\d+):X(\\d+)|%KW(\\d+):X(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|" +
                                        "%QW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWE(\\d+):X(\\d+)|" +
                                        "%QWE(\\d+):X(\\d+)|%QWM(\\d+):X(\\d+)|%IWM(\\d+):X(\\d+)|" +
                                        "%IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWNS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IWNS(\\d+):X(\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region ORR Memory

            // Rising-edge 'ORR ' over %Id.r, %INa.b.c or %Mn; the falling 'ORF ' entry below has
            // the same operands.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>ORR\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>ORR\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>ORR\\s)(?<n_Operand1>%([M](\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region ORF Memory

            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>ORF\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>ORF\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>ORF\\s)(?<n_Operand1>%([M](\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion


            #region XOR Memory

            // Exclusive OR 'XOR ' with the unparenthesised AND operand kinds minus the 0/1
            // constants. Unlike AND and OR, its word-bit alternative has no optional '(', so 'XOR(
            // %MW1:X0' is rejected.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>XOR\\s)(?<n_Operand1>%(VFC|HSC)(\\d+)\\.(M))$|" +
                                    "^(?<v_Operator1>XOR\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>XOR\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>XOR\\s)(?<n_Operand1>%([M](\\d+)))$|" +
                                    "^(?<v_Operator1>XOR\\s)(?<n_Operand1>%([S](\\d+)))$|" +
                                    "^(?<v_Operator1>XOR\\s)(?<n_Operand1>%([X]\\d+))$|" +
                                    "^(?<v_Operator1>XOR\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>XOR\\s)(?<n_Operand1>%(QN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>XOR\\s)(?<n_Operand1>%(QNS(\\d+)))$|" +
                                    "^(?<v_Operator1>XOR\\s)(?<n_Operand1>" + InstructionConstants.FunctionBlockOutputsForContact + ")$|" +
                                    "^(?<v_Operator1>XOR\\s)(?<n_Operand1>(%SBR(\\d+)\\.([0-9]|1[0-5])))$|" +
                                     "^(?<v_Operator1>XOR\\s)(?<n_Operand1>" +
                                        "(%MW(\\d+):X(\\d+)|%SW(\\d+):X(\\d+)|%KW(\\d+):X(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|" +
                                        "%QW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWE(\\d+):X(\\d+)|" +
                                        "%QWE(\\d+):X(\\d+)|%QWM(\\d+):X(\\d+)|%IWM(\\d+):X(\\d+)|" +
                                        "%IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWNS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IWNS(\\d+):X(\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region XORN Memory

            // 'XORN ' mirrors XOR apart from the trailing N in the mnemonic.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>XORN\\s)(?<n_Operand1>%(VFC|HSC)(\\d+)\\.(M))$|" +
                                    "^(?<v_Operator1>XORN\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>XORN\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>XORN\\s)(?<n_Operand1>%([M](\\d+)))$|" +
                                    "^(?<v_Operator1>XORN\\s)(?<n_Operand1>%([S](\\d+)))$|" +
                                    "^(?<v_Operator1>XORN\\s)(?<n_Operand1>%([X]\\d+))$|" +
                                    "^(?<v_Operator1>XORN\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>XORN\\s)(?<n_Operand1>%(QN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>XORN\\s)(?<n_Operand1>%(QNS(\\d+)))$|" +
                                    "^(?<v_Operator1>XORN\\s)(?<n_Operand1>" + InstructionConstants.FunctionBlockOutputsForContact + ")$|" +
                                    "^(?<v_Operator1>XORN\\s)(?<n_Operand1>(%SBR(\\d+)\\.([0-9]|1[0-5])))$|" +
                                     "^(?<v_Operator1>XORN\\s)(?<n_Operand1>" + 
                                        "(%MW(\\d+):X(\\d+)|%SW(\\d+):X(\\d+)|%KW(\\d+):X(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|" +
                                        "%QW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWE(\\d+):X(\\d+)|" +
                                        "%QWE(\\d+):X(\\d+)|%QWM(\\d+):X(\\d+)|%IWM(\\d+):X(\\d+)|" +
                                        "%IWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|" +
                                        "%IWNS((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%IWNS(\\d+):X(\\d+)))$"+
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region XORR Memory

            // 'XORR ' and, in the next entry, 'XORF ' accept only %Id.r, %INa.b.c and %Mn.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>XORR\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>XORR\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>XORR\\s)(?<n_Operand1>%([M](\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region XORF Memory

            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<v_Operator1>XORF\\s)(?<n_Operand1>%([I](\\d+)(\\.\\d+)))$|" +
                                    "^(?<v_Operator1>XORF\\s)(?<n_Operand1>%(IN(\\d+\\.\\d+\\.\\d+)))$|" +
                                    "^(?<v_Operator1>XORF\\s)(?<n_Operand1>%([M](\\d+)))$" +
                                    "");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);
            #endregion

            #region NOP
            // Operand-less mnemonics must fill the whole line: 'NOP' matches, while 'NOP %M1' or
            // 'NOPX' do not.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<n_Operator1>NOP)$");
            reSyntax.FormatNameListAdd("n_Operator1");
            reList.Add(reSyntax);
            #endregion

            #region N
            // A line consisting only of 'N'; the single group spans the whole line.
            reSyntax = new RegularExpressionSyntax();
            reSyntax.SetSyntax("^(?<n_Operator1>N)$");
            reSyntax.FormatNameListAdd("n_Operator1");
            reList.Add(reSyntax);
            #endregion

            #region above two

			// Bracketed word logic, '[' target ':=' source AND|OR|XOR source ']' with no spaces
			// anywhere, e.g. '[%MW5:=%MW1AND%KW2]'. Targets are %MW, %QW, %QWE, %QWM, %SW, %QWN or
			// function-block words; sources add inputs, %KW and constants. Because \d+ is greedy
			// and then backtracks, '[%MW5:=%MW12OR3]' splits into %MW12, OR and 3.
			reSyntax = new RegularExpressionSyntax();

            // %KWx | %MWx | %IWd.r.m | %QWd.r.m
            reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%SW(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|" +
                        InstructionConstants.FunctionBlockWords + "))" +
					"(?<s_Operator1>:=)(?<s_Operand2>" +
					"(%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%MW(\\d+)|%SW(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWNS(\\d+)|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"|-?\\d+|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<s_Operator2>(AND|OR|XOR))(?<s_Operand3>" +
					"(%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|" +
					"%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%MW(\\d+)|%SW(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWNS(\\d+)|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"|-?\\d+|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<n_CloseBrace>])$");

			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_Operand3");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// PTO axis assignment
			reSyntax = new RegularExpressionSyntax();
			// Axis assignment '[name:=%PTOn]' with the name from
			// InstructionConstants.PtoAxisParameters; unlike the compare forms, the %PTO index
			// here takes any number of digits, so '%PTO12' is accepted.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(" + InstructionConstants.PtoAxisParameters + "))" +
					"(?<s_Operator1>:=)(?<s_Operand2>(%PTO(\\d+)))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// PTO motion table assignment
			reSyntax = new RegularExpressionSyntax();
			// Motion-table assignment of the same shape, with a name from
			// InstructionConstants.PtoMotionTableParameters and a %MTn source of any digit count.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(" + InstructionConstants.PtoMotionTableParameters + "))" +
					"(?<s_Operator1>:=)(?<s_Operand2>(%MT(\\d+)))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// Drive axis assignment
			reSyntax = new RegularExpressionSyntax();
			// Drive assignment of the same shape, with a name from
			// InstructionConstants.DriveAxisParameters and a %DRVn source.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(" + InstructionConstants.DriveAxisParameters + "))" +
					"(?<s_Operator1>:=)(?<s_Operand2>(%DRV(\\d+)))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// NOT on words
			reSyntax = new RegularExpressionSyntax();
			// Word NOT, '[target:=NOT(source)]', e.g. '[%MW2:=NOT(%IW0.1)]'. The source list is
			// the word-logic source list without constants, so '[%MW2:=NOT(5)]' is rejected.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)" +
					"(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%SW(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<s_Operator1>:=)(?<s_Operator2>NOT)(?<s_OpenBrace2>\\()(?<s_Operand2>" +
					"(%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%MW(\\d+)|%SW(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWNS(\\d+)|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// +, -, *, /, REM on words
			reSyntax = new RegularExpressionSyntax();
			// Word arithmetic '[target:=a op b]' with op one of + - * / REM. A signed decimal can
			// sit next to '-': in '[%MW1:=5--3]' the first source is '5', the operator '-' and the
			// second source '-3'; in '[%MW1:=%MW2REM7]' the operator is REM.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%SW(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<s_Operator1>:=)(?<s_Operand2>" +
					"(%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%MW(\\d+)|%SW(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWNS(\\d+)|-?\\d+|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<s_Operator2>(\\+|-|\\*|/|REM))(?<s_Operand3>" +
					"(%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%MW(\\d+)|%SW(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWNS(\\d+)|-?\\d+|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_Operand3");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);
			
			// +, -, *, /, REM on double words: %MDx := %KDx | %MDx
			reSyntax = new RegularExpressionSyntax();
			// Double-word arithmetic: target %MDn or a double-word function-block value, sources
			// %MDn, %KDn, signed decimal or hex constants, e.g. '[%MD0:=%MD2*#10]'. %KDn appears
			// only as a source.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>(%MD(\\d+)|"+
					InstructionConstants.FunctionBlockDoubleWords + "))" +
					"(?<s_Operator1>:=)(?<s_Operand2>" +
					"(%MD(\\d+)|%KD(\\d+)|-?\\d+|(16)?#[0-9a-fA-F]+|"+
					InstructionConstants.FunctionBlockDoubleWords + "))" +
					"(?<s_Operator2>(\\+|-|\\*|/|REM))(?<s_Operand3>" +
					"(%MD(\\d+)|%KD(\\d+)|-?\\d+|(16)?#[0-9a-fA-F]+|" +
					InstructionConstants.FunctionBlockDoubleWords + "))" +
					"(?<n_CloseBrace>])$"
					);

			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_Operand3");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);


			// %INC/DEC %Index
			reSyntax = new RegularExpressionSyntax();
			// INC or DEC written directly after '[' with no separator, e.g. '[INC%MW3]' or
			// '[DEC%MD1]'. Word and double-word operands share this one pattern, including input
			// words %IWE, %IWM and %IWN.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operator1>(INC|DEC))(?<s_Operand1>"+
					"(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|"+
					"%IWE(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|" +
					"%SW(\\d+)|%MD(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|" +
					InstructionConstants.FunctionBlockWords + "|" +
					InstructionConstants.FunctionBlockDoubleWords + "))" +
					"(?<n_CloseBrace>])$"
					);

			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);
			#endregion

			#region above three
			reSyntax = new RegularExpressionSyntax();
			// SQRT or ABS on words, '[target:=SQRT(source)]', where the source may be a readable
			// word, a signed decimal, a hex constant or a two-character string, e.g.
			// '[%MW0:=ABS(-12)]'. Targets here omit function-block words.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%SW(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)))" +
                               "(?<s_Operator1>:=)(?<s_Operator2>(SQRT|ABS))(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|%IWE(\\d+)|" +
					"%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%MW(\\d+)|%SW(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|-?\\d+|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"))" +
					"(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

            reSyntax = new RegularExpressionSyntax();
            // Double-word SQRT or ABS: target %MDn only; source %MDn, %KDn, a signed decimal, a
            // double-word function-block value or a hex constant.
            reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MD(\\d+)))" +
							   "(?<s_Operator1>:=)(?<s_Operator2>(SQRT|ABS))(?<s_OpenBrace2>\\()" +
							   "(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)|-?\\d+|" + InstructionConstants.FunctionBlockDoubleWords + "|(16)?#[0-9a-fA-F]+))" +
							   "(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
            reSyntax.FormatNameListAdd("s_OpenBrace1");
            reSyntax.FormatNameListAdd("s_Operand1");
            reSyntax.FormatNameListAdd("s_Operator1");
            reSyntax.FormatNameListAdd("s_Operator2");
            reSyntax.FormatNameListAdd("s_OpenBrace2");
            reSyntax.FormatNameListAdd("s_Operand2");
            reSyntax.FormatNameListAdd("s_CloseBrace2");
            reSyntax.FormatNameListAdd("n_CloseBrace1");
            reList.Add(reSyntax);
			#endregion


			#region above four
			// +, -, *, / : %MFd := %MFd | %KFd | constant
			reSyntax = new RegularExpressionSyntax();
			// Float arithmetic with + - * / only, no REM; each source is %MFn, %KFn or a decimal
			// literal with optional point or comma and exponent, e.g. '[%MF0:=%KF2/2.5E-1]'. In
			// '[%MF0:=1e-2-3]' the first source takes '1e-2', since after '1' the next character
			// 'e' cannot be an operator, leaving '-' as the operator and '3' as the second source.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MF(\\d+)))" +
					"(?<s_Operator1>:=)(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|-?\\d+(\\.|,)?\\d*([eE][\\-\\+]?\\d+)?))" +
					"(?<s_Operator2>(\\+|-|\\*|/))(?<s_Operand3>(%MF(\\d+)|%KF(\\d+)|-?\\d+(\\.|,)?\\d*([eE][\\-\\+]?\\d+)?))" +
					"(?<n_CloseBrace>])$"
					);
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd(" ");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd(" ");
			reSyntax.FormatNameListAdd("s_Operand3");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// SQRT, ABS, LOG, EXP, LN: %KFd.m | %MFd.m
			reSyntax = new RegularExpressionSyntax();
			// Unary float functions SQRT, ABS, LOG, EXP and LN take %MFn or %KFn only, e.g.
			// '[%MF1:=LN(%KF0)]'; literal arguments are rejected.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)))"+
					"(?<s_Operator1>:=)(?<s_Operator2>(SQRT|ABS|LOG|EXP|LN))(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// TRUNC: %KFd.m | %MFd.m -> %MDa | %MFa
			reSyntax = new RegularExpressionSyntax();
			// TRUNC accepts either %MFn or %MDn as target and %MFn or %KFn as source, e.g.
			// '[%MD4:=TRUNC(%MF2)]'.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)|%MD(\\d+)))" + 
					"(?<s_Operator1>:=)(?<s_Operator2>TRUNC)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// EXPT %KFd.m | %MFd.m
			reSyntax = new RegularExpressionSyntax();
            // EXPT takes two comma-separated arguments with no spaces; the second may be a float,
            // a word or a decimal literal, e.g. '[%MF0:=EXPT(%MF2,%MW3)]'. Because a literal may
            // itself use a comma, '[%MF0:=EXPT(%MF2,1,5)]' reads the second argument as '1,5'.
            reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)))" +
							   "(?<s_Operator1>:=)(?<s_Operator2>EXPT)(?<s_OpenBrace2>\\()" +
							   "(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)))(?<s_Comma>,)(?<s_Operand3>(%MF(\\d+)|%KF(\\d+)|%MW(\\d+)|%KW(\\d+)|-?\\d+(\\.|,)?\\d*([eE][\\-\\+]?\\d+)?))" +
							   "(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");

            reSyntax.FormatNameListAdd("s_OpenBrace1");
            reSyntax.FormatNameListAdd("s_Operand1");
            reSyntax.FormatNameListAdd("s_Operator1");
            reSyntax.FormatNameListAdd("s_Operator2");
            reSyntax.FormatNameListAdd("s_OpenBrace2");
            reSyntax.FormatNameListAdd("s_Operand2");
            reSyntax.FormatNameListAdd("s_Comma");
            reSyntax.FormatNameListAdd("s_Operand3");
            reSyntax.FormatNameListAdd("s_CloseBrace2");
            reSyntax.FormatNameListAdd("n_CloseBrace1");
            reList.Add(reSyntax);

			// SIN, COS, TAN, ASIN, ACOS, ATAN: %KFd.m | %MFd.m
			reSyntax = new RegularExpressionSyntax();
			// SIN, COS, TAN, ASIN, ACOS and ATAN take %MFn or %KFn into %MFn, e.g.
			// '[%MF3:=ACOS(%KF1)]'.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)))" +
					"(?<s_Operator1>:=)(?<s_Operator2>(SIN|COS|TAN|ASIN|ACOS|ATAN))(?<s_OpenBrace2>\\()"+
					"(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// SUM, MAX, MIN _ ARR: %MD(d) : (n) @ %MF(d) : (n) | %KF(d) : (n) -> %MD(p) @ %MF(p)
			reSyntax = new RegularExpressionSyntax();
			// SUM_ARR, MAX_ARR and MIN_ARR read a colon-suffixed table: a %MD target takes a %MD
			// or %KD table and a %MF target a %MF or %KF table, e.g. '[%MD0:=SUM_ARR(%MD10:5)]'.
			// The two alternatives keep types paired, so '[%MD0:=MAX_ARR(%MF10:5)]' is rejected.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MD(\\d+)))" +
					"(?<s_Operator1>:=)(?<s_Operator2>(SUM|MAX|MIN)_ARR)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MD(\\d+):(\\d+)|%KD(\\d+):(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$|" +
					"^(?<s_OpenBrace1>\\[)(?<s_Operand1>%MF(\\d+))" +
					"(?<s_Operator1>:=)(?<s_Operator2>(SUM|MAX|MIN)_ARR)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MF(\\d+):(\\d+)|%KF(\\d+):(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// FIND_EQR, FIND_GTR, FIND_LTR, _ARR: %MD(d) : (n),%KD(d) : (n) @ %MD(f), %KD(f) -> %MW(p) @ %MW(p), %KW(p) 
            //or %MW(x) @ %MW(p), %KW(p)
			reSyntax = new RegularExpressionSyntax();
			// FIND_EQR, FIND_GTR and FIND_LTR write a %MWn target from a colon-suffixed table and
			// a single value of the same kind, e.g. '[%MW0:=FIND_GTR(%MD10:4,%KD1)]'. Double-word
			// and float arguments have separate alternatives, so a %MD table paired with a %MF
			// value is rejected.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)))(?<s_Operator1>:=)(?<s_Operator2>FIND_(EQR|GTR|LTR))(?<s_OpenBrace2>\\()(?<s_Operand2>(%MD(\\d+):(\\d+)|%KD(\\d+):(\\d+)))(?<s_Comma>,)(?<s_Operand3>(%MD(\\d+)|%KD(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$|" +  
                               "^(?<s_OpenBrace1>\\[)(?<s_Operand1>%MW(\\d+))(?<s_Operator1>:=)(?<s_Operator2>FIND_(EQR|GTR|LTR))(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+):(\\d+)|%KF(\\d+):(\\d+)))(?<s_Comma>,)(?<s_Operand3>(%MF(\\d+)|%KF(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$" +
                               "");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_Comma");
			reSyntax.FormatNameListAdd("s_Operand3");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// EQUAL_ARR: %MD(d) : (n) , %MD(d) : (n) @ %KD(f) : (n) , %KD(f) : (n) -> %MW(z) @ %KW(z)
            //or %MW(y) @ %KW(z)
			reSyntax = new RegularExpressionSyntax();
			// EQUAL_ARR takes two colon-suffixed tables of one kind, both double words or both
			// floats, into %MWn, e.g. '[%MW2:=EQUAL_ARR(%MD0:3,%KD6:3)]'.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)))(?<s_Operator1>:=)(?<s_Operator2>EQUAL_ARR)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MD(\\d+):(\\d+)|%KD(\\d+):(\\d+)))(?<s_Comma>,)(?<s_Operand3>(%MD(\\d+):(\\d+)|%KD(\\d+):(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$|" +
                               "^(?<s_OpenBrace1>\\[)(?<s_Operand1>%MW(\\d+))(?<s_Operator1>:=)(?<s_Operator2>EQUAL_ARR)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+):(\\d+)|%KF(\\d+):(\\d+)))(?<s_Comma>,)(?<s_Operand3>(%MF(\\d+):(\\d+)|%KF(\\d+):(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$" +
                               "");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_Comma");
			reSyntax.FormatNameListAdd("s_Operand3");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// OCCUR_ARR
			reSyntax = new RegularExpressionSyntax();
			// OCCUR_ARR has the FIND shape: one colon-suffixed table and one single value of
			// matching kind, into %MWn.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)))(?<s_Operator1>:=)(?<s_Operator2>OCCUR_ARR)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MD(\\d+):(\\d+)|%KD(\\d+):(\\d+)))(?<s_Comma>,)(?<s_Operand3>(%MD(\\d+)|%KD(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$|" +
                               "^(?<s_OpenBrace1>\\[)(?<s_Operand1>%MW(\\d+))(?<s_Operator1>:=)(?<s_Operator2>OCCUR_ARR)(?<s_OpenBrace2>\\()(?<s_Operand2>(%MF(\\d+):(\\d+)|%KF(\\d+):(\\d+)))(?<s_Comma>,)(?<s_Operand3>(%MF(\\d+)|%KF(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$" +
                               "");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_Comma");
			reSyntax.FormatNameListAdd("s_Operand3");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// SORT_ARR,ROL_ARR,ROR_ARR: %MW(p),%KW(p) @ %MD(s) : (l)
			reSyntax = new RegularExpressionSyntax();
            // SORT_ARR, ROL_ARR and ROR_ARR have no target and no ':='; the mnemonic follows '['
            // directly, then a %MW, %KW or integer argument and, after the comma, a %MD or %MF
            // table, e.g. '[ROL_ARR(2,%MF0:8)]'.
            reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operator1>(SORT|ROL|ROR)_ARR)(?<s_OpenBrace2>\\()" +
							   "(?<s_Operand1>(%MW(\\d+)|%KW(\\d+)|-?\\d+|(16)?#[0-9a-fA-F]+))(?<s_Comma>,)(?<s_Operand2>(%MD(\\d+):(\\d+)))" +
							   "(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$|" +
							   "^(?<s_OpenBrace1>\\[)(?<s_Operator1>(SORT|ROL|ROR)_ARR)(?<s_OpenBrace2>\\()" +
							   "(?<s_Operand1>(%MW(\\d+)|%KW(\\d+)|-?\\d+|(16)?#[0-9a-fA-F]+))(?<s_Comma>,)(?<s_Operand2>%MF(\\d+):(\\d+))" +
							   "(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Comma");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// LKUP: %MW(x) @ %MW(r1) || %KW(r1) @ (%KF(a1_1) @ %KF(by_1) , %KF(a1_2) @ %KF(by_2) , ... , %KF(a1_r1) @ %KF(by_r1))
			reSyntax = new RegularExpressionSyntax();
			// LKUP reads %MFn or a symbol made of a letter followed by letters, digits or
			// underscores, optionally with a '.name', ':name' or '[name]' suffix, plus a %MW, %KW
			// or integer second argument, e.g. '[%MW0:=LKUP(%MF10,%MW1)]'. \p{L} accepts any
			// Unicode letter.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)))(?<s_Operator1>:=)(?<s_Operator2>LKUP)(?<s_OpenBrace2>\\()" +
						"(?<s_Operand2>%MF(\\d+)|(([\\p{L}]{1}([\\p{L}0-9_]*)?([\\.:][\\p{L}0-9_]+|[\\[][\\p{L}0-9_]+[\\]])?)?))(?<s_Comma>,)(?<s_Operand3>(%MW(\\d+)|%KW(\\d+)|-?\\d+))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_Comma");
			reSyntax.FormatNameListAdd("s_Operand3");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);
			
			// MEAN: %KFd.m | %MFd.m
			reSyntax = new RegularExpressionSyntax();
			// MEAN reads a float table, %MFn:m or %KFn:m, into %MFn; a plain %MFn argument without
			// the colon suffix is rejected.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)))"+
					"(?<s_Operator1>:=)(?<s_Operator2>MEAN)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MF(\\d+):(\\d+)|%KF(\\d+):(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);
			#endregion

			#region above five
			// ST : %Qd.r.m || %Md || %Sd || %SBRd.r || %SCd.r || %VFC/HSCd.x || %MWn:Xb || %SWn:Xb || %QWd.r.m:Xb || %QWNd.r.m:Xb || %QWEn:Xb || %QWMn:Xb || %QNd.r.m
			reSyntax = new RegularExpressionSyntax();
			// 'ST ' followed by a writable bit: %Qd.r, %Mn, %Sn, %SBRn.b (0 to 15), %SCn.b (0 to
			// 255), %VFCn or %HSCn with suffix R, S or M, a word bit such as '%QW0.1:X3', or
			// %QNa.b.c. Input bits have no alternative, so 'ST %I0.1' is rejected.
			reSyntax.SetSyntax("^(?<v_Operator1>ST\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))$|" +
					"^(?<v_Operator1>ST\\s)(?<n_Operand1>%([M](\\d+)))$|" +
					"^(?<v_Operator1>ST\\s)(?<n_Operand1>%([S](\\d+)))$|" +
					"^(?<v_Operator1>ST\\s)(?<n_Operand1>(%SBR(\\d+)\\.([0-9]|1[0-5])))$|" +
					"^(?<v_Operator1>ST\\s)(?<n_Operand1>(%SC(\\d+)\\.([01]?[0-9]?[0-9]|2[0-4][0-9]|25[0-5])))$|" +
					"^(?<v_Operator1>ST\\s)(?<n_Operand1>%(VFC|HSC)(\\d+)\\.(R|S|M))$|" +
					"^(?<v_Operator1>ST\\s)(?<n_Operand1>" +
                          "(%MW(\\d+):X(\\d+)|%SW(\\d+):X(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%QWE(\\d+):X(\\d+)|" +
                          "%QWM(\\d+):X(\\d+)|%QN(\\d+\\.\\d+\\.\\d+)))$");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);

			// STN : %Qd.r.m || %Md || %Sd || %SBRd.r || %VFC/HSCd.x || %MWn:Xb || %SWn:Xb || %QWd.r.m:Xb || %QWEn:Xb || %QWMn:Xb || %QNd.r.m || %QWNd.r.m:Xb
			reSyntax = new RegularExpressionSyntax();
			// 'STN ' has the ST operand kinds minus %SCn.b; its word-bit group lists the same
			// forms as ST in a different order.
			reSyntax.SetSyntax("^(?<v_Operator1>STN\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))$|" +
					"^(?<v_Operator1>STN\\s)(?<n_Operand1>%([M](\\d+)))$|" +
					"^(?<v_Operator1>STN\\s)(?<n_Operand1>%([S](\\d+)))$|" +
					"^(?<v_Operator1>STN\\s)(?<n_Operand1>(%SBR(\\d+)\\.([0-9]|1[0-5])))$|" +
					"^(?<v_Operator1>STN\\s)(?<n_Operand1>%(VFC|HSC)(\\d+)\\.(R|S|M))$|" +
					"^(?<v_Operator1>STN\\s)(?<n_Operand1>" +
                          "(%MW(\\d+):X(\\d+)|%SW(\\d+):X(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QWE(\\d+):X(\\d+)|" +
                          "%QWM(\\d+):X(\\d+)|%QN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)))$");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);

			// S : %Qd.r.m || %Md || %Sd || %Xd || %SBRd.r || %MWn:Xb || %SWn:Xb || %QWd.r.m:Xb || %QWEn:Xb || %QWMn:Xb || %QWNd.r.m:Xb || %QNd.r.m
			reSyntax = new RegularExpressionSyntax();
			// 'S ' on bits adds %Xn to the store operands but has no %VFC, %HSC or %SC
			// alternative, e.g. 'S %X4'. 'S %C3' does not match here but does match the
			// function-block S entry later in the list.
			reSyntax.SetSyntax("^(?<v_Operator1>S\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))$|" +
					"^(?<v_Operator1>S\\s)(?<n_Operand1>%([M](\\d+)))$|" +
					"^(?<v_Operator1>S\\s)(?<n_Operand1>%([S](\\d+)))$|" +
					"^(?<v_Operator1>S\\s)(?<n_Operand1>%([X]\\d+))$|" +
					"^(?<v_Operator1>S\\s)(?<n_Operand1>(%SBR(\\d+)\\.([0-9]|1[0-5])))$|" +
					"^(?<v_Operator1>S\\s)(?<n_Operand1>" + 
                            "(%MW(\\d+):X(\\d+)|%SW(\\d+):X(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QWE(\\d+):X(\\d+)|" +
                            "%QWM(\\d+):X(\\d+)|%QN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)))$");
            reSyntax.FormatNameListAdd("v_Operator1");
            reSyntax.FormatNameListAdd("n_Operand1");
            reList.Add(reSyntax);

			// R : %Qd.r.m || %Md || %Sd || %Xd || %SBRd.r || %MWn:Xb || %SWn:Xb || %QWd.r.m:Xb || %QWEn:Xb || %QWMn:Xb || %QWNd.r.m:Xb || %QNd.r.m
			reSyntax = new RegularExpressionSyntax();
			// 'R ' on bits takes the same operand kinds as 'S '. 'R %C3' and 'R %MSG1' do not
			// match here; they match the function-block R entry further down.
			reSyntax.SetSyntax("^(?<v_Operator1>R\\s)(?<n_Operand1>%([Q](\\d+)(\\.\\d+)))$|" +
					"^(?<v_Operator1>R\\s)(?<n_Operand1>%([M](\\d+)))$|" +
					"^(?<v_Operator1>R\\s)(?<n_Operand1>%([S](\\d+)))$|" +
					"^(?<v_Operator1>R\\s)(?<n_Operand1>%([X]\\d+))$|" +
					"^(?<v_Operator1>R\\s)(?<n_Operand1>(%SBR(\\d+)\\.([0-9]|1[0-5])))$|" +
					"^(?<v_Operator1>R\\s)(?<n_Operand1>" + 
                        "(%MW(\\d+):X(\\d+)|%SW(\\d+):X(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QWE(\\d+):X(\\d+)|" +
                        "%QWM(\\d+):X(\\d+)|%QN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)))$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("n_Operand1");
			reList.Add(reSyntax);
			#endregion

			#region above six
			// LD | AND | OR compare words
			reSyntax = new RegularExpressionSyntax();
			// Compare block without a parenthesis: 'LD', 'AND' or 'OR' followed directly by '[',
			// e.g. 'LD[%IW0.1<>100]' or 'OR[%SW3=#FF]'. In the first example, '<', '<=' and '='
			// are each tried and fail before '<>' succeeds. The second operand forms match those
			// of the parenthesised word compare, including indexed words like '%MW10[%MW2]'.
			reSyntax.SetSyntax("^(?<v_Operator1>(LD|AND|OR))(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>(%MW(\\d+)|%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%SW(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<s_Operator2>(>|>=|<|<=|=|<>))(?<s_Operand2>" +
					"(%MW(\\d+)|%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|" +
					"%SW(\\d+)|%MW(\\d+)\\[%MW(\\d+)]|%KW(\\d+)\\[%MW(\\d+)]|-?\\d+|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// LD | AND | OR compare double words
			reSyntax = new RegularExpressionSyntax();
			// Double-word compare with LD, AND or OR and no parenthesis, e.g. 'AND[%MD0>=-70000]';
			// the first operand may be %MDn, %KDn or a double-word function-block value.
			reSyntax.SetSyntax("^(?<v_Operator1>(LD|AND|OR))(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>(%MD(\\d+)|%KD(\\d+)|" + InstructionConstants.FunctionBlockDoubleWords + "))" +
					"(?<s_Operator2>(>|>=|<|<=|=|<>))(?<s_Operand2>" +
					"(%MD(\\d+)|%KD(\\d+)|%MD(\\d+)\\[%MW(\\d+)]|%KD(\\d+)\\[%MW(\\d+)]|-?\\d+|(16)?#[0-9a-fA-F]+|" +
					InstructionConstants.FunctionBlockDoubleWords + "))" +
					"(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// LD | AND | OR compare PTO
			reSyntax = new RegularExpressionSyntax();
			// PTO compare without a parenthesis, with the same '=' or '<>' operators and
			// single-digit %PTO rule as the parenthesised form.
			reSyntax.SetSyntax("^(?<v_Operator1>(LD|AND|OR))(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>" + InstructionConstants.PtoAxisParameters + ")" +
					"(?<s_Operator2>(=|<>))" +
					"(?<s_Operand2>%PTO[0-9])(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// LD | AND | OR compare PTO motion table
			reSyntax = new RegularExpressionSyntax();
			// Motion-table compare without a parenthesis, against a single-digit %MTn.
			reSyntax.SetSyntax("^(?<v_Operator1>(LD|AND|OR))(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>" + InstructionConstants.PtoMotionTableParameters + ")" +
					"(?<s_Operator2>(=|<>))" +
					"(?<s_Operand2>%MT[0-9])(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// LD | AND | OR compare drive
			reSyntax = new RegularExpressionSyntax();
			// Drive compare without a parenthesis, against a single-digit %DRVn.
			reSyntax.SetSyntax("^(?<v_Operator1>(LD|AND|OR))(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>" + InstructionConstants.DriveAxisParameters + ")" +
					"(?<s_Operator2>(=|<>))" +
					"(?<s_Operand2>%DRV[0-9])(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// LD | AND | OR compare floats
			reSyntax = new RegularExpressionSyntax();
			// Float compare with LD, AND or OR, e.g. 'LD[%MF2<=0,5]'; the first operand must be
			// %MFn or %KFn, and a comma decimal separator is accepted on the right.
			reSyntax.SetSyntax("^(?<v_Operator1>(LD|AND|OR))(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>(%MF(\\d+)|%KF(\\d+)))" +
					"(?<s_Operator2>(>|>=|<|<=|=|<>))(?<s_Operand2>" +
					"(%MF(\\d+)|%KF(\\d+)|%MF(\\d+)\\[%MW(\\d+)]|%KF(\\d+)\\[%MW(\\d+)]|-?\\d+(\\.|,)?\\d*([eE][\\-\\+]?\\d+)?))" +
					"(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// ROUND: %MWx:7 := ROUND(%MWy, 1..8)
			reSyntax = new RegularExpressionSyntax();
			// ROUND needs the target written as '%MWn:7' with that literal 7, a %MWn source and a
			// single digit from 1 to 8 after the comma, e.g. '[%MW20:7:=ROUND(%MW0,3)]'; '0' or
			// '9' as the last argument are rejected.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+):7))(?<s_Operator1>:=)(?<s_Operator2>ROUND)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MW(\\d+)))(?<s_Comma>,)(?<s_Operand3>[1-8])(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_Comma");
			reSyntax.FormatNameListAdd("s_Operand3");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// ASCII_TO_FLOAT
			reSyntax = new RegularExpressionSyntax();
			// ASCII_TO_FLOAT: target %MFn, source %MWn or %KWn; no literal source is accepted.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)))(?<s_Operator1>:=)(?<s_Operator2>ASCII_TO_FLOAT)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// FLOAT_TO_ASCII
			reSyntax = new RegularExpressionSyntax();
			// FLOAT_TO_ASCII: the target must be written '%MWn:7', the source %MFn or %KFn, e.g.
			// '[%MW10:7:=FLOAT_TO_ASCII(%MF0)]'.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+):7))(?<s_Operator1>:=)(?<s_Operator2>FLOAT_TO_ASCII)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// ASCII_TO_INT
			reSyntax = new RegularExpressionSyntax();
			// ASCII_TO_INT: target %MWn, source %MWn or %KWn only.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)))(?<s_Operator1>:=)(?<s_Operator2>ASCII_TO_INT)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// INT_TO_ASCII
			reSyntax = new RegularExpressionSyntax();
			// INT_TO_ASCII: the target must be written '%MWn:4', the source any readable word kind
			// but no constant, e.g. '[%MW8:4:=INT_TO_ASCII(%IW0.2)]'.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+):4))(?<s_Operator1>:=)(?<s_Operator2>INT_TO_ASCII)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%SW(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)))" +
					"(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// INT_TO_REAL
			reSyntax = new RegularExpressionSyntax();
			// INT_TO_REAL: %MFn target from %MWn or %KWn.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)))(?<s_Operator1>:=)(?<s_Operator2>INT_TO_REAL)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// DINT_TO_REAL
			reSyntax = new RegularExpressionSyntax();
			// DINT_TO_REAL: %MFn target from %MDn or %KDn.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)))(?<s_Operator1>:=)(?<s_Operator2>DINT_TO_REAL)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// REAL_TO_INT
			reSyntax = new RegularExpressionSyntax();
			// REAL_TO_INT: %MWn target from %MFn or %KFn.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)))(?<s_Operator1>:=)(?<s_Operator2>REAL_TO_INT)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// REAL_TO_DINT
			reSyntax = new RegularExpressionSyntax();
			// REAL_TO_DINT: %MDn target from %MFn or %KFn.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MD(\\d+)))(?<s_Operator1>:=)(?<s_Operator2>REAL_TO_DINT)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// LW: low word of a double word
			reSyntax = new RegularExpressionSyntax();
			// LW: %MWn target; source %MDn, %KDn or a double-word function-block value, e.g.
			// '[%MW0:=LW(%MD4)]'.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)))(?<s_Operator1>:=)(?<s_Operator2>LW)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// HW: high word of a double word
			reSyntax = new RegularExpressionSyntax();
			// HW: same shape as LW with the HW mnemonic.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)))(?<s_Operator1>:=)(?<s_Operator2>HW)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)|" + InstructionConstants.FunctionBlockDoubleWords + "))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// CONCATW
			reSyntax = new RegularExpressionSyntax();
			// CONCATW takes two comma-separated arguments, each %MWn, %KWn, a two-character quoted
			// string, a signed decimal or a hex constant, into a double-word target, e.g.
			// '[%MD0:=CONCATW(%MW1,"AB")]'. The two argument lists hold the same forms in a
			// different order, which does not change what matches.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MD(\\d+)|" + InstructionConstants.FunctionBlockDoubleWords + "))" +
					"(?<s_Operator1>:=)(?<s_Operator2>CONCATW)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|\"[\\x00-\\x7F]{2}\"|-?\\d+|(16)?#[0-9a-fA-F]+))(?<s_Comma>,)" +
					"(?<s_Operand3>(%MW(\\d+)|%KW(\\d+)|-?\\d+|\"[\\x00-\\x7F]{2}\"|(16)?#[0-9a-fA-F]+))" +
					"(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_Comma");
			reSyntax.FormatNameListAdd("s_Operand3");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// DWORD
			reSyntax = new RegularExpressionSyntax();
			// DWORD: double-word target from a single %MWn or %KWn.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MD(\\d+)|" + InstructionConstants.FunctionBlockDoubleWords + "))" +
					"(?<s_Operator1>:=)(?<s_Operator2>DWORD)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// DEG_TO_RAD
			reSyntax = new RegularExpressionSyntax();
			// DEG_TO_RAD takes %MFn or %KFn into %MFn.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)))(?<s_Operator1>:=)(?<s_Operator2>DEG_TO_RAD)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// RAD_TO_DEG
			reSyntax = new RegularExpressionSyntax();
			// RAD_TO_DEG has the same shape as DEG_TO_RAD.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MF(\\d+)))(?<s_Operator1>:=)(?<s_Operator2>RAD_TO_DEG)(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// BTI, ITB on words
			reSyntax = new RegularExpressionSyntax();
			// BTI and ITB on words: writable word target, readable word source, no constants, e.g.
			// '[%MW3:=BTI(%IW0.1)]'.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)" +
					"(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%SW(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<s_Operator1>:=)(?<s_Operator2>(BTI|ITB))(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%SW(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// BTI, ITB on double words
			reSyntax = new RegularExpressionSyntax();
			// BTI and ITB on double words: %MDn or a double-word function-block value as target;
			// %MDn, %KDn or such a value as source.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MD(\\d+)|" + InstructionConstants.FunctionBlockDoubleWords + "))" +
					"(?<s_Operator1>:=)(?<s_Operator2>(BTI|ITB))(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)|" + InstructionConstants.FunctionBlockDoubleWords + "))" +
					"(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);
			#endregion

			#region Program structure
			// JMP, JMPC, JMPCN %Lx
			reSyntax = new RegularExpressionSyntax();
			// 'JMP ', 'JMPC ' or 'JMPCN ' plus a label from %L0 to %L63. For 'JMPC %L3' the engine
			// backtracks from JMP because the next character 'C' is not whitespace. '%L63' matches
			// through 6[0-3], '%L64' fails both branches, and a leading zero as in '%L07' is
			// accepted.
			reSyntax.SetSyntax("^(?<v_Operator1>(JMP|JMPC|JMPCN)\\s)(?<n_Label>%L([0-5]?[0-9]|6[0-3]))$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("n_Label");
			reList.Add(reSyntax);

			// %Lx:
			reSyntax = new RegularExpressionSyntax();
			// Label definition: the same %L0 to %L63 range ending with a colon and nothing after
			// it, e.g. '%L5:'.
			reSyntax.SetSyntax("^(?<n_Label>%L([0-5]?[0-9]|6[0-3]):)$");
			reSyntax.FormatNameListAdd("n_Label");
			reList.Add(reSyntax);

			// SRx
			reSyntax = new RegularExpressionSyntax();
			// 'SR' immediately followed by a number from 0 to 63, with no space, e.g. 'SR12'; 'SR
			// 12' is rejected.
			reSyntax.SetSyntax("^(?<n_Operator1>SR([0-5]?[0-9]|6[0-3]))$");
			reSyntax.FormatNameListAdd("n_Operator1");
			reList.Add(reSyntax);

			// SRx:
			reSyntax = new RegularExpressionSyntax();
			// Same SR number range with a trailing colon, e.g. 'SR12:'; the colon is inside the
			// captured group.
			reSyntax.SetSyntax("^(?<n_Operator1>SR([0-5]?[0-9]|6[0-3]):)$");
			reSyntax.FormatNameListAdd("n_Operator1");
			reList.Add(reSyntax);

			// MPS, MRD, MPP
			reSyntax = new RegularExpressionSyntax();
			// MPS, MRD and MPP each stand alone on a line.
			reSyntax.SetSyntax("^(?<n_Operator1>(MPS|MRD|MPP))$");
			reSyntax.FormatNameListAdd("n_Operator1");
			reList.Add(reSyntax);
			#endregion

			#region Shift and rotate
			// SHL, SHR, ROL, ROR on words
			reSyntax = new RegularExpressionSyntax();
			// Word shifts and rotations, '[target:=SHL(source,n)]' with n from 0 to 16, e.g.
			// '[%MW1:=ROR(%KW0,4)]'. For '17' the pattern fails: [0-9] takes '1' and ')' does not
			// follow, while 1[0-6] stops at '7'.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)" +
					"(?<s_Operand1>(%MW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%SW(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<s_Operator1>:=)(?<s_Operator2>(SHL|SHR|ROL|ROR))(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%SW(\\d+)|%KW(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<s_Comma>,)(?<s_Operand3>([0-9]|1[0-6]))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_Comma");
			reSyntax.FormatNameListAdd("s_Operand3");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// SHL, SHR, ROL, ROR on double words
			reSyntax = new RegularExpressionSyntax();
			// Double-word shifts and rotations with a count from 0 to 32, e.g.
			// '[%MD2:=SHL(%KD0,8)]'. '29' passes through [0-2]?[0-9]; '33' fails because that
			// branch covers only the first '3' before ')' is required and 3[0-2] stops at the
			// second '3'. A leading zero such as '07' is accepted.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>%MD(\\d+)|" + InstructionConstants.FunctionBlockDoubleWords + ")" +
					"(?<s_Operator1>:=)(?<s_Operator2>(SHL|SHR|ROL|ROR))(?<s_OpenBrace2>\\()" +
					"(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)|" + InstructionConstants.FunctionBlockDoubleWords + "))" +
					"(?<s_Comma>,)(?<s_Operand3>([0-2]?[0-9]|3[0-2]))(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_Comma");
			reSyntax.FormatNameListAdd("s_Operand3");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);
			#endregion

			#region Function blocks
			// BLK
			reSyntax = new RegularExpressionSyntax();
			// 'BLK ' followed by one of the instance forms spliced from
			// InstructionConstants.ValidFunctionBlocks.
			reSyntax.SetSyntax("^(?<v_Operator1>(BLK)\\s)(?<n_Operand1>" + InstructionConstants.ValidFunctionBlocks + ")$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("n_Operand1");
			reList.Add(reSyntax);

			// CU, CD
			reSyntax = new RegularExpressionSyntax();
			// 'CU ' or 'CD ' with a %Cn, %SBRn or %SCn instance; no '.bit' suffix is allowed, so
			// 'CU %SBR1.2' is rejected here.
			reSyntax.SetSyntax("^(?<v_Operator1>(CU|CD)\\s)(?<n_Operand1>(%(C)(\\d+)|%(SBR|SC)(\\d+)))$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("n_Operand1");
			reList.Add(reSyntax);

			// IN
			reSyntax = new RegularExpressionSyntax();
			// 'IN ' with %TMn, %FCn, %VFCn, %HSCn, %PWMn or %PLSn, e.g. 'IN %TM0'.
			reSyntax.SetSyntax("^(?<v_Operator1>(IN)\\s)(?<n_Operand1>(%(TM)(\\d+)|%(FC)(\\d+)|%(VFC|HSC|PWM|PLS)(\\d+)))$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("n_Operand1");
			reList.Add(reSyntax);

			// I, O
			reSyntax = new RegularExpressionSyntax();
			// 'I ' or 'O ' with a %Rn instance only, e.g. 'O %R1'.
			reSyntax.SetSyntax("^(?<v_Operator1>(I|O)\\s)(?<n_Operand1>(%(R)(\\d+)))$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("n_Operand1");
			reList.Add(reSyntax);

			// R on function blocks
			reSyntax = new RegularExpressionSyntax();
			// 'R ' on instances: %Cn, %Rn, %FCn, %SBRn, %SCn, %DRn, %PLSn or %MSG1 to %MSG3; 'R
			// %MSG4' is rejected. 'R %M5' matches only the bit entry above and 'R %C2' only this
			// one.
			reSyntax.SetSyntax("^(?<v_Operator1>(R)\\s)(?<n_Operand1>(%(C)(\\d+)|%(R|FC)(\\d+)|%(SBR|SC|DR)(\\d+)|%(PLS)(\\d+)|%MSG[1-3]))$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("n_Operand1");
			reList.Add(reSyntax);

			// S on function blocks
			reSyntax = new RegularExpressionSyntax();
			// 'S ' on instances: %Cn, %VFCn or %HSCn without a suffix, e.g. 'S %HSC0'; 'S %HSC0.M'
			// is rejected here.
			reSyntax.SetSyntax("^(?<v_Operator1>(S)\\s)(?<n_Operand1>(%(C)(\\d+)|%(VFC|HSC)(\\d+)))$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("n_Operand1");
			reList.Add(reSyntax);

			// U
			reSyntax = new RegularExpressionSyntax();
			// 'U ' with a %DRn instance only.
			reSyntax.SetSyntax("^(?<v_Operator1>(U)\\s)(?<n_Operand1>(%(DR)(\\d+)))$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("n_Operand1");
			reList.Add(reSyntax);

			// OUT_BLK, END_BLK
			reSyntax = new RegularExpressionSyntax();
			// OUT_BLK and END_BLK each stand alone on a line.
			reSyntax.SetSyntax("^(?<n_Operator1>(OUT_BLK|END_BLK))$");
			reSyntax.FormatNameListAdd("n_Operator1");
			reList.Add(reSyntax);

			// PID
			reSyntax = new RegularExpressionSyntax();
			// The only bracketed form that tolerates whitespace: any amount after '[' and before
			// ']' is allowed and captured inside the bracket groups, but exactly one whitespace
			// character must follow 'PID', e.g. '[ PID 3 ]'. The operand is an unbounded run of
			// digits.
			reSyntax.SetSyntax("^(?<s_OpenBrace>(\\[\\s*))(?<n_Operator1>PID\\s)(?<n_Operand1>(\\d+))(?<n_CloseBrace>(\\s*]))$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("n_Operator1");
			reSyntax.FormatNameListAdd("n_Operand1");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);
			#endregion

			#region Sections and steps
			// =*= n
			reSyntax = new RegularExpressionSyntax();
			// '=*= ' followed by a number from 1 to 200: '7', '42' and '200' match; '0', '201' and
			// '007' do not, since [1-9]\d? refuses a leading zero, 1\d\d covers only 100 to 199,
			// and '201' is left with an unmatched digit.
			reSyntax.SetSyntax("^(?<v_Operator1>=\\*=\\s)(?<n_Operand1>([1-9]\\d?|1\\d\\d|200))$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("n_Operand1");
			reList.Add(reSyntax);

			// =*= POST
			reSyntax = new RegularExpressionSyntax();
			// '=*= POST' must have exactly one whitespace before POST; the whole line is captured
			// as the operator group and no operand group exists.
			reSyntax.SetSyntax("^(?<v_Operator1>=\\*=\\sPOST)$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reList.Add(reSyntax);

			// -*- n
			reSyntax = new RegularExpressionSyntax();
			// '-*- ' followed by a number in the same 1 to 200 range.
			reSyntax.SetSyntax("^(?<v_Operator1>-\\*-\\s)(?<n_Operand1>([1-9]\\d?|1\\d\\d|200))$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("n_Operand1");
			reList.Add(reSyntax);

			// #
			reSyntax = new RegularExpressionSyntax();
			// A bare '#' line; the numbered '# n' form is a separate entry below.
			reSyntax.SetSyntax("^(?<n_Operator1>\\#)$");
			reSyntax.FormatNameListAdd("n_Operator1");
			reList.Add(reSyntax);

			// # n
			reSyntax = new RegularExpressionSyntax();
			// '# ' followed by a number from 1 to 200, e.g. '# 15'.
			reSyntax.SetSyntax("^(?<v_Operator1>\\#\\s)(?<n_Operand1>([1-9]\\d?|1\\d\\d|200))$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("n_Operand1");
			reList.Add(reSyntax);

			// #D n
			reSyntax = new RegularExpressionSyntax();
			// '#D ' followed by a number from 1 to 200, e.g. '#D 3'.
			reSyntax.SetSyntax("^(?<v_Operator1>\\#D\\s)(?<n_Operand1>([1-9]\\d?|1\\d\\d|200))$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("n_Operand1");
			reList.Add(reSyntax);

			// END, ENDC, ENDCN, ENDT
			reSyntax = new RegularExpressionSyntax();
			// END, ENDC, ENDCN and ENDT each stand alone; backtracking lets 'ENDCN' match even
			// though END is listed first.
			reSyntax.SetSyntax("^(?<n_Operator1>(END|ENDC|ENDCN|ENDT))$");
			reSyntax.FormatNameListAdd("n_Operator1");
			reList.Add(reSyntax);
			#endregion

			#region Exchange
			// EXCHx %MWa:b
			reSyntax = new RegularExpressionSyntax();
			// '[EXCH' with 1 to 3, directly followed by a colon-suffixed %MW table and ']', with
			// no separator, e.g. '[EXCH2%MW0:10]'.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<v_Operator1>EXCH[1-3])(?<s_Operand1>(%MW(\\d+):(\\d+)))(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("v_Operator1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// %MSGx.D | %MSGx.E
			reSyntax = new RegularExpressionSyntax();
			// Standalone %MSG1 to %MSG3 with suffix D or E, e.g. '%MSG2.E'.
			reSyntax.SetSyntax("^(?<v_Operator1>%MSG[1-3]\\.[DE])$");
			reSyntax.FormatNameListAdd("v_Operator1");
			reList.Add(reSyntax);
			#endregion

			#region Assignments
			// Bit string := bit string
			reSyntax = new RegularExpressionSyntax();
			// Bit-string copy: both sides take colon-suffixed bit ranges such as '%M0:8',
			// '%Q0.0:4', '%X1:6' or '%QN1.2.3:5', or a symbol of a letter followed by letters,
			// digits or underscores with an optional '.name', ':name' or '[name]' suffix. Only the
			// source side also offers input ranges %Id.r:n and %INa.b.c:n, e.g.
			// '[%M0:8:=%I0.0:8]'.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>(%M(\\d+):(\\d+)|%S(\\d+):(\\d+)|%Q(\\d+)(\\.\\d+):(\\d+)|%X(\\d+):(\\d+)|%QN(\\d+\\.\\d+\\.\\d+):(\\d+)|" +
					"(([\\p{L}]{1}([\\p{L}0-9_]*)?([\\.:][\\p{L}0-9_]+|[\\[][\\p{L}0-9_]+[\\]])?)?)))" +
					"(?<s_Operator1>:=)" +
					"(?<s_Operand2>(%M(\\d+):(\\d+)|%S(\\d+):(\\d+)|%Q(\\d+)(\\.\\d+):(\\d+)|%I(\\d+)(\\.\\d+):(\\d+)|%X(\\d+):(\\d+)|%QN(\\d+\\.\\d+\\.\\d+):(\\d+)|%IN(\\d+\\.\\d+\\.\\d+):(\\d+)|" +
					"(([\\p{L}]{1}([\\p{L}0-9_]*)?([\\.:][\\p{L}0-9_]+|[\\[][\\p{L}0-9_]+[\\]])?)?)))" +
					"(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Word := bit string
			reSyntax = new RegularExpressionSyntax();
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>((" + InstructionConstants.FunctionBlockWords + ")|%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%SW(\\d+)|%MW(\\d+)\\[%MW(\\d+)]))" +
					"(?<s_Operator1>:=)" +
					"(?<s_Operand2>(%M(\\d+):(\\d+)|%S(\\d+):(\\d+)|%Q(\\d+)(\\.\\d+):(\\d+)|%I(\\d+)(\\.\\d+):(\\d+)|%X(\\d+):(\\d+)|%QN(\\d+\\.\\d+\\.\\d+):(\\d+)|%IN(\\d+\\.\\d+\\.\\d+):(\\d+)|" +
					"%(TM|C)([0-9]?[0-9]|1[01][0-9]|12[0-7])\\.[VP]|%R[0-3]\\.[IO]))" +
					"(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Double word := bit string
			reSyntax = new RegularExpressionSyntax();
			// Double word from a bit string: %MDn, indexed %MDn[%MWm] or a double-word
			// function-block value on the left; on the right the bit ranges of the word form,
			// without the %TM, %C and %R forms.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>((" + InstructionConstants.FunctionBlockDoubleWords + ")|%MD(\\d+)|%MD(\\d+)\\[%MW(\\d+)]))" +
					"(?<s_Operator1>:=)" +
					"(?<s_Operand2>(%M(\\d+):(\\d+)|%S(\\d+):(\\d+)|%Q(\\d+)(\\.\\d+):(\\d+)|%I(\\d+)(\\.\\d+):(\\d+)|%X(\\d+):(\\d+)|%QN(\\d+\\.\\d+\\.\\d+):(\\d+)|%IN(\\d+\\.\\d+\\.\\d+):(\\d+)))" +
					"(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Bit string := word | double word
			reSyntax = new RegularExpressionSyntax();
			// Bit string from a word or double word, e.g. '[%M0:16:=%KW3]' or
			// '[%Q0.0:8:=%MD2[%MW1]]'; symbols are not accepted on the left here.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>(%M(\\d+):(\\d+)|%S(\\d+):(\\d+)|%Q(\\d+)(\\.\\d+):(\\d+)|%X(\\d+):(\\d+)|%QN(\\d+\\.\\d+\\.\\d+):(\\d+)))" +
					"(?<s_Operator1>:=)" +
					"(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%SW(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|" +
					"%MW(\\d+)\\[%MW(\\d+)]|%KW(\\d+)\\[%MW(\\d+)]|%MD(\\d+)|%KD(\\d+)|%MD(\\d+)\\[%MW(\\d+)]|%KD(\\d+)\\[%MW(\\d+)]|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Bit string := constant
			reSyntax = new RegularExpressionSyntax();
			// Bit string from a signed decimal or hex constant, e.g. '[%M0:8:=16#A5]', with the
			// same target forms as the entry above.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>(%M(\\d+):(\\d+)|%S(\\d+):(\\d+)|%Q(\\d+)(\\.\\d+):(\\d+)|%X(\\d+):(\\d+)|%QN(\\d+\\.\\d+\\.\\d+):(\\d+)))" +
					"(?<s_Operator1>:=)(?<s_Operand2>(-?\\d+|(16)?#[0-9a-fA-F]+))(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Word := word
			reSyntax = new RegularExpressionSyntax();
			// Word copy: writable targets, possibly indexed like '%MW3[%MW0]', from any readable
			// word. '[%MW1:=%MW2]' also fits the broad assignment entry near the end of the list.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%SW(\\d+)|%MW(\\d+)\\[%MW(\\d+)]|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<s_Operator1>:=)" +
					"(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|" +
					"%SW(\\d+)|%MW(\\d+)\\[%MW(\\d+)]|%KW(\\d+)\\[%MW(\\d+)]|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Double word := double word
			reSyntax = new RegularExpressionSyntax();
			// Double-word copy with indexed forms on both sides, e.g. '[%MD0[%MW5]:=%KD2]'; there
			// the plain %MDn alternative fails at '[' and the engine falls through to the indexed
			// one. %KDn is accepted only as a source.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>(%MD(\\d+)|%MD(\\d+)\\[%MW(\\d+)]|" + InstructionConstants.FunctionBlockDoubleWords + "))" +
					"(?<s_Operator1>:=)" +
					"(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)|%MD(\\d+)\\[%MW(\\d+)]|%KD(\\d+)\\[%MW(\\d+)]|" + InstructionConstants.FunctionBlockDoubleWords + "))" +
					"(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Word := constant
			reSyntax = new RegularExpressionSyntax();
			// Word from a signed decimal, hex or two-character quoted constant, e.g.
			// '[%SW10:="OK"]'.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%SW(\\d+)|%MW(\\d+)\\[%MW(\\d+)]|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<s_Operator1>:=)(?<s_Operand2>(-?\\d+|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"))(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Double word := constant
			reSyntax = new RegularExpressionSyntax();
			// Double word from a signed decimal or hex constant; quoted strings have no
			// alternative here.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)" +
					"(?<s_Operand1>(%MD(\\d+)|%MD(\\d+)\\[%MW(\\d+)]|" + InstructionConstants.FunctionBlockDoubleWords + "))" +
					"(?<s_Operator1>:=)(?<s_Operand2>(-?\\d+|(16)?#[0-9a-fA-F]+))(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Float := float
			reSyntax = new RegularExpressionSyntax();
			// Float copy: %MFn or indexed %MFn[%MWm] target; %MFn or %KFn source, each optionally
			// indexed.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MF(\\d+)|%MF(\\d+)\\[%MW(\\d+)]))" +
					"(?<s_Operator1>:=)(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|%MF(\\d+)\\[%MW(\\d+)]|%KF(\\d+)\\[%MW(\\d+)]))(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Float := constant
			reSyntax = new RegularExpressionSyntax();
			// Float from a decimal literal with optional point or comma fraction and exponent,
			// e.g. '[%MF0:=-1.5E+3]'.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MF(\\d+)|%MF(\\d+)\\[%MW(\\d+)]))" +
					"(?<s_Operator1>:=)(?<s_Operand2>-?\\d+(\\.|,)?\\d*([eE][\\-\\+]?\\d+)?)(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Word table := constant
			reSyntax = new RegularExpressionSyntax();
			// Word table from a constant, e.g. '[%MW10:5:=0]'; %MW, %SW and %QWN tables are
			// accepted on the left.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MW(\\d+):(\\d+)|%SW(\\d+):(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):(\\d+)))" +
					"(?<s_Operator1>:=)(?<s_Operand2>(-?\\d+|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"))(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Double word table := constant
			reSyntax = new RegularExpressionSyntax();
			// Double-word table '%MDn:m' from a signed decimal or hex constant.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>%MD(\\d+):(\\d+))" +
					"(?<s_Operator1>:=)(?<s_Operand2>(-?\\d+|(16)?#[0-9a-fA-F]+))(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Word table := word
			reSyntax = new RegularExpressionSyntax();
			// Word table from a single readable word. The next entry overlaps with it for most
			// word sources and adds table and constant sources, while function-block words are
			// accepted only here.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MW(\\d+):(\\d+)|%SW(\\d+):(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):(\\d+)))" +
					"(?<s_Operator1>:=)" +
					"(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|" +
					"%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%SW(\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|" +
					InstructionConstants.FunctionBlockWords + "))" +
					"(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Word table := word | word table | constant
			reSyntax = new RegularExpressionSyntax();
			// Word table from a word, a constant or another table such as '%KW0:5' or
			// '%IWN1.2.3:4', e.g. '[%MW10:5:=%KW0:5]'.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MW(\\d+):(\\d+)|%SW(\\d+):(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):(\\d+)))" +
					"(?<s_Operator1>:=)(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%IW((?:\\d+\\.)?\\d+\\.\\d+)|%IWS((?:\\d+\\.)?\\d+\\.\\d+)|%QWS((?:\\d+\\.)?\\d+\\.\\d+)|"+
					"%IWN(\\d+\\.\\d+\\.\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|" +
					"%IWN(\\d+\\.\\d+\\.\\d+):(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):(\\d+)|" +
					"%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%IWE(\\d+)|%QWE(\\d+)|%QWM(\\d+)|%IWM(\\d+)|%SW(\\d+)|" +
					"%MW(\\d+):(\\d+)|%KW(\\d+):(\\d+)|%SW(\\d+):(\\d+)|" +
					"-?\\d+|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\"))" +
					"(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Double word table := double word
			reSyntax = new RegularExpressionSyntax();
			// Double-word table from one %MDn or %KDn.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>%MD(\\d+):(\\d+))" +
					"(?<s_Operator1>:=)(?<s_Operand2>(%MD(\\d+)|%KD(\\d+)))(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Double word table := double word table
			reSyntax = new RegularExpressionSyntax();
			// Double-word table from another table, e.g. '[%MD0:4:=%KD8:4]'.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>%MD(\\d+):(\\d+))" +
					"(?<s_Operator1>:=)(?<s_Operand2>(%MD(\\d+):(\\d+)|%KD(\\d+):(\\d+)))(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Float table := constant
			reSyntax = new RegularExpressionSyntax();
			// Float table from a decimal literal, e.g. '[%MF0:3:=0,0]'.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>%MF(\\d+):(\\d+))" +
					"(?<s_Operator1>:=)(?<s_Operand2>-?\\d+(\\.|,)?\\d*([eE][\\-\\+]?\\d+)?)(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Float table := float
			reSyntax = new RegularExpressionSyntax();
			// Float table from one %MFn or %KFn.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>%MF(\\d+):(\\d+))" +
					"(?<s_Operator1>:=)(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)))(?<n_CloseBrace>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// Float table := float | float table | constant
            reSyntax = new RegularExpressionSyntax();
            // Float table from a float, another float table or a literal; this overlaps the two
            // entries above, so '[%MF0:3:=1.0]' matches both this entry and the constant form.
            reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>%MF(\\d+):(\\d+))(?<s_Operator1>:=)" +
                    "(?<s_Operand2>(%MF(\\d+)|%KF(\\d+)|%MF(\\d+):(\\d+)|%KF(\\d+):(\\d+)|-?\\d+(\\.|,)?\\d*([eE][\\-\\+]?\\d+)?))"+
                    "(?<n_CloseBrace>])$");
            reSyntax.FormatNameListAdd("s_OpenBrace");
            reSyntax.FormatNameListAdd("s_Operand1");
            reSyntax.FormatNameListAdd("s_Operator1");
            reSyntax.FormatNameListAdd("s_Operand2");
            reSyntax.FormatNameListAdd("n_CloseBrace");
            reList.Add(reSyntax);

			// %Ia.bc:Md[Const]
			reSyntax = new RegularExpressionSyntax();
			// Broad assignment with input or output bit ranges on either side, e.g.
			// '[%MW0:=%I0.0:16]' or '[%Q0.0:8:=%MW4]'. Its alternatives repeat many word and
			// constant forms from the entries above, so lines such as '[%MW1:=5]' match here as
			// well.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%SW(\\d+)|%MW(\\d+)\\[%MW(\\d+)]|"+
					InstructionConstants.FunctionBlockWords + "|%I(\\d+)(\\.\\d+):(\\d+)|%Q(\\d+)(\\.\\d+):(\\d+)|%IN(\\d+\\.\\d+\\.\\d+):(\\d+)|%QN(\\d+\\.\\d+\\.\\d+):(\\d+)))" +
					"(?<s_Operator1>:=)(?<s_Operand2>(%MW(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+)|%QWE(\\d+)|%QWM(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+)|%IWN(\\d+\\.\\d+\\.\\d+)|%IWNS((?:\\d+\\.)?\\d+\\.\\d+)|%IWNS(\\d+)|%SW(\\d+)|%MW(\\d+)\\[%MW(\\d+)]|"+
					InstructionConstants.FunctionBlockWords + "|%I(\\d+)(\\.\\d+):(\\d+)|%Q(\\d+)(\\.\\d+):(\\d+)|%IN(\\d+\\.\\d+\\.\\d+):(\\d+)|%QN(\\d+\\.\\d+\\.\\d+):(\\d+)|"+
					"(-?\\d+|(16)?#[0-9a-fA-F]+|\"[\\x00-\\x7F]{2}\")))"+
					"(?<n_CloseBrace>])$"
			);
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);

			// %MWn:Xb || %QWd.r.m:Xb || %QWEn:Xb || %QWMn:Xb || %QWNd.r.m:Xb || %SWn:Xb || %Md || %Sd || %QNd.r.m || %Qd.r := true | false | 1 | 0
			reSyntax = new RegularExpressionSyntax();
			// Single bit from a boolean literal, where the source is written true, false, 1 or 0,
			// e.g. '[%M5:=true]' or '[%MW3:X2:=1]'. A %Q target needs the d.r form, as in '%Q0.3'.
			reSyntax.SetSyntax("^(?<s_OpenBrace>\\[)(?<s_Operand1>(%MW(\\d+):X(\\d+)|%QW((?:\\d+\\.)?\\d+\\.\\d+):X(\\d+)|%QWE(\\d+):X(\\d+)|%QWM(\\d+):X(\\d+)|%QWN(\\d+\\.\\d+\\.\\d+):X(\\d+)|%SW(\\d+):X(\\d+)|"+
					"%M(\\d+)|%S(\\d+)|%QN(\\d+\\.\\d+\\.\\d+)|%Q(\\d+)(\\.\\d+)))" +
					"(?<s_Operator1>:=)(?<s_Operand2>((true|false|1|0)))" +
					"(?<n_CloseBrace>])$"
			);
			reSyntax.FormatNameListAdd("s_OpenBrace");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("n_CloseBrace");
			reList.Add(reSyntax);
			#endregion

			#region above seven
			// READ_IMM_IN | WRITE_IMM_OUT : %MW1 := (READ_IMM_IN | WRITE_IMM_OUT)(%MW2 || %KW2 || constant)
			reSyntax = new RegularExpressionSyntax();
			// READ_IMM_IN and WRITE_IMM_OUT: %MWn target and one %MWn, %KWn or signed decimal
			// argument, e.g. '[%MW1:=READ_IMM_IN(0)]'.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operand1>(%MW(\\d+)))(?<s_Operator1>:=)"+
					"(?<s_Operator2>(READ_IMM_IN|WRITE_IMM_OUT))(?<s_OpenBrace2>\\()(?<s_Operand2>(%MW(\\d+)|%KW(\\d+)|-?\\d+))" +
					"(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operand1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_Operator2");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);

			// READ_IMM | WRITE_IMM : %HSC1.V | %HSC1.VD | %HSC1.P | %HSC1.PD
			reSyntax = new RegularExpressionSyntax();
			// READ_IMM and WRITE_IMM have no target: the mnemonic follows '[' directly and the
			// argument is %HSCn with suffix V, VD, P or PD, e.g. '[READ_IMM(%HSC0.VD)]'. The
			// suffix alternation lists V before VD, and backtracking reaches VD because ')' must
			// follow.
			reSyntax.SetSyntax("^(?<s_OpenBrace1>\\[)(?<s_Operator1>(READ_IMM|WRITE_IMM))(?<s_OpenBrace2>\\()(?<s_Operand2>(%HSC(\\d+)\\.(V|VD|P|PD)))" +
					"(?<s_CloseBrace2>\\))(?<n_CloseBrace1>])$");
			reSyntax.FormatNameListAdd("s_OpenBrace1");
			reSyntax.FormatNameListAdd("s_Operator1");
			reSyntax.FormatNameListAdd("s_OpenBrace2");
			reSyntax.FormatNameListAdd("s_Operand2");
			reSyntax.FormatNameListAdd("s_CloseBrace2");
			reSyntax.FormatNameListAdd("n_CloseBrace1");
			reList.Add(reSyntax);
			#endregion

			#endregion

			#endregion

			// Nothing here caches the result, so each call rebuilds every entry above.
			return reList;
		}
	}
}

/*
 * Holds the instruction keywords, operator tables, pattern fragments and regular expressions used
 * to read and write PLC instruction-list text. Fixed operators are grouped into mask arrays and
 * mapped from enum values to text through dictionaries. Several properties rebuild their pattern
 * on every read. They walk FunctionBlockFactoryManager.Instance.FunctionBlockTypes, create one
 * instance per block type, and join its inputs, outputs or parameters into regex alternations that
 * are appended to a hand-written list, so the result follows whatever the factory holds at that
 * moment. Small extension methods recognise particular lines such as "LD 1" or "OR %S0". Two
 * escape methods space out an operator so that it is not read as the sign of a negative number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
	/// <summary>
	/// Library of constants to help the compilation or the writing of the PLC Generic
	/// </summary>
	public static class InstructionConstants
	{
		/// <summary>
		/// The opening and closing comment delimiters of IEC 61131-3 text, paired as "(*" and "*)".
		/// </summary>
		public const string CommentStart = "(*";
		public const string CommentEnd = "*)";
		public const string Quote = "\"";
		/// <summary>
		/// These are the same eight letters that SingleOperators lists as literals. The list is
		/// public, static and mutable, so a change made by any caller is seen by every other
		/// caller.
		/// </summary>
		public static List<string> FbDirectAccessInstructions = new List<string>() { "CD", "CU", "IN", "U", "I", "O", "R", "S" };
		/// <summary>
		/// Upper bound on the character length of a Grafcet transition expression. The value is
		/// kept as a constant so checks elsewhere can compare lengths against it.
		/// </summary>
		public const int GrafcetTransitionExpressionMaxlength = 255;
		/// <summary>
		/// These two limits are plain counts: at most 32 levels of nested parentheses and 11 levels
		/// of nested stack instructions (MPS/MRD/MPP).
		/// </summary>
		public const int NestedParenthesisLimitation = 32;
		public const int NestedStackLimitation = 11;
		/// <summary>
		/// A tab character, so a comment column separated by this delimiter stays apart from code
		/// text that contains spaces.
		/// </summary>
		public const char DelimiterComment = '\t';

		/// <summary>
		/// Text of the arithmetic operators of a multi-operand expression.
		/// </summary>
		public static readonly Dictionary<BinaryExpressionOperator, string> BinaryOperators = new Dictionary<BinaryExpressionOperator, string>
			{
				{ BinaryExpressionOperator.Times, "*" },
				{ BinaryExpressionOperator.Divide, "/" },
				{ BinaryExpressionOperator.Plus, "+" },
				{ BinaryExpressionOperator.Minus, "-" },
				{ BinaryExpressionOperator.Remainder, "REM" }
			};

		/// <summary>
		/// Non exhaustive list of all the program elements available
		/// </summary>
		#region Common instructions

		#region Single operator instructions

		/// <summary>
		///  Get the set of all instructions operators available for programming
		/// </summary>
		public static HashSet<string> SingleOperators
		{
			// Each read allocates a new set and queries the factory again through
			// SingleFbOperators, so callers get a private copy they may change freely, but
			// repeated reads cost one block instantiation per factory type.
			get
			{
				// The set uses the default ordinal, case-sensitive comparer, so every entry is
				// uppercase and lookups must be uppercased first; the literal ")" also counts as
				// an operator that takes no operand.
				var operators = new HashSet<string>(new[]
				                                    {
				                                    	NopInstruction,
				                                    	NotInstruction,
				                                    	OutBlockInstruction,
				                                    	EndBlockInstruction,
				                                    	"IN",
				                                    	GrafcetStepActivation,
				                                    	EndOfProgramInstruction,
				                                    	EndOfProgramConditionalInstruction,
				                                    	EndOfProgramCnInstruction,
				                                    	EndTransition,
				                                    	"CU",
				                                    	"CD",
				                                    	"U",
				                                    	"I",
				                                    	"O",
				                                    	"R",
				                                    	"S",
				                                    	"SYNC",
				                                    	GrafectPostStep,
				                                    	FirstStackInstruction,
				                                    	MiddleStackInstruction,
				                                    	LastStackInstruction,
				                                    	")"
				                                    });
				// Adds the uppercased input names of every factory block; a name that equals a
				// literal above, such as "IN", collapses into one entry.
				operators.UnionWith(SingleFbOperators);
				return operators;
			}
		}

		/// <summary>
		/// Non exhaustive list of Single FbOperators
		/// </summary>
		private static HashSet<string> SingleFbOperators
		{
			// The set is computed on each read; when the factory has no types it is empty and
			// SingleOperators holds only the literals.
			get
			{
				var operators = new HashSet<string>();
				foreach(var fbType in FunctionBlockFactoryManager.Instance.FunctionBlockTypes)
				{
					// An instance is created only to read its Inputs list, because the names
					// belong to the block object rather than to the type key.
					var fb = FunctionBlockFactoryManager.Instance.CreateSingle(fbType);
					// Names are uppercased so they compare equal to the uppercase literals of
					// SingleOperators; the projection is lazy and is enumerated by UnionWith on
					// the next line.
					var datas = fb.Inputs.Select(input => input.VisibleName.ToUpperInvariant());
					operators.UnionWith(datas);
				}
				return operators;
			}
		}
		#endregion

		#region With Operands
		/// <summary>
		/// Label instructions.
		/// </summary>
		public static readonly Regex NegativeJumpDefinitionRegex = new Regex(string.Format("^{0}\\s*{1}(?<number>\\d+)$",
		                                                                                   JumpConditionalNotInstruction,
		                                                                                   StartLabelText),
		                                                                     RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		/// <summary>
		/// Matches a label definition, with the colon: "%L12:" or "%l12:" yields number "12".
		/// LabelRegex below is the same without the colon, as used for a jump target; both accept
		/// any count of digits.
		/// </summary>
		public static readonly Regex LabelDefinitionRegex = new Regex("^%l(?<number>\\d+):$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		public static readonly Regex LabelRegex = new Regex("^%l(?<number>\\d+)$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
		#endregion

		#endregion

		#region Grafcet instructions
		/// <summary>
		/// These are the three system bits that the Grafcet rules check against; this list is
		/// readonly only as a reference, and its items can still be changed.
		/// </summary>
		public static readonly List<String> GrafcetSystemBits = new List<string>() { "%S21", "%S22", "%S23" };

		/// <summary>
		/// At least one whitespace character must follow "=*=": "=*= 12" gives number "12", but
		/// "=*=12" does not match. GrafcetStepRegex below applies the same rule to "-*-".
		/// </summary>
		public static readonly Regex GrafcetInitStepRegex = new Regex("^=\\*=\\s+(?<number>\\d+)$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		/// <summary>
		/// Accepts GrafectPostStep ("=*= POST") and also forms with several spaces or lowercase
		/// "post".
		/// </summary>
		public static readonly Regex GrafcetPostTreatmentRegex = new Regex("^=\\*=\\s+POST$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		public static readonly Regex GrafcetStepRegex = new Regex("^-\\*-\\s+(?<number>\\d+)$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
		#endregion

		#region Regex common

		/// <summary>
		/// The whole group is optional, so an empty string matches. Otherwise the first character
		/// must be a letter (\p{L} accepts any Unicode letter), followed by letters, ASCII digits
		/// or underscores: "Motor_1" matches, "1Motor" and "Motor-1" do not.
		/// </summary>
		public static readonly Regex SymbolValidationRegExpr = new Regex("^([\\p{L}]{1}[\\p{L}0-9_]*)?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
		/// <summary>
		/// Both the base and the index must start with "%" and may contain only letters, digits and
		/// dots, as in "%MW10[%MW2]"; a literal index such as "%MW10[3]" does not match.
		/// </summary>
		public static readonly Regex IndexVariableRegex = new Regex(@"^%[a-zA-Z0-9.]+\[%[a-zA-Z0-9.]+\]$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		/// <summary>
		/// Accepts an address followed by a colon and a length, such as "%MW10:5".
		/// </summary>
		public static readonly Regex RangeVariableRegex = new Regex(@"^%[a-zA-Z0-9.]+:[0-9]+$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		/// <summary>
		/// An optional suffix of exactly one letter is allowed: "%TM3" and "%TM3.Q" match, but
		/// "%TM3.Qx" does not. The explicit case classes duplicate what IgnoreCase already does.
		/// </summary>
		public static readonly Regex TimerFunctionBlock = new Regex(@"^%[Tt][Mm][0-9]+(\.[a-zA-Z])?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		/// <summary>
		/// Accepts "%C4" or "%C4.D". The same one-letter suffix rule applies to "%R1.E" in the next
		/// pattern.
		/// </summary>
		public static readonly Regex CounterFunctionBlock = new Regex(@"^%[Cc][0-9]+(\.[a-zA-Z])?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		public static readonly Regex LifoFifoRegisterFunctionBlock = new Regex(@"^%[Rr][0-9]+(\.[a-zA-Z])?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		/// <summary>
		/// Exactly one digit follows "%DR", so "%DR7" and "%DR7.F" match, while "%DR12" does not.
		/// </summary>
		public static readonly Regex DrumControllerFunctionBlock = new Regex(@"^%[Dd][Rr][0-9](\.[a-zA-Z])?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		/// <summary>
		/// The suffix here is numeric instead of a letter: "%SBR2.15" matches, and so does
		/// "%SC0.200" in the next pattern; neither pattern checks the range of the number.
		/// </summary>
		public static readonly Regex ShiftBitRegisterFunctionBlock = new Regex(@"^%[Ss][Bb][Rr][0-9]+(\.[0-9]+)?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		public static readonly Regex StepCounterFunctionBlockRegex = new Regex(@"^%[Ss][Cc][0-9]+(\.[0-9]+)?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
		#endregion

		#region Literal Types
		/// <summary>
		/// These are prefixes and a fill size stored as plain text; their meaning comes from the
		/// code that formats type identities, and this class only holds them.
		/// </summary>
		public const string RegularExpressionInstructionTypeVIdentity = "v_";
		public const string RegularExpressionInstructionTypeSIdentity = "s_";
		public const string RegularExpressionInstructionTypeNIdentity = "n_";
		public const int RegularExpressionInstructionTypeVFillSize = 6;

		/// <summary>
		/// This one character separates the parts of a format syntax string.
		/// </summary>
		public const char RegularExpressionFormatSyntaxDelimiter = '!';
		/// <summary>
		/// The operator and operand markers start with the "s_" prefix declared above;
		/// IsRegexOperatorType and IsRegexOperandType test for them by substring.
		/// </summary>
		public const string RegexOperatorType = "s_Operator";
		public const string RegexOperandType = "s_Operand";

		/// <summary>
		/// A dot followed by digits, for the bit part of an input or output address such as ".3";
		/// QRangeBitValue below is the same text.
		/// </summary>
		public const string InputRangeBitValue = @"\.\d+";
		public const string QRangeBitValue = @"\.\d+";
		/// <summary>
		/// The whole fragment is optional and can therefore match nothing. Otherwise it matches a
		/// letter-led identifier that may be followed by one ".member", one ":member" or one
		/// "[index]": "Tank.Level" and "Tab[3]" match, "Tab[3].x" only up to the index.
		/// </summary>
		public const string Symbol = @"([\p{L}]{1}([\p{L}0-9_]*)?([\.:][\p{L}0-9_]+|[\[][\p{L}0-9_]+[\]])?)?";

		/// <summary>
		/// The "16" radix prefix is optional, so "16#FF" and "#FF" both match; the fragment has no
		/// anchors.
		/// </summary>
		public const string Hexadecimal = @"(16)?#[0-9a-fA-F]+";
		/// <summary>
		/// Exactly two 7-bit ASCII characters between double quotes, such as "AB". Any of them may
		/// be a quote, unlike in Strings below.
		/// </summary>
		public const string TwoChars = @"""[\x00-\x7F]{2}""";
		/// <summary>
		/// Between 3 and 510 ASCII characters between double quotes, built from two ranges that
		/// leave out 0x22, so no double quote may appear inside.
		/// </summary>
		public const string Strings = @"""([\x00-\x21]|[\x23-\x7F]){3,510}""";
		/// <summary>
		/// Matching of "TRUE" or "False" depends on the options of the regex that embeds this
		/// fragment.
		/// </summary>
		public const string Boolean = @"(true|false|1|0)";

		/// <summary>
		/// These range fragments accept any run of digits; the limits on the numbers are checked
		/// somewhere other than the pattern.
		/// </summary>
		public const string WordRangeValue = @"\d+"; 
		public const string IoScannerRangeValue = @"\d+\.\d+\.\d+";
		public const string DoubleAndFloatTableLengthRange = @"\d+"; 
		public const string ExchangeTableLengthRange = @"\d+";
		public const string ProportionalIntegralDerivativeRange = @"\d+";
		/// <summary>
		/// Two or three dot-separated numbers: "1.2" and "0.1.2" both match.
		/// </summary>
		public const string AnalogIoRangeValue = @"(?:\d+\.)?\d+\.\d+";
		/// <summary>
		/// An optional leading minus allows negative immediates, as in "-42"; the double form below
		/// is identical.
		/// </summary>
		public const string WordImmediateRangeValue = @"-?\d+";
		public const string DoubleImmediateRangeValue = @"-?\d+";
		/// <summary>
		/// A single digit from 0 to 8; the input-word range below is the same.
		/// </summary>
		public const string OutputWordJRangeValue = "[0-8]";
		public const string InputWordJRangeValue = "[0-8]";
		public const string BitsExtractionRange = @"\d+";
		/// <summary>
		/// An optional minus sign, digits, then an optional "." or "," separator, optional digits
		/// and an optional exponent. "-1,5e+3" and "1." both match, but ".5" does not, since at
		/// least one digit must come first.
		/// </summary>
		public const string FloatImmediateRangeValue = @"-?\d+(\.|,)?\d*([eE][\-\+]?\d+)?";
		/// <summary>
		/// This covers 0 to 63, with "07" also accepted. The fragment has a top-level "|" and no
		/// enclosing group, so a caller that concatenates it must wrap it in parentheses, or the
		/// alternation splits the whole pattern. SubroutineRange has the same shape.
		/// </summary>
		public const string JumpLabelRange = @"[0-5]?[0-9]|6[0-3]";
		public const string SubroutineRange = @"[0-5]?[0-9]|6[0-3]";
		/// <summary>
		/// The three branches cover 1–99, 100–199 and 200, so 0 and 201 fail. As with the label
		/// range, the top-level "|" needs an enclosing group when this fragment is concatenated.
		/// </summary>
		public const string GrafcetRange = @"[1-9]\d?|1\d\d|200";
		/// <summary>
		/// One or more digits, with no upper bound.
		/// </summary>
		public const string FunctionalGraphOfControlStepTransitionRange = @"\d{1,}";

		// FBT
		public const string StepCounterFunctionBlock = @"(%SC(\d+)\.([01]?[0-9]?[0-9]|2[0-4][0-9]|25[0-5]))";
		/// <summary>
		/// The bit index is limited to 0–15, as in "%SBR3.15"; "%SBR3.16" matches only up to
		/// "%SBR3.1" unless the fragment is anchored.
		/// </summary>
		public const string ShiftBitRegisterInternalBits = @"(%SBR(\d+)\.([0-9]|1[0-5]))";	
		/// <summary>
		/// A high-speed counter address with one of three single-letter members, such as "%HSC0.M".
		/// </summary>
		public const string HighSpeedCounterFunctionBlock = @"(%(VFC|HSC)(\d+)\.(R|S|M))";
		/// <summary>
		/// These pairs list the input and output member names accepted for each block family, as
		/// parenthesised alternations ready to be concatenated after an address fragment.
		/// </summary>
		public const string InFastCounterFunctionBlock = @"(IN|R)";
		public const string OutFastCounterFunctionBlock = @"(D)";
		public const string InHighSpeedCounterFunctionBlock = @"(IN|S)";
		public const string OutHighSpeedCounterFunctionBlock = @"(F|U|TH0|TH1)";
		public const string InPulseFunctionBlock = @"(IN|R)";
		public const string OutPulseFunctionBlock = @"(Q|D)";
		public const string InPulseWidthModulationFunctionBlock = @"(IN)";
		public const string InMessageFunctionBlock = @"(R)";
		public const string OutMessageFunctionBlock = @"(D|E)";
		public const string InRegisterFunctionBlock = @"(R|I|O)";
		public const string OutRegisterFunctionBlock = @"(E|F)";
		public const string InShiftBitRegisterFunctionBlock = @"(R|CU|CD)";
		public const string InDrumControllerFunctionBlock = @"(R|U)";
		public const string OutDrumControllerFunctionBlock = @"(F)";
		public const string InputsStepCounterFunctionBlock = @"(R|CU|CD)"; 
		public const string InTimerFunctionBlock = @"(IN)";
		public const string OutTimerFunctionBlock = @"(Q)";
		public const string InCounterFunctionBlock = @"(R|S|CU|CD)";
		public const string OutCounterFunctionBlock = @"(E|D|F)";
		/// <summary>
		/// Unlike most of the other families, the frequency generator uses multi-letter member
		/// names.
		/// </summary>
		public const string InFrequencyGeneratorFunctionBlock = @"(ENABLE|SYNC)";
		public const string OutFrequencyGeneratorFunctionBlock = @"(INFREQ|BUSY|ERROR)";

		#endregion

		#region Function block patterns

		/// <summary>
		/// Pattern matching the address of any available function block
		/// </summary>
		public static string ValidFunctionBlocks
		{
			// The hand-written alternatives come first, then one alternative per factory base
			// address, all inside one group. There are no anchors, so callers add their own; %MSG
			// accepts only 1 to 3 and has no digit group.
			get
			{
				var builder = new StringBuilder();
				builder.Append(@"(%(TM|C)(\d+)|%(R|FC)(\d+)|%(SBR|SC|DR)(\d+)|%(VFC|HSC|PWM|PLS|FREQGEN)(\d+)|%MSG[1-3]");
				foreach (var baseAddress in FunctionBlockFactoryManager.Instance.FunctionBlockBaseAddresses)
				{
					// A base address B adds "|B(\d+)". The address is inserted as regex text with
					// no escaping, so any metacharacter in it acts as pattern syntax.
					builder.AppendFormat(@"|{0}(\d+)", baseAddress);
				}
				builder.Append(")");
				return builder.ToString();
			}
		}

		/// <summary>
		/// Pattern matching the outputs of the function blocks provided by the factory
		/// </summary>
		private static string GenericFunctionBlockOutputs
		{
			// Builds one alternative per factory block that has outputs. A block with base address
			// B and outputs Q and Busy adds "|B(\d+)\.(Q|Q|Busy|BUSY)", listing each name as
			// declared and in uppercase.
			get
			{
				var builder = new StringBuilder();
				foreach (var fbType in FunctionBlockFactoryManager.Instance.FunctionBlockTypes)
				{
					var fb = FunctionBlockFactoryManager.Instance.CreateSingle(fbType);
					if (fb.Outputs.Any())
					{
						builder.AppendFormat(@"|{0}(\d+)\.(", fb.BaseAddress);
						foreach (var output in fb.Outputs)
						{
							builder.AppendFormat("{0}|{1}|", output.VisibleName, output.VisibleName.ToUpperInvariant());
						}
						// Drops the "|" left after the last output name before the group is
						// closed.
						builder.Remove(builder.Length - 1, 1);
						builder.Append(")");
					}
				}
				// Drops the leading "|" of the first alternative, so the result starts directly
				// with a base address. This assumes at least one factory block has outputs; with
				// none, the builder is empty and StringBuilder.Remove throws
				// ArgumentOutOfRangeException.
				builder.Remove(0, 1);
				return builder.ToString();
			}
		}

		/// <summary>
		/// The result is "(fixed list)|generic list". The first group closes before the factory
		/// alternatives are added, so the whole string is two top-level alternatives, and a caller
		/// that embeds it needs its own enclosing group.
		/// </summary>
		public static string FunctionBlockOutputs
		{
			get
			{
				var builder = new StringBuilder();
				// %SC accepts member numbers 0–255 through three branches, and %SBR accepts bit
				// 0–15; both are word-like bits that can also be used as outputs here.
				builder.Append(@"(%TM(\d+)\.[VPQ]|%C(\d+)\.[VPEDF]|%SBR(\d+)\.([0-9]|1[0-5])|%R(\d+)\.[EF]|%MSG[1-3]\.[DE]|%SC(\d+)\.([01]?[0-9]?[0-9]|2[0-4][0-9]|25[0-5])|%PLS(\d+)\.[QD]|%FREQGEN(\d+)\.(INFREQ|BUSY|ERROR)|%DR(\d+)\.[F]|%FC(\d+)\.[D]|%(VFC|HSC)(\d+)\.(R|S|U|F|TH0|TH1))");
				builder.AppendFormat("|{0}", GenericFunctionBlockOutputs);
				return builder.ToString();
			}
		}

		/// <summary>
		/// Unlike FunctionBlockOutputs, the opening group stays open until after the factory
		/// alternatives, so the result is a single group. It also leaves out the %SBR and %SC bit
		/// entries.
		/// </summary>
		public static string FunctionBlockOutputsForContact
		{
			get
			{
				var builder = new StringBuilder();
				builder.Append(@"(%TM(\d+)\.[VPQ]|%C(\d+)\.[VPEDF]|%R(\d+)\.[EF]|%MSG[1-3]\.[DE]|%PLS(\d+)\.[QD]|%DR(\d+)\.[F]|%FC(\d+)\.[D]|%(VFC|HSC)(\d+)\.(R|S|U|F|TH0|TH1)|%FREQGEN(\d+)\.(INFREQ|BUSY|ERROR)");
				builder.AppendFormat("|{0})", GenericFunctionBlockOutputs);
				return builder.ToString();
			}
		}

		/// <summary>
		/// The fixed word-sized members, such as "%TM0.V" or "%SCH1.STARTDAY", come first; each
		/// factory block then adds its parameters whose compiled size equals the word size, and one
		/// closing parenthesis wraps everything.
		/// </summary>
		public static string FunctionBlockWords
		{
			get
			{
				var builder = new StringBuilder();
				builder.Append(@"(%(SCH)(\d+)\.(STARTDAY|STARTMONTH|STARTHOUR|STARTMIN|ENDDAY|ENDMONTH|ENDHOUR|ENDMIN|DOW)|%(TM|C)(\d+)\.[VP]|%R(\d+)\.[IO]|%PWM(\d+)\.[PR]|%PLS(\d+)\.[PN]|%SBR(\d+)\.([0-9]|1[0-5])|%SC(\d+)\.([01]?[0-9]?[0-9]|2[0-4][0-9]|25[0-5])|%DR(\d+)\.S|%FC(\d+)\.[VP]|%MSG(\d+)\.V|%(VFC|HSC)(\d+)\.(V|P|C|S0|S1|T)|%FREQGEN(\d+)\.ERRORID");
				// This step adds nothing when no factory parameter has the word size, leaving only
				// the fixed list inside the group.
				AppendParametersOfType(builder, TypeClass.Word);
				builder.Append(")");
				return builder.ToString();
			}
		}

		/// <summary>
		/// Same construction as FunctionBlockWords, but with double-word members such as "%C0.PD"
		/// and factory parameters of double-word size.
		/// </summary>
		public static string FunctionBlockDoubleWords
		{
			get
			{
				var builder = new StringBuilder();
				builder.Append(@"(%C(\d+)\.(PD|VD)|%FC(\d+)\.(PD|VD)|%PLS(\d+)\.(PD|ND)|%HSC(\d+)\.(PD|VD|S0D|S1D|CD)|%FREQGEN(\d+)\.FREQ");
				AppendParametersOfType(builder, TypeClass.DoubleWord);
				builder.Append(")");
				return builder.ToString();
			}
		}

		public static string FunctionBlockFloats
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Appends, for each function block, the parameters whose size is the one of the given type
		/// </summary>
		private static void AppendParametersOfType(StringBuilder builder, TypeClass typeClass)
		{
			// Parameters are selected by comparing byte sizes, not types, so any compiled type
			// with the same size as the given class counts. The target size is recomputed for each
			// parameter inside the Where clause.
			var typeInfo = LanguageModelManager.Instance.TypeInfo;
			foreach (var fbType in FunctionBlockFactoryManager.Instance.FunctionBlockTypes)
			{
				var fb = FunctionBlockFactoryManager.Instance.CreateSingle(fbType);
				// Enumerable.Cast throws InvalidCastException if any parameter does not implement
				// IFunctionBlockParameterElement. The query is lazy, so Any() and the foreach
				// below each evaluate it again.
				var parameters = fb.Parameters.Cast<IFunctionBlockParameterElement>()
				                   .Select(fbParam => new { fbParam, typeSize = typeInfo.GetSize(fbParam.CompiledType) })
				                   .Where(item => item.typeSize == typeInfo.GetSize(typeClass))
				                   .Select(item => item.fbParam);
				if (parameters.Any())
				{
					// Each matching block adds a leading "|", which joins it to the fixed list the
					// caller has already written into the builder. Names are added only as
					// declared, with no uppercase copy, unlike the outputs.
					builder.AppendFormat(@"|{0}(\d+)\.(", fb.BaseAddress);
					foreach (var parameter in parameters)
					{
						builder.AppendFormat("{0}|", parameter.VisibleName);
					}
					// Removes the "|" after the last parameter name before the group is closed.
					builder.Remove(builder.Length - 1, 1);
					builder.Append(")");
				}
			}
		}

		/// <summary>
		/// Each IPtoFunctionBlock with a parameter named exactly "Axis" (case-sensitive) adds
		/// "Base(\d+)\.(Axis|AXIS)". The first entry opens the group and later ones add "|". When
		/// no block matches, the result is just ")".
		/// </summary>
		public static string PtoAxisParameters
		{
			get
			{
				var builder = new StringBuilder();
				foreach (var fbType in FunctionBlockFactoryManager.Instance.FunctionBlockTypes)
				{
					var fb = FunctionBlockFactoryManager.Instance.CreateSingle(fbType);
					if (fb is IPtoFunctionBlock)
					{
						// SingleOrDefault throws InvalidOperationException if a block declares
						// more than one parameter named "Axis"; the Table and drive lookups use
						// FirstOrDefault instead and take the first one.
						var axis = fb.Parameters.SingleOrDefault(item => item.VisibleName == "Axis");
						if (axis != null)
						{
							// A builder length of zero marks the first entry, so the opening
							// parenthesis is written exactly once.
							builder.Append(builder.Length == 0 ? "(" : "|");
							builder.AppendFormat(@"{0}(\d+)\.({1}|{2})", fb.BaseAddress, axis.VisibleName, axis.VisibleName.ToUpperInvariant());
						}
					}
				}
				builder.Append(")");
				return builder.ToString();
			}
		}

		/// <summary>
		/// Same construction as PtoAxisParameters, but for the parameter named "Table".
		/// </summary>
		public static string PtoMotionTableParameters
		{
			get
			{
				var builder = new StringBuilder();
				foreach (var fbType in FunctionBlockFactoryManager.Instance.FunctionBlockTypes)
				{
					var fb = FunctionBlockFactoryManager.Instance.CreateSingle(fbType);
					if (fb is IPtoFunctionBlock)
					{
						var table = fb.Parameters.FirstOrDefault(item => item.VisibleName == "Table");
						if (table != null)
						{
							builder.Append(builder.Length == 0 ? "(" : "|");
							builder.AppendFormat(@"{0}(\d+)\.({1}|{2})", fb.BaseAddress, table.VisibleName, table.VisibleName.ToUpperInvariant());
						}
					}
				}
				builder.Append(")");
				return builder.ToString();
			}
		}

		/// <summary>
		/// Same construction again, but selects IDriveFunctionBlock instances and their "Axis"
		/// parameter.
		/// </summary>
		public static string DriveAxisParameters
		{
			get
			{
				var builder = new StringBuilder();
				foreach (var fbType in FunctionBlockFactoryManager.Instance.FunctionBlockTypes)
				{
					var fb = FunctionBlockFactoryManager.Instance.CreateSingle(fbType);
					if (fb is IDriveFunctionBlock)
					{
						var axis = fb.Parameters.FirstOrDefault(item => item.VisibleName == "Axis");
						if (axis != null)
						{
							builder.Append(builder.Length == 0 ? "(" : "|");
							builder.AppendFormat(@"{0}(\d+)\.({1}|{2})", fb.BaseAddress, axis.VisibleName, axis.VisibleName.ToUpperInvariant());
						}
					}
				}
				builder.Append(")");
				return builder.ToString();
			}
		}
		#endregion

		#region Instructions with 1 operand or more
		/// <summary>
		/// Names of the capture groups that hold the numeric suffix; callers read
		/// match.Groups[RisingFallingIndex] or match.Groups[LoopOrConditionIndex].
		/// </summary>
		public const string RisingFallingIndex = "risingFallingIndex";
		public const string LoopOrConditionIndex = "loopOrConditionIndex";

		/// <summary>
		/// The pattern has no anchors, so "RISING12" is found anywhere in a line and yields group
		/// "12". The Falling pattern below behaves the same way.
		/// </summary>
		public static readonly Regex RisingInstructionRegex = new Regex(string.Format("RISING(?<{0}>(\\d+))", RisingFallingIndex), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		public static readonly Regex FallingInstructionRegex = new Regex(string.Format("FALLING(?<{0}>(\\d+))", RisingFallingIndex), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		/// <summary>
		/// The doubled braces become {1,3} after string.Format. "IF7" and "IF123" match, while
		/// "IF1000" and "IF 7" do not. THEN, ELSE, ENDIF and ENDFOR use the same anchored form.
		/// </summary>
		public static readonly Regex IfRegex = new Regex(string.Format("^IF(?<{0}>([0-9]{{1,3}}))$", LoopOrConditionIndex), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		public static readonly Regex ThenRegex = new Regex(string.Format("^THEN(?<{0}>([0-9]{{1,3}}))$", LoopOrConditionIndex), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		public static readonly Regex ElseRegex = new Regex(string.Format("^ELSE(?<{0}>([0-9]{{1,3}}))$", LoopOrConditionIndex), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		public static readonly Regex EndIfRegex = new Regex(string.Format("^ENDIF(?<{0}>([0-9]{{1,3}}))$", LoopOrConditionIndex), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		/// <summary>
		/// Unlike the others, this pattern has no end anchor, so "FOR12" may be followed by further
		/// text on the line.
		/// </summary>
		public static readonly Regex ForRegex = new Regex(string.Format("^FOR(?<{0}>([0-9]{{1,3}}))", LoopOrConditionIndex), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		public static readonly Regex EndForRegex = new Regex(string.Format("^ENDFOR(?<{0}>([0-9]{{1,3}}))$", LoopOrConditionIndex), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		/// <summary>
		/// Anchored only at the start, so trailing text is allowed. Alternatives are tried in
		/// order: for "ENDIF3", IF, THEN and ELSE fail at the first letters and ENDIF matches with
		/// index "3"; for "ENDFOR2", ENDIF fails at "F" and ENDFOR matches.
		/// </summary>
		public static readonly Regex LoopsAndConditionsRegex = new Regex(
		                                                                string.Format("^({0}|{1}|{2}|{3}|{4}|{5})(?<{6}>([0-9]{{1,3}}))", IfInstruction, ThenInstruction, ElseInstruction, EndIfInstruction, ForInstruction, EndForInstruction, LoopOrConditionIndex),
		                                                                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
		#endregion

		#region Instruction values

		#region Operator with no mask
		/// <summary>
		/// All operators with no Mask. Mask = 0.
		/// <br />
		/// List of this operators :
		/// <br />
		/// - "LD",
		/// <br />
		/// - "LDN",
		/// <br />
		/// - "LDR",
		/// <br />
		/// - "LDF",
		/// <br />
		/// - "N",
		/// <br />
		/// - "F",
		/// <br />
		/// - "R",
		/// <br />
		/// - "S",
		/// <br />
		/// - "ST",
		/// <br />
		/// - "STN",
		/// <br />
		/// - "SR",
		/// <br />
		/// - "MPS",
		/// <br />
		/// - "MRD",
		/// <br />
		/// - "MPP",
		/// <br />
		/// - "BLK",
		/// <br />
		/// - "OUT_BLK",
		/// <br />
		/// - "END_BLK",
		/// <br />
		/// - "ANDN",
		/// <br />
		/// - "ANDR",
		/// <br />
		/// - "ANDF",
		/// <br />
		/// - "ORN",
		/// <br />
		/// - "ORR",
		/// <br />
		/// - "ORF",
		/// <br />
		/// - "XORN",
		/// <br />
		/// - "XORR",
		/// <br />
		/// - "XORF",
		/// <br />
		/// - "NOP",
		/// <br />
		/// - "JUMP",
		/// <br />
		/// - "JUMPC",
		/// <br />
		/// - "JUMPCN",
		/// <br />
		/// - "RET",
		/// <br />
		/// - "CD",
		/// <br />
		/// - "CU",
		/// <br />
		/// - "IN",
		/// <br />
		/// - "U",
		/// <br />
		/// - "I",
		/// <br />
		/// - "O",
		/// <br />
		/// - "S",
		/// <br />
		/// - "END",
		/// <br />
		/// - "ENDC",
		/// <br />
		/// - "ENDCN",
		/// <br />
		/// - "ENDT",
		/// <br />
		/// - "EXCH1",
		/// <br />
		/// - "EXCH2",
		/// <br />
		/// - "EXCH3"
		/// </summary>
		public static readonly String[] Mask0Operators = new[]
			{
				LoadInstruction,
				"LDN",
				"LDR",
				"LDF",
				NotInstruction,
				FallingEdgeInstruction,
				ResetCoilAssignmentInstruction,
				SetCoilAssignmentInstruction,
				CoilAssignmentInstruction,
				NegativeCoilAssignmentInstruction,
				"ANDN",
				"ANDR",
				"ANDF",
				"ORN",
				"ORR",
				"ORF",
				XornInstruction,
				XorrInstruction,
				XorfInstruction,
				NopInstruction,
				"JUMP",
				"JUMPC",
				"JUMPCN",
				SubroutineStartText,
				ReturnInstruction,
				FirstStackInstruction,
				MiddleStackInstruction,
				LastStackInstruction,
				BlockInstruction,
				OutBlockInstruction,
				EndBlockInstruction,
				"CD","CU","IN","U","I","O","S",EndOfProgramInstruction,EndOfProgramConditionalInstruction,EndOfProgramCnInstruction,EndTransition,
				"EXCH1",
				"EXCH2",
				"EXCH3"
			};
		#endregion

		#region Operator with Mask = 1

		/// <summary>
		/// The mask-1 group covers power, the table operations, ROUND, CONCATW and the four shift
		/// or rotate operators. The text of each comes from the constants declared further down.
		/// </summary>
		public static readonly String[] Mask1Operators = new[]
			{
				BinaryArithmeticPower,
				BinaryTableEqual,
				BinaryTableFirstEqual,
				BinaryTableFirstGreater,
				BinaryTableFirstLess,
				BinaryTableOccurrences,
				BinaryTableSort,
				BinaryTableRotateLeft,
				BinaryTableRotateRight,
				BinaryTableInterpolate,
				BinaryConversionRound,
				BinaryConversionConcatW,
				BinaryShiftLogicalShl,
				BinaryShiftLogicalShr,
				BinaryShiftRotateRol,
				BinaryShiftRotateRor
			};
		#endregion

		#region Operator with Mask = 2
		/// <summary>
		/// The mask-2 group holds the single-argument operators: NOT, math, trigonometry, table
		/// aggregates, conversions and the immediate read and write operators.
		/// </summary>
		public static readonly String[] Mask2Operators = new[]
			{
				UnaryLogicNot,
				UnaryArithmeticSqrt,
				UnaryArithmeticAbs,
				UnaryArithmeticLog,
				UnaryArithmeticExp,
				UnaryArithmeticLn,
				UnaryArithmeticTrunc,
				UnaryTrigoArcCosine,
				UnaryTrigoArcSine,
				UnaryTrigoArcTangent,
				UnaryTrigoCosine,
				UnaryTrigoSine,
				UnaryTrigoTangent,
				UnaryTableSum,
				UnaryTableMean,
				UnaryTableMax,
				UnaryTableMin,
				UnaryConversionAsciiToFloat,
				UnaryConversionFloatToAscii,
				UnaryConversionAsciiToInt,
				UnaryConversionIntToAscii,
				UnaryConversionIntToReal,
				UnaryConversionRealToInt,
				UnaryConversionDIntToReal,
				UnaryConversionRealToDInt,
				UnaryConversionLw,
				UnaryConversionHw,
				UnaryConversionDword,
				UnaryConversionDegToRad,
				UnaryConversionRadToDeg,
				UnaryConversionBti,
				UnaryConversionItb,
				UnaryReadDigitalInput,		
				UnaryWriteDigitalOuput,		
				UnaryReadHsc,				
				UnaryWriteHsc				
			};
		#endregion

		#region Operator with Mask = 3.1
		/// <summary>
		/// The mask-3.1 group has exactly three members: INC, DEC and PID.
		/// </summary>
		public static readonly String[] Mask31Operators = new[]
			{
				UnaryArithmeticIncrement,
				UnaryArithmeticDecrement,
				UnaryPid
			};
		#endregion

		#region Operator with Mask = 4.1 and Code = 2
		/// <summary>
		/// REM is grouped here with the logic operators, not with the four arithmetic operators of
		/// the 4.2 group.
		/// </summary>
		public static readonly String[] Mask41Operators = new[]
			{
				BinaryLogicAnd,
				BinaryLogicXor,
				BinaryLogicOr,
				BinaryArithmeticRemainder
			};
		#endregion

		#region Operator with Mask = 4.2 and Code = 3
		public static readonly String[] Mask42Operators = new[]
			{
				BinaryArithmeticDivide,
				BinaryArithmeticMinus,
				BinaryArithmeticPlus,
				BinaryArithmeticTimes
			};
		#endregion

		#region Operator with Mask = 4.3 and Code = 4
		/// <summary>
		/// Both spellings of each non-strict comparison are listed, "&lt;=" with "=&lt;" and
		/// "&gt;=" with "=&gt;", together with the ":=" assignment.
		/// </summary>
		public static readonly String[] Mask43Operators = new[]
			{
				BinaryOperatorEquals,
				BinaryOperatorSets,
				BinaryOperatorLess,
				BinaryOperatorLessOrEquals,
				BinaryOperatorEqualsOrLess,
				BinaryOperatorEqualsOrGreater,
				BinaryOperatorGreaterOrEquals,
				BinaryOperatorGreater,
				BinaryOperatorDifferent
			};
		#endregion

		#region Operator with Mask = 5.1 and Code = 277
		/// <summary>
		/// Holds only EXCH; the numbered forms EXCH1 to EXCH3 belong to Mask0Operators.
		/// </summary>
		public static readonly string[] Mask5ExchOperators = new[]
			{
				UnaryExchange
			};
		#endregion
		#endregion

		#region Pseudo instructions
		public const string CoilAssignmentInstruction = "ST";
		public const string NegativeCoilAssignmentInstruction = "STN";
		public const string LoadInstruction = "LD";
		/// <summary>
		/// "S" and "R" are single letters that also appear as block input names.
		/// RisingEdgeInstruction below is also "R", so these cannot be told apart by their text
		/// alone.
		/// </summary>
		public const string SetCoilAssignmentInstruction = "S";
		public const string AndInstruction = "AND";
		public const string ResetCoilAssignmentInstruction = "R";
		public const string OperandEverywhereInstruction = "OPER";

		public const string OrInstruction = "OR";

		/// <summary>
		/// The parenthesis is part of the keyword, so "AND(" is matched as one token; compare the
		/// "AND( %S13" line recognised by IsAND_Parenthesis_S13.
		/// </summary>
		public const string AndParenthesisInstruction = "AND(";
		public const string OrParenthesisInstruction = "OR(";
		public const string XorInstruction = "XOR";
		/// <summary>
		/// NotInstruction and NegatedContactInstruction share the text "N".
		/// </summary>
		public const string NotInstruction = "N";
		public const string NegatedContactInstruction = "N";

		public const string RisingEdgeBlockInstruction = "RISING";
		public const string FallingEdgeBlockInstruction = "FALLING";
		/// <summary>
		/// The leading space is part of the value, so appending it to an instruction gives a
		/// complete line: "LD" + ShortInstruction is "LD 1", which IsLD_1 recognises.
		/// </summary>
		public const string OpenInstruction = " 0";
		public const string ShortInstruction = " 1";

		public const string OpenLadderInstruction = "OPEN";
		public const string ShortLadderInstruction = "SHORT";

		/// <summary>
		/// Has the same text as ResetCoilAssignmentInstruction; the context of the line decides
		/// which one is meant.
		/// </summary>
		public const string RisingEdgeInstruction = "R";
		public const string XorrInstruction = "XORR";
		
		public const string FallingEdgeInstruction = "F";
		public const string XorfInstruction = "XORF";

		
		public const string XornInstruction = "XORN";

		public const string EndOfProgramConditionalInstruction = "ENDC";
		public const string EndOfProgramCnInstruction = "ENDCN";
		public const string EndOfProgramInstruction = "END";

		public const string TransitionInstruction = "TRANSITION";

		/// <summary>
		/// The jump keywords here are JMP, JMPC and JMPCN; NegativeJumpDefinitionRegex is built
		/// from JMPCN and StartLabelText.
		/// </summary>
		public const string JumpInstruction = "JMP";

		public const string HighSpeedCounterInstruction = "HSC";

		public const string NopInstruction = "NOP";

		public const string JumpConditionalInstruction = "JMPC";

		public const string JumpConditionalNotInstruction = "JMPCN";

		public const string EndTransition = "ENDT";

		/// <summary>
		/// These three stack instructions open, read and close a stack level; nesting is bounded by
		/// NestedStackLimitation.
		/// </summary>
		public const string FirstStackInstruction = "MPS";
		public const string MiddleStackInstruction = "MRD";
		public const string LastStackInstruction = "MPP";
		/// <summary>
		/// The UDFB variants add the suffix "_UDFB" to the BLK, OUT_BLK and END_BLK keywords below.
		/// </summary>
		public const string UserFunctionBlockInstruction = "BLK_UDFB";
		public const string UserFunctionOutBlockInstruction = "OUT_BLK_UDFB";
		public const string UserFunctionEndBlockInstruction = "END_BLK_UDFB";
		public const string BlockInstruction = "BLK";
		public const string OutBlockInstruction = "OUT_BLK";
		public const string EndBlockInstruction = "END_BLK";
		public const string BlockIndexedInstruction = "BLK_IND";
		public const string BlockIndexedEndInstruction = "END_BLK_IND";
		public const string InitIndexedUdfbInstance = "INIT_INSTANCES";
		public const string MultiOp = "MULTIOP";
		public const string MultiFb = "MULTIFB";

		//Structured programming instructions
		public const string IfInstruction = "IF";
		/// <summary>
		/// These keywords feed LoopsAndConditionsRegex, which then requires a 1-to-3-digit index
		/// directly after each one.
		/// </summary>
		public const string ThenInstruction = "THEN";
		public const string ElseInstruction = "ELSE";
		public const string EndIfInstruction = "ENDIF";
		public const string ForInstruction = "FOR";
		public const string EndForInstruction = "ENDFOR";

		//LdVar
		public const string GrafectStepDescriptor = "%X";

		#region Labels instructions
		//SR Instructions
		public const string StartLabelText = "%L";
		/// <summary>
		/// A subroutine header is SR followed by its number and SubroutineEndText ":"; UdfEndText
		/// has the same text.
		/// </summary>
		public const string ReturnInstruction = "RET";
		public const string SubroutineEndText = ":";
		public const string SubroutineStartText = "SR";

		//UDF instructions
		public const string ReturnUdfInstruction = "RETUDF";
		public const string UdfEndText = ":";
		public const string UdfStartText = "UDF";
		#endregion

		#region GRAFCET literals
		public const string GrafcetStepDeactivation = "#D";
		public const string GrafcetStepActivation = "#";
		/// <summary>
		/// A step line starts with "-*-" and an initial step with "=*=", each followed by
		/// whitespace and a number, as GrafcetStepRegex and GrafcetInitStepRegex require.
		/// </summary>
		public const string GrafectStep = "-*-";
		//InitStep
		public const string GrafectInitStep = "=*=";
		//Post
		public const string GrafectPostStep = "=*= POST";
		/// <summary>
		/// The suffix that turns "=*=" into the post-processing header "=*= POST".
		/// </summary>
		public const string GrafectPostSuffix = "POST";
		#endregion
		#endregion

		#region Pseudo ST Operators
		//Unary Operators
		public const string UnaryLogicNot = "NOT";
		/// <summary>
		/// The names below are the operator text that the mask arrays and the unary dictionaries
		/// refer to.
		/// </summary>
		public const string UnaryPid = "PID";
		public const string UnaryArithmeticSqrt = "SQRT";
		public const string UnaryArithmeticIncrement = "INC";
		public const string UnaryArithmeticDecrement = "DEC";
		public const string UnaryExchange = "EXCH";
		public const string UnaryArithmeticAbs = "ABS";
		public const string UnaryArithmeticTrunc = "TRUNC";
		public const string UnaryArithmeticLog = "LOG";
		public const string UnaryArithmeticExp = "EXP";
		public const string UnaryArithmeticLn = "LN";
		public const string UnaryTrigoSine = "SIN";
		public const string UnaryTrigoCosine = "COS";
		public const string UnaryTrigoTangent = "TAN";
		public const string UnaryTrigoArcSine = "ASIN";
		public const string UnaryTrigoArcCosine = "ACOS";
		public const string UnaryTrigoArcTangent = "ATAN";
		public const string UnaryTableSum = "SUM_ARR";
		public const string UnaryTableMax = "MAX_ARR";
		public const string UnaryTableMin = "MIN_ARR";
		public const string UnaryTableMean = "MEAN";
		public const string UnaryStringLength = "LENGTH";
		public const string UnnaryTableSwap = "SWAP";
		public const string UnaryConversionAsciiToFloat = "ASCII_TO_FLOAT";
		public const string UnaryConversionFloatToAscii = "FLOAT_TO_ASCII";
		public const string UnaryConversionAsciiToInt = "ASCII_TO_INT";
		public const string UnaryConversionIntToAscii = "INT_TO_ASCII";
		public const string UnaryConversionIntToReal = "INT_TO_REAL";
		public const string UnaryConversionDIntToReal = "DINT_TO_REAL";
		public const string UnaryConversionRealToInt = "REAL_TO_INT";
		public const string UnaryConversionRealToDInt = "REAL_TO_DINT";
		public const string UnaryConversionAsciiToDInt = "ASCII_TO_DINT";
		public const string UnaryConversionDIntToAscii = "DINT_TO_ASCII";
		public const string UnaryConversionLw = "LW";
		public const string UnaryConversionHw = "HW";
		public const string UnaryConversionDword = "DWORD";
		public const string UnaryConversionDegToRad = "DEG_TO_RAD";
		public const string UnaryConversionRadToDeg = "RAD_TO_DEG";
		public const string UnaryConversionBti = "BTI";
		public const string UnaryConversionItb = "ITB";
		public const string UnaryReadDigitalInput = "READ_IMM_IN";
		public const string UnaryWriteDigitalOuput = "WRITE_IMM_OUT";
		public const string UnaryReadHsc = "READ_IMM";
		public const string UnaryWriteHsc = "WRITE_IMM";
		public const string UnaryReadFb = "READ_FB";
		public const string UnaryWriteFb = "WRITE_FB";

		/// <summary>
		/// Maps each instruction comparison to its text. None maps to the literal "None", not to an
		/// operator. The alternate spellings "=&lt;" and "=&gt;" accepted in Mask43Operators have
		/// no key here.
		/// </summary>
		public static readonly Dictionary<BinaryInstructionOperator, string> BinaryInstructions = new Dictionary
				<BinaryInstructionOperator, string>
	                                                                          	{
	                                                                          		{BinaryInstructionOperator.None, "None"},
	                                                                          		{BinaryInstructionOperator.Equals, BinaryOperatorEquals},
	                                                                          		{BinaryInstructionOperator.Sets, BinaryOperatorSets},
	                                                                          		{BinaryInstructionOperator.Less, BinaryOperatorLess},
	                                                                          		{BinaryInstructionOperator.LessOrEquals, BinaryOperatorLessOrEquals},
	                                                                          		{BinaryInstructionOperator.GreaterOrEquals, BinaryOperatorGreaterOrEquals},
	                                                                          		{BinaryInstructionOperator.Greater, BinaryOperatorGreater},
	                                                                          		{BinaryInstructionOperator.Different, BinaryOperatorDifferent}
	                                                                          	};
		
		// Binary Operators
		public const string BinaryOperatorEquals = "=";
		/// <summary>
		/// ":=" is the assignment operator, even though it sits in the comparison table and in
		/// Mask43Operators.
		/// </summary>
		public const string BinaryOperatorSets = ":=";
		public const string BinaryOperatorLess = "<";
		public const string BinaryOperatorLessOrEquals = "<=";
		public const string BinaryOperatorEqualsOrLess = "=<";
		public const string BinaryOperatorEqualsOrGreater = "=>";
		public const string BinaryOperatorGreaterOrEquals = ">=";
		public const string BinaryOperatorGreater = ">";
		public const string BinaryOperatorDifferent = "<>";
		/// <summary>
		/// AND, OR and XOR have the same text as AndInstruction, OrInstruction and XorInstruction,
		/// so the same token can act as a contact instruction or as a word operator.
		/// </summary>
		public const string BinaryLogicAnd = "AND";
		public const string BinaryLogicOr = "OR";
		public const string BinaryLogicXor = "XOR";
		/// <summary>
		/// These four symbols and REM are also the values of BinaryOperators, which lists only this
		/// arithmetic subset.
		/// </summary>
		public const string BinaryArithmeticPlus = "+";
		public const string BinaryArithmeticMinus = "-";
		public const string BinaryArithmeticTimes = "*";
		public const string BinaryArithmeticDivide = "/";
		public const string BinaryArithmeticRemainder = "REM";
		public const string BinaryArithmeticPower = "EXPT";
		public const string BinaryStringConcat = "CONCAT";
		public const string BinaryStringEqual = "EQUAL_STR";
		public const string BinaryTableEqual = "EQUAL_ARR";
		public const string BinaryTableFirstEqual = "FIND_EQR";
		public const string BinaryTableFirstGreater = "FIND_GTR";
		public const string BinaryTableFirstLess = "FIND_LTR";
		public const string BinaryTableOccurrences = "OCCUR_ARR";
		public const string BinaryTableSort = "SORT_ARR";
		public const string BinaryTableRotateLeft = "ROL_ARR";
		public const string BinaryTableRotateRight = "ROR_ARR";
		public const string BinaryTableInterpolate = "LKUP";
		public const string BinaryConversionRound = "ROUND";
		public const string BinaryConversionConcatW = "CONCATW";
		public const string BinaryShiftLogicalShl = "SHL";
		public const string BinaryShiftLogicalShr = "SHR";
		public const string BinaryShiftRotateRol = "ROL";
		public const string BinaryShiftRotateRor = "ROR";
		#endregion

		#region Pseudo ST Dictionary
		/// <summary>
		/// A superset of BinaryOperators that adds logic, table, conversion, shift and power
		/// operators. The Equal key maps to "EQUAL_ARR", a table comparison, not to "=".
		/// </summary>
		public static readonly Dictionary<BinaryExpressionOperator, string> BinaryExpressions = new Dictionary
				<BinaryExpressionOperator, string>
	                                                                         	{
	                                                                         		{BinaryExpressionOperator.None, "None"},
	                                                                         		{BinaryExpressionOperator.And, BinaryLogicAnd},
	                                                                         		{BinaryExpressionOperator.Xor, BinaryLogicXor},
	                                                                         		{BinaryExpressionOperator.Or, BinaryLogicOr},
	                                                                         		{BinaryExpressionOperator.Equal, BinaryTableEqual},
	                                                                         		{BinaryExpressionOperator.FirstEqual, BinaryTableFirstEqual},
	                                                                         		{BinaryExpressionOperator.FirstGreater, BinaryTableFirstGreater},
	                                                                         		{BinaryExpressionOperator.FirstLess, BinaryTableFirstLess},
	                                                                         		{BinaryExpressionOperator.Occurrences, BinaryTableOccurrences},
	                                                                         		{BinaryExpressionOperator.Sort, BinaryTableSort},
	                                                                         		{BinaryExpressionOperator.RotateLeft, BinaryTableRotateLeft},
	                                                                         		{BinaryExpressionOperator.RotateRight, BinaryTableRotateRight},
	                                                                            {BinaryExpressionOperator.Interpolate, BinaryTableInterpolate},
	                                                                            {BinaryExpressionOperator.Round, BinaryConversionRound},
	                                                                            {BinaryExpressionOperator.ConcatW, BinaryConversionConcatW},
	                                                                            {BinaryExpressionOperator.Shl, BinaryShiftLogicalShl},
	                                                                            {BinaryExpressionOperator.Shr, BinaryShiftLogicalShr},
	                                                                            {BinaryExpressionOperator.Rol, BinaryShiftRotateRol},
	                                                                            {BinaryExpressionOperator.Ror, BinaryShiftRotateRor},
	                                                                         		{BinaryExpressionOperator.Times, BinaryArithmeticTimes},
	                                                                         		{BinaryExpressionOperator.Divide, BinaryArithmeticDivide},
	                                                                         		{BinaryExpressionOperator.Plus, BinaryArithmeticPlus},
	                                                                         		{BinaryExpressionOperator.Minus, BinaryArithmeticMinus},
	                                                                         		{BinaryExpressionOperator.Remainder, BinaryArithmeticRemainder},
	                                                                         		{BinaryExpressionOperator.Power, BinaryArithmeticPower}
																	 			};


		/// <summary>
		/// Each value is also listed in Mask2Operators, Mask31Operators or Mask5ExchOperators,
		/// except None, which maps to the literal "None".
		/// </summary>
		public static readonly Dictionary<UnaryExpressionOperator, string> UnaryExpressions = new Dictionary
				<UnaryExpressionOperator, string>
																			{
																				{UnaryExpressionOperator.None, "None"},
																				{UnaryExpressionOperator.Not, UnaryLogicNot},
																				{UnaryExpressionOperator.Sqrt, UnaryArithmeticSqrt},
																				{UnaryExpressionOperator.Increment, UnaryArithmeticIncrement},
																				{UnaryExpressionOperator.Decrement, UnaryArithmeticDecrement},
																				{UnaryExpressionOperator.Abs, UnaryArithmeticAbs},
																				{UnaryExpressionOperator.Trunc, UnaryArithmeticTrunc},
																				{UnaryExpressionOperator.Log, UnaryArithmeticLog},
																				{UnaryExpressionOperator.Exp, UnaryArithmeticExp},
																				{UnaryExpressionOperator.Ln, UnaryArithmeticLn},
																				{UnaryExpressionOperator.Sine, UnaryTrigoSine},
																				{UnaryExpressionOperator.Cosine, UnaryTrigoCosine},
																				{UnaryExpressionOperator.Tangent, UnaryTrigoTangent},
																				{UnaryExpressionOperator.ArcSine, UnaryTrigoArcSine},
																				{UnaryExpressionOperator.ArcCosine, UnaryTrigoArcCosine},
																				{UnaryExpressionOperator.ArcTangent, UnaryTrigoArcTangent},
																				{UnaryExpressionOperator.Sum, UnaryTableSum},
																				{UnaryExpressionOperator.Maximum, UnaryTableMax},
																				{UnaryExpressionOperator.Minimum, UnaryTableMin},
																				{UnaryExpressionOperator.Mean, UnaryTableMean},
																				{UnaryExpressionOperator.AsciiToFloat, UnaryConversionAsciiToFloat},
																				{UnaryExpressionOperator.FloatToAscii, UnaryConversionFloatToAscii},
																				{UnaryExpressionOperator.AsciiToInt, UnaryConversionAsciiToInt},
																				{UnaryExpressionOperator.IntToAscii, UnaryConversionIntToAscii},
																				{UnaryExpressionOperator.IntToReal, UnaryConversionIntToReal},
																				{UnaryExpressionOperator.RealToInt, UnaryConversionRealToInt},
																				{UnaryExpressionOperator.DIntToReal, UnaryConversionDIntToReal},
																				{UnaryExpressionOperator.RealToDInt, UnaryConversionRealToDInt},
																				{UnaryExpressionOperator.Lw, UnaryConversionLw},
																				{UnaryExpressionOperator.Hw, UnaryConversionHw},
																				{UnaryExpressionOperator.Dword, UnaryConversionDword},
																				{UnaryExpressionOperator.DegToRad, UnaryConversionDegToRad},
																				{UnaryExpressionOperator.RadToDeg, UnaryConversionRadToDeg},
																				{UnaryExpressionOperator.Bti, UnaryConversionBti},
																				{UnaryExpressionOperator.Itb, UnaryConversionItb},
																				{UnaryExpressionOperator.Pid, UnaryPid},
																				{UnaryExpressionOperator.Exchange, UnaryExchange},
																				{UnaryExpressionOperator.ReadDigitalInput, UnaryReadDigitalInput},
																				{UnaryExpressionOperator.WriteDigitalOutput, UnaryWriteDigitalOuput},
																				{UnaryExpressionOperator.ReadHsc, UnaryReadHsc},
																				{UnaryExpressionOperator.WriteHsc, UnaryWriteHsc}
	                                      			            };

		/// <summary>
		/// Sort and the two rotations reuse the Binary* constants, so "SORT_ARR", "ROL_ARR" and
		/// "ROR_ARR" can be reached from both this unary table and BinaryExpressions.
		/// </summary>
		public static readonly Dictionary<UnaryInstructionOperator, string> UnaryInstructions = new Dictionary
				<UnaryInstructionOperator, string>
	                                                                          	{
	                                                                          		{UnaryInstructionOperator.None, "None"},
	                                                                          		{UnaryInstructionOperator.Increment, UnaryArithmeticIncrement},
	                                                                          		{UnaryInstructionOperator.Decrement, UnaryArithmeticDecrement},
	                                                                          		{UnaryInstructionOperator.Sort, BinaryTableSort},
	                                                                          		{UnaryInstructionOperator.TableRotateLeft, BinaryTableRotateLeft},
	                                                                          		{UnaryInstructionOperator.TableRotateRight, BinaryTableRotateRight},
	                                                                          		{UnaryInstructionOperator.Pid, UnaryPid},
	                                                                          		{UnaryInstructionOperator.Exchange, UnaryExchange},
	                                                                          		{UnaryInstructionOperator.ReadHsc, UnaryReadHsc},
	                                                                          		{UnaryInstructionOperator.WriteHsc, UnaryWriteHsc}
																	 			};

		// Shorthand method for parsing REGEX instruction types
		public static bool IsRegexOperatorType(string textType)
		{
			// An ordinal, case-sensitive substring test, so any type text containing "s_Operator",
			// such as "s_OperatorX", counts; null and empty return false.
			return !string.IsNullOrEmpty(textType) && textType.Contains(RegexOperatorType);
		}

        public static bool IsRegexOperandType(string textType)
        {
            // Same substring rule as the operator test: null and empty return false, and any text
            // containing "s_Operand" returns true.
            return !string.IsNullOrEmpty(textType) && textType.Contains(RegexOperandType);
        }
		#endregion

		#region Pseudo LD Maps
		/// <summary>
		/// "LD" followed by one or more spaces and "1", in any case: "ld   1" matches, while a tab
		/// or "LD 10" does not.
		/// </summary>
		private static readonly Regex LdOneRegex = new Regex("^LD +1$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		public static bool IsRising(string ilLine)
		{
			// Unlike the extension methods below, this does not guard against null, so
			// Regex.IsMatch throws ArgumentNullException on a null line. The edge marker may
			// appear anywhere in the line.
			return RisingInstructionRegex.IsMatch(ilLine);
		}

		public static bool IsFalling(string ilLine)
		{
			return FallingInstructionRegex.IsMatch(ilLine);
		}

		public static bool IsLD_1(this string instruction)
		{
			// Used as an extension method, as in line.IsLD_1(); null or empty returns false before
			// the regex runs.
			return !string.IsNullOrEmpty(instruction) && LdOneRegex.IsMatch(instruction);
		}

		/// <summary>
		/// The "AND(" keyword, one or more spaces, then "%S13", anchored at both ends.
		/// </summary>
		private static readonly Regex AndParenthesisS13Regex = new Regex(@"^AND\( +%S13$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		private static readonly Regex OrS0Regex = new Regex("^OR +%S0$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		/// <summary>
		/// Both ends are anchored, so "OR %S10" matches neither this pattern nor the %S0 one.
		/// </summary>
		private static readonly Regex OrS1Regex = new Regex("^OR +%S1$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		public static bool IsAND_Parenthesis_S13(this string instruction)
		{
			return !string.IsNullOrEmpty(instruction) && AndParenthesisS13Regex.IsMatch(instruction);
		}

		public static bool IsOR_S0(this string instruction)
		{
			return !string.IsNullOrEmpty(instruction) && OrS0Regex.IsMatch(instruction);
		}

		public static bool IsOR_S1(this string instruction)
		{
			return !string.IsNullOrEmpty(instruction) && OrS1Regex.IsMatch(instruction);
		}

		public static bool IsCloseParenthesis(this string instruction)
		{
			// An exact ordinal comparison, so " )" or ")x" return false.
			return !string.IsNullOrEmpty(instruction) && instruction.Equals(")");
		}
		#endregion

		#region Common methods

		/// <summary>
		/// Escape operand modification to avoid being taken as a negative number
		/// </summary>
		/// <param name="expression">Expression to modify</param>
		/// <param name="op">Operand to escape</param>
		/// <returns></returns>
		public static string ArithmeticEscape(string expression, string op)
		{
			// The result is empty when expression is null. A null op is not checked and throws
			// NullReferenceException at the ToUpperInvariant call below.
			var newExpression = string.Empty;
			if (expression != null)
			{
				// Uppercasing both strings makes the ordinal IndexOf search case-insensitive; the
				// returned text is uppercased and trimmed even when no space is inserted.
				expression = expression.ToUpperInvariant().Trim();
				op = op.ToUpperInvariant().Trim();
				newExpression = expression;
				var index = 0;
				var testedString = new StringBuilder();
				// The loop searches from index for the next occurrence of op and stops when none
				// is left or index passes the end of the text.
				while (index < newExpression.Length && newExpression.IndexOf(op, index, StringComparison.Ordinal) != -1)
				{
					// The same builder is reused on each pass, so it is cleared before it takes
					// the single character under test.
					testedString.Remove(0, testedString.Length);
					var subIndex = newExpression.IndexOf(op, index, StringComparison.Ordinal);

					// When op has a character before it, only a digit there triggers spacing. For
					// "%MW1:=5-%MW2" with op "-", the dash at 7 follows "5": a space goes in at 7
					// and another at 9, giving "%MW1:=5 - %MW2".
					if (subIndex - 1 >= 0)
					{
						testedString.Append(newExpression[subIndex - 1]);
						// Is it really a number? We insert a space between this number and the "-"
						if (Regex.IsMatch(testedString.ToString(), @"\d", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
						{
							newExpression = newExpression.Insert(subIndex, " ");

							// After the first insertion op starts at subIndex + 1, so the
							// character just after it is at subIndex + 1 + op.Length; a space is
							// added there only when one is missing and the end is not reached.
							if (subIndex + 1 + op.Length < newExpression.Length && newExpression[subIndex + 1 + op.Length] != ' ')
							{
								newExpression = newExpression.Insert(subIndex + 1 + op.Length, " ");
							}
						}
					}
					else if (subIndex + op.Length < newExpression.Length)
					{
						// When op is at position 0, only a following "%" triggers spacing: "-%MW2"
						// becomes "- %MW2", while "-5" stays unchanged as a negative number.
						testedString.Append(newExpression[subIndex + op.Length]);
						// Is it really a symbol? We insert a space between the operator and this symbol
						if (Regex.IsMatch(testedString.ToString(), @"%", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
						{
							newExpression = newExpression.Insert(subIndex + op.Length, " ");
						}
					}
					// When a space was inserted before the operator, this is the position just
					// after op; otherwise the search resumes one character later than that.
					index = subIndex + op.Length + 1;
				}
			}
			return newExpression;
		}

		/// <summary>
		/// A variant for multi-operand expressions. Any word character before op, not only a digit,
		/// triggers spacing, and a preceding "E" is checked for scientific notation. Unlike
		/// ArithmeticEscape, an operator at position 0 is never changed.
		/// </summary>
		public static string ArithmeticEscapeMultiOp(string expression, string op)
		{
			var newExpression = string.Empty;
			if (expression != null)
			{
				expression = expression.ToUpperInvariant().Trim();
				op = op.ToUpperInvariant().Trim();
				newExpression = expression;
				var index = 0;
				while (index < newExpression.Length && newExpression.IndexOf(op, index, StringComparison.Ordinal) != -1)
				{
					var subIndex = newExpression.IndexOf(op, index, StringComparison.Ordinal);
					if (subIndex - 1 >= 0)
					{
						// A new builder is made on each pass to hold the one character just before
						// op.
						var testedString = new StringBuilder();
						testedString.Append(newExpression[subIndex - 1]);
						// Is it a number or an alphanumeric or a number in exponential notation? We insert a space between this and the "-"
						if (Regex.IsMatch(testedString.ToString(), @"\d", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant) || 
						    Regex.IsMatch(testedString.ToString(), @"\w", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant) && !testedString.ToString().Equals("e", StringComparison.CurrentCultureIgnoreCase))
						{
							// For "VALUE2-X" the "2" before the dash is a word character, so the
							// text becomes "VALUE2 - X". Since \w already includes digits, the \d
							// test only repeats part of it.
							newExpression = newExpression.Insert(subIndex, " ");

							if (subIndex + 1 + op.Length < newExpression.Length && newExpression[subIndex + 1 + op.Length] != ' ')
							{
								newExpression = newExpression.Insert(subIndex + 1 + op.Length, " ");
							}
						}
						// It is a number in exponential notation? We must ensure that has the form -123 and not the form 123e-2.
						else if (Regex.IsMatch(testedString.ToString(), @"\w", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant) && testedString.ToString().Equals("e", StringComparison.CurrentCultureIgnoreCase))
						{
							// Both indices start at the "E". The loop below moves beginSubIndex
							// back to the start of the token, the first character after one of + -
							// * / space or "(".
							var endSubIndex = subIndex - 1;
							var beginSubIndex = subIndex - 1;
							var strValues = new string[] { "+", "-", "*", "/", " ", "(" };
							// The test is beginSubIndex - 1 >= 0, so the scan also examines
							// position 0. A token starting at index 0 is scanned whole, and
							// beginSubIndex stops at 0. Example:
							// "1E-2" with dash at 2 gives begin = 0, end = 1 and the substring "1".
							while (beginSubIndex - 1 >= 0 && !strValues.Contains(newExpression[beginSubIndex - 1].ToString(CultureInfo.InvariantCulture)))
							{
								beginSubIndex--;
							}

							// The text between the token start and the "E" is checked with
							// IsNumber. For "1.5E-3" it is "1.5", so nothing is inserted if
							// IsNumber accepts it; for "VALUE-1" it is "VALU", so the dash is
							// spaced into "VALUE - 1".
							if (!newExpression.Substring(beginSubIndex, (endSubIndex - beginSubIndex)).IsNumber())
							{
								newExpression = newExpression.Insert(subIndex, " ");

								if (subIndex + 1 + op.Length < newExpression.Length && newExpression[subIndex + 1 + op.Length] != ' ')
								{
									newExpression = newExpression.Insert(subIndex + 1 + op.Length, " ");
								}
							}
						}
					}
					// Same resume rule as in ArithmeticEscape: past the operator when a space was
					// inserted before it, and otherwise one character further.
					index = subIndex + op.Length + 1;
				}
			}
			// The text is returned uppercased and trimmed; it is empty only when expression was
			// null or trimmed to nothing.
			return newExpression;
		}
		#endregion
	}
}

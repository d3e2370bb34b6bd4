/*
 * Captures one line of IL code from a POU builder, together with the POU and rung titles, its
 * section number and its protection flag. Every value is copied at construction, so later changes
 * to the builder do not affect the instance. Hexadecimal literals in the instruction are
 * normalized on capture. `FullLine` joins the titles with the code after its spaces are stripped.
 */
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode.CodeBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode
{
    public class IlLineFormat
    {
        readonly int _currentSectionNumber;
        readonly string _ilCode;
        readonly string _pouTitle;
        readonly string _rungTitle;
        readonly bool _isProtected;

        public bool IsProtected
        {
            get { return _isProtected; }
        }

        public int CurrentSectionNumber
        {
            get { return _currentSectionNumber; }
        }

        public string IlCode
        {
            get { return _ilCode; }
        }

        public string FullLine
        {
            get
            {
                return PouTitle + RungTitle + RemoveWhiteSpace(IlCode);
            }
        }

        public string PouTitle
        {
            get { return _pouTitle; }
        }

        public string RungTitle
        {
            get { return _rungTitle; }
        }

        public IlLineFormat(PouCodeBuilder pouCodeBuilder)
        {
            _currentSectionNumber = pouCodeBuilder.CurrentSectionNumber;			
			_ilCode = FormatInstruction( pouCodeBuilder.IlLine );
            _pouTitle = pouCodeBuilder.PouTitle;
            _rungTitle = pouCodeBuilder.RungTitle;
            // Protection only applies to user-function builders. Every other builder type gives
            // false.
            _isProtected = false;
            var objectWithProtected = pouCodeBuilder as UserFunctionPouIlCodeBuilder;
            if (objectWithProtected != null)
            {
                _isProtected = objectWithProtected.IsProtected;
            }
        }

        static string FormatInstruction(string instruction)
        {
            string res = instruction;
            // Matches `16#` followed by uppercase letters or digits. Lowercase digits are not
            // matched, and the whole match, prefix included, is handed to the helpers.
            Regex expr = new Regex(string.Format("(?<{0}>(16#(([A-Z]|[0-9])+)))", "hexaValue"));
            if (expr.IsMatch(res))
            {
                res = expr.Replace(res,  (match) =>
                {
                    var hexaValue = match.Groups["hexaValue"].ToString();
                    if (HexaHelper.IsAHexadecimal(hexaValue))
                    {
                        short itemInt16; 
                        // The 16-bit parse is tried before the 32-bit one, so a value that fits in
                        // 16 bits is always reformatted as Int16.
                        if (HexaHelper.HexaToInt(hexaValue, out itemInt16))
                        {
                            return "16#" + itemInt16.ToString().ConvertFromInt16(16, false);
                        }
                        int itemInt32;
                        if (HexaHelper.HexaToDInt(hexaValue, out itemInt32))
                        {
                            return "16#" + itemInt32.ToString().ConvertFromInt32(16, false);
                        }
                    }
                    // A match that is not valid hexadecimal, or that fits neither width, is kept
                    // exactly as written.
                    return hexaValue;
                    
                });
            }
            return res;
        }

        private static string RemoveWhiteSpace(string instruction)
        {
            // Only space characters are removed; tabs and other whitespace stay in the string.
            return instruction.Replace(" ", string.Empty);
        }

    }
}

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.Escapes
{
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Sets an operator apart with spaces in an expression ("A+B" becomes "A + B"), leaving alone
    /// the characters that belong to an operand: a sign ("-5", "A*-2"), an exponent sign ("1E-2"),
    /// text inside quotes and, for operators written with letters, longer names that contain them.
    /// </summary>
    public sealed class EscapeManager
    {
        private static readonly EscapeManager _instance = new EscapeManager();

        private const string SignPrefixes = "+-*/(,=<>:";

        private EscapeManager()
        {
        }

        /// <summary>
        /// Gets the single instance.
        /// </summary>
        public static EscapeManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Returns the expression with each occurrence of the operator surrounded by spaces.
        /// </summary>
        public string Escape(string expression, string operatorName)
        {
            if (string.IsNullOrEmpty(expression) || string.IsNullOrEmpty(operatorName))
            {
                return expression;
            }

            if (operatorName.All(char.IsLetterOrDigit))
            {
                return Regex.Replace(expression, @"(?<![\w%.])" + Regex.Escape(operatorName) + @"(?![\w.])", " " + operatorName + " ", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            }

            var result = new StringBuilder();
            char? quote = null;
            for (int i = 0; i < expression.Length; i++)
            {
                char c = expression[i];
                if (quote.HasValue)
                {
                    quote = c == quote.Value ? (char?)null : quote;
                    result.Append(c);
                    continue;
                }

                if (c == '\'' || c == '"')
                {
                    quote = c;
                    result.Append(c);
                    continue;
                }

                if (string.CompareOrdinal(expression, i, operatorName, 0, operatorName.Length) != 0 || IsSign(expression, i, operatorName))
                {
                    result.Append(c);
                    continue;
                }

                result.Append(' ').Append(operatorName).Append(' ');
                i += operatorName.Length - 1;
            }

            return result.ToString();
        }

        /// <summary>
        /// Tells whether a '+' or '-' at the index is the sign of a number rather than an operator.
        /// </summary>
        private static bool IsSign(string expression, int index, string operatorName)
        {
            if (operatorName != "+" && operatorName != "-")
            {
                return false;
            }

            int previous = index - 1;
            while (previous >= 0 && char.IsWhiteSpace(expression[previous]))
            {
                previous--;
            }

            if (previous < 0 || SignPrefixes.IndexOf(expression[previous]) >= 0)
            {
                return true;
            }

            // Exponent of a real constant: 1E-2, 3.5e+7.
            return previous == index - 1
                   && char.ToUpper(expression[previous], CultureInfo.InvariantCulture) == 'E'
                   && previous > 0 && char.IsDigit(expression[previous - 1])
                   && index + 1 < expression.Length && char.IsDigit(expression[index + 1])
                   && IsNumberStart(expression, previous - 1);
        }

        /// <summary>
        /// Tells whether the digits ending at the index form a number rather than the end of a name.
        /// </summary>
        private static bool IsNumberStart(string expression, int index)
        {
            while (index >= 0 && (char.IsDigit(expression[index]) || expression[index] == '.'))
            {
                index--;
            }

            return index < 0 || !(char.IsLetter(expression[index]) || expression[index] == '_' || expression[index] == '%');
        }
    }
}

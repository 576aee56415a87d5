/*
 * Parses and computes a formula in one pass by recursive descent. Each precedence level is a
 * method that calls the next tighter one: ParseSum for + and -, ParseProduct for * / %, ParseUnary
 * for signs and ^, and ParseAtom for numbers and parentheses, which call back into ParseSum. All
 * of them share the cursor pos, and Take skips blanks before it matches a character.
 */
using System;
using System.Globalization;

namespace JalriTix.Mathematics.ExpressionEval
{
    /// <summary>
    /// Evaluates the arithmetic of a formula text: numbers (with '.' as decimal separator),
    /// + - * / % ^, unary signs and parentheses, with the usual precedence.
    /// A text that is no such formula throws a FormatException.
    /// </summary>
    public class ExpressionEval
    {
        private readonly string text;
        /// <summary>
        /// Only moves forward; each method continues where the one it called stopped.
        /// </summary>
        private int pos;

        private ExpressionEval(string text)
        {
            this.text = text ?? throw new FormatException("No formula given");
        }

        /// <summary>
        /// The value of the formula, as a boxed double
        /// </summary>
        public static object Evaluate(string expression)
        {
            ExpressionEval eval = new ExpressionEval(expression);
            double value = eval.ParseSum();
            eval.SkipBlanks();
            // Text left after the whole sum is an error, e.g. "2 3" stops at the 3 at position 2.
            if (eval.pos < eval.text.Length)
                throw new FormatException($"Unexpected '{eval.text[eval.pos]}' at position {eval.pos} in \"{expression}\"");
            return value;
        }

        private double ParseSum()
        {
            double value = ParseProduct();
            while (true)
            {
                // Looping keeps the operators left-associative: 8-3-2 is (8-3)-2 = 3.
                if (Take('+')) value += ParseProduct();
                else if (Take('-')) value -= ParseProduct();
                else return value;
            }
        }

        private double ParseProduct()
        {
            double value = ParseUnary();
            while (true)
            {
                // Division by zero gives infinity or NaN, as double arithmetic does, rather than
                // an exception.
                if (Take('*')) value *= ParseUnary();
                else if (Take('/')) value /= ParseUnary();
                else if (Take('%')) value %= ParseUnary();
                else return value;
            }
        }

        private double ParseUnary()
        {
            // Signs bind looser than ^: -2^2 negates 2^2 and gives -4.
            if (Take('-')) return -ParseUnary();
            if (Take('+')) return ParseUnary();
            double value = ParseAtom();
            // Right-associative: 2^3^2 is 2^(3^2)
            if (Take('^')) value = Math.Pow(value, ParseUnary());
            return value;
        }

        private double ParseAtom()
        {
            if (Take('('))
            {
                double value = ParseSum();
                if (!Take(')'))
                    throw new FormatException($"Missing ')' in \"{text}\"");
                return value;
            }

            SkipBlanks();
            int start = pos;
            // Digits and dots are taken greedily, so "1.2.3" fails in TryParse and ".5" reads as
            // 0.5.
            while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
                pos++;
            // Exponent, as double.ToString() writes it: 1E-05
            if (pos > start && pos < text.Length && (text[pos] == 'E' || text[pos] == 'e'))
            {
                int mark = pos++;
                if (pos < text.Length && (text[pos] == '+' || text[pos] == '-')) pos++;
                int digits = pos;
                while (pos < text.Length && char.IsDigit(text[pos])) pos++;
                // With no exponent digits, as in "2E", the E is given back and is then reported as
                // unexpected text at position 1.
                if (pos == digits) pos = mark;
            }

            // When nothing is scanned, as for an empty text or "*3", the result is the "Number
            // expected" error.
            if (pos == start || !double.TryParse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                throw new FormatException($"Number expected at position {start} in \"{text}\"");
            return number;
        }

        private bool Take(char c)
        {
            SkipBlanks();
            if (pos < text.Length && text[pos] == c)
            {
                pos++;
                return true;
            }
            return false;
        }

        private void SkipBlanks()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                pos++;
        }
    }
}

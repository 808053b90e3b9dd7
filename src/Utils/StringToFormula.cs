/*
 * Parses a formula by recursive descent: Sum handles + and -, Product handles * and /, and Factor
 * handles signs, parentheses and numbers. One position is passed by ref through all of them, so
 * each reads on from where the last one stopped.
 */
using System;
using System.Globalization;

namespace Utils
{
	/// <summary>
	/// Evaluates the arithmetic formulas of the data (stat rates, tutorial stats): numbers, + - * /, unary
	/// signs and parentheses. Names must be replaced by their values before; any left throws FormatException.
	/// </summary>
	public static class StringToFormula
	{
		public static double Eval(string formula)
		{
			if (string.IsNullOrWhiteSpace(formula))
			{
				throw new FormatException("Empty formula");
			}
			int position = 0;
			double result = Sum(formula, ref position);
			SkipSpaces(formula, ref position);
			// Leftover text is an error, e.g. "2 3": Sum returns 2 and stops at the "3".
			if (position < formula.Length)
			{
				throw Unexpected(formula, position);
			}
			return result;
		}

		private static double Sum(string text, ref int position)
		{
			double result = Product(text, ref position);
			// Left to right, so "8-3-2" is (8-3)-2 = 3.
			while (Next(text, ref position, '+', '-', out char op))
			{
				double right = Product(text, ref position);
				result = op == '+' ? result + right : result - right;
			}
			return result;
		}

		private static double Product(string text, ref int position)
		{
			double result = Factor(text, ref position);
			while (Next(text, ref position, '*', '/', out char op))
			{
				double right = Factor(text, ref position);
				// Without this check a double division would give infinity instead of an error.
				if (op == '/' && right == 0)
				{
					throw new DivideByZeroException(string.Format("Division by zero in \"{0}\"", text));
				}
				result = op == '*' ? result * right : result / right;
			}
			return result;
		}

		private static double Factor(string text, ref int position)
		{
			// Signs recurse, so "--2" is 2, and a sign binds only to its factor: "-2*3" is (-2)*3.
			if (Next(text, ref position, '+', '-', out char sign))
			{
				double value = Factor(text, ref position);
				return sign == '-' ? -value : value;
			}
			// Both characters are the same so that only '(' matches.
			if (Next(text, ref position, '(', '(', out char _))
			{
				double value = Sum(text, ref position);
				if (!Next(text, ref position, ')', ')', out char _))
				{
					throw Unexpected(text, position);
				}
				return value;
			}
			int start = position;
			// Digits and dots are taken as one run, so "1.2.3" fails in TryParse and throws.
			while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
			{
				position++;
			}
			// An exponent, as a substituted value may be written (1E-05).
			if (position > start && position < text.Length && (text[position] == 'e' || text[position] == 'E'))
			{
				position++;
				if (position < text.Length && (text[position] == '+' || text[position] == '-'))
				{
					position++;
				}
				while (position < text.Length && char.IsDigit(text[position]))
				{
					position++;
				}
			}
			double number;
			if (position == start || !double.TryParse(text.Substring(start, position - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				throw Unexpected(text, start);
			}
			return number;
		}

		private static bool Next(string text, ref int position, char a, char b, out char found)
		{
			SkipSpaces(text, ref position);
			// '\0' marks the end of the text; no operator matches it.
			found = position < text.Length ? text[position] : '\0';
			if (found != '\0' && (found == a || found == b))
			{
				position++;
				return true;
			}
			return false;
		}

		private static void SkipSpaces(string text, ref int position)
		{
			while (position < text.Length && char.IsWhiteSpace(text[position]))
			{
				position++;
			}
		}

		private static FormatException Unexpected(string text, int position)
		{
			if (position >= text.Length)
			{
				return new FormatException(string.Format("Formula \"{0}\" ends too early", text));
			}
			return new FormatException(string.Format("Unexpected \"{0}\" at {1} in formula \"{2}\"", text.Substring(position), position, text));
		}
	}
}

/*
 * Parses and evaluates the expression text in a single recursive-descent pass. Functions are
 * looked up in one static table shared by every instance, and SetupMethodTable fills it, so it
 * must run before any expression that calls a function. Precedence climbs from || through &&, then
 * a single comparison, then + and -, then * and /, then unary operators and primaries. Arithmetic
 * is done in double, && and || always give a bool, and an operand that cannot change their result
 * is parsed without calling any function.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using ProtoBuf;

/// <summary>
/// A condition or an amount in the game's data, kept as the text of an expression and evaluated
/// against the game's state. The language: calls of registered functions, with string ('text'),
/// number and true/false arguments; !, &amp;&amp;, ||; ==, !=, &lt;, &lt;=, &gt;, &gt;=; +, -, *, /;
/// and parentheses. Functions are registered by name; a failed evaluation throws a
/// ProtoExpressionException that names what failed.
/// </summary>
[ProtoContract]
public class ProtoExpression
{
	[ProtoMember(1, IsRequired = false)]
	public string expression { get; set; }

	private static readonly Dictionary<string, ProtoExpressionFunction> _functions = new Dictionary<string, ProtoExpressionFunction>();

	public static void RegisterFunction(string name, string argumentDescription, ProtoExpressionFunction function)
	{
		// A later registration under the same name replaces the earlier function.
		_functions[name] = function;
	}

	/// <summary>
	/// Fails the evaluation unless args holds one value for each of argNames.
	/// </summary>
	public static void CheckArgCount(string functionName, object[] args, params string[] argNames)
	{
		// A null args counts as no arguments. For example, CheckArgCount("has", args, "item") with
		// two args throws "has(item) takes 1 argument(s), got 2".
		int count = args == null ? 0 : args.Length;
		if (count != argNames.Length)
		{
			throw new ProtoExpressionException(string.Format("{0}({1}) takes {2} argument(s), got {3}",
				functionName, string.Join(", ", argNames), argNames.Length, count));
		}
	}

	/// <summary>
	/// Calls each static method marked [ProtoExpressionMethodTableSetup], which registers its
	/// functions.
	/// </summary>
	public static void SetupMethodTable()
	{
		foreach (Type type in typeof(ProtoExpression).Assembly.GetTypes())
		{
			// DeclaredOnly stops an inherited method from being found again under each derived
			// type. Invoke passes no arguments, so a marked method must take none.
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (method.IsDefined(typeof(ProtoExpressionMethodTableSetupAttribute), false))
				{
					method.Invoke(null, null);
				}
			}
		}
	}

	public object Evaluate()
	{
		Parser parser = new Parser(expression);
		object result = parser.ParseOr();
		// Expect(null) succeeds only when every token has been read, so "1 2" throws "expected the
		// end but found 2".
		parser.Expect(null);
		return result;
	}

	public T Evaluate<T>()
	{
		object result = Evaluate();
		// Any other result goes through Convert.ChangeType, so "1 + 2" asked for as int turns the
		// double 3 into 3.
		return result is T ? (T)result : (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
	}

	private class Parser
	{
		private readonly List<string> _tokens = new List<string>();
		private int _position;
		// Above 0 while a side that the other side of && or || has decided is read: it is parsed
		// but not evaluated, and calls no function.
		private int _skipping;

		public Parser(string text)
		{
			Tokenize(text);
		}

		private void Tokenize(string text)
		{
			// A quoted string has no escapes and ends at the next matching quote. Letters, digits,
			// '_' and '.' run together into one token, so "1.5" and "a.b" are single tokens. Any
			// other character is a token of its own unless it starts one of the six two-character
			// operators, so a lone "=" becomes a token that later fails. A null text throws here.
			int i = 0;
			while (i < text.Length)
			{
				char c = text[i];
				if (char.IsWhiteSpace(c))
				{
					i++;
				}
				else if (c == '\'' || c == '"')
				{
					int end = text.IndexOf(c, i + 1);
					if (end < 0)
					{
						throw new ProtoExpressionException("unterminated string in '" + text + "'");
					}
					_tokens.Add(text.Substring(i, end - i + 1));
					i = end + 1;
				}
				else if (char.IsLetterOrDigit(c) || c == '_' || c == '.')
				{
					int start = i;
					while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.'))
					{
						i++;
					}
					_tokens.Add(text.Substring(start, i - start));
				}
				else
				{
					string two = i + 1 < text.Length ? text.Substring(i, 2) : null;
					bool isPair = two == "&&" || two == "||" || two == "==" || two == "!=" || two == "<=" || two == ">=";
					_tokens.Add(isPair ? two : c.ToString());
					i += isPair ? 2 : 1;
				}
			}
		}

		private string Peek()
		{
			return _position < _tokens.Count ? _tokens[_position] : null;
		}

		private bool Accept(string token)
		{
			if (Peek() != token)
			{
				return false;
			}
			_position++;
			return true;
		}

		public void Expect(string token)
		{
			if (!Accept(token))
			{
				throw new ProtoExpressionException("expected " + (token ?? "the end") + " but found " + (Peek() ?? "the end"));
			}
		}

		public object ParseOr()
		{
			object left = ParseAnd();
			// With left already true, the right side is still parsed to move past its tokens, but
			// it is skipped. In "f() || g()" with f true, g is never called and the result is
			// true.
			while (Accept("||"))
			{
				bool decided = ToBool(left);
				object right = ParseSkipped(decided, ParseAnd);
				left = decided || ToBool(right);
			}
			return left;
		}

		private object ParseAnd()
		{
			object left = ParseComparison();
			while (Accept("&&"))
			{
				bool decided = !ToBool(left);
				object right = ParseSkipped(decided, ParseComparison);
				// With left false, the right side is skipped, and C#'s && never converts it. So
				// "false && 'x'" gives false, while "true && 'x'" throws because 'x' is not a
				// number.
				left = !decided && ToBool(right);
			}
			return left;
		}

		private object ParseSkipped(bool skip, Func<object> parse)
		{
			// Counts instead of setting a flag, so nested skipped sides stay skipped until the
			// outermost one ends.
			_skipping += skip ? 1 : 0;
			object value = parse();
			_skipping -= skip ? 1 : 0;
			return value;
		}

		private object ParseComparison()
		{
			object left = ParseSum();
			string op = Peek();
			// Only one comparison is read: in "1 < 2 < 3" the second "<" is left over and fails
			// the end check.
			if (op == "==" || op == "!=" || op == "<" || op == "<=" || op == ">" || op == ">=")
			{
				_position++;
				object right = ParseSum();
				if (op == "==" || op == "!=")
				{
					// Two numbers compare by value whatever their types, so int 3 == 3.0 is true.
					// Other pairs use object.Equals, so 'a' == 'a' is true and 'a' == 1 is false,
					// without an error.
					bool equal = IsNumber(left) && IsNumber(right) ? ToDouble(left) == ToDouble(right) : Equals(left, right);
					return op == "==" ? equal : !equal;
				}
				// Ordering needs a number on each side; anything else throws.
				int order = ToDouble(left).CompareTo(ToDouble(right));
				return op == "<" ? order < 0 : op == "<=" ? order <= 0 : op == ">" ? order > 0 : order >= 0;
			}
			return left;
		}

		private object ParseSum()
		{
			object left = ParseProduct();
			while (Peek() == "+" || Peek() == "-")
			{
				string op = _tokens[_position++];
				object right = ParseProduct();
				// Sums and products are always double, so "/" by zero gives infinity or NaN
				// instead of throwing.
				left = op == "+" ? ToDouble(left) + ToDouble(right) : ToDouble(left) - ToDouble(right);
			}
			return left;
		}

		private object ParseProduct()
		{
			object left = ParseUnary();
			while (Peek() == "*" || Peek() == "/")
			{
				string op = _tokens[_position++];
				object right = ParseUnary();
				left = op == "*" ? ToDouble(left) * ToDouble(right) : ToDouble(left) / ToDouble(right);
			}
			return left;
		}

		private object ParseUnary()
		{
			if (Accept("!"))
			{
				return !ToBool(ParseUnary());
			}
			if (Accept("-"))
			{
				return -ToDouble(ParseUnary());
			}
			return ParsePrimary();
		}

		private object ParsePrimary()
		{
			string token = Peek();
			if (token == null)
			{
				throw new ProtoExpressionException("unexpected end of expression");
			}
			_position++;
			if (token == "(")
			{
				object value = ParseOr();
				Expect(")");
				return value;
			}
			if (token[0] == '\'' || token[0] == '"')
			{
				return token.Substring(1, token.Length - 2);
			}
			if (token == "true" || token == "false")
			{
				return token == "true";
			}
			double number;
			// A token that starts with a digit but is not a valid number, such as "1.2.3", falls
			// through and throws as unexpected.
			if (char.IsDigit(token[0]) && double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				return number;
			}
			if (!char.IsLetter(token[0]) && token[0] != '_')
			{
				throw new ProtoExpressionException("unexpected '" + token + "'");
			}
			List<object> args = new List<object>();
			// Any other name must be a call, so a bare "level" throws "expected ( but found the
			// end".
			Expect("(");
			if (!Accept(")"))
			{
				do
				{
					args.Add(ParseOr());
				} while (Accept(","));
				Expect(")");
			}
			ProtoExpressionFunction function;
			// The arguments are parsed first so their tokens are consumed. A skipped call then
			// gives false before its name is looked up, so an unknown function on a skipped side
			// does not throw.
			if (_skipping > 0)
			{
				return false;
			}
			if (!_functions.TryGetValue(token, out function))
			{
				throw new ProtoExpressionException("unknown function " + token);
			}
			return function(args.ToArray());
		}

		private static bool IsNumber(object value)
		{
			return value is double || value is int || value is long || value is float;
		}

		private double ToDouble(object value)
		{
			// While skipping, every value counts as the number 0, so type errors on a skipped side
			// do not throw.
			if (_skipping > 0)
			{
				return 0;
			}
			if (!IsNumber(value))
			{
				throw new ProtoExpressionException("'" + value + "' is not a number");
			}
			return Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		private bool ToBool(object value)
		{
			if (value is bool)
			{
				return (bool)value;
			}
			// A value that is not a bool counts as true when it is a nonzero number; a string
			// throws.
			return ToDouble(value) != 0;
		}
	}
}

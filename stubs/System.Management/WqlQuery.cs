// Stand-in for WMI (System.Management) under Mono, whose own assembly throws NotImplementedException.
// WqlQuery: a small WQL reader and evaluator for
//   SELECT * | Prop[, Prop...] FROM Class [WHERE condition]
// where a condition joins comparisons with AND, OR, NOT and parentheses. A comparison is
//   Prop op literal (or literal op Prop, or Prop op Prop), op one of = <> != < <= > >=;
//   Prop [NOT] LIKE 'pattern' (% any run, _ one character, [abc] [a-z] [^abc] a set; no case);
//   Prop IS [NOT] NULL.
// Literals: strings in "..." or '...' (backslash escapes the next character, as RestorePointer's
// EscapeWqlString expects), numbers, TRUE, FALSE, NULL. Strings compare without case, character by
// character, so CreationTime >= "20240105" holds for "20240105123456.000000+000"; numbers compare as
// numbers, and a string against a number is read as a number when it is one. A comparison with a
// property that has no value is false (but Prop = NULL reads as Prop IS NULL). Text it cannot read
// throws ManagementException ("Invalid query").
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management
{
    internal sealed class WqlQuery
    {
        private WqlQuery()
        {
        }

        internal string ClassName { get; private set; }

        /// <summary>The selected properties, or null for SELECT *.</summary>
        internal List<string> Selected { get; private set; }

        /// <summary>The WHERE condition, or null when there is none.</summary>
        internal Condition Where { get; private set; }

        internal static WqlQuery Parse(string text)
        {
            Parser parser = new Parser(text);
            return parser.ParseQuery();
        }

        internal static ManagementException Invalid(string text, string why)
        {
            return new ManagementException("Invalid query: " + why + " in \"" + text + "\".");
        }

        /// <summary>The first property the query names that the class's schema lacks, or null.</summary>
        internal string FirstUnknownProperty(ICollection<string> schemaNames)
        {
            List<string> names = new List<string>();
            if (Selected != null)
            {
                names.AddRange(Selected);
            }
            if (Where != null)
            {
                Where.CollectProperties(names);
            }
            foreach (string name in names)
            {
                bool found = false;
                foreach (string known in schemaNames)
                {
                    if (string.Equals(known, name, StringComparison.OrdinalIgnoreCase))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return name;
                }
            }
            return null;
        }

        // ---- conditions -------------------------------------------------------------------

        internal abstract class Condition
        {
            internal abstract bool Holds(Func<string, object> valueOf);
            internal abstract void CollectProperties(List<string> names);
        }

        private sealed class AndCondition : Condition
        {
            private readonly Condition left, right;
            internal AndCondition(Condition left, Condition right) { this.left = left; this.right = right; }
            internal override bool Holds(Func<string, object> valueOf) { return left.Holds(valueOf) && right.Holds(valueOf); }
            internal override void CollectProperties(List<string> names) { left.CollectProperties(names); right.CollectProperties(names); }
        }

        private sealed class OrCondition : Condition
        {
            private readonly Condition left, right;
            internal OrCondition(Condition left, Condition right) { this.left = left; this.right = right; }
            internal override bool Holds(Func<string, object> valueOf) { return left.Holds(valueOf) || right.Holds(valueOf); }
            internal override void CollectProperties(List<string> names) { left.CollectProperties(names); right.CollectProperties(names); }
        }

        private sealed class NotCondition : Condition
        {
            private readonly Condition inner;
            internal NotCondition(Condition inner) { this.inner = inner; }
            internal override bool Holds(Func<string, object> valueOf) { return !inner.Holds(valueOf); }
            internal override void CollectProperties(List<string> names) { inner.CollectProperties(names); }
        }

        /// <summary>A property name or a literal on one side of a comparison.</summary>
        private sealed class Operand
        {
            internal string Property;
            internal object Literal;

            internal object Value(Func<string, object> valueOf)
            {
                return Property != null ? valueOf(Property) : Literal;
            }
        }

        private sealed class Comparison : Condition
        {
            private readonly Operand left, right;
            private readonly string op;

            internal Comparison(Operand left, string op, Operand right)
            {
                this.left = left;
                this.op = op;
                this.right = right;
            }

            internal override bool Holds(Func<string, object> valueOf)
            {
                object a = left.Value(valueOf);
                object b = right.Value(valueOf);
                if ((left.Property == null && left.Literal == null) || (right.Property == null && right.Literal == null))
                {
                    // Prop = NULL reads as Prop IS NULL, Prop <> NULL as Prop IS NOT NULL.
                    bool isNull = (left.Property == null ? b : a) == null;
                    return op == "=" ? isNull : (op == "<>" || op == "!=") ? !isNull : false;
                }
                if (a == null || b == null)
                {
                    return false;
                }
                int order = Compare(a, b);
                switch (op)
                {
                    case "=": return order == 0;
                    case "<>":
                    case "!=": return order != 0;
                    case "<": return order < 0;
                    case "<=": return order <= 0;
                    case ">": return order > 0;
                    default: return order >= 0;
                }
            }

            internal override void CollectProperties(List<string> names)
            {
                if (left.Property != null) names.Add(left.Property);
                if (right.Property != null) names.Add(right.Property);
            }
        }

        private sealed class LikeCondition : Condition
        {
            private readonly string property;
            private readonly Regex pattern;

            internal LikeCondition(string property, Regex pattern)
            {
                this.property = property;
                this.pattern = pattern;
            }

            internal override bool Holds(Func<string, object> valueOf)
            {
                object value = valueOf(property);
                if (value == null)
                {
                    return false;
                }
                return pattern.IsMatch(ToText(value));
            }

            internal override void CollectProperties(List<string> names) { names.Add(property); }
        }

        private sealed class IsNullCondition : Condition
        {
            private readonly string property;
            internal IsNullCondition(string property) { this.property = property; }
            internal override bool Holds(Func<string, object> valueOf) { return valueOf(property) == null; }
            internal override void CollectProperties(List<string> names) { names.Add(property); }
        }

        // ---- value comparison -------------------------------------------------------------

        private static bool IsNumber(object value)
        {
            return value is byte || value is sbyte || value is short || value is ushort || value is int
                || value is uint || value is long || value is ulong || value is float || value is double
                || value is decimal;
        }

        private static string ToText(object value)
        {
            if (value is bool)
            {
                return (bool)value ? "TRUE" : "FALSE";
            }
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static int Compare(object a, object b)
        {
            if (a is bool || b is bool)
            {
                bool x, y;
                if (TryBool(a, out x) && TryBool(b, out y))
                {
                    return x.CompareTo(y);
                }
            }
            if (IsNumber(a) || IsNumber(b))
            {
                decimal x, y;
                if (TryNumber(a, out x) && TryNumber(b, out y))
                {
                    return x.CompareTo(y);
                }
            }
            return string.Compare(ToText(a), ToText(b), StringComparison.OrdinalIgnoreCase);
        }

        private static bool TryBool(object value, out bool result)
        {
            if (value is bool)
            {
                result = (bool)value;
                return true;
            }
            string text = value as string;
            if (text != null)
            {
                return bool.TryParse(text, out result);
            }
            if (IsNumber(value))
            {
                result = System.Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
                return true;
            }
            result = false;
            return false;
        }

        private static bool TryNumber(object value, out decimal result)
        {
            if (IsNumber(value))
            {
                try
                {
                    result = System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (OverflowException)
                {
                    result = 0;
                    return false;
                }
            }
            string text = value as string;
            if (text != null)
            {
                return decimal.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            }
            result = 0;
            return false;
        }

        /// <summary>A LIKE pattern as an anchored, case-blind regular expression.</summary>
        private static Regex LikePattern(string pattern, string queryText)
        {
            StringBuilder regex = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '%')
                {
                    regex.Append(".*");
                }
                else if (c == '_')
                {
                    regex.Append('.');
                }
                else if (c == '[')
                {
                    int close = pattern.IndexOf(']', i + 1);
                    if (close < 0)
                    {
                        throw Invalid(queryText, "a LIKE set '[' with no ']'");
                    }
                    string set = pattern.Substring(i + 1, close - i - 1);
                    regex.Append('[');
                    for (int k = 0; k < set.Length; k++)
                    {
                        char s = set[k];
                        if (s == '^' && k == 0)
                        {
                            regex.Append('^');
                        }
                        else if (s == '-' && k > 0 && k < set.Length - 1)
                        {
                            regex.Append('-');
                        }
                        else
                        {
                            regex.Append('\\').Append(s);
                        }
                    }
                    regex.Append(']');
                    i = close;
                }
                else
                {
                    regex.Append(Regex.Escape(c.ToString()));
                }
            }
            regex.Append('$');
            return new Regex(regex.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        }

        // ---- reading the text -------------------------------------------------------------

        private enum Kind { Word, Text, Number, Symbol, End }

        private struct Token
        {
            internal Kind Kind;
            internal string Value;
        }

        private sealed class Parser
        {
            private readonly string text;
            private readonly List<Token> tokens = new List<Token>();
            private int at;

            internal Parser(string text)
            {
                this.text = text;
                Tokenize();
            }

            private void Tokenize()
            {
                int i = 0;
                while (i < text.Length)
                {
                    char c = text[i];
                    if (char.IsWhiteSpace(c))
                    {
                        i++;
                    }
                    else if (char.IsLetter(c) || c == '_')
                    {
                        int start = i;
                        while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
                        {
                            i++;
                        }
                        Add(Kind.Word, text.Substring(start, i - start));
                    }
                    else if (char.IsDigit(c) || (c == '-' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
                    {
                        int start = i;
                        i++;
                        while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
                        {
                            i++;
                        }
                        Add(Kind.Number, text.Substring(start, i - start));
                    }
                    else if (c == '"' || c == '\'')
                    {
                        StringBuilder value = new StringBuilder();
                        i++;
                        bool closed = false;
                        while (i < text.Length)
                        {
                            char d = text[i];
                            if (d == '\\' && i + 1 < text.Length)
                            {
                                value.Append(text[i + 1]);
                                i += 2;
                            }
                            else if (d == c)
                            {
                                i++;
                                closed = true;
                                break;
                            }
                            else
                            {
                                value.Append(d);
                                i++;
                            }
                        }
                        if (!closed)
                        {
                            throw Invalid(text, "a string with no closing quote");
                        }
                        Add(Kind.Text, value.ToString());
                    }
                    else if (c == '<' || c == '>' || c == '!')
                    {
                        if (i + 1 < text.Length && (text[i + 1] == '=' || (c == '<' && text[i + 1] == '>')))
                        {
                            Add(Kind.Symbol, text.Substring(i, 2));
                            i += 2;
                        }
                        else if (c == '!')
                        {
                            throw Invalid(text, "'!' not followed by '='");
                        }
                        else
                        {
                            Add(Kind.Symbol, c.ToString());
                            i++;
                        }
                    }
                    else if (c == '=' || c == '*' || c == ',' || c == '(' || c == ')')
                    {
                        Add(Kind.Symbol, c.ToString());
                        i++;
                    }
                    else
                    {
                        throw Invalid(text, "the character '" + c + "'");
                    }
                }
                Add(Kind.End, string.Empty);
            }

            private void Add(Kind kind, string value)
            {
                tokens.Add(new Token { Kind = kind, Value = value });
            }

            private Token Peek
            {
                get { return tokens[at]; }
            }

            private bool IsKeyword(string word)
            {
                return Peek.Kind == Kind.Word && string.Equals(Peek.Value, word, StringComparison.OrdinalIgnoreCase);
            }

            private bool IsSymbol(string symbol)
            {
                return Peek.Kind == Kind.Symbol && Peek.Value == symbol;
            }

            private void ExpectKeyword(string word)
            {
                if (!IsKeyword(word))
                {
                    throw Invalid(text, word + " expected");
                }
                at++;
            }

            private static readonly string[] Reserved = { "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "LIKE", "IS", "NULL", "TRUE", "FALSE" };

            private string ExpectName(string what)
            {
                if (Peek.Kind != Kind.Word || Array.IndexOf(Reserved, Peek.Value.ToUpperInvariant()) >= 0)
                {
                    throw Invalid(text, what + " expected");
                }
                return tokens[at++].Value;
            }

            internal WqlQuery ParseQuery()
            {
                WqlQuery query = new WqlQuery();
                ExpectKeyword("SELECT");
                if (IsSymbol("*"))
                {
                    at++;
                }
                else
                {
                    query.Selected = new List<string>();
                    query.Selected.Add(ExpectName("a property name"));
                    while (IsSymbol(","))
                    {
                        at++;
                        query.Selected.Add(ExpectName("a property name"));
                    }
                }
                ExpectKeyword("FROM");
                query.ClassName = ExpectName("a class name");
                if (IsKeyword("WHERE"))
                {
                    at++;
                    query.Where = ParseOr();
                }
                if (Peek.Kind != Kind.End)
                {
                    throw Invalid(text, "unexpected \"" + Peek.Value + "\"");
                }
                return query;
            }

            private Condition ParseOr()
            {
                Condition left = ParseAnd();
                while (IsKeyword("OR"))
                {
                    at++;
                    left = new OrCondition(left, ParseAnd());
                }
                return left;
            }

            private Condition ParseAnd()
            {
                Condition left = ParseNot();
                while (IsKeyword("AND"))
                {
                    at++;
                    left = new AndCondition(left, ParseNot());
                }
                return left;
            }

            private Condition ParseNot()
            {
                if (IsKeyword("NOT"))
                {
                    at++;
                    return new NotCondition(ParseNot());
                }
                if (IsSymbol("("))
                {
                    at++;
                    Condition inner = ParseOr();
                    if (!IsSymbol(")"))
                    {
                        throw Invalid(text, "')' expected");
                    }
                    at++;
                    return inner;
                }
                return ParseComparison();
            }

            private Condition ParseComparison()
            {
                Operand left = ParseOperand();
                if (left.Property != null && IsKeyword("IS"))
                {
                    at++;
                    bool negate = false;
                    if (IsKeyword("NOT"))
                    {
                        at++;
                        negate = true;
                    }
                    ExpectKeyword("NULL");
                    Condition isNull = new IsNullCondition(left.Property);
                    return negate ? (Condition)new NotCondition(isNull) : isNull;
                }
                if (left.Property != null && (IsKeyword("LIKE") || IsKeyword("NOT")))
                {
                    bool negate = false;
                    if (IsKeyword("NOT"))
                    {
                        at++;
                        negate = true;
                    }
                    ExpectKeyword("LIKE");
                    if (Peek.Kind != Kind.Text)
                    {
                        throw Invalid(text, "a string after LIKE expected");
                    }
                    Condition like = new LikeCondition(left.Property, LikePattern(tokens[at++].Value, text));
                    return negate ? (Condition)new NotCondition(like) : like;
                }
                if (Peek.Kind != Kind.Symbol || Array.IndexOf(new[] { "=", "<>", "!=", "<", "<=", ">", ">=" }, Peek.Value) < 0)
                {
                    throw Invalid(text, "a comparison operator expected");
                }
                string op = tokens[at++].Value;
                Operand right = ParseOperand();
                if (left.Property == null && right.Property == null)
                {
                    throw Invalid(text, "a comparison of two literals");
                }
                return new Comparison(left, op, right);
            }

            private Operand ParseOperand()
            {
                Token token = Peek;
                switch (token.Kind)
                {
                    case Kind.Text:
                        at++;
                        return new Operand { Literal = token.Value };
                    case Kind.Number:
                        at++;
                        decimal number;
                        if (!decimal.TryParse(token.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                        {
                            throw Invalid(text, "the number " + token.Value);
                        }
                        return new Operand { Literal = number };
                    case Kind.Word:
                        string upper = token.Value.ToUpperInvariant();
                        if (upper == "TRUE" || upper == "FALSE")
                        {
                            at++;
                            return new Operand { Literal = upper == "TRUE" };
                        }
                        if (upper == "NULL")
                        {
                            at++;
                            return new Operand { Literal = null };
                        }
                        return new Operand { Property = ExpectName("a property name") };
                    default:
                        throw Invalid(text, "a property or value expected");
                }
            }
        }
    }
}

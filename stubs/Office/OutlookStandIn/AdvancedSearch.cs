// Stand-in for Outlook's AdvancedSearch: its Search and Results objects, and the reading of its
// scope (quoted folder paths) and of its DASL filter ("urn:schemas:httpmail:..." LIKE '...' terms
// joined with AND and OR).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
    public class OutlookSearch : Search
    {
        internal OutlookSearch(string tag, Results results)
        {
            Tag = tag;
            Results = results;
        }

        public string Tag { get; private set; }
        public Results Results { get; private set; }
    }

    public class OutlookResults : ItemList<object>, Results
    {
        internal OutlookResults(IEnumerable<object> items) : base(items)
        {
        }
    }

    internal class DaslFilter
    {
        private readonly List<string> tokens = new List<string>();
        private int position;

        private DaslFilter(string text)
        {
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                    i++;
                else if (c == '(' || c == ')')
                    tokens.Add(text.Substring(i++, 1));
                else if (c == '"' || c == '\'')
                    tokens.Add(c + ReadQuoted(text, ref i));
                else
                {
                    int start = i;
                    while (i < text.Length && !char.IsWhiteSpace(text[i]) && "()\"'".IndexOf(text[i]) < 0)
                        i++;
                    tokens.Add(text.Substring(start, i - start).ToUpperInvariant());
                }
            }
        }

        /// <summary>
        /// Reads the quoted text starting at text[i] up to its closing quote; a doubled quote stands
        /// for one quote character.
        /// </summary>
        private static string ReadQuoted(string text, ref int i)
        {
            char quote = text[i++];
            StringBuilder value = new StringBuilder();
            while (true)
            {
                if (i >= text.Length)
                    throw new COMException("Unterminated quoted text in: " + text);
                if (text[i] == quote)
                {
                    if (i + 1 < text.Length && text[i + 1] == quote)
                    {
                        value.Append(quote);
                        i += 2;
                        continue;
                    }
                    i++;
                    return value.ToString();
                }
                value.Append(text[i++]);
            }
        }

        public static Func<MailItem, bool> Parse(string filter)
        {
            DaslFilter parser = new DaslFilter(filter ?? "");
            Func<MailItem, bool> condition = parser.ReadOr();
            if (parser.position != parser.tokens.Count)
                throw new COMException("Cannot parse the filter at '" + parser.tokens[parser.position] + "': " + filter);
            return condition;
        }

        /// <summary>
        /// The scope is a comma-separated list of folder paths, each in single quotes.
        /// </summary>
        public static IEnumerable<string> ParseScope(string scope)
        {
            List<string> paths = new List<string>();
            int i = 0;
            while (i < scope.Length)
            {
                if (char.IsWhiteSpace(scope[i]) || scope[i] == ',')
                    i++;
                else if (scope[i] == '\'')
                    paths.Add(ReadQuoted(scope, ref i));
                else
                {
                    int end = scope.IndexOf(',', i);
                    if (end < 0)
                        end = scope.Length;
                    paths.Add(scope.Substring(i, end - i).Trim());
                    i = end;
                }
            }
            return paths;
        }

        private Func<MailItem, bool> ReadOr()
        {
            Func<MailItem, bool> left = ReadAnd();
            while (Peek() == "OR")
            {
                position++;
                Func<MailItem, bool> l = left, right = ReadAnd();
                left = m => l(m) || right(m);
            }
            return left;
        }

        private Func<MailItem, bool> ReadAnd()
        {
            Func<MailItem, bool> left = ReadTerm();
            while (Peek() == "AND")
            {
                position++;
                Func<MailItem, bool> l = left, right = ReadTerm();
                left = m => l(m) && right(m);
            }
            return left;
        }

        /// <summary>
        /// Only LIKE conditions, joined by AND and OR and grouped by parentheses, are read here;
        /// Outlook's DASL filters also take other comparisons, such as =.
        /// </summary>
        private Func<MailItem, bool> ReadTerm()
        {
            string token = Next();
            if (token == "(")
            {
                Func<MailItem, bool> inner = ReadOr();
                if (Next() != ")")
                    throw new COMException("Missing ')' in the filter.");
                return inner;
            }
            if (!token.StartsWith("\""))
                throw new COMException("A property name in double quotes was expected, not '" + token + "'.");
            Func<MailItem, string> property = Property(token.Substring(1));
            if (Next() != "LIKE")
                throw new COMException("Only LIKE conditions are understood here.");
            string literal = Next();
            if (!literal.StartsWith("'"))
                throw new COMException("A value in single quotes was expected, not '" + literal + "'.");

            // LIKE compares without case; % stands for any run of characters.
            Regex pattern = new Regex("^" + string.Join(".*", literal.Substring(1).Split('%').Select(Regex.Escape)) + "$",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline);
            return m => pattern.IsMatch(property(m) ?? "");
        }

        /// <summary>
        /// Only these three schema names are known here, and any other name fails with a
        /// COMException; Outlook's DASL filters accept many more, such as
        /// urn:schemas:httpmail:subject.
        /// </summary>
        private static Func<MailItem, string> Property(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "urn:schemas:httpmail:fromemail":
                    return m => m.SenderEmailAddress;
                case "urn:schemas:httpmail:displayto":
                    return m => m.To;
                case "urn:schemas:httpmail:displaycc":
                    return m => m.CC;
                default:
                    throw new COMException("Unknown property in the filter: " + name);
            }
        }

        private string Peek()
        {
            return position < tokens.Count ? tokens[position] : null;
        }

        private string Next()
        {
            if (position >= tokens.Count)
                throw new COMException("The filter ends too early.");
            return tokens[position++];
        }
    }
}

// Part of the stand-in for the Team Foundation server: evaluates WIQL of the form
//   Select <fields> from WorkItems where <condition> [Order by <field> [asc|desc]]
// where a condition compares a field with a 'literal' or @me using = or <>, combined with and, or,
// not and parentheses. Fields are the core fields (ID, Title, State, System.TeamProject, ...).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    /// <summary>
    /// Parses the text by recursive descent into one predicate, in which or binds loosest, then
    /// and, then not and parentheses, and filters every item with it. The select list is skipped
    /// token by token and not used. Only one order-by field is read, and ties keep their stored
    /// order. Unlike the server's WIQL, which also has operators such as &lt;, &gt;, Contains, In
    /// and Under and several sort fields, only = and &lt;&gt; are accepted, and both compare text
    /// without regard to case.
    /// </summary>
    internal class Wiql
    {
        private readonly List<string> m_Tokens;
        private readonly string m_Me;
        private int m_Position;

        private Wiql(string text, string me)
        {
            m_Tokens = Regex.Matches(text, @"'(?:[^']|'')*'|<>|=|\(|\)|,|\[[^\]]+\]|@?[\w.]+")
                .Cast<Match>().Select(match => match.Value).ToList();
            m_Me = me;
        }

        public static List<WorkItem> Run(string text, IEnumerable<WorkItem> items, string me)
        {
            Wiql query = new Wiql(text, me);
            query.Expect("select");
            while (!query.Is("from"))
            {
                query.m_Position++;
            }
            query.Expect("from");
            query.m_Position++;
            Func<WorkItem, bool> condition = item => true;
            if (query.Is("where"))
            {
                query.m_Position++;
                condition = query.Or();
            }
            List<WorkItem> result = items.Where(condition).ToList();
            if (query.Is("order"))
            {
                query.m_Position++;
                query.Expect("by");
                CoreField field = query.Field();
                bool descending = query.Is("desc");
                result = descending
                    ? result.OrderByDescending(item => Key(item, field)).ToList()
                    : result.OrderBy(item => Key(item, field)).ToList();
            }
            return result;
        }

        private static IComparable Key(WorkItem item, CoreField field)
        {
            return field == CoreField.Id ? (IComparable)item.Id : item[field];
        }

        private bool Is(string word)
        {
            return m_Position < m_Tokens.Count && string.Equals(m_Tokens[m_Position], word, StringComparison.OrdinalIgnoreCase);
        }

        private void Expect(string word)
        {
            if (!Is(word))
            {
                throw new FormatException(string.Format("TF51005: expected '{0}' at '{1}'.", word, m_Position < m_Tokens.Count ? m_Tokens[m_Position] : "the end"));
            }
            m_Position++;
        }

        private Func<WorkItem, bool> Or()
        {
            Func<WorkItem, bool> left = And();
            while (Is("or"))
            {
                m_Position++;
                Func<WorkItem, bool> first = left, second = And();
                left = item => first(item) || second(item);
            }
            return left;
        }

        private Func<WorkItem, bool> And()
        {
            Func<WorkItem, bool> left = Not();
            while (Is("and"))
            {
                m_Position++;
                Func<WorkItem, bool> first = left, second = Not();
                left = item => first(item) && second(item);
            }
            return left;
        }

        private Func<WorkItem, bool> Not()
        {
            if (Is("not"))
            {
                m_Position++;
                Func<WorkItem, bool> operand = Not();
                return item => !operand(item);
            }
            if (Is("("))
            {
                m_Position++;
                Func<WorkItem, bool> inner = Or();
                Expect(")");
                return inner;
            }
            return Comparison();
        }

        private CoreField Field()
        {
            string name = m_Tokens[m_Position++];
            CoreField? field = WorkItem.FieldNamed(name);
            if (field == null)
            {
                throw new FormatException("TF51005: the field " + name + " does not exist.");
            }
            return field.Value;
        }

        private Func<WorkItem, bool> Comparison()
        {
            CoreField field = Field();
            string op = m_Tokens[m_Position++];
            if (op != "=" && op != "<>")
            {
                throw new FormatException("TF51005: unsupported operator " + op);
            }
            string operand = m_Tokens[m_Position++];
            string value = string.Equals(operand, "@me", StringComparison.OrdinalIgnoreCase)
                ? m_Me
                : operand.StartsWith("'") ? operand.Substring(1, operand.Length - 2).Replace("''", "'") : operand;
            bool equal = op == "=";
            return item => string.Equals(field == CoreField.Id ? item.Id.ToString() : item[field], value, StringComparison.OrdinalIgnoreCase) == equal;
        }
    }
}

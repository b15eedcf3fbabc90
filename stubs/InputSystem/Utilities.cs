// Plain stand-in for Unity's Input System package: UnityEngine.InputSystem.Utilities.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly TValue[] m_Array;
        public ReadOnlyArray(TValue[] array) { m_Array = array; }
        public int Count => m_Array?.Length ?? 0;
        public TValue this[int index] => m_Array[index];
        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)(m_Array ?? new TValue[0])).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public struct NamedValue
    {
        /// <summary>
        /// Unity's NamedValue holds a typed primitive value along with its type, but this stub
        /// holds only the value's text.
        /// </summary>
        internal string m_Value;
        public string name { get; set; }
        public override string ToString() => name + "=" + m_Value;
    }

    public struct NameAndParameters
    {
        public string name { get; set; }
        public ReadOnlyArray<NamedValue> parameters { get; set; }

        // "Scale(factor=2),Invert" -> Scale [factor=2], Invert []
        public static IEnumerable<NameAndParameters> ParseMultiple(string text)
        {
            var list = new List<NameAndParameters>();
            if (string.IsNullOrWhiteSpace(text)) return list;
            int depth = 0, start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : ',';
                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == ',' && depth <= 0)
                {
                    string part = text.Substring(start, i - start).Trim();
                    start = i + 1;
                    if (part.Length > 0) list.Add(Parse(part));
                }
            }
            return list;
        }

        static NameAndParameters Parse(string part)
        {
            int open = part.IndexOf('(');
            if (open < 0) return new NameAndParameters { name = part, parameters = new ReadOnlyArray<NamedValue>(new NamedValue[0]) };
            int close = part.LastIndexOf(')');
            string inner = part.Substring(open + 1, (close > open ? close : part.Length) - open - 1);
            var pars = inner.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(p =>
            {
                int eq = p.IndexOf('=');
                return eq < 0 ? new NamedValue { name = p, m_Value = "true" } : new NamedValue { name = p.Substring(0, eq).Trim(), m_Value = p.Substring(eq + 1).Trim() };
            }).ToArray();
            return new NameAndParameters { name = part.Substring(0, open).Trim(), parameters = new ReadOnlyArray<NamedValue>(pars) };
        }
    }
}

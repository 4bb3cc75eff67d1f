// Stand-in for the SimpleJSON library: JSON.Parse into JSONNode trees that read as strings.
// A missing key or index gives a "missing" node that reads as null and can be indexed further.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public enum JSONNodeType { Object, Array, String, Number, Boolean, NullValue, Missing }

    public class JSONNode : IEnumerable<JSONNode>
    {
        public JSONNodeType Tag { get; private set; }
        string value;                                   // text of a string, number or boolean
        readonly List<JSONNode> items;                  // array items, object values
        readonly List<string> keys;                     // object keys, in order

        JSONNode(JSONNodeType tag, string v = null)
        {
            Tag = tag; value = v;
            if (tag == JSONNodeType.Array || tag == JSONNodeType.Object) items = new List<JSONNode>();
            if (tag == JSONNodeType.Object) keys = new List<string>();
        }

        public static JSONNode NewObject() => new JSONNode(JSONNodeType.Object);
        public static JSONNode NewArray() => new JSONNode(JSONNodeType.Array);
        public static JSONNode NewNumber(double d) => new JSONNode(JSONNodeType.Number, d.ToString("R", CultureInfo.InvariantCulture));
        public static JSONNode NewBool(bool b) => new JSONNode(JSONNodeType.Boolean, b ? "true" : "false");
        public static JSONNode NewNull() => new JSONNode(JSONNodeType.NullValue);
        static JSONNode Missing() => new JSONNode(JSONNodeType.Missing);

        /// <summary>
        /// Value reads null for both null and missing nodes; in SimpleJSON, Value gives "null" for
        /// a JSON null and "" for an absent key, while the implicit string conversion gives null
        /// for both, as it does here.
        /// </summary>
        public bool IsNull => Tag == JSONNodeType.NullValue || Tag == JSONNodeType.Missing;
        public bool IsObject => Tag == JSONNodeType.Object;
        public bool IsArray => Tag == JSONNodeType.Array;
        public int Count => items?.Count ?? 0;
        public IEnumerable<string> Keys => (IEnumerable<string>)keys ?? Array.Empty<string>();

        // The text of a scalar; null for null and missing nodes, "" for objects and arrays.
        public string Value => IsNull ? null : value ?? "";

        public JSONNode this[string key]
        {
            get
            {
                int i = keys == null ? -1 : keys.IndexOf(key);
                return i < 0 ? Missing() : items[i];
            }
            set
            {
                // Setting a key on a missing node does nothing here, because a missing node has no
                // key list; in SimpleJSON, node["a"]["b"] = x on an absent "a" creates the object
                // "a" in its parent and stores "b" in it.
                if (keys == null) return;
                value ??= NewNull();
                int i = keys.IndexOf(key);
                if (i < 0) { keys.Add(key); items.Add(value); } else items[i] = value;
            }
        }

        public JSONNode this[int index]
        {
            get => items != null && index >= 0 && index < items.Count ? items[index] : Missing();
            set
            {
                if (items == null) return;
                value ??= NewNull();
                // On an object an index past the end is ignored, and on an array any index outside
                // the list appends, so arr[10] = x on an empty array stores x at index 0.
                if (index >= 0 && index < items.Count) items[index] = value;
                else if (Tag == JSONNodeType.Array) items.Add(value);
            }
        }

        public void Add(JSONNode item) { if (Tag == JSONNodeType.Array) items.Add(item ?? NewNull()); }

        public IEnumerator<JSONNode> GetEnumerator() => ((IEnumerable<JSONNode>)items ?? Array.Empty<JSONNode>()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public static implicit operator string(JSONNode n) => n?.Value;
        public static implicit operator JSONNode(string s) => s == null ? NewNull() : new JSONNode(JSONNodeType.String, s);

        // Compares by string value: node == "1" is true for "1" and 1; null equals a null or missing node.
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = a is null || a.IsNull;
            bool bNull = b is null || (b is JSONNode bn && bn.IsNull);
            if (aNull || bNull) return aNull && bNull;
            if (a.items != null) return false;
            // Scalars match on their text, so a number node read from 1 equals the string "1" and
            // a boolean node equals "true"; in SimpleJSON a number node equals only numbers and a
            // boolean only bools, so those comparisons are false there.
            if (b is string s) return a.value == s;
            return b is JSONNode n && n.items == null && a.value == n.value;
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => value?.GetHashCode() ?? 0;

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        void Write(StringBuilder sb)
        {
            switch (Tag)
            {
                case JSONNodeType.String: Quote(sb, value); break;
                case JSONNodeType.Number:
                case JSONNodeType.Boolean: sb.Append(value); break;
                case JSONNodeType.Array:
                    sb.Append('[');
                    for (int i = 0; i < items.Count; i++) { if (i > 0) sb.Append(','); items[i].Write(sb); }
                    sb.Append(']');
                    break;
                case JSONNodeType.Object:
                    sb.Append('{');
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        Quote(sb, keys[i]); sb.Append(':'); items[i].Write(sb);
                    }
                    sb.Append('}');
                    break;
                default: sb.Append("null"); break;
            }
        }

        public static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            int pos = 0;
            JSONNode node = ParseValue(text, ref pos);
            SkipSpace(text, ref pos);
            if (pos != text.Length) throw new FormatException("JSON: unexpected text at " + pos);
            return node;
        }

        static void SkipSpace(string t, ref int p) { while (p < t.Length && char.IsWhiteSpace(t[p])) p++; }

        static void Expect(string t, ref int p, char c)
        {
            SkipSpace(t, ref p);
            if (p >= t.Length || t[p] != c) throw new FormatException("JSON: expected '" + c + "' at " + p);
            p++;
        }

        static JSONNode ParseValue(string t, ref int p)
        {
            SkipSpace(t, ref p);
            if (p >= t.Length) throw new FormatException("JSON: unexpected end");
            char c = t[p];
            if (c == '{')
            {
                var obj = NewObject();
                p++; SkipSpace(t, ref p);
                if (p < t.Length && t[p] == '}') { p++; return obj; }
                while (true)
                {
                    SkipSpace(t, ref p);
                    if (p >= t.Length || t[p] != '"') throw new FormatException("JSON: expected a key at " + p);
                    string key = ParseString(t, ref p);
                    Expect(t, ref p, ':');
                    obj[key] = ParseValue(t, ref p);
                    SkipSpace(t, ref p);
                    if (p < t.Length && t[p] == ',') { p++; continue; }
                    Expect(t, ref p, '}');
                    return obj;
                }
            }
            if (c == '[')
            {
                var arr = NewArray();
                p++; SkipSpace(t, ref p);
                if (p < t.Length && t[p] == ']') { p++; return arr; }
                while (true)
                {
                    arr.Add(ParseValue(t, ref p));
                    SkipSpace(t, ref p);
                    if (p < t.Length && t[p] == ',') { p++; continue; }
                    Expect(t, ref p, ']');
                    return arr;
                }
            }
            if (c == '"') return new JSONNode(JSONNodeType.String, ParseString(t, ref p));
            if (Word(t, ref p, "true")) return NewBool(true);
            if (Word(t, ref p, "false")) return NewBool(false);
            if (Word(t, ref p, "null")) return NewNull();
            int start = p;
            while (p < t.Length && "+-0123456789.eE".IndexOf(t[p]) >= 0) p++;
            string num = t.Substring(start, p - start);
            if (!double.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                throw new FormatException("JSON: unexpected character at " + start);
            return new JSONNode(JSONNodeType.Number, num);
        }

        static bool Word(string t, ref int p, string w)
        {
            if (string.CompareOrdinal(t, p, w, 0, w.Length) != 0) return false;
            p += w.Length;
            return true;
        }

        static string ParseString(string t, ref int p)
        {
            var sb = new StringBuilder();
            p++;
            while (p < t.Length && t[p] != '"')
            {
                char c = t[p++];
                if (c != '\\') { sb.Append(c); continue; }
                if (p >= t.Length) break;
                char e = t[p++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (p + 4 > t.Length) throw new FormatException("JSON: bad \\u escape");
                        sb.Append((char)int.Parse(t.Substring(p, 4), NumberStyles.HexNumber));
                        p += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
            if (p >= t.Length) throw new FormatException("JSON: unterminated string");
            p++;
            return sb.ToString();
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text) => JSONNode.Parse(text);
    }
}

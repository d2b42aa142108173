// Stand-in for SimpleJSON: a JSON tree that parses and prints. Reading a missing key gives a node that reads
// as empty (0, no items) and, once a value is set on it, adds itself to its parent; setting an array index
// past its end appends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        /// <summary>
        /// Reading a key or index on a node that is neither an object nor an array, such as a leaf
        /// or a parsed null, gives an unset node here, where SimpleJSON's base indexers give null;
        /// a value set through that unset node is dropped, because the base setters do nothing.
        /// </summary>
        public virtual JSONNode this[string key] { get { return new JSONUnset(this, key); } set { } }
        public virtual JSONNode this[int index] { get { return new JSONUnset(this, null); } set { } }
        public virtual int Count { get { return 0; } }
        public virtual string Value { get { return ""; } set { } }

        public virtual int AsInt
        {
            get { return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        internal virtual void Write(StringBuilder sb) { sb.Append("null"); }

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        protected static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c == '\n') sb.Append("\\n");
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            sb.Append('"');
        }

        public static JSONNode Parse(string json)
        {
            int i = 0;
            var node = ParseValue(json, ref i);
            Skip(json, ref i);
            if (i != json.Length) throw new FormatException("JSON: text after the value at " + i);
            return node;
        }

        private static void Skip(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        private static JSONNode ParseValue(string s, ref int i)
        {
            Skip(s, ref i);
            if (i >= s.Length) throw new FormatException("JSON: unexpected end");
            char c = s[i];
            if (c == '{')
            {
                var obj = new JSONClass();
                i++; Skip(s, ref i);
                if (s[i] == '}') { i++; return obj; }
                while (true)
                {
                    Skip(s, ref i);
                    string key = ParseString(s, ref i);
                    Skip(s, ref i);
                    Expect(s, ref i, ':');
                    obj[key] = ParseValue(s, ref i);
                    Skip(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    Expect(s, ref i, '}');
                    return obj;
                }
            }
            if (c == '[')
            {
                var arr = new JSONArray();
                i++; Skip(s, ref i);
                if (s[i] == ']') { i++; return arr; }
                while (true)
                {
                    arr.Add(ParseValue(s, ref i));
                    Skip(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    Expect(s, ref i, ']');
                    return arr;
                }
            }
            if (c == '"') return new JSONLeaf(ParseString(s, ref i), true);
            int start = i;
            while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0) i++;
            string word = s.Substring(start, i - start);
            if (word == "null") return new JSONNode();
            if (word != "true" && word != "false" && !double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                throw new FormatException("JSON: bad value '" + word + "'");
            return new JSONLeaf(word, false);
        }

        private static void Expect(string s, ref int i, char c)
        {
            if (i >= s.Length || s[i] != c) throw new FormatException("JSON: expected '" + c + "' at " + i);
            i++;
        }

        private static string ParseString(string s, ref int i)
        {
            Expect(s, ref i, '"');
            var sb = new StringBuilder();
            while (s[i] != '"')
            {
                char c = s[i++];
                if (c != '\\') { sb.Append(c); continue; }
                char e = s[i++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)Convert.ToInt32(s.Substring(i, 4), 16)); i += 4; break;
                    default: sb.Append(e); break;
                }
            }
            i++;
            return sb.ToString();
        }
    }

    /// <summary>A string or a number.</summary>
    public class JSONLeaf : JSONNode
    {
        private string _value;
        private bool _quoted;
        public JSONLeaf(string value, bool quoted = true) { _value = value; _quoted = quoted; }
        public override string Value { get { return _value; } set { _value = value; } }

        public override int AsInt
        {
            get { return base.AsInt; }
            set { _value = value.ToString(CultureInfo.InvariantCulture); _quoted = false; }
        }

        internal override void Write(StringBuilder sb) { if (_quoted) Quote(sb, _value); else sb.Append(_value); }
    }

    public class JSONClass : JSONNode
    {
        private readonly List<KeyValuePair<string, JSONNode>> _items = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string key]
        {
            get
            {
                int i = _items.FindIndex(p => p.Key == key);
                return i >= 0 ? _items[i].Value : new JSONUnset(this, key);
            }
            set
            {
                int i = _items.FindIndex(p => p.Key == key);
                var item = new KeyValuePair<string, JSONNode>(key, value ?? new JSONNode());
                if (i >= 0) _items[i] = item; else _items.Add(item);
            }
        }

        public override int Count { get { return _items.Count; } }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < _items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                Quote(sb, _items[i].Key);
                sb.Append(':');
                _items[i].Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < _items.Count ? _items[index] : new JSONUnset(this, null); }
            set
            {
                if (index >= 0 && index < _items.Count) _items[index] = value; else _items.Add(value);
            }
        }

        public override int Count { get { return _items.Count; } }

        public void Add(JSONNode item) { _items.Add(item); }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < _items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                _items[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    /// <summary>What a missing key reads as: empty, until a value is set on it, which adds it to its parent.</summary>
    internal class JSONUnset : JSONNode
    {
        private readonly JSONNode _parent;
        private readonly string _key;

        public JSONUnset(JSONNode parent, string key) { _parent = parent; _key = key; }

        private JSONNode Set(JSONNode node)
        {
            if (_key != null) _parent[_key] = node; else if (_parent is JSONArray a) a.Add(node);
            return node;
        }

        public override string Value { get { return ""; } set { Set(new JSONLeaf(value)); } }
        public override int AsInt { get { return 0; } set { Set(new JSONLeaf("0", false)).AsInt = value; } }

        public override JSONNode this[string key]
        {
            get { return new JSONUnset(this, key); }
            set { Set(new JSONClass())[key] = value; }
        }

        public override JSONNode this[int index]
        {
            get { return new JSONUnset(this, null); }
            set { Set(new JSONArray())[index] = value; }
        }
    }
}

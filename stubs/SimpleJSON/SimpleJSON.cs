// Stand-in for the SimpleJSON library, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        string text = "";

        public virtual string Value { get { return text; } set { text = value ?? ""; } }
        public virtual int Count { get { return 0; } }
        /// <summary>
        /// On a plain value both indexers return a new empty JSONData and drop whatever is
        /// assigned, whereas SimpleJSON returns null from them there.
        /// </summary>
        public virtual JSONNode this[string key] { get { return new JSONData(""); } set { } }
        public virtual JSONNode this[int index] { get { return new JSONData(""); } set { } }
        public virtual void Add(string key, JSONNode item) { }
        public virtual void Add(JSONNode item) { Add("", item); }

        public bool AsBool
        {
            get { bool b; return bool.TryParse(Value, out b) ? b : !string.IsNullOrEmpty(Value); }
            set { Value = value ? "true" : "false"; }
        }
        public float AsFloat
        {
            get { float f; return float.TryParse(Value, out f) ? f : 0f; }
            set { Value = value.ToString(); }
        }
        public int AsInt
        {
            get { int i; return int.TryParse(Value, out i) ? i : (int)AsFloat; }
            set { Value = value.ToString(); }
        }

        public static implicit operator JSONNode(string s) { return new JSONData(s); }

        public override string ToString() { return Quote(Value); }

        protected static string Quote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }

        public static JSONNode Parse(string json)
        {
            int i = 0;
            JSONNode node = ParseValue(json, ref i);
            SkipSpace(json, ref i);
            if (i < json.Length) throw new FormatException("JSON: unexpected text at " + i);
            return node;
        }

        static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        static char Next(string s, ref int i)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length) throw new FormatException("JSON: unexpected end");
            return s[i];
        }

        static void Expect(string s, ref int i, char c)
        {
            if (Next(s, ref i) != c) throw new FormatException("JSON: expected '" + c + "' at " + i);
            i++;
        }

        static JSONNode ParseValue(string s, ref int i)
        {
            char c = Next(s, ref i);
            if (c == '{')
            {
                var obj = new JSONClass();
                i++;
                if (Next(s, ref i) == '}') { i++; return obj; }
                while (true)
                {
                    if (Next(s, ref i) != '"') throw new FormatException("JSON: expected a key at " + i);
                    string key = ReadString(s, ref i);
                    Expect(s, ref i, ':');
                    obj.Add(key, ParseValue(s, ref i));
                    if (Next(s, ref i) == ',') { i++; continue; }
                    Expect(s, ref i, '}');
                    return obj;
                }
            }
            if (c == '[')
            {
                var arr = new JSONArray();
                i++;
                if (Next(s, ref i) == ']') { i++; return arr; }
                while (true)
                {
                    arr.Add(ParseValue(s, ref i));
                    if (Next(s, ref i) == ',') { i++; continue; }
                    Expect(s, ref i, ']');
                    return arr;
                }
            }
            if (c == '"') return new JSONData(ReadString(s, ref i));
            int start = i;
            while (i < s.Length && ",:]}[{\"".IndexOf(s[i]) < 0 && !char.IsWhiteSpace(s[i])) i++;
            if (i == start) throw new FormatException("JSON: unexpected '" + c + "' at " + i);
            return new JSONData(s.Substring(start, i - start));
        }

        static string ReadString(string s, ref int i)
        {
            var sb = new StringBuilder();
            i++;
            while (true)
            {
                if (i >= s.Length) throw new FormatException("JSON: unterminated string");
                char c = s[i++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (i >= s.Length) throw new FormatException("JSON: unterminated string");
                char e = s[i++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (i + 4 > s.Length) throw new FormatException("JSON: bad \\u escape");
                        sb.Append((char)Convert.ToInt32(s.Substring(i, 4), 16));
                        i += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
        }
    }

    public class JSONData : JSONNode
    {
        public JSONData(string value) { Value = value; }
    }

    public class JSONClass : JSONNode
    {
        readonly List<string> keys = new List<string>();
        readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

        public override int Count { get { return keys.Count; } }

        public override JSONNode this[string key]
        {
            // A missing key gives a detached empty JSONData here, which is not null and keeps
            // nothing written into it. SimpleJSON instead returns a lazy creator that compares
            // equal to null and adds itself to the object once a value is assigned through it.
            get { JSONNode n; return items.TryGetValue(key, out n) && n != null ? n : new JSONData(""); }
            set { Add(key, value); }
        }

        public override void Add(string key, JSONNode item)
        {
            // A null or empty key names one single entry that each later Add overwrites, whereas
            // SimpleJSON stores each such item under a freshly generated key.
            key = key ?? "";
            if (!items.ContainsKey(key)) keys.Add(key);
            items[key] = item;
        }

        public override string ToString()
        {
            var sb = new StringBuilder("{");
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0) sb.Append(',');
                JSONNode n = items[keys[i]];
                sb.Append(Quote(keys[i])).Append(':').Append(n == null ? "null" : n.ToString());
            }
            return sb.Append('}').ToString();
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        public override int Count { get { return list.Count; } }

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < list.Count && list[index] != null ? list[index] : new JSONData(""); }
            set { if (index >= 0 && index < list.Count) list[index] = value; else list.Add(value); }
        }

        public override void Add(string key, JSONNode item) { list.Add(item); }

        public override string ToString()
        {
            var sb = new StringBuilder("[");
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                sb.Append(list[i] == null ? "null" : list[i].ToString());
            }
            return sb.Append(']').ToString();
        }
    }
}

/*
 * Splits the argument text of a STEP entity instance into fields and converts them, and turns
 * values back into STEP text. Each Strip method calls StripField on a shared string and position,
 * so successive calls read consecutive attributes in order, and then hands the raw field to the
 * matching Parse method. The writers produce the forms the parsers read, and Decode undoes the
 * \X2\ escapes that StringToString emits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ZenviNia.STEP
{
    /// <summary>Unordered aggregate of an entity (STEP SET).</summary>
    [Serializable]
    public class SET<T> : List<T>
    {
        public SET() { }
        public SET(IEnumerable<T> items) : base(items) { }
    }
    /// <summary>Ordered aggregate of an entity (STEP LIST).</summary>
    [Serializable]
    public class LIST<T> : List<T>
    {
        public LIST() { }
        public LIST(IEnumerable<T> items) : base(items) { }
    }

    /// <summary>
    /// Reads and writes the attribute fields of one STEP (ISO 10303-21) entity instance. The
    /// argument text is walked field by field with a position that moves past each field's comma.
    /// </summary>
    public static class ParserSTEP
    {
        /// <summary>
        /// All number parsing and formatting uses the invariant culture, so a real is read and
        /// written with '.' whatever the user's locale.
        /// </summary>
        internal static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Returns the raw text of the next top-level field and moves past its comma.</summary>
        public static string StripField(string s, ref int pos, int len)
        {
            // Clamping len keeps the scan inside the string when a caller passes a larger length.
            if (len > s.Length) len = s.Length;
            while (pos < len && char.IsWhiteSpace(s[pos])) pos++;
            int start = pos, depth = 0;
            // Commas split fields only at depth zero, so a nested list stays one field. A ')' at
            // depth zero closes the enclosing list and ends the field without being consumed.
            while (pos < len)
            {
                char c = s[pos];
                // Inside quotes, commas and parentheses do not count. A doubled quote is an
                // escaped quote and is skipped as a pair, and the inner loop stops on the closing
                // quote, which pos++ below steps past.
                if (c == '\'')
                {
                    pos++;
                    while (pos < len)
                    {
                        if (s[pos] == '\'') { if (pos + 1 < len && s[pos + 1] == '\'') { pos += 2; continue; } break; }
                        pos++;
                    }
                }
                else if (c == '(') depth++;
                else if (c == ')') { if (depth == 0) break; depth--; }
                else if (c == ',' && depth == 0) break;
                pos++;
            }
            // Trace for "#12,'a,b',(1.,2.)": the first call gives "#12" and leaves pos at 4, the
            // second gives "'a,b'" because its comma is quoted, and the third gives "(1.,2.)" with
            // pos at the end.
            string field = s.Substring(start, pos - start).Trim();
            if (pos < len && s[pos] == ',') pos++;
            return field;
        }
        /// <summary>
        /// "$" marks an unset value and "*" a derived one; both, and an empty field, count as null.
        /// </summary>
        public static bool IsNull(string field) { return field.Length == 0 || field == "$" || field == "*"; }
        public static double ParseDouble(string field)
        {
            if (IsNull(field)) return double.NaN;
            // A typed value such as "IFCLENGTHMEASURE(2.5)" is read from the text after its first
            // '(' with trailing ')' removed, giving 2.5. Unparseable text gives NaN.
            int i = field.IndexOf('(');
            if (i >= 0) field = field.Substring(i + 1).TrimEnd(')');
            double d;
            return double.TryParse(field, NumberStyles.Float, Inv, out d) ? d : double.NaN;
        }
        public static double StripDouble(string s, ref int pos, int len) { return ParseDouble(StripField(s, ref pos, len)); }
        public static int StripInt(string s, ref int pos, int len)
        {
            string f = StripField(s, ref pos, len);
            int i;
            return int.TryParse(f, NumberStyles.Integer, Inv, out i) ? i : 0;
        }
        /// <summary>
        /// ".T." gives true; ".F.", ".U." and "$" all give false.
        /// </summary>
        public static bool ParseBool(string field) { return field.Trim('.').ToUpperInvariant() == "T"; }
        public static bool StripBool(string s, ref int pos, int len) { return ParseBool(StripField(s, ref pos, len)); }
        public static int ParseLink(string field)
        {
            field = field.Trim();
            // The number is the run of digits after the first '#', so "#25" gives 25 and a field
            // without '#', such as "$", gives 0.
            int i = field.IndexOf('#');
            if (i < 0) return 0;
            int j = i + 1;
            while (j < field.Length && char.IsDigit(field[j])) j++;
            return int.Parse(field.Substring(i + 1, j - i - 1), Inv);
        }
        public static int StripLink(string s, ref int pos, int len) { return ParseLink(StripField(s, ref pos, len)); }
        /// <summary>Enumeration value without its dots, empty when unset.</summary>
        public static string StripEnum(string s, ref int pos, int len) { string f = StripField(s, ref pos, len); return IsNull(f) ? "" : f.Trim('.'); }
        public static string ParseString(string field)
        {
            // The outer quotes are removed, doubled quotes collapse and escapes are decoded, so
            // "'It''s'" gives "It's".
            if (IsNull(field) || field.Length < 2 || field[0] != '\'') return "";
            return Decode(field.Substring(1, field.Length - 2).Replace("''", "'"));
        }
        public static string StripString(string s, ref int pos, int len) { return ParseString(StripField(s, ref pos, len)); }
        /// <summary>Items of a parenthesised list field, each as raw text.</summary>
        public static List<string> SplitList(string field)
        {
            List<string> result = new List<string>();
            field = field.Trim();
            // Only a parenthesised field is a list: "(#1,#2)" gives ["#1","#2"] and an unset field
            // gives an empty list. Empty items are dropped.
            if (IsNull(field) || field[0] != '(') return result;
            string inner = field.Substring(1, field.Length - 2);
            int p = 0;
            while (p < inner.Length)
            {
                string f = StripField(inner, ref p, inner.Length);
                if (f.Length > 0) result.Add(f);
            }
            return result;
        }
        public static List<int> StripListLink(string s, ref int pos, int len) { return SplitList(StripField(s, ref pos, len)).ConvertAll(x => ParseLink(x)); }
        public static List<double> StripListDouble(string s, ref int pos, int len) { return SplitList(StripField(s, ref pos, len)).ConvertAll(x => ParseDouble(x)); }

        public static string DoubleToString(double d)
        {
            if (double.IsNaN(d)) return "$";
            // "R" gives text that reads back to the same double. STEP reals need a decimal point,
            // so 2 becomes "2." and 1E+20 becomes "1.E+20".
            string r = d.ToString("R", Inv);
            if (r.IndexOf('.') < 0 && r.IndexOf('E') < 0) { r += "."; }
            else if (r.IndexOf('E') > 0 && r.IndexOf('.') < 0) r = r.Replace("E", ".E");
            return r;
        }
        public static string DoubleOptionalToString(double d) { return DoubleToString(d); }
        public static string BoolToString(bool b) { return b ? ".T." : ".F."; }
        public static string ListDoubleToString(IEnumerable<double> ds) { return "(" + string.Join(",", ds.Select(DoubleToString)) + ")"; }
        /// <summary>STEP string literal; non-ASCII characters use the \X2\ hexadecimal encoding.</summary>
        public static string StringToString(string str)
        {
            if (string.IsNullOrEmpty(str)) return "$";
            StringBuilder sb = new StringBuilder("'");
            foreach (char c in str)
            {
                // Quotes and backslashes are doubled. Each character outside 32 to 126 gets its
                // own \X2\ block of four hex digits, so 'é' becomes \X2\00E9\X0\.
                if (c == '\'') sb.Append("''");
                else if (c == '\\') sb.Append("\\\\");
                else if (c < 32 || c > 126) sb.Append("\\X2\\" + ((int)c).ToString("X4") + "\\X0\\");
                else sb.Append(c);
            }
            return sb.Append('\'').ToString();
        }
        public static string Decode(string str)
        {
            if (str.IndexOf('\\') < 0) return str;
            StringBuilder sb = new StringBuilder();
            int i = 0;
            while (i < str.Length)
            {
                // An \X2\ block runs to the next \X0\, or to the end when there is none. Its
                // digits are read four at a time as UTF-16 units, so "\X2\00E900E8\X0\" gives
                // "éè". A doubled backslash becomes one, and any other backslash is kept.
                if (str[i] == '\\' && i + 3 < str.Length && str.Substring(i, 4) == "\\X2\\")
                {
                    int end = str.IndexOf("\\X0\\", i + 4);
                    if (end < 0) end = str.Length;
                    string hex = str.Substring(i + 4, end - i - 4);
                    for (int k = 0; k + 4 <= hex.Length; k += 4)
                        sb.Append((char)Convert.ToInt32(hex.Substring(k, 4), 16));
                    // Skips the \X0\ terminator; when the block ran to the end, i passes the
                    // length and the loop ends.
                    i = end + 4;
                }
                else if (str[i] == '\\' && i + 1 < str.Length && str[i + 1] == '\\') { sb.Append('\\'); i += 2; }
                else { sb.Append(str[i]); i++; }
            }
            return sb.ToString();
        }
    }
}

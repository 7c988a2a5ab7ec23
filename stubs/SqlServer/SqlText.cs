// T-SQL text -> MariaDB text for the SQL Server stand-in. Only the spellings the project's own SQL
// texts (and Mono's SqlClient) use are turned: [names], N'..' strings, IsNull, GetDate, Len, Convert,
// TOP n, '+' next to a string literal, db.dbo. prefixes, UPDATE .. SET .. FROM .., IF .. ELSE ..,
// QUOTENAME / PARSENAME / OBJECT_ID / SCHEMA_NAME over sys.tables, and batches of statements without ';'.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CapSqlServerStub
{
    enum TokKind { Word, Ident, Str, Num, Op }

    sealed class Tok
    {
        public TokKind Kind;
        public string Text;      // Word/Num/Op: as written; Ident: the bare name; Str: the bare content
        public bool Space;       // whitespace before it
        public bool Concat;      // a '+' that joins strings (set by MarkConcat)
        public bool Is(string w) => Kind == TokKind.Word && string.Equals(Text, w, StringComparison.OrdinalIgnoreCase);
        public bool IsOp(string o) => Kind == TokKind.Op && Text == o;
        public bool IsName => Kind == TokKind.Word || Kind == TokKind.Ident;
        public override string ToString() => Kind switch
        {
            TokKind.Ident => "`" + Text.Replace("`", "``") + "`",
            TokKind.Str => "'" + Text.Replace("\\", "\\\\").Replace("'", "''") + "'",
            _ => Text
        };
    }

    /// <summary>One statement of a batch: plain tokens, or IF cond THEN .. [ELSE ..].</summary>
    sealed class Stmt
    {
        public List<Tok> Toks = new List<Tok>();
        public List<Tok> IfCond;
        public Stmt Then, Else;
        public string FirstWord => Toks.Count > 0 && Toks[0].Kind == TokKind.Word ? Toks[0].Text.ToUpperInvariant() : IfCond != null ? "IF" : "";
    }

    static class SqlText
    {
        public static List<Tok> Tokenize(string s)
        {
            var toks = new List<Tok>();
            int i = 0;
            bool space = false;
            while (i < s.Length)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { space = true; i++; continue; }
                if (c == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; space = true; continue; }
                if (c == '/' && i + 1 < s.Length && s[i + 1] == '*')
                {
                    int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = e < 0 ? s.Length : e + 2; space = true; continue;
                }
                var t = new Tok { Space = space };
                space = false;
                if ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\'') { i++; c = '\''; }
                if (c == '\'')
                {
                    var sb = new StringBuilder();
                    i++;
                    while (i < s.Length)
                    {
                        if (s[i] == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    t.Kind = TokKind.Str; t.Text = sb.ToString();
                }
                else if (c == '[' || c == '`' || c == '"')
                {
                    char close = c == '[' ? ']' : c;
                    var sb = new StringBuilder();
                    i++;
                    while (i < s.Length)
                    {
                        if (s[i] == close) { if (i + 1 < s.Length && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    t.Kind = TokKind.Ident; t.Text = sb.ToString();
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#' || c > 127)
                {
                    int st = i;
                    i++;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$' || s[i] > 127)) i++;
                    t.Kind = TokKind.Word; t.Text = s.Substring(st, i - st);
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
                {
                    int st = i;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '.')) i++;
                    t.Kind = TokKind.Num; t.Text = s.Substring(st, i - st);
                }
                else
                {
                    string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                    t.Kind = TokKind.Op;
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||" || two == "!<" || two == "!>") { t.Text = two; i += 2; }
                    else { t.Text = c.ToString(); i++; }
                }
                toks.Add(t);
            }
            return toks;
        }

        static readonly HashSet<string> StmtStart = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "SET", "EXEC", "EXECUTE", "IF", "DECLARE", "TRUNCATE", "CREATE", "DROP",
            "ALTER", "WHILE", "BEGIN", "COMMIT", "ROLLBACK", "PRINT", "RAISERROR", "USE", "ELSE", "RETURN"
        };

        /// <summary>Splits a batch into statements at ';' and where a new statement keyword starts.</summary>
        public static List<Stmt> Split(List<Tok> toks)
        {
            int pos = 0;
            var list = new List<Stmt>();
            while (pos < toks.Count)
            {
                if (toks[pos].IsOp(";")) { pos++; continue; }
                var st = ParseStmt(toks, ref pos);
                if (st != null) list.Add(st);
            }
            return list;
        }

        static Stmt ParseStmt(List<Tok> toks, ref int pos, bool inIf = false)
        {
            while (pos < toks.Count && toks[pos].IsOp(";")) pos++;
            if (pos >= toks.Count) return null;
            if (toks[pos].Is("IF"))
            {
                pos++;
                var st = new Stmt { IfCond = new List<Tok>() };
                int depth = 0;
                while (pos < toks.Count)
                {
                    var t = toks[pos];
                    if (t.IsOp("(")) depth++;
                    else if (t.IsOp(")")) depth--;
                    else if (depth == 0 && t.Kind == TokKind.Word && StmtStart.Contains(t.Text) && !t.Is("ELSE") && st.IfCond.Count > 0) break;
                    st.IfCond.Add(t); pos++;
                }
                st.Then = ParseStmt(toks, ref pos, true);
                while (pos < toks.Count && toks[pos].IsOp(";")) pos++;
                if (pos < toks.Count && toks[pos].Is("ELSE")) { pos++; st.Else = ParseStmt(toks, ref pos, inIf); }
                return st;
            }
            var s = new Stmt();
            int d = 0, cases = 0;
            bool seenSet = false;
            while (pos < toks.Count)
            {
                var t = toks[pos];
                if (t.Is("CASE")) cases++;
                else if (t.Is("END") && cases > 0) cases--;
                if (t.IsOp("(")) d++;
                else if (t.IsOp(")")) d--;
                else if (d == 0 && t.IsOp(";")) { pos++; break; }
                else if (d == 0 && cases == 0 && s.Toks.Count > 0 && t.Kind == TokKind.Word && StmtStart.Contains(t.Text) && (inIf || !t.Is("ELSE")))
                {
                    string first = s.FirstWord;
                    var prev = s.Toks[s.Toks.Count - 1];
                    bool cont =
                        (t.Is("SELECT") && (first == "INSERT" || prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT") || first == "CREATE")) ||
                        (t.Is("SET") && first == "UPDATE" && !seenSet) ||
                        (prev.Is("KEY") || prev.Is("FOR")) ||
                        (t.Is("IF") && (prev.Is("TABLE") || prev.Is("VIEW") || prev.Is("PROCEDURE") || prev.Is("INDEX") || prev.Is("DATABASE"))) ||
                        (first == "BEGIN" || first == "COMMIT" || first == "ROLLBACK") && (t.Is("TRAN") || t.Is("TRANSACTION"));
                    if (!cont) break;
                }
                if (d == 0 && t.Is("SET")) seenSet = true;
                s.Toks.Add(t); pos++;
            }
            return s;
        }

        /// <summary>MariaDB text for one statement. paramNames maps the call's @names (any case) to their
        /// spelling in the parameter list.</summary>
        public static string Translate(Stmt st, IDictionary<string, string> paramNames = null)
        {
            if (st.IfCond != null)
            {
                var sb = new StringBuilder("BEGIN NOT ATOMIC IF ");
                sb.Append(Tr(st.IfCond, 0, st.IfCond.Count, paramNames)).Append(" THEN ");
                sb.Append(st.Then != null ? Translate(st.Then, paramNames) : "DO 0").Append("; ");
                if (st.Else != null) sb.Append("ELSE ").Append(Translate(st.Else, paramNames)).Append("; ");
                sb.Append("END IF; END");
                return sb.ToString();
            }
            var toks = RewriteUpdateFrom(st.Toks);
            return Tr(toks, 0, toks.Count, paramNames).Trim();
        }

        /// <summary>UPDATE target SET a=b FROM t1 JOIN t2 ON .. WHERE .. -> UPDATE t1 JOIN t2 ON .. SET a=b WHERE ..</summary>
        static List<Tok> RewriteUpdateFrom(List<Tok> t)
        {
            if (t.Count == 0 || !t[0].Is("UPDATE")) return t;
            int d = 0, set = -1, from = -1, where = -1;
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].IsOp("(")) d++;
                else if (t[i].IsOp(")")) d--;
                else if (d == 0 && set < 0 && t[i].Is("SET")) set = i;
                else if (d == 0 && set >= 0 && from < 0 && t[i].Is("FROM")) from = i;
                else if (d == 0 && from >= 0 && where < 0 && t[i].Is("WHERE")) where = i;
            }
            if (set < 0 || from < 0) return t;
            if (where < 0) where = t.Count;
            // T-SQL binds the SET columns to the target: the target's alias in FROM, or the target itself
            string target = set == 2 && t[1].IsName ? t[1].Text : null, alias = target;
            for (int i = from + 1; target != null && i + 1 < where; i++)
                if (t[i].IsName && t[i].Text.Equals(target, StringComparison.OrdinalIgnoreCase) && (i + 1 >= t.Count || !t[i + 1].IsOp(".")))
                {
                    int a = t[i + 1].Is("AS") ? i + 2 : i + 1;
                    if (a < where && t[a].IsName && !NotAlias.Contains(t[a].Text)) alias = t[a].Text;
                    break;
                }
            var r = new List<Tok> { t[0] };
            r.AddRange(t.GetRange(from + 1, where - from - 1));
            r.Add(new Tok { Kind = TokKind.Word, Text = "SET", Space = true });
            d = 0;
            bool lhs = true;
            for (int i = set + 1; i < from; i++)
            {
                var k = t[i];
                if (k.IsOp("(")) d++;
                else if (k.IsOp(")")) d--;
                if (d == 0 && lhs && alias != null && k.IsName && i + 1 < from && t[i + 1].IsOp("="))
                {
                    r.Add(new Tok { Kind = TokKind.Ident, Text = alias, Space = k.Space });
                    r.Add(new Tok { Kind = TokKind.Op, Text = "." });
                    r.Add(new Tok { Kind = k.Kind, Text = k.Text });
                    lhs = false;
                    continue;
                }
                if (d == 0 && k.IsOp(",")) lhs = true;
                r.Add(k);
            }
            r.AddRange(t.GetRange(where, t.Count - where));
            return r;
        }

        static int Match(List<Tok> t, int open, int end)
        {
            int d = 0;
            for (int i = open; i < end; i++)
            {
                if (t[i].IsOp("(")) d++;
                else if (t[i].IsOp(")") && --d == 0) return i;
            }
            return end;
        }

        /// <summary>Marks the '+' of a string expression [from, to) (outside parentheses and CASE's WHEN .. THEN)
        /// as concatenation: T-SQL joins strings with '+' also where no literal stands next to it.</summary>
        public static void MarkConcat(List<Tok> t, int from, int to)
        {
            int d = 0;
            bool when = false;
            for (int i = from; i < to; i++)
            {
                if (t[i].IsOp("(")) d++;
                else if (t[i].IsOp(")")) d--;
                else if (d == 0 && (t[i].Is("WHEN") || t[i].Is("THEN"))) when = t[i].Is("WHEN");
                else if (d == 0 && !when && t[i].IsOp("+")) t[i].Concat = true;
            }
        }

        public static List<(int, int)> Args(List<Tok> t, int from, int to)
        {
            var res = new List<(int, int)>();
            int d = 0, st = from;
            for (int i = from; i < to; i++)
            {
                if (t[i].IsOp("(")) d++;
                else if (t[i].IsOp(")")) d--;
                else if (d == 0 && t[i].IsOp(",")) { res.Add((st, i)); st = i + 1; }
            }
            res.Add((st, to));
            return res;
        }

        static readonly HashSet<string> NotAlias = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "OUTER", "JOIN", "ON", "WHERE", "SET", "WITH" };

        /// <summary>
        /// SQL Server's sys.tables holds integer object_id and schema_id columns. Here object_id is
        /// the lower-cased table name and schema_id is the text 'dbo', and only the tables of the
        /// current database are listed.
        /// </summary>
        const string SysTables = "(SELECT TABLE_NAME AS name, 'dbo' AS schema_id, LOWER(TABLE_NAME) AS object_id " +
                                 "FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE()) AS sys_tables";

        /// <summary>Translates tokens [from, to) of one query level.</summary>
        static string Tr(List<Tok> t, int from, int to, IDictionary<string, string> pn)
        {
            var sb = new StringBuilder();
            string limit = null;
            void Emit(Tok tok, string text) { if (tok.Space || sb.Length == 0) sb.Append(' '); sb.Append(text); }
            for (int i = from; i < to; i++)
            {
                var k = t[i];
                if (k.IsOp("("))
                {
                    int close = Match(t, i, to);
                    Emit(k, "(" + Tr(t, i + 1, close, pn).Trim() + ")");
                    i = close;
                    continue;
                }
                if (k.IsOp("+") && (k.Concat || (i > from && t[i - 1].Kind == TokKind.Str) || (i + 1 < to && t[i + 1].Kind == TokKind.Str)))
                {
                    Emit(k, "||");
                    continue;
                }
                if (k.Is("TOP") && i + 1 < to)
                {
                    if (t[i + 1].Kind == TokKind.Num) { limit = t[i + 1].Text; i++; continue; }
                    if (t[i + 1].IsOp("(")) { int c = Match(t, i + 1, to); limit = Tr(t, i + 2, c, pn).Trim(); i = c; continue; }
                }
                if (k.Kind == TokKind.Word && k.Text.StartsWith("@") && !k.Text.StartsWith("@@") && pn != null && pn.TryGetValue(k.Text, out var canon))
                {
                    Emit(k, canon);
                    continue;
                }
                if (k.IsName)
                {
                    // identifier chain a.b.c (parts may be empty: master..x)
                    var parts = new List<Tok> { k };
                    int j = i + 1;
                    while (j < to && t[j].IsOp("."))
                    {
                        if (j + 1 < to && t[j + 1].IsName) { parts.Add(t[j + 1]); j += 2; }
                        else if (j + 1 < to && t[j + 1].IsOp(".")) { parts.Add(null); j += 1; }
                        else break;
                    }
                    if (parts.Count >= 2 && parts[parts.Count - 1] != null)
                    {
                        var prevPart = parts[parts.Count - 2];
                        if (parts.Count == 2 && prevPart != null && prevPart.Text.Equals("sys", StringComparison.OrdinalIgnoreCase) &&
                            parts[1].Text.Equals("tables", StringComparison.OrdinalIgnoreCase))
                        { Emit(k, SysTables); i = j - 1; continue; }
                        if (prevPart == null || prevPart.Text.Equals("dbo", StringComparison.OrdinalIgnoreCase))
                            parts = new List<Tok> { parts[parts.Count - 1] };
                    }
                    bool call = j < to && t[j].IsOp("(") && parts.Count == 1 && parts[0].Kind == TokKind.Word;
                    if (call)
                    {
                        int close = Match(t, j, to);
                        string fn = Function(parts[0].Text.ToUpperInvariant(), t, j + 1, close, pn);
                        if (fn != null) { Emit(k, fn); i = close; continue; }
                    }
                    var text = string.Join(".", parts.Select(p => p == null ? "" : p.ToString()));
                    Emit(k, text);
                    i = j - 1;
                    continue;
                }
                Emit(k, k.ToString());
            }
            if (limit != null) sb.Append(" LIMIT ").Append(limit);
            return sb.ToString();
        }

        static string Function(string name, List<Tok> t, int from, int to, IDictionary<string, string> pn)
        {
            string Arg(int a, int b) => Tr(t, a, b, pn).Trim();
            switch (name)
            {
                // SQL Server's ISNULL gives a result of the first argument's type, so a longer
                // replacement is cut to that type. MariaDB's IFNULL does not cut it.
                case "ISNULL": return "IFNULL(" + Tr(t, from, to, pn).Trim() + ")";
                // SQL Server's GETDATE carries fractions of a second, while NOW() without a
                // precision argument gives whole seconds.
                case "GETDATE": return "NOW()";
                case "LEN": return "CHAR_LENGTH(RTRIM(" + Tr(t, from, to, pn).Trim() + "))";
                // SQL Server's QUOTENAME gives NULL for input longer than 128 characters. This
                // expression quotes input of any length.
                case "QUOTENAME": return "CONCAT('[', REPLACE(" + Tr(t, from, to, pn).Trim() + ", ']', ']]'), ']')";
                case "PARSENAME":
                    {
                        // part n (1 = object .. 4 = server) of a name of up to 4 parts, [bracketed] or "quoted"; else NULL
                        var a = Args(t, from, to);
                        if (a.Count != 2 || a[1].Item2 - a[1].Item1 != 1 || !int.TryParse(t[a[1].Item1].Text, out int n) || n < 1 || n > 4) return null;
                        const string part = @"(?:\[(?:[^\]]|\]\])*\]|""(?:[^""]|"""")*""|[^.\[\]""]*)";
                        const string want = @"(?:\[((?:[^\]]|\]\])*)\]|""((?:[^""]|"""")*)""|([^.\[\]""]*))";
                        var re = new Tok { Kind = TokKind.Str, Text = "(?s)^(?:" + part + "[.]){0," + (4 - n) + "}" + want + "(?:[.]" + part + "){" + (n - 1) + @"}\z|^.*$" };
                        return "NULLIF(REPLACE(REPLACE(REGEXP_REPLACE(" + Arg(a[0].Item1, a[0].Item2) + ", " + re + ", '\\\\1\\\\2\\\\3'), ']]', ']'), '\"\"', '\"'), '')";
                    }
                // SQL Server's SCHEMA_NAME looks up the name for a schema id. Here the argument is
                // returned unchanged, which yields 'dbo' for the schema_id column of the SysTables
                // subquery.
                case "SCHEMA_NAME": return "(" + Tr(t, from, to, pn).Trim() + ")";
                case "OBJECT_ID":
                    // SQL Server's OBJECT_ID gives an integer id, or NULL when no such object
                    // exists. Here it always gives a string: the last dotted part of the argument,
                    // with brackets removed and in lower case. That string matches the object_id
                    // column of the SysTables subquery.
                    return "LOWER(SUBSTRING_INDEX(REPLACE(REPLACE(" + Tr(t, from, to, pn).Trim() + ", '[', ''), ']', ''), '.', -1))";
                case "CONVERT":
                    {
                        var a = Args(t, from, to);
                        if (a.Count < 2) return null;
                        string type = string.Concat(t.GetRange(a[0].Item1, a[0].Item2 - a[0].Item1).Select(x => x.ToString())).ToLowerInvariant();
                        string expr = Arg(a[1].Item1, a[1].Item2);
                        string style = a.Count > 2 ? Arg(a[2].Item1, a[2].Item2) : null;
                        if (a[1].Item2 - a[1].Item1 == 1 && t[a[1].Item1].Kind == TokKind.Str && DateLiteral(type, t[a[1].Item1].Text, style) is string lit)
                            return lit;
                        return Convert(type, expr, style);
                    }
                default: return null;
            }
        }

        /// <summary>CONVERT(datetime, 'literal' [, style]): the date read here, as MariaDB cannot read
        /// SQL Server's literal forms ('05/Mar/2024 10:00:00 AM', '05-03-2024' with style 105, ...).</summary>
        static string DateLiteral(string type, string text, string style)
        {
            if (!(type.StartsWith("date") || type.StartsWith("smalldatetime"))) return null;
            var ci = System.Globalization.CultureInfo.InvariantCulture;
            var st = System.Globalization.DateTimeStyles.AllowWhiteSpaces;
            bool dayFirst = style == "103" || style == "104" || style == "105" || style == "106" || style == "113";
            string[] formats = dayFirst
                ? new[] { "d/M/yyyy", "d-M-yyyy", "d.M.yyyy", "d/M/yyyy H:m:s", "d-M-yyyy H:m:s", "d/M/yyyy h:m:s tt", "d MMM yyyy", "d MMM yyyy H:m:s" }
                : new[] { "d/MMM/yyyy h:m:s tt", "d/MMM/yyyy H:m:s", "d/MMM/yyyy", "d-MMM-yyyy", "d-MMM-yyyy h:m:s tt", "d-MMM-yyyy H:m:s", "d MMM yyyy" };
            if (!DateTime.TryParseExact(text.Trim(), formats, ci, st, out var d) && !DateTime.TryParse(text, ci, st, out d)) return null;
            return type.StartsWith("date") && !type.StartsWith("datetime")
                ? "DATE '" + d.ToString("yyyy-MM-dd", ci) + "'"
                : "TIMESTAMP '" + d.ToString("yyyy-MM-dd HH:mm:ss", ci) + "'";
        }

        static string Convert(string type, string expr, string style)
        {
            string baseType = new string(type.TakeWhile(char.IsLetter).ToArray());
            string size = type.Contains('(') ? type.Substring(type.IndexOf('(') + 1).TrimEnd(')') : null;
            switch (baseType)
            {
                case "varchar": case "nvarchar": case "char": case "nchar":
                    {
                        string fmt = style switch
                        {
                            "100" => "%b %e %Y %l:%i%p", "101" => "%m/%d/%Y", "103" => "%d/%m/%Y", "104" => "%d.%m.%Y",
                            "105" => "%d-%m-%Y", "106" => "%d %b %Y", "107" => "%b %d, %Y", "108" => "%H:%i:%s",
                            "110" => "%m-%d-%Y", "111" => "%Y/%m/%d", "112" => "%Y%m%d", "113" => "%d %b %Y %H:%i:%s",
                            "120" => "%Y-%m-%d %H:%i:%s", "121" => "%Y-%m-%d %H:%i:%s.%f", "23" => "%Y-%m-%d",
                            _ => null
                        };
                        string s = fmt != null ? $"DATE_FORMAT({expr}, '{fmt}')" : $"CAST({expr} AS CHAR)";
                        // SQL Server's CONVERT to a character type without a length cuts the
                        // result to 30 characters. Here a missing length, or one that is not a
                        // number such as max, leaves the text whole.
                        return size != null && int.TryParse(size, out _) ? $"LEFT({s}, {size})" : s;
                    }
                // SQL Server turns any nonzero value converted to bit into 1. CAST AS SIGNED keeps
                // the value as it is.
                case "int": case "bigint": case "smallint": case "tinyint": case "bit": return $"CAST({expr} AS SIGNED)";
                case "real": case "float": return $"CAST({expr} AS DOUBLE)";
                // SQL Server's decimal and numeric without a size mean decimal(18,0). Here every
                // unsized target of these three types gets DECIMAL(19,4), which matches SQL Server
                // only for money.
                case "decimal": case "numeric": case "money": return size != null ? $"CAST({expr} AS DECIMAL({size}))" : $"CAST({expr} AS DECIMAL(19,4))";
                case "date": return $"CAST({expr} AS DATE)";
                case "datetime": case "smalldatetime": case "datetime2": return $"CAST({expr} AS DATETIME)";
                default: return $"CAST({expr} AS CHAR)";
            }
        }

        /// <summary>The last part of a (possibly bracketed, dotted) object name, without brackets.</summary>
        public static string LastName(string name)
        {
            var toks = Tokenize(name);
            var names = toks.Where(x => x.IsName).ToList();
            return names.Count == 0 ? name.Trim() : names[names.Count - 1].Text;
        }

        /// <summary>The dotted parts of an object name: [db].[schema].[name] -> ("db", "name").</summary>
        public static (string Db, string Name) ObjectName(string name)
        {
            var parts = new List<string> { "" };
            foreach (var t in Tokenize(name))
            {
                if (t.IsOp(".")) parts.Add("");
                else if (t.IsName) parts[parts.Count - 1] = t.Text;
            }
            string db = parts.Count >= 3 ? parts[parts.Count - 3] : null;
            return (string.IsNullOrEmpty(db) ? null : db, parts[parts.Count - 1]);
        }
    }
}

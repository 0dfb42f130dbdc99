// Stand-in for the firm's SQL Server: rewrites the T-SQL that EF6's SQL Server provider and the code send into
// PostgreSQL (names folded to lower case, [dbo]. dropped, TOP → LIMIT, the functions and types EF emits, table hints,
// DISABLE/ENABLE TRIGGER, ALTER COLUMN, DELETE/INSERT without FROM/INTO, an UPDATE that sets only a variable), one
// statement at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Turns T-SQL text into PostgreSQL statements by lexing it, splitting the tokens into
    /// statements and rewriting each one, so SQL Server's behaviour is only approximated, as the
    /// notes below point out where it differs.
    /// </summary>
    enum K { Word, Name, Str, Num, Param, Var, Sym }

    class Tok
    {
        public K K;
        public string S;
        public Tok(K k, string s) { K = k; S = s; }
        public bool Is(string w) => K == K.Word && string.Equals(S, w, StringComparison.OrdinalIgnoreCase);
        public bool IsName(string w) => (K == K.Word || K == K.Name) && string.Equals(S, w, StringComparison.OrdinalIgnoreCase);
        public bool Sym(string s) => K == K.Sym && S == s;
        public string U => S.ToUpperInvariant();
        public override string ToString() => S;
    }

    /// <summary>One PostgreSQL statement made from one T-SQL statement.</summary>
    class Stmt
    {
        public string Sql;                 // PostgreSQL text with $1.. placeholders; null = nothing to run (SET, DECLARE)
        public string Kind;                // first T-SQL keyword, upper case
        public List<string> Params = new List<string>(); // T-SQL names (lower case) of $1..; @@rowcount, @@identity
        public List<string> Names;         // result column names as the T-SQL select list writes them
        public List<string> Hints;         // per result column a T-SQL type its CAST gives (bit, tinyint, money, datetime)
        public string InsertTable;         // an INSERT's target table, lower case
        public string Tsql;
    }

    static class TSql
    {
        static readonly HashSet<string> StartWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "INSERT", "UPDATE", "DELETE", "DECLARE", "ALTER", "DISABLE", "ENABLE", "CREATE", "DROP", "EXEC", "EXECUTE",
              "TRUNCATE", "BEGIN", "COMMIT", "ROLLBACK", "IF", "PRINT" };
        static readonly HashSet<string> Hints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "ROWLOCK", "NOLOCK", "UPDLOCK", "HOLDLOCK", "READPAST", "TABLOCK", "TABLOCKX", "PAGLOCK", "XLOCK",
              "READCOMMITTED", "READUNCOMMITTED", "REPEATABLEREAD", "SERIALIZABLE", "NOWAIT" };
        static readonly HashSet<string> HintTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "bit", "tinyint", "money", "smallmoney", "datetime", "smalldatetime" };
        static readonly HashSet<string> ListEnd = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "FROM", "WHERE", "GROUP", "HAVING", "ORDER", "UNION", "EXCEPT", "INTERSECT", "INTO", "OFFSET", "FOR" };

        public static List<Tok> Lex(string s)
        {
            var r = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
                if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    var sb = new StringBuilder();
                    for (i++; i < n; i++)
                    {
                        if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i++; } else { i++; break; } }
                        else sb.Append(s[i]);
                    }
                    r.Add(new Tok(K.Name, sb.ToString()));
                    continue;
                }
                if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
                {
                    if (c != '\'') i++;
                    var sb = new StringBuilder();
                    for (i++; i < n; i++)
                    {
                        if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i++; } else { i++; break; } }
                        else sb.Append(s[i]);
                    }
                    r.Add(new Tok(K.Str, sb.ToString()));
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    int st = i;
                    if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X')) { i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++; }
                    else
                    {
                        while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                        if (i < n && (s[i] == 'e' || s[i] == 'E')) { i++; if (i < n && (s[i] == '+' || s[i] == '-')) i++; while (i < n && char.IsDigit(s[i])) i++; }
                    }
                    r.Add(new Tok(K.Num, s.Substring(st, i - st)));
                    continue;
                }
                if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
                {
                    int st = i;
                    i++;
                    if (c == '@' && i < n && s[i] == '@') i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                    string w = s.Substring(st, i - st);
                    r.Add(new Tok(w.StartsWith("@@") ? K.Var : w[0] == '@' ? K.Param : K.Word, w));
                    continue;
                }
                string two = i + 1 < n ? s.Substring(i, 2) : "";
                if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "::" || two == "||") { r.Add(new Tok(K.Sym, two)); i += 2; continue; }
                r.Add(new Tok(K.Sym, c.ToString()));
                i++;
            }
            return r;
        }

        /// <summary>Splits a batch into statements: at top-level semicolons and where a new statement begins.</summary>
        public static List<List<Tok>> Split(List<Tok> toks)
        {
            var all = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            bool values = false;
            foreach (var t in toks)
            {
                if (t.Sym(";") && depth == 0) { if (cur.Count > 0) all.Add(cur); cur = new List<Tok>(); values = false; continue; }
                if (depth == 0 && t.K == K.Word && cur.Count > 0)
                {
                    string first = cur[0].U, prev = cur[cur.Count - 1].U;
                    bool starts = first != "ALTER" && StartWords.Contains(t.S) && prev != "ON" && prev != "FOR"
                        || t.Is("SELECT") && prev != "UNION" && prev != "ALL" && prev != "EXCEPT" && prev != "INTERSECT" && !(first == "INSERT" && !values)
                        || t.Is("SET") && first != "UPDATE";
                    if (starts) { all.Add(cur); cur = new List<Tok>(); values = false; }
                }
                if (t.Sym("(")) depth++;
                if (t.Sym(")")) depth--;
                if (depth == 0 && t.Is("VALUES")) values = true;
                cur.Add(t);
            }
            if (cur.Count > 0) all.Add(cur);
            return all;
        }

        public static List<Stmt> Translate(string tsql) => Split(Lex(tsql)).Select(Translate).ToList();

        static Stmt Translate(List<Tok> t)
        {
            var st = new Stmt { Kind = t[0].U, Tsql = string.Join(" ", t) };
            t = StripDbo(t);
            switch (st.Kind)
            {
                // SET, DECLARE and PRINT get a null Sql and so have no effect, unlike SQL Server,
                // which runs them; a SET option or a DECLAREd variable is therefore not kept for
                // later statements.
                case "SET": case "DECLARE": case "PRINT":
                    return st;
                case "DISABLE": case "ENABLE":
                {
                    // DISABLE TRIGGER x ON t → ALTER TABLE t DISABLE TRIGGER x
                    int on = t.FindIndex(x => x.Is("ON"));
                    var n = new List<Tok> { W("ALTER"), W("TABLE") };
                    n.AddRange(t.Skip(on + 1));
                    n.Add(t[0]); n.Add(W("TRIGGER"));
                    n.AddRange(t.Skip(2).Take(on - 2));
                    t = n;
                    break;
                }
                case "ALTER":
                {
                    // ALTER TABLE x ALTER COLUMN c type [NULL|NOT NULL] → ALTER TABLE x ALTER COLUMN c TYPE type
                    int col = t.FindIndex(2, x => x.Is("COLUMN"));
                    if (col > 0 && t[col - 1].Is("ALTER"))
                    {
                        int e = t.Count;
                        // A trailing NULL or NOT NULL is dropped and only the type is changed, so
                        // the column keeps its nullability, whereas SQL Server's ALTER COLUMN
                        // applies that clause.
                        if (t[e - 1].Is("NULL")) e -= t[e - 2].Is("NOT") ? 2 : 1;
                        var n = t.Take(col + 2).ToList();
                        n.Add(W("TYPE"));
                        n.AddRange(MapType(t, col + 2, e));
                        t = n;
                    }
                    break;
                }
                case "DELETE":
                    if (!t[1].Is("FROM")) t.Insert(1, W("FROM"));
                    break;
                case "UPDATE":
                {
                    // UPDATE t SET @p = 0 WHERE (key = @0) (EF6 touching a row that changes no column) → SET key = key
                    int set = t.FindIndex(x => x.Is("SET")), where = t.FindIndex(x => x.Is("WHERE"));
                    if (set > 0 && where > set + 1 && t[set + 1].K == K.Param)
                    {
                        var key = t.Skip(where + 1).First(x => x.K == K.Name || x.K == K.Word);
                        t = t.Take(set + 1).Concat(new[] { key, S("="), key }).Concat(t.Skip(where)).ToList();
                    }
                    break;
                }
                case "INSERT":
                    if (!t[1].Is("INTO")) t.Insert(1, W("INTO"));
                    st.InsertTable = t[2].S.ToLowerInvariant();
                    break;
                case "BEGIN": case "COMMIT": case "ROLLBACK":
                    t = t.Take(1).ToList();
                    break;
                case "EXEC": case "EXECUTE":
                {
                    // EXEC proc @a = v, ... → SELECT * FROM proc(a => v, ...)
                    var n = Lex("SELECT * FROM");
                    n.Add(new Tok(K.Name, t[1].S)); n.Add(S("("));
                    for (int i = 2; i < t.Count; i++)
                    {
                        if (t[i].K == K.Param && i + 1 < t.Count && t[i + 1].Sym("=")) { n.Add(new Tok(K.Name, t[i].S.Substring(1))); n.Add(S("=>")); i++; }
                        else n.Add(t[i]);
                    }
                    n.Add(S(")"));
                    t = n;
                    break;
                }
            }
            if (st.Kind == "SELECT") Analyze(t, st);
            var sb = new StringBuilder();
            Tok prev = null;
            var pg = Xf(t, 0, t.Count);
            for (int i = 0; i < pg.Count; i++)
            {
                var k = pg[i];
                if (prev != null && !k.Sym(".") && !prev.Sym(".") && !k.Sym(",") && !k.Sym(")") && !prev.Sym("(")) sb.Append(' ');
                switch (k.K)
                {
                    case K.Name: sb.Append('"').Append(k.S.ToLowerInvariant().Replace("\"", "\"\"")).Append('"'); break;
                    case K.Str:
                        sb.Append('\'').Append(k.S.Replace("'", "''")).Append('\'');
                        if (i > 0 && pg[i - 1].Sym("+") || i + 1 < pg.Count && pg[i + 1].Sym("+")) sb.Append("::text"); // T-SQL + concatenates
                        break;
                    case K.Num: sb.Append(k.S.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? $"'\\x{k.S.Substring(2)}'::bytea" : k.S); break;
                    case K.Param:
                    case K.Var:
                        string p = k.S.ToLowerInvariant();
                        int idx = st.Params.IndexOf(p);
                        if (idx < 0) { st.Params.Add(p); idx = st.Params.Count - 1; }
                        sb.Append('$').Append(idx + 1);
                        break;
                    default: sb.Append(k.S); break;
                }
                prev = k;
            }
            st.Sql = sb.ToString();
            return st;
        }

        static Tok W(string s) => new Tok(K.Word, s);
        static Tok S(string s) => new Tok(K.Sym, s);

        static List<Tok> StripDbo(List<Tok> t)
        {
            var r = new List<Tok>();
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].IsName("dbo") && i + 1 < t.Count && t[i + 1].Sym(".") && (i == 0 || !t[i - 1].Sym("."))) { i++; continue; }
                r.Add(t[i]);
            }
            return r;
        }

        static int Close(List<Tok> t, int open)
        {
            int d = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].Sym("(")) d++;
                else if (t[i].Sym(")") && --d == 0) return i;
            }
            return t.Count - 1;
        }

        static List<(int s, int e)> Args(List<Tok> t, int s, int e)
        {
            var r = new List<(int, int)>();
            int d = 0, st = s;
            for (int i = s; i < e; i++)
            {
                if (t[i].Sym("(")) d++;
                else if (t[i].Sym(")")) d--;
                else if (t[i].Sym(",") && d == 0) { r.Add((st, i)); st = i + 1; }
            }
            if (e > s) r.Add((st, e));
            return r;
        }

        // Transforms tokens s..e (one nesting level; nested parentheses recurse).
        static List<Tok> Xf(List<Tok> t, int s, int e)
        {
            var o = new List<Tok>();
            List<Tok> limit = null;
            for (int i = s; i < e; i++)
            {
                var k = t[i];
                if (k.K == K.Word)
                {
                    if (i + 1 < e && t[i + 1].Sym("("))
                    {
                        int c = Close(t, i + 1);
                        if (Func(k.U, t, Args(t, i + 2, c), o)) { i = c; continue; }
                    }
                    switch (k.U)
                    {
                        case "TOP":
                            if (t[i + 1].Sym("(")) { int c = Close(t, i + 1); limit = Xf(t, i + 1, c + 1); i = c; }
                            else { limit = new List<Tok> { t[i + 1] }; i++; }
                            continue;
                        case "LIKE":
                            o.Add(W("ILIKE"));
                            // LIKE becomes ILIKE and so always matches without regard to case,
                            // while in SQL Server case sensitivity follows the collation. A string
                            // or parameter pattern with no ESCAPE of its own gets ESCAPE '', so a
                            // backslash in it is an ordinary character, as in T-SQL.
                            if (i + 1 < e && (t[i + 1].K == K.Str || t[i + 1].K == K.Param) && (i + 2 >= e || !t[i + 2].Is("ESCAPE")))
                            {
                                o.Add(t[++i]); o.Add(W("ESCAPE")); o.Add(new Tok(K.Str, ""));
                            }
                            continue;
                        case "WITH":
                            if (i + 1 < e && t[i + 1].Sym("("))
                            {
                                int c = Close(t, i + 1);
                                if (t.Skip(i + 2).Take(c - i - 2).All(x => x.Sym(",") || Hints.Contains(x.S))) { i = c; continue; }
                            }
                            break;
                        case "CROSS":
                        case "OUTER":
                            if (i + 2 < e && t[i + 1].Is("APPLY"))
                            {
                                bool outer = k.Is("OUTER");
                                o.AddRange(Lex(outer ? "LEFT JOIN LATERAL" : "CROSS JOIN LATERAL"));
                                int c = Close(t, i + 2);
                                o.Add(t[i + 2]); o.AddRange(Xf(t, i + 3, c)); o.Add(t[c]);
                                i = c;
                                if (i + 2 < e && t[i + 1].Is("AS")) { o.Add(t[i + 1]); o.Add(t[i + 2]); i += 2; }
                                if (outer) o.AddRange(Lex("ON TRUE"));
                                continue;
                            }
                            break;
                        case "SYS":
                            if (i + 2 < e && t[i + 1].Sym(".") && t[i + 2].IsName("databases"))
                            {
                                o.AddRange(Lex("(SELECT datname AS name, CAST(oid AS integer) AS database_id FROM pg_database)"));
                                i += 2;
                                if (i + 1 >= e || !t[i + 1].Is("AS")) o.AddRange(Lex("AS databases"));
                                continue;
                            }
                            break;
                    }
                }
                if (k.Sym("("))
                {
                    int c = Close(t, i);
                    o.Add(k); o.AddRange(Xf(t, i + 1, c)); o.Add(t[c]);
                    i = c;
                    continue;
                }
                if (k.K == K.Var)
                {
                    switch (k.U)
                    {
                        case "@@ROWCOUNT": o.Add(new Tok(K.Var, "@@rowcount")); break;
                        case "@@IDENTITY": o.Add(new Tok(K.Var, "@@identity")); break;
                        // @@TRANCOUNT is guessed from whether the transaction began before this
                        // statement, so it gives only 0 or 1 and never the nesting depth above 1
                        // that SQL Server reports.
                        case "@@TRANCOUNT": o.AddRange(Lex("CASE WHEN now() = statement_timestamp() THEN 0 ELSE 1 END")); break;
                        case "@@SPID": o.AddRange(Lex("pg_backend_pid()")); break;
                        // Any other @@ variable, @@VERSION among them, becomes this one fixed
                        // string, unlike SQL Server, where each variable has its own value and
                        // type.
                        default: o.Add(new Tok(K.Str, "Microsoft SQL Server 2012 (stand-in on PostgreSQL)")); break;
                    }
                    continue;
                }
                o.Add(k);
            }
            if (limit != null) { o.Add(W("LIMIT")); o.AddRange(limit); }
            return o;
        }

        static List<Tok> Arg(List<Tok> t, (int s, int e) a) => Xf(t, a.s, a.e);

        // Known T-SQL functions; false = leave as it is (PostgreSQL has it under the same name).
        static bool Func(string f, List<Tok> t, List<(int s, int e)> a, List<Tok> o)
        {
            void Add(string pg) => o.AddRange(Lex(pg));
            void Part(string datePart) => o.Add(new Tok(K.Str, DatePart(datePart)));
            switch (f)
            {
                case "ISNULL": Add("coalesce("); o.AddRange(Arg(t, a[0])); Add(","); o.AddRange(Arg(t, a[1])); Add(")"); return true;
                case "LEN": Add("length("); o.AddRange(Arg(t, a[0])); Add(")"); return true;
                case "DATALENGTH": Add("octet_length("); o.AddRange(Arg(t, a[0])); Add(")"); return true;
                case "CHARINDEX": Add("strpos("); o.AddRange(Arg(t, a[1])); Add(","); o.AddRange(Arg(t, a[0])); Add(")"); return true;
                // LOCALTIMESTAMP is the start time of the current transaction, so repeated calls
                // inside one transaction give the same value, unlike GETDATE and SYSDATETIME in
                // SQL Server, which give the current time.
                case "GETDATE": case "SYSDATETIME": Add("LOCALTIMESTAMP"); return true;
                case "GETUTCDATE": case "SYSUTCDATETIME": Add("(now() AT TIME ZONE 'UTC')"); return true;
                case "NEWID": Add("gen_random_uuid()"); return true;
                case "DB_NAME": Add("current_database()"); return true;
                // Both become @@identity, so SCOPE_IDENTITY loses its scope limit and
                // IDENT_CURRENT ignores its table argument, unlike SQL Server.
                case "SCOPE_IDENTITY": case "IDENT_CURRENT": o.Add(new Tok(K.Var, "@@identity")); return true;
                case "COUNT": Add("CAST(count("); o.AddRange(Xf(t, a[0].s, a[a.Count - 1].e)); Add(") AS integer)"); return true;
                case "COUNT_BIG": Add("count("); o.AddRange(Xf(t, a[0].s, a[a.Count - 1].e)); Add(")"); return true;
                case "SPACE": Add("repeat(' ',"); o.AddRange(Arg(t, a[0])); Add(")"); return true;
                case "REPLICATE": Add("repeat("); o.AddRange(Arg(t, a[0])); Add(","); o.AddRange(Arg(t, a[1])); Add(")"); return true;
                case "IIF":
                    Add("CASE WHEN"); o.AddRange(Arg(t, a[0])); Add("THEN"); o.AddRange(Arg(t, a[1]));
                    Add("ELSE"); o.AddRange(Arg(t, a[2])); Add("END"); return true;
                case "YEAR": case "MONTH": case "DAY":
                    Add("CAST(date_part("); Part(f); Add(","); o.AddRange(Arg(t, a[0])); Add(") AS integer)"); return true;
                case "DATEPART":
                    Add("CAST(date_part("); Part(t[a[0].s].S); Add(","); o.AddRange(Arg(t, a[1])); Add(")");
                    // PostgreSQL's dow counts Sunday as 0, so 1 is added to give Sunday as 1, as
                    // under SQL Server's default DATEFIRST of 7; a changed DATEFIRST is not
                    // followed.
                    Add(DatePart(t[a[0].s].S) == "dow" ? "+ 1 AS integer)" : "AS integer)"); return true;
                case "DATEADD":
                    Add("("); o.AddRange(Arg(t, a[2])); Add("+ ("); o.AddRange(Arg(t, a[1]));
                    Add(") * INTERVAL"); o.Add(new Tok(K.Str, "1 " + DatePart(t[a[0].s].S))); Add(")"); return true;
                case "DATEDIFF":
                {
                    var p = DatePart(t[a[0].s].S);
                    var x = Arg(t, a[1]);
                    var y = Arg(t, a[2]);
                    if (p == "year" || p == "month")
                    {
                        Add("CAST((date_part('year',"); o.AddRange(y); Add(") - date_part('year',"); o.AddRange(x); Add("))");
                        if (p == "month") { Add("* 12 + date_part('month',"); o.AddRange(y); Add(") - date_part('month',"); o.AddRange(x); Add(")"); }
                        Add("AS integer)");
                        return true;
                    }
                    if (p == "day") { Add("(CAST("); o.AddRange(y); Add("AS date) - CAST("); o.AddRange(x); Add("AS date))"); return true; }
                    // For hour, minute and second the elapsed seconds are divided by 3600, 60 or 1
                    // and floored, whereas SQL Server counts boundaries crossed: from 10:59 to
                    // 11:01 this gives 0 hours, but SQL Server gives 1. Other parts, such as week
                    // or quarter, fall through to a divisor of 1 and give elapsed seconds.
                    int div = p == "hour" ? 3600 : p == "minute" ? 60 : 1;
                    Add("CAST(floor(date_part('epoch', CAST("); o.AddRange(y); Add("AS timestamp) - CAST("); o.AddRange(x);
                    Add($"AS timestamp)) / {div}) AS integer)");
                    return true;
                }
                case "CAST": case "TRY_CAST":
                {
                    int d = 0, asAt = -1;
                    for (int i = a[0].s; i < a[0].e; i++)
                    {
                        if (t[i].Sym("(")) d++; else if (t[i].Sym(")")) d--;
                        else if (d == 0 && t[i].Is("AS")) asAt = i;
                    }
                    if (asAt < 0) return false;
                    Add("CAST("); o.AddRange(Xf(t, a[0].s, asAt)); Add("AS"); o.AddRange(MapType(t, asAt + 1, a[0].e)); Add(")");
                    return true;
                }
                case "CONVERT": case "TRY_CONVERT":
                    Add("CAST("); o.AddRange(Arg(t, a[1])); Add("AS"); o.AddRange(MapType(t, a[0].s, a[0].e)); Add(")");
                    return true;
                case "SERVERPROPERTY":
                {
                    string p = t[a[0].s].S.ToUpperInvariant();
                    // Each recognised property gets a fixed value and any other name gives NULL,
                    // whereas SQL Server reports the actual server's properties.
                    if (p == "ENGINEEDITION") Add("3");
                    else if (p == "PRODUCTVERSION") o.Add(new Tok(K.Str, "11.0.2100.60"));
                    else if (p == "EDITION") o.Add(new Tok(K.Str, "Enterprise Edition"));
                    else Add("NULL");
                    return true;
                }
            }
            return false;
        }

        static string DatePart(string p)
        {
            switch (p.ToLowerInvariant())
            {
                case "yy": case "yyyy": case "year": return "year";
                case "qq": case "q": case "quarter": return "quarter";
                case "mm": case "m": case "month": return "month";
                case "dy": case "y": case "dayofyear": return "doy";
                case "dd": case "d": case "day": return "day";
                case "wk": case "ww": case "week": return "week";
                case "dw": case "weekday": return "dow";
                case "hh": case "hour": return "hour";
                case "mi": case "n": case "minute": return "minute";
                case "ss": case "s": case "second": return "second";
                case "ms": case "millisecond": return "milliseconds";
                default: return p.ToLowerInvariant();
            }
        }

        /// <summary>Maps a T-SQL type (tokens s..e, e.g. nvarchar ( max )) to PostgreSQL.</summary>
        public static List<Tok> MapType(List<Tok> t, int s, int e)
        {
            string name = t[s].S.ToLowerInvariant();
            string arg = e - s >= 3 && t[s + 1].Sym("(") ? string.Join("", t.Skip(s + 2).Take(e - s - 3).Select(x => x.S)) : null;
            string pg;
            switch (name)
            {
                case "bit": case "tinyint": pg = "smallint"; break;
                case "money": case "smallmoney": pg = "numeric(19,4)"; break;
                case "datetime": pg = "timestamp(3)"; break;
                case "smalldatetime": pg = "timestamp(0)"; break;
                // The precision is capped at 6, PostgreSQL's maximum, while SQL Server allows 7,
                // so datetime2(7) becomes timestamp(6).
                case "datetime2": pg = arg == null ? "timestamp" : $"timestamp({Math.Min(6, int.Parse(arg))})"; break;
                case "datetimeoffset": pg = "timestamptz"; break;
                case "nvarchar": case "varchar": case "nchar": case "char":
                    // A missing length gives varchar(30) for the var types and char(1) for char
                    // and nchar in every context, whereas SQL Server uses 30 in CAST and CONVERT
                    // and 1 in definitions such as ALTER COLUMN, which also comes through here.
                    pg = arg == null ? (name.EndsWith("char") && !name.Contains("var") ? "char(1)" : "varchar(30)")
                        : arg.Equals("max", StringComparison.OrdinalIgnoreCase) ? "text" : (name.Contains("var") ? "varchar(" : "char(") + arg + ")";
                    break;
                case "ntext": case "text": case "xml": case "sql_variant": case "sysname": pg = "text"; break;
                case "varbinary": case "binary": case "image": case "rowversion": case "timestamp": pg = "bytea"; break;
                case "uniqueidentifier": pg = "uuid"; break;
                case "float": pg = "double precision"; break;
                default: return t.Skip(s).Take(e - s).ToList();
            }
            return Lex(pg);
        }

        // Result column names and T-SQL type hints from the select lists (the top-level one names the columns). A hint
        // comes from a CAST/CONVERT (or a CASE of them) to bit, tinyint, money or datetime, or from the item of a derived
        // table that a column reference names ([Project1].[C1] → the C1 of ( SELECT ... ) AS [Project1]).
        static void Analyze(List<Tok> t, Stmt st)
        {
            var depth = new int[t.Count];
            for (int i = 0, d = 0; i < t.Count; i++)
            {
                if (t[i].Sym(")")) d--;
                depth[i] = d;
                if (t[i].Sym("(")) d++;
            }
            var scopes = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            for (int i = t.Count - 1; i >= 0; i--)
            {
                if (!t[i].Is("SELECT")) continue;
                var names = new List<string>();
                var hints = new List<string>();
                var scope = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var (s, e0) in Items(t, depth, i))
                {
                    int e = e0;
                    string alias = null;
                    if (e - s >= 3 && t[e - 2].Is("AS")) { alias = t[e - 1].S; e -= 2; }
                    bool colRef = true;
                    for (int j = s; j < e; j++) colRef &= (j - s) % 2 == 0 ? t[j].K == K.Name || t[j].K == K.Word : t[j].Sym(".");
                    if (e > s && t[e - 1].Sym("*")) names = null;
                    string hint = null;
                    if (t[s].Is("CAST") || t[s].Is("CASE") || t[s].Is("CONVERT"))
                    {
                        for (int j = s; j < e - 1 && hint == null; j++)
                            if ((t[j].Is("AS") && HintTypes.Contains(t[j + 1].S)) || (t[j].Is("CONVERT") && j + 2 < e && HintTypes.Contains(t[j + 2].S)))
                                hint = (t[j].Is("AS") ? t[j + 1] : t[j + 2]).S.ToLowerInvariant();
                    }
                    else if (colRef && e - s == 3 && scopes.TryGetValue(t[s].S, out var inner)) inner.TryGetValue(t[e - 1].S, out hint);
                    names?.Add(alias ?? (colRef ? t[e - 1].S : null));
                    hints.Add(hint);
                    if (alias != null || colRef) scope[alias ?? t[e - 1].S] = hint;
                }
                if (depth[i] == 0) { st.Names = names; st.Hints = hints; }
                else if (i > 0 && t[i - 1].Sym("("))
                {
                    int c = Close(t, i - 1);
                    int a = c + 1 < t.Count && t[c + 1].Is("AS") ? c + 2 : c + 1;
                    if (a < t.Count && (t[a].K == K.Name || t[a].K == K.Word)) scopes[t[a].S] = scope;
                }
            }
        }

        static List<(int s, int e)> Items(List<Tok> t, int[] depth, int sel)
        {
            int d = depth[sel], j = sel + 1;
            if (j < t.Count && (t[j].Is("DISTINCT") || t[j].Is("ALL"))) j++;
            if (j < t.Count && t[j].Is("TOP")) j = t[j + 1].Sym("(") ? Close(t, j + 1) + 1 : j + 2;
            var r = new List<(int, int)>();
            int st = j;
            for (; j < t.Count; j++)
            {
                if (depth[j] < d || depth[j] == d && t[j].K == K.Word && ListEnd.Contains(t[j].S)) break;
                if (depth[j] == d && t[j].Sym(",")) { r.Add((st, j)); st = j + 1; }
            }
            if (j > st) r.Add((st, j));
            return r;
        }
    }
}

// Stand-in for the firm's SQL Server: runs the rewritten statements of one TDS connection on its own PostgreSQL
// connection (shared by all its MARS sessions, so they share its transaction), buffers each result and writes it as
// COLMETADATA/ROW/DONE tokens in the SQL Server type the column's declared type (or the T-SQL CAST) gives.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    class Backend : IDisposable
    {
        public static string PgBase;
        public static bool Trace;
        static readonly ConcurrentDictionary<string, List<Stmt>> Cache = new ConcurrentDictionary<string, List<Stmt>>();
        static readonly MethodInfo GetField = typeof(NpgsqlDataReader).GetMethod("GetField", BindingFlags.NonPublic | BindingFlags.Instance);
        static object Prop(object o, string name) => o.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        readonly NpgsqlConnection pg;
        Dictionary<(uint, short), string> domains;       // (table oid, attnum) → tsql_* domain of the column
        Dictionary<string, string> identities;           // table → its identity (or serial) column
        long rowCount;
        object identity = DBNull.Value;
        long descriptor;
        public bool InTransaction;

        public Backend(string database)
        {
            // An empty name or master opens PostgreSQL's postgres database. SQL Server would open
            // its own master database instead.
            if (string.IsNullOrEmpty(database) || database.Equals("master", StringComparison.OrdinalIgnoreCase)) database = "postgres";
            var csb = new NpgsqlConnectionStringBuilder(PgBase) { Database = database, Pooling = false, Enlist = false, IncludeErrorDetail = true };
            pg = new NpgsqlConnection(csb.ConnectionString);
            pg.Open();
            LoadCatalog();
        }

        public void Dispose() => pg.Dispose();

        void LoadCatalog()
        {
            domains = new Dictionary<(uint, short), string>();
            identities = new Dictionary<string, string>();
            using var cmd = new NpgsqlCommand(@"SELECT c.oid, a.attnum, t.typname, c.relname, a.attname,
                    a.attidentity <> '' OR coalesce(pg_get_expr(d.adbin, d.adrelid), '') LIKE 'nextval(%'
                FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid JOIN pg_namespace n ON n.oid = c.relnamespace
                JOIN pg_type t ON t.oid = a.atttypid LEFT JOIN pg_attrdef d ON d.adrelid = a.attrelid AND d.adnum = a.attnum
                WHERE n.nspname = 'public' AND c.relkind IN ('r', 'v', 'p', 'm') AND a.attnum > 0 AND NOT a.attisdropped
                  AND (t.typname LIKE 'tsql\_%' OR a.attidentity <> '' OR pg_get_expr(d.adbin, d.adrelid) LIKE 'nextval(%')", pg);
            using var r = cmd.ExecuteReader();
            while (r.Read())
            {
                if (r.GetString(2).StartsWith("tsql_")) domains[(r.GetFieldValue<uint>(0), r.GetInt16(1))] = r.GetString(2);
                if (r.GetBoolean(5)) identities[r.GetString(3)] = r.GetString(4);
            }
        }

        static PostgresException Error(string sqlState, string message) => new PostgresException(message, "ERROR", "ERROR", sqlState);

        /// <summary>Runs a T-SQL batch (a SQL batch request, or sp_executesql's statement with its parameters).</summary>
        public void Run(string tsql, Dictionary<string, (NpgsqlDbType type, object value)> pars, TdsWriter w, bool rpc)
        {
            byte done = rpc ? (byte)0xFF : (byte)0xFD;
            Stmt cur = null;
            try
            {
                var stmts = Cache.GetOrAdd(tsql, TSql.Translate);
                foreach (var st in stmts)
                {
                    cur = st;
                    if (st.Sql == null) continue;
                    var part = new TdsWriter(); // written whole or not at all, so an error leaves no half result
                    try
                    {
                        Execute(st, pars, part, done);
                    }
                    catch (Exception) when (pg.State != System.Data.ConnectionState.Open && !InTransaction)
                    {
                        // The connection was lost (e.g. setup-firm.sh dropped and made the database anew): reopen, retry once.
                        pg.Close();
                        pg.Open();
                        LoadCatalog();
                        part = new TdsWriter();
                        Execute(st, pars, part, done);
                    }
                    w.Bytes(part.ToArray());
                    if (st.Kind == "ALTER" || st.Kind == "CREATE" || st.Kind == "DROP") LoadCatalog();
                }
            }
            catch (Exception e)
            {
                Fail(e, w, tsql, cur?.Sql);
                w.Done(rpc ? (byte)0xFE : (byte)0xFD, TdsWriter.DoneError, 0, 0);
                return;
            }
            if (rpc) w.ReturnStatus(0);
            w.Done(rpc ? (byte)0xFE : (byte)0xFD, 0, 0, 0);
        }

        void Execute(Stmt st, Dictionary<string, (NpgsqlDbType type, object value)> pars, TdsWriter w, byte done)
        {
            string sql = st.Sql;
            // An INSERT returns the table's identity, which scope_identity() and @@IDENTITY then give.
            string idCol = null;
            if (st.InsertTable != null) identities.TryGetValue(st.InsertTable, out idCol);
            bool captureIdentity = idCol != null;
            if (captureIdentity) sql += $" RETURNING \"{idCol}\"";
            if (Trace) Console.Error.WriteLine($"T-SQL: {st.Tsql}\n   PG: {sql}");
            using var cmd = new NpgsqlCommand(sql, pg);
            foreach (var p in st.Params)
            {
                if (p == "@@rowcount") cmd.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Integer, Value = (int)rowCount });
                else if (p == "@@identity") cmd.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Bigint, Value = identity });
                else if (pars != null && pars.TryGetValue(p, out var v)) cmd.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = v.type, Value = v.value });
                else throw Error("42703", $"Must declare the scalar variable \"{p}\".");
            }
            List<object[]> rows = null;
            List<Col> cols = null;
            using (var rd = cmd.ExecuteReader())
            {
                if (rd.FieldCount > 0)
                {
                    rows = new List<object[]>();
                    while (rd.Read())
                    {
                        var row = new object[rd.FieldCount];
                        rd.GetValues(row);
                        rows.Add(row);
                    }
                    if (!captureIdentity) cols = Columns(rd, st, rows);
                }
                rd.Close();
                rowCount = rows != null && !captureIdentity ? rows.Count : Math.Max(0, rd.RecordsAffected);
            }
            if (captureIdentity)
            {
                rowCount = rows.Count;
                if (rows.Count > 0) identity = Convert.ToInt64(rows[rows.Count - 1][0]);
            }
            if (cols != null)
            {
                w.ColMetadata(cols);
                foreach (var row in rows) w.Row(cols, row);
            }
            int curCmd = st.Kind switch { "SELECT" => 0xC1, "INSERT" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, _ => 0 };
            bool counted = cols != null || curCmd != 0;
            w.Done(done, TdsWriter.DoneMore | (counted ? TdsWriter.DoneCount : 0), cols != null ? 0xC1 : curCmd, counted ? rowCount : 0);
        }

        List<Col> Columns(NpgsqlDataReader rd, Stmt st, List<object[]> rows)
        {
            var cols = new List<Col>();
            bool named = st?.Names != null && st.Names.Count == rd.FieldCount;
            for (int i = 0; i < rd.FieldCount; i++)
            {
                // The row description's table and column tell the column's declared type (a domain is sent as its base type).
                object f = GetField.Invoke(rd, new object[] { i });
                uint oid = (uint)Prop(f, "TypeOID"), table = (uint)Prop(f, "TableOID");
                short attnum = (short)Prop(f, "ColumnAttributeNumber");
                int typmod = (int)Prop(f, "TypeModifier");
                string hint = st?.Hints != null && st.Hints.Count == rd.FieldCount ? st.Hints[i] : null;
                if (hint == null && table != 0) domains.TryGetValue((table, attnum), out hint);
                var c = new Col { Name = (named ? st.Names[i] : null) ?? rd.GetName(i) };
                var values = rows.Select(r => r[i]).Where(v => v != null && !(v is DBNull)).ToList();
                bool integral = oid == 16 || oid == 20 || oid == 21 || oid == 23;
                switch (hint?.Replace("tsql_", "") is string h && (h.EndsWith("money") ? oid == 1700 : h.EndsWith("datetime") ? oid == 1114 : integral) ? h : null)
                {
                    case "bit": c.Type = TdsType.BitN; c.Len = 1; break;
                    case "tinyint": c.Type = TdsType.IntN; c.Len = 1; break;
                    case "money": case "smallmoney": c.Type = TdsType.DecimalN; c.Scale = 4; break;
                    // money and smallmoney go out as DECIMALN with scale 4 rather than SQL
                    // Server's MONEYN. smalldatetime is sent as the 8-byte datetime, not SQL
                    // Server's 4-byte form.
                    case "datetime": case "smalldatetime": c.Type = TdsType.DateTimeN; c.Len = 8; break;
                    default:
                        switch (oid)
                        {
                            case 16: c.Type = TdsType.BitN; c.Len = 1; break;
                            case 21: c.Type = TdsType.IntN; c.Len = 2; break;
                            case 23: c.Type = TdsType.IntN; c.Len = 4; break;
                            case 20: case 26: case 28: c.Type = TdsType.IntN; c.Len = 8; break;
                            case 700: c.Type = TdsType.FltN; c.Len = 4; break;
                            case 701: c.Type = TdsType.FltN; c.Len = 8; break;
                            case 1700:
                                c.Type = TdsType.DecimalN;
                                c.Scale = (byte)(typmod >= 4 ? (typmod - 4) & 0xFFFF : values.Count == 0 ? 0 : values.Max(TdsWriter.ScaleOf));
                                break;
                            case 1082: c.Type = TdsType.DateN; break;
                            case 1114: case 1184: c.Type = TdsType.DateTime2N; break;
                            case 1083: c.Type = TdsType.TimeN; break;
                            case 2950: c.Type = TdsType.Guid; c.Len = 16; break;
                            case 17:
                                c.Type = TdsType.BigVarBinary;
                                c.Len = values.All(v => ((byte[])v).Length <= 8000) ? 8000 : 0xFFFF;
                                break;
                            default:
                                c.Type = TdsType.NVarChar;
                                c.Len = values.All(v => TdsWriter.AsString(v).Length <= 4000) ? 8000 : 0xFFFF;
                                break;
                        }
                        break;
                }
                cols.Add(c);
            }
            return cols;
        }

        /// <summary>A procedure called by name: the PostgreSQL function of that name, its parameters by name.</summary>
        public void Proc(string name, List<(string name, bool output, NpgsqlDbType type, object value)> ps, TdsWriter w)
        {
            string fn = name.Split('.').Last().Trim('[', ']').ToLowerInvariant();
            string sql = $"SELECT * FROM \"{fn}\"(" + string.Join(", ", ps.Select((p, i) => $"\"{p.name.TrimStart('@').ToLowerInvariant()}\" => ${i + 1}")) + ")";
            try
            {
                if (Trace) Console.Error.WriteLine($" PROC: {name}\n   PG: {sql}");
                using var cmd = new NpgsqlCommand(sql, pg);
                foreach (var p in ps) cmd.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = p.type, Value = p.value });
                using var rd = cmd.ExecuteReader();
                var rows = new List<object[]>();
                while (rd.Read()) { var row = new object[rd.FieldCount]; rd.GetValues(row); rows.Add(row); }
                if (!(rd.FieldCount == 1 && rd.GetDataTypeName(0) == "void"))
                {
                    var cols = Columns(rd, null, rows);
                    w.ColMetadata(cols);
                    foreach (var row in rows) w.Row(cols, row);
                    w.Done(0xFF, TdsWriter.DoneMore | TdsWriter.DoneCount, 0xC1, rows.Count);
                }
            }
            catch (Exception e)
            {
                Fail(e, w, name, sql);
                w.Done(0xFE, TdsWriter.DoneError, 0, 0);
                return;
            }
            w.ReturnStatus(0);
            w.Done(0xFE, 0, 0, 0);
        }

        void Fail(Exception e, TdsWriter w, string tsql, string sql)
        {
            Console.Error.WriteLine($"ERROR {(e is PostgresException ? e.Message : e.ToString())}\n  T-SQL: {tsql}\n  PG: {sql}");
            var pe = e as PostgresException;
            // Only these SQLSTATE codes get the number SQL Server uses for that kind of failure.
            // Every other failure is reported as 50000, where SQL Server would raise its own
            // specific number.
            int number = pe?.SqlState switch
            {
                "23505" => 2627, "23503" => 547, "23502" => 515, "40P01" => 1205, "42P01" => 208, "42703" => 207,
                "42883" => 195, "22001" => 8152, "57014" => 3617, _ => 50000
            };
            string text = pe == null ? e.Message : pe.MessageText + (pe.Detail != null ? " " + pe.Detail : "");
            // Every error is sent with severity 16. SQL Server gives some errors another class,
            // such as 13 for the deadlock error 1205.
            w.Message(true, number, 16, text);
        }

        /// <summary>A transaction-manager request: 5 begin, 7 commit, 8 rollback, 9 save (MS-TDS 2.2.6.9).</summary>
        public void Transaction(TdsReader r, TdsWriter w)
        {
            int type = r.U16();
            try
            {
                switch (type)
                {
                    case 5: Begin(r.U8(), w); break;
                    case 7: case 8:
                    {
                        string name = r.Chars(r.U8());
                        bool begin = r.More && (r.U8() & 1) != 0;
                        if (type == 8 && name.Length > 0) { Exec($"ROLLBACK TO SAVEPOINT \"{name}\""); break; }
                        Exec(type == 7 ? "COMMIT" : "ROLLBACK");
                        InTransaction = false;
                        w.EnvChangeBytes(type == 7 ? 9 : 10, new byte[0], BitConverter.GetBytes(descriptor));
                        if (begin) Begin(r.U8(), w);
                        break;
                    }
                    case 9: Exec($"SAVEPOINT \"{r.Chars(r.U8())}\""); break;
                    // Other requests, such as promoting a transaction or the
                    // distributed-transaction ones, end in an error here, whereas SQL Server
                    // serves them.
                    default: throw new NotSupportedException($"transaction request {type} is not supported");
                }
            }
            catch (Exception e)
            {
                Fail(e, w, "transaction request " + type, null);
                w.Done(0xFD, TdsWriter.DoneError, 0, 0);
                return;
            }
            w.Done(0xFD, 0, 0, 0);
        }

        void Begin(int isolation, TdsWriter w)
        {
            // TDS level 0 asks for no change of isolation level, but here it starts READ
            // COMMITTED. Level 5, snapshot in TDS, runs as PostgreSQL REPEATABLE READ.
            string level = isolation switch { 1 => "READ UNCOMMITTED", 3 => "REPEATABLE READ", 4 => "SERIALIZABLE", 5 => "REPEATABLE READ", _ => "READ COMMITTED" };
            Exec("BEGIN ISOLATION LEVEL " + level);
            InTransaction = true;
            w.EnvChangeBytes(8, BitConverter.GetBytes(++descriptor), new byte[0]);
        }

        public void Rollback() { if (InTransaction) { Exec("ROLLBACK"); InTransaction = false; } }

        void Exec(string sql)
        {
            if (Trace) Console.Error.WriteLine("   PG: " + sql);
            using var cmd = new NpgsqlCommand(sql, pg);
            cmd.ExecuteNonQuery();
        }
    }
}

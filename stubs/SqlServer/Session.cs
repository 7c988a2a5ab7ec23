// One client connection of the SQL Server stand-in: TDS requests in, MariaDB calls out.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MySqlConnector;

namespace CapSqlServerStub
{
    sealed class RpcParam
    {
        public string Name;      // as sent ("@X"), echoed back in RETURNVALUE
        public byte Status;      // 0x01: output (by reference)
        public ColType Type;
        public object Value;
        public bool IsOutput => (Status & 1) != 0;
    }

    sealed class OutCol
    {
        public string Name;
        public ColType Type;
        public int Flags;
    }

    sealed class Session
    {
        const byte DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
        const int MORE = 0x01, ERROR = 0x02, COUNT = 0x10, ATTN = 0x20;
        const int CMD_SELECT = 0xC1, CMD_INSERT = 0xC3, CMD_DELETE = 0xC4, CMD_UPDATE = 0xC5;

        static int s_nextId;
        static long s_nextTx;
        readonly int _id = Interlocked.Increment(ref s_nextId);
        readonly TcpClient _client;
        readonly PacketStream _ps;
        MySqlConnection _db;
        string _user, _database;
        bool _inTx, _fmtOnly;
        long _txId;
        string _bulkTable;
        bool _bulkKeepNulls, _bulkCheck;

        public Session(TcpClient client)
        {
            _client = client;
            _client.NoDelay = true;
            _ps = new PacketStream(client.GetStream());
        }

        void Log(string msg) => Program.Log($"[{_id}] {msg}");

        public void Run()
        {
            try
            {
                while (_ps.ReadMessage(out byte type, out byte status, out byte[] payload))
                {
                    // A reset request here only clears FMTONLY and rolls back an open transaction.
                    // SQL Server's connection reset also restores SET options and drops temporary
                    // tables, which this stub leaves as they are in the MariaDB session.
                    if ((status & 0x18) != 0 && _db != null) ResetSession();
                    switch (type)
                    {
                        case 0x12: Prelogin(); break;
                        case 0x10: if (!Login(payload)) return; break;
                        case 0x01: Batch(payload); break;
                        case 0x03: Rpc(payload); break;
                        case 0x0E: TransactionRequest(payload); break;
                        case 0x07: BulkLoad(payload); break;
                        // Requests are handled one at a time, so an attention is read only after
                        // the reply to the request it was meant to cancel. It is then answered
                        // with a DONE of its own carrying ATTN.
                        case 0x06: { var w = new TdsWriter(); Done(w, DONE, ATTN, 0, 0); Send(w); break; }
                        default:
                            {
                                var w = new TdsWriter();
                                Error(w, 50000, 16, $"TDS message type {type} is not supported by the stand-in.");
                                Done(w, DONE, ERROR, 0, 0); Send(w);
                                break;
                            }
                    }
                }
            }
            catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException || e is SocketException) { }
            catch (Exception e) { Log("connection failed: " + e); }
            finally
            {
                try { _db?.Dispose(); } catch { }
                try { _client.Dispose(); } catch { }
            }
        }

        void Send(TdsWriter w)
        {
            var data = w.ToArray();
            if (Program.Trace) Log($"  <- {data.Length} bytes: {BitConverter.ToString(data, 0, Math.Min(data.Length, 600))}");
            _ps.WriteMessage(0x04, data);
            if (_db != null && _db.State != ConnectionState.Open)
            {
                // MariaDB went away: end this connection too, so that SqlClient's pool drops it
                Log("MariaDB connection lost; closing");
                _client.Close();
            }
        }

        // ------------------------------------------------------------------ tokens

        static void Done(TdsWriter w, byte token, int status, int curCmd, long count)
        {
            w.U8(token); w.U16(status); w.U16(curCmd); w.U64((ulong)Math.Max(0, count));
        }

        void Error(TdsWriter w, int number, int cls, string msg, string proc = "", byte token = 0xAA)
        {
            var b = new TdsWriter();
            // Every message sent here has state 1, server name CAPSQL and line number 1. SQL
            // Server reports the real state, its instance name and the line of the statement.
            b.I32(number); b.U8(1); b.U8(cls); b.UsVarChar(msg); b.BVarChar("CAPSQL"); b.BVarChar(proc); b.I32(1);
            w.U8(token); w.U16(b.Length); w.Append(b);
        }

        static void EnvChange(TdsWriter w, int type, byte[] newV, byte[] oldV)
        {
            w.U8(0xE3); w.U16(3 + newV.Length + oldV.Length); w.U8(type);
            w.U8(newV.Length); w.Bytes(newV); w.U8(oldV.Length); w.Bytes(oldV);
        }

        static void EnvChange(TdsWriter w, int type, string newV, string oldV)
        {
            var b = new TdsWriter();
            b.U8(type); b.BVarChar(newV); b.BVarChar(oldV);
            w.U8(0xE3); w.U16(b.Length); w.Append(b);
        }

        static void ColMetadata(TdsWriter w, IList<OutCol> cols)
        {
            w.U8(0x81); w.U16(cols.Count);
            foreach (var c in cols)
            {
                // SqlClient reads a NOT NULL int/bit/float/datetime column by its fixed-length type
                c.Type.Fixed = (c.Flags & 1) == 0 && c.Type.FixedCode != 0;
                w.U32(0); w.U16(c.Flags);
                c.Type.WriteTypeInfo(w);
                w.BVarChar(c.Name);
            }
        }

        static void Row(TdsWriter w, IList<OutCol> cols, object[] vals)
        {
            w.U8(0xD1);
            for (int i = 0; i < cols.Count; i++) cols[i].Type.WriteValue(w, vals[i]);
        }

        // ------------------------------------------------------------------ login

        void Prelogin()
        {
            // options: VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS; then terminator
            var opts = new (byte Id, byte[] Data)[]
            {
                (0, new byte[] { 11, 0, 0x0C, 0x38, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }),
                (3, Array.Empty<byte>()), (4, new byte[] { 0 })
            };
            var w = new TdsWriter();
            // ENCRYPTION 2 tells the client that encryption is not supported, so LOGIN7 and all
            // later traffic travel unencrypted. SQL Server with encryption off still answers 0 and
            // encrypts at least the login. MARS is reported as off.
            int off = opts.Length * 5 + 1;
            foreach (var o in opts)
            {
                w.U8(o.Id); w.U8(off >> 8); w.U8(off & 0xFF); w.U8(o.Data.Length >> 8); w.U8(o.Data.Length & 0xFF);
                off += o.Data.Length;
            }
            w.U8(0xFF);
            foreach (var o in opts) w.Bytes(o.Data);
            Send(w);
        }

        bool Login(byte[] p)
        {
            int packetSize = (int)BitConverter.ToUInt32(p, 8);
            string Field(int at)
            {
                int off = BitConverter.ToUInt16(p, at), len = BitConverter.ToUInt16(p, at + 2);
                return len == 0 ? "" : Encoding.Unicode.GetString(p, off, len * 2);
            }
            _user = Field(40);
            int pOff = BitConverter.ToUInt16(p, 44), pLen = BitConverter.ToUInt16(p, 46);
            var pw = new byte[pLen * 2];
            for (int i = 0; i < pw.Length; i++)
            {
                int x = p[pOff + i] ^ 0xA5;
                pw[i] = (byte)(((x & 0x0F) << 4) | ((x & 0xF0) >> 4));
            }
            string password = Encoding.Unicode.GetString(pw);
            _database = Field(68);
            // An empty database field falls back to master here, where SQL Server would use the
            // login's default database.
            if (string.IsNullOrEmpty(_database)) _database = "master";

            var w = new TdsWriter();
            try
            {
                _db = new MySqlConnection(Program.MariaDbConnectionString(_user, password, _database));
                _db.Open();
                using (var cmd = new MySqlCommand(
                    "SET SESSION sql_mode = CONCAT(@@SESSION.sql_mode, ',PIPES_AS_CONCAT'), SESSION tx_isolation = 'READ-COMMITTED'", _db))
                    cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log($"login refused for '{_user}' to '{_database}': {e.Message}");
                // SQL Server's 18456 message gives no reason, but this one carries MariaDB's own
                // error text.
                Error(w, 18456, 14, $"Login failed for user '{_user}'. ({e.Message})");
                Done(w, DONE, ERROR, 0, 0);
                Send(w);
                return false;
            }
            if (packetSize < 512 || packetSize > 32767) packetSize = 4096;
            EnvChange(w, 1, _database, "master");
            Error(w, 5701, 0, $"Changed database context to '{_database}'.", token: 0xAB);
            EnvChange(w, 7, ColType.DefaultCollation, Array.Empty<byte>());
            EnvChange(w, 2, "us_english", "");
            // LOGINACK: interface 1, TDS 7.4, program name, version 11.0.3128
            var ack = new TdsWriter();
            ack.U8(1); ack.U8(0x74); ack.U8(0x00); ack.U8(0x00); ack.U8(0x04);
            ack.BVarChar("Microsoft SQL Server"); ack.U8(11); ack.U8(0); ack.U8(0x0C); ack.U8(0x38);
            w.U8(0xAD); w.U16(ack.Length); w.Append(ack);
            EnvChange(w, 4, packetSize.ToString(), "4096");
            Done(w, DONE, 0, 0, 0);
            Send(w);
            _ps.PacketSize = packetSize;
            Log($"login '{_user}' database '{_database}'");
            return true;
        }

        void ResetSession()
        {
            _fmtOnly = false;
            if (_inTx) { Exec("ROLLBACK"); _inTx = false; }
        }

        /// <summary>While a MariaDB command runs, the client sends nothing but an attention (cancel):
        /// if one arrives, the command is cancelled; the attention itself is answered after the reply.</summary>
        IDisposable WatchAttention(MySqlCommand cmd) =>
            new Timer(_ => { try { if (_client.Client.Poll(0, SelectMode.SelectRead)) cmd.Cancel(); } catch { } }, null, 250, 250);

        void Exec(string sql)
        {
            using var cmd = new MySqlCommand(sql, _db);
            cmd.ExecuteNonQuery();
        }

        // ------------------------------------------------------------------ errors

        /// <summary>MariaDB error -> SQL Server error number (what the data layer reads).</summary>
        static int MapNumber(MySqlException e)
        {
            int n = e.Number;
            switch (n)
            {
                case 1062: return 2627;            // duplicate key
                case 1451: case 1452: case 1216: case 1217: return 547;   // foreign key
                case 1305: return 2812;            // procedure does not exist
                case 1644: return 50000;           // SIGNAL without a number
            }
            if ((n >= 1000 && n < 2000) || (n >= 3000 && n < 5000) || n <= 0) return 50000;
            return n;                              // a procedure's own SIGNAL .. MYSQL_ERRNO = n
        }

        void SqlError(TdsWriter w, Exception e, string sql, string proc = "")
        {
            if (e is MySqlException me)
            {
                int num = MapNumber(me);
                string msg = me.Number == 1305 && proc != "" ? $"Could not find stored procedure '{proc}'. ({me.Message})" : me.Message;
                Log($"error {me.Number} -> {num}: {me.Message}   in: {Shorten(sql)}");
                // SQL errors always go out at severity 16 with MariaDB's message text. A mapped
                // 2627 or 547 therefore keeps MariaDB's wording rather than SQL Server's.
                Error(w, num, 16, msg, proc);
            }
            else
            {
                Log($"error: {e}   in: {Shorten(sql)}");
                Error(w, 50000, 16, e.Message, proc);
            }
        }

        static string Shorten(string s) => s == null ? "" : s.Length > 400 ? s.Substring(0, 400) + "..." : s;

        // ------------------------------------------------------------------ result sets

        static OutCol Column(DbColumn c, List<object[]> rows, int i)
        {
            var t = c.DataType;
            var pt = c is MySqlDbColumn mc ? mc.ProviderType : MySqlDbType.VarChar;
            bool computed = string.IsNullOrEmpty(c.BaseColumnName);
            var vals = rows.Select(r => r[i]).Where(v => v != null && !(v is DBNull));
            ColType ct;
            if (t == typeof(bool)) ct = ColType.Bit();
            else if (pt == MySqlDbType.Bit) ct = c.ColumnSize == 1 ? ColType.Bit() : ColType.Int(8);
            else if (t == typeof(sbyte)) ct = vals.Any(v => Convert.ToInt32(v) < 0) ? ColType.Int(2) : ColType.Int(1);
            else if (t == typeof(byte)) ct = ColType.Int(1);
            else if (t == typeof(short)) ct = ColType.Int(2);
            else if (t == typeof(ushort) || t == typeof(int)) ct = ColType.Int(4);
            else if (t == typeof(uint)) ct = ColType.Int(8);
            else if (t == typeof(long) || t == typeof(ulong))
            {
                // SQL Server types COUNT(*), MAX(x)+1 and the like as int: so does the stand-in,
                // for computed columns whose values fit
                bool fitsInt = vals.All(v => { var d = Convert.ToDecimal(v); return d >= int.MinValue && d <= int.MaxValue; });
                bool fitsLong = vals.All(v => Convert.ToDecimal(v) <= long.MaxValue);
                ct = computed && fitsInt ? ColType.Int(4) : fitsLong ? ColType.Int(8) : ColType.Decimal(20, 0);
            }
            else if (t == typeof(decimal))
            {
                int scale = c.NumericScale ?? vals.Select(v => (int)((decimal.GetBits((decimal)v)[3] >> 16) & 0xFF)).DefaultIfEmpty(0).Max();
                int prec = c.NumericPrecision ?? 38;
                int intDigits = vals.Select(v => Math.Truncate(Math.Abs((decimal)v)).ToString(System.Globalization.CultureInfo.InvariantCulture).TrimStart('0').Length).DefaultIfEmpty(0).Max();
                if (prec > 38) { prec = 38; scale = Math.Min(scale, 38 - Math.Max(intDigits, 20)); }
                if (prec - scale < intDigits) prec = Math.Min(38, intDigits + scale);
                ct = ColType.Decimal(prec, scale);
            }
            else if (t == typeof(double)) ct = ColType.Float(8);
            else if (t == typeof(float)) ct = ColType.Float(4);
            else if (t == typeof(DateTime) || t == typeof(DateTimeOffset)) ct = ColType.DateTime();
            else if (t == typeof(byte[]))
            {
                long max = Math.Max(c.ColumnSize ?? 0, vals.Select(v => (long)((byte[])v).Length).DefaultIfEmpty(0).Max());
                ct = ColType.VarBinary(max);
            }
            else
            {
                long max = Math.Max(c.ColumnSize ?? 0, vals.Select(v => (long)(ColType.ToText(v)?.Length ?? 0)).DefaultIfEmpty(0).Max());
                ct = ColType.NVarChar(Math.Max(1, max));
            }
            bool notNull = c.AllowDBNull == false && rows.All(r => !ct.SendsNull(r[i]));
            int flags = (notNull ? 0 : 0x01) | 0x08 | (c.IsAutoIncrement == true ? 0x10 : 0);
            return new OutCol { Name = c.ColumnName, Type = ct, Flags = flags };
        }

        /// <summary>Sends every result set of the reader; returns MariaDB's affected-rows count.</summary>
        int SendResults(TdsWriter w, MySqlDataReader r, byte doneToken, out bool any)
        {
            any = false;
            do
            {
                if (r.FieldCount == 0) continue;
                any = true;
                var schema = r.GetColumnSchema();
                // All rows of a result set are read into memory before anything is sent, because
                // each column's TDS type is chosen from the values themselves. For example, a
                // COUNT(*) that MariaDB returns as bigint goes out as int when every value fits.
                // SQL Server streams rows whose types the query fixes.
                var rows = new List<object[]>();
                while (r.Read())
                {
                    var vals = new object[r.FieldCount];
                    for (int i = 0; i < vals.Length; i++) vals[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                    rows.Add(vals);
                }
                var cols = schema.Select((c, i) => Column(c, rows, i)).ToList();
                var rs = new TdsWriter();   // whole, or not at all
                ColMetadata(rs, cols);
                foreach (var row in rows) Row(rs, cols, row);
                Done(rs, doneToken, MORE | COUNT, CMD_SELECT, rows.Count);
                w.Append(rs);
            } while (r.NextResult());
            return r.RecordsAffected;
        }

        void SendTable(TdsWriter w, byte doneToken, List<OutCol> cols, List<object[]> rows)
        {
            ColMetadata(w, cols);
            foreach (var row in rows) Row(w, cols, row);
            Done(w, doneToken, MORE | COUNT, CMD_SELECT, rows.Count);
        }

        // ------------------------------------------------------------------ SQL batches

        void Batch(byte[] payload)
        {
            var r = new TdsReader(payload);
            r.SkipAllHeaders();
            string text = Encoding.Unicode.GetString(payload, r.Pos, payload.Length - r.Pos);
            if (Program.Trace) Log("batch: " + Shorten(text));
            var w = new TdsWriter();
            bool ok = text.TrimStart().StartsWith("insert bulk", StringComparison.OrdinalIgnoreCase)
                ? InsertBulk(w, text)
                : RunText(w, text, null, DONE);
            Done(w, DONE, ok ? 0 : ERROR, 0, 0);
            Send(w);
        }

        /// <summary>Runs T-SQL text statement by statement; stops at the first error (written to w).</summary>
        bool RunText(TdsWriter w, string text, List<RpcParam> ps, byte doneToken)
        {
            var names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            ps = ps == null ? new List<RpcParam>() : new List<RpcParam>(ps);   // DECLAREd variables join these
            foreach (var p in ps) if (!string.IsNullOrEmpty(p.Name)) names[p.Name.StartsWith("@") ? p.Name : "@" + p.Name] = p.Name.StartsWith("@") ? p.Name : "@" + p.Name;
            List<Stmt> stmts;
            try { stmts = SqlText.Split(SqlText.Tokenize(text)); }
            catch (Exception e) { SqlError(w, e, text); return false; }
            foreach (var st in stmts)
                if (!RunStmt(w, st, ps, names, doneToken)) return false;
            return true;
        }

        bool RunStmt(TdsWriter w, Stmt st, List<RpcParam> ps, Dictionary<string, string> names, byte doneToken)
        {
            string first = st.FirstWord;
            var t = st.Toks;
            string sql = null;
            try
            {
                if (first == "SET" && t.Count > 1 && !(t[1].Kind == TokKind.Word && t[1].Text.StartsWith("@")))
                {
                    // session options (NOCOUNT, ANSI_*, FMTONLY, ...): only FMTONLY matters here
                    if (t[1].Is("FMTONLY")) _fmtOnly = t.Count > 2 && t[2].Is("ON");
                    // SET options other than FMTONLY are accepted and ignored. SET NOCOUNT ON
                    // still leaves row counts in later DONE tokens, and XACT_ABORT has no effect.
                    Done(w, doneToken, MORE, 0, 0);
                    return true;
                }
                if (first == "SELECT" && t.Count == 2 && t[1].Kind == TokKind.Word && t[1].Text.Equals("@@TRANCOUNT", StringComparison.OrdinalIgnoreCase))
                {
                    // @@TRANCOUNT is answered only for the exact statement SELECT @@TRANCOUNT, and
                    // only as 0 or 1. SQL Server counts nested BEGIN TRAN levels.
                    SendTable(w, doneToken, new List<OutCol> { new OutCol { Name = "", Type = ColType.Int(4), Flags = 1 } },
                        new List<object[]> { new object[] { _inTx ? 1 : 0 } });
                    return true;
                }
                if (st.IfCond != null && RunHere(st))
                {
                    sql = "SELECT CASE WHEN " + SqlText.Translate(new Stmt { Toks = st.IfCond }, names) + " THEN 1 ELSE 0 END";
                    var branch = Convert.ToInt32(Scalar(sql, ps)) == 1 ? st.Then : st.Else;
                    if (branch != null) return RunStmt(w, branch, ps, names, doneToken);
                    Done(w, doneToken, MORE, 0, 0);
                    return true;
                }
                bool isVar = t.Count > 2 && t[1].Kind == TokKind.Word && t[1].Text.StartsWith("@") && !t[1].Text.StartsWith("@@");
                if (isVar && (first == "DECLARE" && !t[2].Is("TABLE") && !t[2].Is("CURSOR") || first == "SET" && t[2].IsOp("=") && names.ContainsKey(t[1].Text)))
                {
                    // DECLARE @v type [= expr], ... / SET @v = expr: MariaDB works the value out; the batch binds it as a parameter
                    foreach (var (a, b) in first == "SET" ? new List<(int, int)> { (1, t.Count) } : SqlText.Args(t, 1, t.Count))
                    {
                        string name = t[a].Text;
                        var p = ps.FirstOrDefault(x => name.Equals(x.Name != null && x.Name.StartsWith("@") ? x.Name : "@" + x.Name, StringComparison.OrdinalIgnoreCase));
                        if (p == null) { ps.Add(p = new RpcParam { Name = name }); names[name] = name; }
                        if (first == "DECLARE")
                        {
                            bool text = a + 1 < b && new[] { "varchar", "nvarchar", "char", "nchar", "text", "ntext", "sysname" }.Contains(t[a + 1].Text.ToLowerInvariant());
                            p.Type = text ? ColType.NVarChar(0) : null;
                            p.Value = null;
                        }
                        int eq = t.FindIndex(a, b - a, x => x.IsOp("="));
                        if (eq < 0) continue;
                        if (p.Type?.Coll != null) SqlText.MarkConcat(t, eq + 1, b);   // a string: '+' joins
                        sql = "SELECT " + SqlText.Translate(new Stmt { Toks = t.GetRange(eq + 1, b - eq - 1) }, names);
                        p.Value = Scalar(sql, ps);
                    }
                    Done(w, doneToken, MORE, 0, 0);
                    return true;
                }
                if (first == "RAISERROR" && t.Count > 2 && t[1].IsOp("("))
                {
                    var a = SqlText.Args(t, 2, t.FindLastIndex(x => x.IsOp(")")));
                    sql = "SELECT " + SqlText.Translate(new Stmt { Toks = t.GetRange(a[0].Item1, a[0].Item2 - a[0].Item1) }, names);
                    string msg = Convert.ToString(Scalar(sql, ps));
                    // Only RAISERROR's first argument is evaluated, with no further arguments put
                    // into its placeholders, and the number is always 50000. A severity above 10
                    // ends the batch here, whereas SQL Server goes on with the next statement.
                    int cls = a.Count > 1 && int.TryParse(t[a[1].Item1].Text, out int c) ? c : 16;
                    Log($"raiserror {cls}: {msg}");
                    Error(w, 50000, cls, msg, "", cls > 10 ? (byte)0xAA : (byte)0xAB);
                    if (cls > 10) return false;
                    Done(w, doneToken, MORE, 0, 0);
                    return true;
                }
                if ((first == "EXEC" || first == "EXECUTE") && t.Count > 1)
                {
                    int j = 1;
                    var nameSb = new StringBuilder();
                    while (j < t.Count && (t[j].IsOp(".") || t[j].IsName && (j == 1 || t[j - 1].IsOp("."))))
                    { nameSb.Append(t[j].IsOp(".") ? "." : "[" + t[j].Text + "]"); j++; }
                    string proc = SqlText.ObjectName(nameSb.ToString()).Name;
                    if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && j < t.Count)
                    {
                        // EXEC sp_executesql @stmt [, N'@a int, ..', [@a =] value, ..]: the text runs here as a batch of its own
                        var a = SqlText.Args(t, j, t.Count);
                        object Eval(int x, int y) => Scalar(sql = "SELECT " + SqlText.Translate(new Stmt { Toks = t.GetRange(x, y - x) }, names), ps);
                        var declared = a.Count < 2 ? new List<string>() : SqlText.Tokenize(Convert.ToString(Eval(a[1].Item1, a[1].Item2)))
                            .Where(x => x.Kind == TokKind.Word && x.Text.StartsWith("@")).Select(x => x.Text).ToList();
                        var inner = new List<RpcParam>();
                        for (int k = 2; k < a.Count; k++)
                        {
                            var (x, y) = a[k];
                            bool named = y - x > 2 && t[x + 1].IsOp("=");
                            inner.Add(new RpcParam { Name = named ? t[x].Text : declared[k - 2], Value = Eval(named ? x + 2 : x, y) });
                        }
                        return RunText(w, Convert.ToString(Eval(a[0].Item1, a[0].Item2)), inner, doneToken);
                    }
                    if (proc.StartsWith("sp_tablecollations", StringComparison.OrdinalIgnoreCase))
                        return TableCollations(w, doneToken, j < t.Count && t[j].Kind == TokKind.Str ? t[j].Text : "");
                    var rest = new Stmt { Toks = t.GetRange(j, t.Count - j) };
                    sql = "CALL " + SqlText.Translate(new Stmt { Toks = t.GetRange(1, j - 1) }) + "(" + SqlText.Translate(rest, names) + ")";
                }
                else if ((first == "BEGIN" || first == "COMMIT" || first == "ROLLBACK") && t.Count >= 1 &&
                         (t.Count == 1 || t[1].Is("TRAN") || t[1].Is("TRANSACTION")))
                {
                    // BEGIN, COMMIT and ROLLBACK TRAN inside a batch go straight to MariaDB
                    // without setting _inTx or sending ENVCHANGE tokens. A second START
                    // TRANSACTION commits the open transaction instead of nesting as in SQL
                    // Server.
                    sql = first == "BEGIN" ? "START TRANSACTION" : first;
                }
                else
                {
                    sql = SqlText.Translate(st, names);
                    // With FMTONLY on, only SELECTs are cut to zero rows; other statements still
                    // run, while SQL Server executes none of them.
                    if (_fmtOnly && first == "SELECT") sql += " LIMIT 0";
                }
                if (Program.Trace) Log("  -> " + Shorten(sql));
                using var cmd = new MySqlCommand(sql, _db);
                Bind(cmd, ps);
                int affected;
                bool any;
                using (WatchAttention(cmd))
                using (var r = cmd.ExecuteReader())
                    affected = SendResults(w, r, doneToken, out any);
                if (!any)
                {
                    int cmdCode = first switch { "INSERT" => CMD_INSERT, "UPDATE" => CMD_UPDATE, "DELETE" => CMD_DELETE, _ => 0 };
                    Done(w, doneToken, MORE | COUNT, cmdCode == 0 ? CMD_INSERT : cmdCode, affected < 0 ? 0 : affected);
                }
                return true;
            }
            catch (Exception e)
            {
                SqlError(w, e, sql ?? string.Join(" ", t.Select(x => x.ToString())));
                return false;
            }
        }

        static void Bind(MySqlCommand cmd, List<RpcParam> ps)
        {
            if (ps != null)
                foreach (var p in ps)
                    if (!string.IsNullOrEmpty(p.Name)) cmd.Parameters.AddWithValue(p.Name.StartsWith("@") ? p.Name : "@" + p.Name, p.Value ?? DBNull.Value);
        }

        /// <summary>The one value of a SELECT (NULL for none).</summary>
        object Scalar(string sql, List<RpcParam> ps)
        {
            if (Program.Trace) Log("  -> " + Shorten(sql));
            using var cmd = new MySqlCommand(sql, _db);
            Bind(cmd, ps);
            var v = cmd.ExecuteScalar();
            return v is DBNull ? null : v;
        }

        /// <summary>Statements the stand-in runs itself rather than MariaDB: DECLARE, RAISERROR, EXEC sp_executesql, an IF around one.</summary>
        static bool RunHere(Stmt s) => s != null && (s.IfCond != null ? RunHere(s.Then) || RunHere(s.Else) :
            s.FirstWord is "DECLARE" or "RAISERROR" || s.FirstWord is "EXEC" or "EXECUTE" && s.Toks.Any(x => x.Is("sp_executesql")));

        /// <summary>sp_tablecollations_100 for SqlBulkCopy: colid, name, tds_collation_100, collation_name.</summary>
        bool TableCollations(TdsWriter w, byte doneToken, string objectName)
        {
            string table = SqlText.LastName(objectName);
            var rows = new List<object[]>();
            using (var cmd = new MySqlCommand("SELECT ORDINAL_POSITION, COLUMN_NAME FROM information_schema.COLUMNS " +
                                              "WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @t ORDER BY ORDINAL_POSITION", _db))
            {
                cmd.Parameters.AddWithValue("@t", table);
                using var r = cmd.ExecuteReader();
                while (r.Read()) rows.Add(new object[] { Convert.ToInt32(r.GetValue(0)), r.GetString(1), null, null });
            }
            var cols = new List<OutCol>
            {
                new OutCol { Name = "colid", Type = ColType.Int(4) },
                new OutCol { Name = "name", Type = ColType.NVarChar(128), Flags = 1 },
                new OutCol { Name = "tds_collation_100", Type = ColType.VarBinary(5), Flags = 1 },
                new OutCol { Name = "collation_name", Type = ColType.NVarChar(128), Flags = 1 },
            };
            // The two collation columns are always NULL here, where SQL Server fills them for
            // character columns. The table is looked up by the last part of its name, in the
            // current MariaDB database only.
            SendTable(w, doneToken, cols, rows);
            return true;
        }

        // ------------------------------------------------------------------ RPC

        void Rpc(byte[] payload)
        {
            var r = new TdsReader(payload);
            r.SkipAllHeaders();
            var w = new TdsWriter();
            while (!r.AtEnd)
            {
                int nameLen = r.U16();
                int procId = 0;
                string name;
                // Of the well-known procedure IDs, only 10 (sp_executesql) is recognised. Any
                // other, such as sp_prepare or sp_execute, becomes "#proc" plus its ID and then
                // fails as a missing procedure (2812).
                if (nameLen == 0xFFFF) { procId = r.U16(); name = procId == 10 ? "sp_executesql" : "#proc" + procId; }
                else name = r.Ucs2(nameLen);
                r.U16();   // option flags
                var ps = new List<RpcParam>();
                string parseError = null;
                try
                {
                    while (!r.AtEnd && r.Buf[r.Pos] != 0xFF && r.Buf[r.Pos] != 0xFE)
                    {
                        var p = new RpcParam { Name = r.BVarChar(), Status = r.U8() };
                        p.Type = ColType.ReadTypeInfo(r);
                        p.Value = p.Type.ReadValue(r);
                        ps.Add(p);
                    }
                }
                catch (NotSupportedException e) { parseError = e.Message; r.Pos = r.Buf.Length; }
                bool last = r.AtEnd;
                if (!last) r.U8();   // batch separator
                int more = last ? 0 : MORE;
                if (Program.Trace) Log($"rpc {name}({string.Join(", ", ps.Select(p => p.Name + "=" + ColType.ToText(p.Value)))})");
                if (parseError != null) { Error(w, 50000, 16, parseError, name); Done(w, DONEPROC, ERROR | more, 0, 0); continue; }
                bool ok;
                if (procId == 10 || SqlText.LastName(name).Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                    ok = ExecuteSql(w, ps);
                else
                    ok = CallProcedure(w, name, ps);
                Done(w, DONEPROC, (ok ? 0 : ERROR) | more, 0, 0);
            }
            Send(w);
        }

        bool ExecuteSql(TdsWriter w, List<RpcParam> ps)
        {
            if (ps.Count == 0 || !(ps[0].Value is string text)) { Error(w, 50000, 16, "sp_executesql needs a statement."); return false; }
            var args = ps.Skip(ps.Count > 1 && ps[1].Value is string ? 2 : 1).ToList();
            if (!RunText(w, text, args, DONEINPROC)) return false;
            w.U8(0x79); w.I32(0);
            for (int i = 0; i < args.Count; i++)
                if (args[i].IsOutput) ReturnValue(w, ps.IndexOf(args[i]), args[i], args[i].Value);
            return true;
        }

        void ReturnValue(TdsWriter w, int ordinal, RpcParam p, object value)
        {
            var t = p.Type.ReplyType();
            var v = new TdsWriter();
            if (value is byte[] b && t.Type != ColType.BIGVARBIN) value = Encoding.UTF8.GetString(b);
            if (t.Type == ColType.NVARCHAR && !t.IsPlp && value != null && ColType.ToText(value) is string str && str.Length > t.Len / 2)
                value = str.Substring(0, t.Len / 2);   // cut to the parameter's size, as SQL Server does
            try { t.WriteValue(v, value); }
            catch (Exception) { v = new TdsWriter(); t.WriteValue(v, null); }
            w.U8(0xAC); w.U16(ordinal); w.BVarChar(p.Name); w.U8(1); w.U32(0); w.U16(0x01);
            t.WriteTypeInfo(w);
            w.Append(v);
        }

        // procedure parameter lists, shared by all sessions for a short while (looking them up in
        // information_schema costs several milliseconds a call)
        static readonly Dictionary<string, (DateTime At, string Schema, List<(string Name, string Mode)> Params)> s_procs =
            new Dictionary<string, (DateTime, string, List<(string, string)>)>();

        (string Schema, List<(string Name, string Mode)> Params) ProcedureParameters(string db, string name, bool refresh)
        {
            string key = ((db ?? _database) + "." + name).ToLowerInvariant();
            lock (s_procs)
                if (!refresh && s_procs.TryGetValue(key, out var hit) && (DateTime.UtcNow - hit.At).TotalSeconds < 10)
                    return (hit.Schema, hit.Params);
            var procParams = new List<(string Name, string Mode)>();
            string schema = null;
            using (var cmd = new MySqlCommand(
                "SELECT SPECIFIC_SCHEMA, PARAMETER_NAME, PARAMETER_MODE FROM information_schema.PARAMETERS " +
                "WHERE SPECIFIC_SCHEMA = IFNULL(@db, DATABASE()) AND SPECIFIC_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE' " +
                "AND ORDINAL_POSITION > 0 ORDER BY ORDINAL_POSITION", _db))
            {
                cmd.Parameters.AddWithValue("@db", (object)db ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@name", name);
                using var r = cmd.ExecuteReader();
                while (r.Read()) { schema = r.GetString(0); procParams.Add((r.GetString(1), r.GetString(2))); }
            }
            if (schema == null)   // no parameters, or no such procedure
                using (var cmd = new MySqlCommand("SELECT ROUTINE_SCHEMA FROM information_schema.ROUTINES " +
                    "WHERE ROUTINE_SCHEMA = IFNULL(@db, DATABASE()) AND ROUTINE_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE'", _db))
                {
                    cmd.Parameters.AddWithValue("@db", (object)db ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@name", name);
                    schema = cmd.ExecuteScalar() as string;
                }
            lock (s_procs)
            {
                if (schema != null) s_procs[key] = (DateTime.UtcNow, schema, procParams);
                else s_procs.Remove(key);
            }
            return (schema, procParams);
        }

        bool CallProcedure(TdsWriter w, string fullName, List<RpcParam> ps, bool retried = false)
        {
            var (db, name) = SqlText.ObjectName(fullName);
            string sql = null;
            try
            {
                var (schema, procParams) = ProcedureParameters(db, name, false);
                if (schema == null)
                {
                    Log($"missing procedure {fullName}");
                    Error(w, 2812, 16, $"Could not find stored procedure '{SqlText.LastName(fullName)}'.", SqlText.LastName(fullName));
                    return false;
                }
                // @X -> p_X (or X), compared without case
                var bound = new RpcParam[procParams.Count];
                foreach (var p in ps)
                {
                    string key = p.Name.TrimStart('@');
                    // Parameters match by name only, first as p_X and then as X. A positional
                    // parameter with an empty name matches nothing and ends in error 8145, where
                    // SQL Server would bind it by position.
                    int idx = procParams.FindIndex(q => q.Name.Equals("p_" + key, StringComparison.OrdinalIgnoreCase));
                    if (idx < 0) idx = procParams.FindIndex(q => q.Name.Equals(key, StringComparison.OrdinalIgnoreCase));
                    if (idx < 0 && !retried)
                    {
                        ProcedureParameters(db, name, true);
                        return CallProcedure(w, fullName, ps, true);
                    }
                    if (idx < 0 || bound[idx] != null)
                    {
                        Log($"{name}: {p.Name} is not a parameter");
                        Error(w, 8145, 16, $"{p.Name} is not a parameter for procedure {name}.", name);
                        return false;
                    }
                    bound[idx] = p;
                }
                var args = new List<string>();
                var sets = new List<string>();
                var outs = new List<(RpcParam P, string Var)>();
                using var call = new MySqlCommand { Connection = _db };
                for (int i = 0; i < procParams.Count; i++)
                {
                    var p = bound[i];
                    bool outMode = procParams[i].Mode != "IN";
                    if (p != null && (p.IsOutput || outMode))
                    {
                        string v = "@__cap_o" + i;
                        sets.Add($"{v} = @__cap_v{i}");
                        call.Parameters.AddWithValue("@__cap_v" + i, p.IsOutput && p.Value == null ? DBNull.Value : p.Value ?? DBNull.Value);
                        args.Add(v);
                        if (p.IsOutput) outs.Add((p, v));
                    }
                    else if (p != null)
                    {
                        args.Add("@__cap_p" + i);
                        call.Parameters.AddWithValue("@__cap_p" + i, p.Value ?? DBNull.Value);
                    }
                    else if (outMode) { sets.Add($"@__cap_o{i} = NULL"); args.Add("@__cap_o" + i); }
                    else args.Add("NULL");
                }
                if (sets.Count > 0)
                {
                    sql = "SET " + string.Join(", ", sets);
                    call.CommandText = sql;
                    call.ExecuteNonQuery();
                }
                sql = $"CALL `{schema}`.`{name}`({string.Join(", ", args)})";
                if (Program.Trace) Log("  -> " + sql);
                call.CommandText = sql;
                int affected;
                using (WatchAttention(call))
                using (var r = call.ExecuteReader())
                    affected = SendResults(w, r, DONEINPROC, out _);
                if (affected >= 0) Done(w, DONEINPROC, MORE | COUNT, CMD_INSERT, affected);
                var outVals = new object[outs.Count];
                if (outs.Count > 0)
                {
                    sql = "SELECT " + string.Join(", ", outs.Select(o => o.Var));
                    using var sel = new MySqlCommand(sql, _db);
                    using var r = sel.ExecuteReader();
                    if (r.Read()) for (int i = 0; i < outs.Count; i++) outVals[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                }
                // The return status is always 0 here, whereas SQL Server sends the value of the
                // procedure's RETURN statement.
                w.U8(0x79); w.I32(0);   // RETURNSTATUS
                for (int i = 0; i < outs.Count; i++) ReturnValue(w, ps.IndexOf(outs[i].P), outs[i].P, outVals[i]);
                return true;
            }
            catch (MySqlException e) when (!retried && (e.Number == 1318 || e.Number == 1414 || e.Number == 1305) && sql != null && sql.StartsWith("CALL"))
            {
                // the procedure changed since its parameters were cached: look again
                ProcedureParameters(db, name, true);
                return CallProcedure(w, fullName, ps, true);
            }
            catch (Exception e)
            {
                SqlError(w, e, sql ?? fullName, name);
                return false;
            }
        }

        // ------------------------------------------------------------------ transactions

        void TransactionRequest(byte[] payload)
        {
            var r = new TdsReader(payload);
            r.SkipAllHeaders();
            int req = r.U16();
            if (Program.Trace) Log("transaction request " + req);
            var w = new TdsWriter();
            try
            {
                switch (req)
                {
                    // The begin request's isolation level and transaction name are not read. The
                    // transaction runs at the READ-COMMITTED level that Login set for the session.
                    case 5:   // begin
                        Begin(w);
                        break;
                    case 7:   // commit
                    case 8:   // rollback
                        {
                            string savepoint = r.AtEnd ? "" : r.BVarChar();
                            int flags = r.AtEnd ? 0 : r.U8();
                            if (req == 8 && savepoint.Length > 0) { Exec($"ROLLBACK TO SAVEPOINT `{savepoint}`"); break; }
                            Exec(req == 7 ? "COMMIT" : "ROLLBACK");
                            var old = BitConverter.GetBytes(_txId);
                            _inTx = false;
                            EnvChange(w, req == 7 ? 9 : 10, Array.Empty<byte>(), old);
                            if ((flags & 1) != 0) Begin(w);
                            break;
                        }
                    case 9:   // save
                        Exec($"SAVEPOINT `{r.BVarChar()}`");
                        break;
                    default:
                        Error(w, 50000, 16, $"transaction request {req} is not supported by the stand-in.");
                        Done(w, DONE, ERROR, 0, 0); Send(w);
                        return;
                }
                Done(w, DONE, 0, 0, 0);
            }
            catch (Exception e)
            {
                SqlError(w, e, "transaction request " + req);
                Done(w, DONE, ERROR, 0, 0);
            }
            Send(w);
        }

        void Begin(TdsWriter w)
        {
            Exec("START TRANSACTION");
            _inTx = true;
            _txId = Interlocked.Increment(ref s_nextTx);
            EnvChange(w, 8, BitConverter.GetBytes(_txId), Array.Empty<byte>());
        }

        // ------------------------------------------------------------------ bulk load

        /// <summary>"insert bulk table (cols) [with (options)]": remembers the table for the BULKLOAD that follows.</summary>
        bool InsertBulk(TdsWriter w, string text)
        {
            var toks = SqlText.Tokenize(text);
            int i = 2;
            var name = new StringBuilder();
            while (i < toks.Count && (toks[i].IsName || toks[i].IsOp("."))) { name.Append(toks[i].IsOp(".") ? "." : "[" + toks[i].Text + "]"); i++; }
            _bulkTable = SqlText.ObjectName(name.ToString()).Name;
            int with = toks.FindLastIndex(x => x.Is("WITH"));
            var opts = with > 0 ? toks.Skip(with).Where(x => x.Kind == TokKind.Word).Select(x => x.Text.ToUpperInvariant()).ToList() : new List<string>();
            // Options other than KEEP_NULLS and CHECK_CONSTRAINTS, such as KEEP_IDENTITY and
            // FIRE_TRIGGERS, are ignored. MariaDB's triggers fire and supplied auto-increment
            // values are stored, where SQL Server by default fires no triggers and generates new
            // identity values. The table name also loses its schema part.
            _bulkKeepNulls = opts.Contains("KEEP_NULLS");
            _bulkCheck = opts.Contains("CHECK_CONSTRAINTS");
            if (Program.Trace) Log($"insert bulk {_bulkTable} options {string.Join(",", opts)}");
            Done(w, DONE, MORE, 0, 0);
            return true;
        }

        void BulkLoad(byte[] payload)
        {
            var w = new TdsWriter();
            var r = new TdsReader(payload);
            var names = new List<string>();
            var types = new List<ColType>();
            var rows = new List<object[]>();
            string sql = null;
            try
            {
                while (!r.AtEnd)
                {
                    byte tok = r.U8();
                    if (tok == 0x81)
                    {
                        int n = r.U16();
                        for (int i = 0; i < n; i++)
                        {
                            r.U32(); r.U16();
                            var t = ColType.ReadTypeInfo(r);
                            if (t.Type == ColType.TEXT || t.Type == ColType.NTEXT || t.Type == ColType.IMAGE) r.Ucs2(r.U16());
                            types.Add(t); names.Add(r.BVarChar());
                        }
                    }
                    else if (tok == 0xD1 || tok == 0xD2)
                    {
                        var row = new object[types.Count];
                        byte[] nulls = tok == 0xD2 ? r.Bytes((types.Count + 7) / 8) : null;
                        for (int i = 0; i < types.Count; i++)
                            row[i] = nulls != null && (nulls[i / 8] & (1 << (i % 8))) != 0 ? null : types[i].ReadValue(r);
                        rows.Add(row);
                    }
                    else if (tok == 0xFD) break;
                    else throw new System.IO.InvalidDataException($"unexpected token 0x{tok:X2} in bulk load");
                }
                if (_bulkTable == null) throw new InvalidOperationException("bulk load without insert bulk");
                if (!_bulkCheck) Exec("SET foreign_key_checks = 0");
                try
                {
                    string head = $"INSERT INTO `{_bulkTable}` ({string.Join(", ", names.Select(n => "`" + n.Replace("`", "``") + "`"))}) VALUES ";
                    // Rows go to MariaDB in INSERT statements of 500 rows each. Outside a
                    // transaction each statement commits on its own, so a failure part-way leaves
                    // the earlier chunks in place, while SQL Server treats one BULKLOAD as one
                    // batch.
                    for (int start = 0; start < rows.Count; start += 500)
                    {
                        using var cmd = new MySqlCommand { Connection = _db };
                        var sb = new StringBuilder(head);
                        int pn = 0;
                        for (int k = start; k < Math.Min(rows.Count, start + 500); k++)
                        {
                            sb.Append(k > start ? ", (" : "(");
                            for (int c = 0; c < names.Count; c++)
                            {
                                if (c > 0) sb.Append(", ");
                                object v = rows[k][c];
                                if (v == null) { sb.Append(_bulkKeepNulls ? "NULL" : "DEFAULT"); continue; }
                                string p = "@b" + pn++;
                                sb.Append(p);
                                cmd.Parameters.AddWithValue(p, v);
                            }
                            sb.Append(')');
                        }
                        sql = sb.ToString();
                        cmd.CommandText = sql;
                        cmd.ExecuteNonQuery();
                    }
                }
                finally { if (!_bulkCheck) Exec("SET foreign_key_checks = 1"); }
                if (Program.Trace) Log($"bulk load {_bulkTable}: {rows.Count} rows");
                Done(w, DONE, COUNT, CMD_INSERT, rows.Count);
            }
            catch (Exception e)
            {
                SqlError(w, e, sql ?? "bulk load " + _bulkTable);
                Done(w, DONE, ERROR, 0, 0);
            }
            Send(w);
        }
    }
}

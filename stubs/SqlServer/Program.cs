// Stand-in for the firm's SQL Server. Listens on 127.0.0.1 (port from the first argument, 1433 by default) and
// answers the TDS 7.4 subset that Mono's System.Data.SqlClient (corefx managed SNI) uses: PRELOGIN without
// encryption, LOGIN7 (any login; its database is the PostgreSQL database of that name, master = postgres), SQL
// batches, RPC (sp_executesql, procedures by name), transaction-manager requests, attention, and MARS (SMP sessions).
// Statements run on PostgreSQL through Npgsql (Backend.cs) after their T-SQL is rewritten (TSql.cs).
// PostgreSQL connection: SQLSERVER_PG (an Npgsql connection string without database), by default the Unix socket
// as the current user. SQLSERVER_TRACE=1 logs every statement to stderr.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            Backend.PgBase = Environment.GetEnvironmentVariable("SQLSERVER_PG") ?? $"Host=/var/run/postgresql;Username={Environment.UserName}";
            Backend.Trace = Environment.GetEnvironmentVariable("SQLSERVER_TRACE") == "1";
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => new Connection(client).Run()) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>One TDS connection: packets (inside SMP frames once MARS is on) in, token streams out.</summary>
    class Connection
    {
        const int Window = 16;
        readonly TcpClient client;
        readonly Stream net;
        Backend backend;
        int packetSize = 4096;
        bool marsRequested, loggedIn;
        readonly Dictionary<int, Session> sessions = new Dictionary<int, Session>();

        class Session
        {
            public int Id = -1;                 // -1: plain TDS before or without MARS
            public uint SeqOut, SeqIn;
            public MemoryStream Message = new MemoryStream();
            public int Type, Status;
        }

        public Connection(TcpClient c) { client = c; net = c.GetStream(); client.NoDelay = true; }

        public void Run()
        {
            var plain = new Session();
            try
            {
                while (true)
                {
                    int first = net.ReadByte();
                    if (first < 0) break;
                    if (first == 0x53 && loggedIn)
                    {
                        var h = Read(15, first);
                        int flags = h[1], sid = BitConverter.ToUInt16(h, 2);
                        int length = (int)BitConverter.ToUInt32(h, 4);
                        uint seq = BitConverter.ToUInt32(h, 8);
                        var payload = Read(length - 16);
                        if (flags == 0x01) sessions[sid] = new Session { Id = sid, SeqIn = seq };
                        else if (flags == 0x04) sessions.Remove(sid);
                        else if (flags == 0x08 && sessions.TryGetValue(sid, out var s))
                        {
                            s.SeqIn = seq;
                            for (int at = 0; at < payload.Length;)
                            {
                                int len = (payload[at + 2] << 8) | payload[at + 3];
                                Packet(s, payload, at, len);
                                at += len;
                            }
                        }
                    }
                    else
                    {
                        var h = Read(7, first);
                        int len = (h[2] << 8) | h[3];
                        var packet = new byte[len];
                        Array.Copy(h, packet, 8);
                        Array.Copy(Read(len - 8), 0, packet, 8, len - 8);
                        Packet(plain, packet, 0, len);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
            catch (Exception e) { Console.Error.WriteLine("connection: " + e); }
            finally
            {
                backend?.Dispose();
                client.Close();
            }
        }

        byte[] Read(int n, int first = -1)
        {
            int off = first >= 0 ? 1 : 0;
            var b = new byte[n + off];
            if (first >= 0) b[0] = (byte)first;
            while (off < b.Length)
            {
                int got = net.Read(b, off, b.Length - off);
                if (got <= 0) throw new IOException("closed");
                off += got;
            }
            return b;
        }

        // One TDS packet; a whole message (up to the packet with END OF MESSAGE) is handled at once.
        void Packet(Session s, byte[] b, int at, int len)
        {
            if (s.Message.Length == 0) { s.Type = b[at]; s.Status = b[at + 1]; }
            s.Message.Write(b, at + 8, len - 8);
            if ((b[at + 1] & 0x01) == 0)
            {
                if (s.Id >= 0) Smp(s, 0x02, null);
                return;
            }
            var data = s.Message.ToArray();
            s.Message = new MemoryStream();
            var w = new TdsWriter();
            Handle(s.Type, s.Status, data, w);
            Send(s, w.ToArray());
        }

        void Handle(int type, int status, byte[] data, TdsWriter w)
        {
            var r = new TdsReader(data);
            // Only an open transaction is rolled back here. SQL Server's connection reset also
            // clears session state such as temporary tables and SET options.
            if ((status & 0x08) != 0) backend?.Rollback(); // RESETCONNECTION from the client's pool
            switch (type)
            {
                case 0x12: PreLogin(data, w); break;
                case 0x10: Login(data, w); break;
                case 0x01:
                    r.SkipAllHeaders();
                    backend.Run(Encoding.Unicode.GetString(data, r.Pos, data.Length - r.Pos), null, w, false);
                    break;
                case 0x03: Rpc(r, w); break;
                case 0x0E:
                    r.SkipAllHeaders();
                    backend.Transaction(r, w);
                    break;
                // Messages are handled one after another on this thread, so an attention arrives
                // only after the batch before it has finished. It cancels nothing and is just
                // acknowledged, unlike SQL Server, which stops the running batch.
                case 0x06: w.Done(0xFD, TdsWriter.DoneAttn, 0, 0); break;
                default:
                    w.Message(true, 50000, 16, $"TDS message type {type} is not supported by the stand-in");
                    w.Done(0xFD, TdsWriter.DoneError, 0, 0);
                    break;
            }
        }

        void PreLogin(byte[] data, TdsWriter w)
        {
            for (int i = 0; data[i] != 0xFF; i += 5)
                if (data[i] == 4) marsRequested = data[(data[i + 1] << 8) | data[i + 2]] != 0;
            // VERSION, ENCRYPTION = NOT_SUP, INSTOPT = 0, MARS
            var options = new (int token, byte[] value)[]
            {
                (0, new byte[] { 11, 0, 0x08, 0x34, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }),
                (4, new byte[] { (byte)(marsRequested ? 1 : 0) })
            };
            int offset = options.Length * 5 + 1;
            foreach (var (token, value) in options)
            {
                w.U8(token); w.U8(offset >> 8); w.U8(offset); w.U8(0); w.U8(value.Length);
                offset += value.Length;
            }
            w.U8(0xFF);
            foreach (var (_, value) in options) w.Bytes(value);
        }

        void Login(byte[] data, TdsWriter w)
        {
            var r = new TdsReader(data);
            packetSize = Math.Clamp((int)BitConverter.ToUInt32(data, 8), 512, 32767);
            string Field(int at) { r.Pos = BitConverter.ToUInt16(data, at); return r.Chars(BitConverter.ToUInt16(data, at + 2)); }
            string database = Field(68);
            try
            {
                backend = new Backend(database);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"login to {database}: {e.Message}");
                w.Message(true, 4060, 11, $"Cannot open database \"{database}\" requested by the login. The login failed. ({e.Message})");
                w.Done(0xFD, TdsWriter.DoneError, 0, 0);
                return;
            }
            if (string.IsNullOrEmpty(database)) database = "master";
            w.EnvChange(1, database, "master");
            w.Message(false, 5701, 0, $"Changed database context to '{database}'.");
            w.EnvChangeBytes(7, TdsWriter.Collation, new byte[0]);
            // The language is always reported as us_english, whatever the login asked for, while
            // SQL Server applies the requested language.
            w.EnvChange(2, "us_english", "");
            w.LoginAck();
            w.EnvChange(4, packetSize.ToString(), packetSize.ToString());
            w.Done(0xFD, 0, 0, 0);
            loggedIn = true;
        }

        void Rpc(TdsReader r, TdsWriter w)
        {
            r.SkipAllHeaders();
            int nameLength = r.U16();
            string name = nameLength == 0xFFFF ? null : r.Chars(nameLength);
            int procId = nameLength == 0xFFFF ? r.U16() : 0;
            r.U16(); // option flags
            var ps = new List<(string name, bool output, NpgsqlTypes.NpgsqlDbType type, object value)>();
            try
            {
                while (r.More && r.Peek() != 0x80 && r.Peek() != 0xFF && r.Peek() != 0xFE) ps.Add(r.Param());
            }
            catch (Exception e)
            {
                w.Message(true, 50000, 16, e.Message);
                w.Done(0xFE, TdsWriter.DoneError, 0, 0);
                return;
            }
            if (procId == 10 || "sp_executesql".Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                var pars = ps.Skip(2).ToDictionary(p => p.name.ToLowerInvariant(), p => (p.type, p.value));
                backend.Run((string)ps[0].value, pars, w, true);
            }
            else if (name != null) backend.Proc(name, ps, w);
            else
            {
                // Of the procedures called by id, only sp_executesql (10) is served. SQL Server
                // also accepts ids such as sp_prepare and sp_execute.
                w.Message(true, 50000, 16, $"procedure id {procId} is not supported by the stand-in");
                w.Done(0xFE, TdsWriter.DoneError, 0, 0);
            }
        }

        // Splits a token stream into TABULAR RESULT packets; with MARS each packet goes in an SMP DATA frame.
        void Send(Session s, byte[] payload)
        {
            int chunk = packetSize - 8, id = 1;
            for (int at = 0; at == 0 || at < payload.Length; at += chunk, id++)
            {
                int n = Math.Min(chunk, payload.Length - at);
                bool last = at + n >= payload.Length;
                var p = new byte[n + 8];
                p[0] = 0x04; p[1] = (byte)(last ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
                p[6] = (byte)id;
                Array.Copy(payload, at, p, 8, n);
                if (s.Id >= 0) Smp(s, 0x08, p);
                else net.Write(p, 0, p.Length);
                if (last) break;
            }
            net.Flush();
        }

        void Smp(Session s, int flags, byte[] data)
        {
            int len = 16 + (data?.Length ?? 0);
            var h = new byte[len];
            h[0] = 0x53; h[1] = (byte)flags;
            BitConverter.GetBytes((ushort)s.Id).CopyTo(h, 2);
            BitConverter.GetBytes((uint)len).CopyTo(h, 4);
            BitConverter.GetBytes(flags == 0x08 ? s.SeqOut++ : s.SeqOut).CopyTo(h, 8);
            BitConverter.GetBytes(s.SeqIn + Window).CopyTo(h, 12);
            data?.CopyTo(h, 16);
            net.Write(h, 0, h.Length);
            if (data == null) net.Flush();
        }
    }
}

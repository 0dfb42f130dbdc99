// Stand-in for the firm's SQL Server: the TDS 7.4 token writer and the reader of RPC parameters
// (MS-TDS 2.2.5-2.2.7), as far as Mono's System.Data.SqlClient uses them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    /// <summary>TDS data types this stand-in reads and writes.</summary>
    static class TdsType
    {
        public const byte Int1 = 0x30, Bit = 0x32, Int2 = 0x34, Int4 = 0x38, DateTim4 = 0x3A, Flt4 = 0x3B, Money = 0x3C,
            DateTime = 0x3D, Flt8 = 0x3E, Money4 = 0x7A, Int8 = 0x7F, Guid = 0x24, IntN = 0x26, Decimal = 0x37,
            Numeric = 0x3F, BitN = 0x68, DecimalN = 0x6A, NumericN = 0x6C, FltN = 0x6D, MoneyN = 0x6E, DateTimeN = 0x6F,
            DateN = 0x28, TimeN = 0x29, DateTime2N = 0x2A, DateTimeOffsetN = 0x2B, Char = 0x2F, VarChar = 0x27,
            Binary = 0x2D, VarBinary = 0x25, BigVarBinary = 0xA5, BigVarChar = 0xA7, BigBinary = 0xAD, BigChar = 0xAF,
            NVarChar = 0xE7, NChar = 0xEF, Image = 0x22, Text = 0x23, NText = 0x63, Xml = 0xF1;
    }

    /// <summary>A result column as sent in COLMETADATA: its TDS type and how its values are written.</summary>
    class Col
    {
        public string Name;
        public byte Type;
        public int Len;          // INTN/FLTN/DATETIMN width, or the max length of the USHORTLEN types
        public byte Scale;       // DECIMALN scale, 0..38
        public bool Plp => (Type == TdsType.NVarChar || Type == TdsType.BigVarBinary) && Len == 0xFFFF;
    }

    /// <summary>Builds a token stream (little-endian, as TDS wants it).</summary>
    class TdsWriter
    {
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
        public readonly MemoryStream S = new MemoryStream();

        public void U8(int v) => S.WriteByte((byte)v);
        public void U16(int v) { U8(v); U8(v >> 8); }
        public void U32(long v) { U16((int)(v & 0xFFFF)); U16((int)(v >> 16)); }
        public void U64(long v) { U32(v & 0xFFFFFFFFL); U32((long)((ulong)v >> 32)); }
        public void Bytes(byte[] b) => S.Write(b, 0, b.Length);
        public void BVarChar(string s) { s ??= ""; U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { s ??= ""; U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public byte[] ToArray() => S.ToArray();

        // Writes a length-prefixed token body: the token, a USHORT length placeholder, the body, then the length.
        void WithLength(byte token, Action body)
        {
            U8(token);
            long at = S.Position;
            U16(0);
            body();
            long end = S.Position;
            S.Position = at;
            U16((int)(end - at - 2));
            S.Position = end;
        }

        public void EnvChange(int type, string newValue, string oldValue) =>
            WithLength(0xE3, () => { U8(type); BVarChar(newValue); BVarChar(oldValue); });

        public void EnvChangeBytes(int type, byte[] newValue, byte[] oldValue) =>
            WithLength(0xE3, () => { U8(type); U8(newValue.Length); Bytes(newValue); U8(oldValue.Length); Bytes(oldValue); });

        public void Message(bool error, int number, int cls, string text) =>
            WithLength(error ? (byte)0xAA : (byte)0xAB, () =>
            {
                // The state is always 1, the server name fixed, the procedure name empty and the
                // line number 1 in this stub; SQL Server sends the real state, its own instance
                // name, the running procedure and the line that raised the message.
                U32(number); U8(1); U8(cls); UsVarChar(text); BVarChar("SqlServerStandIn"); BVarChar(""); U32(1);
            });

        public void LoginAck() =>
            WithLength(0xAD, () =>
            {
                U8(1);
                Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
                BVarChar("Microsoft SQL Server");
                Bytes(new byte[] { 11, 0, 0x08, 0x34 });      // reports 11.00.2100 (SQL Server 2012)
            });

        public const int DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;

        public void Done(byte token, int status, int curCmd, long count)
        {
            U8(token); U16(status); U16(curCmd); U64(count);
        }

        public void ReturnStatus(int value) { U8(0x79); U32(value); }

        public void ColMetadata(IList<Col> cols)
        {
            U8(0x81);
            U16(cols.Count);
            foreach (var c in cols)
            {
                U32(0);   // user type
                // Every column is flagged nullable here, whatever its data; SQL Server clears that
                // flag for NOT NULL columns and sets the identity flag for identity columns.
                U16(0x0009); // nullable, read/write unknown
                TypeInfo(c);
                BVarChar(c.Name);
            }
        }

        void TypeInfo(Col c)
        {
            U8(c.Type);
            switch (c.Type)
            {
                case TdsType.IntN: case TdsType.BitN: case TdsType.FltN: case TdsType.DateTimeN: case TdsType.Guid:
                    U8(c.Len); break;
                case TdsType.DecimalN:
                    // Every DECIMALN column is described with length 17 and precision 38 in this
                    // stub, and Value writes each one in 17 bytes; SQL Server sends the column's
                    // declared precision and the matching 5, 9, 13 or 17 byte length.
                    U8(17); U8(38); U8(c.Scale); break;
                case TdsType.DateN: break;
                // TIME and DATETIME2 are always described at scale 7 here, and their times go out
                // as 5 bytes of 100 ns ticks; SQL Server sends the column's own scale, with 3 to 5
                // time bytes to match.
                case TdsType.TimeN: case TdsType.DateTime2N: U8(7); break;
                case TdsType.NVarChar:
                    U16(c.Len); Bytes(Collation); break;
                case TdsType.BigVarBinary:
                    U16(c.Len); break;
            }
        }

        public void Row(IList<Col> cols, object[] values)
        {
            U8(0xD1);
            for (int i = 0; i < cols.Count; i++) Value(cols[i], values[i]);
        }

        public void Value(Col c, object v)
        {
            bool isNull = v == null || v is DBNull;
            switch (c.Type)
            {
                case TdsType.IntN:
                    if (isNull) { U8(0); break; }
                    U8(c.Len);
                    long l = Convert.ToInt64(v is bool b0 ? (b0 ? 1 : 0) : v);
                    for (int i = 0; i < c.Len; i++) U8((int)(l >> (8 * i)));
                    break;
                case TdsType.BitN:
                    if (isNull) { U8(0); break; }
                    U8(1); U8(v is bool b ? (b ? 1 : 0) : (Convert.ToInt64(v) != 0 ? 1 : 0));
                    break;
                case TdsType.FltN:
                    if (isNull) { U8(0); break; }
                    U8(c.Len);
                    Bytes(c.Len == 4 ? BitConverter.GetBytes(Convert.ToSingle(v)) : BitConverter.GetBytes(Convert.ToDouble(v)));
                    break;
                case TdsType.DecimalN:
                    if (isNull) { U8(0); break; }
                    var m = Scaled(v, c.Scale);
                    U8(17); U8(m.Sign < 0 ? 0 : 1);
                    var mb = BigInteger.Abs(m).ToByteArray();
                    for (int i = 0; i < 16; i++) U8(i < mb.Length ? mb[i] : 0);
                    break;
                case TdsType.DateTimeN:
                    if (isNull) { U8(0); break; }
                    var dt = AsDateTime(v);
                    var since = dt - new DateTime(1900, 1, 1);
                    U8(8); U32(since.Days); U32((long)Math.Round((since - TimeSpan.FromDays(since.Days)).TotalMilliseconds * 0.3));
                    break;
                case TdsType.DateN:
                    if (isNull) { U8(0); break; }
                    U8(3); Date3(AsDateTime(v));
                    break;
                case TdsType.TimeN:
                    if (isNull) { U8(0); break; }
                    U8(5); Time5(v is TimeSpan ts ? ts.Ticks : AsDateTime(v).TimeOfDay.Ticks);
                    break;
                case TdsType.DateTime2N:
                    if (isNull) { U8(0); break; }
                    var d2 = AsDateTime(v);
                    U8(8); Time5(d2.TimeOfDay.Ticks); Date3(d2);
                    break;
                case TdsType.Guid:
                    if (isNull) { U8(0); break; }
                    U8(16); Bytes(((Guid)v).ToByteArray());
                    break;
                case TdsType.NVarChar:
                case TdsType.BigVarBinary:
                    byte[] data = isNull ? null : c.Type == TdsType.NVarChar ? Encoding.Unicode.GetBytes(AsString(v)) : (byte[])v;
                    if (c.Plp)
                    {
                        if (data == null) { U64(-1); break; }
                        U64(data.Length);
                        if (data.Length > 0) { U32(data.Length); Bytes(data); }
                        U32(0);
                    }
                    else if (data == null) U16(0xFFFF);
                    else { U16(data.Length); Bytes(data); }
                    break;
            }
        }

        void Date3(DateTime d) { int days = (int)(d.Date.Ticks / TimeSpan.TicksPerDay); U8(days); U8(days >> 8); U8(days >> 16); }
        void Time5(long ticks) { for (int i = 0; i < 5; i++) U8((int)(ticks >> (8 * i))); }

        public static DateTime AsDateTime(object v) => v switch
        {
            DateTime d => d,
            DateTimeOffset o => o.DateTime,
            DateOnly d => d.ToDateTime(TimeOnly.MinValue),
            _ => Convert.ToDateTime(v)
        };

        public static string AsString(object v) => v switch
        {
            string s => s,
            IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
            _ => v.ToString()
        };

        // The integer mantissa of v at the given scale.
        static BigInteger Scaled(object v, int scale)
        {
            if (v is BigInteger bi) return bi * BigInteger.Pow(10, scale);
            decimal d = Convert.ToDecimal(v);
            d = Math.Round(d, Math.Min(scale, 28));
            int[] bits = decimal.GetBits(d);
            int s = (bits[3] >> 16) & 0xFF;
            var mant = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
            if (bits[3] < 0) mant = -mant;
            return scale >= s ? mant * BigInteger.Pow(10, scale - s) : mant / BigInteger.Pow(10, s - scale);
        }

        public static int ScaleOf(object v) => v is decimal d ? (decimal.GetBits(d)[3] >> 16) & 0xFF : 0;
    }

    /// <summary>Reads a request message body.</summary>
    class TdsReader
    {
        /// <summary>
        /// All one-byte text is decoded with code page 1252 in this stub, since Param skips the
        /// five collation bytes the client sends; SQL Server decodes by the code page that
        /// collation names.
        /// </summary>
        static readonly Encoding Ansi = CodePagesEncodingProvider.Instance.GetEncoding(1252); // the collation's code page
        readonly byte[] b;
        public int Pos;
        public TdsReader(byte[] data, int pos = 0) { b = data; Pos = pos; }
        public bool More => Pos < b.Length;
        public int U8() => b[Pos++];
        public int Peek() => b[Pos];
        public int U16() { int v = b[Pos] | (b[Pos + 1] << 8); Pos += 2; return v; }
        public uint U32() { uint v = BitConverter.ToUInt32(b, Pos); Pos += 4; return v; }
        public ulong U64() { ulong v = BitConverter.ToUInt64(b, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(b, Pos, r, 0, n); Pos += n; return r; }
        public string Chars(int n) { var s = Encoding.Unicode.GetString(b, Pos, n * 2); Pos += n * 2; return s; }

        /// <summary>Skips ALL_HEADERS (TDS 7.2+) at the start of a batch, RPC or transaction request.</summary>
        public void SkipAllHeaders() { int total = (int)BitConverter.ToUInt32(b, Pos); Pos += total; }

        /// <summary>Reads one RPC parameter: name, status, TYPE_INFO and value, as a PostgreSQL-typed value.</summary>
        public (string name, bool output, NpgsqlDbType type, object value) Param()
        {
            string name = Chars(U8());
            bool output = (U8() & 1) != 0;
            byte t = (byte)U8();
            int len = 0, scale = 0;
            switch (t)
            {
                case TdsType.Int1: return (name, output, NpgsqlDbType.Smallint, (short)U8());
                case TdsType.Bit: return (name, output, NpgsqlDbType.Smallint, (short)U8());
                case TdsType.Int2: return (name, output, NpgsqlDbType.Smallint, (short)U16());
                case TdsType.Int4: return (name, output, NpgsqlDbType.Integer, (int)U32());
                case TdsType.Int8: return (name, output, NpgsqlDbType.Bigint, (long)U64());
                case TdsType.Flt8: return (name, output, NpgsqlDbType.Double, BitConverter.ToDouble(Bytes(8), 0));
                case TdsType.IntN: case TdsType.BitN: case TdsType.FltN: case TdsType.MoneyN: case TdsType.DateTimeN:
                case TdsType.Guid: case TdsType.VarChar: case TdsType.Char: case TdsType.VarBinary: case TdsType.Binary:
                    len = U8(); break;
                case TdsType.DecimalN: case TdsType.NumericN: case TdsType.Decimal: case TdsType.Numeric:
                    len = U8(); U8(); scale = U8(); break;
                case TdsType.TimeN: case TdsType.DateTime2N: case TdsType.DateTimeOffsetN:
                    scale = U8(); break;
                case TdsType.DateN: break;
                case TdsType.BigVarChar: case TdsType.BigChar: case TdsType.NVarChar: case TdsType.NChar:
                    len = U16(); Pos += 5; break;
                case TdsType.BigVarBinary: case TdsType.BigBinary:
                    len = U16(); break;
                case TdsType.Text: case TdsType.NText:
                    len = (int)U32(); Pos += 5; break;
                case TdsType.Image:
                    len = (int)U32(); break;
                case TdsType.Xml:
                    if (U8() != 0) { Chars(U8()); Chars(U8()); Chars(U16()); }
                    len = 0xFFFF; break;
                // Types listed in TdsType but not handled above, such as fixed MONEY, SMALLMONEY,
                // DATETIME, SMALLDATETIME and REAL, end up in this exception; SQL Server accepts
                // them as RPC parameters.
                default: throw new NotSupportedException($"parameter {name}: TDS type 0x{t:X2} is not supported");
            }
            switch (t)
            {
                case TdsType.IntN:
                {
                    int n = U8();
                    var ty = len == 8 ? NpgsqlDbType.Bigint : len == 4 ? NpgsqlDbType.Integer : NpgsqlDbType.Smallint;
                    if (n == 0) return (name, output, ty, DBNull.Value);
                    long v = n == 1 ? U8() : n == 2 ? (short)U16() : n == 4 ? (int)U32() : (long)U64();
                    return (name, output, ty, ty == NpgsqlDbType.Bigint ? v : ty == NpgsqlDbType.Integer ? (object)(int)v : (short)v);
                }
                case TdsType.BitN:
                    return U8() == 0 ? (name, output, NpgsqlDbType.Smallint, DBNull.Value) : (name, output, NpgsqlDbType.Smallint, (short)(U8() != 0 ? 1 : 0));
                case TdsType.FltN:
                {
                    int n = U8();
                    if (n == 0) return (name, output, NpgsqlDbType.Double, DBNull.Value);
                    return (name, output, NpgsqlDbType.Double, n == 4 ? BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0));
                }
                case TdsType.MoneyN:
                {
                    int n = U8();
                    if (n == 0) return (name, output, NpgsqlDbType.Numeric, DBNull.Value);
                    long raw = n == 4 ? (int)U32() : ((long)(int)U32() << 32) | U32();
                    return (name, output, NpgsqlDbType.Numeric, raw / 10000m);
                }
                case TdsType.DecimalN: case TdsType.NumericN: case TdsType.Decimal: case TdsType.Numeric:
                {
                    int n = U8();
                    if (n == 0) return (name, output, NpgsqlDbType.Numeric, DBNull.Value);
                    bool positive = U8() == 1;
                    var mag = new BigInteger(Bytes(n - 1), isUnsigned: true);
                    decimal d = (decimal)mag / (decimal)BigInteger.Pow(10, scale);
                    return (name, output, NpgsqlDbType.Numeric, positive ? d : -d);
                }
                case TdsType.DateTimeN:
                {
                    int n = U8();
                    if (n == 0) return (name, output, NpgsqlDbType.Timestamp, DBNull.Value);
                    DateTime v = n == 4
                        ? new DateTime(1900, 1, 1).AddDays(U16()).AddMinutes(U16())
                        : new DateTime(1900, 1, 1).AddDays((int)U32()).AddMilliseconds(Math.Round(U32() / 0.3));
                    return (name, output, NpgsqlDbType.Timestamp, v);
                }
                case TdsType.DateN:
                    return U8() == 0 ? (name, output, NpgsqlDbType.Date, DBNull.Value) : (name, output, NpgsqlDbType.Date, Date3());
                case TdsType.TimeN:
                {
                    int n = U8();
                    if (n == 0) return (name, output, NpgsqlDbType.Time, DBNull.Value);
                    return (name, output, NpgsqlDbType.Time, new TimeSpan(Time(n, scale)));
                }
                case TdsType.DateTime2N: case TdsType.DateTimeOffsetN:
                {
                    int n = U8();
                    var ty = t == TdsType.DateTime2N ? NpgsqlDbType.Timestamp : NpgsqlDbType.TimestampTz;
                    if (n == 0) return (name, output, ty, DBNull.Value);
                    int tl = n - 3 - (t == TdsType.DateTimeOffsetN ? 2 : 0);
                    long ticks = Time(tl, scale);
                    var dt = Date3().AddTicks(ticks);
                    if (t == TdsType.DateTime2N) return (name, output, ty, dt);
                    // The two-byte offset is read and dropped, so the value keeps only its UTC
                    // date and time; SQL Server keeps the offset as part of a datetimeoffset.
                    U16();
                    return (name, output, ty, DateTime.SpecifyKind(dt, DateTimeKind.Utc));
                }
                case TdsType.Guid:
                    return U8() == 0 ? (name, output, NpgsqlDbType.Uuid, DBNull.Value) : (name, output, NpgsqlDbType.Uuid, new Guid(Bytes(16)));
                case TdsType.VarChar: case TdsType.Char: case TdsType.VarBinary: case TdsType.Binary:
                {
                    int n = U8();
                    bool bin = t == TdsType.VarBinary || t == TdsType.Binary;
                    var ty = bin ? NpgsqlDbType.Bytea : NpgsqlDbType.Text;
                    if (n == 0xFF) return (name, output, ty, DBNull.Value);
                    var data = Bytes(n);
                    return (name, output, ty, bin ? data : Ansi.GetString(data));
                }
                default:
                {
                    bool bin = t == TdsType.BigVarBinary || t == TdsType.BigBinary || t == TdsType.Image;
                    bool wide = t == TdsType.NVarChar || t == TdsType.NChar || t == TdsType.NText || t == TdsType.Xml;
                    var ty = bin ? NpgsqlDbType.Bytea : NpgsqlDbType.Text;
                    byte[] data;
                    if (t == TdsType.Text || t == TdsType.NText || t == TdsType.Image)
                    {
                        int n = (int)U32();
                        data = n == -1 ? null : Bytes(n);
                    }
                    else if (len == 0xFFFF) data = Plp();
                    else
                    {
                        int n = U16();
                        data = n == 0xFFFF ? null : Bytes(n);
                    }
                    if (data == null) return (name, output, ty, DBNull.Value);
                    return (name, output, ty, bin ? data : wide ? Encoding.Unicode.GetString(data) : Ansi.GetString(data));
                }
            }
        }

        byte[] Plp()
        {
            ulong total = U64();
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (int n; (n = (int)U32()) != 0;) ms.Write(Bytes(n), 0, n);
            return ms.ToArray();
        }

        DateTime Date3() { int days = U8() | (U8() << 8) | (U8() << 16); return new DateTime(days * TimeSpan.TicksPerDay); }

        long Time(int n, int scale)
        {
            long v = 0;
            for (int i = 0; i < n; i++) v |= (long)U8() << (8 * i);
            for (int i = scale; i < 7; i++) v *= 10;
            return v;
        }
    }
}

// TDS wire helpers for the SQL Server stand-in: packet framing, a byte writer and reader, and the
// column/parameter type codec (TYPE_INFO and values) for the types the data layer uses.
using System;
using System.Data.SqlTypes;
using System.IO;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace CapSqlServerStub
{
    /// <summary>TDS packet framing on one socket: whole messages in, whole messages out.</summary>
    sealed class PacketStream
    {
        readonly NetworkStream _s;
        byte _packetId;
        public int PacketSize = 4096;
        public PacketStream(NetworkStream s) { _s = s; }

        void ReadExact(byte[] buf, int off, int len)
        {
            while (len > 0)
            {
                int n = _s.Read(buf, off, len);
                if (n <= 0) throw new EndOfStreamException();
                off += n; len -= n;
            }
        }

        /// <summary>Reads one message (all packets up to end-of-message). Returns false on a closed socket.</summary>
        public bool ReadMessage(out byte type, out byte status, out byte[] payload)
        {
            type = 0; status = 0; payload = null;
            var ms = new MemoryStream();
            var hdr = new byte[8];
            bool first = true;
            while (true)
            {
                try { ReadExact(hdr, 0, 8); }
                catch (EndOfStreamException) { if (first) return false; throw; }
                catch (IOException) { if (first) return false; throw; }
                int len = (hdr[2] << 8) | hdr[3];
                if (len < 8) throw new InvalidDataException("bad TDS packet length " + len);
                var body = new byte[len - 8];
                ReadExact(body, 0, body.Length);
                if (first) { type = hdr[0]; status = hdr[1]; first = false; }
                ms.Write(body, 0, body.Length);
                if ((hdr[1] & 0x01) != 0) break;
            }
            payload = ms.ToArray();
            return true;
        }

        /// <summary>Sends a message as packets of the negotiated size (type 4: tabular result).</summary>
        public void WriteMessage(byte type, byte[] data)
        {
            int max = Math.Max(512, PacketSize) - 8;
            int off = 0;
            var outBuf = new MemoryStream();
            do
            {
                int n = Math.Min(max, data.Length - off);
                bool last = off + n >= data.Length;
                outBuf.WriteByte(type);
                outBuf.WriteByte((byte)(last ? 1 : 0));
                outBuf.WriteByte((byte)((n + 8) >> 8));
                outBuf.WriteByte((byte)((n + 8) & 0xFF));
                // The SPID is fixed at 0x34 for every connection and every message, whereas SQL
                // Server puts the session's own server process ID in this header field.
                outBuf.WriteByte(0); outBuf.WriteByte(0x34);   // spid
                outBuf.WriteByte(++_packetId);
                outBuf.WriteByte(0);
                outBuf.Write(data, off, n);
                off += n;
            } while (off < data.Length);
            var bytes = outBuf.ToArray();
            _s.Write(bytes, 0, bytes.Length);
            _s.Flush();
        }
    }

    /// <summary>Little-endian byte writer for TDS tokens.</summary>
    sealed class TdsWriter
    {
        readonly MemoryStream _m = new MemoryStream();
        public int Length => (int)_m.Length;
        public byte[] ToArray() => _m.ToArray();
        public void U8(int v) => _m.WriteByte((byte)v);
        public void U16(int v) { _m.WriteByte((byte)v); _m.WriteByte((byte)(v >> 8)); }
        public void U32(uint v) { U16((int)(v & 0xFFFF)); U16((int)(v >> 16)); }
        public void I32(int v) => U32(unchecked((uint)v));
        public void U64(ulong v) { U32((uint)v); U32((uint)(v >> 32)); }
        public void Bytes(byte[] b) => _m.Write(b, 0, b.Length);
        public void Ucs2(string s) => Bytes(Encoding.Unicode.GetBytes(s ?? ""));
        /// <summary>B_VARCHAR: byte count of characters, then UCS-2.</summary>
        public void BVarChar(string s) { s ??= ""; if (s.Length > 255) s = s.Substring(0, 255); U8(s.Length); Ucs2(s); }
        /// <summary>US_VARCHAR: ushort count of characters, then UCS-2.</summary>
        public void UsVarChar(string s) { s ??= ""; if (s.Length > 32000) s = s.Substring(0, 32000); U16(s.Length); Ucs2(s); }
        public void Append(TdsWriter other) { var b = other.ToArray(); Bytes(b); }
    }

    /// <summary>Little-endian reader over one message payload.</summary>
    sealed class TdsReader
    {
        public readonly byte[] Buf;
        public int Pos;
        public TdsReader(byte[] buf, int pos = 0) { Buf = buf; Pos = pos; }
        public bool AtEnd => Pos >= Buf.Length;
        public byte U8() => Buf[Pos++];
        public int U16() { int v = Buf[Pos] | (Buf[Pos + 1] << 8); Pos += 2; return v; }
        public uint U32() { uint v = BitConverter.ToUInt32(Buf, Pos); Pos += 4; return v; }
        public ulong U64() { ulong v = BitConverter.ToUInt64(Buf, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n)
        {
            if (n < 0 || Pos + n > Buf.Length) throw new InvalidDataException("TDS data ends early");
            var b = new byte[n]; Array.Copy(Buf, Pos, b, 0, n); Pos += n; return b;
        }
        public string Ucs2(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
        public string BVarChar() => Ucs2(U8());
        public string UsVarChar() => Ucs2(U16());
        /// <summary>Skips ALL_HEADERS (TDS 7.2+ requests start with them).</summary>
        public void SkipAllHeaders()
        {
            // The headers are stepped over without being read, so a transaction descriptor or any
            // other header a client sends has no effect here, unlike SQL Server, which acts on
            // them. A length under 4 or one running past the payload is silently ignored and
            // nothing is skipped.
            if (Buf.Length - Pos < 4) return;
            uint total = BitConverter.ToUInt32(Buf, Pos);
            if (total >= 4 && Pos + total <= Buf.Length) Pos += (int)total;
        }
    }

    /// <summary>
    /// One TDS type: the TYPE_INFO of a column or parameter. Reads and writes values of that type.
    /// </summary>
    sealed class ColType
    {
        public const byte INTN = 0x26, BITN = 0x68, DECIMALN = 0x6A, NUMERICN = 0x6C, FLTN = 0x6D, MONEYN = 0x6E,
            DATETIMN = 0x6F, GUID = 0x24, DATEN = 0x28, TIMEN = 0x29, DATETIME2N = 0x2A, DTOFFSETN = 0x2B,
            BIGVARBIN = 0xA5, BIGVARCHR = 0xA7, BIGBINARY = 0xAD, BIGCHAR = 0xAF, NVARCHAR = 0xE7, NCHAR = 0xEF,
            IMAGE = 0x22, TEXT = 0x23, NTEXT = 0x63;
        /// <summary>SQL_Latin1_General_CP1_CI_AS.</summary>
        public static readonly byte[] DefaultCollation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static Encoding _ansi;
        static Encoding Ansi => _ansi ??= Encoding.GetEncoding(1252);

        public byte Type;
        public bool Fixed;       // sent as the NOT NULL fixed-length type (INT4, BIT, FLT8, DATETIME, ...)
        public int Len;          // fixed length, or max length in bytes (0xFFFF: PLP "max")
        public byte Prec, Scale;
        public byte[] Coll;

        public bool IsPlp => Len == 0xFFFF && IsUShortLen(Type);
        static bool IsUShortLen(byte t) => t == BIGVARBIN || t == BIGVARCHR || t == BIGBINARY || t == BIGCHAR || t == NVARCHAR || t == NCHAR;
        static bool IsByteLen(byte t) => t == INTN || t == BITN || t == DECIMALN || t == NUMERICN || t == FLTN || t == MONEYN || t == DATETIMN || t == GUID;
        static bool IsLongLen(byte t) => t == IMAGE || t == TEXT || t == NTEXT;
        static bool IsChar(byte t) => t == BIGVARCHR || t == BIGCHAR || t == NVARCHAR || t == NCHAR || t == TEXT || t == NTEXT;
        static int FixedLen(byte t) => t switch
        {
            0x1F => 0, 0x30 => 1, 0x32 => 1, 0x34 => 2, 0x38 => 4, 0x7F => 8, 0x3A => 4, 0x3B => 4, 0x3C => 8, 0x3D => 8, 0x3E => 8, 0x7A => 4,
            _ => -1
        };

        public static ColType Int(int len) => new ColType { Type = INTN, Len = len };
        public static ColType Bit() => new ColType { Type = BITN, Len = 1 };
        public static ColType Float(int len) => new ColType { Type = FLTN, Len = len };
        public static ColType DateTime() => new ColType { Type = DATETIMN, Len = 8 };
        public static ColType Decimal(int prec, int scale)
        {
            prec = Math.Clamp(prec, 1, 38); scale = Math.Clamp(scale, 0, prec);
            return new ColType { Type = DECIMALN, Len = 17, Prec = (byte)prec, Scale = (byte)scale };
        }
        public static ColType NVarChar(long chars) =>
            new ColType { Type = NVARCHAR, Len = chars <= 0 || chars > 4000 ? 0xFFFF : (int)chars * 2, Coll = DefaultCollation };
        public static ColType VarBinary(long bytes) =>
            new ColType { Type = BIGVARBIN, Len = bytes <= 0 || bytes > 8000 ? 0xFFFF : (int)bytes };

        // ---------------------------------------------------------------- reading (client -> server)

        public static ColType ReadTypeInfo(TdsReader r)
        {
            var t = new ColType { Type = r.U8() };
            int fixedLen = FixedLen(t.Type);
            if (fixedLen >= 0) { t.Len = fixedLen; return t; }
            // Only the types listed in these branches are accepted, and any other type code, such
            // as xml or sql_variant, raises NotSupportedException here, while SQL Server accepts
            // those types.
            if (IsByteLen(t.Type))
            {
                t.Len = r.U8();
                if (t.Type == DECIMALN || t.Type == NUMERICN) { t.Prec = r.U8(); t.Scale = r.U8(); }
            }
            else if (t.Type == DATEN) t.Len = 3;
            else if (t.Type == TIMEN || t.Type == DATETIME2N || t.Type == DTOFFSETN) t.Scale = r.U8();
            else if (IsUShortLen(t.Type)) t.Len = r.U16();
            else if (IsLongLen(t.Type)) t.Len = (int)r.U32();
            else throw new NotSupportedException($"TDS type 0x{t.Type:X2} is not supported by the stand-in");
            if (IsChar(t.Type)) t.Coll = r.Bytes(5);
            return t;
        }

        /// <summary>Reads one value of this type; null for SQL NULL.</summary>
        public object ReadValue(TdsReader r)
        {
            byte[] b;
            if (FixedLen(Type) >= 0) b = r.Bytes(Len);
            else if (IsByteLen(Type) || Type == DATEN || Type == TIMEN || Type == DATETIME2N || Type == DTOFFSETN)
            {
                int n = r.U8();
                if (n == 0) return null;
                b = r.Bytes(n);
            }
            else if (IsPlp)
            {
                ulong total = r.U64();
                if (total == ulong.MaxValue) return null;
                var ms = new MemoryStream();
                while (true)
                {
                    int chunk = (int)r.U32();
                    if (chunk == 0) break;
                    ms.Write(r.Bytes(chunk), 0, chunk);
                }
                b = ms.ToArray();
            }
            else if (IsUShortLen(Type))
            {
                int n = r.U16();
                if (n == 0xFFFF) return null;
                b = r.Bytes(n);
            }
            else
            {
                uint n = r.U32();
                if (n == 0xFFFFFFFF) return null;
                b = r.Bytes((int)n);
            }
            return Decode(b);
        }

        object Decode(byte[] b)
        {
            switch (Type)
            {
                case 0x1F: return null;
                case 0x30: return b[0];
                case 0x32: case BITN: return b[0] != 0;
                case 0x34: case 0x38: case 0x7F: case INTN:
                    return b.Length switch { 1 => (object)b[0], 2 => BitConverter.ToInt16(b, 0), 4 => BitConverter.ToInt32(b, 0), _ => BitConverter.ToInt64(b, 0) };
                case 0x3B: case 0x3E: case FLTN:
                    return b.Length == 4 ? (object)BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                case 0x3C: case 0x7A: case MONEYN:
                    if (b.Length == 4) return BitConverter.ToInt32(b, 0) / 10000m;
                    return (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
                case 0x3A: case 0x3D: case DATETIMN:
                    if (b.Length == 4)
                        return new System.DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                    return new System.DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0))
                        .AddTicks((long)Math.Round(BitConverter.ToUInt32(b, 4) * (TimeSpan.TicksPerSecond / 300.0)));
                case DATEN: return new System.DateTime(1, 1, 1).AddDays(b[0] | (b[1] << 8) | (b[2] << 16));
                case TIMEN: return TimeSpan.FromTicks(ScaledTicks(b, 0, b.Length));
                case DATETIME2N:
                case DTOFFSETN:
                    {
                        int tlen = b.Length - 3 - (Type == DTOFFSETN ? 2 : 0);
                        int days = b[tlen] | (b[tlen + 1] << 8) | (b[tlen + 2] << 16);
                        var dt = new System.DateTime(1, 1, 1).AddDays(days).AddTicks(ScaledTicks(b, 0, tlen));
                        // TDS stores datetimeoffset as UTC time plus an offset in minutes. Here
                        // the offset is added to the UTC time, giving local wall-clock time as a
                        // plain DateTime, and then dropped. SQL Server keeps the value together
                        // with its offset.
                        if (Type == DTOFFSETN) dt = dt.AddMinutes(BitConverter.ToInt16(b, tlen + 3));
                        return dt;
                    }
                case DECIMALN: case NUMERICN:
                    {
                        var mag = new BigInteger(b.AsSpan(1), isUnsigned: true, isBigEndian: false);
                        if (b[0] == 0) mag = -mag;
                        int sc = Scale;
                        // System.Decimal holds at most 28 decimal places, so digits past the 28th
                        // are cut off by integer division, which truncates toward zero. For
                        // example, scale 30 divides the magnitude by 100. SQL Server keeps up to
                        // 38 digits of scale.
                        if (sc > 28) { mag /= BigInteger.Pow(10, sc - 28); sc = 28; }
                        return (decimal)mag / (decimal)BigInteger.Pow(10, sc);
                    }
                case GUID: return new Guid(b).ToString();
                case BIGVARCHR: case BIGCHAR: case TEXT:
                    // Apart from one flag bit in the collation, the collation is ignored and
                    // Windows-1252 is used. SQL Server decodes varchar data with the code page of
                    // the value's own collation.
                    return (Coll != null && (Coll[3] & 0x04) != 0 ? Encoding.UTF8 : Ansi).GetString(b);
                case NVARCHAR: case NCHAR: case NTEXT: return Encoding.Unicode.GetString(b);
                default: return b;
            }
        }

        long ScaledTicks(byte[] b, int off, int len)
        {
            long v = 0;
            for (int i = len - 1; i >= 0; i--) v = (v << 8) | b[off + i];
            for (int s = Scale; s < 7; s++) v *= 10;
            return v;
        }

        // ---------------------------------------------------------------- writing (server -> client)

        /// <summary>The fixed-length type code of a NOT NULL column (SqlClient reads such columns by it), or 0.</summary>
        public byte FixedCode => Type switch
        {
            INTN => Len switch { 1 => (byte)0x30, 2 => (byte)0x34, 4 => (byte)0x38, _ => (byte)0x7F },
            BITN => 0x32,
            FLTN => Len == 4 ? (byte)0x3B : (byte)0x3E,
            DATETIMN => 0x3D,
            _ => 0
        };

        public void WriteTypeInfo(TdsWriter w)
        {
            if (Fixed && FixedCode != 0) { w.U8(FixedCode); return; }
            w.U8(Type);
            if (Type == DECIMALN || Type == NUMERICN) { w.U8(Len); w.U8(Prec); w.U8(Scale); }
            else if (IsByteLen(Type)) w.U8(Len);
            else if (IsUShortLen(Type)) w.U16(Len);
            if (IsChar(Type)) w.Bytes(Coll ?? DefaultCollation);
        }

        /// <summary>Writes a value of this type (only the types the stand-in sends: INTN, BITN, FLTN,
        /// DECIMALN, DATETIMN, NVARCHAR, BIGVARBINARY). The value is converted as needed.</summary>
        public void WriteValue(TdsWriter w, object v)
        {
            if (v is DBNull) v = null;
            if (Fixed && FixedCode != 0)
            {
                // same bytes without the length prefix
                var t = new TdsWriter();
                new ColType { Type = Type, Len = Len }.WriteValue(t, v);
                var b = t.ToArray();
                if (b[0] == 0) throw new InvalidOperationException("NULL in a NOT NULL column");
                w.Bytes(b.AsSpan(1).ToArray());
                return;
            }
            switch (Type)
            {
                case INTN:
                    if (v == null) { w.U8(0); return; }
                    long l = Convert.ToInt64(v, System.Globalization.CultureInfo.InvariantCulture);
                    w.U8(Len);
                    for (int i = 0; i < Len; i++) w.U8((int)(l >> (8 * i)));
                    return;
                case BITN:
                    if (v == null) { w.U8(0); return; }
                    w.U8(1); w.U8(ToBool(v) ? 1 : 0);
                    return;
                case FLTN:
                    if (v == null) { w.U8(0); return; }
                    w.U8(Len);
                    w.Bytes(Len == 4 ? BitConverter.GetBytes(Convert.ToSingle(v, System.Globalization.CultureInfo.InvariantCulture))
                                     : BitConverter.GetBytes(Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture)));
                    return;
                case DECIMALN: case NUMERICN:
                    {
                        if (v == null) { w.U8(0); return; }
                        decimal d = Math.Round(Convert.ToDecimal(v, System.Globalization.CultureInfo.InvariantCulture), Math.Min((int)Scale, 28), MidpointRounding.AwayFromZero);
                        var mag = BigInteger.Abs(ScaleUp(d, Scale));   // |d| * 10^scale
                        var bytes = mag.ToByteArray(isUnsigned: true, isBigEndian: false);
                        w.U8(17); w.U8(d >= 0 ? 1 : 0);
                        for (int i = 0; i < 16; i++) w.U8(i < bytes.Length ? bytes[i] : 0);
                        return;
                    }
                case DATETIMN:
                    {
                        System.DateTime? dt = ToDateTime(v);
                        // A missing value and a date before 1753 are both sent as NULL. SQL Server
                        // instead raises an out-of-range error when a date that datetime cannot
                        // hold is converted to datetime.
                        if (dt == null || dt.Value.Year < 1753) { w.U8(0); return; }
                        var t = dt.Value;
                        int days = (t.Date - new System.DateTime(1900, 1, 1)).Days;
                        long ticks = (long)Math.Round(t.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0));
                        if (ticks >= 300L * 86400) { days++; ticks = 0; }
                        w.U8(8); w.I32(days); w.U32((uint)ticks);
                        return;
                    }
                case NVARCHAR:
                    WriteVarBytes(w, v == null ? null : Encoding.Unicode.GetBytes(ToText(v)));
                    return;
                case BIGVARBIN:
                    WriteVarBytes(w, v == null ? null : v is byte[] bb ? bb : Encoding.UTF8.GetBytes(ToText(v)));
                    return;
                default:
                    throw new NotSupportedException($"writing TDS type 0x{Type:X2}");
            }
        }

        /// <summary>Whether WriteValue sends this value as NULL (null, or a date DATETIME cannot hold).</summary>
        public bool SendsNull(object v) =>
            v == null || v is DBNull || (Type == DATETIMN && (ToDateTime(v) is not System.DateTime d || d.Year < 1753));

        static BigInteger ScaleUp(decimal d, int scale)
        {
            // decimal -> exact unscaled BigInteger at the given scale
            int[] bits = decimal.GetBits(d);
            var mant = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
            int dscale = (bits[3] >> 16) & 0xFF;
            if (dscale < scale) mant *= BigInteger.Pow(10, scale - dscale);
            else if (dscale > scale) mant /= BigInteger.Pow(10, dscale - scale);
            return mant;
        }

        void WriteVarBytes(TdsWriter w, byte[] b)
        {
            if (IsPlp)
            {
                if (b == null) { w.U64(ulong.MaxValue); return; }
                w.U64((ulong)b.Length);
                if (b.Length > 0) { w.U32((uint)b.Length); w.Bytes(b); }
                w.U32(0);
                return;
            }
            if (b == null) { w.U16(0xFFFF); return; }
            if (b.Length > Len) throw new InvalidDataException("value longer than its column");
            w.U16(b.Length); w.Bytes(b);
        }

        public static bool ToBool(object v) => v switch
        {
            bool bo => bo,
            string s => s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase),
            byte[] ba => ba.Length > 0 && ba[ba.Length - 1] != 0,
            _ => Convert.ToInt64(v, System.Globalization.CultureInfo.InvariantCulture) != 0
        };

        public static System.DateTime? ToDateTime(object v)
        {
            switch (v)
            {
                case null: return null;
                case System.DateTime d: return d;
                case DateTimeOffset o: return o.DateTime;
                case byte[] b: return ToDateTime(Encoding.UTF8.GetString(b));
                // A string that does not parse, including one starting with "0000-00-00", becomes
                // null and is therefore sent as NULL. SQL Server raises a conversion error for a
                // string it cannot read as a date.
                case string s:
                    if (s.StartsWith("0000-00-00")) return null;
                    if (System.DateTime.TryParse(s, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var p)) return p;
                    return null;
                default: return Convert.ToDateTime(v, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public static string ToText(object v) => v switch
        {
            null => null,
            string s => s,
            byte[] b => Encoding.UTF8.GetString(b),
            System.DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
            TimeSpan t => t.ToString(),
            bool bo => bo ? "1" : "0",
            IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
            _ => v.ToString()
        };

        /// <summary>The type the stand-in sends back for a parameter of this type (output values).</summary>
        public ColType ReplyType()
        {
            switch (Type)
            {
                // Output values come back in a reduced set of types. Money becomes decimal(19,4);
                // date, datetime2 and datetimeoffset become datetime; varchar and char become
                // nvarchar; and any other type becomes nvarchar(max). SQL Server returns each
                // output parameter in its declared type.
                case INTN: case 0x30: case 0x34: case 0x38: case 0x7F:
                    return Int(Type == INTN ? Len : FixedLen(Type));
                case BITN: case 0x32: return Bit();
                case FLTN: case 0x3B: case 0x3E: return Float(Type == FLTN ? Len : FixedLen(Type));
                case DECIMALN: case NUMERICN: return Decimal(Prec, Scale);
                case MONEYN: case 0x3C: case 0x7A: return Decimal(19, 4);
                case DATETIMN: case 0x3A: case 0x3D: case DATEN: case DATETIME2N: case DTOFFSETN: return DateTime();
                case BIGVARBIN: case BIGBINARY: case IMAGE: return VarBinary(IsPlp || Type == IMAGE ? 0 : Len);
                case NVARCHAR: case NCHAR: return NVarChar(IsPlp ? 0 : Math.Max(1, Len / 2));
                case BIGVARCHR: case BIGCHAR: return NVarChar(IsPlp ? 0 : Math.Max(1, Len));
                default: return NVarChar(0);
            }
        }
    }
}

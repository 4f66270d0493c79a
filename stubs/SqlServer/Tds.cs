// Stand-in for Microsoft SQL Server: the TDS tokens it writes and the RPC parameters it reads.
using System.Numerics;
using System.Text;
using Npgsql;

/// <summary>
/// Tokens builds the bytes of one reply message in memory for Session to send. RpcReader walks the
/// parameters of an RPC request in order and turns each supported TDS type into a .NET value or
/// null.
/// </summary>
class Tokens
{
    // Latin1_General_CI_AS: LCID 1033, sort id 52 (code page 1252).
    public static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    readonly MemoryStream buffer = new();

    public byte[] ToArray() => buffer.ToArray();
    public void Byte(byte b) => buffer.WriteByte(b);
    public void Bytes(byte[] b) => buffer.Write(b);
    public void UShort(int v) => buffer.Write(BitConverter.GetBytes((ushort)v));
    public void Int(int v) => buffer.Write(BitConverter.GetBytes(v));
    void BVarChar(string s) { Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    void UsVarChar(string s) { UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    public void EnvChange(byte type, byte[] value, byte[] old, bool unicode)
    {
        Byte(0xE3);
        UShort(3 + value.Length + old.Length);
        Byte(type);
        Byte((byte)(unicode ? value.Length / 2 : value.Length));
        Bytes(value);
        Byte((byte)(unicode ? old.Length / 2 : old.Length));
        Bytes(old);
    }

    public void Done(byte token, int status, long count)
    {
        Byte(token);
        UShort(status);
        UShort(0xC1);
        buffer.Write(BitConverter.GetBytes(count));
    }

    public void Error(string message, string state)
    {
        var body = new Tokens();
        // Every error carries number 50000, state 1 and class 16 whatever the failure, unlike SQL
        // Server, which reports the error's own number and severity.
        body.Int(50000);
        body.Byte(1);
        body.Byte(16);
        body.UsVarChar(message);
        body.BVarChar("localhost");
        body.BVarChar("");
        body.Int(1);
        var bytes = body.ToArray();
        Byte(0xAA);
        UShort(bytes.Length);
        Bytes(bytes);
    }

    void NVarCharMaxType() { Byte(0xE7); UShort(0xFFFF); Bytes(Collation); }

    void Plp(string value)
    {
        if (value == null) { buffer.Write(BitConverter.GetBytes(ulong.MaxValue)); return; }
        var bytes = Encoding.Unicode.GetBytes(value);
        buffer.Write(BitConverter.GetBytes((ulong)bytes.Length));
        if (bytes.Length > 0) { Int(bytes.Length); Bytes(bytes); }
        Int(0);
    }

    // One result set: every column as nvarchar(max), named as the statement spells it.
    public void ResultSet(NpgsqlDataReader reader, string sql, byte doneToken)
    {
        Byte(0x81);
        UShort(reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            Int(0);
            UShort(0x0001);
            NVarCharMaxType();
            BVarChar(TSql.Spelling(reader.GetName(i), sql));
        }
        long rows = 0;
        while (reader.Read())
        {
            Byte(0xD1);
            for (int i = 0; i < reader.FieldCount; i++) Plp(Session.Value(reader, i));
            rows++;
        }
        Done(doneToken, 0x11, rows);
    }

    public void ReturnValue(int ordinal, string name, string value)
    {
        Byte(0xAC);
        UShort(ordinal);
        BVarChar(name);
        Byte(0x01);
        Int(0);
        UShort(0x0001);
        NVarCharMaxType();
        Plp(value);
    }
}

class RpcReader(byte[] data, int position)
{
    int pos = position;
    public bool End => pos >= data.Length;
    byte Byte() => data[pos++];
    public int UShort() { int v = BitConverter.ToUInt16(data, pos); pos += 2; return v; }
    int Int() { int v = BitConverter.ToInt32(data, pos); pos += 4; return v; }
    byte[] Take(int n) { var b = data[pos..(pos + n)]; pos += n; return b; }
    string Unicode(int chars) => Encoding.Unicode.GetString(Take(chars * 2));

    public string ProcedureName()
    {
        int length = UShort();
        if (length != 0xFFFF) return Unicode(length);
        return UShort() == 10 ? "sp_executesql" : "sp_unknown";
    }

    public (string, bool, object) Parameter()
    {
        string name = Unicode(Byte());
        bool output = (Byte() & 0x01) != 0;
        return (name, output, Value());
    }

    object Value()
    {
        byte type = Byte();
        switch (type)
        {
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    int max = UShort();
                    bool text = type != 0xA5 && type != 0xAD;
                    if (text) Take(5);
                    byte[] bytes;
                    if (max == 0xFFFF)
                    {
                        ulong total = BitConverter.ToUInt64(Take(8));
                        if (total == ulong.MaxValue) return null;
                        var all = new MemoryStream();
                        for (int chunk = Int(); chunk != 0; chunk = Int()) all.Write(Take(chunk));
                        bytes = all.ToArray();
                    }
                    else
                    {
                        int length = UShort();
                        if (length == 0xFFFF) return null;
                        bytes = Take(length);
                    }
                    if (!text) return Convert.ToHexString(bytes);
                    return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
                }
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                {
                    Byte();
                    int length = Byte();
                    if (length == 0) return null;
                    var b = Take(length);
                    return type switch
                    {
                        0x26 => length switch { 1 => b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) },
                        0x68 => b[0] != 0,
                        0x6D => length == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b),
                        0x6E => length == 4 ? BitConverter.ToInt32(b) / 10000m
                            : (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m,
                        0x6F => length == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                            : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b)).AddMilliseconds(BitConverter.ToUInt32(b, 4) * 10 / 3.0),
                        _ => new Guid(b),
                    };
                }
            case 0x6A: case 0x6C:
                {
                    Byte(); Byte();
                    int scale = Byte();
                    int length = Byte();
                    if (length == 0) return null;
                    int sign = Byte();
                    var magnitude = new BigInteger(Take(length - 1), isUnsigned: true);
                    decimal value = (decimal)magnitude / (decimal)Math.Pow(10, scale);
                    return sign == 1 ? value : -value;
                }
            case 0x28: case 0x29: case 0x2A: case 0x2B:
                {
                    int scale = type == 0x28 ? 0 : Byte();
                    int length = Byte();
                    if (length == 0) return null;
                    var b = Take(length);
                    int timeLength = type == 0x28 ? 0 : (scale <= 2 ? 3 : scale <= 4 ? 4 : 5);
                    long ticks = 0;
                    for (int i = timeLength - 1; i >= 0; i--) ticks = (ticks << 8) | b[i];
                    var time = TimeSpan.FromTicks(ticks * (long)Math.Pow(10, 7 - scale));
                    if (type == 0x29) return time;
                    int days = b[timeLength] | (b[timeLength + 1] << 8) | (b[timeLength + 2] << 16);
                    return new DateTime(1, 1, 1).AddDays(days).Add(time);
                }
            default:
                // SQL Server accepts more parameter types. Here any other type throws out of Run
                // uncaught, which ends the session and closes the connection.
                throw new NotSupportedException("TDS type 0x" + type.ToString("X2"));
        }
    }
}

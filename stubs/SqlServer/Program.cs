// Stand-in for Microsoft SQL Server (no registry serves it): a small TDS 7.4 server on 127.0.0.1:1433
// for System.Data.SqlClient's managed client (pre-login without encryption, LOGIN7, SQL batches, RPC of
// sp_executesql and of named procedures). Each statement is handed to PostgreSQL through Npgsql after the
// T-SQL that PostgreSQL lacks is bridged (see TSql.cs and compat.sql). Values travel as text.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Npgsql;

// Accepts TDS connections in a loop and runs each one as a Session on its own task. Each Session
// has its own PostgreSQL connection, which it opens at login. A Session reads each client message,
// dispatches it by packet type and answers with one reply message of tokens.
var postgres = Environment.GetEnvironmentVariable("PG_CONNECTION")
    ?? "Host=127.0.0.1;Username=backoffice;Password=backoffice;Database=backoffice";
var listener = new TcpListener(IPAddress.Loopback, int.Parse(Environment.GetEnvironmentVariable("TDS_PORT") ?? "1433"));
listener.Start();
Console.WriteLine("SQL Server stand-in listening on " + listener.LocalEndpoint);
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => new Session(client, postgres).Run());
}

class Session(TcpClient client, string postgres)
{
    const int PacketSize = 4096;
    readonly NetworkStream stream = client.GetStream();
    NpgsqlConnection db;

    public void Run()
    {
        try
        {
            using (client)
            using (db = new NpgsqlConnection(postgres))
                while (true)
                {
                    var (type, payload) = ReadMessage();
                    var reply = new Tokens();
                    switch (type)
                    {
                        case 0x12: Send(0x04, PreLogin()); continue;
                        // The LOGIN7 payload is never read, so any user name and password are
                        // accepted and the login always succeeds with database master, unlike SQL
                        // Server, which checks the credentials.
                        case 0x10: db.Open(); Login(reply); break;
                        case 0x01: Execute(reply, TSql.Rewrite(Text(payload, HeadersLength(payload))), null); break;
                        case 0x03: Rpc(reply, payload); break;
                        case 0x06: reply.Done(0xFD, 0x20, 0); break;
                        default: reply.Done(0xFD, 0, 0); break;
                    }
                    Send(0x04, reply.ToArray());
                }
        }
        catch (EndOfStreamException) { }
        catch (IOException) { }
    }

    (byte, byte[]) ReadMessage()
    {
        var message = new MemoryStream();
        byte type, status;
        do
        {
            var header = ReadExactly(8);
            type = header[0];
            status = header[1];
            int length = (header[2] << 8) | header[3];
            message.Write(ReadExactly(length - 8));
        } while ((status & 0x01) == 0);
        return (type, message.ToArray());
    }

    byte[] ReadExactly(int count)
    {
        var buffer = new byte[count];
        stream.ReadExactly(buffer);
        return buffer;
    }

    void Send(byte type, byte[] payload)
    {
        int offset = 0;
        byte packet = 1;
        do
        {
            int length = Math.Min(PacketSize - 8, payload.Length - offset);
            bool last = offset + length >= payload.Length;
            int total = length + 8;
            stream.Write([type, (byte)(last ? 1 : 0), (byte)(total >> 8), (byte)total, 0, 0, packet++, 0]);
            stream.Write(payload, offset, length);
            offset += length;
        } while (offset < payload.Length);
    }

    static byte[] PreLogin()
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, terminator; then their data.
        byte[] data = [15, 0, 0x07, 0xD0, 0, 0, 0x02, 0, 0, 0, 0, 0, 0];
        var options = new List<byte>();
        (byte token, int length)[] layout = [(0, 6), (1, 1), (2, 1), (3, 4), (4, 1)];
        int offset = layout.Length * 5 + 1;
        foreach (var (token, length) in layout)
        {
            options.AddRange([token, (byte)(offset >> 8), (byte)offset, 0, (byte)length]);
            offset += length;
        }
        options.Add(0xFF);
        options.AddRange(data);
        return options.ToArray();
    }

    static void Login(Tokens reply)
    {
        reply.EnvChange(1, Encoding.Unicode.GetBytes("backoffice"), Encoding.Unicode.GetBytes("master"), true);
        reply.EnvChange(7, Tokens.Collation, [], false);
        reply.EnvChange(4, Encoding.Unicode.GetBytes("4096"), Encoding.Unicode.GetBytes("4096"), true);
        var name = Encoding.Unicode.GetBytes("Microsoft SQL Server");
        reply.Byte(0xAD);
        reply.UShort(1 + 4 + 1 + name.Length + 4);
        reply.Bytes([1, 0x74, 0, 0, 4, (byte)(name.Length / 2)]);
        reply.Bytes(name);
        reply.Bytes([15, 0, 0x07, 0xD0]);
        reply.Done(0xFD, 0, 0);
    }

    static int HeadersLength(byte[] payload) => BitConverter.ToInt32(payload, 0);
    static string Text(byte[] payload, int offset) => Encoding.Unicode.GetString(payload, offset, payload.Length - offset);

    void Rpc(Tokens reply, byte[] payload)
    {
        var r = new RpcReader(payload, HeadersLength(payload));
        string procedure = r.ProcedureName();
        r.UShort();
        var parameters = new List<(string Name, bool Output, object Value)>();
        while (!r.End) parameters.Add(r.Parameter());
        if (procedure == "sp_executesql")
        {
            string sql = (string)parameters[0].Value;
            var values = parameters.Skip(2).ToDictionary(p => p.Name.TrimStart('@'), p => p.Value, StringComparer.OrdinalIgnoreCase);
            Execute(reply, TSql.Rewrite(TSql.Bind(sql, values)), null);
            return;
        }
        string name = procedure.Replace("[", "").Replace("]", "");
        if (name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) name = name[4..];
        string arguments = string.Join(", ", parameters.Where(p => !p.Output)
            .Select(p => "\"" + p.Name.TrimStart('@').ToLowerInvariant() + "\" => " + TSql.Literal(p.Value)));
        Execute(reply, "select * from " + name + "(" + arguments + ")", parameters.Where(p => p.Output).Select(p => p.Name).ToList());
    }

    // Runs the statement and answers with its result sets; a procedure call (outputs not null) runs in a
    // transaction so that returned refcursors can be fetched, and ends with the output parameters' values.
    void Execute(Tokens reply, string sql, List<string> outputs)
    {
        bool procedure = outputs != null;
        byte done = procedure ? (byte)0xFF : (byte)0xFD;
        NpgsqlTransaction transaction = procedure ? db.BeginTransaction() : null;
        try
        {
            var cursors = new List<string>();
            var outputValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int affected;
            using (var command = new NpgsqlCommand(sql, db, transaction))
            using (var reader = command.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount == 0) continue;
                    if (procedure && reader.FieldCount == 1 && reader.GetDataTypeName(0) == "refcursor")
                        while (reader.Read()) cursors.Add(reader.GetString(0));
                    else if (procedure && reader.GetDataTypeName(0) == "void")
                        while (reader.Read()) { }
                    else if (procedure && outputs.Count > 0)
                    {
                        if (reader.Read())
                            for (int i = 0; i < reader.FieldCount; i++) outputValues[reader.GetName(i)] = Value(reader, i);
                        while (reader.Read()) { }
                    }
                    else
                        reply.ResultSet(reader, sql, done);
                } while (reader.NextResult());
                affected = reader.RecordsAffected;
            }
            foreach (var cursor in cursors)
            {
                using var fetch = new NpgsqlCommand("fetch all from \"" + cursor.Replace("\"", "\"\"") + "\"", db, transaction);
                using var reader = fetch.ExecuteReader();
                reply.ResultSet(reader, sql, done);
            }
            transaction?.Commit();
            if (procedure)
            {
                // The procedure's return status is always sent as 0, whereas SQL Server sends the
                // value the procedure returns.
                reply.Byte(0x79);
                reply.Int(0);
                for (int i = 0; i < outputs.Count; i++)
                {
                    outputValues.TryGetValue(outputs[i].TrimStart('@'), out var value);
                    reply.ReturnValue(i, outputs[i], value);
                }
                reply.Done(0xFE, 0, 0);
            }
            else
                reply.Done(0xFD, affected >= 0 ? 0x10 : 0, Math.Max(affected, 0));
        }
        catch (Exception e) when (e is not IOException)
        {
            transaction?.Rollback();
            reply.Error(e is PostgresException p ? p.MessageText : e.Message, null);
            reply.Done(procedure ? (byte)0xFE : (byte)0xFD, 0x02, 0);
        }
    }

    internal static string Value(NpgsqlDataReader reader, int i)
    {
        if (reader.IsDBNull(i)) return null;
        object value = reader.GetValue(i);
        return value switch
        {
            DateTime d => d.ToString(d.TimeOfDay == TimeSpan.Zero && reader.GetDataTypeName(i) == "date" ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.fff"),
            IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
            _ => value.ToString(),
        };
    }
}

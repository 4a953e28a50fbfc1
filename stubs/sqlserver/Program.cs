// Stand-in for SQL Server, not the real server: a small TDS listener on 127.0.0.1:1433 that hands
// every statement to a local PostgreSQL, one PostgreSQL database (lower-case name) per SQL Server
// database. It speaks only what the ShipWeight programs use: PRELOGIN without encryption, LOGIN7
// (the integrated login is accepted as it comes), SQL batches and sp_executesql with NVARCHAR
// parameters, and results as COLMETADATA/ROW/DONE, errors as an ERROR token.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

string postgres = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_POSTGRES")
    ?? "Host=127.0.0.1;Username=shipweight;Password=shipweight;Pooling=false";
var listener = new TcpListener(IPAddress.Loopback, 1433);
listener.Start();
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:1433");
while (true)
{
    TcpClient client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => new Session(client, postgres).Run());
}

class Session
{
    // SQL_Latin1_General_CP1_CI_AS: LCID 0x0409 with the ignore-case, -kana and -width flags, sort 52.
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly string postgres;
    NpgsqlConnection db;
    // The database's tables and columns, lower case to spelling: T-SQL names ignore case.
    Dictionary<string, string> names;

    public Session(TcpClient client, string postgres)
    {
        this.client = client;
        stream = client.GetStream();
        this.postgres = postgres;
    }

    public void Run()
    {
        try
        {
            byte[] message;
            int type;
            while ((message = ReadMessage(out type)) != null)
            {
                if (type == 0x12) PreLogin();
                else if (type == 0x10) { if (!Login(message)) break; }
                else if (type == 1) Execute(Encoding.Unicode.GetString(message, AllHeadersLength(message), message.Length - AllHeadersLength(message)), new List<NpgsqlParameter>(), false);
                else if (type == 3) Rpc(message);
            }
        }
        catch (Exception e) when (e is IOException || e is SocketException)
        {
        }
        finally
        {
            db?.Dispose();
            client.Close();
        }
    }

    byte[] ReadMessage(out int type)
    {
        var message = new MemoryStream();
        int status;
        type = 0;
        do
        {
            byte[] header = ReadExact(8);
            if (header == null) return null;
            type = header[0];
            status = header[1];
            message.Write(ReadExact((header[2] << 8 | header[3]) - 8));
        } while ((status & 1) == 0);
        return message.ToArray();
    }

    byte[] ReadExact(int count)
    {
        var buffer = new byte[count];
        for (int read = 0, n; read < count; read += n)
            if ((n = stream.Read(buffer, read, count - read)) == 0) return null;
        return buffer;
    }

    // A reply goes out as tabular-result packets (type 4) of at most 4096 bytes.
    void Send(params byte[][] tokens)
    {
        byte[] body = tokens.SelectMany(t => t).ToArray();
        byte packetId = 1;
        for (int offset = 0; offset < body.Length || offset == 0; offset += 4088)
        {
            int length = Math.Min(4088, body.Length - offset);
            bool last = offset + length >= body.Length;
            stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 });
            stream.Write(body, offset, length);
            if (last) break;
        }
    }

    void PreLogin()
    {
        // Options VERSION, ENCRYPTION (2: not supported) and MARS (off), then the terminator.
        Send(new byte[] { 0, 0, 16, 0, 6, 1, 0, 22, 0, 1, 4, 0, 23, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2, 0 });
    }

    bool Login(byte[] login)
    {
        string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), 2 * BitConverter.ToUInt16(login, 70));
        try
        {
            db = new NpgsqlConnection(postgres + ";Database=" + database.ToLowerInvariant());
            db.Open();
            names = new Dictionary<string, string>();
            using (var command = new NpgsqlCommand("SELECT table_name, column_name FROM information_schema.columns WHERE table_schema = 'dbo'", db))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    for (int i = 0; i < 2; i++) names[reader.GetString(i).ToLowerInvariant()] = reader.GetString(i);
        }
        catch (Exception e) when (e is NpgsqlException)
        {
            Send(Error(4060, string.Format("Cannot open database \"{0}\" requested by the login. The login failed. ({1})", database, e.Message)), Done(0xFD, 2, 0, 0));
            return false;
        }
        var token = new Token(0xE3);
        token.Byte(1).BString(database).BString("master");
        var collation = new Token(0xE3);
        collation.Byte(7).Byte(5).Bytes(Collation).Byte(0);
        var loginAck = new Token(0xAD);
        loginAck.Byte(1).Bytes(new byte[] { 0x74, 0, 0, 4 }).BString("SQL Server stand-in").Bytes(new byte[] { 16, 0, 0, 0 });
        Send(token.ToArray(), collation.ToArray(), loginAck.ToArray(), Done(0xFD, 0, 0, 0));
        return true;
    }

    static int AllHeadersLength(byte[] message)
    {
        return BitConverter.ToInt32(message, 0);
    }

    // sp_executesql (procedure id 10), the only procedure the client calls: the statement, its
    // declarations, then the parameters.
    void Rpc(byte[] message)
    {
        int at = AllHeadersLength(message) + 6;
        var values = new List<string>();
        var parameterNames = new List<string>();
        while (at < message.Length)
        {
            parameterNames.Add(Encoding.Unicode.GetString(message, at + 1, 2 * message[at]));
            at += 1 + 2 * message[at] + 1;
            values.Add(ReadNVarChar(message, ref at));
        }
        var parameters = new List<NpgsqlParameter>();
        for (int i = 2; i < values.Count; i++)
            parameters.Add(new NpgsqlParameter(parameterNames[i], NpgsqlDbType.Unknown) { Value = (object)values[i] ?? DBNull.Value });
        Execute(values[0], parameters, true);
    }

    static string ReadNVarChar(byte[] message, ref int at)
    {
        if (message[at] != 0xE7 && message[at] != 0xEF) throw new NotSupportedException("parameter type " + message[at]);
        at += 3 + 5;
        int length = BitConverter.ToUInt16(message, at);
        at += 2;
        if (length == 0xFFFF) return null;
        at += length;
        return Encoding.Unicode.GetString(message, at - length, length);
    }

    // A batch ends with DONE; a procedure call gives DONEINPROC for each result, its return status
    // and a final DONEPROC.
    void Execute(string sql, List<NpgsqlParameter> parameters, bool rpc)
    {
        var reply = new List<byte[]>();
        int done = rpc ? 0xFF : 0xFD;
        int status = 0;
        try
        {
            using (var command = new NpgsqlCommand(Translate(sql), db))
            {
                command.Parameters.AddRange(parameters.ToArray());
                using (var reader = command.ExecuteReader())
                {
                    do
                    {
                        reply.Add(ColumnMetadata(reader, sql));
                        long rows = 0;
                        while (reader.Read())
                        {
                            reply.Add(Row(reader));
                            rows++;
                        }
                        reply.Add(Done(done, 0x10 | 1, 0xC1, rows));
                    } while (reader.NextResult());
                }
            }
        }
        catch (Exception e) when (e is NpgsqlException || e is NotSupportedException || e is InvalidOperationException)
        {
            reply.Add(Error(50000, e.Message));
            status = 2;
        }
        if (rpc) reply.Add(new Token(0x79).Bytes(BitConverter.GetBytes(0)).ToArray());
        reply.Add(Done(rpc ? 0xFE : 0xFD, status, 0, 0));
        Send(reply.ToArray());
    }

    // T-SQL to PostgreSQL: [name] and the names of this database's tables and columns become quoted
    // names spelled as the table spells them, and COUNT(*) is an int, as SQL Server types it.
    string Translate(string sql)
    {
        var result = new StringBuilder();
        foreach (Match m in Regex.Matches(sql, @"'([^']|'')*'|\[([^\]]|\]\])*\]|@?[A-Za-z_][A-Za-z0-9_]*|.", RegexOptions.Singleline))
        {
            string token = m.Value;
            if (token.StartsWith("["))
                token = Quote(token.Substring(1, token.Length - 2).Replace("]]", "]"));
            else if (names.ContainsKey(token.ToLowerInvariant()))
                token = Quote(token);
            result.Append(token);
        }
        return Regex.Replace(result.ToString(), @"\bcount\s*\(\s*\*\s*\)", "count(*)::int", RegexOptions.IgnoreCase);
    }

    string Quote(string name)
    {
        string spelling;
        if (!names.TryGetValue(name.ToLowerInvariant(), out spelling)) spelling = name;
        return "\"" + spelling.Replace("\"", "\"\"") + "\"";
    }

    // A result column comes back under the name that the query spells, else the table's.
    static byte[] ColumnMetadata(NpgsqlDataReader reader, string sql)
    {
        var token = new Token(0x81);
        token.UShort(reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            token.Bytes(new byte[] { 0, 0, 0, 0, 1, 0 });
            Type type = reader.GetFieldType(i);
            if (type == typeof(int)) token.Byte(0x26).Byte(4);
            else if (type == typeof(double)) token.Byte(0x6D).Byte(8);
            else if (type == typeof(DateTime)) token.Byte(0x6F).Byte(8);
            else token.Byte(0xE7).UShort(8000).Bytes(Collation);
            Match spelled = Regex.Match(sql, @"\b" + Regex.Escape(reader.GetName(i)) + @"\b", RegexOptions.IgnoreCase);
            token.BString(spelled.Success ? spelled.Value : reader.GetName(i));
        }
        return token.ToArray();
    }

    static byte[] Row(NpgsqlDataReader reader)
    {
        var token = new Token(0xD1);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            Type type = reader.GetFieldType(i);
            object value = reader.GetValue(i);
            bool isNull = value == DBNull.Value;
            if (type == typeof(int)) { if (isNull) token.Byte(0); else token.Byte(4).Bytes(BitConverter.GetBytes((int)value)); }
            else if (type == typeof(double)) { if (isNull) token.Byte(0); else token.Byte(8).Bytes(BitConverter.GetBytes((double)value)); }
            else if (type == typeof(DateTime))
            {
                if (isNull) { token.Byte(0); continue; }
                // DATETIME: days since 1900-01-01, then 300ths of a second since midnight.
                var time = (DateTime)value;
                token.Byte(8).Bytes(BitConverter.GetBytes((int)(time.Date - new DateTime(1900, 1, 1)).TotalDays))
                    .Bytes(BitConverter.GetBytes((int)Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3)));
            }
            else if (isNull) token.UShort(0xFFFF);
            else
            {
                string text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                byte[] bytes = Encoding.Unicode.GetBytes(text.Length > 4000 ? text.Substring(0, 4000) : text);
                token.UShort(bytes.Length).Bytes(bytes);
            }
        }
        return token.ToArray();
    }

    static byte[] Done(int type, int status, int command, long rows)
    {
        return new Token(type).UShort(status).UShort(command).Bytes(BitConverter.GetBytes(rows)).ToArray();
    }

    static byte[] Error(int number, string message)
    {
        var token = new Token(0xAA);
        token.Bytes(BitConverter.GetBytes(number)).Byte(1).Byte(16).UShort(message.Length).Bytes(Encoding.Unicode.GetBytes(message))
            .BString("localhost").BString("").Bytes(BitConverter.GetBytes(1));
        return token.ToArray();
    }
}

// One token: its type byte, then (for the tokens that carry one) a two-byte length before the data.
class Token
{
    readonly int type;
    readonly MemoryStream data = new MemoryStream();

    public Token(int type)
    {
        this.type = type;
    }

    public Token Byte(int value) { data.WriteByte((byte)value); return this; }
    public Token UShort(int value) { return Bytes(BitConverter.GetBytes((ushort)value)); }
    public Token Bytes(byte[] value) { data.Write(value); return this; }
    public Token BString(string value) { Byte(value.Length); return Bytes(Encoding.Unicode.GetBytes(value)); }

    public byte[] ToArray()
    {
        var result = new MemoryStream();
        result.WriteByte((byte)type);
        // COLMETADATA, ROW, the DONE tokens and RETURNSTATUS have no length of their own.
        if (type != 0x81 && type != 0xD1 && type != 0xFD && type != 0xFE && type != 0xFF && type != 0x79)
            result.Write(BitConverter.GetBytes((ushort)data.Length));
        data.WriteTo(result);
        return result.ToArray();
    }
}

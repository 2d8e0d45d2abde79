// Part of the SQL Server stand-in: one client's TDS session (PRELOGIN, LOGIN7, SQL batch, RPC sp_executesql,
// transaction manager requests), answered from the SQLite database the login names.
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

sealed class Connection(TcpClient client)
{
    // Chinese_PRC_CI_AS: LCID 0x0804, ignore case, kana and width
    static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
    static readonly Encoding Ansi = Encoding.GetEncoding(936);
    static long transactions;
    NetworkStream stream;
    SqliteConnection db;
    Engine engine;
    byte[] transaction;
    BinaryWriter output;

    public void Serve()
    {
        using (client)
        {
            try
            {
                stream = client.GetStream();
                while (true)
                {
                    (byte type, byte status, byte[] body) = Receive();
                    MemoryStream buffer = new MemoryStream();
                    output = new BinaryWriter(buffer);
                    if ((status & 0x08) != 0 && transaction != null)
                    {
                        // a pooled connection's reset rolls back what it left open
                        engine.Run("rollback", new List<(string, object)>());
                        transaction = null;
                    }
                    switch (type)
                    {
                        case 0x12: Prelogin(); break;
                        case 0x10: Login(body); break;
                        case 0x01: Execute(Encoding.Unicode.GetString(body[Headers(body)..]), new List<(string, object)>(), false); break;
                        case 0x03: Rpc(body); break;
                        case 0x0E: Transaction(BitConverter.ToUInt16(body, Headers(body))); Done(0xFD, 0, 0, 0); break;
                    }
                    Send(buffer.ToArray());
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                db?.Dispose();
            }
        }
    }

    static int Headers(byte[] body) => BitConverter.ToInt32(body, 0);

    byte[] Read(int count)
    {
        byte[] bytes = new byte[count];
        stream.ReadExactly(bytes);
        return bytes;
    }

    (byte, byte, byte[]) Receive()
    {
        MemoryStream body = new MemoryStream();
        byte[] first = null, header;
        do
        {
            header = Read(8);
            first ??= header;
            body.Write(Read((header[2] << 8 | header[3]) - 8));
        } while ((header[1] & 0x01) == 0);
        return (first[0], first[1], body.ToArray());
    }

    void Send(byte[] message)
    {
        int offset = 0;
        for (byte packet = 1; ; packet++)
        {
            int length = Math.Min(4088, message.Length - offset);
            bool last = offset + length == message.Length;
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packet, 0 });
            stream.Write(message, offset, length);
            offset += length;
            if (last) return;
        }
    }

    void Prelogin()
    {
        // VERSION 10.50, ENCRYPTION not supported, MARS off
        output.Write(new byte[] { 0x00, 0, 16, 0, 6, 0x01, 0, 22, 0, 1, 0x04, 0, 23, 0, 1, 0xFF, 10, 50, 0, 0, 0, 0, 0x02, 0x00 });
    }

    /// <summary>
    /// Unlike SQL Server, which authenticates the login, this stub checks no login name or
    /// password. It reads only the database name from the LOGIN7 body and accepts the client
    /// whenever that database's file exists.
    /// </summary>
    void Login(byte[] body)
    {
        string name = Encoding.Unicode.GetString(body, BitConverter.ToUInt16(body, 68), BitConverter.ToUInt16(body, 70) * 2);
        name = name == "" ? "master" : name;
        if (!File.Exists(Database.File(name)))
        {
            Error(4060, 11, $"Cannot open database \"{name}\" requested by the login. The login failed.");
            Done(0xFD, 0x02, 0, 0);
            return;
        }
        db = Database.Open(name);
        engine = new Engine(db);
        EnvChange(1, name, "master");
        EnvChange(7, Collation, new byte[0]);
        byte[] program = Encoding.Unicode.GetBytes("Microsoft SQL Server");
        output.Write((byte)0xAD);
        output.Write((ushort)(10 + program.Length));
        output.Write(new byte[] { 1, 0x74, 0x00, 0x00, 0x04, (byte)(program.Length / 2) });
        output.Write(program);
        output.Write(new byte[] { 10, 50, 0, 0 });
        Done(0xFD, 0, 0, 0);
    }

    /// <summary>
    /// Only begin (5), commit (7) and rollback (8) requests do anything here. SQL Server also
    /// handles other transaction manager requests, which this stub answers with just a DONE token.
    /// It also ignores the isolation level and transaction name sent with a request.
    /// </summary>
    void Transaction(ushort request)
    {
        switch (request)
        {
            case 5:
                engine.Run("begin", new List<(string, object)>());
                transaction = BitConverter.GetBytes(Interlocked.Increment(ref transactions));
                EnvChange(8, transaction, new byte[0]);
                break;
            case 7:
            case 8:
                engine.Run(request == 7 ? "commit" : "rollback", new List<(string, object)>());
                EnvChange((byte)(request == 7 ? 9 : 10), new byte[0], transaction);
                transaction = null;
                break;
        }
    }

    void Rpc(byte[] body)
    {
        int p = Headers(body);
        p += BitConverter.ToUInt16(body, p) == 0xFFFF ? 4 : 2 + BitConverter.ToUInt16(body, p) * 2;
        p += 2;
        List<(string Name, object Value, bool Missing)> values = new List<(string, object, bool)>();
        while (p < body.Length)
        {
            string name = Encoding.Unicode.GetString(body, p + 1, body[p] * 2);
            p += 1 + body[p] * 2;
            bool missing = (body[p++] & 0x02) != 0;
            values.Add((name, Value(body, ref p), missing));
        }
        // sp_executesql: the statement, the parameters' declarations, then the parameters
        (string Name, object Value, bool Missing) absent = values.Skip(2).FirstOrDefault(value => value.Missing);
        if (absent.Name != null)
        {
            Error(8178, 16, $"The parameterized query '({values[1].Value})' expects the parameter '{absent.Name}', which was not supplied.");
            Done(0xFE, 0x02, 0, 0);
            return;
        }
        Execute((string)values[0].Value, values.Skip(2).Select(value => (value.Name, value.Value)).ToList(), true);
    }

    static object Value(byte[] b, ref int p)
    {
        byte type = b[p++];
        switch (type)
        {
            case 0xE7: // NVARCHAR
            case 0xA7: // BIGVARCHAR
            case 0xAF: // BIGCHAR
                int max = BitConverter.ToUInt16(b, p);
                p += 7;
                MemoryStream raw = new MemoryStream();
                if (max == 0xFFFF)
                {
                    // chunked (max) form
                    bool isNull = BitConverter.ToUInt64(b, p) == ulong.MaxValue;
                    p += 8;
                    if (isNull) return null;
                    for (int chunk; (chunk = BitConverter.ToInt32(b, p)) != 0; p += 4 + chunk) raw.Write(b, p + 4, chunk);
                    p += 4;
                }
                else
                {
                    int length = BitConverter.ToUInt16(b, p);
                    p += 2;
                    if (length == 0xFFFF) return null;
                    raw.Write(b, p, length);
                    p += length;
                }
                return (type == 0xE7 ? Encoding.Unicode : Ansi).GetString(raw.ToArray());
            case 0x26: // INTN
            case 0x6A: // DECIMALN
            case 0x6C: // NUMERICN
            case 0x6F: // DATETIMN
                p += type == 0x26 || type == 0x6F ? 1 : 3;
                byte scale = b[p - 1], size = b[p++];
                int at = p;
                p += size;
                if (size == 0) return null;
                switch (type)
                {
                    case 0x26: return size == 1 ? b[at] : size == 2 ? BitConverter.ToInt16(b, at) : size == 4 ? BitConverter.ToInt32(b, at) : BitConverter.ToInt64(b, at);
                    case 0x6F:
                        return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, at)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, at + 4) * 10 / 3.0))
                            .ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                    default:
                        int[] bits = new int[3];
                        Buffer.BlockCopy(b, at + 1, bits, 0, Math.Min(12, size - 1));
                        return new decimal(bits[0], bits[1], bits[2], b[at] == 0, scale);
                }
            default:
                throw new NotSupportedException($"parameter type 0x{type:X2}");
        }
    }

    void Execute(string sql, List<(string, object)> parameters, bool rpc)
    {
        byte done = (byte)(rpc ? 0xFF : 0xFD);
        try
        {
            foreach (Result result in engine.Run(sql, parameters))
            {
                if (result.Names != null) Rows(result);
                if (result.Count >= 0) Done(done, 0x11, (ushort)(result.Names != null ? 0xC1 : 0xC3), result.Count);
            }
            Done((byte)(rpc ? 0xFE : 0xFD), 0, 0, 0);
        }
        catch (Exception ex)
        {
            // Every failure reaches the client as error 50000 at severity 16 with the engine's
            // message. SQL Server would instead report its own error number for each kind of
            // error.
            Error(50000, 16, ex.Message);
            Done((byte)(rpc ? 0xFE : 0xFD), 0x02, 0, 0);
        }
    }

    void Rows(Result result)
    {
        output.Write((byte)0x81);
        output.Write((ushort)result.Names.Length);
        for (int i = 0; i < result.Names.Length; i++)
        {
            output.Write(0);
            output.Write((ushort)0x0001);
            output.Write(result.Kinds[i] switch { 'i' => new byte[] { 0x26, 8 }, 'f' => new byte[] { 0x6D, 8 }, 'd' => new byte[] { 0x6F, 8 }, _ => new byte[] { 0xE7, 0x40, 0x1F } });
            if (result.Kinds[i] == 'n') output.Write(Collation);
            output.Write((byte)result.Names[i].Length);
            output.Write(Encoding.Unicode.GetBytes(result.Names[i]));
        }
        foreach (object[] row in result.Rows)
        {
            output.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                if (row[i] is DBNull)
                {
                    output.Write(result.Kinds[i] == 'n' ? new byte[] { 0xFF, 0xFF } : new byte[] { 0 });
                    continue;
                }
                switch (result.Kinds[i])
                {
                    case 'i': output.Write((byte)8); output.Write(Convert.ToInt64(row[i])); break;
                    case 'f': output.Write((byte)8); output.Write(Convert.ToDouble(row[i])); break;
                    case 'd':
                        TimeSpan time = Convert.ToDateTime(row[i], CultureInfo.InvariantCulture) - new DateTime(1900, 1, 1);
                        output.Write((byte)8);
                        output.Write(time.Days);
                        output.Write((uint)Math.Round((time - TimeSpan.FromDays(time.Days)).TotalMilliseconds * 0.3));
                        break;
                    default:
                        byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(row[i], CultureInfo.InvariantCulture));
                        output.Write((ushort)text.Length);
                        output.Write(text);
                        break;
                }
            }
        }
    }

    void Done(byte token, ushort status, ushort command, long count)
    {
        output.Write(token);
        output.Write(status);
        output.Write(command);
        output.Write(count);
    }

    void Error(int number, byte severity, string message)
    {
        byte[] text = Encoding.Unicode.GetBytes(message);
        output.Write((byte)0xAA);
        output.Write((ushort)(14 + text.Length));
        output.Write(number);
        output.Write(new byte[] { 1, severity });
        output.Write((ushort)message.Length);
        output.Write(text);
        output.Write(new byte[] { 0, 0, 1, 0, 0, 0 });
    }

    void EnvChange(byte kind, object newValue, object oldValue)
    {
        MemoryStream change = new MemoryStream();
        change.WriteByte(kind);
        foreach (object value in new[] { newValue, oldValue })
        {
            byte[] bytes = value as byte[] ?? Encoding.Unicode.GetBytes((string)value);
            change.WriteByte((byte)(value is string text ? text.Length : bytes.Length));
            change.Write(bytes);
        }
        output.Write((byte)0xE3);
        output.Write((ushort)change.Length);
        output.Write(change.ToArray());
    }
}

// Part of the SQL Server stand-in: one client connection, its TDS messages and the tokens it is sent.
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

public sealed class Session
{
    const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, Login7 = 0x10, PreLogin = 0x12;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    readonly TcpClient _client;
    readonly NetworkStream _stream;
    readonly Catalog _catalog;
    int _packetSize = 4096;
    byte _packetId;
    Database _database;
    bool _formatOnly, _browse;

    public Session(TcpClient client, Catalog catalog)
    {
        _client = client;
        _stream = client.GetStream();
        _catalog = catalog;
    }

    public void Run()
    {
        try
        {
            while (ReadMessage(out byte type, out byte status, out byte[] data))
            {
                // Only these two options are cleared, unlike SQL Server, which returns the whole
                // session, its database included, to the state it had after login.
                if ((status & 0x08) != 0)
                    _formatOnly = _browse = false; // connection reset by the pool
                switch (type)
                {
                    case PreLogin: SendPreLogin(); break;
                    case Login7: HandleLogin(data); break;
                    case SqlBatch: HandleBatch(data); break;
                    case Rpc: HandleRpc(data); break;
                    case Attention: Send(w => w.Done(0xFD, 0x20, 0, 0)); break;
                    default: Send(w => Error(w, $"TDS message type 0x{type:X2} is not supported")); break;
                }
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        finally
        {
            _client.Close();
        }
    }

    bool ReadMessage(out byte type, out byte status, out byte[] data)
    {
        var body = new MemoryStream();
        var header = new byte[8];
        type = status = 0;
        do
        {
            if (!ReadExactly(header))
            {
                data = null;
                return false;
            }
            type = header[0];
            status |= header[1];
            var payload = new byte[((header[2] << 8) | header[3]) - 8];
            if (!ReadExactly(payload))
            {
                data = null;
                return false;
            }
            body.Write(payload);
        } while ((header[1] & 0x01) == 0);
        data = body.ToArray();
        return true;
    }

    bool ReadExactly(byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = _stream.Read(buffer, read, buffer.Length - read);
            if (n == 0)
                return false;
            read += n;
        }
        return true;
    }

    void Send(Action<TokenWriter> write)
    {
        var writer = new TokenWriter();
        write(writer);
        byte[] message = writer.ToArray();
        int chunk = _packetSize - 8, offset = 0;
        do
        {
            int length = Math.Min(chunk, message.Length - offset);
            bool last = offset + length >= message.Length;
            var packet = new byte[length + 8];
            packet[0] = Reply;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((length + 8) >> 8);
            packet[3] = (byte)(length + 8);
            packet[6] = ++_packetId;
            Array.Copy(message, offset, packet, 8, length);
            _stream.Write(packet);
            offset += length;
        } while (offset < message.Length);
    }

    void SendPreLogin()
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, MARS (off)
        byte[][] options = { new byte[] { 16, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[] { 0 } };
        byte[] tokens = { 0x00, 0x01, 0x02, 0x04 };
        Send(w =>
        {
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Byte(tokens[i]);
                w.UInt16BigEndian(offset);
                w.UInt16BigEndian(options[i].Length);
                offset += options[i].Length;
            }
            w.Byte(0xFF);
            foreach (var option in options)
                w.Bytes(option);
        });
    }

    void HandleLogin(byte[] data)
    {
        _packetSize = Math.Clamp(BitConverter.ToInt32(data, 8), 512, 32767);
        int offset = BitConverter.ToUInt16(data, 68), length = BitConverter.ToUInt16(data, 70);
        string name = Encoding.Unicode.GetString(data, offset, length * 2);
        // An empty name opens master, whereas SQL Server uses the default database of the login.
        if (name.Length == 0)
            name = "master";
        try
        {
            _database = _catalog.Open(name);
        }
        catch (Exception ex)
        {
            Send(w => Error(w, $"Cannot open database \"{name}\": {ex.Message}", 4060));
            return;
        }
        Send(w =>
        {
            w.EnvChange(1, name, "master");
            w.Byte(0xE3); // ENVCHANGE: SQL collation
            w.UInt16(3 + Collation.Length);
            w.Byte(7);
            w.Byte((byte)Collation.Length);
            w.Bytes(Collation);
            w.Byte(0);
            const string program = "Microsoft SQL Server";
            w.Byte(0xAD); // LOGINACK
            w.UInt16(1 + 4 + 1 + program.Length * 2 + 4);
            w.Byte(1);
            w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.BVarChar(program);
            w.Bytes(new byte[] { 16, 0, 0x07, 0xD0 });
            w.EnvChange(4, _packetSize.ToString(), _packetSize.ToString());
            w.Done(0xFD, 0, 0, 0);
        });
    }

    static int SkipAllHeaders(byte[] data) => BitConverter.ToInt32(data, 0);

    void HandleBatch(byte[] data)
    {
        int start = SkipAllHeaders(data);
        string text = Encoding.Unicode.GetString(data, start, data.Length - start);
        Send(w =>
        {
            if (Execute(w, text, new Dictionary<string, object>(), 0xFD))
                w.Done(0xFD, 0, 0, 0);
        });
    }

    void HandleRpc(byte[] data)
    {
        var reader = new ParameterReader(data, SkipAllHeaders(data));
        string procedure = reader.ProcedureName();
        reader.Skip(2); // option flags
        var values = new List<KeyValuePair<string, object>>();
        while (!reader.AtEnd)
            values.Add(reader.Parameter());
        Send(w =>
        {
            // Only sp_executesql runs; any other procedure gets error 2812, unlike SQL Server,
            // which runs any procedure that exists.
            if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || values.Count == 0)
            {
                Error(w, $"Could not find stored procedure '{procedure}'.", 2812, 0xFE);
                return;
            }
            var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in values.Skip(2))
                parameters[pair.Key] = pair.Value;
            if (Execute(w, (string)values[0].Value, parameters, 0xFF))
            {
                w.Byte(0x79); // RETURNSTATUS
                w.Int32(0);
                w.Done(0xFE, 0, 0, 0);
            }
        });
    }

    /// <summary>Runs the statements of a batch; false after an error, whose tokens end the reply.</summary>
    bool Execute(TokenWriter w, string text, Dictionary<string, object> parameters, byte doneToken)
    {
        foreach (string statement in SqlText.Split(text))
        {
            var option = SqlText.SetOption(statement);
            if (option != null)
            {
                // Other options that SqlText.SetOption recognises are accepted without effect,
                // unlike SQL Server, which applies them.
                if (option.Value.Name == "FMTONLY")
                    _formatOnly = option.Value.On;
                else if (option.Value.Name == "NO_BROWSETABLE")
                    _browse = option.Value.On;
                continue;
            }
            try
            {
                var result = _database.Execute(statement, parameters, _formatOnly);
                if (result == null)
                    continue;
                if (result.Columns != null)
                {
                    w.ColumnMetadata(result.Columns);
                    if (_browse)
                        w.BrowseInfo(result.Columns);
                    foreach (var row in result.Rows)
                        w.Row(result.Columns, row);
                    w.Done(doneToken, 0x11, 0xC1, result.Rows.Count);
                }
                else
                {
                    w.Done(doneToken, result.RecordsAffected >= 0 ? 0x11 : 0x01, result.Command, Math.Max(result.RecordsAffected, 0));
                }
            }
            catch (Exception ex)
            {
                // Every failure is reported as error 50000 with the exception text, unlike SQL
                // Server, which gives each error its own number.
                Error(w, ex.Message, 50000, doneToken == 0xFF ? (byte)0xFE : (byte)0xFD);
                return false;
            }
        }
        return true;
    }

    static void Error(TokenWriter w, string message, int number = 50000, byte doneToken = 0xFD)
    {
        const string server = "ZentaRaStandIn";
        Console.Error.WriteLine($"error {number}: {message}");
        w.Byte(0xAA);
        w.UInt16(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4);
        w.Int32(number);
        w.Byte(1);
        w.Byte(16);
        w.UsVarChar(message);
        w.BVarChar(server);
        w.BVarChar("");
        // The line number is always 1, unlike SQL Server, which reports the line of the batch
        // where the error arose.
        w.Int32(1);
        w.Done(doneToken, 0x02, 0, 0);
    }
}

// Stand-in for SQL Server: one client connection speaking TDS 7.4 (PRELOGIN without encryption,
// LOGIN7, SQL batches, RPC sp_executesql with NVARCHAR parameters); every column goes back as
// NVARCHAR(MAX), and a SQLite error goes back as an ERROR token.
using System.Buffers.Binary;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public class TdsSession
{
    const byte PreLogin = 0x12, Login7 = 0x10, SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, Reply = 0x04;
    const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
    const ushort SelectCommand = 0xC1;
    const int PacketSize = 4096;
    // Latin1_General, case-insensitive, code page 1252.
    static readonly byte[] collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly MemoryStream reply = new();
    SqliteConnection database;

    public TdsSession(TcpClient client)
    {
        this.client = client;
        stream = client.GetStream();
    }

    public void Run()
    {
        try
        {
            using (client)
            {
                while (ReadMessage(out byte type, out byte[] message))
                {
                    switch (type)
                    {
                        case PreLogin: SendPreLogin(); break;
                        case Login7: LogIn(message); break;
                        case SqlBatch: Execute(Encoding.Unicode.GetString(message, AllHeadersLength(message), message.Length - AllHeadersLength(message)), null, false); break;
                        case Rpc: ExecuteRpc(message); break;
                        case Attention: Done(0xFD, DoneAttention, 0, 0); break;
                    }
                    Send();
                }
            }
        }
        catch (IOException) { }
        finally
        {
            database?.Dispose();
        }
    }

    bool ReadMessage(out byte type, out byte[] message)
    {
        var body = new MemoryStream();
        byte[] header = new byte[8];
        type = 0;
        do
        {
            if (!ReadExactly(header)) { message = null; return false; }
            type = header[0];
            byte[] part = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
            if (!ReadExactly(part)) { message = null; return false; }
            body.Write(part);
        } while ((header[1] & 0x01) == 0);
        message = body.ToArray();
        return true;
    }

    bool ReadExactly(byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
            if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                return false;
        return true;
    }

    /// <summary>Sends what was written to reply as one message, in packets of PacketSize.</summary>
    void Send()
    {
        byte[] data = reply.ToArray();
        reply.SetLength(0);
        byte packetId = 1;
        for (int offset = 0; offset < data.Length || offset == 0; offset += PacketSize - 8)
        {
            int length = Math.Min(PacketSize - 8, data.Length - offset);
            byte[] packet = new byte[length + 8];
            packet[0] = Reply;
            packet[1] = (byte)(offset + length >= data.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
            packet[6] = packetId++;
            Array.Copy(data, offset, packet, 8, length);
            stream.Write(packet);
            if (data.Length == 0) break;
        }
    }

    void SendPreLogin()
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, MARS off; then their data.
        byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[] { 0 } };
        byte[] tokens = { 0x00, 0x01, 0x02, 0x04 };
        int offset = options.Length * 5 + 1;
        var data = new MemoryStream();
        for (int i = 0; i < options.Length; i++)
        {
            reply.WriteByte(tokens[i]);
            WriteUInt16BigEndian((ushort)(offset + data.Length));
            WriteUInt16BigEndian((ushort)options[i].Length);
            data.Write(options[i]);
        }
        reply.WriteByte(0xFF);
        data.WriteTo(reply);
    }

    void LogIn(byte[] login)
    {
        string name = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), BitConverter.ToUInt16(login, 70) * 2);
        if (name.Length == 0) name = "master";
        // Any login and password are accepted, and the database named in LOGIN7 is opened or
        // created. SQL Server, by contrast, checks the credentials and refuses the login when the
        // database cannot be opened.
        database = Program.OpenDatabase(name);
        // ENVCHANGE: database, then collation.
        var change = new MemoryStream();
        change.WriteByte(1);
        WriteBVarChar(change, name);
        WriteBVarChar(change, "master");
        Token(0xE3, change.ToArray());
        Token(0xE3, new byte[] { 7, 5 }.Concat(collation).Append((byte)0).ToArray());
        // LOGINACK: T-SQL interface, TDS 7.4, program name and version.
        var ack = new MemoryStream();
        ack.WriteByte(1);
        ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        WriteBVarChar(ack, "Microsoft SQL Server");
        ack.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        Token(0xAD, ack.ToArray());
        Done(0xFD, 0, 0, 0);
    }

    static int AllHeadersLength(byte[] message) => BitConverter.ToInt32(message, 0);

    /// <summary>sp_executesql: the statement, the parameter list, then the parameters by name.</summary>
    void ExecuteRpc(byte[] message)
    {
        int position = AllHeadersLength(message);
        // Only procedure id 10, sp_executesql sent by id, is run; SQL Server runs any procedure,
        // whether it is sent by id or by name.
        if (BitConverter.ToUInt16(message, position) != 0xFFFF || BitConverter.ToUInt16(message, position + 2) != 10)
        {
            Error("Only sp_executesql is supported", 0xFE);
            return;
        }
        position += 6;
        var values = new List<(string name, string value)>();
        while (position < message.Length)
        {
            int nameLength = message[position++];
            string name = Encoding.Unicode.GetString(message, position, nameLength * 2);
            position += nameLength * 2 + 1;
            if (message[position] != 0xE7)
            {
                Error($"Parameter type 0x{message[position]:X2} is not supported; send strings", 0xFE);
                return;
            }
            ushort maxLength = BitConverter.ToUInt16(message, position + 1);
            position += 8;
            values.Add((name, maxLength == 0xFFFF ? ReadPlp(message, ref position) : ReadUsVarChar(message, ref position)));
        }
        // The parameter declaration in the second value is skipped, so values are bound by name as
        // text with no declared type. sp_executesql on SQL Server checks each value against its
        // declared type and converts it.
        Execute(values[0].value, values.Skip(2), true);
    }

    static string ReadUsVarChar(byte[] message, ref int position)
    {
        ushort length = BitConverter.ToUInt16(message, position);
        position += 2;
        if (length == 0xFFFF) return null;
        position += length;
        return Encoding.Unicode.GetString(message, position - length, length);
    }

    static string ReadPlp(byte[] message, ref int position)
    {
        ulong total = BitConverter.ToUInt64(message, position);
        position += 8;
        if (total == ulong.MaxValue) return null;
        var text = new MemoryStream();
        for (int chunk; (chunk = BitConverter.ToInt32(message, position)) != 0; position += chunk)
        {
            position += 4;
            text.Write(message, position, chunk);
        }
        position += 4;
        return Encoding.Unicode.GetString(text.ToArray());
    }

    void Execute(string sql, IEnumerable<(string name, string value)> parameters, bool inProcedure)
    {
        byte doneToken = (byte)(inProcedure ? 0xFF : 0xFD);
        try
        {
            using SqliteCommand command = database.CreateCommand();
            command.CommandText = Program.Rewrite(sql);
            foreach (var (name, value) in parameters ?? Enumerable.Empty<(string, string)>())
                command.Parameters.AddWithValue(name, (object)value ?? DBNull.Value);
            using SqliteDataReader reader = command.ExecuteReader();
            do
            {
                if (reader.FieldCount == 0) continue;
                ColumnMetadata(reader);
                long rows = 0;
                for (; reader.Read(); rows++)
                {
                    reply.WriteByte(0xD1);
                    for (int i = 0; i < reader.FieldCount; i++)
                        WritePlp(reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
                }
                Done(doneToken, DoneMore | DoneCount, SelectCommand, rows);
            } while (reader.NextResult());
            int affected = reader.RecordsAffected;
            if (inProcedure) ReturnStatus();
            Done((byte)(inProcedure ? 0xFE : 0xFD), (ushort)(affected >= 0 ? DoneCount : 0), 0, Math.Max(affected, 0));
        }
        catch (SqliteException e)
        {
            Error(e.Message, (byte)(inProcedure ? 0xFE : 0xFD));
        }
    }

    void ColumnMetadata(SqliteDataReader reader)
    {
        reply.WriteByte(0x81);
        WriteUInt16((ushort)reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            // Every column is described as nullable NVARCHAR(MAX), and every value is sent as
            // invariant-culture text. SQL Server sends each column's own type, so clients here
            // receive strings even for numbers and dates.
            reply.Write(new byte[] { 0, 0, 0, 0, 0x01, 0x00, 0xE7, 0xFF, 0xFF });
            reply.Write(collation);
            WriteBVarChar(reply, reader.GetName(i));
        }
    }

    void WritePlp(string value)
    {
        if (value == null)
        {
            reply.Write(BitConverter.GetBytes(ulong.MaxValue));
            return;
        }
        byte[] bytes = Encoding.Unicode.GetBytes(value);
        reply.Write(BitConverter.GetBytes((ulong)bytes.Length));
        if (bytes.Length > 0)
        {
            reply.Write(BitConverter.GetBytes(bytes.Length));
            reply.Write(bytes);
        }
        reply.Write(BitConverter.GetBytes(0));
    }

    void Error(string text, byte doneToken)
    {
        var error = new MemoryStream();
        error.Write(BitConverter.GetBytes(50000));
        error.WriteByte(1);
        error.WriteByte(16);
        error.Write(BitConverter.GetBytes((ushort)text.Length));
        error.Write(Encoding.Unicode.GetBytes(text));
        WriteBVarChar(error, "SqlServerStandIn");
        WriteBVarChar(error, "");
        error.Write(BitConverter.GetBytes(1));
        Token(0xAA, error.ToArray());
        if (doneToken == 0xFE) ReturnStatus();
        Done(doneToken, DoneError, 0, 0);
    }

    void ReturnStatus()
    {
        reply.WriteByte(0x79);
        // The return status is always 0, unlike SQL Server, which returns the procedure's own
        // status.
        reply.Write(BitConverter.GetBytes(0));
    }

    void Done(byte token, ushort status, ushort command, long rows)
    {
        reply.WriteByte(token);
        WriteUInt16(status);
        WriteUInt16(command);
        reply.Write(BitConverter.GetBytes(rows));
    }

    /// <summary>A token whose data is preceded by its length.</summary>
    void Token(byte token, byte[] data)
    {
        reply.WriteByte(token);
        WriteUInt16((ushort)data.Length);
        reply.Write(data);
    }

    void WriteUInt16(ushort value) => reply.Write(BitConverter.GetBytes(value));

    void WriteUInt16BigEndian(ushort value)
    {
        reply.WriteByte((byte)(value >> 8));
        reply.WriteByte((byte)value);
    }

    static void WriteBVarChar(Stream target, string text)
    {
        target.WriteByte((byte)text.Length);
        target.Write(Encoding.Unicode.GetBytes(text));
    }
}

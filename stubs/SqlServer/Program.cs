// Stand-in for SQL Server: speaks the part of TDS that SqlClient sends here, on localhost port
// 1433, and runs the SQL it receives on one in-memory SQLite database loaded from the given files.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

var db = new SqliteConnection("Data Source=:memory:");
db.Open();
foreach (var file in args)
{
    new SqliteCommand(File.ReadAllText(file), db).ExecuteNonQuery();
}
var listener = new TcpListener(IPAddress.Loopback, 1433);
listener.Start();
Console.WriteLine("Listening on localhost:1433");
while (true)
{
    var stream = listener.AcceptTcpClient().GetStream();
    new Thread(() => Serve(stream)).Start();
}

void Serve(Stream stream)
{
    try
    {
        while (true)
        {
            var header = new byte[8];
            var message = new MemoryStream();
            do
            {
                stream.ReadExactly(header);
                var body = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(body);
                message.Write(body);
            }
            while ((header[1] & 1) == 0);
            var answer = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            // Any other packet type, such as a plain SQL batch, gets a reply with no tokens, where
            // SQL Server would run it.
            if (header[0] == 0x12)
            {
                // PRELOGIN: VERSION, and ENCRYPTION 2 (not supported).
                answer.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 0, 0, 0, 0, 2 });
            }
            else if (header[0] == 0x10)
            {
                // LOGIN7, any login: ENVCHANGE with the collation, LOGINACK for TDS 7.4, DONE.
                answer.Write(new byte[] { 0xE3, 8, 0, 7, 5, 9, 4, 0xD0, 0, 0x34, 0, 0xAD, 10, 0, 1, 0x74, 0, 0, 4, 0, 0, 0, 0, 0 });
                Done(answer, 0, 0);
            }
            else if (header[0] == 3)
            {
                Execute(new BinaryReader(new MemoryStream(message.ToArray()), Encoding.Unicode), answer);
            }
            var data = ((MemoryStream)answer.BaseStream).ToArray();
            stream.Write(new byte[] { 4, 1, (byte)((data.Length + 8) >> 8), (byte)(data.Length + 8), 0, 0, 1, 0 });
            stream.Write(data);
        }
    }
    catch (IOException)
    {
    }
}

// An RPC to sp_executesql: the statement, its declarations, then each value by name.
void Execute(BinaryReader request, BinaryWriter answer)
{
    // The procedure id and option flags are skipped unread, so every RPC runs as sp_executesql,
    // whatever procedure SQL Server would call.
    request.BaseStream.Position = request.ReadInt32() + 6;
    var values = new List<(string Name, object Value)>();
    while (request.BaseStream.Position < request.BaseStream.Length)
    {
        var name = new string(request.ReadChars(request.ReadByte()));
        request.ReadByte();
        object value = null;
        if (request.ReadByte() == 0xE7)
        {
            request.ReadBytes(7);
            int length = request.ReadUInt16();
            value = length == 0xFFFF ? null : new string(request.ReadChars(length / 2));
        }
        else
        {
            request.ReadByte();
            // Any parameter not sent as NVARCHAR is read as a four-byte integer, where SQL Server
            // takes each of its types.
            value = request.ReadByte() == 0 ? null : request.ReadInt32();
        }
        values.Add((name, value));
    }
    lock (db)
    {
        try
        {
            var command = new SqliteCommand((string)values[0].Value, db);
            foreach (var (name, value) in values.Skip(2))
            {
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            }
            using var reader = command.ExecuteReader();
            long count = reader.RecordsAffected;
            if (reader.FieldCount > 0)
            {
                // Every column goes back as NVARCHAR(4000).
                answer.Write((byte)0x81);
                answer.Write((ushort)reader.FieldCount);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    answer.Write(new byte[] { 0, 0, 0, 0, 1, 0, 0xE7, 0x40, 0x1F, 9, 4, 0xD0, 0, 0x34 });
                    answer.Write((byte)reader.GetName(i).Length);
                    answer.Write(reader.GetName(i).ToCharArray());
                }
                for (count = 0; reader.Read(); count++)
                {
                    answer.Write((byte)0xD1);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        var text = reader.IsDBNull(i) ? null : reader.GetString(i);
                        answer.Write((ushort)(text == null ? 0xFFFF : text.Length * 2));
                        answer.Write((text ?? "").ToCharArray());
                    }
                }
            }
            Done(answer, 0x10, count);
        }
        catch (SqliteException e)
        {
            answer.Write((byte)0xAA);
            answer.Write((ushort)(14 + e.Message.Length * 2));
            // The error number is SQLite's code and the severity is always 16, unlike SQL Server's
            // own numbers and severities.
            answer.Write(e.SqliteErrorCode);
            answer.Write(new byte[] { 1, 16 });
            answer.Write((ushort)e.Message.Length);
            answer.Write(e.Message.ToCharArray());
            answer.Write(new byte[6]);
            Done(answer, 2, 0);
        }
    }
}

void Done(BinaryWriter answer, ushort status, long count)
{
    answer.Write((byte)0xFD);
    answer.Write(status);
    answer.Write((ushort)0);
    answer.Write(count);
}

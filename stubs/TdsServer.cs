// Stand-in for SQL Server: not SQL Server. A small TDS server on 127.0.0.1 that takes any login without
// encryption and runs each SQL batch, and each sp_executesql call with its parameters, on an in-memory
// SQLite database (Mono.Data.Sqlite) made from the given .sql files. Every column comes back as nvarchar.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace Stubs
{
    public class TdsServer
    {
        const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        /// <summary>
        /// SQL Server reports each column's own collation. This stub sends this one fixed collation
        /// for every column and in the login answer.
        /// </summary>
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly SqliteConnection db = new SqliteConnection("Data Source=:memory:");
        readonly TcpListener listener;

        public TdsServer(int port, params string[] sqlFiles)
        {
            db.Open();
            foreach (string file in sqlFiles)
                using (SqliteCommand command = new SqliteCommand(File.ReadAllText(file), db))
                    command.ExecuteNonQuery();
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                byte type;
                byte[] message;
                while ((message = Read(stream, out type)) != null)
                {
                    MemoryStream output = new MemoryStream();
                    BinaryWriter w = new BinaryWriter(output);
                    if (type == 0x12) // PRELOGIN: version, encryption not supported, instance ok, no MARS
                        w.Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF,
                            11, 0, 0, 0, 0, 0, 2, 0, 0 });
                    else if (type == 0x10) // LOGIN7: any login is taken
                    {
                        byte[] name = Encoding.Unicode.GetBytes("stub");
                        w.Write((byte)0xAD);
                        w.Write((ushort)(10 + name.Length));
                        w.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(name.Length / 2) });
                        w.Write(name);
                        w.Write(new byte[] { 11, 0, 0, 0 });
                        w.Write(new byte[] { 0xE3, 8, 0, 7, 5 });
                        w.Write(Collation);
                        w.Write((byte)0);
                        WriteDone(w, Done, 0, 0);
                    }
                    else if (type == 0x01) // SQL batch, after its ALL_HEADERS
                    {
                        int start = BitConverter.ToInt32(message, 0);
                        Run(w, Encoding.Unicode.GetString(message, start, message.Length - start), null, Done, Done);
                    }
                    else if (type == 0x03)
                        Rpc(w, message);
                    else // attention: nothing runs in the background to stop
                        WriteDone(w, Done, 0x20, 0);
                    Send(stream, output.ToArray());
                }
            }
        }

        static byte[] Read(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            do
            {
                if (!Fill(stream, header))
                {
                    type = 0;
                    return null;
                }
                byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
                Fill(stream, body);
                message.Write(body, 0, body.Length);
            } while ((header[1] & 1) == 0);
            type = header[0];
            return message.ToArray();
        }

        static bool Fill(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                    return false;
            return true;
        }

        static void Send(Stream stream, byte[] data)
        {
            byte packet = 1;
            int offset = 0;
            do
            {
                // Every response is cut into packets of at most 4088 data bytes, which is 4096
                // with the header. The packet size the client asked for at login is ignored,
                // whereas SQL Server uses the size agreed at login.
                int length = Math.Min(4088, data.Length - offset);
                bool last = offset + length == data.Length;
                stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packet++, 0 }, 0, 8);
                stream.Write(data, offset, length);
                offset += length;
            } while (offset < data.Length);
        }

        // sp_executesql: the statement, the declarations, then the values of the named parameters
        void Rpc(BinaryWriter w, byte[] m)
        {
            int p = BitConverter.ToInt32(m, 0);
            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            try
            {
                if (BitConverter.ToUInt16(m, p) != 0xFFFF || BitConverter.ToUInt16(m, p + 2) != 10)
                    throw new NotSupportedException("only sp_executesql is served");
                for (p += 6; p < m.Length; )
                {
                    string name = Encoding.Unicode.GetString(m, p + 1, m[p] * 2);
                    p += 1 + m[p] * 2 + 1;
                    byte type = m[p++];
                    object value = null;
                    if (type == 0xE7) // nvarchar: max length, collation, length, text
                    {
                        int length = BitConverter.ToUInt16(m, p + 7);
                        if (BitConverter.ToUInt16(m, p) == 0xFFFF)
                            throw new NotSupportedException("nvarchar(max) parameters are not served");
                        p += 9;
                        if (length != 0xFFFF)
                        {
                            value = Encoding.Unicode.GetString(m, p, length);
                            p += length;
                        }
                    }
                    else if (type == 0x26) // intN: max length, length, value
                    {
                        int length = m[p + 1];
                        if (length > 0)
                            value = length == 8 ? BitConverter.ToInt64(m, p + 2) : length == 4 ? BitConverter.ToInt32(m, p + 2)
                                : length == 2 ? BitConverter.ToInt16(m, p + 2) : (long)m[p + 2];
                        p += 2 + length;
                    }
                    else
                        throw new NotSupportedException("parameter type 0x" + type.ToString("X2") + " is not served");
                    parameters.Add(new KeyValuePair<string, object>(name, value));
                }
            }
            catch (NotSupportedException e)
            {
                WriteError(w, e.Message);
                WriteDone(w, DoneProc, 2, 0);
                return;
            }
            Run(w, (string)parameters[0].Value, parameters.GetRange(2, parameters.Count - 2), DoneInProc, DoneProc);
        }

        void Run(BinaryWriter w, string sql, List<KeyValuePair<string, object>> parameters, byte inner, byte last)
        {
            // All connections share one SQLite connection and one database, and this lock runs
            // their statements one at a time. SQL Server keeps a separate session per connection
            // and runs them in parallel.
            lock (db)
            {
                try
                {
                    using (SqliteCommand command = new SqliteCommand(sql, db))
                    {
                        if (parameters != null)
                            foreach (KeyValuePair<string, object> parameter in parameters)
                                command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                        using (SqliteDataReader reader = command.ExecuteReader())
                        {
                            do
                                if (reader.FieldCount > 0)
                                    WriteRows(w, reader, inner);
                            while (reader.NextResult());
                            WriteDone(w, last, 0x10, Math.Max(reader.RecordsAffected, 0));
                        }
                    }
                }
                catch (SqliteException e)
                {
                    WriteError(w, e.Message);
                    WriteDone(w, last, 2, 0);
                }
            }
        }

        static void WriteRows(BinaryWriter w, SqliteDataReader reader, byte done)
        {
            w.Write((byte)0x81);
            w.Write((ushort)reader.FieldCount);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                w.Write(new byte[] { 0, 0, 0, 0, 1, 0, 0xE7, 0x40, 0x1F }); // user type, nullable, nvarchar(4000)
                w.Write(Collation);
                WriteText(w, reader.GetName(i), false);
            }
            int rows = 0;
            for (; reader.Read(); rows++)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < reader.FieldCount; i++)
                    if (reader.IsDBNull(i))
                        w.Write((ushort)0xFFFF);
                    else
                        WriteText(w, Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture), true);
            }
            WriteDone(w, done, 0x11, rows, 0xC1);
        }

        // text with its length before it: in bytes on two bytes (wide), or in characters on one
        static void WriteText(BinaryWriter w, string text, bool wide)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            if (wide)
                w.Write((ushort)bytes.Length);
            else
                w.Write((byte)text.Length);
            w.Write(bytes);
        }

        static void WriteError(BinaryWriter w, string message)
        {
            byte[] text = Encoding.Unicode.GetBytes(message);
            w.Write((byte)0xAA);
            w.Write((ushort)(14 + text.Length));
            w.Write(50000);
            w.Write(new byte[] { 1, 16 });
            w.Write((ushort)message.Length);
            w.Write(text);
            w.Write(new byte[] { 0, 0, 1, 0, 0, 0 });
        }

        static void WriteDone(BinaryWriter w, byte token, ushort status, long count, ushort command = 0)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(count);
        }
    }
}

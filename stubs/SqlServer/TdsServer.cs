// Stands in for SQL Server, which cannot be had here: a TDS server on 127.0.0.1 that hands the SQL
// it receives to an in-memory SQLite database. It speaks only what this library's queries need:
// PRELOGIN, LOGIN7 (any SQL login), SQL batches and sp_executesql RPCs.
namespace SearchEngine.Stubs.SqlServer
{
    using Mono.Data.Sqlite;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;

    public static class TdsServer
    {
        /// <summary>
        /// Command line: port, then the SQL files to run at start (the schema first).
        /// </summary>
        public static void Main(string[] args)
        {
            int port = Start(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Runs the SQL files into a new in-memory database and serves it on 127.0.0.1 from a
        /// background thread; port 0 takes a free port. Gives back the port.
        /// </summary>
        public static int Start(int port, params string[] sqlFiles)
        {
            var db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            foreach (string file in sqlFiles)
            {
                using (var command = new SqliteCommand(File.ReadAllText(file), db))
                    command.ExecuteNonQuery();
            }

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            InBackground(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    InBackground(() => Serve(client, db));
                }
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static void InBackground(ThreadStart work)
        {
            new Thread(work) { IsBackground = true }.Start();
        }

        private static void Serve(TcpClient client, SqliteConnection db)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(stream, out type)) != null)
                {
                    var reply = new TdsReply();
                    if (type == 0x12)
                        reply.PreLogin();
                    else if (type == 0x10)
                        reply.LoginAck();
                    else if (type == 0x01)
                        reply = Execute(db, Batch(message), new Dictionary<string, object>(), 0xFD);
                    else if (type == 0x03)
                        reply = ExecuteRpc(db, message);
                    else
                        continue;
                    reply.Send(stream);
                }
            }
        }

        /// <summary>
        /// Joins the packets of one message, up to the one with the end-of-message status bit.
        /// Gives null when the client has closed the connection.
        /// </summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(stream, header))
                    return null;
                var payload = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFully(stream, payload))
                    return null;
                message.Write(payload, 0, payload.Length);
            }
            while ((header[1] & 0x01) == 0);
            type = header[0];
            return message.ToArray();
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            int read;
            for (int done = 0; done < buffer.Length; done += read)
            {
                if ((read = stream.Read(buffer, done, buffer.Length - done)) <= 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A SQL batch: ALL_HEADERS, whose first 4 bytes give its length, then the SQL text.
        /// </summary>
        private static string Batch(byte[] message)
        {
            int headers = BitConverter.ToInt32(message, 0);
            return Encoding.Unicode.GetString(message, headers, message.Length - headers);
        }

        /// <summary>
        /// An sp_executesql RPC: ALL_HEADERS, the procedure id, option flags, then the parameters
        /// @stmt, @params and the values that @stmt names.
        /// </summary>
        private static TdsReply ExecuteRpc(SqliteConnection db, byte[] message)
        {
            var reader = new BinaryReader(new MemoryStream(message));
            reader.ReadBytes(reader.ReadInt32() - 4);
            if (reader.ReadUInt16() != 0xFFFF || reader.ReadUInt16() != 10)
                return TdsReply.Error("Only sp_executesql is served", 0xFE);
            reader.ReadUInt16();

            var parameters = new Dictionary<string, object>();
            var values = new List<object>();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                string name = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
                reader.ReadByte();
                object value = ReadValue(reader);
                values.Add(value);
                if (values.Count > 2)
                    parameters.Add(name, value);
            }
            return Execute(db, (string)values[0], parameters, 0xFE);
        }

        /// <summary>
        /// TYPE_INFO and value of a parameter: NVARCHAR strings, and INTN or BITN as a long.
        /// </summary>
        private static object ReadValue(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            if (type == 0xE7)
            {
                reader.ReadBytes(7);
                int length = reader.ReadUInt16();
                return length == 0xFFFF ? null : Encoding.Unicode.GetString(reader.ReadBytes(length));
            }
            if (type != 0x26 && type != 0x68)
                throw new NotSupportedException("Parameter type 0x" + type.ToString("X2"));

            reader.ReadByte();
            byte[] bytes = reader.ReadBytes(reader.ReadByte());
            if (bytes.Length == 0)
                return null;
            long value = 0;
            for (int i = bytes.Length - 1; i >= 0; i--)
                value = value << 8 | bytes[i];
            return value;
        }

        /// <summary>
        /// Runs one statement, with SQL Server's SELECT TOP (n) turned into SQLite's LIMIT n, and
        /// answers with its rows or with SQLite's error.
        /// </summary>
        private static TdsReply Execute(SqliteConnection db, string sql, Dictionary<string, object> parameters, byte done)
        {
            sql = Regex.Replace(sql, @"^\s*SELECT TOP \((\d+)\) (.*?)\s*$", "SELECT $2 LIMIT $1", RegexOptions.Singleline);
            lock (db)
            {
                try
                {
                    using (var command = new SqliteCommand(sql, db))
                    {
                        foreach (KeyValuePair<string, object> parameter in parameters)
                            command.Parameters.AddWithValue(parameter.Key, parameter.Value);
                        using (SqliteDataReader reader = command.ExecuteReader())
                            return TdsReply.Rows(reader, done);
                    }
                }
                catch (SqliteException ex)
                {
                    return TdsReply.Error(ex.Message, done);
                }
            }
        }
    }
}

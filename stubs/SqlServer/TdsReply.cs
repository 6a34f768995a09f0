// Part of the SQL Server stand-in: builds the TDS tokens of one answer and sends them to the
// client as packets of at most 8000 bytes.
namespace SearchEngine.Stubs.SqlServer
{
    using Mono.Data.Sqlite;
    using System;
    using System.IO;
    using System.Text;

    internal class TdsReply
    {
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly MemoryStream buffer = new MemoryStream();
        private readonly BinaryWriter writer;

        internal TdsReply()
        {
            this.writer = new BinaryWriter(this.buffer);
        }

        /// <summary>
        /// VERSION 10.50.1600 and ENCRYPTION not supported, so the client does not start TLS.
        /// </summary>
        internal void PreLogin()
        {
            this.writer.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 10, 50, 0x06, 0x40, 0, 0, 0x02 });
        }

        /// <summary>
        /// Accepts any login: the SQL collation, LOGINACK for TDS 7.4 and server 10.50, DONE.
        /// </summary>
        internal void LoginAck()
        {
            const string program = "SQL Server stand-in";
            this.writer.Write(new byte[] { 0xE3, 8, 0, 7, 5 });
            this.writer.Write(Collation);
            this.writer.Write((byte)0);
            this.writer.Write((byte)0xAD);
            this.writer.Write((ushort)(10 + program.Length * 2));
            this.writer.Write(new byte[] { 1, 0x74, 0, 0, 4 });
            this.Name(program);
            this.writer.Write(new byte[] { 10, 50, 0x06, 0x40 });
            this.Done(0xFD, 0, 0);
        }

        /// <summary>
        /// COLMETADATA with each column's type taken from its declared SQLite type, a ROW for each
        /// row, then DONE or DONEPROC with the row count.
        /// </summary>
        internal static TdsReply Rows(SqliteDataReader reader, byte done)
        {
            var reply = new TdsReply();
            BinaryWriter writer = reply.writer;
            var types = new byte[reader.FieldCount][];
            long count = 0;
            if (types.Length > 0)
            {
                writer.Write((byte)0x81);
                writer.Write((ushort)types.Length);
                for (int i = 0; i < types.Length; i++)
                {
                    string declared = reader.GetDataTypeName(i).ToLower();
                    types[i] = declared.Contains("bigint") ? new byte[] { 0x26, 8 }
                        : declared.Contains("int") ? new byte[] { 0x26, 4 }
                        : declared.Contains("bit") ? new byte[] { 0x68, 1 }
                        : new byte[] { 0xE7, 0xFF, 0xFF };
                    writer.Write(0);
                    writer.Write((ushort)0x0001);
                    writer.Write(types[i]);
                    if (types[i][0] == 0xE7)
                        writer.Write(Collation);
                    reply.Name(reader.GetName(i));
                }
            }
            for (; reader.Read(); count++)
            {
                writer.Write((byte)0xD1);
                for (int i = 0; i < types.Length; i++)
                    reply.Value(types[i], reader.IsDBNull(i) ? null : reader.GetValue(i));
            }
            reply.Done(done, 0x10, count);
            return reply;
        }

        /// <summary>
        /// An ERROR token with the message, then DONE or DONEPROC with the error bit.
        /// </summary>
        internal static TdsReply Error(string message, byte done)
        {
            var reply = new TdsReply();
            BinaryWriter writer = reply.writer;
            writer.Write((byte)0xAA);
            writer.Write((ushort)(14 + message.Length * 2));
            writer.Write(50000);
            writer.Write((byte)1);
            writer.Write((byte)16);
            writer.Write((ushort)message.Length);
            writer.Write(Encoding.Unicode.GetBytes(message));
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write(0);
            reply.Done(done, 0x02, 0);
            return reply;
        }

        internal void Send(Stream stream)
        {
            byte[] data = this.buffer.ToArray();
            byte packet = 1;
            int offset = 0;
            do
            {
                int size = Math.Min(8000 - 8, data.Length - offset);
                byte status = (byte)(offset + size == data.Length ? 0x01 : 0x00);
                stream.Write(new byte[] { 0x04, status, (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, packet++, 0 }, 0, 8);
                stream.Write(data, offset, size);
                offset += size;
            }
            while (offset < data.Length);
        }

        private void Name(string name)
        {
            this.writer.Write((byte)name.Length);
            this.writer.Write(Encoding.Unicode.GetBytes(name));
        }

        /// <summary>
        /// Strings as PLP (total length, one chunk, terminator); integers and bits as a length
        /// byte and their low bytes, little-endian; a NULL as the type's null form.
        /// </summary>
        private void Value(byte[] type, object value)
        {
            if (type[0] == 0xE7)
            {
                if (value == null)
                {
                    this.writer.Write(ulong.MaxValue);
                    return;
                }
                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value));
                this.writer.Write((long)text.Length);
                if (text.Length > 0)
                {
                    this.writer.Write(text.Length);
                    this.writer.Write(text);
                }
                this.writer.Write(0);
            }
            else if (value == null)
                this.writer.Write((byte)0);
            else
            {
                this.writer.Write(type[1]);
                this.writer.Write(BitConverter.GetBytes(Convert.ToInt64(value)), 0, type[1]);
            }
        }

        private void Done(byte token, ushort status, long count)
        {
            this.writer.Write(token);
            this.writer.Write(status);
            this.writer.Write((ushort)0xC1);
            this.writer.Write(count);
        }
    }
}

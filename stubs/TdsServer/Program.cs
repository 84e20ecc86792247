// Stand-in for SQL Server, which can't be had here: a console program that speaks as much TDS as
// Mono's SqlClient needs to log in and run a stored procedure. Usage:
//     mono TdsServer.exe PORT PROCEDURE [PROCEDURE ...]
// It listens on 127.0.0.1:PORT, holds the procedures named and prints the name of each one called;
// a call of any other name gets SQL Server's error 2812.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TdsServer
{
    internal class Program
    {
        private static string[] procedures;

        private static void Main(string[] args)
        {
            procedures = args.Skip(1).ToArray();
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("Listening on 127.0.0.1:{0} with procedures: {1}", args[0], string.Join(", ", procedures));
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Answers one client's messages until it disconnects.
        /// </summary>
        private static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                // The client's TDS version, from its LOGIN7; 7.1 until then.
                uint version = 0x71000001;
                byte type;
                byte[] message;
                while (Read(stream, out type, out message))
                {
                    MemoryStream reply = new MemoryStream();
                    BinaryWriter writer = new BinaryWriter(reply);
                    if (type == 0x12)
                    {
                        // PRELOGIN: VERSION at 11 (6 bytes), ENCRYPTION at 17 (1 byte: not supported).
                        writer.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 14, 0, 0, 0, 0, 0, 2 });
                    }
                    else if (type == 0x10)
                    {
                        version = BitConverter.ToUInt32(message, 4);
                        Login(writer, version);
                    }
                    else if (type == 0x03)
                    {
                        Call(writer, message, version);
                    }
                    else
                    {
                        Done(writer, 0xFD, 0, version);
                    }
                    Send(stream, reply.ToArray());
                }
            }
        }

        /// <summary>
        /// LOGIN7 is answered with ENVCHANGE (database, collation, packet size), LOGINACK and DONE.
        /// </summary>
        private static void Login(BinaryWriter writer, uint version)
        {
            Token(writer, 0xE3, t => { t.Write((byte)1); Text(t, "master"); Text(t, "master"); });
            Token(writer, 0xE3, t => { t.Write((byte)7); t.Write(new byte[] { 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 }); });
            Token(writer, 0xE3, t => { t.Write((byte)4); Text(t, "4096"); Text(t, "4096"); });
            Token(writer, 0xAD, t =>
            {
                t.Write((byte)1);
                t.Write(BitConverter.GetBytes(version).Reverse().ToArray());
                Text(t, "TdsServer");
                t.Write(new byte[] { 14, 0, 0, 0 });
            });
            Done(writer, 0xFD, 0, version);
        }

        /// <summary>
        /// An RPC request names its procedure first: a held one returns status 0, any other
        /// gets error 2812.
        /// </summary>
        private static void Call(BinaryWriter writer, byte[] message, uint version)
        {
            // From TDS 7.2 on, the request starts with ALL_HEADERS, led by its length.
            int start = version >= 0x72090002 ? BitConverter.ToInt32(message, 0) : 0;
            int length = BitConverter.ToUInt16(message, start);
            string name = length == 0xFFFF
                ? "procedure id " + BitConverter.ToUInt16(message, start + 2)
                : Encoding.Unicode.GetString(message, start + 2, 2 * length);

            if (procedures.Contains(name))
            {
                Console.WriteLine(name);
                writer.Write((byte)0x79);
                writer.Write(0);
                Done(writer, 0xFE, 0, version);
            }
            else
            {
                Token(writer, 0xAB, t =>
                {
                    string text = string.Format("Could not find stored procedure '{0}'.", name);
                    t.Write(2812);
                    t.Write((byte)62);
                    t.Write((byte)16);
                    t.Write((ushort)text.Length);
                    t.Write(Encoding.Unicode.GetBytes(text));
                    Text(t, "TdsServer");
                    Text(t, "");
                    if (version >= 0x72090002)
                    {
                        t.Write(1);
                    }
                    else
                    {
                        t.Write((ushort)1);
                    }
                });
                Done(writer, 0xFE, 2, version);
            }
        }

        /// <summary>
        /// DONE or DONEPROC with its status; its row count is 8 bytes from TDS 7.2 on, else 4.
        /// </summary>
        private static void Done(BinaryWriter writer, byte token, ushort status, uint version)
        {
            writer.Write(token);
            writer.Write(status);
            writer.Write((ushort)0);
            writer.Write(new byte[version >= 0x72090002 ? 8 : 4]);
        }

        /// <summary>
        /// A token led by the length of its data.
        /// </summary>
        private static void Token(BinaryWriter writer, byte token, Action<BinaryWriter> data)
        {
            MemoryStream body = new MemoryStream();
            data(new BinaryWriter(body));
            writer.Write(token);
            writer.Write((ushort)body.Length);
            writer.Write(body.ToArray());
        }

        /// <summary>
        /// B_VARCHAR: a length in characters, then UCS-2.
        /// </summary>
        private static void Text(BinaryWriter writer, string text)
        {
            writer.Write((byte)text.Length);
            writer.Write(Encoding.Unicode.GetBytes(text));
        }

        /// <summary>
        /// Reads one message, which may span packets, each led by an 8-byte header.
        /// </summary>
        private static bool Read(Stream stream, out byte type, out byte[] message)
        {
            MemoryStream payload = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!Fill(stream, header))
                {
                    message = null;
                    return false;
                }
                type = header[0];
                byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                if (!Fill(stream, data))
                {
                    message = null;
                    return false;
                }
                payload.Write(data, 0, data.Length);
            }
            while ((header[1] & 1) == 0);
            message = payload.ToArray();
            return true;
        }

        private static bool Fill(Stream stream, byte[] buffer)
        {
            for (int read = 0, count; read < buffer.Length; read += count)
            {
                count = stream.Read(buffer, read, buffer.Length - read);
                if (count == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sends a reply as one tabular-result packet.
        /// </summary>
        private static void Send(Stream stream, byte[] reply)
        {
            int length = reply.Length + 8;
            stream.Write(new byte[] { 4, 1, (byte)(length >> 8), (byte)length, 0, 0, 1, 0 }, 0, 8);
            stream.Write(reply, 0, reply.Length);
        }
    }
}

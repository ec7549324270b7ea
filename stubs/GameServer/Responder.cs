// Stand-in for a game's server (a host program, not rebuilt): it answers the Source query
// protocol's info and players requests on UDP, from the values it was started with, laid out as a
// real server lays them out. Nothing of the game itself runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class PlayerValues
    {
        public string Name;
        public int Score;
        public float Seconds;
    }

    public class ServerValues
    {
        public string Name = "Game Server";
        public string Map = "Altis";
        public string Folder = "arma3";
        public string Game = "Arma 3";
        public string Version = "1.0";
        public string Keywords = "";
        public ushort AppId = 107410 & 0xFFFF;
        public byte MaxPlayers = 64;
        public bool Password;
        public bool NoChallenge;
        public List<PlayerValues> Players = new List<PlayerValues>();
    }

    /// <summary>
    /// Answers each request datagram with one reply until disposed.
    /// </summary>
    public class Responder : IDisposable
    {
        private static readonly byte[] Header = { 0xFF, 0xFF, 0xFF, 0xFF };
        private static readonly byte[] InfoRequest = Header.Concat(Encoding.ASCII.GetBytes("TSource Engine Query\0")).ToArray();

        private readonly ServerValues _values;
        private readonly UdpClient _socket;
        private readonly byte[] _challenge = BitConverter.GetBytes(new Random().Next());

        public Responder(ServerValues values, int port)
        {
            _values = values;
            _socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            Port = ((IPEndPoint)_socket.Client.LocalEndPoint).Port;
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    var sender = new IPEndPoint(IPAddress.Any, 0);
                    var request = _socket.Receive(ref sender);
                    var reply = Answer(request);
                    if (reply != null)
                        _socket.Send(reply, reply.Length, sender);
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException)
            {
            }
        }

        /// <summary>
        /// A request without the right challenge gets the challenge; others get no answer.
        /// </summary>
        private byte[] Answer(byte[] request)
        {
            var challenged = request.Length >= 4 && request.Skip(request.Length - 4).SequenceEqual(_challenge);
            if (request.Length >= InfoRequest.Length && request.Take(InfoRequest.Length).SequenceEqual(InfoRequest))
                return _values.NoChallenge || challenged ? Info() : Challenge();
            if (request.Length == 9 && request.Take(5).SequenceEqual(Header.Concat(new byte[] { 0x55 })))
                return challenged ? PlayerList() : Challenge();
            // Other requests, such as the protocol's rules request, get no reply in this stub,
            // while a real Source server answers rules requests.
            return null;
        }

        private byte[] Challenge()
        {
            return Header.Concat(new[] { (byte)'A' }).Concat(_challenge).ToArray();
        }

        private byte[] Info()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(Header);
                writer.Write((byte)'I');
                writer.Write((byte)0x11);
                foreach (var text in new[] { _values.Name, _values.Map, _values.Folder, _values.Game })
                    WriteString(writer, text);
                writer.Write(_values.AppId);
                writer.Write((byte)_values.Players.Count);
                writer.Write(_values.MaxPlayers);
                writer.Write((byte)0);
                // Server type and environment are fixed letters here, and VAC is always 0 two
                // lines below, where a real Source server reports its own values.
                writer.Write((byte)'d');
                writer.Write((byte)'w');
                writer.Write((byte)(_values.Password ? 1 : 0));
                writer.Write((byte)0);
                WriteString(writer, _values.Version);
                // Extra data: the port it answers on, the Steam id, the keywords and the 64-bit game id.
                writer.Write((byte)(0x80 | 0x10 | 0x20 | 0x01));
                writer.Write((short)((IPEndPoint)_socket.Client.LocalEndPoint).Port);
                // The server's Steam id is one fixed number in this stub, where a real server
                // sends its own id.
                writer.Write(90000000000000000UL);
                WriteString(writer, _values.Keywords);
                writer.Write((ulong)_values.AppId);
                return stream.ToArray();
            }
        }

        private byte[] PlayerList()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(Header);
                writer.Write((byte)'D');
                writer.Write((byte)_values.Players.Count);
                for (var i = 0; i < _values.Players.Count; i++)
                {
                    writer.Write((byte)i);
                    WriteString(writer, _values.Players[i].Name);
                    writer.Write(_values.Players[i].Score);
                    writer.Write(_values.Players[i].Seconds);
                }
                return stream.ToArray();
            }
        }

        private static void WriteString(BinaryWriter writer, string text)
        {
            writer.Write(Encoding.UTF8.GetBytes(text));
            writer.Write((byte)0);
        }

        public void Dispose()
        {
            _socket.Close();
        }
    }
}

/*
 * Sends UDP query packets to a single server endpoint and hands the raw reply buffers to the
 * parsers. Each public call builds a Request, and Send writes it and then blocks for one datagram.
 * The one-second send and receive timeouts turn a silent server into a QueryException. GetInfo
 * sends a second request only when the first reply's type byte is 'A'. GetPlayers always makes two
 * round trips, echoing back four bytes from the first reply. One socket is shared by every call
 * until Dispose releases it.
 */
using System;
using System.Net;
using System.Net.Sockets;


namespace SteamQuery
{
    public class Query : IDisposable
    {
        private const int PacketSize = 12288;

        private const int SendTimeout = 1000;

        private const int ReceiveTimeout = 1000;

        private readonly Socket _socket;

        private readonly IPEndPoint _endPoint;

        public Query(IPEndPoint endPoint)
        {
            _endPoint = endPoint;
            // IPv4 UDP socket, created once and reused by every Send; the timeouts apply to each
            // send and receive.
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            _socket.SendTimeout = SendTimeout;
            _socket.ReceiveTimeout = ReceiveTimeout;
        }

        private byte[] Send(Request packet)
        {
            //send
            try
            {
                _socket.SendTo(packet.OutputAsBytes(), _endPoint);
            }
            catch (SocketException e)
            {
                throw new QueryException("Could not send packet to server {" + e.Message + "}");
            }

            //receive
            var buf = new byte[PacketSize];
            EndPoint remoteEndPoint = _endPoint;
            try
            {
                // The byte count returned here is ignored, so callers get the full 12288-byte
                // buffer, zero-filled past the end of the datagram.
                _socket.ReceiveFrom(buf, ref remoteEndPoint);
            }
            catch (SocketException e)
            {
                throw new QueryException("Could not receive packet from server {" + e.Message + "}");
            }

            return buf;
        }

        public ServerInfo GetInfo()
        {
            //send/receive
            var request = new Request(Request.Type.Info);
            var buf = Send(request);

            //get new buffer for challenge number
            if (buf[4] == 'A')
            {
                // An 'A' reply carries four challenge bytes at offsets 5–8, right after the 4-byte
                // header and the type byte. They are appended to a fresh info request, and the
                // second reply is parsed instead.
                request = new Request(Request.Type.Info, new[] { buf[5], buf[6], buf[7], buf[8] });
                buf = Send(request);
                return new ServerInfo(buf);
            }

            return new ServerInfo(buf);
        }


        public ServerPlayers GetPlayers()
        {
            //send/receive challenge
            var request = new Request(Request.Type.PlayersChallenge);
            var buf = Send(request);

            //get new buffer for challenge number
            request.RequestType = Request.Type.Players;
            // Changing the type swaps the 9-byte challenge body for the 5-byte Players prefix plus
            // these 4 bytes, so the message stays 9 bytes long.
            request.Data = new[] { buf[5], buf[6], buf[7], buf[8] };
            buf = Send(request);

            //parse
            return new ServerPlayers(buf);
        }

        public void Dispose()
        {
            _socket.Dispose();
        }
    }
}

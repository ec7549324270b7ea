/*
 * Builds the bytes for each kind of query: a fixed prefix chosen by RequestType, followed by the
 * contents of Data. Both fields are public and are read fresh on every OutputAsBytes call, so
 * Query can change the type and challenge on an existing Request between sends.
 */
using System;

namespace SteamQuery
{
    public class Request
    {
        public Type RequestType;
        public byte[] Data;

        public Request( Type requestType)
            : this(requestType, new byte[] { })
        { }

        public Request(Type requestType, byte[] data)
        {
            RequestType = requestType;
            Data = data;
        }

        /// <summary>
        /// Concatenates the prefix and Data. For example, Info with a 4-byte challenge gives 25 + 4
        /// = 29 bytes, and Players gives 5 + 4 = 9.
        /// </summary>
        public byte[] OutputAsBytes()
        {
            byte[] body;
            switch (RequestType)
            {
                case Type.Info:
                    body = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x54, 0x53, 0x6f, 0x75, 0x72,
                                    0x63, 0x65, 0x20, 0x45, 0x6e, 0x67, 0x69,
                                    0x6e, 0x65, 0x20, 0x51, 0x75, 0x65, 0x72,
                                    0x79, 0x00};
                    break;
                case Type.PlayersChallenge:
                    // The challenge request fills the 4-byte slot with 0xFF itself, while Players
                    // leaves that slot for Data.
                    body = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x55, 0xFF, 0xFF, 0xFF, 0xFF };
                    break;
                case Type.Players:
                    body = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x55 };
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // A null Data throws here at Data.Length, so the one-argument constructor supplies an
            // empty array.
            var msg = new byte[body.Length + Data.Length];
            Buffer.BlockCopy(body, 0,
                             msg, 0,
                             body.Length);
            Buffer.BlockCopy(Data, 0,
                             msg, body.Length,
                             Data.Length);

            return msg;
        }

        public enum Type
        {
            Info,
            PlayersChallenge,
            Players
        }
    }
}

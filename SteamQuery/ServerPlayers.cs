/*
 * Parses a player-list reply into Player entries, reading fields one after another with a single
 * cursor that starts after the 4-byte header.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SteamQuery
{
    public struct Player
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public int Kills { get; set; }
        public float Time { get; set; }
    }

    public class ServerPlayers
    {
        public List<Player> Players = new List<Player>();

        public ServerPlayers(byte[] buf)
        {
            var i = 4;
            // A reply whose type byte is not 'D' leaves Players empty instead of throwing.
            if (buf[i++] != 'D')
            {
                return;
            }

            // The count is one byte, so at most 255 players are read.
            var playerCount = buf[i++];

            for (var j = 0; j < playerCount; j++)
            {
                var player = new Player { Index = buf[i++] };

                var name = new StringBuilder();
                while (buf[i] != 0x00)
                    name.Append((char)buf[i++]);

                i++;
                player.Name = name.ToString();

                // Assembles four bytes little-endian, e.g. 05 01 00 00 gives 5 + 256 = 261; a high
                // top byte makes the value negative.
                player.Kills = (buf[i] & 0xFF);
                player.Kills = player.Kills | ((buf[i + 1] & 0xFF) << 8);
                player.Kills = player.Kills | ((buf[i + 2] & 0xFF) << 16);
                player.Kills = player.Kills | ((buf[i + 3] & 0xFF) << 24);

                i += 4;
                // BitConverter uses the host's byte order.
                player.Time = BitConverter.ToSingle(buf, i);

                i += 4;

                Players.Add(player);
            }
        }
    }
}

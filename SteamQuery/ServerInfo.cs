using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SteamQuery
{
    /// <summary>
    /// Fields are read in strict order, each one advancing i. Reordering or dropping a step
    /// misaligns every later field.
    /// </summary>
    public class ServerInfo
    {
        //Header
        //Header is always 0xFF 0xFF 0xFF 0xFF

        public string Ip { get; set; } = "";
        public string Port { get; set; } = "";
        public bool Locked { get; set; }

        public List<string> Tags { get; set; }

        //Name - String
        //Name of the server, Ex: Dedicated 1
        public string Name { get; set; }

        //Game - String
        //Game and folder of the server
        public string Game { get; set; }
        public string Version { get; set; }

        //Map - String
        //Map that the server is hosting
        public string Map { get; set; }

        //Players - byte
        //total players on the server
        public string PlayerCount { get; set; }

        //Bots - byte
        //Total bots on the server
        public string BotCount { get; set; }

        //MAXplayers - Byte
        //Maximum players that can connect to the server
        public string MaxPlayers { get; set; }

        //Password - Byte
        //True if a password is needed
        public bool Password { get; set; }

        //Vac - Byte
        //True if vac is enabled on the server
        public bool Vac { get; set; }

        //GameID - string
        //ID for the game the server is running (Source game only)
        public string AppId { get; set; }

        //DedicatedType - Char(byte)
        //Dedicated type running on the server
        //d: = Dedicated
        //l: = Listen
        //p: = Sourcetv
        public DedicatedType ServerType { get; set; }
        public enum DedicatedType
        {
            None,
            Listen,
            Dedicated,
            Sourcetv
        }

        //OsType - Char(byte)
        //Operative system running on the server
        //w: = Windows
        //l: = Linux
        public OsType Os { get; set; }
        public enum OsType
        {
            None,
            Windows,
            Linux
        }


        //constructor
        public ServerInfo(byte[] buf)
        {
            // The flags only turn true further down, so every parse starts from false.
            Vac = false;
            Password = false;
            Locked = false;

            //4 offset for the header
            var i = 4;

            //header value
            if (buf[i++] != 'I')
                throw new ServerInfoException("Not a valid response");

            //protocol, its one byte but we need it as a number later
            if (buf[i++] < 0x07)
                throw new ServerInfoException("Not a valid response");

            //name, byte() - string would work in this case but i not gonna take chances
            var name = new StringBuilder();
            // Each byte becomes one char in the 0-255 range, so a multi-byte UTF-8 name comes out
            // as several separate characters.
            while (buf[i] != 0x00)
                name.Append((char) buf[i++]);
            // Skips the terminating zero so i points at the next field.
            i++;
            Name = name.ToString();

            //Map, byte() - string wouldnt be the smart idea
            var map = new StringBuilder();
            while (buf[i] != 0x00)
                map.Append((char) buf[i++]);
            i++;
            Map = map.ToString();

            //Folder, byte() - for the purpose of paring them out, we dont care about
            var folder = new StringBuilder();
            while (buf[i] != 0x00)
                folder.Append((char) buf[i++]);
            i++;

            //Game, byte() - for the purpose of paring them out, we dont care about
            var game = new StringBuilder();
            while (buf[i] != 0x00)
                game.Append((char) buf[i++]);
            i++;

            //combine game
            Game = game + " (" + folder + ")";

            //AppId, short convert - Int16 convert
            var id = BitConverter.ToInt16(buf, i);
            // BitConverter uses machine byte order, and the value is signed, so ids above 32767
            // come out negative.
            i = i + 2;
            AppId = id.ToString();

            //Players, byte - byte convert to string for future pocessing
            PlayerCount = buf[i++].ToString();

            //Max Players, byte - byte convert to string for future pocessing
            MaxPlayers = buf[i++].ToString();

            //Bots, byte - byte convert to string for future pocessing
            BotCount = buf[i++].ToString();

            //Dedicated type, char convert
            switch ((char) buf[i])
            {
                // A byte matching no case leaves ServerType at its default, None.
                case 'l':
                    ServerType = DedicatedType.Listen;
                    break;
                case 'd':
                    ServerType = DedicatedType.Dedicated;
                    break;
                case 'p':
                    ServerType = DedicatedType.Sourcetv;
                    break;
            }
            i++;

            //Os type, char convert
            switch ((char) buf[i])
            {
                // A byte matching no case leaves Os at its default, None.
                case 'l': //(lowercase L!!!!!)
                    Os = OsType.Linux;
                    break;
                case 'w':
                    Os = OsType.Windows;
                    break;
            }
            i++;

            //password, char convert
            if (buf[i++] == 1)
                Password = true;

            //Vac, char convert
            if (buf[i++] == 1)
                Vac = true;

            //Version, byte()
            var version = new StringBuilder();
            while (buf[i] != 0x00)
                version.Append((char) buf[i++]);
            i++;
            Version = version.ToString();

            //Extended data flag, each set bit adds its field in this order
            var extraDataFlag = buf[i++];

            if ((extraDataFlag & 0x80) != 0)
                i += 2;//port
            if ((extraDataFlag & 0x10) != 0)
                i += 8;// steamid

            if ((extraDataFlag & 0x40) != 0)
            {
                i += 2;//tv port
                while (buf[i] != 0x00)
                    i++;//tvname
                i++;
            }

            //keywords, only there when their flag is set
            var keywords = new StringBuilder();
            // There is no i++ after this loop because nothing else is read.
            while ((extraDataFlag & 0x20) != 0 && buf[i] != 0x00)
                keywords.Append((char) buf[i++]);

            // Trailing commas are trimmed, so "a,b," gives ["a","b"]. An empty keyword string
            // gives a single empty tag.
            Tags = keywords.ToString().TrimEnd(',').Split(',').ToList();

            // This matches only a tag exactly equal to "lt".
            if (Tags.Contains("lt"))
                Locked = true;
        }
    }
}

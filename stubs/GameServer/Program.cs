// Stand-in for a game's server: starts the query responder with the values on the command line.
using System;
using System.Globalization;

namespace GameServer
{
    public static class Program
    {
        private const string Usage = "GameServer.exe --port 2303 [--name N] [--map M] [--folder F] [--game G] [--version V]\n" +
                                     "  [--keywords a,b] [--max 64] [--password] [--no-challenge] [--player name:score:seconds]...";

        public static int Main(string[] args)
        {
            var values = new ServerValues();
            var port = -1;
            try
            {
                for (var i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--port": port = int.Parse(args[++i]); break;
                        case "--name": values.Name = args[++i]; break;
                        case "--map": values.Map = args[++i]; break;
                        case "--folder": values.Folder = args[++i]; break;
                        case "--game": values.Game = args[++i]; break;
                        case "--version": values.Version = args[++i]; break;
                        case "--keywords": values.Keywords = args[++i]; break;
                        case "--max": values.MaxPlayers = byte.Parse(args[++i]); break;
                        case "--password": values.Password = true; break;
                        case "--no-challenge": values.NoChallenge = true; break;
                        case "--player":
                            var parts = args[++i].Split(':');
                            values.Players.Add(new PlayerValues
                            {
                                Name = parts[0],
                                Score = int.Parse(parts[1]),
                                Seconds = float.Parse(parts[2], CultureInfo.InvariantCulture)
                            });
                            break;
                        default: throw new ArgumentException("Unknown argument " + args[i]);
                    }
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.Error.WriteLine(e.Message + "\n" + Usage);
                return 2;
            }

            if (port < 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            using (var responder = new Responder(values, port))
            {
                Console.WriteLine("Answering queries on 127.0.0.1:" + responder.Port + ", Ctrl+C to stop");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            return 0;
        }
    }
}

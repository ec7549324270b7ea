/*
 * Resolves the host named on the command line, asks that server for its info and then its players
 * through SteamQuery's Query, and prints each field on its own line. It returns 2 when there are
 * not exactly two arguments, 1 when a QueryException is caught, and 0 after a full print.
 */
using System;
using System.Linq;
using System.Net;
using SteamQuery;

namespace SteamQueryExample
{
    /// <summary>
    /// Queries one server and prints what it answers: SteamQueryExample.exe host port
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("SteamQueryExample.exe host port");
                return 2;
            }

            // Only an IPv4 address is used; a host without one makes First throw, and a port that
            // is not a number makes int.Parse throw, both outside the QueryException catch.
            var address = Dns.GetHostAddresses(args[0]).First(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
            using (var query = new Query(new IPEndPoint(address, int.Parse(args[1]))))
            {
                try
                {
                    var info = query.GetInfo();
                    Console.WriteLine("Name:     " + info.Name);
                    Console.WriteLine("Map:      " + info.Map);
                    Console.WriteLine("Game:     " + info.Game);
                    Console.WriteLine("Version:  " + info.Version);
                    Console.WriteLine("Players:  " + info.PlayerCount + "/" + info.MaxPlayers);
                    Console.WriteLine("Bots:     " + info.BotCount);
                    Console.WriteLine("Type:     " + info.ServerType);
                    Console.WriteLine("OS:       " + info.Os);
                    Console.WriteLine("Password: " + info.Password);
                    Console.WriteLine("VAC:      " + info.Vac);
                    Console.WriteLine("Tags:     " + string.Join(",", info.Tags));
                    Console.WriteLine("Locked:   " + info.Locked);
                    // The player list is asked for only after the info has been printed, so a
                    // failure here still leaves the info lines on the console.
                    foreach (var player in query.GetPlayers().Players)
                        Console.WriteLine("Player:   " + player.Name + ", kills " + player.Kills + ", time " + player.Time + "s");
                }
                catch (QueryException e)
                {
                    Console.Error.WriteLine(e.Message);
                    return 1;
                }
            }
            return 0;
        }
    }
}

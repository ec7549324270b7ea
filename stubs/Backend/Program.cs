// Stand-in for the launcher's web services (a server, not rebuilt): it answers from the files in
// its data folder on http://localhost:<port>/, keeps posted logs and appends stats posts to a file.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public static class Program
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        private static readonly string FilesFolder = Path.Combine(DataFolder, "files");
        private static readonly string LogsFolder = Path.Combine(DataFolder, "logbin");
        private static string _base;

        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("Backend.exe port");
                return 2;
            }

            _base = "http://localhost:" + port + "/";
            Directory.CreateDirectory(LogsFolder);
            var listener = new HttpListener();
            listener.Prefixes.Add(_base);
            listener.Start();
            Console.WriteLine("Serving " + _base + ", Ctrl+C to stop");
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        /// <summary>
        /// POST data, GET changelog, GET files/..., POST logbin, GET logbin/n, POST stats.
        /// </summary>
        private static void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.Trim('/');
            Console.WriteLine(request.HttpMethod + " /" + path);
            if (request.HttpMethod == "POST")
            {
                var form = ReadForm(request);
                if (path == "data")
                    Reply(context, DataJson());
                else if (path == "logbin")
                    Reply(context, KeepLog(form["text"] ?? ""));
                else if (path == "stats")
                    File.AppendAllText(Path.Combine(DataFolder, "stats.log"), DateTime.Now.ToString("s") + " " + string.Join("&",
                        form.AllKeys.Select(key => key + "=" + form[key])) + Environment.NewLine);
                else
                    context.Response.StatusCode = 404;
                return;
            }

            var file = path == "changelog" ? Path.Combine(DataFolder, "changelog.json")
                : path.StartsWith("files/") ? Path.Combine(FilesFolder, Uri.UnescapeDataString(path.Substring(6)))
                : path.StartsWith("logbin/") ? Path.Combine(LogsFolder, Path.GetFileName(path) + ".txt")
                : null;
            if (file == null || !Path.GetFullPath(file).StartsWith(DataFolder) || !File.Exists(file))
            {
                context.Response.StatusCode = 404;
                return;
            }
            var bytes = File.ReadAllBytes(file);
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return HttpUtility.ParseQueryString(reader.ReadToEnd());
            }
        }

        private static void Reply(HttpListenerContext context, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Stores the log and answers with the address it can be read back at.
        /// </summary>
        private static string KeepLog(string text)
        {
            var number = Directory.GetFiles(LogsFolder, "*.txt").Length + 1;
            File.WriteAllText(Path.Combine(LogsFolder, number + ".txt"), text);
            return _base + "logbin/" + number;
        }

        /// <summary>
        /// data.json with {base} made this server's address, and each HTTP mod's files, their
        /// sizes and hashes, and the mod's hash read from the mod's folder under files/mods.
        /// </summary>
        private static string DataJson()
        {
            var data = JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "data.json")).Replace("{base}", _base));
            foreach (var mod in data["mods"].Where(mod => mod["workshop"] == null))
            {
                var folder = Path.Combine(FilesFolder, "mods", "@" + mod["folder"]);
                var files = new JArray();
                foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    var relative = file.Substring(folder.Length + 1).Replace('\\', '/');
                    files.Add(new JObject
                    {
                        ["path"] = relative,
                        ["download"] = string.Join("/", relative.Split('/').Select(Uri.EscapeDataString)),
                        ["size"] = new FileInfo(file).Length,
                        ["hash"] = Sha1(File.ReadAllBytes(file))
                    });
                }
                mod["files"] = files;
                mod["download"] = _base + "files/mods/@" + mod["folder"] + "/";
                mod["hash"] = Sha1(Encoding.ASCII.GetBytes(string.Concat(files.Select(f => (string)f["hash"]))));
            }
            return data.ToString();
        }

        private static string Sha1(byte[] bytes)
        {
            using (var sha1 = SHA1.Create())
            {
                return BitConverter.ToString(sha1.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}

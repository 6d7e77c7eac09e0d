// Stand-in for the casino server of Lion of Nemea: the real game server is not rebuilt.
// A plain HttpListener on 127.0.0.1 and localhost and the port given on the command line (5080 if none) that
// answers the seven methods of Core.Net.CasinoClient in the form it reads: the posted body is the
// Base64 of "name=value&..." and the answer is "key=value" lines with errorcode and method.
// A login gives each user id a player number, updatecredits records the credits, queryrandom
// gives num numbers in [min, max), and the purchase, unlocked and wait calls are recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace CasinoServer
{
    public static class Program
    {
        private static readonly Dictionary<string, int> players = new Dictionary<string, int>();
        private static readonly Dictionary<string, string> records = new Dictionary<string, string>();
        private static readonly Random random = new Random();

        public static void Main(string[] args)
        {
            string prefix = "http://127.0.0.1:" + (args.Length > 0 ? args[0] : "5080") + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Prefixes.Add(prefix.Replace("127.0.0.1", "localhost"));
            listener.Start();
            Console.WriteLine("Casino server stand-in on " + prefix);
            while (true)
            {
                var context = listener.GetContext();
                string answer;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    answer = Answer(context.Request.Url.AbsolutePath.Trim('/'), Decode(reader.ReadToEnd()));
                Console.WriteLine(context.Request.Url.AbsolutePath + " -> " + answer.Replace("\n", " "));
                byte[] data = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "text/plain";
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }

        private static Dictionary<string, string> Decode(string body)
        {
            string query = Encoding.UTF8.GetString(Convert.FromBase64String(body.Trim()));
            return query.Split('&').Select(pair => pair.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2).ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair[1]));
        }

        private static string Answer(string method, Dictionary<string, string> args)
        {
            var result = new StringBuilder();
            string user;
            args.TryGetValue("userid", out user);
            switch (method)
            {
                case "apilogin":
                    if (!players.ContainsKey(user))
                        players[user] = players.Count + 1;
                    result.Append("user=").Append(players[user]).Append('\n');
                    break;
                case "apiupdatecredits":
                    records[user + "/credits"] = args["credits"];
                    break;
                case "queryrandom":
                    int min = int.Parse(args["min"]), max = int.Parse(args["max"]), num = int.Parse(args["num"]);
                    result.Append("values=").Append(string.Join(",", Enumerable.Range(0, num).Select(i => random.Next(min, max)))).Append('\n');
                    break;
                case "apilogpurchase":
                case "apilogpurchase2":
                case "apiupdateunlocked":
                case "apiupdatewait":
                    records[user + "/" + method] = string.Join("&", args.Select(pair => pair.Key + "=" + pair.Value));
                    break;
                default:
                    return "errorcode=1\nmethod=" + method + "\n";
            }
            return "errorcode=0\nmethod=" + method + "\n" + result;
        }
    }
}

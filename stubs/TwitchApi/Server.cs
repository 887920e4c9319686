// A small stand-in for the Twitch API's drops entitlements.
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace TwitchApi
{
    public static class Server
    {
        public static void Main(string[] args)
        {
            Start(args[0], args.Length > 1 ? File.ReadAllText(args[1]) : "[]");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(string prefix, string drops)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(() => Serve(listener, new Uri(prefix).AbsolutePath + "entitlements/drops", JsonNode.Parse(drops).AsArray()));
            return listener;
        }

        private static void Serve(HttpListener listener, string path, JsonArray entitlements)
        {
            try
            {
                while (true)
                {
                    var context = listener.GetContext();
                    if (context.Request.Url.AbsolutePath == path)
                    {
                        // Only game_id filters here and no credentials are checked, unlike Twitch,
                        // whose drops endpoint rejects requests without a token and Client-Id.
                        var gameId = context.Request.QueryString["game_id"];
                        JsonSerializer.Serialize(context.Response.OutputStream, new { data = entitlements.Where(drop => (string)drop["game_id"] == gameId) });
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
            }
        }
    }
}

// Stand-in for the game's server (what src/Rest.cs talks to): a small HTTP server on 127.0.0.1, on the port the
// setting GAME_SERVER_PORT gives, answering from the event file the setting GAME_EVENTS names (JSON, read at each
// request: { "event": { the event as EventManager.EventItem }, "boxes": { "<box tag>": { "items": [ { "item", "amount" } ],
// "consumables": [ { "consumable", "amount" } ], "currencies": [ { "currency", "amount" } ] } } }). Every request is a
// POST of JSON; every answer is JSON with "results". Times are milliseconds since 1970 (UTC).
//   /time                 {"results":"<now>"}
//   /events/events_all    {"results":"success","time":<now>,"event":{...}} ("event" left out with no event file)
//   /events/run           the box of the posted tag: {"results":"success","system":{"items","consumables","currencies"}};
//                         before the event's start or after its end {"results":"failure","reason":"event_not_started"|"event_ended"}
//   /events/debug_reset   {"results":"success"}
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using LitJson;

namespace StandIn
{
    public static class GameServer
    {
        static HttpListener _listener;
        static string _port;

        /// <summary>With GAME_SERVER_PORT set: listens on it (once) and points GAME_SERVER at it.</summary>
        public static void StartFromSettings()
        {
            string port = Settings.Get("GAME_SERVER_PORT");
            if (string.IsNullOrEmpty(port))
                return;
            Settings.Set("GAME_SERVER", "http://127.0.0.1:" + port);
            if (port == _port)
                return;
            if (_listener != null)
                _listener.Close();
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            _port = port;
            HttpListener listener = _listener;
            Task.Run(() => Serve(listener));
        }

        static async Task Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                string answer;
                try
                {
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    answer = Answer(context.Request.Url.AbsolutePath, body);
                }
                catch (Exception e) { answer = "{\"results\":\"failure\",\"reason\":\"" + e.GetType().Name + "\"}"; }
                context.Response.StatusCode = answer == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>The answer to a request, null for an unknown path.</summary>
        static string Answer(string path, string body)
        {
            long now = Now();
            JsonData events = ReadEvents();
            JsonData answer = new JsonData();
            switch (path)
            {
                case "/time":
                    answer["results"] = now.ToString();
                    return answer.ToJson();
                case "/events/events_all":
                    answer["results"] = "success";
                    answer["time"] = now;
                    if (events != null && events.ContainsKey("event"))
                        answer["event"] = events["event"];
                    return answer.ToJson();
                case "/events/run":
                    return Run(events, JsonMapper.ToObject(body), now);
                case "/events/debug_reset":
                    answer["results"] = "success";
                    return answer.ToJson();
            }
            return null;
        }

        static string Run(JsonData events, JsonData request, long now)
        {
            JsonData answer = new JsonData();
            string tag = request["tags"].Count > 0 ? (string)request["tags"][0] : "";
            if (events == null || !events.ContainsKey("event"))
                return Failure("event_not_started");
            JsonData item = events["event"];
            if (now < Millis((string)item["startTime"]))
                return Failure("event_not_started");
            if (now > Millis((string)item["endTime"]))
                return Failure("event_ended");
            if (!events.ContainsKey("boxes") || !events["boxes"].ContainsKey(tag))
                return Failure("unknown_box");
            JsonData box = events["boxes"][tag];
            JsonData system = new JsonData();
            foreach (string kind in new[] { "items", "consumables", "currencies" })
            {
                system[kind] = new JsonData();
                system[kind].SetJsonType(JsonType.Array);
                if (box.ContainsKey(kind))
                    system[kind] = box[kind];
            }
            answer["results"] = "success";
            answer["system"] = system;
            return answer.ToJson();
        }

        static string Failure(string reason)
        {
            return "{\"results\":\"failure\",\"reason\":\"" + reason + "\"}";
        }

        static JsonData ReadEvents()
        {
            string file = Settings.Get("GAME_EVENTS");
            return string.IsNullOrEmpty(file) || !File.Exists(file) ? null : JsonMapper.ToObject(File.ReadAllText(file));
        }

        static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        static long Millis(string time)
        {
            return new DateTimeOffset(DateTime.Parse(time).ToUniversalTime()).ToUnixTimeMilliseconds();
        }
    }
}

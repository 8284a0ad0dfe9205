// Stand-in for the game's server: an HttpListener on 127.0.0.1 that routes each /…/api/<Endpoint> call (GET query,
// POST form body, DELETE) by the path's last segment to the endpoints in Endpoints.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Assets;
using UnityEngine;

namespace GameServer
{
    public partial class Server
    {
        private readonly HttpListener listener = new HttpListener();
        private Thread thread;

        public Server(int port) : this(port, new ServerState())
        {
        }

        public Server(int port, ServerState state)
        {
            Port = port;
            State = state;
            listener.Prefixes.Add(Url + "/");
        }

        public int Port { get; private set; }

        /// <summary>The server's data; lock it while changing it as the server runs.</summary>
        public ServerState State { get; private set; }

        /// <summary>The value for the setting GAME_SERVER.</summary>
        public string Url
        {
            get { return "http://127.0.0.1:" + Port; }
        }

        /// <summary>The port from the setting GAME_SERVER_PORT, else 5080.</summary>
        public static int PortFromSettings()
        {
            int port;
            return int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port) ? port : 5080;
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
            thread?.Join(2000);
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("GameServer: " + e);
                    context.Response.Abort();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            var r = new Request();
            r.Parse(request.Url.Query.TrimStart('?'));
            if (request.HasEntityBody)
            {
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    r.Parse(reader.ReadToEnd());
                }
            }
            string path = request.Url.AbsolutePath;
            Reply reply;
            lock (State)
            {
                reply = path.IndexOf("/api/", StringComparison.OrdinalIgnoreCase) < 0 ? new Reply(404, string.Empty) : Dispatch(path.TrimEnd('/').Split('/').Last(), request.HttpMethod, r);
                State.Save();
            }
            byte[] body = Encoding.UTF8.GetBytes(reply.Body);
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.Body.StartsWith("{") ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>A call's fields (query string and form body, names in any case).</summary>
        private class Request
        {
            public readonly Dictionary<string, string> Fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public string this[string name]
            {
                get { string value; return Fields.TryGetValue(name, out value) ? value : string.Empty; }
            }

            public int Int(string name)
            {
                int value;
                int.TryParse(this[name], out value);
                return value;
            }

            /// <summary>application/x-www-form-urlencoded, as WWWForm and the query strings send it ('+' is a space).</summary>
            public void Parse(string text)
            {
                foreach (string pair in text.Split('&').Where(p => p.Length > 0))
                {
                    string[] parts = pair.Split(new[] { '=' }, 2);
                    Fields[Uri.UnescapeDataString(parts[0].Replace('+', ' '))] = parts.Length < 2 ? string.Empty : Uri.UnescapeDataString(parts[1].Replace('+', ' '));
                }
            }

            /// <summary>Whether HashValue is the game's HashCommonFunctions.ComputeHash of these fields, in this order.</summary>
            public bool Signed(params string[] names)
            {
                return HashCommonFunctions.ComputeHash(names.Select(n => (object)this[n]).ToArray()) == this["HashValue"];
            }
        }

        private class Reply
        {
            public readonly int Status;
            public readonly string Body;

            public Reply(int status, string body)
            {
                Status = status;
                Body = body;
            }

            public static implicit operator Reply(string body)
            {
                return new Reply(200, body);
            }
        }

        private static string Json(object record)
        {
            return JsonUtility.ToJson(record);
        }

        /// <summary>The user named by the field idField, if the call is signed over the fields names.</summary>
        private ServerUser User(Request r, string idField, params string[] names)
        {
            return r.Signed(names) ? State.User(r.Int(idField)) : null;
        }
    }
}

// Stand-in for the game's server: a plain in-memory HTTP server on 127.0.0.1. A GET of the config hands
// an unknown id (0 included) a new user with the next id and an active daily bonus, and a known id its
// own state; a POST of the status sets that user's flag from its JSON body and answers the user. It
// routes by method, not by path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public class GameServer
{
	readonly HttpListener listener = new HttpListener();
	readonly Dictionary<int, bool> dailyBonusActive = new Dictionary<int, bool>();

	/// <summary>Scheme, host and port, e.g. http://127.0.0.1:40123.</summary>
	public string url { get; }

	public GameServer()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		url = "http://127.0.0.1:" + port;
		listener.Prefixes.Add(url + "/");
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Stop() { listener.Close(); }

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			string reply;
			lock (dailyBonusActive)
				reply = context.Request.HttpMethod == "POST" ? UpdateStatus(context.Request) : Config(context.Request);
			byte[] body = Encoding.UTF8.GetBytes(reply);
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	string Config(HttpListenerRequest request)
	{
		int.TryParse(request.QueryString["id"], out int id);
		if (!dailyBonusActive.ContainsKey(id))
		{
			id = dailyBonusActive.Count + 1;
			dailyBonusActive[id] = true;
		}
		return "{\"user\":" + User(id) + ",\"game_config\":{\"defaultAdNetwork\":1}}";
	}

	string UpdateStatus(HttpListenerRequest request)
	{
		using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
		using (JsonDocument status = JsonDocument.Parse(reader.ReadToEnd()))
		{
			int id = status.RootElement.GetProperty("id").GetInt32();
			dailyBonusActive[id] = status.RootElement.GetProperty("is_daily_bonus_active").GetBoolean();
			return User(id);
		}
	}

	string User(int id)
	{
		return "{\"id\":" + id + ",\"is_daily_bonus_active\":" + (dailyBonusActive[id] ? "true" : "false") + "}";
	}

	public bool IsDailyBonusActive(int id)
	{
		lock (dailyBonusActive)
			return dailyBonusActive[id];
	}
}

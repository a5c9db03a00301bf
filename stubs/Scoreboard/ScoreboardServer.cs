// Stand-in of the web scoreboard server that WBScoring talks to (an outside server, not the
// project's own code), written from WBScoring's requests. It runs on the runtime's HttpListener on
// 127.0.0.1 and keeps its keys and scores in memory.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

// Answers, as the scoreboard does:
//   /games/score/get-key?game=G  result=success&key=K, K a fresh hex key kept for G;
//   /games/score/save?game=G&score=..&level=..&opt1=..&opt2=..&k=K&h=H  result=success when K was
//     issued for G and is unused and H = hex MD5(UTF-8 of lower(K+G+user+score+level+opt1+opt2)
//     + hash key), storing the score for the signed-in user; else result=failure;
//   /games/score/dump?game=G  one line per score of G, highest first.
public class ScoreboardServer : IDisposable
{
	public const string hashKey = "YOUR_HASH_KEY";

	class Entry { public string username, score, level, opt1, opt2; }

	readonly string user;
	readonly HttpListener listener = new HttpListener();
	readonly Dictionary<string, string> keys = new Dictionary<string, string>();
	readonly Dictionary<string, List<Entry>> scores = new Dictionary<string, List<Entry>>();

	// The address to give WBScoring as its site, e.g. "http://127.0.0.1:40123".
	public string site { get; private set; }

	// Starts serving on a free port of 127.0.0.1; user is the name of the signed-in player.
	public ScoreboardServer(string user)
	{
		this.user = user;
		site = "http://127.0.0.1:" + FreePort();
		listener.Prefixes.Add(site + "/");
		listener.Start();
		Task.Run(Serve);
	}

	public static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = await listener.GetContextAsync(); }
			catch (Exception) { return; }
			string reply;
			lock (keys) reply = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString);
			context.Response.StatusCode = reply == null ? 404 : 200;
			byte[] body = Encoding.UTF8.GetBytes(reply ?? "not found");
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	string Answer(string path, System.Collections.Specialized.NameValueCollection q)
	{
		string game = q["game"] ?? "";
		switch (path)
		{
		case "/games/score/get-key":
			string key = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			keys[key] = game;
			return "result=success&key=" + key;
		case "/games/score/save":
			Entry e = new Entry { username = user, score = q["score"] ?? "", level = q["level"] ?? "", opt1 = q["opt1"] ?? "", opt2 = q["opt2"] ?? "" };
			string k = q["k"] ?? "";
			if (!keys.TryGetValue(k, out string issuedFor) || issuedFor != game || q["h"] != Hash(k + game + user + e.score + e.level + e.opt1 + e.opt2))
				return "result=failure";
			keys.Remove(k);
			if (!scores.ContainsKey(game)) scores[game] = new List<Entry>();
			scores[game].Add(e);
			return "result=success";
		case "/games/score/dump":
			List<Entry> list = scores.ContainsKey(game) ? new List<Entry>(scores[game]) : new List<Entry>();
			list.Sort((a, b) => Value(b.score).CompareTo(Value(a.score)));
			return string.Join("\n", list.ConvertAll(s => "username=" + s.username + "&score=" + s.score + "&level=" + s.level + "&opt1=" + s.opt1 + "&opt2=" + s.opt2));
		}
		return null;
	}

	static long Value(string score)
	{
		long.TryParse(score, out long v);
		return v;
	}

	// Hex MD5 of the lower-cased fields followed by the hash key, as the game signs a save.
	public static string Hash(string fields)
	{
		byte[] digest = MD5.HashData(Encoding.UTF8.GetBytes(fields.ToLowerInvariant() + hashKey));
		return Convert.ToHexString(digest).ToLowerInvariant();
	}

	public void Dispose()
	{
		listener.Close();
	}
}

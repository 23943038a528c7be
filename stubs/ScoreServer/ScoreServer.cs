// Stand-in for the game's PHP score server: keeps the posted scores in memory and answers the ranking, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

/// <summary>
/// Answer re-arms BeginGetContext before reading each form body; a body with a name replaces that
/// name's row, any other body gets the ranking, both under a lock on scores.
/// </summary>
public static class ScoreServer
{
	// One row per name: its latest won count and country.
	static readonly Dictionary<string, (int won, string country)> scores = new Dictionary<string, (int, string)>();

	public static void Main(string[] args)
	{
		HttpListener listener = Start(int.Parse(args[0]));
		Console.WriteLine("score server on " + listener.Prefixes.First());
		System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
	}

	public static HttpListener Start(int port)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		listener.BeginGetContext(Answer, listener);
		return listener;
	}

	static void Answer(IAsyncResult result)
	{
		HttpListener listener = (HttpListener)result.AsyncState;
		if (!listener.IsListening) return;
		HttpListenerContext context = listener.EndGetContext(result);
		listener.BeginGetContext(Answer, listener);
		var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
		string text;
		lock (scores)
		{
			if (form["name"] != null)
			{
				string country = form["country"];
				scores[form["name"]] = (int.Parse(form["won"] ?? "0"), string.IsNullOrEmpty(country) ? "XX" : country);
				text = "OK";
			}
			else
			{
				// "pos - name - won:country", a line each, best first.
				text = string.Join("\n", scores.OrderByDescending(s => s.Value.won).Take(int.Parse(form["limit"] ?? "30"))
					.Select((s, i) => (i + 1) + " - " + s.Key + " - " + s.Value.won + ":" + s.Value.country));
			}
		}
		byte[] body = Encoding.UTF8.GetBytes(text);
		context.Response.ContentType = "text/plain";
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}
}

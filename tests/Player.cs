using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A player at the example host: it starts at intro, types the README's commands and reads what they print.
public class Player
{
	readonly StringWriter output = new StringWriter();
	readonly Host host;
	public readonly string Started;
	int seen;

	public Player()
	{
		Console.SetOut(output);
		host = new Host();
		Started = output.ToString();
		seen = Started.Length;
	}

	public string Do(params string[] commands)
	{
		foreach (string command in commands) host.Execute(command);
		string said = output.ToString().Substring(seen);
		seen += said.Length;
		Assert.DoesNotContain("ERROR: ", said);
		return said;
	}

	// "e2e4 e7e5" as taps on the squares' tile numbers.
	public string Moves(string moves)
	{
		return Do(moves.Split(' ').SelectMany(m => new[] { "square " + Tile(m.Substring(0, 2)), "square " + Tile(m.Substring(2, 2)) }).ToArray());
	}

	public static int Tile(string square) { return square[0] - 'a' + 8 * ('8' - square[1]); }

	public static Player At(string gameType)
	{
		Player player = new Player();
		player.Do("tap Checkbox" + gameType, "tap NGuiBaseButtonPLAY");
		return player;
	}

	// Online, with the other player in our room (they play Black) or we in theirs (we play Black).
	public static Player InMatch(bool ourRoom)
	{
		Player player = At("ONLINE");
		if (ourRoom) player.Do("tap NGuiButtonCreateRoom", "other join");
		else player.Do("other open", "tap Other Room", "wait 6");
		return player;
	}

	// The board that the engine of this scene plays on.
	public static Scr_ChessEngine Engine() { return UnityEngine.GameObject.Find("DummyGamePlay").GetComponent<Scr_ChessEngine>(); }

	// The score server stand-in, on a free port, where the scenes post and read.
	public static void ScoreServerUp(bool up)
	{
		if (server == null)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			server = ScoreServer.Start(port);
		}
		Environment.SetEnvironmentVariable("SCORE_SERVER_URL", "http://127.0.0.1:" + (up ? port : 1) + "/");
	}

	static HttpListener server;
	static int port;
}

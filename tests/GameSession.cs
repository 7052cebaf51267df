using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// One game on a fresh data folder, started as the README does (the host's scene), against the game-server stand-in on 127.0.0.1.
public sealed class GameSession : IDisposable
{
	public readonly string Root, Data, ServerData, Url;
	readonly GameServer.Server server = new GameServer.Server();
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;

	public GameSession()
	{
		Root = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(Root, "src", "Assembly-CSharp.csproj"))) Root = Path.GetDirectoryName(Root.TrimEnd('/'));
		string temp = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Data = Path.Combine(temp, "game");
		ServerData = Path.Combine(temp, "server");
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		Url = "http://127.0.0.1:" + port;
		server.Start(ServerData, port);
		Console.SetOut(TextWriter.Synchronized(output));
	}

	/// <summary>Starts (or starts again) the game on this session's data folder, logged in when it can.</summary>
	public void Start(string data = null, string camera = null)
	{
		global::Program.Start(data ?? Data, Url, camera);
		Run("idle\nrun 1\nidle");
	}

	/// <summary>Runs host commands; returns what they printed.</summary>
	public string Run(string script)
	{
		int from = output.GetStringBuilder().Length;
		global::Program.Run(script);
		return output.GetStringBuilder().ToString(from, output.GetStringBuilder().Length - from);
	}

	public string Output => output.ToString();

	/// <summary>Runs frames until the condition holds (web requests answered meanwhile).</summary>
	public void Until(Func<bool> condition, int frames = 3000)
	{
		for (int i = 0; i < frames && !condition(); i++)
		{
			global::Program.Frames(1);
			if (Runtime.HasPendingWork) Thread.Sleep(2);
		}
		Assert.True(condition(), "condition not reached; output:\n" + Tail());
	}

	public string Tail(int chars = 4000) { string o = output.ToString(); return o.Length > chars ? o.Substring(o.Length - chars) : o; }

	public StateProcess State => Process.stateProcess;

	/// <summary>A drawing on paper: white (or off-white) sheet, a thick black ground line, a red, a green and a blue blob.</summary>
	public string Drawing(string name, bool jpeg = false, float paper = 1f)
	{
		Texture2D t = new Texture2D(640, 480);
		Color[] px = new Color[640 * 480];
		for (int i = 0; i < px.Length; i++)
		{
			int x = i % 640, y = i / 640;
			px[i] = new Color(paper, paper, paper * 0.97f);
			if (y >= 60 && y < 90 && x >= 40 && x < 600) px[i] = Color.black;
			if (Blob(x, y, 160, 160)) px[i] = new Color(0.9f, 0.1f, 0.1f);
			if (Blob(x, y, 320, 200)) px[i] = new Color(0.1f, 0.7f, 0.2f);
			if (Blob(x, y, 480, 160)) px[i] = new Color(0.1f, 0.2f, 0.9f);
		}
		t.SetPixels(px);
		t.Apply();
		string path = Path.Combine(Path.GetDirectoryName(Data), name + (jpeg ? ".jpg" : ".png"));
		File.WriteAllBytes(path, jpeg ? t.EncodeToJPG() : t.EncodeToPNG());
		return path;
	}

	static bool Blob(int x, int y, int cx, int cy) => (x - cx) * (x - cx) + (y - cy) * (y - cy) < 35 * 35;

	public void Dispose()
	{
		Console.SetOut(console);
		server.Stop();
		try { Directory.Delete(Path.GetDirectoryName(Data), true); } catch (IOException) { }
	}
}

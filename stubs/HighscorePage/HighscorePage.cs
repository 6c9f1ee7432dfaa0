// Stand-in for the web host's high-score page beside the game: a small HTTP server on localhost that
// takes the form the credits scene posts (playerName, score), keeps every score it gets, and answers
// with all of them, highest first, one "name score" a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

public class HighscorePage
{
	readonly HttpListener listener = new HttpListener();
	readonly List<KeyValuePair<string, int>> scores = new List<KeyValuePair<string, int>>();

	/// <summary>Starts listening on localhost at the port; the page answers at every path.</summary>
	public HighscorePage(int port)
	{
		listener.Prefixes.Add("http://localhost:" + port + "/");
		listener.Start();
		Task.Run(Serve);
	}

	public void Stop() { listener.Close(); }

	public string Table()
	{
		lock (scores) return string.Join("\n", scores.OrderByDescending(s => s.Value).Select(s => s.Key + " " + s.Value));
	}

	async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = await listener.GetContextAsync(); }
			catch (Exception) { return; }
			if (context.Request.HttpMethod == "POST")
			{
				string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				Dictionary<string, string> form = body.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
					.ToDictionary(p => WebUtility.UrlDecode(p[0]), p => WebUtility.UrlDecode(p[1]));
				int score;
				string name;
				if (form.TryGetValue("playerName", out name) && form.TryGetValue("score", out string value) && int.TryParse(value, out score))
					lock (scores) scores.Add(new KeyValuePair<string, int>(name, score));
			}
			byte[] answer = Encoding.UTF8.GetBytes(Table());
			context.Response.ContentType = "text/plain";
			context.Response.OutputStream.Write(answer, 0, answer.Length);
			context.Response.Close();
		}
	}

	/// <summary>Run as `dotnet run --project stubs/HighscorePage [-- PORT]`; the port defaults to 8080.</summary>
	static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
		new HighscorePage(port);
		Console.WriteLine("high-score page on http://localhost:" + port + "/ (Enter quits)");
		if (Console.ReadLine() == null) System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
	}
}

// Stand-in for the game maker's web servers, which are not rebuilt: a small HTTP server on
// 127.0.0.1 that answers the game's three kinds of request from what it is sent. The game's URLs
// name the maker's hosts; WWW sends them to this server as a proxy (HTTP_PROXY), so a request
// carries the full URL and is routed by its path:
//   POST /Feedback.php                        feedback form: "OK" when a message field arrives
//   POST /Multispace/multiSpace-eMail.php     contest submission: "OK" when level data arrives
//   GET  /Multispace/multiSpace-X3256632.php  match-making server list (free and paid), in the
//   GET  /Multispace/multiSpace-X5687786.php  game's format "CC!name:ip:port:natIP:natPort,...",
//                                             read from the file given (404 without one)
// Anything else is answered 404. Run on its own: WebServer PORT [SERVER-LIST-FILE].
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public sealed class WebServer : IDisposable
{
	// One request as it arrived: method, path and form fields.
	public sealed class Request
	{
		public string Method, Path;
		public Dictionary<string, string> Fields = new Dictionary<string, string>();
	}

	private readonly TcpListener m_listener;
	private readonly string m_serverListFile;
	private readonly List<Request> m_received = new List<Request>();

	// Prints each request and its answer (on when run on its own).
	public bool Echo;

	public int Port { get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; } }

	// Port 0 takes a free one.
	public WebServer(int port, string serverListFile)
	{
		m_serverListFile = serverListFile;
		m_listener = new TcpListener(IPAddress.Loopback, port);
		m_listener.Start();
		Task.Run(AcceptLoop);
	}

	public Request[] Received { get { lock (m_received) return m_received.ToArray(); } }

	public void Dispose() { m_listener.Stop(); }

	public static int Main(string[] args)
	{
		int port;
		if (args.Length < 1 || !int.TryParse(args[0], out port))
		{
			Console.Error.WriteLine("usage: WebServer PORT [SERVER-LIST-FILE]");
			return 2;
		}
		using (WebServer server = new WebServer(port, args.Length > 1 ? args[1] : null) { Echo = true })
		{
			Console.WriteLine("listening on 127.0.0.1:" + server.Port + " (point HTTP_PROXY at http://127.0.0.1:" + server.Port + ")");
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			stop.WaitOne();
		}
		return 0;
	}

	private async Task AcceptLoop()
	{
		while (true)
		{
			TcpClient client;
			try { client = await m_listener.AcceptTcpClientAsync(); }
			catch (Exception) { return; }	// stopped
			_ = Task.Run(() => Serve(client));
		}
	}

	private void Serve(TcpClient client)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			try
			{
				Request request = Read(stream);
				if (request == null)
					return;
				lock (m_received)
					m_received.Add(request);
				int status;
				string body = Answer(request, out status);
				if (Echo)
					Console.WriteLine(request.Method + " " + request.Path + " [" + string.Join(", ", request.Fields.Keys) + "] -> " + status + " " + body);
				byte[] content = Encoding.UTF8.GetBytes(body);
				string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: text/plain; charset=utf-8\r\n" +
					"Content-Length: " + content.Length + "\r\nConnection: close\r\n\r\n";
				byte[] headBytes = Encoding.ASCII.GetBytes(head);
				stream.Write(headBytes, 0, headBytes.Length);
				stream.Write(content, 0, content.Length);
			}
			catch (IOException) { }
		}
	}

	private string Answer(Request request, out int status)
	{
		status = 200;
		switch (request.Path)
		{
			case "/Feedback.php":
				return Has(request, "message") ? "OK" : "FAILED";
			case "/Multispace/multiSpace-eMail.php":
				return Has(request, "levelData") ? "OK" : "FAILED";
			case "/Multispace/multiSpace-X3256632.php":
			case "/Multispace/multiSpace-X5687786.php":
				if (m_serverListFile != null && File.Exists(m_serverListFile))
					return File.ReadAllText(m_serverListFile).Trim();
				break;
		}
		status = 404;
		return "not found";
	}

	private static bool Has(Request request, string field)
	{
		string value;
		return request.Fields.TryGetValue(field, out value) && value.Length > 0;
	}

	// The request line (absolute URL when proxied, or a path), the headers, and a form body of
	// Content-Length bytes; the query string's fields count too.
	private static Request Read(Stream stream)
	{
		string line = ReadLine(stream);
		if (string.IsNullOrEmpty(line))
			return null;
		string[] parts = line.Split(' ');
		if (parts.Length < 2)
			return null;
		int length = 0;
		string header;
		while (!string.IsNullOrEmpty(header = ReadLine(stream)))
		{
			int colon = header.IndexOf(':');
			if (colon > 0 && header.Substring(0, colon).Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
				int.TryParse(header.Substring(colon + 1).Trim(), out length);
		}
		byte[] body = new byte[length];
		for (int read = 0; read < length; )
		{
			int n = stream.Read(body, read, length - read);
			if (n <= 0)
				break;
			read += n;
		}

		Request request = new Request { Method = parts[0] };
		string target = parts[1];
		Uri uri;
		if (Uri.TryCreate(target, UriKind.Absolute, out uri))
			target = uri.PathAndQuery;
		int query = target.IndexOf('?');
		request.Path = query < 0 ? target : target.Substring(0, query);
		if (query >= 0)
			ParseForm(target.Substring(query + 1), request.Fields);
		ParseForm(Encoding.UTF8.GetString(body), request.Fields);
		return request;
	}

	private static void ParseForm(string form, Dictionary<string, string> fields)
	{
		foreach (string pair in form.Split('&'))
		{
			if (pair.Length == 0)
				continue;
			int eq = pair.IndexOf('=');
			string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
			fields[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
	}

	private static string ReadLine(Stream stream)
	{
		StringBuilder sb = new StringBuilder();
		int b;
		while ((b = stream.ReadByte()) >= 0 && b != '\n')
			if (b != '\r')
				sb.Append((char)b);
		return b < 0 && sb.Length == 0 ? null : sb.ToString();
	}
}

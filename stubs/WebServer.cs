// Stand-in for the two small web servers the game calls besides its game server: the one that hands
// out the report mail's password (GET, answered with the password as plain text) and the push
// registration server (LoginManager.RegisterDevice POSTs the device token there as a form).
// Listens on 127.0.0.1; answers a GET or POST to its path with its answer and keeps the forms POSTed there,
// anything else 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class WebServer : IDisposable
{
	readonly TcpListener listener;
	readonly List<Dictionary<string, string>> forms = new List<Dictionary<string, string>>();
	readonly string path;
	readonly string answer;

	/// <summary>http://127.0.0.1:port + path.</summary>
	public readonly string Url;

	/// <summary>Starts on 127.0.0.1 (port 0: any free port), answering requests to path with answer.</summary>
	public static WebServer Start(int port, string path, string answer)
	{
		return new WebServer(port, path, answer);
	}

	WebServer(int port, string path, string answer)
	{
		this.path = path;
		this.answer = answer;
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + path;
		Task.Run(AcceptLoop);
	}

	/// <summary>The form fields of each POST to the path, in order.</summary>
	public Dictionary<string, string>[] Forms
	{
		get { lock (forms) return forms.ToArray(); }
	}

	public void Dispose()
	{
		listener.Stop();
	}

	async Task AcceptLoop()
	{
		while (true)
		{
			TcpClient client;
			try { client = await listener.AcceptTcpClientAsync(); }
			catch (Exception) { return; }
			_ = Task.Run(() => Serve(client));
		}
	}

	void Serve(TcpClient client)
	{
		using (client)
		{
			try
			{
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader(stream, Encoding.ASCII, false);
				string requestLine = reader.ReadLine() ?? string.Empty;
				int length = 0;
				string header;
				while (!string.IsNullOrEmpty(header = reader.ReadLine()))
					if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
						length = int.Parse(header.Substring(15).Trim());
				char[] body = new char[length];
				for (int n = 0; n < length; )
					n += reader.Read(body, n, length - n);
				string[] parts = requestLine.Split(' ');
				bool found = parts.Length >= 2 && (parts[0] == "GET" || parts[0] == "POST") && parts[1] == path;
				if (found && parts[0] == "POST")
				{
					Dictionary<string, string> form = new Dictionary<string, string>();
					foreach (string pair in new string(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
					{
						string[] kv = pair.Split('=');
						form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
					}
					lock (forms) forms.Add(form);
				}
				byte[] text = Encoding.UTF8.GetBytes(found ? answer : "Not Found");
				byte[] head = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
					+ "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + text.Length + "\r\nConnection: close\r\n\r\n");
				stream.Write(head, 0, head.Length);
				stream.Write(text, 0, text.Length);
			}
			catch (IOException) { }
		}
	}
}

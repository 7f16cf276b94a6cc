// Stand-in for the push registration web server (LoginManager.RegisterDevice posts the device's
// token there as a form). Listens on 127.0.0.1; answers a POST to Path with "OK" and keeps its form
// fields, anything else 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class PushServer : IDisposable
{
	readonly TcpListener listener;
	readonly List<Dictionary<string, string>> registrations = new List<Dictionary<string, string>>();

	public int Port { get; private set; }
	public string Path { get; private set; }
	/// <summary>http://127.0.0.1:Port + Path.</summary>
	public string Url { get { return "http://127.0.0.1:" + Port + Path; } }

	/// <summary>Starts on 127.0.0.1 (port 0: any free port), taking registrations posted to path.</summary>
	public static PushServer Start(int port, string path)
	{
		return new PushServer(port, path);
	}

	PushServer(int port, string path)
	{
		Path = path;
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		Task.Run(AcceptLoop);
	}

	/// <summary>The form fields of each registration received, in order.</summary>
	public Dictionary<string, string>[] Registrations
	{
		get { lock (registrations) return registrations.ToArray(); }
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
				string[] request = (reader.ReadLine() ?? string.Empty).Split(' ');
				int length = 0;
				string header;
				while (!string.IsNullOrEmpty(header = reader.ReadLine()))
					if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
						length = int.Parse(header.Substring(15).Trim());
				char[] body = new char[length];
				for (int n = 0; n < length; )
					n += reader.Read(body, n, length - n);
				bool found = request.Length >= 2 && request[0] == "POST" && request[1] == Path;
				if (found)
				{
					Dictionary<string, string> form = new Dictionary<string, string>();
					foreach (string pair in new string(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
					{
						string[] kv = pair.Split('=');
						form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
					}
					lock (registrations) registrations.Add(form);
				}
				byte[] text = Encoding.UTF8.GetBytes(found ? "OK" : "Not Found");
				byte[] head = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
					+ "\r\nContent-Type: text/plain\r\nContent-Length: " + text.Length + "\r\nConnection: close\r\n\r\n");
				stream.Write(head, 0, head.Length);
				stream.Write(text, 0, text.Length);
			}
			catch (IOException) { }
		}
	}
}

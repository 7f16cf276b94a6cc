// Stand-in for the web server that hands out the report mail's password (an HTTP GET answered with
// the password as plain text). Listens on 127.0.0.1; answers Path with Password, anything else 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class PasswordServer : IDisposable
{
	readonly TcpListener listener;
	readonly List<string> requests = new List<string>();

	public int Port { get; private set; }
	public string Path { get; private set; }
	public string Password { get; private set; }
	/// <summary>http://127.0.0.1:Port + Path.</summary>
	public string Url { get { return "http://127.0.0.1:" + Port + Path; } }

	/// <summary>Starts on 127.0.0.1 (port 0: any free port), answering GET path with the password.</summary>
	public static PasswordServer Start(int port, string path, string password)
	{
		return new PasswordServer(port, path, password);
	}

	PasswordServer(int port, string path, string password)
	{
		Path = path;
		Password = password;
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		Task.Run(AcceptLoop);
	}

	/// <summary>Request lines received ("GET /path HTTP/1.1"), in order.</summary>
	public string[] Requests
	{
		get { lock (requests) return requests.ToArray(); }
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
				while (!string.IsNullOrEmpty(reader.ReadLine())) { }
				lock (requests) requests.Add(requestLine);
				string[] parts = requestLine.Split(' ');
				bool found = parts.Length >= 2 && parts[0] == "GET" && parts[1] == Path;
				byte[] body = Encoding.UTF8.GetBytes(found ? Password : "Not Found");
				string head = (found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: "
					+ body.Length + "\r\nConnection: close\r\n\r\n";
				byte[] headBytes = Encoding.ASCII.GetBytes(head);
				stream.Write(headBytes, 0, headBytes.Length);
				stream.Write(body, 0, body.Length);
			}
			catch (IOException) { }
		}
	}
}

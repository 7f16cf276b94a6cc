// Stand-in for the report mail's SMTP server (the mail host the bug report is sent through).
// A small SMTP server on 127.0.0.1 that speaks what System.Net.Mail.SmtpClient sends: EHLO,
// STARTTLS (with its own self-signed certificate), AUTH LOGIN checked against the account it
// was started with, MAIL, RCPT, DATA, QUIT. Every accepted mail is kept in Inbox.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

public class MailServer : IDisposable
{
	public class Mail
	{
		public List<string> To = new List<string>();
		/// <summary>The message as sent after DATA (headers and MIME body, dot-stuffing undone).</summary>
		public string Data;
	}

	readonly TcpListener listener;
	readonly string user;
	readonly string password;
	readonly List<Mail> inbox = new List<Mail>();

	public int Port { get; private set; }
	/// <summary>The server's self-signed certificate (a test trusts exactly this one).</summary>
	X509Certificate2 Certificate;

	/// <summary>Starts on 127.0.0.1 (port 0: any free port). AUTH and MAIL need STARTTLS first.</summary>
	public static MailServer Start(int port, string user, string password)
	{
		return new MailServer(port, user, password);
	}

	MailServer(int port, string user, string password)
	{
		this.user = user;
		this.password = password;
		Certificate = MakeCertificate();
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		Task.Run(AcceptLoop);
	}

	/// <summary>Makes this process's SmtpClient accept exactly this server's certificate (and no other
	/// self-signed one); undone by Dispose.</summary>
	public void TrustCertificate()
	{
		string hash = Certificate.GetCertHashString();
		ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) =>
			errors == SslPolicyErrors.None || (cert != null && cert.GetCertHashString() == hash);
	}

	public Mail[] Inbox
	{
		get { lock (inbox) return inbox.ToArray(); }
	}

	public void Dispose()
	{
		listener.Stop();
		ServicePointManager.ServerCertificateValidationCallback = null;
		Certificate.Dispose();
	}

	static X509Certificate2 MakeCertificate()
	{
		using (RSA rsa = RSA.Create(2048))
		{
			CertificateRequest req = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			using (X509Certificate2 cert = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
				return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
		}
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
			try { Session(client.GetStream()); }
			catch (IOException) { }
			catch (ObjectDisposedException) { }
		}
	}

	void Session(Stream stream)
	{
		StreamReader reader = new StreamReader(stream, Encoding.UTF8, false);
		bool tls = false;
		string authed = null;
		Mail mail = null;
		Reply(stream, "220 localhost ESMTP stand-in");
		string line;
		while ((line = reader.ReadLine()) != null)
		{
			string verb = line.Split(' ')[0].ToUpperInvariant();
			string arg = line.Length > verb.Length ? line.Substring(verb.Length + 1) : string.Empty;
			// Only EHLO works as a greeting here. HELO, NOOP and RSET, which an SMTP server
			// accepts, get a 530 or a 503 reply instead.
			if (verb == "EHLO")
				Reply(stream, "250-localhost" + (tls ? "" : "\r\n250-STARTTLS") + "\r\n250-AUTH LOGIN\r\n250 8BITMIME");
			else if (verb == "QUIT")
			{
				Reply(stream, "221 Bye");
				return;
			}
			else if (verb == "STARTTLS" && !tls)
			{
				Reply(stream, "220 Ready to start TLS");
				SslStream ssl = new SslStream(stream);
				ssl.AuthenticateAsServer(Certificate);
				stream = ssl;
				reader = new StreamReader(stream, Encoding.UTF8, false);
				tls = true;
				authed = null;
				mail = null;
			}
			else if (!tls)
				Reply(stream, "530 Must issue a STARTTLS command first");
			else if (verb == "AUTH")
				authed = Authenticate(stream, reader, arg);
			else if (authed == null)
				Reply(stream, "530 Authentication required");
			else if (verb == "MAIL")
			{
				// The sender address given with MAIL is neither kept nor checked, so a Mail holds
				// only its recipients and its data.
				mail = new Mail();
				Reply(stream, "250 OK");
			}
			else if (verb == "RCPT" && mail != null)
			{
				mail.To.Add(Address(arg));
				Reply(stream, "250 OK");
			}
			else if (verb == "DATA" && mail != null && mail.To.Count > 0)
			{
				Reply(stream, "354 End data with <CR><LF>.<CR><LF>");
				StringBuilder data = new StringBuilder();
				while ((line = reader.ReadLine()) != null && line != ".")
					data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
				mail.Data = data.ToString();
				lock (inbox) inbox.Add(mail);
				mail = null;
				Reply(stream, "250 OK queued");
			}
			else
				Reply(stream, "503 Bad sequence of commands");
		}
	}

	string Authenticate(Stream stream, StreamReader reader, string arg)
	{
		string[] parts = arg.Split(' ');
		string mechanism = parts[0].ToUpperInvariant();
		string u, p;
		// AUTH LOGIN passes only when the user name comes on the same line. A bare AUTH LOGIN,
		// which a server answers by prompting for the name, gets a 504 here, as does every other
		// mechanism.
		if (mechanism == "LOGIN" && parts.Length > 1)
		{
			u = Decode(parts[1]);
			Reply(stream, "334 UGFzc3dvcmQ6");
			p = Decode(reader.ReadLine());
		}
		else
		{
			Reply(stream, "504 Unrecognized authentication type");
			return null;
		}
		if (u == user && p == password)
		{
			Reply(stream, "235 Authentication successful");
			return u;
		}
		Reply(stream, "535 Authentication credentials invalid");
		return null;
	}

	static string Decode(string base64)
	{
		try { return Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? string.Empty)); }
		catch (FormatException) { return null; }
	}

	static string Address(string arg)
	{
		int open = arg.IndexOf('<');
		int close = arg.IndexOf('>');
		return open >= 0 && close > open ? arg.Substring(open + 1, close - open - 1) : arg;
	}

	static void Reply(Stream stream, string text)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(text + "\r\n");
		stream.Write(bytes, 0, bytes.Length);
		stream.Flush();
	}
}

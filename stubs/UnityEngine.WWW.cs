// Stand-in of the Unity engine's WWW and WWWForm: real HTTP through .NET's HttpClient, polled by isDone
// (a coroutine that yields a WWW resumes once it is done).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task m_Task;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			m_Task = Fetch(url, form);
		}

		async Task Fetch(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage r = form == null
					? await s_Client.GetAsync(url).ConfigureAwait(false)
					: await s_Client.PostAsync(url, new FormUrlEncodedContent(form.m_Fields)).ConfigureAwait(false);
				m_Bytes = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!r.IsSuccessStatusCode) m_Error = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception ex) { m_Error = ex.GetBaseException().Message; }
		}

		public bool isDone { get { return m_Task.IsCompleted; } }
		/// <summary>Null while running and on success, else a description of the failure.</summary>
		public string error { get { return isDone ? m_Error : null; } }
		public string text { get { return isDone ? System.Text.Encoding.UTF8.GetString(m_Bytes) : ""; } }
		public void Dispose() { }

		/// <summary>URL-encodes s as UTF-8, a space as "+".</summary>
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}

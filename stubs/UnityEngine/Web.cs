// Stand-in for UnityEngine.WWW and WWWForm: real HTTP (GET, or POST of the form fields) through
// HttpClient, running in the background while a coroutine waits on `yield return www`. The standard
// HTTP_PROXY setting is honoured (read at each request), so runs can point the game's fixed web
// addresses at a local stand-in server.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
	}

	public sealed class WWW
	{
		private static readonly Dictionary<string, HttpClient> s_clients = new Dictionary<string, HttpClient>();
		private static readonly List<Task> s_running = new List<Task>();
		private readonly Task m_task;
		private string m_error, m_text = "";

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			m_task = Run(url, form);
			lock (s_running)
			{
				s_running.RemoveAll(t => t.IsCompleted);
				s_running.Add(m_task);
			}
		}

		// Stand-in-only: frames run much faster than the network answers; this blocks until every
		// request started so far has finished (or the timeout passed) and tells whether they all did.
		public static bool WaitForAll(int timeoutMilliseconds)
		{
			Task[] tasks;
			lock (s_running)
			{
				s_running.RemoveAll(t => t.IsCompleted);
				tasks = s_running.ToArray();
			}
			return Task.WaitAll(tasks, timeoutMilliseconds);
		}

		public bool isDone { get { return m_task.IsCompleted; } }
		// null on success; a message otherwise (and while the request is still running, null).
		public string error { get { return isDone ? m_error : null; } }
		public string text { get { return isDone ? m_text : ""; } }

		private async Task Run(string url, WWWForm form)
		{
			try
			{
				HttpClient client = Client();
				using (HttpResponseMessage response = form == null
					? await client.GetAsync(url).ConfigureAwait(false)
					: await client.PostAsync(url, new FormUrlEncodedContent(form.m_fields)).ConfigureAwait(false))
				{
					string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					if (response.IsSuccessStatusCode)
						m_text = body;
					else
						m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception ex)
			{
				m_error = (ex.InnerException ?? ex).Message;
			}
		}

		// One client per proxy setting, so a setting changed between runs in one process is honoured.
		private static HttpClient Client()
		{
			string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY");
			if (string.IsNullOrEmpty(proxy))
				proxy = Environment.GetEnvironmentVariable("http_proxy");
			proxy = proxy ?? "";
			lock (s_clients)
			{
				HttpClient client;
				if (!s_clients.TryGetValue(proxy, out client))
				{
					HttpClientHandler handler = new HttpClientHandler { UseProxy = true };
					if (proxy != "")
						handler.Proxy = new WebProxy(proxy);
					client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
					s_clients[proxy] = client;
				}
				return client;
			}
		}
	}
}

// Stand-in for the Unity engine: WWW, a real request on a background task (file:// reads the file, http(s):// a GET); coroutines wait on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public sealed class WWW : IDisposable, IAsyncWait
	{
		static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		// requests not answered yet: a frame waits for them (the servers are on this machine), so that runs repeat
		static int _inFlight;

		readonly string _url;
		readonly System.Threading.CancellationTokenSource _cancel = new System.Threading.CancellationTokenSource();
		volatile bool _done;
		string _error;
		byte[] _bytes = new byte[0];
		Dictionary<string, string> _headers = new Dictionary<string, string>();
		Texture2D _texture;

		public WWW(string url)
		{
			_url = url;
			threadPriority = ThreadPriority.Normal;
			System.Threading.Interlocked.Increment(ref _inFlight);
			Task.Run(() => Fetch());
		}

		async Task Fetch()
		{
			try
			{
				Uri uri = new Uri(_url);
				if (uri.IsFile)
				{
					string path = uri.LocalPath;
					if (!File.Exists(path))
						_error = "Couldn't open file " + path;
					else
						_bytes = File.ReadAllBytes(path);
				}
				else if (uri.Scheme == "http" || uri.Scheme == "https")
				{
					using (HttpResponseMessage response = await _client.GetAsync(uri, _cancel.Token))
					{
						Dictionary<string, string> headers = new Dictionary<string, string>();
						headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
							headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
							headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						_headers = headers;
						_bytes = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode)
							_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				else
					_error = "Unsupported URL";
			}
			catch (Exception e)
			{
				_error = e.Message;
			}
			finally
			{
				_done = true;
				System.Threading.Interlocked.Decrement(ref _inFlight);
			}
		}

		// Waits (at most the timeout) until every request made so far is answered.
		internal static void WaitForInFlight(TimeSpan timeout)
		{
			DateTime end = DateTime.UtcNow + timeout;
			while (System.Threading.Volatile.Read(ref _inFlight) > 0 && DateTime.UtcNow < end)
				System.Threading.Thread.Sleep(1);
		}

		bool IAsyncWait.IsDone { get { return _done; } }

		public bool isDone { get { return _done; } }
		public ThreadPriority threadPriority { get; set; }

		// null on success; else what went wrong (a status such as "404 Not Found").
		public string error { get { return _done ? _error : null; } }
		public Dictionary<string, string> responseHeaders { get { return _done ? new Dictionary<string, string>(_headers) : new Dictionary<string, string>(); } }

		public string text
		{
			get
			{
				if (!_done)
					return "";
				string s = Encoding.UTF8.GetString(_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		// A blank placeholder texture (no image is decoded headless).
		public Texture2D texture
		{
			get
			{
				if (_texture == null)
				{
					_texture = new Texture2D(8, 8);
					_texture.name = _url;
				}
				return _texture;
			}
		}

		public void Dispose()
		{
			if (!_done)
				_cancel.Cancel();
		}

		public static string EscapeURL(string s) { return s == null ? null : WebUtility.UrlEncode(s); }
	}
}

// Stand-in for the game's own update server (AppManager.UpdateUrl: timed events, welcome-back file,
// version check, network time). A small HTTP server on 127.0.0.1 at a free port: it serves the files under
// its root folder by their relative path (404 when missing) and puts the current UTC time in the Date
// header of every response.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class UpdateServer
{
	private HttpListener _listener;

	private Thread _thread;

	private string _rootFolder;

	private string _baseUrl;

	// The server's base URL, without a trailing slash (null when stopped)
	public string BaseUrl
	{
		get { return _baseUrl; }
	}

	// Starts serving rootFolder; returns the base URL (http://127.0.0.1:PORT, no trailing slash)
	public string Start(string rootFolder)
	{
		if (_listener != null)
		{
			throw new InvalidOperationException("The update server is already running at " + _baseUrl);
		}
		_rootFolder = Path.GetFullPath(rootFolder);
		int port = FindFreePort();
		_listener = new HttpListener();
		_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		_listener.Start();
		_baseUrl = "http://127.0.0.1:" + port;
		_thread = new Thread(Serve);
		_thread.IsBackground = true;
		_thread.Name = "UpdateServer";
		_thread.Start();
		return _baseUrl;
	}

	public void Stop()
	{
		if (_listener == null)
		{
			return;
		}
		HttpListener listener = _listener;
		_listener = null;
		_baseUrl = null;
		listener.Close();
		_thread.Join(2000);
		_thread = null;
	}

	private static int FindFreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	private void Serve()
	{
		HttpListener listener = _listener;
		while (listener != null && listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (HttpListenerException)
			{
				return;
			}
			catch (ObjectDisposedException)
			{
				return;
			}
			catch (InvalidOperationException)
			{
				return;
			}
			try
			{
				Answer(context);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("UpdateServer: " + e.Message);
			}
		}
	}

	private void Answer(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		response.Headers.Set(HttpResponseHeader.Date, DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture));
		string file = FindFile(context.Request.Url.AbsolutePath);
		byte[] body;
		if (file == null)
		{
			response.StatusCode = 404;
			response.ContentType = "text/plain; charset=utf-8";
			body = System.Text.Encoding.UTF8.GetBytes("Not found");
		}
		else
		{
			response.StatusCode = 200;
			response.ContentType = ContentType(file);
			body = File.ReadAllBytes(file);
		}
		response.ContentLength64 = body.Length;
		if (context.Request.HttpMethod != "HEAD")
		{
			response.OutputStream.Write(body, 0, body.Length);
		}
		response.Close();
	}

	// The file under the root folder at the request's path, or null (missing, a folder, or outside the root)
	private string FindFile(string urlPath)
	{
		string relative = Uri.UnescapeDataString(urlPath).TrimStart('/');
		if (relative.Length == 0)
		{
			return null;
		}
		string full = Path.GetFullPath(Path.Combine(_rootFolder, relative));
		string root = _rootFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? _rootFolder : _rootFolder + Path.DirectorySeparatorChar;
		if (!full.StartsWith(root, StringComparison.Ordinal) || !File.Exists(full))
		{
			return null;
		}
		return full;
	}

	private static string ContentType(string file)
	{
		switch (Path.GetExtension(file).ToLowerInvariant())
		{
			case ".json":
				return "application/json";
			case ".xml":
				return "text/xml";
			case ".png":
				return "image/png";
			case ".jpg":
			case ".jpeg":
				return "image/jpeg";
			case ".bin":
			case ".unity3d":
				return "application/octet-stream";
			default:
				return "text/plain; charset=utf-8";
		}
	}
}

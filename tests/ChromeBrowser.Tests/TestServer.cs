/*
 * Minimal HTTP server for the browser tests. The constructor picks a free loopback port, starts an
 * HttpListener there and starts accepting requests. Serve handles one request and re-arms the
 * listener for the next. Dispose closes the listener, and the accept chain then stops.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ChromeBrowser.Tests
{
	// Serves pages on 127.0.0.1 and keeps the headers of each request by its path.
	// /redirect sends to /page, /download sends an attachment, any other path gives a page that names it.
	public sealed class TestServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();

		public TestServer()
		{
			// Binding to port 0 lets the OS choose a free port, and the probe is stopped so that
			// HttpListener can use it.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			listener.Prefixes.Add(Url);
			listener.Start();
			listener.BeginGetContext(Serve, null);
		}

		public string Url { get; }
		public ConcurrentDictionary<string, NameValueCollection> Requests { get; } = new ConcurrentDictionary<string, NameValueCollection>();

		private void Serve(IAsyncResult result)
		{
			HttpListenerContext context;
			try
			{
				context = listener.EndGetContext(result);
				// Re-arms for the next request before handling this one. After Close,
				// EndGetContext throws and the catch ends the chain.
				listener.BeginGetContext(Serve, null);
			}
			catch (Exception)
			{
				return;
			}
			string path = context.Request.Url.AbsolutePath;
			// A later request to the same path replaces the headers stored for it.
			Requests[path] = context.Request.Headers;
			if (path == "/redirect")
			{
				context.Response.Redirect(Url + "page");
			}
			else if (path == "/download")
			{
				context.Response.AddHeader("Content-Disposition", "attachment; filename=file.pdf");
			}
			// Every path, including the redirect and the download, gets a body naming it, so
			// "/first" returns "<html>/first</html>".
			byte[] body = Encoding.UTF8.GetBytes("<html>" + path + "</html>");
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}

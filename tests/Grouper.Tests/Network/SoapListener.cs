using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Grouper.Tests.Network
{
	/// <summary>
	/// A users web service on 127.0.0.1 for one test: answers each SOAP request with the body
	/// that the handler gives for its operation (the SOAPAction without its namespace).
	/// </summary>
	internal sealed class SoapListener : IDisposable
	{
		private readonly HttpListener _listener = new HttpListener();
		private readonly Func<string, string, string> _handler;

		public SoapListener(Func<string, string, string> handler)
		{
			_handler = handler;
			int port = FreePort();
			Url = "http://127.0.0.1:" + port + "/UsersService.asmx";
			_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public string Url { get; private set; }

		public static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>
		/// A web site on 127.0.0.1 for one test: answers each request with the page the handler
		/// gives for it. Its address is given in url; closing the listener stops it.
		/// </summary>
		public static HttpListener Site(Func<HttpListenerRequest, string> page, out string url)
		{
			HttpListener site = new HttpListener();
			url = "http://127.0.0.1:" + FreePort() + "/";
			site.Prefixes.Add(url);
			site.Start();
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						HttpListenerContext ctx = site.GetContext();
						byte[] rgb = Encoding.UTF8.GetBytes(page(ctx.Request));
						ctx.Response.ContentLength64 = rgb.Length;
						ctx.Response.OutputStream.Write(rgb, 0, rgb.Length);
						ctx.Response.Close();
					}
				}
				catch (Exception)
				{
					// the listener was closed
				}
			}) { IsBackground = true }.Start();
			return site;
		}

		private void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = _listener.GetContext(); }
				catch (Exception) { return; }

				string action = ctx.Request.Headers["SOAPAction"].Trim('"');
				action = action.Substring(action.LastIndexOf('/') + 1);
				string request = new StreamReader(ctx.Request.InputStream).ReadToEnd();
				byte[] rgb = Encoding.UTF8.GetBytes(
					"<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
					+ "<" + action + "Response xmlns=\"http://priteren.com/\">" + _handler(action, request) + "</" + action + "Response>"
					+ "</soap:Body></soap:Envelope>");
				ctx.Response.ContentType = "text/xml; charset=utf-8";
				ctx.Response.OutputStream.Write(rgb, 0, rgb.Length);
				ctx.Response.Close();
			}
		}

		public void Dispose()
		{
			_listener.Close();
		}
	}
}

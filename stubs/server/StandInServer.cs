// Stand-in for the game's servers: an HTTP server on this machine, at the address that
// kairo.unity.io.Http.Server names (http://localhost:8080 by default), so that no request leaves
// the machine. It answers registration (/regist.cgi: the newest app id, taken to be the one
// that asks, then a key made up here), the server time (/time.cgi: this machine's clock, ms
// since 1970 UTC) and the maker's service (/kairo/start: "0", accepted).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

namespace server
{
	public static class StandInServer
	{
		private static readonly Dictionary<string, Func<string, string>> routes_ = new Dictionary<string, Func<string, string>>();
		private static HttpListener listener_;

		static StandInServer()
		{
			Route("/regist.cgi", query => System.Web.HttpUtility.ParseQueryString(query)["app"] + "\n" + Guid.NewGuid().ToString("N") + "\n");
			Route("/time.cgi", query => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString());
			Route("/kairo/start", body => "0\n");
		}

		/// <summary>
		/// Answers requests to path (without the query) with handler(query or form body).
		/// </summary>
		public static void Route(string path, Func<string, string> handler)
		{
			lock (routes_) {
				routes_[path] = handler;
			}
		}

		/// <summary>
		/// Starts listening at prefix (scheme, host and port, ending in /).
		/// </summary>
		public static void Start(string prefix = "http://localhost:8080/")
		{
			if (listener_ != null) {
				return;
			}
			listener_ = new HttpListener();
			listener_.Prefixes.Add(prefix);
			listener_.Start();
			Thread thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start(listener_);
		}

		public static void Stop()
		{
			if (listener_ == null) {
				return;
			}
			listener_.Close();
			listener_ = null;
		}

		private static void Serve(object state)
		{
			HttpListener listener = (HttpListener)state;
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				} catch (Exception) {
					return;
				}
				string input = context.Request.Url.Query.TrimStart('?');
				if (context.Request.HasEntityBody) {
					using (System.IO.StreamReader reader = new System.IO.StreamReader(context.Request.InputStream, Encoding.UTF8)) {
						input = reader.ReadToEnd();
					}
				}
				Func<string, string> handler;
				lock (routes_) {
					routes_.TryGetValue(context.Request.Url.AbsolutePath, out handler);
				}
				byte[] answer = Encoding.UTF8.GetBytes(handler == null ? string.Empty : handler(input));
				context.Response.StatusCode = handler == null ? 404 : 200;
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}
		}
	}
}

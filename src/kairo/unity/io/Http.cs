using System.Net.Http;

namespace kairo.unity.io
{
	/// <summary>
	/// HTTP requests to the game's servers. Every request goes to Server, whatever host the URL
	/// names: the URL's path and query are kept and its scheme, host and port are replaced, so
	/// the hosts that the code names are never reached. The last request's error is kept for
	/// GetErrorCode and GetErrorText.
	/// </summary>
	public static class Http
	{
		/// <summary>
		/// The server that takes every request: scheme, host and port, such as the stand-in
		/// server on this machine.
		/// </summary>
		public static string Server = "http://localhost:8080";

		/// <summary>
		/// How long a request may take, in milliseconds.
		/// </summary>
		public static int TimeoutMs = 10000;

		private static int errorCode_ = -1;
		private static string errorText_ = string.Empty;

		/// <summary>
		/// -1 when the last request succeeded (or none was made), the HTTP status when the
		/// server answered with an error, 0 when no answer came.
		/// </summary>
		public static int GetErrorCode ()
		{
			return errorCode_;
		}

		/// <summary>
		/// The last request's error for the player; empty when it succeeded.
		/// </summary>
		public static string GetErrorText ()
		{
			return errorText_;
		}

		/// <summary>
		/// The body of the answer to a GET of url; on an error it throws HttpRequestException.
		/// </summary>
		public static byte[] Get (string url)
		{
			return Send (new HttpRequestMessage (HttpMethod.Get, Redirect (url)));
		}

		/// <summary>
		/// The body of the answer to a POST of body (form data) to url; on an error it throws
		/// HttpRequestException.
		/// </summary>
		public static byte[] Post (string url, byte[] body)
		{
			HttpRequestMessage request = new HttpRequestMessage (HttpMethod.Post, Redirect (url));
			request.Content = new ByteArrayContent (body);
			request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue ("application/x-www-form-urlencoded");
			return Send (request);
		}

		private static string Redirect (string url)
		{
			System.Uri uri = new System.Uri (url);
			return Server.TrimEnd ('/') + uri.PathAndQuery;
		}

		private static byte[] Send (HttpRequestMessage request)
		{
			using (HttpClient client = new HttpClient ()) {
				client.Timeout = System.TimeSpan.FromMilliseconds (TimeoutMs);
				HttpResponseMessage response;
				try {
					response = client.Send (request);
				} catch (System.Exception e) {
					errorCode_ = 0;
					errorText_ = "无法连接服务器。";
					throw new HttpRequestException (errorText_, e);
				}
				using (response) {
					if (!response.IsSuccessStatusCode) {
						errorCode_ = (int)response.StatusCode;
						errorText_ = "通信错误(" + errorCode_ + ")。";
						throw new HttpRequestException (errorText_, null, response.StatusCode);
					}
					using (System.IO.MemoryStream output = new System.IO.MemoryStream ()) {
						response.Content.ReadAsStream ().CopyTo (output);
						errorCode_ = -1;
						errorText_ = string.Empty;
						return output.ToArray ();
					}
				}
			}
		}
	}
}

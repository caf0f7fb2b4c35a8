// Stand-in for the Unity engine's WWW: makes the real HTTP request with HttpClient, done by the time it
// is yielded. Hosts named in WWW.redirects are sent to the address given there instead, such as a
// stand-in server on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		/// <summary>Host name to the scheme, host and port that serve it here.</summary>
		public static readonly Dictionary<string, string> redirects = new Dictionary<string, string>();

		public string text { get; private set; } = string.Empty;
		public string error { get; private set; }
		public bool isDone { get; private set; }

		public WWW(string url) : this(url, null, null) { }

		/// <summary>With a body the request is a POST carrying the headers given.</summary>
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			Uri uri = new Uri(url);
			if (redirects.TryGetValue(uri.Host, out string target))
				uri = new Uri(target + uri.PathAndQuery);
			HttpRequestMessage request = new HttpRequestMessage(postData is null ? HttpMethod.Get : HttpMethod.Post, uri);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				foreach (KeyValuePair<string, string> header in headers ?? new Dictionary<string, string>())
					if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
						request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			try
			{
				HttpResponseMessage response = client.Send(request);
				text = response.Content.ReadAsStringAsync().Result;
				if (!response.IsSuccessStatusCode)
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			isDone = true;
		}
	}
}

// Stand-in for Unity's HTTP transport: a real GET with System.Net.Http, kept on this machine.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	internal sealed class HttpResult
	{
		public string Text = "";
		public string Error;
		public bool NetworkError;
	}

	internal static class Http
	{
		static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		// Every host that is not this machine is replaced by GAME_SERVER (host:port, default
		// 127.0.0.1:5080), so no run leaves it; path and query stay.
		internal static string MapUrl(string url)
		{
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || uri.IsLoopback) return url;
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(server)) server = "127.0.0.1:5080";
			return "http://" + server + uri.PathAndQuery;
		}

		// The GET runs on a background task and the calling frame waits for its answer, so a reply
		// is there on the next frame however long it took on the wall clock.
		internal static HttpResult Get(string url)
		{
			return Task.Run(() => Send(MapUrl(url))).GetAwaiter().GetResult();
		}

		static async Task<HttpResult> Send(string url)
		{
			HttpResult r = new HttpResult();
			try
			{
				using (HttpResponseMessage response = await sClient.GetAsync(url))
				{
					r.Text = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode) r.Error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				r.NetworkError = true;
				r.Error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
			}
			return r;
		}
	}
}

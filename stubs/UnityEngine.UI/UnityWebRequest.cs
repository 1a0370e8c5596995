// Stand-in for UnityEngine.Networking's UnityWebRequest, UnityWebRequestTexture and download handlers (the engine is not available here).
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	// A real HTTP GET run as a task; the request's results are filled before the task ends.
	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

		readonly string url;
		Task task;

		public DownloadHandler downloadHandler { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get; private set; }
		public string error { get; private set; }

		UnityWebRequest(string url, DownloadHandler handler)
		{
			this.url = url;
			downloadHandler = handler;
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, new DownloadHandler()); }

		internal static UnityWebRequest GetWith(string uri, DownloadHandler handler) { return new UnityWebRequest(uri, handler); }

		public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

		// Nothing native is held here; the response was read and released by Fetch.
		public void Dispose() { }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (task == null) task = Task.Run(Fetch);
			return new UnityWebRequestAsyncOperation(task);
		}

		async Task Fetch()
		{
			try
			{
				using (HttpResponseMessage response = await client.GetAsync(url))
				{
					byte[] data = await response.Content.ReadAsByteArrayAsync();
					int code = (int)response.StatusCode;
					if (code >= 400)
					{
						isHttpError = true;
						error = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
					}
					downloadHandler.Receive(data, url);
				}
			}
			catch (Exception e)
			{
				isNetworkError = true;
				error = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
			}
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		readonly Task task;

		internal UnityWebRequestAsyncOperation(Task task) { this.task = task; }

		public override bool isDone { get { return task.IsCompleted; } }
	}

	public class DownloadHandler
	{
		byte[] data;

		public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }

		internal virtual void Receive(byte[] received, string url) { data = received; }
	}

	// No image is decoded here: a received picture becomes a blank texture named after its URL, made
	// on first read so that it is made on the game's thread, not the download's.
	public class DownloadHandlerTexture : DownloadHandler
	{
		string receivedFrom;
		Texture2D made;

		public Texture2D texture
		{
			get
			{
				if ((object)made == null && receivedFrom != null) made = new Texture2D(2, 2) { name = receivedFrom };
				return made;
			}
		}

		internal override void Receive(byte[] received, string url)
		{
			base.Receive(received, url);
			receivedFrom = url;
		}
	}

	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri) { return UnityWebRequest.GetWith(uri, new DownloadHandlerTexture()); }
	}
}

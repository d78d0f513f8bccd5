// Stand-in for UnityEngine.Networking.UnityWebRequest: GET only.
namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal string mText = "";

		public string text
		{
			get { return mText; }
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
	}

	public class UnityWebRequest
	{
		readonly string mUrl;
		HttpResult mResult;

		UnityWebRequest(string url)
		{
			mUrl = url;
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri);
		}

		public DownloadHandler downloadHandler { get; } = new DownloadHandler();

		public string error
		{
			get { return mResult?.Error; }
		}

		public bool isNetworkError
		{
			get { return mResult != null && mResult.NetworkError; }
		}

		/// <summary>
		/// This stub blocks until the GET ends and returns an operation that is already complete,
		/// unlike Unity, where the request finishes in a later frame.
		/// </summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			mResult = Http.Get(mUrl);
			downloadHandler.mText = mResult.Text;
			UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
			op.Complete();
			return op;
		}
	}
}

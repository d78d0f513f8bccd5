using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace AFramework
{
    /// <summary>
    /// One HTTP GET run as a coroutine. The callback gets the body of any HTTP answer; when no
    /// answer comes the failure is logged and the callback is not called.
    /// </summary>
    public class WebRequest
    {
        private string mUrl;
        private Action<string> mCallback;

        public void SetUrl(string url)
        {
            mUrl = url;
        }

        public void SetCallback(Action<string> callback)
        {
            mCallback = callback;
        }

        public IEnumerator StartRequest()
        {
            UnityWebRequest request = UnityWebRequest.Get(mUrl);
            yield return request.SendWebRequest();
            if (request.isNetworkError)
            {
                Debug.LogWarning("WebRequest " + mUrl + " failed: " + request.error);
            }
            else if (mCallback != null)
            {
                mCallback(request.downloadHandler.text);
            }
        }
    }
}

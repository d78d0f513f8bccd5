/*
 * Wraps the rewarded-video ad SDK. Init starts the SDK and, if AutoRequestVideo is set, runs a
 * polling coroutine on the AdsManager instance. SDK callbacks, hooked in OnEnable and removed in
 * OnDisable, cache one loaded video in mVideoAd and clear mOnRequestVideo; together these two
 * fields gate new requests. PlayRewardVideo starts the cached ad and stores the caller's callback,
 * which OnAdFinished fires once with the outcome before it asks for the next video.
 */
using UnityEngine;
using System.Collections;
using AFramework;
using System;
using FyberPlugin;

namespace Stickman.Ads
{
	public class FyberManager : Singleton<FyberManager>
	{
		/// <summary>
		/// Holds the callback for the ad now playing. PlayRewardVideo sets it and OnAdFinished
		/// invokes and clears it, so a second play before the first finishes replaces the first
		/// callback.
		/// </summary>
		private System.Action<AdsManager.AdsVideoEndError> OnAdsVideoEnd;

		private Ad mVideoAd;
		/// <summary>
		/// True while a request is in flight. The available, not-available and failed answers each
		/// clear it so that polling can try again.
		/// </summary>
		private bool mOnRequestVideo = false;

		public bool AutoRequestVideo = true;

		public void Init()
		{
			string appID = "",securityToken = "";
			appID = "YOUR_FYBER_APP_ID";
			securityToken = "YOUR_FYBER_SECURITY_TOKEN";

			Fyber.With(appID).WithSecurityToken(securityToken).Start();

			if (AutoRequestVideo)
				SingletonMono<AdsManager>.instance.StartCoroutine(CRAutoRequestVideo());
		}
		public void OnEnable()
		{
			// Ad available event
			FyberCallback.AdAvailable += OnAdAvailable;

			// Ad not available event
			FyberCallback.AdNotAvailable += OnAdNotAvailable;

			// Request fail event
			FyberCallback.RequestFail += OnRequestFail;

			// Native exception received from SDK
			FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;

			// Ad Started event
			FyberCallback.AdStarted += OnAdStarted;

			// Ad finished event
			FyberCallback.AdFinished += OnAdFinished;
		}

		public void OnDisable()
		{
			// Remove handler for Ad available event
			FyberCallback.AdAvailable -= OnAdAvailable;

			// Remove handler for Ad not available event
			FyberCallback.AdNotAvailable -= OnAdNotAvailable;

			// Remove handler for request fail event
			FyberCallback.RequestFail -= OnRequestFail;

			// Remove handler for exception received from SDK event
			FyberCallback.NativeError -= OnNativeExceptionReceivedFromSDK;

			// Remove handler for Ad Started event
			FyberCallback.AdStarted -= OnAdStarted;

			// Remove handler for Ad finished event
			FyberCallback.AdFinished -= OnAdFinished;
		}

		// This method handles any native error received from the SDK
		private void OnNativeExceptionReceivedFromSDK(string _error)
		{
			Debug.Log("AdsManager::OnNativeExceptionReceivedFromSDK: " + _error);
		}

		/// <summary>
		/// Only a rewarded video replaces the cache; other formats leave mVideoAd as it was.
		/// AdsManager is told in every case whether a video is ready.
		/// </summary>
		private void OnAdAvailable(Ad _ad)
		{
			Debug.Log("OnAdAvailable:"+ _ad.AdFormat);
			switch (_ad.AdFormat)
			{
				case AdFormat.REWARDED_VIDEO:
					mVideoAd = _ad;
					break;
				default:
					break;
			}
			mOnRequestVideo = false;
			SingletonMono<AdsManager>.instance.OnAdsAvalable(mVideoAd != null);

		}

		private void OnAdNotAvailable(AdFormat _adFormat)
		{
			Debug.Log("OnAdNotAvailable");
			switch (_adFormat)
			{
				case AdFormat.REWARDED_VIDEO:
					mVideoAd = null;
					break;
				default:
					break;
			}
			mOnRequestVideo = false;
			SingletonMono<AdsManager>.instance.OnAdsAvalable(mVideoAd!=null);
		}

		private void OnRequestFail(RequestError _error)
		{
			mOnRequestVideo = false;
			UnityEngine.Debug.Log("AdsManager::OnRequestError: " + _error.Description);
		}

		// Deal with the Ad started event
		void OnAdStarted(Ad ad)
		{
			// Dropping the cache as soon as the video starts stops it being played twice, and it
			// lets CanRequestAds allow a fresh request.
			switch (ad.AdFormat)
			{
				case AdFormat.REWARDED_VIDEO:
					mVideoAd = null;
					break;
				default:
					break;
			}
		}

		// Deal with the Ad finished event
		private void OnAdFinished(AdResult result)
		{
			Debug.Log("OnAdFinished. Ad " + result.AdFormat +
				" finished with status: " + result.Status +
				" and message: " + result.Message);

			// The result stays UserCancel unless the status is OK, the format is rewarded video
			// and the message is CLOSE_FINISHED. Only that full match calls OnAdsViewed.
			AdsManager.AdsVideoEndError endError = AdsManager.AdsVideoEndError.UserCancel;

			if (result.Status == AdStatus.OK)
			{
				switch (result.AdFormat)
				{
				case AdFormat.REWARDED_VIDEO:
					if (result.Message == ADS_COMPLETE_MESSAGE)
					{
						endError = AdsManager.AdsVideoEndError.None;
						SingletonMono<AdsManager>.instance.OnAdsViewed();
					}
					break;
				default:
					break;
				}
			}

			if (OnAdsVideoEnd != null)
			{
				OnAdsVideoEnd(endError);
				OnAdsVideoEnd = null;
			}

			// This runs after every finish, whether or not the ad succeeded. CanRequestAds turns
			// it into a no-op when the device is offline or a video is already cached or
			// requested.
			RequestRewardedVideo();
		}

		const string ADS_COMPLETE_MESSAGE = "CLOSE_FINISHED";

		private void RequestRewardedVideo()
		{
			if (!CanRequestAds())
				return;
			mOnRequestVideo = true;
			RewardedVideoRequester.Create().Request();
		}

		/// <summary>
		/// A request is allowed only when the device is online, no video is cached and no request
		/// is in flight.
		/// </summary>
		private bool CanRequestAds()
		{
			return !(Application.internetReachability == NetworkReachability.NotReachable
				|| mVideoAd != null || mOnRequestVideo);
		}

		/// <summary>
		/// Waits 10 real seconds, then checks forever: it waits 60 seconds after a request and 30
		/// after a skipped check. Realtime waits ignore Time.timeScale.
		/// </summary>
		private IEnumerator CRAutoRequestVideo()
		{
			yield return new WaitForSecondsRealtime(10);
			while (true)
			{
				if (CanRequestAds())
				{
					RequestRewardedVideo();
					yield return new WaitForSecondsRealtime(60);
				}
				else
					yield return new WaitForSecondsRealtime(30);
			}
		}

		/// <summary>
		/// With no video cached, the callback fires at once with UserCancel and no ad starts.
		/// </summary>
		public void PlayRewardVideo(Action<AdsManager.AdsVideoEndError> callback)
		{
			if (mVideoAd == null)
			{
				if (callback != null) callback(AdsManager.AdsVideoEndError.UserCancel);
				return;
			}
			OnAdsVideoEnd = callback;
			mVideoAd.Start();
		}

		public bool IsVideoAvaiable()
		{
			return mVideoAd != null;
		}

		public void RequestVideo()
		{
			RequestRewardedVideo();
		}

		public bool IsWatchingVideoAds()
		{
			return false;
		}
	}
}

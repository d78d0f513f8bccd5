/*
 * Forwards video queries and playback to the FyberManager singleton, and ties its OnEnable, Init
 * and OnDisable to this component's own lifecycle. OnAdsAvalable passes an availability flag to
 * every registered listener; OnAdsViewed adds one to the count and raises AdsViewedEvent with the
 * new total. The count is saved as the mandatory part "adsdata" once RegisterSaveData has been
 * called.
 */
using System;
using AFramework;
using UnityEngine;

namespace Stickman.Ads
{
	/// <summary>
	/// Rewarded videos for the game: owns the FyberManager (and hosts its coroutines), tells the
	/// listeners when a video becomes available and counts the videos watched to the end (saved).
	/// </summary>
	public class AdsManager : SingletonMono<AdsManager>, ISaveData
	{
		public enum AdsVideoEndError
		{
			None,
			UserCancel
		}

		[Serializable]
		public class AdsData
		{
			public int TotalAdsViewed;
		}

		private AdsData mData = new AdsData();
		private event Action<bool> mOnAdsVideoAvailable;

		public event Action<int> AdsViewedEvent;

		public int TotalAdsViewed
		{
			get { return mData.TotalAdsViewed; }
		}

		void OnEnable()
		{
			// Unity runs OnEnable before Start, so FyberManager's OnEnable comes before its Init.
			Singleton<FyberManager>.instance.OnEnable();
		}

		void Start()
		{
			Singleton<FyberManager>.instance.Init();
		}

		void OnDisable()
		{
			Singleton<FyberManager>.instance.OnDisable();
		}

		public bool IsVideoAvaiable()
		{
			return Singleton<FyberManager>.instance.IsVideoAvaiable();
		}

		public bool IsWatchingVideoAds()
		{
			return Singleton<FyberManager>.instance.IsWatchingVideoAds();
		}

		public void ShowVideo()
		{
			ShowVideo(null);
		}

		public void ShowVideo(Action<AdsVideoEndError> callback)
		{
			Singleton<FyberManager>.instance.PlayRewardVideo(callback);
		}

		public void RegisterAdsVideoAvaiable(Action<bool> callback)
		{
			mOnAdsVideoAvailable += callback;
		}

		public void UnregisterAdsVideoAvaiable(Action<bool> callback)
		{
			mOnAdsVideoAvailable -= callback;
		}

		public void OnAdsAvalable(bool available)
		{
			if (mOnAdsVideoAvailable != null)
			{
				mOnAdsVideoAvailable(available);
			}
		}

		public void OnAdsViewed()
		{
			mData.TotalAdsViewed++;
			if (AdsViewedEvent != null)
			{
				AdsViewedEvent(mData.TotalAdsViewed);
			}
		}

		public object GetData()
		{
			// Returns the live object, never null, so each mandatory save writes the current
			// count.
			return mData;
		}

		public void SetData(string data)
		{
			// A missing file gives "" and so a fresh count of 0.
			mData = string.IsNullOrEmpty(data) ? new AdsData() : JsonUtility.FromJson<AdsData>(data);
		}

		public void RegisterSaveData()
		{
			Singleton<SaveGameManager>.instance.RegisterMandatoryData("adsdata", this);
		}
	}
}

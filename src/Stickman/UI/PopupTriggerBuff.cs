/*
 * Pauses the game and offers a buff three ways: pay mPrice diamonds, watch a rewarded video, or
 * take it free during tutorials 15 and 16. Init must run first to set the texts, callbacks and
 * tracking type. The trigger callback gets false after a diamond purchase and true after a video
 * or the free button. An optional coroutine cancels the popup after a delay, but never while a
 * video is playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using UnityEngine.Events;

using static AFramework.CustomDelegate;
using AFramework;
using Stickman.Manager;
using Stickman.Ads;

namespace Stickman.UI
{
	public class PopupTriggerBuff : PopupBase
	{
		public Button CloseButton;
		public Text SkillTitle, SkillDescription, SkillPrice;
		public Button BuyButton, AdsButton, FreeButton;

		/// <summary>
		/// Invoked with false for the diamond path and true for the video and free paths.
		/// </summary>
		void_Bool mTriggerCallback;
		void_None mCancelCallback;

		int mPrice;
		TrackType mTrackType;
		/// <summary>
		/// Running auto-close coroutine, or null when none is pending.
		/// </summary>
		IEnumerator mAutoClose;

		void OnEnable()
		{
			SingletonMono<AdsManager>.instance.RegisterAdsVideoAvaiable(OnAdsAvailable);
			OnAdsAvailable(SingletonMono<AdsManager>.instance.IsVideoAvaiable());
		}

		void Start()
		{
			CloseButton.onClick.RemoveAllListeners();
			CloseButton.onClick.AddListener(OnCancel);

			BuyButton.onClick.RemoveAllListeners();
			BuyButton.onClick.AddListener(() =>
			{
				SingletonMono<TrackingManager>.instance.TrackEvent(mTrackType.ToString(), "Choose", "Diamond");
				// If UseDiamond returns false, the popup stays open and no callback runs.
				if (SingletonMono<GameDataManager>.instance.UseDiamond(mPrice))
				{
					mTriggerCallback(false);
					OnButtonClose();
					
					SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.USE_DIAMOND.ToString(), "Type", mTrackType.ToString());
				}
			});

			AdsButton.onClick.RemoveAllListeners();
			AdsButton.onClick.AddListener(() =>
			{
				SingletonMono<AdsManager>.instance.ShowVideo(OnAdsVideoEnd);
			
				SingletonMono<TrackingManager>.instance.TrackEvent(mTrackType.ToString(), "Choose", "Ads");
			});

			FreeButton.onClick.RemoveAllListeners();
			FreeButton.onClick.AddListener(() =>
			{
				OnButtonClose();
				mTriggerCallback(true);
			});
		}

		void OnDisable()
		{
			SingletonMono<AdsManager>.instance.UnregisterAdsVideoAvaiable(OnAdsAvailable);
		}

		public void Init(string title, string description, int price, void_Bool callback, void_None cancelCallback, TrackType trackType)
		{
			SkillTitle.text = title;
			SkillDescription.text = description;
			SkillPrice.text = price.ToString();

			mTriggerCallback = callback;
			mCancelCallback = cancelCallback;
			mTrackType = trackType;

			// Init refreshes the video button state along with the texts.
			OnAdsAvailable(SingletonMono<AdsManager>.instance.IsVideoAvaiable());

			mPrice = price;
			// A price of zero or less hides the diamond option.
			BuyButton.gameObject.SetActive(mPrice > 0);

			// Cleared again in the Close override.
			SingletonMono<Game.GameplayState>.instance.PauseGame = true;

			FreeButton.gameObject.SetActive(SingletonMono<TutorialManager>.instance.IsOnTutorial(15) || SingletonMono<TutorialManager>.instance.IsOnTutorial(16));
		}

		public override void Close()
		{
			base.Close();
			SingletonMono<Game.GameplayState>.instance.PauseGame = false;
		}

		void OnAdsAvailable(bool available)
		{
			AdsButton.interactable = available;
			AdsButton.image.material = available ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
		}

		void OnAdsVideoEnd(AdsManager.AdsVideoEndError error)
		{
			if (error == AdsManager.AdsVideoEndError.None)
			{
				OnButtonClose();
				mTriggerCallback(true);
				
				SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.WATCH_VIDEO.ToString(), "Type", mTrackType.ToString());
			}
			else
				OnAdsAvailable(SingletonMono<AdsManager>.instance.IsVideoAvaiable());
		}

		void OnCancel()
		{
			OnButtonClose();
			if (mCancelCallback != null)
				mCancelCallback();

			SingletonMono<TrackingManager>.instance.TrackEvent(mTrackType.ToString(), "Choose", "Cancel");
		}

		public void SetAutoClose(float time)
		{
			mAutoClose = CRAutoClose(time);
			StartCoroutine(mAutoClose);
		}

		IEnumerator CRAutoClose(float time)
		{
			var closeTime = time;
			var waitTime = new WaitForEndOfFrame();
			// Counts down by frame time at the end of each frame but keeps waiting while a video
			// is being watched. For example, with time 3 it cancels about three seconds in, or
			// later if an ad is still playing.
			while (closeTime > 0 || SingletonMono<AdsManager>.instance.IsWatchingVideoAds())
			{
				yield return waitTime;
				closeTime -= Time.deltaTime;
			}

			if (mAutoClose != null)
			{
				// Cleared before OnCancel because OnCancel calls OnButtonClose, which would
				// otherwise stop this same coroutine.
				mAutoClose = null;
				OnCancel();
			}

		}

		public override void OnButtonClose()
		{
			base.OnButtonClose();

			// Stops a pending auto-close, so a popup closed by any button doesn't get cancelled
			// later.
			if (mAutoClose != null)
			{
				StopCoroutine(mAutoClose);
				mAutoClose = null;
			}
		}
	}
}

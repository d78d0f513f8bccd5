/*
 * Keeps player settings in a GameSetting object that SaveGameManager stores as optional data under
 * "gamesetting". mData is null until SetData runs, so SetData must be called before any property
 * or method that reads settings. The sound toggles and SetData both push the current SFX and music
 * state to SoundManager. Boss intros that have been seen are tracked in a serializable int-to-bool
 * dictionary.
 */
using UnityEngine;
using System;
using AFramework;
using Stickman.UI;

namespace Stickman.Manager
{
    [Serializable]
    public class GameSetting
    {
		[Serializable]
		public class BossIntroDictionary : com.spacepuppy.Collections.SerializableDictionaryBase<int, bool> { }

        /// <summary>
        /// Serialized with the settings. Nothing in this class reads it.
        /// </summary>
        public int SAVE_VERSION = 1;
        public bool SFX = true;
        public bool Music = true;
        /// <summary>
        /// Set to CLOUD_SAVE_TIME only when the settings are first created from empty data.
        /// </summary>
        public float CloudSaveTime;
		public bool SkipSkillEffect;

        public string OfflineGoldDate = string.Empty;
        public long PlayedTime;
		public BossIntroDictionary BossIntro;
        public bool RateGame = false;
    }

    public class SettingManager : SingletonMono<SettingManager>, ISaveData
    {
        /// <summary>
        /// 30m
        /// </summary>
        const float CLOUD_SAVE_TIME = 1800;
        GameSetting mData;
        bool mInited;

        public bool IsInit()
        {
            return mInited;
        }

        public void Init()
        {
            mInited = true;
        }

        void Update()
        {
        }

        #region Save Set Up
        public void TriggerSaveToCloud()
        {
        }

        #endregion

        #region GUI
        public bool RateGame
        {
            get
            {
                return mData.RateGame;
            }
            set
            {
                mData.RateGame = value;
            }
        }

        public void ChangeSFXStatus()
        {
            // Flips the stored flag first, then applies the new value to SoundManager so the saved
            // and live state agree. The change is not saved here.
            mData.SFX = !mData.SFX;

            SingletonMono<SoundManager>.instance.SetSFXState(mData.SFX);
        }

        public void ChangeMusicStatus()
        {
            mData.Music = !mData.Music;

            // Passes true as the second argument, while SetData passes false when it restores the
            // state.
            SingletonMono<SoundManager>.instance.SetMusicState(mData.Music, true);
        }

        public void GoToFacebookPage()
        {
            Debug.LogError("TODO");
        }

        public void SendFeedbackMail()
        {
            PopupRating.OpenMailToFeedback();
        }

        public void ClearData()
        {
            var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupYesNo");
            ((PopupYesNo)popup).Init(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_RESET_SAVE_QUESTION"), ClearDataConfirm);
        }

        /// <summary>
        /// Does nothing when the player declines. On confirm, the save is cleared and the
        /// application quits, so no current state can be written back.
        /// </summary>
        void ClearDataConfirm(bool result)
        {
            if (result)
            {
                SingletonMono<GameDataManager>.instance.ClearSave();
                Application.Quit();
            }
        }
        #endregion

        #region Sound
        public bool IsMusicEnabled()
        {
            return mData.Music;
        }

        public bool IsSFXEnabled()
        {
            return mData.SFX;
        }
        #endregion

        #region Save/ Load
        public object GetData()
        {
            return mData;
        }

        public void SetData(string data)
        {
            // Only an exactly empty string creates default settings. Any other value is parsed
            // with JsonUtility.
            if (data == string.Empty)
            {
                mData = new GameSetting();
                mData.CloudSaveTime = CLOUD_SAVE_TIME;
            }
            else
            {
                mData = JsonUtility.FromJson<GameSetting>(data);
            }

			//https://fogbugz.unity3d.com/default.asp?865519_omu1o02asp9i9kcr
			if(mData.BossIntro == null)
			{
				mData.BossIntro = new GameSetting.BossIntroDictionary();
			}

            SingletonMono<SoundManager>.instance.SetSFXState(mData.SFX);
            SingletonMono<SoundManager>.instance.SetMusicState(mData.Music, false);
        }
        #endregion

        public void RegisterSaveData()
        {
            Singleton<SaveGameManager>.instance.RegisterOptionalData("gamesetting", this);
        }

        public void TriggerSave()
        {
            Singleton<SaveGameManager>.instance.Save(false, true);

        }

		public bool IsBossIntroPlayed(int id)
		{
			// An ID that has never been recorded counts as not played.
			if(mData.BossIntro.ContainsKey(id))
			{
				return mData.BossIntro[id];
			}
			else
			{
				return false;
			}
		}

		public void ViewBossIntro(int id)
		{
			// Adds the ID if it is missing or overwrites it if present. It does not save by
			// itself; TriggerSave or SaveGameManager persists it.
			mData.BossIntro[id] = true;
		}

        public string OfflineGoldDate
        {
            get
            {
                return mData.OfflineGoldDate;
            }

            set
            {
                mData.OfflineGoldDate = value;
            }
        }

        public long PlayedTime
        {
            get
            {
                return mData.PlayedTime;
            }

            set
            {
                mData.PlayedTime = value;
            }
        }
    }
}

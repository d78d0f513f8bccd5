/*
 * Computes the gold earned while the game was closed and offers it to the player. CheckOfflineGold
 * waits 30 seconds, then waits until no daily reward is pending and server time is known. It
 * measures the time since the stored offline date, minus time already played and time spent
 * waiting. Offline diamonds are updated from the same seconds. After five minutes or more, gold
 * comes from a configured expression scaled by boosters. If gold is positive and there is
 * internet, the reward popup opens once any tutorial ends; otherwise an event is raised. Losing
 * focus stores the offline start date or adds to the played time, and claiming resets both.
 */
using System;
using B83.ExpressionParserBigInteger;
using AFramework;
using Stickman.Config;
using Stickman.Game;
using Stickman.Manager;
using Stickman.UI;
using UnityEngine;

namespace Stickman
{
    public class OfflineGold : SingletonMono<OfflineGold>
    {
        /// <summary>
        /// Raised when offline gold was computed but the popup path was not taken, because the
        /// value was not positive or there was no internet.
        /// </summary>
        public event CustomDelegate.void_None OnHasOfflineGold;

        /// <summary>
        /// Realtime when the check began, so the time spent waiting is not counted as offline.
        /// </summary>
        private float fStartCheckOfflineTime;
        // Seconds since startup already added to PlayedTime in this session.
        private long mPlayedTimeCounted;

        private void Awake()
        {
            OfflineGoldValue = 0;
        }

        private bool mLastInternetState; //save last internet state

        private void Update()
        {
            var newInternetState = Utility.HasInternet();
            if (mLastInternetState == newInternetState)
            {
                return;
            }

            mLastInternetState = newInternetState;
        }

        /// <summary>
        ///     Check OfflineGold
        /// </summary>
        public void CheckOfflineGold()
        {
            // Stopping all coroutines keeps only one check running, but it also stops a pending
            // CRWaitEndTutorial or CRShowStarterPack on this object.
            StopAllCoroutines();
            StartCoroutine(CRCheckOfflineGold());
        }

        private System.Collections.IEnumerator CRCheckOfflineGold()
        {
            fStartCheckOfflineTime = Time.realtimeSinceStartup;

            yield return new WaitForSeconds(30.0f);
            // Waits until no daily reward is claimable and the current popup is not the daily
            // reward popup, so the offline popup does not open on top of it.
            yield return new WaitUntil(() => !Singleton<DailyRewardManager>.instance.HaveRewardToClaim()
                && (SingletonMono<PopUpManager>.instance.GetCurrentPopup() == null
                || SingletonMono<PopUpManager>.instance.GetCurrentPopup().GetComponent<PopupDailyReward>() == null));
            yield return new WaitUntil(() => SingletonMono<TimeServer>.instance.IsServerTime);

            // Without a stored date, nothing is granted and no diamonds are updated.
            if (!string.IsNullOrEmpty(SingletonMono<SettingManager>.instance.OfflineGoldDate))
            {
                var dateTime = DateTime.Parse(SingletonMono<SettingManager>.instance.OfflineGoldDate);
                // If the stored date is 3600 seconds ago, PlayedTime is 600 and the check waited
                // 40 seconds, the result is 3600 − 600 − 40 = 2960 seconds.
                var totalSeconds = (int) ((SingletonMono<TimeServer>.instance.CurrentDateTime - dateTime).TotalSeconds -
                                          SingletonMono<SettingManager>.instance.PlayedTime) - (int)(Time.realtimeSinceStartup - fStartCheckOfflineTime);

                // Diamonds use the same seconds even when the gold threshold below is not met.
                SingletonMono<GameDataManager>.instance.UpdateOfflineDiamond(totalSeconds);

                if (totalSeconds >= 300)
                {
                    // Whole minutes are passed, so 2960 seconds becomes 49.
                    OfflineGoldValue = GetOfflineGoldNumber(totalSeconds/60);
                    var AdditionPercent = BoosterUpgradeTemplate.GetBoosterGoldBonus(SingletonMono<GameDataManager>.instance.GetBoosterGoldLevel());
                    if (SingletonMono<GameDataManager>.instance.IsDoubleGoldBuff())
                    {
                        // The float multiplier keeps its fraction; a 2.5 multiplier stays 2.5.
                        OfflineGoldValue *= (BigInteger)(2f + (AdditionPercent/100f));
                    }

                    // At booster level 2 or more the booster bonus is applied again, on top of the
                    // double-gold multiplier if both hold.
                    if (SingletonMono<GameDataManager>.instance.GetBoosterGoldLevel() >= 2)
                    {
                        OfflineGoldValue *= (BigInteger)(1f + (AdditionPercent / 100f));
                    }

                    if (OfflineGoldValue > 0 && Utility.HasInternet())
                    {
                        // The popup is delayed until no tutorial is running.
                        StartCoroutine(CRWaitEndTutorial());

                        var parameters = new System.Collections.Generic.Dictionary<string, object>();
                        parameters["Time_Offline"] = totalSeconds;
                        parameters["MapLevel"] = StagesManager.instance.GetCurrentLevel();
                        parameters["Gold_Offline"] = OfflineGoldValue;
                        TrackingManager.instance.TrackEvent(TrackType.COME_BACK.ToString(), parameters);
                    }
                    else
                    {
                        OnHasOfflineGold();
                    }
                }
            }
        }

        private System.Collections.IEnumerator CRWaitEndTutorial()
        {
            yield return new WaitUntil(() => !SingletonMono<TutorialManager>.instance.OnTutorial);
            // Opens the reward flow as if the offline button had been pressed.
            OnOfflineBtnClick(null);
        }

        public BigInteger OfflineGoldValue { get; set; }
        /// <summary>
        /// Multiplier applied to the expression result in GetOfflineGoldNumber; it starts at 1.
        /// </summary>
        public float OfflineGoldModifier { get { return mOfflineGoldModifier; } set { mOfflineGoldModifier = value; } }

        private float mOfflineGoldModifier = 1f;

        /// <summary>
        ///     Save data when change to other app
        /// </summary>
        /// <param name="focusStatus">Status focus</param>
        private void OnApplicationFocus(bool focusStatus)
        {
            // Acts only when focus is lost and the settings are initialized.
            if (!focusStatus && SingletonMono<SettingManager>.instance.IsInit())
            {
                //add offline diamond time
                if (SingletonMono<TimeServer>.instance.IsServerTime)
                {
                    // With server time, the current server time becomes the new offline start and
                    // played time is cleared, so the next check counts from here.
                    SingletonMono<SettingManager>.instance.OfflineGoldDate = SingletonMono<TimeServer>.instance.CurrentDateTime.ToString();
                    SingletonMono<SettingManager>.instance.PlayedTime = 0;
                    SingletonMono<SettingManager>.instance.TriggerSave();
                }
                else
                {
                    // Without server time, only seconds not yet counted are added; at realtime 500
                    // with 200 already counted, 300 is added and the counter becomes 500. These
                    // seconds are later subtracted from the offline span.
                    SingletonMono<SettingManager>.instance.PlayedTime += (long) Time.realtimeSinceStartup - mPlayedTimeCounted;
                    mPlayedTimeCounted = (long) Time.realtimeSinceStartup;
                    SingletonMono<SettingManager>.instance.TriggerSave();
                }

                Debug.LogWarningFormat("OfflineGold::OnApplicationFocus LostFocus");
            }
        }

        public void OnOfflineBtnClick(object[] args)
        {
			var hasInternet = UIGlobalInfo.HasInternetOrShowPopup();
			// Without internet, nothing is granted and the stored value stays for a later click.
			if (hasInternet)
			{
				if (OfflineGoldValue > 0)
				{
					// The popup is given the base amount and twice that amount.
					var popup = PopupEnhanceRewardAds.Show(LocalizationManager.instance.GetLocalizedValue("TXT_OFFLINE_TITLE"),
						LocalizationManager.instance.GetLocalizedValue("TXT_BAG_OF_GOLD"),
						LocalizationManager.instance.GetLocalizedValue("TXT_OFFLINE_DES"), OfflineGoldValue,
						OfflineGoldValue*2,
						TrackType.OFFLINE_GOLD.ToString());

					// Offline diamonds are earned and dropped only when the popup closes.
					popup.OnPopupClose = () =>
					{
						StartCoroutine(CRShowStarterPack());
						var diamond =  SingletonMono<GameDataManager>.instance.EarnOfflineDiamond();

						if (diamond > 0)
						{
							DropItemLogic.CreateDropItem(DropItemLogic.eItemType.Diamond, diamond, Vector3.zero + new Vector3(0f, 10f), DropItemLogic.eDirectionType.Point);
						}
					};

					// Resetting the date and played time stops the same period from being granted
					// again, and zeroing the value makes further clicks do nothing.
					SingletonMono<SettingManager>.instance.OfflineGoldDate = SingletonMono<TimeServer>.instance.CurrentDateTime.ToString();
					SingletonMono<SettingManager>.instance.PlayedTime = 0;
					SingletonMono<SettingManager>.instance.TriggerSave();

					OfflineGoldValue = 0;
				}
			}
        }

		private System.Collections.IEnumerator CRShowStarterPack()
		{
			yield return new WaitForSeconds(1);
			Debug.LogError("TODO");
		}

        #region Static Methods

        /// <summary>
        ///     Return number of offline gold for the given offline minutes
        /// </summary>
        /// <returns>Number of offline gold</returns>
        public static BigInteger GetOfflineGoldNumber(int minute)
        {
            var parser = new ExpressionParser();
            // Each constant is a function, so stage and hero values are read only when the
            // expression is evaluated.
            parser.AddConst("Current_En_Rewards", () => StagesManager.instance.EnemyGold); // Enemy gold
            parser.AddConst("Current_En_HP", () => StagesManager.instance.EnemyHp); // Enemy Hp
            parser.AddConst("Current_Leader_Damage", () => HeroesManager.instance.GetLeaderHero().GetNormalDamage().GetValue()); // Leader Damage
            parser.AddConst("Offline_Time", () => (BigInteger)minute); // Offline Time

            var config = ConfigManager.instance.mConfigLevelNormalMode.GetConfig(-1);
            // The modifier float keeps its fraction, and 1 is added so the result is never zero
            // when the expression gives zero.
            return 1 + parser.EvaluateExpression(config.OFFLINE_GOLD).Value*(BigInteger)SingletonMono<OfflineGold>.instance.OfflineGoldModifier;
        }

        #endregion
    }
}

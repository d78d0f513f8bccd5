/*
 * Owns the main GameData save record and the rules that change it. SaveGameManager passes the
 * saved JSON to SetData and reads it back through GetData under the gamedata key, and Update works
 * only once Init and SetData have both run. Each frame Update counts down to an automatic save,
 * runs down timed buffs during play, moves the free gacha and casino timers on server time and
 * resets daily counters on a new UTC day. The other methods spend and grant currency, apply reward
 * keys, run diamond skills and buffs and move shop bundles through their states, raising events so
 * listeners can refresh.
 */
using UnityEngine;
using System;
using Stickman;
using Stickman.Manager;
using Stickman.Config;
using Stickman.Game;
using Stickman.Network;
using AFramework;
using AFramework.Analytics;
using com.spacepuppy.Collections;
using System.Collections;
using System.Collections.Generic;
using Stickman.UI;
using UnityEngine.SceneManagement;
using System.Globalization;

namespace Stickman.Manager
{
    public class GameDataManager : SingletonMono<GameDataManager>, ISaveData
    {
        /// <summary>
        /// Per-session use counters sent as Count in the tracking events and raised after each gold
        /// rain or instant kill; they are not part of GameData, so they start again at 1 every run.
        /// </summary>
        private int GoldRainClickCount = 1;
        private int InstantSkillCount = 1;

        /// <summary>
        /// Diamonds granted per 8 hours offline, set by the OfflineRawDiamondBuff reward and read
        /// by UpdateOfflineDiamond; it lives outside GameData, so loading a save does not restore
        /// it.
        /// </summary>
        private float OfflineDiamondBonus;
        /// <summary>
        /// Set by AddGold and UseGold; Update raises EventOnDelayGoldUpdated once for any number of
        /// gold changes in a frame and keeps the flag set until a listener is attached.
        /// </summary>
        private bool mHasDelayGoldUpdateEvent;

        /// <summary>
        /// Listeners receive a null first argument and the skill message padded with two spaces on
        /// each side.
        /// </summary>
        public event CustomDelegate.void_ObjectArray EventOnDiamondSkillTrigger;
        public event CustomDelegate.void_None EventOnDiamondBuffTrigger;
        public event CustomDelegate.void_None EventOnDelayGoldUpdated;
        public event CustomDelegate.void_None EventOnGoldUpdated;
        public event CustomDelegate.void_None EventOnDiamondUpdated;
        public event CustomDelegate.void_None EventOnFreeGacha;
        public event CustomDelegate.void_None EventOnFreeCasino;
        /// <summary>
        /// Receives the name of the pack whose offer state or view flag changed.
        /// </summary>
        public event CustomDelegate.void_String EventOnIAPBundleUpdated;
        public event CustomDelegate.void_None EventOnDiamondSkillFreeAdded;

        /// <summary>
        /// Raised after the daily counters are reset on a new UTC day of year.
        /// </summary>
        public event CustomDelegate.void_None EventOnNewDay;
        //-------------------- Initialization

        private const float AUTO_SAVE = 300;
        /// <summary>
        /// Seconds left before the next automatic save; Update counts it down and TriggerSave
        /// refills it with AUTO_SAVE, 300 seconds.
        /// </summary>
        private float mSaveTime;
        private GameData mData;
        private bool mInited;

        /// <summary>
        /// Diamond balance given to a save that SetData has to create fresh.
        /// </summary>
        private const int InitialDiamonds = 0;
        private bool mSaveInInterrupt;
        /// <summary>
        /// Most recent diamond skill message, sent with EventOnDiamondSkillTrigger.
        /// </summary>
        private string mDiamondSkillText;

        /// <summary>
        /// Update stays idle until this has run and SetData has supplied data; IsReady tests the
        /// same two conditions.
        /// </summary>
        public void Init()
        {
            mSaveTime = AUTO_SAVE;
            mInited = true;
        }

        protected void Update()
        {
            if (!mInited || mData == null)
            {
                return;
            }

            // This resets each frame, and the pause, focus and quit handlers only ever set it to
            // true when it is already true, so it never ends up true.
            mSaveInInterrupt = false;
            mSaveTime -= Time.deltaTime;
            // A manual TriggerSave also restarts the countdown, so the automatic save comes 300
            // seconds after the latest save of either kind.
            if (mSaveTime < 0)
            {
                TriggerSave();
            }

            if (mHasDelayGoldUpdateEvent && EventOnDelayGoldUpdated != null)
            {
                EventOnDelayGoldUpdated();
                mHasDelayGoldUpdateEvent = false;
            }

            // Timed buffs run down only while a stage is running and the game is not paused, and a
            // permanent flag stops that buff's countdown. A timer can end slightly below zero; the
            // DiamondBuff methods reset it to zero before adding more time.
            if (Singleton<StagesManager>.instance.IsGameStarted() &&
                !SingletonMono<GameplayState>.instance.PauseGame)
            {
                // Buff
                if (mData.DoubleGoldBuffTime > 0 || mData.AutoBuffTime > 0)
                {
                    if (mData.DoubleGoldBuffTime > 0 && !mData.DoubleGoldPermanent)
                    {
                        mData.DoubleGoldBuffTime -= Time.deltaTime;
                    }
                    if (mData.AutoBuffTime > 0 && !mData.AutoPermanent)
                    {
                        mData.AutoBuffTime -= Time.deltaTime;
                    }
                }
            }

            TimeSpan span;
            // Free gacha and casino timers advance only while server time is known. UseFreeChest
            // sets DailyFreeChest to -1; the next frame here turns -1 into 0 and sets
            // NextFreeGacha to server time plus NEXT_FREE_GACHA minutes; once that time passes the
            // count returns to 1 and EventOnFreeGacha fires. The casino below follows the same
            // steps with FreeSpinTime.
            if (SingletonMono<TimeServer>.instance.IsServerTime)
            {
                // Gacha Logic
                if (mData.DailyFreeChest < 0)
                {
                    mData.DailyFreeChest = 0;
                    mData.NextFreeGacha = SingletonMono<TimeServer>.instance.CurrentDateTime.AddMinutes(GameDefaultConfig.NEXT_FREE_GACHA).ToString(CultureInfo.InvariantCulture);
                    if (EventOnFreeGacha != null)
                    {
                        EventOnFreeGacha();
                    }
                }
                else if (mData.DailyFreeChest == 0)
                {
                    span = SingletonMono<TimeServer>.instance.CurrentDateTime -
                           DateTime.Parse(SingletonMono<GameDataManager>.instance.NextFreeGacha, CultureInfo.InvariantCulture);
                    if (span.TotalMilliseconds > 0)
                    {
                        mData.DailyFreeChest = 1;
                        if (EventOnFreeGacha != null)
                        {
                            EventOnFreeGacha();                     
                        }
                    }
                }

                // Casino logic

                if (mData.DailyFreeCasino < 0)
                {
                    mData.DailyFreeCasino = 0;
                    mData.NextFreeCasino =
                        SingletonMono<TimeServer>.instance.CurrentDateTime.AddMinutes(GameDefaultConfig.FreeSpinTime).ToString(CultureInfo.InvariantCulture);
                    if (EventOnFreeCasino != null)
                    {
                        EventOnFreeCasino();
                    }
                }
                else if (mData.DailyFreeCasino == 0)
                {
                    span = SingletonMono<TimeServer>.instance.CurrentDateTime -
                           DateTime.Parse(SingletonMono<GameDataManager>.instance.NextFreeCasino, CultureInfo.InvariantCulture);
                    if (span.TotalMilliseconds > 0)
                    {
                        mData.DailyFreeCasino = 1;
                        if (EventOnFreeCasino != null)
                        {
                            EventOnFreeCasino();
                        }
                    }
                }
            }

            // Daily reset keyed on the device's UTC day of year: a new save with CurrentDay 0
            // resets on its first frame, and the year change from day 365 or 366 to 1 also counts.
            // It refills the diamond ad count and builds MaxHero entries of MaxDaily each.
            if (DateTime.UtcNow.DayOfYear != mData.CurrentDay)
            {
                mData.CurrentDay = DateTime.UtcNow.DayOfYear;
                mData.RemainDiamondAds = GameDefaultConfig.MaxDiamondAds;
                mData.DailyItemRemain = new List<int>();
                for (int i = 0; i < Singleton<HeroesManager>.instance.MaxHero; i++)
                {
                    mData.DailyItemRemain.Add(GameDefaultConfig.MaxDaily);
                }

                if (EventOnNewDay != null)
                {
                    EventOnNewDay();
                }
            }
        }

        /// <summary>
        /// Restarts the autosave countdown as well as saving; the timer, the app lifecycle handlers
        /// and UpgradeBooster all save through it.
        /// </summary>
        public void TriggerSave()
        {
            mSaveTime = AUTO_SAVE;
            Singleton<SaveGameManager>.instance.Save(true, false);
        }

        //-------------------- Game data

        public int DiamondAdsRemain
        {
            get { return mData.RemainDiamondAds; }
            set { mData.RemainDiamondAds = value; }
        }


        public List<int> DailyItemRemain()
        {
            return mData.DailyItemRemain;
        }


        /// <summary>
        /// Both gold methods raise EventOnGoldUpdated at once and also flag the once-per-frame
        /// delayed event.
        /// </summary>
        public void AddGold(BigInteger value)
        {
            mData.Gold += value;
            if (EventOnGoldUpdated != null)
            {
                EventOnGoldUpdated();
            }

            mHasDelayGoldUpdateEvent = true;
        }

        /// <summary>
        /// Subtracts with no balance check, unlike UseDiamond, so callers must confirm the player
        /// can pay.
        /// </summary>
        public void UseGold(BigInteger value)
        {
            mData.Gold -= value;
            if (EventOnGoldUpdated != null)
            {
                EventOnGoldUpdated();
            }

            mHasDelayGoldUpdateEvent = true;
        }

        public void AddDiamond(int value)
        {
            mData.Diamond += value;
            if (EventOnDiamondUpdated != null)
            {
                EventOnDiamondUpdated();
            }
        }

        /// <summary>
        /// Spending more than the balance leaves it untouched, opens the go-to-shop popup and
        /// returns false, for example a cost of 50 with 30 diamonds. Otherwise it subtracts, raises
        /// EventOnDiamondUpdated and returns true.
        /// </summary>
        public bool UseDiamond(int value)
        {
            if (value > mData.Diamond)
            {
                var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupGotoShop") as PopupYesNo;
                popup.Init(
                    SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_NOT_ENOUGH_DIAMOND"),
                    ManualSingletonMono<CurrencyBar>.instance.GotoShop);
                return false;
            }
            else
            {
                mData.Diamond -= value;
                if (EventOnDiamondUpdated != null)
                {
                    EventOnDiamondUpdated();
                }
                return true;
            }
        }

        public static BigInteger GetReward(string type, float value)
        {
            switch (type)
            {
                case "gold_multiplier":
                    // The float keeps its fraction, so 2.7 gives 2.7 × BossGold.
                    return (BigInteger) value*Singleton<StagesManager>.instance.BossGold;
                // Any other type returns the value cast to BigInteger unchanged.
                default:
                    return (BigInteger) value;
            }
        }

        /// <summary>
        /// Builds the display label for a reward key. Percentage values print as given, except
        /// DiamondDropRateBuff, which is divided by 10 so 25 reads +2.5%. An unknown key logs an
        /// error and returns the key itself.
        /// </summary>
        public static string GetRewardText(string rewardName, float value)
        {
            switch (rewardName)
            {
                case "DamageBuff":
                    return string.Format("+{0}% Dmg", value);
                case "CritDamBuff":
                    return string.Format("+{0}% Crit Dmg", value);
                case "CritRateBuff":
                    return string.Format("+{0}% Crit Rate", value);
                case "HpBuff":
                    return string.Format("+{0}% HP", value);
                case "SkillDamBuff":
                    return string.Format("+{0}% Skill Dmg", value);
                case "SkillTimeBuff":
                    return string.Format("-{0}% Skill Cooldown Time", value);
                case "GoldBossBuff":
                    return string.Format("+{0}% Boss Gold", value);
                case "GoldEnemyBuff":
                    return string.Format("+{0}% Enemy Gold", value);
                case "SpeedBuff":
                    return string.Format("+{0}% Atk Speed", value);
                case "DiamondDropRateBuff":
                    return string.Format("+{0}% Diamond Drop Rate", value/10);
                case "SplashDamBuff":
                    return string.Format("+{0}% AOE Dmg", value);
                case "OfflineGoldBuff":
                    return string.Format("+{0}% Offline Gold", value);
                case "FairyRewardBuff":
                    return string.Format("+{0}% Fairy Reward", value);
                case "OfflineRawDiamondBuff":
                    return string.Format("+{0} Diamond/8h", value);
                //Reward
                case "UnlockMermaid":
                    return "Unlock Vegeta";
                case "UnlockJack":
                    return "Unlock Buu";
                case "UnlockCat":
                    return "Unlock Gohan";
                case "UnlockAlad":
                    return "Unlock Teen";
                case "BeastPiece":
                    return string.Format("{0} Goku Piece", value);
                case "MermaidPiece":
                    return string.Format("{0} Vegeta Piece", value);
                case "JackPiece":
                    return string.Format("{0} Buu Piece", value);
                case "CatPiece":
                    return string.Format("{0} Gohan Piece", value);
                case "AladPiece":
                    return string.Format("{0} Teen Piece", value);
                case "CommonEquip":
                    return string.Format("{0} Common Equipment", value);
                case "RareEquip":
                    return string.Format("{0} Rare Equipment", value);
                case "EpicEquip":
                    return string.Format("{0} Epic Equipment", value);
                case "LegendEquip":
                    return string.Format("{0} Legendary Equipment", value);
                case "WoodenChest":
                    return string.Format("{0} Wooden Chest", value);
                case "GoldenChest":
                    return string.Format("{0} Golden Chest", value);
                case "LegendChest":
                    return string.Format("{0} Legendary Chest", value);
                // The amount shown is computed through GetReward with the current BossGold.
                case "gold_multiplier":
                    return GetReward(rewardName, value).ToDisplayString()+" Gold";
                case "gem":
                    return string.Format("{0} Diamonds", value);
                case "UnlockAutoTap":
                    return "Unlock Auto Tap";
                case "UnlockGoldBooster":
                    return "Unlock Gold Booster";
                default:
                    Debug.LogError("GameDataManager - GetRewardText - Unknow reward name " + rewardName);
                    break;
            }
            return rewardName;
        }

        /// <summary>
        /// These three types are granted again each time EarnMapProgresss is called for an already
        /// claimed chapter.
        /// </summary>
        public bool IsPermanentReward(string type)
        {
            switch (type)
            {
                case "FairyRewardBuff":
                    return true;
                case "OfflineGoldBuff":
                    return true;
                case "OfflineRawDiamondBuff":
                    return true;
            }
            return false;
        }

        //--------------------- Reward related
        public void EarnReward(string type, BigInteger value)
        {

            // Applies one reward key from GameRewardType or the shop pack names. Counts that
            // arrive as BigInteger are converted to float and rounded to int for diamonds, chests
            // and hero pieces.
            switch (type)
            {
                case "gold_multiplier":
                    // The value counts multiples of the current BossGold: 3 grants three times
                    // BossGold.
                    AddGold(value * Singleton<StagesManager>.instance.BossGold);
                    break;
                case "gem":
                    AddDiamond(Mathf.RoundToInt(value.ToFloat()));
                    break;
                case PopupAllShop_PackageTab.FingerPack:
                    // A pack's permanent flags are set on its first grant; a repeat grant leaves
                    // them unchanged.
                    if(mData.AutoPermanent) break;
                    mData.AutoPermanent = true;
                    mData.DoubleDailyPermanent = true;
                    break;
                case PopupAllShop_PackageTab.GoldenPack:
                    if (mData.DoubleGoldPermanent) break;
                    mData.DoubleGoldPermanent = true;
                    break;
                case "FairyRewardBuff":
                    // FairyRewardBuff and OfflineRawDiamondBuff replace the previous value instead
                    // of adding to it.
                    FairyController.ChapterFairyBonus = Mathf.RoundToInt(value.ToFloat());
                    break;
                case "OfflineGoldBuff":
                    // The percentage is added to the modifier, not assigned. For example, a value
                    // of 50 adds 0.5 and a value of 150 adds 1.5.
                    SingletonMono<OfflineGold>.instance.OfflineGoldModifier += (value/(BigInteger) 100).ToFloat();
                    break;
                case "OfflineRawDiamondBuff":
                    OfflineDiamondBonus = value.ToFloat();
                    break;
                case "BeastPiece":
                    Singleton<HeroesManager>.instance.GetCreatedHero((int) Hero.Beast).GainRelic(Mathf.RoundToInt(value.ToFloat()));
                    break;
                case "MermaidPiece":
                    Singleton<HeroesManager>.instance.GetCreatedHero((int)Hero.Mermaid).GainRelic(Mathf.RoundToInt(value.ToFloat()));
                    break;
                case "JackPiece": 
                     Singleton<HeroesManager>.instance.GetCreatedHero((int)Hero.Jack).GainRelic(Mathf.RoundToInt(value.ToFloat()));
                    break;
                case "CatPiece": 
                     Singleton<HeroesManager>.instance.GetCreatedHero((int)Hero.Cat).GainRelic(Mathf.RoundToInt(value.ToFloat()));
                    break;
                case "AladPiece":
                    Singleton<HeroesManager>.instance.GetCreatedHero((int)Hero.Aladin).GainRelic(Mathf.RoundToInt(value.ToFloat()));
                    break;
                case "CommonEquip":
                    // The four equipment cases pass tiers 0 to 3 in the order common, rare, epic,
                    // legendary.
                    SingletonMono<InventoryManager>.instance.AddEquipment(SingletonMono<InventoryManager>.instance.GenerateEquipment(0));
                    break;
                case "RareEquip":
                    SingletonMono<InventoryManager>.instance.AddEquipment(SingletonMono<InventoryManager>.instance.GenerateEquipment(1));
                    break;
                case "EpicEquip":
                    SingletonMono<InventoryManager>.instance.AddEquipment(SingletonMono<InventoryManager>.instance.GenerateEquipment(2));
                    break;
                case "LegendEquip":
                    SingletonMono<InventoryManager>.instance.AddEquipment(SingletonMono<InventoryManager>.instance.GenerateEquipment(3));
                    break;
                case "WoodenChest":
                    AddFreeChest((int) ChestId.Wooden, Mathf.RoundToInt(value.ToFloat()));
                    break;
                case "GoldenChest":
                    AddFreeChest((int) ChestId.Golden, Mathf.RoundToInt(value.ToFloat()));
                    break;
                case "LegendChest":
                    AddFreeChest((int) ChestId.Legendary, Mathf.RoundToInt(value.ToFloat()));
                    break;
                case "UnlockMermaid":
                case "UnlockJack":
                case "UnlockCat":
                case "UnlockAlad":
                case "UnlockAutoTap":
                // Unlock rewards change no state here.
                case "UnlockGoldBooster":
                    //Do nothing
                    break;
                default:
                    Debug.LogError("Unhandle reward type " + type);
                    break;
            }
        }

        public BigInteger GetCurrentGold()
        {
            return mData.Gold;
        }

        public int GetCurrentDiamond()
        {
            return mData.Diamond;
        }

        /// <summary>
        /// Replaces the whole record without SetData's follow-up steps: no diamond clamp, bundle
        /// trigger or notice refresh.
        /// </summary>
        public void ForceUseCloudData(GameData newData)
        {
            mData = newData;
        }

        public int GetCurrentLevel()
        {
            return mData.Level;
        }

        public int GetCurrentWave()
        {
            return mData.Wave;
        }

        public void SetLevel(int level)
        {
            mData.Level = level;
        }

        public void SetWave(int wave)
        {
            mData.Wave = wave;
        }

        public bool IsReady()
        {
            return mInited && mData != null;
        }

        /// <summary>
        /// A new save has mode indices 0 to 2.
        /// </summary>
        public GameData.GameModeDataDictionary GetModeData(int mode)
        {
            return mData.ModeProgress[mode];
        }

        //--------------------- Save
        public object GetData()
        {
            return mData;
        }

        /// <summary>
        /// An empty string or a payload that cannot be parsed both fall back to a new GameData
        /// starting with InitialDiamonds. A negative diamond count from a save is clamped to 0.
        /// </summary>
        public void SetData(string data)
        {
            if (data == string.Empty)
            {
                mData = null;
            }
            else
            {
                try
                {
                    mData = JsonUtility.FromJson<GameData>(data);
                }
                catch (ArgumentException)
                {
                    mData = null;
                }
            }

            if (mData == null)
            {
                mData = new GameData();
                mData.Diamond = InitialDiamonds;
            }

            if (mData.Diamond < 0)
            {
                mData.Diamond = 0;
            }

            // Bundle offers need server time, so they are checked now if it is known and otherwise
            // when TimeServer raises OnTimeAvailale.
            if (SingletonMono<TimeServer>.instance.IsServerTime)
            {
                BundleTryTriggerAll();
            }
            else
            {
                TimeServer.OnTimeAvailale += BundleTryTriggerAll;
            }

            // Refreshes the casino and gacha badges from the loaded counters.
            UpdateFreeNotice();

        }

        public void RegisterSaveData()
        {
            Singleton<SaveGameManager>.instance.RegisterMandatoryData("gamedata", this);
        }

        public void ClearSave()
        {
            Singleton<SaveGameManager>.instance.DeleteAll();
        }


        //------------------------ Cheatssssss
        public void OpenCheat()
        {
            SingletonMono<PopUpManager>.instance.PushPopup("PopUpCheat");
        }

        /// <summary>
        /// The game and the settings are saved when the app is paused, when it loses focus and on
        /// quit, so progress made since the last autosave is kept.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus && mData != null)
            {
                TriggerSave();
                SingletonMono<SettingManager>.instance.TriggerSave();
                if (mSaveInInterrupt)
                {
                    mSaveInInterrupt = true;
                }
            }
        }

        private void OnApplicationFocus(bool focusStatus)
        {
            if (!focusStatus && mData != null)
            {
                TriggerSave();
                SingletonMono<SettingManager>.instance.TriggerSave();
                if (mSaveInInterrupt)
                {
                    mSaveInInterrupt = true;
                }
            }
        }

        void OnApplicationQuit()
        {
            TriggerSave();
            SingletonMono<SettingManager>.instance.TriggerSave();
            if (mSaveInInterrupt)
            {
                mSaveInInterrupt = true;
            }
        }

        public bool HaveSeenFairy
        {
            // The getter is true after at least one fairy. The setter adds 1 on true and resets to
            // 0 on false, so setting true twice gives NumFairy 2.
            get { return mData != null && mData.NumFairy > 0; }
            set
            {
                if (mData != null)
                {
                    mData.NumFairy = value ? mData.NumFairy + 1 : 0;
                }
            }
        }

        public bool IsDoubleDaily()
        {
            return mData.DoubleDailyPermanent;
        }

        public void DiamondSkill_GoldRain(bool viewAds)
        {
            // A free use or an ad view runs the skill; otherwise PopupDiamondBuff is shown with
            // this method as its action.
            if (mData.FreeGoldRain > 0 || viewAds)
            {
                // The first run only shows the help popup, with DiamondSkillHelp[0] saved as true
                // so it appears once; the popup's action calls this method again with viewAds
                // false.
                if (!mData.DiamondSkillHelp[0])
                {
                    mData.DiamondSkillHelp[0] = true;
                    var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupDiamondSkill") as PopupDiamondSkill;
                    popup.Init(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_SKILL_GOLDRAIN"),
                            string.Format(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_SKILL_GOLDRAIN_DES"), 
                                          ((Singleton<StagesManager>.instance.EnemyGold * (BigInteger) 10 + Singleton<StagesManager>.instance.mDifficultLevel) * (BigInteger) 20).ToDisplayString()), -1,
                            () => { DiamondSkill_GoldRain(false); });
                    return;
                }

                // An ad-paid use keeps the free count; otherwise one free use is spent.
                if (viewAds)
                {
                }
                else
                {
                    if (mData.FreeGoldRain > 0)
                    {
                        mData.FreeGoldRain--;
                    }
                    else
                    {
                        SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.USE_DIAMOND.ToString(), "Type", "GoldRain");
                    }
                }
            }
            else
            {
                var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupDiamondBuff") as PopupTriggerBuff;
                popup.Init(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_SKILL_GOLDRAIN"),
                            string.Format(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_SKILL_GOLDRAIN_DES"), 
                                          ((Singleton<StagesManager>.instance.EnemyGold * (BigInteger) 10 + Singleton<StagesManager>.instance.mDifficultLevel) * (BigInteger)20).ToDisplayString()), -1,
                            DiamondSkill_GoldRain, null, TrackType.SKILL_DIAMOND);
                return;
            }

            // Coins spawn at 15 per second for 1 second, 15 in all, each worth (EnemyGold × 10 +
            // mDifficultLevel) × 20. Example: EnemyGold 100 and mDifficultLevel 5 give 20100 per
            // coin and a message total of 20100 × 15 = 301500.
            var goldRainTimeInSecond = 1;
            var goldRainSpawnPerSecond = 15;
            var expectTotalGoldRainPerFrame = goldRainSpawnPerSecond * goldRainTimeInSecond;
            var expectTotalGoldRainTime = expectTotalGoldRainPerFrame * goldRainTimeInSecond;
            BigInteger goldCoinValue = (Singleton<StagesManager>.instance.EnemyGold*(BigInteger) 10 + Singleton<StagesManager>.instance.mDifficultLevel)* (BigInteger) 20;
            // The gold booster bonus applies from booster level 3 upwards.
            if (GetBoosterGoldLevel() >= 3)
            {
                float value = Stickman.UI.BoosterUpgradeTemplate.GetBoosterGoldBonus(GetBoosterGoldLevel());
                // The bonus percentage becomes the multiplier 1 + value / 100, fraction kept. For
                // example, a 50% bonus gives ×1.5.
                goldCoinValue = goldCoinValue * (BigInteger)(1 + value / 100);
            }

            Singleton<WavesManager>.instance.SpawnGoldRain(goldCoinValue, expectTotalGoldRainTime);

            mDiamondSkillText = (goldCoinValue*(BigInteger)expectTotalGoldRainPerFrame).ToDisplayString() + " Golds rain on you!";
            


            if (EventOnDiamondSkillTrigger != null)
            {
                EventOnDiamondSkillTrigger(null, "  " + mDiamondSkillText + "  ");
            }

            var values = new Dictionary<string, object>();
            values["Map_Level"] = Singleton<StagesManager>.instance.GetCurrentLevel();
            values["Count"] = GoldRainClickCount;
            SingletonMono<TrackingManager>.instance.TrackEvent("USE_CONVERT_GOLD", values);
            GoldRainClickCount++;
        }

        public int GetDiamondSkill_GoldRainFreeTime()
        {
            return mData.FreeGoldRain;
        }

        public void AddDiamondSkill_GoldRain(int amount)
        {
            // A negative count is reset to 0 before adding, so -2 plus 3 gives 3; the instant kill
            // counterpart does the same.
            if (mData.FreeGoldRain < 0)
            {
                mData.FreeGoldRain = 0;
            }
            mData.FreeGoldRain += amount;
            if (EventOnDiamondSkillFreeAdded != null)
            {
                EventOnDiamondSkillFreeAdded();
            }
        }

        /// <summary>
        /// Auto is on while the timed buff has time left or the permanent pack was granted.
        /// </summary>
        public bool IsAuto()
        {
            return mData.AutoBuffTime > 0 || mData.AutoPermanent;
        }
        public bool IsAutoPerrmanent()
        {
            return mData.AutoPermanent;
        }

        /// <summary>
        /// Clears the instant kill help flag so the help popup shows again, and ensures at least
        /// one free use.
        /// </summary>
        public void OnTutorialInstantKill()
        {
            mData.DiamondSkillHelp[2] = false;
            if (mData.FreeInstantKill <= 0)
            {
                mData.FreeInstantKill = 1;
            }
        }

        public void DiamondSkill_InstantKill(bool viewAds)
        {
            // Follows the same gate as gold rain: a free use or an ad view is required, and the
            // first run only shows help, flagged in DiamondSkillHelp[2].
            if (mData.FreeInstantKill > 0 || viewAds)
            {
                if (!mData.DiamondSkillHelp[2])
                {
                    mData.DiamondSkillHelp[2] = true;
                    var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupDiamondSkill") as PopupDiamondSkill;
                    popup.Init(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_SKILL_INSTANTDEATH"),
                            SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_SKILL_INSTANTDEATH_DES"), -1,
                            () => { DiamondSkill_InstantKill(false); });
                    return;
                }

                // If WavesManager reports the kill did not happen, the method returns before
                // spending a free use or sending any tracking event.
                if (!Singleton<WavesManager>.instance.InstantKill())
                {
                    return;
                }

                if (viewAds)
                {
                }
                else
                {
                    if (mData.FreeInstantKill > 0)
                    {
                        mData.FreeInstantKill--;
                    }
                    else
                    {
                        SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.USE_DIAMOND.ToString(), "Type", "Kill_All");
                    }
                }

            }
            else
            {
                var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupDiamondBuff") as PopupTriggerBuff;
                popup.Init(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_SKILL_INSTANTDEATH"),
                            SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_SKILL_INSTANTDEATH_DES"), -1,
                            DiamondSkill_InstantKill, null, TrackType.SKILL_DIAMOND);
                return;
            }

            mDiamondSkillText = "Instant kills all enemies!";
            if (EventOnDiamondSkillTrigger != null)
            {
                EventOnDiamondSkillTrigger(null, "  " + mDiamondSkillText + "  ");
            }
            var values = new Dictionary<string, object>();
            values["Map_Level"] = Singleton<StagesManager>.instance.GetCurrentLevel();
            values["Count"] = InstantSkillCount;
            SingletonMono<TrackingManager>.instance.TrackEvent("USE_KILL_ALL", values);
            InstantSkillCount++;
        }

        public int GetDiamondSkill_InstantKillFreeTime()
        {
            return mData.FreeInstantKill;
        }

        public void AddDiamondSkill_InstantKill(int amount)
        {
            if (mData.FreeInstantKill < 0)
            {
                mData.FreeInstantKill = 0;
            }
            mData.FreeInstantKill += amount;
            if (EventOnDiamondSkillFreeAdded != null)
            {
                EventOnDiamondSkillFreeAdded();
            }
        }

        /// <summary>
        /// Adds the configured duration on top of any time left, so buying twice stacks; a negative
        /// leftover is first reset to 0. The diamond-use event is tracked only when the buff is not
        /// paid by an ad.
        /// </summary>
        public void DiamondBuff_DoubleGold(bool viewAds)
        {
            if (!viewAds)
            {
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.USE_DIAMOND.ToString(), "Type", "Boost_ x2Gold");
            }
            if (mData.DoubleGoldBuffTime < 0)
            {
                mData.DoubleGoldBuffTime = 0;
            }
            mData.DoubleGoldBuffTime += GameDefaultConfig.DoubleGoldBuff_Cooldown;
            if (EventOnDiamondBuffTrigger != null)
            {
                EventOnDiamondBuffTrigger();
            }
        }

        /// <summary>
        /// Same steps as the double gold buff, applied to AutoBuffTime and AutoBuff_Cooldown.
        /// </summary>
        public void DiamondBuff_Auto(bool viewAds)
        {
            if (!viewAds)
            {
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.USE_DIAMOND.ToString(), "Type", "Boost_Auto");
            }
            
            if (mData.AutoBuffTime < 0)
            {
                mData.AutoBuffTime = 0;
            }
            mData.AutoBuffTime += GameDefaultConfig.AutoBuff_Cooldown;
            if (EventOnDiamondBuffTrigger != null)
            {
                EventOnDiamondBuffTrigger();
            }
        }

        public bool IsDoubleGoldBuff()
        {
            return mData.DoubleGoldPermanent || mData.DoubleGoldBuffTime > 0;
        }

        public bool IsDoubleGoldPermanent()
        {
            return mData.DoubleGoldPermanent;
        }

        /// <summary>
        /// A permanent buff reports a fixed constant instead of its countdown; the auto buff getter
        /// below does the same.
        /// </summary>
        public float GetDiamondBuff_DoubleGoldRemainTime()
        {
            return mData.DoubleGoldPermanent ? 8.888889e+07f : mData.DoubleGoldBuffTime;
        }

        public float GetDiamondBuff_AutoRemainTime()
        {
            return mData.AutoPermanent ? 8.888889e+07f : mData.AutoBuffTime;
        }

        //-------------------------- - casino
        public string NextFreeCasino
        {
            get { return mData.NextFreeCasino; }
            set{ mData.NextFreeCasino = value; }
        }
        /// <summary>
        /// DailyFreeCasino above 0 means a free spin is ready; 0 means cooling down and -1 just
        /// used.
        /// </summary>
        public bool HasFreeCasino()
        {
            return mData.DailyFreeCasino > 0;
        }

        /// <summary>
        /// -1 marks the free spin as used; Update turns it into a cooldown ending FreeSpinTime
        /// minutes later once server time is known.
        /// </summary>
        public void UseFreeCasino()
        {
            mData.DailyFreeCasino = -1;
            UpdateFreeNotice();
        }

        //------------------------ -cechet
        public string NextFreeGacha
        {
            get { return mData.NextFreeGacha; }
            set { mData.NextFreeGacha = value; }
        }

        public string StarterPack1Time
        {
            get { return mData.StarterPack1Time; }
            set { mData.StarterPack1Time = value; }
        }

        //Daily chest - Limit 1 use
        public bool HasDailyFreeChest()
        {
            // Returns false while no data is loaded.
            if (mData == null)
            {
                return false;
            }
            if (mData.DailyFreeChest > 0)
            {
                return true;
            }
            return false;
        }

        public int GetFreeChest(int chestId)
        {
            // The wooden chest count includes the daily free chest. DailyFreeChest is -1 right
            // after use, until the cooldown starts, and then counts as none.
            return mData.FreeChest[chestId] + (chestId == (int) ChestId.Wooden ? Mathf.Max(0, mData.DailyFreeChest) : 0);
        }

        public int GetDailyFreeChest()
        {
            return mData.DailyFreeChest;
        }

        /// <summary>
        /// A wooden chest spends the daily free one first, setting -1 so Update starts its
        /// cooldown; any other use takes one from the stock, with no floor at zero here. Example:
        /// DailyFreeChest 1 and one wooden chest in stock: the first open uses the daily chest, the
        /// second the stocked one.
        /// </summary>
        public void UseFreeChest(int chestId)
        {
            if (chestId == (int) ChestId.Wooden && mData.DailyFreeChest > 0)
            {
                mData.DailyFreeChest = -1;
                UpdateFreeNotice();
            }
            else
            {
                mData.FreeChest[chestId]--;
            }
            if (EventOnFreeGacha != null)
            {
                EventOnFreeGacha();
            }
        }

        /// <summary>
        /// A negative stock is reset to 0 before the amount is added.
        /// </summary>
        public void AddFreeChest(int chestID, int amount = 1)
        {
            if (mData.FreeChest[chestID] < 0)
            {
                mData.FreeChest[chestID] = 0;
            }
            mData.FreeChest[chestID] += amount;
            if (EventOnFreeGacha != null)
            {
                EventOnFreeGacha();
            }
        }




        //Starter pack
        public bool IsGiftClaimed(string giftName)
        {
            return mData.ClaimedGiftList == null || mData.ClaimedGiftList.Contains(giftName);
        }


        /// <summary>
        /// Creates the list if missing and ignores a name already present, so each gift is stored
        /// once.
        /// </summary>
        public void ClaimGift(string giftName)
        {
            if (mData.ClaimedGiftList == null)
            {
                mData.ClaimedGiftList = new List<string>();
            }
            if (mData.ClaimedGiftList.Contains(giftName))
            {
                return;
            }
            mData.ClaimedGiftList.Add(giftName);
        }

        //------------ Noel Event
        private const int NOEL_START_DAY = 1;
        private const int NOEL_END_DAY = 30;

        /// <summary>
        /// True only when server time is known and the server date is 1 to 30 December.
        /// </summary>
        public static bool CheckNoelEventAvailable()
        {
            if (!SingletonMono<TimeServer>.instance.IsServerTime)
            {
                return false;
            }

            var date = SingletonMono<TimeServer>.instance.CurrentDateTime;
            
            return date.Month == 12 && date.Day >= NOEL_START_DAY && date.Day <= NOEL_END_DAY;
        }

        /// <summary>
        /// Expires an offer that is not already expired or bought and announces it; for an unknown
        /// name BundleGetData first adds a NOT_AVAILABLE entry.
        /// </summary>
        public void BundleForceExpire(string packname)
        {
            var item = BundleGetData(packname);
            if (item.State == BundleItemData.eBundleState.EXPIRED || item.State == BundleItemData.eBundleState.BOUGHT)
            {
                return;
            }
            item.State = BundleItemData.eBundleState.EXPIRED;
            if (EventOnIAPBundleUpdated != null)
            {
                EventOnIAPBundleUpdated(packname);
            }
        }

        public int GetRemain(string packname)
        {
            var item = BundleGetData(packname);
            return item.TimeRemain;
        }

        /// <summary>
        /// Each purchase decrements TimeRemain and the offer becomes BOUGHT at 0; since
        /// BundleSetAvailable sets TimeRemain to 1, one purchase ends it. The update event fires on
        /// every call unless the offer was already BOUGHT.
        /// </summary>
        public void BundleSetBought(string packname)
        {
            var item = BundleGetData(packname);
            if (item.State == BundleItemData.eBundleState.BOUGHT)
            {
                return;
            }
            item.TimeRemain--;
            if (item.TimeRemain <= 0)
            {
                item.State = BundleItemData.eBundleState.BOUGHT;
            }

            if (EventOnIAPBundleUpdated != null)
            {
                EventOnIAPBundleUpdated(packname);
            }
        }

        /// <summary>
        /// Offers a pack that PopupAllShop_PackageTab knows: without force only from NOT_AVAILABLE,
        /// with force from any state. The pack moves to CAN_ACTIVE and is activated at once if
        /// server time is known; otherwise only the update event fires.
        /// </summary>
        public void BundleSetAvailable(string packname, bool force = false)
        {
            var pack = PopupAllShop_PackageTab.GetBundlePack(packname);
            if (pack == null)
            {
                return;
            }
            
            var item = BundleGetData(packname);
            if (!force)
            {
                if (item.State != BundleItemData.eBundleState.NOT_AVAILABLE)
                {
                    return;    
                }
            }
            
            mData.BundleData[packname].State = BundleItemData.eBundleState.CAN_ACTIVE;
            // Both branches leave one purchase; only packs other than the daily boost pack also
            // clear IsViewed, so their notice shows.
            if (packname == PopupAllShop_PackageTab.DailyBoostPack)
            {
                mData.BundleData[packname].TimeRemain = 1;
            }
            else
            {
                mData.BundleData[packname].TimeRemain = 1;
                mData.BundleData[packname].IsViewed = false;
            }
            
            if (SingletonMono<TimeServer>.instance.IsServerTime)
            {
                BundleTryTrigger(packname, pack.HourLimit);
            }
            else if (EventOnIAPBundleUpdated != null)
            {
                EventOnIAPBundleUpdated(packname);
            }
        }


        /// <summary>
        /// Moves a CAN_ACTIVE offer to ACTIVATED and returns true; any other state returns false
        /// with nothing changed. Daily boost and Noel packs expire at the last tick of the current
        /// UTC day, others hour hours from now on the device UTC clock: activation at 10:00 with
        /// hour 24 expires at 10:00 the next day.
        /// </summary>
        public bool BundleTryTrigger(string packname, int hour)
        {
            var item = BundleGetData(packname);
            if (item.State != BundleItemData.eBundleState.CAN_ACTIVE)
            {
                return false;
            }
            item.State = BundleItemData.eBundleState.ACTIVATED;
            if (packname == PopupAllShop_PackageTab.DailyBoostPack || packname == PopupAllShop_PackageTab.NoelPack)
            {
                item.TimeExpired = DateTime.UtcNow.Date.AddDays(1).AddTicks(-1).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                item.TimeExpired = DateTime.UtcNow.AddHours(hour).ToString(CultureInfo.InvariantCulture);
            }
            if (EventOnIAPBundleUpdated != null)
            {
                EventOnIAPBundleUpdated(packname);
            }

            // CRShowBundlePopup starts only beyond stage level 5.
            if (Singleton<StagesManager>.instance.GetCurrentLevel() > 5)
            {
                StartCoroutine(CRShowBundlePopup(packname));
            }
            return true;
        }

        private IEnumerator CRShowBundlePopup(string packname)
        {
            yield return new WaitForSeconds(10);

            yield return new WaitUntil(() => SingletonMono<PopUpManager>.instance.GetCurrentPopup() == null);
            Debug.LogError("TODO");
        }

        /// <summary>
        /// Returns the saved entry for a pack, adding a default one (NOT_AVAILABLE, one purchase
        /// left, viewed) for a new name, so callers can then index BundleData directly.
        /// </summary>
        public BundleItemData BundleGetData(string packname)
        {
            if (string.IsNullOrEmpty(packname))
            {
                Debug.LogError("BundleGetData");
            }
            if (!mData.BundleData.ContainsKey(packname))
            {
                mData.BundleData[packname] = new BundleItemData();
            }
            return mData.BundleData[packname];
        }

        /// <summary>
        /// Runs only with server time. The Noel pack is offered again after tutorial 13 during the
        /// December event, and the daily boost pack after tutorial 14; then every CAN_ACTIVE pack
        /// is activated. Changing entry values inside the foreach is allowed because BundleGetData
        /// finds the existing keys and adds none.
        /// </summary>
        public void BundleTryTriggerAll()
        {
            if (!SingletonMono<TimeServer>.instance.IsServerTime)
            {
                return;
            }
            var curDate = DateTime.UtcNow;
            if (SingletonMono<TutorialManager>.instance.IsCompleteTutorial(13) && CheckNoelEventAvailable())
            {
                BundleCheckDaily(PopupAllShop_PackageTab.NoelPack);
            }
            if (SingletonMono<TutorialManager>.instance.IsCompleteTutorial(14))
            {
                BundleCheckDaily(PopupAllShop_PackageTab.DailyBoostPack);
            }

            // The update event fires once after the loop even if no offer changed state.
            if (mData != null && mData.BundleData != null && mData.BundleData.Count > 0)
            {
                foreach (var d in mData.BundleData)
                {
                    if (d.Value.State != BundleItemData.eBundleState.CAN_ACTIVE)
                    {
                        continue;
                    }

                    var packinfo = PopupAllShop_PackageTab.GetBundlePack(d.Key);
                    if (packinfo != null)
                    {
                        BundleTryTrigger(d.Key, packinfo.HourLimit);   
                    }
                }
                if (EventOnIAPBundleUpdated != null)
                {
                    EventOnIAPBundleUpdated(string.Empty);
                }
            }
        }

        /// <summary>
        /// Re-offers a pack never offered, or one expired or bought whose expiry string is missing
        /// or falls on a different day of the month than today's UTC date. Example: bought with
        /// expiry on the 5th and checked on the 6th, it becomes available again.
        /// </summary>
        public void BundleCheckDaily(string packname)
        {
            var item = BundleGetData(packname);
            if (item.State == BundleItemData.eBundleState.NOT_AVAILABLE
                || ((item.State == BundleItemData.eBundleState.EXPIRED
                    || item.State == BundleItemData.eBundleState.BOUGHT) && (string.IsNullOrEmpty(item.TimeExpired) || DateTime.Parse(item.TimeExpired, CultureInfo.InvariantCulture).Day != DateTime.UtcNow.Day)))

            {
                BundleSetAvailable(packname, true);
            }
        }

        /// <summary>
        /// Counts CAN_ACTIVE as well as ACTIVATED offers, and reports none while server time is
        /// unknown.
        /// </summary>
        public bool IsAnyBundleAvaialbe()
        {
            if (!SingletonMono<TimeServer>.instance.IsServerTime)
            {
                return false;
            }
            foreach (var item in mData.BundleData.Values)
            {
                if (item.State == BundleItemData.eBundleState.ACTIVATED
                    || item.State == BundleItemData.eBundleState.CAN_ACTIVE)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Passing false skips the server-time check; missing data or an unknown name gives false.
        /// </summary>
        public bool IsBundleAvaialbe(string bundleName, bool internetRequire = true)
        {
            if (internetRequire && !SingletonMono<TimeServer>.instance.IsServerTime)
            {
                return false;
            }

            if (mData == null || mData.BundleData == null || !mData.BundleData.ContainsKey(bundleName))
            {
                return false;
            }

            var state = mData.BundleData[bundleName].State;
            return state == BundleItemData.eBundleState.ACTIVATED || state == BundleItemData.eBundleState.CAN_ACTIVE;
        }

        /// <summary>
        /// True if any saved pack still has IsViewed false, whatever its state.
        /// </summary>
        public bool IsBundleNoticeAvailable()
        {
            foreach (var item in mData.BundleData.Values)
            {
                if (!item.IsViewed)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsBundleNoticeAvailable(string bundleName)
        {
            return !mData.BundleData[bundleName].IsViewed;
        }

        /// <summary>
        /// Marks a known pack viewed and raises the update event only when this changes the flag.
        /// </summary>
        public void ViewBundle(string bundleName)
        {
            if (bundleName == null || !mData.BundleData.ContainsKey(bundleName) || mData.BundleData[bundleName].IsViewed)
            {
                return;
            }
            mData.BundleData[bundleName].IsViewed = true;
            if (EventOnIAPBundleUpdated != null)
            {
                EventOnIAPBundleUpdated(bundleName);
            }
        }

        //--------- Booster
        public bool NerverPuschase
        {
            get { return mData.NerverPurchase; }
            set { mData.NerverPurchase = value; }
        }

        public int GetBoosterGoldLevel()
        {
            return mData.BoosterGoldUpgrade;
        }

        public int GetBoosterFairyLevel()
        {
            return mData.BoosterFairyUpgrade;
        }

        /// <summary>
        /// Each upgrade saves at once, so a purchased level is kept even if the app closes before
        /// the next autosave.
        /// </summary>
        public void UpgradeBooster(BoosterUpgradeTemplate.eBoosterType type)
        {
            switch (type)
            {
                case BoosterUpgradeTemplate.eBoosterType.Gold:
                    mData.BoosterGoldUpgrade++;
                    TriggerSave();
                    break;
                case BoosterUpgradeTemplate.eBoosterType.Fairy:
                    mData.BoosterFairyUpgrade++;
                    TriggerSave();
                    break;
            }
        }

        public int BoosterGoldAdsWatched
        {
            get { return mData.BoosterGoldAdsWatched; }
            set { mData.BoosterGoldAdsWatched = value; }
        }

        public int BoosterFairyAdsWatched {
            get { return mData.BoosterFairyAdsWatched; }
            set { mData.BoosterFairyAdsWatched = value; }
        }

        /// <summary>
        /// A chapter reward id is recorded on its first claim. A repeat claim returns false unless
        /// IsPermanentReward accepts its type; in that case the reward is granted again and the id
        /// is not added twice.
        /// </summary>
        public bool EarnMapProgresss(int id)
        {
            if (mData.MapProgressClaimed == null)
            {
                mData.MapProgressClaimed = new List<int>();
            }
            var config = Singleton<ConfigManager>.instance.mConfigChapterReward.GetConfig(id);
            if (mData.MapProgressClaimed.Contains(id))
            {
                if (!IsPermanentReward(config.RewardType))
                {
                    return false;
                }
            }
            else
            {
                mData.MapProgressClaimed.Add(id);    
            }

            EarnReward(config.RewardType, (BigInteger)config.RewardValue);
            return true;
        }

        public void UpdateOfflineDiamond(float seconds)
        {
            // Adds OfflineDiamondBonus per 8 hours, pro rata: a bonus of 3 over 4 hours (14400 s)
            // adds 1.5.
            mData.OfflineDiamond += OfflineDiamondBonus*(seconds/60f/60f/8f);
        }

        /// <summary>
        /// Pays out whole diamonds only and keeps the fraction: 1.5 returns 1 and leaves 0.5.
        /// </summary>
        public int EarnOfflineDiamond()
        {
            var amount = Mathf.FloorToInt(mData.OfflineDiamond);
            if(amount > 0) mData.OfflineDiamond -= amount;
            return amount;
        }

        /// <summary>
        /// The casino badge needs a free spin and tutorial 4; the gacha badge needs the daily free
        /// chest and tutorial 13.
        /// </summary>
        public void UpdateFreeNotice()
        {
            Singleton<NoticeManager>.instance.GetNotice(eNoticeLocation.BattleHud_Casino).Value = HasFreeCasino() && SingletonMono<TutorialManager>.instance.IsCompleteTutorial(4);
            Singleton<NoticeManager>.instance.GetNotice(eNoticeLocation.BattleHud_Gacha).Value = HasDailyFreeChest() && SingletonMono<TutorialManager>.instance.IsCompleteTutorial(13);
        }
    }

    /// <summary>
    /// Reward key strings that the switches in EarnReward and GetRewardText match on; Diamond is
    /// the key gem.
    /// </summary>
    public class GameRewardType
    {
        public const string GoldMultiplier = "gold_multiplier";
        public const string DamageBuff = "DamageBuff";
        public const string CritDamBuff = "CritDamBuff";
        public const string CritRateBuff = "CritRateBuff";
        public const string HpBuff = "HpBuff";
        public const string SkillDamBuff = "SkillDamBuff";
        public const string SkillTimeBuff = "SkillTimeBuff";
        public const string GoldBossBuff = "GoldBossBuff";
        public const string GoldEnemyBuff = "GoldEnemyBuff";
        public const string SpeedBuff = "SpeedBuff";
        public const string DiamondDropRateBuff = "DiamondDropRateBuff";
        public const string SplashDamBuff = "SplashDamBuff";
        public const string OfflineGoldBuff = "OfflineGoldBuff";
        public const string FairyRewardBuff = "FairyRewardBuff";
        public const string OfflineRawDiamondBuff = "OfflineRawDiamondBuff";
        public const string UnlockMermaid = "UnlockMermaid";
        public const string UnlockJack = "UnlockJack";
        public const string UnlockCat = "UnlockCat";
        public const string UnlockAlad = "UnlockAlad";
        public const string UnlockAutoTap = "UnlockAutoTap";
        public const string UnlockGoldBooster = "UnlockGoldBooster";
        public const string BeastPiece = "BeastPiece";
        public const string MermaidPiece = "MermaidPiece";
        public const string JackPiece = "JackPiece";
        public const string CatPiece = "CatPiece";
        public const string AladPiece = "AladPiece";
        public const string CommonEquip = "CommonEquip";
        public const string RareEquip = "RareEquip";
        public const string EpicEquip = "EpicEquip";
        public const string LegendEquip = "LegendEquip";

        public const string WoodenChest = "WoodenChest";
        public const string GoldenChest = "GoldenChest";
        public const string LegendChest = "LegendChest";

        public const string Diamond = "gem";
    }

    [Serializable]
    public class BundleItemData
    {
        /// <summary>
        /// Offer states used by the bundle methods: NOT_AVAILABLE until offered, CAN_ACTIVE once
        /// offered, ACTIVATED once its expiry is set, then BOUGHT or EXPIRED. BundleCheckDaily can
        /// return the daily packs from those last two to CAN_ACTIVE.
        /// </summary>
        public enum eBundleState
        {
            NOT_AVAILABLE = 0,
            CAN_ACTIVE = 1,
            ACTIVATED = 2,
            BOUGHT = 3,
            EXPIRED = 4
        }
        public eBundleState State = eBundleState.NOT_AVAILABLE;
        /// <summary>
        /// Expiry as an invariant-culture date string, set by BundleTryTrigger.
        /// </summary>
        public string TimeExpired;
        public int TimeRemain = 1;
        /// <summary>
        /// A new entry starts as viewed, so it shows no notice until BundleSetAvailable clears the
        /// flag.
        /// </summary>
        public bool IsViewed = true;
    }

	/// <summary>
	/// Progress record stored per mode in GameData.ModeProgress; a new save holds one for mode 0 at
	/// level 1, wave 0.
	/// </summary>
	[Serializable]
	public class GameModeData
	{
		public int Level;
		public int Wave;
		public long StartTime;
		public int DataId;
		public bool Completed;
	}
}

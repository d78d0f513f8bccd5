/*
 * Drives stage progression for the normal game mode. It turns the chapter and map config for a
 * stage into enemy and boss id lists, and computes enemy and boss stats from config formulas. Once
 * per frame it advances waves and levels, triggers level-gated tutorials and spawns the periodic
 * drone. State is kept in pairs of "current" and "next" slots for the mode, the level info and the
 * prefab list. Load or ChangeStage fills the next slots, and Update promotes them. Map changes go
 * through the OnMapChanged event, whose handler starts a timed transition, and Update does nothing
 * else until that transition ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AFramework;
using Stickman.Config;
using Stickman.Game;
using Stickman.UI;

namespace Stickman.Manager
{
    /// <summary>
    /// Map data must be loaded, by Awake or by Load calling it, before any level info can be built.
    /// Update is not a Unity callback here: it takes the frame delta and must be called from
    /// outside every frame.
    /// </summary>
    public class StagesManager : Singleton<StagesManager>
    {
        /// <summary>
        /// Update and ChangeStage change Data.Level and Data.Wave in place, so whoever holds this
        /// object sees the progress.
        /// </summary>
        public class GameModeInfo
        {
            public GameModeType Type;
            public GameModeData Data;
        }

        /// <summary>
        /// Only GetLevelInfo builds these, and only for NORMAL. EnemyList and BossList hold enemy
        /// config ids at the same index as the names they came from, and a name with no config
        /// leaves 0 there. PrefabRequirement may hold duplicates, which UpdateDataCacheList
        /// removes.
        /// </summary>
        public class InfoStage
        {
            public string MapName;
            public int[] EnemyList;
            public int[] BossList;
            public eCharacterElement[] MiniBossElements;
            public List<string> PrefabRequirement;
            public int ChapterID;
        }

        public enum GameModeType
        {
            NORMAL,
            REPLAY_STORY,
            DUNGEON,

            COUNT
        };

        /// <summary>
        /// Tutorial ids passed to TutorialManager; Update triggers each one at most while it is
        /// incomplete and its level threshold is reached.
        /// </summary>
        private const int Tutorial_Casino = 4;
        private const int Tutorial_OpenChestGacha = 7;
        private const int Tutorial_SkillHero = 10;
        private const int Tutorial_FirstHalfDayChest = 13;
        private const int Tutorial_SpecialMilestone1 = 15;
        private const int Tutorial_SpecialMilestone2 = 16;

        private const string LeaderboardId = "LEADERBOARD_ID";

        /// <summary>
        /// Load sets mNextMode. Update moves it into mCurrentMode only while mCurrentMode is still
        /// null.
        /// </summary>
        private GameModeInfo mCurrentMode = null;
        private GameModeInfo mNextMode = null;
        /// <summary>
        /// Filled in Awake with one entry per map in the map config; a name not in the config
        /// throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, ConfigMapCharacterPosition> mPosList = null;//  Key: MapName

        /// <summary>
        /// mNextLevelInfo is the pending stage. Update makes it current and recomputes stats, and
        /// OnMapChangedCallback prefers it over the current one when choosing a map.
        /// </summary>
        private InfoStage mCurrentLevelInfo = null;
        private InfoStage mNextLevelInfo = null;

        /// <summary>
        /// Seconds of map transition during which Update only counts down.
        /// </summary>
        private const float TransitionTime = 1f;
        private const int LEVEL_CACHE_SESSION = 20;

        /// <summary>
        /// Stage number used to look up level info and read by the Stage_Level formula constant; -1
        /// until Load.
        /// </summary>
        public int mDifficultLevel = -1;
        /// <summary>
        /// A positive value means a transition is running; Update subtracts dt each frame until it
        /// is not positive.
        /// </summary>
        private float mInTransition = -1f;
        /// <summary>
        /// Set after leaving a boss fight, or when a save resumes on the boss wave. Waves then
        /// respawn without moving the wave counter, and no boss is spawned.
        /// </summary>
        private bool mRandomWave = false;
        /// <summary>
        /// Makes the next Update end the current wave whether or not WavesManager reports it
        /// finished.
        /// </summary>
        private bool mForceEndWave = false;

        /// <summary>
        /// Compared with the target map in OnMapChangedCallback so a transition starts only when
        /// the map really changes.
        /// </summary>
        private string mLastMapName = string.Empty;
        private bool mRequestChangeMapName = false;
        private bool mForceFightBoss = false;

        private bool mBossIsDead = false;

        private bool mGameStarted = false;

        /// <summary>
        /// The values from here down to the speeds are only written by UpdateLevelStat, for the
        /// current mDifficultLevel.
        /// </summary>
        private BigInteger mBossDamage;
        private BigInteger mEnemyDamage;

        private BigInteger mBossHp;
        private BigInteger mEnemyHp;

        private BigInteger mBossGold;
        private BigInteger mEnemyGold;

        private int mEnemyNum;

        private float mBossSpeed;
        private float mEnemySpeed;

        private ConfigMapData mMapData = null;
        private List<string> mCurrentPrefabList = new List<string>();
        private List<string> mNextPrefabList = new List<string>();

        /// <summary>
        /// Invoked without a null check; Awake subscribes OnMapChangedCallback, so it has a handler
        /// once Awake has run.
        /// </summary>
        public event CustomDelegate.void_None OnMapChanged;//Change Background
        public event CustomDelegate.void_None OnMapNameChanged;
        public event CustomDelegate.void_None OnBossAppeared;

        public event CustomDelegate.void_None OnWaveInfoChange;

        Dictionary<string, string[]> mMapIconDataMapping = null;

        /// <summary>
        /// Starts true so the first playable Update checks offline gold; OnApplicationFocus sets it
        /// again on regaining focus.
        /// </summary>
        bool mOnResume = true;
        bool mFirstTimePlaySound = true;
        /// <summary>
        /// Prefers the promoted mode and falls back to the pending one; false before any Load.
        /// </summary>
        public bool IsNormalMode()
        {
            if (mCurrentMode != null)
                return mCurrentMode.Type == GameModeType.NORMAL;
            else if (mNextMode != null)
                return mNextMode.Type == GameModeType.NORMAL;
            return false;
        }

        /// <summary>
        /// Same fallback as IsNormalMode; -1 before any Load.
        /// </summary>
        public int GetCurrentLevel()
        {
            if (mCurrentMode != null)
                return mCurrentMode.Data.Level;
            else if (mNextMode != null)
                return mNextMode.Data.Level;
            return -1;
        }

        public ConfigMapCharacterPosition GetMapPos(string mapName)
        {
            return mPosList[mapName];
        }

        /// <summary>
        /// mCurrentLevelInfo is null until Update has promoted the first pending level info.
        /// </summary>
        public int[] GetCurrentLevelEnemyList()
        {
            return mCurrentLevelInfo.EnemyList;
        }

        public int[] GetCurrentLevelBossList()
        {
            return mCurrentLevelInfo.BossList;
        }

        public void OnBossDead()
        {
            mBossIsDead = true;
        }

        public bool IsGameStarted() { return mGameStarted; }
        public BigInteger BossDamage { get { return mBossDamage; } }
        public BigInteger EnemyDamage { get { return mEnemyDamage; } }

        public BigInteger BossHp { get { return mBossHp; } }
        public BigInteger EnemyHp { get { return mEnemyHp; } }

        public BigInteger BossGold { get { return mBossGold; } }
        public BigInteger EnemyGold { get { return mEnemyGold; } }

        public int EnemyNum { get { return mEnemyNum; } }

        public float BossSpeed { get { return mBossSpeed; } }
        public float EnemySpeed { get { return mEnemySpeed; } }

        public string GetMapName() { return mLastMapName; }

        /// <summary>
        /// Loads the map config and each map's character position asset, keyed by map name.
        /// </summary>
        void Awake()
        {
            OnMapChanged += OnMapChangedCallback;
            mMapData = ResourceManager.Load<ConfigMapData>(GameDefaultConfig.ConfigMapDataPath);
            mPosList = new Dictionary<string, ConfigMapCharacterPosition>();
            for (int i = 0; i < mMapData.Data.Length; ++i)
            {
                MapData data = mMapData.Data[i];
                mPosList[data.Name] = ResourceManager.Load<ConfigMapCharacterPosition>(data.PositionDataPath);
            }
        }

        /// <summary>
        /// The stage comes from mode.Data.Level. The level info and prefab list are prepared here,
        /// and the mode only becomes current on the next Update.
        /// </summary>
        public void Load(GameModeInfo mode, int difficultLevel)
        {
            if (mMapData == null)
            {
                Awake();
            }
            mNextMode = mode;
            mDifficultLevel = mode.Data.Level;
            mNextLevelInfo = GetLevelInfo(mode.Type, mDifficultLevel);

            UpdateDataCacheList(mDifficultLevel);
            // startLoading is false, so this only hands the bundle list to the loading state
            // already running instead of starting a new one.
            RequestLoadData(mNextLevelInfo.MapName, mNextPrefabList, false);

            // The freshly built list becomes current and a new empty list is made for the next
            // prefetch, so the two never share one object.
            mCurrentPrefabList.Clear();
            mCurrentPrefabList = mNextPrefabList;
            mNextPrefabList = new List<string>();

            // A save that stopped on the last wave, 9 of 10, resumes in random-wave mode instead
            // of forcing the boss at once.
            if (mode.Type == GameModeType.NORMAL && mode.Data.Wave == GetLevelLenth() - 1)
            {
                mRandomWave = true;
            }

            // Forces the first Update after promotion to end the wave at once. That Update then
            // promotes mNextLevelInfo and starts a wave with the new stats.
            mForceEndWave = true;
            UpdateLevelStat();

            FairyPrefab = ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/Common/Drone/Drone.prefab");

            // From stage 25 and 35 the named shop packs are switched off.
            if (GetCurrentLevel() >= 25)
                SingletonMono<GameDataManager>.instance.BundleSetAvailable(PopupAllShop_PackageTab.FingerPack, false);

            if (GetCurrentLevel() >= 35)
                SingletonMono<GameDataManager>.instance.BundleSetAvailable(PopupAllShop_PackageTab.GoldenPack, false);

            Singleton<AchievementManager>.instance.AchievementSet(AchievementType.HighestStage, GetCurrentLevel());
            Singleton<GooglePlayServiceManager>.instance.ReportScore(LeaderboardId, GetCurrentLevel());

            // Positions heroes on the pending map, since mNextLevelInfo has not yet been promoted.
            var mapName = mNextLevelInfo != null ? mNextLevelInfo.MapName : mCurrentLevelInfo.MapName;
            Singleton<HeroesManager>.instance.SetPosition(mPosList[mapName].Hero);
        }

        /// <summary>
        /// Builds the bundle request. The common enemy bundle gets the given prefab paths, and the
        /// map's own bundle gets its graphic path.
        /// </summary>
        private void RequestLoadData(string nextmap, List<string> enemylist, bool startLoading = true)
        {
            Dictionary<string, string[]> childBundle = new Dictionary<string, string[]>();
            childBundle[GameDefaultConfig.AssetBundles_Common_Enemy] = enemylist.ToArray();

            MapData data = mMapData.FindMap(nextmap);
            childBundle[data.BundleName] = new string[] { data.GraphicDataPath };

            // With a full load, the common enemy bundle and every map bundle are listed for
            // unloading before the child bundles load.
            if (startLoading)
            {
                List<string> unloadBundles = new List<string>();
                unloadBundles.Add(GameDefaultConfig.AssetBundles_Common_Enemy);
                for (int i = 0; i < mMapData.Data.Length; ++i)
                {
                    unloadBundles.Add(mMapData.Data[i].BundleName);
                }
                SingletonMono<LoadingState>.instance.StartLoadingState(unloadBundles.ToArray(), null, childBundle);
            }
            else
            {
                SingletonMono<LoadingState>.instance.ForceUpdateCustomList(childBundle);
            }
            // Makes the next Update raise OnMapChanged and OnWaveInfoChange once the load request
            // is in place.
            mOnResumeFromLoading = true;
        }

        bool mOnResumeFromLoading = false;
        /// <summary>
        /// Runs in a fixed order. It first handles post-load events and the first music track. Then
        /// it counts down any transition and returns early, runs the resume checks and promotes a
        /// pending mode. Last come tutorials, the drone timer and wave progression.
        /// </summary>
        public void Update(float dt)
        {
            if (mOnResumeFromLoading)
            {
                mOnResumeFromLoading = false;
                OnMapChanged();
                if (OnWaveInfoChange != null)
                    OnWaveInfoChange();
            }

            if (mFirstTimePlaySound)
            {
                mFirstTimePlaySound = false;
                SingletonMono<SoundManager>.instance.PlayMusic(GameDefaultConfig.Sound_Music_Normal[UnityEngine.Random.Range(0, GameDefaultConfig.Sound_Music_Normal.Length)]);
            }

            // While a transition runs, the rest of Update is skipped. On its first frame the
            // map-name event fires and the game counts as started. With TransitionTime 1 and dt
            // 0.016, this lasts about 63 frames.
            if (mInTransition > 0f)
            {
                if (mRequestChangeMapName)
                {
                    mGameStarted = true;
                    mRequestChangeMapName = false;
                    if (OnMapNameChanged != null)
                        OnMapNameChanged();
                }

                mInTransition -= dt;
                return;
            }

            if (mOnResume)
            {
                mOnResume = false;
                // Offline gold and bundle triggers are checked only when there is internet;
                // otherwise the resume is used up without them.
                if (Utility.HasInternet())
                {
                    SingletonMono<OfflineGold>.instance.CheckOfflineGold();
                    SingletonMono<GameDataManager>.instance.BundleTryTriggerAll();
                }

            }


            // While a current mode exists, a pending next mode stops the rest of Update each frame
            // and is not promoted.
            if (mNextMode != null)
            {
                if (mCurrentMode != null)
                    return;

                mCurrentMode = mNextMode;
                mNextMode = null;
            }

            if (mCurrentMode != null)
            {
                // During a tutorial, waves only advance when a forced end is pending.
                if (SingletonMono<TutorialManager>.instance.OnTutorial && !mForceEndWave)
                    return;

                if (!SingletonMono<TutorialManager>.instance.OnTutorial)
                {
                    // From stage 9, the first callback makes sure the half-day chest count is at
                    // least 1. A count of 0 gets 1 added, and a count of -2 gets 3 added.
                    if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(Tutorial_FirstHalfDayChest) && GetCurrentLevel() >= 9)
                    {
                        SingletonMono<TutorialManager>.instance.TriggerTutorial(Tutorial_FirstHalfDayChest, delegate ()
                        {
                            if (SingletonMono<GameDataManager>.instance.GetFreeChest(0) <= 0)
                            {
                                SingletonMono<GameDataManager>.instance.AddFreeChest(0, 1 - SingletonMono<GameDataManager>.instance.GetFreeChest(0));//0 is halfday chest
                            }
                        }, delegate ()
                        {
                            if (GameDataManager.CheckNoelEventAvailable())
                                SingletonMono<GameDataManager>.instance.BundleCheckDaily(PopupAllShop_PackageTab.NoelPack);
                        });
                    }

                    // The casino tutorial waits while the enhance-reward ads popup is on top.
                    if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(Tutorial_Casino) && GetCurrentLevel() >= 5 && SingletonMono<GameDataManager>.instance.HasFreeCasino())
                    {
                        if (SingletonMono<PopUpManager>.instance.GetCurrentPopup() == null || SingletonMono<PopUpManager>.instance.GetCurrentPopup().GetComponent<PopupEnhanceRewardAds>() == null)
                        {
                            SingletonMono<TutorialManager>.instance.TriggerTutorial(Tutorial_Casino);
                        }
                    }

                    // The gacha tutorial waits while the shop gacha tab or the open-chest popup is
                    // showing.
                    if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(Tutorial_OpenChestGacha) && GetCurrentLevel() >= 25)
                    {
                        if (SingletonMono<PopUpManager>.instance.GetCurrentPopup() == null || (SingletonMono<PopUpManager>.instance.GetCurrentPopup().GetComponent<PopupAllShop_GachaTab>() == null && SingletonMono<PopUpManager>.instance.GetCurrentPopup().GetComponent<PopupOpenChest>() == null))
                        {
                            SingletonMono<TutorialManager>.instance.TriggerTutorial(Tutorial_OpenChestGacha, delegate ()
                            {
                                SingletonMono<PopUpManager>.instance.PushPopup("PopupHeroInfo");
                            });
                        }
                    }

                    // The callback tops gold up to the skill price when short. With a price of 500
                    // and 320 gold, it adds 180.
                    if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(Tutorial_SkillHero) && GetCurrentLevel() >= 31)
                    {
                        SingletonMono<TutorialManager>.instance.TriggerTutorial(Tutorial_SkillHero, delegate ()
                        {
                            SingletonMono<PopUpManager>.instance.PushPopup("PopupHeroInfo");
                            HeroLogic hero = Singleton<HeroesManager>.instance.GetHero(0);
                            var price = (hero.CharacterStat as global::Stickman.Game.HeroStat).GetCurrentSkillPrice();
                            bool IsEnoughtGold = SingletonMono<GameDataManager>.instance.GetCurrentGold() >= price;
                            if (!IsEnoughtGold)
                            {
                                SingletonMono<GameDataManager>.instance.AddGold(price - SingletonMono<GameDataManager>.instance.GetCurrentGold());//MIn gold enought to skill boi
                            }
                        });
                    }

                    // The milestone tutorials also switch off the matching shop pack, like the
                    // thresholds in Load.
                    if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(Tutorial_SpecialMilestone1) && GetCurrentLevel() >= 21)
                    {
                        SingletonMono<TutorialManager>.instance.TriggerTutorial(Tutorial_SpecialMilestone1);
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable(PopupAllShop_PackageTab.FingerPack, false);
                    }

                    if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(Tutorial_SpecialMilestone2) && GetCurrentLevel() >= 41)
                    {
                        SingletonMono<TutorialManager>.instance.TriggerTutorial(Tutorial_SpecialMilestone2);
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable(PopupAllShop_PackageTab.GoldenPack, false);
                    }

                    // On first sight the timer starts at 57, so the first drone appears about 3
                    // seconds later and then one every 60 seconds. Only frames that reach this
                    // point, outside tutorials and transitions, count.
                    if (mCurrentMode.Data.Level >= 12)
                    {
                        if (!SingletonMono<GameDataManager>.instance.HaveSeenFairy)
                        {
                            SingletonMono<GameDataManager>.instance.HaveSeenFairy = true;
                            fFairyTime = 57;
                        }
                        fFairyTime += dt;
                        if (fFairyTime >= 60)
                        {
                            fFairyTime = 0;
                            if (FairyPrefab != null)
                            {
                                GameObject.Instantiate(FairyPrefab);
                            }
                        }
                    }
                }

                // Handles a wave end, either reported by WavesManager or forced by a flag.
                if (Singleton<WavesManager>.instance.IsWaveFinished() || mForceEndWave)
                {
                    mBossIsDead = false;
                    if (mCurrentLevelInfo != null)
                    {
                        if (mForceEndWave)
                        {
                            Singleton<WavesManager>.instance.ForceEndWave();
                        }

                        // A level counts as complete only when the boss wave, 9, ends on its own,
                        // with no forced end and no random mode.
                        if (!mForceEndWave && !mRandomWave && mCurrentMode.Data.Wave == (GetLevelLenth() - 1))
                        {
                            // Data.Level always advances, but mDifficultLevel and the next level
                            // info are only updated for NORMAL.
                            ++mCurrentMode.Data.Level;
                            SingletonMono<SoundManager>.instance.PlayMusic(GameDefaultConfig.Sound_Music_Normal[UnityEngine.Random.Range(0, GameDefaultConfig.Sound_Music_Normal.Length)]);
                            Singleton<AchievementManager>.instance.AchievementSet(AchievementType.HighestStage, GetCurrentLevel());
                            Singleton<GooglePlayServiceManager>.instance.ReportScore(LeaderboardId, GetCurrentLevel());

                            mCurrentMode.Data.Wave = 0;
                            if (mCurrentMode.Type == GameModeType.NORMAL)
                            {
                                ++mDifficultLevel;
                                mNextLevelInfo = GetLevelInfo(mCurrentMode.Type, mDifficultLevel);
                                // A chapter change reloads bundles behind a loading screen. Within
                                // the same chapter, only OnMapChanged fires to refresh the
                                // background.
                                if (mNextLevelInfo.ChapterID != mCurrentLevelInfo.ChapterID)
                                {
                                    UpdateDataCacheList(mDifficultLevel);
                                    RequestLoadData(mNextLevelInfo.MapName, mNextPrefabList);

                                    mCurrentPrefabList.Clear();
                                    mCurrentPrefabList = mNextPrefabList;
                                    mNextPrefabList = new List<string>();
                                }
                                else
                                {
                                    OnMapChanged();
                                }
                                Singleton<HeroesManager>.instance.BuyNextHero(new object[] { mDifficultLevel }, false);
                            }
                            else if (mCurrentMode.Type == GameModeType.REPLAY_STORY)
                            {
                                Debug.LogError("Need Implement");
                                OnMapChanged();
                            }
                            else if (mCurrentMode.Type == GameModeType.DUNGEON)
                            {
                                Debug.LogError("Need Implement");
                                OnMapChanged();
                            }
                            else
                            {
                                Debug.LogError("Need Implement");
                                OnMapChanged();
                            }
                        }
                        else
                        {
                            // In ordinary progress the wave counter goes up. Reaching wave 9
                            // raises OnBossAppeared, starts a transition and forces an end, then
                            // returns without spawning. After the transition, the forced path
                            // skips the increment and SpawnNextWave spawns the boss.
                            if (!mRandomWave && !mForceEndWave)
                            {
                                ++mCurrentMode.Data.Wave;
                                if (mCurrentMode.Data.Wave == GetBossWaveId())
                                {
                                    if (OnBossAppeared != null)
                                    {
                                        OnBossAppeared();
                                    }
                                    mInTransition = TransitionTime;
                                    mForceEndWave = true;
                                    return;
                                }
                            }

                            SpawnNextWave();
                        }
                        // Force flags are cleared only after a spawn or a level change has been
                        // handled.
                        mForceEndWave = false;
                        mForceFightBoss = false;
                    }

                    // Promoting pending level info forces another wave end. The next frame then
                    // spawns wave 0 with the stats recomputed here.
                    if (mNextLevelInfo != null)
                    {
                        mForceEndWave = true;
                        mCurrentLevelInfo = mNextLevelInfo;
                        mNextLevelInfo = null;

                        UpdateLevelStat();
                    }
                    else
                    {
                        if (OnWaveInfoChange != null)
                            OnWaveInfoChange();
                    }
                }
            }
        }

        /// <summary>
        /// Builds stage info only for NORMAL and returns null for other types. Enemy names have
        /// leading spaces trimmed before lookup. Main-boss stages use the map's whole boss list,
        /// while other stages use one mini boss picked by stage number.
        /// </summary>
        private InfoStage GetLevelInfo(GameModeType type, int level)
        {
            if (type == GameModeType.NORMAL)
            {
                var ret = new InfoStage();
                ret.PrefabRequirement = new List<string>();

                var chapterData = Singleton<ConfigManager>.instance.mConfigChapterReward.GetConfigByStage(level);
                ret.MiniBossElements = chapterData.MiniBossElement;
                ret.MapName = chapterData.ChapterLand;
                ret.ChapterID = chapterData.Chapter;

                MapData mapData = mMapData.FindMap(ret.MapName);

                var monsterList = mapData.EnemyList;
                ret.EnemyList = new int[monsterList.Length];
                for (int i = 0; i < monsterList.Length; ++i)
                {
                    CharacterInfo character = Singleton<ConfigManager>.instance.mConfigEnemies.GetConfigByName(monsterList[i].TrimStart());
                    if (character != null)
                    {
                        ret.EnemyList[i] = character.id;
                        ret.PrefabRequirement.Add(character.PrefabPath);
                    }
                    else
                    {
                        Debug.LogError("Could not parse enemy name: " + monsterList[i]);
                    }
                }

                var bossList = chapterData.IsMainBossStage(level) ? mapData.BossList : new string[] { GetUnchangeRandomMiniBoss(level, mapData.MiniBossList) };
                ret.BossList = new int[bossList.Length];
                for (int i = 0; i < bossList.Length; ++i)
                {
                    CharacterInfo character = Singleton<ConfigManager>.instance.mConfigEnemies.GetConfigByName(bossList[i].TrimStart());
                    if (character != null)
                    {
                        ret.BossList[i] = character.id;
                        ret.PrefabRequirement.Add(character.PrefabPath);
                    }
                    else
                    {
                        Debug.LogError("Could not parse enemy name: " + bossList[i]);
                    }
                }

                return ret;
            }
            else
            {
                Debug.LogError("Need Implement");
                return null;
            }
        }

        /// <summary>
        /// Every level has 10 waves, numbered 0 to 9, and wave 9 is the boss wave.
        /// </summary>
        public int GetLevelLenth() { return 10; }

        /// <summary>
        /// Needs either a current or a pending mode; with neither it throws NullReferenceException.
        /// </summary>
        public int GetCurrentWave()
        {
            return mCurrentMode != null ? mCurrentMode.Data.Wave : mNextMode.Data.Wave;
        }

        private int GetBossWaveId()
        {
            return GetLevelLenth() - 1;
        }

        /// <summary>
        /// False until a current level info exists.
        /// </summary>
        private bool IsBossWave(int waveId)
        {
            return mCurrentLevelInfo != null && waveId == (GetLevelLenth() - 1);
        }

        public bool IsBossWave()
        {
            return !IsRandomWave() && IsBossWave(mCurrentMode != null ? mCurrentMode.Data.Wave : mNextMode.Data.Wave);
        }

        public bool IsRandomWave() { return mRandomWave; }

        /// <summary>
        /// Reads config row -1 and evaluates each stat formula. Stage_Level is read from
        /// mDifficultLevel when evaluated. EN_HP, EN_REWARD and WAVE_EN become constants only after
        /// their own values are computed, so only the formulas evaluated after each one can refer
        /// to it.
        /// </summary>
        private void UpdateLevelStat()
        {
            ConfigLevelNormalModeData data = Singleton<ConfigManager>.instance.mConfigLevelNormalMode.GetConfig(-1);
            B83.ExpressionParserBigInteger.ExpressionParser parser = new B83.ExpressionParserBigInteger.ExpressionParser();

            List<FormularArrayData> funcList = Singleton<ConfigManager>.instance.mFormularArray.GetConfigList();
            for (int i = 0; i < funcList.Count; ++i)
            {
                FormularArrayData formular = funcList[i];
                // Each formula array becomes a function named FormularArray plus its name. It
                // returns the entry at its first argument truncated to int, mod 10, so 23 gives
                // index 3.
                parser.AddFunc("FormularArray" + formular.name, (BigInteger[] p) =>
                {
                    return (BigInteger)formular.data[(int)p[0].ToFloat() % 10];
                });
            }

            parser.AddConst("Stage_Level", () =>
            {
                return (BigInteger)Singleton<StagesManager>.instance.mDifficultLevel;
            });
            mEnemyDamage = parser.EvaluateExpression(data.EN_DMG).Value;
            mEnemyHp = parser.EvaluateExpression(data.EN_HP).Value;
            parser.AddConst("EN_HP", () =>
            {
                return mEnemyHp;
            });
            mEnemyGold = parser.EvaluateExpression(data.EN_REWARD).Value;
            parser.AddConst("EN_REWARD", () =>
            {
                return mEnemyGold;
            });
            // The enemy count is truncated to int through a float.
            mEnemyNum = (int)parser.EvaluateExpression(data.WAVE_EN).Value.ToFloat();
            parser.AddConst("WAVE_EN", () =>
            {
                return (BigInteger)mEnemyNum;
            });

            mBossDamage = parser.EvaluateExpression(data.BOSS_DMG).Value;
            mBossHp = parser.EvaluateExpression(data.BOSS_HP).Value;
            mBossGold = parser.EvaluateExpression(data.BOSS_REWARD).Value;
            mEnemySpeed = data.EN_SPD;
            mBossSpeed = data.BOSS_SPD;
        }

        public void ForceCallOnWaveInfoChange()
        {
            if (OnWaveInfoChange != null)
                OnWaveInfoChange();
        }

        /// <summary>
        /// Spawns a boss wave only on wave 9 outside random mode; mForceFightBoss is passed along
        /// to WavesManager.
        /// </summary>
        public void SpawnNextWave()
        {
            Singleton<WavesManager>.instance.SpawnWave(!mRandomWave && IsBossWave(mCurrentMode.Data.Wave), mForceFightBoss);
        }

        /// <summary>
        /// Does nothing once the boss is dead. Otherwise it switches to random waves and forces a
        /// wave end, then revives the leader and tracks a fail event, with leader level 1 if there
        /// is no leader hero.
        /// </summary>
        public void OnLeaveBossButton()
        {
            if (mBossIsDead)
                return;

            BossAttackStage = false;
            mRandomWave = true;
            mForceEndWave = true;
            Singleton<HeroesManager>.instance.ReviveLeader();

            var hero = Singleton<HeroesManager>.instance.GetHero(Singleton<HeroesManager>.instance.LeaderId);

            int heroLv = 1;
            if (hero != null)
                heroLv = hero.CharacterStat.Level;

            var paramDict = new Dictionary<string, object>();
            paramDict["Map_Level"] = Singleton<StagesManager>.instance.GetCurrentLevel().ToString();
            paramDict["Leader"] = Singleton<HeroesManager>.instance.LeaderId;
            paramDict["Leader_Lv"] = heroLv;
            paramDict["Total_Lv"] = Singleton<HeroesManager>.instance.GetTotalHeroLevel();
            paramDict["Gold"] = SingletonMono<GameDataManager>.instance.GetCurrentGold();
            paramDict["Diamond"] = SingletonMono<GameDataManager>.instance.GetCurrentDiamond();

            SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.FAIL_MAP.ToString(), paramDict);
        }

        /// <summary>
        /// With the wave still at 9, the forced path in the next Update spawns the boss wave
        /// without moving the counter.
        /// </summary>
        public void OnFightBossButton()
        {
            mRandomWave = false;
            mForceEndWave = true;
            mForceFightBoss = true;
        }

        /// <summary>
        /// Targets the pending map if there is one. A new map starts the transition, requests the
        /// name event and repositions the heroes. The background change and reward check run every
        /// time.
        /// </summary>
        private void OnMapChangedCallback()
        {
            string target = mNextLevelInfo != null ? mNextLevelInfo.MapName : mCurrentLevelInfo.MapName;

            if (target != mLastMapName)
            {
                mLastMapName = target;
                mInTransition = TransitionTime;
                mRequestChangeMapName = true;

                Singleton<HeroesManager>.instance.SetPosition(mPosList[mLastMapName].Hero);
            }

            SingletonMono<BackgroundManager>.instance.ChangeBackground(mMapData.FindMap(mLastMapName).GraphicDataPath, mDifficultLevel);
            PopupMapProcess.TryEarnReward(true);
        }

        /// <summary>
        /// Needs a promoted current mode. It jumps to stage num at wave 0 and always reloads
        /// bundles behind a loading screen. OnMapChanged then finds the new map through
        /// mNextLevelInfo.
        /// </summary>
        public void ChangeStage(int num)
        {
            mForceEndWave = true;
            mDifficultLevel = num;
            mCurrentMode.Data.Level = mDifficultLevel;

            mCurrentMode.Data.Wave = 0;
            mNextLevelInfo = GetLevelInfo(mCurrentMode.Type, mDifficultLevel);

            UpdateDataCacheList(mDifficultLevel);
            RequestLoadData(mNextLevelInfo.MapName, mNextPrefabList);

            mCurrentPrefabList.Clear();
            mCurrentPrefabList = mNextPrefabList;
            mNextPrefabList = new List<string>();

            Singleton<HeroesManager>.instance.BuyNextHero(new object[] { mDifficultLevel }, false);
            OnMapChanged();

            Singleton<AchievementManager>.instance.AchievementSet(AchievementType.HighestStage, GetCurrentLevel());
            Singleton<GooglePlayServiceManager>.instance.ReportScore(LeaderboardId, GetCurrentLevel());
        }

        /// <summary>
        /// Appends the level's prefab paths to mNextPrefabList, skipping ones already there;
        /// callers then swap it into mCurrentPrefabList.
        /// </summary>
        private void UpdateDataCacheList(int level)
        {
            InfoStage nextStage = GetLevelInfo(GameModeType.NORMAL, level);
            foreach (string enemy in nextStage.PrefabRequirement)
            {
                if (!mNextPrefabList.Contains(enemy))
                {
                    mNextPrefabList.Add(enemy);
                }
            }
        }

        bool bInBossAttackStage = false;
        public bool BossAttackStage
        {
            get { return bInBossAttackStage; }
            set
            {
                bInBossAttackStage = value;
                Debug.LogError("TODO");
            }
        }

        /// <summary>
        /// Only regaining focus matters; the resume checks run on the next playable Update.
        /// </summary>
        public void OnApplicationFocus(bool focusStatus)
        {
            if (focusStatus)
            {
                mOnResume = true;
            }
        }

        GameObject FairyPrefab;
        float fFairyTime = 0;

        /// <summary>
        /// Picks the same boss for the same stage each time. Stage 23 with 4 bosses gives index 3,
        /// and an empty array throws DivideByZeroException.
        /// </summary>
        public string GetUnchangeRandomMiniBoss(int currentLevel, string[] bossList)
        {
            return bossList[currentLevel % bossList.Length];
        }

        /// <summary>
        /// Same stage-modulo pick as GetUnchangeRandomMiniBoss, so both stay in step when given
        /// arrays of equal length.
        /// </summary>
        public eCharacterElement GetUnchangeRandomMiniBossElement(int currentLevel, eCharacterElement[] elementList)
        {
            return elementList[currentLevel % elementList.Length];
        }
    }
}

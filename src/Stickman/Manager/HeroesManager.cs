/*
 * Keeps the player's saved hero stats (mData) and the live HeroLogic objects built from them,
 * keyed by hero id in mHeroes. SetData or ForceUseCloudData must give mData a non-null
 * HeroDataList before Init runs. Init makes sure entries for ids 0 and 5 exist, picks a leader,
 * and creates prefabs for unlocked heroes. It then builds a hidden queue of locked heroes and
 * unlocks those the player can already afford. BuyHero and BuyNextHero move heroes from that queue
 * into mHeroes and the save list, while the query methods read mHeroes for targeting, revives, DPS
 * and achievement totals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AFramework;
using Stickman.Game;
using Stickman.Config;

namespace Stickman.Manager
{
    public class HeroesManager : Singleton<HeroesManager>, ISaveData
    {
        /// <summary>
        /// Number of configured heroes, set by Init; it caps how many locked heroes InitBuyNextList
        /// queues.
        /// </summary>
        private int mNumHero;
        private Dictionary<int, HeroLogic> mHeroes = new Dictionary<int, HeroLogic>();
        /// <summary>
        /// Locked heroes that are already created but kept inactive, in config order. It stays null
        /// until InitBuyNextList runs, and that method fills it only once.
        /// </summary>
        private List<HeroLogic> mNextHero2Unlock;
        private int mCurrentLeaderHeroID;
        /// <summary>
        /// Indexed by hero id, not by UI slot: UpdateHeroPos gives entry i to the hero whose key is
        /// i.
        /// </summary>
        private Vector3[] mPositionList;
        [Serializable]
        public class HeroData
        {
            /// <summary>
            /// Serialized list with at most one entry per hero id; an EvolutionLevel below zero
            /// marks a locked hero that Init does not create.
            /// </summary>
            public List<HeroStat> HeroDataList;
            public int SAVE_VERSION = 1;
        }

        private HeroData mData = new HeroData();

        public HeroesManager() { }

        /// <summary>
        /// hero_id = key, hero = value
        /// </summary>
        public Dictionary<int, HeroLogic> Heroes { get { return mHeroes; } }

        public int MaxHero { get { return mNumHero; } }

        public int LeaderId { get { return mCurrentLeaderHeroID; } }

        #region callbacks
        public void Init()
        {
            mHeroes.Clear();

            mNumHero = Singleton<ConfigManager>.instance.mConfigHeroes.GetConfigHeroes().Count;

            int currentEvolutionLevel = 0;

            bool isNeedSetMarcus = false;
            // Runs once, for id 0 only, so hero 0 always has a saved entry and the list is never
            // empty when index 0 is read below.
            foreach(int heroId in new int[] { 0 })
            {
                if (mData.HeroDataList.Find(x => x.HeroID == heroId) == null)
                {
                    HeroStat newStat = new HeroStat();
                    newStat.HeroID = heroId;
                    mData.HeroDataList.Add(newStat);
                    isNeedSetMarcus = true;
                }
            }

            bool haveLeaderHero = false;
            foreach(HeroStat savedStat in mData.HeroDataList)
            {
                if (savedStat.IsLeader)
                {
                    haveLeaderHero = true;
                    break;
                }
            }

            // With no saved leader, the first entry becomes leader. If that entry is created in
            // the loop below, mCurrentLeaderHeroID is set again from charInfo.id.
            if (!haveLeaderHero)
            {
                mData.HeroDataList[0].IsLeader = true;
                mCurrentLeaderHeroID = mData.HeroDataList[0].HeroID;
            }

            // Id 5 is saved at evolution -1, so it is stored but skipped by the creation loop
            // until it is bought.
            if (!mData.HeroDataList.Exists(x => x.HeroID == 5))
            {
                HeroStat marcusStat = new HeroStat();
                marcusStat.HeroID = 5;
                marcusStat.EvolutionLevel = -1;
                mData.HeroDataList.Add(marcusStat);
            }


            int uiSlot = 0;
            foreach (HeroStat savedStat in mData.HeroDataList)
            {
                // Keeps the highest evolution level seen. It starts at 0, so locked -1 entries
                // never lower it; for levels 2, 0 and -1 it ends at 2, and the achievement below
                // receives 3.
                currentEvolutionLevel = savedStat.EvolutionLevel > currentEvolutionLevel ? savedStat.EvolutionLevel : currentEvolutionLevel;
                if (savedStat.EvolutionLevel < 0)
                {
                    continue;
                }
                CharacterInfo charInfo = Singleton<ConfigManager>.instance.mConfigHeroes.GetConfigHero(savedStat.HeroID);

                HeroLogic instanceHero = GameObject.Instantiate(ResourceManager.Load<GameObject>(GameDefaultConfig.AssetHeroPath
                    + charInfo.PrefabPath)).GetComponent<HeroLogic>();
                if (savedStat.IsLeader)
                {
                    mCurrentLeaderHeroID = charInfo.id;
                }

                // Id 5 always takes UI slot 5, and the other heroes take slots in list order. For
                // saved ids 0, 2, 5, 3 the slots are 0, 1, 5, 2.
                if(charInfo.id == 5)
                {
                    instanceHero.HeroUISlot = 5;
                }
                else
                {
                    instanceHero.HeroUISlot = uiSlot++;
                }
                mHeroes[charInfo.id] = instanceHero;
                savedStat.InitEquipedItems();
                instanceHero.Init(charInfo, savedStat);
            }

            // When fewer heroes are unlocked than configured, the locked queue is built and
            // unlocked as far as the Level from GetModeData(0)[-1] allows.
            if (mHeroes.Count < mNumHero)
            {
                InitBuyNextList();
                BuyNextHero(new object[] { SingletonMono<GameDataManager>.instance.GetModeData(0)[-1].Level }, skipEvent:true);
            }

            // Runs only while StarterPack1Time is still the empty string and at least two heroes
            // are unlocked.
            if (mHeroes.Count >= 2 && SingletonMono<GameDataManager>.instance.StarterPack1Time == string.Empty)
            {
                SingletonMono<GameDataManager>.instance.StarterPack1Time = "-1";
            }

            AchievementManager.instance.AchievementSet(AchievementType.HeroLevel, HeroesManager.instance.GetTotalHeroLevel());
            AchievementManager.instance.AchievementSet(AchievementType.EvolutionLevel, (currentEvolutionLevel + 1));
            AchievementManager.instance.AchievementSet(AchievementType.TotalEvolution, HeroesManager.instance.GetAllHeroesEvolutionLevel());
        }

        #endregion

        #region repository methodsd

        /// <summary>
        /// Finds unlocked heroes only; ids that are unknown or still queued give null.
        /// </summary>
        public HeroLogic GetHero(int heroID)
        {
            return mHeroes.ContainsKey(heroID) ? mHeroes[heroID] : null;
        }

        public int GetTotalHeroLevel()
        {
            int returnVal = 0;
            foreach (KeyValuePair<int, HeroLogic> hero in mHeroes)
            {
                returnVal += hero.Value.CharacterStat.Level;
            }
            return returnVal;
        }

        /// <summary>
        /// Relies on each hero's own IsLeader flag rather than on mCurrentLeaderHeroID.
        /// </summary>
        public HeroLogic GetLeaderHero()
        {
            foreach (KeyValuePair<int, HeroLogic> hero in mHeroes)
            {
                if (hero.Value != null && hero.Value.IsLeader())
                    return hero.Value;
            }
            return null;
        }

        /// <summary>
        /// Unlike GetHero, this also searches the locked queue, so a created but not yet bought
        /// hero can be returned.
        /// </summary>
        public HeroLogic GetCreatedHero(int heroID)
        {
            return mHeroes.ContainsKey(heroID) ? mHeroes[heroID] : mNextHero2Unlock == null ? null : mNextHero2Unlock.Find(x => x.CharacterInfo.id == heroID);
        }

        public bool IsHeroUnlocked(int heroID)
        {
            return mHeroes.ContainsKey(heroID);
        }

        public void SetLeaderHero(int heroID)
        {
            // The old leader is looked up by mCurrentLeaderHeroID, so that id must be a key in
            // mHeroes or the indexer below throws.
            if (!mHeroes.ContainsKey(heroID) || heroID == mCurrentLeaderHeroID || heroID < 0)
                return;

            mHeroes[mCurrentLeaderHeroID].SetLeader(false);
            mCurrentLeaderHeroID = heroID;
            mHeroes[mCurrentLeaderHeroID].SetLeader(true);            
        }

        public void SetPosition(Vector3[] posList)
        {
            mPositionList = posList;
            UpdateHeroPos(true);
        }

        /// <summary>
        /// Heroes whose id is at or beyond the array length get no position. Without forcePos only
        /// mStandPos changes and the transform stays where it is.
        /// </summary>
        private void UpdateHeroPos(bool forcePos = false)
        {
            if (mPositionList == null)
                return;
            for (int i = 0; i < mPositionList.Length; ++i)
            {
                if (!mHeroes.ContainsKey(i))
                    continue;
                mHeroes[i].mStandPos = mPositionList[i];
                if (forcePos)
                    mHeroes[i].transform.position = mHeroes[i].mStandPos;
            }
        }

        /// <summary>
        /// No price check is made here. InitBuyNextList must have run first, and an id that is not
        /// in the queue changes nothing.
        /// </summary>
        public void BuyHero(int heroID)
        {
            HeroLogic hero = mNextHero2Unlock.Find(x => x.CharacterInfo.id == heroID);
            if (hero != null)
            {
                mHeroes[heroID] = hero;
                mData.HeroDataList.RemoveAll(x => x.HeroID == heroID);
                // Setting evolution to 0 is what makes the next Init treat this saved entry as
                // unlocked and create the hero.
                hero.CharacterStat.EvolutionLevel = 0;
                mData.HeroDataList.Add((HeroStat)hero.CharacterStat);
                hero.gameObject.SetActive(true);
                hero.UpdatePassiveSkill();
                hero.OnHeroUnlocked();
                mNextHero2Unlock.Remove(hero);
                UpdateHeroPos();
            }
        }

        /// <summary>
        /// agrs[0] must hold a boxed int. Only the head of the queue is tested, and the loop
        /// repeats after each unlock. With prices 10, 25, 40 and a value of 30, two heroes unlock
        /// and the loop stops at 40. A negative price is never unlocked here and blocks every hero
        /// queued after it.
        /// </summary>
        public void BuyNextHero(object[] agrs, bool skipEvent = false)
        {
            bool needLoop = false;
            do
            {
                needLoop = false;
                if (mNextHero2Unlock != null && mNextHero2Unlock.Count > 0 && mNextHero2Unlock[0].CharacterInfo.UnlockPrice >= 0 
                    && mNextHero2Unlock[0].CharacterInfo.UnlockPrice <= (int)agrs[0])
                {
                    HeroLogic hero = mNextHero2Unlock[0];
                    mHeroes[hero.CharacterInfo.id] = hero;
                    // As in BuyHero: a saved locked entry (id 5 at -1) is replaced by the hero's
                    // own stat at evolution level 0.
                    mData.HeroDataList.RemoveAll(x => x.HeroID == hero.CharacterInfo.id);
                    hero.CharacterStat.EvolutionLevel = 0;
                    mData.HeroDataList.Add((HeroStat)hero.CharacterStat);
                    hero.gameObject.SetActive(true);
                    Debug.LogError("TODO");
                    hero.OnHeroUnlocked();

                    mNextHero2Unlock.Remove(hero);
                    UpdateHeroPos();

                    // Saves after each unlock, so heroes already bought stay saved even if the
                    // loop is cut short.
                    SingletonMono<GameDataManager>.instance.TriggerSave();
                    needLoop = true;
                }
            }
            while (needLoop);
        }

        /// <summary>
        /// Slots continue from the unlocked count, and the loop breaks once a slot reaches
        /// mNumHero. With 6 configured heroes and 2 unlocked, at most four heroes are queued, in
        /// slots 2 to 5. Negative config ids are skipped.
        /// </summary>
        private void InitBuyNextList()
        {
            if (mNextHero2Unlock != null)
                return;
            mNextHero2Unlock = new List<HeroLogic>();

            int uiSlot = mHeroes.Count;
            List<CharacterInfo> characterList = Singleton<ConfigManager>.instance.mConfigHeroes.GetConfigHeroes();
            foreach(CharacterInfo heroInfo in characterList)
            {
                if (mHeroes.ContainsKey(heroInfo.id) || heroInfo.id < 0)
                    continue;

                HeroLogic instanceHero = GameObject.Instantiate(ResourceManager.Load<GameObject>(GameDefaultConfig.AssetHeroPath
                  + heroInfo.PrefabPath)).GetComponent<HeroLogic>();
                instanceHero.HeroUISlot = uiSlot;
                mNextHero2Unlock.Add(instanceHero);
                
                HeroStat stat = new HeroStat();
                stat.HeroID = heroInfo.id;
                //#67 if player buy lara, rollback, we will still shows lara in next slot.
                if (mData.HeroDataList.Exists(x => x.HeroID == heroInfo.id))
                {
                    // Reuses the saved entry, such as id 5 at -1, so its stored values carry over
                    // to the queued hero.
                    stat = mData.HeroDataList.Find(x => x.HeroID == heroInfo.id);
                }

                instanceHero.Init(heroInfo, stat);
                // Stays hidden until BuyHero or BuyNextHero activates it.
                instanceHero.gameObject.SetActive(false);
                
                ++uiSlot;
                if (uiSlot >= mNumHero)
                    break;
            }
        }

        /// <summary>
        /// Picks uniformly among heroes that CanBeAttacked, because Random.Range with int arguments
        /// excludes its upper bound. It returns null when none qualify.
        /// </summary>
        public CharacterLogic GetEnemyTarget(bool withoutLeader = false)
        {
            List<HeroLogic> targetList = new List<HeroLogic>();
            foreach (KeyValuePair<int, HeroLogic> hero in mHeroes)
            {
                if (hero.Value != null && hero.Value.CanBeAttacked())
                {
                    targetList.Add(hero.Value);
                }
            }

            if (targetList.Count > 0)
            {
                return targetList[UnityEngine.Random.Range(0, targetList.Count)];
            }
            return null;
        }

        /// <summary>
        /// Only replaces the saved list; mHeroes and the queue are not rebuilt here.
        /// </summary>
        public void ForceUseCloudData(List<HeroStat> newData)
        {
            mData.HeroDataList = newData;
        }

        public object GetData()
        {
            return mData;
        }

        /// <summary>
        /// An empty string gives a fresh list so that Init can run on it. Any other text is parsed
        /// by JsonUtility into a new HeroData.
        /// </summary>
        public void SetData(string data)
        {
            if (data == string.Empty)
            {
                mData = new HeroData();
                mData.HeroDataList = new List<HeroStat>();
            }
            else
            {
                mData = JsonUtility.FromJson<HeroData>(data);
            }
        }

        public void RegisterSaveData()
        {
            // Registered as mandatory save data under the key "heroesdata", with GetData and
            // SetData as its read and write side.
            Singleton<SaveGameManager>.instance.RegisterMandatoryData("heroesdata", this);
        }
        #endregion

        #region Specify function for Mirror
        /// <summary>
        /// Scans saved stats below MaxEvolutionLevel, so locked entries qualify too. The id 5 entry
        /// returns at once when Range(0, 100) gives 51 to 99, 49 chances in 100; otherwise it is
        /// skipped and never enters the pool.
        /// </summary>
        public HeroStat GetRandomHeroForCreateMirror()
        {
            List<HeroStat> readyCloneCandidate = new List<HeroStat>();

            foreach(HeroStat stat in mData.HeroDataList)
            {
                if (stat.EvolutionLevel < HeroLogic.MaxEvolutionLevel)
                {
                    if(stat.HeroID == 5) //Marcus
                    {
                        if(UnityEngine.Random.Range(0, 100) > 50)
                        {
                            return stat;
                        }
                        continue;
                    }

                    readyCloneCandidate.Add(stat);
                }
            }

            if(readyCloneCandidate.Count == 0)
            {
                //khong con ai co  the be clone duoc nua
                return null;
            }
            return readyCloneCandidate[UnityEngine.Random.Range(0, readyCloneCandidate.Count)];
        }
        #endregion

        /// <summary>
        /// Adds evolution plus one per unlocked hero, so levels 0 and 2 give 4.
        /// </summary>
        public int GetAllHeroesEvolutionLevel()
        {
            int val = 0;
            foreach (KeyValuePair<int, HeroLogic> hero in mHeroes)
            {
                val += hero.Value.CharacterStat.EvolutionLevel + 1;
            }
            return val;
        }

        public List<CharacterLogic> GetCanBeHitHeroes()
        {
            List<CharacterLogic> canBeHitHeroes = new List<CharacterLogic>();
            foreach (var heroItem in mHeroes)
            {
                if (heroItem.Value.CanBeAttacked())
                {
                    canBeHitHeroes.Add(heroItem.Value);
                }
            }
            return canBeHitHeroes;
        }

        /// <summary>
        /// Changes only the DeadTime of dead heroes, setting it to 0.01; living heroes are
        /// untouched.
        /// </summary>
        public void ReviveAllHero()
        {
            foreach (var heroItem in mHeroes)
            {
                if (heroItem.Value.IsDead())
                {
                    ((HeroStat)heroItem.Value.CharacterStat).DeadTime = 0.01f; //hoi sinh nay
                }
            }
        }

        /// <summary>
        /// Stops at the first hero flagged as leader, whether or not it was dead.
        /// </summary>
        public void ReviveLeader()
        {
            foreach (var heroItem in mHeroes)
            {
                if (heroItem.Value.IsLeader())
                {
                    if (heroItem.Value.IsDead())
                    {
                        ((HeroStat)heroItem.Value.CharacterStat).DeadTime = 0.01f; //hoi sinh lien
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// The leader adds GetLeaderDPS in place of its GetCurrentDPS; every other unlocked hero
        /// adds GetCurrentDPS.
        /// </summary>
        public BigInteger AllHeroDPS()
        {
            BigInteger val = 0;
            foreach (var heroItem in mHeroes)
            {
                if (!heroItem.Value.IsLeader())
                    val += heroItem.Value.GetCurrentDPS();
                else
                {
                    val += heroItem.Value.GetLeaderDPS();
                }
            }

            return val;
        }
    }
}

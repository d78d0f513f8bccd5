/*
 * Spawns and tracks enemy waves for the current stage. SpawnWave fills a pool of free positions
 * from the map config, then places enemies one at a time, each taking a random free position.
 * OnEnemyDead removes the dead enemy and, for a normal enemy while mEnemyRemain is above zero,
 * spawns another and returns the dead enemy's position to the pool. mEnemies holds the live
 * enemies and mEnemyRemain the ones not yet spawned; a wave is finished when both are empty.
 * SpawnEnemyReward turns a kill into coin, diamond, equipment and chest drops, and UpdateBossInfo
 * stores boss ratios for listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using AFramework;
using Stickman.Config;
using Stickman.Game;
using Stickman.Item;

namespace Stickman.Manager
{
    public class WavesManager : Singleton<WavesManager>
    {
        /// <summary>
        /// Live enemies of the current wave: SpawnEnemy adds to it, and OnEnemyDead and
        /// ForceEndWave remove from it.
        /// </summary>
        public List<EnemyLogic> mEnemies = new List<EnemyLogic>();
        /// <summary>
        /// Spawn positions not held by a live enemy. SpawnEnemy takes one out, and OnEnemyDead puts
        /// the dead enemy's position back.
        /// </summary>
        List<Vector3> mRemainPosList = new List<Vector3>();
        /// <summary>
        /// Enemies of the wave still to be spawned; each SpawnEnemy call decrements it.
        /// </summary>
        int mEnemyRemain;
        /// <summary>
        /// Enemy config ids for the current wave, picked at random by SpawnEnemy. For a boss wave,
        /// entry 0 is the one checked for an intro.
        /// </summary>
        int[] mEnemyList;

        public event CustomDelegate.void_None OnEnemyChange;

        /// <summary>
        /// Boss HP and time as fractions. They are reset to 1 at each wave start and set by
        /// UpdateBossInfo.
        /// </summary>
        float mCurrentBossHPRatio;
        float mCurrentBossTimeRatio;
        BigInteger mBossMaxHP;
        public event CustomDelegate.void_None OnUpdateBossStatus;

        /// <summary>
        /// Handle passed to CutSceneManager.ForceStopCoroutine in ForceEndWave; SpawnWave resets it
        /// to 0.
        /// </summary>
        int mBossAppearEffect = 0;
        public event CustomDelegate.void_None EventOnEnemyDead;

        /// <summary>
        /// Percent chance, compared against 0–99, that the gold enemy replaces a normal pick.
        /// SpawnGoldRain also uses it as the coins' base height.
        /// </summary>
        const float GoldEnemyRate = 10;
        const int GoldEnemyId = 14;
        /// <summary>
        /// Cleared as soon as a gold enemy spawns, so each time it is set allows at most one.
        /// </summary>
        bool mCanSpawnGoldEnemy = false;

        void Awake()
        {
            // Replaces the 999 default with a value from 0 to 99, since the int overload of
            // Random.Range excludes the max.
            mGoldBossRandom = Random.Range(0, 100);
        }

        const int GoldBossId = 999;
        int mGoldBossRandom = GoldBossId;

        public bool SpawnWave(bool isBossWave, bool forceFightBoss = false)
        {
            // Only references are dropped here; enemy objects still in the scene are not destroyed
            // by this call.
            mEnemies.Clear();
            lock (mRemainPosList)
            {
                mRemainPosList.Clear();
                var mapPosConfig = Singleton<StagesManager>.instance.GetMapPos(Singleton<StagesManager>.instance.GetMapName());
                mRemainPosList.AddRange(isBossWave ? mapPosConfig.Boss : mapPosConfig.Enemy);
            }

            // The int overload of Random.Range excludes the max, so a normal wave has between 2
            // and the number of positions enemies (5 positions give 2 to 5). A boss wave has
            // exactly one.
            int numberOfEnemy = isBossWave ? 1 : Random.Range(2, mRemainPosList.Count + 1);

            // SpawnEnemy decrements this once per call, so the loop below brings it back to 0.
            mEnemyRemain = numberOfEnemy;

            // HP, damage and speed come from StagesManager once per wave and are the same for
            // every enemy in it.
            BigInteger stageDamage = isBossWave ? Singleton<StagesManager>.instance.BossDamage : Singleton<StagesManager>.instance.EnemyDamage;
            
            float stageSpeed = isBossWave ? Singleton<StagesManager>.instance.BossSpeed : Singleton<StagesManager>.instance.EnemySpeed;
            
            BigInteger stageHp = isBossWave ? Singleton<StagesManager>.instance.BossHp : Singleton<StagesManager>.instance.EnemyHp;
            
            mEnemyList = isBossWave ? Singleton<StagesManager>.instance.GetCurrentLevelBossList() : Singleton<StagesManager>.instance.GetCurrentLevelEnemyList();
            
            for (int i = 0; i < numberOfEnemy; i++)
            {
                this.SpawnEnemy(stageHp, stageDamage, stageSpeed);
            }

            mBossAppearEffect = 0;
            // The intro branch runs only for a boss id in EnemyNeedToIntroList whose intro the
            // settings have not recorded, and only when no cut scene is playing. It records the
            // intro as viewed and saves the game.
            if (isBossWave && System.Array.Exists(EnemyNeedToIntroList, x => x == mEnemyList[0]) && !SingletonMono<SettingManager>.instance.IsBossIntroPlayed(mEnemyList[0]) &&
                SingletonMono<CutSceneManager>.instance.IsOnCutScene == false)
            {
                UnityEngine.Debug.LogError("TODO");

                SingletonMono<SettingManager>.instance.ViewBossIntro(mEnemyList[0]);
                Singleton<SaveGameManager>.instance.Save(false, true);
            }
            else if(isBossWave && mEnemies[0].mCharacterGraphic.GetComponent<MiniBossAppearFX>() != null)
            {
                mEnemies[0].mCharacterGraphic.GetComponent<MiniBossAppearFX>().StartEffect();
            }

            // Boss waves play the boss sound; normal waves pick one monster sound at random from
            // the array.
            SingletonMono<SoundManager>.instance.PlaySFX(isBossWave ? GameDefaultConfig.Sound_Sfx_BossAppear : GameDefaultConfig.Sound_Sfx_MonsterAppear[Random.Range(0,GameDefaultConfig.Sound_Sfx_MonsterAppear.Length)]);

            // Reset so listeners see a full boss bar until UpdateBossInfo reports new values.
            mCurrentBossHPRatio = 1;
            mCurrentBossTimeRatio = 1;
            // Invoking an event with no subscribers would throw, hence the null check.
            if(OnEnemyChange != null)
            {
                OnEnemyChange();
            }

            return true;
        }

        void SpawnEnemy(BigInteger hp, BigInteger damage, float speed)
        {
            Vector3 getPos;
            // The pool must not be empty: Random.Range(0, 0) returns 0, and indexing an empty list
            // throws. Removing the chosen entry keeps two enemies from sharing a position.
            lock (mRemainPosList)
            {
                var indexChoice = Random.Range(0, mRemainPosList.Count);
                getPos = mRemainPosList[indexChoice];
                mRemainPosList.RemoveAt(indexChoice);
            }

            Stickman.Game.CharacterInfo enemyToGen;

            // Random.Range(0, 100) yields 0 to 99, so a rate of 10 passes on 10 of the 100 values.
            if (mCanSpawnGoldEnemy && (Random.Range(0, 100) < GoldEnemyRate))
            {
                enemyToGen = ConfigManager.instance.mConfigEnemies.GetConfig(GoldEnemyId);
                mCanSpawnGoldEnemy = false;
            }
            else
            {
                // Re-rolls until the enemy fits the height. A position above y = -2 needs a name
                // starting with "Fly ", and one at or below -2 needs a name that does not. The
                // list must hold a fitting enemy for each kind of position, or the loop never
                // ends.
                do
                {
                    do
                    {
                        enemyToGen = ConfigManager.instance.mConfigEnemies.GetConfig(mEnemyList[Random.Range(0, mEnemyList.Length)]);
                    }
                    while (getPos.y > -2 && enemyToGen.Name.StartsWith("Fly ") == false);
                }
                while (getPos.y <= -2 && enemyToGen.Name.StartsWith("Fly ") == true);
            }

            // Bosses take their element from the chapter reward config: the main boss element on a
            // main boss stage, otherwise a mini boss element from StagesManager. Other enemies get
            // no element.
            if (enemyToGen.Boss == true)
            {
                int currentLevel = StagesManager.instance.GetCurrentLevel();
                ChapterRewardData elementConfig = ConfigManager.instance.mConfigChapterReward.GetConfigByStage(currentLevel);
                if (elementConfig.IsMainBossStage(currentLevel) == true)
                {
                    enemyToGen.CharacterElement = elementConfig.MainBossElement;
                }
                else
                {
                    enemyToGen.CharacterElement = StagesManager.instance.GetUnchangeRandomMiniBossElement(currentLevel, elementConfig.MiniBossElement);
                }
            }
            else
            {
                enemyToGen.CharacterElement = eCharacterElement.ECE_NONE;
            }

            // Loads the prefab by path and instantiates it; the config then receives the wave's
            // HP, damage and speed before Init.
            EnemyLogic enemy = GameObject.Instantiate(ResourceManager.Load<GameObject>(enemyToGen.PrefabPath)).GetComponent<EnemyLogic>();
            enemy.transform.position = getPos;
            enemyToGen.Hp = hp;
            enemyToGen.Damage = damage;
            enemyToGen.AttackSpeed = speed;
            enemy.Init(enemyToGen, new CharacterStat());
            mEnemies.Add(enemy.GetComponent<EnemyLogic>());

            mEnemyRemain--;
        }

        public bool IsWaveFinished()
        {
            // Finished only when no enemy is alive and none is left to spawn.
            return mEnemies.Count == 0 && mEnemyRemain == 0;
        }

        /// <summary>
        /// Creates the drops for one kill at the enemy's position. multiplier scales the gold after
        /// the buff handlers have run.
        /// </summary>
        public void SpawnEnemyReward(GameObject enemy, bool isBoss, float multiplier = 1)
        {
            int rollCount;
            BigInteger goldValue;

            if (isBoss)
            {
                // Boss gold is split over 10 to 16 coins, because the int max is excluded. Buff
                // handlers may raise goldMultiplier from 1.
                rollCount = Random.Range(10, 17);
                float goldMultiplier = 1;
                if (CharacterLogic.OnBuffBossGoldEvent != null)
                {
                    CharacterLogic.OnBuffBossGoldEvent(ref goldMultiplier);
                }
                // The float multiplier keeps its fraction: 1.5 gives 1.5 times the boss gold.
                goldValue = Singleton<StagesManager>.instance.BossGold * (BigInteger)goldMultiplier;
                // In normal mode, stage 25 always drops a ChampionKillStage25 equipment. Past
                // stage 15 there is instead a 5 in 100 chance of a DefaultMode equipment.
                if(Singleton<StagesManager>.instance.IsNormalMode() && Singleton<StagesManager>.instance.GetCurrentLevel() == 25)
                {
                    EquipmentData equip = InventoryManager.instance.GenerateEquipment((int)RandomRarityEnum.ChampionKillStage25);
                    // The equipment is shown as a drop and also added straight to the inventory.
                    DropItemLogic.CreateDropItem(DropItemLogic.eItemType.Equipment, ConfigManager.instance.mConfigEquipmentTemplate.GetConfig(equip.TemplateId).ImagePath, enemy.transform.position + Vector3.up, DropItemLogic.eDirectionType.ToCenter);
                    InventoryManager.instance.AddEquipment(equip);
                }
                else if (Random.Range(0, 100) < 5 && Singleton<StagesManager>.instance.IsNormalMode() && Singleton<StagesManager>.instance.GetCurrentLevel() > 15)
                {
                    EquipmentData equip = InventoryManager.instance.GenerateEquipment((int)RandomRarityEnum.DefaultMode);
                    DropItemLogic.CreateDropItem(DropItemLogic.eItemType.Equipment, ConfigManager.instance.mConfigEquipmentTemplate.GetConfig(equip.TemplateId).ImagePath, enemy.transform.position + Vector3.up, DropItemLogic.eDirectionType.ToCenter);
                    InventoryManager.instance.AddEquipment(equip);
                }
                // Every 50th stage gives chest type 1. Otherwise stages 10 and 20, and every
                // multiple of 5 above 20, give chest type 0, so stage 50 gives only type 1.
                if (Singleton<StagesManager>.instance.GetCurrentLevel() % 50 == 0)
                {
                    SingletonMono<GameDataManager>.instance.AddFreeChest(1);
                    DropItemLogic.CreateDropItem(DropItemLogic.eItemType.Chest, 1, enemy.transform.position + Vector3.up, DropItemLogic.eDirectionType.ToCenter);
                }
                else if (Singleton<StagesManager>.instance.GetCurrentLevel() == 10 || Singleton<StagesManager>.instance.GetCurrentLevel() == 20 ||
                    (Singleton<StagesManager>.instance.GetCurrentLevel() > 20 && Singleton<StagesManager>.instance.GetCurrentLevel() % 5 == 0))
                {
                    SingletonMono<GameDataManager>.instance.AddFreeChest(0);
                    DropItemLogic.CreateDropItem(DropItemLogic.eItemType.Chest, 0, enemy.transform.position + Vector3.up, DropItemLogic.eDirectionType.ToCenter);
                }

                // StagesManager is notified after the boss's item drops are created.
                Singleton<StagesManager>.instance.OnBossDead();
            }
            else
            {
                // A normal enemy drops 1 to 3 coins.
                rollCount = Random.Range(1, 4);
                float goldMultiplier = 1;
                if (CharacterLogic.OnBuffEnemyGoldEvent != null)
                {
                    CharacterLogic.OnBuffEnemyGoldEvent(ref goldMultiplier);
                }
                goldValue = Singleton<StagesManager>.instance.EnemyGold * (BigInteger)goldMultiplier;
            }

            goldValue *= (BigInteger)multiplier;

            if(SingletonMono<GameDataManager>.instance.IsDoubleGoldBuff())
            {
                // The sum keeps its fraction. A bonus of 50 gives x2.5.
                goldValue *= (BigInteger)(2 + Stickman.UI.BoosterUpgradeTemplate.GetBoosterGoldBonus(SingletonMono<GameDataManager>.instance.GetBoosterGoldLevel()) / 100.0f);
            }

            SingletonMono<SoundManager>.instance.PlaySFX(isBoss ? GameDefaultConfig.Sound_Sfx_BossDeath : GameDefaultConfig.Sound_Sfx_MonsterDeath);

            // Each coin takes the remaining gold divided by the rolls left, and at least 1.
            // Example: 10 gold over 3 rolls gives 3, 3 and 4. The loop stops early once gold runs
            // out, so 2 gold over 3 rolls gives two coins of 1.
            while (rollCount > 0 && goldValue > 0)
            {
                BigInteger goldValueEachRoll = goldValue / rollCount;
                rollCount--;
                if (goldValueEachRoll < 1)
                {
                    goldValueEachRoll = 1;
                }
                goldValue -= goldValueEachRoll;
                DropItemLogic.CreateDropItem(DropItemLogic.eItemType.Coin, goldValueEachRoll, enemy.transform.position + Vector3.up, DropItemLogic.eDirectionType.ToCenter);
            }

            // The diamond rate is per thousand and starts at 0 for handlers to raise. A rate of 25
            // passes on 25 of the 1000 values, and a hit drops 1 to 5 diamonds.
            int diamondDropRate = 0;

            if (CharacterLogic.OnBuffDiamondDropRateEvent != null)
            {
                CharacterLogic.OnBuffDiamondDropRateEvent(ref diamondDropRate);
            }

            if (diamondDropRate > 0 && Random.Range(0, 1000) < diamondDropRate)
            {
                DropItemLogic.CreateDropItem(DropItemLogic.eItemType.Diamond, Random.Range(1, 6), enemy.transform.position + Vector3.up, DropItemLogic.eDirectionType.ToCenter);
            }
        }

        /// <summary>
        /// Example: 100 gold over 3 coins gives 100 / 3 + 1 = 34 each, 102 in all.
        /// </summary>
        public void SpawnGoldRain(BigInteger totalGold, int coinCount)
        {
            // The +1 means the total dropped is always at least totalGold. coinCount must not be
            // zero.
            BigInteger eachGold = totalGold / coinCount + 1;
            // Twice the orthographic size; x starts at minus that size.
            float range = Camera.main.orthographicSize * 2;
            Vector3 goldPos = Vector3.zero;
            // Example: size 5 and 4 coins give range 10 and gap 2, so x is -3, -1, 1 and 3 before
            // jitter. i % coinCount equals i because i < coinCount.
            for (int i = 0; i < coinCount; i++)
            {
                // Coins are spaced evenly across the camera width in coinCount + 1 gaps, with ±1
                // jitter.
                goldPos.x = -Camera.main.orthographicSize + range / (coinCount + 1) * ((i % coinCount) + 1) + Random.Range(-1f, 1f);
                // Coins start near y = 10, the value of GoldEnemyRate, give or take 1.
                goldPos.y = Random.Range(-1f, 1f) + GoldEnemyRate;
                DropItemLogic.CreateDropItem(DropItemLogic.eItemType.Coin, eachGold, goldPos, DropItemLogic.eDirectionType.Point);
            }
        }

        public void OnEnemyDead(EnemyLogic enemy, bool isBoss)
        {
            // List.Remove leaves the list unchanged for an enemy it does not hold.
            mEnemies.Remove(enemy);

            // The replacement takes a free position before the dead enemy's spot returns to the
            // pool, so it never appears where the enemy died. It uses the stage's normal enemy
            // stats.
            if (!isBoss && mEnemyRemain > 0)
            {
                SpawnEnemy(Singleton<StagesManager>.instance.EnemyHp, Singleton<StagesManager>.instance.EnemyDamage, Singleton<StagesManager>.instance.EnemySpeed);

                lock (mRemainPosList)
                {
                    mRemainPosList.Add(enemy.transform.position);
                }
            }
            // Each boss death rerolls mGoldBossRandom to a value from 0 to 99.
            if (isBoss)
            {
                mGoldBossRandom = Random.Range(0, 100);
            }
            // Events fire after the list is updated, so listeners calling GetRemainEnemy see the
            // new count.
            if (OnEnemyChange != null)
            {
                OnEnemyChange();
            }

            if(EventOnEnemyDead != null)
            {
                EventOnEnemyDead();
            }
        }

        public void ForceEndWave()
        {
            // Stops the boss appear coroutine by its stored handle, then destroys every live enemy
            // object. mEnemyRemain is left as it is.
            SingletonMono<CutSceneManager>.instance.ForceStopCoroutine(mBossAppearEffect);
            foreach(EnemyLogic logic in mEnemies)
            {
                GameObject.Destroy(logic.gameObject);
            }
            mEnemies.Clear();
        }

        public bool InstantKill()
        {
            bool result = false;
            // Each enemy not yet spawned pays EnemyGold into one coin at the first boss position
            // (3 left at 100 gold give 300), and the count drops to 0.
            if (mEnemyRemain > 0)
            {
                Vector3 goldPos = Singleton<StagesManager>.instance.GetMapPos(Singleton<StagesManager>.instance.GetMapName()).Boss[0] + Vector3.up;
                DropItemLogic.CreateDropItem(DropItemLogic.eItemType.Coin, Singleton<StagesManager>.instance.EnemyGold * mEnemyRemain, goldPos, DropItemLogic.eDirectionType.ToCenter);
                mEnemyRemain = 0;
                result = true;
            }
            // A copy is iterated so that changes to mEnemies made while damage is applied cannot
            // break the loop.
            lock (mEnemies)
            {
                EnemyLogic[] enemyLogic = mEnemies.ToArray();
                for (int i = 0; i < enemyLogic.Length; ++i)
                {
                    if (enemyLogic[i] != null && enemyLogic[i].CanBeAttacked())
                    {
                        TimeEffect.SpawnLighting(enemyLogic[i].transform.position);
                        // Each attackable enemy takes damage equal to its max HP.
                        enemyLogic[i].ApplyDamage(new Damage(enemyLogic[i].GetMaxHP(), Damage.eDamageType.EDT_Normal, eCharacterElement.ECE_NONE, true));
                        result = true;
                    }
                }
            }
            // True when unspawned enemies were paid out or at least one enemy was struck.
            return result;
        }

        public CharacterLogic GetTarget()
        {
            // Picks at random, with equal chance, among live enemies whose CanBeAttacked is true.
            // Returns null when there are none.
            if (mEnemies.Count == 0)
            {
                return null;
            }

            List<EnemyLogic> enemyLogicCanBeAttack = new List<EnemyLogic>();

            foreach (EnemyLogic logic in mEnemies)
            {
                if (logic.CanBeAttacked())
                {
                    enemyLogicCanBeAttack.Add(logic);
                }
            }

            if (enemyLogicCanBeAttack.Count > 0)
            {
                return enemyLogicCanBeAttack[Random.Range(0, enemyLogicCanBeAttack.Count)];
            }

            return null;
            
        }

        public void UpdateBossInfo(BigInteger maxHP, float hp, float time)
        {
            // Stores the boss's max HP and its HP and time ratios, then notifies
            // OnUpdateBossStatus listeners, which read them through the getters below.
            mBossMaxHP = maxHP;
            mCurrentBossHPRatio = hp;
            mCurrentBossTimeRatio = time;

            OnUpdateBossStatus();
        }

        public int GetRemainEnemy()
        {
            // Counts live enemies plus those not yet spawned.
            return mEnemies.Count + mEnemyRemain;
        }

        public float GetBossCurrentHPRatio()
        {
            return mCurrentBossHPRatio;
        }

        public BigInteger GetBossMaxHP()
        {
            return mBossMaxHP;
        }

        public float GetBossCurrentTimeRatio()
        {
            return mCurrentBossTimeRatio;
        }

        /// <summary>
        /// Boss ids that get an intro the first time they lead a boss wave; SpawnWave checks entry
        /// 0 of the wave's list against these.
        /// </summary>
        static int[] EnemyNeedToIntroList = {
            101, 102, 103, 104, 105,
        };



    }
}

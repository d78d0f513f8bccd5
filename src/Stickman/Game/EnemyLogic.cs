/*
 * Runs an enemy's gameplay: it copies stats from its info, grows in briefly before it can act, and
 * picks targets. For bosses it also keeps a fight timer that drives tutorials, a warning, a revive
 * offer and stage failure. OnDead reports ordinary enemies to OnEnemyDeadEvent or the waves
 * manager and spawns rewards. A boss is reported later, from OnDoneAnimationDead, once its death
 * effect ends. mOnDieFX and mDiedColor are shared with EnemyGraphic, which sets them and fades the
 * colour that CharacterUpdate applies as a tint.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Stickman.Config;
using Stickman.Manager;
using AFramework;
using Stickman.UI;

namespace Stickman.Game
{
    public class EnemyLogic : CharacterLogic
    {
        public EnemyDeadCallback OnEnemyDeadEvent;
        /// <summary>
        /// Seconds spent fighting this boss outside tutorials. It is compared with 25 for the
        /// warning and with BossDefaultTime for the timeout, and both revive-popup outcomes reset
        /// it to 0.
        /// </summary>
        private float mFightBossTimer = 0;
        public const float BossDefaultTime = 30f;
        private Image mBossHPImage;
        private Image mBossTimerImage;
        [HideInInspector]
        public Color mDiedColor;
        [HideInInspector]
        public bool mOnDieFX;
        [HideInInspector]
        public GameObject DieFXPrefab;
        /// <summary>
        /// Multiplier passed to SpawnEnemyReward when this enemy dies; it defaults to 1.
        /// </summary>
        protected float mGoldFactor = 1.0f;
        /// <summary>
        /// Lets the revive popup appear once; any later timeout leaves the boss stage instead.
        /// </summary>
        private bool CanRevial = true;
        public float GoldFactor
        {
            get { return mGoldFactor; }
            set { this.mGoldFactor = value; }
        }

        /// <summary>
        /// Copies attack speed, HP and damage from info into the stat object before the base Init,
        /// so the base works with this enemy's values. The first attack timer is a random value
        /// from 0.5 s up to AttackSpeed, which staggers the first attacks of enemies spawned
        /// together.
        /// </summary>
        public override void Init(CharacterInfo info, CharacterStat stat)
        {
            mCharacterInfo = info;
            stat.AttackSpeed = info.AttackSpeed;
            stat.Hp = info.Hp;
            stat.Damage = info.Damage;
            mCharacterStat = stat;
            base.Init(info, stat);

            mAttackTimer = UnityEngine.Random.Range(0.5f, stat.AttackSpeed);

            DieFXPrefab = ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/Enemy/Effect/FireSphereBlastV2.prefab");
        }

        protected override void CharacterStart()
        {
            base.CharacterStart();
            // mIsInited stays false until CREnemyAppear finishes, which blocks CharacterUpdate
            // and, for a boss, CanBeAttacked.
            mIsInited = false;
            if (!mCharacterInfo.Boss)
            {
                // Ordinary enemies drop their HP bar reference; a boss keeps it.
                mHPBar = null;
            }
            StartCoroutine(CREnemyAppear());
            UpdateHPBar();
        }

        IEnumerator CREnemyAppear()
        {
            if (!mCharacterInfo.Boss)
            {
                // Non-bosses grow from half scale to full over 0.3 s; bosses appear at full size.
                var _oldScale = transform.localScale;
                transform.localScale = _oldScale * 0.5f;
                transform.DOScale(_oldScale, 0.3f);
            }
            // The enemy becomes active after 0.1 s, before the 0.3 s scale tween ends.
            yield return new WaitForSeconds(0.1f);
            mIsInited = true;
        }

        protected override void CharacterUpdate(float dt)
        {
            if (!mIsInited || GameplayState.instance.PauseGame)
            {
                return;
            }
            // The tint is applied before the Died check so that a dead enemy keeps showing the
            // fading colour.
            if (mOnDieFX)
            {
                mCharacterGraphic.SetTintColor(mDiedColor);
            }

            if (mCharacterStat.Died)
            {
                return;
            }

            // Retargets whenever there is no current target or it can no longer be attacked.
            if (mTarget == null || !mTarget.CanBeAttacked())
            {
                mTarget = HeroesManager.instance.GetEnemyTarget();
            }

            // The boss logic runs only while BossAttackStage is false. The timeout sets it to
            // true, which stops this block and freezes the timer until OnAcceptPopupRevive clears
            // it.
            if (mCharacterInfo.Boss && !StagesManager.instance.BossAttackStage)
            {
                // Tutorials 1 and 2 fire on levels 1 and 2 once the boss is at 95% HP or less,
                // e.g. 950 of 1000. Both pass a callback that resets hero 0's skill cooldown.
                if(StagesManager.instance.GetCurrentLevel() == 1 && !TutorialManager.instance.IsCompleteTutorial(1) && !TutorialManager.instance.OnTutorial && mCurrentHP <= GetMaxHP() * 0.95f)
                {
                    TutorialManager.instance.TriggerTutorial(1, delegate { HeroesManager.instance.GetHero(0).ResetCooldownSkill(); });
                }

                if (StagesManager.instance.GetCurrentLevel() == 2 && !TutorialManager.instance.IsCompleteTutorial(2) && !TutorialManager.instance.OnTutorial && mCurrentHP <= GetMaxHP() * 0.95f)
                {
                    TutorialManager.instance.TriggerTutorial(2, delegate { HeroesManager.instance.GetHero(0).ResetCooldownSkill(); });
                }

                // On level 4, tutorial 3 fires straight away. Its callback tops gold up to exactly
                // hero 0's damage upgrade price, e.g. 40 gold against a price of 100 adds 60.
                if (StagesManager.instance.GetCurrentLevel() == 4 && !TutorialManager.instance.IsCompleteTutorial(3) && !TutorialManager.instance.OnTutorial)
                {
                    TutorialManager.instance.TriggerTutorial(3, delegate
                    {
                        var _hero1Logic = HeroesManager.instance.GetHero(0);
                        var _neededGold = (_hero1Logic.CharacterStat as HeroStat).DamageUpgradePrice;
                        var _isEnoughGold = GameDataManager.instance.GetCurrentGold() >= _neededGold;
                        if (!_isEnoughGold)
                        {
                            GameDataManager.instance.AddGold(_neededGold - GameDataManager.instance.GetCurrentGold());
                        }
                    });
                }

                // From level 15, tutorial 14 fires after at least one second of boss fighting; it
                // calls OnTutorialInstantKill and marks the daily boost bundle unavailable.
                if (StagesManager.instance.GetCurrentLevel() >= 15 && !TutorialManager.instance.IsCompleteTutorial(14) && !TutorialManager.instance.OnTutorial && mFightBossTimer >= 1)
                {
                    GameDataManager.instance.OnTutorialInstantKill();

                    TutorialManager.instance.TriggerTutorial(14);
                    GameDataManager.instance.BundleSetAvailable(PopupAllShop_PackageTab.DailyBoostPack, false);
                }

                // The timer does not advance while any tutorial is showing.
                if (!TutorialManager.instance.OnTutorial)
                {
                    mFightBossTimer += dt;

                    // From 25 s onward, the warning is shown again on every update until the
                    // timeout.
                    if (mFightBossTimer >= 25)
                    {
                        ManualSingletonMono<UIBossWarning>.instance.ShowWarning(true);
                    }
                }

                // Past BossDefaultTime (30 s), the stage switches to the boss-attack state and the
                // boss makes a normal attack. The first time, the revive popup follows after 3 s;
                // on later timeouts the boss stage is left after 3 s.
                if (mFightBossTimer > BossDefaultTime)
                {
                    StagesManager.instance.BossAttackStage = true;
                    NormalAttack();

                    if (CanRevial)
                    {
                        CanRevial = false;
                        StartCoroutine(CRShowRevivePopup());
                    }
                    else
                    {
                        StartCoroutine(CRLeaveBossStage());
                    }

                    if (!StagesManager.instance.BossAttackStage)
                    {
                        var heroLogic = HeroesManager.instance.GetHero(HeroesManager.instance.LeaderId);
                        var heroLevel = 1;
                        if (heroLogic != null) heroLevel = heroLogic.CharacterStat.Level;

                        var dict = new System.Collections.Generic.Dictionary<string, object>
                        {
                            { "Map_Level", StagesManager.instance.GetCurrentLevel().ToString() },
                            { "Leader", HeroesManager.instance.LeaderId },
                            { "Leader_Lv", heroLevel },
                            { "Total_Lv", HeroesManager.instance.GetTotalHeroLevel() },
                            { "Gold", GameDataManager.instance.GetCurrentGold() },
                            { "Diamond", GameDataManager.instance.GetCurrentDiamond() }
                        };
                        TrackingManager.instance.TrackEvent(TrackType.FAIL_MAP.ToString(), dict);
                    }
                }

                // Reports max HP, the HP fraction and the remaining time fraction; e.g. 10 s into
                // the fight the last value is 1 - 10/30 ≈ 0.67.
                WavesManager.instance.UpdateBossInfo(mCharacterStat.Hp, (mCurrentHP / mCharacterStat.Hp).ToFloat(), 1f - mFightBossTimer / BossDefaultTime);
            }

            base.CharacterUpdate(dt);
        }

        /// <summary>
        /// Resets the timer and leaves the boss stage. It is reached from the popup's cancel action
        /// and from CRLeaveBossStage.
        /// </summary>
        public void OnCancelPopupRevive()
        {
            mFightBossTimer = 0;
            StagesManager.instance.OnLeaveBossButton();
        }

        /// <summary>
        /// Clears the boss-attack state so the boss block in CharacterUpdate resumes with a fresh
        /// 30 s, then revives all heroes.
        /// </summary>
        public void OnAcceptPopupRevive()
        {
            StagesManager.instance.BossAttackStage = false;
            mFightBossTimer = 0;
            HeroesManager.instance.ReviveAllHero();
        }

        IEnumerator CRShowRevivePopup()
        {
            yield return new WaitForSeconds(3);
            // Both popup callbacks go through WavesManager.mEnemies[0] rather than this instance,
            // and the popup closes itself after 5 s.
            var popup = PopUpManager.instance.PushPopup("PopupDiamondBuff") as PopupTriggerBuff;
            popup.Init(LocalizationManager.instance.GetLocalizedValue("TXT_REVIVE_QUESTION"), LocalizationManager.instance.GetLocalizedValue("TXT_REVIVE_DES"), GameDefaultConfig.RevivePrice, delegate (bool result)
            {
                WavesManager.instance.mEnemies[0].OnAcceptPopupRevive();
            }, WavesManager.instance.mEnemies[0].OnCancelPopupRevive, TrackType.REVIVE);
            popup.SetAutoClose(5f);
        }

        IEnumerator CRLeaveBossStage()
        {
            yield return new WaitForSeconds(3);
            OnCancelPopupRevive();
        }

        /// <summary>
        /// Ordinary enemies report their death here. A boss only hides the warning and tracks
        /// PASS_LEVEL, and its report waits for OnDoneAnimationDead. Every enemy then spawns
        /// rewards scaled by mGoldFactor, runs the base death and adds one kill to achievements.
        /// </summary>
        public override void OnDead(bool onInitStep = false)
        {
            if (!mCharacterInfo.Boss)
            {
                // A subscribed OnEnemyDeadEvent replaces the WavesManager notification rather than
                // adding to it.
                if (OnEnemyDeadEvent != null)
                {
                    OnEnemyDeadEvent(this, mCharacterInfo.Boss);
                }
                else
                {
                    WavesManager.instance.OnEnemyDead(this, mCharacterInfo.Boss);
                }
            }
            else
            {
                if (ManualSingletonMono<UIBossWarning>.instance != null) ManualSingletonMono<UIBossWarning>.instance.ShowWarning(false);
                var dict = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Level", StagesManager.instance.GetCurrentLevel().ToString() },
                };
                var heroLogic = HeroesManager.instance.GetLeaderHero();
                if (heroLogic != null)
                {
                    dict.Add("Leader", heroLogic.CharacterInfo.Name);
                    dict.Add("LeaderLv", heroLogic.CharacterStat.Level.ToString());
                }
                dict.Add("Gold", GameDataManager.instance.GetCurrentGold().ToString());
                dict.Add("Diamond", GameDataManager.instance.GetCurrentDiamond().ToString());

                TrackingManager.instance.TrackEvent(TrackType.PASS_LEVEL.ToString(), "Level", StagesManager.instance.GetCurrentLevel().ToString());
            }

            WavesManager.instance.SpawnEnemyReward(gameObject, mCharacterInfo.Boss, mGoldFactor);
            base.OnDead(false);
            AchievementManager.instance.AchievementAdd((int)AchievementAchieveTypes.EnemyKill, 1);
        }

        /// <summary>
        /// Called once the death animation or effect is done; a boss is reported here and every
        /// enemy is destroyed. On level 10, while tutorial 17 is neither complete nor running, the
        /// tutorial runs first and OnDoneTutorial17 does the reporting and destruction instead.
        /// </summary>
        public void OnDoneAnimationDead()
        {
            if (mCharacterInfo.Boss)
            {
                //tutorial Level 10 --   
                if (StagesManager.instance.GetCurrentLevel() == 10 && !TutorialManager.instance.IsCompleteTutorial(17) && !TutorialManager.instance.IsOnTutorial(17))
                {
                    TutorialManager.instance.TriggerTutorial(17, null, delegate { OnDoneTutorial17(); });
                    return;
                }
                if (OnEnemyDeadEvent != null)
                {
                    OnEnemyDeadEvent(this, mCharacterInfo.Boss);
                }
                else
                {
                    WavesManager.instance.OnEnemyDead(this, mCharacterInfo.Boss);
                }
            }
            Destroy(gameObject);
        }

        /// <summary>
        /// Finishes the boss death that was deferred while tutorial 17 ran.
        /// </summary>
        void OnDoneTutorial17()
        {
            if (OnEnemyDeadEvent != null)
            {
                OnEnemyDeadEvent(this, mCharacterInfo.Boss);
            }
            else
            {
                WavesManager.instance.OnEnemyDead(this, mCharacterInfo.Boss);
            }
            Destroy(gameObject);
        }

        protected override void UpdateHPBar()
        {
            // A boss's health and timer go to the waves manager as well as to the base bar.
            if (mCharacterInfo.Boss)
            {
                WavesManager.instance.UpdateBossInfo(mCharacterStat.Hp, (mCurrentHP / mCharacterStat.Hp).ToFloat(), 1f - mFightBossTimer / BossDefaultTime);
            }
            base.UpdateHPBar();
        }

        public override bool CanBeAttacked()
        {
            if (mCharacterInfo.Boss)
            {
                // A boss can't be targeted during its appear delay or once its death effect has
                // begun.
                return mIsInited && !mOnDieFX;
            }
            return base.CanBeAttacked();
        }
    }
}

/*
 * Game-side controller for one hero. It builds the stat and graphic, and each frame it ticks the
 * death countdown, skill cooldown, tutorials, auto-tap and touch input. It also applies level-up,
 * skill-up, equipment, relic and evolution changes. Most changes write through HeroStat;
 * UpdateCurrentInfo then rescales damage and HP by the evolution boost, UpdatePassiveSkill
 * re-applies passives, and a matching event tells listeners. Death sets DeadTime, which
 * CharacterUpdate counts down to Reborn, and a three-second reborn window keeps the hero
 * untargetable.
 */
using System.Collections;
using AFramework;
using DG.Tweening;
using Stickman.Ads;
using Stickman.Config;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Stickman.Game
{
    public class HeroLogic : CharacterLogic
    {
        private const float HERO_DEAD_TIME = 30f;
        /// <summary>
        /// With value 1, EvolMaxActiveSkill only reaches the first two entries of
        /// sMaxActiveSkillLevel, and Evolve returns without doing anything once level 1 is reached.
        /// </summary>
        public static readonly int MaxEvolutionLevel = 1;

        public int HeroUISlot { get; set; }

        private GameObject GraveSprite;

        private GameObject DeadFXPrefab;
        private GameObject RebornFXPrefab;

        private bool mOnRebornEfX;

        private GameObject mUpgradeEffect;

        public event CustomDelegate.void_None EventOnUnlocked;
        public event CustomDelegate.void_None EventOnLevelUp;
        public event CustomDelegate.void_None EventOnSkillUp;
        public event CustomDelegate.void_None EventOnPlaySkill;
        public event CustomDelegate.void_None EventOnEvol;
        public event CustomDelegate.void_None EventOnDead;
        public event CustomDelegate.void_None EventOnLeaderChanged;
        public event CustomDelegate.void_None EventOnNoticeUpdated;
        public event CustomDelegate.void_None EventOnEquipmentUpdated;

        private static readonly int[] sMaxActiveSkillLevel = new int[] { 5, 10, 15, 20, 30 };
        /// <summary>
        /// Percent added to damage and HP per evolution level. UpdateCurrentInfo reads it as (100 +
        /// boost) / 100.
        /// </summary>
        public static readonly int[] sEvolStatBoost = new int[] { 0, 100, 300, 600, 1000 };
        /// <summary>
        /// Read one index ahead of the evolution level, so level 0 maps to 0 and level 1 to 120.
        /// </summary>
        public static readonly int[] sEvolStatBoost_Santa = new int[] { 0, 0, 120, 330, 660, 1200 };

        private const float AUTO_TAP_INTERVAL = 0.2f;

        /// <summary>
        /// Static, so every HeroLogic shares one accumulator; only the leader adds to it.
        /// </summary>
        private static float mAutoTapTime = 0;

        private static readonly int[] sEvolutionCosts = new int[] { 10, 30, 70, 150, 270 };
        private static readonly int[] sEvolutionCosts_Santa = new int[] { 50 };

        public static int EvolMaxActiveSkill(int evolLevel)
        {
            // Example: evolution level 3 is clamped to 1 and returns 10; a negative level is
            // clamped to 0 and returns 5.
            return sMaxActiveSkillLevel[Mathf.Clamp(evolLevel, 0, MaxEvolutionLevel)];
        }

        public static int EvolveStatBoost(int heroId, int evolLevel)
        {
            if (heroId == 5)
            {
                return sEvolStatBoost_Santa[evolLevel + 1];
            }

            return sEvolStatBoost[evolLevel];
        }

        public int EvolveCost
        {
            // For hero 5, the single-entry table is read at level + 1: level -1 costs 50, and
            // level 0 reaches the table's length and yields -1. Other heroes read sEvolutionCosts
            // at the current level, so level 0 costs 10.
            get
            {
                if (mCharacterInfo.id == 5)
                {
                    return mCharacterStat.EvolutionLevel + 1 >= sEvolutionCosts_Santa.Length ? -1 : sEvolutionCosts_Santa[mCharacterStat.EvolutionLevel + 1];
                }

                return sEvolutionCosts[mCharacterStat.EvolutionLevel];
            }
        }


        public bool IsDead()
        {
            // DeadTime doubles as the death flag: any positive remaining time means dead.
            // CharacterUpdate lowers it each frame until Reborn.
            return (CharacterStat as HeroStat).DeadTime > 0;
        }

        public float GetDeadRemainTime()
        {
            return (CharacterStat as HeroStat).DeadTime;
        }

        public float GetDeadFullTime()
        {
            return CharacterInfo.DeadTime;
        }

        public float GetActiveSkillRemainCooldownTime()
        {
            return mActiveSkill.CooldownTimer;
        }

        public float GetActiveSkillFullCooldownTime()
        {
            return mActiveSkill.GetFullCooldownTime();
        }

        public void OnHeroUnlocked()
        {
            // Notice slots run consecutively from Hero1, so hero id 2 sets the slot at Hero1 + 2.
            Singleton<NoticeManager>.instance.GetNotice((eNoticeLocation)((int)eNoticeLocation.Hero1 + mCharacterInfo.id)).Value = true;

            if (EventOnUnlocked != null)
            {
                EventOnUnlocked();
            }
        }

        public override void Init(CharacterInfo info, CharacterStat stat)
        {
            var heroStat = stat as HeroStat;
            mCharacterInfo = info;
            // A saved level of 0 is replaced by info.StartLevel; any other level is kept.
            heroStat.Init(info, stat.Level == 0 ? info.StartLevel : stat.Level);
            mCharacterStat = stat;
            mGraphicIndex = stat.EvolutionLevel;
            base.Init(info, stat);

            UpdatePassiveSkill();

            GraveSprite = Object.Instantiate(ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/Common/Prefabs/Graves.prefab"), transform);
            GraveSprite.name = "Grave";
            GraveSprite.SetActive(false);
            GraveSprite.transform.localScale = new Vector3(1, 1, 1);
            mCharacterStat.Died = false;

            // Restores the remaining cooldown persisted in SkillTime[0], which CharacterUpdate
            // writes back on every live frame.
            mActiveSkill.CooldownTimer = (CharacterStat as HeroStat).SkillTime[0];
            DeadFXPrefab = null;
            RebornFXPrefab = ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/Common/Effect/HeroReborn/Hero_Reborn.prefab");
            // A saved positive DeadTime re-enters the dead state with onInitStep true. OnDead then
            // keeps the remaining time instead of restarting the full countdown.
            if (IsDead())
            {
                OnDead(true);
            }

            UpdateEvolStatus();
            // OnAdsViewed removes this handler once the hero no longer qualifies for unlocking
            // through ads.
            SingletonMono<AdsManager>.instance.AdsViewedEvent += OnAdsViewed;
        }

        protected override void CharacterStart()
        {
            // A negative evolution level falls back to entry 0 when choosing the graphic prefab.
            mCharacterGraphic = Object.Instantiate(
                ResourceManager.Load<GameObject>(GameDefaultConfig.AssetHeroPath + mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].HeroGraphicPrefabPath))
                .GetComponent<HeroGraphic>();
            mCharacterGraphic.transform.SetParent(transform, false);
            base.CharacterStart();
            // The hero keeps no HP bar, so Reborn's HP-bar check finds null.
            mHPBar = null;
        }

        protected override void CharacterUpdate(float dt)
        {
            // Guards run in order: not initialised or paused, then boss attack stage, then the
            // reborn window. Each one ends the whole update, including the death countdown and
            // base.CharacterUpdate.
            if (!mIsInited || SingletonMono<GameplayState>.instance.PauseGame)
            {
                return;
            }

            if (Singleton<StagesManager>.instance.BossAttackStage)
            {
                return;
            }

            if (mOnRebornEfX)
                return;


            // While dead, only the countdown runs. Once it reaches 0 or less, Reborn is called and
            // the rest of the frame is skipped.
            if (IsDead())
            {
                (this.CharacterStat as HeroStat).DeadTime -= dt;
                if ((this.CharacterStat as HeroStat).DeadTime <= 0f)
                {
                    Reborn();
                }

                return;
            }
            (this.CharacterStat as HeroStat).SkillTime[0] = mActiveSkill.CooldownTimer;

            // Until the First tutorial is complete and while enemies remain, TriggerTutorial is
            // called on each such frame. Its three step callbacks each retarget if needed and
            // attack, and its completion callback checks for a daily reward after one second.
            if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial((int)TutorialName.First))
            {
                if (Singleton<WavesManager>.instance.GetRemainEnemy() > 0)
                {
                    SingletonMono<TutorialManager>.instance.TriggerTutorial((int)TutorialName.First, null, () => { StartCoroutine(CRTryToOpenDailyReward()); },
                        new System.Action(() =>
                        {
                            if ((mTarget == null || !mTarget.CanBeAttacked()))
                            {
                                mTarget = Singleton<WavesManager>.instance.GetTarget();
                            }

                            if (mTarget != null)
                            {
                                NormalAttack();
                            }
                        }),
                        new System.Action(() =>
                        {
                            if (mTarget == null || !mTarget.CanBeAttacked())
                            {
                                mTarget = Singleton<WavesManager>.instance.GetTarget();
                            }

                            if (mTarget != null)
                            {
                                NormalAttack();
                            }
                        }),
                        new System.Action(() =>
                        {
                            if (mTarget == null || !mTarget.CanBeAttacked())
                            {
                                mTarget = Singleton<WavesManager>.instance.GetTarget();
                            }

                            if ((mTarget != null))
                            {
                                NormalAttack();
                            }
                        }));
                }
            }

            if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial((int)TutorialName.Evolve))
            {
                // The Evolve tutorial fires once collected pieces cover a positive EvolveCost for
                // an unlocked hero. Before triggering, its first step's button is pointed at this
                // hero, for example HeroButton_3 for id 3.
                if ((this.mCharacterStat as HeroStat).EvolutionPieceCollected >= EvolveCost &&
                    EvolveCost > 0 &&
                    Singleton<HeroesManager>.instance.IsHeroUnlocked(this.CharacterInfo.id))
                {
                    SingletonMono<TutorialManager>.instance.mTutorialConfigs.GetConfig((int)TutorialName.Evolve).steps[0].button = "HeroButton_" + this.CharacterInfo.id;
                    SingletonMono<TutorialManager>.instance.TriggerTutorial((int)TutorialName.Evolve, () =>
                    {
                        SingletonMono<PopUpManager>.instance.PushPopup("PopupHeroInfo");
                    },
                        null, null);
                }
            }

            // A missing or unattackable target is replaced from WavesManager. If none is
            // available, the frame ends before auto-tap, touch input and the base update.
            if ((mTarget == null || !mTarget.CanBeAttacked()))
            {
                mTarget = Singleton<WavesManager>.instance.GetTarget();
            }

            if (mTarget == null)
            {
                return;
            }

            if (SingletonMono<GameDataManager>.instance.IsAuto() && (this.mCharacterStat as HeroStat).IsLeader)
            {
                mAutoTapTime += dt;

                // Example: with dt 0.25 the accumulator goes from 0 to 0.25, and 0.25 / 0.2 ≥ 1
                // fires one tap. Then 0.25 % 0.2 leaves 0.05 for the next frame. At most one
                // auto-tap fires per frame.
                if (mAutoTapTime / AUTO_TAP_INTERVAL >= 1)
                {
                    mAutoTapTime %= AUTO_TAP_INTERVAL;
                    NormalAttack();
                    mAttackTimer = 0;
                    // The tap effect appears at a random point within the middle 80% of the screen
                    // on each axis.
                    TapEffect.CreateTapEffect(new Vector3(UnityEngine.Random.Range(Screen.width * 0.1f, Screen.width * 0.9f), UnityEngine.Random.Range(Screen.height * 0.1f, Screen.height * 0.9f)));
                }
            }
            
            // Touch taps count only for the leader, outside tutorials, with an EventSystem
            // present, with the pointer not over UI, and while no skill is running.
            if ((this.mCharacterStat as HeroStat).IsLeader && !SingletonMono<TutorialManager>.instance.OnTutorial &&
                EventSystem.current != null && !EventSystem.current.IsPointerOverGameObject() && mCurrentSkill == null)
            {
                var userTap = false;
                // Every touch that began this frame attacks and shows an effect. The achievement
                // and the tap counter, however, rise by one per frame no matter how many touches
                // began.
                foreach (Touch touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        userTap = true;
                        if (ManualSingletonMono<UITapTutorial>.instance != null)
                        {
                            ManualSingletonMono<UITapTutorial>.instance.UserTap();
                        }

                        NormalAttack();
                        mAttackTimer = 0;
                        TapEffect.CreateTapEffect(touch.position);
                    }
                }

                if (userTap == true)
                {
                    Singleton<AchievementManager>.instance.AchievementAdd((int)eAchievementItem.TAP, 1);
                    SingletonMono<TrackingManager>.instance.NumTap++;
                }
            }

            base.CharacterUpdate(dt);
        }

        public void SetLeader(bool isLeader)
        {
            (mCharacterStat as HeroStat).IsLeader = isLeader;
            (mCharacterGraphic as HeroGraphic).SetLeader(isLeader);
            // Passive slot 0 depends on leadership, so passives are refreshed after the flag
            // changes.
            UpdatePassiveSkill();
            if (EventOnLeaderChanged != null)
            {
                EventOnLeaderChanged();
            }
        }


        public BigInteger GetLevelUpPrice()
        {
            return (mCharacterStat as HeroStat).DamageUpgradePrice;
        }

        public BigInteger GetCurrentDPS()
        {
            return GetDPS(mCurrentDamage);
        }

        public BigInteger GetNextLevelBonusDPSDisplay()
        {
            var currentDPS = GetCurrentDPS();
            // Scales current DPS by the next-level/current damage ratio, fraction included.
            return ((mCharacterStat as HeroStat).NextLevelDamage / mCharacterStat.Damage) * currentDPS - currentDPS;
        }

        public BigInteger GetNextLevelBonusHP()
        {
            // Bonus HP is the max HP computed from the difference between next-level and
            // current-level HP stats.
            return GetMaxHp((mCharacterStat as HeroStat).NextLevelHp - mCharacterStat.Hp);
        }

        public override void UpdateCurrentInfo()
        {
            var dmg = new BigInteger(mCharacterStat.Damage);
            // Example: boost 100 gives (100 + 100) / 100 = 2, which doubles both damage and HP;
            // boost 0 leaves them as stored.
            var percentEvolution = (100 + EvolveStatBoost(mCharacterInfo.id, mCharacterStat.EvolutionLevel)) / 100f;
            mCurrentDamage = dmg * percentEvolution;

            mCurrentHP = mCharacterStat.Hp * percentEvolution;
        }

        public void LevelUp()
        {
            (mCharacterStat as HeroStat).LevelUp(mCharacterInfo);

            // Runs after HeroStat.LevelUp so current damage and HP reflect the new level before
            // the save and EventOnLevelUp.
            UpdateCurrentInfo();

            Singleton<AchievementManager>.instance.AchievementSet((int)eAchievementItem.LEVEL, Singleton<HeroesManager>.instance.GetTotalHeroLevel());
            SingletonMono<GameDataManager>.instance.TriggerSave();
            UpdatePassiveSkill();
            if (EventOnLevelUp != null)
            {
                EventOnLevelUp();
            }

            // The upgrade aura is created on the first level-up and reused as a child afterwards.
            if (mUpgradeEffect == null)
            {
                mUpgradeEffect = Object.Instantiate(ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/Common/Effect/HeroUpgrade/UpgradeAura.prefab"));
                mUpgradeEffect.transform.SetParent(transform, false);
                mUpgradeEffect.transform.localPosition = new Vector3(0, 0, -0.2f);
            }

            SingletonMono<SoundManager>.instance.PlaySFX(GameDefaultConfig.Sound_Sfx_Upgrade);
            SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.CHARACTER_LEVELUP.ToString(), "Type", this.CharacterInfo.Name);
        }

        public void SkillUp()
        {
            (mCharacterStat as HeroStat).SkillUp(mCharacterInfo, 0);

            UpdateCurrentInfo();

            SingletonMono<GameDataManager>.instance.TriggerSave();

            if (EventOnSkillUp != null)
            {
                EventOnSkillUp();
            }

            SingletonMono<SoundManager>.instance.PlaySFX("Assets/Resources_Asset/Common/Sound/SFX/Upgrade.mp3");
            SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.CHARACTER_UPGRADE_SKILL.ToString(), "Type", this.CharacterInfo.Name);
        }

        public void PlaySKill()
        {
            // Casting requires a finished cooldown. Otherwise the call does nothing: no event and
            // no achievement.
            if (mActiveSkill != null && mActiveSkill.CooldownTimer <= 0f)
            {
                mActiveSkill.CastSkill();
                if (EventOnPlaySkill != null)
                {
                    EventOnPlaySkill();
                }
                Singleton<AchievementManager>.instance.AchievementAdd((int)eAchievementItem.SKILL_USE, 1);
            }
        }

        public void EquipItem(int itemId)
        {
            (mCharacterStat as HeroStat).Equip(itemId);

            if (EventOnEquipmentUpdated != null)
            {
                EventOnEquipmentUpdated();
            }

            if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial((int)TutorialName.Equipment))
            {
                // Equipping any item completes the Equipment tutorial if it is still open.
                SingletonMono<TutorialManager>.instance.ForceDoneTutorial((int)TutorialName.Equipment);
            }
        }

        public void UnEquipItem(int itemId)
        {
            (mCharacterStat as HeroStat).UnEquip(itemId);

            if (EventOnEquipmentUpdated != null)
            {
                EventOnEquipmentUpdated();
            }
        }

        /// <summary>
        /// Adds count to EquipSlot and raises EventOnEquipmentUpdated.
        /// </summary>
        public void UnlockItemSlot(int count)
        {
            (mCharacterStat as HeroStat).EquipSlot += count;

            if (EventOnEquipmentUpdated != null)
            {
                EventOnEquipmentUpdated();
            }
        }

        private IEnumerator CRGraveAppear()
        {
            // The grave appears 0.7 s after death, growing its x-scale from 0 to its original
            // value over 0.2 s (the AUTO_TAP_INTERVAL value).
            yield return new WaitForSeconds(0.7f);
            if (GraveSprite != null)
            {
                var old = GraveSprite.transform.localScale;
                var oldX = old.x;
                old.x = 0;
                GraveSprite.transform.localScale = old;
                GraveSprite.transform.DOScaleX(oldX, AUTO_TAP_INTERVAL);
                GraveSprite.SetActive(true);
            }
        }

        public override void ApplyDamage(Damage _damage)
        {
            base.ApplyDamage(_damage);
        }

        public override void OnDead(bool onInitStep = false)
        {
            // Tweens are killed first so a dash in progress can't carry the hero away after it
            // snaps back to mStandPos.
            DOTween.Kill(gameObject.transform);
            transform.position = mStandPos;
            // On the init path, DeadTime already holds the saved remainder and is left unchanged.
            if (!onInitStep)
            {
                (this.CharacterStat as HeroStat).DeadTime = this.CharacterInfo.DeadTime;
            }

            if (ShadowObj != null)
            {
                ShadowObj.SetActive(false);
            }

            StartCoroutine(CRGraveAppear());
            mCharacterGraphic.OnDead();

            // base.OnDead always receives false, whatever onInitStep was.
            base.OnDead(false);

            if (EventOnDead != null)
            {
                EventOnDead();
            }
        }

        private void Reborn()
        {
            if (mHPBar != null)
            {
                mHPBar.gameObject.SetActive(true);
            }
            if (GraveSprite != null)
            {
                GraveSprite.SetActive(false);
            }

            if (ShadowObj != null)
            {
                ShadowObj.SetActive(true);
            }

            mCharacterStat.Died = false;
            // HP is restored to full before the graphic and bar are refreshed.
            mCurrentHP = GetMaxHp(mCharacterStat.Hp);
            mCharacterGraphic.OnReborn();

            UpdateHPBar();

            SingletonMono<SoundManager>.instance.PlaySFX("Assets/Resources_Asset/Common/Sound/SFX/HeroSpawn.mp3");

            // This flag stays set for 3 s until CRWaitForRebornFXDone clears it. Meanwhile
            // CharacterUpdate returns early and CanBeAttacked is false.
            mOnRebornEfX = true;

            StartCoroutine(CRWaitForRebornFXDone());

            var fx = Instantiate(RebornFXPrefab);
            fx.transform.SetParent(transform, false);
            fx.transform.localPosition = new Vector3(0, 0, -0.3f);
        }

        private IEnumerator CRWaitForRebornFXDone()
        {
            yield return new WaitForSeconds(3f);
            mOnRebornEfX = false;
        }

        public override bool CanBeAttacked()
        {
            return base.CanBeAttacked() && !IsDead() && !mOnRebornEfX;
        }

        public void Evolve(object[] args = null)
        {
            // Checked against MaxEvolutionLevel first, so EvolveCost is not read past the last
            // level; EvolveCost <= 0 is the -1 sentinel that marks no further evolution.
            if (mCharacterStat.EvolutionLevel >= MaxEvolutionLevel || EvolveCost <= 0 || (mCharacterStat as HeroStat).EvolutionPieceCollected < EvolveCost)
                return;
            (mCharacterStat as HeroStat).Evolution(mCharacterInfo, EvolveCost);
            // The graphic index advances with the level. The old graphic is destroyed at once and
            // the new one takes its place as first child. mBoxCollider is re-read because the old
            // collider belonged to the destroyed graphic.
            mGraphicIndex++;
            DestroyImmediate(mCharacterGraphic.gameObject);
            //update Achievement
            Singleton<AchievementManager>.instance.AchievementSet((int)eAchievementItem.EVOLUTION_LEVEL, mCharacterStat.EvolutionLevel + 1);
            // The per-hero achievement records the new evolution level plus one; the all-heroes
            // achievement uses HeroesManager's combined total.
            Singleton<AchievementManager>.instance.AchievementSet((int)eAchievementItem.EVOLUTION_HERO, Singleton<HeroesManager>.instance.GetAllHeroesEvolutionLevel());

            mCharacterGraphic = Object.Instantiate(ResourceManager.Load<GameObject>(GameDefaultConfig.AssetHeroPath + mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel].HeroGraphicPrefabPath)).GetComponent<HeroGraphic>();
            mCharacterGraphic.transform.SetParent(transform, false);
            mCharacterGraphic.transform.SetAsFirstSibling();
            mCharacterGraphic.Init();
            mBoxCollider = mCharacterGraphic.GetComponent<BoxCollider2D>();
            InitEvolutionLevel();

            SingletonMono<SoundManager>.instance.PlaySFX(GameDefaultConfig.Sound_Sfx_Evol);


            // The evolution stat boost for the new level is applied after the graphic swap.
            UpdateCurrentInfo();

            UpdatePassiveSkill();
            if (EventOnEvol != null)
            {
                EventOnEvol();
            }

            SingletonMono<CutSceneManager>.instance.StartEvolutionCutScene(this, mCharacterInfo, mCharacterStat,
                new System.Action(() =>
                {
                    if (mCharacterInfo.id == 0 && mCharacterStat.EvolutionLevel == 1)
                    {

                    }
                }));
        }

        public bool IsLeader()
        {
            return (mCharacterStat as HeroStat).IsLeader;
        }

        public void GainRelic(int value)
        {
            (mCharacterStat as HeroStat).EvolutionPieceCollected += value;
            UpdateEvolStatus();
        }

        public void UpdatePassiveSkill()
        {
            // Slot 0 is active only for the leader. Slots from 1 up to the passive count listed
            // for evolution level 0 are always activated.
            mPassiveSkills[0].RefreshSkillStat();
            if (IsLeader())
            {
                mPassiveSkills[0].ActiveSkill();
            }
            else
            {
                mPassiveSkills[0].DeActiveSkill();
            }

            for (var i = 1; i < mCharacterInfo.EvolutionLevelInfos[0].PassiveSkills.Count; i++)
            {
                mPassiveSkills[i].ActiveSkill();
            }
        }

        public Sprite GetHeroAvatar()
        {
            // Avatar files are numbered from 1, so evolution level 0 loads HeroAvatarPath +
            // "1.png".
            return ResourceManager.Load<Sprite>(mCharacterInfo.HeroAvatarPath + (mCharacterStat.EvolutionLevel + 1) + ".png");
        }

        public Sprite GetHeroAvatarCircle()
        {
            return ResourceManager.Load<Sprite>(mCharacterInfo.HeroAvatarPath + (mCharacterStat.EvolutionLevel + 1) + "_Circle.png");
        }

        public bool IsMaxEvol()
        {
            return mCharacterStat.EvolutionLevel >= MaxEvolutionLevel;
        }

        private IEnumerator CRTryToOpenDailyReward()
        {
            yield return new WaitForSeconds(1f);
            if (Singleton<DailyRewardManager>.instance.HaveRewardToClaim())
            {
                SingletonMono<PopUpManager>.instance.PushPopup("PopupDailyReward");
            }
        }

        private void UpdateEvolStatus()
        {
            var heroStat = mCharacterStat as HeroStat;
            // The notice index is Hero_Evol1 plus EVOLUTION_OFFSET per hero id. The flag is true
            // only when the hero is unlocked, below MaxEvolutionLevel, has a positive EvolveCost
            // and holds enough pieces.
            Singleton<NoticeManager>.instance.GetNotice((eNoticeLocation)((int)eNoticeLocation.Hero_Evol1 + (int)eNoticeLocation.EVOLUTION_OFFSET * mCharacterInfo.id)).Value =
                    Singleton<HeroesManager>.instance.IsHeroUnlocked(mCharacterInfo.id) && heroStat.EvolutionLevel < MaxEvolutionLevel && EvolveCost > 0 && heroStat.EvolutionPieceCollected >= EvolveCost;
        }

        private void OnAdsViewed(int total)
        {
            // Heroes that are already unlocked, have an unlock price, or have a negative id stop
            // listening. Any other hero is bought through HeroesManager once the total view count
            // reaches EvolveCost.
            if (Singleton<HeroesManager>.instance.IsHeroUnlocked(mCharacterInfo.id) ||
                (mCharacterInfo.UnlockPrice > 0) ||
                (mCharacterInfo.id < 0))
            {
                SingletonMono<AdsManager>.instance.AdsViewedEvent -= OnAdsViewed;
                return;
            }

            if (total >= EvolveCost)
            {
                Singleton<HeroesManager>.instance.BuyHero(this.CharacterInfo.id);
            }
        }
    }
}

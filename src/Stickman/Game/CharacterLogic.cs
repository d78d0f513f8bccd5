/*
 * Drives a battle character frame by frame. Once initialised, it counts up to its attack interval
 * and starts a normal attack animation. When that animation reports completion, it builds a Damage
 * value and delivers it by bullet or directly through ApplyDamage on the target. Damage, attack
 * interval, crit rate, crit damage, max HP and skill cooldown all start from config values and
 * pass through ref-style buff delegates, some per character and some static for all heroes.
 * InitEvolutionLevel picks skills and prefabs for the current evolution level, and OnCastSkill and
 * EndSkill bracket a skill during which normal attacks are paused, while ApplyDamage lowers HP,
 * spawns feedback and calls OnDead at zero.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using AFramework;
using Stickman.Config;
using Stickman.Manager;
using Stickman.Utils;
using UnityEngine;

namespace Stickman.Game
{
    public class CharacterLogic : MonoBehaviour
    {
        protected CharacterInfo mCharacterInfo;
        protected CharacterStat mCharacterStat;
        [HideInInspector] public CharacterGraphic mCharacterGraphic;

        /// <summary>
        /// Seconds accumulated toward the next normal attack; reset to zero when one starts, so any
        /// overshoot past the interval is dropped.
        /// </summary>
        protected float mAttackTimer;
        protected int mGraphicIndex;

        protected CharacterLogic mTarget;
        /// <summary>
        /// Bullets spawned per victim for a ranged normal attack; values of 1 or less give one
        /// bullet.
        /// </summary>
        protected int mMultiBullet;
        protected HPBar mHPBar;
        /// <summary>
        /// Position captured in CharacterInit from the transform as placed.
        /// </summary>
        [HideInInspector] public Vector3 mStandPos;
        [HideInInspector] public BoxCollider2D mBoxCollider;
        protected Vector3 mInitScale;

        protected GameObject mBulletPrefab;
        protected GameObject mNormalAttackHitEffectOnTarget;
        protected GameObject mCritAttackHitEffectOnTarget;
        protected PassiveSkill[] mPassiveSkills;
        protected Skill mActiveSkill;

        protected Skill mCurrentSkill;
        // stat
        protected int mCurrentArmor;
        protected BigInteger mCurrentHP;
        protected BigInteger mCurrentDamage;


        /// <summary>
        /// Crit roll made when the attack animation starts in NormalAttack, then consumed and
        /// cleared in OnDoneNormalAttackAni.
        /// </summary>
        protected bool mIsCritAttack;
        public static float GetElementAttackPower(eCharacterElement from, eCharacterElement to) {
            return 1;
        }
        protected bool mIsInited;


        public GameObject ShadowObj;
        
        /// <summary>
        /// Hurt-effect components added to the graphic on each normal hit; OnDead empties the list.
        /// </summary>
        protected List<Component> mGraphicEffects = new List<Component>();

        /// <summary>
        /// Damage and time of each normal hit the leader hero makes, pruned to the last second by
        /// GetLeaderDPS.
        /// </summary>
        private List<DameAndTime> LeaderTapDamageList = new List<DameAndTime>();

        private class  DameAndTime
        {
            public float Time;
            public BigInteger Damage;

            public DameAndTime(BigInteger d, float t)
            {
                Damage = d;
                Time = t;
            }
        }
        /// <summary>
        /// Drops entries more than one second old, then sums the rest. Example: hits of 100 at
        /// t=10.0 and 200 at t=10.5, read at t=11.2, drop the first (1.2 &gt; 1) and return 200.
        /// </summary>
        public BigInteger GetLeaderDPS()
        {
            float currentTime = Time.time;
            LeaderTapDamageList.RemoveAll(x => currentTime - x.Time > 1);
            BigInteger sum = 0;
            for (int i=0;i<LeaderTapDamageList.Count;i++)
            {
                sum += LeaderTapDamageList[i].Damage;
            }
            return sum;
        }
        // delegate
        public Action<Damage> OnApplyDamageEvent { get; set; }

        /// <summary>
        /// These delegates are invoked with their argument by ref, so each listener can change the
        /// damage or float in place and the caller reads the changed value. The static All variants
        /// for attack, speed, crit rate and crit damage are applied only to characters with a
        /// HeroAvatarPath.
        /// </summary>
        public Action<Damage> OnBuffAttackEvent { get; set; }
        public Action<Damage> OnBuffSplashEvent { get; set; }
        public static Action<Damage> OnBuffAllAttackEvent { get; set; }

        public Action<float> OnBuffCritRateEvent { get; set; }
        public static Action<float> OnBuffAllCritRateEvent { get; set; }

        public Action<float> OnBuffCritDamEvent { get; set; }
        public static Action<float> OnBuffAllCritDamEvent { get; set; }

        public Action<float> OnBuffSkillTimeEvent { get; set; }

        public Action<float> OnBuffSpeedEvent { get; set; }
        public static Action<float> OnBuffAllSpeedEvent { get; set; }

        public Action<float> OnBuffHPEvent { get; set; }

        public static Action<float> OnBuffEnemyGoldEvent { get; set; }
        public static Action<float> OnBuffBossGoldEvent { get; set; }
        public static Action<int> OnBuffDiamondDropRateEvent { get; set; }

        public Action<float> OnBuffSkillDamAttackEvent { get; set; }

        #region Property

        public CharacterInfo CharacterInfo {
            get { return mCharacterInfo; }
        }

        public CharacterStat CharacterStat {
            get { return mCharacterStat; }
        }

        public int GraphicIndex {
            get { return mGraphicIndex; }
        }

        public CharacterLogic AttackTarget {
            get { return mTarget; }
        }

        public int MultiBullet {
            set { mMultiBullet = value; }
        }

        public HPBar HPBar {
            get { return mHPBar; }
        }

        public Skill CurrentSkill {
            get { return mCurrentSkill; }
        }

        public BigInteger CurrentDamage {
            get { return mCurrentDamage; }
        }

        public bool InInited {
            get { return mIsInited; }
        }

        #endregion

        /// <summary>
        /// Freezes the character while a tutorial or cut scene runs, or during a boss wave while
        /// the hero info popup is on the stack; otherwise advances it by the frame time.
        /// </summary>
        private void Update() {
            if (SingletonMono<TutorialManager>.instance.OnTutorial) {
                return;
            }

          

            if (SingletonMono<CutSceneManager>.instance.IsOnCutScene) {
                return;
            }

            if (Singleton<StagesManager>.instance.IsBossWave() && SingletonMono<PopUpManager>.instance.OnStackPopup("PopupHeroInfo")) {
                return;
            }

            CharacterUpdate(Time.deltaTime);
        }

        /// <summary>
        /// Does not store info or stat; CharacterInit reads mCharacterStat and mCharacterInfo, so
        /// they must already be assigned. Data setup runs before graphic setup.
        /// </summary>
        public virtual void Init(CharacterInfo info, CharacterStat stat) {
            CharacterInit();
            CharacterStart();
        }

        public void CharacterInit() {
            mStandPos = transform.position;
            mInitScale = transform.localScale;

            mCurrentArmor = mCharacterStat.Armor;
            // Starts HP at the buffed maximum; UpdateCurrentInfo, called next and overridable,
            // writes mCurrentHP and the current damage again.
            mCurrentHP = new BigInteger(GetMaxHp(mCharacterStat.Hp));

            UpdateCurrentInfo();

            InitEvolutionLevel();

            // Creates a shadow sprite only when none is assigned. Dividing the 6 by 3 size by
            // lossyScale.x keeps its world size near 6 by 3 under a uniformly scaled parent: at a
            // scale of 2 the local scale is 3 by 1.5. Local z of 1 places it behind the character.
            if (ShadowObj == null) {
                SpriteRenderer sprite = new GameObject().AddComponent<SpriteRenderer>();
                sprite.sprite = ResourceManager.Load<Sprite>(GameDefaultConfig.ShadowImagePath);
                sprite.transform.SetParent(transform, false);
                sprite.transform.localPosition = new Vector3(0, 0, 1);
                sprite.transform.localScale = new Vector2(6, 3) / (transform.lossyScale.x);

                ShadowObj = sprite.gameObject;
                // The shadow shows only below world y -2; CharacterUpdate re-checks this every
                // frame.
                ShadowObj.SetActive(transform.position.y < -2);
            }
        }

        /// <summary>
        /// Does nothing when the config has no evolution levels, leaving skills and prefabs as they
        /// were.
        /// </summary>
        protected void InitEvolutionLevel() {
            if (mCharacterInfo.EvolutionLevelInfos != null && mCharacterInfo.EvolutionLevelInfos.Count > 0) {
                // passiveSkills
                if (mPassiveSkills != null) {
                    foreach (PassiveSkill skill in mPassiveSkills) skill.DeActiveSkill();
                }
                mPassiveSkills = null;
                // Passives always come from evolution level 0, whatever the current level, and
                // only the first one is initialised with the flag set to true; previous passives
                // were deactivated above before the array is rebuilt.
                if (mCharacterInfo.EvolutionLevelInfos[0].PassiveSkills != null) {
                    mPassiveSkills = new PassiveSkill[mCharacterInfo.EvolutionLevelInfos[0].PassiveSkills.Count];
                    for (int i = 0; i < mPassiveSkills.Length; i++) {
                        mPassiveSkills[i] = new PassiveSkill();
                        mPassiveSkills[i].Init(mCharacterInfo.EvolutionLevelInfos[0].PassiveSkills[i], this, i == 0);
                    }
                }

                // activeSkill
                SkillStat activeSkillStat = mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].ActiveSkill;
                // The active skill and the prefabs use the current EvolutionLevel, with negative
                // values read as level 0. A non-empty ClassName is resolved by reflection in the
                // Stickman.Game namespace, so it must name a Skill type there; an empty name gives
                // the plain Skill.
                if (string.IsNullOrEmpty(activeSkillStat.ClassName)) {
                    mActiveSkill = new Skill();
                } else {
                    mActiveSkill = Activator.CreateInstance(Type.GetType(string.Format("Stickman.Game.{0}", activeSkillStat.ClassName))) as Skill;
                }
                mActiveSkill.Init(activeSkillStat, this);

                // prefabs
                mBulletPrefab = null;

                // The bullet prefab is reloaded per level and left null when the level gives no
                // path.
                if (!string.IsNullOrEmpty(mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].BulletPrefabPath)) {
                    mBulletPrefab = ResourceManager.Load<GameObject>(mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].BulletPrefabPath);
                }

                mNormalAttackHitEffectOnTarget = null;
                if (!string.IsNullOrEmpty(mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].NormalAttackHitEffectOnTarget)) {
                    // Hero hit-effect paths are prefixed with the hero asset path; other
                    // characters use the path as given.
                    mNormalAttackHitEffectOnTarget =
                    ResourceManager.Load<GameObject>(
                        (this is HeroLogic ? GameDefaultConfig.AssetHeroPath : string.Empty)
                        + mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].NormalAttackHitEffectOnTarget);
                }

                mCritAttackHitEffectOnTarget = null;
                if (
                    !string.IsNullOrEmpty(
                        mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].
                            CritAttackHitEffectOnTarget)) {
                    mCritAttackHitEffectOnTarget =
                    ResourceManager.Load<GameObject>(
                        (this is HeroLogic ? GameDefaultConfig.AssetHeroPath : string.Empty)
                        + mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].
                            CritAttackHitEffectOnTarget);
                }
            }
        }

        protected virtual void CharacterStart() {
            // Falls back to the first child's CharacterGraphic when none was assigned in the
            // Inspector.
            if (mCharacterGraphic == null) {
                mCharacterGraphic = transform.GetChild(0).GetComponent<CharacterGraphic>();
            }

            mCharacterGraphic.Init();

            // ApplyDamage and the hit effects rely on this collider's size and bounds.
            mBoxCollider = mCharacterGraphic.GetComponent<BoxCollider2D>();

            // Normal attacks and skill updates in CharacterUpdate run only after this flag is set.
            mIsInited = true;
        }

        protected virtual void CharacterUpdate(float dt) {
            if (!mIsInited) {
                return;
            }

            // Normal attacks are timed here only for non-boss characters with a target, a positive
            // AttackSpeed and no skill running; a boss never starts one through this timer.
            if (!mCharacterInfo.Boss && mCurrentSkill == null && mCharacterStat.AttackSpeed > 0 && mTarget != null) {
                mAttackTimer += dt;
                // AttackSpeed acts as the interval in seconds, shortened by speed buffs. Example:
                // AttackSpeed 2 with a speed multiplier of 1.25 attacks every 1.6 s.
                if (mAttackTimer >= GetNormalAttackSpeed(mCharacterStat.AttackSpeed)) {
                    NormalAttack();
                    mAttackTimer = 0;
                }
            }

            // The active skill ticks every frame, even while a skill runs or with no target.
            if (mActiveSkill != null) {
                mActiveSkill.Update(dt);
            }

            ShadowObj.SetActive(transform.position.y < -2);
        }

        protected virtual void NormalAttack() {
            if (mCurrentSkill != null) {
                return;
            }

            // Enemy hit reactions are suppressed until the animation finishes, and crit is decided
            // now so OnDoneNormalAttackAni uses the same roll.
            mCanBeHit = false;
            mIsCritAttack = GenerateCrit();

            if (mCharacterInfo.AttackSFX != null && mCharacterInfo.AttackSFX != string.Empty) {
                SoundManager.instance.PlaySFX(mCharacterInfo.AttackSFX);
            }

            // The damage itself is dealt in OnDoneNormalAttackAni, not here.
            mCharacterGraphic.NormalAttack(mIsCritAttack);
        }

        protected bool mCanBeHit = true;

        /// <summary>
        /// Restores hit reactions, then deals the pending attack. A boss hits every hero
        /// HeroesManager reports as hittable, others hit only mTarget, and with no targets nothing
        /// further happens.
        /// </summary>
        public virtual void OnDoneNormalAttackAni() {
            mCanBeHit = true;
            // spawn bullet
            var targets = new List<CharacterLogic>();
            if (mCharacterInfo.Boss) {
                targets = HeroesManager.instance.GetCanBeHitHeroes();
            } else if (mTarget != null) {
                targets.Add(mTarget);
            }

            if (targets.Count == 0) {
                return;
            }

            var critIndeed = mIsCritAttack;
            mIsCritAttack = false;

            // One Damage object is built and shared by every victim and every bullet of this
            // attack; a crit swaps in the crit hit-effect prefab.
            Damage dmg = GetNormalDamage(mCurrentDamage, critIndeed);
            dmg.mOnHitEffectPrefab = mNormalAttackHitEffectOnTarget;
            if (critIndeed) {
                dmg.mOnHitEffectPrefab = mCritAttackHitEffectOnTarget;
            }

            // Only the leader's hits feed GetLeaderDPS.
            if (HeroesManager.instance.GetLeaderHero() == this)
                LeaderTapDamageList.Add(new DameAndTime(dmg.DamageValue, Time.time));

            foreach (var victim in targets) {
                // Ranged characters fire a bullet per victim from their position plus the
                // configured offset, and the bullet carries the damage.
                if (mCharacterInfo.RangeAttack) {
                    var attackPos = Vector3.zero;
                    // As in the lookups above, a negative EvolutionLevel reads level 0; the spawn
                    // offset is picked by the graphic's current attack counter.
                    if (mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].BulletSpawnPosEx != null) {
                        // AttackCounter must be a valid index into BulletSpawnPosEx; without that
                        // list the bullet starts at the character's own position.
                        int index = mCharacterGraphic.AttackCounter;
                        attackPos = new Vector3(
                            mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].BulletSpawnPosEx[index].X,
                            mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].BulletSpawnPosEx[index].Y,
                            mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].BulletSpawnPosEx[index].Z);
                    }

                    var newBullet = Instantiate<GameObject>(mBulletPrefab, transform.position + attackPos, Quaternion.identity);
                    newBullet.transform.position = transform.position + attackPos;

                    // A KiBullet takes a target array; any other prefab must carry a Bullet
                    // component.
                    if (newBullet.GetComponent<KiBullet>() != null)
                        newBullet.GetComponent<KiBullet>().Init(dmg, new CharacterLogic[] { victim });
                    else
                        newBullet.GetComponent<Bullet>().Init(dmg, victim);

                    // Extra bullets all start at the same point and carry the same Damage to the
                    // same victim.
                    if (mMultiBullet > 1) {
                        for (int i = 0; i < mMultiBullet - 1; i++) {
                            newBullet = Instantiate<GameObject>(mBulletPrefab);
                            newBullet.transform.position = transform.position + attackPos;

                            newBullet.GetComponent<Bullet>().Init(dmg, victim);
                        }
                    }
                } else {
                    // Melee: characters with an avatar path play a random hero hit sound, and the
                    // leader also spawns a hit effect at the victim's collider centre, 0.1 lower
                    // in z; the damage is then applied at once.
                    if (mCharacterInfo.HeroAvatarPath != null) {
                        
                        SoundManager.instance.PlaySFX(GameDefaultConfig.Sound_Sfx_HeroHit[UnityEngine.Random.Range(0, GameDefaultConfig.Sound_Sfx_HeroHit.Length)]);
                        if ((this as HeroLogic).IsLeader()) {
                            if (dmg.IsCrit)
                                PoolEffect.CreateCriticalHitEffect(victim.mBoxCollider.bounds.center + new Vector3(0, 0, -0.1f));
                            else
                                PoolEffect.CreateNormalHitEffect(victim.mBoxCollider.bounds.center + new Vector3(0, 0, -0.1f));
                        }
                    }

                    victim.ApplyDamage(dmg);
                }
            }
        }

        /// <summary>
        /// Non-crit damage through the full buff chain.
        /// </summary>
        public Damage GetNormalDamage() {
            return GetNormalDamage(mCurrentDamage, false);
        }

        public Damage GetNormalDamage(BigInteger baseDam, bool crit) {
            // Buff listeners work on a new BigInteger built from baseDam rather than on baseDam
            // itself.
            Damage dam = new Damage(new BigInteger(baseDam), Damage.eDamageType.EDT_Normal, mCharacterInfo.CharacterElement, crit);

            // Order: this character's attack buffs, then the all-hero attack buffs for characters
            // with an avatar path, then splash buffs. The crit damage percent is set after all
            // three.
            if (OnBuffAttackEvent != null) OnBuffAttackEvent(ref dam);
            if (mCharacterInfo.HeroAvatarPath != null && OnBuffAllAttackEvent != null) OnBuffAllAttackEvent(ref dam);
            if (OnBuffSplashEvent != null) OnBuffSplashEvent(ref dam);


            if (crit) {
                dam.CritDamPercent = GetCritDMGRate();
            }

            return dam;
        }

        public float GetNormalAttackSpeed(float baseSpeed) {
            float speedPer = 1f;
            // The multiplier starts at 1 and the base interval is divided by it, so a larger
            // multiplier means faster attacks; the all-hero speed buff also needs an avatar path
            // longer than two characters.
            if (OnBuffSpeedEvent != null) OnBuffSpeedEvent(ref speedPer);
            if (mCharacterInfo.HeroAvatarPath != null && mCharacterInfo.HeroAvatarPath.Length > 2
                && OnBuffAllSpeedEvent != null) OnBuffAllSpeedEvent(ref speedPer);

            return baseSpeed / speedPer;
        }

        public float GetCritRate() {
            float critRate = mCharacterInfo.CritChange;
            if (OnBuffCritRateEvent != null) OnBuffCritRateEvent(ref critRate);
            if (mCharacterInfo.HeroAvatarPath != null && 
                OnBuffAllCritRateEvent != null) OnBuffAllCritRateEvent(ref critRate);
            // Capped at 1 with no lower bound; a negative rate never crits in GenerateCrit.
            return Mathf.Min(critRate, 1);
        }

        public bool GenerateCrit() {
            float critRate = GetCritRate();
            // A float Random.Range can return exactly 0, so the zero check keeps a 0 rate from
            // ever critting. Example: a rate of 0.25 crits on rolls from 0 to 0.25.
            if ((critRate != 0f) && UnityEngine.Random.Range(0f, 1f) <= critRate) {
                return true;
            }
            return false;
        }

        public float GetCritDMGRate() {
            // Starts from the config crit damage, then applies this character's buffs and, for
            // avatar-path characters, the all-hero buffs; unlike crit rate it has no cap.
            float critDam = mCharacterInfo.CritDamage;
            if (OnBuffCritDamEvent != null) OnBuffCritDamEvent(ref critDam);
            if (mCharacterInfo.HeroAvatarPath != null && OnBuffAllCritDamEvent != null) OnBuffAllCritDamEvent(ref critDam);

            return critDam;
        }

        protected BigInteger GetDPS(BigInteger baseDMG) {
            // Both values run through the same buff chain as real attacks, and the crit one
            // carries CritDamPercent.
            BigInteger normalDMG = GetNormalDamage(baseDMG, false).GetValue();
            BigInteger critDMG = GetNormalDamage(baseDMG, true).GetValue();
            // The crit rate weights the extra crit damage, and the sum is divided by the seconds
            // of the interval; both keep their fractions.
            return (normalDMG + (critDMG - normalDMG) * (BigInteger)GetCritRate()) / (BigInteger)GetNormalAttackSpeed(mCharacterStat.AttackSpeed);
        }

        public virtual void ApplyDamage(Damage _damage) {
            // isAlive
            if (mCurrentHP <= 0) {
                return;
            }

            // Bosses take no damage during a boss attack stage.
            if (mCharacterInfo.Boss && StagesManager.instance.BossAttackStage) {
                return;
            }

            // Listeners may change the incoming damage in place before armor is applied.
            if (OnApplyDamageEvent != null) {
                OnApplyDamageEvent(ref _damage);
            }

            BigInteger realDamage = 0;
            Color hitColor = _damage.IsCrit || _damage.IsSkillDamage ? Color.red : Color.white;

            // Skill hits shake the main camera, which must have a CameraScale component.
            if (_damage.IsSkillDamage) {
                Camera.main.GetComponent<CameraScale>().ShakeCamera(0.3f, 1);
            }

            switch (_damage.DamageType) {
                case Damage.eDamageType.EDT_Normal:
                    // Armor is a flat percent cut. Example: 1000 damage against armor 25 gives
                    // 1000 * 75 / 100 = 750. Armor above 100 makes the result negative, which
                    // raises HP.
                    realDamage = _damage.GetValue()*(100 - mCurrentArmor)/100; // armor
                    if (mCharacterGraphic != null) {
                        mGraphicEffects.Add(mCharacterGraphic.gameObject.AddComponent(typeof(CharacterHurtEffect)));
                        // Only enemies play a hit reaction, and only when not mid attack or skill.
                        if (this is EnemyLogic && mCanBeHit) {
                            mCharacterGraphic.OnHit();

                            // Splash damage is the hit's value times SplashDamage cast to
                            // BigInteger, applied to every other non-null enemy in the wave.
                            // Copying the list to an array first means changes to mEnemies during
                            // the nested ApplyDamage calls don't affect the loop.
                            if (_damage.SplashDamage > 0)
                            {
                                var _enemies = Singleton<WavesManager>.instance.mEnemies.ToArray();
                                Damage _splashDamage = new Damage(_damage.GetValue() * (BigInteger)_damage.SplashDamage, Damage.eDamageType.EDT_Normal, _damage.DamageElement,false);
                                for (int _idx = 0; _idx < _enemies.Length; ++ _idx)
                                {
                                    if (_enemies[_idx] == null || _enemies[_idx].gameObject == this.gameObject)
                                        continue;

                                    _enemies[_idx].ApplyDamage(_splashDamage);
                                }

                            }
                        }
                    }

                    break;
                case Damage.eDamageType.EDT_Heal:
                    realDamage = _damage.GetValue();
                    hitColor = Color.green;
                    Debug.LogError("TODO");
                    break;
            }


            // Only positive amounts get the element multiplier.
            if (realDamage > 0) {
                realDamage *= (BigInteger)GetElementAttackPower(_damage.DamageElement, mCharacterInfo.CharacterElement);
            }

            

            // During a boss attack stage any hit that reaches a hero removes all its remaining HP.
            if (StagesManager.instance.BossAttackStage && this as HeroLogic) {
                realDamage = mCurrentHP; // die all
            }

            mCurrentHP -= realDamage;

            // Negative damage raises HP, so HP is clamped to the buffed maximum.
            if (mCurrentHP > GetMaxHp(mCharacterStat.Hp)) {
                mCurrentHP = GetMaxHp(mCharacterStat.Hp);
            }

            if (_damage.Effects != null) {
                foreach (var effect in _damage.Effects) {
                    // Each listed effect is attached by reflection from the
                    // Stickman.Game.SkillEffect namespace and initialised with this character as
                    // its owner.
                    var newEffect = gameObject.AddComponent(Type.GetType("Stickman.Game.SkillEffect." + effect.ClassName)) as ISkillEffect;
                    newEffect.Init(this, effect);
                }
            }


            if (_damage.mOnHitEffectPrefab != null) {
                var onHit = Instantiate<GameObject>(_damage.mOnHitEffectPrefab);
                // The effect sits at the character's x, with the prefab's own y added to the
                // character's y, and 0.1 lower in z.
                onHit.transform.position = transform.position + new Vector3(0, onHit.transform.position.y, -0.1f);
            }

            // Damage text starts half the collider's world height above the pivot. Negative
            // amounts show a plus and their absolute value, and crit or skill hits are 30% larger.
            if (realDamage != 0) {
                var damageText = FloatingText.CreateFloatingText(transform.position + new Vector3(0, mBoxCollider.size.y * transform.lossyScale.y / 2, -0.1f),
                    "CarterOne", (realDamage < 0 ? "+" : string.Empty) + BigInteger.Abs(realDamage).ToShortDisplayString(), hitColor, FloatingText.TextEffect.Float);

                if (_damage.IsCrit || _damage.IsSkillDamage) {
                    Vector3 scale = damageText.transform.localScale;
                    scale.x *= 1.3f;
                    scale.y *= 1.3f;
                    damageText.transform.localScale = scale;
                }
            }

            // The HP bar update and the death check run after every hit that got past the early
            // returns, including zero damage.
            UpdateHPBar();

            if (mHPBar != null) {
                mHPBar.OnHit();
            }

            if (mCurrentHP <= 0) {
                OnDead();
            }
        }

        protected virtual void UpdateHPBar() {
            if (mHPBar != null) {
                // The ratio keeps its fraction, so half HP shows half the bar.
                mHPBar.SetHPPercen((mCurrentHP / GetMaxHp(mCharacterStat.Hp)).ToFloat());
            }
        }

        public virtual BigInteger GetMaxHP() {
            return GetMaxHp(mCharacterStat.Hp);
        }

        /// <summary>
        /// Buff listeners change the multiplier in place and a hero also gets its evolution boost
        /// as a percent. HP is multiplied by the float with its fraction, so 1.9 gives 1.9 times HP.
        /// </summary>
        protected virtual BigInteger GetMaxHp(BigInteger baseHP) {
            // Works on a new BigInteger built from baseHP, so the caller's value is not scaled.
            BigInteger _baseHp = new BigInteger(baseHP);
            float hpMultiplier = 1f;
            if (OnBuffHPEvent != null) {
                OnBuffHPEvent(ref hpMultiplier);
            }

            if (this as HeroLogic) {
                // Example: an evolution boost of 20 adds 0.2 to the multiplier.
                hpMultiplier += HeroLogic.EvolveStatBoost(mCharacterInfo.id, mCharacterStat.EvolutionLevel) / 100f;
            }

            // The cast keeps the fraction of the multiplier.
            _baseHp *= (BigInteger)hpMultiplier;
            return _baseHp;
        }

        /// <summary>
        /// Setting Died makes CanBeAttacked false and stops EndSkill from replaying the idle
        /// animation; the HP bar is hidden and the death animation is left to the graphic.
        /// </summary>
        public virtual void OnDead(bool onInitStep = false) {
            mCharacterStat.Died = true;
            mGraphicEffects.Clear();

            if (mHPBar != null) {
                mHPBar.gameObject.SetActive(false);
            }

            mCharacterGraphic.OnDead();
        }
        protected static readonly float[][] ElementAttackPower = new float[][] {
        new float[]{0,0,0,0,0,0,0}, 
        new float[]{0,0,(-1),0,1,0,0},
        new float[]{0,1,0,(-1),0,0,0},
        new float[]{0,0,1,0,(-1),0,0},
        new float[]{0,(-1),0,1,0,0,0},
        new float[]{0,0,0,0,0,0,1},
        new float[]{0,0,0,0,0,1,0}
};
        /// <summary>
        /// Targetable only once initialised and before death.
        /// </summary>
        public virtual bool CanBeAttacked() {
            return !mCharacterStat.Died && mIsInited;
        }

        /// <summary>
        /// Sets current damage from the stat and HP to the raw stat HP, with no buffs applied.
        /// </summary>
        public virtual void UpdateCurrentInfo() {
            BigInteger baseDmg = new BigInteger(mCharacterStat.Damage);
            mCurrentDamage = baseDmg;
            mCurrentHP = mCharacterStat.Hp;
        }

        /// <summary>
        /// Needs mActiveSkill, which exists only after InitEvolutionLevel found evolution levels.
        /// </summary>
        public void ResetCooldownSkill() {
            mActiveSkill.ResetCooldown();
        }

        public void OnCastSkill(Skill _skill) {
            // Hit reactions stay off until EndSkill finishes the skill.
            mCanBeHit = false;
            if (OnBuffSkillTimeEvent != null) {
                float buffSkillTime = 0;
                OnBuffSkillTimeEvent(ref buffSkillTime);

                // Skill-time buffs cut the cooldown by a fraction. Example: cooldown 10 with a
                // buff of 0.3 gives 7; a buff of 1 or more gives 0.
                float newCoolDown = _skill.CooldownTimer * (1 - buffSkillTime);
                if (newCoolDown < 0) {
                    newCoolDown = 0;
                }

                _skill.CooldownTimer = newCoolDown;
            }

            // While mCurrentSkill is set, normal attacks neither time nor start.
            mCurrentSkill = _skill;

            // Stops any tweens running on the transform before the skill.
            DOTween.Kill(transform);

            // With no animation the skill applies and ends at once; otherwise the graphic plays
            // it, and the apply and end steps are left to EventApplySkill and EndSkill.
            if (string.IsNullOrEmpty(_skill.Stat.AnimationName)) {
                EventApplySkill();
                EndSkill();
            } else {
                mCharacterGraphic.PlaySkill(_skill.Stat);
            }
        }

        public void EndSkill() {
            // A KamehaSkill stays current until its CanEnd is true, so calls before then change
            // nothing and normal attacks stay paused.
            if (!(mCurrentSkill is KamehaSkill) || (mCurrentSkill as KamehaSkill).CanEnd) {
                mCanBeHit = true;

                mCurrentSkill.OnEndSkill();
                mCurrentSkill = null;

                if (!mCharacterStat.Died) {
                    mCharacterGraphic.PlayAnimation(mCharacterGraphic.IdleAnim.name);
                }
            }
        }

        public void EventApplySkill() {
            // Needs a skill in progress; mCurrentSkill is null between skills.
            mCurrentSkill.OnEventApplySkill();
        }

        public void DoneInitCharacter() {
            // Marks the character ready without running CharacterStart.
            mIsInited = true;
        }

        public void AddEffectPrefab(EffectInfo fxInfo) {
            // Nothing spawns without an EffectInfo and a prefab path.
            if (fxInfo == null || string.IsNullOrEmpty(fxInfo.PrefabPath)) {
                return;
            }

            Transform parent = null;
            Vector3 newPos = transform.position;
            // With AddToObject the effect is parented to this character. In both cases a non-empty
            // Position adds its first three entries as a world offset, so it needs at least three.
            if (fxInfo.AddToObject) {
                parent = transform;
                if (fxInfo.Position != null && fxInfo.Position.Count > 0) {
                    newPos = transform.position + new Vector3(fxInfo.Position[0], fxInfo.Position[1], fxInfo.Position[2]);
                }
                else {
                    newPos = transform.position;
                }
            }
            else {
               if (fxInfo.Position != null && fxInfo.Position.Count > 0) {
                    newPos = transform.position + new Vector3(fxInfo.Position[0], fxInfo.Position[1], fxInfo.Position[2]);
                }
            }

            if (parent != null) {
                var newFx = UnityEngine.Object.Instantiate<GameObject>(ResourceManager.Load<GameObject>(GameDefaultConfig.AssetBundles_Prefix + fxInfo.PrefabPath),
                            newPos, Quaternion.identity, parent);

                // The configured scale is set only on parented effects, as local scale.
                if (fxInfo.Scale != null && fxInfo.Scale.Count > 0) {
                    newFx.transform.localScale = new Vector3(fxInfo.Scale[0], fxInfo.Scale[1], fxInfo.Scale[2]);
                }
            }
            else {
                UnityEngine.Object.Instantiate<GameObject>(ResourceManager.Load<GameObject>(GameDefaultConfig.AssetBundles_Prefix + fxInfo.PrefabPath),
                            newPos, Quaternion.identity);
            }
        }
    }
}

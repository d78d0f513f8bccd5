/*
 * Flies a tappable fairy along a fixed path and, on its first tap, grants one random reward before
 * removing itself. Start sets up the path tween. Update turns left clicks that hit this collider
 * into OnTouchFairy and mirrors the sprite to face its motion. OnTouchFairy stops the path and
 * hands off to GetTreasure. The static chapter bonus is shared by every fairy and adds to the
 * booster bonus that scales each reward, and an untapped fairy is destroyed when its path tween
 * completes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using AFramework;
using Stickman.Manager;
using Stickman.Config;
using Stickman.UI;
using Stickman.Ads;
using UnityEngine.Events;

namespace Stickman.Game
{
    public class FairyController : MonoBehaviour
    {
        public Vector3[] FairyPaths;

        bool bHaveTouched = false;

        Vector3 TargetPos;

        string mRewardText = string.Empty;
        string mRewardName = string.Empty;
        Sprite mRewardIcon;

        Vector3 mLastPos;

        void Start()
        {
            transform.position = FairyPaths[0];
            TargetPos = FairyPaths[FairyPaths.Length - 1];

            // The whole path takes 20 seconds at constant speed, after which OnFairyDone destroys
            // the object.
            transform.DOPath(FairyPaths, 20.0f, PathType.CatmullRom).SetEase(Ease.Linear).OnComplete(OnFairyDone);

            if(!SingletonMono<TutorialManager>.instance.IsCompleteTutorial((int)ETutorial.Click_Fairy) && !CutSceneManager.instance.IsOnCutScene)
                SingletonMono<TutorialManager>.instance.TriggerTutorial((int)ETutorial.Click_Fairy);

            mLastPos = transform.position;
            transform.GetChild(0).DOLocalRotate(new Vector3(0.0f, 0.0f, 180.0f), 0.1f).SetLoops(-1);
        }

        static int ChapterFairyBonusValue = 0;
        public static int ChapterFairyBonus
        {
            // The setter only ever raises the stored value, so setting 20 and then 10 leaves 20;
            // GetTreasure reads the field directly since there is no getter.
            set
            {
                if (value > ChapterFairyBonusValue)
                {
                    ChapterFairyBonusValue = value;
                }
            }
        }

        void OnFairyDone()
        {
            Destroy(gameObject);
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (SingletonMono<TutorialManager>.instance.OnTutorial || !EventSystem.current.IsPointerOverGameObject())
                {
                    Vector3 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    // Converts the click to world space and casts a 2D ray from there; only a hit
                    // on this object's own collider counts as a touch.
                    RaycastHit2D hit2d = Physics2D.Raycast(touchPos, Camera.main.transform.forward);
                    if (hit2d != null && hit2d.collider != null && hit2d.collider.gameObject == this.gameObject)
                    {
                        OnTouchFairy();
                    }
                }
            }

            // Compares this frame's position with the last one to mirror the sprite horizontally:
            // moving right gives a positive x scale, while moving left or standing still gives a
            // negative one.
            Vector3 distance = transform.position - mLastPos;
            Vector3 targetScale = transform.localScale;
            if (distance.x > 0.0f)
            {
                targetScale.x = Mathf.Abs(targetScale.x);
            }
            else
            {
                targetScale.x = -Mathf.Abs(targetScale.x);
            }
            transform.localScale = targetScale;

            mLastPos = transform.position;
        }

        void OnTouchFairy()
        {
            if(GetComponent<TutorialButton>() != null)
            {
                Destroy(GetComponent<TutorialButton>());
            }

            // Taps after the first do nothing more, so the reward and achievement are granted once
            // per fairy.
            if (bHaveTouched)
            {
                return;
            }
            Singleton<AchievementManager>.instance.AchievementAdd((int)AchievementManager.EAchievementType.PLUCK_CAT_BUTT);
            bHaveTouched = true;

            // Killing the transform's tweens also cancels the path's OnComplete, so removal falls
            // to the delayed Destroy in GetTreasure; the child's spin tween targets another
            // transform and keeps running.
            DOTween.Kill(transform);
            transform.DOMove(TargetPos, 0.5f);

            GetTreasure();
        }

        void GetTreasure()
        {
            bool bHaveAd = false;

            // One roll in 0 to 99 picks the reward: 0 to 77 gives gold, 78 and 79 give gems, and
            // 80 to 99 give a speed buff.
            int rd = Random.Range(0, 100);
            PassiveSkill speedBuffSkill = null;
            // Bonus is a percentage based at 100: a booster bonus of 30 plus a chapter bonus of 20
            // gives 150, which scales the reward by 1.5.
            int bonus = 100 + BoosterUpgradeTemplate.GetBoosterFairyBonus(SingletonMono<GameDataManager>.instance.GetBoosterFairyLevel()) + ChapterFairyBonusValue;
            if (rd < 78)
            {
                //gold
                mRewardName = "Bag of Golds";
                mRewardIcon = ResourceManager.Load<Sprite>(string.Empty);

                int getGoldPer = 120;
                // Within the gold band, the multiplier on the stage's enemy gold grows with the
                // roll: 0 to 34 gives 50, 35 to 59 gives 80 and 60 to 77 keeps 120.
                if (rd < 35)
                {
                    getGoldPer = 50;
                }
                else if (rd < 60)
                {
                    getGoldPer = 80;
                }

                BigInteger goldCount = Singleton<StagesManager>.instance.EnemyGold * getGoldPer + Singleton<StagesManager>.instance.mDifficultLevel;
                // With the double-gold buff the amount is multiplied by 2 plus the gold booster
                // percentage, so a booster bonus of 50 gives 2.5 times.
                if (SingletonMono<GameDataManager>.instance.IsDoubleGoldBuff())
                {
                    goldCount = goldCount * (2 + BoosterUpgradeTemplate.GetBoosterGoldBonus(SingletonMono<GameDataManager>.instance.GetBoosterGoldLevel()) / 100.0f);
                }
                if(bonus > 100)
                {
                    goldCount *= (bonus / 100.0f);
                }

                // Half the time, when a rewarded video is available, the gold is offered through
                // the ad popup at three times the amount instead of being dropped here.
                if(UnityEngine.Random.Range(0, 100) < 50 && SingletonMono<AdsManager>.instance.IsVideoAvaiable())
                {
                    bHaveAd = true;
                    BigInteger goldShow = goldCount * 3;
                    mRewardText = ("+" + goldCount.ToDisplayString());
                    PopupEnhanceRewardAds.Show(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_FAIRY_TITLE"), SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_BAG_OF_GOLD"),
                        SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_FAIRY_DES"), 0, goldShow, TrackType.FAIRY_GOLD.ToString());
                }
                else
                {
                    mRewardText = ("  A Fairy gave you " + goldCount.ToDisplayString() + " Golds!  ");
                    Singleton<WavesManager>.instance.SpawnGoldRain(goldCount, 15);
                }
            }
            else if (rd < 80)
            {
                //gem
                // The int overload of Random.Range excludes its upper bound, so this gives 1 to 5
                // gems before the bonus.
                float gemCount = Random.Range(1, 6);
                if(bonus > 100)
                {
                    gemCount *= (bonus / 100.0f);
                }
                mRewardText = "  A Fairy gave you " + Mathf.RoundToInt(gemCount) + " Gems!  ";
                DropItemLogic.CreateDropItem(DropItemLogic.eItemType.Diamond, Mathf.RoundToInt(gemCount), new Vector3(0.0f, 10.0f, 0.0f), DropItemLogic.eDirectionType.Point);
            }
            else
            {
                //skill
                SkillEffectStat effStat = new SkillEffectStat();
                effStat.ClassName = "SpeedBuffAll";
                // Random.Range(1, 5) gives 1 to 4, so the buff is 50 to 200 percent speed for 30
                // seconds before the bonus.
                effStat.Damage = Random.Range(1, 5) * 50;
                effStat.Duration = 30.0f;
                if(bonus > 100)
                {
                    // Multiplying before dividing applies the bonus as a percentage: 100 with a
                    // bonus of 150 becomes 15000 and then 150.
                    effStat.Damage *= (bonus);
                    effStat.Damage /= 100;
                }

                SkillStat skillStat = new SkillStat();
                skillStat.SkillEffects = new System.Collections.Generic.List<SkillEffectStat>();
                skillStat.SkillEffects.Add(effStat);

                PassiveSkill skill = new PassiveSkill();
                skill.Init(skillStat, Singleton<HeroesManager>.instance.GetLeaderHero());
                skill.ActiveSkill();

                speedBuffSkill = skill;
                mRewardText = ("+" + effStat.Damage + "% SPD in ");
                mRewardIcon = null;
            }

            // Only the speed buff sets speedBuffSkill, so only that reward shows the HUD buff indicator.
            if (!bHaveAd && speedBuffSkill != null)
            {
                BattleHUD_BottomLeft.ActiveFairyBuff(mRewardText, speedBuffSkill);
            }
            
            Destroy(gameObject, 1.0f);
        }
    }
}

/*
 * Pooled pickup for dropped coins, diamonds, equipment or chests. CreateDropItem takes an instance
 * from the pool built by Init, picks sprite and scale for the reward type, places it at the
 * background's drop depth, optionally launches it upward with a random sideways push, and pops its
 * scale in. Update counts down a minimum show time; a touch that begins within range, or the
 * countdown running out, collects it. Coins and diamonds grant their reward, a label and sound may
 * play, and the item returns to the pool.
 */
using AFramework;
using DG.Tweening;
using Stickman.Config;
using Stickman.Manager;
using System;
using UnityEngine;

namespace Stickman.Game
{
    public class DropItemLogic : PooledObject
    {
        public enum eItemType
        {
            None,
            Coin,
            Diamond,
            Equipment,
            Chest
        }

        public enum eDirectionType
        {
            Point,
            ToCenter,
        }

        private static DropItemLogic sPrefab = null;
        /// <summary>
        /// Shared by all drop items, so a burst of pickups plays the collect sound at most once per
        /// cooldown.
        /// </summary>
        private static long sLastSFXTime = 0;
        /// <summary>
        /// Together with sSameValueCount, thins out floating labels when many coins of the same
        /// amount are collected.
        /// </summary>
        private static BigInteger sLastCoinRewardValue = 0;
        private static uint sSameValueCount = 0;

        public const string GOLD_DROP_IMAGE = "";
        private const float COLLECT_RANGE = 2.5f;            // 화면에 부딪힌 위치~실제 획득 위치의 거리
        private const float MIN_SHOW_TIME = 2.5f;            // 아이템이 화면에 표시되는 최소 시간. Monster가 드랍 후 바로 파괴되면 드랍 아이템이 안떨어지는 경우 발생.
        /// <summary>
        /// DateTime ticks are 100 ns, so 500000 ticks is 0.05 s between collect sounds.
        /// </summary>
        private const int DROPITEM_SOUND_COOLDOWN_TIME = 500000;

        public Sprite GoldSprite;
        public Sprite DiamondSprite;
        public Sprite[] ChestSprite;
        public SpriteRenderer ItemImage;
        public Rigidbody2D ItemBody;

        private static Vector3 sDefaultScale;

        /// <summary>
        /// A boxed BigInteger for coins and a boxed int for diamonds; the unboxing casts in Update
        /// need exactly these types.
        /// </summary>
        private object mRewardValue;
        private eItemType mRewardType;
        /// <summary>
        /// Seconds left before automatic collection; negative means collected, which stops Update.
        /// </summary>
        private float mTime;

        public DropItemLogic()
        {

        }

        /// <summary>
        /// Must run before CreateDropItem: loads the prefab, keeps its scale as the pop-in target
        /// and prefills the pool with cacheNum instances.
        /// </summary>
        public static void Init(int cacheNum)
        {
            sPrefab = ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/Common/Prefabs/DropItemPrefab.prefab").GetComponent<DropItemLogic>();
            sDefaultScale = sPrefab.transform.localScale;
            ObjectPool.CachePool(sPrefab, cacheNum);
        }

        private void Update()
        {
            // Stays idle until CreateDropItem resets the timer on reuse.
            if (mTime < 0)
            {
                return;
            }

            mTime -= Time.deltaTime;

            bool isSoundPlayedForAction = false;
            Touch[] touches = Input.touches;
            // Only touches in their Began phase count; the first one within COLLECT_RANGE ends the
            // search.
            foreach (Touch touch in touches)
            {
                if (touch.phase != TouchPhase.Began)
                {
                    continue;
                }

                Vector3 touchPos = Camera.main.ScreenToWorldPoint(touch.position);

                // The cast to Vector2 drops z, so only the on-screen XY distance matters.
                float distance = ((Vector2)(touchPos - gameObject.transform.position)).magnitude;
                if (distance <= COLLECT_RANGE)
                {
                    // A negative time both triggers collection below and records that the player
                    // tapped the item.
                    mTime = -1;
                    isSoundPlayedForAction = true;
                    break;
                }
            }

            // Reached by a tap or when the 2.5 s show time runs out, so every drop is collected
            // eventually.
            if (mTime < 0)
            {
                switch (mRewardType)
                {
                    case eItemType.Coin:
                        {
                            long currentTime = DateTime.Now.Ticks;

                            bool bSound = (currentTime - sLastSFXTime) > DROPITEM_SOUND_COOLDOWN_TIME;
                            // A label shows for a new amount, when the shared repeat counter hits
                            // a multiple of four, when the sound cooldown has passed, or on a tap.
                            // Example: counter at 0 and five automatic 10-gold pickups within 0.05
                            // s: the first shows (new amount), the next three count to 3, the
                            // fifth shows (counter 4).
                            if (sLastCoinRewardValue != (BigInteger)mRewardValue || ++sSameValueCount % 4 == 0 || bSound || isSoundPlayedForAction)
                            {
                                sLastCoinRewardValue = (BigInteger)mRewardValue;
                                FloatingText.CreateFloatingText(transform.position, "CarterOne", sLastCoinRewardValue.ToShortDisplayString(), Color.yellow, FloatingText.TextEffect.Float);
                            }
                            if (bSound)
                            {
                                sLastSFXTime = currentTime;
                                SingletonMono<SoundManager>.instance.PlaySFX(GameDefaultConfig.Sound_Sfx_CollectCoin);
                            }

                            // Gold is added whether or not a label or sound appeared.
                            SingletonMono<GameDataManager>.instance.AddGold((BigInteger)mRewardValue);
                            break;
                        }
                    case eItemType.Diamond:
                        {
                            long currentTime = DateTime.Now.Ticks;

                            if (currentTime - sLastSFXTime > DROPITEM_SOUND_COOLDOWN_TIME)
                            {
                                sLastSFXTime = currentTime;
                                SingletonMono<SoundManager>.instance.PlaySFX(GameDefaultConfig.Sound_Sfx_CollectCoin);
                            }

                            SingletonMono<GameDataManager>.instance.AddDiamond((int)mRewardValue);
                            break;
                        }
                    // These types only play the sound here; no reward is granted in this method.
                    case eItemType.Equipment:
                    case eItemType.Chest:
                        {
                            long currentTime = DateTime.Now.Ticks;

                            if (currentTime - sLastSFXTime > DROPITEM_SOUND_COOLDOWN_TIME)
                            {
                                sLastSFXTime = currentTime;
                                SingletonMono<SoundManager>.instance.PlaySFX(GameDefaultConfig.Sound_Sfx_CollectCoin);
                            }

                            break;
                        }
                    default:
                        Debug.LogError("DropItemLogic: invalid reward type");
                        break;
                }

                // Stops the scale-in tween so it cannot keep scaling the instance once pooled.
                transform.DOKill();
                ReturnToPool();
            }
        }

        public static DropItemLogic CreateDropItem(eItemType rewardType, object rewardValue, Vector3 fromPos, eDirectionType direction)
        {
            // Requires Init first; a reused instance keeps its old sprite and scale until
            // overwritten below.
            DropItemLogic item = ObjectPool.GetPool(sPrefab).GetObject() as DropItemLogic;

            Vector3 newScale = sDefaultScale;

            switch (rewardType)
            {
                case eItemType.Coin:
                    item.ItemImage.sprite = item.GoldSprite;
                    item.ItemImage.transform.localScale = Vector3.one;
                    item.transform.localScale = Vector3.one;
                    item.mRewardValue = rewardValue;
                    break;
                case eItemType.Diamond:
                    item.ItemImage.sprite = item.DiamondSprite;
                    item.ItemImage.transform.localScale = Vector3.one;
                    item.transform.localScale = Vector3.one;
                    item.mRewardValue = rewardValue;
                    break;
                case eItemType.Equipment:
                    {
                        Sprite spr = ResourceManager.Load<Sprite>((string)rewardValue);
                        var scale = Vector3.one;
                        // Sizes the sprite to match the gold sprite's bounds; a 2-unit-wide sprite
                        // against a 1-unit gold sprite gets x scale 0.5.
                        scale.x = item.GoldSprite.bounds.size.x / spr.bounds.size.x;
                        scale.y = item.GoldSprite.bounds.size.y / spr.bounds.size.y;
                        item.ItemImage.sprite = spr;
                        item.ItemImage.transform.localScale = scale;
                        newScale *= 1.2f;
                        break;
                    }
                case eItemType.Chest:
                    // rewardvalue is chest grade
                    {
                        // rewardValue must be a boxed int within ChestSprite's bounds.
                        Sprite spr = item.ChestSprite[(int)rewardValue];
                        var scale = Vector3.one;
                        scale.x = item.GoldSprite.bounds.size.x / spr.bounds.size.x;
                        scale.y = item.GoldSprite.bounds.size.y / spr.bounds.size.y;
                        item.ItemImage.sprite = spr;
                        item.ItemImage.transform.localScale = scale;
                        newScale *= 1.2f;
                        break;
                    }
                default:
                    Debug.LogError("DropItemLogic: invalid reward type");
                    // Returns the instance as fetched, skipping position, timer and launch setup.
                    return item;
            }

            // Only x and y come from the source; z is the background manager's DropItemZ.
            fromPos.z = SingletonMono<BackgroundManager>.instance.DropItemZ;
            item.transform.position = fromPos;
            item.mRewardType = rewardType;
            // A non-negative timer makes a reused instance active in Update again.
            item.mTime = MIN_SHOW_TIME;

            switch (direction)
            {
                case eDirectionType.Point:

                    break;
                case eDirectionType.ToCenter:
                    {
                        // The sideways part points toward x = 0: a drop at x 3 gets x in -0.7..0
                        // with y 1, normalized, then a force of 900 to 1200 sends it up and
                        // inward.
                        var directionVec = new Vector2(UnityEngine.Random.Range(0f, 0.7f)*(fromPos.x >= 0f ? -1 : 1), 1).normalized;
                        item.ItemBody.AddForce(directionVec * UnityEngine.Random.Range(900, 1200));
                    }
                    break;
                default:
                    Debug.LogError("DropItemLogic: invalid direction");
                    break;
            }

            // Starts at one hundredth of the current scale and grows to newScale over 0.4 s;
            // equipment and chests end at 1.2 times the prefab scale.
            item.transform.localScale *= 0.01f;
            item.transform.DOScale(newScale, 0.4f);

            return item;
        }
    }
}

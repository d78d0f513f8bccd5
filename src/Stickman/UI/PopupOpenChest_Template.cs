/*
 * Shows one reward card from a chest opening, tinted by its rarity, with the icon and amount for
 * its gacha type. Init fills the card, and Add merges further rewards of the same kind into it, so
 * the count and total grow after the first fill. The background starts almost invisible in Start
 * and grows to full size when PlayAnimation runs. UpdateAmount is the single place that writes the
 * amount and count labels.
 */
using AFramework;
using AFramework.UI;
using DG.Tweening;
using Stickman.Config;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI
{
    /// <summary>
    /// Popup open chest template.
    /// </summary>
    public class PopupOpenChest_Template : UIBehaviour
    {
        #region Public variables
        public Text RarityText;
        public Text TotalCardText;
        /// <summary>
        /// One object per gacha type, indexed by the enum's integer value.
        /// </summary>
        public GameObject[] ItemImage;
        public Image HeroIcon;
        public Image EquipIcon;
        public Text TotalAmoutText;
        public Text ItemNameText;
        public GameObject Background;
        [HideInInspector]
        public PopupAllShop_GachaTab.GachaType Type;
        [HideInInspector] 
        public PopupAllShop_GachaTab.GachaRarity RewardRarity;
        public BigInteger Amount;
        #endregion

        #region Private variables
        /// <summary>
        /// Number of rewards merged into this card. It starts at 1 for the first reward, and Init
        /// does not reset it.
        /// </summary>
        private int TotalCard = 1;
        #endregion

        #region Monobehavious
        private void Start ()
        {
            // Scaling to near zero rather than zero keeps the transform non-degenerate while the
            // card stays effectively hidden until PlayAnimation.
            Background.transform.localScale = new Vector3(0.0001f, 0.0001f, 0.0001f);
        }
        #endregion

        #region Public functions
        public void PlayAnimation()
        {
            SingletonMono<SoundManager>.instance.PlaySFX("Assets/Resources_Asset/Common/Sound/SFX/Upgrade.mp3");
            Background.SetActive(true);
            // Grows the background from its tiny Start scale to full size over 0.25 seconds.
            Background.transform.DOScale(1, 0.25f);
        }
        public void Init(PopupAllShop_GachaTab.GachaType type, PopupAllShop_GachaTab.GachaRarity rewardRarity, string rewardName, BigInteger amount, string rewardImagePath)
        {
            Type = type;
            RewardRarity = rewardRarity;
            Amount = amount;
            // Normal, and any rarity not listed below, keeps index 0. Rare, Epic and Legend map to
            // 1, 2 and 3, so the config array needs at least four entries.
            Color rarityColor = GameDefaultConfig.EquipmentRarityColor[0];
            switch (rewardRarity)
            {
                case PopupAllShop_GachaTab.GachaRarity.Normal:
                    break;
                case PopupAllShop_GachaTab.GachaRarity.Rare:
                    rarityColor = GameDefaultConfig.EquipmentRarityColor[1];
                    break;
                case PopupAllShop_GachaTab.GachaRarity.Epic:
                    rarityColor = GameDefaultConfig.EquipmentRarityColor[2];
                    break;
                case PopupAllShop_GachaTab.GachaRarity.Legend:
                    rarityColor = GameDefaultConfig.EquipmentRarityColor[3];
                    break;
            }
            RarityText.color = rarityColor;
            ItemNameText.color = rarityColor;

            RarityText.text = RewardRarity.ToString();
            ItemNameText.text = rewardName;
            for (int i = 0; i < ItemImage.Length; i++)
            {
                // Only the image whose array position equals (int)Type stays active. For example,
                // if Type's value is 1, then only ItemImage[1] shows.
                ItemImage[i].gameObject.SetActive(i == (int)Type);
            }
            // Types other than Equipment and Piece leave both icons unchanged.
            switch (Type)
            {
                case PopupAllShop_GachaTab.GachaType.Equipment:
                    EquipIcon.sprite = ResourceManager.Load<Sprite>(rewardImagePath);
                    break;
                case PopupAllShop_GachaTab.GachaType.Piece:
                    HeroIcon.sprite = ResourceManager.Load<Sprite>(rewardImagePath);
                    break;
            }
            UpdateAmount();
        }
        public void UpdateAmount()
        {
            // Only merged equipment shows a total and a count. For example, Init with 100 followed
            // by Add(50) gives "Total: 150" and "x2".
            if (Type == PopupAllShop_GachaTab.GachaType.Equipment && TotalCard > 1)
            {
                TotalAmoutText.text = "Total: " + Amount.ToDisplayString();
                TotalCardText.text = "x" + TotalCard.ToString();
            }
            else
            {
                TotalAmoutText.text = Amount.ToDisplayString();
                TotalCardText.text = string.Empty;
            }
        }
        /// <summary>
        /// Each call counts one more reward and adds its amount to the running total before the
        /// labels refresh.
        /// </summary>
        public void Add(BigInteger amount)
        {
            TotalCard++;
            Amount += amount;
            UpdateAmount();
        }
        #endregion
    }
}

/*
 * Static defaults shared across the game: bundle names and asset paths for heroes, sounds,
 * equipment art and effects, plus prices, pool sizes, limits, colors and broadcaster event names.
 * const members are compiled into every caller. Static fields are read at run time and, unless
 * they are readonly, can be reassigned.
 */
using UnityEngine;

namespace Stickman.Config
{
    public class GameDefaultConfig
    {
        /// <summary>
        /// Indexes 0 to 5 map straight to bundle names. AssetBundles_Heroes does no range check, so
        /// any other heroId throws IndexOutOfRangeException.
        /// </summary>
        public static readonly string[] assetBundles_Heroes = new string[] { "hero_goku","hero_vegeta","hero_buu","hero_cat","hero_alad","hero_beerus" };
		public static string AssetBundles_Heroes(int heroId)
		{
			return assetBundles_Heroes[heroId];
		}
        /// <summary>
        /// Lines up index for index with assetBundles_Heroes. Only index 1 names an idle animation;
        /// every other entry is null.
        /// </summary>
        public static readonly string[] HeroUI_Custom_IdleAnimation = new string[] {null,"idle_avatar",null,null, null,null };
        
        /// <summary>
        /// A prefix shared by the asset paths below, which are written out in full rather than
        /// built from it.
        /// </summary>
        public const string AssetBundles_Prefix = "Assets/App/Dlc/HD/";

        public static string AssetHeroPath
        {
            get
            {
                    return "Assets/App/DLC/HD/Hero/";
            }
        }

        /// <summary>
        /// Bundle names, unlike asset paths, are bare identifiers with no folders or extensions.
        /// </summary>
        public static string AssetBundles_Common_Enemy = "enemy_common";
        public static string AssetBundles_Common = "common";
		public static string AssetBundles_BG_City = "bg_city";
		/// <summary>
		/// Five battle loops. The field is not readonly, so the whole array can be swapped at run
		/// time.
		/// </summary>
		public static string[] Sound_Music_Normal = new string[]{
			"Assets/App/Dlc/HD/Common/Sound/Battle/Loop 2c.mp3",
			"Assets/App/Dlc/HD/Common/Sound/Battle/Loop 3f.mp3",
			"Assets/App/Dlc/HD/Common/Sound/Battle/Loop 5i.mp3",
			"Assets/App/Dlc/HD/Common/Sound/Battle/Loop 6d.mp3",
			"Assets/App/Dlc/HD/Common/Sound/Battle/Loop 6i.mp3"
		};
		/// <summary>
		/// readonly fixes only the array reference; its elements can still be changed.
		/// </summary>
		public static readonly string[] Sound_Sfx_HeroHit = new string[]{
			"Assets/App/Dlc/HD/Common/Sound/SFX/hit_1.wav",
			"Assets/App/Dlc/HD/Common/Sound/SFX/hit_2.wav",
			"Assets/App/Dlc/HD/Common/Sound/SFX/hit_3.wav"
		};

		public const string Sound_Sfx_CollectCoin = "Assets/App/Dlc/HD/Common/Sound/SFX/CollectCoin.mp3";
		public const string Sound_Sfx_Reborn = "Assets/App/Dlc/HD/Common/Sound/SFX/HeroSpawn.mp3";
		public const string Sound_Sfx_Evol = "Assets/App/Dlc/HD/Common/Sound/SFX/HeroEvolution.mp3";
		public const string Sound_Sfx_Upgrade = "Assets/App/Dlc/HD/Common/Sound/SFX/Upgrade.mp3";
		public const string Sound_Sfx_BossAppear = "Assets/App/Dlc/HD/Common/Sound/SFX/Boss_Appear.mp3";
		public const string Sound_Sfx_BossDeath = "Assets/App/Dlc/HD/Common/Sound/SFX/Boss_Death.mp3";
        public const string Sound_Sfx_MonsterDeath = "Assets/App/Dlc/HD/Common/Sound/SFX/MonsterDeath.mp3";
		/// <summary>
		/// Five clips, readonly in the same way as Sound_Sfx_HeroHit.
		/// </summary>
		public static readonly string[] Sound_Sfx_MonsterAppear = new string[] { "Assets/App/Dlc/HD/Common/Sound/SFX/MonsterNoise1.mp3"
		, "Assets/App/Dlc/HD/Common/Sound/SFX/MonsterNoise2.mp3"
		    , "Assets/App/Dlc/HD/Common/Sound/SFX/MonsterNoise3.mp3"
		, "Assets/App/Dlc/HD/Common/Sound/SFX/MonsterNoise4.mp3"
		, "Assets/App/Dlc/HD/Common/Sound/SFX/MonsterNoise5.mp3" };
		public const string Sound_Sfx_KiBlast = "Assets/App/Dlc/HD/Common/Sound/SFX/ki_blast.wav";
		public const string Sound_Sfx_KameBlast = "Assets/App/Dlc/HD/Common/Sound/SFX/kame.wav";
		public const string Sound_Sfx_KiHit = "Assets/App/Dlc/HD/Common/Sound/SFX/ki_blast_explosion.wav";

		public static string ConfigMapDataPath = "Assets/App/Dlc/HD/Common/Config/ConfigMapData.asset";


		/// <summary>
		/// EquipSlotPrice, the three rarity arrays and SELL_MULTIPLIER each hold four entries.
		/// </summary>
		public static int[] EquipSlotPrice = { 1, 2, 3, 5 };
        /// <summary>
        /// The order is common, rare, epic, legend, which matches EquipmentRarityText and
        /// EquipmentRarityColor index for index.
        /// </summary>
        public static string[] EquipmentBackgroundRarity = {   "Assets/App/Dlc/HD/Common/UI/Image/MenuData/Equip/LucGiac_Common.png",
                                                                        "Assets/App/Dlc/HD/Common/UI/Image/MenuData/Equip/Lucgiac_rare.png",
                                                                        "Assets/App/Dlc/HD/Common/UI/Image/MenuData/Equip/Lucgiac_Epic.png",
                                                                        "Assets/App/Dlc/HD/Common/UI/Image/MenuData/Equip/Lucgiac_Legend.png" };
        public const string EquipmentBackgroundDefault = "Assets/App/Dlc/HD/Common/UI/Image/MenuData/Equip/Borderequipement.png";
        public static string[] EquipmentRarityText = { "TXT_RARITY_COMMON", "TXT_RARITY_RARE", "TXT_RARITY_EPIC", "TXT_RARITY_LEGEND" };
        public static Color TabTextNormalColor = new Color(0.21960784f, 0.85882354f, 1f, 0.5019608f);
        public static Color TabTextHighlightColor = new Color(1f, 0.8509804f, 0.21960784f, 0.5019608f);
        public static Color[] EquipmentRarityColor = { new Color(0.9411765f,0.9411765f,0.9411765f),
                                                                    new Color(0f,0f,1f),
                                                                    new Color(0.9411765f,0f,0.9411765f),
                                                                    new Color(0.99215686f,0.78039217f,0.047058824f) };
        public const int MinEquipSlot = 1, MaxEquipSlot = 5;
        public const int EquipmentRandomRange = 10000;
        public static string ShadowImagePath = "Assets/App/Dlc/HD/Common/Effect/shadow.png";


        /// <summary>
        /// A composite format string: string.Format with an element name fills {0} to build the
        /// icon path.
        /// </summary>
        public static string ElementIconPath = "Assets/App/Dlc/HD/Common/UI/Image/Icon/Element/{0}.png";

        public static readonly int[] SELL_MULTIPLIER = { 5, 20, 50, 150 };
        public const float FlyHeight = -2f;
        #region NetWork
        public const string SERVER_HOST = "http://game-server.example:8080/";
        #endregion
        #region Level+Reborn
        public const int MaxDaily = 3;
        #endregion
        #region ADS
        
        public const int MaxDiamondAds = 5;
        public const int DiamondAdsReward = 40;
        #endregion
        #region Pooling
        public const int DropItemPool = 40;
        public const int InstantKillPool = 3;
        public const int LevelUpTextPool = 5;
        public const int FloatingTextPool = 20;

        #endregion
        #region Skill
        public const int GoldRain_Price = 20;
        public const int InstantKill_Price = 40;
        /// <summary>
        /// DoubleGoldBuff_Price, AutoBuff_Price and RevivePrice are the only prices here set to -1
        /// rather than a positive cost.
        /// </summary>
        public const int DoubleGoldBuff_Price = -1;
        public const int DoubleGoldBuff_Cooldown = 3600;
        public const int AutoBuff_Price = -1;
        public const int AutoBuff_Cooldown = 600;


        #endregion

		#region Casino
		public const int CasinoPrice = 10;
		public const int FreeSpinTime = 240;
        public const int NEXT_FREE_GACHA = 240;
		#endregion

        #region Message Broadcaster
        /// <summary>
        /// Each event string equals its constant's name, so the key and the identifier read the
        /// same.
        /// </summary>
        public const string DealDamageEvent = "DealDamageEvent";
        public const string SkillHitEvent = "SkillHitEvent";
        #endregion

		#region EnhanceUpgrade
		public const int EnhanceRewardPrice = 10;
		#endregion

		#region Respawn
		public const int RevivePrice = -1;

		#endregion
		#region Effect

		/// <summary>
		/// Full asset paths with the .prefab extension, under the same Dlc/HD root as the sounds.
		/// </summary>
		public const string KiExploseEffect = "Assets/App/Dlc/HD/Common/Effect/Goku/Effect/KI_EXPLOSION_BLUE.prefab";
		public const string KiFireEffect = "Assets/App/Dlc/HD/Common/Effect/Goku/Effect/KI_FIRE_YELLOW.prefab";
		#endregion
	}
}

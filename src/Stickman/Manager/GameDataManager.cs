using UnityEngine;
using System;
using Stickman;
using Stickman.Manager;
using Stickman.Config;
using Stickman.Game;
using Stickman.Network;
using AFramework;
using AFramework.Analytics;
using com.spacepuppy.Collections;

namespace Stickman.Manager
{
    /// <summary>
    /// String keys that identify reward and buff types.
    /// </summary>
    public class GameRewardType
    {
        public const string GoldMultiplier = "gold_multiplier";
        public const string DamageBuff = "DamageBuff";
        public const string CritDamBuff = "CritDamBuff";
        public const string CritRateBuff = "CritRateBuff";
        public const string HpBuff = "HpBuff";
        public const string SkillDamBuff = "SkillDamBuff";
        public const string SkillTimeBuff = "SkillTimeBuff";
        public const string GoldBossBuff = "GoldBossBuff";
        public const string GoldEnemyBuff = "GoldEnemyBuff";
        public const string SpeedBuff = "SpeedBuff";
        public const string DiamondDropRateBuff = "DiamondDropRateBuff";
        public const string SplashDamBuff = "SplashDamBuff";
        public const string OfflineGoldBuff = "OfflineGoldBuff";
        public const string FairyRewardBuff = "FairyRewardBuff";
        public const string OfflineRawDiamondBuff = "OfflineRawDiamondBuff";
        public const string UnlockMermaid = "UnlockMermaid";
        public const string UnlockJack = "UnlockJack";
        public const string UnlockCat = "UnlockCat";
        public const string UnlockAlad = "UnlockAlad";
        public const string UnlockAutoTap = "UnlockAutoTap";
        public const string UnlockGoldBooster = "UnlockGoldBooster";
        public const string BeastPiece = "BeastPiece";
        public const string MermaidPiece = "MermaidPiece";
        public const string JackPiece = "JackPiece";
        public const string CatPiece = "CatPiece";
        public const string AladPiece = "AladPiece";
        public const string CommonEquip = "CommonEquip";
        public const string RareEquip = "RareEquip";
        public const string EpicEquip = "EpicEquip";
        public const string LegendEquip = "LegendEquip";

        public const string WoodenChest = "WoodenChest";
        public const string GoldenChest = "GoldenChest";
        public const string LegendChest = "LegendChest";

        public const string Diamond = "gem";
    }

    /// <summary>
    /// Saved state of one shop bundle.
    /// </summary>
    [Serializable]
    public class BundleItemData
    {
        public enum eBundleState
        {
            NOT_AVAILABLE = 0,
            CAN_ACTIVE = 1,
            ACTIVATED = 2,
            BOUGHT = 3,
            EXPIRED = 4
        }
        public eBundleState State = eBundleState.NOT_AVAILABLE;
        /// <summary>
        /// Expiry time as a string; empty means none is set.
        /// </summary>
        public string TimeExpired;
        public int TimeRemain = 1;
        public bool IsViewed = true;
    }

	/// <summary>
	/// Progress through one game mode entry.
	/// </summary>
	[Serializable]
	public class GameModeData
	{
		public int Level;
		public int Wave;
		public long StartTime;
		public int DataId;
		public bool Completed;
	}
}

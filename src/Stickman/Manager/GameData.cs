/*
 * Serializable save record for the main player state, read and written as JSON by GameDataManager.
 * The constructor sets the defaults a new save starts from: three empty mode progress tables, a
 * first stage entry, and free gacha and casino times far enough back to count as already passed.
 */
using System;
using System.Collections.Generic;
using com.spacepuppy.Collections;
using AFramework;
using UnityEngine;
using System.Globalization;

namespace Stickman.Manager
{
	[Serializable]
	public class GameData
	{
        [Serializable]
        public class GameModeDataDictionary : SerializableDictionaryBase<int, GameModeData> { }
        [Serializable]
        public class ModeProgressDictionary : SerializableDictionaryBase<int, GameModeDataDictionary> { }
        [Serializable]
        public class BundleItemDictionary : SerializableDictionaryBase<string, BundleItemData> { }


		/// <summary>
		/// Increase this value when the addition does not support compatible.
		/// The SaveGameManager will check to output a help message
		/// </summary>
		public int SAVE_VERSION = 3;
        public int FreeGoldRain = 1;
        public int FreeInstantKill = 1;
        public int RemainDiamondAds = 5;
        /// <summary>
        /// Per-hero daily item counts, rebuilt by GameDataManager on each new UTC day.
        /// </summary>
        public List<int> DailyItemRemain = new List<int>();

        public bool NerverPurchase = true;

        public BigInteger Gold;
		public int Diamond;
		public int Level;
		public int Wave;
		public float OfflineDiamond;
		public int Difficult;
        public ModeProgressDictionary ModeProgress;
		public bool[] DiamondSkillHelp;

		//Buff relative
        public float DoubleGoldBuffTime;
        public float AutoBuffTime;
        public bool AutoPermanent;
        public bool DoubleGoldPermanent;
        public bool DoubleDailyPermanent;

		//Fairy Relative
		public int NumFairy;

		public string NextFreeGacha;
        public string NextFreeCasino;
		/// <summary>
		/// Free chest stock indexed by ChestId; the constructor makes three slots.
		/// </summary>
		public int[] FreeChest;
		/// <summary>
		/// Daily free wooden chest state as GameDataManager uses it: 1 available, -1 just used, 0
		/// waiting for NextFreeGacha.
		/// </summary>
		public int DailyFreeChest;
        public int DailyFreeCasino;
        public string StarterPack1Time;

        public List<String> ClaimedGiftList;
        public BundleItemDictionary BundleData;
        public int BoosterGoldUpgrade;
        public int BoosterFairyUpgrade;
        public int BoosterGoldAdsWatched;
        public int BoosterFairyAdsWatched;
        /// <summary>
        /// UTC day of year of the last daily reset; DayOfYear runs from 1 to 366, so the default 0
        /// forces a reset on the first update.
        /// </summary>
        public int CurrentDay;
        public List<int> MapProgressClaimed;

        public GameData()
		{
			Gold = 0;
			Diamond = 0;
			Level = 1;
			Wave = 0;
			OfflineDiamond = 0;
			Difficult = 1;
            ModeProgress = new ModeProgressDictionary();

            for (int _i = 0; _i < 3; ++_i)
                ModeProgress[_i] = new GameModeDataDictionary();

			// Set the first stage
			GameModeData _firstData = new GameModeData ();
			_firstData.Level = 1;
			_firstData.Wave = 0;

			// Mode 0 gets an entry under key -1 at level 1, wave 0; modes 1 and 2 start empty.
			ModeProgress [0] [-1] = _firstData;

			// GameDataManager uses index 0 as the gold rain help flag and index 2 as the instant
			// kill one.
			DiamondSkillHelp = new bool[4];
			FreeChest = new int[3];
			DailyFreeChest = 1;
            DailyFreeCasino = 1;
            // Setting both next-free times 99 days back makes the first server-time comparison
            // treat them as already passed.
            NextFreeGacha = DateTime.UtcNow.AddDays(-99).ToString(CultureInfo.InvariantCulture);
            NextFreeCasino = DateTime.UtcNow.AddDays(-99).ToString(CultureInfo.InvariantCulture);
            StarterPack1Time = string.Empty;

            DoubleGoldBuffTime = 0;
            AutoBuffTime = 0;
            AutoPermanent = false;
            DoubleGoldPermanent = false;

            ClaimedGiftList = new List<string>();
            BundleData = new BundleItemDictionary();
            NerverPurchase = true;
            BoosterGoldUpgrade = 0;
            BoosterFairyUpgrade = 0;
            CurrentDay = 0;
		}
	}
}

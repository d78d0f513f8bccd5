/*
 * Boots gameplay in a singleton MonoBehaviour. Start makes the second loaded scene active and then
 * runs InitState. InitState sets screen and input options and has each manager register its save
 * data before the single SaveGameManager load. It then initialises the managers, loads the current
 * normal-mode level into StagesManager, builds the BattleHUD and prepares the shared pools. Each
 * frame, Update drives StagesManager unless LoadingState reports a load in progress, and focus
 * changes are forwarded to StagesManager too.
 */
using System;
using System.Collections;
using AFramework;
using Stickman.Ads;
using Stickman.Config;
using Stickman.Manager;
using Stickman.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Stickman.Game
{
    public class GameplayState : SingletonMono<GameplayState>
    {
		/// <summary>
		/// Set to the HUD that InitState instantiates.
		/// </summary>
		public BattleHUD	CurrentMenu;

		public bool PauseGame
		{
			get { return mPauseGame; }
			set { mPauseGame = value; }
		}

		private bool mPauseGame;

		void Start()
		{
			// GetSceneAt indexes the scenes currently loaded, not build indices. Making that scene
			// active puts objects instantiated afterwards into it.
			SceneManager.SetActiveScene( SceneManager.GetSceneAt(1) );
			InitState ();
		}

		public bool InitState()
		{
			// Keeps the device screen from dimming or sleeping during play.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			int pixelDragThreshold = EventSystem.current.pixelDragThreshold;
			// Scales the drag threshold by whole hundreds of dpi, e.g. 5 px at 320 dpi becomes 15.
			// Below 150 dpi, or an unknown dpi of 0, it stays as it is.
			pixelDragThreshold *= Mathf.Max( 1, Mathf.RoundToInt( Screen.dpi / 100f ) );
			EventSystem.current.pixelDragThreshold = pixelDragThreshold;

			ConfigManager.instance.Init();
            {
				//init notification
				NoticeHelper.SetupNotice();
            }

			// register save data

			// tutorial
			TutorialManager.instance.RegisterSaveData();

            // ads
            AdsManager.instance.RegisterSaveData();

			// IAP
			IAPManager.instance.RegisterSaveData();

            // game data
            GameDataManager.instance.RegisterSaveData();

			// item, shop
			InventoryManager.instance.RegisterSaveData();

			// hero
			HeroesManager.instance.RegisterSaveData();

			//Achievement
			AchievementManager.instance.RegisterSaveData();

			// Every RegisterSaveData call sits ahead of the one SaveGameManager.Load call. A
			// registration moved after that load would not take part in it.
			SettingManager.instance.RegisterSaveData();
			DailyRewardManager.instance.RegisterSaveData();

			// load save data
			SaveGameManager.instance.Load(true, true);

			// init
			TimeServer.instance.Init();
			// These Init calls run after the save data is loaded.
			GameDataManager.instance.Init();
			AchievementManager.instance.Init();
			InventoryManager.instance.Init();
			SettingManager.instance.Init();
			HeroesManager.instance.Init();

			// Builds the normal-mode descriptor, then loads it at the level GameDataManager
			// reports as current.
			StagesManager.GameModeInfo modeInfo = new StagesManager.GameModeInfo();
			modeInfo.Type = StagesManager.GameModeType.NORMAL;
			modeInfo.Data = GameDataManager.instance.GetModeData((int)modeInfo.Type)[-1];
			StagesManager.instance.Load(modeInfo, GameDataManager.instance.GetCurrentLevel());
			// Runs after HeroesManager and AchievementManager have been initialised.
			AchievementManager.instance.ActiveAchievementBuff();
			DailyRewardManager.instance.Init();

			//create ui
			CurrentMenu = MenuManager.instance.InstantiateMenu("BattleHUD") as BattleHUD;

			GameDataManager.instance.AddGold(0);
			GameDataManager.instance.AddDiamond(0);
			// Each pool is sized or configured from its own GameDefaultConfig entry.
			DropItemLogic.Init(GameDefaultConfig.DropItemPool);
			TimeEffect.Init(GameDefaultConfig.InstantKillPool);
			BattleHUD_HeroInfo.InitLevelUpPool(GameDefaultConfig.LevelUpTextPool);
			FloatingText.InitCache(GameDefaultConfig.FloatingTextPool);
			PopupMapProcess.TryEarnReward(false);
			// InitState has no failure path; it returns true whenever it completes.
			return true;
		}

		void Update()
		{
			// Stage logic is held while a loading pass is running.
			if (LoadingState.instance.IsLoading)
				return;
			
			StagesManager.instance.Update(Time.deltaTime);
		}

		void OnApplicationFocus(bool focusStatus)
		{
			StagesManager.instance.OnApplicationFocus(focusStatus);
		}

		/// <summary>
		/// Lets code that is not a MonoBehaviour run a coroutine on this object.
		/// </summary>
		public void StartRoutine(IEnumerator _routine)
		{
			StartCoroutine(_routine);
		}
	}
}

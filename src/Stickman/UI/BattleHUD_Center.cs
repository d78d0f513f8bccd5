/*
 * Plays the HUD's map-name and boss-appear animations when the stage manager raises its map-name
 * and boss events. It subscribes in Awake and unsubscribes in OnDestroy, so it reacts only while
 * the HUD object exists.
 */
using AFramework;
using AFramework.UI;
using Stickman.Manager;
using UnityEngine;

namespace Stickman.UI
{
    public class BattleHUD_Center : UIBehaviour
    {
        public Animator MapNameAnim;
        public UnityEngine.UI.Text MapName;
        public Animator BossNameAnim;

        void Awake()
        {
            Singleton<StagesManager>.instance.OnMapNameChanged += OnChangeMapName;
            Singleton<StagesManager>.instance.OnBossAppeared += OnMeetBoss;
        }

        void OnDestroy()
        {
            // The stage manager outlives the HUD.
            Singleton<StagesManager>.instance.OnMapNameChanged -= OnChangeMapName;
            Singleton<StagesManager>.instance.OnBossAppeared -= OnMeetBoss;
        }

        void OnChangeMapName()
        {
            // The event carries no value, so the name is read back from the stage manager before
            // the animation trigger fires.
            MapName.text = Singleton<StagesManager>.instance.GetMapName();
            // The trigger names must match parameters in the animator controllers.
            MapNameAnim.SetTrigger("StartMapName");
        }

        void OnMeetBoss()
        {
            BossNameAnim.SetTrigger("StartBossAppear");
        }
    }
}

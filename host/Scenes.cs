// The start: builds the two scenes the Unity player would load (0 loading, 1 battle) with the
// inspector values the game's scene objects read. Tests boot the game through Boot() too.
using System;
using System.Collections.Generic;
using AFramework;
using Stickman;
using Stickman.Game;
using Stickman.Manager;
using Stickman.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static class Scenes
    {
        /// <summary>Starts the game afresh: a clean engine, the scene builders, then scene 0.</summary>
        public static void Boot()
        {
            // Reset comes first, so every Boot, repeated ones from tests included, starts without
            // the objects and builders of an earlier run.
            EngineLoop.Reset();
            // The builders are registered before LoadScene asks for index 0. BuildBattle is only
            // held for a later load of index 1.
            EngineLoop.RegisterScene(0, BuildLoading);
            EngineLoop.RegisterScene(1, BuildBattle);
            SceneManager.LoadScene(0);
            // A scene loaded this way in Unity takes effect on the next frame, so this frame is
            // what builds the loading scene and lets its objects start.
            EngineLoop.RunFrame();
        }

        static GameObject Make(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                // worldPositionStays is false, so the child keeps its local position, rotation and
                // scale under the parent and not its world ones.
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        static void BuildLoading()
        {
            // Unity UI needs the EventSystem to route pointer input to the loading canvas.
            Make("EventSystem").AddComponent<EventSystem>();
            // Built inactive and woken once its fields are set, as a scene object is.
            GameObject root = Make("LoadingState");
            root.SetActive(false);
            LoadingState loading = root.AddComponent<LoadingState>();
            loading.Canvas = Make("LoadingCanvas", root.transform);
            loading.Canvas.AddComponent<Canvas>();
            loading.LoadingCamera = Make("LoadingCamera", root.transform);
            loading.LoadingCamera.AddComponent<Camera>().enabled = false;
            GameObject text = Make("LoadingText", loading.Canvas.transform);
            text.AddComponent<Text>();
            // LocalizedText sits beside the Text on the same object. Its key and its one argument
            // are set while the root is still inactive, so they are in place before its components
            // wake.
            loading.LoadingText = text.AddComponent<LocalizedText>();
            loading.LoadingText.DefaultKey = "TXT_LOADING_CHARACTER";
            loading.LoadingText.DefaultArgs = new[] { "0" };
            root.SetActive(true);
        }

        static void BuildBattle()
        {
            GameObject camera = Make("Main Camera");
            // The MainCamera tag is what Camera.main looks up in Unity.
            camera.tag = "MainCamera";
            Camera cam = camera.AddComponent<Camera>();
            cam.orthographic = true;
            // An orthographic size of 5 gives a view 10 world units tall. The camera sits at z =
            // -10, facing objects at z = 0.
            cam.orthographicSize = 5f;
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<CameraScale>();

            Make("Manager");

            GameObject ui = Make("UIManager");
            ui.SetActive(false);
            // Adding a RectTransform replaces the plain Transform with one sized 720 by 1280.
            ui.AddComponent<RectTransform>().sizeDelta = new Vector2(720, 1280);
            ui.AddComponent<Canvas>();
            UIManager uiManager = ui.AddComponent<UIManager>();
            // The three groups are siblings in this order. TutorialGroup therefore draws over
            // PopupGroup, which draws over MenuGroup, matching the later-sibling-on-top order that
            // Shell.Find and Show sort by.
            uiManager.MenuGroup = Make("MenuGroup", ui.transform).transform;
            uiManager.PopupGroup = Make("PopupGroup", ui.transform).transform;
            uiManager.TutorialGroup = Make("TutorialGroup", ui.transform).transform;
            ui.SetActive(true);

            GameObject menu = Make("MenuManager");
            menu.SetActive(false);
            // As with UIManager, the data path is set while the object is inactive, so it is in
            // place when the component wakes.
            menu.AddComponent<MenuManager>().DefaultDataPath = "Assets/App/Dlc/HD/UI/MenuPrefabs";
            menu.SetActive(true);

            GameObject tutorial = Make("TutorialManager");
            tutorial.SetActive(false);
            TutorialManager tutorialManager = tutorial.AddComponent<TutorialManager>();
            tutorialManager.ConfigPath = "Assets/App/Dlc/HD/Common/Config/ConfigTutorial.json";
            // The fade prefab is loaded at build time, so the asset must be available at this path
            // whenever the battle scene is built.
            tutorialManager.FadePrefab = ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/UI/Tutorial/TutorialFade.prefab");
            tutorial.SetActive(true);

            // The cut-scene object is parented to the UIManager root and made after the three
            // groups, so it is their last sibling and draws above all of them.
            GameObject cut = Make("CutSceneManager", uiManager.PopupGroup.parent);
            cut.SetActive(false);
            cut.AddComponent<Image>();
            CutSceneManager cutScene = cut.AddComponent<CutSceneManager>();
            cutScene.CutSceneObjs = Make("CutSceneObjs", cut.transform);
            // The cut-scene content starts hidden, even though the manager itself is woken at the
            // end of this block.
            cutScene.CutSceneObjs.SetActive(false);
            Transform objs = cutScene.CutSceneObjs.transform;
            cutScene.BeforeEvolEffect = Make("BeforeEvolEffect", objs);
            cutScene.AfterEvolEffect = Make("AfterEvolEffect", objs);
            cutScene.CharacterImage = Make("CharacterImage", objs);
            cutScene.EvolvedCharacterImage = Make("EvolvedCharacterImage", objs);
            // Each character image gets a RectTransform before its Image and Animator, so both are
            // laid out as UI.
            foreach (GameObject image in new[] { cutScene.CharacterImage, cutScene.EvolvedCharacterImage })
            {
                image.AddComponent<RectTransform>();
                image.AddComponent<Image>();
                image.AddComponent<Animator>();
            }
            cutScene.EvolutionMaterial = new Material((Shader)null);
            // Three star objects are made, Star0 to Star2, all under CutSceneObjs.
            cutScene.Stars = new GameObject[3];
            for (int i = 0; i < cutScene.Stars.Length; i++)
            {
                cutScene.Stars[i] = Make("Star" + i, objs);
            }
            cutScene.SkillDescriptionText = Make("SkillDescriptionText", objs).AddComponent<Text>();
            cutScene.SkillLevelText = Make("SkillLevelText", objs).AddComponent<Text>();
            cutScene.SkillImage = Make("SkillImage", objs).AddComponent<Image>();
            cutScene.HPText = Make("HPText", objs).AddComponent<Text>();
            cutScene.DamageText = Make("DamageText", objs).AddComponent<Text>();
            cutScene.NameText = Make("NameText", objs).AddComponent<Text>();
            cut.SetActive(true);

            GameObject global = Make("UIGlobalInfo");
            global.SetActive(false);
            // The grey material is set before the object wakes, the same pattern as the managers
            // above.
            global.AddComponent<UIGlobalInfo>().GreyMaterial = new Material((Shader)null);
            global.SetActive(true);

            GameObject iap = Make("IAPManager");
            iap.SetActive(false);
            // The package list is assigned before IAPManager wakes.
            iap.AddComponent<IAPManager>().Packages = Packages();
            iap.SetActive(true);

            // These two are added to active objects, so they wake at once, after every manager
            // above already exists.
            Make("BackgroundManager").AddComponent<BackgroundManager>();
            Make("GameplayState").AddComponent<GameplayState>();
        }

        /// <summary>The shop's diamond packs and bundles, as the store sells them.</summary>
        static IAPManager.IAPPackageInfo[] Packages()
        {
            List<IAPManager.IAPPackageInfo> list = new List<IAPManager.IAPPackageInfo>();
            // Pack i gets the id suffix i + 1, so 100 goes with suffix _1 and 1200 with _3.
            int[] diamonds = { 100, 550, 1200 };
            for (int i = 0; i < diamonds.Length; i++)
            {
                list.Add(Package("legacygrimm.grimm.diamonds_" + (i + 1), IAPManager.IAPRewardType.IAPRewardType_Diamond, diamonds[i]));
            }
            // Each public const string on PopupAllShop_PackageTab becomes a bundle id, since
            // IsLiteral selects consts only. Reflection returns the fields in no guaranteed order.
            foreach (System.Reflection.FieldInfo field in typeof(PopupAllShop_PackageTab).GetFields())
            {
                if (field.IsLiteral && field.FieldType == typeof(string))
                {
                    // Each bundle gets one reward of type None with quality 1.
                    list.Add(Package((string)field.GetValue(null), IAPManager.IAPRewardType.IAPRewardType_None, 1));
                }
            }
            return list.ToArray();
        }

        static IAPManager.IAPPackageInfo Package(string id, IAPManager.IAPRewardType type, int quality)
        {
            // Each package holds exactly one reward; for the diamond packs, quality carries the
            // diamond count.
            IAPManager.IAPPackageInfo package = new IAPManager.IAPPackageInfo();
            package.PackageID = id;
            package.Rewards = new[] { new IAPManager.IAPReward { Type = type, Quality = quality } };
            return package;
        }
    }
}

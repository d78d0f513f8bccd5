/*
 * Runs scripted tutorials described by a config table. Callers queue a tutorial ID with
 * TriggerTutorial. Update starts the next queued tutorial as a coroutine when none is running and
 * no cut scene plays, and the coroutine walks through its steps. Each step highlights a named
 * TutorialButton or a viewport area with a mask, can show a hand and localized fairy text, and
 * then waits for a touch inside the mask, a timeout or a skip. Every ending passes through
 * QuitTutorial, which brings back popups, restores the time scale and clears the current tutorial.
 * Completed IDs are kept in a save object that SetData reads back from JSON.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using DG.Tweening;
using Spine;
using System.Collections.Generic;

namespace AFramework
{
    public class TutorialManager : SingletonMono<TutorialManager>, ISaveData
    {
        public enum ETutorialEventTrigger
        {
            StartTutorial,
            CompleteTutorial,
            OPEN_POPUP
        }

        private static int CurrentSaveVersion = 2;

        [Serializable]
        public class TutorialSubStep
        {
            /// <summary>
            /// Four viewport fractions: bottom-left x and y, then top-right x and y. For example,
            /// 0.1, 0.2, 0.5, 0.4 gives a mask centred at viewport point 0.3, 0.3.
            /// </summary>
            public List<float> area;
            public string button;
            public string mask;
            public int click_type;
            /// <summary>
            /// delay and delay_after are measured in scaled seconds, so they stretch or shrink with
            /// the tutorial's time_scale.
            /// </summary>
            public float delay = 0;
            public float delay_after = 0;
            /// <summary>
            /// Real-time seconds to wait for a touch, counted from after delay. A value of 0 or
            /// less waits without limit.
            /// </summary>
            public float duration = 30;
            public string text;
            public bool show_fade_bg = true;
            public bool show_hand = true;
            public bool skip_button = true;
            public bool continue_on_overtime = false;
            /// <summary>
            /// The fairy's viewport x and y. It needs two entries whenever text is set.
            /// </summary>
            public List<float> fairy_pos;
            public bool flip_hand_animation = false;
            /// <summary>
            /// Run after delay_after. Only POP_POPUP is recognised, and other commands are ignored.
            /// </summary>
            public List<string> on_done_commands;
        }

        [Serializable]
        public class TutorialInfo
        {
            public int id;
            public List<TutorialSubStep> steps;
            /// <summary>
            /// Real-time seconds between dequeuing the tutorial and starting it.
            /// </summary>
            public float delay;
            /// <summary>
            /// A negative value leaves Time.timeScale alone. A value of 0 or more is applied while
            /// the tutorial runs and restored when it ends.
            /// </summary>
            public float time_scale = -1;
            /// <summary>
            /// True hides the whole popup group during the tutorial. False first waits until no
            /// popup is open, then closes all popups.
            /// </summary>
            public bool disable_popup = true;
        }

        public class TutorialConfigs : GConfigDataTable<TutorialInfo>
        {
            public TutorialConfigs()
                : base("TutorialConfigs")
            {
            }

            protected override void OnDataLoaded()
            {
                // Indexes the records by id so that GetConfig can find one by its tutorial ID.
                RebuildIndexField<int>("id");
            }

            public List<TutorialInfo> GetConfigList()
            {
                return records;
            }

            public TutorialInfo GetConfig(int id)
            {
                return FindRecordByIndex<int>("id", id);
            }
        }

        private class TutorialSave
        {
            public int SaveVersion = CurrentSaveVersion;
            public List<int> CompleteTutorialIDs = new List<int>() { };
        }

        private class Tutorial
        {
            public int ID;
            public Action OnStartTutorialCallback;
            public Action OnDoneTutorialCallback;
            /// <summary>
            /// One optional callback per step index, run after that step's touch is accepted.
            /// </summary>
            public Action[] OnTouchTutorialCallback;

            public Tutorial(int _id, Action _onStart, Action _onDone, Action[] _onTouch)
            {
                ID = _id;
                OnStartTutorialCallback = _onStart;
                OnDoneTutorialCallback = _onDone;
                OnTouchTutorialCallback = _onTouch;
            }
        }

        /// <summary>
        /// Raised with StartTutorial once a tutorial's waits are over, and with CompleteTutorial on
        /// every quit, including a cancelled start.
        /// </summary>
        public Action<int, ETutorialEventTrigger> OnTutorialEvent;

        private TutorialSave Save;

        /// <summary>
        /// Tutorials waiting to run, in trigger order. TriggerTutorial keeps each ID in it at most
        /// once.
        /// </summary>
        private Queue<Tutorial> mWaitingTutorialQueue = new Queue<Tutorial>();
        public string ConfigPath;
        public GameObject FadePrefab;
        private bool mOnTutorial;
        /// <summary>
        /// Set by a touch inside the mask, or by an overtime with continue_on_overtime. The step
        /// loop waits on it.
        /// </summary>
        private bool mCanContinue;
        public TutorialConfigs mTutorialConfigs;

        #region private var
        private GameObject mTutorialFade;
        private GameObject mTutorialFadeBG;
        private RectTransform mMask;
        private Text mTutorialText;
        private GameObject mTapAnimation;
        private Transform mFairyGroup;
        private Button mSkipButton;
        /// <summary>
        /// Touch area in UI canvas coordinates, kept equal to the mask's rect so touches are
        /// checked against what is highlighted.
        /// </summary>
        private Rect mCanvasTouchRect;
        private GameObject mTargetObject;
        private int mTutorialStep;
        /// <summary>
        /// The time scale to restore on quit. A negative value means the tutorial did not change
        /// it.
        /// </summary>
        private float mScaleTimeSave = 1;

        private Tutorial mCurrentTutorial;
        /// <summary>
        /// Kept so that SkipTutorial can stop the running coroutine.
        /// </summary>
        private IEnumerator mTutorialRoutine;
        /// <summary>
        /// The running tutorial's done callback, for SkipTutorial. It is cleared after every other
        /// ending.
        /// </summary>
        private Action OnDoneTutorial;
        #endregion

        #region public method
        public object GetData()
        {
            return Save;
        }

        public void RegisterSaveData()
        {
            SaveGameManager.instance.RegisterMandatoryData("tutorial_save", this);
        }

        public void SetData(string data)
        {
            // With no saved data, the completion list starts empty.
            if (string.IsNullOrEmpty(data))
            {
                Save = new TutorialSave();
            }
            else
            {
                Save = JsonUtility.FromJson<TutorialSave>(data);
            }

            // IDs 15 and 16 are dropped on every load, every copy, so they never count as complete
            // after a load.
            Save.CompleteTutorialIDs.RemoveAll(id => id == 15);
            Save.CompleteTutorialIDs.RemoveAll(id => id == 16);
        }

        public bool OnTutorial
        {
            get { return mOnTutorial; }
        }

        public bool IsOnTutorial(int id)
        {
            return mCurrentTutorial != null && mCurrentTutorial.ID == id;
        }
        #endregion

        void Start()
        {
            Init(ConfigPath);
        }

        void Update()
        {
            // While a cut scene plays, no tutorial starts and no touches are read.
            if (CutSceneManager.instance.IsOnCutScene)
                return;
            if (this.mCurrentTutorial == null && this.mWaitingTutorialQueue.Count > 0)
            {
                this.mCurrentTutorial = this.mWaitingTutorialQueue.Dequeue();
                // The coroutine is stored in mTutorialRoutine before it starts, so a skip can stop
                // it. The config is looked up by the queued ID.
                if (this.mCurrentTutorial != null)
                    StartCoroutine(mTutorialRoutine = CRStartTutorial(mTutorialConfigs.GetConfig(this.mCurrentTutorial.ID), this.mCurrentTutorial.OnStartTutorialCallback, this.mCurrentTutorial.OnDoneTutorialCallback, this.mCurrentTutorial.OnTouchTutorialCallback));
            }

            if (!mOnTutorial)
                return;

            // Only touch input is read. The touch's screen position goes to world space and then
            // to UI canvas space, so it can be compared with mCanvasTouchRect. One accepted touch
            // per frame is enough.
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Ended)
                {
                    if (mCanvasTouchRect.Contains(UIManager.instance.WorldToUICanvasPos(Camera.main.ScreenToWorldPoint(touch.position))))
                    {
                        OnTouch();
                        break;
                    }
                }
            }
        }

        private IEnumerator CRStartTutorial(TutorialInfo _info, Action _onStart, Action _onDone, Action[] _onTouchs)
        {
            // A real-time wait, so the delay still passes while time is paused.
            yield return new WaitForSecondsRealtime(_info.delay);
            // A cut scene that began during the delay cancels the tutorial without marking it
            // complete, so it can be triggered again.
            if (CutSceneManager.instance.IsOnCutScene)
            {
                // This tutorial has not set the time scale, so QuitTutorial leaves it.
                mScaleTimeSave = -1;
                QuitTutorial(_info.id);
                if (_onDone != null)
                    _onDone();
                OnDoneTutorial = null;
                yield break;
            }

            if (!_info.disable_popup)
            {
                yield return new WaitUntil(() => PopUpManager.instance.GetCurrentPopup() == null);
            }



            // Set only after the waits, so touches made before this are ignored.
            mOnTutorial = true;
            if (OnTutorialEvent != null)
                OnTutorialEvent(_info.id, ETutorialEventTrigger.StartTutorial);

            if (_info.disable_popup)
            {
                UIManager.instance.PopupGroup.gameObject.SetActive(false);
            }
            else
            {
                PopUpManager.instance.PopAllPopup(false);
            }

            mTutorialFade.SetActive(true);
            if (_info.time_scale >= 0)
            {
                // Saves the current scale so that QuitTutorial can put it back.
                mScaleTimeSave = Time.timeScale;
                Time.timeScale = _info.time_scale;
            }
            else
            {
                mScaleTimeSave = -1;
            }


            float startTime = Time.realtimeSinceStartup; //to prevent overtime
            if (_onStart != null)
                _onStart();
            // Stored for SkipTutorial, which has no access to the coroutine's parameters.
            OnDoneTutorial = _onDone;

            this.mTutorialStep = 0;

            for (int i = 0; i < _info.steps.Count; i++)
            {
                TutorialSubStep step = _info.steps[i];

                mTutorialStep = i;

                // Cleared so that a step with no button does not keep following the previous
                // step's target.
                mTargetObject = null;

                mCanContinue = false;
                if (!string.IsNullOrEmpty(step.button))
                {
                    // Matched by GameObject name among the active TutorialButton objects, and the
                    // first match wins.
                    TutorialButton button = Array.Find(FindObjectsOfType<TutorialButton>(), (TutorialButton x) =>
                    {
                        return x.name == step.button;
                    });

                    // A missing button ends the tutorial and marks it complete, just as finishing
                    // it would.
                    if (button == null)
                    {
                        Debug.LogError(string.Format("TutorialButton {0} not found, Tutorial ID: {1} Step {2}", step.button, _info.id, i));
                        Save.CompleteTutorialIDs.Add(_info.id);
                        QuitTutorial(_info.id);
                        if (_onDone != null)
                            _onDone();
                        OnDoneTutorial = null;
                        yield break;
                    }

                    mTargetObject = button.gameObject;

                    // The mask stays hidden and the touch area empty until UpdateMaskPosition
                    // places them over the button inside the wait loop below.
                    mMask.gameObject.SetActive(false);
                    mCanvasTouchRect = Rect.zero;
                    mTapAnimation.SetActive(false);
                }
                else if (step.area != null)
                {
                    // Viewport corners are turned into canvas positions. The centre is their
                    // midpoint and the size is their difference, so the area example gives a mask
                    // spanning 0.4 by 0.2 of the viewport, converted to canvas units.
                    Vector2 bottomleft = UIManager.instance.ViewportToUICanvasPos(new Vector2(step.area[0], step.area[1]));
                    Vector2 topright = UIManager.instance.ViewportToUICanvasPos(new Vector2(step.area[2], step.area[3]));

                    mMask.localPosition = (topright + bottomleft) / 2;
                    mMask.sizeDelta = topright - bottomleft;
                    // The rect is moved to the mask's local position, so the touch test and the
                    // mask share canvas coordinates.
                    mCanvasTouchRect = mMask.rect;
                    mCanvasTouchRect.center = mMask.localPosition;

                    mTapAnimation.SetActive(step.show_hand);
                    mTapAnimation.transform.position = mMask.transform.position;
                }



                mTutorialFadeBG.SetActive(step.show_fade_bg);


                if (step.flip_hand_animation)
                {
                    // Turns the hand 180 degrees about Z to point the other way.
                    mTapAnimation.transform.rotation = Quaternion.Euler(0, 0, 180);
                }
                else
                {
                    mTapAnimation.transform.rotation = Quaternion.identity;
                }

                if (!string.IsNullOrEmpty(step.text))
                {
                    mFairyGroup.gameObject.SetActive(true);
                    // step.text is a localization key, not display text.
                    mFairyGroup.transform.localPosition = UIManager.instance.ViewportToUICanvasPos(new Vector2(step.fairy_pos[0], step.fairy_pos[1]));
                    mTutorialText.text = LocalizationManager.instance.GetLocalizedValue(step.text);
                }
                else
                {
                    mFairyGroup.gameObject.SetActive(false);
                }


                // Touches during this delay already set mCanContinue, so the wait loop can end on
                // its first check.
                if (step.delay > 0)
                    yield return new WaitForSeconds(step.delay);

                // Restarts the timeout clock after the step's delay.
                startTime = Time.realtimeSinceStartup;
                while (!mCanContinue)
                {
                    // SkipTutorial stops this coroutine at once; a cleared mCurrentTutorial also
                    // keeps the remaining steps from running.
                    if (mCurrentTutorial == null)
                        yield break;
                    // A button target is re-measured every frame, so the mask follows it if it
                    // moves or resizes.
                    if (mTargetObject != null)
                        UpdateMaskPosition(step);
                    // For example, with duration 30 and no accepted touch for 30 real seconds, the
                    // step either moves on (continue_on_overtime) or quits with the tutorial
                    // marked complete.
                    if (step.duration > 0 && (Time.realtimeSinceStartup - startTime) >= step.duration)
                    {
                        if (step.continue_on_overtime)
                        {
                            mCanContinue = true;
                        }
                        else
                        {
                            Save.CompleteTutorialIDs.Add(_info.id);
                            QuitTutorial(_info.id);
                            if (_onDone != null)
                                _onDone();
                            OnDoneTutorial = null;
                            yield break;
                        }
                    }    
                    yield return null;
                }

                // The touch is passed on to the highlighted button by invoking the first Button
                // found under the target.
                if (mTargetObject != null)
                {
                    Button targetButton = mTargetObject.GetComponentInChildren<Button>();
                    if (targetButton != null)
                        targetButton.onClick.Invoke();
                }
                // A missing or short callback array is allowed. Step i runs the i-th callback only
                // if it exists.
                if (_onTouchs != null && _onTouchs.Length > i && _onTouchs[i] != null)
                {
                    _onTouchs[i]();
                }

                if (step.delay_after > 0)
                    yield return new WaitForSeconds(step.delay_after);

                if (step.on_done_commands != null && step.on_done_commands.Count > 0)
                {
                    foreach (var item in step.on_done_commands)
                    {
                        ProcessCommand(item);
                    }
                }
            }
            // Normal end: mark the tutorial complete, quit, then run the done callback.
            Save.CompleteTutorialIDs.Add(_info.id);
            QuitTutorial(_info.id);
            if (_onDone != null)
                _onDone();
            OnDoneTutorial = null;
        }

        private void ProcessCommand(string command)
        {
            switch(command)
            {
                case "POP_POPUP":
                    PopUpManager.instance.PopPopup(false);
                    break;
            }
        }

        private void QuitTutorial(int id)
        {
            // Reactivates the popup group and the popup manager, which the tutorial may have
            // hidden.
            UIManager.instance.PopupGroup.gameObject.SetActive(true);
            PopUpManager.instance.gameObject.SetActive(true);
            mTutorialFade.SetActive(false);
            if (mScaleTimeSave >= 0)
            {
                Time.timeScale = mScaleTimeSave;
            }

            // Clearing these lets Update dequeue the next tutorial and ends any wait loop still
            // running.
            mOnTutorial = false;

            mCurrentTutorial = null;

            if (OnTutorialEvent != null)
                OnTutorialEvent(id, ETutorialEventTrigger.CompleteTutorial);
        }

        private void Init(string configName)
        {
            // Runs from Start. The overlay built from FadePrefab relies on child order: child 0 is
            // the mask, child 1 the fade background and child 2 the fairy group. It also needs a
            // TutorialTap child and a Wings descendant. The first Text and first Button found
            // become the tutorial text and the skip button.
            ConfigLoader.LoadDataConfig<TutorialConfigs>(ref mTutorialConfigs, configName);
            mTutorialFade = Instantiate(FadePrefab);
            mTutorialFade.transform.SetParent(UIManager.instance.TutorialGroup, false);

            mTutorialFade.SetActive(false);

            mTutorialFadeBG = mTutorialFade.transform.GetChild(1).gameObject;

            mMask = mTutorialFade.transform.GetChild(0) as RectTransform;

            mTutorialText = mTutorialFade.GetComponentInChildren<Text>();

            mSkipButton = mTutorialFade.GetComponentInChildren<Button>();
            mSkipButton.onClick.AddListener(() =>
            {
                SkipTutorial();
            });

            mTapAnimation = mTutorialFade.transform.Find("TutorialTap").gameObject;
            var hand = mTapAnimation.transform.GetChild(0);
            // The hand bobs 50 units down and back over 0.5 seconds each way, looping forever.
            hand.DOLocalMoveY(hand.localPosition.y - 50, 0.5f).SetLoops(-1, LoopType.Yoyo);

            mFairyGroup = mTutorialFade.transform.GetChild(2);
            var wings = mFairyGroup.transform.FindDeepChild("Wings");
            // The wings turn 180 degrees every 0.2 seconds, looping forever.
            wings.DOLocalRotate(new Vector3(0, 0, 180), 0.2f).SetLoops(-1);
        }

        private void UpdateMaskPosition(TutorialSubStep _step)
        {
            // A Button under the target takes priority over a BoxCollider2D. With neither, the
            // mask is shown where it already was.
            Button button = mTargetObject.GetComponentInChildren<Button>();
            BoxCollider2D box = mTargetObject.GetComponentInChildren<BoxCollider2D>();
            Vector3 masktargetPos = Vector3.zero;
            Vector2 maskSize = Vector2.zero;

            mMask.gameObject.SetActive(true);
            mTapAnimation.SetActive(_step.show_hand);


            if (button != null)
            {
                masktargetPos = button.transform.position;

                var buttonRect = button.GetComponent<RectTransform>().rect;

                // The mask is 1.7 times the button's world size, taken into the mask's own units.
                // Example: a 100x40 button at scale 1 gives 170x68.
                maskSize = Vector2.Scale(buttonRect.size, button.transform.lossyScale) * 1.7f;
                maskSize = new Vector2(maskSize.x / mMask.lossyScale.x, maskSize.y / mMask.lossyScale.y);

                // Adds the rect's centre offset in world units, so a pivot away from the centre
                // still lands on the visible middle. For example, a centre offset of (10, 0) at
                // scale 0.01 moves the mask 0.1 units.
                masktargetPos.x += buttonRect.center.x * button.transform.lossyScale.x;
                masktargetPos.y += buttonRect.center.y * button.transform.lossyScale.y;

                mMask.position = masktargetPos;
                mMask.sizeDelta = maskSize;

                mTapAnimation.transform.position = masktargetPos;
            }
            else if (box != null)
            {
                // A collider lives in world space, so its centre and size are converted to canvas
                // space, and the mask uses localPosition here rather than position as in the
                // button case.
                masktargetPos = UIManager.instance.WorldToUICanvasPos(box.transform.position + new Vector3(box.offset.x * box.transform.lossyScale.x, box.offset.y * box.transform.lossyScale.y, 0));
                maskSize = UIManager.instance.WorldToUICanvasSize(new Vector2(box.size.x * box.transform.lossyScale.x, box.size.y * box.transform.lossyScale.y));

                mMask.localPosition = masktargetPos;
                mMask.sizeDelta = maskSize;

                mTapAnimation.transform.localPosition = masktargetPos;

            }

            mCanvasTouchRect = mMask.rect;
            mCanvasTouchRect.center = mMask.localPosition;
        }

        private void OnTouch()
        {
            // A touch only sets the flag, and the step loop reacts on its next frame.
            if (!mCanContinue)
            {
                mCanContinue = true;
            }
        }

        #region API
        public void TriggerTutorial(int _id, Action _onStart = null, Action _onDone = null, params Action[] _onTouch)
        {
            // A tutorial that is already running or waiting is not queued twice. A completed one
            // can still be queued.
            if (mCurrentTutorial != null && mCurrentTutorial.ID == _id)
                return;

            if (Array.Exists(mWaitingTutorialQueue.ToArray(), (Tutorial x) =>
            {
                return x.ID == _id;
            }))
                return;

            mWaitingTutorialQueue.Enqueue(new Tutorial(_id, _onStart, _onDone, _onTouch));
        }

        public bool IsCompleteTutorial(int id)
        {
            // False until SetData has created the save.
            return Save != null && Save.CompleteTutorialIDs.Contains(id);
        }

        public bool IsCompleteTutorialStep(int id, int step)
        {
            // True only while that tutorial runs and has moved past the given step. For example,
            // during step 2, step 1 counts as done and step 2 does not.
            return IsOnTutorial(id) && mTutorialStep > step;
        }

        public void RegisterTutorialListener(int id, ETutorialEventTrigger trigger)
        {
        }

        public void ForceDoneTutorial(int id)
        {
            // Needs SetData to have run first. Unlike the other completion paths, this one never
            // adds a duplicate ID.
            if (!Save.CompleteTutorialIDs.Contains(id))
                Save.CompleteTutorialIDs.Add(id);
        }

        /// <summary>
        /// The done callback runs after the quit. The tutorial's coroutine is stopped first, so none
        /// of its waits or steps runs on alongside the next tutorial.
        /// </summary>
        private void SkipTutorial()
        {
            if (mCurrentTutorial == null)
                return;

            // Every popup is closed before QuitTutorial reactivates the popup group.
            PopUpManager.instance.PopAllPopup(false);

            Save.CompleteTutorialIDs.Add(mCurrentTutorial.ID);

            StopCoroutine(mTutorialRoutine);
            QuitTutorial(mCurrentTutorial.ID);

            if (OnDoneTutorial != null)
                OnDoneTutorial();
        }
        #endregion
    }
}

using AFramework;
using Stickman;
using Stickman.Game;
using UnityEngine;

/// <summary>
/// Spawns a tap effect at screen centre about once a second while the first tutorial runs. Once
/// that tutorial is complete, it also shows the tap animation after ten seconds pass without a tap.
/// Cutscenes and other tutorials hide the animation and reset the idle timer, and UserTap does the
/// same. When an Update gets past these checks with the current level above nine, the object
/// destroys itself.
/// </summary>
public class UITapTutorial : ManualSingletonMono<UITapTutorial> {

    public GameObject TapAnimation;

    private float Timer = 0f;
    private float TapEfxTimer = 0f;

    void Update()
    {
        if(CutSceneManager.instance.IsOnCutScene 
            || (TutorialManager.instance.OnTutorial && !TutorialManager.instance.IsOnTutorial((int)TutorialName.First)))
        {
            TapAnimation.SetActive(false);
            Timer = 0;
            return;
        }

        if(!TutorialManager.instance.IsCompleteTutorial((int)TutorialName.First) && !TutorialManager.instance.IsOnTutorial((int)TutorialName.First))
        {
            return;
        }

        if(TutorialManager.instance.IsOnTutorial((int)TutorialName.First))
        {
            // Pinning the timer at 10 keeps effects spawning for the whole first tutorial, while
            // the animation stays hidden then.
            Timer = 10;
        }
        
        Timer += Time.deltaTime;
        if(Timer >= 10)
        {
            TapAnimation.SetActive(!TutorialManager.instance.IsOnTutorial((int)TutorialName.First));
            // TapEfxTimer is never cleared by hiding or UserTap, so the first effect after a new
            // idle period can come sooner than one second.
            TapEfxTimer += Time.deltaTime;
            if(TapEfxTimer >= 1)
            {
                TapEfxTimer = 0;
                TapEffect.CreateTapEffect(Camera.main.ViewportToScreenPoint(new Vector3(0.5f, 0.5f, 0)));
            }
        }

        if(Stickman.Manager.StagesManager.instance.GetCurrentLevel() > 9)
        {
            Destroy(this.gameObject);
        }
    }

    public void UserTap()
    {
        TapAnimation.SetActive(false);
        Timer = 0;
    }

}

using AFramework;
using Stickman.Game;
using UnityEngine;

public class UITapTutorial : ManualSingletonMono<UITapTutorial> {

    public GameObject TapAnimation;

    private float Timer = 0f;
    private float TapEfxTimer = 0f;

    void Update()
    {
        // A cutscene or any other tutorial hides the hint and restarts the idle count.
        if(CutSceneManager.instance.IsOnCutScene 
            || (TutorialManager.instance.OnTutorial && !TutorialManager.instance.IsOnTutorial(0)))
        {
            TapAnimation.SetActive(false);
            Timer = 0;
            return;
        }

        if(!TutorialManager.instance.IsCompleteTutorial(0) && !TutorialManager.instance.IsOnTutorial(0))
        {
            return;
        }

        // During tutorial 0 the effect pulses every second at once, while TapAnimation stays
        // hidden.
        if(TutorialManager.instance.IsOnTutorial(0))
        {
            Timer = 10;
        }
        
        Timer += Time.deltaTime;
        // After tutorial 0, the hint returns after 10 seconds without a UserTap.
        if(Timer >= 10)
        {
            TapAnimation.SetActive(!TutorialManager.instance.IsOnTutorial(0));
            TapEfxTimer += Time.deltaTime;
            if(TapEfxTimer >= 1)
            {
                TapEfxTimer = 0;
                TapEffect.CreateTapEffect(Camera.main.ViewportToScreenPoint(new Vector3(0.5f, 0.5f, 0)));
            }
        }

        // Past level 9 the object is destroyed for good.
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

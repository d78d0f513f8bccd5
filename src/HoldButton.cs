/*
 * Turns a press-and-hold on the attached Button into repeated clicks. Start adds EventTrigger
 * entries: pointer down sets a held flag and zeroes the timer, and pointer up or exit clears the
 * flag. While the flag stays set, Update invokes the Button's onClick once every RateTime seconds.
 */
using AFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(EventTrigger))]
public class HoldButton : MonoBehaviour
{
    public float RateTime = 0.2f;

    private bool mOnHold = false;
    private float mHoldingTime = 0;

    // Use this for initialization
    void Start()
    {
        EventTrigger.Entry onPointerUpEvent = new EventTrigger.Entry() { eventID = EventTriggerType.PointerUp };
        onPointerUpEvent.callback.AddListener((eventData) => { mOnHold = false; });
        GetComponent<EventTrigger>().triggers.Add(onPointerUpEvent);
        EventTrigger.Entry onPointerExitEvent = new EventTrigger.Entry() { eventID = EventTriggerType.PointerExit };
        onPointerExitEvent.callback.AddListener((eventData) => { mOnHold = false; });
        GetComponent<EventTrigger>().triggers.Add(onPointerExitEvent);

        EventTrigger.Entry onHoldEvent = new EventTrigger.Entry() { eventID = EventTriggerType.PointerDown };
        // Each press restarts the timer, so the first repeated click comes a full RateTime after
        // the press.
        onHoldEvent.callback.AddListener((eventData) => { mOnHold = true; mHoldingTime = 0; });
        GetComponent<EventTrigger>().triggers.Add(onHoldEvent);
    }

    // Update is called once per frame
    void Update()
    {
        if (mOnHold == false)
            return;
        // While the button is not interactable, the timer neither advances nor resets, so a held
        // press carries on from the same point once the button is interactable again.
        if (!GetComponent<Button>().interactable)
            return;

        // stop holding while a tutorial is running
        if (TutorialManager.instance.OnTutorial)
        {
            // A tutorial cancels the hold outright, so the player has to press again after it
            // ends.
            mOnHold = false;
            mHoldingTime = 0;
            return;
        }

        mHoldingTime += Time.deltaTime;
        if (mHoldingTime >= RateTime)
        {
            // Subtracting keeps the leftover time instead of zeroing it. With RateTime 0.2, frames
            // of 0.15 and 0.1 reach 0.25, fire one click and carry 0.05 forward. At most one click
            // fires per frame, even after a long frame.
            mHoldingTime -= RateTime;
            GetComponent<Button>().onClick.Invoke();
        }
    }
}

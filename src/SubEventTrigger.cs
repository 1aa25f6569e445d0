/*
 * At Start, adds a press-scale effect and a deferred click to its object. Pressing tweens the
 * scale from fromVec toward toVec, releasing plays it back, and a click only sets a flag. When a
 * tween finishes with the flag set, onButtonDelegate runs, so listeners fire after the release
 * animation ends rather than at the click itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class SubEventTrigger : MonoBehaviour
{
    [SerializeField]
    private Vector3 fromVec = new Vector3(1, 1, 1);
    [SerializeField]
    private Vector3 toVec = new Vector3(0.95f, 0.95f, 0.95f);
    [SerializeField]
    private float duration = 0.05f;
    private TweenScale tweener;
    private UIEventTrigger eventTrigger;
    private bool isClick = false;
    public int inspectorArg = 0;

    public List<EventDelegate> onButtonDelegate = new List<EventDelegate>();

    void Start()
    {
        GameObject thisObj = gameObject;

        tweener = thisObj.AddComponent<TweenScale>();
        tweener.enabled = false;
        tweener.AddOnFinished(TweenerFinished);
        tweener.from = fromVec;
        tweener.to = toVec;
        tweener.duration = duration;

        eventTrigger = thisObj.AddComponent<UIEventTrigger>();
        EventDelegate.Add(eventTrigger.onClick, EventTriggerClick);
        EventDelegate.Add(eventTrigger.onPress, tweener.PlayForward);
        EventDelegate.Add(eventTrigger.onRelease, tweener.PlayReverse);
    }

    public void EventTriggerClick()
    {
        isClick = true;
    }

    void TweenerFinished()
    {
        // A tween that finishes while the flag is clear, such as the press tween, runs nothing.
        // Clearing the flag makes each click fire the delegates once.
        if (!isClick) return;

        isClick = false;
        EventDelegate.Execute(onButtonDelegate);
    }
}

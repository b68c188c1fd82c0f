/*
 * Shows and hides a group of Spine skeleton animations in response to four named events from
 * LsEventListener, each carrying an EVENT value that must equal eventSelected. Play resets and
 * activates every animation, then a coroutine deactivates them after the longest animation's
 * duration, or after playTime when that is positive. Reserve only sets a flag, so that a later
 * play-reserved event triggers one play. Any play clears that flag.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Control Playing Skeleton Animation by Event excute file.
/// </summary>
public class N5SkeletonAnimator : MonoBehaviour
{
    public enum EVENT
    {
        GAIN_GOLD,
        LEVEL_UP,
        ADD_KNIGHT,
        ENABLE_BUTTON_BUY,
        ENABLE_BUTTON_UPGRADE,
        ENABLE_BUTTON_THUNDER,
        ENABLE_BUTTON_SPEAR_TRAP,
        ENABLE_BUTTON_HEAL,
        NEW_RECORD,
        NEW_RECORD_RESULT,
        KNIGHT_UPGRADE,
        END,
    }

    public SkeletonAnimation[] arrayAnimation;
    public EVENT eventSelected = EVENT.END;
    /// <summary>
    /// A value of zero or less keeps the computed duration; for example, animations of 1.2s and
    /// 0.8s give 1.2s, while a playTime of 2 gives 2s.
    /// </summary>
    public float playTime = -1;

    /// <summary>
    /// Set by a matching reserve event and cleared only when a play completes.
    /// </summary>
    private bool isReserved = false;

    private void Awake()
    {
        LsEventListener.AddListener("EVENT_FXGUI_PLAY", this);
        LsEventListener.AddListener("EVENT_FXGUI_STOP", this);
        LsEventListener.AddListener("EVENT_FXGUI_RESERVE", this);
        LsEventListener.AddListener("EVENT_FXGUI_PLAY_RESERVED", this);
    }

    private void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }

    private IEnumerator CoroutineStop(float inDuration)
    {
        yield return new WaitForSeconds(inDuration);

        for (int cntIdx = 0; cntIdx < arrayAnimation.Length; ++cntIdx)
        {
            SkeletonAnimation animation = arrayAnimation[cntIdx];
            animation.gameObject.SetActive(false);
        }
    }

    void EVENT_FXGUI_PLAY(EVENT inEvent)
    {
        // Returning here also leaves any reservation pending.
        if (!gameObject.activeSelf)
            return;

        if (inEvent != eventSelected)
            return;

        float duration = 0;
        for (int cntIdx = 0; cntIdx < arrayAnimation.Length; ++cntIdx)
        {
            SkeletonAnimation animation = arrayAnimation[cntIdx];
            animation.Reset();
            if (!animation.gameObject.activeSelf)
                animation.gameObject.SetActive(true);

            float animationDuration = 0;
            Spine.SkeletonData data = animation.skeletonDataAsset.GetSkeletonData(true);
            // Uses the longest animation so that no animation is cut off when the shared timer
            // hides the whole group.
            animationDuration = data.FindAnimation(animation.AnimationName).duration;
            if (animationDuration > duration)
                duration = animationDuration;
        }

        if (playTime > 0)
            duration = playTime;

        // Cancelling by name restarts the hide timer when play is triggered again before the
        // previous timer ends.
        StopCoroutine("CoroutineStop");
        // A coroutine cannot run on an object that is inactive in the hierarchy, so in that case
        // nothing hides the animations automatically.
        if (gameObject.activeInHierarchy)
            StartCoroutine("CoroutineStop", duration);
        isReserved = false;
    }

    void EVENT_FXGUI_RESERVE(EVENT inEvent)
    {
        if (inEvent != eventSelected)
            return;

        isReserved = true;
    }

    void EVENT_FXGUI_PLAY_RESERVED(EVENT inEvent)
    {
        if (!isReserved)
            return;

        if (inEvent != eventSelected)
            return;

        EVENT_FXGUI_PLAY(inEvent);
    }

    void EVENT_FXGUI_STOP(EVENT inEvent)
    {
        if (inEvent != eventSelected)
            return;

        for (int cntIdx = 0; cntIdx < arrayAnimation.Length; ++cntIdx)
        {
            SkeletonAnimation animation = arrayAnimation[cntIdx];
            animation.Reset();
            if (animation.gameObject.activeSelf)
                animation.gameObject.SetActive(false);
        }
    }
}

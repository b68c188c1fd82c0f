/*
 * Loops a shooting hint while the object is enabled: a finger shrinks in, a click particle and a
 * touch label appear, then the object slides 250 units up while a drag label shows. Awake records
 * the start, end and effect positions. OnEnable disables leftover tweeners and restarts the loop,
 * and Update holds the click effect at its recorded world position as the object moves.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class N5UITipShoot : MonoBehaviour
{
    public Image imageTipfinger;
    public Image imageTouchText;
    public Image imageDragText;
    public GameObject objectFxClick;
    public ParticleSystem particleClick;

    Vector3 startPosition;
    Vector3 endPosition;

    Vector3 fxStartPosition;

    void Awake()
    {
        startPosition = gameObject.transform.localPosition;

        endPosition = startPosition;
        // Only y changes, e.g. a start y of -100 gives an end y of 150.
        endPosition.y += 250.0f;

        fxStartPosition = objectFxClick.transform.position;
    }

    void OnEnable()
    {
        TweenScale tweenScale = imageTipfinger.gameObject.GetComponent<TweenScale>();
        if (tweenScale)
        {
            tweenScale.enabled = false;
        }

        TweenPosition tweenPosition = gameObject.GetComponent<TweenPosition>();
        if (tweenPosition)
        {
            tweenPosition.enabled = false;
        }

        // Stopping before starting keeps just one loop running when the coroutine is already
        // active.
        StopCoroutine("CoroutineControlTip");
        StartCoroutine("CoroutineControlTip");
    }

    void Update()
    {
        objectFxClick.transform.position = fxStartPosition;
    }

    IEnumerator CoroutineControlTip()
    {
        while (true)
        {
            imageTouchText.gameObject.SetActive(false);
            imageDragText.gameObject.SetActive(false);
            // A full cycle waits 2.95 s (0.7 + 0.5 + 0.25 + 1.5), so the 1 s slide is done before
            // the object snaps back here.
            this.transform.localPosition = startPosition;

            // The finger scales from 1.35 to 1 over 0.65 s and is finished before the 0.7 s wait
            // ends.
            TweenScale.Begin(imageTipfinger.gameObject, 0.65f, Vector3.one).from = Vector3.one * 1.35f;
            imageTipfinger.gameObject.GetComponent<TweenScale>().method = UITweener.Method.EaseOut;

            yield return new WaitForSeconds(0.7f);

            objectFxClick.SetActive(true);
            particleClick.Clear(true);
            particleClick.Play(true);

            imageTouchText.gameObject.SetActive(true);
            TweenScale.Begin(imageTouchText.gameObject, 0.2f, Vector3.one).from = Vector3.one * 0.25f;
            imageTouchText.gameObject.GetComponent<TweenScale>().method = UITweener.Method.BounceIn;

            yield return new WaitForSeconds(0.5f);

            TweenPosition.Begin(this.gameObject, 1.0f, endPosition).from = startPosition;
            imageTouchText.gameObject.SetActive(false);

            yield return new WaitForSeconds(0.25f);

            imageDragText.gameObject.SetActive(true);

            yield return new WaitForSeconds(1.5f);

            objectFxClick.SetActive(false);
        }
    }
}

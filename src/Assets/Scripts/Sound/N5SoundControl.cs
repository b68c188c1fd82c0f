using UnityEngine;

/* Code Convention 0001 @ 170803
 * SetActive(false)가 되지 않으니
 * Awake에서 addlistener처리가 되지 않고,
 * Awake에서 PauseSound를 PlayerPref값 기반으로 설정해도 동일.
 * 따라서 EVENT_FX_SOUND_PAUSE를 Broadcast하도록 하여
 * LsLugin보강
 */
public class N5SoundControl : MonoBehaviour
{
	bool isPaused = false;

	AudioSource audioSource = null;

	void Awake()
	{

		LsEventListener.AddListener("EVENT_FX_SOUND_PAUSE", this);
	}

	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}

	void OnEnable()
	{
		// Applies the saved effect setting on enable, since a pause broadcast may have gone out
		// before this object was listening.
		if (N5SoundManager.Static)
		{
			bool isEnableEffect = N5SoundManager.Static.IsEnableEffect();
			var audio = this.gameObject.GetComponent<AudioSource>();

			audio.enabled = isEnableEffect;
		}
	}

	void EVENT_FX_SOUND_PAUSE(bool isPause)
	{
		// Looked up again on each event; the null check below skips objects without an
		// AudioSource.
		audioSource = this.gameObject.gameObject.GetComponent<AudioSource>();
		/* Code Convention 0001 */
		//2.5 이 새끼... 게임오버되고 TryAgain하면 AudioSource없으니 핸들링 에러
		if (audioSource)
        {
			audioSource.enabled = !isPause;
        }
	}
}

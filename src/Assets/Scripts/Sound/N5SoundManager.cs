/*
 * Publishes itself through Static and, on Awake, creates one AudioSource per BGM clip (looping)
 * and one per effect clip. It restores the music and effect switches from PlayerPrefs and applies
 * them. It plays and stops sounds on events by using the enum value as the source index. Muting
 * music pauses the BGM sources. Muting effects broadcasts EVENT_FX_SOUND_PAUSE and blocks new
 * effect playback.
 */
using UnityEngine;

public class N5SoundManager : MonoBehaviour
{
	/* Code Convention 0001 @ 170803
	 * enabled란은 프로그램상 공용명칭이기에 prefix로 통일
	 */
	bool enableEffect = true;
	bool enableMusic = true;

	public static N5SoundManager Static;

	public AudioClip[] arrayBGM;
	public AudioClip[] arrayFx;

	AudioSource[] arrayComponentBGM;
	AudioSource[] arrayComponentFx;

	public bool IsEnableMusic()
	{
		return enableMusic;
	}

	public bool IsEnableEffect()
	{
		return enableEffect;
	}

	public void EnableMusic(bool inEnable)
	{
		this.enableMusic = inEnable;

		/* Code Convention 0001 */
		PlayerPrefs.SetInt("ENABLE_MUSIC", enableMusic == false ? 0 : 1);

		// Pauses instead of stopping, so a music track resumes from where it was when re-enabled.
		foreach (AudioSource audioSimpleSound in arrayComponentBGM)
		{	
			if (enableMusic)
			{
				audioSimpleSound.UnPause();
			}
			else 
			{
				audioSimpleSound.Pause();
			}
		}
	}

	public void EnableEffect(bool inEnable)
	{
		this.enableEffect = inEnable;

		/* Code Convention 0001 */
		PlayerPrefs.SetInt("ENABLE_EFFECT_SOUND", enableEffect == false ? 0 : 1);

		// The event argument is inverted: true means pause.
		LsEventListener.Broadcast("EVENT_FX_SOUND_PAUSE", !inEnable);
	}

	void Awake()
	{
		Static = this;

		LsEventListener.AddListener("EVENT_PLAY_SOUND_FX", this);
		LsEventListener.AddListener("EVENT_PLAY_SOUND_BGM", this);
		LsEventListener.AddListener("EVENT_STOP_SOUND_BGM", this);

		arrayComponentBGM = new AudioSource[arrayBGM.Length];
		arrayComponentFx = new AudioSource[arrayFx.Length];

		for (int i=0; i<arrayComponentBGM.Length; i++)
		{
			arrayComponentBGM[i] = this.gameObject.AddComponent<AudioSource>();
			arrayComponentBGM[i].clip = arrayBGM[i];
			arrayComponentBGM[i].loop = true;
			arrayComponentBGM[i].playOnAwake = false;
		}

		for (int i=0; i<arrayComponentFx.Length; i++)
		{
			arrayComponentFx[i] = this.gameObject.AddComponent<AudioSource>();
			arrayComponentFx[i].clip = arrayFx[i];
			arrayComponentFx[i].loop = false;
			arrayComponentFx[i].playOnAwake = false;
		}

		// Defaults to 1, so both switches are on when nothing has been saved.
		enableMusic = PlayerPrefs.GetInt("ENABLE_MUSIC", 1) == 1;
		enableEffect = PlayerPrefs.GetInt("ENABLE_EFFECT_SOUND", 1) == 1;
		EnableMusic(enableMusic);
		EnableEffect(enableEffect);
	}

	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);

		Static = null;
	}

	void EVENT_PLAY_SOUND_FX(SOUND_FX inFx)
	{
		if (!enableEffect)
			return;
		
		// Accepts indices 0 to 20. Stop then Play restarts a clip that is already playing.
		if ((int)inFx >= 0 && (int)inFx < 21)
		{
			arrayComponentFx[(int)inFx].Stop();
			arrayComponentFx[(int)inFx].Play();
		}
	}

	void EVENT_PLAY_SOUND_BGM(SOUND_BGM inBGM)
	{
		if ((int)inBGM >= 0 && (int)inBGM < 1)
		{
			// Playback starts even when music is off and is paused at once, so EnableMusic(true)
			// later unpauses the track.
			arrayComponentBGM[(int)inBGM].Play();
			if (!enableMusic)
				arrayComponentBGM[(int)inBGM].Pause();
		}
	}

	void EVENT_STOP_SOUND_BGM(SOUND_BGM inBGM)
	{
		if ((int)inBGM >= 0 && (int)inBGM < 1)
		{
			arrayComponentBGM[(int)inBGM].Stop();
		}
	}
}

// Music ids: index into N5SoundManager.arrayBGM (only one).
public enum SOUND_BGM
{
	/// <summary>
	/// BGM_1 is 0; new ids must follow the order of arrayBGM.
	/// </summary>
	BGM_1,
}

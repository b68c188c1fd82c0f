using UnityEngine;

/**
 *<ul> < ?> 
 *<li> 버튼 사운드</li>
 *<li> 게임에서 가벼운 느낌의 사운드는 모두 버튼 사운드라는 태그를 달아서 한번에 관리 하기 편하게</li>
 * */
public class N5UiSound : MonoBehaviour 
{
	public AudioClip	audioClip		= null;
	[Range( 0.0f, 1.0f )]
	public float		volume			= 1.0f;
	
	[Range( 0.0f, 2.0f )]
	public float		pitch			= 1.0f;
	
	public void	PlaySound()
	{
		// Range limits only Inspector input. Values set from code are not clamped here.
		LsUtil.PlaySound (audioClip, volume, pitch);
	}
}

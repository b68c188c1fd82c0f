/*
 * Drives a bomb block: it shares foothold textures through broadcast events, plays a throttled hit
 * effect on collisions, and in its state coroutines either dies and deals bomb damage or crashes
 * into a wall and deals damage through EVENT_SET_DAMAGE. Each looping state waits until m_State
 * changes, then calls NextState and ends.
 */
using UnityEngine;
using System.Collections;

public class N5UnitBomb : N5UnitBlock
{
	private const float constCollideSkipTime = 0.25f;
	/// <summary>
	/// Real time of the last hit effect, used to space effects at least constCollideSkipTime apart.
	/// </summary>
	private float prevCollideTime = 0.0f;

	private void Awake()
	{
		base.Awake();
		LsEventListener.AddListener("EVENT_APPLY_FOOTHOLD_MATERIAL", this);
	}

	private void OnEnable()
	{
		base.OnEnable();

		LsEventListener.Broadcast("EVENT_APPLY_FOOTHOLD_TEXTURE", materialFoothold);
	}

	private void Start()
	{
		base.Start();
	}

	private void OnDestroy()
	{
		base.OnDestroy();
		LsEventListener.RemoveListener(this);
	}

	void OnCollisionEnter(Collision inCollider)
	{
		base.OnCollisionEnter(inCollider);

		// 화면 에펙트 없애기.. 세이프티 체크
		if(inCollider.contacts.Length > 0 && Time.realtimeSinceStartup - prevCollideTime > constCollideSkipTime)
		{
			N5FxControl.PlayOnce("CFXM_Hit_NormalMob", inCollider.contacts[0].point, 0.5f);
			prevCollideTime = Time.realtimeSinceStartup;
		}
	}

	void EVENT_APPLY_FOOTHOLD_MATERIAL(Texture textureFoothold)
	{
		if(gameObject.activeSelf == true && materialFoothold)
		{
			materialFoothold.SetTexture("_MainTex", textureFoothold);
		}
	}

	//-		스테이트
	IEnumerator READY_STATE()
	{
		while(true)
		{
			if(m_State != State.READY)
			{
				NextState();
				yield break;
			}
			yield return null;
		}
	}

	IEnumerator ALIVE_STATE()
	{
		while (true)
		{
			if (m_State != State.ALIVE)
			{
				NextState();
				yield break;
			}
			yield return null;
		}
	}

	IEnumerator DEAD_STATE()
	{
		LsEventListener.Broadcast("EVENT_KILL_ENEMY", this);
		LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, true);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);
		LsEventListener.Broadcast("EVENT_ADD_EXP", GetLevel(), transformCache.position);

		// Damage is level times the ratio, truncated: level 3 with a ratio of 1.5 gives (int)4.5 =
		// 4.
		int attackDamage = (int)(level * N5Config.Static.bombDamageRatio);
		LsEventListener.Broadcast("EVENT_DAMAGE_BY_BOMB", this, attackDamage);

		for (int i = 0; i < arrayFx.Length; i++)
		{
			N5FxControl fx = arrayFx[i];
			fx.Stop();
		}

		while (true)
		{
			if (m_State != State.DEAD)
			{
				NextState();
				yield break;
			}
			yield return null;
		}
	}

	// 벽에 부딪치면 충돌 된다.. 벽 블록이 직접 처리하지는 않는다.
	IEnumerator CRASH_WALL_STATE()
	{
		// The effect sits 3.5 units behind, 5 up and shifted left by half the extra tile width:
		// sizeOfTileX 3 shifts it 1 unit.
		Vector3 fxPosition = transformCache.position - transformCache.forward * 3.5f + transformCache.up * 5.0f - transformCache.right * (sizeOfTileX - 1) * 0.5f;
		N5FxControl.PlayOnce("CFXM_Explosion", fxPosition, 0.5f);

		// 사운드
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);

		LsEventListener.Broadcast("EVENT_SET_DAMAGE", N5Config.Static.GetDamageMobNormal());

		// 카메라 흔들고
		iTween.ShakeRotation(Camera.main.gameObject, Vector3.one * 0.05f, 1.0f);

		// 죽어야 겠지
		LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, false);

		yield return null;
	}
}

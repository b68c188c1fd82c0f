/*
 * Meteor spell that hits every enemy at once. ACTIVE spawns five meteor objects hidden, one per
 * frame, then reveals them 0.15 s apart with a sound for each. After delayDamage × 1.5 seconds it
 * shakes the camera and damages all enemies, then stays ACTIVE until duration elapses or the state
 * is changed from outside.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class N5SpellThunder : N5Spell
{
	public GameObject					fireMeteor;
	public GameObject					fireMeteorSub;
	private N5EnemyForce 				enemyForece;

	public float						delayDamage = 1.0f;

	void Awake()
	{
		enemyForece = GetComponent<N5EnemyForce>();
	}

	IEnumerator READY_STATE()
	{
		Goto(SpellState.ACTIVE);
		yield return null;
	}
							
	IEnumerator ACTIVE_STATE()
	{
		onActive 			= true;

		// Vector3.forward is world z, so the spawn centre lies 5 units along world z from the
		// camera, not along its view direction.
		Vector3 	cameraPos 									= Camera.main.transform.position + Vector3.forward * 5;

		// Four sub meteors go to the corners (±10, 0, ±10) around the centre, each jittered by up
		// to 2.5 units; the main meteor is spawned later at the jittered centre.
		GameObject	firemeteor1 	= Instantiate(fireMeteorSub, cameraPos + new Vector3(10, 0, 10) + Random.insideUnitSphere * 2.5f, Quaternion.identity);
		firemeteor1.SetActive(false);
		yield return null;
		GameObject	firemeteor2 	= Instantiate(fireMeteorSub, cameraPos + new Vector3(-10, 0, 10) + Random.insideUnitSphere * 2.5f, Quaternion.identity);
		firemeteor2.SetActive(false);
		yield return null;
		GameObject	firemeteor3 	= Instantiate(fireMeteorSub, cameraPos + new Vector3(-10, 0, -10) + Random.insideUnitSphere * 2.5f, Quaternion.identity);
		firemeteor3.SetActive(false);
		yield return null;
		GameObject	firemeteor4 	= Instantiate(fireMeteorSub, cameraPos + new Vector3(10, 0, -10) + Random.insideUnitSphere * 2.5f, Quaternion.identity);
		firemeteor4.SetActive(false);
		yield return null;
		GameObject	firemeteorJump 	= Instantiate(fireMeteor, cameraPos + Random.insideUnitSphere * 2.5f, Quaternion.identity);
		firemeteorJump.SetActive(false);
		yield return null;

		firemeteor1.SetActive(true);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_METEO);
		yield return new WaitForSeconds(0.15f);
		firemeteor2.SetActive(true);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_METEO);
		yield return new WaitForSeconds(0.15f);
		firemeteor3.SetActive(true);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_METEO);
		yield return new WaitForSeconds(0.15f);
		firemeteor4.SetActive(true);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_METEO);
		yield return new WaitForSeconds(0.15f);
		firemeteorJump.SetActive(true);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_METEO);

		// With the default delayDamage of 1.0, this waits 1.5 s after the last meteor appears.
		yield return new WaitForSeconds(delayDamage * 1.5f);

		OrbitCamera 	cam 	= Camera.main.GetComponent<OrbitCamera>();

		// 화면 떨림
		cam.enabled = false;
		iTween.ShakeRotation(Camera.main.gameObject, Vector3.one * 0.15f, 1.25f);

		// 데미지만 여기서 , 화면 전체에 일괄 처리 
		int damage = N5Data.Static.GetPowerFromLevelTable_Skill1(N5Inven.Static.princessLevel);
		// Clamped so the hit is never below 1.
		damage = damage >= 1 ? damage : 1;
		enemyForece.DamageAll(damage, N5UnitBlock.DamagedBy.THUNDER);
		
		float					playTime			= 0;
		
		// If another caller moves the state off ACTIVE, the loop exits without setting END, and
		// NextState below follows whatever state was set instead.
		while(m_State == N5Spell.SpellState.ACTIVE)
		{
			if(playTime > duration)
			{
				SetNextState(SpellState.END);
				break;
			}
			playTime 			+= Time.deltaTime;

			yield return null;
		}

		// This is reached both on timeout and on an outside state change, so the camera is
		// re-enabled before the transition either way.
		cam.enabled = true;
		NextState();
	}

	IEnumerator END_STATE()
	{
		Goto(SpellState.DEACTIVE);
		yield return null;
	}
}

/*
 * Runs a cannon that, while the player attacks, picks the weakest living enemy block and fires
 * pooled cannon balls at it. EVENT_PLAYER_STATE starts the cycle by copying the inventory ball
 * list into listCannonBallCopy and setting activeCannon. SEARCH_STATE then chooses a target, and
 * FIRE_STATE spends the copy one ball per attackSpeed interval while turning toward the target.
 * STAGE_END returns to IDLE and shows the inventory count again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class N5UnitCannon : N5UnitCannonBase
{
	private bool activeCannon = false;

	public Vector3 positionOffset = new Vector3(0, 5, 0);

	protected void Awake()
	{
		base.Awake();

		LsEventListener.AddListener("EVENT_PLAYER_STATE", this);
	}

	protected void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}

	bool IsDeadBlock()
	{
		// A target counts as gone when dead or inactive; FIRE_STATE then searches again.
		return targetBlock.GetState() == N5UnitBlock.State.DEAD || targetBlock.gameObject.activeSelf == false;
	}

	void EVENT_PLAYER_STATE(N5UnitPlayer.State inState)
	{
		if(gameObject.activeSelf == false)
		{
			return;
		}

		if(inState == N5UnitPlayer.State.ATTACK)
		{
			SetNextState(STATE.SEARCH);

			N5Inven.Cannon cannonHere = N5Inven.Static.GetCannonFromSlot(cannonSlot);

			// 리스트 카피해서 시작했으니까.. 
			// 진행되는 중에 인벤의 변화가 생기지 않는다.. 라는것을 전제로
			listCannonBallCopy = new List<N5Inven.CannonBall>(cannonHere.GetBallList());

			activeCannon = true;
		}

		if(inState == N5UnitPlayer.State.STAGE_END)
		{
			SetNextState(STATE.IDLE);
			activeCannon = false;

			N5Inven.Cannon cannon = N5Inven.Static.GetCannonFromSlot(cannonSlot);
			if(cannon != null)
			{
				WriteCannonDigit(cannon.GetBallList());
			}
		}
	}

	//-		스테이트
	protected IEnumerator FIRE_STATE()
	{
		// The first shot waits one attackSpeed; with no inventory cannon or no balls the cannon
		// goes back to IDLE.
		yield return new WaitForSeconds(attackSpeed);

		N5Inven.Cannon cannonInven = N5Inven.Static.GetCannonFromSlot(cannonSlot);
		if(cannonInven == null)
		{
			SetNextState(STATE.IDLE);
			NextState();
			yield break;
		}

		// 총알 없다.
		if(listCannonBallCopy.Count < 1)
		{
			SetNextState(STATE.IDLE);
			NextState();
			yield break;
		}

		WriteCannonDigit(listCannonBallCopy);

		while (true)
		{
			if(m_State != STATE.FIRE)
			{
				NextState();
				yield break;
			}

			if(IsDeadBlock() == true)
			{
				SetNextState(STATE.SEARCH);
				NextState();
				yield break;
			}

			Vector3 lookVector = targetBlock.transform.position - transform.position;
			// Flattened to the horizontal plane so the cannon only turns around its vertical axis,
			// easing 5 × deltaTime of the way each frame.
			lookVector.y = 0.0f;

			Quaternion quatLook = Quaternion.LookRotation(lookVector.normalized, Vector3.up);
			transform.rotation = Quaternion.Slerp(transform.rotation, quatLook, Time.deltaTime * 5.0f);

			if(listCannonBallCopy.Count > 0)
			{
				int level = listCannonBallCopy[0].level;
				listCannonBallCopy.RemoveAt(0);

				WriteCannonDigit(listCannonBallCopy);

				int attackDamage = N5Config.Static.arrayCannonBallDamageFromLevel[level];
				// The pool id pads the level to two digits: level 3 gives "CANNON_BALL_03".
				string poolStringId = "CANNON_BALL_" + string.Format("{0:D2}", level);
				GameObject poolGameObject = LsObjectPool.Static.Take(poolStringId);
				poolGameObject.SetActive(true);
				poolGameObject.transform.position = transformCache.position + positionOffset;
				N5UnitCannonBall ball = poolGameObject.GetComponent<N5UnitCannonBall>();
				ball.Fire(targetBlock, N5Config.Static.cannonFireAngle, attackDamage);

				particleFire.Clear(true);
				particleFire.Play(true);

				animControl.SetTrigger("attack");

				LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.CANNON_FIRE);

				yield return new WaitForSeconds(attackSpeed);

			}
			else
			{
				SetNextState(STATE.IDLE);
			}

            yield return null;
		}
	}

	protected IEnumerator SEARCH_STATE()
	{
		N5UnitBlock[,] arrayBlock = enemyForce.GetEnemyForceArray();
		targetBlock = null;

		List<N5UnitBlock> listBlock = new List<N5UnitBlock>();

		// Scans rows from the highest depth index down; the first row with a living block wins,
		// and within it the block with the lowest GetHealth is chosen. Rows holding only dead
		// blocks reset targetBlock to null and the scan goes on.
		for (int i = N5EnemyForce.constTileNumberDepth - 1; i >= 0; i--)
		{
			for (int j = 0; j < N5EnemyForce.constTileNumberWidth; j++)
			{
				if (arrayBlock[j, i])
				{
					targetBlock = arrayBlock[j, i];
				}
				if (targetBlock && targetBlock.GetState() != N5UnitBlock.State.DEAD)
				{
					break;
				}
			}
			if (targetBlock)
			{
				listBlock.Clear();
				for (int j = 0; j < N5EnemyForce.constTileNumberWidth; j++)
				{
					targetBlock = arrayBlock[j, i];
					if(targetBlock && targetBlock.GetState() != N5UnitBlock.State.DEAD)
					{
						listBlock.Add(targetBlock);
					}
				}
				listBlock.Sort((left, right) =>
				{
					return left.GetHealth().CompareTo(right.GetHealth());
				});
				if (listBlock.Count > 0)
				{
					targetBlock = listBlock[0];
					break;
				}
				targetBlock = null;
			}
		}

		if (targetBlock)
		{
			targetTransform = targetBlock.transform;
		}

		//---	new state	---//
		if (targetBlock && activeCannon == true)
		{
			SetNextState(STATE.LOOKAT);
		}
		else
		{
			SetNextState(STATE.IDLE);
		}

		NextState();
		yield return null;
	}
}

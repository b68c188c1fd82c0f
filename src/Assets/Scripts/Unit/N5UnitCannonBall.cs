/*
 * Runs a pooled cannon ball: OnEnable resets it to IDLE, and Fire stores target, angle and damage
 * and moves it to FLY, where it gets a ballistic velocity and spin. Entering a trigger while
 * flying explodes it; after 5 s of flight, or after exploding, DEATH returns it to LsObjectPool.
 */
using UnityEngine;
using System.Collections;

public class N5UnitCannonBall : N5Unit<N5UnitCannonBall.BallState>
{
	public enum BallState
	{
		IDLE,
		FLY,
		EXPLODE,
		DEATH,
		END,
	}

	public N5UnitBlock targetBlock;

	float fireAngle;
	int attackDamage;

	Rigidbody rigidCache;

	protected void Awake()
	{
		base.Awake();
		rigidCache = gameObject.GetComponent<Rigidbody>();
	}

	void Start()
	{
	}

	protected void OnEnable()
	{
		// Stopping coroutines first clears any state left from the ball's previous use before it
		// returns to IDLE.
		base.StopAllCoroutines();
		SetNextState(BallState.IDLE);
		NextState();
	}

	void OnTriggerEnter(Collider other)
	{
		if(GetState() != BallState.FLY)
		{
			return;
		}

		// Any trigger entered during FLY ends the flight in EXPLODE, but only an active
		// N5UnitBlock takes damage and shows the number.
		N5UnitBlock collisionBlock = other.GetComponent<N5UnitBlock>();
		if(collisionBlock && collisionBlock.gameObject.activeSelf == true)
		{
			// 데미지~
			collisionBlock.Damage(attackDamage, N5UnitBlock.DamagedBy.NORMAL);

			// 데미지 표시~
			collisionBlock.DisplayDamageDigit(attackDamage, 0.5f);
		}

		// 날라와서 돌맞고 죽는다.
		SetNextState(BallState.EXPLODE);
	}

	public void Fire(N5UnitBlock inTargetBlock, float inFireAngle, int inDamage)
	{
		attackDamage = inDamage;
		targetBlock = inTargetBlock;
		fireAngle = inFireAngle;

		SetNextState(BallState.FLY);
	}

	//-		스테이트
	protected IEnumerator IDLE_STATE()
	{
		while(true)
		{
			if(m_State != BallState.IDLE)
			{
				NextState();
				yield break;
			}
			yield return null;
		}
	}

	protected IEnumerator FLY_STATE()
	{
		// 속도 세팅~
		rigidCache.velocity = BallisticVelocity(targetBlock.transform, fireAngle);

		Vector3 spinVector = targetBlock.transform.position - transform.position;
		spinVector.y = 0;
		// Crossing the horizontal aim direction with down gives a horizontal axis at right angles
		// to it, so the ball spins at 15 rad/s about that axis.
		spinVector = Vector3.Cross(spinVector, -Vector3.up);
		spinVector = spinVector.normalized;

		rigidCache.maxAngularVelocity = 15.0f;
		rigidCache.angularVelocity = spinVector * 15.0f;

		// 5 초 넘으면 죽는다.
		float flyTimer = 0.0f;

		while(true)
		{
			if(m_State != BallState.FLY)
			{
				NextState();
				yield break;
			}

			flyTimer += Time.deltaTime;
			if(flyTimer > 5.0f)
			{
				SetNextState(BallState.DEATH);
			}

			yield return null;
		}
	}

	protected IEnumerator EXPLODE_STATE()
	{
		N5FxControl.PlayOnce("CFXM_Explosion_Cannon", transformCache.position, 0.5f);

		SetNextState(BallState.DEATH);
		NextState();

		yield return null;
	}

	protected IEnumerator DEATH_STATE()
	{
		LsObjectPool.Static.Return(gameObject);
		yield return null;
	}

	Vector3 BallisticVelocity(Transform target, float angle)
	{
		// Launches at the given elevation: for 45°, a target 10 units away at the same height and
		// gravity 9.81, direction becomes (10 horizontal, 10 up) and speed is sqrt(10 × 9.81 / sin
		// 90°) ≈ 9.9. A height difference h lengthens the range by h / tan(angle).
		Vector3 direction = target.position - transform.position;  // Get target direction.
		float h = direction.y;                          // Get height difference.
		direction.y = 0;                                      // Retain only the horizontal direction.
		float distance = direction.magnitude;  // Distance to target.
		float rad = angle * Mathf.Deg2Rad;                    // Angle in radians.
		direction.y = distance * Mathf.Tan(rad);                     // Set direction to elevation angle.
		distance += h / Mathf.Tan(rad);         // Correction for small height differences.
		float speed = Mathf.Sqrt(distance * Physics.gravity.magnitude / Mathf.Sin(2 * rad));
		return speed * direction.normalized;
	}
}

/*
 * Makes a pooled board block that turns knight units passing through its trigger to face its own
 * forward direction, with a short bounce and a hit effect. Awake records the starting rotation and
 * OnEnable restores it and resets spawnKnight, so a block taken from the pool starts upright after
 * a crash spin. The state coroutines wait until m_State changes and then call NextState.
 * CRASH_WALL_STATE throws the block off with physics, announces its removal from the tile buffer,
 * and returns it to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class N5UnitRedirector : N5UnitBlock
{
	/// <summary>
	/// Length in seconds of the bounce tween, and the minimum real-time gap between two hit
	/// effects.
	/// </summary>
	private const float constCollideSkipTime = 0.1f;
	
	private Quaternion localRotation;
	/// <summary>
	/// Real-time stamp of the last hit effect. It starts at 0, so the first hit after startup
	/// always plays.
	/// </summary>
	private float prevCollideTime;
	
	[HideInInspector]
	public bool spawnKnight = true;
	
	[HideInInspector]
	public int rewardKnightId = -1;
	
	
	void Awake()
	{
		base.Awake();
		
		localRotation = transform.localRotation;
	}
	
	void OnEnable()
	{
		base.OnEnable();
		
		transform.localRotation = localRotation;
		
		spawnKnight = true;
	}
	
	void Start()
	{
		base.Start();
	}
	
	void OnDestroy()
	{
		base.OnDestroy();
	}
	
	/// <summary>
	/// Only colliders whose object has both a Rigidbody and an N5UnitMyBase are redirected;
	/// anything else is ignored.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		Rigidbody knightRigidBody = other.gameObject.GetComponent<Rigidbody>();
		N5UnitMyBase knightUnitComponent = knightRigidBody != null ? knightRigidBody.GetComponent<N5UnitMyBase>() : null;
		
		if(knightRigidBody != null && knightUnitComponent != null)
		{
			Vector3 knightPosition = knightRigidBody.position;
			// The knight is snapped to the block's x and z but keeps its own height, so
			// redirecting never lifts or drops it.
			knightUnitComponent.Redirect(transformCache.forward, new Vector3(transformCache.position.x, knightPosition.y, transformCache.position.z));
			
			// Each hit restarts a bounce from 92.5% of the backup scale back to full size over 0.1
			// s.
			TweenScale tweener = TweenScale.Begin(graphicRoot, constCollideSkipTime, scaleBackupGraphic);
			tweener.from = scaleBackupGraphic * 0.925f;
			tweener.method = UITweener.Method.BounceOut;
			
			// realtimeSinceStartup ignores timeScale, so the effect throttle still works while the
			// game is slowed or paused. Hits at 1.00 s and 1.05 s give one effect; a hit at 1.12 s
			// gives a second.
			if(Time.realtimeSinceStartup - prevCollideTime > constCollideSkipTime)
			{
				N5FxControl.PlayOnce("CFXM_Hit_NormalMob", knightPosition, 0.5f);
				prevCollideTime = Time.realtimeSinceStartup;
			}
		}
	}

	private IEnumerator READY_STATE()
	{
		while(m_State == State.READY)
			yield return null;
		
		NextState();
	}
	
	private IEnumerator ALIVE_STATE()
	{
		while(m_State == State.ALIVE)
			yield return null;
		
		NextState();
	}
	
	private IEnumerator CRASH_WALL_STATE()
	{
		// Running tweens are cleared first so they cannot fight the physics launch below.
		LsUtiliTween.RemoveTweenRecursive(gameObject);
		
		float spinRate = 100f;
		
		rigidBodyCache.isKinematic = false;
		rigidBodyCache.useGravity = true;
		// Launches at (0, 60, 60), up and along world z, while it spins about y at 100 rad/s,
		// capped at that same rate.
		rigidBodyCache.velocity = new Vector3(0f, 1f, 1f) * 60f;
		rigidBodyCache.angularVelocity = new Vector3(0f, spinRate, 0f);
		rigidBodyCache.maxAngularVelocity = spinRate;
		
		LsEventListener.Broadcast("EVENT_REMOVE_FROM_TILE_BUFFER", this);
		
		yield return new WaitForSeconds(2.5f);
		
		// The 2.5 s wait leaves time for the fly-off before the object goes back to the pool.
		LsObjectPool.Static.Return(gameObject);
	}
}

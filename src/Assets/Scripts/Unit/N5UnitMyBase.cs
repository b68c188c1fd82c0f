/*
 * Drives one launched knight unit through a small state machine. It moves the unit by setting
 * rigidbody velocity and rotation on each fixed step, and reads its skills from data tables.
 * InitUnit picks the body texture and fills dicSkill from the unit's tableId and knight level, so
 * it must run before any skill query. Fire, Capture, RunAway, Retreat and Redirect store a target
 * or speed and request a new state. The matching *_STATE coroutine then loops while m_State keeps
 * that value and calls NextState once it changes. OnEnable resets visuals and the layer and
 * returns the unit to READY.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class N5UnitMyBase
	: N5Unit<N5UnitMyBase.STATE>
{
	/// <summary>
	/// Each value except END has a coroutine named NAME_STATE below that runs while m_State holds
	/// that value.
	/// </summary>
	public enum STATE
	{
		READY = 0,
		FIRE,
		RETREAT,
		CAPTURE,
		REDIRECT,
		RUN_AWAY,

		END,
	}

	/// <summary>
	/// Read by every moving state loop, which skips its steering while this is true; SetPause
	/// changes only the rigidbody's kinematic flag and leaves this field alone.
	/// </summary>
	[HideInInspector]
	public bool isPause = false;

	/// <summary>
	/// Stays -1 until InitUnit; it is the key for every skill and level lookup in
	/// RefreshSkillValue.
	/// </summary>
	[HideInInspector]
	public int tableId = -1;

	public Texture[] arrayKnightTexture;
	public SkinnedMeshRenderer skMeshBody;

	/// <summary>
	/// Overwritten with inPower by InitUnit and by SetBaseDamage.
	/// </summary>
	protected int baseDamage = 1;

	public float fireDelay = 0.5f;
	/// <summary>
	/// Base launch speed: Fire scales it, the hop and redirect launches use 1.25 times it, and the
	/// minimum speed checks in FIRE and RETREAT are derived from it.
	/// </summary>
	public float fireSpeed = 5.0f;

	[HideInInspector]
	public float buffCriticalChance = 0.0f;
	public float buffCriticalDamage = 0.0f;

	/// <summary>
	/// The speed FIRE eases toward; Fire, Capture and RunAway set it, IncreaseSpeed multiplies it,
	/// and RETREAT drives at 1.5 times it.
	/// </summary>
	protected float speedCurrent;

	/// <summary>
	/// The explicit numbers matter because RefreshSkillValue casts plain ints from the data tables
	/// into this enum.
	/// </summary>
	public enum SkillType
	{
		NONE = 0,
		CRITICAL = 1,
		BUFF_SPEED = 2,
		BUFF_CRITICAL = 3,
		BUFF_FORTRESS = 4,
		CLONE = 5,
		JUMP_OVER = 6,
		STUN = 7,
		TRANSFER = 8,
		BUFF_CRITICAL_DAMAGE = 9,
		END = 10,
	}
	public struct SkillData
	{
		public SkillType skillType;
		public int value1;
		public int value2;
	}
	/// <summary>
	/// Holds at most two entries, one per skill slot; if both slots name the same type, the first
	/// slot's values are kept.
	/// </summary>
	protected Dictionary<SkillType, SkillData> dicSkill = new Dictionary<SkillType, SkillData>();
	/// <summary>
	/// Passed to FindJumpOverPosition; it is true from InitUnit until CoroutineJumpoverTimeCheck
	/// runs to its end.
	/// </summary>
	protected bool isForwardJumpOver = true;

	/// <summary>
	/// Written by Redirect and read by REDIRECT_STATE, which snaps to the position, turns to the
	/// direction and later launches along it.
	/// </summary>
	protected Vector3 directionRedirect;
	protected Vector3 positionRedirect;

	/// <summary>
	/// Steering target for both RETREAT and CAPTURE, because Capture stores its target here too.
	/// </summary>
	protected Vector3 retreatTarget = Vector3.zero;
	protected Vector3 runAwayTarget = Vector3.zero;

	protected Animator animControl;

	protected void Awake()
	{
		base.Awake();
		animControl = gameObject.GetComponentInChildren<Animator>();

		SphereCollider _col = gameObject.GetComponent<SphereCollider>();
		_col.radius = N5Config.Static.unitRadius;

		Rigidbody _body = gameObject.GetComponent<Rigidbody>();
		// Continuous dynamic detection keeps a fast-moving unit from passing through thin
		// colliders between physics steps.
		_body.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
	}
	protected void OnEnable()
	{
		// Clears any blink, jump or state coroutine still running from earlier use of this object
		// before the state machine restarts.
		StopAllCoroutines();

		SkinnedMeshRenderer[] _arrayMeshRenderer = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (var m in _arrayMeshRenderer)
		{
			// Undoes any renderer CoroutineBlink may have left hidden.
			m.enabled = true;
		}

		// CAPTURE and RUN_AWAY move the unit to layer 20, so the layer is reset on each enable.
		LsUtil.SetLayerReculsively(gameObject, LayerMask.NameToLayer("unit"));

		SetNextState(STATE.READY);
		NextState();
	}

	private void OnCollisionStay(Collision inCollider)
	{
		// Runs on every physics step while contact lasts, so the event can be broadcast many
		// times. Switching to READY ends whichever state loop is running.
		if (inCollider.gameObject.layer == 13)
		{
			LsEventListener.Broadcast("EVENT_UNIT_GROUNDED", this);
			SetNextState(STATE.READY);
		}
	}
	public void Fire(float speedupRatio)
	{
		rigidBodyCache.isKinematic = false;

		// Keeps the current heading but rebuilds the rotation with world up, which levels any
		// tilt.
		transformCache.LookAt(transformCache.position + transformCache.forward, Vector3.up);
		// Example: fireSpeed 5 and speedupRatio 0.2 give 5 + 1 = 6.
		speedCurrent = fireSpeed + (fireSpeed * speedupRatio);
		rigidBodyCache.velocity = transformCache.forward * speedCurrent;
		SetNextState(STATE.FIRE);
	}
	public void Fire(Vector3 inDirection, float speedupRatio)
	{
		rigidBodyCache.isKinematic = false;

		transformCache.LookAt(transformCache.position + inDirection, Vector3.up);
		speedCurrent = fireSpeed + (fireSpeed * speedupRatio);
		// inDirection is not normalized here, so the launch speed is its length times
		// speedCurrent; pass a unit vector to get exactly speedCurrent.
		rigidBodyCache.velocity = inDirection* speedCurrent;
		SetNextState(STATE.FIRE);
	}
	public void Capture(Vector3 inTarget)
	{
		// Faces world -Z before the hop; CAPTURE_STATE later steers toward inTarget, which is kept
		// in retreatTarget.
		transformCache.LookAt(transformCache.position + -Vector3.forward, Vector3.up);
		speedCurrent = fireSpeed;
		retreatTarget = inTarget;
		SetNextState(STATE.CAPTURE);
	}
	public void RunAway(Vector3 inTarget)
	{
		transformCache.LookAt(transformCache.position + -Vector3.forward, Vector3.up);
		speedCurrent = fireSpeed;
		runAwayTarget = inTarget;
		SetNextState(STATE.RUN_AWAY);
	}
	public void Redirect(Vector3 inDirection, Vector3 inPosition)
	{
		// A redirect request is ignored unless the unit is currently flying in FIRE.
		if (m_State == STATE.FIRE)
		{
			directionRedirect = inDirection;

			positionRedirect = inPosition;

			SetNextState(STATE.REDIRECT);
		}
	}
	public void SetTriggerOnAnimator(string inTrigger)
	{
		animControl.SetTrigger(inTrigger);
	}
	public void SetAnimatorSpeed(float inSpeed)
	{
		animControl.speed = inSpeed;
	}

    public void IncreaseSpeed(float inRatio)
    {
        // Compounds with earlier calls, e.g. 6 * 1.5 = 9, then 13.5 after a second call.
        speedCurrent *= inRatio;
    }

	public float GetSpeedCurrent()
	{
		return speedCurrent;
	}

	public void InitUnit(int inTableId, int inPower, int colorId)
	{
		// Out-of-range ids fall back to the last texture, e.g. 3 textures and colorId 5 give index
		// 2.
		colorId = (colorId < arrayKnightTexture.Length) ? (colorId) : (arrayKnightTexture.Length - 1);
		skMeshBody.material.mainTexture = arrayKnightTexture[colorId];

		// tableId must be assigned before RefreshSkillValue, which reads it for every lookup.
		tableId = inTableId;
		baseDamage = inPower;
		RefreshSkillValue();
		isForwardJumpOver = true;
	}
	/// <summary>
	/// Looks up the knight's level from the inventory, then reads two skill slots for that table id
	/// and level. A slot whose type is NONE is skipped.
	/// </summary>
	void RefreshSkillValue()
	{
		dicSkill.Clear();

		int _greadeValue = N5Inven.Static.GetKnightLevel(tableId);
		int _skillType = N5Data.Static.GetSkillType(tableId);
		int _skillValue1 = N5Data.Static.GetSkillValue1(tableId, _greadeValue);
		int _skillValue2 = N5Data.Static.GetSkillValue2(tableId, _greadeValue);

		if (_skillType != (int)SkillType.NONE)
		{
			SkillData _skillData1;
			_skillData1.skillType = (SkillType)_skillType;
			_skillData1.value1 = _skillValue1;
			_skillData1.value2 = _skillValue2;

			if (dicSkill.ContainsKey(_skillData1.skillType) == false)
			{
				dicSkill.Add(_skillData1.skillType, _skillData1);
			}
		}

		_skillType = N5Data.Static.GetSkillType_2(tableId);
		_skillValue1 = N5Data.Static.GetSkillValue1_2(tableId, _greadeValue);
		_skillValue2 = N5Data.Static.GetSkillValue2_2(tableId, _greadeValue);

		if (_skillType != (int)SkillType.NONE)
		{
			SkillData _skillData2;
			_skillData2.skillType = (SkillType)_skillType;
			_skillData2.value1 = _skillValue1;
			_skillData2.value2 = _skillValue2;

			if (dicSkill.ContainsKey(_skillData2.skillType) == false)
			{
				dicSkill.Add(_skillData2.skillType, _skillData2);
			}
		}
	}
	public bool IsSpecialKnight()
	{
		return (dicSkill.Keys.Count > 0);
	}
	public bool HaveSkill(SkillType inSkill)
	{
		return dicSkill.ContainsKey(inSkill);
	}
	public int GetSkillValue_1(SkillType inSkill)
	{
		// A missing skill yields int.MaxValue instead of throwing, so callers compare against a
		// very large value.
		if (HaveSkill(inSkill) == false) return int.MaxValue;
		return dicSkill[inSkill].value1;
	}
	public int GetSkillValue_2(SkillType inSkill)
	{
		if (HaveSkill(inSkill) == false) return int.MaxValue;
		return dicSkill[inSkill].value2;
	}
	public int GetBaseDamage()
	{
		return baseDamage;
	}
	public void SetBaseDamage(int inDamage)
	{
		baseDamage = inDamage;
	}
    public int GetTableId()
    {
        return tableId;
    }

	public void Retreat(Vector3 inTarget)
	{
		retreatTarget = inTarget;
		SetNextState(STATE.RETREAT);
	}
	public void SetPause(bool isPause)
	{
		// Freezes or releases physics only; the isPause parameter hides the field of the same
		// name.
		rigidBodyCache.isKinematic = isPause;
	}
	public void TryJumpOver(N5UnitBlock targetBlock)
	{
		int _ratio = GetSkillValue_1(SkillType.JUMP_OVER);
		// Random.Range with ints returns 0..99, so a ratio of 30 lets rolls 0..30 through, 31
		// chances in 100.
		if (Random.Range(0, 100) > _ratio) return;

		N5EnemyForce _enemyForce = N5GameMaster.Static.enemyForce;
		if (_enemyForce)
		{
			Vector3 _jumpPosition = _enemyForce.FindJumpOverPosition(transformCache.position, targetBlock, isForwardJumpOver);
			// A result at or very near the world origin is treated as no jump position found.
			if (_jumpPosition.sqrMagnitude > 0.01f)
			{
				// Started by name with the string overload of StartCoroutine.
				StartCoroutine("CoroutineJumpOver", _jumpPosition);
			}
		}
	}
	IEnumerator CoroutineJumpOver(Vector3 jumpPosition)
	{
		//실제 유닛의 rigidbody와 충돌, 가려지지 않도록 유닛이 이동 후 가상의 유닛을 만들어 티 안나게 넘어가도록..
		//점프오버 연출용 유닛

		rigidBodyCache.Sleep();
		// Sleeping the body pauses physics while iTween moves the transform; WakeUp at the end
		// hands control back to physics.
		N5FxControl.PlayOnce("CFXM_JumpOver", transformCache.position + Vector3.up * 2.0f, 0.5f);

		yield return new WaitForSeconds(0.2f);

		iTween.MoveTo(gameObject, jumpPosition, 0.2f);
		N5FxControl.PlayOnce("CFXM_JumpOver", jumpPosition + Vector3.up * 2.0f, 0.5f);

		yield return new WaitForSeconds(0.25f);

		GameObject _tempUnit = LsObjectPool.Static.Take("TELEPORT");
		_tempUnit.transform.position = jumpPosition + Vector3.up * 2.0f;
		_tempUnit.SetActive(true);
		Vector3 _tempCurrentPos = _tempUnit.transform.position;
		if (_tempCurrentPos.z > 32.5f)
		{
			_tempCurrentPos.z = 32.5f;
		}
		_tempUnit.transform.position = _tempCurrentPos;

		rigidBodyCache.WakeUp();
	}
	IEnumerator CoroutineJumpoverTimeCheck()
	{
		float _currentTime = 0.0f;
		// The limit comes from the skill's second value and is counted in seconds of frame time.
		int _limitDuration = GetSkillValue_2(SkillType.JUMP_OVER);

		while (_currentTime < _limitDuration)
		{
			_currentTime += Time.deltaTime;

			yield return null;
		}

		// Only reached if the coroutine runs to its end; FIRE_STATE stops it on exit, which leaves
		// the flag unchanged.
		isForwardJumpOver = false;
	}
	IEnumerator CoroutineBlink()
	{
		SkinnedMeshRenderer[] _arraySkinMesh = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		int _checkCount = 0;

		// Hides the renderers on every third frame and shows them on the other two, e.g. counts 1
		// and 2 show and 3 hides. It loops until stopped, and the renderer list is taken once at
		// the start.
		while (true)
		{
			_checkCount += 1;

			foreach (var o in _arraySkinMesh)
			{
				if (_checkCount % 3 == 0)
				{
					if (o.enabled == true)
					{
						o.enabled = false;
					}
				}
				else
				{
					if (o.enabled == false)
					{
						o.enabled = true;
					}
				}
			}

			yield return null;
		}
	}

	protected IEnumerator READY_STATE()
	{
		// Waits idle until another call sets a different state.
		while (m_State == STATE.READY)
		{
			yield return null;
		}

		NextState();
	}

	protected IEnumerator CAPTURE_STATE()
	{
		SetTriggerOnAnimator("run");

		Vector3 _moveInertia = Vector3.zero;
		Vector3 _rotateInertia = Vector3.zero;

		// Kept on layer 20 until OnEnable restores the "unit" layer.
		gameObject.layer = 20;

		Vector3 _posIn = transformCache.position;
		Vector3 _posUp = transformCache.position;
		Vector3 _scale = transformCache.localScale;
		_posUp.y += 10;
		_posUp.z += 1f;

		// The body is kinematic with no constraints during the hop so the position, scale and spin
		// tweens are not fought by physics.
		rigidBodyCache.isKinematic = true;
		RigidbodyConstraints _rbConstrains = rigidBodyCache.constraints;
		rigidBodyCache.constraints = RigidbodyConstraints.None;

		// The hop rises 10 up and 1 along +z while scaling to 1.75x over 0.5 s, and the spin
		// covers the full 1 s of up and down.
		TweenPosition _twPos = TweenPosition.Begin(gameObject, 0.5f, _posUp);
		_twPos.method = UITweener.Method.EaseOut;
		Hashtable _hash = LsUtiliTween.AddHash_scale(null, _scale * 1.75f);
		_hash = LsUtiliTween.AddHash_time(_hash, 0.5f);
		_hash = LsUtiliTween.AddHash_easetype(_hash, iTween.EaseType.easeOutCubic);
		iTween.ScaleTo(gameObject, _hash);
		iTween.RotateAdd(gameObject, Vector3.up * 360, 1.0f);

		yield return new WaitForSeconds(0.5f);

		_twPos = TweenPosition.Begin(gameObject, 0.5f, _posIn);
		_twPos.method = UITweener.Method.EaseIn;
		_hash = LsUtiliTween.AddHash_scale(null, _scale * 1.0f);
		_hash = LsUtiliTween.AddHash_time(_hash, 0.5f);
		_hash = LsUtiliTween.AddHash_easetype(_hash, iTween.EaseType.easeInCubic);
		iTween.ScaleTo(gameObject, _hash);

		yield return new WaitForSeconds(0.5f);

		// Restores the saved constraints and then launches; the position snap removes any leftover
		// tween offset.
		rigidBodyCache.constraints = _rbConstrains;
		rigidBodyCache.isKinematic = false;
		rigidBodyCache.velocity = transformCache.forward * fireSpeed * 1.25f;
		transformCache.position = _posIn;

		while (m_State == STATE.CAPTURE)
		{
			if (isPause == false)
			{
				_moveInertia = rigidBodyCache.velocity.normalized;
				Quaternion _rot = Quaternion.LookRotation(_moveInertia, Vector3.up);
				rigidBodyCache.rotation = Quaternion.Slerp(rigidBodyCache.rotation, _rot, Time.fixedDeltaTime * 20.0f);

				Vector3 _moveDirection = rigidBodyCache.velocity;
				Vector3 _toDirection = retreatTarget - transformCache.position;
				_toDirection = _toDirection.normalized;
				_toDirection.y = 0;
				// The velocity turns toward the flattened target direction by at most
				// fixedDeltaTime * 10 radians per step while keeping its speed. With a 0.02 s step
				// that is 0.2 rad, about 11.5 degrees.
				if (_toDirection.sqrMagnitude > float.Epsilon)
				{
					float _speed = _moveDirection.magnitude;
					_moveDirection = Vector3.RotateTowards(_moveInertia, _toDirection, Time.fixedDeltaTime * 10.0f, 0);//속임수
					Vector3 _moveDirectionSpeeded = _moveDirection.normalized * _speed;
					rigidBodyCache.velocity = _moveDirectionSpeeded;
				}
			}

			yield return new WaitForFixedUpdate();
		}

		NextState();
	}
	/// <summary>
	/// Same hop and steering as CAPTURE_STATE, but it steers toward runAwayTarget and gives up
	/// after a time limit.
	/// </summary>
	protected IEnumerator RUN_AWAY_STATE()
	{
		SetTriggerOnAnimator("run");

		Vector3 _moveInertia = Vector3.zero;
		Vector3 _rotateInertia = Vector3.zero;

		gameObject.layer = 20;

		Vector3 _posIn = transformCache.position;
		Vector3 _posUp = transformCache.position;
		Vector3 _scale = transformCache.localScale;
		_posUp.y += 10;
		_posUp.z += 1f;

		rigidBodyCache.isKinematic = true;
		RigidbodyConstraints _rbConstrains = rigidBodyCache.constraints;
		rigidBodyCache.constraints = RigidbodyConstraints.None;

		TweenPosition _twPos = TweenPosition.Begin(gameObject, 0.5f, _posUp);
		_twPos.method = UITweener.Method.EaseOut;
		Hashtable _hash = LsUtiliTween.AddHash_scale(null, _scale * 1.75f);
		_hash = LsUtiliTween.AddHash_time(_hash, 0.5f);
		_hash = LsUtiliTween.AddHash_easetype(_hash, iTween.EaseType.easeOutCubic);
		iTween.ScaleTo(gameObject, _hash);
		iTween.RotateAdd(gameObject, Vector3.up * 360, 1.0f);

		yield return new WaitForSeconds(0.5f);

		_twPos = TweenPosition.Begin(gameObject, 0.5f, _posIn);
		_twPos.method = UITweener.Method.EaseIn;
		_hash = LsUtiliTween.AddHash_scale(null, _scale * 1.0f);
		_hash = LsUtiliTween.AddHash_time(_hash, 0.5f);
		_hash = LsUtiliTween.AddHash_easetype(_hash, iTween.EaseType.easeInCubic);
		iTween.ScaleTo(gameObject, _hash);

		yield return new WaitForSeconds(0.5f);

		rigidBodyCache.constraints = _rbConstrains;
		rigidBodyCache.isKinematic = false;
		rigidBodyCache.velocity = transformCache.forward * fireSpeed * 1.25f;
		transformCache.position = _posIn;

		float _durationRunAway = 0.0f;
		
		while (m_State == STATE.RUN_AWAY)
		{
			if (isPause == false)
			{
				_moveInertia = rigidBodyCache.velocity.normalized;
				Quaternion _rot = Quaternion.LookRotation(_moveInertia, Vector3.up);
				rigidBodyCache.rotation = Quaternion.Slerp(rigidBodyCache.rotation, _rot, Time.fixedDeltaTime * 20.0f);

				Vector3 _moveDirection = rigidBodyCache.velocity;
				Vector3 _toDirection = runAwayTarget - transformCache.position;
				_toDirection = _toDirection.normalized;
				_toDirection.y = 0;
				if (_toDirection.sqrMagnitude > float.Epsilon)
				{
					float _speed = _moveDirection.magnitude;
					_moveDirection = Vector3.RotateTowards(_moveInertia, _toDirection, Time.fixedDeltaTime * 10.0f, 0);//속임수
					Vector3 _moveDirectionSpeeded = _moveDirection.normalized * _speed;
					rigidBodyCache.velocity = _moveDirectionSpeeded;
				}

				_durationRunAway += Time.deltaTime;
				// After more than 5 s of unpaused steering the object goes back to LsObjectPool.
				if (_durationRunAway > 5.0f)
				{
					LsObjectPool.Static.Return(gameObject);
				}
			}

			yield return new WaitForFixedUpdate();
		}

		NextState();
	}
	protected IEnumerator RETREAT_STATE()
	{
		Vector3 _moveInertia = Vector3.zero;

		while (m_State == STATE.RETREAT)
		{
			if (isPause == false)
			{
				// A stopped body gets its last moving velocity back; _moveInertia starts at zero,
				// so a body that never moved stays still.
				if (rigidBodyCache.velocity != Vector3.zero)
				{
					_moveInertia = rigidBodyCache.velocity;
					Vector3 _moveVectorNomailzeInertia = rigidBodyCache.velocity.normalized;
					Quaternion _rot = Quaternion.LookRotation(_moveVectorNomailzeInertia, Vector3.up);
					rigidBodyCache.rotation = Quaternion.Slerp(rigidBodyCache.rotation, _rot, Time.fixedDeltaTime * 25.0f);

					Vector3 _moveDirection = rigidBodyCache.velocity;
					Vector3 _toDirection = retreatTarget - transformCache.position;
					_toDirection = _toDirection.normalized;
					_toDirection.y = 0;
					if (_toDirection.sqrMagnitude > float.Epsilon)
					{
						float _speed = _moveDirection.magnitude;
						_moveDirection = Vector3.RotateTowards(_moveVectorNomailzeInertia, _toDirection, Time.fixedDeltaTime * 10.0f, 0);
						// Speed is forced to 1.5 times speedCurrent, e.g. 6 becomes 9, rather than
						// kept from the current velocity.
						Vector3 _moveDirectionSpeeded = _moveDirection.normalized * speedCurrent * 1.5f;
						rigidBodyCache.velocity = _moveDirectionSpeeded;
					}
				}
				else
				{
					rigidBodyCache.velocity = _moveInertia;
				}

				//체급이 다른 유닛으로 중간에 '캡쳐'시 멈추는지 체크
				float _currentSpeedSqr = rigidBodyCache.velocity.sqrMagnitude;
				// Compares squared values: with fireSpeed 5 the limit is 12.5, so speeds below
				// about 3.54 are pulled toward forward * fireSpeed by a fixedDeltaTime fraction
				// each step.
				float _minSpeedSqr = fireSpeed * fireSpeed * 0.5f;
				if (_currentSpeedSqr < _minSpeedSqr)
				{
					rigidBodyCache.velocity = Vector3.Lerp(rigidBodyCache.velocity, transformCache.forward * fireSpeed, Time.fixedDeltaTime);
				}
			}
			yield return new WaitForFixedUpdate();
		}

		NextState();
	}
	protected IEnumerator FIRE_STATE()
	{
		SetTriggerOnAnimator("run");

		// The jump-over timer runs only while the unit has the skill and is in FIRE.
		if (HaveSkill(SkillType.JUMP_OVER) == true)
		{
			StartCoroutine("CoroutineJumpoverTimeCheck");
		}

		Vector3 _moveInertia = Vector3.zero;

		while (m_State == STATE.FIRE)
		{
			if (isPause == false)
			{
				if (rigidBodyCache.velocity != Vector3.zero)
				{
					_moveInertia = rigidBodyCache.velocity;
					Vector3 _moveVectorNormalize = rigidBodyCache.velocity.normalized;
					Quaternion _rot = Quaternion.LookRotation(_moveVectorNormalize, Vector3.up);
					rigidBodyCache.rotation = Quaternion.Slerp(rigidBodyCache.rotation, _rot, Time.fixedDeltaTime * 25.0f);

					Vector3 _rigidVelocity = rigidBodyCache.velocity;
					Vector3 _moveDirection = _rigidVelocity.normalized * speedCurrent;

					// Eases the speed toward speedCurrent while keeping the direction, closing
					// about 2% of the gap per 0.02 s step.
					rigidBodyCache.velocity = Vector3.Lerp(rigidBodyCache.velocity, _moveDirection, Time.fixedDeltaTime * 1.0f);
				}
				else
				{
					rigidBodyCache.velocity = _moveInertia;
				}
			}

			//체급이 다른 유닛으로 중간에 '캡쳐'시 멈추는지 체크
			float _currentSpeedSqr = rigidBodyCache.velocity.sqrMagnitude;
			float _minSpeedSqr = fireSpeed * fireSpeed * 0.5f;
			if (_currentSpeedSqr < _minSpeedSqr)
			{
				rigidBodyCache.velocity = Vector3.Lerp(rigidBodyCache.velocity, transformCache.forward * fireSpeed, Time.fixedDeltaTime);
			}

			// Once the unit is more than 256 units from the origin, the event is broadcast on
			// every step; the state itself is not changed here.
			if (transformCache.position.sqrMagnitude > 256 * 256)
			{
				LsEventListener.Broadcast("EVENT_UNIT_GROUNDED", this);
			}

			yield return new WaitForFixedUpdate();
		}

		StopCoroutine("CoroutineJumpoverTimeCheck");

		NextState();
	}
	protected IEnumerator REDIRECT_STATE()
	{
		transformCache.position = positionRedirect;

		float _process = 0.0f;

		while (m_State == STATE.REDIRECT)
		{
			// The body is held still every step so only the rotation changes while redirecting.
			rigidBodyCache.velocity = Vector3.zero;
			rigidBodyCache.angularVelocity = Vector3.zero;

			if (isPause == false)
			{
				Quaternion _rot = Quaternion.LookRotation(directionRedirect, Vector3.up);
				rigidBodyCache.rotation = Quaternion.Slerp(rigidBodyCache.rotation, _rot, Time.fixedDeltaTime * 20.0f);

				// The switch to FIRE comes after about 0.25 s of unpaused time.
				if (_process > 0.25f)
				{
					SetNextState(STATE.FIRE);
				}
				_process += Time.fixedDeltaTime;
			}

			yield return new WaitForFixedUpdate();
		}

		// Runs however REDIRECT ends, including a switch to READY by a collision. FIRE then eases
		// toward the old speedCurrent, because speedCurrent is not changed here.
		rigidBodyCache.velocity = directionRedirect * fireSpeed * 1.25f;
		NextState();
	}
}

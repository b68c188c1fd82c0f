/*
 * Plays a short cinematic when a unit dies: on the dead-camera event the camera flies toward the
 * scene, keeps aiming at a focus point, plays hit or spell effects, then puts the camera back. The
 * event handler stores the targets, focus point and saved scale, layer and rotation in fields that
 * the state coroutines later read and restore. The states run FLYTO, LOOK_AT, RETURN and END in
 * that order. OrbitCamera updates stay paused from FLYTO until RETURN.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class N5DeadCameraAction : LsState<N5DeadCameraAction.E_STATE> {

	/// <summary>
	/// Seconds the iTween move in FlyCamera takes.
	/// </summary>
	const	float		constFlyTime = 1.0f;

	public	enum		E_STATE { FLYTO, LOOK_AT, RETURN, END }

	public	Texture2D	fadeTexture;

			Camera		mainCamera;
			OrbitCamera	orbitCamera;
			/// <summary>
			/// Position, angles and field of view are captured once in Awake, so LOOK_AT returns
			/// the camera to its Awake-time pose, not to where it was when the event fired.
			/// </summary>
			Vector3		originPosition;
			Vector3		originEulerAngle;
			float		originFov;

	GameObject			targetObject;
	Vector3				lookAtPosition;
	Quaternion			rotationBackup;
	Transform			transformCollide;
	Transform			transformMonster;
	Vector3				collideLocalScale;
	int					layerBackupCamera;
	int					layerBackupCollide;
	int					layerBackupMonster;

	N5UnitBlock.DamagedBy	damagedBy = N5UnitBlock.DamagedBy.MONSTER;

	// Use this for initialization

	void Awake() {
		mainCamera = GetComponent<Camera>();
		orbitCamera = GetComponent<OrbitCamera>();

		// Saved before any event narrows the mask, and restored at the end of LOOK_AT.
		layerBackupCamera = mainCamera.cullingMask;

		LsEventListener.AddListener("EVENT_ACTION_DEAD_CAMERA", this);
		originPosition = transform.position;
		originEulerAngle = transform.eulerAngles;
		originFov = mainCamera.fieldOfView;
	}

	void Start () {
	}

	void OnDestroy() {
		LsEventListener.RemoveListener(this);
	}

	/// <summary>
	/// The method name matches the event string registered in Awake.
	/// </summary>
	void EVENT_ACTION_DEAD_CAMERA(Transform inCollideTransfrom, Transform inMobTransfrom, N5UnitBlock.DamagedBy inBy) {
		damagedBy = inBy;
		
		Vector3	positionTarget;

		targetObject = inMobTransfrom.gameObject;

		if (damagedBy == N5UnitBlock.DamagedBy.MONSTER) {
			// The focus point is the midpoint raised 5 units: a collider at (0,0,0) and a mob at
			// (10,0,0) give (5,5,0).
			lookAtPosition = (inCollideTransfrom.position + inMobTransfrom.position) * 0.5f + Vector3.up * 5.0f;

			rotationBackup = inCollideTransfrom.rotation;
			transformCollide = inCollideTransfrom;
			collideLocalScale = transformCollide.localScale;
			// Enlarged 1.5 times for the shot; the original scale is put back in LOOK_AT.
			transformCollide.localScale = transformCollide.localScale * 1.5f;

			float	deltaAngle = Random.Range(60.0f, 120.0f);
			Vector3	offset = (inMobTransfrom.position - inCollideTransfrom.position).normalized;
			// Turning the collider-to-mob direction 60 to 120 degrees about Y places the camera to
			// the side of the pair, not in line with them.
			offset = Quaternion.Euler(0, deltaAngle, 0) * offset;

			positionTarget = inCollideTransfrom.position - offset * 100.0f + Vector3.up * 50.0f;

			// Saved before the recursive layer change and restored only in the monster branch of
			// LOOK_AT.
			layerBackupCollide = inCollideTransfrom.gameObject.layer;
			LsUtil.SetLayerReculsively(inCollideTransfrom.gameObject, LayerMask.NameToLayer("cam_action"));

		} else {
			lookAtPosition = inMobTransfrom.position + Vector3.up * 2.5f;
			// The offset is in the mob's local space: 75 to its right, 30 up and 50 behind.
			positionTarget = inMobTransfrom.position + inMobTransfrom.TransformDirection(75.0f, 30.0f, -50.0f);
		}

		transformMonster = inMobTransfrom;

		// OnCompleteApproach is empty, so FLYTO_STATE's timer, not the tween, moves the state on.
		FlyCamera(positionTarget, "OnCompleteApproach");
		Goto(E_STATE.FLYTO);

		// Only these three layers are drawn while the mob and collider sit on cam_action.
		int mask = (1 << LayerMask.NameToLayer("cam_action")) | (1 << LayerMask.NameToLayer("effect")) | (1 << LayerMask.NameToLayer("level"));
		layerBackupMonster = inMobTransfrom.gameObject.layer;
		mainCamera.cullingMask = mask;
		LsUtil.SetLayerReculsively(inMobTransfrom.gameObject, LayerMask.NameToLayer("cam_action"));

	}

	void FlyCamera(Vector3 inTargetPosition, string completeFuntion) {
		Hashtable hash = LsUtiliTween.AddHash_position(null, inTargetPosition);
		hash = LsUtiliTween.AddHash_time(hash, constFlyTime);
		hash = LsUtiliTween.AddHash_easetype(hash, iTween.EaseType.easeOutExpo);
		hash = LsUtiliTween.AddHash_oncomplete(hash, completeFuntion);
		iTween.MoveTo(gameObject, hash);
	}

	void OnCompleteApproach() {
	}

	void OnCompleteReturn() {
		SetNextState(E_STATE.END);
	}

	/// <summary>
	/// Runs until LOOK_AT stops it by name; it sets the rotation each frame while the tween moves
	/// the position.
	/// </summary>
	IEnumerator CoroutineLookat() {
		while(true) {
			transform.LookAt(lookAtPosition);
			yield return null;
		}
	}

	IEnumerator FLYTO_STATE() {

		// Set back to false in RETURN_STATE.
		orbitCamera.pauseUpdate = true;

		StartCoroutine("CoroutineLookat");

		// LOOK_AT begins while the one-second fly is still running.
		yield return new WaitForSeconds(0.25f);

		SetNextState(E_STATE.LOOK_AT);
		NextState();

		yield return null;
	}

	IEnumerator LOOK_AT_STATE() {
		float	timeScale = 0.05f;

		N5UnitMyBase mobBase = null;

		if( damagedBy == N5UnitBlock.DamagedBy.MONSTER ) {
			mobBase = transformCollide.GetComponent<N5UnitMyBase>();
			if (mobBase) {
				mobBase.SetTriggerOnAnimator("attack_boss");
			}
			yield return new WaitForSeconds(0.1f);

			N5FxControl.PlayOnce("CFXM_Hit_Boss", lookAtPosition, 0.5f);
			yield return new WaitForSeconds(0.1f);

			Time.timeScale = timeScale;
			// WaitForSeconds uses scaled time, so 0.2 × 0.05 = 0.01 scaled seconds lasts 0.2 real
			// seconds; the 0.05 wait further on lasts about 1 real second in this branch.
			yield return new WaitForSeconds(0.2f * timeScale);
		} else {
			yield return new WaitForSeconds(0.5f);

			N5UnitBlock mobBlock;

			mobBlock = transformMonster.GetComponent<N5UnitBlock>();
			if (mobBlock) {
				float	bulletRandom = 2.0f;
				BoxCollider	boxCol = mobBlock.GetComponent<BoxCollider>();
				if (boxCol) {
					// The effects spread over a radius of 2, or over the box collider's x size if
					// there is one.
					bulletRandom = boxCol.size.x;
				}

				string	strFx = null;
				// Only THUNDER and FIREBALL choose an effect name.
				switch(damagedBy) {
					case N5UnitBlock.DamagedBy.THUNDER:
						strFx = "CFXM_Spell_Thunderbolt";
						break;

					case N5UnitBlock.DamagedBy.FIREBALL:
						strFx = "CFXM_Spell_Fire";
						break;
				}

				for (int nFx = 0; nFx < 10; ++nFx) {

					Vector3	placePosition = lookAtPosition + Random.insideUnitSphere * bulletRandom;
					N5FxControl.PlayOnce(strFx, placePosition, 0.5f);

					yield return new WaitForSeconds(Random.Range(0.025f, 0.1f));
				}
			}

			yield return new WaitForSeconds(0.5f);
		}

		N5FxControl.PlayOnce("Die_boss", lookAtPosition, 1.0f);
		yield return new WaitForSeconds(0.05f);

		// mobBase is set only in the monster branch.
		if( mobBase ) {
			mobBase.SetAnimatorSpeed(0.0f);
		}

		Time.timeScale = 1.0f;

		LsEventListener.BroadcastToTarget("EVENT_END_OF_DEAD_CAMERA", targetObject);

		yield return new WaitForSeconds(0.75f);

		// Stopped before the pose is reset, so the coroutine cannot aim the restored camera again.
		StopCoroutine("CoroutineLookat");

		if( mobBase ) {
			mobBase.SetAnimatorSpeed(1.0f);
		}

		if (damagedBy == N5UnitBlock.DamagedBy.MONSTER) {
			transformCollide.rotation = rotationBackup;
			LsUtil.SetLayerReculsively(transformCollide.gameObject, layerBackupCollide);
			transformCollide.localScale = collideLocalScale;
		}

		mainCamera.cullingMask = layerBackupCamera;
		transform.position = originPosition;
		transform.eulerAngles = originEulerAngle;

		SetNextState(E_STATE.RETURN);
		NextState();
	}

	/// <summary>
	/// Waits a quarter second, then lets OrbitCamera update again and removes any iTween camera
	/// fade.
	/// </summary>
	IEnumerator RETURN_STATE() {
		yield return new WaitForSeconds(0.25f);
		orbitCamera.pauseUpdate = false;

		iTween.CameraFadeDestroy();

		yield return null;
	}
}

/*
 * Base for stateful units: it caches its transform, Rigidbody and child Animator, keeps a backup
 * of the starting health that OnEnable restores, and converts between screen and world coordinates
 * through LsUtil using Camera.main.
 */
using UnityEngine;

public class N5Unit<T> : LsState<T>
{
	protected int							health;

	protected Transform						transformCache;
	protected Rigidbody						rigidBodyCache;
	protected Animator						animatorCache;

	protected int							healthBackup;

	protected void Awake()
	{
		transformCache								= transform;
		rigidBodyCache								= gameObject.GetComponent<Rigidbody>();
		animatorCache								= gameObject.GetComponentInChildren<Animator>();

		// Awake runs before the first OnEnable, so the backup exists before OnEnable copies it
		// back.
		healthBackup								= health;
	}

	protected void OnEnable()
	{
		// Re-enabling stops leftover coroutines and resets health, so a reused object starts
		// fresh.
		StopAllCoroutines();
		health										= healthBackup;
	}

	public void SetPosition(Vector2 inPosition)
	{
		Vector3 pos 								= LsUtil.GetWorldFromScreen(inPosition, Camera.main);
		// Keeps the unit's current depth; only x and y come from the screen point.
		pos.z 										= transformCache.position.z;
		transformCache.position						= pos;
	}

	public void SetPosition(float screenX, float screenY)
	{
		SetPosition(new Vector2(screenX, screenY));
	}

	public Vector2 GetPosition()
	{
		return LsUtil.GetScreenFromWorld(transformCache.position, Camera.main);
	}

	public float GetPositionX()
	{
		return GetPosition().x;
	}

	public float GetPositionY()
	{
		return GetPosition().y;
	}

	public void InitHealth(int inValue)
	{
		healthBackup				= health		= inValue;
	}

	public int GetHealth()
	{
		return health;
	}
}

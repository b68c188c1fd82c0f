/// <summary>
/// Drives a cannon unit through state coroutines, each ending with NextState once its state
/// changes. IDLE eases the cannon back to world forward and, on leaving, refreshes the damage label
/// for the cannon in slot cannonSlot. LOOKAT turns toward targetBlock on the ground plane and
/// queues FIRE once aligned. OnEnable restarts the machine at IDLE whenever the object is
/// re-enabled.
/// </summary>
public class N5UnitCannonBase : N5Unit<N5UnitCannonBase.STATE> {
    public enum STATE {
        IDLE = 0,
        SEARCH,
        LOOKAT,
        FIRE,
        END,
    }

    /// <summary>
    /// Scales deltaTime into the Slerp factor, so at 60 fps each frame covers about 0.0167 × 5 ≈ 8%
    /// of the remaining angle, an ease-out rather than a fixed turn rate.
    /// </summary>
    protected                                   const   float   constRotationLerpRatio      = 5.0f;

    //
    public      UnityEngine.UI.Text                 textBallCount       = null;
    public      UnityEngine.ParticleSystem          particleFire        = null;
	public		float								attackSpeed			= 2.0f;
    //
    protected   UnityEngine.Transform               targetTransform     = null;
    protected   N5UnitBlock                         targetBlock         = null;
    protected   UnityEngine.Animator                animControl         = null;
    protected   N5EnemyForce                        enemyForce          = null;
    //
    protected   System.Collections.Generic.List<N5Inven.CannonBall>     listCannonBallCopy  = new System.Collections.Generic.List<N5Inven.CannonBall>();
    //
    public      int                                 cannonSlot {
                                                        get; set;
                                                    }

	#region [UnityEngine.MonoBehaviour]
	protected void Awake() {
		//
		base.Awake();
		//
		this.animControl	= this.gameObject.GetComponentInChildren<UnityEngine.Animator>();
	}

	private void Start() {
		this.enemyForce		= N5GameMaster.Static.enemyForce;
		this.attackSpeed	= N5Config.Static.cannonAttackSpeed;
	}

	/// <summary>
	/// Stopping every coroutine first ends any state loop left from before the object was disabled,
	/// so the IDLE coroutine started here is the only one driving the cannon.
	/// </summary>
	protected void OnEnable() {
		//
		base.StopAllCoroutines();
		//
		base.SetNextState(STATE.IDLE);
		//
		base.NextState();
		//
		N5Inven.Cannon	cannon	= N5Inven.Static.GetCannonFromSlot(this.cannonSlot);
		if(cannon != null) {
			this.WriteCannonDigit(cannon.GetBallList());
		}
	}
	#endregion
	
	#region [Method]
	/// <summary>
	/// Sums the damage-table entry for each ball's level, e.g. balls of levels 0 and 2 give
	/// table[0] + table[2], and an empty list writes "0". Each ball.level must be a valid index
	/// into arrayCannonBallDamageFromLevel.
	/// </summary>
	protected void WriteCannonDigit(System.Collections.Generic.List<N5Inven.CannonBall> listBall) {
		int		totalValue	= 0;
        foreach (N5Inven.CannonBall ball in listBall) {
            totalValue  += N5Config.Static.arrayCannonBallDamageFromLevel[ball.level];
		}

		this.textBallCount.text	= totalValue.ToString();
	}
	#endregion
	
	#region [Cannon Behavior]
	//!< IDLE_STATE
	protected System.Collections.IEnumerator IDLE_STATE() {
		//
		UnityEngine.Vector3			direction;
		UnityEngine.Quaternion		rotation;
		N5Inven.Cannon				cannon;
		//
		while (STATE.IDLE == base.m_State) {
			direction				= UnityEngine.Vector3.forward;
			rotation				= UnityEngine.Quaternion.LookRotation(direction.normalized, UnityEngine.Vector3.up);
			base.transform.rotation	= UnityEngine.Quaternion.Slerp(base.transform.rotation, rotation, UnityEngine.Time.deltaTime * constRotationLerpRatio);
			yield return null;
		}
		//
		cannon		= N5Inven.Static.GetCannonFromSlot(this.cannonSlot);
		if(cannon != null) {
			this.WriteCannonDigit(cannon.GetBallList());
		}

		//
		base.NextState();
	}
	
	//!< LOOKAT_STATE -> {FIRE}
	protected System.Collections.IEnumerator LOOKAT_STATE() {
		//
		UnityEngine.Vector3			direction;
		UnityEngine.Quaternion		rotation;
		//
		while (STATE.LOOKAT == base.m_State) {
			direction				= this.targetBlock.transform.position - base.transform.position;
			direction.y				= 0.0f;
			rotation				= UnityEngine.Quaternion.LookRotation(direction.normalized, UnityEngine.Vector3.up);
			base.transform.rotation	= UnityEngine.Quaternion.Slerp(base.transform.rotation, rotation, UnityEngine.Time.deltaTime * constRotationLerpRatio);
			//
			if(rotation == base.transform.rotation) {
				base.SetNextState(STATE.FIRE);
				break;
			}
			yield return null;
		}
		//
		base.NextState();
	}
	#endregion
}

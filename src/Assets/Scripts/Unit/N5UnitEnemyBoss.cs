/// <summary>
/// Runs a boss enemy block through the same READY, ALIVE, DEAD and CRASH_WALL state coroutines as
/// the normal enemy, with boss-specific events and damage. Its death path also slows time and shows
/// a praise message. In CHALLENGE mode it also broadcasts damage to all regions for the boss's
/// tileZ. A wall crash applies damageMobBoss instead of normal mob damage.
/// </summary>
public class N5UnitEnemyBoss : N5UnitBlock {
    private const   float   constCollideSkipTime    = 0.1f;

    private         float   prevCollideTime         = 0.0f;

    #region [UnityEngine.MonoBehaviour]
    private void Awake() {
        //
        base.Awake();
    }

    private void OnEnable() {
        //
        base.OnEnable();
    }

    private void Start() {
        base.Start();
    }

    private void OnDestroy() {
        //
        base.OnDestroy();
    }

    private void OnCollisionEnter(UnityEngine.Collision inCollider) {
        //
        base.OnCollisionEnter(inCollider);
        //
        if ((inCollider.contacts.Length > 0) && 0 < this.health && (UnityEngine.Time.realtimeSinceStartup - this.prevCollideTime) > constCollideSkipTime) {
            N5FxControl.PlayOnce("CFXM_Hit_Boss", inCollider.contacts[0].point, 0.5f);
            this.prevCollideTime    = UnityEngine.Time.realtimeSinceStartup;
        }
    }
    #endregion

    #region [State]
    //!< READY_STATE -> {ALIVE}
    private System.Collections.IEnumerator READY_STATE() {
        //
        while (State.READY == m_State) {
            yield return null;
        }
        //
        base.NextState();
    }

    //!< ALIVE_STATE -> {DEAD}
    private System.Collections.IEnumerator ALIVE_STATE() {
        //
        while (State.ALIVE == m_State) {
            yield return null;
        }
        //
        base.NextState();
    }

    //!< DEAD_STATE -> {DESTROY}
    private System.Collections.IEnumerator DEAD_STATE() {
        //
        LsEventListener.Broadcast("EVENT_KILL_ENEMY_BOSS", this, 0.0f);
        //
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);
		// Passes true on the kill path, versus false from CRASH_WALL_STATE below.
		LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, true);

		N5Application.Static.SlowTime(1, 0.2f);

        LsEventListener.Broadcast("EVENT_UI_MSG_GOOD", this.transform.position);

        //
		LsEventListener.Broadcast("EVENT_ADD_EXP", this.GetLevel(), this.transformCache.position);
		if(N5GameMaster.gameMode == GameMode.CHALLENGE) {
			LsEventListener.Broadcast("EVENT_DAMAGE_ALL_REGION", int.MaxValue, 2, this.tileZ);
		}

        //!< Stop Skill effect
        for (int i = 0; i < arrayFx.Length; ++i) {
            // Stop is called on every arrayFx entry, so each must be non-null.
            N5FxControl control = arrayFx[i];
            control.Stop();
        }

        //
        while (State.DEAD == m_State) {
            // NextState runs only after the unit's state has been moved out of DEAD.
            yield return null;
        }
		//
		this.NextState();
    }

    //!< CRASH_WALL_STATE -> {}
    private System.Collections.IEnumerator CRASH_WALL_STATE() {
        //
        UnityEngine.Vector3         explodePos              = this.transformCache.position - this.transformCache.forward * (3.5f) + this.transformCache.up * (5.0f) - this.transformCache.right * (this.sizeOfTileX - 1) * 0.5f;
		// Same placement as the normal enemy's explosion: 3.5 back, 5 up, and half of sizeOfTileX
		// − 1 to the left.
		N5FxControl.PlayOnce("CFXM_Explosion", explodePos, 0.5f);
		//
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);
		//
		LsEventListener.Broadcast("EVENT_SET_DAMAGE", N5Config.Static.damageMobBoss);
        //
		iTween.ShakeRotation(UnityEngine.Camera.main.gameObject, UnityEngine.Vector3.one * 0.05f, 1.0f);
		//
		LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, false);
		//
		yield return null;
        //
		this.NextState();
    }
    #endregion
}

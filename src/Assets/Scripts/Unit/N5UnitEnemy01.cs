/// <summary>
/// Runs a normal enemy block through READY, ALIVE, DEAD and CRASH_WALL state coroutines, each
/// waiting until its state changes and then calling NextState. DEAD_STATE announces the kill,
/// removal, sound and experience over LsEventListener and stops the unit's skill effects.
/// CRASH_WALL_STATE instead plays an explosion, applies wall damage, shakes the camera and removes
/// the enemy. The listener registered in Awake is removed in OnDestroy, and collisions play a hit
/// effect at a throttled rate.
/// </summary>
public class N5UnitEnemy01 : N5UnitBlock {
    private const   float   constCollideSkipTime    = 0.25f;

    private         float   prevCollideTime         = 0.0f;

    #region [UnityEngine.MonoBehaviour]
    private void Awake() {
        //
        base.Awake();
        //
        LsEventListener.AddListener("EVENT_APPLY_FOOTHOLD_MATERIAL", this);
    }

    private void OnEnable() {
        //
        base.OnEnable();
        //
        LsEventListener.Broadcast("EVENT_APPLY_FOOTHOLD_TEXTURE", this.materialFoothold);
    }

    private void Start() {
        base.Start();
    }

    private void OnDestroy() {
        //
        base.OnDestroy();
        //
        LsEventListener.RemoveListener(this);
    }

    private void OnCollisionEnter(UnityEngine.Collision inCollider) {
        //
        base.OnCollisionEnter(inCollider);
        //
        if ((inCollider.contacts.Length > 0) && ((UnityEngine.Time.realtimeSinceStartup - this.prevCollideTime) > constCollideSkipTime)) {
            N5FxControl.PlayOnce("CFXM_Hit_NormalMob", inCollider.contacts[0].point, 0.5f);
            this.prevCollideTime    = UnityEngine.Time.realtimeSinceStartup;
        }
    }
    #endregion

    #region [EVENT]
    //!< Material //  EVENT_APPLY_FOOTHOLD_TEXTURE
    private void EVENT_APPLY_FOOTHOLD_MATERIAL(UnityEngine.Texture textureFoothold) {
        //
        if (this.gameObject.activeSelf) {
            if (this.materialFoothold) {
                this.materialFoothold.SetTexture ("_MainTex", textureFoothold);
            }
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
        LsEventListener.Broadcast("EVENT_KILL_ENEMY", this);
		// EVENT_REMOVE_ENEMY carries true on this kill path and false on the wall-crash path
		// below.
		LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, true);
        //
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);
        //
		LsEventListener.Broadcast("EVENT_ADD_EXP", this.GetLevel(), this.transformCache.position);

        //!< Stop Skill effect
        for (int i = 0; i < arrayFx.Length; ++i) {
            // Every arrayFx entry is stopped before the coroutine waits for the state to leave
            // DEAD, so each entry must be non-null.
            N5FxControl control = arrayFx[i];
            control.Stop();
        }

        //
        while (State.DEAD == m_State) {
            yield return null;
        }
		//
		this.NextState();
    }

    //!< CRASH_WALL_STATE -> {}
    private System.Collections.IEnumerator CRASH_WALL_STATE() {
        //
        UnityEngine.Vector3         explodePos              = this.transformCache.position - this.transformCache.forward * (3.5f) + this.transformCache.up * (5.0f) - this.transformCache.right * (this.sizeOfTileX - 1) * 0.5f;
		// The explosion sits 3.5 units behind and 5 above the unit, shifted left by half of
		// sizeOfTileX − 1, e.g. 1 unit for a block three tiles wide.
		N5FxControl.PlayOnce("CFXM_Explosion", explodePos, 0.5f);
		//
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);
		//
		LsEventListener.Broadcast("EVENT_SET_DAMAGE", N5Config.Static.GetDamageMobNormal());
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

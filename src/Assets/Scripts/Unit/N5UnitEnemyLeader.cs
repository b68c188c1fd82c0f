/*
 * Enemy leader unit built on N5UnitBlock, whose lifecycle hooks only forward to the base class.
 * Collisions add a boss hit effect at the first contact point. Each state coroutine waits while
 * m_State keeps its value and then calls NextState. The dead state first broadcasts removal, kill,
 * sound and experience events and stops every effect in arrayFx. The wall crash plays an
 * explosion, sends miniboss damage, shakes the main camera and broadcasts removal.
 */
using UnityEngine;
using System.Collections;


public class N5UnitEnemyLeader : N5UnitBlock
{
    //
    // Function :

    void Awake()
    {
        base.Awake();
    }

    void OnEnable()
    {
        base.OnEnable();
    }


    void Start()
    {
        base.Start();
    }

    void OnDestroy()
    {
        base.OnDestroy();
    }

    //
    // Event :
    void OnCollisionEnter(Collision inCollider)
    {
        base.OnCollisionEnter(inCollider);

        // Contacts can be empty, and this guard keeps contacts[0] from being read in that case.
        if(inCollider.contacts.Length > 0)
        {
            N5FxControl.PlayOnce("CFXM_Hit_Boss", inCollider.contacts[0].point, 0.5f);
        }
    }
    
    // FSM :
    //
    IEnumerator READY_STATE()
    {
        while(m_State == State.READY)
        {
            yield return null;
        }
        NextState();
    }

    IEnumerator ALIVE_STATE()
    {
        while(m_State == State.ALIVE)
        {
            yield return null;
        }
        NextState();
    }
    
    IEnumerator DEAD_STATE()
    {
        LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, true);
        LsEventListener.Broadcast("EVENT_KILL_ENEMY", this);

		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);

        // gain exp
        LsEventListener.Broadcast("EVENT_ADD_EXP", GetLevel(), this.transformCache.position);

        foreach (N5FxControl fxControl in arrayFx)
        {
            fxControl.Stop();
        }

        while(m_State == State.DEAD)
        {
            yield return null;
        }
        NextState();
    }

    IEnumerator CRASH_WALL_STATE()
    {
        // The explosion point is 3.5 back, 5 up and half of (sizeOfTileX - 1) to the left, so a
        // unit 3 tiles wide shifts it 1 unit left.
        Vector3 fxPos = this.transformCache.position - this.transformCache.forward * 3.5f
                        + this.transformCache.up * 5f
                        - this.transformCache.right * (sizeOfTileX - 1) * 0.5f;
        N5FxControl.PlayOnce("CFXM_Explosion", fxPos, 0.5f);
        
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);
        
        LsEventListener.Broadcast("EVENT_SET_DAMAGE", N5Config.Static.GetDamageMobMiniboss());
        
        iTween.ShakeRotation(Camera.main.gameObject, Vector3.one * 0.05f, 1f);
        
        // The flag passed here is false, where the dead state passes true.
        LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, false);

        yield return null;
    }
}

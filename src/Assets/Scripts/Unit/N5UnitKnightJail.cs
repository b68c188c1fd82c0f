/*
 * Jailed knight block that, when killed, can release a knight whose id is drawn from percentages
 * set in the inspector. Awake saves the starting local rotation, and OnEnable restores it and
 * re-arms spawnKnight, so a reactivated object starts with its saved rotation. Collisions play a
 * hit effect that is throttled in real time. The dead state broadcasts removal and sound, then
 * asks DetermineKnightIdByChance for an id and broadcasts a field spawn. The wall crash state
 * hands the body to physics, launches it and returns it to LsObjectPool after 2.5 seconds.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class N5UnitKnightJail : N5UnitBlock
{
    /// <summary>
    /// Minimum real-time gap, in seconds, between two hit effects from OnCollisionEnter.
    /// </summary>
    private const float constCollideSkipTime = 0.1f;

    public bool testSpawnChance;

    public int testNumber = 1000000;


    public string sep00 = "-----------------------------------------------------";
    public int defaultSpawnKnight = 10001;
    public string sep01 = "-----------------------------------------------------";
    /// <summary>
    /// Each spawnPercent value counts as a share of 10000 rolls: it is multiplied by 100 and
    /// truncated, so 2 gives 200 rolls and 2.345 gives 234. With the defaults the twenty-two
    /// entries sum to 92, which leaves 8 percent for defaultSpawnKnight.
    /// </summary>
    public float spawnPercent_10001 = 50;
    public float spawnPercent_10002 = 2;
    public float spawnPercent_10003 = 2;
    public float spawnPercent_10004 = 2;
    public float spawnPercent_10005 = 2;
    public string sep02 = "-----------------------------------------------------";
    public float spawnPercent_20001 = 2;
    public float spawnPercent_20002 = 2;
    public float spawnPercent_20003 = 2;
    public float spawnPercent_20004 = 2;
    public float spawnPercent_20005 = 2;
    public string sep03 = "-----------------------------------------------------";
    public float spawnPercent_20011 = 2;
    public float spawnPercent_20012 = 2;
    public float spawnPercent_20013 = 2;
    public float spawnPercent_20014 = 2;
    public float spawnPercent_20015 = 2;
    public string sep04 = "-----------------------------------------------------";
    public float spawnPercent_20021 = 2;
    public float spawnPercent_20022 = 2;
    public float spawnPercent_20023 = 2;
    public float spawnPercent_20024 = 2;
    public float spawnPercent_20025 = 2;
    public string sep05 = "-----------------------------------------------------";
    public float spawnPercent_20031 = 2;
    public float spawnPercent_20032 = 2;


    /// <summary>
    /// Local rotation captured in Awake and put back in OnEnable, which undoes the spin given by
    /// the wall crash.
    /// </summary>
    Quaternion localRotation;
    /// <summary>
    /// Decides whether DEAD_STATE spawns a knight; it is reset to true on every enable, so a false
    /// value lasts only until the next activation.
    /// </summary>
    [HideInInspector]
    public bool spawnKnight
        =true;
    /// <summary>
    /// Real time of the last hit effect; because it starts at 0, collisions in the first 0.1 s
    /// after startup also get no effect.
    /// </summary>
    float prevCollideTime;

    void Awake()
    {
        base.Awake();

        localRotation
            = base.transform.localRotation;
    }

    void OnEnable()
    {
        base.OnEnable();
        
        base.transform.localRotation
            = localRotation;
        
        spawnKnight
            = true;
    }


    void Start()
    {
        base.Start();
    }

    void OnDestroy()
    {
        base.OnDestroy();
    }

    void OnCollisionEnter(Collision inCollider)
    {
        base.OnCollisionEnter(inCollider);

        if(inCollider.contacts.Length == 0)
        {
            return;
        }

        // realtimeSinceStartup ignores Time.timeScale, so the gap holds even when the game is
        // slowed or paused.
        if(Time.realtimeSinceStartup - prevCollideTime <= constCollideSkipTime)
        {
            return;
        }

        N5FxControl.PlayOnce("CFXM_Hit_NormalMob", inCollider.contacts[0].point, 0.5f);
        prevCollideTime = Time.realtimeSinceStartup;
    }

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

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);

        // The id is rolled only when a spawn will be broadcast, and the spawn is placed at this
        // block's current position.
        if(spawnKnight)
        {
            int newSpawnKnightId
                = DetermineKnightIdByChance();
            
            LsEventListener.Broadcast("EVENT_SPAWN_KNIGHT_IN_FIELD", this.transformCache.position, newSpawnKnightId);
        }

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

    /// <summary>
    /// Builds running totals of the percentages in basis points, checks them in declaration order,
    /// and returns the first id whose total exceeds the roll. With the defaults, 10001 owns rolls 0
    /// to 4999 and 10002 owns 5000 to 5199. Any roll at or above the last total (9200 with the
    /// defaults) returns defaultSpawnKnight. An entry of 0 gets an empty range and is never chosen.
    /// </summary>
    public int DetermineKnightIdByChance()
    {
        int sumChance10001 = (int)(spawnPercent_10001 * 100);

        int sumChance10002 = (int)(spawnPercent_10002 * 100) + sumChance10001;

        int sumChance10003 = (int)(spawnPercent_10003 * 100) + sumChance10002;

        int sumChance10004 = (int)(spawnPercent_10004 * 100) + sumChance10003;

        int sumChance10005 = (int)(spawnPercent_10005 * 100) + sumChance10004;



        int sumChance20001 = (int)(spawnPercent_20001 * 100) + sumChance10005;

        int sumChance20002 = (int)(spawnPercent_20002 * 100) + sumChance20001;

        int sumChance20003 = (int)(spawnPercent_20003 * 100) + sumChance20002;

        int sumChance20004 = (int)(spawnPercent_20004 * 100) + sumChance20003;

        int sumChance20005 = (int)(spawnPercent_20005 * 100) + sumChance20004;



        int sumChance20011 = (int)(spawnPercent_20011 * 100) + sumChance20005;

        int sumChance20012 = (int)(spawnPercent_20012 * 100) + sumChance20011;

        int sumChance20013 = (int)(spawnPercent_20013 * 100) + sumChance20012;

        int sumChance20014 = (int)(spawnPercent_20014 * 100) + sumChance20013;

        int sumChance20015 = (int)(spawnPercent_20015 * 100) + sumChance20014;



        int sumChance20021 = (int)(spawnPercent_20021 * 100) + sumChance20015;

        int sumChance20022 = (int)(spawnPercent_20022 * 100) + sumChance20021;

        int sumChance20023 = (int)(spawnPercent_20023 * 100) + sumChance20022;

        int sumChance20024 = (int)(spawnPercent_20024 * 100) + sumChance20023;

        int sumChance20025 = (int)(spawnPercent_20025 * 100) + sumChance20024;



        int sumChance20031 = (int)(spawnPercent_20031 * 100) + sumChance20025;

        int sumChance20032 = (int)(spawnPercent_20032 * 100) + sumChance20031;
        
        

        // The int overload of Random.Range excludes its upper bound, and the modulo folds the
        // result into 0 to 9999.
        int spawnChance = Random.Range(0, int.MaxValue) % 10000;
        
        
        //--- Normal Knight
        if(spawnChance < sumChance10001)
        {
            return 10001;
        }
            
        else if(spawnChance < sumChance10002)
        {
            return 10002;
        }
            
        else if(spawnChance < sumChance10003)
        {
            return 10003;
        }

        else if(spawnChance < sumChance10004)
        {
            return 10004;
        }

        else if(spawnChance < sumChance10005)
        {
            return 10005;
        }
        
        
        //--- Rare Knight
        else if(spawnChance < sumChance20001)
        {
            return 20001;
        }
        
        else if(spawnChance < sumChance20002)
        {
            return 20002;
        }
        
        else if(spawnChance < sumChance20003)
        {
            return 20003;
        }
        
        else if(spawnChance < sumChance20004)
        {
            return 20004;
        }
            
        else if(spawnChance < sumChance20005)
        {
            return 20005;
        }
        
        
        //--- Super Rare Knight
        else if(spawnChance < sumChance20011)
        {
            return 20011;
        }

        else if(spawnChance < sumChance20012)
        {
            return 20012;
        }

        else if(spawnChance < sumChance20013)
        {
            return 20013;
        }

        else if(spawnChance < sumChance20014)
        {
            return 20014;
        }

        else if(spawnChance < sumChance20015)
        {
            return 20015;
        }


        //--- Ultra Rare Knight
        else if(spawnChance < sumChance20021)
        {
            return 20021;
        }

        else if(spawnChance < sumChance20022)
        {
            return 20022;
        }

        else if(spawnChance < sumChance20023)
        {
            return 20023;
        }

        else if(spawnChance < sumChance20024)
        {
            return 20024;
        }

        else if(spawnChance < sumChance20025)
        {
            return 20025;
        }


        //--- Mythical Knight
        else if(spawnChance < sumChance20031)
        {
            return 20031;
        }
        
        else if(spawnChance < sumChance20032)
        {
            return 20032;
        }
        
        // Reached only when the roll is at or above the summed totals, which happens when the
        // percentages add up to less than 100.
        return defaultSpawnKnight;
    }
    
    IEnumerator CRASH_WALL_STATE()
    {
        // Tweens are removed first so they stop moving the object once physics takes over.
        LsUtiliTween.RemoveTweenRecursive(gameObject);


        float maxRotSpeed
            = 100;

        // Once it is non-kinematic with gravity, the body follows the velocity set below and arcs
        // back down.
        rigidBodyCache.isKinematic = false;
        rigidBodyCache.useGravity = true;

        // (0,1,1) * 60 sends it up and forward at 60 on each axis, about 84.9 units per second in
        // all.
        rigidBodyCache.velocity = new Vector3(0, 1, 1) * 60;
        rigidBodyCache.angularVelocity = new Vector3(0, maxRotSpeed, 0);
        
        // The rigidbody clamps its spin to maxAngularVelocity, so the limit is raised to the same
        // 100 used for the Y spin.
        rigidBodyCache.maxAngularVelocity = maxRotSpeed;





		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);

        LsEventListener.Broadcast("EVENT_REMOVE_FROM_TILE_BUFFER", this);

        // Gives the flight 2.5 seconds to play out before the object goes back to the pool.
        yield return new WaitForSeconds(2.5f);

        LsObjectPool.Static.Return(gameObject);
    }
}

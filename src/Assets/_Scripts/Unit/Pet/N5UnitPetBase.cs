/*
 * Base for pet units, driven by the State enum through N5Unit's SetNextState/NextState. Each
 * enable restarts the machine in IDLE. IDLE_STATE polls once per frame until m_State changes, then
 * hands control to NextState.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class N5UnitPetBase : N5Unit<N5UnitPetBase.State>
{
    public enum State { IDLE, SEARCH, SKILL, END }

    public Transform targetTransform;
    public N5UnitBlock targetBlock;

    protected Animator animControl;
    protected N5EnemyForce enemyForce;

    public int attackDamage = 1;
    public float attackSpeed = 2f;

    protected void Awake()
    {
        base.Awake();

        animControl = this.gameObject.GetComponentInChildren<Animator>();
    }

    void Start()
    {
        // Cached in Start, not Awake, so subclasses must not use enemyForce before Start has run.
        enemyForce = N5GameMaster.Static.enemyForce;
    }

    protected void OnEnable()
    {
        // Clears coroutines left over from the previous activation so two state loops never run at
        // once.
        StopAllCoroutines();
        SetNextState(State.IDLE);
        NextState();
    }

    protected IEnumerator IDLE_STATE()
    {
        while (true)
        {
            if (m_State != State.IDLE) break;

            yield return null;
        }

        NextState();
        yield break;
    }


}

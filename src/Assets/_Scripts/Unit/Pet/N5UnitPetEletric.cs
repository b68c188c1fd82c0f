/*
 * Electric pet that attacks enemy blocks in step with the player's state events. ATTACK sends it
 * to SEARCH and STAGE_END sends it to IDLE. SEARCH picks a block from the enemy grid, waits
 * briefly, then moves to SKILL, or back to IDLE if none is found. SKILL repeatedly plays the bolt
 * over the target, deals attackDamage, and goes back to SEARCH once the block is deactivated.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class N5UnitPetEletric : N5UnitPetBase
{
    public N5UnitEletricBolt eletricBolt;
    public Vector3 positionOffset = new Vector3(0f, 5f, 0f);

    protected void Awake()
    {
        base.Awake();

        // Paired with RemoveListener in OnDestroy.
        LsEventListener.AddListener("EVENT_PLAYER_STATE", this);
    }

    protected void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }

    void EVENT_PLAYER_STATE(N5UnitPlayer.State inState)
    {
        if (inState == N5UnitPlayer.State.ATTACK)
        {
            SetNextState(State.SEARCH);
        }

        if( inState == N5UnitPlayer.State.STAGE_END)
        {
            SetNextState(State.IDLE);
        }
    }

    protected IEnumerator SKILL_STATE()
    {
        while( m_State == State.SKILL )
        {
            // Uses real time, so the attack interval ignores Time.timeScale. For example, with
            // attackSpeed 2 and a bolt that plays for 0.5 s, the loop below waits another 1.5 s.
            float startTime = Time.realtimeSinceStartup;
            if( this.targetBlock.gameObject.activeSelf )
            {
                eletricBolt.Play();
            }

            while( eletricBolt.gameObject.activeSelf )
            {
                if ( !this.targetBlock.gameObject.activeSelf )
                {
                    SetNextState(State.SEARCH);
                    break;
                }

                eletricBolt.transform.position = targetTransform.position + positionOffset;
                // Aims at the bolt's position plus the pet-to-bolt offset, so the bolt faces
                // straight away from the pet.
                eletricBolt.transform.LookAt( eletricBolt.transform.position + eletricBolt.transform.position - transform.position);
                transform.LookAt(eletricBolt.transform, Vector3.up);

                yield return null;
            }

            // Repeated here because the break inside the loop above only leaves that inner loop.
            if (!this.targetBlock.gameObject.activeSelf)
            {
                SetNextState(State.SEARCH);
                break;
            }

            targetBlock.Damage(attackDamage, N5UnitBlock.DamagedBy.NORMAL);
            targetBlock.DisplayDamageDigit(attackDamage, 0.5f);

            while (Time.realtimeSinceStartup - startTime < attackSpeed)
            {
                yield return null;
            }

            yield return null;
        }

        NextState();
        yield break;
    }

    protected IEnumerator SEARCH_STATE()
    {
        N5UnitBlock[,] blockArray = enemyForce.GetEnemyForceArray();

        targetBlock = null;
        // Rows run from the deepest (constTileNumberDepth - 1) down to 0, and columns from 0
        // upward. The first non-null block found ends both loops.
        for (int tileZ = N5EnemyForce.constTileNumberDepth - 1; tileZ >= 0; tileZ--)
        {
            for (int i = 0; i < N5EnemyForce.constTileNumberWidth; i++)
            {
                if (blockArray[i, tileZ]) targetBlock = blockArray[i, tileZ];
                if (targetBlock) break;
            }

            if (targetBlock) break;
        }

        if (targetBlock) targetTransform = targetBlock.transform;
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
        if (targetBlock) SetNextState(State.SKILL);
        else SetNextState(State.IDLE);

        NextState();
        yield break;
    }
}

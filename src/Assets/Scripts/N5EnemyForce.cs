/*
 * Runs the enemy side of a grid battle: a 6-column by 10-row board is filled with rows of enemy
 * blocks, the blocks advance one row per turn toward the last row, and the player clears them
 * during a timed attack window, with a boss battle closing any wave that has one. Two grids are
 * kept in step: arrayEnemy holds each unit once at its anchor tile, while arrayTileBuffer marks
 * every tile a unit covers, so placement, movement and removal must update both. Each State value
 * has a coroutine named after it, which picks its successor with SetNextState and ends by calling
 * NextState. The normal turn runs SPAWN, MOVE, ATTACK and back to SPAWN until the wave has no
 * stages left, then the boss cycle or BREAK follows. Other systems drive it through the
 * LsEventListener events registered in Awake, and each event is handled by a private method of the
 * same name.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class N5EnemyForce : LsState<N5EnemyForce.State>
{
	public enum Tile
	{
		EMPTY,
		OCCUPIED,
	}

	/// <summary>
	/// Values without the B_ prefix drive the normal wave turn, values with it drive the boss
	/// battle, and BREAK sits between waves; every value has a matching coroutine named
	/// VALUE_STATE.
	/// </summary>
	public enum State
	{
		SPAWN,
		ATTACK,
		MOVE,
		END,
		B_SPAWN,
		B_SUMMON,
		B_ATTACK,
		B_SUMMON_MOVE,
		B_BOSS_MOVE,
		B_END,
		BREAK,
	}

	/// <summary>
	/// Tile coordinate pair used to collect free summon tiles; iy holds a row (Z) index, not a
	/// world Y.
	/// </summary>
	struct PointINT
	{
		public int ix;
		public int iy;

		public PointINT(int inX, int inY)
		{
			ix = inX;
			iy = inY;
		}
	}

	/// <summary>
	/// The stage level is stored only through this CSecureVar, and every read and write goes
	/// through the levelCurrent property.
	/// </summary>
	PelvovelGuard.CSecureVar<int> secureLevelCurrent = new PelvovelGuard.CSecureVar<int> ();

	int levelCurrent
	{
		set { secureLevelCurrent.Set(value); }
		get { return secureLevelCurrent.Get(); }
	}
	/// <summary>
	/// Current wave number, stored the same way and read through wavelCurrent.
	/// </summary>
	PelvovelGuard.CSecureVar<int> secureWaveCurrent = new PelvovelGuard.CSecureVar<int> ();
	int wavelCurrent
	{
		set { secureWaveCurrent.Set(value); }
		get { return secureWaveCurrent.Get(); }
	}

	/// <summary>
	/// Row 0 is the spawn row next to leftTop and row 9 is the last row enemies can reach; tileX
	/// runs 0..5 and tileZ runs 0..9.
	/// </summary>
	public const int constTileNumberWidth = 6;
	public const int constTileNumberDepth = 10;
    
	/// <summary>
	/// Tiles are 4 world units square; GetPositionFromTileCoord and Crash add hard-coded 2.0
	/// half-tile offsets that match this size.
	/// </summary>
	public const float constTileWidth			= 4.0f;
	public const float constTileDepth			= 4.0f;
	
    /// <summary>
    /// World corner of tile (0,0): world X grows with tileX, while world Z shrinks as tileZ grows.
    /// </summary>
    public Transform leftTop;

    /// <summary>
    /// Occupancy per tile: a unit spanning several tiles is written into each one, so this grid
    /// answers emptiness and hit tests, while arrayEnemy below stores each unit only at its anchor
    /// (tileX, tileZ) and is used for iteration and movement.
    /// </summary>
    private object[,] arrayTileBuffer = new object[N5EnemyForce.constTileNumberWidth,N5EnemyForce.constTileNumberDepth];
    private N5UnitBlock[,] arrayEnemy = new N5UnitBlock[N5EnemyForce.constTileNumberWidth,N5EnemyForce.constTileNumberDepth];
	
	/// <summary>
	/// First stage of the current wave; SPAWN compares levelCurrent with it to spot the wave's
	/// first spawn, and PrepareBombStage builds its stage list from it.
	/// </summary>
	private int startLevelForWave;
    /// <summary>
    /// The move states wait for this before finishing; StartGame sets it and Reset clears it.
    /// </summary>
    private bool onGame = false;
    /// <summary>
    /// True while a spell runs; it stalls spawning, row movement and the attack timer.
    /// </summary>
    private bool pauseMove = false;
    /// <summary>
    /// Set in SPAWN once levelCurrent has no stage left in the wave; ATTACK then stops raising the
    /// level and reads the previous stage's data.
    /// </summary>
    private bool waveSpawnEnd = false;

	/// <summary>
	/// Seconds spent in the current attack window, compared by CoroutineSpawnTimeCheck against the
	/// move interval.
	/// </summary>
	private float spawnTimeAccum;

	/// <summary>
	/// Scratch list of free columns, refilled by SpawnNext before each random pick.
	/// </summary>
	private List<int> listRandomTemp = new List<int>();

	/// <summary>
	/// bombPrefab and listBombStage are filled by PrepareBombStage; SpawnNext adds a bomb unit when
	/// its level is listed.
	/// </summary>
	private string bombPrefab;
	private List<int> listBombStage = new List<int> ();

	/// <summary>
	/// Attack window length outside classic mode; FirstSpawn sets it to the configured maximum and
	/// each SPAWN shrinks it toward the minimum.
	/// </summary>
	float currentMonMoveIntervalQuickMode;

	/// <summary>
	/// Set by B_SPAWN and cleared by RemovedOnBossBattle; a null boss ends the battle in
	/// IsBossBattleEnd.
	/// </summary>
	private N5UnitBlock unitBoss;
	/// <summary>
	/// Summon rounds left before the boss itself moves; B_SUMMON lowers it and B_BOSS_MOVE refills
	/// it from the boss data.
	/// </summary>
	private int currentSummonTurn;

	#region Unity
	void Awake()
	{
		// Each event name here matches a private method below; OnDestroy removes all of them in a
		// single call.
		LsEventListener.AddListener ("EVENT_REMOVE_ENEMY", this);
		LsEventListener.AddListener ("EVENT_END_OF_GAME", this);
		LsEventListener.AddListener ("EVENT_REMOVE_FROM_TILE_BUFFER", this);
		LsEventListener.AddListener ("EVENT_SPELL_START", this);
		LsEventListener.AddListener ("EVENT_SPELL_END", this);
		LsEventListener.AddListener ("EVENT_PLAYER_FIRED", this);
		LsEventListener.AddListener ("EVENT_ATTACK_STATE_END", this);
		LsEventListener.AddListener ("EVENT_DAMAGE_BY_BOMB", this);
		LsEventListener.AddListener ("EVENT_DAMAGE_ALL_REGION", this);
	}

    // This method is called before the first frame update
    void Start()
    {
    }
	
	void OnDestroy()
	{
		LsEventListener.RemoveListener (this);
	}

    // This method is called once per frame
    void Update()
    {
		// Releasing Space raises the level by one and requests a MOVE turn, whatever the current
		// state is.
		if ( Input.GetKeyUp(KeyCode.Space) )
		{
			levelCurrent += 1;
			
			SetNextState(State.MOVE);
		}
    }
	#endregion

    #region Principal
	public void FirstSpawn()
	{
		// Stops every coroutine on this component, including a running state coroutine and the
		// attack timer, before the first SPAWN begins.
		StopAllCoroutines ();

		currentMonMoveIntervalQuickMode = N5Config.Static.quickModeMonsterMoveIntervalMax;

        // Enters SPAWN directly through Goto instead of queuing it with SetNextState.
        Goto(State.SPAWN);
	}
	public void StartGame()
	{
        onGame = true;
	}
	/// <summary>
	/// Returns the component to a pre-game state: clears the flags, reloads wave and level from the
	/// scene manager's start wave, stops coroutines, and turns the orbit camera back on in case
	/// CoroutineDamage was stopped while it had the camera off.
	/// </summary>
	public void Reset()
	{
        onGame = false;
        pauseMove = false;

		listRandomTemp.Clear ();

		wavelCurrent = N5SceneManager.Static.startWave; 
		levelCurrent = N5Data.Static.GetStartStageFromWave( N5SceneManager.Static.startWave );
		startLevelForWave = levelCurrent;

		StopAllCoroutines ();
		UnityEngine.Camera.main.GetComponent<OrbitCamera>().enabled = true;

		// Only arrayEnemy holds the pooled objects, so each unit returns to the pool once even if
		// it covers several tiles in arrayTileBuffer.
		for (int indexX = 0; indexX < N5EnemyForce.constTileNumberWidth; indexX++)
		{
            for (int indexZ = 0; indexZ < N5EnemyForce.constTileNumberDepth; indexZ++)
			{
				arrayTileBuffer[ indexX, indexZ ] = null;

				N5UnitBlock unitScript = arrayEnemy[ indexX, indexZ ];
				if ( unitScript )
				{
					LsObjectPool.Static.Return( unitScript.gameObject );
				}
				arrayEnemy[ indexX, indexZ ] = null;
			}
		}
	}
	/// <summary>
	/// Arrays are reference types, so callers get the live grid and see every later change to it.
	/// </summary>
	public N5UnitBlock[,] GetEnemyForceArray()
	{
		return arrayEnemy;
	}
	/// <summary>
	/// Plays the effect once per unit; the same end delegate is handed to every unit.
	/// </summary>
	public void PlayFxAll( N5FxControl.Type inType, N5FxControl.delegateFxControlEnd inDelegate = null )
	{
		for (int indexX = 0; indexX < N5EnemyForce.constTileNumberWidth; indexX++)
		{
            for (int indexZ = 0; indexZ < N5EnemyForce.constTileNumberDepth; indexZ++)
			{
				N5UnitBlock unitScript = arrayEnemy[ indexX, indexZ ];
				if ( unitScript )
				{
					unitScript.PlayFx(inType, inDelegate);
				}
			}
		}
	}
	/// <summary>
	/// Hits every unit once at its anchor, except REDIRECTOR units, and shows the damage number
	/// above each hit unit.
	/// </summary>
	public void DamageAll( int inDamage, N5UnitBlock.DamagedBy inBy = N5UnitBlock.DamagedBy.NORMAL )
	{
		for (int indexX = 0; indexX < N5EnemyForce.constTileNumberWidth; indexX++)
		{
			for (int indexZ = 0; indexZ < N5EnemyForce.constTileNumberDepth; indexZ++)
			{
				N5UnitBlock unitScript = arrayEnemy[ indexX, indexZ ];
				if ( unitScript && unitScript.typeMob != N5UnitBlock.Type.REDIRECTOR )
				{
					unitScript.Damage(inDamage, inBy );

					unitScript.DisplayDamageDigit( inDamage, 1.0f );
				}
			}
		}
	}
	/// <summary>
	/// Hits every unit anchored in rows inTileZ-inLine through inTileZ+inLine, with rows off the
	/// board skipped; for example inLine 1 and inTileZ 0 covers rows -1..1, and row -1 is skipped,
	/// so rows 0 and 1 are hit. A unit is hit only if its anchor row is in range.
	/// </summary>
	public void DamageAllRegion( int inDamage, int inLine, int inTileZ, N5UnitBlock.DamagedBy inBy = N5UnitBlock.DamagedBy.NORMAL ) 
	{
		for (int indexZ = inTileZ-inLine; indexZ <= inTileZ+inLine; indexZ++) 
		{

			if (indexZ < 0 || indexZ >= N5EnemyForce.constTileNumberDepth ) 
			{
				continue;
			}

			for (int indexX = 0; indexX < N5EnemyForce.constTileNumberWidth; indexX++) 
			{
				N5UnitBlock unitScript = arrayEnemy [indexX, indexZ];
				if (unitScript && unitScript.typeMob != N5UnitBlock.Type.REDIRECTOR ) {
					unitScript.Damage (inDamage, inBy);

					unitScript.DisplayDamageDigit (inDamage, 1.0f);
				}
			}
		}
	}
	public void DamageBySpearTrap( int inDamage, int tileX )
	{
		StartCoroutine (CoroutineDamageBySpear (inDamage, tileX));
	}
	/// <summary>
	/// Sweeps one column from row 9 back to row 0 with 0.1 seconds per row, about one second in
	/// all. It reads arrayTileBuffer, so a unit covering several rows of that column can be hit
	/// once for each covered row that still holds it.
	/// </summary>
	IEnumerator CoroutineDamageBySpear( int inDamage, int tileX )
	{
		for (int indexZ = N5EnemyForce.constTileNumberDepth - 1; indexZ >= 0; --indexZ) 
		{
			N5UnitBlock unitScript = arrayTileBuffer [tileX, indexZ] as N5UnitBlock;
			if( unitScript && unitScript.typeMob != N5UnitBlock.Type.REDIRECTOR )
			{
				unitScript.Damage (inDamage, N5UnitBlock.DamagedBy.SPEAR_TRAP);
				
				unitScript.DisplayDamageDigit (inDamage, 1.0f);
			}
			
			yield return new WaitForSeconds (0.1f);
		}		
	}
	public void JumpBySpearTrap( int tileX )
	{
		// Started by name so that it can also be stopped by name; it runs the same row-by-row
		// sweep as the spear damage, but each unit jumps with a force of 7.0 instead of taking
		// damage.
		StartCoroutine ("CoroutineJumpBySpear", tileX);
	}
	IEnumerator CoroutineJumpBySpear( int tileX )
	{
		for (int indexZ = N5EnemyForce.constTileNumberDepth - 1; indexZ >= 0; --indexZ) 
		{
			N5UnitBlock unitScript = arrayTileBuffer[ tileX, indexZ ] as N5UnitBlock;
			if( unitScript && unitScript.typeMob != N5UnitBlock.Type.REDIRECTOR )
			{
				unitScript.Jump( 7.0f );
			}

			yield return new WaitForSeconds( 0.1f );
		}		
	}
	
	/// <summary>
	/// Bounds-checked lookup through arrayTileBuffer, so it returns the unit covering the tile even
	/// when that tile is not the unit's anchor.
	/// </summary>
	public N5UnitBlock GetMonster( int tileX, int tileZ )
	{
		if (tileX < 0 || tileX >= N5EnemyForce.constTileNumberWidth) 
		{
			return null;
		}

		if (tileZ < 0 || tileZ >= N5EnemyForce.constTileNumberDepth) 
		{
			return null;
		}

		return arrayTileBuffer[tileX , tileZ] as N5UnitBlock;
	}

	/// <summary>
	/// tileX must lie in 0..5, because it indexes the grid without a check; every row of that
	/// column is tested.
	/// </summary>
	public bool IsThereAnyMonsterOnSpearTrap( int tileX )
	{
		for (int indexZ = N5EnemyForce.constTileNumberDepth-1; indexZ >= 0; --indexZ) 
		{
			N5UnitBlock unitScript = arrayTileBuffer [tileX, indexZ] as N5UnitBlock;
			if( unitScript && unitScript.typeMob != N5UnitBlock.Type.REDIRECTOR )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// REDIRECTOR units do not count, so a board holding only redirectors reads as empty for stage
	/// and boss clearing.
	/// </summary>
	public bool IsThereAnyMonster()
	{
		for (int indexX = 0; indexX < N5EnemyForce.constTileNumberWidth; indexX++)
		{
			for (int indexZ = 0; indexZ < N5EnemyForce.constTileNumberDepth; indexZ++)
			{
				N5UnitBlock unitScript = arrayEnemy[ indexX, indexZ ];
				if ( unitScript && unitScript.typeMob != N5UnitBlock.Type.REDIRECTOR )
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool CanControlAim()
	{
		// 공격 상태일때만 수직,수평,펀치를 한다.
		return ( GetState() == State.ATTACK ) || ( GetState() == State.B_ATTACK );
	}
	/// <summary>
	/// Floor of the offset from leftTop divided by the tile width; with leftTop.x 0, an x of 9.5
	/// gives 2.375 and so column 2, while positions left of leftTop give negative columns.
	/// </summary>
	public int CalculateTileX( float xPosition )
	{
		return (Mathf.FloorToInt( (xPosition - leftTop.position.x) / N5EnemyForce.constTileWidth));
	}
	/// <summary>
	/// Inverted because rows grow toward negative world Z; with leftTop.z 0, a z of -1 gives 0.25
	/// and so row 0.
	/// </summary>
	public int CalculateTileZ( float zPosition )
	{
		return (Mathf.FloorToInt( (leftTop.position.z - zPosition ) / N5EnemyForce.constTileDepth));
	}

	/// <summary>
	/// Mirrors the unit's column across the target block: landing column = 2*block - unit, so unit
	/// column 1 and block column 2 give column 3. The landing row is one row toward row 0 when
	/// isForward is true and one row past the block otherwise. Vector3.zero means no landing, which
	/// is returned when the result matches the unit or block tile, is off the board or occupied
	/// (IsEmptyTile), or does not lie beyond the unit's row in the chosen direction.
	/// </summary>
	public Vector3 FindJumpOverPosition( Vector3 positionUnit, N5UnitBlock targetBlock, bool isForward = true )
	{
		int playerTileX = Mathf.FloorToInt( (positionUnit.x - leftTop.position.x) / N5EnemyForce.constTileWidth );
		int playerTileZ = Mathf.FloorToInt( (leftTop.position.z - positionUnit.z) / N5EnemyForce.constTileDepth  );

		int targetTileX = (targetBlock.tileX * 2) - playerTileX;
		int targetTileZ = targetBlock.tileZ + (isForward ? -1 : 1);

		// 나와 타겟블럭이 같으면 무시해라
		if ( playerTileX == targetTileX && targetTileZ == playerTileZ ) 
		{
			return Vector3.zero;
		}

		// 타겟블럭의 위치하고 같으면 무시해라
		if ( targetTileX == targetBlock.tileX && targetTileZ == targetBlock.tileZ ) 
		{
			return Vector3.zero;
		}

		// 비어있는 블럭이 아니면 무시해라
		if( IsEmptyTile( targetTileX, targetTileZ ) == false )
		{
			return Vector3.zero;
		}

		// 타겟블럭의 높이와 같으면 무시해라
		if (isForward && targetTileZ >= playerTileZ) 
		{
			return Vector3.zero;
		}

		// 타겟블럭의 높이와 같으면 무시해라
		if (isForward == false && targetTileZ <= playerTileZ) 
		{
			return Vector3.zero;
		}

		return GetPositionFromTileCoord (targetTileX, targetTileZ, 1, 1, positionUnit.y);
	}
	/// <summary>
	/// Returns the centre of a unit's footprint. X adds 2 per tile of width, so a 1-wide unit sits
	/// mid-tile and a 2-wide unit sits on the shared edge of its two columns. Z starts mid-row and
	/// moves 2 toward row 0 for each extra row, since footprints grow toward row 0. With leftTop at
	/// the origin, tile (1,3) at 1x1 gives x 6 and z -14, and at 2x2 gives x 8 and z -12.
	/// </summary>
	private Vector3 GetPositionFromTileCoord( int tileX, int tileZ, int sizeOfTileX, int sizeOfTileY, float defaultY = 0.0f )
	{
		Vector3 tilePosition;
		
		Vector3 leftTopPosition = leftTop.position;
		
		tilePosition.x = leftTopPosition.x + tileX * N5EnemyForce.constTileWidth + (2.0f * sizeOfTileX);
		tilePosition.z = leftTopPosition.z - tileZ * N5EnemyForce.constTileDepth  - 2.0f + (2.0f * (sizeOfTileY-1));
		tilePosition.y = defaultY;
		
		return tilePosition;
	}
	#endregion

	#region Private Method
	/// <summary>
	/// Only the unit anchored exactly at the target tile is hit, and unlike the other damage paths
	/// REDIRECTOR units are not skipped; off-board targets do nothing.
	/// </summary>
	private void DamageByBomb( int inDamage, int targetX, int targetZ )
	{
		if (targetX >= 0 && targetX < N5EnemyForce.constTileNumberWidth && targetZ >= 0 && targetZ < N5EnemyForce.constTileNumberDepth )
		{
			// 폭탄 앞뒤양옆 1칸 피해
			N5UnitBlock unitScript = arrayEnemy[ targetX, targetZ ];
			if ( unitScript ) 
			{
				unitScript.Damage (inDamage, N5UnitBlock.DamagedBy.NORMAL);

				unitScript.DisplayDamageDigit( inDamage, 1.0f );
			}
		}
	}
	/// <summary>
	/// Off-board tiles count as not empty, so callers can probe neighbours without their own bounds
	/// checks.
	/// </summary>
	private bool IsEmptyTile( int tileX, int tileZ )
	{
		if( tileX < 0 || tileX >= N5EnemyForce.constTileNumberWidth )
		{
			return false;
		}

		if( tileZ < 0 || tileZ >= N5EnemyForce.constTileNumberDepth )
		{
			return false;
		}
		
		return (arrayTileBuffer[ tileX, tileZ ] == null);
	}
    /// <summary>
    /// The footprint extends right from tileX and toward row 0 from tileZ; a 2x2 unit at (1,3)
    /// marks (1,3), (1,2), (2,3) and (2,2). Tiles that fall off the board are skipped, so a 2-tall
    /// unit anchored in row 0 marks only row 0.
    /// </summary>
    private void WriteTileBuffer( N5UnitBlock inEnemy )
    {
        int sizeOfTileX = inEnemy.sizeOfTileX;
        int sizeOfTileY = inEnemy.sizeOfTileY;
        
        for (int deltaX = 0; deltaX < sizeOfTileX; ++deltaX)
        {
            for (int deltaY = 0; deltaY < sizeOfTileY; ++deltaY)
            {
                int indexX = inEnemy.tileX + deltaX;
                int indexZ = inEnemy.tileZ - deltaY;

                if (indexX >= 0 && indexX < N5EnemyForce.constTileNumberWidth && indexZ >= 0 && indexZ < N5EnemyForce.constTileNumberDepth)
                {
                    arrayTileBuffer[indexX, indexZ] = inEnemy;
                }
            }
        }
    }
    /// <summary>
    /// Must run while tileX and tileZ still hold the old position, so MoveMonster erases before it
    /// updates them.
    /// </summary>
    private void EraseTileBuffer(N5UnitBlock inEnemy)
    {
        int sizeOfTileX = inEnemy.sizeOfTileX;
        int sizeOfTileY = inEnemy.sizeOfTileY;
        
        for (int deltaX = 0; deltaX < sizeOfTileX; ++deltaX)
        {
            for (int deltaY = 0; deltaY < sizeOfTileY; ++deltaY)
            {
                int indexX = inEnemy.tileX + deltaX;
                int indexZ = inEnemy.tileZ - deltaY;

                if (indexX >= 0 && indexX < N5EnemyForce.constTileNumberWidth && indexZ >= 0 && indexZ < N5EnemyForce.constTileNumberDepth)
                {
                    arrayTileBuffer[indexX, indexZ] = null;
                }
            }
        }
    }
	/// <summary>
	/// Spawns one pooled crash piece per covered tile, at the same tile centres WriteTileBuffer
	/// marks, and pushes each one with the unit's impactVector.
	/// </summary>
	private void Crash( N5UnitBlock inEnemy )
	{
		int sizeOfTileX = inEnemy.sizeOfTileX;
		int sizeOfTileY = inEnemy.sizeOfTileY;
		
		for (int deltaX = 0; deltaX < sizeOfTileX; ++deltaX)
		{
			for (int deltaY = 0; deltaY < sizeOfTileY; ++deltaY)
			{
                GameObject pieceGameObject = LsObjectPool.Static.Take( "crash_piece" );

                pieceGameObject.transform.position = leftTop.position + new Vector3( 2.0f, 0.0f, -2.0f ) + new Vector3( (inEnemy.tileX+deltaX)*4.0f, 0.0f, (-inEnemy.tileZ+deltaY)*4.0f );
                
                N5Crash pieceScript = pieceGameObject.GetComponent<N5Crash>();
				pieceGameObject.SetActive(true);
				pieceScript.Crash( inEnemy.impactVector );
			}
		}
	}
	#endregion
	
	#region Make New Enemy
	/// <summary>
	/// Logs the current level and returns null when the pool yields nothing; callers place the unit
	/// first and call SetActive(true) afterwards.
	/// </summary>
	private N5UnitBlock CreateMonster( string inType )
	{
        N5UnitBlock unitBlockScript = null;
        GameObject unitGameObject = LsObjectPool.Static.Take( inType );
        if ( unitGameObject )
        {
            unitBlockScript = unitGameObject.GetComponent<N5UnitBlock>();
        }
        else
        {
            Debug.LogError("N5EnemyForce.CreateMonster - " + levelCurrent.ToString());
        }
        
        return unitBlockScript;
	}
	private N5UnitKnightJail CreateKnightJail( string inType )
	{
        N5UnitKnightJail unitKnightJail = null;
        GameObject unitGameObject = LsObjectPool.Static.Take( inType );
        if ( unitGameObject )
        {
            unitKnightJail = unitGameObject.GetComponent<N5UnitKnightJail>();
        }
        else
        {
            Debug.LogError("N5EnemyForce.CreateKnightJail - " + levelCurrent.ToString());
        }

        return unitKnightJail;
	}
    
    private N5UnitRedirector CreateRedirector( string inType )
    {
        GameObject gameObj = LsObjectPool.Static.Take( inType );

        N5UnitRedirector unitScript = gameObj.GetComponent<N5UnitRedirector>();

        return unitScript;
    }

    /// <summary>
    /// tileX and tileZ are set before WriteTileBuffer because that method reads them. InitHealth
    /// here uses levelCurrent as a default, which each spawner then replaces with its own HP.
    /// </summary>
    private void PlaceBlock( N5UnitBlock inBlock, int tileX, int tileZ )
	{
		arrayEnemy[ tileX, tileZ] = inBlock;
		inBlock.transform.position = GetPositionFromTileCoord( tileX, tileZ, inBlock.sizeOfTileX, inBlock.sizeOfTileY, 0.0f );
		
		inBlock.tileX = tileX;
		inBlock.tileZ = tileZ;
		
		WriteTileBuffer( inBlock );
		
		// 체력 초기화
		inBlock.InitHealth( levelCurrent );
	}
	/// <summary>
	/// Returns true only when the unit actually moved. It returns false for an empty source, a boss
	/// when exceptBoss is set, a stunned unit, or an occupied destination. In the occupied case the
	/// grids stay unchanged and the unit plays a bump along a path toward a point 0.75 short of the
	/// blocking tile's centre (Vector3.forward points toward row 0) and back, over 1.5 times the
	/// duration.
	/// </summary>
	private bool MoveMonster( int fromTileX, int fromTileZ, int toTileX, int toTileZ, float inDuration, bool exceptBoss = false )
	{
		N5UnitBlock unitScript = arrayEnemy[ fromTileX, fromTileZ ];

		if (unitScript) 
		{
			if( exceptBoss && (unitScript.typeMob == N5UnitBlock.Type.BOSS) )
			{
				return false;
			}

			// 스턴 상태라면
			if (unitScript.GetState () == N5UnitBlock.State.STUN)
			{
				return false;
			}

			N5UnitBlock unitScriptTarget = arrayTileBuffer[ toTileX, toTileZ ] as N5UnitBlock;

			// 고블린끼리 충창시. 높이뛰기
			if (unitScriptTarget) 
			{
				Vector3[] spline =new Vector3[2];
				spline[0] = GetPositionFromTileCoord( toTileX, toTileZ, unitScript.sizeOfTileX, unitScript.sizeOfTileY, 0.0f ) + Vector3.forward * 0.75f;
				spline[1] = GetPositionFromTileCoord( fromTileX, fromTileZ, unitScript.sizeOfTileX, unitScript.sizeOfTileY, 0.0f );

				Hashtable tweenArg = LsUtiliTween.AddHash_path(null, spline);
				tweenArg = LsUtiliTween.AddHash_time( tweenArg, inDuration * 1.5f );
				tweenArg = LsUtiliTween.AddHash_easetype( tweenArg, iTween.EaseType.easeOutCubic );
				
				iTween.MoveTo( unitScript.gameObject, tweenArg );
				
				return false;
			}

			// Writes the new anchor first, then erases the old footprint while tileX and tileZ are
			// still old, updates them, writes the new footprint, and only then clears the old
			// anchor cell.
			arrayEnemy[ toTileX, toTileZ] = unitScript;
			
			EraseTileBuffer( unitScript );
			
			unitScript.tileX = toTileX;
			unitScript.tileZ = toTileZ;
			
			WriteTileBuffer( unitScript );
			
			arrayEnemy[ fromTileX, fromTileZ ] = null;
			
			Hashtable tweenArg2 = LsUtiliTween.AddHash_position( null, GetPositionFromTileCoord( toTileX, toTileZ, unitScript.sizeOfTileX, unitScript.sizeOfTileY, 0.0f ) );
			tweenArg2 = LsUtiliTween.AddHash_time( tweenArg2, inDuration );
			tweenArg2 = LsUtiliTween.AddHash_easetype( tweenArg2, iTween.EaseType.easeOutCubic );
			
			iTween.MoveTo( unitScript.gameObject, tweenArg2 );

			unitScript.PlayFx( N5FxControl.Type.MOVE, null );
			LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_MOVE);

			return true;
		}
		return false;
	}

	#endregion

    #region Util.
	/// <summary>
	/// Fills the list with 0..maxCount-1; a maxCount of 0 or less leaves it empty.
	/// </summary>
	private void MakeRandomCandidate( ref List<int> listTileX, int maxCount )
	{
		listTileX.Clear ();

		for (int index = 0; index < maxCount; index++)
		{
			listTileX.Add (index);
		}
	}
	#endregion

	#region Event Handler
	/// <summary>
	/// Classic mode uses the fixed configured duration; every other mode uses the interval that
	/// shrinks on each SPAWN.
	/// </summary>
	private float GetMonsterMoveInterval()
	{
		if (N5GameMaster.gameMode == GameMode.CLASSIC) 
		{
			return N5Config.Static.monsterMoveDuration;
		}

		// 게임 모드는 시간제한 모드일때
		return currentMonMoveIntervalQuickMode;
	}
	/// <summary>
	/// The boss check runs first, so removing the boss starts CoroutineBossDie. The footprint and
	/// anchor are cleared before the object goes back to the pool, and Crash afterwards still reads
	/// the unit's tile data and impactVector.
	/// </summary>
	private void EVENT_REMOVE_ENEMY( N5UnitBlock inEnemy, bool needNiceMessage )
	{
		RemovedOnBossBattle( inEnemy );

		EraseTileBuffer (inEnemy);
		arrayEnemy[ inEnemy.tileX, inEnemy.tileZ ] = null;
		
		LsObjectPool.Static.Return (inEnemy.gameObject);

		Crash (inEnemy);

		// IsThereAnyMonster ignores redirectors, so the message can show while only redirectors
		// remain.
		if( IsThereAnyMonster() == false )
		{
			// 없는데 보드판이 비었으면 
			if( needNiceMessage )
			{
				LsEventListener.Broadcast ("EVENT_UI_MSG_NICE", inEnemy.transform.position );
			}
		}

        // 챌린지 모드가 아니면, 슬로우 타임
		if (N5GameMaster.gameMode != GameMode.CHALLENGE) 
        {
            // 웨이브가 끝날때 이펙트
			if (IsThereAnyMonster () == false && N5Data.Static.IsThereStageInWave (wavelCurrent, levelCurrent + 1) == false) 
			{
				N5Application.Static.SlowTime (1.0f, 0.2f);
			}
		}
	}
	/// <summary>
	/// Forwards to DamageAllRegion with the default NORMAL damage source.
	/// </summary>
	private void EVENT_DAMAGE_ALL_REGION( int inDamage, int inLine, int inTileZ )
	{
		DamageAllRegion (inDamage, inLine, inTileZ);
	}
	/// <summary>
	/// Clears the unit's grid entries without returning it to the pool or playing Crash, so the
	/// object itself stays with whoever raised the event.
	/// </summary>
	private void EVENT_REMOVE_FROM_TILE_BUFFER( N5UnitBlock inEnemy )
	{
		EraseTileBuffer (inEnemy);
		arrayEnemy[ inEnemy.tileX, inEnemy.tileZ ] = null;
	}
	/// <summary>
	/// The move loops check m_State after each column and stop once END is set.
	/// </summary>
	private void EVENT_END_OF_GAME()
	{
        SetNextState(State.END);
	}
	/// <summary>
	/// Evasion also resets the attack timer, so the window starts over from its full length.
	/// </summary>
	private void EVENT_SPELL_START( N5Spell.Type inType )
	{
		pauseMove = true;

		if( inType == N5Spell.Type.Evasion )
		{
			spawnTimeAccum = 0.0f;
		}
	}
	private void EVENT_SPELL_END( N5Spell.Type inType )
	{
		pauseMove = false;
	}
	/// <summary>
	/// The timer was started by name, so stopping it by name works; the UI then shows the full
	/// interval, and the attack ends through EVENT_ATTACK_STATE_END or ATTACK_STATE's empty-board
	/// check.
	/// </summary>
	private void EVENT_PLAYER_FIRED()
	{
		// 타이머가 작동중이라면 보여주지말고, 안되게 한다.
		StopCoroutine ("CoroutineSpawnTimeCheck");

		LsEventListener.Broadcast ("EVENT_UI_SET_MOBMOVE_TIMER", GetMonsterMoveInterval(), GetMonsterMoveInterval());
	}
	/// <summary>
	/// ATTACK goes to SPAWN. B_ATTACK goes to B_SUMMON_MOVE while summon turns remain, otherwise to
	/// B_BOSS_MOVE. Any other state is left alone. CoroutineSpawnTimeCheck also calls this directly
	/// when the window runs out.
	/// </summary>
	private void EVENT_ATTACK_STATE_END()
	{
		if (m_State == State.ATTACK) 
		{
			SetNextState (State.SPAWN);
		}
		
		if (m_State == State.B_ATTACK) 
		{
			if( currentSummonTurn > 0 )
			{
				SetNextState (State.B_SUMMON_MOVE);
			}
			else
			{
				SetNextState (State.B_BOSS_MOVE);
			}
		}
	}
	private void EVENT_DAMAGE_BY_BOMB( N5UnitBlock inUnit, int inDamage )
	{
		StartCoroutine (CoroutineDamageByBomb( inUnit, inDamage) );
	}
	/// <summary>
	/// Same delayed ring of eight neighbour hits and smoke effect as CoroutineDamageByBomb.
	/// </summary>
	IEnumerator CoroutineDemageTransfer (N5UnitBlock inUnit, int inDamage)
	{
		yield return new WaitForSeconds (0.25f);


        inDamage = (inDamage >= 1) ? inDamage : 1;

        DamageByBomb (inDamage, inUnit.tileX + 1, inUnit.tileZ + 1);
        DamageByBomb (inDamage, inUnit.tileX + 1, inUnit.tileZ - 1);
        DamageByBomb (inDamage, inUnit.tileX + 1, inUnit.tileZ + 0);

        DamageByBomb (inDamage, inUnit.tileX + 0, inUnit.tileZ + 1);
        DamageByBomb (inDamage, inUnit.tileX + 0, inUnit.tileZ - 1);

        DamageByBomb (inDamage, inUnit.tileX - 1, inUnit.tileZ + 1);
        DamageByBomb (inDamage, inUnit.tileX - 1, inUnit.tileZ + 0);
        DamageByBomb (inDamage, inUnit.tileX - 1, inUnit.tileZ - 1);

		N5FxControl.PlayOnce("CFX_GroundSmokeExplosionAlt", inUnit.transform.position + Vector3.up*5.0f, 0.5f );
	}
	/// <summary>
	/// Waits 0.25 seconds, then reads the bomb's tile and hits all eight neighbours but not the
	/// bomb's own tile, with damage raised to at least 1. DamageByBomb drops off-board tiles, so a
	/// bomb at (0,0) hits only (1,1), (1,0) and (0,1).
	/// </summary>
	IEnumerator CoroutineDamageByBomb( N5UnitBlock inUnit, int inDamage )
	{
		yield return new WaitForSeconds (0.25f);

		inDamage = (inDamage >= 1) ? inDamage : 1;
		
		DamageByBomb (inDamage, inUnit.tileX + 1, inUnit.tileZ + 1);
		DamageByBomb (inDamage, inUnit.tileX + 1, inUnit.tileZ - 1);
		DamageByBomb (inDamage, inUnit.tileX + 1, inUnit.tileZ + 0);
		
		DamageByBomb (inDamage, inUnit.tileX + 0, inUnit.tileZ + 1);
		DamageByBomb (inDamage, inUnit.tileX + 0, inUnit.tileZ - 1);
		
		DamageByBomb (inDamage, inUnit.tileX - 1, inUnit.tileZ + 1);
		DamageByBomb (inDamage, inUnit.tileX - 1, inUnit.tileZ + 0);
		DamageByBomb (inDamage, inUnit.tileX - 1, inUnit.tileZ - 1);
		
		N5FxControl.PlayOnce("CFX_GroundSmokeExplosionAlt", inUnit.transform.position + Vector3.up*5.0f, 0.5f );
	}
    #endregion


    /// <summary>
    /// (inLevel*quickModeSkipStage + quickModeStartStage) scaled by a random 1.0..1.5 and
    /// truncated; with inLevel 10, a skip of 2 and a start of 5 the base is 25 and the result falls
    /// between 25 and 37.
    /// </summary>
    private int AdjustLevelInChallengeMode( int inLevel )
    {
		return (int)((inLevel * N5Config.Static.quickModeSkipStage + N5GameMaster.Static.quickModeStartStage) * UnityEngine.Random.Range(1.0f, 1.5f));
    }
	/// <summary>
	/// Fills row tileY for one stage. A stage boss comes first, centred, then an optional knight
	/// jail, an optional bomb, and finally normal units. The while loop waits while paused and then
	/// runs its body once, ending at the break. Normal units are spread over frames, one per frame.
	/// </summary>
	IEnumerator SpawnNext( int inLevel, int tileY )
	{
		N5CSVParserStage.Data csvData = N5Data.Static.GetStageDataFrom( inLevel );

		if (csvData.boss_level > 0)
		{
			int tileX = 1;
			N5UnitBlock unitScriptBoss = CreateMonster( csvData.prefabBoss );
			
			// Centres the boss: floor(6/2)=3 minus ceil(width/2), so a width of 1 or 2 starts at
			// column 2 (a width of 2 covers 2..3) and a width of 3 starts at column 1.
			tileX = Mathf.FloorToInt(N5EnemyForce.constTileNumberWidth/2.0f) - Mathf.CeilToInt(unitScriptBoss.sizeOfTileX/2.0f);
			PlaceBlock( unitScriptBoss, tileX, tileY );

			int hp = (N5GameMaster.gameMode != GameMode.CHALLENGE) ? csvData.boss_level : AdjustLevelInChallengeMode(csvData.boss_level);
			unitScriptBoss.InitHealth( hp );
			unitScriptBoss.SetHealthCurrent( hp );
			unitScriptBoss.SetLevel( hp );
			
			N5FxControl.PlayOnce("CFXM_Spwan_Boss", unitScriptBoss.transform.position, 1.5f );

			LsEventListener.Broadcast ("EVENT_UI_MSG_BOSS_ALERT", "Sprites/boss/" + csvData.boss_image );

			unitScriptBoss.gameObject.SetActive (true);
		}

		while (true) 
		{
			if( pauseMove )
			{
				yield return null;

				continue;
			}
			// 기사 생성
			bool isAlive = (UnityEngine.Random.Range(0, int.MaxValue) % 100) < csvData.addKnightSpawnPercent;
			if( isAlive && (N5GameMaster.gameMode == GameMode.CLASSIC) )
			{
				listRandomTemp.Clear();
				
				for (int indexX = 0; indexX < N5EnemyForce.constTileNumberWidth; indexX++)
				{
					if( IsEmptyTile( indexX, tileY ) )
					{
						listRandomTemp.Add( indexX );
					}
				}
				
				if( listRandomTemp.Count > 0 )
				{
					int rand = LsMath.Random_RANGE( 0, listRandomTemp.Count-1 );
					int tileX = listRandomTemp[rand];

					// A successful special roll picks the prefab name with "_EPIC" appended.
					bool isNormal = ((UnityEngine.Random.Range(0, int.MaxValue) % 100) < csvData.addKnightSpecialSpawnPercent) == false;
					string prefabName = isNormal ? csvData.add_Knights_Prefab : csvData.add_Knights_Prefab + "_EPIC";
					N5UnitKnightJail addKnightScript = CreateKnightJail( prefabName );
					if (addKnightScript)
					{
						PlaceBlock( addKnightScript, tileX, tileY );

						addKnightScript.InitHealth( csvData.addKnightHp );
						addKnightScript.SetHealthCurrent( csvData.addKnightHp );
						addKnightScript.SetLevel( csvData.addKnightHp );

						N5FxControl.PlayOnce("CFXM_Spwan", addKnightScript.transform.position, 1.5f );

						addKnightScript.gameObject.SetActive(true);
					}
				}
			}

			// 폭탄 생성
			if( listBombStage.Contains ( inLevel ) )
			{
				listRandomTemp.Clear();
				
				for (int indexX = 0; indexX < N5EnemyForce.constTileNumberWidth; indexX++)
				{
					if( IsEmptyTile( indexX, tileY ) )
					{
						listRandomTemp.Add( indexX );
					}
				}
				
				if( listRandomTemp.Count > 0 )
				{
					int rand = LsMath.Random_RANGE( 0, listRandomTemp.Count-1 );
					int tileX = listRandomTemp[rand];

					N5UnitBlock bombScript = CreateMonster( bombPrefab );
					if (bombScript)
					{
						// Bomb HP is the stage level times bombHpRatio, truncated, while its
						// displayed level stays the stage level.
						int hp = (int)(inLevel * N5Config.Static.bombHpRatio);
						PlaceBlock( bombScript, tileX, tileY );
						
						bombScript.InitHealth( hp );
						bombScript.SetHealthCurrent( hp );
						bombScript.SetLevel( inLevel );
						
						N5FxControl.PlayOnce("CFXM_Spwan", bombScript.transform.position, 1.5f );

						bombScript.gameObject.SetActive(true);
					}
				}
			}

			// 탱커몹 줄때
			listRandomTemp.Clear();

			int count = LsMath.Random_RANGE (csvData.normal_min, csvData.normal_max);

			for (int indexX = 0; indexX < N5EnemyForce.constTileNumberWidth; indexX++)
			{
				if( IsEmptyTile( indexX, tileY ) )
				{
					listRandomTemp.Add( indexX );
				}
			}

			int bossMiniCount = 0;
			int bossMiniLevel = csvData.bossmini_level;
			int indexCount = 0;

			while (indexCount < count && listRandomTemp.Count > 0) 
			{
				if( pauseMove )
				{
					yield return null;
					
					continue;
				}

				++indexCount;
		
				int rand = LsMath.Random_RANGE (0, listRandomTemp.Count - 1);
				int tileX = listRandomTemp[rand];

				listRandomTemp.Remove( tileX );
				
				// Caps mini-bosses at 3 when normal_max is 4 and at 5 when normal_max is 6; other
				// normal_max values have no cap. A bossmini_level of -1 or less turns mini-bosses
				// off, and otherwise each unit has a coin-flip chance.
				bool HpLimit = (bossMiniCount == 3 && csvData.normal_max == 4) || (bossMiniCount == 5 && csvData.normal_max == 6);
				bool isBossMini = ( bossMiniLevel > -1 ) && (HpLimit == false) && (UnityEngine.Random.Range(0, int.MaxValue) % 2 == 0);

				if (isBossMini) 
				{
					++bossMiniCount;
				}

				int level = (N5GameMaster.gameMode != GameMode.CHALLENGE) ? inLevel : AdjustLevelInChallengeMode ( inLevel );
				int levelBossMini = (N5GameMaster.gameMode != GameMode.CHALLENGE) ? csvData.bossmini_level : AdjustLevelInChallengeMode ( csvData.bossmini_level );
				int levelNormal = (N5GameMaster.gameMode != GameMode.CHALLENGE) ? csvData.normalHp : AdjustLevelInChallengeMode ( csvData.normalHp );
				// A mini-boss uses bossmini_level; a normal unit uses normalHp when it is positive
				// and falls back to the stage level otherwise, each adjusted in challenge mode.
				int hp = (isBossMini == false) ? ((csvData.normalHp <= 0) ? level : levelNormal) : levelBossMini;

				string prefabName = (isBossMini == false) ? csvData.prefab : csvData.prefabBossMini;
				N5UnitBlock unitBlockScript = CreateMonster( prefabName );
				PlaceBlock( unitBlockScript, tileX, tileY );
				
				unitBlockScript.InitHealth (hp);
				unitBlockScript.SetHealthCurrent (hp);
				unitBlockScript.SetLevel (hp);
				
				N5FxControl.PlayOnce("CFXM_Spwan", unitBlockScript.transform.position, 1.5f );

				unitBlockScript.gameObject.SetActive(true);


				yield return null;
			}
			
			break;
		}
	}
	/// <summary>
	/// Checks only units anchored in row 8, one step from the last row, whose type falls in the
	/// GOBLIN_NORMAL..ORC_RED range of N5UnitBlock.Type's declaration order.
	/// </summary>
	bool CheckEnemyAlert()
	{
		bool isAlert = false;

		for (int indexX = 0; indexX < N5EnemyForce.constTileNumberWidth; indexX++)
		{
			N5UnitBlock unitScript = arrayEnemy[ indexX, N5EnemyForce.constTileNumberDepth - 2 ];
			if( unitScript && unitScript.typeMob >= N5UnitBlock.Type.GOBLIN_NORMAL && unitScript.typeMob <= N5UnitBlock.Type.ORC_RED )
			{
				isAlert = true;
				break;
			}
		}

		return isAlert;
	}
	/// <summary>
	/// True when any unit other than a JAIL is anchored in the last row.
	/// </summary>
	bool CheckEndOfGame()
	{
		bool endIsNigh = false;

		for (int indexX = 0; indexX < N5EnemyForce.constTileNumberWidth; indexX++)
		{
			N5UnitBlock unitScript = arrayEnemy[ indexX, N5EnemyForce.constTileNumberDepth-1 ];
			if( unitScript && unitScript.typeMob != N5UnitBlock.Type.JAIL )
			{
				return true;
			}
		}

		return endIsNigh;
	}

	/// <summary>
	/// Turns the orbit camera off, sets the unit to CRASH_WALL after 0.2 seconds, and turns the
	/// camera back on 0.8 seconds later; Reset also turns the camera on in case this stops early.
	/// </summary>
	IEnumerator CoroutineDamage( N5UnitBlock unitBlock )
	{
		OrbitCamera mainCameraScript = UnityEngine.Camera.main.GetComponent<OrbitCamera>();
		mainCameraScript.enabled = false;

		yield return new WaitForSeconds (0.2f);

		unitBlock.SetNextState (N5UnitBlock.State.CRASH_WALL);

		yield return new WaitForSeconds (0.8f);

		mainCameraScript.enabled = true;

		yield return null;
	}

	/// <summary>
	/// Counts the attack window and drives the UI timer. In classic mode, while the player charges
	/// or fires or the state is not an attack state, the count stays at zero and the UI shows the
	/// full interval. Once the count passes the interval, the UI gets -1, the attack state is ended
	/// and the loop exits. Otherwise the remaining time is shown, so with a 5-second interval and
	/// 3.2 seconds counted the UI receives 1.8.
	/// </summary>
	IEnumerator CoroutineSpawnTimeCheck()
	{
		float intervalForUI = GetMonsterMoveInterval ();

		spawnTimeAccum = 0.0f;

		while (true) 
		{
			bool hideTimer = (N5GameMaster.Static.playerScript.GetState () >= N5UnitPlayer.State.CHARGE_FIRE) || ((m_State != N5EnemyForce.State.ATTACK) && (m_State != N5EnemyForce.State.B_ATTACK));
			if( hideTimer && (N5GameMaster.gameMode == GameMode.CLASSIC) )
			{
				spawnTimeAccum = 0.0f;
				
				LsEventListener.Broadcast ("EVENT_UI_SET_MOBMOVE_TIMER", intervalForUI, intervalForUI);
				
				yield return null;
				
				continue;
			}

			if( spawnTimeAccum > GetMonsterMoveInterval() )
			{
				LsEventListener.Broadcast ("EVENT_UI_SET_MOBMOVE_TIMER", -1.0f, intervalForUI);

				EVENT_ATTACK_STATE_END();

				break;
			}
			else
			{
				if( pauseMove == false )
				{
					// Time spent paused by a spell is not counted.
					spawnTimeAccum += Time.deltaTime;
				}

				LsEventListener.Broadcast ("EVENT_UI_SET_MOBMOVE_TIMER", Mathf.Clamp(intervalForUI - spawnTimeAccum, 0.0f, float.MaxValue), intervalForUI);
			}

			yield return null;
		}
	}

	/// <summary>
	/// Picks which stages of the wave get a bomb: the levels startLevelForWave through
	/// startLevelForWave+waveLength-1 form the pool, and countBombStage distinct ones are drawn,
	/// capped at waveLength. With a start of 11, a length of 5 and a count of 2, two different
	/// levels from 11..15 are chosen; a count of 0 or less picks none.
	/// </summary>
	void PrepareBombStage()
	{
		List<int> listStage = new List<int> ();

		bombPrefab = N5Data.Static.GetBombPrefabName (wavelCurrent);
		int waveLength = N5Data.Static.GetWaveLength (wavelCurrent);
		int countBombStage = N5Data.Static.GetBombCountByWave (wavelCurrent);

		countBombStage = countBombStage <= waveLength ? countBombStage : waveLength;


		listBombStage.Clear ();

		for (int index = 0; index < waveLength; index++) 
		{
			listStage.Add( index + startLevelForWave );
		}

		for (int index = 0; index < countBombStage; index++) 
		{
			int pick = UnityEngine.Random.Range( 0, listStage.Count );
			listBombStage.Add( listStage[pick] );
			listStage.RemoveAt( pick ); 
		}
	}

    #region State
    /// <summary>
    /// Runs the spawn step of the turn. The quick-mode interval shrinks by the configured ratio
    /// down to its minimum, in every mode, though only non-classic modes read it; for example 4.0
    /// with a ratio of 0.9 becomes 3.6. On the wave's first stage several rows are filled at once;
    /// later only row 0 is filled. An empty board with no stages left moves on to the boss or
    /// BREAK, and anything else goes to MOVE.
    /// </summary>
    IEnumerator SPAWN_STATE()
    {
		currentMonMoveIntervalQuickMode *= N5Config.Static.quickModeMonsterMoveIntervalDecreaseRatio;
		if (currentMonMoveIntervalQuickMode < N5Config.Static.quickModeMonsterMoveIntervalMin) {
			currentMonMoveIntervalQuickMode = N5Config.Static.quickModeMonsterMoveIntervalMin;
		}
		Debug.Log ("Interval : " + currentMonMoveIntervalQuickMode);

		waveSpawnEnd = N5Data.Static.IsThereStageInWave (wavelCurrent, levelCurrent) == false;
		
		// 웨이브 종료?
		if ( waveSpawnEnd == false ) 
		{
			if( startLevelForWave == levelCurrent )
			{
				PrepareBombStage();

				int count = Mathf.Clamp( N5Data.Static.GetStartSpawnCount( wavelCurrent ), 1, int.MaxValue );
				

				for (int index = 0; index < count; index++)
				{
					int tileY = index;
					// Row 0 gets the highest level: with levelCurrent 11 and a count of 3, rows 0,
					// 1 and 2 get levels 13, 12 and 11 while stages 11, 12 and 13 are announced in
					// turn.
					int level = levelCurrent + ((count-1) - index);
					LsEventListener.Broadcast ("EVENT_NEXT_STAGE", levelCurrent + index );


					yield return StartCoroutine( SpawnNext( level, tileY ) );

					yield return new WaitForSeconds(0.25f);
				}
				
				// Leaves levelCurrent at the level of row 0, 13 in the example above, so ATTACK's
				// increment points the next row-0 spawn at 14.
				levelCurrent += count-1;
			}
			else
			{
				// Later spawns rely on MOVE having emptied row 0, and SpawnNext only uses columns
				// that are still free there.
				yield return StartCoroutine( SpawnNext( levelCurrent, 0 ) );
			}
		}

		if (waveSpawnEnd && IsThereAnyMonster () == false) 
		{
			if( N5Data.Static.IsThereBossStage( wavelCurrent ) )
			{
				SetNextState (State.B_SPAWN);
			}
			else
			{
				SetNextState (State.BREAK);
			}
		}
		else
		{
			yield return new WaitForSeconds(0.5f);

			SetNextState (State.MOVE);
		}


        
        NextState();
    }

    /// <summary>
    /// Advances every non-boss-exempt unit one row. Rows are processed from 8 down to 0, so a front
    /// unit moves before the one behind it and leaves room; row-9 units are not moved. The
    /// 0.025-second wait after each actual move makes the advance ripple. After the pass it
    /// requests ATTACK unless END was set, frees stunned units, and waits for onGame.
    /// </summary>
    IEnumerator MOVE_STATE()
    {
		for (int tileZ = constTileNumberDepth-2; tileZ >= 0; --tileZ)
		{
			for (int indexX = 0; indexX < N5EnemyForce.constTileNumberWidth; ++indexX)
			{
				if( MoveMonster( indexX, tileZ, indexX, tileZ + 1, 0.5f ) )
				{
					yield return new WaitForSeconds(0.025f);
				}

				// 성문을 부수고 들어왔는가 체크
				N5UnitBlock gateBreakCheckScript = arrayEnemy[indexX, N5EnemyForce.constTileNumberDepth - 1];
				// Any unit anchored in row 9 of this column while the pass is on row 8 gets
				// CoroutineDamage, whether it just arrived or was already there.
				if (gateBreakCheckScript && tileZ == N5EnemyForce.constTileNumberDepth - 2)
				{
					// 폭탄인지 부잡는거는 어차피 같은 몹이 다시 생성되니까 무시. 매번 모든 상황에 예외처리를 추가하느니 이편이 빠르다.
					StartCoroutine("CoroutineDamage", gateBreakCheckScript);
				}

				if( (m_State != N5EnemyForce.State.MOVE) )
				{
					break;
				}

				while( pauseMove )
				{
					yield return null;
				}
			}


			if( (m_State != N5EnemyForce.State.MOVE) )
			{
				break;
			}
		}

		if (m_State != N5EnemyForce.State.END) 
		{
			SetNextState(State.ATTACK);

			LsEventListener.Broadcast("EVENT_MONSTER_APPROACH_WARNING", CheckEnemyAlert());
		}

		// 가장 후보에서 마지막 행에서 중계 몹들과 기사몹들은 일단 풀어둔다
		for (int indexZ = N5EnemyForce.constTileNumberDepth-1; indexZ >= 0; --indexZ)
		{
			for (int indexX = 0; indexX < N5EnemyForce.constTileNumberWidth; ++indexX)
			{
				N5UnitBlock unitScript = arrayEnemy[indexX, indexZ];
				if (unitScript)
				{
					// 스턴상태이면, 일단 풀어둔다
					if (unitScript.GetState () == N5UnitBlock.State.STUN) 
					{
						unitScript.SetNextState(N5UnitBlock.State.ALIVE);
					}
				}
			}
		}

		while (true)
		{
			if( onGame )
			{
				break;
			}
			yield return null;
		}
		
		
		NextState();
    }

    /// <summary>
    /// Keeps the attack window open until the state changes, which the timer does through
    /// EVENT_ATTACK_STATE_END, or until the board is empty and the player is IDLE, which requests
    /// SPAWN directly. It then advances the level unless the wave has run out, announces the stage,
    /// and stops the timer.
    /// </summary>
    IEnumerator ATTACK_STATE()
    {
		// 클리어시간 쟤기
		float span = 0.0f;

		N5CSVParserStage.Data curStageData = N5Data.Static.GetStageDataFrom(waveSpawnEnd ? levelCurrent-1 : levelCurrent);

		StartCoroutine("CoroutineSpawnTimeCheck");

		while (true) 
		{
			if( m_State != N5EnemyForce.State.ATTACK )
			{
				break;
			}

			bool isThereAnyMonster = IsThereAnyMonster();
			if( (isThereAnyMonster == false) && (N5GameMaster.Static.playerScript.GetState() == N5UnitPlayer.State.IDLE ) )
			{
				SetNextState(State.SPAWN);

				break;
			}

			if( pauseMove )
			{
				yield return null;
				
				continue;
			}

			span += Time.deltaTime;

			yield return null;
		}

        // 다음 레벨 진행 준비
		if (waveSpawnEnd == false) 
		{
			// Once the wave has no stages left the level stays put, so the next SPAWN sees
			// waveSpawnEnd again and can end the wave when the board empties.
			levelCurrent += 1;
		}

		LsEventListener.Broadcast ("EVENT_NEXT_STAGE", levelCurrent);

		StopCoroutine ("CoroutineSpawnTimeCheck");

        NextState();
    }

	/// <summary>
	/// Advances to the next wave unless this is already the final one, resets the level to that
	/// wave's first stage, announces it with the last-wave flag computed before the change, and
	/// then waits until m_State leaves BREAK.
	/// </summary>
	IEnumerator BREAK_STATE()
	{
		int maxWaveNumber = N5Data.Static.GetFinalWaveNumber ();
		bool isLastWave = wavelCurrent >= maxWaveNumber;

		wavelCurrent = (wavelCurrent >= maxWaveNumber) ? wavelCurrent : wavelCurrent + 1;

		levelCurrent = N5Data.Static.GetStartStageFromWave (wavelCurrent);
		startLevelForWave = levelCurrent;

		LsEventListener.Broadcast ("EVENT_NEXT_WAVE", wavelCurrent, isLastWave );

		while (true) 
		{
			if( m_State != N5EnemyForce.State.BREAK )
			{
				break;
			}
			
			yield return null;
		}

		NextState ();
	}

    /// <summary>
    /// Waits until m_State leaves END before handing over.
    /// </summary>
    IEnumerator END_STATE()
    {
		while (true) 
		{
			if( m_State != N5EnemyForce.State.END )
			{
				break;
			}

			yield return null;
		}

        NextState();
    }

	/// <summary>
	/// Looks for free tiles in the four rows behind the boss's anchor row, excluding row 9; a boss
	/// at row 3 gives rows 4..7, and with no boss the rows are 1..4. It places the unit at once, so
	/// another summon started 0.3 seconds later sees that tile as taken. The unit is activated
	/// after 0.25 seconds and gets an HP in summon_hp_min..summon_hp_max inclusive, hence the +1 on
	/// the integer range.
	/// </summary>
	IEnumerator CoroutineSummon( string inPrefabName )
	{
		int back = (unitBoss ? unitBoss.tileZ : 0) + 1;
		int head = back + 4;

		if (head > back)
		{
			List<PointINT> listCandidateTile = new List<PointINT> ();
			
			for (int indexX = 0; indexX < N5EnemyForce.constTileNumberWidth; indexX++)
			{
				for (int indexZ = back; indexZ < head; indexZ++)
				{
					if( indexZ < N5EnemyForce.constTileNumberDepth - 1 && arrayTileBuffer[ indexX, indexZ ] == null )
					{
						listCandidateTile.Add (new PointINT(indexX, indexZ));
					}
				}
			}
			
			if( listCandidateTile.Count > 0 )
			{
				N5CSVParserBoss.Data csvData = N5Data.Static.GetBossData( wavelCurrent );
				
				N5UnitBlock unitScript = CreateMonster( inPrefabName );
				PointINT tempTilePos = listCandidateTile[UnityEngine.Random.Range(0, listCandidateTile.Count)];
			
				PlaceBlock (unitScript, tempTilePos.ix, tempTilePos.iy );
				N5FxControl.PlayOnce("CFXM_Spwan", unitScript.transform.position, 1.5f );
				
				yield return new WaitForSeconds (0.25f);
				
				unitScript.gameObject.SetActive (true);
				
				int hp = UnityEngine.Random.Range(csvData.summon_hp_min, csvData.summon_hp_max + 1 );
				
				unitScript.InitHealth (hp);
				unitScript.SetHealthCurrent (hp);
				unitScript.SetLevel (hp);
			}
		}
	}

	/// <summary>
	/// Only the boss itself triggers this; clearing unitBoss ends the battle in IsBossBattleEnd and
	/// starts the cleanup of the remaining units.
	/// </summary>
	private void RemovedOnBossBattle( N5UnitBlock inEnemy )
	{
		// 보스이면
		if (inEnemy == unitBoss) 
		{
			unitBoss = null;

			StartCoroutine ("CoroutineBossDie");

		}
	}
	/// <summary>
	/// After 0.5 seconds it broadcasts a retreat, then deals int.MaxValue damage to each
	/// non-REDIRECTOR anchor, 0.1 seconds apart; each cell is read when the loop reaches it, so
	/// units removed meanwhile are skipped.
	/// </summary>
	IEnumerator CoroutineBossDie()
	{
		yield return new WaitForSeconds (0.5f);

		LsEventListener.Broadcast ("EVENT_UNIT_RETREAT");

		for (int indexX = 0; indexX < constTileNumberWidth ; indexX++) 
		{
			for (int indexZ = 0; indexZ < constTileNumberDepth; indexZ++) 
			{
				N5UnitBlock unitScript = arrayEnemy[indexX, indexZ];
				if (unitScript && (unitScript.typeMob != N5UnitBlock.Type.REDIRECTOR)) 
				{
					unitScript.Damage( int.MaxValue, N5UnitBlock.DamagedBy.NORMAL );
					
					unitScript.DisplayDamageDigit( int.MaxValue, 1.0f );

					yield return new WaitForSeconds(0.1f);
				}

			}
		}
	}
	/// <summary>
	/// The battle ends when no non-REDIRECTOR unit is left or the boss has been removed.
	/// </summary>
	private bool IsBossBattleEnd()
	{
		return (IsThereAnyMonster () == false) || (unitBoss == null);
	}
	
	/// <summary>
	/// Places the wave's boss centred on row 3 with the HP from the boss data; its footprint grows
	/// toward row 0, so a 2-tall boss covers rows 3 and 2. After the alert and activation it moves
	/// on to the first B_SUMMON.
	/// </summary>
	IEnumerator B_SPAWN_STATE()
	{
		yield return new WaitForSeconds (1.0f);

		N5CSVParserBoss.Data bossStageData = N5Data.Static.GetBossData( wavelCurrent );

		// 보스 소환 턴
		currentSummonTurn = bossStageData.summon_turn;

		unitBoss = CreateMonster( bossStageData.boss_prefab );
		
		int tileX = Mathf.FloorToInt(N5EnemyForce.constTileNumberWidth/2.0f) - Mathf.CeilToInt(unitBoss.sizeOfTileX/2.0f);
		PlaceBlock (unitBoss, tileX, 3);

		unitBoss.InitHealth (bossStageData.hp);
		unitBoss.SetHealthCurrent (bossStageData.hp);
		unitBoss.SetLevel (bossStageData.hp);
		
		N5FxControl.PlayOnce ("CFXM_Spwan_Boss", unitBoss.transform.position, 1.5f);

		yield return new WaitForSeconds (1.0f);
		LsEventListener.Broadcast ("EVENT_UI_MSG_BOSS_ALERT", "Sprites/boss/" + bossStageData.boss_image);
		
		unitBoss.gameObject.SetActive(true);

		yield return new WaitForSeconds (1.0f);

		SetNextState (State.B_SUMMON);
		NextState ();
	}

	/// <summary>
	/// Lowers the summon turn count, then either goes to B_END if the battle is over, or summons a
	/// random count in summon_min..summon_max inclusive. Each summon has a random prefab and starts
	/// 0.3 seconds after the last, with the end check repeated before each one. After the summons
	/// it requests B_ATTACK.
	/// </summary>
	IEnumerator B_SUMMON_STATE()
	{
		// 보스 소환 턴 하나 차감
		N5CSVParserBoss.Data bossStageData = N5Data.Static.GetBossData( wavelCurrent );
		--currentSummonTurn;

		// 보스가 죽었나 체크. 대비...
		if (IsBossBattleEnd ()) 
		{
			SetNextState (State.B_END);
		}
		else 
		{
			yield return new WaitForSeconds (0.5f);

			int summonCount = UnityEngine.Random.Range( bossStageData.summon_min, bossStageData.summon_max + 1 );
			for (int indexCount = 0; indexCount < summonCount ; indexCount++) 
			{
				// 보스가 죽었나 체크. 대비...
				if (IsBossBattleEnd ()) 
				{
					SetNextState (State.B_END);

					break;
				} 
				else 
				{
					string prefabName = bossStageData.arraySummon_prefab[ UnityEngine.Random.Range( 0, bossStageData.arraySummon_prefab.Length ) ];
					StartCoroutine ("CoroutineSummon", prefabName);
					
					yield return new WaitForSeconds (0.3f);
				}
			}
			
			SetNextState (State.B_ATTACK);
		}


        
        NextState ();
    }

	/// <summary>
	/// Same row-by-row advance as MOVE_STATE but with exceptBoss set, so the boss holds its row
	/// while summons move; it then returns to B_SUMMON unless B_END was set.
	/// </summary>
	IEnumerator B_SUMMON_MOVE_STATE()
	{
		for (int tileZ = constTileNumberDepth-2; tileZ >= 0; --tileZ)
		{
			for (int indexX = 0; indexX < N5EnemyForce.constTileNumberWidth; ++indexX)
			{
				if( MoveMonster( indexX, tileZ, indexX, tileZ + 1, 0.5f, true ) )
				{
					yield return new WaitForSeconds(0.025f);
				}
				
				// 성문을 부수고 들어왔는가 체크
				N5UnitBlock gateBreakCheckScript = arrayEnemy[indexX, N5EnemyForce.constTileNumberDepth - 1];
				if (gateBreakCheckScript && tileZ == N5EnemyForce.constTileNumberDepth - 2)
				{
					// 폭탄인지 부잡는거는 어차피 같은 몹이 다시 생성되니까 무시. 매번 모든 상황에 예외처리를 추가하느니 이편이 빠르다.
					StartCoroutine("CoroutineDamage", gateBreakCheckScript);
				}
				
				if( (m_State != N5EnemyForce.State.B_SUMMON_MOVE) )
				{
					break;
				}
				
				while( pauseMove )
				{
					yield return null;
				}
			}
			
			if( (m_State != N5EnemyForce.State.B_SUMMON_MOVE) )
			{
				break;
			}
		}
		
		if (m_State != N5EnemyForce.State.B_END) 
		{
			SetNextState (State.B_SUMMON);
			LsEventListener.Broadcast("EVENT_MONSTER_APPROACH_WARNING", CheckEnemyAlert());
		}
		
		while (true)
		{
			if( onGame )
			{
				break;
			}
			yield return null;
		}
		
		NextState();
	}

	/// <summary>
	/// Refills the summon turns and moves every unit, boss included. With summon_turn 2 the boss
	/// cycle runs boss move, attack, summon move, summon (to 1), attack, summon move, summon (to
	/// 0), attack, and then boss move again.
	/// </summary>
	IEnumerator B_BOSS_MOVE_STATE()
	{
		N5CSVParserBoss.Data bossStageData = N5Data.Static.GetBossData(wavelCurrent);

		// 보스 소환 턴 회복
		currentSummonTurn = bossStageData.summon_turn;

		for (int tileZ = constTileNumberDepth-2; tileZ >= 0; --tileZ)
		{
			for (int indexX = 0; indexX < N5EnemyForce.constTileNumberWidth; ++indexX)
			{
				if( MoveMonster( indexX, tileZ, indexX, tileZ + 1, 0.5f ) )
				{
					yield return new WaitForSeconds(0.025f);
				}
				
				// 성문을 부수고 들어왔는가 체크
				N5UnitBlock gateBreakCheckScript = arrayEnemy[indexX, N5EnemyForce.constTileNumberDepth - 1];
				if (gateBreakCheckScript && tileZ == N5EnemyForce.constTileNumberDepth - 2)
				{
					// 폭탄인지 부잡는거는 어차피 같은 몹이 다시 생성되니까 무시. 매번 모든 상황에 예외처리를 추가하느니 이편이 빠르다.
					StartCoroutine("CoroutineDamage", gateBreakCheckScript);
				}
				
				if( (m_State != N5EnemyForce.State.B_BOSS_MOVE) )
				{
					break;
				}
				
				while( pauseMove )
				{
					yield return null;
				}
			}
			
			if( (m_State != N5EnemyForce.State.B_BOSS_MOVE) )
			{
				break;
			}
		}
		
		if (m_State != N5EnemyForce.State.B_END) 
		{
			SetNextState (State.B_ATTACK);
			LsEventListener.Broadcast("EVENT_MONSTER_APPROACH_WARNING", CheckEnemyAlert());
		}
		
		while (true)
		{
			if( onGame )
			{
				break;
			}
			yield return null;
		}
		
		NextState();
	}

	/// <summary>
	/// Like ATTACK_STATE, but it ends when IsBossBattleEnd holds and the player is IDLE, choosing
	/// the next move state by the summon turns left. A finished battle still passes through a move
	/// state and reaches B_END from B_SUMMON's end check.
	/// </summary>
	IEnumerator B_ATTACK_STATE()
	{
		StartCoroutine("CoroutineSpawnTimeCheck");
		float span = 0.0f;
		
		while (true) 
		{
			if( m_State != N5EnemyForce.State.B_ATTACK )
			{
				break;
			}

			bool allClear = IsBossBattleEnd () && (N5GameMaster.Static.playerScript.GetState() == N5UnitPlayer.State.IDLE );
			if (allClear) 
			{				
				if( currentSummonTurn > 0 )
				{
					SetNextState (State.B_SUMMON_MOVE);
				}
				else
				{
					SetNextState (State.B_BOSS_MOVE);
				}
			}
			
			if( pauseMove )
			{
				yield return null;

				continue;
			}
			
			span += Time.deltaTime;
			
			yield return null;
		}
		
		StopCoroutine ("CoroutineSpawnTimeCheck");
		NextState ();
	}

	/// <summary>
	/// Grants the boss data's gold, then its gems, with pauses between them, and then requests
	/// BREAK.
	/// </summary>
	IEnumerator B_END_STATE()
	{
		yield return new WaitForSeconds (2.0f);

		N5CSVParserBoss.Data bossStageData = N5Data.Static.GetBossData (wavelCurrent);
		LsEventListener.Broadcast ("EVENT_ADD_GOLD", bossStageData.reward_gold, true, true);

		yield return new WaitForSeconds (1.5f);

		LsEventListener.Broadcast ("EVENT_ADD_GEM", bossStageData.reward_gem );

		yield return new WaitForSeconds (1.5f);

		SetNextState (State.BREAK);

		NextState ();
	}
	#endregion

	// readies the field for a wave
	public void PrepareEnemy(int inWave)
	{
		// Reset first loads the scene manager's start wave; the lines after it replace wave, level
		// and startLevelForWave with the requested wave.
		Reset();
		wavelCurrent = inWave;
		levelCurrent = startLevelForWave = N5Data.Static.GetStartStageFromWave(inWave);
	}

	// takes one enemy off the field
	public void RemoveEnemy()
	{
		// A foreach over a 2D array varies the last index fastest, so column 0 is scanned from row
		// 0 to row 9 before column 1. The first unit found is cleared from both grids and returned
		// to the pool without a Crash effect or a removal event.
		foreach (N5UnitBlock unitScript in arrayEnemy)
		{
			if (unitScript)
			{
				EraseTileBuffer(unitScript);
				arrayEnemy[unitScript.tileX, unitScript.tileZ] = null;
				LsObjectPool.Static.Return(unitScript.gameObject);
				return;
			}
		}
	}
}

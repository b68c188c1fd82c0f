/*
 * Models an enemy block that sits on the tile grid, takes damage when player units hit it, and
 * shows HP, damage digits and hit effects. Awake records the block's rest scale, position and
 * rotation so that OnEnable can restore them each time the object is reused, then OnEnable resets
 * physics, layer and HP display, subscribes to two events and enters READY. OnCollisionEnter is
 * the main entry: a hit on a shielded side only plays a block effect, otherwise damage is built
 * from the hitting unit's skills and passed to Damage, which lowers health, picks the death state
 * and updates the HP bar. DEAD_CAMERA_STATE and STUN_STATE wait while m_State stays on their state
 * and then call NextState. Two static timestamps are shared by every block, so block and hit
 * feedback are throttled across all instances together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class N5UnitBlock : N5Unit<N5UnitBlock.State>{
    /// <summary>
    /// Minimum real-time gap in seconds between block reactions, compared with the static
    /// prevBlockTime, so all blocks together show at most one block effect per 0.2 s.
    /// </summary>
    const float					constBlockSkipTime					= 0.2f;
	/// <summary>
	/// Throttle gap for the hit squash and sound in Damage; also reused as the squash tween length,
	/// the stun wobble period and the pause between damage-transfer hops.
	/// </summary>
	const float					constDemageSkipTime					= 0.1f;
	public enum State
	{
		READY = 0	,
		ALIVE		,
		DEAD_CAMERA	,
		DEAD		,
		CRASH_WALL	,
		STUN		,
		END
	}
    public enum DamagedBy
    {
        NORMAL = 0  ,
        THUNDER     ,
        SPEAR_TRAP  ,
        FIREBALL    ,
        MONSTER     ,
        END
    }
	public enum ShieldDirection
	{
		FRONT = 0	,
		RIGHT		,
		BACK		,
		LEFT
	}
    /// <summary> 몹종류 </summary>
    public enum Type
    {
        NORMAL = 0,
        MOB = NORMAL,           // 일반 몹
        GOBLIN_NORMAL = NORMAL, // GOBLIN_NORMAL..ORC_RED: the fighting mobs
        LEADER,         // 우두머리
        BOSS,
        /// <summary>
        /// ORC_RED has the same value as BOSS, so every check against Type.BOSS (stun immunity,
        /// DEAD_CAMERA death) also applies to it.
        /// </summary>
        ORC_RED = BOSS,
        JAIL,
        REDIRECTOR,
        GOLD,
        BOMB,
        END
    }

    public Type                 typeMob;

    public bool                 applyToon               = true;

    /// <summary>
    /// Footprint in tiles; Awake multiplies each size by 4 to get the local-space extent used by
    /// the shield test.
    /// </summary>
    public int                  sizeOfTileX             = 1;
	public int                  sizeOfTileY             = 1;
	/// <summary>
	/// Fraction of each side treated as a shield band. With sizeOfTileX = 1 the width is 4, the
	/// band is 0.4 and checkShieldSizeX becomes 2 - 0.4 = 1.6.
	/// </summary>
	public float				shieldSideRatio			= 0.1f;

	public UnityEngine.UI.Text 	textHP;
	public UnityEngine.UI.Text 	textDamage;
	public UnityEngine.UI.Image	imageHP;
	public GameObject			graphicRoot;
	public GameObject			footHold;
	public GameObject			footHoldShadow;
	/// <summary>
	/// Sides that block hits; when the list is empty OnCollisionEnter skips the shield test
	/// entirely.
	/// </summary>
	public List<ShieldDirection>listShield;
	
	
    protected int								level;
    /// <summary>
    /// Starts empty so the digit loops do nothing when textDamage is unset; Awake replaces it with
    /// three digits when it is set.
    /// </summary>
    protected N5UIDamageDigit[]					arrayDamageDigit = new N5UIDamageDigit[0];
    protected Vector3							scaleBackup;
	protected Vector3							scaleBackupGraphic;
	protected Quaternion						rotationBackupGraphic;
	protected Vector3							positionGraphicRoot;
	protected Animator							animatorControl;
	protected Vector3							eulerAngleBackup;
	/// <summary>
	/// Local-space distance from the centre beyond which a contact falls in the shield band (half
	/// extent minus band width).
	/// </summary>
	private float								checkShieldSizeX;
	private float								checkShieldSizeZ;
	// tile
	[HideInInspector]
	public int									tileX;
	[HideInInspector]
	public int									tileZ;


	// fx 필요한 것들( ㅜ.ㅠ )
	protected N5FxControl[]						arrayFx;
	/// <summary> 최근 충돌된 오브젝트 </summary>
	protected GameObject						recentCollideObject;
	/// <summary> 날라가는 방향0 </summary>
	[HideInInspector]
	public Vector3								impactVector;
    protected DamagedBy                         damagedBy;
	/// <summary>
	/// Static, so the throttle is shared by every block rather than kept per block.
	/// </summary>
	private static float							prevBlockTime;
	private static float							prevDemageTime;
    protected Material                          materialFoothold;
    /// <summary>
    /// Collected once in Awake; OnEnable and nothing else here switches their shadow casting.
    /// </summary>
    protected MeshRenderer[] arrayMeshRenerer;
    protected BoxCollider                       boxCollider;



    /// <summary>
    /// The values stored here are the rest state that OnEnable restores, so they must be read
    /// before any tween or scale change touches the graphic.
    /// </summary>
    protected void Awake(){
		base.Awake();
		// pooling 되기때문에~~ 
		scaleBackup				= transform.localScale;
		scaleBackupGraphic		= graphicRoot.transform.localScale;
		positionGraphicRoot		= graphicRoot.transform.localPosition;
		rotationBackupGraphic	= graphicRoot.transform.localRotation;
		eulerAngleBackup		= transformCache.eulerAngles;
		arrayFx					= GetComponentsInChildren<N5FxControl>();
		animatorControl			= GetComponentInChildren<Animator>();
        // 데미지 표시

      
        
        if (textDamage)
        {
            textDamage.horizontalOverflow = HorizontalWrapMode.Overflow;
            // Three damage labels: the original textDamage plus two copies under the same parent,
            // so up to three hit numbers can animate at once.
            arrayDamageDigit = new N5UIDamageDigit[3]
            {
                textDamage.gameObject.AddComponent<N5UIDamageDigit>(),
                null,
                null
            };
            var temp = Instantiate(textDamage);
            temp.transform.SetParent( textDamage.transform.parent , false);
            // The copies start with their Text disabled, unlike the original label.
            temp.enabled = false;
            arrayDamageDigit[1] = temp.gameObject.AddComponent<N5UIDamageDigit>();
            temp = Instantiate(textDamage);
            temp.transform.SetParent(textDamage.transform.parent, false);
            temp.enabled = false;
            arrayDamageDigit[2] = temp.gameObject.AddComponent<N5UIDamageDigit>();
        }
        var rendererFoothold    = footHold.GetComponent<Renderer>();
        if (rendererFoothold)
        {
            // Reading Renderer.material gives this renderer its own material instance, so changes
            // through materialFoothold stay on this block.
            materialFoothold = rendererFoothold.material;
        }
        arrayMeshRenerer = base.gameObject.GetComponentsInChildren<MeshRenderer>();
		// Example: sizeOfTileX = 2 and ratio 0.1 give xSize 8, band 0.8 and checkShieldSizeX = 4 -
		// 0.8 = 3.2.
		float 	xSize			= sizeOfTileX * 4f;
		float 	fShieldWidth	= xSize * shieldSideRatio;
		float 	zSize			= sizeOfTileY * 4f;
		float 	fShieldHeight	= zSize * shieldSideRatio;
		checkShieldSizeX		= xSize * 0.5f - fShieldWidth;
		checkShieldSizeZ		= zSize * 0.5f - fShieldHeight;
    }



    protected void OnEnable(){
		base.OnEnable ();
		// active 상태 초기화( 접근 불가..  )
		if(textHP)textHP.enabled = true;
		// Kinematic and gravity-free, so hits cannot push the block, yet collisions from moving
		// bodies still raise OnCollisionEnter.
		rigidBodyCache.isKinematic = true;
		rigidBodyCache.useGravity = false;
		// 스케일 초기화
		LsUtiliTween.RemoveTweenRecursive (gameObject);
		LsUtil.SetLayerReculsively (gameObject, LayerMask.NameToLayer ("enemy"));
		transformCache.localScale = scaleBackup;
		graphicRoot.transform.localPosition = positionGraphicRoot;
		// hp
		if (imageHP)imageHP.fillAmount = 1.0f;
		// READY is entered only after all resets so the state logic starts from the restored rest
		// pose.
		Goto (State.READY);
        // The event names match the private methods EVENT_END_OF_DEAD_CAMERA and
        // EVENT_CHANGED_RTSHADOW_OPTION below.
        LsEventListener.AddListener("EVENT_END_OF_DEAD_CAMERA", this);
        LsEventListener.AddListener("EVENT_CHANGED_RTSHADOW_OPTION", this);
        if (N5LightControl.Static)
        {
            // The foothold shadow object stands in for real-time shadows and is shown only when
            // they are off, while the meshes cast shadows only when they are on; with no
            // N5LightControl both settings keep their previous values.
            footHoldShadow.SetActive(!N5LightControl.Static.IsEnableRTShadow());
            foreach (var renderer in arrayMeshRenerer)
            {
                renderer.shadowCastingMode = N5LightControl.Static.IsEnableRTShadow() ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }
	}

    protected void OnDisable() {
		// Stops both tween systems so a pooled, disabled block carries no motion into its next
		// use.
		LsUtiliTween.RemoveTweenRecursive (gameObject);
		iTween.Stop (graphicRoot);
	}

    protected void Start() {
	}

    protected void OnDestroy() {
	}

	/// <summary>
	/// Converts the contact to local space and tests one axis per listed side: FRONT is the
	/// negative z band, BACK positive z, LEFT negative x, RIGHT positive x. With checkShieldSizeZ
	/// 1.6, a local contact at z = -1.8 counts as a FRONT hit.
	/// </summary>
	private bool CheckHitShield(Vector3 inPoint){
		var point	= transform.InverseTransformPoint (inPoint);
		foreach (var shieldDirection in listShield) {
			if (shieldDirection == ShieldDirection.FRONT && point.z < -checkShieldSizeZ)
				return true;
			if (shieldDirection == ShieldDirection.BACK && point.z > checkShieldSizeZ)
				return true;
			if (shieldDirection == ShieldDirection.LEFT && point.x < -checkShieldSizeX)
				return true;
			if (shieldDirection == ShieldDirection.RIGHT && point.x > checkShieldSizeX)
				return true;
		}
		return false;
	}
	
    protected void OnCollisionEnter(Collision inCollider){
		if (inCollider.contacts.Length < 1)
			return;
		// Stored before the shield test so DEAD_CAMERA_STATE can later aim at whatever hit the
		// block last, even a blocked hit.
		recentCollideObject = inCollider.gameObject;
		N5UnitMyBase    unitBase        = recentCollideObject.GetComponent<N5UnitMyBase>();
		// A shielded hit returns here with no damage even when the throttle suppressed its effect.
		if(listShield.Count > 0 && CheckHitShield(inCollider.contacts[0].point)){
			if(Time.realtimeSinceStartup - prevBlockTime > constBlockSkipTime){
				animatorCache.SetTrigger("block");
				LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX" , SOUND_FX.BLOCK);
				// DamageBlock does not read unitBase, so a collider without N5UnitMyBase still
				// produces the block popup.
				Vector3 pos = recentCollideObject.transform.position + Vector3.up * 15;
				DamageBlock (unitBase , "BLOCK" , pos);
				prevBlockTime = Time.realtimeSinceStartup;
			}
			return;
		}
		// demage
        if (unitBase)
        {
            int demage = unitBase.GetBaseDamage ();
			bool critical	= false;
			bool criticalBuff	= false;

            // Normalized relative velocity of the hit, kept in impactVector as the direction the
            // block is knocked.
            impactVector = inCollider.relativeVelocity.normalized;

            // Special knights use their skill set; any other unit goes straight to the buff
            // critical roll in the else branch.
            if (unitBase.IsSpecialKnight ())
            {
                if (unitBase.HaveSkill(N5UnitMyBase.SkillType.CRITICAL))
                {
                    int nPercentCritical = unitBase.GetSkillValue_1(N5UnitMyBase.SkillType.CRITICAL);
                    int nCriticalDamage = unitBase.GetSkillValue_2(N5UnitMyBase.SkillType.CRITICAL);
                    Vector3 pos = unitBase.transform.position + Vector3.up * 15;

                    Debug.Log("Percent Critical - + " + nPercentCritical);
                    // On success DamageCritical replaces demage with the skill's second value
                    // outright rather than scaling it, and the popup it spawns shows that number,
                    // so the digit display below is skipped.
                    critical 			= DamageCritical(nPercentCritical , nCriticalDamage , ref demage, unitBase , "CRITICAL" , pos);
					if(critical){
						LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX" , SOUND_FX.CRITICAL);
					}
                }

                // Clone, jump-over, stun, transfer and fortress buff trigger only while the knight
                // is in its FIRE state.
                if (unitBase.HaveSkill(N5UnitMyBase.SkillType.CLONE) && unitBase.GetState() == N5UnitMyBase.STATE.FIRE)
                {
                    LsEventListener.Broadcast("EVENT_CLONE_KNIGHT", unitBase);
                }

                if (unitBase.HaveSkill(N5UnitMyBase.SkillType.JUMP_OVER) && unitBase.GetState() == N5UnitMyBase.STATE.FIRE)
                {
                    unitBase.TryJumpOver(this);
                }

                // BOSS, and ORC_RED through the shared value, can never be stunned.
                if (typeMob != Type.BOSS && unitBase.HaveSkill(N5UnitMyBase.SkillType.STUN) && unitBase.GetState() == N5UnitMyBase.STATE.FIRE)
                {
                    int ratio = unitBase.GetSkillValue_1(N5UnitMyBase.SkillType.STUN);
                    // Random.Range with int bounds excludes the maximum, and % 100 maps the roll
                    // to 0..99, so a ratio of 30 passes about 30% of the time.
                    if(Random.Range(0, int.MaxValue) % 100 < ratio) {
                        SetNextState(State.STUN);
                    }
                }

                if (unitBase.HaveSkill(N5UnitMyBase.SkillType.TRANSFER) && unitBase.GetState() == N5UnitMyBase.STATE.FIRE)
                {
                    int ratio = unitBase.GetSkillValue_1(N5UnitMyBase.SkillType.TRANSFER);
                    if (Random.Range(0, int.MaxValue) % 100 < ratio)
                    {
                        // Stopping by name first keeps at most one transfer chain per block
                        // running.
                        StopCoroutine("CoroutineDamageTransfer");
                        StartCoroutine("CoroutineDamageTransfer", unitBase);
                    }
                }

                if (unitBase.HaveSkill(N5UnitMyBase.SkillType.BUFF_FORTRESS) && unitBase.GetState() == N5UnitMyBase.STATE.FIRE)
                {
                    // Example: buffCriticalChance 0.25 rounds to 25, a 25% roll; damage 100 with
                    // nPercentCritical 150 and buffCriticalDamage 1.2 becomes 100 × 150 × 0.01 ×
                    // 1.2 = 180.
                    int nCriticalRatio          = Mathf.RoundToInt(unitBase.buffCriticalChance * 100);
                    int nPercentCritical        = Random.Range(N5Config.Static.criticalDamagePercentMin, N5Config.Static.criticalDamagePercentMax);
                    Vector3 pos                 = transform.position + Vector3.up * 15 + Random.insideUnitSphere * 1;
                    criticalBuff                = Random.Range(0, int.MaxValue) % 100 < nCriticalRatio;
                    if (criticalBuff)
                    {
                        float damageExact       = demage * nPercentCritical * 0.01f * unitBase.buffCriticalDamage;
                        demage                  = Mathf.RoundToInt(damageExact);
                        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.CRITICAL);
                    }
                }
            }
            else
            {
                // Same buff critical roll as the fortress branch, applied to every non-special
                // unit.
                int nCriticalRatio      = Mathf.RoundToInt(unitBase.buffCriticalChance * 100);
                int nPercentCritical    = Random.Range(N5Config.Static.criticalDamagePercentMin, N5Config.Static.criticalDamagePercentMax);
                Vector3 pos             = transform.position + Vector3.up * 15 + Random.insideUnitSphere * 1;
                criticalBuff = Random.Range(0, int.MaxValue) % 100 < nCriticalRatio;
                if (criticalBuff)
                {
                    float damageExact   = demage * nPercentCritical * 0.01f * unitBase.buffCriticalDamage;
                    demage              = Mathf.RoundToInt(damageExact);
                    LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.CRITICAL);
                }
            }

            // Damage runs after every modifier, so the bar and death check see the final value.
            Damage(demage);

            // Uses the first idle digit; when all three are busy no number appears. The height
            // offset is the HP label's world y, and criticalBuff marks the digit as a buff
            // critical.
            if (!critical && inCollider.contacts.Length > 0) {
                foreach (var damageDigit in arrayDamageDigit) {
                    if (!damageDigit.onActive) {
                        damageDigit.PlayTween(demage,
                            transform.position + Vector3.up * textHP.transform.position.y,
                            0.15f,
                            criticalBuff);
                        break;
                    }
                }
            }
		}
	}

	// demage ( 추가 데미지용도를 위한 서브 메소드..)
    private bool DamageCritical(int percentCritical , int criticalDamage , ref int damageTotal , N5UnitMyBase unitBase , string prefabCritical , Vector3 inPosition){
		bool positionCheck = false;
           
		if (Random.Range (0, int.MaxValue) % 100 < percentCritical)
		{
			float 			fPercent	= (criticalDamage);
			damageTotal					= Mathf.RoundToInt (fPercent);

			GameObject 		critical 	= LsObjectPool.Static.Take(prefabCritical);
			
			critical.transform.position = inPosition;
			critical.SetActive (true);
            Vector3         rayPosition = critical.transform.position;
            if (rayPosition.z > 32.5f)
            {
                rayPosition.z = 32.5f;
            }
            critical.transform.position   =  rayPosition; 
            UnityEngine.UI.Text text    = critical.GetComponentInChildren<UnityEngine.UI.Text>();
            if (text)
            {
                text.text               = damageTotal.ToString();
            }
			positionCheck = true;
		}

		return positionCheck;
    }

	/// <summary>
	/// Takes a pooled popup by name, jitters it within a unit sphere so repeated blocks do not
	/// overlap exactly, and clamps z to at most 32.5.
	/// </summary>
	private void DamageBlock(N5UnitMyBase unitBase , string prefabCritical , Vector3 inPosition){

		GameObject 		critical 	= LsObjectPool.Static.Take(prefabCritical);
		critical.transform.position = inPosition + Random.insideUnitSphere;
		critical.SetActive (true);
        Vector3 rayPosition = critical.transform.position;
        if (rayPosition.z > 32.5f)
        {
            rayPosition.z = 32.5f;
        }
        critical.transform.position = rayPosition; 
	}
    private void EVENT_END_OF_DEAD_CAMERA()
    {
        // Requests DEAD; DEAD_CAMERA_STATE keeps waiting until m_State leaves DEAD_CAMERA.
        SetNextState(State.DEAD);
    }
    private void EVENT_CHANGED_RTSHADOW_OPTION(bool rtShadowEnabled)
    {
        // Inactive pooled blocks ignore the change and pick up the current setting in OnEnable
        // instead.
        if (gameObject.activeSelf)
            footHoldShadow.SetActive(!rtShadowEnabled);
    }


    // interface
    public void Damage(int inDamage, DamagedBy inBy = DamagedBy.NORMAL) {
        damagedBy = inBy;
        health				-= inDamage;
		if (health < 1) {
			health = 0;
			textHP.enabled = false;
			SetNextState(typeMob == Type.BOSS ? State.DEAD_CAMERA : State.DEAD);
		}
		if(Time.realtimeSinceStartup - prevDemageTime > constDemageSkipTime){
			TweenScale tween = TweenScale.Begin (graphicRoot , constDemageSkipTime , scaleBackupGraphic);
			// Squashes the graphic to 92.5% and bounces it back to the stored rest scale over 0.1
			// s.
			tween.from = scaleBackupGraphic * 0.925f;
			tween.method = UITweener.Method.BounceOut;
			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX" , SOUND_FX.HIT);
			prevDemageTime = Time.realtimeSinceStartup;
		}
		animatorControl.SetTrigger ("damage");
		textHP.text			= health.ToString ();
		imageHP.fillAmount	= ((float)health / (float)healthBackup);
    }
    /// <summary>
    /// Same idle-digit search as OnCollisionEnter but with a caller-given duration and no critical
    /// styling; the damage transfer uses it to show numbers on neighbours.
    /// </summary>
    public void DisplayDamageDigit(int inDamage, float inTime) {
        foreach (var damageDigit in arrayDamageDigit) {
            if (!damageDigit.onActive) {
                damageDigit.PlayTween(inDamage,
                    transform.position + Vector3.up * textHP.transform.position.y,
                    inTime,
                    false);
                break;
            }
        }
    }

    // damage transfer
    IEnumerator CoroutineDamageTransfer(N5UnitMyBase unitBase)
    {
        int Off_X       = 0; //가로 방향
        int Off_Y       = 0; // 세로 방향

        N5EnemyForce    enemyForce      = N5GameMaster.Static.enemyForce;
        Vector3         toBlock         = transformCache.position - unitBase.transform.position;

        Off_X           = (toBlock.x > 0) ? 1 : -1; // right 
        Off_Y           = (toBlock.z > 0) ? 1 : -1; // up

        // Ties between the axes keep the z step.
        if(Mathf.Abs(toBlock.x) > Mathf.Abs(toBlock.z))
        {
            Off_Y       = 0;
        }
        else
        {
            Off_X       = 0;
        }
        float           damageRatio     = unitBase.GetSkillValue_2(N5UnitMyBase.SkillType.TRANSFER) * 0.01f;
        int             nBaseDamage     = unitBase.GetBaseDamage();
        int             ncheckTileX     = tileX;
        int             ncheckTileZ     = tileZ;
        // This block only hops here; it was already damaged in OnCollisionEnter.
        JumpStun(10);
        yield return new WaitForSeconds(constDemageSkipTime);
        while (true)
        {
            if (unitBase.GetState() != N5UnitMyBase.STATE.FIRE)
                break;
            ncheckTileX  += Off_X;
            ncheckTileZ  += Off_Y;
            // A tile with no monster ends the chain, so gaps in the line stop the transfer.
            N5UnitBlock unitBlockNearly = enemyForce.GetMonster(ncheckTileX, ncheckTileZ);
            if (unitBlockNearly == null)
            {
                break;
            }
            nBaseDamage     = Mathf.CeilToInt(nBaseDamage * damageRatio);
            if (nBaseDamage <= 0)
            {
                break;
            }
            unitBlockNearly.Damage(nBaseDamage);
            unitBlockNearly.DisplayDamageDigit(nBaseDamage, 1.0f);
            unitBlockNearly.JumpStun(10);
            yield return new WaitForSeconds(constDemageSkipTime);
        }

    }

    /// <summary>
    /// healthBackup is left unchanged, so the bar shows inHealth as a fraction of the stored
    /// maximum.
    /// </summary>
    public void SetHealthCurrent(int inHealth){
		health	= inHealth;
		textHP.text					= inHealth.ToString ();
		imageHP.fillAmount			= ((float)inHealth / (float)healthBackup);
	}
	public void SetLevel(int inLevel){
		level = inLevel;
	}
	public int GetLevel(){
		return level;
	}
	
	/// <summary>
	/// Plays only the first child effect whose type matches; later matches are ignored.
	/// </summary>
	public void PlayFx(N5FxControl.Type inType , N5FxControl.delegateFxControlEnd inDelegate = null){
		foreach (var fx in arrayFx) {
			if(fx.typeEffect == inType){
				fx.Play (inDelegate);
				break;
			}
		}
	}

    /// <summary>
    /// Stops only the first child effect whose type matches.
    /// </summary>
    public void StopFx(N5FxControl.Type inType)
    {
        foreach (var fx in arrayFx){
            if (fx.typeEffect == inType)
            {
                fx.Stop();
                break;
            }
        }
    }
	
	/// <summary>
	/// Raises the graphic by inHeight over 0.5 s while shaking it for 0.75 s; OnCompleteJump then
	/// brings it down. The target starts from the current local position, so a jump started mid-air
	/// goes higher, while the return always ends at the stored rest position.
	/// </summary>
	public void Jump (float inHeight){
		Hashtable hash = LsUtiliTween.AddHash_position (null , graphicRoot.transform.localPosition + Vector3.up * inHeight);
		hash = LsUtiliTween.AddHash_islocal (hash , true);
		hash = LsUtiliTween.AddHash_time (hash , 0.5f);
		hash = LsUtiliTween.AddHash_looptype (hash , iTween.LoopType.none);
		hash = LsUtiliTween.AddHash_easetype(hash , iTween.EaseType.easeOutQuad);
		hash = LsUtiliTween.AddHash_oncompleteparams(hash , inHeight);
		hash = LsUtiliTween.AddHash_oncompletetarget (hash , gameObject);
		hash = LsUtiliTween.AddHash_oncomplete (hash , "OnCompleteJump");
		
		iTween.MoveTo (graphicRoot , hash);
		iTween.ShakeRotation (graphicRoot , Vector3.one * 5 , 0.75f);
	}
	
	/// <summary>
	/// Called by iTween through the oncomplete name on this object; it lowers the graphic to
	/// positionGraphicRoot, not to where the jump began.
	/// </summary>
	private void OnCompleteJump(float inHeight){
		Hashtable hash = LsUtiliTween.AddHash_position (null , positionGraphicRoot);
		hash = LsUtiliTween.AddHash_islocal (hash , true);
		hash = LsUtiliTween.AddHash_time (hash , 0.5f);
		hash = LsUtiliTween.AddHash_looptype (hash , iTween.LoopType.none);
		hash = LsUtiliTween.AddHash_easetype(hash , iTween.EaseType.easeInQuad);
		
		iTween.MoveTo (graphicRoot , hash);
	}
	
	/// <summary>
	/// Shorter 0.15 s variant of Jump without the shake, used for stun and transfer hits.
	/// </summary>
	public void JumpStun (float inHeight){
		Hashtable hash = LsUtiliTween.AddHash_position (null , graphicRoot.transform.localPosition + Vector3.up * inHeight);
		hash = LsUtiliTween.AddHash_islocal (hash , true);
		hash = LsUtiliTween.AddHash_time (hash , 0.15f);
		hash = LsUtiliTween.AddHash_looptype (hash , iTween.LoopType.none);
		hash = LsUtiliTween.AddHash_easetype(hash , iTween.EaseType.easeOutQuad);
		hash = LsUtiliTween.AddHash_oncompleteparams(hash , inHeight);
		hash = LsUtiliTween.AddHash_oncompletetarget (hash , gameObject);
		hash = LsUtiliTween.AddHash_oncomplete (hash , "OnCompleteJumpStun");
		
		iTween.MoveTo (graphicRoot , hash);
	}
	
	/// <summary>
	/// Lowers the graphic back to the stored rest position over 0.15 s.
	/// </summary>
	private void OnCompleteJumpStun(float inHeight){
		Hashtable hash = LsUtiliTween.AddHash_position (null , positionGraphicRoot);
		hash = LsUtiliTween.AddHash_islocal (hash , true);
		hash = LsUtiliTween.AddHash_time (hash , 0.15f);
		hash = LsUtiliTween.AddHash_looptype (hash , iTween.LoopType.none);
		hash = LsUtiliTween.AddHash_easetype(hash , iTween.EaseType.easeInQuad);
		
		iTween.MoveTo (graphicRoot , hash);
	}
	
	protected IEnumerator DEAD_CAMERA_STATE(){
        // Passes null when nothing has hit the block yet, alongside the cause recorded by Damage.
        Transform target = this.recentCollideObject == null ? null : this.recentCollideObject.transform;
        LsEventListener.Broadcast ("EVENT_ACTION_DEAD_CAMERA" , target , this.transform , damagedBy);

		while (m_State == State.DEAD_CAMERA) {
			yield return new WaitForEndOfFrame ();
		}
		NextState ();
	}
	
	/// <summary>
	/// Hops, shows a pooled STUN popup with z clamped to at most 32.5 and a P_Stun effect, then
	/// after 1 s starts a ping-pong wobble of ±5 degrees on z that runs until the state changes.
	/// </summary>
	IEnumerator STUN_STATE(){
        JumpStun(10);

        var effect                      = LsObjectPool.Static.Take("STUN");
        effect.transform.position       = transformCache.position + Vector3.up * 15;
        effect.SetActive                (true);
        Vector3 rayPosition             = effect.transform.position;
        if (rayPosition.z > 32.5f)
        {
            rayPosition.z               = 32.5f;
        }
        effect.transform.position = rayPosition; 

        effect                          = LsObjectPool.Static.Take("P_Stun");
        effect.transform.position       = transformCache.position + Vector3.up * 5;
        effect.SetActive(true);

        yield return new WaitForSeconds(1.0f);
        TweenRotation tweenRotation = TweenRotation.Begin(graphicRoot , constDemageSkipTime , Quaternion.Euler(0, 0, 5.0f));
        tweenRotation.style = UITweener.Style.PingPong;
        tweenRotation.from = new Vector3(0, 0, -5);
        while (m_State == State.STUN) {
            yield return new WaitForEndOfFrame ();
        }
        float totalTime = 0.0f;

        while (true) {
			// Eases back toward the rest rotation for about 0.5 s; the assignment after the loop
			// snaps it exactly.
			graphicRoot.transform.localRotation     = Quaternion.Lerp (graphicRoot.transform.localRotation , rotationBackupGraphic , Time.deltaTime * 10);
            totalTime += Time.deltaTime;
            if (totalTime > 0.5f)
                break;
            yield return null;
        }
        // effect now refers to the P_Stun object, and that object is returned to the pool here.
        LsObjectPool.Static.Return(effect);
        graphicRoot.transform.localRotation = rotationBackupGraphic;
        // Destroying the tween component stops the wobble before the state advances.
        Destroy(tweenRotation);
		NextState ();
	}
}

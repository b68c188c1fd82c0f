/*
 * Runs the player's launcher as a state machine whose coroutines (READY, IDLE, AIM, AIM_LOCK,
 * ATTACK, WAIT, RETREAT, STAGE_END, BREAK) each loop while m_State holds their value and then call
 * NextState. Input calls (StartAim, Drag, LockAim, Attack, CancelAim) move the machine from IDLE
 * through aiming to ATTACK. ATTACK builds a volley of pooled knight units from the inventory,
 * applies fortress, speed and critical buffs, and fires them one by one along the guide line's
 * direction. Units report back through the handlers registered in Awake, above all
 * EVENT_UNIT_GROUNDED, which counts arrivals and ends the turn once every fired and cloned unit
 * has landed. Timeouts in WAIT and RETREAT force the turn to end.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections;
using System.Collections.Generic;

public class N5UnitPlayer : N5Unit<N5UnitPlayer.State>
{
    public enum State
    {
        READY, IDLE, AIM, AIM_LOCK, CHARGE_FIRE, ATTACK, RETREAT, WAIT, BREAK, STAGE_END, END
    }

    /// <summary>
    /// Fraction of a 1280-pixel reference height used to shift the aim start point down the screen;
    /// 1280 * 0.15 = 192 pixels.
    /// </summary>
    private const float constDefaultDragOffsetScreen = 0.15f;

    public Transform arrowMark;		// 화살표 기준점
    public Transform retreatPoint;	// 후퇴 위치
    public N5GuideLine guideLine;	// 궤적 시각화는 이제 이걸로 계승

    public LineRenderer lineRenderer;
    public LineRenderer lineRendererOffset;
    public ParticleSystem particleLevelup;

    /// <summary>
    /// Units built for the current volley by ATTACK_STATE; cleared on entering IDLE and in Reset.
    /// </summary>
    public List<N5UnitMyBase> listUnitAll = new List<N5UnitMyBase>();
    /// <summary>
    /// Units already launched this turn; with listUnitClone it sets how many arrivals
    /// EVENT_UNIT_GROUNDED waits for.
    /// </summary>
    public List<N5UnitMyBase> listUnitFired = new List<N5UnitMyBase>();
    /// <summary>
    /// Knights spawned in the field by EVENT_SPAWN_KNIGHT_IN_FIELD that are still walking to
    /// retreatPoint; IDLE_STATE does not clear this list, so such knights carry over between turns.
    /// </summary>
    public List<N5UnitMyBase> listUnitField = new List<N5UnitMyBase>();
    /// <summary>
    /// Clone units made during a volley; they are paused, recalled and counted for arrival the same
    /// way as fired units.
    /// </summary>
    public List<N5UnitMyBase> listUnitClone = new List<N5UnitMyBase>();
    public List<N5UnitCannon> listCannon = new List<N5UnitCannon>();

    List<Vector3> listVelocityTemp = new List<Vector3>();
    List<Vector3> listAngularVTemp = new List<Vector3>();

    MeshRenderer[] arrayMeshRenderer;

    #region Field
    Vector3 clickPosition;					// 드래그 시작점
    Vector3 clickPositionWorld;				// 라인 진행시 시점
    Vector3 clickPositionWorldInput;		// 라인 진행시 시점
    Vector3 currentPosition;				// 드래그 현재점

    Camera cameraMain;
    bool onSkillThunder = false;
    bool onSkillSpearTrap = false;

    int layerMaskGroundTouch;
    RaycastHit hitInfo;
    Vector3 fireDirection = Vector3.zero;

    Vector3 firstArrivedPosition;

    int arrivedCount = 0;

    Animator animControl;

    /// <summary>
    /// True only while IDLE_STATE is running; StartAim refuses input when it is false.
    /// </summary>
    bool IdleInited = false;							// 이건 아이들 상태에서 한번 적을 검사함.
    bool enemyReady = false;
    /// <summary>
    /// Set by EVENT_UNIT_GROUNDED once every fired and cloned unit has landed; WAIT_STATE polls it
    /// and IDLE_STATE resets it.
    /// </summary>
    bool unitArriveAll = false;
    /// <summary>
    /// When true, neither ATTACK_STATE nor WAIT_STATE switches to RETREAT on their own after the
    /// monsters are gone.
    /// </summary>
    bool dontRetreat = false;

    /// <summary>
    /// Summed fire-speed buff as a fraction (20 becomes 0.2). It raises the animator speed and
    /// shortens the delay between shots.
    /// </summary>
    float fireSpeedupSum = 0.0f;						// 이건 버프러 자신이 받은 합산
    /// <summary>
    /// Summed move-speed buff as a fraction, passed to each unit's Fire call.
    /// </summary>
    float moveSpeedupSum = 0.0f;
    #endregion

    /// <summary>
    /// Share of the drag kept for the aim line. It is 1 for short drags and drops toward 0 as the
    /// drag grows past the clamp in AIM_STATE.
    /// </summary>
    float defaultOffsetRatio;

    #region MonoBehaviour
    void Awake()
    {
        base.Awake();

        cameraMain = Camera.main;
        // Bit mask holding only the "ground_touch" layer, so the aim raycasts hit nothing else.
        layerMaskGroundTouch = 1 << LayerMask.NameToLayer("ground_touch");

        // Each event name registered here has a handler method of the same name further down;
        // OnDestroy removes all of them at once.
        LsEventListener.AddListener("EVENT_UNIT_GROUNDED", this);
        LsEventListener.AddListener("EVENT_PRINCESS_SKILL", this);
        LsEventListener.AddListener("EVENT_MONSTER_APPROACH_WARNING", this);
        LsEventListener.AddListener("EVENT_SPAWN_KNIGHT_IN_FIELD", this);
        LsEventListener.AddListener("EVENT_UNIT_RETREAT", this);
        LsEventListener.AddListener("EVENT_NEXT_WAVE", this);
        LsEventListener.AddListener("EVENT_ENABLE_RT_SHADOW", this);
        LsEventListener.AddListener("EVENT_CLONE_KNIGHT", this);

        animControl = GetComponentInChildren<Animator>();

        // Cached once so the shadow setting can be changed later without searching the hierarchy
        // again.
        arrayMeshRenderer = gameObject.GetComponentsInChildren<MeshRenderer>();
    }

    void Start()
    {
        lineRenderer.gameObject.SetActive(false);
        lineRendererOffset.gameObject.SetActive(false);

    }

    void OnEnable()
    {
        // Any state coroutine still running from before the object was disabled is stopped before
        // the machine restarts at READY.
        StopAllCoroutines();
        Goto(State.READY);

        if (N5LightControl.Static)
        {
            foreach (MeshRenderer iter in arrayMeshRenderer)
            {
                // Shadow casting follows the light controller's current setting. The check is
                // skipped entirely when no controller exists.
                iter.shadowCastingMode = N5LightControl.Static.IsEnableRTShadow() == true ? ShadowCastingMode.On : ShadowCastingMode.Off;
            }
        }
    }

    void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }
    #endregion

    private IEnumerator CoroutineAuto()
    {
        yield return null;
    }

    private void SetAutoPlay()
    {
    }

    #region Input
    public bool StartAim(Vector3 inClick)
    {
        // Aiming can only start from a settled IDLE state and not while either princess skill is
        // active.
        if(!IdleInited || onSkillThunder || onSkillSpearTrap)
        {
            return false;
        }

        bool onGround = false;
        // The start point is moved 192 pixels down the screen. If that misses the ground, it steps
        // back up 19.2 pixels per try for up to 10 tries (at -192, -172.8, ... -19.2 pixels).
        // After ten misses, clickPosition ends at the original click and false is returned.
        Vector3 adjustedInClick = inClick - Vector3.up * 1280.0f * constDefaultDragOffsetScreen;
        for (int i = 0; i < 10; ++i)
        {
            onGround = GetWorldFromScreen(adjustedInClick, out clickPositionWorld);
            if(onGround)
            {
                break;
            }
            adjustedInClick += Vector3.up * 1280.0f * constDefaultDragOffsetScreen / 10;
        }
        clickPosition = adjustedInClick;

        if (onGround)
        {
            SetNextState(State.AIM);
            // Drag starts with zero length; AIM_STATE nudges it by one pixel so the direction is
            // never undefined.
            currentPosition = clickPosition;
            return true;
        }

        return false;
    }

    public void CancelAim()
    {
        // Any state other than IDLE is sent back to IDLE, and all three aim visuals are hidden.
        if (m_State != State.IDLE)
        {
            SetNextState(State.IDLE);
            lineRenderer.gameObject.SetActive(false);
            lineRendererOffset.gameObject.SetActive(false);
            guideLine.gameObject.SetActive(false);
        }
    }
    #endregion

    public void StartGame()
    {
        StopAllCoroutines();
        Goto(State.IDLE);
    }

    public void ClearCannon()
    {
        foreach(var iter in listCannon)
        {
            // Cannons go back to the pool rather than being destroyed, so PlaceCannon can reuse
            // them.
            LsObjectPool.Static.Return(iter.gameObject);
        }
        listCannon.Clear();
    }

    public void PlaceCannon()
    {
        ClearCannon();

        List<N5Inven.Cannon> cannonList = N5Inven.Static.GetCannonList();
        foreach(N5Inven.Cannon iter in cannonList)
        {
            // One "Cannon01" object is taken per inventory cannon. Its slot is broadcast before
            // activation so listeners can position it first.
            var obj = LsObjectPool.Static.Take("Cannon01");
            var cannon = obj.GetComponent<N5UnitCannon>();
            cannon.cannonSlot = iter.cannonSlot;
            LsEventListener.Broadcast("EVENT_PLACE_CANNON", cannon.transform, cannon.cannonSlot);
            obj.SetActive(true);

            listCannon.Add(cannon);
        }
    }

    public void HideCannonDamageDigit(bool isHide)
    {
        foreach(var iter in listCannon)
        {
            iter.textBallCount.enabled = !isHide;
        }
    }

    public void Reset()
    {
        // The three lists are copied into a new list first, because EVENT_UNIT_GROUNDED removes
        // field units from listUnitField, and changing a list while looping over it would throw.
        List<N5UnitMyBase> listField = new List<N5UnitMyBase>();
        listField.AddRange(listUnitFired);
        listField.AddRange(listUnitField);
        listField.AddRange(listUnitClone);
        foreach (N5UnitMyBase iter in listField)
        {
            // Each unit goes through the normal landing path, so field knights are still credited
            // to the inventory and every unit is returned or deactivated before the lists are
            // cleared.
            EVENT_UNIT_GROUNDED(iter);
        }

        lineRenderer.gameObject.SetActive(false);
        lineRendererOffset.gameObject.SetActive(false);
        guideLine.gameObject.SetActive(false);

        dontRetreat = false;

        arrivedCount = 0;

        listUnitAll.Clear();
        listUnitField.Clear();
        listUnitFired.Clear();
        listUnitClone.Clear();

        StopAllCoroutines();

        // Rebind returns the animator to its default pose, which also drops any trigger left from
        // the last volley.
        animControl.Rebind();

        SetAutoPlay();
    }

    public void SetDontRetreat(bool isSet)
    {
        dontRetreat = isSet;
    }

    #region Action
    public void LockAim(bool isLock)
    {
        // The two checks need opposite values of isLock, so the second can never undo the first
        // within one call.
        if (m_State == State.AIM)
        {
            if(isLock == true)
                SetNextState(State.AIM_LOCK);
        }
        if (m_State == State.AIM_LOCK)
        {
            if (isLock == false)
                SetNextState(State.AIM);
        }
    }

    public void Drag(Vector3 inPosition)
    {
        currentPosition = inPosition;
    }

    public void Attack()
    {
        // Attacking is only allowed from an aiming state. Any other call is ignored, so a volley
        // cannot start twice.
        if (m_State != State.AIM && m_State != State.AIM_LOCK)
            return;

        SetNextState(State.ATTACK);

        LsEventListener.Broadcast("EVENT_UI_KNIGHT_ANIMATION", "run");
    }
    #endregion

    public bool IsHitGround(Vector3 inScreenPos)
    {
        Ray ray = cameraMain.ScreenPointToRay(inScreenPos);
        // Overwrites the shared hitInfo field, as GetWorldFromScreen also does.
        return Physics.Raycast(ray, out hitInfo, float.MaxValue, layerMaskGroundTouch);
    }

    public void LevelupEffect()
    {
        particleLevelup.gameObject.SetActive(true);
        // Clear before Play restarts the effect from nothing even if an earlier burst is still
        // playing.
        particleLevelup.Clear();
        particleLevelup.Play(true);
    }

    public bool IsThereAddUnitInField()
    {
        return listUnitField.Count > 0;
    }

    public bool CanControlAim()
    {
        return GetState() == State.IDLE;
    }
    #region Function
    /// <summary>
    /// Builds a knight from its table entry. Power depends on the level the inventory holds for
    /// that table ID. The pooled object is returned inactive, and callers activate it.
    /// </summary>
    N5UnitMyBase AddUnitFromTable(int tableId)
    {
        var prefabName = N5Data.Static.GetPrefabFromKnightTable(tableId);
        var color = N5Data.Static.GetColorIDFromKnightTable(tableId);
        var level = N5Inven.Static.GetKnightLevel(tableId);
        var power = N5Data.Static.GetPowerFromKnightTable(tableId, level);            // 무기 강화에 따라 달라진다.

        var obj = LsObjectPool.Static.Take(prefabName);
        var unit = obj.GetComponent<N5UnitMyBase>();
        unit.InitUnit(tableId, power, color);

        return unit;
    }

    /// <summary>
    /// Each fortress unit absorbs up to maxTarget non-"sp" allies: their base damage is added to
    /// its own, and they are removed from listUnitAll and returned to the pool. The sum is then
    /// raised by the skill's percentage. Because the break is checked after the first add, at least
    /// one ally is absorbed whenever any qualify.
    /// </summary>
    void ApplyBuffFortress()
    {
        // 요새가 있는지 동맹군 리스트를 순회하면서 먼저 찾는다.
        List<N5UnitMyBase> listBuffFortress = new List<N5UnitMyBase>();
        List<N5UnitMyBase> listAllAttacker = new List<N5UnitMyBase>();
        foreach (N5UnitMyBase allyUnit in listUnitAll)
        {
            if (allyUnit.HaveSkill(N5UnitMyBase.SkillType.BUFF_FORTRESS))
            {
                listBuffFortress.Add(allyUnit);
            }
        }

        foreach (N5UnitMyBase buffUnit in listBuffFortress)
        {
            int maxTarget = buffUnit.GetSkillValue_1(N5UnitMyBase.SkillType.BUFF_FORTRESS);
            float buffValue = buffUnit.GetSkillValue_2(N5UnitMyBase.SkillType.BUFF_FORTRESS) * 0.01f;      // 0.88, 0.95과 같이 실제 저장되어있으니 이해하기 쉽게 고친다.

            int count = 0;
            int addedDamage = 0;

            // Rebuilt for each fortress unit, because the previous fortress pass may already have
            // removed units from listUnitAll.
            listAllAttacker.Clear();

            addedDamage += buffUnit.GetBaseDamage();

            // 일괄적으로 적용되는 얌체 스킬이 있어서 리스트에 담는 과정을 거침.
            foreach (N5UnitMyBase allyUnit in listUnitAll)
            {
                if(N5Data.Static.IsTypeFromKnightTable("sp", allyUnit.tableId) == false)
                {
                    listAllAttacker.Add(allyUnit);
                }
            }

            foreach (N5UnitMyBase allyUnit in listAllAttacker)
            {
                addedDamage += allyUnit.GetBaseDamage();
                listUnitAll.Remove(allyUnit);
                LsObjectPool.Static.Return(allyUnit.gameObject);

                count++;
                if (count >= maxTarget)
                    break;
            }

            // Example: 110 total damage with a 13 percent buff gives 124.3; adding 0.5 gives
            // 124.8, which rounds to 125.
            int totalDamage = Mathf.RoundToInt(addedDamage * (1.0f + buffValue) + 0.5f);
            buffUnit.SetBaseDamage(totalDamage);
        }
    }

    void ApplyBuffSpeedup()
    {
        // Sums restart at zero on each call, so buffs from an earlier volley do not pile up.
        fireSpeedupSum = 0.0f;
        moveSpeedupSum = 0.0f;

        foreach (N5UnitMyBase allyUnit in listUnitAll)
        {
            if (allyUnit.HaveSkill(N5UnitMyBase.SkillType.BUFF_SPEED) == false)
                continue;

            // A value equal to int.MaxValue is skipped below rather than added.
            int fireSpeedup = allyUnit.GetSkillValue_1(N5UnitMyBase.SkillType.BUFF_SPEED);
            int moveSpeedup = allyUnit.GetSkillValue_2(N5UnitMyBase.SkillType.BUFF_SPEED);

            // 발사 속도 증가 수치는 애니메이션의 속도를 증가시킨다.
            if (fireSpeedup != int.MaxValue)
                fireSpeedupSum += fireSpeedup * 0.01f;

            if (moveSpeedup != int.MaxValue)
                moveSpeedupSum += moveSpeedup * 0.01f;
        }

        if (fireSpeedupSum > 0.0f)
        {
            // Scales the current animator speed. Two buff units with 20 and 30 give a sum of 0.5,
            // taking a speed of 1.0 to 1.5. ATTACK_STATE puts the speed back to 1.0 after the
            // volley.
            animControl.speed += animControl.speed * fireSpeedupSum;
        }
    }

    void ApplyBuffCritical()
    {
        float criticalDamage = 1.0f;
        float criticalChance = N5Config.Static.criticalDamageBasePercent;

        // Every unit first falls back to the base chance and 1.0 damage, so units skipped in the
        // last loop keep plain values.
        foreach (N5UnitMyBase allyUnit in listUnitAll)
        {
            allyUnit.buffCriticalChance = criticalChance;
            allyUnit.buffCriticalDamage = 1.0f;
        }

        foreach (N5UnitMyBase allyUnit in listUnitAll)
        {
            if (allyUnit.HaveSkill(N5UnitMyBase.SkillType.BUFF_CRITICAL) == false)
                continue;

            // Chances from every BUFF_CRITICAL holder add up. Two holders with 10 and 15 add 0.25
            // to the base chance.
            criticalChance += allyUnit.GetSkillValue_1(N5UnitMyBase.SkillType.BUFF_CRITICAL) * 0.01f;
        }

        foreach (N5UnitMyBase allyUnit in listUnitAll)
        {
            if (allyUnit.HaveSkill(N5UnitMyBase.SkillType.BUFF_CRITICAL_DAMAGE) == false)
                continue;

            // Damage multipliers add the same way: one holder with 50 turns 1.0 into 1.5.
            criticalDamage += allyUnit.GetSkillValue_1(N5UnitMyBase.SkillType.BUFF_CRITICAL_DAMAGE) * 0.01f;
        }

        foreach (N5UnitMyBase allyUnit in listUnitAll)
        {
            // Special knights keep the base values unless they carry the fortress skill.
            if(allyUnit.IsSpecialKnight() == true && allyUnit.HaveSkill(N5UnitMyBase.SkillType.BUFF_FORTRESS) == false)
            {
                continue;
            }

            allyUnit.buffCriticalChance = criticalChance;
            allyUnit.buffCriticalDamage = criticalDamage;
        }
    }

    bool GetWorldFromScreen(Vector3 inScreenPos, out Vector3 inWorldPos)
    {
        Ray ray = cameraMain.ScreenPointToRay(inScreenPos);
        bool onGround = Physics.Raycast(ray, out hitInfo, float.MaxValue, layerMaskGroundTouch);

        // Cleared to zero on a miss so the out parameter is always assigned.
        inWorldPos = Vector3.zero;

        if (onGround)
        {
            inWorldPos = hitInfo.point;
            return true;
        }

        return false;
    }

    void CheckAndMoveToNextPosition()
    {
        // The coroutine is started by name, so it can be stopped by name. This keeps only one move
        // running when WAIT and RETREAT both call this method.
        base.StopCoroutine("CoroutineMoveNext");
        base.StartCoroutine("CoroutineMoveNext");
    }

    IEnumerator CoroutineMoveNext()
    {
        // Waits until EVENT_UNIT_GROUNDED has stored firstArrivedPosition.
        while(arrivedCount < 1)
        {
            yield return null;
        }

        Vector3 nextPosition = transformCache.position;

        // Only x changes, so the launcher slides sideways to the first landing spot, kept within
        // -10 to 10.
        nextPosition.x = firstArrivedPosition.x;
        nextPosition.x = Mathf.Clamp(nextPosition.x, -10.0f, 10.0f);

        while (true)
        {
            // Closes about a tenth of the gap per sixtieth of a second (deltaTime * 10). It snaps
            // exactly into place once within 0.001 units (squared distance under 1e-6).
            transformCache.position = Vector3.Lerp(transformCache.position, nextPosition, Time.deltaTime * 10.0f);

            Vector3 delta = transformCache.position - nextPosition;
            if (delta.sqrMagnitude < 0.000001f)
            {
                transformCache.position = nextPosition;
                break;
            }

            yield return null;
        }
    }

    bool IsThereActiveUnit()
    {
        bool isExist = false;

        foreach (N5UnitMyBase iter in listUnitAll)
        {
            if (iter.gameObject.activeSelf)
            {
                isExist = true;
                break;
            }
        }

        // Field knights still walking in count as active even when no volley unit is.
        return isExist || listUnitField.Count > 0;
    }
    #endregion

    #region Event
    /// <summary>
    /// Three cases: a fired or clone unit counts toward the arrival total; a field knight is
    /// credited to the inventory; anything else is only returned to the pool. In every case the
    /// object is then deactivated.
    /// </summary>
    void EVENT_UNIT_GROUNDED(N5UnitMyBase inArrived)
    {
        if (listUnitFired.Contains(inArrived) || listUnitClone.Contains(inArrived))
        {
            // Example: with 5 fired units and 1 clone, the sixth arrival sets unitArriveAll.
            arrivedCount++;

            if(arrivedCount == 1)
            {
                // The first landing sets where CoroutineMoveNext will slide the launcher.
                firstArrivedPosition = inArrived.transform.position;
            }

            // 전체가 도착?
            if (arrivedCount >= listUnitFired.Count + listUnitClone.Count)
            {
                LsEventListener.Broadcast("EVENT_UI_KNIGHT_ANIMATION", "idle");

                unitArriveAll = true;
            }
        }
        else if (listUnitField.Contains(inArrived))
        {
            LsObjectPool.Static.Return(inArrived.gameObject);
            listUnitField.Remove(inArrived);

            // Read before AddUnitInGame, so the flag tells whether the knight was owned before
            // this arrival.
            var knightFirst = !N5Inven.Static.HaveAlreadyKnight(inArrived.GetTableId());
            N5Inven.Static.AddUnitInGame(inArrived.GetTableId());

            LsEventListener.Broadcast("EVENT_SPAWN_KNIGHT_ARRIVE", inArrived.GetTableId(), knightFirst);
        }
        else
        {
            LsObjectPool.Static.Return(inArrived.gameObject);
        }

        // Unity's overloaded bool check, which is false for a destroyed object as well as for
        // null.
        if(inArrived)
            inArrived.gameObject.SetActive(false);

        if (unitArriveAll)
        {
            if (N5GameMaster.gameMode == GameMode.FIELD)
            {
                SetNextState(State.STAGE_END);
            }
            else
            {
                SetNextState(State.IDLE);
            }

            // The units go back to the pool, but the lists themselves are only cleared later, by
            // IDLE_STATE or Reset.
            foreach(var iter in listUnitAll)
            {
                LsObjectPool.Static.Return(iter.gameObject);
            }

            foreach(var iter in listUnitClone)
            {
                LsObjectPool.Static.Return(iter.gameObject);
            }
        }
    }

    public void EVENT_SPAWN_KNIGHT_IN_FIELD(Vector3 inPosition, int tableId)
    {
        int maxLevel = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);

        N5UnitMyBase unit = AddUnitFromTable(tableId);
        unit.gameObject.SetActive(true);

        // The knight is placed at the launcher's arrow height, so it stands on the same plane as
        // fired units.
        inPosition.y = arrowMark.transform.position.y;
        unit.transform.position = inPosition;

        listUnitField.Add(unit);
        // The knight walks toward retreatPoint. Its landing there arrives through
        // EVENT_UNIT_GROUNDED as a field unit.
        unit.Capture(retreatPoint.position);

        N5FxControl.PlayOnce("CFX_GroundSmokeExplosionAlt", inPosition, 5.0f * 1.0f);
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GET_KNIGHT);
    }

    void EVENT_PRINCESS_SKILL(bool enableSkill, N5Spell.Type inSpell)
    {
        if (enableSkill)
        {
            if (inSpell == N5Spell.Type.THUNDER)
            {
                onSkillThunder = true;

                // Thunder forces a recall of a running volley. From IDLE it only blocks aiming
                // through onSkillThunder.
                if (m_State == State.ATTACK || m_State == State.WAIT)
                {
                    SetNextState(State.RETREAT);
                }
            }
            if (inSpell == N5Spell.Type.SPEAR_TRAP)
            {
                onSkillSpearTrap = true;

                // Spear trap freezes every launched and cloned unit. ATTACK, WAIT and RETREAT also
                // stall while the flag is set.
                foreach (var iter in listUnitFired)
                {
                    iter.SetPause(true);
                }

                foreach (var iter in listUnitClone)
                {
                    iter.SetPause(true);
                }
            }
        }
        else
        {
            // Turning the skill off clears both flags and unpauses all units, whichever spell was
            // active.
            onSkillThunder = false;
            onSkillSpearTrap = false;

            foreach (var iter in listUnitFired)
            {
                iter.SetPause(false);
            }

            foreach (var iter in listUnitClone)
            {
                iter.SetPause(false);
            }
        }
    }

    void EVENT_MONSTER_APPROACH_WARNING(bool inEnable)
    {
        if (inEnable)
        {
            animControl.SetTrigger("alert");
        }
    }

    void EVENT_UNIT_RETREAT()
    {
        if (m_State == State.WAIT || m_State == State.ATTACK)
            SetNextState(State.RETREAT);
    }

    void EVENT_NEXT_WAVE(int inWave, bool alreadyFinal)
    {
    }

    void EVENT_ENABLE_RT_SHADOW(bool inEnable)
    {
        if (N5LightControl.Static)
        {
            foreach (MeshRenderer iter in arrayMeshRenderer)
            {
                // Unlike OnEnable, this uses the event's value directly, but it still does nothing
                // when no light controller exists.
                iter.shadowCastingMode = inEnable == true ? ShadowCastingMode.On : ShadowCastingMode.Off;
            }
        }
    }

    void EVENT_CLONE_KNIGHT(N5UnitMyBase inUnit)
    {
        // Started by name with the unit as its argument; the clone starts from that unit's current
        // position.
        StartCoroutine("CoroutineCloneKnight", inUnit);
    }

    IEnumerator CoroutineCloneKnight(N5UnitMyBase inUnit)
    {
        Vector3 clonePosition = inUnit.transform.position;
        N5FxControl.PlayOnce("CFXM_Clone", clonePosition + Vector3.up * 1.0f, 0.5f);

        // The skill's first value is used as the table ID of the knight to create.
        int tableID = inUnit.GetSkillValue_1(N5UnitMyBase.SkillType.CLONE);
        N5UnitMyBase cloneUnit = AddUnitFromTable(tableID);
        cloneUnit.gameObject.SetActive(true);

        // Added before the animation, so the clone already counts toward the arrival total in
        // EVENT_UNIT_GROUNDED.
        listUnitClone.Add(cloneUnit);

        float scaleFirst = 1.75f;
        float time = 0.25f;

        cloneUnit.transform.position = clonePosition;

        Vector3 defaultScale = cloneUnit.transform.localScale;
        // The clone grows to 1.75 times its size over 0.25 s while spinning 1.8 to 2.2 full turns
        // over 0.5 s. It then shrinks back to normal over another 0.25 s, so the spin and both
        // scale steps end together.
        System.Collections.Hashtable tweenOptions = LsUtiliTween.AddHash_scale(null, defaultScale * scaleFirst);
        tweenOptions = LsUtiliTween.AddHash_time(tweenOptions, time);
        tweenOptions = LsUtiliTween.AddHash_easetype(tweenOptions, iTween.EaseType.easeOutCubic);
        iTween.ScaleTo(cloneUnit.gameObject, tweenOptions);
        iTween.RotateAdd(cloneUnit.gameObject, Vector3.up * 360.0f * Random.Range(1.8f, 2.2f), time * 2.0f);

        yield return new WaitForSeconds(time);

        tweenOptions = LsUtiliTween.AddHash_scale(null, defaultScale * 1.0f);
        tweenOptions = LsUtiliTween.AddHash_time(tweenOptions, time);
        tweenOptions = LsUtiliTween.AddHash_easetype(tweenOptions, iTween.EaseType.easeInCubic);
        iTween.ScaleTo(cloneUnit.gameObject, tweenOptions);

        yield return new WaitForSeconds(time);

        // The clone is launched with the Fire overload that takes no aim direction, carrying the
        // current move-speed buff.
        cloneUnit.Fire(moveSpeedupSum);
    }
    #endregion

    #region State
    IEnumerator READY_STATE()
    {
        // Stays here until StartGame or another caller moves the machine on.
        while (m_State == State.READY)
        {
            yield return null;
        }

        NextState();
    }

    IEnumerator IDLE_STATE()
    {
        // Per-turn counters reset on every entry to IDLE, so arrivals from the last turn do not
        // count toward the next one.
        unitArriveAll = false;
        enemyReady = false;
        arrivedCount = 0;

        guideLine.gameObject.SetActive(false);

        IdleInited = true;

        // Fired and clone units were already pooled by EVENT_UNIT_GROUNDED, so only the list
        // references are dropped here; listUnitField is kept.
        listUnitAll.Clear();
        listUnitFired.Clear();
        listUnitClone.Clear();

        LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);

        StartCoroutine("CoroutineAuto");

        while (m_State == State.IDLE)
        {
            // While thunder is active the loop holds here without checking m_State.
            while (onSkillThunder)
            {
                yield return null;
            }

            yield return null;
        }

        // The guide line is only shown on leaving IDLE, which in normal flow means aiming has
        // begun.
        guideLine.gameObject.SetActive(true);
        guideLine.Aiming();

        IdleInited = false;

        NextState();
    }

    IEnumerator AIM_STATE()
    {
        float debugAimAngle = 0.0f;

        LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);

        while (m_State == State.AIM)
        {
            // A one-pixel nudge keeps the drag length and fire direction from being zero.
            if (clickPosition == currentPosition)
                currentPosition = clickPosition + Vector3.up;

            bool onGround = GetWorldFromScreen(currentPosition, out clickPositionWorldInput);
            float dragLength = (currentPosition - clickPosition).magnitude;
            float clampMaxLength = 192.0f;
            
            // Drags up to 211.2 pixels (192 * 1.1) keep the full line. A drag of 384 pixels gives
            // a ratio of 192 / 384 = 0.5, so the split point sits halfway between the two ends.
            if(dragLength > clampMaxLength * 1.1f)
            {
                defaultOffsetRatio = clampMaxLength / dragLength;
            }
            else
            {
                defaultOffsetRatio = 1.0f;
            }

            if (onGround)
            {
                Vector3 cameraRealPosition = clickPositionWorld;
                // Both ends are pulled 10 units along the line toward the camera before drawing.
                Vector3 adjustedNearPosition = clickPositionWorld + (Camera.main.transform.position - clickPositionWorld).normalized * 10.0f;
                Vector3 adjustedFarPosition = clickPositionWorldInput + (Camera.main.transform.position - clickPositionWorldInput).normalized * 10.0f;

                // The main line runs from the split point to the drag end, and the offset line
                // from the split point back to the start, so together they cover the whole
                // segment.
                lineRenderer.SetPosition(0, adjustedNearPosition + (adjustedFarPosition - adjustedNearPosition) * defaultOffsetRatio);
                lineRenderer.SetPosition(1, adjustedFarPosition);
                lineRendererOffset.SetPosition(0, adjustedNearPosition + (adjustedFarPosition - adjustedNearPosition) * defaultOffsetRatio);
                lineRendererOffset.SetPosition(1, adjustedNearPosition);

                if (!lineRenderer.gameObject.activeSelf)
                {
                    lineRenderer.gameObject.SetActive(true);
                    lineRendererOffset.gameObject.SetActive(true);
                }

                fireDirection = clickPositionWorldInput - clickPositionWorld;
                fireDirection = fireDirection.normalized;

                // Signed yaw from world forward. (1,0,1) gives +45 and (-1,0,1) gives -45; a
                // direction with no rightward part counts as negative.
                float degreeOfZ = Vector3.Angle(Vector3.forward, fireDirection);
                float sideDot = Vector3.Dot(fireDirection, Vector3.right);
                if (sideDot <= 0)
                    degreeOfZ = -degreeOfZ;

                // Units fire along the guide line's own direction (GetCurrentAimDirection), not
                // fireDirection.
                guideLine.UpdateAimDirection(degreeOfZ);

                debugAimAngle = degreeOfZ;
            }

            yield return null;
        }

        NextState();
    }

    IEnumerator AIM_LOCK_STATE()
    {
        // Red marks the lock; the colour goes back to white when the state exits.
        lineRenderer.material.color = Color.red;

        LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);

        while (m_State == State.AIM_LOCK)
        {
            yield return null;
        }

        lineRenderer.material.color = Color.white;

        NextState();
    }

    IEnumerator ATTACK_STATE()
    {
        bool runLoop = false;

        animControl.SetTrigger("attack");

        lineRenderer.gameObject.SetActive(false);
        lineRendererOffset.gameObject.SetActive(false);
        guideLine.gameObject.SetActive(false);

        LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.ATTACK);

        if (N5GameMaster.gameMode == GameMode.FIELD)
        {
            LsEventListener.Broadcast("EVENT_PLAYER_FIRED");
        }

        // Field knights still walking in are credited to the inventory at once and pooled, so they
        // are not left behind by the volley.
        if (listUnitField.Count > 0)
        {
            Debug.LogWarning("ATTACK_STATE - unit field count - " + listUnitField.Count);

            foreach (N5UnitMyBase iter in listUnitField)
            {
                Debug.LogWarning(iter.gameObject.activeSelf);

                var knightFirst = !N5Inven.Static.HaveAlreadyKnight(iter.GetTableId());
                N5Inven.Static.AddUnitInGame(iter.GetTableId());
                LsObjectPool.Static.Return(iter.gameObject);

                LsEventListener.Broadcast("EVENT_SPAWN_KNIGHT_ARRIVE", iter.GetTableId(), knightFirst);
            }

            listUnitField.Clear();
        }


        N5EnemyForce enemyForce = N5GameMaster.Static.enemyForce;

        List<N5Inven.Unit> knightList = N5Inven.Static.GetUnitList();

        // Order: "sp" knights first, then by skill type ascending, then by power: weakest first,
        // or strongest first in CHALLENGE mode.
        knightList.Sort((N5Inven.Unit lUnit, N5Inven.Unit rUnit) =>
        {
            bool isLeftSp = N5Data.Static.IsTypeFromKnightTable("sp", lUnit.tableID);
            bool isRightSp = N5Data.Static.IsTypeFromKnightTable("sp", rUnit.tableID);

            if (isLeftSp != isRightSp)
            {
                return isLeftSp == true ? -1 : 1;
            }

            int typeFront = N5Data.Static.GetSkillType(lUnit.tableID);
            int typeBack = N5Data.Static.GetSkillType(rUnit.tableID);

            if (typeFront != typeBack)
                return typeFront < typeBack ? -1 : 1;

            int powerFront = N5Data.Static.GetPowerFromKnightTable(lUnit.tableID);
            int powerBack = N5Data.Static.GetPowerFromKnightTable(rUnit.tableID);

            if (N5GameMaster.gameMode == GameMode.CHALLENGE)
                return powerBack.CompareTo(powerFront);
            else
                return powerFront.CompareTo(powerBack);
        });

        // Only CHALLENGE caps the volley, at quickModeMaxKnight units; otherwise every knight not
        // on the exclude list is built.
        int quickModeQuota = N5GameMaster.gameMode == GameMode.CHALLENGE ? N5GameMaster.Static.quickModeMaxKnight : int.MaxValue;
        foreach (N5Inven.Unit iter in knightList)
        {
            List<int> listExclude = N5Inven.Static.GetUnitIdListExclude();
            if (!listExclude.Contains(iter.tableID))
            {
                if (listUnitAll.Count < quickModeQuota)
                {
                    listUnitAll.Add(AddUnitFromTable(iter.tableID));
                }
            }
        }

        // Fortress goes first because it removes absorbed units from listUnitAll; the speed and
        // critical buffs then see only the units that remain.
        ApplyBuffFortress();
        ApplyBuffSpeedup();
        ApplyBuffCritical();

        float shootingInterval = N5Config.Static.fireDelayDefault;
        // The delay shrinks with fire speed but stays between fireDelayMin and the default. A
        // default of 0.5 with a 0.5 sum gives 0.25, unless the minimum is higher.
        float fireDelayMax = Mathf.Clamp(shootingInterval * (1.0f - fireSpeedupSum), N5Config.Static.fireDelayMin, shootingInterval);

        int shootingIndex = 0;

        while (shootingIndex < listUnitAll.Count)
        {
            N5UnitMyBase nextUnit = listUnitAll[shootingIndex];

            // The volley stops on thunder or a state change to RETREAT. With no monsters left it
            // also stops, but only after at least six units (indices 0 to 5) have fired.
            runLoop = onSkillThunder || m_State == State.RETREAT || (!enemyForce.IsThereAnyMonster() && shootingIndex > 5);
            if (runLoop == true)
                break;

            while (onSkillSpearTrap) yield return null;

            Vector3 currentFireDirection = guideLine.GetCurrentAimDirection();

            nextUnit.gameObject.SetActive(true);
            nextUnit.Fire(currentFireDirection, moveSpeedupSum);
            // The position is set after Fire is called, placing the unit at the arrow mark.
            nextUnit.transform.position = arrowMark.transform.position;

            listUnitFired.Add(nextUnit);

            // No wait follows the last unit.
            if (shootingIndex < listUnitAll.Count - 1)
            {
                float deltaInterval = 0.0f;
                float intervalShotoff = fireDelayMax * 0.01f;
                // Counted in fixed steps. With a 0.25 delay and 0.02 steps, the loop breaks once
                // the total passes 0.2525, on the 13th pass after 12 waits.
                while (true)
                {
                    deltaInterval += Time.fixedDeltaTime;
                    if (deltaInterval - intervalShotoff > fireDelayMax)
                        break;
                    yield return new WaitForFixedUpdate();
                }
            }

            shootingIndex++;
        }

        // The short pause only follows a volley that fired every unit; a break skips it.
        if (!runLoop)
            yield return new WaitForSeconds(0.2f);

        // Removes the fire-speed buff from the animator before the next turn.
        animControl.speed = 1.0f;
        animControl.SetTrigger("idle");

        if (dontRetreat == false)
        {
            // Retreat starts only when allowed and either thunder is active or no monster remains.
            // Otherwise the volley stays out in WAIT.
            if (onSkillThunder == true || !enemyForce.IsThereAnyMonster())
            {
                SetNextState(State.RETREAT);
            }
        }

        // Skipped when RETREAT was already chosen, either above or by an event during the volley.
        if (m_State == State.ATTACK)
        {
            SetNextState(State.WAIT);
        }

        NextState();

        yield return null;
    }

    IEnumerator RETREAT_STATE()
    {
        LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);
        animControl.SetTrigger("Spell_Thunder");

        yield return new WaitForSeconds(0.25f);

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.RECALL);

        for(int i=0; i<listUnitAll.Count; ++i)
        {
            N5UnitMyBase iter = listUnitAll[i];

            // Units already landed or absorbed are inactive and are not recalled.
            if (iter.gameObject.activeSelf)
                iter.Retreat(retreatPoint.position);

        }

        for (int i = 0; i < listUnitClone.Count; ++i)
        {
            N5UnitMyBase iter = listUnitClone[i];

            if (iter.gameObject.activeSelf)
                iter.Retreat(retreatPoint.position);

        }

        yield return new WaitForSeconds(1.0f);

        foreach (N5UnitMyBase iter in listUnitAll)
        {
            // Moves every volley unit to layer 20 once the recall is under way.
            iter.gameObject.layer = 20;
        }

        CheckAndMoveToNextPosition();

        float delayTimer = 0.0f;

        // Ends the turn once nothing is active. After 30 s it forces every remaining unit through
        // the landing path and goes to STAGE_END.
        while (m_State == State.RETREAT)
        {
            while (onSkillSpearTrap) yield return null;

            if (!IsThereActiveUnit())
            {
                if (N5GameMaster.gameMode == GameMode.FIELD)
                {
                    SetNextState(State.STAGE_END);
                }
                else
                {
                    SetNextState(State.IDLE);
                }
            }

            if (delayTimer > 30.0f)
            {
                // Copied into a new list for the same reason as in Reset: the handler changes
                // listUnitField.
                List<N5UnitMyBase> listField = new List<N5UnitMyBase>();
                listField.AddRange(listUnitFired);
                listField.AddRange(listUnitField);
                listField.AddRange(listUnitClone);
                foreach (N5UnitMyBase iter in listField)
                {
                    EVENT_UNIT_GROUNDED(iter);
                }

                listUnitFired.Clear();
                listUnitField.Clear();
                listUnitClone.Clear();

                SetNextState(State.STAGE_END);
            }

            delayTimer += Time.deltaTime;

            yield return null;
        }

        NextState();
    }

    IEnumerator WAIT_STATE()
    {
        bool overTimeInterval = false;
        bool recallTipShown = false;
        float deltaTime = 0.0f;

        CheckAndMoveToNextPosition();

        LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);

        N5EnemyForce enemyForce = N5GameMaster.Static.enemyForce;

        while (m_State == State.WAIT)
        {
            // Both the speed boost and the recall tip fire once per WAIT, after their configured
            // delays.
            if (!overTimeInterval && deltaTime > N5Config.Static.speedIncreaseTime)
            {
                overTimeInterval = true;
                LsEventListener.Broadcast("EVENT_UNIT_SPEEDUP", true);

                for (int i = 0; i < listUnitAll.Count; ++i)
                {
                    N5UnitMyBase iter = listUnitAll[i];
                    iter.IncreaseSpeed(N5Config.Static.speedIncreaseRatio);
                }
            }
            if (!recallTipShown && deltaTime > N5Config.Static.recallTipDisplayTime)
            {
                recallTipShown = true;
                LsEventListener.Broadcast("EVENT_DISPLAY_RECALL_TIP", true);
            }
            deltaTime += Time.deltaTime;

            if (!dontRetreat && !enemyForce.IsThereAnyMonster())
            {
                SetNextState(State.RETREAT);
            }

            // Set by EVENT_UNIT_GROUNDED once every fired and clone unit has landed.
            if (unitArriveAll)
            {
                if (N5GameMaster.gameMode == GameMode.FIELD)
                {
                    SetNextState(State.STAGE_END);
                }
                else
                {
                    SetNextState(State.IDLE);
                }
            }

            // After 120 s every remaining unit is forced through the landing path and the stage
            // ends, so a stuck unit cannot hold the turn forever.
            if (deltaTime > 120.0f)
            {
                List<N5UnitMyBase> listField = new List<N5UnitMyBase>();
                listField.AddRange(listUnitFired);
                listField.AddRange(listUnitField);
                listField.AddRange(listUnitClone);
                foreach (N5UnitMyBase iter in listField)
                {
                    EVENT_UNIT_GROUNDED(iter);
                }

                listUnitFired.Clear();
                listUnitField.Clear();
                listUnitClone.Clear();

                SetNextState(State.STAGE_END);
            }

            while (onSkillSpearTrap) yield return null;

            yield return null;
        }

        // Both off messages are sent on every exit, even if the tip or the speed boost never
        // switched on.
        LsEventListener.Broadcast("EVENT_DISPLAY_RECALL_TIP", false);
        LsEventListener.Broadcast("EVENT_UNIT_SPEEDUP", false);
        NextState();
    }

    IEnumerator STAGE_END_STATE()
    {
        LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);
        LsEventListener.Broadcast("EVENT_ATTACK_STATE_END");

        // STAGE_END only sends its two broadcasts and then moves on to IDLE.
        SetNextState(State.IDLE);
        NextState();

        yield return null;
    }

    IEnumerator BREAK_STATE()
    {
        // Stays here until another caller moves the machine to a new state.
        while (m_State == State.BREAK)
        {
            yield return null;
        }

        NextState();
    }
    #endregion
}

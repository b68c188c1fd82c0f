/*
 * Holds the player's inventory as one instance reached through Static, which is set in Awake. It
 * keeps the princess level and experience, gold, gems, best wave and challenge records inside
 * CSecureVar wrappers, along with the owned knights, their levels and the cannons. Knights sit in
 * an active list and a reserve list, and the active list is capped by a limit that N5Data derives
 * from the princess level. Prices, power, kill rewards and spell costs come from N5Data and
 * N5Config tables combined with the values held here. The getters hand out the live collections,
 * so changes made through them change this inventory.
 */
using System.Collections.Generic;
using PelvovelGuard;
using UnityEngine;

public class N5Inven : MonoBehaviour
{
	// 1) ------------------------------------------------

	// 변처데이터
	private CSecureVar<int> securePrincessLevel = new CSecureVar<int>(1);

	// 변처데이터
	private CSecureVar<long> securePrincessExp = new CSecureVar<long>(0);
	
	// 변처데이터
	private CSecureVar<long> secureGold = new CSecureVar<long>(0);
	public long goldDefault = 0;

	// 변처데이터
	private CSecureVar<int> secureGem = new CSecureVar<int>(0);
	public int gemDefault = 0;

	// 변처데이터
	private CSecureVar<int> secureMaxWave = new CSecureVar<int>(1);

	// 써든루틴
	private CSecureVar<int> secureChallengeRecent1 = new CSecureVar<int>(1);
	private CSecureVar<int> secureChallengeRecent2 = new CSecureVar<int>(1);
	private CSecureVar<int> secureChallengeRecent3 = new CSecureVar<int>(1);
	private CSecureVar<int> secureChallengeRecent4 = new CSecureVar<int>(1);
	private CSecureVar<int> secureChallengeRecent5 = new CSecureVar<int>(1);

	public int haveUnitDefault = 1;

	/// <summary>
	/// Each property below passes straight through to its CSecureVar field with Get and Set, with
	/// no checks or clamping added here.
	/// </summary>
	public int princessLevel
	{
		get { return securePrincessLevel.Get(); }
		set { securePrincessLevel.Set(value); }
	}

	public long princessExp
	{
		get { return securePrincessExp.Get(); }
		set { securePrincessExp.Set(value); }
	}

	public long haveGold
	{
		get { return secureGold.Get(); }
		set { secureGold.Set(value); }
	}

	public int haveGem
	{
		get { return secureGem.Get(); }
		set { secureGem.Set(value); }
	}

	public int waveRecent
	{
		get { return secureMaxWave.Get(); }
		set { secureMaxWave.Set(value); }
	}

	public int challengeRecent1
	{
		get { return secureChallengeRecent1.Get(); }
		set { secureChallengeRecent1.Set(value); }
	}

	public int challengeRecent2
	{
		get { return secureChallengeRecent2.Get(); }
		set { secureChallengeRecent2.Set(value); }
	}

	public int challengeRecent3
	{
		get { return secureChallengeRecent3.Get(); }
		set { secureChallengeRecent3.Set(value); }
	}

	public int challengeRecent4
	{
		get { return secureChallengeRecent4.Get(); }
		set { secureChallengeRecent4.Set(value); }
	}

	public int challengeRecent5
	{
		get { return secureChallengeRecent5.Get(); }
		set { secureChallengeRecent5.Set(value); }
	}

	// 1) ------------------------------------------------

	// 2) ------------------------------------------------

	static public N5Inven Static = null;

	//====== Data from InventoryManager ====================================

	// 리스트
	private List<N5Inven.Unit> listUnit = new List<N5Inven.Unit>();

	// 리스트
	private List<N5Inven.Unit> listUnitReserve = new List<N5Inven.Unit>();

	// 리스트
	private List<int> listUnitIdHad = new List<int>();	// 갖고 있는 토큰

	// 리스트
	private List<int> listUnitExclude = new List<int>();	// 스킬 발동중 비활성

	// 딕셔너리
	private Dictionary<int, int> dicUnitLevel = new Dictionary<int, int>();

	// 리스트
	private List<N5Inven.Cannon> listCannon = new List<N5Inven.Cannon>();

	// 써든루틴
	public void Reset()
	{
	}

	/// <summary>
	/// The currency depends on the princess level: at or above the knight's required level the gold
	/// price is checked, and below it the gem price is checked. For example, a required level of 5
	/// at princess level 3 compares haveGem with the gem price. Nothing is spent here.
	/// </summary>
	public bool CanBuy(int kinghtId)
	{
		if (Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2(kinghtId))
		{
			return haveGold >= N5Data.Static.GetPriceGoldFromKnightTable(kinghtId);
		}
		else
		{
			return haveGem >= N5Data.Static.GetPriceGemFromKnightTable(kinghtId);
		}
	}

	/// <summary>
	/// Replaces the whole active list with the single default knight and leaves the reserve list
	/// untouched. The default id is added to the owned ids only if it is missing.
	/// </summary>
	public void AddUnitDefault()
	{
		listUnit.Clear();
		listUnit.Add(new N5Inven.Unit(N5Config.Static.defaultKnightId));
		if (listUnitIdHad.Contains(N5Config.Static.defaultKnightId) == false)
		{
			listUnitIdHad.Add(N5Config.Static.defaultKnightId);
		}
	}

	/// <summary>
	/// A new knight goes to the active list while the count of non-"sp" active knights is below the
	/// level's limit, and to the reserve otherwise. For example, with a limit of 4 and 4 counted
	/// knights, the new one is reserved. "sp" units never add to that count.
	/// </summary>
	public void AddUnitInGame(int tableId)
	{
		int invenKnight = GetHaveKnightActive();
		int invenMaxLevel = N5Data.Static.GetMaxKnightLevelTable(Static.princessLevel);

		if (invenKnight < invenMaxLevel)
		{
			listUnit.Add(new N5Inven.Unit(tableId));
		}
		else
		{
			listUnitReserve.Add(new N5Inven.Unit(tableId));
		}

		if (listUnitIdHad.Contains(tableId) == false)
		{
			listUnitIdHad.Add(tableId);
		}
	}

	/// <summary>
	/// Unlike AddUnitInGame, this ignores the limit and always appends to the active list.
	/// RecalculateKnightInven only moves units from reserve to active, never back, so an active
	/// list pushed past the limit stays that way.
	/// </summary>
	public void AddUnitDirect(int tableId)
	{
		listUnit.Add(new N5Inven.Unit(tableId));

		if (listUnitIdHad.Contains(tableId) == false)
		{
			listUnitIdHad.Add(tableId);
		}
	}

	/// <summary>
	/// Always appends to the reserve list, whatever room the active list has.
	/// </summary>
	public void AddUnitReserveDirect(int tableId)
	{
		listUnitReserve.Add(new N5Inven.Unit(tableId));

		if (listUnitIdHad.Contains(tableId) == false)
		{
			listUnitIdHad.Add(tableId);
		}
	}

	/// <summary>
	/// Both lists are first sorted by base power in ascending order, so the last reserve entry is
	/// the strongest. That entry is moved to the active list repeatedly until the gap between the
	/// limit and the counted active knights is filled or the reserve is empty. For example, a limit
	/// of 5 with 3 counted knights moves the two strongest reserve knights. The gap is computed
	/// once before the loop. Both lists are sorted again afterwards, because the moved units were
	/// appended to the end of the active list.
	/// </summary>
	public void RecalculateKnightInven()
	{
		int haveKnight = GetHaveKnightActive();
		int playableKnight = N5Data.Static.GetMaxKnightLevelTable(Static.princessLevel);

		// 리스트 정렬
		listUnit.Sort(delegate (N5Inven.Unit leftUnit, N5Inven.Unit rightUnit) {
			return N5Data.Static.GetPowerFromKnightTable(leftUnit.tableID).CompareTo(N5Data.Static.GetPowerFromKnightTable(rightUnit.tableID)); });

		listUnitReserve.Sort(delegate (N5Inven.Unit leftUnit, N5Inven.Unit rightUnit) {
			return N5Data.Static.GetPowerFromKnightTable(leftUnit.tableID).CompareTo(N5Data.Static.GetPowerFromKnightTable(rightUnit.tableID)); });

		if (playableKnight > haveKnight)
		{
			if (listUnitReserve.Count > 0)
			{
				for (int i = 0; i < (playableKnight - haveKnight); i++)
				{
					if (listUnitReserve.Count > 0)
					{
						N5Inven.Unit unit = listUnitReserve[listUnitReserve.Count-1];
						listUnit.Add(unit);
						listUnitReserve.Remove(unit);
					}
				}
			}
		}
		
		// 리스트 정렬
		listUnit.Sort(delegate (N5Inven.Unit leftUnit, N5Inven.Unit rightUnit) { 
			return N5Data.Static.GetPowerFromKnightTable(leftUnit.tableID).CompareTo(N5Data.Static.GetPowerFromKnightTable(rightUnit.tableID)); });

		listUnitReserve.Sort(delegate (N5Inven.Unit leftUnit, N5Inven.Unit rightUnit) { 
			return N5Data.Static.GetPowerFromKnightTable(leftUnit.tableID).CompareTo(N5Data.Static.GetPowerFromKnightTable(rightUnit.tableID)); });
	}

	/// <summary>
	/// Returns the live list, not a copy. The other getters below behave the same way.
	/// </summary>
	public List<N5Inven.Unit> GetUnitList()
	{
		return listUnit;
	}

	public List<int> GetUnitIdListHad()
	{
		return listUnitIdHad;
	}

	public List<int> GetUnitIdListExclude()
	{
		return listUnitExclude;
	}

	public List<N5Inven.Unit> GetUnitListReserve()
	{
		return listUnitReserve;
	}

	public Dictionary<int, int> GetUnitLevelDictionary()
	{
		return dicUnitLevel;
	}

	public List<N5Inven.Cannon> GetCannonList()
	{
		return listCannon;
	}

	/// <summary>
	/// Linear search that returns the first cannon with this slot, or null when none matches.
	/// AddDefaultCannon keeps slots unique.
	/// </summary>
	public Cannon GetCannonFromSlot(int inSlot)
	{
		Cannon cannon = null;
		foreach (var val in listCannon)
		{
			if (val.cannonSlot == inSlot)
			{
				cannon = val;
				break;
			}
		}

		return cannon;
	}

	/// <summary>
	/// Returns early if the slot already has a cannon. Otherwise it creates the cannon and gives it
	/// one level-0 ball. AddCannonball must run after the Add, because it finds the cannon through
	/// GetCannonFromSlot.
	/// </summary>
	public void AddDefaultCannon(int inSlot)
	{
		List<Cannon> listCannon = GetCannonList();
		foreach (var val in listCannon)
		{
			if (val.cannonSlot == inSlot)
			{
				return;
			}
		}

		Cannon cannon = new Cannon(inSlot);
		listCannon.Add(cannon);
		AddCannonball(inSlot);
	}

	/// <summary>
	/// Returns null and adds nothing when the slot has no cannon. A new ball always starts at level
	/// 0.
	/// </summary>
	public CannonBall AddCannonball(int inSlot)
	{
		CannonBall cannonBall = null;
		Cannon cannon = GetCannonFromSlot(inSlot);
		if (cannon != null)
		{
			List<CannonBall> listBall = cannon.GetBallList();
			cannonBall = new CannonBall(0);
			listBall.Add(cannonBall);
		}

		return cannonBall;
	}

	//====== Inventory in game ====================================

	public int GetKnightLevel(int unitId)
    {
        // A knight with no stored level reports 0.
        int invenLevel = 0;
	    if (dicUnitLevel.ContainsKey(unitId))
	    {
            invenLevel = dicUnitLevel[unitId];
	    }

	    return invenLevel;
    }

	/// <summary>
	/// Inserts a new entry or overwrites the existing one, with no check against the upgrade
	/// maximum.
	/// </summary>
	public void SetKnightLevel(int unitId, int unitLevel)
	{
		if (dicUnitLevel.ContainsKey(unitId))
	    {
            dicUnitLevel[unitId] = unitLevel;
	    }
        else
	    {
            dicUnitLevel.Add(unitId, unitLevel);
        }
	}

	/// <summary>
	/// The knight's upgrade id selects a maximum from N5Data, and the knight can upgrade while its
	/// stored level is below that maximum. A knight that was never levelled counts as level 0.
	/// </summary>
	public bool CanUpgrade(int knightId)
	{
		int upgradeId = N5Data.Static.GetUpgradeFromKnightTable(knightId);
		int upgradeMax = N5Data.Static.GetUpgradeMax(upgradeId);

		int knightLevel = GetKnightLevel(knightId);
		
		return upgradeMax > knightLevel;
	}

	public bool HaveAlreadyKnight(int knightId)
    {
        return listUnitIdHad.Contains(knightId);
    }

	/// <summary>
	/// Sums level-adjusted power over the active list only, skipping any knight whose table id is
	/// in the exclude list. Reserve knights add nothing, and duplicate units each add their own
	/// power.
	/// </summary>
	public int GetAttackPower()
	{
        int attackPower = 0;
        foreach (N5Inven.Unit unit in listUnit)
        {
            if (listUnitExclude.Contains(unit.tableID))
            {
                continue;
            }

            int unitLevel = N5Inven.Static.GetKnightLevel(unit.tableID);
            int unitPower = N5Data.Static.GetPowerFromKnightTable(unit.tableID, unitLevel);
            attackPower += unitPower;
        }

        return attackPower;
	}

	/// <summary>
	/// In challenge mode the wave argument is replaced by a third of the wave N5Data gives for
	/// levelOfMob, using integer division with a minimum of 1. For example, a wave of 7 becomes 2.
	/// The base point is then multiplied by the wave and by the mob type's factor: 1 for a mob, 1.8
	/// for a leader, 2.2 for a boss and 4 for a gold mob, then rounded. For example, a base of 10
	/// at wave 3 for a boss gives 66. Any other type yields 0.
	/// </summary>
	public int GetKillPoint(int levelOfMob, N5UnitBlock.Type typeOfMob, int inStage, int inWave)
	{
		float killPoint = 0;

        // 챌린지 모드
		if (N5GameMaster.gameMode == GameMode.CHALLENGE)
		{
			inWave = N5Data.Static.GetWaveFromStage(levelOfMob) / 3;

			if(inWave < 1)
			{
				inWave = 1;
			}
		}
		
		if (typeOfMob == N5UnitBlock.Type.MOB)
		{
			killPoint = N5Config.Static.baseKillPoint * inWave;
		}

		if (typeOfMob == N5UnitBlock.Type.LEADER)
		{
			killPoint = N5Config.Static.baseKillPoint * inWave * 1.8f;
		}

		if (typeOfMob == N5UnitBlock.Type.BOSS)
		{
			killPoint = N5Config.Static.baseKillPoint * inWave * 2.2f;
		}

		if (typeOfMob == N5UnitBlock.Type.GOLD)
		{
			killPoint = N5Config.Static.baseKillPoint * inWave * 4f;
		}

		return Mathf.RoundToInt(killPoint);
	}

	/// <summary>
	/// Thunder and spear-trap costs scale with the princess level through the level table, while
	/// the heal cost is a fixed config value.
	/// </summary>
	public int GetSpellCostThunder()
	{
		return N5Data.Static.GetCostFromLevelTable_Skill1(N5Inven.Static.princessLevel);
	}

	public int GetSpellCostSpearTrap()
	{
		return N5Data.Static.GetCostFromLevelTable_Skill2(N5Inven.Static.princessLevel);
	}

	public int GetSpellCostHeal()
	{
		return N5Config.Static.spellCostGoldHeal;
	}

	public int GetWatchAdReward(int inLevel)
	{
		return N5Data.Static.GetAdRewardLevelTable(inLevel);
	}

    /// <summary>
    /// Counts non-"sp" units across both the active and reserve lists. GetHaveKnightActive counts
    /// only the active list, and that count is the one compared against the level limit.
    /// </summary>
    public int GetHaveKnight()
    {
        int knightCount = 0;
        foreach (N5Inven.Unit unit in listUnit)
        {
			if (false == N5Data.Static.IsTypeFromKnightTable("sp", unit.tableID))
			{
				knightCount++;
			}
        }

        foreach (N5Inven.Unit unit in listUnitReserve)
        {
			if (false == N5Data.Static.IsTypeFromKnightTable("sp", unit.tableID))
			{
				knightCount++;
			}
        }

		return knightCount;
    }

	public int GetHaveKnightActive()
    {
        int knightCount = 0;
        foreach (N5Inven.Unit unit in listUnit)
        {
			if (false == N5Data.Static.IsTypeFromKnightTable("sp", unit.tableID))
			{
				knightCount++;
			}
        }

		return knightCount;
    }

	//====== Inventory in game ====================================

	public class Unit
	{
		/// <summary>
		/// A unit wraps only a knight table id. Two units with the same id are separate entries, so
		/// the unit lists can hold duplicates while listUnitIdHad keeps each id once.
		/// </summary>
		private CSecureVar<int> secureTableID = new CSecureVar<int>();

		public Unit(int inTableId)
		{
			tableID = inTableId;
		}

		public int tableID
		{
			get { return secureTableID.Get(); }
			set { secureTableID.Set(value); }
		}
	}

	public class Cannon
	{
		/// <summary>
		/// A cannon is identified by its slot and owns its ball list, which GetBallList returns
		/// live.
		/// </summary>
		private CSecureVar<int> secureSlot = new CSecureVar<int>();
		private List<CannonBall> listCannonBall = new List<CannonBall>();

		public Cannon(int inSlot)
		{
			cannonSlot = inSlot;
		}
		
		public int cannonSlot
		{
			get { return secureSlot.Get(); }
			set { secureSlot.Set(value); }
		}

		public List<CannonBall> GetBallList()
		{
			return listCannonBall;
		}
	}

	public class CannonBall
	{
		private CSecureVar<int> secureLevelBall = new CSecureVar<int>();

		public CannonBall(int inLevel)
		{
			level = inLevel;
		}

		public int level
		{
			get { return secureLevelBall.Get(); }
			set { secureLevelBall.Set(value); }
		}
	}

	void Awake() 
	{
		// Static is set in Awake, so other objects can rely on it from Start onward. Another
		// object's Awake may run before this one.
		Static = this;
	}
	
	void OnDestroy() 
	{      
	}

	// level the exp has reached (princessLevel may lag behind during the level-up show)
	public int princessLevelReal
	{
		// Climbs from level 1 while the experience reaches the current level's threshold and the
		// next table entry is not negative, which marks the table's end. For example, with
		// thresholds of 100 for level 1 and 250 for level 2, an experience of 120 passes the first
		// check, fails the second, and gives level 2.
		get
		{
			int level = 1;
			while (princessExp >= N5Data.Static.GetExpFromLevelTable(level) && N5Data.Static.GetExpFromLevelTable(level + 1) >= 0)
				level++;
			return level;
		}
	}
}

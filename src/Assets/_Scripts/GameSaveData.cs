/*
 * Converts game progress between strings and stored preferences, in two layouts. DataToString and
 * StringToData build and read one string: its first "@T#" section holds princess stats and unit
 * lists, and tagged later sections hold unit levels and cannons. SaveGameRecent with
 * LoadGameRecent, and SaveToPlayerPrefs with LoadFromPlayerPrefs, spread the same N5Inven.Static
 * state over many keys. This class's own counters travel as one "@#"-joined record, and the last
 * ad time has a key of its own. StringToData ends by writing its result back through both save
 * methods and broadcasting a UI refresh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

public class GameSaveData
{
	// "@#"
	const string	seperator = "@#";
	// "@@"
	const string	seperatorSub = "@@";
	/// <summary>
	/// Splits a DataToString string into sections: the untagged main section first, then optional
	/// tagged sections for unit levels and cannons.
	/// </summary>
	const string	seperatorTop = "@T#";

	/// <summary>
	/// Preference key under which ToStringForSave's record is stored; SetString adds its own suffix
	/// to it.
	/// </summary>
	public const string	saveFileName = "N05_savedata";
	/// <summary>
	/// Becomes true once FromString has parsed a stored record, even a partial one.
	/// </summary>
	public bool			dataInited;

	// original attribute
	public int		maxWave;
	public int		playTime;
	public int		doneReview;
	public int		prevReviewPopup;
	public int		language;
	public int		doneTip;
	public DateTime	saveTime;
	public int		clearWaveTimes;
	public int		prevSharePopup;

	public int		tipSkillDisplay2;
	public int		tipSkillDisplay3;
	public int		tipSkillDisplay1;
	public int		tipKnightManageDisplay;
	public int		guideKnightManageRemoveDisplay;
	public int		guideUseMethoDisplay;
	public int		guideUseKnightManageDisplay;
	public int		guideUseSpearDisplay;
	public int		guideKnightUpgrade;
	public int		guideKnightManageCannon;
	public int		guideKnightManageCannonPurchase;
	public int		guideKnightManageCannonUpgrade;

	/// <summary>
	/// Kept only in memory; SaveADDisplayTime and LoadAdDisplayTime move it to and from its own
	/// preference key.
	/// </summary>
	DateTime		lastAdDisplay;

	public GameSaveData()
	{
	}
	
	/// <summary>
	/// Builds exactly 20 "@#"-joined fields in the order FromString reads them back by position, so
	/// a new field must be appended at the end of both. The sixth field is the current clock time
	/// at the moment of saving rather than the saveTime field.
	/// </summary>
	string ToStringForSave()
	{
		string	str = string.Empty;

		str += maxWave.ToString(); 			str += seperator;
		str += playTime.ToString(); 		str += seperator;
		str += doneReview.ToString(); 		str += seperator;
		str += prevReviewPopup.ToString();	str += seperator;
		str += doneTip.ToString(); 			str += seperator;
		str += DateTime.Now.ToString(CultureInfo.InvariantCulture); 	str += seperator;
		str += clearWaveTimes.ToString();	str += seperator;
		str += prevSharePopup.ToString(); 	str += seperator;

		str += tipSkillDisplay2.ToString(); 		str += seperator;
		str += tipSkillDisplay3.ToString(); 		str += seperator;
		str += tipSkillDisplay1.ToString(); 		str += seperator;
		str += tipKnightManageDisplay.ToString();	str += seperator;
		str += guideKnightManageRemoveDisplay.ToString(); 	str += seperator;
		str += guideUseMethoDisplay.ToString(); 		str += seperator;
		str += guideUseKnightManageDisplay.ToString(); 	str += seperator;
		str += guideUseSpearDisplay.ToString();			str += seperator;
		str += guideKnightUpgrade.ToString();			str += seperator;
		str += guideKnightManageCannon.ToString();		str += seperator;

		str += guideKnightManageCannonPurchase.ToString();	str += seperator;
		str += guideKnightManageCannonUpgrade.ToString();


		return str;
	}

	/// <summary>
	/// Assigns fields by position and only while tokens remain, so an older record with fewer
	/// fields leaves the later fields at their current values. A non-numeric token makes int.Parse
	/// throw, and the exception is not caught here.
	/// </summary>
	void FromString(string inStringData)
	{
		string[] dArr = Regex.Split(inStringData, seperator);

		int	ci = 0;

		if(dArr.Length >= 1)
			maxWave = int.Parse(dArr[ci++]);
		if(dArr.Length >= 2)
			playTime = int.Parse(dArr[ci++]);
		if(dArr.Length >= 3)
			doneReview = int.Parse(dArr[ci++]);
		if(dArr.Length >= 4)
			prevReviewPopup = int.Parse(dArr[ci++]);
		if(dArr.Length >= 5)
			doneTip = int.Parse(dArr[ci++]);
		if(dArr.Length >= 6)
			saveTime = DateTime.Parse(dArr[ci++], CultureInfo.InvariantCulture);
		if(dArr.Length >= 7)
			clearWaveTimes = int.Parse(dArr[ci++]);
		if(dArr.Length >= 8)
			prevSharePopup = int.Parse(dArr[ci++]);
		if(dArr.Length >= 9)
			tipSkillDisplay2 = int.Parse(dArr[ci++]);
		if(dArr.Length >= 10)
			tipSkillDisplay3 = int.Parse(dArr[ci++]);
		if(dArr.Length >= 11)
			tipSkillDisplay1 = int.Parse(dArr[ci++]);
		if(dArr.Length >= 12)
			tipKnightManageDisplay = int.Parse(dArr[ci++]);

		if(dArr.Length >= 13)
			guideKnightManageRemoveDisplay = int.Parse(dArr[ci++]);
		if(dArr.Length >= 14)
			guideUseMethoDisplay = int.Parse(dArr[ci++]);
		if(dArr.Length >= 15)
			guideUseKnightManageDisplay = int.Parse(dArr[ci++]);
		if(dArr.Length >= 16)
			guideUseSpearDisplay = int.Parse(dArr[ci++]);

		if(dArr.Length >= 17)
			guideKnightUpgrade = int.Parse(dArr[ci++]);
		if(dArr.Length >= 18)
			guideKnightManageCannon = int.Parse(dArr[ci++]);
		if(dArr.Length >= 19)
			guideKnightManageCannonPurchase = int.Parse(dArr[ci++]);
		if(dArr.Length >= 20)
			guideKnightManageCannonUpgrade = int.Parse(dArr[ci++]);

		dataInited = true;
	}

	const string	constBackupTagKnightUpgrade = "_TAG_KNIGHT_UPGRADE";
	const string	constBackupTagCannon = "_TAG_CANNON";

	bool IsBackupTagKnightUpgrade(string tokenTop)
	{
		string[] dArr = Regex.Split(tokenTop, seperator);

		// 테그가 있는 버전은
		// 레벨 정보가 하나만 있어도 된다, 2개 이상이면 KnighUpgrade
		if( (dArr.Length > 0 && dArr[0] == constBackupTagKnightUpgrade) || 
			(dArr.Length > 0 && dArr[0].Length > 1 && !dArr[0].Contains("_TAG")))
			return true;

		return false;
	}

	/// <summary>
	/// Only an explicit cannon tag qualifies; cannon sections have no untagged form.
	/// </summary>
	bool IsBackupTagCannon(string tokenTop)
	{
		string[] dArr = Regex.Split(tokenTop, seperator);

		// 캐논 정보는 캐논별 정보가 tagCannon 이후에 별도 복수개로 들어가야함
		if(dArr.Length > 0 && dArr[0] == constBackupTagCannon)
			return true;

		return false;
	}

	// 테그 정보를 삭제한 토큰을 만든다
	string RemoveBackupTagToekn(string tokenPrev)
	{
		string		tokenReturn = string.Empty;
		string[]	dArr = Regex.Split(tokenPrev, seperator);
		
		int		cnt = 0;
		foreach(string token in dArr)
		{
			if(!token.Contains("_TAG"))
			{
				tokenReturn += token;
				if(cnt < dArr.Length-1)
					tokenReturn += seperator;
			}
			cnt++;
		}


		return tokenReturn;
	}	

	// 데이터 스트링으로 읽어들이기
	public bool StringToData(string inDataString)
	{
		// Returns false without touching any state for null input or a main section with fewer
		// than three fields. Later failures return false after earlier fields have already been
		// assigned to N5Inven.Static.
		if(inDataString == null)
		{
			return false;
		}
		string[] tArr = Regex.Split(inDataString, seperatorTop);
		if(tArr.Length < 1)
		{
			return false;
		}
		// Only the first section is read here; tArr is read again further down for the tagged
		// sections.
		inDataString = tArr[0];

		string[] dArr = Regex.Split(inDataString, seperator);
		if(dArr.Length < 3)
		{
			return false;
		}

		int cnt = 0;
		if(dArr.Length >= 1)
			N5Inven.Static.princessLevel = int.Parse(dArr[cnt++]);
		if(dArr.Length >= 2)
			N5Inven.Static.princessExp = long.Parse(dArr[cnt++]);
		if(dArr.Length >= 3)
			N5Inven.Static.haveGold = long.Parse(dArr[cnt++]);
		if(dArr.Length >= 4)
			N5Inven.Static.haveGem = int.Parse(dArr[cnt++]);
		if(dArr.Length >= 5)
			N5Inven.Static.waveRecent = int.Parse(dArr[cnt++]);

		// These are the live lists held by N5Inven.Static, so clearing or filling them changes the
		// game state directly.
		List<N5Inven.Unit>	unitList = N5Inven.Static.GetUnitList();
		List<N5Inven.Unit>	unitListPref = N5Inven.Static.GetUnitListReserve();

		{
			if(dArr.Length >= 6)
			{
				string	unitListToken = dArr[cnt++];
				string[]	unitIdArr = Regex.Split(unitListToken, seperatorSub);

				// Regex.Split returns at least one element, so this test always passes and the
				// unit list is always cleared before refilling.
				if(unitIdArr.Length > 0)
				{
					unitList.Clear();
					foreach(string unitIdString in unitIdArr)
					{
						// an empty list is written as an empty token
						if(unitIdString.Length == 0)
							continue;
						try 
						{                                  
							int	id = int.Parse(unitIdString);
							// Ids of zero or less are skipped rather than added.
							if(id > 0)
							{
								N5Inven.Static.AddUnitDirect(id);
							}
						}
						catch(Exception)
						{
							return false;
						}
					}
				}
			}
		}

		{
			// The reserve list is cleared even when the string has no seventh field, so a short
			// string leaves the reserve empty.
			unitListPref.Clear();
			
			if(dArr.Length >= 7)
			{
				string	unitListToken = dArr[cnt++];
				string[]	unitIdArr = Regex.Split(unitListToken, seperatorSub);
				// Nothing is added when the first reserve token has fewer than two characters.
				// That covers the empty token DataToString writes for an empty reserve, and also a
				// list whose first id is a single digit.
				if(unitIdArr.Length > 0  && unitIdArr[0].Length > 1)
				{
					foreach(string unitIdString in unitIdArr)
					{
						try 
						{                                  
							int	id = int.Parse(unitIdString);
							if(id > 0)
							{
								N5Inven.Static.AddUnitReserveDirect(id);
							}
						}
						catch(Exception)
						{
							return false;
						}
					}
				}
			}
	
		}

		{
			Dictionary<int, int>	unitLevelDic = N5Inven.Static.GetUnitLevelDictionary();
			// Both collections are emptied before the tagged sections are read, so a string
			// without those sections resets unit levels and cannons.
			unitLevelDic.Clear();

			List<N5Inven.Cannon>	cannonList = N5Inven.Static.GetCannonList();
			cannonList.Clear();

			if(tArr.Length >= 2)
			{
				for(int toki=1; toki<tArr.Length; toki++)
				{
					string token = tArr[toki];
					
					// A section is checked against both tags in turn. After tag removal the level
					// section no longer starts with the cannon tag, so in practice at most one
					// branch handles it.
					if(IsBackupTagKnightUpgrade(token))
					{
						// 앞에 테그명 날리고 재활용..
						token = RemoveBackupTagToekn(token);
						dArr = Regex.Split(token, seperator);

						if(dArr.Length >= 2)
						{
							// Keys and levels are parallel "@@" lists matched by index. A count
							// mismatch skips the section, and a duplicate id makes Dictionary.Add
							// throw an uncaught exception.
							string[] keyArr = Regex.Split(dArr[0], seperatorSub);
							string[] valArr = Regex.Split(dArr[1], seperatorSub);
							if(keyArr.Length > 0 && keyArr.Length == valArr.Length)
							{
								for(int idxKey=0; idxKey<keyArr.Length; idxKey++)
								{
									int	id = int.Parse(keyArr[idxKey]);
									int	val = int.Parse(valArr[idxKey]);
									unitLevelDic.Add(id, val);
								}
							}
						}
					}
					if(IsBackupTagCannon(token))
					{
						token = RemoveBackupTagToekn(token);
						dArr = Regex.Split(token, seperator);
						
						if(dArr.Length >= 1)
						{
							foreach(string cannonTk in dArr)
							{
								// Each cannon token is "slot@@level@@level…". For example,
								// "2@@1@@3" gives a cannon in slot 2 holding balls of level 1 and
								// 3. Empty tokens, such as one left by a trailing "@#", are
								// skipped.
								string[] unionArr = Regex.Split(cannonTk, seperatorSub);
								string slotStr = unionArr[0];
								if(String.IsNullOrEmpty(slotStr))
									continue;

								N5Inven.Cannon cannon = new N5Inven.Cannon(int.Parse(slotStr));
								List<N5Inven.CannonBall>	ballList = cannon.GetBallList();

								for(int ci=1; ci<unionArr.Length; ci++)
								{
									slotStr = unionArr[ci];
									if(String.IsNullOrEmpty(slotStr))
										continue;
									N5Inven.CannonBall ball = new N5Inven.CannonBall(int.Parse(unionArr[ci]));
									ballList.Add(ball);
								}
								cannonList.Add(cannon);
							}
						}
					}
				}
			}

			// Persists the imported state in the key-per-value layout too, so a later
			// LoadFromPlayerPrefs and LoadGameRecent see the imported data.
			SaveToPlayerPrefs();
			SaveGameRecent();
			LsEventListener.Broadcast("EVENT_REFRESH_UI", new object[0]);
			return true;
		}
	}
	
	// 데이터를 스트링으로 변환하기.
	public string DataToString()
	{
		string	str = string.Empty;

		str += N5Inven.Static.princessLevel; 	str += seperator;
		str += N5Inven.Static.princessExp; 		str += seperator;
		str += N5Inven.Static.haveGold; 		str += seperator;
		str += N5Inven.Static.haveGem; 			str += seperator;
		str += N5Inven.Static.waveRecent; 		str += seperator;

		List<N5Inven.Unit>	unitList = N5Inven.Static.GetUnitList();
		List<N5Inven.Unit>	unitListPref = N5Inven.Static.GetUnitListReserve();
		for(int ni=0; ni<unitList.Count; ni++)
		{
			str += unitList[ni].tableID; 			
			if(ni < unitList.Count-1)
				str += seperatorSub;
		}
		// Written even when the unit list is empty, so the reserve list always lands in the
		// seventh field.
		str += seperator;
		for(int ni=0; ni<unitListPref.Count; ni++)
		{
			str += unitListPref[ni].tableID; 
			if(ni < unitListPref.Count-1)
				str += seperatorSub;
		}

		{
			Dictionary<int, int>	unitLevelDic = N5Inven.Static.GetUnitLevelDictionary();
			// The level section is written only when there are levels; its absence makes
			// StringToData clear the dictionary.
			if(unitLevelDic.Count > 0)
			{
				// 구버전 저장을 위한 태그
				str += seperatorTop;
				str += constBackupTagKnightUpgrade;
				str += seperator;
				string	idKeyStr = string.Empty;
				string	levelStr = string.Empty;
				int countOverflow = 0;
				foreach(int id in unitLevelDic.Keys)
				{
					idKeyStr += id.ToString();
					levelStr += unitLevelDic[id].ToString();
					
					// Separators go between entries only, so keys and levels end up with the same
					// count of "@@"-joined items, which StringToData requires.
					if(countOverflow < unitLevelDic.Count-1)
					{
						idKeyStr += seperatorSub;
						levelStr += seperatorSub;
					}
					countOverflow ++;
				}
				str += idKeyStr;
				str += seperator;
				str += levelStr;
			}
		}

		{

			List<N5Inven.Cannon>	cannonList = N5Inven.Static.GetCannonList();
			
			if(cannonList.Count > 0)
			{
				// 구버전 저장을 위한 태그
				str += seperatorTop;
				str += constBackupTagCannon;
				str += seperator;
				string	slotStr = string.Empty;
				int countOverflow = 0;

				foreach(N5Inven.Cannon cannon in cannonList)
				{
					// Each cannon is written as its slot followed by "@@" and then its ball
					// levels. A cannon with no balls therefore becomes "slot@@", whose empty
					// trailing token StringToData skips.
					slotStr += cannon.cannonSlot.ToString();
					slotStr += seperatorSub;
					
					int countOverflowBall = 0;
					List<N5Inven.CannonBall>	ballList = cannon.GetBallList();
					foreach(N5Inven.CannonBall ball in ballList)
					{
						slotStr += ball.level.ToString(); 
						if(countOverflowBall < ballList.Count-1)
							slotStr += seperatorSub;
						countOverflowBall ++;
					}

					if(countOverflow < cannonList.Count-1)
						slotStr += seperator;
					countOverflow ++;
				}
				str += slotStr;
			}
		}


		// Logs the full progress string as a warning on every call.
		Debug.LogWarning(str);
		return str;
	}

	// 데이터를 플레이어 프리프에 저장하기
	public void SaveToPlayerPrefs()
	{
		// Besides the counter record, the four princess and currency values get keys of their own,
		// which LoadFromPlayerPrefs reads separately.
		SetString(saveFileName, ToStringForSave());
		
		SetString("_PRINCESS_LEVEL", N5Inven.Static.princessLevel.ToString());
		SetString("_PRINCESS_EXP", N5Inven.Static.princessExp.ToString());
		SetString("_GOLD_RECENT", N5Inven.Static.haveGold.ToString());
		SetString("_HAVE_GEM", N5Inven.Static.haveGem.ToString());
		
		PlayerPrefs.Save();
	}

	// 데이터를 플레이어 프리프에서 불러오기
	public void LoadFromPlayerPrefs()
	{
		// "EMPTY" marks a missing key. A stored record or value that is not numeric makes Parse
		// throw.
		string data = GetString(saveFileName, "EMPTY");
		if(data != "EMPTY")
			FromString(data);

		data = GetString("_PRINCESS_LEVEL", "EMPTY");
		if(data != "EMPTY")
			N5Inven.Static.princessLevel = int.Parse(data);

		data = GetString("_PRINCESS_EXP", "EMPTY");
		if(data != "EMPTY")
			N5Inven.Static.princessExp = long.Parse(data);

		// A missing gem or gold key resets the value to its default, while a missing level or exp
		// key leaves the current value unchanged.
		data = GetString("_HAVE_GEM", "EMPTY");
		if(data != "EMPTY")
			N5Inven.Static.haveGem = int.Parse(data);
		else
			N5Inven.Static.haveGem = N5Inven.Static.gemDefault;

		data = GetString("_GOLD_RECENT", "EMPTY");
		if(data != "EMPTY")
			N5Inven.Static.haveGold = long.Parse(data);
		else
			N5Inven.Static.haveGold = N5Inven.Static.goldDefault;
	}

	// 스코어 데이터를 플레이어 프리프에 저장하기
	public void SaveGameRecent()
	{
		SetString("_WAVE_RECENT", N5Inven.Static.waveRecent.ToString());

		SetString("_CHALLENGE_1", N5Inven.Static.challengeRecent1.ToString());
		SetString("_CHALLENGE_2", N5Inven.Static.challengeRecent2.ToString());
		SetString("_CHALLENGE_3", N5Inven.Static.challengeRecent3.ToString());
		SetString("_CHALLENGE_4", N5Inven.Static.challengeRecent4.ToString());
		SetString("_CHALLENGE_5", N5Inven.Static.challengeRecent5.ToString());
		
		string	str = string.Empty;
		List<N5Inven.Unit> unitList = N5Inven.Static.GetUnitList();
		foreach(N5Inven.Unit unit in unitList)
		{
			str += unit.tableID.ToString();
			str += seperator;
		}
		SetString("_HAVE_UNIT", str);

		str = string.Empty;

		unitList = N5Inven.Static.GetUnitListReserve();
		foreach(N5Inven.Unit unit in unitList)
		{
			str += unit.tableID.ToString();
			str += seperator;
		}
		SetString("_HAVE_UNIT_RESERVE", str);

		// Level ids and level values go to two keys in the same dictionary order, and
		// LoadGameRecent pairs them by index.
		string	strKeyToken = string.Empty;
		string	strLevelToken = string.Empty;
		Dictionary<int, int>	unitLevelDic = N5Inven.Static.GetUnitLevelDictionary();
		foreach(int id in unitLevelDic.Keys)
		{
			int level = unitLevelDic[id];
			
			strKeyToken += id.ToString();
			strKeyToken += seperator;
			strLevelToken += level.ToString();
			strLevelToken += seperator;
		}
		SetString("_HAVE_UNIT_LEVEL_ID", strKeyToken);
		SetString("_HAVE_UNIT_LEVEL_CURRENT", strLevelToken);

		// 제외 캐릭터
		strKeyToken = string.Empty;
		List<int>	exceptList = N5Inven.Static.GetUnitIdListExclude();
		foreach(int id in exceptList)
		{
			strKeyToken += id.ToString();
			strKeyToken += seperator;
		}
		SetString("_EXCLUDE_FROM_WAR", strKeyToken);


		// 캐논 세이브
		strKeyToken = string.Empty;
		List<N5Inven.Cannon> cannonList = N5Inven.Static.GetCannonList();
		// Slots and ball lists are written as two parallel "@#" lists in cannon order. For
		// example, slot 0 with balls [1,2] and slot 2 with ball [3] give "0@#2@#" and
		// "1@@2@@@#3@@@#".
		foreach(N5Inven.Cannon cannon in cannonList)
		{
			strKeyToken += cannon.cannonSlot.ToString();
			strKeyToken += seperator;
		}
		strLevelToken = string.Empty;
		
		foreach(N5Inven.Cannon cannon in cannonList)
		{
			List<N5Inven.CannonBall>	ballList = cannon.GetBallList();

			foreach(N5Inven.CannonBall ball in ballList)
			{
				// !!!!!!!!!!! 마지막 char가 구분자인 seperatorSub가 되어야함
				strLevelToken += ball.level.ToString();
				strLevelToken += seperatorSub;
			}
			strLevelToken += seperator;
		}

		SetString("_HAVE_CANNON", strKeyToken);
		SetString("_HAVE_CANNON_BALL", strLevelToken);
	}


	// 스코어 데이터를 플레이어 프리프에서 불러오기
	public void LoadGameRecent()
	{
		string data = GetString("_WAVE_RECENT", "EMPTY");
		if(data != "EMPTY")
			N5Inven.Static.waveRecent = int.Parse(data);
		
		data = GetString("_CHALLENGE_1", "EMPTY");
		if(data != "EMPTY")
			N5Inven.Static.challengeRecent1 = int.Parse(data);
		
		data = GetString("_CHALLENGE_2", "EMPTY");
		if(data != "EMPTY")
			N5Inven.Static.challengeRecent2 = int.Parse(data);
		
		data = GetString("_CHALLENGE_3", "EMPTY");
		if(data != "EMPTY")
			N5Inven.Static.challengeRecent3 = int.Parse(data);

		data = GetString("_CHALLENGE_4", "EMPTY");
		if(data != "EMPTY")
			N5Inven.Static.challengeRecent4 = int.Parse(data);
		
		data = GetString("_CHALLENGE_5", "EMPTY");
		if(data != "EMPTY")
			N5Inven.Static.challengeRecent5 = int.Parse(data);

		// With no stored unit key, default units are added to the list as it is, without clearing
		// it first.
		data = GetString("_HAVE_UNIT", "EMPTY");
		if(data != "EMPTY")
		{
			string[] arr = Regex.Split(data, seperator);

			List<N5Inven.Unit> unitList = N5Inven.Static.GetUnitList();
			unitList.Clear();
			foreach(string token in arr)
			{
				// Tokens of one character are skipped: the empty trailing token, but also any
				// single-digit id.
				if(token.Length > 1)
				{
					int id = int.Parse(token);
					unitList.Add(new N5Inven.Unit(id));
				}
			}
		}
		else
		{
			N5Inven.Static.AddUnitDefault();
		}

		data = GetString("_HAVE_UNIT_RESERVE", "EMPTY");
		if(data != "EMPTY")
		{
			string[] arr = Regex.Split(data, seperator);
			
			List<N5Inven.Unit> unitList = N5Inven.Static.GetUnitListReserve();
			unitList.Clear();
			foreach(string token in arr)
			{
				if(token.Length > 1)
				{
					int id = int.Parse(token);
					unitList.Add(new N5Inven.Unit(id));
				}
			}
		}

		string	strKeyToken = GetString("_HAVE_UNIT_LEVEL_ID", string.Empty);
		string	strLevelToken = GetString("_HAVE_UNIT_LEVEL_CURRENT", string.Empty);
		Dictionary<int, int>	unitLevelDic = N5Inven.Static.GetUnitLevelDictionary();
		if(!String.IsNullOrEmpty(strKeyToken) && 
		   !String.IsNullOrEmpty(strLevelToken))
		{
			string[] arrKey = Regex.Split(strKeyToken, seperator);
			string[] arrLevel = Regex.Split(strLevelToken, seperator);
			// The dictionary is replaced only when both parallel lists split into the same count.
			// A duplicate id makes Add throw.
			if(arrKey.Length > 0 && arrKey.Length == arrLevel.Length)
			{
				unitLevelDic.Clear();
				for(int i=0; i<arrKey.Length; i++)
				{
					if(String.IsNullOrEmpty(arrKey[i]))
						continue;
					if(String.IsNullOrEmpty(arrLevel[i]))
						continue;

					int id = int.Parse(arrKey[i]);
					int level = int.Parse(arrLevel[i]);
					unitLevelDic.Add(id, level);
				}
			}
		}


		// 워에서 제외되는 캐릭터
		strKeyToken = GetString("_EXCLUDE_FROM_WAR", string.Empty);
		if(!String.IsNullOrEmpty(strKeyToken))
		{
			List<int>	exceptList = N5Inven.Static.GetUnitIdListExclude();
			string[] arrKey = Regex.Split(strKeyToken, seperator);
			if(arrKey.Length > 0)
			{
				exceptList.Clear();
				for(int i=0; i<arrKey.Length; i++)
				{
					if(String.IsNullOrEmpty(arrKey[i]))
						continue;

					int id = int.Parse(arrKey[i]);
					// Duplicate ids in the stored string are collapsed to one entry.
					if(!exceptList.Contains(id))
						exceptList.Add(id);
				}
			}
		}






		// 포대 캐논 로드
		// _HAVE_CANNON
		string	cannonSlots = GetString("_HAVE_CANNON", string.Empty);
		
		{
			// _HAVE_CANNON_BALL
			string	ballLevels = GetString("_HAVE_CANNON_BALL", string.Empty);
			List<N5Inven.Cannon> cannonList = N5Inven.Static.GetCannonList();

			// Cannons are replaced only when both keys hold data; otherwise the current cannon
			// list is kept.
			if(!String.IsNullOrEmpty(cannonSlots) && 
			   !String.IsNullOrEmpty(ballLevels))
			{
				cannonList.Clear();
			
				string[] arrSlot = Regex.Split(cannonSlots, seperator);
				string[] arrLevelBalls = Regex.Split(ballLevels, seperator);

				for(int i=0; i<arrSlot.Length; i++)
				{
					if(String.IsNullOrEmpty(arrSlot[i]))
						continue;

					int slot = int.Parse(arrSlot[i]);

					N5Inven.Cannon cannon = new N5Inven.Cannon(slot);
					List<N5Inven.CannonBall>	ballList = cannon.GetBallList();
					// Ball lists are matched to slots by index, so the ball string must have at
					// least as many "@#" sections as the slot string.
					string[] arrBalls = Regex.Split(arrLevelBalls[i], seperatorSub);

					for(int b=0; b<arrBalls.Length; b++)
					{
						if(String.IsNullOrEmpty(arrBalls[b]))
							continue;

						int level = int.Parse(arrBalls[b]);
						N5Inven.CannonBall	ball = new N5Inven.CannonBall(level);
						ballList.Add(ball);
					}

					// 현재 캐논볼이 하나도 없을 시 캐논은 비활성화되어야함
					if(ballList.Count > 0)
					{
						cannonList.Add(cannon);
					}


					
				}
			}

			// Runs whether or not any cannon data was found.
			N5Inven.Static.RecalculateKnightInven();

		}






	}

	// 광고를 마지막으로 표시한 시간 저장하기.
	public void SaveADDisplayTime(){
		lastAdDisplay = System.DateTime.Now;
		// Written straight to PlayerPrefs under its plain key, bypassing SetString, and read back
		// the same way by LoadAdDisplayTime.
		PlayerPrefs.SetString("_LAST_AD_PLAY_TIME", lastAdDisplay.ToString(CultureInfo.InvariantCulture));
	}
	// 광고를 마지막으로 표시한 시간 불러오기.
	public void LoadAdDisplayTime() {
		// With no stored time, DateTime.MinValue is used, which makes GetRemainAdDisplayTime
		// report the ad as available.
		lastAdDisplay = DateTime.Parse(PlayerPrefs.GetString("_LAST_AD_PLAY_TIME", DateTime.MinValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
	}
	// 광고가 표시 가능할때까지의 남은 시간을 반환한다. 표시 가능하다면 null을 반환한다.
	public string GetRemainAdDisplayTime() {
		string returnStr = null;
		double adDisplayInterval = N5Config.Static.adDisplayInterval;
		TimeSpan timeFromLast = DateTime.Now - lastAdDisplay;
		// The remaining seconds are truncated and shown as minutes and two-digit seconds. For
		// example, an interval of 300 with 75.4 seconds elapsed leaves 224.6, shown as "3:44".
		double remainTimeSecond = adDisplayInterval - timeFromLast.TotalSeconds;
		if (remainTimeSecond > 0) {
			int iMin = (int)remainTimeSecond;
			returnStr = string.Format("{0:D1}:{1:D2}", iMin / 60, iMin % 60);
		}
		return returnStr;
	}
	public static void SetString(string key, string value) {
		// Every value goes to the encrypted store under the key plus "_ecoded".
		EncryptedPlayerPrefs.SetString(key + "_ecoded", value);
	}
	public static string GetString(string key, string defaultValue) {
		string result = EncryptedPlayerPrefs.GetString(key + "_ecoded", defaultValue);
		// Falls back to the plain PlayerPrefs key whenever the encrypted read returns the default.
		// That also happens if the encrypted store holds a value equal to the default.
		if (result == defaultValue) {
			result = PlayerPrefs.GetString(key, defaultValue);
		}
		return result;
	}

	// time the last ad was shown
	public DateTime _adDisplayTime { get { return lastAdDisplay; } }
}

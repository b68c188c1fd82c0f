/*
 * Loads the boss table, turns each row into a typed Data record and indexes it by stage so GetData
 * can look a boss up by stage number. Load must run before GetData, which returns null for any
 * stage not loaded. Cells are read through GetString, which passes the row key as a string to the
 * inherited GetData lookup.
 */
using UnityEngine;
using System.Collections.Generic;


public class N5CSVParserBoss : LsCSVLoader
{
	private Dictionary<int, Data> dicData = new Dictionary<int, Data>();

	public N5CSVParserBoss()
	{
	}



	public void Load ()
	{
		Load ("Data/boss");

		// Each row key is parsed as an int outside the try, so a non-numeric key ends Load with an
		// exception, while a failed column parse only skips that row.
		foreach (string inLineNumber in dicPageAll.Keys)
		{
			int number = int.Parse(inLineNumber);

			try {
				Data data = new Data();

				data.stage						= int.Parse(GetString(number, "stage"));
				
				data.hp							= int.Parse(GetString(number, "hp"));
																
				data.reward_gold				= int.Parse(GetString(number, "reward_gold"));
				data.reward_gem					= int.Parse(GetString(number, "reward_gem"));


				data.summon_turn				= int.Parse(GetString(number, "summon_turn"));
				data.summon_min					= int.Parse(GetString(number, "summon_min"));
				data.summon_max					= int.Parse(GetString(number, "summon_max"));
				data.summon_hp_min				= int.Parse(GetString(number, "summon_hp_min"));
				data.summon_hp_max				= int.Parse(GetString(number, "summon_hp_max"));

				data.arraySummon_prefab			= new string[3];
				data.arraySummon_prefab [0] 	= GetString(number, "summon_prefab_01");
				data.arraySummon_prefab [1] 	= GetString(number, "summon_prefab_02");
				data.arraySummon_prefab [2] 	= GetString(number, "summon_prefab_03");


				data.boss_prefab				= GetString(number, "boss_prefab");
				data.boss_image					= GetString(number, "boss_image");

				// On a repeated stage the first row is kept, and later rows are logged and
				// dropped.
				if(false == dicData.ContainsKey(data.stage))
					dicData.Add(data.stage, data);
				else
					Debug.LogError("N5CSVParserBoss.Load - Redundant stage : " + data.stage);
			}
			catch(System.Exception) {
				Debug.LogError("N5CSVParserBoss.Read - " + number);
			}
		}
	}
	
	/// <summary>
	/// Looks up by stage, not by row key.
	/// </summary>
	public Data GetData (int inId)
	{
		if(dicData.ContainsKey(inId))
			return dicData[inId];
		return null;
	}
	
	public string GetString (int inID, string columnName)
	{
		return GetData (inID.ToString (), columnName);
	}



    public class Data
    {
        public int stage;

        public int hp;

        public int reward_gold;
        public int reward_gem;


        public int summon_turn;
        public int summon_min;
        public int summon_max;
        public int summon_hp_min;
        public int summon_hp_max;

        public string[] arraySummon_prefab;


        public string boss_prefab;
        public string boss_image;
    }
}

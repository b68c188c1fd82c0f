/*
 * Loads the knight table and keeps each row's gc_value as a float keyed by its row number, exposed
 * through GetKnightGC.
 */
using UnityEngine;
using System.Collections.Generic;


public class N5CSVParserKnight : LsCSVLoader
{
	private Dictionary<int, float> dicKnightGC = new Dictionary<int, float>();

	public N5CSVParserKnight()
	{
	}


	
	public void Load ()
	{
		Load ("Data/knight");

        List<string> list = GetKeyColumnList();
				
		foreach (string inLineNumber in list)
		{
			int number = int.Parse(inLineNumber);

			float value = float.Parse(GetString(number, "gc_value"));

			// Add throws on a repeated key, so calling Load twice on one instance fails; parse
			// errors are not caught either.
			dicKnightGC.Add(number, value);
		}
	}

	public string GetString (int stringID, string columnName)
	{
		return GetData (stringID.ToString (), columnName);
	}
	
	public string GetString (string stringID, string columnName)
	{
		return GetData (stringID, columnName);
	}
    

    public Dictionary<int, float> GetKnightGC()
    {
        return dicKnightGC;
    }
}

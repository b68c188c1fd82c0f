/*
 * Loads the pet table and reads cells by row key, given either as an int or as its string form.
 */
using UnityEngine;
using System.Collections.Generic;


public class N5CSVParserPet : LsCSVLoader
{
	private Dictionary<int, float> dicKnightGC = new Dictionary<int, float>();

	public N5CSVParserPet()
	{
	}


	
	public void Load ()
	{
		Load ("Data/pet");
	}

	public string GetString (int stringID, string columnName)
	{
		return GetData (stringID.ToString (), columnName);
	}
	
	public string GetString (string stringID, string columnName)
	{
		return GetData (stringID, columnName);
	}
}

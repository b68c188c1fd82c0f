/*
 * Loads the level table and reads its cells by int id converted to a row key.
 */
using UnityEngine;


public class N5CSVParserLevel : LsCSVLoader
{
	public N5CSVParserLevel()
	{
	}
	
	
	public void Load ()
	{
		Load ("Data/level");
	}

	public string GetString (int inID, string columnName)
	{
		return GetData (inID.ToString (), columnName);
	}    
}

/*
 * Loads the string table and reads cells by numeric id, which GetString turns into the string row
 * key.
 */
using UnityEngine;


public class N5CSVParserLanguage : LsCSVLoader
{
    public N5CSVParserLanguage()
    {
    }
    
    
    public void Load()
    {
        Load("Data/string");
    }
    
    public string GetString(int stringID, string columnName)
    {
        return GetData(stringID.ToString(), columnName);
    }
}

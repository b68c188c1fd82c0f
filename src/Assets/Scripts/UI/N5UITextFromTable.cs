/*
 * On Start, fills this Text with the table string for tableId and turns each literal "/n" into a
 * newline. An id of 0 or below, missing data or an empty string leaves the text as it was.
 */
using UnityEngine;
using UnityEngine.UI;

public class N5UITextFromTable : MonoBehaviour
{
	public int tableId = 0;
	void Start()
	{
		var text	= this.GetComponent<Text>();
		
		if( text != null && tableId > 0 && N5Data.Static != null ) {
			string textTemp = N5Data.Static.GetString( tableId );
			
			if( string.IsNullOrEmpty( textTemp ) == false ) {
				text.text	= textTemp.Replace( @"/n", "\n" );;
			}
		}
	}
}

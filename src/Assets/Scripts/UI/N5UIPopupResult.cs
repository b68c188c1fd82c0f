/*
 * Shows the final score and the best score, with a new-record image shown only when SetResult is
 * told the score is new.
 */
using UnityEngine;
using UnityEngine.UI;

public class N5UIPopupResult : N5UIPopup
{
	public Text textScore;
	public Text textBestscore;
	public Image imageNewRecord;
	
	public void SetResult( bool isNew, long inScore, long inBestPrev )
	{
		imageNewRecord.gameObject.SetActive (isNew);
		// Score 1200 with a previous best of 900 and isNew true shows 1200 as the best.
		textBestscore.text	= isNew ? inScore.ToString () : inBestPrev.ToString ();
		textScore.text			= inScore.ToString ();
	}
	
	void OnEnable()
	{
		base.OnEnable ();
	}
	
	void OnDisable()
	{
		base.OnDisable ();
	}
}

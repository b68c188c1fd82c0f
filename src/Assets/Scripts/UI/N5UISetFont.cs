/*
 * On Start, gives this object's Text arrayFont[1] when the selected language is Korean and
 * arrayFont[0] otherwise, and does nothing when there is no Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class N5UISetFont : MonoBehaviour 
{
    // Use this for initialization
    void Start() 
    {
        Text textTarget = gameObject.GetComponent<Text>();
        if (textTarget)
        {
            textTarget.font = N5Data.Static.languageSelected == SystemLanguage.Korean ? N5Config.Static.arrayFont[1] : N5Config.Static.arrayFont[0];    
        }
    }
}

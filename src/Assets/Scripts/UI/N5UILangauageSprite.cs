/*
 * Sets the Image's sprite to the entry at the index of the selected language in listLanguage. An
 * unlisted language gives index listLanguage.Count, so an extra trailing sprite acts as a
 * fallback; without one, the sprite is left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class N5UILangauageSprite : MonoBehaviour {

	public System.Collections.Generic.List<SystemLanguage> listLanguage;
	public System.Collections.Generic.List<Sprite> listSprite;

	// Use this for initialization
	void Start () {
		Image image = gameObject.GetComponent<Image>();
		if( image ) {
			int indexSprite = 0;
			foreach(var language in listLanguage){
				if(language == N5Data.Static.languageSelected) {
					break;
				}
				indexSprite++;
			}
			
			if( listSprite.Count > indexSprite ) {
				image.sprite = listSprite[indexSprite];
			}
		}
	}
}

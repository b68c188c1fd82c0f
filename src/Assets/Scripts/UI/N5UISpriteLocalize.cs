/*
 * On enable, sets this object's Image to the sprite listed for the selected language.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class N5UISpriteLocalize : MonoBehaviour 
{
    [Serializable]
    public class SpriteData
    {
        public SystemLanguage language;
        public Sprite spriteApply;
    }
	
    public List<SpriteData> listSprite;
	void OnEnable()
    {
        // Every matching entry is applied in list order, so with duplicate languages the last one
        // wins, and with no match the sprite is left unchanged.
        foreach (var spriteData in listSprite)
        {
            if (spriteData.language == N5Data.Static.languageSelected)
            {
                Image imageTarget = gameObject.GetComponent<Image>();
                if (imageTarget)
                {
                    imageTarget.sprite = spriteData.spriteApply;
                }
            }
        }   
	}
}

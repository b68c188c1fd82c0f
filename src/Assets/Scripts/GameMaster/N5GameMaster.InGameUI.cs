/*
 * Coroutines that run the in-game UI sequences. One plays the level-up panel, pausing game time
 * and revealing old-to-new stat changes step by step. Others show tutorial alerts and messages,
 * setting onMessage while each is on screen. A per-frame loop toggles four buttons and shows tips
 * a limited number of times, saving the counters. Others tint the knight-manage image by stage
 * against attack power and draw a fireball column marker from pooled tiles. Shared state includes
 * onMessage, forceBreakAlert, onFireballMark and the tip and guide counters in the save data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public partial class N5GameMaster : LsState<N5GameMaster.State> {
	IEnumerator CoroutineTweenLevelUp(){
		timeScaleOldLevelup=Time.timeScale;
		// Expects princessLevel to be already raised, and clamps it to at least 2 so the previous
		// level is at least 1; a level of 1 becomes 2 and the panel shows 1 to 2.
		if(N5Inven.Static.princessLevel<2) N5Inven.Static.princessLevel=2;
		int oLevel=N5Inven.Static.princessLevel-1;
		int nLevel=N5Inven.Static.princessLevel;
		textLevelupNext.text=oLevel.ToString();
		int pow1=N5Data.Static.GetPowerFromLevelTable_Skill1(oLevel);
		int pow2=N5Data.Static.GetPowerFromLevelTable_Skill2(oLevel);
		int pow1n=N5Data.Static.GetPowerFromLevelTable_Skill1(nLevel);
		int pow2n=N5Data.Static.GetPowerFromLevelTable_Skill2(nLevel);
		textLevelupValueSkill1.text=pow1.ToString();
		textLevelupValueSkill2.text=pow2.ToString();
		textLevelupValueSkill1Next.text=pow1n.ToString();
		textLevelupValueSkill2Next.text=pow2n.ToString();
		// The panel starts with the next values visible but the arrows and description lines
		// hidden; the steps below reveal them one by one.
		textLevelupValueSkill1Next.gameObject.SetActive(true);
		textLevelupValueSkill2Next.gameObject.SetActive(true);
		imageLevelupValueSkill1Arrow.gameObject.SetActive(false);
		imageLevelupValueSkill2Arrow.gameObject.SetActive(false);
		textLevelupDesc1.gameObject.SetActive(false);
		textLevelupDesc2.gameObject.SetActive(false);
		textLevelupDesc3.gameObject.SetActive(false);
		textLevelupDesc4.gameObject.SetActive(false);
		textLevelupHave.text=N5Inven.Static.GetHaveKnightActive().ToString();
		textLevelupHaveMax.text=N5Data.Static.GetMaxKnightLevelTable(oLevel).ToString();
		textLevelupHealth.text=N5Data.Static.GetHpFromLevelTable(oLevel).ToString();
		levelupRoot.SetActive(true);

		LsEventListener.Broadcast("EVENT_FXGUI_PLAY",N5SkeletonAnimator.EVENT.LEVEL_UP);

		// This wait uses scaled time, so it must come before timeScale is zeroed; later waits poll
		// realtimeSinceStartup because WaitForSeconds would never finish at timeScale 0.
		yield return new WaitForSeconds(0.25f);

		// Stopping first keeps only one unlock coroutine running; it uses the string form, which
		// StopCoroutine by name needs.
		StopCoroutine("CoroutineLevelupUnlockKnight");
		StartCoroutine("CoroutineLevelupUnlockKnight",nLevel);

		Time.timeScale=0.0f;

		float realtime=Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup-realtime<0.5f){
			yield return null;
		}

		PlayEffectTextScaleByNGUITween(Vector3.one,textLevelupNext,1.35f,0.0f);
		textLevelupNext.text=nLevel.ToString();
		realtime=Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup-realtime<0.5f){
			yield return null;
		}

		// The description and arrow appear only when the table power rises, e.g. 10 to 12; equal
		// powers skip this 0.5 s step entirely.
		if(pow1n>pow1){
			textLevelupDesc1.gameObject.SetActive(true);
			PlayEffectTextScaleByNGUITween(Vector3.one,textLevelupDesc1,1.35f,0.0f);
			realtime=Time.realtimeSinceStartup;
			TweenScaleLevelupArrow(imageLevelupValueSkill1Arrow.gameObject);
			while(Time.realtimeSinceStartup-realtime<0.5f){
				yield return null;
			}
		}
		if(pow2n>pow2){
			textLevelupDesc2.gameObject.SetActive(true);
			PlayEffectTextScaleByNGUITween(Vector3.one,textLevelupDesc2,1.35f,0.0f);
			realtime=Time.realtimeSinceStartup;
			TweenScaleLevelupArrow(imageLevelupValueSkill2Arrow.gameObject);
			while(Time.realtimeSinceStartup-realtime<0.5f){
				yield return null;
			}
		}

		realtime=Time.realtimeSinceStartup;
		textLevelupDesc3.gameObject.SetActive(true);
		PlayEffectTextScaleByNGUITween(Vector3.one,textLevelupDesc3,1.35f,0.0f);
		// The maximum knight count switches to the new level's value only at this step, so the
		// panel shows old then new.
		textLevelupHaveMax.text=N5Data.Static.GetMaxKnightLevelTable(nLevel).ToString();
		PlayEffectTextScaleByNGUITween(Vector3.one,textLevelupHaveMax,1.5f,0.0f);
		while(Time.realtimeSinceStartup-realtime<0.5f){
			yield return null;
		}

		realtime=Time.realtimeSinceStartup;
		textLevelupDesc4.gameObject.SetActive(true);
		PlayEffectTextScaleByNGUITween(Vector3.one,textLevelupDesc4,1.35f,0.0f);
		textLevelupHealth.text=N5Data.Static.GetHpFromLevelTable(nLevel).ToString();
		PlayEffectTextScaleByNGUITween(Vector3.one,textLevelupHealth,1.5f,0.0f);
		while(Time.realtimeSinceStartup-realtime<0.5f){
			yield return null;
		}

		realtime=Time.realtimeSinceStartup;
		// Holds the finished panel for 5 seconds of real time before closing.
		while(Time.realtimeSinceStartup-realtime<5.0f){
			yield return null;
		}

		StopCoroutine("CoroutineLevelupUnlockKnight");
		rootLevelupUnlock.SetActive(false);

		levelupRoot.SetActive(false);
		// Restores the saved time scale but never below 1; an old scale of 0.5 becomes 1.0, while
		// 2.0 stays 2.0.
		Time.timeScale=timeScaleOldLevelup>=1.0f?timeScaleOldLevelup:1.0f;

		// Scaled-time wait works again here because the time scale is now at least 1.
		yield return new WaitForSeconds(0.5f);
		LevelupMainUI();
	}

	/// <summary>
	/// Loads the alert sprite from Resources by path and keeps onMessage set until the alert and
	/// any guide step finish.
	/// </summary>
	IEnumerator CoroutineTutorialBossAlert(string imagePath){
		onMessage=true;

		bossAlertRoot.SetActive(true);
		Sprite sp=Resources.Load<Sprite>(imagePath);
		imageBossAlert.sprite=sp;
		imageBossAlert.SetNativeSize();

		// The camera zoom effect runs only in ON_GAME; other states just show the alert for 3
		// seconds.
		if(GetState()==State.ON_GAME){
			float oldZoom=0.0f;
			OrbitCamera cam=Camera.main.GetComponent<OrbitCamera>();
			if(cam){
				oldZoom=cam.GetZoom();
				cam.SetZoom(195.0f);
			}
			yield return new WaitForSeconds(2.0f);
			// After snapping to 195, zoom grows 200 units per second until it passes oldZoom, then
			// is set exactly to it; from 195 to an old zoom of 300 takes about 0.53 s. If oldZoom
			// is below 195 the loop breaks on its first step.
			while(cam){
				float z=cam.GetZoom();
				cam.SetZoom(z+Time.deltaTime*200.0f);
				if(cam.GetZoom()>oldZoom) break;
				yield return null;
			}
			if(cam) cam.SetZoom(oldZoom);
		}else{
			yield return new WaitForSeconds(3.0f);
		}

		GameSaveData ud=N5Application.Static.saveData;
		// The Metho guide is shown only up to the configured count; each showing also adds the
		// Metho spell cost to gems, saves, and refreshes the UI.
		if(ud.guideUseMethoDisplay<N5Config.Static.displayMethoUseGuideCount){
			rootGuideSkillMetho.SetActive(true);
			ud.guideUseMethoDisplay++;
			N5Inven.Static.haveGem+=N5Config.Static.spellCostGemMetho;
			N5Application.Static.Save();
			EVENT_REFRESH_UI();
		}

		bossAlertRoot.SetActive(false);
		onMessage=false;
	}

	/// <summary>
	/// Waits one frame, then forces every child Graphic back to full alpha, since the fade at the
	/// end of this coroutine leaves them at 0.
	/// </summary>
	IEnumerator CoroutineTutorialMessage(Image imageMsg, float inDuration){
		onMessage=true;

		yield return null;
		imageMsg.gameObject.SetActive(true);
		foreach(Graphic g in imageMsg.gameObject.GetComponentsInChildren<Graphic>()){
			g.color=new Color(g.color.r,g.color.g,g.color.b,1.0f);
		}
		Hashtable hash=null;
		// Pops in from 10% of originalLocalScaleAlert with an elastic ease over 0.5 s.
		hash=LsUtiliTween.AddHash_scale(hash,originalLocalScaleAlert*0.1f);
		hash=LsUtiliTween.AddHash_time(hash,0.5f);
		hash=LsUtiliTween.AddHash_easetype(hash,iTween.EaseType.easeOutElastic);
		iTween.ScaleFrom(imageMsg.gameObject,hash);

		yield return new WaitForSeconds(inDuration);

		hash=null;
		// Fades out over 0.1 s, then removes tweens and hides the image so the next call starts
		// clean.
		hash=LsUtiliTween.AddHash_alpha(hash,0.0f);
		hash=LsUtiliTween.AddHash_time(hash,0.1f);
		hash=LsUtiliTween.AddHash_looptype(hash,iTween.LoopType.none);
		iTween.FadeTo(imageMsg.gameObject,hash);
		yield return new WaitForSeconds(0.1f);

		LsUtiliTween.RemoveTweenRecursive(imageMsg.gameObject);
		imageMsg.gameObject.SetActive(false);
		onMessage=false;
	}

	/// <summary>
	/// Shows the warning for up to 100 seconds of scaled time, or until forceBreakAlert is set.
	/// </summary>
	private IEnumerator CoroutineTutorialWarningMobApproach(){
		onMessage=true;

		imageWarningMobApproach.gameObject.SetActive(true);

		// Restarts every NGUI tweener on the image so the animation replays from the start each
		// time.
		foreach(UITweener comp in imageWarningMobApproach.gameObject.GetComponents<UITweener>()){
			comp.ResetToBeginning();
			comp.PlayForward();
		}
		
		float timeCount=0.0f;
		while(timeCount<=100.0f && forceBreakAlert==false){
			timeCount+=Time.deltaTime;
			yield return null;
		}
		// Clears the flag so the next warning isn't ended at once.
		forceBreakAlert=false;

		imageWarningMobApproach.gameObject.SetActive(false);
		onMessage=false;
	}

	/// <summary>
	/// Endless loop that checks one button per frame. Each block acts only when interactable
	/// differs from the new value, so effects, tweens and tips fire on transitions only.
	/// </summary>
	IEnumerator CoroutineUpdateSkillButtons(){
		GameSaveData ud=N5Application.Static.saveData;
		while(true){
			needUpdateSkillButton=false;
			bool enable=CanSpellMethoEnableButton();
			if(buttonSkill1.interactable!=enable){
				buttonSkill1.interactable=enable;
				
				if(enable){
					LsEventListener.Broadcast("EVENT_FXGUI_PLAY",N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);
				}else{
					LsEventListener.Broadcast("EVENT_FXGUI_STOP",N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);
				}
				TweenEnableButton(buttonSkill1.gameObject,enable);
				// The tip depends on CanSpellMetho, not on the button check, and each showing
				// raises the saved counter toward the configured limit.
				if(CanSpellMetho()){
					if(ud.tipSkillDisplay1<N5Config.Static.displaySkillTipCount1 && !tipSkill1.activeSelf){
						tipSkill1.SetActive(true);
						ud.tipSkillDisplay1++;
						N5Application.Static.Save();
					}
				}else{
					if(tipSkill1.activeSelf) tipSkill1.SetActive(false);
				}
			}

			yield return null;

			enable=CanSpellSpearTrapEnableButton();
			if(buttonSkill2.interactable!=enable){
				buttonSkill2.interactable=enable;
				if(enable){
					LsEventListener.Broadcast("EVENT_FXGUI_PLAY",N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);
				}else{
					LsEventListener.Broadcast("EVENT_FXGUI_STOP",N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);
				}
				TweenEnableButton(buttonSkill2.gameObject,enable);
				if(enable && objectSpearMark.activeSelf==false){
					objectSpearMark.SetActive(true);
					Vector3 placePos=objectSpearMark.transform.position;
					// Snaps the spear mark to the centre of the tile column under the player. With
					// leftTop x 0, column 4 and player x 9.5, tileX is 2 and the mark sits at x
					// 10.
					int tileX=Mathf.FloorToInt((playerScript.transform.position.x-enemyForce.leftTop.position.x)/N5ColumnRow.column);
					placePos.x=enemyForce.leftTop.position.x+tileX*N5ColumnRow.column+N5ColumnRow.column*0.5f;
					objectSpearMark.transform.position=placePos;
					LsEventListener.Broadcast("EVENT_RECENT_SPEAR_POSITION_X",tileX);
				}

				if(CanSpellSpearTrap()){
					if(ud.tipSkillDisplay2<N5Config.Static.displaySkillTipCount2 && !tipSkill2.activeSelf){
						tipSkill2.SetActive(true);
						ud.tipSkillDisplay2++;
						N5Application.Static.Save();
					}
				}else{
					if(tipSkill2.activeSelf) tipSkill2.SetActive(false);
					// The spear mark is hidden along with the tip whenever the trap can't be cast.
					if(objectSpearMark.activeSelf) objectSpearMark.SetActive(false);
				}
			}

			yield return null;
			
			enable=CanSpellHeal();
			if(buttonSkill3.interactable!=enable){
				buttonSkill3.interactable=enable;
				if(enable){
					LsEventListener.Broadcast("EVENT_FXGUI_PLAY",N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);
				}else{
					LsEventListener.Broadcast("EVENT_FXGUI_STOP",N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);
				}
				TweenEnableButton(buttonSkill3.gameObject,enable);

				// Unlike the other two skills, the heal tip follows the button's enable value
				// itself.
				if(enable){
					if(ud.tipSkillDisplay3<N5Config.Static.displaySkillTipCount3 && !tipSkill3.activeSelf){
						tipSkill3.SetActive(true);
						ud.tipSkillDisplay3++;
						N5Application.Static.Save();
					}
				}else{
					if(tipSkill3.activeSelf) tipSkill3.SetActive(false);
				}
			}

			yield return null;
			
			enable=CanManageKnight();
			if(buttonKnightManage.interactable!=enable){
				buttonKnightManage.interactable=enable;
				TweenEnableButton(buttonKnightManage.gameObject,enable);
				if(enable){
					int haveActive=N5Inven.Static.GetHaveKnightActive();
					int haveMax=N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
					// The manage tip appears when active knights exceed the current level's
					// maximum.
					if(haveActive>haveMax){
						if(!tipKnightManage.activeSelf) tipKnightManage.SetActive(true);
					}
					
					// The upgrade and cannon guides are tried only when no other tip or guide is
					// visible and the spear guide has reached its count.
					if(!tipKnightManage.activeSelf && !knightObject.activeSelf && !rootGuideSkillSpear.activeSelf && ud.guideUseSpearDisplay>=N5Config.Static.displaySpearUseGuideCount){
						if(ud.guideKnightUpgrade<N5Config.Static.displayKnightUpgradeGuideCount && GetKnightLevelZeroForTutorial()>0 && !tipKnightUpgrade.activeSelf){
							ud.guideKnightUpgrade++;
							tipKnightUpgrade.SetActive(true);
							N5Application.Static.Save();
						}
						
						// The cannon guide also needs the upgrade tip hidden and the cannon level
						// reached; it switches knightDisplay to CANNON.
						if(!tipKnightUpgrade.activeSelf && ud.guideKnightManageCannon<N5Config.Static.displayCannonGuideCount && N5Inven.Static.princessLevel>=N5Config.Static.cannonActiveLevel && !rootGuideCannonManage.activeSelf){
							ud.guideKnightManageCannon++;
							rootGuideCannonManage.SetActive(true);
							N5Application.Static.Save();

							knightDisplay=KnightDisplay.CANNON;
						}
					}
				}
			}

			yield return null;

			// Their return values are discarded.
			enemyForce.GetState();
			playerScript.GetState();

			yield return null;
		}
	}

	/// <summary>
	/// Checks once per second. per is how far the stage exceeds attack power in percent: stage 150
	/// and power 100 give 50. ratio scales per over the image0-to-image2 span and fades green and
	/// blue toward red.
	/// </summary>
	IEnumerator CoroutineManageKnightImage(){
		while(true){
			// Through the first five waves nothing is shown or changed.
			if(currentWave<=5){
				yield return new WaitForSeconds(1.0f);
				continue;
			}
			float cs=currentStage;

			int p=N5Inven.Static.GetAttackPower();
			int per=(int)((cs/p)*100.0f)-100;
			if(per<0) per=0;

			float ratio=(float)(per)/(N5Config.Static.percentKnightManageImage2-N5Config.Static.percentKnightManageImage0);
			ratio=Mathf.Clamp01(ratio);

			Color colorFrom=Color.white;
			colorFrom.g=1.0f-ratio;
			colorFrom.b=1.0f-ratio;

			GameObject disableImage;
			GameObject enableImage;
			GameObject disableImageOther;
			// per picks one of three images by thresholds; the other two are hidden.
			if(per<N5Config.Static.percentKnightManageImage0){
				enableImage=imageKnightManage0.gameObject;
				disableImage=imageKnightManage1.gameObject;
				disableImageOther=imageKnightManage2.gameObject;
			}else if(per<N5Config.Static.percentKnightManageImage1){
				enableImage=imageKnightManage1.gameObject;
				disableImage=imageKnightManage0.gameObject;
				disableImageOther=imageKnightManage2.gameObject;
			}else{
				enableImage=imageKnightManage2.gameObject;
				disableImage=imageKnightManage0.gameObject;
				disableImageOther=imageKnightManage1.gameObject;
			}

			// The tint goes into the TweenColor only when an image is newly activated, so it
			// doesn't follow later ratio changes while that image stays on.
			if(enableImage && enableImage.activeSelf==false){
				enableImage.SetActive(true);
				TweenColor tc=enableImage.GetComponent<TweenColor>();
				if(tc){
					tc.to=colorFrom;
				}
			}
			if(disableImage && disableImage.activeSelf){
				disableImage.SetActive(false);
			}
			if(disableImageOther && disableImageOther.activeSelf){
				disableImageOther.SetActive(false);
			}

			yield return new WaitForSeconds(1.0f);
		}
	}

	public IEnumerator CoroutineFireballMark(){
		onFireballMark=true;
		// Column index of the player's tile, measured from enemyForce.leftTop in tile widths.
		int placeX=Mathf.FloorToInt((playerScript.transform.position.x-enemyForce.leftTop.position.x)/N5EnemyForce.constTileWidth);
		Vector3 posOffset=new Vector3(0,0.1f,0);

		listFireballMarkTemp.Clear();
		// Places 11 tiles, from row 10 down to 0, 0.025 s apart, each offset 2 units and lifted
		// 0.1 to sit above the floor.
		for(int i=10;i>=0;--i){
			GameObject tile=LsObjectPool.Static.Take("tile_over");
			Vector3 placePos=new Vector3(placeX*N5EnemyForce.constTileWidth+2.0f,0,-i*N5EnemyForce.constTileDepth+2.0f);
			tile.transform.position=enemyForce.leftTop.position+placePos+posOffset;
			tile.SetActive(true);
			listFireballMarkTemp.Add(tile);

			yield return new WaitForSeconds(0.025f);
		}

		while(onFireballMark)yield return null;

		// Once onFireballMark is set false the loop above ends and every placed tile goes back to
		// the pool.
		foreach(GameObject tile in listFireballMarkTemp){
			LsObjectPool.Static.Return(tile);
		}
	}
}

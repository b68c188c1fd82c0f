/*
 * Coroutines that rebuild two menu panels and spread the work over several frames, using short
 * real-time waits so entries appear one after another whatever Time.timeScale is. UpdateCannonList
 * refreshes the cannon slot buttons, picks a cannon to show and then waits on
 * CoroutineDisplayCannonball, which fills the cannonball list and highlights that cannon's slot.
 * UpdateKnightList fills knightContents in four passes: unowned special knights already within the
 * princess level, owned knights, special knights that are close to unlocking or newly arrived, and
 * then unowned normal knights. Every knight entry is stored in dicListItemKnight by knight id with
 * Dictionary.Add, which throws on a duplicate key, so the dictionary must not already hold those
 * ids when the knight list is built.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class N5GameMaster
	: LsState<N5GameMaster.State>
{
	/// <summary>
	/// Runs in three stages: it resets and gates the slot visuals, animates the occupied slots in
	/// slot order, and then selects a cannon whose balls are shown, optionally opening the purchase
	/// guide first.
	/// </summary>
	public IEnumerator UpdateCannonList()
	{
		// Every slot starts as empty; only the slots found in the inventory below are switched to
		// the occupied sprite.
		for (int i = 0, count = arrayImageCannonSlot.Length; i < count; ++i)
		{
			arrayImageCannonSlot[i].sprite = spriteCannonEmpty;
			arrayImageCannonSlot[i].SetNativeSize ();
		}

		// Slots stay disabled and the explanation text stays visible until the princess level
		// reaches the configured cannon level, and in that case nothing else is shown.
		bool activeSlot = N5Inven.Static.princessLevel >= N5Config.Static.cannonActiveLevel;
		foreach (Button btn in arrayButtonCannonSlot)
		{
			btn.interactable = activeSlot;
		}
		textCannonNonActiveMessage.gameObject.SetActive (!activeSlot);

		if (!activeSlot) 
			yield break;


		// Sorting by slot lets the bounce animation run from the lowest slot index upward;
		// cannonSlot is used directly as an index into both slot arrays, so it must lie within
		// their bounds.
		List<N5Inven.Cannon> cannonSortedList = N5Inven.Static.GetCannonList ();
		cannonSortedList.Sort ((inLeft, inRight) => {
			return inLeft.cannonSlot.CompareTo(inRight.cannonSlot);
		});
		
		using (List<N5Inven.Cannon>.Enumerator e = cannonSortedList.GetEnumerator ()) {
			while(e.MoveNext ()) {
				N5Inven.Cannon cannon = e.Current;
				
				Button btnCannon = arrayButtonCannonSlot [cannon.cannonSlot];
				arrayImageCannonSlot[cannon.cannonSlot].sprite = spriteCannonOccufied;
				arrayImageCannonSlot[cannon.cannonSlot].SetNativeSize ();

				// The tween runs from 1.5 times the current scale back down to it over 0.2
				// seconds, so the slot ends at its normal size.
				Vector3 originalScale = arrayImageCannonSlot[cannon.cannonSlot].transform.localScale;
				TweenScale tweenScale = TweenScale.Begin ( arrayImageCannonSlot[cannon.cannonSlot].gameObject, 0.2f, originalScale);
				tweenScale.from = originalScale * 1.5f;
				tweenScale.style = UITweener.Style.Once;
				tweenScale.method = UITweener.Method.BounceIn;
				
				// Each occupied slot waits 0.1 real seconds, so three cannons take about 0.3
				// seconds before the next stage begins.
				float startWait = Time.realtimeSinceStartup;
				while( (Time.realtimeSinceStartup - startWait) < 0.1f ) {
					yield return null;
				}
			}
		}
		
		
		// The last selected slot is kept when it still holds a cannon; otherwise the lowest
		// occupied slot is used, and recentCannon stays null when every slot is empty.
		var recentCannon = N5Inven.Static.GetCannonFromSlot (cannonRecentSelected);
		if (recentCannon == null) {
			for (int i=0; i<arrayImageCannonSlot.Length; ++i) {
				recentCannon = N5Inven.Static.GetCannonFromSlot (i);
				if( recentCannon != null)
					break;
			}
		}


		GameSaveData saveData = N5Application.Static.saveData;
		// The purchase guide opens only when no cannon is owned, the guide is not already showing,
		// it has been shown fewer times than the configured limit, and the cannon guide has
		// already reached its own count; the counter is increased and saved each time it opens.
		if (cannonSortedList.Count < 1
			&& !rootGuideCannonPurchase.activeSelf
		    && (saveData.guideKnightManageCannonPurchase < N5Config.Static.displayCannonPurchaseGuideCount)
		    && (saveData.guideKnightManageCannon >= N5Config.Static.displayCannonGuideCount) ) {
			yield return null;
			
			saveData.guideKnightManageCannonPurchase++;
			
			rootGuideCannonPurchase.SetActive(true);
			
			N5Application.Static.Save();
		}
		
		// With no cannon at all the cannonball list and the damage display are left untouched.
		if (recentCannon != null) {
			cannonRecentSelected = recentCannon.cannonSlot;
			
			// Stopping by name ends a fill that is still running from an earlier call, so two
			// fills cannot add items to the same list at once; the yield makes RefreshCannonDamage
			// run only after the new fill has finished.
			StopCoroutine("CoroutineDisplayCannonball");
			yield return StartCoroutine("CoroutineDisplayCannonball", recentCannon);
			
			RefreshCannonDamage ();
		}
	}
	
	/// <summary>
	/// Builds one list item for each ball the cannon holds, then adds empty items up to the
	/// configured maximum, and finally marks the given cannon's slot as selected.
	/// </summary>
	public IEnumerator CoroutineDisplayCannonball(N5Inven.Cannon inCannon)
	{	
		listListItemCannonball.Clear ();
		
		var haveBallList = inCannon.GetBallList ();

		int ballCount = 0;
		using (List<N5Inven.CannonBall>.Enumerator e = haveBallList.GetEnumerator ()) {
			while(e.MoveNext ()) {
				N5Inven.CannonBall inCannonBall = e.Current;

				// Passing false to SetParent keeps the template's local layout under the content
				// object instead of its world position.
				GameObject obj = GameObject.Instantiate (cannonBallTemplate);
				obj.transform.SetParent (cannonBallContents.transform, false);
				N5UIListItemCannonball item = obj.GetComponent<N5UIListItemCannonball> ();
				obj.SetActive (true);

				listListItemCannonball.Add (item);

				item.Initialize(inCannon, inCannonBall);
				
				
				++ballCount;
				// Each item waits 0.025 real seconds, so items appear in sequence rather than all
				// in one frame.
				float startWait = Time.realtimeSinceStartup;
				while( (Time.realtimeSinceStartup - startWait) < 0.025f) {
					yield return null;
				}
			}
		}
		


		// Placeholders are created with a null ball. For example, with a maximum of 6 and 4 owned
		// balls, two empty items are added; when the owned count is at or above the maximum, none
		// are added.
		for(int i = ballCount; i<N5Config.Static.cannonCannonballHaveMax; ++i) {
			GameObject obj = GameObject.Instantiate (cannonBallTemplate);
			obj.transform.SetParent (cannonBallContents.transform, false);
			N5UIListItemCannonball item = obj.GetComponent<N5UIListItemCannonball> ();
			obj.SetActive (true);
			
			listListItemCannonball.Add (item);
			item.Initialize(inCannon, null);
			
			
			float startWait = Time.realtimeSinceStartup;
			while( (Time.realtimeSinceStartup - startWait) < 0.025f) {
				yield return null;
			}
		}



		// The selected slot pulses between scale 1 and 1.05 every 0.25 seconds and cannot be
		// pressed again. Every other slot loses any earlier pulse tween, goes back to scale 1 and
		// becomes clickable.
		for (int i=0; i<arrayButtonCannonSlot.Length; ++i) {
			if( i == inCannon.cannonSlot) {
				TweenScale tween = TweenScale.Begin (arrayButtonCannonSlot[i].gameObject, 0.25f, Vector3.one * 1.05f);
				tween.from = Vector3.one;
				tween.style = UITweener.Style.PingPong;
				arrayButtonCannonSlot[i].interactable = false;

			}
			else 
			{
				TweenScale tween = arrayButtonCannonSlot[i].gameObject.GetComponent<TweenScale>();
				if( tween != null) {
					tween.transform.localScale = Vector3.one;
					Destroy( tween );
				}
				arrayButtonCannonSlot[i].interactable = true;
			}
		}
		
		yield return null;
	}




	/// <summary>
	/// The passes share listItemCountForScroll, which counts created entries so that only the first
	/// eight are staggered, and they use listKeyColumnSpecial after owned ids have been removed
	/// from it.
	/// </summary>
	public IEnumerator UpdateKnightList()
	{
		// With one or fewer knights in the manager, the owned-count check is skipped for every
		// owned entry.
		bool isIgnoreHaveCheck = GetTotalInKnightManager () <= 1;
		int listItemCountForScroll = 0;
		
		
		bool isFlashTipNotiDisplayed = false;
		
		
		int numHaveKnight = N5Inven.Static.GetHaveKnight ();
		int numMaxKnightOfPrincess = N5Data.Static.GetMaxKnightLevelTable (N5Inven.Static.princessLevel);
		
		// Deleting is possible only in the NORMAL display, and only when the number of owned
		// knights is above the table maximum for the current princess level.
		buttonKnightManageDelete.interactable = (numHaveKnight > numMaxKnightOfPrincess) && (knightDisplay == KnightDisplay.NORMAL);
		
		
		tipKnightManageRemove.SetActive (false);
		textKnightDisplaySpecialNewArrive.gameObject.SetActive (false);


		
		// A 0.2 second real-time pause runs before any entry is created.
		float cacheRealtimeSinceStartup = Time.realtimeSinceStartup;
		while ((Time.realtimeSinceStartup - cacheRealtimeSinceStartup) < 0.2f) {
			yield return null;
		}
		


		// Walking backwards lets RemoveAt drop owned special knights without skipping the next
		// element; int.Parse throws if a key is not numeric.
		List<string> listKeyColumnSpecial = N5Data.Static.GetKnightListFromType ("sp");
		for(int i=listKeyColumnSpecial.Count-1;i>=0;--i) {
			int knightKeyColumn = int.Parse( listKeyColumnSpecial[i] );
			
			if( listKnightHaveID.Contains (knightKeyColumn) ) {
				listKeyColumnSpecial.RemoveAt(i);
			}
		}
		
		// Orders by sort level from high to low and breaks ties by the larger id first. For
		// example, levels 3, 2 and 2 with ids 101, 105 and 103 give 101, 105, 103.
		listKeyColumnSpecial.Sort ((left, right) =>{
			int priorityLeft = N5Data.Static.GetSortLevelKnight(int.Parse(left));
			int priorityRight = N5Data.Static.GetSortLevelKnight(int.Parse(right));
			
			if( priorityLeft == priorityRight ){
				return int.Parse(right).CompareTo(int.Parse(left));
			}
			else {
				return priorityRight.CompareTo(priorityLeft);
			}
		});
		
		
		using (List<string>.Enumerator e = listKeyColumnSpecial.GetEnumerator ()) {
			while(e.MoveNext ()) {
				int knightKeyColumn = int.Parse( e.Current );
				
				
				bool isOpenKnight = N5Data.Static.GetDisplayLevelKnight(knightKeyColumn) > 0;
				bool isHaveKnight = listKnightHaveID.Contains (knightKeyColumn);
				
				
				// The new-arrival label for specials turns on for any open, unowned special that
				// is newly unlocked at this level, even when the current display type filters it
				// out.
				if(isOpenKnight
				   && !isHaveKnight
				   && N5Data.Static.IsNewUnlockedSpecial(knightKeyColumn, N5Inven.Static.princessLevel))
				{
					textKnightDisplaySpecialNewArrive.gameObject.SetActive(true);
				}
				
				bool isDisplayByType = IsDisplayByType(knightDisplay, knightKeyColumn);
				
				// First pass: open specials of the shown type whose required level the princess
				// has already reached.
				if( isOpenKnight
				   && isDisplayByType
				   && !isHaveKnight
				   && (N5Data.Static.GetReqLevelFromKnightTable(knightKeyColumn) <= N5Inven.Static.princessLevel) ) {
					
					GameObject obj = GameObject.Instantiate (knightTemplateSpecial);
					obj.transform.SetParent (knightContents.transform, false);
					N5UIListItemKnight item = obj.GetComponent<N5UIListItemKnight>();
					{
						bool isValidLevelUpLevel = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable(knightKeyColumn);
						bool isValidSKPriceLevelUpLevel = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2(knightKeyColumn);
						int priceType = N5Data.Static.GetPriceTypeGoldFromKnightTable(knightKeyColumn);
						// The gold price is used once the second required level is reached, and
						// the gem price before that; the formatted text is then replaced by a
						// level label while the first required level is not yet met.
						long priceLong = isValidSKPriceLevelUpLevel ? N5Data.Static.GetPriceGoldFromKnightTable(knightKeyColumn) : N5Data.Static.GetPriceGemFromKnightTable(knightKeyColumn);
						string knightBuyPrice = null;
						SetDigitWithScaling(priceLong, out knightBuyPrice);
						
						string knightSellPrice = null;
						SetDigitWithScaling(N5Data.Static.GetSellPriceGoldFromKnightTable(knightKeyColumn), out knightSellPrice);

						knightBuyPrice = isValidLevelUpLevel ? knightBuyPrice : "等级." + N5Data.Static.GetReqLevelFromKnightTable(knightKeyColumn);
						item.Initialize(knightKeyColumn, this, false, isValidLevelUpLevel, isValidSKPriceLevelUpLevel, knightBuyPrice, knightSellPrice);
						{
							item.SetEnableBuy(isValidLevelUpLevel);
							
							obj.SetActive(true);
							
							if(N5Data.Static.IsNewUnlockedSpecial(knightKeyColumn, N5Inven.Static.princessLevel)) {
								item.SetNewArrived();
							}
							
							if( N5Data.Static.IsNewArriveKnight(knightKeyColumn) ) {
								item.SetNewText();
							}
							
							dicListItemKnight.Add(knightKeyColumn, item);
							
							// Only the first eight entries overall wait 0.025 seconds each; the
							// rest are created without pausing.
							if(listItemCountForScroll < 8)
							{
								cacheRealtimeSinceStartup = Time.realtimeSinceStartup;
								while(Time.realtimeSinceStartup - cacheRealtimeSinceStartup < 0.025f){
									yield return null;
								}
							}
						}
					}
					++listItemCountForScroll;
				}
			}
		}
		
		

		// In the NORMAL display, owned knights are ordered by whether they are newly arrived, then
		// by sort level from high to low, then by the larger id first.
		if (knightDisplay == KnightDisplay.NORMAL) {
			listKnightHaveID.Sort ((int left, int right) => {
				bool isNewArriveLeft = listNewKnightId.Contains(left);
				bool isNewArriveRight = listNewKnightId.Contains(right);
				
				if(isNewArriveLeft == isNewArriveRight) {
					int knightDisplayLevelLeft = N5Data.Static.GetSortLevelKnight(left);
					int knightDisplayLevelRight = N5Data.Static.GetSortLevelKnight(right);
					
					if(knightDisplayLevelLeft == knightDisplayLevelRight) {
						return right.CompareTo(left);
					}
					
					return knightDisplayLevelRight.CompareTo(knightDisplayLevelLeft);
				}
				else if( isNewArriveLeft ) {
					return 1;
				}
				
				return -1;
			});
		}
		
		
		
		using (List<int>.Enumerator e = listKnightHaveID.GetEnumerator ()) {
			while(e.MoveNext ()) {
				int knightKeyColumn = e.Current;
				
				// Second pass: every owned knight of the shown type, using the special template
				// for "sp" knights and the normal template for the rest.
				if( !IsDisplayByType(knightDisplay, knightKeyColumn) ) {
					continue;
				}
				
				bool isTypeFromKnightTable = N5Data.Static.IsTypeFromKnightTable("sp", knightKeyColumn);
				
				GameObject obj = null;
				if (isTypeFromKnightTable) {
					obj = GameObject.Instantiate (knightTemplateSpecial);
				} else {
					obj = GameObject.Instantiate (knightTemplate);
				}
				
				obj.transform.SetParent (knightContents.transform, false);
				N5UIListItemKnight item = obj.GetComponent<N5UIListItemKnight>();
				
				if( item != null )
				{
					bool isNewArrive = listNewKnightId.Contains(knightKeyColumn);
					bool isValidLevelUpLevel = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable(knightKeyColumn);
					bool isValidSKPriceLevelUpLevel = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2(knightKeyColumn);
					int priceType = N5Data.Static.GetPriceTypeGoldFromKnightTable(knightKeyColumn);
					long priceLong = isValidSKPriceLevelUpLevel ? N5Data.Static.GetPriceGoldFromKnightTable(knightKeyColumn) : N5Data.Static.GetPriceGemFromKnightTable(knightKeyColumn);
					string knightBuyPrice = null;
					SetDigitWithScaling(priceLong, out knightBuyPrice);
					
					string knightSellPrice = null;
					SetDigitWithScaling(N5Data.Static.GetSellPriceGoldFromKnightTable(knightKeyColumn), out knightSellPrice);

					knightBuyPrice = isValidLevelUpLevel ? knightBuyPrice : "等级." + N5Data.Static.GetReqLevelFromKnightTable(knightKeyColumn);
					
					item.Initialize(knightKeyColumn, this, isNewArrive, isValidLevelUpLevel, isValidSKPriceLevelUpLevel, knightBuyPrice, knightSellPrice);
					
					// Ids missing from either count dictionary are shown with a count of 0.
					int haveCount = dicKnightHaveID.ContainsKey(knightKeyColumn) ? dicKnightHaveID[knightKeyColumn] : 0;
					int reserveCount = dicKnightHaveIDReserve.ContainsKey(knightKeyColumn) ? dicKnightHaveIDReserve[knightKeyColumn] : 0;
					item.SetHave(haveCount, reserveCount, isIgnoreHaveCheck);
					item.SetEnableBuy(isValidLevelUpLevel);
					
					// 특수 기사의 경우, 업그레이드 버튼 활성, 구매 버튼 비활성
					if( isTypeFromKnightTable ) {
						item.SetDeactiveBuy();
						item.SetActiveUpgrade(true);
					}
					
					
					dicListItemKnight.Add(knightKeyColumn, item);
					
					
					// The removal tip appears at most once per call, either on the first run while
					// new knights exist or whenever the owned count is above the level maximum.
					bool isDisplayFlashTipNoti = (N5Application.Static.saveData.tipKnightManageDisplay < 1) ? (listNewKnightId.Count>0) : false;
					if( !isFlashTipNotiDisplayed )
					{
						if( isDisplayFlashTipNoti || (numHaveKnight > numMaxKnightOfPrincess) )
						{
							isFlashTipNotiDisplayed = true;
							N5Application.Static.Save();
							tipKnightManageRemove.SetActive (true);
						}
					}
				}
				
				
				obj.SetActive (true);
				
				if(listItemCountForScroll < 8)
				{
					cacheRealtimeSinceStartup = Time.realtimeSinceStartup;
					while(Time.realtimeSinceStartup - cacheRealtimeSinceStartup < 0.025f){
						yield return null;
					}
				}
				
				++listItemCountForScroll;
			}
		}





		// Third pass: specials skipped by the first pass, so it leaves out ids already in the
		// dictionary along with owned ones.
		using (List<string>.Enumerator e = listKeyColumnSpecial.GetEnumerator ()) {
			while(e.MoveNext ()) {
				int knightKeyColumn = int.Parse( e.Current );
				
				bool isOpenKnight = N5Data.Static.GetDisplayLevelKnight(knightKeyColumn) > 0;
				bool isDisplayByType = IsDisplayByType(knightDisplay, knightKeyColumn);
				bool isDicContainsListItemKnight = dicListItemKnight.ContainsKey (knightKeyColumn);
				bool isReqLevelLarge = N5Data.Static.GetReqLevelFromKnightTable(knightKeyColumn) > N5Inven.Static.princessLevel;
				// Together with the line above, this keeps specials whose required level is above
				// the princess level by 1 to 15; at level 10, required levels 11 through 25
				// qualify, and newly arrived specials are shown at any required level.
				bool isReqLevelWithinSixteen = N5Data.Static.GetReqLevelFromKnightTable(knightKeyColumn) < (N5Inven.Static.princessLevel + 16);
				bool isLeastLevelUnderLimit = isReqLevelLarge && isReqLevelWithinSixteen;
				bool isNewArrive = N5Data.Static.IsNewArriveKnight( knightKeyColumn );
				bool isHaveKnight = listKnightHaveID.Contains (knightKeyColumn);
				
				
				
				if(isOpenKnight
				   && !isHaveKnight
				   && N5Data.Static.IsNewUnlockedSpecial(knightKeyColumn, N5Inven.Static.princessLevel))
				{
					textKnightDisplaySpecialNewArrive.gameObject.SetActive(true);
				}
				
				if( isOpenKnight
				   && isDisplayByType
				   && (!isDicContainsListItemKnight)
				   && (!isHaveKnight)
				   && (isLeastLevelUnderLimit || isNewArrive) )
				{
					
					GameObject obj = GameObject.Instantiate (knightTemplateSpecial);
					obj.transform.SetParent (knightContents.transform, false);
					N5UIListItemKnight item = obj.GetComponent<N5UIListItemKnight>();
					
					bool isValidLevelUpLevel = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable(knightKeyColumn);
					bool isValidSKPriceLevelUpLevel = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2(knightKeyColumn);
					int priceType = N5Data.Static.GetPriceTypeGoldFromKnightTable(knightKeyColumn);
					long priceLong = isValidSKPriceLevelUpLevel ? N5Data.Static.GetPriceGoldFromKnightTable(knightKeyColumn) : N5Data.Static.GetPriceGemFromKnightTable(knightKeyColumn);
					string knightBuyPrice = null;
					SetDigitWithScaling(priceLong, out knightBuyPrice);
					
					string knightSellPrice = null;
					SetDigitWithScaling(N5Data.Static.GetSellPriceGoldFromKnightTable(knightKeyColumn), out knightSellPrice);
					
					knightBuyPrice = isValidLevelUpLevel ? knightBuyPrice : "等级." + N5Data.Static.GetReqLevelFromKnightTable(knightKeyColumn);
					item.Initialize(knightKeyColumn, this, false, isValidLevelUpLevel, isValidSKPriceLevelUpLevel, knightBuyPrice, knightSellPrice);
					{
						item.SetEnableBuy(isValidLevelUpLevel);
						
						obj.SetActive(true);
						
						if(N5Data.Static.IsNewUnlockedSpecial(knightKeyColumn, N5Inven.Static.princessLevel)) {
							item.SetNewArrived();
						}
						
						if( N5Data.Static.IsNewArriveKnight(knightKeyColumn) ) {
							item.SetNewText();
						}
						
						dicListItemKnight.Add(knightKeyColumn, item);
						
						if(listItemCountForScroll < 8)
						{
							cacheRealtimeSinceStartup = Time.realtimeSinceStartup;
							while(Time.realtimeSinceStartup - cacheRealtimeSinceStartup < 0.025f){
								yield return null;
							}
						}
					}
					++listItemCountForScroll;
				}
			}
		}
		
		// Stores the number of entries made by the special and owned passes, before any unowned
		// normal knight is added.
		knightStrongestOnManage = listItemCountForScroll;
		
		
		
		// Normal염기를 모두 생성하자
		List<string> listKeyColumnNormal = N5Data.Static.GetKeyColumnListFromKnightTable ();
		// Uses the same ordering as the special list: higher sort level first, then larger id.
		listKeyColumnNormal.Sort ((left, right) =>{
			int priorityLeft = N5Data.Static.GetSortLevelKnight(int.Parse(left));
			int priorityRight = N5Data.Static.GetSortLevelKnight(int.Parse(right));
			
			if( priorityLeft == priorityRight ){
				return int.Parse(right).CompareTo(int.Parse(left));
			}
			else {
				return priorityRight.CompareTo(priorityLeft);
			}
		});
		
		using (List<string>.Enumerator e = listKeyColumnNormal.GetEnumerator ()) {
			while(e.MoveNext ()) {
				
				int knightKeyColumn = int.Parse( e.Current );
				
				// Fourth pass: open, unowned, non-special knights of the shown type, leaving out
				// id 99999 and the configured default knight.
				if( (N5Data.Static.GetDisplayLevelKnight(knightKeyColumn)>0)
				   && IsDisplayByType(knightDisplay, knightKeyColumn)
				   && knightKeyColumn != 99999
				   && knightKeyColumn != N5Config.Static.defaultKnightId
				   && !listKnightHaveID.Contains(knightKeyColumn)
				   && !N5Data.Static.IsTypeFromKnightTable("sp", knightKeyColumn) ) {
					
					GameObject obj = GameObject.Instantiate (knightTemplate);
					obj.transform.SetParent (knightContents.transform, false);
					N5UIListItemKnight item = obj.GetComponent<N5UIListItemKnight>();
					
					bool isValidLevelUpLevel = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable(knightKeyColumn);
					bool isValidSKPriceLevelUpLevel = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2(knightKeyColumn);
					int priceType = N5Data.Static.GetPriceTypeGoldFromKnightTable(knightKeyColumn);
					long priceLong = isValidSKPriceLevelUpLevel ? N5Data.Static.GetPriceGoldFromKnightTable(knightKeyColumn) : N5Data.Static.GetPriceGemFromKnightTable(knightKeyColumn);
					string knightBuyPrice = null;
					SetDigitWithScaling(priceLong, out knightBuyPrice);
					
					string knightSellPrice = null;
					SetDigitWithScaling(N5Data.Static.GetSellPriceGoldFromKnightTable(knightKeyColumn), out knightSellPrice);
					
					knightBuyPrice = isValidLevelUpLevel ? knightBuyPrice : "等级." + N5Data.Static.GetReqLevelFromKnightTable(knightKeyColumn);

					if (item != null) {
						item.Initialize (knightKeyColumn, this, false, isValidLevelUpLevel, isValidSKPriceLevelUpLevel, knightBuyPrice, knightSellPrice);
						item.SetHave (0, 0, false);
						item.SetEnableBuy (isValidLevelUpLevel);
						
						if (N5Data.Static.IsNewArriveKnight (knightKeyColumn)) {
							item.SetNewText ();
							
							// The normal new-arrival label turns on at the first newly arrived
							// normal knight and then stays on.
							if (!textKnightDisplayNormalNewArrive.gameObject.activeSelf) {
								textKnightDisplayNormalNewArrive.gameObject.SetActive (true);
							}
						}
						
						dicListItemKnight.Add (knightKeyColumn, item);
					
					}
					obj.SetActive (true);
					
					
					if(listItemCountForScroll < 8)
					{
						cacheRealtimeSinceStartup = Time.realtimeSinceStartup;
						while(Time.realtimeSinceStartup - cacheRealtimeSinceStartup < 0.025f){
							yield return null;
						}
					}
					++listItemCountForScroll;
				}
			}
		}
		
		yield return null;
	}
}

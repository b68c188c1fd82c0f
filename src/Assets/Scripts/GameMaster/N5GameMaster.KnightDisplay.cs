/*
 * Builds the knight management list as a Unity coroutine, spawning one UI row per knight under
 * knightContents in four passes: unlocked special knights the player does not own, owned knights,
 * unowned special knights close to the princess level or newly arrived, then the remaining normal
 * table knights. Every row with a list item component goes into dicListItemKnight by id, and the
 * upgrade coroutines later use that dictionary to find, highlight and scroll to a row. The file
 * also runs the gacha reveal, which spends gems and adds the drawn knight, and the upgrade effect,
 * which waits until onArrangeKnightItem turns false. All waits measure Time.realtimeSinceStartup,
 * so they advance at their real-time rate regardless of Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class N5GameMaster {

    /// <summary>
    /// dicListItemKnight.Add throws on a duplicate key, so the dictionary must hold none of the ids
    /// added here when this starts.
    /// </summary>
    IEnumerator CoroutineKnightDisplay() {
        Debug.Log("lordetec--N5GameMaster--CoroutineKnightDisplay");
        MyAdvertisementManager.OnShowNativeAds(2);

        bool noHaveKnight = false;
        // True when the manager holds zero or one knight; it is later passed to SetHave on every
        // owned row.
        noHaveKnight = GetTotalInKnightManager ( ) <= 1;


        // Counts rows built so far; only the first eight rows get a short pause, after which the
        // remaining rows are built without yielding.
        int countFrame = 0;
        bool newArriveKnight = false;


        int haveCount = N5Inven.Static.GetHaveKnight();
        int maxOnManage = N5Data.Static.GetMaxKnightLevelTable ( N5Inven.Static.princessLevel );

        // The delete button is usable only in NORMAL display and only when owned knights exceed
        // the cap for the princess level, e.g. 12 owned against a cap of 10.
        buttonKnightManageDelete.interactable = haveCount > maxOnManage && knightDisplay == KnightDisplay.NORMAL;
        tipKnightManageRemove.SetActive(false);


        textKnightDisplaySpecialNewArrive.gameObject.SetActive (false);

        // Waits 0.2 s of real time before building any rows.
        float t = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - t < 0.2f) yield return null;

        List<string> listKnightIDs = N5Data.Static.GetKnightListFromType( "sp" );
        // Drops ids the player already owns; walking backwards keeps RemoveAt from shifting
        // unvisited entries.
        for (int i = listKnightIDs.Count - 1; i >= 0; --i) {
            if (listKnightHaveID.Contains(int.Parse(listKnightIDs[i]))) {
                listKnightIDs.RemoveAt(i);
            }
        }

        // Sorts ids by numeric value, highest first: "120" comes before "9", where a plain string
        // sort would put "9" first.
        listKnightIDs.Sort((a, b)=> {
            if (int.Parse(a) < int.Parse(b)) return 1;
            if (int.Parse(a) > int.Parse(b)) return -1;
            return 0;
        });
        foreach (string strtempID in listKnightIDs) {
            int id =  int.Parse( strtempID );
            bool displayMe = N5Data.Static.GetDisplayLevelKnight(id) > 0;
            // The special new-arrival label depends only on display level, ownership and the
            // new-unlock check, so it can turn on even when the current display filter hides that
            // knight.
            if ( displayMe && !listKnightHaveID.Contains( id ) && N5Data.Static.IsNewUnlockedSpecial( id, N5Inven.Static.princessLevel ) ) {
                textKnightDisplaySpecialNewArrive.gameObject.SetActive ( true );
            }

            // Pass one: special knights whose required level the princess has already reached.
            if ( displayMe && IsDisplayByType ( knightDisplay, id ) && !listKnightHaveID.Contains(id) && N5Data.Static.GetReqLevelFromKnightTable( id ) <= N5Inven.Static.princessLevel) {

                GameObject template = Instantiate(knightTemplateSpecial);
                template.transform.SetParent(knightContents.transform, false);

                N5UIListItemKnight listItemKnight = template.GetComponent<N5UIListItemKnight>();

                bool levelOK = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable( id );
                // The second required level chooses gold or gem pricing; e.g. at princess level 20
                // with a second requirement of 25, the gem price is shown.
                bool isGoldCost = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2( id );
                int pricetype = N5Data.Static.GetPriceTypeGoldFromKnightTable( id );
                long price = ( isGoldCost ) ? N5Data.Static.GetPriceGoldFromKnightTable( id ) : N5Data.Static.GetPriceGemFromKnightTable( id );
                string strPrice = null;
                // SetDigitWithScaling writes the formatted price text through its out parameter.
                SetDigitWithScaling ( price, out strPrice );
                      
                string sell_strPrice = null;
                SetDigitWithScaling ( N5Data.Static.GetSellPriceGoldFromKnightTable( id ), out sell_strPrice );

                // Below the required level the price text becomes a level label, e.g. "等级.15" for
                // a requirement of 15.
                strPrice = ( levelOK ) ? strPrice : "等级." + N5Data.Static.GetReqLevelFromKnightTable( id );
                    
                listItemKnight.Initialize( id, this, false, levelOK, isGoldCost, strPrice, sell_strPrice);
                listItemKnight.SetEnableBuy( levelOK );
                template.SetActive(true);

                if ( N5Data.Static.IsNewUnlockedSpecial(id, N5Inven.Static.princessLevel) ) {
                    listItemKnight.SetNewArrived();
                }

                if ( N5Data.Static.IsNewArriveKnight ( id ) ) {
                    listItemKnight.SetNewText();
                }
                dicListItemKnight.Add ( id, listItemKnight );
                

                // Each of the first eight rows waits 0.025 s, so the list visibly fills in over
                // several frames.
                if ( countFrame < 8 ) {
                    t = Time.realtimeSinceStartup;
                    while (Time.realtimeSinceStartup - t < 0.025f) yield return null;
                }
                ++countFrame;
            }

        }


        // In NORMAL mode the shared listKnightHaveID is sorted in place by descending id, so the
        // new order remains for later readers; other modes keep its existing order.
        if ( knightDisplay == KnightDisplay.NORMAL ) {
            listKnightHaveID.Sort((a, b)=> {
                if (a < b) return 1;
                if (a > b) return -1;
                return 0;
            });
        }
        foreach ( int id in listKnightHaveID ) {
            if ( !IsDisplayByType ( knightDisplay, id ) ) {
                continue;
            }

            // Owned special knights use the special template, lose the buy button and show the
            // upgrade control.
            bool isSpecial = N5Data.Static.IsTypeFromKnightTable( "sp", id );
            GameObject template = Instantiate( isSpecial ? knightTemplateSpecial : knightTemplate );
            template.transform.SetParent(knightContents.transform, false);

            N5UIListItemKnight listItemKnight = template.GetComponent<N5UIListItemKnight>();

            // A template without the list item component is still activated, but it gets no setup
            // and no dictionary entry.
            if ( listItemKnight != null ) {
                bool isNew = listNewKnightId.Contains( id );
                bool levelOK = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable( id );
                bool isGoldCost = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2( id );
                int pricetype = N5Data.Static.GetPriceTypeGoldFromKnightTable( id );
                long price = ( isGoldCost ) ? N5Data.Static.GetPriceGoldFromKnightTable( id ) : N5Data.Static.GetPriceGemFromKnightTable( id );
                string strPrice = null;
                SetDigitWithScaling ( price, out strPrice );

                string sell_strPrice = null;
                SetDigitWithScaling ( N5Data.Static.GetSellPriceGoldFromKnightTable( id ), out sell_strPrice );

                strPrice = ( levelOK ) ? strPrice : "等级." + N5Data.Static.GetReqLevelFromKnightTable( id );

                listItemKnight.Initialize( id, this, isNew, levelOK, isGoldCost, strPrice, sell_strPrice);

                // Ids missing from the owned or reserve dictionaries count as zero.
                int countHave = dicKnightHaveID.ContainsKey( id ) ? dicKnightHaveID [ id ] : 0;
                int countReserve = dicKnightHaveIDReserve.ContainsKey( id ) ? dicKnightHaveIDReserve [ id ] : 0;
                listItemKnight.SetHave ( countHave, countReserve, noHaveKnight );
                listItemKnight.SetEnableBuy( levelOK );
                if ( isSpecial ) {
                    listItemKnight.SetDeactiveBuy();
                    listItemKnight.SetActiveUpgrade( true );
                }
                dicListItemKnight.Add ( id, listItemKnight );

                // The manage tip appears when the saved tip counter is below 1 and new knights
                // exist, or when owned knights exceed the cap; newArriveKnight latches, so Save
                // runs and the tip is switched on at most once per build.
                bool showTip = N5Application.Static.saveData.tipKnightManageDisplay < 1 && listNewKnightId.Count > 0;
                if ( !newArriveKnight && ( showTip || haveCount > maxOnManage ) ) {
                    newArriveKnight = true;
                    N5Application.Static.Save();
                    tipKnightManageRemove.SetActive(true);
                }
            }
            template.SetActive(true);


            // This pause and counter sit outside the component check, so the owned rows always
            // count toward the eight paused rows.
            if ( countFrame < 8 ) {
                t = Time.realtimeSinceStartup;
                while (Time.realtimeSinceStartup - t < 0.025f) yield return null;
            }
            ++countFrame;
        }


        // Pass three walks the same filtered, descending special list, and notListed skips ids
        // already added in pass one.
        foreach (string strtempID in listKnightIDs) {
            int id =  int.Parse( strtempID );
            bool displayMe = N5Data.Static.GetDisplayLevelKnight(id) > 0;
            if ( displayMe && !listKnightHaveID.Contains( id ) && N5Data.Static.IsNewUnlockedSpecial( id, N5Inven.Static.princessLevel ) ) {
                textKnightDisplaySpecialNewArrive.gameObject.SetActive ( true );
            }

            bool notListed = IsDisplayByType ( knightDisplay, id ) && !dicListItemKnight.ContainsKey( id );
            int reqLevel = N5Data.Static.GetReqLevelFromKnightTable( id );
            // The level window is strictly above the princess level and below it plus 16; at level
            // 10 it covers required levels 11 through 25.
            bool nearLevel = reqLevel > N5Inven.Static.princessLevel && reqLevel < N5Inven.Static.princessLevel + 16;
            // Newly arrived knights qualify whatever their required level.
            nearLevel |= N5Data.Static.IsNewArriveKnight ( id );

            if ( displayMe && notListed && !listKnightHaveID.Contains(id) && nearLevel ) {

                GameObject template = Instantiate(knightTemplateSpecial);
                template.transform.SetParent(knightContents.transform, false);

                N5UIListItemKnight listItemKnight = template.GetComponent<N5UIListItemKnight>();

                bool levelOK = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable( id );
                bool isGoldCost = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2( id );
                int pricetype = N5Data.Static.GetPriceTypeGoldFromKnightTable( id );
                long price = ( isGoldCost ) ? N5Data.Static.GetPriceGoldFromKnightTable( id ) : N5Data.Static.GetPriceGemFromKnightTable( id );
                string strPrice = null;
                SetDigitWithScaling ( price, out strPrice );

                string sell_strPrice = null;
                SetDigitWithScaling ( N5Data.Static.GetSellPriceGoldFromKnightTable( id ), out sell_strPrice );

                // Knights admitted through the level window are still locked, so they show the
                // level label instead of a price.
                strPrice = ( levelOK ) ? strPrice : "等级." + N5Data.Static.GetReqLevelFromKnightTable( id );

                listItemKnight.Initialize( id, this, false, levelOK, isGoldCost, strPrice, sell_strPrice);
                listItemKnight.SetEnableBuy( levelOK );
                template.SetActive(true);

                if ( N5Data.Static.IsNewUnlockedSpecial(id, N5Inven.Static.princessLevel) ) {
                    listItemKnight.SetNewArrived();
                }

                if ( N5Data.Static.IsNewArriveKnight ( id ) ) {
                    listItemKnight.SetNewText();
                }
                dicListItemKnight.Add ( id, listItemKnight );


                if ( countFrame < 8 ) {
                    t = Time.realtimeSinceStartup;
                    while (Time.realtimeSinceStartup - t < 0.025f) yield return null;
                }
                ++countFrame;
            }

        }

        // Stores the number of rows built by the first three passes; the normal pass below does
        // not affect this value.
        knightStrongestOnManage = countFrame;


        // Pass four takes every key in the knight table and sorts it by ascending numeric id.
        List<string> keyIDs = N5Data.Static.GetKeyColumnListFromKnightTable();

        keyIDs.Sort((a, b)=> {
            if (int.Parse(a) > int.Parse(b)) return 1;
            if (int.Parse(a) < int.Parse(b)) return -1;
            return 0;
        });
        foreach ( string ID in keyIDs )
        {
            int id = int.Parse(ID);
            bool displayMe = N5Data.Static.GetDisplayLevelKnight(id) > 0;
            
            // Skips id 99999, the configured default knight, owned knights and all special
            // knights, which the earlier passes cover.
            if ( displayMe && IsDisplayByType ( knightDisplay, id ) && 
                id != 99999 && 
                id != N5Config.Static.defaultKnightId && 
                !listKnightHaveID.Contains( id )  &&
                !N5Data.Static.IsTypeFromKnightTable( "sp", id) ) {

                GameObject template = Instantiate(knightTemplate);
                template.transform.SetParent(knightContents.transform, false);
                
                N5UIListItemKnight listItemKnight = template.GetComponent<N5UIListItemKnight>();

                bool levelOK = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable( id );
                bool isGoldCost = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2( id );
                int pricetype = N5Data.Static.GetPriceTypeGoldFromKnightTable( id );
                long price = ( isGoldCost ) ? N5Data.Static.GetPriceGoldFromKnightTable( id ) : N5Data.Static.GetPriceGemFromKnightTable( id );
                string strPrice = null;
                SetDigitWithScaling ( price, out strPrice );
                      
                string sell_strPrice = null;
                SetDigitWithScaling ( N5Data.Static.GetSellPriceGoldFromKnightTable( id ), out sell_strPrice );

                strPrice = ( levelOK ) ? strPrice : "等级." + N5Data.Static.GetReqLevelFromKnightTable( id );

                if(listItemKnight != null)
                {
                    listItemKnight.Initialize( id, this, false, levelOK, isGoldCost, strPrice, sell_strPrice);
                    // These knights are not owned, so both counts are zero.
                    listItemKnight.SetHave ( 0, 0, false );
                    listItemKnight.SetEnableBuy( levelOK );
                    if ( N5Data.Static.IsNewArriveKnight ( id ) ) {
                        listItemKnight.SetNewText();
                        // Any new normal knight that gets a row turns on the normal new-arrival
                        // label.
                        if ( !textKnightDisplayNormalNewArrive.gameObject.activeSelf ) {
                            textKnightDisplayNormalNewArrive.gameObject.SetActive ( true );
                        }
                    }
                    dicListItemKnight.Add ( id, listItemKnight );
                }
                template.SetActive(true);
                

                if ( countFrame < 8 ) {
                    t = Time.realtimeSinceStartup;
                    while (Time.realtimeSinceStartup - t < 0.025f) yield return null;
                }
                ++countFrame;
            }


        }

        // Yields one last frame after the list is complete.
        yield return null;
    }



    /// <summary>
    /// 騎士ガチャ
    /// </summary>
    IEnumerator CoroutineKnightGC() {
        // Escape stays blocked through the 1.45 s intro animation and the draw, then is re-enabled
        // before the result is shown.
        N5SceneManager.Static.protectESC = true;
        LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);
        rootGC.SetActive(true);
        animGCStart.gameObject.SetActive(true);
        float timeTweenFin = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - timeTweenFin < 1.45f) yield return null;
        animGCEnd.gameObject.SetActive(true);
        // The draw, the addition to the manager and the gem deduction happen together, right as
        // the end animation starts.
        int knightId = N5Data.Static.ThrowKnightGC();
        AddKnightInKnightManager ( knightId );
        N5Inven.Static.haveGem -= N5Config.Static.knightGCCost;
        Sprite icon = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(knightId));
        imageGCKnight.sprite = icon;
        // Keeps the drawn id in kinghtGetRecentID.
        kinghtGetRecentID = knightId;
        N5SceneManager.Static.protectESC = false;
        // Registers ON_CLICK_KNIGHT_GC_CONFIRM as the close action once escape works again.
        N5SceneManager.Static.RegisterClose ( ON_CLICK_KNIGHT_GC_CONFIRM );
        // Power shows as "?" for one second of real time before the actual value appears.
        textGCKnightPower.text = "?";
        timeTweenFin = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - timeTweenFin < 1.0f) yield return null;
        int power = N5Data.Static.GetPowerFromKnightTable(knightId);
        textGCKnightPower.text = power.ToString();
        Debug.Log("lordetec--N5GameMaster--CoroutineKnightGC==" + power);
        // A power of 30 or more plays the success sound; anything lower plays the fail sound.
        if ( power >= 30 ) {
            LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_SUCCESS);
        } else {
            LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_FAIL);
        }
        PlayEffectTextScaleByNGUITween ( Vector3.one, textGCKnightPower, 1.75f, 0f );
    }


    /// <summary>
    /// While onArrangeKnightItem is true this only waits, marking the target row once with
    /// SetIncreaseKnightPrev; afterwards it scrolls to the row and plays the increase effect.
    /// </summary>
    IEnumerator CoroutineIncreaseFrameKnightUpgrade ( int knightID ) {
        N5SceneManager.Static.protectESC = true;
        float time = Time.realtimeSinceStartup;
        bool highlight = false;
        while ( onArrangeKnightItem ) {

            if ( !highlight ) {
                foreach ( int k in dicListItemKnight.Keys ) {
                    if ( k == knightID ) {
                        dicListItemKnight [ k ].SetIncreaseKnightPrev( );
                        highlight = true;
                        break;
                    }
                }
            }

            yield return null;
        }

        int index = -1;
        N5UIListItemKnight listItemKnight = null;
        // The row index is the id's position in the dictionary's key enumeration, which the scroll
        // math treats as the row's position in the list.
        List<int> list = new List <int> (dicListItemKnight.Keys);
        for ( int i = 0; i < list.Count; ++i ) {
            if ( knightID == list [ i ] ) {
                index = i;
                listItemKnight = dicListItemKnight [ list [ index ] ];
                break;
            }
        }

        if ( index >= 0 ) {
            Vector3 pos = scrollRectKnightManage.content.anchoredPosition;
            // Each row is taken as 108 units tall, offset by 400 and clamped at zero: index 10
            // gives 108 × 9 − 400 = 572, while index 3 gives −184, which becomes 0.
            float goPos = ((108f * (index - 1)) - 400);
            goPos = Mathf.Clamp(goPos, 0, Mathf.Infinity);
            time = Time.realtimeSinceStartup;
            while ( Time.realtimeSinceStartup - time < 0.5f ) {
                // Moves a quarter of the remaining distance each frame for 0.5 s, so the content
                // eases toward the target rather than jumping.
                pos.y = Mathf.Lerp ( pos.y, goPos, 0.25f );
                scrollRectKnightManage.content.anchoredPosition = pos;
                yield return null;
            }

            if ( listItemKnight ) listItemKnight.EffectIncreaseKnight( );
            // Knights with a skill type below 1 also get a "+1" digit effect on their icon.
            if ( N5Data.Static.GetSkillType ( knightID ) < 1 ) AddDigitEffectNormal ( listItemKnight.knightIcon.transform, 1, "+" ); 
        }
        N5SceneManager.Static.protectESC = false;
        // The follow-up tip starts by name, and only when the first upgrade tip is visible and the
        // knight still has a row.
        if ( tipKnightUpgrade.activeSelf && dicListItemKnight.ContainsKey(knightID) ) StartCoroutine ("CoroutineTipKnightUpgrade", knightID);
    }

    /// <summary>
    /// Swaps the first upgrade tip for the second, keeping it on the knight's row each frame until
    /// the knight panel closes or any key is pressed.
    /// </summary>
    IEnumerator CoroutineTipKnightUpgrade ( int knightID ) {
        tipKnightUpgrade.SetActive ( false );
        tipKnightUpgrade1.SetActive ( true );
        while ( knightObject.activeSelf && !Input.anyKey ) {
            tipKnightUpgrade1.transform.position = dicListItemKnight [ knightID ].transform.position;
            yield return null;
        }
        tipKnightUpgrade1.SetActive ( false );
    }

}

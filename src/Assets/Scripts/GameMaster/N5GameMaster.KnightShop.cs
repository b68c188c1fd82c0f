/*
 * Runs the knight-manager and cannon-shop screens: buying cannons into slots, buying, selling and
 * upgrading knights, the gacha (GC) flow, and the special-knight detail panel. Knight counts live
 * in two parallel dictionaries, dicKnightHaveID for the active roster and dicKnightHaveIDReserve
 * for the reserve, keyed by the same ids and kept beside listKnightHaveID and the running totals
 * knightPowerOnManage and knightNumberOnManage. Buy and sell paths update these structures, mirror
 * changes into N5Inven's unit lists, charge or refund currency, and refresh the list items and
 * counters. Dialogs opened here register a close handler with N5SceneManager, and each matching
 * close or confirm method unregisters that same delegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

using Random = UnityEngine.Random;

public partial class N5GameMaster : LsState<N5GameMaster.State>
{
    /// <summary>
    /// Serves both as the cancel button and as the close handler registered when the buy dialog
    /// opens, so it unregisters itself to keep that registration balanced.
    /// </summary>
    public void ON_CLICK_CANNON_BUY_CANCEL()
    {
        Debug.Log("sasa--N5GameMaster--ON_CLICK_CANNON_BUY_CANCEL");
        cannonBuyConfirm.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_CANNON_BUY_CANCEL);
    }

    public void ON_CLICK_CANNON_BUY_CONFIRM()
    {
        Debug.Log("sasa--N5GameMaster--ON_CLICK_CANNON_BUY_CONFIRM");
        // The price is read before any change to the inventory, so it reflects how many cannons
        // are owned before this purchase.
        int cost = CalcCannonBuyPrice();
        if (N5Inven.Static.haveGold >= cost)
        {
            // Gold is only deducted after the balance check passes, so haveGold never goes
            // negative on this path.
            N5Inven.Static.haveGold -= cost;
            // cannonRecentSelected was set by ON_CLICK_CANNON_SELECT, which only opens this dialog
            // for a slot that has no cannon.
            N5Inven.Static.AddDefaultCannon(cannonRecentSelected);
            N5Application.Static.SaveGameRecent();
            N5Application.Static.Save();

            LsEventListener.Broadcast("EVENT_REFRESH_UI");

            // Stopping before starting keeps at most one UpdateCannonList coroutine running if
            // purchases happen in quick succession.
            StopCoroutine("UpdateCannonList");
            StartCoroutine("UpdateCannonList");

            var saveData = N5Application.Static.saveData;
            // The upgrade guide appears only when it is not already visible, its own counter is
            // below its display limit, and the purchase guide has already been shown its full
            // number of times; each showing is counted and saved.
            if (!rootGuideCannonUpgrade.activeSelf &&
                saveData.guideKnightManageCannonUpgrade < N5Config.Static.displayCannonUpgradeGuideCount &&
                saveData.guideKnightManageCannonPurchase >= N5Config.Static.displayCannonPurchaseGuideCount)
            {
                ++saveData.guideKnightManageCannonUpgrade;
                rootGuideCannonUpgrade.SetActive(true);
                N5Application.Static.Save();
            }

            RefreshKnightManagePowerSection();
            cannonBuyConfirm.SetActive(false);

            // Unregisters the same delegate that ON_CLICK_CANNON_SELECT registered, since the
            // dialog is closed without going through the cancel method.
            N5SceneManager.Static.UnregisterClose(ON_CLICK_CANNON_BUY_CANCEL);
        }
        else
        {
            // With too little gold the confirm dialog stays open and the gold store is requested
            // instead, so nothing is charged.
            LsEventListener.Broadcast("EVENT_OPEN_STORE_GOLD");
        }
    }

    /// <summary>
    /// Price depends only on how many cannons are owned, used as an index into the configured price
    /// array.
    /// </summary>
    private int CalcCannonBuyPrice()
    {
        var count = N5Inven.Static.GetCannonList().Count;
        // Clamping to the last index makes every purchase beyond the table's length cost the final
        // price; with a three-entry table and five cannons owned, count becomes 2 and the third
        // price is returned.
        count = Mathf.Clamp(count, 0, N5Config.Static.arrayCannonArrangePrice.Length - 1);
        return N5Config.Static.arrayCannonArrangePrice[count];
    }

    /// <summary>
    /// Opens either the cannonball view for an occupied slot or the purchase dialog for an empty
    /// one, remembering the slot for ON_CLICK_CANNON_BUY_CONFIRM.
    /// </summary>
    public void ON_CLICK_CANNON_SELECT(int inSlot)
    {
        Debug.Log("sasa--N5GameMaster--ON_CLICK_CANNON_SELECT");
        cannonRecentSelected = inSlot;
        // The display toggles and slot buttons are switched off here and back on at the end of the
        // block, enclosing the list rebuild.
        toggleKnightDisplayNormal.interactable = false;
        toggleKnightDisplaySpecial.interactable = false;
        toggleKnightDisplayCannon.interactable = false;

        foreach (Button ibutton in arrayButtonCannonSlot)
        {
            ibutton.interactable = false;
        }

        {
            // Previous cannonball items are destroyed and the list cleared before either branch,
            // so the view never shows balls from an earlier slot.
            var cannon = N5Inven.Static.GetCannonFromSlot(cannonRecentSelected);
            foreach (N5UIListItemCannonball ball in listListItemCannonball)
            {
                Destroy(ball.gameObject);
            }
            listListItemCannonball.Clear();

            if (cannon != null)
            {
                // Restarting the coroutine by name cancels an earlier display still in progress
                // for another slot.
                StopCoroutine("CoroutineDisplayCannonball");
                StartCoroutine("CoroutineDisplayCannonball", cannon);
            }
            else
            {
                // An empty slot opens the buy dialog, with the back/close action routed to
                // ON_CLICK_CANNON_BUY_CANCEL until it is unregistered.
                long cost = CalcCannonBuyPrice();
                cannonBuyConfirm.SetActive(true);
                N5SceneManager.Static.RegisterClose(ON_CLICK_CANNON_BUY_CANCEL);

                SetDigitWithScaling(cost, textCannonBuyPrice);
            }
            
            toggleKnightDisplayNormal.interactable = true;
            toggleKnightDisplaySpecial.interactable = true;
            toggleKnightDisplayCannon.interactable = true;

            foreach (Button ibutton in arrayButtonCannonSlot)
            {
                ibutton.interactable = true;
            }
        }
    }

    /// <summary>
    /// Counts every non-special knight across both the active and reserve pools; this total is what
    /// gets compared with the princess-level knight cap.
    /// </summary>
    private int GetTotalInKnightManager()
    {
        int total = 0;
        foreach (int knightID in dicKnightHaveID.Keys)
        {
            // Special knights are skipped, so they never count toward the cap.
            if (N5Data.Static.IsTypeFromKnightTable("sp", knightID))
                continue;

            total += dicKnightHaveID[knightID];
        }
        foreach (int knightID in dicKnightHaveIDReserve.Keys)
        {
            if (N5Data.Static.IsTypeFromKnightTable("sp", knightID))
                continue;

            total += dicKnightHaveIDReserve[knightID];
        }
        
        return total;
    }

    /// <summary>
    /// Same count as GetTotalInKnightManager but over the reserve pool only.
    /// </summary>
    private int GetReserveKnightInKnightManager()
    {
        int total = 0;
        foreach (int knightID in dicKnightHaveIDReserve.Keys)
        {
            if (N5Data.Static.IsTypeFromKnightTable("sp", knightID))
                continue;

            total += dicKnightHaveIDReserve[knightID];
        }
        return total;
    }

    /// <summary>
    /// Picks which knight to sell, returning -1 unless both the active and reserve pools hold at
    /// least one knight.
    /// </summary>
    private int GetKnightIdForSell()
    {
        int targetKnight = -1;
        List<int> listKnightInManager = new List<int>();
        List<int> listKnightInReserver = new List<int>();

        foreach (int knightId in dicKnightHaveID.Keys)
        {
            if (dicKnightHaveID[knightId] > 0)
            {
                listKnightInManager.Add(knightId);
            }
        }
        foreach (int knightId in dicKnightHaveIDReserve.Keys)
        {
            if (dicKnightHaveIDReserve[knightId] > 0)
            {
                listKnightInReserver.Add(knightId);
            }
        }

        // Both lists sort with non-special knights first, then by ascending table power, so index
        // 0 is the weakest non-special entry and the last index the strongest.
        listKnightInManager.Sort((leftId, rightId) =>
        {
            var l = N5Data.Static.IsTypeFromKnightTable("sp", leftId);
            var r = N5Data.Static.IsTypeFromKnightTable("sp", rightId);
            if (l != r)
            {
                if (r) return -1;
                else return 1;
            }
            else
            {
                return N5Data.Static.GetPowerFromKnightTable(leftId).CompareTo(N5Data.Static.GetPowerFromKnightTable(rightId));
            }
        });
        listKnightInReserver.Sort((leftId, rightId) =>
        {
            var l = N5Data.Static.IsTypeFromKnightTable("sp", leftId);
            var r = N5Data.Static.IsTypeFromKnightTable("sp", rightId);
            if (l != r)
            {
                if (r) return -1;
                else return 1;
            }
            else
            {
                return N5Data.Static.GetPowerFromKnightTable(leftId).CompareTo(N5Data.Static.GetPowerFromKnightTable(rightId));
            }
        });

        // Sells the weakest active knight when the reserve holds something stronger, so the
        // reserve can replace it; otherwise sells the weakest reserve knight. With active weakest
        // at power 10 and reserve strongest at 15, the active one is chosen; with reserve
        // strongest at 8, the reserve's weakest is chosen.
        if (listKnightInManager.Count > 0 && listKnightInReserver.Count > 0)
        {
            int manageKnight = N5Data.Static.GetPowerFromKnightTable(listKnightInManager[0]);
            if (N5Data.Static.GetPowerFromKnightTable(listKnightInReserver[listKnightInReserver.Count - 1]) >
                manageKnight)
            {
                targetKnight = listKnightInManager[0];
            }
            else
            {
                targetKnight = listKnightInReserver[0];
            }
        }

        return targetKnight;
    }

    /// <summary>
    /// Starts a gacha draw if the gem balance covers the configured cost, otherwise leaves the
    /// knight screen for the gem store.
    /// </summary>
    public void ON_CLICK_KNIGHT_GC()
    {
        Debug.Log("sasa--N5GameMaster--ON_CLICK_KNIGHT_GC");

        // needGobackStore marks that the store was reached from here; no gems are spent on this
        // path.
        if (N5Inven.Static.haveGem < N5Config.Static.knightGCCost)
        {
            ON_CLICK_KNIGHT_CONFIRM();

            ON_CLICK_STORE_GEM();
            needGobackStore = true;
            return;
        }
        // Restarting by name prevents two CoroutineKnightGC runs from overlapping.
        StopCoroutine("CoroutineKnightGC");
        StartCoroutine("CoroutineKnightGC");

        // The analytics event is sent only when a config is loaded.
        if (N5Data.Static.GetConfig() != null)
        {
            var tempDict = new Dictionary<string, object>
            {
                { "version", 1 }
            };
            Analytics.CustomEvent("gc_knight", tempDict);
        }
    }

    /// <summary>
    /// Closes the gacha overlay, hiding all of its animation objects and restoring the first
    /// background track.
    /// </summary>
    public void ON_CLICK_KNIGHT_GC_CONFIRM()
    {
        Debug.Log("sasa--N5GameMaster--ON_CLICK_KNIGHT_GC_CONFIRM");
        N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_GC_CONFIRM);
        rootGC.SetActive(false);
        animGCStart.gameObject.SetActive(false);
        animGCEnd.gameObject.SetActive(false);
        animGetSpecial.gameObject.SetActive(false);

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);

        // A positive kinghtGetRecentID means a knight was obtained, so the knight manager is
        // reopened and the coroutine selects that knight's slot.
        if (kinghtGetRecentID > 0)
        {
            ON_CLICK_KNIGHT_CONFIRM();
            ON_CLICK_KNIGHT_MANAGE();
            StartCoroutine("CoroutineSetRecentGCKnightSlot", kinghtGetRecentID);
        }
    }

    /// <summary>
    /// Buys one knight: on failure it redirects to a store, otherwise it adds the knight to the
    /// roster before charging for it.
    /// </summary>
    public void ON_CLICK_KNIGHT_BUY(int knightID)
    {
        Debug.Log("sasa--N5GameMaster--骑士团购买人物："+ knightID);

        MyAdvertisementManager.OnShowNativeAds(NativeAdPage.PageKnightInfo);

        tipKnightManageRemove.SetActive(false);
        // A zero from GetPriceTypeGoldFromKnightTable opens the gold store and any other value
        // opens the gem store; either way the knight screen is closed first.
        if (!N5Inven.Static.CanBuy(knightID))
        {
            ON_CLICK_KNIGHT_CONFIRM();
            var price = N5Data.Static.GetPriceTypeGoldFromKnightTable(knightID);
            if (price == 0)
            {
                ON_CLICK_STORE_GOLD();
            }
            else
            {
                ON_CLICK_STORE_GEM();
            }
            needGobackStore = true;
            return;
        }
        // AddKnightInKnightManager updates counts and the cap before PayInKnightManager deducts
        // currency.
        AddKnightInKnightManager(knightID);
        PayInKnightManager(knightID);

        // Only special knights record kinghtGetRecentID and play the get-special animation, which
        // ends in ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM.
        if (N5Data.Static.IsTypeFromKnightTable("sp", knightID))
        {
            kinghtGetRecentID = knightID;
            StartCoroutine("CoroutineGetSpecialKnight", knightID);

            Analytics.CustomEvent("buy_special_knight", new Dictionary<string, object>
            {
                { "knight_id", knightID }
            });
        }
    }

    /// <summary>
    /// Closes the special-knight reveal and reopens the knight manager so the new knight is listed.
    /// </summary>
    public void ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM()
    {
        Debug.Log("sasa--N5GameMaster--ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM");
        rootGC.SetActive(false);
        animGetSpecial.gameObject.SetActive(false);
        animUpgradeDone.gameObject.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM);

        ON_CLICK_KNIGHT_CONFIRM();
        ON_CLICK_KNIGHT_MANAGE();
    }

    /// <summary>
    /// Closes the upgrade-complete overlay, restores background music, and refreshes the upgrade
    /// dialog to show the new level.
    /// </summary>
    public void ON_CLICK_KNIGHT_UPGRADE_DONE_CONFIRM()
    {
        Debug.Log("sasa--N5GameMaster--ON_CLICK_KNIGHT_UPGRADE_DONE_CONFIRM");
        rootGC.SetActive(false);
        animGetSpecial.gameObject.SetActive(false);
        animUpgradeDone.gameObject.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_UPGRADE_DONE_CONFIRM);

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);
        dialogUpgrade.RefreshUI();
    }

    /// <summary>
    /// Adds one copy of a knight to the roster; non-special knights need an entry in
    /// dicListItemKnight and may push the weakest active knight into the reserve when the cap is
    /// exceeded.
    /// </summary>
    void AddKnightInKnightManager(int knightID)
    {
        bool isSpecialKnight = N5Data.Static.IsTypeFromKnightTable("sp", knightID);
        int maxKnight = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);

        // A non-special knight without a list item is ignored entirely, but the colour and button
        // update after the branch still runs.
        if (isSpecialKnight==false)
        {
            if (dicListItemKnight.ContainsKey(knightID) == true)
            {
                int knightHave = 0;
                // A knight already owned gets an inventory unit record; a first copy creates zero
                // entries in both dictionaries and an inventory reserve record.
                if (dicKnightHaveID.ContainsKey(knightID))
                {
                    knightHave = dicKnightHaveID[knightID];
                    N5Inven.Static.AddUnitDirect(knightID);
                }
                else
                {
                    dicKnightHaveID.Add(knightID, 0);
                    dicKnightHaveIDReserve.Add(knightID, 0);
                    N5Inven.Static.AddUnitReserveDirect(knightID);
                }
                N5Application.Static.SaveGameRecent();
                N5Application.Static.Save();

                // The active count goes up by one in either case, so a first copy starts at 1 in
                // dicKnightHaveID.
                ++knightHave;
                dicKnightHaveID[knightID] = knightHave;
                // Cap overflow is resolved by moving exactly one knight from active to reserve.
                if (GetTotalInKnightManager() > maxKnight)
                {
                    listKnightHaveID.Sort((leftId, rightId) =>
                    {
                        var l = N5Data.Static.IsTypeFromKnightTable("sp", leftId);
                        var r = N5Data.Static.IsTypeFromKnightTable("sp", rightId);
                        if (l != r)
                        {
                            if (r) return -1;
                            else return 1;
                        }
                        return N5Data.Static.GetPowerFromKnightTable(leftId).CompareTo(N5Data.Static.GetPowerFromKnightTable(rightId));
                    });
                    // After sorting, the first id with an active count above zero is the weakest
                    // non-special active knight, and it is the one moved to the reserve.
                    foreach (int knightId in listKnightHaveID)
                    {
                        // 将优先级最低的骑士送去预备骑士团
                        if (dicKnightHaveID.ContainsKey(knightId) && dicKnightHaveID[knightId] > 0)
                        {
                            knightPowerOnManage -= N5Data.Static.GetPowerFromKnightTable(knightId);
                            ++dicKnightHaveIDReserve[knightId];
                            --dicKnightHaveID[knightId];
                            break;
                        }
                    }
                }
                // listKnightHaveID holds each owned id once, however many copies there are.
                if (!listKnightHaveID.Contains(knightID))
                {
                    listKnightHaveID.Add(knightID);
                }
                dicListItemKnight[knightID].SetHave(dicKnightHaveID[knightID], dicKnightHaveIDReserve[knightID]);
                dicListItemKnight[knightID].EffectKnightIconScale();

                // Every list item with a dictionary entry is refreshed, because the overflow step
                // may have changed a different knight's counts.
                foreach (int knightId in dicListItemKnight.Keys)
                {
                    if (dicKnightHaveID.ContainsKey(knightId) || dicKnightHaveIDReserve.ContainsKey(knightId))
                    {
                        dicListItemKnight[knightId].SetHave(dicKnightHaveID[knightId], dicKnightHaveIDReserve[knightId]);
                    }
                }
                // The number counter always rises by one, and the new knight's power is added even
                // when a knight has just been moved out.
                ++knightNumberOnManage;
                knightPowerOnManage += N5Data.Static.GetPowerFromKnightTable(knightID);
                textKnightPower.text = knightPowerOnManage.ToString();
                textKnightNumber.text = knightNumberOnManage.ToString();
                PlayEffectTextScaleByNGUITween(Vector3.one, textKnightPower, 1.35f, 0.0f);
                PlayEffectTextScaleByNGUITween(Vector3.one, textKnightNumber, 1.35f, 0.0f);

                if (dicListItemKnight[knightID].textHave)
                {
                    PlayEffectTextScaleByNGUITween(Vector3.one, dicListItemKnight[knightID].textHave, 1.35f, 0.0f);
                }
            }
        }
        else
        {
            // Special knights go straight into the active pool and inventory with no cap check,
            // and return before the counter and colour updates below.
            if (!listKnightHaveID.Contains(knightID))
            {
                listKnightHaveID.Add(knightID);
            }
            if (!dicKnightHaveID.ContainsKey(knightID))
            {
                dicKnightHaveID.Add(knightID, 0);
                dicKnightHaveIDReserve.Add(knightID, 0);
            }
            ++dicKnightHaveID[knightID];
            N5Inven.Static.AddUnitDirect(knightID);
            N5Application.Static.SaveGameRecent();
            N5Application.Static.Save();
            return;
        }

        // Counter text turns red while non-special knights across both pools exceed the cap, and
        // the delete button is enabled only then and only in the NORMAL display.
        int total = GetTotalInKnightManager();
        var defaultColor = new Color(1.0f, 0.973f, 0.824f);
        textKnightNumberTotal.color = total <= maxKnight ? defaultColor : Color.red;
        textKnightNumber.color = total <= maxKnight ? defaultColor : Color.red;
        buttonKnightManageDelete.interactable =
            GetTotalInKnightManager() > maxKnight && knightDisplay == KnightDisplay.NORMAL;
    }

    /// <summary>
    /// Charges for a knight that has a list item: gold when the princess level meets the knight's
    /// required level, otherwise gems.
    /// </summary>
    void PayInKnightManager(int knightID)
    {
        if (!dicListItemKnight.ContainsKey(knightID))
            return;

        // For example, a knight requiring level 10 costs gold at princess level 10 or above and
        // gems below it.
        if (N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2(knightID))
        {
            N5Inven.Static.haveGold -= N5Data.Static.GetPriceGoldFromKnightTable(knightID);
            SetDigitWithScaling(N5Inven.Static.haveGold, textHaveGoldInGame);
            PlayEffectTextScaleByNGUITween(originalLocalScaleGold, textHaveGoldInGame, 1.25f, 0.0f);

            SetDigitWithScaling(N5Inven.Static.haveGold, textKnightManageGoldHave);
            PlayEffectTextScaleByNGUITween(originalLocalScaleGold, textKnightManageGoldHave, 1.25f, 0.0f);
            AddDigitEffectNormal(textKnightManageGoldHave.transform,
                N5Data.Static.GetPriceGoldFromKnightTable(knightID), "-");
        }
        else
        {
            N5Inven.Static.haveGem -= N5Data.Static.GetPriceGemFromKnightTable(knightID);
            SetDigitWithScaling(N5Inven.Static.haveGem, textHaveGemInGame);
            PlayEffectTextScaleByNGUITween(originalLocalScaleGold, textHaveGemInGame, 1.25f, 0.0f);

            SetDigitWithScaling(N5Inven.Static.haveGem, textKnightManageGemHave);
            PlayEffectTextScaleByNGUITween(originalLocalScaleGold, textKnightManageGemHave, 1.25f, 0.0f);
            AddDigitEffectNormal(textKnightManageGemHave.transform,
                N5Data.Static.GetPriceGemFromKnightTable(knightID), "-");
        }
    }

    public void ON_CLICK_KNIGHT_UPGRADE(int knightID)
    {
        Debug.Log("sasa--N5GameMaster--ON_CLICK_KNIGHT_UPGRADE");
        MyAdvertisementManager.OnShowNativeAds(NativeAdPage.PageKnightInfo);

        dialogUpgrade.gameObject.SetActive(true);
        dialogUpgrade.Initialize(knightID);
    }

    /// <summary>
    /// Sells the given knight id directly, without choosing one through GetKnightIdForSell.
    /// </summary>
    public void ON_CLICK_KNIGHT_DELETE(int knightID)
    {
        Debug.Log("sasa--N5GameMaster--ON_CLICK_KNIGHT_DELETE");
        SellInKnightManager(knightID);
    }

    /// <summary>
    /// Sells the knight chosen by GetKnightIdForSell; a -1 result is rejected by
    /// SellInKnightManager with an error log.
    /// </summary>
    public void ON_CLICK_KNIGHT_DELETE()
    {
        Debug.Log("sasa--N5GameMaster--ON_CLICK_KNIGHT_DELETE");
        tipKnightManageRemove.SetActive(false);
        // Each press also counts toward the saved tip-display counter and hides the removal tip.
        ++N5Application.Static.saveData.tipKnightManageDisplay;

        int maxKnight = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
        if (listKnightHaveID.Count < 1)
            return;

        SellInKnightManager(GetKnightIdForSell());
    }

    /// <summary>
    /// Fills the detail panel for one knight and wires the join-war toggle to its entry in the
    /// exclusion list.
    /// </summary>
    public void ON_CLICK_KNIGHT_SPECIAL_DETAIL(int knightId)
    {
        Debug.Log("sasa--N5GameMaster--ON_CLICK_KNIGHT_SPECIAL_DETAIL");
        MyAdvertisementManager.OnShowNativeAds(NativeAdPage.PageKnightInfo);

        knightSpecialDetail.SetActive(true);

        int level = N5Inven.Static.GetKnightLevel(knightId);

        string value1 = N5Data.Static.GetStringWithSkillValue1(knightId, level);
        string value2 = N5Data.Static.GetStringWithSkillValue2(knightId, level);
        textKnightSpecialDetail.text = N5Data.Static.GetString(N5Data.Static.GetSkillDescFromKnightTable(knightId), new object[]
        {
            value1,
            value2,
        });

        // The second skill line is shown only when GetSkillType_2 is positive; the panel is raised
        // to y 0 with two lines and lowered to y -75 with one.
        textKnightSpecialDetail2.enabled = N5Data.Static.GetSkillType_2(knightId) > 0;
        if (textKnightSpecialDetail2.enabled)
        {
            value1 = N5Data.Static.GetStringWithSkillValue1_2(knightId, level);
            value2 = N5Data.Static.GetStringWithSkillValue2_2(knightId, level);
            textKnightSpecialDetail2.text = N5Data.Static.GetString(N5Data.Static.GetSkillDescFromKnightTable2(knightId), new object[]
            {
                value1,
                value2,
            });

            var pos = transformKnightSpecialDetail.anchoredPosition;
            pos.y = 0;
            transformKnightSpecialDetail.anchoredPosition = pos;
        }
        else
        {
            var pos = transformKnightSpecialDetail.anchoredPosition;
            pos.y = -75;
            transformKnightSpecialDetail.anchoredPosition = pos;
        }

        textKnightSpecialDetailName.text = N5Data.Static.GetString(N5Data.Static.GetNameFromKnightTable(knightId));
        // Icon and star sprites are loaded from Resources by path; a missing star sprite hides the
        // level image instead of showing an empty one.
        Sprite icon = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(knightId));

        imageKnightSpecialDetail.sprite = icon;

        level = N5Inven.Static.GetKnightLevel(knightId);
        Sprite iconStar = Resources.Load<Sprite>("Sprites/star/star" + level);

        imageKnightSpecialDetailLevel.enabled = iconStar != null;
        imageKnightSpecialDetailLevel.sprite = iconStar;

        var deltaPower = N5Data.Static.GetDeltaPowerFromKnightTable(knightId, level);

        // Base power is read at level 0, and the level bonus is shown separately and only when it
        // is positive.
        textKnightSpecialDetailPower.text = N5Data.Static.GetPowerFromKnightTable(knightId, 0).ToString();
        textKnightSpecialDetailPowerUp.text = "+" + deltaPower.ToString();

        imageKnightSpecialDetailPowerup.enabled = deltaPower > 0;
        textKnightSpecialDetailPowerUp.enabled = deltaPower > 0;

        N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_SPECIAL_DETAIL_CLOSE);
        
        // The toggle adds or removes this knight id in the exclusion list, then recomputes the
        // displayed attack power from the inventory.
        var listExclude = N5Inven.Static.GetUnitIdListExclude();
        // Clearing listeners first stops handlers from earlier openings of the panel acting on
        // other knight ids.
        toggleJoinWar.onValueChanged.RemoveAllListeners();
        toggleJoinWar.onValueChanged.AddListener((value) => {
            if (value)
            {
                if (listExclude.Contains(knightId))
                    listExclude.Remove(knightId);
            }
            else
            {
                if (!listExclude.Contains(knightId))
                    listExclude.Add(knightId);
            }
            knightPowerOnManage = N5Inven.Static.GetAttackPower();
            textKnightPower.text = knightPowerOnManage.ToString();
        });
        // The listener is attached before isOn is assigned, so a change of value here runs it and
        // recomputes the power text.
        toggleJoinWar.isOn = !listExclude.Contains(knightId);
        // The toggle is shown only for knights in listKnightHaveID.
        toggleJoinWar.gameObject.SetActive(listKnightHaveID.Contains(knightId));
    }

    public void ON_CLICK_KNIGHT_SPECIAL_DETAIL_CLOSE()
    {
        Debug.Log("sasa--N5GameMaster--ON_CLICK_KNIGHT_SPECIAL_DETAIL_CLOSE");
        knightSpecialDetail.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_SPECIAL_DETAIL_CLOSE);
    }

    /// <summary>
    /// Removes one copy of a knight, preferring the active pool, refills the active pool from the
    /// reserve if one was sold from it, refunds the sell price, and refreshes counters.
    /// </summary>
    void SellInKnightManager(int inId)
    {
        int maxKnight = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
        bool bRefreshPage = false;

        // A negative id is the "nothing to sell" result of GetKnightIdForSell.
        if (inId < 0)
        {
            Debug.LogError("ON_CLICK_KNIGHT_DELETE - Cannot Sell...");
            return;
        }
        // Ids absent from dicKnightHaveID skip the sale, but the guide is still hidden and colours
        // refreshed at the end.
        if (dicKnightHaveID.ContainsKey(inId))
        {
            //优先卖普通骑士团骑士，若普通骑士团没有这个骑士id则卖预备骑士团中这个骑士
            var haveNow = dicKnightHaveID[inId] <= 0 ? dicKnightHaveIDReserve : dicKnightHaveID;

            int have = haveNow[inId];
            if (have > 0)
            {
                haveNow[inId] = have - 1;

                // The total is taken right after the decrement and before any reserve promotion.
                int totalAfterSell = GetTotalInKnightManager();

                // Only a sale from the active pool opens a slot that a reserve knight can fill.
                if (haveNow == dicKnightHaveID)
                {
                    listKnightHaveID.Sort((leftId, rightId) =>
                    {
                        var l = N5Data.Static.IsTypeFromKnightTable("sp", leftId);
                        var r = N5Data.Static.IsTypeFromKnightTable("sp", rightId);
                        if (l != r)
                        {
                            if (r) return -1;
                            else return 1;
                        }
                        else
                        {
                            {
                                return N5Data.Static.GetPowerFromKnightTable(leftId).CompareTo(N5Data.Static.GetPowerFromKnightTable(rightId));
                            }
                        }
                    });
                    // The sort puts specials last and stronger knights later, so walking from the
                    // end promotes the highest-sorted knight that has a reserve copy, adding its
                    // power to the active total.
                    for (int i = listKnightHaveID.Count - 1; i >= 0; --i)
                    {
                        var knightId = listKnightHaveID[i];
                        // 从预备骑士团补充进来
                        if (dicKnightHaveIDReserve[knightId] > 0)
                        {
                            --dicKnightHaveIDReserve[knightId];
                            ++dicKnightHaveID[knightId];
                            knightPowerOnManage += N5Data.Static.GetPowerFromKnightTable(knightId);
                            break;
                        }
                    }
                    // The inventory record is removed from the unit list if one there matches the
                    // id, otherwise from the reserve list; the loop breaks right after Remove, so
                    // the foreach never continues over the modified list.
                    var list = N5Inven.Static.GetUnitList().Exists(unit => unit.tableID == inId) ? N5Inven.Static.GetUnitList() : N5Inven.Static.GetUnitListReserve();
                    foreach (var unitData in list)
                    {
                        if (unitData.tableID == inId)
                        {
                            list.Remove(unitData);
                            N5Application.Static.Save();
                            N5Application.Static.SaveGameRecent();
                            break;
                        }
                    }
                }
                else
                {
                    // A sale from the reserve pool removes the matching record from the inventory
                    // reserve list only.
                    var list = N5Inven.Static.GetUnitListReserve();
                    foreach (var unitData in list)
                    {
                        if (unitData.tableID == inId)
                        {
                            list.Remove(unitData);
                            N5Application.Static.Save();
                            N5Application.Static.SaveGameRecent();
                            break;
                        }
                    }
                }

                // The id leaves listKnightHaveID only when both pools are empty for it.
                if (dicKnightHaveIDReserve[inId] < 1 && dicKnightHaveID[inId] < 1)
                {
                    listKnightHaveID.Remove(inId);
                }
                // When at most one non-special knight remains, every list item is refreshed again
                // with SetHave's third argument set to true.
                bRefreshPage = totalAfterSell <= 1;

                dicListItemKnight[inId].SetHave(dicKnightHaveID[inId], dicKnightHaveIDReserve[inId]);
                foreach (int knightId in dicListItemKnight.Keys)
                {
                    if (dicKnightHaveID.ContainsKey(knightId) || dicKnightHaveIDReserve.ContainsKey(knightId))
                    {
                        dicListItemKnight[knightId].SetHave(dicKnightHaveID[knightId], dicKnightHaveIDReserve[knightId]);
                    }
                }

                // The number counter drops for either pool, but power drops only for an
                // active-pool sale, since reserve knights were not counted in it.
                --knightNumberOnManage;
                if (haveNow == dicKnightHaveID)
                {
                    knightPowerOnManage -= N5Data.Static.GetPowerFromKnightTable(inId);
                }

                textKnightPower.text = knightPowerOnManage.ToString();
                textKnightNumber.text = knightNumberOnManage.ToString();
                PlayEffectTextScaleByNGUITween(Vector3.one, textKnightPower, 1.35f, 0.0f);
                PlayEffectTextScaleByNGUITween(Vector3.one, textKnightNumber, 1.35f, 0.0f);

                if (dicListItemKnight[inId].textHave)
                {
                    PlayEffectTextScaleByNGUITween(Vector3.one, dicListItemKnight[inId].textHave, 1.35f, 0.0f);
                }

                // 计算出售价格
                {
                    // The refund is the table sell price, added to gold whichever pool the knight
                    // came from.
                    var sellPrice = N5Data.Static.GetSellPriceGoldFromKnightTable(inId);
                    N5Inven.Static.haveGold += sellPrice;
                    SetDigitWithScaling(N5Inven.Static.haveGold, textHaveGoldInGame);
                    PlayEffectTextScaleByNGUITween(originalLocalScaleGold, textHaveGoldInGame, 1.25f, 0.0f);

                    SetDigitWithScaling(N5Inven.Static.haveGold, textKnightManageGoldHave);
                    PlayEffectTextScaleByNGUITween(originalLocalScaleGold, textKnightManageGoldHave, 1.25f, 0.0f);
                    AddDigitEffectNormal(textKnightManageGoldHave.transform, sellPrice, "+");
                }

                if (bRefreshPage)
                {
                    foreach (int knId in dicListItemKnight.Keys)
                    {
                        if (dicKnightHaveID.ContainsKey(knId))
                         dicListItemKnight[knId].SetHave(dicKnightHaveID[knId],
                            dicKnightHaveIDReserve[knId], true);
                    }
                }
            }
        }

        // Any sale closes the knight-manager guide if it is showing.
        if (rootGuideKnightManage.activeSelf)
        {
            rootGuideKnightManage.SetActive(false);
        }

        // Same cap check as in AddKnightInKnightManager: red counters and an enabled delete button
        // while over the cap.
        int total = GetTotalInKnightManager();
        var defaultColor = new Color(1.0f, 0.973f, 0.824f);
        textKnightNumberTotal.color = total <= maxKnight ? defaultColor : Color.red;
        textKnightNumber.color = total <= maxKnight ? defaultColor : Color.red;
        buttonKnightManageDelete.interactable = GetTotalInKnightManager() > maxKnight && knightDisplay == KnightDisplay.NORMAL;
    }
    /// <summary>
    /// Leaves the knight manager for the gold store.
    /// </summary>
    public void ON_CLICK_KNIGHT_MANAGE_GOLD()
    {
        Debug.Log("sasa--N5GameMaster--ON_CLICK_KNIGHT_MANAGE_GOLD");
        ON_CLICK_KNIGHT_CONFIRM();
        ON_CLICK_STORE_GOLD();
    }

    public void ON_CLICK_KNIGHT_MANAGE_GEM()
    {
        Debug.Log("sasa--N5GameMaster--ON_CLICK_KNIGHT_MANAGE_GEM");
        ON_CLICK_KNIGHT_CONFIRM();
        ON_CLICK_STORE_GEM();
    }

    /// <summary>
    /// Rebuilds both inventory lists from the manager dictionaries, one record per counted copy.
    /// </summary>
    void ApplyKnightManageOperation()
    {
        // The list is cleared first, so only ids in listKnightHaveID survive; a knight with active
        // count 2 yields two AddUnitDirect records.
        N5Inven.Static.GetUnitList().Clear();
        foreach (int knightID in listKnightHaveID)
        {
            if (dicKnightHaveID.ContainsKey(knightID))
            {
                for (int i = 0; i < dicKnightHaveID[knightID]; ++i)
                {
                    N5Inven.Static.AddUnitDirect(knightID);
                }
            }
        }
        // The reserve list is rebuilt the same way, also in listKnightHaveID order.
        N5Inven.Static.GetUnitListReserve().Clear();
        foreach (int knightID in listKnightHaveID)
        {
            if (dicKnightHaveIDReserve.ContainsKey(knightID))
            {
                for (int i = 0; i < dicKnightHaveIDReserve[knightID]; ++i)
                {
                    N5Inven.Static.AddUnitReserveDirect(knightID);
                }
            }
        }
    }
}

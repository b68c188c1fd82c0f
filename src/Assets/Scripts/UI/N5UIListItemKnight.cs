/*
 * Shows one knight type as a list row: its icon, power, price, owned counts, stars and skills.
 * Initialize fills the static parts and wires the buttons to game-master handlers for this id.
 * SetHave then writes the counts, the dimming and the star level. The remaining methods run short
 * tweens and a count animation. In that animation, SetIncreaseKnightPrev shows one unit fewer and
 * EffectIncreaseKnight writes the stored counts back after 0.1 seconds. Setup derives the price
 * and level flags from the princess level and the knight tables, then calls Initialize and SetHave
 * in that order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class N5UIListItemKnight : MonoBehaviour
{
	public Image	knightIcon;
	public Image	knightIconTemp;
	public Image	imageStar;
	public Button	buttonBuy;
	public Button	buttonUpgrade;
	public Button	buttonDelete;	// Manage Mode
	public Button	buttonAbility;	// singlton option
	public Text		textPower;
	public Text		textHave;
	public Text		textHaveReserve;
	public Text		textNew;
	public Text		textXPrefix;
	public Text		textPriceBuy;
	public Text		textUnitLevel;
	public Text		textUpgradeButton;
	public Image	imageNewArrived;
	public Image	imagePriceIconGem;
	public Image	imagePriceIconGold;
	public Image	imagePriceIconLock;
	public Image	imageBack;
	public Text		textName;
	public Image	imageSkill0;
	public Image	imageSkill1;

    /// <summary>
    /// knightId is set by Initialize and read by SetHave and SetActiveUpgrade. The two counts are
    /// set by SetHave and read later by the count animation.
    /// </summary>
    private int knightId;
    private int haveUnit;
    private int haveUnitReserve;

    // function
    public void Initialize(int inId, N5GameMaster inGM, bool isNew, bool satisfyLevel, bool satisfyLevelGold, string inPriceText, string inPriceSell)
    {
        knightId = inId;

        // Both images get the same sprite. The temp copy is shown only during
        // EffectKnightIconScale.
        string imageName            = "Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(inId);
        Sprite knightIconSprite     = Resources.Load<Sprite>(imageName);

        knightIcon.sprite           = knightIconSprite;
        knightIconTemp.sprite       = knightIconSprite;

        int ownLevel                = N5Inven.Static.GetKnightLevel(inId);

        textPower.text              = N5Data.Static.GetPowerFromKnightTable(inId, ownLevel).ToString();

        // AddListener appends to any existing handlers, so each Initialize call adds another
        // handler. Setup removes listeners first to keep one per button.
        buttonBuy.onClick.AddListener(() =>
        {
            inGM.ON_CLICK_KNIGHT_BUY(inId);
        });

        // Unity's null check: some rows have no delete, upgrade or ability button.
        if (buttonDelete)
        {
            buttonDelete.onClick.AddListener(() =>
            {
                inGM.ON_CLICK_KNIGHT_DELETE(inId);
            });
        }

        if (buttonUpgrade)
        {
            buttonUpgrade.onClick.AddListener(() =>
            {
                inGM.ON_CLICK_KNIGHT_UPGRADE(inId);
            });
        }

        if (buttonAbility)
        {
            buttonAbility.onClick.AddListener(() =>
            {
                inGM.ON_CLICK_KNIGHT_SPECIAL_DETAIL(inId);
            });
        }

        // All three price icons are hidden first, so the branches below turn on exactly one.
        imagePriceIconGold.gameObject.SetActive(false);
        imagePriceIconGem.gameObject.SetActive(false);
        imagePriceIconLock.gameObject.SetActive(false);

        // The default knight can never be bought from this row.
        if (inId == N5Config.Static.defaultKnightId)
        {
            buttonBuy.gameObject.SetActive(false);
        }

        if (satisfyLevel == true)
        {
            if (satisfyLevelGold == true)
            {
                imagePriceIconGold.gameObject.SetActive(true);
            }
            else
            {
                imagePriceIconGem.gameObject.SetActive(true);
            }
        }
        else
        {
            // Locked knights get a faded back and a black icon. SetHave sets both colors again, so
            // when it runs afterwards, as in Setup, its colors are the ones shown.
            imageBack.color         = new Color(1.0f, 1.0f, 1.0f, 0.25f);
            knightIcon.color        = new Color(0.0f, 0.0f, 0.0f, 1.0f);
            imagePriceIconLock.gameObject.SetActive(true);
        }

        textPriceBuy.text   = inPriceText;
        knightIconTemp.gameObject.SetActive(false);

        if (textNew)
        {
            textNew.gameObject.SetActive(isNew);
        }

        if (textName)
        {
            // The table gives a string-table index, not the name itself.
            int korTableIndex   = N5Data.Static.GetNameFromKnightTable(inId);
            textName.text       = N5Data.Static.GetString(korTableIndex);
        }

        if (imageSkill0 && imageSkill1)
        {
            int skillType   = N5Data.Static.GetSkillType(inId);
            if (skillType > 0)
            {
                // The skill type is formatted with two digits, so type 7 loads skill_07. A type of
                // 0 or below hides that image.
                imageName           = "Sprites/skill/skill_" + string.Format("{0:00}", skillType);
                Sprite skillSprite  = Resources.Load<Sprite>(imageName);
                imageSkill0.sprite  = skillSprite;
            }
            else
            {
                imageSkill0.enabled = false;
            }

            skillType   = N5Data.Static.GetSkillType_2(inId);
            if (skillType > 0)
            {
                imageName           = "Sprites/skill/skill_" + string.Format("{0:00}", skillType);
                Sprite skillSprite  = Resources.Load<Sprite>(imageName);
                imageSkill1.sprite  = skillSprite;
            }
            else
            {
                imageSkill1.enabled = false;
            }
        }
    }

    public void SetNewArrived()
    {
        if (imageNewArrived)
        {
            imageNewArrived.gameObject.SetActive(true);
        }
    }

    public void SetNewText()
    {
        if (textNew)
        {
            textNew.gameObject.SetActive(true);
        }
    }

    public void SetHave(int inHave, int inHaveReserve, bool forceDeactive = false)
    {
        if (textHave)
        {
            textHave.text           = inHave.ToString();
        }

        if (textHaveReserve)
        {
            textHaveReserve.text    = "(" + inHaveReserve.ToString() + ")";
        }

        if (textHaveReserve)
        {
            // The reserve text is pale yellow when nothing is reserved and red when any is.
            textHaveReserve.color   = (inHaveReserve <= 0) ? new Color(1, 1, 216.0f / 255.0f, 1) : Color.red;
        }

        // The row fades to 25% alpha only when both counts are zero.
        imageBack.color              = (inHave <= 0 && inHaveReserve <= 0) ? new Color(1.0f, 1.0f, 1.0f, 0.25f) : new Color(1.0f, 1.0f, 1.0f, 1.0f);
        knightIcon.color             = (inHave <= 0 && inHaveReserve <= 0) ? new Color(1.0f, 1.0f, 1.0f, 0.25f) : new Color(1.0f, 1.0f, 1.0f, 1.0f);

        // With nothing owned or reserved, the counts and the delete button are hidden. Otherwise
        // they are shown, and delete is hidden when forceDeactive is set.
        if (inHave < 1 && inHaveReserve < 1)
        {
            if (textXPrefix)
            {
                textXPrefix.gameObject.SetActive(false);
            }

            if (textHave)
            {
                textHave.gameObject.SetActive(false);
            }

            if (textHaveReserve)
            {
                textHaveReserve.gameObject.SetActive(false);
            }

            if (buttonDelete)
            {
                buttonDelete.gameObject.SetActive(false);
            }
        }
        else
        {
            if (textXPrefix)
            {
                textXPrefix.gameObject.SetActive(true);
            }

            if (textHave)
            {
                textHave.gameObject.SetActive(true);
            }

            if (textHaveReserve)
            {
                textHaveReserve.gameObject.SetActive(true);
            }

            if (buttonDelete)
            {
                buttonDelete.gameObject.SetActive((forceDeactive == false) ? true : false);
            }
        }

        if (imageStar)
        {
            int level               = N5Inven.Static.GetKnightLevel(knightId);
            int upgradeBase         = N5Data.Static.GetUpgradeFromKnightTable(knightId);

            // If no star sprite loads for this level, the image is disabled rather than drawn
            // empty.
            string imageName        = "Sprites/star/star" + level.ToString();
            Sprite iconSprite       = Resources.Load<Sprite>(imageName);

            imageStar.enabled       = (iconSprite != null ) ? true : false;
            imageStar.sprite        = iconSprite;

            // At or above the table's max upgrade, the stars pulse between 1.1 and 1.0 scale. The
            // target 0.5 + 0.5 works out to Vector3.one.
            if (level >= N5Data.Static.GetUpgradeMax(upgradeBase))
            {
                TweenScale tween        = TweenScale.Begin(imageStar.gameObject, 0.5f, 0.5f * Vector3.one + (0.5f * Vector3.one));
                tween.from              = Vector3.one * 1.1f;
                tween.style             = UITweener.Style.PingPong;
            }
        }

        // Stored so the count animation can restore the true values later.
        haveUnit        = inHave;
        haveUnitReserve = inHaveReserve;
    }

    public void SetEnableBuy(bool inEnable)
    {
        buttonBuy.interactable = inEnable;
    }

    public void SetDeactiveBuy()
    {
        buttonBuy.gameObject.SetActive(false);
    }

    public void SetActiveUpgrade(bool isActive)
    {
        buttonUpgrade.gameObject.SetActive(isActive);
        // Interactability comes from the inventory and is independent of isActive. The
        // 1.025-to-1.0 pulse runs only when an upgrade is possible.
        buttonUpgrade.interactable = N5Inven.Static.CanUpgrade(knightId);

        if (buttonUpgrade.interactable == true)
        {
            TweenScale tween        = TweenScale.Begin(buttonUpgrade.gameObject, 0.5f, Vector3.one);
            tween.from              = Vector3.one * 1.025f;
            tween.style             = UITweener.Style.PingPong;
        }
    }

    public void EffectKnightIconScale()
    {
        knightIconTemp.gameObject.SetActive(true);

        // Reuses the TweenScale already on the temp icon, rewinding it for each call.
        // CoroutineStop hides the copy after 0.5 seconds.
        TweenScale tween = knightIconTemp.gameObject.GetComponent<TweenScale>();

        tween.ResetToBeginning();
        tween.PlayForward();

        float delay = 0.5f;
        StartCoroutine("CoroutineStop", delay);
    }

    /// <summary>
    /// Shows the count one lower than stored: reserve if any is reserved, otherwise owned. With 3
    /// owned and 0 reserved it shows 2, and EffectIncreaseKnight then restores 3 so the count
    /// appears to rise.
    /// </summary>
    public void SetIncreaseKnightPrev()
    {
        
        if (haveUnitReserve > 0)
        {
            if (textHaveReserve)
            {
                textHaveReserve.text    = "(" + (haveUnitReserve - 1).ToString() + ")";
            }
        }
        else
        {
            if (textHave)
            {
                textHave.text           = (haveUnit - 1).ToString();
            }
        }
    }

    public void EffectIncreaseKnight()
    {
        // A pop from 1.15 to 1.0 over 0.25 seconds.
        TweenScale tween        = TweenScale.Begin(gameObject, 0.25f, 1.0f * Vector3.one);
        tween.from              = 1.15f * Vector3.one;
        
        StartCoroutine("CoroutineDelayIncreaseKnight", 0.1f);
    }

    IEnumerator CoroutineDelayIncreaseKnight(float inDelay)
    {
        // Real time is used so the delay holds when the game's time scale is 0.
        float startTime = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup - startTime < inDelay)
        {
            yield return null;
        }

        if (textHaveReserve)
        {
            textHaveReserve.text = "(" + haveUnitReserve.ToString() + ")";
        }

        if (textHave)
        {
            textHave.text = haveUnit.ToString();
        }

        TweenScale tween = TweenScale.Begin(gameObject, 0.5f, 1.0f * Vector3.one);
        tween.from = 1.02f * Vector3.one;
        tween.style = UITweener.Style.PingPong;

        // The gentle pulse continues until any key or mouse button is held. A single 0.25-second
        // tween back to 1.0 then replaces it.
        while (Input.anyKey == false)
        {
            yield return null;
        }

        tween = TweenScale.Begin(gameObject, 0.25f, 1.0f * Vector3.one);
        tween.style = UITweener.Style.Once;
    }

    IEnumerator CoroutineStop(float inDelay)
    {
        float startTime = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup - startTime < inDelay)
        {
            yield return null;
        }
        
        knightIconTemp.gameObject.SetActive(false);
    }

    // Special Ability Info
    public void ON_CLICK_KNIGHT_SPECIAL_DETAIL()
    {}

    // fills the item for an owned knight (knight manage list)
    public void Setup(int tableID)
    {
        // Initialize adds listeners, so clearing them first stops handlers piling up on reused
        // rows.
        foreach (Button button in new Button[] { buttonBuy, buttonDelete, buttonUpgrade, buttonAbility })
            if (button)
                button.onClick.RemoveAllListeners();

        // The knight is unlocked once the princess reaches the first required level. It is priced
        // in gold at the second required level, and in gems below it.
        bool levelOK = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable(tableID);
        bool isGoldCost = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2(tableID);
        long price = isGoldCost ? N5Data.Static.GetPriceGoldFromKnightTable(tableID) : N5Data.Static.GetPriceGemFromKnightTable(tableID);
        Initialize(tableID, N5GameMaster.Static, false, levelOK, isGoldCost, price.ToString(), N5Data.Static.GetSellPriceGoldFromKnightTable(tableID).ToString());
        // Counts come from filtering the owned and reserve unit lists by this table id.
        SetHave(N5Inven.Static.GetUnitList().FindAll(unit => unit.tableID == tableID).Count, N5Inven.Static.GetUnitListReserve().FindAll(unit => unit.tableID == tableID).Count);
    }
}

/*
 * Shows one cannon's cannonball as a list row, in either a buy state (no ball) or an upgrade state
 * (ball present). Initialize stores the cannon and ball in fields, resets every optional part and
 * then shows the parts for the current level. The button handlers wired in Awake read those
 * fields, so Initialize or Setup must run before a click. On a purchase, each handler checks gold,
 * spends it, saves, broadcasts refresh events and re-runs Initialize on the same row. It then
 * plays scale effects and may lock both buttons briefly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class N5UIListItemCannonball : MonoBehaviour
{
    public Image	imageIconCannonball;
    public Image	imageLevel1_5;
    public Image	imageLevel6_10;
    public Image	imageLevel11_15;
    public Text		textPower;
    public Button	buttonBuy;
    public GameObject	rootBuy;
    public Text		textBuyPrice;
    public Button	buttonUpgrade;
    public GameObject	rootUpgrade;
    public GameObject	rootUpgradeUpperBox;
    public Text		textPowerCurrent;
    public Text		textPowerAfter;
    public Text		textUpgradePrice;

    N5Inven.Cannon      cannon;
    N5Inven.CannonBall  cannonBall;

    void Awake()
    {
        buttonUpgrade.onClick.AddListener(() =>
        {
            // The price is indexed by the current level, so it is the cost of going from level to
            // level + 1. Initialize shows the same entry in textUpgradePrice.
            int price = N5Config.Static.arrayCannonBallUpgradeCost[cannonBall.level];

            if (N5Inven.Static.haveGold >= price)
            {
                N5Inven.Static.haveGold -= price;

                cannonBall.level += 1;

                // Saving happens only after both the gold and the level have changed, so both
                // changes are stored together.
                N5Application.Static.SaveGameRecent();
                N5Application.Static.Save();

                LsEventListener.Broadcast("EVENT_REFRESH_UI");
                LsEventListener.Broadcast("EVENT_UI_KNIGHT_MANAGE_POWER", cannon.cannonSlot);

                // Re-running Initialize with the same objects redraws the stars, power and next
                // price for the new level.
                Initialize(cannon, cannonBall);

                N5GameMaster.PlayEffectTextScaleByNGUITween(Vector3.one, textPower, 1.35f, 0.0f);
                N5GameMaster.PlayEffectTextScaleByNGUITween(Vector3.one, imageIconCannonball.gameObject, 1.35f, 0.0f);

                // At max level Initialize has just disabled the upgrade button. The cooldown would
                // re-enable it after half a second, so it is skipped here.
                bool isMaxLevel = (cannonBall.level >= N5Config.Static.GetCannonballMaxUpgrade());

                if (isMaxLevel == false)
                {
                    // The string must match the coroutine's method name.
                    StartCoroutine("CoroutineWaitSecond");
                }
            }
            else
            {
                // Not enough gold: nothing is spent and the gold store is requested instead.
                LsEventListener.Broadcast("EVENT_OPEN_STORE_GOLD");
            }
        });

        buttonBuy.onClick.AddListener(() =>
        {
            // check have money?
            int price = N5Config.Static.cannonCannonballBuyPrice;

            if (N5Inven.Static.haveGold >= price)
            {
                // The ball returned here replaces the null ball, so the row switches from buy to
                // upgrade in the following Initialize call.
                N5Inven.CannonBall newCannonball = N5Inven.Static.AddCannonball(this.cannon.cannonSlot);
                N5Inven.Static.haveGold -= price;

                N5Application.Static.SaveGameRecent();
                N5Application.Static.Save();

                LsEventListener.Broadcast("EVENT_REFRESH_UI");
                LsEventListener.Broadcast("EVENT_UI_KNIGHT_MANAGE_POWER", cannon.cannonSlot);

                Initialize(this.cannon, newCannonball);

                N5GameMaster.PlayEffectTextScaleByNGUITween(Vector3.one, textPower, 1.35f, 0.0f);
                N5GameMaster.PlayEffectTextScaleByNGUITween(Vector3.one, imageIconCannonball.gameObject, 1.35f, 0.0f);

                StartCoroutine("CoroutineWaitSecond");
            }
            else
            {
                LsEventListener.Broadcast("EVENT_OPEN_STORE_GOLD");
            }
        });
    }

    /// <summary>
    /// Disables both buttons for 0.5 seconds to absorb repeated taps. It counts unscaled time, so
    /// it still ends when Time.timeScale is 0. At the end it re-enables both buttons
    /// unconditionally.
    /// </summary>
    IEnumerator CoroutineWaitSecond()
    {
        float s = 0.0f;
        buttonBuy.interactable = false;
        buttonUpgrade.interactable = false;

        while(s < 0.5f)
        {
            s += Time.unscaledDeltaTime;
            yield return null;
        }

        buttonBuy.interactable = true;
        buttonUpgrade.interactable = true;
    }

    // Function
    public void Initialize(N5Inven.Cannon inCannon, N5Inven.CannonBall inCannonball)
    {
        // init
        int level = 0;
        // The row is reused, so every optional part is hidden first and only the parts for this
        // state are turned back on.
        cannon = inCannon;
        cannonBall = inCannonball;
        rootUpgrade.SetActive(false);
        rootUpgradeUpperBox.SetActive(true);
        imageLevel1_5.gameObject.SetActive(false);
        imageLevel6_10.gameObject.SetActive(false);
        imageLevel11_15.gameObject.SetActive(false);
        rootBuy.SetActive(false);

        if (cannonBall != null)
        {
            rootUpgrade.SetActive(true);
            level = inCannonball.level;

            // A ball with level below 1 shows the upgrade root but no stars.
            if (level < 1)
            {
                // Buy is not finished.
            }
            else if (level <= 5)
            {
                imageLevel1_5.gameObject.SetActive(true);

                string resourceName = "Sprites/star/star" + level.ToString();
                Sprite image = Resources.Load<Sprite>(resourceName);
                imageLevel1_5.sprite = image;
            }
            else if (level <= 10)
            {
                // Each star image holds one to five stars. Level 7 gives star5 plus star2; level
                // 13 gives star5, star5 and star3.
                string resourceName = "Sprites/star/star5";
                Sprite image = Resources.Load<Sprite>(resourceName);
                imageLevel1_5.sprite = image;

                resourceName = "Sprites/star/star" + (level - 5).ToString();
                image = Resources.Load<Sprite>(resourceName);
                imageLevel6_10.sprite = image;

                imageLevel1_5.gameObject.SetActive(true);
                imageLevel6_10.gameObject.SetActive(true);
            }
            else
            {
                string resourceName = "Sprites/star/star5";
                Sprite image = Resources.Load<Sprite>(resourceName);
                imageLevel1_5.sprite = image;

                resourceName = "Sprites/star/star5";
                image = Resources.Load<Sprite>(resourceName);
                imageLevel6_10.sprite = image;

                resourceName = "Sprites/star/star" + (level - 10).ToString();
                image = Resources.Load<Sprite>(resourceName);
                imageLevel11_15.sprite = image;

                imageLevel1_5.gameObject.SetActive(true);
                imageLevel6_10.gameObject.SetActive(true);
                imageLevel11_15.gameObject.SetActive(true);
            }

            // At max level the price box is hidden and upgrade is disabled. Otherwise the cost and
            // the damage now and at level + 1 are shown.
            bool isMaxLevel = (level >= N5Config.Static.GetCannonballMaxUpgrade());
            
            if (isMaxLevel == true)
            {
                rootUpgradeUpperBox.SetActive(false);
                buttonUpgrade.interactable = false;
            }
            else
            {
                N5GameMaster.SetDigitWithScaling(N5Config.Static.arrayCannonBallUpgradeCost[level], textUpgradePrice);
                textPowerCurrent.text   = N5Config.Static.arrayCannonBallDamageFromLevel[level].ToString();
                textPowerAfter.text     = N5Config.Static.arrayCannonBallDamageFromLevel[level + 1].ToString();
            }
        }
        else
        {
            // No ball: only the buy root and its price are shown, and level stays 0.
            rootBuy.SetActive(true);
            N5GameMaster.SetDigitWithScaling(N5Config.Static.cannonCannonballBuyPrice, textBuyPrice);
        }

        // Graphic
        string imageName = "Sprites/cannon/cannonBall" + string.Format("{0:D2}", level);
        Sprite cannonballImage = Resources.Load<Sprite>(imageName);
        imageIconCannonball.sprite = cannonballImage;
        imageIconCannonball.SetNativeSize();

        textPower.text = N5Config.Static.arrayCannonBallDamageFromLevel[level].ToString();
    }

    // set by the knight manager (ON_CLICK_BUTTON_CANNON)
    public System.Action CallbackDisplay;

    // shows the cannon of a slot with its first ball
    public void Setup(int cannonSlot)
    {
        // Passes the slot's first ball, or null when the cannon has none, which selects the buy
        // state.
        N5Inven.Cannon inCannon = N5Inven.Static.GetCannonFromSlot(cannonSlot);
        List<N5Inven.CannonBall> balls = inCannon.GetBallList();
        Initialize(inCannon, balls.Count > 0 ? balls[0] : null);
        gameObject.SetActive(true);
    }
}

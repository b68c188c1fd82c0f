/*
 * Shows a knight's current and next-level stats and the gem cost of the next level, and performs
 * the upgrade when the player confirms. Initialize registers OnClose, stores the knight id and
 * calls RefreshUI. RefreshUI fills the labels and caches levelCurrent, upgradeId and upgradeCost
 * for the upgrade button. A successful upgrade spends gems, saves and broadcasts events; too few
 * gems opens the gem store instead. Closing hides the object rather than destroying it, so it can
 * be initialized again.
 */
using UnityEngine;
using UnityEngine.UI;

// 处理训练升级界面按钮点击事件
public class N5UIDialogUpgrade : MonoBehaviour {
	// Merchandise
	public Text textName;
	public Text textCostGem;
	public Image imageIcon;
	public Image imageStar;
	public Text textBefore0;
	public Text textBefore1;
	public Text textBefore2;
	public Text textAfter0;
	public Text textAfter1;
	public Text textAfter2;
	public Button buttonUpgrade;

	public Button buttonCancel;
	public GameObject objectTip1;
	public GameObject objectTip2;

	int knightId;
	int upgradeId;
	int levelCurrent;
	int upgradeCost;

	void Awake() {
		// Button on click
		this.buttonUpgrade.onClick.AddListener(() => {
			Debug.Log("dev--训练升级界面点击升级按钮");
			// The cost is recomputed from the upgradeId and levelCurrent cached by the last
			// RefreshUI, so Initialize must have run before a click.
			upgradeCost = N5Data.Static.GetUpgradeCost(upgradeId, levelCurrent+1);

			if( N5Inven.Static.haveGem >= upgradeCost ) {// Upgrade Success
                #region ADMOB资源回收
                MyAdvertisementManager.OnShowNativeAds(2);
                #endregion

                int knightLevel = N5Inven.Static.GetKnightLevel(knightId);
				N5Inven.Static.SetKnightLevel(knightId, knightLevel + 1);

				// Gems are taken only on this branch, after the check above, so the remaining
				// count is at least zero.
				N5Inven.Static.haveGem -= upgradeCost;

				// Save game data
				N5Application.Static.SaveGameRecent();

				// Save user data
				N5Application.Static.Save();

				LsEventListener.Broadcast("EVENT_REFRESH_UI");
				LsEventListener.Broadcast("EVENT_UPGRADE_KNIGHT", knightId);
			} else {// Upgrade Failed
				LsEventListener.Broadcast("EVENT_OPEN_STORE_GEM");
			}
		});

		this.buttonCancel.onClick.AddListener(() => {
			OnClose();
		});
	}

	/// <summary>
	/// Hides the object instead of destroying it and unregisters itself, so a later Initialize can
	/// reuse the same instance.
	/// </summary>
	void OnClose() {
		this.gameObject.SetActive(false);
		LsEventListener.Broadcast("EVENT_UPGRADE_KNIGHT_CLOSE", knightId);
		N5SceneManager.Static.UnregisterClose(OnClose);
    }

    public void Initialize(int inId) {
        // Set close callback
        N5SceneManager.Static.RegisterClose(OnClose);

		knightId = inId;
		RefreshUI();
	}
    

	public void RefreshUI() {
		bool isUpgradeable = N5Inven.Static.CanUpgrade(knightId);
		if(isUpgradeable == false) {
			OnClose();
			return;
		}

		this.buttonUpgrade.interactable = isUpgradeable;

		levelCurrent = N5Inven.Static.GetKnightLevel(knightId);

		// Name part
		textName.text = N5Data.Static.GetString( N5Data.Static.GetNameFromKnightTable(knightId) );

		// Icon part
		Sprite spriteIcon = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(knightId));
		imageIcon.sprite = spriteIcon;

		// Star part
		Sprite spriteStar = Resources.Load<Sprite>("Sprites/star/star" + levelCurrent.ToString());
		imageStar.enabled = (spriteStar != null);
		imageStar.sprite = spriteStar;

		// Description part
		upgradeId = N5Data.Static.GetUpgradeFromKnightTable(knightId);

		int power = N5Data.Static.GetPowerFromKnightTable(knightId, levelCurrent);
		int powerNext = N5Data.Static.GetPowerFromKnightTable(knightId, levelCurrent+1);
		textBefore0.text = "攻击力." + power.ToString();
		textAfter0.text = "攻击力." + powerNext.ToString();

		// Each of the two skill rows is shown only when its skill type is above zero. Its
		// description is filled with two values taken at the current level and the next level.
		if (N5Data.Static.GetSkillType(knightId) > 0) {
			int beforeValueFirst = N5Data.Static.GetSkillValue1(knightId, levelCurrent);
			int beforeValueSecond = N5Data.Static.GetSkillValue2(knightId, levelCurrent);

			int afterValueFirst = N5Data.Static.GetSkillValue1(knightId, levelCurrent + 1);
			int afterValueSecond = N5Data.Static.GetSkillValue2(knightId, levelCurrent + 1);

			textBefore1.text = N5Data.Static.GetString(N5Data.Static.GetSkillDescFromKnightTable(knightId), beforeValueFirst, beforeValueSecond);
			textAfter1.text = N5Data.Static.GetString(N5Data.Static.GetSkillDescFromKnightTable(knightId), afterValueFirst, afterValueSecond);
			textBefore1.enabled = true;
			textAfter1.enabled = true;
		} else {
			textBefore1.enabled = false;
			textAfter1.enabled = false;
		}

		if (N5Data.Static.GetSkillType_2(knightId) > 0) {
			int beforeValueFirst = N5Data.Static.GetSkillValue1_2(knightId, levelCurrent);
			int beforeValueSecond = N5Data.Static.GetSkillValue2_2(knightId, levelCurrent);

			int afterValueFirst = N5Data.Static.GetSkillValue1_2(knightId, levelCurrent + 1);
			int afterValueSecond = N5Data.Static.GetSkillValue2_2(knightId, levelCurrent + 1);

			textBefore2.text = N5Data.Static.GetString(N5Data.Static.GetSkillDescFromKnightTable2(knightId), beforeValueFirst, beforeValueSecond);
			textAfter2.text = N5Data.Static.GetString(N5Data.Static.GetSkillDescFromKnightTable2(knightId), afterValueFirst, afterValueSecond);
			textBefore2.enabled = true;
			textAfter2.enabled = true;
		} else {
			textBefore2.enabled = false;
			textAfter2.enabled = false;
		}

		if (isUpgradeable == true) {
			upgradeCost = N5Data.Static.GetUpgradeCost(upgradeId, levelCurrent + 1);
			textCostGem.text = upgradeCost.ToString();
		}
	}
}

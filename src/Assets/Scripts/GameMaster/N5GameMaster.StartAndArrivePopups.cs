/*
 * Runs the main-menu startup sequence and the popup coroutines that follow it, and provides the
 * click handlers for the backup warning, event, app-link and new-arrival popups. Each nested
 * iterator is a hand-written coroutine that Unity drives through MoveNext, and each reaches this
 * class's UI fields through its owner field. Popups that open call N5SceneManager.RegisterClose,
 * and their close handlers call UnregisterClose with the same method. The Chinesization helpers
 * hide buttons by scaling them to zero or replace label text, using fixed child paths.
 * ComparisonCache holds comparers used to sort knights, cannons and cannon balls by table data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class N5GameMaster : LsState<N5GameMaster.State>
{
	[System.Serializable]
	private sealed class ComparisonCache
	{
		public static UnityEngine.Events.UnityAction cachedUnityAction;

		public static System.Comparison<int> cachedKnightPowerComparison;

		public static System.Comparison<N5Inven.Cannon> cachedCannonComparison;

		public static System.Comparison<N5Inven.CannonBall> cachedCannonBallComparison;

		public static System.Comparison<string> cachedNewArriveComparison;

		public static System.Comparison<int> cachedDisplayLevelComparison;

		public static System.Comparison<string> cachedNewArriveComparisonSecond;

		public static System.Comparison<int> cachedIntComparison0;

		public static System.Comparison<int> cachedIntComparison1;

		public static System.Comparison<int> cachedIntComparison2;

		public static System.Comparison<int> cachedIntComparison3;

		public static readonly ComparisonCache Instance = new ComparisonCache();

		public ComparisonCache()
			: base()
		{
		}

		/// <summary>
		/// Sorts special ("sp") knights ahead of others, and within the same group sorts higher
		/// power first. Example: left special and right not gives -1, so left comes first. With
		/// neither special and powers 50 (left) and 80 (right), 80.CompareTo(50) is 1, so the 80
		/// knight is placed first.
		/// </summary>
		internal int CompareKnightBySpecialAndPower(int leftId, int rightId)
		{
			bool leftIsSpecial = N5Data.Static.IsTypeFromKnightTable("sp", leftId);
			bool rightIsSpecial = N5Data.Static.IsTypeFromKnightTable("sp", rightId);
			return leftIsSpecial == rightIsSpecial ? N5Data.Static.GetPowerFromKnightTable(rightId).CompareTo(N5Data.Static.GetPowerFromKnightTable(leftId)) : (rightIsSpecial ? 1 : (-1));
		}

		/// <summary>
		/// Orders cannons by ascending cannonSlot.
		/// </summary>
		internal int CompareCannonBySlot(N5Inven.Cannon left, N5Inven.Cannon right)
		{
			return left.cannonSlot.CompareTo(right.cannonSlot);
		}

		/// <summary>
		/// Returns 1 whenever left.level is greater than or equal to right.level, so lower levels
		/// sort first; the result is never 0.
		/// </summary>
		internal int CompareCannonBallByLevel(N5Inven.CannonBall left, N5Inven.CannonBall right)
		{
			return (left.level >= right.level) ? 1 : (-1);
		}

		/// <summary>
		/// Both ids arrive as strings and go through int.Parse, so a non-numeric id throws
		/// FormatException. New-arrival knights sort first: left new and right not gives -1, and
		/// the reverse gives 1. Otherwise the lower required level comes first. Example: "12" with
		/// required level 5 against "7" with required level 3 gives 1, so "7" is placed first.
		/// </summary>
		internal int CompareNewArriveKnight(string left, string right)
		{
			return (!N5Data.Static.IsNewArriveKnight(int.Parse(left)) || N5Data.Static.IsNewArriveKnight(int.Parse(right))) ? ((N5Data.Static.IsNewArriveKnight(int.Parse(left)) || !N5Data.Static.IsNewArriveKnight(int.Parse(right))) ? ((N5Data.Static.GetReqLevelFromKnightTable(int.Parse(left)) >= N5Data.Static.GetReqLevelFromKnightTable(int.Parse(right))) ? 1 : (-1)) : 1) : (-1);
		}

		/// <summary>
		/// Returns 1 when left's display level is at most right's, so higher display levels sort
		/// first. Example: left 2 and right 5 gives 1, which places the level 5 knight ahead.
		/// </summary>
		internal int CompareDisplayLevel(int left, int right)
		{
			return (N5Data.Static.GetDisplayLevelKnight(left) <= N5Data.Static.GetDisplayLevelKnight(right)) ? 1 : (-1);
		}

		/// <summary>
		/// Same ordering as CompareNewArriveKnight: new arrivals first, then ascending required
		/// level.
		/// </summary>
		internal int CompareNewArriveKnightSecond(string left, string right)
		{
			return (!N5Data.Static.IsNewArriveKnight(int.Parse(left)) || N5Data.Static.IsNewArriveKnight(int.Parse(right))) ? ((N5Data.Static.IsNewArriveKnight(int.Parse(left)) || !N5Data.Static.IsNewArriveKnight(int.Parse(right))) ? ((N5Data.Static.GetReqLevelFromKnightTable(int.Parse(left)) >= N5Data.Static.GetReqLevelFromKnightTable(int.Parse(right))) ? 1 : (-1)) : 1) : (-1);
		}
	}

	/// <summary>
	/// Coroutine state machine for startup. State 0 does all the setup and yields null, which waits
	/// one frame. State 1 ends the coroutine. Any other state returns false at once.
	/// </summary>
	private sealed class StartIterator : IDisposable, IEnumerator, IEnumerator<object>
	{
		private int state;

		private object current;

		public N5GameMaster owner;

		object IEnumerator<object>.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get
			{
				return current;
			}
		}

		object IEnumerator.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get
			{
				return current;
			}
		}

		[System.Diagnostics.DebuggerHidden]
		public StartIterator(int initialState)
			: base()
		{
			state = initialState;
		}

		[System.Diagnostics.DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		/// <summary>
		/// Each case sets state to -1 before doing work, so a call that throws ends the coroutine
		/// instead of repeating the step.
		/// </summary>
		bool IEnumerator.MoveNext()
		{
			N5GameMaster n5GameMaster = owner;
			switch (state)
			{
			default:
				return false;
			case 0:
				state = -1;
				// The data-reading coroutine is started but not waited on; every step below runs
				// in this same frame.
				n5GameMaster.StartCoroutine(N5Data.Static.CoroutineReadData(true));
				Debug.Log("nimo--N5GameMaster--Start");
				LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);
				n5GameMaster.orbitCamera = Camera.main.GetComponent<OrbitCamera>();
				n5GameMaster.orbitCamera._y = N5Config.Static.startCameraIdleAngle;
				// The leaderboard result button is usable only while already signed in at this
				// moment.
				n5GameMaster.buttonLeaderboardResult.interactable = LsGPGS.Static.isLogined;
				// Every logo, title and app-link image is hidden first, so only the
				// language-specific set turned on below stays visible.
				n5GameMaster.imageGameLogo.gameObject.SetActive(false);
				n5GameMaster.imageGameLogoKorean.gameObject.SetActive(false);
				n5GameMaster.imageGameLogoJapan.gameObject.SetActive(false);
				n5GameMaster.imageGameLogoTileChange.gameObject.SetActive(false);
				n5GameMaster.imageGameLogoKoreanTileChange.gameObject.SetActive(false);
				n5GameMaster.imageGameLogoJapanTileChange.gameObject.SetActive(false);
				n5GameMaster.imageClearTitleEng.gameObject.SetActive(false);
				n5GameMaster.imageClearTitleKor.gameObject.SetActive(false);
				n5GameMaster.imageAppLinkKorean.gameObject.SetActive(false);
				n5GameMaster.imageAppLink.gameObject.SetActive(false);
				// In both platform branches the iOS backup and restore images end up shown, and
				// every leaderboard and achievement button ends up hidden.
				if (Application.platform == RuntimePlatform.Android)
				{
					n5GameMaster.imageBackupIOS.gameObject.SetActive(true);
					n5GameMaster.imageBackupAndroid.gameObject.SetActive(false);
					n5GameMaster.imageRestoreIOS.gameObject.SetActive(true);
					n5GameMaster.imageRestoreAndroid.gameObject.SetActive(false);
					n5GameMaster.buttonLeaderBoardIOS.gameObject.SetActive(false);
					n5GameMaster.buttonLeaderBoardAndroid.gameObject.SetActive(false);
					n5GameMaster.buttonAchievementIOS.gameObject.SetActive(false);
					n5GameMaster.buttonAchievementAndroid.gameObject.SetActive(false);
				}
				else
				{
					n5GameMaster.imageBackupIOS.gameObject.SetActive(true);
					n5GameMaster.imageBackupAndroid.gameObject.SetActive(false);
					n5GameMaster.imageRestoreIOS.gameObject.SetActive(true);
					n5GameMaster.imageRestoreAndroid.gameObject.SetActive(false);
					n5GameMaster.buttonLeaderBoardIOS.gameObject.SetActive(false);
					n5GameMaster.buttonLeaderBoardAndroid.gameObject.SetActive(false);
					n5GameMaster.buttonAchievementIOS.gameObject.SetActive(false);
					n5GameMaster.buttonAchievementAndroid.gameObject.SetActive(false);
				}
				n5GameMaster.ChinesizationMainMenu();
				n5GameMaster.RefreshUIQuickMode();
				if (N5Data.Static.GetConfig().isActiveMonthlyEvent)
				{
					n5GameMaster.objectMonthlySaleStartCenter.SetActive(true);
					n5GameMaster.objectMonthlySaleStoreTop.SetActive(true);
					// All sale markers are shown whatever the array length. Their "(+N)" labels
					// are filled only when there are exactly four, one per store product. For
					// example, an add value of 100 gives "(+100)".
					for (int i = 0; i < n5GameMaster.arrayObjectMonthlySaleAdd.Length; i++)
					{
						n5GameMaster.arrayObjectMonthlySaleAdd[i].SetActive(true);
					}
					if (n5GameMaster.arrayObjectMonthlySaleAdd.Length == 4)
					{
						n5GameMaster.arrayObjectMonthlySaleAdd[0].GetComponent<Text>().text = "(+" + N5Config.Static.storeGemNumberProduct0_MonthlyAdd + ")";
						n5GameMaster.arrayObjectMonthlySaleAdd[1].GetComponent<Text>().text = "(+" + N5Config.Static.storeGemNumberProduct1_MonthlyAdd + ")";
						n5GameMaster.arrayObjectMonthlySaleAdd[2].GetComponent<Text>().text = "(+" + N5Config.Static.storeGemNumberProduct2_MonthlyAdd + ")";
						n5GameMaster.arrayObjectMonthlySaleAdd[3].GetComponent<Text>().text = "(+" + N5Config.Static.storeGemNumberProduct3_MonthlyAdd + ")";
					}
				}
				// Korean gets the Korean images. Japanese and every other language use
				// imageAppLink, with the Japanese or default logo and title.
				if (N5Data.Static.languageSelected == SystemLanguage.Korean)
				{
					n5GameMaster.imageGameLogoKorean.gameObject.SetActive(true);
					n5GameMaster.imageClearTitleKor.gameObject.SetActive(true);
					n5GameMaster.imageGameLogoKoreanTileChange.gameObject.SetActive(true);
					n5GameMaster.imageAppLinkKorean.gameObject.SetActive(true);
				}
				else if (N5Data.Static.languageSelected == SystemLanguage.Japanese)
				{
					n5GameMaster.imageGameLogoJapan.gameObject.SetActive(true);
					n5GameMaster.imageClearTitleJap.gameObject.SetActive(true);
					n5GameMaster.imageGameLogoJapanTileChange.gameObject.SetActive(true);
					n5GameMaster.imageAppLink.gameObject.SetActive(true);
				}
				else
				{
					n5GameMaster.imageGameLogo.gameObject.SetActive(true);
					n5GameMaster.imageClearTitleEng.gameObject.SetActive(true);
					n5GameMaster.imageGameLogoTileChange.gameObject.SetActive(true);
					n5GameMaster.imageAppLink.gameObject.SetActive(true);
				}
				LsGPGS.Static.Initialize();
				// testFxMode skips StartGame but still runs the rest of the setup.
				if (!n5GameMaster.testFxMode)
				{
					n5GameMaster.StartGame();
				}
				// A missing STATE_LOG_OUT key reads as 0, so automatic sign-in runs unless a value
				// of 1 or more has been stored. Starting by name requires a Signin method on this
				// MonoBehaviour.
				if (PlayerPrefs.GetInt("STATE_LOG_OUT", 0) < 1)
				{
					n5GameMaster.StartCoroutine("Signin");
				}
				// Unused assets are unloaded first, and then a full garbage collection reclaims
				// the memory they released.
				Resources.UnloadUnusedAssets();
				System.GC.Collect();
				n5GameMaster.permissionCheck = new AndroidPermission();
				// The permission callbacks are assigned after Init on the new AndroidPermission
				// instance.
				n5GameMaster.permissionCheck.Init();
				n5GameMaster.permissionCheck.OnCheckExplainAction = n5GameMaster.OnCheckExplain;
				n5GameMaster.permissionCheck.OnCheckNonExplainAction = n5GameMaster.OnCheckNonExplain;
				n5GameMaster.permissionCheck.OnCheckAlreadyAction = n5GameMaster.OnCheckAlready;
				n5GameMaster.permissionCheck.OnCheckFailedAction = n5GameMaster.OnCheckFailed;
				n5GameMaster.permissionCheck.OnResultAction = n5GameMaster.OnRequestResult;
				LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);
				LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);
				LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);
				current = null;
				state = 1;
				return true;
			case 1:
				state = -1;
				return false;
			}
		}

		[System.Diagnostics.DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Waits 2.5 seconds, then asks LsGPGS to log in with LoginCallback, but only if no login
	/// happened during the wait.
	/// </summary>
	private sealed class SigninIterator : IDisposable, IEnumerator, IEnumerator<object>
	{
		private int state;

		private object current;

		public N5GameMaster owner;

		object IEnumerator<object>.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get
			{
				return current;
			}
		}

		object IEnumerator.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get
			{
				return current;
			}
		}

		[System.Diagnostics.DebuggerHidden]
		public SigninIterator(int initialState)
			: base()
		{
			state = initialState;
		}

		[System.Diagnostics.DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			N5GameMaster n5GameMaster = owner;
			switch (state)
			{
			default:
				return false;
			case 0:
				state = -1;
				current = new WaitForSeconds(2.5f);
				state = 1;
				return true;
			case 1:
				state = -1;
				if (!LsGPGS.Static.isLogined)
				{
					Debug.Log("- request sign in...");
					LsGPGS.Static.Login(n5GameMaster.LoginCallback);
				}
				return false;
			}
		}

		[System.Diagnostics.DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Waits 0.5 seconds, then shows the review popup and registers ON_CLICK_REVIEW_NEXTTIME as its
	/// close handler.
	/// </summary>
	private sealed class ReviewPopupIterator : IDisposable, IEnumerator, IEnumerator<object>
	{
		private int state;

		private object current;

		public N5GameMaster owner;

		object IEnumerator<object>.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get
			{
				return current;
			}
		}

		object IEnumerator.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get
			{
				return current;
			}
		}

		[System.Diagnostics.DebuggerHidden]
		public ReviewPopupIterator(int initialState)
			: base()
		{
			state = initialState;
		}

		[System.Diagnostics.DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			N5GameMaster n5GameMaster = owner;
			switch (state)
			{
			default:
				return false;
			case 0:
				state = -1;
				current = new WaitForSeconds(0.5f);
				state = 1;
				return true;
			case 1:
				state = -1;
				n5GameMaster.reviewRoot.SetActive(true);
				// The icon is switched off and then on in the same step, and the OK object stays
				// hidden. The message is entry 10026 from the string table.
				n5GameMaster.reviewIcon.SetActive(false);
				n5GameMaster.reviewOK.SetActive(false);
				n5GameMaster.reviewIcon.SetActive(true);
				n5GameMaster.textReviewMessage.text = N5Data.Static.GetString(10026);
				N5SceneManager.Static.RegisterClose(n5GameMaster.ON_CLICK_REVIEW_NEXTTIME);
				return false;
			}
		}

		[System.Diagnostics.DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Waits 0.5 seconds, then shows the share popup with ON_CLICK_INVITE_NO registered as its
	/// close handler.
	/// </summary>
	private sealed class SharePopupIterator : IDisposable, IEnumerator, IEnumerator<object>
	{
		private int state;

		private object current;

		public N5GameMaster owner;

		object IEnumerator<object>.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get
			{
				return current;
			}
		}

		object IEnumerator.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get
			{
				return current;
			}
		}

		[System.Diagnostics.DebuggerHidden]
		public SharePopupIterator(int initialState)
			: base()
		{
			state = initialState;
		}

		[System.Diagnostics.DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			N5GameMaster n5GameMaster = owner;
			switch (state)
			{
			default:
				return false;
			case 0:
				state = -1;
				current = new WaitForSeconds(0.5f);
				state = 1;
				return true;
			case 1:
				state = -1;
				n5GameMaster.shareRoot.SetActive(true);
				N5SceneManager.Static.RegisterClose(n5GameMaster.ON_CLICK_INVITE_NO);
				return false;
			}
		}

		[System.Diagnostics.DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}
	}

	private sealed partial class KnightArriveTipIterator : IDisposable, IEnumerator, IEnumerator<object>
	{
		private int state;

		private object current;

		public N5GameMaster owner;

		public int tableId;

		/// <summary>
		/// Cached in state 0 so that state 1 can reverse the same tween.
		/// </summary>
		private TweenPosition tweenPosition;

		object IEnumerator<object>.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get
			{
				return current;
			}
		}

		[System.Diagnostics.DebuggerHidden]
		public KnightArriveTipIterator(int initialState)
			: base()
		{
			state = initialState;
		}

		[System.Diagnostics.DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			N5GameMaster n5GameMaster = owner;
			switch (state)
			{
			default:
				return false;
			case 0:
			{
				state = -1;
				n5GameMaster.knightArriveTip.SetActive(true);
				tweenPosition = n5GameMaster.knightArriveTip.GetComponent<TweenPosition>();
				// Resetting to the beginning before PlayForward makes the slide start from its
				// first position even if an earlier tip left it elsewhere.
				tweenPosition.ResetToBeginning();
				tweenPosition.PlayForward();
				// The icon name from the knight table is appended to "Sprites/knight/" and loaded
				// from a Resources folder.
				Sprite sprite0 = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(tableId));
				n5GameMaster.knightArriveIcon.sprite = sprite0;
				n5GameMaster.knightArriveIcon.SetNativeSize();
				n5GameMaster.knightArrivePower.text = string.Empty + N5Data.Static.GetPowerFromKnightTable(tableId);
				current = new WaitForSeconds(3.5f);
				state = 1;
				return true;
			}
			case 1:
				state = -1;
				tweenPosition.PlayReverse();
				current = new WaitForSeconds(1f);
				state = 2;
				return true;
			case 2:
				state = -1;
				n5GameMaster.knightArriveTip.SetActive(false);
				return false;
			}
		}

		[System.Diagnostics.DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}

		object IEnumerator.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get
			{
				return current;
			}
		}
	}

	/// <summary>
	/// Restores from the cloud when already signed in, and otherwise starts sign-in, which calls
	/// the method directly instead of starting it by name. In both cases the backup button is
	/// disabled by a coroutine, and the warning popup is closed the same way the cancel handler
	/// closes it.
	/// </summary>
	public void ON_CLICK_SETTING_BACKUP_WARN_OK()
	{
		Debug.Log("nimo--N5GameMaster--ON_CLICK_SETTING_BACKUP_WARN_OK");
		if (LsGPGS.Static.isLogined)
		{
			N5Application.Static.RestoreFromCloud();
		}
		else
		{
			StartCoroutine(Signin());
		}
		StartCoroutine("CoroutineDisableBackupButton");
		N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_BACKUP_WARN_CANCEL);
		backupWarnRoot.SetActive(false);
	}

	public void ON_CLICK_SETTING_BACKUP_WARN_CANCEL()
	{
		Debug.Log("nimo--N5GameMaster--ON_CLICK_SETTING_BACKUP_WARN_CANCEL");
		N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_BACKUP_WARN_CANCEL);
		backupWarnRoot.SetActive(false);
	}

	public void ON_CLICK_GOTO_EVENT_PAGE()
	{
		Debug.Log("nimo--N5GameMaster--ON_CLICK_GOTO_EVENT_PAGE");
		// Opens the event page and then runs the normal close path, so the close registration is
		// removed as well.
		N5Data.Static.GotoEventPage();
		ON_CLICK_GOTO_EVENT_PAGE_CLOSE();
	}

	public void ON_CLICK_GOTO_EVENT_PAGE_CLOSE()
	{
		Debug.Log("nimo--N5GameMaster--ON_CLICK_GOTO_EVENT_PAGE_CLOSE");
		N5SceneManager.Static.UnregisterClose(ON_CLICK_GOTO_EVENT_PAGE_CLOSE);
		eventPopupRoot.SetActive(false);
	}

	public void ON_CLICK_GOTO_CROSS_PAGE()
	{
		Debug.Log("nimo--N5GameMaster--ON_CLICK_GOTO_CROSS_PAGE");
		N5Data.Static.GotoCrossPage();
	}

	public void ON_CLICK_APP_LINK()
	{
		Debug.Log("nimo--N5GameMaster--ON_CLICK_APP_LINK");
		Application.OpenURL(N5Data.Static.GetConfig().appLink);
	}

	/// <summary>
	/// Reads toggleApplinkPopup.isOn directly. When checked it stores the current time in
	/// invariant-culture format, so the saved text does not depend on the device locale. When
	/// unchecked it deletes the key.
	/// </summary>
	public void ON_CLICK_APPLINK_NO_POPUP24_01(bool isActive)
	{
		Debug.Log("nimo--N5GameMaster--ON_CLICK_APPLINK_NO_POPUP24_01");
		if (toggleApplinkPopup.isOn)
		{
			PlayerPrefs.SetString("_APPLINK_NO_POPUP_24HOURS01", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		else
		{
			PlayerPrefs.DeleteKey("_APPLINK_NO_POPUP_24HOURS01");
		}
	}

	/// <summary>
	/// Hides the app-link popup, then pops in all three arrival popups. Each one scales from 0.25
	/// to 1 over 0.25 seconds with ease-in-out, and setting from after Begin makes the tween start
	/// at 0.25 instead of the current scale.
	/// </summary>
	public void ON_CLICK_APPLINK_CLOSE()
	{
		Debug.Log("nimo--N5GameMaster--ON_CLICK_APPLINK_CLOSE");
		rootApplinkPopup.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_APPLINK_CLOSE);
		TweenScale tweenScale0 = TweenScale.Begin(arrayArrivePopup[0].gameObject, 0.25f, Vector3.one);
		tweenScale0.method = UITweener.Method.EaseInOut;
		tweenScale0.from = Vector3.one * 0.25f;
		TweenScale tweenScale1 = TweenScale.Begin(arrayArrivePopup[1].gameObject, 0.25f, Vector3.one);
		tweenScale1.method = UITweener.Method.EaseInOut;
		tweenScale1.from = Vector3.one * 0.25f;
		TweenScale tweenScale2 = TweenScale.Begin(arrayArrivePopup[2].gameObject, 0.25f, Vector3.one);
		tweenScale2.method = UITweener.Method.EaseInOut;
		tweenScale2.from = Vector3.one * 0.25f;
	}

	/// <summary>
	/// Same pattern as the app-link toggle, using the first new-arrival toggle and its own
	/// PlayerPrefs key.
	/// </summary>
	public void ON_CLICK_NEW_ARRIVE_NO_POPUP24_01(bool isActive)
	{
		Debug.Log("nimo--N5GameMaster--ON_CLICK_NEW_ARRIVE_NO_POPUP24_01");
		if (arrayToggleNewArriveNoPopup[0].isOn)
		{
			PlayerPrefs.SetString("_NEW_ARRIVE_NO_POPUP_24HOURS01", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		else
		{
			PlayerPrefs.DeleteKey("_NEW_ARRIVE_NO_POPUP_24HOURS01");
		}
	}

	/// <summary>
	/// Second new-arrival toggle; it stores or deletes its own key.
	/// </summary>
	public void ON_CLICK_NEW_ARRIVE_NO_POPUP24_02(bool isActive)
	{
		Debug.Log("nimo--N5GameMaster--ON_CLICK_NEW_ARRIVE_NO_POPUP24_02");
		if (arrayToggleNewArriveNoPopup[1].isOn)
		{
			PlayerPrefs.SetString("_NEW_ARRIVE_NO_POPUP_24HOURS02", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		else
		{
			PlayerPrefs.DeleteKey("_NEW_ARRIVE_NO_POPUP_24HOURS02");
		}
	}

	/// <summary>
	/// Third new-arrival toggle; it stores or deletes its own key.
	/// </summary>
	public void ON_CLICK_NEW_ARRIVE_NO_POPUP24_03(bool isActive)
	{
		Debug.Log("nimo--N5GameMaster--ON_CLICK_NEW_ARRIVE_NO_POPUP24_03");
		if (arrayToggleNewArriveNoPopup[2].isOn)
		{
			PlayerPrefs.SetString("_NEW_ARRIVE_NO_POPUP_24HOURS03", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		else
		{
			PlayerPrefs.DeleteKey("_NEW_ARRIVE_NO_POPUP_24HOURS03");
		}
	}

	/// <summary>
	/// Closing the first arrival popup replays the pop-in on the second and third. Each close
	/// handler animates only the popups after its own index.
	/// </summary>
	public void ON_CLICK_NEW_ARRIVE_CLOSE01()
	{
		Debug.Log("nimo--N5GameMaster--ON_CLICK_NEW_ARRIVE_CLOSE01");
		arrayArrivePopup[0].SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_NEW_ARRIVE_CLOSE01);
		TweenScale tweenScale0 = TweenScale.Begin(arrayArrivePopup[1].gameObject, 0.25f, Vector3.one);
		tweenScale0.method = UITweener.Method.EaseInOut;
		tweenScale0.from = Vector3.one * 0.25f;
		TweenScale tweenScale1 = TweenScale.Begin(arrayArrivePopup[2].gameObject, 0.25f, Vector3.one);
		tweenScale1.method = UITweener.Method.EaseInOut;
		tweenScale1.from = Vector3.one * 0.25f;
	}

	/// <summary>
	/// Closing the second popup replays the pop-in on the third only.
	/// </summary>
	public void ON_CLICK_NEW_ARRIVE_CLOSE02()
	{
		Debug.Log("nimo--N5GameMaster--ON_CLICK_NEW_ARRIVE_CLOSE02");
		arrayArrivePopup[1].SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_NEW_ARRIVE_CLOSE02);
		TweenScale tweenScale = TweenScale.Begin(arrayArrivePopup[2].gameObject, 0.25f, Vector3.one);
		tweenScale.method = UITweener.Method.EaseInOut;
		tweenScale.from = Vector3.one * 0.25f;
	}

	/// <summary>
	/// The last popup in the chain only hides itself and removes its close registration.
	/// </summary>
	public void ON_CLICK_NEW_ARRIVE_CLOSE03()
	{
		Debug.Log("nimo--N5GameMaster--ON_CLICK_NEW_ARRIVE_CLOSE03");
		arrayArrivePopup[2].SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_NEW_ARRIVE_CLOSE03);
	}

	/// <summary>
	/// Depth-first: activates every descendant of parent at every depth and logs each parent and
	/// child name.
	/// </summary>
	private void OnShowChild(Transform parent)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Debug.Log("父对象的名字是" + parent.name + "子对象的名字是" + parent.GetChild(i).name);
			parent.GetChild(i).gameObject.SetActive(true);
			OnShowChild(parent.GetChild(i));
		}
	}

	private void OnShowText(Transform parent)
	{
		// GetComponentsInChildren includes parent itself but skips inactive objects, because no
		// includeInactive argument is passed.
		Text[] array = parent.transform.GetComponentsInChildren<Text>();
		for (int i = 0; i < array.Length; i++)
		{
			Debug.Log("字体父对象的名字是：" + array[i].transform.parent.name + "字体的名字是：" + array[i].transform.name + "字体是" + array[i].text);
		}
	}

	/// <summary>
	/// Walks up the hierarchy, logging each ancestor until it reaches the root.
	/// </summary>
	private void OnFindParent(Transform child)
	{
		if (child.transform.parent != null)
		{
			Debug.Log("find父对象是：" + child.transform.parent.name);
			OnFindParent(child.transform.parent);
		}
	}

	public void ForeachAllComponent(Transform obj)
	{
		// Lists only the components on obj itself, not those on its children.
		Component[] component = obj.GetComponents<Component>();
		for (int i = 0; i < component.Length; i++)
		{
			MonoBehaviour.print(obj.name + "对象的组件是：" + component[i].GetType());
		}
	}

	/// <summary>
	/// Scaling to zero hides the buttons while leaving them active. Transform.Find returns null for
	/// a path that does not exist, so a renamed child makes the following access throw.
	/// </summary>
	private void ChinesizationMainMenu()
	{
		startRoot.transform.Find("button_share").transform.localScale = Vector3.zero;
		startRoot.transform.Find("button_challenge").transform.localScale = Vector3.zero;
		startRoot.transform.Find("button_applink").transform.localScale = Vector3.zero;
	}

	private void ChinesizationSetting()
	{
		// Hides the caution panel and the language, backup and logout buttons in settings by zero
		// scale. The paths are relative to canvasSetting.
		canvasSetting.transform.Find("root/Panel_Caution").localScale = Vector3.zero;
		canvasSetting.transform.Find("root/00.image_bg/06.button_language").localScale = Vector3.zero;
		canvasSetting.transform.Find("root/00.image_bg/backup").localScale = Vector3.zero;
		canvasSetting.transform.Find("root/00.image_bg/07.button_logout").localScale = Vector3.zero;
	}

	private void ChinesizationLevelUP()
	{
		// Replaces the HP, level and title labels of the level-up screen with fixed Chinese text.
		levelupRoot.transform.Find("root/00.image_bg/00.image_HP/Text_Hp_Fix").GetComponent<Text>().text = "血量";
		levelupRoot.transform.Find("root/00.image_bg/00.image_Princess_Bg/Text_Lv_fix").GetComponent<Text>().text = "等级";
		levelupRoot.transform.Find("root/00.image_bg/01.image_title/01.Title").GetComponent<Text>().text = "等级提升";
	}

	private void ChinesizationResultRoot()
	{
		// Replaces the stage title and game-over labels with fixed Chinese text, and hides the
		// share and leaderboard buttons by zero scale.
		resultRoot.transform.Find("root/stage_title").GetComponent<Text>().text = "阶段";
		resultRoot.transform.Find("root/GAMEOVER").GetComponent<Text>().text = "游戏结束";
		resultRoot.transform.Find("root/01.button/share").localScale = Vector3.zero;
		resultRoot.transform.Find("root/01.button/LeaderBoard").localScale = Vector3.zero;
	}

	private void ChinesizationRestart()
	{
		canvasRestart.transform.Find("root/04.message").GetComponent<Text>().text = "骑士被重置，公主的等级被保持";
	}

	private void ChinesizationBackupMessage()
	{
		backupMessageRoot.transform.Find("root/02.title").GetComponent<Text>().text = "备份";
		backupMessageRoot.transform.Find("root/04.message").GetComponent<Text>().text = "保存了数据。";
	}

	private void ChinesizationSettingASMessage()
	{
		rootSettingASMessage.transform.Find("00.image_bg/Title_Bg/Text_Title").GetComponent<Text>().text = "注意";
		rootSettingASMessage.transform.Find("00.image_bg/Text_Message").GetComponent<Text>().text = "应用来自服务器的数据。你想继续吗?";
		rootSettingASMessage.transform.Find("OK/Text").GetComponent<Text>().text = "确定";
		rootSettingASMessage.transform.Find("CANCEL/Text").GetComponent<Text>().text = "取消";
	}

	private void ChinesizationClearRoot()
	{
		Debug.Log("nimo--游戏成功阶段界面");
		clearRoot.transform.Find("root/01.button/share").localScale = Vector3.zero;
		clearRoot.transform.Find("root/Fail").GetComponent<Text>().text = "失败 !!";
	}

	private void ChinesizationKnightObject()
	{
		Debug.Log("nimo--骑士团界面");
		// The TweenScale is disabled first so it cannot scale the button back up from zero. The
		// button is then also deactivated.
		knightObject.transform.Find("root/00.image_bg/00.image_bg_Line/Bt_Share").GetComponent<TweenScale>().enabled = false;
		knightObject.transform.Find("root/00.image_bg/00.image_bg_Line/Bt_Share").localScale = Vector3.zero;
		knightObject.transform.Find("root/00.image_bg/00.image_bg_Line/Bt_Share").gameObject.SetActive(false);
		knightObject.transform.Find("root/Panel_Special/Panel_Box/Image_Panel_Bg/Image_Panel_Title/Text_Title").GetComponent<Text>().text = "完美精灵";
	}

	private void FindAll()
	{
		// FindObjectsOfType returns only components on active objects. Every TweenScale named
		// "text_new" is disabled, and every TweenScale found is logged by name.
		TweenScale[] componentsOfType = FindObjectsOfType(typeof(TweenScale)) as TweenScale[];
		foreach (TweenScale tweenScale in componentsOfType)
		{
			if (tweenScale.name.Equals("text_new"))
			{
				tweenScale.enabled = false;
			}
			Debug.Log("对象的名字是" + tweenScale.name);
		}
	}
}

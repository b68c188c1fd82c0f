/*
 * Runs the game master's timed transitions between states as enumerators, each driven by an
 * integer step counter. Each routine needs its owner assigned before the first MoveNext. Each call
 * to MoveNext resumes at the saved step, does that step's work, and yields either null (one frame)
 * or a WaitForSeconds. The routines read and change shared fields on the owner: UI roots, the
 * player script, the enemy force, currentTileSet and the main camera's OrbitCamera angle and
 * distance. They hand control on through SetNextState/NextState or Goto. Initialization leads to
 * GOTO_IDLE, game start leads to READY, and READY and both break routines lead to ON_GAME.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public partial class N5GameMaster : LsState<N5GameMaster.State>
{
	/// <summary>
	/// Switches the level graphics to the theme of owner.currentWave. The bonus path shows a 0.75 s
	/// banner, swaps the graphics, then holds for 1 s. The normal path fades the overlay in over 1
	/// s, waits 2 s, swaps the graphics while fading out over 1 s, then waits 1 s more.
	/// </summary>
	private sealed class ChangeTileRoutine : IEnumerator<object>, IEnumerator, IDisposable
	{
		/// <summary>
		/// Step to resume at; -1 while a step runs and after the routine ends.
		/// </summary>
		private int state;

		private object current;

		public N5GameMaster owner;

		/// <summary>
		/// Theme index read in step 0 and reused by the later steps to index arrayLevelGrahpic and
		/// arrayLevelFoothold.
		/// </summary>
		private int theme;
		[DebuggerHidden]
		public ChangeTileRoutine(int startState)
		{
			state = startState;
		}
		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}
		bool IEnumerator.MoveNext()
		{
			// state is set to -1 before each step's work, so an exception inside a step leaves the
			// enumerator finished instead of repeating that step.
			int entryState = state;
			N5GameMaster n5GameMaster = owner;
			switch (entryState)
			{
			default:
				return false;
			case 0:
				state = -1;
				theme = N5Data.Static.GetWaveTheme(n5GameMaster.currentWave);
				// The theme is already shown, so the routine yields one frame and ends without
				// touching any graphics.
				if (theme == n5GameMaster.currentTileSet)
				{
					current = null;
					state = 5;
					return true;
				}
				if (N5Data.Static.GetWaveType(n5GameMaster.currentWave) == N5CSVParserStage.Wave_Type.BONUS)
				{
					n5GameMaster.tileChangeBonus.SetActive(true);
					current = new WaitForSeconds(0.75f);
					state = 1;
					return true;
				}
				n5GameMaster.imageTileChange.gameObject.SetActive(true);
				// The fade-in takes 1 s, but the routine waits 2 s, so the overlay stays fully
				// opaque for about 1 s before the swap.
				TweenAlpha.Begin(n5GameMaster.imageTileChange.gameObject, 1f, 1f);
				current = new WaitForSeconds(2f);
				state = 3;
				return true;
			case 1:
			{
				state = -1;
				// Every active level graphic is switched off first, so only the chosen theme stays
				// visible after the swap.
				foreach (GameObject graphic in n5GameMaster.arrayLevelGrahpic)
				{
					if (graphic.activeSelf)
					{
						graphic.SetActive(false);
					}
				}
				LsEventListener.Broadcast("EVENT_APPLY_FOOTHOLD_MATERIAL", n5GameMaster.arrayLevelFoothold[theme]);
				// isStatic is cleared while the graphic is moved to the origin and activated, then
				// set again.
				n5GameMaster.arrayLevelGrahpic[theme].isStatic = false;
				n5GameMaster.arrayLevelGrahpic[theme].transform.localPosition = Vector3.zero;
				n5GameMaster.arrayLevelGrahpic[theme].SetActive(true);
				n5GameMaster.arrayLevelGrahpic[theme].isStatic = true;
				current = new WaitForSeconds(1f);
				state = 2;
				return true;
			}
			case 2:
				state = -1;
				n5GameMaster.tileChangeBonus.SetActive(false);
				// currentTileSet is updated only after the swap, so a later run for the same theme
				// takes the early exit in step 0.
				n5GameMaster.currentTileSet = theme;
				current = null;
				state = 5;
				return true;
			case 3:
			{
				state = -1;
				foreach (GameObject graphic in n5GameMaster.arrayLevelGrahpic)
				{
					if (graphic.activeSelf)
					{
						graphic.SetActive(false);
					}
				}
				LsEventListener.Broadcast("EVENT_APPLY_FOOTHOLD_MATERIAL", n5GameMaster.arrayLevelFoothold[theme]);
				n5GameMaster.arrayLevelGrahpic[theme].isStatic = false;
				n5GameMaster.arrayLevelGrahpic[theme].transform.localPosition = Vector3.zero;
				n5GameMaster.arrayLevelGrahpic[theme].SetActive(true);
				n5GameMaster.arrayLevelGrahpic[theme].isStatic = true;
				TweenAlpha.Begin(n5GameMaster.imageTileChange.gameObject, 1f, 0f);
				current = new WaitForSeconds(1f);
				state = 4;
				return true;
			}
			case 4:
				state = -1;
				// The overlay is hidden only here. GotoGameRoutine waits on its active flag, so
				// this step releases that wait.
				n5GameMaster.imageTileChange.gameObject.SetActive(false);
				n5GameMaster.currentTileSet = theme;
				current = null;
				state = 5;
				return true;
			case 5:
				state = -1;
				return false;
			}
		}
		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			// An instance cannot restart; a new one is needed for each run.
			throw new NotSupportedException();
		}
		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}
	/// <summary>
	/// Sets up the scene once at launch. It places the player, hides the main camera and opens the
	/// startup popups. It then polls every frame until those popups close, and finally moves the
	/// owner to GOTO_IDLE.
	/// </summary>
	private sealed class InitRoutine : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;

		private object current;

		public N5GameMaster owner;

		/// <summary>
		/// Camera.main is cached in step 0 so the same camera is re-enabled when the popups close.
		/// </summary>
		private Camera mainCamera;
		[DebuggerHidden]
		public InitRoutine(int startState)
		{
			state = startState;
		}
		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}
		bool IEnumerator.MoveNext()
		{
			int entryState = state;
			N5GameMaster n5GameMaster = owner;
			switch (entryState)
			{
			default:
				return false;
			case 0:
			{
				state = -1;
				// The pooled "PLAYER" object must carry an N5UnitPlayer component, or the next
				// line leaves playerScript null.
				GameObject player = LsObjectPool.Static.Take("PLAYER");
				n5GameMaster.playerScript = player.GetComponent<N5UnitPlayer>();
				n5GameMaster.playerScript.transform.position = n5GameMaster.transformSpawnPlayer.position;
				player.SetActive(true);
				n5GameMaster.playerScript.PlaceCannon();
				n5GameMaster.playerScript.HideCannonDamageDigit(true);
				mainCamera = Camera.main;
				// The main camera stays disabled for as long as the startup popups are polling.
				mainCamera.enabled = false;
				n5GameMaster.topRoot.transform.localPosition = new Vector3(0f, N5Config.Static.startUIIdlePositionTop, 0f);
				n5GameMaster.bottomRoot.transform.localPosition = new Vector3(0f, N5Config.Static.startUIIdlePositionBottom, 0f);
				n5GameMaster.StartCoroutine("CoroutineAddGoldEffect");
				N5Data.Static.PopupEvent(n5GameMaster.rawImagePopup, n5GameMaster.eventPopupRoot);
				N5Data.Static.PopupNewArrive(n5GameMaster.rootArrivePopup, n5GameMaster.arrayArrivePopup);
				N5Data.Static.PopupApplink(n5GameMaster.imageApplinkPopup, n5GameMaster.rootApplinkPopup);
				break;
			}
			case 1:
				state = -1;
				break;
			case 2:
				state = -1;
				return false;
			}
			// Cases 0 and 1 both fall through to this check, which runs again every frame. Only
			// the arrive popups and the applink root hold the routine back. An open event popup on
			// its own does not.
			if (n5GameMaster.eventPopupRoot.activeSelf || n5GameMaster.rootArrivePopup.activeSelf || n5GameMaster.rootApplinkPopup.activeSelf)
			{
				bool allClosed = true;
				foreach (GameObject popup in n5GameMaster.arrayArrivePopup)
				{
					if (popup.activeSelf)
					{
						allClosed = false;
					}
				}
				// For example, the routine keeps waiting while any one element of arrayArrivePopup
				// is active, even after the applink root has closed.
				if (!allClosed || n5GameMaster.rootApplinkPopup.activeSelf)
				{
					current = null;
					state = 1;
					return true;
				}
				n5GameMaster.rootArrivePopup.SetActive(false);
			}
			mainCamera.enabled = true;
			// The arrive popup root is destroyed here, not just hidden.
			UnityEngine.Object.Destroy(n5GameMaster.rootArrivePopup);
			if (!N5Data.Static.GetConfig().isActiveAppLink)
			{
				LsAdHelper.Static.ShowBanner();
			}
			// GOTO_IDLE is queued first, then applied by NextState.
			n5GameMaster.SetNextState(State.GOTO_IDLE);
			n5GameMaster.NextState();
			current = null;
			state = 2;
			return true;
		}
		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}
		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}
	/// <summary>
	/// Shows the start screen and then idles one frame at a time while the owner stays in IDLE.
	/// When the state changes, it tidies the app link button and calls NextState.
	/// </summary>
	private sealed class IdleRoutine : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;

		private object current;

		public N5GameMaster owner;
		[DebuggerHidden]
		public IdleRoutine(int startState)
		{
			state = startState;
		}
		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}
		bool IEnumerator.MoveNext()
		{
			int entryState = state;
			N5GameMaster n5GameMaster = owner;
			switch (entryState)
			{
			case 0:
				state = -1;
				// The start root is not shown over an open result screen.
				if (!n5GameMaster.resultRoot.activeSelf)
				{
					n5GameMaster.startRoot.SetActive(true);
				}
				n5GameMaster.playerScript.transform.position = n5GameMaster.transformSpawnPlayer.position;
				// The app link button appears only when the config flag isActiveAppLink is set;
				// otherwise the step ends here.
				if (!N5Data.Static.GetConfig().isActiveAppLink)
				{
					break;
				}
				n5GameMaster.buttonAppLink.gameObject.SetActive(true);
				break;
			case 1:
				state = -1;
				break;
			default:
				return false;
			}
			if (n5GameMaster.m_State == State.IDLE)
			{
				// The continue button is re-enabled on every frame that finds it hidden, so it is
				// visible for the whole idle period.
				if (!n5GameMaster.buttonContinue.gameObject.activeSelf)
				{
					n5GameMaster.buttonContinue.gameObject.SetActive(true);
				}
				current = null;
				state = 1;
				return true;
			}
			n5GameMaster.buttonAppLink.gameObject.SetActive(false);
			// The app link button is parked at y = -690 once idle ends.
			n5GameMaster.buttonAppLink.transform.localPosition = new Vector3(0f, -690f, 0f);
			// NextState runs before the routine ends, so whatever state was queued while idle
			// takes effect here.
			n5GameMaster.NextState();
			return false;
		}
		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}
		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}
	/// <summary>
	/// Returns from play to the idle screen. It saves, resets the game, slides the UI to its idle
	/// positions, fades the gold background out, and lowers the orbit camera to the idle angle. It
	/// then hides the game root, frees unused memory and goes to IDLE.
	/// </summary>
	private sealed class GotoIdleRoutine : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;

		private object current;

		public N5GameMaster owner;

		private OrbitCamera orbitCamera;

		/// <summary>
		/// Angle the camera sweep stops at, set to startCameraIdleAngle in step 0.
		/// </summary>
		private float targetAngle;
		[DebuggerHidden]
		public GotoIdleRoutine(int startState)
		{
			state = startState;
		}
		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}
		bool IEnumerator.MoveNext()
		{
			int entryState = state;
			N5GameMaster n5GameMaster = owner;
			switch (entryState)
			{
			case 0:
			{
				state = -1;
				N5Application.Static.Save();
				n5GameMaster.buttonPause.gameObject.SetActive(false);
				n5GameMaster.buttonQuickChallengeRecall.gameObject.SetActive(false);
				n5GameMaster.Reset();
				n5GameMaster.tipShoot.SetActive(false);
				n5GameMaster.RefreshUIQuickMode();
				TweenPosition.Begin(n5GameMaster.topRoot, N5Config.Static.startUITransitionTime, new Vector3(0f, N5Config.Static.startUIIdlePositionTop, 0f));
				TweenPosition.Begin(n5GameMaster.bottomRoot, N5Config.Static.startUITransitionTime, new Vector3(0f, N5Config.Static.startUIIdlePositionBottom, 0f));
				foreach (Graphic graphic in n5GameMaster.imageGoldBG.GetComponentsInChildren<Graphic>())
				{
					// Each graphic under imageGoldBG fades from alpha 1 to 0 over the same time as
					// the UI slide.
					TweenAlpha.Begin(graphic.gameObject, N5Config.Static.startUITransitionTime, 0f).from = 1f;
				}
				orbitCamera = Camera.main.GetComponent<OrbitCamera>();
				targetAngle = N5Config.Static.startCameraIdleAngle;
				break;
			}
			case 1:
				state = -1;
				break;
			default:
				return false;
			}
			// The angle drops by startCameraAngleSpeed per second. The loop ends only once _y is
			// below the target, so the speed must be positive.
			orbitCamera._y -= Time.deltaTime * N5Config.Static.startCameraAngleSpeed;
			orbitCamera._distance = N5Config.Static.startCameraGameZoom - (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1f - (N5Config.Static.startCameraIdleAngle - orbitCamera._y) / (N5Config.Static.startCameraIdleAngle - N5Config.Static.startCameraGameAngle));
			// Distance is a linear blend set by the angle. For example, with idle angle 10, game
			// angle 40, idle zoom 20, game zoom 10 and _y = 25: (40 - 25) / (40 - 10) = 0.5, and
			// 20 + (10 - 20) × (1 - 0.5) = 15.
			orbitCamera._distance = N5Config.Static.startCameraIdleZoom + (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1f - (N5Config.Static.startCameraGameAngle - orbitCamera._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle));
			if (!(orbitCamera._y < targetAngle))
			{
				current = null;
				state = 1;
				return true;
			}
			// The last frame can overshoot the target, so the angle and distance are snapped to
			// the exact idle values.
			orbitCamera._y = targetAngle;
			orbitCamera._distance = N5Config.Static.startCameraIdleZoom;
			n5GameMaster.gameRoot.SetActive(false);
			n5GameMaster.textVersion.gameObject.SetActive(true);
			if (!N5Data.Static.GetConfig().isActiveAppLink)
			{
				LsAdHelper.Static.ShowBanner();
			}
			Resources.UnloadUnusedAssets();
			GC.Collect();
			n5GameMaster.playerScript.HideCannonDamageDigit(true);
			// The routine ends right after Goto, so it yields no further frames.
			n5GameMaster.Goto(State.IDLE);
			return false;
		}
		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}
		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}
	/// <summary>
	/// Starts a round. It shows the game UI, slides the UI to its game positions, resets the owner
	/// and starts the tile change. It raises the camera to the game angle, waits for the tile
	/// overlay to close, and then goes to READY.
	/// </summary>
	private sealed class GotoGameRoutine : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;

		private object current;

		public N5GameMaster owner;

		private OrbitCamera orbitCamera;

		private float targetAngle;
		[DebuggerHidden]
		public GotoGameRoutine(int startState)
		{
			state = startState;
		}
		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}
		bool IEnumerator.MoveNext()
		{
			int entryState = state;
			N5GameMaster n5GameMaster = owner;
			switch (entryState)
			{
			default:
				return false;
			case 0:
			{
				state = -1;
				LsAdHelper.Static.HideBanner();
				n5GameMaster.gameRoot.SetActive(true);
				n5GameMaster.textVersion.gameObject.SetActive(false);
				// The timeline text root is shown only in NORMAL mode; in every other mode the
				// remaining-time text is shown instead, starting empty.
				n5GameMaster.rootTimeLineText.SetActive(gameMode == GameMode.NORMAL);
				n5GameMaster.textTimeLineRemain.gameObject.SetActive(!n5GameMaster.rootTimeLineText.activeSelf);
				n5GameMaster.textTimeLineRemain.text = string.Empty;
				TweenPosition.Begin(n5GameMaster.topRoot, N5Config.Static.startUITransitionTime, new Vector3(0f, N5Config.Static.startUIGamePositionTop, 0f));
				TweenPosition.Begin(n5GameMaster.bottomRoot, N5Config.Static.startUITransitionTime, new Vector3(0f, N5Config.Static.startUIGamePositionBottom, 0f));
				foreach (Graphic graphic in n5GameMaster.imageGoldBG.GetComponentsInChildren<Graphic>())
				{
					TweenAlpha.Begin(graphic.gameObject, N5Config.Static.startUITransitionTime, 1f).from = 0f;
				}
				n5GameMaster.startRoot.SetActive(false);
				n5GameMaster.Reset();
				// The first enemy spawn happens here only once the tip has been completed.
				// Otherwise ReadyRoutine spawns after the shooting tip.
				if (N5Application.Static.IsDoneTip())
				{
					n5GameMaster.enemyForce.FirstSpawn();
				}
				n5GameMaster.listAddGold.Clear();
				// The tile change runs alongside the camera sweep, and both must finish before
				// READY.
				n5GameMaster.StartCoroutine("CoroutineChangeTile");
				orbitCamera = Camera.main.GetComponent<OrbitCamera>();
				targetAngle = N5Config.Static.startCameraGameAngle;
				break;
			}
			case 1:
				state = -1;
				break;
			case 2:
				state = -1;
				break;
			}
			// When resuming at step 2, the camera has already reached the game angle, so the sweep
			// is skipped.
			if (entryState != 2)
			{
				orbitCamera._y += Time.deltaTime * N5Config.Static.startCameraAngleSpeed;
				orbitCamera._distance = N5Config.Static.startCameraIdleZoom + (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1f - (N5Config.Static.startCameraGameAngle - orbitCamera._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle));
				// The camera keeps rising each frame until _y reaches or passes the game angle.
				// With idle angle 10, game angle 40 and _y = 25, the distance is halfway between
				// the two zooms.
				if (!(orbitCamera._y >= targetAngle))
				{
					current = null;
					state = 1;
					return true;
				}
				orbitCamera._y = targetAngle;
				orbitCamera._distance = N5Config.Static.startCameraGameZoom;
			}
			// This waits only for the normal overlay. The bonus path of ChangeTileRoutine never
			// activates imageTileChange, so it does not hold this wait.
			if (n5GameMaster.imageTileChange.gameObject.activeSelf)
			{
				current = null;
				state = 2;
				return true;
			}
			// playTime counts round starts; it is incremented once per pass through here.
			N5Application.Static.saveData.playTime++;
			n5GameMaster.playerScript.HideCannonDamageDigit(false);
			n5GameMaster.Goto(State.READY);
			return false;
		}
		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}
		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}
	/// <summary>
	/// Runs the countdown into play. It waits 0.5 s, queues ON_GAME and starts the player. A
	/// first-time player gets the shooting tip followed by a fresh enemy spawn. The start image
	/// then pops in, and after 1 s the queued state is applied.
	/// </summary>
	private sealed class ReadyRoutine : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;

		private object current;

		public N5GameMaster owner;
		[DebuggerHidden]
		public ReadyRoutine(int startState)
		{
			state = startState;
		}
		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}
		bool IEnumerator.MoveNext()
		{
			int entryState = state;
			N5GameMaster n5GameMaster = owner;
			switch (entryState)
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
				// ON_GAME is queued here, but NextState is only called in step 4, at least 1.5 s
				// later.
				n5GameMaster.SetNextState(State.ON_GAME);
				n5GameMaster.playerScript.StartGame();
				if (!N5Application.Static.IsDoneTip())
				{
					// Yielding the Coroutine returned by StartCoroutine makes Unity resume this
					// routine only after CoroutineTipShoot has finished.
					current = n5GameMaster.StartCoroutine("CoroutineTipShoot");
					state = 2;
					return true;
				}
				break;
			case 2:
				state = -1;
				// The enemy force is reset after the tip and spawned 0.5 s later. This covers the
				// spawn GotoGameRoutine skipped because the tip was not yet done.
				n5GameMaster.enemyForce.Reset();
				current = new WaitForSeconds(0.5f);
				state = 3;
				return true;
			case 3:
				state = -1;
				n5GameMaster.enemyForce.FirstSpawn();
				break;
			case 4:
				state = -1;
				LsAdHelper.Static.HideBanner();
				n5GameMaster.imageGameStart.GetComponent<LsUIFadein>().FadeoutDeactive();
				n5GameMaster.NextState();
				return false;
			}
			// Both paths from step 1 and step 3 arrive here. The start image scales up from 10% of
			// its size over 0.5 s with an elastic ease.
			n5GameMaster.imageGameStart.gameObject.SetActive(true);
			Hashtable hash = LsUtiliTween.AddHash_scale(null, n5GameMaster.imageGameStart.transform.localScale * 0.1f);
			hash = LsUtiliTween.AddHash_time(hash, 0.5f);
			hash = LsUtiliTween.AddHash_easetype(hash, iTween.EaseType.easeOutElastic);
			iTween.ScaleFrom(n5GameMaster.imageGameStart.gameObject, hash);
			current = new WaitForSeconds(1f);
			state = 4;
			return true;
		}
		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}
		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}
	/// <summary>
	/// Handles a cleared wave in four phases that run in order. First it waits for the field to
	/// settle and shows the clear screen with record, reward and popup bookkeeping. Next it lowers
	/// the camera to the idle angle and waits while the owner stays in BREAK. Then it starts the
	/// tile change and raises the camera back, and finally it resets the line counters and resumes
	/// ON_GAME.
	/// </summary>
	private sealed class BreakRoutine : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;

		private object current;

		public N5GameMaster owner;

		private OrbitCamera orbitCamera;

		private float targetAngle;
		[DebuggerHidden]
		public BreakRoutine(int startState)
		{
			state = startState;
		}
		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}
		bool IEnumerator.MoveNext()
		{
			int entryState = state;
			N5GameMaster n5GameMaster = owner;
			switch (entryState)
			{
			default:
				return false;
			case 0:
				state = -1;
				UnityEngine.Debug.Log("devlog--N5GameMaster--BREAK_STATE游戏成功");
				MyAdvertisementManager.OnShowNativeAds(5);
				break;
			case 1:
				state = -1;
				break;
			case 2:
				state = -1;
				break;
			case 3:
				state = -1;
				break;
			case 4:
				state = -1;
				break;
			case 5:
			{
				state = -1;
				LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);
				n5GameMaster.enemyForce.SetNextState(N5EnemyForce.State.SPAWN);
				n5GameMaster.playerScript.SetNextState(N5UnitPlayer.State.IDLE);
				n5GameMaster.SetNextState(State.ON_GAME);
				n5GameMaster.NextState();
				return false;
			}
			}
			// The entryState thresholds make a resumed step skip the phases that have already
			// finished. Step 1 repeats the settle check, step 2 the lowering sweep, step 3 the
			// BREAK wait and step 4 the rising sweep.
			if (entryState <= 1)
			{
				// The clear screen waits until the player is idle and IsThereAddUnitInField
				// returns false, checking once per frame.
				if (n5GameMaster.playerScript.GetState() != N5UnitPlayer.State.IDLE || n5GameMaster.playerScript.IsThereAddUnitInField())
				{
					current = null;
					state = 1;
					return true;
				}
				LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);
				LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.STAGE_CLEAR);
				n5GameMaster.StopCoroutine("CoroutineCheckSkillButton");
				n5GameMaster.StopCoroutine("CoroutineKnaightManageButton");
				N5Inven.Static.waveRecent = n5GameMaster.currentWave;
				N5Application.Static.SaveGameRecent();
				n5GameMaster.tipShoot.SetActive(false);
				// When the final wave has not been reached, the wave shown is one less than
				// currentWave. For example, currentWave 8 shows 7, while a final wave of 8 shows
				// 8.
				int showWave = (!n5GameMaster.haveReachedFinalWave) ? (n5GameMaster.currentWave - 1) : n5GameMaster.currentWave;
				n5GameMaster.imageClearNewRecord.gameObject.SetActive(false);
				n5GameMaster.imageClearShareIconGoogle.gameObject.SetActive(false);
				n5GameMaster.imageClearShareIconApple.gameObject.SetActive(false);
				n5GameMaster.buttonClearNext.gameObject.SetActive(true);
				n5GameMaster.buttonClearOK.gameObject.SetActive(false);
				n5GameMaster.textClearMessage.gameObject.SetActive(true);
				n5GameMaster.textClearFailMessage.gameObject.SetActive(false);
				n5GameMaster.textClearStageNo.text = showWave.ToString();
				// The best score is showWave when that exceeds the saved maxWave, otherwise
				// maxWave, and "1" when maxWave is 0. For example, showWave 0 with maxWave 0 shows
				// "1".
				n5GameMaster.textClearBestScore.text = ((showWave <= N5Application.Static.saveData.maxWave) ? ((N5Application.Static.saveData.maxWave != 0) ? N5Application.Static.saveData.maxWave.ToString() : "1") : showWave.ToString());
				n5GameMaster.clearRoot.SetActive(true);
				n5GameMaster.buttonClearWatchAd.interactable = true;
				// Tips are shown in order until tipClearCount reaches Length - 2, then one is
				// picked at random. For example, with 6 tips, indices 0 to 3 appear in turn, then
				// a random one of 0 to 3, since Range's int upper bound is exclusive. The last two
				// are never chosen here.
				if (n5GameMaster.tipClearCount < n5GameMaster.arrayTipOnClear.Length - 2)
				{
					int tipIndex = n5GameMaster.tipClearCount++;
					UnityEngine.Debug.Log("devlog--显示对象的下标：" + n5GameMaster.tipClearCount);
					n5GameMaster.arrayTipOnClear[tipIndex].gameObject.SetActive(true);
				}
				else
				{
					int random = UnityEngine.Random.Range(0, n5GameMaster.arrayTipOnClear.Length - 2);
					UnityEngine.Debug.Log("devlog--随机的下标是：" + random);
					n5GameMaster.arrayTipOnClear[random].gameObject.SetActive(true);
				}
				// A new record also counts whenever the saved maxWave is 0, and the new value is
				// saved at once.
				if (showWave > N5Application.Static.saveData.maxWave || N5Application.Static.saveData.maxWave == 0)
				{
					n5GameMaster.newRecord = true;
					LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.NEW_RECORD);
					n5GameMaster.imageClearNewRecord.gameObject.SetActive(true);
					N5Application.Static.saveData.maxWave = showWave;
					N5Application.Static.Save();
				}
				// After the update above, maxWave equals showWave on a new record, so the score is
				// reported for a new record or a tie. LsGPGS is skipped when its static instance
				// is null.
				if (showWave >= N5Application.Static.saveData.maxWave || N5Application.Static.saveData.maxWave == 0)
				{
					int maxWave = N5Application.Static.saveData.maxWave;
					if (LsGPGS.Static)
					{
						LsGPGS.Static.ReportScore(maxWave);
						LsGPGS.Static.ReportAchievementStage(maxWave);
					}
					Analytics.CustomEvent("wave_check", new Dictionary<string, object>
					{
						{
							"wave",
							maxWave
						}
					});
				}
				GameSaveData saveData = N5Application.Static.saveData;
				saveData.clearWaveTimes++;
				// The review coroutine has priority. When it starts, prevReviewPopup takes the
				// current count, so the next review needs another gotoReviewWaveTime clears.
				if (saveData.doneReview == 0 && saveData.clearWaveTimes - saveData.prevReviewPopup >= N5Config.Static.gotoReviewWaveTime)
				{
					n5GameMaster.StartCoroutine("CoroutineReview");
					N5Application.Static.saveData.prevReviewPopup = N5Application.Static.saveData.clearWaveTimes;
				}
				else if (saveData.prevSharePopup < 1 && saveData.clearWaveTimes - saveData.prevSharePopup >= N5Config.Static.gotoShareWaveTime)
				{
					UnityEngine.Debug.Log("devlog--显示分享页面--shareRoot");
					N5Application.Static.saveData.prevSharePopup = N5Application.Static.saveData.clearWaveTimes;
				}
				int waveReward = N5Data.Static.GetWaveReward(showWave);
				n5GameMaster.textClearReward.text = waveReward.ToString();
				n5GameMaster.StartCoroutine("CoruotineEffectAddGem", waveReward);
				// The gem reward is added to the inventory and saved here, separately from the
				// animated effect started above.
				N5Inven.Static.haveGem += waveReward;
				N5Application.Static.Save();
				n5GameMaster.imageClearShareIconGoogle.gameObject.SetActive(true);
				orbitCamera = Camera.main.GetComponent<OrbitCamera>();
				targetAngle = N5Config.Static.startCameraIdleAngle;
			}
			if (entryState <= 2)
			{
				orbitCamera._y -= Time.deltaTime * N5Config.Static.startCameraAngleSpeed;
				orbitCamera._distance = N5Config.Static.startCameraGameZoom - (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1f - (N5Config.Static.startCameraIdleAngle - orbitCamera._y) / (N5Config.Static.startCameraIdleAngle - N5Config.Static.startCameraGameAngle));
				orbitCamera._distance = N5Config.Static.startCameraIdleZoom + (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1f - (N5Config.Static.startCameraGameAngle - orbitCamera._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle));
				if (!(orbitCamera._y < targetAngle))
				{
					current = null;
					state = 2;
					return true;
				}
				orbitCamera._y = targetAngle;
				orbitCamera._distance = N5Config.Static.startCameraIdleZoom;
			}
			if (entryState <= 3)
			{
				// This waits, one frame at a time, until m_State leaves BREAK.
				if (n5GameMaster.m_State == State.BREAK)
				{
					current = null;
					state = 3;
					return true;
				}
				n5GameMaster.StartCoroutine("CoroutineChangeTile");
				targetAngle = N5Config.Static.startCameraGameAngle;
			}
			// The camera rises back to the game angle using the same blend as GotoGameRoutine.
			orbitCamera._y += Time.deltaTime * N5Config.Static.startCameraAngleSpeed;
			orbitCamera._distance = N5Config.Static.startCameraIdleZoom + (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1f - (N5Config.Static.startCameraGameAngle - orbitCamera._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle));
			if (!(orbitCamera._y >= targetAngle))
			{
				current = null;
				state = 4;
				return true;
			}
			orbitCamera._y = targetAngle;
			orbitCamera._distance = N5Config.Static.startCameraGameZoom;
			// The line counters restart at 1 for the next wave, and the end label shows the length
			// of currentWave.
			n5GameMaster.currentLine = 1;
			n5GameMaster.textLine.text = n5GameMaster.currentLine.ToString();
			n5GameMaster.textWaveLineCurrent.text = n5GameMaster.currentLine.ToString();
			n5GameMaster.textWaveLineEnd.text = N5Data.Static.GetWaveLength(n5GameMaster.currentWave).ToString();
			n5GameMaster.textWave.text = n5GameMaster.currentWave.ToString();
			foreach (Image image in n5GameMaster.arrayTipOnClear)
			{
				image.gameObject.SetActive(false);
			}
			Resources.UnloadUnusedAssets();
			GC.Collect();
			current = new WaitForSeconds(0.5f);
			state = 5;
			return true;
		}
		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}
		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}
	/// <summary>
	/// A shorter break for quick mode. It waits for the field to settle, stops the skill and knight
	/// button coroutines, starts the tile change and updates the stage text. It has no clear screen
	/// or camera sweep. After 0.5 s it queues SPAWN for the enemy force, IDLE for the player and
	/// ON_GAME for the owner.
	/// </summary>
	private sealed class QuickBreakRoutine : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;

		private object current;

		public N5GameMaster owner;
		[DebuggerHidden]
		public QuickBreakRoutine(int startState)
		{
			state = startState;
		}
		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}
		bool IEnumerator.MoveNext()
		{
			int entryState = state;
			N5GameMaster n5GameMaster = owner;
			switch (entryState)
			{
			default:
				return false;
			case 0:
				state = -1;
				break;
			case 1:
				state = -1;
				break;
			case 2:
				state = -1;
				n5GameMaster.enemyForce.SetNextState(N5EnemyForce.State.SPAWN);
				n5GameMaster.playerScript.SetNextState(N5UnitPlayer.State.IDLE);
				n5GameMaster.SetNextState(State.ON_GAME);
				n5GameMaster.NextState();
				return false;
			}
			// Steps 0 and 1 both come here. The routine yields one frame at a time until the
			// player is IDLE and IsThereAddUnitInField returns false.
			if (n5GameMaster.playerScript.GetState() != N5UnitPlayer.State.IDLE || n5GameMaster.playerScript.IsThereAddUnitInField())
			{
				current = null;
				state = 1;
				return true;
			}
			n5GameMaster.StopCoroutine("CoroutineCheckSkillButton");
			n5GameMaster.StopCoroutine("CoroutineKnaightManageButton");
			n5GameMaster.StartCoroutine("CoroutineChangeTile");
			n5GameMaster.textStageQMode.text = n5GameMaster.currentStage.ToString();
			Resources.UnloadUnusedAssets();
			GC.Collect();
			current = new WaitForSeconds(0.5f);
			state = 2;
			return true;
		}
		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}
		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}
}

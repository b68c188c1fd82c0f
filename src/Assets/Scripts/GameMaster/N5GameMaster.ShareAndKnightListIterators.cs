/*
 * Coroutine enumerators for N5GameMaster, each driven one MoveNext per step by Unity's
 * StartCoroutine. Each keeps an integer state and puts what Unity should wait on into current:
 * null for one frame, WaitForEndOfFrame, or a Coroutine started by name on the owner. Returning
 * true means resume later and false means finished. Every step first sets state to -1, so a call
 * after the last step falls to a default or an exit and returns false. Flows that need the owner
 * read its fields, so the public owner field must be set before the first MoveNext.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Debug = UnityEngine.Debug;

public partial class N5GameMaster : LsState<N5GameMaster.State>
{
	private sealed partial class EmptyIterator : IEnumerator<object>, IEnumerator, IDisposable
	{
		/// <summary>
		/// Never assigned, so both Current getters return null.
		/// </summary>
		private object current;
		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return this.current;
			}
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		// it ends at once
		bool IEnumerator.MoveNext()
		{
			return false;
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return this.current;
			}
		}

		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			// Restarting isn't supported; running the sequence again needs a new instance built
			// with initial state 0.
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Yields one null frame, then on the next step switches the UI back to the start screen and
	/// requests BGM_1.
	/// </summary>
	private sealed class GotoMainMenuIterator : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;
		public N5GameMaster owner;
		[DebuggerHidden]
		public GotoMainMenuIterator(int initialState)
		{
			this.state = initialState;
		}

		private bool MoveNext()
		{
			N5GameMaster master = this.owner;
			switch (this.state)
			{
			case 0:
				this.state = -1;
				this.current = null;
				this.state = 1;
				return true;
			case 1:
				this.state = -1;
				// The idle event is broadcast before the result and smoke roots are hidden and the
				// start root is shown.
				LsEventListener.Broadcast("EVENT_GOTO_IDLE", new object[0]);
				master.resultRoot.SetActive(false);
				master.objectSmokeRoot.SetActive(false);
				master.startRoot.SetActive(true);
				LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", new object[] { SOUND_BGM.BGM_1 });
				return false;
			}
			return false;
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			return this.MoveNext();
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return this.current;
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
				return this.current;
			}
		}
	}

	/// <summary>
	/// Waits for the end of the frame, then writes the full screen as a PNG to savePath.
	/// </summary>
	private sealed class CaptureIterator : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;
		/// <summary>
		/// Must be set before the second MoveNext; File.WriteAllBytes replaces any existing file at
		/// this path.
		/// </summary>
		public string savePath;
		[DebuggerHidden]
		public CaptureIterator(int initialState)
		{
			this.state = initialState;
		}

		private bool MoveNext()
		{
			switch (this.state)
			{
			case 0:
				this.state = -1;
				// ReadPixels needs the frame's rendering to be finished, which is why the capture
				// runs only after WaitForEndOfFrame.
				this.current = new WaitForEndOfFrame();
				this.state = 1;
				return true;
			case 1:
				this.state = -1;
				// Screen-sized RGB24 texture with mipmaps enabled; ReadPixels below copies the
				// whole screen into it at offset 0,0.
				Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
				texture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0, true);
				texture.Apply();
				byte[] bytes = texture.EncodeToPNG();
				// Only the encoded bytes are needed from here on, so the screen-sized texture is
				// destroyed before the file is written instead of being kept per capture.
				Texture2D.Destroy(texture);
				// An IO exception here propagates out of MoveNext and ends the coroutine.
				File.WriteAllBytes(this.savePath, bytes);
				return false;
			}
			return false;
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			return this.MoveNext();
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return this.current;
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
				return this.current;
			}
		}
	}

	/// <summary>
	/// Waits for storage permission, captures the screen to a PNG on external storage, then opens
	/// an Android share chooser with that image and a text.
	/// </summary>
	private sealed class ScreenshotSocialIterator : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;
		public N5GameMaster owner;
		private string shareText;
		private string imagePath;
		[DebuggerHidden]
		public ScreenshotSocialIterator(int initialState)
		{
			this.state = initialState;
		}

		private bool MoveNext()
		{
			N5GameMaster master = this.owner;
			switch (this.state)
			{
			default:
				return false;
			// Clears both permission flags and asks the owner to check permission; the permission
			// check after the switch decides the next state.
			case 0:
				this.state = -1;
				this.shareText = "https://www.facebook.com/PelvovelMBH";
				master.permissionGranted = false;
				master.permissionDenied = false;
				master.CheckStoragePermission();
				break;
			// Resume point while permission is still pending; it only re-runs the check after the
			// switch.
			case 1:
				this.state = -1;
				break;
			case 2:
			// Each of these states yields one null frame and moves to the next. Counting the yield
			// that enters state 2, five frames pass between permission being granted and the path
			// lookup in state 6.
			case 3:
			case 4:
			case 5:
				this.current = null;
				this.state++;
				return true;
			case 6:
				this.state = -1;
				string externalPath;
				using (AndroidJavaClass environment = new AndroidJavaClass("android.os.Environment"))
				{
					using (AndroidJavaObject directory = environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
					{
						externalPath = directory.Call<string>("toString");
					}
				}
				// A path shorter than five characters ends the coroutine without capturing or
				// sharing.
				if (externalPath.Length < 5)
				{
					return false;
				}
				N5Data.Static.GetString(10060);
				// The file name is fixed, so each share overwrites the previous image.
				this.imagePath = Path.Combine(externalPath, "share_image.png");
				this.current = null;
				this.state = 7;
				return true;
			case 7:
				this.state = -1;
				// Waits until the coroutine started by name with imagePath as its argument has
				// finished.
				this.current = master.StartCoroutine("CoroutineCapture", this.imagePath);
				this.state = 8;
				return true;
			case 8:
				// Gives one extra frame after the capture before the intent is built.
				this.state = -1;
				this.current = null;
				this.state = 9;
				return true;
			case 9:
				this.state = -1;
				AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
				AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", new object[0]);
				intent.Call<AndroidJavaObject>("setAction", new object[] { intentClass.GetStatic<string>("ACTION_SEND") });
				intent.Call<AndroidJavaObject>("setType", new object[] { "image/*" });
				intent.Call<AndroidJavaObject>("putExtra", new object[] { intentClass.GetStatic<string>("EXTRA_SUBJECT"), string.Empty });
				intent.Call<AndroidJavaObject>("putExtra", new object[] { intentClass.GetStatic<string>("EXTRA_TEXT"), this.shareText });
				AndroidJavaClass fileProvider = new AndroidJavaClass("android.support.v4.content.FileProvider");
				AndroidJavaObject file = new AndroidJavaObject("java.io.File", new object[] { this.imagePath });
				AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaObject authority = new AndroidJavaObject("java.lang.String", new object[] { "com.pelvovel.p007.fileprovider" });
				AndroidJavaObject uri = fileProvider.CallStatic<AndroidJavaObject>("getUriForFile", new object[] { activity, authority, file });
				// EXTRA_STREAM is attached only when the file exists. If it doesn't, the chooser
				// still opens with the text and an empty subject.
				bool exists = file.Call<bool>("exists", new object[0]);
				Debug.Log("File exist : " + exists.ToString());
				if (exists)
				{
					intent.Call<AndroidJavaObject>("putExtra", new object[] { intentClass.GetStatic<string>("EXTRA_STREAM"), uri });
				}
				// createChooser is a static Intent method, called here through the intent
				// instance.
				AndroidJavaObject chooser = intent.CallStatic<AndroidJavaObject>("createChooser", new object[] { intent, "Share Game" });
				activity.Call("startActivity", new object[] { chooser });
				this.current = null;
				this.state = 10;
				return true;
			// The final step after the chooser frame; it only ends the coroutine.
			case 10:
				this.state = -1;
				return false;
			}

			// Denied ends the coroutine. If neither flag is set, it yields and re-checks each
			// frame through state 1. Granted goes on to the frame waits at state 2.
			if (!master.permissionGranted)
			{
				if (master.permissionDenied)
				{
					return false;
				}
				this.current = null;
				this.state = 1;
				return true;
			}
			this.current = null;
			this.state = 2;
			return true;
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			return this.MoveNext();
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return this.current;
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
				return this.current;
			}
		}
	}

	/// <summary>
	/// Measures with realtimeSinceStartup, so the one-second wait still elapses while
	/// Time.timeScale is 0.
	/// </summary>
	private sealed class WaitRealtimeOneSecondIterator : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;
		private float startTime;
		[DebuggerHidden]
		public WaitRealtimeOneSecondIterator(int initialState)
		{
			this.state = initialState;
		}

		private bool MoveNext()
		{
			switch (this.state)
			{
			case 0:
				this.state = -1;
				this.startTime = Time.realtimeSinceStartup;
				break;
			case 1:
				this.state = -1;
				break;
			default:
				return false;
			}
			// Example: started at 10.0, a check at 10.4 yields again; at 11.0 the difference is
			// 1.0, not below 1, so it ends.
			if (Time.realtimeSinceStartup - this.startTime < 1f)
			{
				this.current = null;
				this.state = 1;
				return true;
			}
			return false;
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			return this.MoveNext();
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return this.current;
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
				return this.current;
			}
		}
	}

	/// <summary>
	/// Opens knight management. It pauses time, counts owned and reserve knights per table ID into
	/// the owner's collections, and waits on the knight or cannon display coroutine. It then
	/// re-enables the UI.
	/// </summary>
	private sealed class ShowKnightIterator : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;

		private object current;

		public N5GameMaster owner;

		/// <summary>
		/// Must be non-null before the first MoveNext; every entry counts as one owned knight of
		/// its tableID.
		/// </summary>
		public List<N5Inven.Unit> listInven;

		[DebuggerHidden]
		public ShowKnightIterator(int initialState)
		{
			this.state = initialState;
		}

		private bool MoveNext()
		{
			N5GameMaster master = this.owner;
			switch (this.state)
			{
			default:
				return false;
			case 0:
				this.state = -1;
				// ESC and the three display toggles stay locked until the cleanup after the
				// display coroutine ends.
				N5SceneManager.Static.protectESC = true;
				master.toggleKnightDisplayNormal.interactable = false;
				master.toggleKnightDisplaySpecial.interactable = false;
				master.toggleKnightDisplayCannon.interactable = false;
				master.onArrangeKnightItem = true;
				// The current time scale is stored on the owner before the game is paused.
				master.timeScaleOldKnightManage = Time.timeScale;
				Time.timeScale = 0f;
				N5GameMaster.SetDigitWithScaling(N5Inven.Static.haveGold, master.textKnightManageGoldHave);
				N5GameMaster.SetDigitWithScaling(N5Inven.Static.haveGem, master.textKnightManageGemHave);
				N5GameMaster.SetDigitWithScaling(N5Config.Static.knightGCCost, master.textGCKnightCost);
				// All five collections are cleared first, so the counts start at zero each time
				// this runs instead of adding to the last run.
				master.listKnightHaveID.Clear();
				master.dicKnightHaveID.Clear();
				master.dicKnightHaveIDReserve.Clear();
				master.dicListItemKnight.Clear();
				master.listListItemCannonball.Clear();
				// NORMAL and SPECIAL show the knight view and any other display shows the
				// cannonball view; delete is enabled only for NORMAL.
				bool isKnightView = master.knightDisplay == N5GameMaster.KnightDisplay.NORMAL || master.knightDisplay == N5GameMaster.KnightDisplay.SPECIAL;
				master.buttonKnightManageDelete.interactable = master.knightDisplay == N5GameMaster.KnightDisplay.NORMAL;
				master.rootCannonballView.SetActive(!isKnightView);
				master.rootKnightView.SetActive(isKnightView);
				// Stopping by name ends any display coroutine started earlier through the string
				// overload before a new one starts.
				master.StopCoroutine("CoroutineKnightDisplay");
				master.StopCoroutine("CoroutineCannonDisplay");
				master.RefreshKnightManagePowerSection();
				// Whenever either loop adds an ID, it adds it to both dictionaries with 0.
				// Example: inventory [A, A, B] and reserve [B, C] give have {A:2, B:1, C:0},
				// reserve {A:0, B:1, C:1} and list [A, B, C] before sorting.
				foreach (N5Inven.Unit unit in this.listInven)
				{
					int count = 0;
					if (master.dicKnightHaveID.ContainsKey(unit.tableID))
					{
						count = master.dicKnightHaveID[unit.tableID];
					}
					else
					{
						master.dicKnightHaveID.Add(unit.tableID, 0);
						master.dicKnightHaveIDReserve.Add(unit.tableID, 0);
					}
					count++;
					master.dicKnightHaveID[unit.tableID] = count;
					// List.Contains is a linear search; it keeps each ID in the list once.
					if (!master.listKnightHaveID.Contains(unit.tableID))
					{
						master.listKnightHaveID.Add(unit.tableID);
					}
				}
				foreach (N5Inven.Unit reserveUnit in N5Inven.Static.GetUnitListReserve())
				{
					int reserveCount = 0;
					if (master.dicKnightHaveIDReserve.ContainsKey(reserveUnit.tableID))
					{
						reserveCount = master.dicKnightHaveIDReserve[reserveUnit.tableID];
					}
					else
					{
						master.dicKnightHaveIDReserve.Add(reserveUnit.tableID, 0);
						master.dicKnightHaveID.Add(reserveUnit.tableID, 0);
					}
					reserveCount++;
					master.dicKnightHaveIDReserve[reserveUnit.tableID] = reserveCount;
					if (!master.listKnightHaveID.Contains(reserveUnit.tableID))
					{
						master.listKnightHaveID.Add(reserveUnit.tableID);
					}
				}
				master.listKnightHaveID.Sort(N5GameMaster.CompareKnightID);
				// Waits on the chosen display coroutine. States 1 and 2 only resume into the
				// cleanup below.
				if (isKnightView)
				{
					this.current = master.StartCoroutine("CoroutineKnightDisplay");
					this.state = 1;
					return true;
				}
				this.current = master.StartCoroutine("CoroutineCannonDisplay");
				this.state = 2;
				return true;
			case 1:
			case 2:
				this.state = -1;
				break;
			}

			// Cleanup runs once the display coroutine has finished. It releases ESC and the
			// toggles and clears the new-knight IDs.
			master.onArrangeKnightItem = false;
			master.listNewKnightId.Clear();
			N5SceneManager.Static.protectESC = false;
			master.toggleKnightDisplayNormal.interactable = true;
			master.toggleKnightDisplaySpecial.interactable = true;
			master.toggleKnightDisplayCannon.interactable = true;
			// While the upgrade tip is showing, it picks an ID through
			// GetKnightLevelZeroForTutorial and starts the slot coroutine with it.
			if (master.tipKnightUpgrade.activeSelf)
			{
				master.kinghtGetRecentID = master.GetKnightLevelZeroForTutorial();
				master.StartCoroutine("CoroutineSetRecentGCKnightSlot", master.kinghtGetRecentID);
			}
			return false;
		}
		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			return this.MoveNext();
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return this.current;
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
				return this.current;
			}
		}
	}

	/// <summary>
	/// Resets the cannon slot images and animates each owned cannon's slot in turn. It can then
	/// show a purchase guide, and finally waits on the cannonball display for the selected cannon
	/// before refreshing damage.
	/// </summary>
	private sealed class CannonDisplayIterator : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;
		public N5GameMaster owner;
		private List<N5Inven.Cannon> cannonList;
		private N5Inven.Cannon selectedCannon;
		private GameSaveData saveData;
		private List<N5Inven.Cannon>.Enumerator cannonEnumerator;
		private float waitStart;
		[DebuggerHidden]
		public CannonDisplayIterator(int initialState)
		{
			this.state = initialState;
		}

		private bool MoveNext()
		{
			// Any exception disposes the list enumerator through Dispose before it is rethrown.
			try
			{
				N5GameMaster master = this.owner;
				bool resumeWait = false;
				bool guideShown = false;
				switch (this.state)
				{
				case 0:
					this.state = -1;
					Debug.Log("dev--N5GameMaster--CoroutineCannonDisplay");
					MyAdvertisementManager.OnShowNativeAds(2);
					for (int i = 0; i < master.arrayImageCannonSlot.Length; i++)
					{
						master.arrayImageCannonSlot[i].sprite = master.spriteCannonEmpty;
						master.arrayImageCannonSlot[i].SetNativeSize();
					}
					// If princessLevel is below cannonActiveLevel, the slot buttons are disabled,
					// the message is shown and the coroutine ends before any cannon is read.
					bool cannonActive = N5Inven.Static.princessLevel >= N5Config.Static.cannonActiveLevel;
					foreach (Button button in master.arrayButtonCannonSlot)
					{
						button.interactable = cannonActive;
					}
					master.textCannonNonActiveMessage.gameObject.SetActive(!cannonActive);
					if (!cannonActive)
					{
						return false;
					}
					this.cannonList = N5Inven.Static.GetCannonList();
					this.cannonList.Sort(N5GameMaster.CompareCannon);
					this.cannonEnumerator = this.cannonList.GetEnumerator();
					// -3 marks being inside the cannon loop; Dispose relies on it to release the
					// enumerator.
					this.state = -3;
					break;
				case 1:
					this.state = -3;
					resumeWait = true;
					break;
				case 2:
					this.state = -1;
					this.saveData.guideKnightManageCannonPurchase++;
					master.rootGuideCannonPurchase.SetActive(true);
					N5Application.Static.Save();
					guideShown = true;
					break;
				case 3:
					this.state = -1;
					master.RefreshCannonDamage();
					return false;
				default:
					return false;
				}

				if (!guideShown)
				{
					// For each cannon in sorted order, its slot image becomes the occupied sprite
					// and bounces in from 1.5 times its scale. At least 0.1 s of real time passes,
					// yielding through state 1, before the next cannon; three cannons take about
					// 0.3 s.
					while (true)
					{
						if (!resumeWait)
						{
							if (!this.cannonEnumerator.MoveNext())
							{
								break;
							}
							N5Inven.Cannon cannon = this.cannonEnumerator.Current;
							// cannonSlot is used as an index into arrayImageCannonSlot, so it must
							// be within that array.
							Image slotImage = master.arrayImageCannonSlot[cannon.cannonSlot];
							slotImage.sprite = master.spriteCannonOccufied;
							slotImage.SetNativeSize();
							Vector3 scale = slotImage.transform.localScale;
							TweenScale tween = TweenScale.Begin(slotImage.gameObject, 0.2f, scale);
							tween.from = scale * 1.5f;
							tween.style = UITweener.Style.Once;
							tween.method = UITweener.Method.BounceIn;
							this.waitStart = Time.realtimeSinceStartup;
						}
						resumeWait = false;
						if (Time.realtimeSinceStartup - this.waitStart < 0.1f)
						{
							this.current = null;
							this.state = 1;
							return true;
						}
					}
					this.DisposeCannonEnumerator();
					this.cannonEnumerator = default(List<N5Inven.Cannon>.Enumerator);
					// Prefers the cannon in the most recently selected slot; otherwise it takes
					// the lowest slot index that has a cannon.
					this.selectedCannon = N5Inven.Static.GetCannonFromSlot(master.cannonRecentSelected);
					if (this.selectedCannon == null)
					{
						for (int slot = 0; slot < master.arrayImageCannonSlot.Length; slot++)
						{
							this.selectedCannon = N5Inven.Static.GetCannonFromSlot(slot);
							if (this.selectedCannon != null)
							{
								break;
							}
						}
					}
					this.saveData = N5Application.Static.saveData;
					// The purchase guide appears only when there are no cannons and the guide
					// isn't already showing. Its own count must also be below its limit, and the
					// cannon guide count must have reached its limit. It then yields a frame, and
					// state 2 increments the count, shows the guide and saves.
					if (this.cannonList.Count < 1 && !master.rootGuideCannonPurchase.activeSelf && this.saveData.guideKnightManageCannonPurchase < N5Config.Static.displayCannonPurchaseGuideCount && this.saveData.guideKnightManageCannon >= N5Config.Static.displayCannonGuideCount)
					{
						this.current = null;
						this.state = 2;
						return true;
					}
				}

				// RefreshCannonDamage in state 3 runs only after the cannonball display coroutine.
				// A null selection ends without it.
				if (this.selectedCannon != null)
				{
					master.cannonRecentSelected = this.selectedCannon.cannonSlot;
					master.StopCoroutine("CoroutineDisplayCannonball");
					this.current = master.StartCoroutine("CoroutineDisplayCannonball", this.selectedCannon);
					this.state = 3;
					return true;
				}
				return false;
			}
			catch
			{
				((IDisposable)this).Dispose();
				throw;
			}
		}

		private void DisposeCannonEnumerator()
		{
			// Setting -1 before disposing makes a later Dispose call fall outside the -3 and 1
			// cases and do nothing.
			this.state = -1;
			this.cannonEnumerator.Dispose();
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
			switch (this.state)
			{
			case -3:
			case 1:
				try
				{
				}
				finally
				{
					this.DisposeCannonEnumerator();
				}
				break;
			}
		}

		bool IEnumerator.MoveNext()
		{
			return this.MoveNext();
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return this.current;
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
				return this.current;
			}
		}
	}

	/// <summary>
	/// Fills the cannonball list for inCannon with one item per ball and then with empty items up
	/// to the configured maximum, adding them one at a time. It then highlights that cannon's slot
	/// button.
	/// </summary>
	private sealed class DisplayCannonballIterator : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;
		public N5GameMaster owner;
		public N5Inven.Cannon inCannon;
		private int ballCount;
		private List<N5Inven.CannonBall>.Enumerator ballEnumerator;
		private float waitStart;
		private int emptyIndex;
		[DebuggerHidden]
		public DisplayCannonballIterator(int initialState)
		{
			this.state = initialState;
		}

		private bool MoveNext()
		{
			try
			{
				N5GameMaster master = this.owner;
				bool resumeBall = false;
				bool resumeEmpty = false;
				switch (this.state)
				{
				default:
					return false;
				case 0:
					this.state = -1;
					// Only the tracking list is cleared here; the items added below are parented
					// under cannonBallContents.
					this.ballCount = 0;
					master.listListItemCannonball.Clear();
					List<N5Inven.CannonBall> balls = this.inCannon.GetBallList();
					balls.Sort(N5GameMaster.CompareCannonball);
					this.ballEnumerator = balls.GetEnumerator();
					this.state = -3;
					break;
				case 1:
					this.state = -3;
					resumeBall = true;
					break;
				case 2:
					this.state = -1;
					resumeEmpty = true;
					break;
				case 3:
					this.state = -1;
					return false;
				}

				if (!resumeEmpty)
				{
					// Each ball item is followed by a wait of at least 0.025 s of real time, with
					// state 1 resuming inside the loop.
					while (true)
					{
						if (!resumeBall)
						{
							if (!this.ballEnumerator.MoveNext())
							{
								break;
							}
							N5Inven.CannonBall ball = this.ballEnumerator.Current;
							GameObject item = UnityEngine.Object.Instantiate<GameObject>(master.cannonBallTemplate);
							item.transform.SetParent(master.cannonBallContents.transform, false);
							N5UIListItemCannonball listItem = item.GetComponent<N5UIListItemCannonball>();
							item.SetActive(true);
							master.listListItemCannonball.Add(listItem);
							listItem.Initialize(this.inCannon, ball);
							this.ballCount++;
							this.waitStart = Time.realtimeSinceStartup;
						}
						resumeBall = false;
						if (Time.realtimeSinceStartup - this.waitStart < 0.025f)
						{
							this.current = null;
							this.state = 1;
							return true;
						}
					}
					this.DisposeBallEnumerator();
					this.ballEnumerator = default(List<N5Inven.CannonBall>.Enumerator);
					// Empty items fill the indices from ballCount up to the maximum. Example: 3
					// balls and a maximum of 8 give 5 empty items at indices 3 to 7; with
					// ballCount at or above the maximum none are added.
					this.emptyIndex = this.ballCount;
				}

				while (true)
				{
					if (!resumeEmpty)
					{
						if (this.emptyIndex >= N5Config.Static.cannonCannonballHaveMax)
						{
							break;
						}
						GameObject emptyItem = UnityEngine.Object.Instantiate<GameObject>(master.cannonBallTemplate);
						emptyItem.transform.SetParent(master.cannonBallContents.transform, false);
						N5UIListItemCannonball emptyListItem = emptyItem.GetComponent<N5UIListItemCannonball>();
						emptyItem.SetActive(true);
						master.listListItemCannonball.Add(emptyListItem);
						// A null ball marks the item as an empty slot.
						emptyListItem.Initialize(this.inCannon, null);
						this.waitStart = Time.realtimeSinceStartup;
					}
					resumeEmpty = false;
					if (Time.realtimeSinceStartup - this.waitStart < 0.025f)
					{
						this.current = null;
						this.state = 2;
						return true;
					}
					// The index advances only after the wait has passed, so a resume through state
					// 2 doesn't skip a slot.
					this.emptyIndex++;
				}

				// The selected slot pulses between scale 1 and 1.05 and can't be clicked. Every
				// other slot gets its tween removed, its scale reset to 1 and is made clickable.
				for (int i = 0; i < master.arrayButtonCannonSlot.Length; i++)
				{
					if (i == this.inCannon.cannonSlot)
					{
						TweenScale tween = TweenScale.Begin(master.arrayButtonCannonSlot[i].gameObject, 0.25f, Vector3.one * 1.05f);
						tween.from = Vector3.one;
						tween.style = UITweener.Style.PingPong;
						master.arrayButtonCannonSlot[i].interactable = false;
					}
					else
					{
						TweenScale oldTween = master.arrayButtonCannonSlot[i].gameObject.GetComponent<TweenScale>();
						if (oldTween)
						{
							oldTween.transform.localScale = Vector3.one;
							UnityEngine.Object.Destroy(oldTween);
						}
						master.arrayButtonCannonSlot[i].interactable = true;
					}
				}
				// One more frame passes; state 3 then ends the coroutine.
				this.current = null;
				this.state = 3;
				return true;
			}
			catch
			{
				((IDisposable)this).Dispose();
				throw;
			}
		}

		private void DisposeBallEnumerator()
		{
			this.state = -1;
			this.ballEnumerator.Dispose();
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
			switch (this.state)
			{
			case -3:
			case 1:
				try
				{
				}
				finally
				{
					this.DisposeBallEnumerator();
				}
				break;
			}
		}

		bool IEnumerator.MoveNext()
		{
			return this.MoveNext();
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return this.current;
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
				return this.current;
			}
		}
	}

	private sealed partial class KnightDisplayIterator : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;
		public N5GameMaster owner;
		private bool noHaveKnight;
		private int countFrame;
		private bool newArriveKnight;
		private int haveCount;
		private int maxOnManage;
		private float waitStart;
		private List<string> listKnightIDs;
		private List<string>.Enumerator idEnumerator;
		private List<int>.Enumerator haveIdEnumerator;
		[DebuggerHidden]
		public KnightDisplayIterator(int initialState)
		{
			this.state = initialState;
		}

		/// <summary>
		/// The state shows which loop enumerator is open. -3 to -6 mean inside a loop and 2 to 5
		/// mean suspended inside one; each pair disposes its own enumerator, and the remaining
		/// states need no cleanup.
		/// </summary>
		[DebuggerHidden]
		void IDisposable.Dispose()
		{
			switch (this.state)
			{
			default:
				return;
			case -6:
			case 5:
			{
				try
				{
				}
				finally
				{
					this.DisposeKeyLoop();
				}

				break;
			}
			case -5:
			case 4:
			{
				try
				{
				}
				finally
				{
					this.DisposeSecondSpecialLoop();
				}

				break;
			}
			case -4:
			case 3:
			{
				try
				{
				}
				finally
				{
					this.DisposeHaveLoop();
				}

				break;
			}
			case -3:
			case 2:
			{
				try
				{
				}
				finally
				{
					this.DisposeFirstSpecialLoop();
				}

				break;
			}
			case -2:
			case -1:
			case 0:
			case 1:
				return;
			}
		}

		// finally helpers of its four loops (idEnumerator: string lists, haveIdEnumerator: the int list)
		private void DisposeFirstSpecialLoop()
		{
			// Each helper sets state to -1 before disposing, so a repeated Dispose returns without
			// disposing again.
			this.state = -1;
			this.idEnumerator.Dispose();
		}

		private void DisposeHaveLoop()
		{
			this.state = -1;
			this.haveIdEnumerator.Dispose();
		}

		private void DisposeSecondSpecialLoop()
		{
			this.state = -1;
			this.idEnumerator.Dispose();
		}

		private void DisposeKeyLoop()
		{
			this.state = -1;
			this.idEnumerator.Dispose();
		}

		// it ends at once
		bool IEnumerator.MoveNext()
		{
			return false;
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return this.current;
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
				return this.current;
			}
		}
	}
}

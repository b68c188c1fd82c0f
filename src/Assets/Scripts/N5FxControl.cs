/*
 * Plays pooled particle effects: PlayOnce spawns one timed effect and caps how many stay tracked,
 * while an instance starts its child N5FxPiece components and reports its Type once all have
 * ended.
 */
using UnityEngine;
using System.Collections.Generic;

public class N5FxControl : MonoBehaviour {
	/// <summary>
	/// Shared by all instances; each Awake clears it.
	/// </summary>
	public static List<N5EffectAutoDestruct> listAutoDestruct = new List<N5EffectAutoDestruct>();
	public static void PlayOnce(string fxName, Vector3 inPosition, float duration = 0.5f) {
		if (fxName == null)
			return;

		GameObject fxObject = LsObjectPool.Static.Take(fxName);
		fxObject.transform.position = inPosition;
		N5EffectAutoDestruct fxAutoDestruct = fxObject.AddComponent<N5EffectAutoDestruct>();
		fxAutoDestruct.duration = duration;
		fxObject.SetActive(true);

        if (!listAutoDestruct.Contains(fxAutoDestruct)) {
            // With a limit of 10 and 12 tracked entries, over is 2, so the first two are cut
            // short.
            int over = listAutoDestruct.Count - N5Config.Static.maxPlayOnceEffect;
            if (over > 0) {
                for (int i = 0; i < over; i++) {
                    listAutoDestruct[i].DestructQucikly();
                }
            }

            listAutoDestruct.Add(fxAutoDestruct);
        }
	}

	public enum Type {
		THUNDER,
		DEATH,
		MOVE,
		END,
	}

	// public
	public Type typeEffect;

	// private
	int fxEndCount;
	N5FxPiece[] arrayFxPiece;
	
	public delegate void delegateFxControlEnd(Type inType);
	public delegate void delegateFxEnd();
	delegateFxControlEnd delegateEnd;

	public void Play(delegateFxControlEnd inDelegate = null) {
		if (arrayFxPiece == null)
			Refresh();

		foreach (N5FxPiece fxEach in arrayFxPiece) {
			fxEach.Load();
			fxEach.Play(DelegateEffectEnd);
		}

		// Reset after the loop because Load releases each piece's previous run, calling
		// DelegateEffectEnd; those counts must not carry over.
		fxEndCount = 0;
		delegateEnd = inDelegate;
	}

	public void Stop() {
		foreach (N5FxPiece fxEach in arrayFxPiece) {
			fxEach.Release();
		}
	}

	public void DelegateEffectEnd() {
		fxEndCount++;
		// With 3 pieces the callback fires on the third end only.
		if (fxEndCount == arrayFxPiece.Length && delegateEnd != null) {
			delegateEnd(typeEffect);
		}
	}

	void Refresh() {
		arrayFxPiece = GetComponentsInChildren<N5FxPiece>();
	}

	// Use this for initialization
	void Awake () {
		Refresh();
        listAutoDestruct.Clear();
	}
}

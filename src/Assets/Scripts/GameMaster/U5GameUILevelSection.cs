using UnityEngine;

// Princess level-up section of the play UI.
public class U5GameUILevelSection : MonoBehaviour
{
	public enum State
	{
		WAIT,	// waits for a tap on the click area
	}

	public int levelPrev;
	public GameObject rootClickArea;

	State state;

	public void Refresh()
	{
		if (rootClickArea)
			rootClickArea.SetActive(state == State.WAIT);
	}

	public void SetState(int inState)
	{
		// An int outside State still casts, and the click area then stays hidden.
		state = (State)inState;
		Refresh();
	}
}

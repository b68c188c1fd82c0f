using UnityEngine;

// Non-generic base of LsState<T>: remembers the machine that last set a state, so the static NextState() can run it.
public abstract class LsStateMachine : MonoBehaviour
{
	protected static LsStateMachine last;

	protected abstract void RunState();

	public static void NextState()
	{
		if (last)
			last.RunState();
	}
}

// State machine base: each state T runs as the coroutine named "<T>_STATE" of the subclass.
public class LsState<T> : LsStateMachine
{
	public T m_State;

	// Sets the state at once; a running state loop (while m_State == X) sees it and ends.
	public void SetNextState(T inState)
	{
		m_State = inState;
		last = this;
	}

	// Starts the coroutine of the current state.
	public new void NextState()
	{
		StartCoroutine(m_State.ToString() + "_STATE");
	}

	public void Goto(T inState)
	{
		SetNextState(inState);
		NextState();
	}

	public T GetState()
	{
		return m_State;
	}

	protected override void RunState()
	{
		NextState();
	}
}

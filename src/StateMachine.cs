/// <summary>
/// Runs the states of one owner. Each Update executes the global state, if any, and then the
/// current one; ChangeState exits the old state before entering the new one.
/// </summary>
public class StateMachine<T>
{
	T owner;
	State<T> currentState;
	State<T> globalState;

	public StateMachine (T _owner)
	{
		owner = _owner;
	}

	/// <summary>
	/// Sets the starting state without calling its Enter.
	/// </summary>
	public void SetCurrentState (State<T> s)
	{
		currentState = s;
	}

	public void SetGlobalState (State<T> s)
	{
		globalState = s;
	}

	public State<T> CurrentState ()
	{
		return currentState;
	}

	public void Update ()
	{
		if (globalState != null) {
			globalState.Execute(owner);
		}
		if (currentState != null) {
			currentState.Execute(owner);
		}
	}

	public void ChangeState (State<T> newState)
	{
		if (currentState != null) {
			currentState.Exit(owner);
		}
		currentState = newState;
		currentState.Enter(owner);
	}
}

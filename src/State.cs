/*
 * Base state with empty Enter, Execute and Exit hooks for subclasses.
 */
using UnityEngine;

public class State<T>
{
	public State ()
	{
		
	}
	
	public virtual void Enter (T t)
	{

	}

	public virtual void Execute (T t)
	{

	}

	public virtual void Exit (T t)
	{

	}

}

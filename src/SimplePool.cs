/*
 * Keeps Unity objects on a stack for reuse, last pushed first popped; Pop returns null when the
 * pool is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SimplePool<T> where T:Object
{
	private Stack<T> m_stack;

	public SimplePool()
	{
		m_stack = new Stack<T>();
	}


	public void Push(T t)
	{
		m_stack.Push(t);
	}

	public T Pop()
	{
		if(!Empty())
		{
			return m_stack.Pop();
		}
		return null;
	}

	public bool Empty()
	{
		return m_stack.Count == 0;
	}

	/// <summary>
	/// Unlike Pop, destroys each pooled object rather than handing it back.
	/// </summary>
	public void Clear()
	{
		while(m_stack.Count >0)
		{
			Object.Destroy(m_stack.Pop());
		}
	}
}

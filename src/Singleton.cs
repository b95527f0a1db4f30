/*
 * Creates one T on the first read of Instance and returns that same object on every later read.
 */
using UnityEngine;

public class Singleton<T> where T : class,new()
{
	private static T m_instance = null;
	
	public static T Instance
	{
		get 
		{ 
			if (m_instance == null)
			{
				m_instance = new T();
			}
			return m_instance;
		}
	}
}

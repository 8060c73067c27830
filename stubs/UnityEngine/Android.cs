// Stand-in for the engine's Java bridge (UnityEngine): there is no Java VM here, so every call throws.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public void Call(string methodName, params object[] args)
		{
			throw new InvalidOperationException("no Java VM: " + methodName);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			throw new InvalidOperationException("no Java VM: " + methodName);
		}

		public T Get<T>(string fieldName)
		{
			throw new InvalidOperationException("no Java VM: " + fieldName);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		/// <summary>
		/// Ignores className; Unity on Android loads that Java class.
		/// </summary>
		public AndroidJavaClass(string className)
		{
		}

		public void CallStatic(string methodName, params object[] args)
		{
			throw new InvalidOperationException("no Java VM: " + methodName);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			throw new InvalidOperationException("no Java VM: " + methodName);
		}

		public T GetStatic<T>(string fieldName)
		{
			throw new InvalidOperationException("no Java VM: " + fieldName);
		}
	}
}

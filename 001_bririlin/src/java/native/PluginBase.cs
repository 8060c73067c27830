/*
 * Runs each AndroidJavaClass and AndroidJavaObject call through the current app's RunOnUiThread
 * with wait set, so the caller blocks until the main thread has made the call. On the main thread
 * the call runs inline; from other threads it is queued and any exception is rethrown to the
 * caller.
 */
using UnityEngine;
using bririlin.unity.ui;

namespace java.native
{
	public static class PluginBase
	{
		public static void CallStatic(AndroidJavaClass javaClass, string methodName,  params  object[] args)
		{
			IApplication.GetCurrentApp().RunOnUiThread(()=>{
				javaClass.CallStatic(methodName, args);
			}, true);
		}

		public static void Call(AndroidJavaObject javaObject, string methodName, params object[] args)
		{
			IApplication.GetCurrentApp().RunOnUiThread(()=>{
				javaObject.Call(methodName, args);
			}, true);
		}
		
		public static T CallStatic<T>(AndroidJavaClass javaClass, string methodName,  params  object[] args)
		{
			// The value comes back through RunOnUiThread as object, so the cast unboxes or
			// converts it to T.
			return (T)IApplication.GetCurrentApp().RunOnUiThread(()=>{
				return javaClass.CallStatic<T>(methodName, args);
			}, true);
		}

		public static T Call<T>(AndroidJavaObject javaObject, string methodName, params object[] args)
		{
			return (T)IApplication.GetCurrentApp().RunOnUiThread(()=>{
				return javaObject.Call<T>(methodName, args);
			}, true);
		}
		
		public static T GetStatic<T>(AndroidJavaClass javaClass, string fieldName)
		{
			return (T)IApplication.GetCurrentApp().RunOnUiThread(()=>{
				return javaClass.GetStatic<T>(fieldName);
			}, true);
		}

		public static T Get<T>(AndroidJavaObject javaObject, string fieldName)
		{
			return (T)IApplication.GetCurrentApp().RunOnUiThread(()=>{
				return javaObject.Get<T>(fieldName);
			}, true);
		}
	}
}

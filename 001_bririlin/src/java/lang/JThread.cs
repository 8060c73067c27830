/*
 * Each CurrentThread call wraps the thread in a new object, so compare threads with
 * IsCurrentThread, not by reference.
 */
using System;
using System.Threading;

namespace java.lang
{
	/// <summary>A handle on a thread, as java.lang.Thread.</summary>
	public class JThread
	{
		private Thread thread_;

		private JThread(Thread thread)
		{
			thread_ = thread;
		}

		public static JThread CurrentThread()
		{
			return new JThread(Thread.CurrentThread);
		}

		public static bool IsCurrentThread(JThread thread)
		{
			// Compares the wrapped threads, not the wrappers.
			return thread != null && thread.thread_ == Thread.CurrentThread;
		}

		public static void Sleep(long ms)
		{
			Thread.Sleep((int)ms);
		}

		public static void Yield()
		{
			Thread.Yield();
		}
	}
}

/*
 * Base MonoBehaviour that drives the app's lifecycle. Awake picks the Config subclass, settles the
 * data directory and calls OnCreate, and Start applies screen settings and calls OnStart. On each
 * frame, Update, LateUpdate and OnGUI first ask TerminateCheck whether any forms remain, and quit
 * if none do. Work from other threads is queued with RunOnUiThread and drained on the main thread
 * in Update, LateUpdate and OnGUI, while RunOnUpdate work runs only inside Update. A resolution
 * change is requested by SetResolutionScaleRatio and committed by UpdateResolution once the screen
 * reports the new size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using java.lang;
using bririlin.unity.analytics;
using bririlin.unity.form;
using bririlin.unity.graphics;
using bririlin.unity.native;
using bririlin.unity.panel;
using bririlin.unity.surface;
using bririlin.unity.system;
using bririlin.unity.system.notification.ui;
using bririlin.unity.util;
using bririlin.common.cfg;

namespace bririlin.unity.ui
{
	public abstract class  IApplication:MonoBehaviour
	{ 
		protected abstract void OnUpdate();

		protected abstract void OnDraw();

		public abstract FormManagerBase GetFormManager();

		/// <summary>
		/// Current instance, set only by Init. Awake reads its type to find the Config subclass, so
		/// a subclass must call Init before Awake runs.
		/// </summary>
		private static IApplication instance_ = null;

		protected	bool					termination_ = false;
		protected 	bool					visible_ = false;

		internal	Handler					handler_ = new Handler();

		private		DisplayMetrics			metrics_ = null;
		private		ScreenOrientation		defaultOrientation_ = ScreenOrientation.Portrait;
		private		bool					isFocus_ = true;
		private		bool					isPause_ = false;

		/// <summary>
		/// Thread that ran Awake. CheckUiThread compares against it to decide whether RunOnUiThread
		/// runs a callback inline or queues it.
		/// </summary>
		private		JThread					uiThread_ = null;

		private		int						totalFrames_ = 0;
		private		string					dataPath_ = "";
		private		bool					rendering_ = false;
		/// <summary>
		/// True only while Update runs its queues and OnUpdate; during that window RunOnUpdate runs
		/// callbacks inline instead of queuing them.
		/// </summary>
		private		bool					update_ = false;
		private		long					renderBeginTime_ = 0;
		private		long					renderTime_ = 0;
		private		long					updateTime_ = 0;
		private		long					lastUpdateDisplayMetrics_ = 0;
		private		bool					created_ = false;
		/// <summary>
		/// A pending resolution change: set by SetResolutionScaleRatio and cleared by
		/// UpdateResolution once the screen matches the target width and height.
		/// </summary>
		private		bool					changeResolution_ = false;
		private		int						changeResolutionWidth_ = 0;
		private		int						changeResolutionHeight_ = 0;
		private		float					changeResolutionScaleRatio_ = 0;
		private		int						resolutionChangedWait_ = 0;
		/// <summary>
		/// Set to 1 by TerminateCheck so the quit happens on the next Update instead of at once.
		/// </summary>
		private		int						delayQuitFrames_ = 0;

		public static IApplication GetCurrentApp()
		{
			return instance_;
		}

		protected IApplication()
		{
		}

		protected void Init(IApplication app)
		{
			instance_ = app;
		}

		public string GetSourceURL()
		{
			return Config.URL_PACKAGE;
		}

		private void Awake()
		{
			try
			{
				uiThread_ = JThread.CurrentThread();


				Type configType = null;
				// Scans the assembly of the current app's type, and the first Config subclass that
				// GetTypes returns is used.
				Type[] types = Assembly.GetAssembly(instance_.GetType()).GetTypes();
				foreach (Type t in types)
				{
					if (t.IsSubclassOf(typeof(Config)))
					{
						configType = t;
						break;
					}	
				}

				Config.Create(configType);

				if (Config.UNITY_EDITOR)
				{
					dataPath_ = Application.persistentDataPath + "/" + Application.productName;
				}
				else if (Application.platform == RuntimePlatform.OSXPlayer)
				{
					string oldDataPath = Application.persistentDataPath + "/" + Application.productName;
					string iCloudDataPath = Application.temporaryCachePath.Replace("Caches", "Application Support");
					string checkPath = "";
					if (Config.ICLOUD)
					{
						checkPath = iCloudDataPath;
						dataPath_ = oldDataPath;
					}
					else
					{
						checkPath = oldDataPath;
						dataPath_ = iCloudDataPath;
					}

					// On the Mac player, ICLOUD decides which of the two directories is used and
					// which one (checkPath) is migrated. If checkPath has subdirectories and the
					// target has none, its contents are copied and checkPath is deleted. If the
					// copy fails, the partial copy is removed and checkPath stays in use.
					if (Directory.Exists(checkPath) && Directory.GetDirectories(checkPath).Length > 0)
					{
						if (!(Directory.Exists(dataPath_) && Directory.GetDirectories(dataPath_).Length > 0))
						{
							bool deleteOk = false;
							try
							{
								CopyDirectory(checkPath, dataPath_);

								deleteOk = true;
							}
							catch (System.Exception e)
							{
								Log.Info("移行に失敗しました。" + e, null);

								if (Directory.Exists(dataPath_))
									Directory.Delete(dataPath_, true);

								dataPath_ = checkPath;
							}

							if (deleteOk)
								Directory.Delete(checkPath, true);
						}
					}
	
					Log.Info("[DataPath] " + dataPath_, null);
				}
				else
				{
					dataPath_ = Application.persistentDataPath;
				}

				// Set before the plugin and OnCreate run, so from here on CheckUiThread no longer
				// logs its not-initialised message.
				created_ = true;
				BririlinPlugin.Init(Language.Get(), Config.PRINT, Config.BASE64_PUBLIC_KEY);
				BririlinPlugin.CancelNotifications();

				if (Config.FULLSCREEN && (Screen.orientation == ScreenOrientation.Landscape || Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight))
				{
					Config.FULLSCREEN = true;
				}

				if (!Config.FULLSCREEN)
				{
					BririlinPlugin.Fullscreen(false);
				}

				// 左下が (0,0)
				Camera.main.orthographicSize = Screen.height/2;
				// Example: a 1080x1920 screen gives orthographicSize 960 and a camera at (540,
				// 960), so one world unit spans one pixel. Integer division rounds odd sizes down.
				Camera.main.transform.position = new Vector3(Screen.width/2, Screen.height/2, Camera.main.transform.position.z);

				metrics_ = new DisplayMetrics();

				Canvas canvas = Canvas.GetInstance();
				canvas.SetDisplayCurrent(this);

				// Read back by GetProperty for the "Platform" key.
				IApplication.platform_ = SystemInfo.deviceModel;

				// Kept so that ResetOrientation can restore the orientation the app started in.
				this.defaultOrientation_ = Screen.orientation;
				this.OnCreate();

			}
			catch (System.Exception e)
			{
				// Any startup failure shows the error dialog and terminates the app.
				Error(e);
			}
		}

		private static void CopyDirectory(string src, string dst)
		{
			if (!Directory.Exists(src))
				return;

			Directory.CreateDirectory(dst);
			
			string[] files = Directory.GetFiles(src);
			foreach (string fileFullPath in files)
				File.Copy(fileFullPath, dst + "/" + Path.GetFileName(fileFullPath));
			
			string[] subDirs = Directory.GetDirectories(src);
			foreach (string subDirFullPath in subDirs)
				CopyDirectory(subDirFullPath, dst + "/" + Path.GetFileName(subDirFullPath));
		}

		private void Start()
		{
			try
			{
				if (!Config.FULLSCREEN)
				{
					BririlinPlugin.Fullscreen(false);
				}

				// FixedUpdate steps once per second of game time.
				Time.fixedDeltaTime = 1f;

				// The cap is NaN unless one is set. When it is set, the cap is applied here; on
				// this thread the resolution change inside SetResolutionScaleRatio runs inline.
				if (!float.IsNaN(resolutionScaleMax_))
				{
					SetResolutionScaleRatio(resolutionScaleMax_);
				}

				// 左下が (0,0)
				Camera.main.orthographicSize = Screen.height/2;
				Camera.main.transform.position = new Vector3(Screen.width/2, Screen.height/2, Camera.main.transform.position.z);

				// Debug-only warning when the quality level is above index 0; the names at indices
				// 0 and 1 are offered as the recommended levels.
				if (QualitySettings.GetQualityLevel() >= 1 && Config.DEBUG)
				{
					// Quality Settings が Simple の為、古い端末で速度低下の恐れがあります。Fastest, Fast を推奨します。
					string msg = "Quality Settings が " + QualitySettings.names[QualitySettings.GetQualityLevel()] 
						+ " の為、古い端末で速度低下の恐れがあります。" + QualitySettings.names[0] + ", " + QualitySettings.names[1] + " を推奨します。";
					BririlinPlugin.ShowToast(msg, 0);
				}

				AnalyticsTracker.Setup();

				this.OnStart();

				Screen.sleepTimeout = SleepTimeout.NeverSleep;

				visible_ = true;

			}
			catch (System.Exception e)
			{
				Error(e);
			}
		}

		private void Update()
		{
			// While a delayed quit is pending, Update does nothing else; with a count of 1, the
			// next call decrements it to 0 and quits.
			if (delayQuitFrames_ > 0)
			{
				if ((--delayQuitFrames_) == 0)
				{
					Application.Quit();
				}

				return;
			}

			// True once no forms remain, so the rest of the frame is skipped.
			if (this.TerminateCheck())
				return;

			UpdateResolution();

			++totalFrames_;

			long beginTime = JSystem.CurrentTimeMillis();

			update_ = true;

			// Display metrics are refreshed at most once per 1000 ms, and never while
			// FepPanel.Current is set.
			if (((JSystem.CurrentTimeMillis() - lastUpdateDisplayMetrics_) > 1000) && FepPanel.Current == null)
			{
				DisplayMetrics.Update();
				lastUpdateDisplayMetrics_ = JSystem.CurrentTimeMillis();
			}

			try
			{
				try
				{
					// メソッドを実行
					this.ExecuteUIMethods();
					// Runs the UI queue, then the RunOnUpdate queue, then the subclass OnUpdate. A
					// failure in any of them goes to Error, which ends the app.
					this.ExecuteUpdateMethods();

					this.OnUpdate();
				}
				catch (System.Exception e)
				{
					Error(e);
				}
			}
			finally
			{
				// Reset in finally so RunOnUpdate calls made outside this window queue again, even
				// after an exception.
				update_ = false;
			}

			updateTime_ = JSystem.CurrentTimeMillis() - beginTime;

			// Checked again because queued tasks or OnUpdate may have closed the last form.
			this.TerminateCheck();
		}

		private void LateUpdate()
		{
			if (this.TerminateCheck())
				return;

			UpdateResolution();
			
			// Drains the UI queue again, so tasks posted during Update or by other threads since
			// then still run in this frame.
			this.ExecuteUIMethods();

			this.TerminateCheck();
		}

		//--------------------------------------------------------------
		// 概　要：レンダリング開始時のイベント
		// 引　数：
		// 戻り値：
		//--------------------------------------------------------------
		private void OnPreRender()
		{
			// Start stamp that OnGUI subtracts to get renderTime_.
			renderBeginTime_ = JSystem.CurrentTimeMillis();
		}

		private void OnGUI()
		{
			if (this.TerminateCheck())
				return;

			UpdateResolution();

			// After a resolution change commits, the next 10 OnGUI calls are skipped; these count
			// calls, not frames, since OnGUI runs once per event.
			if (resolutionChangedWait_ > 0)
			{
				resolutionChangedWait_--;
				return;
			}

			// Nothing is drawn while a requested resolution is not yet reported by Screen.
			if (changeResolution_)
			{
				return;
			}

			rendering_ = true;

			try
			{
				this.ExecuteUIMethods();

				// Mouse events go to Canvas input handling. Only Repaint events reach the drawing
				// below, so all other events stop at the next check.
				if (Event.current.type == EventType.MouseDown || Event.current.type == EventType.MouseUp || Event.current.type == EventType.MouseDrag)
				{
					Canvas owner = Canvas.GetInstance();
					owner.OnInputUpdate();
				}

				if (Event.current.type != EventType.Repaint || termination_)
				{
					return;
				}

				try
				{
					// InitGUIGroup is paired with EndGUIGroup in finally, so the group is closed
					// even when OnDraw throws.
					Graphics.InitGUIGroup();

					this.OnDraw();
				}
				catch (System.Exception e)
				{
					// A drawing failure shows the error and removes every form; failures after
					// termination are ignored.
					if (!termination_)
					{
						Error(e);

                        FormManagerBase fm = GetFormManager();
						if (fm != null)
						{
							fm.RemoveAllForms();
						}
					}
				}
				finally
				{
					Graphics.EndGUIGroup();
				}
			}
			finally
			{
				rendering_ = false;
			}

			renderTime_ = JSystem.CurrentTimeMillis() - renderBeginTime_;

		}

		private void OnApplicationPause(bool pauseStatus)
		{
			isPause_ = pauseStatus;

			// On pause, notifications are cleared, Hidden is sent and the forms are suspended from
			// last to first. Each form has its own try, so one failing form does not stop the
			// rest; OnSuspend runs after all of them.
			if (pauseStatus)
			{
				///////////////////////////////////////////////////
				// 通知をクリア
				///////////////////////////////////////////////////
				NotifyManager n = NotifyManager.GetInstance();
				if (n != null)
				{
					BririlinPlugin.CancelNotifications();
					n.OnNotify();
				}
				
				FormManagerBase.ProcessEvent(AppEventType.Hidden);

		        FormManagerBase fm = GetFormManager();
				int formCount = fm.GetFormsNum();
				
				// 逆から
				for (int i = formCount - 1; i >= 0; i--)
				{
					FormBase tForm = fm.GetForm(i);
					try 
					{
						tForm.Suspend();
					}
					catch (System.Exception)
					{
					}
				}
				
				this.OnSuspend();
			}
			else
			{
				//////////////////////////////////////////////////
				// 通知をクリア
				//////////////////////////////////////////////////
				BririlinPlugin.CancelNotifications();

				// Resume mirrors the pause path, sending Resume and dispatching a page view before
				// the forms are resumed from last to first.
				FormManagerBase.ProcessEvent(AppEventType.Resume);
				
				AnalyticsTracker.DispatchPageView();
				
		        FormManagerBase fm = GetFormManager();
				int formCount = fm.GetFormsNum();
				
				// 逆から
				for (int i = formCount - 1; i >= 0; i--)
				{
					FormBase tForm = fm.GetForm(i);
					try
					{
						tForm.Resume();
					}
					catch (System.Exception)
					{
					}
				}
				
				this.OnResume();
			}
		}

		private void OnApplicationFocus(bool focusStatus)
		{
			// In the editor, a loss of focus is ignored so the app keeps running, while a gain of
			// focus is still handled.
			if (Config.UNITY_EDITOR && !focusStatus)
				return;

			isFocus_ = focusStatus;

			if (focusStatus)
			{
				this.OnRestart();

				visible_ = true;
			}
			else
			{
				// Clearing visible_ makes Focus() return false; OnStop runs and sound is
				// suspended.
				visible_ = false;

				this.OnStop();

                SoundPlayer sp = SoundPlayer.GetInstance();
				sp.Suspend();
			}
		}

		private void OnApplicationQuit()
		{
			///////////////////////////////////////////////////
			// 通知をクリア
			///////////////////////////////////////////////////
			NotifyManager n = NotifyManager.GetInstance();
			// Quit clears notifications, sends Exit, calls OnDestroy and then finishes the plugin.
			if (n != null)
			{
				BririlinPlugin.CancelNotifications();
				n.OnNotify();
			}
			
			FormManagerBase.ProcessEvent(AppEventType.Exit);

			this.OnDestroy();

			BririlinPlugin.Finish();
		}


		private bool TerminateCheck()
		{
            FormManagerBase fm = GetFormManager();
			// The app ends once the form manager is missing or holds no forms.
			if (fm == null || fm.GetFormsNum() == 0)
			{
				Terminate();

				if (Config.UNITY_EDITOR)
				{
					// In the editor, Application.Quit has no effect, so play mode is stopped by
					// setting EditorApplication.isPlaying through reflection.
					Type type = Type.GetType("UnityEditor.EditorApplication, UnityEditor.dll");
					if (type != null)
					{
						PropertyInfo pi = type.GetProperty("isPlaying");
						pi.SetValue(null, false, null);
					}
				}

				// If a browser was opened on this same frame count, the quit is deferred by one
				// Update through delayQuitFrames_.
				if (Canvas.lastOpenBrowserFrame_ == GetTotalFrames())
					delayQuitFrames_ = 1;
				else
					Application.Quit();
				
				return true;
			}

			return false;
		}

		public void Terminate()
		{
			// Only the first call sends Exit and tears down BririlinBase and ClockTime; later
			// calls return at once.
			if (termination_)
				return;

			termination_ = true;

			FormManagerBase.ProcessEvent(AppEventType.Exit);

			BririlinBase bririlin = BririlinBase.GetInstance();
			if (bririlin != null)
			{
				bririlin.Finish();
			}

			ClockTime.Destroy();
		}

		protected virtual void OnCreate()
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnRestart()
		{
		}

		protected virtual void OnStop()
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnSuspend()
		{
		}

		protected virtual void OnRender()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		protected static string platform_ = null;

		public static string GetProperty(string  key)
		{
			// "microedition.platform" is an alias for "Platform", which returns the device model
			// stored in Awake (null before Awake). Every other key goes to JSystem.GetProperty.
			if (key.Equals("microedition.platform"))
				key = "Platform";

			if (key.Equals("Platform"))
			{
				return platform_;
			}
			
			return JSystem.GetProperty(key);
		}

		public float GetScaleRatio(bool forceAuto = false)
		{
			// With no fixed ratio (NaN, the default), the plugin computes one for a 240x240 base.
			// Otherwise the fixed ratio is scaled by the resolution ratio, e.g. 150 at a
			// resolution ratio of 50 gives 75.
			if (forceAuto || float.IsNaN(fixedScaleRatio_))
				return BririlinPlugin.GetScaleRatio(240, 240);
			else
				return fixedScaleRatio_ * GetResolutionScaleRatio() / 100.0f;
		}

		private float fixedScaleRatio_ = float.NaN;

		public void SetScaleRatio(float scaleRatio = float.NaN)
		{
			fixedScaleRatio_ = scaleRatio;
		}

		public int GetBattery()
		{
			// GetBattery returns index 1 of the plugin array, and IsBatteryCharging treats a value
			// of 2 at index 0 as charging.
			int[] r = BririlinPlugin.GetBatteryInfo();
			return r[1];
		}

		public bool IsBatteryCharging()
		{
			int[] r = BririlinPlugin.GetBatteryInfo();
			return r[0] == 2;
		}

		public bool IsTermination()
		{
			return termination_;
		}

		public bool Visibe()
		{
			return this.visible_;
		}

		public bool IsSide()
		{
			return Screen.orientation == ScreenOrientation.Landscape || Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight;
		}

		public int GetWidth()
		{
			return (int)BririlinPlugin.GetAppWidth();
		}

		public int GetHeight()
		{
			return (int)BririlinPlugin.GetAppHeight();
		}

		public int GetWidth2()
		{
			// Undoes the resolution ratio to give the 100% size, e.g. an app width of 540 at ratio
			// 50 gives 1080. The added 0.01 keeps a result such as 1079.9999 from truncating to
			// 1079.
			return (int)(BririlinPlugin.GetAppWidth() * 100.0f / GetResolutionScaleRatio() + 0.01f);
		}

		public int GetHeight2()
		{
			return (int)(BririlinPlugin.GetAppHeight() * 100.0f / GetResolutionScaleRatio() + 0.01f);
		}

		public int GetOrientation()
		{
			// Maps the four fixed orientations to 0–3 in the numbering SetOrientation accepts; any
			// other value, such as AutoRotation, gives 0.
			switch (Screen.orientation) 
			{
			case ScreenOrientation.Portrait:
				return 0;
			case ScreenOrientation.LandscapeRight:
				return 1;
			case ScreenOrientation.PortraitUpsideDown:
				return 2;
			case ScreenOrientation.LandscapeLeft:
				return 3;
			}
			return 0;
		}
		
		public void SetOrientation(int orientation)
		{
			ScreenOrientation o = ScreenOrientation.AutoRotation;
			// Accepts an index 0–3 or the degrees 90, 180 and 270 (0 serves both); any other value
			// sets AutoRotation.
			switch (orientation) 
			{
			case 0:
				o = ScreenOrientation.Portrait;
				break;
			case 1:
			case 90:
				o = ScreenOrientation.LandscapeRight;
				break;
			case 2:
			case 180:
				o = ScreenOrientation.PortraitUpsideDown;
				break;
			case 3:
			case 270:
				o = ScreenOrientation.LandscapeLeft;
				break;
			}
				
			Screen.orientation = o;
		}

		public bool IsAutoOrientation()
		{
			return Screen.autorotateToPortrait;
		}
		
		public void ResetOrientation()
		{
			Screen.orientation = defaultOrientation_;
		}


		public static void Sleep(int ms)
		{
			Canvas owner = Canvas.GetInstance();
			SurfaceManagerBase surfaceManager = owner.GetSurfaceManager();
			long startTime = JSystem.CurrentTimeMillis();
			// Loops until ms have elapsed; the 0 <= test also ends the loop if the clock steps
			// backwards.
			while (0 <= (JSystem.CurrentTimeMillis() - startTime) && (JSystem.CurrentTimeMillis() - startTime) <= ms)
			{
				long beginTime = JSystem.CurrentTimeMillis();
				try
				{
					if (surfaceManager != null)
						surfaceManager.AdjustSurfaceLayout();
				}
				catch (System.Exception )
				{
					// If the layout step throws, the canvas is locked and unlocked instead.
					owner.LockAndUnlock();
				}
				
				// Each pass is a 50 ms slice minus the time the layout took: 20 ms of work sleeps
				// 30 ms, and work over 50 ms sleeps none. The cap of 50 covers a clock stepping
				// backwards.
				long remainTime = 50 - (JSystem.CurrentTimeMillis() - beginTime);
				if (remainTime > 50)
					remainTime = 50;

				if (remainTime >= 0)
				{
					try
					{
						JThread.Sleep(remainTime);
					}
					catch (ThreadAbortException )
					{
					}
				}
		
				JThread.Yield();
			}
		}

		public bool Focus()
		{
			if (!this.Visibe())
				return false;

			if (!this.HasWindowFocus())
				return false;

			return true;
		}

		public bool HasWindowFocus()
		{
			return this.isFocus_;
		}

		public bool GetRotateCheck()
		{
			return false;
		}
		
		public void SetRotateCheck(bool flag)
		{
		}

		static private int isTabletResult_ = -1;

		public bool IsTablet()
		{
			// Cached in a static as 1 or 0, with -1 meaning not yet asked, so the plugin is
			// queried once per process.
			if (isTabletResult_ == -1)
			{
				isTabletResult_ = BririlinPlugin.IsTablet() ? 1 : 0;
			}
			return isTabletResult_ == 1;
		}

		static private int getSystemBarHeightResult_ = -1;

		public int GetSystemBarHeight()
		{
			if (getSystemBarHeightResult_ == -1)
			{
				// Cached the same way, with -1 as the not-yet-asked marker.
				getSystemBarHeightResult_ = BririlinPlugin.GetSystemBarHeight();
			}

			return getSystemBarHeightResult_;
		}

		public string GetPackageName()
		{
			return BririlinPlugin.GetPackageName();
		}

		// ハンドラ
		public Handler GetHandler()
		{
			return handler_;
		}

		private List<MethodTask> uiMethodTasks_ = new List<MethodTask>();
		private List<MethodTask> updateMethodTasks_ = new List<MethodTask>();

		public delegate object UIMethod();

		/// <summary>
		/// One queued callback: method1 when a result is wanted and method2 otherwise. The executor
		/// fills result or error and then sets finished, which waiting callers poll.
		/// </summary>
		private class MethodTask
		{
			public UIMethod method1 = null;
			public ThreadStart method2 = null;
			public System.Exception error = null;
			public bool finished = false;
			public object result = null;

			public MethodTask(UIMethod method)
			{
				this.method1 = method;
			}

			public MethodTask(ThreadStart method)
			{
				this.method2 = method;
			}
		}

		public bool RunOnUpdate(ThreadStart start)
		{
			// Inside Update's task window the callback runs inline and true is returned; otherwise
			// it is queued for the next Update and false is returned.
			if (update_)
			{
				try
				{
					start();
				}
				catch (System.Exception e)
				{
					throw e;
				}
				return true;
			}

			MethodTask task = new MethodTask(start);
			updateMethodTasks_.Add(task);

			return false;
		}

		// 一番最後に呼び出せる表示メソッド
		public void RunOnUiThread(ThreadStart start, bool wait = false)
		{
			// On the UI thread the callback runs at once; its exception reaches the caller only
			// when wait is true and is dropped otherwise.
			if (CheckUiThread())
			{
				try
				{
					start();
				}
				catch (System.Exception e)
				{
					if (wait)
						throw e;
				}

				return;
			}

			// From other threads the task is queued under lockUITask_ and runs at the next Update,
			// LateUpdate or OnGUI drain. With wait set, the caller polls every 10 ms and rethrows
			// any stored error.
			MethodTask task = new MethodTask(start);
			
			lock (lockUITask_)
			{
				uiMethodTasks_.Add(task);
			}

			if (wait)
			{
				while (!task.finished)
				{
					Thread.Sleep(10);
				}

				if (task.error != null)
					throw task.error;
			}
		}

		// 返り値がある / 一番最後に呼び出せるメソッド
		public object RunOnUiThread(UIMethod start, bool wait = false)
		{
			if (CheckUiThread())
			{
				try
				{
					return start();
				}
				catch (System.Exception e)
				{
					if (Config.PRINT)
						Log.Info("RunOnUiThread:" + start + ":" + e, null);

					if (wait)
						throw e;
				}

				// Null here means the inline call failed without wait.
				return null;
			}

			MethodTask task = new MethodTask(start);
			
			lock (lockUITask_)
			{
				uiMethodTasks_.Add(task);
			}

			if (wait)
			{
				while (!task.finished)
				{
					Thread.Sleep(10);
				}
				
				if (task.error != null)
					throw task.error;

				return task.result;
			}

			// Without wait the queued call's result is not returned, only null.
			return null;
		}

		private object lockUITask_ = new object();

		public bool CheckUiThread()
		{
			if (!created_)
			{
				Log.Info("アプリケーションの初期化が完了していません。MyConfigでstatic変数の初期値に関数を指定してませんか？", null);
			}
			return JThread.IsCurrentThread(uiThread_);
		}

		/// <summary>
		/// Runs queued tasks in FIFO order while holding lockUITask_, so RunOnUiThread calls from
		/// other threads block until the drain ends. Null entries are skipped.
		/// </summary>
		private void ExecuteUIMethods()
		{
			lock (lockUITask_)
			{
				while (uiMethodTasks_.Count > 0)
				{
					MethodTask task = uiMethodTasks_[0];
					uiMethodTasks_.RemoveAt(0);
					
					if (task == null) 
					{
						continue;
					}
				
					try
					{
						if (task.method1 != null)
							task.result = task.method1();	// 返り値がある
						else
							task.method2();	// 返り値がない
					}
					catch (System.Exception e)
					{
						if (Config.PRINT)
							Log.Info("ExecuteUIMethods:" + ((task.method1 != null) ? task.method1.ToString() : task.method2.ToString()) + ":" + e, null);

						// The error is stored for a waiting caller instead of rethrown, so later
						// tasks still run.
						task.error = e;
					}
					
					// Set last, so a waiting thread finds result or error already filled in.
					task.finished = true;
				}
			}
		}
	
		private void ExecuteUpdateMethods()
		{
			// Same FIFO order, but the error is rethrown after the task is marked finished. It
			// reaches Update's catch and Error, and any tasks behind it stay queued.
			while (updateMethodTasks_.Count > 0)
			{
				MethodTask task = updateMethodTasks_[0];
				updateMethodTasks_.RemoveAt(0);
				
				if (task == null) 
				{
					continue;
				}
				
				try
				{
					try
					{
						if (task.method1 != null)
							task.result = task.method1();	// 返り値がある
						else
							task.method2();	// 返り値がない
					}
					catch (System.Exception e)
					{
						if (Config.PRINT)
							Log.Info("ExecuteUpdateMethods:" + ((task.method1 != null) ? task.method1.ToString() : task.method2.ToString()) + ":" + e, null);
						task.error = e;
						throw e;
					}
				}
				finally
				{
					task.finished = true;
				}
			}
		}

		private void Error(System.Exception e)
		{
			// Shows the exception text in a dialog and then calls Terminate, so every error routed
			// here ends the app.
			Dialog dialog = new Dialog(2, "错误");

			dialog.SetText("" + e);
			dialog.Show();
			
			Terminate();
		}
		
		public int GetTotalFrames()
		{
			return totalFrames_;
		}
		
		public string GetDataPath()
		{
			return dataPath_;
		}

		public bool IsRendering()
		{
			return this.rendering_ || Offscreen.IsRendering();
		}
		
		private int viewportWidth_ = 240;
		private int viewportHeight_ = 240;
		
		public void SetViewport(int width, int height)
		{
			viewportWidth_ = width;
			viewportHeight_ = height;
		}

		/// <summary>
		/// One static buffer is reused on every call, so a caller that keeps the array sees later
		/// values.
		/// </summary>
		private static int[] GetViewport_result = new int[2];

		public int[] GetViewport()
		{
			GetViewport_result[0] = viewportWidth_;
			GetViewport_result[1] = viewportHeight_;
			return GetViewport_result;
		}
		
		public long GetRenderTime()
		{
			return renderTime_;
		}
		
		public long GetUpdateTime()
		{
			return updateTime_;
		}

		private float resolutionScaleRatio_ = 100.0f;
		private float resolutionScaleMax_ = float.NaN;

		public void SetResolutionScaleRatio(float scaleRatio)
		{
			// The request is clamped to resolutionScaleMax_ when a cap is set. A request equal to
			// the pending target, or equal to the current ratio with nothing pending, does
			// nothing.
			if (!float.IsNaN(resolutionScaleMax_) && resolutionScaleMax_ < scaleRatio)
			{
				scaleRatio = resolutionScaleMax_;
			}

			if (changeResolution_ && scaleRatio == changeResolutionScaleRatio_)
			{
				return;
			}

			if (!changeResolution_ && scaleRatio == resolutionScaleRatio_)
			{
				return;
			}

			// The full size undoes the current ratio: 540x960 at ratio 50 is 1080x1920, so a
			// request of 75 targets 810x1440.
			float fullWidth = Screen.width * 100 / resolutionScaleRatio_;
			float fullHeight = Screen.height * 100 / resolutionScaleRatio_;
			
			changeResolution_ = true;
			changeResolutionWidth_ = (int)(fullWidth * scaleRatio / 100.0f + 0.01f);
			changeResolutionHeight_ = (int)(fullHeight * scaleRatio / 100.0f + 0.01f);
			changeResolutionScaleRatio_ = scaleRatio;

			// Screen.SetResolution runs on the UI thread while the caller waits; the new ratio
			// takes effect only later in UpdateResolution.
			this.RunOnUiThread(() => {
				Screen.SetResolution(changeResolutionWidth_, changeResolutionHeight_, Screen.fullScreen);
				UpdateResolution();
			}, true);
		}

		public float GetResolutionScaleRatio()
		{
			return resolutionScaleRatio_;
		}

		private void UpdateResolution()
		{
			// Runs in Update, LateUpdate and OnGUI, and commits only when Screen reports exactly
			// the requested size.
			BririlinPlugin.UpdateAppSize();

			if (changeResolution_)
			{
				if (Screen.width == changeResolutionWidth_ && Screen.height == changeResolutionHeight_)
				{
					resolutionScaleRatio_ = changeResolutionScaleRatio_;
					DisplayMetrics.Update();
					BririlinPlugin.ResetResolution();

					// 左下が (0,0)
					Camera.main.orthographicSize = Screen.height/2;
					Camera.main.transform.position = new Vector3(Screen.width/2, Screen.height/2, Camera.main.transform.position.z);

					resolutionChangedWait_ = 10;
					changeResolution_ = false;
				}
			}
		}

		public float GetHalfResolutionScaleRatio()
		{
			int sw = this.GetWidth2();
			int sh = this.GetHeight2();
			int min = sw < sh ? sw : sh;
			// Picks the ratio at which the shorter 100% side holds a whole number of 240-unit
			// steps, rounding half of min/240 up. For a min of 1080: 450, halved to 225, rounded
			// up to 3, giving 240*3*100/1080 ≈ 66.7. Results above 100 are capped at 100.
			int portScreenSize = min * 100 / 240 /*既定スケールが100%*/;
			int halfScreenSize = portScreenSize / 2;
			if (halfScreenSize % 100 > 0)
				halfScreenSize += 100;

			halfScreenSize /= 100;

			float halfScaleRatio = 240 * halfScreenSize * 100.0f / min;
			if (halfScaleRatio > 100)
				halfScaleRatio = 100;

			return halfScaleRatio;
		}
	}
}

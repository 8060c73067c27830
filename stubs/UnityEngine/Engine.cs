// Stand-in for the engine (UnityEngine), which cannot be had here: only the members the project
// calls. Screen, Camera and Application are plain values that the host sets.
using System;

namespace UnityEngine
{
	public class MonoBehaviour
	{
	}

	public enum ScreenOrientation
	{
		Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft
	}

	public enum RuntimePlatform
	{
		OSXPlayer, LinuxPlayer
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public class Transform
	{
		public Vector3 position;
	}

	public class Camera
	{
		public static Camera main = new Camera();
		public float orthographicSize;
		public Transform transform = new Transform();
	}

	public static class Application
	{
		public static string persistentDataPath = System.IO.Path.GetTempPath();
		public static string temporaryCachePath = System.IO.Path.GetTempPath();
		public static string productName = "Game";
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

		// The host ends the program; here the request is only recorded.
		public static void Quit()
		{
			Host.QuitRequested = true;
		}

		// No browser here: the address is printed.
		public static void OpenURL(string url)
		{
			Console.WriteLine("[OpenURL] " + url);
		}
	}

	public static class Screen
	{
		public static int width = 480;
		public static int height = 800;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static int sleepTimeout;
		public static bool autorotateToPortrait = true;
		public static bool fullScreen = true;

		public static void SetResolution(int w, int h, bool full)
		{
			width = w;
			height = h;
			fullScreen = full;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Time
	{
		public static float fixedDeltaTime = 0.02f;
	}

	public static class QualitySettings
	{
		public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

		public static int GetQualityLevel()
		{
			return 0;
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel = "Stand-in";
	}
}

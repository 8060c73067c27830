using System;
using System.IO;
using System.Linq;
using System.Threading;
using bririlin.unity.form;
using bririlin.unity.util;
using java.native;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		// From the save menu: new game, the second start country, the guide's two talk pages and the
		// name 小明; the game screen then opens with the opening talk.
		private static readonly string[] NewGame = {
			"frames 3", "key DownArrow", "key Return", "key RightArrow", "key Return",
			"key Return", "key Return", "text 小明", "tap 200 430", "frames 3" };
		// The talks of the start (3 pages), then 菜单, 系统 and 保存.
		private static readonly string[] Talks = { "key Return", "key Return", "key Return", "frames 10" };
		private static readonly string[] SaveGame = {
			"tap 396 768", "frames 2", "key UpArrow", "key Return", "key Return", "frames 3", "screen" };
		private static readonly string[] Save = Talks.Concat(SaveGame).Concat(new string[] { "quit" }).ToArray();
		// The longer run: GameTests' two single cabins and a restaurant, then hours at
		// sea with guests aboard, into the night.
		private static readonly string[] Voyage = Talks.Concat(GameTests.CabinsAndRestaurant()).Concat(new string[] { "frames 700" }).ToArray();
		// Save (菜单, 系统, 保存, 了解), then 情报, 客船情报 and its 乘船一览.
		private static readonly string[] SaveAndList = SaveGame.Concat(new string[] { "key Return", "frames 2",
			"tap 396 768", "frames 2", "key UpArrow", "key Return", "frames 2", "key DownArrow", "key Return", "frames 2",
			"key DownArrow", "key Return", "frames 2", "screen", "quit" }).ToArray();

		private static string Run(string dir, string[] first, params string[] then)
		{
			return PlayerRun.Run(dir, first.Concat(then).ToArray());
		}

		// The text the screen shows at a position, e.g. "(8,10)" for the date.
		private static string At(string screen, string pos)
		{
			return screen.Split('\n').First(l => l.StartsWith(pos + " ")).Substring(pos.Length + 1).Trim();
		}

		private static Property Record(string dir, int n)
		{
			Property p = new Property(null, null, null, null, null);
			p.Load(File.ReadAllBytes(Path.Combine(dir, "rs0", n.ToString())));
			return p;
		}

		[Fact]
		public void TheSaveMenuOpensAtTheStart()
		{
			string screen = PlayerRun.Run(PlayerRun.NewSaveDir(), "frames 5", "screen", "quit");
			Assert.Contains("继续游戏", screen);
			Assert.Contains("从头开始", screen);
			Assert.Contains("删除存档", screen);
		}

		[Fact]
		public void ANewGameOpensTheGameScreenWithTheOpeningTalk()
		{
			string[] screens = PlayerRun.Screens(Run(PlayerRun.NewSaveDir(), NewGame, "screen", "key Return", "frames 1", "screen", "quit"));
			// The opening event's talk names the captain; the ship's deck and the port are shown.
			Assert.Contains("小明船长，欢迎上船！", screens[0]);
			Assert.Contains("层 椰子国", At(screens[0], "(8,764)"));
			Assert.Equal("1,000,000元", At(screens[0], "(340,10)"));
			Assert.DoesNotContain("继续游戏", screens[0]);
			// The chosen country is the first port.
			Assert.Contains("这艘游轮从椰子国出发", screens[1]);
		}

		// Saved at the start (docked) and after the longer run, then started again, continued and
		// saved again: the same date, money, maps (every chip of every deck: the map records are
		// equal byte for byte) and people (their number; the characters of the boarding list).
		[Fact]
		public void ASavedGameComesBackOnContinue()
		{
			foreach (string[] play in new string[][] { Talks, Voyage })
			{
				string dir = PlayerRun.NewSaveDir();
				string[] saved = PlayerRun.Screens(Run(dir, NewGame, play.Concat(SaveAndList).ToArray()));
				Property before = Record(dir, 1);
				string[] again = PlayerRun.Screens(Run(dir, new string[] { "frames 2", "key Return", "frames 1" }, SaveAndList));
				Property after = Record(dir, 1);
				Assert.Contains("游戏保存完毕", again[0]);
				Assert.Equal(At(saved[0], "(8,10)").Split(' ')[0], At(again[0], "(8,10)").Split(' ')[0]);
				Assert.Equal(before.ints.Take(3), after.ints.Take(3));
				Assert.Matches(@"\) " + before.lngs[0].ToString("N0") + "元", again[0]);
				Assert.Equal(before.lngs[0], after.lngs[0]);
				Assert.Equal(before.bins[1], after.bins[1]);
				Assert.Equal(before.bins[2], after.bins[2]);
				Assert.Equal(before.bins[3].Take(4), after.bins[3].Take(4));
				string list = saved[1].Substring(saved[1].IndexOf("乘船一览\n"));
				Assert.Equal(list, again[1].Substring(again[1].IndexOf("乘船一览\n")));
				Assert.Equal(play == Voyage, list.Contains("人\n"));
			}
		}

		[Fact]
		public void AttractionIsWorkedOutAgainOnContinue()
		{
			// A café (建筑, 工房 two pages left, its second row), then 情报, 设施一览, 全部; saved (菜单, 系统, 保存), then continued.
			string[] list = { "tap 396 768", "frames 2", "tap 100 270", "frames 2", "tap 170 270", "frames 2", "key Return", "frames 2", "screen",
				"tap 396 768", "frames 2", "tap 396 768", "frames 2", "tap 396 768", "frames 2", "tap 396 768", "frames 2" };
			string dir = PlayerRun.NewSaveDir();
			string[] saved = PlayerRun.Screens(Run(dir, PlayerRun.NewGame, new[] { "tap 396 768", "frames 2", "tap 100 70", "frames 2", "key LeftArrow",
				"key LeftArrow", "key DownArrow", "key Return", "frames 2", "key Return", "frames 2", "tap 396 768", "frames 200" }.Concat(list).Concat(new[] { "tap 396 768", "frames 2", "tap 100 320", "frames 2", "tap 170 320", "frames 3", "quit" }).ToArray()));
			string[] again = PlayerRun.Screens(Run(dir, new[] { "frames 2", "key Return", "frames 1" }, list.Concat(new[] { "quit" }).ToArray()));
			Assert.Contains("咖啡厅", saved[0]);
			Assert.Contains("魅力 6", saved[0]);
			Assert.Contains("咖啡厅", again[0]);
			Assert.Contains("魅力 6", again[0]);
		}

		[Fact]
		public void DeletingTheSaveEmptiesItsSlot()
		{
			string dir = PlayerRun.NewSaveDir();
			Run(dir, NewGame, Save);
			// 删除存档, 是; then 继续游戏 finds nothing and the menu stays.
			string screen = PlayerRun.Run(dir, "frames 2", "key UpArrow", "key Return", "frames 1", "screen",
				"key LeftArrow", "key Return", "key DownArrow", "key Return", "frames 1", "screen", "key Return", "frames 1", "screen", "quit");
			string[] screens = PlayerRun.Screens(screen);
			Assert.Contains("消除现有的", screens[0]);
			Assert.Contains("没有存档数据", screens[1]);
			Assert.Contains("继续游戏", screens[2]);
			Assert.DoesNotContain("没有存档数据", screens[2]);
			Assert.Empty(File.ReadAllBytes(Path.Combine(dir, "rs0", "1")));
		}

		[Fact]
		public void AnEmptyNameIsRefusedAndThePanelStaysOpen()
		{
			string[] screens = PlayerRun.Screens(Run(PlayerRun.NewSaveDir(), NewGame.Take(7).ToArray(),
				"tap 200 430", "frames 1", "screen", "tap 8 8", "frames 1", "screen", "quit"));
			Assert.Contains("请输入名称", screens[0]);
			Assert.DoesNotContain("请输入名称", screens[1]);
			Assert.Contains("船长的名字", screens[1]);
			Assert.Contains("决定", screens[1]);
		}
	}

	/// <summary>
	/// The app as the engine drives it, in process: its frame, pause and resume, work handed to its
	/// thread, the plugin bridge and the quit.
	/// </summary>
	[Collection("Framework")]
	public class AppLifecycleTests
	{
		// Counts what the app asks of the forms on the stack.
		private class ProbeForm : FormBase
		{
			public int suspended_, resumed_;

			public ProbeForm() : base(9)
			{
			}

			public override bool Suspend()
			{
				suspended_++;
				return true;
			}

			public override bool Resume()
			{
				resumed_++;
				return true;
			}
		}

		[Fact]
		public void PauseResumeThreadWorkPluginAndQuit()
		{
			FrameworkCollection.Start();
			Application.persistentDataPath = PlayerRun.NewSaveDir();
			Host.QuitRequested = false;
			main.Main app = (main.Main)bririlin.unity.ui.IApplication.GetCurrentApp();
			Player.Open(app);
			Player.Call("Awake");
			Player.Call("Start");
			Player.Frame(EventType.Layout);
			ProbeForm probe = new ProbeForm();
			FormManager.GetInstance().Push(probe);
			Player.Run("pause");
			Assert.Equal(1, probe.suspended_);
			Player.Run("resume");
			Assert.Equal(1, probe.resumed_);

			int ranOn = -1;
			Thread other = new Thread(() => app.RunOnUiThread(() => { ranOn = Thread.CurrentThread.ManagedThreadId; }));
			other.Start();
			other.Join();
			Assert.Equal(-1, ranOn);
			Player.Frame(EventType.Layout);
			Assert.Equal(Thread.CurrentThread.ManagedThreadId, ranOn);

			// The engine's Java bridge gets the call (the stand-in has no Java VM and says so).
			Exception e = Assert.Throws<InvalidOperationException>(() => PluginBase.CallStatic(new AndroidJavaClass("x"), "m"));
			Assert.Contains("no Java VM: m", e.Message);

			// Back on the save menu, its 返回 closes the last form and the app quits.
			FormManager.GetInstance().Pop(probe);
			Player.Run("tap 396 768");
			Assert.Equal(0, FormManager.GetInstance().GetFormsNum());
			Assert.True(Host.QuitRequested);
		}
	}
}

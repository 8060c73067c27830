using System;
using System.Linq;
using bririlin.common.cfg;
using main;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The menus and the screens they open (SubForm), each run from the start of a new game
	/// through the player. The main menu is soft key 8 at the bottom right.
	/// </summary>
	public class MenuTests
	{
		const string Menu = "tap 400 785";

		// The screens printed by each "screen" command, in order.
		static string[] PlayIn(string saveDir, params string[] commands)
		{
			return PlayerRun.Screens(PlayerRun.Run(saveDir, PlayerRun.NewGame.Concat(Keys(commands)).Concat(new[] { "quit" }).ToArray()));
		}

		static string[] Play(params string[] commands)
		{
			return PlayIn(PlayerRun.NewSaveDir(), commands);
		}

		// "Down" is a key held for a frame, then a frame more; other commands as they are.
		static string[] Keys(string[] commands)
		{
			return commands.SelectMany(c => c.Contains(' ') || c == "screen" ? new[] { c } : new[] { "key " + c, "frames 2" }).ToArray();
		}

		[Fact]
		public void MainMenuEntriesOpenTheirScreens()
		{
			string[] s = Play(Menu, "frames 3", "Return", "screen", Menu, "DownArrow", "DownArrow", "Return", "screen",
				Menu, "DownArrow", "Return", "screen", Menu, "DownArrow", "Return", "screen", "LeftArrow",
				"DownArrow", "Return", "screen", "LeftArrow", "DownArrow", "DownArrow", "Return", "screen");
			Assert.Contains("撤去", s[0]);
			Assert.Contains("绘画委托", s[1]);
			Assert.Contains("椰子国", s[2]);
			Assert.Contains("相性辞典", s[3]);
			Assert.Contains("游戏结束", s[4]);
			Assert.Contains("清洁剂", s[5]);
		}

		[Fact]
		public void InfoMenuEntriesOpenTheirScreens()
		{
			string[] s = Play(Menu, "frames 3", "UpArrow", "UpArrow", "Return", "Return", "screen", Menu,
				"DownArrow", "Return", "RightArrow", "screen", Menu, "DownArrow", "Return", "screen", Menu,
				"DownArrow", "DownArrow", "Return", "screen", "Return", "UpArrow", "Return", "screen");
			Assert.Equal(2, s[0].Split("设施一览").Length - 1);
			Assert.Contains("客船情报 2/2", s[1]);
			Assert.Contains("4月和10月可以进行变更", s[2]);
			Assert.Contains("还没有发现相性", s[3]);
			// The ship map is the game screen's map mode: the menus are gone.
			Assert.DoesNotContain("相性辞典", s[4]);
		}

		[Fact]
		public void PurchaseChargesMoneyAndAddsStockOrSaysThereIsNotEnough()
		{
			// Opening the shop runs its first talk (one page).
			string[] s = Play(Menu, "frames 3", "DownArrow", "Return", "Return", "screen", "Return", "screen",
				"UpArrow", "Return", "screen");
			Assert.Contains("清洁剂 (0)", s[0]);
			Assert.Contains("999,500元", s[1]);
			Assert.Contains("清洁剂 (1)", s[1]);
			Assert.Contains("游艇", s[2]);
			Assert.Contains("金钱不足", s[2]);
		}

		[Fact]
		public void InvestmentsStartAndAFourthIsRefused()
		{
			string[] s = Play(Menu, "frames 3", "DownArrow", "DownArrow", "Return",
				"DownArrow", "DownArrow", "Return", "Return", "Return",
				"DownArrow", "DownArrow", "Return", "Return", "Return", "DownArrow", "Return", "Return", "Return",
				"screen", "UpArrow", "UpArrow", "Return", "screen");
			Assert.Contains("992,000元", s[0]);
			Assert.Equal(3, s[0].Split("投资中").Length - 1);
			Assert.Contains("已经同时投资了三个项目", s[1]);
		}

		[Fact]
		public void IndustrySelectInvestsInTheChosenCountry()
		{
			string[] s = Play(Menu, "frames 3", "DownArrow", "DownArrow", "Return", "Return", "Return",
				"DownArrow", "Return", "screen", "Return", "screen");
			Assert.Contains("向椰子国的产业", s[0]);
			Assert.Contains("940,000元", s[1]);
			Assert.Contains("投资中", s[1]);
		}

		[Fact]
		public void SettingsAreKeptAfterARestart()
		{
			string dir = PlayerRun.NewSaveDir();
			PlayIn(dir, Menu, "frames 3", "UpArrow", "Return", "DownArrow", "Return", "UpArrow", "UpArrow",
				"RightArrow", "Return");
			string[] s = PlayIn(dir, "screen");
			Assert.Contains("10,000美元", s[0]);
		}

		[Fact]
		public void HowToPlayPagesThrough()
		{
			string[] s = Play(Menu, "frames 3", "UpArrow", "Return", "DownArrow", "DownArrow", "Return", "screen",
				"Return", "screen", "Return", "Return", "Return", "Return", "screen");
			Assert.Contains("游戏方法 1/5", s[0]);
			Assert.Contains("游戏方法 2/5", s[1]);
			Assert.DoesNotContain("游戏方法 5/5", s[2]);
			Assert.Contains("高分记录", s[2]);
		}

		// Builds a single room at the cursor and a double room a cell to its right (build list,
		// category 0, the last two entries).
		static readonly string[] TwoRooms = {
			Menu, "frames 3", "Return", "UpArrow", "UpArrow", "Return", "Return", Menu,
			Menu, "frames 3", "Return", "UpArrow", "Return", "RightArrow", "RightArrow", "RightArrow", "RightArrow",
			"RightArrow", "RightArrow", "RightArrow", "RightArrow", "RightArrow", "RightArrow", "RightArrow",
			"RightArrow", "RightArrow", "RightArrow", "RightArrow", "Return", Menu,
		};

		// Info menu, its facility list, "all" facilities.
		static readonly string[] AllFacilities = { Menu, "frames 3", "UpArrow", "UpArrow", "Return", "Return", "Return" };

		[Fact]
		public void FacilityListCatchesTheChosenFacility()
		{
			string[] s = Play(TwoRooms.Concat(AllFacilities).Concat(new[] { "screen", "DownArrow", "Return", "screen" }).ToArray());
			Assert.Contains("双人客房", s[0]);
			Assert.Contains("设施一览", s[0]);
			// The menus close and the game screen glides to the facility.
			Assert.DoesNotContain("设施一览", s[1]);
			Assert.DoesNotContain("菜单", s[1]);
		}

		[Fact]
		public void TheTop10ListCatchesAFacilityAndTheGameRunsOn()
		{
			// 情报, 客船情报, 魅力TOP10 over the two rooms; SELECT catches the first one.
			string[] s = Play(TwoRooms.Concat(new[] { Menu, "frames 3", "tap 100 270", "frames 3", "tap 160 320", "frames 3", "Return",
				"Return", "screen", "frames 300", "screen" }).ToArray());
			Assert.Contains("追踪", s[0]);
			Assert.DoesNotContain("魅力TOP10", s[0]);
			// The menus are closed, the clock runs and the soft keys are back.
			Assert.Contains("菜单", s[1]);
			Assert.NotEqual(s[0].Split('\n')[0], s[1].Split('\n')[0]);
		}

		// The cursor a number of steps one way, then another, then SELECT (a key moves it 2 px).
		static string[] Steps(string first, int n, string then, int m)
		{
			return Enumerable.Repeat("key " + first, n).Concat(Enumerable.Repeat("key " + then, m)).Concat(new[] { "key Return", "frames 2" }).ToArray();
		}

		[Fact]
		public void ACombinationIsFoundWhenTheMainFacilityIsBuiltFirst()
		{
			// A restaurant at the cursor, then five cafés around it (工房, its first two rows); the dictionary once all are finished.
			string[] s = Play(new[] { Menu, "frames 3", "key Return", "key RightArrow", "key Return", "frames 2", "key Return", "frames 2", Menu, "frames 2",
				Menu, "frames 3", "key Return", "key RightArrow", "key DownArrow", "key Return", "frames 2" }
				.Concat(Steps("RightArrow", 11, "DownArrow", 5)).Concat(Steps("RightArrow", 11, "UpArrow", 5)).Concat(Steps("RightArrow", 11, "UpArrow", 5))
				.Concat(Steps("LeftArrow", 11, "UpArrow", 6)).Concat(Steps("LeftArrow", 11, "DownArrow", 5))
				.Concat(new[] { Menu, "frames 600", Menu, "frames 3", "tap 100 270", "frames 3", "tap 160 470", "frames 3", "screen" }).ToArray());
			Assert.Contains("相性辞典 1/3", s[0]);
			Assert.Contains("组合1", s[0]);
			Assert.DoesNotContain("还没有发现相性", s[0]);
		}

		[Fact]
		public void SortReordersTheFacilityList()
		{
			string[] s = Play(TwoRooms.Concat(AllFacilities).Concat(new[] { "RightArrow", "screen", "tap 40 785", "frames 2",
				"DownArrow", "DownArrow", "Return", "screen", "Return", "screen" }).ToArray());
			Assert.True(s[0].IndexOf("3,000元") < s[0].IndexOf("5,000元"));
			Assert.True(s[1].IndexOf("5,000元") < s[1].IndexOf("3,000元"));
			Assert.True(s[2].IndexOf("3,000元") < s[2].IndexOf("5,000元"));
		}

		[Fact]
		public void UseItemRaisesTheFacility()
		{
			// Buy a cleaner (after the shop's first talk), build a single room, open its info.
			string[] s = Play(Menu, "frames 3", "DownArrow", "Return", "Return", "Return", Menu, "UpArrow", "Return",
				"UpArrow", "UpArrow", "Return", "Return", Menu, "Return", "screen", "Return", "screen", "Return",
				"frames 120", "screen", "Return", "screen");
			Assert.Contains("¥3,000", s[0]);
			Assert.Contains("清洁剂", s[1]);
			Assert.Contains("海报", s[1]);
			Assert.Contains("品质和收费上升了！！", s[2]);
			Assert.Contains("¥3,100", s[3]);
		}

		[Fact]
		public void TappingAMenuRowOpensItsScreen()
		{
			// The main menu is drawn at its place on the screen; its fourth row, 外国, takes the tap there.
			string[] s = Play(Menu, "frames 3", "tap 100 220", "frames 3", "screen");
			Assert.Contains("外国 1/2", s[0]);
		}

		[Fact]
		public void TappingTheBuildListsTabArrowsAndRowsChoosesThem()
		{
			// 建筑: > beside the title, then < twice (环境, then around to 观光); then its third row, 泳池.
			string[] s = Play(Menu, "frames 3", "Return", "tap 440 134", "frames 2", "screen", "tap 36 134", "frames 2",
				"tap 36 134", "frames 2", "screen", "tap 120 256", "frames 2", "screen");
			Assert.Contains("工房", s[0]);
			Assert.Contains("餐厅", s[0]);
			Assert.Contains("观光", s[1]);
			Assert.Contains("游戏厅", s[1]);
			Assert.Contains("建造 泳池", s[2]);
		}
	}

	/// <summary>
	/// The cruise plan change of April and what its confirmation brings, run in-process with
	/// DebugTests' driver: the debug menu's month row moves the date, as a test can't wait months.
	/// </summary>
	[Collection("Framework")]
	public class CruisePlanTests : IDisposable
	{
		// March, after the script given: the ship leaves the start port on the month's last day, and
		// at 04:50 of April at sea the plan change opens.
		static void OpenCruisePlanChange(int[] script)
		{
			DebugTests.OpenDebugMenu(false).ExecuteScript(script, false, null, null, null);
			DebugTests.Key(KeyCode.DownArrow, 2);
			DebugTests.Key(KeyCode.RightArrow, 2);
			DebugTests.Tap("返回");
			for (int i = 0; i < 2500 && !DebugTests.Shows("游轮计划的变更（上半期）"); i++)
				DebugTests.Frame(EventType.Layout);
		}

		// The plan change's second stop becomes 沙漠国, and the plan is confirmed.
		static void ChangeCruisePlan()
		{
			OpenCruisePlanChange(null);
			DebugTests.Key(KeyCode.RightArrow);
			DebugTests.Key(KeyCode.Return);
			DebugTests.Key(KeyCode.DownArrow);
			DebugTests.Key(KeyCode.Return);
			DebugTests.Tap("完成");
			DebugTests.Key(KeyCode.Return);
		}

		public void Dispose()
		{
			Config.DEBUG = false;
		}

		[Fact]
		public void ACruisePlanChangeIsKept()
		{
			ChangeCruisePlan();
			// The screens that the confirmation brings close on select; then the info menu's cruise plan.
			DebugTests.Key(KeyCode.Return, 3);
			DebugTests.Tap("菜单");
			DebugTests.Key(KeyCode.UpArrow, 2);
			DebugTests.Key(KeyCode.Return);
			DebugTests.Key(KeyCode.DownArrow, 2);
			DebugTests.Key(KeyCode.Return);
			Assert.True(DebugTests.Shows("4月和10月可以进行变更"));
			Assert.True(DebugTests.Shows("沙漠国"));
			Assert.False(DebugTests.Shows("椰子国"));
		}

		[Fact]
		public void AStopAddedByTheScriptsShowsUnsetInThePlanChange()
		{
			// Script op 33 gives the plan a third stop, unset until one is picked.
			OpenCruisePlanChange(new[] { 33 });
			Assert.True(DebugTests.Shows("游轮计划的变更（上半期）"));
			Assert.True(DebugTests.Shows("观光地未设定"));
		}

		[Fact]
		public void NewCustomersAndDiplomacyFollowTheNewPlan()
		{
			// Event 221's script: op 12 brings two locked tourists; then row 256 opens the last country (op 38-1).
			ChangeCruisePlan();
			Assert.True(DebugTests.Shows("新的顾客 1/2"));
			Assert.True(DebugTests.Shows("冰雪游客甲成为了顾客"));
			DebugTests.Key(KeyCode.Return);
			Assert.True(DebugTests.Shows("冰雪游客乙成为了顾客"));
			DebugTests.Key(KeyCode.Return);
			Assert.True(DebugTests.Shows("和梦之国建立了外交关系"));
			DebugTests.Key(KeyCode.Return);
			Assert.True(DebugTests.Shows("菜单"));
			Assert.Equal(2, AppData.GetInstance().countryData_[11].state_);
		}
	}
}

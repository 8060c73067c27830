using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.ui;
using data;
using form;
using main;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The debug menu of a debug build, run in-process as the player runs main.Main (the test sets
	/// Config.DEBUG after Awake; MyConfig stays a release build).
	/// </summary>
	[Collection("Framework")]
	public class DebugTests : IDisposable
	{
		// One engine frame through the player's loop: the input event, then the repaint.
		internal static void Frame(EventType input)
		{
			Player.Frame(input);
		}

		internal static void Key(KeyCode k, int times = 1)
		{
			for (; times > 0; times--)
				Player.Run("key " + k);
		}

		internal static void Tap(string label)
		{
			Host.Drawn d = Host.Frame.Find(x => x.text == label);
			Player.Run("tap " + (d.x + 4) + " " + (d.y + 4));
		}

		internal static bool Shows(string text)
		{
			return Host.Frame.Exists(d => d.text == text);
		}

		static string Texts(string prefix)
		{
			return Host.Frame.Find(d => d.text != null && d.text.StartsWith(prefix)).text;
		}

		// The value of a viewer's row, without the marks of the selected row.
		static string Strip(string row)
		{
			return row.Replace("<", "").Replace(">", "").Replace(" ", "");
		}

		static FormBase Current()
		{
			return FormManager.GetInstance().GetCurrentForm();
		}

		// The app started in process as the player starts it, on the save folder given or a new one (returned).
		internal static string StartApp(string dir = null)
		{
			FormManager.GetInstance().RemoveAllForms();
			dir = dir ?? PlayerRun.NewSaveDir();
			Application.persistentDataPath = dir;
			// A new player has no quit pending (the trial's end test leaves one).
			Host.QuitRequested = false;
			Player.Open(new Main());
			Player.Call("Awake");
			Player.Call("Start");
			return dir;
		}

		// A new game from the save menu, in a debug build: F1 opens the debug menu over the game.
		internal static AppData OpenDebugMenu(bool ptw)
		{
			FormManager.GetInstance().RemoveAllForms();
			Application.persistentDataPath = PlayerRun.NewSaveDir();
			Player.Open(new Main());
			Player.Call("Awake");
			Config.PTW = ptw;
			Player.Call("Start");
			Key(KeyCode.DownArrow);
			// New game, the first country, its talks, the captain's name, then the talks up to the game.
			for (int i = 0; i < 30 && !Host.Frame.Exists(d => d.kind == "field"); i++)
				Key(KeyCode.Return);
			Host.TypedText = "A";
			Frame(EventType.Repaint);
			Tap("决定");
			AppData apdat = AppData.GetInstance();
			for (int i = 0; i < 30 && Current() != apdat.frmGame_; i++)
				Key(KeyCode.Return);
			// A release build has no debug menu.
			Key(KeyCode.F1);
			Assert.Same(apdat.frmGame_, Current());
			Config.DEBUG = true;
			Key(KeyCode.F1);
			Assert.IsType<DebugForm>(Current());
			return apdat;
		}

		public void Dispose()
		{
			Config.DEBUG = Config.PTW = false;
		}

		[Fact]
		public void MoneyYearAndMonthRowsStepTheSave()
		{
			AppData apdat = OpenDebugMenu(false);
			Key(KeyCode.RightArrow, 2);
			Key(KeyCode.LeftArrow);
			Assert.True(Shows("1,100,000元"));
			Assert.Equal(1100000, apdat.save_.lngs[0]);
			Key(KeyCode.DownArrow);
			Key(KeyCode.LeftArrow);
			Assert.True(Shows("1 年"));
			Key(KeyCode.RightArrow);
			Assert.True(Shows("2 年"));
			// The month stops at December.
			Key(KeyCode.DownArrow);
			Key(KeyCode.RightArrow, 13);
			Assert.True(Shows("12 月"));
			// The soft key closes the menu.
			Tap("返回");
			Assert.IsNotType<DebugForm>(Current());
		}

		[Fact]
		public void UnlockRowsOpenEverything()
		{
			AppData apdat = OpenDebugMenu(false);
			int stock = apdat.itemData_[0].stock_;
			Key(KeyCode.DownArrow, 2);
			for (int row = 3; row <= 11; row++)
			{
				Key(KeyCode.DownArrow);
				Key(KeyCode.Return);
			}
			Assert.True(Shows("究极设施"));
			Assert.All(apdat.chipModels_, m => Assert.True(m == null || !m.Check(ChipModel.PRESENT) || m.state_ == ChipModel.SELECT));
			Assert.All(apdat.investData_, d => Assert.NotEqual(InvestData.STATE_HIDDEN, d.state_));
			Assert.All(apdat.countryData_, c => Assert.Equal(CountryData.STATE_VISITABLE, c.state_));
			Assert.All(apdat.bonusData_, b => Assert.Equal(BonusData.STATE_UNLOCKED, b.state_));
			Assert.Equal(stock + 50, apdat.itemData_[0].stock_);
			Assert.Equal(255, apdat.save_.ints[SaveData.STATUS_GROUP] & 255);
			ChipModel product = Array.Find(apdat.chipModels_, m => m != null && m.Check(ChipModel.PRODUCT));
			Assert.Equal(500, product.extraQuality_);
			Assert.Equal(product.chargeMax_, product.GetInitialCharge() + product.extraCharge_);
		}

		[Fact]
		public void ViewersPageThroughTheirListsAndShipIsMaximised()
		{
			AppData apdat = OpenDebugMenu(false);
			string first = apdat.countryData_[apdat.save_.ints[SaveData.STATUS_COUNTRY]].name_;
			Key(KeyCode.DownArrow, 12);
			Key(KeyCode.Return);
			Assert.True(Shows("国家  << " + first + " >>"));
			Key(KeyCode.RightArrow);
			Assert.False(Shows("国家  << " + first + " >>"));
			Tap("返回");
			Key(KeyCode.DownArrow);
			Key(KeyCode.Return);
			Key(KeyCode.RightArrow);
			Assert.True(Shows("角色  <<  1 >>"));
			// Back past the first: the last one, drawn with the common layout.
			Key(KeyCode.LeftArrow, 2);
			Assert.DoesNotContain(" 0 >>", Texts("角色"));
			Tap("返回");
			Key(KeyCode.DownArrow);
			Key(KeyCode.Return);
			string head = Texts("头"), body = Texts("身体");
			Key(KeyCode.RightArrow);
			Key(KeyCode.DownArrow);
			Key(KeyCode.RightArrow);
			Assert.NotEqual(Strip(head), Strip(Texts("头")));
			Assert.NotEqual(Strip(body), Strip(Texts("身体")));
			Tap("返回");
			int decks = apdat.maps_[0].deck_.Length;
			Key(KeyCode.DownArrow);
			Key(KeyCode.Return);
			Assert.True(Shows("船的规模上升了"));
			Assert.Equal(decks + 2, apdat.maps_[0].deck_.Length);
			Tap("返回");
			Assert.IsNotType<DebugForm>(Current());
		}

		[Fact]
		public void TheTrialEndsWithItsFourTalksInOrderThenOpensTheShopAndQuits()
		{
			OpenDebugMenu(false);
			// Year 2, month 3 on the bar: the trial's last day (year 1, month 2, day 3) ends a day and a half on.
			Key(KeyCode.DownArrow);
			Key(KeyCode.RightArrow);
			Key(KeyCode.DownArrow);
			Key(KeyCode.RightArrow, 2);
			Tap("返回");
			for (int i = 0; i < 3000 && !Shows("辛苦你了。"); i++)
				Frame(EventType.Layout);
			foreach (string talk in new[] { "此外，制品版没有年数限制，玩", "往后可以访问正式版的网站了。", "那么，让我们再会吧。" })
			{
				Key(KeyCode.Return);
				Assert.True(Shows(talk));
			}
			System.IO.StringWriter printed = new System.IO.StringWriter();
			Console.SetOut(printed);
			Host.QuitRequested = false;
			Key(KeyCode.Return);
			Frame(EventType.Layout);
			Console.SetOut(new System.IO.StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
			Assert.Equal(0, FormManager.GetInstance().GetFormsNum());
			Assert.Contains("[OpenURL] market://details?id=", printed.ToString());
			Assert.True(Host.QuitRequested);
		}

		[Fact]
		public void BuildingIsRefusedWithoutMoneyAndClearsTheNewMarkOfAnObtainedModel()
		{
			AppData apdat = OpenDebugMenu(false);
			// Every facility obtained (the massage room and the karaoke are new), and no money.
			Key(KeyCode.DownArrow, 3);
			Key(KeyCode.Return);
			Key(KeyCode.UpArrow, 3);
			Key(KeyCode.LeftArrow, 10);
			Tap("返回");
			Frame(EventType.Layout);
			Assert.True(apdat.chipModels_[66].new_ && apdat.chipModels_[77].new_);
			// Build menu, sightseeing, the massage room.
			Tap("菜单");
			Key(KeyCode.Return);
			Key(KeyCode.RightArrow, 2);
			Key(KeyCode.DownArrow, 4);
			Key(KeyCode.Return);
			Assert.Contains("建造 按摩室 10,000元", Texts("2层"));
			Key(KeyCode.Return);
			Assert.True(Shows("资金不足"));
			Key(KeyCode.Return);
			Assert.True(apdat.chipModels_[66].new_);
			// With 100,000 it is built: its NEW mark goes, the karaoke keeps its own.
			Key(KeyCode.F1);
			Key(KeyCode.RightArrow);
			Tap("返回");
			Key(KeyCode.Return);
			Assert.Equal(90000, apdat.save_.lngs[0]);
			Assert.False(apdat.chipModels_[66].new_);
			Assert.True(apdat.chipModels_[77].new_);
		}

		[Fact]
		public void TheEndingFlagInTheSystemSaveLetsF2DoubleTheClock()
		{
			// The year-15 ending sets the flag, but the trial ends first: the program's own SaveSystem writes it here.
			string dir = StartApp();
			AppData.GetInstance().sysSave_.ints[11] = 1;
			AppData.GetInstance().SaveSystem();
			List<string> c = new List<string>(PlayerRun.NewGame);
			c.AddRange(new[] { "screen", "key F2", "frames 99", "screen", "key F2", "frames 99", "screen", "quit" });
			string[] screens = PlayerRun.Screens(PlayerRun.Run(dir, c.ToArray()));
			// 100 frames of 200 seconds, then of 100 again (read to the minute).
			Assert.InRange(Clock(screens[1]) - Clock(screens[0]), 19700, 20300);
			Assert.InRange(Clock(screens[2]) - Clock(screens[1]), 9700, 10300);
		}

		// The bar's time of day in seconds, to the minute.
		static int Clock(string screen)
		{
			Match m = Regex.Match(screen, @"周 (\d+):(\d+)");
			return int.Parse(m.Groups[1].Value) * 3600 + int.Parse(m.Groups[2].Value) * 60;
		}

		[Fact]
		public void PtwRowsOpenTheTalkNewsAndEventPreviews()
		{
			OpenDebugMenu(true);
			int[] types = { SubForm.TYPE_EVENT, SubForm.TYPE_NEWS, SubForm.TYPE_TALK };
			foreach (int type in types)
			{
				Key(KeyCode.UpArrow);
				Key(KeyCode.Return);
				Assert.Equal(type, ((SubForm)Current()).type_);
				FormManager.GetInstance().Pop();
			}
		}

		[Fact]
		public void TheShipMapDrawsABoxPerCellOfTheChosenDeck()
		{
			// 菜单 > 情报 > 船内地图 from a new game (release build), then UP to the next deck. A cell is
			// MINI_SIZE_W × MINI_SIZE_H (11 × 6) on the game screen, drawn twice as large.
			StartApp();
			foreach (string c in PlayerRun.NewGame)
				Player.Run(c);
			Player.Run("tap 400 780");
			Key(KeyCode.DownArrow, 4);
			Key(KeyCode.Return);
			Key(KeyCode.DownArrow, 3);
			Key(KeyCode.Return);
			game.Deck[] decks = AppData.GetInstance().maps_[0].deck_;
			for (int d = 1; d <= 2; d++)
			{
				int cells = 0;
				foreach (game.MapChip[] row in decks[d].mapchips_)
					cells += Array.FindAll(row, c => c != null).Length;
				Assert.True(Shows((d + 1) + "层 樱花国 船内地图"));
				Assert.Equal(cells, Host.Frame.FindAll(b => b.kind == "box" && b.w == 22 && b.h == 12).Count);
				Key(KeyCode.UpArrow);
			}
		}
	}
}

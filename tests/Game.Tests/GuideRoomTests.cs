using System;
using System.Collections.Generic;
using System.Linq;
using data;
using form;
using main;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The guide room (GameForm state 7) for a guest: the examiner who boards at the start port.</summary>
	[Collection("Framework")]
	public class GuideRoomTests
	{
		static AppData ExaminerComesAboard()
		{
			AppData apdat = AppData.GetInstance();
			apdat.sysSave_.bins[2] = new byte[apdat.characters_.Length];
			apdat.sysSave_.bins[2][28] = apdat.sysSave_.bins[2][29] = 255;
			apdat.SaveSystem();
			return apdat;
		}

		[Fact]
		public void TheExaminerIsLodgedInTheCabinChosenInTheGuideRoom()
		{
			// A system save carried over from an earlier game, written by the program's own SaveSystem: a new game
			// gives two 沙漠国 tourists a fifth of their stored 255 fans, 3 popularity tiers each. At 樱花国's next
			// visit ReserveEmbarkCustomer then takes at least 4 passengers, one each for all four candidates
			// (king, two tourists, the examiner) before any gets a second.
			string dir = DebugTests.StartApp();
			ExaminerComesAboard();
			// Four single cabins, the cursor 12 steps above the fourth; taps at the view's centre close the talks
			// and leave the cursor where it is.
			List<string> c = new List<string>(PlayerRun.NewGame);
			c.AddRange(GameTests.SingleCabins(4));
			string[] down = new string[12];
			for (int i = 0; i < 12; i++)
			{
				c.Add("key UpArrow");
				down[i] = "key DownArrow";
			}
			// Back at 樱花国 (2nd month, 4th week) the examiner reaches the front desk; the guide room stops the clock.
			for (int i = 0; i < 55; i++)
				c.AddRange(new[] { "frames 100", "tap 240 424" });
			c.Add("screen");
			c.AddRange(down);
			c.AddRange(new[] { "frames 50", "screen", "key Return", "frames 2", "screen", "quit" });
			string[] screens = PlayerRun.Screens(PlayerRun.Run(dir, c.ToArray()));
			Assert.Contains("2月4周", screens[0]);
			Assert.Contains("樱花国 客舱引导", screens[0]);
			Assert.Contains("请选择审查员住宿的房间", screens[0]);
			Assert.Contains("自动", screens[0]);
			// Resting on the fourth cabin shows it; SELECT lodges him there and the clock runs again.
			Assert.Contains("单人客房 客房4号", screens[1]);
			Assert.DoesNotContain("客舱引导", screens[2]);
			Assert.Contains("菜单", screens[2]);
			Assert.NotEqual(screens[1].Split('\n')[0], screens[2].Split('\n')[0]);
		}

		[Fact]
		public void AnInvitedGuestStillOnThePierAtMidnightIsFlownInAgainAtTheNextPort()
		{
			// A heliport, two single cabins and a restaurant; the invitation booked at sea on 2月1周. Its guest lands
			// at 樱花国 on 2月3周 while the examiner, his room prompt cancelled with 返回, holds the front desk.
			DebugTests.StartApp();
			AppData apdat = ExaminerComesAboard();
			List<string> c = new List<string>(PlayerRun.NewGame);
			c.AddRange(GameTests.HeliportCabinsAndRestaurant());
			c.Add("frames 1500");
			c.AddRange(GameTests.BookInvite());
			foreach (string line in c)
				Player.Run(line);
			InvestData invite = Array.Find(apdat.investData_, d => d.state_ == 2);
			List<string> came = new List<string>();
			bool cancelled = false;
			for (int f = 0; f < 8000 && invite.state_ != 1; f++)
			{
				if (DebugTests.Shows("请选择审查员住宿的房间"))
				{
					// 返回 the first time, 自动 after.
					Player.Run(cancelled ? "tap 156 768" : "tap 396 768");
					cancelled = true;
				}
				else if (DebugTests.Shows("神秘旅客来了"))
				{
					came.Add(Host.Frame.Find(d => d.y == 764 && d.text != null).text.Trim());
					Player.Run("key Return");
				}
				else
					Player.Run(f % 20 == 0 ? "tap 240 300" : "frames 1");
			}
			Assert.True(cancelled);
			// At midnight the guest leaves the pier and the invitation waits again: the next port's flight brings
			// the guest, who boards and leaves from the heliport.
			Assert.Equal(new[] { "2层 樱花国", "2层 椰子国" }, came);
			Assert.Equal(1, invite.state_);
		}

		[Fact]
		public void AnImprovedExamRankGrantsOnlyTheBonusItemsOfTheRanksNewlyReached()
		{
			// The best rank so far is 2, whose 1 item 8 was granted then; a total of 450 reaches rank 4 (1 item 9).
			DebugTests.StartApp();
			foreach (string line in PlayerRun.NewGame)
				Player.Run(line);
			AppData apdat = AppData.GetInstance();
			apdat.examSection_ = 0;
			apdat.greatestExamRank_[0] = 2;
			apdat.examScore_ = new[] { 450, 0, 0, 0 };
			apdat.examMaxScore_ = new[] { 500, 0, 0, 0 };
			apdat.Push(new SubForm(SubForm.TYPE_GUIDEBOOK));
			for (int i = 0; i < 50 && apdat.greatestExamRank_[0] == 2; i++)
				Player.Run("key Return");
			Assert.Equal(4, apdat.greatestExamRank_[0]);
			int[][] bonuses = Enumerable.Range(0, apdat.popupScriptBuffer_.Size()).Select(i => (int[])((object[])apdat.popupScriptBuffer_.ElementAt(i))[0]).ToArray();
			Assert.Equal(new[] { new[] { 6, 9, 1 } }, bonuses);
		}
	}
}

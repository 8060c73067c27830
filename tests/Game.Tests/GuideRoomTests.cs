using System.Collections.Generic;
using main;
using Xunit;

namespace Game.Tests
{
	/// <summary>The guide room (GameForm state 7) for a guest: the examiner who boards at the start port.</summary>
	[Collection("Framework")]
	public class GuideRoomTests
	{
		[Fact]
		public void TheExaminerIsLodgedInTheCabinChosenInTheGuideRoom()
		{
			// A system save carried over from an earlier game, written by the program's own SaveSystem: a new game
			// gives two 沙漠国 tourists a fifth of their stored 255 fans, 3 popularity tiers each. At 樱花国's next
			// visit ReserveEmbarkCustomer then takes at least 4 passengers, one each for all four candidates
			// (king, two tourists, the examiner) before any gets a second.
			string dir = DebugTests.StartApp();
			AppData apdat = AppData.GetInstance();
			apdat.sysSave_.bins[2] = new byte[apdat.characters_.Length];
			apdat.sysSave_.bins[2][28] = apdat.sysSave_.bins[2][29] = 255;
			apdat.SaveSystem();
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
	}
}

using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	/// <summary>The game screen's states, each run from a new game through the player.</summary>
	public class GameTests
	{
		// Menu, build list, category steps to the right, then the entry downs.
		internal static string[] Build(int category, int down)
		{
			List<string> c = new List<string> { "tap 400 780", "frames 2", "key Return", "frames 2" };
			for (int i = 0; i < category; i++) c.Add("key RightArrow");
			for (int i = 0; i < down; i++) c.Add("key DownArrow");
			c.Add("key Return");
			c.Add("frames 2");
			return c.ToArray();
		}

		static string Run(params string[][] parts)
		{
			List<string> c = new List<string>(PlayerRun.NewGame);
			foreach (string[] p in parts) c.AddRange(p);
			c.Add("quit");
			return PlayerRun.Run(PlayerRun.NewSaveDir(), c.ToArray());
		}

		static string[] Screens(params string[][] parts)
		{
			return PlayerRun.Screens(Run(parts));
		}

		static string[] S(params string[] c)
		{
			return c;
		}

		[Fact]
		public void TheClockTheCalendarAndThePortsRun()
		{
			string[] screens = Screens(S("screen", "frames 3000", "screen"));
			Assert.Contains("1年1月3周 7:3", screens[0]);
			Assert.Contains("樱花国", screens[0]);
			// Three days on: the ship has left the start port and reached the next one.
			Assert.Contains("1年2月1周 12:", screens[1]);
			Assert.Contains("椰子国", screens[1]);
		}

		[Fact]
		public void BuildChargesEachFacilityAndRefusesAnOverlap()
		{
			string[] screens = Screens(Build(1, 0), S("key Return", "frames 2", "screen", "key Return", "frames 2", "screen",
				"key Return", "tap 300 400", "key Return", "frames 2", "screen"));
			Assert.Contains("建造 餐厅 6,000元", screens[0]);
			Assert.Contains("994,000元", screens[0]);
			Assert.Contains("和其他设施重叠了", screens[1]);
			Assert.Contains("988,000元", screens[2]);
		}
			// Cursor steps of 2 game pixels; 11 to the left is the next cell.
		static string[] Keys(string key, int n)
		{
			List<string> c = new List<string>();
			for (int i = 0; i < n; i++) c.Add("key " + key);
			return c.ToArray();
		}

		[Fact]
		public void DestructChargesItsCostAndGivesAStockedModelBack()
		{
			// A restaurant, and beside it one of the two stocked carpets; both are removed again.
			string[] screens = Screens(Build(1, 0), S("key Return", "frames 2", "tap 400 780", "frames 2"),
				Build(0, 2), Keys("LeftArrow", 11), S("key Return", "frames 2", "screen", "tap 400 780", "frames 2"),
				Build(0, 1), S("screen", "key Return", "frames 2"), Keys("RightArrow", 11), S("key Return", "frames 2", "screen",
				"tap 400 780", "frames 2", "tap 400 780", "frames 2", "key Return", "frames 2", "screen", "key Return", "frames 2", "screen"));
			Assert.Contains("建造 地毯", screens[0]);
			Assert.Contains("994,000元", screens[0]);
			Assert.Contains("撤去", screens[1]);
			// The carpet costs nothing to remove and goes back to the stock; the restaurant costs 1,200.
			Assert.Contains("992,800元", screens[2]);
			Assert.Contains("地毯", screens[3]);
			Assert.Contains("2个", screens[3]);
			// The emptied cells show their floor again: build mode opens over them.
			Assert.Contains("建造 喷泉 3,000元", screens[4]);
		}

		[Fact]
		public void ARoadFillsTheRectangleBetweenItsTwoCornersAndBecomesTheCellsGround()
		{
			// Deck floor at 200 a cell; soft 18 drops the first corner. Corners (9,2) and (11,4), then (10,3) and (12,5).
			string[] screens = Screens(Build(0, 4), S("tap 462 260", "key Return", "frames 2", "screen", "tap 396 768", "frames 2", "screen",
				"key Return", "frames 2", "tap 240 512", "key Return", "frames 2", "screen",
				"tap 240 380", "key Return", "frames 2", "tap 240 512", "key Return", "frames 2", "screen",
				"tap 396 768", "frames 2", "tap 284 314", "key Return", "frames 2", "screen"));
			Assert.Contains("道路 甲板 200元", screens[0]);
			Assert.Contains("初期化", screens[0]);
			Assert.Contains("返回", screens[1]);
			Assert.Contains("998,200元", screens[2]);
			// Over the new road only the four cells still bare are charged.
			Assert.Contains("997,400元", screens[3]);
			// A paved cell's info names the road.
			Assert.Contains("设施情报", screens[4]);
			Assert.Contains("甲板", screens[4]);
			Assert.DoesNotContain("地板", screens[4]);
		}

		[Fact]
		public void RemovingARoadRectangleChargesEachRoadCellsRemoval()
		{
			// A 3x3 deck road, (9,2) to (11,4), then removed from (11,4) up to (9,2): 40 a cell.
			string[] screens = Screens(Build(0, 4), S("tap 462 260", "key Return", "frames 2", "tap 240 512", "key Return", "frames 2",
				"screen", "tap 396 768", "frames 2"), Build(0, 1), S("key Return", "frames 2"), Keys("UpArrow", 22),
				S("key Return", "frames 2", "screen"));
			Assert.Contains("998,200元", screens[0]);
			Assert.Contains("997,840元", screens[1]);
		}

		[Fact]
		public void AFacilityMovesWithItsNameForAFlatCharge()
		{
			string[] screens = Screens(Build(1, 0), S("key Return", "frames 2", "tap 400 780", "frames 2"),
				Build(0, 3), S("key Return", "frames 2", "screen", "tap 300 400", "key Return", "frames 2", "screen",
				"tap 400 780", "frames 2", "key Return", "frames 2", "screen"));
			Assert.Contains("移动 餐厅", screens[0]);
			Assert.Contains("974,000元", screens[1]);
			// SELECT on the moved restaurant opens its info with the name it had.
			Assert.Contains("设施情报 1/4", screens[2]);
			Assert.Contains("餐厅1号", screens[2]);
		}
			[Fact]
		public void AStairwayIsRefusedOutdoorsAndBuiltIndoors()
		{
			// The first cell is on the open deck outside; the taps move the cursor into the cabin block.
			string[] screens = Screens(Build(0, 10), S("key Return", "frames 2", "key Return", "frames 2", "screen",
				"key Return", "frames 2", "tap 400 780", "frames 2", "screen",
				"tap 40 502", "tap 2 424", "frames 2", "key Return", "frames 2", "screen", "key Return", "frames 2", "screen"));
			Assert.Contains("3层 樱花国 楼梯建造 楼梯 3,000元", screens[0]);
			Assert.Contains("室外无法进行建造", screens[0]);
			Assert.Contains("2层 樱花国 建造 楼梯", screens[1]);
			Assert.Contains("楼梯建造", screens[2]);
			Assert.Contains("997,000元", screens[3]);
			Assert.DoesNotContain("楼梯建造", screens[3]);
		}

		[Fact]
		public void TheDeckSelectorStepsThroughTheDecksAndGoesBack()
		{
			string[] screens = Screens(S("tap 40 780", "frames 2", "screen", "key UpArrow", "frames 2", "screen",
				"key UpArrow", "frames 2", "key UpArrow", "frames 2", "key Return", "frames 2", "screen"));
			Assert.Contains("2层 樱花国 楼层选择", screens[0]);
			Assert.Contains("3层 樱花国 楼层选择", screens[1]);
			// Past the top deck it wraps to the first real deck; SELECT goes back without opening anything.
			Assert.Contains("3层 樱花国 \n", screens[2]);
			Assert.Contains("菜单", screens[2]);
			Assert.DoesNotContain("设施情报", screens[2]);
		}

		[Fact]
		public void TheShipMapFromTheInfoMenuStopsTheClock()
		{
			string[] screens = Screens(S("tap 400 780", "frames 2"), Keys("DownArrow", 4), S("key Return", "frames 2"), Keys("DownArrow", 3),
				S("key Return", "frames 2", "screen", "key UpArrow", "frames 100", "screen", "tap 400 780", "frames 2", "screen"));
			Assert.Contains("2层 樱花国 船内地图", screens[0]);
			Assert.Contains("3层 樱花国 船内地图", screens[1]);
			Assert.Contains("7:38", screens[1]);
			Assert.Contains("菜单", screens[2]);
		}
			// Single cabins side by side in the cabin block (3,000 each), the menu closed again.
		internal static string[] SingleCabins(int n)
		{
			string[] at = { "tap 2 424", "tap 240 470", "tap 200 440", "tap 160 410" };
			List<string> c = new List<string>(Build(0, 13));
			c.Add("tap 40 502");
			for (int i = 0; i < n; i++)
				c.AddRange(S(at[i], "key Return", "frames 2"));
			c.AddRange(S("tap 400 780", "frames 2"));
			return c.ToArray();
		}

		// Two single cabins and a restaurant beside them (984,000 left).
		internal static string[] CabinsAndRestaurant()
		{
			List<string> c = new List<string>(SingleCabins(2));
			c.AddRange(Build(1, 0));
			c.AddRange(S("tap 290 424", "key Return", "frames 2", "tap 400 780", "frames 2"));
			return c.ToArray();
		}

		[Fact]
		public void GuestsBoardAtTheNextPortToo()
		{
			// Four single cabins: the start port's guests take two. Taps close the port's talks.
			List<string> c = new List<string>(SingleCabins(4));
			for (int i = 0; i < 45; i++)
				c.AddRange(S("frames 100", "tap 240 300", "screen"));
			string output = Run(c.ToArray());
			Assert.Contains("980,000元", output);
			// Leaving the start port, then the next one: the message names the guests by where they boarded.
			Assert.Contains("旅行客", output);
			Assert.Contains("移動客", output);
		}

		// The money on the top bar.
		static long Money(string screen)
		{
			Match m = Regex.Match(screen, @"\(\d+,10\) ([\d,]+)元");
			return long.Parse(m.Groups[1].Value.Replace(",", ""));
		}

		[Fact]
		public void GuestsBoardUseTheRestaurantAndUpkeepIsPaidMonthly()
		{
			// From 7:46 of the 3rd week the month ends 1448 frames on.
			string[] screens = Screens(CabinsAndRestaurant(), S("screen", "frames 660", "screen", "frames 780", "screen", "frames 12", "screen"));
			Assert.Equal(984000, Money(screens[0]));
			// Leaving the start port: two guests came aboard, and the restaurant earned 800 a visit.
			Assert.Contains("有2人", screens[1]);
			Assert.True(Money(screens[1]) > 984000);
			Assert.Equal(0, (Money(screens[1]) - 984000) % 800);
			// The new month takes the upkeep: 500 a cabin, 600 the restaurant.
			Assert.Contains("1年1月4周 23:", screens[2]);
			Assert.Contains("1年2月1周 0:", screens[3]);
			Assert.Equal(Money(screens[2]) - 1600, Money(screens[3]));
		}

		[Fact]
		public void TheBoardingListCatchesAGuestAndSelectOpensTheRecord()
		{
			// Info menu, ship info, boarding list, the king, then the king himself: the camera glides to him.
			string[] screens = Screens(CabinsAndRestaurant(), S("frames 800", "tap 400 780", "frames 2"), Keys("DownArrow", 4),
				S("key Return", "frames 2", "key DownArrow", "key Return", "frames 2", "key DownArrow", "key Return", "frames 2",
				"key Return", "frames 2", "screen", "key Return", "screen", "frames 10", "screen", "key Return", "frames 2", "screen"));
			Assert.Contains("樱花国王", screens[0]);
			Assert.Contains("樱花船夫", screens[0]);
			Assert.Contains("追踪", screens[1]);
			Assert.Contains("菜单", screens[2]);
			Assert.DoesNotContain("追踪", screens[2]);
			Assert.Contains("樱花国王 1/2", screens[3]);
			Assert.Contains("49,200元", screens[3]);
		}
			// Invest list, the invitation, its confirmation: the game screen asks for a cabin.
		static readonly string[] Invite = { "tap 400 780", "frames 2", "key DownArrow", "key DownArrow", "key Return", "frames 2", "key DownArrow", "key DownArrow", "key DownArrow",
			"key Return", "frames 2", "key Return", "frames 2", "key Return", "frames 10" };

		[Fact]
		public void TheMysteryGuestsInvitationBooksTheCabinChosenInTheGuideRoom()
		{
			string[] screens = Screens(CabinsAndRestaurant(), Invite, S("screen"), Keys("LeftArrow", 12), S("frames 50", "screen", "tap 400 780", "frames 2", "screen"),
				S("key Return", "frames 2", "key Return", "frames 2", "key Return", "frames 10", "key Return", "frames 2", "screen"));
			Assert.Contains("客舱引导", screens[0]);
			Assert.Contains("请选择房间", screens[0]);
			// Resting on a cabin shows it and its quality; soft 3 goes back without a booking.
			Assert.Contains("单人客房 客房1号", screens[1]);
			Assert.Contains("品质", screens[1]);
			Assert.DoesNotContain("客舱引导", screens[2]);
			Assert.Contains("984,000元", screens[2]);
			// Back again, SELECT on that cabin books it and starts the investment (5,000).
			Assert.DoesNotContain("客舱引导", screens[3]);
			Assert.Contains("979,000元", screens[3]);
		}

		// A heliport (观光, the last entry), then two single cabins and a restaurant.
		internal static string[] HeliportCabinsAndRestaurant()
		{
			List<string> c = new List<string>(Build(2, 5));
			c.AddRange(S("tap 330 424", "key Return", "frames 2", "tap 400 780", "frames 2"));
			c.AddRange(CabinsAndRestaurant());
			return c.ToArray();
		}

		// The invitation, booked in the cabin 12 cursor steps to the left; 返回 twice leads back to the game.
		internal static string[] BookInvite()
		{
			List<string> c = new List<string>(Invite);
			c.AddRange(Keys("LeftArrow", 12));
			c.AddRange(S("key Return", "frames 2", "tap 396 768", "frames 2", "tap 396 768"));
			return c.ToArray();
		}

		[Fact]
		public void TheInvitedGuestIsFlownToTheNextPortAndLeavesFromTheHeliport()
		{
			// A heliport (观光, the last entry) first. Booked at once at the start port (1月3周 7:5x): its time
			// is up at 4:50 of 1月4周, the day the ship leaves, so the flight waits for the morning of the next
			// port's first day: at 10:00 of 2月1周 the officer flies in at 椰子国 and drops the guest.
			List<string> c = new List<string>(HeliportCabinsAndRestaurant());
			c.AddRange(BookInvite());
			c.AddRange(S("frames 1820", "screen"));
			for (int i = 0; i < 4; i++) c.AddRange(S("frames 100", "tap 240 300"));
			// At noon of 2月2周 the guest leaves for the heliport, where the helicopter takes it (about 20:00).
			c.AddRange(S("screen", "key Return", "frames 1300", "tap 400 780", "frames 2", "key Return", "frames 2", "screen"));
			// Three more investments start at once: the invitation no longer holds a slot.
			c.AddRange(S("key UpArrow", "key Return", "frames 2", "key Return", "frames 2", "key Return", "frames 2"));
			c.AddRange(S("key UpArrow", "key Return", "frames 2", "key Return", "frames 2", "key Return", "frames 2"));
			c.AddRange(S("key UpArrow", "key UpArrow", "key Return", "frames 2", "key Return", "frames 2", "key Return", "frames 2"));
			string[] screens = Screens(c.ToArray(), S("screen"));
			Assert.Contains("1年2月1周 10:", screens[0]);
			Assert.Contains("正在过来的路上", screens[0]);
			// Down the rope and onto the pier, the guest is announced before walking to the gangway.
			Assert.Contains("招待神秘旅客", screens[1]);
			Assert.Contains("神秘旅客来了", screens[1]);
			// The invitation has its result: no longer running.
			Assert.Contains("1年2月3周 4:", screens[2]);
			Assert.Contains("招待神秘旅客", screens[2]);
			Assert.DoesNotContain("投资中", screens[2]);
			Assert.DoesNotContain("已经同时投资了三个项目", screens[3]);
			Assert.Equal(3, Regex.Matches(screens[3], "投资中").Count);
		}

		[Fact]
		public void InvestmentsFinishAfterTheirTimeWithTheirResult()
		{
			// At 7:38 the industry (2 hours) and the painting commission (1 hour) start.
			string[] screens = Screens(S("tap 400 780", "frames 2", "key DownArrow", "key DownArrow", "key Return", "frames 2",
				"key Return", "frames 2", "key Return", "frames 2", "key DownArrow", "key Return", "frames 2", "key Return", "frames 2",
				"key DownArrow", "key DownArrow", "key Return", "frames 2", "key Return", "frames 2", "key Return", "frames 2",
				"tap 396 768", "frames 2", "tap 396 768", "frames 35", "screen", "frames 3", "screen", "key Return", "key Return",
				"frames 36", "screen", "frames 140", "key Return", "frames 2", "tap 400 780", "frames 2", "key Return", "frames 2", "screen"));
			Assert.Contains("8:36", screens[0]);
			Assert.Contains("940,000元", screens[0]);
			// The commission's client talks and pays; the industry's result follows an hour later.
			Assert.Contains("8:38", screens[1]);
			Assert.Contains("委托的作品完成了", screens[1]);
			Assert.Contains("960,000元", screens[1]);
			Assert.Contains("9:38", screens[2]);
			Assert.Contains("产业 +", screens[2]);
			// The commission is completed, the industry can be invested in again.
			Assert.DoesNotContain("绘画委托", screens[3]);
			Assert.DoesNotContain("投资中", screens[3]);
			Assert.Contains("产业投资", screens[3]);
		}
	}
}

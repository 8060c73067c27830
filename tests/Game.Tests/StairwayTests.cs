using System.Collections.Generic;
using game;
using main;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// A stairway from 2层 to 3层, in-process with DebugTests' driver; the cursor is put on a cell
	/// as a tap puts it (GameForm.SetCursor).
	/// </summary>
	[Collection("Framework")]
	public class StairwayTests
	{
		static void Run(params string[] commands)
		{
			foreach (string c in commands)
				Player.Run(c);
		}

		// The cursor on the centre of cell (xi, yi) of the deck in view.
		static void Cursor(int xi, int yi)
		{
			AppData apdat = AppData.GetInstance();
			apdat.frmGame_.SetCursor(22 * (xi - yi) + 22, 11 * (xi + yi) + 11 - apdat.maps_[0].GetDeckHeight(apdat.save_.ints[37]));
			Run("frames 1");
		}

		// The build list's entry (category steps right, rows down), placed on the cells given.
		static void Build(int right, int down, params int[] cells)
		{
			Run(GameTests.Build(right, down));
			for (int i = 0; i < cells.Length; i += 2)
			{
				Cursor(cells[i], cells[i + 1]);
				Run("key Return", "frames 2");
			}
		}

		static void NewGame()
		{
			DebugTests.StartApp();
			Run(PlayerRun.NewGame);
		}

		[Fact]
		public void GuestsWhoEatUpstairsGoBackDownToTheirCabins()
		{
			NewGame();
			// The stairway (SELECT twice: the place, then the red frame on 3层), a restaurant on 3层,
			// then 2层 (the deck selector) and two single cabins there.
			Build(0, 10, 9, 17);
			Run("key Return", "frames 2");
			Build(1, 0, 5, 14);
			Run("tap 400 780", "frames 2", "tap 40 780", "frames 2", "key DownArrow", "key Return", "frames 2");
			Build(0, 13, 5, 15, 5, 16);
			Run("tap 400 780", "frames 2");
			Map ship = AppData.GetInstance().maps_[0];
			HashSet<Human> upstairs = new HashSet<Human>();
			bool back = false;
			for (int i = 0; i < 3000 && !back; i++)
			{
				// Taps close the port's talks.
				Run(i % 100 == 0 ? "tap 240 300" : "frames 1");
				for (int k = 0; k < ship.humans_[Human.TYPE_CUSTOMER].Size(); k++)
				{
					Human h = (Human) ship.humans_[Human.TYPE_CUSTOMER].ElementAt(k);
					if (h.deck_ == 2)
						upstairs.Add(h);
					back |= upstairs.Contains(h) && h.deck_ == 1 && h.state_ == Human.STATE_HOME;
				}
			}
			Assert.NotEmpty(upstairs);
			Assert.True(back);
		}

		[Fact]
		public void AStairwellIsRefusedUnderAnotherStairwaysFrameAfterContinueToo()
		{
			NewGame();
			Build(0, 10, 8, 15);
			Run("key Return", "frames 2");
			// Saved (菜单, 系统, 保存, 了解), then the app started again on that folder: 继续游戏.
			Run("tap 396 768", "frames 2", "key UpArrow", "key Return", "key Return", "frames 3", "key Return", "frames 2");
			DebugTests.StartApp(Application.persistentDataPath);
			Run("frames 2", "key Return", "frames 2", "tap 40 780", "frames 2", "key DownArrow", "key Return", "frames 2");
			// The second stairway's red frame on 3层 covers the first one's open cells (8,15) and (8,16).
			Build(0, 10, 10, 18);
			Run("key Return", "frames 2");
			Assert.True(DebugTests.Shows("上一层的空间不足"));
			Assert.Equal(997000, AppData.GetInstance().save_.lngs[0]);
		}
	}
}

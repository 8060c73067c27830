using System;
using System.Collections.Generic;
using bririlin.common.cfg;
using bririlin.unity.form;
using game;
using main;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The rows of event.txt with terms, in-process with DebugTests' driver: the debug menu's month
	/// row moves a new game at the start port to September, past the months of the news (5), the
	/// event scene (6), the ship's growth (7) and the locked facilities (8), before October's plans.
	/// </summary>
	[Collection("Framework")]
	public class EventRowTests : IDisposable
	{
		// The texts of each frame drawn over the game on the way, joined.
		static readonly List<string> seen_ = new List<string>();

		// The game runs until done; the forms on the way close on select, a cruise plan is confirmed.
		static void RunUntil(Func<bool> done)
		{
			AppData apdat = AppData.GetInstance();
			for (int i = 0; i < 8000 && !done(); i++)
			{
				if (FormManager.GetInstance().GetCurrentForm() == apdat.frmGame_)
				{
					DebugTests.Frame(EventType.Layout);
					continue;
				}
				// A form shows its texts from its second frame on.
				DebugTests.Frame(EventType.Layout);
				seen_.Add(string.Join(" ", Host.Frame.FindAll(d => d.kind == "text").ConvertAll(d => d.text)));
				if (DebugTests.Shows("按决定键变更"))
					DebugTests.Tap("完成");
				DebugTests.Key(KeyCode.Return);
			}
		}

		static int Seen(string text)
		{
			return seen_.FindAll(s => s.Contains(text)).Count;
		}

		public void Dispose()
		{
			Config.DEBUG = false;
		}

		[Fact]
		public void NewsEventSceneGrowthAndFacilitiesComeInTheirMonthsAndACountryOpensOnce()
		{
			AppData apdat = DebugTests.OpenDebugMenu(false);
			seen_.Clear();
			DebugTests.Key(KeyCode.DownArrow, 2);
			DebugTests.Key(KeyCode.RightArrow, 8);
			DebugTests.Tap("返回");
			RunUntil(() => DebugTests.Shows("上层甲板增加到了2层。"));
			Assert.Equal(1, Seen("新的游轮开始航海了。旅客"));
			Assert.Equal(1, Seen("游轮启航了！"));
			Assert.Equal(1, Seen("得到了『剧场』"));
			// Event 170 at the start port, then the new deck count; the secretary speaks.
			Assert.Contains(seen_, s => s.Contains("甲板扩建开始了！") && s.Contains("樱花国") && s.Contains("秘书"));
			DebugTests.Key(KeyCode.Return);
			Player.Run("tap 40 780");
			Assert.True(DebugTests.Shows("4层 樱花国 楼层选择"));
			DebugTests.Key(KeyCode.Return);
			// The four facilities from the sightseeing list, a cell apart: the theatre lands on the new deck.
			int[] ids = { 66, 77, 131, 138 };
			for (int k = 0; k < ids.Length; k++)
			{
				DebugTests.Tap("菜单");
				DebugTests.Key(KeyCode.Return);
				DebugTests.Key(KeyCode.RightArrow, 2);
				DebugTests.Key(KeyCode.DownArrow, 4 + k);
				DebugTests.Key(KeyCode.Return);
				DebugTests.Key(KeyCode.LeftArrow, 11 * k);
				DebugTests.Key(KeyCode.Return);
				Player.Run("tap 400 780");
				Assert.Equal(1, apdat.maps_[0].modelTable_[ids[k]].Size());
			}
			Assert.Equal(3, ((Building)apdat.maps_[0].modelTable_[138].ElementAt(0)).mapchip_.deck_);
			// The info menu's last row.
			DebugTests.Tap("菜单");
			DebugTests.Key(KeyCode.DownArrow, 4);
			DebugTests.Key(KeyCode.Return);
			DebugTests.Key(KeyCode.DownArrow, 5);
			DebugTests.Key(KeyCode.Return);
			Assert.True(DebugTests.Shows("剧场辞典 1/2"));
			for (int i = 0; i < 3 && !DebugTests.Shows("菜单"); i++)
				DebugTests.Tap("返回");
			// Two plans confirmed in October: the last country opens after the first only.
			RunUntil(() => Seen("按决定键变更") == 2 && DebugTests.Shows("菜单"));
			Assert.Equal(2, Seen("按决定键变更"));
			Assert.Equal(1, Seen("和梦之国建立了外交关系"));
		}
	}
}

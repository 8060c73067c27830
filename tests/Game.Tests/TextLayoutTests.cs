using System;
using System.Collections.Generic;
using System.Threading;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.util;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The framework keeps its state in statics (language, canvas, the engine's frame record), so
	/// its in-process tests run alone, in the game's language (MyConfig: Japanese), under the
	/// game's own app (main.Main: a layout unit is 2 pixels on the 480 x 800 screen).
	/// </summary>
	[CollectionDefinition("Framework", DisableParallelization = true)]
	public class FrameworkCollection : Language
	{
		public static void Start()
		{
			Config.LANGUAGE = JAPANESE;
			language_ = JAPANESE;
			new main.Main();
		}
	}

	[Collection("Framework")]
	public class TextLayoutTests
	{
		// Draws the layout at (10, 20) and lists the engine's texts as "text@x,y" (pixels).
		private static string Drawn(TextLayout lay)
		{
			Host.BeginFrame();
			lay.Draw(new Graphics(), 10, 20);
			List<string> texts = new List<string>();
			foreach (Host.Drawn d in Host.Frame)
			{
				texts.Add(d.text + "@" + d.x + "," + d.y + (d.color.r == 1 ? " red" : ""));
			}
			return string.Join(" ", texts);
		}

		[Fact]
		public void MarkedUpTextIsLaidOutInItsBoxRevealedAndDrawn()
		{
			FrameworkCollection.Start();
			TextLayout lay = new TextLayout();
			lay.SetSize(48, 60);
			lay.SetSpeed(5000);
			// Font 12: a half-width character is 6 wide, so a line holds 8; <po=c> centres every
			// line, "ij" wraps and the unknown tag <0> stays as text.
			lay.SetText("<po=c>ab<co=ff0000>cd</co>efghij<br>xy<0>");
			Assert.Equal(48, lay.GetTextWidth());
			Assert.Equal(36, lay.GetHeight());
			lay.Frame();
			Assert.False(lay.IsEnd());
			Assert.Equal("ab@20,40 cd@44,40 red e@68,40", Drawn(lay));
			while (!lay.IsEnd())
			{
				Thread.Sleep(10);
				lay.Frame();
			}
			Assert.Equal("ab@20,40 cd@44,40 red efgh@68,40 ij@56,64 xy<0>@38,88", Drawn(lay));
		}
	}
}

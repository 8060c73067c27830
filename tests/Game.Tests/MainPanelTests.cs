using System;
using bririlin.unity.form;
using bririlin.unity.panel;
using bririlin.unity.ui;
using dalviren.panel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Framework")]
	public class MainPanelTests
	{
		private string result_;

		// One app frame as the engine runs it: a mouse event reaches the canvas, then the repaint
		// draws the forms, the panel over them and the canvas's dialog on top.
		private static void Frame(EventType type)
		{
			Event.current = new Event();
			Event.current.type = type;
			if (type != EventType.Repaint)
			{
				Canvas.GetInstance().OnInputUpdate();
			}
			Host.BeginFrame();
			Graphics.InitGUIGroup();
			FormManager.GetInstance().Draw(new Graphics());
			Graphics.EndGUIGroup();
			Host.NextFrame();
		}

		private static void Tap(float x, float y)
		{
			Host.SetMouse(true, x, y);
			Frame(EventType.MouseDown);
			Host.SetMouse(false, x, y);
			Frame(EventType.MouseUp);
		}

		// Types text into the field and taps OK.
		private static void Enter(string text)
		{
			Host.TypedText = text;
			Frame(EventType.Repaint);
			Host.Drawn ok = Host.Frame.Find(d => d.text == "决定");
			Tap(ok.x + 4, ok.y + 4);
		}

		private MainPanel Open(string text, int inputMode)
		{
			result_ = "(none)";
			MainPanel panel = new MainPanel("船名", text, 14, inputMode);
			panel.Show(Canvas.GetInstance(), r => result_ = r);
			Frame(EventType.Repaint);
			return panel;
		}

		[Fact]
		public void TypedTextComesBackThroughTheCallback()
		{
			FrameworkCollection.Start();
			Canvas canvas = Canvas.GetInstance();
			canvas.SetSoftLabel("菜单", "返回", null, null);
			Open("默认", 2);
			Assert.Contains(Host.Frame, d => d.kind == "field" && d.text == "默认");
			Assert.Null(Host.Frame.Find(d => d.text == "菜单"));
			Enter("新船");
			Assert.Equal("新船\u0008", result_);
			Assert.Null(FepPanel.Current);
			Assert.Equal("菜单", canvas.GetSoftLabel(0));
			// An unchanged default gives the original text, without the mark.
			Open("默认", 2);
			Enter("默认");
			Assert.Equal("默认", result_);
			// Other input modes trim the text and drop the mark.
			Open("默认", 1);
			Enter(" 新船 ");
			Assert.Equal("新船", result_);
		}

		[Fact]
		public void RefusedTextsShowTheMessageAndKeepThePanelOpen()
		{
			FrameworkCollection.Start();
			MainPanel panel = Open("默认", 2);
			string[][] cases = {
				new string[] { "一二三四五六七八", "请控制在全角7字以内" },
				new string[] { "a/b", "系统的理由上 / | < > 无法使用" },
				new string[] { "", "请输入名称" },
			};
			foreach (string[] c in cases)
			{
				Enter(c[0]);
				Assert.Contains(Host.Frame, d => d.text == c[1]);
				Assert.Equal("(none)", result_);
				Assert.Same(panel, FepPanel.Current);
				// A tap closes the message; the panel is still shown.
				Tap(4, 4);
				Assert.DoesNotContain(Host.Frame, d => d.text == c[1]);
				Assert.Contains(Host.Frame, d => d.kind == "field");
			}
			Enter("新船");
			Assert.Equal("新船\u0008", result_);
		}
	}
}

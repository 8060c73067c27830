/*
 * Forces the language for each test through a subclass that writes both Config.LANGUAGE and the
 * cached language_, then checks Language's output: English translates a built-in row and fills
 * placeholders, text ending in a backspace comes back untranslated with the mark dropped, and
 * Japanese keeps the text, filling only the placeholders.
 */
using System;
using bririlin.common.cfg;
using bririlin.unity.util;
using Xunit;

namespace Game.Tests
{
	public class LanguageTests
	{
		// Language caches its language once; a subclass can set the cache for each test.
		private class LanguageSetter : Language
		{
			public static void Set(int language)
			{
				Config.LANGUAGE = language;
				language_ = language;
			}
		}

		[Fact]
		public void EnglishTranslatesBuiltInRow()
		{
			LanguageSetter.Set(Language.ENGLISH);
			Assert.Equal("Message", Language.TranslateText("信息"));
			Assert.Equal("Message", Language.LT("信息"));
		}

		[Fact]
		public void EnglishFillsPlaceholdersFromTabSeparatedValues()
		{
			LanguageSetter.Set(Language.ENGLISH);
			// The values split at the tab, so <0> takes 3 and <1> takes 2.
			Assert.Equal("Mn 3 Wk 2", Language.LT("<0>月 <1>周", "3\t2"));
		}

		[Fact]
		public void TextEndingInBackspaceStaysUntranslated()
		{
			LanguageSetter.Set(Language.ENGLISH);
			Assert.Equal("信息", Language.TranslateText("信息\u0008"));
		}

		[Fact]
		public void JapaneseKeepsTextAsGiven()
		{
			LanguageSetter.Set(Language.JAPANESE);
			Assert.Equal("信息", Language.TranslateText("信息"));
			Assert.Equal("3月 2周", Language.LT("<0>月 <1>周", "3\t2"));
		}
	}
}

/*
 * Lays out text with inline tags into positioned blocks, reveals it a character at a time as time
 * passes, and draws it. SetText builds the layout through _makeTextBlocks, which parses colour,
 * size, style, blink, position and pictograph tags into TextBlock runs with x/y offsets, shrinking
 * the font first when auto-scaling is on. Frame turns elapsed time and speed_ into pos_, and Draw
 * passes the remaining reveal count down the blocks, each drawing its share. The static Draw and
 * StringWidthF helpers reuse finished layouts through a fixed-size ring cache keyed on text and
 * layout settings. Pictographs live in a static dictionary shared by every instance and are looked
 * up by key at layout and draw time.
 */
using System;
using System.Collections.Generic;
using bririlin.unity.graphics;
using bririlin.unity.util;
using java.lang;

namespace bririlin.unity.ui
{
	/// <summary>
	/// テキストレイアウトクラスです。
	/// </summary>
	public class TextLayout
	{
		/// <summary>
		/// Result of the last layout, in reading order. Each block is either a run of characters in
		/// one font, colour and blink setting, or a single pictograph with a fixed width and an
		/// empty text_.
		/// </summary>
		internal TextBlock[] textBlocks_ = new TextBlock[0];

		/// <summary>
		/// Shared by all layouts and keyed by the first comma-separated field of a &lt;pic=&gt;
		/// tag. A change here shows up in any layout that is already built, the next time it draws.
		/// </summary>
		private static System.Collections.Generic.Dictionary<string, Pictograph
		> pictographList_ = new System.Collections.Generic.Dictionary
		<string, Pictograph>();

		private Font font_;

		private int color_;

		private string text_;

		/// <summary>
		/// Kept with text_ so SearchCache can reject most cache entries on a cheap integer compare
		/// before comparing strings.
		/// </summary>
		private int textHashCode_;

		/// <summary>
		/// Number of reveal units: the character count of every text block plus one for each
		/// pictograph block. pos_ counts in thousandths of these units.
		/// </summary>
		private int length_;

		/// <summary>
		/// A width_ or height_ of -1 means unbounded: no wrapping, no clipping, and anchors are
		/// taken relative to the origin.
		/// </summary>
		private float width_;

		private float height_;

		/// <summary>
		/// Reveal position times 1000. For example 3500 lets Draw show the first 3 units.
		/// </summary>
		private int pos_;

		/// <summary>
		/// Under Frame's formula, units per second = speed_ * 20 / 1000, so the default 1000
		/// reveals 20 characters a second.
		/// </summary>
		private int speed_;

		/// <summary>
		/// Zero means not started. The next Frame sets it to the current time.
		/// </summary>
		private long beginTime_;

		private int lineSpace_;

		private int anchor_;

		/// <summary>
		/// Widest line width reached during the last layout, including pictographs.
		/// </summary>
		private float textWidth_;

		/// <summary>
		/// When true, an ideographic comma or full stop that overflows the line stays on it with
		/// zero width instead of starting the next line.
		/// </summary>
		private bool format_;

		private int frame_;

		/// <summary>
		/// Number of Draw calls, saturating at int.MaxValue. TextBlock uses it to step animated
		/// pictographs.
		/// </summary>
		private int draw_;

		private bool autoScale_;

		/// <summary>
		/// Graphics scale the working font is adjusted by during layout. It is also part of the
		/// cache key, and Draw lays the text out again when the Graphics scale differs.
		/// </summary>
		private float scaleRatio_;

		/// <summary>
		/// Zero disables the check. Otherwise Draw outlines the box in red when auto-scaling shrank
		/// the font below this height; -1 means below the configured font height.
		/// </summary>
		private int textCheckSize_;

		/// <summary>
		/// Enables wrapping. When false, auto-scaling shrinks the font to fit the width instead of
		/// the height.
		/// </summary>
		private bool multiLine_;

		private bool localizeFontEnable_;

		private static bool renderRectVisible_ = false;

		private static bool pictographVisible_ = true;

		/// <summary>
		/// Each tag's index here is the tagKind that _makeTextBlocks switches on, so reordering
		/// this array changes what every tag does. Entries containing '=' match any tag with the
		/// same prefix up to '='; the others must match exactly.
		/// </summary>
		private static readonly string[] TAG = new string[]{"<co=>", "</co>", "<si=>", "</si>", "<st=>", "</st>", "<bl=>"
		, "</bl>", "<po=>", "<pic=>"};

		private static readonly int DEFAULT_CACHE_SIZE = 20;

		/// <summary>
		/// Ring buffer shared by the static Draw and StringWidthF helpers. cachePointer_ is the
		/// next slot to overwrite.
		/// </summary>
		private static TextLayout[] cache_ = new TextLayout[DEFAULT_CACHE_SIZE];

		private static int cachePointer_ = 0;

		/// <summary>
		/// Disposes every cached layout before replacing the array, and resets the pointer so
		/// AddCache never indexes past the new length.
		/// </summary>
		public static void SetCacheSize(int size)
		{
			for (int i = 0; i < cache_.Length; i++)
			{
				if (cache_[i] != null)
				{
					cache_[i].Dispose();
				}
				cache_[i] = null;
			}
			cache_ = new TextLayout[size];
			cachePointer_ = 0;
		}

		/// <summary>
		/// Auto-scaling is on by default only when the language is not Japanese.
		/// </summary>
		public TextLayout() : this(!Language.Japanese(), true)
		{
		}

		public TextLayout(bool autoScale, bool localizeFontEnable = true)
		{
			Init();
			this.autoScale_ = autoScale;
			this.localizeFontEnable_ = localizeFontEnable;
		}

		/// <summary>
		/// Restores the defaults: unbounded box, black, speed 1000, top-left anchor and the current
		/// app scale. autoScale_ and localizeFontEnable_ are left as they are.
		/// </summary>
		public void Init()
		{
			font_ = new Font();
			color_ = Graphics.GetColorOfRGB(0, 0, 0);
			text_ = "";
			textHashCode_ = text_.GetHashCode();
			pos_ = 0;
			beginTime_ = 0L;
			width_ = -1;
			height_ = -1;
			speed_ = 1000;
			lineSpace_ = 0;
			textWidth_ = 0;
			anchor_ = Graphics.TOP | Graphics.LEFT;
			format_ = false;
			multiLine_ = true;
			SetGraphicsScale(IApplication.GetCurrentApp().GetScaleRatio(false
				));
		}

		/// <summary>
		/// Lays the text out at once and restarts the reveal. With auto-scaling and a bounded
		/// height, the font size is set to its height minus one and the layout redone until the
		/// text fits; the loop stops after trying size 3. Example: box 40 high, text 48 high at
		/// size 16, so sizes 15, 14 and so on are tried until the content is at most 41 high. font_
		/// is then restored, so each call starts again from the configured size, while the blocks
		/// keep their own shrunken copies.
		/// </summary>
		public virtual void SetText(string text)
		{
			if (text == null)
			{
				text = "";
			}
			this.text_ = text;
			this.textHashCode_ = text_.GetHashCode();
			this.pos_ = 0;
			this.beginTime_ = 0L;
			_makeTextBlocks();
			// Copy of the configured font, put back at the end so the shrinking only affects this
			// layout.
			Font font = new Font(this.font_);
			if (autoScale_ && height_ > 0)
			{
				if (multiLine_ && this.height_ > 0)
				{
					while (this.height_ + 1 < GetHeight())
					{
						int newSize = this.font_.GetHeight() - 1;
						this.font_.SetSize(newSize);
						_makeTextBlocks();
						if (newSize == 3)
						{
							break;
						}
					}
					// If even the smallest size overflows, the box height grows to the content
					// height, which changes clipping and every later layout.
					if (height_ < GetHeight())
					{

						height_ = GetHeight();
					}
				}
				else if (!multiLine_ && width_ > 0)
				{
					// Single-line case: shrink until the widest line fits the box width.
					while (this.width_ < this.textWidth_)
					{
						int newSize = this.font_.GetHeight() - 1;
						this.font_.SetSize(newSize);
						_makeTextBlocks();
						if (newSize == 3)
						{
							break;
						}
					}
				}
			}
			// Counted from the final layout. Pictograph blocks count as one unit, and the empty
			// block opened after each pictograph adds nothing.
			this.length_ = 0;
			for (int i = 0; i < textBlocks_.Length; i++)
			{
				if (textBlocks_[i].isPictograph_)
				{
					length_++;
				}
				else
				{
					this.length_ += StringEx.Length(textBlocks_[i].text_);
				}
			}
			this.font_ = font;
		}

		public virtual string GetText()
		{
			return this.text_;
		}

		/// <summary>
		/// Scans the translated text one character at a time. Tags change the running colour, font,
		/// blink and anchor state and force a new block; other characters are appended to the
		/// current block. When a line ends, the blocks added since index num get x positions from
		/// the horizontal anchor and y positions centred in the line height. At the end, every
		/// block is shifted by the vertical anchor offset.
		/// </summary>
		private void _makeTextBlocks()
		{
			if (StringEx.Length(text_) == 0)
			{
				textBlocks_ = new TextBlock[0];
				return;
			}
			// Global settings pushed here are popped in the finally block in reverse order, so an
			// exception during parsing leaves them balanced.
			Graphics.PushAutoTextLayout(false);
			Font orgFont = this.font_;
			if (!localizeFontEnable_)
			{
				Font.PushLocalizeSetting(false);
			}
			bool scaleChanged = font_.IsNeedLocalizeScale();
			if (scaleChanged)
			{
				// Lays out with a localize-scaled copy of the font. The finally block puts orgFont
				// back.
				this.font_ = new Font(font_);
				this.font_.SetSize(font_.GetLocalizeScale());
				Font.PushLocalizeSetting(false);
			}
			try
			{
				int blink = 0;
				int color = color_;
				// The anchor is split into horizontal and vertical parts, which a <po=> tag can
				// replace partway through the text.
				int anchorX = anchor_ & (Graphics.LEFT | Graphics.CENTER | Graphics.RIGHT
					);
				int anchorY = anchor_ & (Graphics.TOP | Graphics.VCENTER | Graphics.BOTTOM
					);
				// Working font: tags change only this copy, and each new block takes its own copy
				// of it.
				Font font = new Font(this.font_);
				font.AdjustFontSize(scaleRatio_);
				// Tallest font height on the current line. A bigger <si=> raises it, and each line
				// break resets it to the working font's height.
				int maxheight = this.font_.GetHeight();
				float x = 0;
				float y = 0;
				float blockwidth = 0;
				int num = 0;
				textWidth_ = 0;
				// <br> becomes '\n' after translation, so the line-breaking logic only has to
				// handle newline characters.
				string tl = Language.TranslateText(this.text_, true).Replace("<br>", "\n");
				bool newblock = true;
				bool newword = true;
				TextBlock tblock = null;
				FastVector blocks = new FastVector();
				for (int i = 0; i < StringEx.Length(tl); i++)
				{
					char c = StringEx.CharAt(tl, i);
					bool isPictograph = false;
					int pictWidth = 0;
					string[] pictParam = null;
					int tagCode = 0;
					if (c == '<')
					{
						if ((tagCode = tl.IndexOf('>', i)) != -1)
						{
							// A '<' whose '>' is more than 32 characters away is dropped alone,
							// and the characters after it are laid out as text.
							if (tagCode - i > 32)
							{
								continue;
							}
							int tagKind = -1;
							string tag = StringEx.SubstringJ(tl, i, tagCode + 1);
							for (int j = 0; j < TAG.Length; j++)
							{
								// Example: "<co=ff0000>" matches "<co=>" because both contain '='
								// and share the prefix "<co=". An unknown tag such as "<b>" leaves
								// tagKind at -1, and its '<' is then laid out as an ordinary
								// character.
								if (TAG[j].CompareTo(tag) == 0 || (TAG[j].IndexOf('=') != -1
									 && tag.IndexOf('=') != -1 && tag.StartsWith(TAG[j].Substring(0, TAG[j]
									.IndexOf('=') + 1))))
								{
									tagKind = j;
									break;
								}
							}
							if (tagKind != -1)
							{
								i = tagCode;
								int tagNum = 0;
								int tagX = 0;
								string val = "";
								// The value is parsed both as decimal (tagNum) and as hex (tagX);
								// a failed parse leaves 0. For example "<co=123456>" gives the
								// colour 0x123456.
								if (StringEx.IndexOf(tag, '=') != -1)
								{
									val = StringEx.SubstringJ(tag, StringEx.IndexOf(tag, '=') + 1, StringEx.Length(tag
										) - 1);
									try
									{
										tagNum = JInteger.ParseInt(val);
									}
									catch (System.Exception)
									{
									}
									try
									{
										tagX = JInteger.ParseInt(val, 16);
									}
									catch (System.Exception)
									{
									}
									// A colour written as "255,128,0" fails both parses, so it is
									// assembled from decimal components: 255<<16 | 128<<8 | 0.
									if (tagKind == 0 && tagX == 0 && val.IndexOf(',') != -1)
									{
										string[] split = StringUtil.Split(val, ",");
										if (0 < split.Length)
										{
											tagX |= JInteger.ParseInt(split[0]) << 16;
										}
										if (1 < split.Length)
										{
											tagX |= JInteger.ParseInt(split[1]) << 8;
										}
										if (2 < split.Length)
										{
											tagX |= JInteger.ParseInt(split[2]);
										}
									}
								}
								// The colour is taken from the byte fields of tagX. The closing
								// tag returns to the layout's base colour_.
								if (tagKind == 0)
								{
									color = Graphics.GetColorOfRGB((tagX >> 16) & unchecked((int)(0xFF)), (tagX >> 8) & unchecked((int)(0xFF))
										, tagX & unchecked((int)(0xFF)));
								}
								else if (tagKind == 1)
								{
									color = this.color_;
								}
								else if (tagKind == 2)
								{
									// A size change can raise the line height but never lowers it
									// within a line.
									font.SetSize(tagNum);
									if (maxheight < font.GetHeight())
									{
										maxheight = font.GetHeight();
									}
								}
								else if (tagKind == 3)
								{
									font.SetSize(this.font_.GetSize());
									if (maxheight < font.GetHeight())
									{
										maxheight = font.GetHeight();
									}
								}
								else if (tagKind == 4)
								{
									font.SetStyle(tagNum);
								}
								else if (tagKind == 5)
								{
									font.SetStyle(this.font_.GetStyle());
								}
								else if (tagKind == 6)
								{
									blink = tagNum;
								}
								else if (tagKind == 7)
								{
									blink = 0;
								}
								else if (tagKind == 8)
								{
									// The letters in the value pick the anchors, and a later check
									// wins, so "<po=cr>" gives RIGHT. The line offset and the
									// vertical position restart at zero.
									if (val.IndexOf('l') != -1)
									{
										anchorX = Graphics.LEFT;
									}
									if (val.IndexOf('c') != -1)
									{
										anchorX = Graphics.CENTER;
									}
									if (val.IndexOf('r') != -1)
									{
										anchorX = Graphics.RIGHT;
									}
									if (val.IndexOf('t') != -1)
									{
										anchorY = Graphics.TOP;
									}
									if (val.IndexOf('m') != -1)
									{
										anchorY = Graphics.VCENTER;
									}
									if (val.IndexOf('b') != -1)
									{
										anchorY = Graphics.BOTTOM;
									}
									blockwidth = 0;
									y = 0;
								}
								else if (tagKind == 9)
								{
									// Parameters: [0] the key, [1] a frame number or "∞" for
									// animated (sized by the overall bounding rect), [3] an x
									// offset that replaces the pictograph's X. The width is offset
									// + bounding width + margin, scaled by font height / 12.
									// Example: X 2, bounds 20, margin 2, font height 18 gives 24 *
									// 1.5 = 36. An unknown key still yields a pictograph block of
									// width 0.
									isPictograph = true;
									pictParam = StringUtil.Split(val, ",");
									Pictograph pictogram = GetPictograph(pictParam[0]);
									if (pictogram != null)
									{
										int frame = pictogram.Frame;
										if (1 < pictParam.Length && pictParam[1].Length > 0)
										{
											if (pictParam[1] == "∞")
											{
												frame = -1;
											}
											else
											{
												frame = int.Parse(pictParam[1]);
											}
										}
										int tempX = pictogram.X;
										if (3 < pictParam.Length && pictParam[3].Length > 0)
										{
											tempX = int.Parse(pictParam[3]);
										}
										float width = 0;
										float height = 0;
										if (frame == -1)
										{
											int[] rect = pictogram.Seb.GetBoundingRect();
											width = rect[0] + rect[2];
											height = rect[1] + rect[3];
										}
										else
										{
											if (frame >= pictogram.Seb.GetMaxFrame())
											{
												frame = pictogram.Seb.GetMaxFrame() - 1;
											}
											short[] rect = pictogram.Seb.GetBoundingRect(frame);
											width = rect[0] + rect[2];
											height = rect[1] + rect[3];
										}
										pictogram.Transform.MapPoints(ref width, ref height);
										pictWidth = tempX + ((int)(width + 0.9f)) + pictogram.Margin;
										float ratio = font.GetHeight() / 12f;
										pictWidth = (int)(pictWidth * ratio + 0.01f);
									}
								}
								// Any recognised tag makes the next visible character start a new
								// block. Tags other than <pic=> take no width, so the loop moves
								// on.
								newblock = true;
								if (!isPictograph)
								{
									continue;
								}
							}
						}
					}
					float cw = 0;
					if (isPictograph)
					{
						cw = pictWidth;
					}
					else
					{
						// CR and LF get zero width, so they are never appended to a block.
						switch (c)
						{
							case '\n':
							case '\r':
							{
								break;
							}

							default:
							{
								if (tblock != null)
								{
									// The width is measured as the current run with the character
									// appended, minus the run's width, so the character is
									// measured in the context of that run rather than alone.
									cw = font.StringWidthF(tblock.text_ + c) - tblock.width_;
								}
								else
								{
									cw = font.StringWidthF(JString.ValueOf(c));
								}
								break;
							}
						}
					}
					bool newline = c == '\n';
					// The character breaks the line when it would pass the width left after
					// blockwidth, which is non-zero after a <po=> tag. This applies only with
					// wrapping on and a bounded width.
					if (!newline && width_ != -1 && (x + cw > width_ - blockwidth) && multiLine_)
					{
						if (format_)
						{
							// U+3002 and U+3001 are the ideographic full stop and comma.
							if (c == unchecked((int)(0x3002)) || c == unchecked((int)(0x3001)))
							{
								cw = 0;
							}
							else
							{
								newline = true;
							}
						}
						else
						{
							newline = true;
						}
					}
					// Word wrap for languages other than Japanese. At the first character of each
					// word, the word is measured up to the next space, newline or "<br>", skipping
					// the style tags, and the line breaks before the word when it would not fit.
					if (!Language.Japanese())
					{
						if (newword && c != ' ' && multiLine_)
						{
							int nextspace = StringEx.Length(tl);
							for (int j = i; j < StringEx.Length(tl); j++)
							{
								if (StringEx.CharAt(tl, j) == ' ' || StringEx.CharAt(tl, j) == '\n' || StringEx.StartsWith(tl
									, "<br>", j))
								{
									nextspace = j;
									break;
								}
							}
							if (nextspace - i > 0)
							{
								float ww = 0;
								for (int j = i; j < nextspace; j++)
								{
									char wc = StringEx.CharAt(tl, j);
									if (wc == '<')
									{
										if (StringEx.StartsWith(tl, "<co=", j) || StringEx.StartsWith(tl, "<si=", j) ||
											 StringEx.StartsWith(tl, "<st=", j) || StringEx.StartsWith(tl, "<po=", j) ||
											 StringEx.StartsWith(tl, "<bl=", j) || StringEx.StartsWith(tl, "</", j) ||
											 StringEx.StartsWith(tl, "<br>", j))
										{
											int tagEnd = tl.IndexOf('>', j + 1);
											if (tagEnd != -1)
											{
												j = tagEnd;
												continue;
											}
										}
									}
									ww += font.StringWidthF(JString.ValueOf(wc));
								}
								if (width_ != -1 && x + ww > width_ - blockwidth)
								{
									newline = true;
								}
							}
							newword = false;
						}
					}
					// A space starts a new word. A space that triggers a break gets zero width, so
					// it is not appended.
					if (!Language.Japanese() && c == ' ')
					{
						newword = true;
						if (newline)
						{
							cw = 0;
						}
					}
					// The line just finished is placed by the horizontal anchor. Example with
					// width_ 200 and a 120-wide line: centre gives x 40 and right gives 80.
					// Unbounded, centring gives -60, around the origin. The character that caused
					// the break then goes onto the new line.
					if (newline)
					{
						if (anchorX == Graphics.CENTER)
						{
							if (width_ == -1)
							{
								blockwidth -= x / 2;
							}
							else
							{
								blockwidth = blockwidth + ((width_ - blockwidth) / 2) - (x / 2);
							}
						}
						if (anchorX == Graphics.RIGHT)
						{
							if (width_ == -1)
							{
								blockwidth -= x;
							}
							else
							{
								blockwidth = width_ - x;
							}
						}
						// Blocks are placed side by side. Each is centred vertically in the line:
						// line height 24 with a block font of 16 gives y + 4.
						for (int j = num; j < blocks.Size(); j++)
						{
							TextBlock block = (TextBlock)blocks.ElementAt(j);
							block.x_ = blockwidth;
							block.y_ = y + (maxheight - block.font_.GetHeight()) / 2;
							blockwidth += block.width_;
						}
						x = 0;
						num = blocks.Size();
						blockwidth = 0;
						y += maxheight + lineSpace_;
						maxheight = font.GetHeight();
						newblock = true;
					}
					// Blocks are created only for characters with width or for pictographs, so
					// zero-width characters never produce empty blocks.
					if (cw > 0 || isPictograph)
					{
						if (newblock)
						{
							tblock = new TextBlock(this, font, color, 0, 0, blink);
							blocks.AddElement(tblock);
							newblock = false;
						}
					}
					// The pictograph fills its own block, and a fresh empty block is opened so
					// following characters don't join it.
					if (isPictograph)
					{
						tblock.isPictograph_ = true;
						tblock.pictographParam_ = pictParam;
						tblock.width_ = pictWidth;
						x += pictWidth;
						if (textWidth_ < x)
						{
							textWidth_ = x;
						}
						tblock = new TextBlock(this, font, color, 0, 0, blink);
						blocks.AddElement(tblock);
					}
					else if (cw > 0)
					{
						// Measured again against the block the character actually joins, which may
						// be the one just created, so tblock's width stays consistent.
						cw = font.StringWidthF(tblock.text_ + c) - tblock.width_;
						tblock.text_ = tblock.text_ + c;
						tblock.width_ += cw;
						x += cw;
						if (textWidth_ < x)
						{
							textWidth_ = x;
						}
					}
				}
				// The last, unterminated line is placed the same way, but no lineSpace_ is added
				// after it.
				if (num < blocks.Size())
				{
					if (anchorX == Graphics.CENTER)
					{
						if (width_ == -1)
						{
							blockwidth -= x / 2;
						}
						else
						{
							blockwidth = blockwidth + ((width_ - blockwidth) / 2) - (x / 2);
						}
					}
					if (anchorX == Graphics.RIGHT)
					{
						if (width_ == -1)
						{
							blockwidth -= x;
						}
						else
						{
							blockwidth = width_ - x;
						}
					}
					for (int j = num; j < blocks.Size(); j++)
					{
						TextBlock block = (TextBlock)blocks.ElementAt(j);
						block.x_ = blockwidth;
						block.y_ = y + (maxheight - block.font_.GetHeight()) / 2;
						blockwidth += block.width_;
					}
					y += maxheight;
				}
				// Vertical anchor on the total height y. Example: box 100 and text 60 give 20 for
				// middle and 40 for bottom. Unbounded, the text is centred on, or ends at, the
				// origin.
				if (anchorY == Graphics.VCENTER)
				{
					if (height_ == -1)
					{
						y = -y / 2;
					}
					else
					{
						y = ((height_ - y) / 2);
					}
				}
				else if (anchorY == Graphics.BOTTOM)
				{
					if (height_ == -1)
					{
						y = -y;
					}
					else
					{
						y = (height_ - y);
					}
				}
				else
				{
					y = 0;
				}
				// In a bounded box, text taller than the box starts at the top instead of above
				// it.
				if (height_ != -1 && y < 0)
				{
					y = 0;
				}
				textBlocks_ = new TextBlock[blocks.Size()];
				for (int j_1 = 0; j_1 < textBlocks_.Length; j_1++)
				{
					textBlocks_[j_1] = (TextBlock)blocks.ElementAt(j_1);
					textBlocks_[j_1].y_ += y;
				}
			}
			finally
			{
				// Pops in the reverse order of the pushes at the start.
				if (scaleChanged)
				{
					Font.PopLocalizeSetting();
					this.font_ = orgFont;
				}
				if (!localizeFontEnable_)
				{
					Font.PopLocalizeSetting();
				}
				Graphics.PopAutoTextLayout();
			}
		}

		/// <summary>
		/// Bottom edge of the lowest text block, rounded up when the fraction is over 0.1.
		/// Pictograph blocks have empty text and are ignored.
		/// </summary>
		public virtual int GetHeight()
		{
			float maxh = 0;
			for (int i = 0; i < textBlocks_.Length; i++)
			{
				TextBlock block = textBlocks_[i];
				if (StringEx.Length(block.text_) == 0)
				{
					continue;
				}
				if (block.y_ + block.font_.GetHeight() > maxh)
				{
					maxh = block.y_ + block.font_.GetHeight();
				}
			}
			return (int)(maxh + 0.9f);
		}

		/// <summary>
		/// Works out the current reveal position with Frame's formula without changing any state.
		/// It then returns the bottom of the text blocks reached so far, walking blocks while the
		/// remaining count, less each block's character count, stays positive.
		/// </summary>
		public virtual int GetNextHeight()
		{
			long time = beginTime_;
			if (time == 0)
			{
				time = JSystem.CurrentTimeMillis() - 50L;
			}
			int curpos = (int)(JSystem.CurrentTimeMillis() - time) * speed_ / 50;
			if (curpos < 0)
			{
				curpos = 0;
			}
			if (curpos > length_ * 1000)
			{
				curpos = length_ * 1000;
			}
			float maxh = 0;
			int pos = curpos / 1000;
			for (int i = 0; i < textBlocks_.Length; i++)
			{
				if (pos <= 0)
				{
					break;
				}
				TextBlock block = textBlocks_[i];
				pos -= StringEx.Length(block.text_);
				if (StringEx.Length(block.text_) == 0)
				{
					continue;
				}
				if (block.y_ + block.font_.GetHeight() > maxh)
				{
					maxh = block.y_ + block.font_.GetHeight();
				}
			}
			return (int)(maxh);
		}

		public virtual void Draw(Graphics g, float dx, float dy)
		{
			this.Draw(g, dx, dy, 0);
		}

		public virtual void Draw(Graphics g, float dx, float dy, int scrollV)
		{
			// If the current transform makes the font box narrower in height than in width (for
			// example width scale 2 and height scale 1 give 0.5), x is scaled by that ratio so the
			// glyphs keep their proportions.
			bool local = false;
			if (g.CheckLocalMatrix())
			{
				Font font = g.GetFont(null);
				int height = font_.GetHeight();
				int width = font_.GetWidth();
				RectangleF trans = g.GetTransRectGUI(0, 0, font_.GetWidth(), font_.GetHeight(
					), null);
				float localW = trans.Width() / font_.GetWidth();
				float localH = trans.Height() / font_.GetHeight();
				float diffS = localH / localW;
				if (diffS < 1)
				{
					local = true;
					g.PushMatrix(Matrix.ScaleTemporary(diffS, 1));
				}
			}
			g.BeginLocalCoordination(ref dx, ref dy);
			try
			{
				Graphics.PushAutoTextLayout(false);
				// Lay out again when the Graphics scale has changed since the last layout.
				if (g.GetScale() != scaleRatio_)
				{
					SetGraphicsScale(g.GetScale());
					_makeTextBlocks();
				}
				Font.PushLocalizeSetting(false);
				int addFontH = 0;
				// Bounded boxes get 2 extra pixels of clip height for languages other than
				// Japanese.
				if (!Language.Japanese() && 0 < height_)
				{
					addFontH = 2;
				}
				if (renderRectVisible_ && width_ != -1 && height_ != -1)
				{
					g.SetColor(0, 255, 0);
					g.DrawRect2(dx - 2, dy - 2, width_ + 4, height_ + 4);
				}
				if (textCheckSize_ != 0 && autoScale_ && width_ != -1 && height_ != -1)
				{
					int checkValue = textCheckSize_;
					if (checkValue == -1)
					{
						checkValue = font_.GetHeight();
					}
					int renderSize = GetRenderingFontSize();
					if (renderSize != -1 && renderSize != font_.GetHeight() && renderSize < checkValue)
					{
						g.SetColor(255, 0, 0);
						g.DrawRect2(dx - 2, dy - 2, width_ + 4, height_ + 4);
						g.DrawRect2(dx - 3, dy - 3, width_ + 6, height_ + 6);
					}
				}
				if (width_ != -1)
				{
					g.ClipRect(dx, dy, width_, height_ + addFontH, true);
				}
				// c is the number of units still to reveal. Each block draws at most c and returns
				// the units it used, so drawing stops once the reveal position is reached.
				int c = pos_ / 1000;
				for (int i = 0; i < textBlocks_.Length; i++)
				{
					if (c <= 0)
					{
						break;
					}
					c -= textBlocks_[i].Draw(g, dx, dy - scrollV, dy, height_, c);
				}
			}
			finally
			{
				Font.PopLocalizeSetting();
				g.EndLocalCoordination();
				if (local)
				{
					g.PopMatrix();
				}
				Graphics.PopAutoTextLayout();
			}
			// Pops the clip pushed above, outside the finally block, under the same width_ test.
			if (width_ != -1)
			{
				g.PopClip();
			}
			if (draw_ < int.MaxValue)
			{
				draw_++;
			}
		}

		/// <summary>
		/// The clock starts 50 ms in the past, so the first Frame already reveals one unit at speed
		/// 1000 (50 * 1000 / 50 = 1000).
		/// </summary>
		public virtual void Frame()
		{
			if (beginTime_ == 0)
			{
				beginTime_ = JSystem.CurrentTimeMillis() - 50L;
			}
			long curpos = (JSystem.CurrentTimeMillis() - beginTime_) * speed_/ 50L;
			if (curpos < 0)
			{
				curpos = 0;
			}
			if (curpos > length_ * 1000)
			{
				curpos = length_ * 1000;
			}
			this.pos_ = unchecked((int)(curpos));
			for (int i = 0; i < textBlocks_.Length; i++)
			{
				if (textBlocks_[i].blink_ > 0)
				{
					// Counts from 0 to 2 * blink - 1. TextBlock hides the text while the count is
					// at least blink, so it shows for half of each cycle.
					textBlocks_[i].blinkCnt_ = (textBlocks_[i].blinkCnt_ + 1) % (textBlocks_[i].blink_
						 * 2);
				}
			}
			if (frame_ < int.MaxValue)
			{
				frame_++;
			}
		}

		public virtual void Reset()
		{
			pos_ = 0;
			beginTime_ = 0;
		}

		/// <summary>
		/// For languages other than Japanese the stored speed is 1.5 times the given one: 1000
		/// becomes 1500, and GetSpeed returns the scaled value.
		/// </summary>
		public virtual void SetSpeed(int speed)
		{
			this.speed_ = speed;
			if (!Language.Japanese())
			{
				speed_ = speed_ * 3 / 2;
			}
		}

		public virtual int GetSpeed()
		{
			return this.speed_;
		}

		public virtual void SetColor(int color)
		{
			this.color_ = color;
		}

		public virtual int GetColor()
		{
			return this.color_;
		}

		/// <summary>
		/// SetFontSize changes font_ in place, while SetFont stores a copy. Neither redoes the
		/// layout until SetText or a scale change.
		/// </summary>
		public virtual void SetFontSize(int size)
		{
			font_.SetSize(size);
		}

		public virtual void SetFont(Font font)
		{
			this.font_ = new Font(font);
		}

		public virtual Font GetFont()
		{
			return this.font_;
		}

		public virtual void SetAnchor(int anchor)
		{
			this.anchor_ = anchor;
		}

		public virtual int GetAnchor()
		{
			return this.anchor_;
		}

		/// <summary>
		/// Jumps straight to the fully revealed state. The static helpers use this so cached
		/// layouts always draw the whole text.
		/// </summary>
		public virtual void Flush()
		{
			pos_ = length_ * 1000;
			// Moves the clock back so that Frame computes the end position too. For example,
			// length 10 and speed 1000 give 10*10^6/1000/20 = 500 ms, and 500*1000/50 = 10000; the
			// extra 1 ms makes up for the divisions rounding down.
			beginTime_ = JSystem.CurrentTimeMillis() - ((length_ * 1000 * 1000L) / speed_) / 20L - 1;
		}

		/// <summary>
		/// pos_ of -1 also counts as finished.
		/// </summary>
		public virtual bool IsEnd()
		{
			if (pos_ == -1)
			{
				return true;
			}
			return pos_ >= length_ * 1000;
		}

		/// <summary>
		/// Takes effect only at the next layout, which is SetText or a scale-triggered relayout in
		/// Draw.
		/// </summary>
		public virtual void SetSize(float w, float h)
		{
			this.width_ = w;
			this.height_ = h;
		}

		public virtual void SetLineSpace(int lineSpace)
		{
			this.lineSpace_ = lineSpace;
		}

		public virtual void SetTextFormat(bool enable)
		{
			this.format_ = enable;
		}

		public virtual void Dispose()
		{
			for (int i = textBlocks_.Length - 1; i >= 0; i--)
			{
				textBlocks_[i].Dispose();
				textBlocks_[i] = null;
			}
			font_.Dispose();
			font_ = null;
			text_ = "";
		}

		public static void Draw(Graphics g, string text, float x, float y, int color, int
			 anchor = 0)
		{
			Draw((TextFormat)null, g, text, x, y, -1, -1, color, 0, anchor);
		}

		public static void Draw(TextFormat lf, Graphics g, string text, float x, float y,
			 int color, int anchor = 0)
		{
			Draw(lf, g, text, x, y, -1, -1, color, 0, anchor);
		}

		public static void Draw(Graphics g, string text, float x, float y, float w, float
			 h, int color, int lineSpace, int anchor = 0)
		{
			Draw((TextFormat)null, g, text, x, y, w, h, color, lineSpace, anchor);
		}

		/// <summary>
		/// Draws one-off text through the cache. The Graphics font size may be changed for the
		/// TextFormat or the localize scale and is restored at the end. On the localize path,
		/// top-anchored text moves down by half the height lost: 24 to 20 gives y + 2. A missing
		/// layout is built fully revealed, and wrapping is enabled only when lineSpace &gt; 0.
		/// </summary>
		public static void Draw(TextFormat lf, Graphics g, string text, float x, float y, 
			float w, float h, int color, int lineSpace, int anchor = 0)
		{
			Font font = g.GetFont(null);
			float scale = g.GetScale();
			if (anchor == 0)
			{
				anchor = Graphics.TOP | Graphics.LEFT;
			}
			int orgFontSize = -1;
			if (!Language.Japanese() && lf != null)
			{
				if (lf.GetFont() != -1 && lf.GetFont() != font.GetSize())
				{
					orgFontSize = font.GetSize();
					font.SetSize(lf.GetFont());
				}
				x = (int)(lf.GetX(x) + 0.01f);
				y = (int)(lf.GetY(y) + 0.01f);
				anchor = lf.GetAnchor(anchor);
			}
			// Localize scaling applies only when no TextFormat font size overrides it.
			bool localize = (lf == null || lf.GetFont() == -1) && font.IsNeedLocalizeScale();
			if (localize)
			{
				orgFontSize = font.GetSize();
				int height = font.GetHeight();
				font.SetSize(font.GetLocalizeScale());
				if ((anchor & (Graphics.VCENTER | Graphics.BOTTOM)) == 0)
				{
					y += (height - font.GetHeight()) / 2f;
				}
				Font.LockLocalizeSetting();
			}
			// The key uses the font size after any change above, so each effective size gets its
			// own entry.
			TextLayout lay = SearchCache(text, w, h, color, lineSpace, anchor, font.GetSize
				(), scale);
			if (lay != null)
			{
				lay.Draw(g, x, y);
			}
			else
			{
				lay = new TextLayout(true, true);
				lay.SetGraphicsScale(scale);
				lay.SetSize(w, h);
				lay.SetFontSize(font.GetSize());
				lay.SetColor(color);
				lay.SetLineSpace(lineSpace);
				lay.SetAnchor(anchor);
				lay.multiLine_ = lineSpace > 0;
				lay.SetText(text);
				lay.Flush();
				AddCache(lay);
				lay.Draw(g, x, y);
			}
			if (localize)
			{
				Font.UnlockLocalizeSetting();
			}
			if (orgFontSize != -1)
			{
				font.SetSize(orgFontSize);
			}
		}

		/// <summary>
		/// Truncates after adding 0.01, so 11.995 gives 12 and 11.9 gives 11.
		/// </summary>
		internal static int StringWidth(Font font, string text)
		{
			return (int)(StringWidthF((TextFormat)null, font, text) + 0.01f);
		}

		internal static int StringWidth(TextFormat lf, Font font, string text)
		{
			return (int)(StringWidthF(lf, font, text) + 0.01f);
		}

		internal static float StringWidthF(Font font, string text)
		{
			return StringWidthF((TextFormat)null, font, text);
		}

		internal static float StringWidthF(TextFormat lf, Font font, string text)
		{
			int orgFontSize = -1;
			if (!Language.Japanese() && lf != null && lf.GetFont() != -1 && lf.GetFont() != font.GetSize()
				)
			{
				orgFontSize = font.GetSize();
				font.SetSize(lf.GetFont());
			}
			bool localize = (lf == null || lf.GetFont() == -1) && font.IsNeedLocalizeScale();
			if (localize)
			{
				orgFontSize = font.GetSize();
				int height = font.GetHeight();
				font.SetSize(font.GetLocalizeScale());
				Font.LockLocalizeSetting();
			}
			int anchor = Graphics.TOP | Graphics.LEFT;
			int w = 1000;
			int h = font.GetHeight();
			int color = Graphics.GetColorOfRGB(0, 0, 0);
			TextLayout lay = SearchCache(text, w, h, Graphics.GetColorOfRGB(0, 0, 0), 0, anchor
				, font.GetSize(), 100);
			if (lay == null)
			{
				lay = new TextLayout(true, true);
				lay.SetGraphicsScale(100);
				lay.SetSize(w, h);
				lay.SetFontSize(font.GetSize());
				lay.SetColor(color);
				lay.SetLineSpace(0);
				lay.SetAnchor(anchor);
				lay.multiLine_ = false;
				lay.SetText(text);
				lay.Flush();
				AddCache(lay);
			}
			float ret = lay.GetTextWidthF();
			if (localize)
			{
				Font.UnlockLocalizeSetting();
			}
			if (orgFontSize != -1)
			{
				font.SetSize(orgFontSize);
			}
			return ret;
		}

		/// <summary>
		/// Linear scan that returns the first entry matching every layout parameter. The hash and
		/// length checks come before the full string comparison.
		/// </summary>
		private static TextLayout SearchCache(string text, float w, float h, int color, int
			 lineSpace, int anchor, int font, float scaleRatio)
		{
			int hashcode = text.GetHashCode();
			for (int i = 0; i < cache_.Length; i++)
			{
				TextLayout tmp = cache_[i];
				if (tmp != null && tmp.textHashCode_ == hashcode && StringEx.Length(tmp.text_) == 
					StringEx.Length(text) && tmp.text_.Equals(text) && (tmp.width_ == w) && (tmp.height_
					 == h) && (tmp.color_ == color) && (tmp.lineSpace_ == lineSpace) && (tmp.anchor_
					 == anchor) && (tmp.font_.GetSize() == font) && (tmp.scaleRatio_ == scaleRatio))
				{
					return tmp;
				}
			}
			return null;
		}

		/// <summary>
		/// Round robin: the oldest slot is overwritten and its layout disposed.
		/// </summary>
		private static void AddCache(TextLayout lay)
		{
			if (cache_[cachePointer_] != null)
			{
				cache_[cachePointer_].Dispose();
			}
			cache_[cachePointer_] = lay;
			cachePointer_ = (cachePointer_ + 1) % cache_.Length;
		}

		public virtual int GetTextWidth()
		{
			// Rounds up fractions above 0.1: 12.2 gives 13 and 12.05 gives 12.
			return (int)(this.textWidth_ + 0.9f);
		}

		public virtual float GetTextWidthF()
		{
			return this.textWidth_;
		}

		public virtual void SetGraphicsScale(float scaleRatio)
		{
			this.scaleRatio_ = scaleRatio;
		}

		/// <summary>
		/// Height of the first block's font, which shows the size auto-scaling settled on. -1 when
		/// there are no blocks.
		/// </summary>
		public virtual int GetRenderingFontSize()
		{
			return 0 < textBlocks_.Length ? textBlocks_[0].font_.GetHeight() : -1;
		}

		public virtual int GetRenderingWidth()
		{
			return (int)width_;
		}

		public virtual int GetRenderingHeight()
		{
			return (int)height_;
		}

		public virtual float GetRenderingWidthF()
		{
			return width_;
		}

		public virtual float GetRenderingHeightF()
		{
			return height_;
		}

		/// <summary>
		/// Has effect only when the DEBUG config flag is set.
		/// </summary>
		public virtual void SetTextCheckSize(int size = -1)
		{
			if (bririlin.common.cfg.Config.DEBUG)
			{
				textCheckSize_ = size;
			}
		}

		public static void SetRenderRectVisible(bool visible)
		{
			renderRectVisible_ = visible;
		}

		public static bool GetRenderRectVisible()
		{
			return renderRectVisible_;
		}

		/// <summary>
		/// wait is clamped to at least 1. An existing entry is updated in place, so layouts that
		/// already use the key pick up the change, and its Transform is replaced with a new Matrix.
		/// frame -1 selects animation.
		/// </summary>
		public static Pictograph AddPictograph(string key, Seb seb, int frame = -1, int wait = 1, 
			int x = 0, int y = 0, int margin = 0)
		{
			if (wait < 1)
			{
				wait = 1;
			}
			Pictograph pictogram = GetPictograph(key);
			if (pictogram != null)
			{
				pictogram.Seb = seb;
				pictogram.Frame = frame;
				pictogram.Wait = wait;
				pictogram.X = x;
				pictogram.Y = y;
				pictogram.Margin = margin;
				pictogram.Transform = new Matrix();
			}
			else
			{
				pictographList_[key] = pictogram = new Pictograph(key, seb, frame, wait, x, y, margin
					);
			}
			return pictogram;
		}

		/// <summary>
		/// Returns null when the key is absent.
		/// </summary>
		public static Pictograph GetPictograph(string key)
		{
			Pictograph ret;
			pictographList_.TryGetValue(key, out ret);
			return ret;
		}

		public static void RemovePictograph(string key)
		{
			pictographList_.Remove(key);
		}

		public static void ClearPictographs()
		{
			pictographList_.Clear();
		}

		public static void SetPictographVisible(bool visible)
		{
			pictographVisible_ = visible;
		}

		public static bool IsPictographVisible()
		{
			return pictographVisible_;
		}

		public virtual void SetLocalizeFontEnable(bool enable)
		{
			localizeFontEnable_ = enable;
		}

		/// <summary>
		/// One laid-out run of text or one pictograph, with its own Font copy that Dispose
		/// releases.
		/// </summary>
		internal class TextBlock
		{
			protected TextLayout parent_;

			public Font font_;

			public int color_;

			public string text_;

			public float x_;

			public float y_;

			public int blink_;

			public int blinkCnt_;

			public float width_;

			public bool isPictograph_;

			public string[] pictographParam_;

			/// <summary>
			/// The font is copied so later tag changes to the working font don't affect this block.
			/// </summary>
			public TextBlock(TextLayout parent, Font font, int color, float x, float y, int
				 blink)
			{
				parent_ = parent;
				this.font_ = new Font(font);
				this.color_ = color;
				this.x_ = x;
				this.y_ = y;
				this.blink_ = blink;
				this.text_ = "";
			}

			/// <summary>
			/// Returns the reveal units this block used: min(len, text length) for text, and 1 for
			/// a pictograph (0 when len is 0). Hidden, culled or missing-pictograph cases return
			/// the same count, so the reveal moves past them. Under a local matrix, the block's
			/// offset is applied as a translation.
			/// </summary>
			public virtual int Draw(Graphics g, float x, float y, float boxY, float boxH, int
				 len)
			{
				float sx = x_;
				float sy = y_;
				if (g.CheckLocalMatrix())
				{
					g.PushMatrix(Matrix.TranslateTemporary(sx, sy));
					sx = sy = 0f;
				}
				try
				{
					if (isPictograph_)
					{
						int ret = 1;
						if (len == 0)
						{
							return 0;
						}
						Pictograph pictogram = GetPictograph(pictographParam_[0]);
						if (pictogram == null)
						{
							return ret;
						}
						int frame = pictogram.Frame;
						int wait = pictogram.Wait;
						int sdx = pictogram.X;
						int sdy = pictogram.Y;
						if (1 < pictographParam_.Length && pictographParam_[1].Length > 0)
						{
							if (pictographParam_[1] == "∞")
							{
								frame = -1;
							}
							else
							{
								frame = int.Parse(pictographParam_[1]);
							}
						}
						if (2 < pictographParam_.Length && pictographParam_[2].Length > 0)
						{
							wait = int.Parse(pictographParam_[2]);
						}
						if (3 < pictographParam_.Length && pictographParam_[3].Length > 0)
						{
							sdx = int.Parse(pictographParam_[3]);
						}
						if (4 < pictographParam_.Length && pictographParam_[4].Length > 0)
						{
							sdy = int.Parse(pictographParam_[4]);
						}
						x += sdx;
						y += sdy;
						if (wait < 1)
						{
							wait = 1;
						}
						if (frame == -1)
						{
							// Animated frame. Example: draw_ 25, wait 4 and 3 frames give 6 % 3 =
							// 0.
							frame = (parent_.draw_ / wait) % pictogram.Seb.GetMaxFrame();
						}
						else if (frame >= pictogram.Seb.GetMaxFrame())
						{
							frame = pictogram.Seb.GetMaxFrame() - 1;
						}
						float ratio = font_.GetHeight() / 12f;
						short[] rect = pictogram.Seb.GetBoundingRect(frame);
						// Skipped when entirely above or below the box, measured with the scaled
						// bounding rect.
						if (boxH != -1)
						{
							if (y + y_ + (rect[1] + rect[3]) * ratio < boxY || boxY + boxH
								 < y + y_ + rect[1] * ratio)
							{
								return ret;
							}
						}
						if (pictographVisible_)
						{
							foreach (int[] sprite in pictogram.Seb.GetSprites(frame))
							{
								// sprite[1] indexes the image list and negative values are
								// skipped. [6] and [7] are the offset and [4] and [5] the size,
								// all scaled by ratio; [2] through [5] are passed on to
								// DrawScaledImage. [10] selects a render mode, and [11] holds
								// alpha in bits 24 to 31.
								if (sprite[1] >= 0)
								{
									bool renderMode = false;
									if (sprite[10] != 0)
									{
										renderMode = true;
									}
									if (renderMode)
									{
										int alpha = (int)(((sprite[11] & 0xFF000000L) >> 24) & 0xFF);
										// Under an existing render mode with operator 0, the
										// sprite alpha is scaled by the source ratio: alpha 200
										// with ratio 128 gives 100.
										if (g.GetRenderModeOperator() == 0 && g.GetRenderModeSrcRatio
											() != 255)
										{
											alpha = alpha * g.GetRenderModeSrcRatio() / 255;
											if (alpha > 255)
											{
												alpha = 255;
											}
										}
										if (sprite[10] == 1)
										{
											g.PushRenderMode(1, alpha, 255 - alpha);
										}
										else if (sprite[10] == 2)
										{
											g.PushRenderMode(1, alpha, 255);
										}
										else if (sprite[10] == 3)
										{
											g.PushRenderMode(2, alpha, 255);
										}
									}
									float dx = x + sx + sprite[6] * ratio;
									float dy = y + sy + sprite[7] * ratio;
									int width = (int)(sprite[4] * ratio + 0.01f);
									int height = (int)(sprite[5] * ratio + 0.01f);
									if (!pictogram.Transform.IsIdentity())
									{
										g.PushMatrix(pictogram.Transform);
									}
									g.DrawScaledImage(pictogram.Seb.manager_.img[sprite[1]], dx, dy, width, height, 
										sprite[2], sprite[3], sprite[4], sprite[5]);
									if (!pictogram.Transform.IsIdentity())
									{
										g.PopMatrix();
									}
									if (renderMode)
									{
										g.PopRenderMode();
									}
								}
							}
						}
						return ret;
					}
					else
					{
						int ret = len;
						if (ret > StringEx.Length(text_))
						{
							ret = StringEx.Length(text_);
						}
						// Hidden during the second half of the blink cycle, or when no units are
						// left to reveal.
						if (blink_ > 0 && blinkCnt_ >= blink_ || len == 0)
						{
							return ret;
						}
						if (boxH != -1)
						{
							if (y + y_ + font_.GetHeight() < boxY || boxY + boxH < y + y_)
							{
								return ret;
							}
						}
						g.SetColor(color_);
						// A partial reveal draws only the first len characters.
						if (len >= StringEx.Length(text_))
						{
							font_.Draw(g, text_, x + sx, y + sy);
						}
						else
						{
							font_.Draw(g, text_.Substring(0, len), x + sx, y + sy);
						}
						return ret;
					}
				}
				finally
				{
					if (g.CheckLocalMatrix())
					{
						g.PopMatrix();
					}
				}
			}

			public virtual void Dispose()
			{
				font_.Dispose();
				font_ = null;
				text_ = null;
			}
		}
	}
}

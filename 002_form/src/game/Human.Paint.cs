/*
 * Builds one human's draw list for the current frame by filling rows of paintInfo_ with position,
 * sprite set, frame, depth and draw type, then storing the row count in paintNum_. Row 0 holds the
 * main sprite; extra rows are copied from row 0 and then adjusted, so each inherits whatever row 0
 * held when it was copied. The character id and state pick a branch, and in the general branch the
 * first queued script's id and count choose the set and frame through threshold chains. After the
 * pose is chosen, the map offset is added to the filled rows, the head point is measured from the
 * final body sprite, and result icons are placed relative to that head point.
 */
using System;
using bririlin.unity.math;
using bririlin.unity.util;
using data;
using main;
using java.lang;

namespace game {
	public partial class Human {

		/// <summary>
		/// 人間の描画処理更新。
		/// </summary>
		/// <param name="offsetX">スクリーン位置</param>
		/// <param name="offsetY"></param>
		public void UpdatePaintInfo(int offsetX, int offsetY)
		{
			// Index of the next free row in paintInfo_; row 0 is reserved for the main sprite, so
			// overlays start at 1 and the final idx becomes paintNum_.
			int idx = 1;

			Character ch = GetCharacter();

			// The screen offsets are kept in fields as well as being used directly in the rows
			// below.
			paintCalcOffsetX_ = offsetX;
			paintCalcOffsetY_ = offsetY;

			// Character 13 takes a fixed two-row path and returns early, so it skips the map
			// offset, head measurement and result rows further down.
			if (ch.id_ == 13)
			{
				int[] pi = paintInfo_[0];
				pi[PI_LOOP_NUM] = -1;
				pi[PI_TYPE] = 1;
				pi[PI_X] = drawX_ + offsetX;
				pi[PI_Y] = drawY_ + offsetY - map_.GetDeckHeight(deck_);
				pi[PI_SEB] = 49;
				// The frame wraps by the set's frame count; e.g. frame_ 25 with 8 frames gives 1.
				pi[PI_FRAME] = frame_ % apdat_.resBody_.seb[49].GetMaxFrame();
				pi[PI_DEPTH] = int.MaxValue;

				int backDeck = 1;
				for (int d = map_.deck_.Length - 1; 1 <= d; d--)
				{
					MapChip mc = map_.GetMapChip(d, x_, y_);
					if (mc == null || mc.IsEmptyChip() || mc.GetModelId() == 10)
					{
						continue;
					}

					if (!mc.CheckSpace() || mc.groundModel_ != -1)
					{
						backDeck = mc.depth_;
						break;
					}
				}
				backDeck += 50000000;

				int dd = 0;
				backDeck = 50000000;
            	// The second row is a copy of row 0 with type, set, frame and depth replaced; its
            	// Y uses deck 0's height instead of the human's deck, and its depth ends up as
            	// 50000000 + 1.
            	JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[1], 0, paintInfo_[0].Length);
				pi = paintInfo_[1];
				pi[PI_TYPE] = PT_GLASSES;
				pi[PI_X] = drawX_ + offsetX;
				pi[PI_Y] = drawY_ + offsetY - map_.GetDeckHeight(dd);
				pi[PI_SEB] = 96;
				pi[PI_FRAME] = 0;
				pi[PI_DEPTH] = backDeck + 1;

				paintNum_ = 2;
				return ;
			}

			int cx = drawX_;
			int cy = drawY_;
			// raisedY lifts the draw point by the human's height; it serves both for the Y
			// coordinate and as the Y passed to chip depth lookups.
			int raisedY = cy - GetHeight();

			int[] paintInfo = paintInfo_[0];
			paintInfo[PI_LOOP_NUM] = -1;
			paintInfo[PI_X] = cx + offsetX;
			// Y also subtracts h_, but the depth lookups below use raisedY without it.
			paintInfo[PI_Y] = raisedY + offsetY - h_;
			// Every row later copied from row 0 inherits this draw type unless it sets its own.
			if (map_.type_ == 0)
			{
				paintInfo[PI_TYPE] = 1;
			}
			else
			{
				paintInfo[PI_TYPE] = 2;
			}
			// Character 9 is drawn from the vehicle resources rather than the body resources, at a
			// fixed near-maximum depth.
			if (ch.id_ == 9)
			{
				// dh starts at the current deck's height and follows the same ascend/descent shift
				// as the Y coordinate; it is used only for the overlay alpha below.
				int dh = map_.GetDeckHeight(deck_);
				int[] sc = GetFirstScript();
				if (sc != null && sc[JOB_SCRIPTID] == SCR_ASCEND_DESCENT)
				{
					// When the script's target deck sc[1] is above deck_, the sprite is raised by
					// sc[2]; otherwise it is lowered by sc[2].
					if (deck_ < sc[1])
					{
						dh += sc[2];
						paintInfo[PI_Y] -= sc[2];
					}
					else
					{
						dh -= sc[2];
						paintInfo[PI_Y] += sc[2];
					}
				}


            		paintInfo[PI_DEPTH] = Int32.MaxValue-1;
				if (state_ == STATE_ON_DECK)
				{
					paintInfo[PI_SEB] = 10;
				}
				else
				{
					paintInfo[PI_SEB] = 11;
				}
				// The frame is wrapped against the vehicle set, not the body set used by the other
				// branches.
				paintInfo[PI_FRAME] = frame_ % apdat_.resVehicle_.seb[paintInfo[PI_SEB]].GetMaxFrame();

				// If a chip exists on the open deck at this spot, a row of type 16 is added at the
				// open deck's height, one depth step below the main row.
				int openDeck = map_.GetOpenDeck();
				MapChip mcOpen = map_.GetMapChip(openDeck, x_, y_);
				if (mcOpen != null)
				{
					JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[idx], 0, paintInfo_[0].Length);	
					paintInfo_[idx][PI_TYPE] = 16;
					paintInfo_[idx][PI_SEB] = 12;
					paintInfo_[idx][PI_X] = cx + offsetX;
					paintInfo_[idx][PI_Y] = cy - map_.GetDeckHeight(openDeck) + offsetY - h_;
					paintInfo_[idx][PI_DEPTH]--;
					paintInfo_[idx][PI_FRAME] = 0;
					paintInfo_[idx][PI_LOOP_NUM] = 0;
					// Alpha fades with the height gap; e.g. dh 300 over an open deck at 200 gives
					// 255 - 100 = 155, a gap of 255 or more gives 0, and a negative gap clamps to
					// 255.
					paintInfo_[idx][PI_ALPHA] = AppData.Clamp(255 - (dh - map_.GetDeckHeight(openDeck)) * 1, 0, 255);
					idx++;
				}
			}
			else if (state_ == STATE_CLIMB)
			{
				int[] sc = GetFirstScript();
				MapChip mc = map_.GetMapChip(deck_, x_, y_);
				// This is the fallback depth when no chip exists: 1000000000 per map type plus
				// 50000000 per deck, e.g. type 1 on deck 2 gives 1100000000.
				int ds = 1000000000 * map_.type_ + 50000000 * deck_;
				if (mc != null)
				{
					ds = mc.GetDepth(raisedY + map_.GetDeckHeight(deck_));
				}

				// While climbing to a helicopter, the human also follows the vehicle's own
				// ascend/descent offset, compared against the vehicle's deck rather than its own.
				if (Check(FLAG_CLIMB_HELI) && vehicle_ != null)
				{
					int[] vehicleScript = vehicle_.GetFirstScript();
					if (vehicleScript != null && vehicleScript[JOB_SCRIPTID] == SCR_ASCEND_DESCENT)
					{
						if (vehicle_.deck_ < vehicleScript[1])
						{
							paintInfo[PI_Y] -= vehicleScript[2];
						}
						else
						{
							paintInfo[PI_Y] += vehicleScript[2];
						}
					}
				}
				// Without a climb script the human stays on set 58 at frame 0 at the deck's base
				// depth, ignoring the chip depth found above.
				if (sc == null || (sc[JOB_SCRIPTID] != SCR_CLIMB_UP && sc[JOB_SCRIPTID] != SCR_CLIMB_DOWN))
				{
					paintInfo[PI_DEPTH] = 1000000000 * map_.type_ + 50000000 * deck_;
					paintInfo[PI_SEB] = 58;
					paintInfo[PI_FRAME] = 0;
				}
				else
				{
					bool up = (sc[JOB_SCRIPTID] == SCR_CLIMB_UP);
					if (up)
					{
						paintInfo[PI_Y] -= sc[2];
					}
					else
					{
						paintInfo[PI_Y] += sc[2];
					}
					// Depth is left alone while FLAG_FLY is set. Climbing up with a deck above
					// takes the upper chip's depth plus one, or keeps ds if that chip is null;
					// every other case, including climbing up from the top deck, adds one deck
					// step of 50000000.
					if (!Check(FLAG_FLY))
					{
						if (sc[JOB_SCRIPTID] == SCR_CLIMB_UP && deck_ + 1 < map_.deck_.Length)
						{
							MapChip upperChip = map_.GetMapChip(deck_ + 1, x_, y_);
							if (upperChip != null)
							{
								ds = upperChip.depth_ + 1;
							}
						}
						else
						{
							ds += 50000000;
						}
					}
					paintInfo[PI_DEPTH] = ds;
					paintInfo[PI_SEB] = 58;
					if (up)
					{
						// Climbing up animates from the script's sc[3] counter divided by set 58's
						// BODY_PARAMS divisor and wrapped; climbing down holds frame 0.
						paintInfo[PI_FRAME] = (sc[3] / AppData.BODY_PARAMS[58][1]) % apdat_.resBody_.seb[58].GetMaxFrame();
					}
					else
					{
						paintInfo[PI_FRAME] = 0;
					}
				}
			}
			else
			{
				// With no chip under the human nothing is drawn: paintNum_ becomes 0 and the
				// method returns before any offsets are applied.
				MapChip mc = map_.GetMapChip(deck_, x_, y_);
				if (mc == null)
				{
					paintNum_ = 0;
					return ;
				}

				// The default pose is set 5 + dir_ with the raw frame_ counter, which the wrap
				// after the switch brings into range.
				paintInfo[PI_DEPTH] = mc.GetDepth(raisedY + map_.GetDeckHeight(deck_));
				paintInfo[PI_SEB] = 5 + dir_;
				paintInfo[PI_FRAME] = frame_;

				// On a finished chip of model 117, depth is raised by 25000000 unless deck_ is the
				// higher of atriumFromDeck_ and atriumToDeck_; e.g. a move from deck 1 to deck 3
				// is not raised on deck 3 but is raised on deck 1.
				if (mc.GetModelId() == 117 && !mc.IsConstructing())
				{
					if ((atriumFromDeck_ < atriumToDeck_ && atriumToDeck_ == deck_) ||
						(atriumFromDeck_ > atriumToDeck_ && atriumFromDeck_ == deck_))
					{
					}
					else
					{
						paintInfo[PI_DEPTH] += 25000000;
					}
				}
				// Idol humans draw row 0 from set ch.head_ of the vehicle resources with frame_ /
				// 10, raised 100 in depth, plus a second row one depth below at frame 0 whose set
				// depends on character id; ids outside 3 to 8 keep the copied set. Idols skip the
				// try block, so no frame wrap, bag or follower shift applies to them.
				if (type_ == HUMAN_IDOL)
				{
					paintInfo[PI_SEB] = ch.head_;
					paintInfo[PI_FRAME] = (frame_ / 10) % apdat_.resVehicle_.seb[paintInfo[PI_SEB]].GetMaxFrame();
					paintInfo[PI_DEPTH] += 100;

					JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[idx], 0, paintInfo_[0].Length);
					paintInfo_[idx][PI_DEPTH] = paintInfo[PI_DEPTH] - 1;
					paintInfo_[idx][PI_FRAME] = 0;
					if (ch.id_ == 3)
					{
						paintInfo_[idx][PI_SEB] = 1;
					}
					if (ch.id_ == 4 || ch.id_ == 5)
					{
						paintInfo_[idx][PI_SEB] = 4;
					}
					if (ch.id_ == 6 || ch.id_ == 7) 
					{
						paintInfo_[idx][PI_SEB] = 7;
					}
					if (ch.id_ == 8) 
					{
						paintInfo_[idx][PI_SEB] = 9;
					}
					idx++;
				}
				else
				{
					// Any exception while choosing the pose is caught and logged, and drawing
					// continues with whatever rows were filled up to that point.
					try
					{
					// An override set replaces only the set index; the frame stays frame_ and is
					// wrapped after the switch.
					if (overwriteSeb_ != -1)
					{
						paintInfo[PI_SEB] = overwriteSeb_;
					}
					else
					{
						// an is the node of the visited model that this human occupies, or null
						// when there is no visit or visitNode_ is out of range; every numbered
						// case adds its X, Y and depth offsets when present.
						int[] an = null;
						if (visit_ != null)
						{
							ChipModel ta = visit_.model_;
							if (visitNode_ < ta.nodes_.Length)
							{
								an = ta.nodes_[visitNode_];
							}
						}

						// With no script, scriptId is -1 and scriptCount 0, and a one-element
						// script also gives count 0; cases that read script[2] or script[5]
						// directly need scripts at least that long.
						int[] script = GetFirstScript();
						int scriptId = -1;
						int scriptCount = 0;
						if (script != null)
						{
							scriptId = script[0];
							if (1 < script.Length)
							{
								scriptCount = script[1];
							}
						}
						// Each case maps the script count to a set and frame; chains built with
						// f..c += n are cumulative, so each limit is the sum of all earlier steps.
						switch (scriptId)
						{
						// Frame 1, then frame 2 from count 10, then from count 14 frames 4 and 5
						// alternate every 5 counts; e.g. count 19 gives 4 + (5 / 5) % 2 = 5.
						// order_ is taken from script[5].
						case 34:
							paintInfo[PI_SEB] = dir_ + 13;
							if (scriptCount < 10)
							{
								paintInfo[PI_FRAME] = 1;
							}
							else if (scriptCount < 14)
							{
								paintInfo[PI_FRAME] = 2;
							}
							else
							{
								paintInfo[PI_FRAME] = 4 + ((scriptCount - 14) / 5) % 2;
							}
							order_ = script[5];
							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 35: // ドリンクを運ぶ
							paintInfo[PI_SEB] = dir_ + 35;
							if (scriptCount < 15)
							{
								paintInfo[PI_FRAME] = 0;
							}
							else if (scriptCount < 40)
							{
								paintInfo[PI_FRAME] = 1;
							}
							else
							{
								paintInfo[PI_FRAME] = 2;
							}

							order_ = script[5];
							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 79:	// チンパンジー: バナナの話し合い
							paintInfo[PI_SEB] = 76;
							if (scriptCount < 10)
							{
								paintInfo[PI_FRAME] = 0;
							}
							else if (scriptCount < 25)
							{
								paintInfo[PI_FRAME] = 2;
							}
							else if (scriptCount < 45)
							{
								paintInfo[PI_FRAME] = 3;
							}
							else if (scriptCount < 60)
							{
								paintInfo[PI_FRAME] = 4;
							}
							else if (scriptCount < 75)
							{
								paintInfo[PI_FRAME] = 5;
							}
							else
							{
								paintInfo[PI_FRAME] = 0;
							}
							order_ = script[5];
							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}

							// When the character has sunglasses, a glasses row is copied after the
							// node offsets were added, so it sits at the same spot one depth
							// above, using ch.sunglasses_ as its frame.
							if (ch.sunglasses_ != -1)
							{
								JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[idx], 0, paintInfo_[0].Length);	
								paintInfo_[idx][PI_TYPE] = PT_GLASSES;
								paintInfo_[idx][PI_DEPTH] = paintInfo[PI_DEPTH] + 1;
								paintInfo_[idx][PI_SEB] = 77;
								paintInfo_[idx][PI_FRAME] = ch.sunglasses_;
								idx++;
							}
							break;
						case 44: // リフトの乗り降り
							paintInfo[PI_SEB] = 67;
							int f44c = 0;
							// Cumulative limits are 18, 36, 40, 42, 44, 46, 48, 50 and 60; e.g.
							// count 41 falls between 40 and 41 and shows frame 5, and counts from
							// 60 fall back to frame 2.
							if (scriptCount < (f44c += 18))
							{
								paintInfo[PI_FRAME] = 2;
							}
							else if (scriptCount < (f44c += 18))
							{
								paintInfo[PI_FRAME] = 3;
							}
							else if (scriptCount < (f44c += 4))
							{
								paintInfo[PI_FRAME] = 4;
							}
							else if (scriptCount < (f44c += 2))
							{
								paintInfo[PI_FRAME] = 5;
							}
							else if (scriptCount < (f44c += 2))
							{
								paintInfo[PI_FRAME] = 6;
							}
							else if (scriptCount < (f44c += 2))
							{
								paintInfo[PI_FRAME] = 7;
							}
							else if (scriptCount < (f44c += 2))
							{
								paintInfo[PI_FRAME] = 8;
							}
							else if (scriptCount < (f44c += 2))
							{
								paintInfo[PI_FRAME] = 9;
							}
							else if (scriptCount < (f44c += 10))
							{
								paintInfo[PI_FRAME] = 3;
							}
							else
							{
								paintInfo[PI_FRAME] = 2;
							}

							order_ = script[5];
							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 45: // ロープの上り下り
							paintInfo[PI_SEB] = 68;
							// Limits 5, 35 and 40 give frame 1, a long frame 2, frame 1 again,
							// then frame 0; this case leaves order_ unchanged.
							int f45c = 0;
							int f45s = scriptCount;
							if (f45s < (f45c += 5))
							{
								paintInfo[PI_FRAME] = 1;
							}
							else if (f45s < (f45c += 30))
							{
								paintInfo[PI_FRAME] = 2;
							}
							else if (f45s < (f45c += 5))
							{
								paintInfo[PI_FRAME] = 1;
							}
							else
							{
								paintInfo[PI_FRAME] = 0;
							}

							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 46: // 梯子の上り下り
							paintInfo[PI_SEB] = 69;

							// Limits 1, 5 and 10; counts from 10 return to frame 0.
							int f46c = 0;
							if (scriptCount < (f46c += 1))
							{
								paintInfo[PI_FRAME] = 0;
							}
							else if (scriptCount < (f46c += 4))
							{
								paintInfo[PI_FRAME] = 1;
							}
							else if (scriptCount < (f46c += 5))
							{
								paintInfo[PI_FRAME] = 2;
							}
							else
							{
								paintInfo[PI_FRAME] = 0;
							}

							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 36: // ダンス(1人)
							paintInfo[PI_SEB] = 40;
							// Limits 5, 10, 20, 40 and 50 step frames 0 to 4, then frame 0 again;
							// order_ is taken from script[5].
							if (scriptCount < 5)
							{
								paintInfo[PI_FRAME] = 0;
							}
							else if (scriptCount < 10)
							{
								paintInfo[PI_FRAME] = 1;
							}
							else if (scriptCount < 20)
							{
								paintInfo[PI_FRAME] = 2;
							}
							else if (scriptCount < 40)
							{
								paintInfo[PI_FRAME] = 3;
							}
							else if (scriptCount < 50)
							{
								paintInfo[PI_FRAME] = 4;
							}
							else
							{
								paintInfo[PI_FRAME] = 0;
							}

							order_ = script[5];
							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 37: // ポーカー
							// Poker keeps the frame_ counter from the default pose and only
							// changes the set.
							paintInfo[PI_SEB] = 45;
							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 38: // 交換待ち
							// Set 61 + dir_ shows frame 2 twice, at counts 6 to 9 and 12 to 19,
							// around a short frame 1.
							paintInfo[PI_SEB] = dir_ + 61;
							if (scriptCount < 6)
							{
								paintInfo[PI_FRAME] = 0;
							}
							else if (scriptCount < 10)
							{
								paintInfo[PI_FRAME] = 2;
							}
							else if (scriptCount < 12)
							{
								paintInfo[PI_FRAME] = 1;
							}
							else if (scriptCount < 20)
							{
								paintInfo[PI_FRAME] = 2;
							}
							else
							{
								paintInfo[PI_FRAME] = 0;
							}

							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 39:
							paintInfo[PI_SEB] = 57;
							// Limits are 10, 20, 35, 40, 45, 70, 71, 72 and 73; count 50 shows
							// frame 4 and any count from 73 stays on frame 8.
							int f39c = 0;
							if (scriptCount < (f39c += 10))
							{
								paintInfo[PI_FRAME] = 0;
							}
							else if (scriptCount < (f39c += 10))
							{
								paintInfo[PI_FRAME] = 1;
							}
							else if (scriptCount < (f39c += 15))
							{
								paintInfo[PI_FRAME] = 0;
							}
							else if (scriptCount < (f39c += 5))
							{
								paintInfo[PI_FRAME] = 2;
							}
							else if (scriptCount < (f39c += 5))
							{
								paintInfo[PI_FRAME] = 3;
							}
							else if (scriptCount < (f39c += 25))
							{
								paintInfo[PI_FRAME] = 4;
							}
							else if (scriptCount < (f39c += 1))
							{
								paintInfo[PI_FRAME] = 5;
							}
							else if (scriptCount < (f39c += 1))
							{
								paintInfo[PI_FRAME] = 6;
							}
							else if (scriptCount < (f39c += 1))
							{
								paintInfo[PI_FRAME] = 7;
							}
							else
							{
								paintInfo[PI_FRAME] = 8;
							}

							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 74:
							paintInfo[PI_SEB] = 71;
							// This follows case 39's limits up to 71, then shows frame 6 until 81;
							// after that the set switches to 73, two more steps end at 91, and
							// from there frames 2 and 3 alternate every 4 counts. E.g. count 95
							// gives 2 + ((95 - 91) / 4) % 2 = 3.
							int f74c = 0;
							if (scriptCount < (f74c += 10))
							{
								paintInfo[PI_FRAME] = 0;
							}
							else if (scriptCount < (f74c += 10))
							{
								paintInfo[PI_FRAME] = 1;
							}
							else if (scriptCount < (f74c += 15))
							{
								paintInfo[PI_FRAME] = 0;
							}
							else if (scriptCount < (f74c += 5))
							{
								paintInfo[PI_FRAME] = 2;
							}
							else if (scriptCount < (f74c += 5))
							{
								paintInfo[PI_FRAME] = 3;
							}
							else if (scriptCount < (f74c += 25))
							{
								paintInfo[PI_FRAME] = 4;
							}
							else if (scriptCount < (f74c += 1))
							{
								paintInfo[PI_FRAME] = 5;
							}
							else if (scriptCount < (f74c += 10))
							{
								paintInfo[PI_FRAME] = 6;
							}
							else
							{
								paintInfo[PI_SEB] = 73;
								if (scriptCount < (f74c += 5))
								{
									paintInfo[PI_FRAME] = 0;
								}
								else if (scriptCount < (f74c += 5))
								{
									paintInfo[PI_FRAME] = 1;
								}
								else
								{
									paintInfo[PI_FRAME] = 2 + ((scriptCount - f74c) / 4) % 2;
								}
							}

							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 75:
							paintInfo[PI_SEB] = 72;
							// Frames 0 and 1 last five counts each, then from count 10 frames 2
							// and 3 alternate every 4 counts; this set is drawn 3 pixels higher
							// than the node offset.
							int f75c = 0;
							if (scriptCount < (f75c += 5))
							{
								paintInfo[PI_FRAME] = 0;
							}
							else if (scriptCount < (f75c += 5))
							{
								paintInfo[PI_FRAME] = 1;
							}
							else
							{
								paintInfo[PI_FRAME] = 2 + ((scriptCount - f75c) / 4) % 2;
							}

							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY] - 3;
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 76:
							// Same timing as case 75 on set 73, without the extra 3-pixel lift.
							paintInfo[PI_SEB] = 73;
							int f76c = 0;
							if (scriptCount < (f76c += 5))
							{
								paintInfo[PI_FRAME] = 0;
							}
							else if (scriptCount < (f76c += 5))
							{
								paintInfo[PI_FRAME] = 1;
							}
							else
							{
								paintInfo[PI_FRAME] = 2 + ((scriptCount - f76c) / 4) % 2;
							}

							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 78:  // チンパンジー: 待ち
							paintInfo[PI_SEB] = 75;
							// The last 10 counts before script[2] hold frame 3. E.g. with
							// script[2] 50, count 18 gives 1 + ((8 / 8) % 2) = 2, count 26 gives
							// 1, and counts from 40 give 3.
							if (scriptCount < 10)
							{
								paintInfo[PI_FRAME] = 0;
							}
							else if ((script[2] - 10) <= scriptCount)// 最終値
							{
								paintInfo[PI_FRAME] = 3;
							}
							else
							{
								paintInfo[PI_FRAME] = 1 + (((scriptCount - 10) / 8) % 2);
							}
							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY] - 3;
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 77:  // チンパンジー: ゴルフ
							paintInfo[PI_SEB] = 74;
							// Same timing as case 78, using set 74 and without the 3-pixel lift.
							if (scriptCount < 10)
							{
								paintInfo[PI_FRAME] = 0;
							}
							else if ((script[2] - 10) <= scriptCount)// 最終値
							{
								paintInfo[PI_FRAME] = 3;
							}
							else
							{
								paintInfo[PI_FRAME] = 1 + (((scriptCount - 10) / 8) % 2);
							}
							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 40:
							paintInfo[PI_SEB] = dir_ + 5;
							// f40d is frame_, copied into the frame at the default pose. Counts 30
							// to 35 turn through the next three directions at two counts each, and
							// 66 to 71 turn back the other way; e.g. dir_ 1 at count 32 shows set
							// (1 + 2) % 4 + 5 = 8. During a turn the frame is 0.
							int f40d = paintInfo[PI_FRAME];
							if (30 <= f40d && f40d < 36)
							{
								int f40d2 = f40d - 30;
								if (f40d2 < 2)
								{
									paintInfo[PI_SEB] = (dir_ + 1) % 4 + 5;
								}
								else if (f40d2 < 4)
								{
									paintInfo[PI_SEB] = (dir_ + 2) % 4 + 5;
								}
								else if (f40d2 < 6)
								{
									paintInfo[PI_SEB] = (dir_ + 3) % 4 + 5;
								}
								paintInfo[PI_FRAME] = 0;
							}
							if (66 <= f40d && f40d < 72)
							{
								int f40d2 = f40d - 66;
								if (f40d2 < 2)
								{
									paintInfo[PI_SEB] = (dir_ + 3) % 4 + 5;
								}
								else if (f40d2 < 4)
								{
									paintInfo[PI_SEB] = (dir_ + 2) % 4 + 5;
								}
								else if (f40d2 < 6)
								{
									paintInfo[PI_SEB] = (dir_ + 1) % 4 + 5;
								}
								paintInfo[PI_FRAME] = 0;
							}
							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 41:
							paintInfo[PI_SEB] = dir_ + 5;
							// Nothing changes for the first 20 counts. After that the count
							// repeats in cycles of 60, and only the listed positions keep
							// the walking pose; every other position shows the idle set at frame
							// 1.
							int f41d = script[1] - 20;
							// E.g. script[1] 35 gives 15, which is listed and keeps the walking
							// pose, while 40 gives 20 and shows set dir_ + 21 at frame 1.
							int f41m = f41d % 60;
							if (f41d < 0)
							{
							}
							else if (f41m == 0 || f41m == 1 || f41m == 2 ||
									 f41m == 45 || f41m == 46 || f41m == 47 ||
									 f41m == 15 || f41m == 16 || f41m == 17 ||
									 f41m == 30 || f41m == 31 || f41m == 32)
							{
							}
							else
							{
								paintInfo[PI_SEB] = dir_ + 21;
								paintInfo[PI_FRAME] = 1;
							}
							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 42:
							// DIR_RIGHT and DIR_UP use set 46; the other directions use 47.
							if (dir_ == DIR_RIGHT || dir_ == DIR_UP)
							{
								paintInfo[PI_SEB] = 46;
							}
							else
							{
								paintInfo[PI_SEB] = 47;
							}
							int f42c = 5;
							// After 5 counts a 30-count cycle runs: frames 0 to 3 for two counts
							// each, frame 4 for five counts, then frame 0 for the remaining 17.
							// E.g. script[1] 16 gives 11 and frame 4.
							int f42d = script[1] - f42c;
							paintInfo[PI_FRAME] = 0;
							if (0 <= f42d)
							{
								f42d = f42d % 30;
								int f42di = 0;
								if (f42d < (f42di += 2))
								{
									paintInfo[PI_FRAME] = 0;
								}
								else if (f42d < (f42di += 2))
								{
									paintInfo[PI_FRAME] = 1;
								}
								else if (f42d < (f42di += 2))
								{
									paintInfo[PI_FRAME] = 2;
								}
								else if (f42d < (f42di += 2))
								{
									paintInfo[PI_FRAME] = 3;
								}
								else if (f42d < (f42di += 5))
								{
									paintInfo[PI_FRAME] = 4;
								}
								else
								{
									paintInfo[PI_FRAME] = 0;
								}
							}
							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 43:
							if (dir_ == DIR_RIGHT || dir_ == DIR_UP)
							{
								paintInfo[PI_SEB] = 46;
							}
							else
							{
								paintInfo[PI_SEB] = 47;
							}
							int f43c = 8;
							int f43d = scriptCount - f43c;
							// A human on queue base node 1 starts 12 counts later, half of the
							// 24-count cycle; e.g. count 20 gives 12 and frame 4 on other nodes,
							// but 0 and frame 0 on node 1.
							if (queueBaseNode_ == 1)
							{
								f43d -= 12;
							}
							paintInfo[PI_FRAME] = 0;
							if (0 <= f43d)
							{
								f43d = f43d % 24;
								int f43di = 0;
								if (f43d < (f43di += 2))
								{
									paintInfo[PI_FRAME] = 0;
								}
								else if (f43d < (f43di += 2))
								{
									paintInfo[PI_FRAME] = 1;
								}
								else if (f43d < (f43di += 2))
								{
									paintInfo[PI_FRAME] = 2;
								}
								else if (f43d < (f43di += 2))
								{
									paintInfo[PI_FRAME] = 3;
								}
								else if (f43d < (f43di += 5))
								{
									paintInfo[PI_FRAME] = 4;
								}
								else
								{
									paintInfo[PI_FRAME] = 0;
								}
							}
							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 51:
							// Counts 15 to 24 show set 41 + dir_ at frame 1; all other counts show
							// set 1 + dir_ at frame 0.
							if (15 <= scriptCount && scriptCount < 25)
							{
								paintInfo[PI_SEB] = 41 + dir_;
								paintInfo[PI_FRAME] = 1;
							}
							else
							{
								paintInfo[PI_SEB] = 1 + dir_;
								paintInfo[PI_FRAME] = 0;
							}
							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						case 52:
							// Counts 1 to 7 and 35 to 44 switch to set 41 + dir_ at frame 1; other
							// counts keep the default set 5 + dir_ at frame 0.
							if (1 <= scriptCount && scriptCount < 8)
							{
								paintInfo[PI_SEB] = 41 + dir_;
								paintInfo[PI_FRAME] = 1;
							}
							else if (35 <= scriptCount && scriptCount < 45)
							{
								paintInfo[PI_SEB] = 41 + dir_;
								paintInfo[PI_FRAME] = 1;
							}
							else
							{
								paintInfo[PI_FRAME] = 0;
							}
							if (an != null)
							{
								paintInfo[PI_X] += an[NODE_OFSX];
								paintInfo[PI_Y] += an[NODE_OFSY];
								paintInfo[PI_DEPTH] += an[NODE_OFSZ];
							}
							break;
						default:
							// Without a matched script id the pose depends on state; the
							// helicopter wait pose applies only while the script queue is empty.
							if (state_ == STATE_HELI_WAIT && script_.Size() == 0)
							{
								paintInfo[PI_SEB] = 22;
								paintInfo[PI_FRAME] = (frame_ / AppData.BODY_PARAMS[22][1]) % apdat_.resBody_.seb[22].GetMaxFrame();
							}
							else if (state_ == STATE_SHIP_WAIT)
							{
								paintInfo[PI_SEB] = 24;
								paintInfo[PI_FRAME] = (frame_ / AppData.BODY_PARAMS[24][1]) % apdat_.resBody_.seb[24].GetMaxFrame();
							}
							else if (state_ == STATE_SHIP_SEND_OFF)
							{
								paintInfo[PI_FRAME] = 0;
								// The send-off pose animates only when save value ints[45] is 5, 6
								// or 7; otherwise the default set holds frame 0.
								int progress = apdat_.save_.ints[45];
								if (progress == 7 || progress == 5 || progress == 6)
								{
									paintInfo[PI_SEB] = 24;
									paintInfo[PI_FRAME] = (frame_ / AppData.BODY_PARAMS[24][1]) % apdat_.resBody_.seb[24].GetMaxFrame();
								}
							}
							else if (state_ == STATE_EMBARK)
							{
								paintInfo[PI_FRAME] = 0;
								// Customers show set 43 at frame 1 for frame_ 0 to 9 and 30 to 39;
								// other humans show set 41 at frame 2 for 5 to 14 and 25 to 34,
								// and switch to set 54 from 43 on.
								if (type_ == TYPE_CUSTOMER)
								{
									if (0 <= frame_ && frame_ < 10)
									{
										paintInfo[PI_SEB] = 43;
										paintInfo[PI_FRAME] = 1;
									}
									if (30 <= frame_ && frame_ < 40)
									{
										paintInfo[PI_SEB] = 43;
										paintInfo[PI_FRAME] = 1;
									}
								}
								else
								{
									if (5 <= frame_ && frame_ < 15)
									{
										paintInfo[PI_SEB] = 41;
										paintInfo[PI_FRAME] = 2;
									}
									if (25 <= frame_ && frame_ < 35)
									{
										paintInfo[PI_SEB] = 41;
										paintInfo[PI_FRAME] = 2;
									}
									if (43 <= frame_)
									{
										paintInfo[PI_SEB] = 54;
										paintInfo[PI_FRAME] = 0;
									}

									// In two windows an extra row of set 86 is drawn 6 right, 12
									// up and one depth below, shifted one more pixel up and right
									// for frame_ below 7 in the first window and from 32 in the
									// second.
									if (0 < frame_ && frame_ < 15)
									{
										JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[idx], 0, paintInfo_[0].Length);	
										paintInfo_[idx][PI_TYPE] = PT_GLASSES;
										paintInfo_[idx][PI_X] += 6;
										paintInfo_[idx][PI_Y] -= 12;
										paintInfo_[idx][PI_DEPTH] = paintInfo[PI_DEPTH] - 1;
										paintInfo_[idx][PI_SEB] = 86;
										paintInfo_[idx][PI_FRAME] = 1;

										if (frame_ < 7)
										{
											paintInfo_[idx][PI_X] += 1;
											paintInfo_[idx][PI_Y] -= 1;
										}
										idx++;
									}
									if (25 < frame_ && frame_ < 40)
									{
										JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[idx], 0, paintInfo_[0].Length);	
										paintInfo_[idx][PI_TYPE] = PT_GLASSES;
										paintInfo_[idx][PI_X] += 6;
										paintInfo_[idx][PI_Y] -= 12;
										paintInfo_[idx][PI_DEPTH] = paintInfo[PI_DEPTH] - 1;
										paintInfo_[idx][PI_SEB] = 86;
										paintInfo_[idx][PI_FRAME] = 0;

										if (32 <= frame_)
										{
											paintInfo_[idx][PI_X] += 1;
											paintInfo_[idx][PI_Y] -= 1;
										}

										idx++;
									}
								}
							}
							else if (state_ == STATE_HOME)
							{
								// At home the pose comes from the first node of the home model;
								// with no home_ the default walking pose is kept.
								if (home_ != null)
								{
									ChipModel newChipModel = home_.model_;
									an = newChipModel.nodeTable_[0][0];
									int seb = an[NODE_SEB];
									// A BODY_PARAMS entry whose third field is not -1 redirects to
									// a directional set: that value plus dir_.
									if (AppData.BODY_PARAMS[seb][2] != -1)
									{
										seb = AppData.BODY_PARAMS[seb][2] + dir_;
									}
									paintInfo[PI_SEB] = seb;
									paintInfo[PI_X] += an[NODE_OFSX];
									paintInfo[PI_Y] += an[NODE_OFSY];
									paintInfo[PI_DEPTH] += an[NODE_OFSZ];
									paintInfo[PI_FRAME] = 0;
								}
							}
							else 
							{
								// A visit pose uses a SCR_VISIT script's count if there is one, or
								// visitTime_ otherwise, and needs the node an; without an the
								// default pose stays, but the glasses check below still runs.
								if ((state_ == STATE_VISIT || scriptId == SCR_VISIT) && visit_ != null)
								{
									ChipModel visitModel = visit_.model_;
									int vt = visitTime_;
									if (scriptId == SCR_VISIT)
									{
										vt = scriptCount;
									}

									if (an != null)
									{
										int seb = an[NODE_SEB];
										if (AppData.BODY_PARAMS[seb][2] != -1)
										{
											seb = AppData.BODY_PARAMS[seb][2] + dir_;
										}
										// Model overrides run in order: 136, 66 and 55 change the
										// set before the frame is computed, while 59 and 138
										// replace both set and frame afterwards.
										if (visitModel.id_ == 136 && vt >= 8)
										{
											seb = 39;
										}
										if (visitModel.id_ == 66 && 5 <= vt && vt < visitModel.useTime_ - 10)
										{
											seb = 70;
										}
										if (visitModel.id_ == 55 && !ch.IsChimpan() && !ch.IsBririlin())
										{
											seb = 55;
										}
										paintInfo[PI_SEB] = seb;
										paintInfo[PI_X] += an[NODE_OFSX];
										paintInfo[PI_Y] += an[NODE_OFSY];
										paintInfo[PI_DEPTH] += an[NODE_OFSZ];
										// The frame is the visit time divided by the set's
										// BODY_PARAMS divisor; e.g. vt 10 with divisor 4 gives 2,
										// which is wrapped after the switch.
										paintInfo[PI_FRAME] = vt / AppData.BODY_PARAMS[seb][1];
										if (visitModel.id_ == 59 && Check(FLAG_POKER))
										{
											paintInfo[PI_SEB] = 68;
											paintInfo[PI_FRAME] = 2;
										}
										// Model 138 flashes set 61 at frame 2 on even six-count
										// blocks from 43 to 179: vt 48 is block 8 and shows it, vt
										// 54 is block 9 and does not.
										if (visitModel.id_ == 138 && 43 <= vt && vt < 180 && (vt / 6) % 2 == 0)
										{
											paintInfo[PI_SEB] = 61;
											paintInfo[PI_FRAME] = 2;
										}
									}

									// Glasses are added only when the final set, after the
									// overrides above, is set 25.
									if (paintInfo[PI_SEB] == 25 && ch.sunglasses_ != -1)
									{
										JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[idx], 0, paintInfo_[0].Length);	
										paintInfo_[idx][PI_TYPE] = PT_GLASSES;
										paintInfo_[idx][PI_DEPTH] = paintInfo[PI_DEPTH] + 1;
										paintInfo_[idx][PI_SEB] = 77;
										paintInfo_[idx][PI_FRAME] = ch.sunglasses_;
										idx++;
									}
								}
								else if (state_ == STATE_SLEEP)
								{
									// Sleep uses the same node-based pose as a visit, without the
									// model overrides or glasses.
									int vt = visitTime_;
									if (scriptId == SCR_VISIT)
									{
										vt = scriptCount;
									}
									if (an != null)
									{
										int seb = an[NODE_SEB];
										if (AppData.BODY_PARAMS[seb][2] != -1)
										{
											seb = AppData.BODY_PARAMS[seb][2] + dir_;
										}
										paintInfo[PI_SEB] = seb;
										paintInfo[PI_X] += an[NODE_OFSX];
										paintInfo[PI_Y] += an[NODE_OFSY];
										paintInfo[PI_DEPTH] += an[NODE_OFSZ];
										paintInfo[PI_FRAME] = vt / AppData.BODY_PARAMS[seb][1];
									}
								}
								else if (state_ == STATE_ROOM_SEARCH)
								{
									// From visitTime_ 40 the search pose switches to set 10 for
									// DIR_UP and DIR_RIGHT and to set 11 otherwise, at frame 0.
									if (visitTime_ >= 40)
									{
										paintInfo[PI_SEB] = 11;
										if (dir_ == DIR_UP || dir_ == DIR_RIGHT)
										{
											paintInfo[PI_SEB] = 10;
										}
										paintInfo[PI_FRAME] = 0;
									}
								}
								else if (state_ == STATE_GANGWAYOFF_WAIT)
								{
									paintInfo[PI_SEB] = 22;
									paintInfo[PI_FRAME] = frame_ / AppData.BODY_PARAMS[paintInfo[PI_SEB]][1];
								}
								else if (state_ == STATE_ON_DECK && mc != null && !mc.IsConstructing())
								{
									int mcid = mc.GetModelId();
									if (mcid == 132)
									{
										ChipModel mcm = mc.GetModel();
										// For model 132 the human's point and the chip's corner
										// are both converted to top view, and the human is tested
										// against a rectangle of 44 by 21 units per chip size,
										// inset 15 on each side, 4 at the top and 8 at the bottom.
										int[] iso = apdat_.TransformTopView((int)x_, (int)y_);
										int cx1 = iso[0];
										int cy1 = iso[1];
										int[] chipIso = apdat_.GetIsometric(mc.xi_, mc.yi_);
										iso = apdat_.TransformTopView(chipIso[0] + 22, chipIso[1] + 21);
										int w = 44 * mcm.sizeWidth_;
										int h = 21 * mcm.sizeHeight_;
										if (BririlinMath.CheckHitPointRect(cx1, cy1, iso[0] - w + 15, iso[1] - h + 4, w - 30, h - 12))
										{
											paintInfo[PI_SEB] = 17 + dir_;
											paintInfo[PI_FRAME] = frame_ / AppData.BODY_PARAMS[paintInfo[PI_SEB]][1];
										}
									}
									else if (mcid == 131)
									{
										int[] chipIso = apdat_.GetIsometric(mc.xi_, mc.yi_);
										// For model 131 a circle test is used after scaling dx by
										// 21/47, with the human inside when the scaled distance is
										// under 12; e.g. dx 20 scales to 8, and with dy 0 that
										// gives 64 < 144, inside, while dx 47 scales to 21 and is
										// outside.
										int dx = chipIso[0] + 22 - (int)x_;
										int dy = chipIso[1] - 1 - (int)y_;
										dx = dx * 21 / 47;
										if (dx * dx + dy * dy < 144)
										{
											paintInfo[PI_SEB] = 17 + dir_;
											paintInfo[PI_FRAME] = frame_ / AppData.BODY_PARAMS[paintInfo[PI_SEB]][1];
										}
									}
								}
							}
								break;
							}
						}
                        
						// All non-idol poses end here, and the frame is wrapped to the chosen body
						// set's frame count, so the counters above may exceed it; overlays copied
						// earlier in the switch keep their own frames.
						paintInfo[PI_FRAME] = paintInfo[PI_FRAME] % apdat_.resBody_.seb[paintInfo[PI_SEB]].GetMaxFrame();
						// Set 3 gets an extra row copied from row 0, two depth steps above, with
						// the same set.
						if (3 <= paintInfo[PI_SEB] && paintInfo[PI_SEB] <= 3)
						{
							JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[idx], 0, paintInfo_[0].Length);	
							paintInfo_[idx][PI_DEPTH] = paintInfo[PI_DEPTH] + 2;
							paintInfo_[idx][PI_SEB] = 3 + (paintInfo[PI_SEB] - 3);
							idx++;
						}

						// With FLAG_TRUNK, body sets 1 to 4 and 5 to 8 map to bag directions 0 to
						// 3, and a bag row of set 67 + bagDir is added with the body's frame.
						// Directions 2 and 3 go two depth steps above the body and 0 and 1 two
						// below; e.g. set 7 gives bagDir 2 and set 69 at depth + 2. Other sets get
						// no bag.
						if (Check(FLAG_TRUNK))
						{
							int bagDir = -1;
							if (5 <= paintInfo[PI_SEB] && paintInfo[PI_SEB] <= 8) // 左姿勢
							{
								bagDir = paintInfo[PI_SEB] - 5;
							}
							if (1 <= paintInfo[PI_SEB] && paintInfo[PI_SEB] <= 4) // 前面姿勢
							{
								bagDir = paintInfo[PI_SEB] - 1;
							}
							if (bagDir != -1)
							{
								JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[idx], 0, paintInfo_[0].Length);	
								paintInfo_[idx][PI_TYPE] = PT_GLASSES;
								if (bagDir == 2 || bagDir == 3) // 奥姿勢
								{
									paintInfo_[idx][PI_DEPTH] = paintInfo[PI_DEPTH] + 2;
								}
								else // 手前姿勢
								{
									paintInfo_[idx][PI_DEPTH] = paintInfo[PI_DEPTH] - 2;
								}
								paintInfo_[idx][PI_SEB] = 67 + bagDir;
								idx++;
							}
						}

						// This runs after the wrap and after the overlays are copied, so overlays
						// keep the unshifted set index and only the body is moved by
						// 25.
						if (ch.id_ == 2 && followers_ != null && followers_.Size() > 0)
						{
							paintInfo[PI_SEB] += 25;
						}
					}
					catch (System.Exception)
					{
						// The log line holds the character name, the state and the first script
						// id, or -1 when there is no script.
						Log.Info(GetCharacter().name_ + ":" + state_ + "," + (GetFirstScript() != null ?  GetFirstScript()[0] : -1), null);
					}
				}
			}

			// The map offset is added to every row filled so far, overlays included, before the
			// head is measured.
			int[] off = map_.GetOffset();
			for (int i = 0; i < idx; i++)
			{
				paintInfo_[i][PI_X] += off[0];
				paintInfo_[i][PI_Y] += off[1];
			}

			if (type_ != HUMAN_IDOL)
			{
				// The head point comes from the first sprite of the body frame whose second field
				// is 0 or 1; e.g. x 100, offsetX 20, rc[6] 3 and rc[4] 10 give headCenterX_ 100 -
				// 20 + 3 + 5 = 88. The screen offset is removed here and added back where the head
				// is used. Idols keep their previous head values.
				foreach (int[] rc in apdat_.resBody_.seb[paintInfo[PI_SEB]].GetSprites(paintInfo[PI_FRAME]))
				{
					if (rc[1] == 0 || rc[1] == 1)
					{
						headCenterX_ = paintInfo[PI_X] - offsetX + rc[6] + rc[4] / 2;
						// The top sits 6 pixels plus the character's height_ above the sprite's
						// centre.
						headTopY_ = paintInfo[PI_Y] - offsetY + rc[7] + rc[5] / 2 - 6 - GetCharacter().height_;
						break;
					}
				}
			}

			// ツアー結果表示
			if (excursionResult_ != null && excursionResult_[1] != -1)
			{
				// Result rows are placed from the head point, which already includes the map
				// offset, plus the screen offset; they are added after the offset loop, so they
				// are not shifted twice.
				JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[idx], 0, paintInfo_[0].Length);	
				paintInfo_[idx][PI_TYPE] = PT_GLASSES;
				paintInfo_[idx][PI_DEPTH] = paintInfo[PI_DEPTH] + 1;
				paintInfo_[idx][PI_SEB] = 105;
				paintInfo_[idx][PI_FRAME] = dir_;
				paintInfo_[idx][PI_X] = headCenterX_ + offsetX;
				paintInfo_[idx][PI_Y] = headTopY_ + offsetY + 3;
				idx++;

				// The second row copies the first one depth above, with set 106 animated by the
				// game's global loop counter wrapped to the game resource's frame count.
				JSystem.Arraycopy(paintInfo_[idx - 1], 0, paintInfo_[idx], 0, paintInfo_[idx].Length);	
				paintInfo_[idx][PI_DEPTH]++;
				paintInfo_[idx][PI_SEB] = 106;
				paintInfo_[idx][PI_FRAME] = apdat_.frmGame_.loopCounter_ % apdat_.resGame_.seb[paintInfo_[idx][PI_SEB]].GetMaxFrame();
				idx++;
			}

			// paintNum_ counts row 0 plus every overlay added; rows at and past this index are not
			// cleared here.
			paintNum_ = idx;
		}
	}
}

/*
 * Draws the game view each frame, advances game logic each tick for the partial GameForm class,
 * and runs a small queue of script commands. RenderGameScreen swaps VIEW_W/VIEW_H to the game area
 * for the duration of a draw. It then marks visible humans, tiles a scrolling sea pattern, and
 * queues cursor and build markers into apdat_'s shared z-sort list. It draws that list in masked
 * passes, with a shadow polygon, previews and effects placed between them. Update reads input,
 * runs UpdateState one or more times, rebuilds invalidated map data and saves. SetCursor keeps the
 * cursor (save ints 4 and 5) and the camera inside the map view.
 */
namespace form
{
	using kg = bririlin.unity.graph.Graph;

	using Log = bririlin.unity.util.Log;

	using BririlinMath = bririlin.unity.math.BririlinMath;

	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// Returns false without drawing anything when the offscreen already has content and this
		/// form is not on top. Otherwise it draws the whole scene and returns true.
		/// </summary>
		public bool RenderGameScreen(bririlin.unity.ui.Graphics g, bririlin.unity.graphics.Offscreen offscreen)
		{
			// An empty offscreen is still drawn even while another form is on top.
			if (!offscreen.IsEmpty && !apdat_.IsTopForm(this))
			{
				return false;
			}

			g.GLClear(false, true, false, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0, 0));

			VIEW_W = view_.GetGameWidth();
			VIEW_H = view_.GetGameHeight() - VIEW_Y;

			// Keeps scale_ between GetScaleMin() and GetScaleMax() + 40. SetScale is called only
			// when the value actually changes.
			int newScale = main.AppData.Clamp(scale_, GetScaleMin(), GetScaleMax() + 40);
			if (newScale != scale_)
			{
				SetScale(newScale);
			}

			// The view_-based sizes are kept here because the try block replaces them with
			// GetGameWidth/GetGameHeight. The finally block restores them even if drawing throws.
			int back_viewW = VIEW_W;
			int back_viewH = VIEW_H;

			try
			{
				VIEW_W = GetGameWidth();
				VIEW_H = GetGameHeight();

				bool nightTime = apdat_.CheckNightTime();
				bool createableTomb = (apdat_.save_.ints[10] == 1);

				// Scene mode hides state overlays: effects, the focus marker and the hover cursor.
				bool showStates = !sceneMode_;

				int visibleBottom = VIEW_H;

				// Starts at the deck count. It becomes the mesh depth layer for the later passes
				// and is incremented once so the final pass sits above.
				int maxDepthLayer = apdat_.maps_[0].deck_.Length;

				errLine_ = 6;
				int zero = 0;
				int cX;
				int cY;
				// cX, offset_x and delta_x hold the same screen position of the world origin. For
				// example, camX_ = 100 gives -100, and camY_ = 50 gives VIEW_Y - 50.
				cX = zero - camX_;
				cY = zero + VIEW_Y - camY_;

				int offset_x;
				int offset_y;
				offset_x = zero - camX_;
				offset_y = zero + VIEW_Y - camY_;
				int delta_x;
				int delta_y;
				delta_x = zero - camX_;
				delta_y = zero + VIEW_Y - camY_;

				// First pass over the maps clears draw_ on every human and stores its head anchor,
				// including the map offset. It then flags humans whose box meets the game area, or
				// that pass Check(512), and refreshes their paint info.
				for (int m = 0; m < apdat_.maps_.Length; m++)
				{
					game.Map map = apdat_.maps_[m];
					if (map == null)
					{
						continue;
					}
					int[] ofs = map.GetOffset();
					// A failure inside one map is only logged, and only when Config.PRINT is set.
					// The remaining maps and the rest of the frame still run.
					try
					{
						for (int i = 0; i < map.allHumans_.Size(); i++)
						{
							game.Human human = (game.Human)map.allHumans_.ElementAt(i);
							human.draw_ = false;

							human.headCenterX_ = human.drawX_ + ofs[0];
							human.headTopY_ = human.drawY_ - human.GetHeight() - human.GetCharacter().height_ + ofs[1];

							if (!human.Visible())
							{
								continue;
							}
							// The box is 80 wide and centred on x_. Its top is 80 above y_ minus
							// GetHeight(), and it is 85 tall. For example, x_ = 300 with camX_ =
							// 100 and no offset spans 160..240. Edges touching the view count as
							// overlapping.
							int x = (int)human.x_ + delta_x + ofs[0] - 40;
							int y = (int)human.y_ + delta_y + ofs[1] - human.GetHeight() - 80;
							int w = 80;
							int h = 85;
							if (human.Check(512) || (0 <= x + w && (VIEW_Y) <= y + h && (0) + GetGameWidth() >= x && (VIEW_Y) + GetGameHeight() >= y))
							{
								human.draw_ = true;
								human.UpdatePaintInfo(delta_x, delta_y);
							}
						}
					}
					catch (System.Exception e)
					{
						if (bririlin.common.cfg.Config.PRINT)
						{
							bririlin.unity.util.Log.Info(e);
						}
					}
				}

				// Each map's statics are positioned by map index. They are re-rendered only while
				// resetOffscreen_ is set.
				for (int m = 0; m < apdat_.maps_.Length; m++)
				{
					game.Map map = apdat_.maps_[m];
					if (map == null)
					{
						continue;
					}
					int[] ofs = map.GetOffset();
					offscreen.SetMultiStaticsTransform(m, offset_x + ofs[0], offset_y + ofs[1], 0, 1, 1);
				}
				if (resetOffscreen_)
				{
					offscreen.RenderStatics();
				}

				// The z-sort list is rebuilt from scratch every frame. Every DrawZSortObjects call
				// below draws only what MakeZObjects and the inserts in this method add.
				apdat_.ClearZSortObjects();
				game.MapChip cursorChip = GetCursorChip();
				MakeZObjects(new int[] {0, VIEW_Y, VIEW_W, VIEW_H});

				errLine_ = 7;
				errLine_ = 8;
				// Selects the sea pattern index. Quotients of 3 and 4 fold back to 1 and 0. Save
				// int 10 equal to 0 forces index 0.
				int weatherType = apdat_.save_.ints[38] / DLGID_TESTLIMIT;
				if (weatherType >= 3)
				{
					weatherType = 4 - weatherType;
				}
				if (apdat_.save_.ints[10] == 0)
				{
					weatherType = 0;
				}

				int e_ = apdat_.save_.ints[39];
				int wait = apdat_.save_.ints[44] + apdat_.save_.ints[56];

				bririlin.unity.ui.Image img = apdat_.imgSeaPattern_[weatherType];
				// The 40000 bias keeps the dividend positive for moderate camera values, so %
				// stays non-negative. For example, e_ = 0, wait = 0 and camX_ = 100 give 19900 %
				// 44 = 12, so sx = -32.
				int xPos = (40000 + e_ * 2 + wait * 2 - camX_ * 2) / 2 % 44;
				int yPos = (40000 + e_ - wait + camY_ * 2) / 2 % 22;
				int sx = -44 + xPos;
				int sy = VIEW_Y - yPos;
				// Tiles run from one phase-shifted step before the origin to 80 pixels past the
				// game area. Each tile is cut to the view grown by 80, zero-area pieces are
				// skipped, and only the overlapping source part is drawn.
				for (int i = sy; i < VIEW_Y + GetGameHeight() + 80; i += img.GetHeight())
				{
					for (int j = sx; j < 0 + GetGameWidth() + 80; j += img.GetWidth())
					{
						int[] irect = apdat_.GetContainRect(0, VIEW_Y, VIEW_W + 80, VIEW_H + 80, j, i, img.GetWidth(), img.GetHeight());
						if (irect[2] <= 0 || irect[3] <= 0)
						{
							continue;
						}

						g.DrawImage(img, irect[0], irect[1], irect[0] - j, irect[1] - i, irect[2], irect[3]);
					}
				}

				errLine_ = 14;

				errLine_ = 15;
				// The cursor needs a chip. In MAIN and CATCH the chip must also pass Check(16).
				// The cursor is hidden in DECK and BUILD_STAIRWAY. BUILD and REPLACE step a 0..19
				// blink counter: at 10 and above the cursor marker shows, below 10 the model
				// preview shows.
				bool drawCursorFlag = (cursorChip != null);
				if (drawCursorFlag)
				{
					if (state_ == STATE_MAIN || state_ == STATE_CATCH)
					{
						if (!cursorChip.Check(16))
						{
							drawCursorFlag = false;
						}
					}
					else if (state_ == STATE_DECK)
					{
						drawCursorFlag = false;
					}
					else
					{
						if (state_ == STATE_BUILD)
						{
							constructBlinkWait_ = (constructBlinkWait_ + 1) % 20;
						}
						else if (state_ == STATE_REPLACE)
						{
							constructBlinkWait_ = (constructBlinkWait_ + 1) % 20;
						}
						else if (state_ == STATE_BUILD_STAIRWAY)
						{
							drawCursorFlag = false;
						}
					}
				}

				errLine_ = 16;
				bool areaMarkDraw = (apdat_.save_.ints[12] == 1);
				areaMarkDraw = true;
				if (state_ == STATE_BUILD)
				{
					if (apdat_.chipModels_[buildNo_].type_ == 5)
					{
						areaMarkDraw = true;
					}
				}
				if (areaMarkDraw)
				{
					// Build-area markers appear in BUILD, in REPLACE, and in ROAD or DESTRUCT
					// before a road start is picked. Each permitted cell [m][i] reads its chip
					// from the deck named in buildPerDeck_, and the cell is encoded into the key
					// as m * DLGID_TESTLIMIT + i.
					if (state_ == STATE_BUILD || state_ == STATE_REPLACE || (state_ == STATE_BUILD_ROAD && buildRoadStartX_ == -1) || (state_ == STATE_DESTRUCT && buildRoadStartX_ == -1))
					{
						for (int m = 0; m < buildAreaPermissions_.Length; m++)
						{
							for (int i = 0; i < buildAreaPermissions_[m].Length; i++)
							{
								if (!buildAreaPermissions_[m][i])
								{
									continue;
								}
								game.MapChip chip = apdat_.maps_[0].deck_[buildPerDeck_[m][i]].mapchips_[m][i];
								if (chip == null)
								{
									continue;
								}
								int[] irect = apdat_.GetBRectSeb(apdat_.resGame_.seb[1], chip.drawX_ + offset_x, chip.drawY_ + offset_y, 0);
								if (0 <= irect[0] + irect[2] && (VIEW_Y) <= irect[1] + irect[3] && (0) + VIEW_W >= irect[0] && (VIEW_Y) + VIEW_H >= irect[1])
								{
									int ml = 1;
									int fr = 0;
									// buildNo_ 116 switches the marker to frame 4.
									if (state_ == STATE_BUILD && buildNo_ == 116)
									{
										ml = 1;
										fr = 4;
									}
									apdat_.InsertGameObject(0, 4, m * DLGID_TESTLIMIT + i, chip.GetParent().depth_ + DLGID_TESTLIMIT, ml, fr, chip.drawX_ + offset_x, chip.drawY_ + offset_y);
								}
							}
						}
					}
				}
				if (state_ == STATE_BUILD || (state_ == STATE_REPLACE && buildNo_ != -1))
				{
					// Draws a border band of cells around the cursor for models with flag 262144.
					// r[2] and r[3] give the band size, centred on the cursor. For example, with
					// r[2] = r[3] = 9, cells with a and p both in 2..6 are skipped, leaving two
					// rows or columns on each side. Cells outside the deck lot and empty chips are
					// skipped.
					if (apdat_.chipModels_[buildNo_].Check(262144) && cursorChip != null)
					{
						int width = 2;
						game.Deck deck = apdat_.maps_[0].deck_[cursorChip.deck_];
						int[] r = game.Building.GetAroundRect(apdat_.maps_[0], apdat_.chipModels_[buildNo_], cursorChip.deck_, cursorChip.xi_, cursorChip.yi_, 2);
						for (int a = 0; a < r[3]; a++)
						{
							for (int p = 0; p < r[2]; p++)
							{
								if (width / 2 < a && a < r[3] - width && width / 2 < p && p < r[2] - width)
								{
									continue;
								}

								int ppx = cursorChip.xi_ + p - r[2] / 2;
								int ppy = cursorChip.yi_ + a - r[3] / 2;

								if (ppy < deck.lotTop_ || deck.lotBottom_ - 1 < ppy || ppx < deck.lotLeft_ || deck.lotRight_ - 1 < ppx)
								{
									continue;
								}
								game.MapChip mc = deck.mapchips_[ppy][ppx];
								if (mc == null || mc.IsEmptyChip())
								{
									continue;
								}
								int pow = game.Building.GetAttractionEffectPower(p, a, r[2], r[3]);
								int depth = mc.depth_ + DLGID_TESTLIMIT;
								apdat_.InsertGameObject(0, 4, mc.yi_ * DLGID_TESTLIMIT + mc.xi_, depth, 43, pow, mc.drawX_ + offset_x, mc.drawY_ + offset_y);
							}
						}
					}
				}
				errLine_ = 17;
				if (drawCursorFlag)
				{
					// The cursor shows while cursorHideWait_ > 0 outside scene mode, or always in
					// DESTRUCT, BUILD, BUILD_ROAD and REPLACE. In BUILD it shows only in the upper
					// half of the blink.
					if (cursorHideWait_ > 0 && showStates || (state_ == STATE_DESTRUCT || state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_REPLACE))
					{
						if (cursorChip != null)
						{
							if (state_ != STATE_BUILD || constructBlinkWait_ >= 10)
							{
								int seb = 122;
								if (state_ == STATE_DESTRUCT)
								{
									seb = 2;
								}
								if (cursorChip != null)
								{
									// Depth depends on the chip: constructing chips push the
									// cursor far forward, space chips place it behind the deck,
									// and any other chip places it in front.
									int cd = cursorChip.GetParent().depth_;
									if (cursorChip.IsConstructing())
									{
										cd += 39998;
									}
									else if (cursorChip.CheckSpace())
									{
										cd -= DLGID_TESTLIMIT;
									}
									else
									{
										cd += DLGID_TESTLIMIT;
									}
									int fr = 0;
									if (seb == 122)
									{
										// Advances one frame every 4 loops and wraps at the
										// sprite's frame count.
										fr = (loopCounter_ / 4) % apdat_.resGame_.seb[122].GetMaxFrame();
									}
									apdat_.InsertGameObject(0, 4, cursorChip.yi_ * DLGID_TESTLIMIT + cursorChip.xi_, cd, seb, fr, cursorChip.drawX_ + offset_x, cursorChip.drawY_ + offset_y);
									// In REPLACE with no model chosen, an extra seb 132 marker is
									// drawn 5 pixels higher, just under parent depth + 40000.
									if (state_ == STATE_REPLACE && buildNo_ == -1)
									{
										apdat_.InsertGameObject(0, 4, cursorChip.yi_ * DLGID_TESTLIMIT + cursorChip.xi_, cursorChip.GetParent().depth_ + 40000 - 1, 132, 1, cursorChip.drawX_ + offset_x, cursorChip.drawY_ + offset_y - 5);
									}
								}
							}
						}
					}
				}

				game.MapChip cursor = GetCursorChip();
				// Touch pulse. fr = (buildTouchFrame_ + 14) % 20 grows the sprite from 1.1x to
				// 1.48x while alpha eases from 128 toward 0. It is drawn immediately, so
				// everything drawn later lies over it. Size growth is split evenly so the pulse
				// stays centred on the chip.
				if (state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || (state_ == STATE_REPLACE && replaceFromDeck_ != -1) || (state_ == STATE_DESTRUCT && buildRoadStartX_ != -1))
				{
					int fr = (buildTouchFrame_ + 14) % 20;
					int seb = 0;
					int frame = 0;
					if (state_ == STATE_DESTRUCT)
					{
						seb = 2;
						frame = 1;
					}
					int[] sprite = apdat_.resGame_.seb[seb].GetSprite(frame, 0);
					float RATE = 1.1f + fr * 0.02f;
					int al = kg.Easing(128, 0, 20, fr, 0);

					int w = (int)(sprite[4] * RATE);
					int h = (int)(sprite[5] * RATE);

					game.MapChip chip = GetCursorChip();
					if (state_ == STATE_BUILD_ROAD || (state_ == STATE_DESTRUCT && buildRoadStartX_ != -1))
					{
						// Road modes pulse the last cell of the road instead of the cursor chip.
						chip = GetBuildRoadLast();
					}
					if (chip != null)
					{
						g.SetRenderMode(1, al);
						int[] ofs = chip.map_.GetOffset();
						apdat_.DrawSebScale(g, chip.drawX_ + offset_x + (sprite[4] - w) / 2 + ofs[0], chip.drawY_ + offset_y + (sprite[5] - h) / 2 + ofs[1], apdat_.resGame_.seb[seb], frame, w, h);
						g.SetRenderMode();
					}
				}
				errLine_ = 19;

				g.SetClip(0, 24, VIEW_W, visibleBottom);
				bririlin.unity.ui.Seb.SetClip(0, VIEW_Y, VIEW_W, visibleBottom);
				// Each mask draws one subset of the queued objects. The shadow polygon is drawn
				// between the first pass and the second.
				apdat_.DrawZSortObjects(g, 0, 0x800);

				game.Map map0 = apdat_.maps_[0];
				game.Deck deck0 = map0.deck_[0];

				// Three grid points define the shadow: the middle column at the open deck's
				// bottom, the last column higher up, and row 1. For example, 11 columns, 20 rows
				// and open deck 0 give (6,19), (10,11) and (10,1).
				int open_deck = map0.GetOpenDeck();
				int startX = (map0.GetWidthNum() + 1) / 2;
				int startY = map0.GetHeightNum() - 1 - open_deck * 2;
				int endX = map0.GetWidthNum() - 1;
				int endY = startY - ((map0.GetWidthNum() + 1) / 2 - 3) * 2 - 2;
				int endShadowX = map0.GetWidthNum() - 1;
				int endShadowY = 1;

				int startDrawX;
				int startDrawY;
				int depthEndDrawX;
				int depthEndDrawY;
				int endShadowDrawX;
				int endShadowDrawY;

				int[] wk;
				wk = apdat_.GetIsometric(startX, startY);
				startDrawX = wk[0];
				startDrawY = wk[1];

				wk = apdat_.GetIsometric(endX, endY);
				depthEndDrawX = wk[0];
				depthEndDrawY = wk[1];

				wk = apdat_.GetIsometric(endShadowX, endShadowY);
				endShadowDrawX = wk[0] + 6;
				endShadowDrawY = wk[1] - 3;

				int[] mapOffset = map0.GetOffset();

				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(37, 24, 143));
				int dx0 = startDrawX + cX + 2;
				int dy0 = startDrawY + 11 + cY - 9;
				int dx1 = depthEndDrawX + 22 + cX;
				int dy1 = depthEndDrawY + cY - 1;
				int dx2 = endShadowDrawX + 22 - 1 + cX;
				int dy2 = endShadowDrawY + cY - 1;
				float[] ships;
				ships = shipShadowVertices_;
				// Three floats per vertex, with only x and y written here. Vertices 3..5 repeat
				// 0..2 shifted 15 pixels down, and their colours fade from alpha 220 to 0, giving
				// a soft band.
				ships[0] = dx0 + mapOffset[0];
				ships[1] = dy0 + mapOffset[1];
				ships[3] = dx1 + mapOffset[0];
				ships[4] = dy1 + mapOffset[1];
				ships[6] = dx2 + mapOffset[0] + 1;
				ships[7] = dy2 + mapOffset[1];
				ships[9] = dx0 + mapOffset[0];
				ships[10] = dy0 + mapOffset[1] + 15;
				ships[12] = dx1 + mapOffset[0];
				ships[13] = dy1 + mapOffset[1] + 15;
				ships[15] = dx2 + mapOffset[0] + 1;
				ships[16] = dy2 + mapOffset[1] + 15;
				int[] cols;
				cols = shipShadowColors_;
				cols[0] = bririlin.unity.ui.Graphics.GetColorOfRGB(37, 24, 143, 220);
				cols[1] = bririlin.unity.ui.Graphics.GetColorOfRGB(37, 24, 143, 220);
				cols[2] = bririlin.unity.ui.Graphics.GetColorOfRGB(37, 24, 143, 220);
				cols[3] = bririlin.unity.ui.Graphics.GetColorOfRGB(37, 24, 143, 0);
				cols[4] = bririlin.unity.ui.Graphics.GetColorOfRGB(37, 24, 143, 0);
				cols[5] = bririlin.unity.ui.Graphics.GetColorOfRGB(37, 24, 143, 0);
				g.GetMeshManager().SetDepthFront();
				g.DrawPolygons(null, ships, null, cols, shipShadowIndicies_);
				apdat_.DrawZSortObjects(g, 0, bririlin.unity.util.BitUtil.Off(-1, 0xa40));
				g.SetRenderMode(1, 96, 159);
				apdat_.DrawZSortObjects(g, 0, 0x2);
				g.SetRenderMode(0, 255, 0);
				// DrawZSortObjectsDepthLayer_ mirrors the mesh layer and is reset to -1 in the
				// finally block.
				g.GetMeshManager().SetDepthLayer(maxDepthLayer);
				apdat_.DrawZSortObjectsDepthLayer_ = maxDepthLayer;

				errLine_ = 20;
				// Stairway preview. The grid's top-left sits one cell before the model's
				// footprint. Each non-null cell is projected, raised by the deck height and drawn.
				// Frame 1 marks cells GetStairwayNg rejects while stairwayBuildInfo_ is set.
				if (state_ == STATE_BUILD_STAIRWAY)
				{
					data.ChipModel model = apdat_.chipModels_[stairwayBuildModel_];
					int dx = stairwayBuildX_ - (model.sizeWidth_ - 1) + -1;
					int dy = stairwayBuildY_ - (model.sizeHeight_ - 1) + -1;
					game.Map map = apdat_.maps_[0];
					game.Deck deck = map.deck_[apdat_.save_.ints[37]];
					int[] ofs = map.GetOffset();
					int[][][] stairway = game.Building.STAIRWAY_STAIRWELL;
					for (int i = 0; i < stairway.Length; i++)
					{
						for (int j = 0; j < stairway.Length; j++)
						{
							int px = dx + j;
							int py = dy + i;
							if (stairway[i][j] == null)
							{
								continue;
							}
							int[] isoPoint = apdat_.GetIsometric(px, py);
							isoPoint[1] -= map.GetDeckHeight(deck.deckNo_);
							isoPoint[0] += ofs[0] + delta_x;
							isoPoint[1] += ofs[1] + delta_y;
							int ng = GetStairwayNg(deck.deckNo_, px, py, stairway[i][j]);
							if (stairwayBuildInfo_ != 0 && ng != 0)
							{
								apdat_.resGame_.DrawSeb(g, isoPoint[0], isoPoint[1], 2, 1);
							}
							else
							{
								apdat_.resGame_.DrawSeb(g, isoPoint[0], isoPoint[1], 2);
							}
						}
					}
				}
				// The model preview shows in the lower half of the blink. Model 116 on an empty
				// chip is shown as 117.
				if (drawCursorFlag)
				{
					if (state_ == STATE_BUILD || (state_ == STATE_REPLACE && buildNo_ != -1))
					{
						if (constructBlinkWait_ < 10 && cursorChip != null)
						{
							int x = cursorChip.xi_;
							int y = cursorChip.yi_;
							data.ChipModel cm = apdat_.chipModels_[buildNo_];
							if (cm.id_ == 116 && cursorChip.IsEmptyChip())
							{
								cm = apdat_.chipModels_[117];
							}
							int frame = main.AppData.ClampMin(cm.frame_, 0);
							// Model 142 reuses the chip's own frame when the chip is already 142.
							// Otherwise it uses frame 1 when the chip above is model 108 in frame
							// 10 or 11. The y - 1 check keeps the row index from going negative.
							if (cm.id_ == 142)
							{
								if (cursorChip.GetModelId() == 142)
								{
									frame = cursorChip.GetFrame();
								}
								else if (0 <= y - 1)
								{
									game.MapChip upchip = cursorChip.map_.deck_[cursorChip.deck_].mapchips_[cursorChip.yi_ - 1][cursorChip.xi_];
									if (upchip != null && upchip.GetModelId() == 108)
									{
										if (upchip.GetFrame() == 10 || upchip.GetFrame() == 11)
										{
											frame = 1;
										}
									}
								}
							}
							apdat_.DrawChipModel(g, cm, cursorChip.drawX_ + offset_x, cursorChip.drawY_ + offset_y, false, frame, false);
						}
					}
				}

				errLine_ = 21;

				errLine_ = 22;
				apdat_.DrawZSortObjects(g, 0, 64 * 9 + 1);
				// Raises the layer so the remaining overlays draw above the preview.
				maxDepthLayer++;
				g.GetMeshManager().SetDepthLayer(maxDepthLayer);
				apdat_.DrawZSortObjectsDepthLayer_ = maxDepthLayer;
				errLine_ = 23;

				if (state_ == STATE_BUILD)
				{
					data.ChipModel cm = apdat_.chipModels_[buildNo_];
					if (cursorChip != null)
					{
						// Models with flag 32 show the count held in haveChipModels_ beside the
						// cursor.
						if (cm.Check(32))
						{
							apdat_.DrawNumImage(g, 71, ":", apdat_.haveChipModels_[cm.id_], "", cursorChip.drawX_ + 44 + 11 + offset_x, cursorChip.drawY_ - 14 + offset_y, 2, 4);
						}
					}
				}

				errLine_ = 24;

				errLine_ = 26;
				// The list is walked backwards so RemoveElementAt(i) skips nothing. Entries hold
				// {x, y, frame}. A negative frame still counts up but draws nothing, so -3 delays
				// the smoke by three frames. Entries are removed at the sprite's last frame.
				for (int i = apdat_.destructSmokes_.Size() - 1; i >= 0; i--)
				{
					int[] a = (int[])apdat_.destructSmokes_.ElementAt(i);
					if (a[2] >= 0)
					{
						int[] r = apdat_.GetBRectSeb(apdat_.resGame_.seb[5], a[0] + offset_x, a[1] + offset_y, a[2]);
						if (BririlinMath.CheckHitRect(0, VIEW_Y, VIEW_W, VIEW_H, r[0], r[1], r[2], r[3]))
						{
							apdat_.resGame_.seb[5].DrawFrame(g, a[0] + offset_x, a[1] + offset_y, apdat_.resGame_.img, a[2], -1);
						}
					}
					a[2]++;
					if (a[2] >= apdat_.resGame_.seb[5].GetMaxFrame())
					{
						apdat_.destructSmokes_.RemoveElementAt(i);
					}
				}

				errLine_ = 27;

				errLine_ = 29;
				// Road preview. GetBuildRoadRect gives a grid rectangle as x, y, w, h. Each tile
				// is projected, raised by the start deck's height, and drawn only if it meets the
				// view.
				if (state_ == STATE_BUILD_ROAD || (state_ == STATE_DESTRUCT && buildRoadStartX_ != -1))
				{
					int[] r = GetBuildRoadRect();
					if (r != null)
					{
						int height = apdat_.maps_[0].GetDeckHeight(buildRoadStartDeck_);
						{
							int[] ip;
							for (int y = 0; y < r[3]; y++)
							{
								for (int x = 0; x < r[2]; x++)
								{
									ip = apdat_.GetIsometric(r[0] + x, r[1] + y);
									int tileDrawX = ip[0] + apdat_.maps_[0].offset_[0] + offset_x;
									int tileDrawY = ip[1] + apdat_.maps_[0].offset_[1] + offset_y - height;
									int[] rs = apdat_.GetBRectSeb(apdat_.resGame_.seb[43], tileDrawX, tileDrawY, 5);
									if (BririlinMath.CheckHitRect(0, VIEW_Y, VIEW_W, VIEW_H, rs[0], rs[1], rs[2], rs[3]))
									{
										apdat_.resGame_.seb[43].DrawFrame(g, tileDrawX, tileDrawY, apdat_.resGame_.img, 5, -1);
									}
								}
							}
						}
					}
				}

				errLine_ = 30;
				if (showStates)
				{
					// Effects take the negated offsets.
					apdat_.DrawEffect(g, -offset_x, -offset_y);
				}

				errLine_ = 31;
				// Marks the focused human above its head while this form is on top and focus is
				// not being tracked.
				if (apdat_.IsTopForm(this) && !trackingFocus_ && showStates && focus_ != null)
				{
					apdat_.resCom_.DrawSeb(g, focus_.paintInfo_[0][5] - 17, focus_.headTopY_ + offset_y + 8, 1, 0);
				}
				if (apdat_.IsTopForm(this) && cursorHideWait_ > 0 && !trackingFocus_ && showStates)
				{
					if (state_ != STATE_DECK)
					{
						// Frame 1 shows an error cursor. It is used when the cursor cell is
						// missing, is not on its permitted deck, or is not permitted. A running
						// buildEffectWait_ in BUILD clears it.
						int errFrame = 0;
						if (state_ == STATE_BUILD || state_ == STATE_DESTRUCT || state_ == STATE_REPLACE)
						{
							if (cursorChip == null || buildPerDeck_[cursorChip.yi_][cursorChip.xi_] != cursorChip.deck_ || !buildPermissions_[cursorChip.yi_][cursorChip.xi_])
							{
								errFrame = 1;
							}
						}
						if (state_ == STATE_BUILD && buildEffectWait_ > 0)
						{
							errFrame = 0;
						}
						// In guide-room mode only a type 0 building with no pending invite
						// (inviteInvestId_ == -1) is accepted.
						if (state_ == STATE_GUIDE_ROOM)
						{
							game.Map map = apdat_.maps_[0];
							if (cursorChip == null)
							{
								errFrame = 1;
							}
							else
							{
								data.ChipModel cm = cursorChip.GetModel();
								game.Building b = cursorChip.GetBuilding();
								if (cm.type_ != 0)
								{
									errFrame = 1;
								}
								else if (b.inviteInvestId_ != -1)
								{
									errFrame = 1;
								}
							}
						}

						if (state_ != STATE_BUILD_STAIRWAY)
						{
							apdat_.resCom_.DrawSeb(g, apdat_.save_.ints[4] + offset_x, apdat_.save_.ints[5] + offset_y, 35, errFrame);
						}
					}
				}

				errLine_ = 32;
				bririlin.unity.ui.Seb.ClearClip();
				g.ClearClip();
			}
			finally
			{
				VIEW_W = back_viewW;
				VIEW_H = back_viewH;
				apdat_.DrawZSortObjectsDepthLayer_ = -1;
			}

			return true;
		}
		/// <summary>
		/// Peeks at the head of the queue without removing it. Returns null when the queue is
		/// empty.
		/// </summary>
		public int[] GetFirstScript()
		{
			if (script_.Size() == 0)
			{
				return null;
			}
			return (int[])script_.FirstElement();
		}

		public void ClearScript()
		{
			script_.RemoveAllElements();
		}
		public void AddCommandWait(int wait)
		{
			script_.AddElement(new int[] {SCR_WAIT, wait});
		}
		public void AddCommandEvent(int evtId)
		{
			script_.AddElement(new int[] {SCR_EVENT, evtId});
		}
		public void AddCommandScene(int on)
		{
			script_.AddElement(new int[] {SCR_SCENE, on});
		}
		/// <summary>
		/// Prefixes SCR_SPECIAL. A null argument gives a one-element command.
		/// </summary>
		public void AddCommandSpecial(int[] arg)
		{
			if (arg == null)
			{
				arg = new int[0];
			}
			int[] add = new int[arg.Length + 1];
			add[0] = SCR_SPECIAL;
			if (arg.Length > 0)
			{
				System.Array.Copy(arg, 0, add, 1, arg.Length);
			}
			script_.AddElement(add);
		}

		/// <summary>
		/// Handles at most one command per call, except SCR_SCENE, which continues straight to the
		/// next command. For example, [SCENE 1, WAIT 30, EVENT 5] sets sceneMode_ and pushes the
		/// wait in one call; EVENT 5 runs on a later call.
		/// </summary>
		public void Script()
		{
			while (script_.Size() > 0)
			{
				int[] curr = GetFirstScript();
				int com = curr[0];
				if (com == SCR_WAIT)
				{
					base.Push(SubForm.MakeWait(curr[1]));
					script_.RemoveElementAt(0);
				}
				else if (com == SCR_EVENT)
				{
					apdat_.ExecEvent(curr[1], apdat_.save_.strs[0], null);
					script_.RemoveElementAt(0);
				}
				else if (com == SCR_SCENE)
				{
					sceneMode_ = (curr[1] == 1);
					script_.RemoveElementAt(0);
					continue;
				}
				else if (com == SCR_SPECIAL)
				{
					// A special command with first argument 0 needs a second argument, used as the
					// investData_ index.
					if (curr.Length > 1 && curr[1] == 0)
					{
						GuideRoomMode(apdat_.investData_[curr[2]]);
					}
					script_.RemoveElementAt(0);
				}
				break;
			}
		}

		public override bool Update()
		{
			base.Update();

			// This dialog id clears all forms and opens a browser address built from the package
			// name with its last character dropped.
			if (dialog_ != null && dialog_.dialogId_ == DLGID_TESTLIMIT)
			{
				formMan_.RemoveAllForms();
				string urlStr = bririlin.unity.ui.IApplication.GetCurrentApp().GetPackageName();
				urlStr = urlStr.Substring(0, urlStr.Length - 1);
				bririlin.unity.ui.Canvas.OpenBrowser("market://details?id=" + urlStr + "&referrer=utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3D" + urlStr + "_lite%26utm_campaign%3Dbanner");
				return true;
			}

			if (bririlin.common.cfg.Config.DEBUG)
			{
				if (canvas_.CheckKeyPulse(1))
				{
					return formMan_.Push(new DebugForm());
				}
			}

			// Key 4 toggles save int 11 between 0 and 1, but only when system save int 11 is 1.
			if (canvas_.CheckKeyPulse(4))
			{
				if (apdat_.sysSave_.ints[11] == 1)
				{
					apdat_.save_.ints[11] = (apdat_.save_.ints[11] + 1) % 2;
				}
			}

			// Save int 11 doubles the steps per frame, but only in MAIN and DECK. The DEBUG_FAST
			// key raises it to 40, and a consumed touchSkip_ forces a single step because it is
			// checked last.
			int loop = 1;
			if (apdat_.save_.ints[11] == 1)
			{
				loop = 2;
			}
			if (state_ != STATE_MAIN && state_ != STATE_DECK)
			{
				loop = 1;
			}

			if (bririlin.common.cfg.Config.DEBUG_FAST)
			{
				if (canvas_.CheckKeyState(16))
				{
					loop = 40;
				}
			}

			errFunc_ = 1;
			errLine_ = 0;
			bool touchSkipSave_ = touchSkip_;
			touchSkip_ = false;
			if (touchSkipSave_)
			{
				loop = 1;
			}

			if (apdat_.IsPushSoftLabel(8))
			{
				return base.Push(menu_);
			}
			if (apdat_.IsPushSoftLabel(7))
			{
				return base.Push(new SubForm(8));
			}
			if (apdat_.IsPushSoftLabel(19))
			{
				ChangeState(STATE_DECK);
			}

			// Map mode cycles mapModeDeck_ between openDeck and the last deck. For example, with 5
			// decks and openDeck 2, 4 goes to 2 and 2 goes back to 4. The method returns early
			// unless soft label 3 returns to MAIN.
			if (state_ == STATE_MAP)
			{
				int openDeck = apdat_.maps_[0].GetOpenDeck();
				if (canvas_.CheckKeyRepeat(131072))
				{
					mapModeDeck_++;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					mapModeDeck_--;
				}

				if (mapModeDeck_ < openDeck)
				{
					mapModeDeck_ = apdat_.maps_[0].deck_.Length - 1;
				}
				if (mapModeDeck_ >= apdat_.maps_[0].deck_.Length)
				{
					mapModeDeck_ = openDeck;
				}

				if (apdat_.IsPushSoftLabel(3))
				{
					ChangeState(STATE_MAIN);
				}
				else
				{
					return true;
				}
			}

			// Event 222 fires once, when chip model 143 reaches SELECT.
			if (!apdat_.CheckAlreadyEvent(222) && apdat_.chipModels_[143].state_ == data.ChipModel.SELECT)
			{
				apdat_.ExecEvent(222, null, null);
			}

			int cursorXBack = apdat_.save_.ints[4];
			int cursorYBack = apdat_.save_.ints[5];

			long updateStart = java.lang.JSystem.CurrentTimeMillis();
			// Stops early if a step pushes another form on top.
			for (int i = 0; i < loop; i++)
			{
				if (!apdat_.IsTopForm(this))
				{
					break;
				}
				UpdateState(i);
			}
			if (apdat_.imgSeaPattern_ == null)
			{
				apdat_.CreateSeaImagePattern();
			}

			// Maps flagged invalid rebuild their visible chips and BSP list before the next draw.
			for (int i = 0; i < apdat_.maps_.Length; i++)
			{
				game.Map m = apdat_.maps_[i];
				if (m != null && m.invalidViewInfo_)
				{
					m.UpdateViewMapChip();
					m.CreateBspList();
				}
			}

			if (autoSave_)
			{
				apdat_.SaveGame(true);
				autoSave_ = false;
			}

			updateTime_ = java.lang.JSystem.CurrentTimeMillis() - updateStart;

			errFunc_ = -1;

			// Wraps to 0 at int.MaxValue, so it never overflows.
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
			return true;
		}
		/// <summary>
		/// Keeps the cursor 6 pixels inside the view, plus the info bar at the bottom, and centres
		/// the camera on it. For example, viewX_ = 0, viewW_ = 1000 and width 400 with x = 900 give
		/// camX_ = 600.
		/// </summary>
		public void SetCursor(int x, int y)
		{
			game.Map map0 = apdat_.maps_[0];
			int viewXMax = map0.viewX_ + map0.viewW_;
			int viewYMax = map0.viewY_ + map0.viewH_;
			apdat_.save_.ints[4] = main.AppData.Clamp(x, map0.viewX_, viewXMax - 6);
			apdat_.save_.ints[5] = main.AppData.Clamp(y, map0.viewY_, viewYMax - 6 - BOTTOM_INFO_BAR);

			camX_ = main.AppData.Clamp(apdat_.save_.ints[4] - GetGameWidth() / 2, map0.viewX_, viewXMax - GetGameWidth());
			// ClampMax runs last, so the upper bound wins when the view is shorter than the
			// screen.
			camY_ = main.AppData.ClampMin(apdat_.save_.ints[5] - GetGameHeight() / 2, map0.viewY_);
			camY_ = main.AppData.ClampMax(camY_, viewYMax - GetGameHeight());
		}
	}
}

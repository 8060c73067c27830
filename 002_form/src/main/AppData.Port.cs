/*
 * Per-port gameplay helpers on the shared AppData state. ArrivalPort loads or reuses the port map
 * (maps_[1]) beside the ship map (maps_[0]) and rebuilds the gangway step tables on both. It then
 * calls ReserveEmbarkCustomer to set each character's reserve_, and turns those reserves into
 * spawned waiting customers plus a time-sorted customerTask_ queue. DecideExcursionMembers
 * separately draws cruise customers already aboard for a building's excursion, while the rest are
 * digit-sprite drawing, rectangle clipping into a reused buffer, and sprite-based depth lookups.
 * save_.ints slots carry state between calls, most visibly slot 42 for the current port and slot
 * 58 for the count of arrivals at a changed port.
 */
using bririlin.unity;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using game;
using data;
using java.lang;
using java.util;

namespace main
{
	public partial class AppData
	{
		/// <summary>
		/// Hands the model back unchanged; a null model returns null.
		/// </summary>
		public ChipModel ConvertRotateModel(ChipModel model)
		{
			if (model == null)
			{
				return null;
			}
			return model;
		}

		/// <returns>
		/// { left, top, width, height }
		/// </returns>
		public int[] GetContainRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
		{
			// Clips rectangle 2 to rectangle 1: right and bottom edges are pulled in to rectangle
			// 1's, left and top edges pushed out, and a negative size from disjoint rectangles
			// becomes 0. Example: outer (0,0,10,10) and inner (8,-2,5,5) give right 10, bottom 3,
			// top 0, so {8,0,2,3}.
			int right = x2 + w2;
			if (right > x1 + w1)
			{
				right = x1 + w1;
			}
			int bottom = y2 + h2;
			if (bottom > y1 + h1)
			{
				bottom = y1 + h1;
			}
			if (x2 < x1)
			{
				x2 = x1;
			}
			if (y2 < y1)
			{
				y2 = y1;
			}
			w2 = right - x2;
			h2 = bottom - y2;
			if (w2 < 0)
			{
				w2 = 0;
			}
			if (h2 < 0)
			{
				h2 = 0;
			}
			// The result is written into the shared getContainRect_tmp array, so each call
			// overwrites the previous result; copy the values before calling again.
			getContainRect_tmp[0] = x2;
			getContainRect_tmp[1] = y2;
			getContainRect_tmp[2] = w2;
			getContainRect_tmp[3] = h2;
			return getContainRect_tmp;
		}

		public int GetQualityLevel()
		{
			return save_.ints[10];
		}

		/// <summary>
		/// These overloads fill in empty header and footer, zero padding and anchor 1 before
		/// reaching the full numeric overload.
		/// </summary>
		public void DrawNumImage(Graphics g, int seb, long value, int x, int y)
		{
			DrawNumImage(g, seb, string.Empty, value, string.Empty, x, y, 0);
		}

		public void DrawNumImage(Graphics g, int seb, long value, int x, int y, int padding)
		{
			DrawNumImage(g, seb, string.Empty, value, string.Empty, x, y, padding);
		}

		public void DrawNumImage(Graphics g, int seb, long value, int x, int y, int padding, int anchor)
		{
			DrawNumImage(g, seb, string.Empty, value, string.Empty, x, y, padding, anchor);
		}

		public void DrawNumImage(Graphics g, int seb, string header, long value, string footer, int x, int y)
		{
			DrawNumImage(g, seb, header, value, footer, x, y, 0);
		}

		public void DrawNumImage(Graphics g, int seb, string header, long value, string footer, int x, int y, int padding)
		{
			DrawNumImage(g, seb, header, value, footer, x, y, padding, 1);
		}

		public void DrawNumImage(Graphics g, int seb, string header, long value, string footer, int x, int y, int padding, int anchor)
		{
			// Every glyph advances by the width of frame 0 of the chosen sprite set plus padding,
			// so all characters sit on a fixed pitch.
			int charWidth = resCom_.seb[seb].GetSprite(0, 0)[4];
			long digits = 1L;
			long divisor = 1L;
			long rest = value;
			// Counts decimal digits and builds divisor as the matching power of ten: 305 gives
			// digits 3 and divisor 100, and 0 yields one digit.
			while (rest / 10 > 0)
			{
				rest /= 10;
				divisor *= 10;
				digits++;
			}
			long totalWidth = digits + StringEx.Length(header) + StringEx.Length(footer);
			// Padding sits only between glyphs, hence the final subtraction: 3 glyphs 8 pixels
			// wide with padding 1 give 3*9-1 = 26.
			totalWidth = totalWidth * (charWidth + padding) - padding;
			// Anchor flag 2 centres the text on x and flag 4 right-aligns it; otherwise x is the
			// left edge.
			if (BitUtil.Check(anchor, 2))
			{
				x -= (int)(totalWidth / 2);
			}
			else if (BitUtil.Check(anchor, 4))
			{
				x -= (int)totalWidth;
			}
			for (int i = 0; i < StringEx.Length(header); i++)
			{
				char ch = StringEx.CharAt(header, i);
				if (ch != ' ')
				{
					// Subtracting 48 maps '0' to '9' onto frames 0 to 9, and other characters land
					// on whatever frame their code offset gives. Spaces draw nothing but still
					// take a cell.
					resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, ch - 48);
				}
				x += charWidth + padding;
			}
			rest = value;
			for (int j = 0; j < digits; j++)
			{
				// Peels off the leading digit each pass: 305 draws 3, then rest 5 with divisor 10
				// draws 0, then 5.
				resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, (int)(rest / divisor));
				rest %= divisor;
				divisor /= 10;
				x += charWidth + padding;
			}
			for (int k = 0; k < StringEx.Length(footer); k++)
			{
				char ch = StringEx.CharAt(footer, k);
				if (ch != ' ')
				{
					resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, ch - 48);
				}
				x += charWidth + padding;
			}
		}

		/// <returns>描画したピクセル数</returns>
		public int DrawNumImage(Graphics g, int seb, string value, int x, int y)
		{
			// Default anchor 17 sets none of flags 2, 4, 0x20 or 0x40, so x and y are the top-left
			// corner.
			return DrawNumImage(g, seb, value, x, y, 0, 17);
		}

		public int DrawNumImage(Graphics g, int seb, string value, int x, int y, int padding)
		{
			return DrawNumImage(g, seb, value, x, y, padding, 17);
		}

		public int DrawNumImage(Graphics g, int seb, string value, int x, int y, int padding, int anchor)
		{
			int[] sprite = resCom_.seb[seb].GetSprite(0, 0);
			int charWidth = sprite[4];
			int charHeight = sprite[5];
			// Same fixed-pitch layout as the numeric overload, but the text is drawn as given and
			// the returned width excludes trailing padding.
			int totalWidth = StringEx.Length(value) * (charWidth + padding) - padding;
			if ((anchor & 2) != 0)
			{
				x -= totalWidth / 2;
			}
			else if ((anchor & 4) != 0)
			{
				x -= totalWidth;
			}
			// Vertical anchoring: 0x20 centres on y using frame 0's height, and 0x40 puts y at the
			// bottom edge.
			if ((anchor & 0x20) != 0)
			{
				y -= charHeight / 2;
			}
			else if ((anchor & 0x40) != 0)
			{
				y -= charHeight;
			}
			for (int i = 0; i < StringEx.Length(value); i++)
			{
				char ch = StringEx.CharAt(value, i);
				if (ch != ' ')
				{
					resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, ch - 48);
				}
				x += charWidth + padding;
			}
			return totalWidth;
		}

		public int GetSebDepth(MapChip mc, Seb seb, int frame, int layer)
		{
			if (mc == null)
			{
				return 0;
			}
			// Depth is looked up by the chip itself at its isometric Y plus entry 7 of the
			// sprite's frame data; a null chip reports depth 0.
			int baseY = GetIsometricY(mc.xi_, mc.yi_) + seb.GetSprite(frame, layer)[7];
			return mc.GetDepth(baseY);
		}

		public int GetSebDepth(MapChip mc, Seb seb, int frame, int layer, int offset)
		{
			if (mc == null)
			{
				return 0;
			}
			// Same as the overload above, with an extra Y offset added before the depth lookup.
			int baseY = GetIsometricY(mc.xi_, mc.yi_) + seb.GetSprite(frame, layer)[7] + offset;
			return mc.GetDepth(baseY);
		}

		/// <summary>
		/// Sets up an arrival at port id. With dock set, only gangway link 0 is built and no
		/// customers or crew are created.
		/// </summary>
		public void ArrivalPort(int id, bool dock)
		{
			// Only used for the timing log at the end.
			long startTime = JSystem.CurrentTimeMillis();
			// Port id -1 just stores -1 in slot 42 and skips all map work.
			if (id == -1)
			{
				save_.ints[42] = id;
				return;
			}
			CountryData countryData = countryData_[id];
			// Slot 42 holds the current port, and comparing against its old value tells a repeat
			// arrival at the same port from a move to a new one. That result decides whether the
			// port map is reloaded.
			int prevPort = save_.ints[42];
			save_.ints[42] = id;
			// Every building in ship table 64 gets ChangeTree on each arrival, before the port map
			// is touched.
			for (int i = 0; i < maps_[0].modelTable_[64].Size(); i++)
			{
				Building building = (Building)maps_[0].modelTable_[64].ElementAt(i);
				building.ChangeTree();
			}
			if (prevPort == id)
			{
				// Same port: the existing port map is kept, but its group-1 humans are cleared.
				// They are copied into an array first so the loop doesn't walk a vector that
				// RemoveHuman may change.
				Human[] humans = new Human[maps_[1].humans_[1].Size()];
				for (int j = 0; j < maps_[1].humans_[1].Size(); j++)
				{
					humans[j] = (Human)maps_[1].humans_[1].ElementAt(j);
				}
				for (int k = 0; k < humans.Length; k++)
				{
					RemoveHuman(humans[k]);
				}
			}
			else
			{
				// New port: count the visit, then load a fresh port map from record 9 of store 1,
				// inflated and looked up by the country's map file name.
				countryData_[id].portInCount_++;
				RecordStore recordStore = null;
				JarInflater jarInflater = null;
				try
				{
					recordStore = RecordStore.OpenRecordStore(1);
					jarInflater = new JarInflater(recordStore.ReadRecord(9));
					maps_[1] = new Map(1);
					maps_[1].Init(jarInflater.GetData(countryData.GetMapFile()));
				}
				finally
				{
					// Runs even when loading throws, closing the inflater before the store.
					if (jarInflater != null)
					{
						jarInflater.Close();
					}
					jarInflater = null;
					if (recordStore != null)
					{
						recordStore.CloseRecordStore();
					}
					recordStore = null;
				}
				// Port-stay slots 43 to 46 and 65 are reset for the new port, with slot 43 taking
				// GetPortInLength().
				save_.ints[43] = GetPortInLength();
				save_.ints[44] = 44;
				save_.ints[45] = 1;
				save_.ints[46] = 0;
				save_.ints[65] = 0;
			}
			Map map = maps_[1];
			// Port link 0 gives the deck, column and row of the port-side gangway chip; the ship's
			// anchor is the first building in ship table 15.
			int[] link = map.gangWayLink_[0];
			MapChip gangwayChip = map.deck_[link[0]].mapchips_[link[2]][link[1]];
			Building anchorBuilding = (Building)maps_[0].modelTable_[15].FirstElement();
			MapChip anchorChip = anchorBuilding.mapchip_;
			// Their deck difference is the gangway height, stored on both maps so they agree.
			maps_[0].gangWayHeight_ = (map.gangWayHeight_ = anchorChip.deck_ - gangwayChip.deck_);
			int gangWayHeight = maps_[0].gangWayHeight_;
			Vector gangways = new Vector();
			// Ship-side entries hold one 8-int record per ship link, or only link 0 when docking.
			// Records here and below start with a step counter, deck, column, row and model id,
			// and some append the link index.
			for (int l = 0; l < maps_[0].gangWayLink_.Length; l++)
			{
				if (dock && l != 0)
				{
					continue;
				}
				link = maps_[0].gangWayLink_[l];
				gangways.AddElement(new int[8] { 0, link[0], link[1], link[2], 123, 0, 0, l });
			}
			maps_[0].gangway_ = new int[gangways.Size()][];
			for (int m = 0; m < maps_[0].gangway_.Length; m++)
			{
				maps_[0].gangway_[m] = (int[])gangways.ElementAt(m);
			}
			gangways = new Vector();
			// Port side, per link: a top cell and two side cells on the anchor deck, then two
			// cells per deck going down, then a final model-137 record on the gangway chip's deck.
			for (int n = 0; n < maps_[0].gangWayLink_.Length; n++)
			{
				if (dock && n != 0)
				{
					continue;
				}
				int gx = gangwayChip.xi_;
				// Start row is two rows per deck of height plus one, shifted by how far this
				// link's row is from link 0's.
				int gy = gangwayChip.yi_ + gangWayHeight * 2 + 1;
				gy -= maps_[0].gangWayLink_[0][2] - maps_[0].gangWayLink_[n][2];
				gangways.AddElement(new int[8]
				{
					0,
					anchorChip.deck_,
					gx,
					gy,
					123,
					0,
					0,
					n
				});
				gangways.AddElement(new int[7]
				{
					0,
					anchorChip.deck_,
					gx,
					gy + 1,
					125,
					0,
					0
				});
				gangways.AddElement(new int[7] { 0, anchorChip.deck_, gx + 1, gy, 125, 1, 0 });
				// Example for link 0 with height 2: gy starts at yi_+5, drops to yi_+4 here, then
				// by 2 for each of the two decks, so the final record lands on gangwayChip.yi_.
				gy--;
				// Step numbers start at 8 and rise by one per deck, and the final record reuses
				// the last value.
				int step = 8;
				for (int deckNo = anchorChip.deck_; deckNo >= gangwayChip.deck_ + 1; deckNo--)
				{
					gangways.AddElement(new int[7]
					{
						step,
						deckNo,
						gx,
						gy,
						124,
						0,
						step
					});
					gangways.AddElement(new int[7]
					{
						step,
						deckNo,
						gx + 1,
						gy,
						125,
						2,
						step
					});
					gy -= 2;
					step++;
				}
				gangways.AddElement(new int[8]
				{
					step,
					gangwayChip.deck_,
					gx,
					gy,
					137,
					1,
					step,
					n
				});
				// Link 0 reuses the gangway chip when it already holds model 137, and any other
				// case builds a new model-137 chip at the computed cell. Either way the building
				// stores its link index in gangwayType_.
				if (n == 0 && gangwayChip.GetModelId() == 137)
				{
					gangwayChip.GetBuilding().gangwayType_ = n;
				}
				else
				{
					MapChip built = map.Build(137, gangwayChip.deck_, gx, gy, canMove: true);
					built.GetBuilding().gangwayType_ = n;
				}
			}
			map.gangway_ = new int[gangways.Size()][];
			for (int gi = 0; gi < map.gangway_.Length; gi++)
			{
				map.gangway_[gi] = (int[])gangways.ElementAt(gi);
			}
			// customerTask_ is reset on every arrival; when docking it stays empty.
			customerTask_ = new Vector();
			if (!dock)
			{
				// Customers at the start port are cruise customers; at any other port they are
				// travelers.
				int customerType = Human.CUSTOMERTYPE_CRUISE;
				if (GetStartPort() != id)
				{
					customerType = Human.CUSTOMERTYPE_TRAVELER;
				}
				Vector candidates = new Vector();
				// ReserveEmbarkCustomer fills every reserve_ and returns their sum, and each
				// character with a reserve becomes a spawn candidate.
				int reserved = ReserveEmbarkCustomer();
				for (int ci = 0; ci < characters_.Length; ci++)
				{
					if (characters_[ci].reserve_ > 0)
					{
						candidates.AddElement(characters_[ci]);
					}
				}
				if (candidates.Size() > 0)
				{
					Building gangway = map.GetGangway(137, 1);
					if (gangway != null)
					{
						MapChip gangwayTop = gangway.mapchip_;
						// Spawns 40 plus Random(20) percent of the reserved count; 20 reserved
						// with a draw of 10 gives 10. The first arrival (slot 58 still 0) or a
						// repeat of the same port uses a third instead, and counts under 5 are
						// replaced by ClampMax(5, reserved).
						int spawnCount = reserved * (40 + Random(20)) / 100;
						if (save_.ints[58] == 0 || prevPort == id)
						{
							spawnCount = reserved / 3;
						}
						if (spawnCount < 5)
						{
							spawnCount = ClampMax(5, reserved);
						}
						if (spawnCount > 0)
						{
							int portX = map.portRect_[0];
							int portY = map.portRect_[1];
							int portBottom = map.portRect_[3];
							// portBottom becomes the smallest row among the first chips of the
							// model-137 buildings (no larger than portRect_[3]), minus one, so
							// waiting spots stay above those chips.
							for (int bi = 0; bi < map.modelTable_[137].Size(); bi++)
							{
								Building stairs = (Building)map.modelTable_[137].ElementAt(bi);
								if (stairs.mapchips_[0][0].yi_ < portBottom)
								{
									portBottom = stairs.mapchips_[0][0].yi_;
								}
							}
							portBottom--;
							bool[][] occupied = null;
							int originX = map.portRect_[0];
							int originY = map.portRect_[1];
							// First arrival or same port uses a block from two columns inside the
							// port's left edge and ten rows above the gangway top, down to the
							// port's bottom. Otherwise the block spans the port rectangle down to
							// portBottom.
							if (prevPort == id || save_.ints[58] == 0)
							{
								int areaLeft = map.portRect_[0] + 2;
								int areaTop = gangwayTop.yi_ - 10;
								int areaWidth = map.portRect_[2] - areaLeft + 1;
								int areaHeight = map.portRect_[3] - areaTop + 1;
								occupied = JTool.MakeArray<bool[][]>(areaHeight, areaWidth);
								originX = areaLeft;
								originY = areaTop;
							}
							else
							{
								int areaWidth = map.portRect_[2] - portX + 1;
								int areaHeight = portBottom - portY + 1;
								occupied = JTool.MakeArray<bool[][]>(areaHeight, areaWidth);
							}
							Deck deck = map.deck_[map.GetOpenDeck()];
							for (int row = 0; row < occupied.Length; row++)
							{
								for (int col = 0; col < occupied[row].Length; col++)
								{
									int cx = originX + col;
									int cy = originY + row;
									MapChip cell = deck.mapchips_[cy][cx];
									// Cells on the open deck holding models 135, 159 or 101 start
									// out occupied and never receive a customer.
									if (cell.GetModelId() == 135 || cell.GetModelId() == 159 || cell.GetModelId() == 101)
									{
										occupied[row][col] = true;
									}
								}
							}
							int freeCount = 0;
							for (int row = 0; row < occupied.Length; row++)
							{
								for (int col = 0; col < occupied[row].Length; col++)
								{
									if (!occupied[row][col])
									{
										freeCount++;
									}
								}
							}
							// Capping spawns at the free-cell count lets the unbounded search
							// below find a free cell each time, since each spawn marks exactly one
							// cell.
							spawnCount = ClampMax(spawnCount, freeCount);
							while (spawnCount > 0)
							{
								int index = Random(candidates.Size());
								Character character = (Character)candidates.ElementAt(index);
								MapChip spot = null;
								if (prevPort == id || save_.ints[58] == 0)
								{
									int areaLeft = map.portRect_[0] + 2;
									int areaTop = gangwayTop.yi_ - 10;
									while (true)
									{
										int rx = Random(occupied[0].Length);
										int ry = Random(occupied.Length);
										if (occupied[ry][rx])
										{
											continue;
										}
										spot = map.deck_[gangwayTop.deck_].mapchips_[areaTop + ry][areaLeft + rx];
										occupied[ry][rx] = true;
										break;
									}
								}
								else
								{
									// Otherwise customers are placed near (portX, portY), with up
									// to 100 random tries a few cells around it, clamped to the
									// port. If every try fails, spawning ends early.
									int tries = 0;
									while (tries < 100)
									{
										tries++;
										int sx = Clamp(portX + Random(4) - 2, map.portRect_[0], map.portRect_[2]);
										int sy = Clamp(portY + Random(3) - 1, map.portRect_[1], portBottom);
										int ox = sx - map.portRect_[0];
										int oy = sy - map.portRect_[1];
										if (occupied[oy][ox])
										{
											continue;
										}
										spot = map.deck_[gangwayTop.deck_].mapchips_[sy][sx];
										occupied[oy][ox] = true;
										break;
									}
								}
								if (spot == null)
								{
									spawnCount = 0;
									break;
								}
								Human human = CreateHuman(map, 1, character.id_);
								human.customerType_ = customerType;
								human.SetPosition(spot.GetCenter()[0], spot.GetCenter()[1], 2);
								human.deck_ = spot.deck_;
								// Flag 256 is set on every spawned customer.
								human.flag_ |= 256;
								// First arrival or same port: customers go straight into the
								// embark queue one column right of and one row above the gangway
								// top. Otherwise they face left and wait, and the spot anchor
								// moves down a row per customer, wrapping to the next column past
								// portBottom.
								if (save_.ints[58] == 0 || prevPort == id)
								{
									human.ChangeState(Human.STATE_NORMAL);
									human.SetQueue(Human.QUEUETYPE_EMBARK, gangwayTop.xi_ + 1, gangwayTop.yi_ - 1, 0);
								}
								else
								{
									human.dir_ = Human.DIR_LEFT;
									human.ChangeState(Human.STATE_SHIP_WAIT);
									if (prevPort != id)
									{
										portY++;
										if (portY > portBottom)
										{
											portX++;
											portY = map.portRect_[1];
										}
									}
								}
								spawnCount--;
								// Each spawn uses up one reserve, and a character with none left
								// is dropped from the candidates.
								character.reserve_--;
								if (character.reserve_ <= 0)
								{
									candidates.RemoveElementAt(index);
								}
							}
						}
					}
				}
				// Reserves not spawned become tasks {id, customer type, time, 0, 0}, with time
				// growing by 10 per task in random character order.
				int order = 0;
				int baseTime = 0;
				while (candidates.Size() > 0)
				{
					int waitingIndex = Random(candidates.Size());
					Character waiting = (Character)candidates.ElementAt(waitingIndex);
					int time = baseTime;
					time += order * 10;
					int[] element = new int[5]
					{
						waiting.id_,
						customerType,
						time,
						0,
						0
					};
					customerTask_.AddElement(element);
					waiting.reserve_--;
					if (waiting.reserve_ <= 0)
					{
						candidates.RemoveElementAt(waitingIndex);
					}
					order++;
				}
				// Bubble sort by time, ascending; only strictly greater times swap, so equal times
				// keep their order.
				for (int si = 0; si < customerTask_.Size() - 1; si++)
				{
					for (int sj = customerTask_.Size() - 1; sj > si; sj--)
					{
						int[] prev = (int[])customerTask_.ElementAt(sj - 1);
						int[] next = (int[])customerTask_.ElementAt(sj);
						if (prev[2] > next[2])
						{
							customerTask_.SetElementAt(prev, sj);
							customerTask_.SetElementAt(next, sj - 1);
						}
					}
				}
				// One embark crew member is added to the ship. On a repeat arrival it stands
				// beside ship gangway link 1 on the open deck. At a new port it starts at cell
				// (12,1) with flag 8192 set, is told to walk to (13,1), and a queued command
				// clears the flag.
				Human crew = CreateHuman(maps_[0], 0, 1);
				crew.workType_ = Human.WORKTYPE_EMBARK;
				Map ship = maps_[0];
				if (prevPort == id)
				{
					link = ship.gangWayLink_[1];
					int[] isometric = GetIsometric(link[1] - 1, link[2]);
					crew.SetPosition(isometric[0] + 22, isometric[1] + 11, 1);
					crew.deck_ = ship.GetOpenDeck();
					crew.ChangeState(Human.STATE_NORMAL);
				}
				else
				{
					int[] isometric = GetIsometric(12, 1);
					crew.deck_ = ship.GetOpenDeck();
					crew.flag_ |= 8192;
					crew.SetPosition(isometric[0] + 22, isometric[1] + 11, 1);
					crew.ChangeState(Human.STATE_NORMAL);
					isometric = GetIsometric(13, 1);
					crew.AddCommandMove(isometric[0] + 22, isometric[1] + 11);
					crew.AddCommandFlagOff(8192);
				}
			}
			if (prevPort != id)
			{
				// Locals are seeded only at a new port: ids 4 to 7, plus 10 when the country is in
				// area 3. Each seat in port table 24 gets one with a one-in-two chance.
				int[] localIds = null;
				if (countryData_[id].area_ == 3)
				{
					localIds = new int[5] { 4, 5, 6, 7, 10 };
				}
				else
				{
					localIds = new int[4] { 4, 5, 6, 7 };
				}
				Vector seats = map.modelTable_[24];
				for (int ti = 0; ti < seats.Size(); ti++)
				{
					if (Random(2) == 0)
					{
						continue;
					}
					Character local = characters_[localIds[Random(localIds.Length)]];
					Human localHuman = CreateHuman(map, 2, local.id_);
					MapChip seatChip = ((Building)seats.ElementAt(ti)).mapchip_;
					int[] center = seatChip.GetCenter();
					if (local.id_ == 4 || local.id_ == 5)
					{
						center[0] += 6;
						center[1] -= 3;
					}
					if (local.id_ == 6 || local.id_ == 7)
					{
						center[0] += 6;
						center[1] -= 3;
					}
					localHuman.SetPosition(center[0], center[1], 2);
					localHuman.deck_ = seatChip.deck_;
					localHuman.ChangeState(Human.STATE_NORMAL);
				}
				// At the start port, ship buildings of type 0 that carry an invite id are flagged
				// reserve_.
				if (GetStartPort() == id)
				{
					Map startShip = maps_[0];
					Building[] typeMapChips = startShip.GetTypeMapChips(0);
					for (int ri = 0; ri < typeMapChips.Length; ri++)
					{
						if (typeMapChips[ri].inviteInvestId_ != -1)
						{
							typeMapChips[ri].reserve_ = true;
						}
					}
				}
			}
			map.UpdateOffset();
			// Slot 58 counts arrivals at a changed port, and the first-arrival checks above read
			// it; slot 69 is reset.
			if (prevPort != id)
			{
				save_.ints[58]++;
				save_.ints[69] = 0;
			}
			if (bririlin.common.cfg.Config.PRINT)
			{
				Log.Info("arrivalPort:" + (JSystem.CurrentTimeMillis() - startTime));
			}
		}

		public void DecideExcursionMembers(Building building)
		{
			// Seats up to capacity_ ship customers on this building's excursion. An exam customer
			// (character flag 256 while examSection_ is 3) is set first and takes one seat, and
			// the rest are filtered, scored and drawn at random.
			ChipModel model = building.model_;
			Map map = maps_[0];
			Vector customers = map.humans_[1];
			int charge = building.GetCharge();
			Human examHuman = null;
			Vector weights = new Vector();
			for (int i = 0; i < customers.Size(); i++)
			{
				Human customer = (Human)customers.ElementAt(i);
				Character character = customer.GetCharacter();
				if (character.Check(256) && examSection_ == 3)
				{
					examHuman = customer;
				}
				else
				{
					if (customer.customerType_ != Human.CUSTOMERTYPE_CRUISE)
					{
						continue;
					}
					// Skips customers with an invite or character flag 800, too little money for
					// the initial charge, no home, an excursion already set, or customer flag 260.
					if (customer.inviteInvest_ != -1 || character.Check(800))
					{
						continue;
					}
					if (customer.money_ < model.GetInitialCharge())
					{
						continue;
					}
					if (customer.home_ == null)
					{
						continue;
					}
					if (customer.excursion_ != null)
					{
						continue;
					}
					if (customer.Check(260))
					{
						continue;
					}
					Building home = customer.home_;
					int dx = home.mapchip_.xi_ - building.mapchip_.xi_;
					int dy = home.mapchip_.yi_ - building.mapchip_.yi_;
					// The score starts as the squared home distance plus 144 per deck apart.
					int distSq = dx * dx + dy * dy;
					int deckDiff = JMath.Abs(building.mapchip_.deck_ - home.mapchip_.deck_);
					int[] entry = new int[2]
					{
						i,
						distSq + deckDiff * 144
					};
					// It is then scaled to 100 to 300 percent by money relative to charge: twice
					// the charge or more gives 100, no money gives 300. Money 150 against charge
					// 100 gives 150 percent, so a score of 40 becomes 60. Scores below 1 are
					// raised to 1.
					int weight = 300 - Clamp(customer.money_ * 100 / charge, 0, 200);
					entry[1] = entry[1] * weight / 100;
					if (entry[1] <= 0)
					{
						entry[1] = 1;
					}
					weights.AddElement(entry);
				}
			}
			// Ascending bubble sort by score, after which only the ten lowest scores remain.
			for (int j = 0; j < weights.Size() - 1; j++)
			{
				for (int v = weights.Size() - 1; v > j; v--)
				{
					int[] prev = (int[])weights.ElementAt(v - 1);
					int[] next = (int[])weights.ElementAt(v);
					if (prev[1] > next[1])
					{
						weights.SetElementAt(next, v - 1);
						weights.SetElementAt(prev, v);
					}
				}
			}
			while (weights.Size() > 10)
			{
				weights.RemoveElementAt(weights.Size() - 1);
			}
			int remaining = model.capacity_;
			if (examHuman != null)
			{
				examHuman.excursion_ = building;
				remaining--;
			}
			// Roulette draw without replacement: each seat picks an entry with chance proportional
			// to its score. With scores 5 and 3 the draw is over 8, so 0 to 4 picks the first and
			// 5 to 7 the second. The chosen customer's excursion_ is set and its entry removed.
			for (int k = 0; k < remaining && weights.Size() > 0; k++)
			{
				int total = 0;
				for (int l = 0; l < weights.Size(); l++)
				{
					int[] entry = (int[])weights.ElementAt(l);
					total += entry[1];
				}
				int pick = Random(total);
				total = 0;
				for (int m = 0; m < weights.Size(); m++)
				{
					int[] entry = (int[])weights.ElementAt(m);
					total += entry[1];
					if (pick < total)
					{
						pick = m;
						break;
					}
				}
				int[] chosen = (int[])weights.ElementAt(pick);
				Human member = (Human)customers.ElementAt(chosen[0]);
				member.excursion_ = building;
				weights.RemoveElementAt(pick);
			}
		}

		/// <summary>
		/// 船の人気等を考慮して
		/// データcharacter_.reserve_に乗船予約人数を保存する。
		/// </summary>
		/// <returns>乗船する人数</returns>
		public int ReserveEmbarkCustomer()
		{
			// The country is the current port from slot 42, and every reserve_ is cleared first so
			// the returned total covers only this call.
			CountryData countryData = countryData_[save_.ints[42]];
			for (int i = 0; i < characters_.Length; i++)
			{
				characters_[i].reserve_ = 0;
			}
			if (GetStartPort() == save_.ints[42])
			{
				// While save slots 0 and 1 still equal defSaveI_, up to two start-port people with
				// flag 1 and state 1 get one reservation each.
				if (save_.ints[0] == defSaveI_[0] && save_.ints[1] == defSaveI_[1])
				{
					int left = 2;
					for (int k = 0; k < countryData.people_.Length; k++)
					{
						Character character = characters_[countryData.people_[k]];
						if (character.Check(1) && character.state_ == 1)
						{
							character.reserve_ = ClampMax(1, left);
							left -= character.reserve_;
							if (left <= 0)
							{
								break;
							}
						}
					}
				}
				else
				{
					int shipPopularity = GetShipPopularity();
					// Group size is base 3 plus one per threshold of popularity points, with
					// thresholds growing 400, 470, 540 and so on; the leftover is a percent chance
					// of one more. Popularity 9 gives 900 points, 400 and 470 are consumed for
					// count 5, and 30 of 540 is a 5 percent chance of 6.
					int points = GetShipPopularity() * 100;
					int threshold = 400;
					int chance = 0;
					int count = 3;
					while (points > 0)
					{
						if (points < threshold)
						{
							chance = points * 100 / threshold;
							break;
						}
						points -= threshold;
						threshold += 70;
						count++;
					}
					if (Random(100) < chance)
					{
						count++;
					}
					int resort = 0;
					int ports = 0;
					// Each planned port after index 0 adds ClampMin(resort_ - 10, 0), and with two
					// or more ports the sum is cut to three quarters. Every 10 adds one person and
					// the remainder is a tenths chance of another, so 25 gives 2 plus a 50 percent
					// chance.
					for (int l = 1; l < cruisePlan_.Length; l++)
					{
						int port = cruisePlan_[l];
						if (port != -1)
						{
							resort += ClampMin(countryData_[cruisePlan_[l]].resort_ - 10, 0);
							ports++;
						}
					}
					if (ports >= 2)
					{
						resort = resort * 150 / 200;
					}
					count += resort / 10;
					if (resort > 0 && Random(10) < resort % 10)
					{
						count++;
					}
					if (bririlin.common.cfg.Config.PRINT)
					{
						Log.Info("[观光客]" + countryData.name_ + ": " + count + "人 (人气=" + shipPopularity + ")");
					}
					Vector candidates = new Vector();
					for (int m = 0; m < countryData.people_.Length; m++)
					{
						Character member = characters_[countryData.people_[m]];
						if (member.state_ == 1 && !member.Check(4096))
						{
							candidates.AddElement(new JInteger(member.id_));
						}
					}
					int[] ids = IntegerVectorToIntAry(candidates);
					// Candidates (state 1, no flag 4096) are weighted fan_ + 1. Each pick halves
					// that weight with ClampMin 1, or sets it to 0 for a flag-16 character.
					// totalWeight drops by the same amount so it keeps matching the array.
					int[] weights = new int[ids.Length];
					int totalWeight = 0;
					for (int n = 0; n < ids.Length; n++)
					{
						weights[n] = characters_[ids[n]].fan_ + 1;
						totalWeight += weights[n];
					}
					// With no candidates nothing has been reserved yet, so 0 is returned before
					// RandomChoice sees an empty array.
					if (ids.Length == 0)
					{
						return 0;
					}
					for (int p = 0; p < count; p++)
					{
						int pick = RandomChoice(weights, totalWeight);
						characters_[ids[pick]].reserve_++;
						int old = weights[pick];
						weights[pick] = ClampMin(weights[pick] / 2, 1);
						if (characters_[ids[pick]].Check(16))
						{
							weights[pick] = 0;
						}
						totalWeight -= old - weights[pick];
					}
					// Spreading pass: each unreserved candidate that lacks flag 16 takes one
					// reservation from a random character holding more than one, until either side
					// runs out. The total stays unchanged.
					for (int vi = candidates.Size() - 1; vi >= 0; vi--)
					{
						Character candidate = characters_[((JInteger)candidates.ElementAt(vi)).IntValue()];
						if (candidate.reserve_ > 0 || candidate.Check(16))
						{
							candidates.RemoveElementAt(vi);
						}
					}
					while (candidates.Size() > 0)
					{
						Vector multi = new Vector();
						for (int q = 0; q < ids.Length; q++)
						{
							if (characters_[ids[q]].reserve_ > 1)
							{
								multi.AddElement(characters_[ids[q]]);
							}
						}
						if (multi.Size() == 0)
						{
							break;
						}
						int index = Random(multi.Size());
						Character target = (Character)multi.ElementAt(index);
						target.reserve_--;
						index = Random(candidates.Size());
						target = characters_[((JInteger)candidates.ElementAt(index)).IntValue()];
						target.reserve_++;
						candidates.RemoveElementAt(index);
					}
					// Then flag-4096 residents of this country with flag 1 and state 1 who are not
					// already ship customers may reserve one place: 30, 60 or 90 percent for fan_
					// below 10, below 40, or higher.
					for (int ci = 0; ci < characters_.Length; ci++)
					{
						Character local = characters_[ci];
						if (local.state_ != 1 || !local.Check(4096) || !local.Check(1) || local.hometown_ != countryData.id_)
						{
							continue;
						}
						Human existing = SearchHuman(local.id_, maps_[0].humans_[1]);
						if (existing != null)
						{
							continue;
						}
						int rate = 20;
						if (local.fan_ < 10)
						{
							rate = 30;
						}
						else if (local.fan_ < 40)
						{
							rate = 60;
						}
						else
						{
							rate = 90;
						}
						if (Random(100) < rate)
						{
							local.reserve_ = 1;
						}
					}
				}
			}
			else
			{
				// Other ports: base 1, one more when this country's popularity is positive, and
				// one per fixed 400 points, with the leftover as a percent chance. No spreading
				// pass runs, and residents join at 20, 30 or 40 percent.
				int minCount = 1;
				int points = GetShipPopularity(countryData.id_) * 100;
				if (points > 0)
				{
					minCount++;
				}
				int threshold = 400;
				int chance = 0;
				int count = minCount;
				while (points > 0)
				{
					if (points < threshold)
					{
						chance = points * 100 / threshold;
						break;
					}
					points -= threshold;
					count++;
				}
				if (Random(100) < chance)
				{
					count++;
				}
				if (bririlin.common.cfg.Config.PRINT)
				{
					Log.Info("[旅客] " + countryData.name_ + ": " + count + "人 (人气=" + GetShipPopularity(countryData.id_) + ")");
				}
				Vector candidates = new Vector();
				for (int m = 0; m < countryData.people_.Length; m++)
				{
					Character member = characters_[countryData.people_[m]];
					if (member.state_ == 1 && !member.Check(4096))
					{
						candidates.AddElement(new JInteger(member.id_));
					}
				}
				int[] ids = IntegerVectorToIntAry(candidates);
				int[] weights = new int[ids.Length];
				int totalWeight = 0;
				for (int n = 0; n < ids.Length; n++)
				{
					weights[n] = characters_[ids[n]].fan_ + 1;
					totalWeight += weights[n];
				}
				if (ids.Length == 0)
				{
					return 0;
				}
				for (int p = 0; p < count; p++)
				{
					int pick = RandomChoice(weights, totalWeight);
					characters_[ids[pick]].reserve_++;
					int old = weights[pick];
					weights[pick] = ClampMin(weights[pick] / 2, 1);
					totalWeight -= old - weights[pick];
				}
				for (int ci = 0; ci < characters_.Length; ci++)
				{
					Character local = characters_[ci];
					if (local.state_ != 1 || !local.Check(4096) || !local.Check(1) || local.hometown_ != countryData.id_)
					{
						continue;
					}
					Human existing = SearchHuman(local.id_, maps_[0].humans_[1]);
					if (existing != null)
					{
						continue;
					}
					int rate = 0;
					if (local.fan_ < 10)
					{
						rate = 20;
					}
					else if (local.fan_ < 40)
					{
						rate = 30;
					}
					else
					{
						rate = 40;
					}
					if (Random(100) < rate)
					{
						local.reserve_ = 1;
					}
				}
			}
			// Sums every reserve_, residents included.
			int total = 0;
			for (int ti = 0; ti < characters_.Length; ti++)
			{
				total += characters_[ti].reserve_;
			}
			return total;
		}

		/// <summary>
		/// 船に乗っている人達＆座礁後港へいる人達の人気合計を返す
		/// </summary>
		public int GetTotalPopularity()
		{
			// Sums fan_ over non-null characters with flag 1 and a nonzero state_.
			int total = 0;
			for (int i = 0; i < characters_.Length; i++)
			{
				if (characters_[i] != null && characters_[i].Check(1) && characters_[i].state_ != 0)
				{
					total += characters_[i].fan_;
				}
			}
			return total;
		}

		/// <summary>
		/// 観光客の人気を返す
		/// </summary>
		public int GetShipPopularity()
		{
			// Each qualifying character adds one point per step of fan_ it clears, with steps of
			// 4, 14, 24 and so on. fan_ 30 clears 4 and 14 (26, then 12 left) but not 24, giving
			// 2; fan_ 4 gives 0 because the step must be strictly smaller.
			int count = 0;
			for (int i = 0; i < characters_.Length; i++)
			{
				if (characters_[i] != null && characters_[i].CheckNormalCustomer() && characters_[i].state_ != 0)
				{
					int fan = characters_[i].fan_;
					int step = 4;
					while (step < fan)
					{
						fan -= step;
						step += 10;
						count++;
					}
				}
			}
			return count;
		}
	}
}

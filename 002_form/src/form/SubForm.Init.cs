using System;
using game;
using java.lang;
using java.util;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.form;
using main;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		public override bool Init()
		{
			base.Init();
			this.apdat_ = AppData.GetInstance();
			this.canvas_ = Canvas.GetInstance();
			this.formMan_ = FormManager.GetInstance();
			this.canvas_.DecideKeyState();
			this.jingle_ = -1;
			this.frame_ = 0;
			Vector vector = new Vector();
			int text = SubForm.configData_[this.type_][0];
			int text2 = SubForm.configData_[this.type_][1];
			// In the trial build, menu screens use soft label 10 for the left key.
			if (Config.TRIAL_VERSION && this.IsMenu())
			{
				text = 10;
			}
			base.SetSoftLabel(AppData.softLabels_[text], AppData.softLabels_[text2], null, null);
			this.makeChartResource_ = false;
			// The shared chart resources are loaded once, only for the chart-using screen types.
			// The flag records whether this form created them.
			if (AppData.p904_ && this.apdat_.resChart_ == null && (this.type_ == 7 || this.type_ == SubForm.TYPE_DIPLOMATIC_RELATIONS || this.type_ == SubForm.TYPE_CRUISE_PLAN || this.type_ == SubForm.TYPE_CRUISE_PLAN_CHANGE || this.type_ == SubForm.TYPE_COUNTRY || this.type_ == SubForm.TYPE_OPEN_COUNTRY_SELECT || this.type_ == SubForm.TYPE_START_COUNTRY_SELECT))
			{
				this.apdat_.resChart_ = new ResourceManager();
				this.apdat_.resChart_.Load(RecordStore.ReadRecord(1, 14), 3);
				this.makeChartResource_ = true;
			}
			if (this.type_ == 2)
			{
				int num = this.apdat_.save_.ints[6];
				this.menus_ = null;
				this.AddMenu(9, 1);
				// Bits 2 and 4 of save word 6 unlock extra menu entries.
				if (BitUtil.Check(this.apdat_.save_.ints[6], 2))
				{
					this.AddMenu(14, 1);
				}
				if (BitUtil.Check(this.apdat_.save_.ints[6], 4))
				{
					this.AddMenu(15, 1);
				}
				this.AddMenu(28, 1);
				this.AddMenu(10, 1);
				this.AddMenu(0, 1);
				this.value1_ = 0;
			}
			else if (this.type_ == 4)
			{
				this.AddMenu(1, 1);
				this.AddMenu(2, 1);
				this.AddMenu(3, 1);
				this.AddMenu(4, 1);
				this.AddMenu(5, 1);
				if (Config.DEBUG)
				{
					this.AddMenu(17, 1);
				}
			}
			else if (this.type_ == 3)
			{
				this.AddMenu(19, 1);
				this.AddMenu(11, 1);
				this.AddMenu(27, 1);
				this.AddMenu(30, 1);
				this.AddMenu(21, 1);
				if (this.apdat_.chipModels_[138].state_ == 1)
				{
					this.AddMenu(31, 1);
				}
			}
			else if (this.type_ == 7)
			{
				this.textLay_ = new TextLayout();
				if (SubForm.Jp())
				{
					this.textLay_.SetSize(146f, 124f);
					this.textLay_.SetLineSpace(6);
				}
				else
				{
					this.textLay_.SetSize(186f, 124f);
					this.textLay_.SetLineSpace(8);
					this.textLay_.SetFontSize(10);
				}
				this.textLay_.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				this.textLay_.SetText(this.apdat_.manualTexts_[this.page_]);
				this.textLay_.Flush();
			}
			else if (this.type_ == 8)
			{
				base.InitDialog("游戏保存中", string.Empty);
			}
			else if (this.type_ == 9)
			{
			}
			else if (this.type_ == 11)
			{
				// Values 5 and 10 start at zero and are filled only by the subtotal loops below;
				// every slot is multiplied by POINT_MUL, so that table needs at least 11 entries.
				long[] values = new long[11];
				this.edItems_ = new string[11];
				this.edPoints_ = new long[11];
				this.edEffectPoints_ = new long[11];
				values[0] = this.apdat_.save_.lngs[0];
				for (int i = 0; i < this.apdat_.bonusData_.Length; i++)
				{
					if (this.apdat_.bonusData_[i].type_ == 1 && this.apdat_.bonusData_[i].state_ == 1)
					{
						values[1]++;
					}
				}
				// The loop starts at index 1, so investment 0 never counts toward this total.
				for (int j = 1; j < this.apdat_.investData_.Length; j++)
				{
					if (this.apdat_.investData_[j].state_ == 3)
					{
						values[2]++;
					}
				}
				for (int k = 0; k < this.apdat_.characters_.Length; k++)
				{
					data.Character character = this.apdat_.characters_[k];
					if (character.state_ != 0 && character.CheckNormalCustomer())
					{
						values[3]++;
					}
				}
				values[4] = this.apdat_.save_.ints[21];
				values[6] = 0L;
				// Fans are counted only for characters in state 1 that lack flag 16.
				for (int l = 0; l < this.apdat_.characters_.Length; l++)
				{
					if (this.apdat_.characters_[l].state_ == 1 && !this.apdat_.characters_[l].Check(16))
					{
						values[6] += this.apdat_.characters_[l].fan_;
					}
				}
				for (int m = 0; m < 4; m++)
				{
					values[7] += (long)this.apdat_.greatestExamScore_[m];
				}
				values[8] = 0L;
				for (int n = 0; n < this.apdat_.countryData_.Length; n++)
				{
					if (this.apdat_.countryData_[n].state_ == 2)
					{
						values[8]++;
					}
				}
				values[9] = this.apdat_.save_.ints[SubForm.TYPE_LODGING_LIST];
				for (int num2 = 0; num2 < values.Length; num2++)
				{
					this.edPoints_[num2] = values[num2] * SubForm.POINT_MUL[num2];
				}
				// Item 0's raw value is divided by 500 after multiplying, so its point is value *
				// POINT_MUL[0] / 500, truncated; e.g. a value of 1,250,000 with a multiplier of 1
				// gives 2,500 points.
				this.edPoints_[0] /= 500L;
				// Subtotal 5 sums the points of the items before it up to POINT_PAGE[0] - 2, so it
				// must run after every item's points are set and after the item 0 division.
				for (int num3 = 0; num3 < SubForm.POINT_PAGE[0] - 2; num3++)
				{
					values[5] += this.edPoints_[num3];
				}
				// The subtotal replaces the points of item 5, which were computed above from a
				// zero value.
				this.edPoints_[5] = values[5];
				// Total 10 sums items from index 0 up to POINT_PAGE[1] - 2; if that range reaches
				// index 5, the subtotal set just above is counted in the total.
				for (int num4 = 0; num4 < SubForm.POINT_PAGE[1] - 2; num4++)
				{
					values[10] += this.edPoints_[num4];
				}
				this.edPoints_[10] = values[10];
				// The labels use the raw values, not the points; only item 0 is formatted as
				// money, and every other item gets comma grouping.
				for (int num5 = 0; num5 < this.edPoints_.Length; num5++)
				{
					if (num5 == 0)
					{
						this.edItems_[num5] = StringUtil.Replace(SubForm.LT(SubForm.POINT_STR[num5]), "<0>", SubForm.YEN(values[num5]));
					}
					else
					{
						this.edItems_[num5] = StringUtil.Replace(SubForm.LT(SubForm.POINT_STR[num5]), "<0>", AppData.CommaSeparate(values[num5]));
					}
				}
			}
			else if (this.type_ == 5)
			{
				this.resEvents_ = new ResourceManager[4];
				this.SetEvent(0);
			}
			else if (this.type_ == 23)
			{
				this.resEvents_ = new ResourceManager[4];
				this.eventIds_ = new int[]
				{
					3
				};
				this.SetEvent(0);
			}
			else if (this.type_ == 14)
			{
				this.AddMenu(6, 1);
				this.AddMenu(7, 1);
				this.AddMenu(8, 1);
			}
			if (this.type_ == 15)
			{
				Vector[] array = new Vector[3];
				for (int num6 = 0; num6 < array.Length; num6++)
				{
					array[num6] = new Vector();
				}
				for (int num7 = 0; num7 < this.apdat_.chipModels_.Length; num7++)
				{
					if (this.apdat_.chipModels_[num7] != null)
					{
						if (this.apdat_.chipModels_[num7].state_ == 1)
						{
							data.ChipModel chipModel = this.apdat_.chipModels_[num7];
							if (chipModel.Check(65536))
							{
								int index = AppData.ClampMin((int)chipModel.category_, 0);
								array[index].AddElement(new JInteger(num7));
							}
						}
					}
				}
				for (int num8 = 0; num8 < array.Length; num8++)
				{
					vector = array[num8];
					// This is a bubble sort by the model's sort_ key. It is stable, so models with
					// equal keys keep their table order.
					for (int num9 = 0; num9 < vector.Size() - 1; num9++)
					{
						for (int num10 = vector.Size() - 1; num10 > num9; num10--)
						{
							if (this.apdat_.chipModels_[((JInteger)vector.ElementAt(num10 - 1)).IntValue()].sort_ > this.apdat_.chipModels_[((JInteger)vector.ElementAt(num10)).IntValue()].sort_)
							{
								object obj = vector.ElementAt(num10);
								vector.SetElementAt(vector.ElementAt(num10 - 1), num10);
								vector.SetElementAt(obj, num10 - 1);
							}
						}
					}
				}
				bool flag = BitUtil.Check(this.apdat_.save_.ints[6], 16);
				this.buildList_ = new int[3][][];
				// Category 0 reserves leading slots: one slot, or two when save flag 16 is set.
				// Those slots are overwritten below with the marker entries -1 and -2.
				for (int num11 = 0; num11 < array.Length; num11++)
				{
					int num12 = 0;
					if (num11 == 0)
					{
						if (flag)
						{
							num12 = 2;
						}
						else
						{
							num12 = 1;
						}
					}
					this.buildList_[num11] = new int[array[num11].Size() + num12][];
					for (int num13 = 0; num13 < array[num11].Size(); num13++)
					{
						int num14 = ((JInteger)array[num11].ElementAt(num13)).IntValue();
						this.buildList_[num11][num13 + num12] = new int[]
						{
							this.apdat_.haveChipModels_[num14],
							num14
						};
					}
				}
				// This shuffles the first built entries into the gaps to make room for the
				// markers. With the flag set, slots 2 and 3 move to 0 and 2, and -1 and -2 go to 1
				// and 3. This needs at least two category 0 models; with fewer, the copies pick up
				// null slots or run past the end.
				if (flag)
				{
					this.buildList_[0][0] = this.buildList_[0][2];
					this.buildList_[0][1] = new int[]
					{
						-1
					};
					this.buildList_[0][2] = this.buildList_[0][3];
					this.buildList_[0][3] = new int[]
					{
						-2
					};
				}
				else
				{
					// Slot 1, the first model, moves to slot 0 and the -1 marker takes its place.
					// With no category 0 model, slot 1 does not exist.
					this.buildList_[0][0] = this.buildList_[0][1];
					this.buildList_[0][1] = new int[]
					{
						-1
					};
				}
				this.buildCategory_ = 0;
				if (!this.apdat_.CheckAlreadyEvent(101))
				{
					this.apdat_.ExecEvent(101, null, null);
				}
			}
			else if (this.type_ == 16)
			{
				if (this.mapchip_ != null)
				{
					this.chipModel_ = this.mapchip_.GetModel();
				}
				this.buildFrame_ = (int)(this.chipModel_.frame_ * 100);
				this.workerFrame_ = 0;
				Building building = null;
				if (this.mapchip_ != null)
				{
					building = this.mapchip_.GetBuilding();
				}
				if (building != null && this.chipModel_.Check(16384))
				{
					base.SetSoftLabel(AppData.softLabels_[14], AppData.softLabels_[SubForm.configData_[this.type_][1]], null, null);
					this.ary1_ = new Vector();
					int num15 = this.apdat_.save_.ints[1];
					// This walks the 12 monthly visitor records backwards from the current month.
					// For example, with month 2, the order is 2, 1, 0, 11, 10 and so on. Before
					// each non-empty month it adds a one-element header array holding the month.
					for (int num16 = 0; num16 < 12; num16++)
					{
						int num17 = (num15 - num16 + 12) % 12;
						if (building.visitorRecord_[num17].Size() != 0)
						{
							this.ary1_.AddElement(new int[]
							{
								num17
							});
							for (int num18 = 0; num18 < building.visitorRecord_[num17].Size(); num18++)
							{
								this.ary1_.AddElement(building.visitorRecord_[num17].ElementAt(num18));
							}
						}
					}
				}
				this.ary2_ = new Vector();
				this.ary2_.AddElement(new int[0]);
				// Bonuses with a non-zero type are packed into pages whose total aroundFacility_
				// length is at most 7. A single bonus longer than 7 still gets a page of its own.
				// Slot 0 is an empty page kept in front.
				if (building != null && building.Check(16384) && building.Check(65536))
				{
					Vector vector2 = new Vector();
					int num19 = 0;
					for (int num20 = 0; num20 < building.bonusList_.Length; num20++)
					{
						if (building.bonusList_[num20] > 0)
						{
							data.BonusData bonusData = this.apdat_.bonusData_[num20];
							if (bonusData.type_ != 0)
							{
								if (num19 + bonusData.aroundFacility_.Length > 7)
								{
									this.ary2_.AddElement(this.apdat_.IntegerVectorToIntAry(vector2));
									vector2.RemoveAllElements();
									num19 = 0;
								}
								vector2.AddElement(new JInteger(num20));
								num19 += bonusData.aroundFacility_.Length;
							}
						}
					}
					// An empty page is still added when nothing else was, so at least one content
					// page follows the leading empty entry.
					if (vector2.Size() > 0 || this.ary2_.Size() == 1)
					{
						this.ary2_.AddElement(this.apdat_.IntegerVectorToIntAry(vector2));
					}
				}
				this.ary3_ = new Vector();
				this.ary3_.AddElement(new int[0]);
				if (building != null && building.Check(16384) && building.Check(65536))
				{
					Vector vector3 = new Vector();
					int num21 = 0;
					for (int num22 = 0; num22 < building.bonusList_.Length; num22++)
					{
						if (building.bonusList_[num22] > 0)
						{
							data.BonusData bonusData2 = this.apdat_.bonusData_[num22];
							if (bonusData2.type_ == 0)
							{
								// Type 0 bonuses are paged at most 7 per page.
								if (num21 + 1 > 7)
								{
									this.ary3_.AddElement(this.apdat_.IntegerVectorToIntAry(vector3));
									vector3.RemoveAllElements();
									num21 = 0;
								}
								vector3.AddElement(new JInteger(num22));
								num21++;
							}
						}
					}
					if (vector3.Size() > 0 || this.ary3_.Size() == 1)
					{
						this.ary3_.AddElement(this.apdat_.IntegerVectorToIntAry(vector3));
					}
				}
				// ary3_ grows beyond its leading empty entry only if type 0 bonuses exist.
				if (this.ary3_.Size() > 1 && this.chipModel_.type_ == 0 && !this.apdat_.CheckAlreadyEvent(244))
				{
					this.apdat_.ExecEvent(244, null, null);
				}
				Vector vector4 = new Vector();
				vector4.AddElement(new JInteger(0));
				if (this.chipModel_.Check(16384))
				{
					if (this.chipModel_.id_ == 138 && this.mapchip_ != null && !this.mapchip_.IsConstructing())
					{
						vector4.AddElement(new JInteger(2));
					}
					vector4.AddElement(new JInteger(3));
					vector4.AddElement(new JInteger(5));
				}
				if (this.mapchip_ != null)
				{
					vector4.AddElement(new JInteger(4));
				}
				this.buildInfoPages_ = this.apdat_.IntegerVectorToIntAry(vector4);
				this.link_ = true;
				// The link check looks for a route or a stairway from the open deck's first model
				// 110 building to this chip. This assumes such a building exists on the open deck;
				// otherwise mapChip stays null and the deck comparison throws.
				if (this.mapchip_ != null && (this.chipModel_.Check(16384) || this.chipModel_.id_ == 66 || this.chipModel_.id_ == 116 || this.chipModel_.id_ == 117) && !this.mapchip_.IsConstructing())
				{
					this.link_ = false;
					MapChip mapChip = null;
					MapChip mapChip2 = this.mapchip_;
					Map map = this.apdat_.maps_[0];
					for (int num23 = 0; num23 < map.modelTable_[110].Size(); num23++)
					{
						Building building2 = (Building)map.modelTable_[110].ElementAt(num23);
						if (building2.mapchip_.deck_ == map.GetOpenDeck())
						{
							mapChip = building2.mapchip_;
							break;
						}
					}
					if (this.mapchip_.deck_ == mapChip.deck_)
					{
						Map.RouteNode[][] routeMapDFS = map.GetRouteMapDFS((int)mapChip.deck_, (int)mapChip.xi_, (int)mapChip.yi_);
						// The route target is moved to the lowest map chip when one exists, before
						// the neighbour search.
						MapChip lowestMapChip = this.apdat_.GetLowestMapChip(map, routeMapDFS, mapChip2.deck_, mapChip2.xi_, mapChip2.yi_);
						if (lowestMapChip != null)
						{
							mapChip2 = lowestMapChip;
						}
						Map.RouteNode nearNeighborNode = this.apdat_.GetNearNeighborNode(map, routeMapDFS, mapChip2.deck_, mapChip2.xi_, mapChip2.yi_, 0);
						if (nearNeighborNode != null)
						{
							this.link_ = true;
						}
					}
					if (!this.link_)
					{
						Vector linkStairways = map.GetLinkStairways(mapChip, mapChip2);
						if (linkStairways.Size() > 0)
						{
							this.link_ = true;
						}
					}
				}
			}
			else if (this.type_ == 17 || this.type_ == SubForm.TYPE_DIPLOMATIC_RELATIONS || this.type_ == SubForm.TYPE_NEW_DANCE)
			{
				this.resEvents_ = new ResourceManager[4];
				this.eventIds_ = new int[]
				{
					2
				};
				this.SetEvent(0);
			}
			else if (this.type_ == 29)
			{
				this.resEvents_ = new ResourceManager[4];
				this.eventIds_ = new int[]
				{
					3
				};
				this.SetEvent(0);
			}
			else if (this.type_ == 20)
			{
			}
			else if (this.type_ == 21)
			{
				this.ary1_ = new Vector();
				for (int num24 = 0; num24 < this.apdat_.itemData_.Length; num24++)
				{
					data.ItemData itemData = this.apdat_.itemData_[num24];
					if (itemData != null && itemData.CheckCategory(1) && itemData.state_ == 1)
					{
						if (itemData.saleNum_ != 0)
						{
							this.ary1_.AddElement(new JInteger(num24));
						}
					}
				}
				this.list2_ = new int[this.apdat_.itemData_.Length];
				if (!this.apdat_.CheckAlreadyEvent(119))
				{
					this.apdat_.ExecEvent(119, null, null);
				}
			}
			else if (this.type_ == 26)
			{
				for (int num25 = 0; num25 < this.apdat_.investData_.Length; num25++)
				{
					data.InvestData investData = this.apdat_.investData_[num25];
					if (investData.state_ == 4)
					{
						vector.AddElement(new JInteger(num25));
					}
				}
				for (int num26 = 0; num26 < this.apdat_.investData_.Length; num26++)
				{
					data.InvestData investData2 = this.apdat_.investData_[num26];
					if (investData2.state_ == 2)
					{
						vector.AddElement(new JInteger(num26));
					}
				}
				for (int num27 = 0; num27 < this.apdat_.investData_.Length; num27++)
				{
					data.InvestData investData3 = this.apdat_.investData_[num27];
					if (investData3.state_ == 1)
					{
						vector.AddElement(new JInteger(num27));
					}
				}
				this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
				this.list2_ = new int[this.apdat_.investData_.Length];
			}
			else if (this.type_ == 22)
			{
				Building building3 = this.mapchip_.GetBuilding();
				int[][] array2 = null;
				int num28 = this.item_.SearchFacility(this.chipModel_.id_);
				if (num28 != -1)
				{
					array2 = this.item_.relationUseEffect_[num28];
				}
				Vector vector5 = new Vector();
				int num29 = 0;
				this.list1_ = new int[2];
				if (array2 != null)
				{
					for (int num30 = 0; num30 < array2.Length; num30++)
					{
						int[] array3 = array2[num30];
						int num31 = array3[1];
						// Entries with a non-negative target are skipped once the item has already
						// been used on this model. The -1 charge and -2 quality entries always
						// apply.
						bool flag2 = array3[0] >= 0 && (int)this.chipModel_.itemUseNum_[this.item_.id_] > 0;
						if (!flag2)
						{
							if (!this.item_.Check(4))
							{
								// Unless item flag 4 is set, each earlier use cuts the effect to
								// 75%, truncated. For example, 100 after two uses becomes 75, then
								// 56.
								for (int num32 = 0; num32 < (int)this.chipModel_.itemUseNum_[this.item_.id_]; num32++)
								{
									num31 = num31 * 75 / 100;
								}
							}
							if (array3[0] == -1)
							{
								// Charge gains are rounded down to a multiple of 10.
								num31 = num31 / 10 * 10;
							}
							if (array3[0] == -1)
							{
								this.list1_[0] = num31;
							}
							else if (array3[0] == -2)
							{
								this.list1_[1] = num31;
							}
							else
							{
								int num33 = array3[0];
								if (num33 < 1000)
								{
									// An affinity gain is capped so that the affinity does not
									// pass TYPE_GUIDEBOOK. A gain that keeps the affinity within
									// the same step of 5 is applied at once. One that crosses a
									// step boundary is instead listed for display; for example, 12
									// + 2 is applied, but 13 + 3 is listed.
									num31 = AppData.ClampMax(num31, SubForm.TYPE_GUIDEBOOK - (int)this.chipModel_.affinities_[num33]);
									if (num31 != 0)
									{
										int num34 = (int)this.chipModel_.affinities_[num33] + num31;
										if ((int)this.chipModel_.affinities_[num33] / 5 == num34 / 5)
										{
											this.chipModel_.affinities_[num33] = (sbyte)num34;
										}
										else
										{
											vector5.AddElement(new int[]
											{
												num33 % 1000,
												num31
											});
										}
									}
								}
								else if (num33 < 2000)
								{
									num29 = num31;
								}
							}
						}
					}
				}
				if (this.list1_[0] > 0)
				{
					int charge = (int)this.chipModel_.GetCharge();
					int chargeMax_ = (int)this.chipModel_.chargeMax_;
					int num35 = this.list1_[0];
					// Charge past the maximum counts at one fifth. For example, with charge 80,
					// maximum 100 and a gain of 40, the result is 20 + 20 / 5 = 24.
					if (charge + num35 > chargeMax_)
					{
						int num36 = AppData.ClampMin(chargeMax_ - charge, 0);
						num36 += (num35 - num36) / 5;
						this.list1_[0] = num36;
						num35 -= num36;
					}
				}
				this.list1_[0] = AppData.ClampMax(this.list1_[0], (int)this.chipModel_.GetCharge());
				this.list1_[1] = AppData.ClampMax(this.list1_[1], (int)this.chipModel_.GetQuality());
				this.list3_ = new int[4];
				// The bonus totals are sampled before and after the extra charge and quality are
				// applied. The shown gains become the real differences, including any limits
				// applied inside the getters.
				this.list3_[0] = (int)this.chipModel_.GetInitialCharge() + building3.GetChargeBonus();
				this.list3_[1] = (int)this.chipModel_.GetInitialQuality() + building3.GetQualityBonus();
				this.chipModel_.extraCharge_ += (sbyte)this.list1_[0];
				this.chipModel_.extraQuality_ += (sbyte)this.list1_[1];
				this.list3_[2] = (int)this.chipModel_.GetInitialCharge() + building3.GetChargeBonus();
				this.list3_[3] = (int)this.chipModel_.GetInitialQuality() + building3.GetQualityBonus();
				this.list1_[0] = this.list3_[2] - this.list3_[0];
				this.list1_[1] = this.list3_[3] - this.list3_[1];
				this.ary1_ = new Vector();
				if (vector5.Size() > 0)
				{
					int[][] array4 = new int[vector5.Size()][];
					for (int num37 = 0; num37 < array4.Length; num37++)
					{
						array4[num37] = (int[])vector5.ElementAt(num37);
					}
					this.ary1_.AddElement(new JInteger(3));
					this.ary1_.AddElement(array4);
				}
				if (num29 > 0)
				{
					this.ary1_.AddElement(new JInteger(6));
					this.ary1_.AddElement(new int[][]
					{
						new int[]
						{
							0,
							num29
						}
					});
				}
				// The use count is saved only for items with flag 16, and it is capped at 99 so it
				// fits the sbyte.
				if (this.item_.Check(16))
				{
					this.chipModel_.itemUseNum_[this.item_.id_] = (sbyte)AppData.ClampMax((int)(this.chipModel_.itemUseNum_[this.item_.id_] + 1), 99);
					this.item_.useNum_++;
				}
			}
			else if (this.type_ == 27)
			{
				vector = new Vector();
				for (int num38 = 0; num38 < this.apdat_.investData_.Length; num38++)
				{
					if (this.apdat_.investData_[num38].state_ == 1)
					{
						// page_ is set to the position of the current investment within the
						// filtered list, so the view opens on it.
						if (this.invest_ == this.apdat_.investData_[num38])
						{
							this.page_ = vector.Size();
						}
						vector.AddElement(new JInteger(num38));
					}
				}
				this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
			}
			else if (this.type_ == 28)
			{
				int[] array5 = new int[this.apdat_.chipModels_.Length];
				for (int num39 = 0; num39 < this.apdat_.chipModels_.Length; num39++)
				{
					if (this.apdat_.chipModels_[num39] != null && this.apdat_.maps_[0].modelTable_[num39].Size() != 0)
					{
						if (this.apdat_.chipModels_[num39].upkeep_ != 0)
						{
							array5[num39] += this.apdat_.maps_[0].modelTable_[num39].Size();
						}
					}
				}
				this.ary1_ = new Vector();
				for (int num40 = 0; num40 < array5.Length; num40++)
				{
					if (array5[num40] != 0)
					{
						this.value1_ += array5[num40];
						this.value2_ += (int)this.apdat_.chipModels_[num40].upkeep_ * array5[num40];
						this.ary1_.AddElement(new int[]
						{
							num40,
							array5[num40],
							(int)this.apdat_.chipModels_[num40].upkeep_ * array5[num40]
						});
					}
				}
				// Rows are bubble sorted by the model's sort_ key; the totals are already summed
				// above.
				for (int num41 = 0; num41 < this.ary1_.Size() - 1; num41++)
				{
					for (int num42 = this.ary1_.Size() - 1; num42 > num41; num42--)
					{
						int[] array6 = (int[])this.ary1_.ElementAt(num42 - 1);
						int[] array7 = (int[])this.ary1_.ElementAt(num42);
						if (this.apdat_.chipModels_[array6[0]].sort_ > this.apdat_.chipModels_[array7[0]].sort_)
						{
							this.ary1_.SetElementAt(array7, num42 - 1);
							this.ary1_.SetElementAt(array6, num42);
						}
					}
				}
			}
			else
			{
				if (this.type_ == 30)
				{
					vector = new Vector();
					for (int num43 = 0; num43 < this.apdat_.chipModels_.Length; num43++)
					{
						data.ChipModel chipModel4 = this.apdat_.chipModels_[num43];
						if (chipModel4 != null && chipModel4.Check(16384) && chipModel4.Check(65536))
						{
							if (this.apdat_.maps_[0].modelTable_[num43].Size() > 0)
							{
								vector.AddElement(new JInteger(num43));
							}
						}
					}
					// -1 is a leading "all" entry. The sort starts at index 1 so that this entry
					// stays first and is never used as a model index.
					if (vector.Size() > 0)
					{
						vector.InsertElementAt(new JInteger(-1), 0);
					}
					this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
					for (int num44 = 1; num44 < this.list1_.Length - 1; num44++)
					{
						for (int num45 = this.list1_.Length - 1; num45 > num44; num45--)
						{
							int sort_ = this.apdat_.chipModels_[this.list1_[num45 - 1]].sort_;
							int sort_2 = this.apdat_.chipModels_[this.list1_[num45]].sort_;
							if (sort_ > sort_2)
							{
								int num46 = this.list1_[num45];
								this.list1_[num45] = this.list1_[num45 - 1];
								this.list1_[num45 - 1] = num46;
							}
						}
					}
				}
				else if (this.type_ == 31)
				{
					this.ary1_ = new Vector();
					if (this.chipModel_ == null)
					{
						for (int num47 = 0; num47 < this.apdat_.maps_[0].buildings_.Size(); num47++)
						{
							Building building4 = (Building)this.apdat_.maps_[0].buildings_.ElementAt(num47);
							if (building4.Check(16384) && building4.Check(65536))
							{
								this.ary1_.AddElement(building4);
							}
						}
					}
					else
					{
						for (int num48 = 0; num48 < this.apdat_.maps_[0].modelTable_[this.chipModel_.id_].Size(); num48++)
						{
							this.ary1_.AddElement(this.apdat_.maps_[0].modelTable_[this.chipModel_.id_].ElementAt(num48));
						}
					}
					// This sorts by attraction, highest first, and keeps equal attractions in
					// their original order.
					for (int num49 = 0; num49 < this.ary1_.Size() - 1; num49++)
					{
						for (int num50 = this.ary1_.Size() - 1; num50 > num49; num50--)
						{
							Building building5 = (Building)this.ary1_.ElementAt(num50 - 1);
							Building building6 = (Building)this.ary1_.ElementAt(num50);
							if (building5.attraction_ < building6.attraction_)
							{
								object obj2 = this.ary1_.ElementAt(num50);
								this.ary1_.SetElementAt(this.ary1_.ElementAt(num50 - 1), num50);
								this.ary1_.SetElementAt(obj2, num50 - 1);
							}
						}
					}
				}
				else if (this.type_ == SubForm.TYPE_LODGING_GROUP_LIST)
				{
					game.Human[] lodgingCustomers = this.apdat_.GetLodgingCustomers();
					int[] array8 = new int[this.apdat_.characters_.Length];
					for (int num51 = 0; num51 < lodgingCustomers.Length; num51++)
					{
						array8[lodgingCustomers[num51].characterIndex_]++;
					}
					vector = new Vector();
					for (int num52 = 0; num52 < array8.Length; num52++)
					{
						if (array8[num52] > 0)
						{
							vector.AddElement(new JInteger(num52));
						}
					}
					this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
					for (int num53 = 0; num53 < this.list1_.Length - 1; num53++)
					{
						for (int num54 = this.list1_.Length - 1; num54 > num53; num54--)
						{
							data.Character character2 = this.apdat_.characters_[this.list1_[num54 - 1]];
							data.Character character3 = this.apdat_.characters_[this.list1_[num54]];
							// Characters with flag 16 go after those without it. Among flag 16
							// characters, those with flag 4096 go last, ordered by ascending
							// gender_.
							bool flag3 = false;
							if (character2.Check(16) && !character3.Check(16))
							{
								flag3 = true;
							}
							if (character2.Check(16) && character3.Check(16))
							{
								if (character2.Check(4096) && !character3.Check(4096))
								{
									flag3 = true;
								}
								if (character2.Check(4096) && character3.Check(4096) && character2.gender_ > character3.gender_)
								{
									flag3 = true;
								}
							}
							if (flag3)
							{
								int num55 = this.list1_[num54];
								this.list1_[num54] = this.list1_[num54 - 1];
								this.list1_[num54 - 1] = num55;
							}
						}
					}
					// list2_ holds the guest count for each sorted character.
					this.list2_ = new int[this.list1_.Length];
					for (int num56 = 0; num56 < this.list1_.Length; num56++)
					{
						this.list2_[num56] = array8[this.list1_[num56]];
					}
				}
				else if (this.type_ == SubForm.TYPE_LODGING_LIST)
				{
					game.Human[] lodgingCustomers2 = this.apdat_.GetLodgingCustomers();
					this.ary1_ = new Vector();
					for (int num57 = 0; num57 < lodgingCustomers2.Length; num57++)
					{
						if (lodgingCustomers2[num57].characterIndex_ == this.chara_.id_)
						{
							this.ary1_.AddElement(lodgingCustomers2[num57]);
						}
					}
				}
				else if (this.type_ == SubForm.TYPE_MOOD_TOP10)
				{
					vector = new Vector();
					for (int num58 = 0; num58 < this.apdat_.maps_[0].buildings_.Size(); num58++)
					{
						Building building7 = (Building)this.apdat_.maps_[0].buildings_.ElementAt(num58);
						data.ChipModel chipModel5 = building7.model_;
						if (chipModel5.Check(65536))
						{
							if (chipModel5.Check(16384))
							{
								vector.AddElement(new JInteger(num58));
							}
						}
					}
					int[] array9 = this.apdat_.IntegerVectorToIntAry(vector);
					for (int num59 = 0; num59 < array9.Length - 1; num59++)
					{
						for (int num60 = array9.Length - 1; num60 > num59; num60--)
						{
							Building building8 = (Building)this.apdat_.maps_[0].buildings_.ElementAt(array9[num60 - 1]);
							Building building9 = (Building)this.apdat_.maps_[0].buildings_.ElementAt(array9[num60]);
							if (building8.attraction_ < building9.attraction_)
							{
								int num61 = array9[num60];
								array9[num60] = array9[num60 - 1];
								array9[num60 - 1] = num61;
							}
						}
					}
					// Only the top 10 by attraction are kept, or fewer when there are fewer
					// buildings.
					this.list1_ = new int[AppData.ClampMax(array9.Length, 10)];
					for (int num62 = 0; num62 < this.list1_.Length; num62++)
					{
						this.list1_[num62] = array9[num62];
					}
				}
				else if (this.type_ == SubForm.TYPE_DICTIONARY)
				{
					// A list1_ set before Init is kept, so the caller can supply its own list.
					if (this.list1_ == null)
					{
						for (int num63 = 0; num63 < this.apdat_.bonusData_.Length; num63++)
						{
							if (this.apdat_.bonusData_[num63].state_ == 1 && this.apdat_.bonusData_[num63].type_ == 1)
							{
								vector.AddElement(new JInteger(num63));
							}
						}
						this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
					}
					this.list2_ = new int[this.apdat_.bonusData_.Length];
					this.value2_ = this.value1_;
					// The opening frame is derived from the starting entry: value1_ * 30, so entry
					// 3 starts at frame 90.
					this.frame_ = this.value1_ * 30;
				}
				else if (this.type_ == SubForm.TYPE_THEATER_DICTIONARY)
				{
					if (this.list1_ == null)
					{
						for (int num64 = 0; num64 < this.apdat_.itemData_.Length; num64++)
						{
							if (this.apdat_.itemData_[num64] != null && this.apdat_.itemData_[num64].category_ == 8)
							{
								data.ItemData itemData2 = this.apdat_.itemData_[num64];
								if (itemData2.data_[0][0] != 6 || itemData2.state_ == 1)
								{
									vector.AddElement(new JInteger(num64));
								}
							}
						}
						this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
					}
					this.list2_ = new int[this.apdat_.itemData_.Length];
				}
				else if (this.type_ == SubForm.TYPE_SORT_MENU)
				{
					this.AddMenu(22, 1);
					this.AddMenu(23, 1);
					this.AddMenu(24, 1);
					this.AddMenu(25, 1);
					this.AddMenu(26, 1);
					this.x_ = 0;
					this.y_ = this.view_.GetGameHeight();
					this.list2_ = new int[5];
				}
				else if (this.type_ == SubForm.TYPE_COUNTRY_LIST || this.type_ == SubForm.TYPE_INDUSTRY_SELECT || this.type_ == SubForm.TYPE_CRUISE_COUNTRY_SELECT)
				{
					if (this.list1_ == null)
					{
						for (int num65 = 0; num65 < this.apdat_.countryData_.Length; num65++)
						{
							data.CountryData countryData = this.apdat_.countryData_[num65];
							if (countryData.state_ == 2)
							{
								vector.AddElement(new JInteger(num65));
							}
						}
						this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
					}
					base.ScrollUpdate(this.list1_.Length, 6);
				}
				else if (this.type_ == SubForm.TYPE_COUNTRY || this.type_ == SubForm.TYPE_START_COUNTRY_SELECT)
				{
					if (this.list1_ == null)
					{
						if (this.type_ == SubForm.TYPE_START_COUNTRY_SELECT)
						{
							// Every country recorded in the system save is reset through NewGame
							// while it is being listed.
							for (int num66 = 0; num66 < this.apdat_.sysSave_.bins[3].Length; num66++)
							{
								if ((int)this.apdat_.sysSave_.bins[3][num66] > 0)
								{
									data.CountryData countryData2 = this.apdat_.countryData_[num66];
									countryData2.NewGame();
									vector.AddElement(new JInteger(num66));
								}
							}
						}
						else
						{
							for (int num67 = 0; num67 < this.apdat_.countryData_.Length; num67++)
							{
								data.CountryData countryData3 = this.apdat_.countryData_[num67];
								if (countryData3.state_ == 2)
								{
									// The list opens on the country whose index is stored in the
									// save.
									if (this.apdat_.save_.ints[SubForm.TYPE_INDUSTRY_SELECT] == num67)
									{
										this.page_ = vector.Size();
									}
									vector.AddElement(new JInteger(num67));
								}
							}
						}
						this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
					}
				}
				else if (this.type_ == SubForm.TYPE_PEOPLE)
				{
					if (this.list1_ == null)
					{
						for (int num68 = 0; num68 < this.apdat_.characters_.Length; num68++)
						{
							data.Character character4 = this.apdat_.characters_[num68];
							if (character4.Check(1) && character4.state_ == 2)
							{
								vector.AddElement(new JInteger(num68));
							}
						}
						this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
					}
				}
				else if (this.type_ == SubForm.TYPE_INDUSTRY_RESULT)
				{
					this.resEvents_ = new ResourceManager[4];
					this.eventIds_ = new int[]
					{
						3
					};
					this.SetEvent(0);
					data.CountryData industryCountry = this.apdat_.GetIndustryCountry(this.invest_);
					if (this.invest_.id_ == 0)
					{
						// The gain is capped at 4000, or a third of the remaining finance room if
						// that is smaller. It is then scaled by the growth rate, then varied
						// randomly between 90% and 109%, and finally rounded down to hundreds. For
						// example, a room of 3000 gives 1000; at a 120 rate that is 1200, and at
						// 95% it is 1140, which rounds to 1100.
						this.value1_ = AppData.ClampMax(4000, (industryCountry.financeMax_ - industryCountry.finance_) / 3);
						this.value1_ = this.value1_ * industryCountry.financeGrowthRate_ / 100;
						this.value1_ = this.value1_ * (90 + AppData.Random(20)) / 100;
						this.value1_ = this.value1_ / 100 * 100;
					}
					else
					{
						// Resort gain is capped at 10, or half the remaining room if that is
						// smaller. It is then scaled by the growth rate and varied randomly
						// between 90% and 109%, with no rounding.
						this.value1_ = AppData.ClampMax(10, (industryCountry.resortMax_ - industryCountry.resort_) / 2);
						this.value1_ = this.value1_ * industryCountry.resortGrowthRate_ / 100;
						this.value1_ = this.value1_ * (90 + AppData.Random(20)) / 100;
					}
					this.value3_ = SubForm.TYPE_SORT_MENU;
					// When either save counter is positive, there is a 1 in 6 chance of using 29
					// instead.
					if (this.apdat_.save_.ints[59] > 0 || this.apdat_.save_.ints[60] > 0)
					{
						if (AppData.Random(6) == 0)
						{
							this.value3_ = 29;
						}
					}
				}
				else if (this.type_ == SubForm.TYPE_EXCURSION_RESULT)
				{
					this.resEvents_ = new ResourceManager[4];
					this.eventIds_ = new int[]
					{
						3
					};
					this.SetEvent(0);
					this.ary1_ = new Vector();
					for (int num69 = 0; num69 < this.apdat_.maps_.Length; num69++)
					{
						for (int num70 = 0; num70 < this.apdat_.maps_[num69].humans_[1].Size(); num70++)
						{
							game.Human human = (game.Human)this.apdat_.maps_[num69].humans_[1].ElementAt(num70);
							if (human.excursionResult_ != null)
							{
								this.ary1_.AddElement(human);
							}
						}
					}
					this.list1_ = new int[this.ary1_.Size()];
					for (int num71 = 0; num71 < this.list1_.Length; num71++)
					{
						// Rows are laid out TYPE_GUIDEBOOK units apart, starting at 218.
						this.list1_[num71] = 218 + num71 * SubForm.TYPE_GUIDEBOOK;
					}
					this.ary2_ = new Vector();
					this.y_ -= 12;
					this.list3_ = new int[10];
					this.ary3_ = new Vector();
				}
				else if (this.type_ == SubForm.TYPE_START_COUNTRY_SELECT)
				{
					vector = new Vector();
					for (int num72 = 0; num72 < this.apdat_.countryData_.Length; num72++)
					{
						vector.AddElement(new JInteger(num72));
					}
					this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
				}
				else if (this.type_ == SubForm.TYPE_GUIDEBOOK)
				{
					this.list1_ = new int[5];
					this.list2_ = new int[5];
					for (int num73 = 0; num73 < this.list1_.Length; num73++)
					{
						this.list1_[num73] = -1;
						this.list2_[num73] = -10;
					}
					int num74 = this.apdat_.examSection_;
					if (this.apdat_.examScore_[num74] > 0)
					{
						// The bonus is 20 per section count, and the score is kept between 0 and
						// the section maximum.
						int num75 = this.apdat_.sectionCount_[num74] * 20;
						// The exam log entry is raised only when it matches the current section
						// score, so the two stay equal.
						if (this.apdat_.examScore_[num74] == this.apdat_.examLog_[1].score_)
						{
							this.apdat_.examLog_[1].score_ = AppData.Clamp(this.apdat_.examLog_[1].score_ + num75, 0, this.apdat_.examMaxScore_[num74]);
						}
						this.apdat_.examScore_[num74] = AppData.Clamp(this.apdat_.examScore_[num74] + num75, 0, this.apdat_.examMaxScore_[this.apdat_.examSection_]);
					}
					this.value1_ = 0;
					this.value2_ = 0;
					for (int num76 = 0; num76 < this.apdat_.examScore_.Length; num76++)
					{
						this.value1_ += this.apdat_.examScore_[num76];
						this.value2_ += this.apdat_.examMaxScore_[num76];
					}
					this.value3_ = 0;
					// The rank is the first entry whose third value is at least the total score.
					// If none matches, the rank stays 0.
					for (int num77 = 0; num77 < AppData.EXAM_RANK_PARAM.Length; num77++)
					{
						if (this.value1_ <= AppData.EXAM_RANK_PARAM[num77][2])
						{
							this.value3_ = num77;
							break;
						}
					}
					this.select_ = 0;
				}
				else if (this.type_ == SubForm.TYPE_DISPATCH_SELECT)
				{
					this.resEvents_ = new ResourceManager[1];
					this.resEvents_[0] = new ResourceManager("img" + 2 + ".inf", "seb" + 2 + ".inf", null, null, null, null, null);
					this.resEvents_[0].Load(RecordStore.ReadRecord(1, 3), 3);
					vector = new Vector();
					for (int num78 = 0; num78 < this.apdat_.characters_.Length; num78++)
					{
						if (this.apdat_.characters_[num78].Check(256))
						{
							vector.AddElement(new JInteger(num78));
						}
					}
					this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
				}
				else if (this.type_ == SubForm.TYPE_CRUISE_PLAN_CHANGE)
				{
					this.apdat_.save_.ints[SubForm.TYPE_OPEN_COUNTRY_SELECT] = 0;
				}
			}
			return true;
		}
	}
}

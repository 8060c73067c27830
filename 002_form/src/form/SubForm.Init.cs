/*
 * Init prepares a SubForm for its type_, using the AppData, Canvas and FormManager singletons and
 * the soft-key labels named by the configData_ row for that type. It then runs one branch per
 * type. Each branch fills the working fields that drawing and input code read later: menus_,
 * list1_ to list3_, ary1_ to ary3_, value1_ to value3_, buildList_ and event resources. These come
 * from AppData's save data, model tables and maps. Most list branches gather indices into the
 * local Vector, convert it with IntegerVectorToIntAry and sort it with a bubble pass that carries
 * the smallest key to the front. Several branches also change game state by firing first-time
 * events, altering chip models, rescoring exam sections or clearing a save slot. The method
 * returns true on every path.
 */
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
			// The base result is not checked, so this method reports success no matter what the
			// base returns.
			base.Init();
			this.apdat_ = AppData.GetInstance();
			this.canvas_ = Canvas.GetInstance();
			this.formMan_ = FormManager.GetInstance();
			this.canvas_.DecideKeyState();
			this.jingle_ = -1;
			this.frame_ = 0;
			// Several branches add to this Vector without creating their own, so they depend on it
			// being this fresh, empty instance.
			Vector vector = new Vector();
			// Each configData_ row gives the left and right label indexes into AppData.softLabels_
			// for one form type.
			int text = SubForm.configData_[this.type_][0];
			int text2 = SubForm.configData_[this.type_][1];
			// In the trial build, menu forms show label 10 on the left key instead of the
			// configured label.
			if (Config.TRIAL_VERSION && this.IsMenu())
			{
				text = 10;
			}
			base.SetSoftLabel(AppData.softLabels_[text], AppData.softLabels_[text2], null, null);
			this.makeChartResource_ = false;
			// The shared chart resource is loaded lazily, only when p904_ is set, no chart exists
			// yet, and the type is one of the seven listed. makeChartResource_ records that this
			// form did the loading.
			if (AppData.p904_ && this.apdat_.resChart_ == null && (this.type_ == SubForm.TYPE_MANUAL || this.type_ == SubForm.TYPE_DIPLOMATIC_RELATIONS || this.type_ == SubForm.TYPE_CRUISE_PLAN || this.type_ == SubForm.TYPE_CRUISE_PLAN_CHANGE || this.type_ == SubForm.TYPE_COUNTRY || this.type_ == SubForm.TYPE_OPEN_COUNTRY_SELECT || this.type_ == SubForm.TYPE_START_COUNTRY_SELECT))
			{
				this.apdat_.resChart_ = new ResourceManager();
				this.apdat_.resChart_.Load(RecordStore.ReadRecord(1, 14), 3);
				this.makeChartResource_ = true;
			}
			if (this.type_ == SubForm.TYPE_MAIN_MENU)
			{
				int unlockFlags = this.apdat_.save_.ints[6];
				// Only this menu clears menus_ before adding items. The result is four to six
				// entries, since items 14 and 15 depend on bits 2 and 4 of save ints[6].
				this.menus_ = null;
				this.AddMenu(9, 1);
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
			else if (this.type_ == SubForm.TYPE_SYSTEM_MENU)
			{
				this.AddMenu(1, 1);
				this.AddMenu(2, 1);
				this.AddMenu(3, 1);
				this.AddMenu(4, 1);
				this.AddMenu(5, 1);
				// Item 17 is added only in debug builds.
				if (Config.DEBUG)
				{
					this.AddMenu(17, 1);
				}
			}
			else if (this.type_ == SubForm.TYPE_INFO_MENU)
			{
				this.AddMenu(19, 1);
				this.AddMenu(11, 1);
				this.AddMenu(27, 1);
				this.AddMenu(30, 1);
				this.AddMenu(21, 1);
				// Item 31 is offered only when chip model 138 has state_ 1.
				if (this.apdat_.chipModels_[138].state_ == 1)
				{
					this.AddMenu(31, 1);
				}
			}
			else if (this.type_ == SubForm.TYPE_MANUAL)
			{
				this.textLay_ = new TextLayout();
				// Japanese text uses a 146-wide box with line space 6. Other languages get a
				// 186-wide box, line space 8 and font size 10. Both boxes are 124 high.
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
				// page_ must already be a valid index into manualTexts_. Flush runs after all
				// settings so the layout uses them.
				this.textLay_.SetText(this.apdat_.manualTexts_[this.page_]);
				this.textLay_.Flush();
			}
			else if (this.type_ == SubForm.TYPE_SAVE)
			{
				base.InitDialog("游戏保存中", string.Empty);
			}
			else if (this.type_ == SubForm.TYPE_NEWS)
			{
			}
			else if (this.type_ == SubForm.TYPE_CLEARPOINT)
			{
				// values holds eleven raw figures for the clear-point screen. Slots 5 and 10 are
				// not gathered here; they become subtotals later. Slot 0 comes from save lngs[0],
				// slot 4 from ints[21] and slot 9 from ints[33]. The rest are counts or sums over
				// game data.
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
				// The loop starts at 1, so invest entry 0 never adds to the count.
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
					// A character counts only with a non-zero state_ and a passing
					// CheckNormalCustomer.
					if (character.state_ != 0 && character.CheckNormalCustomer())
					{
						values[3]++;
					}
				}
				values[4] = this.apdat_.save_.ints[21];
				values[6] = 0L;
				for (int l = 0; l < this.apdat_.characters_.Length; l++)
				{
					// Fans are summed only for characters with state_ 1 that lack flag 16.
					if (this.apdat_.characters_[l].state_ == 1 && !this.apdat_.characters_[l].Check(16))
					{
						values[6] += this.apdat_.characters_[l].fan_;
					}
				}
				// Slot 7 adds the best scores of exactly four exam sections.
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
				values[9] = this.apdat_.save_.ints[33];
				for (int itemIndex = 0; itemIndex < values.Length; itemIndex++)
				{
					// Each raw figure is weighted by its POINT_MUL entry. Slots 5 and 10 are still
					// zero here, so their points start at zero.
					this.edPoints_[itemIndex] = values[itemIndex] * SubForm.POINT_MUL[itemIndex];
				}
				// Slot 0's points are divided by 500 with truncation. For example, with a weight
				// of 1, a figure of 1,250 yields 2 points.
				this.edPoints_[0] /= 500L;
				// Subtotal 5 adds the points of slots 0 through POINT_PAGE[0] - 3. It is stored
				// both as the shown figure and as the points of slot 5.
				for (int itemIndex = 0; itemIndex < SubForm.POINT_PAGE[0] - 2; itemIndex++)
				{
					values[5] += this.edPoints_[itemIndex];
				}
				this.edPoints_[5] = values[5];
				// Subtotal 10 is computed after edPoints_[5] already holds the first subtotal. Its
				// range, slots 0 through POINT_PAGE[1] - 3, takes in that subtotal whenever it
				// reaches slot 5.
				for (int itemIndex = 0; itemIndex < SubForm.POINT_PAGE[1] - 2; itemIndex++)
				{
					values[10] += this.edPoints_[itemIndex];
				}
				this.edPoints_[10] = values[10];
				// Each label fills the <0> placeholder of its localized POINT_STR template from
				// the raw figure, not the points. Slot 0 is formatted as money and the others with
				// comma grouping.
				for (int itemIndex = 0; itemIndex < this.edPoints_.Length; itemIndex++)
				{
					if (itemIndex == 0)
					{
						this.edItems_[itemIndex] = StringUtil.Replace(SubForm.LT(SubForm.POINT_STR[itemIndex]), "<0>", SubForm.YEN(values[itemIndex]));
					}
					else
					{
						this.edItems_[itemIndex] = StringUtil.Replace(SubForm.LT(SubForm.POINT_STR[itemIndex]), "<0>", AppData.CommaSeparate(values[itemIndex]));
					}
				}
			}
			else if (this.type_ == SubForm.TYPE_EVENT)
			{
				// eventIds_ is not assigned in this branch, so it must be set before Init.
				// SetEvent(0) starts the first event using the four resource slots.
				this.resEvents_ = new ResourceManager[4];
				this.SetEvent(0);
			}
			else if (this.type_ == SubForm.TYPE_COME_INVITE_CUSTOMER)
			{
				this.resEvents_ = new ResourceManager[4];
				this.eventIds_ = new int[]
				{
					3
				};
				this.SetEvent(0);
			}
			else if (this.type_ == SubForm.TYPE_SAVE_MENU)
			{
				this.AddMenu(6, 1);
				this.AddMenu(7, 1);
				this.AddMenu(8, 1);
			}
			// A second if chain starts here, so a type matched by the chain above is also tested
			// against these types.
			if (this.type_ == SubForm.TYPE_BUILD)
			{
				// Models with state_ 1 and flag 65536 are grouped by category_. A negative
				// category is clamped to 0, so category_ must fall within 0 to 2.
				Vector[] categoryModels = new Vector[3];
				for (int category = 0; category < categoryModels.Length; category++)
				{
					categoryModels[category] = new Vector();
				}
				for (int modelIndex = 0; modelIndex < this.apdat_.chipModels_.Length; modelIndex++)
				{
					if (this.apdat_.chipModels_[modelIndex] != null)
					{
						if (this.apdat_.chipModels_[modelIndex].state_ == 1)
						{
							data.ChipModel chipModel = this.apdat_.chipModels_[modelIndex];
							if (chipModel.Check(65536))
							{
								int index = AppData.ClampMin(chipModel.category_, 0);
								categoryModels[index].AddElement(new JInteger(modelIndex));
							}
						}
					}
				}
				for (int category = 0; category < categoryModels.Length; category++)
				{
					vector = categoryModels[category];
					// This is a bubble sort by sort_, ascending. Each pass walks from the end down
					// to pass and swaps neighbours that are out of order. Equal keys never swap,
					// so they keep index order. For example, sort_ 5, 2, 9 becomes 2, 5, 9.
					for (int pass = 0; pass < vector.Size() - 1; pass++)
					{
						for (int pos = vector.Size() - 1; pos > pass; pos--)
						{
							if (this.apdat_.chipModels_[((JInteger)vector.ElementAt(pos - 1)).IntValue()].sort_ > this.apdat_.chipModels_[((JInteger)vector.ElementAt(pos)).IntValue()].sort_)
							{
								object obj = vector.ElementAt(pos);
								vector.SetElementAt(vector.ElementAt(pos - 1), pos);
								vector.SetElementAt(obj, pos - 1);
							}
						}
					}
				}
				// Bit 16 of save ints[6] decides whether category 0 gets one or two marker slots.
				bool twoMarkers = BitUtil.Check(this.apdat_.save_.ints[6], 16);
				this.buildList_ = new int[3][][];
				for (int category = 0; category < categoryModels.Length; category++)
				{
					// Each entry is {owned count from haveChipModels_, model index}. Models start
					// after the reserved slots, which are left null for now.
					int reservedSlots = 0;
					if (category == 0)
					{
						if (twoMarkers)
						{
							reservedSlots = 2;
						}
						else
						{
							reservedSlots = 1;
						}
					}
					this.buildList_[category] = new int[categoryModels[category].Size() + reservedSlots][];
					for (int pos = 0; pos < categoryModels[category].Size(); pos++)
					{
						int modelIndex = ((JInteger)categoryModels[category].ElementAt(pos)).IntValue();
						this.buildList_[category][pos + reservedSlots] = new int[]
						{
							this.apdat_.haveChipModels_[modelIndex],
							modelIndex
						};
					}
				}
				// Markers are interleaved after the first models. With two markers, [null, null,
				// A, B, C] becomes [A, -1, B, -2, C], which needs at least two category-0 models.
				// Otherwise [null, A, B] becomes [A, -1, B].
				if (twoMarkers)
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
					this.buildList_[0][0] = this.buildList_[0][1];
					this.buildList_[0][1] = new int[]
					{
						-1
					};
				}
				this.buildCategory_ = 0;
				// Event 101 runs only the first time, as tracked by CheckAlreadyEvent. The same
				// guard protects events 119 and 244 below.
				if (!this.apdat_.CheckAlreadyEvent(101))
				{
					this.apdat_.ExecEvent(101, null, null);
				}
			}
			else if (this.type_ == SubForm.TYPE_BUILD_INFO)
			{
				// A placed chip supplies its own model. Without one, chipModel_ must already be
				// set, because it is dereferenced just below.
				if (this.mapchip_ != null)
				{
					this.chipModel_ = this.mapchip_.GetModel();
				}
				this.buildFrame_ = this.chipModel_.frame_ * 100;
				this.workerFrame_ = 0;
				Building building = null;
				if (this.mapchip_ != null)
				{
					building = this.mapchip_.GetBuilding();
				}
				// Visitor history is shown only for a placed building whose model has flag 16384.
				// Months run backward from save ints[1] with wraparound, so month 2 visits 2, 1,
				// 0, 11 … 3. Each month with records adds a one-element {month} header row,
				// followed by that month's records.
				if (building != null && this.chipModel_.Check(16384))
				{
					base.SetSoftLabel(AppData.softLabels_[14], AppData.softLabels_[SubForm.configData_[this.type_][1]], null, null);
					this.ary1_ = new Vector();
					int currentMonth = this.apdat_.save_.ints[1];
					for (int monthsBack = 0; monthsBack < 12; monthsBack++)
					{
						int month = (currentMonth - monthsBack + 12) % 12;
						if (building.visitorRecord_[month].Size() != 0)
						{
							this.ary1_.AddElement(new int[]
							{
								month
							});
							for (int recordIndex = 0; recordIndex < building.visitorRecord_[month].Size(); recordIndex++)
							{
								this.ary1_.AddElement(building.visitorRecord_[month].ElementAt(recordIndex));
							}
						}
					}
				}
				// ary2_ and ary3_ begin with an empty page, so a size of 1 means no content page
				// was added.
				this.ary2_ = new Vector();
				this.ary2_.AddElement(new int[0]);
				if (building != null && building.Check(16384) && building.Check(65536))
				{
					Vector pageBonuses = new Vector();
					int pageLength = 0;
					for (int bonusId = 0; bonusId < building.bonusList_.Length; bonusId++)
					{
						if (building.bonusList_[bonusId] > 0)
						{
							data.BonusData bonusData = this.apdat_.bonusData_[bonusId];
							if (bonusData.type_ != 0)
							{
								// Bonuses not of type 0 are packed into pages of at most 7
								// facility lines, with each bonus using aroundFacility_.Length
								// lines. Lengths 3, 3, 2 fill the first page to 6, and the 2
								// starts a new page.
								if (pageLength + bonusData.aroundFacility_.Length > 7)
								{
									this.ary2_.AddElement(this.apdat_.IntegerVectorToIntAry(pageBonuses));
									pageBonuses.RemoveAllElements();
									pageLength = 0;
								}
								pageBonuses.AddElement(new JInteger(bonusId));
								pageLength += bonusData.aroundFacility_.Length;
							}
						}
					}
					// The last partial page is kept. If no page was flushed, a page is added even
					// when empty, so a qualifying building always has one content page.
					if (pageBonuses.Size() > 0 || this.ary2_.Size() == 1)
					{
						this.ary2_.AddElement(this.apdat_.IntegerVectorToIntAry(pageBonuses));
					}
				}
				this.ary3_ = new Vector();
				this.ary3_.AddElement(new int[0]);
				if (building != null && building.Check(16384) && building.Check(65536))
				{
					Vector pageBonuses = new Vector();
					int pageCount = 0;
					for (int bonusId = 0; bonusId < building.bonusList_.Length; bonusId++)
					{
						if (building.bonusList_[bonusId] > 0)
						{
							data.BonusData bonusData = this.apdat_.bonusData_[bonusId];
							if (bonusData.type_ == 0)
							{
								// Type-0 bonuses are paged by count instead, seven per page.
								if (pageCount + 1 > 7)
								{
									this.ary3_.AddElement(this.apdat_.IntegerVectorToIntAry(pageBonuses));
									pageBonuses.RemoveAllElements();
									pageCount = 0;
								}
								pageBonuses.AddElement(new JInteger(bonusId));
								pageCount++;
							}
						}
					}
					if (pageBonuses.Size() > 0 || this.ary3_.Size() == 1)
					{
						this.ary3_.AddElement(this.apdat_.IntegerVectorToIntAry(pageBonuses));
					}
				}
				// Event 244 needs a type-0 bonus page, a model with type_ 0 and a first showing.
				if (this.ary3_.Size() > 1 && this.chipModel_.type_ == 0 && !this.apdat_.CheckAlreadyEvent(244))
				{
					this.apdat_.ExecEvent(244, null, null);
				}
				// The page ids are as follows. 0 is always present. 2 appears only for a finished,
				// placed model 138. 3 and 5 appear for models with flag 16384. 4 appears whenever
				// a map chip exists.
				Vector infoPages = new Vector();
				infoPages.AddElement(new JInteger(0));
				if (this.chipModel_.Check(16384))
				{
					if (this.chipModel_.id_ == 138 && this.mapchip_ != null && !this.mapchip_.IsConstructing())
					{
						infoPages.AddElement(new JInteger(2));
					}
					infoPages.AddElement(new JInteger(3));
					infoPages.AddElement(new JInteger(5));
				}
				if (this.mapchip_ != null)
				{
					infoPages.AddElement(new JInteger(4));
				}
				this.buildInfoPages_ = this.apdat_.IntegerVectorToIntAry(infoPages);
				this.link_ = true;
				// link_ stays true unless the chip is placed, finished, and either flagged 16384
				// or model 66, 116 or 117. For those chips it is set again only when a route is
				// found.
				if (this.mapchip_ != null && (this.chipModel_.Check(16384) || this.chipModel_.id_ == 66 || this.chipModel_.id_ == 116 || this.chipModel_.id_ == 117) && !this.mapchip_.IsConstructing())
				{
					this.link_ = false;
					MapChip mapChip = null;
					MapChip targetChip = this.mapchip_;
					Map map = this.apdat_.maps_[0];
					// The route origin is the first model-110 building found on the map's open
					// deck.
					for (int buildingIndex = 0; buildingIndex < map.modelTable_[110].Size(); buildingIndex++)
					{
						Building originBuilding = (Building)map.modelTable_[110].ElementAt(buildingIndex);
						if (originBuilding.mapchip_.deck_ == map.GetOpenDeck())
						{
							mapChip = originBuilding.mapchip_;
							break;
						}
					}
					// On the origin's deck, the target is replaced by its lowest chip, if one
					// exists, on a DFS route map from the origin. Any neighbour node found for it
					// counts as a link.
					if (this.mapchip_.deck_ == mapChip.deck_)
					{
						Map.RouteNode[][] routeMapDFS = map.GetRouteMapDFS(mapChip.deck_, mapChip.xi_, mapChip.yi_);
						MapChip lowestMapChip = this.apdat_.GetLowestMapChip(map, routeMapDFS, targetChip.deck_, targetChip.xi_, targetChip.yi_);
						if (lowestMapChip != null)
						{
							targetChip = lowestMapChip;
						}
						Map.RouteNode nearNeighborNode = this.apdat_.GetNearNeighborNode(map, routeMapDFS, targetChip.deck_, targetChip.xi_, targetChip.yi_, 0);
						if (nearNeighborNode != null)
						{
							this.link_ = true;
						}
					}
					// If no route was found, any stairway linking origin and target also counts.
					if (!this.link_)
					{
						Vector linkStairways = map.GetLinkStairways(mapChip, targetChip);
						if (linkStairways.Size() > 0)
						{
							this.link_ = true;
						}
					}
				}
			}
			else if (this.type_ == SubForm.TYPE_NEW_BUILD || this.type_ == SubForm.TYPE_DIPLOMATIC_RELATIONS || this.type_ == SubForm.TYPE_NEW_DANCE)
			{
				// These types play event id 2 through the four resource slots, starting at event
				// 0.
				this.resEvents_ = new ResourceManager[4];
				this.eventIds_ = new int[]
				{
					2
				};
				this.SetEvent(0);
			}
			else if (this.type_ == SubForm.TYPE_NEW_CUSTOMER)
			{
				this.resEvents_ = new ResourceManager[4];
				this.eventIds_ = new int[]
				{
					3
				};
				this.SetEvent(0);
			}
			else if (this.type_ == SubForm.TYPE_CUSTOMER)
			{
			}
			else if (this.type_ == SubForm.TYPE_PURCHASE)
			{
				// Only items in category 1 with state_ 1 and a non-zero saleNum_ are listed.
				// list2_ gets one zeroed slot per item, not per listed item.
				this.ary1_ = new Vector();
				for (int itemIndex = 0; itemIndex < this.apdat_.itemData_.Length; itemIndex++)
				{
					data.ItemData itemData = this.apdat_.itemData_[itemIndex];
					if (itemData != null && itemData.CheckCategory(1) && itemData.state_ == 1)
					{
						if (itemData.saleNum_ != 0)
						{
							this.ary1_.AddElement(new JInteger(itemIndex));
						}
					}
				}
				this.list2_ = new int[this.apdat_.itemData_.Length];
				if (!this.apdat_.CheckAlreadyEvent(119))
				{
					this.apdat_.ExecEvent(119, null, null);
				}
			}
			else if (this.type_ == SubForm.TYPE_INVEST_LIST)
			{
				// Three passes order the list by state: all state-4 entries, then state 2, then
				// state 1, each group in index order. Entries in other states are left out.
				for (int investIndex = 0; investIndex < this.apdat_.investData_.Length; investIndex++)
				{
					data.InvestData investData = this.apdat_.investData_[investIndex];
					if (investData.state_ == 4)
					{
						vector.AddElement(new JInteger(investIndex));
					}
				}
				for (int investIndex = 0; investIndex < this.apdat_.investData_.Length; investIndex++)
				{
					data.InvestData investData = this.apdat_.investData_[investIndex];
					if (investData.state_ == 2)
					{
						vector.AddElement(new JInteger(investIndex));
					}
				}
				for (int investIndex = 0; investIndex < this.apdat_.investData_.Length; investIndex++)
				{
					data.InvestData investData = this.apdat_.investData_[investIndex];
					if (investData.state_ == 1)
					{
						vector.AddElement(new JInteger(investIndex));
					}
				}
				this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
				this.list2_ = new int[this.apdat_.investData_.Length];
			}
			else if (this.type_ == SubForm.TYPE_USE_ITEM_EFFECT)
			{
				// effects are this item's rows for the selected facility model, with row[0] as the
				// target and row[1] as the amount. If no row matches, nothing is applied, but
				// charge and quality are still re-measured below.
				Building building = this.mapchip_.GetBuilding();
				int[][] effects = null;
				int facilityIndex = this.item_.SearchFacility(this.chipModel_.id_);
				if (facilityIndex != -1)
				{
					effects = this.item_.relationUseEffect_[facilityIndex];
				}
				Vector affinityChanges = new Vector();
				int attractionGain = 0;
				this.list1_ = new int[2];
				if (effects != null)
				{
					for (int effectIndex = 0; effectIndex < effects.Length; effectIndex++)
					{
						int[] effect = effects[effectIndex];
						int amount = effect[1];
						// Once the item has been used on this model, rows with a non-negative
						// target are skipped. Rows for targets -1 and -2 still apply.
						bool skipped = effect[0] >= 0 && (int)this.chipModel_.itemUseNum_[this.item_.id_] > 0;
						if (!skipped)
						{
							// Without flag 4, each earlier use cuts the amount to 75% with
							// truncation. An amount of 100 after two uses becomes 75, then 56.
							if (!this.item_.Check(4))
							{
								for (int useIndex = 0; useIndex < (int)this.chipModel_.itemUseNum_[this.item_.id_]; useIndex++)
								{
									amount = amount * 75 / 100;
								}
							}
							if (effect[0] == -1)
							{
								// Target -1 amounts are rounded down to a multiple of 10, so 56
								// becomes 50.
								amount = amount / 10 * 10;
							}
							if (effect[0] == -1)
							{
								this.list1_[0] = amount;
							}
							else if (effect[0] == -2)
							{
								this.list1_[1] = amount;
							}
							else
							{
								// Targets below 1000 index affinities. Targets from 1000 to 1999
								// set the attraction gain, and the last such row wins. Targets of
								// 2000 and above have no effect.
								int target = effect[0];
								if (target < 1000)
								{
									// An affinity gain is capped so that the affinity does not
									// pass 50. A gain that keeps the affinity within
									// the same step of 5 is applied at once. One that crosses a
									// step boundary is instead listed for display; for example, 12
									// + 2 is applied, but 13 + 3 is listed.
									amount = AppData.ClampMax(amount, 50 - (int)this.chipModel_.affinities_[target]);
									if (amount != 0)
									{
										int newAffinity = (int)this.chipModel_.affinities_[target] + amount;
										if ((int)this.chipModel_.affinities_[target] / 5 == newAffinity / 5)
										{
											this.chipModel_.affinities_[target] = (sbyte)newAffinity;
										}
										else
										{
											affinityChanges.AddElement(new int[]
											{
												target % 1000,
												amount
											});
										}
									}
								}
								else if (target < 2000)
								{
									attractionGain = amount;
								}
							}
						}
					}
				}
				// A charge gain that passes chargeMax_ counts in full only up to the max, and the
				// excess counts one fifth. With charge 80, max 100 and gain 50, the result is 20 +
				// 30 / 5 = 26.
				if (this.list1_[0] > 0)
				{
					int charge = this.chipModel_.GetCharge();
					int chargeMax_ = this.chipModel_.chargeMax_;
					int chargeGain = this.list1_[0];
					if (charge + chargeGain > chargeMax_)
					{
						int countedGain = AppData.ClampMin(chargeMax_ - charge, 0);
						countedGain += (chargeGain - countedGain) / 5;
						this.list1_[0] = countedGain;
						chargeGain -= countedGain;
					}
				}
				this.list1_[0] = AppData.ClampMax(this.list1_[0], this.chipModel_.GetCharge());
				this.list1_[1] = AppData.ClampMax(this.list1_[1], this.chipModel_.GetQuality());
				// list3_ records initial charge and quality, plus building bonuses, before and
				// after the extras are added. list1_ is then replaced by the measured differences,
				// so the shown gain is what the model reports.
				this.list3_ = new int[4];
				this.list3_[0] = this.chipModel_.GetInitialCharge() + building.GetChargeBonus();
				this.list3_[1] = this.chipModel_.GetInitialQuality() + building.GetQualityBonus();
				// These lines change the model itself, narrowing the gains to sbyte. Running this
				// branch again applies the item again.
				this.chipModel_.extraCharge_ += (sbyte)this.list1_[0];
				this.chipModel_.extraQuality_ += (sbyte)this.list1_[1];
				this.list3_[2] = this.chipModel_.GetInitialCharge() + building.GetChargeBonus();
				this.list3_[3] = this.chipModel_.GetInitialQuality() + building.GetQualityBonus();
				this.list1_[0] = this.list3_[2] - this.list3_[0];
				this.list1_[1] = this.list3_[3] - this.list3_[1];
				// ary1_ holds pairs of a JInteger kind and its rows. Kind 3 carries the deferred
				// {target, amount} affinity changes, and kind 6 carries {0, attraction gain}.
				this.ary1_ = new Vector();
				if (affinityChanges.Size() > 0)
				{
					int[][] affinityRows = new int[affinityChanges.Size()][];
					for (int row = 0; row < affinityRows.Length; row++)
					{
						affinityRows[row] = (int[])affinityChanges.ElementAt(row);
					}
					this.ary1_.AddElement(new JInteger(3));
					this.ary1_.AddElement(affinityRows);
				}
				if (attractionGain > 0)
				{
					this.ary1_.AddElement(new JInteger(6));
					this.ary1_.AddElement(new int[][]
					{
						new int[]
						{
							0,
							attractionGain
						}
					});
				}
				// With flag 16, the per-model use count rises with a cap of 99, and the item's own
				// use count also rises.
				if (this.item_.Check(16))
				{
					this.chipModel_.itemUseNum_[this.item_.id_] = (sbyte)AppData.ClampMax(this.chipModel_.itemUseNum_[this.item_.id_] + 1, 99);
					this.item_.useNum_++;
				}
			}
			else if (this.type_ == SubForm.TYPE_INVEST_INFO)
			{
				// page_ becomes the position of invest_ among state-1 entries, so the form opens
				// on it. If invest_ is not found, page_ keeps its previous value.
				vector = new Vector();
				for (int investIndex = 0; investIndex < this.apdat_.investData_.Length; investIndex++)
				{
					if (this.apdat_.investData_[investIndex].state_ == 1)
					{
						if (this.invest_ == this.apdat_.investData_[investIndex])
						{
							this.page_ = vector.Size();
						}
						vector.AddElement(new JInteger(investIndex));
					}
				}
				this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
			}
			else if (this.type_ == SubForm.TYPE_UPKEEP)
			{
				// This counts the chips of each model on map 0 that have a non-zero upkeep_.
				int[] modelCounts = new int[this.apdat_.chipModels_.Length];
				for (int modelIndex = 0; modelIndex < this.apdat_.chipModels_.Length; modelIndex++)
				{
					if (this.apdat_.chipModels_[modelIndex] != null && this.apdat_.maps_[0].modelTable_[modelIndex].Size() != 0)
					{
						if (this.apdat_.chipModels_[modelIndex].upkeep_ != 0)
						{
							modelCounts[modelIndex] += this.apdat_.maps_[0].modelTable_[modelIndex].Size();
						}
					}
				}
				// value1_ and value2_ are added to without being reset here. Each row is {model,
				// count, count × upkeep}, so three chips at upkeep 40 give {model, 3, 120}. Rows
				// are then sorted by sort_, ascending.
				this.ary1_ = new Vector();
				for (int modelIndex = 0; modelIndex < modelCounts.Length; modelIndex++)
				{
					if (modelCounts[modelIndex] != 0)
					{
						this.value1_ += modelCounts[modelIndex];
						this.value2_ += this.apdat_.chipModels_[modelIndex].upkeep_ * modelCounts[modelIndex];
						this.ary1_.AddElement(new int[]
						{
							modelIndex,
							modelCounts[modelIndex],
							this.apdat_.chipModels_[modelIndex].upkeep_ * modelCounts[modelIndex]
						});
					}
				}
				for (int pass = 0; pass < this.ary1_.Size() - 1; pass++)
				{
					for (int pos = this.ary1_.Size() - 1; pos > pass; pos--)
					{
						int[] earlierRow = (int[])this.ary1_.ElementAt(pos - 1);
						int[] laterRow = (int[])this.ary1_.ElementAt(pos);
						if (this.apdat_.chipModels_[earlierRow[0]].sort_ > this.apdat_.chipModels_[laterRow[0]].sort_)
						{
							this.ary1_.SetElementAt(laterRow, pos - 1);
							this.ary1_.SetElementAt(earlierRow, pos);
						}
					}
				}
			}
			else
			{
				if (this.type_ == SubForm.TYPE_FACILITY_GROUP_LIST)
				{
					vector = new Vector();
					for (int modelIndex = 0; modelIndex < this.apdat_.chipModels_.Length; modelIndex++)
					{
						data.ChipModel chipModel = this.apdat_.chipModels_[modelIndex];
						if (chipModel != null && chipModel.Check(16384) && chipModel.Check(65536))
						{
							if (this.apdat_.maps_[0].modelTable_[modelIndex].Size() > 0)
							{
								vector.AddElement(new JInteger(modelIndex));
							}
						}
					}
					// A leading -1 entry is added only when some model qualifies.
					if (vector.Size() > 0)
					{
						vector.InsertElementAt(new JInteger(-1), 0);
					}
					this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
					// The sort starts at pass 1, so the leading -1 is never compared or indexed
					// into chipModels_. An empty list skips the sort.
					for (int pass = 1; pass < this.list1_.Length - 1; pass++)
					{
						for (int pos = this.list1_.Length - 1; pos > pass; pos--)
						{
							int earlierSort = this.apdat_.chipModels_[this.list1_[pos - 1]].sort_;
							int laterSort = this.apdat_.chipModels_[this.list1_[pos]].sort_;
							if (earlierSort > laterSort)
							{
								int temp = this.list1_[pos];
								this.list1_[pos] = this.list1_[pos - 1];
								this.list1_[pos - 1] = temp;
							}
						}
					}
				}
				else if (this.type_ == SubForm.TYPE_FACILITY_LIST)
				{
					this.ary1_ = new Vector();
					// Without chipModel_, every building with flags 16384 and 65536 is listed.
					// With a chipModel_, every placed chip of that model is listed, cast to
					// Building. Both lists are sorted by attraction_, descending.
					if (this.chipModel_ == null)
					{
						for (int buildingIndex = 0; buildingIndex < this.apdat_.maps_[0].buildings_.Size(); buildingIndex++)
						{
							Building building = (Building)this.apdat_.maps_[0].buildings_.ElementAt(buildingIndex);
							if (building.Check(16384) && building.Check(65536))
							{
								this.ary1_.AddElement(building);
							}
						}
					}
					else
					{
						for (int buildingIndex = 0; buildingIndex < this.apdat_.maps_[0].modelTable_[this.chipModel_.id_].Size(); buildingIndex++)
						{
							this.ary1_.AddElement(this.apdat_.maps_[0].modelTable_[this.chipModel_.id_].ElementAt(buildingIndex));
						}
					}
					for (int pass = 0; pass < this.ary1_.Size() - 1; pass++)
					{
						for (int pos = this.ary1_.Size() - 1; pos > pass; pos--)
						{
							Building earlierBuilding = (Building)this.ary1_.ElementAt(pos - 1);
							Building laterBuilding = (Building)this.ary1_.ElementAt(pos);
							if (earlierBuilding.attraction_ < laterBuilding.attraction_)
							{
								object entry = this.ary1_.ElementAt(pos);
								this.ary1_.SetElementAt(this.ary1_.ElementAt(pos - 1), pos);
								this.ary1_.SetElementAt(entry, pos - 1);
							}
						}
					}
				}
				else if (this.type_ == SubForm.TYPE_LODGING_GROUP_LIST)
				{
					game.Human[] lodgingCustomers = this.apdat_.GetLodgingCustomers();
					int[] guestCounts = new int[this.apdat_.characters_.Length];
					// guestCounts tallies lodging customers per character index, and characters
					// with at least one guest are listed.
					for (int customerIndex = 0; customerIndex < lodgingCustomers.Length; customerIndex++)
					{
						guestCounts[lodgingCustomers[customerIndex].characterIndex_]++;
					}
					vector = new Vector();
					for (int characterIndex = 0; characterIndex < guestCounts.Length; characterIndex++)
					{
						if (guestCounts[characterIndex] > 0)
						{
							vector.AddElement(new JInteger(characterIndex));
						}
					}
					this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
					// The swap rules order the list in three ways. Characters without flag 16 go
					// first. Among flag-16 characters, those without flag 4096 come before those
					// with it. Flag-4096 characters are ordered by gender_, ascending.
					for (int pass = 0; pass < this.list1_.Length - 1; pass++)
					{
						for (int pos = this.list1_.Length - 1; pos > pass; pos--)
						{
							data.Character earlierCharacter = this.apdat_.characters_[this.list1_[pos - 1]];
							data.Character laterCharacter = this.apdat_.characters_[this.list1_[pos]];
							bool outOfOrder = false;
							if (earlierCharacter.Check(16) && !laterCharacter.Check(16))
							{
								outOfOrder = true;
							}
							if (earlierCharacter.Check(16) && laterCharacter.Check(16))
							{
								if (earlierCharacter.Check(4096) && !laterCharacter.Check(4096))
								{
									outOfOrder = true;
								}
								if (earlierCharacter.Check(4096) && laterCharacter.Check(4096) && earlierCharacter.gender_ > laterCharacter.gender_)
								{
									outOfOrder = true;
								}
							}
							if (outOfOrder)
							{
								int temp = this.list1_[pos];
								this.list1_[pos] = this.list1_[pos - 1];
								this.list1_[pos - 1] = temp;
							}
						}
					}
					// list2_ is built after sorting, so each guest count stays aligned with its
					// row in list1_.
					this.list2_ = new int[this.list1_.Length];
					for (int row = 0; row < this.list1_.Length; row++)
					{
						this.list2_[row] = guestCounts[this.list1_[row]];
					}
				}
				else if (this.type_ == SubForm.TYPE_LODGING_LIST)
				{
					game.Human[] lodgingCustomers = this.apdat_.GetLodgingCustomers();
					this.ary1_ = new Vector();
					for (int customerIndex = 0; customerIndex < lodgingCustomers.Length; customerIndex++)
					{
						// chara_ must be set, since customers are matched against its id_.
						if (lodgingCustomers[customerIndex].characterIndex_ == this.chara_.id_)
						{
							this.ary1_.AddElement(lodgingCustomers[customerIndex]);
						}
					}
				}
				else if (this.type_ == SubForm.TYPE_MOOD_TOP10)
				{
					// This gathers the indexes into buildings_ of buildings whose model has flags
					// 65536 and 16384. They are sorted by attraction_, descending, and cut to the
					// first 10.
					vector = new Vector();
					for (int buildingIndex = 0; buildingIndex < this.apdat_.maps_[0].buildings_.Size(); buildingIndex++)
					{
						Building building = (Building)this.apdat_.maps_[0].buildings_.ElementAt(buildingIndex);
						data.ChipModel chipModel = building.model_;
						if (chipModel.Check(65536))
						{
							if (chipModel.Check(16384))
							{
								vector.AddElement(new JInteger(buildingIndex));
							}
						}
					}
					int[] buildingIndices = this.apdat_.IntegerVectorToIntAry(vector);
					for (int pass = 0; pass < buildingIndices.Length - 1; pass++)
					{
						for (int pos = buildingIndices.Length - 1; pos > pass; pos--)
						{
							Building earlierBuilding = (Building)this.apdat_.maps_[0].buildings_.ElementAt(buildingIndices[pos - 1]);
							Building laterBuilding = (Building)this.apdat_.maps_[0].buildings_.ElementAt(buildingIndices[pos]);
							if (earlierBuilding.attraction_ < laterBuilding.attraction_)
							{
								int temp = buildingIndices[pos];
								buildingIndices[pos] = buildingIndices[pos - 1];
								buildingIndices[pos - 1] = temp;
							}
						}
					}
					this.list1_ = new int[AppData.ClampMax(buildingIndices.Length, 10)];
					for (int rank = 0; rank < this.list1_.Length; rank++)
					{
						this.list1_[rank] = buildingIndices[rank];
					}
				}
				else if (this.type_ == SubForm.TYPE_DICTIONARY)
				{
					// list1_ is built only when null, so a list assigned before Init is kept. The
					// same applies to the other dictionary and country branches.
					if (this.list1_ == null)
					{
						for (int bonusIndex = 0; bonusIndex < this.apdat_.bonusData_.Length; bonusIndex++)
						{
							if (this.apdat_.bonusData_[bonusIndex].state_ == 1 && this.apdat_.bonusData_[bonusIndex].type_ == 1)
							{
								vector.AddElement(new JInteger(bonusIndex));
							}
						}
						this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
					}
					this.list2_ = new int[this.apdat_.bonusData_.Length];
					this.value2_ = this.value1_;
					// frame_ starts at 30 frames per step of value1_, so a value1_ of 3 gives 90.
					this.frame_ = this.value1_ * 30;
				}
				else if (this.type_ == SubForm.TYPE_THEATER_DICTIONARY)
				{
					if (this.list1_ == null)
					{
						for (int itemIndex = 0; itemIndex < this.apdat_.itemData_.Length; itemIndex++)
						{
							if (this.apdat_.itemData_[itemIndex] != null && this.apdat_.itemData_[itemIndex].category_ == 8)
							{
								data.ItemData itemData = this.apdat_.itemData_[itemIndex];
								// Category-8 items whose data_[0][0] is 6 are listed only when
								// state_ is 1. Other category-8 items are always listed.
								if (itemData.data_[0][0] != 6 || itemData.state_ == 1)
								{
									vector.AddElement(new JInteger(itemIndex));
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
					// The menu starts at the left edge, with y_ at the game height.
					this.x_ = 0;
					this.y_ = this.view_.GetGameHeight();
					this.list2_ = new int[5];
				}
				else if (this.type_ == SubForm.TYPE_COUNTRY_LIST || this.type_ == SubForm.TYPE_INDUSTRY_SELECT || this.type_ == SubForm.TYPE_CRUISE_COUNTRY_SELECT)
				{
					if (this.list1_ == null)
					{
						for (int countryIndex = 0; countryIndex < this.apdat_.countryData_.Length; countryIndex++)
						{
							data.CountryData countryData = this.apdat_.countryData_[countryIndex];
							if (countryData.state_ == 2)
							{
								vector.AddElement(new JInteger(countryIndex));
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
							// Countries with a positive bins[3] entry in system save are listed,
							// and each is reset through NewGame as it is added.
							for (int countryIndex = 0; countryIndex < this.apdat_.sysSave_.bins[3].Length; countryIndex++)
							{
								if ((int)this.apdat_.sysSave_.bins[3][countryIndex] > 0)
								{
									data.CountryData countryData = this.apdat_.countryData_[countryIndex];
									countryData.NewGame();
									vector.AddElement(new JInteger(countryIndex));
								}
							}
						}
						else
						{
							for (int countryIndex = 0; countryIndex < this.apdat_.countryData_.Length; countryIndex++)
							{
								data.CountryData countryData = this.apdat_.countryData_[countryIndex];
								if (countryData.state_ == 2)
								{
									// page_ is set to the row of the country whose index is stored
									// in save ints[42].
									if (this.apdat_.save_.ints[42] == countryIndex)
									{
										this.page_ = vector.Size();
									}
									vector.AddElement(new JInteger(countryIndex));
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
						for (int characterIndex = 0; characterIndex < this.apdat_.characters_.Length; characterIndex++)
						{
							data.Character character = this.apdat_.characters_[characterIndex];
							// A character is listed only when it has flag 1 and state_ 2.
							if (character.Check(1) && character.state_ == 2)
							{
								vector.AddElement(new JInteger(characterIndex));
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
					// For invest 0 the amount is min(4000, (financeMax_ - finance_) / 3), scaled
					// by the growth rate, scaled by (90 + Random(20)) / 100, and floored to
					// hundreds. With a gap of 6000, a rate of 150 and a random 0, the steps give
					// 2000, 3000, 2700 and 2700.
					data.CountryData industryCountry = this.apdat_.GetIndustryCountry(this.invest_);
					if (this.invest_.id_ == 0)
					{
						this.value1_ = AppData.ClampMax(4000, (industryCountry.financeMax_ - industryCountry.finance_) / 3);
						this.value1_ = this.value1_ * industryCountry.financeGrowthRate_ / 100;
						this.value1_ = this.value1_ * (90 + AppData.Random(20)) / 100;
						this.value1_ = this.value1_ / 100 * 100;
					}
					else
					{
						// Other investments use min(10, half the resort gap), scaled the same way
						// without rounding.
						this.value1_ = AppData.ClampMax(10, (industryCountry.resortMax_ - industryCountry.resort_) / 2);
						this.value1_ = this.value1_ * industryCountry.resortGrowthRate_ / 100;
						this.value1_ = this.value1_ * (90 + AppData.Random(20)) / 100;
					}
					this.value3_ = 36;
					// value3_ is 36, or 29 with one chance in six when save ints[59] or ints[60]
					// is positive.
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
					// Humans in list 1 of every map are collected when they carry an excursion
					// result.
					for (int mapIndex = 0; mapIndex < this.apdat_.maps_.Length; mapIndex++)
					{
						for (int humanIndex = 0; humanIndex < this.apdat_.maps_[mapIndex].humans_[1].Size(); humanIndex++)
						{
							game.Human human = (game.Human)this.apdat_.maps_[mapIndex].humans_[1].ElementAt(humanIndex);
							if (human.excursionResult_ != null)
							{
								this.ary1_.AddElement(human);
							}
						}
					}
					this.list1_ = new int[this.ary1_.Size()];
					for (int row = 0; row < this.list1_.Length; row++)
					{
						// Rows are laid out 50 units apart, starting at 218.
						this.list1_[row] = 218 + row * 50;
					}
					this.ary2_ = new Vector();
					// y_ is shifted up by 12 on each Init of this type.
					this.y_ -= 12;
					this.list3_ = new int[10];
					this.ary3_ = new Vector();
				}
				else if (this.type_ == SubForm.TYPE_START_COUNTRY_SELECT)
				{
					vector = new Vector();
					for (int countryIndex = 0; countryIndex < this.apdat_.countryData_.Length; countryIndex++)
					{
						vector.AddElement(new JInteger(countryIndex));
					}
					this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
				}
				else if (this.type_ == SubForm.TYPE_GUIDEBOOK)
				{
					// The five slots start at -1 in list1_ and -10 in list2_.
					this.list1_ = new int[5];
					this.list2_ = new int[5];
					for (int slot = 0; slot < this.list1_.Length; slot++)
					{
						this.list1_[slot] = -1;
						this.list2_[slot] = -10;
					}
					// Page 2 has one rank page: list3_[0] is the page shown, list3_[1] the page count.
					this.list3_ = new int[] { 0, 1 };
					int section = this.apdat_.examSection_;
					// A section with a positive score gains sectionCount_ × 20, clamped to its
					// max. A score of 60 with a count of 2 and a max of 100 becomes 100. The log
					// entry gets the same bonus only if it matched before the change, and running
					// Init again adds the bonus again.
					if (this.apdat_.examScore_[section] > 0)
					{
						int bonus = this.apdat_.sectionCount_[section] * 20;
						if (this.apdat_.examScore_[section] == this.apdat_.examLog_[1].score_)
						{
							this.apdat_.examLog_[1].score_ = AppData.Clamp(this.apdat_.examLog_[1].score_ + bonus, 0, this.apdat_.examMaxScore_[section]);
						}
						this.apdat_.examScore_[section] = AppData.Clamp(this.apdat_.examScore_[section] + bonus, 0, this.apdat_.examMaxScore_[this.apdat_.examSection_]);
					}
					this.value1_ = 0;
					this.value2_ = 0;
					for (int sectionIndex = 0; sectionIndex < this.apdat_.examScore_.Length; sectionIndex++)
					{
						this.value1_ += this.apdat_.examScore_[sectionIndex];
						this.value2_ += this.apdat_.examMaxScore_[sectionIndex];
					}
					this.value3_ = 0;
					// value3_ becomes the first rank whose third threshold is at least the total.
					// If no rank qualifies, it stays 0.
					for (int rank = 0; rank < AppData.EXAM_RANK_PARAM.Length; rank++)
					{
						if (this.value1_ <= AppData.EXAM_RANK_PARAM[rank][2])
						{
							this.value3_ = rank;
							break;
						}
					}
					this.select_ = 0;
				}
				else if (this.type_ == SubForm.TYPE_DISPATCH_SELECT)
				{
					this.resEvents_ = new ResourceManager[1];
					// One resource set is built from the img2.inf and seb2.inf names and loaded
					// from record store 1, record 3.
					this.resEvents_[0] = new ResourceManager("img" + 2 + ".inf", "seb" + 2 + ".inf", null, null, null, null, null);
					this.resEvents_[0].Load(RecordStore.ReadRecord(1, 3), 3);
					vector = new Vector();
					for (int characterIndex = 0; characterIndex < this.apdat_.characters_.Length; characterIndex++)
					{
						// Characters with flag 256 are offered for dispatch.
						if (this.apdat_.characters_[characterIndex].Check(256))
						{
							vector.AddElement(new JInteger(characterIndex));
						}
					}
					this.list1_ = this.apdat_.IntegerVectorToIntAry(vector);
				}
				else if (this.type_ == SubForm.TYPE_CRUISE_PLAN_CHANGE)
				{
					// Opening the change form clears save ints[48].
					this.apdat_.save_.ints[48] = 0;
				}
			}
			return true;
		}
	}
}

/*
 * Holds the state of one building placed on a map grid and runs its life cycle: a construction
 * countdown, completion in BuildEnd, per-tick animation and activity tasks in Update, and removal
 * in DestructEnd, which ends by calling Dispose. The building is anchored at its bottom-right chip
 * mapchip_ and spans mapchips_ from the top-left, and most methods reach shared game state through
 * the static AppData instance cached on first use. Scores derived from the surroundings form a
 * chain: UpdateBonus fills bonusList_, UpdateAttraction and UpdateAffinity then read it, and the
 * charge and quality getters build on attraction_. Link and stairway tables are computed lazily
 * and cached until invalidLinkInfo_ is set. Serialize and Deserialize must match field for field,
 * and DeserializeFinal resolves resident references after all humans are loaded.
 */
using java.io ;
using java.lang ;
using java.util ;

using main ;
using data ;
using form ;
using bririlin.unity.ui ;
using bririlin.unity.util ;
using bririlin.unity.graph ;

namespace game {
	public class Building {
		/// <summary>
		/// Cached by the first Init or static GetAroundRect call and shared by every instance;
		/// chipModels_ is copied from it at the same moment.
		/// </summary>
		static AppData apdat_ ;
		static ChipModel[] chipModels_ ;

		/// <summary>
		/// Owning map; null if Init received no map and again after Dispose, and most methods
		/// assume it is set.
		/// </summary>
		public Map map_ ;
		public string name_ ;
		public ChipModel model_ ;
		/// <summary>
		/// Current animation frame of the model; change it through SetFrame so that a visible
		/// change can refresh the offscreen image.
		/// </summary>
		public int frame_ ;
		/// <summary>
		/// Construction countdown: Update lowers buildWait_ by one per tick and runs BuildEnd when
		/// it reaches 0, while buildMaxWait_ keeps the starting value used by GetBuildFrame.
		/// IsConstructing is simply buildWait_ &gt; 0.
		/// </summary>
		public int buildWait_,
							 buildMaxWait_ ;
		/// <summary>
		/// Anchor chip, the bottom-right chip of the footprint; BuildEnd walks left and up from it
		/// by the model size.
		/// </summary>
		public MapChip mapchip_ ;
		/// <summary>
		/// Footprint chips indexed [row][column] from the top-left; Init stores only the anchor,
		/// and Deserialize fills in the full model size.
		/// </summary>
		public MapChip[][] mapchips_ ;
		/// <summary>
		/// Allocated by SetModelId only for model 143 or type 0 models and null otherwise, in which
		/// case Serialize writes a resident count of 0.
		/// </summary>
		public Vector humans_ ;
		/// <summary>
		/// Twelve per-month lists of int[VRECORD_END] records, created only for models with flag
		/// 16384; the month index comes from save_.ints[1].
		/// </summary>
		public Vector [] visitorRecord_ ;
		/// <summary>
		/// Visitor id and month of the last record written; AddVisitorRecord merges into that
		/// record, instead of adding a new one, while the same visitor comes back.
		/// </summary>
		public int lastVisitorId_, lastVisitorMonth_;
		public bool isNameChange_;
		/// <summary>
		/// Largest money and satisfaction values ever passed to AddVisitorRecord.
		/// </summary>
		public int highestQuality_, highestCharge_ ;
		/// <summary>
		/// Index into apdat_.investData_, or -1; Update clears it once that entry's state_ becomes
		/// 0, 1 or 3.
		/// </summary>
		public int inviteInvestId_ ;
		public bool reserve_;
		/// <summary>
		/// Result of the last UpdateAttraction; GetAttractCharge and GetAttractQuality read it, so
		/// they reflect the surroundings only as of that run.
		/// </summary>
		public int attraction_ ;
		public int extraCharge_ ;
		public int extraQuality_ ;
		public int extraAttraction_ ;
		/// <summary>
		/// Visitor money for the current month, added by AddVisitorRecord; both values are saved
		/// only for models with flag 16384.
		/// </summary>
		public int lastMonthProfit_, thisMonthProfit_ ;
		public bool tmp_, tmp2_ ;
		/// <summary>
		/// Set when the building has been queued on map_.invalidBuildings_, so that it is not
		/// queued twice; UpdateAroundInfluence clears it.
		/// </summary>
		public bool invalidAroundInfluence_ ;
		/// <summary>
		/// int.MaxValue means no check-in animation is running; Update advances any smaller value
		/// until it reaches the frame count of resGame_ animation 40.
		/// </summary>
		public int checkInFrame_ ;
		/// <summary>
		/// One entry per bonusData_ row, 1 when that bonus applies here and 0 otherwise; null for
		/// models without flag 16384, which makes UpdateBonus return at once.
		/// </summary>
		public sbyte[] bonusList_ ;

		/// <summary>
		/// -1 when no location bonus scores, otherwise RANK_C to RANK_A as computed in UpdateBonus.
		/// </summary>
		public int locationRank_ ;

		/// <summary>
		/// GANGWAYTYPE_DOWN or GANGWAYTYPE_UP, -1 by default; saved only for type 4 models.
		/// </summary>
		public int gangwayType_ ;

		/// <summary>
		/// Range passed to the around scans for attraction and bonuses; for a 1x1 model
		/// GetAroundRect then yields a 5x5 square around the chip.
		/// </summary>
		public const int AROUND_RANGE = 2 ;
		/// <summary>
		/// Slot indices inside one visitor record array.
		/// </summary>
		public const int VRECORD_CHARA = 0,
										 VRECORD_MONEY = 1,
										 VRECORD_SATISFACTION = 2,
										 VRECORD_END = 3 ;

		public const int RANK_C = 0,
										 RANK_B = 1,
										 RANK_A = 2 ;

		public const int GANGWAYTYPE_DOWN = 0,
										 GANGWAYTYPE_UP = 1 ;

		/// <summary>
		/// Shared result buffers: GetAroundRect and GetNodePosition return these same arrays, so a
		/// caller must read or copy the values before the next call overwrites them.
		/// </summary>
		private static int[] getAroundRect_tmp = new int[4] ;
		private static int[] getNodePosition_tmp = new int [2];

		/// <summary>
		/// Sized to the chip model count on first use and reused across calls; GetAroundChips
		/// returns its buffer directly, under the same overwrite rule.
		/// </summary>
		private static int[] updateCombinations_tmp ;
		private static int[] getAroundChips_tmp ;
		/// <summary>
		/// 100x100 visited flags indexed [y][x], reset over the deck's extent at the start of each
		/// GetAroundChips call.
		/// </summary>
		private static bool[][] getAroundChips_check ;

		/// <summary>
		/// 5x5 pattern laid over the deck above a stairway, starting one chip left of and one chip
		/// above its top-left chip (the OFSX and OFSY values). Null cells are left alone; every
		/// other cell is {model to build, build argument}, and a model of 0 means BuildEnd only
		/// clears the cell.
		/// </summary>
		public static readonly int[][][] STAIRWAY_STAIRWELL = 
			new int[][][]{
				new int[][]{ null, new int[]{ 0 , 0 }, new int[]{ 0 , 0 }, new int[]{ 0 , 0 }, null },
				new int[][]{ new int[]{ 1 , 0 }, new int[]{ 0 , 0 }, new int[]{ 0 , 0 }, new int[]{ 0 , 0 }, new int[]{ 1 , 1 } },
				new int[][]{ new int[]{ 6 , 2 }, new int[]{ 0 , 0 }, new int[]{ 0 , 0 }, new int[]{ 0 , 0 }, new int[]{ 6 , 3 } },
				new int[][]{ null, new int[]{ 0 , 0 }, new int[]{ 0 , 0 }, new int[]{ 0 , 0 }, null },
				new int[][]{ null, new int[]{ 0 , 0 }, new int[]{ 0 , 0 }, new int[]{ 0 , 0 }, null } } ;

		public const int FUKIDASHI_HEIGHT = 30 ;

		public const int BAR_ARG_FOOD = 0 ;
		public const int BAR_ARG_FULL = 1 ;
		public const int BAR_ARG_ERASE = 2 ;
		public const int BAR_ARG_END = 3 ;

		public const int RESTRUNT_ARG_FOOD = 0 ;
		public const int RESTRUNT_ARG_FULL = 1 ;
		public const int RESTRUNT_ARG_ERASE = 2 ;
		public const int RESTRUNT_ARG_END = 3 ;

		public const int GOLF_ARG_Y = 0 ;
		public const int GOLF_ARG_Z = 1 ;
		public const int GOLF_ARG_VY = 2 ;
		public const int GOLF_ARG_VZ = 3 ;
		public const int GOLF_ARG_END = 4 ;

		public const int TENNIS_ARG_X = 0 ;
		public const int TENNIS_ARG_Y = 1 ;
		public const int TENNIS_ARG_Z = 2 ;
		public const int TENNIS_ARG_VX = 3 ;
		public const int TENNIS_ARG_VY = 4 ;
		public const int TENNIS_ARG_VZ = 5 ;
		public const int TENNIS_ARG_BASE = 6 ;
		public const int TENNIS_ARG_END = 7 ;

		public const int CIGA_ARG_ITEM = 0 ;
		public const int CIGA_ARG_FULL = 1 ;
		public const int CIGA_ARG_ERASE = 2 ;
		public const int CIGA_ARG_END = 3 ;

		public const int POKER_ARG_ITEM = 0 ;
		public const int POKER_ARG_FULL = 1 ;
		public const int POKER_ARG_ERASE = 2 ;
		public const int POKER_ARG_END = 3 ;

		public const int ROULETTE_ARG_ITEM = 0 ;
		public const int ROULETTE_ARG_FULL = 1 ;
		public const int ROULETTE_ARG_ERASE = 2 ;
		public const int ROULETTE_ARG_END = 3 ;

		/// <summary>
		/// Layout of each int[] in task_: elapsed ticks, end tick and node index, followed from
		/// index 3 by values specific to the model.
		/// </summary>
		public const int TASK_TIME = 0 ;
		public const int TASK_ENDTIME = 1 ;
		public const int TASK_NODE = 2 ;

		public const int BAR_TASK_FOOD = 3 ;

		public const int RESTRUNT_TASK_FOOD = 3 ;

		public const int CIGA_TASK_ITEM = 3 ;

		public const int ROULETTE_TASK_ROT = 3 ;
		public const int ROULETTE_TASK_FRAME = 4 ;

		public const int STAIRWAY_STAIRWELL_OFSX = -1 ;
		public const int STAIRWAY_STAIRWELL_OFSY = -1 ;

		/// <summary>
		/// Column indices of each row returned by GetAroundBuildings.
		/// </summary>
		public const int AROUND_BUILDING = 0 ;
		public const int AROUND_DISTANCE = 1 ;
		public const int AROUND_END = 2 ;

		/// <summary>
		/// Linked buildings and their route distances in arrays indexed by model id, plus a flat
		/// stairway list; UpdateLinkInfo fills them and the Get accessors below return them.
		/// </summary>
		private int [][] linkBuildingsDist_ ;
		private Building[][] linkBuildings_ ;
		private int[] linkStairwaysDist_ ;
		private Building[] linkStairways_ ;

		/// <summary>
		/// While true, the next link getter recomputes the tables, unless the building is still
		/// under construction; Init starts it as true.
		/// </summary>
		public bool invalidLinkInfo_ ;

		/// <summary>
		/// Two independent bubble channels, each with an id (-1 for none), an elapsed time and a
		/// limit; SetFukidashi picks the channel by its draw argument, and Update advances only the
		/// first channel.
		/// </summary>
		public int fukidashiTime_ ;
		public int fukidashiTimeMax_ ;
		public int fukidashiNo_ ;
		public int drawFukidashiTime_ ;
		public int drawFukidashiTimeMax_ ;
		public int drawFukidashiNo_ ;

		/// <summary>
		/// Per-node state arrays, one for each entry of model.nodes_ once BuildEnd has run; an
		/// empty array means the node holds no state, and slot meanings depend on the model, as the
		/// *_ARG_ constants show.
		/// </summary>
		public int[][] nodeArgs_ ;
		/// <summary>
		/// Queue of int[] tasks in TASK_ layout, created by the first AddTask; Update works on the
		/// head each tick, except for model 31, which steps every entry.
		/// </summary>
		public Vector task_ ;

		/// <summary>
		/// One value per affinityData_ row, rebuilt by UpdateAffinity; the last slot is left out of
		/// the sums that decide the rise or fall bubble.
		/// </summary>
		public short [] affinities_ ;

		/// <summary>
		/// Percent ratios indexed by affinity rank; GetAffinityBonus clamps any rank above 14 to
		/// the last entry, 136.
		/// </summary>
		private static readonly int [] AFFINITY_BONUS_RATIO = 
			new int[]{ 0, 50, 100, 103,	106, 109, 112, 115, 118, 121, 124, 127, 130, 133, 136} ;

		/// <summary>
		/// Index into itemData_ of the item set on this building, or -1; its stock is returned by
		/// DestructEnd, and its values add to charge, quality and attraction.
		/// </summary>
		public int specialSetting_ ;

		/// <summary>
		/// A building made from a map alone is placed on deck 0 at chip (0, 0).
		/// </summary>
		public Building( Map map ) {
			Init( map, 0, 0, 0 ) ;
		}

		public Building( Map map, int deck, int xi, int yi ) {
			Init( map, deck, xi, yi );
		}

		/// <summary>
		/// Caches the shared AppData on first use; with a null map it stops there, leaving map_,
		/// the chips and every default below unset.
		/// </summary>
		void Init( Map map, int deck, int xi, int yi ) {
			if( apdat_ == null ) {
				apdat_ = AppData.GetInstance() ;
				chipModels_ = apdat_.chipModels_ ;
			}

			if( map == null ) {
				return ;
			}

			map_ = map ;
			// Starts as a one-chip footprint; Deserialize replaces it with the full model size.
			mapchip_ = map_.deck_[deck].mapchips_[yi][xi] ;

			//マップチップ
			mapchips_ = new MapChip[][]{ new MapChip[]{ mapchip_ } } ;

			//建物の名前
			name_ = "" ;

			//最後に訪れたお客様のキャラID
			lastVisitorId_ = -1 ;
			lastVisitorMonth_ = 0 ;

			//客室チェックインタイム
			checkInFrame_ = int.MaxValue ;

			inviteInvestId_ = -1 ;

			locationRank_ = -1 ;

			extraCharge_ = 0 ;
			extraQuality_ = 0 ;
			extraAttraction_ = 0 ;

			gangwayType_ = -1 ;

			specialSetting_ = -1 ;

			invalidLinkInfo_ = true ;

			// Empty until BuildEnd sizes it to the model's node count; until then the Update
			// branches that check its length treat every node as having no state.
			nodeArgs_ = new int[ 0 ][] ;
		}

		/// <summary>
		/// Maps construction progress to frame 0, 1 or 2 in steps of 34 percent. Example with
		/// buildMaxWait_ 100: buildWait_ 80 gives 20*100/100/34 = 0, 50 gives 1, 30 gives 70/34 =
		/// 2, and the cap holds the result at 2.
		/// </summary>
		public int GetBuildFrame() {
			int frame = ( buildMaxWait_ - buildWait_ ) * 100 / buildMaxWait_ / 34 ;
			if( frame > 2 ) {
				frame = 2 ;
			}
			return frame ;
		}

		/// <summary>
		/// Runs one tick of the building in this order: construction countdown, bubble timeout,
		/// check-in animation, invitation expiry, frame animation, the task queue, and the per-node
		/// countdown for models 77, 16, 59 and 56. It returns true only on the tick that completes
		/// construction. Changes that alter what is drawn call map_.UpdateBuildingList or reset the
		/// offscreen image.
		/// </summary>
		public bool Update() {
			bool change = false ;
			if( buildWait_ > 0 ) {
				// The frame is sampled before the decrement so that the offscreen image is
				// refreshed only when the countdown crosses a 34 percent step, not on every tick.
				int frame = GetBuildFrame() ;

				buildWait_ -- ;

				if( buildWait_ == 0 ) {
					//建築完了
					BuildEnd() ;

					change = true ;

					//建設完了メッセージの表示
					if( !Check( 262144 ) ) {
						SetFukidashi( 1 , 20 , true ) ;
					}
				} else if( frame != GetBuildFrame() ) {
					//一定の瞬間でリフレッシュする
					apdat_.frmGame_.ResetOffscreen() ;
				}

				map_.UpdateBuildingList( this ) ;
			}

			if( fukidashiNo_ != -1 ) {
				// Post-increment comparison: with fukidashiTimeMax_ 20, the bubble is cleared on
				// the 21st tick after SetFukidashi reset the time to 0.
				if( fukidashiTime_ ++ >= fukidashiTimeMax_ ) {
					fukidashiNo_ = -1 ;
					map_.UpdateBuildingList( this ) ;
				}
			}

			if( model_.type_ == 0
			&&  checkInFrame_ < int.MaxValue ) {
				checkInFrame_ ++ ;

				//チェックイン中
				if( checkInFrame_ >= apdat_.resGame_.seb[ 40 ].GetMaxFrame() ) {
					//チェックイン終了
					checkInFrame_ = int.MaxValue ;

					map_.UpdateBuildingList( this ) ;
				}
			}

			// The invitation is dropped once the linked investment reaches state 0, 1 or 3; any
			// other state keeps it.
			if( inviteInvestId_ != -1 ) {
				InvestData data = apdat_.investData_[ inviteInvestId_ ] ;
				if( data.state_ == 3
				||  data.state_ == 1
				||  data.state_ == 0 ) {
					inviteInvestId_ = -1 ;

					map_.UpdateBuildingList( this ) ;
				}
			}

			// Models with flag 16777216 step through their chip animation once every 8 loop ticks
			// while outdoors and stay on frame 0 indoors. Example: loopCounter_ 50 with a 4-frame
			// animation gives 50/8 = 6 and 6 % 4 = frame 2.
			if( ( model_.flag_ & 16777216 ) != 0 ) {
				int frame = 0 ;
				if( mapchip_.CheckOutdoor() ) {
					frame = ( apdat_.frmGame_.loopCounter_ / 8 )
									% apdat_.resChip_.seb[ model_.seb_ % 100 ].GetMaxFrame() ;
				}

				if( frame_ != frame ) {
					SetFrame( frame ) ;
				}
			}

			// Model 45 cycles the same way wherever it stands.
			if( model_.id_ == 45 ) {
				//スポットライト
				int frame = ( apdat_.frmGame_.loopCounter_ / 8 )
									 % apdat_.resChip_.seb[ model_.seb_ % 100 ].GetMaxFrame() ;

				if( frame_ != frame ) {
					SetFrame( frame ) ;
				}
			}

			// Model 61 animates only while its frame is non-zero, alternating between frames 1 and
			// 2 every 8 ticks; ChangeTree decides whether the frame is non-zero.
			if( model_.id_ == 61 && frame_ != 0 ) {
				int frame = 1 + ( apdat_.frmGame_.loopCounter_ / 8 ) % 2 ;

				if( frame_ != frame ) {
					SetFrame( frame ) ;
				}
			}

			// Each branch below handles the head task for one model id and removes finished tasks;
			// once the queue is empty the building list is refreshed.
			if( task_ != null && task_.Size() > 0 ) {
				int[] first = (int [])task_.FirstElement() ;
				if( model_.id_ == 138 ) {
					first[ TASK_TIME ] ++ ;
					first[ TASK_ENDTIME ] ++ ;

					int[][] danceParam = null ;
					int itemId = specialSetting_ ;
					// When the play nears its end and an item is set, the timer is set back by the
					// item's dance length, measured in cycles of animation 73. ENDTIME counts the
					// ticks since a visitor in its last 36 ticks set it to 0 (Human.Visit), so the
					// rewind fires only while such a visitor is watching.
					if( ( first[ TASK_TIME ] >= ( model_.useTime_ - FUKIDASHI_HEIGHT ) )
					&&  itemId != -1
					&&  first[ TASK_ENDTIME ] < 2 ) {
						ItemData itemData = apdat_.itemData_[ itemId ] ;
						danceParam = ChipModel.THEATER_DANCERS_PARAM[ itemData.data_[ 0 ][ 0 ] ] ;
						first[ TASK_TIME ] -= danceParam[ 0 ][ 0 ] * apdat_.resGame_.seb[ 73 ].GetMaxFrame() ;
					}

					// Once the elapsed time passes useTime_, the whole queue is cleared, not just
					// the head task.
					if( model_.useTime_ < first[ TASK_TIME ] ) {
						//演奏終了
						task_.RemoveAllElements() ;
					}
				} else if( model_.id_ == 3 ) {
					first[ TASK_TIME ] ++ ;
					if( first[ TASK_TIME ] > first[ TASK_ENDTIME ] ) {
						int node = first[ TASK_NODE ] ;
						Human human = apdat_.GetNodeHuman( this, node ) ;
						if( human != null ) {
							human.AddEffectBeauty( 0 , -6 ) ;

							nodeArgs_[ node ] = new int[ 1 ] ;
						}

						task_.RemoveElementAt( 0 ) ;
					}
				} else if( model_.id_ == 65 ) {
					first[ TASK_TIME ] ++ ;
					if( first[ TASK_TIME ] > first[ TASK_ENDTIME ] ) {
						int node = first[ TASK_NODE ] ;
						Human human = apdat_.GetNodeHuman( this, node ) ;
						if( human != null ) {
							human.AddEffectBeauty( 0 , -6 ) ;

							nodeArgs_[ node ] = new int[ 1 ] ;
						}

						task_.RemoveElementAt( 0 ) ;
					}
				} else if( model_.id_ == 77 ) {
					first[ TASK_TIME ] ++ ;
					if( first[ TASK_TIME ] == ( first[ TASK_ENDTIME ] - 8 ) ) {
						//ゴルフボールが落ちる
						int node = first[ TASK_NODE ] ;
						Human human = apdat_.GetNodeHuman( this, node ) ;
						if( human != null ) {
							nodeArgs_[ node ] = new int[ 3 ] ;
							nodeArgs_[ node ][ GOLF_ARG_Y ] = first[ 3 ] ;
							nodeArgs_[ node ][ GOLF_ARG_Z ] = 1 ;

							nodeArgs_[ node ][ GOLF_ARG_VY ] = -1 ;
						}
					}

					if( first[ TASK_TIME ] > first[ TASK_ENDTIME ] ) {
						task_.RemoveElementAt( 0 ) ;
					}
				} else if( model_.id_ == 56 ) {//テニス
					first[ TASK_TIME ] ++ ;
					if( first[ TASK_TIME ] == 5 ) {
						int node = first[ TASK_NODE ] ;
						Human human = apdat_.GetNodeHuman( this, node ) ;
						if( human != null ) {
							nodeArgs_[ node ] = new int[ 3 ] ;
							nodeArgs_[ node ][ 0 ] = first[ 3 ] ;
							nodeArgs_[ node ][ 1 ] = 1 ;

							nodeArgs_[ node ][ 2 ] = -1 ;
						}
					}

					if( first[ TASK_TIME ] > first[ TASK_ENDTIME ] ) {
						task_.RemoveElementAt( 0 ) ;
					}
				} else if( model_.id_ == 59 ) {//ビリヤード
					first[ TASK_TIME ] ++ ;
					if( first[ TASK_TIME ] == 5 ) {
						int node = first[ TASK_NODE ] ;
						Human human = apdat_.GetNodeHuman( this, node ) ;
						if( human != null ) {
							nodeArgs_[ node ] = new int[ 3 ] ;
							nodeArgs_[ node ][ 0 ] = first[ 3 ] ;
							nodeArgs_[ node ][ 1 ] = 1 ;

							nodeArgs_[ node ][ 2 ] = -1 ;
						}
					}

					if( first[ TASK_TIME ] > first[ TASK_ENDTIME ] ) {
						task_.RemoveElementAt( 0 ) ;
					}
				}else if( model_.id_ == 16 ) {//バー
					first[ TASK_TIME ] ++ ;

					ItemData itemData = apdat_.itemData_[ first[ BAR_TASK_FOOD ] ] ;
					if( itemData.category_ == 4 ) {
						// Category 4: the item appears as full six ticks before the end, and only
						// if a human is at the node.
						if( first[ TASK_TIME ] == ( first[ TASK_ENDTIME ] - 6 ) ) {
							int node = first[ TASK_NODE ] ;
							Human human = apdat_.GetNodeHuman( this, node ) ;
							if( human != null ) {
								nodeArgs_[ node ] = new int[ BAR_ARG_END ] ;
								nodeArgs_[ node ][ BAR_ARG_FOOD ] = first[ BAR_TASK_FOOD ] ;
								nodeArgs_[ node ][ BAR_ARG_FULL ] = 1 ;

								nodeArgs_[ node ][ BAR_ARG_ERASE ] = -1 ;
							}
						}
					} else if( itemData.category_ == 5 ) {
						if( first[ TASK_TIME ] == 1 ) {
							int node = first[ TASK_NODE ] ;
							nodeArgs_[ node ] = new int[ BAR_ARG_END ] ;
							nodeArgs_[ node ][ BAR_ARG_FOOD ] = first[ BAR_TASK_FOOD ] ;
							nodeArgs_[ node ][ BAR_ARG_FULL ] = 0 ;

							nodeArgs_[ node ][ BAR_ARG_ERASE ] = -1 ;
						}

						if( first[ TASK_TIME ] == 20 ) {
							int node = first[ TASK_NODE ] ;
							nodeArgs_[ node ][ BAR_ARG_FULL ] = 1 ;
						}
					}

					if( first[ TASK_TIME ] > first[ TASK_ENDTIME ] ) {
						task_.RemoveElementAt( 0 ) ;
					}
				} else if( model_.id_ == 4 ) {
					if( ++ first[ TASK_TIME ] > first[ TASK_ENDTIME ] ) {
						task_.RemoveElementAt( 0 ) ;
					}
				} else if( model_.id_ == 53 ) {
					if( nodeArgs_.Length <= first[ TASK_NODE ]
					||  nodeArgs_[ first[ TASK_NODE ] ].Length == 0 ) {
						task_.RemoveElementAt( 0 ) ;
					} else {
						int[] args = nodeArgs_[ first[ TASK_NODE ] ] ;

						// On the first tick the speeds start at 2000 and 4000, as the arithmetic
						// gives.
						if( first[ TASK_TIME ] == 0 ) {
							args[ 2 ] = 20000 * 10 / 100 ;
							args[ 3 ] = 40000 / 10 ;
						}

						first[ TASK_TIME ] ++ ;

						args[ 0 ] += args[ 2 ] ;
						args[ 1 ] += args[ 3 ] ;

						// y is capped at 22000, after which it falls at -500 per tick. Example:
						// starting from y 0, six ticks would reach 24000, so y is held at 22000
						// and the fall begins.
						if( args[ 1 ] > 22 * 1000 ) {
							args[ 1 ] = 22 * 1000 ;

							args[ 3 ] = -5 * 100 ;
						}
						// While falling, the x speed drops by 500 per tick, so it turns negative
						// and x heads back toward 0.
						if( args[ 3 ] < 0 ) {
							args[ 2 ] -= 5 * 100 ;
						}

						// On reaching x 0 the motion rebounds with 35 percent of the x speed and
						// 80 percent of the y speed. Example: an x speed of -1500 becomes 525.
						if( args[ 0 ] <= 0 ) {
							args[ 0 ] = 0 ;
						
							args[ 2 ] = JMath.Abs( args[ 2 ] ) * 35 / 100 ;
							args[ 3 ] = args[ 3 ] * 80 / 100 ;
						}

						// The run lasts 61 ticks regardless of TASK_ENDTIME, and the node's state
						// is cleared when it ends.
						if( first[ TASK_TIME ] > 60 ) {
							//終了
							nodeArgs_[ first[ TASK_NODE ] ] = new int[ 0 ] ;
							task_.RemoveElementAt( 0 ) ;
						}
					}
				} else if( model_.id_ == 133 ) {
					if( ++ first[ TASK_TIME ] > first[ TASK_ENDTIME ] ) {
						task_.RemoveElementAt( 0 ) ;
					}
				} else if( model_.id_ == 31 ) {
					for( int i = task_.Size() - 1 ; i >= 0 ; i -- ) {
						first = (int [])task_.ElementAt( i ) ;
	
						if( nodeArgs_.Length <= first[ TASK_NODE ]
						||  nodeArgs_[ first[ TASK_NODE ] ].Length == 0 ) {
							task_.RemoveElementAt( i ) ;
						} else {
							int[] args = nodeArgs_[ first[ TASK_NODE ] ] ;

							first[ TASK_TIME ] ++ ;

							args[ 0 ] += args[ 3 ] ;
							args[ 1 ] += args[ 4 ] ;
							args[ 2 ] += args[ 5 ] ;

							// At or below height 0 the ball bounces: the height is mirrored and
							// halved, a vertical speed of 500 or less stops, a larger one is
							// turned upward at 80 percent (-1000 becomes 800), and both other
							// speeds are halved. Above 0, gravity subtracts 250 per tick.
							if( args[ 1 ] <= 0 ) {
								args[ 1 ] = 0 - args[ 1 ] / 2 ;

								int absAge = JMath.Abs( args[ 4 ] ) ;
								if( absAge <= 5 * 100 ) {
									args[ 4 ] = 0 ;
								} else {
									args[ 4 ] = absAge * 80 / 100 ;
								}

								args[ 3 ] = args[ 3 ] * 50 / 100 ;
								args[ 5 ] = args[ 5 ] * 50 / 100 ;
							} else {
								args[ 4 ] -= 250 ;
							}

							// Slot [2] is capped at 28000; there its speed reverses at 75 percent
							// and the slot [3] speed is halved.
							if( args[ 2 ] > 28 * 1000 ) {
								args[ 2 ] = 28 * 1000 ;

								args[ 5 ] = 0 - args[ 5 ] * 75 / 100 ;
								args[ 3 ] = args[ 3 ] * 50 / 100 ;
							}

							if( first[ TASK_TIME ] > first[ TASK_ENDTIME ] ) {
								//終了
								nodeArgs_[ first[ TASK_NODE ] ] = new int[ 0 ] ;
								task_.RemoveElementAt( i ) ;
							}
						}
					}
				} else if( model_.id_ == 60 ) {
					// From tick 34 until 20 ticks before the end, the eased speed turns the angle
					// modulo 360, and first[4] grows by that speed raised to 25, 34 or 50 when the
					// speed is at least 10, 15 or 25 (speeds under 10 are added as they are).
					if( 34 <= first[ TASK_TIME ] && first[ TASK_TIME ] < ( first[ TASK_ENDTIME ] - 20 ) ) {
						//観覧車回転
						int currentFrame = first[ TASK_TIME ] - 34 ;
						int durationFrame = first[ TASK_ENDTIME ] - 34 ;

						int easingSpeed = Graph.Easing( 40 , 10 , durationFrame - 0 - 10 , currentFrame , 0 ) ;

						first[ 3 ] = ( first[ 3 ] + easingSpeed ) % 360 ;

						if( easingSpeed >= 25 ) {
							easingSpeed = 50 ;
						} else if( easingSpeed >= 15 ) {
							easingSpeed = 34 ;
						} else if( easingSpeed >= 10 ) {
							easingSpeed = 25 ;
						}

						first[ 4 ] += easingSpeed ;
					}

					// During ticks 10 to 33, first[4] grows by a flat 50 per tick.
					if( 10 <= first[ TASK_TIME ] && first[ TASK_TIME ] < 34 ) {
						//観覧車加速中
						first[ 4 ] += 50 ;
					}

					// Ten ticks before the end, each node whose slot [1] is non-zero pays its
					// visit charge; clearing slot [1] first means each node pays once.
					if( first[ TASK_TIME ] == ( first[ TASK_ENDTIME ] - 10 ) ) {
						for( int i = 0 ; i < model_.nodeTable_[ 0 ].Length ; i ++ ) {
							if( nodeArgs_[ i ] == null || nodeArgs_[ i ].Length == 0 || nodeArgs_[ i ][ 1 ] == 0 ) {
								continue ;
							}

							nodeArgs_[ i ][ 1 ] = 0 ;

							Human human = apdat_.GetNodeHuman( this, i ) ;

							human.PayVisitCharge( this ) ;//料金支払
						}
					}

					// At the end, every node whose slot [0] is not -1 is released, and a leading
					// script with id 46 is removed from its human before the task itself is
					// removed.
					if( ++ first[ TASK_TIME ] > first[ TASK_ENDTIME ] ) {
						for( int i = 0 ; i < model_.nodeTable_[ 0 ].Length ; i ++ ) {
							if( nodeArgs_[ i ] == null || nodeArgs_[ i ].Length == 0 || nodeArgs_[ i ][ 0 ] == -1 ) {
								continue ;
							}

							nodeArgs_[ i ][ 0 ] = -1 ;

							Human human = apdat_.GetNodeHuman( this, i ) ;
							int[] script = human.GetFirstScript() ;
							if( script != null && script[ 0 ] == 46 ) {
								human.script_.RemoveElementAt( 0 ) ;
							}
						}

						task_.RemoveElementAt( 0 ) ;
					}
				} else {
					if( ++ first[ TASK_TIME ] > first[ TASK_ENDTIME ] ) {
						task_.RemoveElementAt( 0 ) ;
					}
				}

				if( task_.Size() == 0 ) {
					map_.UpdateBuildingList( this ) ;
				}
			}

			//ゴルフ・バー・ビリヤード・テニス
			if( model_.id_ == 77 || model_.id_ == 16 || model_.id_ == 59 || model_.id_ == 56 ) {
				for( int i = 0 ; i < nodeArgs_.Length ; i ++ ) {
					if( nodeArgs_[ i ].Length == 0 || nodeArgs_[ i ][ 2 ] == -1 ) {
						continue ;
					}

					if( -- nodeArgs_[ i ][ 2 ] <= 0 ) {
						nodeArgs_[ i ][ 0 ] = -1 ;
					}
				}
			}

			return change ;
		}

		/// <summary>
		/// Keeps the current frame.
		/// </summary>
		public void SetModelId( int id ) {
			SetModelId( id , frame_ ) ;
		}

		/// <summary>
		/// Switches the model (-1 for none) and the frame, allocating the per-model state and
		/// naming the building. A repeat call with an unchanged model and frame returns at once.
		/// </summary>
		public void SetModelId( int id , int frame ) {
			ChipModel newModel ;
			if( id == -1 ) {
				newModel = null ;
			} else {
				newModel = apdat_.chipModels_[ id ] ;
			}

			if( newModel == model_ && frame == frame_ ) {
				return ;
			}

			model_ = newModel ;
			frame_ = frame ;

			// Any model or frame change clears both bubble channels.
			fukidashiNo_ = -1 ;
			drawFukidashiNo_ = -1 ;

			//来客記録のあるものだけ
			if( Check( 16384 ) ) {
				visitorRecord_ = new Vector[ 12 ] ;//12ヶ月
				for( int i = 0 ; i < visitorRecord_.Length ; i ++ ) {
					visitorRecord_[ i ] = new Vector() ;
				}

				affinities_ = new short[ apdat_.affinityData_.Length ] ;

				bonusList_ = new sbyte[ apdat_.bonusData_.Length ] ;
			}

			if( model_.id_ == 143 || model_.type_ == 0 ) {
				humans_ = new Vector() ;
			}

			// The build counter and the name use the rotated variant returned by
			// ConvertRotateModel, not model_ itself.
			newModel = apdat_.ConvertRotateModel( newModel ) ;//回転テーブルがあれば回転後のモデルを取得する

			// On type 0 maps the counter rises only for models whose parentMapChip_ is -1, and
			// models with flag 16384 then take a numbered name, such as "# 3" in the non-Japanese
			// form once buildCount_ reaches 3. On other map types the name is blank.
			if( map_.type_ == 0 ) {
				if( newModel.parentMapChip_ == -1 ) {
					newModel.buildCount_ ++ ;
				}

				if( Check( 16384 ) ) {
					//施設は建設数を記録
					if( Language.Japanese() ) {
						name_ = newModel.namingHeader_ + newModel.buildCount_ + newModel.namingFooter_ ;
					} else {
						name_ = "# " + newModel.buildCount_ ;
					}
				}
			} else {
				name_ = "" ;
			}

			map_.UpdateBuildingList( this ) ;

			// The offscreen image is rebuilt only outside loading and while the map is updating.
			if( !map_.loading_ && map_.update_ ) {
				apdat_.frmGame_.ResetOffscreen() ;
			}
		}

		/// <summary>
		/// Refreshes the offscreen image only when the frame changes and the anchor chip's
		/// viewFlag_ has bit 4 set; the new frame is stored in every case.
		/// </summary>
		public void SetFrame( int frame ) {
			if( frame_ != frame
			&&  ( mapchip_.viewFlag_ & 4 ) != 0 ) {
				apdat_.frmGame_.ResetOffscreen() ;
			}
			frame_ = frame ;
		}

		public void BuildEnd() {
			BuildEnd( false , false ) ;
		}

		public void BuildEnd( bool skip ) {
			BuildEnd( skip , false ) ;
		}
		
		/// <summary>
		/// Completes construction: clears the countdown, applies seasonal frames, attaches a worker
		/// for model 143, resets link caches, completes each footprint chip, sizes nodeArgs_, adds
		/// side passages, opens a stairwell on the deck above for stairways, and queues the
		/// building for an influence update. With ignoreStairway set the stairwell step is skipped;
		/// the nested stairway replacement below passes true so that it does not run that step
		/// again.
		/// </summary>
		public void BuildEnd( bool skip , bool ignoreStairway ) {
			MapChip[][] mapchips = map_.GetDeckMapChips( mapchip_.deck_ ) ;
			ChipModel model = model_ ;

			// The countdown is cleared even when there is no model, so the building stops counting
			// as under construction.
			buildWait_ = 0 ;

			if( model == null ) {
				return ;
			}

			ChangeTree() ;

			// Model 143 gets a worker. maxWorkShop counts model 143 buildings on this map plus
			// owned ones, and workShopNum counts workers (workType_ 1) on every map that have no
			// script starting with 6. A new worker is created when there are fewer workers than
			// workshops or no worker has workshop_ null; otherwise the first such worker is
			// reassigned. While loading both counts stay 0 and the list stays empty, so a new
			// worker is created.
			if( model.id_ == 143 ) {
				int maxWorkShop = 0 ;
				int workShopNum = 0 ;
				Vector workingHmns = new Vector() ;

				if( !map_.loading_ ) {
					maxWorkShop = ((Vector) map_.modelTable_[ model.id_ ] ).Size() + apdat_.haveChipModels_[ model.id_ ] ;
					for( int i = 0 ; i < apdat_.maps_.Length ; i ++ ) {
						if( apdat_.maps_[ i ] == null ) {
							continue ;
						}

						for( int j = 0 ; j < ( (Vector) apdat_.maps_[ i ].humans_[ 0 ] ).Size() ; j ++ ) {
							Human human = (Human) ( (Vector) apdat_.maps_[ i ].humans_[ 0 ] ).ElementAt( j ) ;
							if( human.workType_ != 1 ) {
								continue ;
							}

							bool isDestination = true ;
							for( int k = 0 ; k < human.script_.Size() ; k ++ ) {
								if( ( (int[]) human.script_.ElementAt( k ) )[ 0 ] == 6 ) {
									isDestination = false ;
								}
							}

							if( !isDestination ) {
								continue ;
							}

							if( human.workshop_ == null ) {
								workingHmns.AddElement( human ) ;
							}

							workShopNum ++ ;
						}
					}
				}

				if( workShopNum < maxWorkShop || workingHmns.Size() == 0 ) {
					Human srcHuman = apdat_.CreateHuman( map_ , 0, 2 ) ;
					srcHuman.deck_ = mapchip_.deck_ ;
					srcHuman.visit_ = this;
					srcHuman.SetVisitNode( model.nodeTable_[ 1 ][ 0 ][ 0 ] ) ;
					srcHuman.h_ = model.height_ ;
					srcHuman.workType_ = 1 ;
					srcHuman.workshop_ = this;
					srcHuman.ChangeState( 2 ) ;

					humans_.AddElement( srcHuman ) ;
				} else {
					Human destination = (Human) workingHmns.FirstElement() ;
					destination.workshop_ = this ;

					humans_.AddElement( destination ) ;
				}
			}

			if( model.id_ == 134 && map_.type_ == 1 ) {
				CountryData countryData = apdat_.countryData_[ apdat_.save_.ints[ 42 ] ] ;

				Vector peopleIds = new Vector() ;
				for( int i = 0 ; i < countryData.people_.Length ; i ++ ) {
					if( apdat_.characters_[ countryData.people_[ i ] ].state_ == 1 ) {
						peopleIds.AddElement( new JInteger( i ) ) ;
					}
				}
			}

			if( model.type_ == 0 ) {
				checkInFrame_ = int.MaxValue ;
			}

			//接続先をリフレッシュする
			if( model.Check( 8388608 ) ) {
				linkBuildings_ = JTool.MakeArray<Building[][]>( new int[]{ apdat_.chipModels_.Length , 0 } ) ;
				linkBuildingsDist_ = JTool.MakeArray<int[][]>( new int[]{ apdat_.chipModels_.Length , 0 } ) ;

				linkStairways_ = new Building[ 0 ] ;
				linkStairwaysDist_ = new int[ 0 ] ;
			}

			// Walks the footprint left and up from the anchor; empty cells get a model 0 build,
			// and existing chips complete their own construction.
			for( int i = 0 ; i < model.sizeHeight_ ; i ++ ) {
				for( int j = 0 ; j < model.sizeWidth_ ; j ++ ) {
					int xi = mapchip_.xi_ - j ;
					int yi = mapchip_.yi_ - i ;

					if( mapchips[ yi ][ xi ] == null ) {
						map_.Build( 0 , mapchip_.deck_
						,	xi , yi , true ) ;
					} else {
						mapchips[ yi ][ xi ].BuildEnd( skip );
					}
				}
			}

			// Every node starts with an empty state array.
			nodeArgs_ = JTool.MakeArray<int[][]>( new int[]{ model.nodes_.Length , 0 } ) ;

			// Type 0 buildings at least two chips tall, on decks above the open deck, get a model
			// 115 passage on each side where both stacked cells have flag 1048576; the last build
			// argument is 0 for the right side and 1 for the left. DestructEnd removes a passage
			// when both of its cells hold model 115.
			if( mapchip_.deck_ > map_.GetOpenDeck()
			&&  model.type_ == 0
			&&  model.sizeHeight_ >= 2 ) {//2チップ以上だったら
				if( mapchips[ mapchip_.yi_ ][ mapchip_.xi_ + 1 ].Check( 1048576 )
				&&  mapchips[ mapchip_.yi_ - 1 ][ mapchip_.xi_ + 1 ].Check( 1048576 ) ) {
					map_.Build( 115 , mapchip_.deck_
					,	mapchip_.xi_ + 1, mapchip_.yi_, true , 0) ;
				}
				if( mapchips[ mapchip_.yi_ ][ mapchip_.xi_ - model.sizeWidth_ ].Check( 1048576 )
				&&  mapchips[ mapchip_.yi_ - 1 ][ mapchip_.xi_ - model.sizeWidth_ ].Check( 1048576 ) ) {
					map_.Build( 115 , mapchip_.deck_
					,	mapchip_.xi_ - model.sizeWidth_, mapchip_.yi_, true , 1) ;
				}
			}

			// Stairways (models 116 and 117) clear a stairwell on the deck above, outside loading
			// and unless ignoreStairway is set.
			if( !map_.loading_ ) {
				if( model_.id_ == 116 || model_.id_ == 117 ) {
					if( !ignoreStairway ) {
						Deck deck = map_.deck_[ mapchip_.deck_ + 1 ] ;

						Building upstairway = null ;
						int[][][] stairwayStairwell = STAIRWAY_STAIRWELL ;
						for( int i = 0 ; i < stairwayStairwell.Length ; i ++ ) {
							for( int j = 0 ; j < stairwayStairwell[ i ].Length ; j ++ ) {
								int xi = mapchips_[ 0 ][ 0 ].xi_ + STAIRWAY_STAIRWELL_OFSX + j ;
								int yi = mapchips_[ 0 ][ 0 ].yi_ + STAIRWAY_STAIRWELL_OFSY + i ;
								int[] stairwayStairwellArgs = stairwayStairwell[ i ][ j ] ;
								if( stairwayStairwellArgs == null ) {
									continue ;
								}

								MapChip mapChip = deck.mapchips_[ yi ][ xi ] ;

								// Cells that already hold model 117 are kept, and a model 116
								// found in the pattern is remembered so it can be replaced below.
								if( mapChip.GetModelId() == 117 ) {
									continue ;
								}

								if( mapChip.GetModelId() == 116 ) {
									upstairway = mapChip.GetBuilding() ;
								} else {
									// Smoke is shown for cells that are not empty and lack flag
									// 2048. A cell with flag 32 adds one back to the owned count
									// before it is destroyed; then the pattern's model, if any, is
									// built and under-stack 26 is added.
									if( !deck.mapchips_[ yi ][ xi ].Check( 2048 )
									&& (!deck.mapchips_[ yi ][ xi ].IsEmptyChip() ) ) {
										//消滅演出
										apdat_.destructSmokes_.AddElement( new int[]{
												deck.mapchips_[ yi ][ xi ].drawX_ , deck.mapchips_[ yi ][ xi ].drawY_ , 0} ) ;
									}

									deck.mapchips_[ yi ][ xi ].ClearUnderStack() ;

									//施設であれば所持数に戻す
									if( mapChip.Check( 32 ) ) {
										apdat_.haveChipModels_[ mapChip.GetModelId() ] ++ ;
									}

									map_.Destruct( deck.mapchips_[ yi ][ xi ] ) ;

									if( stairwayStairwellArgs[ 0 ] != 0 ) {
										map_.Build( stairwayStairwellArgs[ 0 ] ,
										deck.deckNo_ , xi , yi , true , stairwayStairwellArgs[ 1 ] ) ;
									}

									deck.mapchips_[ yi ][ xi ].AddUnderStack( 26 , 0 ) ;

								}
							}
						}

						// A model 116 inside the stairwell is removed without stairway handling
						// and replaced by a model 117 one row up; the row of model 116's width,
						// going left from its old anchor, is cleared and given under-stack 26.
						if( upstairway != null ) {
							//反対の引き出し階段をつくる
							int xi = upstairway.mapchip_.xi_ ;
							int yi = upstairway.mapchip_.yi_ ;
							upstairway.DestructEnd( true ) ;
							map_.Build( 117 , deck.deckNo_ , xi , yi - 1 , true , 0 , true ) ;
							for( int i = 0 ; i < apdat_.chipModels_[ 116 ].sizeWidth_ ; i ++ ) {
								deck.mapchips_[ yi ][ xi - i ].ClearUnderStack() ;
								map_.Destruct( deck.mapchips_[ yi ][ xi - i ] ) ;
								deck.mapchips_[ yi ][ xi - i ].AddUnderStack( 26 , 0 ) ;
							}
						}
					}
				}
			}


			// Model 138 loads its item from GetDanceItem(0).
			if( model_.id_ == 138 ) {//野外劇場は設定を読み込む
				specialSetting_ = apdat_.GetDanceItem( 0 ) ;
			}

			// Outside loading the building is queued once on invalidBuildings_; the flag stops a
			// second queue entry until UpdateAroundInfluence clears it.
			if( !map_.loading_ ) {
				if( !invalidAroundInfluence_ ) {
					map_.invalidBuildings_.AddElement( this ) ;
				}
				invalidAroundInfluence_ = true ;
			}

			//イメージ変更
			//デッキ表示中
			if( !map_.loading_ && map_.update_ ) {
				map_.ChangeMapChip() ;
			}

			map_.UpdateBuildingList( this ) ;
		}

		public void DestructEnd() {
			DestructEnd( false ) ;
		}

		/// <summary>
		/// Tears the building down: releases residents, visitors and workers, removes side
		/// passages, restores the stairwell on the deck above, returns the set item, destroys the
		/// footprint chips, unregisters from the map's lists and finally calls Dispose. The
		/// instance must not be used afterwards, because map_, model_ and the chips are then null.
		/// </summary>
		public void DestructEnd( bool ignoreStairway ) {
			MapChip[][] mapchips = map_.GetDeckMapChips( mapchip_.deck_ ) ;
			ChipModel model = model_ ;

			// Residents of a type 0 building lose their home and, on type 0 maps, are sent home,
			// with bubble 37 for those in state 5; any other human on the map whose home_ or
			// reserve_ is this building is detached as well.
			if( model.type_ == 0 ) {
				for( int i = 0 ; i < humans_.Size() ; i ++ ) {
					Human human = (Human) humans_.ElementAt( i ) ;
					human.home_ = null ;

					if( human.map_.type_ == 0 ) {
						if( human.state_ == 5 ) {
							human.SetFukidashi( 37 , 20 , true ) ;
						}

						human.ReturnHome() ;
					}
				}
				humans_.RemoveAllElements() ;

				for( int i = 0 ; i < map_.allHumans_.Size() ; i ++ ) {
					Human human = (Human) map_.allHumans_.ElementAt( i ) ;
					if( human.home_ == this ) {
						human.home_ = null ;

						if( human.map_.type_ == 0 ) {
							human.ReturnHome() ;
						}
					}

					if( human.reserve_ == this ) {
						human.reserve_ = null;
					}
				}

				// A side passage is removed only when both of its stacked cells hold model 115,
				// matching what BuildEnd created.
				if( mapchips[ mapchip_.yi_ ][ mapchip_.xi_ + 1 ].GetModelId() == 115
				&&  mapchips[ mapchip_.yi_ - 1 ][ mapchip_.xi_ + 1 ].GetModelId() == 115 ) {
					map_.Destruct( mapchips[ mapchip_.yi_ ][ mapchip_.xi_ + 1 ] ) ;
				}

				if( mapchips[ mapchip_.yi_ ][ mapchip_.xi_ - model.sizeWidth_ ].GetModelId() == 115
				&&  mapchips[ mapchip_.yi_ - 1 ][ mapchip_.xi_ - model.sizeWidth_ ].GetModelId() == 115 ) {
					map_.Destruct( mapchips[ mapchip_.yi_ ][ mapchip_.xi_ - model.sizeWidth_ ] ) ;
				}
			}

			//もし施設に関わっていたら
			for( int i = 0 ; i < map_.allHumans_.Size() ; i ++ ) {
				Human human = (Human) map_.allHumans_.ElementAt( i ) ;
				if( human.type_ == 0 ) {
					continue ;
				}

				if( human.visit_ == this ) {
					human.visit_ = null ;

					if( human.map_.type_ == 0 ) {
						human.ReturnHome() ;
					}
				}

				if( human.excursion_ == this ) {
					human.excursion_ = null ;
				}
			}

			// Workers of model 143 are removed from the app unless they are on a type 1 map or
			// lead followers; workers that are kept are detached from this building.
			if( model.id_ == 143 ) {
				for( int i = 0 ; i < humans_.Size() ; i ++ ) {
					Human human = (Human) humans_.ElementAt( i ) ;

					if( human.map_.type_ != 1 ) {
						if( human.followers_ == null || human.followers_.Size() == 0 ) {
							apdat_.RemoveHuman( human ) ;
							continue ;
						}
					}

					human.workshop_ = null ;

					if( human.home_ == this ) {
						human.home_ = null ;
					}

					if( human.visit_ == this ) {
						human.visit_ = null ;
					}
				}
			}

			if( humans_ != null ) {
				humans_.RemoveAllElements() ;
			}

			if( !map_.loading_ ) {
				if( model.id_ == 116 || model.id_ == 117 ) {
					if( !ignoreStairway ) {
						Deck deck = map_.deck_[ mapchip_.deck_ + 1 ] ;

						Vector buildings0 = new Vector() ;
						Vector buildings1 = new Vector() ;
						// Other buildings on this deck returned by GetTypeMapChips(16) are
						// gathered so that stairwell cells they share are left open.
						Building[] linkerBuildings = map_.GetTypeMapChips( 16 ) ;
						for( int i = 0 ; i < linkerBuildings.Length ; i ++ ) {
							if( linkerBuildings[ i ] == this ) {
								continue ;
							}

							int deckNo = linkerBuildings[ i ].mapchip_.deck_ ;
							if( deckNo == mapchip_.deck_ ) {
								buildings0.AddElement( linkerBuildings[ i ] ) ;
							}
							if( deckNo == mapchip_.deck_ + 1 ) {
								buildings1.AddElement( linkerBuildings[ i ] ) ;
							}
						}

						Building upstairway = null ;
						int[][][] stairwayStairwell = STAIRWAY_STAIRWELL ;
						for( int i = 0 ; i < stairwayStairwell.Length ; i ++ ) {
							for( int j = 0 ; j < stairwayStairwell[ i ].Length ; j ++ ) {
								int xi = mapchips_[ 0 ][ 0 ].xi_ + STAIRWAY_STAIRWELL_OFSX + j ;
								int yi = mapchips_[ 0 ][ 0 ].yi_ + STAIRWAY_STAIRWELL_OFSY + i ;
								int[] stairwayStairwellArgs = stairwayStairwell[ i ][ j ] ;
								if( stairwayStairwellArgs == null ) {
									continue ;
								}

								//他の階段の吹き抜けと重なっていないか
								bool isNext = true ;
								for( int k = 0 ; k < buildings0.Size() && isNext ; k ++ ) {
									Building building = (Building) buildings0.ElementAt( k ) ;
									int[][][] stairwayStairwell2 = STAIRWAY_STAIRWELL ;
									for( int l = 0 ; l < stairwayStairwell2.Length && isNext ; l ++ ) {
										for( int m = 0 ; m < stairwayStairwell2[ l ].Length && isNext ; m ++ ) {
											if( stairwayStairwell2[ l ][ m ] == null ) {
												continue ;
											}

											int xi2 = building.mapchips_[ 0 ][ 0 ].xi_ + STAIRWAY_STAIRWELL_OFSX + m ;
											int yi2 = building.mapchips_[ 0 ][ 0 ].yi_ + STAIRWAY_STAIRWELL_OFSY + l ;
											if( xi2 == xi && yi2 == yi ) {
												isNext = false ;
											}
										}
									}
								}
								if( !isNext ) {
									continue ;
								}

								// Remaining cells are rebuilt as model 26 with the pattern's
								// argument, except a model 117, which is remembered.
								MapChip mapChip = deck.mapchips_[ yi ][ xi ] ;
								if( mapChip.GetModelId() == 117 ) {
									upstairway = mapChip.GetBuilding() ;
								} else {
									mapChip.ClearUnderStack() ;
									map_.Destruct( mapChip ) ;
									map_.Build( 26 , deck.deckNo_ , xi , yi , true , stairwayStairwellArgs[ 1 ] ) ;
								}
							}
						}

						// The model 117 found above is removed without stairway handling, and a
						// model 116 is built one row down.
						if( upstairway != null ) {
							//反対の引き出し階段をつくる
							int xi = upstairway.mapchip_.xi_ ;
							int yi = upstairway.mapchip_.yi_ ;
							upstairway.DestructEnd( true ) ;
							map_.Build( 116 , deck.deckNo_ , xi , yi + 1 , true , 0 , true ) ;
						}
					}
				}
			}

			//備品が残っているなら返却
			if( specialSetting_ != -1 ) {
				apdat_.itemData_[ specialSetting_ ].stock_ ++ ;
			}

			//マップチップを削除
			for( int i = 0 ; i < mapchips_.Length ; i ++ ) {
				for( int j = 0 ; j < mapchips_[ i ].Length ; j ++ ) {
					// Chips of model 117 get under-stack 26 back after they are destroyed.
					if( model.id_ == 117 ) {
						mapchips_[ i ][ j ].ClearUnderStack() ;
						mapchips_[ i ][ j ].DestructEnd() ;
						mapchips_[ i ][ j ].AddUnderStack( 26 , 0 ) ;
					} else {
						mapchips_[ i ][ j ].DestructEnd() ;
					}
				}
			}

			for( int i = 0 ; i < mapchips_.Length ; i ++ ) {
				for( int j = 0 ; j < mapchips_[ i ].Length ; j ++ ) {
					mapchips_[ i ][ j ] = null ;
				}
			}
			mapchips_ = null ;

			mapchip_ = null ;

			map_.buildings_.RemoveElement( this ) ;
			map_.updateBuildings_.RemoveElement( this ) ;

			// Model tables and caches are updated only outside loading.
			if( !map_.loading_ ) {
				( (Vector) map_.modelTable_[ model_.id_ ] ).RemoveElement( this );
				if( model_.type_ != -1 ) {
					( (Vector) map_.modelTypeTable_[ model_.type_ ] ).RemoveElement( this );
				}

				map_.ClearCache() ;
			}

			//イメージ変更
			//デッキ表示中
			if( !map_.loading_ && map_.update_ ) {
				map_.ChangeMapChip() ;
			}

			Dispose() ;
		}

		public int GetUpkeep() {
			return model_.upkeep_ ;
		}

		public int GetDestructCost() {
			return model_.removal_ ;
		}

		public bool Check( int flag ) {
			return ( model_.flag_ & flag ) != 0 ;
		}

		public bool IsConstructing() {
			return buildWait_ > 0 ;
		}

		/// <summary>
		/// Writes the state in a fixed order that Deserialize reads back exactly, under the same
		/// conditions on flags 16384 and 65536, on types 0 and 4 and on specialSettingItems_; a
		/// field added here must be added there at the same position. Values are narrowed to short
		/// or sbyte, so they must fit those ranges.
		/// </summary>
		public void Serialize( OutputStream os ) {
			short modelId = -1 ;
			if( model_ != null ) {
				modelId = (short) model_.id_ ;
			}

			StreamUtil.WriteShort( os, modelId );

			StreamUtil.WriteByte( os, (sbyte) frame_ );

			StreamUtil.WriteString( os, name_ );

			//建築途中の残り建築値
			StreamUtil.WriteShort( os, (short) buildWait_ );

			StreamUtil.WriteShort( os, (short) buildMaxWait_ );

			// The saved position is the top-left chip, from which Deserialize rebuilds the
			// footprint.
			StreamUtil.WriteShort( os, (short) mapchips_[ 0 ][ 0 ].deck_ );
			StreamUtil.WriteShort( os, (short) mapchips_[ 0 ][ 0 ].xi_ );
			StreamUtil.WriteShort( os, (short) mapchips_[ 0 ][ 0 ].yi_ );

			if( model_.Check( 16384 )
			&&  model_.Check( 65536 ) ) {
				StreamUtil.WriteInt( os, lastVisitorId_ );
				StreamUtil.WriteByte( os, (sbyte) lastVisitorMonth_ );

				StreamUtil.WriteBoolean( os, isNameChange_ );

				StreamUtil.WriteByte( os, (sbyte) highestQuality_ );
				StreamUtil.WriteInt( os, highestCharge_ );

				StreamUtil.WriteShort( os, (short) extraCharge_ ) ;
				StreamUtil.WriteShort( os, (short) extraQuality_ ) ;
				StreamUtil.WriteShort( os, (short) extraAttraction_ ) ;
			}

			StreamUtil.WriteByte( os, (sbyte) locationRank_ );

			//投資の情報
			if( model_.type_ == 0 ) {
				StreamUtil.WriteByte( os, (sbyte) inviteInvestId_ );
				StreamUtil.WriteBoolean( os, reserve_ );
			}

			// Residents are saved as indices into apdat_.allHumans_; a resident missing from that
			// list is saved as -1, which DeserializeFinal skips.
			StreamUtil.WriteByte( os, (sbyte) ( humans_ == null ? 0 : humans_.Size() ) );
			if( humans_ != null ) {
				for( int i = 0 ; i < humans_.Size() ; i ++ ) {
					StreamUtil.WriteShort( os, (short) apdat_.allHumans_.IndexOf( humans_.ElementAt( i ) ) ) ;
				}
			}

			if( model_.Check( 16384 ) ) {
				//来客記録
				for( int i = 0 ; i < visitorRecord_.Length ; i ++ ) {
					StreamUtil.WriteByte( os, (sbyte) visitorRecord_[ i ].Size() ) ;
					for( int j = 0 ; j < visitorRecord_[ i ].Size() ; j ++ ) {
						int[] val = (int[]) visitorRecord_[ i ].ElementAt( j ) ;

						StreamUtil.WriteByte( os, (sbyte) val[ VRECORD_CHARA ] ) ;
						StreamUtil.WriteByte( os, (sbyte) val[ VRECORD_SATISFACTION ] ) ;
						StreamUtil.WriteInt( os, val[ VRECORD_MONEY ] ) ;
					}
				}

				StreamUtil.WriteInt( os, lastMonthProfit_ ) ;
				StreamUtil.WriteInt( os, thisMonthProfit_ ) ;

				// Node states are written only for models with flag 16384; for other models
				// Deserialize keeps what Init left.
				StreamUtil.WriteByte( os, (sbyte) nodeArgs_.Length ) ;
				for( int i = 0 ; i < nodeArgs_.Length ; i ++ ) {
					StreamUtil.WriteByte( os, (sbyte) nodeArgs_[ i ].Length ) ;
					for( int j = 0 ; j < nodeArgs_[ i ].Length ; j ++ ) {
						StreamUtil.WriteShort( os, (short) nodeArgs_[ i ][ j ] ) ;
					}
				}
			}

			//ゲートだったら方向を記録しておく
			if( model_.type_ == 4 ) {
				StreamUtil.WriteInt( os, gangwayType_ ) ;
			}

			if( model_.specialSettingItems_.Length > 0 ) {
				StreamUtil.WriteInt( os , specialSetting_ ) ;
			}

			// With no queue a task count of 0 is written, and Deserialize turns it back into a
			// null task_.
			if( task_ == null ) {
				StreamUtil.WriteInt( os, 0 ) ;
			} else {
				StreamUtil.WriteInt( os, task_.Size() ) ;
				for( int i = 0 ; i < task_.Size() ; i ++ ) {
					int[] task = (int[]) task_.ElementAt( i ) ;
					StreamUtil.WriteInt( os, task.Length ) ;

					for( int j = 0 ; j < task.Length ; j ++ ) {
						StreamUtil.WriteInt( os, task[ j ] ) ;
					}
				}
			}
		}

		/// <summary>
		/// Reads the fields in Serialize's order. SetModelId runs first because it allocates
		/// visitorRecord_, affinities_ and bonusList_, which later reads fill. Resident ids are
		/// queued on buf for DeserializeFinal.
		/// </summary>
		public void Deserialize( InputStream stream, Vector buf ) {
			int modelId = StreamUtil.ReadShort( stream ) ;

			frame_ = StreamUtil.ReadByte( stream );

			SetModelId( modelId , frame_ ) ;

			name_ = StreamUtil.ReadString( stream ) ;
			// Names are kept only for models with flag 16384.
			if( !Check( 16384 ) ) {
				name_ = "" ;
			}

			buildWait_ = StreamUtil.ReadShort( stream ) ;

			buildMaxWait_ = StreamUtil.ReadShort( stream ) ;

			int deck = StreamUtil.ReadShort( stream ) ;
			int xi = StreamUtil.ReadShort( stream ) ;
			int yi = StreamUtil.ReadShort( stream ) ;

			// Rebuilds the footprint from the saved top-left chip and points each chip back at
			// this building; the anchor becomes the bottom-right chip. Example: a model 2 chips
			// high and 3 wide saved at (5, 7) spans x 5 to 7 and y 7 to 8, with its anchor at (7,
			// 8).
			mapchips_ = JTool.MakeArray<MapChip[][]>( new int[]{ model_.sizeHeight_, model_.sizeWidth_ } ) ;
			for( int i = 0 ; i < model_.sizeHeight_ ; i ++ ) {
				for( int j = 0 ; j < model_.sizeWidth_ ; j ++ ) {
					mapchips_[ i ][ j ] = map_.deck_[ deck ].mapchips_[ yi + i ][ xi + j ] ;

					mapchips_[ i ][ j ].building_ = this ;
				}
			}

			mapchip_ = mapchips_[ mapchips_.Length - 1 ][ mapchips_[ 0 ].Length - 1 ];

			isNameChange_ = false ;

			extraCharge_ = 0 ;
			extraQuality_ = 0;
			extraAttraction_ = 0 ;

			if( model_.Check( 16384 )
			&&  model_.Check( 65536 ) ) {
				lastVisitorId_ = StreamUtil.ReadInt( stream ) ;
				lastVisitorMonth_ = StreamUtil.ReadByte( stream ) ;

				isNameChange_ = StreamUtil.ReadBoolean( stream ) ;

				highestQuality_ = StreamUtil.ReadByte( stream ) ;
				highestCharge_ = StreamUtil.ReadInt( stream ) ;

				extraCharge_ = StreamUtil.ReadShort( stream ) ;
				extraQuality_ = StreamUtil.ReadShort( stream ) ;
				extraAttraction_ = StreamUtil.ReadShort( stream ) ;
			}

			locationRank_ = StreamUtil.ReadByte( stream );

			//投資の情報
			inviteInvestId_ = -1 ;
			if( model_.type_ == 0 ) {
				inviteInvestId_ = StreamUtil.ReadByte( stream );
				reserve_ = StreamUtil.ReadBoolean( stream );
			}

			int[] ids = new int[ StreamUtil.ReadByte( stream ) ] ;
			for( int i = 0 ; i < ids.Length ; i ++ ) {
				ids[ i ] = StreamUtil.ReadShort( stream ) ;
			}

			// One id array per building is queued on buf; DeserializeFinal takes from the front,
			// so it must be called in the same building order as Deserialize.
			buf.AddElement( ids ) ;

			if( model_.Check( 16384 ) ) {
				//来客記録
				for( int i = 0 ; i < visitorRecord_.Length ; i ++ ) {
					visitorRecord_[ i ] = new Vector() ;

					int num = StreamUtil.ReadByte( stream ) ;
					for( int j = 0 ; j < num ; j ++ ) {
						int[] val = new int[ VRECORD_END ] ;
						val[ VRECORD_CHARA ] = StreamUtil.ReadByte( stream ) ;
						val[ VRECORD_SATISFACTION ] = StreamUtil.ReadByte( stream ) ;
						val[ VRECORD_MONEY ] = StreamUtil.ReadInt( stream ) ;

						visitorRecord_[ i ].AddElement( val ) ;
					}
				}
				lastMonthProfit_ = StreamUtil.ReadInt( stream ) ;
				thisMonthProfit_ = StreamUtil.ReadInt( stream ) ;

				nodeArgs_ = new int[ StreamUtil.ReadByte( stream ) ][] ;
				for( int i = 0 ; i < nodeArgs_.Length ; i ++ ) {
					int length = StreamUtil.ReadByte( stream ) ;

					nodeArgs_[ i ] = new int[ length ] ;

					for( int j = 0 ; j < length ; j ++ ) {
						nodeArgs_[ i ][ j ] = StreamUtil.ReadShort( stream ) ;
					}
				}
			}

			//ゲートだったら方向を記録しておく
			if( model_.type_ == 4 ) {
				gangwayType_ = StreamUtil.ReadInt( stream ) ;
			}

			if( model_.specialSettingItems_.Length > 0 ) {
				specialSetting_ = StreamUtil.ReadInt( stream ) ;
			}

			task_ = null ;
			int taskNum = StreamUtil.ReadInt( stream ) ;
			if( taskNum > 0 ) {
				task_ = new Vector() ;
				for( int i = 0 ; i < taskNum ; i ++ ) {
					int taskSize = StreamUtil.ReadInt( stream ) ;
					int[] task = new int[ taskSize ] ;

					for( int j = 0 ; j < task.Length ; j ++ ) {
						task[ j ] = StreamUtil.ReadInt( stream ) ;
					}

					task_.AddElement( task ) ;
				}
			}

			// Each chip's ground state is refreshed once the building is attached.
			for( int i = 0 ; i < mapchips_.Length ; i ++ ) {
				for( int j = 0 ; j < mapchips_[ i ].Length ; j ++ ) {
					mapchips_[ i ][ j ].UpdateGround() ;
				}
			}
		}

		/// <summary>
		/// Resolves the saved resident indices into Human objects, once all humans exist, for model
		/// 143 and type 0 buildings; ids of -1 are skipped. The front entry of buf is consumed
		/// whether or not it is used.
		/// </summary>
		public void DeserializeFinal( Vector buf ) {
			int[] ids = (int[]) buf.FirstElement() ;

			if( model_.id_ == 143
			||  model_.type_ == 0 ) {
				humans_ = new Vector() ;
				for( int i = 0 ; i < ids.Length ; i ++ ) {
					int id = ids[ i ] ;
					if( id != -1 ) {
						Human human = (Human) apdat_.allHumans_.ElementAt( id ) ;
						humans_.AddElement( human );
					}
				}
			}

			buf.RemoveElementAt( 0 ) ;
		}

		/// <summary>
		/// Models whose seb_ is 1000 or more draw from resHull_ instead of resChip_.
		/// </summary>
		public ResourceManager GetResource() {
			ChipModel model = model_ ;
			ResourceManager res = apdat_.resChip_ ;
			if( model.seb_ >= 1000 ) {
				res = apdat_.resHull_ ;
			}
			return res ;
		}

		public bool CheckEnable() {
			return !IsConstructing() ;
		}

		/// <summary>
		/// Around rectangle for this building's own model and anchor.
		/// </summary>
		private int[] GetAroundRect( int range ) {
			return GetAroundRect( map_ , model_ , mapchip_.deck_ , mapchip_.xi_ , mapchip_.yi_ , range ) ;
		}

		/// <summary>
		/// Returns {x, y, width, height} of a square around a footprint whose bottom-right chip is
		/// (x, y). The footprint is widened by one chip on each side unless its left edge is at -1,
		/// then by range - 1 more. Example: a 2x2 model at (10, 10) with range 2 has its left edge
		/// at 9, is widened to (8, 8, 4, 4) and then to (7, 7, 6, 6). The result is the shared
		/// getAroundRect_tmp buffer.
		/// </summary>
		public static int[] GetAroundRect( Map map , ChipModel model , int deck , int x , int y , int range ) {
			if( apdat_ == null ) {
				apdat_ = AppData.GetInstance() ;
				chipModels_ = apdat_.chipModels_ ;
			}

			MapChip[][] mapchips = map.GetDeckMapChips( deck ) ;
			int w = model.sizeWidth_ ;
			int h = model.sizeHeight_ ;

			int xi = x - ( w - 1 ) ;
			int yi = y - ( h - 1 ) ;

			if( xi != -1 ) {
				xi -- ;
				yi -- ;
				w += 2 ;
				h += 2 ;
			}

			range -- ;

			getAroundRect_tmp[ 0 ] = xi - range ;
			getAroundRect_tmp[ 1 ] = yi - range ;
			getAroundRect_tmp[ 2 ] = w + range * 2 ;
			getAroundRect_tmp[ 3 ] = h + range * 2 ;
			return getAroundRect_tmp ;
		}

		/// <summary>
		/// Logs a visit for models with flag 16384. A new record goes to the front of the current
		/// month's list when the visitor differs from the last one or the last record's month list
		/// is empty; otherwise the front record of the last visitor's month keeps the higher money
		/// and satisfaction. The highest charge and quality are updated, and money other than -1
		/// adds to this month's profit on both the building and its model.
		/// </summary>
		public void AddVisitorRecord( game.Human human , int money , int satisfaction ) {
			if( !model_.Check( 16384 ) ) {
				return ;
			}
			if( visitorRecord_ == null ) {
				return ;
			}

			int[] record = null;

			int month = apdat_.save_.ints[ 1 ] ;
			if( lastVisitorId_ == -1
			||  lastVisitorId_ != human.id_
			|| ((Vector) visitorRecord_[ lastVisitorMonth_ ] ).Size() == 0 ) {//新規
				record = new int[ 3 ];
				record[ VRECORD_CHARA ] = human.characterIndex_ ;
				record[ VRECORD_MONEY ] = money ;
				record[ VRECORD_SATISFACTION ] = satisfaction ;

				visitorRecord_[ month ].InsertElementAt( record , 0 );
			} else {//上書き（値段と満足度が上回るならば）
				// A returning visitor updates the record in lastVisitorMonth_, even if the current
				// month has moved on. Example: stored money 300 with new money 500 gives 500; new
				// money 200 keeps 300.
				record = (int[]) visitorRecord_[ lastVisitorMonth_ ].FirstElement();
				if( record[ VRECORD_MONEY ] < money ) {
					record[ VRECORD_MONEY ] = money ;
				}
				if( record[ VRECORD_SATISFACTION ] < satisfaction ) {
					record[ VRECORD_SATISFACTION ] = satisfaction ;
				}
			}

			//記録IDの更新
			lastVisitorId_ = human.id_ ;
			lastVisitorMonth_ = month ;

			//最高料金
			if( highestCharge_ < money ) {
				highestCharge_ = money ;
			}

			//最高評価
			if( highestQuality_ < satisfaction ) {
				highestQuality_ = satisfaction ;
			}

			//当月の収入
			if( money != -1 ) {
				model_.thisMonthProfit_ += money ;
				thisMonthProfit_ += money ;
			}
		}

		/// <summary>
		/// Clears one month's list; month must be in 0 to 11.
		/// </summary>
		public void RemoveVisitorRecord( int month ) {
			if( visitorRecord_ != null ) {
				visitorRecord_[ month ].RemoveAllElements() ;
			}
		}

		public void ClearVisitorRecord() {
			if( visitorRecord_ == null ) {
				return ;
			}

			for( int i = 0 ; i < visitorRecord_.Length ; i ++ ) {
				visitorRecord_[ i ].RemoveAllElements() ;
			}
		}

		public void SetFukidashi( int id , int time ) {
			SetFukidashi( id , time , false ) ;
		}

		/// <summary>
		/// Shows bubble id for time ticks on the logic channel, or on the draw channel when draw is
		/// true. An expired bubble is cleared first so that any id can replace it; a running bubble
		/// is replaced only when CheckFukidashiPriority accepts the new id against it. The building
		/// list is refreshed even when the new bubble is rejected.
		/// </summary>
		public void SetFukidashi( int id , int time , bool draw ) {
			if( drawFukidashiTime_ >= drawFukidashiTimeMax_ ) {
				drawFukidashiNo_ = -1 ;
			}
			if( fukidashiTime_ >= fukidashiTimeMax_ ) {
				fukidashiNo_ = -1 ;
			}

			if( draw ) {
				if( apdat_.CheckFukidashiPriority( id , drawFukidashiNo_ ) ) {
					drawFukidashiNo_ = id ;
					drawFukidashiTimeMax_ = time ;
					drawFukidashiTime_ = 0 ;
				}
			} else {
				if( apdat_.CheckFukidashiPriority( id , fukidashiNo_ ) ) {
					fukidashiNo_ = id ;
					fukidashiTimeMax_ = time ;
					fukidashiTime_ = 0 ;
				}
			}

			map_.UpdateBuildingList( this ) ;
		}

		/// <summary>
		/// Lists buildings of the models in Character.interestsFacilitys_ found by a route search
		/// limited by distance, with this building left out when excludeOwn is set. Each row holds
		/// the building's index in map_.buildings_ and its route cost divided by 10, so a cost of
		/// 47 gives 4. A building reached through several of its chips appears once, with the
		/// distance of the first chip met.
		/// </summary>
		public int[][] GetAroundBuildings( int distance , bool excludeOwn ) {
			Map.RouteNode[][] nodes = map_.GetRouteMapDFS( mapchip_.deck_ , mapchip_.xi_ , mapchip_.yi_ , distance , null ) ;

			Vector destBuildings = new Vector() ;
			for( int i = 0 ; i < Character.interestsFacilitys_.Length ; i ++ ) {
				ChipModel model = apdat_.chipModels_[ Character.interestsFacilitys_[ i ] ] ;
				for( int j = 0 ; j < ( (java.util.Vector) map_.modelTable_[ model.id_ ] ).Size() ; j ++ ) {
					object building = ( (java.util.Vector) map_.modelTable_[ model.id_ ] ).ElementAt( j ) ;
					if( excludeOwn && building == this ) {
						continue ;
					}

					destBuildings.AddElement( building ) ;
				}
			}

			MapChip[] linker = apdat_.AdjustLinkedBuildings( map_ , apdat_.BuildingVectorToArray( destBuildings ) , nodes , false ) ;
			Vector buildings = new Vector() ;
			Vector dists = new Vector() ;
			for( int i = 0 ; i < linker.Length ; i ++ ) {
				MapChip mapChip = linker[ i ] ;
				Building building = mapChip.GetBuilding() ;

				bool isBuilding = true ;
				for( int j = buildings.Size() - 1 ; j >= 0 && isBuilding ; j -- ) {
					if( buildings.ElementAt( j ) == building ) {
						isBuilding = false ;
					}
				}

				if( isBuilding ) {
					//同一の多マップチップ施設を確認していなければ
					buildings.AddElement( building ) ;
					dists.AddElement( new JInteger( apdat_.GetNearNeighborNode( map_ , nodes , mapChip.deck_ , mapChip.xi_ , mapChip.yi_ , 0 ).cost_ / 10 ) ) ;
				}
			}

			int[][] ret = JTool.MakeArray<int[][]>( new int[]{ buildings.Size() , 2 } ) ;
			for( int i = 0 ; i < ret.Length ; i ++ ) {
				ret[ i ][ AROUND_BUILDING ] = map_.buildings_.IndexOf( buildings.ElementAt( i ) ) ;
				ret[ i ][ AROUND_DISTANCE ] =  ( (JInteger) dists.ElementAt( i ) ).IntValue() ;
			}

			return ret ;
		}

		/// <summary>
		/// Recomputes bonusList_ in three passes: location bonuses from model.locationTable_,
		/// thinned by group and summed into locationRank_; then combination bonuses from the
		/// surrounding chips; then any bonus applied here whose state_ is 0 moves to state 1. While
		/// the building is under construction every flag stays 0. It must run before
		/// UpdateAttraction and UpdateAffinity, which read bonusList_.
		/// </summary>
		public void UpdateBonus( bool show ) {
			ChipModel model = model_ ;
			if( bonusList_ == null ) {//普通の土地にある場合は初期化しない
				return ;
			}

			for( int i = 0 ; i < bonusList_.Length ; i ++ ) {
				bonusList_[ i ] = 0 ;
			}

			if( IsConstructing() ) {//建築中は対象外
				return ;
			}

			MapChip[][] mapchips = map_.GetDeckMapChips( mapchip_.deck_ ) ;

			// floor counts decks from the open deck, starting at 1; with open deck 2, deck 3 is
			// floor 2. A bonus with a non-empty deck_ list applies only on the floors it lists.
			int floor = mapchip_.deck_ - map_.GetOpenDeck() + 1 ;
			for( int i = 0 ; i < model.locationTable_.Length ; i ++ ) {
				BonusData data = apdat_.bonusData_[ model.locationTable_[ i ] ] ;

				if( data.deck_.Length > 0 && AppData.SearchInteger( data.deck_ , floor ) == -1 ) {
					continue ;
				}
					
				// Place codes: 0 fails outdoors, 1 fails indoors, 2 needs the highest-numbered
				// deck, 3 needs a lower deck, 4 needs a type 0 building with a model 115 passage
				// beside it, and 5 needs a model 108, 109 or 110 chip to the left or right, a 108
				// or 109 without a ground model above, or a 109 below. Every listed code must
				// hold.
				bool satisfaction = true ;

				//フロア条件
				for( int j = 0 ; j < data.place_.Length && satisfaction ; j ++ ) {
					int place = data.place_[ j ] ;

					if( place == 0 ) {
						if( mapchip_.CheckOutdoor() ) {
							satisfaction = false ;
						}
					} else if( place == 1 ) {
						if( mapchip_.CheckIndoor() ) {
							satisfaction = false ;
						}
					} else if( place == 2 ) {
						if( mapchip_.deck_ < map_.deck_.Length - 1 ) {
							satisfaction = false ;
						}
					} else if( place == 3 ) {
						if( mapchip_.deck_ >= map_.deck_.Length - 1 ) {
							satisfaction = false ;
						}
					} else if( place == 4 ) {
						satisfaction = false ;
						if( model.type_ == 0 ) {
							//右に通行マスがある
							if( map_.CheckDataRange( mapchip_.deck_ , mapchip_.xi_ + 1 , mapchip_.yi_ ) ) {
								MapChip mapChip = mapchips[ mapchip_.yi_ ][ mapchip_.xi_ + 1 ] ;
								if( mapChip != null && mapChip.GetModelId() == 115 ) {
									satisfaction = true ;
								}
							}
							//左に通行マスがある
							if( map_.CheckDataRange( mapchips_[ 0 ][ 0 ].deck_ , mapchips_[ 0 ][ 0 ].xi_ - 1 , mapchips_[ 0 ][ 0 ].yi_ ) ) {
								MapChip mapChip = mapchips[ mapchips_[ 0 ][ 0 ].yi_ ][ mapchips_[ 0 ][ 0 ].xi_ - 1 ] ;
								if( mapChip != null && mapChip.GetModelId() == 115 ) {
									satisfaction = true ;
								}
							}
						}
					} else if( place == 5 ) {
						satisfaction = false ;
						//右
						if( map_.CheckDataRange( mapchip_.deck_ , mapchip_.xi_ + 1 , mapchip_.yi_ ) ) {
							MapChip mapChip = mapchips[ mapchip_.yi_ ][ mapchip_.xi_ + 1 ] ;
							if( mapChip != null ) {
								if( mapChip.GetModelId() == 108
								||  mapChip.GetModelId() == 110
								||  mapChip.GetModelId() == 109 ) {
									satisfaction = true ;
								}
							}
						}
						//左
						if( map_.CheckDataRange( mapchips_[ 0 ][ 0 ].deck_ , mapchips_[ 0 ][ 0 ].xi_ - 1 , mapchips_[ 0 ][ 0 ].yi_ ) ) {
							MapChip mapChip = mapchips[ mapchips_[ 0 ][ 0 ].yi_ ][ mapchips_[ 0 ][ 0 ].xi_ - 1 ] ;
							if( mapChip != null ) {
								if( mapChip.GetModelId() == 108
								||  mapChip.GetModelId() == 110
								||  mapChip.GetModelId() == 109 ) {
									satisfaction = true ;
								}
							}
						}
						//上
						if( map_.CheckDataRange( mapchips_[ 0 ][ 0 ].deck_ , mapchips_[ 0 ][ 0 ].xi_ , mapchips_[ 0 ][ 0 ].yi_ - 1 ) ) {
							MapChip mapChip = mapchips[ mapchips_[ 0 ][ 0 ].yi_ - 1 ][ mapchips_[ 0 ][ 0 ].xi_ ] ;
							if( mapChip != null ) {
								if( mapChip.GetModelId() == 108
								||  mapChip.GetModelId() == 109 ) {
									if( mapChip.groundModel_ == -1 ) {
										satisfaction = true ;
									}
								}
							}
						}
						//下
						if( map_.CheckDataRange( mapchip_.deck_ , mapchip_.xi_ , mapchip_.yi_ + 1 ) ) {
							MapChip mapChip = mapchips[ mapchip_.yi_ + 1 ][ mapchip_.xi_ ] ;
							if( mapChip != null && mapChip.GetModelId()== 109 ) {
								satisfaction = true ;
							}
						}

					}
				}

				if( !satisfaction ) {
					continue ;
				}

				bonusList_[ data.id_ ] = 1 ;
			}

			//同一グループの情報を排除する
			for( int i = - 1 + bonusList_.Length ; i >= 0 ; i -- ) {
				if( bonusList_[ i ] == 0 ) {
					continue ;
				}

				BonusData data = apdat_.bonusData_[ i ] ;
				if( data.locationGroup_ == -1 ) {
					continue ;//グループ属性を持っていない
				}

				for( int j = - 1 + i ; j >= 0 ; j -- ) {
					if( bonusList_[ i ] == 1 && apdat_.bonusData_[ j ].locationGroup_ == data.locationGroup_ ) {
						bonusList_[ j ] = 0 ;
					}
				}
			}

			// Rank is total score * 2 / locationMaxTotalScore_. Example: 30 of 40 gives 60/40 = 1
			// (RANK_B), 40 of 40 gives RANK_A, and a total of 0 leaves -1.
			int oldRank = locationRank_ ;

			//ロケーションランク設置
			int totalScore = 0 ;
			for( int i = 0 ; i < model.locationTable_.Length ; i ++ ) {
				int id = model.locationTable_[ i ] ;
				if( bonusList_[ id ] == 0 ) {
					continue ;
				}
				totalScore += model.locationScore_[ i ] ;
			}

			locationRank_ = -1 ;
			if( totalScore > 0 ) {
				locationRank_ = totalScore * 2 / model.locationMaxTotalScore_ ;
			}

			// A changed rank shows bubble 32 + rank when show is set. If save_.ints[66] is
			// positive and event 187 has not yet run, the first applied type 0 bonus with a
			// positive speck_[2] triggers that event.
			if( locationRank_ != -1 && oldRank != locationRank_ && show ) {
				SetFukidashi( 32 + locationRank_ , FUKIDASHI_HEIGHT , true ) ;
				if( apdat_.save_.ints[ 66 ] > 0 ) {
					if( !apdat_.CheckAlreadyEvent( 187 ) ) {
						for( int i = 0 ; i < bonusList_.Length ; i ++ ) {
							if( apdat_.bonusData_[ i ].type_ == 0 && bonusList_[ i ] == 1 && apdat_.bonusData_[ i ].speck_[ 2 ] > 0 ) {
								apdat_.ExecEvent( 187 , apdat_.save_.strs[ 0 ] + "\t" + model.name_ + "\t" + MyFormBase.LT( "<0>设施" , apdat_.bonusData_[ i ].name_ ) , null );
								break ;
							}
						}
					}
				}
			}

			// Counts by model id of the chips within AROUND_RANGE, held in the shared
			// GetAroundChips buffer.
			int[] surrondings = GetAroundChips( AROUND_RANGE ) ;

			//施設コンボチェック
			if( updateCombinations_tmp == null ) {
				updateCombinations_tmp = new int[ apdat_.chipModels_.Length ] ;
			}
			for( int i = 0 ; i < surrondings.Length ; i ++ ) {
				updateCombinations_tmp[ i ] = 0 ;
			}

			// Combination bonuses have a type_ other than 0; type 2 ones also need a state other
			// than 1 and a satisfied eventTerm_.
			for( int i = 0 ; i < apdat_.bonusData_.Length ; i ++ ) {
				BonusData data = apdat_.bonusData_[ i ] ;

				if( data.type_ == 0 ) {
					continue ;//無視
				}

				if( data.type_ == 2 ) {
					if( data.state_ == 1 || !apdat_.CheckTermScript( data.eventTerm_ ) ) {
						continue ;
					}
				}

				// A building that is not one of the bonus's facilities_ can still qualify when the
				// bonus has flag 1 and lists its model in aroundFacility_; it then stands in for
				// the main facility, so its own entry is counted as facilities_[0].
				bool active = false ;
				if( AppData.SearchInteger( data.facilities_ , model.id_ ) == -1 ) {
					//本体でなければ
					if( data.Check( 1 ) ) {
						for( int j = 0 ; j < data.aroundFacility_.Length ; j ++ ) {
							if( data.aroundFacility_[ j ][ 0 ] == model.id_ ) {
								active = true ;
							}
						}
					}

					if( !active ) {
						continue ;
					}
				}

				//条件をクリアしているか
				bool condition = true ;
				// First pass: every required model must be present at least once.
				for( int j = 0 ; j < data.aroundFacility_.Length ; j ++ ) {
					int jId = data.aroundFacility_[ j ][ 0 ] ;
					if( jId == model.id_ && active ) {
						jId = data.facilities_[ 0 ] ;
					}

					if( surrondings[ jId ] == 0 ) {
						condition = false ;
					}
				}

				if( !condition ) {
					continue ;
				}

				//数をクリア
				condition = true ;
				JSystem.Arraycopy( surrondings , 0 , updateCombinations_tmp , 0 ,  surrondings.Length ) ;
				for( int j = 0 ; j < data.aroundFacility_.Length ; j ++ ) {
					int jId = data.aroundFacility_[ j ][ 0 ] ;
					if( jId == model.id_ && active ) {
						jId = data.facilities_[ 0 ] ;
					}

					if( updateCombinations_tmp[ jId ] < data.aroundFacility_[ j ][ 1 ] ) {
						condition = false ;
					}
					updateCombinations_tmp[ jId ] -= data.aroundFacility_[ j ][ 1 ] ;
				}

				if( condition ) {
					bonusList_[ i ] = 1 ;
				}
			}

			//条件をクリアしたボーナスを出現させる
			for( int i = 0 ; i < bonusList_.Length ; i ++ ) {
				if( bonusList_[ i ] > 0 && apdat_.bonusData_[ i ].state_ == 0 ) {
					apdat_.bonusData_[ i ].ChangeState( 1 ) ;
				}
			}
		}

		/// <summary>
		/// Height counts as 0 while under construction.
		/// </summary>
		public int GetHeight() {
			if( IsConstructing() ) {//建築途中は対象外
				return 0 ;
			}

			ChipModel model = model_ ;
			return model.height_ ;
		}

		public int[] GetAroundChips() {
			return GetAroundChips( 1 , false ) ;
		}

		public int[] GetAroundChips( int range ) {
			return GetAroundChips( range , false ) ;
		}

		/// <summary>
		/// Counts, per model id, the chips in the border band of the GetAroundRect square: the
		/// chip's model, a building model on the chip that differs from it, and the ground model of
		/// a space chip. Cells outside the lot, empty or under construction are skipped, and each
		/// cell is counted once. With excludeDouble a building counts once however many of its
		/// chips are in range. Returns the shared getAroundChips_tmp buffer.
		/// </summary>
		public int[] GetAroundChips( int range , bool excludeDouble ) {
			MapChip[][] mapchips = map_.GetDeckMapChips( mapchip_.deck_ ) ;

			if( getAroundChips_tmp == null ) {
				getAroundChips_tmp = new int[ apdat_.chipModels_.Length ] ;
			}
			for( int i = 0 ; i < getAroundChips_tmp.Length ; i ++ ) {
				getAroundChips_tmp[ i ] = 0 ;
			}

			if( getAroundChips_check == null ) {
				getAroundChips_check = JTool.MakeArray<bool[][]>( new int[]{ 100 , 100 } ) ;
			}
			for( int i = 0 ; i < mapchips.Length ; i ++ ) {
				for( int j = 0 ; j < mapchips[ i ].Length ; j ++ ) {
					getAroundChips_check[ i ][ j ] = false ;
				}
			}

			int[] range1 = GetAroundRect( range ) ;

			Vector excludeDoubleBuildings = null ;
			if( excludeDouble ) {
				excludeDoubleBuildings = new Vector() ;
			}

			for( int i = 0 ; i < range1[ 3 ] ; i ++ ) {
				for( int j = 0 ; j < range1[ 2 ] ; j ++ ) {
					// Interior cells are skipped: with range 2 the outer two rings remain, and
					// with range 1 a 1x1 model's 3x3 square loses only its centre.
					if( ( range / 2 ) < i && i < range1[ 3 ] - range && ( range / 2 ) < j && j < range1[ 2 ] - range ) {
						//面積の計算外を行く
						continue ;
					}

					int x = range1[ 0 ] + j ;
					int y = range1[ 1 ] + i ;

					if( !map_.CheckLot( mapchip_.deck_ , (int) x , (int) y ) ) {
						continue ;
					}

					if( mapchips[ (int) y ][ (int) x ] == null || mapchips[ (int) y ][ (int) x ].IsConstructing() ) {
						continue ;
					}

					if( getAroundChips_check[ (int) y][ (int) x ] ) {
						continue ;//もう確認ずみ
					}
					getAroundChips_check[ (int) y ][ (int) x ] = true ;

					MapChip mapChip = mapchips[ (int) y ][ (int) x ] ;

					ChipModel model = mapChip.GetModel() ;
					if( model != null ) {
						bool enabled = true ;

						Building building = mapChip.GetBuilding() ;

						if( excludeDouble && building != null ) {
							if( excludeDoubleBuildings.IndexOf( building ) != -1 ) {
								enabled = false ;
							} else {
								excludeDoubleBuildings.AddElement( building ) ;
							}
						}

						if( enabled ) {
							getAroundChips_tmp[ model.id_ ] ++ ;
						}
					}

					// A building whose model differs from the chip's model is also counted under
					// its own model id.
					Building mp = mapChip.GetBuilding() ;
					if( mp != null && mp.model_ != model ) {
						bool enabled = true ;

						if( excludeDouble ) {
							if( excludeDoubleBuildings.IndexOf( mp ) != -1 ) {
								enabled = false ;
							} else {
								excludeDoubleBuildings.AddElement( mp ) ;
							}
						}

						if( enabled ) {
							getAroundChips_tmp[ mp.model_.id_ ] ++ ;
						}
					}

					//空地
					if( mapChip.CheckSpace() & ( mapChip.groundModel_ != -1 ) ) {
						getAroundChips_tmp[ mapChip.groundModel_ ] ++ ;
					}
				}
			}

			return getAroundChips_tmp ;
		}

		/// <summary>
		/// Total number of records across all months; 0 when there are no records.
		/// </summary>
		public int GetVisitorRecordNum() {
			int num = 0 ;
			if( visitorRecord_ != null ) {
				for( int i = 0 ; i < visitorRecord_.Length ; i ++ ) {
					if( visitorRecord_[ i ] != null ) {
						num += visitorRecord_[ i ].Size()  ;
					}
				}
			}

			return num ;
		}



		/// <summary>
		/// Rebuilds the link tables from a route search that starts at the anchor. Each building is
		/// found through its anchor chip only, and the smallest route cost divided by 10 seen for
		/// it is kept, grouped by model id. Stairway links are the buildings with flag 8388608 from
		/// those groups, plus the cells just left and right of the footprint on the deck above for
		/// models 116 and 117, and plus a model 116 or 117 one chip left or right on the deck below
		/// for model 1; these extra links all have distance 0.
		/// </summary>
		private void UpdateLinkInfo() {
			Vector[] linkedBuildings = new Vector[ apdat_.chipModels_.Length ] ;

			int deck = mapchip_.deck_ ;
			MapChip[][] mapchips = map_.deck_[ mapchip_.deck_ ].mapchips_ ;

			//経路からリンクする建物を検索する
			Map.RouteNode[][] nodes = map_.GetRouteMapDFS( mapchip_.deck_ , mapchip_.xi_ , mapchip_.yi_ ) ;
			for( int i = 0 ; i < nodes.Length ; i ++ ) {
				for( int j = 0 ; j < nodes[ i ].Length ; j ++ ) {
					Map.RouteNode nearNode = apdat_.GetNearNeighborNode( map_ , nodes , deck , j , i , 0 ) ;

					// Cells the route search did not reach have no near node and are skipped.
					if( nearNode == null || mapchips[ i ][ j ] == null ) {
						continue ;
					}

					Building building = mapchips[ i ][ j ].GetBuilding() ;
					if( building == null || building.mapchip_ != mapchips[ i ][ j ] ) {
						continue ;
					}

					int modelId = building.model_.id_ ;
					if( linkedBuildings[ modelId ] == null ) {
						linkedBuildings[ modelId ] = new Vector() ;
					}


					//一番近い距離を調べている
					int memDir = nearNode.cost_ / 10 ;
					bool memory = false ;
					for( int k = 0 ; k < linkedBuildings[ modelId ].Size() ; k ++ ) {
						object[] mem = (object[]) linkedBuildings[ modelId ].ElementAt( k ) ;
						if( mem[ 0 ] == building ) {
							memory = true ;

							int memCostDir = ( (JInteger) mem[ 1 ] ).IntValue() ;
							if( memDir < memCostDir ) {
								mem[ 1 ] = new JInteger( memDir ) ;
							}

							break ;
						}
					}

					if( !memory ) {
						linkedBuildings[ modelId ].AddElement( new object[]{ building , new JInteger( memDir ) } ) ;
					}
				}
			}

			// Flattened into arrays indexed by model id; models without links keep empty arrays.
			linkBuildings_ = JTool.MakeArray<Building[][]>( new int[]{ linkedBuildings.Length , 0 } ) ;
			linkBuildingsDist_ = JTool.MakeArray<int[][]>( new int[]{ linkedBuildings.Length , 0 } ) ;
			for( int i = 0 ; i < linkedBuildings.Length ; i ++ ) {
				if( linkedBuildings[ i ] == null ) {
					continue ;
				}

				Vector buildings = linkedBuildings[ i ] ;
				linkBuildings_[ i ] = new Building[ buildings.Size() ] ;
				linkBuildingsDist_[ i ] = new int[ buildings.Size() ] ;
				for( int j = 0 ; j < buildings.Size() ; j ++ ) {
					object[] set = (object[]) buildings.ElementAt( j ) ;
					linkBuildings_[ i ][ j ] = (Building) set[ 0 ] ;
					linkBuildingsDist_[ i ][ j ] = ( (JInteger) set[ 1 ] ).IntValue() ;
				}
			}


			Vector stairways = new Vector() ;

			for( int i = 0 ; i < linkBuildings_.Length ; i ++ ) {
				if( linkBuildings_[ i ] == null || apdat_.chipModels_[ i ] == null || !apdat_.chipModels_[ i ].Check( 8388608 ) ) {
					continue ;
				}

				for( int j = 0 ; j < linkBuildings_[ i ].Length ; j ++ ) {
					if( linkBuildings_[ i ][ j ] != null ) {
						stairways.AddElement( new object[]{ linkBuildings_[ i ][ j ] , new JInteger( linkBuildingsDist_[ i ][ j ] ) } ) ;
					}
				}
			}

			//上下の階段
			Building linker = null ;
			int id = model_.id_ ;
			int leftedX = mapchips_[ 0 ][ 0 ].xi_ ;
			int leftedY = mapchips_[ 0 ][ 0 ].yi_ ;
			int width = mapchips_[ 0 ].Length ;
			int height = mapchips_.Length ;
			if( id == 116 ||
					id == 117 ) {
				MapChip[][] deckMapChips = map_.deck_[ mapchip_.deck_ + 1 ].mapchips_ ;

				// leftedX - 1 and leftedX + width are the cells just outside the footprint's left
				// and right edges.
				linker = deckMapChips[ leftedY ][ leftedX - 1 ].GetBuilding() ;
				if( linker != null ) {
					stairways.AddElement( new object[]{ linker , new JInteger( 0 ) } ) ;
				}

				linker = deckMapChips[ leftedY ][ leftedX + width ].GetBuilding() ;
				if( linker != null ) {
					stairways.AddElement( new object[]{ linker , new JInteger( 0 ) } ) ;
				}
			}

			if( id == 1 ) {
				MapChip[][] deckMapChips = map_.deck_[ mapchip_.deck_ - 1 ].mapchips_ ;

				int[] getterX = new int[]{ - 1 , + 1 } ;//下の階の左と右をそれぞれ調べる
				for( int i = 0 ; i < getterX.Length ; i ++ ) {
					linker = deckMapChips[ leftedY ][ leftedX + getterX[ i ] ].GetBuilding() ;
					if( linker != null ) {
						if( linker.model_.id_ == 116 ) {
							stairways.AddElement( new object[]{ linker , new JInteger( 0 ) } ) ;
						} else if( linker.model_.id_ == 117 ) {
							stairways.AddElement( new object[]{ linker , new JInteger( 0 ) } ) ;
						}
					}
				}
			}

			linkStairways_ = new Building[ stairways.Size() ] ;
			linkStairwaysDist_ = new int[ stairways.Size() ] ;
			for( int i = 0 ; i < linkStairways_.Length ; i ++ ) {
				object[] set = (object[]) stairways.ElementAt( i ) ;
				linkStairways_[ i ] = (Building) set[ 0 ] ;
				linkStairwaysDist_[ i ] = ( (JInteger) set[ 1 ] ).IntValue() ;
			}

			//リフレッシュした
			invalidLinkInfo_ = false ;
		}

		/// <summary>
		/// Recomputes the link tables only when they are marked invalid and construction has
		/// finished, and returns whether it did. While construction runs, the getters return the
		/// arrays as they stand.
		/// </summary>
		private bool CheckLinkInfo() {
			if( !invalidLinkInfo_ ) {
				return false ;
			}
			if( IsConstructing() ) {
				return false ;
			}

			UpdateLinkInfo() ;

			return true ;
		}

		public bool CheckUpStairway2() {
			return model_.id_ == 116 || model_.id_ == 117 ;
		}

		public bool CheckDownStairway2() {
			return model_.id_ == 1 ;
		}

		public int[][] GetLinkBuildingsDist() {
			CheckLinkInfo() ;
			return linkBuildingsDist_ ;
		}

		public Building[][] GetLinkBuildings() {
			CheckLinkInfo() ;
			return linkBuildings_ ;
		}

		public int[] GetLinkStairwaysDist() {
			CheckLinkInfo() ;
			return linkStairwaysDist_ ;
		}

		public Building[] GetLinkStairways() {
			CheckLinkInfo() ;
			return linkStairways_ ;
		}



		/// <summary>
		/// Screen position of node index: the anchor's isometric position plus the node's offsets
		/// in slots 2 and 3. Returns the shared getNodePosition_tmp buffer.
		/// </summary>
		public int[] GetNodePosition( int index ) {
			ChipModel model = model_ ;

			int[] node = model.nodes_[ index ] ;
			int[] isometric = apdat_.GetIsometric( mapchip_.xi_ , mapchip_.yi_ ) ;

			getNodePosition_tmp[ 0 ] = isometric[ 0 ] + node[ 2 ] ;
			getNodePosition_tmp[ 1 ] = isometric[ 1 ] + node[ 3 ] ;

			return getNodePosition_tmp ;
		}

		/// <summary>
		/// Weight class of cell (x, y) in a w by h scan square, where a higher class is weaker: 4
		/// for corners, 3 beside the corners on the outer ring, 2 elsewhere on that ring, 1 for the
		/// inner ring's corners and 0 for the rest. UpdateAttraction divides by 1, 2, 4, 8 or 10
		/// for classes 0 to 4. Example in a 5x5 square: (0,0) gives 4, (1,0) 3, (2,0) 2, (1,1) 1
		/// and (1,2) 0.
		/// </summary>
		public static int GetAttractionEffectPower( int x , int y , int w , int h ) {
			if( y == 0 || y == h - 1 ) {
				if( x == 0 || x == w - 1 ) {
					return 4 ;
				} else if( x == 1 || x == w - 2 ) {
					return 3 ;
				}
				return 2 ;
			} else if( x == 0 || x == w - 1 ) {
				if( y == 1 || y == h - 2 ) {
					return 3 ;
				}
				return 2 ;
			} else if( y == 1 || y == h - 2 ) {
				if( x == 1 || x == w - 2 ) {
					return 1 ;
				}
				return 0 ;
			} else if( x == 1 || x == w - 2 ) {
				return 0 ;
			}

			return 0 ;
		}
		
		/// <summary>
		/// Recomputes attraction_ and returns it; the value is 0 while under construction. Every
		/// model starts from its own indoor or outdoor value plus extraAttraction_. Models with
		/// flag 16384 also add the item charm, weighted values of surrounding chips (models with
		/// flag 262144 or of type 1, and ground models of space chips) and speck_[2] of every
		/// applied bonus. Example: a neighbour worth 40 in a corner cell adds 40/10 = 4.
		/// </summary>
		public int UpdateAttraction( bool show ) {
			int oldAttraction = attraction_ ;

			attraction_ = 0 ;
			if( IsConstructing() ) {
				return attraction_ ;
			}

			MapChip[][] mapChips = map_.GetDeckMapChips( mapchip_.deck_ ) ;

			ChipModel model = model_ ;

			if( Check( 16384 ) ) {
				int[] array = GetAroundRect( AROUND_RANGE ) ;
				attraction_ += model.GetAttraction( mapchip_.CheckIndoor() ) ;
				attraction_ += extraAttraction_ ;

				if( specialSetting_ != -1 ) {
					attraction_ += apdat_.itemData_[ specialSetting_ ].specialSettingCharm_ ;
				}

				for( int i = 0 ; i < array[ 3 ] ; i ++ ) {
					for( int j = 0 ; j < array[ 2 ] ; j ++ ) {
						// Same border band as GetAroundChips with AROUND_RANGE.
						if( 1 < i && i < array[ 3 ] - 2 && 1 < j && j < array[ 2 ] - 2 ) {
							//面積の計算外を行く
							continue ;
						}

						int x = array[ 0 ] + j ;
						int y = array[ 1 ] + i ;

						if( !map_.CheckLot( mapchip_.deck_ , (int) x , (int) y ) ) {
							continue ;
						}

						if( mapChips[ (int) y ][ (int) x ] == null || mapChips[ (int) y ][ (int) x ].IsConstructing() ) {
							continue ;
						}

						MapChip mapChip = mapChips[ (int) y ][ (int) x ] ;

						ChipModel myModel = mapChip.GetModel() ;
						if( myModel != null ) {
							if( myModel.Check( 262144 ) || myModel.type_ == 1 ) {
								int attraction = myModel.GetAttraction( mapChips[ (int) y ][ (int) x ].CheckIndoor() ) ;
								
								int effect = GetAttractionEffectPower( j , i , array[ 2 ] , array[ 3 ] ) ;
								if( effect == 0 ) {
									attraction /= 1 ;
								} else if( effect == 1 ) {
									attraction /= 2 ;
								} else if( effect == 2 ) {
									attraction /= 4 ;
								} else if( effect == 3 ) {
									attraction /= 8 ;
								} else if( effect == 4 ) {
									attraction /= 10 ;
								}

								attraction_ += attraction ;
							}
						}

						if( mapChip.CheckSpace() && mapChip.groundModel_ != -1 ) {
							int attraction = apdat_.chipModels_[ mapChip.groundModel_ ].GetAttraction( mapChip.CheckIndoor() ) ;

							int effect = GetAttractionEffectPower( j , i , array[ 2 ] , array[ 3 ] ) ;
							if( effect == 0 ) {
								attraction /= 1 ;
							} else if( effect == 1 ) {
								attraction /= 2 ;
							} else if( effect == 2 ) {
								attraction /= 4 ;
							} else if( effect == 3 ) {
								attraction /= 8 ;
							} else if( effect == 4 ) {
								attraction /= 10 ;
							}
							attraction_ += attraction ;
						}
					}
				}

				//ロケーションボーナス
				for( int i = 0 ; i < bonusList_.Length ; i ++ ) {
					if( bonusList_[ i ] == 0 ) {
						continue ;
					}
					
					BonusData data = apdat_.bonusData_[ i ] ;
					attraction_ += data.speck_[ 2 ] ;
				}

				// Event 188 fires the first time attraction reaches 20.
				if( !apdat_.CheckAlreadyEvent( 188 ) ) {
					if( attraction_ >= 20 ) {
						apdat_.ExecEvent( 188 , GetName(), null);
					}
				}
			} else {
				attraction_ += model.GetAttraction( mapchip_.CheckIndoor() ) ;
				attraction_ += extraAttraction_ ;
			}

			// Bubble 10 marks a rise and 11 a fall; neither shows after the first computation,
			// when the old value is 0.
			if( show && oldAttraction > 0 ) {
				if( oldAttraction < attraction_ ) {
					SetFukidashi( 10 , 20, true ) ;
				} else if( oldAttraction > attraction_ ) {
					SetFukidashi( 11 , 20, true ) ;
				}
			}

			// The highest attraction among models with flags 16384 and 65536 is recorded in
			// save_.ints[33], with the building's display name in strs[5]; a tie also overwrites.
			if( Check( 16384 )
			&&  Check( 65536 )
			&&  apdat_.save_.ints[ 33 ] <= attraction_ ) {
				apdat_.save_.ints[ 33 ] = attraction_ ;
				if( isNameChange_ ) {
					apdat_.save_.strs[ 5 ] = name_ ;
				} else {
					apdat_.save_.strs[ 5 ] = model.name_ + " " + name_ ;
				}
			}

			return attraction_ ;
		}

		//相性
		public void UpdateAffinity( bool show ) {
			// Rebuilds affinities_ from the model's base values plus every applied bonus's
			// affinity_, each sum capped at 50, then holds all slots but the last at or above the
			// model base. It needs bonusList_ to be current, so UpdateBonus runs first. Example: a
			// base of 30 with bonuses of +15 and +10 becomes 45 and then 50.
			if( !Check( 16384 ) ) {
				return ;
			}

			// The old sum, leaving out the last slot, is kept for the bubble comparison below.
			int oldSum = 0 ;
			for( int i = 0 ; i < affinities_.Length - 1 ; i ++ ) {
				oldSum += affinities_[ i ] ;
			}

			for( int i = 0 ; i < affinities_.Length ; i ++ ) {
				affinities_[ i ] = 0 ;
			}

			if( IsConstructing() ) {//建築中は対象外
				return ;
			}

			ChipModel model = model_ ;

			for( int i = 0 ; i < affinities_.Length ; i ++ ) {
				affinities_[ i ] = model.affinities_[ i ] ;
			}

			for( int i = 0 ; i < bonusList_.Length ; i ++ ) {
				if( bonusList_[ i ] == 0 ) {
					continue ;
				}
				BonusData data = apdat_.bonusData_[ i ] ;
				for( int j = 0 ; j < data.affinity_.Length ; j ++ ) {
					affinities_[ j ] = (short) AppData.ClampMax( affinities_[ j ] + data.affinity_[ j ] , 50 ) ;
				}
			}

			//ステージの状態
			if( model_.id_ == 138 && specialSetting_ != -1 && apdat_.itemData_[ specialSetting_ ].data_[ 0 ][ 0 ] == 1 ) {
				affinities_[ 0 ] = (short) AppData.ClampMax( affinities_[ 0 ] + 20 , 50 ) ;
				affinities_[ 2 ] = (short) AppData.ClampMax( affinities_[ 2 ] + 20 , 50 ) ;
				affinities_[ 4 ] = (short) AppData.ClampMax( affinities_[ 4 ] + 20 , 50 ) ;
				affinities_[ 6 ] = (short) AppData.ClampMax( affinities_[ 6 ] + 20 , 50 ) ;
			}

			for( int i = 0 ; i < affinities_.Length - 1 ; i ++ ) {
				affinities_[ i ] = (short) AppData.ClampMin( (int) affinities_[ i ] , (int) model.affinities_[ i ] ) ;
			}

			int newSum = 0 ;

			for( int i = 0 ; i < affinities_.Length - 1 ; i ++ ) {
				newSum += affinities_[ i ] ;
			}

			// Bubble 12 marks a rise and 13 a fall, with no bubble when the old sum was 0.
			if( show && oldSum > 0 ) {
				if( oldSum < newSum ) {
					SetFukidashi( 12 , 20, true ) ;
				} else if( oldSum > newSum ) {
					SetFukidashi( 13 , 20, true ) ;
				}
			}
		}

		//ロケーション・魅力度・相性
		public void UpdateAroundInfluence( bool show ) {
			// Recomputes bonus, attraction and affinity in that order, since the last two read
			// bonusList_. The queued flag is cleared even without a map, the building is then
			// dequeued, and the values are computed only for buildings still in map_.buildings_.
			invalidAroundInfluence_ = false ;

			if( map_ == null ) {
				return ;
			}

			map_.invalidBuildings_.RemoveElement( this );
			if( map_.buildings_.IndexOf( this ) != -1 ) {//建物リストに登録されている
				UpdateBonus( show ) ;

				UpdateAttraction( show ) ;

				UpdateAffinity( show ) ;
			}
		}

		/// <summary>
		/// Drops every reference the building holds, emptying arrays and vectors first; afterwards
		/// map_ and model_ are null, so the other methods must not be called.
		/// </summary>
		public void Dispose() {
			map_ = null;
			name_ = null;
			model_ = null;
			mapchip_ = null;

			if( mapchips_ != null ) {
				for( int i = 0 ; i < mapchips_.Length ; i ++ ) {
					for( int j = 0 ; j < mapchips_[ i ].Length ; j ++ ) {
						mapchips_[ i ][ j ] = null ;
					}
					mapchips_[ i ] = null ;
				}

				mapchips_ = null;
			}

			if( humans_ != null ) {
				humans_.RemoveAllElements();
			}
			humans_ = null;

			if( visitorRecord_ != null ) {
				for( int i = 0 ; i < visitorRecord_.Length ; i ++ ) {
					if( visitorRecord_[ i ] != null ) {
						visitorRecord_[ i ].RemoveAllElements();
					}
					visitorRecord_[ i ] = null;
				}
				visitorRecord_ = null;
			}

			bonusList_ = null ;

			linkBuildingsDist_ = null;
			if( linkBuildings_ != null ) {
				for( int i = 0 ; i < linkBuildings_.Length ; i ++ ) {
					for( int j = 0 ; j < linkBuildings_[ i ].Length ; j ++ ) {
						linkBuildings_[ i ][ j ] = null ;
					}
					linkBuildings_[ i ] = null ;
				}
				linkBuildings_ = null;
			}

			linkStairwaysDist_ = null;
			if( linkStairways_ != null ) {
				for( int i = 0 ; i < linkStairways_.Length ; i ++ ) {
					linkStairways_[ i ] = null;
				}
				linkStairways_ = null;
			}

			if( nodeArgs_ != null ) {
				for( int i = 0 ; i < nodeArgs_.Length ; i ++ ) {
					nodeArgs_[ i ] = null ;
				}
				nodeArgs_ = null;
			}
			if( task_ != null ) {
				task_.RemoveAllElements() ;
			}
			task_ = null;

			affinities_ = null ;
		}

		/// <summary>
		/// Model starting charge plus GetChargeBonus.
		/// </summary>
		public int GetCharge() {
			ChipModel model = model_ ;
			return model.GetInitialCharge() + GetChargeBonus() ;
		}

		/// <summary>
		/// Sum of the building's and the model's extra charge, the attraction-based charge and the
		/// set item's price.
		/// </summary>
		public int GetChargeBonus() {
			ChipModel model = model_ ;
			int charge = extraCharge_ + model.extraCharge_ + GetAttractCharge() ;

			if( specialSetting_ != -1 ) {
				charge += apdat_.itemData_[ specialSetting_ ].specialSettingPrice_ ;
			}

			return charge ;
		}

		//建物の魅力度に応じたお客様からもらう金額
		public int GetAttractCharge() {
			// Turns attraction into money: attraction_ * 20, whose excess over the model charge,
			// then over 1.25 and 1.5 times it, is halved in turn, with the result floored to
			// hundreds. Example with attraction 100 and charge 1000: 2000 becomes 1500, then 1375,
			// stays under 1500 at the third step and ends as 1300.
			ChipModel model = model_ ;
			int attraction = attraction_ * 20 ;
			int direction = model.GetCharge() ;

			int tmp = model.GetCharge() ;
			if( tmp < attraction ) {
				attraction = tmp + ( attraction - tmp ) / 2 ;
			}

			tmp += direction / 4 ;
			if( tmp < attraction ) {
				attraction = tmp + ( attraction - tmp ) / 2 ;
			}

			tmp += direction / 4 ;
			if( tmp < attraction ) {
				attraction = tmp + ( attraction - tmp ) / 2 ;
            }

            //下二桁切り捨て
            attraction = (attraction / 100) * 100;

            return attraction;
		}

		public int GetQuality() {
			ChipModel model = model_ ;
			return model.GetInitialQuality() + GetQualityBonus() ;
		}

		public int GetQualityBonus() {
			ChipModel model = model_ ;
			int quality = extraQuality_ + model.extraQuality_ + GetAttractQuality() ;
			if( specialSetting_ != -1 ) {
				quality += apdat_.itemData_[ specialSetting_ ].specialSettingQuality_ ;
			}

			return quality ;
		}

		//建物の魅力度に応じた評価額
		public int GetAttractQuality() {
			// Applies the same halving steps to attraction_ itself against the model quality,
			// without the factor of 20 or the rounding. Example with attraction 30 and quality 10:
			// 20, then 16, then 15.
			ChipModel model = model_ ;

			int attraction = attraction_ ;
			int direction = model.GetQuality() ;

			int temp = direction ;
			if( temp < attraction ) {
				attraction = temp + ( attraction - temp ) / 2 ;
			}

			temp += direction / 4 ;
			if( temp < attraction ) {
				attraction = temp + ( attraction - temp ) / 2 ;
			}

			temp += direction / 4 ;
			if( temp < attraction ) {
				attraction = temp + ( attraction - temp ) / 2 ;
			}

			return attraction ;
		}

		/// <summary>
		/// Percent ratio for this character from AFFINITY_BONUS_RATIO by rank. Characters with flag
		/// 512 double the distance from 100: 103 becomes 106, while 50 gives 0 before ClampMin with
		/// 1; a ratio of 0 stays 0.
		/// </summary>
		public int GetAffinityBonus( Character chara ) {
			int aff = GetAffinityRank( chara ) ;
			int ratio = AFFINITY_BONUS_RATIO[ AppData.ClampMax( aff , AFFINITY_BONUS_RATIO.Length - 1 ) ] ;

			//ムード狙い
			if( chara.Check( 512 ) ) {
				if( ratio > 0 ) {
					ratio = AppData.ClampMin( ratio + ( ratio - 100 ) , 1 ) ;
				}
			}

			return ratio ;
		}

		/// <summary>
		/// Same calculation, using the model's base affinities instead of this building's current
		/// ones.
		/// </summary>
		public static int GetAffinityBonus( Character chara , int modelId ) {
			int aff = GetAffinityRank( chara , modelId ) ;
			int ratio = AFFINITY_BONUS_RATIO[ AppData.ClampMax( aff , AFFINITY_BONUS_RATIO.Length - 1 ) ] ;

			//ムード狙い
			if( chara.Check( 512 ) ) {
				if( ratio > 0 ) {
					ratio = AppData.ClampMin( ratio + ( ratio - 100 ) , 1 ) ;
				}
			}

			return ratio ;
		}

		/// <summary>
		/// Rank is the character's group value (indexed by hometown and gender, capped at 50)
		/// scaled by the age slot at 8 + age_ as a percent, then divided by 5. Example: group 40
		/// with age slot 75 gives 30, rank 6 and a ratio of 112.
		/// </summary>
		public int GetAffinityRank( Character chara) {
			int gender = AffinityData.GetAffinity( chara.hometown_ , chara.gender_ ) ;
			//０以上５０以内
			int management = AppData.ClampMax( affinities_[ gender ] , 50 ) ;
			management = management * affinities_[ 8 + chara.age_ ] / 100 ;

			return management / 5 ;
		}

		public static int GetAffinityRank( Character chara , int modelId) {
			ChipModel model = apdat_.chipModels_[ modelId ] ;
			int gender = AffinityData.GetAffinity( chara.hometown_ , chara.gender_ ) ;
			//０以上５０以内
			int management = AppData.ClampMax( model.affinities_[ gender ] , 50 ) ;
			management = management * model.affinities_[ 8 + chara.age_ ] / 100 ;

			return management / 5 ;
		}
		
		/// <summary>
		/// Picks a seasonal frame from the save month (ints[1]): model 63 uses GetSeason, 62 shows
		/// frame 1 only in month 6, 61 shows frame 1 only in month 11, and 64 shows frame 1 when
		/// the current or next port country has area 3 or id 2. Outside loading, a frame change
		/// requeues the building for influence updates.
		/// </summary>
		public void ChangeTree() {
			ChipModel model = model_ ;
			int rframe = frame_ ;

		 	int month = apdat_.save_.ints[ 1 ] ;

			//季節に応じて変化する
			if( model.id_ == 63 ) {
				rframe = apdat_.GetSeason( apdat_.save_.ints[ 1 ] ) ;
			}

			if( model.id_ == 62 ) {
				if( month == 6 ) {
					rframe = 1 ;
				} else {
					rframe = 0 ;
				}
			}

			if( model.id_ == 61 ) {
				if( month == 11 ) {
					rframe = 1 ;
				} else {
					rframe = 0 ;
				}

				// Keeps whichever frame Update's alternating animation has reached, instead of
				// resetting it to 1.
				if( frame_ != 0 && rframe != 0 ) {
					rframe = frame_ ;
				}
			}

			if( model.id_ == 64 ) {
				CountryData country = null ;

				if( apdat_.save_.ints[ 42 ] != -1 ) {
					country = apdat_.countryData_[ apdat_.save_.ints[ 42 ] ] ;
				} else {
					int nextPort = apdat_.GetNextPort() ;
					if( nextPort != -1 ) {
						country = apdat_.countryData_[ nextPort ] ;
					}
				}

				if( country != null ) {
					if( ( country.area_ == 3 ) || country.id_ == 2 ) {
						rframe = 1 ;
					} else {
						rframe = 0 ;
					}
				} else {
					rframe = 0 ;
				}
			}
			
			if( rframe != frame_ ) {
				SetFrame( rframe ) ;

				if( !map_.loading_ ) {
					if( !invalidAroundInfluence_ ) {
						map_.invalidBuildings_.AddElement( this );
					}
					invalidAroundInfluence_ = true ;
				}
			}
		}

		/// <summary>
		/// The stored name is used only after a rename; otherwise the model name is returned.
		/// </summary>
		public string GetName() {
			string name = name_ ;
			if( !isNameChange_ ) {
				name = model_.name_ ;
			}

			return name ;
		}

		//チップ更新条件
		public bool IsUpdatePossible() {
			//建築中
			if( buildWait_ > 0 ) {
				// IsUpdatePossible tells whether the building still needs per-tick Update work;
				// its checks mirror the branches in Update, so a new animated case there needs a
				// matching check here. Construction is checked first.
				return true ;
			}

			//吹き出し表示中
			if( fukidashiNo_ != -1 ) {
				return true ;
			}
			if( drawFukidashiNo_ != -1 ) {
				return true ;
			}

			if( mapchip_ == null || model_ == null ) {
				return false ;
			}

			//投資の招待中
			if( inviteInvestId_ != -1 ) {
				return true ;
			}

			//客室のチェックイン
			if( model_.type_ == 0 && checkInFrame_ < int.MaxValue ) {
				return true ;
			}

			//屋外看板
			if( ( model_.flag_ & 16777216 ) != 0 && mapchip_.CheckOutdoor() ) {
				return true ;
			}
			//スポットライト
			if( model_.id_ == 45  ) {
				return true ;
			}
			if( model_.id_ == 61 && frame_ != 0 ) {
				return true ;
			}

			//タスクがあるもの
			if( mapchip_ != null && task_ != null && task_.Size() > 0 ) {
				return true ;
			}

			// These models run node countdowns in Update, so they count as updating even without
			// tasks.
			if( model_.id_ == 77 || model_.id_ == 16 || model_.id_ == 59 || model_.id_ == 56 ) {
				return true ;
			}

			return false ;
		}

		/// <summary>
		/// Appends a task in TASK_ layout, creating the queue on first use, and refreshes the
		/// building list.
		/// </summary>
		public void AddTask( int[] task ) {
			if( task_ == null ) {
				task_ = new Vector() ;
			}

			task_.AddElement( task ) ;

			map_.UpdateBuildingList( this ) ;
		}
		
		/// <summary>
		/// Returns 0 when no queue exists.
		/// </summary>
		public int GetTaskSize() {
			if( task_ == null ) {
				return 0 ;
			}
			
			return task_.Size() ;
		}
	}
}

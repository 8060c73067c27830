/*
 * Implements a debug menu form that edits save data, unlocks game content in bulk and previews
 * characters, countries and head/body sprite combinations. Init builds the lookup lists the
 * viewers need: characters, head and body part ids, per-character bodies from the save, a starting
 * country and a de-duplicated list of talk texts. Update runs a small state machine; the main
 * state maps each highlighted row to an action, and the other states only move indices until the
 * soft key returns to main. Draw renders the same state, and DrawHuman assembles one animation
 * frame from a chosen head and body.
 */
using System;
using game;
using data;
using main;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.util;
using java.util;
using java.lang;

namespace form
{
	/// <summary>
	/// A form with a main menu plus three viewer screens; state_ picks which one Update and Draw
	/// handle, and both must agree on the main menu's row order.
	/// </summary>
	public class DebugForm : MyFormBase
	{
		/// <summary>
		/// Values of state_; STATE_MAIN is set by Init and is the only state that can pop the form.
		/// </summary>
		const int STATE_MAIN = 0;
		const int STATE_CHARA = 1;
		const int STATE_COUNTRY = 2;
		const int STATE_BODY = 3;

		AppData apdat_;
		Canvas canvas_;
		FormManager formMan_;
		/// <summary>
		/// Highlighted row on the main menu, wrapped to the row count computed each Update.
		/// </summary>
		int select_;
		int resource_;
		int state_;
		int frame_;
		int chara_;
		bool alphaEnable_;
		/// <summary>
		/// Character indices browsed on the character screen, in ascending order.
		/// </summary>
		int[] charaList_;
		int[] charaList2_;
		/// <summary>
		/// Sorted head part ids of unlocked characters, indexed by headIndex_.
		/// </summary>
		int[] headList_;
		/// <summary>
		/// Sorted body part ids of unlocked characters, indexed by bodyIndex_.
		/// </summary>
		int[] bodyList_;
		/// <summary>
		/// One body id per entry of charaList2_, in the same order.
		/// </summary>
		int[] body_;

		/// <summary>
		/// Frames left to show the status message in text_; Draw counts it down once per call.
		/// </summary>
		public int wait_;
		int scrollValue_;
		/// <summary>
		/// Row on the head/body screen: 0 edits the head, 1 edits the body.
		/// </summary>
		int select2_;
		bool all_;
		int keyWait_;
		public string text_ = string.Empty;
		/// <summary>
		/// Selected talk, news and event indices for the preview rows; static, so they persist when
		/// the form is opened again.
		/// </summary>
		static int[] confirm_ = new int[3];

		string keyValue_ = string.Empty;
		int country_;
		int headIndex_;
		int bodyIndex_;
		public Vector talks_ = new Vector();

		/// <summary>
		/// The constructor argument is passed straight to MyFormBase.
		/// </summary>
		public DebugForm() : base(5){}

		public override bool Init()
		{
			base.Init();
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();
			canvas_.DecideKeyState();
			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
			state_ = STATE_MAIN;

			var vect = new Vector();
			// Indices 1, 2 and 13 are listed even when not unlocked, so those three always appear
			// on the character screen.
			for(var i = 0; i < apdat_.characters_.Length; ++i)
				if(apdat_.characters_[i].Check(data.Character.UNLOCKED) || i == 1 || i == 2 || i == 13)
					vect.AddElement(new JInteger(i));
			charaList_ = apdat_.IntegerVectorToIntAry(vect);

			// Part ids are used directly as array indices, so each head_ and body_[0] must be in
			// 0..255.
			var checkBody = new bool[256];
			var checkHead = new bool[256];
			//存在している本体と頭パーツを調査
			for(var i = 0; i < apdat_.characters_.Length; ++i)
			{
				//なかったら
				if(apdat_.characters_[i] == null) continue;
				//発掘前は見えない
				if(!apdat_.characters_[i].Check(data.Character.UNLOCKED)) continue;
				//存在している本体と頭パーツを
				checkBody[apdat_.characters_[i].body_[0]] = true;
				checkHead[apdat_.characters_[i].head_] = true;
			}

			//頭パーツリスト作成
			vect = new Vector();
			// Scanning the flags in index order yields the head ids already sorted and without
			// duplicates.
			for(var i = 0; i < checkHead.Length; ++i)
				if(checkHead[i])
					vect.AddElement(new JInteger(i));
			headList_ = apdat_.IntegerVectorToIntAry(vect);

			//本体パーツリスト作成
			vect = new Vector();
			for(var i = 0; i < checkBody.Length; ++i)
				if(checkBody[i])
					vect.AddElement(new JInteger(i));
			bodyList_ = apdat_.IntegerVectorToIntAry(vect);

			vect = new Vector();
			// A character is included when unlocked, or when its index is above 10 and flag_ is 0.
			for(var i = 0; i < apdat_.characters_.Length; i++)
			{
				if(apdat_.characters_[i].Check(data.Character.UNLOCKED) ||
				   (i > 10 && apdat_.characters_[i].flag_ == 0))
				{
					vect.AddElement(new JInteger(i));
				}
			}
			charaList2_ = apdat_.IntegerVectorToIntAry(vect);
			body_ = new int[charaList2_.Length];
			// With no packed string in the save, each body defaults to the character's body_[0];
			// otherwise the string is read as comma-separated integers, one per charaList2_ entry
			// in order.
			if(StringEx.Length(apdat_.save_.strs[SaveData.PACKED_BODY]) == 0)
			{
				for(var i = 0; i < charaList2_.Length; ++i)
				{
					body_[i] = apdat_.characters_[charaList2_[i]].body_[0];
				}
			}
			else
			{
				var pack = bririlin.unity.util.StringUtil.Split(apdat_.save_.strs[SaveData.PACKED_BODY], ",");
				for(var i = 0; i < body_.Length; ++i)
				{
					body_[i] = JInteger.ParseInt(pack[i]);
				}
			}

			country_ = apdat_.save_.ints[SaveData.STATUS_COUNTRY];
			// A stored value of -1 means no country was recorded, so the start port is used
			// instead.
			if(country_ == -1) country_ = apdat_.GetStartPort();
			//可視ダイアログ
			talks_ = new Vector();
			// Every global talk text is listed first, so on a duplicate the global entry is the
			// one kept.
			for(var i = 0; i < AppData.talks_.Length; i++)
			{
				var talk = new TalkObject();
				talk.chara_ = -1;
				talk.text_ = AppData.talks_[i];
				talk.arg_ = string.Empty;
				talks_.Add(talk);
			}
			// Each investment adds up to five talk texts, skipping any that are null or empty.
			for(var i = 0; i < apdat_.investData_.Length; i++)
			{
				var invest = apdat_.investData_[i];
				if(invest.findTalkText_ != null && StringEx.Length(invest.findTalkText_) > 0)
				{
					var talkObj = new TalkObject();
					talkObj.chara_ = -1;
					talkObj.text_ = invest.findTalkText_;
					talkObj.arg_ = string.Empty;
					talks_.Add(talkObj);
				}
				if(invest.investTalkText_ != null && StringEx.Length(invest.investTalkText_) > 0)
				{
					var talkObj = new TalkObject();
					talkObj.chara_ = -1;
					talkObj.text_ = invest.investTalkText_;
					talkObj.arg_ = string.Empty;
					talks_.Add(talkObj);
				}
				if(invest.finishTalkText_ != null && StringEx.Length(invest.finishTalkText_) > 0)
				{
					var talkObj = new TalkObject();
					talkObj.chara_ = -1;
					talkObj.text_ = invest.finishTalkText_;
					talkObj.arg_ = string.Empty;
					talks_.Add(talkObj);
				}
				if(invest.successTalkText_ != null && StringEx.Length(invest.successTalkText_) > 0)
				{
					var talkObj = new TalkObject();
					talkObj.chara_ = -1;
					talkObj.text_ = invest.successTalkText_;
					talkObj.arg_ = string.Empty;
					talks_.Add(talkObj);
				}
				if(invest.failureTalkText_ != null && StringEx.Length(invest.failureTalkText_) > 0)
				{
					var talkObj = new TalkObject();
					talkObj.chara_ = -1;
					talkObj.text_ = invest.failureTalkText_;
					talkObj.arg_ = string.Empty;
					talks_.Add(talkObj);
				}
			}

			//キー計算
			for(var i = 0; i < talks_.Size(); ++i)
			{
				// The key joins fields 2 onward of the tab-split text, ignoring the first two; for
				// "a\tb\tc\td" the key is "cd", so texts that differ only in those first two
				// fields count as duplicates.
				var talk = (TalkObject)talks_.ElementAt(i);
				var split = bririlin.unity.util.StringUtil.Split(talk.text_, "\t");
				talk.key_ = string.Empty;
				for(var j = 2; j < split.Length; ++j)
				{
					talk.key_ += split[j];
				}
			}

			//ダブり削除
			for(var i = 0; i < talks_.Size(); ++i)
			{
				// For each entry, later entries with the same key are removed, walking from the
				// end so a removal never shifts an index still to be checked; the first occurrence
				// always survives.
				var first = (TalkObject)talks_.ElementAt(i);
				for(var j = talks_.Size() - 1; j >= i + 1; --j)
				{
					var second = (TalkObject)talks_.ElementAt(j);
					if(first.key_.Equals(second.key_))
					{
						talks_.RemoveElementAt(j);
					}
				}
			}
			
			return true;
		}

		public override bool Update()
		{
			base.Update();
			if(state_ == STATE_MAIN)
			{
				// index is post-incremented at each row test whether or not the key is pressed,
				// because the left side of && runs first; so each row keeps a fixed number and
				// index ends equal to the row count.
				var index = 0;
				if(select_ == index++)
				{
					//お金
					if(canvas_.CheckKeyRepeat(Canvas.KEY_LEFT))
						apdat_.save_.lngs[0] = AppData.ClampMin(apdat_.save_.lngs[0] - 100000, 0);
					if(canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT))
						apdat_.save_.lngs[0] = apdat_.save_.lngs[0] + 100000;
				}
				if(select_ == index++)
				{
					//年
					if(canvas_.CheckKeyRepeat(Canvas.KEY_LEFT))
						apdat_.save_.ints[SaveData.STATUS_YEAR] = AppData.ClampMin(apdat_.save_.ints[SaveData.STATUS_YEAR] - 1, 0);
					if(canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT))
						apdat_.save_.ints[SaveData.STATUS_YEAR] = apdat_.save_.ints[SaveData.STATUS_YEAR] + 1;
				}
				if(select_ == index++)
				{
					//月
					if(canvas_.CheckKeyRepeat(Canvas.KEY_LEFT))
						apdat_.save_.ints[SaveData.STATUS_MONTH] = AppData.ClampMin(apdat_.save_.ints[SaveData.STATUS_MONTH] - 1, 0);
					// Month is kept in 0..11 and shown plus one on screen, so 11 displays as 12.
					if(canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT))
						apdat_.save_.ints[SaveData.STATUS_MONTH] = AppData.ClampMax(apdat_.save_.ints[SaveData.STATUS_MONTH] + 1, 11);
				}
				if(select_ == index++ && canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
				{
					//建物
					for(var i = 0; i < apdat_.chipModels_.Length; ++i)
					{
						// Every present chip model is set to SELECT, and those with the SPACE flag
						// also get an owned count of 99.
						if(apdat_.chipModels_[i] != null && apdat_.chipModels_[i].Check(ChipModel.PRESENT))
						{
							apdat_.chipModels_[i].ChangeState(ChipModel.SELECT);
							if(apdat_.chipModels_[i].Check(ChipModel.SPACE))
							{
								apdat_.haveChipModels_[i] = 99;
							}
						}
					}
					text_ = "建筑物ALL";
					wait_ = 20;
				}
				if(select_ == index++ && canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
				{
					//投資
					for(var i = 0; i < apdat_.investData_.Length; ++i)
					{
						// Only hidden investments move to the hint state; any later state is left
						// unchanged.
						if(apdat_.investData_[i] != null && apdat_.investData_[i].state_ == InvestData.STATE_HIDDEN)
						{
							apdat_.investData_[i].ChangeState(InvestData.STATE_HINTS);
						}
					}
					text_ = "投资ALL";
					wait_ = 20;
				}
				if(select_ == index++ && canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
				{
					//トキヒト
					for(var i = 0; i < apdat_.characters_.Length; ++i)
					{
						// Applies to unlocked characters whose Check on the combined ELITE|PREMIUM
						// mask is false.
						if(apdat_.characters_[i] != null && apdat_.characters_[i].Check(data.Character.UNLOCKED) && !apdat_.characters_[i].Check(data.Character.ELITE|data.Character.PREMIUM))
						{
							if(apdat_.characters_[i].state_ == Character.STATE_HIDDEN)
							{
								apdat_.characters_[i].ChangeState(Character.STATE_HINTS);
							}
							// Fan counts under RANKC_FAN_MIN are raised to 99; higher counts are
							// kept.
							if(apdat_.characters_[i].fan_ < Character.RANKC_FAN_MIN)
							{
								apdat_.characters_[i].fan_ = 99;
							}
						}
					}
					text_ = "顾客阶层ALL";
					wait_ = 20;
				}
				if(select_ == index++ && canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
				{
					//グッズ
					for(var i = 0; i < apdat_.itemData_.Length; ++i)
					{
						if(apdat_.itemData_[i] != null && apdat_.itemData_[i].state_ == data.ItemData.STATE_HIDDEN)
						{
							apdat_.itemData_[i].ChangeState(data.ItemData.STATE_HINTS);
						}
						// Every non-null item gains 50 stock each time the row is confirmed, so
						// repeated presses add up.
						if(apdat_.itemData_[i] != null) apdat_.itemData_[i].stock_ += 50;
					}
					text_ = "贩卖ALL";
					wait_ = 20;
				}
				if(select_ == index++ && canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
				{
					//相性
					for(var i = 0; i < apdat_.bonusData_.Length; ++i)
					{
						apdat_.bonusData_[i].state_ = BonusData.STATE_UNLOCKED;
						apdat_.bonusData_[i].new_ = true;
					}
					text_ = "相性ALL";
					wait_ = 20;
				}
				if(select_ == index++ && canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
				{
					//国
					for(var i = 0; i < apdat_.countryData_.Length; ++i)
					{
						apdat_.countryData_[i].ChangeState(CountryData.STATE_VISITABLE);
						apdat_.countryData_[i].new_ = true;
					}
					text_ = "国家ALL";
					wait_ = 20;
				}
				if(select_ == index++ && canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
				{
					//演技
					for(var i = 0; i < apdat_.itemData_.Length; ++i)
					{
						// Only items in category 8 are changed by this row.
						if(apdat_.itemData_[i].category_ == 8)
						{
							apdat_.itemData_[i].ChangeState(data.ItemData.STATE_HINTS);
						}
					}
					text_ = "表演剧目ALL";
					wait_ = 20;
				}
				if(select_ == index++ && canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
				{
					//グループ
					apdat_.save_.ints[SaveData.STATUS_GROUP] |= 255;
					text_ = "集团ALL";
					wait_ = 20;
				}
				if(select_ == index++ && canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
				{
					//究極アイテム
					for(var i = 0; i < apdat_.chipModels_.Length; ++i)
					{
						var item = apdat_.chipModels_[i];
						if(item == null) continue;
						if(item.Check(ChipModel.PRODUCT))
						{
							// Sets the extra charge so that the initial charge plus the extra
							// equals chargeMax_; for a max of 10 and an initial of 4 the extra is
							// 6.
							item.extraCharge_ = item.chargeMax_ - item.GetInitialCharge();
							item.extraQuality_ = 500;
							// Quality is assigned, but attraction is added, so each press raises
							// attraction by another 200.
							item.extraAttraction_ += 200;
							// Models still in STATE_NONE are made selectable, and those with SPACE
							// are given 99 owned, keyed by id_.
							if(item.state_ == ChipModel.STATE_NONE)
							{
								item.ChangeState(ChipModel.SELECT);
								if(item.Check(ChipModel.SPACE))
								{
									apdat_.haveChipModels_[item.id_] = 99;
								}
							}
						}
					}
					text_ = "究极设施";
					wait_ = 20;
				}
				// With the PTW flag the last three rows preview talks, news and events; without it
				// they open the viewer screens and enlarge the ship, so the row count is 15 or 16.
				if(bririlin.common.cfg.Config.PTW)
				{
					//会話
					if(select_ == index++)
					{
						// Adding the size before the modulo keeps the result non-negative; with 40
						// talks, index 0 moving left gives (0 - 1 + 40) % 40 = 39.
						if(canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) confirm_[0] = (confirm_[0] - 1 + talks_.Size()) % talks_.Size();
						if(canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) confirm_[0] = (confirm_[0] + 1 + talks_.Size()) % talks_.Size();
						if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
						{
							var data = (TalkObject)talks_.ElementAt(confirm_[0]);
							// Confirming returns at once, pushing a talk form built from the
							// chosen text and arg, so the rest of this Update is skipped.
							return Push(SubForm.MakeTalkForm(data.text_, data.arg_));
						}
					}
					//報道
					if(select_ == index++)
					{
						if(canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) confirm_[1] = (confirm_[1] - 1 + apdat_.newsTitles_.Length) % apdat_.newsTitles_.Length;
						if(canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) confirm_[1] = (confirm_[1] + 1 + apdat_.newsTitles_.Length) % apdat_.newsTitles_.Length;
						if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
						{
							// Opens a news form for the selected news index.
							return Push(SubForm.MakeNews(confirm_[1], null));
						}
					}
					//イベント情報
					if(select_ == index++)
					{
						if(canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) confirm_[2] = (confirm_[2] - 1 + apdat_.eventMsgs_.Length) % apdat_.eventMsgs_.Length;
						if(canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) confirm_[2] = (confirm_[2] + 1 + apdat_.eventMsgs_.Length) % apdat_.eventMsgs_.Length;
						if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
						{
							return Push(SubForm.MakeEvent(apdat_.eventMsgs_[confirm_[2]], null));
						}
					}
				}
				else
				{
					if(select_ == index++ && canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
					{
						state_ = STATE_COUNTRY;
					}
					if(select_ == index++ && canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
					{
						// The character screen always starts at the first entry of charaList_.
						chara_ = 0;
						state_ = STATE_CHARA;
					}
					if(select_ == index++ && canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
					{
						state_ = STATE_BODY;
						// Entering the head/body screen resets to the head row; headIndex_ and
						// bodyIndex_ keep their earlier values.
						select2_ = 0;
						scrollValue_ = 0;
					}
					if(select_ == index++ && canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
					{
						var map = apdat_.maps_[0];
						// Every human on the first map has its queue, script and target cleared
						// before the deck layout changes.
						for(var h = 0; h < map.allHumans_.Size(); h++)
						{
							var hum = (Human)map.allHumans_.ElementAt(h);
							hum.ClearQueue();
							hum.ClearScript();
							hum.ClearTarget();
						}
						for(var i = 0; i < map.deck_.Length; ++i)
						{
							// Each deck is expanded, two more are added, the map is set up again
							// and the game's offscreen buffer is reset so the new layout is drawn.
							map.deck_[i].Expand(3, true);
						}
						map.ExtendDeck();
						map.ExtendDeck();
						map.Setup();
						apdat_.frmGame_.ResetOffscreen();
						text_ = "船的规模上升了";
						wait_ = 20;
					}
				}
				// Wraps over the rows counted this frame; with 16 rows, moving up from row 0 lands
				// on row 15.
				if(canvas_.CheckKeyRepeat(Canvas.KEY_UP)) select_ = (select_ - 1 + index) % index;
				if(canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) select_ = (select_ + 1 + index) % index;
				// Only the main screen pops the form; on the other screens the same soft key
				// returns here.
				if(apdat_.IsPushSoftLabel(AppData.SOFT_LABEL_DOWN_RIGHT)) return formMan_.Pop();
			}
			else if(state_ == STATE_CHARA)
			{
				// chara_ indexes charaList_, not the character array, and wraps at both ends.
				if(canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) chara_ = (chara_ - 1 + charaList_.Length) % charaList_.Length;
				if(canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) chara_ = (chara_ + 1 + charaList_.Length) % charaList_.Length;
				if(apdat_.IsPushSoftLabel(AppData.SOFT_LABEL_DOWN_RIGHT)) state_ = STATE_MAIN;
			}
			else if(state_ == STATE_COUNTRY)
			{
				if(canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) country_ = (country_ - 1 + apdat_.countryData_.Length) % apdat_.countryData_.Length;
				if(canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) country_ = (country_ + 1 + apdat_.countryData_.Length) % apdat_.countryData_.Length;
				if(apdat_.IsPushSoftLabel(AppData.SOFT_LABEL_DOWN_RIGHT)) state_ = STATE_MAIN;
			}
			else if(state_ == STATE_BODY)
			{
				// Up and down toggle between the two rows; (0 - 1 + 2) % 2 = 1 and (1 + 1) % 2 =
				// 0.
				if(canvas_.CheckKeyRepeat(Canvas.KEY_UP)) select2_ = (select2_ - 1 + 2) % 2;
				if(canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) select2_ = (select2_ + 1) % 2;
				if(select2_ == 0)
				{
					if(canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) headIndex_    = (headIndex_    - 1 + headList_.Length) % headList_.Length;
					if(canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) headIndex_    = (headIndex_    + 1 + headList_.Length) % headList_.Length;
				}
				if(select2_ == 1)
				{
					if(canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) bodyIndex_    = (bodyIndex_    - 1 + bodyList_.Length) % bodyList_.Length;
					if(canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) bodyIndex_    = (bodyIndex_    + 1 + bodyList_.Length) % bodyList_.Length;
				}
				if(apdat_.IsPushSoftLabel(AppData.SOFT_LABEL_DOWN_RIGHT)) state_ = STATE_MAIN;
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);

			g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
			// The black fill clears the whole game area before any state draws.
			g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			if(state_ == STATE_MAIN)
			{
				string[][] datas;

				if(bririlin.common.cfg.Config.PTW) {
					datas = new string[][]{
						new []{"资金", AppData.CommaSeparate(apdat_.save_.lngs[0]) + "元"},
						new []{"年", (apdat_.save_.ints[SaveData.STATUS_YEAR] + 1)+" 年"},
						new []{"月", (apdat_.save_.ints[SaveData.STATUS_MONTH] + 1)+" 月"},
						new []{"建筑物ALL", string.Empty},
						new []{"投资ALL", string.Empty},
						new []{"顾客阶层ALL", string.Empty},
						new []{"贩卖ALL", string.Empty},
						new []{"相性ALL", string.Empty},
						new []{"国家ALL", string.Empty},
						new []{"表演剧目ALL", string.Empty},
						new []{"集团ALL", string.Empty},
						new []{"究极设施", string.Empty},
						new []{"对话 确认", (confirm_[0] + 1) + "/" + talks_.Size()},
						new []{"报道 确认", (confirm_[1] + 1) + "/" + apdat_.newsTitles_.Length},
						new []{"事件信息 确认", (confirm_[2] + 1) + "/" + apdat_.eventMsgs_.Length},
					};
				} else {
					datas = new string[][]{
						new []{"资金", AppData.CommaSeparate(apdat_.save_.lngs[0]) + "元"},
						new []{"年", (apdat_.save_.ints[SaveData.STATUS_YEAR] + 1)+" 年"},
						new []{"月", (apdat_.save_.ints[SaveData.STATUS_MONTH] + 1)+" 月"},
						new []{"建筑物ALL", string.Empty},
						new []{"投资ALL", string.Empty},
						new []{"顾客阶层ALL", string.Empty},
						new []{"贩卖ALL", string.Empty},
						new []{"相性ALL", string.Empty},
						new []{"国家ALL", string.Empty},
						new []{"表演剧目ALL", string.Empty},
						new []{"集团ALL", string.Empty},
						new []{"究极设施", string.Empty},
						new []{"国家确认", string.Empty},
						new []{"角色确认", string.Empty},
						new []{"头和身体的组合", string.Empty},
						new []{"船身最大化", string.Empty},
					};
				}
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				// Rows are 14 pixels apart starting at y 10, so row 3 is drawn at y 52, with the
				// label at x 20, the value at x 120 and the marker at x 5.
				for(var i = 0; i < datas.Length; i++)
				{
					g.DrawString(datas[i][0], 20, 10 + i * 14);
					g.DrawString(datas[i][1], 120, 10 + i * 14);
					if(select_ == i)
					{
						g.DrawString("○", 5, 10 + i * 14);
					}
				}
				// The status message is shown while wait_ is positive; the post-decrement lowers
				// it on every call, so a value of 20 lasts 20 draws.
				if(wait_-- > 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(0, 255, 255));
					g.DrawString(text_, 2, view_.GetGameHeight() - 14);
				}
				else if(bririlin.common.cfg.Config.PTW){                   
                    g.SetColor(Graphics.GetColorOfRGB(200, 200, 200));
                    var array = new[] {
						"对金钱进行增减",
                        "对年进行变更",
                        "对月进行变更",
                        "让所有设施都可以被建筑",
                        "让所有投资出现",
                        "让所有顾客阶层出现",
                        "所有道具获得50个",
                        "所有相性都登录到相性辞典上",
						"让所有国家出现",
						"让所有表演剧目出现",
						"让投资|商人|排行榜|改变位置 出现",
						"让所有可使用设施的参数上升。同时可以被建筑。",
						"确认对话",
						"确认报道",
						"确认事件信息",
					};
                    if(select_ < array.Length)
                    {
						g.DrawString(array[select_], 2, view_.GetGameHeight() - 14);
					}
				}
			}
			else if(state_ == STATE_CHARA)
			{//キャラ
				// The modulo keeps frame_ in 0..int.MaxValue-1: from int.MaxValue-1 the next value
				// is int.MaxValue % int.MaxValue = 0, so the counter never overflows.
				frame_ = (frame_ + 1) % int.MaxValue;

				var index = charaList_[chara_];
				g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
				g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));

				// The number shown is the position chara_ in the list, not the character's own
				// index.
				g.DrawString("角色  << " + StringUtil.FormatString(JString.ValueOf(chara_), 2) + " >>", 20, 10);

				var chara = apdat_.characters_[index];
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawString(chara.name_, 20, 24);
				//リンメールは特殊
				if(chara.id_ == 1)
				{
					for(var i = 0; i < 4; ++i)
					{
						// Dividing frame_ before the modulo slows the animation; with a divisor of
						// 2 and 4 frames, frame_ 9 gives 4 % 4 = 0.
						apdat_.DrawHuman(g, 15 + i * 29, 70, 5 + i, frame_ / 2 % apdat_.resBody_.seb[5 + i].GetMaxFrame(), Character.DEMO, chara);
					}
					for(var i = 0; i < 4; ++i)
					{
						apdat_.DrawHuman(g, 15 + i * 29, 102, 41 + i, frame_ / 6 % apdat_.resBody_.seb[41 + i].GetMaxFrame(), Character.DEMO, chara);
					}
					for(var i = 0; i < 4; ++i)
					{
						apdat_.DrawHuman(g, 15 + i * 29, 134, 21 + i, frame_ / 6 % apdat_.resBody_.seb[21 + i].GetMaxFrame(), Character.DEMO, chara);
					}
					apdat_.DrawHuman(g, 15 + 0 * 29, 166, 54, frame_ / 6 % apdat_.resBody_.seb[54].GetMaxFrame(), Character.DEMO, chara);
				}
				else if(chara.id_ == 2)
				{
					for(var i = 0; i < 4; ++i)
					{
						apdat_.DrawHuman(g, 15 + i * 29, 70, 5 + i, frame_ / 2 % apdat_.resBody_.seb[5 + i].GetMaxFrame(), Character.DEMO, chara);
						apdat_.DrawHuman(g, 15 + i * 29, 102, 30 + i, frame_ / 2 % apdat_.resBody_.seb[30 + i].GetMaxFrame(), Character.DEMO, chara);
					}
				}
				else if(chara.id_ == 13)
				{
					apdat_.DrawHuman(g, 15, 70, 48, frame_ % apdat_.resBody_.seb[48].GetMaxFrame(), Character.DEMO, chara);
					apdat_.DrawHuman(g, 44, 70, 49, frame_ % apdat_.resBody_.seb[49].GetMaxFrame(), Character.DEMO, chara);
				}
				else
				{
					// Columns are 29 pixels apart, with a second block starting at x 131; rows
					// step by 32 pixels from y 70.
					for(var i = 0; i < 4; ++i)
					{
						apdat_.DrawHuman(g, 15 + i * 29, 70, 5 + i, frame_ / 2 % apdat_.resBody_.seb[5 + i].GetMaxFrame(), Character.DEMO, chara);
						apdat_.DrawHuman(g, 131 + i * 29, 70, 21 + i, frame_ / 4 % apdat_.resBody_.seb[21 + i].GetMaxFrame(), Character.DEMO, chara);
						apdat_.DrawHuman(g, 15 + i * 29, 102, 13 + i, frame_ / 4 % apdat_.resBody_.seb[13 + i].GetMaxFrame(), Character.DEMO, chara);
						apdat_.DrawHuman(g, 15 + i * 29, 134, 17 + i, frame_ / 4 % apdat_.resBody_.seb[17 + i].GetMaxFrame(), Character.DEMO, chara);
						apdat_.DrawHuman(g, 131 + i * 29, 134, 50 + i, frame_ / 3 % apdat_.resBody_.seb[50 + i].GetMaxFrame(), Character.DEMO, chara);
						apdat_.DrawHuman(g, 15 + i * 29, 166, 35 + i, frame_ / 10 % apdat_.resBody_.seb[35 + i].GetMaxFrame(), Character.DEMO, chara);
						apdat_.DrawHuman(g, 15 + i * 29, 198, 41 + i, frame_ / 10 % apdat_.resBody_.seb[41 + i].GetMaxFrame(), Character.DEMO, chara);
					}
					apdat_.DrawHuman(g, 15, 230, 25, frame_ / 4 % apdat_.resBody_.seb[25].GetMaxFrame(), Character.DEMO, chara, 4);
					// A sunglasses index of -1 means none, so the overlay is drawn only otherwise.
					if(chara.sunglasses_ != -1) {
						apdat_.resGame_.DrawSeb(g, 15, 230, 77, chara.sunglasses_);
					}
					apdat_.DrawHuman(g, 44, 230, 34, frame_ % apdat_.resBody_.seb[34].GetMaxFrame(), Character.DEMO, chara);
					apdat_.DrawHuman(g, 73, 230, 47, frame_ / 4 % apdat_.resBody_.seb[47].GetMaxFrame(), Character.DEMO, chara);
					apdat_.DrawHuman(g, 102, 230, 46, frame_ / 4 % apdat_.resBody_.seb[46].GetMaxFrame(), Character.DEMO, chara);
					apdat_.DrawHuman(g, 131, 230, 55, frame_ / 4 % apdat_.resBody_.seb[55].GetMaxFrame(), Character.DEMO, chara);
					apdat_.DrawHuman(g, 160, 230, 57, frame_ / 4 % apdat_.resBody_.seb[57].GetMaxFrame(), Character.DEMO, chara);
				}
			}
			else if(state_ == STATE_COUNTRY)
			{
				frame_ = (frame_ + 1) % int.MaxValue;

				// country_ must already be within countryData_, which Update's wrapping keeps
				// true.
				var data = apdat_.countryData_[country_];
				g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
				g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));

				g.DrawString("国家  << " + data.name_ + " >>", 20, 10);

				var datas = new string[][]{
					new []{"出现", data.state_ == CountryData.STATE_VISITABLE ? "○" : "×"},
					new [] {"人气", JString.ValueOf(apdat_.GetShipPopularity(data.id_))}
				};
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				for(var i = 0; i < datas.Length; i++)
				{
					g.DrawString(datas[i][0], 20, 10 + i * 14);
					g.DrawString(datas[i][1], 120, 10 + i * 14);
				}
			}
			else if(state_ == STATE_BODY)
			{
				frame_ = (frame_ + 1) % int.MaxValue;
				g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
				g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				// The row being edited is marked with arrows; the other row shows its id with
				// padding instead.
				if(select2_ == 0)
				{
					g.DrawString("头  << " + StringUtil.FormatString(JString.ValueOf(headList_[headIndex_]), 2) + " >>", 20, 10);
				} else {
					g.DrawString("头     " + StringUtil.FormatString(JString.ValueOf(headList_[headIndex_]), 2) + "   ", 20, 10);
				}
				if(select2_ == 1)
				{
					g.DrawString("身体  << " + StringUtil.FormatString(JString.ValueOf(bodyList_[bodyIndex_]), 2) + " >>", 20, 24);
				} else {
					g.DrawString("身体     " + StringUtil.FormatString(JString.ValueOf(bodyList_[bodyIndex_]), 2) + "   ", 20, 24);
				}
				for(var i = 0; i < 4; ++i)
				{
					// Uses this form's DrawHuman, not AppData's, so the chosen head and body ids
					// replace the character's own parts.
					DrawHuman(g, 15 + i * 29, 102, 5 + i, frame_ / 2 % apdat_.resBody_.seb[5 + i].GetMaxFrame(),
					              bodyList_[bodyIndex_], headList_[headIndex_]);
				}
			}
		}

		/// <summary>
		/// Draws every sprite of the given frame of sheet sebId at (x, y), using the head image for
		/// origin 0 and a body image for origins of 10 and up.
		/// </summary>
		public void DrawHuman(Graphics g, int x, int y, int sebId, int frame, int body, int head)
		{
			var dat = apdat_.resBody_;
			var seb = dat.seb[sebId];
			foreach(var s in seb.GetSprites(frame))
			{
				var img = dat.img;
				// Each sprite holds the origin at index 1, the flip flag at 2, the vertical scale
				// at 3, two more draw arguments at 4 and 5, and the x and y offsets at 6 and 7.
				var flag = s[2]; var scaleY = s[3]; var originId = s[1];
				// Negative origins are skipped, and origins 1 to 9 reach the continue below, so
				// only head and body parts are drawn.
				if(originId < 0) continue;
				if(originId == 0)
				{
					// The head image comes from the separate head resource, indexed by the head id
					// itself.
					img = apdat_.resHead_.img; originId = head;
				}
				//関節(本体着せ替え)
				else if(originId >= 10) {
					originId = body;
					// Body ids under 100 are shifted by 10 in the body images, so body 3 draws
					// image 13, while body 120 draws image 120.
					if (body < 100) {
						originId = 10 + body;
					} else {
						originId = body;
					}
				}
				else continue;

				g.DrawImage(img[originId], x + (int)s[6], y + (int)s[7], flag, scaleY, (int)s[4], (int)s[5]);
			}
		}

		public override bool Resume()
		{
			// Only defers to the base form and reports success.
			base.Resume();
			return true;
		}

		public override bool Finish()
		{
			base.Finish();
			return true;
		}

		public override bool CheckMainWindow()
		{
			// Returning false marks this form as not a main window to the form framework.
			return false;
		}

		/// <summary>
		/// One entry of the talk list; key_ is the de-duplication key from Init, and arg_ is passed
		/// to the talk form when previewed.
		/// </summary>
		class TalkObject
		{
			public string text_;
			public string arg_;
			public string key_;
			public int chara_ = -1;
		}
	}
}

/*
 * Runs the game's integer-coded script commands and condition terms against AppData state, and
 * keeps a queue of visual effects drawn over the map. ExecuteScript takes one command array whose
 * first element is the opcode. It fills in placeholder arguments, then changes save data, items,
 * chips, characters or countries, or builds SubForms that Push stacks on the FormManager.
 * CheckTermScript evaluates the condition arrays that gate scripts. GetDelayId and GetDelayScript
 * convert between a script array reference and a numeric id, with a band of 1000 ids per source
 * table; opcode 37 uses that id to find its talk text. The AddEffect methods append int arrays to
 * effect_, which DrawEffect and DrawEffect2 read to draw each effect.
 */
using java.lang;
using java.util;
using bririlin.common.cfg;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using form;
using game;
using surface;
using bririlin.unity.form;

namespace main
{
	public partial class AppData
	{
		/**
         * 脚本運行
         * @param scr 脚本
         * @param popup ポップアップを表示するか
         * @param args 文字自变量
         * @param argi 整数自变量
         * @param script 脚本
         * @return 生成したフォーム
         */
		public SubForm ExecuteScript(int[] scr, bool popup, string args, int[] argi, int[][] script)
		{
			// Returns the form a command created, or null; most forms are also pushed here. The
			// script parameter is the whole script the command belongs to, and opcodes 12 and 37
			// compare it by reference.
			if (scr == null || scr.Length == 0) {
				return null;
			}
			SubForm sf = null;
			// The opcode is read before substitution, and element 0 is never replaced because the
			// loop below starts at 1.
			int calcs = scr[0];
			// 整数が来たら置換える
			int[] tmpscr = new int[scr.Length];
			java.lang.JSystem.Arraycopy(scr, 0, tmpscr, 0, tmpscr.Length);
			for (int i = 1; i < tmpscr.Length; i++) {
				// Values from int.MinValue to int.MinValue+99 are placeholders for argi[0] to
				// argi[99]. For example, -2147483646 gives j = 2 and is replaced by argi[2]. The
				// work is done on a copy, so the caller's array is left as it was.
				if (-2147483549 >= tmpscr[i]) {
					int j = tmpscr[i] - (-2147483648);
					// Only in debug builds, a dialog reports a null or too-short argi before the
					// lookup.
					if (Config.DEBUG) {
						if (argi == null) {
							Dialog d = new Dialog(0, "错误");
							d.SetText("脚本运行失败。整数自变量取值参照null。");
							d.Show();
						} else {
							if (argi.Length <= j) {
								Dialog d = new Dialog(0, "错误");
								d.SetText(string.Concat("脚本运行失败。整数自变量的取值超出范围", j, "/", argi.Length));
								d.Show();
							}
						}
					}
					tmpscr[i] = argi[j];
				}
			}
			scr = tmpscr;
			switch (calcs) {
				case 0: {
						// The report category is 6 unless the third element is 1, in which case it
						// is 5. A negative amount is reported and subtracted as its absolute
						// value: {0,-500} gives AddReport(1,6,500) and SubMoney(500), and
						// {0,300,1} gives AddReport(0,5,300) and AddMoney(300).
						int op = 6;
						if (2 < scr.Length && scr[2] == 1) {
							op = 5;
						}
						if (scr[1] < 0) {
							AddReport(1, op, -scr[1]);
						} else {
							AddReport(0, op, scr[1]);
						}
						if (scr[1] < 0) {
							SubMoney(-scr[1]);
						} else {
							AddMoney(scr[1]);
						}
						break;
					}
				case 1: {
						// イベント
						sf = ExecEvent(scr[1], args, argi);
						break;
					}
				case 2: {
						// 对话
						if (scr.Length > 2) {
							// Elements from index 2 on are string table ids. Each entry has its
							// placeholders filled from args, and the results are joined with tabs
							// to replace args. With no extra elements, the incoming args is passed
							// through unchanged.
							string nargs = string.Empty;
							for (int i = 2; i < scr.Length; i++) {
								if (i != 2) {
									nargs = nargs + "\t";
								}
								string str = EventData.stringTable_[scr[i]];
								nargs += StringUtil.Replace(str, args);
							}
							args = nargs;
						}
						sf = SubForm.MakeTalkForm(scr[1], args);
						Push(sf);
						break;
					}
				case 3: {
						// 新闻
						Push(SubForm.MakeDialog(MyFormBase.LT("最新一期游轮快讯\n发行了")));
						// The announcement dialog is pushed first, so the news form ends up on top
						// of it.
						sf = SubForm.MakeNews(scr[1], args);
						Push(sf);
						break;
					}
				case 4: {
						// 事件
						if (scr.Length > 2) {
							// This builds the arguments the same way as the talk opcode, before
							// the event message looked up in eventMsgs_ is shown.
							string nargs = string.Empty;
							for (int i = 2; i < scr.Length; i++) {
								if (i != 2) {
									nargs = nargs + "\t";
								}
								string str = EventData.stringTable_[scr[i]];
								nargs += StringUtil.Replace(str, args);
							}
							args = nargs;
						}
						sf = SubForm.MakeEvent(eventMsgs_[scr[1]], args);
						Push(sf);
						break;
					}
				case 5: {
						break;
					}
				case 6: {
						// 道具ゲット
						int count = 1;
						// The count defaults to 1 when the command gives only the item id.
						if (2 < scr.Length) {
							count = scr[2];
						}
						// For category 2 items, the count goes to the chip model named by the
						// first command of the item's purchase script (purchaseScript[0][1]), and
						// the item stock is not changed.
						if (itemData_[scr[1]].category_ == 2) {
							int[][] purchaseScript = itemData_[scr[1]].purchaseScript_;
							haveChipModels_[purchaseScript[0][1]] = haveChipModels_[purchaseScript[0][1]] + count;
						} else {
							// The theater facility item only moves to state 1. The break leaves
							// the switch, so no stock is added and no message is shown.
							if (itemData_[scr[1]].specialSettingFacility_ == CHIP_THEATER) {
								// 映画館
								if (itemData_[scr[1]].state_ == 0) {
									itemData_[scr[1]].ChangeState(1);
								}
								break;
							}
							itemData_[scr[1]].stock_ = itemData_[scr[1]].stock_ + count;
							if (itemData_[scr[1]].state_ == 0) {
								itemData_[scr[1]].ChangeState(1);
							}
						}
						// メッセージ表示
						if (3 < scr.Length && scr[3] == 1) {
							// A fourth element of 1 shows the gain through the EVENT_ITEM event,
							// with name and count as tab-separated args. Otherwise a popup is
							// shown only when the caller asked for one.
							ExecEvent(EVENT_ITEM, itemData_[scr[1]].name_ + "\t" + JString.ValueOf(count), null);
						} else if (popup) {
							AddPopupMessage(2, MyFormBase.LT("『<co=000080><0></co>』获得了<1>个", itemData_[scr[1]].name_ + "\t" + count));
						}
						break;
					}
				case 7: {
						break;
					}
				case 8: {
						// チップゲット
						if (3 < scr.Length) {
							// The amount comes from the fourth element when there is one,
							// otherwise it is 1. The third element chooses how the gain is shown.
							haveChipModels_[scr[1]] = haveChipModels_[scr[1]] + scr[3];
						} else {
							haveChipModels_[scr[1]] = haveChipModels_[scr[1]] + 1;
						}
						// Mode 2 always pushes a new-build form, with arg1_ set to 1 and the
						// amount in arg2_.
						if (2 < scr.Length && scr[2] == 2) {
							ChipModel m = chipModels_[scr[1]];
							sf = new SubForm(SubForm.TYPE_NEW_BUILD);
							sf.chipModel_ = m;
							sf.arg1_ = 1;
							sf.arg2_ = scr[3];
							Push(sf);
						} else {
							// With no mode, or with mode 1, the form appears only while the chip
							// is still in state 0, that is, on first acquisition. This check must
							// come before the ChangeState(1) below.
							if (scr.Length <= 2 || scr[2] == 1) {
								if (chipModels_[scr[1]].state_ == 0) {
									ChipModel m = chipModels_[scr[1]];
									sf = new SubForm(SubForm.TYPE_NEW_BUILD);
									sf.chipModel_ = m;
									Push(sf);
								}
							}
						}
						chipModels_[scr[1]].ChangeState(1);
						// ラグなら脚本
						if (!CheckAlreadyEvent(EVENT_FIRST_CARPET_GET) && chipModels_[scr[1]].type_ == 1) {
							// The first-carpet event runs once, the first time a chip of type 1 is
							// gained.
							ExecEvent(EVENT_FIRST_CARPET_GET, chipModels_[scr[1]].name_, null);
						}
						break;
					}
				case 9: {
						sf = SubForm.MakeWait(scr[1]);
						Push(sf);
						break;
					}
				// Opcode 10 ORs the mask in scr[1] into the flag word save_.ints[6]; opcode 11
				// clears those bits through BitUtil.Off.
				case 10: {
						// フラグＯＮ
						save_.ints[6] = save_.ints[6] | scr[1];
						break;
					}
				case 11: {
						// フラグＯＦＦ
						save_.ints[6] = BitUtil.Off(save_.ints[6], scr[1]);
						break;
					}
				case 12: {
						bool already = false;
						Vector ids = new Vector();
						// already is overwritten on each pass, so it holds the Check(4096) result
						// for the last listed id only.
						for (int i = 1; i < scr.Length; i++) {
							already = characters_[scr[i]].Check(4096);
							// Only characters still in state 0 are collected. They switch to state
							// 1 after the loop and are listed in the new-customer form.
							if (characters_[scr[i]].state_ == 0) {
								ids.AddElement(new JInteger(scr[i]));
							}
						}
						for (int i = 0; i < ids.Size(); i++) {
							int j = ((JInteger)ids.ElementAt(i)).IntValue();
							characters_[j].ChangeState(1);
						}
						if (ids.Size() > 0 && !already) {
							sf = new SubForm(SubForm.TYPE_NEW_CUSTOMER);
							sf.list1_ = new int[ids.Size()];
							for (int i = 0; i < sf.list1_.Length; i++) {
								sf.list1_[i] = ((JInteger)ids.ElementAt(i)).IntValue();
							}
							// arg1_ is set to 1 when the running script is the same array as the
							// success script of an invest entry of type 1.
							bool investFlow = false;
							if (script != null) {
								for (int i = 0; i < investData_.Length && !investFlow; i++) {
									if (investData_[i].type_ != 1) {
										continue;
									}
									else if (investData_[i].successScript_ == script) {
										investFlow = true;
									}
								}
							}
							if (investFlow) {
								sf.arg1_ = 1;
							}
							Push(sf);
						}
						break;
					}
				case 13: {
						break;
					}
				case 14: {
						break;
					}
				case 15: {
						// アイテム販売数増加・発見
						if (2 < scr.Length && itemData_[scr[1]].saleNum_ != -1) {
							// A saleNum_ of -1 is left unchanged; any other value grows by the
							// third element.
							itemData_[scr[1]].saleNum_ = itemData_[scr[1]].saleNum_ + scr[2];
						}
						if (itemData_[scr[1]].state_ == 0) {
							SetFindItem(scr[1], popup);
						}
						break;
					}
				case 16: {
						break;
					}
				case 17: {
						break;
					}
				case 18: {
						// The popup is suppressed when the third element is 1.
						SetFindInvest(scr[1], popup && !(2 < scr.Length ? scr[2] == 1 : false));
						break;
					}
				case 19: {
						break;
					}
				case 20: {
						break;
					}
				case 21: {
						break;
					}
				case 22: {
						break;
					}
				case 23:
				case 24: {
						// 人気度を指定量増減
						Vector targets = new Vector();
						// scr[1] selects targets by band. Below 1000 it matches the id; 1000 to
						// 3999 matches gender scr[1]%1000; 4000 to 4999 matches GetMoney() against
						// scr[1]%1000; 5000 and above matches none. Only normal customers whose
						// state is not 0 are considered. For example, {23,1002,5} gives each such
						// gender-2 character 5 more fan_, capped at 100.
						for (int i = 0; i < characters_.Length; i++) {
							Character c = characters_[i];
							if (!c.CheckNormalCustomer()) {
								continue;
							}
							if (c.state_ == 0) {
								continue;
							}
							if (scr[1] < 1000) {
								if (c.id_ == scr[1] % 1000) {
									targets.AddElement(c);
								}
							} else if (scr[1] < 4000) {
								if (c.gender_ == scr[1] % 1000) {
									targets.AddElement(c);
								}
							} else if (scr[1] < 5000) {
								if (c.GetMoney() == scr[1] % 1000) {
									targets.AddElement(c);
								}
							}
						}
						for (int i = 0; i < targets.Size(); i++) {
							Character c = (Character)targets.ElementAt(i);
							// Only opcode 23 changes fan_; for 24 the targets are gathered and
							// left unchanged.
							if (calcs == 23) {
								c.fan_ = ClampMax(c.fan_ + scr[2], 100);
							}
						}
						break;
					}
				case 25: {
						save_.ints[23] = save_.ints[23] + scr[1];
						break;
					}
				case 26: {
						// This adds to save_.ints[24] and also resets save_.ints[25] to 0.
						save_.ints[24] = save_.ints[24] + scr[1];
						save_.ints[25] = 0;
						break;
					}
				case 27:
				case 28: {
						// ポイント追加
						for (int i = 1; i < scr.Length; i++) {
							// Each element is appended as "0&n" for opcode 27 or "1&n" for 28,
							// separated by commas. An empty string with {27,5,8} becomes
							// "0&5,0&8".
							if (StringEx.Length(save_.strs[1]) > 0) {
								save_.strs[1] = save_.strs[1] + ",";
							}
							if (calcs == 27) {
								save_.strs[1] = save_.strs[1] + "0&" + scr[i];
							} else {
								save_.strs[1] = save_.strs[1] + "1&" + scr[i];
							}
						}
						break;
					}
				case 29: {
						// チップ性能増減
						ChipModel m = chipModels_[scr[1]];
						// scr[2] selects charge (0) or quality (1), and scr[3] is the signed
						// change, floored at 0. Any other selector changes nothing.
						if (scr[2] == 0) {
							m.extraCharge_ = ClampMin(m.extraCharge_ + scr[3], 0);
						} else if (scr[2] == 1) {
							m.extraQuality_ = ClampMin(m.extraQuality_ + scr[3], 0);
						}
						break;
					}
				case 30: {
						save_.ints[34] = save_.ints[34] + scr[1];
						break;
					}
				case 31: {
						save_.ints[35] = save_.ints[35] + scr[1];
						break;
					}
				case 32: {
						// save_.ints[74] goes back to 0 unless a third element supplies its value.
						save_.ints[55] = scr[1];
						save_.ints[74] = 0;
						if (2 < scr.Length) {
							save_.ints[74] = scr[2];
						}
						break;
					}
				case 33: {
						// cruisePlan_ grows by one slot set to -1, and the old entries are copied
						// over. The new length is save_.ints[67] after the increment, and it must
						// be at least the current cruisePlan_.Length for Arraycopy to fit.
						save_.ints[67] = save_.ints[67] + 1;
						int[] cruisePlan = new int[save_.ints[67]];
						for (int i = 0; i < cruisePlan.Length; i++) {
							cruisePlan[i] = -1;
						}
						java.lang.JSystem.Arraycopy(cruisePlan_, 0, cruisePlan, 0, cruisePlan_.Length);
						cruisePlan_ = cruisePlan;
						break;
					}
				case 34: {
						// (10000 / 100) * 100 gives 10000. It is appended with YEN formatting to
						// the tab-separated scriptArgStrings_ and stored as the only element of
						// scriptArgInts_.
						int percent = 10000;
						percent = (percent / 100) * 100;
						if (StringEx.Length(scriptArgStrings_) > 0) {
							scriptArgStrings_ = scriptArgStrings_ + "\t";
						}
						scriptArgStrings_ = scriptArgStrings_ + MyFormBase.YEN(percent);
						scriptArgInts_ = new int[]{percent};
						break;
					}
				case 35: {
						// 外交
						CountryData cd = countryData_[scr[1]];
						// The form from DiplomaticRelations is returned, but Push is not called
						// for it here.
						sf = DiplomaticRelations(cd);
						break;
					}
				case 36: {
						InvestData ivd = investData_[scr[1]];
						sf = new SubForm(SubForm.TYPE_INDUSTRY_RESULT);
						sf.invest_ = ivd;
						Push(sf);
						break;
					}
				case 37: {
						// 特殊会話
						if (scr.Length > 1) {
							// With no form id in this opcode, the string ids start at index 1.
							string nargs = string.Empty;
							for (int i = 1; i < scr.Length; i++) {
								if (i != 1) {
									nargs = nargs + "\t";
								}
								string str = EventData.stringTable_[scr[i]];
								nargs += StringUtil.Replace(str, args);
							}
							args = nargs;
						}
						// The band of delayId picks the text: 3000 to 7999 use the invest entry's
						// find, invest, finish, success or failure talk text, and 9000 to 9999 use
						// the excursion text. A script equal to investData_[3].investScript_ gives
						// 4003, so investTalkText_ of entry 3 is used. Any other band leaves
						// talktext null, which is only logged.
						int delayId = GetDelayId(script);
						int eventId = delayId % 1000;
						string talktext = null;
						if (3000 <= delayId && delayId < 4000) {
							talktext = investData_[eventId].findTalkText_;
						}
						if (4000 <= delayId && delayId < 5000) {
							talktext = investData_[eventId].investTalkText_;
						}
						if (5000 <= delayId && delayId < 6000) {
							talktext = investData_[eventId].finishTalkText_;
						}
						if (6000 <= delayId && delayId < 7000) {
							talktext = investData_[eventId].successTalkText_;
						}
						if (7000 <= delayId && delayId < 8000) {
							talktext = investData_[eventId].failureTalkText_;
						}
						if (7000 <= delayId && delayId < 8000) {
							talktext = investData_[eventId].failureTalkText_;
						}
						if (9000 <= delayId && delayId < 10000) {
							talktext = excursionEventData_[eventId].eventTalkText_;
						}
						if (talktext == null) {
							if (Config.PRINT) {
								Log.Info("特殊对话运行失败" + delayId + "未能找到", null);
							}
						} else {
							sf = SubForm.MakeTalkForm(talktext, args);
							Push(sf);
						}
						break;
					}
				case 38: {
						// EX脚本
						if (scr[1] == 0) {
							// scr[1] is a sub-command. For 0, the character at save_.ints[8] is
							// used, and countries are counted whose state is not 2 and whose
							// relation value from that character's hometown is below 10.
							Character c = characters_[save_.ints[8]];
							int all = 0;
							for (int i = 0; i < countryData_.Length; i++) {
								CountryData cd = countryData_[i];
								if (cd.state_ == 2) {
									continue;
								}
								if (countryData_[c.hometown_].diplomaticRelations_[i] >= 10) {
									continue;
								}
								all++;
							}
							// If any such country is found, diplomacy for the hometown opens and
							// the country intro runs. Otherwise the first not-yet-run event among
							// 218, EVENT_PRESENT_BRIRILIN2 and 220 runs, and once all three have
							// run nothing happens.
							if (all > 0) {
								DiplomaticRelations(countryData_[c.hometown_]);
								ExecEvent(EVENT_COUNTRY_INTRO, null, null);
							} else {
								if (!CheckAlreadyEvent(218)) {
									ExecEvent(218, null, null);
								} else {
									if (!CheckAlreadyEvent(EVENT_PRESENT_BRIRILIN2)) {
										ExecEvent(EVENT_PRESENT_BRIRILIN2, null, null);
									} else {
										if (!CheckAlreadyEvent(220)) {
											ExecEvent(220, null, null);
										}
									}
								}
							}
						} else if (scr[1] == 1) {
							sf = new SubForm(SubForm.TYPE_DIPLOMATIC_RELATIONS);
							// The last country is set to state 2, and a diplomacy form gets its
							// index in arg1_ and 1 in arg2_.
							countryData_[countryData_.Length - 1].ChangeState(2);
							sf.arg1_ = countryData_.Length - 1;
							sf.arg2_ = 1;
							Push(sf);
						} else if (scr[1] == 2) {
							// Sub-command 2 sets bit 16 of the flag word; sub-command 3 increments
							// save_.ints[80].
							save_.ints[6] = save_.ints[6] | 16;
						} else if (scr[1] == 3) {
							save_.ints[80] = save_.ints[80] + 1;
						}
						break;
					}
			}
			return sf;
		}
		/// <summary>
		/// True only if every term array passes. Checking stops at the first failure, and an empty
		/// array gives true.
		/// </summary>
		public bool CheckTermScript(int[][] terms)
		{
			bool result = true;
			for (int i = 0; i < terms.Length; i++) {
				result = CheckTermScript(terms[i]);
				if (!result) {
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// terms[0] == 1 negates the result, and terms[1] selects a value or test. Operands start
		/// at index 2, and index moves past each one. Any elements left over form an inclusive
		/// range (minimum, then an optional maximum) on var_. For example, {0,3,10,20} passes when
		/// save_.ints[0]+1 is between 10 and 20, and {1,3,10} passes when it is below 10.
		/// </summary>
		public bool CheckTermScript(int[] terms)
		{
			long var_ = 0;
			// 条件式の取得
			var_ = 0;
			int index = 2;
			bool result = true;
			// Selectors not listed leave result true and var_ at 0, and then go to the range
			// check.
			switch (terms[1]) {
				case 0:
					{
						result = false;
						break;
					}
				case 1:
					{
						var_ = save_.lngs[0];
						break;
					}
				case 2:
					{
						result = CheckAlreadyEvent(terms[index++]);
						break;
					}
				// For cases 3 to 5, the stored value plus one is what gets compared.
				case 3:
					{
						// 満足値
						var_ = save_.ints[0] + 1;
						break;
					}
				case 4:
					{
						// 愛好値
						var_ = save_.ints[1] + 1;
						break;
					}
				case 5:
					{
						// 信用値
						var_ = save_.ints[2] + 1;
						break;
					}
				// This uses integer division: 7200 gives 3, and 3599 gives 1.
				case 6:
					{
						// 航海時間
						var_ = save_.ints[3] / 3600 + 1;
						break;
					}
				case 7:
					{
						// アイテム取得済み
						result = itemData_[terms[index++]].state_ == 1;
						break;
					}
				case 8:
					{
						// チップ取得済み
						result = chipModels_[terms[index++]].state_ == 1;
						break;
					}
				case 9:
					{
						var_ = 12;
						break;
					}
				case 10:
					{
						break;
					}
				case 11:
					{
						// 探索完了済み
						result = investData_[terms[index++]].state_ == 3;
						break;
					}
				case 12:
					{
						// クルーの人気度合計
						for (int i = 0; i < characters_.Length; i++) {
							Character c = characters_[i];
							var_ = var_ + c.fan_;
						}
						break;
					}
				case 13:
					{
						// 特定クルーの人気度
						Character c = characters_[terms[index++]];
						var_ = var_ + c.fan_;
						break;
					}
				case 14:
					{
						// 特定クルーの人気度
						Character c = characters_[terms[index++]];
						var_ = var_ + c.fan_;
						break;
					}
				case 15:
					{
						var_ = 0;
						break;
					}
				case 16:
					{
						break;
					}
				case 18:
					{
						// クルーの乗船回数
						Character c = characters_[terms[index++]];
						var_ = c.lodgingCount_;
						break;
					}
				case 19:
					{
						// 特定チップの使用回数
						var_ = chipModels_[terms[index++]].useNum_;
						break;
					}
				case 22:
					{
						// 購入数
						int buyNum = itemData_[terms[index++]].buyNum_;
						// buyNum becomes var_ when a range follows. Without one, the term passes
						// when buyNum is above 0.
						if (index < terms.Length) {
							var_ = buyNum;
						} else {
							result = buyNum > 0;
						}
						break;
					}
				case 23:
					{
						result = characters_[terms[index++]].state_ == 1;
						break;
					}
				case 25:
					{
						break;
					}
				case 26:
					{
						break;
					}
				case 27:
					{
						// アイテム使用回数
						var_ = scriptArgMapChip_.GetModel().itemUseNum_[terms[index++]];
						break;
					}
				case 30:
					{
						// 特定クルーか、性別ごとの人気度
						int type = terms[index++];
						// A type below 1000 is a character id, whose fan_ counts only in state 1.
						// From 1000 to 3999, fan_ is summed over normal customers of gender
						// type%1000 whose state is not 0. At 4000 and above, var_ stays 0.
						if (type < 1000) {
							Character c = characters_[type];
							if (c.state_ == 1) {
								var_ = c.fan_;
							}
						} else {
							int gender = type % 1000;
							for (int i = 0; i < characters_.Length; i++) {
								Character c = characters_[i];
								if (!c.CheckNormalCustomer()) {
									continue;
								}
								if (c.state_ == 0) {
									continue;
								}
								if (type < 4000) {
									// 性別別
									if (c.gender_ == gender) {
										var_ += c.fan_;
									}
								}
							}
						}
						break;
					}
				case 31:
					{
						// 船の人気度
						var_ = GetShipPopularity();
						break;
					}
				case 32:
					{
						if (Config.DEBUG) Log.Info("这个功能无法使用哦", null);
						// A value of -1 returns false at once and skips the negation by terms[0],
						// so a negated term fails too. The same holds for case 33.
						if (scriptArgVisitMoney_ == -1) {
							return false;
						}
						var_ = scriptArgVisitMoney_;
						break;
					}
				case 33:
					{
						if (scriptArgVisitSatisfaction_ == -1) {
							return false;
						}
						var_ = scriptArgVisitSatisfaction_;
						break;
					}
				case 34:
					{
						var_ = maps_[0].modelTable_[terms[index++]].Size();
						break;
					}
				case 35:
					{
						// The operand is the percentage chance that the condition holds.
						result = Random(100) < terms[index++];
						break;
					}
				case 36:
					{
						// 査定候補数
						var_ = scriptArgEstimation_;
						break;
					}
				case 37:
					{
						var_ = save_.ints[54];
						break;
					}
				case 38:
					{
						result = countryData_[terms[index++]].state_ == 2;
						break;
					}
				case 39:
					{
						// 国のファン数
						var_ = countryData_[terms[index++]].GetFans();
						break;
					}
				case 40:
					{
						// 地域の人気度合計
						AreaData area = areaData_[terms[index++]];
						for (int i = 0; i < countryData_.Length; i++) {
							CountryData cd = countryData_[i];
							if (cd.area_ == area.id_ && cd.state_ == 2) {
								for (int j = 0; j < cd.people_.Length; j++) {
									Character c = characters_[cd.people_[j]];
									if (c.state_ == 1) {
										var_ = var_ + c.fan_;
									}
								}
							}
						}
						break;
					}
				case 41:
					{
						// お客様人気度合計
						for (int i = 0; i < characters_.Length; i++) {
							Character c = characters_[i];
							if (c.state_ == 1) {
								var_ = var_ + c.fan_;
							}
						}
						break;
					}
				case 42:
					{
						// 開国数
						for (int i = 0; i < countryData_.Length; i++) {
							if (countryData_[i].state_ == 2) {
								var_++;
							}
						}
						break;
					}
				case 43:
					{
						// index is not advanced here, so this 0 operand is also read as the range
						// minimum, which a var_ of 0 meets. The term passes when every
						// greatestExamRank_ entry is at the highest index of EXAM_RANK_PARAM. Any
						// other operand leaves result true.
						if (terms[index] == 0) {
							result = true;
							for (int i = 0; i < greatestExamRank_.Length; i++) {
								if (greatestExamRank_[i] < EXAM_RANK_PARAM.Length - 1) {
									result = false;
								}
							}
						}
						break;
					}
			}
			// For test-only selectors var_ stays 0, so any trailing elements are compared against
			// 0.
			if (result && index < terms.Length) {
				result = terms[index] <= var_ && (terms.Length <= index + 1 || !(var_ > terms[index + 1]));
			}
			if (terms[0] == 1) {
				result = !result;
			}
			if (!result) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Finds a script by reference equality, searching the tables in a fixed order and
		/// returning the first match. The id is the band base plus the index: events 0, item exec
		/// 1000, item purchase 2000, invest find to failure 3000 to 7000, characters 8000,
		/// excursions 9000, port-in 10000, ranks 11000, bonuses 12000. An index of 1000 or more
		/// would spill into the next band. Returns -1 when nothing matches.
		/// </summary>
		public int GetDelayId(int[][] script)
		{
			// イベント用
			for (int i = 0; i < eventData_.Length; i++) {
				if (eventData_[i] == null) {
					continue;
				}
				if (script == eventData_[i].execsScript_) {
					return 0 + i;
				}
			}
			// アイテム用
			for (int i = 0; i < itemData_.Length; i++) {
				if (itemData_[i] == null) {
					continue;
				}
				if (script == itemData_[i].execsScript_) {
					return 1000 + i;
				}
				if (script == itemData_[i].purchaseScript_) {
					return 2000 + i;
				}
			}
			// 発掘全種用
			for (int i = 0; i < investData_.Length; i++) {
				if (investData_[i] == null) {
					continue;
				}
				if (script == investData_[i].findScript_) {
					return 3000 + i;
				}
				if (script == investData_[i].investScript_) {
					return 4000 + i;
				}
				if (script == investData_[i].finishScript_) {
					return 5000 + i;
				}
				if (script == investData_[i].successScript_) {
					return 6000 + i;
				}
				if (script == investData_[i].failureScript_) {
					return 7000 + i;
				}
			}
			// 固定キャラ用
			for (int i = 0; i < characters_.Length; i++) {
				if (script == characters_[i].specialExecScript_) {
					return 8000 + i;
				}
			}
			// 観光用
			for (int i = 0; i < excursionEventData_.Length; i++) {
				if (script == excursionEventData_[i].execsScript_) {
					return 9000 + i;
				}
			}
			// 入港イベント用
			for (int i = 0; i < countryData_.Length; i++) {
				if (script == countryData_[i].portInEvent_) {
					return 10000 + i;
				}
			}
			// ランク脚本用
			for (int i = 0; i < rankData_.Length; i++) {
				if (script == rankData_[i].finalScript_) {
					return 11000 + i;
				}
			}
			// ボーナスイベントチップ用
			for (int i = 0; i < bonusData_.Length; i++) {
				if (script == bonusData_[i].eventExec_) {
					return 12000 + i;
				}
			}
			if (Config.PRINT) {
				Log.Info("getDelayId:-1", null);
			}
			return -1;
		}
		/// <summary>
		/// This is the inverse of GetDelayId: delayId / 1000 picks the table and delayId % 1000 the
		/// index. For example, 4003 gives investData_[3].investScript_. Ids of 13000 and above give
		/// null.
		/// </summary>
		public int[][] GetDelayScript(int delayId)
		{
			int eventId = delayId % 1000;
			if (delayId < 1000) {
				// イベント
				return eventData_[eventId].execsScript_;
			} else if (delayId < 2000) {
				// アイテム
				return itemData_[eventId].execsScript_;
			} else if (delayId < 3000) {
				return itemData_[eventId].purchaseScript_;
			} else if (delayId < 4000) {
				return investData_[eventId].findScript_;
			} else if (delayId < 5000) {
				return investData_[eventId].investScript_;
			} else if (delayId < 6000) {
				return investData_[eventId].finishScript_;
			} else if (delayId < 7000) {
				return investData_[eventId].successScript_;
			} else if (delayId < 8000) {
				return investData_[eventId].failureScript_;
			} else if (delayId < 9000) {
				return characters_[eventId].specialExecScript_;
			} else if (delayId < 10000) {
				return excursionEventData_[eventId].execsScript_;
			} else if (delayId < 11000) {
				return countryData_[eventId].portInEvent_;
			} else if (delayId < 12000) {
				return rankData_[eventId].finalScript_;
			} else if (delayId < 13000) {
				return bonusData_[eventId].eventExec_;
			}
			return null;
		}
		/// <summary>
		/// Stacks the form above the FormManager's current form and returns FormManager's result.
		/// </summary>
		public bool Push(FormBase form)
		{
			FormManager fm = FormManager.GetInstance();
			return fm.Push(fm.GetCurrentForm(), form);
		}
		/// <summary>
		/// Types 0 to 3 use the layout {type, map, deck, xi, yi, x, y, timer, value}. DrawEffect
		/// reads the chip as mapchips_[yi][xi] and places the drawing at pixel x,y. The timer
		/// starts at 0.
		/// </summary>
		public void AddEffectSurplus(int map, int deckNo, int xi, int yi, int x, int y, int value)
		{
			effect_.AddElement(new int[]{0, map, deckNo, xi, yi, x, y, 0, value});
		}
		public void AddEffectEstimation(int map, int deckNo, int xi, int yi, int x, int y, int value)
		{
			effect_.AddElement(new int[]{1, map, deckNo, xi, yi, x, y, 0, value});
		}
		public void AddEffectNote(int map, int deckNo, int xi, int yi, int x, int y, int value, float vx, float vy)
		{
			// Position is stored as fixed point times 1000, the velocity times 1000 sits in
			// elements 9 and 10, and the starting y times 1000 is in element 11. For example, vx
			// 0.25 becomes 250.
			effect_.AddElement(new int[]{2, map, deckNo, xi, yi, x * 1000, y * 1000, 0, value, (int)(vx * 1000.0f), (int)(vy * 1000.0f), y * 1000});
		}
		public void AddEffectBeauty(int map, int deckNo, int xi, int yi, int x, int y)
		{
			effect_.AddElement(new int[]{3, map, deckNo, xi, yi, x, y, 0});
		}
		public void AddEffectKirakira(Human human)
		{
			// Types 4 to 6 use {type, human id, timer}, and type 7 uses {type, value, timer}.
			effect_.AddElement(new int[]{4, human.id_, 0});
		}
		public void AddEffectExchange(Human human)
		{
			effect_.AddElement(new int[]{5, human.id_, 0});
		}
		public void AddEffectLevelUp(Human human)
		{
			effect_.AddElement(new int[]{6, human.id_, 0});
		}
		public void AddEffectExcursion(int v)
		{
			effect_.AddElement(new int[]{7, v, 0});
		}
		/// <summary>
		/// Inside the switch, continue moves on to the next effect. Effects tied to a person look
		/// the person up by id in maps_[0].
		/// </summary>
		public void DrawEffect(Graphics g, int camX, int camY)
		{
			for (int i = 0; i < effect_.Size(); i++) {
				int[] ary = (int[])effect_.ElementAt(i);
				switch (ary[0]) {
					case 4: {
							// キラキラ
							Human human = SearchHumanId(maps_[0], ary[1]);
							// Skipped when the person is missing or hidden, or when the map chip's
							// viewFlag_ has neither bit of mask 6 set.
							if (human == null || !human.Visible()) {
								continue;
							}
							MapChip mc = human.map_.GetMapChip(human.deck_, human.x_, human.y_);
							if ((mc.viewFlag_ & 6) == 0) {
								continue;
							}
							int x = human.drawX_ - camX;
							int y = human.drawY_ - human.map_.GetDeckHeight(human.deck_) - camY - 4;
							resCom_.DrawSeb(g, x, y, 91, ary[2]);
							break;
						}
					case 5: {
							// 交換
							Human human = SearchHumanId(maps_[0], ary[1]);
							if (human == null || !human.Visible()) {
								continue;
							}
							MapChip mc = human.map_.GetMapChip(human.deck_, human.x_, human.y_);
							if ((mc.viewFlag_ & 6) == 0) {
								continue;
							}
							int x = human.drawX_ - camX - 5;
							int y = human.drawY_ - human.map_.GetDeckHeight(human.deck_) - Graph.Easing(2, 10, 4, ary[2], 100) - 18 - camY - 5;
							resCom_.DrawSeb(g, x, y, 92, 1);
							break;
						}
					case 6: {
							// レベルアップ
							Human human = SearchHumanId(maps_[0], ary[1]);
							if (human == null || !human.Visible()) {
								continue;
							}
							MapChip mc = human.map_.GetMapChip(human.deck_, human.x_, human.y_);
							if ((mc.viewFlag_ & 6) == 0) {
								continue;
							}
							int x = human.drawX_ - camX + 2;
							// The offset ((t-10)^2 - 100) / 10 is 0 at t = 0, -10 at t = 10 and 0
							// again at t = 20, so the icon rises and falls back.
							int y = human.drawY_ - 22 - human.map_.GetDeckHeight(human.deck_) + ((ary[2] - 10) * (ary[2] - 10) - 100) / 10 - 10 - camY;
							resCom_.DrawSeb(g, x, y, 47, 0);
							break;
						}
					case 7: {
							// 観光
							break;
						}
					default: {
							Map map = maps_[ary[1]];
							if (map == null) {
								continue;
							}
							// Child chips are redirected to the building's main chip before the
							// visibility test.
							MapChip mc = map.deck_[ary[2]].mapchips_[ary[4]][ary[3]];
							if (mc == null) {
								continue;
							}
							if (mc.CheckChild()) {
								mc = mc.GetBuilding().mapchip_;
							}
							if ((mc.viewFlag_ & 6) == 0) {
								continue;
							}
							if (ary[0] == 0) {
								// When sysSave_.ints[13] is 1, the value is divided by 100 and
								// label frame 12 is used instead of 11.
								int bigNum = ary[8];
								if (sysSave_.ints[13] == 1) {
									bigNum /= 100;
								}
								// commaNum is the number of trailing zeros minus 2, capped at 6,
								// or -1 with fewer than two. For example, 25000 gives 1 and 1234
								// gives -1.
								int commaNum = -1;
								if (bigNum > 0) {
									int divisor = 100;
									for (int j = 0; j < 7; j++) {
										if (bigNum % divisor == 0) {
											commaNum = j;
										} else {
											break;
										}
										divisor *= 10;
									}
								}
								int commaSize = 0;
								if (commaNum != -1) {
									// commaSize counts the commaNum+2 trimmed zeros plus one comma
									// per three of them, so 25000 gives 4. With three-digit
									// grouping, "25,000" is trimmed to "25", and frame 1 of
									// seb[60] is drawn after it as a suffix.
									commaSize = commaNum + 2 + (commaNum + 2) / 3;
								}
								int width = 9;
								// The width uses the untrimmed digit count, 9 for the label plus 8
								// per digit, and half of it centres the drawing on x.
								width += StringEx.Length(JString.ValueOf(bigNum)) * 8;
								int drawX = ary[5] - width / 2 - camX;
								int drawY = ary[6] - Graph.Easing(2, 10, 4, ary[7], 100) - 2 - camY;
								string text = CommaSeparate(bigNum);
								text = StringEx.SubstringJ(text, 0, StringEx.Length(text) - commaSize);
								if (sysSave_.ints[13] == 0) {
									resCom_.seb[59].DrawFrame(g, drawX, drawY, resCom_.img, 11, -1);
								} else {
									resCom_.seb[59].DrawFrame(g, drawX, drawY, resCom_.img, 12, -1);
								}
								drawX += 9;
								bool comma = false;
								for (int k = 0; k < StringEx.Length(text); k++) {
									char c = StringEx.CharAt(text, k);
									if (c == ',') {
										comma = true;
									} else {
										// Frame c - 48 turns a '0' to '9' character into 0 to 9. A
										// comma does not advance drawX; instead frame 10 is drawn
										// 2 pixels left of the digit that follows it.
										resCom_.seb[59].DrawFrame(g, drawX, drawY, resCom_.img, c - 48, -1);
										if (comma) {
											resCom_.seb[59].DrawFrame(g, drawX - 2, drawY, resCom_.img, 10, -1);
											comma = false;
										}
										drawX += 8;
									}
								}
								if (commaNum != -1) {
									resCom_.seb[60].DrawFrame(g, drawX, drawY, resCom_.img, commaNum, -1);
								}
							} else if (ary[0] == 1) {
								int x = ary[5] - camX;
								int y = ary[6] - Graph.Easing(2, 10, 4, ary[7], 100) - 2 - camY;
								resCom_.DrawSeb(g, x - 4 - 1, y + 6, 30, 0);
								DrawNumImage(g, 11, ary[8], x + 2, y);
							} else if (ary[0] == 2) {
								// The fixed-point position is converted back to pixels.
								int x = ary[5] / 1000 - camX;
								int y = ary[6] / 1000 - camY;
								resGame_.DrawSeb(g, x, y, 78, ary[8]);
							} else if (ary[0] == 3) {
								int x = ary[5] - camX;
								int y = ary[6] - camY;
								// The frame changes once every two timer ticks.
								resGame_.DrawSeb(g, x, y, 81, ary[7] / 2);
							}
							break;
						}
				}
			}
		}
		/// <summary>
		/// A screen-space pass that draws only type 7: the number sits at the bottom right of the
		/// game view, eases upward, and is drawn only while its timer is non-negative.
		/// </summary>
		public void DrawEffect2(Graphics g)
		{
			for (int i = 0; i < effect_.Size(); i++) {
				int[] ary = (int[])effect_.ElementAt(i);
				switch (ary[0]) {
					case 7: {
							if (ary[2] >= 0) {
								GameView view = GameView.GetInstance();
								int x = view.GetGameWidth() - 6;
								int y = view.GetGameHeight() - 4 - Graph.Easing(0, 6, 4, ary[2], 100) - 2;
								DrawNumImage(g, 11, JString.ValueOf(ary[1]), x, y, 0, 68);
							}
							break;
						}
				}
			}
		}
	}

}

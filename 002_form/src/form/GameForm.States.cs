/*
 * Runs one update step of the game screen. It first refreshes the view size and clears per-frame
 * script arguments, then advances the frame counters, releases a pending dialog and starts
 * one-time events. It then branches on state_. Deck selection is handled first. The main state
 * drives the port-call cycle kept in save slot ints[45], advances time, and runs every human and
 * building. The building, stairway, destruct, road, replace and guide-room states read the cursor
 * and the confirm and cancel keys. Player input is read only on calls where frameCount is 0, and
 * many branches end the step early. Shared soft-label keys, popup updates and the refresh of
 * invalidated buildings run last.
 */
using System;
using java.lang;
using java.util;
using UnityEngine;
using bririlin.unity;
using bririlin.common;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using data;
using game;

namespace form {
	public partial class GameForm  : MyFormBase
	{
		/// <summary>
		/// Called with frameCount 0 for the first call of a frame and with a positive value for
		/// later calls; input, the building-mode branches and several events are read only when
		/// frameCount is 0. The step can end early at many points, returning either true or the
		/// result of a Push.
		/// </summary>
		private bool UpdateState(int frameCount)
		{
			

				// Recomputed on every call so the playfield follows the current view size; VIEW_H
				// leaves out the VIEW_Y band at the top.
				VIEW_W = view_.GetGameWidth();
				VIEW_H = view_.GetGameHeight() -  VIEW_Y;
				
				// errLine_ is overwritten with a new checkpoint number at each stage, so after an
				// exception its value shows the last stage that was reached.
				errLine_ = 1;
				// The script argument slots go back to their -1 or null values at the start of
				// every call, so values set by an earlier script run do not carry into scripts
				// started in this step.
				apdat_.scriptArgCharacter_ = -1;
				apdat_.scriptArgMapChip_ = null;
				apdat_.scriptArgVisitMoney_ = -1;
				apdat_.scriptArgVisitSatisfaction_ = -1;
				
				apdat_.PlayBgm (apdat_.GetMainBGM ());

				errLine_ = 2;
				if (dialog_ != null) {
						if (frameCount > 0)
							return true;

						try {
							int id = dialog_.dialogId_;
						} finally {
								dialog_ = null;
						}
				}
				
				errLine_ = 3;
				// Wraps to 0 before int.MaxValue, so frame_ stays in [0, int.MaxValue) and cannot
				// overflow.
				frame_ = (frame_ + 1) % int.MaxValue;

				int minute = 10;
				// ints[38] moves by 10 per call modulo 300, cycling 0, 10, …, 290, 0, which is 30
				// steps per cycle.
				apdat_.save_.ints[38] = (apdat_.save_.ints [38] + minute) % (240 + 60);
				int nowHour = apdat_.GetTime()/3600;
				
				errLine_ = 4;
				// ints[53] is a counter where -1 means idle. Once started it counts up by one per
				// call and goes back to -1 on reaching 4000/50 = 80, for example 79 → 80 → -1.
				if (apdat_.save_.ints[53] != -1) {
						apdat_.save_.ints[53]++;
						if (apdat_.save_.ints[53] >= (4000.0f / 50.0f)) {
								apdat_.save_.ints[53] = -1;
						}
				}		
				
				errLine_ = 5;
				// On repeat calls the step stops here while another form is on top; a frameCount 0
				// call continues regardless.
				if (frameCount > 0 && (formMan_.GetTopForm() != this)) {
						return false;
				}
				
				// The tab-joined argument carries save_.strs[0] and the names of the first two
				// ports in cruisePlan_. CheckAlreadyEvent limits this event to one run, and the
				// step ends on the call that starts it.
				if (!apdat_.CheckAlreadyEvent(DLGID_TESTLIMIT)) {
						apdat_.ExecEvent(DLGID_TESTLIMIT, apdat_.save_.strs[0] + "\t" + apdat_.countryData_[apdat_.cruisePlan_[0]].name_ + "\t" + apdat_.countryData_[apdat_.cruisePlan_[1]].name_, null);
						return false;
				}
				
				// Effect updates and map offset updates are wrapped separately, so an exception in
				// either one is swallowed and the rest of the step still runs.
				try
				{
						apdat_.UpdateEffect();
				}
				catch (Exception e)
				{
				}
				
				try
				{
						for (int i = 0; i < apdat_.maps_.Length; i++)
						{
								Map map = apdat_.maps_[i];
								if (map != null)
										map.UpdateOffset();
						}
				}
				catch (Exception e)
				{
				}
				
				// While a human is being caught or a build is being tracked, the cursor eases from
				// catchStartCursor toward the target as catchFrame_ advances. When catchFrame_
				// reaches 6, the catch ends in STATE_MAIN or the build-tracking flag is cleared.
				if (state_ == STATE_CATCH || isBuildTrack_)
				{			// カメラの移動
						int targetX;
						int targetY;
						// A human's draw position is map-relative, so its map's offset is added,
						// and the point sits 10 pixels above the figure's height. A map chip
						// target uses a fixed offset of 22, 11 from its draw origin instead.
						if (catchHuman_ != null)
						{
								targetX = catchHuman_.drawX_;
								targetY = catchHuman_.drawY_ - catchHuman_.GetHeight() - 10;
								int[] offset = catchHuman_.map_.GetOffset();
								targetX += offset[0];
								targetY += offset[1];
						}
						else
						{
								targetX = catchMapChip_.drawX_ + 22;
								targetY = catchMapChip_.drawY_ + 11;
						}
						targetX = Graph.Easing(catchStartCursorX_, targetX, 5, catchFrame_, 0);
						targetY = Graph.Easing(catchStartCursorY_, targetY, 5, catchFrame_, 0);
						SetCursor(targetX, targetY);
						// The cursor hide wait is reset to 40 on every eased step, so it only
						// starts to run down after the easing has finished.
						cursorHideWait_ = 40;						
						if ((catchFrame_ += 1) >= 6)
						{
								if (state_ == STATE_CATCH)
										ChangeState(STATE_MAIN);
								else
									isBuildTrack_ = false;
						}
				}
				
				// Until build tracking finishes, nothing after the camera easing runs.
				if (isBuildTrack_) {
						return true;
				}



				// Deck selection runs only on the first call of a frame. It is a separate if, so
				// when it hands control back to STATE_MAIN, the main branch below still runs in
				// the same step.
				if (state_ == STATE_DECK && frameCount == 0) {
						// カーソル移動

	
	
						bool moved = MoveCursor(false);

						int oldSelect = apdat_.save_.ints[37];
						// The first GetDummyDeckNum() decks are skipped, so ints[37] cycles
						// through [sDeck, deck_.Length). For example, with 5 decks and 2 dummies,
						// sDeck is 2 and deckNum is 3. Moving forward from 4 gives 2 + (4-2+1)%3 =
						// 2, and moving back from 2 gives 2 + (0-1+3)%3 = 4.
						int deckNum = apdat_.maps_[0].deck_.Length - apdat_.maps_[0].GetDummyDeckNum();
						int sDeck = apdat_.maps_[0].GetDummyDeckNum();
						if (canvas_.CheckKeyRepeat(131072)) {
								apdat_.save_.ints[37] = sDeck + (apdat_.save_.ints[37] - sDeck + 1) % deckNum;
						} else
						if (canvas_.CheckKeyRepeat(524288)) {
								apdat_.save_.ints[37] = sDeck + (apdat_.save_.ints[37] - sDeck - 1 + deckNum) % deckNum;
						} else
						if (canvas_.CheckKeyPulse(1048576) || canvas_.CheckKeyRepeat(65536) || canvas_.CheckKeyRepeat(262144) || apdat_.IsPushSoftLabel(3)) {
								if (beforeDeckState_ == STATE_BUILD) {
										BuildMode(buildNo_);
								} else
								if (beforeDeckState_ == STATE_DESTRUCT) {
										DestructMode();
								} else
								if (beforeDeckState_ == STATE_REPLACE) {
										// A pending replace source (replaceFromDeck_ not -1) is
										// looked up again in deck_, so the chosen building stays
										// selected across the deck visit.
										if (replaceFromDeck_ != -1)
												ReplaceMode(apdat_.maps_[0].deck_[replaceFromDeck_].mapchips_[replaceFromY_][replaceFromX_]);
										else
												ReplaceMode(null);
								} else
										if (beforeDeckState_ == STATE_GUIDE_ROOM) {
												// For the guide room, state_ is set directly and the
												// DLGID_TESTLIMIT popups are removed before
												// GuideRoomMode runs. GuideRoomMode receives
												// guideHuman_ when it is set and inviteInvest_
												// otherwise.
												state_ = STATE_GUIDE_ROOM;
												apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
												if (guideHuman_ == null)
														GuideRoomMode(inviteInvest_, true);
												else
														GuideRoomMode(guideHuman_, true);
										} else {
												ChangeState(beforeDeckState_);
										}
						}


						// After a deck change, the cursor moves 30 pixels per deck step, upward
						// for a higher index. Going from deck 3 to deck 4 shifts ints[5] by -30.
						// No shift is made when beforeDeckState_ is 0.
						if (apdat_.save_.ints[37] != oldSelect) {
								ChangeDeck(apdat_.save_.ints[37]);

								int buildDeck = apdat_.save_.ints[37] - oldSelect;
								if (beforeDeckState_ != 0) {
										SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5] - buildDeck * 30);
								}
						}
			
				}

				// This branch runs, in order: one-time events, scripts, the port-call section
				// machine in ints[45], human control and update, and building updates. Cursor
				// focus is handled at the end.
				if (state_ == STATE_MAIN) {

						errLine_ = 10;


						// Event 142 starts once any item has stock above 0 and passes Check(16).
						if (!apdat_.CheckAlreadyEvent(142))
						{
								for (int j = 0; j < apdat_.itemData_.Length; j++)
								{
										if (apdat_.itemData_[j].stock_ > 0 && apdat_.itemData_[j].Check(16))
										{
												apdat_.ExecEvent(142, null, null);
												break;
										}
								}
						}

						// While event 113 has not run and money in lngs[0] is below 50000,
						// ints[20] counts calls up to DLGID_TESTLIMIT. Reaching the limit starts
						// the event and adds the income popup. Money of 50000 or more resets the
						// count, so the limit needs an unbroken run of low-money calls.
						if (!apdat_.CheckAlreadyEvent(113))
						{
								if (apdat_.save_.lngs[0] < 50000)
								{
										apdat_.save_.ints[20] = AppData.ClampMax(apdat_.save_.ints[20] + 1, DLGID_TESTLIMIT);
										if (apdat_.save_.ints[20] >= DLGID_TESTLIMIT)
										{
												apdat_.ExecEvent(113, null, null);
												apdat_.AddPopupMessage(0, LT("获得临时收入 <co=000080><0></co>", YEN(150000)));
										}
								}
								else
										apdat_.save_.ints[20] = 0;
						}

						// Update events are tried in table order. The first one that has not yet
						// run and whose term script passes is started, and the step ends, so at
						// most one starts per call.
						int eventIndex = 0;
						int eventCount = apdat_.updateEventData_.Length;
						for (; eventIndex < eventCount; eventIndex++)
						{
								if (apdat_.CheckAlreadyEvent(apdat_.updateEventData_[eventIndex].id_))
								{
										continue;
								}
								if (apdat_.CheckTermScript(apdat_.updateEventData_[eventIndex].termsScript_))
								{
										apdat_.ExecEvent(apdat_.updateEventData_[eventIndex].id_, null, null);
										return false;
								}
						}
						this.Script();

						errLine_ = 11;
						

						// A running script, or a state change made by the events or by Script(),
						// ends the step before time advances.
						if (script_.Size() > 0)
								return true;
						if (state_ != STATE_MAIN && state_ != STATE_DECK)
								return true;

						errLine_ = 12;
								
						// Buffered popup scripts are released one per call and only while no popup
						// is showing. Each entry is {int[] script, JInteger, image name}. An empty
						// name runs the script with the flag set to true. A non-empty name runs it
						// with false and then adds a popup using the stored integer with the name
						// as text.
						if (apdat_.popupMessages_.Size() == 0 && apdat_.popupScriptBuffer_.Size() > 0)
						{
								var popupSrc = (object[])apdat_.popupScriptBuffer_.FirstElement ();
								apdat_.popupScriptBuffer_.RemoveElementAt(0);
								string imageName = (string)popupSrc[2];
								
								apdat_.ExecuteScript((int[]) popupSrc[0], StringEx.Length(imageName)==0, (string) null, (int[]) null);
								
								if (StringEx.Length(imageName) > 0) {
						
									apdat_.AddPopupMessage( ((JInteger)popupSrc[1]).IntValue(), (string)popupSrc[2]);
								}
						}
						
						int delaySize = apdat_.delayEvents_.Size();
						// Removing an entry while walking the list forward is handled by stepping
						// delayIndex back and shrinking delaySize, so the element that shifts into the
						// slot is not skipped.
						for (int delayIndex = 0; delayIndex < delaySize; delayIndex++)
						{
								DelayEvent delay = (DelayEvent)apdat_.delayEvents_.ElementAt(delayIndex);
								// A delay event with hour_ set waits until the hour before the
								// time step equals hour_. hour_ is then set to -1, so from that
								// point wait_ counts down on every call. When wait_ reaches 0, the
								// rider's index is written to ints[8] before the delay script
								// runs.
								if (delay.hour_ != -1)
								{
										if (nowHour != delay.hour_)
												continue;
										delay.hour_ = -1;
								}
								delay.wait_--;
								if (delay.wait_ <= 0)
								{
										apdat_.delayEvents_.RemoveElementAt(delayIndex);
										delayIndex--;
										delaySize--;
										apdat_.save_.ints[8] = delay.rideChara_;
										apdat_.ExecuteScript(apdat_.GetDelayScript(delay.delayId_), true, delay.args_, delay.argi_, delay.line_);
								}
								
						}
						
						errLine_ = 13;
						
						// ints[76] counts down by one per call and stops at 0.
						if (apdat_.save_.ints[76] > 0) {
							apdat_.save_.ints[76]--;
						}
						
						if (frameCount == 0)
						{
								// Both seb entries advance once per frame. The debug key adds
								// 100000 to money only when Config.DEBUG_MONEYUP is set.
								apdat_.resCom_.seb[0].Frame();
								apdat_.resCom_.seb[1].Frame();
								// 金
								if (Config.DEBUG_MONEYUP && canvas_.CheckKeyRepeat(2048)) {
										apdat_.save_.lngs[0] += 100000;
								}
						}

						// delta is the time step passed to ProgressTime in this call. The checks
						// below also add it to the current time to tell whether this step reaches
						// a boundary such as 86400.
						int delta = DLGID_TESTLIMIT;


						int section = apdat_.save_.ints[45];

						// The condition groups as: (sections 2–5, ints[55] not -1, docked at the
						// start port and time past 28800) or section 7 or 8. When it holds, delta
						// becomes 0.
						if ((section == 3 || section == 4 || section == 5 || section == 2 ) && ( (apdat_.save_.ints[55] != -1 && apdat_.GetStartPort () == apdat_.save_.ints[42] && (28800) < apdat_.GetTime ())) || (section == 7 || section == 8) ) {

								delta = 0;

								// Outside section 8, list-1 humans on the ship are woken (sleepers
								// get the current time as wakeupTime_) and given bit 0x80. Port
								// list 0 is emptied. Port list-1 humans that are neither already
								// sending off nor Check(4) are reset, turned to direction 3 and
								// switched to STATE_SHIP_SEND_OFF. This repeats on every call
								// while the condition holds.
								if (section != 8) {

										for (int i = 0; i < apdat_.maps_ [0].humans_ [1]. Size (); i++) {
												Human  human = (Human)apdat_.maps_ [0].humans_ [1].ElementAt (i);
												if (human.state_ == Human.STATE_SLEEP) {
														human.wakeupTime_ = apdat_.GetTime ();
												}
												human.flag_ |= 0x80;
										}

										// The humans are first copied into a separate vector, and
										// RemoveHuman then runs over that copy rather than over
										// humans_[0] itself.
										Vector removes = new Vector ();
										for (int i = 0; i < apdat_.maps_ [1].humans_ [0].Size (); i++) {
												Human  human = (Human)apdat_.maps_ [1].humans_ [0].ElementAt (i);
												removes.AddElement (human);
										}

										for (int i = 0; i < removes.Size (); i++) {
												apdat_.RemoveHuman ((Human)removes.ElementAt (i));
								
										}

										for (int i = 0; i < apdat_.maps_ [1].humans_ [1].Size (); i++) {
												Human human = (Human)apdat_.maps_ [1].humans_ [1].ElementAt (i);
												if (human.state_ == Human.STATE_SHIP_SEND_OFF || human.Check (4)) {
														continue;
												}
												human.ClearQueue ();
												human.ClearScript ();
												human.ClearTarget ();
												human.dir_ = 3;
												human.ChangeState (Human.STATE_SHIP_SEND_OFF);
										}
								}

					
						}

						// Runs on the call whose step reaches 86400 while in section 3 or 4. For
						// example, time 86395 with delta 10 qualifies, but time 86400 does not,
						// because it is no longer below 86400.
						if ((section == 3 || section == 4) && apdat_.GetTime () < 86400 && 86400 <= apdat_.GetTime () + delta) {
								Map map = apdat_.maps_ [0];
								Map portMap = apdat_.maps_ [1];

								// Humans are collected from the port and ship lists first, then
								// removed. Each removal sits in its own try block, so one failing
								// RemoveHuman does not stop the others.
								Vector removedAtMidnight = new Vector ();

								for (int i = 0; i < portMap.humans_[1].Size (); i++) {
										Human human = (Human)portMap.humans_[1].ElementAt (i);
										if (human.home_ != null || human.CheckOnGangway () || human.inviteInvest_ != -1) {
												// An invited guest still on the pier is flown in again at the next port.
												if (human.inviteInvest_ != -1) {
														apdat_.investData_[human.inviteInvest_].ChangeState(2);
												}
												removedAtMidnight.AddElement (human);
										}
								}

								for (int i = 0; i < map.humans_[1].Size (); i++) {
										Human human = (Human)map.humans_[1].ElementAt (i);
										if (human.Check(128) || human.CheckOnGangway()) {
												removedAtMidnight.AddElement (human);
										}
								}

								for (int i = 0; i < portMap.humans_[0].Size (); i++) {
										Human human = (Human)portMap.humans_[0].ElementAt (i);
										removedAtMidnight.AddElement (human);
								}


								for (int i = 0; i < map.humans_[0].Size (); i++) {
										Human human = (Human)map.humans_[0].ElementAt (i);
										if (human.CheckOnGangway()) {
												removedAtMidnight.AddElement (human);
										}
								}


								for (int i = 0; i < portMap.humans_[2].Size (); i++) {
										Human human = (Human)portMap.humans_[2].ElementAt (i);
										
										removedAtMidnight.AddElement (human);
								}

								for(int i = 0; i < removedAtMidnight.Size(); i++) {
										try {
												apdat_.RemoveHuman((Human)removedAtMidnight.ElementAt(i));
										} catch (Exception e) {}
								}
								
						}
			
						// t, currentHour and currentMinute record the clock before ProgressTime,
						// and the code below compares them with the advanced values to detect
						// crossings. For example, currentHour 9 with nowHour 10 triggers the 10:00
						// block.
						int curTime = apdat_.save_.ints[3];
						int t = apdat_.GetTime ();
						int currentHour = t / 3600;
						int currentMinute = t / 60;



						
						this.ProgressTime (delta, frameCount);
						
						int afterTime = apdat_.GetTime();
						int afterMinute = afterTime / 60;
						nowHour = afterTime / 3600;
						
						// Every visitWait_ entry of the list-1 humans on each loaded map is
						// lowered by the number of whole minutes crossed. Going from 599 to 601
						// seconds is minute 9 to minute 10, so 1 is subtracted.
						if (currentMinute < afterMinute) {
								int passedMinute = afterMinute - currentMinute;
								for (int map=0;map<apdat_.maps_.Length;map++) {
										if (apdat_.maps_[map] == null) continue;

										Vector humans = apdat_.maps_[map].humans_[1];
										for (int i = 0; i < humans.Size (); i++) {
												Human  human = (Human)humans.ElementAt (i);
												for (int j = 0; j < human.visitWait_.Length; j++) {
														human.visitWait_ [j] -= passedMinute;
												}
										}
								}
						}
		
						if (Config.TRIAL_VERSION) {
							
								int year = apdat_.save_.ints[0];
								int month = apdat_.save_.ints[1];
								int day = apdat_.save_.ints[2];
								int time = apdat_.save_.ints[3];

								// The date in ints[0..2] and the seconds in ints[3] stop play
								// after year 1 month 2, or on year 1 month 2 day 3 once this step
								// reaches 24*3600. Three talk forms are pushed, then dialog_ is
								// tagged DLGID_TESTLIMIT, which the check at the top of the method
								// then waits on.
								if (year > 1 || (year == 1 && month > 2) || (year == 1 && month == 2 && day == 3 && time+delta >= 24*3600)) {
										
										Push (SubForm.MakeTalkForm (0, "辛苦你了。\nLite版到这里就结束了", (string)null));
										Push (SubForm.MakeTalkForm (0, "此外，制品版没有年数限制，玩家就能享受到更豪华的游轮之旅的乐趣了。", (string)null));
										Push (SubForm.MakeTalkForm (0, "往后可以访问正式版的网站了。", (string)null));
										dialog_ = SubForm.MakeTalkForm (0, "那么，让我们再会吧。", (string)null);
										dialog_.dialogId_ = DLGID_TESTLIMIT;
										return  Push (dialog_);
								}
						}
						
						// section is read again here because ProgressTime and the blocks above run
						// between the first read and this one.
						section = apdat_.save_.ints [45];
						
						// In sections 2 and 3 with a port map loaded, each customerTask_ entry
						// {character index, customer type, countdown} loses 1 per call. At 0, a
						// visitor spawns at a random model-139 building and is queued to a cell
						// one column right of and one row above the gangway chip. Walking from the
						// end lets RemoveElementAt(c) drop an entry without shifting entries not
						// yet visited.
						if (apdat_.maps_[1] != null) {
								if (section == 2 || section == 3) {
										Map portMap = apdat_.maps_ [1];
						
										for(int c=apdat_.customerTask_.Size()-1;c>=0;c--) {
												int[] invite = (int[])apdat_.customerTask_.ElementAt(c);
												if ((invite[2] -= 1) > 0) continue;
												
												MapChip pos=null;
												Vector targets = portMap.modelTable_[139];
												Building target = (Building)targets.ElementAt(AppData.Random(targets.Size()));
										
												Character chara = apdat_.characters_[invite[0]];
												Human visitor = apdat_.CreateHuman(portMap, 1, chara.id_);
												visitor.customerType_ = invite[1];
												MapChip targetChip = target.mapchip_;
												MapChip gangwayChip = portMap.GetGangway(137, 1).mapchip_;
												visitor.SetPosition(targetChip.GetCenter()[0], targetChip.GetCenter()[1], 3);
												visitor.deck_ = targetChip.deck_;
												visitor.flag_ |= 256;
												visitor.dir_ = 3;
												visitor.ChangeState(Human.STATE_NORMAL);
												visitor.SetQueue(5, gangwayChip.xi_ + 1, gangwayChip.yi_ - 1, 0);
												
												apdat_.customerTask_.RemoveElementAt(c);
										}

								}
						}

						// At 10:00, each investment of type 1 that is in state 2 and one step
						// short of done spawns an officer on deck 7, on the morning of a port's first
						// day, as the ship comes in (sections 1 and 2): the guest lands while the
						// pier is manned. Until then the investment waits. The officer runs a scripted
						// route: move, wait, ascend, rope, drop the passenger, rope back, then
						// leave. The invited guest rides along as the officer's follower, and the
						// investment then goes to state 4.
						if (currentHour < 10 && 10 <= nowHour) {
								for(int i=0;i<apdat_.investData_.Length;i++) {

										InvestData investData = apdat_.investData_[i];
										if (investData.state_ == 2 && investData.developTimeMax_ - 1 <= investData.developTime_ && investData.type_ == 1 && (apdat_.save_.ints[45] == 1 || apdat_.save_.ints[45] == 2)) {
												
												Map portMap = apdat_.maps_ [1];
												
												Building authorityOffice = (Building)portMap.modelTable_[144].FirstElement();
												Building signalSpot = (Building)portMap.modelTable_[145].FirstElement();
												Building gangway = (Building)portMap.modelTable_[146].FirstElement();

												// The officer starts five cells left of the gangway,
												// on the authority office's row, and carries bit
												// 512, which also makes the focus logic below let go
												// of it.
												int[] spot = apdat_.GetCellCenter(gangway.mapchip_.xi_ - 5, authorityOffice.mapchip_.yi_);
												
												Human officer = apdat_.CreateHuman(portMap, 2, 9);
												officer.flag_ |= 512;
												officer.deck_ = 7;
												officer.SetPosition(spot[0], spot[1], 2);
												officer.ChangeState(Human.STATE_NORMAL);
												officer.inviteInvest_ = investData.id_;


												spot = apdat_.GetCellCenter(gangway.mapchip_.xi_ - 3, gangway.mapchip_.yi_+8);
												
												officer.AddCommandMove(spot[0], spot[1], 0);
												officer.AddCommandWait(5, false);
												officer.AddCommandState(Human.STATE_HOVERING);
												officer.AddCommandWait(15, false);
												officer.AddCommandAscendDescent(authorityOffice.mapchip_.deck_+3);
												officer.AddCommandWait(20, false);
												officer.AddCommandRope(90, 9);
												officer.AddCommandWait(20, false);
												officer.AddCommandDumpPassenger(0);
												officer.AddCommandWait(40, false);
												officer.AddCommandRope(0, 9);
												officer.AddCommandWait(20, false);
						
												spot = apdat_.GetCellCenter(gangway.mapchip_.xi_ - 5, signalSpot.mapchip_.yi_+10);
												officer.AddCommandMove(spot[0], spot[1], 0);

												officer.AddCommandRemove();
												
												
												
												// A character in state 0 is moved to state 1 before
												// its visitor is created. The visitor uses the
												// officer as vehicle_ and shares its deck, so it
												// travels along the officer's command route.
												Character chara = apdat_.characters_[investData.inviteChara_];
												if (chara.state_ == 0) {
														chara.ChangeState(1);
												}
										
										
												Human visitor = apdat_.CreateHuman(portMap, 1, chara.id_);
												visitor.customerType_ = 0;
												visitor.inviteInvest_ = investData.id_;
												visitor.vehicle_ = officer;
												visitor.deck_ = officer.deck_;
												visitor.flag_ |= 256;
												visitor.ChangeState(Human.STATE_RIDE);
												officer.followers_ = new Vector();
												officer.followers_.AddElement(visitor);

												apdat_.AddPopupMessage(0, LT("<co=000080><0></co>正在过来的路上", chara.name_));
												investData.ChangeState(4);
												
										}
								}
								
						}

						errLine_ = 14;
						// A one-time check. While ints[13] is still 0, on year 15 month 2 day 3
						// when this step reaches 86400, it sets ints[13] and sysSave_.ints[11],
						// saves the system data, starts event 102 with the year as argument, and
						// pushes the clear-point form.
						if (apdat_.save_.ints[13] == 0 && apdat_.save_.ints[0] == 15 && apdat_.save_.ints[1] == 2 && apdat_.save_.ints[2] == 3 && apdat_.save_.ints[3] + delta >= 86400) {
								apdat_.save_.ints[13] = 1;
								apdat_.sysSave_.ints[11] = 1;
								apdat_.SaveSystem();
								
								apdat_.ExecEvent(102, apdat_.save_.strs[0] + "\t" + 15, null);
								return base.Push(new SubForm(SubForm.TYPE_CLEARPOINT));
						}

						// Time in ints[62] is added to the remainder in ints[63]. Whole multiples
						// of DLGID_TESTLIMIT go into the current port's excursion gauge, clamped
						// to its maximum, and the rest stays in ints[63]. With K standing for the
						// constant, a remainder of 0.5K plus 2K adds 2 to the gauge and keeps
						// 0.5K. occur rescales the gauge to 0…K.
						if (apdat_.save_.ints[62] > 0) {
								CountryData countryData = apdat_.countryData_[apdat_.save_.ints[42]];
								int time = apdat_.save_.ints[62];

								apdat_.save_.ints[63] += time;
								int gauge = apdat_.save_.ints[63] / DLGID_TESTLIMIT;
								apdat_.save_.ints[63] = apdat_.save_.ints[63] % DLGID_TESTLIMIT;
						
								countryData.excursionGauge_ = AppData.ClampMax (countryData.excursionGauge_ + gauge, countryData.excursionGaugeMax_);
								apdat_.save_.ints[62] -= time;
						
								int occur = (countryData.excursionGauge_ * DLGID_TESTLIMIT) / countryData.excursionGaugeMax_;
								
								// excursionNextEvent_ advances through excursionEventTable_ by at
								// most one entry per call, counting each entry whose occur_
								// threshold has been reached. Past the last entry it becomes -1
								// and no more entries are checked.
								if (countryData.excursionNextEvent_ != -1) {
										ExcursionEventData eventData = apdat_.excursionEventData_[countryData.excursionEventTable_[countryData.excursionNextEvent_]];
										if (eventData.occur_ <= occur) {
												eventData.count_++;
												countryData.excursionNextEvent_++;
												if (countryData.excursionNextEvent_ >= countryData.excursionEventTable_.Length)
														countryData.excursionNextEvent_ = -1;
										}
								}
						}
						
						errLine_ = 15;
						
						// Item finding stops at the first success. Crossing 47700 (13:15) tries
						// kind 2. Otherwise, in daytime, crossing 43200 (12:00) tries kind 1.
						// Otherwise, in daytime, the ints[7] countdown tries kind 0 when it runs
						// out and no popup is showing, then resets to 60 after a find or to 20
						// after a miss.
						bool findItems = false;

						findItems = false;
						if (t < 47700 && 47700 <= afterTime) {
								findItems = apdat_.UpdateFindItems(2, true, true);
						}

						if (!findItems && !apdat_.CheckNightTime() && curTime < 43200 && 43200 <= apdat_.save_.ints[3]) {
								findItems = apdat_.UpdateFindItems(1, true, true);
						}
						


						if (!findItems && !apdat_.CheckNightTime())
						{
								apdat_.save_.ints[7] = apdat_.save_.ints[7] - 1;
								if ((apdat_.save_.ints[7]) <= 0 && apdat_.popupMessages_.Size() == 0)
								{
										findItems = apdat_.UpdateFindItems(0, true, true);
										if (findItems)
										{
												apdat_.save_.ints[7] = (60);
										}
										else
										{
												apdat_.save_.ints[7] = (20);
										}
								}
						}
						
						errLine_ = 16;
						
						errLine_ = 17;

						errLine_ = 18;

						int moveLength = 0;
						section = apdat_.save_.ints[45];
						errLine_ = DLGID_TESTLIMIT;
						// Crossing 8:00 recounts ints[75]. Ship lodgers with lodgingDays_ above 0
						// that are neither invited guests nor Check(256) characters get bit 128 if
						// they are customer type 1, or customer type 0 at the start port. Every
						// such lodger that then passes Check(128) is counted, including ones
						// marked earlier.
						if (currentHour < 8 && 8 <= nowHour) {
								Map map = apdat_.maps_[0];
								apdat_.save_.ints[75] = 0;
								for (int i = 0; i < map.humans_[1].Size (); i++) {
										Human human = (Human)map.humans_[1].ElementAt (i);
										if (human.lodgingDays_ <= 0) {
												continue;
										}
						
										if (human.inviteInvest_ != -1 || human.GetCharacter().Check(256)) {
												continue;
										}

										if (human.customerType_ == 1) {
												human.flag_ |= 128;
										} else
										if (human.customerType_ == 0 && apdat_.IsStartPort ()) {
												human.flag_ |= 128;
										}
						
										if (human.Check(128)) {
												apdat_.save_.ints[75]++;
										}
								}
						}
		
						// The condition groups as: crossing 12:00, or crossing 8:00 at the start
						// port with ints[55] not -1. When examSection_ is 3, Check(256) characters
						// are marked if they have no excursion, follow nobody and are not visiting
						// a model-143 building; otherwise they are marked only with at least two
						// lodging days. Other lodgers are marked only if they are invited guests.
						if (currentHour < 12 && 12 <= nowHour || currentHour < 8 && 8 <= nowHour && apdat_.save_.ints[55] != -1 && apdat_.IsStartPort ()) {
								Map map = apdat_.maps_[0];
								for (int i = 0; i < map.humans_[1].Size (); i++) {
										Human human = (Human)map.humans_[1].ElementAt (i);
										if (human.lodgingDays_ <= 0) {
												continue;
										}
										
										Character chara = human.GetCharacter();
						
										
										if (chara.Check(256)) {
												
												if (apdat_.examSection_ == 3) {
														if (human.excursion_ == null && human.follow_ == null && (human.visit_ == null || human.visit_.model_.id_ != 143)) {
																
																human.flag_ |= 128;
																
														} else {
																if (human.lodgingDays_ >=2) {
																		human.flag_ |= 128;
																}
														}
												} else {
														
														human.flag_ |= 128;
												}
										} else {
												if (human.inviteInvest_ != -1) {
														human.flag_ |= 128;
												}
										}
								}
						}

						errLine_ = 101;
						
						// Away from the start port, crossing 7:00 clears excursion_ for every
						// list-1 human on the ship before DecideExcursionMembers runs for each
						// model-143 building, so excursion groups are chosen afresh each day.
						if (apdat_.save_.ints[42] != apdat_.GetStartPort() && currentHour < 7 && 7 <= nowHour) {
								for (int i = 0; i < apdat_.maps_[0].humans_[1].Size(); i++) {
										Human human = (Human)apdat_.maps_[0].humans_[1].ElementAt(i);
										human.excursion_ = null;
								}
								Vector stay = apdat_.maps_[0].modelTable_[143];
								for (int k = 0; k < stay.Size(); k++) {
										Building building = (Building) stay.ElementAt(k);
										apdat_.DecideExcursionMembers(building);
								}
						}

						errLine_ = 102;

						// Section 1 is the arrival approach. ints[43] counts down the remaining
						// distance, slowing to 1 per frame within the last 22. After
						// it reaches 0, ints[46] and ints[44] hold a short pause before moving to
						// section 2.
						if (section == 1) {
								errLine_ = 103;
								int opening = apdat_.save_.ints[43];
								int length = 2;
								if (opening < 22)
								{
										length = 1;
								}
								// For example, a distance of 25 steps 25 → 23 → 21, then by 1 from
								// 21 down to 0, because the step shrinks once the value read is
								// below 22.
								apdat_.save_.ints[43] = apdat_.save_.ints[43] - length;
						
								if (apdat_.save_.ints[43] <= 0) {
										length = 0;
										apdat_.save_.ints[43] = 0;
										
										// After arrival, ints[46] must pass 10 before ints[44]
										// starts counting down one per call. The section changes
										// to 2 when ints[44] reaches 0 or below.
										apdat_.save_.ints[46] = apdat_.save_.ints[46] + 1;
										if (apdat_.save_.ints[46] > 10) {
												apdat_.save_.ints[44]--;
												if (apdat_.save_.ints[44] <= 0) {
														apdat_.save_.ints[45] = 2;
														apdat_.save_.ints[46] = 0;
														
												}
										}
								}
						
								moveLength = length;
								errLine_ = 104;
						} 
						else if (section == 2) {
								errLine_ = 105;
								
								bool end = true;
								for (int m=0;m<apdat_.maps_.Length;m++) {
									Map map = apdat_.maps_ [m];
									if (map == null)
										continue;
									bool changeMapChip = false;
									bool[] changeDecks = new bool[map.deck_.Length];
									// update_ is turned off while chips are edited and turned back
									// on afterwards. Neighbour chips are refreshed only on decks
									// that changed, and the view is invalidated only if a chip
									// changed.
									map.update_ = false;
									for(int j = 0; j < map.gangway_.Length; j++) {
										int[] gangwayData = map.gangway_[j];
										
										if  (gangwayData[0] < 0) continue;
										
										if (gangwayData[0] == 0) {
												MapChip  chip = map.deck_[gangwayData[1]].mapchips_[gangwayData[3]][gangwayData[2]];
												
												if (chip == null) {
														chip = map.Build(gangwayData[4], gangwayData[1], gangwayData[2], gangwayData[3], true, gangwayData[5]);
												} else {
														int modelId = chip.GetModelId();
														int frame = chip.GetFrame();
														// If the cell already holds the gangway model, only
														// its frame is set. Otherwise the existing chip is
														// destroyed and rebuilt, and its old model is pushed
														// onto the under stack unless the stack already
														// holds that model.
														if (modelId == gangwayData[4]) {
																chip.SetFrame(gangwayData[5]);
														} else {
																
																map.Destruct(chip);

																chip = map.Build(gangwayData[4], chip.deck_, chip.xi_, chip.yi_, true, gangwayData[5]);
																if (!chip.CheckEqualUnderStack(modelId))
																		chip.InsertUnderStack(modelId, frame, 0);

														}
												}
												
												if (chip.GetModel().type_ == 4)
														chip.GetBuilding().gangwayType_ = gangwayData[gangwayData.Length-1];
												
												changeDecks[chip.deck_] = true;
												
												changeMapChip = true;
										}
										
										
										// Every non-negative countdown drops by one, including one
										// just built, so each entry is built once at 0 and then
										// skipped. An entry starting at 3 is built on the fourth
										// call, and the section ends one call after the last entry
										// goes negative.
										gangwayData[0]--;
										
										end = false;
									}
									map.update_ = true;
									if (changeMapChip) {
											for (int k = 0; k < changeDecks.Length; k++)
											{
													if (changeDecks[k])
															map.UpdateNeighborChips(k);
											}
											
											map.invalidViewInfo_ = true;
									}

								}
						
								errLine_ = 106;
								// end is still true only if no entry was handled in this call,
								// which moves play to section 3. Only on a port's first port-in
								// does the country's port-in script run, and finishedPortInEvent_
								// stops it from running again.
								if (end) {
										apdat_.save_.ints[45] = 3;
										apdat_.maps_[0].UpdateLinkBuildings();
										apdat_.maps_[1].invalidViewInfo_ = true;
										ResetOffscreen ();
								
										
										CountryData countryData = apdat_.countryData_[apdat_.save_.ints[42]];
										
										if (apdat_.countryData_[apdat_.save_.ints[42]].portInCount_ == 1 && !countryData.finishedPortInEvent_) {
												countryData.finishedPortInEvent_ = true;
												apdat_.ExecuteScript(countryData.portInEvent_, true, apdat_.save_.strs[0] + "\t" + countryData.name_, (int[]) null, 0);
										}
								
										
										// At the start port, event 209 replaces 176 when ints[71]
										// is 0 or less. Neither event starts once either one has
										// run.
										if (!apdat_.CheckAlreadyEvent(176) && !apdat_.CheckAlreadyEvent(209) && apdat_.save_.ints[42] == apdat_.GetStartPort()) {
												int id= 176;
												if (apdat_.save_.ints[71] <= 0) {
														id = 209;
												}
												apdat_.ExecEvent(id, apdat_.save_.strs[0] + "\t" + countryData.name_ + "\t" + YEN (apdat_.save_.ints[70]) + "\t" + apdat_.save_.ints[71], null);
										}
								
								}
								
								errLine_ = 107;
						} 
						else if (section == 4) {
								errLine_ = 108;
								apdat_.save_.ints[46]--;
						
								if (apdat_.save_.ints[46] <= 0) {
										errLine_ = 109;
								
										// 客の去り
										bool goHome = true;
										

										if (apdat_.maps_[1].humans_[0].Size () > 0) {
												goHome = false;
										} else {
												Vector humans = apdat_.maps_[1].humans_[1];
												for (int i = 0; i < humans.Size (); i++) {
														{
						
																Human human = (Human)humans.ElementAt (i);
																if (human.home_ != null || human.CheckOnGangway ()) {
																		
																		goHome = false;

																		break;
										
								
																}
						
														}
												}
										}
							
										
										if (goHome) {
												Vector homingFree = apdat_.maps_ [0].humans_ [0];

												for (int i = 0; i < homingFree.Size(); i++) {
														Human human = (Human)homingFree.ElementAt(i);
														if (human.CheckOnGangway()) {
																goHome = false;
																break;
														}
												}

										}
										
										if (goHome) {
												apdat_.save_.ints[45] = 5;
										} 
										errLine_ = 110;
								}
						
						
								errLine_ = 111;

						} else if (section == 5) {
								// Section 5 tears down the gangways with the same countdown as
								// section 2, destroying each chip when its countdown reaches 0. It
								// ends once every countdown is negative.
								bool end = true;
						
								errLine_ = 112;

								for (int m=0;m<apdat_.maps_.Length;m++) {
									Map map = apdat_.maps_ [m];
									if (map == null)
										continue;
									bool changeMapChip = false;
									map.update_ = false;
									for(int j = 0; j < map.gangway_.Length; j++) {
											int[] gangwayData = map.gangway_[j];
											
											if  (gangwayData[0] < 0) continue;
											
											
											if (gangwayData[0] == 0) {
													
													MapChip  chip = map.deck_[gangwayData[1]].mapchips_[gangwayData[3]][gangwayData[2]];
													
													if (chip != null)
															map.Destruct(chip);

													changeMapChip = true;
											}
											gangwayData[0]--;
											
											end = false;
									}
									map.update_ = true;
									if (changeMapChip) {

											map.invalidViewInfo_ = true;
									}
								}
						
								errLine_ = 113;
								if (end) {
										// At the start port with ints[55] set, the next section is
										// 7 (deck extension) with its frame counter ints[57]
										// reset. Otherwise the next section is 6 (departure).
										bool showStartCityPopup = apdat_.save_.ints[55] != -1 && apdat_.GetStartPort () == apdat_.save_.ints[42];
										if (showStartCityPopup) {
												apdat_.save_.ints[45] = 7;
												apdat_.save_.ints[57] = 0;
										} else {
												apdat_.save_.ints[45] = 6;
									Vector free = apdat_.maps_[1].humans_[1];
									for(int fc=0;fc<free.Size();fc++) {
										Human human = (Human)free.ElementAt(fc);
										if (human.state_ == Human.STATE_SHIP_SEND_OFF) {
											// Three of the six random outcomes give a sending-off
											// human a speech bubble, using bubble 26, 27 or 28.
											int rand = AppData.Random(6);
											if (rand == 0) {
												human.SetFukidashi(26, 20, 20+AppData.Random(80));
											}
											if (rand == 1) {
												human.SetFukidashi(27, 20, 20+AppData.Random(80));
											}
											if (rand == 2) {
												human.SetFukidashi(28, 20, 20+AppData.Random(80));
											}
										}
										
									}
										
											string showMessage = string.Empty;
											// The boarding popup reports the count in ints[69].
											// The wording depends on whether this is the start
											// port.
											if (apdat_.save_.ints[69] > 0) {
										
													if (apdat_.IsStartPort ()) {
															showMessage = LT ("在本站上船的<co=000080>旅行客</co> 有<0>人", apdat_.save_.ints[69]);
													} else {
															showMessage = LT ("在本站上船的<co=000080>移動客</co> 有<0>人", apdat_.save_.ints[69]);
													}
													apdat_.AddPopupMessage (0, showMessage);

											}
										}
										apdat_.maps_[0].UpdateLinkBuildings();
								}
								
								errLine_ = 114;

						} 
						else if (section == 6) {
								// Section 6 first counts ints[44] up to 44, then counts ints[46].
								// Only after ints[46] passes 20 does the ship pull out, with
								// ints[43] going negative. The first 22 units of distance go at 1
								// per call and later ones at 2, the reverse of the arrival.
								errLine_ = 115;
								if (apdat_.save_.ints[44] < 44) {
										apdat_.save_.ints[44]++;
								} else {
										errLine_ = 116;
										apdat_.save_.ints[46] = apdat_.save_.ints[46] + 1;
							
										if (apdat_.save_.ints[46] > 20) {
												int opening = -apdat_.save_.ints[43];
												int length = 2;
												if (opening < 22)
												{
														length = 1;
												}
												apdat_.save_.ints[43] = (apdat_.save_.ints[43] - length);
								
												// Once the distance reaches -GetPortOutLength(), the
												// port state goes back to section 0 and the port map
												// is disposed and cleared. ints[52] records the
												// departure time before MoveNextSchedule runs.
												if (apdat_.save_.ints[43] <= -apdat_.GetPortOutLength())
												{
														length = 0;

														apdat_.save_.ints[42] = -1;
														apdat_.save_.ints[43] = (0);
														apdat_.save_.ints[45] = (0);
														apdat_.save_.ints[46] = (0);
														apdat_.maps_[1].Dispose();
														apdat_.maps_[1] = (null);
														apdat_.save_.ints[52] = apdat_.GetTime();

														apdat_.MoveNextSchedule();
												}
								
								
												moveLength = length;
										}
						
										errLine_ = 117;
										// Sound 12 plays once, on the call where ints[46] equals
										// 10.
										if (apdat_.save_.ints[46] == 10) {
												apdat_.PlaySe(12);
										}
								}
								errLine_ = 118;
						} 
						else if (section == 0) {
								errLine_ = 119;
								// At sea the ship moves 2 units per call. Crossing 5:00 advances
								// the schedule and arrives at cruisePlan_[ints[48]/2]. For
								// example, ints[48] = 5 gives plan index 2. The arrival counts as
								// the start port only when ints[55] is set.
								moveLength = 2;
								if (currentHour < 5 && 5 <= nowHour) {
										apdat_.MoveNextSchedule();
										int planIndex = apdat_.save_.ints[48] / 2;
										int nextPort = apdat_.cruisePlan_[planIndex];
										bool isStartPort = apdat_.save_.ints[55] != -1 && nextPort == apdat_.GetStartPort();
										apdat_.ArrivalPort(nextPort, isStartPort);
								}

								// 15600 is 4:20 and 17400 is 4:50 in the same seconds clock. In
								// months 3 and 9, the second notice runs event 228 the first time
								// and event 186 afterwards, each with the next month, and then
								// opens the cruise-plan change form.
								int noticeTime = 15600;
								if (t < noticeTime && noticeTime <= afterTime) {
										apdat_.AddPopupMessage(0, "不久就要抵达港口了");
								}

								errLine_ = 120;
								noticeTime = 17400;
								if (t < noticeTime && noticeTime <= afterTime) {
										int month = apdat_.save_.ints[1];
										if (month == 3 || month == 9) {
												if (!apdat_.CheckAlreadyEvent(228)) {
														apdat_.ExecEvent(228, JString.ValueOf(month + 1), null);
												} else {
														apdat_.ExecEvent(186, JString.ValueOf(month + 1), null);
												}
												Push(new SubForm(SubForm.TYPE_CRUISE_PLAN_CHANGE));
										}
								}

								errLine_ = 121;
						} 
						else if (section == 3) {
								// 出港までの待機時間管理
								errLine_ = 122;
								// goGround stays true while any ship list-1 human passes
								// Check(128), or any port list-1 human has a home or is an invited
								// guest. Departure waits for it to clear.
								bool goGround = false;
				
								if (!goGround) {
										for (int i = 0; i < apdat_.maps_[0].humans_[1].Size(); i++) {
												Human human = (Human)apdat_.maps_[0].humans_[1].ElementAt(i);
												if (human.Check(128)) {
														goGround = true;
														break;
												}
										}
								}

								errLine_ = 123;

								if (!goGround) {
										for (int i = 0; i < apdat_.maps_[1].humans_[1].Size(); i++) {
												Human human = (Human)apdat_.maps_[1].humans_[1].ElementAt(i);
												// An invited guest flown in waits on the pier like a guest with a home.
												if (human.home_ != null || human.inviteInvest_ != -1) {
														goGround = true;
														break;
												}
										}
								}

								errLine_ = 124;
						
								
						
								// At the start port with ints[55] set, in main or deck state,
								// departure also needs the ship's list 1 to be empty. Elsewhere,
								// departure comes at or after 16:00, and the remaining free port
								// humans are sent off facing direction 3.
								if ((state_ == STATE_MAIN || state_ == STATE_DECK) && apdat_.save_.ints[55] != -1 && apdat_.save_.ints[42] == apdat_.GetStartPort()) {

										if (!goGround && apdat_.maps_[0].humans_[1].Size() == 0) {
												apdat_.DeparturePort(true);
										}

								} else {
										if (!goGround && 16 <= nowHour) {
												apdat_.DeparturePort();
												for (int i = 0; i < apdat_.maps_[1].humans_[1].Size(); i++) {
														Human human = (Human)apdat_.maps_[1].humans_[1].ElementAt(i);
														if (human.home_ == null && !human.CheckOnGangway()) {
																human.ClearQueue();
																human.ClearScript();
																human.ClearTarget();
																human.dir_ = 3;
																human.ChangeState(Human.STATE_SHIP_SEND_OFF);
														}
												}

										}
										
								} 

								errLine_ = 125;
						} 
						else if (section == 7) {
								errLine_ = 126;

								// Event 170 fires once, on the fifth call of section 7.
								if (apdat_.save_.ints[57] == 5) {
										apdat_.ExecEvent(170, null, null);
								}

								int left = apdat_.save_.ints [56];
								// ints[57] counts calls. From the eleventh call on, ints[56] grows
								// by one per call, so starting from 0 it reaches 40 by call 50.
								// Section 8 then counts it back down.
								apdat_.save_.ints[57] = apdat_.save_.ints[57] + 1;
								if (apdat_.save_.ints[57] > 10)
								{
										apdat_.save_.ints[56] = apdat_.save_.ints[56] + 1;
								}
								


								// At call 50, the ship deck is extended. ExtendDeck is used when
								// ints[74] is 0; otherwise every deck is expanded by ints[74]. The
								// map is then set up again, ints[54] counts the extension, the
								// selection moves to the last deck and the port arrival is
								// replayed.
								if (apdat_.save_.ints[57] >= 50) {
										if (apdat_.save_.ints[74] == 0)
												apdat_.maps_[0].ExtendDeck();
										else {
												for(int k=0;k<apdat_.maps_[0].deck_.Length;k++) {
														apdat_.maps_[0].deck_[k].Expand(apdat_.save_.ints[74], true);
												}
										}


										apdat_.maps_[0].Setup();
										
										apdat_.save_.ints[54]++;
										apdat_.save_.ints[45] = 8;
										apdat_.save_.ints[57] = 0;
										
										
										
										apdat_.save_.ints[37] = apdat_.maps_ [0].deck_.Length - 1;
										
										
										apdat_.ArrivalPort (apdat_.save_.ints [42], false);

										// A leading SCR_WAIT entry is removed from each port
										// list-1 human's script, so humans waiting at the
										// restarted port move on.
										for (int i = 0; i < apdat_.maps_[1].humans_[1].Size(); i++) {
												Human human = (Human)apdat_.maps_[1].humans_[1].ElementAt(i);
												int[] score = human.GetFirstScript();
												if (score != null && score[0] == Human.SCR_WAIT) {
														human.script_.RemoveElementAt(0);
												}
										}
								}


								errLine_ = 127;
								// The view is refreshed only on the call where ints[56] first
								// leaves 0.
								if (left != apdat_.save_.ints [56]) {
										if (left == 0)
										{
												apdat_.maps_ [0].invalidViewInfo_ = true;
												apdat_.frmGame_.ResetOffscreen ();
										}
								}

								errLine_ = 128;
						}


						else if (section == 8) {
								errLine_ = 129;
								apdat_.save_.ints [57]++;
								apdat_.save_.ints [56]--;

								errLine_ = 130;
								Map map = apdat_.maps_ [0];

								// When the count returns to 0, event ints[55] runs with the
								// argument deck_.Length minus GetOpenDeck() minus 1. ints[55] is
								// then cleared and play returns to section 2, so the gangways are
								// raised again.
								if (apdat_.save_.ints [56] <= 0)
								{
										apdat_.save_.ints [56] = 0;
										apdat_.ExecEvent (apdat_.save_.ints [55], JString.ValueOf (map.deck_.Length - map.GetOpenDeck () - 1), null);
										apdat_.save_.ints [55] = -1;
										apdat_.save_.ints[45] = 2;
										apdat_.save_.ints [46] = 0;
										map.invalidViewInfo_ = true;
										apdat_.frmGame_.ResetOffscreen ();
								}
								errLine_ = 131;
						}

						errLine_ = 132;
						// ints[39] is the sailing scroll phase in [0, 22). ints[40]
						// is a wake animation phase in [0, 1000), with -1 meaning stopped, so that
						// it restarts from 0 on the next move.
						apdat_.save_.ints[39] = (apdat_.save_.ints[39] + moveLength) % 22;
						if (moveLength == 0) {
								apdat_.save_.ints[40] = -1;
						} else {
								if (apdat_.save_.ints[40] == -1) {
										apdat_.save_.ints[40] = 0;
								}
								apdat_.save_.ints[40] = (apdat_.save_.ints[40] + moveLength * 5) % 1000;
						}
						
						errLine_ = 133;
						// Every human in allHumans_ is controlled from the last to the first. An
						// exception is logged with the index and the character's name when
						// Config.PRINT is set, and then rethrown, which ends the step.
						Human dbgHuman = null;
						int idx = -1;
						
						try
						{
								idx = apdat_.allHumans_.Size() - 1;
								while (idx >= 0)
								{
										Human human = (Human)apdat_.allHumans_.ElementAt(idx);
										dbgHuman = human;
										human.Control(-1);
										idx--;
								}
						}
						catch (Exception ex)
						{
								if (bririlin.common.cfg.Config.PRINT)
								{
										Log.Info(ex);
										Log.Info("human.control[" + idx + "]发生错误", (Exception)null);
										Log.Info("" + dbgHuman.characterIndex_ + ":" + dbgHuman.GetCharacter().name_, (Exception)null);
								}
								throw ex;
						}
						
						// Humans are updated in the same back-to-front order. A false result from
						// Update or an exception puts the human in invalidHumans; otherwise its
						// position is recorded. The removals happen after the loop, each in its
						// own try block.
						errLine_ = 134;
						Vector invalidHumans = null;
						idx = apdat_.allHumans_.Size() - 1;
						while (idx >= 0)
						{
								Human human = (Human)apdat_.allHumans_.ElementAt(idx);
								dbgHuman = human;
								try
								{
										if (!human.Update(-1))
										{
												if (invalidHumans == null)
												{
														invalidHumans = new Vector();
												}
												invalidHumans.AddElement(human);
										}
										else
										{
												human.RecordPosition();
										}
								}
								catch (Exception ex)
								{
										if (bririlin.common.cfg.Config.PRINT)
										{
												Log.Info(ex);
												Log.Info("human.update[" + idx + "]发生错误", (Exception)null);
												Log.Info("" + dbgHuman.characterIndex_ + ":" + dbgHuman.GetCharacter().name_, (Exception)null);
										}
										if (invalidHumans == null)
										{
												invalidHumans = new Vector();
										}
										invalidHumans.AddElement(human);
								}
								idx--;
						}
						
						errLine_ = 135;
						if (invalidHumans != null)
						{
								for (int j = 0; j < invalidHumans.Size(); j++)
								{										
										try
										{
												apdat_.RemoveHuman((Human)invalidHumans.ElementAt(j));
										}
										catch (Exception e)
										{
										}
								}
						}
						
						errLine_ = 136;
						// Focus is dropped when the human is no longer on the ship map, carries
						// bit 512 (set on the officer above), or is on another deck. The exception
						// is a tracked human on a type-0 map, for which the view follows it by
						// changing deck.
						if (focus_ != null && apdat_.maps_[0].allHumans_.IndexOf(focus_) == -1) {
								focus_ = null;
						}
						
						if (focus_ != null && focus_.Check(512)) {
								focus_ = null;
						}
						
						if (focus_ != null && apdat_.save_.ints[37] != focus_.deck_ ) {
								if (focus_.map_.type_ == 0 && trackingFocus_) {
										ChangeDeck(focus_.deck_);
								} else {
										focus_ = null;
								}
						}
						errLine_ = 137;
						
						errLine_ = 20;
						bool changedMapChip = false;
						apdat_.maps_[0].update_ = false;
						// update_ is off while buildings update. A building whose Update throws is
						// removed, and i steps back so the building shifted into its slot is not
						// skipped. Any Update returning true invalidates the view.
						for (int i = 0; i < apdat_.maps_[0].updateBuildings_.Size(); i++)
						{
								try
								{
										Building building = (Building) apdat_.maps_[0].updateBuildings_.ElementAt(i);
										if (building.Update())
										{
												changedMapChip = true;
										}
								}
								catch (Exception e)
								{
										apdat_.maps_[0].updateBuildings_.RemoveElementAt(i);
										i--;
								}
						}
						
						apdat_.maps_[0].update_ = true;
						if (changedMapChip)
						{
								apdat_.maps_[0].invalidViewInfo_ = true;
								apdat_.frmGame_.ResetOffscreen();
						}
						
						errLine_ = 21;
						errLine_ = 22;
			// Moving the cursor onto a human focuses it and sets focusWait_ to 6. Moving away
			// keeps that focus until focusWait_ runs out or the cursor lands on a Check(16) chip.
			// Any move stops tracking. While the cursor is hidden and the view is not tracking,
			// the human under it becomes the focus.
			if (frameCount == 0 && state_ == STATE_MAIN)
			{
				focusWait_--;
				bool moved = MoveCursor();
				if (moved)
				{
					Human cursorHuman = GetHuman();
					if (focus_ != null && apdat_.maps_[0].allHumans_.IndexOf(focus_) == -1)
					{
						focus_ = null;
					}
					if (cursorHuman == null)
					{
						if (focus_ != null)
						{
							MapChip cursorChip = GetCursorChip();
							if (cursorChip != null)
							{
								if (cursorChip.Check(16))
								{
									focus_ = null;
								}
							}
							if (focusWait_ <= 0)
							{
								focus_ = null;
							}
						}
					}
					else
					{
						focus_ = cursorHuman;
						focusWait_ = 6;
					}
					trackingFocus_ = false;
				}
				else if (!trackingFocus_ && cursorHideWait_ > 0)
				{
					Human cursorHuman = GetHuman();
					if (cursorHuman != null)
					{
						focus_ = cursorHuman;
						focusWait_ = 6;
					}
				}
				if (trackingFocus_)
				{
					if (focus_ == null)
					{
						trackingFocus_ = false;
					}
					else
					{
						SetCursor(focus_.drawX_, focus_.drawY_ - focus_.GetHeight() - 10);
					}
				}
				// Confirm on a tracked focus opens that customer's form. Confirm on an untracked
				// focus starts catching it. Without a focus, confirm on a Check(16) or type-1 chip
				// opens the building info form.
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (focus_ != null)
					{
						if (trackingFocus_)
						{
							SubForm subForm = new SubForm(SubForm.TYPE_CUSTOMER);
							subForm.human_ = focus_;
							subForm.chara_ = focus_.GetCharacter();
							Push(subForm);
							return false;
						}
						StartCatch(focus_);
						return false;
					}
					MapChip cursorChip = GetCursorChip();
					if (cursorChip != null && (cursorChip.Check(16) || cursorChip.GetModelType() == 1))
					{
						SubForm buildInfoForm = new SubForm(SubForm.TYPE_BUILD_INFO);
						buildInfoForm.mapchip_ = cursorChip;
						return Push(buildInfoForm);
					}
				}
			}
						
				} else if (state_ == STATE_BUILD) {

						// buildEffectWait_ counts down from 40 after a build. It is cut to 0 at
						// once when the cursor leaves the built cell or is off the map.
						if (buildEffectWait_ > 0) {
								buildEffectWait_--;
						}

			if (frameCount == 0)
			{
				MoveCursor();
				MapChip cursorChip = GetCursorChip();
				if (cursorChip == null || (buildEffectWait_ > 0 && (cursorChip.xi_ != buildEffectX_ || cursorChip.yi_ != buildEffectY_)))
				{
					buildEffectWait_ = 0;
				}
				if (canvas_.CheckKeyPulse(1048576) && cursorChip != null)
				{
					ChipModel chipModel = apdat_.chipModels_[buildNo_];
									
									// Models 116 and 117 start a two-step stairway build. Confirm
									// here checks money and rejects the top deck, then stores the
									// target cell and its build info. If the cell on this deck
									// holds an empty chip, the model becomes 117. The view then
									// moves one deck up, with the cursor 30 pixels higher.
									if (chipModel.id_ == 116 || chipModel.id_ == 117) {
											if (chipModel.price_ > apdat_.save_.lngs[0])
											{
													return Push(SubForm.MakeDialog("资金不足"));
											}
											
											
											if (apdat_.save_.ints[37] == (apdat_.maps_[0].deck_.Length - 1)) {
													return Push (SubForm.MakeDialog (GetBuildImpossibleExplain(buildPerInfo_[cursorChip.yi_][cursorChip.xi_])));
											}
											stairwayBuildX_ = cursorChip.xi_;
											stairwayBuildY_ = cursorChip.yi_;

											stairwayBuildInfo_ = buildPerInfo_[cursorChip.yi_][cursorChip.xi_];
											
											stairwayBuildModel_ = chipModel.id_;
											
											if (cursorChip.map_.deck_[cursorChip.deck_].mapchips_[stairwayBuildY_][stairwayBuildX_] != null &&  cursorChip.map_.deck_[cursorChip.deck_].mapchips_[stairwayBuildY_][stairwayBuildX_].IsEmptyChip()) {
													stairwayBuildModel_ = 117;
											}

											SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5] - 30);
											
											ChangeDeck(apdat_.save_.ints[37] + 1);
											
											apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
											apdat_.AddPopupMessage(0, "<co=c80000>红框</co>的范围将被破坏", DLGID_TESTLIMIT, 10, 88, 0);
											
											ChangeState(STATE_BUILD_STAIRWAY);
									} else {
											// A normal build needs permission on the cell and
											// enough money. Payment, the report and the sound come
											// before BuildBefore.
											if (buildPermissions_[cursorChip.yi_][cursorChip.xi_])
											{
													if (chipModel.price_ > apdat_.save_.lngs[0])
													{
															return Push(SubForm.MakeDialog("资金不足"));
													}
													apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
													apdat_.SubMoney(chipModel.price_);
													apdat_.AddReport(1, 2, chipModel.price_);
													apdat_.PlaySe(8);
													BuildBefore();
													// The footprint extends up and to the left of the
													// cursor cell, which is its bottom-right corner.
													// Cells marked 1024, or holding a type-1 model, keep
													// their current model on the under stack, added
													// once.
													for (int offsetY = 0; offsetY < chipModel.sizeHeight_; offsetY++)
													{
															for (int offsetX = 0; offsetX < chipModel.sizeHeight_; offsetX++)
															{
																	int xi = cursorChip.xi_ - offsetX;
																	int yi = cursorChip.yi_ - offsetY;
																	MapChip footprintChip = cursorChip.map_.deck_[cursorChip.deck_].mapchips_[yi][xi];
																	if (footprintChip.Check(1024) || footprintChip.GetModelType() == 1)
																	{
																			if (!footprintChip.CheckEqualUnderStack(footprintChip.GetModelId()))
																			{
																					footprintChip.InsertUnderStack(footprintChip.GetModelId(), footprintChip.GetFrame(), 0);
																			}
																	}
															}
													}
													// Models marked 32 use up one owned unit, clamped at
													// 0. When none are left, building mode ends;
													// otherwise BuildMode restarts for the same model.
													if (chipModel.Check(32))
													{
															apdat_.haveChipModels_[buildNo_] = AppData.ClampMin(apdat_.haveChipModels_[buildNo_] - 1, 0);
													}
													apdat_.maps_[0].Build(buildNo_, cursorChip.deck_, cursorChip.xi_, cursorChip.yi_, false);

													if (apdat_.chipModels_[buildNo_].Check(32) && apdat_.haveChipModels_[buildNo_] <= 0) {
															apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
															ChangeState(STATE_MAIN);
													} else {
															BuildMode(buildNo_);
													}

													buildEffectX_ = cursorChip.xi_;
													buildEffectY_ = cursorChip.yi_;
													buildEffectWait_ = 40;

													BuildAfter();
													
											}
											else
											{
													return Push(SubForm.MakeDialog(GetBuildImpossibleExplain(buildPerInfo_[cursorChip.yi_][cursorChip.xi_])));
											}
									}
					}
					else
					{
							if (apdat_.IsPushSoftLabel(3)) {
									apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
									ChangeState(STATE_MAIN);
							} else
							if (apdat_.IsPushSoftLabel(17))
							{
							}
					}
			}
		} else if (state_ == STATE_BUILD_STAIRWAY) {
			// The stairway build is confirmed on the deck above the target. A non-zero stored
			// build info shows the reason the build is impossible instead.
			if (frameCount == 0)
			{
				MoveCursor(false);
				if (canvas_.CheckKeyPulse(1048576))
				{
									ChipModel chipModel = apdat_.chipModels_[buildNo_];
									int xi;
									int yi;
									MapChip belowChip;

									if (stairwayBuildInfo_ != 0) {
											return Push (SubForm.MakeDialog (GetBuildImpossibleExplain (stairwayBuildInfo_)));
									}

						// For model 116, the footprint on the deck below (ints[37] - 1) is
						// cleared. Chips that are not Check(8) are skipped. Type-1 chips are
						// pushed onto their under stack, and any other chip is destroyed, with its
						// owned unit returned if it is marked 32.
						if (buildNo_ == 116) {
										for (int offsetY = 0; offsetY < chipModel.sizeHeight_; offsetY++)
										{
												for (int offsetX = 0; offsetX < chipModel.sizeWidth_; offsetX++)
												{
														xi = stairwayBuildX_ - offsetX;
														yi = stairwayBuildY_ - offsetY;
														belowChip = apdat_.maps_[0].deck_[apdat_.save_.ints[37] - 1].mapchips_[yi][xi];
														if (!belowChip.Check(8))
														{
																continue;
														}
														if (belowChip.GetModelType() == 1)
														{
																if (!belowChip.CheckEqualUnderStack(belowChip.GetModelId()))
																{
																		belowChip.InsertUnderStack(belowChip.GetModelId(), belowChip.GetFrame(), 0);
																}
														}
														else
														{
																if (belowChip.Check(32))
																{
																		apdat_.haveChipModels_[belowChip.GetModelId()]++;
																}
																apdat_.maps_[0].Destruct(belowChip, true);
														}
												}
										}
						} 
						apdat_.PlaySe(9);
									

									// 建設コスト
									apdat_.SubMoney(chipModel.price_);
									apdat_.AddReport(1, 2, chipModel.price_);
									
									chipModel = apdat_.chipModels_[stairwayBuildModel_];
									
									BuildBefore();

									if (chipModel.Check(32))
									{
											apdat_.haveChipModels_[buildNo_] = AppData.ClampMin(apdat_.haveChipModels_[buildNo_] - 1, 0);
									}
									apdat_.maps_[0].Build(stairwayBuildModel_, apdat_.save_.ints[37] - 1, stairwayBuildX_, stairwayBuildY_, true);
									apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
									ChangeState(STATE_MAIN);
									buildEffectWait_ = 40;
									BuildAfter();
				} 
				else if (apdat_.IsPushSoftLabel(3))
				{					
								// Cancel reverses the stairway step: the cursor goes 30 pixels
								// down, the view goes back one deck, and building mode resumes.
								apdat_.RemovePopupMessages (DLGID_TESTLIMIT);

								SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5] + 30);
								
								ChangeDeck(apdat_.save_.ints[37] - 1);
								
								ChangeState(STATE_BUILD);
				}
			}
		} else if (state_ == STATE_DESTRUCT) {

			if (frameCount == 0)
			{
				MoveCursor();
				if (canvas_.CheckKeyPulse(1048576))
				{
						bool soundErr = false;
						// A road removal is in progress when buildRoadStartX_ is set. The second
						// confirm charges GetDestructRoadPrice and destroys, inside
						// GetBuildRoadRect, only the chips of the road model that was first
						// picked.
						if (buildRoadStartX_ != -1)
						{
								int price = GetDestructRoadPrice(destructRoadModel_);
							
								if (price > 0 && price > apdat_.save_.lngs[0])
								{
										soundErr = true;
								}
								else
								{
										apdat_.PlaySe(9);
										BuildBefore();
										apdat_.SubMoney(price);
										apdat_.AddReport(1, 2, price);
										apdat_.maps_[0].update_ = false;
										int[] rect = GetBuildRoadRect();
										if (rect != null)
										{
												for (int offsetY = 0; offsetY < rect[3]; offsetY++)
												{
														for (int offsetX = 0; offsetX < rect[2]; offsetX++)
														{
																int xi = rect[0] + offsetX;
																int yi = rect[1] + offsetY;
																MapChip roadChip = apdat_.maps_[0].deck_[buildRoadStartDeck_].mapchips_[yi][xi];
																if (roadChip != null)
																{
																		ChipModel roadModel = roadChip.GetModel();
																		if (roadModel != null && roadModel.id_ == destructRoadModel_)
																		{
																				apdat_.maps_[0].Destruct(roadChip, true);
																		}
																}
														}
												}
										}
										apdat_.maps_[0].update_ = true;
										apdat_.maps_[0].ChangeMapChip();
										ResetOffscreen();
										DestructMode();
										BuildAfter();
										
								}
						}
						else
						{							
								MapChip cursorChip = GetCursorChip();
								if (cursorChip != null && (cursorChip.deck_ == buildPerDeck_[cursorChip.yi_][cursorChip.xi_] && buildPermissions_[cursorChip.yi_][cursorChip.xi_]))
								{
										// A first confirm on a Check(128) chip on a permitted cell
										// of its own deck starts a road removal and stores the
										// model and the start cell. Any other chip is destroyed at
										// once if money covers its cost. An owned unit is
										// returned, with model 117 counted as 116.
										if (cursorChip.Check(128))
										{						
												destructRoadModel_ = cursorChip.GetModelId();
												buildRoadStartDeck_ = cursorChip.deck_;
												buildRoadStartX_ = cursorChip.xi_;
												buildRoadStartY_ = cursorChip.yi_;
										}
										else
										{
												int price = cursorChip.GetDestructCost();
												if (price > 0 && price > apdat_.save_.lngs[0])
												{
							soundErr = true;
												}
												else
												{
														apdat_.PlaySe(9);
														BuildBefore();
														apdat_.SubMoney(price);
														apdat_.AddReport(1, 2, price);
														int id = cursorChip.GetModelId();
														if (cursorChip.Check(32))
														{
																if (id == 117)
																{
							id = 116;
																}
																apdat_.haveChipModels_[id]++;
														}
														apdat_.maps_[0].Destruct(cursorChip, true);
														DestructMode();
														BuildAfter();
												}
										}
								}
						}
						// An unpayable cost opens the insufficient-funds dialog instead of
						// charging.
						if (soundErr)
						{
								return Push(SubForm.MakeDialog("资金不足"));
						}
				}
				else
				{
								if (apdat_.IsPushSoftLabel(3))
								{
										apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
										ChangeState(STATE_MAIN);
								}
				}
			}
		} else if (state_ == STATE_BUILD_ROAD) {
						if (frameCount == 0)
			{
				MoveCursor();
				MapChip cursorChip = GetCursorChip();
				if (canvas_.CheckKeyPulse(1048576))
				{
					// The first confirm fixes the road's start cell and switches soft label 18 in
					// as the way to drop that start. The second confirm pays GetBuildRoadPrice and
					// builds on every cell of the rectangle that passes IsBuildPossible.
					if (buildRoadStartX_ == -1)
					{
						if (cursorChip != null)
						{
							buildRoadStartDeck_ = cursorChip.deck_;
							buildRoadStartX_ = cursorChip.xi_;
							buildRoadStartY_ = cursorChip.yi_;
							SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[18], (string)null, (string)null);
						}
					}
					else
					{
						int buildRoadPrice = GetBuildRoadPrice(buildNo_);
						ChipModel chipModel = apdat_.chipModels_[buildNo_];
						if (buildRoadPrice > apdat_.save_.lngs[0])
						{
							return Push(SubForm.MakeDialog("资金不足"));
						}
						apdat_.PlaySe(8);
						
						apdat_.SubMoney(buildRoadPrice);
						apdat_.AddReport(1, 2, buildRoadPrice);
						BuildBefore();
						apdat_.maps_[0].update_ = false;
						int[] buildRoadRect = GetBuildRoadRect();
						if (buildRoadRect != null)
						{
							for (int i = 0; i < buildRoadRect[3]; i++)
							{
								for (int j = 0; j < buildRoadRect[2]; j++)
								{
									int xi = buildRoadRect[0] + j;
									int yi = buildRoadRect[1] + i;
									if (IsBuildPossible(apdat_.chipModels_[buildNo_].id_, buildRoadStartDeck_, xi, yi))
									{
										MapChip roadChip = apdat_.maps_[0].deck_[buildRoadStartDeck_].mapchips_[yi][xi];
										ChipModel existingModel = roadChip.GetModel();
										// On a space cell, the road goes into the ground layer. An
										// under-stack entry that matches groundModel_, or shares
										// its jointMapChip_, is overwritten with the new model and
										// frame. If there is none, the road is inserted once.
										// Model 27 uses frame 1 on indoor ship cells.
										if (roadChip.CheckSpace())
										{
											bool replacedInStack = false;
											int groundFrame = AppData.ClampMin(apdat_.chipModels_[buildNo_].frame_, 0);
											if (buildNo_ == 27 && roadChip.map_.deck_[roadChip.deck_].CheckShipIndoor(roadChip.xi_, roadChip.yi_))
											{
												groundFrame = 1;
											}
											for (int k = 0; k < roadChip.GetUnderStackSize(); k++)
											{
												short[] underStack = roadChip.GetUnderStack(k);
												if (underStack[0] == roadChip.groundModel_ || (apdat_.chipModels_[(int)underStack[0]].jointMapChip_ != -1 && apdat_.chipModels_[(int)underStack[0]].jointMapChip_ == apdat_.chipModels_[(int)roadChip.groundModel_].jointMapChip_))
												{
													underStack[0] = (short)buildNo_;
													underStack[1] = (short)groundFrame;
													replacedInStack = true;
													break;
												}
											}
											if (replacedInStack)
											{
												roadChip.UpdateGround();
											}
											else if (!roadChip.CheckEqualUnderStack(buildNo_))
											{
												roadChip.InsertUnderStack(buildNo_, groundFrame, 0);
											}
											// For a ground model marked 64, GetMergeFrame decides
											// the result: -1 keeps the model with frame 0, and any
											// other value swaps in the joint model with that
											// frame.
											if (roadChip.groundModel_ != -1 && apdat_.chipModels_[(int)roadChip.groundModel_].Check(64))
											{
												int mergeFrame = roadChip.map_.GetMergeFrame(roadChip.deck_, roadChip.xi_, roadChip.yi_, roadChip.groundModel_);
												if (mergeFrame == -1)
												{
													roadChip.groundModel_ = roadChip.groundModel_;
													roadChip.groundFrame_ = 0;
												}
												else
												{
													roadChip.groundModel_ = apdat_.chipModels_[(int)roadChip.groundModel_].jointMapChip_;
													roadChip.groundFrame_ = (short)mergeFrame;
												}
											}
											roadChip.MergeAround();
											roadChip.UpdateAroundInfluence();
										}
										else
										{
											// On an occupied cell, the current model is kept on
											// the under stack when the cell is marked 1024, or
											// when the road frame is space and the existing model
											// is type 1, before Build replaces it.
											if (roadChip.Check(1024) || (apdat_.chipModels_[buildNo_].CheckSpace(AppData.ClampMin(apdat_.chipModels_[buildNo_].frame_, 0)) && existingModel.type_ == 1))
											{
												if (!roadChip.CheckEqualUnderStack(roadChip.GetModelId()))
												{
													roadChip.InsertUnderStack(roadChip.GetModelId(), roadChip.GetFrame(), 0);
												}
											}
											roadChip = apdat_.maps_[0].Build(buildNo_, roadChip.deck_, xi, yi, false);
											ChipModel builtModel = apdat_.chipModels_[buildNo_];
											// For a type-1 model built outdoors, GetAttraction and
											// GetEnergy are compared between their true and false
											// arguments. The first difference found starts event
											// 242 or 241, and neither event starts once either has
											// run.
											if (builtModel.type_ == 1 && !apdat_.CheckAlreadyEvent(241) && !apdat_.CheckAlreadyEvent(242) && roadChip.CheckOutdoor())
											{
												int attraction = builtModel.GetAttraction(true);
												int energy = builtModel.GetEnergy(true);
												int outdoorAttraction = builtModel.GetAttraction(false);
												int outdoorEnergy = builtModel.GetEnergy(false);
												if (attraction < outdoorAttraction)
												{
													apdat_.ExecEvent(242, builtModel.name_ + "\t" + LT("室外") + "\t" + LT("魅力"), null);
												}
												else if (energy < outdoorEnergy)
												{
													apdat_.ExecEvent(242, builtModel.name_ + "\t" + LT("室外") + "\t" + LT("活力"), null);
												}
												else if (outdoorAttraction < attraction)
												{
													apdat_.ExecEvent(241, builtModel.name_ + "\t" + LT("室外") + "\t" + LT("魅力"), null);
												}
												else if (outdoorEnergy < energy)
												{
													apdat_.ExecEvent(241, builtModel.name_ + "\t" + LT("室外") + "\t" + LT("活力"), null);
												}
											}
										}
									}
								}
							}
						}
						apdat_.maps_[0].update_ = true;
						apdat_.maps_[0].ChangeMapChip();
						ResetOffscreen();
						BuildMode(buildNo_);
						BuildAfter();
					}
				}
				else
				{
					if (apdat_.IsPushSoftLabel(3))
					{
						apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
						ChangeState(STATE_MAIN);
					}
					else
					{
						// Soft label 18 drops the road start cell and restores the usual soft
						// labels, so the next confirm picks a new start.
						if (apdat_.IsPushSoftLabel(18))
						{
							apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
							buildRoadStartX_ = -1;
							buildRoadStartY_ = -1;
							SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], (string)null, (string)null);
						}
					}
				}
			}
		}
						else if (state_ == STATE_REPLACE)
		{
			if (frameCount == 0)
			{
				MoveCursor();
				if (canvas_.CheckKeyPulse(1048576))
				{
					// Replace is two-step. The first confirm selects a building on a permitted
					// cell and needs 20000 in money. The second confirm on the same cell cancels
					// the selection; on another permitted cell it moves the building.
					if (replaceFromDeck_ != -1)
					{
						MapChip mapChip = GetCursorChip();
						if (mapChip != null && buildPermissions_[mapChip.yi_][mapChip.xi_])
						{
							if (mapChip.deck_ == replaceFromDeck_ && mapChip.xi_ == replaceFromX_ && mapChip.yi_ == replaceFromY_)
							{
								ReplaceMode(null);
							}
							else
							{
							ChipModel chipModel = apdat_.chipModels_[buildNo_];
							MapChip mapChip2 = apdat_.maps_[0].deck_[replaceFromDeck_].mapchips_[replaceFromY_][replaceFromX_];
							// The building's name, visitor record, last visitor, quality, charge,
							// extras and profits are copied out before Destruct and written onto
							// the new building. The visitor record field is emptied first, so
							// Destruct gets an empty array in its place.
							Building building = mapChip2.GetBuilding();
							string name = building.name_;
							Vector[] visitorRecord = building.visitorRecord_;
							int lastVisitorId = building.lastVisitorId_;
							int lastVisitorMonth = building.lastVisitorMonth_;
							bool isNameChange = building.isNameChange_;
							int highestQuality = building.highestQuality_;
							int highestCharge = building.highestCharge_;
							int extraCharge = building.extraCharge_;
							int extraAttraction = building.extraAttraction_;
							int extraQuality = building.extraQuality_;
							int lastMonthProfit = building.lastMonthProfit_;
							int thisMonthProfit = building.thisMonthProfit_;
							building.visitorRecord_ = new Vector[0];
							apdat_.maps_[0].Destruct(mapChip2, true);
							
							apdat_.PlaySe(8);
							// A move costs a fixed 20000, whatever the model's price.
							apdat_.SubMoney(20000);
							apdat_.AddReport(1, 2, 20000L);
							BuildBefore();
							for (int i = 0; i < chipModel.sizeHeight_; i++)
							{
								for (int j = 0; j < chipModel.sizeHeight_; j++)
								{
									int xi = mapChip.xi_ - j;
									int yi = mapChip.yi_ - i;
									mapChip2 = mapChip.map_.deck_[mapChip.deck_].mapchips_[yi][xi];
									if (mapChip2.Check(1024) || mapChip2.GetModelType() == 1)
									{
										if (!mapChip2.CheckEqualUnderStack(mapChip2.GetModelId()))
										{
											mapChip2.InsertUnderStack(mapChip2.GetModelId(), mapChip2.GetFrame(), 0);
										}
									}
								}
							}
							mapChip2 = apdat_.maps_[0].Build(chipModel.id_, mapChip.deck_, mapChip.xi_, mapChip.yi_, false);
							building = mapChip2.GetBuilding();
							building.name_ = name;
							building.visitorRecord_ = visitorRecord;
							building.lastVisitorId_ = lastVisitorId;
							building.lastVisitorMonth_ = lastVisitorMonth;
							building.isNameChange_ = isNameChange;
							building.highestQuality_ = highestQuality;
							building.highestCharge_ = highestCharge;
							building.extraCharge_ = extraCharge;
							building.extraAttraction_ = extraAttraction;
							building.extraQuality_ = extraQuality;
							building.lastMonthProfit_ = lastMonthProfit;
							building.thisMonthProfit_ = thisMonthProfit;
							// buildCount_ is lowered by one after the new Build.
							building.model_.buildCount_ = building.model_.buildCount_ - 1;
							ReplaceMode(null);
							buildEffectWait_ = 40;
							BuildAfter();
							}
						}
					}
					else
					{
						MapChip mapChip = GetCursorChip();
						if (mapChip != null && (mapChip.deck_ == buildPerDeck_[mapChip.yi_][mapChip.xi_] && buildPermissions_[mapChip.yi_][mapChip.xi_]))
						{
							if (20000L > apdat_.save_.lngs[0])
							{
								return Push(SubForm.MakeDialog("资金不足"));
							}
							ReplaceMode(mapChip);
						}
					}
				}
				else
				{
					if (apdat_.IsPushSoftLabel(3))
					{
						apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
						ChangeState(STATE_MAIN);
					}
				}
			}
		}
		else if (state_ == STATE_GUIDE_ROOM)
		{
			// The popup text shows the guide text while the cursor is off a type-0 building or
			// guideRoomWait_ is above 0. A cursor move sets the wait to 0, so building details
			// show straight away. The TextLayout is rewritten and flushed only when the text
			// changes.
			if (frameCount == 0)
			{
				bool moved = MoveCursor();
				MapChip mapChip = GetCursorChip();
				object[] guideRoomMessage = apdat_.GetPopupMessage(DLGID_TESTLIMIT);
				TextLayout textLayout = (TextLayout)guideRoomMessage[0];
				guideRoomWait_--;
				
				if (moved) {
						guideRoomWait_ = 0;
				}
				
				if (mapChip == null || mapChip.GetModelType() != 0 || guideRoomWait_ > 0) {
						guideRoomText_ = GUIDE_ROOM_TEXT[guideRoomType_];
				} else {
						Building building = mapChip.GetBuilding();
						
						
							
						int quality = building.GetQuality();
							
							
						guideRoomText_ = LT("<0> <1>  <co=3c64c8>品质</co> <2>", building.model_.name_ + "\t" + building.name_ + "\t" + quality);
				}
						
				if (!guideRoomText_.Equals(textLayout.GetText())) {
						textLayout.SetText(guideRoomText_);
						textLayout.Flush();
				}
						
						
				if (canvas_.CheckKeyPulse(1048576) && mapChip != null)
				{
					if (mapChip.GetModel().type_ == 0)
					{
						Building cabin = mapChip.GetBuilding();
						// With a guide human, confirm empties the cabin. It clears its invite and
						// reservation, removes the occupants' homes and sends home or sleeping
						// occupants back through ReturnHome, then homes the guide there and runs
						// event 193. Without one, the cabin is reserved for inviteInvest_, unless
						// another invite already holds it.
						if (guideHuman_ != null)
						{
							if (cabin.IsConstructing())
							{
								return Push(SubForm.MakeDialog("那个客舱正在建造中"));
							}
							cabin.inviteInvestId_ = -1;
							cabin.reserve_ = false;
							int i = 0;
							while (i < cabin.humans_.Size())
							{
								Human human = (Human)cabin.humans_.ElementAt(i);
								human.home_ = null;
								if (human.state_ == Human.STATE_HOME || human.state_ == Human.STATE_SLEEP)
								{
									human.ReturnHome();
								}
								i++;
							}
							guideHuman_.home_ = cabin;
							apdat_.save_.ints[8] = guideHuman_.characterIndex_;
							apdat_.ExecEvent(193, null, null);
							cabin.map_.UpdateBuildingList(cabin);
						}
						else
						{
							if (cabin.inviteInvestId_ != -1)
							{
								return Push(SubForm.MakeDialog("已经被准备招待的客人预约了"));
							}
							cabin.inviteInvestId_ = inviteInvest_.id_;
							apdat_.StartInvest(inviteInvest_);
							cabin.map_.UpdateBuildingList(cabin);
						}
						// Leaving the guide room moves this form down in the form stack and
						// reports 1 in result_ when a cabin was chosen, or 0 on cancel.
						apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
						ChangeState(STATE_MAIN);
						formMan_.MoveToDown(this);
						result_ = 1;
						return true;
					}
				}
				else
				{
					if (apdat_.IsPushSoftLabel(3))
					{
						apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
						ChangeState(STATE_MAIN);
						formMan_.MoveToDown(this);
						result_ = 0;
						return true;
					}
					else
					{
						if (apdat_.IsPushSoftLabel(21))
						{
							Building[] typeMapChips = apdat_.maps_[0].GetTypeMapChips(0);
							if (typeMapChips.Length > 0)
							{
								// Sorts the cabins by quality from high to low. Equal qualities
								// are swapped as well.
								for (int i = 0; i < typeMapChips.Length - 1; i++)
								{
									int j = typeMapChips.Length - 1;
									while (j > i)
									{
										if (typeMapChips[j - 1].GetQuality() <= typeMapChips[j].GetQuality())
										{
											Building swap = typeMapChips[j];
											typeMapChips[j] = typeMapChips[j - 1];
											typeMapChips[j - 1] = swap;
										}
										j--;
									}
								}
								// Picks the best cabin that is not under construction and is
								// either empty or has a first occupant who is not an invited
								// guest. If there is none, it takes the best one not under
								// construction, which is then assigned like a manual choice.
								Building chosenCabin = null;
								int cabinIndex = 0;
								while (cabinIndex < typeMapChips.Length)
								{
									if (!typeMapChips[cabinIndex].IsConstructing())
									{
										if (typeMapChips[cabinIndex].humans_.Size() == 0)
										{
											chosenCabin = typeMapChips[cabinIndex];
										}
										else
										{
											Human firstOccupant = (Human)typeMapChips[cabinIndex].humans_.FirstElement();
											if (firstOccupant.inviteInvest_ == -1)
											{
												chosenCabin = typeMapChips[cabinIndex];
											}
										}
										if (chosenCabin != null)
										{
											break;
										}
									}
									cabinIndex++;
								}
								if (chosenCabin == null)
								{
									int j = 0;
									while (j < typeMapChips.Length)
									{
										if (!typeMapChips[j].IsConstructing())
										{
											chosenCabin = typeMapChips[j];
											break;
										}
										j++;
									}
								}
								if (chosenCabin != null)
								{
									chosenCabin.inviteInvestId_ = -1;
									chosenCabin.reserve_ = false;
									int k = 0;
									while (k < chosenCabin.humans_.Size())
									{
										Human occupant = (Human)chosenCabin.humans_.ElementAt(k);
										occupant.home_ = null;
										if (occupant.state_ == Human.STATE_HOME || occupant.state_ == Human.STATE_SLEEP)
										{
											occupant.ReturnHome();
										}
										k++;
									}
									guideHuman_.home_ = chosenCabin;
									apdat_.save_.ints[8] = guideHuman_.characterIndex_;
									apdat_.ExecEvent(193, null, null);
									apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
									ChangeState(STATE_MAIN);
									formMan_.MoveToDown(this);
									result_ = 1;
									chosenCabin.map_.UpdateBuildingList(chosenCabin);
									return true;
								}
							}
						}
					}
				}
			}
		}


				// These soft labels work in every state: 8 opens the menu, 7 opens the save form,
				// and 11 toggles ints[12] between 0 and 1, showing the build or removal hint on 1
				// and removing it on 0.
				if (frameCount == 0)
				{
						if (apdat_.IsPushSoftLabel(8))
						{
								return Push(menu_);
						}
						else if (apdat_.IsPushSoftLabel(7))
						{
								return Push(new SubForm(SubForm.TYPE_SAVE));
						} else if (apdat_.IsPushSoftLabel(11)) {
								apdat_.save_.ints[12] = (apdat_.save_.ints[12] + 1) % 2;
								
								
								if (apdat_.save_.ints[12] == 1) {
										if (state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD) {
												apdat_.AddPopupMessage(0, "可以建筑的地方用黄框表示", DLGID_TESTLIMIT, 10, 44, 0);
										} else {
												apdat_.AddPopupMessage(0, "可以撤去的地方用黄框表示", DLGID_TESTLIMIT, 10, 44, 0);
										}
								} else {
										apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
								}
						}
				}
				
				
				errLine_ = 23;
				// Runs on every call that gets this far, including repeat calls.
				apdat_.UpdatePopupMessage();
				
				errLine_ = 24;
				try
				{
						// Buildings with invalidAroundInfluence_ set recompute their area
						// influence, walking from the end. An exception stops the pass and is
						// logged when Config.PRINT is set. The list is then emptied either way.
						for (int i = apdat_.maps_[0].invalidBuildings_.Size() - 1; i >= 0; i -= 1)
						{
								Building building = (Building)apdat_.maps_[0].invalidBuildings_.ElementAt(i);
								if (building.invalidAroundInfluence_)
										building.UpdateAroundInfluence(true);
						}
				}
				catch (Exception ex)
				{
						if (Config.PRINT)
						{
								Log.Info(ex);
						}
				}
				
				if (apdat_.maps_[0].invalidBuildings_.Size() > 0)
				{
						apdat_.maps_[0].invalidBuildings_.RemoveAllElements();
				}
				
				return true;
		}
	}
}

/*
 * Runs one update tick for a SubForm, choosing what to do by type_: each branch reads key and
 * soft-label presses, changes the form's shared fields (select_, page_, scrollValue_, frame_ and
 * the list1_/list2_/list3_ and ary1_/ary2_/ary3_ collections), and either opens a child with Push,
 * closes with Pop, or falls through to return true. A child that must report back is kept in
 * dialog_. On a later tick the parent reads that child's result_, dialogId_ or value3_ before it
 * handles new input, so a choice made in one form takes effect one tick later in its parent. The
 * lists are filled by whoever creates the form, often a parent branch of this same method that
 * sets list1_, ary1_ or chipModel_ on the child before pushing it. Several branches also change
 * game state directly: money, save_ slots, item stock, investment state and cruise plans.
 */
using System;
using UnityEngine;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.form;
using bririlin.unity.graph;
using game;
using main;
using data;

namespace form
{
    public partial class SubForm : MyFormBase
    {
        /// <summary>
        /// Every exit returns either true or the value of a Push or Pop call, so the caller sees
        /// the same kind of result whether the form stayed, opened a child or closed itself.
        /// </summary>
        private bool UpdateScreens()
        {
            // Locals are declared once for every branch. They are scratch values only: nothing in
            // them survives between ticks, so any state that must last from frame to frame is kept
            // in fields such as select_, page_, frame_ and value1_.
            int prevPage;
            int prevHumanPage, recordCount;
            ItemData item;
            int cost, buyIndex, listedId;
            SubForm scriptForm;
            int totalBought, itemIndex, newIndex, clearIndex, activeCount, investIndex;
            data.InvestData invest, selectedInvest;
            int investNewIndex;
            bool finished, allZero;
            int resultIndex, changeType;
            int[][] changes;
            int changeIndex, buildingIndex;
            Building affinityBuilding;
            int attractionIndex;
            Building attractionBuilding;
            ItemData selectedItem;
            InvestData pendingInvest, chosenInvest;
            SubForm industryForm;
            int investCost;
            Building catchBuilding;
            SubForm sortForm;
            Human lodgingHuman;
            Building topBuilding;
            int prevDictPage, facilityCount, bonusIndex;
            int[] menuResult;
            int menuIndex, sortKey, outer, inner;
            Building prevBuilding, nextBuilding;
            int prevValue, nextValue;
            object swapElement;
            bool swapSelected;
            int orderIndex;
            java.util.Vector planList;
            int planIndex;
            SubForm countryForm;
            int chosenCountry, oldCountry, otherIndex;
            java.util.Vector countryList;
            int countryIndex;
            bool noDestination;
            int destIndex;
            CountryData country;
            SubForm relationsForm;
            int guideChara, charaIndex;
            java.util.Vector peopleList;
            int personIndex;
            Character person;
            SubForm peopleForm;
            CountryData industryCountry;
            int industryCost, shownCountry, listIndex, pageCount;
            SubForm countryPageForm;
            CountryData targetCountry;
            int targetCost;
            string confirmText;
            java.util.Vector openCountries;
            int openIndex;
            CountryData openCountry;
            bool done;
            CountryData resultCountry;
            int basePos, guestIndex, prevPos, chargeLine;
            game.Human payingGuest;
            int charge;
            Building excursionBuilding;
            game.Human eventGuest, resultGuest;
            Character guestChara;
            ExcursionEventData eventData;
            int endLine, popupIndex;
            int[] popup;
            int humanIndex;
            game.Human human;
            int mapIndex;
            Map map;
            int npcIndex;
            game.Human npc;
            Character npcChara;
            CountryData tourCountry;
            ExcursionEventData firstEvent;
            bririlin.unity.ui.Image shot;
            bririlin.unity.ui.Graphics graphics;
            GameForm gameForm;
            bool prevSceneMode;
            Texture2D texture;
            int step, scoreIndex, totalIndex, easeFrames;
            bool rankDone;
            int prize, prevRank, newRank, prevStars, newStars;
            bool hasBonus;
            int rankIndex, stars;
            string rankText;
            int bonusRank, bonusItemIndex;
            int[] bonus;
            int examIndex, judgementIndex, theaterIndex;
            // Hotel information: a two-page screen whose first page is a three-entry menu leading
            // to the mood top ten, the lodging groups and the upkeep list.
            if (type_ == TYPE_HOTEL_INFO)
            {
                // The child is checked before any input. A result_ of 1 comes from the lodging
                // group list after a lodging was caught, and it closes this screen as well. Any
                // other result only drops the child, so input resumes on this tick.
                if (dialog_ != null)
                {
                    if (dialog_.result_ == 1)
                    {
                        return Pop();
                    }
                    else
                    {
                        dialog_ = null;
                    }
                }
                // frame_ wraps at 20, so it runs 0 to 19 and 19 steps back to 0. The list branches
                // below keep the same cycle.
                frame_ = (frame_ + 1) % 20;
                prevPage = page_;
                // Both directions wrap over the two pages: left from page 0 gives (0 - 1 + 2) % 2
                // = 1, and right from page 1 gives (1 + 1 + 2) % 2 = 0.
                if (canvas_.CheckKeyRepeat(Control.KEY_LEFT))
                {
                    page_ = (page_ - 1 + 2) % 2;
                }
                else if (canvas_.CheckKeyRepeat(Control.KEY_RIGHT))
                {
                    page_ = (page_ + 1 + 2) % 2;
                }
                // Changing page resets the cursor and scroll, so a menu position from page 0 never
                // becomes a scroll offset on page 1, and the reverse.
                if (prevPage != page_)
                {
                    select_ = 0;
                    scrollValue_ = 0;
                }
                // The menu has three entries and wraps: up from 0 gives (0 - 1 + 3) % 3 = 2, and
                // down from 2 gives 0.
                if (page_ == 0)
                {
                    if (canvas_.CheckKeyRepeat(Control.KEY_UP))
                    {
                        select_ = (select_ - 1 + 3) % 3;
                    }
                    if (canvas_.CheckKeyRepeat(Control.KEY_DOWN))
                    {
                        select_ = (select_ + 1) % 3;
                    }
                    if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                    {
                        if (select_ == 0)
                        {
                            return Push(new SubForm(TYPE_MOOD_TOP10));
                        }
                        else if (select_ == 1)
                        {
                            // Only the lodging group list is kept in dialog_, because its result_
                            // decides at the top of this branch whether the hotel screen closes
                            // too. The top ten and upkeep children are pushed without being
                            // tracked.
                            dialog_ = new SubForm(TYPE_LODGING_GROUP_LIST);
                            return Push(dialog_);
                        }
                        else if (select_ == 2)
                        {
                            return Push(new SubForm(TYPE_UPKEEP));
                        }
                    }
                }
                else if (page_ == 1)
                {
                    ScrollControl(2, 1);
                }
                // Soft label 3 closes the screen on either page. Many branches below use the same
                // label to go back.
                if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            else if (type_ == TYPE_CUSTOMER)
            {
                // Customer detail: page 0 and page 1, the second being a scrolling list of the
                // customer's action records. Paging works only while human_ is set; otherwise
                // page_ keeps the value it was given.
                prevHumanPage = page_;
                if (human_ != null)
                {
                    if (canvas_.CheckKeyRepeat(Control.KEY_LEFT))
                    {
                        page_ = (page_ - 1 + 2) % 2;
                    }
                    if (canvas_.CheckKeyRepeat(Control.KEY_RIGHT))
                    {
                        page_ = (page_ + 1) % 2;
                    }
                }
                // Only entering page 1 resets the cursor and scroll. Going back to page 0 leaves
                // them as they were, since that page does not use them.
                if (prevHumanPage != page_ && page_ == 1)
                {
                    select_ = 0;
                    scrollValue_ = 0;
                }
                if (page_ == 1)
                {
                    // Rows are the action records plus one. The scroll offset is clamped to 0
                    // through rows - 7 so that a full screen of seven rows stays in view. For
                    // example, 10 records give 11 rows and a top offset of 4.
                    recordCount = human_.actionRecord_.Size() + 1;
                    if (canvas_.CheckKeyRepeat(Control.KEY_UP))
                    {
                        scrollValue_ = AppData.Clamp(scrollValue_ - 1, 0, recordCount - 7);
                    }
                    else if (canvas_.CheckKeyRepeat(Control.KEY_DOWN))
                    {
                        scrollValue_ = AppData.Clamp(scrollValue_ + 1, 0, recordCount - 7);
                    }
                }
                if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
                // Select and soft label 3 both close this view; it has no other action.
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    return Pop();
                }
            }
            else if (type_ == TYPE_PURCHASE)
            {
                // Purchase screen. Here a child's result_ of 0 holds the form idle for the tick,
                // returning true before any input is read, and keeps the child. Any other result
                // drops the child and lets input run.
                if (dialog_ != null)
                {
                    if (dialog_.result_ == 0)
                    {
                        return true;
                    }
                    else
                    {
                        dialog_ = null;
                    }
                }
                frame_ = (frame_ + 1) % 20;
                // ary1_ holds boxed item indexes (JInteger) of the goods on sale, five rows per
                // screen. Scrolling runs only while the list has entries.
                if (ary1_.Size() > 0)
                {
                    ScrollControl(ary1_.Size(), 5);
                }
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    if (ary1_.Size() > 0)
                    {
                        // select_ indexes ary1_, and the unboxed entry indexes itemData_.
                        item = apdat_.itemData_[((java.lang.JInteger)ary1_.ElementAt(select_)).IntValue()];
                        cost = item.GetPurchaseCost();
                        // save_.lngs[0] is the balance that SubMoney draws from. When it is below
                        // the cost, only a message opens, and nothing is bought or changed.
                        if (apdat_.save_.lngs[0] < cost)
                        {
                            return Push(MakeDialog("金钱不足"));
                        }
                        else
                        {
                            // Payment is made first and reported under category (1, 0). Then
                            // buyNum_ counts the purchase, and saleNum_ counts down but never
                            // below 0, so an item with saleNum_ 0 stays at 0.
                            apdat_.SubMoney(cost);
                            apdat_.AddReport(1, 0, cost);
                            item.buyNum_++;
                            if (item.saleNum_ > 0)
                            {
                                item.saleNum_--;
                            }
                            // Only items that pass Check(16) add a unit to stock_. For other items
                            // the purchase is recorded in buyNum_ alone.
                            if (item.Check(16))
                            {
                                item.stock_++;
                            }
                            // A positive purchaseData_[2] makes each purchase call RaisePrice, so
                            // the next GetPurchaseCost can differ.
                            if (item.purchaseData_[2] > 0)
                            {
                                item.RaisePrice();
                            }
                            // A sold-out item is removed from every place it is listed. The loop
                            // runs from the end so that RemoveElementAt cannot shift an entry that
                            // has not been checked yet. For example, [5, 7, 5] with item 5 sold
                            // out becomes [7].
                            if (item.saleNum_ == 0)
                            {
                                for (buyIndex = ary1_.Size() - 1; buyIndex >= 0; buyIndex--)
                                {
                                    listedId = ((java.lang.JInteger)ary1_.ElementAt(buyIndex)).IntValue();
                                    if (listedId == item.id_)
                                    {
                                        ary1_.RemoveElementAt(buyIndex);
                                    }
                                }
                            }
                            // The purchase script runs before the event checks below. When it
                            // returns a form, events 216 and 137 are held back for this purchase;
                            // event 215 is not.
                            scriptForm = apdat_.ExecuteScript(item.purchaseScript_, true);
                            if (ary1_.Size() != 0)
                            {
                                // The cursor is pulled back inside the shortened list: select_ 4
                                // with four entries left becomes 3. The scroll is then brought in
                                // line with the new size.
                                select_ = AppData.ClampMax(select_, ary1_.Size() - 1);
                                ScrollUpdate(ary1_.Size(), 5);
                                // totalBought sums buyNum_ across all items. The first time it
                                // reaches 55, event 215 runs. Once 215 has run, reaching 150 runs
                                // 216 one time. Any other purchase that returned no script form
                                // runs event 137.
                                totalBought = 0;
                                for (itemIndex = 0; itemIndex < apdat_.itemData_.Length; itemIndex++)
                                {
                                    if (apdat_.itemData_[itemIndex].buyNum_ > 0)
                                    {
                                        totalBought += apdat_.itemData_[itemIndex].buyNum_;
                                    }
                                }
                                if (!apdat_.CheckAlreadyEvent(215) && totalBought >= 55)
                                {
                                    apdat_.ExecEvent(215, null, null);
                                }
                                else if (apdat_.CheckAlreadyEvent(215) && !apdat_.CheckAlreadyEvent(216) && totalBought >= 150)
                                {
                                    if (scriptForm == null)
                                    {
                                        apdat_.ExecEvent(216, null, null);
                                    }
                                }
                                else if (scriptForm == null)
                                {
                                    apdat_.ExecEvent(137, null, null);
                                }
                            }
                            else
                            {
                                // When nothing is left to sell, event 120 runs on every such
                                // purchase, unlike the soft-label exit below, and the screen
                                // closes.
                                apdat_.ExecEvent(120, null, null);
                                // list2_ is indexed like itemData_. A positive entry marks an item
                                // whose new_ flag is cleared when the shop closes, whichever way
                                // it closes.
                                for (newIndex = 0; newIndex < list2_.Length; newIndex++)
                                {
                                    if (list2_[newIndex] > 0)
                                    {
                                        apdat_.itemData_[newIndex].new_ = false;
                                    }
                                }
                                return Pop();
                            }
                        }
                    }
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    // Leaving by soft label runs event 120 only if it has never run, then clears
                    // the same new_ flags as the sold-out path.
                    if (!apdat_.CheckAlreadyEvent(120))
                    {
                        apdat_.ExecEvent(120, null, null);
                    }
                    for (clearIndex = 0; clearIndex < list2_.Length; clearIndex++)
                    {
                        if (list2_[clearIndex] > 0)
                        {
                            apdat_.itemData_[clearIndex].new_ = false;
                        }
                    }
                    return Pop();
                }
            }
            else if (type_ == TYPE_INVEST_LIST)
            {
                // Investment list, six rows per screen. list1_ holds indexes into investData_, and
                // list2_ is indexed like investData_ to mark new entries.
                frame_ = (frame_ + 1) % 20;
                ScrollControl(list1_.Length, 6);
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    if (list1_.Length > 0)
                    {
                        // Listed investments in state 2 or 4 count as active. A state 1 investment
                        // can be opened for starting only while fewer than 3 are active; with 3
                        // active, a message opens instead.
                        activeCount = 0;
                        for (investIndex = 0; investIndex < list1_.Length; investIndex++)
                        {
                            invest = apdat_.investData_[list1_[investIndex]];
                            if (invest.state_ == 2 || invest.state_ == 4)
                            {
                                activeCount++;
                            }
                        }
                        selectedInvest = apdat_.investData_[list1_[select_]];
                        if (selectedInvest.state_ == 1)
                        {
                            if (activeCount >= 3)
                            {
                                return Push(MakeDialog("已经同时投资了三个项目"));
                            }
                            else
                            {
                                // The info form receives the chosen investment and this form's own
                                // list2_ array, so both forms share one array rather than separate
                                // copies.
                                dialog_ = new SubForm(TYPE_INVEST_INFO);
                                dialog_.invest_ = apdat_.investData_[list1_[select_]];
                                dialog_.list2_ = list2_;
                                return Push(dialog_);
                            }
                        }
                        else if (selectedInvest.state_ == 2 && selectedInvest.type_ == 3)
                        {
                            // A type 3 investment already in state 2 does not open its info.
                            // Instead it runs event 180 with the name of its industry country, and
                            // the list stays open.
                            apdat_.ExecEvent(180, apdat_.GetIndustryCountry(selectedInvest).name_, null);
                            return true;
                        }
                    }
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    // On leaving, new_ is cleared for each investment whose list2_ entry is
                    // positive.
                    for (investNewIndex = 0; investNewIndex < list2_.Length; investNewIndex++)
                    {
                        if (list2_[investNewIndex] > 0)
                        {
                            apdat_.investData_[investNewIndex].new_ = false;
                        }
                    }
                    return Pop();
                }
            }
            else if (type_ == TYPE_USE_ITEM_EFFECT)
            {
                // frame_ counts up without wrapping in this branch. Page 0 shows the item's result
                // from list1_. Page 1 applies the queued changes in ary1_ one at a time.
                frame_++;
                finished = false;
                if (page_ == 0)
                {
                    // allZero stays true when every list1_ entry is 0, and also when list1_ is
                    // empty.
                    allZero = true;
                    for (resultIndex = 0; resultIndex < list1_.Length; resultIndex++)
                    {
                        if (list1_[resultIndex] != 0)
                        {
                            allZero = false;
                        }
                    }
                    // The result sound is chosen once, on frame 40 alone. A non-zero result plays sound 10,
                    // an all-zero result plays sound 11.
                    if (frame_ == 40)
                    {
                        if (!allZero)
                        {
                            apdat_.PlaySe(10);
                        }
                        else
                        {
                            apdat_.PlaySe(11);
                        }
                    }
                    // An all-zero result can be left from frame 55: if changes are queued it moves
                    // to page 1 without a key press, otherwise select closes it. A non-zero result
                    // waits for frame 103 and a select press, then goes to page 1 or closes in the
                    // same way.
                    if (allZero)
                    {
                        if (frame_ >= 55)
                        {
                            if (ary1_.Size() > 0)
                            {
                                frame_ = 0;
                                page_ = 1;
                            }
                            else if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                            {
                                finished = true;
                            }
                        }
                    }
                    else if (frame_ >= 103 && canvas_.CheckKeyPulse(Control.KEY_SELECT))
                    {
                        if (ary1_.Size() == 0)
                        {
                            finished = true;
                        }
                        else
                        {
                            frame_ = 0;
                            page_ = 1;
                        }
                    }
                }
                else if (frame_ >= 60 && canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    // ary1_ holds pairs: a boxed change type followed by an int[][] of [index,
                    // amount] rows. From frame 60, each select press applies the pair at the
                    // front.
                    changeType = ((java.lang.JInteger)ary1_.ElementAt(0)).IntValue();
                    changes = (int[][])ary1_.ElementAt(1);
                    // Type 3 adds each row's amount to affinities_ at the row's index. For
                    // example, row {2, 5} adds 5 to affinities_[2]. Afterwards every building of
                    // this model on map 0 recomputes its affinity so that the change shows at
                    // once.
                    if (changeType == 3)
                    {
                        for (changeIndex = 0; changeIndex < changes.Length; changeIndex++)
                        {
                            chipModel_.affinities_[changes[changeIndex][0]] += (short)changes[changeIndex][1];
                        }
                        for (buildingIndex = 0; buildingIndex < apdat_.maps_[0].modelTable_[chipModel_.id_].Size(); buildingIndex++)
                        {
                            affinityBuilding = (Building)apdat_.maps_[0].modelTable_[chipModel_.id_].ElementAt(buildingIndex);
                            affinityBuilding.UpdateAffinity(false);
                        }
                    }
                    else if (changeType == 6)
                    {
                        // Type 6 reads only the first row's amount and keeps extraAttraction_ at 0
                        // or above, so 3 plus -5 becomes 0. Each building of the model on map 0
                        // then refreshes its attraction.
                        chipModel_.extraAttraction_ = AppData.ClampMin(chipModel_.extraAttraction_ + changes[0][1], 0);
                        for (attractionIndex = 0; attractionIndex < apdat_.maps_[0].modelTable_[chipModel_.id_].Size(); attractionIndex++)
                        {
                            attractionBuilding = (Building)apdat_.maps_[0].modelTable_[chipModel_.id_].ElementAt(attractionIndex);
                            attractionBuilding.UpdateAttraction(false);
                        }
                    }
                    // Two removals drop the type and its rows together, which keeps the pairs
                    // aligned. An empty queue closes the form. Otherwise frame_ restarts so the
                    // next change again waits 60 frames.
                    ary1_.RemoveElementAt(0);
                    ary1_.RemoveElementAt(0);
                    if (ary1_.Size() == 0)
                    {
                        return Pop();
                    }
                    else
                    {
                        frame_ = 0;
                    }
                }
                if (finished)
                {
                    return Pop();
                }
            }
            else if (type_ == TYPE_COME_INVITE_CUSTOMER)
            {
                // Advances the animation in seb[8] by one frame per tick until select closes the
                // form.
                apdat_.resCom_.seb[8].Frame();
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    return Pop();
                }
            }
            else if (type_ == TYPE_USE_ITEM)
            {
                // Item selection for a map chip, five rows per screen. list1_ holds indexes into
                // itemData_.
                frame_ = (frame_ + 1) % 20;
                ScrollControl(list1_.Length, 5);
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    selectedItem = apdat_.itemData_[list1_[select_]];
                    // An item with no stock only shows a message. Otherwise an effect form is
                    // pushed, carrying the item, the map chip and the chip model it acts on.
                    if (selectedItem.stock_ <= 0)
                    {
                        return Push(MakeDialog("没有那个道具"));
                    }
                    else
                    {
                        dialog_ = new SubForm(TYPE_USE_ITEM_EFFECT);
                        dialog_.item_ = selectedItem;
                        dialog_.mapchip_ = mapchip_;
                        dialog_.chipModel_ = chipModel_;
                        // One unit is taken from stock before the effect runs, floored at 0, so
                        // the item is spent even when its effect turns out to be all zero.
                        selectedItem.stock_ = AppData.ClampMin(selectedItem.stock_ - 1, 0);
                        return Push(dialog_);
                    }
                }
                if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            else if (type_ == TYPE_INVEST_INFO)
            {
                // page_ indexes list1_ for the investment on show. The confirmation held in
                // dialog_ carries dialogId_: 0 for a plain investment, 1 for a plan with an invite
                // character, and 2 once the game form has received the command.
                if (dialog_ != null)
                {
                    pendingInvest = apdat_.investData_[list1_[page_]];
                    if (dialog_.dialogId_ == 2)
                    {
                        dialog_ = null;
                        return Pop();
                    }
                    else if (dialog_.dialogId_ == 1 && dialog_.result_ == 0)
                    {
                        // With an invite character, a yes (result_ 0) moves the game form to the
                        // top and gives it special command {0, id}. Setting dialogId_ to 2 makes
                        // the next tick here close this form instead of repeating the command.
                        dialog_.dialogId_ = 2;
                        formMan_.MoveToTop(apdat_.frmGame_);
                        apdat_.frmGame_.AddCommandSpecial(new int[] { 0, pendingInvest.id_ });
                        return true;
                    }
                    else if (dialog_.dialogId_ == 0 && dialog_.result_ == 0)
                    {
                        // Without an invite character, a yes starts the investment directly and
                        // closes the info. A no leaves dialog_ set, but since it matches none of
                        // these cases, input keeps running.
                        dialog_ = null;
                        apdat_.StartInvest(pendingInvest);
                        return Pop();
                    }
                }
                // Left and right wrap through the listed investments. With 3 entries, left from 0
                // gives (0 - 1 + 3) % 3 = 2.
                if (canvas_.CheckKeyRepeat(Control.KEY_LEFT))
                {
                    page_ = (page_ - 1 + list1_.Length) % list1_.Length;
                }
                if (canvas_.CheckKeyRepeat(Control.KEY_RIGHT))
                {
                    page_ = (page_ + 1) % list1_.Length;
                }
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    chosenInvest = apdat_.investData_[list1_[page_]];
                    // Type 3 investments pick a target country first: an industry selection form
                    // carrying the investment is pushed, and this form's Pop result is returned.
                    if (chosenInvest.type_ == 3)
                    {
                        industryForm = new SubForm(TYPE_INDUSTRY_SELECT);
                        industryForm.invest_ = chosenInvest;
                        Push(industryForm);
                        return Pop();
                    }
                    else
                    {
                        investCost = chosenInvest.GetCost();
                        // A plan already active (state 2 or 4) or costing more than save_.lngs[0]
                        // only shows a message. Otherwise a yes/no dialog is built whose text
                        // takes the plan name and the YEN-formatted cost as tab-separated values
                        // for <0> and <1>.
                        if (chosenInvest.state_ == 2 || chosenInvest.state_ == 4)
                        {
                            return Push(MakeDialog("已经进行投资了"));
                        }
                        else if (investCost > apdat_.save_.lngs[0])
                        {
                            return Push(MakeDialog("金钱不足"));
                        }
                        else
                        {
                            dialog_ = MakeDialog(LT("向『<0>』计划\n<1>进行投资", chosenInvest.name_ + "\t" + YEN(investCost)), BUTTONSTR_HAI_IIE);
                            if (chosenInvest.inviteChara_ == -1)
                            {
                                dialog_.dialogId_ = 0;
                            }
                            else
                            {
                                dialog_.dialogId_ = 1;
                            }
                            return Push(dialog_);
                        }
                    }
                }
                if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            else if (type_ == TYPE_UPKEEP)
            {
                // Upkeep list, seven rows per screen, with the scroll clamped to 0 through
                // ary1_.Size() - 7. Soft label 3 is read only on ticks when neither up nor down
                // repeats.
                frame_ = (frame_ + 1) % 20;
                if (canvas_.CheckKeyRepeat(Control.KEY_UP))
                {
                    scrollValue_ = AppData.Clamp(scrollValue_ - 1, 0, ary1_.Size() - 7);
                }
                else if (canvas_.CheckKeyRepeat(Control.KEY_DOWN))
                {
                    scrollValue_ = AppData.Clamp(scrollValue_ + 1, 0, ary1_.Size() - 7);
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            else if (type_ == TYPE_FACILITY_GROUP_LIST)
            {
                // Facility groups, seven rows per screen. list1_ holds chip model indexes, and -1
                // stands for an entry with no model.
                if (dialog_ != null)
                {
                    // The facility list sets result_ to 1 after it starts a catch, and this form
                    // then closes as well. Any other result only drops the child.
                    if (dialog_.result_ == 1)
                    {
                        return Pop();
                    }
                    else
                    {
                        dialog_ = null;
                    }
                }
                frame_ = (frame_ + 1) % 20;
                ScrollControl(list1_.Length, 7);
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    if (list1_.Length > 0)
                    {
                        // For a -1 entry the child's chipModel_ stays null; any other entry passes
                        // that chip model.
                        dialog_ = new SubForm(TYPE_FACILITY_LIST);
                        dialog_.chipModel_ = null;
                        if (list1_[select_] != -1)
                        {
                            dialog_.chipModel_ = apdat_.chipModels_[list1_[select_]];
                        }
                        return Push(dialog_);
                    }
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            else if (type_ == TYPE_FACILITY_LIST)
            {
                // Facility list: ary1_ holds Building objects, seven rows per screen.
                frame_ = (frame_ + 1) % 20;
                ScrollControl(ary1_.Size(), 7);
                // page_ toggles between two pages. Unlike the hotel screen, the cursor and scroll
                // are kept across the switch.
                if (canvas_.CheckKeyRepeat(Control.KEY_LEFT))
                {
                    page_ = (page_ - 1 + 2) % 2;
                }
                if (canvas_.CheckKeyRepeat(Control.KEY_RIGHT))
                {
                    page_ = (page_ + 1 + 2) % 2;
                }
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    // The chosen building's map chip is looked up on map 0 by its deck, row yi_
                    // and column xi_, and a catch starts on it in the game form. result_ 1 tells
                    // the group list to close as well.
                    catchBuilding = (Building)ary1_.ElementAt(select_);
                    apdat_.frmGame_.StartCatch(apdat_.maps_[0].GetDeckMapChips(catchBuilding.mapchip_.deck_)[catchBuilding.mapchip_.yi_][catchBuilding.mapchip_.xi_]);
                    result_ = 1;
                    return Pop();
                }
                if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
                // Soft label 12 opens a sort menu that holds this very ary1_, so the sort reorders
                // this list in place.
                if (apdat_.IsPushSoftLabel(12))
                {
                    sortForm = new SubForm(TYPE_SORT_MENU);
                    sortForm.ary1_ = ary1_;
                    return Push(sortForm);
                }
            }
            else if (type_ == TYPE_LODGING_GROUP_LIST)
            {
                // A result_ of 1 from the lodging list is passed up by setting this form's result_
                // to 1, which the hotel screen reads to close in turn.
                if (dialog_ != null)
                {
                    if (dialog_.result_ == 1)
                    {
                        result_ = 1;
                        return Pop();
                    }
                    else
                    {
                        dialog_ = null;
                    }
                }
                frame_ = (frame_ + 1) % 20;
                ScrollControl(list1_.Length, 7);
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    if (list1_.Length > 0)
                    {
                        // list1_ holds character indexes. The chosen character is given to the
                        // lodging list.
                        dialog_ = new SubForm(TYPE_LODGING_LIST);
                        dialog_.chara_ = apdat_.characters_[list1_[select_]];
                        return Push(dialog_);
                    }
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            else if (type_ == TYPE_LODGING_LIST)
            {
                frame_ = (frame_ + 1) % 20;
                ScrollControl(ary1_.Size(), 7);
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    // ary1_ holds Human objects. A catch starts only for a human whose map_ has
                    // type_ 0; on other maps select does nothing.
                    lodgingHuman = (Human)ary1_.ElementAt(select_);
                    if (lodgingHuman.map_.type_ == 0)
                    {
                        apdat_.frmGame_.StartCatch(lodgingHuman);
                        result_ = 1;
                        return Pop();
                    }
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            else if (type_ == TYPE_MOOD_TOP10)
            {
                // Mood top ten. list1_ holds indexes into map 0's buildings_, seven rows per
                // screen.
                frame_ = (frame_ + 1) % 20;
                ScrollControl(list1_.Length, 7);
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    // select_ is checked against the list length, so select on an empty list does
                    // nothing.
                    if (select_ < list1_.Length)
                    {
                        topBuilding = (Building)apdat_.maps_[0].buildings_.ElementAt(list1_[select_]);
                        apdat_.frmGame_.StartCatch(apdat_.maps_[0].GetDeckMapChips(topBuilding.mapchip_.deck_)[topBuilding.mapchip_.yi_][topBuilding.mapchip_.xi_]);
                        // After the catch starts, the game form is made the current form before
                        // this one closes.
                        FormManager.GetInstance().ChangeCurrentForm(apdat_.frmGame_);
                        return Pop();
                    }
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            else if (type_ == TYPE_DICTIONARY)
            {
                // Dictionary of bonuses: page_ indexes list1_, whose entries index bonusData_.
                prevDictPage = page_;
                if (canvas_.CheckKeyRepeat(Control.KEY_LEFT))
                {
                    page_ = (page_ - 1 + list1_.Length) % list1_.Length;
                }
                if (canvas_.CheckKeyRepeat(Control.KEY_RIGHT))
                {
                    page_ = (page_ + 1 + list1_.Length) % list1_.Length;
                }
                // A page change restarts the facility cycle at facility 0 and frame 0.
                if (prevDictPage != page_)
                {
                    value1_ = 0;
                    frame_ = value1_ * 30;
                }
                // For bonuses with more than one facility, frame_ loops over facilityCount × 30
                // frames. Each facility gets 30 frames: the first 20 set value1_ to its index and
                // the last 10 set -1. For example, with 3 facilities the loop is 90 frames; frame
                // 47 gives 47 % 30 = 17, so value1_ is 47 / 30 = 1, while frame 52 gives 22, so
                // -1.
                if (apdat_.bonusData_[list1_[page_]].facilities_.Length > 1)
                {
                    facilityCount = apdat_.bonusData_[list1_[page_]].facilities_.Length;
                    frame_ = (frame_ + 1) % (facilityCount * 30);
                    if (frame_ % 30 < 20)
                    {
                        value1_ = frame_ / 30;
                    }
                    else
                    {
                        value1_ = -1;
                    }
                }
                // On leaving, new_ is cleared on bonuses whose list2_ entry is positive.
                if (apdat_.IsPushSoftLabel(3))
                {
                    for (bonusIndex = 0; bonusIndex < list2_.Length; bonusIndex++)
                    {
                        if (list2_[bonusIndex] > 0)
                        {
                            apdat_.bonusData_[bonusIndex].new_ = false;
                        }
                    }
                    return Pop();
                }
            }
            else if (type_ == TYPE_SORT_MENU)
            {
                // FrameMenu returns null until a menu item is chosen. Element 0 of its result is
                // the chosen menu index.
                menuResult = FrameMenu();
                if (menuResult != null)
                {
                    menuIndex = menuResult[0];
                    sortKey = 0;
                    // Menu indexes 22 to 26 map to sort keys 0 to 4. Any other index keeps the
                    // default key 0.
                    if (menuIndex == 22)
                    {
                        sortKey = 0;
                    }
                    else if (menuIndex == 23)
                    {
                        sortKey = 1;
                    }
                    else if (menuIndex == 24)
                    {
                        sortKey = 2;
                    }
                    else if (menuIndex == 25)
                    {
                        sortKey = 3;
                    }
                    else if (menuIndex == 26)
                    {
                        sortKey = 4;
                    }
                    // Bubble sort over ary1_: each outer pass carries the best remaining building
                    // from the back down to position outer by swapping neighbours. list2_[sortKey]
                    // 0 sorts descending, swapping when the earlier value is smaller, and 1 sorts
                    // ascending. For example, qualities [3, 9, 5] in order 0 become [9, 5, 3].
                    for (outer = 0; outer < ary1_.Size() - 1; outer++)
                    {
                        for (inner = ary1_.Size() - 1; inner > outer; inner--)
                        {
                            prevBuilding = (Building)ary1_.ElementAt(inner - 1);
                            nextBuilding = (Building)ary1_.ElementAt(inner);
                            prevValue = 0;
                            nextValue = 0;
                            // Key 0 compares quality, 1 attraction, 2 charge, 3 visitor record
                            // count and 4 last month's profit.
                            if (sortKey == 0)
                            {
                                prevValue = prevBuilding.GetQuality();
                                nextValue = nextBuilding.GetQuality();
                            }
                            else if (sortKey == 1)
                            {
                                prevValue = prevBuilding.attraction_;
                                nextValue = nextBuilding.attraction_;
                            }
                            else if (sortKey == 2)
                            {
                                prevValue = prevBuilding.GetCharge();
                                nextValue = nextBuilding.GetCharge();
                            }
                            else if (sortKey == 3)
                            {
                                prevValue = prevBuilding.GetVisitorRecordNum();
                                nextValue = nextBuilding.GetVisitorRecordNum();
                            }
                            else if (sortKey == 4)
                            {
                                prevValue = prevBuilding.lastMonthProfit_;
                                nextValue = nextBuilding.lastMonthProfit_;
                            }
                            if (list2_[sortKey] == 0 && prevValue < nextValue || list2_[sortKey] == 1 && prevValue > nextValue)
                            {
                                swapElement = ary1_.ElementAt(inner - 1);
                                ary1_.SetElementAt(ary1_.ElementAt(inner), inner - 1);
                                ary1_.SetElementAt(swapElement, inner);
                                // When selectList_ is present it is swapped in the same step, so
                                // each selection flag stays with its building.
                                if (selectList_ != null)
                                {
                                    swapSelected = selectList_[inner - 1];
                                    selectList_[inner - 1] = selectList_[inner];
                                    selectList_[inner] = swapSelected;
                                }
                            }
                        }
                    }
                    // After sorting, the chosen key's order flips and every other key goes back to
                    // 0. Picking the same key twice therefore toggles between descending and
                    // ascending, and a newly chosen key starts descending.
                    for (orderIndex = 0; orderIndex < list2_.Length; orderIndex++)
                    {
                        if (orderIndex == sortKey)
                        {
                            list2_[orderIndex] = (list2_[sortKey] + 1) % 2;
                        }
                        else
                        {
                            list2_[orderIndex] = 0;
                        }
                    }
                    // All forms are redrawn so the list underneath shows its new order while the
                    // menu stays open.
                    formMan_.DrawAllForms();
                }
            }
            else if (type_ == TYPE_CRUISE_PLAN)
            {
                // Select lists the countries in the cruise plan, leaving out -1 slots, and opens
                // them in a country view.
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    planList = new java.util.Vector();
                    for (planIndex = 0; planIndex < apdat_.cruisePlan_.Length; planIndex++)
                    {
                        if (apdat_.cruisePlan_[planIndex] != -1)
                        {
                            planList.AddElement(new java.lang.JInteger(apdat_.cruisePlan_[planIndex]));
                        }
                    }
                    countryForm = new SubForm(TYPE_COUNTRY);
                    countryForm.list1_ = apdat_.IntegerVectorToIntAry(planList);
                    return Push(countryForm);
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            else if (type_ == TYPE_CRUISE_PLAN_CHANGE)
            {
                // dialog_ is either the yes/no confirmation (TYPE_DIALOG) or a country selection.
                // A yes sets save_.ints[48] to cruisePlan_.Length × 2 - 1, which is 7 for four
                // slots, runs event 221 and closes.
                if (dialog_ != null)
                {
                    if (dialog_.type_ == TYPE_DIALOG)
                    {
                        if (dialog_.result_ == 0)
                        {
                            apdat_.save_.ints[48] = apdat_.cruisePlan_.Length * 2 - 1;
                            apdat_.ExecEvent(221, null, null);
                            return Pop();
                        }
                    }
                    else
                    {
                        // From the selection, -99 means it was left without a choice. Otherwise
                        // the choice fills the selected slot. If that country was already in
                        // another slot, that slot takes the old value, so the two trade places:
                        // plan [2, 5, -1] with slot 0 set to 5 becomes [5, 2, -1]. Choosing -1
                        // clears the slot and triggers no trade.
                        if (dialog_.result_ != -99)
                        {
                            chosenCountry = dialog_.result_;
                            oldCountry = apdat_.cruisePlan_[select_];
                            apdat_.cruisePlan_[select_] = chosenCountry;
                            if (chosenCountry != -1)
                            {
                                for (otherIndex = 0; otherIndex < apdat_.cruisePlan_.Length; otherIndex++)
                                {
                                    if (otherIndex != select_ && apdat_.cruisePlan_[otherIndex] == chosenCountry)
                                    {
                                        apdat_.cruisePlan_[otherIndex] = oldCountry;
                                    }
                                }
                            }
                        }
                    }
                    // The child is dropped whatever it returned, including a no from the
                    // confirmation, so the plan stays open for editing.
                    dialog_ = null;
                }
                // Left and right move between plan slots with wrap. Slot 0 is the starting point
                // and the later slots are destinations.
                if (canvas_.CheckKeyRepeat(Control.KEY_RIGHT))
                {
                    select_ = (select_ + 1) % apdat_.cruisePlan_.Length;
                }
                if (canvas_.CheckKeyRepeat(Control.KEY_LEFT))
                {
                    select_ = (select_ - 1 + apdat_.cruisePlan_.Length) % apdat_.cruisePlan_.Length;
                }
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    // Select first runs the starting-point or destination explanation event, but
                    // only the first time, and then builds the country choices.
                    if (select_ == 0)
                    {
                        if (!apdat_.CheckAlreadyEvent(EVENT_EXPL_CRUISEPLAN_FROM))
                        {
                            apdat_.ExecEvent(EVENT_EXPL_CRUISEPLAN_FROM, null, null);
                        }
                    }
                    else
                    {
                        if (!apdat_.CheckAlreadyEvent(EVENT_EXPL_CRUISEPLAN_TO))
                        {
                            apdat_.ExecEvent(EVENT_EXPL_CRUISEPLAN_TO, null, null);
                        }
                    }
                    dialog_ = new SubForm(TYPE_CRUISE_COUNTRY_SELECT);
                    countryList = new java.util.Vector();
                    // A slot that already holds a country gets -1 as its first choice, which lets
                    // the player clear it. Only countries in state_ 2 are listed, and the cursor
                    // starts on the slot's current country when that country is among them.
                    if (apdat_.cruisePlan_[select_] != -1)
                    {
                        countryList.AddElement(new java.lang.JInteger(-1));
                    }
                    for (countryIndex = 0; countryIndex < apdat_.countryData_.Length; countryIndex++)
                    {
                        if (apdat_.countryData_[countryIndex].state_ == 2)
                        {
                            if (apdat_.cruisePlan_[select_] == countryIndex)
                            {
                                dialog_.select_ = countryList.Size();
                            }
                            countryList.AddElement(new java.lang.JInteger(countryIndex));
                        }
                    }
                    dialog_.list1_ = apdat_.IntegerVectorToIntAry(countryList);
                    // value1_ tells the selection which plan slot it is filling.
                    dialog_.value1_ = select_;
                    return Push(dialog_);
                }
                else if (apdat_.IsPushSoftLabel(9))
                {
                    // Soft label 9 asks for confirmation only if slot 0 is set and at least one
                    // later slot holds a country; otherwise it shows the matching message.
                    if (apdat_.cruisePlan_[0] == -1)
                    {
                        return Push(MakeDialog("还没设定开始地点"));
                    }
                    else
                    {
                        noDestination = true;
                        for (destIndex = 1; destIndex < apdat_.cruisePlan_.Length; destIndex++)
                        {
                            if (apdat_.cruisePlan_[destIndex] != -1)
                            {
                                noDestination = false;
                            }
                        }
                        if (noDestination)
                        {
                            return Push(MakeDialog("最少要选择一个观光地"));
                        }
                        else
                        {
                            dialog_ = MakeDialog("这个游轮计划\n您觉得满意吗？", BUTTONSTR_HAI_IIE);
                            return Push(dialog_);
                        }
                    }
                }
                else if (apdat_.IsPushSoftLabel(13))
                {
                    // Soft label 13 clears the selected slot. Soft label 20 replays the
                    // explanation event for it even if that event has run before.
                    apdat_.cruisePlan_[select_] = -1;
                }
                else if (apdat_.IsPushSoftLabel(20))
                {
                    if (select_ == 0)
                    {
                        apdat_.ExecEvent(EVENT_EXPL_CRUISEPLAN_FROM, null, null);
                    }
                    else
                    {
                        apdat_.ExecEvent(EVENT_EXPL_CRUISEPLAN_TO, null, null);
                    }
                }
            }
            else if (type_ == TYPE_COUNTRY || type_ == TYPE_OPEN_COUNTRY_SELECT || type_ == TYPE_START_COUNTRY_SELECT)
            {
                // page_ indexes list1_ of country indexes and wraps both ways. This one branch
                // serves the country view, opening a country and choosing the starting country.
                if (canvas_.CheckKeyRepeat(Control.KEY_RIGHT))
                {
                    page_ = (page_ + 1) % list1_.Length;
                }
                if (canvas_.CheckKeyRepeat(Control.KEY_LEFT))
                {
                    page_ = (page_ - 1 + list1_.Length) % list1_.Length;
                }
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    country = apdat_.countryData_[list1_[page_]];
                    // Opening a country sets its state to 2 and passes its index to a diplomatic
                    // relations form through arg1_. Then this selection's Pop result is returned.
                    if (type_ == TYPE_OPEN_COUNTRY_SELECT)
                    {
                        relationsForm = new SubForm(TYPE_DIPLOMATIC_RELATIONS);
                        apdat_.countryData_[list1_[page_]].ChangeState(2);
                        relationsForm.arg1_ = list1_[page_];
                        Push(relationsForm);
                        return Pop();
                    }
                    else if (type_ == TYPE_START_COUNTRY_SELECT)
                    {
                        // Choosing the starting country stores its index in result_ and creates
                        // save_ from the defaults if none exists. It then finds the first
                        // character that passes Check(512) and whose hometown_ is this country;
                        // that index, or -1, goes into save_.ints[8].
                        result_ = list1_[page_];
                        if (apdat_.save_ == null)
                        {
                            apdat_.save_ = new bririlin.unity.util.Property(AppData.defSaveP_, AppData.defSaveI_, AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
                        }
                        guideChara = -1;
                        for (charaIndex = 0; charaIndex < apdat_.characters_.Length; charaIndex++)
                        {
                            if (apdat_.characters_[charaIndex].Check(512) && apdat_.characters_[charaIndex].hometown_ == country.id_)
                            {
                                guideChara = charaIndex;
                                break;
                            }
                        }
                        apdat_.save_.ints[8] = guideChara;
                        // Event 197 gets the country name and the guide's name, tab-separated.
                        // With no guide the second part is empty.
                        apdat_.ExecEvent(197, apdat_.countryData_[result_].name_ + "\t" + (guideChara != -1 ? apdat_.characters_[guideChara].name_ : string.Empty), null);
                        return Pop();
                    }
                    // In a plain country view, people whose state_ is 0 are left out. A people
                    // form opens only when someone remains, so select on a country with no one
                    // listed does nothing.
                    peopleList = new java.util.Vector();
                    for (personIndex = 0; personIndex < country.people_.Length; personIndex++)
                    {
                        person = apdat_.characters_[country.people_[personIndex]];
                        if (person.state_ == 0)
                        {
                            continue;
                        }
                        peopleList.AddElement(new java.lang.JInteger(country.people_[personIndex]));
                    }
                    if (peopleList.Size() > 0)
                    {
                        peopleForm = new SubForm(TYPE_PEOPLE);
                        peopleForm.list1_ = apdat_.IntegerVectorToIntAry(peopleList);
                        return Push(peopleForm);
                    }
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    // value3_ records the country on show when the view closes. The cruise country
                    // selection reads it from its dialog_ to move its cursor to that country.
                    value3_ = list1_[page_];
                    return Pop();
                }
            }
            else if (type_ == TYPE_COUNTRY_LIST || type_ == TYPE_INDUSTRY_SELECT || type_ == TYPE_CRUISE_COUNTRY_SELECT)
            {
                // Only two kinds of child matter here: for industry selection a yes (result_ 0)
                // pays and starts the investment, and for cruise selection the country view's
                // value3_ moves the cursor. Any other child is just dropped.
                if (dialog_ != null)
                {
                    if (type_ == TYPE_INDUSTRY_SELECT && dialog_.result_ == 0)
                    {
                        dialog_ = null;
                        industryCountry = apdat_.countryData_[list1_[select_]];
                        industryCost = 0;
                        // invest_.id_ 0 uses the finance industry cost and stores the country's
                        // id_ in save_.ints[59]; any other id uses the resort cost and
                        // save_.ints[60]. The payment is reported under category (1, 4), the
                        // country's industryCount_ rises by one, and the investment starts.
                        if (invest_.id_ == 0)
                        {
                            industryCost = industryCountry.GetFinanceIndustryCost();
                        }
                        else
                        {
                            industryCost = industryCountry.GetResortIndustryCost();
                        }
                        apdat_.SubMoney(industryCost);
                        apdat_.AddReport(1, 4, industryCost);
                        if (invest_.id_ == 0)
                        {
                            apdat_.save_.ints[59] = industryCountry.id_;
                        }
                        else
                        {
                            apdat_.save_.ints[60] = industryCountry.id_;
                        }
                        industryCountry.industryCount_++;
                        apdat_.StartInvest(invest_);
                        return Pop();
                    }
                    else if (type_ == TYPE_CRUISE_COUNTRY_SELECT)
                    {
                        // The cursor moves to the country last shown in the view. If that country
                        // is not in list1_, select_ keeps its value. The scroll is then updated
                        // for the new position.
                        shownCountry = dialog_.value3_;
                        for (listIndex = 0; listIndex < list1_.Length; listIndex++)
                        {
                            if (shownCountry == list1_[listIndex])
                            {
                                select_ = listIndex;
                                break;
                            }
                        }
                        ScrollUpdate(list1_.Length, 6);
                    }
                    dialog_ = null;
                }
                ScrollControl(list1_.Length, 6);
                // Industry selection pages through three pages and the other two forms through
                // two. For example, left from page 0 of 3 gives (0 - 1 + 3) % 3 = 2.
                pageCount = 2;
                if (type_ == TYPE_INDUSTRY_SELECT)
                {
                    pageCount = 3;
                }
                if (type_ == TYPE_CRUISE_COUNTRY_SELECT)
                {
                    pageCount = 2;
                }
                if (canvas_.CheckKeyRepeat(Control.KEY_LEFT))
                {
                    page_ = (page_ - 1 + pageCount) % pageCount;
                }
                if (canvas_.CheckKeyRepeat(Control.KEY_RIGHT))
                {
                    page_ = (page_ + 1 + pageCount) % pageCount;
                }
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    // In the country list, select opens the country view at the selected entry.
                    // The view is given this same list1_ array.
                    if (type_ == TYPE_COUNTRY_LIST)
                    {
                        countryPageForm = new SubForm(TYPE_COUNTRY);
                        countryPageForm.list1_ = list1_;
                        countryPageForm.page_ = select_;
                        Push(countryPageForm);
                        return Pop();
                    }
                    else if (type_ == TYPE_INDUSTRY_SELECT)
                    {
                        targetCountry = apdat_.countryData_[list1_[select_]];
                        targetCost = 0;
                        confirmText = null;
                        if (invest_.id_ == 0)
                        {
                            targetCost = targetCountry.GetFinanceIndustryCost();
                            confirmText = LT("向<0>的产业\n<1>进行投资", targetCountry.name_ + "\t" + YEN(targetCost));
                        }
                        else
                        {
                            targetCost = targetCountry.GetResortIndustryCost();
                            confirmText = LT("向<0>的观光\n<1>进行投资", targetCountry.name_ + "\t" + YEN(targetCost));
                        }
                        // The money check applies only to a positive cost. A cost of 0 or below
                        // goes straight to the confirmation.
                        if (0 < targetCost && targetCost > apdat_.save_.lngs[0])
                        {
                            return Push(MakeDialog("金钱不足"));
                        }
                        else
                        {
                            dialog_ = MakeDialog(confirmText, BUTTONSTR_HAI_IIE);
                            return Push(dialog_);
                        }
                    }
                    else if (type_ == TYPE_CRUISE_COUNTRY_SELECT)
                    {
                        // The cruise selection returns the chosen list1_ entry in result_: a
                        // country index, or -1 to clear the slot.
                        result_ = list1_[select_];
                        return Pop();
                    }
                }
                else
                {
                    if (apdat_.IsPushSoftLabel(3))
                    {
                        // Leaving a cruise selection sets result_ to -99, so the plan screen makes
                        // no change.
                        if (type_ == TYPE_CRUISE_COUNTRY_SELECT)
                        {
                            result_ = -99;
                        }
                        return Pop();
                    }
                    else if (apdat_.IsPushSoftLabel(6))
                    {
                        // Soft label 6 opens a view of every state_ 2 country. It starts on the
                        // country under the cursor when that country is among them; otherwise it
                        // starts at page 0.
                        dialog_ = new SubForm(TYPE_COUNTRY);
                        openCountries = new java.util.Vector();
                        for (openIndex = 0; openIndex < apdat_.countryData_.Length; openIndex++)
                        {
                            openCountry = apdat_.countryData_[openIndex];
                            if (openCountry.state_ == 2)
                            {
                                if (list1_[select_] == openIndex)
                                {
                                    dialog_.page_ = openCountries.Size();
                                }
                                openCountries.AddElement(new java.lang.JInteger(openIndex));
                            }
                        }
                        dialog_.list1_ = apdat_.IntegerVectorToIntAry(openCountries);
                        return Push(dialog_);
                    }
                }
            }
            else if (type_ == TYPE_PEOPLE)
            {
                // The scroll is clamped to 0 through list1_.Length - 4, so four people stay in
                // view.
                if (canvas_.CheckKeyRepeat(Control.KEY_UP))
                {
                    scrollValue_ = AppData.Clamp(scrollValue_ - 1, 0, list1_.Length - 4);
                }
                else if (canvas_.CheckKeyRepeat(Control.KEY_DOWN))
                {
                    scrollValue_ = AppData.Clamp(scrollValue_ + 1, 0, list1_.Length - 4);
                }
                if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            else if (type_ == TYPE_INDUSTRY_RESULT)
            {
                // value2_ is the phase. Phase 0 runs until frame_ passes 42. Phase 1 plays sound
                // 10 at frame 23 when value1_ is positive and sound 11 otherwise, then ends at 25.
                // Phase 2 waits for select, from frame 13 when value1_ is 0 and from frame 61
                // otherwise.
                done = false;
                frame_++;
                if (value2_ == 0 && frame_ > 42)
                {
                    value2_ = 1;
                    frame_ = 0;
                }
                else if (value2_ == 1 && frame_ == 23)
                {
                    if (value1_ > 0)
                    {
                        apdat_.PlaySe(10);
                    }
                    else
                    {
                        apdat_.PlaySe(11);
                    }
                }
                else if (value2_ == 1 && frame_ >= 25)
                {
                    value2_ = 2;
                    frame_ = 0;
                }
                else if (value2_ == 2)
                {
                    if (value1_ == 0 && frame_ >= 13 && canvas_.CheckKeyPulse(Control.KEY_SELECT))
                    {
                        done = true;
                    }
                    if (value1_ != 0 && frame_ >= 61 && canvas_.CheckKeyPulse(Control.KEY_SELECT))
                    {
                        done = true;
                    }
                }
                // The gain in value1_ is applied only on closing: to finance_ of the industry
                // country for investment id 0, and to resort_ for any other id.
                if (done)
                {
                    resultCountry = apdat_.GetIndustryCountry(invest_);
                    if (invest_.id_ == 0)
                    {
                        resultCountry.finance_ += value1_;
                    }
                    else
                    {
                        resultCountry.resort_ += value1_;
                    }
                    return Pop();
                }
            }
            else if (type_ == TYPE_EXCURSION_RESULT)
            {
                // list1_ holds one position per guest, in the same order as ary1_. While no event
                // is showing (list2_ is null), each position falls by 2 per tick.
                basePos = 178;
                frame_++;
                if (list2_ == null)
                {
                    for (guestIndex = 0; guestIndex < list1_.Length; guestIndex++)
                    {
                        prevPos = list1_[guestIndex];
                        list1_[guestIndex] -= 2;
                        // The charge line is 178 / 2 + 20 = 109. A guest is charged on the tick
                        // its position goes from above 109 to 109 or below, so each guest pays
                        // once: 110 to 108 crosses the line, 108 to 106 does not.
                        chargeLine = basePos / 2 + 20;
                        if (list1_[guestIndex] <= chargeLine && chargeLine < prevPos)
                        {
                            payingGuest = (Human)ary1_.ElementAt(guestIndex);
                            // The charge comes from the guest's excursion params against chip
                            // model 143 and is never below that model's initial charge. It is
                            // recorded on the first model 143 building on map 0 if one exists,
                            // taken from the guest's money with a floor of 0, and added to the
                            // running total in value1_.
                            charge = payingGuest.GetVisitCharge(apdat_.chipModels_[143], payingGuest.excursionParam_[1], payingGuest.excursionParam_[2]);
                            charge = AppData.ClampMin(charge, apdat_.chipModels_[143].GetInitialCharge());
                            if (apdat_.maps_[0].modelTable_[143].Size() > 0)
                            {
                                excursionBuilding = (Building)apdat_.maps_[0].modelTable_[143].FirstElement();
                                excursionBuilding.AddVisitorRecord(payingGuest, charge, -1);
                            }
                            payingGuest.money_ = AppData.ClampMin(payingGuest.money_ - charge, 0);
                            // A popup is queued in ary2_ with 10 added to the charge line in
                            // element 5, -25 in element 6 and the charge in element 8. Element 7
                            // starts at 0 and serves as its age counter.
                            ary2_.AddElement(new int[] { 0, 0, 0, 0, 0, chargeLine + 10, -25, 0, charge });
                            value1_ += charge;
                            // A guest whose excursion result has no event (entry 1 is -1) loses
                            // the result here, so the event line below skips that guest.
                            if (payingGuest.excursionResult_[1] == -1)
                            {
                                payingGuest.excursionResult_ = null;
                            }
                        }
                        // The event line is 178 / 2 + 15 = 104, which a guest crosses after the
                        // charge line. A guest with a pending event pauses all movement by setting
                        // list2_ to {guest index, 0}.
                        int eventLine = basePos / 2 + 15;
                        if (list1_[guestIndex] <= eventLine && eventLine < prevPos)
                        {
                            eventGuest = (Human)ary1_.ElementAt(guestIndex);
                            if (eventGuest.excursionResult_ != null && eventGuest.excursionResult_[1] != -1)
                            {
                                list2_ = new int[] { guestIndex, 0 };
                            }
                        }
                    }
                }
                else
                {
                    // While paused, list2_[1] counts ticks, and sound 13 plays when it reads 19.
                    // From tick 30 a select press applies the event; with no press it is applied
                    // at tick 1200.
                    if (list2_[1] == 19)
                    {
                        apdat_.PlaySe(13);
                    }
                    list2_[1]++;
                    if (list2_[1] >= 30 && canvas_.CheckKeyPulse(Control.KEY_SELECT) || list2_[1] >= 1200)
                    {
                        resultGuest = (Human)ary1_.ElementAt(list2_[0]);
                        guestChara = resultGuest.GetCharacter();
                        // The event's type_ is tallied in list3_ and the event kept in ary3_, and
                        // the guest's character id goes into save_.ints[8]. The script then runs
                        // with save_.strs[0], the name of the country at save_.ints[42] and the
                        // character name. Clearing list2_ lets movement resume.
                        eventData = apdat_.excursionEventData_[resultGuest.excursionResult_[1]];
                        list3_[eventData.type_]++;
                        ary3_.AddElement(eventData);
                        apdat_.save_.ints[8] = guestChara.id_;
                        apdat_.ExecuteScript(eventData.execsScript_, false, apdat_.save_.strs[0] + "\t" + apdat_.countryData_[apdat_.save_.ints[42]].name_ + "\t" + guestChara.name_);
                        resultGuest.excursionResult_ = null;
                        list2_ = null;
                    }
                }
                // Once the last guest reaches 178 / 2 - 40 = 49, value2_ becomes 1 to mark the end
                // and any remaining popups are cleared.
                endLine = basePos / 2 - 40;
                if (list1_[list1_.Length - 1] <= endLine)
                {
                    value2_ = 1;
                    ary2_.RemoveAllElements();
                }
                // Each popup ages by one per tick and is removed once it reaches 18. The loop runs
                // backwards so a removal does not skip the next entry.
                for (popupIndex = ary2_.Size() - 1; popupIndex >= 0; popupIndex--)
                {
                    popup = (int[])ary2_.ElementAt(popupIndex);
                    if ((popup[7] += 1) >= 18)
                    {
                        ary2_.RemoveElementAt(popupIndex);
                    }
                }
                // Finishing clears each guest's excursion data and runs event 126 for a type 1
                // guest left with no money, unless that event has already run. The total is then
                // paid in and the departure signal sent.
                if (value2_ == 1 && canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    for (humanIndex = 0; humanIndex < ary1_.Size(); humanIndex++)
                    {
                        human = (Human)ary1_.ElementAt(humanIndex);
                        human.excursionResult_ = null;
                        human.excursionParam_ = null;
                        if (human.type_ == 1 && human.money_ == 0 && !apdat_.CheckAlreadyEvent(126))
                        {
                            apdat_.ExecEvent(126, apdat_.save_.strs[0] + "\t" + human.GetCharacter().name_, null);
                        }
                    }
                    apdat_.AddMoney(value1_);
                    apdat_.DepartureSignal();
                    // Across all maps, skipping null ones, each humans_[1] person whose character
                    // passes Check(256), who has lodged at least one day on a type 1 map, while
                    // examSection_ is 3, gets event 194. For each one save_.ints[72] is set to
                    // save_.ints[1] + 1 and the person leaves.
                    for (mapIndex = 0; mapIndex < apdat_.maps_.Length; mapIndex++)
                    {
                        map = apdat_.maps_[mapIndex];
                        if (map == null)
                        {
                            continue;
                        }
                        for (npcIndex = 0; npcIndex < map.humans_[1].Size(); npcIndex++)
                        {
                            npc = (Human)map.humans_[1].ElementAt(npcIndex);
                            npcChara = npc.GetCharacter();
                            if (npcChara.Check(256) && apdat_.examSection_ == 3 && npc.lodgingDays_ >= 1 && map.type_ == 1)
                            {
                                apdat_.save_.ints[8] = npcChara.id_;
                                apdat_.ExecEvent(194, null, null);
                                apdat_.save_.ints[72] = apdat_.save_.ints[1] + 1;
                                npc.ReturnExit();
                            }
                        }
                    }
                    // The tour completion event runs once, when the country's excursionGauge_ has
                    // reached excursionGaugeMax_.
                    tourCountry = apdat_.countryData_[apdat_.save_.ints[42]];
                    if (!apdat_.CheckAlreadyEvent(EVENT_COMPLETE_TOUR) && tourCountry.excursionGauge_ >= tourCountry.excursionGaugeMax_)
                    {
                        apdat_.ExecEvent(EVENT_COMPLETE_TOUR, tourCountry.name_, null);
                    }
                    // Events 224 and 225 or 226 run only the first time. The text gives the total,
                    // the country and the gauge percentage in integer division, so 30 of 120 shows
                    // 25. When any event occurred, it also names the first one's reward: an
                    // investment plan name for type 1 and an item name otherwise.
                    if (!apdat_.CheckAlreadyEvent(224))
                    {
                        apdat_.ExecEvent(224, YEN(value1_), null);
                        if (ary3_.Size() > 0)
                        {
                            firstEvent = (ExcursionEventData)ary3_.FirstElement();
                            if (firstEvent.type_ == 1)
                            {
                                apdat_.ExecEvent(225, YEN(value1_) + "\t" + tourCountry.name_ + "\t" + tourCountry.excursionGauge_ * 100 / tourCountry.excursionGaugeMax_ + "\t" + LT("投资项目书") + "\t" + apdat_.investData_[firstEvent.item_].name_, null);
                            }
                            else
                            {
                                apdat_.ExecEvent(225, YEN(value1_) + "\t" + tourCountry.name_ + "\t" + tourCountry.excursionGauge_ * 100 / tourCountry.excursionGaugeMax_ + "\t" + LT("道具") + "\t" + apdat_.itemData_[firstEvent.item_].name_, null);
                            }
                        }
                        else
                        {
                            apdat_.ExecEvent(226, YEN(value1_) + "\t" + tourCountry.name_ + "\t" + tourCountry.excursionGauge_ * 100 / tourCountry.excursionGaugeMax_, null);
                        }
                    }
                    if (!apdat_.CheckAlreadyEvent(227))
                    {
                        apdat_.ExecEvent(227, null, null);
                    }
                    return Pop();
                }
            }
            else if (type_ == TYPE_SAVE_OR_PHOTO)
            {
                // Two choices with wrap: 0 saves and 1 takes a screenshot.
                if (canvas_.CheckKeyRepeat(Control.KEY_LEFT))
                {
                    select_ = (select_ - 1 + 2) % 2;
                }
                if (canvas_.CheckKeyRepeat(Control.KEY_RIGHT))
                {
                    select_ = (select_ + 1) % 2;
                }
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    // Choice 0 pushes a save form and returns this form's Pop result. Soft label 7
                    // does the same from anywhere in the menu.
                    if (select_ == 0)
                    {
                        Push(new SubForm(TYPE_SAVE));
                        return Pop();
                    }
                    else
                    {
                        // The game form is drawn into an offscreen RGB565 image the size of the
                        // game view, with sceneMode_ set to true for the draw and then set back to
                        // its previous value.
                        shot = null;
                        graphics = null;
                        try
                        {
                            gameForm = apdat_.frmGame_;
                            prevSceneMode = gameForm.sceneMode_;
                            shot = bririlin.unity.ui.Image.CreateImage(view_.GetGameWidth(), view_.GetGameHeight(), Image.FORMAT_RGB565, Image.FILTER_ALL);
                            graphics = shot.GetGraphics();
                            gameForm.sceneMode_ = true;
                            gameForm.Draw(graphics);
                            gameForm.sceneMode_ = prevSceneMode;
                            // On success each resource is disposed and its local set to null, so
                            // the finally block disposes only what a failed step left open.
                            graphics.Dispose(false);
                            graphics = null;
                            texture = shot.GetImage();
                            shot.Dispose();
                            shot = null;
                            // Success pushes a message and falls through to return true, so the
                            // menu stays open. Failure shows an error, logs the exception and
                            // closes.
                            Push("画面已经被保存下来了。");
                        }
                        catch (Exception ex)
                        {
                            Push(MakeDialog("截图失败了"));
                            Log.Info(ex);
                            return Pop();
                        }
                        finally
                        {
                            if (graphics != null)
                            {
                                graphics.Dispose(false);
                            }
                            graphics = null;
                            if (shot != null)
                            {
                                shot.Dispose();
                            }
                            shot = null;
                        }
                    }
                }
                else
                {
                    if (apdat_.IsPushSoftLabel(3))
                    {
                        return Pop();
                    }
                    else if (apdat_.IsPushSoftLabel(7))
                    {
                        Push(new SubForm(TYPE_SAVE));
                        return Pop();
                    }
                }
            }
            else if (type_ == TYPE_GUIDEBOOK)
            {
                // Page 0 counts the exam scores up one section at a time. select_ is the section
                // (0 to 3), list1_ the score shown, and list2_ its state: a negative value counts
                // up as a delay, 0 adds 38 per tick up to examScore_, and a positive value counts
                // to 10 before moving on.
                if (page_ == 0)
                {
                    if (4 <= select_)
                    {
                        if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                        {
                            page_++;
                            frame_ = 0;
                            frame2_ = 0;
                        }
                    }
                    else if (list2_[select_] < 0)
                    {
                        list2_[select_]++;
                    }
                    else if (list2_[select_] == 0)
                    {
                        step = 38;
                        // A score of 100 shows 38, then 76, then 100 after the clamp, and reaching
                        // it sets the state to 1.
                        list1_[select_] = AppData.ClampMax(list1_[select_] + step, apdat_.examScore_[select_]);
                        if (list1_[select_] == apdat_.examScore_[select_])
                        {
                            list2_[select_] = 1;
                        }
                    }
                    else if (list2_[select_] > 0)
                    {
                        list2_[select_]++;
                        if (list2_[select_] >= 10)
                        {
                            select_++;
                            frame_ = 0;
                            // A next section whose examMaxScore_ is 0 is skipped. Only one section
                            // is skipped per step.
                            if (select_ < 4 && apdat_.examMaxScore_[select_] == 0)
                            {
                                select_++;
                            }
                        }
                    }
                    // Select fills in every score and marks each one finished. select_ becomes
                    // list1_.Length, which is at least 4, so the next press moves on to page 1.
                    if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                    {
                        for (scoreIndex = 0; scoreIndex < apdat_.examScore_.Length; scoreIndex++)
                        {
                            list1_[scoreIndex] = apdat_.examScore_[scoreIndex];
                            list2_[scoreIndex] = 10;
                            select_ = list1_.Length;
                            frame_ = 0;
                        }
                    }
                }
                else if (page_ == 1)
                {
                    // Page 1 animates the total in list1_'s last slot, with its state in list2_'s
                    // last slot: a negative value is a delay, 0 eases from 0 to value1_, 1 holds
                    // for 10 ticks, and 2 waits for select to open page 2.
                    totalIndex = list1_.Length - 1;
                    if (list2_[totalIndex] < 0)
                    {
                        list2_[totalIndex]++;
                        if (list2_[totalIndex] == 0)
                        {
                            frame_ = 0;
                            frame3_ = 0;
                        }
                    }
                    else if (list2_[totalIndex] == 0)
                    {
                        // Smaller totals ease faster: under 100 take 5 frames, under 500 take 20,
                        // under 1000 take 40, and the rest 60. Once the frames are used up or the
                        // value is reached, four more ticks pass before the total is fixed.
                        easeFrames = 60;
                        if (value1_ < 100)
                        {
                            easeFrames = 5;
                        }
                        else if (value1_ < 500)
                        {
                            easeFrames = 20;
                        }
                        else if (value1_ < 1000)
                        {
                            easeFrames = 40;
                        }
                        list1_[totalIndex] = Graph.Easing(0, value1_, easeFrames, frame_, 60);
                        if (frame_ >= easeFrames || list1_[totalIndex] == value1_)
                        {
                            frame3_++;
                            if (frame3_ > 3)
                            {
                                list1_[totalIndex] = value1_;
                                list2_[totalIndex] = 1;
                                frame_ = 0;
                                frame3_ = 0;
                            }
                        }
                        else
                        {
                            frame_++;
                        }
                    }
                    else if (list2_[totalIndex] == 1)
                    {
                        frame_++;
                        if (frame_ > 10)
                        {
                            list2_[totalIndex] = 2;
                        }
                    }
                    else if (list2_[totalIndex] == 2)
                    {
                        frame_++;
                        if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                        {
                            page_++;
                        }
                    }
                    // Since the states on this page stay below 10, select in any state jumps to
                    // the final total and state 2. A press in state 2 also moves on to the next
                    // page in the same tick.
                    if (list2_[totalIndex] < 10 && canvas_.CheckKeyPulse(Control.KEY_SELECT))
                    {
                        list1_[totalIndex] = value1_;
                        list2_[totalIndex] = 2;
                    }
                }
                else
                {
                    // Later pages step list3_[0] through list3_[1] entries with wrap. A select
                    // press advances, and passing the last entry applies the exam result.
                    rankDone = false;
                    if (canvas_.CheckKeyRepeat(Control.KEY_LEFT))
                    {
                        list3_[0] = (list3_[0] - 1 + list3_[1]) % list3_[1];
                    }
                    if (canvas_.CheckKeyRepeat(Control.KEY_RIGHT))
                    {
                        list3_[0] = (list3_[0] + 1 + list3_[1]) % list3_[1];
                    }
                    if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                    {
                        list3_[0]++;
                        if (list3_[0] >= list3_[1])
                        {
                            rankDone = true;
                        }
                    }
                    if (rankDone)
                    {
                        // The prize is the prize bonus plus the table value for rank value3_.
                        // Event 116 receives it both as text and as a one-element array.
                        prize = apdat_.GetPrizeBonus() + AppData.EXAM_RANK_PRIZE[value3_];
                        apdat_.ExecEvent(116, YEN(prize), new int[] { prize });
                        prevRank = apdat_.greatestExamRank_[apdat_.examSection_];
                        newRank = value3_;
                        // Rank rewards apply only when value3_ is higher than the best rank so far
                        // in this exam section.
                        if (prevRank < newRank)
                        {
                            prevStars = AppData.EXAM_RANK_PARAM[prevRank][0];
                            newStars = AppData.EXAM_RANK_PARAM[newRank][0];
                            hasBonus = false;
                            // Bonuses are checked from the rank after prevRank to newRank inclusive;
                            // prevRank's own bonus was granted when it was reached.
                            for (rankIndex = prevRank + 1; rankIndex <= newRank; rankIndex++)
                            {
                                if (apdat_.rankData_[apdat_.examSection_].bonus_[rankIndex].Length > 0)
                                {
                                    hasBonus = true;
                                    break;
                                }
                            }
                            // Reaching the last rank in EXAM_RANK_PARAM runs the section's final
                            // script instead of the star events.
                            if (newRank == AppData.EXAM_RANK_PARAM.Length - 1)
                            {
                                apdat_.ExecuteScript(apdat_.rankData_[apdat_.examSection_].finalScript_, true, apdat_.rankData_[apdat_.examSection_].name_);
                            }
                            else if (prevStars < newStars)
                            {
                                // A star count of 1 to 5 picks a localized label; any other count
                                // leaves it empty. The text also carries the section name and the
                                // new star total, GetTotalStar plus the stars gained, so a total
                                // of 7 going from 2 to 3 stars gives 8.
                                stars = AppData.EXAM_RANK_PARAM[newRank][0];
                                rankText = string.Empty;
                                if (stars == 1)
                                {
                                    rankText = "一颗星";
                                }
                                else if (stars == 2)
                                {
                                    rankText = "两颗星";
                                }
                                else if (stars == 3)
                                {
                                    rankText = "三颗星";
                                }
                                else if (stars == 4)
                                {
                                    rankText = "四颗星";
                                }
                                else if (stars == 5)
                                {
                                    rankText = "五颗星";
                                }
                                rankText = apdat_.rankData_[apdat_.examSection_].name_ + "\t" + LT(rankText) + "\t" + (apdat_.GetTotalStar() + newStars - prevStars);
                                apdat_.ExecEvent(210, rankText, null);
                                if (hasBonus)
                                {
                                    apdat_.ExecEvent(211, rankText, null);
                                }
                            }
                            // Each bonus of every rank after prevRank up to newRank is queued as a
                            // popup script {6, item, count} with a localized message.
                            apdat_.save_.ints[72] = -1;
                            for (bonusRank = prevRank + 1; bonusRank <= newRank; bonusRank++)
                            {
                                for (bonusItemIndex = 0; bonusItemIndex < apdat_.rankData_[apdat_.examSection_].bonus_[bonusRank].Length; bonusItemIndex++)
                                {
                                    bonus = apdat_.rankData_[apdat_.examSection_].bonus_[bonusRank][bonusItemIndex];
                                    apdat_.AddPopupScriptBuffer(new int[] { 6, bonus[0], bonus[1] }, 0, LT("副赏『<co=000080><0></co>』<1>个获得", apdat_.itemData_[bonus[0]].name_ + "\t" + bonus[1]));
                                }
                            }
                            // The best rank and best score only ever rise. Both checks sit inside
                            // the rank-up case, so the best score changes only when the rank also
                            // went up.
                            if (apdat_.greatestExamRank_[apdat_.examSection_] < value3_)
                            {
                                apdat_.greatestExamRank_[apdat_.examSection_] = value3_;
                            }
                            if (apdat_.greatestExamScore_[apdat_.examSection_] < value1_)
                            {
                                apdat_.greatestExamScore_[apdat_.examSection_] = value1_;
                            }
                        }
                        // Every finished exam adds to sectionCount_ and copies examScore_ into the
                        // section's latest scores, whether or not the rank rose.
                        apdat_.sectionCount_[apdat_.examSection_]++;
                        for (examIndex = 0; examIndex < apdat_.sectionLatestExam_[apdat_.examSection_].Length; examIndex++)
                        {
                            apdat_.sectionLatestExam_[apdat_.examSection_][examIndex] = apdat_.examScore_[examIndex];
                        }
                        return Pop();
                    }
                }
            }
            else if (type_ == TYPE_DISPATCH_SELECT)
            {
                // list1_ holds character indexes, and left and right wrap through them. Select
                // runs the dispatch judgement and event 201 with the character's name.
                if (canvas_.CheckKeyRepeat(Control.KEY_LEFT))
                {
                    select_ = (select_ - 1 + list1_.Length) % list1_.Length;
                }
                if (canvas_.CheckKeyRepeat(Control.KEY_RIGHT))
                {
                    select_ = (select_ + 1) % list1_.Length;
                }
                if (canvas_.CheckKeyPulse(Control.KEY_SELECT))
                {
                    apdat_.DispatchJudgement(apdat_.characters_[list1_[select_]]);
                    apdat_.ExecEvent(201, apdat_.characters_[list1_[select_]].name_, null);
                    return Pop();
                }
                else if (apdat_.IsPushSoftLabel(15))
                {
                    // Character indexes from CHARA_JUDGEMENTS onward map onto rankData_ in order,
                    // so character CHARA_JUDGEMENTS + 2 shows the hint script of rankData_[2].
                    judgementIndex = list1_[select_] - AppData.CHARA_JUDGEMENTS;
                    apdat_.ExecuteScript(apdat_.rankData_[judgementIndex].hintScript_, false);
                }
            }
            else if (type_ == TYPE_THEATER_DICTIONARY)
            {
                // page_ wraps through list1_, which holds the theater entries on show.
                if (canvas_.CheckKeyRepeat(Control.KEY_LEFT))
                {
                    page_ = (page_ - 1 + list1_.Length) % list1_.Length;
                }
                if (canvas_.CheckKeyRepeat(Control.KEY_RIGHT))
                {
                    page_ = (page_ + 1) % list1_.Length;
                }
                if (apdat_.IsPushSoftLabel(3))
                {
                    // On leaving, each entry marked positive in list2_ whose sysSave_.bins[7]
                    // value is 1 becomes 2. Entries with any other value are left as they are.
                    for (theaterIndex = 0; theaterIndex < list2_.Length; theaterIndex++)
                    {
                        if (list2_[theaterIndex] > 0 && apdat_.sysSave_.bins[7][theaterIndex] == 1)
                        {
                            apdat_.sysSave_.bins[7][theaterIndex] = 2;
                        }
                    }
                    return Pop();
                }
            }
            // Reached whenever no branch pushed or popped this tick, including when type_ matches
            // none of the branches, so the form keeps running.
            return true;
        }
    }
}

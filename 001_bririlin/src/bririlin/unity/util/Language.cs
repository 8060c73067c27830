/*
 * Works out the active language once and translates display strings and short button labels by
 * looking them up in string tables. Callers can install their own text table and soft-label table.
 * MakeTextTable rewrites text-table keys so colour tags compare in one form, adds variant keys,
 * and groups the rows into buckets indexed by key length. TranslateText normalises the input
 * (backslash to ¥, lowercase colour tags, tabs and newlines) and calls _translateText. That tries
 * the custom table, then a lazily built copy of the built-in table when the language is not
 * Japanese, then TranslateSoftLabel. The first call to Get fixes the language for the rest of the
 * run, including how tables built afterwards treat backslashes.
 */
using System;
using System.Collections.Generic;

using java.lang;
using java.util;
using Exception = System.Exception;
using System.Text.RegularExpressions;
using System.Text;


using bririlin.common.cfg;
using StringBuilder = System.Text.StringBuilder;

namespace bririlin.unity.util
{
    /// <summary>
    /// Every member is static, so the language and the installed tables are process-wide shared
    /// state and are not guarded against concurrent use.
    /// </summary>
    public class Language
    {
        public const int JAPANESE = 0;
        public const int ENGLISH = 1;
        /// <summary>
        /// Holds -1 until the first call to Get resolves the language, and the resolved value is
        /// kept from then on. Nothing in this class resets it, so later changes to Config.LANGUAGE
        /// or the device locale are not picked up.
        /// </summary>
        protected static int language_ = -1;

        /// <summary>
        /// Indexed by the JAPANESE and ENGLISH constants, so entry 0 belongs to JAPANESE and entry
        /// 1 to ENGLISH.
        /// </summary>
        protected static readonly string[] FOLDERS = {
            "Japanese.lproj", "English.lproj"
        };

        /// <summary>
        /// Rows of at least two strings, source label at index 0 and replacement at index 1. The
        /// array is the caller's own instance and is edited in place by SetSoftLabelTable.
        /// </summary>
        protected static string[][] softlabelTable_;
        /// <summary>
        /// Outer index is the length of the key string. Each slot holds the rows whose column 0 has
        /// exactly that length, or null when no key has that length. This lets a lookup compare
        /// only equally long keys.
        /// </summary>
        protected static string[][][] textTable_;

        /// <summary>
        /// Each row is key then English text, and the table is only consulted when the language is
        /// not Japanese. On first use _translateText rewrites its newlines to &lt;br&gt; in place
        /// before bucketing it, so keys written with \n match inputs that TranslateText has already
        /// turned into &lt;br&gt;.
        /// </summary>
        private readonly static string[][] BUILTIN_TRANSLATE_TABLE = {
			new[]{"画面变得更宽<br>甚至<co=60,100,200>横向回转</co><br>也可以做到了!", "<po=c>The display area stream now larger and can also be viewed stream <co=3366ff>landscape mode</co>!"}
,			new[]{"顺利地清除了广告！", "You've successfully removed ads from the game!"}
,			new[]{"而且还可以对应画面的旋转！！在菜单-｢系统｣-｢变更设定｣处即可切换横向回转的ON/OFF。", "You can also rotate the display if your device supports it! Toggle this on or off via \"System\" > \"Options.\""}
,			new[]{"画面改变之后带来了新的感觉<br>让我们经营得更上一层楼吧！", "Maybe the new display will offer fresh perspectives on the game! Enjoy!"}
,			new[]{"请确认通信许可和网络状态后重新启动。\n在关闭网络的情况下会有部分功能无法使用。", "Please ensure connections are enabled, check your signal, and restart the app. Some features may be inaccessible with connections disabled."}
,			new[]{"信息", "Message"}
,			new[]{"ﾒｯｾｰｼﾞ", "Message"}
,			new[]{"通信中", "Transmitting"}
,			new[]{"了解", "OK"}
,			new[]{"いらっしゃいませ", "Welcome!"}
,			new[]{"売り切れ", "Sold Out"}
,			new[]{"ﾌﾌﾌﾌ。\nどれにします", "Heh heh. Which do you want?"}
,			new[]{"通信に失敗しました", "A communication error occurred."}
,			new[]{"道具的购买", "Buy Items"}
,			new[]{"利用規約を読む(必読)", "Read Terms of Use (Required)"}
,			new[]{"規約に同意してﾏｰｹｯﾄへ移動", "Accept terms and go to iTunes Connect."}
,			new[]{"購入後ｹﾞｰﾑを再開するとｹﾞｯﾄ", "Restart after purchase to claim items."}
,			new[]{"買いに行く", "Proceed"}
,			new[]{"規約に同意して買いに行く", "Accept terms and proceed"}
,			new[]{"報告", "Alert"}
,			new[]{"アイテムが無事に\n届きました", "Your purchase is here!"}
,			new[]{"どちらに入店しますか", "Select a Shop"}
,			new[]{"パンプキン商会", "Pumpkin Products"}
,			new[]{"チケットショップ", "Ticket Shop"}
,			new[]{"おっと…<br>本部との<co=60,100,200>通信に失敗</co>してしまいました。", "Oh, dear... We <co=60,100,200>can't seem to contact</co> corporate HQ."}
,			new[]{"電波や通信の状態を確認して<br>もう一回お店に来ると…", "Come back to the shop after checking your signal and communications status."}
,			new[]{"本来のステキな商品が陳列されますよ。", "Our usual impressive selection of products should be available to you then."}
,			new[]{"というわけで…<br>またお待ちしています。", "We'll be waiting!"}
,			new[]{"ここは、世界的に見て超レアな<br>｢チケット｣を売るお店ですよ。", "Here we sell tickets--premium items not easily found anywhere else stream the world."}
,			new[]{"なかなかの金額だからよく考えて買っていってくださいね。", "They're a bit pricey, so think carefully before buying, okay?"}
,			new[]{"フフフ。", "Heh heh."}
,			new[]{"フフフ<br>いらっしゃい。", "Welcome!"}
,			new[]{"あー、残念ながら<br>そちらは<co=60,100,200>売り切れ</co>です。<br>他の商品もご覧下さいませ。", "Ah, unfortunately we're <co=60,100,200>sold out</co> of that, but please have a look at our other offerings."}
,			new[]{"チケットが最大の<0>枚を超えてしまいます。", "You can't exceed <0> tickets."}
,			new[]{"おや、お目が高いですね。", "Ah, an excellent choice."}
,			new[]{"こちらは<co=60,100,200>現実のお金で購入する</co>ステキな商品です。", "This wonderful item can only be purchased with <co=60,100,200>actual, real-life money</co>."}
,			new[]{"ちびっこは、<co=60,100,200>保護者の方</co>に確認してから購入するようにして下さいね。フフフ。", "Children must check with a <co=60,100,200>parent or guardian</co> before making purchases."}
,			new[]{"これからいつでもお店はありますからいつでも来て下さいね。", "This shop will be open at all times now, so stop by anytime."}
,			new[]{"フフフ<br>また来てくださいね。", "Come again!"}
,			new[]{"<0>さん", "<0>"}
,			new[]{"ﾌﾟﾚｲ <0>時間<1>分", "Play time: <0> hr <1> min"}
,			new[]{"申請してみる", "Friend Request"}
,			new[]{"全国に散らばるユーザーを<br>フレンドとして最大<0>人まで<br>登録できます。<br>フレンドの合計ﾌﾟﾚｲ時間に<br>よって起動時にボーナスが<br>入ります。IDを聞いて友達<br>に申請してみましょう。", "You can register up to five<br>friends. You'll earn bonuses<br>at game startup based on their<br>total play time. Ask friends for<br>their IDs to add them."}
,			new[]{"ﾆｯｸﾈｰﾑ", "Nickname"}
,			new[]{"ﾆｯｸﾈｰﾑ ", "nickname"}
,			new[]{"ﾆｯｸﾈｰﾑを入力してください", "Enter a nickname."}
,			new[]{"空白以外で入力してください", "Nickname cannot include spaces."}
,			new[]{"利用できない文字があります", "Contains one or more unusable characters."}
,			new[]{"フレンドのID", "Friend's ID"}
,			new[]{"フレンドのID ", "friend's ID"}
,			new[]{"フレンドIDを入力してください", "Enter your friend's ID."}
,			new[]{"おめでとうございます!<br>新しい<co=60,100,200>フレンド</co>が登録されボーナスが入りました!", "Congratulations! You get a bonus for registering a new <co=60,100,200>friend</co>!"}
,			new[]{"一緒にプレイしていれば今後もボーナスが入っていきますよ!", "If you both continue playing, you'll earn more bonuses stream the future!"}
,			new[]{"ちなみに<co=255,0,0>アプリは削除しないで</co>下さいね。削除するとフレンドが全部消えて戻せなくなってしまいます。", "By the way, <co=255,0,0>don't delete this app</co> or all of your friend data will be lost for good."}
,			new[]{"ゲームの前に", "Getting Started"}
,			new[]{"あなたのﾆｯｸﾈｰﾑを入力してね", "Please enter your nickname."}
,			new[]{"ここをタッチ", "Tap here"}
,			new[]{"※あとで変更できます※", "It can be changed later."}
,			new[]{"OK", "OK"}
,			new[]{"新しいﾆｯｸﾈｰﾑを入力してね", "Enter a new nickname."}
,			new[]{"<0>  <1>時間 <2>分", "<0>  <1> hr <2> min"}
,			new[]{"前回起動時", "Last Played"}
,			new[]{"累計", "Total:"}
,			new[]{"<0>時間<1>分", "<0> hr <1> min"}
,			new[]{"から申請があります。", "has sent a friend request."}
,			new[]{"他<0>件", "<0> other(s)"}
,			new[]{"フレンドを探す", "Find a friend"}
,			new[]{"ﾌﾚﾝﾄﾞ説明", "Help"}
,			new[]{"IDを教える", "Share ID"}
,			new[]{"あなたのIDはこちら(ﾀｯﾁしてね)", "Your ID (tap to share)"}
,			new[]{"検索はこちら", "Search here"}
,			new[]{"ここに入力", "Enter here"}
,			new[]{"検索", "Search"}
,			new[]{"确认", "Message"}
,			new[]{"承認まで時間がかかります", "Approval may take time."}
,			new[]{"申請する", "Request"}
,			new[]{"やめる", "Cancel"}
,			new[]{"に申請しました。", "Friend request sent to"}
,			new[]{"許可されるまでお待ちください", "Please wait for approval."}
,			new[]{"友達に知らせよう", "Message"}
,			new[]{"閉じる", "Close"}
,			new[]{"反映まで時間がかかります", "Updates may take time."}
,			new[]{"承認する", "Approve"}
,			new[]{"拒否する", "Decline"}
,			new[]{"フレンドの承認", "Friend Added"}
,			new[]{"フレンド増加", "New Friend"}
,			new[]{"<co=0070FF><0>さん</co><br>を承認しました。", "<co=0070FF><0></co><br>added."}
,			new[]{"ｹﾞｰﾑを進めるとﾎﾞｰﾅｽがあるかも", "You may receive bonuses."}
,			new[]{"※相手には通知されません※", "The player will not be notified."}
,			new[]{"删除存档", "Delete"}
,			new[]{"もどる", "Back"}
,			new[]{"<0>さん\nを削除しますか?", "Delete<br><0>?"}
,			new[]{"フレンドについて", "About Friends"}
,			new[]{"ﾌﾚﾝﾄﾞﾎﾞｰﾅｽ(<0>分毎)", "Friend Bonus (every <0> min)"}
,			new[]{"ﾌﾚﾝﾄﾞから <co=254,233,1><0></co>時間<co=254,233,1><1></co>分 取得", "You got a friend bonus of <co=254,233,1><0></co> hr <co=254,233,1><1></co> min."}
,			new[]{"(最大)", "(Max)"}
,			new[]{"受け取る", "Claim"}
,			new[]{"また次回", "Next Time"}
,			new[]{"ﾌﾚﾝﾄﾞﾎﾞｰﾅｽGET", "Friend Bonus"}
,			new[]{"<co=0070FF>チケット<0>枚</co><br>入手できました。", "You got<br><co=0070FF><0> tickets</co>."}
,			new[]{"ﾌﾚﾝﾄﾞﾎﾞｰﾅｽ", "Friend Bonus"}
,			new[]{"フレンドが<co=254,233,1><0>人</co>増えました!", "New friends: <co=254,233,1><0></co>"}
,			new[]{"<co=0,128,255><0></co>さんが<br>ﾌﾚﾝﾄﾞになりました!", "You've added<br><co=0,128,255><0></co>!"}
,			new[]{"通信できませんでした。|設定を確認し時間を|おいて挑戦して下さい。&ﾌﾚﾝﾄﾞは<friend_max>人まで登録できます", "Transmission failed. Check your settings and try again later."}
,			new[]{"サポート専用\nｼｮｯﾌﾟｺｰﾄﾞを入力して下さい", "サポート専用\nｼｮｯﾌﾟｺｰﾄﾞを入力してください"}
,			new[]{"ｼｮｯﾌﾟｺｰﾄﾞ", "ｼｮｯﾌﾟｺｰﾄﾞ"}
,			new[]{"接收保存数据", "接收保存数据"}
,			new[]{"サポート専用\nお問合せｺｰﾄﾞを入力して下さい", "サポート専用\nお問合せｺｰﾄﾞを入力して下さい"}
,			new[]{"お問合せｺｰﾄﾞ", "お問合せｺｰﾄﾞ"}
,			new[]{"オススメアプリ情報", "Recommended Apps"}
,			new[]{"タイトル画面へ", "Go to Title Screen"}
,			new[]{"お友達にこのアプリを紹介", "Invite your friends!"}
,			new[]{"0Pは登録できません。", "You can't register 0 points."}
,			new[]{"<0>は登録できません。", "You can't register <0>."}
,			new[]{"游戏需要更新", "游戏需要更新"}
,			new[]{"认证失败。请设定购买用的账户并确认网络状态。", "Authentication failed. Please use the account you used to purchase the app and check your signal."}
,			new[]{"请设定购买用的账户并确认网络状态。", "Please use the account you used to purchase the app and check your signal."}
,			new[]{"横版画面模式", "Landscape mode available"}
,			new[]{"只有在正式版下才能使用", "in the Full Version!"}
,			new[]{"系统的理由上 <0> 无法使用", "Do not use: <0>"}
,			new[]{"请输入<0>", "Please enter a <0>."}
,			new[]{"游戏启动中", "Loading"}
,			new[]{"资源读取失败", "Loading failed"}
,			new[]{"开始", "Start"}
,			new[]{"存档槽", "Slot"}
,			new[]{"从中断处继续", "Resume"}
,			new[]{"读取存档", "Load Data"}
,			new[]{"没有中断数据", "No autosave data"}
,			new[]{"空白存档", "Empty"}
,			new[]{"<0>年", "Yr <0>"}
,			new[]{"<0>月 <1>周", "Mn <0> Wk <1>"}
,			new[]{"不能使用 / | < > \\ 等字符", "Do not use: / | < > \\"}
,			new[]{"请选择存档", "Select data to load"}
,			new[]{"没有存档数据", "No save data found"}
,			new[]{"关于本游戏", "About the Game"}
,			new[]{"最高通关点数", "Max Clear Points"}
,			new[]{"没有记录", "None"}
,			new[]{"没有符合条件的项目", "None"}
,			new[]{"往正式版", "Full Ver."}
,			new[]{"高分记录<br>只有在正式版下才能使用", "Get the full version to upload your hi scores!"}
,			new[]{"辛苦你了。\nLite版到这里就结束了", "Well done. You've finished the Lite version."}
,			new[]{"往后可以访问正式版的网站了。", "After this you'll jump to our site, so check it out!"}
,			new[]{"那么，让我们再会吧。", "Thanks for playing!"}
,			new[]{"最新一期<0><br>发行了", "The latest <0><br>is now on sale."}
,			new[]{"是", "Yes"}
,			new[]{"否", "No"}
,			new[]{"系统", "System"}
,			new[]{"保存", "Save"}
,			new[]{"变更设定", "Options"}
,			new[]{"游戏方法", "Help"}
,			new[]{"高分记录", "High Score"}
,			new[]{"游戏结束", "Quit"}
,			new[]{"继续游戏", "Continue"}
,			new[]{"从头开始", "New Game"}
,			new[]{"建筑", "Build"}
,			new[]{"情报", "Info"}
,			new[]{"道具", "Items"}
,			new[]{"返回标题", "Title"}
,			new[]{"小计 <0>P", "Subtotal: <0>"}
,			new[]{"合计 <0>P !!", "Total: <0>"}
,			new[]{"<0>个", "<0>"}
,			new[]{"<0>种", "<0>"}
,			new[]{"<0>人", "<0>"}
,			new[]{"<0>P", "<0>"}
,			new[]{"<0>P !!", "<0>!!"}
,			new[]{"游戏保存中", "Saving game..."}
,			new[]{"对话窗口", "Speech Window"}
,			new[]{"事件", "Event"}
,			new[]{"设定", "Options"}
,			new[]{"画面", "Priority"}
,			new[]{"速度", "Speed"}
,			new[]{"BGM", "Music"}
,			new[]{"效果音", "SFX"}
,			new[]{"画面旋转", "Rotation"}
,			new[]{"画质优先", "Graphics"}
,			new[]{"速度优先", "Perf."}
,			new[]{"高速", "Fast"}
,			new[]{"普通", "Normal"}
,			new[]{"自动", "Auto"}
,			new[]{"固定", "Lock"}
,			new[]{"选择速度优先，则会有部分动画", "Selecting “Perf.” prioritizes"}
,			new[]{"及特效会被删除", "performance over graphics."}
,			new[]{"变更游戏动作的速度", "Change the game's speed."}
,			new[]{"游戏通关后才能进行变更", "(Unlocked after beating game.)"}
,			new[]{"设定是否根据手机的方向", "Choose to automatically"}
,			new[]{"来转换画面方向", "rotate the screen or not."}
,			new[]{"设定游戏中的", "Adjust the volume."}
,			new[]{"音量", ""}
,			new[]{"for 开罗公园", "(C) Welmelia Co., Ltd."}
,			new[]{"(C)开罗软件公司", "(C) Welmelia Co., Ltd."}
,			new[]{"通关点数", "Clear Points"}
,			new[]{"计算通关点数", "Page"}
,			new[]{"= + <0>P", "= <0>"}
,			new[]{"下一步", "Next"}
,			new[]{"维持/月", "Maint."}
,			new[]{"基本", "Base"}
,			new[]{"奖励", "Bns"}
,			new[]{"合计", "Total"}
,			new[]{"奖励", "Bonus"}
,			new[]{"男性", "Male"}
,			new[]{"女性", "Female"}
,			new[]{"<0>月", "Month <0>"}
,			new[]{"维护费", "Maint."}
,			new[]{"<0>/月", "<0>/month"}
,			new[]{"未设定", "None"}
,			new[]{"价格", "Price"}
,			new[]{"库存", "Stock"}
,			new[]{"拥有数", "Owned"}
,			new[]{"完成", "Complete"}
,			new[]{"进行中", "In progress"}
,			new[]{"<0>个 完成", "<0> complete"}
,			new[]{"<0>\u3000<1>月号", "<0>: <1> Issue"}
,			new[]{"道具一览", "Item List"}
,			new[]{"拥有", "Owned"}
,			new[]{"道具一览", "Item List"}
,			new[]{"使用次数", "Times Used"}
,			new[]{"<0> 次", "<0>"}
,			new[]{"『<0>』", "<0>"}
,			new[]{"概要", "Summary"}
,			new[]{"耗时", "Length"}
,			new[]{"费用", "Cost"}
,			new[]{"名称", "Name"}
,			new[]{"顺序", "Rank"}
,			new[]{"设施一览", "Facilities"}
,			new[]{"全部", "All"}
,			new[]{"全部设施", "All Facilities"}
,			new[]{"一览", "List"}
,			new[]{"覆盖现有的\n游戏存档", "Overwrite current progress?"}
,			new[]{"消除现有的\n游戏存档", "Delete current progress?"}
,			new[]{"游戏保存完毕", "Save complete."}
,			new[]{"移动画面选择要建造的地方。点击画面可对建筑物的位置进行细微调整。", "Scroll to select a location. Keep your finger on the item while scrolling to make fine adjustments. Tap to build."}
,			new[]{"已经被设定了", "Already set."}
,			new[]{"金钱不足", "You don't have enough money."}
,			new[]{"获得临时收入 <co=000080><0></co>", "You got <co=000080><0></co>."}
,			new[]{"开始追踪此人。<br>再次点击此人即可浏览他的详细情报。", "Now following this guest. Tap again to see detailed info."}
,			new[]{"<0>建造中", "Building <0>..."}
,			new[]{"把『<0>』撤去", "Remove <0>"}
,			new[]{"要撤到哪里为止呢？", "Remove until where?"}
,			new[]{"要从哪里开始<0>铺设呢？", "Start <0> where?"}
,			new[]{"要铺设到哪里为止呢？", "Place until where?"}
,			new[]{"春", "Spr"}
,			new[]{"夏", "Sum"}
,			new[]{"秋", "Aut"}
,			new[]{"冬", "Wnt"}
,			new[]{"『<co=008000><0></co>』完成了", "<co=008000><0></co> is complete."}
,			new[]{"扣除了<0> 维护费", "-<0> in monthly maintenance."}
,			new[]{"开罗新闻", "Bririlin News"}
,			new[]{"跳转到开罗公园", "Visit us at Bririlin Park."}
,			new[]{"跳转到游戏介绍页面", "Check out Bririlin Park Apps."}
,			new[]{"结束游戏", "Quit the game and head to"}
,			new[]{"连接到开罗公园", "Head to Bririlin Park?"}
,			new[]{"连接到游戏介绍页面", "Head to our App intro page?"}
,			new[]{"访问网站", "OK"}
,			new[]{"结束游戏", "Quit the game?"}
,			new[]{"最新的游戏情报", "Stay up-to-date with the"}
,			new[]{"可以在开罗公园里获得", "latest Bririlin Park info!"}
,			new[]{"通货单位", "Currency"}
,			new[]{"元", "\\"}
,			new[]{"美元", "$"}
,			new[]{"变更金钱的计算方式", "Switch currency to yen/dollars."}
,			new[]{"换算公式：\\100 = $1", "Note that ￥100 = ＄1."}
,			new[]{"开罗公园请走这边", "Enter Bririlin Park"}
,			new[]{"认证中", "Loading"}
,			new[]{"请输入名称", "Please enter a name."}
,			new[]{"请控制在全角<0>字以内", "Enter up to <0> characters."}
,			new[]{"<0>年<1>月<2>周", "Yr <0> Mn <1> Wk <2>"}
,			new[]{"游戏加载失败", "Load failed."}
,			new[]{"游戏读取失败。", "Could not read data."}
,			new[]{"请确认通信许可和网络状态", "Make sure to allow connection to network and check your signal strength."}
,			new[]{"请确认通信许可<br>和网络状态", "Make sure to allow connection to network and<br>check your signal quality."}
,			new[]{"认证失败", "Authentication failed."}
,			new[]{"发生服务器错误。", "A server error has occurred."}
,			new[]{"发生数据错误。<br>请重装游戏。", "A data error has occurred.<br>Please re-install the application."}
,			new[]{"启动失败 请重新启动游戏", "An error has occurred.<br>Please restart the application."}
,			new[]{"游戏启动失败", "Could not start game."}
,			new[]{"中断数据<0>", "Auto <0>"}
,			new[]{"存档数据<0>", "Save <0>"}
,			new[]{"发送所有数据", "Send all data"}
,			new[]{"显示错误内容", "Show error log"}
,			new[]{"发送所有数据", "Send all data?"}
,			new[]{"发送中断数据<0>", "Send Autosave Data <0>?"}
,			new[]{"发送存档数据<0> ", "Send Save Data <0>?"}
,			new[]{"发送完毕。\n感谢您的协助。\n往后开罗公园也请您多关照。", "Data sent.<br>Thanks for your cooperation.<br>We hope you'll stick with us!"}
,			new[]{"发生了错误\n要重试吗？", "An error has occurred.<br>Retry?"}
,			new[]{"发送存档数据", "Send Save Data"}
,			new[]{"请选择发送的内容", "Choose data to send."}
,			new[]{"数据发送中", "Sending data"}
,			new[]{"请不要关闭电源", "Do not turn the device off."}
,			new[]{"错误", "Error"}
,			new[]{"Lite版", "Lite Version"}
,			new[]{"发生了错误", "An error has occurred."}
,			new[]{"决定", "OK"}
,			new[]{"アプリの設定画面から「アプリの権限」をすべてオンにして再起動して下さい。", "On the app settings screen, turn on all \"App Permissions\" and restart the app."}
,			new[]{"しばらくお待ちください", "Please wait..."},
        };

        /// <summary>
        /// Fallback labels consulted by TranslateSoftLabel after the custom soft-label table, again
        /// only outside Japanese. Lookup stops at the first equal key, so for a key listed twice,
        /// such as 保存 or 贩卖, only the earlier row's text is ever returned.
        /// </summary>
        private readonly static string[][] BUILTIN_SOFTLABEL_TABLE = {
			new[]{"决定", "Confirm"}
,			new[]{"结束", "Finish"}
,			new[]{"返回", "Back"}
,			new[]{"是", "Yes"}
,			new[]{"否", "No"}
,			new[]{"确认", "Check"}
,			new[]{"保存", "Save"}
,			new[]{"菜单", "Menu"}
,			new[]{"MAP", "Map"}
,			new[]{"通常", "Normal"}
,			new[]{"出发", "Depart"}
,			new[]{"全部", "All"}
,			new[]{"完成", "Complete"}
,			new[]{"HELP", "Help"}
,			new[]{"自己", "Self"}
,			new[]{"上层", "Top"}
,			new[]{"网站", "Site"}
,			new[]{"价格", "Price"}
,			new[]{"人气", "Popular"}
,			new[]{"开始", "Start"}
,			new[]{"编集", "Edit"}
,			new[]{"相性", "Compat."}
,			new[]{"旋转", "Rotate"}
,			new[]{"称号", "Name"}
,			new[]{"下一步", "Next"}
,			new[]{"报告书", "Report"}
,			new[]{"输出", "Export"}
,			new[]{"自动", "Auto"}
,			new[]{"提示", "Hint"}
,			new[]{"顺序", "Order"}
,			new[]{"捕捉", "Note"}
,			new[]{"初期化", "Defaults"}
,			new[]{"退却", "Remove"}
,			new[]{"高速", "Fast"}
,			new[]{"标准", "Normal"}
,			new[]{"解除", "Cancel"}
,			new[]{"贩卖", "Sell"}
,			new[]{"改名", "Rename"}
,			new[]{"详细", "Details"}
,			new[]{"辞典", "Guide"}
,			new[]{"反转", "Rotate"}
,			new[]{"中止", "Cancel"}
,			new[]{"楼层", "Floor"}
,			new[]{"说明", "Info"}
,			new[]{"交给我吧", "Auto"}
,			new[]{"切换", "Toggle"}
,			new[]{"取下", "Remove"}
,			new[]{"省略", "Skip"}
,			new[]{"地图", "Map"}
,			new[]{"身份", "Status"}
,			new[]{"部队", "Units"}
,			new[]{"弃权", "Forfeit"}
,			new[]{"作战", "Tactics"}
,			new[]{"种类", "Sort"}
,			new[]{"诊断", "Diagnose"}
,			new[]{"保存", "Save"}
,			new[]{"菜单", "Menu"}
,			new[]{"补足", "Supplement"}
,			new[]{"设定", "Setting"}
,			new[]{"下一层", "Down"}
,			new[]{"上一层", "To top"}
,			new[]{"清算", "Liquidation"}
,			new[]{"合成", "Synthesis"}
,			new[]{"伙伴", "Fellow"}
,			new[]{"追踪", "Tracking"}
,			new[]{"最大", "Maximum"}
,			new[]{"奖赏", "Reward"}
,			new[]{"到船上", "To ship"}
,			new[]{"监狱", "Jail"}
,			new[]{"职业", "Job"}
,			new[]{"密码", "Password"}
,			new[]{"GET!!", "GET !!"}
,			new[]{"推荐", "Recommended"}
,			new[]{"閉じる", "Close up"}
,			new[]{"行动", "Action"}
,			new[]{"仓库", "Warehouse"}
,			new[]{"效果", "Effect"}
,			new[]{"同意", "Consent"}
,			new[]{"规约", "Agreement"}
,			new[]{"洗牌", "Shuffle"}
,			new[]{"停止", "Stop"}
,			new[]{"履历", "History"}
,			new[]{"投入", "Input"}
,			new[]{"完成", "Completion"}
,			new[]{"解雇", "Dismissal"}
,			new[]{"技能", "Skill"}
,			new[]{"南瓜", "Pumpkin"}
,			new[]{"撤去", "Removal"}
,			new[]{"购买", "Purchase"}
,			new[]{"贩卖", "Sale"}
,			new[]{"LVUP", "LVUP"}
,			new[]{"镜头", "Zoom"}
,			new[]{"情报", "Information"},
        };

        /// <summary>
        /// Bucketed form of BUILTIN_TRANSLATE_TABLE, built on the first non-Japanese lookup that
        /// reaches it and reused from then on.
        /// </summary>
        private static string[][][] builtInTextTable_;

        /// <summary>
        /// Returns the cached language, resolving it on the first call. Config.LANGUAGE wins when
        /// it is not -1; otherwise the default locale decides.
        /// </summary>
        public static int Get()
        {
            if (language_ != -1)
            {
                return language_;
            }
            // Config.LANGUAGE is copied without a range check. A value other than 0 or 1 would
            // later make GetFolder index outside FOLDERS.
            if (Config.LANGUAGE == -1)
            {
                language_ = Get(JLocale.GetDefault());
            }
            else
            {
                language_ = Config.LANGUAGE;
            }
            return language_;
        }
        /// <summary>
        /// Maps a locale to one of the two supported languages. Only an exact match with
        /// JLocale.JAPAN or JLocale.JAPANESE gives JAPANESE; every other locale, including null,
        /// gives ENGLISH.
        /// </summary>
        public static int Get(JLocale locale)
        {
            if (JLocale.JAPAN.Equals(locale) || JLocale.JAPANESE.Equals(locale))
            {
                return JAPANESE;
            }
            else
            {
                return ENGLISH;
            }
        }
        public static bool Japanese()
        {
            return Get() == JAPANESE;
        }
        public static bool English()
        {
            return Get() == ENGLISH;
        }
        /// <summary>
        /// Installs the caller's soft-label table; passing null removes it. Backslashes in both
        /// columns become ¥ so entries line up with text that TranslateText has already converted
        /// the same way. Unlike MakeTextTable, this conversion happens whatever the language.
        /// </summary>
        public static void SetSoftLabelTable(string[][] softlabelTable)
        {
            softlabelTable_ = softlabelTable;

            if (softlabelTable_ == null)
            {
                return;
            }

            // Each row must have at least two elements and no null entries in those two columns,
            // or this loop throws and leaves the table only partly converted but already
            // installed.
            for (int i = 0; i < softlabelTable_.Length; ++i)
            {
                softlabelTable_[i][0] = StringUtil.Replace(softlabelTable_[i][0], "\\", "¥");
                softlabelTable_[i][1] = StringUtil.Replace(softlabelTable_[i][1], "\\", "¥");
            }
        }
        /// <summary>
        /// Clears the custom table first, so a null argument, or an exception from MakeTextTable,
        /// leaves no custom table in place.
        /// </summary>
        public static void SetTextTable(string[][] textTable)
        {
            textTable_ = null;

            if (textTable == null)
            {
                return;
            }

            textTable_ = MakeTextTable(textTable);
        }
        /// <summary>
        /// Turns rows of key and translation into length-indexed buckets. The key strings in the
        /// caller's rows are edited in place. First, hex colour tags in keys are lowercased and
        /// decimal triples become hex. Then &lt;po=...&gt; prefixes are stripped. Extra rows are
        /// added for each key whose tags, once auto-closed and switched between hex and decimal, or
        /// whose tilde, read differently. Finally every row is filed by key length. Translations in
        /// column 1 and beyond are not colour-normalised.
        /// </summary>
        private static string[][][] MakeTextTable(string[][] textTable)
        {
            // First pass: rewrite the colour tags in column 0 only. Every row needs a non-null
            // column 0.
            foreach (string[] table in textTable)
            {
                string to = table[0];
                // Matches only digits and uppercase hex digits, so for example <co=0070FF> becomes
                // <co=0070ff>. Lowercase hex and decimal tags are untouched by this pass.
                var matches = Regex.Matches(to, "<co=([0-9A-F]+)>");
                if (matches.Count > 0)
                {
                    var sb = new System.Text.StringBuilder();
                    for (int i = 0; i < matches.Count; ++i)
                    {
                        var oMath = matches[i];

                        // The rebuild copies the text before the first match once. After each
                        // replaced tag it copies the span up to the next match, or to the end
                        // after the last one, so all text between tags is kept.
                        if (i == 0)
                        {
                            sb.Append(to.Substring(0, oMath.Index));
                        }
                        sb.Append("<co=" + oMath.Groups[1].Value.ToLower() + ">");

                        // len is the end of the span to copy: the start of the next match, or the
                        // end of the string for the last match.
                        int len = to.Length;
                        if (i + 1 < matches.Count)
                        {
                            len = matches[i + 1].Index;
                        }

                        sb.Append(to.Substring(oMath.Index + oMath.Length, len - (oMath.Index + oMath.Length)));
                    }
                    to = sb.ToString();
                }

                // Decimal triples such as <co=60,100,200> become two-digit lowercase hex, giving
                // <co=3c64c8> (60=3c, 100=64, 200=c8). Spaces around the numbers are allowed and
                // trimmed. A number above 255 would produce more than two hex digits.
                matches = Regex.Matches(to, "<co=([0-9\\s]+),([0-9\\s]+),([0-9\\s]+)>");
                if (matches.Count > 0)
                {
                    var sb = new System.Text.StringBuilder();
                    for (int i = 0; i < matches.Count; ++i)
                    {
                        var oMath = matches[i];

                        if (i == 0)
                        {
                            sb.Append(to.Substring(0, oMath.Index));
                        }
                        string rgb = string.Format("{0:x2}{1:x2}{2:x2}", int.Parse(oMath.Groups[1].Value.Trim()),
                            int.Parse(oMath.Groups[2].Value.Trim()), int.Parse(oMath.Groups[3].Value.Trim()));
                        sb.Append("<co=" + rgb + ">");

                        int len = to.Length;
                        if (i + 1 < matches.Count)
                        {
                            len = matches[i + 1].Index;
                        }

                        sb.Append(to.Substring(oMath.Index + oMath.Length, len - (oMath.Index + oMath.Length)));
                    }
                    to = sb.ToString();
                }
                // Writes back into the caller's row, so the original array ends up holding the
                // normalised key.
                table[0] = to;
            }
            // Second pass: collects each row plus its variant rows before bucketing.
            var tableArray = new List<string[]>();
            foreach (var table in textTable)
            {
                for (int j = 0; j < table.Length; j++)
                {
                    // A leading <po=...> macro is removed from every column, because
                    // _translateText strips it from the input before lookup and puts it back on
                    // the result. A column that starts with <po= but has no '>' is left as is.
                    if (table[j].StartsWith("<po="))
                    {
                        int i = table[j].IndexOf('>');
                        if (i != -1)
                        {
                            table[j] = table[j].Substring(i + 1);
                        }

                        // Only non-key columns get missing closing tags appended here. The key
                        // keeps its original form, and the auto-closed key is added as a separate
                        // variant below.
                        if (j != 0)
                        {
                            table[j] = AdjustMacroScope(table[j]);
                        }
                    }
                }

                tableArray.Add(table);

                string text = table[0];
                string converted = text;
                // The variant key closes any tags left open. For example <co=0070ff>A becomes
                // <co=0070ff>A</co>.
                converted = AdjustMacroScope(converted);

                // Column 0 is already lowercase hex after the first pass, so this usually matches.
                // Each hex tag is then rewritten in decimal so that input using the decimal form
                // also finds the row.
                var matches = Regex.Matches(converted, "<co=([0-9a-f]+)>");
                bool lower = matches.Count > 0;
                if (matches.Count == 0)
                {
                    matches = Regex.Matches(converted, "<co=([0-9\\s]+),([0-9\\s]+),([0-9\\s]+)>");
                }

                if (matches.Count > 0)
                {
                    var sb = new System.Text.StringBuilder();
                    for (int j = 0; j < matches.Count; ++j)
                    {
                        var oMath = matches[j];

                        if (j == 0)
                        {
                            sb.Append(converted.Substring(0, oMath.Index));
                        }
                        string rgb = "";
                        if (lower)
                        {
                            // Reads the first six hex digits as three bytes, so <co=3c64c8>
                            // becomes <co=60,100,200> and <co=0070ff> becomes <co=0,112,255>.
                            rgb = int.Parse(oMath.Groups[1].Value.Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier)
                                + "," + int.Parse(oMath.Groups[1].Value.Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier)
                                + "," + int.Parse(oMath.Groups[1].Value.Substring(4, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                        }
                        else
                        {
                            // The decimal-to-hex direction writes uppercase hex here.
                            rgb = string.Format("{0:X2}{1:X2}{2:X2}", int.Parse(oMath.Groups[1].Value.Trim()),
                                int.Parse(oMath.Groups[2].Value.Trim()), int.Parse(oMath.Groups[3].Value.Trim()));
                        }
                        sb.Append("<co=" + rgb + ">");

                        int len = converted.Length;
                        if (j + 1 < matches.Count)
                        {
                            len = matches[j + 1].Index;
                        }

                        sb.Append(converted.Substring(oMath.Index + oMath.Length, len - (oMath.Index + oMath.Length)));
                    }
                    converted = sb.ToString();
                }
                // A variant is added only when auto-closing or tag rewriting changed the key. The
                // variant is a new array sharing the other columns, so its translation is the same
                // as the row it came from.
                if (!converted.Equals(text))
                {
                    var variantRow = new string[table.Length];
                    Array.Copy(table, variantRow, table.Length);
                    variantRow[0] = converted;
                    tableArray.Add(variantRow);
                }
                text = converted;
                // A second variant replaces each fullwidth tilde U+FF5E with the wave dash U+301C,
                // built from the already converted key. Input using either character then matches.
                converted = converted.Replace("\uff5e", "\u301c");
                if (!converted.Equals(text))
                {
                    var variantRow = new string[table.Length];
                    Array.Copy(table, variantRow, table.Length);
                    variantRow[0] = converted;
                    tableArray.Add(variantRow);
                }
            }
            // Bucket count is one more than the longest key length, so every key length is a valid
            // index, including 0 for an empty key.
            int maxLength = 0;
            for (int i = 0; i < tableArray.Count; ++i)
            {
                if (maxLength < tableArray[i][0].Length)
                {
                    maxLength = tableArray[i][0].Length;
                }
            }
            maxLength += 1;
            var textTableList = new Vector[maxLength];
            for (int i = 0; i < tableArray.Count; ++i)
            {
                var table = tableArray[i];
                int len = table[0].Length;
                // Buckets are created only for lengths that occur; other slots stay null, and
                // lookups must check for that.
                if (textTableList[len] == null)
                {
                    textTableList[len] = new Vector();
                }
                textTableList[len].Add(table);

                // The backslash to ¥ swap happens after bucketing, but both are single characters,
                // so the key length and its bucket stay correct. Japanese() here may be the call
                // that first fixes the cached language.
                if (!Japanese())
                {
                    tableArray[i][0] = StringUtil.Replace(tableArray[i][0], "\\", "¥");
                    tableArray[i][1] = StringUtil.Replace(tableArray[i][1], "\\", "¥");
                }
            }
            // Copies each Vector into a plain array so lookups avoid the collection. Null buckets
            // stay null in the result.
            var result = new string[textTableList.Length][][];
            for (int len = 0; len < result.Length; ++len)
            {
                if (textTableList[len] == null)
                {
                    continue;
                }
                result[len] = new string[textTableList[len].Size()][];

                for (int oIndex = 0; oIndex < result[len].Length; ++oIndex)
                {
                    result[len][oIndex] = (string[])textTableList[len].ElementAt(oIndex);
                }
            }
            return result;
        }
        /// <summary>
        /// Appends closing tags for any &lt;co=, &lt;si= or &lt;st= macros left open in src. Each
        /// opening tag pushes its closer, and each closer removes the most recent matching entry; a
        /// closer with no opener is ignored. Closers still pending are appended in the order their
        /// tags were opened. For example &lt;co=ff0000&gt;A&lt;si=2&gt;B&lt;/si&gt; leaves only
        /// &lt;/co&gt; pending and returns the input plus &lt;/co&gt;.
        /// </summary>
        private static string AdjustMacroScope(string src)
        {
            List<string> macroStack = null;
            int start = 0;
            while (true)
            {
                start = src.IndexOf('<', start);
                if (start == -1)
                {
                    break;
                }

                if (src.StartsWith("<co=", start) || src.StartsWith("<si=", start)
                    || src.StartsWith("<st=", start))
                {
                    if (macroStack == null)
                    {
                        macroStack = new List<string>();
                    }
                    // Characters 1 and 2 after '<' name the macro, so <co=... pushes </co>.
                    macroStack.Add("</" + src.Substring(start + 1, 2) + ">");
                }
                else if (src.StartsWith("</co>", start) || src.StartsWith("</si>", start)
                    || src.StartsWith("</st>", start))
                {
                    if (macroStack != null)
                    {
                        // All three closers are exactly five characters long, so this takes the
                        // whole closing tag.
                        var closeMacro = src.Substring(start, 5);
                        for (int i = macroStack.Count - 1; i >= 0; i--)
                        {
                            if (macroStack[i] == closeMacro)
                            {
                                macroStack.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
                // Moves past the current '<' so the next IndexOf finds the following tag instead
                // of looping on the same one.
                start++;
            }
            if (macroStack != null && macroStack.Count > 0)
            {
                string closing = "";
                for (int i = 0; i < macroStack.Count; i++)
                {
                    closing += macroStack[i];
                }
                src += closing;
            }
            return src;
        }


        /// <summary>
        /// Translates a button label by exact match. The custom soft-label table is tried first,
        /// then, outside Japanese, BUILTIN_SOFTLABEL_TABLE. If nothing matches, the label comes
        /// back unchanged.
        /// </summary>
        public static string TranslateSoftLabel(string softlabel)
        {
            // Labels longer than ten characters are returned without any lookup, so a longer entry
            // in either table can never match.
            if (softlabel == null || softlabel.Length > 10)
            {
                return softlabel;
            }
            string text = softlabel;
            if (softlabelTable_ != null)
            {
                for (int i = 0; i < softlabelTable_.Length; ++i)
                {
                    // Comparing lengths first skips most rows cheaply before the full string
                    // comparison.
                    if (text.Length == softlabelTable_[i][0].Length && text.Equals(softlabelTable_[i][0]))
                    {
                        return softlabelTable_[i][1];
                    }
                }
            }

            int lang = Get();
            if (lang != Language.JAPANESE)
            {
                try
                {
                    for (int i = 0; i < BUILTIN_SOFTLABEL_TABLE.Length; ++i)
                    {
                        if (text.Length == BUILTIN_SOFTLABEL_TABLE[i][0].Length && text.Equals(BUILTIN_SOFTLABEL_TABLE[i][0]))
                        {
                            // Rows hold only key and English, so a language index past the end of
                            // the row falls back to ENGLISH.
                            if (lang >= BUILTIN_SOFTLABEL_TABLE[i].Length)
                            {
                                lang = Language.ENGLISH;
                            }
                            return BUILTIN_SOFTLABEL_TABLE[i][lang];
                        }
                    }
                }
                catch
                {
                }
            }
            // Any exception during the built-in lookup is swallowed, and the label is returned
            // untranslated.
            return softlabel;
        }
        /// <summary>
        /// Translates text, with tab handling on, then passes the result and arg to the
        /// two-argument StringUtil.Replace. An omitted arg is the empty string.
        /// </summary>
        public static string LT(string text, string arg = "")
        {
            return StringUtil.Replace(Language.TranslateText(text, true), arg);
        }
        /// <summary>
        /// Converts the number to its decimal text and delegates to the string overload.
        /// </summary>
        public static string LT(string text, long arg)
        {
            return Language.LT(text, arg + "");
        }
        /// <summary>
        /// Uses the exception's ToString text, which includes its type, message and stack trace. A
        /// null exception throws here.
        /// </summary>
        public static string LT(string text, Exception e)
        {
            return LT(text, e.ToString());
        }

        /// <summary>
        /// Normalises text and looks it up, trying several forms in turn. With a tab, the whole
        /// string is tried with tabs written as ¥t, then with newlines as &lt;br&gt; as well, and
        /// then, if tabCheck is set, each tab-separated piece separately. Without a tab, it tries
        /// the text as is and then with line breaks as &lt;br&gt;. A result equal to its input
        /// counts as no match.
        /// </summary>
        public static string TranslateText(string text, bool tabCheck = true)
        {
            // Backslashes become ¥ before any lookup, matching keys that were converted the same
            // way when the tables were built outside Japanese.
            text = StringUtil.Replace(text, "\\", "¥");
            // A backspace character anywhere in the text marks it as not to be translated. All
            // backspaces are removed, and the rest is returned without lookup.
            if (text.IndexOf((char)0x0008) != -1)
            {
                text = StringUtil.Replace(text, ((char)0x0008) + "", "");
                return text;
            }

            // Lowercases each <co=...> tag made of digits and uppercase letters, so <co=0070FF>
            // matches the lowercase hex keys that MakeTextTable stores. Decimal tags are left to
            // match the decimal variant rows.
            if (text.IndexOf("<") != -1)
            {
                var matches = Regex.Matches(text, "<co=[0-9A-Z]+>");
                if (matches.Count > 0)
                {
                    var sb = new StringBuilder();
                    for (int i = 0; i < matches.Count; ++i)
                    {
                        var oMath = matches[i];
                        if (i == 0)
                        {
                            sb.Append(text.Substring(0, oMath.Index));
                        }
                        sb.Append(oMath.Value.ToLower());

                        int len = text.Length;
                        if (i + 1 < matches.Count)
                        {
                            len = matches[i + 1].Index;
                        }
                        sb.Append(text.Substring(oMath.Index + oMath.Length, len - (oMath.Index + oMath.Length)));
                    }
                    text = sb.ToString();
                }
            }

            if (text.Contains("\t"))
            {
                // Tabs are written as the two characters ¥t for the whole-string attempts, so
                // table keys that spell a tab this way can match. Any ¥t in the result is turned
                // back into a real tab.
                string _text = StringUtil.Replace(text, "\t", "¥t");
                string result = _translateText(_text);
                if (_text != result)
                {
                    return StringUtil.Replace(result, "¥t", "\t");
                }

                // This retry keeps ¥t and turns newlines into <br>. The <br> tags stay in the
                // returned text.
                _text = StringUtil.Replace(_text, "\n", "<br>");
                result = _translateText(_text);
                if (_text != result)
                {
                    return StringUtil.Replace(result, "¥t", "\t");
                }

                // Each piece is translated on its own and rejoined with tabs. For example A\tB
                // becomes T(A)\tT(B), and an unmatched piece still goes through the soft-label
                // fallback inside _translateText.
                if (tabCheck)
                {
                    var splited = StringUtil.Split(text, "\t");
                    text = "";
                    for (int i = 0; i < splited.Length; i++)
                    {
                        if (i != 0)
                        {
                            text += "\t";
                        }
                        text += _translateText(splited[i]);
                    }
                    return text;
                }
                else
                {
                    // With tab handling off, the normalised text is returned untranslated.
                    return text;
                }
            }

            // Keeps the text after the ¥ and tag-case changes but before the <br> rewrite. A miss
            // returns this form, not the caller's exact input.
            string origText = text;
            string translated = _translateText(text);
            if (translated != text)
            {
                return translated;
            }

            // \r\n is replaced before \n, so a Windows line break becomes one <br> rather than
            // leaving a stray \r.
            text = StringUtil.Replace(text, "\r\n", "<br>");
            text = StringUtil.Replace(text, "\n", "<br>");
            translated = _translateText(text);
            if (translated != text)
            {
                return translated;
            }
            return origText;
        }
        /// <summary>
        /// Looks up one string. A leading &lt;po=...&gt; macro is split off, the rest is matched
        /// exactly against the custom table's bucket for its length, and then, outside Japanese,
        /// against the built-in table. Only then does it fall back to TranslateSoftLabel. The macro
        /// is put back in front of whatever comes out, including the untranslated fallback.
        /// </summary>
        private static string _translateText(string text)
        {
            string bodyText = text;
            string macro = null;
            int pos;
            // Without a '>' the whole string, <po= included, is treated as body text.
            if (bodyText.StartsWith("<po="))
            {
                pos = bodyText.IndexOf('>');
                if (pos != -1)
                {
                    macro = bodyText.Substring(0, pos + 1);
                    bodyText = bodyText.Substring(pos + 1);
                }
            }
            int len = bodyText.Length;
            // A body longer than every custom key falls outside the bucket array and skips the
            // custom table.
            if (textTable_ != null && len < textTable_.Length)
            {
                if (textTable_[len] != null)
                {
                    for (int i = 0; i < textTable_[len].Length; ++i)
                    {
                        if (bodyText.Equals(textTable_[len][i][0]))
                        {
                            if (macro != null)
                            {
                                return macro + (textTable_[len][i][1]);
                            }
                            return textTable_[len][i][1];
                        }
                    }
                }
            }
            int lang = Get();
            if (lang != JAPANESE)
            {
                try
                {
                    // On the first non-Japanese lookup that reaches this point, newlines in the
                    // built-in rows are rewritten to <br> in place and the rows are bucketed.
                    // Later calls reuse builtInTextTable_.
                    if (builtInTextTable_ == null)
                    {
                        for (int i = 0; i < BUILTIN_TRANSLATE_TABLE.Length; ++i)
                        {
                            for (int j = 0; j < BUILTIN_TRANSLATE_TABLE[i].Length; ++j)
                            {
                                BUILTIN_TRANSLATE_TABLE[i][j] = StringUtil.Replace(BUILTIN_TRANSLATE_TABLE[i][j], "\n", "<br>");
                            }
                        }
                        builtInTextTable_ = MakeTextTable(BUILTIN_TRANSLATE_TABLE);
                    }
                    if (builtInTextTable_ != null && len < builtInTextTable_.Length)
                    {
                        if (builtInTextTable_[len] != null)
                        {
                            for (int i = 0; i < builtInTextTable_[len].Length; ++i)
                            {
                                if (bodyText.Equals(builtInTextTable_[len][i][0]))
                                {
                                    // Built-in rows hold key and English only, so any language
                                    // index past the row falls back to ENGLISH.
                                    if (lang >= builtInTextTable_[len][i].Length)
                                    {
                                        lang = ENGLISH;
                                    }
                                    return macro == null ? builtInTextTable_[len][i][lang] : macro + builtInTextTable_[len][i][lang];
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            // The soft-label table is the last resort. Because TranslateSoftLabel ignores anything
            // over ten characters, longer unmatched text comes back unchanged.
            bodyText = TranslateSoftLabel(bodyText);
            if (macro != null)
            {
                return macro + bodyText;
            }
            return bodyText;
        }
        /// <summary>
        /// language must be 0 or 1, matching JAPANESE or ENGLISH, or the index is out of range.
        /// </summary>
        public static string GetFolder(int language)
        {
            return FOLDERS[language];
        }
        /// <summary>
        /// Uses the cached language, which also fixes it on first use.
        /// </summary>
        public static string GetFolder()
        {
            return FOLDERS[Get()];
        }
    }
}

/*
 * Builds the small modal forms used over the map: yes/no and message dialogs, timed waits,
 * character talk windows, event sequences and paged news. It also holds shared constant tables for
 * type codes, menu labels, settings, score rows and list heights. Each static factory creates a
 * SubForm, sets type_ and the fields that type reads, and returns the form without showing it. The
 * dialog factories chain: MakeDialog(text) calls MakeDialog(text, buttons), which calls
 * InitDialog; MakeNoMymenu and the defaultSelect overload then overwrite type_ or select_. Talk,
 * event and news factories pass their arg through StringUtil.Replace, split the result on tabs,
 * and prepare a TextLayout.
 */
using System;

using bririlin;
using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.form;

using main;
using data;
using game;
using java.lang;
using java.util;


/**
 * 
 *  MapForm で使われるサブフォーム (是非/Choice etc.) を定義する。
 *
 */
namespace form
{
	//----------------------------------------------
	//	public class SubForm
	//----------------------------------------------
	public partial class SubForm : MyFormBase
	{
		// [ SubForm.type ]			
		public const int TYPE_TALK                 = 0;
		/// <summary>
		/// The TYPE_ codes run without gaps from 0 to 54 and are what the factories store in type_;
		/// the parameterless constructor leaves type_ at 0, which is TYPE_TALK.
		/// </summary>
		public const int TYPE_DIALOG               = 1;
		public const int TYPE_MAIN_MENU            = 2;
		public const int TYPE_INFO_MENU            = 3;
		public const int TYPE_SYSTEM_MENU          = 4;
		public const int TYPE_EVENT                = 5;
		public const int TYPE_CONFIG               = 6;
		public const int TYPE_MANUAL               = 7;
		public const int TYPE_SAVE                 = 8;
		public const int TYPE_NEWS                 = 9;
		public const int TYPE_WAIT                 = 10;
		public const int TYPE_CLEARPOINT           = 11;
		public const int TYPE_ENDING               = 12;
		public const int TYPE_NO_MYMENU			   = 13;
		public const int TYPE_SAVE_MENU			   = 14;
		public const int TYPE_BUILD				   = 15;
		public const int TYPE_BUILD_INFO		   = 16;
		public const int TYPE_NEW_BUILD			   = 17;
		public const int TYPE_HOTEL_INFO		   = 18;
		public const int TYPE_REPORT			   = 19;
		public const int TYPE_CUSTOMER			   = 20;
		public const int TYPE_PURCHASE			   = 21;
		public const int TYPE_USE_ITEM_EFFECT	   = 22;
		public const int TYPE_COME_INVITE_CUSTOMER = 23;
		public const int TYPE_ITEM				   = 24;
		public const int TYPE_USE_ITEM			   = 25;
		public const int TYPE_INVEST_LIST		   = 26;
		public const int TYPE_INVEST_INFO		   = 27;
		public const int TYPE_UPKEEP			   = 28;
		public const int TYPE_NEW_CUSTOMER		   = 29;
		public const int TYPE_FACILITY_GROUP_LIST  = 30;
		public const int TYPE_FACILITY_LIST		   = 31;
		public const int TYPE_LODGING_GROUP_LIST   = 32;
		public const int TYPE_LODGING_LIST		   = 33;
		public const int TYPE_MOOD_TOP10		   = 34;
		public const int TYPE_DICTIONARY		   = 35;
		public const int TYPE_SORT_MENU			   = 36;
		public const int TYPE_CRUISE_PLAN		   = 37;
		public const int TYPE_CRUISE_PLAN_CHANGE   = 38;
		public const int TYPE_PEOPLE			   = 39;
		public const int TYPE_SPSET_LIST		   = 40;
		public const int TYPE_DIPLOMATIC_RELATIONS = 41;
		public const int TYPE_INDUSTRY_SELECT	   = 42;
		public const int TYPE_INDUSTRY_RESULT	   = 43;
		public const int TYPE_EXCURSION_RESULT	   = 44;
		public const int TYPE_COUNTRY_LIST 		   = 45;
		public const int TYPE_COUNTRY 			   = 46;
		public const int TYPE_CRUISE_COUNTRY_SELECT= 47;
		public const int TYPE_OPEN_COUNTRY_SELECT  = 48;
		public const int TYPE_SAVE_OR_PHOTO 	   = 49;
		public const int TYPE_GUIDEBOOK 		   = 50;
		public const int TYPE_START_COUNTRY_SELECT = 51;
		public const int TYPE_NEW_DANCE 		   = 52;
		public const int TYPE_DISPATCH_SELECT 	   = 53;
		public const int TYPE_THEATER_DICTIONARY   = 54;

		// [ SubForm.arg1 ]
		public const int EVENT_EXPL_CRUISEPLAN_FROM = 229;
		public const int EVENT_EXPL_CRUISEPLAN_TO = 230;
		public const int EVENT_COMPLETE_TOUR = 231;
		
        // MENU
        private const int MENU_SYSTEM     = 0;
        /// <summary>
        /// Each MENU_ code from 0 to 31 matches the position of its label in MENU_STR, which has 32
        /// entries; the inline comments at MENU_COUNTRY (28) and MENU_THEATER (31) confirm the
        /// alignment.
        /// </summary>
        private const int MENU_SAVE       = 1;
		private const int MENU_CONFIG     = 2;
        private const int MENU_TUTORIAL   = 3;
        private const int MENU_RANKING    = 4;
        private const int MENU_EXIT       = 5;
        private const int MENU_CONTINUE   = 6;
		private const int MENU_NEWGAME    = 7;
		private const int MENU_DELETE     = 8;
		private const int MENU_BUILD      = 9;
		private const int MENU_INFO       = 10;
		private const int MENU_HOTEL_INFO = 11;
		private const int MENU_REPORT     = 12;
		private const int MENU_CUSTOMER   = 13;
		private const int MENU_PURCHASE   = 14;
		private const int MENU_INVEST	  = 15;
		private const int MENU_ITEM	      = 16;
		private const int MENU_TITLE	  = 17;
		private const int MENU_GUIDEBOOK  = 18;
		private const int MENU_FACILITY_LIST  = 19;
		private const int MENU_CUSTOMER_LIST  = 20;
		private const int MENU_DICTIONARY  = 21;
		private const int MENU_SORT_POPULARITY  = 22;
		private const int MENU_SORT_MOOD  = 23;
		private const int MENU_SORT_CHARGE = 24;
		private const int MENU_SORT_VISITOR  = 25;
		private const int MENU_SORT_PROFIT  = 26;
		private const int MENU_CRUISE  = 27;
		private const int MENU_COUNTRY  = 28;
		private const int MENU_CLUB = 29;
		private const int MENU_MAP = 30;
		private const int MENU_THEATER = 31;
		
		/// <summary>
		/// The tab separates two button labels, because InitDialog splits the button string on
		/// "\t"; this constant therefore yields a two-button dialog with labels at indices 0 and 1.
		/// </summary>
		public const string BUTTONSTR_HAI_IIE = "是\t否"; 
		
		/// <summary>
		/// The table has 55 three-int rows, the same count as the TYPE_ codes 0 through 54; row 12
		/// is left as new int[3], so it is all zeros.
		/// </summary>
		private static readonly int[][] configData_ = new int[][]{
			new int[]{ 0,  0, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 7,  3,  3 },
			new int[]{ 0,  3,  3 },
			new int[]{10,  3,  3 },
			new int[]{ 0,  0, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  0, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  0, 13 },
			new int[]{ 0,  3,  0 },
			new int[3],
			new int[]{ 0,  0, 13 },
			new int[]{ 0,  3,  0 },
			new int[]{ 0,  3,  0 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  0, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  0, 13 },
			new int[]{ 0,  0, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  0, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{12,  3, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 3,  3,  0 },
			new int[]{ 0,  3, 13 },
			new int[]{20,  9, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  0, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  0, 13 },
			new int[]{ 0,  0, 26 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 6,  3, 13 },
			new int[]{ 0,  0, 13 },
			new int[]{ 7,  3, -65 },
			new int[]{ 0,  0, 13 },
			new int[]{ 0,  3, 13 },
			new int[]{ 0,  0, 13 },
			new int[]{ 15,  0, 13 },
			new int[]{ 0,  3, 13 }
		};
		
		/// <summary>
		/// These seven indices, 0 to 6, address all five per-setting arrays below, each of which
		/// has exactly seven entries; a new setting needs an entry appended to every one of them in
		/// the same position.
		/// </summary>
		internal static readonly int CONFIG_QUALITY    = 0;
		internal static readonly int CONFIG_TIMEZONE   = 1;
		internal static readonly int CONFIG_SPEED      = 2;
		internal static readonly int CONFIG_BGM        = 3;
		internal static readonly int CONFIG_SE         = 4;
		internal static readonly int CONFIG_CURRENCY   = 5;
		internal static readonly int CONFIG_ORIENTATION = 6;
		
		/// <summary>
		/// The labels are in CONFIG_ index order, as the inline comments mark.
		/// </summary>
		internal static readonly string[] CONFIG_NAMES = new string[]{
			/* CONFIG_QUALITY    */ "画面", 
			/* CONFIG_TIMEZONE   */ "时间特效", 
			/* CONFIG_SPEED      */ "速度", 
			/* CONFIG_BGM        */ "BGM", 
			/* CONFIG_SE         */ "效果音", 
			/* CONFIG_CURRENCY   */ "通货单位", 
			/* CONFIG_ORIENTATION */ "画面旋转"
		};
		
		/// <summary>
		/// Quality, time effect, speed, currency and orientation have two value names each,
		/// matching their CONFIG_VALUE_MAX of 2; BGM and SE have empty name arrays, and their
		/// maximum of 6 has no names to match.
		/// </summary>
		internal static readonly string[][] CONFIG_VALUE_NAMES = new string[][]{
			new string[]{ "画质优先", "速度优先" },
			new string[]{ "有效", "无效" },
			new string[]{ "高速","普通" },
			new string[0],
			new string[0],
			new string[]{ "元","美元"},
			new string[]{ "自动","固定" },
		};
		
		internal static readonly int[] CONFIG_VALUES = new int[]{
			0x060000,
			0x0C0000,
			0x070000,
			0x080000,
			0x090000,
			0x0A0000,
			0x0B0000
		};
		
		/// <summary>
		/// Only the first three settings (quality, time effect, speed) are flagged true.
		/// </summary>
		internal static readonly bool[] CONFIG_VALUE_REVERSE = new bool[]{
			true,
			true,
			true,
			false,
			false,
			false,
			false
		};
		
		/// <summary>
		/// The two-choice settings have a maximum of 2 and the two sound settings a maximum of 6,
		/// one entry per CONFIG_ index.
		/// </summary>
		internal static readonly int[] CONFIG_VALUE_MAX = new int[]{
			2,
			2,
			2,
			6,
			6,
			2,
			2
		};
		
		/// <summary>
		/// This table is indexed by the private MENU_ codes, so its order must not change unless
		/// those codes change with it.
		/// </summary>
		private static readonly string[] MENU_STR = {
			"系统",
			"保存",
			"变更设定",
			"游戏方法",
			"高分记录",
			"游戏结束",
			"继续游戏",
			"从头开始",
			"删除存档",
			"建筑",
			"情报",
			"客船情报",
			"收支报告",
			"顾客阶层",
			"购买",
			"投资",
			"道具",
			"返回标题",
			"指南",
			"设施一览",
			"乘船一览",
			"相性辞典",
			"品质",
			"魅力",
			"收费",
			"使用",
			"利润",
			"游轮计划",
			"外国",				// MENU_COUNTRY
			"顾客情报",
			"船内地图",
			"剧场辞典"			// MENU_THEATER
		};
		
		/// <summary>
		/// POINT_ADD, POINT_MUL, POINT_STR and POINT_LINES each have 11 entries, indexed by
		/// POINT_MONEY through POINT_TOTAL2; POINT_END (11) equals that count. Index 5 and index
		/// 10, the two subtotal rows, are the only entries with 1000000 here and 1 in POINT_MUL.
		/// </summary>
		private static readonly int[] POINT_ADD = {
			/* 0 */ 400,
			/* 1 */ 400,
			/* 2 */ 400,
			/* 3 */ 400,
			/* 4 */ 400,
			/* 5 */ 1000000,
			
			/* 6 */ 400,
			
			/* 7 */ 400,
			/* 8 */ 400,
			/* 9 */ 400,
			/* 10 */ 1000000
		};
		
		/// <summary>
		/// The multipliers line up with POINT_ADD by index; for example, row 8 (countries) pairs
		/// 400 with 3500.
		/// </summary>
		private static readonly int[] POINT_MUL = {
			/* 0 */ 1,
			/* 1:*800 */ 800,
			/* 2:*300 */ 300,
			/* 3:*350 */ 350,
			/* 4:*10 */ 10,
			/* 5 */ 1,
			
			/* 6:*100 */ 100,
			
			/* 7:*3 */ 3,
			/* 8:*3500 */ 3500,
			/* 9:*90 */ 90,
			/* 10 */ 1
		};
		
		/// <summary>
		/// Each label has one "&lt;0&gt;" slot, which suggests a number is formatted into it per
		/// row.
		/// </summary>
		private static readonly string[] POINT_STR = {
			/* 0 */ "最终资金  <0>",
			/* 1 */ "相性辞典  <0>个",
			/* 2 */ "投资      <0>种",
			/* 3 */ "顾客阶层      <0>种",
			/* 4 */ "来客      <0>人",
			/* 5 */ "小计 <0>P",
			
			/* 6 */ "粉丝数  <0>pt",
			
			/* 7 */ "审查合计  <0>点",
			/* 8 */ "已开放国家  <0>个",
			/* 9 */ "最高魅力  <0>  ",
			/* 10 */ "合计 <0>P !!"
		};

		/// <summary>
		/// The values 6 and 11 equal POINT_POPULARITY and POINT_END.
		/// </summary>
		private static readonly int[] POINT_PAGE = {
			6,
			11
		};
		
		/// <summary>
		/// Most rows use one line; money (0) and best mood (9) take 2, and popularity (6) takes 6.
		/// </summary>
		private static readonly int[] POINT_LINES = {
			/* 0 */ 2,
			/* 1 */ 1,
			/* 2 */ 1,
			/* 3 */ 1,
			/* 4 */ 1,
			/* 5 */ 1,
			
			/* 6 */ 6,
			
			/* 7 */ 1,
			/* 8 */ 1,
			/* 9 */ 2,
			/* 10 */ 1
		};
		
		// [ SELECT CONSTANTS ]
		public const int TITLE_HEIGHT = 16;
		
		// [ SHOW CONSTANTS ]
		private const int SHOW_UPKEEP_H          = 7;
		/// <summary>
		/// These are the row counts for the named list views; SHOW_PORT_LIST_W is the one width in
		/// the group.
		/// </summary>
		private const int SHOW_TRADE_H           = 5;
		private const int SHOW_INVEST_H          = 6;
		private const int SHOW_BUILD_RECORD_H    = 6;
		private const int SHOW_CUSTOMER_TARGET_H = 5;
		private const int SHOW_BUILD_ITEM_H      = 7;
		private const int SHOW_ITEM_H            = 5;
		private const int SHOW_ACTREC_H          = 7;
		private const int SHOW_FACILITY_H        = 7;
		private const int SHOW_LODGING_H         = 7;
		private const int SHOW_MOOD10_H          = 7;
		private const int SHOW_COMBINATION_H     = 7;
		private const int SHOW_LOG_H             = 7;
		private const int SHOW_PEOPLE_H          = 4;
		private const int SHOW_BUILD_DEAL_H      = 7;
		private const int SHOW_SPSET_LIST_H      = 6;
		private const int SHOW_PORT_LIST_W       = 3;
		private const int SHOW_LOCATION_H        = 7;
		private const int SHOW_COUNTRY_LIST      = 6;
		
		// [ EVENT ]
		public const int EVENT_HAPPY   = 0;
		/// <summary>
		/// EVENT_END (4) follows the four event kinds 0 to 3, so it can serve as their count.
		/// </summary>
		public const int EVENT_UNHAPPY = 1;
		public const int EVENT_SPECIAL = 2;
		public const int EVENT_SHIP    = 3;
		public const int EVENT_END     = 4;
		
		/// <summary>
		/// The groups reuse values, for example RESHAPPY_SEB_CHARA and RESSPECIAL_SEB_BOX are both
		/// 1, so each prefix is its own numbering.
		/// </summary>
		private const int RESHAPPY_SEB_BG          = 0;
		private const int RESHAPPY_SEB_CHARA       = 1;
		private const int RESSPECIAL_SEB_BOX       = 1;
		private const int RESSPECIAL_SEB_MINIHAPPY = 2;
		private const int RESSHIP_SEB_BG           = 0;
		private const int RESSHIP_SEB_PORT         = 1;
		private const int RESSHIP_SEB_SHIP         = 2;
		private const int RESSHIP_SEB_WAVE         = 3;
		private const int RESSHIP_SEB_SHIP_CHARA0  = 4;
		private const int RESSHIP_SEB_SHIP_CHARA1  = 5;
		private const int RESSHIP_SEB_SHIP_CHARA2  = 6;
		private const int RESSHIP_SEB_SHIP_THROW   = 7;
		
		// [ NEWS ]
		private const int NEWS_LINES = 6;
		
		// [ POINT ]
		private const int POINT_MONEY        = 0;
		/// <summary>
		/// POINT_END (11) is one past the last row and equals the length of the POINT_ tables.
		/// </summary>
		private const int POINT_COMBINATION  = 1;
		private const int POINT_INVESTS      = 2;
		private const int POINT_CUSTOMERTYPE = 3;
		private const int POINT_CUSTOMERS    = 4;
		private const int POINT_TOTAL1       = 5;
		private const int POINT_POPULARITY   = 6;
		private const int POINT_EXAM         = 7;
		private const int POINT_COUNTRY      = 8;
		private const int POINT_MOOD         = 9;
		private const int POINT_TOTAL2       = 10;
		private const int POINT_END          = 11;
		
		// [ BUILD CATEGORY ]
		private const int BCATEGORY_ENVIRONMENT = 0;
		/// <summary>
		/// BCATEGORY_END (3) counts the three build categories.
		/// </summary>
		private const int BCATEGORY_WORKSHOP    = 1;
		private const int BCATEGORY_SIGHTSEEING = 2;
		private const int BCATEGORY_END         = 3;
		
		// [ BUILD INFO PAGE ]
		public const int BUILDINFOPAGE_DEFAULT  = 0;
		/// <summary>
		/// BUILDINFOPAGE_END (7) is one past the last page code.
		/// </summary>
		public const int BUILDINFOPAGE_DEAL     = 1;
		public const int BUILDINFOPAGE_SPECIAL  = 2;
		public const int BUILDINFOPAGE_AFFINITY = 3;
		public const int BUILDINFOPAGE_RECORD   = 4;
		public const int BUILDINFOPAGE_ITEM     = 5;
		public const int BUILDINFOPAGE_MOOD     = 6;
		public const int BUILDINFOPAGE_END      = 7;
		
		// [ BUILDUP MODE ]
		public const int BUILDUPMODE_SELECT  = 0;
		public const int BUILDUPMODE_POWERUP = 1;
		
		// [ HOTEL INFO PAGE ]
		public const int HOTELINFOPAGE_MAIN   = 0;
		/// <summary>
		/// HOTELINFOPAGE_END (2) counts the two hotel pages.
		/// </summary>
		public const int HOTELINFOPAGE_REPORT = 1;
		public const int HOTELINFOPAGE_END    = 2;
		
		
		// [ FIELD ]
		public int dialogId_ = -1;
		
		public int result_ = -1;
		
		// DIALOG が hide されたときに非アクティブでも
		// hide するとき true		[ダイアログ連続問題の解決]
		public bool untilActiveHide_;
		private AppData apdat_ = null;
		private Canvas canvas_ = null;
		
		private FormManager formMan_;
		
		/// <summary>
		/// type_ is set by every factory and is the only value ToString reports.
		/// </summary>
		public int type_;
		
		private int scrollMaximum_;		// スクロール可能量
		private int scrollValue_;			// 現在位置
		
		// SELECT
		private int select_;
		/// <summary>
		/// Every factory shown sets x_ and y_ to 0; only the three-argument constructor sets them
		/// from arguments.
		/// </summary>
		private int x_;
		private int y_;
		private int loopCounter_;		// ループ回数
		private int frame_;
		private int frame2_;
		private int frame3_;
		private TextLayout textLay_;
		private int[][] menus_;
		/// <summary>
		/// InitDialog fills this by splitting the button string on tabs.
		/// </summary>
		private string[] selectButtons_;
		
		public int value1_;
		public int value2_;
		public int value3_;
		public int mode_;
		private const int DICTIONARY_SPEED = 30;
		
		// DIALOG
		private string text_;
		
		// TALK
		private string[] textAry_;
		/// <summary>
		/// textIdx_ is an index into textAry_; both talk factories start it at 0 and load
		/// textAry_[0] into textLay_.
		/// </summary>
		private int textIdx_;
		
		/// <summary>
		/// pagesNum_ is computed only by the news factories, from the laid-out text height.
		/// </summary>
		private int pagesNum_;
		public int page_;
		public int humanCharaIndex_;
		private SubForm dialog_;
		private string talkArg_;
		/// <summary>
		/// nextIndex_ comes from the second tab field in the message-text talk factory, and is -1
		/// in the overload that takes a character index.
		/// </summary>
		private int nextIndex_;
		
		public int humanIndex_;
		public Human human_;
		public MapChip mapchip_;
		public ItemData item_ = null;
		public Character chara_ = null;
		public ChipModel chipModel_ = null;
		public InvestData invest_ = null;
		public int buildFrame_;
		public int workerFrame_;
		
		private bool link_ = false;
		
		public int[] list1_;
		public int[] list2_;
		public int[] list3_;
		public int[][] qlist1_;
		public Vector ary1_;
		public Vector ary2_;
		public Vector ary3_;
		public bool[] selectList_;
		
		public DelayEvent delayEvent_;
		
		// EVENT
		private int[] eventIds_;
		private int[] eventAnim_;
		private string[] eventTexts_;
		private int jingle_;
		
		private ResourceManager[] resEvents_;
		
		// NEWS
		private int saveState_;
		private string[] edItems_;
		private long[] edPoints_;
		private long[] edEffectPoints_;
		
		private int buildCategory_;
		private int[][][] buildList_;
		
		public int[] buildInfoPages_;
		
		public int arg1_;
		public int arg2_;
		public int wait_;
		private bool inputMode_;
		private int inputFig_;
		public int buildupMode_;
		public int buildupValue_;
		private bool makeChartResource_;
		public long touchInvalidTime_;
		
		//----------------------------------------------
		//	SubForm.SubForm
		//----------------------------------------------
		public SubForm() : base(4)
		{
			// type_ stays at its default of 0 (TYPE_TALK) here, so a caller must set it, as
			// MakeDialog and the talk and event factories do.
			untilActiveHide_ = true;
		}
		
		//----------------------------------------------
		//	SubForm.SubForm
		//----------------------------------------------
		public SubForm(int type) : base(4)
		{
			type_ = type;
			
			select_ = 0;
			
			untilActiveHide_ = true;
		}
		
		//----------------------------------------------
		//	SubForm.SubForm
		//----------------------------------------------
		public SubForm(int type, int x, int y) : base(4)
		{
			// This is the only constructor that takes a position; x_ and y_ otherwise stay 0.
			type_ = type;
			x_ = x;
			y_ = y;
			
			select_ = 0;
			
			untilActiveHide_ = true;
		}
		
		//----------------------------------------------
		//	SubForm. ToString
		//----------------------------------------------
		public override string ToString()
		{
			// The result is the numeric type code, not a name; for example, a dialog prints
			// "SubForm:1".
			return "SubForm:" + type_;
		}
		
		//----------------------------------------------
		//	public static SubForm MakeDialog
		//----------------------------------------------
		public static SubForm MakeDialog(string text, string buttons)
		{
			SubForm dialog = new SubForm();
			// type_ is set before InitDialog runs; InitDialog never touches type_, so the order
			// does not matter for it.
			dialog.type_ = TYPE_DIALOG;
			dialog.InitDialog(text, buttons);
			return dialog;
		}
		
		//----------------------------------------------
		//	public void SubForm.InitDialog
		//----------------------------------------------
		public void InitDialog(string text, string buttons)
		{
			// InitDialog is public and resets position, selection, text and buttons, so it can
			// reinitialise an existing instance.
			x_ = 0;
			y_ = 0;
			
			select_ = 0;
			text_ = text;
			// A button string of length 0 is replaced by the single label "了解", so the dialog gets
			// one button.
			if(StringEx.Length(buttons) == 0)
				buttons = "了解";
			// For example, BUTTONSTR_HAI_IIE gives two entries here, while the "了解" default gives
			// one.
			selectButtons_ = StringUtil.Split(buttons, "\t");
		}
		
		//----------------------------------------------
		//	public static SubForm MakeDialog
		//----------------------------------------------
		public static SubForm MakeDialog(string text)
		{
            // string.Empty is passed so that InitDialog substitutes the single default button.
            SubForm dialog = MakeDialog(text, string.Empty);
			return dialog;
		}
		
		//----------------------------------------------
		//	public static SubForm MakeDialog
		//----------------------------------------------
		public static SubForm MakeDialog(string text, string buttons, int defaultSelect)
		{
			SubForm dialog = MakeDialog(text, buttons);
			// This must come after MakeDialog, because InitDialog resets select_ to 0; set any
			// earlier, the value would be lost.
			dialog.select_ = defaultSelect;
			return dialog;
		}
		
		//----------------------------------------------
		//	public static SubForm MakeNoMymenu
		//----------------------------------------------
		public static SubForm MakeNoMymenu(string text)
		{
			// The form is built as an ordinary two-button dialog, then its type_ is replaced, so
			// it keeps the dialog's text and buttons.
			SubForm dialog = SubForm.MakeDialog(text, BUTTONSTR_HAI_IIE);
			dialog.type_ = TYPE_NO_MYMENU;
			return dialog;
		}
		
		//----------------------------------------------
		//	public static SubForm MakeWait
		//----------------------------------------------
		public static SubForm MakeWait(int wait)
		{
			// Only type_ and wait_ are set; everything else keeps its default.
			SubForm dialog = new SubForm(TYPE_WAIT);
			dialog.wait_ = wait;
			return dialog;
		}
		
		//----------------------------------------------
		//	public static SubForm MakeTalkForm
		//----------------------------------------------
		public static SubForm MakeTalkForm(int msgId, string arg)
		{
			// msgId indexes AppData.talks_ directly, and the stored string goes through the same
			// parsing as the string overload.
			return MakeTalkForm(AppData.talks_[msgId], arg);
		}
		
		//----------------------------------------------
		//	public static SubForm MakeTalkForm
		//----------------------------------------------
		public static SubForm MakeTalkForm(string text, string arg)
		{
			// After replacement, the text is tab-separated as character index, next index, then
			// one entry per page. For example, "3\t-1\tHello\tBye" gives character 3, nextIndex_
			// -1 and pages {"Hello","Bye"}. At least three fields are needed, or textAry_[0] below
			// has no entry.
			AppData apdat = AppData.GetInstance();
			
			// StringUtil.Replace is called only when arg is non-null; the unreplaced text is used
			// otherwise.
			if(arg != null)
				text = StringUtil.Replace(text, arg);
			
			string[] texts = StringUtil.Split(text, "\t");
			
			int characterIndex = JInteger.ParseInt(texts[0]);
			// A character index of -1 falls back to save_.ints[8]; if that is also -1, character 0
			// is used. So "-1" with a stored 2 gives 2, and with a stored -1 gives 0.
			if(characterIndex == -1)
				characterIndex = apdat.save_.ints[8];
			
			if(characterIndex == -1)
				characterIndex = 0;
			
			Character chara = apdat.characters_[characterIndex];
			
			SubForm talk = new SubForm();
			talk.talkArg_ = arg;
			talk.type_ = TYPE_TALK;
			talk.x_ = 0;
			talk.y_ = 0;
			talk.select_ = 0;
			talk.humanCharaIndex_ = characterIndex;
			talk.nextIndex_ = JInteger.ParseInt(texts[1]);
			// The first two header fields are dropped, so a text with n tab fields yields n - 2
			// pages.
			talk.textAry_ = new string[texts.Length - 2];
			JSystem.Arraycopy(texts, 2, talk.textAry_, 0, texts.Length - 2);
			talk.textIdx_ = 0;
			talk.textLay_ = new TextLayout();
			// Both talk factories use the same size, speed, colour and line spacing, so a change
			// here belongs in both.
			talk.textLay_.SetSize(172, 60);
			talk.textLay_.SetSpeed(3000);
			talk.textLay_.SetColor(Graphics.GetColorOfRGB(7, 7, 7));
			talk.textLay_.SetLineSpace(4);
			// Only the first page is loaded into the layout at creation.
			talk.textLay_.SetText(talk.textAry_[talk.textIdx_]);
			return talk;
		}
		
		//----------------------------------------------
		//	public static SubForm MakeTalkForm
		//----------------------------------------------
		public static SubForm MakeTalkForm(int characterIndex, string text, string arg)
		{
			// Unlike the other talk overload, this one parses no header fields: every
			// tab-separated piece is a page, and characterIndex is used as given, with no -1
			// fallback.
			if(arg != null)
				text = StringUtil.Replace(text, arg);
			
			SubForm talk = new SubForm();
			talk.talkArg_ = arg;
			talk.type_ = TYPE_TALK;
			talk.x_ = 0;
			talk.y_ = 0;
			talk.select_ = 0;
			talk.humanCharaIndex_ = characterIndex;
			talk.nextIndex_ = -1;
			talk.textAry_ = StringUtil.Split(text, "\t");
			talk.textIdx_ = 0;
			talk.textLay_ = new TextLayout();
			talk.textLay_.SetSize(172, 60);
			talk.textLay_.SetSpeed(3000);
			talk.textLay_.SetColor(Graphics.GetColorOfRGB(7, 7, 7));
			talk.textLay_.SetLineSpace(4);
			talk.textLay_.SetText(talk.textAry_[talk.textIdx_]);
			return talk;
		}
		
		//----------------------------------------------
		//	public static SubForm MakeEvent
		//----------------------------------------------
		public static SubForm MakeEvent(string eventStr, string arg)
		{
			// Replace is called here even when arg is null, unlike the talk factories. The text is
			// tab-separated entries of the form "id&text"; for example, "2&Hi\t4&End" gives
			// eventIds_ {2,4} and eventTexts_ {"Hi","End"}.
			eventStr = StringUtil.Replace(eventStr, arg);
			
			string[] eventTexts = StringUtil.Split(eventStr, "\t");
			SubForm event_ = new SubForm();
			event_.eventIds_ = new int[eventTexts.Length];
			event_.eventTexts_ = new string[eventTexts.Length];
			for(int i = 0; i < eventTexts.Length; i++)
			{
				// Only the first two "&" columns are read; col[0] must parse as an integer.
				string[] col = StringUtil.Split(eventTexts[i], "&", false, false, false);
				event_.eventIds_[i] = JInteger.ParseInt(col[0]);
				event_.eventTexts_[i] = col[1];
			}
			event_.type_ = TYPE_EVENT;
			event_.x_ = 0;
			event_.y_ = 0;
			event_.select_ = 0;
			// eventAnim_ always gets four zeroed slots, whatever the number of events.
			event_.eventAnim_ = new int[4];
			return event_;
		}
		
		//----------------------------------------------
		//	public static SubForm MakeNews
		//----------------------------------------------
		public static SubForm MakeNews(int id, string arg)
		{
			// The body is AppData.newsTexts_[id] after replacement; the rest matches the string
			// overload line for line.
			AppData apdat = AppData.GetInstance();
			
			string body = StringUtil.Replace(apdat.newsTexts_[id], arg);
			
			SubForm news = new SubForm();
			news.type_ = TYPE_NEWS;
			news.x_ = 0;
			news.y_ = 0;
			news.select_ = 0;
			news.text_ = body;
			news.textLay_ = new TextLayout(false, true);
			// The box height is six rows of 18 minus 2, which is 106.
			news.textLay_.SetSize(146, 6 * 18 - 2);
			news.textLay_.SetColor(Graphics.GetColorOfRGB(37, 35, 54));
			news.textLay_.SetLineSpace(6);
			news.textLay_.SetText(body);
			// GetHeight is read below only after Flush has run on the full text.
			news.textLay_.Flush();
			news.page_ = 0;
			// The rows are (height + 6) / 18, which adds back the 6 line space so that a final
			// line without trailing spacing counts as a full 18-unit row. The pages are that row
			// count divided by 6, rounded up. For example, a height of 226 gives 232 / 18 = 12
			// rows, then (12 + 5) / 6 = 2 pages. A height of 106 gives 1 page, and a height of 0
			// gives 0 rows and 0 pages.
			news.pagesNum_ = (news.textLay_.GetHeight() + 6) / 18;
			news.pagesNum_ = (news.pagesNum_ + 6 - 1) / 6;
			return news;
		}
		
		//----------------------------------------------
		//	public static SubForm MakeNews
		//----------------------------------------------
		public static SubForm MakeNews(string text, string arg)
		{
			// This overload takes the text itself instead of a newsTexts_ index; its layout and
			// paging must stay in step with the id overload.
			text = StringUtil.Replace(text, arg);
			
			SubForm news = new SubForm();
			news.type_ = TYPE_NEWS;
			news.x_ = 0;
			news.y_ = 0;
			news.select_ = 0;
			news.text_ = text;
			news.textLay_ = new TextLayout(false, true);
			news.textLay_.SetSize(146, 6 * 18 - 2);
			news.textLay_.SetColor(Graphics.GetColorOfRGB(37, 35, 54));
			news.textLay_.SetLineSpace(6);
			news.textLay_.SetText(text);
			news.textLay_.Flush();
			news.page_ = 0;
			news.pagesNum_ = (news.textLay_.GetHeight() + 6) / 18;
			news.pagesNum_ = (news.pagesNum_ + 6 - 1) / 6;
			return news;
		}
	}
}

/*
 * Holds the per-character state of a game agent, which is a worker, customer, vehicle or special
 * type: position, smoothed draw position, buildings, queue and target data, a script list and many
 * shared constants. The three-argument constructor calls _init. _init allocates an id from a
 * counter kept in save data and resets the per-character fields. It then calls _setup, which
 * creates a four-slot position history. After that, RecordPosition takes each new position into
 * the history and turns the average of the stored points into the integer drawX_/drawY_. The
 * one-argument constructor only sets the map and -1 defaults, so positionList_ must be allocated
 * before SetPosition or RecordPosition runs.
 */
using java.util;
using bririlin.unity.m3d4.util3d;

namespace game {

public partial class Human {
	public Map
		map_;
	public int
		id_,
		characterIndex_;
	
	/// <summary>
	/// The FLAG_ values are distinct powers of two, 1 through 8192, so they can be OR-ed together
	/// into one int. TYPE_END is one past the last TYPE_ value.
	/// </summary>
	public const int
		TYPE_WORKER		= 0,
		TYPE_CUSTOMER	= 1,
		TYPE_VEHICLE	= 2,
		TYPE_SPECIAL	= 3,
		TYPE_END		= 4,
		EXCHANGE_MAX	= 2,
		FLAG_SWIMSUIT	= 1,
		FLAG_ALREADY_ROOM = 2,
		FLAG_EXIT		= 4,
		FLAG_NIGHTINTEREST = 8,
		FLAG_RUN		= 16,
		FLAG_KFAMILY	= 32,
		FLAG_TRACE		= 64,
		FLAG_RETURN		= 128,
		FLAG_TRUNK		= 256,
		FLAG_FLY		= 512,
		FLAG_CLIMB_HELI	= 1024,
		FLAG_POKER		= 2048, 
		FLAG_NEED_SLEEP	= 4096, 
		FLAG_CLIP		= 8192;
	/// <summary>
	/// Each group here that ends in an _END constant numbers its indices from 0, and the _END value
	/// equals their count. For example, TRACE_MAP to TRACE_DIR are 0 to 4 and TRACE_END is 5.
	/// </summary>
	public const int
		TRACE_MAP		= 0,
		TRACE_DECK		= 1,
		TRACE_X			= 2,
		TRACE_Y			= 3,
		TRACE_DIR		= 4,
		TRACE_END		= 5,
		TRACEINTERVAL	= 6,
		WORKTYPE_EMBARK	= 0,
		WORKTYPE_EXCURSION = 1,
		CUSTOMERTYPE_CRUISE = 0,
		CUSTOMERTYPE_TRAVELER = 1,
		ACTREC_NAME		= 0,
		ACTREC_INTARY	= 1,
		ACTREC_END		= 2,
		ACTRECINT_ID	= 0,
		ACTRECINT_MONEY	= 1,
		ACTRECINT_SATISFACTION = 2,
		ACTRECINT_END	= 3;
	public int
		type_;
	public float
		x_,
		y_;
	public int
		h_,
		deck_;
	public float
		vx_,
		vy_;
	public int
		dir_,
		frame_,
		flag_,
		money_,
		order_,
		headDir_,
		auraLevel_,
		auraTime_,
		exchange_,
		exchangeDecimal_,
		satisfaction_,
		continuousVisit_,
		rope_,
		atriumFromDeck_,
		atriumToDeck_,
		addSatisfactionValue_,
		addSatisfactionFrame_,
		estimation_,
		estimationMax_,
		drawX_,
		drawY_;
	public int[]
		lastOnMapChip_;
	
	public Building
		home_,
		workshop_,
		visit_,
		reserve_;
	public int
		lodgingDaysMax_,
		lodgingDays_,
		wakeupTime_,
		bedtime_,
		inviteInvest_,
		lastVisitModel_,
		visitNode_;
	public bool
		draw_;
	/// <summary>
	/// Every instance gets its own 3-by-9 array when the field is initialised, before any
	/// constructor body runs.
	/// </summary>
	public int[][]
		paintInfo_  = JTool.MakeArray<int[][]>(new int[] { 3, 9 });
	public int
		visitTotalTime_,
		visitTime_,
		traceRecordIndex_,
		traceRecordNum_,
		debug_ = -1;
	public int[][]
		traceRecords_;
	public Human
		follow_;
	public int
		followIndex_;
	private int
		deserializeWorkshopMap_,
		deserializeWorkshop_,
		deserializeHomeMap_,
		deserializeHome_,
		deserializeVisitMap_,
		deserializeVisit_,
		deserializeReserveMap_,
		deserializeReserve_,
		deserializeExcursion_,
		deserializeVehicle_,
		deserializeFollow_;
	public Vector
		followers_;
	private int[]
		deserializeFollowers_;
	public Human
		vehicle_;
	public int[]
		visitWait_;
	public int
		workType_,
		customerType_;
	
	/// <summary>
	/// Command codes run from 0 to 79 with no gaps, so a new code would take 80.
	/// </summary>
	public const int
		SCR_MOVE			= 0,
		SCR_MOVE_STEP		= 1,
		SCR_MOVE_ROUTE		= 2,
		SCR_MOVE_ACL		= 3,
		SCR_ROTATE			= 4,
		SCR_STATE			= 5,
		SCR_REMOVE			= 6,
		SCR_WAIT			= 7,
		SCR_ANIMATION		= 8,
		SCR_FUKIDASHI		= 9,
		SCR_PICK			= 10,
		SCR_PUT				= 11,
		SCR_QUEUE			= 12,
		SCR_RETURN			= 13,
		SCR_CHARA_STATE		= 14,
		SCR_EVENT			= 15,
		SCR_FLAG			= 16,
		SCR_FLAG_ON			= 17,
		SCR_FLAG_OFF		= 18,
		SCR_RECEPTION		= 19,
		SCR_CLEAR_QUEUE		= 20,
		SCR_IDLE			= 21,
		SCR_CHECK_IN		= 22,
		SCR_CHECK_OUT		= 23,
		SCR_SATISFACTION	= 24,
		SCR_ESTIMATION		= 25,
		SCR_SCRIPT_BIND		= 26,
		SCR_ACTION			= 27,
		SCR_SET_VISITTIME	= 28,
		SCR_SET_LODGING_FRAME = 29,
		SCR_DECK_CHANGE		= 30,
		SCR_MAP_CHANGE		= 31,
		SCR_EXCURSION_START	= 32,
		SCR_DUMP_PASSENGER	= 33,
		SCR_EAT				= 34,
		SCR_DRINK			= 35,
		SCR_VENDOR			= 36,
		SCR_READ			= 37,
		SCR_SLOT			= 38,
		SCR_GOLF			= 39,
		SCR_DANCE_SINGLE	= 40,
		SCR_DANCE_PAIR		= 41,
		SCR_TENNIS_SINGLE	= 42,
		SCR_TENNIS_PAIR		= 43,
		SCR_SMOKE			= 44,
		SCR_POKER			= 45,
		SCR_ROULETTE		= 46,
		SCR_VISIT			= 47,
		SCR_SET_VISIT_NODE	= 48,
		SCR_ORDER			= 49,
		SCR_SET_NODE_ARG	= 50,
		SCR_GET_COMMODITY	= 51,
		SCR_REGI			= 52,
		SCR_START_NODE_QUEUE = 53,
		SCR_NODE_QUEUE		= 54,
		SCR_EMBARK			= 55,
		SCR_PAY_VISIT_CHARGE = 56,
		SCR_PAY_VISIT_SATISFACTION = 57,
		SCR_HEAD_DIR		= 58,
		SCR_SET_QUEUE		= 59,
		SCR_AURA			= 60,
		SCR_EXCHANGE_CHECK	= 61,
		SCR_EXCHANGE_CALL	= 62,
		SCR_EXCHANGE_CALL_RECV = 63,
		SCR_EXCURSION_GAUGE = 64,
		SCR_COME_INVITE		= 65,
		SCR_INVITE_FINISH	= 66,
		SCR_ASCEND_DESCENT	= 67,
		SCR_ROPE			= 68,
		SCR_CLIMB_UP		= 69,
		SCR_CLIMB_DOWN		= 70,
		SCR_EXCURSION_WAIT	= 71,
		SCR_EXCURSION_RESULT= 72,
		SCR_IMPRESSION		= 73,
		SCR_CHIMPAN_GOLF	= 74,
		SCR_CHIMPAN_SIT_BANANA=75,
		SCR_CHIMPAN_STAND_BANANA=76,
		SCR_BRIRILIN_STAND_SLEEP=77,
		SCR_BRIRILIN_SIT_SLEEP	= 78,
		SCR_SUNBATH_DRINK	= 79
		;
	/// <summary>
	/// The directions go clockwise from up, 0 to 3. The queue types take 0 to 7.
	/// </summary>
	public const int
		FUKIDASHI_HEIGHT	= 2,
		DIR_UP				= 0,
		DIR_RIGHT			= 1,
		DIR_DOWN			= 2,
		DIR_LEFT			= 3,
		QUEUETYPE_HOME		= 0,
		QUEUETYPE_PICK_PUT	= 1,
		QUEUETYPE_LOBBY_IN	= 2,
		QUEUETYPE_LOBBY_OUT = 3,
		QUEUETYPE_VISIT = 4,
		QUEUETYPE_EMBARK = 5,
		QUEUETYPE_EXCURSION = 6,
		QUEUETYPE_WORKSHOP = 7,
		TARGETTYPE_MODEL	= 0,
		TARGETTYPE_POINT	= 1,
		
		//excursionResult
		EXCUR_HAPPY			= 0,
		EXCUR_EVENT			= 1,
		EXCUR_COUNTRY		= 2,
		EXCUR_WAIT			= 3,
		EXCUR_END			= 4;
	/// <summary>
	/// DEFAULT_SPEED is simply BASE_SPEED, 2.23.
	/// </summary>
	public const float
		BASE_SPEED			= 2.23f,
		
		DEFAULT_SPEED	= BASE_SPEED;
	
	public const int SATISFACTION_RANK_MAX = 5;
	
	/** エクスカーション関連のビルディングが用いるパラメーターの型 */
	public const int EXCURPARAM_QUALITY	= 0x0000,
							EXCURPARAM_CHARGE	= 0x0001,
							EXCURPARAM_AFFINITY	= 0x0002,
							EXCURPARAM_END		= 0x0003;
	public const int
		ATM_MIN	= 5000,
		ATM_RATE	= 20;
	public const int
		ENCHANT_MONEY	= 0,
		ENCHANT_SPEEDUP	= 1;

	/// <summary>
	/// Both statics are reassigned from their singletons by each constructor, so every instance
	/// shares the same two objects.
	/// </summary>
	private static main.AppData apdat_;
	private static bririlin.unity.ui.Canvas canvas_;
	
	/// <summary>
	/// This equals sqrt(605) / 2.23, about 24.60 / 2.23, which is roughly 11.03.
	/// </summary>
	public static readonly float ONESTEP_MOVE_FRAMES = FastMath.Sqrt(605f) / BASE_SPEED;
	
	/// <summary>
	/// This is a mutable static shared by every Human, made as 100 rows of two ints that all start
	/// at zero.
	/// </summary>
	public static int[][]
		TIME = JTool.MakeArray<int[][]>(new int[] { 100, 2 });
	public static readonly int[][]
		TRUNK_POS = { new int[] { 19, 14 }, new int[] { 40, 3 }, new int[] { 15, -6 } };
	
	/// <summary>
	/// The table has 22 rows of six ints each, in the column order given by the comment below.
	/// </summary>
	private static readonly int[][]
		VISIT_PARAM = {
		//人数、遭遇率、滞在時間、建物数、待ち時間、計
		new int[] {136, 90, 100, 16, 0, 180},
		new int[] {134, 100, 20, 20, 0, 180},
		new int[] {129, 100, 100, 18, 0, 270},
		new int[] {76,  100, 100, 14,	0, 240},
		new int[] {16,  100, 100, 1,	150, 540},
		new int[] {77,  30,  100, 1,	150, 540},
		new int[] {56,  70,  100, 2,	150, 450},
		new int[] {4,   100, 100, 1,	10, 450},
		new int[] {133,  40, 100, 1,	300, 630},
		new int[] {138,  20, 100, 1,	150, 630},

		new int[] {3,   100, 100, 1,	0, 540},
		new int[] {65,  100, 100, 2,	0, 540},

		new int[] {131, 100, 100, 2,	100, 450},
		new int[] {132, 100, 50,  1,	100, 540},

		new int[] {30,  90,  100, 2,	50, 360},
		new int[] {55,  100, 70,  1,	100, 540},

		new int[] {53,  100, 50,  1,	200, 450},
		new int[] {31,  100, 40,  1,	300, 540},
		new int[] {54,  80,  100, 2,	200, 360},

		new int[] {58,  40,  100, 2,	100, 360},
		new int[] {59,  30,  100, 1,	150, 540},
		new int[] {60,  20,  100, 1,	150, 540},
	};
	
	public Vector
		actionRecord_;
	
	/** 訪問客の行程内での状態を表す定数（通常） */
	public const int STATE_NORMAL = 0;
	/** 訪問客の行程内での状態を表す定数（隠れモード） */
	public const int STATE_HIDE = 1;
	/** 訪問客の行程内での状態を表す定数（メンテナンス中） */
	public const int STATE_WORKSHOP = 2;
	/** 訪問客の行程内での状態を表す定数（訪問中） */
	public const int STATE_VISIT = 3;
	/** 訪問客の行程内での状態を表す定数（帰宅中） */
	public const int STATE_HOME = 4;
	/** 訪問客の行程内での状態を表す定数（休息中） */
	public const int STATE_SLEEP = 5;
	/** 訪問客の行程内での状態を表す定数（乗船待機中） */
	public const int STATE_EMBARK_WAIT = 6;
	/** 訪問客の行程内での状態を表す定数（下船待機中） */
	public const int STATE_GANGWAYOFF_WAIT = 7;
	/** 訪問客の行程内での状態を表す定数（集合待機中） */
	public const int STATE_EXCURSION_WAIT = 8;
	/** 訪問客の行程内での状態を表す定数（準備完了） */
	public const int STATE_VEHICLE_READY = 9;
	/** 訪問客の行程内での状態を表す定数（乗車中） */
	public const int STATE_RIDE = 10;
	/** 訪問客の行程内での状態を表す定数（エクスカーション中） */
	public const int STATE_EXCURSION_EXEC = 11;
	/** 訪問客の行程内での状態を表す定数（乗船） */
	public const int STATE_EMBARK = 12;
	/** 訪問客の行程内での状態を表す定数（出航待機） */
	public const int STATE_SHIP_WAIT = 13;
	/** 訪問客の行程内での状態を表す定数（出航スタート） */
	public const int STATE_SHIP_SEND_OFF = 14;
	/** 訪問客の行程内での状態を表す定数（ヘリ出発待機） */
	public const int STATE_HOVERING = 15;
	/** 訪問客の行程内での状態を表す定数（降下中） */
	public const int STATE_CLIMB = 16;
	/** 訪問客の行程内での状態を表す定数（ヘリ待機） */
	public const int STATE_HELI_WAIT = 17;
	/** 訪問客の行程内での状態を表す定数（バス発車待機） */
	public const int STATE_BUS_RETURN_READY = 18;
	/** 訪問客の行程内での状態を表す定数（部屋探し） */
	public const int STATE_ROOM_SEARCH = 19;

	/// <summary>
	/// Each constant is the previous one plus one, which gives indices 0 through 5.
	/// </summary>
	public const int VISITP_FACILITY = 0,
							VISITP_MORNING	= VISITP_FACILITY+1,
							VISITP_NIGHT	= VISITP_MORNING+1,
							VISITP_COUNT	= VISITP_NIGHT+1,
							VISITP_GROUP	= VISITP_COUNT+1,
							VISITP_WAIT		= VISITP_GROUP+1;
	
	public int
		state_;
	public int
		fukidashiTime_,
		fukidashiTimeMax_,
		fukidashiNo_,
		fukidashiDelay_,
		drawFukidashiTime_,
		drawFukidashiTimeMax_,
		drawFukidashiNo_;
	public Vector
		script_;
	private int
		overwriteSeb_,
		insertScriptIndex_,
		positionIndex_,
		positionListNum_;
	private float[][] 
		positionList_;
	public int
		queueModelId_,
		queueType_,
		queueXi_,
		queueYi_,
		queueDirection_,
		queueIndex_,
		queueBaseNode_,
		queueThisNode_;
	public int
		targetType_,
		targetMap_,
		targetDeck_,
		targetX_,
		targetY_;
	public data.ChipModel
		targetModel_;
	public int[]
		excursionResult_;
	public int
		paintNum_,
		paintCalcOffsetX_,
		paintCalcOffsetY_,
		headCenterX_,
		headTopY_;
	public Building
		excursion_;
	public int[]
		excursionParam_;
	public int
		paySatisfactionWait_,
		payMoneyWait_,
		clothingWait_,
		enchant_,
		enchantTime_;
	private static int[]
		action_priority;

	/// <summary>
	/// Only the map and the -1 sentinels are set here. script_, positionList_, actionRecord_ and
	/// visitWait_ stay null, and id_ stays 0.
	/// </summary>
	public Human(Map map) {
		apdat_ = main.AppData.GetInstance();
		canvas_ = bririlin.unity.ui.Canvas.GetInstance();

		map_ = map;
		overwriteSeb_ = -1;
		fukidashiNo_ = -1;
		drawFukidashiNo_ = -1;
		insertScriptIndex_ = -1;
		enchant_ = -1;
	}

	public Human(Map map, int type, int charaIndex) {
		apdat_ = main.AppData.GetInstance();
		canvas_ = bririlin.unity.ui.Canvas.GetInstance();
		_init(map, type, charaIndex);
	}
	
	/// <summary>
	/// Both the write index and the count are reset, so RecordPosition averages only this new
	/// point. drawX_/drawY_ then jump straight to it rather than blending with older positions.
	/// </summary>
	public void SetPosition(float x,float y,int dir) {
		x_ = x;
		y_ = y;
		dir_ = dir;
		positionIndex_ = 0;
		positionListNum_ = 0;
		RecordPosition();
	}
	/// <summary>
	/// id_ takes the counter's current value as it stands. The loop then advances the counter until
	/// it holds a value that no Human in allHumans_ uses, leaving that value for the next Human. A
	/// counter that reaches int.MaxValue is set back to 0. The loop only exits once a free value is
	/// found.
	/// </summary>
	private void _init(Map map, int type, int charaIndex) {
		id_ = apdat_.save_.ints[14];
		for(;;) {
			apdat_.save_.ints[14]++;
			if( apdat_.save_.ints[14]>=int.MaxValue )
				apdat_.save_.ints[14] = 0;
			bool result = true;
			for( int a = 0; a < apdat_.allHumans_.Size() && result; a++ ) {
				Human h = (Human)apdat_.allHumans_.ElementAt(a);
				if( h.id_ == apdat_.save_.ints[14] ) {
					result = false;
				}
			}
			if( result )
				break;
		}
		
		// The character entry is read first because money_ further down takes its starting value
		// from it.
		data.Character chara = apdat_.characters_[charaIndex];
		
		map_ = map;
		characterIndex_ = charaIndex;
		fukidashiNo_ = -1;
		drawFukidashiNo_ = -1;
		type_ = type;
		overwriteSeb_ = -1;
		dir_ = DIR_DOWN;
		script_ = new Vector();
		insertScriptIndex_ = -1;
		lodgingDaysMax_ = 0;
		lodgingDays_ = 0;
		inviteInvest_ = -1;
		lastVisitModel_ = -1;
		order_ = -1;
		headDir_ = -1;
		auraLevel_ = 0;
		auraTime_ = -1;
		exchange_ = 0;
		exchangeDecimal_ = 0;
		satisfaction_ = 0;
		money_ = chara.GetMoney();
		rope_ = 0;
		enchant_ = -1;
		
	    ClearQueue();
		ClearTarget();
		ChangeState(STATE_NORMAL);
		actionRecord_ = new Vector();
		// There is one wait slot for each entry in visitModelTable_.
		visitWait_ = new int[apdat_.visitModelTable_.Length];
		_setup();
	}
	
	/// <summary>
	/// Both branches allocate the same four (x, y) slots. The first RecordPosition call stores the
	/// current x_/y_, so drawX_/drawY_ are valid right after construction.
	/// </summary>
	private void _setup() {
		if( type_ == TYPE_VEHICLE )
			positionList_ = JTool.MakeArray<float[][]>(new int[] { 4, 2 });
		else
			positionList_ = JTool.MakeArray<float[][]>(new int[] { 4, 2 });
		
		positionIndex_ = 0;
		positionListNum_ = 0;
		RecordPosition();
	}
	
	private int[] moveStart_tmp = new int[2];
	/// <summary>
	/// positionList_ acts as a ring buffer. The current point is written at positionIndex_, the
	/// stored count is capped at the buffer length, and the index then wraps modulo that length.
	/// </summary>
	public void RecordPosition() {
		positionList_[positionIndex_][0] = x_;
		positionList_[positionIndex_][1] = y_;
		positionListNum_++;
		if( positionListNum_ > positionList_.Length )
			positionListNum_ = positionList_.Length;
		positionIndex_ = (positionIndex_ + 1) % positionList_.Length;
		float x = 0.0f;
		float y = 0.0f;
		// The loop walks backwards from the newest slot. With length 4, after writing slot 3,
		// positionIndex_ is 0, so a=0 reads (0+4-0-1)%4 = 3 and a=1 reads slot 2.
		for( int a = 0; a < positionListNum_; a++ ) {
			x += positionList_[(positionIndex_+positionList_.Length-a-1)%positionList_.Length][0];
			y += positionList_[(positionIndex_+positionList_.Length-a-1)%positionList_.Length][1];
		}
		// The increment above leaves the count at 1 or more here, so the division always happens.
		if( positionListNum_>0 ) {
			x /= positionListNum_;
			y /= positionListNum_;
		}
		// ループでのoutOfRangeがいつのまにやら起きているので、不正に大きい値が来ている場合は
		// 上書きする処理を追加 2008/09/24
		float bailoutDist = 6;
		if(type_ == TYPE_VEHICLE) 
			bailoutDist = 100;
		if((x-x_)<-bailoutDist || bailoutDist < (x-x_)){
			x = x_;
		}
		if((y-y_)<-bailoutDist/2 || bailoutDist/2 < (y- y_)){
			y = y_;
		}
		// Subtracting the truncated value leaves the signed fractional part. Adding or subtracting
		// 1 when that part is at least 0.5 in size, followed by truncation, rounds half away from
		// zero. For example, 3.6 becomes 4.6 and then 4, while -2.5 becomes -3.5 and then -3.
		float distX = x-(int)x;
		if(0.5f<=distX)
			++x;
		if(distX<=-0.5f)
			--x;
		float distY = y - (int)y;
		if(0.5f<= distY)
			++y;
		if(distY<=-0.5f)
			--y;

		drawX_ = (int)x;
		drawY_ = (int)y;
	}
}

}

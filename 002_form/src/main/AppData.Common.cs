using System;
using System.Text;
using java.lang;
using java.util;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using form;
using game;

namespace main
{
	/// <summary>
	/// Fields, tables, construction and the helpers the other parts call.
	/// </summary>
	public partial class AppData
	{
		// ---- constants ----
		public const int SOFT_LABEL_DOWN_RIGHT = 3;
		public const int CHARA_JUDGEMENTS = 10;
		public const int ZORDER_DECK = 50000000;
		public const int FLAG_EXPL_CUSTOMER_FOLLOW = 6;
		public const int CHIP_THEATER = 138;
		public const int CHIP_EXCURSION = 143;
		public const int CHIP_INTERNET = 131;
		public const int CHIP_BEACH_SEA = 160;
		public const int EVENT_ITEM = 103;
		public const int EVENT_FIRST_CARPET_GET = 104;
		public const int EVENT_EXPL_LEVELUP = 105;
		public const int EVENT_COUNTRY_INTRO = 106;
		public const int EVENT_PRESENT_BRIRILIN2 = 219;
		public const int EVENT_CRUISE_BONUS = 240;
		public const int RESGAME_SEB_TENNIS_BALL = 64;
		public const int EVENT_FIRST_GOLF = 222;
		public const int EVENT_SECTION_ROOM_EXP = 200;
		public const int EVENT_FINANCE_INVEST = 226;
		public const int EVENT_BERRY_HINT = 240;
		public const int EVENT_CARPET_DOWN = 250;
		public const int EVENT_SECTION_TOUR_EXP = 190;
		public const int EVENT_CARPET_UP = 240;
		// Sprites drawn by the helpers below (resCom_ icons and aura, resGame_ gadgets and bubbles).
		const int RESCOM_SEB_ICON = 16, RESCOM_SEB_AURA = 91, RESGAME_SEB_GADGET = 89, RESGAME_SEB_FUKIDASHI = 90;
		const int PORT_LENGTH = 400, BODY_SEB_NUM = 100, CHARA_BUS = 9;

		public static bool p904_ = true;
		public static readonly int COLOR_SELECT_BG = Graphics.GetColorOfRGB(255, 230, 150);
		public static readonly int COLOR_COMMAND_BG = Graphics.GetColorOfRGB(90, 160, 240);
		// Up, right, down, left as grid steps (Human.DIR_*).
		public static readonly int[][] DIRECT1 = { new int[] { 0, -1 }, new int[] { 1, 0 }, new int[] { 0, 1 }, new int[] { -1, 0 } };
		// Per rank: stars, rank index, highest total score of the rank.
		public static readonly int[][] EXAM_RANK_PARAM = {
			new int[] { 0, 0, 99 }, new int[] { 1, 1, 199 }, new int[] { 2, 2, 299 },
			new int[] { 3, 3, 399 }, new int[] { 4, 4, 499 }, new int[] { 5, 5, int.MaxValue } };
		public static readonly int[] EXAM_RANK_PRIZE = { 0, 10000, 30000, 50000, 100000, 200000 };
		// Per body sprite: id, ticks per frame, first of a 4-direction group or -1.
		public static readonly int[][] BODY_PARAMS = MakeBodyParams();
		// Per queue type: offsets of the queue slots from the cell in front.
		public static readonly int[][][] QUEUE_OFFSET = MakeQueueOffset();
		// {task time, alpha} points of the theatre dancers' fade.
		public static readonly int[][] DANCER_ALPHA = {
			new int[] { -10000, 0 }, new int[] { 0, 0 }, new int[] { 30, 255 },
			new int[] { 600, 255 }, new int[] { 630, 0 }, new int[] { 10000, 0 } };
		// BGM tracks: at sea, in port, at night.
		public readonly int[] BGM = { 0, 1, 2 };

		// Default save tables (Property copies them).
		public static readonly Property[] defSaveP_ = { new Property(new Property[0], new int[0], new long[0], new string[0], new byte[0][]) };
		public static readonly int[] defSaveI_ = MakeDefSaveI();
		public static readonly long[] defSaveL_ = { 1000000, 0, 0, 0 };
		public static readonly string[] defSaveS_ = { "", "", "", "", "", "", "", "" };
		public static readonly byte[][] defSaveB_ = MakeBins(20);

		// String tables.
		public static string[] talks_;
		public static string[] softLabels_;

		// ---- state ----
		static AppData instance_;
		static System.Random random_ = new System.Random();

		public Property save_;
		public Property sysSave_;
		public Map[] maps_ = new Map[2];
		public int currentSaveSlot_;
		public Canvas canvas_;
		public string platform_;
		public GameForm frmGame_;

		public ChipModel[] chipModels_;
		public int[] haveChipModels_;
		public Character[] characters_;
		public string[][] characterSource_;
		public CountryData[] countryData_;
		public ItemData[] itemData_;
		public InvestData[] investData_;
		public AreaData[] areaData_;
		public ExcursionEventData[] excursionEventData_;
		public EventData[] eventData_;
		public EventData[] updateEventData_;
		public BonusData[] bonusData_;
		public RankData[] rankData_;
		public AffinityData[] affinityData_;
		public string[] eventMsgs_;
		public string[] newsTexts_;
		public string[] newsTitles_;
		public string[] manualTexts_;
		public int[] visitModelTable_;
		public int[] bodyHeadHeight_;

		public ResourceManager resCom_, resGame_, resChip_, resHull_, resEmblem_, resVehicle_, resSound_, resChart_, resBody_, resHead_;
		public Image[] imgSeaPattern_;

		public int[] eventNum_;
		public int[] cruisePlan_;
		public Vector popupMessages_ = new Vector();
		public Vector popupScriptBuffer_ = new Vector();
		public Vector delayEvents_ = new Vector();
		public Vector customerTask_ = new Vector();
		public Vector allHumans_ = new Vector();
		public Vector destructSmokes_ = new Vector();
		public Vector effect_ = new Vector();
		public Vector lodgingLog_ = new Vector();
		public Vector strTable_ = new Vector();
		public long[][][] recordReports_ = JTool.MakeArray<long[][][]>(2, 2, 8);

		public int[] greatestExamScore_ = new int[4], greatestExamRank_ = new int[4];
		public int[] examScore_ = new int[4], examMaxScore_ = new int[4], sectionCount_ = new int[4];
		public int[] examVoteCount_;
		public int[][] sectionLatestExam_ = JTool.MakeArray<int[][]>(4, 4);
		public int examSection_ = 1, examChara_;
		public ExamLogRecord[] examLog_ = new ExamLogRecord[3];

		public int scriptArgCharacter_ = -1, scriptArgCountry_ = -1;
		public long scriptArgEstimation_;
		public int[] scriptArgInts_;
		public string scriptArgStrings_ = "";
		public MapChip scriptArgMapChip_;
		public int scriptArgVisitMoney_ = -1, scriptArgVisitSatisfaction_ = -1;

		public int DrawZSortObjectsDepthLayer_ = -1;
		int saveLine_;
		int[][][] gameObjects_ = { new int[0][], new int[0][] };
		int[] gameObjectSize_ = new int[2];
		int[] crossPointTmp_ = new int[2];
		int[][] crossPoint2Tmp_ = { new int[2], new int[2] };
		int[] getCellCenter_tmp = new int[2], getIsometricView_tmp = new int[2], transormTopView_tmp = new int[2];
		int[] transormIsometricView_tmp = new int[2], rotatePoint_tmp = new int[2], getNearNeighborNode_list = new int[2];
		int[] getOrderPosition_tmp = new int[3], getOrderNodePosition = new int[3];
		int[] getContainRect_tmp = new int[4], getEvenlyDivisionArea_tmp_ = new int[2];

		// ---- construction ----
		AppData()
		{
		}

		public static AppData GetInstance()
		{
			if (instance_ == null) {
				// The instance is published before loading, because the data classes and the game
				// form read it while they are built.
				instance_ = new AppData();
				instance_.Load();
			}
			return instance_;
		}

		void Load()
		{
			canvas_ = Canvas.GetInstance();
			platform_ = UnityEngine.SystemInfo.deviceModel ?? "";

			RecordStore rs = null;
			JarInflater ar = null;
			try {
				rs = RecordStore.OpenRecordStore(1);
				ar = new JarInflater(rs.ReadRecord(9));
				EventData.stringTable_ = LoadStrings(ar, "eventstr.txt");
				talks_ = LoadStrings(ar, "talk.txt");
				softLabels_ = LoadStrings(ar, "softlabel.txt");
				eventMsgs_ = LoadStrings(ar, "eventmsg.txt");
				newsTexts_ = LoadStrings(ar, "news.txt");
				manualTexts_ = LoadStrings(ar, "manual.txt");
				chipModels_ = LoadTable(ar, "chipmodel.txt", (i, c) => new ChipModel(i, c));
				characterSource_ = LoadRows(ar, "character.txt");
				countryData_ = LoadTable(ar, "country.txt", (i, c) => new CountryData(i, c));
				itemData_ = LoadTable(ar, "item.txt", (i, c) => new ItemData(i, c));
				investData_ = LoadTable(ar, "invest.txt", (i, c) => new InvestData(i, c));
				areaData_ = LoadTable(ar, "area.txt", (i, c) => new AreaData(i, c));
				excursionEventData_ = LoadTable(ar, "excursion.txt", (i, c) => new ExcursionEventData(i, c));
				eventData_ = LoadTable(ar, "event.txt", (i, c) => new EventData(i, c));
				bonusData_ = LoadTable(ar, "bonus.txt", (i, c) => new BonusData(i, c));
				rankData_ = LoadTable(ar, "rank.txt", (i, c) => new RankData(i, c));
				affinityData_ = LoadTable(ar, "affinity.txt", (i, c) => new AffinityData(i, c));
			} finally {
				if (ar != null) {
					ar.Close();
				}
				if (rs != null) {
					rs.CloseRecordStore();
				}
			}
			newsTitles_ = new string[newsTexts_.Length];
			for (int i = 0; i < newsTexts_.Length; i++) {
				int end = newsTexts_[i].IndexOf('\n');
				newsTitles_[i] = end == -1 ? newsTexts_[i] : newsTexts_[i].Substring(0, end);
			}
			characters_ = new Character[characterSource_.Length];
			for (int i = 0; i < characters_.Length; i++) {
				characters_[i] = new Character(i, characterSource_[i]);
			}

			// Events with a term script are checked every frame by the game form.
			Vector update = new Vector();
			for (int i = 0; i < eventData_.Length; i++) {
				if (eventData_[i] != null && eventData_[i].termsScript_ != null) {
					update.AddElement(eventData_[i]);
				}
			}
			updateEventData_ = new EventData[update.Size()];
			for (int i = 0; i < updateEventData_.Length; i++) {
				updateEventData_[i] = (EventData)update.ElementAt(i);
			}
			Vector models = new Vector();
			for (int i = 0; i < chipModels_.Length; i++) {
				if (chipModels_[i] != null) {
					models.AddElement(new JInteger(i));
				}
			}
			visitModelTable_ = IntegerVectorToIntAry(models);
			bodyHeadHeight_ = new int[BODY_SEB_NUM];
			for (int i = 0; i < bodyHeadHeight_.Length; i++) {
				bodyHeadHeight_[i] = 24;
			}

			resCom_ = LoadResource(20);
			resGame_ = LoadResource(21);
			resChip_ = LoadResource(22);
			resHull_ = LoadResource(23);
			resEmblem_ = LoadResource(24);
			resVehicle_ = LoadResource(25);
			resSound_ = LoadResource(26);
			resBody_ = LoadResource(27);
			resHead_ = LoadResource(28);

			haveChipModels_ = new int[chipModels_.Length];
			examVoteCount_ = new int[chipModels_.Length];
			eventNum_ = new int[eventData_.Length];
			for (int i = 0; i < examLog_.Length; i++) {
				examLog_[i] = new ExamLogRecord();
			}
			LoadSystem();
			frmGame_ = new GameForm();
		}

		ResourceManager LoadResource(int record)
		{
			ResourceManager res = new ResourceManager();
			res.Load(RecordStore.ReadRecord(1, record), 7);
			return res;
		}

		/// <summary>Rows of a table file: TAB columns, '#' comments and blank lines skipped, row index = id in column 0.</summary>
		string[][] LoadRows(JarInflater ar, string name)
		{
			string[] lines = Encoding.UTF8.GetString(ar.GetData(name)).Replace("\r", "").Split('\n');
			Vector rows = new Vector();
			int max = -1;
			for (int i = 0; i < lines.Length; i++) {
				if (lines[i].Length == 0 || lines[i][0] == '#') {
					continue;
				}
				string[] cols = lines[i].Split('\t');
				rows.AddElement(cols);
				max = System.Math.Max(max, int.Parse(cols[0]));
			}
			string[][] table = new string[max + 1][];
			for (int i = 0; i < rows.Size(); i++) {
				string[] cols = (string[])rows.ElementAt(i);
				table[int.Parse(cols[0])] = cols;
			}
			return table;
		}

		T[] LoadTable<T>(JarInflater ar, string name, Func<int, string[], T> make) where T : class
		{
			string[][] rows = LoadRows(ar, name);
			T[] table = new T[rows.Length];
			for (int i = 0; i < rows.Length; i++) {
				if (rows[i] != null) {
					table[i] = make(i, rows[i]);
				}
			}
			return table;
		}

		/// <summary>A string table: line n is entry n; "\t" and "\n" are written as escapes.</summary>
		string[] LoadStrings(JarInflater ar, string name)
		{
			string text = Encoding.UTF8.GetString(ar.GetData(name)).Replace("\r", "");
			if (text.EndsWith("\n")) {
				text = text.Substring(0, text.Length - 1);
			}
			string[] lines = text.Split('\n');
			for (int i = 0; i < lines.Length; i++) {
				lines[i] = lines[i].Replace("\\t", "\t").Replace("\\n", "\n");
			}
			return lines;
		}

		static int[][] MakeBodyParams()
		{
			int[][] p = new int[BODY_SEB_NUM][];
			for (int i = 0; i < p.Length; i++) {
				p[i] = new int[] { i, 4, -1 };
			}
			return p;
		}

		static int[][][] MakeQueueOffset()
		{
			int[][][] q = new int[8][][];
			for (int t = 0; t < q.Length; t++) {
				q[t] = new int[8][];
				for (int i = 0; i < q[t].Length; i++) {
					q[t][i] = new int[] { 0, -5 * i };
				}
			}
			return q;
		}

		static int[] MakeDefSaveI()
		{
			int[] ints = new int[100];
			ints[7] = 20;
			ints[8] = -1;
			ints[10] = 1;
			ints[37] = 1;
			ints[42] = -1;
			ints[53] = -1;
			ints[55] = -1;
			ints[67] = 2;
			ints[68] = 1;
			ints[72] = -1;
			return ints;
		}

		static byte[][] MakeBins(int n)
		{
			byte[][] bins = new byte[n][];
			for (int i = 0; i < n; i++) {
				bins[i] = new byte[0];
			}
			return bins;
		}

		/// <summary>
		/// The system save (store 0, record 0): slot summaries, high scores, settings and the
		/// carry-over tables. Start countries and theatre flags are sized to the tables.
		/// </summary>
		void LoadSystem()
		{
			sysSave_ = new Property(new Property[0], new int[16], new long[4], new string[] { "", "", "", "", "", "", "", "", "", "" }, MakeBins(8));
			byte[] data = RecordStore.ReadRecord(0, 0);
			if (data != null && data.Length > 0) {
				sysSave_.Load(data);
			}
			if (sysSave_.bins[3].Length == 0) {
				// A country can be the start when one of its characters is a guide (flag 512).
				sysSave_.bins[3] = new byte[countryData_.Length];
				for (int i = 0; i < characters_.Length; i++) {
					if (characters_[i].Check(512) && characters_[i].hometown_ >= 0 && characters_[i].hometown_ < countryData_.Length) {
						sysSave_.bins[3][characters_[i].hometown_] = 1;
					}
				}
			}
			if (sysSave_.bins[7].Length == 0) {
				sysSave_.bins[7] = new byte[itemData_.Length];
			}
		}

		public void SaveSystem()
		{
			RecordStore rs = RecordStore.OpenRecordStore(0);
			try {
				rs.WriteRecord(0, sysSave_.ToByteArray());
			} finally {
				rs.CloseRecordStore();
			}
		}

		/// <summary>Mode 1 puts every character at the index of its id.</summary>
		public Character[] AdjustDataList(Character[] list, int mode)
		{
			if (mode != 1) {
				return list;
			}
			Character[] sorted = new Character[list.Length];
			for (int i = 0; i < list.Length; i++) {
				sorted[list[i].id_] = list[i];
			}
			return sorted;
		}

		// ---- statics ----
		public static int Random(int n)
		{
			return random_.Next(n);
		}

		public int RandomChoice(int[] weights)
		{
			int total = 0;
			for (int i = 0; i < weights.Length; i++) {
				total += weights[i];
			}
			return RandomChoice(weights, total);
		}

		/// <summary>Picks an index with probability weights[i] / total.</summary>
		public int RandomChoice(int[] weights, int total)
		{
			int r = Random(total);
			for (int i = 0; i < weights.Length; i++) {
				r -= weights[i];
				if (r < 0) {
					return i;
				}
			}
			return weights.Length - 1;
		}

		public static int Clamp(int v, int min, int max)
		{
			return v < min ? min : (v > max ? max : v);
		}

		public static long Clamp(long v, long min, long max)
		{
			return v < min ? min : (v > max ? max : v);
		}

		public static int ClampMin(int v, int min)
		{
			return v < min ? min : v;
		}

		public static long ClampMin(long v, long min)
		{
			return v < min ? min : v;
		}

		public static int ClampMax(int v, int max)
		{
			return v > max ? max : v;
		}

		public static long ClampMax(long v, long max)
		{
			return v > max ? max : v;
		}

		public static int SearchInteger(int[] array, int value)
		{
			for (int i = 0; i < array.Length; i++) {
				if (array[i] == value) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>1234567 gives "1,234,567".</summary>
		public static string CommaSeparate(long value)
		{
			string digits = System.Math.Abs(value).ToString();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < digits.Length; i++) {
				if (i > 0 && (digits.Length - i) % 3 == 0) {
					sb.Append(',');
				}
				sb.Append(digits[i]);
			}
			return (value < 0 ? "-" : "") + sb.ToString();
		}

		public int RoundFloat(float f)
		{
			return (int)System.Math.Floor(f + 0.5f);
		}

		/// <summary>Vertical swing of a point turning on a circle: radius * sin(angle degrees).</summary>
		public int RotaryMotion(int angle, int radius)
		{
			return RoundFloat((float)(System.Math.Sin(angle * System.Math.PI / 180.0) * radius));
		}

		// ---- popups ----
		public void AddPopupMessage(int type, string text)
		{
			AddPopupMessage(type, text, -1, 10, 88, 0);
		}

		public void AddPopupMessage(int type, string text, int id, int fade, int life, int offset)
		{
			AddPopupMessage(type, text, id, fade, life, offset, false, -1, null);
		}

		/// <summary>
		/// Entry: { TextLayout, int[] { type, id, fade, life, offset, count, chara }, int[] values, bool }.
		/// An id other than -1 replaces the popup with the same id.
		/// </summary>
		public void AddPopupMessage(int type, string text, int id, int fade, int life, int offset, bool mark, int chara, int[] values)
		{
			if (id != -1) {
				RemovePopupMessages(id);
			}
			TextLayout layout = new TextLayout();
			layout.SetSize(200, 40);
			layout.SetText(text);
			popupMessages_.AddElement(new object[] { layout, new int[] { type, id, fade, life, offset, 0, chara }, values, mark });
		}

		public void RemovePopupMessages(int id)
		{
			for (int i = popupMessages_.Size() - 1; i >= 0; i--) {
				if (((int[])((object[])popupMessages_.ElementAt(i))[1])[1] == id) {
					popupMessages_.RemoveElementAt(i);
				}
			}
		}

		public object[] GetPopupMessage(int id)
		{
			for (int i = 0; i < popupMessages_.Size(); i++) {
				object[] popup = (object[])popupMessages_.ElementAt(i);
				if (((int[])popup[1])[1] == id) {
					return popup;
				}
			}
			return null;
		}

		/// <summary>Ages every popup by one frame and drops those past their life.</summary>
		public void UpdatePopupMessage()
		{
			for (int i = popupMessages_.Size() - 1; i >= 0; i--) {
				object[] popup = (object[])popupMessages_.ElementAt(i);
				int[] info = (int[])popup[1];
				info[5]++;
				((TextLayout)popup[0]).Frame();
				if (info[5] >= info[3]) {
					popupMessages_.RemoveElementAt(i);
				}
			}
		}

		public bool CheckFukidashiPriority(int id, int current)
		{
			return GetFukidashiPriority(id) >= GetFukidashiPriority(current);
		}

		// ---- events and scripts ----
		public bool CheckAlreadyEvent(int id)
		{
			return eventNum_[id] > 0;
		}

		public SubForm ExecEvent(int id)
		{
			return ExecEvent(id, null, null);
		}

		/// <summary>Counts the event and runs its script; returns the first form it opened.</summary>
		public SubForm ExecEvent(int id, string args, int[] argi)
		{
			eventNum_[id]++;
			if (eventData_[id] == null) {
				return null;
			}
			return ExecuteScript(eventData_[id].execsScript_, true, args, argi, 0);
		}

		public SubForm ExecuteScript(int[] scr, bool popup, string args, int[] argi)
		{
			return ExecuteScript(scr, popup, args, argi, (int[][])null);
		}

		/// <summary>
		/// Runs a whole script from a line. A line {5, wait[, hour]} stops the run and leaves the
		/// rest as a delay event. Returns the first form opened.
		/// </summary>
		public SubForm ExecuteScript(int[][] script, bool popup, string args = null, int[] argi = null, int line = 0)
		{
			if (script == null) {
				return null;
			}
			SubForm first = null;
			for (int i = line; i < script.Length; i++) {
				int[] scr = script[i];
				if (scr != null && scr.Length > 1 && scr[0] == 5) {
					DelayEvent delay = new DelayEvent();
					delay.delayId_ = GetDelayId(script);
					delay.wait_ = scr[1];
					delay.hour_ = scr.Length > 2 ? scr[2] : -1;
					delay.rideChara_ = save_.ints[8];
					delay.args_ = args;
					delay.argi_ = argi;
					delay.line_ = i + 1;
					delayEvents_.AddElement(delay);
					break;
				}
				SubForm sf = ExecuteScript(scr, popup, args, argi, script);
				if (first == null) {
					first = sf;
				}
			}
			return first;
		}

		/// <summary>Adds a value to this period's report: kind 0 income, 1 expense; op the category.</summary>
		public void AddReport(int kind, int op, long value)
		{
			recordReports_[0][kind][op] += value;
		}

		// ---- time ----
		public int GetTime()
		{
			return save_.ints[3];
		}

		public bool CheckNightTime()
		{
			int t = GetTime();
			return t < 6 * 3600 || 18 * 3600 <= t;
		}

		public bool IsTimeEffectEnable()
		{
			return GetQualityLevel() != 0;
		}

		public int GetMainBGM()
		{
			if (save_.ints[42] != -1) {
				return BGM[1];
			}
			return CheckNightTime() ? BGM[2] : BGM[0];
		}

		// ---- people ----
		public Human CreateHuman(Map map, int type, int charaIndex)
		{
			Human human = new Human(map, type, charaIndex);
			allHumans_.AddElement(human);
			map.allHumans_.AddElement(human);
			map.humans_[type].AddElement(human);
			return human;
		}

		public void RemoveHuman(Human human)
		{
			allHumans_.RemoveElement(human);
			human.map_.allHumans_.RemoveElement(human);
			human.map_.humans_[human.type_].RemoveElement(human);
		}

		public Human SearchHuman(int charaIndex, Vector humans)
		{
			for (int i = 0; i < humans.Size(); i++) {
				Human human = (Human)humans.ElementAt(i);
				if (human.characterIndex_ == charaIndex) {
					return human;
				}
			}
			return null;
		}

		/// <summary>Guests on the ship who hold a cabin.</summary>
		public Human[] GetLodgingCustomers()
		{
			Vector list = new Vector();
			Vector humans = maps_[0].humans_[1];
			for (int i = 0; i < humans.Size(); i++) {
				Human human = (Human)humans.ElementAt(i);
				if (human.home_ != null) {
					list.AddElement(human);
				}
			}
			Human[] result = new Human[list.Size()];
			for (int i = 0; i < result.Length; i++) {
				result[i] = (Human)list.ElementAt(i);
			}
			return result;
		}

		public int GetVisitModelTableId(int modelId)
		{
			return SearchInteger(visitModelTable_, modelId);
		}

		/// <summary>Sends a bus to the head of the excursion queue on the port, unless one waits there.</summary>
		public void CallBus()
		{
			Map map = maps_[1];
			if (map == null || map.modelTable_[147].Size() == 0) {
				return;
			}
			for (int i = 0; i < map.humans_[2].Size(); i++) {
				if (((Human)map.humans_[2].ElementAt(i)).state_ == Human.STATE_VEHICLE_READY) {
					return;
				}
			}
			MapChip head = ((Building)map.modelTable_[147].FirstElement()).mapchip_;
			int[] spot = GetCellCenter(head.xi_ + 1, head.yi_ + 1);
			Human bus = CreateHuman(map, 2, CHARA_BUS);
			bus.deck_ = head.deck_;
			bus.SetPosition(spot[0], spot[1], 1);
			bus.ChangeState(Human.STATE_VEHICLE_READY);
		}

		/// <summary>The excursion is over: empty buses on the port leave.</summary>
		public void DepartureSignal()
		{
			if (maps_[1] == null) {
				return;
			}
			Vector vehicles = maps_[1].humans_[2];
			for (int i = vehicles.Size() - 1; i >= 0; i--) {
				Human bus = (Human)vehicles.ElementAt(i);
				if (bus.followers_ == null || bus.followers_.Size() == 0) {
					bus.ReturnExit();
				}
			}
		}

		/// <summary>Records the judge chosen for the exam.</summary>
		public void DispatchJudgement(Character chara)
		{
			examChara_ = chara.id_;
		}

		public Building[] BuildingVectorToArray(Vector v)
		{
			Building[] array = new Building[v.Size()];
			for (int i = 0; i < array.Length; i++) {
				array[i] = (Building)v.ElementAt(i);
			}
			return array;
		}

		/// <summary>
		/// For each building, the chip of its footprint with the cheapest link to the route map.
		/// Buildings out of reach are left out unless all is set.
		/// </summary>
		public MapChip[] AdjustLinkedBuildings(Map map, Building[] buildings, Map.RouteNode[][] nodeMap, bool all)
		{
			Vector chips = new Vector();
			for (int i = 0; i < buildings.Length; i++) {
				if (buildings[i] == null) {
					continue;
				}
				MapChip mc = buildings[i].mapchip_;
				MapChip linked = GetLowestMapChip(map, nodeMap, mc.deck_, mc.xi_, mc.yi_);
				if (linked != null) {
					chips.AddElement(linked);
				} else if (all) {
					chips.AddElement(mc);
				}
			}
			MapChip[] result = new MapChip[chips.Size()];
			for (int i = 0; i < result.Length; i++) {
				result[i] = (MapChip)chips.ElementAt(i);
			}
			return result;
		}

		/// <summary>The index-th theatre programme (item category 8) on hand, or -1.</summary>
		public int GetDanceItem(int index)
		{
			for (int i = 0; i < itemData_.Length; i++) {
				if (itemData_[i] != null && itemData_[i].category_ == 8 && itemData_[i].state_ == 1) {
					if (index-- == 0) {
						return i;
					}
				}
			}
			return -1;
		}

		// ---- exams ----
		public int GetTotalStar()
		{
			int stars = 0;
			for (int i = 0; i < greatestExamRank_.Length; i++) {
				stars += EXAM_RANK_PARAM[greatestExamRank_[i]][0];
			}
			return stars;
		}

		/// <summary>Each star already won adds 10000 to a prize.</summary>
		public int GetPrizeBonus()
		{
			return GetTotalStar() * 10000;
		}

		// ---- finds ----
		public void SetFindItem(int index, bool popup)
		{
			ItemData item = itemData_[index];
			item.ChangeState(1);
			item.new_ = true;
			if (popup) {
				AddPopupMessage(1, MyFormBase.LT("发现了新商品『<co=000080><0></co>』", item.name_));
			}
		}

		public void SetFindInvest(int index, bool popup)
		{
			InvestData invest = investData_[index];
			if (invest.state_ != 0) {
				return;
			}
			invest.ChangeState(1);
			invest.new_ = true;
			if (popup) {
				AddPopupMessage(1, MyFormBase.LT("发现了新的投资项目『<co=000080><0></co>』", invest.name_));
			}
			ExecuteScript(invest.findScript_, popup, null, null, 0);
		}

		/// <summary>
		/// Investments without a find script are open from the start; the others are found by
		/// scripts (opcode 18). id -1 matches every investment.
		/// </summary>
		public void UpdateFindInvest(bool popup, bool once, int id)
		{
			for (int i = 0; i < investData_.Length; i++) {
				if (investData_[i].state_ != 0 || investData_[i].findScript_ != null || (id != -1 && id != i)) {
					continue;
				}
				SetFindInvest(i, popup);
				if (once) {
					break;
				}
			}
		}

		// ---- ports ----
		public int GetStartPort()
		{
			return cruisePlan_[0];
		}

		public bool IsStartPort()
		{
			return save_.ints[42] == GetStartPort();
		}

		public int GetPortInLength()
		{
			return PORT_LENGTH;
		}

		public int GetPortOutLength()
		{
			return PORT_LENGTH;
		}

		/// <summary>
		/// save_.ints[48] is the schedule position: even = at the port cruisePlan_[pos / 2], odd =
		/// sailing to the next one. Empty (-1) plan slots are skipped.
		/// </summary>
		public void MoveNextSchedule()
		{
			save_.ints[48] = NextSchedule(save_.ints[48]);
		}

		int NextSchedule(int pos)
		{
			int len = cruisePlan_.Length * 2;
			pos = (pos + 1) % len;
			for (int i = 0; i < len && pos % 2 == 0 && cruisePlan_[pos / 2] == -1; i++) {
				pos = (pos + 2) % len;
			}
			return pos;
		}

		public int GetNextPort()
		{
			int pos = save_.ints[48];
			for (int i = 0; i < cruisePlan_.Length * 2; i++) {
				pos = NextSchedule(pos);
				if (pos % 2 == 0) {
					return cruisePlan_[pos / 2];
				}
			}
			return -1;
		}

		public void DeparturePort()
		{
			DeparturePort(false);
		}

		/// <summary>
		/// Starts leaving port (section 4): a wait, none at the start port, then the gangway is
		/// taken down in the reverse order of its building steps.
		/// </summary>
		public void DeparturePort(bool startPort)
		{
			save_.ints[45] = 4;
			save_.ints[46] = startPort ? 0 : 60;
			for (int m = 0; m < maps_.Length; m++) {
				if (maps_[m] == null || maps_[m].gangway_ == null) {
					continue;
				}
				int[][] gangway = maps_[m].gangway_;
				int last = 0;
				for (int i = 0; i < gangway.Length; i++) {
					last = System.Math.Max(last, gangway[i][6]);
				}
				for (int i = 0; i < gangway.Length; i++) {
					gangway[i][0] = last - gangway[i][6];
				}
			}
		}

		/// <summary>Opens the choice of countries that country can open relations with.</summary>
		public SubForm DiplomaticRelations(CountryData country)
		{
			Vector list = new Vector();
			for (int i = 0; i < countryData_.Length; i++) {
				if (countryData_[i].state_ != 2 && country.diplomaticRelations_[i] < 10) {
					list.AddElement(new JInteger(i));
				}
			}
			if (list.Size() == 0) {
				return null;
			}
			SubForm sf = new SubForm(SubForm.TYPE_OPEN_COUNTRY_SELECT);
			sf.list1_ = IntegerVectorToIntAry(list);
			Push(sf);
			return sf;
		}

		/// <summary>Popularity tiers of the customers from one country (see GetShipPopularity()).</summary>
		public int GetShipPopularity(int country)
		{
			int count = 0;
			for (int i = 0; i < characters_.Length; i++) {
				Character c = characters_[i];
				if (c == null || !c.CheckNormalCustomer() || c.state_ == 0 || c.hometown_ != country) {
					continue;
				}
				int fan = c.fan_;
				for (int step = 4; step < fan; step += 10) {
					fan -= step;
					count++;
				}
			}
			return count;
		}

		/// <summary>Industry investment (id 0) goes to save_.ints[59], resort investment to [60].</summary>
		public CountryData GetIndustryCountry(InvestData invest)
		{
			return countryData_[invest.id_ == 0 ? save_.ints[59] : save_.ints[60]];
		}

		// ---- soft keys ----
		/// <summary>
		/// True when the soft key tapped this frame (Canvas.GetPushedSoftLabel) shows the label
		/// softLabels_[id].
		/// </summary>
		public bool IsPushSoftLabel(int id)
		{
			string label = softLabels_[id];
			int pushed = canvas_.GetPushedSoftLabel();
			if (pushed == -1 || label.Length == 0 || !label.Equals(canvas_.GetSoftLabel(pushed))) {
				return false;
			}
			// A push is taken once: the label that replaces it this frame does not see it.
			canvas_.DecideKeyState();
			return true;
		}

		// ---- drawing ----
		/// <summary>Bounding rectangle {x, y, w, h} of a frame drawn at (x, y).</summary>
		public int[] GetBRectSeb(Seb seb, int x, int y, int frame)
		{
			short[] r = seb.GetBoundingRect(frame);
			return new int[] { x + r[0], y + r[1], r[2], r[3] };
		}

		/// <summary>Draws a frame scaled so that its bounding rectangle becomes w x h.</summary>
		public void DrawSebScale(Graphics g, int x, int y, Seb seb, int frame, int w, int h)
		{
			short[] r = seb.GetBoundingRect(frame);
			if (r[2] <= 0 || r[3] <= 0) {
				return;
			}
			int[][] sprites = seb.GetSprites(frame);
			for (int i = 0; i < sprites.Length; i++) {
				int[] s = sprites[i];
				if (s[1] < 0) {
					continue;
				}
				g.DrawScaledImage(seb.manager_.img[s[1]], x + (s[6] - r[0]) * w / r[2], y + (s[7] - r[1]) * h / r[3],
				                  s[2], s[3], s[4], s[5], s[4] * w / r[2], s[5] * h / r[3]);
			}
		}

		public void DrawIcon(Graphics g, int x, int y, int icon)
		{
			Seb seb = resCom_.seb[RESCOM_SEB_ICON];
			seb.DrawFrame(g, x, y, resCom_.img, icon % seb.GetMaxFrame(), -1);
		}

		/// <summary>A horizontal scroll bar: the track, and a thumb for the showMax entries from value.</summary>
		public void DrawHorizontalScroll(Graphics g, int x, int y, int w, int h, int value, int max, int showMax)
		{
			g.SetColor(Graphics.GetColorOfRGB(200, 200, 200));
			g.FillRect(x, y, w, h);
			int total = max + showMax;
			int thumb = ClampMin(w * showMax / ClampMin(total, 1), h);
			int pos = max <= 0 ? 0 : (w - thumb) * Clamp(value, 0, max) / max;
			g.SetColor(COLOR_COMMAND_BG);
			g.FillRect(x + pos, y, thumb, h);
		}

		public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, SubForm form, int loop)
		{
			int w = (int)g.GetFont((Font)null).StringWidthF(str) + margin * 2;
			return DrawCommand(g, str, x, y, w, anchor, active, cursor, form, loop);
		}

		/// <summary>
		/// A command button w wide whose text is placed by anchor (2 centre, 4 right, else left).
		/// The cursor highlight blinks while the form is on top. Returns the touch area {x, y, w, h}.
		/// </summary>
		public int[] DrawCommand(Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor, SubForm form, int loop)
		{
			int h = g.GetFont((Font)null).GetHeight() + 2;
			int left = x;
			if ((anchor & 2) != 0) {
				left = x - w / 2;
			} else if ((anchor & 4) != 0) {
				left = x - w;
			}
			if (cursor && active && (!IsTopForm(form) || loop / 8 % 2 == 0)) {
				g.SetColor(COLOR_SELECT_BG);
				g.FillRect(left, y - 1, w, h);
			}
			g.SetColor(active ? Graphics.GetColorOfRGB(30, 30, 30) : Graphics.GetColorOfRGB(150, 150, 150));
			g.DrawString(str, left + w / 2, y, 2);
			return new int[] { left, y - 1, w, h };
		}

		/// <summary>
		/// Draws a person: the body sprite (vehicles from resVehicle_), the head of the character,
		/// the gadget above it and the aura. Flag 4 draws it translucent.
		/// </summary>
		public void DrawHuman(Graphics g, int x, int y, int sebId, int frame, int type, Character chara, int flag, int[] group,
		                      int gadget, int headDir, int aura)
		{
			ResourceManager res = type == 2 ? resVehicle_ : resBody_;
			if ((flag & 4) != 0) {
				g.SetRenderMode(1, 128);
			}
			Seb body = res.seb[sebId];
			body.DrawFrame(g, x, y, res.img, frame % body.GetMaxFrame(), -1);
			int headY = y - bodyHeadHeight_[sebId % bodyHeadHeight_.Length];
			if (type != 2 && chara != null) {
				// resHead_ holds one image per head id (no sprite tables).
				Image head = resHead_.img[chara.head_];
				g.DrawImage(head, x - head.GetWidth() / 2, headY - head.GetHeight(), 0, 0, head.GetWidth(), head.GetHeight());
			}
			if ((flag & 4) != 0) {
				g.SetRenderMode();
			}
			if (gadget >= 0) {
				DrawGadget(g, x, headY - 8, gadget, 0, -1);
			}
			if (aura > 0) {
				Seb seb = resCom_.seb[RESCOM_SEB_AURA];
				seb.DrawFrame(g, x, headY, resCom_.img, (aura - 1) % seb.GetMaxFrame(), -1);
			}
		}

		public void DrawGadget(Graphics g, int x, int y, int gadget, int frame, int layer)
		{
			Seb seb = resGame_.seb[RESGAME_SEB_GADGET];
			seb.DrawFrame(g, x, y, resGame_.img, (gadget + frame) % seb.GetMaxFrame(), layer);
		}

		public void DrawFukidashi(Graphics g, int x, int y, int fukidashi, int layer)
		{
			Seb seb = resGame_.seb[RESGAME_SEB_FUKIDASHI];
			seb.DrawFrame(g, x, y, resGame_.img, fukidashi % seb.GetMaxFrame(), layer);
		}

		/// <summary>A theatre dancer: the dance sprite, shifted by the dancer's place in the troupe.</summary>
		public void DrawDancer(Graphics g, int x, int y, int dancer, int sebId, int frame)
		{
			Seb seb = resGame_.seb[sebId];
			seb.DrawFrame(g, x, y, resGame_.img, (frame + dancer) % seb.GetMaxFrame(), -1);
		}

		/// <summary>The sea tiles for the three times of day (save_.ints[38] / 100).</summary>
		public void CreateSeaImagePattern()
		{
			imgSeaPattern_ = new Image[3];
			for (int i = 0; i < imgSeaPattern_.Length; i++) {
				imgSeaPattern_[i] = Image.CreateImage(88, 44, Image.FORMAT_RGB565, Image.FILTER_ALL);
			}
			RedrawSeaImagePattern();
		}

		public void RedrawSeaImagePattern()
		{
			int[][] colors = { new int[] { 40, 110, 200 }, new int[] { 230, 120, 60 }, new int[] { 20, 30, 90 } };
			for (int i = 0; i < imgSeaPattern_.Length; i++) {
				Graphics g = imgSeaPattern_[i].GetGraphics();
				g.SetColor(Graphics.GetColorOfRGB(colors[i][0], colors[i][1], colors[i][2]));
				g.FillRect(0, 0, imgSeaPattern_[i].GetWidth(), imgSeaPattern_[i].GetHeight());
				g.Dispose(true);
			}
		}
	}
}

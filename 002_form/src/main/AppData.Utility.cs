/*
 * Helper methods on the shared AppData object. They age the list of running effects and write and
 * read humans, scripts, stock and plain arrays as counted binary records. They also convert
 * between isometric screen, top-view and cell coordinates, keep money and score slots in the save
 * data, and query the map for route neighbours, queue counts and queue positions. The Serialize
 * and Deserialize pairs must be called in the same order on one stream, because each record is a
 * count followed by its items. Many coordinate and position methods return one preallocated array
 * field on every call, so a caller must copy the result before calling the same method again.
 */
using data;
using form;
using game;
using java.io;
using java.lang;
using java.util;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace main
{
    public partial class AppData
    {
        /// <summary>
        /// Called once per update to advance every effect entry and drop finished ones. Each entry
        /// is an int array whose slot 0 selects the kind. Kinds 4 to 7 count their age in slot 2,
        /// and every other kind counts it in slot 7.
        /// </summary>
        public void UpdateEffect()
        {
            // Walks from the end so that RemoveElementAt only shifts entries that have already
            // been visited.
            for (int result = effect_.Size() - 1; result >= 0; result--)
            {
                int[] array = (int[])effect_.ElementAt(result);
                switch (array[0])
                {
                    case 4:
                        array[2]++;
                        // A kind 4 entry lives for as many updates as animation seb[91] in resCom_
                        // has frames.
                        if (array[2] >= resCom_.seb[91].GetMaxFrame())
                        {
                            effect_.RemoveElementAt(result);
                        }

                        break;
                    case 5:
                        array[2]++;
                        // Kinds 5, 6 and 7 last exactly 20 updates, because the counter reaches 20
                        // on the 20th call and the entry is removed then.
                        if (array[2] >= 20)
                        {
                            effect_.RemoveElementAt(result);
                        }

                        break;
                    case 6:
                        array[2]++;
                        if (array[2] >= 20)
                        {
                            effect_.RemoveElementAt(result);
                        }

                        break;
                    case 7:
                        array[2]++;
                        if (array[2] >= 20)
                        {
                            effect_.RemoveElementAt(result);
                        }

                        break;
                    default:
                        // Every other kind ages in slot 7 rather than slot 2.
                        array[7]++;
                        if (array[0] == 2)
                        {
                            // Kind 2 moves its position in slots 5 and 6 by the velocity in slots
                            // 9 and 10, and the vertical velocity then grows by 200 each update.
                            // If slot 10 starts at 0, slot 6 grows by 0, 200 and 400 over three
                            // updates, 600 in total. The entry is removed once slot 6 passes slot
                            // 11 plus 20.
                            array[5] += array[9];
                            array[6] += array[10];
                            array[10] += 200;
                            if (array[6] > array[11] + 20)
                            {
                                effect_.RemoveElementAt(result);
                            }
                        }
                        else if (array[0] == 3)
                        {
                            // Kind 3 advances one animation frame every two updates, so it lives
                            // twice the frame count of seb[81] in resGame_. With 10 frames it is
                            // removed when slot 7 reaches 20.
                            if (array[7] / 2 >= resGame_.seb[81].GetMaxFrame())
                            {
                                effect_.RemoveElementAt(result);
                            }
                        }
                        else if (array[7] > 20)
                        {
                            // Any other kind is removed when its counter exceeds 20, which happens
                            // on its 21st update.
                            effect_.RemoveElementAt(result);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Writes a count, then each Human's own serialized form in vector order. A null vector is
        /// written as count -1, so DeserializeHumans can return null rather than an empty vector.
        /// </summary>
        public void SerializeHumans(OutputStream os, Vector humans)
        {
            if (humans == null)
            {
                StreamUtil.WriteInt(os, -1);
                return;
            }

            StreamUtil.WriteInt(os, humans.Size());
            for (int i = 0; i < humans.Size(); i++)
            {
                Human human = (Human)humans.ElementAt(i);
                human.Serialize(os);
            }
        }

        /// <summary>
        /// Reads the format written by SerializeHumans. Count -1 returns null. It first creates all
        /// the Human objects with a null argument and then fills each one from the stream in the
        /// same order they were written.
        /// </summary>
        public Vector DeserializeHumans(InputStream stream)
        {
            int count = StreamUtil.ReadInt(stream);
            if (count == -1)
            {
                return null;
            }

            Vector vector = new Vector();
            for (int i = 0; i < count; i++)
            {
                vector.AddElement(new Human(null));
            }

            for (int j = 0; j < vector.Size(); j++)
            {
                Human human = (Human)vector.ElementAt(j);
                human.Deserialize(stream);
            }

            return vector;
        }

        /// <summary>
        /// Each script is an int array of any length, so every array is written with its own length
        /// before its values. An empty vector writes a single zero count.
        /// </summary>
        public void SerializeScripts(OutputStream os, Vector scripts)
        {
            StreamUtil.WriteInt(os, scripts.Size());
            for (int i = 0; i < scripts.Size(); i++)
            {
                int[] array = (int[])scripts.ElementAt(i);
                StreamUtil.WriteInt(os, array.Length);
                for (int j = 0; j < array.Length; j++)
                {
                    StreamUtil.WriteInt(os, array[j]);
                }
            }
        }

        /// <summary>
        /// Reads the layout written by SerializeScripts. A zero count gives an empty vector, and
        /// this method never returns null.
        /// </summary>
        public Vector DeserializeScripts(InputStream stream)
        {
            Vector vector = new Vector();
            int count = StreamUtil.ReadInt(stream);
            for (int i = 0; i < count; i++)
            {
                int[] array = new int[StreamUtil.ReadInt(stream)];
                for (int j = 0; j < array.Length; j++)
                {
                    array[j] = StreamUtil.ReadInt(stream);
                }

                vector.AddElement(array);
            }

            return vector;
        }

        /// <summary>
        /// Writes the stock array sparsely, keeping only entries above zero as a byte index
        /// followed by a short amount. A null array is written as count -1. For example, {0, 3, 0,
        /// 5} writes count 2, then the pairs (1, 3) and (3, 5).
        /// </summary>
        public void SerializeStock(OutputStream os, int[] stock)
        {
            if (stock == null)
            {
                StreamUtil.WriteInt(os, -1);
                return;
            }

            // This counting pass is needed because the count is written before any pair.
            int count = 0;
            for (int i = 0; i < stock.Length; i++)
            {
                if (stock[i] > 0)
                {
                    count++;
                }
            }

            StreamUtil.WriteInt(os, count);
            for (int j = 0; j < stock.Length; j++)
            {
                if (stock[j] > 0)
                {
                    StreamUtil.WriteByte(os, (sbyte)j);
                    StreamUtil.WriteShort(os, (short)stock[j]);
                }
            }
        }

        /// <summary>
        /// Rebuilds a full stock array sized to itemData_.Length, not to any stored length. Indices
        /// that were not written stay 0, so entries that were zero or negative when saved come back
        /// as 0. Count -1 returns null.
        /// </summary>
        public int[] DeserializeStock(InputStream stream)
        {
            int count = StreamUtil.ReadInt(stream);
            if (count == -1)
            {
                return null;
            }

            int[] array = new int[itemData_.Length];
            for (int i = 0; i < count; i++)
            {
                int itemIndex = StreamUtil.ReadByte(stream);
                array[itemIndex] = StreamUtil.ReadShort(stream);
            }

            return array;
        }

        /// <summary>
        /// Takes a zero-based month and shifts it to 1 to 12. It returns 0 for months 3 to 5, 1 for
        /// 6 to 8, 2 for 9 to 11, and 3 for everything else. For example, month 11 becomes 12 and
        /// gives 3, while month 2 becomes 3 and gives 0.
        /// </summary>
        public int GetSeason(int month)
        {
            month++;
            if (3 <= month && month <= 5)
            {
                return 0;
            }

            if (6 <= month && month <= 8)
            {
                return 1;
            }

            if (9 <= month && month <= 11)
            {
                return 2;
            }
            return 3;
        }

        /// <summary>
        /// Every element must be a JInteger, otherwise the cast throws.
        /// </summary>
        public int[] IntegerVectorToIntAry(Vector ary)
        {
            int[] array = new int[ary.Size()];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = ((JInteger)ary.ElementAt(i)).IntValue();
            }

            return array;
        }

        /// <summary>
        /// State 2 is treated as currently playing. If the requested track is already in that
        /// state, nothing restarts. Otherwise every track listed in BGM that is in state 2 is
        /// stopped before the new one starts.
        /// </summary>
        public void PlayBgm(int bgm)
        {
            if (resSound_.sound[bgm].GetState() == 2)
            {
                return;
            }

            for (int i = 0; i < BGM.Length; i++)
            {
                if (resSound_.sound[BGM[i]].GetState() == 2)
                {
                    resSound_.sound[BGM[i]].Stop();
                }
            }
            SoundPlayer instance = SoundPlayer.GetInstance();
            instance.Play(resSound_.sound[bgm]);
        }

        /// <summary>
        /// Unlike PlayBgm, this plays the sound without stopping anything else.
        /// </summary>
        public void PlaySe(int se)
        {
            SoundPlayer instance = SoundPlayer.GetInstance();
            instance.Play(resSound_.sound[se]);
        }

        /// <summary>
        /// Registers the sound with Main.SetJingle together with the value 20, then starts it
        /// through the same path as a sound effect.
        /// </summary>
        public void PlayJingle(int jingle)
        {
            Main.SetJingle(resSound_.sound[jingle], 20);
            PlaySe(jingle);
        }

        /// <summary>
        /// Returns the text from Http.GetErrorText when there is one, and otherwise a fixed default
        /// message.
        /// </summary>
        public string GetHttpErrorText()
        {
            string result = "请确认通信许可\n和网络状态";
            if (Http.GetErrorText() != null)
            {
                result = Http.GetErrorText();
            }

            return result;
        }

        /// <summary>
        /// The default cell is 44 pixels wide and 22 high, stepping 22 across and 11 down per axis.
        /// Cell (1, 0) maps to (22, 11), (0, 1) maps to (-22, 11), and (1, 1) maps to (0, 22).
        /// </summary>
        public int GetIsometricX(int xi, int yi)
        {
            return xi * 22 - yi * 22;
        }

        /// <summary>
        /// Same projection as the fixed-step version, with the vertical step supplied by the
        /// caller.
        /// </summary>
        public int GetIsometricY(int xi, int yi, int stepY)
        {
            return yi * stepY + xi * stepY;
        }

        /// <summary>
        /// Same projection with the horizontal step supplied by the caller.
        /// </summary>
        public int GetIsometricX(int xi, int yi, int stepX)
        {
            return xi * stepX - yi * stepX;
        }

        public int GetIsometricY(int xi, int yi)
        {
            return yi * 11 + xi * 11;
        }

        /// <summary>
        /// Returns the shared getIsometricView_tmp array, so the next call overwrites it.
        /// </summary>
        public int[] GetIsometric(int xi, int yi)
        {
            getIsometricView_tmp[0] = GetIsometricX(xi, yi);
            getIsometricView_tmp[1] = GetIsometricY(xi, yi);
            return getIsometricView_tmp;
        }

        /// <summary>
        /// Adds half a cell, (22, 11), to the cell's corner, then adds a sub-cell offset projected
        /// at 2 to 1. For example, cell (0, 0) with offset (1, 0) gives (24, 12). The result is the
        /// shared getCellCenter_tmp array.
        /// </summary>
        public int[] GetCellCenter(int xi, int yi, int ofsx, int ofsy)
        {
            getCellCenter_tmp[0] = GetIsometricX(xi, yi) + 22 + (ofsx - ofsy) * 2;
            getCellCenter_tmp[1] = GetIsometricY(xi, yi) + 11 + (ofsx + ofsy) * 1;
            return getCellCenter_tmp;
        }

        public int[] GetCellCenter(int xi, int yi)
        {
            return GetCellCenter(xi, yi, 0, 0);
        }

        /// <summary>
        /// Converts an isometric pixel position to top-view axes. For example, (22, 11) becomes
        /// (44, 0), and (-22, 11) becomes (0, 22).
        /// </summary>
        public int TransformTopViewX(int isoX, int isoY)
        {
            return isoX + isoY * 2;
        }

        public int TransformTopViewY(int isoX, int isoY)
        {
            // The division truncates toward zero, so an odd isoX loses half a unit.
            return isoY - isoX / 2;
        }

        /// <summary>
        /// Fills and returns the shared transormTopView_tmp array.
        /// </summary>
        public int[] TransformTopView(int isoX, int isoY)
        {
            transormTopView_tmp[0] = TransformTopViewX(isoX, isoY);
            transormTopView_tmp[1] = TransformTopViewY(isoX, isoY);
            return transormTopView_tmp;
        }

        public int TransformIsometricViewX(int topX, int topY)
        {
            // This is the inverse of TransformTopView*. (44, 0) maps back to (22, 11). Integer
            // division truncates, so odd values lose a unit.
            return topX / 2 - topY;
        }

        /// <summary>
        /// Continuing the example in the X method, top-view (44, 0) gives (0 + 22) / 2 = 11. Both
        /// divisions truncate.
        /// </summary>
        public int TransformIsometricViewY(int topX, int topY)
        {
            return (topY + topX / 2) / 2;
        }

        /// <summary>
        /// Fills and returns the shared transormIsometricView_tmp array.
        /// </summary>
        public int[] TransformIsometricView(int topX, int topY)
        {
            transormIsometricView_tmp[0] = TransformIsometricViewX(topX, topY);
            transormIsometricView_tmp[1] = TransformIsometricViewY(topX, topY);
            return transormIsometricView_tmp;
        }

        /// <summary>
        /// Masks lo to 32 bits so that a negative lo is not sign-extended over the high half. For
        /// example, hi 1 and lo -1 give 0x1FFFFFFFF, which is 8589934591.
        /// </summary>
        public long IntsToLong(int hi, int lo)
        {
            return ((long)hi << 32) | (lo & 0xFFFFFFFFL);
        }

        /// <summary>
        /// The score slots in sysSave_.lngs are 0 for the high score, 1 for the net high score, 2
        /// for the money high score and 3 for the money net high score.
        /// </summary>
        public long GetHighScore()
        {
            return sysSave_.lngs[0];
        }

        public void SetHighScore(long score)
        {
            sysSave_.lngs[0] = score;
        }

        public long GetNetHighScore()
        {
            return sysSave_.lngs[1];
        }

        public void SetNetHighScore(long score)
        {
            sysSave_.lngs[1] = score;
        }

        public long GetMoneyHighScore()
        {
            return sysSave_.lngs[2];
        }

        public void SetMoneyHighScore(long score)
        {
            sysSave_.lngs[2] = score;
        }

        public long GetMoneyNetHighScore()
        {
            return sysSave_.lngs[3];
        }

        public void SetMoneyNetHighScore(long score)
        {
            sysSave_.lngs[3] = score;
        }

        /// <summary>
        /// Moves both isometric points into top-view space, combines the X of one point with the Y
        /// of the other, and projects that corner back. When side is true it uses X from the second
        /// point and Y from the first, and when false the reverse. The result is the shared
        /// crossPointTmp_ array.
        /// </summary>
        public int[] GetCrossPoint(int x1, int y1, int x2, int y2, bool side)
        {
            int topX1 = TransformTopViewX(x1, y1);
            int topY1 = TransformTopViewY(x1, y1);
            int topX2 = TransformTopViewX(x2, y2);
            int topY2 = TransformTopViewY(x2, y2);
            if (side)
            {
                crossPointTmp_[0] = TransformIsometricViewX(topX2, topY1);
                crossPointTmp_[1] = TransformIsometricViewY(topX2, topY1);
            }
            else
            {
                crossPointTmp_[0] = TransformIsometricViewX(topX1, topY2);
                crossPointTmp_[1] = TransformIsometricViewY(topX1, topY2);
            }

            return crossPointTmp_;
        }

        /// <summary>
        /// Returns both corners at once in the shared crossPoint2Tmp_ array. Row 0 matches side
        /// true and row 1 matches side false.
        /// </summary>
        public int[][] GetCrossPoint(int x1, int y1, int x2, int y2)
        {
            int topX1 = TransformTopViewX(x1, y1);
            int topY1 = TransformTopViewY(x1, y1);
            int topX2 = TransformTopViewX(x2, y2);
            int topY2 = TransformTopViewY(x2, y2);
            crossPoint2Tmp_[0][0] = TransformIsometricViewX(topX2, topY1);
            crossPoint2Tmp_[0][1] = TransformIsometricViewY(topX2, topY1);
            crossPoint2Tmp_[1][0] = TransformIsometricViewX(topX1, topY2);
            crossPoint2Tmp_[1][1] = TransformIsometricViewY(topX1, topY2);
            return crossPoint2Tmp_;
        }

        /// <summary>
        /// Converts the date to days, multiplies by 86400 seconds, and adds time. For example, year
        /// 1 with month 0, day 0 and time 0 gives 336 × 86400 = 29030400.
        /// </summary>
        public int DateToTime(int year, int month, int day, int time)
        {
            return DateToDays(year, month, day) * 24 * 60 * 60 + time;
        }

        /// <summary>
        /// Uses a calendar of 28-day months and 336-day years, and counts the third argument in
        /// 7-day units. For example, (1, 2, 3) gives 336 + 56 + 21 = 413.
        /// </summary>
        public int DateToDays(int year, int month, int week)
        {
            return year * 336 + month * 28 + week * 7;
        }

        /// <summary>
        /// Money is kept in save_.lngs[0]. The money high score, and the string copied from
        /// save_.strs[0] into sysSave_.strs[1], change only when save_.ints[13] is 0 and the new
        /// total beats the stored score. Returns the new total.
        /// </summary>
        public long AddMoney(int add)
        {
            save_.lngs[0] = Clamp(save_.lngs[0] + add, long.MinValue, long.MaxValue);
            if (save_.ints[13] == 0 && save_.lngs[0] > GetMoneyHighScore())
            {
                sysSave_.strs[1] = save_.strs[0];
                SetMoneyHighScore(save_.lngs[0]);
            }

            return save_.lngs[0];
        }

        /// <summary>
        /// Lowers the money total and returns it. Unlike AddMoney, it never touches the high score.
        /// </summary>
        public long SubMoney(int sub)
        {
            save_.lngs[0] = Clamp(save_.lngs[0] - sub, long.MinValue, long.MaxValue);
            return save_.lngs[0];
        }

        /// <summary>
        /// Rotates by dir quarter turns, and any dir other than 0, 1 or 2 is handled as 3. For
        /// example, (2, 1) with dir 1 gives (-1, 2). The result is the shared rotatePoint_tmp
        /// array.
        /// </summary>
        public int[] RotatePoint(int x, int y, int dir)
        {
            if (dir == 0)
            {
                rotatePoint_tmp[0] = x;
                rotatePoint_tmp[1] = y;
            }
            else if (dir == 1)
            {
                rotatePoint_tmp[0] = -y;
                rotatePoint_tmp[1] = x;
            }
            else if (dir == 2)
            {
                rotatePoint_tmp[0] = -x;
                rotatePoint_tmp[1] = -y;
            }
            else
            {
                rotatePoint_tmp[0] = y;
                rotatePoint_tmp[1] = -x;
            }

            return rotatePoint_tmp;
        }

        /// <summary>
        /// Walks from the top form down so that Pop only shifts forms already visited. Only forms
        /// with id 4 are cast to SubForm, and those that report IsMenu are popped. Always returns
        /// true.
        /// </summary>
        public bool RemoveAllMenuForms()
        {
            FormManager instance = FormManager.GetInstance();
            int formsNum = instance.GetFormsNum();
            for (int num = formsNum - 1; num >= 0; num--)
            {
                FormBase form = instance.GetForm(num);
                if (form.GetId() != 4)
                {
                    continue;
                }

                SubForm subForm = (SubForm)form;
                if (subForm.IsMenu())
                {
                    instance.Pop(subForm);
                }
            }

            return true;
        }

        /// <summary>
        /// Finds the cheapest flagged route node next to cell (x, y). A routeType of -1 tries table
        /// 0 first and table 1 only if table 0 finds nothing. Returns null when the chip is null or
        /// no neighbour qualifies.
        /// </summary>
        public Map.RouteNode GetNearNeighborNode(Map map, Map.RouteNode[][] nodeMap, int deck, int x, int y, int routeType)
        {
            int tableCount = 1;
            // getNearNeighborNode_list is a shared field, so this method overwrites it on every
            // call.
            getNearNeighborNode_list[0] = routeType;
            if (routeType == -1)
            {
                tableCount = 2;
                getNearNeighborNode_list[0] = 0;
                getNearNeighborNode_list[1] = 1;
            }

            for (int i = 0; i < tableCount; i++)
            {
                int bestCost = int.MaxValue;
                Map.RouteNode routeNode = null;
                int routeTable = getNearNeighborNode_list[i];
                MapChip mapChip = map.deck_[deck].mapchips_[y][x];
                if (mapChip == null)
                {
                    continue;
                }

                for (int j = 0; j < mapChip.neighborRouteCost_[routeTable].Length; j++)
                {
                    // A negative edge cost means there is no route in direction j. DIRECT1[j]
                    // gives the cell step for that direction.
                    if (mapChip.neighborRouteCost_[routeTable][j] >= 0)
                    {
                        int neighborX = x + DIRECT1[j][0];
                        int neighborY = y + DIRECT1[j][1];
                        Map.RouteNode neighborNode = nodeMap[neighborY][neighborX];
                        // Only neighbours with bit 1 of flag_ set are candidates.
                        if ((neighborNode.flag_ & 1) != 0)
                        {
                            // The sum is done in long so that ClampMax can cap it before
                            // narrowing. An edge cost of 5 into a node costing int.MaxValue clamps
                            // to int.MaxValue, which never beats the starting bestCost, so that
                            // neighbour is never chosen. Ties keep the earlier direction because
                            // the comparison is strict.
                            int cost = (int)ClampMax(mapChip.neighborRouteCost_[routeTable][j] + (long)neighborNode.cost_, int.MaxValue);
                            if (cost < bestCost)
                            {
                                bestCost = cost;
                                routeNode = neighborNode;
                            }
                        }
                    }
                }

                if (routeNode != null)
                {
                    return routeNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Like GetNearNeighborNode, but it searches every cell of the building footprint and
        /// returns the chip with the cheapest edge into a flagged node. Table 0 is tried before
        /// table 1, and null is returned when nothing qualifies.
        /// </summary>
        public MapChip GetLowestMapChip(Map map, Map.RouteNode[][] nodeMap, int deck, int xi, int yi)
        {
            MapChip mapChip = map.deck_[deck].mapchips_[yi][xi];
            if (mapChip == null)
            {
                return null;
            }

            mapChip = mapChip.GetParent();
            xi = mapChip.xi_;
            yi = mapChip.yi_;
            int width = 1;
            int height = 1;
            if (mapChip != null)
            {
                ChipModel model = mapChip.GetModel();
                width = model.sizeWidth_;
                height = model.sizeHeight_;
            }

            // The parent chip sits at the footprint's bottom-right corner, so the footprint
            // extends up and left from it. A parent at (10, 8) with size 3 by 2 covers x 8 to 10
            // and y 7 to 8.
            int left = xi - (width - 1);
            int top = yi - (height - 1);
            int[] routeTables = new int[2] { 0, 1 };
            foreach (int routeTable in routeTables)
            {
                int bestCost = int.MaxValue;
                MapChip bestChip = null;
                for (int j = 0; j < height; j++)
                {
                    for (int k = 0; k < width; k++)
                    {
                        mapChip = map.deck_[deck].mapchips_[top + j][left + k];
                        if (mapChip == null)
                        {
                            continue;
                        }

                        for (int l = 0; l < mapChip.neighborRouteCost_[routeTable].Length; l++)
                        {
                            if (mapChip.neighborRouteCost_[routeTable][l] < 0)
                            {
                                continue;
                            }

                            int neighborX = mapChip.xi_ + DIRECT1[l][0];
                            int neighborY = mapChip.yi_ + DIRECT1[l][1];
                            Map.RouteNode routeNode = nodeMap[neighborY][neighborX];
                            if ((routeNode.flag_ & 1) != 0)
                            {
                                int cost = (int)ClampMax(mapChip.neighborRouteCost_[routeTable][l] + (long)routeNode.cost_, int.MaxValue);
                                if (cost < bestCost)
                                {
                                    bestCost = cost;
                                    bestChip = mapChip;
                                }
                            }
                        }
                    }
                }

                if (bestChip != null)
                {
                    return bestChip;
                }
            }

            return null;
        }

        /// <summary>
        /// Splits the text on commas and parses each part, so "1,2,3" gives {1, 2, 3}. A part that
        /// does not parse makes JInteger.ParseInt fail for the whole call.
        /// </summary>
        public static int[] GetIntArray(string src)
        {
            string[] parts = StringUtil.Split(src, ",");
            int[] values = new int[parts.Length];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = JInteger.ParseInt(parts[i]);
            }

            return values;
        }

        /// <summary>
        /// Rows are separated by "&amp;", so "1,2&amp;3" gives {{1, 2}, {3}}.
        /// </summary>
        public static int[][] GetInt2Array(string src)
        {
            string[] parts = StringUtil.Split(src, "&");
            int[][] values = new int[parts.Length][];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = GetIntArray(parts[i]);
            }

            return values;
        }

        /// <summary>
        /// Planes are separated by "@", so "1&amp;2@3" gives {{{1}, {2}}, {{3}}}.
        /// </summary>
        public static int[][][] GetInt3Array(string src)
        {
            string[] parts = StringUtil.Split(src, "@");
            int[][][] values = new int[parts.Length][][];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = GetInt2Array(parts[i]);
            }

            return values;
        }

        /// <summary>
        /// Counts without excluding anyone.
        /// </summary>
        public int GetQueueNum(Map map, int deck, int xi, int yi, int type)
        {
            return GetQueueNum(map, deck, xi, yi, type, null);
        }

        /// <summary>
        /// Counts people queued at this cell or at any cell of the same building. A type of -1
        /// searches allHumans_, and otherwise humans_[type]. Each matching human adds 1 plus the
        /// number of followers. Humans with queueXi_ of -1, the excluded human, and humans on other
        /// decks are skipped.
        /// </summary>
        public int GetQueueNum(Map map, int deck, int xi, int yi, int type, Human exclude)
        {
            MapChip[][] deckMapChips = map.GetDeckMapChips(deck);
            Building building = null;
            if (deckMapChips[yi][xi] != null)
            {
                building = deckMapChips[yi][xi].GetBuilding();
            }

            Vector vector = map.allHumans_;
            if (type != -1)
            {
                vector = map.humans_[type];
            }

            int count = 0;
            if (vector != null)
            {
                for (int i = 0; i < vector.Size(); i++)
                {
                    Human human = (Human)vector.ElementAt(i);
                    if (human.queueXi_ == -1 || human == exclude || human.deck_ != deck)
                    {
                        continue;
                    }

                    int groupSize = 1;
                    if (human.followers_ != null)
                    {
                        groupSize += human.followers_.Size();
                    }

                    Building queueBuilding = null;
                    if (deckMapChips[human.queueYi_][human.queueXi_] != null)
                    {
                        queueBuilding = deckMapChips[human.queueYi_][human.queueXi_].GetBuilding();
                    }

                    // Buildings are compared by reference, so a multi-cell building pools queues
                    // from all its cells. The exact-cell test covers queues at a cell with no
                    // building.
                    if ((building != null && building == queueBuilding) || (xi == human.queueXi_ && yi == human.queueYi_))
                    {
                        count += groupSize;
                    }
                }
            }

            return count;
        }

        public int GetTargetNum(Map map, int deck, int xi, int yi, int type)
        {
            return GetTargetNum(map, deck, xi, yi, type, null);
        }

        /// <summary>
        /// Counts humans heading to this cell or building together with those queued there, with
        /// followers included. A human whose targetType_ is set is judged only by that target and
        /// never by its queue. A MODEL target matches the building or the exact cell, while a POINT
        /// target matches only the exact cell.
        /// </summary>
        public int GetTargetNum(Map map, int deck, int xi, int yi, int type, Human exclude)
        {
            MapChip[][] deckMapChips = map.GetDeckMapChips(deck);
            Building building = deckMapChips[yi][xi].GetBuilding();
            int count = 0;
            Vector vector = map.allHumans_;
            if (type != -1)
            {
                vector = map.humans_[type];
            }

            for (int i = 0; i < vector.Size(); i++)
            {
                Human human = (Human)vector.ElementAt(i);
                if (human == exclude)
                {
                    continue;
                }

                int groupSize = 1;
                if (human.followers_ != null)
                {
                    groupSize += human.followers_.Size();
                }

                if (human.targetType_ != -1)
                {
                    if (human.deck_ != deck)
                    {
                        continue;
                    }

                    Building targetBuilding = deckMapChips[human.targetY_][human.targetX_].GetBuilding();
                    if (human.targetType_ == Human.TARGETTYPE_MODEL)
                    {
                        if (building != null && building == targetBuilding || (xi == human.targetX_ && yi == human.targetY_))
                        {
                            count += groupSize;
                        }
                    }
                    else if (human.targetType_ == Human.TARGETTYPE_POINT && (xi == human.targetX_ && yi == human.targetY_))
                    {
                        count += groupSize;
                    }
                }
                else if (human.queueType_ != -1 && human.deck_ == deck)
                {
                    // This branch is reached only when no target is set. It uses queueType_, not
                    // queueXi_, to decide that the human is queuing.
                    Building queueBuilding = deckMapChips[human.queueYi_][human.queueXi_].GetBuilding();
                    if ((building != null && building == queueBuilding) || (xi == human.queueXi_ && yi == human.queueYi_))
                    {
                        count += groupSize;
                    }
                }
            }

            return count;
        }

        public int GetLastQueueIndex(Map map, int deck, int xi, int yi, int type)
        {
            return GetLastQueueIndex(map, deck, xi, yi, type, null);
        }

        /// <summary>
        /// Returns the highest queueIndex_ among humans in the main queue at this building or cell,
        /// meaning those with queueBaseNode_ of -1, or -1 when there are none. Unlike GetQueueNum,
        /// followers do not raise the result.
        /// </summary>
        public int GetLastQueueIndex(Map map, int deck, int xi, int yi, int type, Human exclude)
        {
            MapChip[][] deckMapChips = map.GetDeckMapChips(deck);
            Building building = deckMapChips[yi][xi].GetBuilding();
            Vector vector = map.allHumans_;
            if (type != -1)
            {
                vector = map.humans_[type];
            }

            int result = -1;
            for (int i = 0; i < vector.Size(); i++)
            {
                Human human = (Human)vector.ElementAt(i);
                if (human.queueXi_ == -1 || human.queueBaseNode_ != -1 || human.deck_ != deck || human == exclude)
                {
                    continue;
                }

                Building queueBuilding = deckMapChips[human.queueYi_][human.queueXi_].GetBuilding();
                if ((building != null && building == queueBuilding) || (xi == human.queueXi_ && yi == human.queueYi_))
                {
                    if (result < human.queueIndex_)
                    {
                        result = human.queueIndex_;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Works on node queues inside a building, matching humans whose visit_ is the building and
        /// whose queueThisNode_ is the node. Followers extend a human's place, so a human at index
        /// 2 with 3 followers reports 5. Returns -1 when none match.
        /// </summary>
        public int GetLastQueueIndexNode(Building building, int node, Human exclude)
        {
            Vector vector = building.map_.allHumans_;
            int result = -1;
            for (int i = 0; i < vector.Size(); i++)
            {
                Human human = (Human)vector.ElementAt(i);
                if (human.visit_ != building || human.queueThisNode_ != node || human.deck_ != building.mapchip_.deck_ || human == exclude)
                {
                    continue;
                }

                int lastIndex = human.queueIndex_;
                if (human.followers_ != null)
                {
                    lastIndex += human.followers_.Size();
                }

                if (result < lastIndex)
                {
                    result = lastIndex;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first human in the main queue at this building or cell whose queueIndex_
        /// equals index, or null when none does.
        /// </summary>
        public Human GetQueueHuman(Map map, int deck, int xi, int yi, int type, int index)
        {
            MapChip[][] deckMapChips = map.GetDeckMapChips(deck);
            Building building = deckMapChips[yi][xi].GetBuilding();
            Vector vector = map.allHumans_;
            if (type != -1)
            {
                vector = map.humans_[type];
            }

            for (int i = 0; i < vector.Size(); i++)
            {
                Human human = (Human)vector.ElementAt(i);
                if (human.queueXi_ == -1 || human.queueBaseNode_ != -1 || human.deck_ != deck)
                {
                    continue;
                }

                Building queueBuilding = deckMapChips[human.queueYi_][human.queueXi_].GetBuilding();
                if ((building != null && building == queueBuilding) || (xi == human.queueXi_ && yi == human.queueYi_))
                {
                    if (human.queueIndex_ == index)
                    {
                        return human;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the head of the node queue, meaning a human in a node queue on the building's
        /// deck with queueIndex_ 0, or null when there is none.
        /// </summary>
        public Human GetNodeHuman(Building building, int node)
        {
            Vector vector = building.map_.allHumans_;
            for (int i = 0; i < vector.Size(); i++)
            {
                Human human = (Human)vector.ElementAt(i);
                if (human.queueXi_ != -1 && human.queueBaseNode_ != -1 && human.deck_ == building.mapchip_.deck_ && human.visit_ == building && human.queueThisNode_ == node && human.queueIndex_ == 0)
                {
                    return human;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a screen position in slots 0 and 1 and a facing direction in slot 2 (-1 for
        /// none) in the shared getOrderPosition_tmp array. When the chip is null, the array is
        /// returned with whatever values the previous call left in it.
        /// </summary>
        public int[] GetOrderPosition(Map map, int deck, int xi, int yi, int dir, int index, Human human)
        {
            MapChip[][] deckMapChips = map.GetDeckMapChips(deck);
            MapChip mapChip = deckMapChips[yi][xi];
            if (mapChip == null)
            {
                return getOrderPosition_tmp;
            }

            // Boarding queues form a zigzag grid four wide around the chip centre, and index is
            // shifted by one first. For example, index 4 becomes 5, which is row 1 and column 1;
            // an odd row reverses this to column 2. That gives x = centre - 6 + 28 + 14 = centre +
            // 36 and y = centre + 3 + 14 - 7 = centre + 10, facing 1.
            if (human.queueType_ == Human.QUEUETYPE_EMBARK)
            {
                index++;
                int[] center = deckMapChips[yi][xi].GetCenter();
                int row = index / 4;
                int column = index % 4;
                if (row % 2 == 1)
                {
                    column = 3 - index % 4;
                }

                getOrderPosition_tmp[0] = center[0] - 6 + column * 7 * 2 + row * 7 * 2;
                getOrderPosition_tmp[1] = center[1] + 3 + column * 7 - row * 7;
                getOrderPosition_tmp[2] = -1;
                // Even rows face 3 and odd rows face 1, and each row turns to face 2 at the column
                // where it ends. Facing stays -1 only when the shifted index is 0.
                if (index > 0)
                {
                    if (row % 2 == 0)
                    {
                        getOrderPosition_tmp[2] = 3;
                        if (column == 0)
                        {
                            getOrderPosition_tmp[2] = 2;
                        }
                    }
                    else
                    {
                        getOrderPosition_tmp[2] = 1;
                        if (column == 3)
                        {
                            getOrderPosition_tmp[2] = 2;
                        }
                    }
                }

                return getOrderPosition_tmp;
            }

            // For other queue types, a positive index is replaced by the group-weighted count of
            // people ahead. It counts humans_[1] members queued at exactly this cell in the main
            // queue who face the same direction with a lower index, or who hold index 0.
            if (index > 0)
            {
                int lowestIndex = int.MaxValue;
                int lowestDirection = 0;
                int aheadCount = 0;
                for (int j = 0; j < map.humans_[1].Size(); j++)
                {
                    Human other = (Human)map.humans_[1].ElementAt(j);
                    if (other == human)
                    {
                        continue;
                    }

                    if (other.queueXi_ != -1 && other.queueXi_ == xi && other.queueYi_ == yi && other.queueIndex_ != -1 && other.queueBaseNode_ == -1 && other.deck_ == deck)
                    {
                        if (other.queueIndex_ < lowestIndex)
                        {
                            lowestIndex = other.queueIndex_;
                            lowestDirection = other.queueDirection_;
                        }

                        int groupSize = 1;
                        if (other.followers_ != null)
                        {
                            groupSize += other.followers_.Size();
                        }

                        if ((other.queueDirection_ == dir && other.queueIndex_ < index) || other.queueIndex_ == 0)
                        {
                            aheadCount += groupSize;
                        }
                    }
                }

                // If nobody is counted ahead but the front of the queue (index 0 or 1) faces
                // another way, one place is still left free.
                if (aheadCount == 0 && lowestIndex <= 1 && lowestDirection != dir)
                {
                    aheadCount = 1;
                }

                // A positive index never maps back to place 0, even when nobody is counted ahead.
                if (aheadCount == 0 && index != 0)
                {
                    aheadCount = 1;
                }

                index = aheadCount;
            }

            // Shifts the place by one before the offset lookup, and the lookup is capped at the
            // last row of the table.
            index++;
            ChipModel model = mapChip.GetModel();
            int queueType = 0;
            if (model != null)
            {
                queueType = model.queueType_;
            }

            // The chip model's queueType_ selects the QUEUE_OFFSET table, and a chip without a
            // model uses table 0.
            int[][] offsets = QUEUE_OFFSET[queueType];
            // Positions are measured from the centre of the neighbouring chip in direction dir.
            int[] frontCenter = deckMapChips[yi + DIRECT1[dir][1]][xi + DIRECT1[dir][0]].GetCenter();
            int[] offset = offsets[ClampMax(index, offsets.Length - 1)];
            int offsetX;
            int offsetY;
            // Rotates the offset by dir in the same way as RotatePoint.
            if (dir == 0)
            {
                offsetX = offset[0];
                offsetY = offset[1];
            }
            else if (dir == 1)
            {
                offsetX = -offset[1];
                offsetY = offset[0];
            }
            else if (dir == 2)
            {
                offsetX = -offset[0];
                offsetY = -offset[1];
            }
            else
            {
                offsetX = offset[1];
                offsetY = -offset[0];
            }

            // Projects queue-space offsets at 2 to 1, scaling x by 4 and y by 2. Offset (1, 0)
            // with dir 0 moves the point by (+4, +2).
            int x = frontCenter[0] + offsetX * 2 * 2 - offsetY * 2 * 2;
            int y = frontCenter[1] + offsetX * 2 + offsetY * 2;
            getOrderPosition_tmp[0] = x;
            getOrderPosition_tmp[1] = y;
            getOrderPosition_tmp[2] = -1;
            return getOrderPosition_tmp;
        }

        /// <summary>
        /// Works like GetOrderPosition but for a node queue inside a building. It counts humans_[1]
        /// members in this node queue, on the building's deck, with a lower index or at the head.
        /// Index is not shifted here, so place 0 sits exactly on the node position. The result is
        /// the shared getOrderNodePosition array, with facing slot 0.
        /// </summary>
        public int[] GetOrderNodePosition(Building building, int node, int index, Human human)
        {
            Vector vector = building.map_.humans_[1];
            if (index > 0)
            {
                int lowestIndex = int.MaxValue;
                int aheadCount = 0;
                for (int i = 0; i < vector.Size(); i++)
                {
                    Human other = (Human)vector.ElementAt(i);
                    if (other == human || other.visit_ != building || other.queueThisNode_ != node || other.queueIndex_ == -1 || other.deck_ != building.mapchip_.deck_)
                    {
                        continue;
                    }

                    if (other.queueIndex_ < lowestIndex)
                    {
                        lowestIndex = other.queueIndex_;
                    }

                    int groupSize = 1;
                    if (other.followers_ != null)
                    {
                        groupSize += other.followers_.Size();
                    }

                    if (other.queueIndex_ < index || other.queueIndex_ == 0)
                    {
                        aheadCount += groupSize;
                    }
                }

                if (aheadCount == 0 && index != 0)
                {
                    aheadCount = 1;
                }

                index = aheadCount;
            }

            ChipModel model = building.model_;
            int[] nodePosition = building.GetNodePosition(node);
            // Column 9 of the node row holds its direction. Values 0, 1 and 2 are handled
            // explicitly, and any other value is treated as 3.
            int nodeDirection = model.nodes_[node][9];
            int stepX;
            int stepY;
            if (nodeDirection == 0)
            {
                stepX = 0;
                stepY = -1;
            }
            else if (nodeDirection == 1)
            {
                stepX = 1;
                stepY = 0;
            }
            else if (nodeDirection == 2)
            {
                stepX = 0;
                stepY = 1;
            }
            else
            {
                stepX = -1;
                stepY = 0;
            }

            // With index 2 and node direction 1, distance is 10, so the point moves by (+20, +10).
            int distance = 5 * index;
            int x = nodePosition[0] + stepX * distance * 2 - stepY * distance * 2;
            int y = nodePosition[1] + stepX * distance + stepY * distance;
            getOrderNodePosition[0] = x;
            getOrderNodePosition[1] = y;
            getOrderNodePosition[2] = 0;
            return getOrderNodePosition;
        }

        /// <summary>
        /// Writes an int count followed by one byte per value, 1 for true and 0 for false. For
        /// example, {true, false} produces 6 bytes.
        /// </summary>
        public byte[] BooleanToByteArray(bool[] bools)
        {
            ByteArrayOutputStream byteArrayOutputStream = new ByteArrayOutputStream();
            StreamUtil.WriteInt(byteArrayOutputStream, bools.Length);
            for (int i = 0; i < bools.Length; i++)
            {
                StreamUtil.WriteByte(byteArrayOutputStream, (sbyte)(bools[i] ? 1 : 0));
            }

            byte[] result = byteArrayOutputStream.ToByteArray();
            byteArrayOutputStream.Close();
            return result;
        }

        public bool[] SbyteArrayToBoolean(byte[] src)
        {
            return SbyteArrayToBoolean(src, -1);
        }

        /// <summary>
        /// A size of -1 takes the stored count. A larger size leaves the extra entries false, and a
        /// smaller size drops the stored tail. Only a byte exactly equal to 1 reads as true.
        /// </summary>
        public bool[] SbyteArrayToBoolean(byte[] src, int size)
        {
            ByteArrayInputStream byteArrayInputStream = new ByteArrayInputStream(src);
            int count = StreamUtil.ReadInt(byteArrayInputStream);
            if (size == -1)
            {
                size = count;
            }

            bool[] array = new bool[size];
            for (int i = 0; i < count && i < array.Length; i++)
            {
                array[i] = StreamUtil.ReadByte(byteArrayInputStream) == 1;
            }

            byteArrayInputStream.Close();
            return array;
        }

        /// <summary>
        /// Writes an int count followed by every value as an int, so n values take 4 + 4n bytes.
        /// </summary>
        public byte[] IntToByteArray(int[] ints)
        {
            ByteArrayOutputStream byteArrayOutputStream = new ByteArrayOutputStream();
            StreamUtil.WriteInt(byteArrayOutputStream, ints.Length);
            for (int i = 0; i < ints.Length; i++)
            {
                StreamUtil.WriteInt(byteArrayOutputStream, ints[i]);
            }

            byte[] result = byteArrayOutputStream.ToByteArray();
            byteArrayOutputStream.Close();
            return result;
        }

        public int[] SbyteArrayToInt(byte[] src)
        {
            return SbyteArrayToInt(src, -1);
        }

        /// <summary>
        /// Sizes the result the same way as SbyteArrayToBoolean. Entries beyond the stored count
        /// stay 0.
        /// </summary>
        public int[] SbyteArrayToInt(byte[] src, int size)
        {
            ByteArrayInputStream byteArrayInputStream = new ByteArrayInputStream(src);
            int count = StreamUtil.ReadInt(byteArrayInputStream);
            if (size == -1)
            {
                size = count;
            }

            int[] array = new int[size];
            for (int i = 0; i < count && i < array.Length; i++)
            {
                array[i] = StreamUtil.ReadInt(byteArrayInputStream);
            }

            byteArrayInputStream.Close();
            return array;
        }

        /// <summary>
        /// Defaults to showing the popup and not stopping after the first item.
        /// </summary>
        public bool UpdateFindItems(int timing)
        {
            return UpdateFindItems(timing, true, false);
        }

        /// <summary>
        /// Defaults to not stopping after the first item.
        /// </summary>
        public bool UpdateFindItems(int timing, bool popup)
        {
            return UpdateFindItems(timing, popup, false);
        }

        /// <summary>
        /// An item qualifies when it exists, its findTiming_ is not -1, its state_ is 0, its timing
        /// matches (a timing of -1 matches any), and its terms script passes CheckTermScript. Each
        /// qualifying item goes to SetFindItem, and onece stops after the first one. Returns true
        /// if any item was found.
        /// </summary>
        public bool UpdateFindItems(int timing, bool popup, bool onece)
        {
            bool result = false;
            for (int i = 0; i < itemData_.Length; i++)
            {
                if (itemData_[i] != null)
                {
                    ItemData itemData = itemData_[i];
                    if (itemData.findTiming_ == -1)
                    {
                        continue;
                    }

                    if (itemData.state_ != 0)
                    {
                        continue;
                    }

                    if (timing != -1 && timing != itemData.findTiming_)
                    {
                        continue;
                    }

                    if (CheckTermScript(itemData_[i].termsScript_))
                    {
                        SetFindItem(i, popup);
                        result = true;
                        if (onece)
                        {
                            break;
                        }
                    }
                }
            }

            return result;
        }
    }
}

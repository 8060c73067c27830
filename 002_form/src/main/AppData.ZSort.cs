/*
 * Builds and draws a depth-sorted queue of drawables, alongside bar, chip-model, theater and
 * lantern drawing helpers and a few game-state updates. The queue uses two shared fields:
 * gameObjects_ holds rows of nine ints and gameObjectSize_ holds the count in use, both indexed by
 * zlist. The expected sequence is ClearZSortObjects, then InsertGameObject once per drawable, then
 * Zsort, which orders rows by field 2 in ascending order, then DrawZSortObjects. DrawZSortObjects
 * walks the rows in order, sets the mesh depth for each one and picks a drawing routine by field
 * 0. GetEvenlyDivisionArea returns the shared array getEvenlyDivisionArea_tmp_ instead of a new
 * one.
 */
using java.util;
using java.lang;
using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.graph;
using bririlin.unity.graphics;
using bririlin.unity.util;
using System;
using form;
using data;
using game;

namespace main {
	public partial class AppData {

		/// <summary>
		/// ポップアップの優先度を取得する
		/// </summary>
		/// <returns>ポップアップの優先度</returns>		
		public int GetFukidashiPriority(int fukidashi)
		{
			// Codes are tested in this order: 10 or 11 gives 1, 1 gives 2, 12 or 13 gives 3, 32
			// through 34 gives 4, and -1 gives -1. Any other code, including 0, gives 0.
			if (fukidashi == 10
				|| fukidashi == 11)
			{
				return 1;
			}
			else if (fukidashi == 1)
			{
				return 2;
			}
			else if (fukidashi == 12
				|| fukidashi == 13)
			{
				return 3;
			}
			else if (32 <= fukidashi
				&& fukidashi <= 34)
			{
				return 4;
			}
			else if (fukidashi == -1)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}
		/// <summary>
		/// 均等な区分けで配分された領域を取得する
		/// </summary>
		/// <param name="left">配分領域左端</param>
		/// <param name="right">配分領域右端</param>
		/// <param name="padding">余白</param>
		/// <param name="index">何個目か</param>
		/// <param name="max">最大いくつの分割か</param>
		/// <returns>領域を示す配列。0に左端を1に右端を格納する</returns>
		public int[] GetEvenlyDivisionArea(int left, int right, int padding, int index, int max)
		{
			// The padding gaps are taken from the span before dividing it into max equal cells,
			// and the remainder of the integer division is dropped. For example, left 0, right
			// 100, padding 4 and max 3 give width (100-8)/3 = 30, so index 1 spans [34, 64]. max
			// must be positive.
			int width = (right - left - padding * (max - 1)) / max;
			getEvenlyDivisionArea_tmp_[0] = left + index * (width + padding);
			getEvenlyDivisionArea_tmp_[1] = left + index * (width + padding) + width;
			// The same array is returned on every call, so a caller has to read or copy both
			// values before calling again.
			return getEvenlyDivisionArea_tmp_;
		}

		/// <summary>
		/// ユーザデータからゲーム利用キャラクターの取得
		/// </summary>
		/// <param name="map">マップ</param>
		/// <param name="id">参加キャラクター表示用ID</param>
		/// <returns>ゲーム用ユーザ構造体</returns>
		public Human SearchHumanId(Map map, int id)
		{
			// This is a linear scan that compares id_ and not the list position. It returns the
			// first match, or null when no human has that id.
			for (int i = 0; i < map.allHumans_.Size(); i++)
			{
				Human human = (Human)map.allHumans_.ElementAt(i);
				if (human.id_ == id)
				{
					return human;
				}
			}
			return null;
		}

		/// <summary>
		/// プレーンなデザインのバーの描画
		/// </summary>
		/// <param name="g">グラフィクスユーティリティ</param>
		/// <param name="x">表示座標X</param>
		/// <param name="y">表示座標Y</param>
		/// <param name="w">横幅</param>
		/// <param name="h">縦幅</param>
		/// <param name="value">値</param>
		/// <param name="max">最大値</param>
		/// <param name="borderColor">枠線色</param>	
		/// <param name="backColor">背景色</param>
		/// <param name="fillColor">塗りつぶし色</param>		
		public void DrawPlainBar(Graphics g, int x, int y, int w, int h, int value, int max, int borderColor, int backColor, int fillColor)
		{
			/** 枠線部分 */
			g.SetColor(borderColor);
			// The whole rectangle is first filled with the border color, and the inner fill then
			// covers all but a 1-pixel frame.
			g.FillRect(x, y, w, h);
			/** 全体を背景色で塗る */
			g.SetColor(backColor);
			g.FillRect(x + 1, y + 1, w - 2, h - 2);
			/** 埋まっている部分を塗る */
			if (max <= 0)
				return;
			// The fill width is scaled to the inner width (w-2). For example, w 52, value 30 and
			// max 60 give 30*50/60 = 25 pixels. value is clamped first, so a negative value draws
			// no fill and an overlarge value fills fully.
			w = Clamp(value, 0, max) * (w-2) / max;
			if (w <= 0)
				return;
			g.SetColor(fillColor);
			g.FillRect(x + 1, y + 1, w, h - 2);
			g.SetColor(borderColor);
			// A 1-pixel border-colored divider marks the end of the fill. When value equals max,
			// this divider lands on the right frame column.
			g.FillRect(x + 1 + w, y + 1, 1, h - 2);
		}
		
		/// <summary>
		/// プレーンなデザインのバーの描画
		/// </summary>
		/// <param name="g">グラフィクスユーティリティ</param>
		/// <param name="x">表示座標X</param>
		/// <param name="y">表示座標Y</param>
		/// <param name="w">横幅</param>
		/// <param name="h">縦幅</param>
		/// <param name="value">値</param>
		/// <param name="max">最大値</param>
		/// <param name="borderColor">枠線色</param>	
		/// <param name="backColor">背景色</param>
		/// <param name="fillColor">塗りつぶし色</param>
		/// <param name="value2">値２</param>
		/// <param name="fillColor2">塗りつぶし色２</param>
		public void DrawPlainBar(Graphics g, int x, int y, int w, int h, int value, int max, int borderColor, int backColor, int fillColor, int value2, int fillColor2)
		{
			/** 枠線部分 */
			g.SetColor(borderColor);
			g.FillRect(x, y, w, h);
			/** 全体を背景色で塗る */
			g.SetColor(backColor);
			g.FillRect(x + 1, y + 1, w - 2, h - 2);
			/** 埋まっている部分を塗る */
			if (max <= 0)
				return;
			
			// The first segment is computed exactly as in the single-value overload.
			int _w = Clamp(value, 0, max) * (w - 2) / max;
			if (_w > 0) {
			  g.SetColor(fillColor);
			  g.FillRect(x + 1, y + 1, _w, h - 2);

			  g.SetColor(borderColor);
			  g.FillRect(x + 1 + _w, y + 1, 1, h - 2);
			}
			
		  // x advances by the first width even when that width is 0, so the second segment always
		  // starts where the first one ends.
		  x += _w;
		  
			 // value2 is scaled against the same max on its own. The second fill starts on the
			 // first segment's divider column and paints over it when its width is positive.
			 _w = Clamp(value2, 0, max) * (w - 2) / max;
			if (_w > 0) {
			  g.SetColor(fillColor2);
			  g.FillRect(x + 1, y + 1, _w, h - 2);

			  g.SetColor(borderColor);
			  g.FillRect(x + 1 + _w, y + 1, 1, h - 2);
			}
		}
		
		/// <summary>
		/// ３Ｄ風デザインのバーの描画
		/// </summary>
		/// <param name="g">グラフィクスユーティリティ</param>
		/// <param name="x">表示座標X</param>
		/// <param name="y">表示座標Y</param>
		/// <param name="w">横幅</param>
		/// <param name="h">縦幅</param>
		/// <param name="darkColor">暗部の色</param>
		/// <param name="lightColor">明部の色</param>
		/// <param name="fillColor">塗りつぶし色</param>		
		public void Draw3DBar(Graphics g, int x, int y, int w, int h, int darkColor, int lightColor, int fillColor)
		{
			/** 0の場合は描画していない */
			if (w == 0 || h == 0)
				return;
			/** 暗部の色で塗る */
			g.SetColor(darkColor);
			// The dark fill stays visible only along the top row and the left column, because the
			// light fill is offset by 1 and still reaches the right and bottom edges.
			g.FillRect(x, y, w, h);
			/** 明部の色で少しサイズを小さくして塗る */
			g.SetColor(lightColor);
			// The light fill is offset by one pixel but keeps the far edges.
			g.FillRect(x+1, y+1, w-1, h-1);
			/** 縦横-2した当たりが塗りつぶされる */
			w -= 2;
			h -= 2;
			/** 0の場合は描画していない */
			if (w == 0 || h == 0)
				return;
			/** 塗りつぶす */
			g.SetColor(fillColor);
			// The final fill is w-2 by h-2 at the same offset, which leaves a 1-pixel light band
			// on the right and bottom. The zero checks above catch only an exact 0.
			g.FillRect(x+1, y+1, w, h);
		}
		
		/// <summary>
		/// バブルソート
		/// </summary>
		/// <param name="list">ソート対象の配列</param>
		public void BubbleSort(int[] list)
		{
			// The array is sorted in place in descending order. Each outer pass carries the
			// largest remaining value down from the end to position i. For example, [1,3,2]
			// becomes [3,2,1].
			for (int i = 0; i < list.Length - 1; i++)
			{
				for (int j = list.Length - 1; j > i; j--)
				{
					// Values are swapped only when the earlier one is strictly smaller, so equal
					// values keep their order.
					if (list[j - 1] < list[j])
					{
						int tmp = list[j];
						list[j] = list[j - 1];
						list[j - 1] = tmp;
					}
				}
			}	
		}
		
		/// <summary>
		/// 深度順配列の初期化
		/// </summary>
		public void ClearZSortObjects()
		{
			// Only queues 0 and 1 are reset. Their row arrays are kept and reused, and
			// InsertGameObject overwrites all nine fields of each reused row.
			for (int i = 0; i < 2; i++)
			{
				gameObjectSize_[i] = 0;
			}
		}
		
		/// <summary>
		/// 追加描画テーブル
		/// </summary>
		/// <param name="zlist">深度順配列番号</param>
		/// <param name="type">描画物の種類</param>
		/// <param name="id">添え字</param>
		/// <param name="depth">Z深度</param>
		/// <param name="seb">SEBの種類。キャラクターの場合は向き</param>
		/// <param name="frame">SEBのフレームとキャラクターの生存率</param>
		/// <param name="x">表示座標X</param>
		/// <param name="y">表示座標Y</param>
		
		public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y)
		{
			// This overload defaults flag to 0 and layer to -1, meaning no forced layer.
			InsertGameObject(zlist, type, id, depth, seb, frame, x, y, 0, -1);
		}
		/// <summary>
		/// This overload defaults layer to -1.
		/// </summary>
		public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag)
		{
			InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, -1);
		}
		/// <summary>
		/// The row is appended at index gameObjectSize_[zlist]. Rows stay unordered until Zsort
		/// runs.
		/// </summary>
		public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer)
		{
			int[][] list = gameObjects_[zlist];
			int size = gameObjectSize_[zlist];
			/** 空きがない場合は配列を拡張する */
			if (list.Length <= size)
			{
				// When the queue is full it grows by 100 rows. Existing row arrays are carried
				// over by reference, and only the new slots get fresh 9-int arrays.
				int[][] _list = new int[list.Length + 100][];
				for (int i = 0; i < list.Length; i++)
				{
					_list[i] = list[i];
				}
				for (int i = list.Length; i < _list.Length; i++)
				{
					_list[i] = new int[9];
				}
				// The larger array is stored back into gameObjects_ so that later inserts and the
				// draw pass see it.
				gameObjects_[zlist] = list = _list;
			}
			// An existing row array is reused instead of allocating a new one. Field 2 is the sort
			// key that Zsort and DrawZSortObjects read.
			int[] object_ = list[size];
			object_[0] = type;			/** 描画物の種類 */
			object_[1] = id;				/** 添え字 */
			object_[2] = depth;			/** 深度 */
			object_[3] = seb;				/** SEB番号 *//** キャラクターの場合は向きが格納される */
			object_[4] = frame;			/** SEBのフレームとキャラクターの生存率 */
			object_[5] = x;					/** 表示座標X */
			object_[6] = y;				/**表示座標Y */
			object_[7] = flag;
			object_[8] = layer;
			// The count is incremented only after all nine fields are written.
			gameObjectSize_[zlist]++;
		}
		
		/// <summary>
		/// 深度順描画
		/// </summary>
		/// <param name="g">グラフィクスユーティリティ</param>
		/// <param name="zlist">深度順配列番号</param>
		public void DrawZSortObjects(Graphics g, int zlist)
		{
			// This overload passes -1 as typeBits, which has every bit set.
			DrawZSortObjects(g, zlist, -1);
		}
		
		/// <summary>
		/// 深度順描画
		/// </summary>
		/// <param name="g">グラフィクスユーティリティ</param>
		/// <param name="zlist">深度順配列番号</param>
		/// <param name="typeBits">描画を許容するタイプを指定する</param>
		public void DrawZSortObjects(Graphics g, int zlist, int typeBits)
		{
			Human human = null;
			Character chara = null;
			// This is true whenever the current render mode differs from operator 0 with source
			// ratio 255. Rows with flag bit 0 set are skipped in that state.
			bool isFastForward = (g.GetRenderModeOperator() != 0 || g.GetRenderModeSrcRatio() != 255);
			// save_.ints[10] equal to 1 selects the reversed chip layering and, further down,
			// allows sway.
			bool reverseMode = save_.ints[10] == 1;
			int height = frmGame_.GetGameHeight();
			int size = gameObjectSize_[zlist];
			int[][] list = gameObjects_[zlist];			
			MeshManager meshManager = g.GetMeshManager();
			// The depth layer is saved so it can be restored after the loop, because each row
			// overwrites it.
			int currentDepthLayer = meshManager.GetDepthLayer();
			for (int i = 0; i < size; i++)
			{
				int[] object_ = list[i];
				int type = object_[0];
				// Each drawable type owns the bit 1 << type. Rows whose bit is absent from
				// typeBits are skipped.
				if (!BitUtil.Check(typeBits, 1 << type))
					continue;
				bool modeFlag = BitUtil.Check(object_[7], 1 << 0);
				if (modeFlag && isFastForward) {
					continue;
				}
				// Field 2 combines a layer (the quotient by ZORDER_DECK) and a depth within that
				// layer (the remainder scaled by 0.029 and truncated). For example, a remainder of
				// 1000 gives depth 29.
				int depthLayer = object_[2] / ZORDER_DECK;
				int depth = (int)((object_[2] % ZORDER_DECK) * 0.029);
				// When DrawZSortObjectsDepthLayer_ is set, it replaces the layer for every row.
				// The depth is still taken from the row.
				if (DrawZSortObjectsDepthLayer_ != -1)
				{
          depthLayer = DrawZSortObjectsDepthLayer_;
				}
				meshManager.SetDepthLayer(depthLayer);
				meshManager.SetDepth(depth, true);
				if (modeFlag) {
				  // Flagged rows use render mode 0 with a ratio of 96 (160*3/5). The mode is reset
				  // after the switch.
				  g.SetRenderMode(0, 160 * 3 / 5, 0);
				}
				switch (type)	/* 描画物の種類 */
				{
				case 0:
					this.DrawFukidashi(g, object_[5], object_[6], object_[4], object_[8]);
					break;
				case 1:
				case 2:
					if (type == 1)	/* 自分 */
					{
						// Field 1 is a position in allHumans_ and not a human id. Type 1 reads map
						// 0 and type 2 reads map 1.
						human = (Human)maps_[0].allHumans_.ElementAt(object_[1]);
					}
					else			/* 相手 */
					{
						human = (Human)maps_[1].allHumans_.ElementAt(object_[1]);
					}			
					// A human with state bit 8192 set is drawn clipped to the strip left of x 240,
					// whose left edge is the adjusted open-deck position.
					if (human.Check(8192))
					{
						Deck deck = maps_[0].deck_[maps_[0].GetOpenDeck()];
						int cruisingX = 0;
						// 公開デッキの位置Ｘ算出
						cruisingX = this.GetIsometricX(13, 1);
						// マップチップの描画領域に補正
						cruisingX += 0 - frmGame_.camX_;
						if (deck.deckNo_ < save_.ints[37])
						{
							// 拡張デッキ表示時は６ドット持ち上げる
							cruisingX += 6;
						}
						else
						{
							// ロックデッキのフチは４ドット持ち上げる
							cruisingX += 4;
						}
						// クルージング時ははみ出したら見えなくする
						bool isClipping = (cruisingX < 240);
						// The character is drawn only when the cruising edge is left of
						// 240, clipped to the strip between them. Otherwise nothing
						// is drawn for that character.
						if (isClipping && 240 - cruisingX > 0) {
							g.ClipRect(cruisingX, 0, 240 - cruisingX, 240, true);
							this.DrawHuman(g, object_[5], object_[6], object_[3], object_[4], human);
							g.PopClip();
						}
					}
					else
					{
						this.DrawHuman(g, object_[5], object_[6], object_[3], object_[4], human);
					}
					break;
				case 3:
				case 11:
					// Chip sprites come from resChip_ unless field 3 is 1000 or more. In that case
					// resHull_ is used, with field 3 modulo 1000 as the sprite index.
					ResourceManager resource = resChip_;
					// A field 1 value of -1 marks a furniture chip, which is drawn with layer
					// field 8 and skips the model lookup.
					if (object_[1] == -1)
					{
						/** 家具チップ */
						if(object_[3] >= 1000){
							resource = resHull_;
						}
						if (object_[8] == -1)
						{
							resource.seb[object_[3] % 1000].DrawFrame(
								g, object_[5], object_[6], resource.img,
								object_[4], -1);
						}
						else
						{
							resource.seb[object_[3] % 1000].DrawFrame(
								g, object_[5], object_[6], resource.img,
								object_[4], object_[8]);
						}
					}
					else
					{
						/** マップチップ */
						/** 上位桁がモデルのID */
						int modelId = object_[1] / 10000;
						if(object_[3] >= 1000){
							resource = resHull_;
						}
						// For map chips the model index is field 1 divided by 10000. For example,
						// 230045 selects chipModels_[23].
						ChipModel model = chipModels_[modelId];
						Seb _seb = resource.seb[object_[3] % 1000];
						// Sway applies only to models with state bit 524288. Its offset is built
						// from save_.ints[38] / 100.
						int swayingOffset = 0;
						if(model.Check(524288)){
							// ゆらめているのチップだったら
							swayingOffset = save_.ints[38] / 100;
							// Values 0, 1 and 2 are kept, while 3 becomes 1, 4 becomes 0 and 5
							// becomes -1, so the offset rises and falls back.
							if (swayingOffset >= 3) {
								swayingOffset = 4 - swayingOffset;
							}
							// Sway is turned off whenever save_.ints[10] is 0.
							if (save_.ints[10] == 0) {
								swayingOffset = 0;
							}
						}
						if (object_[8] == -1)
						{
							// With no forced layer, queue 1 and reverse mode draw every layer. A
							// swaying chip draws layer 0 shifted and then layers 1 and up
							// unshifted.
							if (zlist == 1 || reverseMode)
							{
								if(model.Check(524288)){
									// 描画レイヤー指定ないで ゆらめているのチップだったら
									DrawSebU(g, object_[5], object_[6], _seb, resource.img, object_[4], 0, swayingOffset);
									for(int i2 = 1 ; i2 < _seb.GetLayersNum() ; i2++){
										_seb.DrawFrame(
											g, object_[5], object_[6], resource.img,
											object_[4], i2);
									}
								}else{
									_seb.DrawFrame(
										g, object_[5], object_[6], resource.img,
										object_[4], -1);
								}
							}
							else
							{
								// In queue 0 outside reverse mode, a model without solidLayers_
								// draws every layer, or, when it sways, layer 0 shifted plus only
								// its last layer.
								if (model.solidLayers_.Length == 0)
								{
									if(model.Check(524288)){
										DrawSebU(g, object_[5], object_[6], _seb, resource.img, object_[4], 0, swayingOffset);
										if(_seb.GetLayersNum() > 1){
											_seb.DrawFrame(
												g, object_[5], object_[6], resource.img,
												object_[4], _seb.GetLayersNum() - 1);
										}
									}else{
										_seb.DrawFrame(
											g, object_[5], object_[6], resource.img,
											object_[4], -1);
									}
								}
								else
								{
									// Otherwise only the layers listed in solidLayers_ are drawn,
									// each shifted when the model sways.
									for (int j = 0; j < model.solidLayers_.Length; j++)
									{
										if(model.Check(524288)){
											DrawSebU(g, object_[5], object_[6], _seb, resource.img, object_[4], model.solidLayers_[j], swayingOffset);
										}else{
											_seb.DrawFrame(
												g, object_[5], object_[6], resource.img,
												object_[4], model.solidLayers_[j]);
										}
									}
								}
							}
						}
						else
						{
							// 描画レイヤーを明示的に指定する
							if(model.Check(524288)){
								// With a forced layer, a swaying chip always draws shifted layer 0
								// first.
								DrawSebU(g, object_[5], object_[6], _seb, resource.img, object_[4], 0, swayingOffset);
								// The forced layer is added only when it is not 0, so that layer 0
								// is not drawn a second time.
								if(object_[8] != 0){
									_seb.DrawFrame(
										g, object_[5], object_[6], resource.img,
										object_[4], object_[8]);
								}
							}else{
								_seb.DrawFrame(
									g, object_[5], object_[6], resource.img,
									object_[4], object_[8]);
							}
						}
					}
					break;
				case 10:
					{
						/** 家具チップインビジブル */
						ResourceManager _resource = resChip_;
						if(object_[3] >= 1000){
							_resource = resHull_;
						}
						// Type 10 uses the same resource choice as furniture chips but always
						// draws all layers.
						Seb _seb = _resource.seb[object_[3] % 1000];
						_seb.DrawFrame(
								g, object_[5], object_[6], _resource.img,
								object_[4], -1);
					}
					break;
				case 7:
					// A lantern is drawn only when field 1 is not -1. Otherwise type 7 draws
					// nothing.
					if (object_[1] != -1)
					{
						/** 照明チップ */
						DrawLantern(g, object_[5], object_[6], object_[3], object_[4]);
					}
					break;
				case 4:
					// Only a nonzero frame of sprite 76 takes the tinted path. Frame 0 falls
					// through to a plain draw.
					if (object_[3] == 76 && object_[4] > 0) // resGame_.seb[76]はテーブルを示す。
					{
						/** シアターのダンサー */
						int itemId = object_[1];
						// Field 1 packs the cell as map*100000 + deck*10000 + a*100 + b. For
						// example, 123456 gives map 1, deck 2 and mapchips_[34][56].
						MapChip mapChip = maps_[itemId / 100000].deck_[(itemId % 100000) / 10000].mapchips_[(itemId % 10000) / 100][itemId % 100];
						Building building = mapChip.GetBuilding();
						if(building.GetTaskSize() > 0){
							int[] task = (int[])building.task_.FirstElement();
							int taskId = task[0];
							int index = 0;
							// This finds the first DANCER_ALPHA entry whose key is above the task
							// id minus 20, clamped to the last entry. The tint is then
							// interpolated from the previous entry.
							for (; index < DANCER_ALPHA.Length; index++)
							{
								if ((taskId - 20) < DANCER_ALPHA[index][0])
								{
									break;
								}
							}
							if (DANCER_ALPHA.Length <= index)
							{
								index = DANCER_ALPHA.Length - 1;
							}
							int[] from = DANCER_ALPHA[index - 1];
							int[] to = DANCER_ALPHA[index];
							// The previous entry is weighted by ease and the next by 100 minus
							// ease, and the result is clamped to 0 to 255.
							int ease = Graph.Easing(100, 0, to[0] - from[0], (taskId - 20) - from[0], 0);
							int r = Clamp((from[1] * ease + to[1] * (100 - ease)) / 100, 0, 255);
							int g_ = Clamp((from[1] * ease + to[1] * (100 - ease)) / 100, 0, 255);
							g.SetRenderMode(1, r, g_);
							resGame_.seb[object_[3]].DrawFrame(
								g, object_[5], object_[6], resGame_.img,
								object_[4], object_[8]);
							// Render mode 0, 255, 0 is restored right after the tinted draw, so
							// that later rows are not tinted.
							g.SetRenderMode(0, 255, 0);
						}
					}
					else
					{
						resGame_.seb[object_[3]].DrawFrame(
							g, object_[5], object_[6], resGame_.img,
							object_[4], object_[8]);
					}
					break;
				case 5:
					/** オブジェクト */
					resCom_.seb[object_[3]].DrawFrame(g, object_[5], object_[6], resCom_.img, object_[4], object_[8]);
					break;
				case 6:
					/** フキダシ */
					if (object_[1] < 1000)
					{
						// A field 1 value below 1000 indexes map 0's humans, and 1000 or more
						// indexes map 1 after % 1000. For example, 1005 gives map 1, index 5.
						human = (Human)maps_[0].allHumans_.ElementAt(object_[1]);
					}
					else
					{
						human = (Human)maps_[1].allHumans_.ElementAt(object_[1] % 1000);
					}
					chara = human.GetCharacter();
					int px = object_[5];
					int py = object_[6] - 6;
					// Characters with state bit 16 show a satisfaction gauge. It uses frame 2 and
					// an extra icon (sprite 84) once satisfaction_ reaches GetSatisfactionMax.
					if (chara.Check(16))
					{
						resCom_.DrawSeb(g, px, object_[6] - 1, 64, human.satisfaction_ >= chara.GetSatisfactionMax() ? 2 : 1);
						// The gauge is passed on a 0 to 1000 scale. For example, satisfaction 30
						// of max 60 gives 500, and values above max are capped at 1000.
						DrawSeb(g, px - 12, object_[6] - 4, resCom_.seb[65], resCom_.img,0, ClampMax(human.satisfaction_ * 1000 / chara.GetSatisfactionMax(), 1000), 1000);
						if (human.satisfaction_ >= chara.GetSatisfactionMax())
						{
							resCom_.DrawSeb(g, px + 3, object_[6] - 1 - 10, 84);
						}
					}
					else
					{
						resCom_.DrawSeb(g, px, object_[6], 94, 0);
						// Other characters show an estimation gauge, which is full whenever fan_
						// is exactly 100.
						int val = 0;
						if (chara.fan_ == 100)
						{
							val = 1000;
						}
						else
						{
							// The divisor is estimationMax_ minus 1. For example, estimation 4
							// with max 9 gives 4000/8 = 500.
							val = ClampMax(human.estimation_ * 1000 / (human.estimationMax_ - 1), 1000);
						}
						DrawSeb(g, px, object_[6], resCom_.seb[94], resCom_.img,1, val, 1000);
						if (chara.fan_ == 100)
						{
							resCom_.DrawSeb(g, px - 13, object_[6] - 1 - 3, 126);
						}
						py = object_[6] - 6;
					}
					// A gain and a loss use different number images, 44 and 46. A loss is shown as
					// its absolute value, and 0 shows no number.
					if (human.addSatisfactionValue_ > 0)
					{
						DrawNumImage(g, 44, ";", human.addSatisfactionValue_, "", px + 15, py);
					}
					if (human.addSatisfactionValue_ < 0)
					{
						DrawNumImage(g, 46, ";", -human.addSatisfactionValue_, "", px + 15, py);
					}
					break;
				case 12:
					/** エンブレムフキダシ */
					resEmblem_.seb[object_[3]].DrawFrame(
						g, object_[5], object_[6], resEmblem_.img,
						object_[4], object_[8]);
					break;

				case 13:
					/** ダンサー */
					DrawDancer(
						g, object_[5], object_[6], object_[1], object_[3],
						object_[4]);
					break;
				case 14:
					/** 通知 */
					g.ClipRect(object_[1] - 11 + 3 - 22, 0, 64, height, true);
					resGame_.seb[object_[3]].DrawFrame(
						g, object_[5], object_[6], resGame_.img,
						object_[4], object_[8]);
					g.PopClip();
					break;
				case 15:
					/** 唸珠 */
					DrawGadget(g, object_[5], object_[6], object_[1], object_[3], object_[4]);
					break;
				case 16:
					/** エレベータ */
					if(object_[1] == 0){
						if(!isFastForward && object_[8] < 255){
							g.SetRenderMode(1, object_[8], 255 - object_[8]);
						}
						resVehicle_.DrawSeb(g, object_[5], object_[6], object_[3], object_[4]);
						if(!isFastForward && object_[8] < 255){
							g.SetRenderMode(0, 255, 0);
						}
					}
					break;
				}
				// This undoes the ratio-96 mode set for flagged rows so that it does not leak into
				// the next row.
				if (modeFlag) {
				  g.SetRenderMode(0, 255, 0);
				}
			}
			// The depth layer saved before the loop is restored.
			meshManager.SetDepthLayer(currentDepthLayer);
		}
		
		/// <summary>
		/// ソート実行</br>
		/// ※クイックソート
		/// </summary>
		/// <param name="zlist">深度順配列番号</param>
		public void Zsort(int zlist)
		{
			/** 要素0の場合はソートしない */
			if (gameObjectSize_[zlist] <= 0)
				return;
			// The queue is sorted by field 2 (depth) in ascending order, so DrawZSortObjects draws
			// lower values first. The order of rows with equal depth is not kept.
			QuickSort(gameObjects_[zlist], 0, gameObjectSize_[zlist]-1);
		}

		/// <summary>
		/// クイックソート
		/// </summary>
		/// <param name="a">ソート対象の配列</param>
		/// <param name="i">ソート範囲:始め</param>
		/// <param name="j">ソート範囲:終わり</param>
		private void QuickSort(int[][] a, int i, int j)
		{
			// A single-element range is already sorted.
			if (i == j)
				return;
			// Pivot returns -1 when every depth in the range is equal, which ends the recursion
			// for that range.
			int index = Pivot(a, i, j);
			if (index != -1)
			{
				// Both sides are guaranteed to be non-empty: the pivot is the larger of two
				// distinct depths, so at least one element falls below it and at least one matches
				// it.
				int k = Partition(a, i, j, a[index][2]);
				QuickSort(a, i, k-1);
				QuickSort(a, k, j);
			}
		}

		/// <summary>
		/// 分割支点取得
		/// </summary>
		/// <param name="a">ソート対象の配列</param>
		/// <param name="i">ソート範囲:始め</param>
		/// <param name="j">ソート範囲:終わり</param>
		/// <returns></returns>
		private int Pivot(int[][] a, int i, int j)
		{
			// Rows equal to the first depth are skipped to find the first differing one.
			int k = i + 1;
			while (k <= j && a[i][2] == a[k][2])
			{
				k++;
			}
			if (k > j)
				return -1;
			// The larger of the two differing depths is chosen. For example, depths 5 then 3
			// select index i with value 5.
			if (a[i][2] >= a[k][2])
				return i;
			return k;
		}

		/// <summary>
		/// 配列の分割
		/// </summary>
		/// <param name="a">ソート対象の配列</param>
		/// <param name="i">ソート範囲:始め</param>
		/// <param name="j">ソート範囲:終わり</param>
		/// <param name="x">基準値</param>
		/// <returns></returns>
		private int Partition(int[][] a, int i, int j, int x)
		{
			int l = i;
			int r = j;
			// Rows with depth below x are gathered on the left and the rest on the right, with
			// swaps made from both ends. For example, [5,3,8] with x 5 becomes [3,5,8] and returns
			// 1.
			for (; l <= r; l++, r--)
			{
				while (l <= j && a[l][2] < x)
					l++;
				while (r >= i && a[r][2] >= x)
					r--;
				if (l > r)
				{
					break;
				}
				int[] temp = a[l];
				a[l] = a[r];
				a[r] = temp;
			}
			// l is the first index of the part with depth at least x.
			return l;
		}
		
		/// <summary>
		/// 人間メーターの描画
		/// </summary>
		/// <param name="g">グラフィクスユーティリティ</param>
		/// <param name="x">表示座標X</param>
		/// <param name="y">表示座標Y</param>
		/// <param name="w">横幅</param>
		/// <param name="seb">白い枠のSEB番号</param>
		/// <param name="value">値</param>		
		/// <param name="max">最大値</param>		
		/// <param name="color">塗りつぶし色</param>		
		public void DrawHumanBar(Graphics g, int x, int y, int w, int seb, int value, int max, int color)
		{
			// The frame sprite sits 11 pixels left of the bar. A black 6-pixel-high border is
			// drawn first, then a white 4-pixel track.
			resCom_.DrawSeb(g, x-w/2-1-10, y-2-1-2, seb, 0);
			g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
			g.FillRect(x-w/2-1, y-2-1, w+2, 6);
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			g.FillRect(x-w/2, y-2, w, 4);
			if (value < max)
			{
				// The fill is proportional. For example, w 40, value 15 and max 60 give 10 pixels.
				int _w = value * w / max;
				if (_w > 0)
				{
					g.SetColor(color);
					g.FillRect(x - w / 2, y - 2, _w, 4);
				}
			}
			else
			{
				// A value at or above max draws a full yellow bar plus icon 48 instead of the
				// proportional fill.
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 0));
				g.FillRect(x-w/2, y-2, w, 4);
				resCom_.DrawSeb(g, x+4, y-2+1, 48);
			}
		}
		
		/// <summary>
		/// チップモデルの描画
		/// </summary>
		/// <param name="g">グラフィクスユーティリティ</param>
		/// <param name="model">チップモデル情報</param>
		/// <param name="x">表示座標X</param>
		/// <param name="y">表示座標Y</param>
		/// <param name="nightEnable">夜間チップ識別フラグ</param>
		/// <param name="centering">下辺中央構造フラグ</param>
		public void DrawChipModel(Graphics g, ChipModel model, int x, int y, bool nightEnable, bool centering)
		{
			// The frame defaults to model.frame_, floored at 0.
			DrawChipModel(g, model, x, y, nightEnable, ClampMin(model.frame_, 0), centering);
		}
		
		/// <summary>
		/// チップモデルの描画
		/// </summary>
		/// <param name="g">グラフィクスユーティリティ</param>
		/// <param name="model">チップモデル情報</param>
		/// <param name="x">表示座標X</param>
		/// <param name="y">表示座標Y</param>
		/// <param name="nightEnable">夜間チップ識別フラグ</param>
		/// <param name="frame">フレーム番号</param>
		/// <param name="centering">下辺中央構造フラグ</param>
		public void DrawChipModel(Graphics g, ChipModel model, int x, int y, bool nightEnable, int frame, bool centering)
		{
			// This overload defaults to drawing the theater front too.
			DrawChipModel(g, model, x, y, nightEnable, frame, centering, true);
		}
		
		/// <summary>
		/// チップモデルの描画
		/// </summary>
		/// <param name="g">グラフィクスユーティリティ</param>
		/// <param name="model">チップモデル情報</param>
		/// <param name="x">表示座標X</param>
		/// <param name="y">表示座標Y</param>
		/// <param name="nightEnable">夜間チップ識別フラグ</param>
		/// <param name="frame">フレーム番号</param>
		/// <param name="centering">下辺中央構造フラグ</param>
		/// <param name="theaterAll">シアターの正面を表示するかどうかです。trueなら正面も含めて表示します。</param>
		public void DrawChipModel(Graphics g, ChipModel model, int x, int y, bool nightEnable, int frame, bool centering, bool theaterAll)
		{
			// The base sprite uses model.frame_, not the frame argument. The argument is used only
			// for model 142.
			int f = model.frame_;
			ResourceManager resource = frmGame_.GetChipResource(model);
			/** 横幅、縦幅とオフセットとるよ */
			short[] rect = resource.seb[model.seb_ % 1000].GetBoundingRect(f);
			/** 下辺を割り出す */
			int bottom = rect[1] + rect[3];
			/** 下辺中央構造の場合は座標を補正する */
			if (centering)
			{
				// The sprite's bottom (elements 1 and 3 of the bounding rect, added together) is
				// aligned to y+21. For example, -30 and 40 give a bottom of 10, so y grows by 11.
				y += 21 - bottom;
			}
			if (centering && model.id_ == 142)	/** おうちデート */
			{
				ChipModel wine = chipModels_[108];
				ResourceManager wineResource = frmGame_.GetChipResource(wine);
				// Model 142 with centering is shifted by (10, -4) and has chip model 108 drawn
				// beside it, using frame 36 when frame is 0 and 37 otherwise.
				if (frame == 0)
				{
					x += 10;
					y -= 4;
					wineResource.DrawSeb(g, x - 22, y - 11, wine.seb_ % 1000, 36);
				}
				else
				{
					x += 10;
					y -= 4;
					wineResource.DrawSeb(g, x - 22, y - 11, wine.seb_ % 1000, 37);
				}
			}
			if (model.id_ == 142)	/** おうちデート */
			{
				f = frame;
			}
			// Every overlay below is drawn after the base sprite, so each one appears on top of
			// it.
			resource.DrawSeb(g, x, y, model.seb_ % 1000, f);
			if (model.id_ == 116)	/** アンティーク時計 */
			{
				resGame_.DrawSeb(g, x, y, 48, 0);
			}
			if (model.id_ == 117)	/** グランドピアノ */
			{
				resGame_.DrawSeb(g, x, y, 123, 1);
				resGame_.DrawSeb(g, x, y, 124, 1);
				resGame_.DrawSeb(g, x, y, 123, 0);
				resGame_.DrawSeb(g, x, y, 124, 0);
			}
			if (model.id_ == 110)	/** ミラーボール */
			{
				resGame_.DrawSeb(g, x, y, 50, 0);
			}
			if (model.id_ == 77)	/** コタツ */
			{
				resGame_.DrawSeb(g, x, y, 29, 0);
				resGame_.DrawSeb(g, x, y, 54, 0);
				resGame_.DrawSeb(g, x, y, 90, 0);
			}
			if (model.id_ == 56)	/** スティールラック */
			{
				resGame_.DrawSeb(g, x, y, 117, 0);
				resGame_.DrawSeb(g, x, y, 116, 0);
			}
			if (model.id_ == 133)	/** ライトキャリー */
			{
				resGame_.DrawSeb(g, x, y, 52, 0);
			}
			if (model.id_ == 16)	/** 機械獣ガジェット */
			{
				resGame_.DrawSeb(g, x + 12, y - 8, 88, 0);
				// Only the first registered item with category 4 and a nonzero state_ is drawn as
				// the gadget, and the loop stops there.
				for (int i = 0; i < model.registEnableItems_.Length; i++)
				{
					ItemData item = itemData_[model.registEnableItems_[i]];
					if (item.category_ != 4)
						continue;
					if (item.state_ == 0)
						continue;
					DrawGadget(g, x + 12 - 9 + 1, y - 8 - 8 - 1, item.data_[0][0], 0, 0);
					break;
				}
				resGame_.DrawSeb(g, x, y, 53, 0);
			}
			if (model.id_ == CHIP_INTERNET)	/** インターネットブラウザ */
			{
				resGame_.DrawSeb(g, x, y, 63, 0);
			}
			if (model.type_ == 0) /** ベッド */
			{
				// The bed kind in data_[0] selects the board offsets in BEDS and the sprites
				// 59+kind and 55+kind. The boards are drawn before the frame sprite.
				int[][] data = ChipModel.BEDS[model.data_[0]];
				int boardSeb = 59 + model.data_[0];
				for (int i = 0; i < data.Length; i++)
				{
					resGame_.DrawSeb(g, x + data[i][0], y + data[i][1], boardSeb, 0, 1);
				}
				resGame_.DrawSeb(g, x, y, 55 + model.data_[0], 0);
			}
			if (model.id_ == CHIP_EXCURSION)	/** 遠足 */
			{
				// The excursion chip draws characters_[2] at the node offset picked through
				// nodeTable_[1][0][0].
				int[] node = model.nodes_[model.nodeTable_[1][0][0]];
				DrawHuman(g, x + node[2], y + node[3], 3, 0, 0, characters_[2]);
				resGame_.DrawSeb(g, x, y, 64, 0);
			}
			if (model.id_ == CHIP_THEATER)	/** 劇場 */
			{
				resGame_.DrawSeb(g, x, y, 74, 0);
				// DrawTheater passes false here so that it can draw the front itself, either
				// tinted or plain.
				if (theaterAll)
				{
					resGame_.DrawSeb(g, x, y, 76, 0);
					resGame_.DrawSeb(g, x, y, 75, 0);
					resGame_.DrawSeb(g, x, y, 75, 1);
				}
			}
			if (model.id_ == 30)	/** オーロラ柱 */
			{
				resGame_.DrawSeb(g, x, y, 94, 0);
			}
			if (model.id_ == 4)	/** 釣竿 */
			{
				resGame_.DrawSeb(g, x + 17, y - 16, 83, 0);
				resGame_.DrawSeb(g, x, y, 82, 0);
			}
			if (model.id_ == 3)	/** 貝塚 */
			{
				resGame_.DrawSeb(g, x, y, 79, 0);
				resGame_.DrawSeb(g, x + 20, y + 10, 80, 0);
			}
			if (model.id_ == 65)	/** リリアンタワー */
			{
				resGame_.DrawSeb(g, x + 48, y, 21, 0);
				resGame_.DrawSeb(g, x, y, 20, 0);
			}
			if (model.id_ == 58)	/** ブラスドア */
			{
				resGame_.DrawSeb(g, x, y, 108, 0);
				resGame_.DrawSeb(g, x, y, 109, 0);
			}
			if (model.id_ == 59)	/** ブーツコースト */
			{
				resGame_.DrawSeb(g, x, y, 112, 0);
				resGame_.DrawSeb(g, x, y, 111, 0);
			}
			if (model.id_ == 60)	/** ウィンドロットオルゴール */
			{
				resGame_.DrawSeb(g, x, y, 114, 0);
				resGame_.DrawSeb(g, x, y, 113, 0);
			}
			if (model.id_ == 54)	/** コミカルソファ */
			{
				resGame_.DrawSeb(g, x, y, 18, 0);
			}
		}
		
		/// <summary>
		/// シアターのダンサーも含めての描画
		/// </summary>
		/// <param name="g">グラフィクスユーティリティ</param>
		/// <param name="x">表示座標X</param>
		/// <param name="y">表示座標Y</param>
		/// <param name="nightEnable">夜間チップ識別フラグ</param>
		/// <param name="frame">フレーム番号</param>
		/// <param name="centering">下辺中央構造フラグ</param>
		/// <param name="danceItem">演技アイテムＩＤ</param>
		/// <param name="loop">ループ回数</param>
		public void DrawTheater(Graphics g, int x, int y, bool nightEnable, int frame, bool centering, int danceItem, int loop)
		{
			// The chip model's own front sprites are suppressed, and this method draws them below.
			DrawChipModel(g, chipModels_[CHIP_THEATER], x, y, nightEnable, frame, centering, false);
			// ダンサーの描画
			if (danceItem != -1)
			{
				ItemData item = itemData_[danceItem];
				// Row 0 of the dancer table holds the frame divisor. The rows after it hold each
				// dancer's x offset, y offset and dancer value.
				int[][] params_ = ChipModel.THEATER_DANCERS_PARAM[item.data_[0][0]];
				for (int j = 1; j < params_.Length; j++)
				{
					// The dancer frame is loop divided by the divisor, wrapped to the frame count
					// of sprite 73.
					DrawDancer(g, x + 22 - 4 + params_[j][0] - 24, y + 11 - 42 + 2 + params_[j][1] + 8, params_[j][2], 73, loop / params_[0][0] % resGame_.seb[73].GetMaxFrame());
				}
				
				// 透過度設定の時間積算
				int[][] alpha = {
					new int[]{0, 128, 220},
					new int[]{20, 160, 200},
					new int[]{40, 128, 220},
				};
				
				// The tint runs on a 40-step cycle. Steps 0 to 19 ease from entry 0 to entry 1,
				// and steps 20 to 39 ease from entry 1 to entry 2. Only the second column of each
				// entry feeds the value, going 128, then 160, then 128.
				int calcLoop = loop % 40;
				int from = 0;
				if (20 <= calcLoop)
				{
					from = 1;
				}
				int[] a = alpha[from];
				int[] b = alpha[from + 1];
				int ease = Graph.Easing(100, 0, b[0] - a[0], calcLoop - a[0], 0);
				// The same weighted value is used for both render-mode arguments and is clamped to
				// 0 to 255.
				int r = Clamp((a[1] * ease + b[1] * (100 - ease)) / 100, 0, 255);
				int g_ = Clamp((a[1] * ease + b[1] * (100 - ease)) / 100, 0, 255);
				g.SetRenderMode(1, r, g_);
				resGame_.DrawSeb(g, x, y, 76, 1);
				g.SetRenderMode(0, 255, 0);
			}
			else
			{
				resGame_.DrawSeb(g, x, y, 76, 0);
				resGame_.DrawSeb(g, x, y, 75, 0);
				resGame_.DrawSeb(g, x, y, 75, 1);
			}
		}

		/// <summary>
		/// 照明の描画</br>
		/// 照明チップはダイナミック表示を行う
		/// </summary>
		/// <param name="g">グラフィクスユーティリティ</param>
		/// <param name="x">表示座標X</param>
		/// <param name="y">表示座標Y</param>
		/// <param name="seb">SEB番号</param>
		/// <param name="frame">フレーム番号</param>
		public void DrawLantern(Graphics g, int x, int y, int seb, int frame)
		{
			int light = 255;
			bool reverseMode = save_.ints[10] == 1;
			ResourceManager resource = resChip_;
			if (seb >= 1000) {
				resource = resHull_;
			}
			// Nothing is drawn until save_.ints[16] reaches 17.
			if (17 <= save_.ints[16])
			{
				int[] sprite = resource.seb[seb % 1000].GetSprite(frame, 0);
				// Only a frame whose first layer sprite has element 1 equal to -1 and a nonzero
				// element 4 gets a glow. Elements 6 and 7 give its offset.
				if (sprite[1] == -1 && sprite[4] != 0)
				{
					/** 光球単体の表示座標を算出する */
					int px = x + sprite[6];
					int py = y + sprite[7];
					if (reverseMode)
					{
						// The strength rises in thirds from 17: 17 gives 0, 18 gives 85 and 20 or
						// more gives 255.
						light = 255 * Clamp(save_.ints[16] - 17, 0, 3) / 3;
						light = Clamp(light, 0, 255);
						g.SetRenderMode(1, light, 255);
						g.SetColor(Graphics.GetColorOfRGB(48, 48, 32));
						// Five filled circles of diameter 6, 8, 12, 20 and 24 are drawn, smallest
						// first, around the glow point.
						g.FillArc(px-3, py-3, 6, 6, 0, 360);
						g.SetColor(Graphics.GetColorOfRGB(32, 32, 24));
						g.FillArc(px-4, py-4, 8, 8, 0, 360);
						g.SetColor(Graphics.GetColorOfRGB(24, 24, 18));
						g.FillArc(px-6, py-6, 12, 12, 0, 360);
						g.SetColor(Graphics.GetColorOfRGB(24, 24, 18));
						g.FillArc(px-10, py-10, 20, 20, 0, 360);
						g.SetColor(Graphics.GetColorOfRGB(12, 12, 8));
						g.FillArc(px-12, py-12, 24, 24, 0, 360);
						g.SetRenderMode(0, 255, 0);
					}
					else
					{
						// Outside reverse mode, sprite 45 is drawn instead of the circles.
						resGame_.DrawSeb(g, px, py, 45, 0);
					}
				}
			}
		}
		
		/// <summary>
		/// 公開時評価アップ
		/// </summary>
		/// <param name="human">公開したキャラクター</param>
		public void AttainEstimation(Human human)
		{
			Character chara = human.GetCharacter();
			// The gain is capped at 100 minus fan_, so fan_ never passes 100 when it starts at or
			// below 100. For example, fan_ 98 allows a gain of at most 2.
			int addEst = ClampMax(4 + Random(3), 100 - chara.fan_); /** 4 + ( 0〜 2 ) */
			save_.ints[71] += addEst;
			chara.fan_ += addEst;
			chara.fanUpCount_++;
			AddPopupMessage(3, "", -1, -1, 88, 0, true, chara.id_, new int[] {addEst});
			// save_.ints[8] receives the character id before the event runs.
			save_.ints[8] = chara.id_;

			// The level-up explanation event is executed only the first time.
			if (!CheckAlreadyEvent(EVENT_EXPL_LEVELUP)) {
				ExecEvent(EVENT_EXPL_LEVELUP, chara.name_, null);
			}
		}

		/// <summary>
		/// ポップアップスクリプトバッファへの追加
		/// </summary>
		/// <param name="script">ポップアップに登録するスクリプト</param>
		/// <param name="popId">ポップアップ識別用ＩＤ</param>
		/// <param name="popMsg">文章内の埋め込み文字列</param>
		public void AddPopupScriptBuffer(int[] script, int popId, string popMsg)
		{
			// Nulls are replaced with an empty array and an empty string, so consumers of the
			// buffer never see null for these fields.
			if (script == null) {
				script = new int[0];
			}
			if (popMsg == null) {
				popMsg = "";
			}
			// Each entry is an object array of script, boxed id and message, in that order.
			popupScriptBuffer_.AddElement(new object[]{
				script, new JInteger(popId), popMsg
			});
		}
		
		/// <summary>
		/// 受注処理
		/// </summary>
		/// <para>
		/// チラシ情報を参照して受注処理を行う。
		/// 
		/// 引数のチラシ情報は、マップに登録されたものを参照してください。
		/// オブジェクト情報を編集するメソッドは、マップやマップチップに登録されたオブジェクトでないと無効になります。
		/// アートの製作依頼を受注すると、デッキ持っていき前のイベントが起こり、それをキャンセルしてもアイテム受け渡し前のイベントが起こる仕様です
		/// </para>
		/// <param name="invest">受注するチラシ情報</param>
		public void StartInvest(InvestData invest)
		{
			// Money is deducted and a report is added only for a positive cost.
			if (invest.GetCost() > 0)
			{
				SubMoney(invest.GetCost());
				AddReport(1,
					4, invest.GetCost());
			}
			// Progress is reset and the state is set to 2 on every start.
			invest.developTime_ = 0;
			invest.ChangeState(2);
			
			/** アートの製作依頼の場合、チラシの製作コードでは終了時刻を指定しない仕様なので */
			if (invest.type_ == 1) {
				int now = GetTime();
				// Develop time is counted as four units per second, the same factor used by the
				// divide by 4 below. For example, at now 72000 the result is (14400+17400)*4 =
				// 127200.
				invest.developTimeMax_ = (86400 - now + 17400) * 4;
			}
			/** 仕事依頼の場合、指定された時刻に終わる様に開発時間を求め直す */
			else if (invest.finishTime_ != -1) {
				/** 現在時刻 */
				int now = GetTime();
				/** 計算に使う基準時間 */
				int first = invest.firstDevelopTimeMax_ / 4;
				/** いくら引いた時刻が終了時刻か */
				int startTime = (now + first) % 86400;
				// startTime is when the base develop time would run out. When finishTime_ is later
				// that day, the gap is added; otherwise the count wraps past midnight. For
				// example, now 36000, base 14400 and finish 43200 give 14400 + 3600*4 = 28800.
				if (startTime < invest.finishTime_) {
					invest.developTimeMax_ = invest.firstDevelopTimeMax_ + (invest.finishTime_ - startTime) * 4;
				}
				else {
					invest.developTimeMax_ = invest.firstDevelopTimeMax_ + (86400 - startTime + invest.finishTime_) * 4;
				}
			}
			// The execution count is incremented before the script runs.
			invest.executeCount_++;
			string countryName = null;
			if (invest.type_ == 3)
			{
				countryName = GetIndustryCountry(invest).name_;
			}
			// save_.ints[8] is set to the invited character when there is one, and to the client
			// otherwise.
			save_.ints[8] = (invest.inviteChara_ != -1)
				? invest.inviteChara_ : invest.client_;
			// Only type 3 passes a country name to the script. Every other type passes null.
			ExecuteScript(invest.investScript_, true, countryName, (int[])null, 0);
		}

		/// <summary>
		/// 出入り記録の登録
		/// </summary>
		/// <param name="chara">人物ＩＤ</param>
		/// <param name="type">イベント種類</param>
		/// <param name="arg">イベント引数</param>
		public void AddLodgingLog(int chara, int type, int arg)
		{
			int[] a = new int[4];
			// Entries are stamped in minutes of GetTime.
			a[0] = GetTime() / 60;
			a[1] = chara;
			a[2] = type;
			a[3] = arg;
			// The newest entry goes to index 0.
			lodgingLog_.InsertElementAt(a, 0);
			// The oldest entry is dropped once the count reaches 60, so the log holds at most 59
			// entries after each call.
			if (lodgingLog_.Size() >= 60)
			{
				lodgingLog_.RemoveElementAt(lodgingLog_.Size()-1);
			}
		}
	}
}

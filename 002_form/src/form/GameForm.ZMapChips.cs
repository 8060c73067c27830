/*
 * Builds the per-frame set of depth-sorted draw entries for one map's chips. It first picks the
 * chips to draw. When frontClips is given, it gathers chips from the bspList_ grid cells under the
 * camera view and uses each chip's inserted_ flag to drop duplicates. Otherwise it copies the
 * map's own chip list. Each chosen chip then gets a screen position, and GetZListBits turns a
 * sprite rectangle and a view mask into bits, where zero means skip. Those bits feed
 * InsertGameObject, InsertGameObjectLayer and DrawLayout for the ground, construction tiles,
 * empty-chip markers, the chip model and many per-model overlays. The fields drawMapChips_ and
 * drawMapChipCount_ are overwritten on every call.
 */
using System;
using System.Runtime;

using UnityEngine;
using bririlin;
using bririlin.unity;
using bririlin.unity.graph;
using bririlin.unity.m3d4;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using data;
using game;
using form;

namespace form {
	public partial class GameForm:MyFormBase {
		//Z通り決め
		public void MakeZMapChips(Map map,int[] frontClips){
			// Bit 1 of the per-chip viewFlag can only be set from night chips when it is night
			// time and time effects are enabled at the same time.
			bool nightFlag=apdat_.CheckNightTime() && apdat_.IsTimeEffectEnable();
			// Read once per call and used by several model branches below; it is true only when
			// save slot 10 holds exactly 1.
			bool tenshiFlag=(apdat_.save_.ints[10]==1);

			//描画するチップを選ぶ。
			int[] mapViewOffset=map.GetOffset();
			if (frontClips!=null) {
				// Camera position in map space: the camera offset minus the map's view origin and
				// its offset, so x and y are the left and top edges of the view on the chip grid.
				int x=camX_-map.viewX_-mapViewOffset[0];
				int y=camY_-map.viewY_-mapViewOffset[1];
				// The grid cells are 44 wide and 36 tall. For example x=100 gives column 2, and a
				// view 400 wide reaches column 500/44=11. All four bounds are clamped so an
				// off-map camera still reads valid cells. The column count is taken from row 0, so
				// every row is assumed to be as long as row 0.
				int x0=AppData.Clamp(x/44,0,map.bspList_[0].Length-1);
				int y0=AppData.Clamp(y/36,0,map.bspList_.Length-1);
				int x1=AppData.Clamp((x+VIEW_W)/44,0,map.bspList_[0].Length-1);
				int y1=AppData.Clamp((y+VIEW_H)/36,0,map.bspList_.Length-1);
				// Reset before collecting; the loop overwrites drawMapChips_ from index 0.
				drawMapChipCount_=0;
				for (int r=y0;r<=y1;r++) {
					for (int c=x0;c<=x1;c++) {
						java.util.Vector objs=map.bspList_[r][c];
						for (int i=0;i<objs.Size();i++) {
							MapChip mapChip=(MapChip)objs.ElementAt(i);
							// A chip can be listed in several grid cells, and the inserted_ flag
							// keeps it from being added more than once; null entries are skipped.
							if (mapChip==null || mapChip.inserted_) {
								continue;
							}
							drawMapChips_[drawMapChipCount_]=mapChip;
							drawMapChipCount_++;
							mapChip.inserted_=true;
						}
					}
				}
				//追加済みフラグを無効にする。
				for (int i=0;i<drawMapChipCount_;i++) {
					// Clears every flag that the collection set, so the next call can add these
					// chips again; if the flags stayed set, the chips would stay hidden from then
					// on.
					drawMapChips_[i].inserted_=false;
				}
			} else {
				// The buffer only grows, never shrinks, and it is reallocated only when the map's
				// list is longer than it.
				if (map.drawMapChipCount_>drawMapChips_.Length) {
					drawMapChips_=new MapChip[map.drawMapChipCount_];
				}
				drawMapChipCount_=map.drawMapChipCount_;
				System.Array.Copy(map.drawMapChips_,drawMapChips_,drawMapChipCount_);
			}

			// Z値算出用の作業変数
			int calcZOffsetX=0-camX_+mapViewOffset[0];
			// In the clipped path the chip's stored drawX_/drawY_ are shifted by the camera, the
			// map offset and VIEW_Y. For example, camX_=200 and an offset of 10 give
			// calcZOffsetX=-190, so a chip at drawX_ 250 lands at 60. The unclipped path uses the
			// stored positions unchanged.
			int calcZOffsetY=VIEW_Y-camY_+mapViewOffset[1];
			if (frontClips==null) {
				calcZOffsetX=calcZOffsetY=0;
			}

			// The loop runs over the collected count, not the array length, so entries left over
			// from an earlier, longer frame are ignored.
			MapChip[] mapChips=drawMapChips_;
			for (int i=0,count=drawMapChipCount_;i<count;i++) {
				MapChip mapChip=mapChips[i];
				int drawX=mapChip.drawX_+calcZOffsetX;
				int drawY=mapChip.drawY_+calcZOffsetY;
				// viewFlag is rebuilt for each chip, and several branches below set or clear its
				// bit 1 before it is passed to every insert.
				int viewFlag=0;
				if(nightFlag && (mapChip.viewFlag_&512)!=0)viewFlag |= 1;
				
				// Ground is drawn only for finished chips whose viewFlag_ has bit 16. It uses the
				// fixed mask 4, and its depth is DLGID_TESTLIMIT below the per-map, per-deck base
				// value (type*1e9 + deck*5e7), the same base that background models use further
				// down.
				if(!mapChip.IsConstructing() && (mapChip.viewFlag_&16)!=0){
					int groundViewFlag=4;
					int[] rect=apdat_.GetBRectSeb(GetChipSeb(apdat_.chipModels_[mapChip.groundModel_]),drawX,drawY,mapChip.groundFrame_);
					int bits=GetZListBits(frontClips,groundViewFlag,rect);
					if (bits!=0) {
						InsertGameObject(bits,10, mapChip.groundModel_ * 10000 + mapChip.yi_ * DLGID_TESTLIMIT + mapChip.xi_, mapChip.map_.type_ * 1000000000 + mapChip.deck_ * 50000000-DLGID_TESTLIMIT, apdat_.chipModels_[mapChip.groundModel_].seb_, mapChip.groundFrame_, drawX, drawY, viewFlag);
					}
					// If neither bit 2 nor bit 4 is set in viewFlag_ (mask 6), the chip has only
					// ground, and the model and overlay stages are skipped.
					if ((mapChip.viewFlag_ & 6)==0) {
						continue;
					}
				}

				// Child chips are skipped only after the ground step, so they still get their
				// ground but never a model or an overlay.
				if (mapChip.CheckChild())continue;
				ChipModel m=mapChip.GetModel();
				Building building=mapChip.GetBuilding();
				int coordX=mapChip.xi_;
				int coordY=mapChip.yi_;

				//建築中
				if(mapChip.IsConstructing()){
					// All tiles of a building under construction share the build frame and the
					// sprite of chip model 8.
					int frame=mapChip.GetBuildFrame();
					int drawViewFlag=mapChip.viewFlag_;
					// The view mask used here has bit 4 replaced by bit 2, which is the same
					// conversion used later for zwithouthidemode.
					if(BitUtil.Check(drawViewFlag,4)){
						drawViewFlag=BitUtil.Off(drawViewFlag,4) | 2;
					}
					for (int y=0;y<m.sizeHeight_;y++) {
						for (int x=0;x<m.sizeWidth_;x++) {
							// The anchor chip is the bottom-right tile of the footprint. For a 2x2
							// model anchored at (5,7), this reads rows 6–7 and columns 4–5 from
							// the same deck.
							MapChip tileChip=mapChip.map_.deck_[mapChip.deck_].mapchips_[mapChip.yi_-(m.sizeHeight_-1)+y][mapChip.xi_-(m.sizeWidth_-1)+x];
							drawX=tileChip.drawX_+calcZOffsetX;
							drawY=tileChip.drawY_+calcZOffsetY;
							int[] rect=apdat_.GetBRectSeb(apdat_.resChip_.seb[apdat_.chipModels_[8].seb_],drawX,drawY,frame);
							int bits=GetZListBits(frontClips,drawViewFlag,rect);
							if (bits!=0) {
								// The range equals 20000*h*w, which is a multiple of w, so range%w
								// is 0 and the x term adds nothing. All tiles in a row share one
								// depth, and rows step by 20000*h. For a 2-wide, 3-tall model the
								// rows are 60000 apart.
								int constructZOffsetRange=40000 * m.sizeHeight_ * m.sizeWidth_ / 2;
								int z=mapChip.depth_ + y * (constructZOffsetRange / m.sizeWidth_) + x * (constructZOffsetRange % m.sizeWidth_) / m.sizeWidth_;
								InsertGameObject(bits,3, m.id_ * 10000 + coordY * DLGID_TESTLIMIT + coordX, z, apdat_.chipModels_[8].seb_, frame,drawX, drawY, viewFlag);
							}
						}
					}
				}

				//空白
				else if(mapChip.IsEmptyChip()){
					// Each row pairs a viewFlag_ bit with a depth multiplier. The row index is
					// also the frame of resGame_ sprite 49, and the last two rows sit
					// DLGID_TESTLIMIT deeper than the first two.
					int[][] emptyViewFlags=new int[][]{
						new int[]{256, 0},
						new int[]{32, 0},
						new int[]{128, 1},
						new int[]{64, 1},
					};
					for (int i2=0;i2<emptyViewFlags.Length;i2++) {
						// Only markers whose bit is set in viewFlag_ are drawn, so a chip can show
						// from zero to four of them.
						if ((mapChip.viewFlag_&emptyViewFlags[i2][0])==0) {
							continue;
						}
						int[] rect=apdat_.GetBRectSeb(apdat_.resGame_.seb[49],drawX,drawY,i2);
						int bits=GetZListBits(frontClips,4,rect);
						if (bits!=0) {
							InsertGameObject(bits,4,coordY*DLGID_TESTLIMIT+coordX,mapChip.depth_+emptyViewFlags[i2][1]*DLGID_TESTLIMIT,49,i2,drawX,drawY,viewFlag);
						}
					}
				}
				//描画するモノがある場合は表示
				else if (m!=null) {
					// Models with flag 8192, or model 61 once its frame is 1 or more, never get
					// the night bit, even when nightFlag set it above.
					if (m.Check(8192) || (m.id_==61 && mapChip.GetFrame()>=1)) {
						viewFlag=BitUtil.Off(viewFlag,1);
					}
					// For type 0 models, the night bit is forced on when the first resident human
					// is asleep and time effects are enabled. The building must be non-null here.
					if (m.type_==0 && apdat_.IsTimeEffectEnable() && building.humans_.Size()>0 && ((Human)(building.humans_.FirstElement())).state_==Human.STATE_SLEEP) {
						viewFlag|=1;
					}
					Seb seb=null;
					int[] rect=null;
					seb=GetChipSeb(m);
					int z=mapChip.depth_;
					// Chips with flag 2 are moved to the per-map, per-deck base depth. Models 123
					// and 124 keep their own depth, and so does model 121 unless tenshiFlag is
					// set.
					if(mapChip.Check(2)){
						if (m.id_==121 && !tenshiFlag) {
						}else if(m.id_!=124 && m.id_!=123){
							z=mapChip.map_.type_*1000000000+mapChip.deck_*50000000;
						}
					}
					int frame=mapChip.GetFrame();
					// A background frame inside a CheckShipIndoor2 cell wipes the whole viewFlag,
					// including any night bit set above.
					if (m.CheckBackground(frame) && mapChip.map_.deck_[mapChip.deck_].CheckShipIndoor2(mapChip.xi_,mapChip.yi_)) {
						viewFlag=0;
					}
					// This rectangle uses the chip's current frame, before any of the frame
					// changes below, so later remapped frames are still tested against this rect.
					rect=apdat_.GetBRectSeb(seb,drawX,drawY,frame);
					// z1 tests the rect with a fixed mask: 2 for type 0 and 4 otherwise. The base
					// model and many overlays use z1.
					int z1=0;
					if (m.type_==0) {
						z1=GetZListBits(frontClips,2,rect);
					}else{
						z1=GetZListBits(frontClips,4,rect);
					}
					// zwithouthidemode uses the chip's own viewFlag_ with bit 4 cleared and bit 2
					// always set. Paths marked by useHideless, the flag-524288 models and most
					// overlays use it instead of z1.
					int zwithouthidemode=GetZListBits(frontClips,BitUtil.Off(mapChip.viewFlag_,(short)4) | 2,rect);
					bool moveViewFlag=z1!=0 || zwithouthidemode!=0;

					if (moveViewFlag) {
						if (m.type_==0) {
							// When data_[0] is non-zero, the model is drawn as two layers. Layer 1
							// sits DLGID_TESTLIMIT deeper and is dropped when the chip sizeWidth_
							// columns to the left holds model 115.
							if (m.data_[0]==0) {
								InsertGameObject(z1,3,m.id_*10000+coordY*DLGID_TESTLIMIT+coordX,z,m.seb_,frame,drawX,drawY,viewFlag);
							}else{
								InsertGameObjectLayer(z1,3,m.id_*10000+coordY*DLGID_TESTLIMIT+coordX,z,m.seb_,frame,drawX,drawY,viewFlag,0);
								if (mapChip.map_.deck_[mapChip.deck_].mapchips_[mapChip.yi_][mapChip.xi_-m.sizeWidth_].GetModelId() != 115) {
									InsertGameObjectLayer(z1,3,m.id_*10000+coordY*DLGID_TESTLIMIT+coordX,z + DLGID_TESTLIMIT,m.seb_,frame,drawX, drawY, viewFlag, 1);
								}
							}

						}else{
							// Changing frame here also changes the frame used by later steps of
							// this chip, but it does not change rect, which was computed earlier.
							if (m.id_==136 && building.GetTaskSize()>0) {
								frame=1;
							}
							// When tenshiFlag is off, a model whose id equals DLGID_TESTLIMIT is
							// skipped through continue. That also skips every overlay below for
							// this chip.
							if (m.Check(524288)){
								if (!tenshiFlag) {
									if (frame==2 && m.id_==160) {
										frame=8;
									}
									if(m.id_==DLGID_TESTLIMIT){
										continue;
									}
								}
	
								InsertGameObject(zwithouthidemode,MINI_SIZE_W,m.id_*10000+coordY*DLGID_TESTLIMIT+coordX,z,m.seb_,frame,drawX,drawY,viewFlag);
	
							}else{
								// At night with save slot 68 set to 1, model 108 frames are
								// remapped to frames 29–41. For some source frames the original
								// frame is first inserted as layer 1, and then the base uses the
								// new frame. None of the targets match a later test, so each frame
								// is remapped at most once; frame 26, for example, emits layer-1
								// frame 26 and then draws frame 38.
								if (m.id_==108 && apdat_.CheckNightTime() && apdat_.save_.ints[68]==1) {
									int orgFrame=frame;
									if(frame==7)frame=29;
									if(frame==11)frame=30;
									if(frame==1)frame=38;
									if(frame==26){
										InsertGameObjectLayer(z1,3,m.id_*10000+coordY*DLGID_TESTLIMIT+coordX,z,m.seb_,frame,drawX,drawY,viewFlag,1);
										frame=38;
									}
									if(frame==2)frame=39;
									if(frame==3)frame=39;
									if(frame==22){
										InsertGameObjectLayer(z1,3,m.id_*10000+coordY*DLGID_TESTLIMIT+coordX,z,m.seb_,frame,drawX,drawY,viewFlag,1);
										frame=39;
									}
									if(frame==27 || frame==28){
										InsertGameObjectLayer(z1,3,m.id_*10000+coordY*DLGID_TESTLIMIT+coordX,z,m.seb_,frame,drawX,drawY,viewFlag,1);
										frame=39;
									}
									if(frame==32)frame=40;
									if(frame==33){
										InsertGameObjectLayer(z1,3,m.id_*10000+coordY*DLGID_TESTLIMIT+coordX,z,m.seb_,frame,drawX,drawY,viewFlag,1);
										frame=40;
									}
									if(frame==9)frame=41;
									if(frame==23){
										InsertGameObjectLayer(z1,3,m.id_*10000+coordY*DLGID_TESTLIMIT+coordX,z,m.seb_,frame,drawX,drawY,viewFlag,1);
										frame=41;
									}
									if(frame==24){
										InsertGameObjectLayer(z1,3,m.id_*10000+coordY*DLGID_TESTLIMIT+coordX,z,m.seb_,frame,drawX,drawY,viewFlag,1);
										frame=41;
									}
									// Clearing viewFlag on any remap also affects every overlay
									// inserted later for this chip.
									if(orgFrame!=frame){
										viewFlag=0;
									}
								}
								// Frame 23 is reached only when the night remap did not run,
								// because that remap turns 23 into 41. The extra layer is drawn
								// only when the chip one row up and one column right is deeper
								// than this chip.
								if (m.id_==108 && frame==23) {
									MapChip upperChip=mapChip.map_.deck_[mapChip.deck_].mapchips_[mapChip.yi_-1][mapChip.xi_+1];
									if (mapChip.depth_<upperChip.depth_) {
										InsertGameObjectLayer(z1,3,m.id_*10000+coordY*DLGID_TESTLIMIT+coordX,upperChip.depth_+DLGID_TESTLIMIT,m.seb_,frame,drawX,drawY,viewFlag,1);
									}
								}
	
								// Outdoor models with flag 16777216, and models 45 and 61, are
								// drawn with the hide-free mask so they stay visible where z1
								// would drop them.
								bool useHideless=((m.flag_&16777216)!=0 && mapChip.CheckOutdoor()) || m.id_==45 || m.id_==61;
								InsertGameObject(useHideless ? zwithouthidemode : z1,3,m.id_*10000+coordY*DLGID_TESTLIMIT+coordX,z,m.seb_,frame,drawX,drawY,viewFlag);
							}
						}
					}
					
					// z is restored to the chip's own depth because the flag-2 rule may have
					// raised it. The confetti step at the end uses this restored value.
					z=mapChip.depth_;
	
					int[] task=null;
					int taskId=0;
					// Only the first queued task is read. task[0] is the progress counter
					// (taskId), and the later branches use task[1] as a length, task[2] as a side
					// (0 or 1) and task[3]/task[4] as extra data.
					if (building!=null && building.task_!=null && building.GetTaskSize()>0) {
						task=(int[])building.task_.FirstElement();
						taskId=task[0];
						// A negative counter drops the task, but taskId keeps the negative value.
						if(taskId<0)task=null;
					}
	
					if(m.id_==116 && z1!=0){
						DrawLayout(mapChip,z1,drawX,drawY,48,0,viewFlag);
					}
					if(m.id_==117 && z1!=0){
						InsertGameObject(z1,4,coordY*DLGID_TESTLIMIT+coordX,mapChip.depth_,123,0,drawX,drawY,viewFlag);
						InsertGameObject(z1,4,coordY*DLGID_TESTLIMIT+coordX,mapChip.depth_+25000000,123,1,drawX,drawY,viewFlag);
						DrawLayout(mapChip,z1,drawX,drawY,124,0,viewFlag);
						DrawLayout(mapChip,z1,drawX,drawY,124,1,viewFlag,25000000);
					}
					if(m.id_==1 && mapChip.GetFrame()%2==0){
						// Drawn only when tenshiFlag is set or the chip is on the deck stored in
						// save slot 37. The layout goes on the right-hand neighbour, and it uses
						// frame 2 when the chip one deck up at that column holds model 117, or
						// frame 1 otherwise.
						if(tenshiFlag || mapChip.deck_==apdat_.save_.ints[37]){
							int zz=GetZListBits(frontClips,4,rect);
							if(zz!=0){
								MapChip rightChip=mapChip.map_.deck_[mapChip.deck_].mapchips_[mapChip.yi_][mapChip.xi_+1];
								int rightDrawX=rightChip.drawX_+calcZOffsetX;
								int rightDrawY=rightChip.drawY_+calcZOffsetY;
								MapChip up=mapChip.map_.deck_[mapChip.deck_-1].mapchips_[mapChip.yi_][mapChip.xi_+1];
								if(up.GetModelId()==117){
									DrawLayout(rightChip,zz,rightDrawX,rightDrawY,48,2,viewFlag);
								}else{
									DrawLayout(rightChip,zz,rightDrawX,rightDrawY,48,1,viewFlag);
								}
							}
						}
					}
					if(m.id_==110 && zwithouthidemode!=0){
						bool onFlag=false;
						// Scans every human on the map, but only those on the same deck count. It
						// stops at the first one whose cell, from GetCellLocation, matches this
						// chip.
						for(int i2=0;i2<mapChip.map_.allHumans_.Size();i2++){
							Human human=(Human)mapChip.map_.allHumans_.ElementAt(i2);
							if(human.deck_==mapChip.deck_){
								int[] ary=mapChip.map_.GetCellLocation((int)human.x_,(int)human.y_);
								if(coordX==ary[0] && coordY==ary[1]){
									onFlag=true;
									break;
								}
							}
						}
						// Sprite 50 is normally used and sprite 11 when the chip frame is 1. With
						// a human on the cell, frames 1 and 2 are drawn, plus frame 3 on decks
						// below save slot 37; without one, frame 0 alone is drawn. At night with
						// slot 68 set, all frames move up by 4 and the night bit is dropped.
						int seb_gameModel=50;
						if(mapChip.GetFrame()==1)seb_gameModel=11;

						int layerofs=0;
						if (apdat_.CheckNightTime() && apdat_.save_.ints[68]==1) {
							layerofs=4;
							viewFlag=0;
						}
						if (onFlag) {
							InsertGameObject(zwithouthidemode,4,coordY*DLGID_TESTLIMIT+coordX,apdat_.GetSebDepth(mapChip,apdat_.resGame_.seb[seb_gameModel],1,0),seb_gameModel,layerofs+1,drawX,drawY,viewFlag);
							InsertGameObject(zwithouthidemode,4,coordY*DLGID_TESTLIMIT+coordX,apdat_.GetSebDepth(mapChip,apdat_.resGame_.seb[seb_gameModel],2,0),seb_gameModel,layerofs+2,drawX,drawY,viewFlag);
							if(mapChip.deck_<apdat_.save_.ints[37]){
								InsertGameObject(zwithouthidemode,4,coordY*DLGID_TESTLIMIT+coordX,apdat_.GetSebDepth(mapChip,apdat_.resGame_.seb[seb_gameModel],3,0),seb_gameModel,layerofs+3,drawX,drawY,viewFlag);
							}
						}else{
							InsertGameObject(zwithouthidemode,4,coordY*DLGID_TESTLIMIT+coordX,apdat_.GetSebDepth(mapChip,apdat_.resGame_.seb[seb_gameModel],0,0),seb_gameModel,layerofs,drawX,drawY,viewFlag);
						}
					}
					// The table sprite 51 is drawn twice, the second copy shifted by
					// BOTTOM_INFO_BAR and -MINI_SIZE_W with a depth variant of -11. Both depths
					// are pulled 40000 forward.
					if(m.id_==115 && z1!=0 && mapChip.GetFrame()==0 && mapChip.deck_<apdat_.save_.ints[37]){
						int tableDrawX=drawX+4;
						int tableDrawY=drawY+2;
						int tableLayer=0;
						if (apdat_.CheckNightTime() && apdat_.save_.ints[68]==1) {
							tableLayer=2;
							viewFlag=0;
						}
						InsertGameObject(z1,4,coordY*DLGID_TESTLIMIT+coordX,apdat_.GetSebDepth(mapChip,apdat_.resGame_.seb[51],0,0)-40000,51,tableLayer,tableDrawX,tableDrawY,viewFlag);
						InsertGameObject(z1,4,coordY*DLGID_TESTLIMIT+coordX,apdat_.GetSebDepth(mapChip,apdat_.resGame_.seb[51],0,0,-11)-40000,51,tableLayer,tableDrawX+BOTTOM_INFO_BAR,tableDrawY-MINI_SIZE_W,viewFlag);
					}
					if(m.id_==77){
						if(z1!=0){
							DrawLayout(mapChip,z1,drawX,drawY,54,0,viewFlag);
						}
						if(zwithouthidemode!=0){
							int quality=building.GetQuality();
							// Quality picks one of three layouts. For example, 50/80=0 gives 90,
							// 100 gives 91, and anything from 160 up clamps to 92.
							DrawLayout(mapChip,zwithouthidemode,drawX,drawY,90+AppData.Clamp(quality/80,0,2),0,viewFlag);
							int icondrawX=drawX;
							int icondrawY=drawY;
							if(task!=null){
								// The icon alternates between frames 1 and 2 every 2 ticks (taskId
								// 0–1 gives 1, 2–3 gives 2) and switches to frame 3 for the last 8
								// ticks before task[1].
								int iconFrame=3;
								if(taskId<task[1]-8){
									iconFrame=1+(taskId/2)%2;
								}
								if(task[2]==0){	//左から
									icondrawX+=6;icondrawY-=3;
								}else if(task[2]==1){	//右から
									icondrawX-=4;icondrawY+=2;
								}
								DrawLayout(mapChip,zwithouthidemode,icondrawX,icondrawY,29,iconFrame,viewFlag);
							}else{
								DrawLayout(mapChip,zwithouthidemode,icondrawX,icondrawY,29,0,viewFlag);
							}
							if(building.specialSetting_!=-1){
								ItemData idata=apdat_.itemData_[building.specialSetting_];
								DrawLayout(mapChip,zwithouthidemode,drawX,drawY,90+idata.data_[0][0],0,viewFlag);
							}
							// The loop is bounded by the model's node table, but it indexes
							// building.nodeArgs_, so that array needs at least as many entries.
							// Empty slots and item number -1 mean nothing is placed.
							for(int i2=0;i2<m.nodeTable_[0].Length;i2++){
								if(building.nodeArgs_[i2].Length==0)continue;
								int number=building.nodeArgs_[i2][0];
								int state=building.nodeArgs_[i2][1];
								if(number==-1)continue;
								ItemData idata=apdat_.itemData_[number];
								icondrawX=drawX+m.nodeTable_[0][i2][2]-7;
								icondrawY=drawY+m.nodeTable_[0][i2][3]-9;
								// The depth is found from the icon's own y after undoing
								// calcZOffsetY, so each icon sorts by where it is drawn rather
								// than by the chip depth.
								InsertGameObject(zwithouthidemode,15,
									idata.data_[0][0],
									mapChip.GetDepth(mapChip.ScreenToLocalY(icondrawY-calcZOffsetY)),
									0,
									state==1 ? 0 : 1,
									icondrawX,icondrawY,
									viewFlag
									);
							}
						}
					}
					if(m.id_==56){
						if(z1!=0){
							DrawLayout(mapChip,z1,drawX,drawY,116,0,viewFlag);
						}
						if(zwithouthidemode!=0){
							int icondrawX=drawX;
							int icondrawY=drawY;
							if(task!=null){
								int facingType=0;
								// The facing is 1 only for taskId 5–14 and 0 otherwise.
								if(taskId<5){
									facingType=0;
								}else if(taskId<15){
									facingType=1;
								}else{
									facingType=0;
								}
								if(task[2]==0){	//左から
									icondrawX-=10;icondrawY-=5;
								}else if(task[2]==1){	//右から
									icondrawX+=4;icondrawY+=2;
								}
								DrawLayout(mapChip,zwithouthidemode,icondrawX,icondrawY,117,facingType,viewFlag);
							}else{
								DrawLayout(mapChip,zwithouthidemode,icondrawX,icondrawY,117,0,viewFlag);
							}
							// The Jp() path draws a sprite 118 plate under every filled node and
							// shows the item only when its state is 1, 2 px right and 1 px down of
							// the other path. The other path always shows the item, with frame 0
							// for state 1 and frame 1 otherwise.
							if(MyFormBase.Jp()){
								for(int i2=0;i2<m.nodeTable_[0].Length;i2++){
									if(building.nodeArgs_[i2].Length==0)continue;
									int number=building.nodeArgs_[i2][0];
									int state=building.nodeArgs_[i2][1];
									if(number==-1)continue;
									ItemData idata=apdat_.itemData_[number];
									icondrawX=drawX+m.nodeTable_[0][i2][2]+10+2;
									icondrawY=drawY+m.nodeTable_[0][i2][3]-5+1;
									InsertGameObject(zwithouthidemode,4,
										0,
										mapChip.GetDepth(mapChip.ScreenToLocalY(icondrawY-calcZOffsetY)-1),
										118,
										0,
										icondrawX,icondrawY-4,
										viewFlag
										);
									if(state==1){
										InsertGameObject(zwithouthidemode,15,
											idata.data_[0][0],
											mapChip.GetDepth(mapChip.ScreenToLocalY(icondrawY-calcZOffsetY)),
											0,
											0,
											icondrawX,icondrawY-4,
											viewFlag
											);
									}
								}
							}else{
								for(int i2=0;i2<m.nodeTable_[0].Length;i2++){
									if(building.nodeArgs_[i2].Length==0)continue;
									int number=building.nodeArgs_[i2][0];
									int state=building.nodeArgs_[i2][1];
									if(number==-1)continue;
									ItemData idata=apdat_.itemData_[number];
									icondrawX=drawX+m.nodeTable_[0][i2][2]+10;
									icondrawY=drawY+m.nodeTable_[0][i2][3]-5;
									InsertGameObject(zwithouthidemode,15,
										idata.data_[0][0],
										mapChip.GetDepth(mapChip.ScreenToLocalY(icondrawY-calcZOffsetY)),
										0,
										state==1 ? 0 : 1,
										icondrawX + 1,icondrawY-4,
										viewFlag
										);
								}
							}
						}
					}
					if(m.id_==53 && zwithouthidemode!=0){
						for(int i2=0;i2<m.nodeTable_[0].Length;i2++){
							if(building.nodeArgs_[i2].Length==0)continue;
							int number=building.nodeArgs_[i2][0];
							int state=building.nodeArgs_[i2][1];
							int icondrawX=drawX+m.nodeTable_[0][i2][2];
							int icondrawY=drawY+m.nodeTable_[0][i2][3];
							icondrawX+=8;
							// Offsets come from thousandths by integer division. For example,
							// state 3000 moves the base right 6 and up 3, and number 5000 then
							// lifts the top sprite a further 5 px; values under 1000 add nothing.
							icondrawX+=state*2/1000;
							icondrawY-=state*1/1000;
							InsertGameObject(zwithouthidemode,4,
								0,
								mapChip.GetDepth(mapChip.ScreenToLocalY(icondrawY-calcZOffsetY-2)),
								115,
								1,
								icondrawX,icondrawY,
								viewFlag
							);
							icondrawY-=number/1000;
							InsertGameObject(zwithouthidemode,4,
								0,
								mapChip.GetDepth(mapChip.ScreenToLocalY(icondrawY-calcZOffsetY)),
								115,
								0,
								icondrawX,icondrawY,
								viewFlag
							);
						}
					}
					if(m.id_==31 && zwithouthidemode!=0){
						for(int i2=0;i2<m.nodeTable_[0].Length;i2++){
							if(building.nodeArgs_[i2].Length==0)continue;
							int[] nodeArg=building.nodeArgs_[i2];
							int number=nodeArg[0];
							int state=nodeArg[1];
							int number2=nodeArg[2];
							int mirrorFlag=nodeArg[6];
							//左右対称に反転
							if(mirrorFlag==1){
								// Negating both values flips the diagonal offsets below.
								number*=-1;
								number2*=-1;
							}
							// The node table row comes from the mirror flag mirrorFlag, not from i2,
							// so mirrored nodes share row 1's anchor.
							int icondrawX=drawX+m.nodeTable_[0][mirrorFlag][2];
							int icondrawY=drawY+m.nodeTable_[0][mirrorFlag][3];
							// Example without mirroring: number=2000 and number2=1000 give x +=
							// 4-2 = 2 and y += -2-1 = -3. The top sprite is then lifted by
							// state/1000.
							icondrawX+=number*2/1000-number2*2/1000;
							icondrawY+=-number*1/1000-number2*1/1000;
							InsertGameObject(zwithouthidemode,4,
								0,
								mapChip.GetDepth(mapChip.ScreenToLocalY(icondrawY-calcZOffsetY-2)),
								115,
								1,
								icondrawX,icondrawY,
								viewFlag
							);
							icondrawY-=state/1000;
							InsertGameObject(zwithouthidemode,4,
								0,
								mapChip.GetDepth(mapChip.ScreenToLocalY(icondrawY-calcZOffsetY)),
								115,
								0,
								icondrawX,icondrawY,
								viewFlag
							);
						}
					}
					// The item comes from task[3], not from a node. Category 4 items follow a
					// four-phase timeline, and other categories follow a six-step one that never
					// uses desk frame 2.
					if(m.id_==16 && zwithouthidemode!=0){
						DrawLayout(mapChip,zwithouthidemode,drawX,drawY,53,0,viewFlag);
						int iconDrawX=drawX+12;
						int iconDrawY=drawY-8;
						if(task!=null){
							int deskFrame=0;
							ItemData item=apdat_.itemData_[task[3]];
							if(item.category_==4){
								if(taskId<5){
									deskFrame=0;
								}else if(taskId<15){
									deskFrame=1;
								}else if(taskId<19){
									deskFrame=2;
								}else{
									deskFrame=3;
								}
								//向きで画像描画位置決め
								if(task[2]==0){	//左から
									iconDrawX+=2;
									iconDrawY+=-1;
								}else if(task[2]==1){	//右から
									iconDrawX+=-8;
									iconDrawY+=5;
								}
								if(deskFrame==0 && taskId >=2){
									InsertGameObject(zwithouthidemode,15,item.data_[0][0],mapChip.GetDepth(mapChip.ScreenToLocalY(iconDrawY-calcZOffsetY))+DLGID_TESTLIMIT,
									0,0,iconDrawX-9+1,iconDrawY-9
									,viewFlag);
								}
								if(deskFrame==1){
									InsertGameObject(zwithouthidemode,15,item.data_[0][0],mapChip.GetDepth(mapChip.ScreenToLocalY(iconDrawY-calcZOffsetY))+DLGID_TESTLIMIT,
									0,0,iconDrawX-9+1,iconDrawY-10
									,viewFlag);
								}
								if(deskFrame==2){
									// The lift piece advances one frame per tick from taskId 16 to
									// 18, stepping 2 px right and 1 px down. For taskId 17 it sits
									// at +15, -4 from the icon position.
									int liftpieceframe=0;
									if(taskId==16)liftpieceframe=1;
									if(taskId==17)liftpieceframe=2;
									if(taskId>=18)liftpieceframe=3;
									int liftDrawX=iconDrawX+2*liftpieceframe+11;
									int liftDrawY=iconDrawY+1*liftpieceframe-6;
									int liftDrawZ=mapChip.GetDepth(mapChip.ScreenToLocalY(liftDrawY-calcZOffsetY));
									if(task[2]==0){	//左から
										// 16003 and 12002 match 2000*40000/4999 and
										// 1500*40000/4999, which is the same scaling the table
										// offsets use below.
										liftDrawZ+=16003;
									}else{
										liftDrawZ+=12002;
									}
									InsertGameObject(zwithouthidemode,4,0,liftDrawZ,89,0,liftDrawX,liftDrawY,viewFlag);
									InsertGameObject(zwithouthidemode,15,item.data_[0][0],liftDrawZ+DLGID_TESTLIMIT,0,0,liftDrawX+1,liftDrawY,viewFlag);
								}
							}else{
								// Timeline: 0–4 gives 0, 5–9 gives 1, 10–12 gives 3, 13–14 gives
								// 4, 15–21 gives 5, and 22 or more falls back to 3. Icons here use
								// data_[0][1] instead of data_[0][0].
								if(taskId<5){
									deskFrame=0;
								}else if(taskId<10){
									deskFrame=1;
								}else if(taskId<13){
									deskFrame=3;
								}else if(taskId<15){
									deskFrame=4;
								}else if(taskId<22){
									deskFrame=5;
								}else{
									deskFrame=3;
								}
								iconDrawY+=2;
								//向きで画像描画位置決め
								if(task[2]==0){	//左から
									iconDrawX+=6;
									iconDrawY+=-3;
								}else if(task[2]==1){	//右から
									iconDrawX+=-5;
									iconDrawY+=6;
								}
								int liftDrawZ=mapChip.GetDepth(mapChip.ScreenToLocalY(iconDrawY-calcZOffsetY))+500+DLGID_TESTLIMIT;
								if(deskFrame==0 && taskId >=2){
									InsertGameObject(zwithouthidemode,15,item.data_[0][1],liftDrawZ,0,0,iconDrawX-9+1,iconDrawY-9,viewFlag);
								}
								if(deskFrame==1){
									InsertGameObject(zwithouthidemode,15,item.data_[0][1],liftDrawZ,0,0,iconDrawX-9+1,iconDrawY-10,viewFlag);
								}
								if(deskFrame==3){
									InsertGameObject(zwithouthidemode,15,item.data_[0][1],liftDrawZ,0,1,iconDrawX+8,iconDrawY-8,viewFlag);
								}
								if(deskFrame==4){
									InsertGameObject(zwithouthidemode,15,item.data_[0][1],liftDrawZ,0,2,iconDrawX+8,iconDrawY-9,viewFlag);
								}
								if(deskFrame==5){
									InsertGameObject(zwithouthidemode,15,item.data_[0][1],liftDrawZ,0,2,iconDrawX+8,iconDrawY-10,viewFlag);
								}
							}
							// The desk sprite 88 is drawn last with the final desk frame. Without
							// a task it uses frame 0 at the default position.
							InsertGameObject(zwithouthidemode,4,0,mapChip.GetDepth(mapChip.ScreenToLocalY(iconDrawY-calcZOffsetY)),88,deskFrame,iconDrawX,iconDrawY,viewFlag);
						}else{
							InsertGameObject(zwithouthidemode,4,0,mapChip.GetDepth(mapChip.ScreenToLocalY(iconDrawY-calcZOffsetY)),88,0,iconDrawX,iconDrawY,viewFlag);
						}
						//配置アイテム描画
						for(int i2=0;i2<m.nodeTable_[0].Length;i2++){
							if(building.nodeArgs_[i2].Length==0)continue;
							int number=building.nodeArgs_[i2][0];
							int state=building.nodeArgs_[i2][1];
							if(number==-1)continue;
							ItemData item=apdat_.itemData_[number];
							iconDrawX=drawX+m.nodeTable_[0][i2][2]+m.nodeTable_[0][i2][5];
							iconDrawY=drawY+m.nodeTable_[0][i2][3]+m.nodeTable_[0][i2][6];
							int iconDrawZ=0;
							if(m.id_==16){
								// Category 5 items read two rows further down. The third column is
								// scaled by 40000/4999, so 2000 gives 16003 and 1000 gives 8001.
								int[][] tableOfsPos=new int[][]{
									new int[]{-10,-1,2000},
									new int[]{10,-10,1000},
									new int[]{-10,-1,2000},
									new int[]{10,-8,1000}
								};
								int[] itemOffset=tableOfsPos[i2];
								if(item.category_==5){
									itemOffset=tableOfsPos[2+i2];
								}
								iconDrawX+=itemOffset[0];
								iconDrawY+=itemOffset[1];
								iconDrawZ=mapChip.GetDepth(mapChip.ScreenToLocalY(iconDrawY-calcZOffsetY))+itemOffset[2]*40000/4999;
							}
							if(item.category_==4){
								// Category 4 items get a sprite 89 base placed DLGID_TESTLIMIT in
								// front of the icon.
								InsertGameObject(zwithouthidemode,4,0,iconDrawZ-DLGID_TESTLIMIT,89,0,iconDrawX, iconDrawY,viewFlag);
							}
							InsertGameObject(zwithouthidemode,15,item.data_[0][0],iconDrawZ,0,state==1 ? 0 : 1,iconDrawX+1,iconDrawY,viewFlag);
						}
					}
					if(m.id_==4){
						if(z1!=0){
							DrawLayout(mapChip,z1,drawX,drawY,82,0,viewFlag);
						}
						if(zwithouthidemode!=0){
							// This re-read keeps the first task even when its counter is negative,
							// unlike the earlier lookup.
							if(building.GetTaskSize()>0){
								task=(int[])(building.task_.FirstElement());
								taskId=task[0];
							}
							int bankDrawX=drawX+17;
							int bankDrawY=drawY-16;
							if(task==null || taskId<2){
								InsertGameObject(zwithouthidemode,4,0,mapChip.GetDepth(mapChip.ScreenToLocalY(bankDrawY-calcZOffsetY)),83,0,bankDrawX,bankDrawY,viewFlag);
							}else if(taskId<10){
								InsertGameObject(zwithouthidemode,4,0,mapChip.GetDepth(mapChip.ScreenToLocalY(bankDrawY-calcZOffsetY)),83,3,bankDrawX,bankDrawY,viewFlag);
							}else if(taskId<15){
								InsertGameObject(zwithouthidemode,4,0,mapChip.GetDepth(mapChip.ScreenToLocalY(bankDrawY-calcZOffsetY)),83,0,bankDrawX,bankDrawY,viewFlag);
							}else if(taskId<30){
								// Between 15 and 29 the frame alternates every 3 ticks: 15 gives
								// 1+5%2=2 and 18 gives 1. Between 35 and 41 frame 3 is drawn with
								// a sprite 84 piece 500 deeper.
								InsertGameObject(zwithouthidemode,4,0,mapChip.GetDepth(mapChip.ScreenToLocalY(bankDrawY-calcZOffsetY)),83,1+taskId/3%2,bankDrawX,bankDrawY,viewFlag);
							}else if(taskId<35){
								InsertGameObject(zwithouthidemode,4,0,mapChip.GetDepth(mapChip.ScreenToLocalY(bankDrawY-calcZOffsetY)),83,0,bankDrawX,bankDrawY,viewFlag);
							}else if(taskId<42){
								int bankDrawZ=mapChip.GetDepth(mapChip.ScreenToLocalY(bankDrawY-calcZOffsetY));
								InsertGameObject(zwithouthidemode,4,0,bankDrawZ,83,3,bankDrawX,bankDrawY,viewFlag);
								InsertGameObject(zwithouthidemode,4,0,bankDrawZ+500,84,0,bankDrawX+7,bankDrawY-4,viewFlag);
							}else if(taskId<47){
								InsertGameObject(zwithouthidemode,4,0,mapChip.GetDepth(mapChip.ScreenToLocalY(bankDrawY-calcZOffsetY)),83,0,bankDrawX,bankDrawY,viewFlag);
							}else{
								InsertGameObject(zwithouthidemode,4,0,mapChip.GetDepth(mapChip.ScreenToLocalY(bankDrawY-calcZOffsetY)),83,4,bankDrawX,bankDrawY,viewFlag);
							}
						}
					}
					if(m.id_==133 && zwithouthidemode!=0){
						int deskFrame=0;
						if(building.GetTaskSize()>0){
							task=(int[])(building.task_.FirstElement());
							taskId=task[0];
							// The frame alternates between 1 and 2 every 6 ticks while a task is
							// queued, and is 0 otherwise.
							deskFrame=1+(taskId/6)%2;
						}
						DrawLayout(mapChip,zwithouthidemode,drawX,drawY,52,deskFrame,viewFlag);
					}
					if(m.id_==58 && zwithouthidemode!=0){
						int bambooFrame=0;
						int tableFrame=0;
						if(task!=null){
							if(taskId<10){
								tableFrame=0;
							}else if(taskId<12){
								tableFrame=1;
							}else if(taskId<20){
								tableFrame=2;
							}else if(taskId<24){
								tableFrame=3;
							}else{
								tableFrame=0;
							}
							if(10<=taskId){
								int useTime=task[1];
								// The bamboo phases are measured back from useTime=task[1].
								// Example with useTime 60: taskId 30 gives ((20)/3+1)%2=1, 40
								// gives 0, 45 gives ((3)/2+1)%2=0, 55 gives 1, and from 60 on it
								// stays 0.
								if(taskId<useTime-21){
									bambooFrame=((taskId-10)/3+1)%2;
								}else if(taskId<useTime-18){
									bambooFrame=0;
								}else if(taskId<useTime-9){
									bambooFrame=((taskId-(useTime-18))/2+1)%2;
								}else if(taskId<useTime){
									bambooFrame=1;
								}
							}
						}
						DrawLayout(mapChip,zwithouthidemode,drawX,drawY,108,bambooFrame,viewFlag);
						DrawLayout(mapChip,zwithouthidemode,drawX,drawY,109,tableFrame,viewFlag);
					}
					if(m.id_==59){
						if(z1!=0){
							DrawLayout(mapChip,z1,drawX,drawY,111,0,viewFlag);
						}
						if(zwithouthidemode!=0){
							if(task!=null){
								int facingType=0;
								// Phases: taskId 0–4 gives 1, 5–9 gives 2, 10–14 gives 1, and 15
								// or more gives 0.
								if(taskId<5){
									facingType=1;
								}else if(taskId<10){
									facingType=2;
								}else if(taskId<15){
									facingType=1;
								}else{
									facingType=0;
								}
								DrawLayout(mapChip,zwithouthidemode,drawX,drawY,112,facingType,viewFlag);
							}else{
								DrawLayout(mapChip,zwithouthidemode,drawX,drawY,112,0,viewFlag);
							}
							for(int i2=0;i2<m.nodeTable_[0].Length;i2++){
								if(building.nodeArgs_[i2].Length==0)continue;
								int number=building.nodeArgs_[i2][0];
								if(number==-1)continue;
								int icondrawX=drawX+m.nodeTable_[0][i2][2]+14-4;
								int icondrawY=drawY+m.nodeTable_[0][i2][3]-7-2;
								InsertGameObject(zwithouthidemode,4,0,mapChip.GetDepth(mapChip.ScreenToLocalY(icondrawY-calcZOffsetY)-1),119,0,icondrawX,icondrawY-4,viewFlag);
							}
						}
					}
					if(m.id_==60 && zwithouthidemode!=0){
						if(task!=null){
							int facingType=0;
							// The facing steps from 1 to 10 as taskId passes 10, 20 and then every
							// 2 ticks up to 34.
							if(taskId<10){
								facingType=1;
							}else if(taskId<20){
								facingType=2;
							}else if(taskId<22){
								facingType=3;
							}else if(taskId<24){
								facingType=4;
							}else if(taskId<26){
								facingType=5;
							}else if(taskId<28){
								facingType=6;
							}else if(taskId<30){
								facingType=7;
							}else if(taskId<32){
								facingType=8;
							}else if(taskId<34){
								facingType=9;
							}else{
								facingType=10;
							}
							DrawLayout(mapChip,zwithouthidemode,drawX,drawY,114,facingType,viewFlag);
							if(34<=taskId){
								// From taskId 34 the bowl moves on an ellipse 8 px wide and 3 px
								// tall around drawX+9, drawY-5, placed by task[3] through sin and
								// cos.
								float sin=FastMath.Sin(task[3]);
								float cos=FastMath.Cos(task[3]);
								int bowlDrawX=drawX+9+apdat_.RoundFloat(sin*8f);
								int bowlDrawY=drawY-5-apdat_.RoundFloat(cos*3f);
								InsertGameObject(zwithouthidemode,4,0,mapChip.GetDepth(mapChip.ScreenToLocalY(bowlDrawY-calcZOffsetY)),121,0,bowlDrawX,bowlDrawY-4,viewFlag);
							}
							facingType=0;
							if(10<=taskId){
								// From taskId 10, frame 1 or 2 is chosen by the parity of
								// task[4]/DLGID_TESTLIMIT.
								facingType=1+task[4]/DLGID_TESTLIMIT%2;
							}
							DrawLayout(mapChip,zwithouthidemode,drawX,drawY,113,facingType,viewFlag);
						}else{
							DrawLayout(mapChip,zwithouthidemode,drawX,drawY,113,0,viewFlag);
							DrawLayout(mapChip,zwithouthidemode,drawX,drawY,114,0,viewFlag);
						}
						for(int i2=0;i2<m.nodeTable_[0].Length;i2++){
							if(building.nodeArgs_[i2].Length==0)continue;
							int number=building.nodeArgs_[i2][0];
							int state=building.nodeArgs_[i2][1];
							// Only nodes with a real item and a non-zero state get the sprite 120
							// marker.
							if(number==-1 || state == 0 )continue;
							int icondrawX=drawX+m.nodeTable_[0][i2][2]-16+8-3;
							int icondrawY=drawY+m.nodeTable_[0][i2][3]-8-3;
							InsertGameObject(zwithouthidemode,4,0,mapChip.GetDepth(mapChip.ScreenToLocalY(icondrawY-calcZOffsetY)-1),120,0,icondrawX,icondrawY-4,viewFlag);
						}
					}
					if(m.id_==136 && z1!=0){
						DrawLayout(mapChip,z1,drawX,drawY,63,0,viewFlag);
					}
					if(m.id_==54 && z1!=0){
						DrawLayout(mapChip,z1,drawX,drawY,18,0,viewFlag);
					}
					if(m.id_==3){
						if(z1!=0){
							DrawLayout(mapChip,z1,drawX,drawY,79,0,viewFlag);
						}
						if(zwithouthidemode!=0){
							int icondrawX=drawX;
							int icondrawY=drawY;
							if(building.GetTaskSize()>0){
								task=(int[])(building.task_.FirstElement());
								taskId=task[0];
							}
							if(task==null || taskId<5){
								icondrawX+=20;
								icondrawY+=10;
								InsertGameObject(zwithouthidemode,4,0,mapChip.GetDepth(mapChip.ScreenToLocalY(icondrawY-calcZOffsetY)),80,0,icondrawX,icondrawY,viewFlag);
							}else{
								// step cycles through 0–7, advancing every 5 ticks from taskId 5.
								// Steps 0–3 alternate frames 1 and 2 at one spot, and steps 4–7
								// alternate frames 3 and 4 at another; for example, taskId 27
								// gives step 4 and frame 3.
								int step=(taskId-5)/5%8;
								if(step<4){
									icondrawX+=10;
									icondrawY+=-1;
									InsertGameObject(zwithouthidemode,4,0,mapChip.GetDepth(mapChip.ScreenToLocalY(icondrawY-calcZOffsetY)),80,1+step%2,icondrawX,icondrawY,viewFlag);
								}else{
									icondrawX+=6;
									icondrawY+=8;
									InsertGameObject(zwithouthidemode,4,0,mapChip.GetDepth(mapChip.ScreenToLocalY(icondrawY-calcZOffsetY)),80,3+step%2,icondrawX,icondrawY,viewFlag);
								}
							}
						}
					}
					if(m.id_==65 && zwithouthidemode!=0){
						Human nodeHuman=apdat_.GetNodeHuman(building,0);
						int chairFrame=0;
						// The chair shows frame 1 for a visiting node human, or frame 2 or 3 for
						// character indices 14 and 15.
						if(nodeHuman!=null && nodeHuman.state_==Human.STATE_VISIT){
							chairFrame=1;
							if(nodeHuman.characterIndex_==14){
								chairFrame=2;
							}
							if(nodeHuman.characterIndex_==15){
								chairFrame=3;
							}
						}
						DrawLayout(mapChip,zwithouthidemode,drawX,drawY,20,chairFrame,viewFlag);
						int icondrawX=drawX;
						int icondrawY=drawY;
						if(building.GetTaskSize()>0){
							task=(int[])(building.task_.FirstElement());
							taskId=task[0];
						}
						int handFrame=0;
						if(task==null || taskId<5){
							icondrawX+=48;
						}else{
							// The hand advances every 6 ticks. Steps 0–3 use frames 1–2, steps 4–7
							// use frames 3–4, steps 8–11 use frames 5–6, and later steps rest at
							// frame 0. For example, taskId 35 gives step 5, frame 4, at +21,+3.
							int step=(taskId-5)/6;
							if(step<4){
								icondrawX+=48;
								handFrame=1+step%2;
							}else if(step<8){
								icondrawX+=21;
								icondrawY+=3;
								handFrame=3+step%2;
							}else if(step<12){
								icondrawX+=20;
								icondrawY+=13;
								handFrame=5+step%2;
							}else{
								icondrawX+=48;
							}
						}
						InsertGameObject(zwithouthidemode,4,0,mapChip.GetDepth(mapChip.ScreenToLocalY(icondrawY-calcZOffsetY)),21,handFrame,icondrawX,icondrawY,viewFlag);
					}
					if(m.type_==0 && zwithouthidemode!=0){
						// The layout and the beds are picked by data_[0], which indexes
						// ChipModel.BEDS and the sprites 55+ and 59+.
						DrawLayout(mapChip,zwithouthidemode,drawX,drawY,55+m.data_[0],0,viewFlag,1);

						int[][] bedData=ChipModel.BEDS[m.data_[0]];
						//布団
						int shita=59+m.data_[0];
						for(int i2=0;i2<bedData.Length;i2++){
							frame=0;
							// Each futon uses frame 0 unless the first human is asleep, in which
							// case it alternates between 1 and 2 every 16 visitTime_ steps.
							if(0<building.humans_.Size()){
								Human human=(Human)building.humans_.FirstElement();
								if(human.state_==Human.STATE_SLEEP){
									frame=1+human.visitTime_/16%2;
								}
							}
							InsertGameObjectLayer(zwithouthidemode,4,coordY*DLGID_TESTLIMIT+coordX,mapChip.depth_+1100,shita,frame,drawX+bedData[i2][0],drawY+bedData[i2][1],viewFlag,1);
						}
						//便座
						bool toiletFlag=false;
						// The seat sprite 71 is shown when any human in the building lacks flag
						// 256. It is placed at TRUNK_POS and drawn DLGID_TESTLIMIT in front.
						for(int i2=0;i2<building.humans_.Size();i2++){
							Human human=(Human)building.humans_.ElementAt(i2);
							if(!human.Check(256)){
								toiletFlag=true;
								break;
							}
						}
						if(toiletFlag){
							int[] pt=Human.TRUNK_POS[m.data_[0]];
							InsertGameObjectLayer(zwithouthidemode,4,coordY*DLGID_TESTLIMIT+coordX,
							apdat_.GetSebDepth(mapChip,apdat_.resGame_.seb[71],0,0,pt[1])-DLGID_TESTLIMIT,
							71,
							0,
							drawX+pt[0],drawY+pt[1],viewFlag,1);
						}

						// In scene mode this ends the chip, so the notice, the bubble and every
						// later overlay, including confetti, are skipped.
						if(sceneMode_)continue;

						// int.MaxValue marks no active check-in notice. Models 2, 28 and 46 shift
						// the notice to their own anchor.
						if(building.checkInFrame_<int.MaxValue){
							int notice_drawX=drawX;
							int notice_drawY=drawY-11;
							if (m.id_==2) {
								notice_drawX+=22;
								notice_drawY+=11;
							}
							if (m.id_==28) {
								notice_drawX+=33;
								notice_drawY+=5;
							}
							if (m.id_==46) {
								notice_drawX+=22;
							}
							int noticeFrame=building.checkInFrame_;
							// The notice y is passed to Graph.Easing with a target 15 px higher,
							// driven by the current notice frame and a span 10 frames shorter than
							// sprite 40.
							notice_drawY=Graph.Easing(notice_drawY,notice_drawY-15,apdat_.resGame_.seb[40].GetMaxFrame()-10,noticeFrame,50);
							InsertGameObject(zwithouthidemode,4,coordY*DLGID_TESTLIMIT+coordX,mapChip.depth_+40000,40,noticeFrame,notice_drawX,notice_drawY);
						}
						if(building.inviteInvestId_!=-1){
							int hukidasidrawY=drawY-25;
							// The bubble sits 1 px higher for 24 of every 30 loop ticks, which
							// makes it bob.
							if(loopCounter_%30 < 24) hukidasidrawY--;
							InsertGameObject(zwithouthidemode,5,coordY*DLGID_TESTLIMIT+coordX,mapChip.depth_+40000-1000,86,0,drawX+BOTTOM_INFO_BAR,hukidasidrawY);
						}
					}

					if(m.id_==143 && z1!=0){
						DrawLayout(mapChip,z1,drawX,drawY,64,0,viewFlag);
					}
					// Drawn only outside CheckShipIndoor cells and only when it is not night.
					if(m.id_==45 && z1!=0 && !mapChip.map_.deck_[mapChip.deck_].CheckShipIndoor(mapChip.xi_,mapChip.yi_) && !apdat_.CheckNightTime()){
						InsertGameObject(z1,4,0,mapChip.depth_+DLGID_TESTLIMIT,
							97,
							0,drawX,drawY,viewFlag);
					}
					if(m.id_==137 && mapChip.GetFrame()>0 && z1!=0){
						DrawLayout(mapChip,z1,drawX,drawY,12,0,viewFlag);
					}
					if(m.id_==138){
						// specialSetting_ picks an item whose data selects a THEATER_DANCERS_PARAM
						// row. Row 0 holds the frame divisor, and the later rows hold x, y and an
						// id for each figure.
						int ornum=building.specialSetting_;
						if(z1!=0){
							DrawLayout(mapChip,z1,drawX,drawY,74,0,viewFlag);
						}
						if(zwithouthidemode!=0){
							int[][] bosses=null;
							ItemData idata=null;
							if(ornum!=-1){
								idata=apdat_.itemData_[ornum];
								bosses=ChipModel.THEATER_DANCERS_PARAM[idata.data_[0][0]];
							}
							int icondrawX=drawX+22-4-24;
							int icondrawY=drawY+11-42+2+8;
							int dancerSeb=72;
							int dancerFrame=0;
							// Without a task or an item, both sprite 75 halves are drawn
							// unshifted. In the first 20 ticks they move apart 3 px per tick after
							// tick 5, at 2:1 x to y.
							if(task==null || idata==null){
								DrawLayout(mapChip,zwithouthidemode,drawX,drawY,76,0,viewFlag);
								InsertGameObject(zwithouthidemode,14,drawX,mapChip.depth_+8001,
									75,0,drawX,drawY,viewFlag);
								InsertGameObject(zwithouthidemode,14,drawX,mapChip.depth_+8001,
									75,1,drawX,drawY,viewFlag);
							}else if(taskId<20){
								DrawLayout(mapChip,zwithouthidemode,drawX,drawY,76,0,viewFlag);
								dancerSeb=73;
								dancerFrame=1;
								int zofs=0;
								if(5<taskId){
									zofs=(taskId-5)*3;
								}
								InsertGameObject(zwithouthidemode,14,drawX,mapChip.depth_+8001,
									75,0,drawX-zofs*2,drawY-zofs,viewFlag);
								InsertGameObject(zwithouthidemode,14,drawX,mapChip.depth_+8001,
									75,1,drawX+zofs*2,drawY+zofs,viewFlag);
							}else if(taskId>m.useTime_-30){
								// In the last 30 ticks the halves start 18 px apart and close by 3
								// per tick over the last 20. For example, with useTime 100, taskId
								// 85 gives 18-15=3.
								if(taskId>m.useTime_-10){
									DrawLayout(mapChip,zwithouthidemode,drawX,drawY,76,0,viewFlag);
								}else{
									DrawLayout(mapChip,zwithouthidemode,drawX,drawY,76,1,viewFlag);
								}
								dancerSeb=73;
								dancerFrame=1;
								int zofs=18;
								if(taskId>m.useTime_-20){
									zofs=AppData.ClampMin(18-(taskId-(m.useTime_-20))*3,0);
								}
								InsertGameObject(zwithouthidemode,14,drawX,mapChip.depth_+8001,
									75,0,drawX-zofs*2,drawY-zofs,viewFlag);
								InsertGameObject(zwithouthidemode,14,drawX,mapChip.depth_+8001,
									75,1,drawX+zofs*2,drawY+zofs,viewFlag);
							}else{
								// Between those phases no sprite 75 is drawn, and from tick 25 the
								// figures animate by (taskId-25)/divisor modulo the frame count of
								// sprite 73.
								DrawLayout(mapChip,zwithouthidemode,drawX,drawY,76,1,viewFlag);
								dancerSeb=73;
								if(bosses!=null && taskId>=25)dancerFrame=(taskId-25)/bosses[0][0]%apdat_.resGame_.seb[dancerSeb].GetMaxFrame();
							}
							if(bosses!=null){
								for(int i2=1;i2<bosses.Length;i2++){
									int[] boss=bosses[i2];
									InsertGameObject(zwithouthidemode,13,boss[2],mapChip.depth_+i2*DLGID_TESTLIMIT,
										dancerSeb,dancerFrame,icondrawX+boss[0],icondrawY+boss[1],viewFlag);
								}
							}
						}
					}
					if(m.id_==30 && z1!=0){
						DrawLayout(mapChip,z1,drawX,drawY,94,0,viewFlag);
					}
					// Frame comes from save slot 41, and the position is shifted by the anchor
					// fields of sprite 0 of the model's own seb.
					if(m.id_==128 && z1!=0){
						InsertGameObject(z1,12,coordY*DLGID_TESTLIMIT+coordX,apdat_.GetSebDepth(mapChip,seb,0,0),0,
							apdat_.save_.ints[41],
							drawX+seb.GetSprite(0,0)[6]-7,drawY+seb.GetSprite(0,0)[7],viewFlag);
					}
					//紙吹雪アニメーション
					if (mapChip.groundModel_==126 && tenshiFlag && apdat_.save_.ints[40]!=-1) {
						// Frame jumps by 7 when save slot 40 divided by DLGID_TESTLIMIT is odd.
						int confettiFrame=mapChip.groundFrame_+apdat_.save_.ints[40]/DLGID_TESTLIMIT%2*7;
						rect=apdat_.GetBRectSeb(GetChipSeb(apdat_.chipModels_[mapChip.groundModel_]),drawX, drawY, confettiFrame);
						// This is a manual overlap test of the rect against frontClips (x, y, w,
						// h) rather than GetZListBits, so nothing is drawn when frontClips is
						// null.
						if (frontClips!=null && frontClips[0]<=rect[0]+rect[2] && frontClips[1]<=rect[1]+rect[3] && frontClips[0]+frontClips[2]>=rect[0] && frontClips[1]+frontClips[3]>=rect[1]) {
							// Inserted through apdat_ instead of this form, 400000 deeper than the
							// chip's restored depth.
							apdat_.InsertGameObject(0,3,-1,z+400000,apdat_.chipModels_[mapChip.groundModel_].seb_,confettiFrame,drawX,drawY,viewFlag);
						}
					}
				}

			}
		}
	}
}

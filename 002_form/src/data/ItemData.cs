using System;
using java.io;
using bririlin.unity.util;

namespace data {
	// An item (goods, chip packs, food, drink, theater programmes...): one row of item.txt.
	public class ItemData {
		public const int STATE_HIDDEN = 0;
		public const int STATE_HINTS = 1;

		public int id_;
		public string name_;
		// 0 key item, 1 facility item, 2 chip pack, 4 food, 5 drink, 7 smoke, 8 theater programme
		public int category_;
		int flag_;
		public int icon_;
		public string explain_;
		public int findTiming_;
		public int[][] termsScript_;
		public int[][] execsScript_;
		// {price, price limit, raise per purchase}
		public int[] purchaseData_;
		public int[][] purchaseScript_;
		public int[][] data_;
		public int[][][] relationUseEffect_;
		public int specialSettingFacility_;
		public int specialSettingCharm_, specialSettingPrice_, specialSettingQuality_;

		// play state
		public int state_;
		public bool new_;
		public int stock_;
		public int saleNum_;
		public int buyNum_;
		public int useNum_;

		int firstState_, firstStock_, firstSaleNum_, priceUp_;
		int[] useFacilities_;

		// columns: id name category flag icon explain state stock saleNum findTiming terms execs
		// purchaseData purchaseScript data useFacilities relationUseEffect spFacility spCharm spPrice spQuality
		public ItemData(int id, string[] c) {
			id_ = id;
			name_ = Cols.S(c, 1);
			category_ = Cols.I(c, 2);
			flag_ = Cols.I(c, 3);
			icon_ = Cols.I(c, 4);
			explain_ = Cols.S(c, 5);
			firstState_ = Cols.I(c, 6);
			firstStock_ = Cols.I(c, 7);
			firstSaleNum_ = Cols.I(c, 8, -1);
			findTiming_ = Cols.I(c, 9, -1);
			termsScript_ = Cols.T(c, 10);
			execsScript_ = Cols.A2(c, 11);
			purchaseData_ = Cols.A1(c, 12);
			if (purchaseData_.Length < 3) {
				int[] p = new int[3];
				Array.Copy(purchaseData_, p, purchaseData_.Length);
				purchaseData_ = p;
			}
			purchaseScript_ = Cols.A2(c, 13);
			data_ = Cols.A2(c, 14);
			if (data_ == null) {
				data_ = new int[][] { new int[] { 0 } };
			}
			useFacilities_ = Cols.A1(c, 15);
			relationUseEffect_ = Cols.A3(c, 16);
			specialSettingFacility_ = Cols.I(c, 17, -1);
			specialSettingCharm_ = Cols.I(c, 18);
			specialSettingPrice_ = Cols.I(c, 19);
			specialSettingQuality_ = Cols.I(c, 20);
			NewGame();
		}

		public void NewGame() {
			state_ = firstState_;
			new_ = false;
			stock_ = firstStock_;
			saleNum_ = firstSaleNum_;
			buyNum_ = 0;
			useNum_ = 0;
			priceUp_ = 0;
		}

		public bool Check(int flag) {
			return (flag_ & flag) != 0;
		}

		// group 1: goods sold in the shop (everything but key items and theater programmes)
		public bool CheckCategory(int group) {
			if (group == 1) {
				return category_ != 0 && category_ != 8;
			}
			return category_ == group;
		}

		public void ChangeState(int state) {
			if (state_ == STATE_HIDDEN && state != STATE_HIDDEN) {
				new_ = true;
			}
			state_ = state;
		}

		public int GetPurchaseCost() {
			return purchaseData_[0] + priceUp_;
		}

		// each purchase raises the price by purchaseData_[2], up to the limit purchaseData_[1]
		public void RaisePrice() {
			priceUp_ += purchaseData_[2];
			if (purchaseData_[1] > 0 && purchaseData_[0] + priceUp_ > purchaseData_[1]) {
				priceUp_ = purchaseData_[1] - purchaseData_[0];
			}
		}

		// index into relationUseEffect_ for a chip model, -1 when the item has no effect on it
		public int SearchFacility(int modelId) {
			for (int i = 0; i < useFacilities_.Length && i < relationUseEffect_.Length; i++) {
				if (useFacilities_[i] == modelId) {
					return i;
				}
			}
			return -1;
		}

		public void Serialize(OutputStream os) {
			StreamUtil.WriteByte(os, state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteInt(os, stock_);
			StreamUtil.WriteInt(os, saleNum_);
			StreamUtil.WriteInt(os, buyNum_);
			StreamUtil.WriteInt(os, useNum_);
			StreamUtil.WriteInt(os, priceUp_);
		}

		public void Deserialize(InputStream stream) {
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			stock_ = StreamUtil.ReadInt(stream);
			saleNum_ = StreamUtil.ReadInt(stream);
			buyNum_ = StreamUtil.ReadInt(stream);
			useNum_ = StreamUtil.ReadInt(stream);
			priceUp_ = StreamUtil.ReadInt(stream);
		}
	}
}

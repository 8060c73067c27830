/*
 * Saves and restores one delayed script entry: Serialize writes the five ints in a fixed order,
 * then the optional string and int array, and Deserialize reads them back in that same order, so
 * any field added must be added to both at the same place.
 */
using java.io;
using bririlin.unity.util;

namespace game {
	// A script run later: at clock hour hour_ (-1 = any), after wait_ more ticks.
	public class DelayEvent {
		public int delayId_;
		public int hour_ = -1;
		public int wait_;
		public int rideChara_ = -1;
		public string args_;
		public int[] argi_;
		public int line_;

		public void Serialize(OutputStream os) {
			StreamUtil.WriteInt(os, delayId_);
			StreamUtil.WriteInt(os, hour_);
			StreamUtil.WriteInt(os, wait_);
			StreamUtil.WriteInt(os, rideChara_);
			StreamUtil.WriteInt(os, line_);
			// A flag written ahead of args_ lets a null string survive the round trip.
			StreamUtil.WriteBoolean(os, args_ != null);
			if (args_ != null) {
				StreamUtil.WriteString(os, args_);
			}
			StreamUtil.WriteInt(os, argi_ == null ? -1 : argi_.Length);
			for (int i = 0; argi_ != null && i < argi_.Length; i++) {
				StreamUtil.WriteInt(os, argi_[i]);
			}
		}

		public void Deserialize(InputStream stream) {
			delayId_ = StreamUtil.ReadInt(stream);
			hour_ = StreamUtil.ReadInt(stream);
			wait_ = StreamUtil.ReadInt(stream);
			rideChara_ = StreamUtil.ReadInt(stream);
			line_ = StreamUtil.ReadInt(stream);
			args_ = StreamUtil.ReadBoolean(stream) ? StreamUtil.ReadString(stream) : null;
			int n = StreamUtil.ReadInt(stream);
			// A length of -1 restores a null argi_; a length of 0 gives an empty array, and the
			// loop then reads nothing.
			argi_ = n < 0 ? null : new int[n];
			for (int i = 0; i < n; i++) {
				argi_[i] = StreamUtil.ReadInt(stream);
			}
		}
	}
}

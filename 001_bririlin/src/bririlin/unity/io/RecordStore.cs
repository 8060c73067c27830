using System;
using System.IO;
using bririlin.unity.ui;

namespace bririlin.unity.io
{
	/// <summary>
	/// Numbered records kept as one file each. Store 0 is the save: &lt;data path&gt;/rs0/&lt;n&gt;.
	/// Store 1 holds the records shipped with the program, read-only: res/1/&lt;n&gt; beside it.
	/// A missing record reads as null.
	/// </summary>
	public class RecordStore
	{
		private string folder_;
		private bool readOnly_;

		private RecordStore(int store)
		{
			readOnly_ = store != 0;
			if (readOnly_)
			{
				folder_ = Path.Combine(AppContext.BaseDirectory, "res", store.ToString());
			}
			else
			{
				folder_ = Path.Combine(IApplication.GetCurrentApp().GetDataPath(), "rs" + store);
			}
		}

		public static RecordStore OpenRecordStore(int store)
		{
			return new RecordStore(store);
		}

		public static byte[] ReadRecord(int store, int record)
		{
			RecordStore rs = OpenRecordStore(store);
			try
			{
				return rs.ReadRecord(record);
			}
			finally
			{
				rs.CloseRecordStore();
			}
		}

		public byte[] ReadRecord(int record)
		{
			string path = Path.Combine(folder_, record.ToString());
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		public void WriteRecord(int record, byte[] data)
		{
			if (readOnly_)
			{
				throw new IOException("record store is read-only");
			}
			Directory.CreateDirectory(folder_);
			File.WriteAllBytes(Path.Combine(folder_, record.ToString()), data);
		}

		public void CloseRecordStore()
		{
		}
	}
}

using System;

namespace bririlin.unity.util
{
	/// <summary>An append-only list with no checks beyond the array's own.</summary>
	public class FastVector
	{
		private object[] items_ = new object[16];
		private int size_;

		public void AddElement(object obj)
		{
			if (size_ == items_.Length)
			{
				Array.Resize(ref items_, size_ * 2);
			}
			items_[size_++] = obj;
		}

		public object ElementAt(int index)
		{
			return items_[index];
		}

		public int Size()
		{
			return size_;
		}
	}
}

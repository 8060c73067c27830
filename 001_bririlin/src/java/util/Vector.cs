using System;
using System.Collections.Generic;

namespace java.util
{
	/// <summary>
	/// java.util.Vector. The generic form holds the code; the non-generic Vector that the game uses
	/// everywhere is Vector&lt;object&gt;, so a cast of any Vector to Vector&lt;object&gt; works.
	/// </summary>
	public class Vector<T>
	{
		private List<T> list_ = new List<T>();

		public int Size()
		{
			return list_.Count;
		}

		public T ElementAt(int index)
		{
			return list_[index];
		}

		public T FirstElement()
		{
			if (list_.Count == 0)
			{
				throw new InvalidOperationException("Vector is empty");
			}
			return list_[0];
		}

		public T LastElement()
		{
			if (list_.Count == 0)
			{
				throw new InvalidOperationException("Vector is empty");
			}
			return list_[list_.Count - 1];
		}

		public int IndexOf(T obj)
		{
			return list_.IndexOf(obj);
		}

		public void Add(T obj)
		{
			list_.Add(obj);
		}

		public void AddElement(T obj)
		{
			list_.Add(obj);
		}

		public void InsertElementAt(T obj, int index)
		{
			list_.Insert(index, obj);
		}

		public void SetElementAt(T obj, int index)
		{
			list_[index] = obj;
		}

		public void RemoveElementAt(int index)
		{
			list_.RemoveAt(index);
		}

		/// <summary>Removes the first occurrence, if any.</summary>
		public void RemoveElement(T obj)
		{
			list_.Remove(obj);
		}

		public void RemoveAllElements()
		{
			list_.Clear();
		}
	}

	public class Vector : Vector<object>
	{
	}
}

using System;

namespace java.util
{
	public static class JTool
	{
		/// <summary>
		/// A jagged array of the given sizes, as Java's new X[a][b][c]: MakeArray&lt;int[][]&gt;(4, 4)
		/// gives four int[4]. A size of 0 gives empty inner arrays.
		/// </summary>
		public static T MakeArray<T>(params int[] dims)
		{
			return (T)(object)Make(typeof(T), dims, 0);
		}

		private static Array Make(Type arrayType, int[] dims, int depth)
		{
			Type elementType = arrayType.GetElementType();
			Array array = Array.CreateInstance(elementType, dims[depth]);
			if (depth + 1 < dims.Length && elementType.IsArray)
			{
				for (int i = 0; i < array.Length; i++)
				{
					array.SetValue(Make(elementType, dims, depth + 1), i);
				}
			}
			return array;
		}
	}
}

using System;

namespace bririlin.unity.graphics
{
	/// <summary>
	/// 2D affine matrix: x' = a*x + c*y + tx, y' = b*x + d*y + ty.
	/// </summary>
	public class Matrix
	{
		internal float a_ = 1, b_ = 0, c_ = 0, d_ = 1, tx_ = 0, ty_ = 0;

		private static Matrix temporary_ = new Matrix();

		public Matrix()
		{
		}

		/// <summary>
		/// A shared scale matrix, valid until the next *Temporary call (PushMatrix copies it).
		/// </summary>
		public static Matrix ScaleTemporary(float sx, float sy)
		{
			temporary_.Set(sx, 0, 0, sy, 0, 0);
			return temporary_;
		}

		public static Matrix TranslateTemporary(float tx, float ty)
		{
			temporary_.Set(1, 0, 0, 1, tx, ty);
			return temporary_;
		}

		private void Set(float a, float b, float c, float d, float tx, float ty)
		{
			a_ = a; b_ = b; c_ = c; d_ = d; tx_ = tx; ty_ = ty;
		}

		public bool IsIdentity()
		{
			return a_ == 1 && b_ == 0 && c_ == 0 && d_ == 1 && tx_ == 0 && ty_ == 0;
		}

		public void MapPoints(ref float x, ref float y)
		{
			float nx = a_ * x + c_ * y + tx_;
			y = b_ * x + d_ * y + ty_;
			x = nx;
		}

		/// <summary>
		/// this * m: m is applied first, then this.
		/// </summary>
		internal Matrix Concat(Matrix m)
		{
			Matrix r = new Matrix();
			r.Set(a_ * m.a_ + c_ * m.b_, b_ * m.a_ + d_ * m.b_, a_ * m.c_ + c_ * m.d_, b_ * m.c_ + d_ * m.d_,
				a_ * m.tx_ + c_ * m.ty_ + tx_, b_ * m.tx_ + d_ * m.ty_ + ty_);
			return r;
		}
	}
}

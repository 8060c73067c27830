namespace bririlin.unity.m3d4.util3d
{
	public class Vector3D
	{
		private float x_, y_, z_;

		public Vector3D()
		{
		}

		public Vector3D(float x, float y, float z)
		{
			x_ = x;
			y_ = y;
			z_ = z;
		}

		public float GetX()
		{
			return x_;
		}

		public float GetZ()
		{
			return z_;
		}

		/// <summary>
		/// Scales the vector to length 1 (a zero vector stays zero).
		/// </summary>
		public void Normalize()
		{
			float length = FastMath.Sqrt(x_ * x_ + y_ * y_ + z_ * z_);
			if (length == 0)
				return;
			x_ /= length;
			y_ /= length;
			z_ /= length;
		}
	}
}

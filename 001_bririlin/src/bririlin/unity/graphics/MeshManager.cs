using System;

namespace bririlin.unity.graphics
{
	/// <summary>
	/// Depth state of one group of meshes (one per map): the depth layer and the depth within it.
	/// </summary>
	public class MeshManager
	{
		private int depthLayer_ = 0;
		private int depth_ = 0;
		private bool front_ = false;

		public int GetDepthLayer()
		{
			return depthLayer_;
		}

		public void SetDepthLayer(int layer)
		{
			depthLayer_ = layer;
			front_ = false;
		}

		public void SetDepth(int depth, bool front)
		{
			depth_ = depth;
			front_ = front;
		}

		/// <summary>
		/// Later meshes go in front of everything drawn so far in the current layer.
		/// </summary>
		public void SetDepthFront()
		{
			front_ = true;
		}
	}
}

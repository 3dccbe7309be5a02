// A plain stand-in for the Unity engine, not the real one: a 4x4 matrix indexed [row, column], for column vectors.
namespace UnityEngine
{
	public struct Matrix4x4
	{
		// Cell [row, column] of this matrix is cell [row, column] of n.
		System.Numerics.Matrix4x4 n;

		public float this[int row, int column]
		{
			get { return n[row, column]; }
			set { n[row, column] = value; }
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		/// <summary>The orthographic projection of the box onto the cube from -1 to 1 (the camera looks down -z).</summary>
		public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
		{
			Matrix4x4 r = new Matrix4x4();
			r[0, 0] = 2f / (right - left);
			r[0, 3] = -(right + left) / (right - left);
			r[1, 1] = 2f / (top - bottom);
			r[1, 3] = -(top + bottom) / (top - bottom);
			r[2, 2] = -2f / (zFar - zNear);
			r[2, 3] = -(zFar + zNear) / (zFar - zNear);
			r[3, 3] = 1f;
			return r;
		}
	}
}

// Stand-in for the PSM runtime (Sce.PlayStation.Core): vector and matrix math, as the callers use it.
using System;

namespace Sce.PlayStation.Core
{
	/// <summary>
	/// Only a few members: PSM's Vector2 also has operators such as + and unary minus, and more
	/// methods, none of which exist in this stub.
	/// </summary>
	public struct Vector2
	{
		public float X;
		public float Y;

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public static float Distance(Vector2 a, Vector2 b)
		{
			return (a - b).Length();
		}

		public static float Distance(ref Vector2 a, ref Vector2 b)
		{
			return (a - b).Length();
		}

		public float Distance(Vector2 v)
		{
			return (this - v).Length();
		}

		public float Length()
		{
			return (float)Math.Sqrt(X * X + Y * Y);
		}

		public Vector2 Lerp(Vector2 v, float f)
		{
			return new Vector2(X + (v.X - X) * f, Y + (v.Y - Y) * f);
		}

		public Vector2 Normalize()
		{
			float fLen = Length();
			return new Vector2(X / fLen, Y / fLen);
		}

		public static Vector2 operator *(Vector2 v, float f)
		{
			return new Vector2(v.X * f, v.Y * f);
		}

		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X - b.X, a.Y - b.Y);
		}
	}

	/// <summary>
	/// Only fields and a constructor: PSM's Vector3 also has arithmetic operators and methods such
	/// as Length and Normalize, which this stub leaves out.
	/// </summary>
	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}

	public struct Vector4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}
	}

	// Column-major as PSM: M11..M14 is the first column, M41..M43 the translation; v' = A * B * v applies B first.
	public struct Matrix4
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public static Matrix4 Identity
		{
			get { return Scale(new Vector3(1.0f, 1.0f, 1.0f)); }
		}

		public static Matrix4 Translation(float x, float y, float z)
		{
			Matrix4 m = Identity;
			m.M41 = x;
			m.M42 = y;
			m.M43 = z;
			return m;
		}

		public static Matrix4 Scale(Vector3 v)
		{
			Matrix4 m = new Matrix4();
			m.M11 = v.X;
			m.M22 = v.Y;
			m.M33 = v.Z;
			m.M44 = 1.0f;
			return m;
		}

		public static Matrix4 RotationZ(float fAngle)
		{
			Matrix4 m = Identity;
			float c = (float)Math.Cos(fAngle);
			float s = (float)Math.Sin(fAngle);
			m.M11 = c;
			m.M12 = s;
			m.M21 = -s;
			m.M22 = c;
			return m;
		}

		public static Matrix4 Ortho(float left, float right, float bottom, float top, float near, float far)
		{
			Matrix4 m = new Matrix4();
			m.M11 = 2.0f / (right - left);
			m.M22 = 2.0f / (top - bottom);
			m.M33 = -2.0f / (far - near);
			m.M41 = -(right + left) / (right - left);
			m.M42 = -(top + bottom) / (top - bottom);
			m.M43 = -(far + near) / (far - near);
			m.M44 = 1.0f;
			return m;
		}

		// A view matrix: eye at the origin, looking down -Z, up +Y (as gluLookAt).
		public static Matrix4 LookAt(Vector3 eye, Vector3 center, Vector3 up)
		{
			Vector3 f = Unit(new Vector3(center.X - eye.X, center.Y - eye.Y, center.Z - eye.Z));
			Vector3 s = Unit(Cross(f, up));
			Vector3 u = Cross(s, f);
			Matrix4 m = Identity;
			m.M11 = s.X;
			m.M21 = s.Y;
			m.M31 = s.Z;
			m.M12 = u.X;
			m.M22 = u.Y;
			m.M32 = u.Z;
			m.M13 = -f.X;
			m.M23 = -f.Y;
			m.M33 = -f.Z;
			m.M41 = -(s.X * eye.X + s.Y * eye.Y + s.Z * eye.Z);
			m.M42 = -(u.X * eye.X + u.Y * eye.Y + u.Z * eye.Z);
			m.M43 = f.X * eye.X + f.Y * eye.Y + f.Z * eye.Z;
			return m;
		}

		public static unsafe Matrix4 operator *(Matrix4 a, Matrix4 b)
		{
			Matrix4 m = new Matrix4();
			float* pa = &a.M11;
			float* pb = &b.M11;
			float* pm = &m.M11;
			for (int c = 0; c < 4; c++)
			{
				for (int r = 0; r < 4; r++)
				{
					float fSum = 0.0f;
					for (int k = 0; k < 4; k++)
					{
						fSum += pa[k * 4 + r] * pb[c * 4 + k];
					}
					pm[c * 4 + r] = fSum;
				}
			}
			return m;
		}

		private static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		private static Vector3 Unit(Vector3 v)
		{
			float fLen = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z);
			return new Vector3(v.X / fLen, v.Y / fLen, v.Z / fLen);
		}
	}
}

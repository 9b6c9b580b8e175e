// Stand-in for the Unity engine (not rebuilt): the value types the scripts use, with Unity's rules
// (vector equality within 1e-5, a zero Vector2 normalizes to zero, Color.Lerp clamps t).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float pX, float pY)
		{
			x = pX;
			y = pY;
		}

		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 one => new Vector2(1, 1);

		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;

		public static Vector2 operator +(Vector2 pA, Vector2 pB) => new Vector2(pA.x + pB.x, pA.y + pB.y);
		public static Vector2 operator -(Vector2 pA, Vector2 pB) => new Vector2(pA.x - pB.x, pA.y - pB.y);
		public static Vector2 operator -(Vector2 pA) => new Vector2(-pA.x, -pA.y);
		public static Vector2 operator *(Vector2 pA, float pD) => new Vector2(pA.x * pD, pA.y * pD);
		public static Vector2 operator /(Vector2 pA, float pD) => new Vector2(pA.x / pD, pA.y / pD);
		public static bool operator ==(Vector2 pA, Vector2 pB) => (pA - pB).magnitude < 1e-5f;
		public static bool operator !=(Vector2 pA, Vector2 pB) => !(pA == pB);

		public static implicit operator Vector3(Vector2 pV) => new Vector3(pV.x, pV.y, 0);
		public static implicit operator Vector2(Vector3 pV) => new Vector2(pV.x, pV.y);

		public override bool Equals(object pOther) => pOther is Vector2 lOther && this == lOther;
		public override int GetHashCode() => HashCode.Combine(x, y);
		/// <summary>
		/// Drops trailing zeros, giving (1, 2.5); Unity prints a fixed number of decimals for each
		/// component.
		/// </summary>
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###})", x, y);
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float pX, float pY, float pZ)
		{
			x = pX;
			y = pY;
			z = pZ;
		}

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);

		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

		public static Vector3 operator +(Vector3 pA, Vector3 pB) => new Vector3(pA.x + pB.x, pA.y + pB.y, pA.z + pB.z);
		public static Vector3 operator -(Vector3 pA, Vector3 pB) => new Vector3(pA.x - pB.x, pA.y - pB.y, pA.z - pB.z);
		public static Vector3 operator -(Vector3 pA) => new Vector3(-pA.x, -pA.y, -pA.z);
		public static Vector3 operator *(Vector3 pA, float pD) => new Vector3(pA.x * pD, pA.y * pD, pA.z * pD);
		public static bool operator ==(Vector3 pA, Vector3 pB) => (pA - pB).magnitude < 1e-5f;
		public static bool operator !=(Vector3 pA, Vector3 pB) => !(pA == pB);

		public override bool Equals(object pOther) => pOther is Vector3 lOther && this == lOther;
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		/// <summary>
		/// Same format as Vector2, unlike Unity's fixed decimals.
		/// </summary>
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###})", x, y, z);
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float pR, float pG, float pB, float pA = 1f)
		{
			r = pR;
			g = pG;
			b = pB;
			a = pA;
		}

		public static Color white => new Color(1, 1, 1, 1);

		public static Color Lerp(Color pA, Color pB, float pT)
		{
			pT = Mathf.Clamp(pT, 0, 1);
			return new Color(pA.r + (pB.r - pA.r) * pT, pA.g + (pB.g - pA.g) * pT, pA.b + (pB.b - pA.b) * pT, pA.a + (pB.a - pA.a) * pT);
		}

		/// <summary>
		/// Gives RGBA(1, 1, 1, 1) for white, where Unity prints three fixed decimals, RGBA(1.000,
		/// 1.000, 1.000, 1.000).
		/// </summary>
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", r, g, b, a);
	}

	public static class ColorUtility
	{
		/// <summary>
		/// Reads "#RRGGBB" or "#RRGGBBAA".
		/// </summary>
		public static bool TryParseHtmlString(string pHtml, out Color pColor)
		{
			pColor = new Color(0, 0, 0, 0);
			uint lValue;
			// Only # with six or eight hex digits parses here; Unity also accepts #RGB, #RGBA and
			// color names such as red.
			if (pHtml == null || !pHtml.StartsWith("#") || (pHtml.Length != 7 && pHtml.Length != 9) || !uint.TryParse(pHtml.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out lValue))
			{
				return false;
			}
			if (pHtml.Length == 7)
			{
				lValue = (lValue << 8) | 0xFF;
			}
			pColor = new Color((lValue >> 24) / 255f, ((lValue >> 16) & 0xFF) / 255f, ((lValue >> 8) & 0xFF) / 255f, (lValue & 0xFF) / 255f);
			return true;
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float pX, float pY, float pWidth, float pHeight)
		{
			x = pX;
			y = pY;
			width = pWidth;
			height = pHeight;
		}

		public Vector2 size => new Vector2(width, height);
	}

	public static class Mathf
	{
		public static float Clamp(float pValue, float pMin, float pMax) => pValue < pMin ? pMin : pValue > pMax ? pMax : pValue;
	}
}

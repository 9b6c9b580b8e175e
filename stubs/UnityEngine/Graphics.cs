// Stand-in for the Unity engine (not rebuilt): textures, sprites, renderers, cameras and canvases.
// Nothing is drawn. Texture2D.LoadImage decodes PNG and JPEG for real through StbImageSharp.
using System;
using StbImageSharp;

namespace UnityEngine
{
	public enum TextureWrapMode { Repeat, Clamp }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { RGBA32 }
	public enum RenderTextureFormat { ARGB32 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int pWidth, int pHeight)
		{
			width = pWidth;
			height = pHeight;
		}

		/// <summary>
		/// Decodes the image and takes its size; false, size unchanged, when the bytes don't decode.
		/// </summary>
		public bool LoadImage(byte[] pData)
		{
			try
			{
				ImageResult lImage = ImageResult.FromMemory(pData, ColorComponents.RedGreenBlueAlpha);
				width = lImage.Width;
				height = lImage.Height;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static Texture2D CreateExternalTexture(int pWidth, int pHeight, TextureFormat pFormat, bool pMipChain, bool pLinear, IntPtr pNativeTex)
		{
			return new Texture2D(pWidth, pHeight);
		}

		public void UpdateExternalTexture(IntPtr pNativeTex) { }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int pWidth, int pHeight, int pDepth, RenderTextureFormat pFormat)
		{
			width = pWidth;
			height = pHeight;
		}
	}

	public static class Graphics
	{
		public static void Blit(Texture pSource, RenderTexture pDest, Vector2 pScale, Vector2 pOffset) { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D pTexture, Rect pRect, Vector2 pPivot)
		{
			return new Sprite { texture = pTexture, rect = pRect };
		}
	}

	public class Material
	{
		public Texture mainTexture { get; set; }
	}

	public class MeshRenderer : Component
	{
		public Material material { get; } = new Material();
	}

	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5;

		/// <summary>
		/// For an orthographic camera looking straight down -y: screen x goes to world x, screen y
		/// to world z, the screen's height spanning twice the orthographic size.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 pPosition)
		{
			float lUnitsPerPixel = 2 * orthographicSize / Screen.height;
			Vector3 lCamera = transform.position;
			return new Vector3(lCamera.x + (pPosition.x - Screen.width / 2f) * lUnitsPerPixel, lCamera.y - pPosition.z, lCamera.z + (pPosition.y - Screen.height / 2f) * lUnitsPerPixel);
		}
	}

	public class Canvas : Behaviour { }

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1;
	}
}

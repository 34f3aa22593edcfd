// Stand-in for the PSM runtime (Sce.PlayStation.Core.Imaging): images keep their size, no pixels; the system font measures text.
using System;
using System.IO;

namespace Sce.PlayStation.Core.Imaging
{
	public enum ImageMode
	{
		Rgba,
	}

	public enum FontAlias
	{
		System,
	}

	public enum FontStyle
	{
		Regular,
	}

	public struct ImageColor
	{
		public int R;
		public int G;
		public int B;
		public int A;

		public ImageColor(int r, int g, int b, int a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}
	}

	public struct ImagePosition
	{
		public int X;
		public int Y;

		public ImagePosition(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	public struct ImageRect
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public ImageRect(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}

	public struct ImageSize
	{
		public int Width;
		public int Height;

		public ImageSize(int width, int height)
		{
			Width = width;
			Height = height;
		}
	}

	public class Image
	{
		private ImageSize mpSize;

		public Image(string filename)
		{
			mpSize = ReadPngSize(filename);
		}

		public Image(ImageMode mode, ImageSize size, ImageColor color)
		{
			mpSize = size;
		}

		public ImageSize Size
		{
			get { return mpSize; }
		}

		public void Decode()
		{
		}

		public Image Crop(ImageRect rect)
		{
			return new Image(ImageMode.Rgba, new ImageSize(rect.Width, rect.Height), new ImageColor(0, 0, 0, 0));
		}

		public void DrawImage(Image source, ImagePosition position)
		{
		}

		public void DrawRectangle(ImageColor color, ImageRect rect)
		{
		}

		public void DrawText(string text, ImageColor color, Font font, ImagePosition position)
		{
		}

		// No pixels are kept: the buffer is left as it is (transparent when fresh).
		public void ReadBuffer(byte[] buffer)
		{
		}

		public void Dispose()
		{
		}

		// Width and height from the PNG's IHDR chunk (big-endian at bytes 16 and 20).
		internal static ImageSize ReadPngSize(string filename)
		{
			if (File.Exists(filename) == false)
			{
				throw new FileNotFoundException("File not found.", filename);
			}
			byte[] rgbHead = new byte[24];
			using (FileStream pStream = File.OpenRead(filename))
			{
				pStream.ReadExactly(rgbHead, 0, 24);
			}
			return new ImageSize(ReadBigEndian(rgbHead, 16), ReadBigEndian(rgbHead, 20));
		}

		private static int ReadBigEndian(byte[] rgb, int i)
		{
			return (rgb[i] << 24) | (rgb[i + 1] << 16) | (rgb[i + 2] << 8) | rgb[i + 3];
		}
	}

	public class Font
	{
		private int miSize;

		public Font(FontAlias alias, int size, FontStyle style)
		{
			miSize = size;
		}

		public int Size
		{
			get { return miSize; }
		}

		// Half the size for Latin characters, the full size for wide (CJK, kana, full-width) ones.
		public int GetTextWidth(string text)
		{
			float fWidth = 0.0f;
			foreach (char c in text)
			{
				fWidth += (c < 0x1100) ? miSize * 0.5f : miSize;
			}
			return (int)Math.Ceiling(fWidth);
		}

		public void Dispose()
		{
		}
	}
}

// Stand-in for the PSM runtime (Sce.PlayStation.Core.Graphics): keeps the state it is given, draws nothing, paces and traces frames.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.Core.Graphics
{
	public enum PixelFormat
	{
		None,
		Rgba,
		Rgba4444,
		Rgb565,
		Depth24Stencil8,
	}

	public enum VertexFormat
	{
		None,
		Float2,
		Float3,
		Float4,
	}

	public enum EnableMode
	{
		None = 0,
		ScissorTest = 1,
		CullFace = 2,
		PolygonOffsetFill = 4,
		DepthTest = 8,
		StencilTest = 16,
		Blend = 32,
		Dither = 64,
		All = 127,
	}

	public enum BlendFuncMode
	{
		Add,
	}

	public enum BlendFuncFactor
	{
		SrcAlpha,
		OneMinusSrcAlpha,
	}

	public enum DrawMode
	{
		Triangles,
		TriangleStrip,
		TriangleFan,
	}

	[Flags]
	public enum ClearMask
	{
		Color = 1,
		Depth = 2,
		Stencil = 4,
		All = 7,
	}

	public enum StencilFuncMode
	{
		Always,
	}

	public enum StencilOpMode
	{
		Keep,
		Replace,
	}

	public enum TextureFilterMode
	{
		Nearest,
	}

	public enum PixelBufferOption
	{
		Renderable,
	}

	public class Texture2D
	{
		private int miWidth;
		private int miHeight;
		private PixelFormat meFormat;
		internal string mstrName;

		public Texture2D(string fileName, bool mipmap, PixelFormat format)
		{
			// Only the PNG's width and height are read here; the image's pixels are never loaded,
			// whereas PSM loads them into the texture.
			ImageSize pSize = Image.ReadPngSize(fileName);
			miWidth = pSize.Width;
			miHeight = pSize.Height;
			meFormat = format;
			mstrName = Path.GetFileName(fileName);
		}

		public Texture2D(int width, int height, bool mipmap, PixelFormat format)
		{
			miWidth = width;
			miHeight = height;
			meFormat = format;
			mstrName = "(image)";
		}

		public Texture2D(int width, int height, bool mipmap, PixelFormat format, PixelBufferOption option) : this(width, height, mipmap, format)
		{
		}

		public int Width
		{
			get { return miWidth; }
		}

		public int Height
		{
			get { return miHeight; }
		}

		public PixelFormat Format
		{
			get { return meFormat; }
		}

		public void SetFilter(TextureFilterMode mode)
		{
		}

		/// <summary>
		/// The pixels are ignored in this stub, while PSM writes them into the texture.
		/// </summary>
		public void SetPixels(int level, byte[] pixels)
		{
		}

		public void SetPixels(int level, byte[] pixels, PixelFormat format)
		{
		}

		public void Dispose()
		{
		}
	}

	public class DepthBuffer
	{
		public DepthBuffer(int width, int height, PixelFormat format)
		{
		}

		public void Dispose()
		{
		}
	}

	public class FrameBuffer
	{
		private int miWidth;
		private int miHeight;
		private Texture2D mpColorTarget;
		private DepthBuffer mpDepthTarget;

		public FrameBuffer()
		{
		}

		internal FrameBuffer(int width, int height)
		{
			miWidth = width;
			miHeight = height;
		}

		public int Width
		{
			get { return miWidth; }
		}

		public int Height
		{
			get { return miHeight; }
		}

		public float AspectRatio
		{
			get { return (float)miWidth / miHeight; }
		}

		public void SetColorTarget(Texture2D texture, int level)
		{
			mpColorTarget = texture;
			miWidth = (texture != null) ? texture.Width : 0;
			miHeight = (texture != null) ? texture.Height : 0;
		}

		public void SetDepthTarget(DepthBuffer buffer)
		{
			mpDepthTarget = buffer;
		}

		public void Dispose()
		{
		}
	}

	public class ShaderProgram
	{
		private List<string> mpAttributes = new List<string>();

		/// <summary>
		/// The compiled shader image is ignored here, and so is the file name below; PSM builds the
		/// program from it.
		/// </summary>
		public ShaderProgram(byte[] fileImage)
		{
		}

		public ShaderProgram(string fileName)
		{
		}

		// The stand-in runs no shader: an attribute's index is the order in which it is first asked for.
		public int FindAttribute(string name)
		{
			if (mpAttributes.Contains(name) == false)
			{
				mpAttributes.Add(name);
			}
			return mpAttributes.IndexOf(name);
		}

		public void SetAttributeBinding(int index, string name)
		{
		}

		public void SetUniformBinding(int index, string name)
		{
		}

		public void SetUniformValue(int index, ref Matrix4 value)
		{
		}

		public void SetUniformValue(int index, float[] value)
		{
		}

		public void SetUniformValue(int index, Vector2[] value, int to, int from, int count)
		{
		}

		public void Dispose()
		{
		}
	}

	public class VertexBuffer
	{
		private int miVertexCount;
		private int miIndexCount;
		private VertexFormat[] mrgFormats;

		public VertexBuffer(int vertexCount, params VertexFormat[] formats) : this(vertexCount, 0, formats)
		{
		}

		public VertexBuffer(int vertexCount, int indexCount, params VertexFormat[] formats)
		{
			miVertexCount = vertexCount;
			miIndexCount = indexCount;
			mrgFormats = formats;
		}

		public void SetVertices(Array vertices)
		{
		}

		public void SetVertices(int stream, Array vertices)
		{
		}

		public void SetIndices(ushort[] indices)
		{
		}

		public void Dispose()
		{
		}
	}

	public class GraphicsContext
	{
		// The number of the frame being drawn: 0 until the first SwapBuffers.
		internal static int miFrame;

		private static Stopwatch mpClock = Stopwatch.StartNew();

		private FrameBuffer mpScreen = new FrameBuffer(960, 544);
		private FrameBuffer mpFrameBuffer;
		private ImageRect mpViewport = new ImageRect(0, 0, 960, 544);
		private float[] mrgfClearColor = new float[4];
		private float mfClearDepth = 1.0f;
		private EnableMode meEnabled;
		private BlendFuncMode meBlendMode;
		private BlendFuncFactor meBlendSrc;
		private BlendFuncFactor meBlendDst;
		private StencilFuncMode meStencilFunc;
		private int[] mrgiStencilFunc = new int[3];
		private StencilOpMode[] mrgeStencilOp = new StencilOpMode[3];
		private ShaderProgram mpShader;
		private Texture2D[] mrgpTextures = new Texture2D[8];
		private VertexBuffer[] mrgpVertexBuffers = new VertexBuffer[4];
		private int miDrawCount;
		private List<string> mpDrawnNames = new List<string>();

		public GraphicsContext()
		{
			mpFrameBuffer = mpScreen;
		}

		public FrameBuffer Screen
		{
			get { return mpScreen; }
		}

		public void SetFrameBuffer(FrameBuffer buffer)
		{
			mpFrameBuffer = (buffer != null) ? buffer : mpScreen;
		}

		public ImageRect GetViewport()
		{
			return mpViewport;
		}

		public void SetViewport(ImageRect rect)
		{
			mpViewport = rect;
		}

		public void SetViewport(int x, int y, int w, int h)
		{
			mpViewport = new ImageRect(x, y, w, h);
		}

		public void SetClearColor(float r, float g, float b, float a)
		{
			mrgfClearColor = new float[] { r, g, b, a };
		}

		public void SetClearDepth(float depth)
		{
			mfClearDepth = depth;
		}

		/// <summary>
		/// Nothing is cleared in this stub, whereas PSM clears the bound frame buffer to the set
		/// clear color and depth; the overload below also ignores its mask.
		/// </summary>
		public void Clear()
		{
		}

		public void Clear(ClearMask mask)
		{
		}

		public void Enable(EnableMode mode)
		{
			meEnabled |= mode;
		}

		public void Disable(EnableMode mode)
		{
			meEnabled &= ~mode;
		}

		public void SetBlendFunc(BlendFuncMode mode, BlendFuncFactor src, BlendFuncFactor dst)
		{
			meBlendMode = mode;
			meBlendSrc = src;
			meBlendDst = dst;
		}

		public void SetStencilFunc(StencilFuncMode mode, int reference, int compareMask, int writeMask)
		{
			meStencilFunc = mode;
			mrgiStencilFunc = new int[] { reference, compareMask, writeMask };
		}

		public void SetStencilOp(StencilOpMode fail, StencilOpMode depthFail, StencilOpMode pass)
		{
			mrgeStencilOp = new StencilOpMode[] { fail, depthFail, pass };
		}

		public void SetShaderProgram(ShaderProgram program)
		{
			mpShader = program;
		}

		public void SetTexture(int index, Texture2D texture)
		{
			// Only the reference is kept; DrawArrays reads unit 0 for the trace, and an index
			// outside 0 to 7 throws IndexOutOfRangeException.
			mrgpTextures[index] = texture;
		}

		public void SetVertexBuffer(int index, VertexBuffer buffer)
		{
			mrgpVertexBuffers[index] = buffer;
		}

		// Draws nothing: counts the draw call and notes the texture bound at unit 0.
		public void DrawArrays(DrawMode mode, int first, int count)
		{
			miDrawCount++;
			if ((mrgpTextures[0] != null) && (mpDrawnNames.Contains(mrgpTextures[0].mstrName) == false))
			{
				mpDrawnNames.Add(mrgpTextures[0].mstrName);
			}
		}

		// Ends the frame: waits for the next 1/60 s tick (the device's vsync), traces it, counts it.
		// The input script is looked at every frame, so a PSM_INPUT set at start counts from frame 0.
		public void SwapBuffers()
		{
			long lPeriod = Stopwatch.Frequency / 60;
			long lTarget = (mpClock.ElapsedTicks / lPeriod + 1) * lPeriod;
			while (mpClock.ElapsedTicks < lTarget)
			{
				Thread.Sleep(1);
			}

			if (System.Environment.GetEnvironmentVariable("PSM_TRACE") == "1")
			{
				Console.WriteLine("frame " + miFrame + " draws " + miDrawCount + (mpDrawnNames.Count > 0 ? " " + string.Join(" ", mpDrawnNames) : ""));
			}
			lock (InputScript.mpLock)
			{
				InputScript.Load();
				miFrame++;
			}
			miDrawCount = 0;
			mpDrawnNames.Clear();
		}

		public void Dispose()
		{
		}
	}
}

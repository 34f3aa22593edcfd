/*
 * Wraps platform shader programs so each concrete shader can load its program, bind named vertex
 * attributes and uniforms, set render state and push uniform values. A caller runs Create first,
 * which loads the program through LoadShaderFile, binds attributes and then calls SetBindings. Per
 * draw, the caller uses SetAsActiveShader, SetFlags, SetUniformValues and SetTexture. The base
 * class keeps the last program and texture handed to the graphics context in static fields shared
 * by every instance, so repeated identical calls to the context are skipped. Texture lookups by ID
 * or name go through the global texture manager, taking a reference and releasing it around the
 * bind.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace PSM_Pygmy_Lib
{
	public abstract class Pyg_ShaderBase:IDisposable
	{
		public ShaderProgram Shader
		{
			get
			{
				return mpShaderProgram;
			}
		}
		
		protected ShaderProgram mpShaderProgram;
		/// <summary>
		/// Static, so it is shared by all shader instances: the texture last bound to unit 0 by any
		/// SetTexture overload, compared by reference to decide whether to rebind.
		/// </summary>
		protected static Texture2D mpPrevTexture;
		/// <summary>
		/// Static, so it is shared by all shader instances: the program last made current by
		/// SetAsActiveShader, compared by reference.
		/// </summary>
		protected static ShaderProgram mpPrevShader;
		
		public Pyg_ShaderBase()
		{
			mpShaderProgram = null;
		}
		
		/// <summary>
		/// Reads the named manifest resource of this assembly into one buffer sized to the stream
		/// length and builds the program from those bytes. Returns null when no resource has that
		/// name.
		/// </summary>
		private ShaderProgram CreateLibraryShader(string ResourceName)
		{
		    Assembly thisAssembly = Assembly.GetExecutingAssembly();
            ManifestResourceInfo resourceInfo = thisAssembly.GetManifestResourceInfo(ResourceName);

		    if (resourceInfo == null)
		        return null;
			
			Stream readStream = thisAssembly.GetManifestResourceStream(ResourceName);
			byte[] buffer = new byte[readStream.Length];
			readStream.Read(buffer, 0, buffer.Length);
			
			ShaderProgram shdProg = new ShaderProgram(buffer);
			
			return shdProg;
		}
		
		public abstract void Create(string filePath, params string[] rgstrAttributeList);
		
		public abstract void SetBindings();
		
		public abstract void SetFlags();
		
		public abstract void SetUniformValues(Pyg_UniformFormat_Base pUFBase);
		
		/// <summary>
		/// A path containing the library's shader resource prefix is treated as an embedded
		/// resource name. Anything else goes to ShaderProgram as a file path. A prefixed name with
		/// no matching resource leaves mpShaderProgram null.
		/// </summary>
		protected void LoadShaderFile(string filePath)
		{
			if (filePath.Contains("PSM_Pygmy_Lib.shaders") == true)
			{
    			mpShaderProgram = CreateLibraryShader(filePath);
			}
			else
			{
				mpShaderProgram = new ShaderProgram(filePath);
			}
		}
		
		//Check active shader to see if it is the same or not
		public void SetAsActiveShader()
		{
			// The context call is made only when the program differs from the one last set by any
			// instance, including one set by a different shader object.
			if (mpShaderProgram != mpPrevShader)
			{
				Pyg_Graphics.mpInstance.GContext.SetShaderProgram(mpShaderProgram);
				mpPrevShader = mpShaderProgram;
			}
		}
		
		#region IDispose
	    /// <summary>
	    /// Nulling the field makes a second call do nothing. Only the program is disposed; the
	    /// static caches are not reset here.
	    /// </summary>
	    public void Dispose()
	    {
	        if (mpShaderProgram != null)
	        {
	            mpShaderProgram.Dispose();
	            mpShaderProgram = null;
			}
	    }
		#endregion
		
		/// <summary>
		/// GetTexture raises the manager's reference count, and Release at the end lowers it again,
		/// so the count is back to its prior value on return. An unknown ID throws
		/// KeyNotFoundException from the manager's dictionary indexer before anything is bound.
		/// </summary>
		public virtual void SetTexture(int texID)
		{
			Texture2D pTexture = Pyg_Graphics.mpInstance.mpTextureMgr.GetTexture(texID);
			
			if (pTexture != mpPrevTexture)
			{
				Pyg_Graphics.mpInstance.GContext.SetTexture(0,pTexture);
			}
			
			// Assigning outside the branch gives the same result as the Texture2D overload, which
			// assigns only inside it.
			mpPrevTexture = pTexture;
			
			Pyg_Graphics.mpInstance.mpTextureMgr.Release(texID);
		}
		
		/// <summary>
		/// Same steps as the ID overload, keyed by name. An unknown name throws before binding.
		/// </summary>
		public virtual void SetTexture(string texName)
		{
			Texture2D pTexture = Pyg_Graphics.mpInstance.mpTextureMgr.GetTexture(texName);
			
			if (pTexture != mpPrevTexture)
			{
				Pyg_Graphics.mpInstance.GContext.SetTexture(0,pTexture);
			}
			
			mpPrevTexture = pTexture;
			
			Pyg_Graphics.mpInstance.mpTextureMgr.Release(texName);
		}
		
		/// <summary>
		/// Binds an already held texture without going through the manager, so reference counts are
		/// not touched.
		/// </summary>
		public virtual void SetTexture(Texture2D pTex)
		{
			if (pTex != mpPrevTexture)
			{
				Pyg_Graphics.mpInstance.GContext.SetTexture(0,pTex);
				mpPrevTexture = pTex;
			}
		}
	}
	
	// ***************************************** //
	// ***************************************** //
	// Pyg_ShaderBasic --  defines a specific shader in a C# manner
	public class Pyg_ShaderBasic:Pyg_ShaderBase
	{
		public int AttributeIndexPosition
		{
			get
			{
				return miAttrIdxPos;
			}
		}
		
		public int AttributeIndexTex
		{
			get
			{
				return miAttrIdxTex;
			}
		}
		
		public int AttributeIndexColor
		{
				get
			{
				return miAttrIdxColor;
			}
		}
		
		private Pyg_VertexFormat_PTC_424 mpVertexFormat;
		private int miAttrIdxPos;
		private int miAttrIdxTex;
		private int miAttrIdxColor;
		
		public Pyg_ShaderBasic()
		{
			miAttrIdxPos = -1;
			miAttrIdxTex = -1;
			miAttrIdxColor = -1;
		}
		
		/// <summary>
		/// Reads three attribute names in the order position, texture coordinate, color. Fewer than
		/// three throws IndexOutOfRangeException before the program is loaded. A null or empty
		/// name, or a component whose format in the shared PTC_424 layout is None, leaves that
		/// index at -1 and binds nothing.
		/// </summary>
		public override void Create(string filePath, params string[] rgstrAttributeList)
		{
			mpVertexFormat = Pyg_Graphics.Common_VertForm_PTC_424;
			
			string strPos = rgstrAttributeList[0];
			string strTex = rgstrAttributeList[1];
			string strColor = rgstrAttributeList[2];
			
			//Load shader file
			LoadShaderFile(filePath);
			
			if (strPos == null)			{ strPos = ""; }
			if (strTex == null)			{ strTex = ""; }
			if (strColor == null)		{ strColor = ""; }
			
			if ((strPos.Length > 0) && (mpVertexFormat.mePosFormat != VertexFormat.None))
			{
				miAttrIdxPos = mpShaderProgram.FindAttribute(strPos);
            	// The index found for the name is kept and exposed through the AttributeIndex
            	// properties.
            	mpShaderProgram.SetAttributeBinding(miAttrIdxPos, strPos);
			}
			
			if ((strTex.Length > 0) && (mpVertexFormat.meTexFormat != VertexFormat.None))
			{
				miAttrIdxTex = mpShaderProgram.FindAttribute(strTex);
            	mpShaderProgram.SetAttributeBinding(miAttrIdxTex, strTex);
			}
			
			if ((strColor.Length > 0) && (mpVertexFormat.meColorFormat != VertexFormat.None))
			{
				miAttrIdxColor = mpShaderProgram.FindAttribute(strColor);
            	mpShaderProgram.SetAttributeBinding(miAttrIdxColor, strColor);
			}

			//Setup Shader Bindings
			SetBindings();
		}
		
		/// <summary>
		/// Uniform slot 0 is named WorldViewProj. SetUniformValues writes slot 0 by index, so the
		/// two methods must agree on the number.
		/// </summary>
		public override void SetBindings()
		{
			mpShaderProgram.SetUniformBinding(0, "WorldViewProj");
		}
		
		public override void SetUniformValues(Pyg_UniformFormat_Base pUFBase)
		{
			// The cast throws InvalidCastException unless the caller passes a
			// Pyg_UniformFormat_M4.
			Pyg_UniformFormat_M4 pUniformFormat = (Pyg_UniformFormat_M4)pUFBase;
			
			mpShaderProgram.SetUniformValue(0, ref pUniformFormat.mpm4WVP);
		}

		/// <summary>
		/// Standard alpha blending: result = src*srcAlpha + dst*(1-srcAlpha). For example, srcAlpha
		/// 0.25 keeps 75% of what is already drawn. Stencil or depth state left on by another
		/// shader's SetFlags is not turned off here.
		/// </summary>
		public override void SetFlags()
		{
			GraphicsContext g = Pyg_Graphics.mpInstance.GContext;

			g.Enable(EnableMode.Blend);
			
			g.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
		}
		
		/// <summary>
		/// Declared with new, so it hides the base Dispose instead of overriding it. A call through
		/// a Pyg_ShaderBase or IDisposable reference runs only the base version, and mpVertexFormat
		/// stays set.
		/// </summary>
		public new void Dispose()
		{
			base.Dispose();
			
			mpVertexFormat = null;
		}
		
	}
	
	// ***************************************** //
	// ***************************************** //
	// Pyg_ShaderAlphaStencil --  defines a specific shader in a C# manner
	public class Pyg_ShaderAlphaStencil:Pyg_ShaderBase
	{
		public int AttributeIndexPosition
		{
			get
			{
				return miAttrIdxPos;
			}
		}
		
		public int AttributeIndexTex
		{
			get
			{
				return miAttrIdxTex;
			}
		}
		
		public int AttributeIndexColor
		{
				get
			{
				return miAttrIdxColor;
			}
		}
		
		private Pyg_VertexFormat_PTC_424 mpVertexFormat;
		private int miAttrIdxPos;
		private int miAttrIdxTex;
		private int miAttrIdxColor;
		
		public Pyg_ShaderAlphaStencil()
		{
			miAttrIdxPos = -1;
			miAttrIdxTex = -1;
			miAttrIdxColor = -1;
		}
		
		/// <summary>
		/// Same attribute rules as Pyg_ShaderBasic.Create: three names, position, texture, color,
		/// checked against the PTC_424 layout.
		/// </summary>
		public override void Create(string filePath, params string[] rgstrAttributeList)
		{
			mpVertexFormat = Pyg_Graphics.Common_VertForm_PTC_424;
			
			string strPos = rgstrAttributeList[0];
			string strTex = rgstrAttributeList[1];
			string strColor = rgstrAttributeList[2];
			
			//Load shader file
			LoadShaderFile(filePath);
			
			if (strPos == null)			{ strPos = ""; }
			if (strTex == null)			{ strTex = ""; }
			if (strColor == null)		{ strColor = ""; }
			
			if ((strPos.Length > 0) && (mpVertexFormat.mePosFormat != VertexFormat.None))
			{
				miAttrIdxPos = mpShaderProgram.FindAttribute(strPos);
            	mpShaderProgram.SetAttributeBinding(miAttrIdxPos, strPos);
			}
			
			if ((strTex.Length > 0) && (mpVertexFormat.meTexFormat != VertexFormat.None))
			{
				miAttrIdxTex = mpShaderProgram.FindAttribute(strTex);
            	mpShaderProgram.SetAttributeBinding(miAttrIdxTex, strTex);
			}
			
			if ((strColor.Length > 0) && (mpVertexFormat.meColorFormat != VertexFormat.None))
			{
				miAttrIdxColor = mpShaderProgram.FindAttribute(strColor);
            	mpShaderProgram.SetAttributeBinding(miAttrIdxColor, strColor);
			}

			//Setup Shader Bindings
			SetBindings();
		}
		
		public override void SetBindings()
		{
			mpShaderProgram.SetUniformBinding(0, "WorldViewProj");
		}
		
		public override void SetUniformValues(Pyg_UniformFormat_Base pUFBase)
		{
			Pyg_UniformFormat_M4 pUniformFormat = (Pyg_UniformFormat_M4)pUFBase;
			
			mpShaderProgram.SetUniformValue(0, ref pUniformFormat.mpm4WVP);
		}

		/// <summary>
		/// Every fragment passes the stencil test (Always, reference 1, masks 0xFF). The ops are
		/// Keep on stencil fail, Keep on depth fail and Replace on pass, so the stencil buffer gets
		/// 1 wherever the depth test also passes. Blend state is not changed here.
		/// </summary>
		public override void SetFlags()
		{
			GraphicsContext g = Pyg_Graphics.mpInstance.GContext;

			g.Enable(EnableMode.StencilTest);
			
			g.SetStencilFunc(StencilFuncMode.Always, 1, 0xFF, 0xFF);
			g.SetStencilOp(StencilOpMode.Keep, StencilOpMode.Keep, StencilOpMode.Replace);
		}
		
		public new void Dispose()
		{
			base.Dispose();
			
			mpVertexFormat = null;
		}	
	}

	// ***************************************** //
	// ***************************************** //
	// Pyg_ShaderTileSprite --  defines a specific shader in a C# manner
	public class Pyg_ShaderTileSprite:Pyg_ShaderBase
	{
		public int AttributeIndexPosition
		{
			get
			{
				return miAttrIdxPos;
			}
		}
		
		public int AttributeIndexTex
		{
			get
			{
				return miAttrIdxTex;
			}
		}
		
		public int AttributeIndexColor
		{
				get
			{
				return miAttrIdxColor;
			}
		}
		
		/// <summary>
		/// Five-attribute layout, so Create expects five names instead of three.
		/// </summary>
		private Pyg_VertexFormat_PTC_44444 mpVertexFormat;
		private int miAttrIdxPos;
		private int miAttrIdxTex;
		private int miAttrIdxColor;
		/// <summary>
		/// Model and data indices have no public getter, unlike the other three.
		/// </summary>
		private int miAttrIdxModel;
		private int miAttrIdxData;
		
		public Pyg_ShaderTileSprite()
		{
			miAttrIdxPos = -1;
			miAttrIdxTex = -1;
			miAttrIdxColor = -1;
			miAttrIdxModel = -1;
			miAttrIdxData = -1;
		}
		
		/// <summary>
		/// Reads five names: position, texture, color, model position, data. Fewer than five throws
		/// before the program is loaded. The null, empty and None rules match the three-attribute
		/// shaders.
		/// </summary>
		public override void Create(string filePath, params string[] rgstrAttributeList)
		{
			mpVertexFormat = Pyg_Graphics.Common_VertForm_PTC_44444;
			
			string strPos = rgstrAttributeList[0];
			string strTex = rgstrAttributeList[1];
			string strColor = rgstrAttributeList[2];
			string strModel = rgstrAttributeList[3];
			string strData = rgstrAttributeList[4];
			
			//Load shader file
			LoadShaderFile(filePath);
			
			if (strPos == null)			{ strPos = ""; }
			if (strTex == null)			{ strTex = ""; }
			if (strColor == null)		{ strColor = ""; }
			if (strModel == null)		{ strModel = ""; }
			if (strData == null)		{ strData = ""; }
			
			if ((strPos.Length > 0) && (mpVertexFormat.mePosFormat != VertexFormat.None))
			{
				miAttrIdxPos = mpShaderProgram.FindAttribute(strPos);
            	mpShaderProgram.SetAttributeBinding(miAttrIdxPos, strPos);
			}
			
			if ((strTex.Length > 0) && (mpVertexFormat.meTexFormat != VertexFormat.None))
			{
				miAttrIdxTex = mpShaderProgram.FindAttribute(strTex);
            	mpShaderProgram.SetAttributeBinding(miAttrIdxTex, strTex);
			}
			
			if ((strColor.Length > 0) && (mpVertexFormat.meColorFormat != VertexFormat.None))
			{
				miAttrIdxColor = mpShaderProgram.FindAttribute(strColor);
            	mpShaderProgram.SetAttributeBinding(miAttrIdxColor, strColor);
			}
			
			if ((strModel.Length > 0) && (mpVertexFormat.meModelPosFormat != VertexFormat.None))
			{
				miAttrIdxModel = mpShaderProgram.FindAttribute(strModel);
            	mpShaderProgram.SetAttributeBinding(miAttrIdxModel, strModel);
			}
			
			if ((strData.Length > 0) && (mpVertexFormat.meDataFormat != VertexFormat.None))
			{
				miAttrIdxData = mpShaderProgram.FindAttribute(strData);
            	mpShaderProgram.SetAttributeBinding(miAttrIdxData, strData);
			}
			

			//Setup Shader Bindings
			SetBindings();
		}
		
		/// <summary>
		/// Turns blending off and depth testing on. The blend function is still set, but it only
		/// affects drawing once Blend is enabled again.
		/// </summary>
		public override void SetFlags()
		{
			GraphicsContext g = Pyg_Graphics.mpInstance.GContext;

			g.Disable(EnableMode.Blend);
			g.Enable(EnableMode.DepthTest);
			g.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
		}
		
		public new void Dispose()
		{
			base.Dispose();
			
			mpVertexFormat = null;
		}
		
		/// <summary>
		/// Indices 0 to 3 must match the indices SetUniformValues writes.
		/// </summary>
		public override void SetBindings()
		{
			mpShaderProgram.SetUniformBinding(0, "WorldViewProj");
			mpShaderProgram.SetUniformBinding(1, "v2RegionTopLeft");
			mpShaderProgram.SetUniformBinding(2, "fRegionTileWidth");
			mpShaderProgram.SetUniformBinding(3, "fRegionTileHeight");
		}
		
		/// <summary>
		/// The cast throws InvalidCastException unless given a Pyg_UniformFormat_M4F8F4F4.
		/// </summary>
		public override void SetUniformValues(Pyg_UniformFormat_Base pUFBase)
		{
			Pyg_UniformFormat_M4F8F4F4 pUniformFormat = (Pyg_UniformFormat_M4F8F4F4)pUFBase;
			
			mpShaderProgram.SetUniformValue(0, ref pUniformFormat.mpm4WVP);
			// The array overload is used with a count of 4 for the region's top-left uniform. The
			// tile width and height go through the single-value overloads.
			mpShaderProgram.SetUniformValue(1, pUniformFormat.mrgfRegionTopLeft, 0, 0, 4);
			mpShaderProgram.SetUniformValue(2, pUniformFormat.mrgfRegionTileWidth);
			mpShaderProgram.SetUniformValue(3, pUniformFormat.mrgfRegionTileHeight);
		}
	}
}

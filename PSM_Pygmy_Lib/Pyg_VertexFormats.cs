/*
 * Describes three vertex layouts used by the shaders. Each class pairs a struct with one vertex's
 * fields, the VertexFormat and float count of every attribute, and an ArrayList of those formats
 * in attribute order. The shaders' Create methods read the per-attribute format fields and skip
 * binding any attribute set to VertexFormat.None. The digits in each name give the float count per
 * attribute in order, e.g. 424 is position 4, texture 2, color 4.
 */
using System.Collections;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace PSM_Pygmy_Lib
{
	//=======================================================
	//Vertex Format 1 -- VERTEX_FORMAT_POS_TEX_COL_424
	public class Pyg_VertexFormat_PTC_424
	{
	    /// <summary>
	    /// Field order is position, texture coordinate, color, matching mrgAttributeTypes: 10
	    /// floats, 40 bytes per vertex.
	    /// </summary>
	    public struct VertexStruct
		{
			public Vector4 v4Pos;
			public Vector2 v2Tex;
			public Vector4 v4Col;
			
			public VertexStruct(Vector4 a, Vector2 b, Vector4 c)
			{
				v4Pos = a;
				v2Tex = b;
				v4Col = c;
			}
		};
		
		public VertexFormat mePosFormat;
		public VertexFormat meTexFormat;
		public VertexFormat meColorFormat;
		
		/// <summary>
		/// Float counts per attribute, consistent with the formats below: Float4 is 4 floats,
		/// Float2 is 2.
		/// </summary>
		public int muiPosSize;
		public int muiTexSize;
		public int muiColorSize;
		
		/// <summary>
		/// Holds boxed VertexFormat values in attribute order.
		/// </summary>
		public ArrayList mrgAttributeTypes;
		
		public Pyg_VertexFormat_PTC_424()
		{
			muiPosSize = 4;
			muiTexSize = 2;
			muiColorSize = 4;
			
			mePosFormat = VertexFormat.Float4;
			meTexFormat = VertexFormat.Float2;
			meColorFormat = VertexFormat.Float4;
			
			mrgAttributeTypes = new ArrayList();
			mrgAttributeTypes.Add(mePosFormat);
			mrgAttributeTypes.Add(meTexFormat);
			mrgAttributeTypes.Add(meColorFormat);
		}
		
		/// <summary>
		/// Runs only when the object is collected and simply drops the list.
		/// </summary>
		~Pyg_VertexFormat_PTC_424()
		{
			if (mrgAttributeTypes != null)
			{
				mrgAttributeTypes.Clear();
				mrgAttributeTypes = null;
			}
		}
	};
		
	//=======================================================
	//Vertex Format 2 -- VERTEX_FORMAT_POS_TEX_COL_444
	public class Pyg_VertexFormat_PTC_444
	{
	    /// <summary>
	    /// The texture coordinate is a full Vector4 here: 12 floats, 48 bytes per vertex.
	    /// </summary>
	    public struct VertexStruct
		{
			public Vector4 v4Pos;
			public Vector4 v4Tex;
			public Vector4 v4Col;
			
			public VertexStruct(Vector4 a, Vector4 b, Vector4 c)
			{
				v4Pos = a;
				v4Tex = b;
				v4Col = c;
			}
		};
		
		public VertexFormat mePosFormat;
		public VertexFormat meTexFormat;
		public VertexFormat meColorFormat;
		
		public int muiPosSize;
		public int muiTexSize;
		public int muiColorSize;
		
		public ArrayList mrgAttributeTypes;
		
		public Pyg_VertexFormat_PTC_444()
		{
			muiPosSize = 4;
			muiTexSize = 4;
			muiColorSize = 4;
			
			mePosFormat = VertexFormat.Float4;
			meTexFormat = VertexFormat.Float4;
			meColorFormat = VertexFormat.Float4;
			
			mrgAttributeTypes = new ArrayList();
			mrgAttributeTypes.Add(mePosFormat);
			mrgAttributeTypes.Add(meTexFormat);
			mrgAttributeTypes.Add(meColorFormat);
		}
		
		~Pyg_VertexFormat_PTC_444()
		{
			if (mrgAttributeTypes != null)
			{
				mrgAttributeTypes.Clear();
				mrgAttributeTypes = null;
			}
		}
	};
		
	//=======================================================
	//Vertex Format 3 -- VERTEX_FORMAT_POS_TEX_COL_44444
	public class Pyg_VertexFormat_PTC_44444
	{
	    /// <summary>
	    /// Five Vector4 fields in the same order as mrgAttributeTypes: 20 floats, 80 bytes per
	    /// vertex.
	    /// </summary>
	    public struct VertexStruct
		{
			public Vector4 v4Pos;
			public Vector4 v4Tex;
			public Vector4 v4Col;
			public Vector4 v4Model;
			public Vector4 v4Data;
			
			public VertexStruct(Vector4 a, Vector4 b, Vector4 c, Vector4 d, Vector4 e)
			{
				v4Pos = a;
				v4Tex = b;
				v4Col = c;
				v4Model = d;
				v4Data = e;
			}
		};
		
		public VertexFormat mePosFormat;
		public VertexFormat meTexFormat;
		public VertexFormat meColorFormat;
		/// <summary>
		/// Model position and data formats are checked by Pyg_ShaderTileSprite.Create before
		/// binding those attributes.
		/// </summary>
		public VertexFormat meModelPosFormat;
		public VertexFormat meDataFormat;
		
		public int muiPosSize;
		public int muiTexSize;
		public int muiColorSize;
		public int muiModelPosSize;
		public int muiDataSize;
		
		public ArrayList mrgAttributeTypes;
		
		public Pyg_VertexFormat_PTC_44444()
		{
			muiPosSize = 4;
			muiTexSize = 4;
			muiColorSize = 4;
			muiModelPosSize = 4;
			muiDataSize = 4;
			
			mePosFormat = VertexFormat.Float4;
			meTexFormat = VertexFormat.Float4;
			meColorFormat = VertexFormat.Float4;
			meModelPosFormat = VertexFormat.Float4;
			meDataFormat = VertexFormat.Float4;
			
			mrgAttributeTypes = new ArrayList();
			mrgAttributeTypes.Add(mePosFormat);
			mrgAttributeTypes.Add(meTexFormat);
			mrgAttributeTypes.Add(meColorFormat);
			mrgAttributeTypes.Add(meModelPosFormat);
			mrgAttributeTypes.Add(meDataFormat);
		}
		
		~Pyg_VertexFormat_PTC_44444()
		{
			if (mrgAttributeTypes != null)
			{
				mrgAttributeTypes.Clear();
				mrgAttributeTypes = null;
			}
		}
	};
}

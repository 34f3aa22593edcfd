/*
 * Tracks every loaded or generated texture in two dictionaries, one keyed by a sequential integer
 * ID and one by name, both pointing at the same record that holds the texture and a reference
 * count. GetTexture raises the count and Release lowers it. RemoveTexture only queues a record.
 * CleanUp later disposes queued textures whose count is exactly zero and removes them from both
 * dictionaries; records still referenced stay queued and are reported. IDs come from one counter
 * shared by LoadTexture and CreateTextureFromImage and are never reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace PSM_Pygmy_Lib
{
	public class Pyg_TextureManager: IDisposable
	{
		/// <summary>
		/// One record per texture, shared by both dictionaries, so a count change made through an
		/// ID lookup is seen through a name lookup too.
		/// </summary>
		class CTexData
		{
			public Texture2D mpTex		= null;
			public int miRefCount		= 0;
			public int miTexID			= 0;
			public string mstrTexName	= null;
		}
	
		object mpoMutex_MainLists = null;
		object mpoMutex_DestroyLists = null;
		
		Dictionary<string, CTexData> mpDictTextures_Names	= null;
		Dictionary<int, CTexData> mpDictTextures_IDs		= null;
		List<CTexData> mpDestroyList						= null;
		
		int miIDCounter = 0;
		
		public Pyg_TextureManager ()
		{
			mpDictTextures_Names = new Dictionary<string, CTexData>();
			mpDictTextures_IDs = new Dictionary<int, CTexData>();
			
			mpDestroyList = new List<CTexData>();
			
			mpoMutex_MainLists = new System.Object();
			mpoMutex_DestroyLists = new System.Object();
		}
		
		/// <summary>
		/// Rounds each side up with FindNextHighestPowerOfTwo, then counts 4 bytes per pixel for
		/// Rgba and 2 for any other format. For example, a 300x100 Rgba texture counts as 512*128*4
		/// = 262144 bytes.
		/// </summary>
		public long MemUsage
		{
			get
			{
				long lMemUsage = 0;
				
				int iWidth,iHeight;
				foreach (KeyValuePair<int, CTexData> kvp in mpDictTextures_IDs)
				{
					iWidth = FindNextHighestPowerOfTwo(kvp.Value.mpTex.Width);
					iHeight = FindNextHighestPowerOfTwo(kvp.Value.mpTex.Height);
					
					if (kvp.Value.mpTex.Format == PixelFormat.Rgba)
					{
						lMemUsage += (iWidth * iHeight * 4);
					}
					else if (kvp.Value.mpTex.Format == PixelFormat.Rgba4444)
					{
						lMemUsage += (iWidth * iHeight * 2);
					}
					else
					{
						lMemUsage += (iWidth * iHeight * 2);
					}
				}
				
				return lMemUsage;
			}
		}
		
		public int TextureCount
		{
			get
			{
				return mpDictTextures_IDs.Count;
			}
		}
		
		public bool IsTextureLoaded(string texName)
		{
			bool bExists = mpDictTextures_Names.ContainsKey(texName);
			
			if (bExists && mpDictTextures_Names[texName] != null)
			{
				return true;
			}
			else
				return false;
		}
		
		/// <summary>
		/// Inputs below 2 return 2. Otherwise the loop starts at 2^2, so 2 and 3 both give 4, 100
		/// gives 128 and 128 gives 128. Falls through to 0 if no power in the loop qualifies.
		/// </summary>
		public int FindNextHighestPowerOfTwo(int iNum)
		{
			if (iNum < 2)
			{
				return 2;
			}
			
			for (int idx = 2; idx <= 31; idx++)
			{
				if (iNum <= (int)System.Math.Pow(2, idx))
				{
					return (int)System.Math.Pow(2, idx);
				}
			}
			
			return 0;
		}
		
		//Texture Subroutines
		public Texture2D GetTexture(int texID)
		{
			CTexData pTexData = mpDictTextures_IDs[texID];
			
			pTexData.miRefCount++;
			
			return pTexData.mpTex;
		}
		
		public Texture2D GetTexture(string texName)
		{
			CTexData pTexData = mpDictTextures_Names[texName];
			
			pTexData.miRefCount++;
			
			return pTexData.mpTex;
		}
		
		/// <summary>
		/// IDs start at 0, so -1 cannot collide with a real ID.
		/// </summary>
		public int GetTextureID(string texName)
		{
			if (mpDictTextures_Names.ContainsKey(texName) == true)
			{
				return mpDictTextures_Names[texName].miTexID;
			}
			
			return -1;
		}
		
		/// <summary>
		/// The texture stays usable and in both dictionaries until CleanUp finds its count at zero.
		/// A repeat request is logged and not queued twice.
		/// </summary>
		public void RemoveTexture(int texID)
		{
			if (mpDictTextures_IDs.ContainsKey(texID) == false)
			{
				return;
			}
			
			CTexData pTexData = mpDictTextures_IDs[texID];
			
			if (mpDestroyList.Contains(pTexData) == false)
			{
				mpDestroyList.Add(pTexData);
			}
			else
			{
				System.Console.WriteLine("Warning: Double request for texture removal. TexName: " + pTexData.mstrTexName);
			}
		}
		
		public void RemoveTexture(string texName)
		{
			if (mpDictTextures_Names.ContainsKey(texName) == false)
			{
				return;
			}
			
			CTexData pTexData = mpDictTextures_Names[texName];
			
			if (mpDestroyList.Contains(pTexData) == false)
			{
				mpDestroyList.Add(pTexData);
			}
			else
			{
				System.Console.WriteLine("Warning: Double request for texture removal. TexName: " + pTexData.mstrTexName);
			}
		}
		
		/// <summary>
		/// Collects disposable records first and removes them from the queue in a separate loop,
		/// because a List cannot change while foreach walks it.
		/// </summary>
		public void CleanUp()
		{
			List<CTexData> deletionList = new List<CTexData>();
			foreach (CTexData pData in mpDestroyList)
			{
				if (pData.miRefCount == 0)
				{
					deletionList.Add(pData);
				}
				else
				{
					//WARNING!  failed to destroy a texture
					System.Console.WriteLine("WARNING: Failed to destroy texture: Name: " + pData.mstrTexName + " RefCount: " + pData.miRefCount);
				}
			}
			
			foreach (CTexData pData in deletionList)
			{
				mpDestroyList.Remove(pData);
			}
			
			foreach (CTexData pData in deletionList)
			{
				mpDictTextures_IDs.Remove(pData.miTexID);
				mpDictTextures_Names.Remove(pData.mstrTexName);
				
				if (pData.mpTex != null)
				{
					pData.mpTex.Dispose();
					pData.mpTex = null;
				}
				
				// The logged totals are read from Pyg_Graphics.TextureMgr after this record has
				// left the dictionaries.
				if (Pyg_Debug.mbDebug_TextureMemUsage == true)
				{
					System.Console.WriteLine("DISPOSING TEX: " + pData.mstrTexName + " Total Mem Usage: " + string.Format("{0:###,###,###}",Pyg_Graphics.TextureMgr.MemUsage) + " over " + Pyg_Graphics.TextureMgr.TextureCount + " textures.");
				}
			}
			
			deletionList.Clear();
		}
				
		// -----
		// Loads a texture
		// -----		
		public void LoadTexture(string filePath, PixelFormat pFormat = PixelFormat.Rgba)
		{
			CTexData pTexData = new CTexData();
			Texture2D pTexture = new Texture2D(filePath, false, pFormat);
			
			pTexData.mpTex = pTexture;
			pTexData.miTexID = miIDCounter;
            mpDictTextures_IDs.Add(miIDCounter++, pTexData);
			
			string[] splitString = filePath.Split('/');
			
			string texName = splitString[splitString.Length - 1];
            pTexData.mstrTexName = texName;
			mpDictTextures_Names.Add(texName, pTexData);
			
			if (Pyg_Debug.mbDebug_TextureMemUsage == true)
			{
				System.Console.WriteLine("LOADING TEX: " + pTexData.mstrTexName + " Total Mem Usage: " + string.Format("{0:###,###,###}",Pyg_Graphics.TextureMgr.MemUsage) + " over " + Pyg_Graphics.TextureMgr.TextureCount + " textures.");
			}
		}
				
		/// <summary>
		/// The buffer holds width*height*bytes per pixel: 4 for Rgba and 2 for Rgba4444 or any
		/// other format. For example, a 64x32 Rgba image needs 8192 bytes. The name is
		/// GeneratedTexture plus the new ID, the ID is returned through iTexID, and the count
		/// starts at 0.
		/// </summary>
		public void CreateTextureFromImage(Image pImage, PixelFormat pf, out int iTexID)
		{			
			//Setup Data
 			int numChannels = 0;
			byte[] pixels = null;
			Texture2D generatedTexture = null;
			string strTexName = null;
			CTexData pCTexData = null;
			
			switch (pf)
			{
				case PixelFormat.Rgba:
				{
					numChannels = 4;
					break;
				}
				case PixelFormat.Rgba4444:
				{
					numChannels = 2;
					break;
				}
				default:
				{
					numChannels = 2;
				}
				break;
			}
			

			pixels = new byte[pImage.Size.Height * pImage.Size.Width * numChannels];
		    pImage.ReadBuffer(pixels);
			
			// Create the texture with the image data
		    generatedTexture = new Texture2D(pImage.Size.Width, pImage.Size.Height, false, pf);
		    generatedTexture.SetPixels(0, pixels, pf);
			
			strTexName = "GeneratedTexture" + miIDCounter;
			
			//Setup CTexData Object
			pCTexData = new CTexData();
			iTexID = miIDCounter;
			pCTexData.miTexID = miIDCounter;
			pCTexData.mstrTexName = strTexName;
			pCTexData.mpTex = generatedTexture;
			

            mpDictTextures_IDs.Add(miIDCounter++, pCTexData);
			mpDictTextures_Names.Add(strTexName, pCTexData);			
		}
		
		/// <summary>
		/// Unknown IDs are ignored. The count is not clamped, and CleanUp disposes a record only at
		/// exactly zero.
		/// </summary>
		public void Release(int texID)
		{
			if (mpDictTextures_IDs.ContainsKey(texID) == true)
			{
				mpDictTextures_IDs[texID].miRefCount--;
			}
		}
		
		public void Release(string strTexName)
		{
			if (mpDictTextures_Names.ContainsKey(strTexName) == true)
			{
				mpDictTextures_Names[strTexName].miRefCount--;
			}
		}
		
		public void Init()
		{
		}
		
	
		
		/// <summary>
		/// Disposes each texture once by walking only the name dictionary, since both dictionaries
		/// hold the same records. Records waiting in mpDestroyList are left as they are.
		/// </summary>
		public void Dispose()
		{
	        if (mpDictTextures_Names != null)
	        {
	            foreach (KeyValuePair<string, CTexData> kvp in mpDictTextures_Names)
	            {
	                kvp.Value.mpTex.Dispose();
	            }

	            mpDictTextures_Names.Clear();
	            mpDictTextures_Names = null;
	        }

	        if (mpDictTextures_IDs != null)
	        {
	            mpDictTextures_IDs.Clear();
	            mpDictTextures_IDs = null;
	        }
		}
	}
}

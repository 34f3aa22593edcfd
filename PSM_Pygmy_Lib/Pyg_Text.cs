using System;
using System.Threading;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace PSM_Pygmy_Lib
{
	public static class Pyg_Text
	{
		/// <summary>
		/// One cached rendered string. mbDrawToImageComplete is set once the image is drawn.
		/// mbImageToTextureComplete is set in RenderAll after the upload.
		/// </summary>
		private class CStaticText
		{
			public int miFontSize;
			public int miTexID;
			public int miTextureWidth;
			public int miTextureHeight;
			public Image mpImageToCreate;
			public Pyg_QuadBatch_PTC_424 mpBatchRef;
			public bool mbDrawToImageComplete;
			public bool mbImageToTextureComplete;
			public object mpoProcessAndRemoveLock = new object();
			public String mstrText = "";

			public void AddQuad(float posX, float posY, float scale)
			{
				float nearPlane = Pyg_Graphics.mpInstance.NearPlane;
				// A 120-pixel-wide texture at scale 0.5 gives a quad 60 wide.
				float scaledWidth = (float)miTextureWidth * scale;
				float scaledHeight = (float)miTextureHeight * scale;

				//DEFINE VERTS FOR QUAD
				float[] xyzwVerts = new float[]
				{
					//0
					posX, posY, nearPlane, 1.0f,
					//1
					posX + scaledWidth, posY, nearPlane, 1.0f,
					//2
					posX + scaledWidth, posY + scaledHeight, nearPlane, 1.0f,
					//3
					posX, posY + scaledHeight, nearPlane, 1.0f
				};

				//DEFINE VERTS FOR QUAD (USED FOR UV)
				float minU = 0.0f;
				float minV = 0.0f;
				float maxU = 1.0f;
				float maxV = 1.0f;
				float[] stVerts = new float[]
				{
					//0
					minU, minV,
					//1
					maxU, minV,
					//2
					maxU, maxV,
					//3
					minU, maxV
				};

				//DEFINE VERTS FOR QUAD (COLOR)
				float[] rgbaVerts = new float[]
				{
					//0
					1.0f, 1.0f, 1.0f, 1.0f,
					//1
					1.0f, 1.0f, 1.0f, 1.0f,
					//2
					1.0f, 1.0f, 1.0f, 1.0f,
					//3
					1.0f, 1.0f, 1.0f, 1.0f
				};
				// Full 0..1 UVs and white vertex colour, so the whole texture is shown as drawn.
				mpBatchRef.AddQuad(new float[][] { xyzwVerts, stVerts, rgbaVerts });
			}
		}

		/// <summary>
		/// Must stay declared above mpStaticTextList and miMaxStaticTexts: static fields initialise
		/// in textual order, and the array is sized once from this value.
		/// </summary>
		public static int MAX_STATIC_TEXTS = 5;
		public static object mpoDrawTextMutex = new object();
		public static Image mpIconsImg;
		public static Dictionary<int, Pyg_RectF> mpDictIconRectLookup;

		private static CStaticText[] mpStaticTextList = new CStaticText[Pyg_Text.MAX_STATIC_TEXTS];
		private static Dictionary<string, int> mpDictStaticTextLookup = new Dictionary<string, int>();
		private static int miCurStaticTextIndex = 0;
		private static int miMaxStaticTexts = Pyg_Text.MAX_STATIC_TEXTS;
		private static ImageColor mpTextColor = new ImageColor(255, 255, 255, 255);
		private static Thread mpConversionWorkerThread;

		static Pyg_Text()
		{
			mpIconsImg = null;
		}

		public static void Destroy()
		{
			if (mpIconsImg != null)
			{
				mpIconsImg.Dispose();
				mpIconsImg = null;
			}
		}

		/// <summary>
		/// The lookup is keyed by text alone. The same text at another font size reports false and
		/// is added as a new slot.
		/// </summary>
		private static bool Exists(int fontSize, String text)
		{
			if (mpDictStaticTextLookup.ContainsKey(text))
			{
				int id = mpDictStaticTextLookup[text];
				if (mpStaticTextList[id].miFontSize == fontSize)
				{
					return true;
				}
				else return false;
			}
			else
			{
				return false;
			}
		}

		public static void SetFontIcons(String strIconImgPath, Dictionary<int, Pyg_RectF> pDict)
		{
			// An empty path or a null dictionary leaves the current icons in place. A null path
			// throws.
			if (strIconImgPath.Length == 0 || pDict == null) return;

			//If you already created an icon image, destroy it
			if (mpIconsImg != null) mpIconsImg.Dispose();

			//Assume texture is small enough we free memory after decoding
			mpIconsImg = new Image(strIconImgPath);
			mpIconsImg.Decode();

			//Assigning pointer to something that was passed in, so do not free at end of func
			mpDictIconRectLookup = pDict;
		}

		private static void RemoveStaticText(int id)
		{
			//Remove and FREE the Renderable_itemRef from the BatchManager
			Pyg_Graphics.mpInstance.mpBatchMgr.RemoveBatch(mpStaticTextList[id].mpBatchRef);

			//Remove and FREE the Texture from the TextureManager
			Pyg_Graphics.mpInstance.mpTextureMgr.RemoveTexture(mpStaticTextList[id].miTexID);

			//Delete from dictionary(DON'T CALL DISPOSE, it will free the entire work func)
			if (mpDictStaticTextLookup.ContainsKey(mpStaticTextList[id].mstrText) && mpDictStaticTextLookup[mpStaticTextList[id].mstrText] == id)
				mpDictStaticTextLookup.Remove(mpStaticTextList[id].mstrText);

			//Delete from array
			mpStaticTextList[id] = null;
		}

		private static void RemoveStaticText(String text)
		{
			// Throws KeyNotFoundException if the text is not cached.
			RemoveStaticText(mpDictStaticTextLookup[text]);
		}

		public static void CalcImageDimensions(String text, Font pFont, out int reqWidth, out int reqHeight)
		{
			//Split by newlines
			String[] strs = text.Split('\n');
			String[] strsStayTheSame = text.Split('\n'); // Remove [] Stuff
			int[] iconSize = new int[strs.Length];
			int[] iconTopRequiresLine = new int[strs.Length];
			
			for (int i = 0; i < strs.Length; i++)
			{
				iconSize[i] = 0;
				iconTopRequiresLine[i] = 0;
			}

			//If we haven't loaded any icons, we're done.
			if (mpIconsImg != null && mpDictIconRectLookup != null)
			{
				for (int strIndex = 0; strIndex < strs.Length; strIndex++)
				{
					Regex r = new Regex(@"\[([0-9]+)\]");
					if (strs[strIndex].Length == 0) continue; // Handles \n\n's

					// Tags are stripped for measuring even when their index is unknown. Unknown
					// tags then add no width.
					strsStayTheSame[strIndex] = r.Replace(strsStayTheSame[strIndex], @"");
					
					//Find all the bracketed icons
					for (Match m = r.Match(strs[strIndex]); m.Success; m = m.NextMatch())
					{
						//Convert the extracted value to an integer
						int iconIndex = Convert.ToInt32(m.Groups[1].Value.ToString());

						//When we rendering, all icons are the same size, so I'll do that here.
						//If any one of the icons is taller than the font, that will be applied to the whole line

						//If dictionary knows about the icon, calculate space needed
						if (mpDictIconRectLookup.ContainsKey(iconIndex))
						{
							Pyg_RectF r0 = mpDictIconRectLookup[iconIndex];
							iconSize[strIndex] += (int)r0.Width;
							if (r0.Height > pFont.Size)
							{
								int extraHeight = (int)r0.Height - pFont.Size;
								if (extraHeight > iconTopRequiresLine[strIndex]) iconTopRequiresLine[strIndex] = extraHeight;
							}
						}
					}
				}
			}

			//Use the strings that don't have [0] in their text to calculate
			//how much space is required
			int maxString = 0;
			for (int i = 0; i < strsStayTheSame.Length; i++)
			{
				int strLen = pFont.GetTextWidth(strsStayTheSame[i]) + iconSize[i];
				if (strLen > maxString) maxString = strLen;
			}

			reqWidth = maxString;

			int numLines = strs.Length; //Even if a line is just "\n" = (strs.length == 1
			// Font size 20, three lines and one 32-tall icon give 60 + 12 = 72.
			reqHeight = pFont.Size * numLines; //Basic font height cacluation (3 newlines => numLines = 4)

			for (int i = 0; i < strsStayTheSame.Length; i++)
			{
				reqHeight += iconTopRequiresLine[i]; //Add extra line height calculations
			}
		}

		/// <summary>
		/// Alpha is forced to 255. Only texts drawn to an image afterwards use the new colour;
		/// cached ones keep theirs.
		/// </summary>
		public static void SetTextColor(int R, int G, int B)
		{
			mpTextColor.R = R;
			mpTextColor.G = G;
			mpTextColor.B = B;
			mpTextColor.A = 255;
		}

		private static void DrawTextToImage(Image pImg, Font pFont, String text)
		{
			//Split by newlines
			String[] strs = text.Split('\n');

			int startX = 0;
			int startY = 0;

			Regex r = new Regex(@"\[([0-9]+)\]");

			for (int i = 0; i < strs.Length; i++)
			{
				List<int> iconArray = new List<int>();

				//Find all the bracketed icons
				for (Match m = r.Match(strs[i]); m.Success; m = m.NextMatch() )
				{
					//Convert the extracted value to an integer
					int iconIndex = Convert.ToInt32(m.Groups[1].Value.ToString());
					iconArray.Add(iconIndex);
				}

				int tallest = pFont.Size;
				//Find all the non-bracketed text
				String withoutBrackets = r.Replace(strs[i], "\n");

				String[] arrWithoutBrackets = withoutBrackets.Split('\n');

				for (int j = 0; j < arrWithoutBrackets.Length; j++)
				{
					if (arrWithoutBrackets[j].Length > 0)
					{
						pImg.DrawText(arrWithoutBrackets[j], mpTextColor, pFont, new ImagePosition(startX, startY));
						startX += pFont.GetTextWidth(arrWithoutBrackets[j]);
					}

					if (iconArray.Count > 0 && j < iconArray.Count && mpIconsImg != null && mpDictIconRectLookup != null)
					{
						if (mpDictIconRectLookup.ContainsKey(iconArray[j]))
						{
							Pyg_RectF r0 = mpDictIconRectLookup[iconArray[j]];

							ImageRect iconRect = new ImageRect((int)r0.Left, (int)r0.Top, (int)r0.Width, (int)r0.Height);
							Image iconImg = mpIconsImg.Crop(iconRect);

							ImagePosition p0 = new ImagePosition(startX, startY);
							pImg.DrawImage(iconImg, p0);

							iconImg.Dispose();
							startX += (int)r0.Width;

							// Row height is the tallest of the font and the icons drawn on that
							// row.
							if (r0.Height > tallest) tallest = (int)r0.Height;
						}
					}
				}

				startY += tallest; //Inc. Y
				startX = 0; //Reset X
			}
		}

		private static int FindUnusedStaticText()
		{
			int curIdx = miCurStaticTextIndex;
			int startIdx = curIdx;
			int freeSpotFound = curIdx;

			bool open;
			do
			{
				open = true;
				// A slot is busy if any thread's queue still holds quads for its batch.
				for (int i = 0; i < Pyg_BatchManager.miThreadDataCount; i++)
				{
					//If any thread is even using the batch, we mark it as in use
					if (mpStaticTextList[startIdx].mpBatchRef.miCurrentPrimativeCount[i] != 0) open = false;
				}
				freeSpotFound = startIdx++; //Mark for return and increment index

				//Wrap index
				if (startIdx > miMaxStaticTexts - 1) startIdx = 0;

				// Throws once a full cycle back to the starting index finds no free slot.
				if (startIdx == curIdx && open == false)
				{
					throw new BatchException("No free static texts to overwrite!!");
				}

			}
			while (open == false);

			return freeSpotFound;
		}

		private static void ConvertAllTextToImage()
		{
			for (int i = 0; i < miMaxStaticTexts; i++)
			{
				// Only slots whose image has not yet been drawn are handled. Textures are created
				// later, in RenderAll.
				if (mpStaticTextList[i] != null && mpStaticTextList[i].mbDrawToImageComplete == false)
				{
					//Create font sized to what user specified
					Font fnt = new Font(FontAlias.System, mpStaticTextList[i].miFontSize, FontStyle.Regular);

					//Calculate the texture size needed to display all this
					CalcImageDimensions(mpStaticTextList[i].mstrText, fnt, out mpStaticTextList[i].miTextureWidth, out mpStaticTextList[i].miTextureHeight);

					//Create image
					mpStaticTextList[i].mpImageToCreate = new Image(ImageMode.Rgba, new ImageSize(mpStaticTextList[i].miTextureWidth, mpStaticTextList[i].miTextureHeight), new ImageColor(0, 0, 0, 0));

					//Draw text to image(170ms for 14 letters)
					Pyg_Text.DrawTextToImage(mpStaticTextList[i].mpImageToCreate, fnt, mpStaticTextList[i].mstrText);

					mpStaticTextList[i].mbDrawToImageComplete = true;
					fnt.Dispose();
				}
			}
		}

		private static void ConversionWorkerFunc()
		{
			// Never returns; polls every 50 ms.
			while (true)
			{
				ConvertAllTextToImage();
				Thread.Sleep(50);
			}
		}

		private static int AddStaticText(int fontSize, String text)
		{
			//Where we will store it
			int retPos = miCurStaticTextIndex;

			//Create a static text object and initialize it
			CStaticText TextObj = new CStaticText();
			TextObj.miTextureWidth = 0;
			TextObj.miTextureHeight = 0;
			TextObj.miFontSize = fontSize;
			TextObj.mstrText = text;

			//Create a batch and it's ness. data
			Pyg_QuadBatch_PTC_424 bref = new Pyg_QuadBatch_PTC_424();
			const int BATCH_QUAD_SIZE = 4; // Experiment

			//Set the batch constraints
			bref.Init(BATCH_QUAD_SIZE, true);

			TextObj.mpBatchRef = bref;

			//If we are overwriting an old entry, we must remove the old dictionary entry(which holds the string key)
			if (mpStaticTextList[miCurStaticTextIndex] != null)
			{
				if (Pyg_Debug.mbDebug_PygText) Console.WriteLine("Static Text OVERWRITE: " + miCurStaticTextIndex);

				//Find an unused spot
				miCurStaticTextIndex = FindUnusedStaticText();
				retPos = miCurStaticTextIndex;

				//Remove the existing entry(Removes and frees the Texture and Renderable_item)
				RemoveStaticText(miCurStaticTextIndex);

				//Create new entry(And incr.)
				mpStaticTextList[miCurStaticTextIndex] = TextObj;
				++miCurStaticTextIndex;

				//Wrap the circular buffer
				if (miCurStaticTextIndex >= miMaxStaticTexts) miCurStaticTextIndex = 0;
			}
			else
			{
				retPos = miCurStaticTextIndex;

				//Create new entry(And incr.)
				mpStaticTextList[miCurStaticTextIndex] = TextObj;
				++miCurStaticTextIndex;

				//Wrap the circular buffer
				if (miCurStaticTextIndex >= miMaxStaticTexts) miCurStaticTextIndex = 0;
			}

			//Always create a new dictionary entry
			mpDictStaticTextLookup[text] = retPos;
			return retPos;
		}

		public static void RenderAll()
		{
			for (int i = Pyg_Text.miMaxStaticTexts, t = 0; t < i; t++)
			{
				CStaticText curEntry = mpStaticTextList[t];

				if (curEntry != null)
				{
					//If the image has been converted to a texture,
					//make sure we have set up the renderable item with the right texture
					if (curEntry.mbDrawToImageComplete && curEntry.mbImageToTextureComplete == false)
					{
						int retTexID;
						// Texture creation happens here, not during image drawing. The CPU image
						// is disposed right after the upload.
						Pyg_Graphics.mpInstance.mpTextureMgr.CreateTextureFromImage(curEntry.mpImageToCreate, PixelFormat.Rgba, out retTexID);
						curEntry.mbImageToTextureComplete = true;
						curEntry.miTexID = retTexID;

						Texture2D texture = Pyg_Graphics.mpInstance.mpTextureMgr.GetTexture(retTexID);
						curEntry.mpImageToCreate.Dispose();
						curEntry.mpImageToCreate = null;

						//Get the shader we want to render with
						Pyg_ShaderBase shd = Pyg_Graphics.mpInstance.mpShaderMgr.GetShader("PygShaderBasic.cgx");

						//Fill out the renderable item VBO with a batch
						curEntry.mpBatchRef.Create(shd, texture, retTexID);
						Pyg_Graphics.mpInstance.mpBatchMgr.Add(curEntry.mpBatchRef);
				
					}

					// Only drawn when quads were queued for the current draw index.
					if (curEntry.mpBatchRef.miCurrentPrimativeCount[Pyg_BatchManager.miDrawIdx] != 0 &&
						curEntry.mbImageToTextureComplete == true)
					{
						Pyg_UniformFormat_M4 xform = new Pyg_UniformFormat_M4();
						xform.mpm4WVP = Pyg_Graphics.mpInstance.mpm4PV;
						curEntry.mpBatchRef.SetUniformData(xform);
						curEntry.mpBatchRef.RenderQuads();

						if (Pyg_Debug.mbDebug_PygText) Console.WriteLine("RENDER QUAD: " + curEntry.mstrText + " from DI " + Pyg_BatchManager.miDrawIdx);
					}
				}
			}
		}

		/// <summary>
		/// Draws the image now. The texture is still created on the next RenderAll.
		/// </summary>
		public static void PreloadStaticText(int fontSize, String text)
		{
			bool txtExists = Exists(fontSize, text);

			if (txtExists == false)
			{
				AddStaticText(fontSize, text);
				ConvertAllTextToImage();
			}
		}

		/// <summary>
		/// On the first call for a text, no quad is added because the texture does not exist until
		/// RenderAll runs. The text shows from a later call onward.
		/// </summary>
		public static void DrawStaticText(float posX, float posY, int fontSize, String text, float scale)
		{

			int newTextPos = -1;
			bool txtExists = Exists(fontSize, text);
			if (txtExists == false)
			{
				newTextPos = Pyg_Text.AddStaticText(fontSize, text);
				Pyg_Text.ConvertAllTextToImage();
			}
			else
			{
				newTextPos = mpDictStaticTextLookup[text];
			}

			CStaticText curEntry = mpStaticTextList[newTextPos];

			if (curEntry.mbDrawToImageComplete && curEntry.mbImageToTextureComplete == true)
			{
				if (Pyg_Debug.mbDebug_PygText) Console.WriteLine("ADD QUAD : " + curEntry.mstrText + " to QI " + Pyg_BatchManager.miQueueIdx);
				
				//Set the quad for rendering
				curEntry.AddQuad(posX, posY, scale);
			}
		}

		public static void DrawDynamicText(float posX, float posY, String text)
		{

		}
	}
}

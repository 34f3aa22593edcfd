/*
 * Measures per-frame CPU time with a Stopwatch and draws the results as a text overlay. A frame
 * runs Start, then any Split, loop-measure or ShowString calls, then End, then DrawStats. Start is
 * ignored until the previous DrawStats has run, and the other calls do nothing outside a Start–End
 * pair. Split and End store tick markers in miTime. End snapshots them and turns the gaps into
 * percentages and milliseconds. DrawStats builds each line from pre-rendered glyph images on an
 * RGBA canvas, uploads the canvas to a texture and draws it as one quad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace MeasurePerformance
{
    public class CPerformance
    {
        //
        //  Constants

        private const int miSize = 100;
        private const uint miCOLOR = 0xFF000000;
        
        /// <summary>
        /// Size of the overlay canvas and texture in pixels; at 12×14 pixels per glyph it holds 42
        /// characters per line (512/12) and 18 lines (256/14).
        /// </summary>
        const int TEXTBOX_WIDTH = 512;
        const int TEXTBOX_HEIGHT = 256;
        /// <summary>
        /// Used as the font size when glyphs are rendered and as the vertical step between drawn
        /// lines.
        /// </summary>
        const int FONT_HEIGHT = 14;
        const int FONT_WIDTH = 12;

        //
        //  Classes

        public Stopwatch mStopwatch;
        /// <summary>
        /// Tick stamps of this frame's Start and End; their difference is the whole-frame time that
        /// every section is measured against.
        /// </summary>
        private int miTimeStart;
        private int miTimeEnd;
        /// <summary>
        /// Holds the previous frame's Start-to-End ticks until CalculateProcessTime adds the gap
        /// between frames to it.
        /// </summary>
        private int miFrameDifOld;

        /// <summary>
        /// Set at End (start of the gap) and paired with miTimeBetween_End set at Start (end of the
        /// gap), so their difference is the time spent outside Start–End.
        /// </summary>
        private int miTimeBetween_Start;
        private int miTimeBetween_End;

        public float mfFPS;
        /// <summary>
        /// The FPS value DrawStats displays; it describes the previous frame, measured from its
        /// Start to this frame's Start.
        /// </summary>
        private float mfFPSOld;

        /// <summary>
        /// When set, only sections flagged in mbExclusiveDraw are drawn and custom strings are
        /// hidden; Start clears it every frame.
        /// </summary>
        private bool mbExclusiveModeOn;

        /// <summary>
        /// Counts the markers stored this frame and is the index the next marker and name take;
        /// only DrawStats resets it to 0.
        /// </summary>
        private int miNumSections;
        private int miNumCustomStrings;

        /// <summary>
        /// Length of the longest section name this frame, used to pad names so the ':' columns line
        /// up.
        /// </summary>
        private int miLongestString;

        /// <summary>
        /// True only between Start and End; Split, ShowString and StartLoopMeasure are ignored
        /// while it is false.
        /// </summary>
        private bool mbStartCalled;

        public int miTempVal1;      //Temp Var for misc uses (used to store intermediate integer calculations, ok to use it for reading values live to display on the performance ticker at runtime)
        public int miTempVal2;      //^
        public int miTempVal3;      //^
        public float mfTempVal1;    //^
        public float mfTempVal2;    //^

        public string msTempVal1 = "";   //^ Temp Var for STRINGS ONLY!

        //String Lists

        //Time List  
        public int[] miTime = new int[miSize];
        /// <summary>
        /// End replaces this with a clone of miTime, so the calculations read a fixed copy even
        /// after miTime is written again.
        /// </summary>
        public int[] miPreTime = new int[miSize];

        /// <summary>
        /// Per-section share of the frame (0..1) and the same share converted to milliseconds,
        /// filled by CalculateProcessTime.
        /// </summary>
        private float[] mfTimePercent = new float[miSize];
        private float[] mfTimeMS = new float[miSize];
        /// <summary>
        /// Per-section flags read only while exclusive mode is on; the first exclusive request in a
        /// frame clears all of them.
        /// </summary>
        private bool[] mbExclusiveDraw = new bool[miSize];

        //the output from these lists has a 1 frame delay for running calculations on end of frame
        private List<string> mpSectionNamesList;
        private List<string> mpCustomStringsList;

        //Images
        private GraphicsContext mpGraphics;
        /// <summary>
        /// mpImage is the CPU canvas that lines are drawn into; mpTexture is the GPU copy uploaded
        /// from it before each overlay draw.
        /// </summary>
        private Texture2D mpTexture;
        private Image mpImage;

        //Display
        private VertexBuffer mpVerts;
        private ShaderProgram mpPerfShader;

        //Matrix
        private Matrix4 mpProjectionMatrix;
        private Matrix4 mpViewMatrix;
        private Matrix4 mpModelMatrix;
        /// <summary>
        /// Product of projection, view and model; computed once in Init and sent to the shader
        /// once, so changing the model afterwards has no effect on drawing.
        /// </summary>
        private Matrix4 mpWorldMatrix;

        //Options
        public bool mbDrawFPS = true;
        public bool mbDrawCustomStrings = true;
        public bool mbDrawTimerStrings = true;
        public bool mbDrawTimerMS = true;
        /// <summary>
        /// Starts true so the first Start is accepted; Start clears it and DrawStats sets it again,
        /// which blocks a new frame until stats are drawn.
        /// </summary>
        private bool mbDrawFinished = true;

        //New Optimization Classes
        private Dictionary<string, Image> mpMojiImageDict;
        /// <summary>
        /// Sized 2048×256 = 524,288 bytes, equal to 512×256 pixels × 4 RGBA bytes, so one
        /// ReadBuffer of the canvas fills it for one SetPixels upload.
        /// </summary>
        private byte[] mpPersistantBuffer;
        /// <summary>
        /// Current text row on the canvas; ClearImages resets it to 0 and each WriteLineToImage
        /// advances it by one.
        /// </summary>
        private int miMojiLineNumber; 

        //Quick Time Measure
        private int miQuickSplitStart;

        //Loop Measure
        private bool mbInLoopMeasure;
        /// <summary>
        /// Name of the loop sub-split being timed right now; null until the first SplitLoop after
        /// StartLoopMeasure.
        /// </summary>
        private string mstrCurrentLoopSplit;
        /// <summary>
        /// Accumulated ticks per sub-split name, summed over every loop iteration until
        /// EndLoopMeasure turns them into sections.
        /// </summary>
        private Dictionary<string, int> mpDictLoopSplitNames;
        private int miLoopSplitStart;

        //Loop SubMeasure
        private int miLoopMeasureStart_Timestamp;


        /// <summary>
        /// Must run before any other method: it creates the stopwatch and lists, computes the world
        /// matrix and only then calls PreAllocImage, which sends that matrix to the shader.
        /// </summary>
        public void Init(GraphicsContext pGraphicsContext)
        {
            mpGraphics = pGraphicsContext;
            //Start Stopwatch
            mStopwatch = new Stopwatch();
            // Runs for the object's whole life; every marker is ElapsedTicks cast to int.
            mStopwatch.Start();

            mpSectionNamesList = new List<string>();
            mpCustomStringsList = new List<string>();

            miNumSections = 0;
            miNumCustomStrings = 0;

            //Setup Matrix's

            mpProjectionMatrix = Matrix4.Ortho(0.0f, mpGraphics.Screen.Width, 0.0f, mpGraphics.Screen.Height, 0.0f, 32768.0f);
            // The eye sits at the screen's top edge with up toward -y, flipping the vertical axis
            // so the pixel-space quad lines up with the orthographic projection.
            mpViewMatrix = Matrix4.LookAt(new Vector3(0, mpGraphics.Screen.Height, 0.0f), new Vector3(0, mpGraphics.Screen.Height, 1.0f), new Vector3(0, -1.0f, 0.0f));

            mpModelMatrix = CreateModelMatrix();
            mpWorldMatrix = mpProjectionMatrix * mpViewMatrix * mpModelMatrix;

            // Must follow the world-matrix line, because PreAllocImage uploads mpWorldMatrix to
            // the shader.
            PreAllocImage();

            mpDictLoopSplitNames = new Dictionary<string, int>();
        }

        /// <summary>
        /// Allocates everything the overlay needs up front: a transparent 512×256 canvas, its
        /// texture, a quad covering it, the shader, the upload buffer and one glyph image per
        /// supported character.
        /// </summary>
        private void PreAllocImage()
        {
            mpImage = new Image(ImageMode.Rgba, new ImageSize(TEXTBOX_WIDTH, TEXTBOX_HEIGHT), new ImageColor(0, 0, 0, 0));
            
            mpTexture = new Texture2D(TEXTBOX_WIDTH, TEXTBOX_HEIGHT, false, PixelFormat.Rgba);

            float xs = 0.0f;
            float ys = 0.0f;
            float xe = mpTexture.Width;
            float ye = mpTexture.Height;

            //Updated for Re-Write
            //Setup Verts (4 verticies (need to be counter clockwise)
            mpVerts = new VertexBuffer(4, VertexFormat.Float3, VertexFormat.Float2);
            // Quad corners in pixels from (0,0) to (512,256); with UVs running 0..1 the texture
            // maps one texel per pixel.
            mpVerts.SetVertices(0, new float[] {
				xs, ys, 0.0f,
				xe, ys, 0.0f,
				xe, ye, 0.0f,
				xs, ye, 0.0f,
            });
            mpVerts.SetVertices(1, new float[] {
                0, 0,
                1, 0,
                1, 1,
                0, 1,
            });

            // Created before the uniform upload below, which needs the program to exist.
            mpPerfShader = createSimpleTextureShader();

            //Send WVP Uniform Value to Shader
            mpPerfShader.SetUniformValue(0, ref mpWorldMatrix);

            //preallocate buffer
            mpPersistantBuffer = new byte[2048 * 256];   //width x height x compoent

            //pre alloc some images for characters
            mpMojiImageDict = new Dictionary<string,Image>();
            // Only these characters have glyphs; any other character in a line is skipped but
            // still takes up its column.
            string chars = "abcdefghijklmnopqrstuvwxyz" +
                           "ABCDEFGHIJKLMNOPQRSTUVWXYZ" +
                           "0123456789 .,:_!()[]=%#'?*+-";

            Font pFont = new Font(FontAlias.System, FONT_HEIGHT, FontStyle.Regular);
            for (int i = 0; i < chars.Length; ++i)
            {
                // Each glyph is a transparent 12×14 image with the character drawn in opaque black
                // at its top-left corner.
                Image image = new Image(ImageMode.Rgba, new ImageSize(FONT_WIDTH, FONT_HEIGHT), new ImageColor(0, 0, 0, 0));
                

                image.DrawText(chars[i].ToString(), new ImageColor(0, 0, 0, 255), pFont, new ImagePosition(0, 0));
                // Keyed by a one-character string, which is the same key form WriteLineToImage
                // looks up.
                mpMojiImageDict.Add(chars[i].ToString(), image);
            }
            //clean up
            pFont.Dispose();
        }

        //
        //
        //Public Methods

        private void ResetTempVals()
        {
            // Called from Start, so the integer and string temp values begin each frame cleared;
            // the float temps keep their values.
            miTempVal1 = 0;
            miTempVal2 = 0;
            miTempVal3 = 0;
            msTempVal1 = "";
        }

        /// <summary>
        /// Term the Performance Ticker, cleanup vars
        /// </summary>
        public void Term()
        {
            mpGraphics = null;

            if (mpImage != null)
            {
                mpImage.Dispose();
                mpImage = null;
            }
            if (mpTexture != null)
            {
                mpTexture.Dispose();
                mpTexture = null;
            }

            if (mpVerts != null)
            {
                mpVerts.Dispose();
                mpVerts = null;
            }

            if (mpPerfShader != null)
            {
                mpPerfShader.Dispose();
                mpPerfShader = null;
            }

            
            // Each glyph image is disposed before the dictionary is dropped.
            if (mpMojiImageDict != null)
            {
                if (mpMojiImageDict.Count > 0)
                {
                    foreach (KeyValuePair<string, Image> pKeyVal in mpMojiImageDict)
                    {
                        (pKeyVal.Value).Dispose();
                    }
                }
                mpMojiImageDict.Clear();
                mpMojiImageDict = null;
            }
            if (mpPersistantBuffer != null)
            {

                mpPersistantBuffer = null;
            }
            mpGraphics = null;
        }

        //
        //
        //Private Methods
        private void CalculateProcessTime()
        {
            //calculate last frame fps            
            miFrameDifOld = miFrameDifOld + (miTimeBetween_End - miTimeBetween_Start);
            // FPS of the previous frame from its own duration plus the gap before this Start; e.g.
            // 14,000 + 2,000 ticks at a frequency of 1,000,000 gives 0.016 s, so 62.5 FPS.
            float fSecondsElapsedOld = (float)miFrameDifOld / (float)Stopwatch.Frequency;
            mfFPSOld = 1.0f / fSecondsElapsedOld;

            int miFrameDif = miTimeEnd - miTimeStart;
            float fSecondsElapsed = (float)miFrameDif / (float)Stopwatch.Frequency;
            float fMillisecondsElapsed = 1000.0f * fSecondsElapsed;

            for (int i = 0; i < miNumSections; ++i )
            {
                // Section i spans markers i and i+1, so End's final marker at index miNumSections
                // closes the last section; markers 0, 4000 and 16000 give 25% and 75%, or 4 ms and
                // 12 ms of a 16 ms frame.
                mfTimePercent[i] = (float)(miPreTime[i + 1] - miPreTime[i]) / (float)miFrameDif;
                mfTimeMS[i] = mfTimePercent[i] * fMillisecondsElapsed;
            }

            // Saved so the next frame's FPS can add its gap to this frame's duration.
            miFrameDifOld = miFrameDif;
        }

        /// <summary>
        /// Duplicate strings and calls outside Start–End are ignored; an exclusive request flags
        /// the slot at the current section count.
        /// </summary>
        public void ShowString(string pString, bool bExclusiveMode = false)
        {
            if (mpCustomStringsList.Contains(pString) || mbStartCalled == false)
                return;

            ExclusiveModeCheck(bExclusiveMode);

            mpCustomStringsList.Add(pString);
            ++miNumCustomStrings;
        }

        public void Start()
        { 
            //default name
            Start("Start");
        }

        /// <summary>
        /// Ignored while a frame is open or until the last frame's stats are drawn; records marker
        /// 0, clears last frame's names and strings, and stores the first section's name.
        /// </summary>
        public void Start(string strSectionName, bool bExclusiveMode = false)
        {
            if (mbStartCalled == true)
                return;

            if (mbDrawFinished == false)
                return;

             // Exclusive mode lasts one frame; it is cleared here before this call may switch it
             // on again.
             mbExclusiveModeOn = false;
            ExclusiveModeCheck(bExclusiveMode);

            ResetTempVals();

            //Record Fisrt Point immediately
            miTimeBetween_End = miTimeStart = miTime[0] = (int)mStopwatch.ElapsedTicks;
            ++miNumSections;

            //clear custom strings
            mpCustomStringsList.Clear();
            mpSectionNamesList.Clear();

            //Pushback First 
            mpSectionNamesList.Add(strSectionName);
            miLongestString = strSectionName.Length;

            //no draw happening
            mbDrawFinished = false;

            mbStartCalled = true;
        }

        private void ExclusiveModeCheck(bool bExclusiveMode)
        {
            //exclusive mode is here so we can display specified FPS Sections in latter
            if (bExclusiveMode == true)
            {
                if (mbExclusiveModeOn == false)
                {
                    mbExclusiveModeOn = true;
                    for (int i = 0; i < miSize; ++i)
                    {
                        mbExclusiveDraw[i] = false;
                    }
                }

                // miNumSections is the index the next section name will take, so the flag matches
                // the section being added by the caller.
                mbExclusiveDraw[miNumSections] = true;
            }
        }

        public void QuickSplitBegin()
        {
            // Independent of the frame markers; pairs with QuickSplitEnd to time any single
            // stretch of code.
            miQuickSplitStart = (int)mStopwatch.ElapsedTicks;
        }

        public float QuickSplitEnd()
        {
            int miQuickSplitEnd = (int)mStopwatch.ElapsedTicks;
            int miFrameDif = miQuickSplitEnd - miQuickSplitStart;
            // Ticks to milliseconds; e.g. 5,000 ticks at a frequency of 1,000,000 is 0.005 s,
            // returned as 5 ms.
            float fSecondsElapsed = (float)miFrameDif / (float)Stopwatch.Frequency;
            float fMillisecondsElapsed = 1000.0f * fSecondsElapsed;
            return fMillisecondsElapsed;
        }

        private ShaderProgram createSimpleTextureShader()
        {
            ShaderProgram pShader = new ShaderProgram("/Application/shaders/Texture.cgx");
            // Attribute 0 is position and 1 is texture coordinate, matching the two streams of the
            // vertex buffer.
            pShader.SetAttributeBinding(0, "a_Position");
            pShader.SetAttributeBinding(1, "a_TexCoord");
            pShader.SetUniformBinding(0, "WorldViewProj");
            return pShader;
        }

        private void ClearImages()
        {
            // Overwrites the whole canvas with transparent pixels and restarts text at the top
            // row.
            mpImage.DrawRectangle(new ImageColor(0, 0, 0, 0), new ImageRect(0, 0, TEXTBOX_WIDTH, TEXTBOX_HEIGHT));

            miMojiLineNumber = 0;
        }

        /// <summary>
        /// Moves the origin to (-256,-128), applies identity rotation and scale, then moves back
        /// plus the offsets, so the net result is a translation by (offsetX, offsetY); defaults
        /// give the identity.
        /// </summary>
        public Matrix4 CreateModelMatrix(int offsetX = 0, int offsetY = 0)
        {
            int miBoundsWidth = TEXTBOX_HEIGHT;
            int miBoundsHeight = 128;

            Matrix4 pOriginTranslate = Matrix4.Translation(-miBoundsWidth, -miBoundsHeight, 0);
            Matrix4 pScreenTranslate = Matrix4.Translation(miBoundsWidth + offsetX, miBoundsHeight + offsetY, 0);
            Matrix4 pRotation = Matrix4.RotationZ(0);
            Matrix4 pScale = Matrix4.Scale(new Vector3(1.0f, 1.0f, 1.0f));

            return pScreenTranslate * pRotation * pScale * pOriginTranslate;
        }

        /// <summary>
        /// Call after End: writes FPS, section and custom-string lines to the canvas, draws it,
        /// then resets the counts and lets the next Start proceed.
        /// </summary>
        public void DrawStats()
        {
            string str1 = "";
            string str2 = "";
            string str = "";
            string str3 = "";

            ClearImages();

            int i;
            int miSpaceCount;
            int j;

            // Formatted from mfFPSOld, the previous frame's Start-to-Start rate.
            string strFPSString = "FPS:" + String.Format("{0:00.#0}", mfFPSOld);
            if (mbDrawFPS == true)
            {
                WriteLineToImage(mpImage, strFPSString);    
            }

            if (mbDrawTimerStrings == true)
            {
                for (i = 0; i < miNumSections; ++i)
                {
                    // Without exclusive mode every section is drawn; with it, only flagged
                    // sections.
                    if (mbExclusiveModeOn == false || (
                          mbExclusiveModeOn == true &&
                          mbExclusiveDraw[i] == true))
                    {
                        str1 = String.Format("{0:00.#0}", (mfTimePercent[i] * 100.0f));
                        if (mbDrawTimerMS == true)
                        {
                            str2 = String.Format("{0:00.0}", (mfTimeMS[i]));
                            str2 = "(" + str2 + "ms)";
                        }

                        //right space update
                        for (miSpaceCount = miLongestString - mpSectionNamesList[i].Length, j = 0; j < miSpaceCount; ++j)
                        {
                            str3 = str3 + " ";
                        }

                        //tally
                        str = mpSectionNamesList[i] + str3 + ": " + str1 + "%" + str2;
                        str3 = "";

                        WriteLineToImage(mpImage, str);                        
                    }
                }
            }

            if (mbDrawCustomStrings == true)
            {
                for (i = 0; i < miNumCustomStrings; ++i)
                {
                    // Custom strings are hidden whenever exclusive mode is on.
                    if (mbExclusiveModeOn == false)
                    {
                        WriteLineToImage(mpImage, mpCustomStringsList[i]);                        
                    } 
                }
            }
            DrawTextBox();

            // The counts are cleared here and not at End, so a Split after End but before
            // DrawStats still adds to this frame's data.
            miNumSections = 0;
            miNumCustomStrings = 0;

            // Unblocks Start for the next frame.
            mbDrawFinished = true;
        }

        private void DrawTextBox()
        {
            // Skips drawing only when all four display flags are off; mbDrawTimerMS alone still
            // draws the canvas.
            if (mbDrawFPS == false && mbDrawCustomStrings == false && mbDrawTimerStrings == false && mbDrawTimerMS == false)
                return;

            //
            //Set Context Up for Perf Ticker
            mpGraphics.SetShaderProgram(mpPerfShader);
            mpGraphics.SetVertexBuffer(0, mpVerts);
            mpGraphics.Disable(EnableMode.All);   //clear all flags
            mpGraphics.Disable(EnableMode.None); //clear flags (don't need any right now...)
            mpGraphics.Disable(EnableMode.DepthTest);
            mpGraphics.Disable(EnableMode.CullFace);
            mpGraphics.Disable(EnableMode.Dither);
            mpGraphics.Disable(EnableMode.PolygonOffsetFill);
            mpGraphics.Disable(EnableMode.ScissorTest);
            mpGraphics.Disable(EnableMode.StencilTest);
            mpGraphics.Enable(EnableMode.Blend);
            // Standard alpha blending, so the transparent parts of the canvas leave the scene
            // visible.
            mpGraphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);

            //Read the Surface Pixels and set them to the 2D texture
            mpImage.ReadBuffer(mpPersistantBuffer);
            // Copies the CPU canvas through the persistent buffer into the texture every time the
            // overlay is drawn.
            mpTexture.SetPixels(0, mpPersistantBuffer);

            //Set the Texture and Draw 
            mpGraphics.SetTexture(0, mpTexture);
            // A four-vertex triangle fan draws the quad as two triangles.
            mpGraphics.DrawArrays(DrawMode.TriangleFan, 0, 4);
        }

        /// <summary>
        /// Unpacks a 0xAARRGGBB value into the image colour; e.g. 0xFF000000 becomes red 0, green
        /// 0, blue 0, alpha 255.
        /// </summary>
        private void UpdateImageWithText(string text, uint argb, Sce.PlayStation.Core.Imaging.Font font, int positionX, int positionY)
        {   
                mpImage.DrawText(text,
                                new ImageColor((int)(argb >> 16) & 0xFF, (int)(argb >> 8) & 0xFF, (int)(argb >> 0) & 0xFF, (int)(argb >> 24) & 0xFF),
                                font,
                                new ImagePosition(positionX, positionY));          
        }

        /// <summary>
        /// Stamps one glyph per character at a fixed 12-pixel step on the current row, then moves
        /// to the next row.
        /// </summary>
        private void WriteLineToImage(Image pImage, string str)
        {
            ImagePosition pos = new ImagePosition(0, 0);
            for (int mojiIndex = 0; mojiIndex < str.Length; ++mojiIndex )
            {
                pos.X = mojiIndex * FONT_WIDTH;
                pos.Y = miMojiLineNumber * FONT_HEIGHT;
                Image pMoji;
                if (mpMojiImageDict.TryGetValue(str[mojiIndex].ToString(), out pMoji))
                    pImage.DrawImage(pMoji, pos);
            }
            ++miMojiLineNumber;
        }

        /// <summary>
        /// Default names count from one past the current total; with 2 sections stored the next is
        /// "Section#3".
        /// </summary>
        public void Split()
        {
            //generate standard Time Split name
            Split("Section#" + (miNumSections + 1), false);
        }

        /// <summary>
        /// Stores a marker at the current count and adds its name; duplicate names and calls
        /// outside Start–End are ignored.
        /// </summary>
        public void Split(string pSectionName, bool bExclusiveMode = false)
        {
            if (mpSectionNamesList.Contains(pSectionName) || mbStartCalled == false)
                return;

            ExclusiveModeCheck(bExclusiveMode);

            miTime[miNumSections] = (int)mStopwatch.ElapsedTicks;            

            //compare time
            if (pSectionName.Length > miLongestString)
                miLongestString = pSectionName.Length;

            mpSectionNamesList.Add(pSectionName);            
            ++miNumSections;
        }

        //called just before render
        public void End()
        {
            //retun if not allowed to Capture/////
            if (mbStartCalled == false)
                return;

            miTimeEnd = (int)mStopwatch.ElapsedTicks;
            miTime[miNumSections] = miTimeEnd;  //work around so that we can add +1 to the total time for was miTimeEnd
            
            //
            miPreTime = (int[])miTime.Clone();
            // The clone is taken before the calculation so the snapshot in miPreTime is what
            // CalculateProcessTime reads.
            CalculateProcessTime();

            // Marks the start of the gap the next frame's FPS includes.
            miTimeBetween_Start = miTimeEnd;           
         
            mbStartCalled = false;
        }

        /// <summary>
        /// Adds a "LOOP" name with its marker, then a second marker at the loop start whose name
        /// EndLoopMeasure fills in later; ignored outside Start–End or while a loop is already
        /// open.
        /// </summary>
        public void StartLoopMeasure()
        {
            if (mbStartCalled == false)
                return;

            if (mbInLoopMeasure == true)
                return;

            miTime[miNumSections] = (int)mStopwatch.ElapsedTicks;
            ++miNumSections;
            mpSectionNamesList.Add("LOOP");

            //save loop start time.
            miTime[miNumSections] = (int)mStopwatch.ElapsedTicks;
            ++miNumSections;

            mbInLoopMeasure = true;
            miLoopMeasureStart_Timestamp = (int)mStopwatch.ElapsedTicks;
        }

        public void SplitLoop(string strSectionName)
        {
            if (mbInLoopMeasure == false)
                return;

            // First name: start timing it. New name while one runs: add the elapsed time to the
            // running one, then start the new one. Known name: add the elapsed time to the running
            // one and restart the clock. A, B, A, B thus sums all A stretches and all B stretches.
            if (!mpDictLoopSplitNames.ContainsKey(strSectionName) && mstrCurrentLoopSplit == null) 
            {
                mpDictLoopSplitNames.Add(strSectionName, 0);
                miLoopSplitStart = (int)mStopwatch.ElapsedTicks;
            }
            else if (!mpDictLoopSplitNames.ContainsKey(strSectionName) && mstrCurrentLoopSplit != null)
            {
                int miSplitEnd = (int)mStopwatch.ElapsedTicks;
                int miElapsedTime = miSplitEnd - miLoopSplitStart;
                mpDictLoopSplitNames[mstrCurrentLoopSplit] += miElapsedTime;
                mpDictLoopSplitNames.Add(strSectionName, 0);
                miLoopSplitStart = (int)mStopwatch.ElapsedTicks;
            }
            else
            {
                int miSplitEnd = (int)mStopwatch.ElapsedTicks;
                int miElapsedTime = miSplitEnd - miLoopSplitStart;
                mpDictLoopSplitNames[mstrCurrentLoopSplit] += miElapsedTime;

                miLoopSplitStart = (int)mStopwatch.ElapsedTicks;
            }

            mstrCurrentLoopSplit = strSectionName;
        }

        /// <summary>
        /// Closes the running sub-split and lays the accumulated totals out as consecutive markers
        /// starting from the loop-start tick.
        /// </summary>
        public void EndLoopMeasure()
        {
            if (mbInLoopMeasure == false)
                return;

            //Hacky Fix
            if (mstrCurrentLoopSplit != null)
            {
                int miSplitEnd = (int)mStopwatch.ElapsedTicks;
                int miElapsedTime = miSplitEnd - miLoopSplitStart;
                mpDictLoopSplitNames[mstrCurrentLoopSplit] += miElapsedTime;
            }

            mbInLoopMeasure = false;

            int liLoopTimeStamp = miLoopMeasureStart_Timestamp ;

            // Each total is added onto a running stamp, so markers fall as if the sub-splits had
            // run back to back, in the dictionary's enumeration order.
            foreach(KeyValuePair<string,int> pMeasure in mpDictLoopSplitNames)
            {
                liLoopTimeStamp += pMeasure.Value;

                mpSectionNamesList.Add(pMeasure.Key);
                miTime[miNumSections] = liLoopTimeStamp;
                miNumSections++;
            }

            //reset loop split state
            miLoopSplitStart = 0;
            // Clearing the dictionary, the current name and the start stamps lets the next
            // StartLoopMeasure begin fresh.
            mpDictLoopSplitNames.Clear();
            mstrCurrentLoopSplit = null;
            miLoopMeasureStart_Timestamp = 0;
            
            //save loop end time.
            mpSectionNamesList.Add("AFTER LOOP");  
            // The "AFTER LOOP" marker is stored at the current count without advancing it, so the
            // next Split or End writes that same slot.
            miTime[miNumSections] = (int)mStopwatch.ElapsedTicks;  
        }
    }
}

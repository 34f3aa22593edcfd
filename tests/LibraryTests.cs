/*
 * Tests the library's touch input and orthographic camera without the game. Each touch test writes
 * an input script to a temporary file, points PSM_INPUT at it and steps frames through RunScript.
 * The delegates that MakeListener attaches append lines to a shared log, which the asserts compare
 * with the expected gestures. Listeners stay registered with the static Pyg_TouchInput, so each
 * test deregisters its own before asserting. The camera test checks clamping to bounds and to a
 * minimum size, then maps a screen pixel to the world and back through the projection and a LookAt
 * view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PSM_Pygmy_Lib;
using Sce.PlayStation.Core;
using Xunit;

namespace Dorrevex.Tests
{
	// The touch state (PSM_INPUT, the frame counter, Pyg_TouchInput) is global: these tests run one at a time.
	[Collection("PSM touch")]
	public class LibraryTests
	{
		/// <summary>
		/// Runs once, before the first test. RunScript and the camera test read
		/// Pyg_Graphics.mpInstance, and the null check keeps a second instance from being made when
		/// one already exists.
		/// </summary>
		static LibraryTests()
		{
			if (Pyg_Graphics.mpInstance == null)
			{
				new Pyg_Graphics().Init();	// also loads the four embedded shader placeholders
			}
		}

		// Feeds an input script through the stand-in: one SwapBuffers, ProcessTouch and ProcessGestures a frame.
		private static void RunScript(string strScript, int iFrames)
		{
			// The Guid in the name gives each call its own file, which is deleted again after the
			// run.
			string strPath = Path.Combine(Path.GetTempPath(), "lib_touch_" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(strPath, strScript);
			Environment.SetEnvironmentVariable("PSM_INPUT", strPath);
			Pyg_TouchInput.ProcessTouch();	// loads the script: this is its frame 0
			// Script lines at frames past iFrames never run. The first test's pinch lifts at frame
			// 85, so it runs 90 frames.
			for (int i = 0; i < iFrames; i++)
			{
				Pyg_Graphics.mpInstance.GContext.SwapBuffers();
				Pyg_TouchInput.ProcessTouch();
				Pyg_TouchInput.ProcessGestures();
			}
			Environment.SetEnvironmentVariable("PSM_INPUT", null);
			File.Delete(strPath);
		}

		/// <summary>
		/// Rounds each coordinate to a whole number, so (99.6, 100.2) logs as "100,100".
		/// </summary>
		private static string P(Vector2 v)
		{
			return string.Format("{0:0},{1:0}", v.X, v.Y);
		}

		/// <summary>
		/// Every delegate kind is attached, but only the detectors passed in are enabled, so the
		/// log shows what each detector lets through. TapUp logs only its first point, and LongPEnd
		/// and DragEnd ignore their second argument. The listener is left registered, so the caller
		/// must deregister it.
		/// </summary>
		private static Pyg_GestureListener MakeListener(string strName, Pyg_RectF pRect, List<string> pLog, params DetectorType[] rgeDetectors)
		{
			Pyg_GestureListener pListener = new Pyg_GestureListener();
			pListener.Init(pRect);
			pListener.RegisterDelegate(new GestureEvent_TouchDown(v => pLog.Add(strName + " TouchDown " + P(v))));
			pListener.RegisterDelegate(new GestureEvent_TapUp((a, b) => pLog.Add(strName + " TapUp " + P(a))));
			pListener.RegisterDelegate(new GestureEvent_LongPStart(v => pLog.Add(strName + " LongPStart " + P(v))));
			pListener.RegisterDelegate(new GestureEvent_LongPEnd((v, d) => pLog.Add(strName + " LongPEnd " + P(v))));
			pListener.RegisterDelegate(new GestureEvent_DragStart(v => pLog.Add(strName + " DragStart " + P(v))));
			pListener.RegisterDelegate(new GestureEvent_DragMove(d => pLog.Add(strName + " DragMove " + P(d))));
			pListener.RegisterDelegate(new GestureEvent_DragEnd((v, d) => pLog.Add(strName + " DragEnd " + P(v))));
			pListener.RegisterDelegate(new GestureEvent_PinchStart((a, b) => pLog.Add(strName + " PinchStart " + P(a) + " " + P(b))));
			pListener.RegisterDelegate(new GestureEvent_PinchMove((a, b) => pLog.Add(strName + " PinchMove " + P(a) + " " + P(b))));
			foreach (DetectorType eType in rgeDetectors)
			{
				pListener.EnableDetector(eType);
			}
			Pyg_TouchInput.RegisterGestureListener(pListener);
			return pListener;
		}

		[Fact]
		public void TapLongPressDragAndPinchReachTheListenerUnderTheFinger()
		{
			List<string> pLog = new List<string>();
			// The arena listener as the mission sets it up, and a stage-selector-like one on the right.
			Pyg_GestureListener pA = MakeListener("A", new Pyg_RectF(0, 0, 400, 544), pLog, DetectorType.LONGPRESS, DetectorType.PINCH, DetectorType.DRAG, DetectorType.TAP);
			Pyg_GestureListener pB = MakeListener("B", new Pyg_RectF(560, 0, 960, 544), pLog, DetectorType.PYG_GESTURE_DRAGMOVE, DetectorType.PYG_GESTURE_TAPUP);

			RunScript(
				"1 down 100 100\n3 up 100 100\n" +									// tap
				"5 down 200 200\n65 up 200 200\n" +									// held 1 s: long press
				"70 down 700 100\n72 move 720 100\n74 move 760 100\n76 up 760 100\n" +	// drag on B
				"80 down 100 300\n81 down 200 300\n83 move 250 300\n85 up 100 300\n85 up 250 300\n", 90);	// pinch
			// a pinch whose fingers lift one after the other, then a tap by a finger with a reused ID, as on the device
			RunScript("1 down 100 300\n2 down 200 300\n4 up 200 300\n6 up 100 300\n", 8);
			RunScript("1 down 300 400\n3 up 300 400\n", 5);
			Pyg_TouchInput.DeregisterGestureListener(pA);
			Pyg_TouchInput.DeregisterGestureListener(pB);

			Assert.Contains("A TapUp 100,100", pLog);
			Assert.Contains("A TapUp 300,400", pLog);
			// The long press must not also count as a tap.
			Assert.DoesNotContain("A TapUp 200,200", pLog);
			Assert.Contains("A LongPStart 200,200", pLog);
			Assert.Contains("A LongPEnd 200,200", pLog);
			Assert.Contains("B DragStart 700,100", pLog);
			// The finger moved from 720 to 760, yet the expected delta is -40,0, opposite to the
			// finger's motion.
			Assert.Contains("B DragMove -40,0", pLog);
			Assert.Contains("B DragEnd 760,100", pLog);
			Assert.Contains("A PinchStart 100,300 200,300", pLog);
			Assert.Contains("A PinchMove 100,300 250,300", pLog);
			Assert.All(pLog.FindAll(s => s.StartsWith("B")), s => Assert.Matches("^B (TouchDown 700,100|Drag)", s));
			// The drag lies outside A's rect (x 0 to 400), so none of it may reach A.
			Assert.DoesNotContain(pLog, s => s.StartsWith("A") && (s.Contains("700,100") || s.Contains("760,100")));
		}

		[Fact]
		public void TouchGoesToTheTopMostListenerFollowsItUntilUpOrToTheEmptyTouchDelegate()
		{
			List<string> pLog = new List<string>();
			// The button's rect lies inside the screen's. The expected log gives the touch at
			// 50,50 to the button, which is registered second, and nothing of it to the screen.
			Pyg_GestureListener pScreen = MakeListener("Screen", new Pyg_RectF(0, 0, 959, 543), pLog, DetectorType.DOWN);
			Pyg_GestureListener pButton = MakeListener("Button", new Pyg_RectF(0, 0, 100, 100), pLog, DetectorType.TouchDown, DetectorType.Tap);
			RunScript("1 down 50 50\n3 up 50 50\n5 down 500 300\n7 up 500 300\n", 10);
			Assert.Equal(new List<string> { "Button TouchDown 50,50", "Button TapUp 50,50", "Screen TouchDown 500,300", "Screen TapUp 500,300" }, pLog);

			// Like CHUD: the full-screen listener leaves on its touch-down and comes back for the next tap.
			pLog.Clear();
			Pyg_TouchInput.DeregisterGestureListener(pButton);
			Pyg_TouchInput.DeregisterGestureListener(pScreen);
			// The expected log has no "Screen TouchDown 500,300" line, so this delegate must take
			// the place of the one MakeListener attached. The listener deregisters itself on
			// touch-down, yet its TapUp is still expected.
			pScreen.RegisterDelegate(new GestureEvent_TouchDown(v => { pLog.Add("Screen TouchDown"); Pyg_TouchInput.DeregisterGestureListener(pScreen); }));
			for (int i = 0; i < 2; i++)
			{
				Pyg_TouchInput.RegisterGestureListener(pScreen);
				RunScript("1 down 500 300\n3 up 500 300\n", 5);
			}
			Assert.Equal(new List<string> { "Screen TouchDown", "Screen TapUp 500,300", "Screen TouchDown", "Screen TapUp 500,300" }, pLog);

			// No listener left: the touch goes to the empty-touch delegates, while they are enabled.
			pLog.Clear();
			// The expected entry is 520,310, where the finger lifted, not where it went down.
			Pyg_TouchInput.RegisterEmptyTouchUpDelegate(v => pLog.Add("Empty " + P(v)));
			Pyg_TouchInput.EnableEmptyTouchHandling();
			RunScript("1 down 500 300\n3 up 520 310\n", 5);
			Pyg_TouchInput.DisableEmptyTouchHandling();
			RunScript("1 down 500 300\n3 up 500 300\n", 5);
			Pyg_TouchInput.DeregisterAllEmptyTouchDelegates();
			Assert.Equal(new List<string> { "Empty 520,310" }, pLog);
		}

		[Fact]
		public void CameraPansAndZoomsWithinBoundsAndMapsScreenToWorldAsTheMission()
		{
			float fAspect = Pyg_Graphics.mpInstance.GContext.Screen.AspectRatio;
			Pyg_OrthoCamera pCamera = new Pyg_OrthoCamera();
			// CMissionScene.Initialize: the same rect object is changed into the bounds after SetViewRect.
			Pyg_RectF rect = new Pyg_RectF();
			rect.Left = 0;
			rect.Top = 0;
			rect.Width = 800.0f;
			// The height comes from the screen's aspect ratio, so the view has the screen's shape.
			rect.Height = 800.0f / fAspect;
			pCamera.SetViewRect(rect);
			// Changing rect after SetViewRect must leave the view as it was set: the asserts below
			// still expect a height of 800 / aspect.
			rect.Width = 800.0f;
			rect.Height = 600.0f;
			pCamera.SetViewBoundsWindow(rect);
			pCamera.SetMinWidthHeight(300.0f, 300.0f / fAspect);
			Pyg_RectF r;

			// The view is already as wide as the 800-wide bounds, so its left stays at 0. Its y
			// moves until the bottom edge reaches 600, which gives a top of 600 - 800 / aspect.
			pCamera.Translate(new Vector2(1000.0f, 1000.0f));
			pCamera.GetViewRect(out r);
			Assert.Equal(0.0f, r.Left, 3);
			Assert.Equal(600.0f - 800.0f / fAspect, r.Top, 3);
			Assert.Equal(800.0f / fAspect, r.Height, 3);

			pCamera.ZoomTo(new Vector2(400.0f, 400.0f), -0.5f);	// fingers spread: zoom in about the pinch point
			pCamera.GetViewRect(out r);
			Assert.Equal(400.0f, r.Width, 3);
			Assert.Equal(400.0f / fAspect, r.Height, 3);
			// Zooming about x 400 keeps that point fixed in the view: 0..800 halves to 200..600.
			Assert.Equal(200.0f, r.Left, 3);

			// The minimum width of 300 from SetMinWidthHeight stops this zoom-in.
			pCamera.ZoomTo(new Vector2(400.0f, 400.0f), -0.9f);
			pCamera.GetViewRect(out r);
			Assert.Equal(300.0f, r.Width, 3);
			Assert.Equal(300.0f / fAspect, r.Height, 3);

			// Zooming out past the bounds caps the width at 800, with the left at 0 and the top
			// kept inside 0..600.
			pCamera.ZoomTo(new Vector2(700.0f, 100.0f), 5.0f);
			pCamera.GetViewRect(out r);
			Assert.Equal(0.0f, r.Left, 3);
			Assert.Equal(800.0f, r.Width, 3);
			Assert.InRange(r.Top, 0.0f, 600.0f - r.Height);

			// A screen pixel lands where the mission's handlers put it: px / Screen.Width * view.Width + view.Left.
			pCamera.ZoomTo(new Vector2(400.0f, 300.0f), -0.5f);
			pCamera.Translate(new Vector2(-30.0f, 20.0f));
			pCamera.GetViewRect(out r);
			float fScreenW = Pyg_Graphics.mpInstance.GContext.Screen.Width;
			float fScreenH = Pyg_Graphics.mpInstance.GContext.Screen.Height;
			// Through the stub's LookAt, this eye, target and -Y up turn a world y into
			// Screen.Height - y, so rows count downward as on the screen.
			Vector3 eye = new Vector3(0.0f, fScreenH, 0.0f);
			Matrix4 m4View = Matrix4.LookAt(eye, new Vector3(0.0f, fScreenH, 1.0f), new Vector3(0.0f, -1.0f, 0.0f));
			Matrix4 m4Proj = new Matrix4();
			pCamera.CalcOrthoPerspective(ref m4Proj);
			Matrix4 m = m4Proj * m4View;
			float fPx = 240.0f, fPy = 136.0f;
			float fWorldX = fPx / fScreenW * r.Width + r.Left;
			float fWorldY = fPy / fScreenH * r.Height + r.Top;
			float fNdcX = m.M11 * fWorldX + m.M21 * fWorldY + m.M31 * 0.5f + m.M41;
			float fNdcY = m.M12 * fWorldX + m.M22 * fWorldY + m.M32 * 0.5f + m.M42;
			// Pixel (0, 0), the top-left corner, must land at NDC (-1, 1).
			Assert.Equal(fPx / fScreenW * 2.0f - 1.0f, fNdcX, 4);
			Assert.Equal(1.0f - fPy / fScreenH * 2.0f, fNdcY, 4);
		}
	}
}

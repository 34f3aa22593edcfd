/*
 * Describes frame-by-frame sprite animations as lists of sheet cells with per-frame wait times,
 * and tracks playback of one animation at a time. Pyg_SpriteAnimation stores the frames and
 * answers per-frame queries. Pyg_SpriteAnimation_State carries the current frame index and the
 * time spent on it, and its Update asks the animation whether that time covers the frame and which
 * frame follows. ChangeAnimation must assign an animation before Update runs.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;

namespace PSM_Pygmy_Lib
{
public class Pyg_SpriteAnimation_Frame
{
	public int miRegionNum;
	public int miColNum;
	public int miRowNum;
	public float mfWaitTime;
	public bool mbFlipped;
	
	public Pyg_SpriteAnimation_Frame ()
	{
	}
}

public class Pyg_SpriteAnimation
{
	List< Pyg_SpriteAnimation_Frame > mpListFrames;
	int miCommonRegion;
	float mfCommonWaitTime;
	public bool mbLoopAnim;
	public float mfTotalAnimationTime;
	
  /// <summary>
  /// Settable only once through SetSpriteIndex; -1 marks it as unset.
  /// </summary>
  public int miSpriteIndex = -1;

	public Pyg_SpriteAnimation ()
	{
		mpListFrames = new List< Pyg_SpriteAnimation_Frame > ();
	}
	
	
/// <summary>
/// After Term the frame list is null, so adding or querying frames throws.
/// </summary>
public void Term()
{
	if(mpListFrames != null)
	{
		mpListFrames.Clear();
		mpListFrames = null;
	}
}

public void SetSpriteIndex(int iSpriteIndex)
{
	if(miSpriteIndex == -1)
	{
		miSpriteIndex = iSpriteIndex;
	}
}

/// <summary>
/// Values used by AddFrameQuick; without this call, quick frames get region 0 and zero wait time.
/// </summary>
public void SetCommonValues(int iRegionNum, float iWaitTime)
{
	miCommonRegion = iRegionNum;
	mfCommonWaitTime = iWaitTime;
}

public void AddFrame(int iRegion, int iCol, int iRow, float fWaitTime)
{
	Pyg_SpriteAnimation_Frame s = new Pyg_SpriteAnimation_Frame();
	s.miRegionNum = iRegion;
	s.miColNum = iCol;
	s.miRowNum = iRow;
	s.mfWaitTime = fWaitTime;
	s.mbFlipped = false;
	
	// Each Add method adds the frame's wait to this running total, which GetTotalAnimationTime
	// reports.
	mfTotalAnimationTime += fWaitTime;
	
	mpListFrames.Add(s);
}

public void AddFrameFlipped(int iRegion, int iCol, int iRow, float fWaitTime)
{
	Pyg_SpriteAnimation_Frame s = new Pyg_SpriteAnimation_Frame();
	s.miRegionNum = iRegion;
	s.miColNum = iCol;
	s.miRowNum = iRow;
	s.mfWaitTime = fWaitTime;
	s.mbFlipped = true;
	
	mfTotalAnimationTime += fWaitTime;
	
	mpListFrames.Add(s);
}

public void AddFrameQuick(int iCol, int iRow)
{
	Pyg_SpriteAnimation_Frame s = new Pyg_SpriteAnimation_Frame();
	s.miRegionNum = miCommonRegion;
	s.miColNum = iCol;
	s.miRowNum = iRow;
	s.mfWaitTime = mfCommonWaitTime;
	s.mbFlipped = false;
	
	mfTotalAnimationTime += mfCommonWaitTime;
	
	mpListFrames.Add(s);
}

/// <summary>
/// Example: a wait of 0.1 with fTime 0.25 gives true and 0.15 left over; too little time gives
/// false and -1, which ends the Update loop.
/// </summary>
public bool CheckFrameTime(int iFrameNum, float fTime, out float fLeftOverTime)
{
	if(fTime >= mpListFrames[iFrameNum].mfWaitTime)
	{
		 fLeftOverTime = fTime - mpListFrames[iFrameNum].mfWaitTime;
		return true;
	}
	fLeftOverTime = -1.0f;
	return false;
}

/// <summary>
/// At the last frame, a looping animation wraps to 0 and a non-looping one stays put; with four
/// frames, 3 gives 0 or 3. An empty list gives 0 or -1.
/// </summary>
public int GetNextFrameNum(int iCurFrameNum)
{
	if( (iCurFrameNum+1) > mpListFrames.Count-1)
	{
		if(mbLoopAnim==true)
		{
			return 0;
		}
		else
		{
			return mpListFrames.Count-1;
		}
	}
	else
	{
		return iCurFrameNum +1;
	}
}

public int GetRow(int iFrame)
{
	return mpListFrames[iFrame].miRowNum;
}	

public int GetCol(int iFrame)
{
	return mpListFrames[iFrame].miColNum;
}	

public int GetRegion(int iFrame)
{
	return mpListFrames[iFrame].miRegionNum;
}	

public bool GetFlip(int iFrame)
{
	return mpListFrames[iFrame].mbFlipped;
}	

}

public class Pyg_SpriteAnimation_State
{
	public int miCurFrame;
	public Pyg_SpriteAnimation mpCurAnim;
	
	float mfTimeWaited;

	public Pyg_SpriteAnimation_State ()
	{
	}

	public void Update(float fTime)
	{
		bool bNextFrame = false;
		float fTimeLeft = 0.0f;
		
		mfTimeWaited +=fTime;
		
		fTimeLeft = mfTimeWaited;
		// Trace with 0.1 s frames, nothing waited and Update(0.25): two frames are consumed,
		// leaving 0.15 and then 0.05, and the third check fails, so 0.05 carries into the next
		// call. The break stops the loop when a frame's wait is zero or less, where the leftover
		// would never shrink.
		while(fTimeLeft > 0.0f)
		{			
			bNextFrame = mpCurAnim.CheckFrameTime(miCurFrame, mfTimeWaited, out fTimeLeft);
			if(bNextFrame == true)
			{
				miCurFrame = mpCurAnim.GetNextFrameNum(miCurFrame);
				if(fTimeLeft >= mfTimeWaited)
				{
					break;
				}
				mfTimeWaited = fTimeLeft;
			}
		}
	}
	
	public void ChangeAnimation(Pyg_SpriteAnimation pAnim)
	{
		miCurFrame = 0;
		mpCurAnim = pAnim;
			
		mfTimeWaited = 0.0f;
	}
	/// <summary>
	/// Keeps the frame index and the waited time, so the current index must be valid in pAnim.
	/// </summary>
	public void SwitchAnimation(Pyg_SpriteAnimation pAnim)
	{
		mpCurAnim = pAnim;
	}	

	public float GetTotalAnimationTime()
	{
		return mpCurAnim.mfTotalAnimationTime;
	}
}

}

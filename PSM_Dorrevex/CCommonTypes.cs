/*
 * Declares shared enums and delegate signatures used across the game: scene IDs, button and
 * group-button states, touch-release callbacks that get start and end positions (one also gets a
 * button index), parameterless bool mission clear and fail checks, and error codes.
 */
using Sce.PlayStation.Core;


namespace PSM_Dorrevex
{
	public enum AllScenes
	{
		NO_SCENE,
		SCENE_SPLASH,
		SCENE_TITLE,
		SCENE_CHALLENGE,
		SCENE_MISSION,
		SCENE_BOOK,
		SCENE_ERROR,
		SCENE_TEST,
	};
	
	public delegate void AnimalButtonEvent_TouchUp( Vector2 v2StartPos, Vector2 v2EndPos );
	
	public delegate void ButtonEvent_TouchUp( Vector2 v2StartPos, Vector2 v2EndPos, int iBtnIndex );
	
	public enum ButtonStates
	{
		STATE_NONE,
		STATE_PRESSED,
		STATE_RELEASED,
		STATE_IDLE,
	};
	
	public delegate void GroupButtonEvent_TouchUp( Vector2 v2StartPos, Vector2 v2EndPos );
	
	public enum GroupButtonStates
	{
		STATE_NONE,
		STATE_SELECTED,
		STATE_UNSELECTED,
		STATE_IDLE,
	};
	
	public delegate bool MissionClearCheck();
	
	public delegate bool MissionFailCheck();
	
	public enum DorrevexError
	{
		ERROR_NONE,
		ERROR_NO_SPACE,
		ERROR_DATA_CORRUPT,
	};
	
	public enum SlideShowStates
	{
		SLIDE_SHOW,
	};
}

//*Note: this file has been split from Pyg_TouchHelpers.cs to speed compile times.

//this file consists of delegate definitions that the Pyg_TouchHelper file USES AND not the ones it MAINATINS.
//thus, the subclasses that inherit from Pyg_TouchHelper will use these.

using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

namespace PSM_Pygmy_Lib
{
    public delegate void GestureEvent_TouchDown(Vector2 v2Pos);   //this is used to handle touchdowns that are meant for outside this class.
    /// <summary>
    /// Gets both start and end positions, unlike GestureEvent_EmptyTouchUp, which gets one.
    /// </summary>
    public delegate void GestureEvent_TouchUp(Vector2 v2StartPos, Vector2 v2EndPos);

    ////////////  taps   ///////
    public delegate void GestureEvent_TapUp(Vector2 v2StartPos, Vector2 v2EndPos);

    ////////////  empty space  ///////
    public delegate void GestureEvent_EmptyTouchDown(Vector2 v2Pos);
    public delegate void GestureEvent_EmptyTouchUp(Vector2 v2Pos);

    ////////////  lp  /////////////
    public delegate void GestureEvent_LongPCancel(Vector2 v2FinalPos, Vector2 v2Delta);    //actual raw values
    public delegate void GestureEvent_LongPStart(Vector2 v2StartPos);
    public delegate void GestureEvent_LongPMove(Vector2 v2Delta);
    /// <summary>
    /// Same signature as GestureEvent_LongPCancel, so one method can be bound to either.
    /// </summary>
    public delegate void GestureEvent_LongPEnd(Vector2 v2FinalPos, Vector2 v2Delta);

    ////////////  drags  ////////////
    public delegate void GestureEvent_DragStart(Vector2 v2StartPos);
    /// <summary>
    /// Move handlers receive only a delta; End handlers get the final position and delta.
    /// </summary>
    public delegate void GestureEvent_DragMove(Vector2 v2Delta);    //actual raw values (read touch input).
    public delegate void GestureEvent_DragEnd(Vector2 v2FinalPos, Vector2 v2Delta);

    ////////////  pinches /////////////
    public delegate void GestureEvent_PinchStart(Vector2 v2StartPos1, Vector2 v2StartPos2);
    /// <summary>
    /// Unlike drag and long-press moves, this passes both current positions rather than a delta.
    /// </summary>
    public delegate void GestureEvent_PinchMove(Vector2 v2Pos1, Vector2 v2Pos2);
    public delegate void GestureEvent_PinchEnd(Vector2 v2FinalPos1, Vector2 v2FinalPos2);
}

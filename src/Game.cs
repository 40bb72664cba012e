/*
 * Declares a parameterless, void callback type and an enumeration of gamepad inputs in which each
 * thumbstick axis has separate Min and Max members, so pushing a stick one way along an axis can
 * be named like a button.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net; // Multiplayer
#endregion

namespace Cars
{
    public delegate void AfterStopDelegate();


    public enum GamePadKeys
    {
        Start,
        Back,

        A,
        B,
        X,
        Y,

        Up,
        Down,
        Left,
        Right,

        LeftTrigger,
        RightTrigger,

        LeftShoulder,
        RightShoulder,
        ThumbstickLeftXMin,
        ThumbstickLeftXMax,
        ThumbstickLeftYMin,
        ThumbstickLeftYMax,

        ThumbstickRightXMin,
        ThumbstickRightXMax,
        ThumbstickRightYMin,    
        ThumbstickRightYMax
    }
}

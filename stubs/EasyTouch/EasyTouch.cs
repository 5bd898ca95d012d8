// Stand-in for the EasyTouch plug-in: the drag gesture and its event. The host raises a drag.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public Vector2 position;
        public Vector2 startPosition;
    }

    public class EasyTouch
    {
        public delegate void DragHandler(Gesture gesture);

        public static event DragHandler On_Drag;

        internal static void Drag(Gesture gesture)
        {
            On_Drag?.Invoke(gesture);
        }

        // No listeners, as at a fresh start.
        internal static void Reset()
        {
            On_Drag = null;
        }
    }
}

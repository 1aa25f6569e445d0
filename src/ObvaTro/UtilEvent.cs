/*
 * Static helpers that test the current IMGUI event for mouse position, mouse presses and key
 * input. They read Event.current, which is set while OnGUI runs.
 */
using UnityEngine;

namespace ObvaTro
{
    public static class UtilEvent
    {
        public static bool IsMouseOn(Rect rect)
        {
            return rect.Contains(Event.current.mousePosition);
        }

        public static bool IsClicked(Rect rect)
        {
            return Event.current.type == EventType.MouseDown && IsMouseOn(rect);
        }

        public static bool IsEnterPressed()
        {
            if (Event.current.isKey)
            {
                if (Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsInputUnsignedNumber()
        {
            // An event that is not a key event passes as true. A key event passes only when its
            // character is a digit from 0 to 9.
            if (Event.current.isKey)
            {
                char c = Event.current.character;
                if (c < '0' || c > '9')
                    return false;
            }
            return true;
        }
    }
}

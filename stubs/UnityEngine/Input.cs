// Stand-in for the Unity engine's Input, Touch, KeyCode and IMGUI Event (input frames come from the host's queue): only what the game's scripts and the host call.
using System.Collections.Generic;

namespace UnityEngine
{
	public class InputFrame
	{
		public Vector3 mousePosition;
		public bool mouseDown, mouseHeld, mouseUp;
		public Touch[] touches = new Touch[0];
		public List<KeyCode> keysDown = new List<KeyCode>(), keysUp = new List<KeyCode>();
	}

	public static class Input
	{
		static readonly Queue<InputFrame> queue = new Queue<InputFrame>();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static InputFrame cur = new InputFrame();

		public static void Queue(InputFrame f) { queue.Enqueue(f); }
		internal static void Clear() { queue.Clear(); held.Clear(); cur = new InputFrame(); }
		internal static void NextFrame()
		{
			InputFrame f = queue.Count > 0 ? queue.Dequeue() : new InputFrame { mousePosition = cur.mousePosition };
			cur = f;
			held.UnionWith(f.keysDown);
			held.ExceptWith(f.keysUp);
		}

		public static Vector3 mousePosition { get { return cur.mousePosition; } }
		/// <summary>
		/// Only button 0 is modelled, so the right and middle mouse buttons always read as not
		/// pressed, unlike Unity, which reports them.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && cur.mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && cur.mouseUp; }
		public static bool GetMouseButton(int button) { return button == 0 && (cur.mouseDown || cur.mouseHeld); }
		public static bool GetKeyDown(KeyCode key) { return cur.keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return cur.keysUp.Contains(key); }
		public static int touchCount { get { return cur.touches.Length; } }
		public static Touch[] touches { get { return (Touch[])cur.touches.Clone(); } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8 }

	public class Event
	{
		public static Event current { get; set; }
		public EventType type { get; set; }
		public Vector2 mousePosition { get; set; }
		public KeyCode keyCode { get; set; }
		public char character { get; set; }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		KeypadEnter = 271,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
	}
}

// Stand-in for Unity's Input: the pointer's position, its buttons as frames see them (down on the
// frame a press arrives, held until released, up on the frame of the release), touches and keys.
// Nothing is connected to it: a test's hand presses and releases with SetMouseButton.
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Space = 32 }

    public partial struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static partial class Input
    {
        static readonly int[] pressedOn = { -1, -1, -1 }, releasedOn = { -1, -1, -1 };
        static readonly bool[] held = new bool[3];

        public static Vector3 mousePosition { get; set; }
        public static bool simulateMouseWithTouches { get; set; }
        public static Touch[] touches { get; } = new Touch[0];
        public static int touchCount => touches.Length;

        // The change shows from the next frame on.
        public static void SetMouseButton(int button, bool down)
        {
            held[button] = down;
            if (down) pressedOn[button] = Time.frameCount + 1;
            else releasedOn[button] = Time.frameCount + 1;
        }

        public static bool GetMouseButtonDown(int button) => pressedOn[button] == Time.frameCount;
        public static bool GetMouseButton(int button) => held[button] && pressedOn[button] <= Time.frameCount;
        public static bool GetMouseButtonUp(int button) => releasedOn[button] == Time.frameCount;

        // No keyboard is attached.
        public static bool GetKeyDown(KeyCode key) => false;
    }
}

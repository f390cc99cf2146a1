// Stand-in for Unity Standard Assets: virtual input axes and buttons that the host sets, the jump bob
// helper and the third-person input switch.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<string, int> pressed = new Dictionary<string, int>();
        public static float GetAxis(string name) { return axes.TryGetValue(name, out var v) ? v : 0f; }
        public static bool GetButtonDown(string name) { return pressed.TryGetValue(name, out var f) && f == Time.frameCount; }
        /// <summary>Host: a virtual axis, as a joystick would set it.</summary>
        public static void SetAxis(string name, float value) { axes[name] = value; }
        /// <summary>Host: the button is down during the next frame.</summary>
        public static void PressButton(string name) { pressed[name] = Time.frameCount + 1; }
    }
}

namespace UnityStandardAssets.Utility
{
    public class LerpControlledBob
    {
        public float BobDuration = 0.2f, BobAmount = 0.1f;
    }
}

namespace UnityStandardAssets.Characters.ThirdPerson
{
    public class ThirdPersonUserControl : MonoBehaviour
    {
        public bool isInputEnabled = true;
    }
}

// Stand-in for TouchScript's tap gesture: the host raises Tapped when the user taps the object.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    public class TapGesture : MonoBehaviour
    {
        public event EventHandler<EventArgs> Tapped;
        /// <summary>Host: the user tapped this gesture's object.</summary>
        public void Tap() { if (Tapped != null) Tapped(this, EventArgs.Empty); }
    }
}

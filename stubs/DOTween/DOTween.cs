// Stand-in for DOTween (DG.Tweening): tweens run with the engine's frames, with their ease and loops.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad }

    public class Tween
    {
        static readonly List<Tween> running = new List<Tween>();
        static bool hooked;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal Action<float> apply;
        public bool active { get; private set; }

        internal void Begin()
        {
            if (!hooked) { hooked = true; Engine.FrameEnded += dt => { foreach (var t in running.ToArray()) t.Tick(dt); }; }
            active = true;
            running.Add(this);
        }
        void Tick(float dt)
        {
            elapsed += dt;
            int loop = duration > 0 ? (int)(elapsed / duration) : 1;
            if (loops >= 0 && loop >= loops) { apply(Eased(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f)); Kill(); return; }
            Set(loop, duration > 0 ? (elapsed - loop * duration) / duration : 1f);
        }
        void Set(int loop, float t)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            apply(Eased(t));
        }
        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (-2 * t + 2) * (-2 * t + 2) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
        public void Kill() { Kill(false); }
        /// <summary>
        /// The complete flag is ignored, so the tween stops where it is, while DOTween's Kill(true)
        /// first jumps it to its end.
        /// </summary>
        public void Kill(bool complete) { active = false; running.Remove(this); }
        public bool IsPlaying() { return active; }
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// Does nothing here, while DOTween's PlayForward plays a paused or rewound tween towards
        /// its end.
        /// </summary>
        public static void PlayForward(this Tween t) { }
    }

    public static class ShortcutExtensions
    {
        static Tweener To(float from, float to, float duration, Action<float> set)
        {
            var t = new Tweener { duration = duration };
            t.apply = k => set(from + (to - from) * k);
            t.Begin();
            return t;
        }
        public static Tweener DOFade(this Material m, float endValue, float duration)
        {
            var c = m.color;
            return To(c.a, endValue, duration, a => { var col = m.color; col.a = a; m.color = col; });
        }
        public static Tweener DOFloat(this Material m, float endValue, string property, float duration)
        {
            return To(m.GetFloat(property), endValue, duration, v => m.SetFloat(property, v));
        }
    }

    /// <summary>A tween set up on an object in the editor: here it moves its object by endValueV3 over duration.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public float duration = 1f;
        public Vector3 endValueV3;
        Vector3 start;
        bool hasStart;
        Tween tween;
        public bool IsPlaying { get { return tween != null && tween.active; } }
        public void DORestart(bool fromHere)
        {
            if (!hasStart || fromHere) { start = transform.localPosition; hasStart = true; }
            if (tween != null) tween.Kill();
            var s = start;
            tween = new Tweener { duration = duration, ease = Ease.OutQuad };
            tween.apply = k => { if (this) transform.localPosition = s + endValueV3 * k; };
            tween.Begin();
        }
    }
}

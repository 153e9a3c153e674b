// Stand-in for DOTween (not DOTween): tweens advanced by the engine's frame step, with delay,
// loops (Restart, Yoyo), Linear, OutBounce and a default ease, From, callbacks after the last
// loop, and a stop when the target is destroyed. DOTweenPath is a component holding a path.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, OutQuad, OutBounce }
    public enum LoopType { Restart, Yoyo }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }
    public enum RotateMode { Fast }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool started, paused, killed;
        internal TweenCallback onStart, onUpdate, onComplete;

        internal abstract void Begin();
        internal abstract void Apply(float t);

        internal static float Eval(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return -t * (t - 2);
            }
        }

        internal void Update(float dt)
        {
            if (killed || paused) return;
            if (target == null) { killed = true; return; }
            elapsed += dt;
            if (elapsed < delay) return;
            if (!started)
            {
                started = true;
                Begin();
                Fire(onStart);
            }
            float t = elapsed - delay;
            int done = duration <= 0 ? loops : (int)(t / duration);
            if (loops > 0 && done >= loops)
            {
                Apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1);
                killed = true;
                Fire(onUpdate);
                Fire(onComplete);
                return;
            }
            float f = (t - done * duration) / duration;
            Apply(loopType == LoopType.Yoyo && done % 2 == 1 ? 1 - Eval(ease, f) : Eval(ease, f));
            Fire(onUpdate);
        }

        static void Fire(TweenCallback callback)
        {
            if (callback != null) Engine.Safe(() => callback());
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void MakeFrom();
    }

    public static class TweenManager
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToArray()) t.Update(dt);
            tweens.RemoveAll(t => t.killed);
        }

        internal static TweenerCore<T1, T2, TOptions> Add<T1, T2, TOptions>(UnityEngine.Object target, Func<T1> get, Action<T1> set, T1 end, float duration, Func<T1, T1, float, T1> lerp)
            where TOptions : struct
        {
            var t = new TweenerCore<T1, T2, TOptions>(get, set, end, lerp) { target = target, duration = duration };
            tweens.Add(t);
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float t) => Vector3.Lerp(a, b, t);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => TweenManager.Add<Vector3, Vector3, VectorOptions>(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration)
            => TweenManager.Add<Vector3, Vector3, VectorOptions>(target, () => target.position, v => target.position = v, endValue, duration, Lerp);

        public static TweenerCore<float, float, FloatOptions> DOLocalMoveX(this Transform target, float endValue, float duration)
            => TweenManager.Add<float, float, FloatOptions>(target, () => target.localPosition.x,
                v => target.localPosition = new Vector3(v, target.localPosition.y, target.localPosition.z), endValue, duration, (a, b, t) => a + (b - a) * t);

        public static TweenerCore<float, float, FloatOptions> DOLocalMoveY(this Transform target, float endValue, float duration)
            => TweenManager.Add<float, float, FloatOptions>(target, () => target.localPosition.y,
                v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration, (a, b, t) => a + (b - a) * t);

        /// <summary>
        /// RotateMode is ignored. The Euler angles are interpolated one component at a time, so
        /// going from 350° to 10° turns back through 180°, unlike DOTween's Fast mode, which takes
        /// the shorter turn.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => TweenManager.Add<Vector3, Vector3, VectorOptions>(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, Lerp);

        /// <summary>Moves through the waypoints from the current local position at an even speed.</summary>
        public static TweenerCore<Vector3, Path, PathOptions> DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // pathType, pathMode, resolution and gizmoColor are ignored, and every path is
            // followed as straight segments. A CatmullRom path gets corners here, unlike DOTween,
            // which curves it.
            return TweenManager.Add<Vector3, Path, PathOptions>(target, () => target.localPosition, v => target.localPosition = v, path.Length > 0 ? path[path.Length - 1] : target.localPosition, duration,
                (start, end, t) =>
                {
                    var points = new[] { start }.Concat(path).ToArray();
                    float total = 0;
                    for (int i = 1; i < points.Length; i++) total += (points[i] - points[i - 1]).magnitude;
                    float along = total * t;
                    for (int i = 1; i < points.Length; i++)
                    {
                        float seg = (points[i] - points[i - 1]).magnitude;
                        if (along <= seg && seg > 0) return Vector3.Lerp(points[i - 1], points[i], along / seg);
                        along -= seg;
                    }
                    return end;
                });
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
            => TweenManager.Add<Color, Color, ColorOptions>(target, () => target.color, v => target.color = v, endValue, duration, Color.Lerp);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration)
            => TweenManager.Add<Color, Color, ColorOptions>(target, () => target.GetColor("_Color"), v => target.SetColor("_Color", v), endValue, duration, Color.Lerp);

        /// <summary>Pauses every tween of this target; returns how many.</summary>
        public static int DOPause(this Component target)
        {
            int n = 0;
            foreach (var t in TweenManager.tweens.Where(t => ReferenceEquals(t.target, target) && !t.killed)) { t.paused = true; n++; }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T From<T>(this T t) where T : Tweener { t.MakeFrom(); return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T Play<T>(this T t) where T : Tween { t.paused = false; return t; }
    }

    /// <summary>
    /// Only holds the waypoints and duration and builds no tween, unlike DOTween's DOTweenPath
    /// component, which creates and plays its own path tween.
    /// </summary>
    public class DOTweenPath : MonoBehaviour
    {
        public List<Vector3> wps = new List<Vector3>();
        public float duration = 1;
        public PathType pathType;
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly Func<T1> get;
        readonly Action<T1> set;
        readonly Func<T1, T1, float, T1> lerp;
        T1 start, end;
        bool from;

        internal TweenerCore(Func<T1> get, Action<T1> set, T1 end, Func<T1, T1, float, T1> lerp)
        {
            this.get = get; this.set = set; this.end = end; this.lerp = lerp;
        }

        // The start value is taken when the tween starts, after its delay, as DOTween does.
        internal override void Begin() { if (!from) start = get(); }
        internal override void Apply(float t) => set(lerp(start, end, t));

        internal override void MakeFrom()
        {
            from = true;
            start = end;
            end = get();
            set(start);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
    public struct FloatOptions { }
    public struct ColorOptions { }
    public struct PathOptions { }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    public class Path { }
}

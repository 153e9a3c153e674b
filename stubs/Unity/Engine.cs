// Stand-in for the Unity engine's player loop (not Unity): the host builds the scene, registers
// assets and steps frames; this class runs Unity's life cycle, coroutines, tweens, rendering and
// deferred destruction in Unity's order, and logs an exception in a callback without stopping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static string resourcesPath = "Resources";
        public static float frameTime = 1f / 40f;
        public static readonly List<string> log = new List<string>();
        public static bool printLog = true;
        internal static int frame;
        internal static float time;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static RenderTexture screen;
        internal static bool mouseDown, mouseWasDown;
        internal static Vector3 mouse;
        internal static string dataPath = ".";
        internal static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Limite" };

        /// <summary>Clears the scene and the assets, as a fresh start of the player.</summary>
        public static void Reset(string persistentDataPath, int width, int height)
        {
            foreach (var root in roots.ToArray()) DestroyNow(root);
            roots.Clear(); assets.Clear(); toDestroy.Clear(); coroutines.Clear(); log.Clear();
            DG.Tweening.TweenManager.tweens.Clear();
            AndroidJavaObject.calls.Clear();
            RenderTexture.active = null;
            dataPath = persistentDataPath;
            PlayerPrefs.Load();
            Screen.width = width; Screen.height = height;
            screen = new RenderTexture(width, height, 0) { name = "Screen" };
            time = 0; frame = 0; mouseDown = mouseWasDown = false;
        }

        /// <summary>A prefab: kept out of the scene, so it gets no callbacks.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            roots.Remove(go);
            go.asset = true;
            return go;
        }

        public static void Register(string path, Object asset) { assets[path] = asset; }

        /// <summary>Loads scene roots built as prefabs: Awake and OnEnable run as Unity loads a scene.</summary>
        public static void LoadScene(params GameObject[] sceneRoots)
        {
            foreach (var go in sceneRoots) { go.asset = false; roots.Add(go); }
            foreach (var go in sceneRoots) Activate(go);
        }

        public static void SetMouse(Vector2 position, bool down) { mouse = position; mouseDown = down; }

        /// <summary>One frame: input events, Start, Update, tweens, coroutines, rendering, end of frame, destroys.</summary>
        public static void Step(Action input = null)
        {
            frame++;
            // Every frame has the same deltaTime, frameTime, where Unity measures it anew each
            // frame.
            Time.deltaTime = frameTime;
            time += frameTime;
            Input.down = mouseDown && !mouseWasDown;
            Input.up = !mouseDown && mouseWasDown;
            mouseWasDown = mouseDown;
            if (input != null) Safe(input);
            var behaviours = Behaviours();
            foreach (var b in behaviours)
                if (b.Live && !b.started) { b.started = true; Call(b, "Start"); }
            // Only Start and Update run in the loop; FixedUpdate and LateUpdate are never called,
            // where Unity calls FixedUpdate before Update and LateUpdate after it.
            foreach (var b in behaviours)
                if (b.Live && b.started) Call(b, "Update");
            DG.Tweening.TweenManager.Update(frameTime);
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.Ready()) Advance(c);
            Render();
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.waiting is WaitForEndOfFrame) Advance(c);
            coroutines.RemoveAll(c => c.done);
            // Destruction waits until after rendering and the end-of-frame coroutines, so an
            // object destroyed during Update is still drawn this frame; Unity destroys it before
            // rendering.
            foreach (var o in toDestroy.ToArray()) DestroyNow(o);
            toDestroy.Clear();
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += frameTime) Step();
        }

        public static IEnumerable<GameObject> All()
        {
            var stack = new Stack<Transform>();
            foreach (var r in roots.ToArray().Reverse()) stack.Push(r.transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in All())
                if (go.activeInHierarchy)
                    foreach (var c in go.components) if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Call(object target, string method)
        {
            var key = (target.GetType(), method);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = target.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m == null) return;
            Safe(() =>
            {
                var r = m.Invoke(target, null);
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            });
        }

        internal static void Safe(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogException(e);
            }
        }

        internal static void Advance(Coroutine c)
        {
            Safe(() =>
            {
                c.done = true;
                if (c.owner == null || !c.routine.MoveNext()) return;
                c.done = false;
                c.waiting = c.routine.Current;
                c.frame = frame;
                c.since = time;
            });
        }

        // Awake and OnEnable for an object that is now active in the scene, as Unity does.
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy || !go.inScene) return;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                if (mb.enabled && !mb.enableCalled && go.activeInHierarchy) { mb.enableCalled = true; Call(mb, "OnEnable"); }
            }
            foreach (var t in go.transform.children.ToArray()) Activate(t.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
                }
            foreach (var t in go.transform.children.ToArray())
                if (t.gameObject.activeSelf) Deactivate(t.gameObject);
        }

        internal static void Destroy(Object o)
        {
            if (!(o is null) && !toDestroy.Contains(o)) toDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy && go.inScene) Deactivate(go);
                foreach (var g in Tree(go))
                {
                    foreach (var c in g.components)
                    {
                        if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                }
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (o is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.enableCalled) Call(mb, "OnDisable");
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        internal static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (var t in go.transform.children.ToArray())
                foreach (var g in Tree(t.gameObject)) yield return g;
        }

        // The renderer stand-in: each enabled camera clears its target and draws each visible
        // MeshRenderer's _MainTex times _Color over it; pixels are made when the target is read.
        static void Render()
        {
            var cameras = new List<Camera>();
            var renderers = new List<MeshRenderer>();
            foreach (var go in All())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                    {
                        if (c is Camera cam && cam.enabled) cameras.Add(cam);
                        if (c is MeshRenderer r && r.enabled && r.sharedMaterial != null) renderers.Add(r);
                    }
            foreach (var cam in cameras.OrderBy(c => c.depth))
            {
                var target = cam.targetTexture ?? screen;
                var draws = renderers.Where(r => (cam.cullingMask & (1 << r.gameObject.layer)) != 0)
                    .Select(r => ((Texture)r.sharedMaterial.GetTexture("_MainTex"), r.sharedMaterial.GetColor("_Color"))).ToList();
                // Each camera overwrites its target's pending draws, so on a shared target only
                // the highest-depth camera's renderers remain, even where a Unity camera that
                // clears only depth would draw over the camera below it.
                target.pending = (cam.backgroundColor, draws);
            }
            RenderTexture.active = null;
        }

        // ---- Instantiate: copies serialized fields and points references inside the tree at the copies.
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component comp)
            {
                var copy = (GameObject)Clone(comp.gameObject, parent);
                return copy.components[comp.gameObject.components.IndexOf(comp)];
            }
            if (!(original is GameObject go)) return original.Copy();
            var map = new Dictionary<Object, Object>();
            var made = CloneTree(go, map);
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map);
            made.name = go.name + "(Clone)";
            if (parent != null) made.transform.SetParent(parent, false);
            else { made.asset = false; roots.Add(made); Activate(made); }
            return made;
        }

        static GameObject CloneTree(GameObject go, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(go.name);
            roots.Remove(copy);
            copy.asset = true;
            copy.active = go.active;
            copy.layer = go.layer;
            copy.tag = go.tag;
            map[go] = copy;
            var t = copy.transform;
            t.localPosition = go.transform.localPosition;
            t.localScale = go.transform.localScale;
            t.localEulerAngles = go.transform.localEulerAngles;
            t.sizeDelta = go.transform.sizeDelta;
            map[go.transform] = t;
            foreach (var c in go.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = copy;
                copy.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in go.transform.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.asset = false;
                cc.transform.parentT = t;
                t.children.Add(cc.transform);
            }
            return copy;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)))
                        yield return f;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
                if (Serializable(f.FieldType)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            // Because the last operand is not grouped with the attribute test, any struct passes
            // and CopyValue then copies it whole, private fields included; Unity copies only the
            // serialized fields of a struct marked [Serializable].
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType || t.IsValueType;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(CopyValue(x, map));
                    return nl;
            }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || type.IsValueType) return v;
            var copy = Activator.CreateInstance(type, true);
            CopyFields(v, copy, map);
            return copy;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object waiting;
        internal int frame;
        internal float since;
        internal bool done;

        internal bool Ready()
        {
            switch (waiting)
            {
                case WaitForSeconds w: return Engine.time >= since + w.seconds - 1e-4f;
                case WaitForEndOfFrame _: return false;
                case Coroutine c: return c.done;
                case WWW w: return w.isDone && Engine.frame > frame;
                default: return Engine.frame > frame;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction { }
}

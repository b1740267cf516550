// Not Unity's: the engine's frame loop, which the engine runs itself and which the host and the
// tests drive here. Begin lays a fresh scene, Frame runs one frame (Start, Update, Invoke,
// coroutines, animations, LateUpdate, rendering's callbacks, then the destroys that are due), Click, Tap and PressKey are the
// player's taps and keys, Pause and Quit do what the engine does when the application is paused or closed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameSeconds = 1f / 30f;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> _invokes = new List<PendingInvoke>();
        private static readonly List<KeyValuePair<Object, float>> _destroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        private sealed class PendingInvoke
        {
            public MonoBehaviour owner;
            public string methodName;
            public float time;
        }

        // Lays a new, empty scene whose saved data lives in dataPath, as at a fresh start of the
        // application. Objects of an earlier run are dropped without their callbacks.
        public static void Begin(string dataPath)
        {
            foreach (GameObject o in _objects)
            {
                o.destroyed = true;
                foreach (Component c in o.components)
                    c.destroyed = true;
            }
            _objects.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroys.Clear();
            Input.pressed.Clear();
            pressedNextFrame.Clear();
            Input.tapped = false;
            tapNextFrame = null;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.frameCount = 0;
            Application.Begin(dataPath);
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        // The device's key goes down in the next frame, and up after it.
        // The player taps the object: the engine sends its scripts OnMouseUpAsButton.
        public static void Click(GameObject target)
        {
            target.SendMessage("OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
        }

        public static void PressKey(KeyCode key)
        {
            pressedNextFrame.Add(key);
        }

        // The player taps the screen at a point (pixels from its bottom left): the tap ends in the
        // next frame.
        public static void Tap(float x, float y)
        {
            tapNextFrame = new Vector3(x, y, 0);
        }

        private static readonly HashSet<KeyCode> pressedNextFrame = new HashSet<KeyCode>();
        private static Vector3? tapNextFrame;

        public static void Frame()
        {
            Input.pressed.Clear();
            Input.pressed.UnionWith(pressedNextFrame);
            pressedNextFrame.Clear();
            Input.tapped = tapNextFrame.HasValue;
            if (tapNextFrame.HasValue)
                Input.mousePosition = tapNextFrame.Value;
            tapNextFrame = null;
            // Every frame moves game time on by exactly FrameSeconds, whereas the engine's
            // deltaTime follows the real time the last frame took.
            Time.deltaTime = FrameSeconds;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            foreach (MonoBehaviour b in LiveBehaviours())
            {
                if (b.awoken && !b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator routine)
                        StartCoroutine(b, routine);
                }
            }
            foreach (MonoBehaviour b in LiveBehaviours())
                if (b.started && b.isActiveAndEnabled && !b.destroyed)
                    Call(b, "Update");
            foreach (PendingInvoke invoke in _invokes.ToList())
            {
                if (invoke.time > Time.time || !_invokes.Remove(invoke))
                    continue;
                if (!invoke.owner.destroyed && invoke.owner.isActiveAndEnabled)
                    Invoke(invoke.owner, invoke.methodName, null);
            }
            foreach (Coroutine c in _coroutines.ToList())
                if (!c.done && Ready(c))
                    Step(c);
            foreach (Animation a in LiveComponents().OfType<Animation>())
                if (a.isActiveAndEnabled)
                    a.Step();
            foreach (MonoBehaviour b in LiveBehaviours())
                if (b.started && b.isActiveAndEnabled && !b.destroyed)
                    Call(b, "LateUpdate");
            Render();
            foreach (var pending in _destroys.ToList())
            {
                if (pending.Value <= Time.time)
                {
                    _destroys.Remove(pending);
                    DestroyNow(pending.Key);
                }
            }
        }

        // What the engine does to draw a frame, which draws nothing here: a renderer that comes into
        // view (enabled on an active object) or goes out of it tells its object's scripts
        // (OnBecameVisible, OnBecameInvisible, whether enabled or not); each camera hands its
        // image to its scripts' OnRenderImage; then every script's OnGUI.
        private static void Render()
        {
            foreach (Renderer r in LiveComponents().OfType<Renderer>())
            {
                // Visibility here follows only the renderer's enabled flag and its object's
                // activity, whereas the engine counts a renderer as visible when some camera
                // actually draws it.
                bool visible = r.enabled && r.gameObject.activeInHierarchy;
                if (visible == r.visible)
                    continue;
                r.visible = visible;
                foreach (MonoBehaviour b in r.gameObject.GetComponents<MonoBehaviour>().Where(b => b.awoken && !b.destroyed))
                    Call(b, visible ? "OnBecameVisible" : "OnBecameInvisible");
            }
            foreach (Camera camera in LiveComponents().OfType<Camera>().Where(c => c.isActiveAndEnabled))
                foreach (MonoBehaviour b in camera.gameObject.GetComponents<MonoBehaviour>().Where(b => b.started && b.isActiveAndEnabled))
                    Call(b, "OnRenderImage", RenderTexture.GetTemporary(Screen.width, Screen.height, 0), null);
            // OnGUI runs once per frame here, whereas the engine calls it several times a frame,
            // once for each GUI event such as layout and repaint.
            foreach (MonoBehaviour b in LiveBehaviours())
                if (b.started && b.isActiveAndEnabled && !b.destroyed)
                    Call(b, "OnGUI");
        }

        // The application going to the background (true) or coming back (false).
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in LiveBehaviours())
                if (b.isActiveAndEnabled)
                    Call(b, "OnApplicationPause", paused);
        }

        // The application closing: OnApplicationQuit to every script, then every object destroyed.
        public static void Quit()
        {
            foreach (MonoBehaviour b in LiveBehaviours())
                if (b.isActiveAndEnabled)
                    Call(b, "OnApplicationQuit");
            foreach (GameObject o in LiveObjects().Where(o => ReferenceEquals(o.transform.parent, null)))
                DestroyNow(o);
        }

        internal static void Register(GameObject o)
        {
            _objects.Add(o);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return _objects.Where(o => !o.destroyed).ToList();
        }

        internal static IEnumerable<Component> LiveComponents()
        {
            return LiveObjects().SelectMany(o => o.components.Where(c => !c.destroyed)).ToList();
        }

        private static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            return LiveComponents().OfType<MonoBehaviour>().ToList();
        }

        // A component added to an active object, or one whose object became active: Awake once,
        // then OnEnable when it is enabled.
        internal static void Wake(Component component)
        {
            if (!(component is MonoBehaviour b) || b.destroyed)
                return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                Call(b, "OnEnable");
        }

        internal static void Activate(GameObject o)
        {
            foreach (Transform t in o.transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy))
                foreach (Component c in t.gameObject.components.ToList())
                    Wake(c);
        }

        internal static void Deactivate(GameObject o)
        {
            foreach (Transform t in o.transform.SelfAndDescendants().Where(t => t.gameObject.activeSelf))
            {
                foreach (MonoBehaviour b in t.gameObject.GetComponents<MonoBehaviour>())
                {
                    StopCoroutines(b, c => true);
                    if (b.awoken && b.enabled)
                        Call(b, "OnDisable");
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float time)
        {
            _destroys.Add(new KeyValuePair<Object, float>(obj, time));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject o)
            {
                foreach (Transform child in o.transform.children.ToList())
                    DestroyNow(child.gameObject);
                // Every script of the object hears of it before any of its components is gone.
                List<Component> components = o.components.ToList();
                foreach (Component c in components)
                    TellDestroyed(c);
                foreach (Component c in components)
                    DestroyComponent(c);
                if (!ReferenceEquals(o.transform.parent, null))
                    o.transform.parent.children.Remove(o.transform);
                o.destroyed = true;
                _objects.Remove(o);
            }
            else if (obj is Component c)
            {
                TellDestroyed(c);
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void TellDestroyed(Component c)
        {
            if (c is MonoBehaviour b && b.awoken)
            {
                if (b.isActiveAndEnabled)
                    Call(b, "OnDisable");
                Call(b, "OnDestroy");
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour owner)
            {
                StopCoroutines(owner, x => true);
                CancelInvokes(owner);
            }
            c.destroyed = true;
        }

        private static MethodInfo Find(Type type, string methodName, int argCount)
        {
            var key = (type, methodName + "/" + argCount);
            if (_methods.TryGetValue(key, out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition);
            }
            _methods[key] = found;
            return found;
        }

        // Calls a script's message method by name, as the engine does; an exception is logged and
        // the frame goes on.
        internal static object Call(MonoBehaviour b, string methodName, params object[] args)
        {
            MethodInfo method = Find(b.GetType(), methodName, args.Length);
            if (method == null)
                return null;
            try
            {
                return method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // Invoke, StartCoroutine(name) and SendMessage: a method with no argument or with one.
        internal static object Invoke(MonoBehaviour b, string methodName, object value)
        {
            MethodInfo method = Find(b.GetType(), methodName, 1);
            if (method == null || value == null && Find(b.GetType(), methodName, 0) != null)
                return Call(b, methodName);
            return Call(b, methodName, value);
        }

        internal static bool Send(MonoBehaviour b, string methodName, object value)
        {
            if (Find(b.GetType(), methodName, 0) == null && Find(b.GetType(), methodName, 1) == null)
                return false;
            Invoke(b, methodName, value);
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            c.stack.Push(routine);
            _coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in _coroutines.Where(c => ReferenceEquals(c.owner, owner) && which(c)).ToList())
            {
                c.done = true;
                _coroutines.Remove(c);
            }
        }

        private static bool Ready(Coroutine c)
        {
            if (c.waitFor != null)
                return c.waitFor.done;
            return Time.frameCount >= c.resumeFrame && Time.time >= c.resumeTime;
        }

        private static void Step(Coroutine c)
        {
            c.waitFor = null;
            while (!c.done)
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.resumeFrame = Time.frameCount + 1;
                c.resumeTime = 0f;
                if (current is WaitForSeconds wait)
                    c.resumeTime = Time.time + wait.seconds;
                else if (current is Coroutine other && !other.done)
                    c.waitFor = other;
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            _coroutines.Remove(c);
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time)
        {
            _invokes.Add(new PendingInvoke { owner = owner, methodName = methodName, time = Time.time + time });
        }

        internal static void CancelInvokes(MonoBehaviour owner)
        {
            _invokes.RemoveAll(i => ReferenceEquals(i.owner, owner));
        }

    }
}
